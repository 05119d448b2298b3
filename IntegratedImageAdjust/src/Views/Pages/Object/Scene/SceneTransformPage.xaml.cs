/*
 * Code-behind for the scene transform page, which creates its own SceneTransformPageViewModel as
 * DataContext before InitializeComponent and releases it in Dispose.
 */
using LorviZa.ViewModels.Pages.Object.Scene;
using System.Windows;
using Wpf.Ui.Appearance;
using Wpf.Ui.Controls;
using System;

namespace LorviZa.Views.Pages.Object.Scene
{
    /// <summary>
    /// SceneTransformPage.xaml の相互作用ロジック
    /// </summary>
    public partial class SceneTransformPage : UiPage, IDisposable
    {
        private SceneTransformPageViewModel _vm;

        public SceneTransformPage()
        {
            _vm = new SceneTransformPageViewModel();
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
