/*
 * Shows a command log through CmdLogCtrlViewModel and closes its hosting window on request. It
 * also hands out the view model's UpdataLog method as an Action, so another page can trigger a log
 * refresh.
 */
using LorviZa.Utilities;
using LorviZa.ViewModels.Command;
using System.Windows;
using System.Windows.Controls;
using System;

namespace LorviZa.Views.Pages.Command
{
    /// <summary>
    /// CmdLogCtrlPage.xaml 的交互逻辑
    /// </summary>
    public partial class CmdLogCtrlPage : System.Windows.Controls.Page
    {
        private readonly CmdLogCtrlViewModel _viewModel;

        public CmdLogCtrlPage()
        {
            _viewModel = new CmdLogCtrlViewModel();
            DataContext = _viewModel;
            InitializeComponent();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            LorviZa.Utilities.Utilities.CloseWindow(this);
        }

        /// <summary>
        /// The delegate is bound to this page's own view model instance.
        /// </summary>
        public Action GetUpdataFun()
        {
            return _viewModel.UpdataLog;
        }
    }
}
