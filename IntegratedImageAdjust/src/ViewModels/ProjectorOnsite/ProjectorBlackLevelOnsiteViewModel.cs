using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

using LorviZa.Common;
using LorviZa.Common.CommonEnum;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Projector;
using LorviZa.Views.Pages.Projector;
using LorviZa.Views.Windows;

using IIAController.Controller;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;


namespace LorviZa.ViewModels.ProjectorOnsite
{
    public partial class ProjectorBlackLevelOnsiteViewModel : BasePageViewModel
    {
        public ProjectorEdgeBlendingOnsite _edgeBlendingPage;
        public ProjectorEdgeBlendingOnsiteViewModel _edgeBlendingPageVM;
        public PjEdgeBlendingAdjustData _ebAdjustData;
        public ProjectorEdgeBlendingPanelOnsite _edgeBlendingPanel;
        public ProjectorController pjController;

        private int _preLeftBorderBlack;
        private int _preLeftKeystoneArea;
        private int _preUpperBorderBlack;
        private int _preUpperKeystoneArea;
        private int _preRightBorderBlack;
        private int _preRightKeystoneArea;
        private int _preLowerBorderBlack;
        private int _preLowerKeystoneArea;

        private int _preLeftAdjustmentBorderBlack;
        private int _preUpperAdjustmentBorderBlack;
        private int _preRightAdjustmentBorderBlack;
        private int _preLowerAdjustmentBorderBlack;

        private int _oldLeftBorderBlack;
        private int _oldLeftKeystoneArea;
        private int _oldUpperBorderBlack;
        private int _oldUpperKeystoneArea;
        private int _oldRightBorderBlack;
        private int _oldRightKeystoneArea;
        private int _oldLowerBorderBlack;
        private int _oldLowerKeystoneArea;

        private int _oldLeftAdjustmentWidth;
        private int _oldUpperAdjustmentWidth;
        private int _oldRightAdjustmentWidth;
        private int _oldLowerAdjustmentWidth;
        public bool _isRgbChanging = false;

        private bool isBlackBorderAreaReset = false;
        private uint SEND_CODE;
        private uint reset_blackBorderArea_code;
        public bool isUndoOldGeometryCheckedValue = false;
        private bool isResetData = false;

        private bool isResetColorData = false;

        private bool isBorderValueChanging = false;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsBlackBorderColorEnable))]
        private bool _geometryChecked;

        [ObservableProperty]
        private bool _markersChecked;

        [ObservableProperty]
        private bool _patternChecked;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsBlackBorderColorEnable))]
        private bool _isShowGeometry;

        [ObservableProperty]
        private bool _isShowMarker;

        [ObservableProperty]
        private bool _isEnableMarker;

        [ObservableProperty]
        private int _edgeBlendingIdx;

        [ObservableProperty]
        private bool _isFreeShapeMode;

        [ObservableProperty]
        private bool _isSupportPC123;

        [ObservableProperty]
        private int _modeSelectIndex;

#if false // duplicate piece: the copy built is in ProjectorBlackLevelOnsiteViewModel.RgbValues.cs
        [ObservableProperty]
        private int _nonOverlappedRValue;

        [ObservableProperty]
        private int _nonOverlappedGValue;

        [ObservableProperty]
        private int _nonOverlappedBValue;

        [ObservableProperty]
        private int _backBorderRValue;

        [ObservableProperty]
        private int _backBorderGValue;

        [ObservableProperty]
        private int _backBorderBValue;

        [ObservableProperty]
        private int _backBorderRValueLeft;

        [ObservableProperty]
        private int _backBorderGValueLeft;

        [ObservableProperty]
        private int _backBorderBValueLeft;

        [ObservableProperty]
        private int _backBorderRValueUpper;

        [ObservableProperty]
        private int _backBorderGValueUpper;

        [ObservableProperty]
        private int _backBorderBValueUpper;

        [ObservableProperty]
        private int _backBorderRValueRight;

        [ObservableProperty]
        private int _backBorderGValueRight;

        [ObservableProperty]
        private int _backBorderBValueRight;

        [ObservableProperty]
        private int _backBorderRValueLower;

        [ObservableProperty]
        private int _backBorderGValueLower;

        [ObservableProperty]
        private int _backBorderBValueLower;

        [ObservableProperty]
        private int _leftBlackBorderValue;

        [ObservableProperty]
        private int _leftKeystoneAreaValue;

        [ObservableProperty]
        private int _upperBlackBorderValue;

        [ObservableProperty]
        private int _upperKeystoneAreaValue;

        [ObservableProperty]
        private int _rightBlackBorderValue;

        [ObservableProperty]
        private int _rightKeystoneAreaValue;

        [ObservableProperty]
        private int _lowerBlackBorderValue;

        [ObservableProperty]
        private int _lowerKeystoneAreaValue;

        [ObservableProperty]
        private bool _isNonOverlappedRgbLinked;

        [ObservableProperty]
        private bool _isBorderBlackRgbLinked;

        [ObservableProperty]
        private bool _isBorderBlackLeftRgbLinked;

        [ObservableProperty]
        private bool _isBorderBlackUpperRgbLinked;

        [ObservableProperty]
        private bool _isBorderBlackRightRgbLinked;

        [ObservableProperty]
        private bool _isBorderBlackLowerRgbLinked;
#endif

        [ObservableProperty]
        private bool _isShowLeftArea;

        [ObservableProperty]
        private bool _isShowUpperArea;

        [ObservableProperty]
        private bool _isShowRightArea;

        [ObservableProperty]
        private bool _isShowLowerArea;

        [ObservableProperty]
        private bool _isBlackLevelEnable;

        [ObservableProperty]
        public Visibility _isShowBlackBorderLevel = Visibility.Collapsed;

        [ObservableProperty]
        private bool _isShowAdjustmentPoint;

        [ObservableProperty]
        private bool _isShowEdgeBlendingMode;

        [ObservableProperty]
        private EdgeBlendingBLAdjustmentPointsType _leftAdjustmentPointSelectValue;

        [ObservableProperty]
        private EdgeBlendingBLAdjustmentPointsType _upperAdjustmentPointSelectValue;

        [ObservableProperty]
        private EdgeBlendingBLAdjustmentPointsType _rightAdjustmentPointSelectValue;

        [ObservableProperty]
        private EdgeBlendingBLAdjustmentPointsType _lowerAdjustmentPointSelectValue;

        [ObservableProperty]
        private int _leftAdjustmentWidth;

        [ObservableProperty]
        private int _upperAdjustmentWidth;

        [ObservableProperty]
        private int _rightAdjustmentWidth;

        [ObservableProperty]
        private int _lowerAdjustmentWidth;

        [ObservableProperty]
        private bool _leftFreeShapChecked;

        [ObservableProperty]
        private bool _upperFreeShapChecked;

        [ObservableProperty]
        private bool _rightFreeShapChecked;

        [ObservableProperty]
        private bool _lowerFreeShapChecked;

        private IIABlackLevelData iiABlackLevelData = new IIABlackLevelData();
        private ProjectorObject pjObject = new ProjectorObject();
        private PjEdgeBlendingAdjustData edgeBlendBLDataHistory = new PjEdgeBlendingAdjustData();
        private PjEdgeBlendingAdjustData oldEbAdjustData = new PjEdgeBlendingAdjustData();
        private PjEdgeBlendingAdjustData oldHistoryEbAdjustData = new PjEdgeBlendingAdjustData();
        private PjEdgeBlendingAdjustData newEbAdjustData = new PjEdgeBlendingAdjustData();
        private PjEdgeBlendingAdjustData newHistoryEbAdjustData = new PjEdgeBlendingAdjustData();
        public ObservableCollection<KeyValuePair<int, string>> ModeItemSource { get; set; } = new ObservableCollection<KeyValuePair<int, string>>()
        {
            new KeyValuePair<int,string>(0, LanguageUtils.GetLanguageText("O_PJ_Black_Mode_SoftEdge")),
            new KeyValuePair<int,string>(1, LanguageUtils.GetLanguageText("O_PJ_Black_Mode_BlackLevelOnly")),
        };

        private bool lockedChanging = true;

        public ProjectorBlackLevelOnsiteViewModel(ProjectorEdgeBlendingOnsite projectorEdgeBlendingOnsite)
        {
            _edgeBlendingPanel = IntegratedImageAdjust.App.GetService<ProjectorEdgeBlendingPanelOnsite>();
            if (_edgeBlendingPanel != null)
            {
                // The panel reports border black edits, adjustment-point edits, undo snapshots and
                // send modes back through these delegates. If the panel service is missing, none
                // are wired and edits made on the panel never reach this page.
                _edgeBlendingPanel.UpdateEdgeBlendingBLValue = new Action<EdgeBlendingFrameType, IIAPoint>(SetBorderBlackValue);
                _edgeBlendingPanel.UpdateEdgeBlendingBLAdjustmentPointValue = new Action<EdgeBlendingFrameType, IIAPoint>(SetBorderBlackAdjustmentPointValue);
                _edgeBlendingPanel.GetMidUndoOldData = new Action<PjEdgeBlendingAdjustData, PjEdgeBlendingAdjustData>(GetUndoOldData);
                _edgeBlendingPanel.SetMidUndoOldData = new Action<bool>(SetUndoHistoryData);
                _edgeBlendingPanel.SendMode = new Action<uint>(SendDataMode);
            }
            else
            {
                // A missing panel is thrown and caught at once so it is logged with location info,
                // but construction still goes on. Loaded later repeats the check and returns
                // early.
                try
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("_edgeBlendingPanel is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }
            // Looked up by ObjectId from the base view model; a null result skips the
            // adjustment-point and marker setup below, which leaves AdjustmentPointsItemSource
            // null.
            pjController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, ObjectId) as ProjectorController;
            _edgeBlendingPage = projectorEdgeBlendingOnsite;

            // Any missing link in the page to view model chain leaves _ebAdjustData null; the
            // failure is only logged here, and Loaded refuses to run in that state.
            try
            {
                DebugInfo.GetLocation();
                if (_edgeBlendingPage != null)
                {
                    _edgeBlendingPageVM = _edgeBlendingPage._viewModel;
                    if (_edgeBlendingPageVM != null)
                    {
                        // Works on a clone so edits on this page do not change the parent page's
                        // adjustment data until they are applied elsewhere.
                        _ebAdjustData = _edgeBlendingPageVM._ebAdjustData.Clone();
                    }
                    else
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("_edgeBlendingPageVM is null"));
                    }
                }
                else
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("_edgeBlendingPage is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
            if (null != pjController)
            {
                // The free-shape upper adjustment-point command list is used as a capability
                // probe: exactly 6 entries means the projector also accepts 33 points, so the menu
                // gets the 33 entry; any other count falls back to the five choices 2 to 17.
                if (pjController.EdgeBlendingController.GetProjectorBLAdjustBlackBorderAreaFreeShapeUpperAdjustmentPointsListCmd().Count == 6)
                {
                    AdjustmentPointsItemSource = new Dictionary<EdgeBlendingBLAdjustmentPointsType, string>
                    {
                        { EdgeBlendingBLAdjustmentPointsType.AdjustmentPoints_2, "2" },
                        { EdgeBlendingBLAdjustmentPointsType.AdjustmentPoints_3, "3" },
                        { EdgeBlendingBLAdjustmentPointsType.AdjustmentPoints_5, "5" },
                        { EdgeBlendingBLAdjustmentPointsType.AdjustmentPoints_9, "9" },
                        { EdgeBlendingBLAdjustmentPointsType.AdjustmentPoints_17, "17" },
                        { EdgeBlendingBLAdjustmentPointsType.AdjustmentPoints_33, "33" }
                    };
                }
                else
                {
                    AdjustmentPointsItemSource = new Dictionary<EdgeBlendingBLAdjustmentPointsType, string>
                    {
                        { EdgeBlendingBLAdjustmentPointsType.AdjustmentPoints_2, "2" },
                        { EdgeBlendingBLAdjustmentPointsType.AdjustmentPoints_3, "3" },
                        { EdgeBlendingBLAdjustmentPointsType.AdjustmentPoints_5, "5" },
                        { EdgeBlendingBLAdjustmentPointsType.AdjustmentPoints_9, "9" },
                        { EdgeBlendingBLAdjustmentPointsType.AdjustmentPoints_17, "17" }
                    };
                }
                IIAPjCmdValueSet? blackLevelBlackBorderBlackLevelFreeShape = pjController.GetCustomCommand(
                        VisualProtocolTypes.VisProtocol_MIS
                        , "EDGE BLENDING"
                        , "EDGE BLENDING - BLACK LEVEL ADJUST - BLACK BORDER AREA - FREE SHAPE-BLACKLEVEL FREE SHAPE");
                // The marker toggle is shown only when the projector defines the free-shape black
                // level custom command with a non-empty value name; a null result or an empty name
                // hides it.
                if (null != blackLevelBlackBorderBlackLevelFreeShape && !string.IsNullOrEmpty(blackLevelBlackBorderBlackLevelFreeShape.Value.valueName))
                {
                    IsShowMarker = true;
                }
                else
                {
                    IsShowMarker = false;
                }

                // Runs only when a controller was found, so marker enablement is never evaluated
                // without one.
                CheckBlackLevelMarkerEnable();
            }
        }
        /// <summary>
        /// Border colour controls are disabled only while the geometry option is shown but
        /// unchecked; in every other combination they stay enabled. Both inputs notify this
        /// property when they change.
        /// </summary>
        public bool IsBlackBorderColorEnable
        {
            get
            {
                if (IsShowGeometry == true && GeometryChecked == false)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
        public Dictionary<EdgeBlendingBLAdjustmentPointsType, string> AdjustmentPointsItemSource { get; set; }
        #region Method
        public override void NeedUpdateLangText()
        {
            base.NeedUpdateLangText();
            // The selected index is parked at -1 while the items are rebuilt, because clearing the
            // bound collection would otherwise push a stale or reset selection through the
            // binding. The saved index is restored once the translated texts are back in place.
            int pIdx = ModeSelectIndex;
            ModeSelectIndex = -1;
            ModeItemSource.Clear();
            // Keys 0 and 1 must match the order used in the field initializer so that
            // ModeSelectIndex keeps pointing at the same mode.
            ModeItemSource.Add(new KeyValuePair<int, string>(0, LanguageUtils.GetLanguageText("O_PJ_Black_Mode_SoftEdge")));
            ModeItemSource.Add(new KeyValuePair<int, string>(1, LanguageUtils.GetLanguageText("O_PJ_Black_Mode_BlackLevelOnly")));
            ModeSelectIndex = pIdx;
        }
        #endregion
        #region Event
        [RelayCommand]
        public void Loaded()
        {
            try
            {
                DebugInfo.GetLocation();
                if (_edgeBlendingPageVM == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("_edgeBlendingPageVM is null"));
                }
                if (_ebAdjustData == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("_ebAdjustData is null"));
                }
                if (_edgeBlendingPanel == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("_edgeBlendingPanel is null"));
                }
                if (pjController == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("pjController is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            // Undo history left over from another page must not be replayable here, so it is
            // cleared before the new history is set up.
            UndoUtils.Clear();
            pjObject = (ProjectorObject)MasterDataManager.Default.GetObject(ObjectId);
            // Takes the first entry of the projector's edge blending history as the baseline; this
            // assumes the history list is not empty.
            edgeBlendBLDataHistory = (PjEdgeBlendingAdjustData)pjObject.AdjustInfo.PjEbHistory.PjadjustDataList[0];
            // Set before the panel rebuilds its data so the parent page does not reload and
            // overwrite it at the same time.
            _edgeBlendingPageVM.reloadData = false;
            // MakeIndividualData runs behind a modal progress dialog, so the steps below only run
            // after it has finished.
            ProgressBarWindow.ShowDialog(() =>
            {
                _edgeBlendingPanel.MakeIndividualData();
            });
            _edgeBlendingPanel._viewModel.SetUndoRedoBtnVisiable(Visibility.Visible);
            // Refreshes the undo history only after the individual data exists, so the history
            // reflects the rebuilt state.
            _edgeBlendingPanel._viewModel.OnChangeUndoHistory();
            // Remembers the geometry checkbox state so undo can restore it.
            isUndoOldGeometryCheckedValue = GeometryChecked;
            // IsInit brackets the ControlMode and PC123 assignments, presumably so their change
            // handlers can tell a load apart from a user edit; it must be reset afterwards or
            // later user changes would be ignored.
            IsInit = true;
            EdgeBlendingIdx = _ebAdjustData.EbSetting.ControlMode;
            // More than three blending values in the list is taken to mean the projector supports
            // the extra PC1 to PC3 modes.
            if (pjController.GetEdgeBlendingValueList().Count > 3)
            {
                IsSupportPC123 = true;
            }
            else
            {
                IsSupportPC123 = false;
            }
            IsInit = false;
        }

        [RelayCommand]
        public void Unloaded()
        {
            try
            {
                DebugInfo.GetLocation();
                if (_edgeBlendingPanel == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("_edgeBlendingPanel is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            UndoUtils.Clear();
            _edgeBlendingPanel._viewModel.SetUndoRedoBtnVisiable(Visibility.Collapsed);
        }
        #endregion
    }
}
