/*
 * Lets the user drag the geometric warp grid of one projector output on a canvas that extends past
 * the projected image by a margin on every side. SetProjectorId must run first: it reads the
 * output resolution, picks the margin sizes, sizes the canvas through InitGrid, configures the
 * native grid calculator and allocates the warp arrays. A left-button press then records undo
 * state and decides whether the press starts a drag of the selected points, a bezier handle drag
 * or a rubber-band selection. Mouse moves clamp the pointer position and either redraw the moving
 * grid or resize the selection box. The handlers share mouseDown, mouseDownPoint, the
 * index-aligned selectedRectangles and selectedPoints lists, and _bezierOpePointIdx.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Windows.Interop;
using IIAController.Controller;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.FMP;
using Wpf.Ui.Controls;
using MessageBox = System.Windows.MessageBox;
using LorviZa.Service;

namespace LorviZa.Views.Pages;

/// <summary>
/// GeoAdjustGridPanel.xaml の相互作用ロジック
/// </summary>
public partial class GeoAdjustGridPanel : BasePage
{
    // Grid modes set by SetGeoAdjustMode: 0 on the basic tab, 1 on the detail (bezier) tab.
    private enum GeoAdjustMode { BRICK_MODE = 0, BEZIER_MODE = 1 }

    // Results of GetMoveType: one point, a horizontal run, a vertical run, an area, or any
    // other set that is moved point by point.
    private enum GridMoveType { OnlyOneGrid = 1, SameHorGrid = 2, SameVerGrid = 3, RectArea = 4, DefectGrid = 5 }

    // The bezier handle that was hit; 0 is none.
    private enum BezierOpePointIdx { Left = 1, Top = 2, Right = 3, Bottom = 4 }


    private int
        _geoAdjMode; //視点幾何補正 0=KEYSTONE 1=BEZIER 2=LATTICE 3=MESH 4=MAPPING KIT(視点)モード（メイン画面の右カラム）

    private bool _geoEnable; //幾何補正のオンオフ状態
    private bool _isKeyStone; //キーストーン補正のオンオフ状態
    private int _coordinateMode; //座標軸モード（メイン画面の右カラム）
    private bool _isOpePointShowAllways;
    private int totalPointHorCount; //全体グリッド構成水平点数
    private int totalPointVerCount; //全体グリッド構成垂直点数
    private int dispPointHorCount; //プロジェクター出力範囲内の全体グリッド構成水平点数
    private int dispPointVerCount; //プロジェクター出力範囲内の全体グリッド構成垂直点数
    private bool mouseDown = false; //マウスダウンの状態
    private bool _isMoveKey;
    private const int WM_MOUSEHWHEEL = 0x020E; // マウスホイールインプットメッセージ
    private Point mouseDownPoint; //マウスダウン時の位置
    private Point mouseMovePoint; //マウス移動時の位置

    private int
        _bezierOpePointIdx =
            0; //OperationGrid 操作点そのものはラインを引くため４点 0=none 1=left 2= right 3= top 4= bottom

    private RmiaPosition2D[,] warpDataReal = null; //実ワープデータ
    private RmiaPosition2D[,] warpDataOpeH = null; //制御点ワープデータ横
    private RmiaPosition2D[,] warpDataOpeV = null; //制御点ワープデータ縦
    private RmiaPosition2D[,] warpDataDispH = null; //枠表示 横表示用のデータ
    private RmiaPosition2D[,] warpDataDispV = null; //枠表示　 縦表示用のデータ

    private bool _is4CornerNotify = false; //4隅リセット通知したかどうか
    private FmpController _controller; //使用するwarp_fmp_0
    private int _outputIndex = 0; //CANVASで設定するOUTPUT
    private int _selectedPointStartRow = 999; //選択した四角の開始ROW
    private int _selectedPointStartCol = 999; //選択した四角の開始COL
    private int _selectedPointEndRow = 0; //選択した四角の終了ROW
    private int _selectedPointEndCol = 0; //選択した四角の終了COL
    /// <summary>
    /// Default output size, replaced by the resolution read in SetProjectorId.
    /// </summary>
    private double pjScreenWidth = 1920; //プロジェクター出力画面
    private double pjScreenHeight = 1080; //プロジェクター出力画面
    private double realScaleX;
    private double realScaleY;
    private double paddingLeft = 60;
    private double paddingTop = 60;
    private double paddingRight = 60;
    private double paddingBottom = 60;
    private int oneOpeGridHasRealGridNumH; //1つのオペ表示グリッドの制御実グリッドの数（すでにかけた（H）
    private int oneOpeGridHasRealGridNumV; //1つのオペ表示グリッドの制御実グリッドの数　（V）
    private int oneDispGridHasRealGridNumH; //1つの表示グリッドの制御実グリッドの数　（H）
    private int oneDispGridHasRealGridNumV; //1つの表示グリッドの制御実グリッドの数　（V）
    /// <summary>
    /// InitGrid overwrites both with the left and top padding, so the grid may be dragged as far
    /// outside the output as the margin is wide.
    /// </summary>
    private double canMoveOverDistanceHor = 40;
    private double canMoveOverDistanceVer = 40;
    /// <summary>
    /// Both sizes are overwritten in SetProjectorId (3000/600, or 6000/1200 at 4K); the initial 600
    /// only holds until then.
    /// </summary>
    double overViewSize = 600; //視点調整の流さどの程度観るのか.プロジェクター解像度と同じ大きさ
    double borderOverViewSize = 600; //青線のにグリッドを出すかのバーファ領域

    /// <summary>
    /// Set with overViewSize in SetProjectorId; Grid_MouseMove uses it as the largest distance, in
    /// canvas units, that any selected point may sit from its original position.
    /// </summary>
    double detailAdjMoveLimit = 600;  //詳細調整の移動制限

    private double MaxRectangleWidth = 8;
    private double _bezierPointWhith = 8;
    private int totalGridHorCount = 120;
    private int totalGridVerCount = 75;
    private int dispGridHorCount = 1;
    private int dispGridVerCount = 1;
    private int dispOpeHorGridCount = 2;
    private int dispOpeVerGridCount = 2;
    private int guideLineGridVerCount = 54;
    private int guideLineGridHorCount = 96;

    /// <summary>
    /// selectedPoints holds one center per entry of selectedRectangles, in the same order;
    /// Grid_MouseLeftButtonDown rebuilds it on every press and Grid_MouseMove indexes both lists
    /// with the same i.
    /// </summary>
    List<RectIntersection> geoGridRectangles = new List<RectIntersection>(); //Oeration用の赤四角
    List<RectIntersection> selectedRectangles = new List<RectIntersection>(); //選択した赤四角
    List<Point> selectedPoints = new List<Point>(); //選択した赤四角の初期位置

    private Line _bezierOpeLineLeft = new Line(); //位置調整左線(operationGrid用)
    private Line _bezierOpeLineRight = new Line(); //位置調整右線(operationGrid用)
    private Line _bezierOpeLineTop = new Line(); //位置調整上線(operationGrid用)
    private Line _bezierOpeLineBottom = new Line(); //位置調整下線(operationGrid用)
    private Rectangle _bezierOpePointLeft = new Rectangle(); //位置調整左ポイント(operationGrid用)
    private Rectangle _bezierOpePointRight = new Rectangle(); //位置調整右ポイント(operationGrid用)
    private Rectangle _bezierOpePointTop = new Rectangle(); //位置調整上ポイント(operationGrid用)
    private Rectangle _bezierOpePointBottom = new Rectangle(); //位置調整下ポイント(operationGrid用)

    private string _projectId = "";
    private GeoAdjustGridPanelViewModel viewModel = new GeoAdjustGridPanelViewModel();
    private ScaleTransform _scaleTransform = new ScaleTransform();

    private HwndSource _hwndSource;

    private KeyEventArgs _keyEvent;
    private bool _isPageLoaded;
    private bool _isBezierMode;
    private bool _isUpdateCursor;
    private bool _isFromCoordinate;
    private UndoMouseEvent moveGridUndo;
    private UndoMouseEvent keyDownUndo;
    private UndoGeoPointBezier bezierPointsUndo;
    private UndoGeoSetGridSize setGridSizeUndo;
    /// <summary>
    /// _lastMove keeps the result of the latest DrawMovingGrids call; _lastDrawTime is the mark for
    /// the one-second check at the end of Grid_MouseMove; _zoom is passed to the canvas in
    /// InitGrid.
    /// </summary>
    private Point _lastMove = new Point(0, 0);
    private DateTime _lastDrawTime = DateTime.Now;
    private double _zoom = 0.25;

    [DllImport("user32.dll", EntryPoint = "WindowFromPoint")]
    private static extern nint WindowFromPoint(Point pt);
    
    /// <summary>
    /// Wires the view model, the native grid library and its three callbacks before any projector
    /// is chosen.
    /// </summary>
    public GeoAdjustGridPanel()
    {
        // Set before InitializeComponent so the bindings in the XAML resolve against this view
        // model as they are created.
        DataContext = viewModel;
        // The library handle has to exist before the callbacks are registered, because
        // registration is made against that handle.
        _gridCalcNative = new IIAGridCalcNative();
        _gridCalcHandle = _gridCalcNative.InitLibrary();
     
        // Named elements such as gridCanvas and gridContainer exist only after this call, so every
        // later line that touches them must come after it.
        InitializeComponent();
        gridCanvas.Focusable = true;
        // Holding the delegates in fields keeps them reachable while the page lives; a delegate
        // passed only as a temporary could be collected while the native side still calls it.
        _realCallback = RealGridCallback;
        _opeCallback = OpeGridCallback;
        _dispCallback = DispGridCallback;
        _gridCalcNative.GridManager_RegistCallback(_gridCalcHandle, _realCallback, _opeCallback, _dispCallback);
        CreateBezierOpePoint();
        // Zooming the container through a layout transform changes the size the scroll viewer
        // sees, so scrolling follows the zoom.
        gridContainer.LayoutTransform = _scaleTransform;

    }

    private LorviZa.Service.IIAGridCalcNative _gridCalcNative = null;
    private LorviZa.Service.WarpGridRealCallback _realCallback;
    private LorviZa.Service.WarpGridOpeCallback _opeCallback;
    private LorviZa.Service.WarpGridDispCallback _dispCallback;

    private nint _gridCalcHandle = IntPtr.Zero;

    /// <summary>
    /// Rebuilds the whole grid for one projector output; the steps depend on each other, since the
    /// margins chosen from the resolution feed InitGrid and the native parameters.
    /// </summary>
    public void SetProjectorId(string projectorId)
    {
        // 管理IDの再取得
        _projectId = projectorId;

        //使用するwarp_fmp_0の割り出し
        _controller = new FmpController();
        _controller = GetFmpControllerByOutput(projectorId);
        // Output窓で設定するOUTPUTの割り出し画面名からOUTPUTとソースを指定してWARP_FMPを決めます
        _outputIndex = GetFmpOutputIndex(projectorId);
        // Refreshed first so the resolution read on the next two lines belongs to this projector
        // and not to the one shown before.
        viewModel.UpdateShowData(_projectId);
        pjScreenWidth = viewModel.FmpOutputResolutionWidth;
        pjScreenHeight = viewModel.FmpOutputResolutionHeight;
        
        // Either dimension reaching 4K doubles the margins. Example: 1920x1080 gets overViewSize
        // 3000, so the canvas is 1920 + 2*3000 = 7920 wide; 3840x2160 gets 6000, giving 3840 +
        // 12000 = 15840.
        if (pjScreenWidth >= 3840 || pjScreenHeight >= 2160)
        {
            borderOverViewSize = 1200;
            overViewSize = 6000;
            detailAdjMoveLimit = 6000;
        }
        else
        {
            borderOverViewSize = 600;
            overViewSize = 3000;
            detailAdjMoveLimit = 3000;
        }

        var fmpOutputObj = MasterDataManager.Default.GetObject(_projectId) as FmpOutput;
        if (fmpOutputObj != null)
        {
            // Maps the image direction of the output to a rotation angle: landscape 0, rotated
            // 180, clockwise portrait 90, counterclockwise portrait 270; any other value leaves
            // FlipAngle as it was.
            if (fmpOutputObj.FmpInfo.ImageDirection == GarvoLio.Enumeration.ImageDirectionTypes.Landscape)
            {
                
                viewModel.FlipAngle = 0;
            }
            else if (fmpOutputObj.FmpInfo.ImageDirection == GarvoLio.Enumeration.ImageDirectionTypes.ROTATE)
            {
                
                viewModel.FlipAngle = 180;
            }
            else if (fmpOutputObj.FmpInfo.ImageDirection == GarvoLio.Enumeration.ImageDirectionTypes.Portrait_Clockwise)
            {
                
                viewModel.FlipAngle = 90;
            }
            else if (fmpOutputObj.FmpInfo.ImageDirection == GarvoLio.Enumeration.ImageDirectionTypes.Portrait_Counterclockwise)
            {
                
                viewModel.FlipAngle = 270;
            }
            // The stored offsets are fractions of the scrollable extent, so 0.5 scrolls to the
            // middle whatever the canvas size.
            mainsv.ScrollToHorizontalOffset(mainsv.ScrollableWidth * fmpOutputObj.FmpInfo.GeoHorizontalOffset);
            mainsv.ScrollToVerticalOffset(mainsv.ScrollableHeight * fmpOutputObj.FmpInfo.GeoVerticalOffset);
        }

        // Runs after the margin sizes are chosen, because InitGrid derives canvas size and padding
        // from overViewSize and borderOverViewSize.
        InitGrid();
       
            //init
            var realsize = new RmiaUnitSize() { HorSize = (int)pjScreenWidth, VerSize = (int)pjScreenHeight };
            // The native calculator gets the output size (as both sizes), the 96x54 guide line
            // grid, the 2x2 display grid, the 1x1 row/column grid and the margin on each axis.
            var guidline = new RmiaUnitSize() { HorSize = guideLineGridHorCount, VerSize = guideLineGridVerCount };
            var rowcol = new RmiaUnitSize() { HorSize = dispGridHorCount, VerSize = dispGridVerCount };
            var disp_grid = new RmiaUnitSize() { HorSize = dispOpeHorGridCount, VerSize = dispOpeVerGridCount };
            _gridCalcNative.GridManager_SetParam(_gridCalcHandle, ref realsize, ref realsize, ref guidline, ref disp_grid, ref rowcol, overViewSize, overViewSize, false);
            
            var realSize = _gridCalcNative.GridManager_GetRealGridSize(_gridCalcHandle);
            var opeSize = _gridCalcNative.GridManager_GetOpeGridSize(_gridCalcHandle);
            var dispSize = _gridCalcNative.GridManager_GetDispGridSize(_gridCalcHandle);
            // One entry per guide line intersection, rows first: 54+1 by 96+1 = 55x97.
            warpDataReal = new RmiaPosition2D[guidline.VerSize + 1, guidline.HorSize + 1];
            // Sized with integer division: rows = rowcol.VerSize + 1, columns = rowcol.HorSize *
            // (guide count / rowcol count + 3). With the 1x1 grid this gives 2x99 for horizontal
            // lines and 2x57 for vertical ones; the 2x2 display arrays below become 3x102 and
            // 3x60.
            warpDataOpeH = new RmiaPosition2D[rowcol.VerSize + 1,
                rowcol.HorSize * ((guidline.HorSize / rowcol.HorSize) + 3)];
            warpDataOpeV = new RmiaPosition2D[rowcol.HorSize + 1,
                rowcol.VerSize * ((guidline.VerSize / rowcol.VerSize) + 3)];
            warpDataDispH = new RmiaPosition2D[disp_grid.VerSize + 1,
                disp_grid.HorSize * ((guidline.HorSize / disp_grid.HorSize) + 3)];
            warpDataDispV = new RmiaPosition2D[disp_grid.HorSize + 1,
                disp_grid.VerSize * ((guidline.VerSize / disp_grid.VerSize) + 3)];
            // Fills the arrays just allocated, then restores the saved zoom and lets the native
            // side set up its basic calculation from the parameters given above.
            InitWarpData();
            viewModel.Scale = ProjectManager.GetInstance().ManualGeoScale;
            _gridCalcNative.GridManager_InitBasicCalcParam(_gridCalcHandle);
    }

    /// <summary>
    /// グリッドの初期化
    /// </summary>
    private void InitGrid()
    {
        //gridCanvasと行・列数は固定で行間引き、列間引きで座標表現

        gridViewbox.Width = pjScreenWidth + overViewSize * 2;
        // The viewbox, container and canvas all share one size: the output plus the margin on both
        // sides.
        gridViewbox.Height = pjScreenHeight + overViewSize * 2;

        gridContainer.Width = pjScreenWidth + overViewSize * 2; 
        gridContainer.Height = pjScreenHeight + overViewSize * 2;

        //グリッドキャンバスエリア拡大幅
        double scaleX = gridContainer.Width / (pjScreenWidth  + overViewSize * 2);
        // The container was just sized with this same expression, so both scales come out as 1 and
        // each padding equals overViewSize; with a 1920 output and 3000 margin, the output area
        // starts at 3000 and ends at 4920.
        double scaleY = gridContainer.Height / (pjScreenHeight  + overViewSize * 2);
        paddingLeft = overViewSize * scaleX;
        paddingTop = overViewSize * scaleY;
        paddingRight = overViewSize * scaleX;
        paddingBottom = overViewSize * scaleY;
         
        canMoveOverDistanceHor = paddingLeft;
        canMoveOverDistanceVer = paddingTop; //キャンバスエリアははみ出すことができる

        gridCanvas.Width = gridContainer.Width;
        gridCanvas.Height = gridContainer.Height;
        // The border is wider than the output by borderOverViewSize per side and is shifted by the
        // difference of the two margins so it stays centered. Example: 3000 - 600 = 2400, width
        // 1920 + 1200 = 3120, so it spans 2400 to 5520 around the output area 3000 to 4920.
        gridBorder.Width = pjScreenWidth + borderOverViewSize * 2;
        gridBorder.Height = pjScreenHeight + borderOverViewSize * 2;
        gridBorder.SetValue(Canvas.LeftProperty, overViewSize-borderOverViewSize);
        gridBorder.SetValue(Canvas.TopProperty, overViewSize-borderOverViewSize);
 
        // Both sides use the border width, so the outer frame element is always square.
        gridOutSideBorder.Width = gridBorder.Width / 32;
        gridOutSideBorder.Height = gridBorder.Width / 32;

        //四角で交点（Point）の数はグリット数 + 1

        totalPointHorCount = totalGridHorCount + 1;
        totalPointVerCount = totalGridVerCount + 1;
        dispPointHorCount = dispGridHorCount + 1;
        dispPointVerCount = dispGridVerCount + 1;

        // 制御点と実際の座標点の比率
        realScaleX = pjScreenWidth / (gridContainer.Width - paddingLeft - paddingRight);
        realScaleY = pjScreenHeight / (gridContainer.Height - paddingTop - paddingBottom);


         // The drawing area handed to the canvas is its size minus both margins, which is the
         // output size.
         gridCanvas.SetRealWarpData(warpDataReal,0,0, realScaleX, realScaleY,paddingLeft, paddingTop,gridCanvas.Width - 2 * overViewSize,gridCanvas.Height- 2 * overViewSize, false, _zoom);
         // Old operation lines are removed before new ones are drawn, and bezier mode is left so
         // the page starts in plain point editing.
         DeleteOpeGridLine();
         DrawOpeGridLine();

         _isBezierMode = false;
         RefreshMiddleButton();
    }
    
    
    bool _isShowGuideLine = true;

    /// <summary>
    /// Takes the undo snapshot of the current points before anything moves, so one
    /// press-drag-release can be undone as one step.
    /// </summary>
    private void gridCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // 「Undo/Redo」に備蓄する処理
        moveGridUndo = new UndoMouseEvent();
        moveGridUndo.OwnerUIParts = this;

        CollectUndoPointsInfo(moveGridUndo, true);

        // The undo manager is locked at the start of the gesture, before any point is changed.
        UndoUtils.Lock();

        // Positions are taken relative to the canvas, the same space as the rectangles and
        // selectArea.
        var endPoint = e.GetPosition((IInputElement)sender);

        Grid_MouseLeftButtonDown(endPoint);
      
        ((UIElement)sender).CaptureMouse();
    }

    /// <summary>
    /// Decides what the press starts: a drag of the selected points, a bezier handle drag, or a new
    /// rubber-band selection.
    /// </summary>
    private void Grid_MouseLeftButtonDown(Point endPoint)
    {
        // On these early returns mouseDown stays false, so the following moves are ignored by
        // gridCanvas_MouseMove.
        if (GetGeoWarpAdjData().IsGeoEnable != 1)
        {
            return;
        }

        // KEYSTONEボタンならなにもしない
        if (_geoAdjMode == (int)GeoAdjustMode.BRICK_MODE && _isKeyStone == true)
        {
            return;
        }



        bool dragFlag = false;

        mouseDown = true;
        mouseDownPoint = endPoint;
        mouseMovePoint = endPoint;
        // Each selected rectangle's current center is stored as its start position for this drag;
        // the press counts as a drag only when it lands inside a rectangle marked Selected.
        selectedPoints.Clear();
        for(int i=0;i<selectedRectangles.Count;i++){
            Rectangle rect = selectedRectangles[i].Rectangle;
            var centerPoint = GetCenterPoint(rect);
            var rectArea = GetRect(rect);
            Point point = new Point(centerPoint.X, centerPoint.Y);
            selectedPoints.Add(point);
            if (rectArea.Contains(mouseDownPoint) && selectedRectangles[i].Selected == true)
            {
                dragFlag = true;
            }
        }
        if (!dragFlag)
        {



            // With Ctrl held on the bezier tab the handle hit test is skipped and the existing
            // selection kept, so the press only starts a selection box.
            if (_geoAdjMode == (int)GeoAdjustMode.BEZIER_MODE && _keyEvent != null &&
                _keyEvent.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Control))
            {
                if (_keyEvent.Key == Key.LeftCtrl || _keyEvent.Key == Key.RightCtrl)
                {
                    _bezierOpePointIdx = 0;
                    goto END;
                }
            }
            if (_geoAdjMode == (int)GeoAdjustMode.BEZIER_MODE)
            {
                _bezierOpePointIdx = GetSelectBezierOpePoint(mouseDownPoint);
                
            }
            // A press that hit neither a selected point nor a handle drops the current selection,
            // so the drag that follows draws a new box.
            if (_bezierOpePointIdx <= 0)
            {
                //ここではGridの計算をしない

                selectedRectangles.Clear();
                selectedPoints.Clear();
            }
        }
        else
        {
            // A press on a selected point always ends with the handle index at 0, so
            // Grid_MouseMove moves the points themselves and not a handle.
            if (_geoAdjMode == (int)GeoAdjustMode.BEZIER_MODE)
            {
                _bezierOpePointIdx = GetSelectBezierOpePoint(mouseDownPoint);
            }
            _bezierOpePointIdx = 0;
        }



        // Every path resets the selection box to zero size at the press point; Grid_MouseMove
        // grows it from there.
        END:

        selectArea.SetValue(Canvas.LeftProperty, mouseDownPoint.X);
        selectArea.SetValue(Canvas.TopProperty, mouseDownPoint.Y);
        selectArea.Width = 0;
        selectArea.Height = 0;
    }
    private double _canMoveLeft = -9999; //キャンバスのポジションはこれ以下に行ってはだめ
    private double _canMoveRight = 9999;//キャンバスのポジションはこれ以上に行ってはだめ
    private double _canMoveTop = -9999;//キャンバスのポジションはこれ以下に行ってはだめ
    private double _canMoveBottom = 9999;//キャンバスのポジションはこれ以上に行ってはだめ
    /// <summary>
    /// Ignores moves unless a press was accepted, then applies the Shift axis lock before the
    /// shared move logic.
    /// </summary>
    private void gridCanvas_MouseMove(object sender, MouseEventArgs e)
    {
        if (!mouseDown)
        {
            return;
        }

        if (GetGeoWarpAdjData().IsGeoEnable != 1)
        {
            return;
        }

        var endPoint = e.GetPosition((IInputElement)sender);
        // シフトキーが押されているとき水平・垂直方向だけ移動させる
        if (Keyboard.Modifiers == ModifierKeys.Shift)
        {
            // The larger displacement from the press point wins; the other coordinate snaps back.
            // Example: press (100,100), pointer (130,110): 30 > 10, so Y becomes 100 and the move
            // is horizontal. Equal distances keep Y and fix X.
            if (Math.Abs(endPoint.X - mouseDownPoint.X) > Math.Abs(endPoint.Y - mouseDownPoint.Y))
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


    private double _limitXMin = 0xFFFFFFFF;
    private double _limitXMax = 0xFFFFFFFF;
    private double _limitYMin = 0xFFFFFFFF;
    private double _limitYMax = 0xFFFFFFFF;
    
    /// <summary>
    /// Clamps the pointer for the current mode, then draws the moving grid, the bezier handle drag
    /// or the selection box.
    /// </summary>
    private void Grid_MouseMove(Point endPoint)
    {
        if (GetGeoWarpAdjData().IsGeoEnable != 1)
        {
            return;
        }

        // KEYSTONEボタンならなにもしない
        if (_geoAdjMode == (int)GeoAdjustMode.BRICK_MODE && _isKeyStone == true)
        {
            return;
        }


        //加工範囲を超えたらそれ以上、移動できない
        if (_geoAdjMode == (int)GeoAdjustMode.BEZIER_MODE && selectedRectangles.Count > 0)
        {
            // In bezier mode with selected points, only a handle can be dragged; a press elsewhere
            // moves nothing.
            if (_isBezierMode && _bezierOpePointIdx <= 0)
            {
                return;
            }
            if (_bezierOpePointIdx > 0)
            {
                // A handle may not leave the canvas: X is held in 0 to width, Y in 0 to height.
                if (endPoint.X < 0)
                {
                    endPoint.X = 0;
                }

                if (endPoint.X > gridCanvas.Width)
                {
                    endPoint.X = gridCanvas.Width;
                }

                if (endPoint.Y < 0)
                {
                    endPoint.Y = 0;
                }

                if (endPoint.Y > gridCanvas.Height)
                {
                    endPoint.Y = gridCanvas.Height;
                }
            }
            else
            {
                //選択したポイントそのものが詳細調整の移動制限以内に収める

                var limitXMin = 2*detailAdjMoveLimit;
                var limitXMax = 2*detailAdjMoveLimit;
                var limitYMin = 2*detailAdjMoveLimit;
                var limitYMax = 2*detailAdjMoveLimit;


                for (int i = 0; i < selectedRectangles.Count; i++)
                {
                    // For each point the distance it has already moved from its original left/top
                    // is subtracted from the limit, giving its remaining room each way; the
                    // smallest room over all points wins, so the whole group stops together.
                    // Example: limit 3000 and a point already moved +500 on X gives 3500 of room
                    // to the left and 2500 to the right.
                    Point currentPoint = selectedPoints[i];

                    
                    if (Math.Abs(-1f*detailAdjMoveLimit - (currentPoint.X - selectedRectangles[i].OriLeft)) < limitXMin)
                    {
                        limitXMin = Math.Abs(-1f*detailAdjMoveLimit - (currentPoint.X - selectedRectangles[i].OriLeft));
                    }

                    if (Math.Abs(detailAdjMoveLimit - (currentPoint.X - selectedRectangles[i].OriLeft)) < limitXMax)
                    {
                        limitXMax = detailAdjMoveLimit - (currentPoint.X - selectedRectangles[i].OriLeft);
                    }


                    if (Math.Abs(-1f*detailAdjMoveLimit - (currentPoint.Y - selectedRectangles[i].OriTop)) < limitYMin)
                    {
                        limitYMin = Math.Abs(-1f*detailAdjMoveLimit - (currentPoint.Y - selectedRectangles[i].OriTop));
                    }

                    if (Math.Abs(detailAdjMoveLimit - (currentPoint.Y - selectedRectangles[i].OriTop)) < limitYMax)
                    {
                        limitYMax = detailAdjMoveLimit - (currentPoint.Y - selectedRectangles[i].OriTop);
                    }
                }


                // The drag is measured from the press point, so the clamp keeps the offset from
                // mouseDownPoint inside [-limitMin, limitMax] on each axis.
                if (endPoint.X - mouseDownPoint.X < -1f*limitXMin)
                {
                    endPoint.X = mouseDownPoint.X + -1f*limitXMin;
                }

                if (endPoint.X - mouseDownPoint.X > limitXMax)
                {
                    endPoint.X = mouseDownPoint.X + limitXMax;
                }


                if (endPoint.Y - mouseDownPoint.Y < -1f *limitYMin)
                {
                    endPoint.Y = mouseDownPoint.Y + -1f*limitYMin;
                }

                if (endPoint.Y - mouseDownPoint.Y > limitYMax)
                {
                    endPoint.Y = mouseDownPoint.Y + limitYMax;
                }
            }
        }

        //  KEY_STONEOFFの場合、一番目の点はx,y方向だけ移動できる
        if (_geoAdjMode == (int)GeoAdjustMode.BRICK_MODE && selectedRectangles.Count == 1)
        {
            RectIntersection selectedPoint = selectedRectangles.ElementAt(0);

            if (selectedPoint.HorIdx == 0 && selectedPoint.VerIdx == 0)
            {
                if ((endPoint.X - paddingLeft) >
                    pjScreenHeight / 2 - 1)
                {
                    endPoint.X = pjScreenHeight / 2 - 1 + paddingLeft;
                }
                else if ((endPoint.X - paddingLeft) < -1f * (pjScreenHeight / 2 - 1))
                {
                    endPoint.X = -1f * (pjScreenHeight / 2 - 1) + paddingLeft;
                }

                if ((endPoint.Y - paddingTop) > pjScreenHeight / 2 - 1)
                {
                    endPoint.Y = pjScreenHeight / 2 - 1 + paddingTop;
                }
                else if ((endPoint.Y - paddingTop) < -1f*(pjScreenHeight / 2 - 1))
                {
                    endPoint.Y = -1f*(pjScreenHeight / 2 - 1) + paddingTop;
                }
            }
            else if (selectedPoint.HorIdx == 1 && selectedPoint.VerIdx == 0)
            {
                // Right-hand corners rest at the canvas width minus the right padding, so the
                // offset is measured from there instead of from paddingLeft.
                if ((endPoint.X - gridCanvas.Width + paddingRight ) >
                    pjScreenHeight / 2 - 1)
                {
                    endPoint.X = pjScreenHeight / 2 - 1 + gridCanvas.Width - paddingRight ;
                }
                else if ((endPoint.X - gridCanvas.Width + paddingRight) < -1f * (pjScreenHeight / 2 - 1))
                {
                    endPoint.X = -1f * (pjScreenHeight / 2 - 1) + gridCanvas.Width - paddingRight;
                }

                if ((endPoint.Y - paddingTop) > pjScreenHeight / 2 - 1)
                {
                    endPoint.Y = pjScreenHeight / 2 - 1 + paddingTop;
                }
                else if ((endPoint.Y - paddingTop) < -1f*(pjScreenHeight / 2 - 1))
                {
                    endPoint.Y = -1f * (pjScreenHeight / 2 - 1) + paddingTop;
                }
            }
            else if (selectedPoint.HorIdx == 0 && selectedPoint.VerIdx == 1)
            {
                if ((endPoint.X - paddingLeft) >
                    pjScreenHeight / 2 - 1)
                {
                    endPoint.X = pjScreenHeight / 2 - 1 + paddingLeft;
                }
                else if ((endPoint.X - paddingLeft) < -1f * (pjScreenHeight / 2 - 1))
                {
                    endPoint.X = -1f * (pjScreenHeight / 2 - 1) + paddingLeft;
                }

                // Bottom corners are measured from the canvas height minus the bottom padding, in
                // the same way as the right ones.
                if ((endPoint.Y - gridCanvas.Height + paddingBottom) > pjScreenHeight / 2 - 1)
                {
                    endPoint.Y = pjScreenHeight / 2 - 1 + gridCanvas.Height - paddingBottom;
                }
                else if ((endPoint.Y - gridCanvas.Height + paddingBottom) <
                         -1f * (pjScreenHeight / 2 - 1))
                {
                    endPoint.Y = -1f * (pjScreenHeight / 2 - 1) + gridCanvas.Height - paddingBottom;
                }
            }
            else if (selectedPoint.HorIdx == 1 && selectedPoint.VerIdx == 1)
            {
                if ((endPoint.X - gridCanvas.Width + paddingRight) >
                    pjScreenHeight / 2 - 1)
                {
                    endPoint.X = pjScreenHeight / 2 - 1 + gridCanvas.Width - paddingRight;
                }
                else if ((endPoint.X - gridCanvas.Width + paddingRight) < -1f * (pjScreenHeight / 2 - 1))
                {
                    endPoint.X = -1f * (pjScreenHeight / 2 - 1) + gridCanvas.Width - paddingRight;
                }

                if ((endPoint.Y - gridCanvas.Height + paddingBottom) > pjScreenHeight / 2 - 1)
                {
                    endPoint.Y = pjScreenHeight / 2 - 1 + gridCanvas.Height - paddingBottom;
                }
                else if ((endPoint.Y - gridCanvas.Height + paddingBottom) <
                         -1f * (pjScreenHeight / 2 - 1))
                {
                    endPoint.Y = -1f * (pjScreenHeight / 2 - 1) + gridCanvas.Height - paddingBottom;
                }
            }
        }

        // With Ctrl held on the bezier tab the move only resizes the selection box and returns
        // before any point is moved.
        if (_geoAdjMode == (int)GeoAdjustMode.BEZIER_MODE && _keyEvent != null &&
            _keyEvent.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Control))
        {
            if (_keyEvent.Key == Key.LeftCtrl || _keyEvent.Key == Key.RightCtrl)
            {
                if (mouseDown)
                {
                    //ドラッグの場合カーソルを4ピクセル大きくする。
                    Point newEndPoint = endPoint;
                    if (newEndPoint.X > mouseDownPoint.X)
                    {
                        newEndPoint.X = newEndPoint.X - 2;
                    }
                    else if (newEndPoint.X < mouseDownPoint.X)
                    {
                        newEndPoint.X = newEndPoint.X + 2;
                    }

                    if (newEndPoint.Y > mouseDownPoint.Y)
                    {
                        newEndPoint.Y = newEndPoint.Y - 2;
                    }
                    else if (newEndPoint.Y < mouseDownPoint.Y)
                    {
                        newEndPoint.Y = newEndPoint.Y + 2;
                    }

                    var width = (int)(newEndPoint.X - mouseDownPoint.X);
                    var height = (int)(newEndPoint.Y - mouseDownPoint.Y);

                    if (width > 0)
                    {
                        selectArea.SetValue(Canvas.LeftProperty, mouseDownPoint.X);
                    }
                    else
                    {
                        selectArea.SetValue(Canvas.LeftProperty, newEndPoint.X);
                    }

                    if (height > 0)
                    {
                        selectArea.SetValue(Canvas.TopProperty, mouseDownPoint.Y);
                    }
                    else
                    {
                        selectArea.SetValue(Canvas.TopProperty, newEndPoint.Y);
                    }

                    selectArea.Width = Math.Abs(width);
                    selectArea.Height = Math.Abs(height);
                }

                return;
            }
        }


        // Several selected points move as a group; the result of the move is kept in _lastMove.
        if (mouseDown && selectedRectangles.Count > 1)
        {
            _isUpdateCursor = true;
            _lastMove = DrawMovingGrids(endPoint);
            var nowDate = DateTime.Now;
            var timeDiff = (nowDate- _lastDrawTime);
            // _lastDrawTime is refreshed only when more than 1000 ms have passed since its last
            // refresh; either way the method ends here.
            if (timeDiff.TotalMilliseconds > 1000)
            {
                _lastDrawTime = DateTime.Now;
            }
            else
                return;
        }
        else if (mouseDown && selectedRectangles.Count == 1)
        {
            _isUpdateCursor = true;
            // A single selected point is either a bezier handle drag, when a handle was hit on
            // press, or a plain point move.
            if (_bezierOpePointIdx > 0)
            {
                DrawMovingGridsBezier(endPoint);
            }
            else
            {
                _lastMove = DrawMovingGrids(endPoint);
            }
               
               
               
               
            var nowDate = DateTime.Now;
            var timeDiff = (nowDate- _lastDrawTime);
            if (timeDiff.TotalMilliseconds > 1000)
            {
                _lastDrawTime = DateTime.Now;
            }
            else
                return;


        }
        else if (mouseDown)
        {
            //選択範囲の計算(ドラッグの場合カーソルを４ピクセル大きくする)
            Point newEndPoint = endPoint;
            if (newEndPoint.X > mouseDownPoint.X)
            {
                newEndPoint.X = newEndPoint.X - 2;
            }
            else if (newEndPoint.X < mouseDownPoint.X)
            {
                newEndPoint.X = newEndPoint.X +2;
            }

            if (newEndPoint.Y > mouseDownPoint.Y)
            {
                newEndPoint.Y = newEndPoint.Y - 2;
            }
            else if (newEndPoint.Y < mouseDownPoint.Y)
            {
                newEndPoint.Y = newEndPoint.Y +2;
            }

            var width = (int)(newEndPoint.X - mouseDownPoint.X);
            var height = (int)(newEndPoint.Y - mouseDownPoint.Y);


            if (width > 0)
            {
                 selectArea.SetValue(Canvas.LeftProperty, mouseDownPoint.X);
             }
             else
             {
                 selectArea.SetValue(Canvas.LeftProperty, newEndPoint.X);
             }

            if (height > 0)
            {
                selectArea.SetValue(Canvas.TopProperty, mouseDownPoint.Y);
            }
            else
            {
                selectArea.SetValue(Canvas.TopProperty, newEndPoint.Y);
            }

            selectArea.Width = Math.Abs(width);
            selectArea.Height = Math.Abs(height);
        }
    }
}
