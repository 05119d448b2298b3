/*
 * Implements an interactive rotated rectangle drawn on a WPF drawing visual. It keeps four corner
 * points in both rounded and unrounded form, plus a center, size and angle, and keeps them
 * consistent as the user creates, moves, resizes, rotates and scales the shape. Mouse handling
 * runs in a fixed order: GetHitPosition records which corner or the center is under the pointer,
 * SetOperation turns that into an operation, and Resize or Rotate then rebuild the corners from
 * the stored hit position. DrawSelf renders the outline, a translucent fill with text and an
 * optional mirrored image, then publishes the resulting geometry through WeakReferenceMessenger
 * and writes it into the master data's layout information. Constructors, Scale and Clone rebuild
 * the corners through Reset from center, size and angle.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Contents;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System;
using System.IO;
using System.Linq;

namespace LorviZa.Utilities
{
   /// <summary>
   /// A rotated rectangle shape whose corners are numbered clockwise in its unrotated frame: 1
   /// top-left, 2 top-right, 3 bottom-right, 4 bottom-left (see Reset). Geometry lives in private
   /// fields, and a computed result is only valid if the calls that fill those fields happen in the
   /// expected order. DrawSelf has side effects beyond rendering: it may rewrite imagePath, and it
   /// sends a layout message on every draw.
   /// </summary>
   public class VisualRotatedRectangleContourSim : VisualShape
    {
        #region Properties and Constructors
        //HitPoint
        private Point _point1;
        /// <summary>
        /// Rounded corner positions used for drawing, hit testing, width/height measurement and the
        /// public Point1..Point4 getters.
        /// </summary>
        private Point _point2;
        private Point _point3;
        private Point _point4;
        //Convert Float
        private Point _point1Float;
        /// <summary>
        /// Unrounded copies of the corners. Resize and Rotate compute new positions from these and
        /// only then round them into _point1.._point4, so rounding error does not feed back into
        /// the next drag step.
        /// </summary>
        private Point _point2Float;
        private Point _point3Float;
        private Point _point4Float;
        //CenterLine
        private Point _centerLinePoint1;
        /// <summary>
        /// Points just outside the midpoint of each edge (1 top, 2 right, 3 bottom, 4 left, in the
        /// unrotated frame). Rotate rotates them with the corners and derives _angle from
        /// _centerLinePoint2, so they must be rotated whenever the corners are.
        /// </summary>
        private Point _centerLinePoint2;
        private Point _centerLinePoint3;
        private Point _centerLinePoint4;
        private double _width;
        private double _height;
        /// <summary>
        /// Rotation in the units used by Reset and MatrixConvert. RotateAngle, from the base class,
        /// holds the same value wrapped into the range -180..180.
        /// </summary>
        private double _angle;
        /// <summary>
        /// Rounded pointer position at creation time. The AddNew branch of Resize treats it as the
        /// fixed corner while the user drags out a new rectangle.
        /// </summary>
        private Point _startPoint;
        // Flag thể hiện có cần resize vẽ tại chỗ hay không
        private bool _isResized;
        //Separate Length
        private double _lenSeparate;
        //Flag thể hiện Separate Type
        private ContourUtil.DoSeparateType _doRectangle;
        private ContourUtil.SeparateType _separateType;
        /// <summary>
        /// Sign flag that Resize flips when the top center-line handle ends up 180 degrees from
        /// where it started.
        /// </summary>
        private double _plusMinus = 1;
        public string imagePath = string.Empty;
        private Point _lastPoint;
        private double _lastRate;
        /// <summary>
        /// Selects the minimum size pair that ResizePointResult and ResizeInternalPointResult
        /// enforce: 0 uses the contents minimums (240 x 180), any other value uses the layout
        /// minimums (480 x 270).
        /// </summary>
        public int lastContentsOrPjLayout;//0 Contents,1 Other
        private double _minWidth = 1920;
        private double _minHeight = 1080;
        /// <summary>
        /// Active minimum width and height for corner resizing. They start at 100 for
        /// RestrictMinWidthHeight, and each corner resize overwrites them from the contents or
        /// layout pair chosen by lastContentsOrPjLayout.
        /// </summary>
        private double _minWidthFix = 100;
        private double _minHeightFix = 100;
        private double _minPjLayoutWidthFix = 480;
        private double _minPjLayoutHeightFix = 270;
        private double _minContentsWidthFix = 240;
        private double _minContentsHeightFix = 180;

        /// <summary>
        /// Plain accessors. Setting Center, Width, Height or Angle does not recompute the corners;
        /// call Reset afterwards when the corners must follow.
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
        /// Always reports the rotated-rectangle viewer tool, whatever state the instance is in.
        /// </summary>
        public override ContourUtil.ViewerTools ContourType
        {
            get
            {
                return ContourUtil.ViewerTools.RotatedRectangle;
            }
        }
        /// <summary>
        /// Corner getters are read-only. Corners change only through Reset, Move, Resize and
        /// Rotate.
        /// </summary>
        public Point Point1
        {
            get { return _point1; }
        }
        public Point Point2
        {
            get { return _point2; }
        }
        public Point Point3
        {
            get { return _point3; }
        }
        public Point Point4
        {
            get { return _point4; }
        }
        ///<summary>
        ///khởi tạo đối tượng => dùng 1 chấm là thể hiện được đối tượng này
        ///</summary>
        public VisualRotatedRectangleContourSim() : this(new Point(0, 0))
        {
        }
        ///<summary>
        ///khởi tạo đối tượng khi dùng mouse
        ///</summary>
        public VisualRotatedRectangleContourSim(Point point)
        {
            // The start point is rounded to whole coordinates, and all four corners collapse onto
            // it. DrawSelf detects this single-point state and expands it to a 10 x 10 square so
            // that the shape is visible.
            Point point1 = CommonFun.ToInteger(point);
            _startPoint = point1;
            _point1 = point1;
            _point2 = point1;
            _point3 = point1;
            _point4 = point1;
            _center = point1;
            // Id comes from the object's hash code, so each new instance gets its own key unless a
            // caller overwrites it afterwards.
            Id = this.GetHashCode().ToString();
            CType = ContourUtil.ContoursType.None;
            GraphicType = ContourUtil.GraphicTypes.RotatedRectangle;
        }
        ///<summary>
        ///khởi tạo đối tượng+
        ///</summary>
        ///<param name="center">Point center thể hiện vị trí giữa của rectangle hình chữ nhật</param>
        ///<param name="width">độ rộng của rectangle hình chữ nhật</param>
        ///<param name="height">độ cao của rectangle</param>
        ///<param name="angle">Góc xoay của rectangle</param> 
        public VisualRotatedRectangleContourSim(Point center, double width, double height, double angle)
        {
            _width = width;
            _height = height;
            _center = center;
            _angle = angle;
            // RotateAngle is wrapped into -180..180 while _angle keeps the raw value. For example,
            // an angle of 270 gives RotateAngle -90 but leaves _angle at 270.
            RotateAngle = angle;
            if (RotateAngle > 180)
            {
                RotateAngle -= 360;
            }
            else if (RotateAngle < -180)
            {
                RotateAngle += 360;
            }

            Id = this.GetHashCode().ToString();
            CType = ContourUtil.ContoursType.None;
            GraphicType = ContourUtil.GraphicTypes.RotatedRectangle;
            // Reset derives the four corners and center-line points from center, size and _angle,
            // so these fields must be assigned before this call.
            Reset();
        }
        ///<summary>
        ///copy đối tượng
        ///</summary>
        ///<param name="contour">Contour dùng input = base hoặc VisualRotatedRectanglecontour</param>
        public VisualRotatedRectangleContourSim(VisualRotatedRectangleContourSim contour)
        {
            Point center = contour.Center;
            Id = contour.Id;
            CType = contour.CType;
            GraphicType = contour.GraphicType;
            // For ROI contours the size is rounded to whole numbers; other types keep fractional
            // width and height.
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
            _center = contour.Center;
            _angle = contour.Angle;
            RotateAngle = contour.RotateAngle;
            if (RotateAngle > 180)
            {
                RotateAngle -= 360;
            }
            else if (RotateAngle < -180)
            {
                RotateAngle += 360;
            }
            // Reset rebuilds every corner from the copied center, size and _angle, so the corners
            // copied above are replaced by that recomputation.
            Reset();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Vẽ đối tượng
        /// </summary>
        /// <param name="type">bình thường hoặc tooltip</param>
        public override void DrawSelf(int type = 0)
        {
            // An empty StepId selects the contents path throughout this method: the image fill is
            // drawn only then, and the message token and the data that get updated depend on it.
            var StepIdCheckNull = StepId.ToString();
            var ObjectIdCheck = Id.ToString();
            // rate shrinks as the contents scale grows, so pen widths and hit boxes stay roughly
            // constant on screen. Doubling ContentsUIInfo.Scale halves every width derived from
            // rate.
            double rate = 0.131 / ProjectManager.GetInstance().ContentsUIInfo.Scale;
            double drawingThickness = (ContourUtil.Thickness / ContourUtil.THICKNESS * 50) * rate;

            // All four corners equal means the shape was just created from one point. It is
            // widened to a 10 x 10 square anchored at _point1 so that the outline, fill and
            // handles have a size to draw.
            if (_point1.X == _point2.X && _point1.X == _point3.X && _point1.X == _point4.X
                && _point1.Y == _point2.Y && _point1.Y == _point3.Y && _point1.Y == _point4.Y)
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

            // Center-line handles are recomputed on each draw, offset outward from each edge
            // midpoint by twice the scaled thickness, so they follow the current zoom.
            _centerLinePoint1 = GetCenterLinePoint(_point1, _point2, _center, drawingThickness * 2);
            _centerLinePoint2 = GetCenterLinePoint(_point2, _point3, _center, drawingThickness * 2);
            _centerLinePoint3 = GetCenterLinePoint(_point3, _point4, _center, drawingThickness * 2);
            _centerLinePoint4 = GetCenterLinePoint(_point4, _point1, _center, drawingThickness * 2);

            // Both pens share the selection-dependent color and dash style; only their thickness
            // differs. The thin pen draws the outline and the thick one draws the selection
            // handles.
            Pen drawingPen = ContourUtil.GetDrawingPen(GetDrawingColor(IsSelected));
            Pen boldPen = ContourUtil.GetDrawingPen(GetDrawingColor(IsSelected));
            drawingPen.DashStyle = GetPenDashStyle();
            boldPen.DashStyle = GetPenDashStyle();

            drawingPen.Thickness = 30 * rate;
            boldPen.Thickness = 70 * rate;

            using (DrawingContext dc = RenderOpen())
            {
                PushTransform(dc); // Centralize (0,0)

                Point point1 = new Point(_point1.X, _point1.Y);
                Point point2 = new Point(_point2.X, _point2.Y);
                Point point3 = new Point(_point3.X, _point3.Y);
                Point point4 = new Point(_point4.X, _point4.Y);

                // The four edges are drawn corner to corner, so they always form the current
                // quadrilateral even if the corners are not an exact rectangle after rounding.
                dc.DrawLine(drawingPen, _point1, point2);
                dc.DrawLine(drawingPen, _point2, point3);
                dc.DrawLine(drawingPen, _point3, point4);
                dc.DrawLine(drawingPen, _point4, point1);

                // Each 0.01-sized rectangle is essentially a point; its visible size comes
                // entirely from the pen stroke, which leaves a dot at every corner.
                dc.DrawRectangle(drawingPen.Brush, drawingPen,
                    new Rect(_point1.X - 0, _point1.Y - 0, 0.01, 0.01));
                dc.DrawRectangle(drawingPen.Brush, drawingPen,
                    new Rect(_point2.X - 0, _point2.Y - 0, 0.01, 0.01));
                dc.DrawRectangle(drawingPen.Brush, drawingPen,
                    new Rect(_point3.X - 0, _point3.Y - 0, 0.01, 0.01));
                dc.DrawRectangle(drawingPen.Brush, drawingPen,
                    new Rect(_point4.X - 0, _point4.Y - 0, 0.01, 0.01));

                // The fill is built in local coordinates centered on the origin. After the
                // translation moves rect2's top-left onto _point1, the rotation about (-W/2, -H/2)
                // pivots the fill about _point1 by _angle, so it lines up with the corners
                // computed by Reset.
                var rect = new Rect(_point1.X, _point1.Y, _width, _height);
                var translationTransform = new TranslateTransform(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
                var rotationTransform = new RotateTransform(_angle, -rect.Width / 2, -rect.Height / 2);
                Rect rect2 = new Rect(
                        -rect.Width / 2,
                        -rect.Height / 2,
                        rect.Width,
                        rect.Height);

                SolidColorBrush borderBrush = new SolidColorBrush(Color.FromArgb(180, 54, 54, 54));
                dc.PushTransform(translationTransform);
                dc.PushTransform(rotationTransform);
                // The fill is a translucent dark gray with no outline, so the pen-drawn edges stay
                // visible on top of it.
                dc.DrawRectangle(borderBrush, null, rect2);
                var typeface = new Typeface(new FontFamily("Arial"), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
                // PadLeft turns StepId into at least two digits, for example "3" to "03". An empty
                // StepId or "0" pads to "00" and is replaced by an empty string, so no number is
                // drawn.
                var formattedText = new FormattedText(
                    StepId.PadLeft(2, '0') != "00" ? StepId.PadLeft(2, '0') : "",
                    System.Globalization.CultureInfo.GetCultureInfo("en-us"),
                    FlowDirection.LeftToRight,
                    typeface,
                    256,
                    new SolidColorBrush(Color.FromArgb(128, 230, 230, 230)),
                    VisualTreeHelper.GetDpi(this).PixelsPerDip)
                {
                    Trimming = TextTrimming.None,
                    TextAlignment = TextAlignment.Center
                };

                // Tinh vi tri dat chu
                dc.DrawText(formattedText, new Point(
                    (rect2.Left + rect2.Width / 2),
                    rect2.Top + rect2.Height / 2 - 150));

                string printedText = "";
                // Only the first line of a multi-line name is shown, followed by an ellipsis mark.
                // For example, "A\r\nB" is printed as "A・・・".
                var desString = AppearanceSettingName.Split("\r\n");
                if (desString.Count() > 1)
                {
                    printedText = desString[0] + "・・・";
                }
                else
                {
                    printedText = AppearanceSettingName;
                }

                var typefaceDetails = new Typeface(new FontFamily("Arial"), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
                var formattedDetailsText = new FormattedText(
                    printedText,
                    System.Globalization.CultureInfo.GetCultureInfo("en-us"),
                    FlowDirection.LeftToRight,
                    typefaceDetails,
                    128,
                    new SolidColorBrush(Color.FromArgb(128, 142, 142, 142)),
                    VisualTreeHelper.GetDpi(this).PixelsPerDip)
                {
                    Trimming = TextTrimming.None,
                    TextAlignment = TextAlignment.Center
                };

                // The name line is drawn only when the rectangle is at least 960 wide and 540
                // high, 120 units below the local center, so small shapes show just the number.
                if (rect2.Width >= 960 && rect2.Height >= 540)
                {
                    dc.DrawText(formattedDetailsText, new Point(
                        (rect2.Left + rect2.Width / 2),
                        rect2.Top + rect2.Height / 2 + 120));
                }

                dc.Pop(); // Ve hình
                dc.Pop(); // ve Rotate


                // imagePath is resolved and overwritten in place. A path that does not exist on
                // disk is retried through Utilities.getPathFromFileName under "ContentsArea" for
                // this ObjectId. If that also fails, or the path is empty, a bundled application
                // resource image is used, so later draws start from the resolved value.
                if (!string.IsNullOrEmpty(imagePath))
                {
                    var fileInfo = new FileInfo(imagePath);
                    if (!fileInfo.Exists)
                    {
                        var filePathTemp = Utilities.getPathFromFileName(imagePath, "ContentsArea", ObjectId);

                        FileInfo fileInfoTemp = new FileInfo(filePathTemp);
                        if (!fileInfoTemp.Exists)
                        {
                            imagePath = "pack://application:,,,/Resources/geopro.png";
                        }
                        else
                        {
                            imagePath = filePathTemp;
                        }
                    }
                }
                else
                {
                    imagePath = "pack://application:,,,/Resources/geopro.png";
                }

                // Types 0 to 3 draw the same image at 70% opacity inside the rotated rectangle.
                // Type 0 is not mirrored, 1 is flipped horizontally, 2 vertically, and 3 both
                // ways. ScaleTransformType records which variant was drawn.
                if (type == 0 && StepIdCheckNull.Equals(""))
                {
                    Rect rect3 = new Rect(
                       -rect.Width / 2,
                       -rect.Height / 2,
                       rect.Width,
                       rect.Height);
                    var imageBrush = new ImageBrush(new BitmapImage(new Uri(imagePath, UriKind.RelativeOrAbsolute))) { Opacity = 0.7 };
                    var scaleTransform = new ScaleTransform(1, 1, rect3.Width / 2, rect3.Height / 2);
                    var translationTransformImage = new TranslateTransform(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
                    var rotationTransformImage = new RotateTransform(_angle, rect.Left, rect.Top);
                    // TransformGroup applies its children in order: translate the centered rect3
                    // so its top-left lands on _point1, rotate about _point1 by _angle, then apply
                    // an identity scale.
                    TransformGroup transformGroupImage = new TransformGroup();
                    transformGroupImage.Children.Add(translationTransformImage);
                    transformGroupImage.Children.Add(rotationTransformImage);
                    transformGroupImage.Children.Add(scaleTransform);

                    dc.PushTransform(transformGroupImage);
                    dc.DrawRectangle(imageBrush, null, rect3);
                    dc.Pop();
                    ScaleTransformType = 0;


                }
                else if (type == 1 && StepIdCheckNull.Equals(""))
                {
                    Rect rect3 = new Rect(
                       -rect.Width / 2,
                       -rect.Height / 2,
                       rect.Width,
                       rect.Height);
                    var imageBrush = new ImageBrush(new BitmapImage(new Uri(imagePath, UriKind.RelativeOrAbsolute))) { Opacity = 0.7 };
                    // The X offsets and the angle are negated because the final X mirror about W/2
                    // flips them back. With Left 100 and Width 50, rect3 spans -25..25, the
                    // translation moves it to -100..-50, and the mirror maps x to 50 - x, giving
                    // 150..100. That is the same 100..150 span as type 0, with the image content
                    // reversed.
                    var scaleTransform = new ScaleTransform(-1, 1, rect3.Width / 2, rect3.Height / 2);
                    var translationTransformImage = new TranslateTransform(-rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
                    var rotationTransformImage = new RotateTransform(-_angle, -rect.Left + rect.Width, rect.Top);
                    TransformGroup transformGroupImage = new TransformGroup();
                    transformGroupImage.Children.Add(translationTransformImage);
                    transformGroupImage.Children.Add(rotationTransformImage);
                    transformGroupImage.Children.Add(scaleTransform);

                    dc.PushTransform(transformGroupImage);
                    dc.DrawRectangle(imageBrush, null, rect3);
                    dc.Pop();
                    ScaleTransformType = 1;


                }
                else if (type == 2 && StepIdCheckNull.Equals(""))
                {
                    Rect rect3 = new Rect(
                       -rect.Width / 2,
                       -rect.Height / 2,
                       rect.Width,
                       rect.Height);
                    var imageBrush = new ImageBrush(new BitmapImage(new Uri(imagePath, UriKind.RelativeOrAbsolute))) { Opacity = 0.7 };
                    // The same trick as type 1, applied to Y: the Top offset and the angle are
                    // negated so the vertical mirror about H/2 returns the image to the
                    // rectangle's own position, turned upside down.
                    var scaleTransform = new ScaleTransform(1, -1, rect3.Width / 2, rect3.Height / 2);
                    var translationTransformImage = new TranslateTransform(rect.Left + rect.Width / 2, -rect.Top + rect.Height / 2);
                    var rotationTransformImage = new RotateTransform(-_angle, rect.Left, -rect.Top + rect.Height);
                    TransformGroup transformGroupImage = new TransformGroup();
                    transformGroupImage.Children.Add(translationTransformImage);
                    transformGroupImage.Children.Add(rotationTransformImage);
                    transformGroupImage.Children.Add(scaleTransform);

                    dc.PushTransform(transformGroupImage);
                    dc.DrawRectangle(imageBrush, null, rect3);
                    dc.Pop();
                    ScaleTransformType = 2;
                }
                else if (type == 3 && StepIdCheckNull.Equals(""))
                {
                    Rect rect3 = new Rect(
                       -rect.Width / 2,
                       -rect.Height / 2,
                       rect.Width,
                       rect.Height);
                    var imageBrush = new ImageBrush(new BitmapImage(new Uri(imagePath, UriKind.RelativeOrAbsolute))) { Opacity = 0.7 };
                    // Mirroring both axes negates both offsets. Each flip reverses the sense of
                    // rotation, so two flips cancel and the angle stays positive, leaving the
                    // image at the type 0 position rotated by 180 degrees about its center.
                    var scaleTransform = new ScaleTransform(-1, -1, rect3.Width / 2, rect3.Height / 2);
                    var translationTransformImage = new TranslateTransform(-rect.Left + rect.Width / 2, -rect.Top + rect.Height / 2);
                    var rotationTransformImage = new RotateTransform(_angle, -rect.Left + rect.Width, -rect.Top + rect.Height);
                    TransformGroup transformGroupImage = new TransformGroup();
                    transformGroupImage.Children.Add(translationTransformImage);
                    transformGroupImage.Children.Add(rotationTransformImage);
                    transformGroupImage.Children.Add(scaleTransform);

                    dc.PushTransform(transformGroupImage);
                    dc.DrawRectangle(imageBrush, null, rect3);
                    dc.Pop();
                    ScaleTransformType = 3;

                }

                // Square 8 x 8 handles appear on the corners only when selected and not while a
                // new shape is being dragged out.
                if (IsSelected && _operation != ContourUtil.Operations.AddNew)
                {
                    dc.DrawRectangle(boldPen.Brush, boldPen,
                        new Rect(_point1.X - 4, _point1.Y - 4, 8, 8));
                    dc.DrawRectangle(boldPen.Brush, boldPen,
                        new Rect(_point2.X - 4, _point2.Y - 4, 8, 8));
                    dc.DrawRectangle(boldPen.Brush, boldPen,
                        new Rect(_point3.X - 4, _point3.Y - 4, 8, 8));
                    dc.DrawRectangle(boldPen.Brush, boldPen,
                        new Rect(_point4.X - 4, _point4.Y - 4, 8, 8));

                }
                // A snapshot of the current geometry is published on every draw. Left and Top come
                // from the rounded first corner, Right and Bottom from the third corner, and
                // ContentsType is the draw type that selected the image mirroring.
                PjLayoutViewModel pjLayoutViewModel = new PjLayoutViewModel();
                pjLayoutViewModel.PjLayoutID = Id;
                pjLayoutViewModel.PjLayoutName = StepId.ToString();
                pjLayoutViewModel.PjlayoutDescription = AppearanceSettingName;
                pjLayoutViewModel.Width = Width;
                pjLayoutViewModel.Height = Height;
                pjLayoutViewModel.Left = Point1.X;
                pjLayoutViewModel.Top = Point1.Y;
                pjLayoutViewModel.Right = Point3.X;
                pjLayoutViewModel.Bottom = Point3.Y;
                pjLayoutViewModel.CenterPoint = Center;
                pjLayoutViewModel.RotateAngle = RotateAngle;
                pjLayoutViewModel.ContentsType = type;
                pjLayoutViewModel.ImagePath = Utilities.getFileNameFromPath(imagePath);

                // RotateAngle is wrapped again before publishing, so receivers see -180..180; for
                // example 190 becomes -170.
                if (pjLayoutViewModel.RotateAngle > 180)
                {
                    pjLayoutViewModel.RotateAngle = pjLayoutViewModel.RotateAngle - 360;
                }
                else if (pjLayoutViewModel.RotateAngle < -180)
                {
                    pjLayoutViewModel.RotateAngle = pjLayoutViewModel.RotateAngle + 360;
                }
                // The master data object for ObjectId is cast directly to the contents outline
                // type, and only a non-null 3D object has its stored layout fields updated.
                var data = (GarvoLio.Data.ContentsOutlineSimObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
                // update show ui
                if (StepIdCheckNull.Equals(""))
                {
                    // The contents path updates the contents fields of the layout information
                    // itself. The other path updates every entry in PjLayoutList whose ObjId
                    // equals this shape's Id, and leaves the entries unchanged when none match.
                    WeakReferenceMessenger.Default.Send(pjLayoutViewModel, ViewModels.Messager.MessageToken.UpdateBaseContentsSim);
                    if (data != null && data.Is3DObject)
                    {
                        Model.PjLayoutInformation pjlInfo = data.PjLayoutInfo;
                        pjlInfo.ContentsStartX = pjLayoutViewModel.Left;
                        pjlInfo.ContentsStartY = pjLayoutViewModel.Top;
                        pjlInfo.ContentsLayoutWidth = pjLayoutViewModel.Width;
                        pjlInfo.ContentsLayoutHeight = pjLayoutViewModel.Height;
                        pjlInfo.ContentsRotation = pjLayoutViewModel.RotateAngle;
                        pjlInfo.ContentsType = pjLayoutViewModel.ContentsType;
                        pjlInfo.ContentsEndX = pjLayoutViewModel.Right;
                        pjlInfo.ContentsEndY = pjLayoutViewModel.Bottom;
                        pjlInfo.ContentsCenter = pjLayoutViewModel.CenterPoint;
                    }
                }
                else
                {
                    WeakReferenceMessenger.Default.Send(pjLayoutViewModel, ViewModels.Messager.MessageToken.UpdatePjLayoutOneSim);
                    if (data != null && data.Is3DObject)
                    {
                        Model.PjLayoutInformation pjlInfo = data.PjLayoutInfo;
                        for (int i = 0; i < pjlInfo.PjLayoutList.Count; i++)
                        {
                            if (pjlInfo.PjLayoutList[i].ObjId.Equals(Id))
                            {
                                pjlInfo.PjLayoutList[i].StartX = pjLayoutViewModel.Left;
                                pjlInfo.PjLayoutList[i].StartY = pjLayoutViewModel.Top;
                                pjlInfo.PjLayoutList[i].LayoutWidth = pjLayoutViewModel.Width;
                                pjlInfo.PjLayoutList[i].LayoutHeight = pjLayoutViewModel.Height;
                                pjlInfo.PjLayoutList[i].Rotation = pjLayoutViewModel.RotateAngle;
                                pjlInfo.PjLayoutList[i].PjlayoutDescription = pjLayoutViewModel.PjlayoutDescription;
                                pjlInfo.PjLayoutList[i].EndX = pjLayoutViewModel.Right;
                                pjlInfo.PjLayoutList[i].EndY = pjLayoutViewModel.Bottom;
                                pjlInfo.PjLayoutList[i].Center = pjLayoutViewModel.CenterPoint;
                            }
                        }
                    }
                }
            }
        }

        ///<summary>
        ///Lấy cursor = điểm chuột
        ///</summary>
        ///<return>cursor</return>
        public override Cursor GetCursor(Point point)
        {
            // Corner cursors follow the direction from the center to the hit corner, so the resize
            // arrow matches the rotated diagonal. The center and any other position get the move
            // cursor, and edge positions get the plain arrow.
            ContourUtil.HitPositions hitpostion = GetHitPosition(point);
            switch (hitpostion)
            {
                case ContourUtil.HitPositions.LeftTop:
                    return GetCursors(_center, this._point1, true);
                case ContourUtil.HitPositions.RightBottom:
                    return GetCursors(_center, this._point3, true);
                case ContourUtil.HitPositions.RightTop:
                    return GetCursors(_center, this._point2, true);
                case ContourUtil.HitPositions.LeftBottom:
                    return GetCursors(_center, this._point4, true);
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
                default:
                    return Cursors.SizeAll;
            }
        }
        ///<summary>
        ///hàm kiểm tra vị trí của chuột
        ///</summary>
        ///<param name="point">Point chuột</param> 
        ///<return>vị trí chuột</return> 
        public override ContourUtil.HitPositions GetHitPosition(Point point)
        {
            // When NewPoint is set, the pointer is mapped through ContourUtil.GetNewPoint with
            // RotateAngle about NewPoint and shifted by NewPoint minus OldPoint. Resize and Rotate
            // apply the same adjustment, so all three work in the same frame.
            if (NewPoint != null)
            {
                point = ContourUtil.GetNewPoint(RotateAngle, NewPoint.Value, point, 1);
                point -= NewPoint.Value - OldPoint.Value;
            }

            double rate = 0.131 / ProjectManager.GetInstance().ContentsUIInfo.Scale;
            // The hit box half-size grows with the configured thickness and scales with rate, like
            // the pens in DrawSelf.
            double dHittingBoxSize = (ContourUtil.Thickness / ContourUtil.THICKNESS * 6 + ContourUtil.Thickness) * rate;
            Rect centerRect = new Rect(_center.X - dHittingBoxSize, _center.Y - dHittingBoxSize,
                dHittingBoxSize * 2, dHittingBoxSize * 2);
            Rect point1Rect = new Rect(_point1.X - dHittingBoxSize, _point1.Y - dHittingBoxSize,
                dHittingBoxSize * 2, dHittingBoxSize * 2);
            Rect point2Rect = new Rect(_point2.X - dHittingBoxSize, _point2.Y - dHittingBoxSize,
                dHittingBoxSize * 2, dHittingBoxSize * 2);
            // The box named point3Rect surrounds _point4 and reports LeftBottom, and point4Rect
            // surrounds _point3 and reports RightBottom, so each hit position still matches the
            // corner that Resize and GetCursor pair with it.
            Rect point3Rect = new Rect(_point4.X - dHittingBoxSize, _point4.Y - dHittingBoxSize,
                dHittingBoxSize * 2, dHittingBoxSize * 2);
            Rect point4Rect = new Rect(_point3.X - dHittingBoxSize, _point3.Y - dHittingBoxSize,
                dHittingBoxSize * 2, dHittingBoxSize * 2);

            // Corners are tested before the center, so on a shape smaller than the hit boxes a
            // corner wins over moving. Edges are never reported here, and anything outside the
            // boxes gives None.
            if (point1Rect.Contains(point))
            {
                _hitPosition = ContourUtil.HitPositions.LeftTop;
            }
            else if (point2Rect.Contains(point))
            {
                _hitPosition = ContourUtil.HitPositions.RightTop;
            }
            else if (point3Rect.Contains(point))
            {
                _hitPosition = ContourUtil.HitPositions.LeftBottom;
            }
            else if (point4Rect.Contains(point))
            {
                _hitPosition = ContourUtil.HitPositions.RightBottom;
            }
            else if (centerRect.Contains(point))
            {
                _hitPosition = ContourUtil.HitPositions.Center;
            }
            else
            {
                _hitPosition = ContourUtil.HitPositions.None;
            }

            // The result is also stored in _hitPosition, which SetOperation's callers, Resize,
            // Rotate, MatrixConvert and RestrictMinWidthHeight read later. GetHitPosition must
            // therefore run before them for the same pointer gesture.
            return _hitPosition;
        }
        ///<summary>
        ///Lấy thao tác để biết được đang chuyển dịch hoặc resize,...
        ///</summary>
        public override ContourUtil.Operations GetOperation()
        {
            return _operation;
        }
        ///<summary>
        ///Lấy key đuy nhất của đối tượng để lưu vào trong dictionary btVisuals (ref base class)
        ///</summary>
        public override String KeysToString()
        {
            // The key is built from the rounded corners, so it changes whenever the shape moves,
            // resizes or rotates. For a shape from (10,20) to (30,40) it reads
            // {point1:(10,20)},{point2:(30,20)},... in the current culture's number format.
            String strKeys = "";
            strKeys += "{point1:(" + _point1.X.ToString() + "," + _point1.Y.ToString() + ")}";
            strKeys += ",{point2:(" + _point2.X.ToString() + "," + _point2.Y.ToString() + ")}";
            strKeys += ",{point3:(" + _point3.X.ToString() + "," + _point3.Y.ToString() + ")}";
            strKeys += ",{point4:(" + _point4.X.ToString() + "," + _point4.Y.ToString() + ")}";
            return strKeys;
        }
        ///<summary>
        ///Dịch chuyển đối tượng
        ///</summary>
        public override void Move(Vector displacement)
        {
            // Every geometric field is shifted by the same vector, including the unrounded copies
            // and center-line points, so later resize and rotate steps start from the moved
            // position. Nothing is rounded here, so a whole-number displacement keeps whole-number
            // corners.
            _point1 = _point1 + displacement;
            _point2 = _point2 + displacement;
            _point3 = _point3 + displacement;
            _point4 = _point4 + displacement;
            _center = _center + displacement;
            _centerLinePoint1 = _centerLinePoint1 + displacement;
            _centerLinePoint2 = _centerLinePoint2 + displacement;
            _centerLinePoint3 = _centerLinePoint3 + displacement;
            _centerLinePoint4 = _centerLinePoint4 + displacement;

            _point1Float = _point1Float + displacement;
            _point2Float = _point2Float + displacement;
            _point3Float = _point3Float + displacement;
            _point4Float = _point4Float + displacement;
        }

        /// <summary>
        /// Looks up this shape's layout entry by Id and stores a minimum size in _minWidth and
        /// _minHeight. If a StepId is set and the entry has a device, the size comes from the
        /// matching output's resolution, using 1920 or 1080 where the resolution is 0. With no
        /// device it uses 1920 x 1080, without an entry or StepId it uses 240 x 180, and with no
        /// master object or no matching output it changes nothing.
        /// </summary>
        public void CalcMinWidthHeight()
        {
            var obj = IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId) as GarvoLio.Data.ContentsOutlineSimObject;
            if (obj != null)
            {
                var pjLayout = obj.PjLayoutInfo.PjLayoutList.FirstOrDefault(x => x.ObjId.Equals(Id));
                if (pjLayout != null && !string.IsNullOrEmpty(StepId))
                {
                    if (pjLayout.DevicseID.Count > 0 && !string.IsNullOrEmpty(pjLayout.DevicseID[0]))
                    {
                        string deviceId = pjLayout.DevicseID[0];
                        var fmpOutput = IIAController.Controller.MasterDataManager.Default.FmpOutputList.FirstOrDefault(x =>
                        x.ObjId.Equals(deviceId));
                        if (fmpOutput != null)
                        {
                            _minWidth = fmpOutput.FmpInfo.ResolutionInfo.Width != 0 ? fmpOutput.FmpInfo.ResolutionInfo.Width : 1920;
                            _minHeight = fmpOutput.FmpInfo.ResolutionInfo.Height != 0 ? fmpOutput.FmpInfo.ResolutionInfo.Height : 1080;
                        }
                    }
                    else
                    {
                        _minWidth = 1920;
                        _minHeight = 1080;
                    }
                }
                else
                {
                    _minWidth = 240;
                    _minHeight = 180;
                }
            }
        }

        ///<summary>
        ///Resize đối tượng
        ///</summary>
        public override void Resize(Point point)
        {
            // The pointer is brought into the shape's working frame the same way as in
            // GetHitPosition before any corner is computed.
            if (NewPoint != null)
            {
                point = ContourUtil.GetNewPoint(RotateAngle, NewPoint.Value, point, 1);
                point -= NewPoint.Value - OldPoint.Value;
            }

            // This handle offset is not multiplied by rate, unlike the hit box in GetHitPosition.
            // It is used only for the center-line points that AddNew places.
            double dHittingBoxSize = (ContourUtil.Thickness / ContourUtil.THICKNESS * 6);

            switch (this._operation)
            {
                case ContourUtil.Operations.Resize:
                    _isResized = true;
                    double angleOld = 0;
                    double angleNew = 0;
                    // The angle of the top center-line handle around the center is recorded before
                    // and after the resize. A change of 180 degrees, within 0.01, flips
                    // _plusMinus.
                    angleOld = Math.Atan2(_centerLinePoint1.Y - _center.Y, _centerLinePoint1.X - _center.X);
                    switch (this._hitPosition)
                    {
                        case ContourUtil.HitPositions.Top:
                            // Edge drags move the two corners on the dragged edge to the
                            // perpendicular feet of the pointer on the two adjacent sides, so the
                            // opposite edge stays fixed and the shape stays rectangular.
                            CalcRectanglePoint(_point4Float, _point1Float, point, ref _point1Float);
                            CalcRectanglePoint(_point3Float, _point2Float, point, ref _point2Float);
                            _point1 = CommonFun.ToRoundInteger(_point1Float);
                            _point2 = CommonFun.ToRoundInteger(_point2Float);
                            _center = new Point((_point1.X + _point3.X) / 2, (_point1.Y + _point3.Y) / 2);
                            break;
                        case ContourUtil.HitPositions.Bottom:
                            CalcRectanglePoint(_point1Float, _point4Float, point, ref _point4Float);
                            CalcRectanglePoint(_point2Float, _point3Float, point, ref _point3Float);
                            _point3 = CommonFun.ToRoundInteger(_point3Float);
                            _point4 = CommonFun.ToRoundInteger(_point4Float);
                            _center = new Point((_point1.X + _point3.X) / 2, (_point1.Y + _point3.Y) / 2);
                            break;
                        case ContourUtil.HitPositions.Left:
                            CalcRectanglePoint(_point2Float, _point1Float, point, ref _point1Float);
                            CalcRectanglePoint(_point3Float, _point4Float, point, ref _point4Float);
                            _point1 = CommonFun.ToRoundInteger(_point1Float);
                            _point4 = CommonFun.ToRoundInteger(_point4Float);
                            _center = new Point((_point1.X + _point3.X) / 2, (_point1.Y + _point3.Y) / 2);
                            break;
                        case ContourUtil.HitPositions.Right:
                            CalcRectanglePoint(_point1Float, _point2Float, point, ref _point2Float);
                            CalcRectanglePoint(_point4Float, _point3Float, point, ref _point3Float);
                            _point2 = CommonFun.ToRoundInteger(_point2Float);
                            _point3 = CommonFun.ToRoundInteger(_point3Float);
                            _center = new Point((_point1.X + _point3.X) / 2, (_point1.Y + _point3.Y) / 2);
                            break;
                        case ContourUtil.HitPositions.LeftTop:
                            // Corner drags map the pointer into a frame anchored at the opposite
                            // corner (see MatrixConvert), clamp it to the minimum size there, then
                            // rebuild the other corners from the clamped point.
                            var matrix = MatrixConvert(_point3);
                            matrix.Invert();
                            var pointMatrix = matrix.Transform(point);
                            ResizePointResult(matrix, pointMatrix, ref point);
                            ReSizeLeftTop(point);
                            break;
                        case ContourUtil.HitPositions.RightTop:
                            var matrix2 = MatrixConvert(_point4);
                            matrix2.Invert();
                            var pointMatrix2 = matrix2.Transform(point);
                            ResizePointResult(matrix2, pointMatrix2, ref point);
                            ReSizeRightTop(point);
                            break;
                        case ContourUtil.HitPositions.LeftBottom:
                            var matrix3 = MatrixConvert(_point2);
                            matrix3.Invert();
                            var pointMatrix3 = matrix3.Transform(point);
                            ResizePointResult(matrix3, pointMatrix3, ref point);
                            ReSizeLeftBottom(point);
                            break;
                        case ContourUtil.HitPositions.RightBottom:
                            var m = MatrixConvert(_point1);
                            m.Invert();
                            var pointResize = m.Transform(point);
                            ResizePointResult(m, pointResize, ref point);
                            ReSizeRightBottom(point);
                            break;

                    }
                    angleNew = Math.Atan2(_centerLinePoint1.Y - _center.Y, _centerLinePoint1.X - _center.X);
                    // The handle's angle change is converted from radians to degrees and wrapped
                    // into 0..360. For example, -π radians gives -180, which wraps to 180 and
                    // triggers the flip.
                    angleNew = ((angleNew - angleOld) * 180) / Math.PI;
                    if (angleNew < 0)
                    {
                        angleNew += 360;
                    }
                    if (Math.Abs(angleNew - 180) < 0.01)
                    {
                        _plusMinus = -1 * _plusMinus;
                    }
                    break;
                case ContourUtil.Operations.ResizeInternal:
                    _isResized = true;
                    // Shift-resizing keeps the aspect ratio: _lastRate holds width over height
                    // from before the drag step, and ResizeInternalPointResult uses it when the
                    // shape hits the minimum size.
                    _lastRate = _width / _height;
                    angleOld = Math.Atan2(_centerLinePoint1.Y - _center.Y, _centerLinePoint1.X - _center.X);
                    switch (this._hitPosition)
                    {
                        case ContourUtil.HitPositions.LeftTop:
                            // The pointer is projected onto the diagonal through the dragged
                            // corner and the opposite corner, so the corner can only slide along
                            // that diagonal and width and height scale together.
                            Vector pointEvent = new Vector((float)point.X, (float)point.Y);
                            Vector vectorStart = new Vector((float)this._point1Float.X, (float)this._point1Float.Y);
                            Vector vectorEnd = new Vector((float)this._point3Float.X, (float)this._point3Float.Y);

                            Vector resultProjection = ProjectPointOntoVector(pointEvent, vectorStart, vectorEnd);

                            _point1Float = new Point(resultProjection.X, resultProjection.Y);

                            var matrixInternal = MatrixConvert(_point3);
                            matrixInternal.Invert();
                            var pointInternalMatrix = matrixInternal.Transform(_point1Float);
                            ResizeInternalPointResult(matrixInternal, pointInternalMatrix, ref _point1Float);
                            _point1 = CommonFun.ToRoundInteger(_point1Float);
                            // The two neighbouring corners are the perpendicular feet of the new
                            // corner on the sides through the fixed opposite corner, which keeps
                            // right angles.
                            CalcRectanglePoint(_point3Float, _point2Float, _point1Float, ref _point2Float);
                            CalcRectanglePoint(_point3Float, _point4Float, _point1Float, ref _point4Float);
                            _point2 = CommonFun.ToRoundInteger(_point2Float);
                            _point4 = CommonFun.ToRoundInteger(_point4Float);

                            _center = new Point((_point1.X + _point3.X) / 2, (_point1.Y + _point3.Y) / 2);
                            break;
                        case ContourUtil.HitPositions.RightTop:
                            Vector pointEvent2 = new Vector((float)point.X, (float)point.Y);
                            Vector vectorStart2 = new Vector((float)this._point2Float.X, (float)this._point2Float.Y);
                            Vector vectorEnd2 = new Vector((float)this._point4Float.X, (float)this._point4Float.Y);

                            Vector resultProjection2 = ProjectPointOntoVector(pointEvent2, vectorStart2, vectorEnd2);

                            _point2Float = new Point(resultProjection2.X, resultProjection2.Y);

                            var matrixInternalRT = MatrixConvert(_point4);
                            matrixInternalRT.Invert();
                            var pointInternalMatrixRT = matrixInternalRT.Transform(_point2Float);
                            ResizeInternalPointResult(matrixInternalRT, pointInternalMatrixRT, ref _point2Float);
                            _point2 = CommonFun.ToRoundInteger(_point2Float);
                            CalcRectanglePoint(_point4Float, _point3Float, _point2Float, ref _point3Float);
                            CalcRectanglePoint(_point4Float, _point1Float, _point2Float, ref _point1Float);
                            _point1 = CommonFun.ToRoundInteger(_point1Float);
                            _point3 = CommonFun.ToRoundInteger(_point3Float);

                            _center = new Point((_point1.X + _point3.X) / 2, (_point1.Y + _point3.Y) / 2);
                            break;
                        case ContourUtil.HitPositions.LeftBottom:
                            Vector pointEvent3 = new Vector((float)point.X, (float)point.Y);
                            Vector vectorStart3 = new Vector((float)this._point4Float.X, (float)this._point4Float.Y);
                            Vector vectorEnd3 = new Vector((float)this._point2Float.X, (float)this._point2Float.Y);

                            Vector resultProjection3 = ProjectPointOntoVector(pointEvent3, vectorStart3, vectorEnd3);

                            _point4Float = new Point(resultProjection3.X, resultProjection3.Y);

                            var matrixInternalLB = MatrixConvert(_point2);
                            matrixInternalLB.Invert();
                            var pointInternalMatrixLB = matrixInternalLB.Transform(_point4Float);
                            ResizeInternalPointResult(matrixInternalLB, pointInternalMatrixLB, ref _point4Float);
                            _point4 = CommonFun.ToRoundInteger(_point4Float);
                            CalcRectanglePoint(_point2Float, _point1Float, _point4Float, ref _point1Float);
                            CalcRectanglePoint(_point2Float, _point3Float, _point4Float, ref _point3Float);
                            _point1 = CommonFun.ToRoundInteger(_point1Float);
                            _point3 = CommonFun.ToRoundInteger(_point3Float);

                            _center = new Point((_point1.X + _point3.X) / 2, (_point1.Y + _point3.Y) / 2);
                            break;
                        case ContourUtil.HitPositions.RightBottom:
                            Vector pointEvent4 = new Vector((float)point.X, (float)point.Y);
                            Vector vectorStart4 = new Vector((float)this._point3Float.X, (float)this._point3Float.Y);
                            Vector vectorEnd4 = new Vector((float)this._point1Float.X, (float)this._point1Float.Y);

                            Vector resultProjection4 = ProjectPointOntoVector(pointEvent4, vectorStart4, vectorEnd4);

                            _point3Float = new Point(resultProjection4.X, resultProjection4.Y);

                            var matrixInternalRB = MatrixConvert(_point1);
                            matrixInternalRB.Invert();
                            var pointInternalMatrixRB = matrixInternalRB.Transform(_point3Float);
                            ResizeInternalPointResult(matrixInternalRB, pointInternalMatrixRB, ref _point3Float);
                            _point3 = CommonFun.ToRoundInteger(_point3Float);
                            CalcRectanglePoint(_point1Float, _point4Float, _point3Float, ref _point4Float);
                            CalcRectanglePoint(_point1Float, _point2Float, _point3Float, ref _point2Float);
                            _point2 = CommonFun.ToRoundInteger(_point2Float);
                            _point4 = CommonFun.ToRoundInteger(_point4Float);

                            _center = new Point((_point1.X + _point3.X) / 2, (_point1.Y + _point3.Y) / 2);
                            break;
                    }
                    _lastRate = _width / _height;
                    angleNew = Math.Atan2(_centerLinePoint1.Y - _center.Y, _centerLinePoint1.X - _center.X);
                    angleNew = ((angleNew - angleOld) * 180) / Math.PI;
                    if (angleNew < 0)
                    {
                        angleNew += 360;
                    }
                    if (Math.Abs(angleNew - 180) < 0.01)
                    {
                        _plusMinus = -1 * _plusMinus;
                    }
                    break;
                case ContourUtil.Operations.AddNew:
                    // A new rectangle spans from _startPoint to the rounded pointer. The swaps
                    // below reorder the corners so that corner 1 has the smallest X and Y. For
                    // start (50,40) and pointer (10,80), the X swap gives p1 (10,40), p2 (50,40),
                    // p3 (50,80), p4 (10,80).
                    point = CommonFun.ToInteger(point);
                    _point1 = _startPoint;
                    _point2 = new Point(point.X, _startPoint.Y);
                    _point3 = point;
                    _point4 = new Point(_startPoint.X, point.Y);
                    if (_point1.X > _point2.X)
                    {
                        double temp = _point1.X;
                        _point1.X = _point2.X;
                        _point2.X = temp;
                        temp = _point4.X;
                        _point4.X = _point3.X;
                        _point3.X = temp;
                    }
                    if (_point1.Y > _point4.Y)
                    {
                        double temp = _point1.Y;
                        _point1.Y = _point4.Y;
                        _point4.Y = temp;
                        temp = _point2.Y;
                        _point2.Y = _point3.Y;
                        _point3.Y = temp;
                    }
                    _center = new Point((_point1.X + _point3.X) / 2, (_point1.Y + _point3.Y) / 2);
                    // New shapes are axis-aligned, so the center-line handles sit directly above,
                    // right of, below and left of the edge midpoints, at twice the handle offset.
                    _centerLinePoint1 = new Point((_point1.X + _point2.X) / 2, (_point1.Y + _point2.Y) / 2 - dHittingBoxSize * 2);
                    _centerLinePoint2 = new Point((_point2.X + _point3.X) / 2 + dHittingBoxSize * 2, (_point2.Y + _point3.Y) / 2);
                    _centerLinePoint3 = new Point((_point3.X + _point4.X) / 2, (_point3.Y + _point4.Y) / 2 + dHittingBoxSize * 2);
                    _centerLinePoint4 = new Point((_point4.X + _point1.X) / 2 - dHittingBoxSize * 2, (_point4.Y + _point1.Y) / 2);
                    // The unrounded copies start equal to the rounded corners, so the first later
                    // resize or rotate begins from the exact drawn shape.
                    _point1Float = _point1;
                    _point2Float = _point2;
                    _point3Float = _point3;
                    _point4Float = _point4;
                    break;
            }
            // Width and height are always re-measured from the rounded corners after any
            // operation: width along edge 1-2 and height along edge 2-3, both rounded.
            Vector size1 = Point1 - Point2;
            _width = CommonFun.ToRoundInteger(size1.Length);

            Vector size2 = Point2 - Point3;
            _height = CommonFun.ToRoundInteger(size2.Length);
        }

        /// <summary>
        /// Returns the unit vector, with components narrowed to float precision. A zero-length
        /// input returns the zero vector instead of dividing by zero.
        /// </summary>
        public static Vector Normalize(Vector vector)
        {
            double length = Math.Sqrt(vector.X * vector.X + vector.Y * vector.Y);
            if (length > 0)
            {
                return new Vector(
                    (float)(vector.X / length),
                    (float)(vector.Y / length)
                );
            }
            return new Vector(0, 0); // Handle zero length vector by returning a zero vector
        }
        /// <summary>
        /// Projects point onto the infinite line through vectorStart and vectorEnd. For start
        /// (0,0), end (4,0) and point (2,3), the unit segment is (1,0), the dot product is 2, and
        /// the result is (2,0). If start and end coincide, the normalized segment is zero and the
        /// result is vectorStart.
        /// </summary>
        public static Vector ProjectPointOntoVector(Vector point, Vector vectorStart, Vector vectorEnd)
        {
            Vector segment = vectorEnd - vectorStart;

            // Translate the point and the segment endpoints by subtracting vectorStart
            Vector translatedPoint = point - vectorStart;

            // Normalize the segment vector
            Vector normalizedSegment = Normalize(segment);

            // Calculate the projection length (dot product)
            double projectionLength = translatedPoint.X * normalizedSegment.X + translatedPoint.Y * normalizedSegment.Y;

            // Translate back to find the projected point
            Vector resultProjection = new Vector(
                normalizedSegment.X * projectionLength + vectorStart.X,
                normalizedSegment.Y * projectionLength + vectorStart.Y
            );

            return resultProjection;
        }
        ///<summary>
        ///rotate đối tượng
        ///</summary>
        ///<param name="location">điểm rotate tới</param>
        public override void Rotate(Point location)
        {
            // The target location is adjusted into the working frame the same way as in Resize and
            // GetHitPosition.
            if (NewPoint != null)
            {
                location = ContourUtil.GetNewPoint(RotateAngle, NewPoint.Value, location, 1);
                location -= NewPoint.Value - OldPoint.Value;
            }

            double angleTo = 0;
            double angleFrom = 0;

            // The rotation is the difference between the pointer's angle around the center and the
            // dragged corner's current angle, in radians. If the hit position is not a corner,
            // angleFrom stays 0 and the pointer's absolute angle is used.
            angleTo = Math.Atan2(location.Y - _center.Y, location.X - _center.X);
            switch (this._hitPosition)
            {
                case ContourUtil.HitPositions.LeftTop:
                    angleFrom = Math.Atan2(_point1Float.Y - _center.Y, _point1Float.X - _center.X);
                    break;
                case ContourUtil.HitPositions.RightTop:
                    angleFrom = Math.Atan2(_point2Float.Y - _center.Y, _point2Float.X - _center.X);
                    break;
                case ContourUtil.HitPositions.RightBottom:
                    angleFrom = Math.Atan2(_point3Float.Y - _center.Y, _point3Float.X - _center.X);
                    break;
                case ContourUtil.HitPositions.LeftBottom:
                    angleFrom = Math.Atan2(_point4Float.Y - _center.Y, _point4Float.X - _center.X);
                    break;
            }

            double angle = angleTo - angleFrom;

            // Rotation is applied to the unrounded corners and then rounded, so repeated small
            // rotations do not drift from rounding.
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


            // The angle between _centerLinePoint2 and the horizontal ray through the center is
            // measured by ContourUtil.Angle. When the handle lies below the center (larger Y), the
            // value is mirrored to 360 minus it, so _angle covers the full circle.
            if (_centerLinePoint2.Y > _center.Y)
            {
                _angle = 360 - ContourUtil.Angle(Center, _centerLinePoint2, new Point(_center.X + _width / 2, _center.Y));
            }
            else
            {
                _angle = ContourUtil.Angle(Center, _centerLinePoint2, new Point(_center.X + _width / 2, _center.Y));
            }

            RotateAngle = _angle;

            if (RotateAngle > 180)
            {
                RotateAngle -= 360;
            }
            else if (RotateAngle < -180)
            {
                RotateAngle += 360;
            }
        }
        ///<summary>
        ///Scale đối tượng về theo đúng size của đối tượng (bản thật)
        ///</summary>
        ///<param name="scale">size scale</param>
        public override void Scale(double scale)
        {
            // Scaling multiplies the center, size and both reference points by the same factor;
            // the angle is kept. For example, at scale 0.5 a center of (200,100) with width 80
            // becomes (100,50) with width 40. Reset then rebuilds the corners.
            _center = new Point(_center.X * scale, _center.Y * scale);
            _width *= scale;
            _height *= scale;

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
        ///<summary>
        ///Đặt toán tử cho hàm resize
        ///</summary>
        ///<param name="hitPosition">vị trí thao tác</param> 
        public override void SetOperation(ContourUtil.HitPositions hitPosition)
        {
            // Only corner hits start a resize: holding either Shift key selects the
            // aspect-preserving ResizeInternal, otherwise the free Resize. Other hit positions
            // leave the current operation unchanged.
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
        ///<summary>
        ///Đặt toán tử khác cho hàm resize
        ///</summary>
        ///<param name="operation">toán tử</param> 
        public override void SetOperation(ContourUtil.Operations operation)
        {
            _operation = operation;
        }

        /// <summary>
        /// Stores the separation settings through the public properties, with no further
        /// processing.
        /// </summary>
        public override void SetSeparateValue(double lenSeparate, ContourUtil.DoSeparateType doSeparateType,
            ContourUtil.SeparateType separateType)
        {
            this.LenSeparate = lenSeparate;
            this.DoSeparateType = doSeparateType;
            this.SeparateType = separateType;
        }

        ///<summary>
        ///Validate contour size nằm trong ảnh
        ///</summary>
        ///<return>true = có, false = ngược lại</return>
        public bool ValidateSize()
        {
            // The check uses the screen-axis distance between corners 1 and 3. A shape fails if
            // either distance is below 5; for example, p1 (0,0) and p3 (3,100) returns false.
            if (Math.Abs(_point1.X - _point3.X) < 5 || Math.Abs(_point1.Y - _point3.Y) < 5)
            {
                return false;
            }
            return true;
        }
        ///<summary>
        ///Validate contour input
        ///</summary>
        ///<return>true = có, false = ngược lại</return>
        public override bool ValidateInput()
        {
            // Input counts as invalid only when both corner 1 and corner 3 sit exactly at the
            // origin.
            if (_point1.X == 0 && _point1.Y == 0 && _point3.X == 0 && _point3.Y == 0)
            {
                return false;
            }
            return true;
        }

        public override object Clone()
        {
            // The clone is rebuilt from center, size and angle, so its corners come from Reset.
            // The constructor gives it a new Id from its own hash code, and ObjectId, StepId, the
            // name and imagePath are not copied. The initializer runs after the constructor, so
            // the copied RotateAngle replaces the constructor's wrapped value.
            return new VisualRotatedRectangleContourSim(Center, Width, Height, Angle)
            {
                DefaultColor = this.DefaultColor,
                RoiColor = this.RoiColor,
                Thickness = this.Thickness,
                SubjectionFunction = this.SubjectionFunction,
                DoSeparateType = this.DoSeparateType,
                LenSeparate = this.LenSeparate,
                SeparateType = this.SeparateType,
                OldPoint = this.OldPoint,
                NewPoint = this.NewPoint,
                RotateAngle = this.RotateAngle,
                CType = this.CType,
                GraphicType = this.GraphicType,
                ScaleTransformType = this.ScaleTransformType
            };
        }
        public override VisualShape ToShape()
        {
            // Unlike Clone, this keeps the identity and display data (Id, ObjectId, StepId, name,
            // imagePath). It goes through the copy constructor, which rounds the size for ROI
            // contours.
            return new VisualRotatedRectangleContourSim(this)
            {
                DefaultColor = this.DefaultColor,
                RoiColor = this.RoiColor,
                Thickness = this.Thickness,
                SubjectionFunction = this.SubjectionFunction,
                DoSeparateType = this.DoSeparateType,
                LenSeparate = this.LenSeparate,
                SeparateType = this.SeparateType,
                OldPoint = this.OldPoint,
                NewPoint = this.NewPoint,
                RotateAngle = this.RotateAngle,
                Angle = this.Angle,
                ObjectId = this.ObjectId,
                Id = this.Id,
                StepId = this.StepId,
                CType = this.CType,
                GraphicType = this.GraphicType,
                State = this.State,
                IsNeedPenDash = this.IsNeedPenDash,
                AppearanceSettingName = this.AppearanceSettingName,
                ScaleTransformType = this.ScaleTransformType,
                imagePath=this.imagePath,
            };
        }
        public override void UpdateShape()
        {
            // Pushes this shape's values into the base class's _shape, which must be an instance
            // of this class for the cast to succeed. Width, Height and Center are set through
            // plain setters, so the target's corners stay as they were until something calls Reset
            // on it.
            var shape = (VisualRotatedRectangleContourSim)_shape;
            shape.Center = this.Center;
            if (CType == ContourUtil.ContoursType.Roi)
            {
                shape.Width = CommonFun.ToRoundInteger(this.Width);
                shape.Height = CommonFun.ToRoundInteger(this.Height);
            }
            else
            {
                shape.Width = this.Width;
                shape.Height = this.Height;
            }
            shape.Angle = this.Angle;
            shape.DefaultColor = this.DefaultColor;
            shape.RoiColor = this.RoiColor;
            shape.Thickness = this.Thickness;
            shape.SubjectionFunction = this.SubjectionFunction;
            shape.DoSeparateType = this.DoSeparateType;
            shape.LenSeparate = this.LenSeparate;
            shape.SeparateType = this.SeparateType;
            shape.OldPoint = this.OldPoint;
            shape.NewPoint = this.NewPoint;
            shape.RotateAngle = this.RotateAngle;
            shape.ObjectId = this.ObjectId;
            shape.Id = this.Id;
            shape.StepId = this.StepId;
            shape.CType = this.CType;
            shape.GraphicType = this.GraphicType;
            shape.State = this.State;
            shape.IsNeedPenDash = this.IsNeedPenDash;
            shape.AppearanceSettingName = this.AppearanceSettingName;
            shape.ScaleTransformType = this.ScaleTransformType;
        }
        ///<summary>
        ///Reset Center điểm + width, height của đối tượng về thực tế
        ///</summary>
        public sealed override void Reset()
        {
            // Corners are laid out axis-aligned around the center, then each is rotated about the
            // center by the negated angle through ContourUtil.GetNewPoint. With center (100,50),
            // width 40, height 20 and angle 0, the corners are (80,40), (120,40), (120,60) and
            // (80,60).
            double dHittingBoxSize = (ContourUtil.Thickness / ContourUtil.THICKNESS * 6);
            _point1 = new Point(_center.X - _width / 2, _center.Y - _height / 2);
            _point2 = new Point(_center.X + _width / 2, _center.Y - _height / 2);
            _point3 = new Point(_center.X + _width / 2, _center.Y + _height / 2);
            _point4 = new Point(_center.X - _width / 2, _center.Y + _height / 2);
            _centerLinePoint1 = new Point(_center.X, _center.Y - _height / 2 - dHittingBoxSize * 2);
            _centerLinePoint2 = new Point(_center.X + _width / 2 + dHittingBoxSize * 2, _center.Y);
            _centerLinePoint3 = new Point(_center.X, _center.Y + _height / 2 + dHittingBoxSize * 2);
            _centerLinePoint4 = new Point(_center.X - _width / 2 - dHittingBoxSize * 2, _center.Y);

            // The unrounded copies keep the exact rotated positions, while the public corners are
            // rounded from them.
            _point1Float = ContourUtil.GetNewPoint(-_angle, _center, _point1);
            _point2Float = ContourUtil.GetNewPoint(-_angle, _center, _point2);
            _point3Float = ContourUtil.GetNewPoint(-_angle, _center, _point3);
            _point4Float = ContourUtil.GetNewPoint(-_angle, _center, _point4);
            _point1 = CommonFun.ToRoundInteger(_point1Float);
            _point2 = CommonFun.ToRoundInteger(_point2Float);
            _point3 = CommonFun.ToRoundInteger(_point3Float);
            _point4 = CommonFun.ToRoundInteger(_point4Float);

            // The center-line handles are rotated by the same angle so Rotate and Resize measure
            // angles from handles that match the corners.
            _centerLinePoint1 = ContourUtil.GetNewPoint(-_angle, _center, _centerLinePoint1);
            _centerLinePoint2 = ContourUtil.GetNewPoint(-_angle, _center, _centerLinePoint2);
            _centerLinePoint3 = ContourUtil.GetNewPoint(-_angle, _center, _centerLinePoint3);
            _centerLinePoint4 = ContourUtil.GetNewPoint(-_angle, _center, _centerLinePoint4);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Sets point4 to the foot of the perpendicular from point3 onto the line through point1
        /// and point2. For point1 (0,0), point2 (2,2) and point3 (0,4), the slopes are 1 and -1 and
        /// the result is (2,2). Horizontal and vertical lines are handled separately to avoid
        /// dividing by a zero run.
        /// </summary>
        private void CalcRectanglePoint(Point point1, Point point2, Point point3, ref Point point4)
        {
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
                double k12 = (point2.Y - point1.Y) / (point2.X - point1.X);
                double k = -1 / k12;
                point4.X = (point3.Y - point1.Y + point1.X * k12 - point3.X * k) / (k12 - k);
                point4.Y = point3.Y + (point4.X - point3.X) * k;
            }
        }
        /// <summary>
        /// Chooses a resize cursor from the slope between the two points. The slope is negated
        /// because screen Y grows downward. For center (0,0) and corner (10,-10), k is 1, which
        /// gives SizeNESW. The calls in GetCursor pass isPoint true; the other branch uses
        /// thresholds for edge handles.
        /// </summary>
        private System.Windows.Input.Cursor GetCursors(Point point1, Point point2, bool isPoint = true)
        {
            double k = 0;
            if (isPoint)
            {
                if (point1.X == point2.X)
                {
                    return System.Windows.Input.Cursors.SizeNS;
                }
                if (point1.Y == point2.Y)
                {
                    return System.Windows.Input.Cursors.SizeWE;
                }
                k = ((point2.Y - point1.Y) / (point2.X - point1.X)) * -1;
                var angle = (Math.Atan(k) * 180) / Math.PI;
                // The bands are: |k| ≤ 0.25 horizontal, 0.25 < k ≤ 3 the rising diagonal, -3 ≤ k <
                // -0.25 the falling diagonal, and steeper slopes vertical.
                if (k <= 0.25 && k >= -0.25)
                {
                    return Cursors.SizeWE;
                }
                else if (k <= 3 && k > 0.25)
                {
                    return Cursors.SizeNESW;
                }
                else if (k > 3)
                {
                    return Cursors.SizeNS;
                }
                else if (k >= -3 && k < -0.25)
                {
                    return Cursors.SizeNWSE;
                }
                else if (k < -3)
                {
                    return Cursors.SizeNS;
                }
            }
            else
            {
                if (point1.X == point2.X)
                {
                    return Cursors.SizeWE;
                }
                if (point1.Y == point2.Y)
                {
                    return Cursors.SizeNS;
                }
                k = ((point2.Y - point1.Y) / (point2.X - point1.X)) * -1;
                if (k <= 0.6 && k >= -0.6)
                {
                    return Cursors.SizeNS;
                }
                else if (k <= 1.7 && k > 0.6)
                {
                    return Cursors.SizeNWSE;
                }
                else if (k > 1.7)
                {
                    return Cursors.SizeWE;
                }
                else if (k >= -1.7 && k < -0.6)
                {
                    return Cursors.SizeNESW;
                }
                else if (k < -1.7)
                {
                    return Cursors.SizeWE;
                }
            }
            return Cursors.Arrow;
        }
        /// <summary>
        /// Rotates point about _center by angle in radians. With center (0,0), point (1,0) and
        /// angle π/2, the result is (0,1), which appears as a clockwise turn on a Y-down screen.
        /// </summary>
        private Point GetNewPoint(Point point, double angle)
        {
            double radius1 = (((point.X - _center.X) * Math.Cos(angle)) - ((point.Y - _center.Y) * Math.Sin(angle)));
            double radius2 = (((point.X - _center.X) * Math.Sin(angle)) + ((point.Y - _center.Y) * Math.Cos(angle)));
            return new Point(_center.X + radius1, _center.Y + radius2);
        }
        /// <summary>
        /// Returns a point on the ray from point3 through the midpoint of edge point1-point2,
        /// dHeigth beyond the midpoint. Axis-parallel edges are offset directly; other edges build
        /// the point straight above point3 and rotate it into place with GetNewPoint. GetNewPoint
        /// pivots on _center, and each call passes _center as point3.
        /// </summary>
        private Point GetCenterLinePoint(Point point1, Point point2, Point point3, double dHeigth)
        {
            Point tongpoint;
            tongpoint = new Point();

            Point centerLinePoint = new Point((point1.X + point2.X) / 2, (point1.Y + point2.Y) / 2);

            if (point1.X == point2.X)
            {
                if (centerLinePoint.X < point3.X)
                {
                    return new Point(centerLinePoint.X - dHeigth, centerLinePoint.Y);
                }
                else
                {
                    return new Point(centerLinePoint.X + dHeigth, centerLinePoint.Y);
                }
            }
            if (point1.Y == point2.Y)
            {
                if (centerLinePoint.Y < point3.Y)
                {
                    return new Point(centerLinePoint.X, centerLinePoint.Y - dHeigth);
                }
                else
                {
                    return new Point(centerLinePoint.X, centerLinePoint.Y + dHeigth);
                }
            }

            var vector1 = Point.Subtract(centerLinePoint, point3);
            var dHeigthPoint = vector1.Length;
            // The point is placed straight up from point3 at the midpoint's distance plus the
            // offset, so rotating it by the angle between the two directions lands it on the
            // outward ray.
            tongpoint = new Point(point3.X, point3.Y - (dHeigthPoint + dHeigth));


            var angle1 = Math.Atan2(centerLinePoint.Y - point3.Y, centerLinePoint.X - point3.X);
            var angle2 = Math.Atan2(tongpoint.Y - point3.Y, tongpoint.X - point3.X);
            var angle = angle1 - angle2;

            return GetNewPoint(tongpoint, angle);
        }
        private void ResetPotions()
        {
            var newPoint1 = ContourUtil.GetNewPoint(_angle, _center, _point1, 1);
            var newPoint2 = ContourUtil.GetNewPoint(_angle, _center, _point2, 1);
            var newPoint3 = ContourUtil.GetNewPoint(_angle, _center, _point3, 1);
            var newPoint4 = ContourUtil.GetNewPoint(_angle, _center, _point4, 1);

            if (newPoint1.X > newPoint3.X || newPoint1.Y > newPoint3.Y ||
                newPoint1.X > newPoint2.X || newPoint1.Y > newPoint4.Y)
            {
                Point[] points = { _point1, _point2, _point3, _point4 };
                Point[] newpoints = { newPoint1, newPoint2, newPoint3, newPoint4 };
                for (int i = 0; i < 3; i++)
                {
                    for (int j = 0; j < 3 - i; j++)
                    {
                        if (newpoints[j].X + newpoints[j].Y > newpoints[j + 1].X + newpoints[j + 1].Y)
                        {
                            Point temp = points[j + 1];
                            points[j + 1] = points[j];
                            points[j] = temp;

                            temp = newpoints[j + 1];
                            newpoints[j + 1] = newpoints[j];
                            newpoints[j] = temp;
                        }
                    }
                }

                if (newpoints[1].X <= newpoints[2].X && newpoints[1].Y >= newpoints[2].Y)
                {
                    Point temp = points[1];
                    points[1] = points[2];
                    points[2] = temp;
                }
                _point1Float = points[0];
                _point2Float = points[1];
                _point3Float = points[3];
                _point4Float = points[2];
                this._point1 = this._point1Float;
                this._point2 = this._point2Float;
                this._point3 = this._point3Float;
                this._point4 = this._point4Float;
            }
        }

        /// <summary>
        /// Pulls the dragged corner back when a side is shorter than the current fixed minimum or
        /// either angle from ContourUtil.Angle is negative. The replacement comes from
        /// ContourUtil's corner helpers anchored at the opposite unrounded corner with minimum size
        /// and RotateAngle. Only the coordinates whose check failed are replaced, and the matching
        /// ReSize method then rebuilds the other corners. The method relies on _hitPosition set by
        /// GetHitPosition.
        /// </summary>
        public void RestrictMinWidthHeight(Point point)
        {
            // The side lengths are measured from the rounded corners before any correction.
            var size1 = Point1 - Point2;
            var size2 = Point2 - Point3;
            double angle1 = 0;
            double angle2 = 0;
            double xtraw1 = 0;
            double xtraw2 = 0;

            switch (this._hitPosition)
            {
                case ContourUtil.HitPositions.LeftTop:
                    angle1 = ContourUtil.Angle(this._point3, this._point1, this._point4);
                    angle2 = ContourUtil.Angle(this._point3, this._point4, this._point2);
                    break;
                case ContourUtil.HitPositions.RightTop:
                    angle1 = ContourUtil.Angle(this._point4, this._point2, this._point3);
                    angle2 = ContourUtil.Angle(this._point4, this._point2, this._point1);
                    break;
                case ContourUtil.HitPositions.LeftBottom:
                    angle1 = ContourUtil.Angle(this._point2, this._point4, this._point1);
                    angle2 = ContourUtil.Angle(this._point2, this._point4, this._point3);
                    break;
                case ContourUtil.HitPositions.RightBottom:
                    angle1 = ContourUtil.Angle(this._point1, this._point3, this._point4);
                    angle2 = ContourUtil.Angle(this._point1, this._point3, this._point2);
                    break;
            }

            if (size1.Length < this._minWidthFix || size2.Length < this._minHeightFix || angle1 < 0 || angle2 < 0)
            {
                switch (this._hitPosition)
                {

                    case ContourUtil.HitPositions.LeftTop:
                        var xtraw = ContourUtil.CalculatePointsByPoint3(this._point3Float.X, this._point3Float.Y,
                            this._minWidthFix, this._minHeightFix, this.RotateAngle);
                        xtraw1 = xtraw[1].X;
                        xtraw2 = xtraw[1].Y;
                        break;

                    case ContourUtil.HitPositions.RightTop:
                        var xtraw3 = ContourUtil.CalculatePointsByPoint4(this._point4Float.X, this._point4Float.Y,
                            this._minWidthFix, this._minHeightFix, this.RotateAngle);
                        xtraw1 = xtraw3[2].X;
                        xtraw2 = xtraw3[2].Y;
                        break;

                    case ContourUtil.HitPositions.LeftBottom:
                        var xtraw2_2 = ContourUtil.CalculatePointsByPoint2(this._point2Float.X, this._point2Float.Y,
                            this._minWidthFix, this._minHeightFix, this.RotateAngle);
                        xtraw1 = xtraw2_2[4].X;
                        xtraw2 = xtraw2_2[4].Y;
                        break;

                    case ContourUtil.HitPositions.RightBottom:
                        var xtraw4 = ContourUtil.CalculatePoints(this._point1Float.X, this._point1Float.Y,
                            this._minWidthFix, this._minHeightFix, this.RotateAngle);
                        xtraw1 = xtraw4[3].X;
                        xtraw2 = xtraw4[3].Y;
                        break;
                }

                if (size1.Length < this._minWidthFix || angle1 < 0 || angle2 < 0)
                {
                    point.X = xtraw1;
                }

                if (size2.Length < this._minHeightFix || angle1 < 0 || angle2 < 0)
                {
                    point.Y = xtraw2;
                }

                switch (this._hitPosition)
                {
                    case ContourUtil.HitPositions.LeftTop:
                        ReSizeLeftTop(point);
                        break;

                    case ContourUtil.HitPositions.RightTop:
                        ReSizeRightTop(point);
                        break;

                    case ContourUtil.HitPositions.LeftBottom:
                        ReSizeLeftBottom(point);
                        break;

                    case ContourUtil.HitPositions.RightBottom:
                        ReSizeRightBottom(point);
                        break;
                }
            }
        }

        /// <summary>
        /// The ReSize methods take the new position of one corner, keep the opposite corner fixed,
        /// and set the two neighbours to the perpendicular feet of the new corner on the sides
        /// through the fixed corner. The center becomes the midpoint of corners 1 and 3.
        /// </summary>
        public void ReSizeLeftTop(Point point)
        {
            this._point1Float = point;
            this._point1 = CommonFun.ToRoundInteger(point);
            CalcRectanglePoint(_point3Float, _point2Float, point, ref _point2Float);
            CalcRectanglePoint(_point3Float, _point4Float, point, ref _point4Float);
            _point2 = CommonFun.ToRoundInteger(_point2Float);
            _point4 = CommonFun.ToRoundInteger(_point4Float);
            _center = new Point((_point1.X + _point3.X) / 2, (_point1.Y + _point3.Y) / 2);
        }

        public void ReSizeRightTop(Point point)
        {
            this._point2Float = point;
            this._point2 = CommonFun.ToRoundInteger(point);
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
            CalcRectanglePoint(_point1Float, _point4Float, point, ref _point4Float);
            CalcRectanglePoint(_point1Float, _point2Float, point, ref _point2Float);
            _point2 = CommonFun.ToRoundInteger(_point2Float);
            _point4 = CommonFun.ToRoundInteger(_point4Float);
            _center = new Point((_point1.X + _point3.X) / 2, (_point1.Y + _point3.Y) / 2);
        }
        public void ReSizeLeftBottom(Point point)
        {
            this._point4Float = point;
            this._point4 = CommonFun.ToRoundInteger(point);
            CalcRectanglePoint(_point2Float, _point1Float, point, ref _point1Float);
            CalcRectanglePoint(_point2Float, _point3Float, point, ref _point3Float);
            _point1 = CommonFun.ToRoundInteger(_point1Float);
            _point3 = CommonFun.ToRoundInteger(_point3Float);
            _center = new Point((_point1.X + _point3.X) / 2, (_point1.Y + _point3.Y) / 2);
        }
        /// <summary>
        /// Builds a transform from a corner-local frame to screen: mirror by corner, rotate by
        /// _angle, then translate to point, which is the fixed opposite corner. The mirror makes
        /// the dragged corner's width and height come out positive after inversion. With
        /// RightBottom, angle 0 and point (10,10), the inverse maps pointer (60,50) to (50,40).
        /// </summary>
        public Matrix MatrixConvert(Point point)
        {
            Matrix m = new Matrix();
            switch (this._hitPosition)
            {
                case ContourUtil.HitPositions.LeftTop:
                    m.M11 = -1;
                    m.M22 = -1;
                    break;
                case ContourUtil.HitPositions.RightTop:
                    m.M22 = -1;
                    break;
                case ContourUtil.HitPositions.LeftBottom:
                    m.M11 = -1;
                    break;
                case ContourUtil.HitPositions.RightBottom:
                    break;
            }
            m.Rotate(_angle);
            m.Translate(point.X, point.Y);
            return m;
        }
        /// <summary>
        /// matrix arrives already inverted. Matrix is a struct, so inverting it here turns this
        /// copy back into the forward transform without touching the caller's value. Each axis is
        /// clamped to the minimum in the corner frame and mapped back. With the contents minimums,
        /// pointMatrix (100,300) becomes (240,300) before the transform back.
        /// </summary>
        public void ResizePointResult(Matrix matrix, Point pointMatrix, ref Point point)
        {
            if (lastContentsOrPjLayout == 0)
            {
                _minWidthFix = _minContentsWidthFix; _minHeightFix = _minContentsHeightFix;
            }
            else
            {
                _minWidthFix = _minPjLayoutWidthFix; _minHeightFix = _minPjLayoutHeightFix;
            }
            if (pointMatrix.X < this._minWidthFix && pointMatrix.Y < this._minHeightFix)
            {
                matrix.Invert();
                pointMatrix.X = this._minWidthFix;
                pointMatrix.Y = this._minHeightFix;
                point = matrix.Transform(pointMatrix);
            }
            else
            {
                if (pointMatrix.X < this._minWidthFix)
                {
                    pointMatrix.X = this._minWidthFix;
                    matrix.Invert();
                    point = matrix.Transform(pointMatrix);
                }
                if (pointMatrix.Y < this._minHeightFix)
                {
                    pointMatrix.Y = this._minHeightFix;
                    matrix.Invert();
                    point = matrix.Transform(pointMatrix);
                }
            }
        }
        /// <summary>
        /// When either axis is below the minimum, a replacement corner is placed at the smallest
        /// size that keeps _lastRate. A wide shape fixes the height at the minimum, and a tall one
        /// fixes the width. For example, with the contents minimums, a rate of 2 gives 360 x 180,
        /// and a rate of 0.5 gives 240 x 480.
        /// </summary>
        public void ResizeInternalPointResult(Matrix matrix, Point pointMatrix, ref Point point)
        {
            if (lastContentsOrPjLayout == 0)
            {
                _minWidthFix = _minContentsWidthFix; _minHeightFix = _minContentsHeightFix;
            }
            else
            {
                _minWidthFix = _minPjLayoutWidthFix; _minHeightFix = _minPjLayoutHeightFix;
            }
            if (pointMatrix.X < this._minWidthFix || pointMatrix.Y < this._minHeightFix)
            {
                Point pointNew = new Point();
                if (_lastRate > 1)
                {
                    double ph = this._minHeightFix;
                    double pw = _lastRate * ph;
                    switch (this._hitPosition)
                    {
                        case ContourUtil.HitPositions.LeftTop:
                            // The replacement corner comes from ContourUtil's helpers, anchored at
                            // the rounded opposite corner with this.Angle, using the same index
                            // per corner as RestrictMinWidthHeight.
                            pointNew = ContourUtil.CalculatePointsByPoint3(this._point3.X, this._point3.Y, pw, ph, this.Angle)[1];
                            break;
                        case ContourUtil.HitPositions.RightTop:
                            pointNew = ContourUtil.CalculatePointsByPoint4(this._point4.X, this._point4.Y, pw, ph, this.Angle)[2];
                            break;
                        case ContourUtil.HitPositions.LeftBottom:
                            pointNew = ContourUtil.CalculatePointsByPoint2(this._point2.X, this._point2.Y, pw, ph, this.Angle)[4];
                            break;
                        case ContourUtil.HitPositions.RightBottom:
                            pointNew = ContourUtil.CalculatePoints(this._point1.X, this._point1.Y, pw, ph, this.Angle)[3];
                            break;
                    }
                }
                else
                {
                    double pw = this._minWidthFix;
                    double ph = pw / _lastRate;
                    switch (this._hitPosition)
                    {
                        case ContourUtil.HitPositions.LeftTop:
                            pointNew = ContourUtil.CalculatePointsByPoint3(this._point3.X, this._point3.Y, pw, ph, this.Angle)[1];
                            break;
                        case ContourUtil.HitPositions.RightTop:
                            pointNew = ContourUtil.CalculatePointsByPoint4(this._point4.X, this._point4.Y, pw, ph, this.Angle)[2];
                            break;
                        case ContourUtil.HitPositions.LeftBottom:
                            pointNew = ContourUtil.CalculatePointsByPoint2(this._point2.X, this._point2.Y, pw, ph, this.Angle)[4];
                            break;
                        case ContourUtil.HitPositions.RightBottom:
                            pointNew = ContourUtil.CalculatePoints(this._point1.X, this._point1.Y, pw, ph, this.Angle)[3];
                            break;
                    }
                }
                // The replacement is also kept in _lastPoint and written back through the ref
                // parameter, replacing the projected corner the caller passed in.
                _lastPoint = point = pointNew;
                if (pointMatrix.X < this._minWidthFix && pointMatrix.Y < this._minHeightFix)
                {
                    point = this._lastPoint;
                }
            }
        }
        #endregion
    }
}
