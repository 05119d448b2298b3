/*
 * Code-behind for a popup dialog that creates its view model, belongs to the main window and can
 * be dragged by a border. A text box is kept free of characters that are invalid in file names:
 * PreviewTextInput blocks a typed character before it lands, and TextChanged strips any that get
 * in by other routes such as paste. Loading the popup sets the focus service's menu flag and
 * clears CommonGlobal.IsMenuWith3D, and unloading restores both.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LorviZa.Services;
using LorviZa.Common;
using LorviZa.IntegratedImageAdjust;
using LorviZa.ViewModels;
using System.IO;

namespace LorviZa.Views.Windows
{
    /// <summary>
    /// DownloadProjectPopWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class DownloadProjectPopWindow : Window
    {
        /// <summary>
        /// Read by both text handlers of this window.
        /// </summary>
        private char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DownloadProjectPopWindow()
        {
            InitializeComponent();

            //ビューモデル生成
            var vm = new DownloadProjectPopWindowViewModel();
            //DataContext設定
            DataContext = vm;
            // Set only if the view model has no CloseAction yet, so the view model can close this
            // window.
            vm.CloseAction ??= () => { Close(); };

            //オーナー設定
            Owner = Application.Current.MainWindow;

            //画面のサイズ変更防止
            ResizeMode = ResizeMode.NoResize;
            //ダイアログをウインドウに出さない
            ShowInTaskbar = false;
        }

        /// <summary>
        /// マウスを押下するとウィンドウを移動する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Border_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is pressed.
            if ((e.LeftButton & System.Windows.Input.MouseButtonState.Pressed) == System.Windows.Input.MouseButtonState.Pressed)
                DragMove();
        }

        /// <summary>
        /// テキスト入力時に入力値を直接変更するイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any sender that is not a TextBox is ignored without logging.
            if (sender is not TextBox textBox) return;

            string text = textBox.Text;

            foreach (char invalidChar in invalidFileNameChars)
            {
                // Tested against the text as it was on entry, while the removal works on the
                // current Text.
                if (text.Contains(invalidChar))
                {
                    //入力された値を直接置き換えるため、カーソル制御
                    textBox.Text = textBox.Text.Replace(invalidChar.ToString(), string.Empty);
                    // Setting Text raises TextChanged again and moves the caret, so the caret goes
                    // to the end. For example, "x:y" becomes "xy" with the caret at 2.
                    textBox.CaretIndex = textBox.Text.Length;
                }
            }
        }
        /// <summary>
        /// テキスト入力時に入力値を直接変更するイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Checks only the first character, and anything after it is left to TextChanged.
            if (!string.IsNullOrEmpty(e.Text) && invalidFileNameChars.Contains(e.Text[0]))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// ポップアップのロード
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            //3Ｄにせずレイヤー管理へ合わせる
            if (App.GetService<IWindowsFocusService>() is WindowsFocusService winFocus)
            {
                // Runs only when the service resolves to WindowsFocusService, while CommonGlobal
                // is updated in every case.
                winFocus.SetIsMenu(true);
            }

            CommonGlobal.IsMenuWith3D = false;
        }

        /// <summary>
        /// ポップアップのアンロード
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            //3Ｄ操作対応する
            if (App.GetService<IWindowsFocusService>() is WindowsFocusService winFocus)
            {
                winFocus.SetIsMenu(false);
            }

            CommonGlobal.IsMenuWith3D = true;
        }


    }
}
