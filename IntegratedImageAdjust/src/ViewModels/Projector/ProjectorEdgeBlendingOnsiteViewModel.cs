/*
 * Backs the projector edge blending adjustment screen. Each observable setting (control mode
 * index, side visibility, markers, line width, curve choice, gamma) is mirrored into two
 * PjEdgeBlendingAdjustData objects and reflected on the drawing panel and the black level page.
 * Outside initialization, the whole working data set is then sent to the projector through the
 * controller inside a progress dialog. The expected order is: the constructor resolves the panel
 * and controller; GetInitData loads the baseline history from the project object or the projector
 * and clones it into the working copy; ViewModelLoaded pushes that copy back into the properties.
 * Pushing the properties fires OnPropertyChanged, which drives the rest. blackLevelOnsitePage must
 * be assigned from outside before these calls, or most paths only log an error.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.ViewModels.Common;
using LorviZa.Views;
using LorviZa.Views.Pages.Projector;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using LorviZa.Models;
using LorviZa.Utilities;
using CommonEnum = LorviZa.Common.CommonEnum;
using LorviZa.IntegratedImageAdjust;

namespace LorviZa.ViewModels.Projector
{
    /// <summary>
    /// エッジブレンディング調整画面viewmodel
    /// </summary>
    public partial class ProjectorEdgeBlendingOnsiteViewModel : BasePageViewModel
    {
        private const string O_FMP_Msg1 = "O_FMP_Msg1";
        private const string O_FMP_Msg2 = "O_FMP_Msg2";
        private const string GL_Reset = "GL_Reset";
        private const string GL_Cancel = "GL_Cancel";

        /// <summary>
        /// Not set directly by the screen: OnPropertyChanged sets it true when EdgeBlendingIdx is 1
        /// or 2 and false for every other index, including the free shape indices above 2. It also
        /// switches the black level page on or off.
        /// </summary>
        [ObservableProperty]
        private bool _isEbEnable; // EB有効フラグ

        /// <summary>
        /// Written to EbSetting.ControlMode in both data objects on every change. ViewModelLoaded
        /// loads it back from ControlMode, so the index and ControlMode use the same numbering.
        /// </summary>
        [ObservableProperty]
        private int _edgeBlendingIdx; // Disable, Gamma, Upper Free Shape, Lower Free Shape, Right Free Shape, Left Free Shape

        /// <summary>
        /// Only the value 0 is tested here. When IsEbEnable turns on with ModeIdx 0, all four
        /// frames are re-enabled from the LineFlg bits.
        /// </summary>
        [ObservableProperty]
        private int _modeIdx;   //モード,0：EB,1：Geometry Adjust,2：GeometrySimpLock

        /// <summary>
        /// Each of the four side flags sets or clears one LineFlg bit on the panel and the matching
        /// side's Enable in both data objects. Switching a side on while IsEbEnable is true also
        /// rereads that side's data from the projector.
        /// </summary>
        [ObservableProperty]
        private bool _isShowLeft;

        /// <summary>
        /// Upper side flag; maps to LineFlg bit 0b0010 and EbLocationT.
        /// </summary>
        [ObservableProperty]
        private bool _isShowUpper;

        /// <summary>
        /// Right side flag; maps to LineFlg bit 0b0100 and EbLocationR.
        /// </summary>
        [ObservableProperty]
        private bool _isShowRight;

        /// <summary>
        /// Lower side flag; maps to LineFlg bit 0b1000 and EbLocationB.
        /// </summary>
        [ObservableProperty]
        private bool _isShowLower;

        [ObservableProperty]
        private bool _isInContents;

        /// <summary>
        /// Index into BlendingCurveList: 0 Disable, 1 Gamma, 2 Curve. Changing it redraws the panel
        /// image and toggles the gamma slider and the area page's curve view. Gamma edits are only
        /// stored while it is nonzero.
        /// </summary>
        [ObservableProperty]
        private int _selectValue;

        /// <summary>
        /// True when the controller's edge blending value list has more than three entries. It is
        /// computed both in the constructor and in InitPj.
        /// </summary>
        [ObservableProperty]
        private bool _isSupportPC123;

        /// <summary>
        /// True when EdgeBlendingIdx is above 2. While the panel is on tab 0 it triggers individual
        /// free shape data and a background image.
        /// </summary>
        [ObservableProperty]
        private bool _isFreeShapeMode;

        /// <summary>
        /// When this or _isPassiveFlg is true, OnPropertyChanged raises only the base notification
        /// and skips every side effect, including the projector send.
        /// </summary>
        private bool _outputChanged = false;

        bool _isPassiveFlg = false;
        /// <summary>
        /// Fetched from ProjectManager for ObjectId, either in the constructor's progress dialog or
        /// again by InitPj. Most paths check it for null and log instead of sending.
        /// </summary>
        private ProjectorController pjController = null;

        private RmiaGeoEBBLMaunalTag rmiaGeoEBBLMaunalTag = new RmiaGeoEBBLMaunalTag();
        /// <summary>
        /// スライダー動作自制
        /// </summary>
        public bool isSlider = false;

        /// <summary>
        /// 送信コマンド値種別
        /// </summary>
        private uint SEND_CODE;

        /// <summary>
        /// Set to true by ReloadAroundData just before the page's InitData runs. While it is true,
        /// ViewModelLoaded keeps the current EdgeBlendingIdx and black level enable state instead
        /// of reloading them from the data.
        /// </summary>
        public bool reloadData = false;

        /// <summary>
        /// Resolved from the App service container in the constructor. This is the drawing target
        /// for LineFlg, frame enable states, marker style and the gamma images.
        /// </summary>
        public ProjectorEdgeBlendingPanelOnsite edgeBlendingPanel = null;

        /// <summary>
        /// Assigned from outside. Its _vm supplies the area visibility, adjustment point, marker,
        /// geometry and per-side free shape flags used when enabling frames.
        /// </summary>
        public ProjectorBlackLevelOnsite blackLevelOnsitePage = null;

        /// <summary>
        /// Copied to EbSetting.Marker in both data objects and to the panel's ShowMarkersFlg.
        /// </summary>
        [ObservableProperty]
        private bool _isShowMarkers = true; // Edge Blendingマーカー表示有無
        /// <summary>
        /// Copied to EbSetting.LineWidth in both data objects. Its case sets no SEND_CODE, so the
        /// send that follows uses the code left by the previous property change.
        /// </summary>
        [ObservableProperty]
        private int _lineWidth = 3; // Edge Blending線の太さ
        [ObservableProperty]
        private Visibility _isMarkerShow = Visibility.Collapsed;
        [ObservableProperty]
        private Visibility _isLineWidthShow = Visibility.Collapsed;
        /// <summary>
        /// Visible only while the Gamma option is chosen. Together with Gamma, it is the only
        /// property whose change is never sent to the projector.
        /// </summary>
        [ObservableProperty]
        private Visibility _isGamma = Visibility.Collapsed; // Edge Blending ガンマ表示か
        /// <summary>
        /// Three fixed entries whose ItemIndex matches SelectValue. NeedUpdateLangText replaces
        /// each DisplayValue with localized text, and LoadBlendingCurve finds entries by that same
        /// text, so localization must run first (the constructor does this).
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<EdgeBlendingCurveModel> _blendingCurveList = new ObservableCollection<EdgeBlendingCurveModel>
        {
             new EdgeBlendingCurveModel () { ItemIndex = 0, IsEnable = true,DisplayValue = "Disable"},
             new EdgeBlendingCurveModel () { ItemIndex = 1, IsEnable = true,DisplayValue = "Gamma"},
             new EdgeBlendingCurveModel () { ItemIndex = 2, IsEnable = true,DisplayValue = "Curve"}
        };
        /// <summary>
        /// Rounded to two decimals on change and sent as hundredths. For example, 2.2 is sent as
        /// 220.
        /// </summary>
        [ObservableProperty]
        private double _gamma = 1;
        /// <summary>
        /// Default upper slider bound. ViewModelLoaded replaces it with the projector's value
        /// divided by 100 when a user curve is active.
        /// </summary>
        [ObservableProperty]
        private double _gammaMax = 2.5;
        /// <summary>
        /// Default lower slider bound; it is replaced the same way as GammaMax.
        /// </summary>
        [ObservableProperty]
        private double _gammaMin = 0.3;

        /// <summary>
        /// Baseline copy, stored as entry 0 of the project object's PjEbHistory list. Every setting
        /// change is written here as well as to _ebAdjustData, so the stored entry follows the
        /// edits.
        /// </summary>
        public PjEdgeBlendingAdjustData _ebAdjustDataHistory = new PjEdgeBlendingAdjustData(); // プロジェクター送信用履歴用データ構造
        /// <summary>
        /// Working copy sent to the projector as a whole by SendProjectorRmiaEBBLAllManualInfoCmd.
        /// GetInitData replaces it with a clone of the history.
        /// </summary>
        public PjEdgeBlendingAdjustData _ebAdjustData = new PjEdgeBlendingAdjustData(); // プロジェクター送信用データ構造

        private string _projectorObjId = string.Empty; // プロジェクターオブジェクトのID

        /// <summary>
        /// Chooses which frame GetIIARmiaGeoEBBLMaunalData reads. It starts as ALL and is changed
        /// to a single side when that side is switched on. Nothing here sets it back to ALL.
        /// </summary>
        public CommonEnum.EdgeBlendingFrameType reloadRoundType = CommonEnum.EdgeBlendingFrameType.ALL;

        /// <summary>
        /// The panel is resolved before the controller so later handlers can draw. The four EB
        /// locations are created so side handlers can write Enable before GetInitData runs.
        /// </summary>
        public ProjectorEdgeBlendingOnsiteViewModel()
        {
            edgeBlendingPanel = App.GetService<ProjectorEdgeBlendingPanelOnsite>();
            ProgressBarWindow.ShowDialog(() =>
            {
                //ProgressBarWindowは内部スレッド
                if (pjController == null)
                {
                    // The controller lookup runs inside the progress dialog's worker (see the
                    // existing comment), so the constructor waits on the dialog before continuing.
                    pjController = (ProjectorController)ProjectManager.GetInstance()
                .GetController(ProjectManager.ControllerType.ProjectorController, ObjectId);
                    // Copies the projector's connection status into the edge blending controller
                    // so its commands know whether the projector is reachable.
                    pjController.EdgeBlendingController.PjServiceConnectStatus = pjController.PjStatus.ConnectStatus;

                    // Example: a value list of four entries sets IsSupportPC123 to true; three or
                    // fewer sets it to false.
                    if (pjController.GetEdgeBlendingValueList().Count > 3)
                    {
                        IsSupportPC123 = true;
                    }
                    else
                    {
                        IsSupportPC123 = false;
                    }
                }
            });
            // These are replaced in GetInitData by the cloned history, but they keep the side
            // handlers from hitting null before that.
            _ebAdjustData.EbLocationL = new EdgeBlendingLocation();
            _ebAdjustData.EbLocationT = new EdgeBlendingLocation();
            _ebAdjustData.EbLocationR = new EdgeBlendingLocation();
            _ebAdjustData.EbLocationB = new EdgeBlendingLocation();

            // Must run before any LoadBlendingCurve call, because that method locates list entries
            // by their localized DisplayValue.
            NeedUpdateLangText();
        }

        /// <summary>
        /// リセットデータ取得
        /// </summary>
        /// <param name="isUndo"></param>
        public void GetInitData(bool isUndo = false)
        {
            // If ObjectId does not resolve to a ProjectorObject, the method changes nothing and
            // both data objects keep their previous contents.
            var proObj = IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId) as ProjectorObject;
            if (proObj != null)
            {
                // With an empty history, the baseline is read from the projector for
                // reloadRoundType. It is then stored as the first history entry, so later calls,
                // including undo, reuse it instead of rereading.
                if (proObj.AdjustInfo.PjEbHistory.PjadjustDataList.Count == 0)
                {
                    ProgressBarWindow.ShowDialog(() =>
                    {
                        if (pjController != null)
                        {
                            //履歴情報リセットデータとして設定
                            Utilities.Utilities.GetIIARmiaGeoEBBLMaunalData(_ebAdjustDataHistory, pjController, reloadRoundType);
                        }
                    });
                    // Stores the same instance, not a copy, so later writes to
                    // _ebAdjustDataHistory are seen through the history list.
                    AdjustData adjData = _ebAdjustDataHistory;
                    adjData.AdjustDataType = AdjustDataTypes.EdgeBlendingData;
                    proObj.AdjustInfo.PjEbHistory.CurrentAdjustDataType = AdjustDataTypes.EdgeBlendingData;
                    proObj.AdjustInfo.PjEbHistory.PjadjustDataList.Add(adjData);
                }
                else
                {
                    // Reuses the stored baseline. The cast throws if entry 0 is some other
                    // AdjustData type.
                    _ebAdjustDataHistory = (PjEdgeBlendingAdjustData)proObj.AdjustInfo.PjEbHistory.PjadjustDataList[0];
                }
                // Both flags default to true. If the controller or the black level page is missing
                // they stay true, so no UnLink values are restored below.
                bool isSupportBL = true;
                bool blackBordarFlg = true;
                if (pjController != null && blackLevelOnsitePage != null)
                {
                    // Decides which source describes the black border link state: the projector's
                    // area mode command, or the device model info.
                    isSupportBL = pjController.EdgeBlendingController.IsSupportProjectorEBBL_BLACK_LEVEL_AREA();

                    if (isSupportBL)
                    {
                        // On undo, the page's current GeometryChecked value is used instead of
                        // querying the projector, so the restore follows what the user sees.
                        if (isUndo)
                        {
                            blackBordarFlg = blackLevelOnsitePage._vm.GeometryChecked;
                        }
                        else
                        {
                            // The projector reports the area mode into valueMode. Any nonzero
                            // value counts as the flag being on; 0 turns it off.
                            int valueMode = 0;
                            pjController.EdgeBlendingController.GetProjectorEBBLAreaCmd(ref valueMode);
                            blackBordarFlg = valueMode != 0;
                        }
                    }
                    else
                    {
                        if (pjController.iiaPjDevice != null)
                        {
                            // Without area support, the flag is false only when BlkLevelGeoLinked
                            // equals 2. Without an iiaPjDevice it stays true.
                            blackBordarFlg = pjController.iiaPjDevice.RmiaModelInfo.BlkLevelGeoLinked != 2;
                        }
                    }
                }
                else
                {
                    // The throw and catch exist only to log which of the two references was null.
                    // Execution continues afterwards.
                    try
                    {
                        if (pjController == null)
                        {
                            throw new InvalidOperationException(DebugInfo.FormatMessage("pjController is null"));
                        }
                        else if (blackLevelOnsitePage == null)
                        {
                            throw new InvalidOperationException(DebugInfo.FormatMessage("blackLevelOnsitePage is null"));
                        }
                    }
                    catch (InvalidOperationException ex)
                    {
                        // After logging, the method still clones the history into the working
                        // copy, with both flags left true.
                        LogUtils.Error(ex);
                    }
                }
                // 初期化
                _ebAdjustData = _ebAdjustDataHistory.Clone();
                // ブラックレベル　Independent の場合
                if (isSupportBL)
                {
                    // ブラックレベル　Linked
                    if (!blackBordarFlg && !blackBordarFlg)
                    {
                        // 異なっているコントロールポイント情報を復元する
                        _ebAdjustData.EbLocationL.OutsideArea = _ebAdjustDataHistory.EbLocationL.OutsideAreaUnLink;
                        // Reached when blackBordarFlg is false. The working copy then takes the
                        // UnLink variants from history for each EB side's OutsideArea and
                        // KeystoneArea, and for each BL side's width, adjustment points, points
                        // and free shape.
                        _ebAdjustData.EbLocationL.KeystoneArea = _ebAdjustDataHistory.EbLocationL.KeystoneAreaUnLink;
                        _ebAdjustData.EbLocationT.OutsideArea = _ebAdjustDataHistory.EbLocationT.OutsideAreaUnLink;
                        _ebAdjustData.EbLocationT.KeystoneArea = _ebAdjustDataHistory.EbLocationT.KeystoneAreaUnLink;
                        _ebAdjustData.EbLocationR.OutsideArea = _ebAdjustDataHistory.EbLocationR.OutsideAreaUnLink;
                        _ebAdjustData.EbLocationR.KeystoneArea = _ebAdjustDataHistory.EbLocationR.KeystoneAreaUnLink;
                        _ebAdjustData.EbLocationB.OutsideArea = _ebAdjustDataHistory.EbLocationB.OutsideAreaUnLink;
                        _ebAdjustData.EbLocationB.KeystoneArea = _ebAdjustDataHistory.EbLocationB.KeystoneAreaUnLink;
                        _ebAdjustData.BlLocationL.BlackBorderWidth = _ebAdjustDataHistory.BlLocationL.BlackBorderWidthUnLink;
                        _ebAdjustData.BlLocationL.AdjustmentPoints = _ebAdjustDataHistory.BlLocationL.AdjustmentPointsUnLink;
                        _ebAdjustData.BlLocationL.Points = _ebAdjustDataHistory.BlLocationL.PointsUnLink;
                        _ebAdjustData.BlLocationL.FreeShape = _ebAdjustDataHistory.BlLocationL.FreeShapeUnLink;
                        _ebAdjustData.BlLocationT.BlackBorderWidth = _ebAdjustDataHistory.BlLocationT.BlackBorderWidthUnLink;
                        _ebAdjustData.BlLocationT.AdjustmentPoints = _ebAdjustDataHistory.BlLocationT.AdjustmentPointsUnLink;
                        _ebAdjustData.BlLocationT.Points = _ebAdjustDataHistory.BlLocationT.PointsUnLink;
                        _ebAdjustData.BlLocationT.FreeShape = _ebAdjustDataHistory.BlLocationT.FreeShapeUnLink;
                        _ebAdjustData.BlLocationR.BlackBorderWidth = _ebAdjustDataHistory.BlLocationR.BlackBorderWidthUnLink;
                        _ebAdjustData.BlLocationR.AdjustmentPoints = _ebAdjustDataHistory.BlLocationR.AdjustmentPointsUnLink;
                        _ebAdjustData.BlLocationR.Points = _ebAdjustDataHistory.BlLocationR.PointsUnLink;
                        _ebAdjustData.BlLocationR.FreeShape = _ebAdjustDataHistory.BlLocationR.FreeShapeUnLink;
                        _ebAdjustData.BlLocationB.BlackBorderWidth = _ebAdjustDataHistory.BlLocationB.BlackBorderWidthUnLink;
                        _ebAdjustData.BlLocationB.AdjustmentPoints = _ebAdjustDataHistory.BlLocationB.AdjustmentPointsUnLink;
                        _ebAdjustData.BlLocationB.Points = _ebAdjustDataHistory.BlLocationB.PointsUnLink;
                        _ebAdjustData.BlLocationB.FreeShape = _ebAdjustDataHistory.BlLocationB.FreeShapeUnLink;
                    }
                }
                else
                {
                    // ブラックレベル　Linked
                    if (!isSupportBL && !blackBordarFlg && !blackBordarFlg)
                    {
                        // 異なっているコントロールポイント情報を復元する
                        _ebAdjustData.EbLocationL.OutsideArea = _ebAdjustDataHistory.EbLocationL.OutsideAreaUnLink;
                        // In this branch isSupportBL is already false, so the restore runs exactly
                        // when blackBordarFlg is false. That requires a controller, the page and
                        // an iiaPjDevice whose BlkLevelGeoLinked is 2.
                        _ebAdjustData.EbLocationL.KeystoneArea = _ebAdjustDataHistory.EbLocationL.KeystoneAreaUnLink;
                        _ebAdjustData.EbLocationT.OutsideArea = _ebAdjustDataHistory.EbLocationT.OutsideAreaUnLink;
                        _ebAdjustData.EbLocationT.KeystoneArea = _ebAdjustDataHistory.EbLocationT.KeystoneAreaUnLink;
                        _ebAdjustData.EbLocationR.OutsideArea = _ebAdjustDataHistory.EbLocationR.OutsideAreaUnLink;
                        _ebAdjustData.EbLocationR.KeystoneArea = _ebAdjustDataHistory.EbLocationR.KeystoneAreaUnLink;
                        _ebAdjustData.EbLocationB.OutsideArea = _ebAdjustDataHistory.EbLocationB.OutsideAreaUnLink;
                        _ebAdjustData.EbLocationB.KeystoneArea = _ebAdjustDataHistory.EbLocationB.KeystoneAreaUnLink;
                        _ebAdjustData.BlLocationL.BlackBorderWidth = _ebAdjustDataHistory.BlLocationL.BlackBorderWidthUnLink;
                        _ebAdjustData.BlLocationL.AdjustmentPoints = _ebAdjustDataHistory.BlLocationL.AdjustmentPointsUnLink;
                        _ebAdjustData.BlLocationL.Points = _ebAdjustDataHistory.BlLocationL.PointsUnLink;
                        _ebAdjustData.BlLocationL.FreeShape = _ebAdjustDataHistory.BlLocationL.FreeShapeUnLink;
                        _ebAdjustData.BlLocationT.BlackBorderWidth = _ebAdjustDataHistory.BlLocationT.BlackBorderWidthUnLink;
                        _ebAdjustData.BlLocationT.AdjustmentPoints = _ebAdjustDataHistory.BlLocationT.AdjustmentPointsUnLink;
                        _ebAdjustData.BlLocationT.Points = _ebAdjustDataHistory.BlLocationT.PointsUnLink;
                        _ebAdjustData.BlLocationT.FreeShape = _ebAdjustDataHistory.BlLocationT.FreeShapeUnLink;
                        _ebAdjustData.BlLocationR.BlackBorderWidth = _ebAdjustDataHistory.BlLocationR.BlackBorderWidthUnLink;
                        _ebAdjustData.BlLocationR.AdjustmentPoints = _ebAdjustDataHistory.BlLocationR.AdjustmentPointsUnLink;
                        _ebAdjustData.BlLocationR.Points = _ebAdjustDataHistory.BlLocationR.PointsUnLink;
                        _ebAdjustData.BlLocationR.FreeShape = _ebAdjustDataHistory.BlLocationR.FreeShapeUnLink;
                        _ebAdjustData.BlLocationB.BlackBorderWidth = _ebAdjustDataHistory.BlLocationB.BlackBorderWidthUnLink;
                        _ebAdjustData.BlLocationB.AdjustmentPoints = _ebAdjustDataHistory.BlLocationB.AdjustmentPointsUnLink;
                        _ebAdjustData.BlLocationB.Points = _ebAdjustDataHistory.BlLocationB.PointsUnLink;
                        _ebAdjustData.BlLocationB.FreeShape = _ebAdjustDataHistory.BlLocationB.FreeShapeUnLink;
                    }
                }
            }
        }

        /// <summary>
        /// Every generated property setter ends up here. The base call comes first so bindings
        /// update even when the guards below return early.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Stops all mirroring, drawing and sending while either flag is set.
            if(_outputChanged || _isPassiveFlg)
            {
                return;
            }
            // A null PropertyName is only logged. The switch below and the projector send are
            // skipped.
            if(e.PropertyName == null)
            {
                try
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("e.PropertyName is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
                return; // null検出ログとか
            }

            switch (e.PropertyName)
            {
                case "EdgeBlendingIdx":
                    // SEND_CODE is kept in a field and passed to
                    // SendProjectorRmiaEBBLAllManualInfoCmd after the switch. Setting IsEbEnable
                    // and SelectValue below re-enters this method, and those nested calls
                    // overwrite it.
                    SEND_CODE = 11101;
                    _ebAdjustData.EbSetting.ControlMode = EdgeBlendingIdx;
                    _ebAdjustDataHistory.EbSetting.ControlMode = EdgeBlendingIdx;
                    // Example: index 3 or higher means free shape mode; 0 to 2 do not.
                    if (EdgeBlendingIdx > 2)
                    {
                        IsFreeShapeMode = true;
                    }
                    else
                    {
                        IsFreeShapeMode = false;
                    }
                    // Mapping: 1 enables and selects Disable (0). 2 enables and selects Curve (2),
                    // or Gamma (1) if the slider is already visible. 0 and the free shape indices
                    // disable and select 0.
                    if (EdgeBlendingIdx == 1)
                    {
                        IsEbEnable = true;
                        SelectValue = 0;
                    }
                    else if (EdgeBlendingIdx == 2)
                    {
                        IsEbEnable = true;
                        if (IsGamma == Visibility.Collapsed)
                        {
                            SelectValue = 2;
                        }
                        else
                        {
                            SelectValue = 1;
                        }
                    }
                    else
                    {
                        IsEbEnable = false;
                        SelectValue = 0;
                    }
                    // Tab 0 is the individual tab. A free shape index rebuilds the individual data
                    // with a background image, while index 0 shows the black background; other
                    // indices leave the panel as is.
                    if (edgeBlendingPanel.tabIndex == 0)
                    {
                        /// IndividualTabでFreeShape ModeでFreeShapeを取得する
                        if (IsFreeShapeMode)
                        {
                            edgeBlendingPanel.MakeIndividualData();
                            edgeBlendingPanel.SetBackgroundImage(true);
                        }
                        /// IndividualTabでDisableを選択した時、背景画像は黒表示
                        else if (EdgeBlendingIdx == 0)
                        {
                            edgeBlendingPanel.SetBackgroundImage(false);
                        }
                    }
                    break;
                case "IsEbEnable":
                    SEND_CODE = 11101;
                    if (edgeBlendingPanel != null)
                    {
                        if (IsEbEnable)
                        {
                            // Each frame's enable state comes from its LineFlg bit (1 left, 2
                            // upper, 4 right, 8 lower). The last argument uses MarkersChecked only
                            // when adjustment points are shown; otherwise it is true.
                            if (ModeIdx == 0)
                            {//GeometryTabでGeometryがON場合
                                if(blackLevelOnsitePage!=null)
                                {
                                    edgeBlendingPanel.SetEdgeBlendingAreaEnable(CommonEnum.EdgeBlendingFrameType.LeftFrame, ((edgeBlendingPanel.LineFlg & 1) != 0), blackLevelOnsitePage._vm.IsShowAdjustmentPoint, IsShowMarkers,false,false, blackLevelOnsitePage._vm.IsShowAdjustmentPoint ? blackLevelOnsitePage._vm.MarkersChecked : true);
                                    edgeBlendingPanel.SetEdgeBlendingAreaEnable(CommonEnum.EdgeBlendingFrameType.UpperFrame, ((edgeBlendingPanel.LineFlg & 2) != 0), blackLevelOnsitePage._vm.IsShowAdjustmentPoint, IsShowMarkers, false, false, blackLevelOnsitePage._vm.IsShowAdjustmentPoint ? blackLevelOnsitePage._vm.MarkersChecked : true);
                                    edgeBlendingPanel.SetEdgeBlendingAreaEnable(CommonEnum.EdgeBlendingFrameType.RightFrame, ((edgeBlendingPanel.LineFlg & 4) != 0), blackLevelOnsitePage._vm.IsShowAdjustmentPoint, IsShowMarkers, false, false, blackLevelOnsitePage._vm.IsShowAdjustmentPoint ? blackLevelOnsitePage._vm.MarkersChecked : true);
                                    edgeBlendingPanel.SetEdgeBlendingAreaEnable(CommonEnum.EdgeBlendingFrameType.LowerFrame, ((edgeBlendingPanel.LineFlg & 8) != 0), blackLevelOnsitePage._vm.IsShowAdjustmentPoint, IsShowMarkers, false, false, blackLevelOnsitePage._vm.IsShowAdjustmentPoint ? blackLevelOnsitePage._vm.MarkersChecked : true);
                                }
                                else
                                {
                                    try
                                    {
                                        throw new InvalidOperationException(DebugInfo.FormatMessage("blackLevelOnsitePage is null"));
                                    }
                                    catch (InvalidOperationException ex)
                                    {
                                        LogUtils.Error(ex);
                                    }
                                }
                            }
                            // Re-derives SelectValue and IsGamma from ControlMode and
                            // IsUserCurveActive now that editing is enabled.
                            LoadBlendingCurve();
                        }
                        else
                        {
                            // Disabling turns all four frames off and clears the geometry and free
                            // shape flags. The background is then set using the now-false
                            // IsEbEnable.
                            edgeBlendingPanel.SetEdgeBlendingAreaEnable(CommonEnum.EdgeBlendingFrameType.LeftFrame, false, false, true, false, false, false);
                            edgeBlendingPanel.SetEdgeBlendingAreaEnable(CommonEnum.EdgeBlendingFrameType.UpperFrame, false, false, true, false, false, false);
                            edgeBlendingPanel.SetEdgeBlendingAreaEnable(CommonEnum.EdgeBlendingFrameType.RightFrame, false, false, true, false, false, false);
                            edgeBlendingPanel.SetEdgeBlendingAreaEnable(CommonEnum.EdgeBlendingFrameType.LowerFrame, false, false, true, false, false, false);
                            edgeBlendingPanel.SetBackgroundImage(IsEbEnable);
                        }
                        // Runs after IsEbEnable changes so each side recomputes its LineFlg bit
                        // and frame state with the new value.
                        LeftViewChange();
                        UpperViewChange();
                        RightViewChange();
                        LowerViewChange();
                    }
                    /// Blacklevel初期化
                    if (blackLevelOnsitePage != null)
                    {
                        // The black level page follows the enable state, so disabling here
                        // disables it too.
                        blackLevelOnsitePage._vm.IsBlackLevelEnable = IsEbEnable;
                        if (pjController != null)
                        {
                            IIAPjCmdValueSet param = new IIAPjCmdValueSet();
                            // Example: enabled with markers checked sends 1; disabled, or markers
                            // unchecked, sends 0.
                            param.valueIdx = IsEbEnable && blackLevelOnsitePage._vm.MarkersChecked ? 1 : 0;
                            // Black Level：自由配置＞マーカー表示
                            pjController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING - BLACK LEVEL ADJUST - BLACK BORDER AREA - FREE SHAPE-BLACKLEVEL FREE SHAPE", param);
                            // グリッドの表示更新
                            if (IsEbEnable)
                            {
                                // The grid markers are refreshed only when enabling. When
                                // disabling, the frames were already switched off above.
                                edgeBlendingPanel?.SetBlackLevelMarkerShow(blackLevelOnsitePage._vm.MarkersChecked);
                            }
                        }
                    }
                    else
                    {
                        try
                        {
                            throw new InvalidOperationException(DebugInfo.FormatMessage("blackLevelOnsitePage is null"));
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }
                    }
                    break;
                case "LineWidth":
                    // Only stored locally. The generic send after the switch still runs for this
                    // property.
                    _ebAdjustData.EbSetting.LineWidth = LineWidth;
                    _ebAdjustDataHistory.EbSetting.LineWidth = LineWidth;
                    break;
                case "IsShowMarkers":
                    // Changing the marker flag is stored in both data objects before the send
                    // after the switch.
                    SEND_CODE = 11102;
                    _ebAdjustData.EbSetting.Marker = IsShowMarkers;
                    _ebAdjustDataHistory.EbSetting.Marker = IsShowMarkers;
                    // Markerスタイル
                    if (edgeBlendingPanel != null)
                    {
                        edgeBlendingPanel.ShowMarkersFlg = IsShowMarkers;
                    }
                    break;
                case "IsShowLeft":
                    // Each side case sets its own SEND_CODE and redraws only that side. The reload
                    // of neighbouring data happens after the send.
                    SEND_CODE = 13101;
                    LeftViewChange();
                    break;
                case "IsShowUpper":
                    SEND_CODE = 13201;
                    UpperViewChange();
                    break;
                case "IsShowRight":
                    SEND_CODE = 13301;
                    RightViewChange();
                    break;
                case "IsShowLower":
                    SEND_CODE = 13401;
                    LowerViewChange();
                    break;
                case "Gamma":
                    // With SelectValue 0 (Disable), gamma values are ignored and nothing is stored
                    // or sent.
                    if (SelectValue != 0)
                    {
                        // Rounding goes through decimal to avoid binary noise. For example, 2.345
                        // becomes 2.35. Assigning Gamma again re-enters once, and that pass finds
                        // the value already rounded, so it stops.
                        decimal dec = (decimal)Gamma;
                        dec = Math.Round(dec, 2, MidpointRounding.AwayFromZero);
                        Gamma = (double)dec;
                        _ebAdjustData.EbGamma.GammaL = Gamma;
                        _ebAdjustData.EbGamma.GammaT = Gamma;
                        _ebAdjustData.EbGamma.GammaR = Gamma;
                        _ebAdjustData.EbGamma.GammaB = Gamma;
                        _ebAdjustDataHistory.EbGamma.GammaL = Gamma;
                        _ebAdjustDataHistory.EbGamma.GammaT = Gamma;
                        _ebAdjustDataHistory.EbGamma.GammaR = Gamma;
                        _ebAdjustDataHistory.EbGamma.GammaB = Gamma;
                        // Nothing is sent during initialization or while the slider is being
                        // dragged; SliderChangeStop sends the final value. Example: 2.35 is sent
                        // as 235.
                        if (!IsInit && !isSlider)
                        {
                            // スライダー動作中以外は機種のガンマに送信
                            if (pjController != null)
                            {
                                pjController.EdgeBlendingController.SendEdgeBlendingUserGammaCmd((int)Math.Round(Gamma * 100));
                            }
                            else
                            {
                                try
                                {
                                    throw new InvalidOperationException(DebugInfo.FormatMessage("pjController is null"));
                                }
                                catch (InvalidOperationException ex)
                                {
                                    LogUtils.Error(ex);
                                }
                            }
                        }
                    }
                    break;
                case "SelectValue":
                    SEND_CODE = 11101;
                    try
                    {
                        // Walks the floating window's content chain down to the edge blending
                        // page. Any missing link throws and is logged, so no redraw happens.
                        var rfw = App.GetService<RightFloatingWindow>();
                        if (rfw != null)
                        {
                            if (rfw.WorkAreaRight.Content is ProjectorSettingPage settingPage)
                            {
                                if (settingPage.RootFrame.Content is ProjectorBlendingOnsite onsite)
                                {
                                    if (onsite.EdgeBlending.Content is ProjectorEdgeBlendingOnsite projectorEdgeBlendingOnsite)
                                    {
                                        switch (SelectValue)
                                        {
                                            case 0:     //Disableを選択した場合
                                                // Disable redraws with the default gamma data and
                                                // hides both the gamma slider and the area page's
                                                // curve view.
                                                edgeBlendingPanel.MakeImgWithDefaultGammaData();
                                                IsGamma = Visibility.Collapsed;
                                                projectorEdgeBlendingOnsite.AreaPageGammaViewChange(false);
                                                break;
                                            case 1: //Gammaを選択した場合
                                                // Gamma shows the slider and loads the left gamma
                                                // value into Gamma. That assignment passes through
                                                // the Gamma case above.
                                                edgeBlendingPanel.MakeImgWithGammaData(4);
                                                IsGamma = Visibility.Visible;
                                                projectorEdgeBlendingOnsite.AreaPageGammaViewChange(false);
                                                Gamma = _ebAdjustData.EbGamma.GammaL;
                                                break;
                                            case 2: //Curveを選択した場合
                                                // Curve draws with the gamma data but shows the area
                                                // page's curve view instead of the slider.
                                                edgeBlendingPanel.MakeImgWithGammaData(4);
                                                IsGamma = Visibility.Collapsed;
                                                projectorEdgeBlendingOnsite.AreaPageGammaViewChange(true);
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        throw new InvalidOperationException(DebugInfo.FormatMessage("projectorEdgeBlendingOnsite is null"));
                                    }
                                }
                                else
                                {
                                    throw new InvalidOperationException(DebugInfo.FormatMessage("onsite is null"));
                                }
                            }
                            else
                            {
                                throw new InvalidOperationException(DebugInfo.FormatMessage("settingPage is null"));
                            }
                        }
                        else
                        {
                            throw new InvalidOperationException(DebugInfo.FormatMessage("rfw is null"));
                        }
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                    break;
            }

            // Every property change outside initialization, except Gamma and IsGamma, sends the
            // full working data set with the current SEND_CODE.
            if (!IsInit)
            {
                // 初期値設定の時以外はピアリング
                if (!e.PropertyName.Equals("Gamma") && !e.PropertyName.Equals("IsGamma"))
                {
                    // The controller's queue is cleared before the send so earlier queued commands
                    // are dropped in favour of this full update.
                    ProgressBarWindow.ShowDialog(() =>
                    {
                        if (pjController != null)
                        {
                            pjController.EdgeBlendingController.Objectid = ObjectId;
                            pjController.ClearQueue();
                            pjController.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(_ebAdjustData, SEND_CODE, true);
                        }
                    });

                    // Turning editing on with markers shown needs a second send carrying the
                    // marker code, because the first send used the enable code.
                    if (e.PropertyName.Equals("IsEbEnable") && IsEbEnable && IsShowMarkers)
                    {
                        // マーカーの点灯設定
                        SEND_CODE = 11102;
                        _ebAdjustData.EbSetting.Marker = IsShowMarkers;
                        _ebAdjustDataHistory.EbSetting.Marker = IsShowMarkers;

                        ProgressBarWindow.ShowDialog(() =>
                        {
                            if (pjController != null)
                            {
                                pjController.EdgeBlendingController.Objectid = ObjectId;
                                pjController.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(_ebAdjustData, SEND_CODE, true);
                            }
                        });
                    }

                    // その他周辺データを再取得する
                    if (IsEbEnable && (e.PropertyName.Equals("IsShowLeft") && IsShowLeft || e.PropertyName.Equals("IsShowUpper") && IsShowUpper || e.PropertyName.Equals("IsShowRight") && IsShowRight || e.PropertyName.Equals("IsShowLower") && IsShowLower))
                    {
                        // Only switching a side on while editing is enabled reaches here. Example:
                        // IsShowUpper turning true sets UpperFrame before the reload; switching a
                        // side off never reloads.
                        if(e.PropertyName.Equals("IsShowLeft"))
                        {
                            reloadRoundType = CommonEnum.EdgeBlendingFrameType.LeftFrame;
                        }
                        else if(e.PropertyName.Equals("IsShowUpper"))
                        {
                            reloadRoundType = CommonEnum.EdgeBlendingFrameType.UpperFrame;
                        }
                        else if(e.PropertyName.Equals("IsShowRight"))
                        {
                            reloadRoundType = CommonEnum.EdgeBlendingFrameType.RightFrame;
                        }
                        else if(e.PropertyName.Equals("IsShowLower"))
                        {
                            reloadRoundType = CommonEnum.EdgeBlendingFrameType.LowerFrame;
                        }
                        ReloadAroundData();
                    }
                }
            }
        }

        /// <summary>
        /// 画面リロード
        /// </summary>
        private void ReloadAroundData()
        {
            // Clearing the history list makes a later GetInitData reread the baseline from the
            // projector using reloadRoundType, instead of reusing stale data.
            try
            {
                var proObj = IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId) as ProjectorObject;
                if (proObj != null)
                {
                    if (proObj.AdjustInfo.PjEbHistory.PjadjustDataList.Count > 0)
                    {
                        proObj.AdjustInfo.PjEbHistory.PjadjustDataList.Clear();
                    }
                }
                else
                {
                    // Without a project object, nothing is cleared or reloaded; the error is only
                    // logged.
                    throw new InvalidOperationException(DebugInfo.FormatMessage("projectorObject is null"));
                }
                var rfw = App.GetService<RightFloatingWindow>();
                if (rfw != null)
                {
                    if (rfw.WorkAreaRight.Content is ProjectorSettingPage settingPage)
                    {
                        if (settingPage.RootFrame.Content is ProjectorBlendingOnsite onsite)
                        {
                            if (onsite.EdgeBlending.Content is ProjectorEdgeBlendingOnsite projectorEdgeBlendingOnsite)
                            {
                                // Marks the reload so ViewModelLoaded keeps the current control
                                // mode and black level state while the page reinitializes.
                                reloadData = true;
                                projectorEdgeBlendingOnsite.InitData();
                            }
                            else
                            {
                                throw new InvalidOperationException(DebugInfo.FormatMessage("projectorEdgeBlendingOnsite is null"));
                            }
                        }
                        else
                        {
                            throw new InvalidOperationException(DebugInfo.FormatMessage("onsite is null"));
                        }
                    }
                    else
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("settingPage is null"));
                    }
                }
                else
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("rfw is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }

        }

        /// <summary>
        /// Shared pattern for all four sides: set or clear this side's LineFlg bit, sync the black
        /// level page's area flag, enable the frame, then update Enable and the background outside
        /// initialization.
        /// </summary>
        private void LeftViewChange()
        {
            if (edgeBlendingPanel != null && blackLevelOnsitePage != null && blackLevelOnsitePage._vm._edgeBlendingPageVM != null)
            {
                if (IsShowLeft && IsEbEnable)
                {
                    // Example: with LineFlg 0b0110, showing left gives 0b0111; hiding it clears
                    // bit 0 and leaves 0b0110.
                    edgeBlendingPanel.LineFlg = edgeBlendingPanel.LineFlg | 0b0001;
                }
                else
                {
                    edgeBlendingPanel.LineFlg = edgeBlendingPanel.LineFlg & ~0b0001;
                }

                // The page's area flag is synced only for ControlMode 0 and 1. In the free shape
                // modes the page keeps its own value.
                if (_ebAdjustData.EbSetting.ControlMode < 2)
                {
                    blackLevelOnsitePage._vm.IsShowLeftArea = IsShowLeft;
                }

                // The frame state is read from the black level page and its _edgeBlendingPageVM,
                // not from this instance's fields directly.
                edgeBlendingPanel.SetEdgeBlendingAreaEnable(CommonEnum.EdgeBlendingFrameType.LeftFrame, blackLevelOnsitePage._vm.IsShowLeftArea && blackLevelOnsitePage._vm._edgeBlendingPageVM.IsEbEnable,
                    blackLevelOnsitePage._vm.IsShowAdjustmentPoint, blackLevelOnsitePage._vm._edgeBlendingPageVM.IsShowMarkers, blackLevelOnsitePage._vm.GeometryChecked, blackLevelOnsitePage._vm.LeftFreeShapChecked, 
                    blackLevelOnsitePage._vm.IsShowAdjustmentPoint ? blackLevelOnsitePage._vm.MarkersChecked : true);
                // During initialization, the data objects and the panel image are left alone so
                // loading does not rewrite them.
                if (!IsInit)
                {
                    _ebAdjustData.EbLocationL.Enable = IsShowLeft;
                    _ebAdjustDataHistory.EbLocationL.Enable = IsShowLeft;
                    // Any visible side while editing is enabled rebuilds the individual data.
                    // Otherwise the panel falls back to the black background.
                    if (IsEbEnable && (IsShowLeft || IsShowUpper || IsShowRight || IsShowLower))
                    {
                        edgeBlendingPanel.MakeIndividualData();
                        // グリッドの表示更新
                        edgeBlendingPanel.SetBlackLevelMarkerShow(blackLevelOnsitePage._vm.MarkersChecked);
                    }
                    else
                    {
                        edgeBlendingPanel.SetBackgroundImage(false);
                    }
                }
            }
            else
            {
                // Logs only the first missing reference in check order; nothing is drawn.
                try
                {
                    if (edgeBlendingPanel == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("edgeBlendingPanel is null"));
                    }
                    else if (blackLevelOnsitePage == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("blackLevelOnsitePage is null"));
                    }
                    else if (blackLevelOnsitePage._vm._edgeBlendingPageVM == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("blackLevelOnsitePage._vm._edgeBlendingPageVM is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }
        }

        /// <summary>
        /// Same steps as LeftViewChange, applied to the upper side, bit 0b0010 and EbLocationT.
        /// </summary>
        private void UpperViewChange()
        {
            if (edgeBlendingPanel != null && blackLevelOnsitePage != null && blackLevelOnsitePage._vm._edgeBlendingPageVM != null)
            {
                if (IsShowUpper && IsEbEnable)
                {
                    // Example: LineFlg 0b0001 becomes 0b0011 when the upper side is shown.
                    edgeBlendingPanel.LineFlg = edgeBlendingPanel.LineFlg | 0b0010;
                }
                else
                {
                    edgeBlendingPanel.LineFlg = edgeBlendingPanel.LineFlg & ~0b0010;
                }

                // Like the left side, the page's upper area flag follows only in ControlMode 0 and
                // 1.
                if (_ebAdjustData.EbSetting.ControlMode < 2)
                {
                    blackLevelOnsitePage._vm.IsShowUpperArea = IsShowUpper;
                }

                edgeBlendingPanel.SetEdgeBlendingAreaEnable(CommonEnum.EdgeBlendingFrameType.UpperFrame, blackLevelOnsitePage._vm.IsShowUpperArea && blackLevelOnsitePage._vm._edgeBlendingPageVM.IsEbEnable,
                    blackLevelOnsitePage._vm.IsShowAdjustmentPoint, blackLevelOnsitePage._vm._edgeBlendingPageVM.IsShowMarkers, blackLevelOnsitePage._vm.GeometryChecked, blackLevelOnsitePage._vm.UpperFreeShapChecked, 
                    blackLevelOnsitePage._vm.IsShowAdjustmentPoint ? blackLevelOnsitePage._vm.MarkersChecked : true);
                // Updates Enable for the upper side in both data objects, then redraws the panel
                // or blacks it out.
                if (!IsInit)
                {
                    _ebAdjustData.EbLocationT.Enable = IsShowUpper;
                    _ebAdjustDataHistory.EbLocationT.Enable = IsShowUpper;
                    if (IsEbEnable && (IsShowLeft || IsShowUpper || IsShowRight || IsShowLower))
                    {
                        edgeBlendingPanel.MakeIndividualData();
                        // グリッドの表示更新
                        edgeBlendingPanel.SetBlackLevelMarkerShow(blackLevelOnsitePage._vm.MarkersChecked);
                    }
                    else
                    {
                        edgeBlendingPanel.SetBackgroundImage(false);
                    }
                }
            }
            else
            {
                // Logs which reference was missing; the upper frame is not touched.
                try
                {
                    if (edgeBlendingPanel == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("edgeBlendingPanel is null"));
                    }
                    else if (blackLevelOnsitePage == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("blackLevelOnsitePage is null"));
                    }
                    else if (blackLevelOnsitePage._vm._edgeBlendingPageVM == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("blackLevelOnsitePage._vm._edgeBlendingPageVM is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }
        }

        /// <summary>
        /// Same steps as LeftViewChange, applied to the right side, bit 0b0100 and EbLocationR.
        /// </summary>
        private void RightViewChange()
        {
            if (edgeBlendingPanel != null && blackLevelOnsitePage != null && blackLevelOnsitePage._vm._edgeBlendingPageVM != null)
            {
                if (IsShowRight && IsEbEnable)
                {
                    // Example: LineFlg 0b0011 becomes 0b0111 when the right side is shown.
                    edgeBlendingPanel.LineFlg = edgeBlendingPanel.LineFlg | 0b0100;
                }
                else
                {
                    edgeBlendingPanel.LineFlg = edgeBlendingPanel.LineFlg & ~0b0100;
                }

                // The page's right area flag follows only in ControlMode 0 and 1.
                if (_ebAdjustData.EbSetting.ControlMode < 2)
                {
                    blackLevelOnsitePage._vm.IsShowRightArea = IsShowRight;
                }

                edgeBlendingPanel.SetEdgeBlendingAreaEnable(CommonEnum.EdgeBlendingFrameType.RightFrame, blackLevelOnsitePage._vm.IsShowRightArea && blackLevelOnsitePage._vm._edgeBlendingPageVM.IsEbEnable,
                    blackLevelOnsitePage._vm.IsShowAdjustmentPoint, blackLevelOnsitePage._vm._edgeBlendingPageVM.IsShowMarkers, blackLevelOnsitePage._vm.GeometryChecked, blackLevelOnsitePage._vm.RightFreeShapChecked, 
                    blackLevelOnsitePage._vm.IsShowAdjustmentPoint ? blackLevelOnsitePage._vm.MarkersChecked : true);
                // Updates Enable for the right side in both data objects, then redraws the panel
                // or blacks it out.
                if (!IsInit)
                {
                    _ebAdjustData.EbLocationR.Enable = IsShowRight;
                    _ebAdjustDataHistory.EbLocationR.Enable = IsShowRight;
                    if (IsEbEnable && (IsShowLeft || IsShowUpper || IsShowRight || IsShowLower))
                    {
                        edgeBlendingPanel.MakeIndividualData();
                        // グリッドの表示更新
                        edgeBlendingPanel.SetBlackLevelMarkerShow(blackLevelOnsitePage._vm.MarkersChecked);
                    }
                    else
                    {
                        edgeBlendingPanel.SetBackgroundImage(false);
                    }
                }
            }
            else
            {
                // Logs which reference was missing; the right frame is not touched.
                try
                {
                    if (edgeBlendingPanel == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("edgeBlendingPanel is null"));
                    }
                    else if (blackLevelOnsitePage == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("blackLevelOnsitePage is null"));
                    }
                    else if (blackLevelOnsitePage._vm._edgeBlendingPageVM == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("blackLevelOnsitePage._vm._edgeBlendingPageVM is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }
        }

        /// <summary>
        /// Same steps as LeftViewChange, applied to the lower side, bit 0b1000 and EbLocationB.
        /// </summary>
        private void LowerViewChange()
        {
            if (edgeBlendingPanel != null && blackLevelOnsitePage != null && blackLevelOnsitePage._vm._edgeBlendingPageVM != null)
            {
                if (IsShowLower && IsEbEnable)
                {
                    // Example: LineFlg 0b0111 becomes 0b1111 when the lower side is shown; hiding
                    // it gives 0b0111.
                    edgeBlendingPanel.LineFlg = edgeBlendingPanel.LineFlg | 0b1000;
                }
                else
                {
                    edgeBlendingPanel.LineFlg = edgeBlendingPanel.LineFlg & ~0b1000;
                }

                // The page's lower area flag follows only in ControlMode 0 and 1.
                if (_ebAdjustData.EbSetting.ControlMode < 2)
                {
                    blackLevelOnsitePage._vm.IsShowLowerArea = IsShowLower;
                }

                edgeBlendingPanel.SetEdgeBlendingAreaEnable(CommonEnum.EdgeBlendingFrameType.LowerFrame, blackLevelOnsitePage._vm.IsShowLowerArea && blackLevelOnsitePage._vm._edgeBlendingPageVM.IsEbEnable,
                    blackLevelOnsitePage._vm.IsShowAdjustmentPoint, blackLevelOnsitePage._vm._edgeBlendingPageVM.IsShowMarkers, blackLevelOnsitePage._vm.GeometryChecked, blackLevelOnsitePage._vm.LowerFreeShapChecked, 
                    blackLevelOnsitePage._vm.IsShowAdjustmentPoint ? blackLevelOnsitePage._vm.MarkersChecked : true);
                // Updates Enable for the lower side in both data objects, then redraws the panel
                // or blacks it out.
                if (!IsInit)
                {
                    _ebAdjustData.EbLocationB.Enable = IsShowLower;
                    _ebAdjustDataHistory.EbLocationB.Enable = IsShowLower;
                    if (IsEbEnable && (IsShowLeft || IsShowUpper || IsShowRight || IsShowLower))
                    {
                        edgeBlendingPanel.MakeIndividualData();
                        // グリッドの表示更新
                        edgeBlendingPanel.SetBlackLevelMarkerShow(blackLevelOnsitePage._vm.MarkersChecked);
                    }
                    else
                    {
                        edgeBlendingPanel.SetBackgroundImage(false);
                    }
                }
            }
            else
            {
                // Logs which reference was missing; the lower frame is not touched.
                try
                {
                    if (edgeBlendingPanel == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("edgeBlendingPanel is null"));
                    }
                    else if (blackLevelOnsitePage == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("blackLevelOnsitePage is null"));
                    }
                    else if (blackLevelOnsitePage._vm._edgeBlendingPageVM == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("blackLevelOnsitePage._vm._edgeBlendingPageVM is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }
        }

        /// <summary>
        /// Pushes the working data into the properties. Each assignment goes through
        /// OnPropertyChanged, so whether it reaches the projector depends on IsInit.
        /// </summary>
        public void ViewModelLoaded()
        {
            if (!reloadData)
            {
                // Setting the index first also derives IsEbEnable and SelectValue before the side
                // flags are applied.
                EdgeBlendingIdx = _ebAdjustData.EbSetting.ControlMode;
                if (blackLevelOnsitePage != null)
                {
                    blackLevelOnsitePage._vm.IsBlackLevelEnable = IsEbEnable;
                }
                else
                {
                    try
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("blackLevelOnsitePage is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                }
            }
            IsShowMarkers = _ebAdjustData.EbSetting.Marker;
            // Only the left location is null-checked, but all four are read.
            if (_ebAdjustData.EbLocationL != null)
            {
                // 初期はすべて表示状態
                IsShowLeft = _ebAdjustData.EbLocationL.Enable;
                IsShowUpper = _ebAdjustData.EbLocationT.Enable;
                IsShowRight = _ebAdjustData.EbLocationR.Enable;
                IsShowLower = _ebAdjustData.EbLocationB.Enable;
            }
            // Applies only when a user curve is active; otherwise the default slider range stays.
            if (_ebAdjustData.IsUserCurveActive)
            {
                if (pjController != null)
                {
                    List<int> gammaMaxMinList =  pjController.EdgeBlendingController.GetProjectorEBGammaMaxMinCmd();
                    // A reply must have exactly three entries, and entries 1 and 2 must not both
                    // be 0. Example: [x, 30, 250] gives a range of 0.3 to 2.5. Entry 0 is not
                    // used.
                    if(gammaMaxMinList.Count == 3 && (gammaMaxMinList[1] != 0 || gammaMaxMinList[2] != 0))
                    {
                        GammaMin = gammaMaxMinList[1]/100.0;
                        GammaMax = gammaMaxMinList[2]/100.0;
                    }
                }
                else
                {
                    try
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("pjController is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                }
            }
            // Runs last so the curve choice reflects the ControlMode and gamma loaded above.
            LoadBlendingCurve();
        }

        public void InitPj()
        {
            // The controller is fetched again when it is missing, has no device, or the device's
            // native handle is IntPtr.Zero.
            if (pjController == null || pjController.iiaPjDevice == null || pjController.iiaPjDevice.IRmiaProjector == IntPtr.Zero)
            {
                pjController = (ProjectorController)ProjectManager.GetInstance()
            .GetController(ProjectManager.ControllerType.ProjectorController, ObjectId);
                // Same setup as in the constructor, but run synchronously without a progress
                // dialog.
                pjController.EdgeBlendingController.PjServiceConnectStatus = pjController.PjStatus.ConnectStatus;

                if (pjController.GetEdgeBlendingValueList().Count > 3)
                {
                    IsSupportPC123 = true;
                }
                else
                {
                    IsSupportPC123 = false;
                }
            }
        }

        public void LoadBlendingCurve()
        {
            // A fresh placeholder entry; it is replaced by a list lookup in modes 1 and 2.
            EdgeBlendingCurveModel dataCorve = new EdgeBlendingCurveModel();
            // Curve options matter only for ControlMode 1 and 2. Every other mode forces Disable
            // and hides the slider.
            if (_ebAdjustData.EbSetting.ControlMode == 1 || _ebAdjustData.EbSetting.ControlMode == 2)
            {
                if (!_ebAdjustData.IsUserCurveActive)
                {
                    // Without a user curve, the Gamma entry is disabled and Curve is chosen. First
                    // throws if no entry has the localized text.
                    BlendingCurveList.First(x => x.DisplayValue == LanguageUtils.GetLanguageText("O_PJ_Blend_UB_Gamma")).IsEnable = false;
                    // FirstOrDefault returns null if the Curve entry was disabled by an earlier
                    // call, and then SelectValue is left unchanged.
                    dataCorve = BlendingCurveList.FirstOrDefault(x => x.IsEnable && x.ItemIndex == 2);
                    IsGamma = Visibility.Collapsed;
                }
                else
                {
                    // With a user curve, the Curve entry is disabled and Gamma is chosen. Entries
                    // disabled here are not re-enabled by this method.
                    BlendingCurveList.First(x => x.DisplayValue == LanguageUtils.GetLanguageText("O_PJ_Blend_UB_Curve")).IsEnable = false;
                    dataCorve = BlendingCurveList.FirstOrDefault(x => x.IsEnable && x.ItemIndex == 1);
                    IsGamma = Visibility.Visible;
                    // Loads the left-side value into the slider. The four sides share one value
                    // when edited through this view model.
                    Gamma = _ebAdjustData.EbGamma.GammaL;
                }
                // Example: ControlMode 1 always ends with SelectValue 0 and no slider, even after
                // the choice above. ControlMode 2 with a user curve ends with SelectValue 1.
                if (_ebAdjustData.EbSetting.ControlMode == 1)
                {
                    SelectValue = 0;
                    IsGamma = Visibility.Collapsed;
                }
                else
                {
                    if (dataCorve != null)
                    {
                        SelectValue = dataCorve.ItemIndex;
                    }
                }
            }
            else
            {
                SelectValue = 0;
                IsGamma = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The RelayCommand attribute generates a bindable command for this method, run when slider
        /// dragging ends.
        /// </summary>
        [RelayCommand]
        public void SliderChangeStop()
        {
            if (pjController != null)
            {
                // The gamma send runs on a worker thread so the UI is not blocked. The panel
                // redraw is marshalled back to the UI thread through the dispatcher.
                Task.Run(() =>
                {
                    // Example: a rounded Gamma of 1.8 is sent as 180, the final value after the
                    // drag.
                    pjController.EdgeBlendingController.SendEdgeBlendingUserGammaCmd((int)Math.Round(Gamma * 100));
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        edgeBlendingPanel.MakeImgWithGammaData(4);
                    });
                });
            }
            else
            {
                try
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("pjController is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }
        }


        /// <summary>
        /// Only redraws the panel from the gamma data. Nothing is sent to the projector here, and
        /// the redraw needs a controller.
        /// </summary>
        public void onReset()
        {
            ProgressBarWindow.ShowDialog(() =>
            {
                if (pjController != null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        edgeBlendingPanel.MakeImgWithGammaData(4);
                    });
                }
            });


        }

        /// <summary>
        /// Replaces the working copy with the object passed in. The cast throws if it is not
        /// PjEdgeBlendingAdjustData.
        /// </summary>
        private void OnGammaSliderCompleted(object obj)
        {
            _ebAdjustData = (PjEdgeBlendingAdjustData)obj;
        }

        /// <summary>
        /// Rewrites each curve entry's text by ItemIndex. LoadBlendingCurve depends on these texts
        /// to find entries.
        /// </summary>
        public override void NeedUpdateLangText()
        {
            base.NeedUpdateLangText();

            // Entries are matched by ItemIndex, not position, so each index 0 to 2 gets its own
            // localized text.
            foreach(EdgeBlendingCurveModel model in BlendingCurveList)
            {
                if(model.ItemIndex ==0)
                {
                    model.DisplayValue = LanguageUtils.GetLanguageText("O_PJ_Blend_UB_Disable");
                }
                else if (model.ItemIndex == 1)
                {
                    model.DisplayValue = LanguageUtils.GetLanguageText("O_PJ_Blend_UB_Gamma");
                }
                else if (model.ItemIndex == 2)
                {
                    model.DisplayValue = LanguageUtils.GetLanguageText("O_PJ_Blend_UB_Curve");
                }
            }
        }

        /// <summary>
        /// A null or empty array throws ArgumentNullException before any decoding is attempted.
        /// </summary>
        private System.Drawing.Bitmap Load16BitGrayPng(byte[] pngBytes)
        {
            if (pngBytes == null || pngBytes.Length == 0)
                throw new ArgumentNullException(nameof(pngBytes), "PNG file is NULL");

            // The image is copied into a new Bitmap before the stream and source image are
            // disposed, so the result does not depend on the closed stream.
            using (var ms = new MemoryStream(pngBytes))
            using (var img = System.Drawing.Image.FromStream(ms))
            {
                return new System.Drawing.Bitmap(img);
            }
        }


        /// <summary>
        /// Rereads the baseline history data from the projector for the current reloadRoundType. It
        /// does nothing without a controller.
        /// </summary>
        private void dls()
        {
            if (pjController != null)
            {
                Utilities.Utilities.GetIIARmiaGeoEBBLMaunalData(_ebAdjustDataHistory, pjController, reloadRoundType);
            }
        }
    }
}
