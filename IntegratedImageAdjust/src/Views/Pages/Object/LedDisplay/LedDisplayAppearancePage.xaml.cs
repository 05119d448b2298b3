/*
 * Code-behind for an LED display appearance page: the constructor creates the view model and sets
 * it as DataContext ahead of InitializeComponent, and Dispose marks it inactive and clears the
 * DataContext.
 */
using System;
using Microsoft.Extensions.DependencyInjection;

using Wpf.Ui.Controls;
using System.Windows;
using System.Windows.Controls;

using LorviZa.ViewModels.Pages.Object.LedDisplay;

namespace LorviZa.Views.Pages.Object.LedDisplay
{
    /// <summary>
    /// 外観ページ
    /// </summary>
    public partial class LedDisplayAppearancePage : UiPage, IDisposable
    {
        private LedDisplayAppearancePageViewModel _vm;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LedDisplayAppearancePage()
        {
            _vm = new LedDisplayAppearancePageViewModel();
            DataContext = _vm;
            InitializeComponent();
        }
        public void Dispose()
        {
            this._vm.IsActive = false;
            // Clearing the DataContext after deactivating stops the page's bindings from holding
            // this view model.
            this.DataContext = null;
        }

    }
}
