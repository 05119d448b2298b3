/*
 * Draws a blending area as a closed, straight-edged polygon through its points. Replacing the
 * point collection or changing its contents triggers a new layout and redraw.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace LorviZa.Controls
{
    /// <summary>
    /// Closed polygon of one blending area in the gamma setting window: ID is the area's id,
    /// IsChecked marks the selected area, and the outline follows PointCollection.
    /// </summary>
    public class GammaPolygon : Shape
    {
        private ObservableCollection<Point> _pointCollection = new ObservableCollection<Point>();

        public int ID { get; set; }

        public bool IsChecked { get; set; }

        public ObservableCollection<Point> PointCollection
        {
            get => _pointCollection;
            set
            {
                // The handler is moved from the old collection to the new one, so later edits to a
                // collection that was replaced no longer redraw this shape. A null value becomes
                // an empty collection, so the geometry code never sees null.
                _pointCollection.CollectionChanged -= PointCollectionChanged;
                _pointCollection = value ?? new ObservableCollection<Point>();
                _pointCollection.CollectionChanged += PointCollectionChanged;
                InvalidateMeasure();
                InvalidateVisual();
            }
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                var geometry = new StreamGeometry();
                if (_pointCollection.Count > 0)
                {
                    using (StreamGeometryContext context = geometry.Open())
                    {
                        // The figure is filled and closed, which joins the last point back to the
                        // first; a single point gives a figure with no segments.
                        context.BeginFigure(_pointCollection[0], true, true);
                        context.PolyLineTo(_pointCollection.Skip(1).ToList(), true, false);
                    }
                }

                // Each read builds a fresh geometry, which is frozen because it is never changed
                // after it is built.
                geometry.Freeze();
                return geometry;
            }
        }

        private void PointCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            InvalidateMeasure();
            InvalidateVisual();
        }
    }
}
