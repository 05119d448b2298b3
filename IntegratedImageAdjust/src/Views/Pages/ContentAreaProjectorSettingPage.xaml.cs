/*
 * Code-behind for a page that hosts a navigation control and a ContentsDevice frame, keeping the
 * selected navigation index in the shared RightFloatingWindowViewModel so the page reopens on the
 * same entry. The view model raises NavigationPage to request an index, which the handler applies
 * on the dispatcher. Loading the frame activates simulation undo commands and unloading the page
 * deactivates them; a second unload handler sends AutoAdjustDispose.
 */
using LorviZa.Controls;
using LorviZa.IntegratedImageAdjust;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Controls;
using LorviZa.Utilities;

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// ContentAreaProjectorSettingPage.xaml の相互作用ロジック
    /// </summary>
    public partial class ContentAreaProjectorSettingPage : Wpf.Ui.Controls.UiPage
    {
        ContentAreaProjectorSettingPageViewModel _vm;

        /// <summary>
        /// Resolved from the app's services when the page is constructed; every use checks it for
        /// null.
        /// </summary>
        RightFloatingWindowViewModel rfwvm = App.GetService<RightFloatingWindowViewModel>();

        public ContentAreaProjectorSettingPage()
        {
            _vm = new ContentAreaProjectorSettingPageViewModel();

            this.DataContext = _vm;

            this.Unloaded += ContentAreaProjectorSettingPage_Unloaded;

            _vm.NavigationPage += NavigationPage;

            InitializeComponent();

            if (rfwvm != null)
            {
                this.ContentsDevice.Content = null;
                // A non-zero remembered index preloads ContentAreaFMPTransformPage into the
                // cleared frame and reselects that entry; index 0 leaves the frame empty.
                if (rfwvm.SimPjContentsSelectedPageIdx != 0)
                {
                    ContentAreaFMPTransformPage simpTransform = new ContentAreaFMPTransformPage();
                    ContentsDevice.Navigate(simpTransform);

                    ContentsAreaProjectorNavigation.SelectedPageIndex = rfwvm.SimPjContentsSelectedPageIdx;
                }
            }
        }

        private void ContentAreaProjectorSettingPage_Unloaded(object sender, RoutedEventArgs e)
        {
            WeakReferenceMessenger.Default.Send<object, string>(false, MessageToken.SimUndoCommandDeactivate);
        }

        #region UniversalEventHandler
        private void NavigationPage(object sender, int e)
        {
            // Dispatcher.Invoke runs the navigation on the page's UI thread and waits for it, so
            // the event can be raised from any thread.
            this.Dispatcher.Invoke(() =>
            {
                // When Navigate(e) returns false, the index is selected directly and remembered; a
                // true result stores nothing here.
                if (!ContentsAreaProjectorNavigation.Navigate(e))
                {
                    ContentsAreaProjectorNavigation.SelectedPageIndex = e;
                    if (rfwvm != null)
                    {
                        rfwvm.SimPjContentsSelectedPageIdx = ContentsAreaProjectorNavigation.SelectedPageIndex;
                    }
                }
            });
        }
        #endregion

        public void Dispose()
        {
            _vm.IsActive = false;
            this.DataContext = null;
        }
        private void UiPage_Unloaded(object sender, RoutedEventArgs e)
        {
            WeakReferenceMessenger.Default.Send("", MessageToken.AutoAdjustDispose);
        }
        private void onSelectChange(object sender, RoutedEventArgs e)
        {
            if (rfwvm != null)
            {
                rfwvm.SimPjContentsSelectedPageIdx = ContentsAreaProjectorNavigation.SelectedPageIndex;
            }
        }

        private void ContentsDeviceFrame_Loaded(object sender, RoutedEventArgs e)
        {
            WeakReferenceMessenger.Default.Send<object, string>(false, MessageToken.SimUndoCommandActivation);
        }
    }
}
