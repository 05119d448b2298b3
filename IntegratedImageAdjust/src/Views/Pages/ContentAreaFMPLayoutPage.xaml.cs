/*
 * Backs the layout page by binding it to a new view model and by keeping its combo boxes from
 * changing selection through the mouse wheel or keyboard unless a drop-down list is open. The
 * opened and closed events toggle one flag that both preview handlers read.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Wpf.Ui.Controls;
using LorviZa.ViewModels;

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// ContentAreaFMPLayoutPage.xaml の相互作用ロジック
    /// </summary>
    public partial class ContentAreaFMPLayoutPage : UiPage
    {
        /* ビューモデルのインスタンス */
        private ContentAreaFMPLayoutPageViewModel _vm;

        // ディレクトリボタンのドロップダウン状態
        private bool isDropDownOpen = false;
        public ContentAreaFMPLayoutPage()
        {
            _vm = new ContentAreaFMPLayoutPageViewModel();
            this.DataContext = _vm;
            InitializeComponent();
        }

        // ディレクトリボタンのドロップダウン開閉
        private void ComboBox_DropDownOpened(object sender, EventArgs e)
        {
            isDropDownOpen = true;
        }

        private void ComboBox_DropDownClosed(object sender, EventArgs e)
        {
            isDropDownOpen = false;
        }

        // マウスホイールイベントの抑止
        private void ComboBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Marking the preview event handled while the list is closed stops the wheel or keys
            // from changing the selection. While the list is open, the event passes through so the
            // list can be navigated.
            if (!isDropDownOpen)
                e.Handled = true;
        }

        // キーボードイベントの抑止
        private void ComboBox_PreviewKeyBoard(object sender, KeyboardEventArgs e)
        {
            if (!isDropDownOpen)
                e.Handled = true;
        }
    }
}
