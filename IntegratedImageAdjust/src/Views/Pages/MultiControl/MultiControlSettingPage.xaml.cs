/*
 * Code-behind for a multi-control settings page that hosts tab navigation and keeps the selected
 * tab index in a shared right-floating-window view model, so a rebuilt page can reopen on the same
 * tab. It switches the undo command on and off through WeakReferenceMessenger when its frame loads
 * and when the page unloads. The view model can ask for a tab change through its NavigationPage
 * event.
 */
using LorviZa.ViewModels;
using LorviZa.ViewModels.MultiControl;
using Wpf.Ui.Controls;
using System;
using System.Windows;
using LorviZa.ViewModels.Messager;

namespace LorviZa.Views.Pages.MultiControl
{
    /// <summary>
    /// Interaction logic for MultiControlSettingPage.xaml
    /// </summary>
    public partial class MultiControlSettingPage : UiPage, IDisposable
    {
        /// <summary>
        /// Resolved from the application's service container during field initialization, before
        /// the constructor body runs; every use checks it for null.
        /// </summary>
        RightFloatingWindowViewModel rfwvm = IntegratedImageAdjust.App.GetService<RightFloatingWindowViewModel>();
        private MultiControlSettingPageViewModel _vm;
        #region constructor

        public MultiControlSettingPage()
        {
            _vm = new MultiControlSettingPageViewModel();
            DataContext = _vm;
            InitializeComponent();
            this.Unloaded += MultiControlSettingPage_Unloaded;
            _vm.NavigationPage += NavigationPage;
            if (rfwvm != null)
            {
                ContentsDevice.Content = null;
                // A nonzero saved index means a tab other than the first was last shown, so the
                // transform page is loaded into the frame and the navigation index is restored.
                // With index 0 the frame stays empty from the line above.
                if (rfwvm.SimMultiDisplaySelectedPageIdx != 0)
                {
                    MultiControlTransformPage page = new MultiControlTransformPage();
                    ContentsDevice.Navigate(page);
                    RootNavigation.SelectedPageIndex = rfwvm.SimMultiDisplaySelectedPageIdx;
                }
            }
        }

        private void MultiControlSettingPage_Unloaded(object sender, RoutedEventArgs e)
        {
            CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Send<object, string>(false, MessageToken.SimUndoCommandDeactivate);
        }

        private void NavigationPage(object sender, int e)
        {
            // 擬似的に次のTabに遷移できるかわからなかったので、
            // navigateが成功しなかったらindexを直接指定する
            Dispatcher.Invoke(() =>
            {
                // Dispatcher.Invoke runs this synchronously on the UI thread, so the event may be
                // raised from another thread. When Navigate returns false the index is set
                // directly, and only then is it stored, in SimCameraSelectedPageIdx.
                if (!RootNavigation.Navigate(e))
                {
                    RootNavigation.SelectedPageIndex = e;
                    if(rfwvm != null)
                    {
                        rfwvm.SimCameraSelectedPageIdx = RootNavigation.SelectedPageIndex;
                    }

                }
            });
        }
        #endregion

        /// <summary>
        /// dispose
        /// </summary>
        public void Dispose()
        {
            _vm.IsActive = false;

            DataContext = null;
        }

        private void onSelectChange(object sender, RoutedEventArgs e)
        {
            if (rfwvm != null)
            {
                // Keeps the saved index in step with each selection change, for the constructor to
                // read when the page is built again.
                rfwvm.SimMultiDisplaySelectedPageIdx = RootNavigation.SelectedPageIndex;
            }
        }

        private void RootFrame_Loaded(object sender, RoutedEventArgs e)
        {
            CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Send<object, string>(false, LorviZa.ViewModels.Messager.MessageToken.SimUndoCommandActivation);
        }
    }
}
