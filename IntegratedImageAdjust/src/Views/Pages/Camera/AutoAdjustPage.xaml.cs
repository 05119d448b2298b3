/*
 * Creates the view model and makes it the DataContext before InitializeComponent, so bindings
 * resolve against it; Dispose sets IsActive false and detaches it.
 */
using System;
using Wpf.Ui.Controls;
using LorviZa.ViewModels.Camera;

namespace LorviZa.Views.Pages.Camera
{
    public partial class AutoAdjustPage : UiPage, IDisposable
    {
        AutoAdjustPageViewModel _vm;
        public AutoAdjustPage()
        {
            _vm = new AutoAdjustPageViewModel();
            this.DataContext = _vm;
            InitializeComponent();
        }
        public void Dispose()
        {
            _vm.IsActive = false;
            this.DataContext = null;
        }
    }
}
