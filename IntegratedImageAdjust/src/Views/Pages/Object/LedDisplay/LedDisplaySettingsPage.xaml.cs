/*
 * Code-behind for an LED display settings page with its own navigation and content frame, which
 * restores the last chosen sub-page from the right floating window view model obtained through
 * App.GetService. The constructor reads the saved index and, when it is non-zero, navigates the
 * frame to a new transform page and selects that index; onSelectChange writes the index back after
 * each selection change. Loading the root frame sends an undo-activation message, and unloading
 * the page sends a deactivation message.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using LorviZa.IntegratedImageAdjust;
using LorviZa.ViewModels.Pages.Object.LedDisplay;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using Wpf.Ui.Controls;

using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Utilities;

namespace LorviZa.Views.Pages.Object.LedDisplay
{
    /// <summary>
    /// 設定ページ
    /// </summary>
    public partial class LedDisplaySettingsPage : UiPage, IDisposable
    {
        private LedDisplaySettingsPageViewModel _vm;
        RightFloatingWindowViewModel rfwvm = App.GetService<RightFloatingWindowViewModel>();
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LedDisplaySettingsPage()
        {
            _vm = new LedDisplaySettingsPageViewModel();
            DataContext = _vm;

            InitializeComponent();

            //アクティブ無効化
            this.Unloaded += LedDisplayPage_Unloaded;

            // With no rfwvm the frame keeps its XAML content and no index is restored.
            if (rfwvm != null)
            {
                //保持ページの初期化
                ContentsDevice.Content = null;

                //保持データがページを保持していた場合保持ページを開く
                if (rfwvm.SimLedDisplaySelectedPageIdx != 0)
                {
                    //変形ページを表示
                    LedDisplayTransformPage p = new LedDisplayTransformPage();
                    // Any non-zero index, whatever its value, shows the transform page; index 0
                    // leaves the frame empty.
                    ContentsDevice.Navigate(p);
                    //選択を変更
                    RootNavigation.SelectedPageIndex = rfwvm.SimLedDisplaySelectedPageIdx;
                }
            }

        }
        private void LedDisplayPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Sent on every unload, so the undo command is deactivated whenever this page leaves
            // the visual tree.
            WeakReferenceMessenger.Default.Send<object, string>(false, MessageToken.SimUndoCommandDeactivate);
        }
        public void Dispose()
        {
            this._vm.IsActive = false;
            this.DataContext = null;
        }
        private void onSelectChange(object sender, RoutedEventArgs e)
        {
            if (rfwvm != null)
            {
                // Storing the index here lets the next constructed settings page reopen the same
                // tab, for example index 2 restores selection 2 with the transform page shown.
                rfwvm.SimLedDisplaySelectedPageIdx = this.RootNavigation.SelectedPageIndex;
            }
        }

        private void RootFrame_Loaded(object sender, RoutedEventArgs e)
        {
            WeakReferenceMessenger.Default.Send<object, string>(false, MessageToken.SimUndoCommandActivation);
        }
    }

}
