/*
 * Holds an editable point set and its control points, together with a calculation area, a
 * calculation mode and a canvas offset, and can make an independent copy of itself. DeepClone
 * first copies all fields memberwise, which covers the two enum values and the two offsets. It
 * then replaces both collections, so edits to the copy do not reach the original.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;

namespace LorviZa.Model
{
    [Serializable]
    public class BlackLevelDataModel
    {
        public ObservableCollection<IIAPoint> PointCollection { get; set; } = new ObservableCollection<IIAPoint>();
        public ObservableCollection<IIAPoint> ContrlPointCollection { get; set; } = new ObservableCollection<IIAPoint>();
        public CalculationAreaType CalculationAreaValue { get; set; }
        public CalculationModeType CalculationModeValue { get; set; }

        public double CanvasLeft { get; set; }
        public double CanvasTop { get; set; }

        public BlackLevelDataModel DeepClone()
        {
            var result = (BlackLevelDataModel)this.MemberwiseClone();
            // Each element is copied with its own DeepClone into a new collection; a null
            // collection or null element throws here, so keep both non-null.
            result.PointCollection = new ObservableCollection<IIAPoint>(this.PointCollection.Select(n => n.DeepClone()).ToList());
            result.ContrlPointCollection = new ObservableCollection<IIAPoint>(this.ContrlPointCollection.Select(n => n.DeepClone()).ToList());

            return result;
        }
    }
}
