using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace LorviZa.Controls
{
    /// <summary>
    /// A closed outline of cubic Bezier segments: the mask, black-level and content-area shapes of
    /// the adjust editors. Vertex i owns two control points: slot 2i bends the edge leaving it
    /// (towards vertex i+1) and slot 2i-1 the edge arriving at it; vertex 0's arriving control
    /// point is the last slot. The segment from vertex i to vertex i+1 thus uses slots 2i and
    /// 2i+1, and the closing segment from the last vertex back to vertex 0 the last two slots.
    /// A control point that lies on its vertex gives a straight edge.
    /// </summary>
    public class CubicBezierPolygon : Shape
    {
        /// <summary>Which page or editor added the shape.</summary>
        public enum AddShapeUIType
        {
            Masking,
            MaskPage,
            MaskingPage,
            ContentsMask,
            ContentsMaskAdjustPage,
            BlackLevelPage,
            BlackLevelBackground,
        }

        /// <summary>Identifies the <see cref="FillRule"/> dependency property</summary>
        public static readonly DependencyProperty FillRuleProperty =
            DependencyProperty.Register("FillRule", typeof(FillRule), typeof(CubicBezierPolygon),
                new FrameworkPropertyMetadata(FillRule.EvenOdd, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>Samples per segment when the outline is turned into points.</summary>
        private const int SamplesPerSegment = 50;

        /// <summary>Distance within which a click counts as a hit on the outline.</summary>
        private const double HitDistance = 10;

        private readonly PathGeometry _geometry;
        private readonly PathFigure _figure;
        private PathGeometry _maskGeometry;

        public CubicBezierPolygon()
        {
            _geometry = new PathGeometry();
            _figure = new PathFigure() { IsClosed = true };
            _geometry.Figures.Add(_figure);
        }

        /// <summary>Vertices, in the shape's own coordinates.</summary>
        public ObservableCollection<Point> PointCollection { get; set; } = new ObservableCollection<Point>();

        /// <summary>Control points, two for each vertex.</summary>
        public ObservableCollection<Point> ContrlPointCollection { get; set; } = new ObservableCollection<Point>();

        /// <summary>Vertices in the original image's pixels, before any zoom.</summary>
        public ObservableCollection<Point> PointCollectionOri { get; set; } = new ObservableCollection<Point>();

        /// <summary>Control points in the original image's pixels, before any zoom.</summary>
        public ObservableCollection<Point> ContrlPointCollectionOri { get; set; } = new ObservableCollection<Point>();

        public AddShapeUIType CustomAddShapUIType { get; set; }

        /// <summary>Canvas.Left and Canvas.Top of the shape, kept for the mask geometry.</summary>
        public double CanvasLeft { get; set; }

        public double CanvasTop { get; set; }

        /// <summary>Half the gaps between the canvas and the letterboxed camera image it shows.</summary>
        public double TopDiff { get; set; }

        public double LeftDiff { get; set; }

        /// <summary>The zoom of the view when the shape was placed, relative to the image.</summary>
        public double InitPolygonScale { get; set; } = 1.0;

        public FillRule FillRule
        {
            get => (FillRule)GetValue(FillRuleProperty);
            set
            {
                SetValue(FillRuleProperty, value);
                _geometry.FillRule = value;
            }
        }

        protected override Geometry DefiningGeometry => _geometry;

        /// <summary>The outline in canvas coordinates, made by DefineMaskGeometry.</summary>
        public Geometry GetGeometry => _maskGeometry ?? (Geometry)_geometry;

        /// <summary>
        /// Rebuilds the outline from the vertices and control points. With _isCheckPoint, the
        /// outline is kept as it is while the control points do not number two for each vertex
        /// (a point being added). justSelf redraws this shape only, without asking its panel to
        /// lay out again. isSwitchFeather (the points changed while the fill may switch between
        /// plain and feathered) rebuilds the canvas-coordinate mask outline too, if one was made;
        /// refreshAI makes it at once, so that the bounds and mask are current before a blend
        /// image is drawn for them. refreshPointOnly, like justSelf, rebuilds the outline from the
        /// points without a new layout.
        /// </summary>
        public void Refresh(bool justSelf = false, bool _isCheckPoint = false, bool isSwitchFeather = false, bool refreshAI = false, bool refreshPointOnly = false)
        {
            if (_isCheckPoint && ContrlPointCollection.Count != 2 * PointCollection.Count)
            {
                return;
            }
            DefineGeometry();
            if (refreshAI || (isSwitchFeather && _maskGeometry != null))
            {
                DefineMaskGeometry();
            }
            if (!justSelf && !refreshPointOnly)
            {
                InvalidateMeasure();
            }
            InvalidateVisual();
        }

        protected override Size MeasureOverride(Size constraint)
        {
            DefineGeometry();
            return base.MeasureOverride(constraint);
        }

        private Point ControlPoint(int slot, Point fallback)
        {
            return slot >= 0 && slot < ContrlPointCollection.Count ? ContrlPointCollection[slot] : fallback;
        }

        private void DefineGeometry()
        {
            FillFigure(_figure, new Vector(0, 0));
        }

        private void FillFigure(PathFigure figure, Vector offset)
        {
            figure.Segments.Clear();
            int count = PointCollection.Count;
            if (count == 0)
            {
                return;
            }
            figure.StartPoint = PointCollection[0] + offset;
            if (count < 2)
            {
                return;
            }
            for (int i = 0; i < count; i++)
            {
                Point from = PointCollection[i];
                Point to = PointCollection[(i + 1) % count];
                figure.Segments.Add(new BezierSegment(ControlPoint(2 * i, from) + offset, ControlPoint(2 * i + 1, to) + offset, to + offset, true));
            }
        }

        /// <summary>
        /// Makes the outline in canvas coordinates (moved by CanvasLeft, CanvasTop) for drawing the
        /// mask; GetGeometry returns it.
        /// </summary>
        public void DefineMaskGeometry()
        {
            var figure = new PathFigure() { IsClosed = true };
            FillFigure(figure, new Vector(CanvasLeft, CanvasTop));
            var geometry = new PathGeometry() { FillRule = FillRule };
            geometry.Figures.Add(figure);
            _maskGeometry = geometry;
        }

        private static Point CubicPoint(Point p0, Point c1, Point c2, Point p3, double t)
        {
            double u = 1 - t;
            double a = u * u * u, b = 3 * u * u * t, c = 3 * u * t * t, d = t * t * t;
            return new Point(a * p0.X + b * c1.X + c * c2.X + d * p3.X, a * p0.Y + b * c1.Y + c * c2.Y + d * p3.Y);
        }

        /// <summary>Samples the outline: SamplesPerSegment points on each edge, in order.</summary>
        private List<Point> GetOutlinePoints()
        {
            var points = new List<Point>();
            int count = PointCollection.Count;
            if (count == 1)
            {
                points.Add(PointCollection[0]);
            }
            for (int i = 0; count > 1 && i < count; i++)
            {
                Point from = PointCollection[i];
                Point to = PointCollection[(i + 1) % count];
                Point c1 = ControlPoint(2 * i, from);
                Point c2 = ControlPoint(2 * i + 1, to);
                for (int s = 0; s < SamplesPerSegment; s++)
                {
                    points.Add(CubicPoint(from, c1, c2, to, (double)s / SamplesPerSegment));
                }
            }
            return points;
        }

        /// <summary>
        /// Bounding box of the outline: its width and height, its top-left corner in the shape's
        /// coordinates, and the outline's points relative to that corner (to draw the shape into a
        /// bitmap of that size).
        /// </summary>
        public (double width, double height, Point offsetPoint, List<Point> drawingPointCollection) GetboundRectWidthHeight()
        {
            List<Point> outline = GetOutlinePoints();
            if (outline.Count == 0)
            {
                return (0, 0, new Point(0, 0), new List<Point>());
            }
            double minX = outline.Min(p => p.X);
            double minY = outline.Min(p => p.Y);
            double maxX = outline.Max(p => p.X);
            double maxY = outline.Max(p => p.Y);
            var relative = outline.Select(p => new Point(p.X - minX, p.Y - minY)).ToList();
            return (maxX - minX, maxY - minY, new Point(minX, minY), relative);
        }

        /// <summary>
        /// Control points that make the edges at a vertex a smooth curve: the tangent at the vertex
        /// runs parallel to the line from the previous to the next vertex, a sixth of that line
        /// long each way. The first point leads towards the next vertex (slot 2i), the last back
        /// towards the previous one (slot 2i-1).
        /// </summary>
        public List<Point> GetNearestBezierPoints(Point point)
        {
            int count = PointCollection.Count;
            int index = PointCollection.IndexOf(point);
            if (index < 0 || count < 2)
            {
                return new List<Point>() { point, point };
            }
            Point previous = PointCollection[(index - 1 + count) % count];
            Point next = PointCollection[(index + 1) % count];
            Vector tangent = (next - previous) / 6;
            return new List<Point>() { point + tangent, point - tangent };
        }

        /// <summary>
        /// The edge a point (in the shape's coordinates) lies on: the index of the vertex the edge
        /// leaves and the nearest point of the edge; (-1, the point) when no edge is within reach.
        /// </summary>
        public (int index, Point point) GetPointAndIndex(Point point)
        {
            int count = PointCollection.Count;
            int bestIndex = -1;
            Point bestPoint = point;
            double bestDistance = Math.Max(HitDistance, StrokeThickness);
            for (int i = 0; count > 1 && i < count; i++)
            {
                Point from = PointCollection[i];
                Point to = PointCollection[(i + 1) % count];
                Point c1 = ControlPoint(2 * i, from);
                Point c2 = ControlPoint(2 * i + 1, to);
                for (int s = 1; s < SamplesPerSegment; s++)
                {
                    Point sample = CubicPoint(from, c1, c2, to, (double)s / SamplesPerSegment);
                    double distance = (sample - point).Length;
                    if (distance <= bestDistance)
                    {
                        bestDistance = distance;
                        bestIndex = i;
                        bestPoint = sample;
                    }
                }
            }
            return (bestIndex, bestPoint);
        }
    }
}
