/*
 * Code-behind for a WPF page that builds its own view model, makes it the DataContext before the
 * XAML loads, and on Dispose turns the view model inactive and detaches it from the page.
 */
using System;
using LorviZa.ViewModels.Pages.Object.Dimension;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.Object.Dimension
{
    /// <summary>
    /// 外観ページ
    /// </summary>
    public partial class DimensionAppearancePage : UiPage, IDisposable
    {
        private DimensionAppearancePageViewModel _vm;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DimensionAppearancePage()
        {
            _vm = new DimensionAppearancePageViewModel();
            // Set before InitializeComponent, so bindings created while the XAML loads already see
            // this view model.
            DataContext = _vm;
            InitializeComponent();
        }
        public void Dispose()
        {
            this._vm.IsActive = false;
            this.DataContext = null;
        }
    }
}
