/*
 * A save-confirmation window owned by the main window. It records one of three ConfirmResultType
 * values for the caller to read after it closes. On load it clears CommonGlobal.IsMenuWith3D and
 * switches the focus service's menu state on. Each button switches the menu state off, sets
 * IsMenuWith3D (true only for Close), stores its result and closes. Dragging the border with the
 * left button moves the window.
 */
using LorviZa.Common;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Services;
using LorviZa.Views.Pages.Contents;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// ConfirmSavePage.xaml の相互作用ロジック
    /// </summary>
    public partial class ConfirmSavePage : Window
    {
        /// <summary>
        /// 結果タイプ
        /// </summary>
        public enum ConfirmResultType
        {
            /// <summary>
            /// Close is 0, the enum default, so ConfirmResult reads Close unless a button sets
            /// something else.
            /// </summary>
            Close = 0,
            Confirm =1,
            Deny = 2
        }

        /// <summary>
        /// 結果
        /// </summary>
        public ConfirmResultType ConfirmResult { get; set; }

        /// <summary>
        /// コンストラクター
        /// </summary>
        public ConfirmSavePage()
        {
            InitializeComponent();

            // Setting Owner keeps this window above the main window and minimizes it along with
            // its owner.
            this.Owner = Application.Current.MainWindow;
        }
        /// <summary>
        /// noSaveボタンクリックイベント
        /// </summary>
        private void noSave_ButtonClick(object sender, RoutedEventArgs e)
        {
            ConfirmResult = ConfirmResultType.Deny;
            // SetIsMenu is called only when the registered focus service is the concrete
            // WindowsFocusService; any other implementation is skipped.
            if (IntegratedImageAdjust.App.GetService<IWindowsFocusService>() is WindowsFocusService winFocusSer) winFocusSer.SetIsMenu(false);
            CommonGlobal.IsMenuWith3D = false;
            Close();
        }
        /// <summary>
        /// saveボタンクリックイベント
        /// </summary>
        private void save_ButtonClick(object sender, RoutedEventArgs e)
        {
            ConfirmResult = ConfirmResultType.Confirm;
            if (IntegratedImageAdjust.App.GetService<IWindowsFocusService>() is WindowsFocusService winFocusSer) winFocusSer.SetIsMenu(false);
            CommonGlobal.IsMenuWith3D = false;
            Close();
        }
        /// <summary>
        /// closeボタンクリックイベント
        /// </summary>
        private void close_ButtonClick(object sender, RoutedEventArgs e)
        {
            ConfirmResult = ConfirmResultType.Close;
            if (IntegratedImageAdjust.App.GetService<IWindowsFocusService>() is WindowsFocusService winFocusSer) winFocusSer.SetIsMenu(false);
            // Close is the only outcome that sets IsMenuWith3D back to true.
            CommonGlobal.IsMenuWith3D = true;
            Close();
        }

        /// <summary>
        /// 移动窗口
        /// </summary>
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, hence the check.
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            CommonGlobal.IsMenuWith3D = false;
            if (IntegratedImageAdjust.App.GetService<IWindowsFocusService>() is WindowsFocusService winFocusSer) winFocusSer.SetIsMenu(true);
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            
        }
    }
}
