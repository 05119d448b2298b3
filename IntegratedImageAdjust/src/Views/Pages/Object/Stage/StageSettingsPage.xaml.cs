/*
 * Code-behind for the stage settings page: it creates a StageSettingsPageViewModel as DataContext
 * before InitializeComponent. Dispose deactivates that view model and then detaches it from the
 * page.
 */
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using LorviZa.ViewModels.Pages.Object.Stage;
using Wpf.Ui.Appearance;
using Wpf.Ui.Controls;
using System;

namespace LorviZa.Views.Pages.Object.Stage
{
    /// <summary>
    /// Interaction logic for StageSettingsPage.xaml
    /// </summary>
    public partial class StageSettingsPage : UiPage, IDisposable
    {
        private StageSettingsPageViewModel _vm;

        public StageSettingsPage()
        {
            _vm = new StageSettingsPageViewModel();
            DataContext = _vm;
            InitializeComponent();
        }

        public void Dispose()
        {
            _vm.IsActive = false;
            DataContext = null;
        }
    }
}
