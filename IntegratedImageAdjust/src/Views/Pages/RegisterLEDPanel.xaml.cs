/*
 * Code-behind for a dialog panel that registers an LED controller connection. Connect runs the
 * view model's OnConnectClick under a progress dialog and closes the hosting window on the UI
 * thread, Cancel closes the window at once, and each password change is copied to the view model.
 */
using LorviZa.ViewModels;
using LorviZa.Views.Windows;
using System.Windows;
using System.Windows.Controls;

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// コネクション接続先LEDコントローラー
    /// </summary>
    public partial class RegisterLEDPanel : Page
    {
        private RegisterLEDPanelViewModel viewModel;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RegisterLEDPanel()
        {
            viewModel = new RegisterLEDPanelViewModel();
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
            // Window.GetWindow finds the window that hosts this page, so the whole dialog closes.
            var window = Window.GetWindow(this); ;
            window.Close();
        }

        private void password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // The sender is cast directly, so this handler must only be attached to a Wpf.Ui
            // PasswordBox; any other sender throws InvalidCastException. The password is copied as
            // typed, with no filtering or trimming.
            viewModel.Password = ((Wpf.Ui.Controls.PasswordBox)sender).Password;
        }
    }
}
