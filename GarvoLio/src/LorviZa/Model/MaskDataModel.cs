/*
 * Describes one mask shape: stacking and count indices, enable, invert and gradation flags, a
 * numeric type, an identifier string, a file path, a bounding box, and optional point and
 * control-point collections. DeepClone copies the scalar fields memberwise and builds new point
 * collections, leaving null collections null.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Collections.ObjectModel;

namespace LorviZa.Model
{
    [Serializable]
    public class MaskDataModel
    {
        public int zIndex;
        public int countIndex;
        public bool isEnable;
        public bool isInvert;
        public bool isGradation = false;
        public double gradationValue = 1;
        public int type;
        public string guid = string.Empty;
        public string filepath = string.Empty;
        public double left;
        public double top;
        public double width;
        public double height;

        public ObservableCollection<Point> PointCollection;
        public ObservableCollection<Point> ContrlPointCollection;

        public MaskDataModel DeepClone()
        {
            var result = (MaskDataModel)this.MemberwiseClone();

            // A null collection stays null in the copy because MemberwiseClone has already copied
            // the null reference.
            if (PointCollection != null)
                result.PointCollection = new ObservableCollection<Point>(this.PointCollection.Select(p => { return new Point(p.X, p.Y); }).ToList());

            if (ContrlPointCollection != null)
                result.ContrlPointCollection = new ObservableCollection<Point>(this.ContrlPointCollection.Select(p => { return new Point(p.X, p.Y); }).ToList());

            return result;
        }
    }
}
