/*
 * Drives the simulation page that places cameras over an FMP content area, runs feature-point
 * (grid) detection and shows the results for each output. The content area object resolved from
 * ObjectId holds the camera slots (CamLayoutList) and the output slots (PjLayoutList), while
 * CameraSettingList mirrors the camera slots one-to-one by index for the grid. Most handlers
 * change a slot, reset the detection flags, then call updateMsg, which recomputes the reliability
 * text and runs the status cascade in checkStatus. Detection and capture run inside
 * ProgressBarWindow.ShowDialog work callbacks, with UI updates marshalled through
 * Dispatcher.Invoke, and results are read back from checkpoint.json in the workspace into
 * AutoAdjustPageContentModel rows. The blnInit flag must be set while loading so property-change
 * side effects stay off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Wpf.Ui.Common;
using Wpf.Ui.Mvvm.Contracts;
using System.Collections.ObjectModel;
using LorviZa.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.Common;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Services;
using LorviZa.CommunicationMsg;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Controller;
using LorviZa.Views.Windows;
using LorviZa.Common;
using LorviZa.Views.Pages.Camera;
using LorviZa.Extensions;
using LorviZa.Utilities;
using Newtonsoft.Json;
using LorviZa.ViewModels.Camera;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Projector;
using IIAController;
using GarvoLio.Data;
using System.Threading;
using CameraInfoArea = LorviZa.ViewModels.Camera.CameraInfoArea;
using LorviZa.SingletonModel;


namespace LorviZa.ViewModels
{
    public partial class ContentAreaFmpAutoAdjustViewModel : BasePageViewModel, Wpf.Ui.Common.Interfaces.INavigationAware
    {
        #region property

        /// <summary>
        /// Numeric page state written only by checkStatus, which sets it to 1, 2, 3, 5 or 8 along
        /// its cascade. AdjustStatus can become true only when this ends at 5.
        /// </summary>
        [ObservableProperty]
        private int _status = 1;

        /// <summary>
        /// True only when checkStatus ends with Status 5 and every output slot has a non-empty
        /// first device ID; it is reset to false at the start of every checkStatus run.
        /// </summary>
        [ObservableProperty]
        private bool _adjustStatus;

        /// <summary>
        /// Number of camera slots. A change made while blnInit is false resizes CamLayoutList,
        /// recomputes the H/V layout and discards every detection result (see OnPropertyChanged).
        /// Layoutlimit keeps it within [CameraUnitsMin, CameraUnitsMax].
        /// </summary>
        [ObservableProperty]
        private int _cameraUnits= 1;

        /// <summary>
        /// Camera choices for the slot combo boxes. After LoadCameraList, index 0 always holds a
        /// "---" entry with an empty CameraID, and IsShow is false for cameras that are already
        /// linked to some content area.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<CameraInfoItem> _cameraList = new ObservableCollection<CameraInfoItem>();

        /// <summary>
        /// One row per camera slot, with Index equal to the slot position in CamLayoutList.
        /// changeCameraLayout and LoadDetectGridResult index both lists with the same number, so
        /// the two lists must stay the same length.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<CameraLayoutSetting> _cameraSettingList = new ObservableCollection<CameraLayoutSetting>();

        /// <summary>
        /// Startup text only; checkStatus replaces it with localized text on every run.
        /// </summary>
        [ObservableProperty]
        private string _statusMsg = "Camera settings are not complete";

        /// <summary>
        /// Info24 marks states that still need user action, and CheckmarkCircle24 marks the Status
        /// 5 result states set in checkStatus.
        /// </summary>
        [ObservableProperty]
        private Wpf.Ui.Common.SymbolRegular _hintMsgIcon = SymbolRegular.Info24;

        /// <summary>
        /// The default matches the brush that checkStatus assigns for every Info24 state, so the
        /// first render agrees with the later states.
        /// </summary>
        [ObservableProperty]
        private System.Windows.Media.Brush _iconColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF00b7f1"));

        [ObservableProperty]
        private ObservableCollection<PjLayout> _detectionList = new ObservableCollection<PjLayout>();

        /// <summary>
        /// Enabled while at least one camera slot has no camera; recomputed by
        /// RefreshAutoPlacementBtnEnable.
        /// </summary>
        [ObservableProperty]
        private bool _autoBtnEnable= true;

        /// <summary>
        /// The three detection-mode radio flags. GetDetectGridMode takes the first true one in the
        /// order colour, monochrome, graycode, and RefreshColorModel sets them from
        /// contents.IsColorMode.
        /// </summary>
        [ObservableProperty]
        private bool _isColorModeChecked = true;

        [ObservableProperty]
        private bool _isMonochromeChecked = false;

        [ObservableProperty]
        private bool _isGraycodeChecked = false;

        /// <summary>
        /// Plain property without change notification, set once in the constructor from the
        /// graycode execute mode in the app config.
        /// </summary>
        public System.Windows.Visibility IsGraycodeVisible { get; set; }

        /// <summary>
        /// One row per output, built by ShowDetectGridResult. The ratio helpers used by checkStatus
        /// read the Progress values from these rows, so clearing the collection changes which
        /// status checkStatus picks.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<AutoAdjustPageContentModel> _cameraInfoOutPutResults =
            new ObservableCollection<AutoAdjustPageContentModel>();

        /// <summary>
        /// Enabled by checkStatus once every slot has a camera and a projection area. It is forced
        /// off again when a single camera is selected in the device combo and any slot is still
        /// undetected.
        /// </summary>
        [ObservableProperty]
        private bool _detectionBtnEnable = false;

        /// <summary>
        /// True only when every camera slot has IsDetectGridDone set (see LoadDetectGridResult) or
        /// right after a successful detection run.
        /// </summary>
        [ObservableProperty]
        private bool _showDetectResult = false;

        /// <summary>
        /// The content area being edited. It is resolved in the constructor or in UpdateShowData,
        /// and nearly every method dereferences it without a null check, so it must be set before
        /// any handler runs.
        /// </summary>
        private GarvoLio.Data.ContentsOutlineSimObject contents;

        /// <summary>
        /// When false, checkStatus stops at the arrange-selector message and leaves detection
        /// disabled.
        /// </summary>
        private bool _contentsEstablish = true;

        /// <summary>
        /// Rows for the detection tab: every linked camera when "ALL" is selected, otherwise only
        /// the selected camera. Their Detection holds a language key, converted by DetectionType,
        /// rather than localized text.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<AutoAdjustDetectionItem> _autoAdjustDetectionList =
            new ObservableCollection<AutoAdjustDetectionItem>();

        /// <summary>
        /// Device combo items rebuilt by AutoAdjustTabItemClick. Entry 0 is "ALL" with CameraID
        /// "1", and the rest are the cameras linked to slots, in slot order.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<ComDeviceItem> _comDeviceList = new ObservableCollection<ComDeviceItem>();

        /// <summary>
        /// UpdatAutoAdjustDetection dereferences this without a null check, so it must be set
        /// before that method runs.
        /// </summary>
        [ObservableProperty]
        private ComDeviceItem? _comDeviceSelectItem = null;

        /// <summary>
        /// While true, AutoAdjustTabIteSelection returns at once without touching the lists.
        /// </summary>
        private bool isRefreshCombox = false;

        /// <summary>
        /// Position of the last chosen device in ComDeviceList. AutoAdjustTabItemClick uses it to
        /// restore the selection after rebuilding the list.
        /// </summary>
        public int SelectIndex = 0;

        /// <summary>
        /// Both direction options are disabled by RefreshHorVerMode when CameraUnits is 1 or less.
        /// </summary>
        [ObservableProperty]
        private bool _verModeEnabled = true;

        [ObservableProperty]
        private bool _horModeEnabled= true;

        /// <summary>
        /// isHorizontalMode = true, HorMode else VerMode
        /// </summary>
        [ObservableProperty]
        private bool _isHorizontalMode = true;

        /// <summary>
        /// Paired with IsHorizontalMode. DirectionChecked reads both to decide
        /// contents.IsHorizontalMode.
        /// </summary>
        [ObservableProperty]
        private bool _isVerticalAlignmentMode;

        /// <summary>
        /// AutoAdjustTabItemClick only acts when this is 1.
        /// </summary>
        [ObservableProperty]
        private int _tabSelectIndex= 0;

        /// <summary>
        /// Chooses the camera-count rules in Layoutlimit. Values other than 0 and 1 leave the min
        /// and max unchanged.
        /// </summary>
        [ObservableProperty]
        private int _layoutType= 0;

        /// <summary>
        /// Lower and upper bounds for CameraUnits, recomputed by Layoutlimit from LayoutType and
        /// the output count.
        /// </summary>
        [ObservableProperty]
        private int _cameraUnitsMin = 1;

        [ObservableProperty]
        private int _cameraUnitsMax = 6;

        /// <summary>
        /// Used by CaptureCameraImage as the camera slot index whose load image is captured and
        /// shown.
        /// </summary>
        [ObservableProperty]
        private int _cameraListSelectIndex;

        /// <summary>
        /// Copied from not_found_common in checkpoint.json by ShowDetectGridResult and read by
        /// checkStatus for the multi-camera "no common area" message.
        /// </summary>
        public bool FMPIsNotFoundCommon;

        /// <summary>
        /// Raised by cameraAutoLinkSim while it fills a slot. CaptureCameraImage skips its work
        /// while this is true.
        /// </summary>
        public bool IscameraAutoLinkSim = false;

        /// <summary>
        /// Exposure entries rebuilt by SelectAllCamera, one per linked slot that resolves to a
        /// camera object.
        /// </summary>
        private List<ExposureInfoArea> CameraLayoutList = new List<ExposureInfoArea>();

        /// <summary>
        /// Set to true when the detection tab (index 1) is clicked.
        /// </summary>
        public bool IsLoad= false;

        #endregion

        #region init

        /// <summary>
        /// Resolves the content area and decides whether the graycode option is shown. The page
        /// data itself is loaded later by UpdateShowData.
        /// </summary>
        public ContentAreaFmpAutoAdjustViewModel()
        {
            // The field is always null at construction, so this lookup always runs. If ObjectId
            // does not resolve to a ContentsOutlineSimObject, contents stays null until
            // UpdateShowData finds it.
            if (contents == null)
            {
                BaseObject baseObject = IIAController.Controller.MasterDataManager.Default.GetObject(this.ObjectId);
                if (baseObject is ContentsOutlineSimObject)
                {
                    this.contents = (ContentsOutlineSimObject)baseObject;
                }
            }

            // A GrayCodeExecuteMode above 0 shows the graycode radio option; 0 or below collapses
            // it.
            if (GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.GrayCodeExecuteMode > 0)
            {
                IsGraycodeVisible = Visibility.Visible;
            }
            else
            {
                IsGraycodeVisible = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Calls the base first so the binding notification goes out before the side effects. Every
        /// reaction here is skipped while blnInit is true, which lets UpdateShowData set
        /// CameraUnits from saved data without wiping results.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (!blnInit)
            {
                switch (e.PropertyName)
                {
                    case nameof(this.CameraUnits):
                        // Must run first so CamLayoutList holds exactly CameraUnits slots before
                        // RefreshCamLayoutHV writes CamLayoutNumH and CamLayoutNumV.
                        this.changeCameraLayout();

                        // May force horizontal mode when only one camera remains, which must
                        // happen before RefreshCamLayoutHV reads IsHorizontalMode.
                        this.RefreshHorVerMode();

                        this.RefreshCamLayoutHV();

                        if (!blnInit)
                        {
                            // Clears the result rows and filter lists, resets the flags on the
                            // rows and refreshes the status.
                            this.ClearDetectGrid();
                        }

                        // A new slot count invalidates every detection, so every slot, every
                        // output's device results and the cached geometry settings are reset
                        // before the buttons and status are recomputed.
                        contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.IsDetectGridDone = false);

                        CameraInfoOutPutResults.Clear();

                        contents.PjLayoutInfo.PjLayoutList.ToList().ForEach(item => item.PjDeviceResultList.Clear());

                        this.RefreshAutoPlacementBtnEnable();

                        this.updateMsg();

                        _autoGeoBlendController.ClearRecentlyGeoSetting(contents);
                        break;
                    case nameof(this.HintMsgIcon):
                        var strMessage = new List<string> { this.ObjectId };

                        if (this.HintMsgIcon == SymbolRegular.Info24)
                        {
                            strMessage.Add("False");
                        }
                        else
                        {
                            strMessage.Add("True");
                        }

                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Registers the message handlers while the page is active. The registration is keyed by
        /// this instance and a token, so the handlers go through the messenger's weak references.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();
            // A device-tree update on the auto-link token puts the new camera into the first empty
            // slot.
            WeakReferenceMessenger.Default.Register<DeviceTreeUpdateMessage, string>(this, MessageToken.FmpCameraAutoLinkSim,
                (o, m) =>
                {
                    cameraAutoLinkSim(m);
                });

            // A capture request on this token regenerates and shows the load image for the
            // selected camera slot.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.SimCameraLayoutCaptureImage,
            (o, m) =>
            {
                CaptureCameraImage();
            });
        }

        /// <summary>
        /// Removes the capture-image handler when the page becomes inactive.
        /// </summary>
        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.SimCameraLayoutCaptureImage);
        }

        #endregion

        #region event
        /// <summary>
        /// Page load: shows the layout floating window in FMP mode, sends the output layout, then
        /// restores the limits, results and status from the saved content area.
        /// </summary>
        [RelayCommand]
        public void Loaded(object obj)
        {
            CommonGlobal.Sim_LastPageIndex = 3;
            // The "FMPTrue" payload tells the camera layout floating window to show in its FMP
            // form.
            WeakReferenceMessenger.Default.Send<string, string>("FMPTrue", MessageToken.CameraLayoutFloatingWinShow);
            // Sends the list built by CreateLayoutInfo: content ID, output rectangles and two
            // fixed string values.
            WeakReferenceMessenger.Default.Send(this.CreateLayoutInfo(), MessageToken.InitLayoutInfo);

            // blnInit brackets this call so RefreshAutoPlacementBtnEnable only updates the button
            // and does not run ClearDetectGrid, which would erase the loaded detection state.
            this.blnInit = true;
            this.RefreshAutoPlacementBtnEnable();
            this.blnInit = false;

            // Runs with blnInit false, so if the saved CameraUnits is outside the new limits,
            // resetting it to the minimum fires the full CameraUnits reset in OnPropertyChanged.
            this.Layoutlimit(true);
            // Rebuilds the result rows from checkpoint.json before updateMsg, so the ratio checks
            // in checkStatus see them.
            this.LoadDetectGridResult();
            this.updateMsg();
        }

        /// <summary>
        /// Builds CameraList from the 3D cameras that are either linked to this content area or not
        /// linked anywhere. It then marks the linked ones hidden, makes sure the "---" entry leads
        /// the list, and removes entries for cameras that no longer exist. The argument is not
        /// read.
        /// </summary>
        [RelayCommand]
        public void LoadCameraList(object obj)
        {
            IIAController.Controller.MasterDataManager.Default.CameraList.ForEach(c =>
            {
                // The content area list is fetched again for each camera. When it is null or
                // empty, this pass adds no camera at all.
                var list = IIAController.Controller.MasterDataManager.Default.ContentAreaSimList(true);
                if (list != null && list.Count > 0)
                {
                    // A camera linked to some area is added only when the first area holding it is
                    // this one, it is a 3D object and it is not listed yet. Cameras linked to
                    // other areas are never offered.
                    if (list.Any(z => z.CamLayoutInfo.CamLayoutList.Any(v => v.CameraID == c.ObjId)))
                    {
                        ContentsOutlineSimObject contentsOutlineObject = list.FirstOrDefault(x => x.CamLayoutInfo.CamLayoutList.Any(j => j.CameraID == c.ObjId));
                        if (contentsOutlineObject != null && this.ObjectId == contentsOutlineObject.ObjId && ((CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(c.ObjId)).Is3DObject && CameraList.ToList().FindIndex(o => o.CameraID == c.ObjId) < 0)
                        {
                            CameraInfoItem item = new CameraInfoItem();
                            item.CameraID = c.ObjId;
                            item.CameraName = c.ObjName;
                            item.IsShow = true;
                            CameraList.Add(item);
                        }
                    }
                    else if((((CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(c.ObjId)).Is3DObject && CameraList.ToList().FindIndex(o => o.CameraID == c.ObjId) < 0))
                    {
                        CameraInfoItem item = new CameraInfoItem();
                        item.CameraID = c.ObjId;
                        item.CameraName = c.ObjName;
                        item.IsShow = true;
                        CameraList.Add(item);
                    }
                }
            });
            // Every listed camera linked to any content area, this one included, gets IsShow
            // false; unlinked ones get true. The empty-ID "---" entry is left as it is.
            foreach (var cameraInfo in CameraList)
            {
                if(!string.IsNullOrEmpty(cameraInfo.CameraID))
                {
                    var list = IIAController.Controller.MasterDataManager.Default.ContentAreaSimList(true);
                    if(list != null && list.Count > 0)
                    {
                        if(list.Any(z => z.CamLayoutInfo.CamLayoutList.Any(v => v.CameraID == cameraInfo.CameraID)))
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
            // Ensures index 0 is an empty-ID "---" entry. It is inserted only when the first entry
            // has a real ID, so repeated calls do not add duplicates.
            if (CameraList.Count > 0)
            {
                if (!string.IsNullOrEmpty(CameraList[0].CameraID))
                {
                    CameraInfoItem item = new CameraInfoItem();
                    item.CameraID = string.Empty;
                    item.CameraName = "---";
                    item.IsShow = true;
                    CameraList.Insert(0, item);
                }
            }
            else if(CameraList.Count == 0)
            {
                CameraInfoItem item = new CameraInfoItem();
                item.CameraID = string.Empty;
                item.CameraName = "---";
                item.IsShow = true;
                CameraList.Insert(0, item);
            }
            // The expected count is the 3D camera count plus the placeholder. On a mismatch,
            // entries whose ID is not among the current 3D cameras are removed, iterating
            // backwards so RemoveAt does not shift unvisited items. For example, with 3 cameras
            // and 5 entries, the stale camera entry is dropped and "---" is kept by its empty ID.
            var objCameraList = IIAController.Controller.MasterDataManager.Default.CameraList.Where(q => q.Is3DObject).ToList();
            if (CameraList.Count != objCameraList.Count + 1)
            {
                var set = objCameraList.Select(c => c.ObjId).ToHashSet();
                for (int i = CameraList.Count - 1; i >= 0; i--)
                {
                    var item = CameraList[i];
                    if (!set.Contains(item.CameraID) && item.CameraID != "")
                    {
                        CameraList.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the add-and-link virtual camera dialog for this content area, after checking that
        /// filling every empty slot would not exceed the global camera limit.
        /// </summary>
        [RelayCommand]
        public void AutoPlacementAndLink()
        {
            // The object for ObjectId must be a ContentsOutlineSimObject; the direct cast throws
            // otherwise.
            var contentArea = (ContentsOutlineSimObject)IIAController.Controller.MasterDataManager.Default.GetObject(this.ObjectId);
            int acount = 0;
            for(int i = 0 ;i < contentArea.CamLayoutInfo.CamLayoutList.Count(); i++)
            {
                if(string.IsNullOrEmpty(contentArea.CamLayoutInfo.CamLayoutList[i].CameraID))
                {
                    acount++;
                }
            }
            // Existing cameras plus empty slots must fit the limit. For example, 4 cameras and 2
            // empty slots give 6, which exceeds a limit of 5, so a warning is shown and no dialog
            // opens.
            if (IIAController.Controller.MasterDataManager.Default.GetObjectNum(ObjectTypes.Camera) + acount > GlobalSettingModeService.Instance.globalObjNumMode.Camera_Num)
            {
                MessageBoxWindow.ShowWarningDialog(null, ErrorCode.S_MaximumNumErrorCode, "", "");
                return;
            }
            // The navigation window owns the dialog so it opens centred over it.
            var wind = (System.Windows.Window)App.GetService<INavigationWindow>();
            var viewModel = new AddAndLinkVirtualCameraPopWindow(this.ObjectId)
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = wind
            };
            // Modal: the button state is refreshed only after the dialog closes, so it reflects
            // any slots it filled.
            viewModel.ShowDialog();
            this.RefreshAutoPlacementBtnEnable();
        }

        /// <summary>
        /// Puts the camera chosen in a grid row into that slot, unlinks the previous camera,
        /// broadcasts both link changes and then discards every detection result.
        /// </summary>
        [RelayCommand]
        public void LinkedToDevice(object obj)
        {
            // obj must be the CameraLayoutSetting of the row, whose Index names the slot in
            // CamLayoutList; any other type throws on the cast.
            var viewModel = (CameraLayoutSetting)obj;

            // The old ID is read before it is overwritten so it can still be unlinked.
            string oldCameraID = this.contents.CamLayoutInfo.CamLayoutList[viewModel.Index].CameraID;
            this.contents.CamLayoutInfo.CamLayoutList[viewModel.Index].CameraID = viewModel.CameraId;

            CameraLinkToContenArea messageContent = new CameraLinkToContenArea();
            // When both the old and the new ID are empty, nothing is sent.
            if (!string.IsNullOrEmpty(viewModel.CameraId) || !string.IsNullOrEmpty(oldCameraID))
            {
                messageContent.ContentAreaId = this.ObjectId;
                if (!string.IsNullOrEmpty(oldCameraID))
                {
                    // Clears the parent link of the old camera only when it still resolves to a
                    // CameraObject; the unlink message is sent either way.
                    var v = IIAController.Controller.MasterDataManager.Default.GetObject(oldCameraID);
                    if (v is CameraObject)
                    {
                        v.ParentId = "";
                    }
                    // The same message object is sent twice when both IDs are set: first with
                    // LinkTo false for the old camera, then changed to LinkTo true for the new
                    // one.
                    messageContent.LinkTo = false;
                    messageContent.CameraId = oldCameraID;
                    WeakReferenceMessenger.Default.Send(messageContent);
                }
                if (!string.IsNullOrEmpty(viewModel.CameraId))
                {
                    // The new ID must resolve to a CameraObject; the direct cast throws otherwise.
                    var cameraObj = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(viewModel.CameraId);
                    cameraObj.ParentId = this.ObjectId;
                    messageContent.LinkTo = true;
                    messageContent.CameraId = viewModel.CameraId;
                    WeakReferenceMessenger.Default.Send(messageContent);
                }
            }
            // Any link change invalidates detection, so all slot flags, every output's device
            // results, the result rows and the cached geometry settings are reset before the
            // status and button refresh.
            contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.IsDetectGridDone = false);

            contents.PjLayoutInfo.PjLayoutList.ToList().ForEach(item => item.PjDeviceResultList.Clear());

            CameraInfoOutPutResults.Clear();

            this.updateMsg();

            _autoGeoBlendController.ClearRecentlyGeoSetting(contents);

            RefreshAutoPlacementBtnEnable();
        }

        /// <summary>
        /// Selects the camera in the device tree and then requests a page change to it.
        /// </summary>
        [RelayCommand]
        public void NavigateToCamera(object obj)

        {
            // A null row does nothing.
            if (obj == null)
            {
                return;
            }
            var item = (CameraLayoutSetting)obj;

            // The selection is sent on the calling thread first.
            WeakReferenceMessenger.Default.Send(new List<string> { item.CameraId }, MessageToken.DeviceSelected);

            // The page request is sent from a pool thread after a 100 ms pause, so it always comes
            // after the selection message and does not block the caller.
            Task.Run(() =>
            {
                Thread.Sleep(100);

                var message = new NavigateNewPageRequestMessage();
                message.ObjectId = item.CameraId;
                message.PageIndex = 4;

                WeakReferenceMessenger.Default.Send(message);
            });
        }

        /// <summary>
        /// Runs the cursor-adjust capture inside a progress dialog. It switches the FMP outputs to
        /// a white, non-geometry state, captures every linked camera, locks the scene objects, then
        /// restores the outputs and disables the toolbar.
        /// </summary>
        [RelayCommand]
        public void StartAutoAdjust(object obj)
        {
            // Turns keyboard handling off when the focus service is the concrete
            // WindowsFocusService.
            var focusService = App.GetService<IWindowsFocusService>() as WindowsFocusService;
            if (focusService != null)
            {
                focusService.SetKeyboard(false);
            }
            // When the edit mode is CursorOFF, it is switched to VSMode and the change is
            // broadcast. Zoom, StartDetection and AutoAdjustToCamera do the same.
            if(CommonGlobal.VSEditMode == EditModeType.CursorOFF)
            {
                CommonGlobal.VSEditMode = EditModeType.VSMode;
                WeakReferenceMessenger.Default.Send<object, string>("", MessageToken.UpdateEditModeSelectedSim);
            }
            ProgressBarWindow.ShowDialog(null, () =>
            {
                // Waits scale with the output count: 4 outputs give 800 ms after each output state
                // change.
                int ouputCount = contents.PjLayoutInfo.PjLayoutList.Count();
                // With false, every FmpOutput gets the White test pattern, geometry value index 1
                // and blend mode 0 before capturing.
                SetAllFmpOutputGeoEnable(false);
                System.Threading.Thread.Sleep(ouputCount * 200);


                LorviZa.Service.AutoGeoBlendService autoGeoBldService = new LorviZa.Service.AutoGeoBlendService();

                // Starts a capture for each linked slot; only the last slot's successful callback
                // moves on to the free-layout page.
                this.DoCaptureForCursorAdjust(autoGeoBldService);

                SelectionObjectMsg selectObjMessage = CommunicationMsgManager.Default.GetMessage<SelectionObjectMsg>();

                // Locks all scene objects; the result callback is empty.
                selectObjMessage.LockAllUnityObjectWpf(true, (result) =>
                {
                });

                Thread.Sleep(200);

                // With true, the outputs get the Black pattern, geometry value index 2 and blend
                // mode 1, followed by the same per-output wait.
                SetAllFmpOutputGeoEnable(true);
                System.Threading.Thread.Sleep(ouputCount * 200);

                // The "false" payload disables the toolbar.
                WeakReferenceMessenger.Default.Send<string, string>("false", MessageToken.UpdateToolbarEnableState);

            },
           () =>
           {

           }, LanguageUtils.GetLanguageText("O_CA_GB_Running"), LanguageUtils.GetLanguageText("O_CA_GB_Running_Msg_PleaseWait"));
        }

        /// <summary>
        /// Starts a camera capture for every linked slot in row-major order, writing each image to
        /// workspace\&lt;contentId&gt;\testK\CamNNN\cursor_adjust.png.
        /// </summary>
        private int DoCaptureForCursorAdjust(LorviZa.Service.AutoGeoBlendService autoGeoBldService)
        {
            int result = 0;

            // Slots are walked as a CamLayoutNumV by CamLayoutNumH grid, which RefreshCamLayoutHV
            // keeps as CameraUnits by 1 or 1 by CameraUnits.
            int layoutNumH = this.contents.CamLayoutInfo.CamLayoutNumH;
            int layoutNumV = this.contents.CamLayoutInfo.CamLayoutNumV;

            for (int v = 0; v < layoutNumV; v++)
            {
                for (int h = 0; h < layoutNumH; h++)
                {
                    // Row-major slot index. For example, with 3 columns, row 1 column 2 gives
                    // 1*3+2 = 5, stored under Cam006.
                    int cameraIndex = v * layoutNumH + h;

                    // Grid positions beyond the slot list and slots without a camera are skipped.
                    if (cameraIndex >= contents.CamLayoutInfo.CamLayoutList.Count)
                        continue;

                    if (string.IsNullOrEmpty(contents.CamLayoutInfo.CamLayoutList[cameraIndex].CameraID))
                        continue;

                    var camera_id = contents.CamLayoutInfo.CamLayoutList[cameraIndex].CameraID;
                    // A non-empty ID must resolve to a CameraObject; the direct cast throws
                    // otherwise.
                    CameraObject cameraObject = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(camera_id);

                    var workspace = ProjectManager.GetInstance().GetWorkspace();
                    workspace = workspace + "\\" + this.contents.ObjId;

                    // The folder number is 1-based and zero-padded to three digits, so index 0
                    // writes to ...\testK\Cam001\cursor_adjust.png.
                    var outImageFilePath = string.Format("{0}\\testK\\Cam{1}\\cursor_adjust.png", workspace, (cameraIndex + 1).ToString("000"));

                    // The output grid size is passed as (1, PjLayoutNumH, 1, PjLayoutNumV)
                    // together with the image path, and the delegate receives whether the capture
                    // succeeded.
                    autoGeoBldService.DoCameraCaptureAsync(this.contents.ObjId, cameraObject, 1, contents.PjLayoutInfo.PjLayoutNumH, 1, contents.PjLayoutInfo.PjLayoutNumV, outImageFilePath, delegate (bool videoResult)
                    {
                        // Only the callback of the last slot index in CamLayoutList, and only on
                        // success, continues. If that slot is empty or lies outside the H×V grid,
                        // the follow-up never runs.
                        if (videoResult && cameraIndex == this.contents.CamLayoutInfo.CamLayoutList.Count - 1)
                        {
                            // The follow-up runs on the UI thread because it navigates and shows
                            // windows.
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                SimAutoGeoEdgeblendingController controller = new SimAutoGeoEdgeblendingController();
                                // Builds the free layout for this content area and stores its
                                // result code in result.
                                result = controller.CreateFreeLayout(this.ObjectId);
                                PageUtilities.RightPanelNavigatePage("ContentsFmpSimAdjust", this.ObjectId, false);
                                // Both unregister broadcasts are sent before the cursor floating
                                // window is shown.
                                WeakReferenceMessenger.Default.Send<string, string>(string.Empty, MessageToken.UnregisterAll);
                                WeakReferenceMessenger.Default.Send<string, string>(string.Empty, MessageToken.UnregisterAllRootPanel);
                                WeakReferenceMessenger.Default.Send<string, string>("true", MessageToken.SimFmpContentsCursorFloatingWinShow);
                            });
                        }
                    });
                }
            }

            // Returns whatever CreateFreeLayout stored by the time the loops end, and 0 if the
            // final callback has not run yet.
            return result;
        }

        /// <summary>
        /// Selects the content outline of a result card and then navigates to it.
        /// </summary>
        [RelayCommand]
        public void OpenContentArea(object obj)
        {
            CameraInfoArea cameraInfoArea = obj as CameraInfoArea;
            try
            {
                // A non-CameraInfoArea or null argument is thrown and caught below, so it is only
                // logged and nothing is sent.
                if (cameraInfoArea == null)
                    throw new InvalidOperationException("ContentAreaFmpAutoAdjustViewModel.cs OpenContentArea cameraInfoArea is null");

                WeakReferenceMessenger.Default.Send(new List<string> { cameraInfoArea.ContentOutlineObjId }, MessageToken.DeviceSelected);

                // As in NavigateToCamera, the page request is sent from a pool thread after 100
                // ms, so it comes after the selection.
                Task.Run(() =>
                {
                    Thread.Sleep(100);

                    NavigateNewPageRequestMessage pageRequestMessage = new NavigateNewPageRequestMessage();
                    pageRequestMessage.ObjectId = cameraInfoArea.ContentOutlineObjId;
                    pageRequestMessage.PageIndex = 3;
                    WeakReferenceMessenger.Default.Send(pageRequestMessage);
                });
            }
            catch (InvalidOperationException e)
            {
                LogUtils.Error(e, null);
            }
        }

        /// <summary>
        /// Applies a result card's filter checkbox to the matching slot, re-detects that camera for
        /// that output from its stored image, then replaces the output's result row in place.
        /// </summary>
        [RelayCommand]
        private void FilterChecked(object obj)
        {
            CameraInfoArea cameraArea = obj as CameraInfoArea;
            try
            {
                if (cameraArea == null)
                    throw new InvalidOperationException("ContentAreaFmpAutoAdjustViewModel.cs FilterChecked cameraArea is null");

                // A null card or an ID that does not resolve to a content area is thrown, caught
                // and logged, and nothing changes.
                var contentArea = IIAController.Controller.MasterDataManager.Default.GetObject(cameraArea.ContentOutlineObjId) as ContentsOutlineSimObject;

                if (contentArea == null)
                    throw new InvalidOperationException("ContentAreaFmpAutoAdjustViewModel.cs FilterChecked contentArea is null");

                // Only the first slot holding the card's camera is changed; the break stops the
                // search.
                for (var ii = 0; ii < contentArea.CamLayoutInfo.CamLayoutList.Count; ii++)
                {
                    if (contentArea.CamLayoutInfo.CamLayoutList[ii].CameraID == cameraArea.CameraID)
                    {
                        // Both branches give FilterEnable the value of IsActivateChecked for the
                        // filter entries of this card's output device. A null PjObjID matches no
                        // entry.
                        if (cameraArea.IsActivateChecked)
                            contentArea.CamLayoutInfo.CamLayoutList[ii].PjObjectFilterList.Where(obj => cameraArea.PjObjID != null && cameraArea.PjObjID.Equals(obj.PjObjId)).ToList().ForEach(f => f.FilterEnable = true);
                        else
                            contentArea.CamLayoutInfo.CamLayoutList[ii].PjObjectFilterList.Where(obj => cameraArea.PjObjID != null && cameraArea.PjObjID.Equals(obj.PjObjId)).ToList().ForEach(f => f.FilterEnable = false);

                        break;
                    }
                }

                // The progress dialog here is shown with false before the abort label; no cancel
                // callback is passed.
                ProgressBarWindow.ShowDialog(null, () =>
                {
                    int DetectGridMode = GetDetectGridMode(IsColorModeChecked, IsMonochromeChecked, IsGraycodeChecked);

                    // Re-runs grid detection from the stored image for this camera and output
                    // index, and checks the point data only when detection returned 0.
                    var result = _autoGeoBlendController.ExecuteDetectGridOnsiteWithImage(cameraArea.CameraID, DetectGridMode, cameraArea.PjLayoutIndex);
                    if (result == 0)
                    {
                        result = _autoGeoBlendController.ExecuteCheckPointDataOnsite(cameraArea.CameraID);
                    }

                    // Rows are replaced on the UI thread because CameraInfoOutPutResults is bound.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (result == 0)
                        {
                            //Delete the old one first
                            var Modellist = CameraInfoOutPutResults.ToList();
                            // Finds the row whose CameraId equals this output's device ID. The row
                            // is removed and the rebuilt one is inserted at the same index by
                            // ShowDetectGridResult(string, int), so the row order is kept.
                            var index = Modellist.FindIndex(x => x.CameraId != null ? x.CameraId.Equals(cameraArea.PjObjID) : false);
                            CameraInfoOutPutResults.RemoveAt(index);

                            ShowDetectGridResult(cameraArea.PjObjID, index);

                            updateMsg();
                            UpdatAutoAdjustDetection();
                        }
                        else
                        {
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_DetectionPointErrorCode, "", "");
                        }
                    });
                }, LanguageUtils.GetLanguageText("O_CAM_FP_Detecting"), LanguageUtils.GetLanguageText("O_CAM_FP_DMsg"), false, LanguageUtils.GetLanguageText("GL_Abort"), null);
            }
            catch (InvalidOperationException e)
            {
                LogUtils.Error(e, null);
            }
        }

        /// <summary>
        /// Opens the filter option dialog for a result card and, when it is confirmed, re-runs
        /// detection for that camera and output, as FilterChecked does.
        /// </summary>
        [RelayCommand]
        public void FilterOption(object obj)
        {
            CameraInfoArea cameraArea = obj as CameraInfoArea;

            // A null or non-CameraInfoArea argument does nothing.
            if (cameraArea == null)
                return;

            FilterOptionPage filterPage = new FilterOptionPage(cameraArea);
            filterPage.FilterOptionType = FilterOptionPageViewModel.FilterOptionTypes.Simulation;
            filterPage.Owner = System.Windows.Application.Current.MainWindow;
            // The Loaded and Closed handlers set and clear the focus service's menu flag for as
            // long as the dialog is open.
            filterPage.Loaded +=FilterOptionPage_Loaded;
            filterPage.Closed += FilterOptionPage_Closed;
            filterPage.ShowDialog();

            // Only ButtonResult 1 triggers re-detection; any other result leaves the rows
            // untouched.
            if (filterPage.ButtonResult == 1)
            {
                ProgressBarWindow.ShowDialog(null, () =>
                {
                    int DetectGridMode = GetDetectGridMode(IsColorModeChecked, IsMonochromeChecked, IsGraycodeChecked);

                    var result = _autoGeoBlendController.ExecuteDetectGridOnsiteWithImage(cameraArea.CameraID, DetectGridMode, cameraArea.PjLayoutIndex);
                    if (result == 0)
                    {
                        result = _autoGeoBlendController.ExecuteCheckPointDataOnsite(cameraArea.CameraID);
                    }

                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (result == 0)
                        {
                            //Delete the old one first
                            var Modellist = CameraInfoOutPutResults.ToList();
                            var index = Modellist.FindIndex(x => x.CameraId != null ? x.CameraId.Equals(cameraArea.PjObjID) : false);
                            CameraInfoOutPutResults.RemoveAt(index);

                            ShowDetectGridResult(cameraArea.PjObjID, index);

                            updateMsg();
                            UpdatAutoAdjustDetection();
                        }
                        else
                        {
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_DetectionPointErrorCode, "", "");
                        }
                    });
                }, LanguageUtils.GetLanguageText("O_CAM_FP_Detecting"), LanguageUtils.GetLanguageText("O_CAM_FP_DMsg"), false, LanguageUtils.GetLanguageText("GL_Abort"), null);
            }
        }

        /// <summary>
        /// Shows a card's result image enlarged, then applies the CursorOFF-to-VSMode switch once
        /// the zoom window call returns.
        /// </summary>
        [RelayCommand]
        public void Zoom(object obj)
        {
            var info = obj as CameraInfoArea;
            try
            {
                // A null card is thrown, caught and logged, so no window opens.
                if (info == null)
                    throw new InvalidOperationException("ContentAreaFmpAutoAdjustViewModel.cs Zoom info is null");

                PopWindowHelper.ShowDialogWindow(new ZoomInPages(info.ResultImagePath));
                if(CommonGlobal.VSEditMode == EditModeType.CursorOFF)
                {
                    CommonGlobal.VSEditMode = EditModeType.VSMode;
                    WeakReferenceMessenger.Default.Send<object, string>("", MessageToken.UpdateEditModeSelectedSim);
                }
            }
            catch (InvalidOperationException e)
            {
                LogUtils.Error(e, null);
            }
        }

        /// <summary>
        /// Reacts to the device combo: for "ALL" it lists every linked camera and shows all done
        /// results, otherwise only the chosen camera's row, load image and results. It finishes
        /// with checkStatus.
        /// </summary>
        [RelayCommand]
        public void AutoAdjustTabIteSelection(object obj)
        {
            // Skipped while the page is inactive, while the combo is being refreshed, or while
            // nothing is selected, as happens while ComDeviceList is rebuilt.
            if (!this.IsActive)
                return;

            if (this.isRefreshCombox)
            {
                return;
            }

            if (this.ComDeviceSelectItem == null)
            {
                return;
            }

            #region 选中ALL

            // "1" is the ID given to the "ALL" entry in AutoAdjustTabItemClick.
            if (this.ComDeviceSelectItem.CameraID.Equals("1"))
            {
                this.AutoAdjustDetectionList.Clear();

                // More than one entry means at least one camera besides "ALL", so all load images
                // are generated; otherwise an empty list clears the detection image view.
                if (this.ComDeviceList.Count > 1)
                {
                    this.SelectAllCamera();
                }
                else
                {
                    WeakReferenceMessenger.Default.Send(new List<Object>(), MessageToken.SimCameraLayoutFeaturePointDetectionImage);
                }

                foreach (CameraLayoutSetting setting in this.CameraSettingList)
                {
                    if (!string.IsNullOrEmpty(setting.CameraId))
                    {
                        AutoAdjustDetectionItem item = new AutoAdjustDetectionItem();
                        // DetectionType turns the localized text of the row back into its key, so
                        // the list holds language-independent values.
                        item.Detection = DetectionType(setting.Detection).ToString();
                        item.CameraID = setting.CameraId;
                        // Every non-empty camera ID of a row must resolve to a CameraObject; the
                        // direct cast throws otherwise.
                        LorviZa.Model.CameraObject cameraObj = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(setting.CameraId);
                        item.CameraName = cameraObj.ObjName;
                        item.DetectionTextColor = setting.DetectionTextColor;
                        item.ExposureTextColor = setting.ExposureTextColor;
                        item.Index = setting.Index;
                        this.AutoAdjustDetectionList.Add(item);
                    }
                }

                this.SelectIndex = 0;

                // Rows are cleared and rebuilt only for slots whose detection is done (IsShow
                // true), one call per output.
                if (CameraInfoOutPutResults.ToList().Count != 0)
                {
                    CameraInfoOutPutResults.Clear();
                }
                
                if (this.IsAnyDetectGridDone())
                {
                    //检查出所有的Camera的Output的检出近期的Grid结果


                    for (int i = 0; i < this.contents.PjLayoutInfo.PjLayoutList.Count; i++)
                    {
                        ShowDetectGridResult(i, true);
                    }
                }
            }
#endregion
            else
            {
                // Single camera: the first matching row is added and the search stops.
                this.AutoAdjustDetectionList.Clear();
                foreach (CameraLayoutSetting setting in this.CameraSettingList)
                {
                    if (this.ComDeviceSelectItem.CameraID.Equals(setting.CameraId))
                    {
                        AutoAdjustDetectionItem item = new AutoAdjustDetectionItem();
                        item.Detection = DetectionType(setting.Detection).ToString();
                        item.CameraID = setting.CameraId;
                        LorviZa.Model.CameraObject cameraObj = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(setting.CameraId);
                        item.CameraName = cameraObj.ObjName;
                        item.DetectionTextColor = setting.DetectionTextColor;
                        item.ExposureTextColor = setting.ExposureTextColor;
                        item.Index = setting.Index;
                        this.AutoAdjustDetectionList.Add(item);
                        break;
                    }
                }

                // Remembers the position so AutoAdjustTabItemClick can restore this choice.
                this.SelectIndex = this.ComDeviceList.ToList().FindIndex(item => item.CameraID.Equals(this.ComDeviceSelectItem.CameraID));

                if (this.CameraInfoOutPutResults.Count != 0)
                {
                    this.CameraInfoOutPutResults.Clear();
                }

                {
                    // Slot index of the chosen camera, -1 when it is in no slot. With -1,
                    // CameraSelection returns false, so the empty-image message is sent.
                    int findIndex = this.contents.CamLayoutInfo.CamLayoutList.FindIndex(item => item.CameraID.Equals(this._comDeviceSelectItem.CameraID));
                    if (this.AutoAdjustDetectionList.Count == 1)
                    {
                        // When the load image can be written it is shown; otherwise the floating
                        // window gets a single empty string.
                        if (CameraSelection(findIndex))
                        {
                            CameraLayoutShowImage(findIndex);
                        }
                        else
                        {
                            var msg = new List<Object>();
                            msg.Add(string.Empty);
                            WeakReferenceMessenger.Default.Send(msg, MessageToken.SimCameraLayoutFloatingWinShowImage);
                        }
                    }

                    if (this.IsAnyDetectGridDone())
                    {
                        for (var i = 0; i < this.contents.PjLayoutInfo.PjLayoutList.Count; i++)
                        {
                            // Passing the slot index limits each output's row to this camera, and
                            // only when its detection is done.
                            ShowDetectGridResult(i, true, findIndex);
                        }
                    }
                }
            }

            // Only checkStatus runs here, not updateMsg, so the reliability text is left as it
            // was.
            this.checkStatus();
        }

        /// <summary>
        /// When the detection tab (index 1) is shown, it restores the colour mode, rebuilds the
        /// device combo as "ALL" plus each linked camera in slot order, restores the last selection
        /// and refreshes the detection rows.
        /// </summary>
        [RelayCommand]
        public void AutoAdjustTabItemClick(object obj)
        {
            if (this.TabSelectIndex == 1)
            {
                this.IsLoad = true;

                this.RefreshColorModel();

                this.ComDeviceList.Clear();
                ComDeviceItem comDevItem = new ComDeviceItem();
                comDevItem.CameraName = "ALL";
                comDevItem.CameraID = "1";
                this.ComDeviceList.Add(comDevItem);

                // Every non-empty slot camera ID must resolve to a CameraObject; the direct cast
                // throws otherwise.
                foreach (LorviZa.Model.CamLayout camLayout in this.contents.CamLayoutInfo.CamLayoutList)
                {
                    if (!string.IsNullOrEmpty(camLayout.CameraID))
                    {
                        ComDeviceItem comDeviceItem = new ComDeviceItem();
                        LorviZa.Model.CameraObject camera = (LorviZa.Model.CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(camLayout.CameraID);
                        comDeviceItem.CameraName = camera.ObjName;
                        comDeviceItem.CameraID = camLayout.CameraID;
                        this.ComDeviceList.Add(comDeviceItem);
                    }
                }

                // The selection is set through the dispatcher. If SelectIndex is no longer valid
                // for the new, shorter list, it falls back to entry 0, "ALL".
                System.Windows.Application.Current.Dispatcher.Invoke(delegate
                {
                    if (this.ComDeviceList.Count > this.SelectIndex)
                    {
                        this.ComDeviceSelectItem = this.ComDeviceList[this.SelectIndex];
                    }
                    else
                    {
                        this.ComDeviceSelectItem = this.ComDeviceList[0];
                    }
                });

                // Needs ComDeviceSelectItem to be set, which the block above guarantees because
                // the list always holds "ALL".
                this.UpdatAutoAdjustDetection();
            }
        }

        /// <summary>
        /// Stores the chosen direction in the content area and recomputes the slot grid. If neither
        /// mode flag is set, horizontal is kept.
        /// </summary>
        [RelayCommand]
        public void DirectionChecked(object obj)
        {
            var isHor = true;
            if (this.IsHorizontalMode)
            {
                isHor = true;
            }
            else if (this.IsVerticalAlignmentMode)
            {
                isHor = false;
            }

            this.contents.IsHorizontalMode = isHor;

            this.RefreshCamLayoutHV();

            this.updateMsg();
        }

        /// <summary>
        /// Stores the detection colour mode as given (0 colour, 1 monochrome, 2 graycode, matching
        /// GetDetectGridMode) without checking its range.
        /// </summary>
        public void SetColorMode(int type)
        {
            this.contents.IsColorMode = type;
        }

        /// <summary>
        /// 根据工程保存的Detection Result更新Color Mode的选择栏位
        /// </summary>
        private void RefreshColorModel()
        {
            // Values other than 0, 1 and 2 leave the three flags unchanged.
            if (this.contents.IsColorMode == 0)
            {
                this.IsColorModeChecked = true;
                this.IsMonochromeChecked = false;
                this.IsGraycodeChecked = false;
            }
            else if (this.contents.IsColorMode == 1)
            {
                this.IsColorModeChecked = false;
                this.IsMonochromeChecked = true;
                this.IsGraycodeChecked = false;
            }
            else if (this.contents.IsColorMode == 2)
            {
                this.IsColorModeChecked = false;
                this.IsMonochromeChecked = false;
                this.IsGraycodeChecked = true;
            }

            // UpdateColorModel must be assigned before the detection tab is shown; invoking a null
            // delegate throws NullReferenceException.
            this.UpdateColorModel.Invoke(this.contents.IsColorMode);
        }

        /// <summary>
        /// Runs grid detection for all cameras in a cancellable progress dialog. On success it
        /// writes the geometry ini file and checks the points, then rebuilds every result row and
        /// marks every slot done. On failure it clears the filters and done flags and shows the
        /// error state.
        /// </summary>
        public void StartDetection()
        {
            var contentArea =contents;
            if(CommonGlobal.VSEditMode == EditModeType.CursorOFF)
            {
                CommonGlobal.VSEditMode = EditModeType.VSMode;
                WeakReferenceMessenger.Default.Send<object, string>("", MessageToken.UpdateEditModeSelectedSim);
            }
            // isCancel is shared by the abort callback and the completion callback, so the
            // completion can tell a user abort from a failure.
            bool isCancel = false;
            int result = 0;

            //使用進度條頁面執行檢測的偵測，可以取消偵測
            ProgressBarWindow.ShowDialog(null, () =>
            {
                // The content area was captured when the method was called, so a null area just
                // ends the work with result 0, which takes the success path.
                if (contentArea == null)
                {
                    return;
                }

                // Every output must have a non-empty first device. Otherwise result becomes -1 and
                // the work ends, which shows the general detection-fail error.
                foreach (LorviZa.Model.PjLayout pjLayout in contentArea.PjLayoutInfo.PjLayoutList)
                {
                    if (pjLayout.DevicseID.Count <= 0 || string.IsNullOrEmpty(pjLayout.DevicseID[0]))
                    {
                        result = -1;
                        return;
                    }
                }

                // Old filter choices are switched off and emptied before detection so they do not
                // carry over.
                this.ClearFilterSetting(contentArea);

                // The black-level history is cleared unless BindingStates is 2.
                if (contentArea.BindingStates != 2)
                {
                    _autoGeoBlendController.ClearBlackLevelHistory(contentArea);
                }

                // The controller calls this back with a slot index so the load image of that slot
                // is regenerated and refreshed as detection proceeds.
                this.refreshLoadImageCallback = new OnRefreshLoadImageCallbackSim(this.RefreshLoadImageCallback);

                foreach (LorviZa.Model.CamLayout camLayout in contentArea.CamLayoutInfo.CamLayoutList)
                {
                    // Slots without filter entries are seeded with one disabled entry for each
                    // device of each output in their PjObjIdList; slots that already have entries
                    // keep them.
                    if (camLayout.PjObjectFilterList.Count == 0)
                    {
                        foreach (var PjlayoutObjId in camLayout.PjObjIdList)
                        {
                            var obj = contentArea.PjLayoutInfo.PjLayoutList.FirstOrDefault(item => item.ObjId.Equals(PjlayoutObjId));
                            try
                            {
                                // An output ID that is not in PjLayoutList is logged and skipped,
                                // so the other outputs are still seeded.
                                if (obj == null) throw new InvalidOperationException("ContentAreaFmpAutoAdjustViewModel.cs StartDetection obj is null");

                                foreach (var deviceId in obj.DevicseID)
                                {
                                    camLayout.PjObjectFilterList.Add(new PjFilterState(deviceId, false));
                                }
                            }
                            catch (InvalidOperationException e)
                            {
                                LogUtils.Error(e, null);
                            }
                        }
                    }
                }

                int DetectGridMode = GetDetectGridMode(IsColorModeChecked, IsMonochromeChecked, IsGraycodeChecked);

                // The sleep and graycode execute mode come from the app config; the graycode mode
                // is passed only in this all-camera run.
                int speed = GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.SimGraycodeSleep;
                int camMode = GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.GrayCodeExecuteMode;

                // The first slot's camera ID is passed with true, and the whole content area goes
                // with it.
                result = _autoGeoBlendController.ExecuteDetectGridOnsiteWithCamera(contentArea.CamLayoutInfo.CamLayoutList[0].CameraID,
                                                                                        DetectGridMode,
                                                                                        contentArea,
                                                                                        refreshLoadImageCallback,
                                                                                        true,
                                                                                        speed,
                                                                                        camMode);

                // Each step runs only when the previous returned 0: detection, then the geometry
                // ini file, then the check-point data.
                if (result == 0)
                {
                    result = _autoGeoBlendController.SimOutputGeoIniFile(contentArea, null);
                }

                if (result == 0)
                {
                    result = _autoGeoBlendController.SimExecuteCheckPointDataOnsite(contentArea);
                }
            },
                () =>
                {
                    if (result == 0)
                    {
                        MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Success, LanguageUtils.GetLanguageText("O_CAM_DS_Title"), LanguageUtils.GetLanguageText("O_CAM_DS_Msg"), "", "");

                        CameraInfoOutPutResults.Clear();// 清空檢出結果顯示label
                        // IsShow is false, so every slot's valid result is shown for every output.
                        for (int i = 0; i < contentArea.PjLayoutInfo.PjLayoutList.Count; i++)
                        {
                            ShowDetectGridResult(i);
                        }

                        // Success marks every slot done and flags it for geometry and mask
                        // re-detection, with feature points enabled.
                        contentArea.CamLayoutInfo.CamLayoutList.ForEach(item => item.IsDetectGridDone = true);
                        contentArea.CamLayoutInfo.CamLayoutList.ForEach(item => item.IsReDetectGridForGeo = true);
                        contentArea.CamLayoutInfo.CamLayoutList.ForEach(item => item.IsReDetectGridForMask = true);
                        contentArea.CamLayoutInfo.CamLayoutList.ForEach(item => item.FeaturePointEnable = true);

                        if (this.CameraSettingList.Count > 0)
                        {
                            this.CameraSettingList.ToList().ForEach(item => item.CanDetection = true);
                        }

                        this.ShowDetectResult = true;

                        // updateMsg now sees IsDetectGridDone set and reads the reliability values
                        // from checkpoint.json.
                        this.updateMsg();
                        this.UpdatAutoAdjustDetection();
                    }
                    else
                    {
                        // A user abort shows only the warning; the filters and flags are left as
                        // they are.
                        if (isCancel)
                        {
                            MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Warning, LanguageUtils.GetLanguageText("WM_Onsite_CDA_Title"), null, "", "");
                            return;
                        }

                        // Result 1001 shows D_DetectionPointErrorCode; any other non-zero result,
                        // including the -1 from the output check, shows
                        // O_DetectionPointFailErrorCode.
                        if (result == 1001)
                        {
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_DetectionPointErrorCode, "", "");
                        }
                        else
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.O_DetectionPointFailErrorCode, "", "");

                        // Failure empties the filter lists so the next run seeds them again, and
                        // marks every slot undone before the error text is applied.
                        contentArea.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.PjObjectFilterList.Clear());

                        contentArea.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.IsDetectGridDone = false);

                        this.ErrorCameraLayoutState();
                    }
                }, LanguageUtils.GetLanguageText("O_CAM_FP_Detecting"), LanguageUtils.GetLanguageText("O_CAM_FP_DMsg"), true, LanguageUtils.GetLanguageText("GL_Abort"),
                () =>
                {
                    // The cancel request is sent to the controller only once, however often abort
                    // is pressed.
                    if (!isCancel)
                    {
                        this._autoGeoBlendController.CancelDetectGridOnsiteWithCamera();
                        isCancel = true;
                    }
                });
        }

        /// <summary>
        /// 调整单个Camera
        /// </summary>
        /// <param name="cameraID"></param>
        public void AutoAdjustToCamera(string cameraID)
        {
            // An empty camera ID does nothing. Otherwise the flow is the same as StartDetection,
            // restricted to the slot holding this camera.
            if (string.IsNullOrEmpty(cameraID))
            {
                return;
            }

            var contentArea = contents;

            if(CommonGlobal.VSEditMode == EditModeType.CursorOFF)
            {
                CommonGlobal.VSEditMode = EditModeType.VSMode;
                WeakReferenceMessenger.Default.Send<object, string>("", MessageToken.UpdateEditModeSelectedSim);
            }
            bool isCancel = false;
            int result = 0;

            //使用進度條頁面執行檢測的偵測，可以取消偵測
            ProgressBarWindow.ShowDialog(null, () =>
            {
                if (contentArea == null)
                {
                    return;
                }

                foreach (LorviZa.Model.PjLayout pjLayout in contentArea.PjLayoutInfo.PjLayoutList)
                {
                    if (pjLayout.DevicseID.Count <= 0 || string.IsNullOrEmpty(pjLayout.DevicseID[0]))
                    {
                        result = -1;
                        return;
                    }
                }

                this.ClearFilterSetting(contentArea);

                if (contentArea.BindingStates != 2)
                {
                    _autoGeoBlendController.ClearBlackLevelHistory(contentArea);
                }

                this.refreshLoadImageCallback = new OnRefreshLoadImageCallbackSim(this.RefreshLoadImageCallback);

                // Only the slot holding this camera is seeded, and only when its filter list is
                // empty; the break stops at the first match.
                foreach (LorviZa.Model.CamLayout camLayout in contentArea.CamLayoutInfo.CamLayoutList)
                {
                    if (camLayout.CameraID.Equals(cameraID))
                    {
                        if (camLayout.PjObjectFilterList.Count == 0)
                        {
                            foreach (var PjlayoutObjId in camLayout.PjObjIdList)
                            {
                                var obj = contentArea.PjLayoutInfo.PjLayoutList.FirstOrDefault(item => item.ObjId.Equals(PjlayoutObjId));
                                try
                                {
                                    if (obj == null) throw new InvalidOperationException("ContentAreaFmpAutoAdjustViewModel.cs AutoAdjustToCamera obj is null");
                                    foreach (var deviceId in obj.DevicseID)
                                    {
                                        camLayout.PjObjectFilterList.Add(new PjFilterState(deviceId, false));
                                    }
                                }
                                catch (InvalidOperationException e)
                                {
                                    LogUtils.Error(e, null);
                                }
                            }
                        }
                        break;
                    }
                }

                int DetectGridMode = GetDetectGridMode(IsColorModeChecked, IsMonochromeChecked, IsGraycodeChecked);

                int speed = GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.SimGraycodeSleep;

                // This run passes false and a graycode mode of 0 instead of the config value.
                result = _autoGeoBlendController.ExecuteDetectGridOnsiteWithCamera(cameraID,
                                                                                        DetectGridMode,
                                                                                        contentArea,
                                                                                        refreshLoadImageCallback,
                                                                                        false,
                                                                                        speed,
                                                                                        0);

                if (result == 0)
                {
                    result = _autoGeoBlendController.SimOutputGeoIniFile(contentArea, null);
                }

                if (result == 0)
                {
                    result = _autoGeoBlendController.SimExecuteCheckPointDataOnsite(contentArea);
                }
            },
                () =>
                {
                    if (result == 0)
                    {
                        CameraInfoOutPutResults.Clear();// 清空檢出結果顯示label

                        // Only the slots holding this camera are marked done and flagged for
                        // re-detection; the other slots keep their state.
                        contentArea.CamLayoutInfo.CamLayoutList.Where(item => cameraID?.Equals(item.CameraID) ?? false).ToList()
                                   .ForEach(item => item.IsDetectGridDone = true);

                        contentArea.CamLayoutInfo.CamLayoutList.Where(item => cameraID?.Equals(item.CameraID) ?? false).ToList()
                                   .ForEach(item => item.IsReDetectGridForGeo = true);

                        contentArea.CamLayoutInfo.CamLayoutList.Where(item => cameraID?.Equals(item.CameraID) ?? false).ToList()
                                   .ForEach(item => item.IsReDetectGridForMask = true);

                        // Slot index used to limit each output's row to this camera's result.
                        var devicIndex = contents.CamLayoutInfo.CamLayoutList.FindIndex(item => item.CameraID.Equals(cameraID));

                        for (int i = 0; i < contents.PjLayoutInfo.PjLayoutList.Count; i++)
                        {
                            ShowDetectGridResult(i, true, devicIndex);
                        }

                        updateMsg();
                        UpdatAutoAdjustDetection();
                        this.ShowDetectResult = true;

                        // A successful run still shows the fail error when any grid row reads the
                        // localized reliability-error text after updateMsg.
                        if (CameraSettingList.ToList().FindIndex(o => o.Detection == LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Error")) != -1)
                        {
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.O_DetectionPointFailErrorCode, "", "");
                        }
                        else
                        {
                            MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Success, LanguageUtils.GetLanguageText("O_CAM_DS_Title"), LanguageUtils.GetLanguageText("O_CAM_DS_Msg"), "", "");
                        }
                    }
                    else
                    {
                        // Unlike StartDetection, a failure here leaves the filter lists and done
                        // flags untouched and shows D_DetectionPointErrorCode for every non-cancel
                        // result.
                        if (isCancel)
                        {
                            MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Warning, LanguageUtils.GetLanguageText("WM_Onsite_CDA_Title"), null, "", "");
                        }
                        else
                        {
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_DetectionPointErrorCode, "", "");
                        }
                    }
                }, LanguageUtils.GetLanguageText("O_CAM_FP_Detecting"), LanguageUtils.GetLanguageText("O_CAM_FP_DMsg"), true, LanguageUtils.GetLanguageText("GL_Abort"),
                () =>
                {
                    if (!isCancel)
                    {
                        this._autoGeoBlendController.CancelDetectGridOnsiteWithCamera();
                        isCancel = true;
                    }
                });
        }

        /// <summary>
        /// Handles the capture message: regenerates the load image for CameraListSelectIndex and
        /// shows it, or clears the view when no image could be written. Nothing happens while
        /// cameraAutoLinkSim is filling a slot.
        /// </summary>
        public void CaptureCameraImage()
        {
            if (!this.IscameraAutoLinkSim)
            {
                if (CameraSelection(this.CameraListSelectIndex))
                {
                    CameraLayoutShowImage(this.CameraListSelectIndex);
                }
                else
                {
                    var msg = new List<Object>();
                    msg.Add(string.Empty);
                    WeakReferenceMessenger.Default.Send(msg, MessageToken.SimCameraLayoutFloatingWinShowImage);
                }
            }
        }

        /// <summary>
        /// Progress callback from the detection controller: regenerates the slot's load image, then
        /// broadcasts the 1-based slot number as text, so slot 0 is sent as "1".
        /// </summary>
        public void RefreshLoadImageCallback(int CameraIndex)
        {
            this.CameraSelection(CameraIndex);

            WeakReferenceMessenger.Default.Send<string, string>((CameraIndex + 1).ToString(), MessageToken.SimCameraLayoutRefreshImage);
        }

        /// <summary>
        /// 输出图像到Load Image文件中
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public bool CameraSelection(int index)
        {
            // Negative indices return false. The index must also be below CamLayoutList.Count,
            // since the list indexer throws ArgumentOutOfRangeException otherwise.
            bool result = false;

            if (index < 0)
            {
                return result;
            }

            var camLayoutItem = contents.CamLayoutInfo.CamLayoutList[index];

            if (string.IsNullOrEmpty(camLayoutItem.CameraID))
            {
                return false;
            }

            var camObj = IIAController.Controller.MasterDataManager.Default.GetObject(camLayoutItem.CameraID) as LorviZa.Model.CameraObject;
            if (camObj != null)
            {
                // The folder is created on demand; index 2 writes to
                // workspace\<contentId>\testK\Cam003\LoadImage.png.
                string savePath = ProjectManager.GetInstance().GetWorkspace() + "\\" + this.contents.ObjId + string.Format(@"\testK\Cam{0}", (index + 1).ToString("000"));
                if (!System.IO.Directory.Exists(savePath))
                {
                    System.IO.Directory.CreateDirectory(savePath);
                }

                savePath += "\\LoadImage.png";
                // Returns whatever the image reader reports; an ID that does not resolve to a
                // camera gives false.
                result = CommonGlobal.Sim_ImageReader.CreateCameraImage(camObj, savePath);
            }
            else
                result = false;

            return result;
        }

        /// <summary>
        /// 显示左下角图层
        /// </summary>
        /// <param name="index"></param>
        public void CameraLayoutShowImage(int index)
        {
            if (index < 0)
            {
                return;
            }

            var msg = new List<Object>();

            var camLayoutItem = contents.CamLayoutInfo.CamLayoutList[index];

            if (string.IsNullOrEmpty(camLayoutItem.CameraID))
            {
                msg.Add(string.Empty);
                WeakReferenceMessenger.Default.Send(msg, MessageToken.SimCameraLayoutFloatingWinShowImage);
                return;
            }

            var camObj = IIAController.Controller.MasterDataManager.Default.GetObject(camLayoutItem.CameraID) as LorviZa.Model.CameraObject;

            msg.Add(camLayoutItem.CameraID);
            msg.Add(this.contents.ObjId);
            msg.Add(index + 1);
            if (camObj != null)
            {
                msg.Add(camObj.ObjName);
            }

            string savePath = ProjectManager.GetInstance().GetWorkspace() + "\\" + this.contents.ObjId + string.Format(@"\testK\Cam{0}", (index + 1).ToString("000"));
            savePath += "\\LoadImage.png";
            msg.Add(savePath);

            WeakReferenceMessenger.Default.Send(msg, MessageToken.SimCameraLayoutFloatingWinShowImage);
        }

        /// <summary>
        /// Inside a progress dialog, writes a load image for every linked slot and collects the
        /// exposure entries, then sends them to the detection image view once the dialog completes.
        /// </summary>
        private void SelectAllCamera()
        {
            // The list is cleared before the work starts, so entries from an earlier run never
            // remain.
            this.CameraLayoutList.Clear();
            var contentArea = this.contents;
            List<object> msg = new List<object>();
            ProgressBarWindow.ShowDialog(null, () =>
            {
                for (int i = 0; i < contentArea.CamLayoutInfo.CamLayoutList.Count; i++)
                {

                    var camLayoutItem = contentArea.CamLayoutInfo.CamLayoutList[i];

                    if (string.IsNullOrEmpty(camLayoutItem.CameraID))
                    {
                        continue;
                    }

                    var workspace = ProjectManager.GetInstance().GetWorkspace();
                    // {2:D3} gives the same three-digit folder number as ToString("000")
                    // elsewhere, so these images land where CameraSelection writes them.
                    var savePath = string.Format(@"{0}\{1}\testK\Cam{2:D3}", workspace, contentArea.ObjId, i + 1);
                    string filepath = string.Format(@"{0}\LoadImage.png", savePath);

                    System.IO.Directory.CreateDirectory(savePath);

                    var camObj = IIAController.Controller.MasterDataManager.Default.GetObject(camLayoutItem.CameraID) as LorviZa.Model.CameraObject;
                    // Pauses 300 ms for each linked slot, so 4 cameras add 1.2 s.
                    Thread.Sleep(300);

                    if (camObj != null)
                    {
                        // When the image cannot be created the entry keeps an empty path; slots
                        // whose ID does not resolve to a CameraObject get no entry.
                        if (!CommonGlobal.Sim_ImageReader.CreateCameraImage(camObj, filepath))
                            filepath = string.Empty;
                        this.CameraLayoutList.Add(new ExposureInfoArea()
                        {
                            CameraID = camLayoutItem.CameraID,
                            CameraName = camObj.ObjName,
                            ResultImagePath = filepath,
                            IsFlip = camObj.SettingInfo.IsFlip,
                            RotationAngle = camObj.SettingInfo.RotationAngle,
                            ContentAreaID = contentArea.ObjId,
                            CameraLayoutIndex = i+1
                        });
                    }

                    msg.Add(this.CameraLayoutList);
                }
            }, () =>
            {
                // Sent from the completion callback, after the work callback has finished filling
                // the list.
                WeakReferenceMessenger.Default.Send(msg, MessageToken.SimCameraLayoutFeaturePointDetectionImage);
            }, "", "");
        }

        #endregion

        #region private method

        /// <summary>
        /// Resets the detection and exposure text to "---" and both brushes to white, for every
        /// grid row and every detection-tab row.
        /// </summary>
        private void ClearCameraLayoutState()
        {
            foreach (var item in CameraSettingList)
            {
                var cameraView = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(item.CameraId);
                if (cameraView != null)
                {
                    item.Detection = "---";
                    item.ExposureStatus = "---";
                    item.DetectionTextColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                    item.ExposureTextColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                }
                else
                {
                    item.Detection = "---";
                    item.ExposureStatus = "---";
                    item.DetectionTextColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                    item.ExposureTextColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                }
            }

            foreach (var item in AutoAdjustDetectionList)
            {
                var cameraView = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(item.CameraID);
                if (cameraView != null)
                {
                    item.Detection = "---";
                    item.ExposureStatus = "---";
                    item.DetectionTextColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                    item.ExposureTextColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                }
                else
                {
                    item.Detection = "---";
                    item.ExposureStatus = "---";
                    item.DetectionTextColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                    item.ExposureTextColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                }
            }
        }

        /// <summary>
        /// Recomputes the camera-count bounds from LayoutType and the output count, then brings
        /// CameraUnits inside them: on load by resetting to the minimum, otherwise by clamping to
        /// the nearer bound.
        /// </summary>
        private void Layoutlimit(bool Isload)
        {
            int OuputModel = this.contents.PjLayoutInfo.PjLayoutList.Count;


            if (this.LayoutType == 0)
            {
                if (OuputModel <= 6)
                {
                    // For LayoutType 0 with at most 6 outputs, only the first pair stored for that
                    // output count is used; a missing count leaves the bounds unchanged.
                    Dictionary<int, List<(int cameraNumMin, int cameraNumMax)>> CameraLimint = LayoutTypeDictionary.FMPCameraLimitsNormal;
                    if (CameraLimint.ContainsKey(OuputModel))
                    {
                        var limits = CameraLimint[OuputModel];
                        this.CameraUnitsMin = limits[0].cameraNumMin;
                        this.CameraUnitsMax = limits[0].cameraNumMax;
                    }
                }
                else
                {
                    this.CameraUnitsMin = 1;
                    this.CameraUnitsMax = 6;
                }
            }
            else if (this.LayoutType == 1)
            {
                // LayoutType 1 gives 3–5 cameras for 5 outputs and 3–6 for 6 or more; fewer
                // outputs keep the previous bounds.
                if (OuputModel == 5)
                {
                    this.CameraUnitsMin = 3;
                    this.CameraUnitsMax = 5;
                }
                else if (OuputModel >= 6)
                {
                    this.CameraUnitsMin = 3;
                    this.CameraUnitsMax = 6;
                }
            }

            // For example, with bounds 3–5 and CameraUnits 6, loading sets it to 3, while any
            // other call clamps it to 5. Each change fires the CameraUnits reset unless blnInit is
            // set.
            if (this.CameraUnitsMin > this.CameraUnits || this.CameraUnits > this.CameraUnitsMax)
            {
                if (Isload)
                {
                    this.CameraUnits = this.CameraUnitsMin;
                }
                else
                {
                    if (this.CameraUnits <= this.CameraUnitsMin)
                    {
                        this.CameraUnits = this.CameraUnitsMin;
                    }

                    if (this.CameraUnits >= this.CameraUnitsMax)
                    {
                        this.CameraUnits = this.CameraUnitsMax;
                    }
                }
            }
        }

        /// <summary>
        /// The first true flag wins in the order colour (0), monochrome (1), graycode (2), and 0 is
        /// returned when none is set.
        /// </summary>
        private int GetDetectGridMode(bool isColorMode, bool isMonochrome, bool isGraycode)
        {
            int DetectGridMode = 0;

            if (isColorMode)
                DetectGridMode = 0;
            else if (isMonochrome)
                DetectGridMode = 1;
            else if (isGraycode)
                DetectGridMode = 2;

            return DetectGridMode;
        }

        /// <summary>
        /// With two or more cameras both directions stay selectable. With one camera both are
        /// disabled, and vertical mode is switched back to horizontal in the content area and in
        /// the UI flags.
        /// </summary>
        private void RefreshHorVerMode()
        {
            //如果摄像头数量大于1不能做Layout选择
            if (this.CameraUnits > 1)
            {
                this.VerModeEnabled = true; //enable Hor_or_Vet_Mode;
                this.HorModeEnabled = true;
            }
            else
            {
                this.VerModeEnabled = false; //disable Hor_or_Vet_Mode;
                this.HorModeEnabled = false;

                //总数为1是按照横方向排布,总数为0代表没有Camera布局数量为1
                if (this.IsVerticalAlignmentMode)
                {
                    this.contents.IsHorizontalMode = true;
                    this.IsHorizontalMode = true;
                    this.IsVerticalAlignmentMode = false;
                }
            }
        }

        /// <summary>
        /// Writes the slot grid from the direction: 3 cameras in horizontal mode give 3×1 (NumH 3,
        /// NumV 1), and in vertical mode 1×3.
        /// </summary>
        private void RefreshCamLayoutHV()
        {
            if (IsHorizontalMode)
            {
                this.contents.CamLayoutInfo.CamLayoutNumH = this.CameraUnits;
                this.contents.CamLayoutInfo.CamLayoutNumV = 1;
            }
            else
            {
                this.contents.CamLayoutInfo.CamLayoutNumH = 1;
                this.contents.CamLayoutInfo.CamLayoutNumV = this.CameraUnits;
            }
        }

        /// <summary>
        /// After a failed detection, every row whose camera still resolves shows the reliability
        /// error in the error colour. Grid rows get the localized text, while detection-tab rows
        /// get the key, following the DetectionType convention.
        /// </summary>
        private void ErrorCameraLayoutState()
        {
            foreach (var item in CameraSettingList)
            {
                var cameraView = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(item.CameraId);
                if (cameraView != null)
                {
                    item.Detection = LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Error");

                    item.DetectionTextColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFF64032"));
                }
            }

            foreach (var item in AutoAdjustDetectionList)
            {
                var cameraView = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(item.CameraID);
                if (cameraView != null)
                {
                    item.Detection = "O_CA_CL_Reliability_Error";

                    item.DetectionTextColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFF64032"));
                }
            }
        }

        /// <summary>
        /// Rebuilds the detection-tab rows from CameraSettingList for "ALL" or for the one selected
        /// camera, as AutoAdjustTabIteSelection does but without copying the exposure colour.
        /// </summary>
        private void UpdatAutoAdjustDetection()
        {
            if (this.ComDeviceSelectItem.CameraID.Equals("1"))
            {
                this.AutoAdjustDetectionList.Clear();

                foreach (CameraLayoutSetting setting in this.CameraSettingList)
                {
                    if (!string.IsNullOrEmpty(setting.CameraId))
                    {
                        AutoAdjustDetectionItem item = new AutoAdjustDetectionItem();
                        item.Detection = DetectionType(setting.Detection).ToString();
                        item.CameraID = setting.CameraId;
                        LorviZa.Model.CameraObject obj = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(setting.CameraId);
                        item.CameraName = obj.ObjName;
                        item.DetectionTextColor = setting.DetectionTextColor;
                        item.Index = setting.Index;
                        this.AutoAdjustDetectionList.Add(item);
                    }
                }
            }
            else
            {

                this.AutoAdjustDetectionList.Clear();
                foreach (CameraLayoutSetting setting in this.CameraSettingList)
                {
                    if (this.ComDeviceSelectItem.CameraID.Equals(setting.CameraId))
                    {
                        AutoAdjustDetectionItem item = new AutoAdjustDetectionItem();
                        item.Detection = this.DetectionType(setting.Detection).ToString();
                        item.CameraID = setting.CameraId;
                        LorviZa.Model.CameraObject obj = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(setting.CameraId);
                        item.CameraName = obj.ObjName;
                        item.DetectionTextColor = setting.DetectionTextColor;
                        item.Index = setting.Index;
                        this.AutoAdjustDetectionList.Add(item);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// True as soon as any slot has IsDetectGridDone set; false for an empty slot list.
        /// </summary>
        public bool IsAnyDetectGridDone()
        {
            for (int i = 0; i < contents.CamLayoutInfo.CamLayoutList.Count; i++)
            {
                if (contents.CamLayoutInfo.CamLayoutList[i].IsDetectGridDone)
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Maps the localized detection text back to its language key ("---", the reliability-error
        /// key or "GL_End"). Any other text, including text from an earlier language, becomes
        /// "---". Detection must not be null.
        /// </summary>
        private string DetectionType(string Detection)
        {
            string DetectionType = "---";
            if (Detection.Equals("---"))
            {
                DetectionType = "---";
            }
            else if (Detection.Equals(LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Error")))
            {
                DetectionType = "O_CA_CL_Reliability_Error";
            }
            else if (Detection.Equals(LanguageUtils.GetLanguageText("GL_End")))
            {
                DetectionType = "GL_End";
            }

            return DetectionType;
        }
        /// <summary>
        /// Clears the focus service's menu flag when the filter dialog closes; it is set by the
        /// Loaded handler below.
        /// </summary>
        private void FilterOptionPage_Closed(object sender, EventArgs e)
        {
            var windowsFocusService = App.GetService<IWindowsFocusService>() as WindowsFocusService;
            windowsFocusService?.SetIsMenu(false);
        }

        private void FilterOptionPage_Loaded(object sender, RoutedEventArgs e)
        {
            var windowsFocusService = App.GetService<IWindowsFocusService>() as WindowsFocusService;
            windowsFocusService?.SetIsMenu(true);
        }
        /// <summary>
        /// Reloads the page for the current object: refreshes the camera list, resolves contents,
        /// sets CameraUnits from the saved slots, points every slot at every output and rebuilds
        /// the grid rows. blnInit stays set throughout so none of this fires the reset in
        /// OnPropertyChanged.
        /// </summary>
        public override void UpdateShowData(string message)
        {
            this.blnInit = true;

            // The base update runs only for a non-empty message.
            if (!string.IsNullOrEmpty(message))
                base.UpdateShowData(message);

            LoadCameraList(null);

            if (this.contents == null)
            {
                BaseObject baseObject = IIAController.Controller.MasterDataManager.Default.GetObject(this.ObjectId);
                if (baseObject is ContentsOutlineSimObject)
                {
                    this.contents = (ContentsOutlineSimObject)baseObject;

                }
            }

            if (this.contents != null && this.contents.Is3DObject)
            {
                // Because blnInit is true, assigning CameraUnits here does not resize the slots or
                // clear results.
                this.CameraUnits = this.contents.CamLayoutInfo.CamLayoutList.Count;
                // A content area with no slots gets a single empty slot in a 1×1 grid.
                if (this.CameraUnits == 0)
                {
                    this.CameraUnits = 1;
                    contents.CamLayoutInfo.CamLayoutNumH = 1;
                    contents.CamLayoutInfo.CamLayoutNumV = 1;
                    this.initCameraLayout();
                }
                else
                {
                    // Every existing slot is reset to cover every output, in PjLayoutList order,
                    // in both ID lists.
                    for (int i = 0; i < contents.CamLayoutInfo.CamLayoutList.Count; i++)
                    {
                        contents.CamLayoutInfo.CamLayoutList[i].PjObjIdList.Clear();
                        contents.CamLayoutInfo.CamLayoutList[i].UiPjObjIdList.Clear();
                        for (int j = 0; j < contents.PjLayoutInfo.PjLayoutList.Count; j++)
                        {
                            contents.CamLayoutInfo.CamLayoutList[i].PjObjIdList.Add(contents.PjLayoutInfo.PjLayoutList[j].ObjId);
                            contents.CamLayoutInfo.CamLayoutList[i].UiPjObjIdList.Add(contents.PjLayoutInfo.PjLayoutList[j].ObjId);
                        }
                    }
                }

                // Needs CameraUnits to be at most the slot count, which holds because it was just
                // taken from that count.
                this.setCameraLayoutList();

                this.updateMsg();
            }
            this.blnInit = false;
        }

        /// <summary>
        /// Packs the payload sent on load: the content ID, the output rectangles from
        /// CreatePjLayoutInfo, then the fixed strings "-1" and "0".
        /// </summary>
        private List<object> CreateLayoutInfo()
        {
            var obj = new List<object>();

            var layoutInfo = new List<PjLayoutViewModel>();

            layoutInfo = this.CreatePjLayoutInfo();

            obj.Add(contents.ObjId);
            obj.Add(layoutInfo);
            obj.Add("-1");
            obj.Add("0");

            return obj;
        }

        /// <summary>
        /// Builds one rectangle per output grid cell, row by row. Each cell is offset by the item's
        /// Width and Height times its column or row times the non-overlap fraction, and given a
        /// fixed 1920×1080 extent.
        /// </summary>
        private List<PjLayoutViewModel> CreatePjLayoutInfo()
        {
            List<PjLayoutViewModel> pjLayoutViewModelInfo = new List<PjLayoutViewModel>();

            // The blend percentage becomes the fraction of width not overlapped: BlendingX 10
            // gives 0.9, so column 2 starts at Width*2*0.9.
            double _blendingX = 1.0 - contents.PjLayoutInfo.BlendingX / 100.0;
            double _blendingY = 1.0 - contents.PjLayoutInfo.BlendingY / 100.0;

            for (int v = 0; v < contents.PjLayoutInfo.PjLayoutNumV; v++)
            {
                for (int h = 0; h < contents.PjLayoutInfo.PjLayoutNumH; h++)
                {
                    // Cell names are 1-based and zero-padded: with 3 columns, row 1 column 0 gives
                    // "04", which must match the output's ObjName.
                    var strPjArea = (v * contents.PjLayoutInfo.PjLayoutNumH + h + 1).ToString("00");

                    PjLayoutViewModel layoutInfoItem = new PjLayoutViewModel();

                    // A cell with no output of that name is still added with default values, so
                    // the list stays one entry per grid cell.
                    var pjItem = contents.PjLayoutInfo.PjLayoutList.Find(o => o.ObjName == strPjArea);

                    if (pjItem != null)
                    {
                        layoutInfoItem.PjLayoutID = pjItem.ObjId;
                        layoutInfoItem.PjLayoutName = pjItem.ObjName;
                        layoutInfoItem.IsAlignLayoutType = true;
                        layoutInfoItem.Left = layoutInfoItem.Width * h * _blendingX;
                        layoutInfoItem.Top = layoutInfoItem.Height * v * _blendingY;
                        layoutInfoItem.Right = layoutInfoItem.Left + 1920;
                        layoutInfoItem.Bottom = layoutInfoItem.Top + 1080;
                        layoutInfoItem.CenterPoint = new System.Windows.Point((layoutInfoItem.Left + layoutInfoItem.Right) / 2, (layoutInfoItem.Top + layoutInfoItem.Bottom) / 2);
                    }

                    pjLayoutViewModelInfo.Add(layoutInfoItem);
                }
            }
            return pjLayoutViewModelInfo;
        }

        /// <summary>
        /// Adds one empty slot owned by this content area that covers every output, as used for the
        /// first slot of an empty area.
        /// </summary>
        private void initCameraLayout()
        {
            var item = new LorviZa.Model.CamLayout();

            item.CameraID = string.Empty;
            item.ParentId = contents.ObjId;
            for (var x = 0; x < contents.PjLayoutInfo.PjLayoutList.Count; x++)
            {
                item.PjObjIdList.Add(contents.PjLayoutInfo.PjLayoutList[x].ObjId);
            }

            contents.CamLayoutInfo.CamLayoutList.Add(item);
        }

        /// <summary>
        /// Same slot construction as initCameraLayout; used when CameraUnits grows.
        /// </summary>
        private void addCameraLayout()
        {
            var item = new LorviZa.Model.CamLayout();
            item.CameraID = string.Empty;
            item.ParentId = contents.ObjId;
            for (var x = 0; x < contents.PjLayoutInfo.PjLayoutList.Count; x++)
            {
                item.PjObjIdList.Add(contents.PjLayoutInfo.PjLayoutList[x].ObjId);
            }

            contents.CamLayoutInfo.CamLayoutList.Add(item);
        }

        /// <summary>
        /// Removes the last slot. If it held a camera, an unlink message is broadcast for it first.
        /// The slot list must not be empty.
        /// </summary>
        private void removeCameraLayout()
        {
            if (!string.IsNullOrEmpty(contents.CamLayoutInfo.CamLayoutList[contents.CamLayoutInfo.CamLayoutList.Count - 1].CameraID))
            {
                CameraLinkToContenArea messageContent = new CameraLinkToContenArea();
                messageContent.ContentAreaId = this.ObjectId;
                messageContent.LinkTo = false;
                messageContent.CameraId = contents.CamLayoutInfo.CamLayoutList[contents.CamLayoutInfo.CamLayoutList.Count - 1].CameraID;
                WeakReferenceMessenger.Default.Send(messageContent);
            }
            contents.CamLayoutInfo.CamLayoutList.RemoveAt(contents.CamLayoutInfo.CamLayoutList.Count - 1);
        }

        /// <summary>
        /// Rebuilds the grid rows for the first CameraUnits slots, with the projection-area names
        /// and the detection reset to "---" in white. CameraUnits must not exceed the slot count.
        /// </summary>
        private void setCameraLayoutList()
        {
            this.CameraSettingList.Clear();
            for (int ii = 0; ii < this.CameraUnits; ii++)
            {
                var cameraItem = contents.CamLayoutInfo.CamLayoutList[ii];

                var cameraSettingItem = new CameraLayoutSetting();
                cameraSettingItem.CameraId = cameraItem.CameraID;
                cameraSettingItem.ProjectionArea = this.getPjLayoutInCamLayout(cameraItem);
                cameraSettingItem.Detection = "---";
                cameraSettingItem.DetectionTextColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                cameraSettingItem.Index = ii;
                this.CameraSettingList.Add(cameraSettingItem);
            }
        }

        /// <summary>
        /// Grows or shrinks CamLayoutList and CameraSettingList together to CameraUnits, adding
        /// empty slots or removing from the end. Counts below 1 are ignored.
        /// </summary>
        private void changeCameraLayout()
        {
            if (CameraUnits < 1)
            {
                return;
            }

            // Growth is decided from the row count but loops on the slot count; each new slot gets
            // a matching row whose Index is its slot position.
            if (CameraUnits > CameraSettingList.Count)
            {
                while (CameraUnits > contents.CamLayoutInfo.CamLayoutList.Count)
                {
                    if (CameraUnits > contents.CamLayoutInfo.CamLayoutList.Count)
                    {
                        this.addCameraLayout();
                        var cameraItem = contents.CamLayoutInfo.CamLayoutList[contents.CamLayoutInfo.CamLayoutList.Count - 1];

                        var cameraSettingItem = new CameraLayoutSetting();
                        cameraSettingItem.CameraId = cameraItem.CameraID;
                        cameraSettingItem.ProjectionArea = this.getPjLayoutInCamLayout(cameraItem);
                        cameraSettingItem.Detection = "---";
                        cameraSettingItem.ExposureStatus = "---";
                        cameraSettingItem.DetectionTextColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                        cameraSettingItem.ExposureTextColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                        cameraSettingItem.Index = contents.CamLayoutInfo.CamLayoutList.Count - 1;
                        this.CameraSettingList.Add(cameraSettingItem);
                    }
                }
            }
            else if (CameraUnits < CameraSettingList.Count)
            {
                // Shrinking removes the row at the last slot index and then the slot itself, which
                // relies on both lists having the same length.
                while (CameraUnits < contents.CamLayoutInfo.CamLayoutList.Count)
                {
                    var index = contents.CamLayoutInfo.CamLayoutList.Count - 1;

                    this.CameraSettingList.RemoveAt(index);
                    removeCameraLayout();
                }
            }
        }

        /// <summary>
        /// Joins the names of the outputs a slot covers with commas, for example "01,02". IDs not
        /// found in PjLayoutList are skipped, and a slot with none gives an empty string.
        /// </summary>
        private string getPjLayoutInCamLayout(LorviZa.Model.CamLayout cl)
        {
            string strArea = string.Empty;
            foreach (string PjLayoutObjId in cl.PjObjIdList)
            {
                LorviZa.Model.PjLayout pjLayoutObj = contents.PjLayoutInfo.PjLayoutList.Find(o => o.ObjId == PjLayoutObjId);

                if (pjLayoutObj != null)
                {
                    if (string.IsNullOrEmpty(strArea))
                    {
                        strArea = pjLayoutObj.ObjName;
                    }
                    else
                    {
                        strArea = strArea + "," + pjLayoutObj.ObjName;
                    }
                }
            }
            return strArea;
        }

        /// <summary>
        /// Reliability must be computed first, because checkStatus branches on the Detection text
        /// it writes.
        /// </summary>
        private void updateMsg()
        {            
            //Calculation of Camera Reliability after Execute Detect Grid
            this.updateCameraReliability();
            this.checkStatus();
        }

        /// <summary>
        /// Returns the lowest effective_point_ratio among the valid checkpoint entries for this
        /// slot (1-based camera number in the file name), or 0 when there is none or the lowest is
        /// above 100.
        /// </summary>
        private double GetDetectGridResult(int camLayoutIndex)
        {
            double viewModel = 0f;

            // Starts above any real ratio: entries of 62.5 and 48 give 48, while no valid entry
            // leaves 999, which fails the <= 100 test and returns 0.
            double minDetectGridPixel = 999.0F;

            string savePath = ProjectManager.GetInstance().GetWorkspace() + "\\" + contents.ObjId + "\\checkpoint.json";
            CheckPointResult resObj = null;
            if (System.IO.File.Exists(savePath))
            {
                resObj = JsonConvert.DeserializeObject<CheckPointResult>(System.IO.File.ReadAllText(savePath));
            }

            if (resObj != null)
            {
                var list = resObj.result;
                int cameraNum = camLayoutIndex + 1;
                var FilterResult = this.FilterByFileName(list, cameraNum.ToString());
                foreach (var r in FilterResult)
                {
                    if (r.is_valid && minDetectGridPixel > r.effective_point_ratio)
                    {
                        minDetectGridPixel = r.effective_point_ratio;
                    }
                }
            }

            if (minDetectGridPixel <= 100)
            {
                viewModel = minDetectGridPixel;
            }
            return viewModel;
        }

        /// <summary>
        /// Sets each grid row's Detection text and colour: "---" for unlinked or undetected slots,
        /// the reliability error when no checkpoint entry of the slot has a ratio above 0, and
        /// "GL_End" otherwise.
        /// </summary>
        private void updateCameraReliability()
        {
            foreach (var settingItem in CameraSettingList)
            {
                var cameraView = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(settingItem.CameraId);

                if (cameraView != null)
                {
                    // Rows whose camera is in no slot keep their current text.
                    var camLayoutItem = contents.CamLayoutInfo.CamLayoutList.FirstOrDefault(o => o.CameraID == settingItem.CameraId);
                    double detectGridPixel = 0;
                    bool isGridDone = false;
                    if (camLayoutItem != null)
                    {
                        if (camLayoutItem.IsDetectGridDone)
                        {
                            detectGridPixel = this.GetDetectGridResult(this.contents.CamLayoutInfo.CamLayoutList.IndexOf(camLayoutItem));
                            isGridDone = GetDetectGridResultThan0(this.contents.CamLayoutInfo.CamLayoutList.IndexOf(camLayoutItem));
                        }

                        // detectGridPixel is only read for done slots, so an undone slot always
                        // falls into this branch.
                        if (!camLayoutItem.IsDetectGridDone && detectGridPixel == 0)
                        {
                            settingItem.Detection = "---";
                            settingItem.DetectionTextColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                        }
                        else if (isGridDone)
                        {
                            settingItem.Detection = LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Error");
                            settingItem.DetectionTextColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFF64032"));
                        }
                        else
                        {
                            settingItem.Detection = LanguageUtils.GetLanguageText("GL_End");
                            settingItem.DetectionTextColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFFFFFFF"));
                        }
                    }
                }
                else
                {
                    settingItem.Detection = "---";
                    settingItem.DetectionTextColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                }
            }
        }

        /// <summary>
        /// True when checkpoint.json exists and none of this slot's entries has an
        /// effective_point_ratio above 0; a slot with no entries at all also gives true. A missing
        /// file gives false.
        /// </summary>
        private bool GetDetectGridResultThan0(int camLayoutIndex)
        {
            bool viewModel = false;

            string savePath = ProjectManager.GetInstance().GetWorkspace() + "\\" + contents.ObjId + "\\checkpoint.json";
            CheckPointResult resObj = null;
            if (System.IO.File.Exists(savePath))
            {
                resObj = JsonConvert.DeserializeObject<CheckPointResult>(System.IO.File.ReadAllText(savePath));
            }

            if (resObj != null)
            {
                var list = resObj.result;
                int cameraNum = camLayoutIndex + 1;
                var FilterResult = FilterByFileName(list, cameraNum.ToString());
                if(FilterResult.Count(item => item.effective_point_ratio > 0) == 0)
                {
                    viewModel=true;
                }
            }
            return viewModel;
        }

        /// <summary>
        /// Works out the page status, message, icon, colour and detection button from a fixed order
        /// of checks: established, outputs assigned, cameras available, slots filled, projection
        /// areas set, detected, reliability, then the ratio bands. The first failing check decides.
        /// AdjustStatus is set last.
        /// </summary>
        private void checkStatus()
        {
            this.AdjustStatus = false;

            if (!_contentsEstablish)
            {
                //物件注册替代文字表示：物件登陆中<对应事项编号：S-CA-S02>
                this.StatusMsg = LanguageUtils.GetLanguageText("S_CA_S_ArrangeSelector");
                this.HintMsgIcon = SymbolRegular.Info24;
                this.DetectionBtnEnable = false;
                this.IconColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF00b7f1"));
                return;
            }

            //出力端のプロジェクター割り当て
            bool IsHaveProjectItem = false;
            // An output counts as unassigned when it lacks a main or sub device, or when the first
            // of either is empty.
            foreach (PjLayout item in this.contents.PjLayoutInfo.PjLayoutList)
            {
                if (item.DevicseID.Count == 0 || item.DevicseSubID.Count == 0 || (item.DevicseID.Count > 0 && string.IsNullOrEmpty(item.DevicseID[0]) || (item.DevicseSubID.Count > 0 && string.IsNullOrEmpty(item.DevicseSubID[0]))))
                {
                    IsHaveProjectItem = true;
                    break;
                }
            }

            if (IsHaveProjectItem)
            {
                //出力端のプロジェクター割り当て
                this.StatusMsg = LanguageUtils.GetLanguageText("S_CA_S_AssignDevice");
                this.HintMsgIcon = SymbolRegular.Info24;
                this.DetectionBtnEnable = false;
                this.IconColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF00b7f1"));
                return;
            }

            // Status 1 when there are no cameras at all, or when some slot is empty while every
            // existing camera is already linked somewhere, so none is free to assign.
            if (IIAController.Controller.MasterDataManager.Default.CameraList.Count == 0 || (CameraSettingList.ToList().FindIndex(o => string.IsNullOrEmpty(o.CameraId)) != -1 && IIAController.Controller.MasterDataManager.Default.CameraList.FindIndex(o => !IIAController.Controller.MasterDataManager.Default.CameraIsLinked(o.ObjId)) == -1))
            {
                this.Status = 1;
                this.StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_AddCamera");
                this.HintMsgIcon = SymbolRegular.Info24;
                this.DetectionBtnEnable = false;
                this.IconColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF00b7f1"));
            }
            else
            {
                //摄像头设置不完整图层没有选择
                var finsIndex = CameraSettingList.ToList().FindIndex(o => string.IsNullOrEmpty(o.CameraId));
                // Some slot is empty but a free camera exists, so Status 2 asks to assign it.
                if (finsIndex >= 0)
                {
                    this.Status = 2;

                    //摄像头设置不完整
                    this.StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_AsignCamera");

                    // Feature points and redirect are toggled only on slot 0 and row 0 here and in
                    // the later branches.
                    this.contents.CamLayoutInfo.CamLayoutList[0].FeaturePointEnable = false;

                    if (this.CameraSettingList.Count > 0)
                    {
                        this.CameraSettingList[0].CanRedirect = false;
                    }

                    this.DetectionBtnEnable = false;

                    this.HintMsgIcon = SymbolRegular.Info24;

                    this.IconColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF00b7f1"));
                }
                else
                {
                    //このプロジェクション領域には、カメラが対応していません。

                    finsIndex = CameraSettingList.ToList().FindIndex(o => !string.IsNullOrEmpty(o.CameraId) && string.IsNullOrEmpty(o.ProjectionArea));

                    // Also true when any output has an empty entry anywhere in its device list,
                    // not just the first.
                    bool isFind = false;
                    foreach (PjLayout p in contents.PjLayoutInfo.PjLayoutList)
                    {
                        if (p.DevicseID.FindIndex(o => string.IsNullOrEmpty(o)) != -1)
                        {
                            isFind = true;
                            break;
                        }
                    }

                    //出力端切换或没有选择
                    if (finsIndex >= 0 || isFind)
                    {
                        // Status 3: a linked slot has no projection area, or an output has an
                        // empty device entry.
                        this.Status = 3;

                        this.StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_SelProjAreas");

                        this.contents.CamLayoutInfo.CamLayoutList[0].FeaturePointEnable = false;
                        if (this.CameraSettingList.Count > 0)
                        {
                            this.CameraSettingList[0].CanRedirect = false;
                        }

                        this.HintMsgIcon = SymbolRegular.Info24;

                        this.DetectionBtnEnable = false;

                        this.IconColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF00b7f1"));
                    }
                    else
                    {
                        //摄像头靠DETECT取景 Not Detection
                        finsIndex = CameraSettingList.ToList().FindIndex(o => !string.IsNullOrEmpty(o.CameraId) && !string.IsNullOrEmpty(o.ProjectionArea) && o.Detection == "---");
                        // A fully set-up row still showing "---" means detection has not run, so
                        // Status 8 enables detection.
                        if (finsIndex >= 0)
                        {
                            this.Status = 8;

                            //需要进行自动谐调检测
                            this.StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_RunDetection");

                            this.contents.CamLayoutInfo.CamLayoutList[0].FeaturePointEnable = true;

                            if (this.CameraSettingList.Count > 0)
                            {
                                this.CameraSettingList[0].CanRedirect = true;
                            }

                            this.HintMsgIcon = SymbolRegular.Info24;

                            this.DetectionBtnEnable = true;

                            this.IconColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF00b7f1"));
                        }
                        else
                        {
                            //摄像头检查可靠性评价
                            finsIndex = CameraSettingList.ToList().FindIndex(o => o.Detection == LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Error"));
                            // Any row showing the localized reliability error gives Status 8 with
                            // the detection-error message.
                            if (finsIndex != -1)
                            {
                                this.Status = 8;

                                //对摄像机可靠性的评估结果有错误工作介绍
                                this.StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_FeaturePointDetectionError");

                                this.HintMsgIcon = SymbolRegular.Info24;

                                this.DetectionBtnEnable = true;

                                this.IconColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF00b7f1"));
                            }
                            else if (this.contents.CamLayoutInfo.CamLayoutList.Count > 1)
                            {
                                // With several slots the checks run in order: any output under
                                // 10%, then no common area, then any output in 10–50%, then every
                                // output at or above 50%. Within the last case, a row with
                                // CommonValid 1 switches the message to insufficient common area.
                                if (this.GetRatioLessThan10Percent())
                                {
                                    this.Status = 8;
                                    this.StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_DetectUnder10");
                                    this.HintMsgIcon = SymbolRegular.Info24;
                                    this.DetectionBtnEnable = true;
                                    this.IconColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF00b7f1"));
                                }
                                else if(this.FMPIsNotFoundCommon)
                                {
                                    this.Status = 8;
                                    this.StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_NoCommonArea");
                                    this.HintMsgIcon = SymbolRegular.Info24;
                                    this.DetectionBtnEnable = true;
                                    this.IconColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF00b7f1"));
                                }
                                else if (this.GetRatioBetween10And50Percent())
                                {
                                    this.Status = 5;
                                    this.StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_DetectUnder50");
                                    this.HintMsgIcon = SymbolRegular.CheckmarkCircle24;
                                    this.DetectionBtnEnable = true;
                                    this.IconColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF00cc7e"));
                                }
                                else if (this.AllCameraInfoAreasHaveProgressGreaterThan50())
                                {
                                    this.Status = 5;
                                    this.StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_DetectOver50");
                                    this.HintMsgIcon = SymbolRegular.CheckmarkCircle24;
                                    this.DetectionBtnEnable = true;
                                    this.IconColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF00cc7e"));
                                    if (this.FMPCommandValidChecked())
                                    {
                                        this.Status = 5;
                                        this.StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_InsufficientCommonArea");
                                        this.HintMsgIcon = SymbolRegular.CheckmarkCircle24;
                                        this.DetectionBtnEnable = true;
                                        this.IconColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF00cc7e"));
                                    }
                                }
                            }
                            else if (this.GetRatioLessThan10Percent())
                            {
                                // With a single slot there is no common-area check, and a row that
                                // is neither under 10% nor in 10–50% falls through to the over-50%
                                // message.
                                this.Status = 8;
                                this.StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_DetectUnder10");
                                this.HintMsgIcon = SymbolRegular.Info24;
                                this.DetectionBtnEnable = true;
                                this.IconColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF00b7f1"));
                            }
                            else if (this.GetRatioBetween10And50Percent())
                            {
                                this.Status = 5;
                                this.StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_DetectUnder50");
                                this.HintMsgIcon = SymbolRegular.CheckmarkCircle24;
                                this.DetectionBtnEnable = true;
                                this.IconColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF00cc7e"));
                            }
                            else
                            {
                                this.Status = 5;
                                this.StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_DetectOver50");//Detection 50以上了
                                this.HintMsgIcon = SymbolRegular.CheckmarkCircle24;
                                this.DetectionBtnEnable = true;
                                this.IconColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF00cc7e"));
                            }

                            // Every result state after detection re-enables feature points on slot
                            // 0 and redirect on row 0.
                            this.contents.CamLayoutInfo.CamLayoutList[0].FeaturePointEnable = true;
                            if (this.CameraSettingList.Count > 0)
                            {
                                this.CameraSettingList[0].CanRedirect = true;
                            }
                        }
                    }
                }
            }

            // With a single camera selected in the device combo, the detection button stays off
            // while any slot is undetected.
            if (this.ComDeviceSelectItem != null)
            {
                if (this.contents.CamLayoutInfo.CamLayoutList.Count(item => !item.IsDetectGridDone) > 0 &&
                    !this.ComDeviceSelectItem.CameraID.Equals("1"))
                {
                    this.DetectionBtnEnable = false;
                }
            }

            bool canAdjust = false;

            // Adjustment is allowed only in Status 5 and only when every output has a non-empty
            // first device.
            if (this.Status == 5)
            {
                canAdjust = true;
                foreach (PjLayout p in contents.PjLayoutInfo.PjLayoutList)
                {
                    if (p.DevicseID.Count <= 0 || string.IsNullOrEmpty(p.DevicseID[0]))
                    {
                        canAdjust = false;
                    }
                }
            }

            this.AdjustStatus = canAdjust;
        }

        /// <summary>
        /// True when any result row reports CommonValid 1.
        /// </summary>
        private bool FMPCommandValidChecked()
        {
            bool IsValid = false;
            if (this.CameraInfoOutPutResults.Count(item => item.CommonValid == 1) > 0)
            {
                IsValid = true;
            }
            return IsValid;
        }
        /// <summary>
        /// True when some row with at least one area has every area below 10, for example areas 5
        /// and 8. Areas 5 and 12 do not qualify, and rows without areas are ignored.
        /// </summary>
        private bool GetRatioLessThan10Percent()
        {
            //检查每一个 CameraInfoArea 的 Progress 是否 < 10%
            return CameraInfoOutPutResults
           .Where(result => result.CameraInfoAreas.Count != 0)
           .Any(result => result.CameraInfoAreas.All(area => area.Progress < 10));
        }

        /// <summary>
        /// True when some row has every area in [10, 50), for example 12 and 40. A row with no
        /// areas also satisfies All and so counts.
        /// </summary>
        private bool GetRatioBetween10And50Percent()
        {
            return CameraInfoOutPutResults.Any(result => result.CameraInfoAreas.All(area => area.Progress >= 10 && area.Progress < 50));
        }

        /// <summary>
        /// True when every row has at least one area at 50 or more; with no rows at all it is also
        /// true.
        /// </summary>
        public bool AllCameraInfoAreasHaveProgressGreaterThan50()
        {
            return CameraInfoOutPutResults.All(model => model.CameraInfoAreas.Any(area => area.Progress >= 50));
        }

        #endregion

        #region messager

        /// <summary>
        /// Puts a newly added device into the first grid row without a camera, after refreshing
        /// CameraList so the device is offered. A message without a device does nothing.
        /// </summary>
        void cameraAutoLinkSim(DeviceTreeUpdateMessage message)
        {
            if (message.Device == null)
            {
                return;
            }
            // The device ID must resolve to an object, since its ObjId is read without a null
            // check.
            var camera = IIAController.Controller.MasterDataManager.Default.GetObject(message.Device.ObjId);

            foreach (CameraLayoutSetting setting in this.CameraSettingList)
            {
                if (string.IsNullOrEmpty(setting.CameraId))
                {
                    // The flag brackets the assignment so CaptureCameraImage stays idle while the
                    // slot is filled; only the first empty row is filled.
                    this.IscameraAutoLinkSim = true;
                    LoadCameraList(setting);
                    setting.CameraId = camera.ObjId;
                    this.IscameraAutoLinkSim = false;
                    break;
                }
            }
        }
        /// <summary>
        /// Enables auto placement while any slot is empty. It also discards detection results
        /// unless blnInit is set, which is why Loaded brackets it.
        /// </summary>
        private void RefreshAutoPlacementBtnEnable()
        {
            bool canAutoPlacement = false;

            foreach (var camLayout in contents.CamLayoutInfo.CamLayoutList)
            {
                if (string.IsNullOrEmpty(camLayout.CameraID))
                {
                    canAutoPlacement = true;
                    break;
                }
            }

            this.AutoBtnEnable = canAutoPlacement;

            if (this.blnInit == false)
            {
                this.ClearDetectGrid();
            }
        }

        /// <summary>
        /// Switches every filter entry of every slot off and empties its list, keeping the entries
        /// themselves.
        /// </summary>
        private void ClearFilterSetting(ContentsOutlineSimObject contentArea)
        {
            foreach (var camLayout in contentArea.CamLayoutInfo.CamLayoutList)
            {
                camLayout.PjObjectFilterList.ForEach(obj => obj.FilterEnable = false);
                camLayout.PjObjectFilterList.ForEach(obj => obj.FilterList.Clear());
            }
        }

        /// <summary>
        /// Builds the result row for one output index from checkpoint.json: one card for each slot
        /// whose entry is valid, a combined common-area verdict, and the output's display name.
        /// With IsShow, only done slots are used, optionally just the one at cameralayoutindex.
        /// Nothing is added when the file is missing.
        /// </summary>
        public void ShowDetectGridResult(int outputindex, bool IsShow = false, int cameralayoutindex = -1)
        {
            var contentArea = contents;
            List<string> camList = null;

            int outPutIndex = outputindex;

            camList = contentArea.CamLayoutInfo.CamLayoutList.Select(obj => obj.CameraID).ToList();


            if (camList != null)
            {
                string savePath = ProjectManager.GetInstance().GetWorkspace();
                savePath = savePath + "\\" + contentArea.ObjId;
                var json = savePath + "\\checkpoint.json";

                CheckPointResult resObj = null;
                if (System.IO.File.Exists(json))
                {
                    resObj = JsonConvert.DeserializeObject<CheckPointResult>(System.IO.File.ReadAllText(json));
                }

                if (resObj != null)
                {
                    FMPIsNotFoundCommon = resObj.not_found_common;
                    var list = resObj.result;
                    // Keeps the entries whose third file-name token is "<outputindex>.csv".
                    var FilterResult = FMPFilterByFileName(list, outPutIndex.ToString());

                    AutoAdjustPageContentModel contentModel = new AutoAdjustPageContentModel();
                    var commonValid = 0;
                    for (var i = 0; i < camList.Count; i++)
                    {

                        int cameraNum = i + 1;

                        // IsShow with -1 skips undone slots; IsShow with an index also skips every
                        // other slot. Without IsShow every slot is used.
                        if (IsShow && cameralayoutindex == -1)
                        {
                            if (!contentArea.CamLayoutInfo.CamLayoutList[i].IsDetectGridDone)
                            {
                                continue;
                            }
                        }
                        else if (IsShow && cameralayoutindex != -1)
                        {
                            if (!contentArea.CamLayoutInfo.CamLayoutList[i].IsDetectGridDone || i != cameralayoutindex)
                            {
                                continue;
                            }
                        }
                        contentArea.PjLayoutInfo.PjLayoutList[outPutIndex].PjDeviceResultList.Clear();
                        // Picks the entry named <prefix>_<slot+1>_<output>.csv for this slot.
                        var result = this.GetResultNode(cameraNum, outPutIndex, FilterResult);

                        if (result != null)
                        {
                            CheckPointResult.ResultNode t = result;

                            if (t.is_valid)
                            {


                                CameraInfoArea childItem = new CameraInfoArea();
                                childItem.ContentOutlineObjId = contentArea.ObjId;
                                childItem.AreaTitle = contentArea.ObjName;
                                childItem.CameraID = contentArea.CamLayoutInfo.CamLayoutList[i].CameraID;
                                var obj = contentArea.PjLayoutInfo.PjLayoutList[outPutIndex];
                                // The output's first device ID identifies both the card and the
                                // row, so every output here must have at least one device.
                                childItem.PjObjID = obj.DevicseID[0];
                                contentModel.CameraId = obj.DevicseID[0];

                                // For camera 1 and output 0 the image is
                                // testK\Cam001\white_diff0.bmp under the content folder.
                                childItem.ResultImagePath = savePath + "\\testK\\Cam00" + cameraNum + "\\" + $"white_diff{outPutIndex}.bmp";



                                CameraObject camObj = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(contentArea.CamLayoutInfo.CamLayoutList[i].CameraID);
                                childItem.PlantNames = camObj.ObjName;

                                // Value 1 from any slot wins over 2: slots reporting 2 then 1 give
                                // 1, and 1 then 2 stay 1.
                                if (t.common_valid == 1)
                                {
                                    commonValid = 1;
                                }
                                else if (t.common_valid == 2 && commonValid != 1)
                                {
                                    commonValid = 2;
                                }

                                // The ratio is truncated to a whole percent, so 48.9 becomes 48.
                                childItem.Progress = (int)(t.effective_point_ratio);
                                childItem.CvsFilePath = savePath + "\\" + t.file_name;
                                childItem.CsvValidPoint = ShowCheckPoint(childItem.CvsFilePath);
                                childItem.PjLayoutIndex = outPutIndex;

                                // The checkbox mirrors the slot's filter entry for this output
                                // device, and is unchecked when there is none.
                                var filterItem = contentArea.CamLayoutInfo.CamLayoutList[i].PjObjectFilterList.FirstOrDefault(item => item.PjObjId.Equals(obj.DevicseID[0]));
                                if (filterItem == null)
                                {
                                    childItem.IsActivateChecked = false;
                                }
                                else
                                {
                                    childItem.IsActivateChecked = filterItem.FilterEnable;
                                }

                                contentModel.CameraInfoAreas.Add(childItem);

                                // The device result records the same truncated ratio for the
                                // output.
                                PjDeviceResult pjDeviceResult = new PjDeviceResult();
                                pjDeviceResult._effectivePointRatio = childItem.Progress;
                                contentArea.PjLayoutInfo.PjLayoutList[outPutIndex].PjDeviceResultList.Add(pjDeviceResult);
                            }
                        }
                    }
                    if (commonValid == 1)
                    {
                        contentModel.CommonValid = 1;
                        contentModel.FMPCommonValidMessage = LanguageUtils.GetLanguageText("O_CA_MC_InsufficientDetectResult_CommonArea");
                    }
                    else if (commonValid == 2)
                    {
                        contentModel.CommonValid = 2;
                        contentModel.FMPCommonValidMessage = LanguageUtils.GetLanguageText("O_CA_MC_SufficientDetectResult_CommonArea");
                    }
                    else
                    {
                        contentModel.CommonValid = 0;
                        contentModel.FMPCommonValidMessage = string.Empty;
                    }
                    var pjItem = contentArea.PjLayoutInfo.PjLayoutList[outPutIndex];
                    // Time holds the "FMP name  output name" label from GetFMPObjectNameForResult.
                    contentModel.Time = GetFMPObjectNameForResult(pjItem.DevicseID[0]);
                    CameraInfoOutPutResults.Add(contentModel);

                }
            }
        }

        /// <summary>
        /// Rebuilds the result row for the output whose first device ID is ouputid, using every
        /// slot regardless of done flags, then inserts it at index or appends it when index is -1.
        /// FilterChecked and FilterOption use it to put a refreshed row back at its old position.
        /// </summary>
        public void ShowDetectGridResult(string ouputid, int index = -1)
        {
            var contentArea = contents;
            var pjObjId = ouputid;
            List<string> camList = null;
            // Position of the first output whose first device ID equals ouputid, or -1 when none
            // matches.
            int outPutIndex = contentArea.PjLayoutInfo.PjLayoutList
             .Select((item, i) => new { item, i })
             .FirstOrDefault(x => x.item.DevicseID[0].ToString() == (pjObjId))
             ?.i ?? -1;

            camList = contentArea.CamLayoutInfo.CamLayoutList.Select(obj => obj.CameraID).ToList();

            // An empty ID builds nothing.
            if (!string.IsNullOrEmpty(pjObjId))
            {
                string savePath = ProjectManager.GetInstance().GetWorkspace();
                savePath = savePath + "\\" + contentArea.ObjId;
                var json = savePath + "\\checkpoint.json";

                CheckPointResult resObj = null;
                if (System.IO.File.Exists(json))
                {
                    resObj = JsonConvert.DeserializeObject<CheckPointResult>(System.IO.File.ReadAllText(json));
                }

                if (resObj != null)
                {
                    FMPIsNotFoundCommon = resObj.not_found_common;
                    var list = resObj.result;
                    var FilterResult = this.FMPFilterByFileName(list, outPutIndex.ToString());

                    AutoAdjustPageContentModel contentModel = new AutoAdjustPageContentModel();
                    for (var i = 0; i < camList.Count; i++)
                    {

                        int cameraNum = i + 1;

                        var pjLayoutIndex = outPutIndex;
                        contentArea.PjLayoutInfo.PjLayoutList[pjLayoutIndex].PjDeviceResultList.Clear();
                        var result = GetResultNode(cameraNum, pjLayoutIndex, FilterResult);

                        if (result != null)
                        {
                            CheckPointResult.ResultNode t = result;

                            if (t.is_valid)
                            {


                                CameraInfoArea childItem = new CameraInfoArea();
                                childItem.ContentOutlineObjId = contentArea.ObjId;
                                childItem.AreaTitle = contentArea.ObjName;
                                childItem.CameraID = contentArea.CamLayoutInfo.CamLayoutList[i].CameraID;
                                var obj = contentArea.PjLayoutInfo.PjLayoutList.FirstOrDefault(item => item.ObjId.Equals(contentArea.PjLayoutInfo.PjLayoutList[pjLayoutIndex].ObjId));
                                try
                                {
                                    // A missing output is thrown, caught and logged, and that card
                                    // is skipped.
                                    if (obj == null) throw new InvalidOperationException("ContentAreaFmpAutoAdjustViewModel.cs ShowDetectGridResult obj is null");
                                    childItem.PjObjID = obj.DevicseID[0];
                                    childItem.ResultImagePath = savePath + "\\testK\\Cam00" + cameraNum + "\\" + $"white_diff{pjLayoutIndex}.bmp";
                                    CameraObject camObj = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(contentArea.CamLayoutInfo.CamLayoutList[i].CameraID);
                                    childItem.PlantNames = camObj.ObjName;
                                    contentModel.CameraId = obj.DevicseID[0];

                                    // The row takes the common-area verdict of the last valid slot
                                    // processed.
                                    contentModel.CommonValid = t.common_valid;

                                    if (t.common_valid == 1)
                                    {
                                        contentModel.FMPCommonValidMessage = LanguageUtils.GetLanguageText("O_CA_MC_InsufficientDetectResult_CommonArea");
                                    }
                                    else if (t.common_valid == 2)
                                    {
                                        contentModel.FMPCommonValidMessage = LanguageUtils.GetLanguageText("O_CA_MC_SufficientDetectResult_CommonArea");
                                    }
                                    else
                                    {
                                        contentModel.FMPCommonValidMessage = string.Empty;
                                    }

                                    childItem.Progress = (int)(t.effective_point_ratio);
                                    childItem.CvsFilePath = savePath + "\\" + t.file_name;
                                    childItem.CsvValidPoint = ShowCheckPoint(childItem.CvsFilePath);
                                    childItem.PjLayoutIndex = pjLayoutIndex;

                                    // Unchecked when the slot has no filter entry for this output
                                    // device.
                                    childItem.IsActivateChecked = contentArea.CamLayoutInfo.CamLayoutList[i].PjObjectFilterList.FirstOrDefault(item => item.PjObjId.Equals(obj.DevicseID[0]))?.FilterEnable ?? false;

                                    contentModel.CameraInfoAreas.Add(childItem);

                                    PjDeviceResult pjDeviceResult = new PjDeviceResult();
                                    pjDeviceResult._effectivePointRatio = childItem.Progress;
                                    contentArea.PjLayoutInfo.PjLayoutList[pjLayoutIndex].PjDeviceResultList.Add(pjDeviceResult);
                                }
                                catch (InvalidOperationException e)
                                {
                                    LogUtils.Error(e, null);
                                }
                            }
                        }
                    }
                    var pjItem = contentArea.PjLayoutInfo.PjLayoutList[outPutIndex];
                    contentModel.Time = GetFMPObjectNameForResult(pjItem.DevicseID[0]);
                    // index -1 appends; any other value inserts at that position.
                    if (index == -1)
                    {
                        CameraInfoOutPutResults.Add(contentModel);
                    }
                    else
                    {
                        CameraInfoOutPutResults.Insert(index, contentModel);
                    }
                }
            }
        }

        /// <summary>
        /// Returns "&lt;FMP name&gt;  &lt;output name&gt;" (two spaces) for an output whose parent
        /// is an FmpObject, or an empty string when the output is missing; a non-FMP parent is
        /// logged and also gives an empty string.
        /// </summary>
        private string GetFMPObjectNameForResult(string outputId)
        {
            string result = "";
            var output = IIAController.Controller.MasterDataManager.Default.GetObject(outputId);
            if (output != null)
            {
                var fmp = IIAController.Controller.MasterDataManager.Default.GetObject(output.ParentId) as FmpObject;
                try
                {
                    if (fmp == null) throw new InvalidOperationException("ContentAreaFmpAutoAdjustViewModel.cs GetFMPObjectNameForResult fmpObject is null");
                    result = fmp.ObjName + "  " + output.ObjName;
                }
                catch (InvalidOperationException e)
                {
                    LogUtils.Error(e, null);
                }
            }
            return result;
        }

        /// <summary>
        /// Keeps the checkpoint entries whose third underscore-separated token equals the output
        /// number plus ".csv", so "grid_1_0.csv" matches output "0". Entries without a file name
        /// are dropped.
        /// </summary>
        public List<CheckPointResult.ResultNode> FMPFilterByFileName(List<CheckPointResult.ResultNode> result, string outputNum)
        {
            outputNum += ".csv";
            return result.Where(r =>
            {
                var result = false;
                if (string.IsNullOrEmpty(r.file_name))
                {
                    return result;
                }

                var list = r.file_name.Split('_');

                if (list.Length >= 2)
                {
                    result = list[2].Equals(outputNum);
                }

                return result;
            }).ToList();
        }

        private string GetBaseObjectNameForResult(string outputId)
        {
            return IIAController.Controller.MasterDataManager.Default.GetObject(outputId).ObjName;
        }

        /// <summary>
        /// Reads a checkpoint CSV into points: for each trimmed line split on commas, rows whose
        /// validity column holds the valid marker and whose X and Y columns both parse as doubles
        /// become a point. A missing file gives an empty collection, and any exception returns the
        /// points gathered so far.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<System.Windows.Point> ShowCheckPoint(string path)
        {
            System.Collections.ObjectModel.ObservableCollection<System.Windows.Point> points = new System.Collections.ObjectModel.ObservableCollection<System.Windows.Point>();
            try
            {
                if (System.IO.File.Exists(path))
                {
                    var ProjectList = System.IO.File.ReadAllLines(path).GetTrimValue();

                    foreach (var projectInfo in ProjectList)
                    {
                        string[] strPoint = projectInfo.Split(",");

                        if (strPoint[CommonConst.READ_CSV_VALID_POINT_COLUMN].Equals(CommonConst.READ_CSV_IS_VALID_POINT))
                        {
                            bool pointX;
                            double eleX;
                            pointX = double.TryParse(strPoint[CommonConst.READ_CSV_VALID_POINT_X], out eleX);

                            bool pointY;
                            double eleY;
                            pointY = double.TryParse(strPoint[CommonConst.READ_CSV_VALID_POINT_Y], out eleY);
                            if (pointX && pointY)
                            {
                                points.Add(new System.Windows.Point(eleX, eleY));
                            }
                        }
                    }
                }
                return points;
            }
            catch
            {
                return points;
            }
        }

        /// <summary>
        /// Keeps the entries whose second underscore-separated token equals cameraNum exactly, so
        /// "grid_2_0.csv" matches "2". Entries without a file name are dropped.
        /// </summary>
        public List<CheckPointResult.ResultNode> FilterByFileName(List<CheckPointResult.ResultNode> result, string cameraNum)
        {
            return result.Where(r =>
            {
                var result = false;
                if (string.IsNullOrEmpty(r.file_name))
                {
                    return result;
                }

                var list = r.file_name.Split('_');

                if (list.Length >= 2)
                {
                    return list[1].Equals(cameraNum);
                }

                return result;
            }).ToList();
        }

        /// <summary>
        /// Finds the entry for one camera and output, parsing names of the form in the inline
        /// comment, so "grid_1_0.csv" gives camera 1 and output 0. Names that do not split into
        /// exactly three parts ending in ".csv" never match.
        /// </summary>
        public CheckPointResult.ResultNode GetResultNode(int cameraNum, int pjNum, List<CheckPointResult.ResultNode> FilterResult)
        {
            return FilterResult.FirstOrDefault(r =>
            {
                //filenam_<Camera#>_<Output#>.csv
                string[] name = r.file_name.Split('_');

                if (name.Length == 3 && name[2].EndsWith(".csv"))
                {
                    // int.Parse throws FormatException on a non-numeric token, and that escapes
                    // FirstOrDefault to the caller.
                    var csvCameraNumStr = int.Parse(name[1]);

                    var csvPjNumStr = int.Parse(name[2].Replace(".csv", ""));

                    return csvCameraNumStr == cameraNum && csvPjNumStr == pjNum;
                }
                return false;
            });
        }

        /// <summary>
        /// Rebuilds the result rows from the saved state on load: enables re-detection for slots
        /// that already have filter entries, shows the results only when every slot is done, and
        /// builds the rows when at least one slot is done.
        /// </summary>
        private void LoadDetectGridResult()
        {
            this.CameraInfoOutPutResults.Clear();

            if (contents != null)
            {
                for (int i = 0; i < contents.CamLayoutInfo.CamLayoutList.Count; i++)
                {
                    // Uses the slot index directly on CameraSettingList, so both lists must have
                    // the same length.
                    if (this.contents.CamLayoutInfo.CamLayoutList[i].PjObjectFilterList.Count != 0 && this.CameraSettingList.Count > 0)
                    {
                        this.CameraSettingList[i].CanDetection = true;
                    }
                }

                if (contents.CamLayoutInfo.CamLayoutList.Any(obj => !obj.IsDetectGridDone))
                {
                    ShowDetectResult = false;
                }
                else
                {
                    ShowDetectResult = true;
                }

                if (this.IsAnyDetectGridDone())
                {
                    for (int i = 0; i < contents.PjLayoutInfo.PjLayoutList.Count; i++)
                    {
                        ShowDetectGridResult(i, true, -1);
                    }
                }
            }
        }

        /// <summary>
        /// Discards all detection state: result rows, filter lists, done flags and the re-detection
        /// buttons are cleared, then the rows are reset to "---" and the status is recomputed.
        /// </summary>
        private void ClearDetectGrid()
        {
            this.CameraInfoOutPutResults.Clear();
            contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.PjObjectFilterList.Clear());

            contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.IsDetectGridDone = false);

            if (this.CameraSettingList.Count > 0)
            {
                this.CameraSettingList.ToList().ForEach(item => item.CanDetection = false);
            }

            ShowDetectResult = false;

            this.ClearCameraLayoutState();
            this.updateMsg();
        }

        /// <summary>
        /// For each output whose first device is an FmpOutput, false sets the White pattern,
        /// geometry value index 1 and blend mode 0, and true sets the Black pattern, value index 2
        /// and blend mode 1. Other device types are skipped, and every output must have a first
        /// device.
        /// </summary>
        private void SetAllFmpOutputGeoEnable(bool blnState)
        {
            for (int i = 0; i < this.contents.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                string OutPutObjeId = this.contents.PjLayoutInfo.PjLayoutList[i].DevicseID[0];

                BaseObject baseObjectOut = IIAController.Controller.MasterDataManager.Default.GetObject(OutPutObjeId);

                if (baseObjectOut is FmpOutput)
                {

                    FmpController fmpController = this.GetFmpControllerByOutput(OutPutObjeId);
                    int FmpOutputIndex = this.GetFmpOutputIndex(OutPutObjeId);


                    if (blnState == false)
                    {
                        fmpController.SetTestPattern("White", FmpOutputIndex, false);
                    }
                    else
                    {
                        fmpController.SetTestPattern("Black", FmpOutputIndex, false);
                    }

                    IIAPjCmdValueSet cmdValSet = new IIAPjCmdValueSet();
                    cmdValSet.valueIdx = blnState == true ? 2 : 1;

                    fmpController.SetGeometoryMode(FmpOutputIndex, cmdValSet);
                    fmpController.SetBlendMode(FmpOutputIndex, blnState == true ? 1 : 0);

                }

            }

        }

        #endregion

        #region page

        /// <summary>
        /// Leaving the page does nothing.
        /// </summary>
        public void OnNavigatedFrom()
        {
        }

        /// <summary>
        /// Every navigation to the page reloads it for the current ObjectId.
        /// </summary>
        public void OnNavigatedTo()
        {
            UpdateShowData(this.ObjectId);
        }

        /// <summary>
        /// After a language change, rewrites the localized status and grid text, redraws the data
        /// grid and re-localizes the common-area messages of the result rows. RefreshDataGrid must
        /// be assigned first.
        /// </summary>
        public override void NeedUpdateLangText()
        {
            base.NeedUpdateLangText();
            //物件属性更新也要更新
            this.updateMsg();
            this.RefreshDataGrid();
            UpdateFMPCommonValidMessage();
        }

        /// <summary>
        /// Rows with an empty message keep it empty; rows with CommonValid 1 or 2 get the text
        /// again in the new language.
        /// </summary>
        private void UpdateFMPCommonValidMessage()
        {
            foreach(var model in this.CameraInfoOutPutResults)
            {
                if (model.FMPCommonValidMessage != string.Empty)
                {
                    if (model.CommonValid == 1)
                    {
                        model.FMPCommonValidMessage = LanguageUtils.GetLanguageText("O_CA_MC_InsufficientDetectResult_CommonArea");
                    }
                    else if (model.CommonValid == 2)
                    {
                        model.FMPCommonValidMessage = LanguageUtils.GetLanguageText("O_CA_MC_SufficientDetectResult_CommonArea");
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Callbacks assigned from outside; UpdateColorModel and RefreshDataGrid are invoked
        /// without null checks in RefreshColorModel and NeedUpdateLangText.
        /// </summary>
        public Action<int> UpdateLayoutType;
        public Action<bool> UpdateHorVerMode;
        public Action RefreshDataGrid;
        public Action<int> UpdateColorModel;
        /// <summary>
        /// While true, OnPropertyChanged ignores changes and RefreshAutoPlacementBtnEnable keeps
        /// the detection results. UpdateShowData and Loaded set it around their programmatic
        /// updates.
        /// </summary>
        public bool blnInit = false;

        #region FmpAutoAdjust
        /// <summary>
        /// Shared controller for detection, check-point evaluation, cancellation and clearing
        /// cached geometry for this page.
        /// </summary>
        private SimAutoGeoEdgeblendingController _autoGeoBlendController = new SimAutoGeoEdgeblendingController();
        /// <summary>
        /// Created anew before each detection run from RefreshLoadImageCallback and passed to the
        /// controller.
        /// </summary>
        public OnRefreshLoadImageCallbackSim refreshLoadImageCallback;

        #endregion FmpAutoAdjust
    }
}
