/*
 * Draws a closed outline made of quadratic Bezier segments: one from each path point to the next,
 * and a final one back to the first. Control point i shapes the segment that leaves path point i.
 * Path points and control points live in two observable collections. While RefreshOnPointAdd is
 * true, editing or replacing either collection calls Refresh. Refresh and each measure pass
 * rebuild the figure in DefineGeometry, which does so only when both collections have the same
 * count.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Linq;

namespace LorviZa.Controls
{
    public class BezierPolygon : Shape
    {
        /// <summary>Identifies the <see cref="FillRule"/> dependency property</summary>
        public static readonly DependencyProperty FillRuleProperty =
            DependencyProperty.Register("FillRule", typeof(FillRule), typeof(BezierPolygon),
                new FrameworkPropertyMetadata(FillRule.EvenOdd, FrameworkPropertyMetadataOptions.AffectsRender));

        private readonly Geometry _geometry;
        private readonly PathFigure _figure;
        private ObservableCollection<Point> _pointCollection;
        private ObservableCollection<Point> _contrlPointCollection;
        /// <summary>
        /// When false, edits to the collections and replacing them skip the rebuild, so many points
        /// can be added before one explicit Refresh.
        /// </summary>
        public bool RefreshOnPointAdd {get;set;}

        public BezierPolygon()
        {
            RefreshOnPointAdd = true;
            _geometry = new PathGeometry();
            _figure = new PathFigure();
            ((PathGeometry)_geometry).Figures.Add(_figure);
            _pointCollection = new ObservableCollection<Point>();
            _contrlPointCollection  = new ObservableCollection<Point>();
            _pointCollection.CollectionChanged += PointCollectionChanged;
            _contrlPointCollection.CollectionChanged += PointCollectionChanged;
        }

        public void Refresh()
        {
            DefineGeometry();
        }

        /// <summary>
        /// With path points P0 to P2 and controls C0 to C2, the segments run P0 to P1 via C0, P1 to
        /// P2 via C1, and P2 back to P0 via C2. Unequal counts return before clearing, so the
        /// previous figure stays. A single point sets only the start point and adds no segments.
        /// </summary>
        private void DefineGeometry()
        {
            ObservableCollection<Point> pathPoints = PointCollection;
            ObservableCollection<Point> ctrlPoints = ContrlPointCollection;
            if (pathPoints.Count != ctrlPoints.Count) return;
            _figure.Segments.Clear();
            if (pathPoints.Any() && ctrlPoints.Any())
            {
                _figure.StartPoint = pathPoints[0];
                if (pathPoints.Count > 1)
                {
                    QuadraticBezierSegment qbs;
                    for (int i = 1; i < pathPoints.Count; i++)
                    {
                        qbs = new QuadraticBezierSegment();
                        qbs.Point1 = ctrlPoints[i - 1];
                        qbs.Point2 = pathPoints[i];
                        _figure.Segments.Add(qbs);
                    }
                    qbs = new QuadraticBezierSegment();
                    qbs.Point1 = ctrlPoints.LastOrDefault();
                    qbs.Point2 = pathPoints[0];
                    _figure.Segments.Add(qbs);
                }
            }
        }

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

        public FillRule FillRule
        {
            get => (FillRule)GetValue(FillRuleProperty);
            set
            {
                SetValue(FillRuleProperty, value);
                ((PathGeometry)_geometry).FillRule = value;
            }
        }

        public ObservableCollection<Point> PointCollection
        {
            get => _pointCollection;
            // Detaches the handler from the old collection and attaches it to the new one, so only
            // the current collection triggers rebuilds.
            set
            {
                if (_pointCollection != null) _pointCollection.CollectionChanged -= PointCollectionChanged;
                _pointCollection = value;
                if (_pointCollection != null) _pointCollection.CollectionChanged += PointCollectionChanged;
                if (RefreshOnPointAdd) Refresh();
            }
        }

        public ObservableCollection<Point> ContrlPointCollection
        {
            get => _contrlPointCollection;
            set
            {
                if (_contrlPointCollection != null) _contrlPointCollection.CollectionChanged -= PointCollectionChanged;
                _contrlPointCollection = value;
                if (_contrlPointCollection != null) _contrlPointCollection.CollectionChanged += PointCollectionChanged;
                if (RefreshOnPointAdd) Refresh();
            }
        }

        /// <summary>
        /// Both collections use this handler; its EventArgs parameter accepts the
        /// NotifyCollectionChangedEventArgs they raise.
        /// </summary>
        private void PointCollectionChanged(object sender, System.EventArgs e)
        {
            if (RefreshOnPointAdd) Refresh();
        }

        /// <summary>
        /// Clears only the path points; the control points are kept.
        /// </summary>
        public void Reset()
        {
            _pointCollection.Clear();
        }

        /// <summary>
        /// Adds only a path point, so a matching control point must also be added before
        /// DefineGeometry builds a figure again.
        /// </summary>
        public void AddPoint(double x, double y)
        {
            _pointCollection.Add(new Point(x, y));
        }
    }

}
