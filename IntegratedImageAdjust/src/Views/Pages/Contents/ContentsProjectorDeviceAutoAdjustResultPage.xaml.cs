/*
 * Creates its own view model and assigns it as DataContext before InitializeComponent runs, so the
 * page's XAML bindings resolve against that instance as soon as they are created.
 */
using LorviZa.Models;
using LorviZa.ViewModels.Contents;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.Contents
{
    public partial class ContentsProjectorDeviceAutoAdjustResultPage : UiPage
    {
        private ContentsProjectorDeviceAutoAdjustResultViewModel _viewModel;

        public ContentsProjectorDeviceAutoAdjustResultPage()
        {
            _viewModel = new ContentsProjectorDeviceAutoAdjustResultViewModel();

            DataContext = _viewModel;

            // 畫面の初期化
            this.InitializeComponent();
        }

    }
}
