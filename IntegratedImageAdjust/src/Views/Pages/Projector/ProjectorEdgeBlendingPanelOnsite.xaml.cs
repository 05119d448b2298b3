/*
 * Code-behind for a WPF page that lets the user adjust projector edge blending on a zoomable
 * canvas. The page shows a background image, one shared Bezier handle with its guide line, and
 * per-edge Bezier and adjustment-point lines. The constructor builds this canvas with default
 * sizes. SetObjectId binds the page to one projector: it resizes the layout from the projector's
 * resolution, removes every edge line and anchor thumb, and rebuilds markers and adjustment
 * points. Page_Loaded hooks the host window's message procedure and fetches the projector
 * controller. Page_Unloaded removes that hook and switches off the test pattern.
 */
using IIAController.Controller;
using GarvoLio;
using GarvoLio.Enumeration;
using log4net;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.ViewModels.Projector;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;
using CommonEnum = LorviZa.Common.CommonEnum;

namespace LorviZa.Views.Pages.Projector
{
    public partial class ProjectorEdgeBlendingPanelOnsite : Wpf.Ui.Controls.UiPage
    {
        #region Variable and Property
        private const string O_FMP_CM_BC_Enable = "O_FMP_CM_BC_Enable";
        private const string O_FMP_CM_BC_Disable = "O_FMP_CM_BC_Disable";
        /// <summary>
        /// Win32 message number for a horizontal mouse-wheel tilt.
        /// </summary>
        private const int WM_MOUSEHWHEEL = 0x020E;

        private bool _initFlg = false;
        private bool _initMarkFlg = false;
        private int _lineFlg;

        private Point _prePoint = new Point();
        /// <summary>
        /// Blank margin, in canvas units, kept on every side of the projector image. SetObjectId
        /// sets it to 400 for large resolutions and 200 otherwise.
        /// </summary>
        private double _overViewSize;

        /// <summary>
        /// Looked up from ProjectManager by ObjectId in both Page_Loaded and SetObjectId, so it
        /// follows the projector the page is currently bound to.
        /// </summary>
        public ProjectorController? pjController;

        private string _objectId = string.Empty;

        public string ObjectId
        {
            get { return _objectId; }
            set { _objectId = value; }
        }
        /// <summary>
        /// Also the page's DataContext, assigned in the constructor.
        /// </summary>
        public ProjectorEdgeBlendingPanelViewModel _viewModel = new ProjectorEdgeBlendingPanelViewModel();

        private ProjectorObject? _projectorObject;
        /// <summary>
        /// Holds a default Resolution until SetObjectId replaces it with the projector's real width
        /// and height.
        /// </summary>
        public Resolution _resolutionInfo = new Resolution();

        private ZoomCanvas _zoomCanvas = new ZoomCanvas();

        public bool ShowMarkersFlg 
        {
            get { return _showMarkersFlg; }
            set { _showMarkersFlg = value; }
        }
        public int LineFlg
        {
            get { return _lineFlg; }
            set { _lineFlg = value; }
        }

        public double[] GammaList
        {
            get { return _gammaList; }
            set { _gammaList = value; }
        }

        public bool BezierModeFlg
        {
            get { return _bezierModeFlg; }
            set { _bezierModeFlg = value; }
        }

        /// <summary>
        /// Each of the four edges has three Bezier lines: start, end and border-black. SetObjectId
        /// removes all twelve from the canvas before rebuilding.
        /// </summary>
        private BezierLine _bezierLineLeftStart = new BezierLine();
        private BezierLine _bezierLineLeftEnd = new BezierLine();
        private BezierLine _bezierLineLeftBorderBlack = new BezierLine();

        private BezierLine _bezierLineUpperStart = new BezierLine();
        private BezierLine _bezierLineUpperEnd = new BezierLine();
        private BezierLine _bezierLineUpperBorderBlack = new BezierLine();

        private BezierLine _bezierLineRightStart = new BezierLine();
        private BezierLine _bezierLineRightEnd = new BezierLine();
        private BezierLine _bezierLineRightBorderBlack = new BezierLine();

        private BezierLine _bezierLineLowerStart = new BezierLine();
        private BezierLine _bezierLineLowerEnd = new BezierLine();
        private BezierLine _bezierLineLowerBorderBlack = new BezierLine();

        /// <summary>
        /// Per-edge adjustment-point lines. SetObjectId removes each one from the canvas and then
        /// clears the list, so the list and the canvas children stay in step.
        /// </summary>
        private List<BezierLine> _adjustmentPointsLeftLines = new List<BezierLine>();
        private List<BezierLine> _adjustmentPointsUpperLines = new List<BezierLine>();
        private List<BezierLine> _adjustmentPointsRightLines = new List<BezierLine>();
        private List<BezierLine> _adjustmentPointsLowerLines = new List<BezierLine>();

        /// <summary>
        /// Its IsSelected state is checked in SetObjectId; a selection left over from another
        /// projector is cleared there.
        /// </summary>
        private AnchorPoint _selectedAnchorPoint = new AnchorPoint() { IsBezierPoint = false };

        private bool _bezierModeFlg = false;

        /// <summary>
        /// One 10x10 Bezier handle shared by the whole page. Its thumb is added to the canvas once
        /// and its drag events are wired once, in the constructor.
        /// </summary>
        private AnchorPoint _selectedBezierPoint = new AnchorPoint() { IsBezierPoint = true, Width = 10, Height = 10 };

        private Line _selectedBezierLine = new Line();

        /// <summary>
        /// Anchor points whose thumbs sit on the canvas. SetObjectId removes every thumb before
        /// clearing this list.
        /// </summary>
        private List<AnchorPoint> _anchorPointList = new List<AnchorPoint>();

        private bool _showMarkersFlg = true;

        private Image _backgroundImage = new Image();

        /// <summary>
        /// Five gamma values, in the order SetObjectId fills them: left, top, right, bottom, then
        /// GammaF. Each starts at 2.2.
        /// </summary>
        public double[] _gammaList = new double[5] { 2.2d, 2.2d, 2.2d, 2.2d, 2.2d };

        public PjEdgeBlendingAdjustData _ebAdjustData = new PjEdgeBlendingAdjustData();

        private bool _updateMarkerFlag = false;
        private FmpMarkerPointInfo _markerSolidStr = new FmpMarkerPointInfo();
        private FmpMarkerPointInfo _markerSolidEnd = new FmpMarkerPointInfo();
        private FmpMarkerPointInfo _markerDotStr = new FmpMarkerPointInfo();
        private FmpMarkerPointInfo _markerDotEnd = new FmpMarkerPointInfo();
        private Thread? _markerThread = null;
        private CancellationTokenSource _markerCts = new CancellationTokenSource();

        private bool _uploadIndividualFlag = false;
        private bool _uploadContentFlag = false;
        private CancellationTokenSource _uploadCts = new CancellationTokenSource();
        private Thread? _uploadThread = null;

        /// <summary>
        /// These flags are marked volatile so that a write on one thread is seen by reads on other
        /// threads without stale caching.
        /// </summary>
        private volatile bool _leftChange = false;
        private volatile bool _rightChange = false;
        private volatile bool _upChange = false;
        private volatile bool _lowerChange = false;

        public RmiaColorRGB[] RmiaColorRGBArray
        {
            get { return _rmiaColorRGBArray; }
            set { _rmiaColorRGBArray = value; }
        }
        private RmiaColorRGB[] _rmiaColorRGBArray = new RmiaColorRGB[6];
        /// <summary>
        /// The variation values start at -1.
        /// </summary>
        private double _leftVariation = -1;
        private double _upperVariation = -1;
        private double _rightVariation = -1;
        private double _lowerVariation = -1;

        public bool isOppositeGeometryChecked = true;
        public PjEdgeBlendingAdjustData edgeBlendBLDataHistory;
        public List<uint> sendCodesList = new List<uint>();
        public bool isMidChanged;
        public bool isUndoOrRedo;
        public bool isPjEdgeBlendingPanelOnsiteOperat;
        public Action<CommonEnum.EdgeBlendingFrameType, bool, IIAPoint> UpdateEdgeBlendingValue;
        public Action<CommonEnum.EdgeBlendingFrameType, IIAPoint> UpdateEdgeBlendingBLValue;
        public Action<CommonEnum.EdgeBlendingFrameType, IIAPoint> UpdateEdgeBlendingBLAdjustmentPointValue;
        public Action<UInt32> SendMode; 

        public Action<PjEdgeBlendingAdjustData, PjEdgeBlendingAdjustData> GetMidUndoOldData;
        public Action<bool> SetMidUndoOldData;


        /// <summary>
        /// Upper limit on free-shape points. SetObjectId sets it to 33 when the controller's upper
        /// free-shape adjustment-point list has 6 entries, and to 17 otherwise.
        /// </summary>
        public int _freeSheepMaxPointNum = 17;
        public bool IsShowGeometry = false;
        public bool IsShowAdjustmentPoints;
        public bool GeometryChecked = false;
        public int ModeSelectIndex = 0;
        public bool IsLeftFreeShap = false;
        public bool IsUpperFreeShap = false;
        public bool IsRightFreeShap = false;
        public bool IsLowerFreeShap = false;

        public List<Point> _bezierLineLeftStartPoints = new List<Point>();
        public List<Point> _bezierLineLeftEndPoints = new List<Point>();
        public List<Point> _bezierLineLeftBorderBlackPoints = new List<Point>();

        public List<Point> _bezierLineUpperStartPoints = new List<Point>();
        public List<Point> _bezierLineUpperEndPoints = new List<Point>();
        public List<Point> _bezierLineUpperBorderBlackPoints = new List<Point>();

        public List<Point> _bezierLineRightStartPoints = new List<Point>();
        public List<Point> _bezierLineRightEndPoints = new List<Point>();
        public List<Point> _bezierLineRightBorderBlackPoints = new List<Point>();

        public List<Point> _bezierLineLowerStartPoints = new List<Point>();
        public List<Point> _bezierLineLowerEndPoints = new List<Point>();
        public List<Point> _bezierLineLowerBorderBlackPoints = new List<Point>();

        private List<Point> defPointValue = new List<Point>()
        {
            new Point(){ X = 0, Y = 0 },
            new Point(){ X = 0, Y = 0 },
        };

        public int tabIndex = 0;
        public CommonEnum.EdgeBlendingBLAdjustmentPointsType _leftAdjustmentPointType;
        public CommonEnum.EdgeBlendingBLAdjustmentPointsType _upperAdjustmentPointType;
        public CommonEnum.EdgeBlendingBLAdjustmentPointsType _rightAdjustmentPointType;
        public CommonEnum.EdgeBlendingBLAdjustmentPointsType _lowerAdjustmentPointType;

        private (double x, double y) _adjustmentPointsSlope1;
        private (double x, double y) _adjustmentPointsSlope2;
        private AnchorPoint _slopePoint1;
        private AnchorPoint _slopePoint2;

        /// <summary>
        /// Kept so that Page_Unloaded can remove the same hook that Page_Loaded added.
        /// </summary>
        private HwndSource? _hwndSource = null;

        private bool _isBlackLevelMarkerShow = false;
        private bool individualProcessing = false;
        #endregion
        public ProjectorEdgeBlendingPanelOnsite()
        {
            // The DataContext is set before InitializeComponent, so XAML bindings resolve against
            // the view model as soon as they are created.
            DataContext = _viewModel;
            InitializeComponent();

            // The canvas declared in XAML replaces the field's initial instance. Every child added
            // later goes onto the XAML canvas.
            _zoomCanvas = _canvas;
            _zoomCanvas.MouseDown += ZoomCanvas_MouseDown;
            _zoomCanvas.Background = Brushes.White;

            _selectedBezierPoint.Draw();
            _selectedBezierPoint.Thumb.PreviewMouseLeftButtonDown += BezierThumb_PreviewMouseLeftButtonDown;
            _selectedBezierPoint.Thumb.MouseMove += BezierThumb_MouseMove;
            _selectedBezierPoint.Thumb.DragDelta += BezierThumb_DragDelta;
            _selectedBezierPoint.Thumb.DragCompleted += BezierThumb_DragCompleted;

            // The image is sized from the default resolution, because SetObjectId has not run yet
            // when the constructor executes.
            _backgroundImage = new Image();
            _backgroundImage.Height = _resolutionInfo.Height;
            _backgroundImage.Width = _resolutionInfo.Width;

            // Passes true unless the edge-blending control mode is EdgeLine.
            SetBackgroundImage(_ebAdjustData.EbSetting.ControlMode != (int)ProjectorEdgeBlendingControlMode.EdgeLine);
            _zoomCanvas.Children.Add(_backgroundImage);
            // A Z index of 0 keeps the image behind the other children. Among children with equal
            // Z index, later ones render on top.
            Panel.SetZIndex(_backgroundImage, 0);

            _selectedBezierLine = new Line()
            {
                StrokeThickness = 2,
                Stroke = new SolidColorBrush(Color.FromRgb(3, 165, 217))
            };
            // The guide line is added before the handle's thumb. With equal Z index, the thumb
            // therefore draws above the line and stays grabbable.
            _zoomCanvas.Children.Add(_selectedBezierLine);
            _zoomCanvas.Children.Add(_selectedBezierPoint.Thumb);
            // The handle stays hidden until an anchor point brings it into use.
            _selectedBezierPoint.IsVisibility = false;

            InitEbMarker();

            ResetScale();

            // All four frames start with the same enable flags. Only the third argument is true.
            SetEdgeBlendingAreaEnable(CommonEnum.EdgeBlendingFrameType.LeftFrame, false, false, true, false, false, false);
            SetEdgeBlendingAreaEnable(CommonEnum.EdgeBlendingFrameType.UpperFrame, false, false, true, false, false, false);
            SetEdgeBlendingAreaEnable(CommonEnum.EdgeBlendingFrameType.RightFrame, false, false, true, false, false, false);
            SetEdgeBlendingAreaEnable(CommonEnum.EdgeBlendingFrameType.LowerFrame, false, false, true, false, false, false);
            SetToolBarSelectedItem();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // GetWindow returns null when the page is not hosted in a window. In that case no
            // message hook is installed.
            Window window = Window.GetWindow(this);
            if (window != null)
            {
                _hwndSource = PresentationSource.FromVisual(window) as HwndSource;
                if (_hwndSource != null)
                {
                    _hwndSource.AddHook(new HwndSourceHook(HwndHook));
                }
            }

            // The controller is fetched again on every load, so the connect status copied on the
            // next line reflects the projector's current state.
            pjController = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, ObjectId);
            pjController.EdgeBlendingController.PjServiceConnectStatus = pjController.PjStatus.ConnectStatus;
            // A black test pattern is sent only when the second tab is active and the test-pattern
            // option is checked.
            if (pjController is not null && tabIndex == 1 && _ebAdjustData.IsTestPatternChecked)
            {
                pjController.SetTestPattern("Black");
            }
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_hwndSource != null)
            {
                // Passing a new delegate still removes the hook, because delegates compare equal
                // when they share the same target and method.
                _hwndSource.RemoveHook(new HwndSourceHook(HwndHook));
            }

            // The pattern is switched off whenever the option is checked, whatever tab is active,
            // so leaving the page does not leave a test pattern on the projector.
            if (pjController is not null && _ebAdjustData.IsTestPatternChecked)
            {
                pjController.SetTestPattern("OFF");
            }
        }

        public void RefreshPage()
        {
            // Reloads the page's current content through its NavigationService.
            NavigationService.Refresh();
        }

        public void SetObjectId(string objId)
        {
            _objectId = objId;
            // Projector data update
            _viewModel.UpdateShowData(objId);            

            pjController = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, ObjectId);

            // For example, a list with 6 entries allows 33 free-shape points, and a list of any
            // other length allows 17.
            if (pjController.EdgeBlendingController.GetProjectorBLAdjustBlackBorderAreaFreeShapeUpperAdjustmentPointsListCmd().Count == 6)
            {
                _freeSheepMaxPointNum = 33;
            }
            else
            {
                _freeSheepMaxPointNum = 17;
            }
            

            // Resolution update
            _projectorObject = MasterDataManager.Default.GetObject(objId) as ProjectorObject;
            // Everything below runs only when the master data holds a ProjectorObject for this id.
            // Otherwise only the view model, the controller and the point limit change.
            if (_projectorObject is not null)
            {
                _resolutionInfo = new Resolution();
                _resolutionInfo.Width = (int)_projectorObject.ProjectorInfo.ResolutionWidth;
                _resolutionInfo.Height = (int)_projectorObject.ProjectorInfo.ResolutionHeight;
                // The test uses OR, so either dimension reaching full-HD size picks 400. For
                // example, 1600x1080 gives 400, while 1280x800 gives 200.
                if (_resolutionInfo.Width >= 1920 || _resolutionInfo.Height >= 1080)
                {
                    _overViewSize = 400;
                }
                else
                {
                    _overViewSize = 200;
                }

                // The layout is the resolution plus the margin on both sides. For example, 1920 +
                // 2*400 = 2720 wide.
                gridViewbox.Width = _resolutionInfo.Width + (_overViewSize * 2);
                gridViewbox.Height = _resolutionInfo.Height + (_overViewSize * 2);

                gridContainer.Width = _resolutionInfo.Width + (_overViewSize * 2);
                gridContainer.Height = _resolutionInfo.Height + (_overViewSize * 2);

                gridContainerBorder.Width = _resolutionInfo.Width + (_overViewSize * 2);
                gridContainerBorder.Height = _resolutionInfo.Height + (_overViewSize * 2);

                // Both dimensions come from the container width. For example, 2720 / 32 = 85 for
                // width and height alike.
                gridOutSideBorder.Width = gridContainerBorder.Width / 32;
                gridOutSideBorder.Height = gridContainerBorder.Width / 32;

                _canvas.Width = _resolutionInfo.Width;
                _canvas.Height = _resolutionInfo.Height;
                // A uniform margin equal to the overview size places the canvas inside the
                // container with equal space on all sides.
                _canvas.Margin = new Thickness(_overViewSize);

                // The border is 2 units larger than the canvas in each dimension, which leaves one
                // unit for each side.
                _canvasBorder.Width = _resolutionInfo.Width + 2;
                _canvasBorder.Height = _resolutionInfo.Height + 2;

                // Projector image flip direction update
                if (_projectorObject.ProjectorInfo.ImageDirection == ImageDirectionTypes.Horizontal)
                {
                    // Each image direction maps to a rotation angle. If none of the four types
                    // matches, FlipAngle keeps its previous value.
                    _viewModel.FlipAngle = 0;
                }
                else if (_projectorObject.ProjectorInfo.ImageDirection == ImageDirectionTypes.VERTICAL)
                {
                    _viewModel.FlipAngle = 180;
                }
                else if (_projectorObject.ProjectorInfo.ImageDirection == ImageDirectionTypes.VerticalRotation)
                {
                    _viewModel.FlipAngle = 90;
                }
                else if (_projectorObject.ProjectorInfo.ImageDirection == ImageDirectionTypes.HorzizontalRotation)
                {
                    _viewModel.FlipAngle = 270;
                }

                // Scale comes from the shared ProjectManager setting, so it is the same on every
                // page that reads it.
                _viewModel.Scale = ProjectManager.GetInstance().ManualAdjustScale;

                // Remove the anchor point, line and bezier from the zoom canvas.
                foreach (AnchorPoint anchorPoint in _anchorPointList)
                {
                    _zoomCanvas.Children.Remove(anchorPoint.Thumb);
                }
                _anchorPointList.Clear();

                _zoomCanvas.Children.Remove(_bezierLineLeftStart);
                _zoomCanvas.Children.Remove(_bezierLineLeftEnd);
                _zoomCanvas.Children.Remove(_bezierLineLeftBorderBlack);

                _zoomCanvas.Children.Remove(_bezierLineUpperStart);
                _zoomCanvas.Children.Remove(_bezierLineUpperEnd);
                _zoomCanvas.Children.Remove(_bezierLineUpperBorderBlack);

                _zoomCanvas.Children.Remove(_bezierLineRightStart);
                _zoomCanvas.Children.Remove(_bezierLineRightEnd);
                _zoomCanvas.Children.Remove(_bezierLineRightBorderBlack);

                _zoomCanvas.Children.Remove(_bezierLineLowerStart);
                _zoomCanvas.Children.Remove(_bezierLineLowerEnd);
                _zoomCanvas.Children.Remove(_bezierLineLowerBorderBlack);

                foreach (BezierLine line in _adjustmentPointsLeftLines)
                {
                    _zoomCanvas.Children.Remove(line);
                }
                _adjustmentPointsLeftLines.Clear();

                foreach (BezierLine line in _adjustmentPointsUpperLines)
                {
                    _zoomCanvas.Children.Remove(line);
                }
                _adjustmentPointsUpperLines.Clear();

                foreach (BezierLine line in _adjustmentPointsRightLines)
                {
                    _zoomCanvas.Children.Remove(line);
                }
                _adjustmentPointsRightLines.Clear();

                foreach (BezierLine line in _adjustmentPointsLowerLines)
                {
                    _zoomCanvas.Children.Remove(line);
                }
                _adjustmentPointsLowerLines.Clear();

                // A selection left from the previous projector is dropped. This hides its Bezier
                // lines and refreshes the toolbar.
                if (_selectedAnchorPoint.IsSelected)
                {
                    _selectedAnchorPoint.IsSelected = false;
                    SetBezierLineVisibility(false);
                    SetToolBarSelectedItem();
                }


                // The edge state is reset before InitEbMarker and InitEbAdjustmentPoints run: 2
                // adjustment points per edge, no free shape, geometry unchecked. The rebuild
                // therefore starts from these defaults.
                _leftAdjustmentPointType = CommonEnum.EdgeBlendingBLAdjustmentPointsType.AdjustmentPoints_2;
                _upperAdjustmentPointType = CommonEnum.EdgeBlendingBLAdjustmentPointsType.AdjustmentPoints_2;
                _rightAdjustmentPointType = CommonEnum.EdgeBlendingBLAdjustmentPointsType.AdjustmentPoints_2;
                _lowerAdjustmentPointType = CommonEnum.EdgeBlendingBLAdjustmentPointsType.AdjustmentPoints_2;
                GeometryChecked = false;
                IsLeftFreeShap = false;
                IsUpperFreeShap = false;
                IsRightFreeShap = false;
                IsLowerFreeShap = false;
                InitEbMarker();
                InitEbAdjustmentPoints();

                // The scale is reset only after the markers and adjustment points have been
                // rebuilt.
                ResetScale();

                // Copies five gamma values from _ebAdjustData into the page's gamma list.
                _gammaList[0] = _ebAdjustData.EbGamma.GammaL;
                _gammaList[1] = _ebAdjustData.EbGamma.GammaT;
                _gammaList[2] = _ebAdjustData.EbGamma.GammaR;
                _gammaList[3] = _ebAdjustData.EbGamma.GammaB;
                _gammaList[4] = _ebAdjustData.EbGamma.GammaF;

                // Bezier mode is turned off, and the toolbar is refreshed a second time so it
                // reflects that.
                _bezierModeFlg = false;
                SetToolBarSelectedItem();
                
            }
        }

        /// <summary>
        /// Imports WindowFromPoint from user32, which returns the handle of the window under a
        /// screen point.
        /// </summary>
        [DllImport("user32.dll")]
        static extern IntPtr WindowFromPoint(Point pt);
    }
}
