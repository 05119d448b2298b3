/*
 * Code-behind for a settings page that creates and binds its own view model, sends an undo-command
 * message whenever its root frame loads, and on Dispose deactivates and detaches the view model.
 */
using System;
using LorviZa.IntegratedImageAdjust;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Pages.Object.Dimension;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using Wpf.Ui.Controls;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels.Messager;
using LorviZa.Utilities;

namespace LorviZa.Views.Pages.Object.Dimension
{
    /// <summary>
    /// 設定ページ
    /// </summary>
    public partial class DimensionSettingsPage : UiPage, IDisposable
    {
        private DimensionSettingsPageViewModel _vm;
        RightFloatingWindowViewModel rfwvm = App.GetService<RightFloatingWindowViewModel>();
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DimensionSettingsPage()
        {
            _vm = new DimensionSettingsPageViewModel();
            DataContext = _vm;

            InitializeComponent();
        }
        public void Dispose()
        {
            this._vm.IsActive = false;
            this.DataContext = null;
        }
        private void RootFrame_Loaded(object sender, RoutedEventArgs e)
        {
            // Each load of the root frame sends the boxed value false under the
            // SimUndoCommandActivation token through the default weak-reference messenger,
            // reaching any recipient registered for that token.
            WeakReferenceMessenger.Default.Send<object, string>(false, MessageToken.SimUndoCommandActivation);
        }
    }

}
