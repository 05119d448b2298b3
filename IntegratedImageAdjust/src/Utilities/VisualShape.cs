/*
 * Abstract base for shapes drawn as WPF DrawingVisual objects; it holds their display state,
 * colors, ids and transform points. Subclasses supply the drawing, hit testing, cursors and
 * geometry changes. Edits are gated on CType, so BaseMove, BaseResize and the cursor lookup act
 * only for Roi contours. GetDrawingColor picks a color from the current operation and, for some
 * operations, rewrites RoiColor as it goes. The Shape property builds a companion shape with
 * ToShape on first read and calls UpdateShape on every later read.
 */
using System.Windows;
using System.Windows.Media;

using static LorviZa.Utilities.ContourUtil;
using System;

namespace LorviZa.Utilities
{
    public abstract class VisualShape : DrawingVisual
    {
        private double _thickness = 1;
        private int _scaleTransformType;
        public int ScaleTransformType
        {
            get { return _scaleTransformType; }
            set { _scaleTransformType = value; }
        }

        private string _objectId = "";
        public string ObjectId { get { return _objectId;  } set { _objectId = value; } }

        protected VisualShape _shape;

        public VisualShape Shape
        {
            get
            {
                if (_shape == null)
                {
                    _shape = ToShape();
                }
                else
                {
                    UpdateShape();
                }

                return _shape;
            }
            set
            {
                _shape = value;
            }
        }

        private Color _defaultColor;
        private RoiShapeSelectType _selectType;
        private double _rotateAngle;

        private Point? _oldZeroPoint;
        private Point? _newZeroPoint;

        // Instance properties for each instance
        private Color _roiColor;
        protected ShapeState _state;
        protected bool _isSelected;
        protected string _stepId = "";
        private bool _isMouseRotateRoi;
        protected Point _center;
        protected HitPositions _hitPosition;
        protected Operations _operation = Operations.Done;

        public Color DefaultColor { get => _defaultColor; set => _defaultColor = value; }
        public bool IsCustomColor { get; set; }
        public VisualRotatedRectangleContour CustomRotatedRectangleContour { get; set; }
        public Color RoiColor { get => _roiColor; set => _roiColor = value; }
        private string _subjectionFunction = "";
        public string SubjectionFunction { get { return _subjectionFunction; } set { _subjectionFunction = value; } }
        public RoiShapeSelectType SelectType { get => _selectType; set => _selectType = value; }
        public bool IsSelected { get => _isSelected; set => _isSelected = value; }
        private string _id = "";
        public string Id { get => _id; set => _id = value; }
        public string StepId { get => _stepId; set => _stepId = value; }
        public bool IsMouseRotateRoi { get => _isMouseRotateRoi; set => _isMouseRotateRoi = value; }

        private string _appearanceSettingName = "";
        public string AppearanceSettingName { get => _appearanceSettingName; set => _appearanceSettingName = value; }


        public double RotateAngle { get => _rotateAngle; set => _rotateAngle = value; }

        public Point Center { get => _center; set => _center = value; }
        public ShapeState State { get => _state; set => _state = value; }
        public HitPositions HitPosition { get => _hitPosition; set => _hitPosition = value; }
        public double Thickness { get => _thickness; set => _thickness = value; }

        public Point? OldPoint { get { return _oldZeroPoint; } set { _oldZeroPoint = value; } }
        public Point? NewPoint { get { return _newZeroPoint; } set { _newZeroPoint = value; } }

        public abstract void DrawSelf(int type = 0);
        /// <summary>
        /// Copies only DefaultColor, RoiColor and Thickness; ids, state and geometry stay as they
        /// are.
        /// </summary>
        public virtual void UpdateAttribute(VisualShape shape)
        {
            DefaultColor = shape.DefaultColor;
            RoiColor = shape.RoiColor;

            Thickness = shape.Thickness;
        }
        public virtual void UpdateAttribute(VisualShape shape, string strId)
        {
            DefaultColor = shape.DefaultColor;
            RoiColor = shape.RoiColor;

            Thickness = shape.Thickness;
        }

        public void Draw(int type = 0)
        {
            DrawSelf(type);
        }

        public void BaseMove(Vector displacement)
        {
            // Only Roi contours move through this entry point; every other contour type ignores
            // the call.
            if (CType == ContoursType.Roi)
            {
                Move(displacement);
            }
        }

        public void BaseResize(Point endPoint)
        {
            if (CType == ContoursType.Roi)
            {
                Resize(endPoint);
            }
        }

        public abstract void Move(Vector displacement);
        public abstract void Rotate(Point location);
        public abstract void Scale(double scale);
        public abstract void Resize(Point endPoint);
        public System.Windows.Input.Cursor Cursor(Point location)
        {
            // A visual that has a parent always shows the arrow. A Roi asks the subclass for its
            // cursor only while its state is None or WaitEdit; every other case also gets the
            // arrow.
            if (Parent != null)
                return System.Windows.Input.Cursors.Arrow;

            if (CType == ContoursType.Roi)
            {
                if (_state == ShapeState.None || _state == ShapeState.WaitEdit)
                {
                    return GetCursor(location);
                }
            }
            return System.Windows.Input.Cursors.Arrow;
        }

        public abstract System.Windows.Input.Cursor GetCursor(Point location);
        public abstract HitPositions GetHitPosition(Point point);

        public abstract Operations GetOperation();
        public abstract void SetOperation(Operations operation);
        public abstract void SetOperation(HitPositions hitPosition);

        /// <summary>
        /// Translates by NewPoint minus OldPoint, then rotates by -RotateAngle around NewPoint.
        /// Example: OldPoint (10,10) and NewPoint (15,20) shift the drawing by (5,10). OldPoint
        /// must be set whenever NewPoint is, or .Value throws. A caller must Pop the DrawingContext
        /// after drawing, but only when NewPoint was set, since otherwise nothing was pushed.
        /// </summary>
        protected void PushTransform(DrawingContext dc)
        {
            if (_newZeroPoint != null)
            {
                TransformGroup transformGroup = new TransformGroup();
                transformGroup.Children.Add(new TranslateTransform((_newZeroPoint.Value - _oldZeroPoint.Value).X, (_newZeroPoint.Value - _oldZeroPoint.Value).Y));
                if(RotateAngle != 0)
                    transformGroup.Children.Add(new RotateTransform(-RotateAngle, _newZeroPoint.Value.X, _newZeroPoint.Value.Y));
                dc.PushTransform(transformGroup);
            }
        }

        protected Color GetDrawingColor(bool isSelected = true)
        {
            // For Done and AddNew, a Roi uses RoiColor when it is set and isSelected is true, and
            // DEFAULT_ROI_COLOR otherwise; other contour types draw in blue.
            switch (_operation)
            {
                case (Operations.Done):
                case (Operations.AddNew):
                    {
                        if (CType == ContoursType.Roi)
                        {
                            if (RoiColor != default)
                            {
                                if (isSelected)
                                {
                                    return RoiColor;
                                }
                                else
                                {
                                    return DEFAULT_ROI_COLOR;
                                }
                            }
                            else
                            {
                                return DEFAULT_ROI_COLOR;
                            }
                        }
                        else
                        {
                            return Brushes.Blue.Color;
                        }

                    }
                case (Operations.Selected):
                    {
                        if (CType == ContoursType.Roi)
                        {
                            // Selected stores the chosen color into RoiColor, so later draws in
                            // the Done state keep that color.
                            if (isSelected)
                            {
                                RoiColor = Color.FromRgb(0, 190, 251);
                                return Color.FromRgb(0, 190, 251);
                            }
                            else
                            {
                                RoiColor = Color.FromRgb(237, 237, 237);
                                return Color.FromRgb(237, 237, 237);
                            }
                        }
                        else
                        {
                            return Brushes.Blue.Color;
                        }
                    }
                case (Operations.Resize):
                case (Operations.ResizeInternal):
                case (Operations.ResizeExternal):
                case (Operations.Move):
                    {
                        if (CType == ContoursType.Roi)
                        {
                            // While moving or resizing, RoiColor is forced to the selection blue
                            // and a lightened version of it is drawn.
                            RoiColor = Color.FromRgb(0, 190, 251);
                            return GetLightenColor(RoiColor);
                        }
                        else
                        {
                            return Brushes.Blue.Color;
                        }
                    }
                case (Operations.UnSelected):
                    {
                        return Color.FromRgb(237, 237, 237);
                    }
                default:
                    // Same value as Color.FromRgb(0, 190, 251) used above.
                    return (Color)ColorConverter.ConvertFromString("#00BEFB"); ;
            }
        }

        private bool _isNeedPenDash;
        public bool IsNeedPenDash { get => _isNeedPenDash; set => _isNeedPenDash = value; }

        /// <summary>
        /// 破線を描くかどうか
        /// </summary>

        // 破線が描画できるかの判定
        protected DashStyle GetPenDashStyle()
        {
            // An empty DashStyle draws a solid line; the dashed form is 5 on and 2 off, measured
            // in multiples of the pen thickness.
            DashStyle penDash = new DashStyle();

            if (IsNeedPenDash)
            {
                penDash.Offset = 0;
                penDash.Dashes.Add(5);
                penDash.Dashes.Add(2);
            }

            return penDash;
        }

        public void SetThickness()
        {
            // Pushes this shape's thickness into ContourThickness, which comes from ContourUtil.
            ContourThickness = _thickness;
        }

        public virtual object Clone()
        {
            // Shallow copy, so reference-typed fields such as _shape and
            // CustomRotatedRectangleContour are shared with the copy.
            return MemberwiseClone();
        }
        public virtual bool ValidateInput()
        {
            return true;
        }
        /// <summary>
        /// Equality needs the same runtime type, the same CType and equal KeysToString output;
        /// color, angle and position count only if a subclass puts them into its keys.
        /// </summary>
        public bool Equals(VisualShape sp)
        {
            //3つの条件がすべて一致するときのみ
            // ①Type
            // ②判定基準   ※見た目の誤字修正や角度の違いなどを判定しないようにする
            // ③値
            if (sp != null
                && GetType() == sp.GetType()
                && sp.CType == CType
                && KeysToString().Equals(sp.KeysToString()))
            {
                return true;
            }
            return false;
        }
        public ContoursType CType { get => _cType; set => _cType = value; }
        public GraphicTypes GraphicType { get => _graphicType; set => _graphicType = value; }
        public abstract ViewerTools ContourType { get; }
        public abstract string KeysToString();
        public abstract VisualShape ToShape();
        private ContoursType _cType = ContoursType.None;
        private GraphicTypes _graphicType = GraphicTypes.None;

        public virtual void SetSeparateValue(double lenSeparate, DoSeparateType doSeparateType, SeparateType separateType) { }

        public virtual void Reset() { }


        public virtual bool IsMin
        {
            get { 
                // The base throws InvalidOperationException on every read, so only subclasses that
                // override IsMin and IsMax can be asked for them.
                throw new InvalidOperationException();
            }
        }
        public virtual bool IsMax
        { 
            get {
                throw new InvalidOperationException();
            }

        }


        public abstract void UpdateShape();
    }
}
