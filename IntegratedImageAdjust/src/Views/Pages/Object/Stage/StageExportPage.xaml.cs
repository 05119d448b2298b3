/*
 * Code-behind for the stage export page. It pairs the view model's setup and teardown with the
 * page's visual lifetime: ViewInit runs on each Loaded and ViewUnInit on each Unloaded. Dispose is
 * separate from that pairing; it deactivates the view model and clears DataContext.
 */
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Controls;
using LorviZa.ViewModels.Pages.Object.Stage;
using System;

namespace LorviZa.Views.Pages.Object.Stage
{
    /// <summary>
    /// StageExportPage.xaml の相互作用ロジック
    /// </summary>
    public partial class StageExportPage : BasePage, IDisposable
    {
        private StageExportPageViewModel _vm;

        public StageExportPage()
        {
            _vm = new StageExportPageViewModel();
            DataContext = _vm;
            // Loaded and Unloaded can each fire more than once if the page is shown again, so
            // ViewInit and ViewUnInit are called once per appearance rather than once per
            // instance.
            Loaded += StageExportPage_Loaded;
            Unloaded += StageExportPage_Unloaded;
            InitializeComponent();
            
        }

        private void StageExportPage_Unloaded(object sender, RoutedEventArgs e)
        {
            _vm.ViewUnInit();
        }

        private void StageExportPage_Loaded(object sender, RoutedEventArgs e)
        {
            _vm.ViewInit();
        }

        public void Dispose()
        {
            _vm.IsActive = false;
            DataContext = null;
        }
    }
}
