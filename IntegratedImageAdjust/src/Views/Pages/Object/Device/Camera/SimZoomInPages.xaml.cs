/*
 * Shows a zoomable image in a separate sub-window. The constructor puts the image into a
 * SimZoomInPageViewModel, makes the page itself the data context and subscribes to a close
 * message. IsActivate is set on Loaded and cleared on either close path, and SimZoomInPageStatus
 * reports it. The zoom buttons step the slider value by the zoom grid's tick size. Both the close
 * button and the close message clear Camera3DSimSettingPage.Sim_ZoomInPage, unsubscribe and close
 * the window.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Wpf.Ui.Controls;
using LorviZa.ViewModels.Pages.Object.Device.Camera;
using LorviZa.Model;
using LorviZa.Common;
using LorviZa.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels.Messager;
using System.Windows.Controls;

namespace LorviZa.Views.Pages.Object.Device.Camera
{
    /// <summary>
    /// SimZoomInPages.xaml
    /// </summary>
    public partial class SimZoomInPages : UiPage
    {
        /// <summary>
        /// 子画面的实例
        /// </summary>
        public SimZoomInPageViewModel ? ViewModel { get; set; }

        /// <summary>
        /// Chosen by the caller; Loaded uses it only to set a minimum height for the zoom border.
        /// </summary>
        private CameraTypes SimCameraType;

        private bool IsActivate = false;

        public SimZoomInPages(BitmapImage cameraInfoArea, CameraTypes cameratype)
        {
            this.ViewModel = new SimZoomInPageViewModel();
            this.ViewModel.ResultImagePath = cameraInfoArea;
            SimCameraType = cameratype;

            this.InitializeComponent();
            // The data context is the page itself, not the view model, so bindings in XAML reach
            // the image and slider through the ViewModel property.
            this.DataContext = this;

            // The messenger holds the page weakly, and the handler closes the window no matter
            // what payload arrives with this token.
            WeakReferenceMessenger.Default.Register<object, string>(
                this, MessageToken.CameraZoomInPagesClose, (recipient, message) => CloseSimWindow(message));
        }

        /// <summary>
        /// 判断当前页面是否被打开
        /// </summary>
        /// <returns></returns>
        public bool SimZoomInPageStatus()
        {
            return IsActivate;
        }

        /// <summary>
        /// 修改画面展示的图像
        /// </summary>
        /// <param name="cameraInfoArea"></param>
        public void UpdateImage(BitmapImage cameraInfoArea)
        {
            this.ViewModel.ResultImagePath = cameraInfoArea;
        }

        /// <summary>
        /// 关闭子画面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            IsActivate = false;
            // Clears the static reference to this instance on the settings page before the window
            // closes.
            Camera3DSimSettingPage.Sim_ZoomInPage = null;
            WeakReferenceMessenger.Default.Unregister<CloseSubPageRequestMessager<bool>, string>(
                this, MessageToken.CameraZoomInPagesClose);
            Utilities.Utilities.CloseWindow(this);
        }

        /// <summary>
        /// 放大子画面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void zoomInButtion_Click(object sender, RoutedEventArgs e)
        {
            // For example, a value of 1.0 with a tick size of 0.5 becomes 1.5; no limit is applied
            // here, so any range must be enforced by the slider or the view model.
            this.ViewModel.SliderValue = this.ViewModel.SliderValue + this.zoomGrid.SliderTickFrequency;
        }

        /// <summary>
        /// 缩小子画面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void zoomOutButton_Click(object sender, RoutedEventArgs e)
        {
            this.ViewModel.SliderValue = this.ViewModel.SliderValue - this.zoomGrid.SliderTickFrequency;
        }

        private void UiPage_Loaded(object sender, RoutedEventArgs e)
        {
            IsActivate = true;

            // Nikon gets 350 and GiGE gets 300; any other camera type keeps the minimum height set
            // in XAML.
            if (SimCameraType == CameraTypes.Nikon)
            {
                this.ZoomBorder.MinHeight = 350;
            }
            else if (SimCameraType == CameraTypes.GiGE)
            {
                this.ZoomBorder.MinHeight = 300;
            }
        }

        /// <summary>
        /// 关闭当前子画面
        /// </summary>
        /// <param name="obj"></param>
        private void CloseSimWindow(object obj)
        {
            // Performs the same steps as the close button, but is triggered by the close message
            // instead of a click.
            Camera3DSimSettingPage.Sim_ZoomInPage = null;
            IsActivate = false;
            WeakReferenceMessenger.Default.Unregister<CloseSubPageRequestMessager<bool>, string>(
                this, MessageToken.CameraZoomInPagesClose);
            Utilities.Utilities.CloseWindow(this);
        }
    }
}
