using log4net;
using LorviZa.Models;
using LorviZa.ViewModels.FMP;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.FMP
{
    /// <summary>
    /// FmpDeviceRightPanel.xaml 的交互逻辑
    /// </summary>
    public partial class FmpDeviceRightPanel : Page
    {
        private FmpDeviceRightPanelViewModel viewModel;

        public FmpDeviceRightPanel()
        {
            // DataContext is assigned after InitializeComponent here, so bindings first resolve
            // against no context.
            viewModel = new FmpDeviceRightPanelViewModel();
            InitializeComponent();
            DataContext = viewModel;
            // Opens on the first page, shown once the frame is loaded.
            FmpDeviceNavigation.SelectedPageIndex = 0;
        }
    }
}
