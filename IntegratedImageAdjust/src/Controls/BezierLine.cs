/*
 * Draws one cubic Bezier curve from Point1 to Point2, shaped by BezierPoint1 and BezierPoint2, and
 * offers helpers that sample the same curve numerically. The four points are kept in plain fields.
 * DefineGeometry rebuilds the WPF figure from them on each measure pass or on an explicit Refresh,
 * so assigning a point alone does not rebuild the figure. GetSplinePoints and GetPoint read the
 * fields directly through CalculatePoint. GetPoints reads the flattened figure instead, so it
 * shows the curve as it was last built.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using LorviZa.Utilities;
using static System.Math;
using Point = System.Windows.Point;

namespace LorviZa.Controls
{
    public class BezierLine : Shape
    {
        /// <summary>Identifies the <see cref="FillRule"/> dependency property</summary>
        public static readonly DependencyProperty FillRuleProperty =
            DependencyProperty.Register("FillRule", typeof(FillRule), typeof(BezierLine),
                new FrameworkPropertyMetadata(FillRule.EvenOdd, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The readonly _geometry holds a PathGeometry with _figure as its only figure.
        /// DefineGeometry replaces the figure's segments in place, so the geometry object returned
        /// to WPF stays the same one.
        /// </summary>
        private readonly Geometry _geometry;
        private readonly PathFigure _figure;

        /// <summary>
        /// point1 is the start and point2 the end. bezierpoint1 is the control next to the start
        /// and bezierpoint2 the control next to the end, the same order DefineGeometry and the
        /// sampling methods use.
        /// </summary>
        Point point1;
        Point point2;
        Point bezierpoint1;
        Point bezierpoint2;

        public BezierLine()
        {
            _geometry = new PathGeometry();
            _figure = new PathFigure();
            ((PathGeometry)_geometry).Figures.Add(_figure);
        }

        /// <summary>
        /// Arguments come as end point then its control: c1 shapes the curve leaving p1, and c2
        /// shapes it arriving at p2. The constructors only store the points; the figure is built on
        /// the first measure pass or Refresh.
        /// </summary>
        public BezierLine(Point p1, Point c1, Point p2, Point c2)
        {
            _geometry = new PathGeometry();
            _figure = new PathFigure();
            ((PathGeometry)_geometry).Figures.Add(_figure);

            Point1 = p1;
            Point2 = p2;
            bezierpoint1 = c1;
            bezierpoint2 = c2;
        }

        /// <summary>
        /// These overloads turn each System.Drawing.PointF float coordinate into a double; the
        /// mixed overloads below do the same for just one pair.
        /// </summary>
        public BezierLine(System.Drawing.PointF p1, System.Drawing.PointF c1, System.Drawing.PointF p2, System.Drawing.PointF c2)
        {
            _geometry = new PathGeometry();
            _figure = new PathFigure();
            ((PathGeometry)_geometry).Figures.Add(_figure);

            Point1 = new Point(p1.X, p1.Y);
            Point2 = new Point(p2.X, p2.Y); ;
            bezierpoint1 = new Point(c1.X, c1.Y); ;
            bezierpoint2 = new Point(c2.X, c2.Y); ;
        }

        public BezierLine(System.Drawing.PointF p1, System.Drawing.PointF c1, Point p2, Point c2)
        {
            _geometry = new PathGeometry();
            _figure = new PathFigure();
            ((PathGeometry)_geometry).Figures.Add(_figure);

            Point1 = new Point(p1.X, p1.Y);
            Point2 = p2;
            bezierpoint1 = new Point(c1.X, c1.Y); ;
            bezierpoint2 = c2;
        }

        public BezierLine(Point p1, Point c1, System.Drawing.PointF p2, System.Drawing.PointF c2)
        {
            _geometry = new PathGeometry();
            _figure = new PathFigure();
            ((PathGeometry)_geometry).Figures.Add(_figure);

            Point1 = p1;
            Point2 = new Point(p2.X, p2.Y);
            bezierpoint1 = c1;
            bezierpoint2 = new Point(c2.X, c2.Y); ;
        }

        public void Refresh()
        {
            DefineGeometry();
        }

        /// <summary>
        /// Clears the segments and adds a single BezierSegment, so repeated calls never pile up
        /// segments. StartPoint and the segment's three points give the cubic its start, first
        /// control, second control and end.
        /// </summary>
        private void DefineGeometry()
        {
            _figure.Segments.Clear();
            _figure.StartPoint = Point1;
            BezierSegment bs = new BezierSegment()
            {
                Point1 = BezierPoint1,
                Point2 = BezierPoint2,
                Point3 = Point2,
            };
            _figure.Segments.Add(bs);
        }

        /// <summary>
        /// Rebuilding before the base measure keeps the layout size in step with the current point
        /// values.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            DefineGeometry();
            return base.MeasureOverride(constraint);
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                return _geometry;
            }
        }

        public PathGeometry Geometry
        {
            get
            {
                return ((PathGeometry)_geometry);
            }
        }

        /// <summary>
        /// Returns numberOfPoints samples at t = 0, step, 2*step and so on, up to but not including
        /// t = 1, so the end point is never sampled. With numberOfPoints = 4 the t values are 0,
        /// 0.25, 0.5 and 0.75. A count of zero or less returns an empty list.
        /// </summary>
        private List<System.Drawing.PointF> GetSplinePoints(System.Drawing.PointF point1, System.Drawing.PointF point2, System.Drawing.PointF point3, System.Drawing.PointF point4, int numberOfPoints)
        {
            float step = 1.0f / numberOfPoints;
            List<System.Drawing.PointF> points = new List<System.Drawing.PointF>();

            for (int i = 0; i < numberOfPoints; i++)
            {
                float t = step * i;
                points.Add(CalculatePoint(point1, point2, point3, point4, t));
            }
            return points;
        }

        /// <summary>
        /// Evaluates the cubic in power form, P0 + t(3(P1-P0) + t(3(P2-2P1+P0) +
        /// t(P3-3P2+3P1-P0))), nested Horner-style. For example, x values 0, 1, 2 and 3 give
        /// coefficients 3, 0 and 0, so x = 3t, and t = 0.5 yields 1.5.
        /// </summary>
        private System.Drawing.PointF CalculatePoint(System.Drawing.PointF point1, System.Drawing.PointF point2, System.Drawing.PointF point3, System.Drawing.PointF point4, float t)
        {
            float x1 = point1.X, y1 = point1.Y;
            float x2 = 3 * (point2.X - point1.X), y2 = 3 * (point2.Y - point1.Y);
            float x3 = 3 * (point3.X - 2 * point2.X + point1.X), y3 = 3 * (point3.Y - 2 * point2.Y + point1.Y);
            float x4 = point4.X - 3 * point3.X + 3 * point2.X - point1.X, y4 = point4.Y - 3 * point3.Y + 3 * point2.Y - point1.Y;

            float x = x1 + t * (x2 + t * (x3 + t * x4));
            float y = y1 + t * (y2 + t * (y3 + t * y4));

            return new System.Drawing.PointF(x, y);
        }

        /// <summary>
        /// Returns the sampled curve point whose X (isHor true) or Y (isHor false) is closest to
        /// refCoordinate, scanning 1000 samples from t = 0 to 0.999. tmpRef starts at positive
        /// infinity, so the first sample is taken for any finite refCoordinate. The &lt;= test lets
        /// the later sample win when two distances are equal. Accuracy is limited by the sample
        /// spacing and by float precision.
        /// </summary>
        public System.Drawing.PointF GetPoint(bool isHor, double refCoordinate)
        {
            System.Drawing.PointF res = default;
            double tmpRef = double.PositiveInfinity;
            System.Drawing.PointF p0 = new System.Drawing.PointF((float)point1.X, (float)point1.Y);
            System.Drawing.PointF p1 = new System.Drawing.PointF((float)bezierpoint1.X, (float)bezierpoint1.Y);
            System.Drawing.PointF p2 = new System.Drawing.PointF((float)bezierpoint2.X, (float)bezierpoint2.Y);
            System.Drawing.PointF p3 = new System.Drawing.PointF((float)point2.X, (float)point2.Y);

            foreach (var point in GetSplinePoints(p0, p1, p2, p3, 1000))
            {
                if (isHor)
                {
                    if (Abs(point.X - refCoordinate) <= Abs(tmpRef - refCoordinate))
                    {
                        tmpRef = point.X;
                        res = point;
                    }
                }
                else
                {
                    if (Abs(point.Y - refCoordinate) <= Abs(tmpRef - refCoordinate))
                    {
                        tmpRef = point.Y;
                        res = point;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Samples the stored curve with the same t spacing as the private overload, so the end
        /// point is likewise left out.
        /// </summary>
        public List<System.Drawing.PointF> GetSplinePoints(int numberOfPoints)
        {
            System.Drawing.PointF point1 = new System.Drawing.PointF((float)this.point1.X, (float)this.point1.Y);
            System.Drawing.PointF point2 = new System.Drawing.PointF((float)this.bezierpoint1.X, (float)this.bezierpoint1.Y);
            System.Drawing.PointF point3 = new System.Drawing.PointF((float)this.bezierpoint2.X, (float)this.bezierpoint2.Y);
            System.Drawing.PointF point4 = new System.Drawing.PointF((float)this.point2.X, (float)this.point2.Y);
            float step = 1.0f / numberOfPoints;
            List<System.Drawing.PointF> points = new List<System.Drawing.PointF>();

            // generate points at regular intervals
            for (int i = 0; i < numberOfPoints; i++)
            {
                float t = step * i;
                points.Add(CalculatePoint(point1, point2, point3, point4, t));
            }

            return points;
        }

        /// <summary>
        /// Reads the figure as DefineGeometry last built it, so point changes show up only after a
        /// measure pass or Refresh. The list starts with the figure's start point, followed by the
        /// points of each PolyLineSegment in the flattened figure; segments of any other type are
        /// skipped.
        /// </summary>
        public List<Point> GetPoints()
        {
            // 制御点を再帰的に平滑化しながら、結果となる座標間の連結を行う
            var points = new List<System.Windows.Point>();

            Point startPoint = _figure.StartPoint;
            points.Add(startPoint);

            foreach (var segment in _figure.GetFlattenedPathFigure().Segments)
            {
                if (segment is PolyLineSegment)
                {
                    var line = segment as PolyLineSegment;
                    try
                    {
                        if (line != null)
                        {
                            points.AddRange(line.Points);
                        }
                        else
                        {
                            throw new System.InvalidOperationException($"BezierLine.cs GetPoints segment is null");
                        }
                    }
                    catch (System.InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                }
            }
            return points;
        }

        /// <summary>
        /// Stores the value as a dependency property, which redraws the shape because of
        /// AffectsRender. It also copies the value to the geometry, but only this setter does that
        /// copy.
        /// </summary>
        public FillRule FillRule
        {
            get => (FillRule)GetValue(FillRuleProperty);
            set
            {
                SetValue(FillRuleProperty, value);
                ((PathGeometry)_geometry).FillRule = value;
            }
        }

        /// <summary>
        /// These properties are backed by plain fields and raise no change notification. Assigning
        /// one neither redraws the shape nor rebuilds the figure until Refresh or the next measure
        /// pass.
        /// </summary>
        public Point Point1
        {
            get => point1;
            set => point1 = value;
        }

        public Point Point2
        {
            get => point2;
            set => point2 = value;
        }

        public Point BezierPoint1
        {
            get => bezierpoint1;
            set => bezierpoint1 = value;
        }

        public Point BezierPoint2
        {
            get => bezierpoint2;
            set => bezierpoint2 = value;
        }
    }

}
