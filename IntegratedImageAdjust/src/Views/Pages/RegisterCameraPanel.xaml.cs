/*
 * Code-behind for a dialog panel that registers a camera connection. Connect runs the view model's
 * OnConnectClick under a progress dialog and then closes the hosting window, Cancel closes the
 * window directly, and adapter selection changes are passed to the view model's command.
 */
using LorviZa.ViewModels;
using LorviZa.Views.Windows;
using LorviZa.Utilities;
using System.Windows;
using System.Windows.Controls;

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// コネクション接続先カメラパネル
    /// </summary>
    public partial class RegisterCameraPanel : Page
    {
        private RegisterCameraViewModel viewModel;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RegisterCameraPanel()
        {
            viewModel = new RegisterCameraViewModel();
            this.DataContext = viewModel;
            InitializeComponent();
        }

        /// <summary>
        /// 確認ボタンのClickイベント
        /// </summary>
        /// <param name="sender">イベントが発生したオブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void ConnectButton_Click(object sender, RoutedEventArgs e)
        {
            // OnConnectClick runs inside the progress dialog's action, and the close is sent
            // through Dispatcher.Invoke so it runs on the page's UI thread after that call
            // returns.
            ProgressBarWindow.ShowDialog(Application.Current.MainWindow, () =>
            {
                viewModel.OnConnectClick();
                this.Dispatcher.Invoke(() =>
                {
                    var window = Window.GetWindow(this); ;
                    window.Close();
                });
            });
        }

        /// <summary>
        /// キャンセルボタンのClickイベント
        /// </summary>
        /// <param name="sender">イベントが発生したオブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Window.GetWindow finds the window that hosts this page, and closing it dismisses the
            // whole dialog.
            var window = Window.GetWindow(this); ;
            window.Close();
        }

        /// <summary>
        /// Executes the command with a null parameter; the ?. skips the call when viewModel is
        /// null.
        /// </summary>
        private void NetAdapter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            viewModel?.NetAdapterSelectChangedCommand.Execute(null);
        }
    }
}
