/*
 * Stores the black-level settings for one side in two parallel sets, a linked set and an UnLink
 * set. Each set has a border width, a free-shape value, an adjustment point count and a 33-element
 * point array. Color is kept as a string that is never null or empty when read.
 */
using System;
using System.Linq;

namespace LorviZa.Model
{
    [Serializable]
    public class PjEdgeBlendingBlackLevelLocation
    {
        #region [field]
        string _color = "0";
        int _interLocked;
        int _blackBorderWidth;
        int _freeShape;
        int _adjustmentPoints = 2;
        /// <summary>
        /// Both point arrays start as 33 zeros and both adjustment counts start at 2; the arrays
        /// are returned by reference, so writes through Points or PointsUnLink change this
        /// instance.
        /// </summary>
        double[] _points = new double[33];
        int _blackBorderWidthUnLink;
        int _adjustmentPointsUnLink = 2;
        double[] _pointsUnLink = Enumerable.Repeat((double)0, 33).ToArray();
        int _freeShapeUnLink;
        #endregion


        #region[property]
        public int InterLocked { get => _interLocked; set => _interLocked = value; }
        /// <summary>
        /// Null or empty input is stored as "0", and a null or empty field also reads as "0"; for
        /// example, setting Color to "" and then reading it returns "0".
        /// </summary>
        public string Color
        {
            get {
                if (string.IsNullOrEmpty(_color))
                    return "0";
                return _color;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    _color = "0";
                else
                    _color = value;
            }
        }
        public int BlackBorderWidth { get => _blackBorderWidth; set => _blackBorderWidth = value; }
        public int FreeShape { get => _freeShape; set => _freeShape = value; }
        public int AdjustmentPoints { get => _adjustmentPoints; set => _adjustmentPoints = value; }
        public double[] Points { get => _points; set => _points = value; }

        public int BlackBorderWidthUnLink { get => _blackBorderWidthUnLink; set => _blackBorderWidthUnLink = value; }
        public int AdjustmentPointsUnLink { get => _adjustmentPointsUnLink; set => _adjustmentPointsUnLink = value; }
        public double[] PointsUnLink { get => _pointsUnLink; set => _pointsUnLink = value; }
        public int FreeShapeUnLink { get => _freeShapeUnLink; set => _freeShapeUnLink = value; }
        #endregion



    }
}
