/*
 * Code-behind for the scene walk-through page: it binds a new SceneWalkThroughPageViewModel and
 * releases it in Dispose.
 */
using LorviZa.ViewModels.Pages.Object.Scene;
using System.Windows;
using Wpf.Ui.Appearance;
using Wpf.Ui.Controls;
using System;

namespace LorviZa.Views.Pages.Object.Scene
{
    public partial class SceneWalkThroughPage : UiPage, IDisposable
    {
        private SceneWalkThroughPageViewModel _vm;

        public SceneWalkThroughPage()
        {
            _vm = new SceneWalkThroughPageViewModel();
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
