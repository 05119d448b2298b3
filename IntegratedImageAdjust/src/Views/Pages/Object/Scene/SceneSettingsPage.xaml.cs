/*
 * Code-behind for the scene settings page: it binds a new SceneSettingsPageViewModel, and Dispose
 * deactivates that view model and clears DataContext.
 */
using LorviZa.ViewModels.Pages.Object.Scene;
using System.Windows;
using Wpf.Ui.Controls;
using System;

namespace LorviZa.Views.Pages.Object.Scene
{
    /// <summary>
    /// SceneSettingsPage.xaml の相互作用ロジック
    /// </summary>
    public partial class SceneSettingsPage : UiPage, IDisposable
    {
        private SceneSettingsPageViewModel _vm;

        public SceneSettingsPage()
        {
            _vm = new SceneSettingsPageViewModel();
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
