/*
 * Code-behind for an LED display basic-settings page that owns one view model, binds it before the
 * XAML is built, and releases it in Dispose by deactivating it and clearing the DataContext.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using System.Windows;
using System.Windows.Controls;

using Wpf.Ui.Controls;
using LorviZa.ViewModels.Pages.Object.LedDisplay;

namespace LorviZa.Views.Pages.Object.LedDisplay
{
    /// <summary>
    /// LED設定_基本設定ページ
    /// </summary>
    public partial class LedDisplayPropertyPage : UiPage, IDisposable
    {
        private LedDisplayPropertyPageViewModel _vm;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LedDisplayPropertyPage()
        {
            _vm = new LedDisplayPropertyPageViewModel();
            DataContext = _vm;
            InitializeComponent();
        }
        public void Dispose()
        {
            this._vm.IsActive = false;
            // Dispose does not unhook anything else, so this page holds no other subscriptions to
            // release.
            this.DataContext = null;
        }
    }
}
