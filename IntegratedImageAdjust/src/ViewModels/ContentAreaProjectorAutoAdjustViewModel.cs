using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using log4net.Repository.Hierarchy;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorviZa.CommunicationMsg;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Camera;
using LorviZa.ViewModels.Common;
using LorviZa.Views.Pages;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Policy;
using System.Security.RightsManagement;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Wpf.Ui.Common;
using Wpf.Ui.Common.Interfaces;
using LorviZa.ViewModels.Contents;
using LorviZa.SingletonModel;

namespace LorviZa.ViewModels
{
    public partial class ContentAreaProjectorAutoAdjustViewModel : BasePageViewModel, INavigationAware
    {
        #region Private private
        [ObservableProperty]
        private int _status = 1;

        [ObservableProperty]
        private bool _adjustStatus; // when state is running, value is true.

        [ObservableProperty]
        private int _cameraUnits; // camera number

        [ObservableProperty]
        private int _layoutType;

        [ObservableProperty]
        private ObservableCollection<CameraInfoItem> _cameraList = new ObservableCollection<CameraInfoItem>();

        [ObservableProperty]
        private ObservableCollection<CameraLayoutSetting> _cameraSettingList = new ObservableCollection<CameraLayoutSetting>();

        [ObservableProperty]
        private string _statusMsg = "Camera settings are not complete";

#if false // duplicate piece: the copy built is in ContentAreaProjectorAutoAdjustViewModel.HintIcon.cs
        [ObservableProperty]
        private SymbolRegular _hintMsgIcon = SymbolRegular.Warning24;
#endif

        [ObservableProperty]
        private System.Windows.Media.Brush _iconColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00b7f1"));

        [ObservableProperty]
        private bool _isHorizontalMode = true;

        [ObservableProperty]
        private bool _horModeEnabled = true;

        [ObservableProperty]
        private bool _verModeEnabled = true;

        [ObservableProperty]
        private bool _normalModeEnabled = true;

        [ObservableProperty]
        private bool _r360ModeEnabled = true;

        [ObservableProperty]
        private bool _oneByoneEnabled = true;

        [ObservableProperty]
        private bool _autoBtnEnable = true;

        [ObservableProperty]
        private bool _camUnitsEnabled = true;

        [ObservableProperty]
        private bool _radioBtnEnabled = true;

        private bool _contentsEstablish = true;

        [ObservableProperty]
        private bool _isColorModeChecked = true;

        private bool isUnitySend = false;

        private List<ExposureInfoArea> CameraLayoutList = new List<ExposureInfoArea>();

        [ObservableProperty]
        private ObservableCollection<PjLayout> _detectionList = new ObservableCollection<PjLayout>();

        [ObservableProperty]
        private ObservableCollection<AutoAdjustPageContentModel> _cameraInfoOutPutResults = new ObservableCollection<AutoAdjustPageContentModel>();

        [ObservableProperty]
        private ObservableCollection<ComDeviceItem> _comDeviceList = new ObservableCollection<ComDeviceItem>();

        [ObservableProperty]
        private ObservableCollection<AutoAdjustDetectionItem> _autoAdjustDetectionList = new ObservableCollection<AutoAdjustDetectionItem>();

        [ObservableProperty]
        private int _cameraUnitsMin = 1;

        [ObservableProperty]
        private int _cameraUnitsMax = 6;

        private GarvoLio.Data.ContentsOutlineSimObject contents;

        [ObservableProperty]
        private bool _detectionBtnEnable;

        private ContentAreaMsg updateObjectMsg;

        [ObservableProperty]
        private bool _showDetectResult;

        [ObservableProperty]
        private int _tabSelectIndex;

        [ObservableProperty]
        private ComDeviceItem _comDeviceSelectItem;

        public int SelectIndex = 0;

        [ObservableProperty]
        private int _cameraListSelectIndex;

        public Action<int> UpdateLayoutType;
        public Action<bool> UpdateHorVerMode;
        public Action<int> UpdateUnits;
        public Action<int> UpdateColorModel;

        /// <summary>
        /// Device whose monitor choice page StartAutoAdjust has opened; empty again once that page has called back.
        /// </summary>
        private string mMonitorID = string.Empty;

        /// <summary>
        /// Called back by the monitor choice page when the choice for mMonitorID is done: ends that device's wait in StartAutoAdjust.
        /// </summary>
        private void ProjectorlayoutCallback()
        {
            mMonitorID = string.Empty;
        }
        public Action<bool> DataGridSelectIndex;
        public Action RefreshDataGrid;

        public bool IscameraAutoLinkSim = false;

        public bool IsLoad;

        public bool blnInit = false;

        private SimAutoGeoEdgeblendingController _autoGeoBlendController = new SimAutoGeoEdgeblendingController();
        #endregion

        #region Public public

        public OnRefreshLoadImageCallbackSim refreshLoadImageCallback;
        #endregion

        #region
        public ContentAreaProjectorAutoAdjustViewModel() : base()
        {
            IsActive = true;

            updateObjectMsg = CommunicationMsgManager.Default.GetMessage<ContentAreaMsg>();

            #region
            // contents is always null at this point in the constructor, so the object is always
            // looked up by ObjectId. It stays null when that object is not a
            // ContentsOutlineSimObject.
            if (contents == null)
            {
                BaseObject obj = MasterDataManager.Default.GetObject(this.ObjectId);
                if (obj is GarvoLio.Data.ContentsOutlineSimObject)
                {
                    contents = (GarvoLio.Data.ContentsOutlineSimObject)obj;
                }
            }
            #endregion
        }
        protected override void OnActivated()
        {
            base.OnActivated();

            // Each handler registered here is removed in OnDeactivated, keyed by message type and
            // token, so the same pairs must be used there.
            WeakReferenceMessenger.Default.Register<string, string>(this, Messager.MessageToken.RefreshCamtoPjBindingInfo, (o, m) =>
            {
                RefreshCamTpPjLayoutBinding();
            });

            WeakReferenceMessenger.Default.Register<List<string>, string>(this, Messager.MessageToken.UpdateContentsEstablishState, (o, m) =>
            {
                UpdateContentsEstablishState(m);
            });

            WeakReferenceMessenger.Default.Register<Messager.DeviceTreeUpdateMessage, string>(this, Messager.MessageToken.CameraAutoLinkSim, (o, m) =>
            {
                cameraAutoLinkSim(m);
            });

            WeakReferenceMessenger.Default.Register<object, string>(this, Messager.MessageToken.UpdateContentsCircleRadian, (o, m) =>
            {
                Set360ModeEnabled(m);
            });
            //added as part of INC0016537
            WeakReferenceMessenger.Default.Register<string, string>(this, Messager.MessageToken.SimCameraLayoutCaptureImage, (o, m) =>
            {
                CaptureCameraImage();
            });
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();

            // Unregister only takes effect when the generic types and token match the Register
            // call exactly.
            WeakReferenceMessenger.Default.Unregister<string, string>(this, Messager.MessageToken.RefreshCamtoPjBindingInfo);
            WeakReferenceMessenger.Default.Unregister<List<string>, string>(this, Messager.MessageToken.UpdateContentsEstablishState);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, Messager.MessageToken.UpdateContentAreaHintMsg);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, Messager.MessageToken.SimCameraLayoutCaptureImage);
        }


        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // While blnInit is true the three cases below are skipped. Loaded keeps it true around
            // InitLayoutInfo so that restoring saved values does not wipe saved detection results.
            if (!blnInit)
            {
                switch (e.PropertyName)
                {
                    // Changing the camera count makes existing grid detections and projector
                    // results stale. Every camera's IsDetectGridDone flag is reset and all result
                    // lists are emptied before updateMsg sends out the new state.
                    case nameof(CameraUnits):
                        changeCameraLayout();
                        RefreshAutoPlacementBtnEnable();
                        RefreshCamLayoutHV();
                        // This case, and the two below, dereference contents without a null check,
                        // so contents must have been resolved from ObjectId before any of these
                        // properties change while blnInit is false.
                        contents.IsHorizontalMode = IsHorizontalMode;
                        // ToList takes a snapshot, so ForEach walks a copy rather than the live
                        // layout list.
                        contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.IsDetectGridDone = false);
                        CameraInfoOutPutResults.Clear();
                        contents.PjLayoutInfo.PjLayoutList.ToList().ForEach(item => item.PjDeviceResultList.Clear());
                        //Send contentsmsg to include IsHorizontalMode and CameraUnits
                        this.updateMsg();
                        ClearCameraLayoutState();
                        break;
                    // An orientation change throws away detection results just as the camera count
                    // case does. It also announces the new arrangement mode before updating
                    // contents.
                    case nameof(IsHorizontalMode):

                        #region change IsHorizontalMode
                        RefreshHorVerMode();

                        List<object> msgSend = new List<object> { };
                        // The mode is sent as a string, "1" for horizontal and "2" for vertical.
                        // Receivers of RefershCamLayoutArrangementMode read it in that form.
                        msgSend.Add(IsHorizontalMode ? "1" : "2");
                        msgSend.Add("true");
                        WeakReferenceMessenger.Default.Send(msgSend, Messager.MessageToken.RefershCamLayoutArrangementMode);

                        //set narrow from wide
                        contents.IsHorizontalMode = IsHorizontalMode;
                        RefreshCamLayoutHV();

                        contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.IsDetectGridDone = false);
                        CameraInfoOutPutResults.Clear();
                        contents.PjLayoutInfo.PjLayoutList.ToList().ForEach(item => item.PjDeviceResultList.Clear());
                        //Send contentsmsg to include IsHorizontalMode and CameraUnits
                        this.updateMsg();
                        ClearCameraLayoutState();
                        // DataGridSelectIndex is called without a null check, so the view must
                        // assign it before IsHorizontalMode can change.
                        DataGridSelectIndex(true);
                        #endregion

                        break;
                    case nameof(LayoutType):

                        #region change CameraLayout
                        RefreshHorVerMode();

                        // The payload order is layout type first, then the "1"/"2" orientation
                        // flag. Listeners on RefershLayoutType index into the list by that order.
                        List<object> layoutTypeMessage = new List<object> { LayoutType.ToString() };
                        layoutTypeMessage.Add(IsHorizontalMode ? "1" : "2");
                        WeakReferenceMessenger.Default.Send<List<object>, string>(layoutTypeMessage, Messager.MessageToken.RefershLayoutType);

                        //set narrow from wide
                        contents.LayoutType = LayoutType;
                        RefreshCamLayoutHV();
                        contents.IsHorizontalMode = IsHorizontalMode;

                        contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.IsDetectGridDone = false);
                        CameraInfoOutPutResults.Clear();
                        contents.PjLayoutInfo.PjLayoutList.ToList().ForEach(item => item.PjDeviceResultList.Clear());
                        //Send contentsmsg to include IsHorizontalMode and CameraUnits
                        this.updateMsg();
                        ClearCameraLayoutState();
                        // After a layout change the camera selection goes back to the first entry.
                        CameraListSelectIndex = 0;
                        #endregion

                        break;
                }
            }
        }

        [RelayCommand]
        public void Loaded(object obj)  
        {
            // This sets the base IsActive again on load, so the message registrations made in
            // OnActivated are in effect whenever the page is shown.
            base.IsActive = true;

            //Send msg to update floating window show
            if (VisCameraLayoutWinShow())
            {
                WeakReferenceMessenger.Default.Send("true", Messager.MessageToken.CameraLayoutFloatingWinShow);
            }
            else
            {
                WeakReferenceMessenger.Default.Send("false", Messager.MessageToken.CameraLayoutFloatingWinShow);
            }

            // Set blnInit before InitLayoutInfo so the property assignments it makes skip the
            // OnPropertyChanged handlers, which would otherwise clear detection results and send
            // update messages while the page is only loading.
            blnInit = true;
            InitLayoutInfo();
            RefreshAutoPlacementBtnEnable();
            RefreshCamLayoutHV();
            // blnInit goes back to false here, so from this point on a change to CameraUnits,
            // IsHorizontalMode or LayoutType clears the detection state again.
            blnInit = false;
            Layoutlimit();
            LoadDetectGridResult();
            RefreshHorVerMode();
            // The layout info is broadcast after the restore and the mode refresh, so receivers
            // get the final restored values.
            WeakReferenceMessenger.Default.Send(CreateLayoutInfo(), Messager.MessageToken.InitLayoutInfo);
            this.updateMsg();
        }

        [RelayCommand]
        public void LoadCameraList(object obj)
        {
            // A 3D camera is added only when at least one simulated content area exists, and only
            // once per camera id. The cast assumes GetObject returns a CameraObject for every id
            // in CameraList.
            MasterDataManager.Default.CameraList.ForEach(c =>
            {
                var contents = MasterDataManager.Default.ContentAreaSimList(true);
                if(contents != null && contents.Count > 0)
                {
                    if ((MasterDataManager.Default.GetObject(c.ObjId) as CameraObject).Is3DObject && CameraList.ToList().FindIndex(o => o.CameraID == c.ObjId) < 0)
                    {
                        var cameraItem = new CameraInfoItem();
                        cameraItem.CameraID = c.ObjId;
                        cameraItem.CameraName = c.ObjName;
                        cameraItem.IsShow = true;
                        CameraList.Add(cameraItem);
                    }
                }
            });
            // A camera already bound in any content area's camera layout is hidden, so it cannot
            // be chosen twice. The placeholder entry, whose id is empty, is skipped.
            foreach (var cameraInfo in CameraList)
            {
                if (!string.IsNullOrEmpty(cameraInfo.CameraID))
                {
                    var contents = MasterDataManager.Default.ContentAreaSimList(true);
                    if(contents != null && contents.Count>0)
                    {
                        if (contents.Any(z => z.CamLayoutInfo.CamLayoutList.Any(v => v.CameraID == cameraInfo.CameraID)))
                        {
                            cameraInfo.IsShow = false;
                        }
                        else
                        {
                            cameraInfo.IsShow = true;
                        }
                    }
                    
                }
            }
            // Index 0 is kept as a "---" placeholder with an empty id, meaning no camera. It is
            // inserted once, only when the first entry is a real camera or the list is empty.
            if (CameraList.Count > 0)
            {
                if (!string.IsNullOrEmpty(CameraList[0].CameraID))
                {
                    var cameraInfo = new CameraInfoItem();
                    cameraInfo.CameraID = string.Empty;
                    cameraInfo.CameraName = "---";
                    cameraInfo.IsShow = true;
                    CameraList.Insert(0, cameraInfo);
                }
            }
            else if (CameraList.Count == 0)
            {
                var firstItem = new CameraInfoItem();
                firstItem.CameraID = string.Empty;
                firstItem.CameraName = "---";
                firstItem.IsShow = true;
                CameraList.Insert(0, firstItem);
            }
            var cameraList = MasterDataManager.Default.CameraList.Where(m => { return m.Is3DObject; }).ToList();
            // The list is expected to hold the 3D cameras plus one placeholder. When the count
            // differs, entries whose ids no longer exist are removed, walking backwards so that
            // RemoveAt does not shift the items still to be visited. The empty-id placeholder is
            // always kept.
            if (CameraList.Count != (cameraList.Count + 1))
            {
                var exist = cameraList.Select(c => { return c.ObjId; }).ToHashSet<string>();
                for (int i = CameraList.Count - 1; i >= 0; i--)
                {
                    var item = CameraList[i];
                    if (!exist.Contains(item.CameraID) && item.CameraID != "")
                    {
                        CameraList.RemoveAt(i);
                    }
                }
            }

        }

        /// <summary>
        /// Auto Placement Click
        /// </summary>
        [RelayCommand]
        public void AutoPlacementAndLink()
        {
            #region
            GarvoLio.Data.ContentsOutlineSimObject contents = (GarvoLio.Data.ContentsOutlineSimObject)MasterDataManager.Default.GetObject(ObjectId);
            int emptyCamIndexCnt = 0;
            // Every layout slot without a camera will get a new virtual camera from the dialog.
            for (int i = 0; i < contents.CamLayoutInfo.CamLayoutList.Count(); i++)
            {
                if (string.IsNullOrEmpty(contents.CamLayoutInfo.CamLayoutList[i].CameraID))
                {
                    emptyCamIndexCnt++;
                }
            }
            // The check uses the existing camera count plus the planned new ones. For example,
            // with 4 cameras, 3 empty slots and a limit of 6, 4 + 3 = 7 is over the limit, so a
            // warning is shown and the dialog is not opened.
            if (MasterDataManager.Default.GetObjectNum(ObjectTypes.Camera) + emptyCamIndexCnt > GlobalSettingModeService.Instance.globalObjNumMode.Camera_Num)
            {
                Views.Windows.MessageBoxWindow.ShowWarningDialog(null, ErrorCode.S_MaximumNumErrorCode, "", "");
                return;
            }
            #endregion

            Window window = (Window)App.GetService<Wpf.Ui.Mvvm.Contracts.INavigationWindow>();

            var dlg = new Views.Windows.AddAndLinkVirtualCameraPopWindow(ObjectId)
            {
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
                Owner = window,
            };
            // ShowDialog blocks until the dialog closes. The button state is refreshed only after
            // that, so the new links are already in place when it is recalculated.
            dlg.ShowDialog();
            RefreshAutoPlacementBtnEnable();
        }
        #endregion
    }
}
