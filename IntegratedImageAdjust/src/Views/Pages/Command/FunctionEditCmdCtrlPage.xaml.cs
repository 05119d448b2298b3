/*
 * Binds a new CmdCtrlRoolPanelViewModel, built with no projector list, and numbers the data-grid
 * rows in their headers.
 */
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Command;
using System.Windows;
using System.Windows.Controls;

namespace LorviZa.Views.Pages.Command
{
    public partial class FunctionEditCmdCtrlPage : System.Windows.Controls.Page
    {
        //ViewModel
        CmdCtrlRoolPanelViewModel cmdCtrlRoolPanelViewModel;

        public FunctionEditCmdCtrlPage()
        {
            cmdCtrlRoolPanelViewModel = new CmdCtrlRoolPanelViewModel(null);
            DataContext = cmdCtrlRoolPanelViewModel;
            InitializeComponent();
        }

        private void dataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // GetIndex is zero-based, so the first row shows 1.
            e.Row.Header = e.Row.GetIndex() + 1;
        }
    }
}
