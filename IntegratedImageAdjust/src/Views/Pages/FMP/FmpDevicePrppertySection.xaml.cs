/*
 * Creates its own property-section view model as DataContext. Dispose turns the view model off by
 * setting IsActive to false and detaches the DataContext, so bindings no longer reach it after
 * disposal.
 */
using System;
using System.Windows;
using Wpf.Ui.Controls;
using LorviZa.ViewModels.FMP;

namespace LorviZa.Views.Pages.FMP
{
    /// <summary>
    /// FmpDevicePrppertySection.xaml 的交互逻辑
    /// </summary>
    public partial class FmpDevicePrppertySection : UiPage, IDisposable
    {
        private FmpDevicePrppertySectionViewModel _viewModel;

        public FmpDevicePrppertySection()
        {
            _viewModel = new FmpDevicePrppertySectionViewModel();
            DataContext = _viewModel;
            InitializeComponent();
        }

        public void Dispose()
        {
            _viewModel.IsActive = false;
            DataContext = null;
        }
    }
}
