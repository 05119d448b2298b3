/*
 * A WPF page that draws a projector's geometric-warp grid inside a margin around the screen area
 * and lets the user select and drag grid points or Bézier handles with the mouse. SetProjectorId
 * has to run first: it reads the resolution from the view model, sizes the canvas in InitGrid,
 * hands the grid sizes to a native grid calculator and allocates the warp arrays. The constructor
 * registers three callbacks with that calculator, and the delegate fields keep them reachable for
 * as long as the page lives. Mouse handlers record undo state, update the selection and, with
 * Shift held, limit a drag to one axis.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Pages.Object.Device;
using IIAController.Controller;
using GarvoLio.Enumeration;

namespace LorviZa.Views.Pages.Object.Device
{
    /// <summary>
    /// Projector3DSimGeoAdjustGridPanel.xaml 的交互逻辑
    /// </summary>
    public partial class Projector3DSimGeoAdjustGridPanel : BasePage
    {
        private bool _isShowGuideLine = true;

        /// <summary>
        /// Default margins only; InitGrid replaces all four with the overview margin, e.g. 600 for
        /// a 1920x1080 screen.
        /// </summary>
        private double paddingLeft = 60;
        private double paddingTop = 60;
        private double paddingRight = 60;
        private double paddingBottom = 60;
        /// <summary>
        /// InitGrid sets these to paddingLeft and paddingTop, so a point may move out as far as the
        /// margin.
        /// </summary>
        private double canMoveOverDistanceHor = 40;
        private double canMoveOverDistanceVer = 40;

        /// <summary>
        /// Mode 1 turns on Bézier handle picking on mouse-down, and mode 0 combined with
        /// _isKeyStone blocks mouse-down entirely.
        /// </summary>
        private int _geoAdjMode = 0;
        private bool _isKeyStone = false;
        private int _coordinateMode = 0;
        private bool _isOpePointShowAllways = false;

        private double MaxRectangleWidth = 8;
        private double _bezierPointWhith = 8;

        /// <summary>
        /// Display grid cell counts; InitGrid derives the point counts as cells plus one, so 2x2
        /// points by default.
        /// </summary>
        private int dispGridHorCount = 1;
        private int dispGridVerCount = 1;
        private int dispPointHorCount;
        private int dispPointVerCount;
        private int dispOpeHorGridCount = 2;
        private int dispOpeVerGridCount = 2;

        /// <summary>
        /// Sent to the native calculator as the real point count (120 horizontal, 75 vertical), and
        /// warpDataReal is sized one larger on each axis.
        /// </summary>
        private int guideLineGridVerCount = 75;
        private int guideLineGridHorCount = 120;

        /// <summary>
        /// Replaced by the view model's resolution in SetProjectorId.
        /// </summary>
        private double pjScreenWidth = 1920;
        private double pjScreenHeight = 1080;
        /// <summary>
        /// Width of the margin drawn around the screen area on each side: 1200 once either
        /// dimension reaches 3840x2160, otherwise 600.
        /// </summary>
        private double overViewSize = 600;
        private double detailAdjMoveLimit = 600;

        /// <summary>
        /// InitGrid shrinks one of these to fit the chosen aspect ratio inside the screen
        /// resolution.
        /// </summary>
        private double pjScreenWidthAspect = 1920;
        private double pjScreenHeightAspect = 1080;

        private bool mouseDown = false;
        private bool _isMoveKey = false;
        private Point mouseDownPoint;
        private Point mouseMovePoint;

        /// <summary>
        /// A value of zero or below means no Bézier handle was hit, and the selection is then
        /// cleared on mouse-down.
        /// </summary>
        private int _bezierOpePointIdx = 0;

        /// <summary>
        /// selectedPoints is rebuilt on every mouse-down from the centers of selectedRectangles, in
        /// the same order.
        /// </summary>
        List<RectIntersection> geoGridRectangles = new List<RectIntersection>();
        List<RectIntersection> selectedRectangles = new List<RectIntersection>();
        List<Point> selectedPoints = new List<Point>();

        /// <summary>
        /// Allocated in SetProjectorId from the point counts; with the defaults warpDataReal is 76
        /// by 121.
        /// </summary>
        private RmiaPosition2D[,] warpDataReal;
        private RmiaPosition2D[,] warpDataOpeH;
        private RmiaPosition2D[,] warpDataOpeV;
        private RmiaPosition2D[,] warpDataDispH;
        private RmiaPosition2D[,] warpDataDispV;
        private Line _bezierOpeLineLeft = new Line();
        private Line _bezierOpeLineRight = new Line();
        private Line _bezierOpeLineTop = new Line();
        private Line _bezierOpeLineBottom = new Line();
        private Rectangle _bezierOpePointLeft = new Rectangle();
        private Rectangle _bezierOpePointRight = new Rectangle();
        private Rectangle _bezierOpePointTop = new Rectangle();
        private Rectangle _bezierOpePointBottom = new Rectangle();
        private string _projectId = "";
        private Point _lastMove = new Point(0, 0);
        private DateTime _lastDrawTime = DateTime.Now;

        private double _canMoveLeft = -9999;
        private double _canMoveRight = 9999;
        private double _canMoveTop = -9999;
        private double _canMoveBottom = 9999;

        private bool _is4CornerNotify = false;

        private int _selectedPointStartRow = 999;
        private int _selectedPointStartCol = 999;
        private int _selectedPointEndRow;
        private int _selectedPointEndCol;

        /// <summary>
        /// The page takes its native calculator and handle from this view model, so both share one
        /// native instance.
        /// </summary>
        private ViewModels.Projector.ProjectorGeoAdjustGridPanelViewModel viewModel = new ViewModels.Projector.ProjectorGeoAdjustGridPanelViewModel();

        private IIAGridCalcNative _gridCalcNative;
        private IntPtr _gridCalcHandle = IntPtr.Zero;
        private ScaleTransform _scaleTransform = new ScaleTransform();
        private double _limitXMin = uint.MaxValue; private double _limitXMax = uint.MaxValue;
        private double _limitYMin = uint.MaxValue; private double _limitYMax = uint.MaxValue;
        /// <summary>
        /// Passed to the canvas as the zoom argument of SetRealWarpData.
        /// </summary>
        private double _zoom = 0.25;
        private WarpGridRealCallback _realCallback;
        private WarpGridOpeCallback _opeCallback;
        private WarpGridDispCallback _dispCallback;
        private double realScaleX;
        private double realScaleY;
        private int oneOpeGridHasRealGridNumH;
        private int oneOpeGridHasRealGridNumV;
        private int oneDispGridHasRealGridNumH;
        private int oneDispGridHasRealGridNumV;

        private KeyEventArgs _keyEvent;
        private bool _isPageLoaded = false;
        private bool _isBezierMode = false;
        private bool _isUpdateCursor = false;
        private bool _isFromCoordinate = false;
        public bool _isSendToUnity = false;
        private int _optionAspectType = 0;

        /// <summary>
        /// moveGridUndo is replaced on each left-button press and holds the point state from before
        /// the drag.
        /// </summary>
        private UndoMouseEvent moveGridUndo;
        private UndoMouseEvent keyDownUndo;
        private UndoGeoPointBezier bezierPointsUndo;
        private UndoGeoSetGridSize setGridSizeUndo;

        public Projector3DSimGeoAdjustGridPanel()
        {
            // DataContext is set before InitializeComponent, so bindings resolve against the view
            // model as soon as they are created.
            DataContext = viewModel;
            InitializeComponent();
            _gridCalcNative = viewModel._gridCalcNative;
            _gridCalcHandle = viewModel._gridCalcHandle;
            gridCanvas.Focusable = true;
            _realCallback = new WarpGridRealCallback(RealGridCallback);
            _opeCallback = new WarpGridOpeCallback(OpeGridCallback);
            _dispCallback = new WarpGridDispCallback(DispGridCallback);
            // Registration happens once per page; all three delegates are passed to the same
            // native handle.
            _gridCalcNative.GridManager_RegistCallback(_gridCalcHandle,
                                                       _realCallback,
                                                       _opeCallback,
                                                       _dispCallback);

            CreateBezierOpePoint();
            // A layout transform, unlike a render transform, also resizes the container in layout,
            // which changes the scroll extent.
            gridContainer.LayoutTransform = _scaleTransform;
        }

        #region 公共方法
        public void SetProjectorId(string projectorId)
        {
            _projectId = projectorId;
            // UpdateShowData has to run before the resolution is read, because the next lines copy
            // the values it sets.
            viewModel.UpdateShowData(_projectId);
            pjScreenWidth = viewModel.ResolutionWidth;
            pjScreenHeight = viewModel.ResolutionHeight;
            pjScreenWidthAspect = viewModel.ResolutionWidth;
            pjScreenHeightAspect = viewModel.ResolutionHeight;
            // A screen of 3840x2160 or larger gets a 1200 margin; for example 1920x1080 stays at
            // 600 and detailAdjMoveLimit becomes 1800.
            if (pjScreenWidth >= 3840 || pjScreenHeight >=    2160)
            {
                overViewSize = 1200;
            }
            else
            {
                overViewSize = 600;
            }
            detailAdjMoveLimit = overViewSize * 3;
            // The scroll offsets are restored here, before InitGrid resizes the canvas, so they
            // are measured against the current scroll extent.
            RefreshImageDirection();
            InitGrid();

            // The same screen size is passed as both of the first two size arguments.
            RmiaUnitSize size = new RmiaUnitSize() { HorSize = (int)pjScreenWidth, VerSize = (int)pjScreenHeight };
            RmiaUnitSize realPointNum = new RmiaUnitSize() { HorSize = guideLineGridHorCount, VerSize = guideLineGridVerCount };
            RmiaUnitSize dispPointNum = new RmiaUnitSize() { HorSize = dispGridHorCount, VerSize = dispGridVerCount };
            RmiaUnitSize opePointNum = new RmiaUnitSize() { HorSize = dispOpeHorGridCount, VerSize = dispOpeVerGridCount };

            // With defaults: a 120x75 real grid, a 2x2 operation grid, a 1x1 display grid, and the
            // overview margin given for both axes.
            _gridCalcNative.GridManager_SetParam(_gridCalcHandle,
                ref size,
                ref size,
                ref realPointNum,
                ref opePointNum,
                ref dispPointNum, overViewSize, overViewSize, true);

            // Integer division sets the widths. With defaults: OpeH 2x123 (1*(120/1+3)), OpeV
            // 2x78, DispH 3x126 (2*(60+3)), DispV 3x80 (2*(37+3)).
            warpDataReal = new RmiaPosition2D[realPointNum.VerSize + 1, realPointNum.HorSize + 1];
            warpDataOpeH = new RmiaPosition2D[dispPointNum.VerSize + 1, dispPointNum.HorSize * (realPointNum.HorSize / dispPointNum.HorSize + 3)];
            warpDataOpeV = new RmiaPosition2D[dispPointNum.HorSize + 1, dispPointNum.VerSize * (realPointNum.VerSize / dispPointNum.VerSize + 3)];
            warpDataDispH = new RmiaPosition2D[opePointNum.VerSize + 1, opePointNum.HorSize * (realPointNum.HorSize / opePointNum.HorSize + 3)];
            warpDataDispV = new RmiaPosition2D[opePointNum.HorSize + 1, opePointNum.VerSize * (realPointNum.VerSize / opePointNum.VerSize + 3)];
            InitWarpData();
            viewModel.Scale = ProjectManager.GetInstance().ManualProjectorGeoScale;
            // Runs last, after the parameters are set and the arrays are allocated.
            _gridCalcNative.GridManager_InitBasicCalcParam(_gridCalcHandle);
        }
        #endregion

        #region 私有方法

        private void InitGrid()
        {
            // Content size equals the screen plus a margin on each side, e.g. 1920+2*600 = 3120 by
            // 1080+2*600 = 2280.
            gridViewbox.Width = pjScreenWidth + overViewSize * 2;
            gridViewbox.Height = pjScreenHeight + overViewSize * 2;

            //绘制grid容器
            gridContainer.Width = pjScreenWidth + overViewSize * 2;
            gridContainer.Height = pjScreenHeight + overViewSize * 2;

            // The container was just given this exact size, so both factors work out to 1 and each
            // padding equals overViewSize.
            double gridViewboxScale = gridContainer.Width / (pjScreenWidth + overViewSize * 2);
            double gridViewboxScaleVer = gridContainer.Height / (pjScreenHeight + overViewSize * 2);
            paddingLeft = overViewSize * gridViewboxScale;
            paddingTop = overViewSize * gridViewboxScaleVer;
            paddingRight = overViewSize * gridViewboxScale;
            paddingBottom = overViewSize * gridViewboxScaleVer;

            canMoveOverDistanceHor = paddingLeft;
            canMoveOverDistanceVer = paddingTop;

            gridCanvas.Width = gridContainer.Width;
            gridCanvas.Height = gridContainer.Height;

            gridBorder.Width = gridContainer.Width;
            gridBorder.Height = gridContainer.Height;

            gridOutSideBorder.Width = gridBorder.Width / 32;
            gridOutSideBorder.Height = gridBorder.Width / 32;

            dispPointHorCount = dispGridHorCount + 1;
            dispPointVerCount = dispGridVerCount + 1;

            // Screen pixels per canvas unit inside the margins; with the sizes above,
            // 1920/(3120-1200) = 1.
            realScaleX = pjScreenWidth / (gridContainer.Width - paddingLeft - paddingRight);
            realScaleY = pjScreenHeight / (gridContainer.Height - paddingTop - paddingBottom);

            // The drawable region handed to the canvas is the canvas size minus both margins,
            // offset by the left and top padding.
            gridCanvas.SetRealWarpData(warpDataReal, 0, 0, realScaleX, realScaleY, paddingLeft, paddingTop, gridCanvas.Width - 2 * overViewSize, gridCanvas.Height - 2 * overViewSize, false, _zoom);

            // aspect
            WarpAdjustData adjData = GetGeoWarpAdjData();
            // Aspect type 0 keeps the native resolution, and checked options map to 1 through 5 by
            // adding one to the stored index.
            if (adjData.OptionAspectRatioCheck)
            {
                _optionAspectType = adjData.OptionAspectIndex + 1;
            }
            else
            {
                _optionAspectType = 0;
            }
            double width = pjScreenWidth;
            double height = pjScreenHeight;
            // Type 0 falls through with width and height equal to the screen size, so the aspect
            // sizes come out equal to the resolution.
            switch (_optionAspectType)
            {
                case 1:
                    width = 21;
                    height = 9;
                    break;
                case 2:
                    width = 17;
                    height = 9;
                    break;
                case 3:
                    width = 16;
                    height = 9;
                    break;
                case 4:
                    width = 16;
                    height = 10;
                    break;
                case 5:
                    width = 4;
                    height = 3;
                    break;
            }

            // Fit to width first, then to height if that overflows. For 1920x1080 at 4:3, the
            // height would be 1920/4*3 = 1440, which is more than 1080, so the result is
            // 1440x1080; at 21:9 it is 1920 by about 822.9.
            pjScreenWidthAspect = pjScreenWidth;
            pjScreenHeightAspect = pjScreenWidth / width * height;
            if (pjScreenHeightAspect > pjScreenHeight)
            {
                pjScreenHeightAspect = pjScreenHeight;
                pjScreenWidthAspect = pjScreenHeight / height * width;
            }

            // opeGridLine
            DeleteOpeGridLine();
            DrawOpeGridLine();
            _isBezierMode = false;
            RefreshMiddleButton();
        }

        /// <summary>
        /// Looks up the object by projector ID and sets FlipAngle from its image direction:
        /// Landscape 0, flipped 180, Left 90, Right 270. Any other direction leaves the angle as it
        /// is. The stored offsets are fractions of the scrollable extent. Nothing changes if the
        /// object is missing or of another type.
        /// </summary>
        private void RefreshImageDirection()
        {
            var obj = MasterDataManager.Default.GetObject(_projectId);
            if (obj != null)
            {
                if (obj is FmpOutput)
                {
                    FmpOutput fmpObj = obj as FmpOutput;
                    if (fmpObj != null)
                    {
                        if (fmpObj.FmpInfo.ImageDirection == ImageDirectionTypes.Landscape)
                        {
                            viewModel.FlipAngle = 0;
                        }
                        else if (fmpObj.FmpInfo.ImageDirection == ImageDirectionTypes.Landscape_Flipped)
                        {
                            viewModel.FlipAngle = 180;
                        }
                        else if (fmpObj.FmpInfo.ImageDirection == ImageDirectionTypes.Left)
                        {
                            viewModel.FlipAngle = 90;
                        }
                        else if (fmpObj.FmpInfo.ImageDirection == ImageDirectionTypes.Right)
                        {
                            viewModel.FlipAngle = 270;
                        }

                        // The offsets are fractions, e.g. 0.5 scrolls to the middle of the
                        // scrollable width.
                        mainsv.ScrollToHorizontalOffset(mainsv.ScrollableWidth * fmpObj.FmpInfo.GeoHorizontalOffset);
                        mainsv.ScrollToVerticalOffset(mainsv.ScrollableHeight * fmpObj.FmpInfo.GeoVerticalOffset);
                        return;
                    }
                }
                else if(obj is ProjectorObject)
                {
                    ProjectorObject projObj = obj as ProjectorObject;
                    if (projObj != null)
                    {
                        if (projObj.ProjectorInfo.ImageDirection == ImageDirectionTypes.Landscape)
                        {
                            viewModel.FlipAngle = 0;
                        }
                        else if (projObj.ProjectorInfo.ImageDirection == ImageDirectionTypes.Landscape_Flipped)
                        {
                            viewModel.FlipAngle = 180;
                        }
                        else if (projObj.ProjectorInfo.ImageDirection == ImageDirectionTypes.Left)
                        {
                            viewModel.FlipAngle = 90;
                        }
                        else if (projObj.ProjectorInfo.ImageDirection == ImageDirectionTypes.Right)
                        {
                            viewModel.FlipAngle = 270;
                        }
                        mainsv.ScrollToHorizontalOffset(mainsv.ScrollableWidth * projObj.ProjectorInfo.GeoHorizontalOffset);
                        mainsv.ScrollToVerticalOffset(mainsv.ScrollableHeight * projObj.ProjectorInfo.GeoVerticalOffset);
                        return;
                    }
                }
            }
        }
        private void gridCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The undo snapshot is taken before Grid_MouseLeftButtonDown changes the selection, so
            // the state before the drag is recorded.
            moveGridUndo = new UndoMouseEvent();
            moveGridUndo.OwnerUIParts = this;
            CollectUndoPointsInfo(moveGridUndo, true);
            Utilities.UndoUtils.Lock();

            var canvas = sender as UIElement;
            var point = e.GetPosition(canvas);
            Grid_MouseLeftButtonDown(point);
            // Capture is taken even when Grid_MouseLeftButtonDown returns early, so later mouse
            // events keep coming to the canvas while the pointer is outside it.
            canvas.CaptureMouse();
        }

        /// <summary>
        /// Works out whether a press starts a move of already selected points, grabs a Bézier
        /// handle, adds to the selection or starts a new rubber-band selection, then places the
        /// selection box at the press point.
        /// </summary>
        private void Grid_MouseLeftButtonDown(Point endPoint)
        {
            // No interaction while geometry adjustment is disabled, and none in mode 0 while
            // keystone is active.
            if (GetGeoWarpAdjData().IsGeoEnable != 1)
                return;
            if (_geoAdjMode == 0 && _isKeyStone)
                return;
            bool isMove = false;

            mouseDown = true;
            mouseDownPoint = endPoint;
            mouseMovePoint = endPoint;

            selectedPoints.Clear();
            // A press inside any selected rectangle marks the gesture as a move, and every center
            // is copied as the starting position for the drag.
            for (int i = 0; i < selectedRectangles.Count; i++)
            {
                var rect = selectedRectangles[i].Rectangle;
                var center = GetCenterPoint(rect);
                var rectPos = GetRect(rect);

                var copyPt = new Point(center.X, center.Y);
                selectedPoints.Add(copyPt);

                if (rectPos.Contains(mouseDownPoint))
                {
                    if (selectedRectangles[i].Selected)
                    {
                        isMove = true;
                    }
                }
            }
            if (!isMove)
            {
                // In mode 1, when the last key event carried Ctrl: if that key was Ctrl itself,
                // the selection is kept so it can be added to. Any other key with Ctrl goes
                // through handle picking, and a miss clears the selection.
                if (_geoAdjMode == 1 && _keyEvent != null && _keyEvent.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Control))
                {
                    if (_keyEvent.Key == Key.LeftCtrl || _keyEvent.Key == Key.RightCtrl)
                        _bezierOpePointIdx = 0;
                    else
                    {
                        if (_geoAdjMode == 1)
                        {
                            _bezierOpePointIdx = GetSelectBezierOpePoint(mouseDownPoint);
                        }
                        if (_bezierOpePointIdx <= 0)
                        {
                            selectedRectangles.Clear();
                            selectedPoints.Clear();
                        }
                    }
                }
                else
                {
                    // Outside mode 1, _bezierOpePointIdx is not recomputed here, so whether the
                    // selection is cleared depends on its current value.
                    if (_geoAdjMode == 1)
                    {
                        _bezierOpePointIdx = GetSelectBezierOpePoint(mouseDownPoint);
                    }
                    if (_bezierOpePointIdx <= 0)
                    {
                        selectedRectangles.Clear();
                        selectedPoints.Clear();
                    }
                }
               
            }
            else
            {
                if (_geoAdjMode == 1)
                {
                    _bezierOpePointIdx = GetSelectBezierOpePoint(mouseDownPoint);
                }
                // On a move the handle index is forced back to 0, so the drag acts on the selected
                // points and not on a handle, even if a handle lay under the press.
                _bezierOpePointIdx = 0;
            }
            // The rubber-band rectangle starts at zero size at the press point.
            selectArea.SetValue(Canvas.LeftProperty, mouseDownPoint.X);
            selectArea.SetValue(Canvas.TopProperty, mouseDownPoint.Y);
            selectArea.Width = 0;
            selectArea.Height = 0;
        }

        private void gridCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (GetGeoWarpAdjData().IsGeoEnable != 1)
                return;
            var canvas = sender as UIElement;
            var point = e.GetPosition(canvas);
            // Only Shift with no other modifier constrains the drag. The point is pinned to the
            // axis with the larger offset from the press: press (100,100) and move (130,110) gives
            // dx 30 > dy 10, so Y stays 100 and the point is (130,100). A tie pins X.
            if (Keyboard.Modifiers == ModifierKeys.Shift)
            {
                if (Math.Abs(point.X - mouseDownPoint.X) > Math.Abs(point.Y - mouseDownPoint.Y))
                {//Move only x-axis
                    point.Y = mouseDownPoint.Y;
                }
                else
                {//Move only y-axis
                    point.X = mouseDownPoint.X;
                }
            }
            Grid_MouseMove(point);
        }
        #endregion
    }

}
