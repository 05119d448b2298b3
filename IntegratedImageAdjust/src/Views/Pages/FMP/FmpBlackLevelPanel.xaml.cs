using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LorviZa.ViewModels.FMP;
using System.Collections.ObjectModel;
using LorviZa.Controls;
using LorviZa.Utilities;
using System.Windows.Shapes;
using LorviZa.Controller;
using LorviZa.Model;
using IIAController;
using LorviZa.ViewModels.Messager;
using CommunityToolkit.Mvvm.Messaging;
using System.Runtime.InteropServices;
using Point = System.Windows.Point;
using System.Windows.Interop;
using LorviZa.Models;

namespace LorviZa.Views.Pages.FMP
{
    public partial class FmpBlackLevelPanel : BasePage
    {
        private FmpOutput fmpOutputObject;
        public double m_MovX;
        public double m_MovY;
        private string _objectId = "";
        public FmpBlackLevelPanelViewModel m_ViewModel = new FmpBlackLevelPanelViewModel();

        private BlackLevelAdjustData _blAdjustData = new BlackLevelAdjustData();

        private ZoomCanvas m_Canvas = new ZoomCanvas();

        private Dictionary<string, UIElement> m_uiDictionary = new Dictionary<string, UIElement>();
        private AnchorPoint m_BezierPoint1 = new AnchorPoint()
        { IsBezierPoint = true, Width = 10, Height = 10 };
        private AnchorPoint m_BezierPoint2 = new AnchorPoint()
        { IsBezierPoint = true, Width = 10, Height = 10};
        private Line m_BezierLine1;
        private Line m_BezierLine2;
        private int m_polygonMaxCount = 20;
        private int m_polygonMinCount = 3;
        private double m_borderThickness = 2;
        private double m_bezierborderThickness = 6;
        private SolidColorBrush m_BorderColorBrush = new SolidColorBrush(Color.FromRgb(3, 165, 217));
        private SolidColorBrush m_FillColorBrush = new SolidColorBrush(Color.FromRgb(0, 0, 0));
        private SolidColorBrush m_InvertColorBrush = Brushes.Black;


        List<AnchorPoint> m_anchorPoints = new List<AnchorPoint>();
        List<AnchorPoint> m_EdanchorPointList = new List<AnchorPoint>();

        AnchorPoint m_currentAnchorPoint;
        public CubicBezierPolygon m_currentpolygon;

        #region Current privates
        CubicBezierPolygon m_currentBezierBorder = new CubicBezierPolygon();
        BezierLine _bezierLineLeftEnd = new BezierLine();
        BezierLine _bezierLineUpperEnd = new BezierLine();
        BezierLine _bezierLineRightEnd = new BezierLine();
        BezierLine _bezierLineLowerEnd = new BezierLine();
        CubicBezierPolygon _currentSelectMarker = new CubicBezierPolygon();
        FrameworkElement m_currentSeletedUIelement = new FrameworkElement();
        BitmapImage _baseImage = new BitmapImage();
        private List<UIElement> _constElements = new List<UIElement>();
        #endregion
        ObservableCollection<Point> _pointCollectionFromContentArea = new ObservableCollection<Point>();

        private float _pointInitValue = -9999;
        public bool IsUploadTaskExists { get; set; }

        private bool m_IskeyboradMove;
        private Point m_CurrentPolygonPoint;
        public Resolution _resolutionInfo;
        private FmpBlackLevelSelectableElementType _oldSelectedElementType = FmpBlackLevelSelectableElementType.Blank;

        /// <summary>
        /// Sets up the canvas parts that must stay on screen whatever masks are loaded. The
        /// DataContext is assigned before InitializeComponent so bindings resolve against
        /// m_ViewModel from the start.
        /// </summary>
        public FmpBlackLevelPanel()
        {
            // ViewModelを指定
            this.DataContext = m_ViewModel;
            InitializeComponent();


            // _constElements is the fixed set that is put back after every Children.Clear(). Its
            // order is the add order, so the grid is drawn first and the shared bezier lines,
            // handles and selection border sit above it.
            this._constElements.Add(this.gridCanvas);
            m_Canvas = _canvas;
            m_Canvas.MouseDown += PanAndZoomCanvas_MouseDown;
            m_Canvas.MouseLeftButtonUp += PanAndZoomCanvas_LeftMouseUp;
            m_Canvas.MouseMove += PanAndZoomCanvas_MouseMove;
            m_Canvas.Background = m_InvertColorBrush;
            this.AddPanAndZoomCanvasContentMenu(m_Canvas);

            m_BezierPoint1.Draw();
            m_BezierPoint2.Draw();
            m_BezierPoint1.Thumb.PreviewMouseLeftButtonDown += BezierThumb_PreviewMouseLeftButtonDown;
            m_BezierPoint1.Thumb.MouseMove += BezierThumb_MouseMove;
            m_BezierPoint1.Thumb.DragDelta += BezierThumb_DragDelta;
            m_BezierPoint1.Thumb.DragCompleted += BezierThumb_DragCompleted;
            m_BezierPoint2.Thumb.PreviewMouseLeftButtonDown += BezierThumb_PreviewMouseLeftButtonDown;
            m_BezierPoint2.Thumb.MouseMove += BezierThumb_MouseMove;
            m_BezierPoint2.Thumb.DragDelta += BezierThumb_DragDelta;
            m_BezierPoint2.Thumb.DragCompleted += BezierThumb_DragCompleted;

            // Stroke width is divided by the zoom scale so the line keeps about 2 screen pixels at
            // any zoom. For example, at Scale 0.5 it is 4 canvas units.
            m_BezierLine1 = new Line() { StrokeThickness = m_borderThickness / m_ViewModel.Scale, Stroke = m_BorderColorBrush };
            m_BezierLine2 = new Line() { StrokeThickness = m_borderThickness / m_ViewModel.Scale, Stroke = m_BorderColorBrush };


            this._constElements.Add(this.m_BezierLine1);
            this._constElements.Add(this.m_BezierLine2);
            this._constElements.Add(this.m_BezierPoint1.Thumb);
            this._constElements.Add(this.m_BezierPoint2.Thumb);

            this.m_BezierPoint1.IsVisibility = false;
            this.m_BezierPoint2.IsVisibility = false;


            // A single shared border marks the selected mask. It stays hidden with a null Tag
            // until a mask is picked.
            this.m_currentBezierBorder.Tag = string.Empty;
            this.m_currentBezierBorder.Stroke = this.m_BorderColorBrush;
            this.m_currentBezierBorder.StrokeThickness = m_bezierborderThickness;
            this.m_currentBezierBorder.MouseLeftButtonDown += BezierBorder_MouseLeftButtonDown;
            this.m_currentBezierBorder.MouseRightButtonDown += BezierBorder_MouseRightButtonDown;
            this.m_currentBezierBorder.MouseMove += BezierBorder_MouseMove;
            this.m_currentBezierBorder.MouseUp += BezierBorder_MouseUp;
            AddContentMenu(m_currentBezierBorder);
            this._constElements.Add(this.m_currentBezierBorder);

            this.m_currentBezierBorder.Visibility = Visibility.Hidden;
            this.m_currentBezierBorder.Tag = null;

            // Start with only the fixed elements. Mask polygons and their thumbs are added later
            // by AddPolygon.
            this._canvas.Children.Clear();
            foreach (UIElement element in this._constElements)
            {
                this._canvas.Children.Add(element);
            }
        }

        /// <summary>
        /// ID設定
        /// </summary>
        /// <param name="objectId"></param>
        public void SetObjectId(String objectId)
        {
            this._objectId = objectId;
            this.fmpOutputObject = IIAController.Controller.MasterDataManager.Default.GetObject(objectId) as FmpOutput;
            if (null != this.fmpOutputObject)
            {
                _resolutionInfo = this.fmpOutputObject.FmpInfo.ResolutionInfo;
                double emptySpawnScale;

                // Empty margin around the output area. It is 400 when either side reaches full HD,
                // otherwise 200. A 1920x1080 output gives a 2720x1880 workspace.
                if (_resolutionInfo.Width >= 1920 || _resolutionInfo.Height >= 1080)
                {
                    emptySpawnScale = 400d;
                }
                else
                {
                    emptySpawnScale = 200d;
                }
                this.gridViewbox.Width = _resolutionInfo.Width + emptySpawnScale * 2;
                this.gridViewbox.Height = _resolutionInfo.Height + emptySpawnScale * 2;
                this.gridContainer.Width = _resolutionInfo.Width + emptySpawnScale * 2;
                this.gridContainer.Height = _resolutionInfo.Height + emptySpawnScale * 2;
                this.gridContainerBorder.Width = _resolutionInfo.Width + emptySpawnScale * 2;
                this.gridContainerBorder.Height = _resolutionInfo.Height + emptySpawnScale * 2;
                // Both sides use the container width, so the outer border is square. For a
                // 2720-wide container it is 85x85.
                this.gridOutSideBorder.Width = this.gridContainerBorder.Width / 32;
                this.gridOutSideBorder.Height = this.gridContainerBorder.Width / 32;

                this._canvas.Width = _resolutionInfo.Width;
                this._canvas.Height = _resolutionInfo.Height;
                
                // The output canvas is offset by the margin, so canvas coordinate (0,0) is the
                // output's top-left corner.
                Canvas.SetTop(this._canvas, emptySpawnScale);
                Canvas.SetLeft(this._canvas, emptySpawnScale);

                // Only these four directions set FlipAngle. Any other value leaves the previous
                // angle in place.
                if (fmpOutputObject.FmpInfo.ImageDirection == global::GarvoLio.Enumeration.ImageDirectionTypes.Landscape)
                {
                    m_ViewModel.FlipAngle = 0;
                }
                else if (fmpOutputObject.FmpInfo.ImageDirection == global::GarvoLio.Enumeration.ImageDirectionTypes.Landscape_Flipped)
                {
                    m_ViewModel.FlipAngle = 180;
                }
                else if (fmpOutputObject.FmpInfo.ImageDirection == global::GarvoLio.Enumeration.ImageDirectionTypes.Portrait_Clockwise)
                {
                    m_ViewModel.FlipAngle = 90;
                }
                else if (fmpOutputObject.FmpInfo.ImageDirection == global::GarvoLio.Enumeration.ImageDirectionTypes.Portrait_Counterclockwise)
                {
                    m_ViewModel.FlipAngle = 270;
                }

                this.m_ViewModel.Scale = ProjectManager.GetInstance().ManualAdjustScale;
                this.gridCanvas.SetRealWarpData(0, 0, _resolutionInfo.Width, _resolutionInfo.Height, this.m_ViewModel.Scale);

                this.ResetScale();

                // The panel edits the first history entry of the first adjust info. Both lists
                // must hold at least one entry.
                this._blAdjustData = (BlackLevelAdjustData)this.fmpOutputObject.FmpAdjustInfoList[0].BlHistory.AdjustDataList[0];

                // Masks from the previous output are removed here. Only the fixed elements are
                // re-added.
                this._canvas.Children.Clear();
                foreach (UIElement element in this._constElements)
                {
                    this._canvas.Children.Add(element);
                }

                // The anchor list and guid map must be cleared together with the canvas, or stale
                // entries would point at removed shapes.
                this.m_anchorPoints.Clear();
                this.m_uiDictionary.Clear();

                this.m_currentBezierBorder.Visibility = Visibility.Hidden;
                this.m_currentBezierBorder.Tag = null;

                this.m_BezierPoint1.IsVisibility = false;
                this.m_BezierPoint2.IsVisibility = false;
                this.m_BezierLine1.Visibility = Visibility.Hidden;
                this.m_BezierLine2.Visibility = Visibility.Hidden;

                if (this.m_BezierPoint1.IsSelected == true)
                {
                    this.m_BezierPoint1.IsSelected = false;
                    this.SetBezierLineVisibility(false);
                }
                if (this.m_BezierPoint2.IsSelected == true)
                {
                    this.m_BezierPoint2.IsSelected = false;
                    this.SetBezierLineVisibility(false);
                }
            }

        }

        //多角形追加
        public CubicBezierPolygon AddPolygon(string guid, int zindex, double width = 576, double height = 324, double locationLeft = 760, double locationTop = 340, List<string> pointKeys = null)
        {
            #region PolygonData
            double borderThickness = m_borderThickness / m_ViewModel.Scale;
            #endregion

            // Only a 3840-wide output doubles the default size. 576x324 becomes 1152x648.
            if (_resolutionInfo.Width == 3840)
            {
                width = 2 * width;
                height = 2 * height;
            }
            // Any locationLeft/locationTop passed in is replaced by a centred position. On a
            // 1920x1080 output the default 576x324 box lands at (672, 378).
            locationLeft = (_resolutionInfo.Width - width) / 2;
            locationTop = (_resolutionInfo.Height - height) / 2;

            // With no points supplied, a rectangle is built in the polygon's own coordinates. It
            // has two control points per edge, placed on that edge's end points, so every edge
            // starts straight.
            if (_pointCollectionFromContentArea.Count == 0)
            {
                this.m_currentpolygon = new CubicBezierPolygon
                {
                    Stroke = this.m_BorderColorBrush,
                    Fill = this.m_FillColorBrush,
                    StrokeThickness = borderThickness,
                    PointCollection = new ObservableCollection<Point>(
                        new Point[]
                        {
                            new Point(0, 0),
                            new Point(width, 0),
                            new Point(width, height),
                            new Point(0, height),
                        }),
                    ContrlPointCollection = new ObservableCollection<Point>(
                        new Point[]
                        {
                            new Point(0, 0),
                            new Point(width, 0),
                            new Point(width, 0),
                            new Point(width, height),
                            new Point(width, height),
                            new Point(0, height),
                            new Point(0, height),
                            new Point(0, 0),
                        })
                };
            }
            else
            {
                // The incoming points are also appended to the stored original points of the
                // matching layout entry. This appends rather than replaces, so calling again for
                // the same guid adds them a second time.
                foreach (BlackLevelLocation warplayout in this._blAdjustData.PolygonDataList)
                {
                    if (warplayout.Guid == guid)
                    {
                        foreach (var point in _pointCollectionFromContentArea)
                        {
                            IIAPoint oPoint = new IIAPoint();

                            oPoint.X = point.X;
                            oPoint.Y = point.Y;

                            warplayout.PointCollectionOri.Add(oPoint);

                        }

                    }
                }
                ObservableCollection<Point> pointCollection = new ObservableCollection<Point>(_pointCollectionFromContentArea.Select(point => new Point(point.X, point.Y)));
                ObservableCollection<Point> pointCollectionOri = new ObservableCollection<Point>(_pointCollectionFromContentArea.Select(point => new Point(point.X, point.Y)));
                ObservableCollection<Point> pointCollectionCtrl = new ObservableCollection<Point>();
                ObservableCollection<Point> pointCollectionCtrlOri = new ObservableCollection<Point>();
                // Builds 2n control points, one pair per edge, each sitting on a vertex so the
                // edges start straight. For n = 3 the loop yields vertex indices 0,1,1,2,2, and
                // the line after it closes the ring with 0.
                for (int i = 0; i < 2 * (_pointCollectionFromContentArea.Count) - 1; i++)
                {
                    pointCollectionCtrl.Add(new Point(_pointCollectionFromContentArea[((i + 1) / 2)].X, _pointCollectionFromContentArea[((i + 1) / 2)].Y));
                    pointCollectionCtrlOri.Add(new Point(_pointCollectionFromContentArea[((i + 1) / 2)].X, _pointCollectionFromContentArea[((i + 1) / 2)].Y));
                }

                pointCollectionCtrl.Add(new Point(_pointCollectionFromContentArea[0].X, _pointCollectionFromContentArea[0].Y));
                pointCollectionCtrlOri.Add(new Point(_pointCollectionFromContentArea[0].X, _pointCollectionFromContentArea[0].Y));

                this.m_currentpolygon = new CubicBezierPolygon
                {
                    Stroke = this.m_BorderColorBrush,
                    Fill = this.m_FillColorBrush,
                    StrokeThickness = borderThickness,
                    PointCollection = pointCollection,
                    PointCollectionOri = pointCollectionOri,
                    ContrlPointCollection = pointCollectionCtrl,
                    ContrlPointCollectionOri = pointCollectionCtrlOri
                };


                // Supplied points are already in canvas coordinates, so the polygon is placed at
                // the origin instead of being centred.
                locationLeft = 0;
                locationTop = 0;
            }


            #region CubicBezierPolygon
            this.m_currentpolygon.Tag = guid;
            this.m_currentpolygon.MouseLeftButtonDown += Shape_MouseLeftButtonDown;
            this.m_currentpolygon.MouseLeftButtonUp += Shape_MouseLeftButtonUp;

            m_Canvas.Children.Add(this.m_currentpolygon);
            Canvas.SetZIndex(this.m_currentpolygon, zindex);

            Canvas.SetLeft(this.m_currentpolygon, locationLeft);
            Canvas.SetTop(this.m_currentpolygon, locationTop);
            #endregion
            double left = Canvas.GetLeft(m_currentpolygon);
            double top = Canvas.GetTop(m_currentpolygon);

            this.m_currentpolygon.Refresh(true);

            // Anchor points are stored in canvas coordinates, which is the polygon offset plus
            // each vertex. Keys are taken from pointKeys in vertex order, and are empty when none
            // are given.
            int i1 = 0;
            foreach (Point point in this.m_currentpolygon.PointCollection)
            {
                string key = "";
                if (pointKeys != null && pointKeys.Count > 0)
                {
                    key = pointKeys[i1++];
                }
                AnchorPoint pointItem = new AnchorPoint(left + point.X, top + point.Y, AnchorPointType.None, guid, zindex, key);
                this.m_anchorPoints.Add(pointItem);
            }
            // Only this polygon's anchors get thumbs here. Anchors of other masks already have
            // theirs.
            List<AnchorPoint> anchorPointList = this.m_anchorPoints.Where(point => point.Tag == guid).ToList();
            foreach (AnchorPoint anchorPoint in anchorPointList)
            {
                Thumb thumb = anchorPoint.Draw();
                // Thumbs start hidden and are shown only when their mask is selected or enabled.
                thumb.Visibility = Visibility.Hidden;
                thumb.MouseRightButtonDown += Thumb_MouseRightButtonDown;
                thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                AddContentMenu(thumb);
                thumb.MouseMove += Thumb_Polygon_OnMouseMove;
                thumb.DragDelta += Thumb_Polygon_DragDelta;
                thumb.DragStarted += Thumb_DragStarted;
                thumb.DragCompleted += Thumb_DragCompleted;
                this.m_Canvas.Children.Add(thumb);
                this.ResetThumb(thumb);
            }

            this.m_uiDictionary.Add(guid, m_currentpolygon);

            this.ResetScale();
            this.UpdateBlackLevel();


            // Tells listeners that coordinate tracking can be switched on now that a mask exists.
            WeakReferenceMessenger.Default.Send("Enable", MessageToken.BlackLevelMouseMoveCoordinates);

            return this.m_currentpolygon;

        }

        /// <summary>
        /// Ends a press on a mask. It sends a refresh for the mask's guid, clears the drag state
        /// and records an undo step when a polygon was dragged.
        /// </summary>
        private void Shape_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            FrameworkElement element = sender as FrameworkElement;
            // The drag and move flags are read before they are reset below, because the undo
            // decision needs their values from the press.
            bool isdragging = this.m_Canvas.Dragging;
            bool ismoving = this.m_Canvas.Moving;
            if (element != null)
            {
                string tag = element.Tag.ToString();
                if (tag != null)
                {
                    WeakReferenceMessenger.Default.Send(tag, MessageToken.BlackLevelRefreshPolygon);
                }
                element.ReleaseMouseCapture();
            }
            else
            {
                try
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("element is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }
            this.m_Canvas.Dragging = false;
            this.m_Canvas.SelectedElement = null;
            // The selected mask's data is updated only when it actually moved, and never for Image
            // elements.
            if (this.m_Canvas.Moving)
            {
                if (this.m_currentSeletedUIelement is not Image)
                {
                    this.UpdateSeletecdMask();
                }
                this.m_Canvas.Moving = false;
            }
            Point newPosition = new Point(Canvas.GetLeft(m_currentSeletedUIelement!), Canvas.GetTop(m_currentSeletedUIelement!));

            // An undo step is recorded only for a tagged polygon, and only if the selection
            // changed or the polygon really moved. A plain click therefore leaves the history
            // untouched.
            if (isdragging && m_currentSeletedUIelement is CubicBezierPolygon && m_currentSeletedUIelement.Tag != null)
            {
                if (this._oldSelectedUIElement != this.m_currentSeletedUIelement ||
                    (ismoving && this._oldPosition != newPosition))
                {
                    UndoUtils.Add(new UndoFmpBlackLevelChangeMoveElementHistory
                    {
                        OwnerUIParts = this,

                        OldSelectedElementType = this._oldSelectedElementType,
                        OldSelectedElementGuid = this._oldSelectedElementGuid,

                        OldSelectedBezierPointParentGuid = this._oldBezierPointParentGuid,
                        OldPointParentPolygonGuid = this._oldPointParentPolygonGuid,

                        MovedElementGuid = this.m_currentSeletedUIelement.Tag?.ToString(),

                        OldPosition = this._oldPosition,
                        NewPosition = newPosition
                    });
                }
            }
        }

        /// <summary>
        /// Records the selection and position before SelectShape changes m_currentSeletedUIelement.
        /// The undo step on release compares against these old values.
        /// </summary>
        private void Shape_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var element = sender as FrameworkElement;
            if (element != null)
            {
                this.GetSelectedElementInformation(null);
                this._oldPosition.X = Canvas.GetLeft(element);
                this._oldPosition.Y = Canvas.GetTop(element);
                this.SelectShape(element);
                // The mouse is captured for polygons so that the button-up event still reaches
                // this shape when the pointer leaves it during a drag.
                if (element is CubicBezierPolygon)
                {
                    element.CaptureMouse();
                }
            }
        }
        /// <summary>
        /// Makes the element current. A selection-change message goes out only when the element
        /// differs from the current one, so clicking the selected mask again sends nothing.
        /// </summary>
        private void SelectShape(UIElement uiElement)
        {
            FrameworkElement element = uiElement as FrameworkElement;
            if (element != null)
            {
                if (this.m_currentSeletedUIelement != element)
                {
                    this.m_currentSeletedUIelement = element;
                    string tag = element.Tag.ToString();
                    if (tag != null)
                    {
                        WeakReferenceMessenger.Default.Send(tag, MessageToken.BlackLevelSelectedChange);
                    }
                }
            }
            else
            {
                try
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("element is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }
        }

        /// <summary>
        /// Shows or hides the mask under guid together with its anchor points. When isSendToFmp is
        /// true the device is updated even if the guid is unknown.
        /// </summary>
        public void SetMaskEnable(String guid, bool isEnable, bool isSendToFmp = true)
        {
            if (this.m_uiDictionary.ContainsKey(guid))
            {
                UIElement element = this.m_uiDictionary[guid];
                if (isEnable)
                {
                    // Image masks never show the curve border, so the border is hidden and
                    // detached.
                    if (element is Image)
                    {
                        this.m_currentBezierBorder.Visibility = Visibility.Hidden;
                        this.m_currentBezierBorder.Tag = null;
                    }
                    else
                    {
                        this._currentSelectMarker.StrokeThickness = 0;
                        this.m_currentBezierBorder.Visibility = Visibility.Visible;
                    }
                    element.Visibility = Visibility.Visible;
                }
                else
                {
                    // Hiding a mask also hides the bezier handle lines and the selection border,
                    // so no handles are left floating over an invisible mask.
                    this.SetBezierLineVisibility(false);
                    this.m_currentBezierBorder.Visibility = Visibility.Hidden;
                    this.m_currentBezierBorder.Tag = null;
                    element.Visibility = Visibility.Hidden;
                }
                // Anchor visibility follows the mask's enabled state, matched by the owning guid.
                foreach (AnchorPoint item in this.m_anchorPoints)
                {
                    if (item.Tag == guid)
                    {
                        if (isEnable)
                        {
                            item.IsVisibility = true;
                        }
                        else
                        {
                            item.IsVisibility = false;
                        }
                    }

                }
            }

            if (isSendToFmp)
            {
                this.UpdateBlackLevel();
            }
        }

        #region ProperyManagement
        [DllImport("user32.dll", EntryPoint = "WindowFromPoint")]
        private static extern IntPtr WindowFromPoint(Point pt);
        /// <summary>
        /// Win32 message number for horizontal mouse-wheel input.
        /// </summary>
        private const int WM_MOUSEHWHEEL = 0x020E;

        private HwndSource _hwndSource;
        /// <summary>
        /// Selection and position captured at mouse-down. These old values are what an undo step
        /// restores.
        /// </summary>
        private FrameworkElement _oldSelectedUIElement;
        private Thumb _oldThumb;
        private Thumb _oldThumbBezierParent;
        private CubicBezierPolygon _oldPointParentPolygon;

        private string _oldSelectedElementGuid;
        private string _oldBezierPointParentGuid;
        private string _oldPointParentPolygonGuid;
        private Point _oldPosition;

        /// <summary>
        /// A null value means no keyboard move is in progress.
        /// </summary>
        private Point? _keyboradMoveStartPosition = null;
        #endregion

#if false // duplicate piece: the fields built are the ones FmpBlackLevelPanel.xaml generates
        #region Layout
        internal BezierToolBar toolBar;
        internal ScrollViewer mainsv;
        internal Viewbox gridViewbox;
        internal Canvas gridContainer;
        internal Border gridContainerBorder;
        internal Border gridOutSideBorder;
        internal ZoomCanvas _canvas;
        internal VisualHostViewBorder gridCanvas;
        #endregion
#endif
    }
}
