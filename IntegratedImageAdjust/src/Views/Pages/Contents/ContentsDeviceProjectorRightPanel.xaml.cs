/*
 * Code-behind for a projector right panel that builds its view model and forwards the view model's
 * NavigationPage requests to FmpDeviceNavigation on the UI thread. When the page unloads, it
 * broadcasts an AutoAdjustDispose message through WeakReferenceMessenger.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.IntegratedImageAdjust;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Messager;
using System;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Common;
using Wpf.Ui.Controls.Interfaces;

namespace LorviZa.Views.Pages.Contents
{
    /// <summary>
    /// User Control
    /// </summary>
    public partial class ContentsDeviceProjectorRightPanel : Page
    {
        public bool AutoAdjustEnable { get; set; }

        /// <summary>
        /// User Control
        /// </summary>
        public ContentsDeviceProjectorRightPanelViewModel ViewModel { get; set; }
        public ContentsDeviceProjectorRightPanel()
        {
            InitializeComponent();

            ViewModel = new ContentsDeviceProjectorRightPanelViewModel();
            // Subscribes before DataContext is set, so a request raised during binding is still
            // handled.
            ViewModel.NavigationPage += NavigationPage;

            DataContext = ViewModel;
        }

        private void loadContentsRootPage()
        {
            var geometryPage = App.GetService<GeomtryPage>();
            if (geometryPage != null)
            {
                var contentsRootPanel = new ContentsRootPanel();
                geometryPage.ShowPanel(contentsRootPanel);
            }
        }

        private void NavigationPage(object? sender, int e)
        {
            // Polls for the navigation control in 10 ms sleeps and breaks once time*10 exceeds
            // 2000, which happens after the 201st sleep, about 2 s, while blocking the calling
            // thread.
            var maxTime = 2000;
            var WaitValue = 10;
            var time = 0;
            while (FmpDeviceNavigation.Current == null)
            {
                System.Threading.Thread.Sleep(WaitValue);
                time++;
                if (time * WaitValue > maxTime)
                {
                    break;
                }
            }
            // Invoke waits until the UI thread runs Navigate, and runs it even when the wait timed
            // out with Current still null.
            Dispatcher.Invoke(new Action(() =>
            {
                FmpDeviceNavigation.Navigate(e);
            }));
        }

        private void OnPrevNavigateItemClick(INavigation sender, RoutedNavigationEventArgs e)
        {

        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // The payload is an empty string, so the token alone carries the meaning.
            WeakReferenceMessenger.Default.Send("", MessageToken.AutoAdjustDispose);
        }
    }
}
