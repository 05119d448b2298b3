/*
 * Creates the page's view model and sets it as the data context before the XAML is built, and on
 * disposal deactivates that view model and clears the binding.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.ViewModels.Pages.Object.Stage;
using UIPage = Wpf.Ui.Controls.UiPage;
using System;

namespace LorviZa.Views.Pages.Object.Stage
{
    /// <summary>
    /// StageAppearancePage.xaml の相互作用ロジック
    /// </summary>
    public partial class StageAppearancePage : UIPage, IDisposable
    {
        private StageAppearancePageViewModel _vm;

        public StageAppearancePage()
        {
            _vm = new StageAppearancePageViewModel();
            DataContext = _vm;
            InitializeComponent();
        }

        public void Dispose()
        {
            // Deactivating comes before clearing DataContext so the view model stops its work
            // while the page still references it.
            _vm.IsActive = false;
            this.DataContext = null;
        }
    }
}
