using System;
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using log4net;
using Newtonsoft.Json;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Camera;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages;
using LorviZa.Views.Pages.Camera;
using LorviZa.Views.Pages.Contents;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using Wpf.Ui.Common;
using MessageBox = System.Windows.MessageBox;
using LorviZa.SingletonModel;

namespace LorviZa.ViewModels.Contents
{
    public partial class ContentsDeviceAutoAdjustSectionViewModel : ViewModels.Common.BasePageViewModel, Wpf.Ui.Common.Interfaces.INavigationAware
    {
        #region Propreties

#if false // duplicate piece: the copy built is in ContentsDeviceAutoAdjustSectionViewModel.Detection.cs
        [ObservableProperty]
        private int _layoutType;
#endif

        [ObservableProperty]
        private int _status = 1;

        [ObservableProperty]
        private string _statusMsg = string.Empty;

        [ObservableProperty]
        private int _cameraUnits = 1;

        [ObservableProperty]
        private ObservableCollection<CameraLayoutSetting> _cameraSettingList = new ObservableCollection<CameraLayoutSetting>();

        [ObservableProperty]
        private ObservableCollection<CameraInfoItem> _cameraList = new ObservableCollection<CameraInfoItem>();

        [ObservableProperty]
        private ObservableCollection<PjLayout> _detectionList = new ObservableCollection<PjLayout>();

#if false // duplicate piece: the copy built is in ContentsDeviceAutoAdjustSectionViewModel.AdjustRules.cs
        /// <summary>
        /// 内容区域 答应报错时提示信息
        /// </summary>
        [ObservableProperty]
        private SymbolRegular _hintMsgIcon = SymbolRegular.Error20;
#endif

        /// <summary>
        /// 内容区域 答应报错时每个error字符颜色不一样
        /// </summary>
        [ObservableProperty]
        private Brush _iconColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00b7f1"));

#if false // duplicate piece: the copy built is in ContentsDeviceAutoAdjustSectionViewModel.Detection.cs, ContentsDeviceAutoAdjustSectionViewModel.AdjustRules.cs
        /// <summary>
        /// 是否正常
        /// </summary>
        [ObservableProperty]
        private bool _adjustStatus;

        /// <summary>
        /// 检测合格率
        /// </summary>
        [ObservableProperty]
        private double _detectionRate;
#endif

        /// <summary>
        /// 控制水平/垂直的布局状态
        /// </summary>
        [ObservableProperty]
        private bool _isHorizontalMode = true;



        public Action<int> UpdateLayoutType;

        public Action<bool> UpdateHorVerMode;

        public Action<int> UpdateColorModel;

        public Action RefreshDataGrid;
        public bool blnInit = false;

        public LorviZa.Service.OnRefreshLoadImageCallback refreshLoadImageCallback;

        [ObservableProperty]
        private bool _isVerticalAlignmentMode;

#if false // duplicate piece: the copy built is in ContentsDeviceAutoAdjustSectionViewModel.AdjustRules.cs
        [ObservableProperty]
        private int _tabSelectIndex;
#endif

        [ObservableProperty]
        private ComDeviceItem _comDeviceSelectItem;

        [ObservableProperty]
        private ObservableCollection<ComDeviceItem> _comDeviceList = new ObservableCollection<ComDeviceItem>();

        public int SelectIndex = 0;

        [ObservableProperty]
        private bool _isAutomaticChecked = true;

        [ObservableProperty]
        private bool _isManualChecked;

        [ObservableProperty]
        private bool _isLastChecked;

        [ObservableProperty]
        private bool _isManualEnabled;

        [ObservableProperty]
        private bool _isLastEnabled;

        [ObservableProperty]
        private ObservableCollection<AutoAdjustDetectionItem> _autoAdjustDetectionList = new ObservableCollection<AutoAdjustDetectionItem>();

        [ObservableProperty]
        private ObservableCollection<AutoAdjustPageContentModel> _cameraInfoOutPutResults = new ObservableCollection<AutoAdjustPageContentModel>();


        [ObservableProperty]
        private bool _isColorModeChecked = true;

        [ObservableProperty]
        private bool _isMonochromeChecked;

        [ObservableProperty]
        private bool _isGraycodeChecked;

        [ObservableProperty]
        private bool _showDetectResult;

        [ObservableProperty]
        private bool _r360ModeEnabled = true;

        [ObservableProperty]
        private bool _verModeEnabled = true;

        [ObservableProperty]
        private bool _horModeEnabled = true;

        [ObservableProperty]
        private bool _detectionBtnEnable;
        [ObservableProperty]
        private bool _exposureBtnEnable;

        public System.Windows.Visibility IsGraycodeVisible { get; set; }

        private bool isRefreshCombox = false;

        public bool IsLoad;

        private bool IsLinked = true;
        #endregion

        #region Fileds


        /// <summary>
        /// 内容区域对象Model
        /// 注意，该变量为本地缓存，真实数据为MasterData中
        /// </summary>
        private ContentsOutlineObject contents;

        /// <summary>
        /// 曝光帮助对象
        /// </summary>
        private ExposureHelp _autoExposure = new ExposureHelp();

        /// <summary>
        /// AutoAdjust帮助对象
        /// </summary>
        private AutoAdjustHelp _autoAdjust = new AutoAdjustHelp();

        /// <summary>
        /// 图像叠加AutoAdjust帮助对象
        /// </summary>
        private AutoGeoEdgeblendingController _autoGeoBlendController = new AutoGeoEdgeblendingController();

        /// <summary>
        /// 相机最小值
        /// </summary>
        [ObservableProperty]
        private int _cameraUnitsMin = 1;

        /// <summary>
        /// 相机最大值
        /// </summary>
        [ObservableProperty]
        private int _cameraUnitsMax = 6;

        /// <summary>
        /// 图像叠加区域graph显示
        /// </summary>
        private CameraSettingsGraph graphPanel;

        /// <summary>
        /// fmp界面
        /// </summary>
        private FMPContentsAdjustPanel FMPRootPanel = new FMPContentsAdjustPanel();

        private ObservableCollection<ExposureInfoArea> FMPCameraInfoAreaList = new ObservableCollection<ExposureInfoArea>();

        /// <summary>
        /// projector界面
        /// </summary>
        private ProjectorContentsAdjustPanel ProjectorrootPanel = new ProjectorContentsAdjustPanel();
        #endregion

        #region Constructor
        /// <summary>
        /// The constructor assigns contents only when the master data object for ObjectId is a
        /// ContentsOutlineObject. Otherwise it stays null, and the members below that read contents
        /// depend on it being set.
        /// </summary>
        public ContentsDeviceAutoAdjustSectionViewModel()
        {
            if (contents == null)
            {
                var contentsobj = IIAController.Controller.MasterDataManager.Default.GetObject(this.ObjectId);
                if (contentsobj is ContentsOutlineObject)
                    contents = (ContentsOutlineObject)contentsobj;
            }
            if (GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.GrayCodeExecuteMode > 0)
            {
                IsGraycodeVisible = Visibility.Visible;
            }
            else
            {
                IsGraycodeVisible = Visibility.Collapsed;
            }

            // WeakReferenceMessenger throws if the same recipient registers twice for one message
            // type and token. Unregistering first makes this registration repeatable.
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateContentAreaHintMsg);
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateContentAreaHintMsg, (o, m) =>
            {
                updateMsg();
            });
        }
        #endregion

        #region MsgFunc

        /// <summary>
        /// 清除Camera的检测结果，解除Camera与内容区域的连接，并发送通知
        /// </summary>
        /// <param name="obj"></param>
        public void LinkedToDeviceByMsg(object obj)
        {
            // After the loop, cameraId holds the ID from the last layout entry, even if that ID is
            // empty. Detection results are cleared for every entry that has a camera.
            var cameraId = "";
            for (int i = 0; i < contents.CamLayoutInfo.CamLayoutList.Count(); i++)
            {
                cameraId = contents.CamLayoutInfo.CamLayoutList[i].CameraID;
                if (!string.IsNullOrEmpty(cameraId))
                {
                    ClearDetectGridResult(cameraId);
                }
            }

            // This keeps only the first camera layout entry and then empties its camera ID. The
            // list must hold at least one entry, because index 0 is written next.
            if (contents.CamLayoutInfo.CamLayoutList.Count() > 1)
            {
                contents.CamLayoutInfo.CamLayoutList.RemoveRange(1, contents.CamLayoutInfo.CamLayoutList.Count() - 1);
            }
            contents.CamLayoutInfo.CamLayoutList[0].CameraID = "";

            // 通知LinkedToDeviceExp2的ViewModel内部变量
            var camera = new CameraLinkToContenArea();
            // Only the camera ID left over from the loop is reported as unlinked, through a
            // CameraLinkToContenArea message with LinkTo = false.
            if (!string.IsNullOrEmpty("") || !string.IsNullOrEmpty(cameraId))
            {
                camera.ContentAreaId = this.ObjectId;
                if (!string.IsNullOrEmpty(cameraId))
                {
                    camera.LinkTo = false;
                    camera.CameraId = cameraId;
                    WeakReferenceMessenger.Default.Send(camera);
                }


                if (!string.IsNullOrEmpty(""))
                {
                    camera.LinkTo = true;
                    camera.CameraId = "";
                    WeakReferenceMessenger.Default.Send(camera);
                }


            }
        }
        #endregion

        #region PropertyChanged
        /// <summary>
        /// The reactions below run only while blnInit is false. Loaded sets blnInit to true while
        /// it fills the properties, so loading a page does not clear stored detection or projector
        /// results.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (blnInit == false)
            {
                switch (e.PropertyName)
                {
                    // A layout type change is written back to contents. It then resets every
                    // camera's grid-detection flag and clears each projector's device results,
                    // because those results belong to the old layout. Direction labels are rebuilt
                    // last.
                    case nameof(LayoutType):
                        contents.LayoutType = LayoutType;
                        Layoutlimit(false);
                        RefreshCamLayoutHV();

                        contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => { item.IsDetectGridDone = false; });
                        //清除result 
                        contents.PjLayoutInfo.PjLayoutList.ToList().ForEach(item =>
                        {
                            item.PjDeviceResultList.Clear();
                        });
                        CameraSettingListOrientation();

                        break;

                    // Step order matters here. The camera layout is rebuilt for the new count
                    // before the horizontal/vertical counts are recomputed, and stale detection
                    // and projector results are cleared afterwards.
                    case nameof(CameraUnits):
                        changeCameraLayout();

                        RefreshHorVerMode();
                        RefreshCamLayoutHV();
                        if (blnInit == false)
                        {
                            ClearDetectGrid();
                        }

                        contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => { item.IsDetectGridDone = false; });
                        CameraInfoOutPutResults.Clear();
                        //清除result 
                        contents.PjLayoutInfo.PjLayoutList.ToList().ForEach(item =>
                        {
                            item.PjDeviceResultList.Clear();
                        });
                        updateMsg();
                        ChangeBindingState();
                        break;

                    case nameof(HintMsgIcon):
                        List<string> param = new List<string>();
                        param.Add(this.ObjectId);
                        if (HintMsgIcon == SymbolRegular.Error20)
                        {
                            param.Add(false.ToString());
                        }
                        else
                        {
                            param.Add(true.ToString());
                        }
                        break;

                    case nameof(IsLastChecked):
                        checkStatus();
                        break;
                }
            }
        }

        protected override void OnActivated()
        {
            base.OnActivated();

            // This handler is registered only while the view model is active and is removed in
            // OnDeactivated. Loaded sets IsActive to true, which triggers OnActivated.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ContentsAreaClearDetectGridDone, (o, m) =>
            {
                ClearDetectGrid(m);
            });
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ContentsAreaClearDetectGridDone);
        }
        #endregion

        #region Func



        #region RelayCommand



        /// <summary>
        /// blnInit is held true while the refresh methods set properties, so OnPropertyChanged
        /// skips its clearing logic during load. Layoutlimit runs only after blnInit is back to
        /// false.
        /// </summary>
        [RelayCommand]
        public void Loaded(object obj)
        {
            this.IsActive = true;
            if (contents != null)
                WeakReferenceMessenger.Default.Send(contents.PjLayoutInfo.ContentsId, MessageToken.DeleteBaseContent);
            if (contents != null && !contents.Is3DObject)
            {
                sendDrawDeviceForFreeCommand(contents.PjLayoutInfo.PjLayoutList);
            }
            CommonGlobal.lastPageIndex = 1;
            if (contents == null)
            {
                return;
            }
            blnInit = true;
            RefreshHorVerMode();
            RefreshType();
            InitLayoutInfo();
            blnInit = false;
            Layoutlimit(true);
        }

        /// <summary>
        /// 刷新ColorModel
        /// </summary>
        private void RefreshColorModel()
        {
            // IsColorMode 0 means colour, 1 means monochrome and 2 means graycode. Any other value
            // leaves the checkboxes as they were, but is still passed to UpdateColorModel.
            if (contents.IsColorMode == 0)
            {
                IsColorModeChecked = true;
                IsMonochromeChecked = false;
                IsGraycodeChecked = false;
            }
            else if (contents.IsColorMode == 1)
            {
                IsColorModeChecked = false;
                IsMonochromeChecked = true;
                IsGraycodeChecked = false;
            }
            else if (contents.IsColorMode == 2)
            {
                IsColorModeChecked = false;
                IsMonochromeChecked = false;
                IsGraycodeChecked = true;
            }

            UpdateColorModel(contents.IsColorMode);
        }

        public void SetColorMode(int type)
        {
            contents.IsColorMode = type;
        }

        /// <summary>
        /// Clears every camera's object filters and detection flag and disables detection on all
        /// rows. Unlike the overload that takes an ID, it does not check the content area or reset
        /// the status texts.
        /// </summary>
        private void ClearDetectGrid()
        {
            CameraInfoOutPutResults.Clear();
            contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item =>
            {
                item.PjObjectFilterList.Clear();
            });
            //清除result 
            contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item =>
            {
                item.IsDetectGridDone = false;
            });
            if (CameraSettingList.Count > 0)
            {
                CameraSettingList.ToList().ForEach(item =>
                {
                    item.CanDetection = false;
                });
            }
            ShowDetectResult = false;
        }

        /// <summary>
        /// For example, 3 cameras in horizontal mode give NumH = 3 and NumV = 1. In vertical mode
        /// they give NumH = 1 and NumV = 3.
        /// </summary>
        private void RefreshCamLayoutHV()
        {
            if (IsHorizontalMode)
            {
                contents.CamLayoutInfo.CamLayoutNumH = CameraUnits;
                contents.CamLayoutInfo.CamLayoutNumV = 1;
            }
            else
            {
                contents.CamLayoutInfo.CamLayoutNumH = 1;
                contents.CamLayoutInfo.CamLayoutNumV = CameraUnits;
            }
        }

        /// <summary>
        /// The clear message reaches every content area page, so only the page whose contents ObjId
        /// matches acts on it.
        /// </summary>
        private void ClearDetectGrid(string ContentAreaID)
        {
            if (ContentAreaID.Equals(contents.ObjId))
            {
                CameraInfoOutPutResults.Clear();
                if (CameraSettingList.Count > 0)
                {
                    CameraSettingList.ToList().ForEach(item =>
                    {
                        item.CanDetection = false;
                    });
                }
                ShowDetectResult = false;
                ClearCameraLayoutState();
                updateMsg();
            }
        }

        /// <summary>
        /// 根据IsHorizontalMode变量来设置CameraSetting的方向信息
        /// </summary>
        private void CameraSettingListOrientation()
        {
            // Only the first and last cameras get a direction label. A single camera gets none,
            // and middle cameras stay empty.
            if (CameraSettingList.Count == 0)
                return;

            //先恢复所有的方向为空
            if (CameraSettingList.Count > 0)
            {
                CameraSettingList.ToList().ForEach(item =>
                {
                    item.Orientation = string.Empty;
                });
            }
            // For example, with 3 cameras in horizontal mode the labels are "(Left)", "" and
            // "(Right)", using the localized texts.
            if (CameraSettingList.Count >= 2)
            {
                if (IsHorizontalMode)
                {
                    CameraSettingList[0].Orientation = "(" + LanguageUtils.GetLanguageText("O_CA_Direction_Left") + ")";
                    CameraSettingList[CameraSettingList.Count - 1].Orientation = "(" + LanguageUtils.GetLanguageText("O_CA_Direction_Right") + ")";
                }
                else
                {
                    CameraSettingList[0].Orientation = "(" + LanguageUtils.GetLanguageText("O_CA_Direction_Top") + ")";
                    CameraSettingList[CameraSettingList.Count - 1].Orientation = "(" + LanguageUtils.GetLanguageText("O_CA_Direction_Bottom") + ")";
                }
            }

        }

        /// <summary>
        /// 更新Camera DetectionResults
        /// </summary>
        private void updateCameraExposureReliability()
        {
            // Exposure status rules: no camera object, or exposure not done, shows "---" in white.
            // When exposure is done, an empty result string shows success in green and a non-empty
            // one shows failure in yellow. A row with no matching layout entry is left unchanged.
            var contentArea = this.contents;

            foreach (var settingItem in CameraSettingList)
            {
                var camera = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(settingItem.CameraId);
                if (camera != null)
                {
                    var camLayout = contents.CamLayoutInfo.CamLayoutList.FirstOrDefault(o => o.CameraID == settingItem.CameraId);
                    string cameraAdjustResultStr = string.Empty;
                    if (camLayout != null)
                    {
                        // The stored result is read only when the projector panel holds camera
                        // info. With no entries it stays empty, and the row is shown as a success.
                        if (camLayout.IsExposureGridDone && ProjectorrootPanel.m_ViewModel.AutoAdjustCameraInfo.Count != 0)
                        {
                            cameraAdjustResultStr = camLayout.ExposureResults;
                        }

                        if (!camLayout.IsExposureGridDone)
                        {
                            settingItem.ExposureStatus = "---";
                            settingItem.ExposureTextColor = new SolidColorBrush(System.Windows.Media.Colors.White);
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(cameraAdjustResultStr))
                            {
                                settingItem.ExposureStatus = LanguageUtils.GetLanguageText("O_CA_CLIST_ExposureAdjust_Success");
                                settingItem.ExposureTextColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00D583"));
                            }
                            else
                            {
                                settingItem.ExposureStatus = LanguageUtils.GetLanguageText("O_CA_CLIST_ExposureAdjust_Failure");
                                settingItem.ExposureTextColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFEB33"));
                            }
                        }
                    }
                }
                else
                {
                    settingItem.ExposureStatus = "---";
                    settingItem.ExposureTextColor = new SolidColorBrush(System.Windows.Media.Colors.White);
                }
            }
        }
        /// <summary>
        /// Maps the displayed, localized status text back to its language key. The match uses the
        /// current language's text, so any text that is not recognized yields "---".
        /// </summary>
        private string ExposureType(string ExposureStatus)
        {
            string str = "---";
            if (ExposureStatus.Equals("---"))
            {
                str = "---";
            }
            else if (ExposureStatus.Equals(LanguageUtils.GetLanguageText("O_CA_CLIST_ExposureAdjust_Failure")))
            {
                str = "O_CA_CLIST_ExposureAdjust_Failure";
            }
            else if (ExposureStatus.Equals(LanguageUtils.GetLanguageText("O_CA_CLIST_ExposureAdjust_Success")))
            {
                str = "O_CA_CLIST_ExposureAdjust_Success";
            }
            return str;
        }

        /// <summary>
        /// 清空状态
        /// </summary>
        private void ClearCameraLayoutState()
        {
            // Every row is reset to "---" in white, whether or not its camera still exists in
            // master data.
            foreach (var setting in CameraSettingList)
            {
                var camera = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(setting.CameraId);
                if (camera != null)
                {
                    setting.Detection = "---";
                    setting.ExposureStatus = "---";
                    setting.DetectionTextColor = new SolidColorBrush(System.Windows.Media.Colors.White);
                    setting.ExposureTextColor = new SolidColorBrush(System.Windows.Media.Colors.White);
                }
                else
                {
                    setting.Detection = "---";
                    setting.ExposureStatus = "---";
                    setting.DetectionTextColor = new SolidColorBrush(System.Windows.Media.Colors.White);
                    setting.ExposureTextColor = new SolidColorBrush(System.Windows.Media.Colors.White);
                }
            }
            foreach (var item in AutoAdjustDetectionList)
            {
                var camera = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(item.CameraID);
                if (camera != null)
                {
                    item.Detection = "---";
                    item.ExposureStatus = "---";
                    item.DetectionTextColor = new SolidColorBrush(System.Windows.Media.Colors.White);
                    item.ExposureTextColor = new SolidColorBrush(System.Windows.Media.Colors.White);
                }
                else
                {
                    item.Detection = "---";
                    item.ExposureStatus = "---";
                    item.DetectionTextColor = new SolidColorBrush(System.Windows.Media.Colors.White);
                    item.ExposureTextColor = new SolidColorBrush(System.Windows.Media.Colors.White);
                }

            }
        }



        /// <summary>
        /// Converts each projector layout into a PjLayoutViewModel and broadcasts the list on
        /// RefershPjLayoutFree. The global IsAlignLayoutType is copied into every item.
        /// </summary>
        private void sendDrawDeviceForFreeCommand(List<PjLayout> pjLayouts)
        {
            List<PjLayoutViewModel> layoutList = new List<PjLayoutViewModel>();
            foreach (var pjlayout in pjLayouts)
            {
                var layout = new PjLayoutViewModel();
                layout.PjLayoutID = pjlayout.ObjId;
                layout.PjLayoutName = pjlayout.ObjName;
                layout.PjlayoutDescription = pjlayout.PjlayoutDescription;
                layout.Left = pjlayout.StartX;
                layout.Top = pjlayout.StartY;
                layout.Width = pjlayout.LayoutWidth;
                layout.Height = pjlayout.LayoutHeight;
                layout.RotateAngle = pjlayout.Rotation;
                layout.IsAlignLayoutType = CommonGlobal.IsAlignLayoutType;
                layout.Right = pjlayout.EndX;
                layout.Bottom = pjlayout.EndY;
                layout.CenterPoint = pjlayout.Center;
                layoutList.Add(layout);
            }
            WeakReferenceMessenger.Default.Send(layoutList, MessageToken.RefershPjLayoutFree);
        }

        public void LinkPjLayout(object obj)
        {
        }
        #endregion

        #endregion
    }


}
