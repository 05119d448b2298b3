/*
 * Code-behind for a WPF page that shows a projector's warp (geometry correction) grid on a
 * zoomable canvas and lets the user pick and drag grid cells or Bezier handles with the mouse. The
 * constructor takes the native grid calculator and its handle from the view model and registers
 * three callbacks with it. SetProjectorId must run next: it fills the projector's three warp
 * history slots, finds the save slot and grid sizes from the device settings, passes them to the
 * calculator, allocates the warp arrays and lays out the canvas through InitGrid. The mouse
 * handlers take an undo snapshot, lock undo and capture the mouse on press; a move is limited to
 * one axis under Shift and then passed to Grid_MouseMove.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Projector;
using GarvoLio.Enumeration;

#pragma warning disable IDE0060 // 未使用のパラメーターを削除します
#pragma warning disable IDE0051 // 使用されていないプライベート メンバーを削除します
#pragma warning disable IDE1006 // 名前付けスタイル
#pragma warning disable AsyncFixer04 // 発火してもそのままでOK
#pragma warning disable SYSLIB1054 // js連携API
#pragma warning disable CS1591 // XMLコメントがありません

namespace LorviZa.Views.Pages.Projector
{
    public partial class ProjectorGeoAdjustGridPanel : BasePage
    {
        private bool _isShowGuideLine = true;   //可動範囲枠線表示
        /// <summary>
        /// Mode 0 together with _isKeyStone makes a mouse press do nothing, and mode 1 turns on the
        /// Bezier control point hit test in Grid_MouseLeftButtonDown.
        /// </summary>
        private int _geoAdjMode;    //0:Keystone 1:Bezier 2:Wight Grid
        private bool _isKeyStone;
        private int _coordinateMode;
        private bool _isOpePointShowAllways;
        private int dispPointHorCount;
        private int dispPointVerCount;
        private bool mouseDown;
        private bool _isMoveKey;
        private Point mouseDownPoint;
        private Point mouseMovePoint;
        /// <summary>
        /// These movement bounds start at ±9999, so a move is effectively unlimited until other
        /// values are set.
        /// </summary>
        private double _canMoveLeft = -9999.0;
        private double _canMoveRight = 9999.0;
        private double _canMoveTop = -9999.0;
        private double _canMoveBottom = 9999.0;
        /// <summary>
        /// A value of 0 or less means no Bezier control point was hit, and the press then clears
        /// the current selection.
        /// </summary>
        private int _bezierOpePointIdx;
        /// <summary>
        /// These stay null until SetProjectorId allocates them from the grid counts it sends to the
        /// native calculator.
        /// </summary>
        private RmiaPosition2D[,]? warpDataReal;
        private RmiaPosition2D[,]? warpDataOpeH;
        private RmiaPosition2D[,]? warpDataOpeV;
        private RmiaPosition2D[,]? warpDataDispH;
        private RmiaPosition2D[,]? warpDataDispV;
        private bool _is4CornerNotify;

        private IIAGridCalcNative _gridCalcNative;
        /// <summary>
        /// Kept in fields so the delegates handed to GridManager_RegistCallback stay referenced for
        /// as long as the page lives.
        /// </summary>
        private WarpGridRealCallback? _realCallback;
        private WarpGridOpeCallback? _opeCallback;
        private WarpGridDispCallback? _dispCallback;
        /// <summary>
        /// Last stored key event; a mouse press reads it to tell whether Ctrl is held in Bezier
        /// mode.
        /// </summary>
        private KeyEventArgs? _keyEvent;
        private bool _isPageLoaded;

        #region operation grid lines
        private Line _bezierOpeLineLeft = new Line();
        private Line _bezierOpeLineRight = new Line();
        private Line _bezierOpeLineTop = new Line();
        private Line _bezierOpeLineBottom = new Line();
        #endregion

        #region bezier operation point
        private Rectangle _bezierOpePointLeft = new Rectangle();
        private Rectangle _bezierOpePointRight = new Rectangle();
        private Rectangle _bezierOpePointTop = new Rectangle();
        private Rectangle _bezierOpePointBottom = new Rectangle();
        private bool _isBezierMode;
        private bool _isUpdateCursor;
        private bool _isFromCoordinate;
        public bool _isSendToUnity;
        private int _optionAspectType;
        private UndoMouseEvent moveGridUndo;
        private UndoMouseEvent keyDownUndo;
        private UndoGeoPointBezier bezierPointsUndo;
        private UndoGeoSetGridSize setGridSizeUndo;
        #endregion

        private readonly ProjectorGeoAdjustGridPanelViewModel viewModel = new ProjectorGeoAdjustGridPanelViewModel();
        private Point _lastMove = new Point(0, 0); // 前回のswapで使用したポジション。(10ms内のドラッグを捨てるのに利用)
        private DateTime _lastDrawTime = DateTime.Now;

        /// <summary>
        /// The constructor sets this as gridContainer's LayoutTransform, so changing its scale
        /// resizes the whole grid area in layout.
        /// </summary>
        private readonly ScaleTransform _scaleTransform = new ScaleTransform();

        #region 位置合わせ＆あそび
        // windows magic numbers
        private const int WM_MOUSEHWHEEL = 0x020E;
        private HwndSource? _hwndSource;

        [DllImport("user32.dll", EntryPoint = "WindowFromPoint")]
        private static extern nint WindowFromPoint(Point pt);

        /// <summary>
        /// Copied from the view model in the constructor and passed as the first argument of every
        /// GridManager call, so the page and the view model drive the same calculator instance.
        /// </summary>
        private nint _gridCalcHandle = IntPtr.Zero;
        #endregion

        public ProjectorGeoAdjustGridPanel()
        {
            DataContext = viewModel;
            // Both values are read before InitializeComponent and before any native call, because
            // callback registration below needs them.
            _gridCalcNative = viewModel._gridCalcNative;
            _gridCalcHandle = viewModel._gridCalcHandle;

            // The named elements gridCanvas and gridContainer exist only after this call, so every
            // line that touches them must come after it.
            InitializeComponent();
            // A focusable canvas can take keyboard focus.
            gridCanvas.Focusable = true;

            // 補正値受け取りコールバック作成
            _realCallback = RealGridCallback;
            _opeCallback = OpeGridCallback;
            _dispCallback = DispGridCallback;
            // 補正値受け取りコールバック登録
            _gridCalcNative.GridManager_RegistCallback(_gridCalcHandle, _realCallback, _opeCallback, _dispCallback);

            CreateBezierOpePoint();
            // Only after this assignment does a scale change on _scaleTransform affect
            // gridContainer.
            gridContainer.LayoutTransform = _scaleTransform;
        }
        #region Initialize
        /// <summary>
        /// Must run before the user interacts with the page, because it allocates the warp arrays
        /// and sends the sizes to the native calculator; the work runs in order: projector history
        /// data, device grid counts and save slot, view model data, canvas layout, native
        /// parameters, arrays, warp data.
        /// </summary>
        public void SetProjectorId(string projectorId)
        {
            _projectId = projectorId;
            var projector = IIAController.Controller.MasterDataManager.Default.GetObject(this._projectId) as ProjectorObject;
            if (projector != null)
            {
                // Three slots, 0 to 2, which is also the range SaveInIndex can take below.
                for (int index = 0; index < 3; index++)
                {

                    var data = new WarpAdjustData();
                    // A null slot is replaced with a new AdjustHistory so the scan below has a
                    // slot to read.
                    if (projector.AdjustInfo.WarpHistoryList[index] == null)
                    {
                        projector.AdjustInfo.WarpHistoryList[index] = new AdjustHistory();
                    }
                    bool isFound = false;
                    // Only the first WarpData entry in the slot is used; any later ones are
                    // ignored.
                    foreach (var adjustData in projector.AdjustInfo.WarpHistoryList[index].AdjustDataList)
                    {
                        if (adjustData.AdjustDataType == AdjustDataTypes.WarpData)
                        {
                            data = (WarpAdjustData)adjustData;
                            isFound = true;
                            break;
                        }
                    }
                    // When no entry exists, the new WarpAdjustData is tagged and appended, so the
                    // slot holds one from then on.
                    if (!isFound)
                    {
                        data.AdjustDataType = AdjustDataTypes.WarpData;
                        projector.AdjustInfo.WarpHistoryList[index].AdjustDataList.Add(data);
                    }
                    // -1 means no aspect index has been stored yet, so one is derived from the
                    // resolution; any other value restores the stored index and ratio check.
                    if (data.OptionAspectIndexForRestore == -1)
                    {
                        int rWidth = (int)projector.ProjectorInfo.ResolutionWidth;
                        int rHeight = (int)projector.ProjectorInfo.ResolutionHeight;
                        double rWHRate = rWidth / ((double)rHeight);
                        // The comparisons are exact on doubles: 1920x1080 gives the same double as
                        // 16.0/9.0 and selects 2, and 1920x1200 gives 1.6 and selects 3; any ratio
                        // that matches none of them falls to 3.
                        if (rWHRate == 21.0 / 9.0)
                        {
                            // N: 21:9
                            data.OptionAspectIndex = 0;
                        }
                        else if (rWHRate == 17.0 / 9.0)
                        {
                            // W: 17:9
                            data.OptionAspectIndex = 1;
                        }
                        else if (rWHRate == 16.0 / 9.0)
                        {
                            // W: 16:9
                            data.OptionAspectIndex = 2;
                        }
                        else if (rWHRate == 16.0 / 10.0)
                        {
                            // W: 16:10
                            data.OptionAspectIndex = 3;
                        }
                        else if (rWHRate == 4.0 / 3.0)
                        {
                            // N: 4:3
                            data.OptionAspectIndex = 4;
                        }
                        else
                        {
                            // W:16:10対応する。
                            data.OptionAspectIndex = 3;
                        }

                        // Storing the chosen index means the next call takes the restore branch
                        // instead of deriving it again.
                        data.OptionAspectIndexForRestore = data.OptionAspectIndex;
                    }
                    else
                    {
                        data.OptionAspectIndex = data.OptionAspectIndexForRestore;
                        data.OptionAspectRatioCheck = data.OptionAspectRatioCheckForRestore;
                    }
                }
            }

            var ctrl = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, _projectId) as ProjectorController;
            if (ctrl != null)
            {
                // コマ数設定
                if (ctrl.iiaPjDevice != null)
                {
                    // Integer ceiling division of the inner size by the step: inner 1920 with step
                    // 16 gives 120 columns, and inner 1080 with step 16 gives (1080+15)/16 = 68
                    // rows; without a device the defaults 120 and 75 stay.
                    guideLineGridHorCount = (ctrl.iiaPjDevice!.RmiaPjSetting.WarpInnerSize.HorSize
                        + ctrl.iiaPjDevice.RmiaPjSetting.GridStepSize.HorSize - 1) / ctrl.iiaPjDevice.RmiaPjSetting.GridStepSize.HorSize;
                    guideLineGridVerCount = (ctrl.iiaPjDevice.RmiaPjSetting.WarpInnerSize.VerSize
                 + ctrl.iiaPjDevice.RmiaPjSetting.GridStepSize.VerSize - 1) / ctrl.iiaPjDevice.RmiaPjSetting.GridStepSize.VerSize;

                    // The horizontal movable range is used as the margin on all four sides of the
                    // canvas.
                    overViewSize = ctrl.iiaPjDevice.RmiaPjSetting.WarpMovableRange.HorSize;
                }
                // The adjustment move limit is three times the margin, e.g. 600 gives 1800.
                detailAdjMoveLimit = overViewSize * 3;

				// A geometry mode valueIdx of 3 to 5 maps to save slot 0 to 2 (4 gives slot 1);
				// any other value, or no value, gives slot 0.
				IIAPjCmdValueSet? opt = ctrl.GetGeometoryMode();
				if (opt.HasValue)
				{
					if (opt.Value.valueIdx >= 3 && opt.Value.valueIdx <= 5)
					{
						viewModel.SaveInIndex = opt.Value.valueIdx - 3;
					}
					else
					{
						viewModel.SaveInIndex = 0;
					}
				}
				else
				{
					viewModel.SaveInIndex = 0;
				}

                // The same slot is written to the projector's adjust info and then sent to the
                // native calculator, so both hold one value.
                projector!.AdjustInfo.GeoSaveInIndex = viewModel.SaveInIndex;

                _gridCalcNative.GridManager_SetGeoAdjProjectorSaveIn(_gridCalcHandle, (uint)viewModel.SaveInIndex);
            }

            // Fills ResolutionWidth and ResolutionHeight on the view model, which the next lines
            // read.
            viewModel.UpdateShowData(_projectId);    //ガイド線表示設定

            pjScreenWidth = viewModel.ResolutionWidth;
            pjScreenHeight = viewModel.ResolutionHeight;

            // The aspect display size starts at the full resolution; InitGrid recalculates it from
            // the aspect option.
            pjScreenWidthAspect = viewModel.ResolutionWidth;
            pjScreenHeightAspect = viewModel.ResolutionHeight;

            RefreshImageDirection();

            InitGrid();

            RmiaUnitSize pjDispAreaSize = new RmiaUnitSize();
            pjDispAreaSize.HorSize = (int)pjScreenWidth;
            pjDispAreaSize.VerSize = (int)pjScreenHeight;

            // 表示グリッドコマ数
            RmiaUnitSize getGrid41OviewGridNum = new RmiaUnitSize();
            // Guide grid cell counts come from the device calculation above or from the defaults.
            getGrid41OviewGridNum.HorSize = guideLineGridHorCount;
            getGrid41OviewGridNum.VerSize = guideLineGridVerCount;

            // Dアクセス画像用(1440x810)のコマ数
            RmiaUnitSize dispUnitGridNum = new RmiaUnitSize();
            dispUnitGridNum.HorSize = dispGridHorCount;
            dispUnitGridNum.VerSize = dispGridVerCount;

            RmiaUnitSize dispOpeGridNum = new RmiaUnitSize();
            dispOpeGridNum.HorSize = dispOpeHorGridCount;
            dispOpeGridNum.VerSize = dispOpeVerGridCount;

            // 内部画像サイズ
            RmiaUnitSize pjInnerPicSize = new RmiaUnitSize();
            if (ctrl != null && ctrl.iiaPjDevice != null)
            {
                pjInnerPicSize.HorSize = ctrl.iiaPjDevice!.RmiaPjSetting.WarpInnerSize.HorSize;
                pjInnerPicSize.VerSize = ctrl.iiaPjDevice.RmiaPjSetting.WarpInnerSize.VerSize;
            }

            // Once the native side has the sizes, the arrays are allocated from the same counts;
            // warpDataReal has one more point than cells in each direction, so 68 by 120 cells
            // give 69 by 121 points.
            _gridCalcNative.GridManager_SetParam(_gridCalcHandle, ref pjDispAreaSize, ref pjInnerPicSize, ref getGrid41OviewGridNum, ref dispOpeGridNum, ref dispUnitGridNum, overViewSize, overViewSize, true);

            // memory allocattion to get two point coordination value
            warpDataReal = new RmiaPosition2D[getGrid41OviewGridNum.VerSize + 1, getGrid41OviewGridNum.HorSize + 1];
            // Columns use integer division: with 1 display cell across and 120 guide cells, the
            // row is 1*(120/1+3) = 123 points wide, with 2 rows.
            warpDataOpeH = new RmiaPosition2D[dispUnitGridNum.VerSize + 1, dispUnitGridNum.HorSize * ((getGrid41OviewGridNum.HorSize / dispUnitGridNum.HorSize) + 3)];
            warpDataOpeV = new RmiaPosition2D[dispUnitGridNum.HorSize + 1, dispUnitGridNum.VerSize * ((getGrid41OviewGridNum.VerSize / dispUnitGridNum.VerSize) + 3)];
            // With the default 2 by 2 operation grid and 120 guide cells, each row is 2*(120/2+3)
            // = 126 points wide, with 3 rows.
            warpDataDispH = new RmiaPosition2D[dispOpeGridNum.VerSize + 1, dispOpeGridNum.HorSize * ((getGrid41OviewGridNum.HorSize / dispOpeGridNum.HorSize) + 3)];
            warpDataDispV = new RmiaPosition2D[dispOpeGridNum.HorSize + 1, dispOpeGridNum.VerSize * ((getGrid41OviewGridNum.VerSize / dispOpeGridNum.VerSize) + 3)];

            InitWarpData(false);

            viewModel.Scale = ProjectManager.GetInstance().ManualGeoScale;

            _gridCalcNative.GridManager_InitBasicCalcParam(_gridCalcHandle);

        }

        #region parameter initialize from model
        /// <summary>
        /// Empty until SetProjectorId sets it; the master-data lookups in this class use it as the
        /// key.
        /// </summary>
        private string _projectId = "";

        #endregion
        // grid count in screen
        private int dispGridHorCount = 1;
        private int dispGridVerCount = 1;
        /// <summary>
        /// Point counts used in InitGrid are these cell counts plus one.
        /// </summary>
        public int dispOpeHorGridCount = 2;
        public int dispOpeVerGridCount = 2;
        private int guideLineGridVerCount = 75;
        private int guideLineGridHorCount = 120;

        // padding that scroll lock frame line
        private double paddingLeft = 60.0;
        /// <summary>
        /// InitGrid replaces all four paddings with overViewSize times the grid zoom.
        /// </summary>
        private double paddingTop = 60.0;
        private double paddingRight = 60.0;
        private double paddingBottom = 60.0;

        // max rectangle width between grid cell
        private double MaxRectangleWidth = 8.0;

        // point can only move limited area
        private double canMoveOverDistanceHor = 40.0;
        /// <summary>
        /// InitGrid replaces both with the left and top padding.
        /// </summary>
        private double canMoveOverDistanceVer = 40.0;

        private double _bezierPointWhith = 8.0;

        // projector matrix size
        private double pjScreenWidth = 1920.0;
        /// <summary>
        /// SetProjectorId replaces these with the view model's resolution before InitGrid runs.
        /// </summary>
        private double pjScreenHeight = 1080.0;

        // move padding grid area px
        private double overViewSize = 600.0;
        // 調整グリットの移動可能範囲
        private double detailAdjMoveLimit = 600.0;

        // 補正アスペクト表示サイズ
        private double pjScreenWidthAspect = 1920.0;
        /// <summary>
        /// InitGrid recomputes these so the aspect area fits inside the resolution.
        /// </summary>
        private double pjScreenHeightAspect = 1080.0;
        #endregion

        // 目印グリットを対象アスペクト比表示する場合の、表示アスペクト比を求める。
        // アスペクト比は21：9、17：9、16：9、16：10と4：3の５個タイプがある
        private const int TYPE_ASPECT_DISPLAY_ALL_RESOLUTION = 0;
        /// <summary>
        /// _optionAspectType is OptionAspectIndex plus one when the ratio check is on, so index 2
        /// (16:9) becomes TYPE_ASPECT_DISPLAY_16_9 = 3, and 0 means the full resolution is shown.
        /// </summary>
        private const int TYPE_ASPECT_DISPLAY_21_9 = 1;
        private const int TYPE_ASPECT_DISPLAY_17_9 = 2;
        private const int TYPE_ASPECT_DISPLAY_16_9 = 3;
        private const int TYPE_ASPECT_DISPLAY_16_10 = 4;
        private const int TYPE_ASPECT_DISPLAY_4_3 = 5;

        // グリット分析、分析一時結果（短い時間で何度呼ばれるため、これらのオブジェクトをリフレシュ回避のため）
        private List<RectIntersection> geoGridRectangles = new List<RectIntersection>();
        private List<RectIntersection> selectedRectangles = new List<RectIntersection>();
        private List<Point> selectedPoints = new List<Point>();

        // 制御点位置
        private int _selectedPointStartRow = 999;
        private int _selectedPointStartCol = 999;
        private int _selectedPointEndRow;
        private int _selectedPointEndCol;

        //　ズーム率
        private double _zoom = 0.25;

        // 画鋲画素数/グリッド画素数（比例係数）
        private double realScaleX;
        private double realScaleY;

        // 操作グリット1つ当たりのリアルグリット点数（1以上、操作1グリットコマ数）
        private int oneOpeGridHasRealGridNumH;
        private int oneOpeGridHasRealGridNumV;
        // 操作グリット1つ当たりのリアルグリット点数（1以上、操作1グリットコマ数）
        private int oneDispGridHasRealGridNumH;
        private int oneDispGridHasRealGridNumV;

        // 移動制限値
        private double _limitXMin = uint.MaxValue;
        private double _limitXMax = uint.MaxValue;
        private double _limitYMin = uint.MaxValue;
        private double _limitYMax = uint.MaxValue;

        /// <summary>
        /// Sizes the viewbox, container, canvas and border to the resolution plus overViewSize on
        /// each side, e.g. 1920x1080 with 600 gives 3120x2280, then derives scales, the aspect
        /// display size and the operation grid lines.
        /// </summary>
        private void InitGrid()
        {
            gridViewbox.Width = pjScreenWidth + overViewSize * 2;
            gridViewbox.Height = pjScreenHeight + overViewSize * 2;

            gridContainer.Width = pjScreenWidth + overViewSize * 2;
            gridContainer.Height = pjScreenHeight + overViewSize * 2;

            // Each zoom divides the container size by the same expression that was just assigned
            // to it, so it works out to 1 and the paddings equal overViewSize.
            var gridZoomX = gridContainer.Width / (pjScreenWidth + overViewSize * 2);
            var gridZoomY = gridContainer.Height / (pjScreenHeight + overViewSize * 2);

            paddingLeft = overViewSize * gridZoomX;
            paddingTop = overViewSize * gridZoomY;
            paddingRight = overViewSize * gridZoomX;
            paddingBottom = overViewSize * gridZoomY;

            canMoveOverDistanceHor = paddingLeft;
            canMoveOverDistanceVer = paddingTop;

            gridCanvas.Width = gridContainer.Width;
            gridCanvas.Height = gridContainer.Height;

            gridBorder.Width = gridContainer.Width;
            gridBorder.Height = gridContainer.Height;

            // Both sides come from the border width, so the outside border is square, e.g. 3120/32
            // = 97.5.
            gridOutSideBorder.Width = gridBorder.Width / 32;
            gridOutSideBorder.Height = gridBorder.Width / 32;

            dispPointHorCount = dispGridHorCount + 1;
            dispPointVerCount = dispGridVerCount + 1;

            realScaleX = pjScreenWidth / (gridContainer.Width - paddingLeft - paddingRight);
            realScaleY = pjScreenHeight / (gridContainer.Height - paddingTop - paddingBottom);

            // Cell sizes are the inner area divided by the counts, e.g. 1920/120 = 16 per guide
            // cell.
            var subGridWidth = (gridCanvas.Width - paddingLeft - paddingRight) / dispGridHorCount;
            var subGridHeight = (gridCanvas.Height - paddingTop - paddingBottom) / dispGridVerCount;

            var guideLineWidth = (gridCanvas.Width - paddingLeft - paddingRight) / guideLineGridHorCount;
            var guideLineHeight = (gridCanvas.Height - paddingTop - paddingBottom) / guideLineGridVerCount;

            // The inner area size passed here is the canvas minus both margins, which equals the
            // resolution; the origin is the top-left padding.
            gridCanvas.SetRealWarpData(warpDataReal, 0, 0, realScaleX, realScaleY, paddingLeft, paddingTop, gridCanvas.Width - (2 * overViewSize), gridCanvas.Height - (2 * overViewSize), false, _zoom);

            // The aspect option is used only when the ratio check is on; otherwise type 0 keeps
            // the full resolution.
            var warpData = GetGeoWarpAdjData();
            if (warpData.OptionAspectRatioCheck)
            {
                _optionAspectType = warpData.OptionAspectIndex + 1;
            }
            else
            {
                _optionAspectType = 0;
            }
            // 補正アスペクト比を合わせる
            double pjScreenWidthTmp = pjScreenWidth;
            double pjScreenHeightTmp = pjScreenHeight;
            // For type 0 or any unmatched value, the width and height stay as the resolution, so
            // the aspect area equals the full screen.
            switch (_optionAspectType)
            {
                case TYPE_ASPECT_DISPLAY_21_9:
                    pjScreenWidthTmp = 21;
                    pjScreenHeightTmp = 9;
                    break;
                case TYPE_ASPECT_DISPLAY_17_9:
                    pjScreenWidthTmp = 17;
                    pjScreenHeightTmp = 9;
                    break;
                case TYPE_ASPECT_DISPLAY_16_9:
                    pjScreenWidthTmp = 16;
                    pjScreenHeightTmp = 9;
                    break;
                case TYPE_ASPECT_DISPLAY_16_10:
                    pjScreenWidthTmp = 16;
                    pjScreenHeightTmp = 10;
                    break;
                case TYPE_ASPECT_DISPLAY_4_3:
                    pjScreenWidthTmp = 4;
                    pjScreenHeightTmp = 3;
                    break;
            }

            // 補正アスペクト表示
            pjScreenWidthAspect = pjScreenWidth;
            // Fit by width first and, if the height overflows, fit by height: 1920x1080 at 4:3
            // gives 1920/4*3 = 1440 > 1080, so the height becomes 1080 and the width 1080/3*4 =
            // 1440; at 21:9 the height 1920/21*9 ≈ 822.9 fits.
            pjScreenHeightAspect = pjScreenWidth / pjScreenWidthTmp * pjScreenHeightTmp;
            if (pjScreenHeightAspect > pjScreenHeight)
            {
                pjScreenHeightAspect = pjScreenHeight;
                pjScreenWidthAspect = pjScreenHeight / pjScreenHeightTmp * pjScreenWidthTmp;
            }

            DeleteOpeGridLine();
            DrawOpeGridLine();

            _isBezierMode = false;
            RefreshMiddleButton();
        }

        /// <summary>
        /// FmpOutput and ProjectorObject hosts are handled the same way; a direction other than the
        /// four listed leaves FlipAngle unchanged, and the stored offsets are fractions of the
        /// scrollable extent, so 0.5 scrolls to the middle.
        /// </summary>
        private void RefreshImageDirection()
        {
            BaseObject? dev = IIAController.Controller.MasterDataManager.Default.GetObject(this._projectId);
            if (dev is FmpOutput)
            {
                FmpOutput? host = dev as FmpOutput;

                if (host != null)
                {
                    if (host.FmpInfo.ImageDirection == ImageDirectionTypes.Landscape)
                    {
                        viewModel.FlipAngle = 0;
                    }
                    else if (host.FmpInfo.ImageDirection == ImageDirectionTypes.Landscape_Flipped)
                    {
                        viewModel.FlipAngle = 180;
                    }
                    else if (host.FmpInfo.ImageDirection == ImageDirectionTypes.RIGHT_LANDSCAPE)
                    {
                        viewModel.FlipAngle = 90;
                    }
                    else if (host.FmpInfo.ImageDirection == ImageDirectionTypes.LEFT_LANDSCAPE)
                    {
                        viewModel.FlipAngle = 270;
                    }
                    mainsv.ScrollToHorizontalOffset(mainsv.ScrollableWidth * host.FmpInfo.GeoHorizontalOffset);
                    mainsv.ScrollToVerticalOffset(mainsv.ScrollableHeight * host.FmpInfo.GeoVerticalOffset);
                }
            }
            else if (dev is ProjectorObject)
            {
                ProjectorObject? host = dev as ProjectorObject;
                if (host != null)
                {
                    if (host.ProjectorInfo.ImageDirection == ImageDirectionTypes.Landscape)
                    {
                        viewModel.FlipAngle = 0;
                    }
                    else if (host.ProjectorInfo.ImageDirection == ImageDirectionTypes.Landscape_Flipped)
                    {
                        viewModel.FlipAngle = 180;
                    }
                    else if (host.ProjectorInfo.ImageDirection == ImageDirectionTypes.RIGHT_LANDSCAPE)
                    {
                        viewModel.FlipAngle = 90;
                    }
                    else if (host.ProjectorInfo.ImageDirection == ImageDirectionTypes.LEFT_LANDSCAPE)
                    {
                        viewModel.FlipAngle = 270;
                    }
                    mainsv.ScrollToHorizontalOffset(mainsv.ScrollableWidth * host.ProjectorInfo.GeoHorizontalOffset);
                    mainsv.ScrollToVerticalOffset(mainsv.ScrollableHeight * host.ProjectorInfo.GeoVerticalOffset);
                }
            }
        }

        #region undo/redo operation

        /// <summary>
        /// The undo snapshot is taken and undo is locked before the press is handled, even when the
        /// press is then ignored because geometry is disabled; capturing the mouse keeps move and
        /// button events coming to the canvas when the pointer leaves it.
        /// </summary>
        private void gridCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            moveGridUndo = new UndoMouseEvent();
            moveGridUndo.OwnerUIParts = this;
            CollectUndoPointsInfo(moveGridUndo, true);
            UndoUtils.Lock();

            Point endPoint = e.GetPosition((UIElement)sender);
            Grid_MouseLeftButtonDown(endPoint);
            ((UIElement)sender).CaptureMouse();
        }

        /// <summary>
        /// Ignored unless geometry is enabled, and also ignored in mode 0 with keystone on;
        /// otherwise records the press, rebuilds selectedPoints from the selected rectangles and
        /// decides whether the current selection survives.
        /// </summary>
        private void Grid_MouseLeftButtonDown(Point endPoint)
        {
            if (GetGeoWarpAdjData().IsGeoEnable != 1)
            {
                return;
            }
            if (_geoAdjMode == 0 && _isKeyStone)
            {
                return;
            }
            // グリッド選択調査
            bool isNeedReselect = false;
            mouseDown = true;
            mouseDownPoint = endPoint;
            mouseMovePoint = endPoint;
            selectedPoints.Clear();
            // Every rectangle adds its center to selectedPoints, and isNeedReselect becomes true
            // if the press falls inside any rectangle already marked selected.
            for (int i = 0; i < selectedRectangles.Count; i++)
            {
                var rect = selectedRectangles[i].Rectangle;
                Point pt = GetCenterPoint(rect);
                Rect mrect = GetRect(rect);
                var point = new Point(pt.X, pt.Y);
                selectedPoints.Add(point);
                if (mrect.Contains(mouseDownPoint))
                {
                    if (selectedRectangles[i].Selected == true)
                    {
                        isNeedReselect = true;
                    }
                }
            }
            if (isNeedReselect == false)
            {
                // Ctrl counts only when the stored key event has the Control modifier and the key
                // itself is a Ctrl key, in Bezier mode.
                if (_geoAdjMode == 1 && _keyEvent != null && _keyEvent.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Control)
                    && (_keyEvent.Key == Key.LeftCtrl || _keyEvent.Key == Key.RightCtrl))
                {
                    // Ctrlを押しているなら選択を維持する
                    _bezierOpePointIdx = 0;
                }
                else
                {
                    // ベジェの場合はベジェの制御点を探す
                    if (_geoAdjMode == 1)
                    {
                        _bezierOpePointIdx = GetSelectBezierOpePoint(mouseDownPoint);
                    }

                    // Outside Bezier mode the index keeps its previous value, so the selection is
                    // cleared only when that value is 0 or less.
                    if (_bezierOpePointIdx <= 0)
                    {
                        selectedRectangles.Clear();
                        selectedPoints.Clear();
                    }
                }
            }
            else
            {
                // ベジェの場合はベジェの制御点を探す
                if (_geoAdjMode == 1)
                {
                    _bezierOpePointIdx = GetSelectBezierOpePoint(mouseDownPoint);
                }
                // Pressing on an already selected cell always ends with the index at 0, so the
                // drag applies to the selection rather than to a handle.
                _bezierOpePointIdx = 0;
            }

            // The rubber-band rectangle restarts at zero size at the press point.
            selectArea.SetValue(Canvas.LeftProperty, mouseDownPoint.X);
            selectArea.SetValue(Canvas.TopProperty, mouseDownPoint.Y);
            selectArea.Width = 0;
            selectArea.Height = 0;
        }

        private void gridCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (GetGeoWarpAdjData().IsGeoEnable != 1)
            {
                return;
            }
            Point endPoint = e.GetPosition((UIElement)sender);
            // Only Shift alone matches this exact comparison, so Shift with Ctrl does not lock the
            // axis.
            if (Keyboard.Modifiers == ModifierKeys.Shift)
            {
                // The smaller change is dropped: a press at (100,100) and a move to (130,110) give
                // (130,100); on a tie the X is locked.
                if (System.Math.Abs(endPoint.X - mouseDownPoint.X) > System.Math.Abs(endPoint.Y - mouseDownPoint.Y))
                {
                    endPoint.Y = mouseDownPoint.Y;
                }
                else
                {
                    endPoint.X = mouseDownPoint.X;
                }
            }
            Grid_MouseMove(endPoint);
        }
        #endregion

    }
}
