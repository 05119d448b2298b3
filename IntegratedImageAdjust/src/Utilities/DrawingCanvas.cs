/*
 * Hosts region shapes (VisualShape) as the canvas's own visual children and lets the user select,
 * move, resize and rotate them with the mouse. _contours is the single store: VisualChildrenCount
 * and GetVisualChild read it, and the add, raise and delete methods keep it in step with the
 * visual and logical children. A left press hit-tests a shape, marks it selected and sets its
 * operation from the hit position. Each move then applies that operation as a step measured from
 * _lastLocation. On release, a rotated rectangle's first corner is clamped into a fixed range, the
 * shape is passed to ContourUtil.UploadVT and its operation is settled; editing responds only
 * while CommonGlobal.lastPageIndex is 2 and align-layout mode is off. GetScale separately steps a
 * zoom factor through a preset table, snapping to an auto-fit level.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using LorviZa.Common;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Messager;
using Clipboard = System.Windows.Clipboard;
using Point = System.Windows.Point;
using Path = System.Windows.Shapes.Path;
using System.Collections.Generic;
using System.Linq;
using static LorviZa.Utilities.ContourUtil;
using CommunityToolkit.Mvvm.Messaging;
using System.Windows.Shapes;
using System.Windows.Automation.Peers;
using System.Threading;
namespace LorviZa.Utilities
{
    public class DrawingCanvas : Canvas
    {
        private PjLayoutViewModel pjLayoutViewModel = new PjLayoutViewModel();
        /// <summary>
        /// Sole child of the TransformGroup that the constructor installs as RenderTransform, so
        /// any change to its Matrix pans or zooms the canvas together with every shape drawn on it.
        /// </summary>
        private MatrixTransform _matrixTransform = new MatrixTransform();
        /// <summary>
        /// Current tool, also exposed through ViewerTool. DoMouseLeftButtonDown uses it to decide
        /// whether a click may create a shape, and OnMouseMove uses it to pick the drag handling;
        /// the default Selection is in both shape-tool case lists.
        /// </summary>
        public ViewerTools _viewTool = ViewerTools.Selection;
        /// <summary>
        /// Backed by _isDragging1, which starts true. A press on a shape sets it, every release in
        /// editing mode clears it, and OnMouseMove acts only while it is true and the left button
        /// is held.
        /// </summary>
        public bool _isDragging { get => _isDragging1; set => _isDragging1 = value; }
        /// <summary>
        /// The shape the current gesture works on. A press sets it, ChangeSelectedContour may
        /// replace it with whatever lies under the pointer (null on a miss), and a release sets it
        /// again; IsSelect compares Ids against it.
        /// </summary>
        public VisualShape _selectedContour { get => _selectedContour1; set => _selectedContour1 = value; }
        /// <summary>
        /// Canvas editing state: CreateContour marks new shapes NewEdit in DonotEdit or ShowEnd, a
        /// click creates a new shape only in DonotEdit, and OnMouseMove drags only in DonotEdit or
        /// ShowEnd.
        /// </summary>
        public ControlState State { get => _state; set => _state = value; }
        /// <summary>
        /// Stroke width handed to each shape CreateContour builds; a value of 0 or below leaves the
        /// shape's own default thickness.
        /// </summary>
        public double Thickness
        {
            get
            { return _thickness; }
            set
            {
                _thickness = value;
            }
        }
        /// <summary>
        /// Colour given to each shape CreateContour builds; DrawSelectContour later overwrites
        /// every shape's colour with its highlight or grey.
        /// </summary>
        public Color RoiColor
        {
            get { return _roiColor; }
            set { _roiColor = value; }
        }
        public double RotateAngle
        {
            get { return _rotateAngle; }
            set
            {
                _rotateAngle = value;
            }
        }

        public bool CanDel
        {
            get
            {
                return _canDel;
            }
            set
            {
                _canDel = value;
            }
        }

        /// <summary>
        /// Name of the function that new shapes are tagged with as SubjectionFunction, and that the
        /// Active delete and update methods filter on. Assigning a different value redraws every
        /// shape; assigning the current value does nothing.
        /// </summary>
        public string ActiveFunction
        {
            get
            {
                return _activeFunction;
            }
            set
            {
                if (_activeFunction != value)
                {
                    _activeFunction = value;
                    FreshenContour();
                }
            }
        }

        /// <summary>
        /// Returns the live list rather than a copy, so callers see later changes and any edit they
        /// make changes the canvas's selection directly.
        /// </summary>
        public List<VisualShape> SelectContours
        {
            get { return _selectContours; }
        }

        /// <summary>
        /// Appends the shape to the selection list. Example with a cap of 2: selecting A, then B,
        /// then C leaves [B, C], and A is redrawn as Select before it leaves the list.
        /// </summary>
        private void AddSelectContours(VisualShape sp, bool isMouseOperation)
        {
            _selectContours.Add(sp);

            // Caps the selection size by evicting the oldest entry first. The evicted entry is
            // redrawn as merely selectable before it is removed from the list. A cap of 0 or below
            // means no limit.
            if (_selectMaxCount != 0 && _selectMaxCount > 0 && _selectContours.Count > _selectMaxCount)
            {
                _selectContours[0].SelectType = RoiShapeSelectType.Select;
                _selectContours[0].Draw(0);
                _selectContours.RemoveAt(0);
            }
        }

        /// <summary>
        /// Drops only the first occurrence of the shape; a shape not in the list leaves it
        /// unchanged.
        /// </summary>
        private void RemoveSelectContours(VisualShape sp)
        {
            _selectContours.Remove(sp);
        }
        /// <summary>
        /// The value is stored as given; 0 or a negative value leaves the selection uncapped in
        /// AddSelectContours.
        /// </summary>
        public int SelectMaxCount
        {
            get
            {
                return _selectMaxCount;
            }
            set
            {
                _selectMaxCount = value.ToString() == "" ? 0 : value;
            }
        }
        /// <summary>
        /// Returns true only when the currently selected contour is found in the list and is in an
        /// operation other than Move, Done, Resize or Rotated. As a side effect, every other
        /// contour is deselected and reset to Done, even when the method returns early.
        /// </summary>
        private bool IsSelect(MouseButtonEventArgs e)
        {
            // Walks the shapes in drawing order. The loop stops at the selected shape only when
            // that shape is mid-operation, so shapes after it are left untouched in that case.
            foreach (VisualShape  contour in _contours)
            {
                if (_selectedContour != null && _selectedContour.Id == contour.Id)
                {
                    // A selected shape in Move, Done, Resize or Rotated falls through and the loop
                    // continues, so the method ends up returning false.
                    if (contour.GetOperation() == Operations.Move || contour.GetOperation() == Operations.Done || contour.GetOperation() == Operations.Resize || contour.GetOperation() == Operations.Rotated)
                    {

                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    contour.IsSelected = false;
                    contour.SetOperation(Operations.Done);
                }
            }

            return false;
        }
        /// <summary>
        /// Backing list for the visual children, in drawing order: later entries draw on top and
        /// are found first by hit-testing. AddContour keeps the Ids in it unique.
        /// </summary>
        private List<VisualShape> _contours = new List<VisualShape>();

        private int _selectMaxCount;

        private bool _isDragging1 = true;

        private bool _isRightDragging;

        private VisualShape _selectedContour1;

        private bool _canDel;

        private List<VisualShape> _selectContours = new List<VisualShape>();


        /// <summary>
        /// Starts as an empty string, so new shapes get an empty SubjectionFunction until a
        /// function is assigned.
        /// </summary>
        private string _activeFunction = "";

        ContourUtil.ControlState _state;

        Cursor OldCursor;

        private Color _roiColor = ContourUtil.DEFAULT_ROI_COLOR;

        private double _rotateAngle;

        public Action<string> RectInfo;

        /// <summary>
        /// Wraps _matrixTransform in a TransformGroup set as RenderTransform, so the whole canvas
        /// is transformed as one; the render options apply to this canvas and its children.
        /// </summary>
        public DrawingCanvas()
        {
            TransformGroup group = new TransformGroup();
            group.Children.Add(_matrixTransform);
            RenderTransform = group;

            // Reset current ROI properties value
            this._roiColor = ContourUtil.DEFAULT_ROI_COLOR;

            // Nearest-neighbour scaling keeps image pixels as hard-edged blocks at high zoom
            // instead of blending neighbours.
            RenderOptions.SetBitmapScalingMode(this, BitmapScalingMode.NearestNeighbor);
            RenderOptions.SetClearTypeHint(this, ClearTypeHint.Enabled);
        }

        /// <summary>
        /// Releasing either Ctrl key while in DonotEdit switches to ShowEnd, after which clicks no
        /// longer create shapes; the arrow cursor returns and the selected shape's operation ends
        /// as Done.
        /// </summary>
        private void canvas_KeyUp(object sender, KeyEventArgs e)
        {
            if (_state == ControlState.DonotEdit)
            {
                if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
                {
                    _state = ControlState.ShowEnd;
                    Cursor = Cursors.Arrow;
                    if (_selectedContour != null)
                    {
                        _selectedContour.SetOperation(Operations.Done);
                    }
                }
            }
        }

        /// <summary>
        /// The visual children are exactly _contours, so every add or remove must keep the list and
        /// AddVisualChild/RemoveVisualChild in step. Otherwise index lookups in GetVisualChild will
        /// go out of range.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return _contours.Count; }
        }

        /// <summary>
        /// WPF asks for indexes 0 to VisualChildrenCount - 1, and index order is render order, so a
        /// shape later in _contours draws over earlier ones.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            return _contours[index];
        }

        /// <summary>
        /// Only the RotatedRectangle tool yields a shape; every other tool returns null, and the
        /// caller then adds nothing. The press point is rounded to integers before the rectangle is
        /// built.
        /// </summary>
        private VisualShape CreateContour(ViewerTools viewTool, Point point)
        {
            VisualShape sp = null;

            if (viewTool == ViewerTools.RotatedRectangle) sp = new VisualRotatedRectangleContour(point.ToInteger());

            if (sp != null)
            {
                if (_thickness > 0)
                {
                    sp.Thickness = _thickness;
                }

                // Both DonotEdit and ShowEnd give NewEdit, which is one of the two states that the
                // move and resize code acts on; other canvas states leave the shape's default
                // State.
                if (_state == ControlState.DonotEdit)
                {
                    sp.State = ShapeState.NewEdit;
                }
                if (_state == ControlState.ShowEnd)
                {
                    sp.State = ShapeState.NewEdit;
                }

                // Tagging the shape as an ROI of the active function is what lets
                // DeleteActiveRoiContour and UpdateActiveRoiContour find it later.
                sp.CType = ContoursType.Roi;
                sp.RoiColor = RoiColor;

                sp.SubjectionFunction = ActiveFunction;

            }

            return sp;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Editing only happens on page index 2 outside the align-layout mode. Elsewhere,
            // clicks do nothing and the mouse is not captured.
            if (CommonGlobal.lastPageIndex == 2 && CommonGlobal.IsAlignLayoutType == false)
            {
                ((UIElement)e.Source).CaptureMouse();
                if (e != null)
                {
                    // The press position becomes the drag anchor that OnMouseMove measures its
                    // first step from.
                    Point point = e.GetPosition(this);
                    this._lastLocation = point;
                    VisualShape selectShape = GetContour(point);
                    if (selectShape != null)
                    {
                        VisualRotatedRectangleContour visualContour = selectShape as VisualRotatedRectangleContour;
                        if (visualContour != null)
                        {
                            visualContour.CalcMinWidthHeight();
                            //Contents Or pjLayout,0 contents,1 pjLayout
                            if (string.IsNullOrEmpty(visualContour.StepId))
                            {
                                visualContour.lastContentsOrPjLayout = 0;
                            }
                            else
                            {
                                visualContour.lastContentsOrPjLayout = 1;
                            }
                        }
                        // Set before IsSelect, so IsSelect compares against the shape just hit and
                        // deselects every other shape and resets it to Done.
                        _selectedContour = selectShape;
                        if (IsSelect(e))
                        {
                            // Reached only when the hit shape was already mid-operation; the
                            // operation is chosen again from where on the shape the press landed.
                            HitPositions hitPosition = selectShape.GetHitPosition(point);
                            selectShape.SetOperation(hitPosition);
                            // A press on a resize or rotate handle keeps the shape selected, while
                            // any other operation clears IsSelected; both paths then run the
                            // shared press handling.
                            if (selectShape.GetOperation() == Operations.Resize ||
                                    selectShape.GetOperation() == Operations.Rotated)
                            {
                                selectShape.IsSelected = true;
                                DoMouseLeftButtonDown(e);
                            }
                            else
                            {
                                selectShape.IsSelected = false;
                                DoMouseLeftButtonDown(e);
                            }
                            _isDragging = true;
                        }
                        else
                        {
                            // An idle or settled shape becomes selected, and DoMouseLeftButtonDown
                            // sets its operation from the hit position.
                            selectShape.IsSelected = true;
                            _isDragging = true;
                            DoMouseLeftButtonDown(e);
                        }
                        // Every press on a shape records its Id globally and broadcasts it with
                        // the TopVisualShapePjLayout token, whether or not a new operation
                        // started.
                        CommonGlobal.SelectedContentsPjLayoutID = selectShape.Id;
                        WeakReferenceMessenger.Default.Send(selectShape.Id, MessageToken.TopVisualShapePjLayout);
                    }
                }
            }
        }

        /// <summary>
        /// Repeats the hit test at the press point instead of taking the caller's shape, and either
        /// creates a new shape or prepares the hit one for dragging.
        /// </summary>
        private void DoMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            Point point = e.GetPosition(this);

            _lastLocation = point;


            VisualShape selectShape = GetContour(point);


            switch (_viewTool)
            {
                case ViewerTools.Selection:
                case ViewerTools.Point:
                case ViewerTools.Line:
                case ViewerTools.Rectangle:
                case ViewerTools.Oval:
                case ViewerTools.ClosedFreehand:
                case ViewerTools.Annulus:
                case ViewerTools.Freehand:
                case ViewerTools.RotatedRectangle:
                case ViewerTools.CoordinatesPoint:
                    // A new shape is created only while the state is DonotEdit and the click hits
                    // no existing shape. Clicking a shape instead selects it and sets the
                    // operation from the hit position.
                    if (_state == ControlState.DonotEdit && selectShape == null)
                    {
                        selectShape = CreateContour(_viewTool, point);

                        if (selectShape != null)
                        {
                            AddContour(selectShape);

                            // Point tools place a single click, so no drag follows the new shape.
                            if (_viewTool != ViewerTools.Point && _viewTool != ViewerTools.CoordinatesPoint)
                            {
                                _isDragging = true;
                            }

                            // AddNew makes OnMouseMove resize the new shape from the press point
                            // to the pointer.
                            selectShape.SetOperation(Operations.AddNew);

                            selectShape.Draw(selectShape.ScaleTransformType);
                            selectShape.IsSelected = true;
                            selectShape.SelectType = RoiShapeSelectType.Selected;
                            _selectedContour = selectShape;
                        }

                        // Records where creation began, whether or not the tool produced a shape.
                        _pointMouseDown = point;
                    }
                    else
                    {
                        if (selectShape != null)
                        {
                            HitPositions hitPosition = selectShape.GetHitPosition(point);
                            selectShape.SetOperation(hitPosition);
                        }

                        // Updates the cursor and highlight, and may replace _selectedContour with
                        // whatever lies under the point, including null.
                        ChangeSelectedContour(point);
                        _lastLocation = point;
                    }
                    break;
                // MoveAll only arms dragging; OnMouseMove then does nothing but show the SizeAll
                // cursor.
                case ViewerTools.MoveAll:
                    _isDragging = true;
                    _lastLocation = point;
                    break;
            }
        }

        /// <summary>
        /// Each single right click starts a new DispatcherTimer and stores it in Tag, replacing any
        /// earlier one stored there; a double click starts none. The event always goes on to the
        /// base class.
        /// </summary>
        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            if (e.ClickCount == 1)
            {
                DispatcherTimer dispatcherTimer = new DispatcherTimer();
                // This TimeSpan constructor takes days, hours, minutes and seconds, so the
                // interval is 400 seconds. Each tick stops whichever timer is currently stored in
                // Tag.
                dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 400);
                dispatcherTimer.Tick += (sender, e1) =>
                {
                    if (Tag != null)
                    {
                        DispatcherTimer tag = Tag as DispatcherTimer;
                        if (tag != null)
                        {
                            tag.Stop();
                        }
                    }
                };

                dispatcherTimer.Start();

                Tag = dispatcherTimer;
            }

            base.OnMouseRightButtonDown(e);
        }


        private void DoMouseRightButtonDown(MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Acts only while the left button is held and _isDragging is set; otherwise it returns
        /// without calling the base handler. Inside, the same page and mode check as the button
        /// handlers applies.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            Point point = e.GetPosition(this);

            var x = Convert.ToInt32(point.X);
            var y = Convert.ToInt32(point.Y);

            if (_state == ControlState.DonotEdit || State == ControlState.ShowEnd)
            {
                if (e.LeftButton == MouseButtonState.Pressed && _isDragging)
                {
                    if (CommonGlobal.lastPageIndex == 2 && CommonGlobal.IsAlignLayoutType == false)
                    {
                        if (_selectedContour != null)
                        {
                            // The drag works on the field contour, which keeps the last selected
                            // shape even after _selectedContour is cleared.
                            contour = _selectedContour;
                        }
                        // Scale and unlisted tools fall through to the base handler; MoveAll sets
                        // the cursor and reaches it too.
                        switch (_viewTool)
                        {
                            case ViewerTools.Scale:

                                break;
                            case ViewerTools.Selection:
                            case ViewerTools.Point:
                            case ViewerTools.Line:
                            case ViewerTools.Rectangle:
                            case ViewerTools.Oval:
                            case ViewerTools.Polygon:
                            case ViewerTools.Annulus:
                            case ViewerTools.Polyline:
                            case ViewerTools.RotatedRectangle:
                            case ViewerTools.Angle:
                            case ViewerTools.CoordinatesPoint:
                                // The null check stops the drag once a missed click has cleared
                                // the selection, even though the contour field still holds the old
                                // shape.
                                if (_isDragging && _selectedContour != null)
                                {
                                    // The operation chosen at press time selects the action: Done
                                    // or Selected start a move once the pointer travels, Move
                                    // continues it, AddNew and the resize kinds resize to the
                                    // pointer, and Rotated rotates toward it.
                                    switch (contour.GetOperation())
                                    {

                                        case Operations.Done:
                                        case Operations.Selected:
                                            // Both points are rounded to integers, so sub-pixel
                                            // jitter gives a zero vector and does not start a
                                            // move.
                                            Vector vector = point.ToInteger() - _lastLocation.ToInteger();
                                            //If drag vector's length is too short then it doesn't scrolls.
                                            if (vector.Length > 0)
                                            {
                                                contour.SetOperation(Operations.Move);
                                                // A shape in any state other than None or NewEdit is
                                                // switched to Move but not shifted.
                                                if (contour.State == ShapeState.None)
                                                {
                                                    contour.BaseMove(vector);
                                                }
                                                else if (contour.State == ShapeState.NewEdit)
                                                {
                                                    contour.BaseMove(vector);
                                                }
                                            }
                                            break;

                                        case Operations.Move:
                                            {
                                                // Example: anchor (10, 10) and pointer (13, 8) shift
                                                // the shape by (3, -2) for this step.
                                                Vector moveVector = point.ToInteger() - _lastLocation.ToInteger();
                                                if (contour.State == ShapeState.None)
                                                {
                                                    contour.BaseMove(moveVector);
                                                }
                                                else if (contour.State == ShapeState.NewEdit)
                                                {
                                                    contour.BaseMove(moveVector);
                                                }
                                            }
                                            break;
                                        case Operations.AddNew:
                                            {
                                                // A new shape resizes from its creation point to the
                                                // pointer with no State check.
                                                contour.BaseResize(point);
                                            }
                                            break;

                                        case Operations.Resize:
                                            if (contour.State == ShapeState.None)
                                            {
                                                contour.BaseResize(point);
                                            }
                                            else if (contour.State == ShapeState.NewEdit)
                                            {
                                                contour.BaseResize(point);
                                            }

                                            break;
                                        case Operations.ResizeInternal:
                                        case Operations.ResizeExternal:
                                            if (contour.State == ShapeState.None)
                                            {
                                                contour.BaseResize(point);
                                            }
                                            else if (contour.State == ShapeState.NewEdit)
                                            {
                                                contour.BaseResize(point);
                                            }
                                            break;
                                        // Rotation takes the absolute pointer rather than a step,
                                        // so the anchor update below does not change its result.
                                        case Operations.Rotated:
                                            contour.Rotate(point);
                                            break;
                                    }


                                    // ROIの描画
                                    contour.Draw(contour.ScaleTransformType);

                                    // The anchor is updated after every step, so each BaseMove
                                    // applies only the change since the previous mouse event, not
                                    // the total since the press.
                                    _lastLocation = point;
                                }

                                // The event is marked handled even when no shape was changed.
                                e.Handled = true;

                                if (contour != null)
                                {
                                    // Each qualifying move event publishes the shape with the
                                    // TopVisualShape token, even when it took no step.
                                    WeakReferenceMessenger.Default.Send(contour, MessageToken.TopVisualShape);
                                }
                                // Returning here skips base.OnMouseMove once the shape tools have
                                // handled the event.
                                return;
                            case ViewerTools.MoveAll:
                                Cursor = Cursors.SizeAll;
                                break;
                            default:
                                break;
                        }
                    }

                    base.OnMouseMove(e);
                }
            }
        }


        /// <summary>
        /// Reads and writes the same storage as the public _viewTool field.
        /// </summary>
        public ViewerTools ViewerTool
        {
            get { return _viewTool; }
            set
            {
                _viewTool = value;
            }
        }

        /// <summary>
        /// 選択シェイプの変更
        /// </summary>
        /// <param name="point"></param>
        private void ChangeSelectedContour(Point point)
        {
            // With a point tool and the left button down, the current selection is kept, so a
            // point being placed is not swapped for the shape under the cursor; otherwise the
            // shape under the point is used.
            VisualShape sp;

            if (_viewTool == ViewerTools.Point || _viewTool == ViewerTools.CoordinatesPoint)
            {
                if (Mouse.LeftButton == MouseButtonState.Pressed)
                {
                    sp = _selectedContour;
                }
                else
                {
                    sp = GetContour(point);
                }
            }
            else
            {
                sp = GetContour(point);
            }

            if (sp == null)
            {
                Cursor = Cursors.Arrow;
            }
            else
            {
                // The shape picks the cursor for this position on it.
                Cursor = sp.Cursor(point);
            }

            if (sp != null)
            {
                DrawSelectContour(sp);
            }


            // A miss stores null here, which stops shape dragging in OnMouseMove until a later
            // press hits a shape.
            _selectedContour = sp;
        }

        /// <summary>
        /// Uses the same check as the press handler, so capture taken on press is released here;
        /// outside that mode neither capture nor release happens.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (CommonGlobal.lastPageIndex == 2 && CommonGlobal.IsAlignLayoutType == false)
            {
                Cursor = Cursors.Arrow;
                // Dragging ends on every release in editing mode, even over empty canvas and
                // before the null check.
                _isDragging = false;
                if (e == null)
                    return;
                Point point = e.GetPosition(this);
                double x = 0;
                double y = 0;
                // The hit test only decides whether any shape is under the pointer; the clamping
                // below works on _selectedContour when it is a rotated rectangle.
                VisualShape selectShape = GetContour(point);
                if (selectShape != null)
                {
                    VisualRotatedRectangleContour visualContour = _selectedContour as VisualRotatedRectangleContour;
                    if (visualContour != null)
                    {
                        selectShape = visualContour;
                        #region MyRegion
                        // Clamps the region's first corner on release: X is held to -4000..190000
                        // and Y to -1000..190000. For example, a corner at (-5000, 200000) becomes
                        // (-4000, 190000); a corner already inside the range is left where it is.
                        if (visualContour.Point1.X < -4000)
                        {
                            x = -4000;
                            y = visualContour.Point1.Y;
                            if (visualContour.Point1.Y < -1000)
                            {
                                y = -1000;
                            }
                            else if (visualContour.Point1.Y > 190000)
                            {
                                y = 190000;
                            }
                        }
                        else if (visualContour.Point1.X > 190000)
                        {
                            x = 190000;
                            y = visualContour.Point1.Y;

                            if (visualContour.Point1.Y < -1000)
                            {
                                y = -1000;
                            }
                            else if (visualContour.Point1.Y > 190000)
                            {
                                y = 190000;
                            }
                        }
                        else
                        {
                            x = visualContour.Point1.X;
                            y = visualContour.Point1.Y;

                            if (visualContour.Point1.Y < -1000)
                            {
                                y = -1000;
                            }
                            else if (visualContour.Point1.Y > 190000)
                            {
                                y = 190000;
                            }
                        }

                        #endregion

                        // Builds the corners of a rectangle anchored at the clamped (x, y) with
                        // the same width, height and angle, and takes corner [1] minus the current
                        // Point1 as the shift. When no clamping happened, the vector has length 0
                        // and the region is not moved.
                        Vector vector = ContourUtil.CalculatePoints(x, y, visualContour.Width, visualContour.Height, visualContour.Angle)[1].ToInteger() - visualContour.Point1;


                        // Only moves when clamping changed the position, so a release inside
                        // bounds leaves the shape untouched.
                        if (vector.Length > 0)
                        {
                            selectShape.SetOperation(Operations.Move);
                            if (selectShape.State == ShapeState.None)
                            {
                                selectShape.BaseMove(vector);
                            }
                            else if (selectShape.State == ShapeState.NewEdit)
                            {
                                selectShape.BaseMove(vector);
                            }
                        }

                        _selectedContour = selectShape;

                        // Runs after the clamping move, so UploadVT receives the corrected
                        // position, not the one the drag left behind.
                        ContourUtil.UploadVT(_selectedContour);
                        // IsSelect runs again with the corrected shape stored, so every other
                        // shape is deselected and reset to Done.
                        if (IsSelect(e))
                        {
                            // A completed move ends as Selected so the shape stays active; any
                            // other operation ends as Done.
                            if (selectShape.GetOperation() != Operations.Move)
                            {

                                selectShape.SetOperation(Operations.Done);
                            }
                            else if (selectShape.GetOperation() == Operations.Move)
                            {
                                selectShape.SetOperation(Operations.Selected);
                            }
                            selectShape.Draw(selectShape.ScaleTransformType);

                            _selectedContour = selectShape;
                        }
                        else
                        {
                            // Not mid-operation: a finished move, resize or rotation keeps the
                            // shape selected, and the shape ends as Selected in every case.
                            if (selectShape.GetOperation() == Operations.Move ||
                                selectShape.GetOperation() == Operations.Resize ||
                                selectShape.GetOperation() == Operations.Rotated)
                            {
                                selectShape.IsSelected = true;
                            }

                            selectShape.SetOperation(Operations.Selected);
                            selectShape.Draw(selectShape.ScaleTransformType);
                            _selectedContour = selectShape;
                        }
                    }
                }

                ((UIElement)e.Source).ReleaseMouseCapture();
            }


        }


        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Turns each active display state into its plain form (ActiveShow to Show, ActiveEnd to
        /// ShowEnd, ActiveStart to ShowStart) and redraws only the shapes it changed. A shape
        /// changes by at most one step per call, because none of the target states is checked
        /// again.
        /// </summary>
        private void ClearActive()
        {
            foreach (VisualShape  contour in _contours)
            {
                if (contour.State == ShapeState.ActiveShow)
                {
                    contour.State = ShapeState.Show;
                    contour.Draw(0);
                }

                if (contour.State == ShapeState.ActiveEnd)
                {
                    contour.State = ShapeState.ShowEnd;
                    contour.Draw(0);
                }

                if (contour.State == ShapeState.ActiveStart)
                {
                    contour.State = ShapeState.ShowStart;
                    contour.Draw(0);
                }
            }
        }

        private void MouseLeftButtonDoubleClick(MouseButtonEventArgs e)
        {

        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            bool isRightButtonPressed = e.RightButton == MouseButtonState.Pressed;
        }

        /// <summary>
        /// Zoom presets in ascending order, 44 entries: fine steps up to 1, then steps of 0.5 from
        /// 1.5 to 16, so index 13 is 1 and index 22 is 5.5. Both searches in GetScale depend on
        /// this order.
        /// </summary>
        static double[] _SCALE = { 0.06, 0.07, 0.08, 0.09, 0.10, 0.20, 0.30, 0.40, 0.50, 0.60, 0.70, 0.8, 0.9, 1, 1.5, 2, 2.5, 3, 3.5, 4, 4.5, 5, 5.5, 6, 6.5, 7, 7.5, 8, 8.5, 9, 9.5, 10, 10.5, 11, 11.5, 12, 12.5, 13, 13.5, 14, 14.5, 15, 15.5, 16 };

        private double _scale = 1;

        public double ActualScale
        {
            // The scale relative to the auto-fit level. For example, _scale 2 with _autoScale 0.5
            // reports 4.
            get { return _scale / _autoScale; }
        }

        public bool IsSetAutoScale = true;
        /// <summary>
        /// Auto-fit zoom level that GetScale snaps to and ActualScale divides by.
        /// </summary>
        public double _autoScale = 1;
        /// <summary>
        /// Pair of preset indexes around the auto-fit level: GetScale checks [1] when zooming in
        /// and [0] when zooming out. Null turns off the index-based snapping.
        /// </summary>
        private int[] _autoScaleIdx;

        /// <summary>
        /// 拡大、縮小を行う際のスケールを算出する
        /// </summary>
        /// <param name="scale">処理前スケール値</param>
        /// <param name="processType">＋値：拡大 －値：縮小</param>
        /// <returns>処理後スケール値</returns>
        public double GetScale(double scale, int processType)
        {
            // The search starts at the middle preset, index 22 of 44 (value 10). A scale below
            // that preset restarts from index 0 when zooming in; a scale above it restarts from
            // the last index when zooming out.
            int idx = _SCALE.Length / 2;

            // A processType of 0 skips both branches and returns the scale unchanged.
            if (processType > 0)
            {
                // The middle preset is 5.5, so a scale below it restarts the upward search from
                // index 0. Example with _autoScale 0.75 and _autoScaleIdx {11, 12}: from 0.5 the
                // loop lands on 0.6, but 0.5 is below 0.75, so the result is 0.75. From 0.7 it
                // lands on index 12, which is the stored index, so the result also snaps to 0.75.
                if (scale < _SCALE[idx])
                {
                    idx = 0;
                }

                // Moves to the first preset strictly above the current scale. The loop stops at
                // the last index, so zooming in never goes past 16. For example, 1.2 steps to
                // index 14, which is 1.5.
                while (scale >= _SCALE[idx])
                {
                    if (++idx == _SCALE.Length - 1)
                    {
                        break;
                    }
                }

                // Snaps to _autoScale when the current scale is below it, or when the next step
                // would land on the upper preset stored for the auto scale. Without this, zooming
                // would step over the auto-fit level. _autoScaleIdx must hold at least two entries
                // whenever it is set.
                if (scale < _autoScale || (scale != _autoScale && _autoScaleIdx != null && idx == _autoScaleIdx[1]))
                {
                    scale = _autoScale;
                }
                else
                {
                    scale = _SCALE[idx];
                }
            }
            else if (processType < 0)
            {
                // Above the middle preset of 5.5, the downward search restarts from the last
                // index. Example with _autoScale 0.75 and _autoScaleIdx {11, 12}: from 0.8 the
                // loop stops at index 11 (0.7), which matches [0], so the result is 0.75.
                if (scale > _SCALE[idx])
                {
                    idx = _SCALE.Length - 1;
                }

                // Moves to the first preset strictly below the current scale. The loop stops at
                // index 0, so zooming out never goes below 0.06. For example, 1.2 steps back to
                // index 13, which is 1.
                while (scale <= _SCALE[idx])
                {
                    if (--idx == 0)
                    {
                        break;
                    }
                }

                // This branch uses the lower stored index. A scale below _autoScale still snaps
                // back up to _autoScale, so zooming out never leaves the scale below the auto-fit
                // level.
                if (scale < _autoScale || (scale != _autoScale && _autoScaleIdx != null && idx == _autoScaleIdx[0]))
                {
                    scale = _autoScale;
                }
                else
                {
                    scale = _SCALE[idx];
                }
            }

            return scale;
        }

        /// <summary>
        /// Redraws every shape with transform type 0, whereas the mouse handlers pass each shape's
        /// own ScaleTransformType.
        /// </summary>
        public void FreshenContour()
        {
            foreach (VisualShape  drawingVisual in _contours)
            {
                drawingVisual.Draw(0);
            }
        }
        /// <summary>
        /// Matches by Id, not by reference, and removes only the first match.
        /// </summary>
        public void RemoveContour(VisualShape contour)
        {
            // The count is read once; returning right after DeleteContour keeps the loop from
            // indexing past the shortened list.
            int count = _contours.Count;

            for (int i = 0; i < count; i++)
            {
                if (_contours[i].Id.Equals(contour.Id))
                {
                    DeleteContour(_contours[i]);
                    return;
                }
            }
        }
        /// <summary>
        /// 措置の削除のプルレイアウト
        /// </summary>
        /// <param name="id"></param>
        public void RemoveContour(string id)
        {

            int count = _contours.Count;

            for (int i = 0; i < count; i++)
            {
                if (_contours[i].Id.Equals(id))
                {
                    DeleteContour(_contours[i]);
                    return;
                }
            }
        }

        /// <summary>
        /// Returns the first shape with the Id, or null when none matches.
        /// </summary>
        public VisualShape GetContourByID(string id)
        {
            return _contours.FirstOrDefault(c => c.Id == id);
        }



        /// <summary>
        /// Hands out the live backing list. Adding or removing through it skips AddVisualChild and
        /// RemoveVisualChild and breaks the child count that GetVisualChild relies on.
        /// </summary>
        public List<VisualShape> GetAllContour()
        {
            return _contours;
        }

        public void AddContour(VisualShape contour)
        {
            // The count is read once; the break right after DeleteContour stops the loop before it
            // indexes the shortened list.
            int count = _contours.Count;

            for (int i = 0; i < count; i++)
            {
                // Any contour with the same Id is replaced, so Ids stay unique in the canvas.
                if (_contours[i].Id.Equals(contour.Id))
                {
                    DeleteContour(_contours[i]);
                    break;
                }
            }

            // A shape that arrives already Selected joins the selection list, which may evict the
            // oldest entry under the SelectMaxCount cap.
            if (contour.SelectType == RoiShapeSelectType.Selected)
            {
                AddSelectContours(contour, false);
            }

            // Appended last, so the new shape draws on top of all others.
            _contours.Add(contour);

            // A visual can have only one visual parent, so it is detached from its old canvas
            // before AddVisualChild.
            if (contour.Parent != null)
            {
                ((DrawingCanvas)contour.Parent).RemoveVisualChild(contour);
            }

            AddVisualChild(contour);
            AddLogicalChild(contour);
        }

        /// <summary>
        /// Returns the raised and highlighted shape, or null when the Id is empty or matches no
        /// shape.
        /// </summary>
        public VisualShape AddPjLayoutContour(string PjLayoutId)
        {
            if (!string.IsNullOrEmpty(PjLayoutId))
            {
                VisualShape shape = _contours.FirstOrDefault<VisualShape>(x => x.Id == PjLayoutId);
                if (shape != null)
                {
                    // Removing the shape and adding it again puts it last in _contours. That makes
                    // it the top-most visual child and the first one hit-testing finds.
                    DeleteContour(shape);
                    _contours.Add(shape);

                    if (shape.Parent != null)
                    {
                        ((DrawingCanvas)shape.Parent).RemoveVisualChild(shape);
                    }

                    AddVisualChild(shape);
                    AddLogicalChild(shape);

                    // Highlights the raised shape and greys every other shape.
                    DrawSelectContour(shape);
                }
                return shape;
            }
            return null;
        }

        public VisualShape AddBaseContentsContour(string objectId)
        {
            // Brings the first region of this object that has no StepId to the top. It returns
            // null when no such region exists.
            List<VisualShape> list = this._contours.FindAll(x => x.ObjectId == objectId);
            // Checks the object's shapes in drawing order, so the lowest shape without a StepId is
            // the one raised.
            for (int i = 0; i < list.Count; i++)
            {
                if (string.IsNullOrEmpty(list[i].StepId))
                {
                    VisualShape shape = _contours.FirstOrDefault<VisualShape>(x => x.Id.Equals(list[i].Id));
                    DeleteContour(shape);

                    if (shape != null)
                    {
                        _contours.Add(shape);

                        if (shape.Parent != null)
                        {
                            ((DrawingCanvas)shape.Parent).RemoveVisualChild(shape);
                        }
                    }

                    AddVisualChild(shape);
                    AddLogicalChild(shape);
                    if (shape != null)
                    {
                        DrawSelectContour(shape);
                    }

                    return shape;

                }
            }
            return null;
        }

        /// <summary>
        /// Highlights only the contour whose Id matches and greys out all the others. Every contour
        /// is cast to VisualRotatedRectangleContour, so every entry must be of that type.
        /// </summary>
        public void DrawSelectContour(VisualShape contour)
        {
            foreach (VisualShape c in _contours)
            {
                #region new method

                VisualRotatedRectangleContour rectContour = c as VisualRotatedRectangleContour;
                if (rectContour.Id == contour.Id)
                {
                    // Highlight colour for the chosen shape, drawn with its current scale
                    // transform.
                    c.RoiColor = Color.FromRgb(0, 190, 251);
                    c.IsSelected = true;
                    c.Draw(c.ScaleTransformType);
                }
                else
                {
                    // Every other shape is greyed and loses IsSelected.
                    c.RoiColor = Color.FromRgb(237, 237, 237);
                    c.IsSelected = false;
                    c.Draw(c.ScaleTransformType);
                }
                #endregion
            }
        }

        /// <summary>
        /// Clears the whole selection list first, including any entries of other types or
        /// functions, then removes the ROI shapes of the active function.
        /// </summary>
        public void DeleteActiveRoiContour()
        {
            _selectContours.Clear();
            // ToList takes a snapshot first, because DeleteContour changes _contours during the
            // loop.
            foreach (VisualShape contour in _contours.Where(c => c.CType == ContoursType.Roi && c.SubjectionFunction.Equals(ActiveFunction)).ToList())
            {
                DeleteContour(contour);
            }
        }

        /// <summary>
        /// Same as the overload above, but for the function named by fn instead of ActiveFunction.
        /// </summary>
        public void DeleteActiveRoiContour(string fn)
        {
            _selectContours.Clear();
            foreach (VisualShape contour in _contours.Where(c => c.CType == ContoursType.Roi && c.SubjectionFunction.Equals(fn)).ToList())
            {
                DeleteContour(contour);
            }
        }

        /// <summary>
        /// Removes every ROI whatever its function and leaves the selection list as it is.
        /// </summary>
        public void DeleteRoiContour()
        {
            // Iterates backwards so RemoveAt does not shift the entries still to be visited.
            for (int i = _contours.Count - 1; i >= 0; i--)
            {
                if (_contours[i].CType == ContoursType.Roi)
                {
                    if (_contours[i].Parent != null)
                    {
                        ((DrawingCanvas)_contours[i].Parent).RemoveVisualChild(_contours[i]);
                    }

                    RemoveVisualChild(_contours[i]);
                    RemoveLogicalChild(_contours[i]);

                    _contours.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Unlike the ROI variants, leaves the selection list untouched; the snapshot is taken
        /// before any removal.
        /// </summary>
        public void DeleteActiveOverlayContour()
        {
            foreach (VisualShape contour in _contours.Where(c => c.CType == ContoursType.Overlay && c.SubjectionFunction.Equals(ActiveFunction)).ToList())
            {
                DeleteContour(contour);
            }
        }

        public void DeleteActiveOverlayContour(string fn)
        {
            foreach (VisualShape contour in _contours.Where(c => c.CType == ContoursType.Overlay && c.SubjectionFunction.Equals(fn)).ToList())
            {
                DeleteContour(contour);
            }
        }

        /// <summary>
        /// Removes every overlay whatever its function.
        /// </summary>
        public void DeleteOverlayContour()
        {
            foreach (VisualShape contour in _contours.Where(c => c.CType == ContoursType.Overlay).ToList())
            {
                DeleteContour(contour);
            }
        }

        /// <summary>
        /// Updates the list and the visual and logical children together, which keeps
        /// VisualChildrenCount matching; a null argument does nothing.
        /// </summary>
        public void DeleteContour(VisualShape contour)
        {
            if (contour != null)
            {
                _contours.Remove(contour);

                if (contour.Parent != null)
                {
                    ((DrawingCanvas)contour.Parent).RemoveVisualChild(contour);
                }

                RemoveVisualChild(contour);
                RemoveLogicalChild(contour);
            }
        }
        public VisualShape GetContour(Point point)
        {
            VisualShape visu = null;
            // Returns the top-most visual under the point, or null when it is not a VisualShape.
            HitTestResult htr = VisualTreeHelper.HitTest(this, point);
            if (htr == null)
            {
                visu = null;
            }
            else
            {
                visu = htr.VisualHit as VisualShape;
            }
            return visu;
        }
        /// <summary>
        /// Runs the same hit test but keeps the result only when the top visual is a DrawingCanvas;
        /// otherwise returns null.
        /// </summary>
        public DrawingCanvas GetDrawingCanvasContour(Point point)
        {
            DrawingCanvas visu = null;
            HitTestResult htr = VisualTreeHelper.HitTest(this, point);
            if (htr == null)
            {
                visu = null;
            }
            else
            {
                visu = htr.VisualHit as DrawingCanvas;
            }
            return visu;
        }

        /// <summary>
        /// Runs the same hit test, typed to rotated rectangles; any other visual under the point
        /// gives null.
        /// </summary>
        public VisualRotatedRectangleContour GetDrawingVisualRotatedRectangleContour(Point point)
        {
            VisualRotatedRectangleContour visu = null;
            HitTestResult htr = VisualTreeHelper.HitTest(this, point);
            if (htr == null)
            {
                visu = null;
            }
            else
            {
                visu = htr.VisualHit as VisualRotatedRectangleContour;
            }
            return visu;
        }

        /// <summary>
        /// Copies attributes from shape onto each overlay of the given function that has the same
        /// ContourType and GraphicType, and redraws each; a null shape does nothing.
        /// </summary>
        public void UpdateOverlayContour(VisualShape shape, string subjectionFunction)
        {
            if (shape != null)
            {
                foreach (VisualShape contour in _contours.Where(c => c.CType == ContoursType.Overlay && c.SubjectionFunction.Equals(subjectionFunction)).ToList())
                {
                    if (shape.ContourType == contour.ContourType && shape.GraphicType == contour.GraphicType)
                    {
                        contour.UpdateAttribute(shape);
                        contour.Draw(0);
                    }
                }
            }
        }

        public void UpdateActiveRoiContour(VisualShape shape)
        {
            UpdateRoiContour(shape, ActiveFunction);
        }

        /// <summary>
        /// Unlike the overlay version, every ROI of the function takes the attributes whatever its
        /// type, and each one is redrawn; a null shape does nothing.
        /// </summary>
        public void UpdateRoiContour(VisualShape shape, string subjectionFunction)
        {
            if (shape != null)
            {
                foreach (VisualShape contour in _contours.Where(c => c.CType == ContoursType.Roi && c.SubjectionFunction.Equals(subjectionFunction)).ToList())
                {
                    contour.UpdateAttribute(shape);
                    contour.Draw(0);
                }
            }
        }
        private System.Windows.Point _pointMouseDown = new System.Windows.Point();
        /// <summary>
        /// Drag anchor in canvas coordinates: set on press and advanced after each move step.
        /// </summary>
        private System.Windows.Point _lastLocation = new System.Windows.Point();
        private System.Windows.Point _lastMousepoint = new System.Windows.Point();

        private double _thickness = 1;

        ContourUtil.HitPositions hitPositions;
        private System.Collections.Concurrent.ConcurrentDictionary<CancellationTokenSource, bool> ctsTokenSourceList = new System.Collections.Concurrent.ConcurrentDictionary<CancellationTokenSource, bool>();

        /// <summary>
        /// Copied from _selectedContour during a drag and kept when that field is cleared, so
        /// OnMouseMove may still publish the previous shape.
        /// </summary>
        private VisualShape contour;
        private double _imagePixelWidth;
        private double _imagePixelHeight;
    }
}
