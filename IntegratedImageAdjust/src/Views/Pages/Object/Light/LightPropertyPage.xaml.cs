/*
 * Code-behind for the light property page: it creates its own LightPropertyPageViewModel and sets
 * it as DataContext before InitializeComponent, so the markup's bindings resolve against it as the
 * tree is built.
 */
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using LorviZa.ViewModels.Pages.Object.Light;
using Wpf.Ui.Appearance;
using Wpf.Ui.Controls;
using System;

namespace LorviZa.Views.Pages.Object.Light
{
    /// <summary>
    /// LightPropertyPage.xaml の相互作用ロジック
    /// </summary>
    public partial class LightPropertyPage : UiPage, IDisposable
    {
        private LightPropertyPageViewModel _vm;

        public LightPropertyPage()
        {
            _vm = new LightPropertyPageViewModel();
            DataContext = _vm;
            InitializeComponent();
        }

        /// <summary>
        /// Deactivates the view model, then detaches it so the page's bindings stop referring to
        /// it.
        /// </summary>
        public void Dispose()
        {
            _vm.IsActive = false;
            DataContext = null;
        }
    }
}
