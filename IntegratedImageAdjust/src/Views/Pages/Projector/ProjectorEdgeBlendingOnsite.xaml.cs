/*
 * Drives the on-site edge-blending page. It wires together four side area pages (left, upper,
 * right, lower), a central blending panel taken from the app's services, and the black-level page
 * found inside the right floating window, then copies the view model's adjust data, gamma values,
 * history and colors into each of them. The first pass of InitData builds the area pages, and
 * RefreshPage, SetSelectionChange, SetControlModeValue, AreaPageGammaViewChange and
 * SetMidPanelBgImage all rely on those pages afterwards. The view model's IsInit flag is held true
 * while data is applied, so SetMidPanelBgImage does not start image processing partway through.
 * Blend-curve selections are kept in step across sides through the recorded old values, the
 * isUpdate guard and AllChanged.
 */
#region

using LorviZa.Common;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.Projector;
using LorviZa.ViewModels.ProjectorOnsite;
using LorviZa.Views.Windows;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using GarvoLio.Enumeration;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Service;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Wpf.Ui.Appearance;
using CommonEnum = LorviZa.Common.CommonEnum;
using MessageBox = System.Windows.MessageBox;

#endregion

// ReSharper disable RedundantBoolCompare

namespace LorviZa.Views.Pages.Projector;

/// <summary>
/// ProjectorEdgeBlendingOnsite.xaml の相互作用ロジック
/// </summary>
public partial class ProjectorEdgeBlendingOnsite : Page
{
    /// <summary>
    /// Created in the constructor and bound as the page's DataContext, so the XAML bindings and
    /// this code-behind work on the same instance.
    /// </summary>
    public ProjectorEdgeBlendingOnsiteViewModel _viewModel;

    /// <summary>
    /// 描画領域LEFT関連アイテム
    /// </summary>
    private ProjectorEbAdjustAreaOnsite leftPage;

    /// <summary>
    /// 描画領域UPPER関連アイテム
    /// </summary>
    private ProjectorEbAdjustAreaOnsite upperPage;

    /// <summary>
    /// 描画領域RIGHT関連アイテム
    /// </summary>
    private ProjectorEbAdjustAreaOnsite rightPage;

    /// <summary>
    /// 描画領域LOWER関連アイテム
    /// </summary>
    private ProjectorEbAdjustAreaOnsite lowerPage;

    /// <summary>
    /// 中央エッジブレンディング　パネル
    /// </summary>
    private ProjectorEdgeBlendingPanelOnsite projectorEdgeBlendingPanel;

    /// <summary>
    /// Resolved from the app's services only on the first-load path, and only when the selected
    /// device is a projector that is not a 3D object. Later loads reuse whatever was stored, and
    /// the null-conditional call there skips showing the panel when it was never set.
    /// </summary>
    private GeomtryPage geomtryPage;

    /// <summary>
    /// PRJファイルを入力データ
    /// </summary>
    private bool isPrjFileInputData;

    /// <summary>
    /// Scratch map that SetMidPanelBgImage clears and refills on every call, so nothing in it lasts
    /// from one call to the next.
    /// </summary>
    private readonly Dictionary<CommonEnum.EdgeBlendingFrameType, (bool, bool)> setMiddleImage =
        new Dictionary<CommonEnum.EdgeBlendingFrameType, (bool, bool)>();

    /// <summary>
    /// Set only on the first-load path, from the floating window's ShowDeviceId. The later-load
    /// path and the reset and reload buttons all look up the projector object through this id.
    /// </summary>
    private string _objectId = string.Empty;

    /// <summary>
    /// Last blend-curve selection recorded for each side, with -1 meaning nothing has been recorded
    /// yet. A recorded 0 marks a side that starts a spreading change in SetSelectionChange and
    /// follows such a change in AllChanged.
    /// </summary>
    private int leftOldSelectValue = -1;
    private int upperOldSelectValue = -1;
    private int rightOldSelectValue = -1;
    private int lowerOldSelectValue = -1;
    /// <summary>
    /// Holds the side that started the latest AllChanged call, cast from the frame enum, and is -1
    /// before the first call. It keeps its value after AllChanged returns, so a later direct choice
    /// of 1 on any side is still compared against that last origin in UserBlendingCurveChange.
    /// </summary>
    private int originChange = -1;

    /// <summary>
    /// Starts true. SetSelectionChange clears it only while AllChanged is running, so any
    /// SetSelectionChange call that arrives during that time does nothing and leaves isChanged
    /// untouched.
    /// </summary>
    private bool isUpdate = true;

    /// <summary>
    /// The view model is built before the panel callback is assigned, because the callback is set
    /// through the view model's edgeBlendingPanel. The panel itself is fetched here and fetched
    /// again on every Loaded event.
    /// </summary>
    public ProjectorEdgeBlendingOnsite()
    {
        // Created with new instead of being taken from the services, so each page instance gets
        // its own view model.
        _viewModel = new ProjectorEdgeBlendingOnsiteViewModel();

        //EdgeBlendingOnsite
        this.projectorEdgeBlendingPanel = App.GetService<ProjectorEdgeBlendingPanelOnsite>();
        // The panel's value updates are routed to SelectViewModel. This needs the area pages,
        // which exist only after InitData.
        this._viewModel.edgeBlendingPanel.UpdateEdgeBlendingValue = this.SelectViewModel;
        // DataContext is set before InitializeComponent, so the bindings in the XAML resolve
        // against the view model as soon as the element tree is built.
        DataContext = _viewModel;
        InitializeComponent();
    }

    /// <summary>
    /// The four area pages must already exist, since they are created by the first InitData pass.
    /// isUndo is passed on so undo keeps the current geometry state instead of re-reading it from
    /// the projector.
    /// </summary>
    public void RefreshPage(bool isUndo = false)
    {
        // When the view model or panel is missing, the error goes to the log through an exception
        // that is thrown and caught here, and the page is left as it was.
        if (this._viewModel == null || this.projectorEdgeBlendingPanel == null)
        {
            try
            {
                throw new InvalidOperationException(
                    DebugInfo.FormatMessage(@"_viewModel/projectorEdgeBlendingPanel is null"));
            }
            catch (Exception ex)
            {
                LogUtils.Error(ex);
                return;
            }
        }
        //PRJファイルを入力データ
        this.isPrjFileInputData = true;



        // IsInit stays true while the data is fetched and applied, which keeps SetMidPanelBgImage
        // from starting image processing halfway through.
        this._viewModel.IsInit = true;
        // This runs before any of the copying below. Each later step reads the view model's
        // _ebAdjustData and history only after this call has filled them.
        this._viewModel.GetInitData(isUndo);

        //描画領域ページ
        this._viewModel.ViewModelLoaded();

        // Each area page receives only its own side's location. All four share the single gamma
        // object below.
        this.leftPage.ebAdjustData.EbLocationL = this._viewModel._ebAdjustData.EbLocationL;
        this.upperPage.ebAdjustData.EbLocationT = this._viewModel._ebAdjustData.EbLocationT;
        this.rightPage.ebAdjustData.EbLocationR = this._viewModel._ebAdjustData.EbLocationR;
        this.lowerPage.ebAdjustData.EbLocationB = this._viewModel._ebAdjustData.EbLocationB;

        this.leftPage.ebAdjustData.EbGamma = this._viewModel._ebAdjustData.EbGamma;
        this.upperPage.ebAdjustData.EbGamma = this._viewModel._ebAdjustData.EbGamma;
        this.rightPage.ebAdjustData.EbGamma = this._viewModel._ebAdjustData.EbGamma;
        this.lowerPage.ebAdjustData.EbGamma = this._viewModel._ebAdjustData.EbGamma;

        // In this path the panel takes the view model's data object itself. The reload path in
        // InitData instead copies the location fields into the panel's existing instance.
        this.projectorEdgeBlendingPanel._ebAdjustData = this._viewModel._ebAdjustData;
        // The panel keeps the view model's history object itself rather than copied fields, so
        // both sides see the same history.
        this.projectorEdgeBlendingPanel.edgeBlendBLDataHistory = this._viewModel._ebAdjustDataHistory;

        // Slots 0 to 4 of _gammaList hold left, upper, right, lower and GammaF, in that order.
        // InitData writes the same slots per side.
        this.projectorEdgeBlendingPanel._gammaList[0] = this._viewModel._ebAdjustData.EbGamma.GammaL;
        this.projectorEdgeBlendingPanel._gammaList[1] = this._viewModel._ebAdjustData.EbGamma.GammaT;
        this.projectorEdgeBlendingPanel._gammaList[2] = this._viewModel._ebAdjustData.EbGamma.GammaR;
        this.projectorEdgeBlendingPanel._gammaList[3] = this._viewModel._ebAdjustData.EbGamma.GammaB;
        this.projectorEdgeBlendingPanel._gammaList[4] = this._viewModel._ebAdjustData.EbGamma.GammaF;

        //ブレンディング領域ページ
        this.leftPage.SetMidPanelBgImage = this.SetMidPanelBgImage;
        this.upperPage.SetMidPanelBgImage = this.SetMidPanelBgImage;
        this.rightPage.SetMidPanelBgImage = this.SetMidPanelBgImage;
        this.lowerPage.SetMidPanelBgImage = this.SetMidPanelBgImage;
        // The blend data is loaded into the black-level page before the mid points are reset and
        // the adjustment points are read back.
        this.LoadedEdgeBlendingBLData(this._viewModel._ebAdjustData, isUndo);
        this.projectorEdgeBlendingPanel.ResetMidPoints();
        this.projectorEdgeBlendingPanel.GetAdjustmentPointsValueForMovePoint();

        //描画範囲のエリア関連
        this.projectorEdgeBlendingPanel.SetEdgeBlendingAreaEnable(CommonEnum.EdgeBlendingFrameType.LeftFrame,
            this._viewModel.IsEbEnable && this._viewModel.IsShowLeft,
            this._viewModel.blackLevelOnsitePage._vm.IsShowAdjustmentPoint,
            this._viewModel.IsShowMarkers,
            this._viewModel.blackLevelOnsitePage._vm.GeometryChecked,
            this._viewModel.blackLevelOnsitePage._vm.LeftFreeShapChecked,
            this._viewModel.blackLevelOnsitePage._vm.IsShowAdjustmentPoint
                ? this._viewModel.blackLevelOnsitePage._vm.MarkersChecked
                : true);

        // The upper call has the same form as the left one above, and so do the right and lower
        // calls. Each passes whether its side is both enabled and shown, the adjustment-point and
        // marker flags, the geometry state and that side's free-shape state. When adjustment
        // points are hidden, the last argument is true whatever MarkersChecked holds.
        this.projectorEdgeBlendingPanel.SetEdgeBlendingAreaEnable(CommonEnum.EdgeBlendingFrameType.UpperFrame,
            this._viewModel.IsEbEnable && this._viewModel.IsShowUpper,
            this._viewModel.blackLevelOnsitePage._vm.IsShowAdjustmentPoint,
            this._viewModel.IsShowMarkers,
            this._viewModel.blackLevelOnsitePage._vm.GeometryChecked,
            this._viewModel.blackLevelOnsitePage._vm.UpperFreeShapChecked,
            this._viewModel.blackLevelOnsitePage._vm.IsShowAdjustmentPoint
                ? this._viewModel.blackLevelOnsitePage._vm.MarkersChecked
                : true);

        this.projectorEdgeBlendingPanel.SetEdgeBlendingAreaEnable(CommonEnum.EdgeBlendingFrameType.RightFrame,
            this._viewModel.IsEbEnable && this._viewModel.IsShowRight,
            this._viewModel.blackLevelOnsitePage._vm.IsShowAdjustmentPoint,
            this._viewModel.IsShowMarkers,
            this._viewModel.blackLevelOnsitePage._vm.GeometryChecked,
            this._viewModel.blackLevelOnsitePage._vm.RightFreeShapChecked,
            this._viewModel.blackLevelOnsitePage._vm.IsShowAdjustmentPoint
                ? this._viewModel.blackLevelOnsitePage._vm.MarkersChecked
                : true);

        this.projectorEdgeBlendingPanel.SetEdgeBlendingAreaEnable(CommonEnum.EdgeBlendingFrameType.LowerFrame,
            this._viewModel.IsEbEnable && this._viewModel.IsShowLower,
            this._viewModel.blackLevelOnsitePage._vm.IsShowAdjustmentPoint,
            this._viewModel.IsShowMarkers,
            this._viewModel.blackLevelOnsitePage._vm.GeometryChecked,
            this._viewModel.blackLevelOnsitePage._vm.LowerFreeShapChecked,
            this._viewModel.blackLevelOnsitePage._vm.IsShowAdjustmentPoint
                ? this._viewModel.blackLevelOnsitePage._vm.MarkersChecked
                : true);




        // Slot 0 is the non-overlapped color and slot 1 is the outer border. Slots 2 to 5 are the
        // left, upper, right and lower borders. The byte cast keeps only the low 8 bits, so 256
        // would become 0.
        var viewModel = this._viewModel.blackLevelOnsitePage._vm;
        this.projectorEdgeBlendingPanel.RmiaColorRGBArray[0].R = (byte)viewModel.NonOverlappedRValue;
        this.projectorEdgeBlendingPanel.RmiaColorRGBArray[0].G = (byte)viewModel.NonOverlappedGValue;
        this.projectorEdgeBlendingPanel.RmiaColorRGBArray[0].B = (byte)viewModel.NonOverlappedBValue;
        this.projectorEdgeBlendingPanel.RmiaColorRGBArray[1].R = (byte)viewModel.BackBorderRValue;
        this.projectorEdgeBlendingPanel.RmiaColorRGBArray[1].G = (byte)viewModel.BackBorderGValue;
        this.projectorEdgeBlendingPanel.RmiaColorRGBArray[1].B = (byte)viewModel.BackBorderBValue;
        this.projectorEdgeBlendingPanel.RmiaColorRGBArray[2].R = (byte)viewModel.BackBorderRValueLeft;
        this.projectorEdgeBlendingPanel.RmiaColorRGBArray[2].G = (byte)viewModel.BackBorderGValueLeft;
        this.projectorEdgeBlendingPanel.RmiaColorRGBArray[2].B = (byte)viewModel.BackBorderBValueLeft;
        this.projectorEdgeBlendingPanel.RmiaColorRGBArray[3].R = (byte)viewModel.BackBorderRValueUpper;
        this.projectorEdgeBlendingPanel.RmiaColorRGBArray[3].G = (byte)viewModel.BackBorderGValueUpper;
        this.projectorEdgeBlendingPanel.RmiaColorRGBArray[3].B = (byte)viewModel.BackBorderBValueUpper;
        this.projectorEdgeBlendingPanel.RmiaColorRGBArray[4].R = (byte)viewModel.BackBorderRValueRight;
        this.projectorEdgeBlendingPanel.RmiaColorRGBArray[4].G = (byte)viewModel.BackBorderGValueRight;
        this.projectorEdgeBlendingPanel.RmiaColorRGBArray[4].B = (byte)viewModel.BackBorderBValueRight;
        this.projectorEdgeBlendingPanel.RmiaColorRGBArray[5].R = (byte)viewModel.BackBorderRValueLower;
        this.projectorEdgeBlendingPanel.RmiaColorRGBArray[5].G = (byte)viewModel.BackBorderGValueLower;
        this.projectorEdgeBlendingPanel.RmiaColorRGBArray[5].B = (byte)viewModel.BackBorderBValueLower;
        // Once this is cleared, calls from the area pages into SetMidPanelBgImage are no longer
        // skipped.
        this._viewModel.IsInit = false;

        //RmiaModel
        this.projectorEdgeBlendingPanel.RefreshPage();
        // This refreshes the current content through the hosting navigation service. The
        // isPrjFileInputData flag set at the top is still true for the next Loaded handler run,
        // which clears it.
        NavigationService.Refresh();
    }

    //SourceおよびResolutionの初期化完了時
    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        // Any earlier registration is removed first, so reloading the page does not register this
        // recipient twice for the same token.
        WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ImportPrjEnd);
        // When the PRJ import ends, the page is rebuilt from the imported data through
        // RefreshPage.
        WeakReferenceMessenger.Default.Register<object, string, string>(this, MessageToken.ImportPrjEnd,
            (o, p) => { RefreshPage(); });

        // The panel reference is fetched again from the services on every load and replaces the
        // one stored by the constructor.
        this.projectorEdgeBlendingPanel = App.GetService<ProjectorEdgeBlendingPanelOnsite>();

        // When the services hold no panel, the handler logs the error and stops before any data is
        // loaded and before the marker bar is recalculated.
        if (this.projectorEdgeBlendingPanel != null)
        {
            // Loading passes false here. The reset button passes true after it has written a new
            // image.
            this.projectorEdgeBlendingPanel.SetBackgroundImage(false);
        }
        else
        {
            try
            {
                throw new InvalidOperationException(
                    DebugInfo.FormatMessage(@"projectorEdgeBlendingPanel is null"));
            }
            catch (Exception ex)
            {
                LogUtils.Error(ex);
                return;
            }
        }

        //入力Prjデータ場合
        if (isPrjFileInputData == false)
        {
            //前回登録データを取得する
            this.InitData();
        }

        // The flag is cleared after one use, so only the Loaded event right after RefreshPage
        // skips InitData.
        this.isPrjFileInputData = false;



        //バーを再計算する
        if (this._viewModel != null && this._viewModel.blackLevelOnsitePage != null)
        {
            // Setting false first and then the stored value forces a change even when
            // MarkersChecked already equals the value, so the bar is recalculated on every load.
            var value = this._viewModel._ebAdjustDataHistory.EbSetting.BlackLevelMarker;
            this._viewModel.blackLevelOnsitePage._vm.MarkersChecked = false;
            this._viewModel.blackLevelOnsitePage._vm.MarkersChecked = value;
        }
    }

    /// <summary>
    /// There are three paths. A reload applies fresh data to one side or to all sides. A first
    /// load, where the black-level page is not yet known, builds the four area pages and shows the
    /// panel. Any later load only re-applies the orientation and scale and shows the panel again.
    /// </summary>
    public void InitData()
    {
        // This is the same log-and-return guard used by RefreshPage. Nothing on the page changes
        // when it trips.
        if (this._viewModel == null || this.projectorEdgeBlendingPanel == null)
        {
            try
            {
                throw new InvalidOperationException(
                    DebugInfo.FormatMessage(@"_viewModel/projectorEdgeBlendingPanel is null"));
            }
            catch (Exception ex)
            {
                LogUtils.Error(ex);
                return;
            }
        }

        // reloadData is read here but not cleared in this method. Only reloadRoundType is put back
        // to ALL at the end.
        if (this._viewModel.reloadData)
        {
            /*エッジブレンディング、ブラックレベルはリロード後、handleErr:-2147220977発生する問題が解決していません。一時的に不要な画面再描画を省略する、今後はリロード後の再読み込みの最適化を加速してください。*/
            if (this._viewModel.blackLevelOnsitePage == null)
            {
                // The black-level page is found through the right floating window's nested
                // content. Each cast with as yields null if the layout holds a different page.
                var rightFloatWin = App.GetService<RightFloatingWindow>();
                this._viewModel.blackLevelOnsitePage =
                    ((rightFloatWin.WorkAreaRight.Content as ProjectorSettingPage)
                        .RootFrame.Content as ProjectorBlendingOnsite)
                    .BlackLevel.Content as ProjectorBlackLevelOnsite;
            }

            // In both the reload and first-load paths, InitPj runs before IsInit is raised and
            // before GetInitData fetches the data.
            this._viewModel.InitPj();
            // Raising IsInit before the fetch means area-page calls into SetMidPanelBgImage are
            // ignored until IsInit is lowered again after the colors are copied.
            this._viewModel.IsInit = true;
            this._viewModel.GetInitData();

            // Only the side named by reloadRoundType gets its location and gamma replaced. With
            // ALL, no side-specific value is copied here.
            switch (this._viewModel.reloadRoundType)
            {
                case CommonEnum.EdgeBlendingFrameType.LeftFrame:
                    this.leftPage.ebAdjustData.EbLocationL = this._viewModel._ebAdjustData.EbLocationL;
                    this.leftPage.ebAdjustData.EbGamma = this._viewModel._ebAdjustData.EbGamma;
                    this.projectorEdgeBlendingPanel._gammaList[0] = this._viewModel._ebAdjustData.EbGamma.GammaL;
                    break;
                case CommonEnum.EdgeBlendingFrameType.UpperFrame:
                    this.upperPage.ebAdjustData.EbLocationT = this._viewModel._ebAdjustData.EbLocationT;
                    this.upperPage.ebAdjustData.EbGamma = this._viewModel._ebAdjustData.EbGamma;
                    this.projectorEdgeBlendingPanel._gammaList[1] = this._viewModel._ebAdjustData.EbGamma.GammaT;
                    break;
                case CommonEnum.EdgeBlendingFrameType.RightFrame:
                    this.rightPage.ebAdjustData.EbLocationR = this._viewModel._ebAdjustData.EbLocationR;
                    this.rightPage.ebAdjustData.EbGamma = this._viewModel._ebAdjustData.EbGamma;
                    this.projectorEdgeBlendingPanel._gammaList[2] = this._viewModel._ebAdjustData.EbGamma.GammaR;
                    break;
                case CommonEnum.EdgeBlendingFrameType.LowerFrame:
                    this.lowerPage.ebAdjustData.EbLocationB = this._viewModel._ebAdjustData.EbLocationB;
                    this.lowerPage.ebAdjustData.EbGamma = this._viewModel._ebAdjustData.EbGamma;
                    this.projectorEdgeBlendingPanel._gammaList[3] = this._viewModel._ebAdjustData.EbGamma.GammaB;
                    break;
            }

            this._viewModel.ViewModelLoaded();

            // Every location and black-level field is copied one by one into the panel's existing
            // data and history objects, so the panel keeps its own instances.
            this.projectorEdgeBlendingPanel._ebAdjustData.EbLocationL = this._viewModel._ebAdjustData.EbLocationL;
            this.projectorEdgeBlendingPanel._ebAdjustData.BlLocationL = this._viewModel._ebAdjustData.BlLocationL;
            this.projectorEdgeBlendingPanel._ebAdjustData.EbLocationT = this._viewModel._ebAdjustData.EbLocationT;
            this.projectorEdgeBlendingPanel._ebAdjustData.BlLocationT = this._viewModel._ebAdjustData.BlLocationT;
            this.projectorEdgeBlendingPanel._ebAdjustData.EbLocationR = this._viewModel._ebAdjustData.EbLocationR;
            this.projectorEdgeBlendingPanel._ebAdjustData.BlLocationR = this._viewModel._ebAdjustData.BlLocationR;
            this.projectorEdgeBlendingPanel._ebAdjustData.EbLocationB = this._viewModel._ebAdjustData.EbLocationB;
            this.projectorEdgeBlendingPanel._ebAdjustData.BlLocationB = this._viewModel._ebAdjustData.BlLocationB;
            this.projectorEdgeBlendingPanel.edgeBlendBLDataHistory.EbLocationL =
                this._viewModel._ebAdjustDataHistory.EbLocationL;
            this.projectorEdgeBlendingPanel.edgeBlendBLDataHistory.BlLocationL =
                this._viewModel._ebAdjustDataHistory.BlLocationL;
            this.projectorEdgeBlendingPanel.edgeBlendBLDataHistory.EbLocationT =
                this._viewModel._ebAdjustDataHistory.EbLocationT;
            this.projectorEdgeBlendingPanel.edgeBlendBLDataHistory.BlLocationT =
                this._viewModel._ebAdjustDataHistory.BlLocationT;
            this.projectorEdgeBlendingPanel.edgeBlendBLDataHistory.EbLocationR =
                this._viewModel._ebAdjustDataHistory.EbLocationR;
            this.projectorEdgeBlendingPanel.edgeBlendBLDataHistory.BlLocationR =
                this._viewModel._ebAdjustDataHistory.BlLocationR;
            this.projectorEdgeBlendingPanel.edgeBlendBLDataHistory.EbLocationB =
                this._viewModel._ebAdjustDataHistory.EbLocationB;
            this.projectorEdgeBlendingPanel.edgeBlendBLDataHistory.BlLocationB =
                this._viewModel._ebAdjustDataHistory.BlLocationB;
            // This is called without isUndo. The black-level page therefore queries the projector
            // again for the geometry state, and it sets each side's link flag after that side's
            // colors.
            this.LoadedEdgeBlendingBLData(this._viewModel._ebAdjustData);
            this.projectorEdgeBlendingPanel.ResetMidPoints();
            this.projectorEdgeBlendingPanel.GetAdjustmentPointsValueForMovePoint();
        }
        else if (this._viewModel.blackLevelOnsitePage == null)
        {
            // First-load path. The black-level page is looked up the same way as in the reload
            // path, but without a null check here, because this branch is entered only when it is
            // still unset.
            var rightFloatWin = App.GetService<RightFloatingWindow>();
            this._viewModel.blackLevelOnsitePage =
                ((rightFloatWin.WorkAreaRight.Content as ProjectorSettingPage)
                    .RootFrame.Content as ProjectorBlendingOnsite)
                .BlackLevel.Content as ProjectorBlackLevelOnsite;

            this._viewModel.InitPj();
            this._viewModel.IsInit = true;
            this._viewModel.GetInitData();
            // All four area pages are created over the same _ebAdjustData instance.
            this.leftPage = new ProjectorEbAdjustAreaOnsite(CommonEnum.EdgeBlendingFrameType.LeftFrame,
                this._viewModel._ebAdjustData);
            this.upperPage = new ProjectorEbAdjustAreaOnsite(CommonEnum.EdgeBlendingFrameType.UpperFrame,
                this._viewModel._ebAdjustData);
            this.rightPage = new ProjectorEbAdjustAreaOnsite(CommonEnum.EdgeBlendingFrameType.RightFrame,
                this._viewModel._ebAdjustData);
            this.lowerPage = new ProjectorEbAdjustAreaOnsite(CommonEnum.EdgeBlendingFrameType.LowerFrame,
                this._viewModel._ebAdjustData);


            //ブレンディング領域ページ
            this.leftPage.SetMidPanelBgImage = this.SetMidPanelBgImage;
            this.upperPage.SetMidPanelBgImage = this.SetMidPanelBgImage;
            this.rightPage.SetMidPanelBgImage = this.SetMidPanelBgImage;
            this.lowerPage.SetMidPanelBgImage = this.SetMidPanelBgImage;

            /*blackLevelOnsitePage移し位置からここに至る*/
            //RmiaModel対応
            this._viewModel.blackLevelOnsitePage._vm.IsShowAdjustmentPoint =
                this._viewModel.blackLevelOnsitePage._vm.pjController.EdgeBlendingController
                    .IsSupportProjectorEBBL_BLACK_BORDER_AREA_FREE_SHAPE();
            // Together with the assignment above and the one below, these flags come from the
            // projector's capability queries. Free-shape border support decides whether adjustment
            // points are shown, black-level area support decides geometry, and border-level
            // support decides the border-level visibility.
            this._viewModel.blackLevelOnsitePage._vm.IsShowGeometry =
                this._viewModel.blackLevelOnsitePage._vm.pjController.EdgeBlendingController
                    .IsSupportProjectorEBBL_BLACK_LEVEL_AREA();
            this._viewModel.blackLevelOnsitePage._vm.IsShowBlackBorderLevel =
                this._viewModel.blackLevelOnsitePage._vm.pjController.EdgeBlendingController
                    .IsSupportProjectorEBBL_BLACK_BORDER_LEVEL()
                    ? Visibility.Visible
                    : Visibility.Collapsed;

            // The panel receives the same geometry and adjustment-point flags before it is shown
            // further down.
            this.projectorEdgeBlendingPanel.IsShowGeometry =
                this._viewModel.blackLevelOnsitePage._vm.IsShowGeometry;
            this.projectorEdgeBlendingPanel.IsShowAdjustmentPoints =
                this._viewModel.blackLevelOnsitePage._vm.IsShowAdjustmentPoint;
            //プロジェクターを選択する時、処理が入る
            var win = App.GetService<RightFloatingWindowViewModel>();
            if (win != null)
            {
                // The panel is shown only for a selected projector that is not a 3D object and
                // only when GeomtryPage resolves. Otherwise _objectId keeps the selected id but
                // nothing is shown.
                this._objectId = win.ShowDeviceId;

                if (!string.IsNullOrEmpty(this._objectId))
                {
                    // GetObject can return any object type. The pattern match both filters for
                    // projectors and binds the typed variable used in the 3D check.
                    var obj = MasterDataManager.Default.GetObject(this._objectId);
                    if (obj is ProjectorObject projectorObject && projectorObject.Is3DObject == false)
                    {
                        //プロジェクターが処理されて、geometryPageも処理する。
                        this.geomtryPage = App.GetService<GeomtryPage>();
                        if (this.geomtryPage != null)
                        {
                            // The panel shares instances the same way as in RefreshPage: it holds
                            // the view model's data and history objects, not copies of them.
                            this.projectorEdgeBlendingPanel._ebAdjustData = this._viewModel._ebAdjustData;
                            this.projectorEdgeBlendingPanel.edgeBlendBLDataHistory =
                                this._viewModel._ebAdjustDataHistory;
                            // SetObjectId runs before ShowPanel, so the panel already has its
                            // projector's id when it is displayed.
                            this.projectorEdgeBlendingPanel.SetObjectId(this._objectId);
                            this.geomtryPage.ShowPanel(this.projectorEdgeBlendingPanel);
                        }
                    }
                }
            }

            // The frames get their content before ViewModelLoaded runs and before the blend data
            // is loaded.
            this.UpperFrame.Content = this.upperPage;
            this.LeftFrame.Content = this.leftPage;
            this.LowerFrame.Content = this.lowerPage;
            this.RightFrame.Content = this.rightPage;
            this._viewModel.ViewModelLoaded();
            //エッジプレンブディング
            this.LoadedEdgeBlendingBLData(this._viewModel._ebAdjustData);

            //前の選択値記録
            this.leftOldSelectValue = ((ProjectorEbAdjustAreaOnsiteViewModel)this.leftPage.DataContext).SelectValue;
            // These recorded values, taken from the area view models' SelectValue right after
            // loading, are what SetSelectionChange later compares against when deciding whether a
            // change spreads through AllChanged.
            this.upperOldSelectValue = ((ProjectorEbAdjustAreaOnsiteViewModel)this.upperPage.DataContext).SelectValue;
            this.rightOldSelectValue = ((ProjectorEbAdjustAreaOnsiteViewModel)this.rightPage.DataContext).SelectValue;
            this.lowerOldSelectValue = ((ProjectorEbAdjustAreaOnsiteViewModel)this.lowerPage.DataContext).SelectValue;

            this.projectorEdgeBlendingPanel.GetAdjustmentPointsValueForMovePoint();

            //描画範囲のエリア関連
            this.projectorEdgeBlendingPanel.SetEdgeBlendingAreaEnable(CommonEnum.EdgeBlendingFrameType.LeftFrame,
                this._viewModel.IsEbEnable && this._viewModel.IsShowLeft,
                this._viewModel.blackLevelOnsitePage._vm.IsShowAdjustmentPoint,
                this._viewModel.IsShowMarkers,
                this._viewModel.blackLevelOnsitePage._vm.GeometryChecked,
                this._viewModel.blackLevelOnsitePage._vm.LeftFreeShapChecked,
                this._viewModel.blackLevelOnsitePage._vm.IsShowAdjustmentPoint
                    ? this._viewModel.blackLevelOnsitePage._vm.MarkersChecked
                    : true);

            // These side calls repeat the argument pattern used in RefreshPage, reading the same
            // black-level view model flags.
            this.projectorEdgeBlendingPanel.SetEdgeBlendingAreaEnable(CommonEnum.EdgeBlendingFrameType.UpperFrame,
                this._viewModel.IsEbEnable && this._viewModel.IsShowUpper,
                this._viewModel.blackLevelOnsitePage._vm.IsShowAdjustmentPoint,
                this._viewModel.IsShowMarkers,
                this._viewModel.blackLevelOnsitePage._vm.GeometryChecked,
                this._viewModel.blackLevelOnsitePage._vm.UpperFreeShapChecked,
                this._viewModel.blackLevelOnsitePage._vm.IsShowAdjustmentPoint
                    ? this._viewModel.blackLevelOnsitePage._vm.MarkersChecked
                    : true);

            this.projectorEdgeBlendingPanel.SetEdgeBlendingAreaEnable(CommonEnum.EdgeBlendingFrameType.RightFrame,
                this._viewModel.IsEbEnable && this._viewModel.IsShowRight,
                this._viewModel.blackLevelOnsitePage._vm.IsShowAdjustmentPoint,
                this._viewModel.IsShowMarkers,
                this._viewModel.blackLevelOnsitePage._vm.GeometryChecked,
                this._viewModel.blackLevelOnsitePage._vm.RightFreeShapChecked,
                this._viewModel.blackLevelOnsitePage._vm.IsShowAdjustmentPoint
                    ? this._viewModel.blackLevelOnsitePage._vm.MarkersChecked
                    : true);

            this.projectorEdgeBlendingPanel.SetEdgeBlendingAreaEnable(CommonEnum.EdgeBlendingFrameType.LowerFrame,
                this._viewModel.IsEbEnable && this._viewModel.IsShowLower,
                this._viewModel.blackLevelOnsitePage._vm.IsShowAdjustmentPoint,
                this._viewModel.IsShowMarkers,
                this._viewModel.blackLevelOnsitePage._vm.GeometryChecked,
                this._viewModel.blackLevelOnsitePage._vm.LowerFreeShapChecked,
                this._viewModel.blackLevelOnsitePage._vm.IsShowAdjustmentPoint
                    ? this._viewModel.blackLevelOnsitePage._vm.MarkersChecked
                    : true);
        }
        else
        {
            // Later-load path. The orientation and scale are applied again only when _objectId
            // resolves to a projector. For example, a Landscape_Flipped projector sets FlipAngle
            // to 180.
            if (MasterDataManager.Default.GetObject(this._objectId) is ProjectorObject projectorObject)
            {
                // Each image direction maps to a rotation in degrees. A direction not listed
                // leaves FlipAngle unchanged.
                switch (projectorObject.ProjectorInfo.ImageDirection)
                {
                    case ImageDirectionTypes.Landscape:
                        this.projectorEdgeBlendingPanel._viewModel.FlipAngle = 0;
                        break;
                    case ImageDirectionTypes.Landscape_Flipped:
                        this.projectorEdgeBlendingPanel._viewModel.FlipAngle = 180;
                        break;
                    case ImageDirectionTypes.Portrait_Clockwise:
                        this.projectorEdgeBlendingPanel._viewModel.FlipAngle = 90;
                        break;
                    case ImageDirectionTypes.Portrait_Counterclockwise:
                        this.projectorEdgeBlendingPanel._viewModel.FlipAngle = 270;
                        break;
                }

                // The panel takes the project's manual scale and then reapplies it.
                this.projectorEdgeBlendingPanel._viewModel.Scale = ProjectManager.GetInstance().ManualAdjustScale;
                // ResetScale runs after Scale is assigned, so the panel applies the project's
                // current manual scale rather than the one it held before.
                this.projectorEdgeBlendingPanel.ResetScale();
            }

            // geomtryPage is still null when the first load found no projector that was not a 3D
            // object, and in that case no panel is shown.
            this.geomtryPage?.ShowPanel(this.projectorEdgeBlendingPanel);
        }

        /*blackLevelOnsitePage移し位置からここに至る*/
        var viewModel = this._viewModel.blackLevelOnsitePage._vm;
        // This block runs after all three paths and needs the black-level page. The reload and
        // first-load paths look that page up whenever it is still unset.
        this.projectorEdgeBlendingPanel.RmiaColorRGBArray[0].R = (byte)viewModel.NonOverlappedRValue;
        this.projectorEdgeBlendingPanel.RmiaColorRGBArray[0].G = (byte)viewModel.NonOverlappedGValue;
        this.projectorEdgeBlendingPanel.RmiaColorRGBArray[0].B = (byte)viewModel.NonOverlappedBValue;
        this.projectorEdgeBlendingPanel.RmiaColorRGBArray[1].R = (byte)viewModel.BackBorderRValue;
        this.projectorEdgeBlendingPanel.RmiaColorRGBArray[1].G = (byte)viewModel.BackBorderGValue;
        this.projectorEdgeBlendingPanel.RmiaColorRGBArray[1].B = (byte)viewModel.BackBorderBValue;
        this.projectorEdgeBlendingPanel.RmiaColorRGBArray[2].R = (byte)viewModel.BackBorderRValueLeft;
        this.projectorEdgeBlendingPanel.RmiaColorRGBArray[2].G = (byte)viewModel.BackBorderGValueLeft;
        this.projectorEdgeBlendingPanel.RmiaColorRGBArray[2].B = (byte)viewModel.BackBorderBValueLeft;
        this.projectorEdgeBlendingPanel.RmiaColorRGBArray[3].R = (byte)viewModel.BackBorderRValueUpper;
        this.projectorEdgeBlendingPanel.RmiaColorRGBArray[3].G = (byte)viewModel.BackBorderGValueUpper;
        this.projectorEdgeBlendingPanel.RmiaColorRGBArray[3].B = (byte)viewModel.BackBorderBValueUpper;
        this.projectorEdgeBlendingPanel.RmiaColorRGBArray[4].R = (byte)viewModel.BackBorderRValueRight;
        this.projectorEdgeBlendingPanel.RmiaColorRGBArray[4].G = (byte)viewModel.BackBorderGValueRight;
        this.projectorEdgeBlendingPanel.RmiaColorRGBArray[4].B = (byte)viewModel.BackBorderBValueRight;
        this.projectorEdgeBlendingPanel.RmiaColorRGBArray[5].R = (byte)viewModel.BackBorderRValueLower;
        this.projectorEdgeBlendingPanel.RmiaColorRGBArray[5].G = (byte)viewModel.BackBorderGValueLower;
        this.projectorEdgeBlendingPanel.RmiaColorRGBArray[5].B = (byte)viewModel.BackBorderBValueLower;

        // As in RefreshPage, IsInit is lowered only after the colors reach the panel.
        this._viewModel.IsInit = false;

        // After the data is applied, only the reloaded side reruns its area load. ALL does nothing
        // here.
        switch (this._viewModel.reloadRoundType)
        {
            case CommonEnum.EdgeBlendingFrameType.LeftFrame:
                this.leftPage.EdgeBlendingAreaLoad();
                break;
            case CommonEnum.EdgeBlendingFrameType.UpperFrame:
                this.upperPage.EdgeBlendingAreaLoad();
                break;
            case CommonEnum.EdgeBlendingFrameType.RightFrame:
                this.rightPage.EdgeBlendingAreaLoad();
                break;
            case CommonEnum.EdgeBlendingFrameType.LowerFrame:
                this.lowerPage.EdgeBlendingAreaLoad();
                break;
            case CommonEnum.EdgeBlendingFrameType.ALL:
                break;
        }

        // The value is reset to ALL, so the next load does not repeat a side-specific reload.
        this._viewModel.reloadRoundType = CommonEnum.EdgeBlendingFrameType.ALL;
    }

    //全デバイスに適用ボタン
    private void ApplyAllDeviceButton_Click(object sender, RoutedEventArgs e)
    {
    }

    /// <summary>
    /// The area pages, panel and recorded selections are left in place, so the next Loaded event
    /// can take the later-load path of InitData.
    /// </summary>
    private void UserControl_Unloaded(object sender, RoutedEventArgs e)
    {
        // Both message registrations are removed so the unloaded page no longer receives them.
        WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ImportPrjEnd);
        WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.FloatingCenterWinShow);
    }

    /// <summary>
    /// Forwards a point dragged on the panel to the area page of the matching side. isStart tells
    /// which end of the area it belongs to. Unlisted frame types are ignored.
    /// </summary>
    public void SelectViewModel(CommonEnum.EdgeBlendingFrameType location, bool isStart, IIAPoint point)
    {
        // Each side passes its own frame type on to SetPosValue, so the area view model receiving
        // the point knows which side it belongs to.
        switch (location)
        {
            case CommonEnum.EdgeBlendingFrameType.LeftFrame:
                this.leftPage._viewModel.SetPosValue(CommonEnum.EdgeBlendingFrameType.LeftFrame, isStart,
                    point);
                break;
            case CommonEnum.EdgeBlendingFrameType.UpperFrame:
                this.upperPage._viewModel.SetPosValue(CommonEnum.EdgeBlendingFrameType.UpperFrame, isStart,
                    point);
                break;
            case CommonEnum.EdgeBlendingFrameType.RightFrame:
                this.rightPage._viewModel.SetPosValue(CommonEnum.EdgeBlendingFrameType.RightFrame, isStart,
                    point);
                break;
            case CommonEnum.EdgeBlendingFrameType.LowerFrame:
                this.lowerPage._viewModel.SetPosValue(CommonEnum.EdgeBlendingFrameType.LowerFrame, isStart,
                    point);
                break;
        }
    }


    /// <summary>
    /// isChanged is set only when isUpdate is true. While AllChanged is writing the other sides'
    /// selections, any reentrant call leaves the change unreported. Selecting 0 always applies to
    /// that side only.
    /// </summary>
    public void SetSelectionChange(CommonEnum.EdgeBlendingFrameType location, int idx, ref bool isChanged)
    {
        // Outside AllChanged, a side's recorded value is updated only when 0 is chosen. For
        // example, a side recorded at 2 that moves to 1 keeps 2 as its recorded value.
        if (isUpdate)
        {
            // Recording 0 lets this side start a spreading change the next time its selection
            // moves, and lets it follow a change started from another side.
            if (idx == 0)
            {
                switch (location)
                {
                    case CommonEnum.EdgeBlendingFrameType.LeftFrame:
                        this.leftOldSelectValue = idx;
                        this.UserBlendingCurveChange(this.leftPage, idx, location);
                        break;
                    case CommonEnum.EdgeBlendingFrameType.UpperFrame:
                        this.upperOldSelectValue = idx;
                        this.UserBlendingCurveChange(this.upperPage, idx, location);
                        break;
                    case CommonEnum.EdgeBlendingFrameType.RightFrame:
                        this.rightOldSelectValue = idx;
                        this.UserBlendingCurveChange(this.rightPage, idx, location);
                        break;
                    case CommonEnum.EdgeBlendingFrameType.LowerFrame:
                        this.lowerOldSelectValue = idx;
                        this.UserBlendingCurveChange(this.lowerPage, idx, location);
                        break;
                }

                isChanged = true;
                return;
            }

            // Example: the left side was recorded at 2 and the user picks 1, so only the left
            // page's gamma and curve visibility change. If the left side was recorded at 0
            // instead, AllChanged updates every enabled side still at 0, the left side included.
            switch (location)
            {
                case CommonEnum.EdgeBlendingFrameType.LeftFrame:
                    // When this side was previously at 0, the new selection spreads to every
                    // enabled side still at 0. isUpdate is cleared around that call to block
                    // recursion.
                    if (this.leftOldSelectValue == 0)
                    {
                        this.isUpdate = false;
                        this.AllChanged(idx, CommonEnum.EdgeBlendingFrameType.LeftFrame);
                        this.isUpdate = true;
                    }
                    else
                    {
                        this.UserBlendingCurveChange(this.leftPage, idx, location);
                    }

                    break;
                case CommonEnum.EdgeBlendingFrameType.UpperFrame:
                    if (this.upperOldSelectValue == 0)
                    {
                        this.isUpdate = false;
                        this.AllChanged(idx, CommonEnum.EdgeBlendingFrameType.UpperFrame);
                        this.isUpdate = true;
                    }
                    else
                    {
                        this.UserBlendingCurveChange(this.upperPage, idx, location);
                    }

                    break;
                case CommonEnum.EdgeBlendingFrameType.RightFrame:
                    if (this.rightOldSelectValue == 0)
                    {
                        this.isUpdate = false;
                        this.AllChanged(idx, CommonEnum.EdgeBlendingFrameType.RightFrame);
                        this.isUpdate = true;
                    }
                    else
                    {
                        this.UserBlendingCurveChange(this.rightPage, idx, location);
                    }

                    break;
                case CommonEnum.EdgeBlendingFrameType.LowerFrame:
                    if (this.lowerOldSelectValue == 0)
                    {
                        this.isUpdate = false;
                        this.AllChanged(idx, CommonEnum.EdgeBlendingFrameType.LowerFrame);
                        this.isUpdate = true;
                    }
                    else
                    {
                        this.UserBlendingCurveChange(this.lowerPage, idx, location);
                    }

                    break;
            }

            // isChanged becomes true even when location is not one of the four sides, because the
            // switch simply matches no case.
            isChanged = true;
        }
    }


    /// <summary>
    /// EbOffig時、Moduleの変更を示す。
    /// </summary>
    /// <param name="idx"></param>
    private void AllChanged(int idx, CommonEnum.EdgeBlendingFrameType location)
    {
        // With no view model, the error is logged and no side is updated, so the recorded values
        // and originChange stay as they were.
        if (this._viewModel == null)
        {
            try
            {
                throw new InvalidOperationException(DebugInfo.FormatMessage(@"_viewModel is null"));
            }
            catch (Exception ex)
            {
                LogUtils.Error(ex);
                return;
            }
        }

        // originChange remembers which side started the change, so UserBlendingCurveChange and the
        // assignments below can treat that side differently.
        this.originChange = (int)location;

        // Only enabled sides that are still at 0 follow the change. Their recorded value is
        // updated before the curve change so it is current.
        if (this.leftOldSelectValue == 0 && this._viewModel._ebAdjustData.EbLocationL.Enable)
        {
            this.leftOldSelectValue = idx;
            this.UserBlendingCurveChange(this.leftPage, idx, CommonEnum.EdgeBlendingFrameType.LeftFrame);

            // When no user curve is active, every side except the origin is put on selection 2,
            // the curve. The origin keeps the selected index.
            if (this._viewModel._ebAdjustData.IsUserCurveActive == false && this.originChange != (int)CommonEnum.EdgeBlendingFrameType.LeftFrame)
            {
                ((ProjectorEbAdjustAreaOnsiteViewModel)this.leftPage.DataContext).SelectValue = 2;
            }
            else
            {
                ((ProjectorEbAdjustAreaOnsiteViewModel)this.leftPage.DataContext).SelectValue = idx;
            }
        }


        // Example, with IsUserCurveActive false and idx 1 started from the left: the left side
        // shows gamma and keeps SelectValue 1, while an enabled upper side at 0 shows the curve
        // and gets SelectValue 2. A disabled side is skipped even when it is recorded at 0.
        if (this.upperOldSelectValue == 0 && this._viewModel._ebAdjustData.EbLocationT.Enable)
        {
            this.upperOldSelectValue = idx;
            this.UserBlendingCurveChange(this.upperPage, idx, CommonEnum.EdgeBlendingFrameType.UpperFrame);

            if (this._viewModel._ebAdjustData.IsUserCurveActive == false && this.originChange != (int)CommonEnum.EdgeBlendingFrameType.UpperFrame)
            {
                ((ProjectorEbAdjustAreaOnsiteViewModel)this.upperPage.DataContext).SelectValue = 2;
            }
            else
            {
                ((ProjectorEbAdjustAreaOnsiteViewModel)this.upperPage.DataContext).SelectValue = idx;
            }
        }

        // The right and lower sides follow the same rule as left and upper, so the order of these
        // blocks does not change the result for any side.
        if (this.rightOldSelectValue == 0 && this._viewModel._ebAdjustData.EbLocationR.Enable)
        {
            this.rightOldSelectValue = idx;
            this.UserBlendingCurveChange(this.rightPage, idx, CommonEnum.EdgeBlendingFrameType.RightFrame);

            if (this._viewModel._ebAdjustData.IsUserCurveActive == false && this.originChange != (int)CommonEnum.EdgeBlendingFrameType.RightFrame)
            {
                ((ProjectorEbAdjustAreaOnsiteViewModel)this.rightPage.DataContext).SelectValue = 2;
            }
            else
            {
                ((ProjectorEbAdjustAreaOnsiteViewModel)this.rightPage.DataContext).SelectValue = idx;
            }
        }

        // The lower side is checked last. Its recorded value is updated before its curve view
        // changes, in the same way as the other sides.
        if (this.lowerOldSelectValue == 0 && this._viewModel._ebAdjustData.EbLocationB.Enable)
        {
            this.lowerOldSelectValue = idx;
            this.UserBlendingCurveChange(this.lowerPage, idx, CommonEnum.EdgeBlendingFrameType.LowerFrame);

            if (this._viewModel._ebAdjustData.IsUserCurveActive == false && this.originChange != (int)CommonEnum.EdgeBlendingFrameType.LowerFrame)
            {
                ((ProjectorEbAdjustAreaOnsiteViewModel)this.lowerPage.DataContext).SelectValue = 2;
            }
            else
            {
                ((ProjectorEbAdjustAreaOnsiteViewModel)this.lowerPage.DataContext).SelectValue = idx;
            }
        }
    }

    //EbCurveChange
    private void UserBlendingCurveChange(ProjectorEbAdjustAreaOnsite currPage, int idx,
        CommonEnum.EdgeBlendingFrameType location)
    {
        // When the view model is missing, the error is logged and the gamma and curve visibility
        // are left unchanged.
        if (this._viewModel == null)
        {
            try
            {
                throw new InvalidOperationException(DebugInfo.FormatMessage(@"_viewModel is null"));
            }
            catch (Exception ex)
            {
                LogUtils.Error(ex);
                return;
            }
        }

        // This assumes the area's GammaFrame holds an element whose DataContext is a
        // ProjectorEbGammaOnsiteViewModel. Anything else throws on the cast.
        var win = (ProjectorEbGammaOnsiteViewModel)((FrameworkElement)currPage.GammaFrame.Content)
            .DataContext;
        // An index outside 0 to 2 matches no case and leaves both visibilities as they were.
        switch (idx)
        {
            // Selection 0 hides both gamma and curve, and selection 2 shows only the curve.
            // Selection 1 shows gamma on the originating side, the curve on the others when no
            // user curve is active, and gamma otherwise.
            case 0:
                win.GammaVisibility = Visibility.Collapsed;
                win.CurveVisibility = Visibility.Collapsed;
                break;
            case 1:
                // Example: after an AllChanged call that started from the upper side, choosing 1
                // directly on the left side shows the curve there when no user curve is active,
                // because the left side is not the stored origin.
                if (this.originChange == (int)location)
                {
                    win.GammaVisibility = Visibility.Visible;
                    win.CurveVisibility = Visibility.Collapsed;
                }
                else if (this._viewModel._ebAdjustData.IsUserCurveActive == false)
                {
                    win.GammaVisibility = Visibility.Collapsed;
                    win.CurveVisibility = Visibility.Visible;
                }
                else
                {
                    win.GammaVisibility = Visibility.Visible;
                    win.CurveVisibility = Visibility.Collapsed;
                }

                // isCurveGamma is cleared only for selection 1.
                win.isCurveGamma = false;
                break;
            case 2:
                win.GammaVisibility = Visibility.Collapsed;
                win.CurveVisibility = Visibility.Visible;
                break;
        }
    }

    /// <summary>
    /// 手動調整していない場合、ControlModeの値を変更
    /// </summary>
    public void SetControlModeValue()
    {
        if (this._viewModel == null)
        {
            try
            {
                throw new InvalidOperationException(DebugInfo.FormatMessage(@"_viewModel is null"));
            }
            catch (Exception ex)
            {
                LogUtils.Error(ex);
                return;
            }
        }

        // count holds the enabled sides whose selection is 0, and countDevice holds all enabled
        // sides. Example: left and right enabled, left at 0 and right at 1, gives count 1 and
        // countDevice 2, so ControlMode becomes 2.
        var count = 0;
        var countDevice = 0;
        // The selections are read from the area pages' view models, not from the recorded old
        // values.
        var leftTemp = ((ProjectorEbAdjustAreaOnsiteViewModel)this.leftPage.DataContext).SelectValue;
        var upperTemp = ((ProjectorEbAdjustAreaOnsiteViewModel)this.upperPage.DataContext).SelectValue;
        var rightTemp = ((ProjectorEbAdjustAreaOnsiteViewModel)this.rightPage.DataContext).SelectValue;
        var lowerTemp = ((ProjectorEbAdjustAreaOnsiteViewModel)this.lowerPage.DataContext).SelectValue;

        if (this._viewModel._ebAdjustData.EbLocationL.Enable)
        {
            countDevice++;
        }

        if (this._viewModel._ebAdjustData.EbLocationT.Enable)
        {
            countDevice++;
        }

        if (this._viewModel._ebAdjustData.EbLocationR.Enable)
        {
            countDevice++;
        }

        if (this._viewModel._ebAdjustData.EbLocationB.Enable)
        {
            countDevice++;
        }

        if (leftTemp == 0 && this._viewModel._ebAdjustData.EbLocationL.Enable)
        {
            count++;
        }

        if (upperTemp == 0 && this._viewModel._ebAdjustData.EbLocationT.Enable)
        {
            count++;
        }

        if (rightTemp == 0 && this._viewModel._ebAdjustData.EbLocationR.Enable)
        {
            count++;
        }

        if (lowerTemp == 0 && this._viewModel._ebAdjustData.EbLocationB.Enable)
        {
            count++;
        }

        // When no side is enabled, both counts are 0 and ControlMode becomes 1. It also becomes 1
        // when every enabled side is at 0.
        if (countDevice == count)
        {
            this._viewModel._ebAdjustData.EbSetting.ControlMode = 1;
        }
        else
        {
            this._viewModel._ebAdjustData.EbSetting.ControlMode = 2;
        }
    }

    //GammaImage値再計算
    //自動時、ユーザーがimageGammoのパラメーターを手動で変更する場合
    public void SetMidPanelBgImage()
    {
        if (this._viewModel == null)
        {
            try
            {
                throw new InvalidOperationException(DebugInfo.FormatMessage(@"_viewModel is null"));
            }
            catch (Exception ex)
            {
                LogUtils.Error(ex);
                return;
            }
        }

        //画像加工制御が実行中、止められる。
        if (this._viewModel.IsInit == false)
        {
            // The loaded flag of each of the four area pages is read below, so all four pages must
            // already exist when this runs.
            this.setMiddleImage.Clear();
            // Each entry holds whether the side is shown and whether its page has finished
            // loading.
            this.setMiddleImage.Add(CommonEnum.EdgeBlendingFrameType.LeftFrame,
                new(this._viewModel.IsShowLeft, this.leftPage._isLoadedOver));
            this.setMiddleImage.Add(CommonEnum.EdgeBlendingFrameType.UpperFrame,
                new(this._viewModel.IsShowUpper, this.upperPage._isLoadedOver));
            this.setMiddleImage.Add(CommonEnum.EdgeBlendingFrameType.RightFrame,
                new(this._viewModel.IsShowRight, this.rightPage._isLoadedOver));
            this.setMiddleImage.Add(CommonEnum.EdgeBlendingFrameType.LowerFrame,
                new(this._viewModel.IsShowLower, this.lowerPage._isLoadedOver));

            // Only shown sides are considered, so a hidden side whose page has not finished
            // loading does not hold back processing.
            var lstRes = this.setMiddleImage.Where(x => x.Value.Item1);
            // When no side is shown, nothing is processed.
            if (lstRes.Any())
            {
                // Processing starts only when every shown side has loaded, and MakeIndividualData
                // then runs inside the progress dialog. Example: left and upper shown and upper
                // still loading means nothing runs until a later call finds both loaded.
                if (lstRes.All(x => x.Value.Item2))
                {
                    //加工
                    ProgressBarWindow.ShowDialog(() => { this.projectorEdgeBlendingPanel.MakeIndividualData(); });
                }
            }
        }
    }


    /// <summary>
    /// Fills the black-level page from the given data. The black-level view model's IsInit stays
    /// true until the end, so its setters see a load rather than user edits. When the given data is
    /// null, the error is logged and the data already held is used.
    /// </summary>
    public void LoadedEdgeBlendingBLData(PjEdgeBlendingAdjustData ebAdjustDataChange, bool isUndo = false)
    {
        // Only the first missing piece found is logged by name, after which the method returns
        // without changing anything.
        if (this._viewModel == null || this._viewModel.blackLevelOnsitePage == null ||
            this._viewModel.blackLevelOnsitePage._vm.pjController == null ||
            this._viewModel.blackLevelOnsitePage._vm._ebAdjustData == null ||
            this.projectorEdgeBlendingPanel == null)
        {
            try
            {
                if (this._viewModel == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage(@"_viewModel is null"));
                }

                if (this._viewModel.blackLevelOnsitePage == null)
                {
                    throw new InvalidOperationException(
                        DebugInfo.FormatMessage(@"_viewModel.blackLevelOnsitePage is null"));
                }

                if (this._viewModel.blackLevelOnsitePage._vm.pjController == null)
                {
                    throw new InvalidOperationException(
                        DebugInfo.FormatMessage(@"_viewModel.blackLevelOnsitePage._vm.pjController is null"));
                }

                if (this._viewModel.blackLevelOnsitePage._vm._ebAdjustData == null)
                {
                    throw new InvalidOperationException(
                        DebugInfo.FormatMessage(
                            @"_viewModel.blackLevelOnsitePage._vm._ebAdjustData is null"));
                }

                if (this.projectorEdgeBlendingPanel == null)
                {
                    throw new InvalidOperationException(
                        DebugInfo.FormatMessage(@"projectorEdgeBlendingPanel is null"));
                }
            }
            catch (Exception ex)
            {
                LogUtils.Error(ex);
                return;
            }
        }

        if (ebAdjustDataChange != null)
        {
            // The black-level page takes the same data instance, and its mode index is taken from
            // ControlMode.
            this._viewModel.blackLevelOnsitePage._vm._ebAdjustData = ebAdjustDataChange;
            this._viewModel.blackLevelOnsitePage._vm.IsInit = true;
            this._viewModel.blackLevelOnsitePage._vm.EdgeBlendingIdx = ebAdjustDataChange.EbSetting.ControlMode;
        }
        else
        {
            try
            {
                throw new InvalidOperationException(DebugInfo.FormatMessage(@"ebAdjustDataChange is null"));
            }
            catch (Exception ex)
            {
                LogUtils.Error(ex);
            }
        }


        //描画領域_黒/non_overlapped(inside)color(黒半透明)
        //描画範囲_黒/non_overlapped(inside)color(黒半透明)
        var bleh = Utilities.Utilities.LongToRgb(long.Parse(this._viewModel._ebAdjustData.EbBrightInside.Color));
        // The color is stored as a decimal string, parsed to long and split by LongToRgb into
        // three components. It comes from this page's view model data, while the link flag comes
        // from the black-level data. Every caller here passes this page's _ebAdjustData, so the
        // two are the same object.
        this._viewModel.blackLevelOnsitePage._vm.IsNonOverlappedRgbLinked =
            this._viewModel.blackLevelOnsitePage._vm._ebAdjustData.EbBrightInside.InterLocked != 0;
        // When the channels are linked, all three take the first component, so a stored color
        // whose components differ shows as gray.
        if (this._viewModel.blackLevelOnsitePage._vm.IsNonOverlappedRgbLinked)
        {
            this._viewModel.blackLevelOnsitePage._vm.NonOverlappedRValue = bleh.Item1;
            this._viewModel.blackLevelOnsitePage._vm.NonOverlappedGValue = bleh.Item1;
            this._viewModel.blackLevelOnsitePage._vm.NonOverlappedBValue = bleh.Item1;
        }
        else
        {
            this._viewModel.blackLevelOnsitePage._vm.NonOverlappedRValue = bleh.Item1;
            this._viewModel.blackLevelOnsitePage._vm.NonOverlappedGValue = bleh.Item2;
            this._viewModel.blackLevelOnsitePage._vm.NonOverlappedBValue = bleh.Item3;
        }


        //黒/背景ボーダ黒枠(透明)/周囲color
        var bleh1 = Utilities.Utilities.LongToRgb(long.Parse(this._viewModel._ebAdjustData.EbBrightOutside.Color));
        // The outer border color follows the same parse and link rule as the non-overlapped color,
        // including copying the first component to all channels when they are linked.
        this._viewModel.blackLevelOnsitePage._vm.IsBorderBlackRgbLinked =
            this._viewModel.blackLevelOnsitePage._vm._ebAdjustData.EbBrightOutside.InterLocked != 0;
        if (this._viewModel.blackLevelOnsitePage._vm.IsBorderBlackRgbLinked)
        {
            this._viewModel.blackLevelOnsitePage._vm.BackBorderRValue = bleh1.Item1;
            this._viewModel.blackLevelOnsitePage._vm.BackBorderGValue = bleh1.Item1;
            this._viewModel.blackLevelOnsitePage._vm.BackBorderBValue = bleh1.Item1;
        }
        else
        {
            this._viewModel.blackLevelOnsitePage._vm.BackBorderRValue = bleh1.Item1;
            this._viewModel.blackLevelOnsitePage._vm.BackBorderGValue = bleh1.Item2;
            this._viewModel.blackLevelOnsitePage._vm.BackBorderBValue = bleh1.Item3;
        }

        //描画領域背景ボーダ_黒/周囲color(左)
        var bleh2Left = Utilities.Utilities.LongToRgb(long.Parse(this._viewModel._ebAdjustData.EbLocationL.Color));
        // With undo, the link flag is set before the channel values. Otherwise it is set after
        // them, so the values are written in a different link state.
        if (isUndo)
        {
            // Each side's color comes from its EbLocation entry, while its link flag and
            // free-shape state come from the BlLocation entry of the same side.
            this._viewModel.blackLevelOnsitePage._vm.IsBorderBlackLeftRgbLinked =
                this._viewModel.blackLevelOnsitePage._vm._ebAdjustData.BlLocationL.InterLocked != 0;
            this._viewModel.blackLevelOnsitePage._vm.BackBorderRValueLeft = bleh2Left.Item1;
            this._viewModel.blackLevelOnsitePage._vm.BackBorderGValueLeft = bleh2Left.Item2;
            this._viewModel.blackLevelOnsitePage._vm.BackBorderBValueLeft = bleh2Left.Item3;
        }
        else
        {
            this._viewModel.blackLevelOnsitePage._vm.BackBorderRValueLeft = bleh2Left.Item1;
            this._viewModel.blackLevelOnsitePage._vm.BackBorderGValueLeft = bleh2Left.Item2;
            this._viewModel.blackLevelOnsitePage._vm.BackBorderBValueLeft = bleh2Left.Item3;
            this._viewModel.blackLevelOnsitePage._vm.IsBorderBlackLeftRgbLinked =
                this._viewModel.blackLevelOnsitePage._vm._ebAdjustData.BlLocationL.InterLocked != 0;
        }

        // A nonzero FreeShape value means the free shape is on.
        this._viewModel.blackLevelOnsitePage._vm.LeftFreeShapChecked =
            this._viewModel.blackLevelOnsitePage._vm._ebAdjustData.BlLocationL.FreeShape != 0;


        //描画領域背景ボーダ_黒/周囲color(上)
        var bleh2Upper = Utilities.Utilities.LongToRgb(long.Parse(this._viewModel._ebAdjustData.EbLocationT.Color));
        // The upper, right and lower sides repeat the left side's ordering rule: the link flag
        // goes before the channel values on undo and after them otherwise.
        if (isUndo)
        {
            this._viewModel.blackLevelOnsitePage._vm.IsBorderBlackUpperRgbLinked =
                this._viewModel.blackLevelOnsitePage._vm._ebAdjustData.BlLocationT.InterLocked != 0;
            this._viewModel.blackLevelOnsitePage._vm.BackBorderRValueUpper = bleh2Upper.Item1;
            this._viewModel.blackLevelOnsitePage._vm.BackBorderGValueUpper = bleh2Upper.Item2;
            this._viewModel.blackLevelOnsitePage._vm.BackBorderBValueUpper = bleh2Upper.Item3;
        }
        else
        {
            this._viewModel.blackLevelOnsitePage._vm.BackBorderRValueUpper = bleh2Upper.Item1;
            this._viewModel.blackLevelOnsitePage._vm.BackBorderGValueUpper = bleh2Upper.Item2;
            this._viewModel.blackLevelOnsitePage._vm.BackBorderBValueUpper = bleh2Upper.Item3;
            this._viewModel.blackLevelOnsitePage._vm.IsBorderBlackUpperRgbLinked =
                this._viewModel.blackLevelOnsitePage._vm._ebAdjustData.BlLocationT.InterLocked != 0;
        }

        this._viewModel.blackLevelOnsitePage._vm.UpperFreeShapChecked =
            this._viewModel.blackLevelOnsitePage._vm._ebAdjustData.BlLocationT.FreeShape != 0;


        //描画領域背景ボーダ_黒/周囲color(右)
        var bleh2Right = Utilities.Utilities.LongToRgb(long.Parse(this._viewModel._ebAdjustData.EbLocationR.Color));
        if (isUndo)
        {
            this._viewModel.blackLevelOnsitePage._vm.IsBorderBlackRightRgbLinked =
                this._viewModel.blackLevelOnsitePage._vm._ebAdjustData.BlLocationR.InterLocked != 0;
            this._viewModel.blackLevelOnsitePage._vm.BackBorderRValueRight = bleh2Right.Item1;
            this._viewModel.blackLevelOnsitePage._vm.BackBorderGValueRight = bleh2Right.Item2;
            this._viewModel.blackLevelOnsitePage._vm.BackBorderBValueRight = bleh2Right.Item3;
        }
        else
        {
            this._viewModel.blackLevelOnsitePage._vm.BackBorderRValueRight = bleh2Right.Item1;
            this._viewModel.blackLevelOnsitePage._vm.BackBorderGValueRight = bleh2Right.Item2;
            this._viewModel.blackLevelOnsitePage._vm.BackBorderBValueRight = bleh2Right.Item3;
            this._viewModel.blackLevelOnsitePage._vm.IsBorderBlackRightRgbLinked =
                this._viewModel.blackLevelOnsitePage._vm._ebAdjustData.BlLocationR.InterLocked != 0;
        }

        this._viewModel.blackLevelOnsitePage._vm.RightFreeShapChecked =
            this._viewModel.blackLevelOnsitePage._vm._ebAdjustData.BlLocationR.FreeShape != 0;


        //描画領域背景ボーダ_黒/周囲color(下)
        var bleh2Lower = Utilities.Utilities.LongToRgb(long.Parse(this._viewModel._ebAdjustData.EbLocationB.Color));
        if (isUndo)
        {
            this._viewModel.blackLevelOnsitePage._vm.IsBorderBlackLowerRgbLinked =
                this._viewModel.blackLevelOnsitePage._vm._ebAdjustData.BlLocationB.InterLocked != 0;
            this._viewModel.blackLevelOnsitePage._vm.BackBorderRValueLower = bleh2Lower.Item1;
            this._viewModel.blackLevelOnsitePage._vm.BackBorderGValueLower = bleh2Lower.Item2;
            this._viewModel.blackLevelOnsitePage._vm.BackBorderBValueLower = bleh2Lower.Item3;
        }
        else
        {
            this._viewModel.blackLevelOnsitePage._vm.BackBorderRValueLower = bleh2Lower.Item1;
            this._viewModel.blackLevelOnsitePage._vm.BackBorderGValueLower = bleh2Lower.Item2;
            this._viewModel.blackLevelOnsitePage._vm.BackBorderBValueLower = bleh2Lower.Item3;
            this._viewModel.blackLevelOnsitePage._vm.IsBorderBlackLowerRgbLinked =
                this._viewModel.blackLevelOnsitePage._vm._ebAdjustData.BlLocationB.InterLocked != 0;
        }

        this._viewModel.blackLevelOnsitePage._vm.LowerFreeShapChecked =
            this._viewModel.blackLevelOnsitePage._vm._ebAdjustData.BlLocationB.FreeShape != 0;


        // The black-level page's area visibility and enable state follow this page's values.
        this._viewModel.blackLevelOnsitePage._vm.IsShowLeftArea = this._viewModel.IsShowLeft;
        this._viewModel.blackLevelOnsitePage._vm.IsShowUpperArea = this._viewModel.IsShowUpper;
        this._viewModel.blackLevelOnsitePage._vm.IsShowRightArea = this._viewModel.IsShowRight;
        this._viewModel.blackLevelOnsitePage._vm.IsShowLowerArea = this._viewModel.IsShowLower;
        // The black-level page's enable state follows whether edge blending is enabled on this
        // page.
        this._viewModel.blackLevelOnsitePage._vm.IsBlackLevelEnable = this._viewModel.IsEbEnable;

        // Whether the edge-blending mode is visible is decided again from the projector's
        // mode-support query every time data loads.
        this._viewModel.blackLevelOnsitePage._vm.IsShowEdgeBlendingMode = this._viewModel.blackLevelOnsitePage._vm.pjController.EdgeBlendingController.IsSupportProjectorEBBL_MODE();
        //Geometryはtrueの場合、接続中の場合、GeometryChecked<->pjController.EdgeBlendingController.GetProjectorEBBLAreaCmd()
        if (this._viewModel.blackLevelOnsitePage._vm.IsShowGeometry)
        {
            // On undo, the GeometryChecked value already held is kept and the projector is not
            // queried.
            if (!isUndo)
            {
                // The area command writes into value by reference, and nonzero counts as checked.
                // Example: the projector returns 0, so GeometryChecked becomes false and the four
                // borders are moved further down.
                var value = 0;
                this._viewModel.blackLevelOnsitePage._vm.pjController.EdgeBlendingController.GetProjectorEBBLAreaCmd(ref value);
                this._viewModel.blackLevelOnsitePage._vm.GeometryChecked = value != 0;
            }


            // The panel receives the geometry state on both the undo and non-undo paths, so it
            // matches the black-level page either way.
            this.projectorEdgeBlendingPanel.GeometryChecked = this._viewModel.blackLevelOnsitePage._vm.GeometryChecked;
        }
        //Geometryがfalseの場合、GeometryChecked<->pjController.iiaPjDevice.RmiaModelInfo.BlkLevelGeoLinked
        else
        {
            if (this._viewModel.blackLevelOnsitePage._vm.pjController.iiaPjDevice != null)
            {
                // Without the geometry option, a BlkLevelGeoLinked value of anything but 2 counts
                // as checked. When there is no device, the value is left unchanged.
                this._viewModel.blackLevelOnsitePage._vm.GeometryChecked = this._viewModel.blackLevelOnsitePage._vm.pjController.iiaPjDevice.RmiaModelInfo.BlkLevelGeoLinked != 2;
                this.projectorEdgeBlendingPanel.GeometryChecked = this._viewModel.blackLevelOnsitePage._vm.GeometryChecked;
            }
        }

        // When geometry is offered, the four borders are moved when it is unchecked, and again
        // when the panel's isOppositeGeometryChecked is false. Both conditions can hold, so the
        // move can run twice.
        if (this._viewModel.blackLevelOnsitePage._vm.IsShowGeometry)
        {
            if (!this._viewModel.blackLevelOnsitePage._vm.GeometryChecked)
            {
                this.projectorEdgeBlendingPanel.MoveLeftBorderBlack3();
                this.projectorEdgeBlendingPanel.MoveUpperBorderBlack3();
                this.projectorEdgeBlendingPanel.MoveRightBorderBlack3();
                this.projectorEdgeBlendingPanel.MoveLowerBorderBlack3();
            }
        }

        if (this._viewModel.blackLevelOnsitePage._vm.IsShowGeometry)
        {
            if (!this.projectorEdgeBlendingPanel.isOppositeGeometryChecked)
            {
                this.projectorEdgeBlendingPanel.MoveLeftBorderBlack3();
                this.projectorEdgeBlendingPanel.MoveUpperBorderBlack3();
                this.projectorEdgeBlendingPanel.MoveRightBorderBlack3();
                this.projectorEdgeBlendingPanel.MoveLowerBorderBlack3();
            }
        }

        //FreeShape
        if (this._viewModel.blackLevelOnsitePage._vm.IsShowAdjustmentPoint)
        {
            // With adjustment points shown, the widths and point counts come from the BlLocation
            // entries. Otherwise the border and keystone values come from the EbLocation entries
            // instead.
            this._viewModel.blackLevelOnsitePage._vm.LeftAdjustmentWidth =
                this._viewModel._ebAdjustData.BlLocationL.BlackBorderWidth;
            this._viewModel.blackLevelOnsitePage._vm.UpperAdjustmentWidth =
                this._viewModel._ebAdjustData.BlLocationT.BlackBorderWidth;
            this._viewModel.blackLevelOnsitePage._vm.RightAdjustmentWidth =
                this._viewModel._ebAdjustData.BlLocationR.BlackBorderWidth;
            this._viewModel.blackLevelOnsitePage._vm.LowerAdjustmentWidth =
                this._viewModel._ebAdjustData.BlLocationB.BlackBorderWidth;
            // Point counts are mapped through IntConvertToEdgeBlendingBLAdjustmentPointsType, so
            // any count it does not recognize shows as two points.
            this._viewModel.blackLevelOnsitePage._vm.LeftAdjustmentPointSelectValue =
                this.IntConvertToEdgeBlendingBLAdjustmentPointsType(
                    this._viewModel._ebAdjustData.BlLocationL.AdjustmentPoints);
            this._viewModel.blackLevelOnsitePage._vm.UpperAdjustmentPointSelectValue =
                this.IntConvertToEdgeBlendingBLAdjustmentPointsType(
                    this._viewModel._ebAdjustData.BlLocationT.AdjustmentPoints);
            this._viewModel.blackLevelOnsitePage._vm.RightAdjustmentPointSelectValue =
                this.IntConvertToEdgeBlendingBLAdjustmentPointsType(
                    this._viewModel._ebAdjustData.BlLocationR.AdjustmentPoints);
            this._viewModel.blackLevelOnsitePage._vm.LowerAdjustmentPointSelectValue =
                this.IntConvertToEdgeBlendingBLAdjustmentPointsType(
                    this._viewModel._ebAdjustData.BlLocationB.AdjustmentPoints);
        }
        else
        {
            this._viewModel.blackLevelOnsitePage._vm.LeftBlackBorderValue =
                this._viewModel._ebAdjustData.EbLocationL.OutsideArea;
            this._viewModel.blackLevelOnsitePage._vm.LeftKeystoneAreaValue =
                this._viewModel._ebAdjustData.EbLocationL.KeystoneArea;
            this._viewModel.blackLevelOnsitePage._vm.UpperBlackBorderValue =
                this._viewModel._ebAdjustData.EbLocationT.OutsideArea;
            this._viewModel.blackLevelOnsitePage._vm.UpperKeystoneAreaValue =
                this._viewModel._ebAdjustData.EbLocationT.KeystoneArea;
            this._viewModel.blackLevelOnsitePage._vm.RightBlackBorderValue =
                this._viewModel._ebAdjustData.EbLocationR.OutsideArea;
            this._viewModel.blackLevelOnsitePage._vm.RightKeystoneAreaValue =
                this._viewModel._ebAdjustData.EbLocationR.KeystoneArea;
            this._viewModel.blackLevelOnsitePage._vm.LowerBlackBorderValue =
                this._viewModel._ebAdjustData.EbLocationB.OutsideArea;
            this._viewModel.blackLevelOnsitePage._vm.LowerKeystoneAreaValue =
                this._viewModel._ebAdjustData.EbLocationB.KeystoneArea;
        }

        // The mode index is set on both branches, from the stored BlackLevelArea.
        this._viewModel.blackLevelOnsitePage._vm.ModeSelectIndex =
            this._viewModel._ebAdjustData.EbSetting.BlackLevelArea;

        // This flag is cleared even when the data argument was null.
        this._viewModel.blackLevelOnsitePage._vm.IsInit = false;
    }

    //Int->BLEBAdjustmentPoints
    public CommonEnum.EdgeBlendingBLAdjustmentPointsType IntConvertToEdgeBlendingBLAdjustmentPointsType(int num)
    {
        // Only 2, 3, 5, 9, 17 and 33 map to their own member. Any other number, such as 0 or 4,
        // falls back to AdjustmentPoints_2.
        var res = CommonEnum.EdgeBlendingBLAdjustmentPointsType.AdjustmentPoints_2;
        switch (num)
        {
            case 2:
                res = CommonEnum.EdgeBlendingBLAdjustmentPointsType.AdjustmentPoints_2;
                break;
            case 3:
                res = CommonEnum.EdgeBlendingBLAdjustmentPointsType.AdjustmentPoints_3;
                break;
            case 5:
                res = CommonEnum.EdgeBlendingBLAdjustmentPointsType.AdjustmentPoints_5;
                break;
            case 9:
                res = CommonEnum.EdgeBlendingBLAdjustmentPointsType.AdjustmentPoints_9;
                break;
            case 17:
                res = CommonEnum.EdgeBlendingBLAdjustmentPointsType.AdjustmentPoints_17;
                break;
            case 33:
                res = CommonEnum.EdgeBlendingBLAdjustmentPointsType.AdjustmentPoints_33;
                break;
        }

        return res;
    }

    #region EventHandler

    //Slider Mouse WiheelEvent With Value  Change Bugs
    private void CbxBlendingCurve_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        // Marking the wheel event as handled keeps the wheel from changing the selection.
        e.Handled = true;
    }

    //Gamma Slider（Dragスタート）
    private void SliderGamma_DragStarted(object sender, DragStartedEventArgs e)
    {
        if (this._viewModel != null)
        {
            // isSlider marks a drag in progress, so the view model can tell dragging apart from a
            // final value. It is cleared only after the stop command runs.
            this._viewModel.isSlider = true;
        }
        else
        {
            try
            {
                throw new InvalidOperationException(DebugInfo.FormatMessage(@"_viewModel is null"));
            }
            catch (Exception ex)
            {
                LogUtils.Error(ex);
            }
        }
    }

    //Gamma Slider（Dragストップ）
    private void SliderGamma_DragCompleted(object sender, DragCompletedEventArgs e)
    {
        // Without a view model, drag completion does nothing and nothing is logged, unlike drag
        // start.
        if (this._viewModel != null)
        {
            this._viewModel.SliderChangeStopCommand.Execute(null);
            this._viewModel.isSlider = false;
        }
    }

    //初期化
    private void InitializeButton_Click(object sender, RoutedEventArgs e)
    {
        // Both the slider and the number box are set back to 1.0 before the view model reset, so
        // the controls and the data agree.
        this.SliderGamma.Value = 1.0f;
        this.NB_gamma.Value = 1.0f;
        // The view model reset runs only when a view model exists, but the two controls are set to
        // 1.0 either way.
        this._viewModel?.onReset();
    }

    #endregion

    #region Method

    //Initialから描画領域のアイテム表/非表示を実現する
    public void AreaPageGammaViewChange(bool isVisible)
    {
        // Assumes all four area pages exist. The gamma controls are shown or hidden on every side
        // together.
        var vmLeft = (ProjectorEbAdjustAreaOnsiteViewModel)this.leftPage.DataContext;
        var vmUpper = (ProjectorEbAdjustAreaOnsiteViewModel)this.upperPage.DataContext;
        var vmRight = (ProjectorEbAdjustAreaOnsiteViewModel)this.rightPage.DataContext;
        var vmLower = (ProjectorEbAdjustAreaOnsiteViewModel)this.lowerPage.DataContext;
        if (isVisible)
        {
            vmLeft.IsGamma = Visibility.Visible;
            vmUpper.IsGamma = Visibility.Visible;
            vmRight.IsGamma = Visibility.Visible;
            vmLower.IsGamma = Visibility.Visible;
        }
        else
        {
            vmLeft.IsGamma = Visibility.Collapsed;
            vmUpper.IsGamma = Visibility.Collapsed;
            vmRight.IsGamma = Visibility.Collapsed;
            vmLower.IsGamma = Visibility.Collapsed;
        }
    }

    #endregion

    private void CbxMode_EdgeBlendingSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
    }

    /// <summary>
    /// This does the same reset as InitializeButton_Click: slider and number box go back to 1.0,
    /// then the view model reset runs.
    /// </summary>
    private void resetGamma_btn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        this.SliderGamma.Value = 1.0f;
        this.NB_gamma.Value = 1.0f;
        this._viewModel?.onReset();
    }

    /// <summary>
    /// EBデータリセット
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void EBDataResetButton_Click(object sender, RoutedEventArgs e)
    {
        var result = MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Warning,
            LanguageUtils.GetLanguageText("WM_O_PJ_Blend_Black_Reset_Title"),
            LanguageUtils.GetLanguageText("WM_O_PJ_Blend_Black_Reset_Msg"),
            LanguageUtils.GetLanguageText("GL_OK"),
            LanguageUtils.GetLanguageText("GL_Cancel"));

        // A cancelled dialog, or one closed without a result, leaves the data untouched.
        if (result != true)
        {
            return;
        }

        // Every step here needs the projector object for _objectId. If the id does not resolve to
        // a ProjectorObject, the dialog finishes without doing anything.
        ProgressBarWindow.ShowDialog(null, () =>
        {
            if (MasterDataManager.Default.GetObject(this._objectId) is ProjectorObject projectorObject)
            {
                var tmpPath = ProjectManager.GetInstance().GetObjectSpace(projectorObject) +
                              "edgeblend_reset.png";

                // The reset image is generated only when the file is absent, at the projector's
                // resolution. Later resets reuse the same file.
                if (!File.Exists(tmpPath))
                {
                    var clOc = new OpencvUtilController();
                    // The resolution is cast to int, which drops any fractional part, before the
                    // image is generated at that size.
                    var resolutionWidth = (int)projectorObject.ProjectorInfo.ResolutionWidth;
                    var resolutionHeight = (int)projectorObject.ProjectorInfo.ResolutionHeight;
                    clOc.CreateEdgeBlendingResetPng(resolutionWidth, resolutionHeight, tmpPath);
                }

                // The image bytes are wrapped as a single FREESHAPE entry in the content list that
                // is passed to the upload.
                var fmpContent = new IIAFmpCgiContent();
                var fmpData = new IIAFmpCgiData();

                fmpData.DataType = FmpCgiDataTypes.FREESHAPE;
                fmpData.Data = File.ReadAllBytes(tmpPath);

                fmpContent.FmpCgiDataList.Add(fmpData);

                var projectorController = ProjectManager.GetInstance()
                        .GetController(ProjectManager.ControllerType.ProjectorController, this._objectId) as ProjectorController;
                if (projectorController != null && this._viewModel != null)
                {
                    // The mask number sent to the projector is EdgeBlendingIdx minus 3, so an
                    // EdgeBlendingIdx of 4 targets mask 1 and one of 23 targets mask 20. The file
                    // name two lines below uses the same offset, so the uploaded mask and the
                    // local copy stay paired.
                    projectorController.UploadFreeShapeData(fmpContent,
                        this._viewModel.EdgeBlendingIdx - 3 /* FreeShape Mask 1-20*/, FmpCgiDataTypes.FREESHAPE);

                    // This must use the same offset as the upload above. For example,
                    // EdgeBlendingIdx 5 writes eb_freeshape2.png.
                    var path = ProjectManager.GetInstance().GetObjectSpace(projectorObject) +
                               $"eb_freeshape{this._viewModel.EdgeBlendingIdx - 3}.png" /* FreeShape Mask 1-20*/;
                    var basicResetPath = ProjectManager.GetInstance().GetObjectSpace(projectorObject) +
                                         this._viewModel._ebAdjustData.ImagePath;
                    // Both copies overwrite any existing file. The mask file and the file at the
                    // adjust data's ImagePath then hold the same reset image.
                    File.Copy(tmpPath, path, true);
                    //リセット処理した画像もセットせず
                    File.Copy(tmpPath, basicResetPath, true);

                    // The panel background is updated on the application dispatcher's thread,
                    // since this code runs inside the progress dialog's action.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // When the panel is missing, the error is logged and the background stays
                        // as it was, although the files have already been rewritten.
                        if (this.projectorEdgeBlendingPanel != null)
                        {
                            this.projectorEdgeBlendingPanel.SetBackgroundImage(true);
                        }
                        else
                        {
                            try
                            {
                                throw new InvalidOperationException(
                                    DebugInfo.FormatMessage(@"projectorEdgeBlendingPanel is null"));
                            }
                            catch (Exception ex)
                            {
                                LogUtils.Error(ex);
                            }

                            return;
                        }
                    });

                    // The early return skips the logging below, which is reached only when the
                    // controller or view model is missing.
                    return;
                }

                try
                {
                    if (this._viewModel == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage(@"_viewModel is null"));
                    }

                    if (projectorController == null)
                    {
                        throw new InvalidOperationException(
                            DebugInfo.FormatMessage(@"pjController is null"));
                    }
                }
                catch (Exception ex)
                {
                    LogUtils.Error(ex);
                }
            }
        }, "", "", false);
    }

    //EbData(local使用)Reload
    //原因:RoundTableのレイアウトで自動的に変更する可能性あるので
    //RoundTable-> RoundSquare/RoundSquare ->ReloadTable
    private void EBDataReloadButton_Click(object sender, RoutedEventArgs e)
    {
        // Nothing happens when _objectId does not resolve to a projector. In that case the
        // history, the mask file and the page are all left untouched.
        if (MasterDataManager.Default.GetObject(this._objectId) is ProjectorObject projectorObject)
        {
            //localから除く
            projectorObject.AdjustInfo.PjEbHistory.PjadjustDataList.Clear();
            // The deleted mask file is named from ControlMode minus 3. For example, a ControlMode
            // of 6 deletes eb_freeshape3.png from the projector's object space.
            if (this._viewModel != null)
            {
                var path = ProjectManager.GetInstance().GetObjectSpace(projectorObject) +
                           $"eb_freeshape{this._viewModel._ebAdjustData.EbSetting.ControlMode - 3}.png" /* FreeShape Mask 1-20*/;
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }

            //リセットデータを取らない
            this.RefreshPage();

            //ローカルから情報をロード
            ProgressBarWindow.ShowDialog(() =>
            {
                // This runs in the progress dialog after the page has been refreshed from the
                // cleared history, and it is skipped when the panel is missing.
                if (this.projectorEdgeBlendingPanel != null)
                {
                    this.projectorEdgeBlendingPanel.MakeIndividualData();
                }
            });
        }
    }
}
