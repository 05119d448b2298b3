/*
 * Hosts rotated-rectangle shapes as direct visual children of a WPF canvas and lets the user
 * select, move, resize and rotate them with the left mouse button. A left press hit-tests the
 * shape under the cursor, marks it current and sets its operation from the hit position. Mouse
 * moves apply that operation while dragging. The release clamps the shape's first corner into a
 * fixed range, uploads it through ContourUtil and settles its operation. The _contours list is the
 * shared state: its order is both drawing order and hit-test order, so re-adding a shape brings it
 * to the top.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Common;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Messager;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using static LorviZa.Utilities.ContourUtil;

namespace LorviZa.Utilities
{
    /// <summary>
    /// The canvas renders the VisualShape instances held in _contours rather than the panel's
    /// Children collection, because the visual-child overrides below enumerate only that list.
    /// </summary>
    public class DrawingCanvasSim : Canvas
    {
        PjLayoutViewModel pjLayoutViewModel = new PjLayoutViewModel();
        private readonly MatrixTransform _matrixTransform = new MatrixTransform();
        public ViewerTools _viewTool = ViewerTools.Selection;
        /// <summary>
        /// Every shape on the canvas. Index order is z-order: later entries render above earlier
        /// ones and are found first by hit-testing.
        /// </summary>
        private List<VisualShape> _contours = new List<VisualShape>();
        private bool _isDragging1 = true;
        private VisualShape _selectedContour1;
        /// <summary>
        /// Multi-selection list, oldest entry first, capped by SelectMaxCount in AddSelectContours.
        /// </summary>
        private List<VisualShape> _selectContours = new List<VisualShape>();
        private Point _pointMouseDown;
        /// <summary>
        /// Canvas position of the previous mouse event. Drag deltas are measured from it, and it is
        /// advanced after each drag step.
        /// </summary>
        private Point _lastLocation;
        private Point _lastMousepoint;
        private int _selectMaxCount;
        private string _activeFunction = "";
        public Action<string> RectInfo = null;
        private bool _canDel;
        private bool _isRightDragging = false;
        private ControlState _state;
        private Cursor OldCursor;
        private Double _rotateAngle = 0.0;
        private Color _roiColor = DEFAULT_ROI_COLOR;
        public bool IsSetAutoScale = true;
        private double _imagePixelWidth;
        private double _imagePixelHeight;
        public double _autoScale;
        private int[] _autoScaleIdx;
        /// <summary>
        /// Shape being worked on by OnMouseMove. As a field it keeps the last dragged shape between
        /// move events, and it keeps that shape even after _selectedContour becomes null.
        /// </summary>
        private VisualShape contour;
        private HitPositions hitPositions;
        private double _thickness = 1;
        private double _scale = 1;

        public bool _isDragging { get => _isDragging1; set => _isDragging1 = value; }
        public VisualShape _selectedContour { get => _selectedContour1; set => _selectedContour1 = value; }
        public ControlState State { get => _state; set => _state = value; }
        public double Thickness { get => _thickness; set => _thickness = value; }
        public Color RoiColor { get => _roiColor; set => _roiColor = value; }
        public double RotateAngle { get => _rotateAngle; set => _rotateAngle = value; }
        public bool CanDel { get => _canDel; set => _canDel = value; }
        public string ActiveFunction
        {
            get { return _activeFunction; }
            // Changing the owning function redraws every shape with Draw(0); assigning the current
            // value does nothing.
            set { if (_activeFunction != value) { _activeFunction = value; FreshenContour(); } }
        }
        public List<VisualShape> SelectContours { get => _selectContours; }

        /// <summary>
        /// Appends to the selection. When a positive cap is exceeded, the oldest entry is reset to
        /// the plain Select type, redrawn and dropped. Example: with SelectMaxCount 2 and selection
        /// [A, B], adding C leaves [B, C] and redraws A. A cap of 0 or less means no limit.
        /// isMouseOperation is not read.
        /// </summary>
        private void AddSelectContours(VisualShape sp, bool isMouseOperation)
        {
            _selectContours.Add(sp);
            if (_selectMaxCount > 0 && _selectContours.Count > _selectMaxCount)
            {
                _selectContours[0].SelectType = RoiShapeSelectType.Select;
                _selectContours[0].Draw(0);
                _selectContours.RemoveAt(0);
            }
        }

        private void RemoveSelectContours(VisualShape sp)
        {
            _selectContours.Remove(sp);
        }

        public int SelectMaxCount
        {
            get => _selectMaxCount;
            set => _selectMaxCount = (value.ToString() == "") ? 0 : value;
        }

        /// <summary>
        /// Decides whether the pressed shape was already the current one by walking _contours in
        /// order. Every shape other than _selectedContour that is passed gets deselected and set to
        /// Done. The matching shape returns true unless its operation is Move, Done, Resize or
        /// Rotated; in that case it is skipped and the walk continues. On an early return, shapes
        /// after the match are left untouched. e is not read.
        /// </summary>
        private bool IsSelect(MouseButtonEventArgs e)
        {
            foreach (VisualShape shape in _contours)
            {
                if (_selectedContour != null && _selectedContour.Id == shape.Id)
                {
                    if (shape.GetOperation() == Operations.Move || shape.GetOperation() == Operations.Done
                        || shape.GetOperation() == Operations.Resize || shape.GetOperation() == Operations.Rotated)
                    {
                        continue;
                    }
                    return true;
                }
                shape.IsSelected = false;
                shape.SetOperation(Operations.Done);
            }
            return false;
        }

        public ViewerTools ViewerTool { get => _viewTool; set => _viewTool = value; }

        /// <summary>
        /// Ascending zoom steps used by GetScale: fine steps up to 1.00, then half steps from 1.50
        /// to 16.00.
        /// </summary>
        private static readonly double[] _SCALE = new double[] { 0.06, 0.07, 0.08, 0.09, 0.10, 0.20, 0.30, 0.40, 0.50, 0.60, 0.70, 0.80, 0.90, 1.00, 1.50,
            2.00, 2.50, 3.00, 3.50, 4.00, 4.50, 5.00, 5.50, 6.00, 6.50, 7.00, 7.50, 8.00, 8.50, 9.00, 9.50, 10.00, 10.50, 11.00, 11.50, 12.00, 12.50, 13.00, 13.50, 14.00, 14.50, 15.00, 15.50, 16.00 };
        private ConcurrentDictionary<CancellationTokenSource, bool> ctsTokenSourceList = new ConcurrentDictionary<CancellationTokenSource, bool>();
        #region constructor 
        /// <summary>
        /// Shapes are rendered through a TransformGroup whose only child is _matrixTransform, so
        /// any change to that matrix moves and scales every shape together. Nearest-neighbour
        /// bitmap scaling keeps pixels sharp when zoomed.
        /// </summary>
        public DrawingCanvasSim()
        {

            TransformGroup transformGroup = new TransformGroup();
            transformGroup.Children.Add(_matrixTransform);
            RenderTransform = transformGroup;
            _roiColor = DEFAULT_ROI_COLOR;
            RenderOptions.SetBitmapScalingMode(this, BitmapScalingMode.NearestNeighbor);
            RenderOptions.SetClearTypeHint(this, ClearTypeHint.Enabled);

        }
        #endregion 

        #region event 
        /// <summary>
        /// Releasing either Ctrl key while in DonotEdit mode switches the canvas to ShowEnd,
        /// restores the arrow cursor and ends any operation on the selected shape.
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
        #endregion

        #region override methods

        /// <summary>
        /// WPF enumerates visual children through these two overrides for rendering and
        /// hit-testing, so only shapes in _contours are drawn and hittable. The index is passed
        /// straight to the list.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                return _contours.Count;
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _contours[index];
        }
        #endregion


        #region mouse event
        /// <summary>
        /// Only the RotatedRectangle tool builds a shape; any other tool returns null and the
        /// caller adds nothing. The press point is converted to integers. A canvas thickness of
        /// zero or less leaves the shape's own default. Both DonotEdit and ShowEnd mark the new
        /// shape NewEdit. The shape is tagged as an ROI owned by ActiveFunction and coloured with
        /// RoiColor.
        /// </summary>
        private VisualShape CreateContour(ViewerTools viewTool, Point point)
        {
            VisualShape sp = null;
            if (viewTool == ViewerTools.RotatedRectangle)
            {
                sp = new VisualRotatedRectangleContourSim(CommonFun.ToInteger(point));
            }
            if (sp != null)
            {
                if (_thickness > 0)
                {
                    sp.Thickness = _thickness;
                }
                if (_state == ControlState.DonotEdit)
                {
                    sp.State = ShapeState.NewEdit;
                }
                if (_state == ControlState.ShowEnd)
                {
                    sp.State = ShapeState.NewEdit;
                }
                sp.CType = ContoursType.Roi;
                sp.RoiColor = RoiColor;
                sp.SubjectionFunction = ActiveFunction;
            }
            return sp;
        }

        /// <summary>
        /// Acts only when a shape is under the cursor. For a rotated rectangle it first records
        /// whether the shape belongs to a step: lastContentsOrPjLayout is 1 when StepId is set and
        /// 0 otherwise. The shape becomes _selectedContour before IsSelect runs, so IsSelect
        /// compares against it. In both branches dragging is enabled and DoMouseLeftButtonDown is
        /// called.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (e != null)
            {
                var mousept = e.GetPosition(this);
                _lastLocation = mousept;
                VisualShape contour = GetContour(mousept);
                if (contour == null)
                {
                	return;
                }
                VisualRotatedRectangleContourSim ctr = contour as VisualRotatedRectangleContourSim;
                if (ctr != null)
                {
                    ctr.CalcMinWidthHeight();
                    if (string.IsNullOrEmpty(ctr.StepId))
                    {
                        ctr.lastContentsOrPjLayout = 0;
                    }
                    else
                    {
                        ctr.lastContentsOrPjLayout = 1;
                    }
                }
                _selectedContour = contour;
                if (IsSelect(e))
                {
                    // The hit position is turned into the operation. Only Resize or Rotated keep
                    // IsSelected true; any other result clears it before the press is handed on.
                    HitPositions hitPos = contour.GetHitPosition(mousept);
                    contour.SetOperation(hitPos);
                    if (contour.GetOperation() == Operations.Resize || contour.GetOperation() == Operations.Rotated)
                    {
                        contour.IsSelected = true;
                        DoMouseLeftButtonDown(e);
                    }
                    else
                    {
                        contour.IsSelected = false;
                        DoMouseLeftButtonDown(e);
                    }
                    _isDragging = true;
                }
                else
                {
                    // A shape that was not current is flagged selected and dragging starts; its
                    // operation is then set inside DoMouseLeftButtonDown.
                    contour.IsSelected = true;
                    _isDragging = true;
                    DoMouseLeftButtonDown(e);
                }
                // Published after every handled press, so listeners learn which shape was last
                // pressed even when the press only starts a drag.
                CommonGlobal.SelectedContentsPjLayoutID = contour.Id;
                WeakReferenceMessenger.Default.Send<string, string>(contour.Id, MessageToken.TopVisualShapePjLayoutSim);
            }
        }

        /// <summary>
        /// Hit-tests again at the press point. In DonotEdit mode with nothing under the cursor, it
        /// creates a shape for the current tool, appends it on top, starts an AddNew operation and
        /// makes it the selected shape; point tools do not start dragging. Otherwise it sets the
        /// hit shape's operation from the hit position and lets ChangeSelectedContour update the
        /// cursor, highlight and _selectedContour. MoveAll only starts dragging from the press
        /// point.
        /// </summary>
        private void DoMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            var mousept = e.GetPosition(this);
            _lastLocation = mousept;
            VisualShape contour = GetContour(mousept);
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
                    {
                        if (_state == ControlState.DonotEdit && contour == null)
                        {
                            contour = CreateContour(_viewTool, mousept);
                            if (contour != null)
                            {
                                AddContour(contour);
                                if (_viewTool != ViewerTools.Point && _viewTool != ViewerTools.CoordinatesPoint)
                                {
                                    _isDragging = true;
                                }
                                contour.SetOperation(Operations.AddNew);
                                contour.Draw(contour.ScaleTransformType);
                                //ディファルトだと、選択を実装する
                                contour.IsSelected = true;
                                contour.SelectType = RoiShapeSelectType.Selected;
                                _selectedContour = contour;
                            }
                            // Anchor point of the new shape's drag.
                            _pointMouseDown = mousept;
                        }
                        else
                        {
                            if (contour != null)
                            {
                                HitPositions hitPos = contour.GetHitPosition(mousept);
                                contour.SetOperation(hitPos);
                            }
                            ChangeSelectedContour(mousept);
                            _lastLocation = mousept;
                        }
                        break;
                    }
                case ViewerTools.MoveAll:
                    {
                        _isDragging = true;
                        _lastLocation = mousept;
                        break;
                    }
            }

        }

        /// <summary>
        /// A single right click starts a DispatcherTimer and stores it in Tag. On its tick, the
        /// handler stops whichever timer Tag holds at that moment. The four-argument TimeSpan
        /// constructor takes days, hours, minutes and seconds, so the interval is 400 seconds.
        /// </summary>
        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            if (e.ClickCount == 1)
            {
                DispatcherTimer timer = new DispatcherTimer();
                timer.Interval = new TimeSpan(0, 0, 0, 400);
                timer.Tick += (object sender, EventArgs e1) =>
                {
                    if (Tag != null)
                    {
                        DispatcherTimer tempTimer = Tag as DispatcherTimer;
                        if (tempTimer != null)
                        {
                            tempTimer.Stop();
                            return;
                        }
                    }
                };
                timer.Start();
                this.Tag = timer;
            }
            base.OnMouseRightButtonDown(e);
        }

        private void DoMouseRightButtonDown(MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Acts only in DonotEdit or ShowEnd mode while the left button is held and a drag is
        /// active. The pending operation of the current shape decides the effect. Done or Selected
        /// become Move on the first non-zero integer delta. Move shifts by the integer delta since
        /// _lastLocation. AddNew and every resize kind resize toward the cursor, and Rotated
        /// rotates toward it.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            var mousept = e.GetPosition(this);
            double x = Convert.ToInt32(mousept.X);
            double y = Convert.ToInt32(mousept.Y);
            if (_state == ControlState.DonotEdit || State == ControlState.ShowEnd)
            {
                if (e.LeftButton == MouseButtonState.Pressed && _isDragging)
                {
                    if (_selectedContour != null)
                    {
                        contour = _selectedContour;
                    }
                    switch (_viewTool)
                    {
                        case ViewerTools.RotatedRectangle:
                        case ViewerTools.Selection:
                        case ViewerTools.Point:
                        case ViewerTools.Line:
                        case ViewerTools.Rectangle:
                        case ViewerTools.Oval:
                        case ViewerTools.Polygon:
                        case ViewerTools.Annulus:
                        case ViewerTools.Angle:
                        case ViewerTools.CoordinatesPoint:
                        case ViewerTools.Polyline:
                            if (_isDragging && _selectedContour != null)
                            {
                                switch (contour.GetOperation())
                                {
                                    case Operations.Done:
                                    case Operations.Selected:
                                        {
                                            // Both points are converted to integers before
                                            // subtracting, so mouse jitter inside one pixel gives
                                            // a zero vector and the shape does not switch to Move.
                                            // Example: last (10.2, 5.2) and now (10.4, 5.4) both
                                            // become (10, 5), so v has length 0.
                                            Vector v = CommonFun.ToInteger(mousept) - CommonFun.ToInteger(_lastLocation);
                                            if (Math.Abs(v.Length) > 0)
                                            {
                                                contour.SetOperation(Operations.Move);
                                                // Only None and NewEdit shapes move. A shape in any
                                                // other state keeps its position but still becomes
                                                // Move.
                                                if (contour.State == ShapeState.None)
                                                {
                                                    contour.BaseMove(v);
                                                }
                                                else if (contour.State == ShapeState.NewEdit)
                                                {
                                                    contour.BaseMove(v);
                                                }
                                            }
                                            break;
                                        }
                                    case Operations.Move:
                                        {
                                            Vector v = CommonFun.ToInteger(mousept) - CommonFun.ToInteger(_lastLocation);
                                            if (contour.State == ShapeState.None)
                                            {
                                                contour.BaseMove(v);
                                            }
                                            else if (contour.State == ShapeState.NewEdit)
                                            {
                                                contour.BaseMove(v);
                                            }
                                            break;
                                        }
                                    case Operations.AddNew:
                                        {
                                            // A shape just created grows toward the cursor instead
                                            // of moving.
                                            contour.BaseResize(mousept);
                                            break;
                                        }
                                    case Operations.Resize:
                                        {
                                            if (contour.State == ShapeState.None)
                                            {
                                                contour.BaseResize(mousept);
                                            }
                                            else if (contour.State == ShapeState.NewEdit)
                                            {
                                                contour.BaseResize(mousept);
                                            }
                                            break;
                                        }
                                    case Operations.ResizeInternal:
                                    case Operations.ResizeExternal:
                                        {
                                            if (contour.State == ShapeState.None)
                                            {
                                                contour.BaseResize(mousept);
                                            }
                                            else if (contour.State == ShapeState.NewEdit)
                                            {
                                                contour.BaseResize(mousept);
                                            }
                                            break;
                                        }
                                    case Operations.Rotated:
                                        contour.Rotate(mousept);
                                        break;
                                }
                                contour.Draw(contour.ScaleTransformType);
                                // Advancing the anchor after every step keeps the next delta
                                // relative to this event rather than to the press point, so no
                                // movement is applied twice.
                                _lastLocation = mousept;
                            }
                            e.Handled = true;
                            if (contour != null)
                            {
                                // Sent even when no drag step ran, using the last shape held in
                                // the contour field. The event is marked handled and the base
                                // handler is skipped for these tools.
                                WeakReferenceMessenger.Default.Send(contour, MessageToken.TopVisualShapeSim);
                            }
                            return;
                        case ViewerTools.MoveAll:
                            {
                                // MoveAll only shows the move cursor here; this handler moves no
                                // shape.
                                Cursor = Cursors.SizeAll;
                                break;
                            }
                        case ViewerTools.Scale:
                            {
                                break;
                            }
                    }
                    base.OnMouseMove(e);
                }
            }
        }

        /// <summary>
        /// Chooses the shape that becomes current. For the Point and CoordinatesPoint tools with
        /// the left button held, the existing selection is kept; otherwise it is the shape under
        /// point. The cursor comes from the shape's own hit regions, or is the arrow over empty
        /// canvas. A found shape is highlighted through DrawSelectContour, and _selectedContour
        /// becomes null when nothing is hit.
        /// </summary>
        private void ChangeSelectedContour(Point point)
        {
            VisualShape contour = null;
            if ((_viewTool == ViewerTools.Point || _viewTool == ViewerTools.CoordinatesPoint) && Mouse.LeftButton == MouseButtonState.Pressed)
            {
                contour = _selectedContour;
            }
            else
            {
                contour = GetContour(point);
            }
            if (contour == null)
            {
                Cursor = Cursors.Arrow;
            }
            else
            {
                Cursor = contour.Cursor(point);
            }
            if (contour != null)
            {
                DrawSelectContour(contour);
            }
            _selectedContour = contour;
        }

        /// <summary>
        /// Dragging always ends here, even when e is null. Nothing else happens unless a shape is
        /// under the release point.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            Cursor = Cursors.Arrow;
            _isDragging = false;
            if (e == null)
            {
                return;
            }
            Point mousept = e.GetPosition(this);
            double x1 = 0.0;
            double y1 = 0.0;
            VisualShape contour = GetContour(mousept);

            if (contour != null)
            {
                // The dragged shape is clamped, or with none the shape under the cursor. Assumes
                // it is a VisualRotatedRectangleContourSim; a shape of another type throws
                // InvalidCastException here.
                contour = _selectedContour ?? contour;
                var sp = (VisualRotatedRectangleContourSim)contour;
                // Clamps Point1 into X -4000..190000 and Y -1000..190000, each axis on its own.
                // Example: Point1 (-5000, 200000) gives x1 -4000 and y1 190000; Point1 (50, 60)
                // passes unchanged.
                if (sp.Point1.X < -4000)
                {
                    x1 = -4000;
                    y1 = sp.Point1.Y;
                    if (sp.Point1.Y < -1000)
                    {
                        y1 = -1000;
                    }
                    else if (sp.Point1.Y > 190000)
                    {
                        y1 = 190000;
                    }
                }
                else if (sp.Point1.X > 190000)
                {
                    x1 = 190000;
                    y1 = sp.Point1.Y;
                    if (sp.Point1.Y < -1000)
                    {
                        y1 = -1000;
                    }
                    else if (sp.Point1.Y > 190000)
                    {
                        y1 = 190000;
                    }
                }
                else
                {
                    x1 = sp.Point1.X;
                    y1 = sp.Point1.Y;
                    if (sp.Point1.Y < -1000)
                    {
                        y1 = -1000;
                    }
                    else if (sp.Point1.Y > 190000)
                    {
                        y1 = 190000;
                    }
                }
                // The shape is shifted by the offset from Point1 to the integer form of the second
                // point CalculatePoints returns for the clamped origin and the shape's width,
                // height and angle. A zero offset leaves it in place.
                var p = ContourUtil.CalculatePoints(x1, y1, sp.Width, sp.Height, sp.Angle)[1];
                Vector v = (CommonFun.ToInteger(p) - sp.Point1);
                if (Math.Abs(v.Length) > 0)
                {
                    contour.SetOperation(Operations.Move);
                    if (contour.State == ShapeState.None)
                    {
                        contour.BaseMove(v);
                    }
                    else if (contour.State == ShapeState.NewEdit)
                    {
                        contour.BaseMove(v);
                    }
                }
                _selectedContour = contour;
                // The settled position is published through ContourUtil before the operation state
                // is resolved.
                ContourUtil.UploadVTSim(_selectedContour);
                // A shape that was already current ends a move as Selected and any other operation
                // as Done. A newly pressed shape always ends as Selected, and is flagged selected
                // if it was moved, resized or rotated.
                if (IsSelect(e))
                {
                    if (contour.GetOperation() != Operations.Move)
                    {
                        contour.SetOperation(Operations.Done);
                    }
                    else if (contour.GetOperation() == Operations.Move)
                    {
                        contour.SetOperation(Operations.Selected);
                    }
                    contour.Draw(contour.ScaleTransformType);
                    _selectedContour = contour;
                    return;
                }
                else
                {
                    if (contour.GetOperation() == Operations.Move || contour.GetOperation() == Operations.Resize || contour.GetOperation() == Operations.Rotated)
                    {
                        contour.IsSelected = true;
                    }
                    contour.SetOperation(Operations.Selected);
                    contour.Draw(contour.ScaleTransformType);
                    _selectedContour = contour;
                }
            }
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
        }
        /// <summary>
        /// Demotes active display states to their plain form: ActiveShow to Show, ActiveEnd to
        /// ShowEnd and ActiveStart to ShowStart. Only the shapes it changes are redrawn.
        /// </summary>
        private void ClearActive()
        {
            foreach (VisualShape contour in _contours)
            {
                if (contour.State == ShapeState.ActiveShow)
                {
                    contour.State = ShapeState.Show;
                    contour.Draw(0);
                }
                else
                if (contour.State == ShapeState.ActiveEnd)
                {
                    contour.State = ShapeState.ShowEnd;
                    contour.Draw(0);
                }
                else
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
        }
        #endregion

        #region methods

        /// <summary>
        /// Returns the next zoom step for scale. A processType above zero zooms in, below zero
        /// zooms out, and zero returns scale unchanged. The search starts mid-table at 5.50 and
        /// jumps to the far end when scale lies on the other side. Zooming in gives the first step
        /// strictly above scale, capped at 16; zooming out gives the last step strictly below,
        /// floored at 0.06. Example: in from 1.0 gives 1.50, out from 1.0 gives 0.90.
        /// </summary>
        public double GetScale(double scale, int processType)
        {
            int idx = _SCALE.Length / 2;
            if (processType > 0)
            {
                if (scale < _SCALE[idx])
                {
                    idx = 0;
                }
                while (scale >= _SCALE[idx])
                {
                    // Stopping on the last entry keeps the index inside the table.
                    if (idx == _SCALE.Length - 1) break;
                    idx++;
                }
                // _autoScale wins when scale is below it, or when the step reached equals the
                // stored auto-scale neighbour index.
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
                if (scale > _SCALE[idx])
                {
                    idx = _SCALE.Length - 1;
                }
                while (scale <= _SCALE[idx])
                {
                    if (idx == 0) break;
                    idx--;
                }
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
        /// Current scale relative to the auto-fit scale; _scale starts at 1.
        /// </summary>
        public double ActualScale { get => _scale / _autoScale; }
        #endregion

        #region Freshen
        /// <summary>
        /// Redraws every shape with transform type 0.
        /// </summary>
        public void FreshenContour()
        {
            foreach (VisualShape contour in _contours)
            {
                contour.Draw(0);
            }
        }
        #endregion


        #region Contour

        /// <summary>
        /// Removes the first shape whose Id matches the given shape's Id, which may be a different
        /// instance; nothing happens when none matches. Returning right after the delete matters,
        /// because the list shrinks while the loop bound n does not.
        /// </summary>
        public void RemoveContour(VisualShape contour)
        {
            var n = _contours.Count;
            for (int i = 0; i < n; i++)
            {
                if (_contours[i].Id.Equals(contour.Id))
                {
                    DeleteContour(_contours[i]);
                    return;
                }
            }
        }
        /// <summary>
        /// Same removal, keyed by an Id string.
        /// </summary>
        public void RemoveContour(string id)
        {
            var n = _contours.Count;
            for (int i = 0; i < n; i++)
            {
                if (_contours[i].Id.Equals(id))
                {
                    DeleteContour(_contours[i]);
                    return;
                }
            }
        }

        public VisualShape GetContourByID(string id)
        {
            return _contours.FirstOrDefault(c => c.Id == id);
        }

        /// <summary>
        /// Returns the live list itself, so a caller that adds or removes entries bypasses the
        /// visual-child registration done by AddContour and DeleteContour.
        /// </summary>
        public List<VisualShape> GetAllContour()
        {
            return _contours;
        }
        /// <summary>
        /// Replaces any shape with the same Id, which keeps Ids unique on the canvas. A shape whose
        /// SelectType is Selected also joins the selection list. The shape is appended, which puts
        /// it on top for drawing and hit-testing. It is detached from a previous DrawingCanvasSim
        /// parent, because a visual can have only one parent, then registered as a visual and
        /// logical child here.
        /// </summary>
        public void AddContour(VisualShape contour)
        {
            var n = _contours.Count;
            for (int i = 0; i < n; i++)
            {
                if (_contours[i].Id.Equals(contour.Id))
                {
                    DeleteContour(_contours[i]);
                    break;
                }
            }
            if (contour.SelectType == RoiShapeSelectType.Selected)
            {
                AddSelectContours(contour, false);
            }
            _contours.Add(contour);
            if (contour.Parent != null)
            {
                ((DrawingCanvasSim)contour.Parent).RemoveVisualChild(contour);
            }

            AddVisualChild(contour);
            AddLogicalChild(contour);
        }

        /// <summary>
        /// Brings the shape with the given Id to the top by deleting and re-appending it, then
        /// highlights it as the only selected shape. Returns that shape, or null for an empty or
        /// unknown Id.
        /// </summary>
        public VisualShape AddPjLayoutContour(string PjLayoutId)
        {
            if (!string.IsNullOrEmpty(PjLayoutId))
            {
                VisualShape visualShape = _contours.FirstOrDefault(x => x.Id == PjLayoutId);
                if (visualShape != null)
                {
                    DeleteContour(visualShape);
                    _contours.Add(visualShape);
                    if (visualShape.Parent != null)
                    {
                        ((DrawingCanvasSim)visualShape.Parent).RemoveVisualChild(visualShape);
                    }

                    AddVisualChild(visualShape);
                    AddLogicalChild(visualShape);
                    DrawSelectContour(visualShape);
                }
                return visualShape;
            }
            return null;
        }

        /// <summary>
        /// Among shapes whose ObjectId matches, the first one with an empty StepId is brought to
        /// the top, highlighted the same way and returned. Returns null when no shape qualifies.
        /// </summary>
        public VisualShape AddBaseContentsContour(string objectId)
        {
            List<VisualShape> findList = _contours.FindAll(x => x.ObjectId == objectId);
            VisualShape visualShape;
            for (int i = 0; i < findList.Count; i++)
            {
                if (string.IsNullOrEmpty(findList[i].StepId))
                {
                    visualShape = _contours.FirstOrDefault(x => x.Id.Equals(findList[i].Id));
                    DeleteContour(visualShape);
                    if (visualShape != null)
                    {
                        _contours.Add(visualShape);
                        if (visualShape.Parent != null)
                        {
                            ((DrawingCanvasSim)visualShape.Parent).RemoveVisualChild(visualShape);
                        }
                    }
                    AddVisualChild(visualShape);
                    AddLogicalChild(visualShape);
                    if (visualShape != null)
                    {
                        DrawSelectContour(visualShape);
                    }
                    return visualShape;
                }
            }
            return null;
        }
        /// <summary>
        /// Highlights exactly one shape. The shape whose Id matches gets a blue colour and
        /// IsSelected; every other shape gets light grey and is deselected; all are redrawn. Each
        /// shape is cast to VisualRotatedRectangleContourSim, so the canvas must hold only that
        /// type when this runs.
        /// </summary>
        public void DrawSelectContour(VisualShape contour)
        {
            foreach (VisualShape shape in _contours)
            {
                if (((VisualRotatedRectangleContourSim)shape).Id == contour.Id)
                {
                    shape.RoiColor = Color.FromRgb(0x00,0xbe,0xfb);
                    shape.IsSelected = true;
                    shape.Draw(shape.ScaleTransformType);
                }
                else
                {
                    shape.RoiColor = Color.FromRgb(237, 237, 237);
                    shape.IsSelected = false;
                    shape.Draw(shape.ScaleTransformType);
                }
                
            }
        }


        /// <summary>
        /// Clears the multi-selection, then deletes every ROI owned by ActiveFunction. The query is
        /// materialised with ToList first, because removing from _contours while the deferred query
        /// enumerates it would throw.
        /// </summary>
        public void DeleteActiveRoiContour()
        {

            _selectContours.Clear();
            var cs = from c in _contours where c.CType == ContoursType.Roi && c.SubjectionFunction.Equals(ActiveFunction) select c;
            foreach (VisualShape c in cs.ToList())
            {
                DeleteContour(c);
            }

        }

        /// <summary>
        /// Same as above for a named function instead of ActiveFunction.
        /// </summary>
        public void DeleteActiveRoiContour(string fn)
        {
            _selectContours.Clear();
            var cs = from c in _contours where c.CType == ContoursType.Roi && c.SubjectionFunction.Equals(fn) select c;
            foreach (VisualShape c in cs.ToList())
            {
                DeleteContour(c);
            }
        }
        /// <summary>
        /// Removes every ROI regardless of function, and leaves the selection list as it is. The
        /// loop runs from the end, so RemoveAt does not shift indices that are still to be visited.
        /// </summary>
        public void DeleteRoiContour()
        {
            var n = _contours.Count;
            for (int i = n - 1; i >= 0; i--)
            {
                if (_contours[i].CType == ContoursType.Roi)
                {
                    if (_contours[i].Parent != null)
                    {
                        ((DrawingCanvasSim)_contours[i].Parent).RemoveVisualChild(_contours[i]);
                    }

                    RemoveVisualChild(_contours[i]);
                    RemoveLogicalChild(_contours[i]);
                    _contours.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Overlay counterpart of the ROI delete for ActiveFunction; the next two methods handle a
        /// named function and all overlays. None of them touch the selection list.
        /// </summary>
        public void DeleteActiveOverlayContour()
        {

            var cs = from c in _contours where c.CType == ContoursType.Overlay && c.SubjectionFunction.Equals(ActiveFunction) select c;
            foreach (VisualShape c in cs.ToList())
            {
                DeleteContour(c);
            }
        }

        public void DeleteActiveOverlayContour(string fn)
        {

            var cs = from c in _contours where c.CType == ContoursType.Overlay && c.SubjectionFunction.Equals(fn) select c;
            foreach (VisualShape c in cs.ToList())
            {
                DeleteContour(c);
            }
        }

        public void DeleteOverlayContour()
        {

            var cs = from c in _contours where c.CType == ContoursType.Overlay select c;
            foreach (VisualShape c in cs.ToList())
            {
                DeleteContour(c);
            }
        }

        /// <summary>
        /// Removes the shape from the list and from this canvas's visual and logical children; null
        /// is ignored. _selectContours is left unchanged.
        /// </summary>
        public void DeleteContour(VisualShape contour)
        {
            if (contour != null)
            {
                _contours.Remove(contour);
                if (contour.Parent != null)
                {
                    ((DrawingCanvasSim)(contour.Parent)).RemoveVisualChild(contour);
                }
                RemoveVisualChild(contour);
                RemoveLogicalChild(contour);
            }
        }

        /// <summary>
        /// VisualTreeHelper.HitTest returns the topmost visual at point. The result is null over
        /// empty space, and also null when that visual is not a VisualShape.
        /// </summary>
        public VisualShape GetContour(Point point)
        {
            HitTestResult hitResults = VisualTreeHelper.HitTest(this, point);
            if (hitResults == null)
            {
                return null;
            }
            return hitResults.VisualHit as VisualShape;
        }
        /// <summary>
        /// Same hit test, returning the hit only when it is a DrawingCanvasSim.
        /// </summary>
        public DrawingCanvasSim GetDrawingCanvasContour(Point point)
        {
            HitTestResult hitResults = VisualTreeHelper.HitTest(this, point);
            if (hitResults == null)
            {
                return null;
            }
            return hitResults.VisualHit as DrawingCanvasSim;
        }
        public VisualRotatedRectangleContourSim GetDrawingVisualRotatedRectangleContour(Point point)
        {
            HitTestResult hitResults = VisualTreeHelper.HitTest(this, point);
            if (hitResults == null)
            {
                return null;
            }
            return hitResults.VisualHit as VisualRotatedRectangleContourSim;
        }
        #endregion

        #region Update
        /// <summary>
        /// Copies attributes from shape onto overlays owned by subjectionFunction whose ContourType
        /// and GraphicType both match shape, then redraws them. A null shape changes nothing.
        /// </summary>
        public void UpdateOverlayContour(VisualShape shape, string subjectionFunction)
        {

            var cs = from c in _contours where c.CType == ContoursType.Overlay && c.SubjectionFunction.Equals(subjectionFunction) select c;
            if (shape != null)
            {

                foreach (VisualShape c in cs.ToList())
                {
                    if (shape.ContourType == c.ContourType && shape.GraphicType == c.GraphicType)
                    {
                        c.UpdateAttribute(shape);
                        c.Draw(0);
                    }
                }
            }
        }

        /// <summary>
        /// UpdateRoiContour applied to ActiveFunction.
        /// </summary>
        public void UpdateActiveRoiContour(VisualShape shape)
        {
            UpdateRoiContour(shape, ActiveFunction);
        }


        /// <summary>
        /// Copies shape's attributes onto every ROI of the given function and redraws each one. A
        /// null shape changes nothing.
        /// </summary>
        public void UpdateRoiContour(VisualShape shape, string subjectionFunction)
        {
            var cs = from c in _contours where c.CType == ContoursType.Roi && c.SubjectionFunction.Equals(subjectionFunction) select c;
            if (shape != null)
            {
                foreach (VisualShape c in cs.ToList())
                {
                    c.UpdateAttribute(shape);
                    c.Draw(0);
                }
            }
        }
        #endregion
    }
}
