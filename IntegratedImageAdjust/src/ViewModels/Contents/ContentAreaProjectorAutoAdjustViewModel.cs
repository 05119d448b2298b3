using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorviZa.CommunicationMsg;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Camera;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages;
using LorviZa.Views.Pages.Contents;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Wpf.Ui.Common;
using Wpf.Ui.Common.Interfaces;
using LorviZa.SingletonModel;

namespace LorviZa.ViewModels.Contents
{
    public partial class ContentAreaProjectorAutoAdjustViewModel : BasePageViewModel, INavigationAware
    {
        private ContentsOutlineObject contents = null;
        public Action<int> UpdateLayoutType;
        public Action<int> UpdateUnits;
        public Action<bool> UpdateHorVerMode;
        public Action<bool> DataGridSelectIndex;
        public Action RefreshDataGrid;
        public Action<int> UpdateColorModel;
        public bool blnInit = false;
        public OnRefreshLoadImageCallback refreshLoadImageCallback;
        private Dictionary<string, Dictionary<string, IIAPjCmdValueSet>> oldSettings = null;
        private ContentAreaMsg updateObjectMsg = null;
        
        [ObservableProperty]
        private int _status = 1;
        [ObservableProperty]
        private ObservableCollection<CameraInfoItem> _cameraList = new ObservableCollection<CameraInfoItem>();
        [ObservableProperty]
        private ObservableCollection<CameraLayoutSetting> _cameraSettingList = new ObservableCollection<CameraLayoutSetting>();
        [ObservableProperty]
        private bool _adjustStatus;
        [ObservableProperty]
        private int _cameraUnits;
        [ObservableProperty]
        private string _statusMsg = "Camera settings are not complete";
        [ObservableProperty]
        private SymbolRegular _hintMsgIcon = (SymbolRegular)0xE5ED;
        [ObservableProperty]
        private int _layoutType;
        [ObservableProperty]
        private Brush _iconColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00b7f1"));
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
        [ObservableProperty]
        private bool _detectionBtnEnable = false;
        [ObservableProperty]
        private ObservableCollection<PjLayout> _detectionList = new ObservableCollection<PjLayout>();
        [ObservableProperty]
        private ObservableCollection<AutoAdjustPageContentModel> _cameraInfoOutPutResults = new ObservableCollection<AutoAdjustPageContentModel>();
        [ObservableProperty]
        private bool _showDetectResult = false;
#if false // duplicate piece: the copy built is in ContentAreaProjectorAutoAdjustViewModel.ListSources.cs
        [ObservableProperty]
        private ObservableCollection<ComDeviceItem> _comDeviceList = new ObservableCollection<ComDeviceItem>();
        [ObservableProperty]
        private ComDeviceItem _comDeviceSelectItem = null;
#endif
        [ObservableProperty]
        private int _tabSelectIndex = 0;
        [ObservableProperty]
        private int _cameraListSelectIndex = 0;
        private List<string> PJList = new List<string>();
        private ProjectorContentsAdjustPanel ProjectorrootPanel = new ProjectorContentsAdjustPanel();
#if false // duplicate piece: the copy built is in ContentAreaProjectorAutoAdjustViewModel.ListSources.cs
        [ObservableProperty]
        private ObservableCollection<AutoAdjustDetectionItem> _autoAdjustDetectionList = new ObservableCollection<AutoAdjustDetectionItem>();
#endif
        [ObservableProperty]
        private bool _isManualChecked;
        [ObservableProperty]
        private bool _isLastChecked;
        [ObservableProperty]
        private bool _isAutomaticChecked = true;
        [ObservableProperty]
        private bool _isManualEnabled;
        [ObservableProperty]
        private bool _isLastEnabled;
        [ObservableProperty]
        private bool _isExposureEnable;
        [ObservableProperty]
        private int _cameraUnitsMin = 1;
        [ObservableProperty]
        private int _cameraUnitsMax = 6;
        public int SelectIndex = 0;
        private bool isMixResolution = false;
        private bool isMixModelTypes = false;
        private bool isContainsBlackLevelSupported;
        private AutoGeoEdgeblendingController _autoGeoBlendController = new AutoGeoEdgeblendingController();
        [ObservableProperty]
        private bool _isNumProjectionChecked;
#if false // duplicate piece: the copy built is in ContentAreaProjectorAutoAdjustViewModel.ListSources.cs
        [ObservableProperty]
        private ObservableCollection<string> _stacksList = new ObservableCollection<string>();
        [ObservableProperty]
        private string _selectStacks;
#endif
        public int SelectedStacksIndex = 0;

        private bool IsLinked = true;
        [ObservableProperty]
        private bool _monochromeIsEnabled = false;
        [ObservableProperty]
        private bool _isHasLicense;
        [ObservableProperty]
        private bool _isActivated = true;
        [ObservableProperty]
        private bool _autoZoomShiftVisible;
        [ObservableProperty]
        private int _autoLensCtrlTabSelectIndex;

        public bool IsLoad = false;

        private CameraSettingsGraph graphPanel;

        ExposureHelp _autoExposure = new ExposureHelp();
        AutoAdjustHelp _autoAdjust = new AutoAdjustHelp();

        public ContentAreaProjectorAutoAdjustViewModel()
        {
            IsActive = true;
            updateObjectMsg = CommunicationMsgManager.Default.GetMessage<ContentAreaMsg>();
            if (this.contents == null)
            {
                BaseObject bo = MasterDataManager.Default.GetObject(ObjectId);
                if (bo is ContentsOutlineObject contentsOutline)
                {
                    this.contents = contentsOutline;
                }
            }
            // If auto zoom/shift is hidden, the lens control opens on its second tab instead.
            AutoZoomShiftVisible = !GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.IsNotShowAutoZoomShift;
            if (!AutoZoomShiftVisible)
            {
                AutoLensCtrlTabSelectIndex = 1;
            }
        }

        /// <summary>
        /// Property changes made while blnInit is set skip every case in this switch, so no layout
        /// message is sent and no result is cleared.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // The reset steps below run only when a user changes these properties. UpdateShowData
            // and Loaded set blnInit while they load the stored values, so loading does not wipe
            // detection results or resend layout messages.
            if (blnInit == false)
            {
                switch (e.PropertyName)
                {
                    case "CameraUnits":
                        // A change in camera count makes every earlier detection invalid. The
                        // grid-done flags, output results and per-projector results are all
                        // cleared, and the geometry setting is reset, so stale results cannot be
                        // used with the new layout.
                        changeCameraLayout();
                        RefreshAutoPlacementBtnEnable();
                        RefreshCamLayoutHV();
                        // 自动方式下
                        contents.IsHorizontalMode = IsHorizontalMode;
                        // ToList() takes a snapshot before the items are changed. The same pattern
                        // is used in the other branches.
                        this.contents.CamLayoutInfo.CamLayoutList.ToList().ForEach((item) =>
                        {
                            item.IsDetectGridDone = false;
                        });
                        this.CameraInfoOutPutResults.Clear();
                        this.contents.PjLayoutInfo.PjLayoutList.ToList().ForEach((item) => { item.PjDeviceResultList.Clear(); });
                        updateMsg();
                        ClearCameraLayoutState();
                        _autoGeoBlendController.ClearRecentlyGeoSetting(contents);
                        break;
                    case "IsHorizontalMode":
                        RefreshHorVerMode();
                        List<object> paramsL = new List<object>();
                        // The message payload is an orientation code followed by a flag: "1" for
                        // horizontal and "2" for vertical.
                        paramsL.Add(IsHorizontalMode ? "1" : "2");
                        paramsL.Add("true");
                        WeakReferenceMessenger.Default.Send(paramsL, MessageToken.PJRefershCamLayoutArrangementMode);
                        // 自动方式下
                        contents.IsHorizontalMode = IsHorizontalMode;
                        // 改变水平摆放↓
                        RefreshCamLayoutHV();
                        this.contents.CamLayoutInfo.CamLayoutList.ToList().ForEach((item) =>
                        {
                            item.IsDetectGridDone = false;
                        });
                        this.CameraInfoOutPutResults.Clear();
                        this.contents.PjLayoutInfo.PjLayoutList.ToList().ForEach((item) => { item.PjDeviceResultList.Clear(); });
                        updateMsg();
                        ClearCameraLayoutState();
                        if (IsNumProjectionChecked)
                            StartProjectorProjectionNum();
                        DataGridSelectIndex(true);
                            break;
                    case "LayoutType":
                        RefreshHorVerMode();
                        List<object> paramsLL = new List<object>();
                        paramsLL.Add(LayoutType.ToString());
                        // Here the layout type comes first and the orientation code ("1" or "2")
                        // second. This is a different order from the IsHorizontalMode message
                        // above.
                        paramsLL.Add(IsHorizontalMode ? "1" : "2");
                        WeakReferenceMessenger.Default.Send(paramsLL, MessageToken.PJRefershLayoutType);
                        // 自动方式下
                        contents.LayoutType =  LayoutType;

                        // 改变水平摆放↓
                        RefreshCamLayoutHV();
                        // 自动方式下
                        contents.IsHorizontalMode = IsHorizontalMode;
                        this.contents.CamLayoutInfo.CamLayoutList.ToList().ForEach((item) =>
                        {
                            item.IsDetectGridDone = false;
                        });
                        this.CameraInfoOutPutResults.Clear();
                        this.contents.PjLayoutInfo.PjLayoutList.ToList().ForEach((item) => { item.PjDeviceResultList.Clear(); });
                        updateMsg();
                        ClearCameraLayoutState();
                        if (IsNumProjectionChecked)
                            StartProjectorProjectionNum();
                        // After a layout type change, camera selection goes back to the first row.
                        CameraListSelectIndex = 0;
                        break;
                    case "TabSelectIndex":
                        if (this.TabSelectIndex != 0)
                        {
                            WeakReferenceMessenger.Default.Send<string, string>("false", MessageToken.CameraLayoutFloatingWinShow);
                        }
                        LorviZa.Utilities.Utilities.CheckStandbyStatus(contents);
                        break;
                    // Exposure can only be set when detection is enabled and the "last" option is
                    // not checked. This check is repeated for both triggering properties, so
                    // changing either one updates the result.
                    case "DetectionBtnEnable":
                        IsExposureEnable = (IsLastChecked == false && DetectionBtnEnable == true);
                        break;
                    case nameof(IsLastChecked):
                        IsExposureEnable = (IsLastChecked == false && DetectionBtnEnable == true);
                        break;
                    default:
                        break;
                }
            }
        }
        public override void UpdateShowData(string message)
        {
            loadCameraPanel();
            // blnInit must be set before LayoutType, IsHorizontalMode and CameraUnits are assigned
            // below. Without it, each assignment would run the reset branch in OnPropertyChanged
            // and clear the stored detection results while they are being loaded.
            blnInit = true;
            if (!string.IsNullOrEmpty(message))
            {
                base.UpdateShowData(message);
            }
            
            LoadCameraList(null);
            if (this.contents == null)
            {
                BaseObject bo = MasterDataManager.Default.GetObject(ObjectId);
                if (bo is ContentsOutlineObject contentsOutline)
                {
                    this.contents = contentsOutline;
                }
            }
            if (this.contents != null && !this.contents.Is3DObject)
            {
                LayoutType = this.contents.LayoutType;
                IsHorizontalMode = this.contents.IsHorizontalMode;
                // The camera count comes from the stored layout list. An empty list is then forced
                // to one camera in a 1x1 grid, so the page never shows zero units.
                CameraUnits = this.contents.CamLayoutInfo.CamLayoutList.Count;
                if (contents.CamLayoutInfo.CamLayoutList.Count == 0)
                {
                    CameraUnits = 1;
                    contents.CamLayoutInfo.CamLayoutNumH = 1;
                    contents.CamLayoutInfo.CamLayoutNumV = 1;
                    initCameraLayout();
                }
                setCameraLayoutList();
                updateMsg();
            }
            // Once the flag is cleared, later changes to these properties come from the user
            // again, so they clear detection state and send layout messages.
            blnInit = false;
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            
            // The handlers registered here are removed in OnDeactivated using the same tokens, so
            // one page instance does not receive messages twice.
            WeakReferenceMessenger.Default.Register<ContentAreaProjectorAutoAdjustViewModel, string, string>(this, MessageToken.RefreshCamtoPjBindingInfo, (r, m) =>
            {
                r.RefreshCamTpPjLayoutBinding();
            });
            WeakReferenceMessenger.Default.Register<ContentAreaProjectorAutoAdjustViewModel, string, string>(this, MessageToken.ContentsAreaClearDetectGridDone, (r, m) =>
            {
                this.ClearDetectGrid(m);
            });
            WeakReferenceMessenger.Default.Register<ContentAreaProjectorAutoAdjustViewModel, object, string>(this, MessageToken.NotifyLicenseRegistrationStatus, (r, m) =>
            {
                this.ManageLicense(m);
            });
            WeakReferenceMessenger.Default.Register<ContentAreaProjectorAutoAdjustViewModel, string, string>(this, MessageToken.AutoZoomShiftStartAutoAdjust, (r, m) =>
            {
                StartAutoAdjustFromAZS();
            });
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();

            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.RefreshCamtoPjBindingInfo);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ContentsAreaClearDetectGridDone);
            // The license registration is removed with true as the recipient instead of this,
            // unlike the other three unregister calls.
            WeakReferenceMessenger.Default.Unregister<object, string>(true, MessageToken.NotifyLicenseRegistrationStatus);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.AutoZoomShiftStartAutoAdjust);
        }

        [RelayCommand]
        public void Loaded(object obj)
        {
            IsHasLicense = LicenseUtility.GetLicenseStateByLicenseNameWordKey(LicenseUtility.ISOPRONAME);
            IsActivated = IsHasLicense;
            IsActive = true;
            GetAllpjId();
            WeakReferenceMessenger.Default.Send<string, string>("true", MessageToken.CameraLayoutFloatingWinShow);
            // blnInit covers only the initial layout refresh. Layoutlimit and the steps after it
            // run with the flag cleared, so property changes they make can trigger the reset logic
            // in OnPropertyChanged.
            blnInit = true;
            InitLayoutInfo();
            RefreshAutoPlacementBtnEnable();
            RefreshCamLayoutHV();
            blnInit = false;
            Layoutlimit();
            LoadDetectGridResult();
            CheckDetectGridDone();
            RefreshHorVerMode();
            WeakReferenceMessenger.Default.Send(CreateLayoutInfo(), MessageToken.PJInitLayoutInfo);
            // The floating camera layout window is shown first and hidden again if another tab is
            // active or the view reports it should not be visible.
            if(this.TabSelectIndex!=0 || !this.VisCameraLayoutWinShow())
            {
                WeakReferenceMessenger.Default.Send<string, string>("false", MessageToken.CameraLayoutFloatingWinShow);
            }
            contents.PjLayoutInfo.IsMixResolution = isMixResolution = CheckPjResolution();
            contents.PjLayoutInfo.IsMixModelTypes = isMixModelTypes = CheckPjModelTypes();
            contents.PjLayoutInfo.IsContainsBlackLevelSupported = isContainsBlackLevelSupported=CheckPjNoSupportBlackLevel();
            AddStackNum();
            updateMsg();
            LorviZa.Utilities.Utilities.CheckStandbyStatus(contents);
        }

        private void AddStackNum()
        {
            int num = contents.PjLayoutInfo.PjLayoutNumS;
            this.StacksList.Clear();
            if (num > 0)
            {
                for (var i = 0; i < num; i++)
                {
                    this.StacksList.Add((i + 1).ToString());
                }
            }
            else
            {
                this.StacksList.Add("1");
            }
            // In manual mode the earlier stack choice is kept if it is still in range. For
            // example, an index of 3 with only 2 stacks falls back to index 0. In other modes the
            // first stack is always selected.
            if (IsManualChecked)
            {
                if (StacksList.Count > SelectedStacksIndex)
                {
                    SelectStacks = StacksList[SelectedStacksIndex].ToString();
                }
                else
                {
                    SelectStacks = StacksList[0].ToString();
                    SelectedStacksIndex = 0;
                }
            }
            else
            {
                SelectStacks = StacksList[0].ToString();
            }
        }

#if false // left out: re-runs placement through AutoPlacement/StartAutoPlacement/EdidManager and messages that no part defines; nothing binds FilterCheckedCommand
        /// <summary>
        /// Turns every detection filter for the given camera on or off to match its activate
        /// checkbox, then runs detection again inside a progress dialog.
        /// </summary>
        [RelayCommand]
        private void FilterChecked(object obj)
        {
            var cameraArea = obj as CameraInfoArea;
            if (cameraArea == null)
                return;
            ContentsOutlineObject contentArea = MasterDataManager.Default.GetObject(cameraArea.ContentOutlineObjId) as ContentsOutlineObject;
            try
            {
                // The exception is caught just below and only logged, so the method carries on. In
                // that case contentArea is still null when it reaches the dialog action.
                if (contentArea == null)
                {
                    throw new InvalidOperationException("ContentAreaProjectorAutoAdjustViewModel.cs FilterChecked contentArea is null");
                }
                for (int i = 0; i < contentArea.CamLayoutInfo.CamLayoutList.Count; i++)
                {
                    if (contentArea.CamLayoutInfo.CamLayoutList[i].CameraID == cameraArea.CameraID)
                    {
                        if (cameraArea.IsActivateChecked)
                        {
                            // Only filters whose state differs are changed. Each filter ends with
                            // FilterEnable equal to IsActivateChecked.
                            contentArea.CamLayoutInfo.CamLayoutList[i].PjObjectFilterList.Where(f => f.FilterEnable == false).ToList().ForEach(f => f.FilterEnable = true);
                        }
                        else
                        {
                            contentArea.CamLayoutInfo.CamLayoutList[i].PjObjectFilterList.Where(f => f.FilterEnable == true).ToList().ForEach(f => f.FilterEnable = false);
                        }
                        // Camera IDs are treated as unique, so the first match ends the loop.
                        break;
                    }
                }

            }
            catch (InvalidOperationException exception)
            {
                LogUtils.Error(exception);
            }
            ProgressBarWindow.ShowDialog(null, () =>
            {
                SendMsgClearAutoPlacementResult();
                AutoPlacement(contentArea);
                SendMsgRefreshCamObj("mask");
                ReSetDetectGridDone(contentArea);
                // With more than one stack, the EDID is switched once for each step up to the
                // selected stack index, with a 2 second pause after each call, before placement
                // runs again. For example, index 2 switches stacks 1 and 2 and then waits about 4
                // seconds.
                if (IsNumProjectionChecked && contentArea.PjLayoutInfo.PjLayoutNumS > 1)
                {
                    int stackindex = SelectedStacksIndex;
                    for (int i = 1; i <= stackindex; i++)
                    {
                        // The asynchronous call is not awaited here. The fixed sleep is the only
                        // gap between EDID switches.
                        EdidManager.Instance.ChangeEdidAsync(contentArea, i);
                        Thread.Sleep(2000);
                    }
                    StartAutoPlacement(contentArea);
                }
            }, LanguageUtils.GetLanguageText("O_CAM_FP_Detecting"), LanguageUtils.GetLanguageText("O_CAM_FP_DMsg"), false, LanguageUtils.GetLanguageText("GL_Abort"));
        } 
#endif
    }
}
