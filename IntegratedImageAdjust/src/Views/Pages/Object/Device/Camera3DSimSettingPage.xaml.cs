/*
 * Code-behind for the camera simulation settings page: it builds its own view model, hosts
 * sub-pages in a navigation control, and restores the last chosen sub-page. The selected index is
 * shared through RightFloatingWindowViewModel.SimCameraSelectedPageIdx, so a new instance of the
 * page can reopen the same sub-page. Index changes come either from the view model's
 * NavigationPage event or from the control's own selection handler. When its frame loads, the page
 * sends a SimUndoCommandActivation message, and when the page unloads it sends
 * SimUndoCommandDeactivate, so undo is enabled only while the page is on screen.
 */
using CommunityToolkit.Mvvm.Messaging;

using CommunityToolkit.Mvvm.Messaging.Messages;





using LorviZa.Model;

using LorviZa.Utilities;

using LorviZa.ViewModels;



using LorviZa.ViewModels.Pages;

using LorviZa.ViewModels.Pages.Object.Device;



using LorviZa.ViewModels.Common;

using System;








using System.Windows;

using System.Windows.Controls;




using System.Windows.Media.Animation;

using System.Windows.Media.Media3D;



using Wpf.Ui.Controls;



namespace LorviZa.Views.Pages.Object.Device

{
    /// <summary>

    /// カメラシムレーションページ 

    /// </summary>

    public partial class Camera3DSimSettingPage : UiPage,IDisposable

    {

        /// <summary>

        /// ページのViewModel

        /// </summary>

        private Camera3DSimSettingPageViewModel _vm;

        public static Camera.SimZoomInPages Sim_ZoomInPage;



        /// <summary>右フローティングウインドウのViewModel</summary>
        private ViewModels.RightFloatingWindowViewModel rfwvm = IntegratedImageAdjust.App.GetService<ViewModels.RightFloatingWindowViewModel>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Camera3DSimSettingPage()

        {

            // The page creates this view model itself rather than taking it from the service
            // container, so each page instance has its own.
            _vm = new Camera3DSimSettingPageViewModel();

            // The view model raises NavigationPage with a target sub-page index, which
            // NavigationPage below applies to RootNavigation.
            _vm.NavigationPage += NavigationPage;

            this.Unloaded += Camera3DSimSettingPage_Unloaded;
            this.DataContext = _vm;

            // ContentsDevice and RootNavigation are assigned by InitializeComponent, so the
            // restore step below must come after it.
            InitializeComponent();

            if(rfwvm != null)
            {
                this.ContentsDevice.Content = null;
                // A saved index of zero leaves ContentsDevice empty. Any other value loads a
                // Camera3DTransformPage and selects the saved index.
                if (rfwvm.SimCameraSelectedPageIdx != 0)
                {
                    var contents = new Camera.Camera3DTransformPage();
                    ContentsDevice.Navigate(contents);
                    this.RootNavigation.SelectedPageIndex = rfwvm.SimCameraSelectedPageIdx;
                }
            }
        }

        private void Camera3DSimSettingPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Pairs with the activation message sent from RootFrame_Loaded.
            WeakReferenceMessenger.Default.Send<object, string>(false, ViewModels.Messager.MessageToken.SimUndoCommandDeactivate);
        }

        private void NavigationPage(object sender, int e)
        {
            // Dispatcher.Invoke runs the body synchronously on the UI thread, so the event can be
            // raised from any thread.
            Dispatcher.Invoke(() =>
            {
                // ページ遷移
                if (!RootNavigation.Navigate(e))
                {
                    // When Navigate returns false, the index is set directly and then saved to the
                    // shared view model.
                    this.RootNavigation.SelectedPageIndex = e;
                    if(rfwvm != null)
                    {
                        rfwvm.SimCameraSelectedPageIdx = this.RootNavigation.SelectedPageIndex;
                    }
                }
            });
        }

        public void Dispose()
        {
            // Deactivates the view model and drops the DataContext so bindings release it.
            _vm.IsActive = false;
            this.DataContext = null;
        }

        private void onSelectChange(object sender, RoutedEventArgs e)
        {
            if (rfwvm != null)
            {
                // Keeps the shared index in step with user selection, so the next page instance
                // restores it.
                rfwvm.SimCameraSelectedPageIdx = this.RootNavigation.SelectedPageIndex;
            }
        }

        private void RootFrame_Loaded(object sender, RoutedEventArgs e)
        {
            WeakReferenceMessenger.Default.Send<object, string>(false, ViewModels.Messager.MessageToken.SimUndoCommandActivation);
        }
    }

}
