/*
 * Shows the per-camera settings page, which is a navigation frame bound to
 * CameraSettingsViewModel, and for non-3D cameras places a live graph panel in the geometry page.
 * The view model listens on the messenger for navigation requests, navigation items, status
 * updates and name updates. It turns page changes into its NavigationPage event, and the page
 * applies that event to RootNavigation on the UI thread. The status mark depends on
 * FeaturePointEnable, taken from the content area's first camera layout, and on the lowest
 * EffectivePointRatio among its projector layouts.
 */
using System;
using System.Windows;

using LorviZa.IntegratedImageAdjust;
using LorviZa.ViewModels;
using LorviZa.Views.Windows;
using IIAController.Controller;
using LorviZa.Model;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.Common;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace LorviZa.Views.Pages
{
    public partial class CameraSettings : Wpf.Ui.Controls.UiPage
    {
        private CameraSettingsGraph graphPanel;
        private CameraSettingsViewModel ViewModel;
        private string _objectId = "";

        /// <summary>
        /// CameraSettingsページ
        /// </summary>
        public CameraSettings()
        {
            ViewModel = new CameraSettingsViewModel();
            ViewModel.NavigationPage += NavigationPage;
            InitializeComponent();

            // The graph panel comes from the app's service container and is handed to the geometry
            // page in Loaded.
            graphPanel = App.GetService<CameraSettingsGraph>();
            this.DataContext = ViewModel;
            // Opens on the first page, shown once the frame is loaded.
            RootNavigation.SelectedPageIndex = 0;
        }

        private void NavigationPage(object? sender, int e)
        {
            // Messenger handlers run on the sender's thread, so navigation is marshalled through
            // the Dispatcher. When Navigate(e) returns false, setting SelectedPageIndex selects
            // the page instead.
            this.Dispatcher.Invoke(() =>
            {
                if (!this.RootNavigation.Navigate(e))
                {
                    this.RootNavigation.SelectedPageIndex = e;
                }
            });
        }

        private void UiPage_Loaded(object sender, RoutedEventArgs e)
        {
            // The device shown in the right floating window decides which camera this page
            // targets. An empty ShowDeviceId keeps the previous _objectId.
            var left = App.GetService<RightFloatingWindowViewModel>();
            var deviceId = string.Empty;
            if (left != null)
            {
                deviceId = left.ShowDeviceId;
                if (!string.IsNullOrEmpty(deviceId))
                {
                    this._objectId = deviceId;
                }
            }

            CameraObject? cameObj = IIAController.Controller.MasterDataManager.Default.GetObject(_objectId) as CameraObject;
            // 3D cameras get no graph panel or live view. A missing or non-camera object makes the
            // cast yield null and is skipped too.
            if (cameObj != null && !cameObj.Is3DObject)
            {
                var geomtryPage = App.GetService<GeomtryPage>();
                if (geomtryPage != null && graphPanel != null)
                {

                    geomtryPage.ShowPanel(graphPanel);
                    graphPanel.ObjectId = _objectId;
                    // The bool passed tells StartLive whether the device type is GiGE.
                    graphPanel.StartLive(cameObj?.CameraInfo.DeviceType == CameraTypes.GiGE);
                }
            }
        }

        private void UiPage_Unloaded(object sender, RoutedEventArgs e)
        {
        }
    }

    /// <summary>
    /// Camera Settings Page ViewModel
    /// </summary>
    public partial class CameraSettingsViewModel : BasePageViewModel
    {
        /// <summary>
        /// Constractor
        /// </summary>
        public CameraSettingsViewModel()
        {
            this.IsActive = true;
            // Requests for another object id are ignored. A SegmentIndex above zero is forwarded
            // as a CameraPageRequestMessage with the same id and segment, after the page switch
            // has been raised.
            WeakReferenceMessenger.Default.Register<NavigateNewPageRequestMessage>(this, (r, m) =>
            {
                if (m.ObjectId == this.ObjectId)
                {
                    this.OnNavigation(m.PageIndex);

                    if (m.SegmentIndex > 0)
                    {
                        CameraPageRequestMessage message = new CameraPageRequestMessage();
                        message.ObjectId = m.ObjectId;
                        message.SegmentIndex = m.SegmentIndex;
                        WeakReferenceMessenger.Default.Send(message);
                    }
                }
            });
            // This handler checks no object id, so every registered instance navigates. The
            // payload must be an integer string, or int.Parse throws FormatException.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.CameraPageOnNavigationItem, (o, m) =>
            {
                this.OnNavigation(int.Parse(m));
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateCameraStatus, (o, m) =>
            {
                if (m == this.ObjectId)
                {
                    UpdateStatusMark();
                }
            });

            UpadataDivicesName();
        }

        public event EventHandler<int>? NavigationPage;

        private void OnNavigation(int index)
        {
            NavigationPage?.Invoke(this, index);
        }
        protected override void OnActivated()
        {
            base.OnActivated();
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateDeviceName, (o, m) =>
            {
                UpadataDivicesName();
            });
        }

        private void UpadataDivicesName()
        {
            // The explicit cast requires the object for ObjectId to be a CameraObject or absent.
            // When none is found, the name stays unchanged.
            CameraObject? cameraObj = (CameraObject?)IIAController.Controller.MasterDataManager.Default.GetObject(this.ObjectId);
            if (cameraObj != null)
            {
                this.DevicesName = cameraObj.ObjName;
            }
        }

        public override void UpdateShowData(string strObjId)
        {
            base.UpdateShowData(strObjId);
            var contAreaObj = IIAController.Controller.MasterDataManager.Default.GetContentAreasByCameraId(strObjId);
            if (contAreaObj == null)
            {
                this.FeaturePointEnable = false;
            }
            else
            {
                // Only the first camera layout entry is read, so the list must hold at least one
                // entry.
                this.FeaturePointEnable = contAreaObj.CamLayoutInfo.CamLayoutList[0].FeaturePointEnable;
            }
            UpdateStatusMark();
        }

        /// <summary>
        /// Returns the lowest EffectivePointRatio across the projector layouts, or 0 when that
        /// minimum exceeds 100. For ratios 85 and 40 the result is 40. With no content area or an
        /// empty list, the start value 999 survives and 0 is returned, as it also is when every
        /// ratio is above 100, for example 120.
        /// </summary>
        private double GetDetectGridResult(string cameraId)
        {
            double ret = 0;
            double minValue = 999;
            var contAreaObj = IIAController.Controller.MasterDataManager.Default.GetContentAreasByCameraId(cameraId);

            if(contAreaObj!=null)
            {
                foreach(var item in contAreaObj.PjLayoutInfo.PjLayoutList)
                {
                    if(minValue>item.EffectivePointRatio)
                    {
                        minValue = item.EffectivePointRatio;

                    }
                }
            }

            if(minValue<=100.0f) 
            {
                ret = minValue;
            }
            return ret;
        }

        private void UpdateStatusMark()
        {
            // カメラごとの
            double mark = GetDetectGridResult(this.ObjectId);
            // Because missing projector layout data yields 0, the mark shows whenever
            // FeaturePointEnable is true. UpdateShowData sets FeaturePointEnable false when no
            // content area exists. Hidden keeps the image's layout space.
            if(FeaturePointEnable && mark<10.0)
            {
                StatusImageVisibility = Visibility.Visible;
            }
            else
            {
                StatusImageVisibility = Visibility.Hidden;

            }
        }

        [ObservableProperty]
        private bool _featurePointEnable = true;

        [ObservableProperty]
        private Visibility _statusImageVisibility = Visibility.Hidden;

        [ObservableProperty]
        [NotNull]
        private string _devicesName = string.Empty;
    }
}
