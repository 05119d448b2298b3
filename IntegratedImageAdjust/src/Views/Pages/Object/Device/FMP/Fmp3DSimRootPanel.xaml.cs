/*
 * Hosts a RootNavigation control and keeps its selected page index in the
 * RightFloatingWindowViewModel obtained from App.GetService, so a newly created panel reopens on
 * the page last chosen.
 */
using LorviZa.ViewModels;
using LorviZa.ViewModels.Pages.Object.Device.FMP;
using LorviZa.IntegratedImageAdjust;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using LorviZa.ViewModels.Common;
namespace LorviZa.Views.Pages.Object.Device.FMP
{
    /// <summary>
    /// Fmp3DSimRootPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class Fmp3DSimRootPanel : Page
    {
        private Fmp3DSimRootPanelViewModel viewModel;
        private RightFloatingWindowViewModel rfwvm = App.GetService<RightFloatingWindowViewModel>();

        public Fmp3DSimRootPanel()
        {
            InitializeComponent();            
            viewModel = new Fmp3DSimRootPanelViewModel();
            this.DataContext = viewModel;
            if (rfwvm != null)
            {
                // The index can only be restored after InitializeComponent, once RootNavigation
                // exists. Without a service instance, the index is neither restored nor saved.
                RootNavigation.SelectedPageIndex = rfwvm.SimFmpOutputSelectedPageIdx;
            }
        }   
        
        void onSelectChange(object sender, RoutedEventArgs e)
        {
            if (rfwvm != null)
            {
                rfwvm.SimFmpOutputSelectedPageIdx = RootNavigation.SelectedPageIndex;
            }
        }

    }
}
