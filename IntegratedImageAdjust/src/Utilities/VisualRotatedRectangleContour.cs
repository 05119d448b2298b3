/*
 * Models a rotated rectangle that the user draws, resizes, rotates and moves on a WPF canvas. The
 * geometry is held as center, width, height and an angle in degrees, together with four rounded
 * corners, their unrounded twins and four handle points just outside the edge midpoints.
 * GetHitPosition stores the grabbed part in _hitPosition and SetOperation picks _operation;
 * Resize, Rotate, MatrixConvert and RestrictMinWidthHeight all read those, so hit testing must
 * come first in a drag. Reset rebuilds every point from center, size and _angle, while the resize
 * paths move corners directly and then re-measure width and height. DrawSelf renders outline,
 * fill, labels, an optional mirrored image and handles, then sends a PjLayoutViewModel through
 * WeakReferenceMessenger and writes the same geometry into the ContentsOutlineObject from
 * MasterDataManager.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Messager;
using System;
using System.ComponentModel.Design;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;

namespace LorviZa.Utilities
{
    /// <summary>
    /// Corner 1 is top-left, 2 top-right, 3 bottom-right and 4 bottom-left before rotation, and
    /// most methods depend on that numbering. Whenever the center is recomputed, it is taken as the
    /// midpoint of corners 1 and 3.
    /// </summary>
    public class VisualRotatedRectangleContour : VisualShape
    {
        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public VisualRotatedRectangleContour() : this(new Point(0,0))
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="point">Mouse down point</param>
        public VisualRotatedRectangleContour(Point point)
        {
            // The mouse-down point is passed through CommonFun.ToInteger and kept as _startPoint,
            // the fixed corner of the AddNew rubber band in Resize. All four corners collapse onto
            // it, which DrawSelf detects and spreads into a 10×10 square until the first drag.
            Point startPoint = CommonFun.ToInteger(point);
            _startPoint = startPoint;
            _point1 = startPoint;
            _point2 = startPoint;
            _point3 = startPoint;
            _point4 = startPoint;
            _center = startPoint;
            // Id is the decimal text of this instance's hash code; the copy constructor and
            // ToShape replace it with the source's Id.
            Id = this.GetHashCode().ToString();
            CType = ContourUtil.ContoursType.None;
            GraphicType = ContourUtil.GraphicTypes.RotatedRectangle;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="center">Center</param>
        /// <param name="width">Width</param>
        /// <param name="height">Height</param>
        /// <param name="angle">Angle</param>
        public VisualRotatedRectangleContour(Point center, double width, double height, double angle)
        {
            // _angle keeps the caller's value for Reset and drawing, while RotateAngle is folded
            // once by 360: 270 becomes -90 and -200 becomes 160. Because only one step is taken,
            // only inputs within [-540, 540] end up inside [-180, 180].
            _width = width;
            _height = height;
            _center = center;
            _angle = angle;
            this.RotateAngle = angle;
            if (this.RotateAngle > 180)
            {
                this.RotateAngle -= 360;
            }
            else if (this.RotateAngle < -180)
            {
                this.RotateAngle += 360;
            }
            Id = this.GetHashCode().ToString();
            CType = ContourUtil.ContoursType.None;
            GraphicType = ContourUtil.GraphicTypes.RotatedRectangle;
            // Reset has to run last, because it derives every corner and handle point from the
            // center, size and _angle assigned above.
            Reset();
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="contour">VisualRotatedRectangleContour</param>
        public VisualRotatedRectangleContour(VisualRotatedRectangleContour contour)
        {
            Point center = contour.Center;
            Id = contour.Id;
            CType = contour.CType;
            GraphicType = contour.GraphicType;
            // ROI contours get width and height rounded with CommonFun.ToRoundInteger, and other
            // contours copy them as they are. In both branches the copied corners are overwritten
            // by the Reset call at the end, so only center, size and _angle decide the resulting
            // geometry.
            if (CType == ContourUtil.ContoursType.Roi)
            {
                _point1 = contour.Point1;
                _point2 = contour.Point2;
                _point3 = contour.Point3;
                _point4 = contour.Point4;
                _center = contour.Center;
                _width = CommonFun.ToRoundInteger(contour.Width);
                _height = CommonFun.ToRoundInteger(contour.Height);
            }
            else
            {
                _point1 = contour.Point1;
                _point2 = contour.Point2;
                _point3 = contour.Point3;
                _point4 = contour.Point4;
                _center = contour.Center;
                _width = contour.Width;
                _height = contour.Height;
            }

            // _angle is copied as it is, and RotateAngle is folded with the same single ±360 step
            // as the other constructor.
            _center = contour.Center;
            _angle = contour.Angle;
            this.RotateAngle = contour.RotateAngle;

            if (this.RotateAngle > 180)
            {
                this.RotateAngle -= 360;
            }
            else
            if (this.RotateAngle < -180)
            {
                this.RotateAngle += 360;
            }
            Reset();
        }

        #endregion

        #region Member fields

        /// <summary>
        /// Rounded corners. DrawSelf draws these, GetHitPosition tests them, KeysToString writes
        /// them and DrawSelf publishes them.
        /// </summary>
        private Point _point1;
        private Point _point2;
        private Point _point3;
        private Point _point4;

        /// <summary>
        /// Unrounded twins of the corners. Resize and Rotate compute from these and then round into
        /// _point1…_point4, so rounding does not build up over many drag steps. Move shifts both
        /// sets together.
        /// </summary>
        private Point _point1Float;
        private Point _point2Float;
        private Point _point3Float;
        private Point _point4Float;

        /// <summary>
        /// Handle points beyond the midpoints of the top, right, bottom and left edges, on the side
        /// away from the center. Rotate turns them with the corners and reads _angle off handle 2,
        /// and Resize compares the direction of handle 1 before and after a step.
        /// </summary>
        private Point _centerLinePoint1;
        private Point _centerLinePoint2;
        private Point _centerLinePoint3;
        private Point _centerLinePoint4;

        /// <summary>
        /// _width is the length of edge 1–2 and _height the length of edge 2–3. _angle is in
        /// degrees and is what Reset and DrawSelf rotate by.
        /// </summary>
        private double _width;
        private double _height;
        private double _angle;

        /// <summary>
        /// Sign that Resize flips whenever a single step swings the direction from the center to
        /// handle 1 by 180 degrees.
        /// </summary>
        private double _plusMinus = 1.0;

        private Point _startPoint;
        private bool _isResized = false;
        private double _lenSeparate;
        private ContourUtil.DoSeparateType _doRectangle;
        private ContourUtil.SeparateType _separateType;

        /// <summary>
        /// Image drawn inside an unnumbered shape. DrawSelf sets it to a packaged default when it
        /// and StepId are both empty.
        /// </summary>
        public string imagePath = string.Empty;

        /// <summary>
        /// Written by the Shift-resize path: _lastRate is the width/height ratio that the clamp
        /// preserves, and _lastPoint is the last clamped corner.
        /// </summary>
        private Point _lastPoint;
        private double _lastRate;

        /// <summary>
        /// Minimum size that CalcMinWidthHeight takes from the output device resolution, with
        /// fallbacks of 480×270 and 240×180.
        /// </summary>
        private double _minWidth = 1920;
        private double _minHeight = 1080;
        /// <summary>
        /// Minimum sides enforced during corner resizing. ResizePointResult and
        /// ResizeInternalPointResult replace the 100×100 start values with the contents pair
        /// (240×180) when lastContentsOrPjLayout is 0, and with the layout pair (480×270)
        /// otherwise. RestrictMinWidthHeight reads whichever pair was chosen last.
        /// </summary>
        private double _minWidthFix = 100;
        private double _minHeightFix = 100;

        private double _minPjLayoutWidthFix = 480;
        private double _minPjLayoutHeightFix = 270;

        private double _minContentsWidthFix = 240;
        private double _minContentsHeightFix = 180;
        /// <summary>
        /// 0 selects the contents minimums; any other value selects the layout minimums.
        /// </summary>
        public int lastContentsOrPjLayout = 0;
        #endregion Member field

        #region Properties

        /// <summary>
        /// Setting Center, Width, Height or Angle only stores the value. The corners follow only
        /// after Reset, which the constructors and Scale call.
        /// </summary>
        public Point Center
        {
            get { return _center; }
            set { _center = value; }
        }

        public double Width
        {
            get { return _width; }
            set { _width = value; }
        }

        public double Height
        {
            get { return _height; }
            set { _height = value; }
        }

        public double Angle
        {
            get { return _angle; }
            set { _angle = value; }
        }

        public ContourUtil.DoSeparateType DoSeparateType
        {
            get { return _doRectangle; }
            set { _doRectangle = value; }
        }

        public double LenSeparate
        {
            get { return _lenSeparate; }
            set { _lenSeparate = value; }
        }

        public ContourUtil.SeparateType SeparateType
        {
            get { return _separateType; }
            set { _separateType = value; }
        }

        /// <summary>
        /// Always reports RotatedRectangle, whatever the state.
        /// </summary>
        public override ContourUtil.ViewerTools ContourType
        {
            get { return ContourUtil.ViewerTools.RotatedRectangle; }
        }

        /// <summary>
        /// The corners are read-only from outside and change only through this class's own methods.
        /// </summary>
        public Point Point1 { get => _point1; }
        public Point Point2 { get => _point2; }
        public Point Point3 { get => _point3; }
        public Point Point4 { get => _point4; }

        #endregion

        #region Override member

        /// <summary>
        /// Draw
        /// </summary>
        public override void DrawSelf(int type = 0)
        {
            // Each call redraws the shape and also publishes its geometry: it sizes the pens from
            // the view scale, draws outline, fill, labels, optional image and handles, then sends
            // a PjLayoutViewModel and updates the model. type selects the image orientation: 0 as
            // is, 1 mirrored left-right, 2 mirrored top-bottom, 3 both.
            string strStep = StepId.ToString();
            string strTablePicID = Id.ToString();
            // Pen sizes vary inversely with ContentsUIInfo.Scale. When Scale is 0.131, scale is 1,
            // giving an outline pen of 30 and a handle pen of 70; at twice that Scale both halve.
            // thick sets the handle points 2 × thick beyond each edge.
            var scale = 0.131 / ProjectManager.GetInstance().ContentsUIInfo.Scale;
            double thick = ContourUtil.Thickness / ContourUtil.THICKNESS * 50 * scale;
            // Four equal corners mean the shape was just created from one point. The corners are
            // spread into a 10×10 square anchored at _point1 so there is something to draw and to
            // hit. _point1Float is not changed here.
            if (_point1.X == _point2.X && _point1.X == _point3.X && _point1.X == _point4.X && _point1.Y == _point2.Y && _point1.Y == _point3.Y && _point1.Y == _point4.Y)
            {
                _point2.X = _point1.X + 10;
                _point2.Y = _point1.Y;

                _point3.X = _point1.X + 10;
                _point3.Y = _point1.Y + 10;

                _point4.X = _point1.X;
                _point4.Y = _point1.Y + 10;

                _point2Float = _point2;
                _point3Float = _point3;
                _point4Float = _point4;

                _width = 10;
                _height = 10;
            }

            // The handle points are recomputed on every draw from the current corners. Rotate and
            // Resize later read them, so their reference direction is whatever the last draw
            // produced.
            _centerLinePoint1 = GetCenterLinePoint(_point1, _point2, _center, thick * 2);
            _centerLinePoint2 = GetCenterLinePoint(_point2, _point3, _center, thick * 2);
            _centerLinePoint3 = GetCenterLinePoint(_point3, _point4, _center, thick * 2);
            _centerLinePoint4 = GetCenterLinePoint(_point4, _point1, _center, thick * 2);

            // Both pens share the selection color: pen draws the outline and corner dots, and the
            // thicker arrowPen draws the selection handles.
            Pen pen = ContourUtil.GetDrawingPen(GetDrawingColor(IsSelected));
            Pen arrowPen = ContourUtil.GetDrawingPen(GetDrawingColor(IsSelected));

            pen.DashStyle = GetPenDashStyle();
            arrowPen.DashStyle = GetPenDashStyle();

            pen.Thickness = 30 * scale;
            arrowPen.Thickness = 70 * scale;


            using (DrawingContext drawingContext = this.RenderOpen())
            {
                // The base class transform stays in effect for everything drawn in this block. The
                // two Pop calls further down remove only the translate and rotate that are pushed
                // for the fill and labels.
                this.PushTransform(drawingContext);
                Point pLT = new Point(_point1.X, _point1.Y);
                Point pRT = new Point(_point2.X, _point2.Y);
                Point pRB = new Point(_point3.X, _point3.Y);
                Point pLB = new Point(_point4.X, _point4.Y);
                // Edges run 1→2→3→4→1 on the rounded corners.
                drawingContext.DrawLine(pen, _point1, pRT);
                drawingContext.DrawLine(pen, _point2, pRB);
                drawingContext.DrawLine(pen, _point3, pLB);
                drawingContext.DrawLine(pen, _point4, pLT);

                // Each 0.01-sized square is stroked with the full pen thickness, which paints a
                // small blot where two separately drawn edges meet at a corner.
                drawingContext.DrawRectangle(pen.Brush, pen, new Rect(_point1.X - 0, _point1.Y - 0, 0.01, 0.01));
                drawingContext.DrawRectangle(pen.Brush, pen, new Rect(_point2.X - 0, _point2.Y - 0, 0.01, 0.01));
                drawingContext.DrawRectangle(pen.Brush, pen, new Rect(_point3.X - 0, _point3.Y - 0, 0.01, 0.01));
                drawingContext.DrawRectangle(pen.Brush, pen, new Rect(_point4.X - 0, _point4.Y - 0, 0.01, 0.01));
                // rect is the unrotated rectangle anchored at _point1 with the stored size. The
                // fill and labels are drawn in a frame whose origin is rect's center and which is
                // rotated by _angle about rect2's top-left corner, which is _point1 in world
                // coordinates.
                Rect rect = new Rect(_point1.X, _point1.Y, _width, _height);

                // 変形後の矩形の中心を原点に移動する
                TranslateTransform translatetransform = new TranslateTransform(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
                RotateTransform rotatetransform = new RotateTransform(_angle, -rect.Width / 2, -rect.Height / 2);
                Rect rect2 = new Rect(-rect.Width / 2, -rect.Height / 2, rect.Width, rect.Height);
                // Dark gray at alpha 180 of 255, so whatever lies beneath stays partly visible.
                SolidColorBrush backBrush = new SolidColorBrush(Color.FromArgb(180, 54, 54, 54));
                drawingContext.PushTransform(translatetransform);
                drawingContext.PushTransform(rotatetransform);

                drawingContext.DrawRectangle(backBrush, null, rect2);

                Typeface typeface = new Typeface(new FontFamily("Arial"),
                   FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);

                // The step label is StepId padded to two digits: "3" becomes "03", while an empty
                // or "0" StepId pads to "00" and draws no text. TextAlignment.Center centers the
                // label horizontally on the middle, and its top sits 150 units above the center.
                FormattedText formattedText = new FormattedText(
                            StepId.PadLeft(2, '0') != "00" ? StepId.PadLeft(2, '0') : "",
                            CultureInfo.GetCultureInfo("en-us"),
                            FlowDirection.LeftToRight,
                            typeface,
                            256,
                            new SolidColorBrush(Color.FromArgb(128, 230, 230, 230)), VisualTreeHelper.GetDpi(this).PixelsPerDip)
                {
                    Trimming = TextTrimming.None,
                    TextAlignment = TextAlignment.Center
                };
                drawingContext.DrawText(formattedText, new Point(rect2.Left + rect2.Width / 2, rect2.Top + rect2.Height / 2 - 150));

                string strPjLayoutID = "";
                // Only the first line of a multi-line AppearanceSettingName is shown, with "・・・"
                // appended, so "A\r\nB" becomes "A・・・". A single-line name is used whole.
                string[] arr = AppearanceSettingName.Split("\r\n");
                if (arr.Count() > 1)
                {
                    strPjLayoutID = arr[0] + "・・・";
                }
                else
                {
                    strPjLayoutID = AppearanceSettingName;
                }

                Typeface typefaceID = new Typeface(new FontFamily("Arial"), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
                FormattedText formattedTextID = new FormattedText(
                    strPjLayoutID,
                    CultureInfo.GetCultureInfo("en-us"),
                    FlowDirection.LeftToRight,
                    typefaceID,
                    128,
                    new SolidColorBrush(Color.FromArgb(128, 142, 142, 142)), VisualTreeHelper.GetDpi(this).PixelsPerDip)
                {
                    Trimming = TextTrimming.None,
                    TextAlignment = TextAlignment.Center
                };

                // The name label appears only when the rectangle is at least 960 wide and 540
                // high, and it is placed 120 units below the center.
                if (rect2.Width >= 960 && rect2.Height >= 540)
                {
                    drawingContext.DrawText(formattedTextID, new Point(rect2.Left + rect2.Width / 2, rect2.Top + rect2.Height / 2 + 120));
                }

                // Pops the rotate and then the translate, so the image branches below start again
                // from the base transform alone.
                drawingContext.Pop();
                drawingContext.Pop();

                // The default path is stored in the field, so it persists across redraws and
                // ToShape copies it.
                if (strStep.Equals("") && string.IsNullOrEmpty(imagePath))
                {
                    imagePath = "pack://application:,,,/Resources/geopro.png";
                }

                // The image branches run only when StepId is empty. Each one places rectImg,
                // centered on the origin, with a TransformGroup applied in child order: translate
                // to the rectangle's center, rotate by _angle about _point1, then flip. The branch
                // that runs is recorded in ScaleTransformType.
                if (type == 0 && strStep.Equals(""))
                {
                    Rect rectImg = new Rect(-rect.Width / 2, -rect.Height / 2, rect.Width, rect.Height);
                    // 変形後の矩形の中心を原点に移動する
                    ImageBrush imgBrush = new ImageBrush(new BitmapImage(new Uri(imagePath, UriKind.RelativeOrAbsolute)));
                    imgBrush.Opacity = 0.7;
                    ScaleTransform scaleTransform = new ScaleTransform(1, 1, rectImg.Width / 2, rectImg.Height / 2);
                    TranslateTransform transform = new TranslateTransform(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
                    RotateTransform rotateTransform = new RotateTransform(_angle,rect.Left, rect.Top);
                    TransformGroup transformGroup = new TransformGroup();
                    transformGroup.Children.Add(transform);
                    transformGroup.Children.Add(rotateTransform);
                    transformGroup.Children.Add(scaleTransform);
                    drawingContext.PushTransform(transformGroup);
                    drawingContext.DrawRectangle(imgBrush, null, rectImg);
                    drawingContext.Pop();
                    ScaleTransformType = 0;
                }
                else if (type == 1 && strStep.Equals(""))
                {
                    // 左右反転
                    Rect rectImg = new Rect(-rect.Width / 2, -rect.Height / 2, rect.Width, rect.Height);
                    // 変形後の矩形の中心を原点に移動する
                    ImageBrush imgBrush = new ImageBrush(new BitmapImage(new Uri(imagePath, UriKind.RelativeOrAbsolute)));
                    imgBrush.Opacity = 0.7;
                    // Branches 1–3 negate coordinates and the angle in advance. The flip maps x to
                    // w − x, so the translated center −L + w/2 returns to L + w/2, the pivot −L +
                    // w returns to L and −_angle becomes _angle again. Only the bitmap's content
                    // ends up mirrored.
                    ScaleTransform scaleTransform = new ScaleTransform(-1, 1, rectImg.Width / 2, rectImg.Height / 2);
                    TranslateTransform transform = new TranslateTransform(-rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
                    RotateTransform rotateTransform = new RotateTransform(-_angle, -rect.Left + rect.Width, rect.Top);
                    TransformGroup transformGroup = new TransformGroup();
                    transformGroup.Children.Add(transform);
                    transformGroup.Children.Add(rotateTransform);
                    transformGroup.Children.Add(scaleTransform);
                    drawingContext.PushTransform(transformGroup);
                    drawingContext.DrawRectangle(imgBrush, null, rectImg);
                    drawingContext.Pop();
                    ScaleTransformType = 1;
                }
                else if (type == 2 && strStep.Equals(""))
                {
                    Rect rectImg = new Rect(-rect.Width / 2, -rect.Height / 2, rect.Width, rect.Height);
                    // 変形後の矩形の中心を原点に移動する
                    ImageBrush imgBrush = new ImageBrush(new BitmapImage(new Uri(imagePath, UriKind.RelativeOrAbsolute)));
                    imgBrush.Opacity = 0.7;
                    // Same idea on the vertical axis: y maps to h − y, so −T + h/2 returns to T +
                    // h/2 and the pivot −T + h returns to T.
                    ScaleTransform scaleTransform = new ScaleTransform(1, -1, rectImg.Width / 2, rectImg.Height / 2);
                    TranslateTransform transform = new TranslateTransform(rect.Left + rect.Width / 2, -rect.Top + rect.Height / 2);
                    RotateTransform rotateTransform = new RotateTransform(-_angle, rect.Left, -rect.Top + rect.Height);
                    TransformGroup transformGroup = new TransformGroup();
                    transformGroup.Children.Add(transform);
                    transformGroup.Children.Add(rotateTransform);
                    transformGroup.Children.Add(scaleTransform);
                    drawingContext.PushTransform(transformGroup);
                    drawingContext.DrawRectangle(imgBrush, null, rectImg);
                    drawingContext.Pop();
                    ScaleTransformType = 2;
                }
                else if (type == 3 && strStep.Equals(""))
                {
                    Rect rectImg = new Rect(-rect.Width / 2, -rect.Height / 2, rect.Width, rect.Height);
                    // 変形後の矩形の中心を原点に移動する
                    ImageBrush imgBrush = new ImageBrush(new BitmapImage(new Uri(imagePath, UriKind.RelativeOrAbsolute)));
                    imgBrush.Opacity = 0.7;
                    // Flipping both axes keeps orientation, so the angle stays positive while both
                    // pivot coordinates are negated in advance.
                    ScaleTransform scaleTransform = new ScaleTransform(-1, -1, rectImg.Width / 2, rectImg.Height / 2);
                    TranslateTransform transform = new TranslateTransform(-rect.Left + rect.Width / 2, -rect.Top + rect.Height / 2);
                    RotateTransform rotateTransform = new RotateTransform(_angle, -rect.Left + rect.Width, -rect.Top + rect.Height);
                    TransformGroup transformGroup = new TransformGroup();
                    transformGroup.Children.Add(transform);
                    transformGroup.Children.Add(rotateTransform);
                    transformGroup.Children.Add(scaleTransform);
                    drawingContext.PushTransform(transformGroup);
                    drawingContext.DrawRectangle(imgBrush, null, rectImg);
                    drawingContext.Pop();
                    ScaleTransformType = 3;
                }

                // The 8×8 corner handles are hidden while the shape is still being drawn with
                // AddNew.
                if (IsSelected && _operation != ContourUtil.Operations.AddNew)
                {
                    drawingContext.DrawRectangle(arrowPen.Brush, arrowPen, new Rect(_point1.X - 4, _point1.Y - 4, 8, 8));
                    drawingContext.DrawRectangle(arrowPen.Brush, arrowPen, new Rect(_point2.X - 4, _point2.Y - 4, 8, 8));
                    drawingContext.DrawRectangle(arrowPen.Brush, arrowPen, new Rect(_point3.X - 4, _point3.Y - 4, 8, 8));
                    drawingContext.DrawRectangle(arrowPen.Brush, arrowPen, new Rect(_point4.X - 4, _point4.Y - 4, 8, 8));
                }

                // Left and Top come from corner 1, and Right and Bottom from corner 3. These are
                // rotated corners, not an axis-aligned box: unrotated, center (100,100) and size
                // 40×20 give Left 80, Top 90, Right 120, Bottom 110.
                PjLayoutViewModel vmPjLayout = new PjLayoutViewModel
                {
                    PjLayoutID = Id,
                    PjLayoutName = StepId.ToString(),
                    PjlayoutDescription = AppearanceSettingName,
                    Width = Width,
                    Height = Height,
                    Left = Point1.X,
                    Top = Point1.Y,
                    Right = Point3.X,
                    Bottom = Point3.Y,
                    CenterPoint = Center,
                    RotateAngle = this.RotateAngle,
                    ContentsType = type,
                    ImagePath = imagePath,
                };

                // Folded with the same single ±360 step used in the constructors and in Rotate
                // before the value leaves the shape.
                if (vmPjLayout.RotateAngle > 180)
                {
                    vmPjLayout.RotateAngle = vmPjLayout.RotateAngle - 360;
                }
                else if (vmPjLayout.RotateAngle < -180)
                {
                    vmPjLayout.RotateAngle = vmPjLayout.RotateAngle + 360;
                }

                // A direct cast: a missing object gives null and skips the model update below,
                // while an object of another type throws InvalidCastException.
                ContentsOutlineObject contentsObj = (ContentsOutlineObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);

                // An empty StepId marks the base contents area. The message goes out under
                // UpdateBaseContents, then the Contents* fields of PjLayoutInfo are overwritten. A
                // 3D object still gets the message but its model is left as it is. This runs on
                // every redraw, including each drag step.
                if (string.IsNullOrEmpty(strStep))
                {
                    WeakReferenceMessenger.Default.Send(vmPjLayout, MessageToken.UpdateBaseContents);
                    if (contentsObj != null && !contentsObj.Is3DObject)
                    {
                        PjLayoutInformation pjLayoutInfo = contentsObj.PjLayoutInfo;

                        pjLayoutInfo.ContentsStartX = vmPjLayout.Left;
                        pjLayoutInfo.ContentsStartY = vmPjLayout.Top;
                        pjLayoutInfo.ContentsLayoutWidth = vmPjLayout.Width;
                        pjLayoutInfo.ContentsLayoutHeight = vmPjLayout.Height;
                        pjLayoutInfo.ContentsRotation = vmPjLayout.RotateAngle;
                        pjLayoutInfo.ContentsType = vmPjLayout.ContentsType;

                        pjLayoutInfo.ContentsEndX = vmPjLayout.Right;
                        pjLayoutInfo.ContentsEndY = vmPjLayout.Bottom;
                        pjLayoutInfo.ContentsCenter = vmPjLayout.CenterPoint;
                    }
                }
                else
                {
                    // A numbered shape is one layout entry. Listeners get UpdatePjLayoutOne, and
                    // every PjLayout whose ObjId equals this Id is updated, because the loop does
                    // not stop at the first match.
                    WeakReferenceMessenger.Default.Send(vmPjLayout, MessageToken.UpdatePjLayoutOne);
                    if (contentsObj != null && !contentsObj.Is3DObject)
                    {
                        PjLayoutInformation pjLayoutInfo = contentsObj.PjLayoutInfo;
                        for (int i = 0; i < pjLayoutInfo.PjLayoutList.Count; i++)
                        {
                            /**
                             * 根据id获取对应的布局
                             * (1)对参数赋值
                             * (2)!!切勿新建对象设置!!(因为C#是引用指针对象，新建PjLayout对象无法保存到布局修改集合里)
                             */
                            if (pjLayoutInfo.PjLayoutList[i].ObjId.Equals(Id))
                            {
                                pjLayoutInfo.PjLayoutList[i].StartX = vmPjLayout.Left;
                                pjLayoutInfo.PjLayoutList[i].StartY = vmPjLayout.Top;
                                pjLayoutInfo.PjLayoutList[i].LayoutWidth = vmPjLayout.Width;
                                pjLayoutInfo.PjLayoutList[i].LayoutHeight = vmPjLayout.Height;
                                pjLayoutInfo.PjLayoutList[i].Rotation = vmPjLayout.RotateAngle;
                                pjLayoutInfo.PjLayoutList[i].PjlayoutDescription = vmPjLayout.PjlayoutDescription;

                                pjLayoutInfo.PjLayoutList[i].EndX = vmPjLayout.Right;
                                pjLayoutInfo.PjLayoutList[i].EndY = vmPjLayout.Bottom;
                                pjLayoutInfo.PjLayoutList[i].Center = vmPjLayout.CenterPoint;
                            }
                        }
                    }
                }
            }
        }

        public override Cursor GetCursor(Point point)
        {
            // Corner cursors follow the slope from the center to that corner, so they tilt as the
            // shape rotates. Of the positions this class's GetHitPosition produces, only the four
            // corners, Center and None occur, and None reaches the final SizeAll.
            switch (GetHitPosition(point))
            {
                case ContourUtil.HitPositions.LeftTop:
                    return GetCursors(_center, _point1);

                case ContourUtil.HitPositions.RightBottom:
                    return GetCursors(_center, _point3);

                case ContourUtil.HitPositions.RightTop:
                    return GetCursors(_center, _point2);

                case ContourUtil.HitPositions.LeftBottom:
                    return GetCursors(_center, _point4);

                case ContourUtil.HitPositions.Left:
                case ContourUtil.HitPositions.Right:
                case ContourUtil.HitPositions.Top:
                case ContourUtil.HitPositions.Bottom:
                    return Cursors.Arrow;

                case ContourUtil.HitPositions.Center:
                    return Cursors.SizeAll;

                case ContourUtil.HitPositions.TopRotated:
                case ContourUtil.HitPositions.BottomRotated:
                case ContourUtil.HitPositions.LeftRotated:
                case ContourUtil.HitPositions.RightRotated:
                    return Cursors.SizeAll;
            }
            return Cursors.SizeAll;
        }

        public override ContourUtil.HitPositions GetHitPosition(Point point)
        {
            // When the base NewPoint/OldPoint pair is set, the pointer is mapped with
            // ContourUtil.GetNewPoint using RotateAngle about NewPoint, then shifted by OldPoint −
            // NewPoint. Resize and Rotate repeat exactly this mapping, so all three work in one
            // frame.
            if (NewPoint != null)
            {
                point = ContourUtil.GetNewPoint(RotateAngle, NewPoint.Value, point);
                point = point - (NewPoint.Value - OldPoint.Value);
            }
            var scale = 0.131 / ProjectManager.GetInstance().ContentsUIInfo.Scale;
            // Hit boxes are squares of side 2 × thick around each rounded corner and around the
            // center. With Thickness and THICKNESS both 1 and scale 1, thick is 7 and each box
            // spans 14 units.
            double thick = (ContourUtil.Thickness / ContourUtil.THICKNESS * 6 + ContourUtil.Thickness) * scale;
            Rect rectCenter = new Rect(_center.X - thick, _center.Y - thick, thick * 2, thick * 2);
            Rect rectPoint1 = new Rect(_point1.X - thick, _point1.Y - thick, thick * 2, thick * 2);
            Rect rectPoint2 = new Rect(_point2.X - thick, _point2.Y - thick, thick * 2, thick * 2);
            // rectPoint3 surrounds corner 4 and rectPoint4 surrounds corner 3; the tests below map
            // them to LeftBottom and RightBottom.
            Rect rectPoint3 = new Rect(_point4.X - thick, _point4.Y - thick, thick * 2, thick * 2);
            Rect rectPoint4 = new Rect(_point3.X - thick, _point3.Y - thick, thick * 2, thick * 2);
            Rect rectPointTop = new Rect(_centerLinePoint1.X - thick, _centerLinePoint1.Y - thick, thick * 2, thick * 2);
            Rect rectPointRight = new Rect(_centerLinePoint2.X - thick, _centerLinePoint2.Y - thick, thick * 2, thick * 2);
            Rect rectPointBottom = new Rect(_centerLinePoint3.X - thick, _centerLinePoint3.Y - thick, thick * 2, thick * 2);
            Rect rectPointLeft = new Rect(_centerLinePoint4.X - thick, _centerLinePoint4.Y - thick, thick * 2, thick * 2);
            // Corners are tested before the center, so when boxes overlap on a small shape, a
            // corner wins. The result is stored in _hitPosition for Resize, Rotate, MatrixConvert
            // and RestrictMinWidthHeight, so this must run on mouse-down before them. A point
            // outside every box gives None.
            if (rectPoint1.Contains(point))
            {
                _hitPosition = ContourUtil.HitPositions.LeftTop;
            }
            else if (rectPoint2.Contains(point))
            {
                _hitPosition = ContourUtil.HitPositions.RightTop;
            }
            else if (rectPoint3.Contains(point))
            {
                _hitPosition = ContourUtil.HitPositions.LeftBottom;
            }
            else if (rectPoint4.Contains(point))
            {
                _hitPosition = ContourUtil.HitPositions.RightBottom;
            }
            else if (rectCenter.Contains(point))
            {
                _hitPosition = ContourUtil.HitPositions.Center;
            }
            else
            {
                _hitPosition = ContourUtil.HitPositions.None;
            }
            return _hitPosition;
        }

        /// <summary>
        /// Get operation type.
        /// </summary>
        /// <returns>ui/RotatedRectangle.Operations</returns>
        public override ContourUtil.Operations GetOperation()
        {
            // Returns whatever either SetOperation overload stored last.
            return _operation;
        }

        /// <summary>
        /// Converts this contour to string expression for output.
        /// </summary>
        /// <returns>String expression</returns>
        public override string KeysToString()
        {
            // Writes the rounded corners as
            // {point1:(x,y)},{point2:(x,y)},{point3:(x,y)},{point4:(x,y)}. For example, an
            // unrotated 40×20 rectangle centered at (100,100) starts with
            // {point1:(80,90)},{point2:(120,90)}.
            string str = "";
            str += "{point1:(" + _point1.X + "," + _point1.Y + ")}";
            str += ",{point2:(" + _point2.X + "," + _point2.Y + ")}";
            str += ",{point3:(" + _point3.X + "," + _point3.Y + ")}";
            str += ",{point4:(" + _point4.X + "," + _point4.Y + ")}";
            return str;
        }

        public override void Move(Vector displacement)
        {
            // Shifts every stored point set by the same vector: rounded and unrounded corners,
            // center and handles. Width, height and angle therefore need no update. _startPoint is
            // not moved.
            _point1 += displacement;
            _point2 += displacement;
            _point3 += displacement;
            _point4 += displacement;
            _center += displacement;

            _centerLinePoint1 += displacement;
            _centerLinePoint2 += displacement;
            _centerLinePoint3 += displacement;
            _centerLinePoint4 += displacement;

            _point1Float += displacement;
            _point2Float += displacement;
            _point3Float += displacement;
            _point4Float += displacement;
        }

        public override void Resize(Point point)
        {
            // The pointer is mapped into the shape's frame exactly as in GetHitPosition.
            if (this.NewPoint != null)
            {
                point = ContourUtil.GetNewPoint(this.RotateAngle, this.NewPoint.Value, point);
                point = point - (this.NewPoint.Value - this.OldPoint.Value);
            }

            // markerSize is used only by the AddNew branch. The resize branches leave the handle
            // points where the last draw put them.
            double markerSize = ContourUtil.Thickness / ContourUtil.THICKNESS * 6;

            // _operation from SetOperation chooses the branch, and inside it _hitPosition from
            // GetHitPosition chooses the case.
            switch (_operation)
            {
                case ContourUtil.Operations.Resize:
                    {
                        _isResized = true;
                        double angleStart = 0;
                        double angleEnd = 0;

                        // angleStart records the direction from the center to handle 1 before the
                        // corners move, so it can be compared with the direction after the step.
                        angleStart = Math.Atan2(_centerLinePoint1.Y - _center.Y, _centerLinePoint1.X - _center.X);
                        switch (_hitPosition)
                        {
                            case ContourUtil.HitPositions.Top:
                                {
                                    CalcRectanglePoint(_point4Float, _point1Float, point, ref _point1Float);
                                    CalcRectanglePoint(_point3Float, _point2Float, point, ref _point2Float);

                                    _point1 = CommonFun.ToRoundInteger(_point1Float);
                                    _point2 = CommonFun.ToRoundInteger(_point2Float);

                                    // Corner 3 did not move, so the new center is the midpoint of
                                    // the new corner 1 and the unchanged corner 3.
                                    _center = new Point((_point1.X + _point3.X) / 2, (_point1.Y + _point3.Y) / 2);
                                    break;
                                }

                            case ContourUtil.HitPositions.Bottom:
                                {
                                    CalcRectanglePoint(_point1Float, _point4Float, point, ref _point4Float);
                                    CalcRectanglePoint(_point2Float, _point3Float, point, ref _point3Float);
                                    _point3 = CommonFun.ToRoundInteger(_point3Float);
                                    _point4 = CommonFun.ToRoundInteger(_point4Float);
                                    _center = new Point((_point1.X + _point3.X) / 2, (_point1.Y + _point3.Y) / 2);
                                    break;
                                }

                            case ContourUtil.HitPositions.Left:
                                {
                                    CalcRectanglePoint(_point2Float, _point1Float, point, ref _point1Float);
                                    CalcRectanglePoint(_point3Float, _point4Float, point, ref _point4Float);

                                    _point1 = CommonFun.ToRoundInteger(_point1Float);
                                    _point4 = CommonFun.ToRoundInteger(_point4Float);

                                    _center = new Point((_point1.X + _point3.X) / 2, (_point1.Y + _point3.Y) / 2);
                                    break;
                                }

                            case ContourUtil.HitPositions.Right:
                                {
                                    CalcRectanglePoint(_point1Float, _point2Float, point, ref _point2Float);
                                    CalcRectanglePoint(_point4Float, _point3Float, point, ref _point3Float);

                                    _point2 = CommonFun.ToRoundInteger(_point2Float);
                                    _point3 = CommonFun.ToRoundInteger(_point3Float);

                                    _center = new Point((_point1.X + _point3.X) / 2, (_point1.Y + _point3.Y) / 2);
                                    break;
                                }

                            case ContourUtil.HitPositions.LeftTop:
                                {
                                    // Corner drag: MatrixConvert anchors a frame at the opposite
                                    // corner, and the inversion turns the pointer into its offset
                                    // along the rectangle's sides. ResizePointResult raises a
                                    // short offset to the minimum and writes back a world point,
                                    // and the matching ReSize method applies it. At angle 0 with
                                    // corner 1 at (0,0) and the contents minimum, dragging corner
                                    // 3 to (300,50) gives an offset of (300,50), which is clamped
                                    // to (300,180).
                                    Matrix matrix = this.MatrixConvert(_point3);
                                    matrix.Invert();
                                    Point pointMatrix = matrix.Transform(point);
                                    ResizePointResult(matrix, pointMatrix, ref point);
                                    ReSizeLeftTop(point);
                                    break;
                                }

                            case ContourUtil.HitPositions.RightTop:
                                {
                                    Matrix matrix = this.MatrixConvert(_point4);
                                    matrix.Invert();
                                    Point pointMatrix = matrix.Transform(point);
                                    ResizePointResult(matrix, pointMatrix, ref point);
                                    ReSizeRightTop(point);
                                    break;
                                }

                            case ContourUtil.HitPositions.LeftBottom:
                                {
                                    Matrix matrix = this.MatrixConvert(_point2);
                                    matrix.Invert();
                                    Point pointMatrix = matrix.Transform(point);
                                    ResizePointResult(matrix, pointMatrix, ref point);
                                    ReSizeLeftBottom(point);
                                    break;
                                }

                            case ContourUtil.HitPositions.RightBottom:
                                {
                                    Matrix matrix = this.MatrixConvert(_point1);
                                    matrix.Invert();
                                    Point pointMatrix = matrix.Transform(point);
                                    ResizePointResult(matrix, pointMatrix, ref point);
                                    ReSizeRightBottom(point);
                                    break;
                                }
                        }

                        // The swing of handle 1's direction is turned into degrees in [0, 360), so
                        // −90 becomes 270. A swing of 180 within 0.01 flips _plusMinus.
                        angleEnd = (Math.Atan2(_centerLinePoint1.Y - _center.Y, _centerLinePoint1.X - _center.X) - angleStart) * 180 / Math.PI;
                        if (angleEnd < 0)
                        {
                            angleEnd += 360;
                        }

                        if (Math.Abs(angleEnd - 180) < 0.01)
                        {
                            _plusMinus = -1 * _plusMinus;
                        }
                    }
                    break;

                case ContourUtil.Operations.ResizeInternal:
                    {
                        // Shift-drag of a corner keeps the aspect ratio. The pointer is projected
                        // onto the diagonal through the dragged and opposite unrounded corners and
                        // then clamped by ResizeInternalPointResult. The two neighbouring corners
                        // are rebuilt as the feet of perpendiculars from the new corner onto the
                        // fixed corner's sides.
                        _isResized = true;
                        double angleStart = 0;
                        double angleEnd = 0;

                        angleStart = Math.Atan2(_centerLinePoint1.Y - _center.Y, _centerLinePoint1.X - _center.X);
                        switch (_hitPosition)
                        {
                            case ContourUtil.HitPositions.LeftTop:
                                {
                                    // The components pass through float, so the projection runs at
                                    // single precision before the values are stored back as
                                    // doubles.
                                    Vector vectorPoint = new Vector((float)point.X, (float)point.Y);
                                    Vector vectorOrgin = new Vector((float)_point1Float.X, (float)_point1Float.Y);
                                    Vector vectorPole = new Vector((float)_point3Float.X, (float)_point3Float.Y);
                                    Vector vectorTarget = ProjectPointOntoVector(vectorPoint, vectorOrgin, vectorPole);
                                    _point1Float = new Point(vectorTarget.X, vectorTarget.Y);

                                    Matrix matrix = this.MatrixConvert(_point3);
                                    matrix.Invert();
                                    // Here the projected corner, not the raw pointer, is converted
                                    // into the anchored frame. It is clamped in place through the
                                    // ref argument.
                                    Point pointMatrix = matrix.Transform(_point1Float);
                                    ResizeInternalPointResult(matrix, pointMatrix, ref _point1Float);

                                    _point1 = CommonFun.ToRoundInteger(_point1Float);

                                    CalcRectanglePoint(_point3Float, _point2Float, _point1Float, ref _point2Float);
                                    CalcRectanglePoint(_point3Float, _point4Float, _point1Float, ref _point4Float);
                                    _point2 = CommonFun.ToRoundInteger(_point2Float);
                                    _point4 = CommonFun.ToRoundInteger(_point4Float);

                                    _center = new Point((_point1.X + _point3.X) / 2, (_point1.Y + _point3.Y) / 2);
                                    break;
                                }

                            case ContourUtil.HitPositions.RightTop:
                                {
                                    Vector vectorPoint = new Vector((float)point.X, (float)point.Y);
                                    Vector vectorOrgin = new Vector((float)_point2Float.X, (float)_point2Float.Y);
                                    Vector vectorPole = new Vector((float)_point4Float.X, (float)_point4Float.Y);
                                    Vector vectorTarget = ProjectPointOntoVector(vectorPoint, vectorOrgin, vectorPole);
                                    _point2Float = new Point(vectorTarget.X, vectorTarget.Y);

                                    Matrix matrix = this.MatrixConvert(_point4);
                                    matrix.Invert();
                                    Point pointMatrix = matrix.Transform(_point2Float);
                                    ResizeInternalPointResult(matrix, pointMatrix, ref _point2Float);

                                    _point2 = CommonFun.ToRoundInteger(_point2Float);

                                    CalcRectanglePoint(_point4Float, _point3Float, _point2Float, ref _point3Float);
                                    CalcRectanglePoint(_point4Float, _point1Float, _point2Float, ref _point1Float);
                                    _point1 = CommonFun.ToRoundInteger(_point1Float);
                                    _point3 = CommonFun.ToRoundInteger(_point3Float);

                                    _center = new Point((_point1.X + _point3.X) / 2, (_point1.Y + _point3.Y) / 2);
                                    break;
                                }

                            case ContourUtil.HitPositions.LeftBottom:
                                {
                                    Vector vectorPoint = new Vector((float)point.X, (float)point.Y);
                                    Vector vectorOrgin = new Vector((float)_point4Float.X, (float)_point4Float.Y);
                                    Vector vectorPole = new Vector((float)_point2Float.X, (float)_point2Float.Y);
                                    Vector vectorTarget = ProjectPointOntoVector(vectorPoint, vectorOrgin, vectorPole);
                                    _point4Float = new Point(vectorTarget.X, vectorTarget.Y);

                                    Matrix matrix = this.MatrixConvert(_point2);
                                    matrix.Invert();
                                    Point pointMatrix = matrix.Transform(_point4Float);
                                    ResizeInternalPointResult(matrix, pointMatrix, ref _point4Float);

                                    _point4 = CommonFun.ToRoundInteger(_point4Float);
                                    CalcRectanglePoint(_point2Float, _point1Float, _point4Float, ref _point1Float);
                                    CalcRectanglePoint(_point2Float, _point3Float, _point4Float, ref _point3Float);
                                    _point1 = CommonFun.ToRoundInteger(_point1Float);
                                    _point3 = CommonFun.ToRoundInteger(_point3Float);
                                    _center = new Point((_point1.X + _point3.X) / 2, (_point1.Y + _point3.Y) / 2);
                                    break;
                                }

                            case ContourUtil.HitPositions.RightBottom:
                                {
                                    Vector vectorPoint = new Vector((float)point.X, (float)point.Y);
                                    Vector vectorOrgin = new Vector((float)_point3Float.X, (float)_point3Float.Y);
                                    Vector vectorPole = new Vector((float)_point1Float.X, (float)_point1Float.Y);
                                    Vector vectorTarget = ProjectPointOntoVector(vectorPoint, vectorOrgin, vectorPole);
                                    _point3Float = new Point(vectorTarget.X, vectorTarget.Y);

                                    Matrix matrix = this.MatrixConvert(_point1);
                                    matrix.Invert();
                                    Point pointMatrix = matrix.Transform(_point3Float);
                                    ResizeInternalPointResult(matrix, pointMatrix, ref _point3Float);
                                    _point3 = CommonFun.ToRoundInteger(_point3Float);
                                    CalcRectanglePoint(_point1Float, _point4Float, _point3Float, ref _point4Float);
                                    CalcRectanglePoint(_point1Float, _point2Float, _point3Float, ref _point2Float);
                                    _point2 = CommonFun.ToRoundInteger(_point2Float);
                                    _point4 = CommonFun.ToRoundInteger(_point4Float);

                                    _center = new Point((_point1.X + _point3.X) / 2, (_point1.Y + _point3.Y) / 2);
                                    break;
                                }
                        }

                        // _width and _height still hold the size from before this step, because
                        // the recompute at the end of the method comes later, so _lastRate takes
                        // that earlier ratio.
                        _lastRate = _width / _height;

                        angleEnd = (Math.Atan2(_centerLinePoint1.Y - _center.Y, _centerLinePoint1.X - _center.X) - angleStart) * 180 / Math.PI;
                        if (angleEnd < 0)
                        {
                            angleEnd += 360;
                        }

                        // Same 180-degree check as in the Resize branch.
                        if (Math.Abs(angleEnd - 180) < 0.01)
                        {
                            _plusMinus = -1 * _plusMinus;
                        }
                    }
                    break;

                case ContourUtil.Operations.AddNew:
                    // AddNew builds an axis-aligned rectangle from _startPoint and the integer
                    // pointer, then swaps coordinates so corner 1 is top-left whichever way the
                    // drag went. Start (100,100) and pointer (40,160) first give
                    // (100,100),(40,100),(40,160),(100,160). The X swap turns these into
                    // (40,100),(100,100),(100,160),(40,160), with center (70,130).
                    point = CommonFun.ToInteger(point);

                    _point1 = _startPoint;
                    _point2 = new Point(point.X, _startPoint.Y);
                    _point3 = point;
                    _point4 = new Point(_startPoint.X, point.Y);

                    double t;
                    if (_point1.X > _point2.X)
                    {
                        // swap this.Point1 and this.Point2
                        t = _point1.X;
                        _point1.X = _point2.X;
                        _point2.X = t;

                        // swap this.Point4 and this.Point3
                        t = _point4.X;
                        _point4.X = _point3.X;
                        _point3.X = t;
                    }

                    if (_point1.Y > _point4.Y)
                    {
                        // swap this.Point1 and this.Point4
                        t = _point1.Y;
                        _point1.Y = _point4.Y;
                        _point4.Y = t;

                        // swap this.Point2 and this.Point3
                        t = _point2.Y;
                        _point2.Y = _point3.Y;
                        _point3.Y = t;
                    }

                    _center = new Point((_point1.X + _point3.X) / 2, (_point1.Y + _point3.Y) / 2);
                    // The handles sit markerSize × 2 outside each edge midpoint. Because the
                    // rectangle is unrotated here, plain offsets along X or Y are enough.
                    _centerLinePoint1 = new Point((_point1.X + _point2.X) / 2, ((_point1.Y + _point2.Y) / 2 - (markerSize * 2)));
                    _centerLinePoint2 = new Point((_point2.X + _point3.X) / 2 + (markerSize * 2), (_point2.Y + _point3.Y) / 2);
                    _centerLinePoint3 = new Point((_point3.X + _point4.X) / 2, (_point3.Y + _point4.Y) / 2 + (markerSize * 2));
                    _centerLinePoint4 = new Point((_point4.X + _point1.X) / 2 - (markerSize * 2), (_point4.Y + _point1.Y) / 2);

                    // The unrounded corners start equal to the integer ones, so later Resize and
                    // Rotate steps begin from exactly this rectangle.
                    _point1Float = _point1;
                    _point2Float = _point2;
                    _point3Float = _point3;
                    _point4Float = _point4;

                    break;
            }

            // Whatever _operation is, the method ends by measuring width as |corner 1 − corner 2|
            // and height as |corner 2 − corner 3| on the rounded corners, then rounding them.
            // Corners (0,0) and (3,4) give a width of 5.
            Vector newVec = Point.Subtract(_point1, _point2);
            _width = CommonFun.ToRoundInteger(newVec.Length);
            Vector newVecHeight = Point.Subtract(_point2, _point3);
            _height = CommonFun.ToRoundInteger(newVecHeight.Length);
        }

        public static Vector Normalize(Vector vector)
        {
            // Returns the unit vector, computed through float, so (3,4) becomes (0.6,0.8). A
            // zero-length vector returns (0,0) instead of dividing by zero.
            double length = Math.Sqrt(vector.X * vector.X + vector.Y * vector.Y);
            if (length > 0)
            {
                return new Vector((float)(vector.X / length), (float)(vector.Y / length));
            }
            else
            {
                return new Vector(0, 0);
            }
        }

        public static Vector ProjectPointOntoVector(Vector point, Vector vectorStart, Vector vectorEnd)
        {
            // Projects point orthogonally onto the line through vectorStart and vectorEnd and
            // returns the resulting position. Projecting (3,1) onto the line from (0,0) to (4,2)
            // gives (2.8,1.4). If start and end coincide, the direction is (0,0) and the result is
            // vectorStart.
            Vector lineDirection = vectorEnd - vectorStart;
            Vector pointRelativeToStart = point - vectorStart;
            Vector normalizedLine = Normalize(lineDirection);
            double dotProduct = pointRelativeToStart.X * normalizedLine.X + pointRelativeToStart.Y * normalizedLine.Y;
            return new Vector(normalizedLine.X * dotProduct + vectorStart.X, normalizedLine.Y * dotProduct + vectorStart.Y);
        }

        public override void Rotate(Point location)
        {
            // Same pointer mapping as in GetHitPosition and Resize.
            if (NewPoint != null)
            {
                location = ContourUtil.GetNewPoint(RotateAngle, NewPoint.Value, location);
                location = location - (NewPoint.Value - OldPoint.Value);
            }

            double angleStart = 0;
            double angleEnd = 0;
            double orginAngle = 0;
            // The turn is the pointer's angle about the center minus the grabbed corner's angle,
            // both in radians. The grabbed corner therefore swings onto the ray toward the pointer
            // while the shape spins about its center. If _hitPosition is not a corner, orginAngle
            // stays 0 and the shape turns by the pointer's own angle.
            angleStart = Math.Atan2(location.Y - _center.Y, location.X - _center.X);
            switch (_hitPosition)
            {
                case ContourUtil.HitPositions.LeftTop:
                    orginAngle = Math.Atan2(_point1Float.Y - _center.Y, _point1Float.X - _center.X);
                    break;

                case ContourUtil.HitPositions.RightTop:
                    orginAngle = Math.Atan2(_point2Float.Y - _center.Y, _point2Float.X - _center.X);
                    break;

                case ContourUtil.HitPositions.RightBottom:
                    orginAngle = Math.Atan2(_point3Float.Y - _center.Y, _point3Float.X - _center.X);
                    break;

                case ContourUtil.HitPositions.LeftBottom:
                    orginAngle = Math.Atan2(_point4Float.Y - _center.Y, _point4Float.X - _center.X);
                    break;
            }

            double angle = angleStart - orginAngle;

            // The corners turn from their unrounded values and are rounded afterwards. The handles
            // turn as well, because _angle is read off handle 2 below.
            _point1Float = GetNewPoint(_point1Float, angle);
            _point2Float = GetNewPoint(_point2Float, angle);
            _point3Float = GetNewPoint(_point3Float, angle);
            _point4Float = GetNewPoint(_point4Float, angle);

            _point1 = CommonFun.ToRoundInteger(_point1Float);
            _point2 = CommonFun.ToRoundInteger(_point2Float);
            _point3 = CommonFun.ToRoundInteger(_point3Float);
            _point4 = CommonFun.ToRoundInteger(_point4Float);

            _centerLinePoint1 = GetNewPoint(_centerLinePoint1, angle);
            _centerLinePoint2 = GetNewPoint(_centerLinePoint2, angle);
            _centerLinePoint3 = GetNewPoint(_centerLinePoint3, angle);
            _centerLinePoint4 = GetNewPoint(_centerLinePoint4, angle);

            // _angle is read from ContourUtil.Angle between the direction to handle 2 and the +X
            // direction. When handle 2 lies below the center (screen Y grows downward), the result
            // is taken as 360 minus that value: 30 becomes 330, which RotateAngle then folds to
            // −30.
            if (_centerLinePoint2.Y > _center.Y)
            {
                _angle = 360 - ContourUtil.Angle(_center, _centerLinePoint2, new Point(_center.X + _width / 2, _center.Y));
            }
            else
            {
                _angle = ContourUtil.Angle(_center, _centerLinePoint2, new Point(_center.X + _width / 2, _center.Y));
            }

            this.RotateAngle = _angle;

            if (this.RotateAngle > 180)
            {
                this.RotateAngle -= 360;
            }
            else if (this.RotateAngle < -180)
            {
                this.RotateAngle += 360;
            }
        }

        /// <summary>
        /// Scale.
        /// </summary>
        /// <param name="scale">Scale</param>
        public override void Scale(double scale)
        {
            // Scales the center, the size and the base OldPoint/NewPoint by the same factor, then
            // rebuilds the corners with Reset; the angle is unchanged. A factor of 0.5 turns
            // center (200,100) with size 80×40 into (100,50) with size 40×20.
            _center = new Point(_center.X * scale, _center.Y * scale);
            _width = _width * scale;
            _height = _height * scale;
            if (OldPoint != null)
            {
                OldPoint = new Point(OldPoint.Value.X * scale, OldPoint.Value.Y * scale);
            }
            if (NewPoint != null)
            {
                NewPoint = new Point(NewPoint.Value.X * scale, NewPoint.Value.Y * scale);
            }
            Reset();
        }

        /// <summary>
        /// Set operation type.
        /// </summary>
        /// <param name="hitPosition">ui/RotatedRectangle.Operations</param>
        public override void SetOperation(ContourUtil.HitPositions hitPosition)
        {
            // Only corner hits choose an operation. Holding either Shift key when this runs
            // selects ResizeInternal, which keeps the aspect ratio; otherwise Resize is selected.
            // Any other hit position leaves _operation as it was.
            switch (hitPosition)
            {
                case ContourUtil.HitPositions.LeftTop:
                case ContourUtil.HitPositions.RightTop:
                case ContourUtil.HitPositions.LeftBottom:
                case ContourUtil.HitPositions.RightBottom:
                    if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                    {
                        _operation = ContourUtil.Operations.ResizeInternal;
                    }
                    else
                    {
                        _operation = ContourUtil.Operations.Resize;
                    }
                    break;
            }
        }

        /// <summary>
        /// Set operation type.
        /// </summary>
        /// <param name="operation">ui/RotatedRectangle.Operations</param>
        public override void SetOperation(ContourUtil.Operations operation)
        {
            _operation = operation;
        }

        public override void SetSeparateValue(double lenSeparate, ContourUtil.DoSeparateType doSeparateType, ContourUtil.SeparateType separateType)
        {
            // Stores the three separation settings through their properties; the geometry does not
            // change.
            LenSeparate = lenSeparate;
            DoSeparateType = doSeparateType;
            SeparateType = separateType;
        }

        /// <summary>
        /// Indicates whether shape's size is valid or not.
        /// </summary>
        /// <returns></returns>
        public bool ValidateSize()
        {
            // Compares corners 1 and 3 along each screen axis rather than measuring the side
            // lengths. Corners (0,0) and (4,50) fail because the X span of 4 is below 5.
            if (Math.Abs(_point1.X - _point3.X) < 5 || Math.Abs(_point1.Y - _point3.Y) < 5)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public override bool ValidateInput()
        {
            // Invalid only when corners 1 and 3 both sit exactly at the origin.
            if (_point1.X == 0 && _point1.Y == 0 && _point3.X == 0 && _point3.Y == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Clone the object
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // The geometry is rebuilt through the center/size/angle constructor, so the corners
            // come from Reset instead of being copied. Id, ObjectId, StepId, State,
            // AppearanceSettingName and imagePath are not copied, and Id is the new instance's own
            // hash code; ToShape does copy those.
            var rectangle = new VisualRotatedRectangleContour(Center, Width, Height, Angle)
            {
                DefaultColor = DefaultColor,
                RoiColor = RoiColor,
                Thickness = Thickness,
                SubjectionFunction = SubjectionFunction,
                DoSeparateType = DoSeparateType,
                LenSeparate = LenSeparate,
                SeparateType = SeparateType,
                OldPoint = OldPoint,
                NewPoint = NewPoint,
                RotateAngle = RotateAngle,
                CType = CType,
                GraphicType = GraphicType,
                ScaleTransformType = ScaleTransformType
            };
            return rectangle;
        }

        public override VisualShape ToShape()
        {
            // The copy constructor copies geometry and rebuilds the corners. The initializer runs
            // after it, so its RotateAngle assignment replaces the constructor's normalized value
            // with this shape's RotateAngle exactly as it is.
            VisualRotatedRectangleContour shape = new VisualRotatedRectangleContour(this)
            {
                DefaultColor = DefaultColor,
                RoiColor = RoiColor,
                Thickness = Thickness,
                SubjectionFunction = SubjectionFunction,
                DoSeparateType = DoSeparateType,
                LenSeparate = LenSeparate,
                SeparateType = SeparateType,
                OldPoint = OldPoint,
                NewPoint = NewPoint,
                RotateAngle = RotateAngle,
                Angle = Angle,
                ObjectId = ObjectId,
                Id = Id,
                StepId = StepId,
                CType = CType,
                GraphicType = GraphicType,
                State = State,
                IsNeedPenDash = IsNeedPenDash,
                AppearanceSettingName = AppearanceSettingName,
                ScaleTransformType = ScaleTransformType,
                imagePath = imagePath,
            };
            return shape;
        }

        public override void UpdateShape()
        {
            // Writes this shape's state into the instance held in the base _shape field. The cast
            // throws if that instance is of another type.
            VisualRotatedRectangleContour shape = (VisualRotatedRectangleContour)_shape;
            shape.Center = Center;

            // ROI contours get integer width and height, as in the copy constructor. Only
            // properties are assigned here: the target's Reset is not called and imagePath is not
            // copied, so the target's corner fields keep their old values until something rebuilds
            // them.
            if (CType == ContourUtil.ContoursType.Roi)
            {
                shape.Width = CommonFun.ToRoundInteger(Width);
                shape.Height = CommonFun.ToRoundInteger(Height);
            }
            else
            {
                shape.Width = Width;
                shape.Height = Height;
            }

            shape.Angle = Angle;
            shape.DefaultColor = DefaultColor;
            shape.RoiColor = RoiColor;
            shape.Thickness = Thickness;
            shape.SubjectionFunction = SubjectionFunction;
            shape.DoSeparateType = DoSeparateType;
            shape.LenSeparate = LenSeparate;
            shape.SeparateType = SeparateType;
            shape.OldPoint = OldPoint;
            shape.NewPoint = NewPoint;
            shape.RotateAngle = RotateAngle;
            shape.ObjectId = ObjectId;
            shape.Id = Id;
            shape.StepId = StepId;
            shape.CType = CType;
            shape.GraphicType = GraphicType;
            shape.State = State;
            shape.IsNeedPenDash = IsNeedPenDash;
            shape.AppearanceSettingName = AppearanceSettingName;
            shape.ScaleTransformType = ScaleTransformType;
        }

        public override sealed void Reset()
        {
            // Builds the unrotated rectangle around _center (center (100,100) and 40×20 give
            // (80,90),(120,90),(120,110),(80,110)) and handle points markerSize × 2 beyond each
            // edge midpoint. Every point is then mapped through ContourUtil.GetNewPoint with
            // −_angle about the center. The unrounded results go to the Float fields and their
            // rounded copies to _point1…_point4.
            double markerSize = ContourUtil.Thickness / ContourUtil.THICKNESS * 6;
            _point1 = new Point(_center.X - _width / 2, _center.Y - _height / 2);
            _point2 = new Point(_center.X + _width / 2, _center.Y - _height / 2);
            _point3 = new Point(_center.X + _width / 2, _center.Y + _height / 2);
            _point4 = new Point(_center.X - _width / 2, _center.Y + _height / 2);
            _centerLinePoint1 = new Point(_center.X, (_center.Y - _height / 2) - (markerSize * 2));
            _centerLinePoint2 = new Point(_center.X + (_width / 2) + (markerSize * 2), _center.Y);
            _centerLinePoint3 = new Point(_center.X, _center.Y + (_height / 2) + (markerSize * 2));
            _centerLinePoint4 = new Point((_center.X - (_width / 2)) - (markerSize * 2), _center.Y);

            _point1Float = ContourUtil.GetNewPoint(-_angle, _center, _point1);
            _point2Float = ContourUtil.GetNewPoint(-_angle, _center, _point2);
            _point3Float = ContourUtil.GetNewPoint(-_angle, _center, _point3);
            _point4Float = ContourUtil.GetNewPoint(-_angle, _center, _point4);

            _point1 = CommonFun.ToRoundInteger(_point1Float);
            _point2 = CommonFun.ToRoundInteger(_point2Float);
            _point3 = CommonFun.ToRoundInteger(_point3Float);
            _point4 = CommonFun.ToRoundInteger(_point4Float);

            _centerLinePoint1 = ContourUtil.GetNewPoint(-_angle, _center, _centerLinePoint1);
            _centerLinePoint2 = ContourUtil.GetNewPoint(-_angle, _center, _centerLinePoint2);
            _centerLinePoint3 = ContourUtil.GetNewPoint(-_angle, _center, _centerLinePoint3);
            _centerLinePoint4 = ContourUtil.GetNewPoint(-_angle, _center, _centerLinePoint4);
        }

        private void CalcRectanglePoint(Point point1, Point point2, Point point3, ref Point point4)
        {
            // Writes into point4 the foot of the perpendicular from point3 onto the line through
            // point1 and point2, which keeps a right angle at that corner. point1 and point2 first
            // pass through Utilities.GetNumberDouble with 6. The horizontal and vertical tests use
            // those values, so no slope is divided by zero.
            point1.X = Utilities.GetNumberDouble(point1.X, 6);
            point1.Y = Utilities.GetNumberDouble(point1.Y, 6);

            point2.X = Utilities.GetNumberDouble(point2.X, 6);
            point2.Y = Utilities.GetNumberDouble(point2.Y, 6);

            if (point2.Y == point1.Y)
            {
                point4.X = point3.X;
                point4.Y = point1.Y;
            }
            else if (point2.X == point1.X)
            {
                point4.X = point1.X;
                point4.Y = point3.Y;
            }
            else
            {
                double x = (point2.Y - point1.Y) / (point2.X - point1.X);
                double y = -1 / x;
                point4.X = (point3.Y - point1.Y + point1.X * x - point3.X * y) / (x - y);
                point4.Y = point3.Y + (point4.X - point3.X) * y;
            }
        }

        private Cursor GetCursors(Point point1, Point point2, bool isPoint = true)
        {
            double x = 0;

            // The cursor is chosen from the negated slope of point1→point2, negated because screen
            // Y grows downward. Vertical and horizontal lines are answered first, which also
            // avoids a division by zero.
            if (isPoint)
            {
                if (point1.X == point2.X)
                {
                    return Cursors.SizeNS;
                }
                if (point1.Y == point2.Y)
                {
                    return Cursors.SizeWE;
                }

                x = (point2.Y - point1.Y) / (point2.X - point1.X) * -1;
                double angle = 180 * Math.Atan(x) / Math.PI;

                // Bands: |x| ≤ 0.25 gives SizeWE, 0.25 < x ≤ 3 gives SizeNESW, −3 ≤ x < −0.25
                // gives SizeNWSE, and |x| > 3 gives SizeNS. From center (0,0) to corner (−20,−10)
                // the slope is 0.5, so x is −0.5 and the cursor is SizeNWSE.
                if (x <= 0.25 && x >= -0.25)
                {
                    return Cursors.SizeWE;
                }
                else if (x <= 3 && x > 0.25)
                {
                    return Cursors.SizeNESW;
                }
                else if (x > 3)
                {
                    return Cursors.SizeNS;
                }
                else if (x >= -3 && x < -0.25)
                {
                    return Cursors.SizeNWSE;
                }
                else if (x < -3)
                {
                    return Cursors.SizeNS;
                }
            }
            else
            {
                // With isPoint false the bands are wider (0.6 and 1.7) and every result is turned
                // a quarter, WE with NS and NESW with NWSE. Every call in this class uses the
                // default of true.
                if (point1.X == point2.X)
                {
                    return Cursors.SizeWE;
                }
                if (point1.Y == point2.Y)
                {
                    return Cursors.SizeNS;
                }

                x = (point2.Y - point1.Y) / (point2.X - point1.X) * -1;

                if (x <= 0.6 && x >= -0.6)
                {
                    return Cursors.SizeNS;
                }
                else if (x <= 1.7 && x > 0.6)
                {
                    return Cursors.SizeNWSE;
                }
                else if (x > 1.7)
                {
                    return Cursors.SizeWE;
                }
                else if (x >= -1.7 && x < -0.6)
                {
                    return Cursors.SizeNESW;
                }
                else if (x < -1.7)
                {
                    return Cursors.SizeWE;
                }
            }
            return Cursors.Arrow;
        }

        private Point GetNewPoint(Point point, double angle)
        {
            // Rotates the point about _center by angle in radians. Because Y grows downward, a
            // positive angle turns clockwise on screen: center (0,0), point (10,0) and angle π/2
            // give (0,10).
            double x = (point.X - _center.X) * Math.Cos(angle) - (point.Y - _center.Y) * Math.Sin(angle);
            double y = (point.X - _center.X) * Math.Sin(angle) + (point.Y - _center.Y) * Math.Cos(angle);

            return new Point(_center.X + x, _center.Y + y);
        }

        private Point GetCenterLinePoint(Point point1, Point point2, Point point3, double dHeigth)
        {
            Point point4 = new Point();
            // Returns the point that lies dHeigth beyond the midpoint of point1–point2, on the ray
            // from point3 through that midpoint. Axis-parallel edges use direct offsets: edge
            // (−10,−10)–(10,−10) with point3 (0,0) gives (0, −10 − dHeigth).
            Point linePoint = new Point((point1.X + point2.X) / 2, (point1.Y + point2.Y) / 2);

            if (point1.X == point2.X)
            {
                if (linePoint.X < point3.X)
                {
                    return new Point(linePoint.X - dHeigth, linePoint.Y);
                }
                else
                {
                    return new Point(linePoint.X + dHeigth, linePoint.Y);
                }
            }

            if (point1.Y == point2.Y)
            {
                if (linePoint.Y < point3.Y)
                {
                    return new Point(linePoint.X, linePoint.Y - dHeigth);
                }
                else
                {
                    return new Point(linePoint.X, linePoint.Y + dHeigth);
                }
            }

            Vector vote = Point.Subtract(linePoint, point3);
            double length = vote.Length;

            // For a slanted edge, a point is placed straight above point3 at the required distance
            // and turned by the angle between straight up and the midpoint's direction.
            // GetNewPoint pivots on _center, and every call in this class passes _center as
            // point3, so the pivot matches.
            point4 = new Point(point3.X, point3.Y - (length + dHeigth));

            double angleOrigin = Math.Atan2(linePoint.Y - point3.Y, linePoint.X - point3.X);
            double angleTarget = Math.Atan2(point4.Y - point3.Y, point4.X - point3.X);
            double changeAngle = angleOrigin - angleTarget;

            return GetNewPoint(point4, changeAngle);
        }

        private void ResetPotions()
        {
            // Maps the corners through ContourUtil.GetNewPoint with _angle and the extra argument
            // 1. The corners are reordered only if the mapped corner 1 is not above and to the
            // left of the mapped corners 3, 2 and 4, as the tests require.
            Point pointOrgLT = ContourUtil.GetNewPoint(_angle, _center, this._point1, 1);
            Point pointOrgRT = ContourUtil.GetNewPoint(_angle, _center, this._point2, 1);
            Point pointOrgRB = ContourUtil.GetNewPoint(_angle, _center, this._point3, 1);
            Point pointOrgLB = ContourUtil.GetNewPoint(_angle, _center, this._point4, 1);

            if (pointOrgLT.X > pointOrgRB.X || pointOrgLT.Y > pointOrgRB.Y || pointOrgLT.X > pointOrgRT.X || pointOrgLT.Y > pointOrgLB.Y)
            {
                Point[] points = new Point[4] { this._point1, this._point2, this._point3, this._point4 };
                Point[] ptOrgs = new Point[4] { pointOrgLT, pointOrgRT, pointOrgRB, pointOrgLB };

                // A bubble sort by X + Y of the mapped positions, carrying the real corners along.
                // Afterwards the first entry has the smallest sum and the last entry the largest.
                for (int pass = 0; pass < 3; pass++)
                {
                    for (int j = 0; j < 3 - pass; j++)
                    {
                        if (ptOrgs[j].X + ptOrgs[j].Y > ptOrgs[j + 1].X + ptOrgs[j + 1].Y)
                        {
                            Point point = points[j + 1];
                            points[j + 1] = points[j];
                            points[j] = point;

                            point = ptOrgs[j + 1];
                            ptOrgs[j + 1] = ptOrgs[j];
                            ptOrgs[j] = point;
                        }
                    }
                }

                // The middle two entries are the remaining corners. If entry 1 lies left of and
                // below entry 2, it is the bottom-left one and the two are swapped. Mapped
                // (0,0),(10,0),(10,5),(0,5) sort by sums 0,5,10,15 into TL, BL, TR, BR, and the
                // swap gives TL, TR, BL, BR.
                if (ptOrgs[1].X <= ptOrgs[2].X && ptOrgs[1].Y >= ptOrgs[2].Y)
                {
                    Point point = points[1];
                    points[1] = points[2];
                    points[2] = point;
                }

                // Entries 0, 1, 3 and 2 become corners 1 to 4 (top-left, top-right, bottom-right,
                // bottom-left). The integer corners take the same values without rounding.
                this._point1Float = points[0];
                this._point2Float = points[1];
                this._point3Float = points[3];
                this._point4Float = points[2];

                this._point1 = this._point1Float;
                this._point2 = this._point2Float;
                this._point3 = this._point3Float;
                this._point4 = this._point4Float;
            }
        }

        public void CalcMinWidthHeight()
        {
            // Sets _minWidth and _minHeight from the layout this shape represents. The as-cast
            // yields null for a missing or different object, and then nothing changes. A numbered
            // shape with a matching PjLayout takes the resolution of its first listed output
            // device when that device is found, keeping the previous values when it is not. An
            // empty device list or empty first entry gives 480×270. An empty StepId or no matching
            // layout gives 240×180.
            ContentsOutlineObject contentsObj = IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId) as ContentsOutlineObject;
            if (contentsObj != null)
            {
                PjLayout pjLayout = contentsObj.PjLayoutInfo.PjLayoutList.FirstOrDefault(x => x.ObjId.Equals(Id));
                if (pjLayout != null && !string.IsNullOrEmpty(StepId))
                {
                    if (pjLayout.DevicseID.Count > 0 && !string.IsNullOrEmpty(pjLayout.DevicseID[0]))
                    {
                        string strDeviceId = pjLayout.DevicseID[0];
                        FmpOutput device = IIAController.Controller.MasterDataManager.Default.FmpOutputList.FirstOrDefault(x => x.ObjId.Equals(strDeviceId));
                        if (device != null)
                        {
                            _minWidth = device.FmpInfo.ResolutionInfo.Width;
                            _minHeight = device.FmpInfo.ResolutionInfo.Height;
                        }
                    }
                    else
                    {
                        _minWidth = 480;
                        _minHeight = 270;
                    }
                }
                else
                {
                    _minWidth = 240;
                    _minHeight = 180;
                }
            }
        }

        public void ReSizeLeftTop(Point point)
        {
            _point1Float = point;
            _point1 = CommonFun.ToRoundInteger(point);
            CalcRectanglePoint(_point3Float, _point2Float, point, ref _point2Float);
            CalcRectanglePoint(_point3Float, _point4Float, point, ref _point4Float);

            _point2 = CommonFun.ToRoundInteger(_point2Float);
            _point4 = CommonFun.ToRoundInteger(_point4Float);
            _center = new Point((_point1.X + _point3.X) / 2, (_point1.Y + _point3.Y) / 2);
        }

        public void ReSizeRightTop(Point point)
        {
            _point2Float = point;
            _point2 = CommonFun.ToRoundInteger(point);
            CalcRectanglePoint(_point4Float, _point3Float, point, ref _point3Float);
            CalcRectanglePoint(_point4Float, _point1Float, point, ref _point1Float);
            _point1 = CommonFun.ToRoundInteger(_point1Float);
            _point3 = CommonFun.ToRoundInteger(_point3Float);
            _center = new Point((_point1.X + _point3.X) / 2, (_point1.Y + _point3.Y) / 2);
        }

        public void ReSizeRightBottom(Point point)
        {
            this._point3Float = point;
            this._point3 = CommonFun.ToRoundInteger(point);
            this.CalcRectanglePoint(this._point1Float, this._point4Float, point, ref this._point4Float);
            this.CalcRectanglePoint(this._point1Float, this._point2Float, point, ref this._point2Float);
            this._point2 = CommonFun.ToRoundInteger(this._point2Float);
            this._point4 = CommonFun.ToRoundInteger(this._point4Float);
            this._center = new Point((this._point1.X + this._point3.X) / 2, (this._point1.Y + this._point3.Y) / 2);
        }

        public void ReSizeLeftBottom(Point point)
        {
            _point4Float = point;
            _point4 = CommonFun.ToRoundInteger(point);
            CalcRectanglePoint(_point2Float, _point1Float, point, ref _point1Float);
            CalcRectanglePoint(_point2Float, _point3Float, point, ref _point3Float);
            _point1 = CommonFun.ToRoundInteger(_point1Float);
            _point3 = CommonFun.ToRoundInteger(_point3Float);
            _center = new Point((_point1.X + _point3.X) / 2, (_point1.Y + _point3.Y) / 2);
        }

        public void RestrictMinWidthHeight(Point point)
        {
            // Checked the bounding box width and height.
            Vector vectorWidth = Point.Subtract(_point1, _point2);
            // Sides are measured on the rounded corners, width as 1–2 and height as 2–3. For the
            // dragged corner, two ContourUtil.Angle values are taken around the opposite corner,
            // and a negative value is handled like a side that is below its minimum.
            Vector vectorHeight = Point.Subtract(_point2, _point3);

            double angle1 = 0;
            double angle2 = 0;

            double pointWidth = 0;
            double pointHeight = 0;

            switch (_hitPosition)
            {
                case ContourUtil.HitPositions.LeftTop:
                    angle1 = ContourUtil.Angle(_point3, _point1, _point4);
                    angle2 = ContourUtil.Angle(_point3, _point4, _point2);
                    break;
                case ContourUtil.HitPositions.RightTop:
                    angle1 = ContourUtil.Angle(_point4, _point2, _point3);
                    angle2 = ContourUtil.Angle(_point4, _point2, _point1);
                    break;
                case ContourUtil.HitPositions.LeftBottom:
                    angle1 = ContourUtil.Angle(_point2, _point4, _point1);
                    angle2 = ContourUtil.Angle(_point2, _point4, _point3);
                    break;
                case ContourUtil.HitPositions.RightBottom:
                    angle1 = ContourUtil.Angle(_point1, _point3, _point4);
                    angle2 = ContourUtil.Angle(_point1, _point3, _point2);
                    break;
            }

            // When a check fails, ContourUtil.CalculatePoints… builds a rectangle of size
            // _minWidthFix × _minHeightFix at RotateAngle from the unrounded opposite corner. The
            // entry for the dragged corner (index 1, 2, 4 or 3) becomes the reference. Only the
            // failing screen coordinate of point is replaced: X for width, Y for height, both for
            // a negative angle. The corner resize is then applied again.
            if (vectorWidth.Length < _minWidthFix || vectorHeight.Length < _minHeightFix || angle1 < 0 || angle2 < 0)
            {
                switch (_hitPosition)
                {
                    case ContourUtil.HitPositions.LeftTop:
                        {
                            Point[] ptOrgs = ContourUtil.CalculatePointsByPoint3(_point3Float.X, _point3Float.Y, _minWidthFix, _minHeightFix, RotateAngle);
                            pointWidth = ptOrgs[1].X;
                            pointHeight = ptOrgs[1].Y;
                            break;
                        }
                    case ContourUtil.HitPositions.RightTop:
                        {
                            Point[] ptOrgs = ContourUtil.CalculatePointsByPoint4(_point4Float.X, _point4Float.Y, _minWidthFix, _minHeightFix, RotateAngle);
                            pointWidth = ptOrgs[2].X;
                            pointHeight = ptOrgs[2].Y;
                            break;
                        }

                    case ContourUtil.HitPositions.LeftBottom:
                        {
                            Point[] ptOrgs = ContourUtil.CalculatePointsByPoint2(_point2Float.X, _point2Float.Y, _minWidthFix, _minHeightFix, RotateAngle);
                            pointWidth = ptOrgs[4].X;
                            pointHeight = ptOrgs[4].Y;
                            break;
                        }

                    case ContourUtil.HitPositions.RightBottom:
                        {
                            Point[] ptOrgs = ContourUtil.CalculatePoints(_point1Float.X, _point1Float.Y, _minWidthFix, _minHeightFix, RotateAngle);
                            pointWidth = ptOrgs[3].X;
                            pointHeight = ptOrgs[3].Y;
                            break;
                        }
                }

                if (vectorWidth.Length < _minWidthFix || angle1 < 0 || angle2 < 0)
                {
                    point.X = pointWidth;
                }

                if (vectorHeight.Length < _minHeightFix || angle1 < 0 || angle2 < 0)
                {
                    point.Y = pointHeight;
                }

                switch (_hitPosition)
                {
                    case ContourUtil.HitPositions.LeftTop:
                        this.ReSizeLeftTop(point);
                        break;
                    case ContourUtil.HitPositions.RightTop:
                        this.ReSizeRightTop(point);
                        break;

                    case ContourUtil.HitPositions.LeftBottom:
                        this.ReSizeLeftBottom(point);
                        break;

                    case ContourUtil.HitPositions.RightBottom:
                        this.ReSizeRightBottom(point);
                        break;
                }
            }
        }

        public Matrix MatrixConvert(Point point)
        {
            // Builds the dragged corner's frame anchored at point, the opposite corner. It starts
            // with a reflection chosen by _hitPosition (both axes for LeftTop, Y for RightTop, X
            // for LeftBottom, none for RightBottom or any other value), then rotates by _angle
            // degrees and translates to point. At angle 0 the reflection puts the dragged corner's
            // offset at (+width, +height).
            Matrix matrix = new Matrix();
            switch (_hitPosition)
            {
                case ContourUtil.HitPositions.LeftTop:
                    matrix.M11 = -1;
                    matrix.M22 = -1;
                    break;

                case ContourUtil.HitPositions.RightTop:
                    matrix.M22 = -1;
                    break;

                case ContourUtil.HitPositions.LeftBottom:
                    matrix.M11 = -1;
                    break;

                case ContourUtil.HitPositions.RightBottom:
                    break;
            }
            matrix.Rotate(_angle);
            matrix.Translate(point.X, point.Y);
            return matrix;
        }

        public void ResizePointResult(Matrix matrix, Point pointMatrix, ref Point point)
        {
            // Picks the minimum pair for this drag, then clamps the pointer's offset from the
            // anchored corner. matrix arrives inverted and is a value-type copy, so Invert here
            // restores the forward frame only locally, and the clamped offset is mapped back into
            // world coordinates through point. If neither offset is short, point is left as given.
            if (lastContentsOrPjLayout == 0)
            {
                _minWidthFix = _minContentsWidthFix;
                _minHeightFix = _minContentsHeightFix;
            }
            else
            {
                _minWidthFix = _minPjLayoutWidthFix;
                _minHeightFix = _minPjLayoutHeightFix;
            }

            // If both offsets are short, both become the minimum, so (100,50) with the contents
            // limits becomes (240,180). If only one is short, only that one is raised, and at most
            // one Invert runs because the both-short case was handled above.
            if (pointMatrix.X < _minWidthFix && pointMatrix.Y < _minHeightFix)
            {
                matrix.Invert();
                pointMatrix.X = _minWidthFix;
                pointMatrix.Y = _minHeightFix;
                point = matrix.Transform(pointMatrix);
            }
            else
            {
                if (pointMatrix.X < _minWidthFix)
                {
                    pointMatrix.X = _minWidthFix;
                    matrix.Invert();
                    point = matrix.Transform(pointMatrix);
                }

                if (pointMatrix.Y < _minHeightFix)
                {
                    pointMatrix.Y = _minHeightFix;
                    matrix.Invert();
                    point = matrix.Transform(pointMatrix);
                }
            }
        }

        public void ResizeInternalPointResult(Matrix matrix, Point pointMatrix, ref Point point)
        {
            // If either offset is below its minimum, the corner is replaced by the matching corner
            // of a rectangle that keeps _lastRate (computed from _width/_height if still 0) and
            // meets the minimum on its shorter side. Wider shapes fix the height: a ratio of 2
            // with the contents limits gives 360×180. Other shapes fix the width: a ratio of 0.5
            // gives 240×480.
            if (lastContentsOrPjLayout == 0)
            {
                _minWidthFix = _minContentsWidthFix;
                _minHeightFix = _minContentsHeightFix;
            }
            else
            {
                _minWidthFix = _minPjLayoutWidthFix;
                _minHeightFix = _minPjLayoutHeightFix;
            }

            if (pointMatrix.X < _minWidthFix || pointMatrix.Y < _minHeightFix)
            {
                Point pointOrg = new Point();

                if (_lastRate == 0)
                {
                    _lastRate = _width / _height;
                }

                if (_lastRate > 1)
                {
                    double ptH = _minHeightFix;
                    double ptW = _lastRate * ptH;
                    switch (_hitPosition)
                    {
                        case ContourUtil.HitPositions.LeftTop:
                            // The rectangle comes from ContourUtil.CalculatePoints…, anchored at
                            // the rounded opposite corner and using Angle, with the same
                            // per-corner array index as RestrictMinWidthHeight.
                            pointOrg = ContourUtil.CalculatePointsByPoint3(_point3.X, _point3.Y, ptW, ptH, Angle)[1];
                            break;

                        case ContourUtil.HitPositions.RightTop:
                            pointOrg = ContourUtil.CalculatePointsByPoint4(_point4.X, _point4.Y, ptW, ptH, Angle)[2];
                            break;

                        case ContourUtil.HitPositions.LeftBottom:
                            pointOrg = ContourUtil.CalculatePointsByPoint2(_point2.X, _point2.Y, ptW, ptH, Angle)[4];
                            break;

                        case ContourUtil.HitPositions.RightBottom:
                            pointOrg = ContourUtil.CalculatePoints(_point1.X, _point1.Y, ptW, ptH, Angle)[3];
                            break;
                    }
                }
                else
                {
                    double ptW = _minWidthFix;
                    double ptH = ptW / _lastRate;
                    switch (_hitPosition)
                    {
                        case ContourUtil.HitPositions.LeftTop:
                            pointOrg = ContourUtil.CalculatePointsByPoint3(_point3.X, _point3.Y, ptW, ptH, Angle)[1];
                            break;

                        case ContourUtil.HitPositions.RightTop:
                            pointOrg = ContourUtil.CalculatePointsByPoint4(_point4.X, _point4.Y, ptW, ptH, Angle)[2];
                            break;

                        case ContourUtil.HitPositions.LeftBottom:
                            pointOrg = ContourUtil.CalculatePointsByPoint2(_point2.X, _point2.Y, ptW, ptH, Angle)[4];
                            break;

                        case ContourUtil.HitPositions.RightBottom:
                            pointOrg = ContourUtil.CalculatePoints(_point1.X, _point1.Y, ptW, ptH, Angle)[3];
                            break;
                    }
                }

                // The chosen corner is written to the caller's point and is also kept in
                // _lastPoint.
                this._lastPoint = point = pointOrg;
                if (pointMatrix.X < _minWidthFix && pointMatrix.Y < _minHeightFix)
                {
                    point = _lastPoint;
                }
            }
        }

        #endregion
    }
}
