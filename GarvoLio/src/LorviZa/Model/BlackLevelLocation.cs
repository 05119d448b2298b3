/*
 * Describes one black-level area: interlock, border, shape and mode settings, solid and brightness
 * RGB values, a fixed 33-float point array, four IIAPoint lists and layout flags. DeepClone is the
 * only method. It copies every field, then gives the clone its own lists and array, so edits to
 * the clone's points leave the original untouched. The collections are getter-only, so only
 * DeepClone, working through the private fields, replaces them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorviZa.Model
{
    [Serializable]
    public class BlackLevelLocation
    {
        private int _interLocked = 0;
        public int InterLocked
        {
            get { return _interLocked; }
            set { _interLocked = value; }
        }

        private string _color = string.Empty;
        public string Color
        {
            get { return _color; }
            set { _color = value; }
        }

        private int _blackBorderWidth = 0;
        public int BlackBorderWidth
        {
            get { return _blackBorderWidth; }
            set { _blackBorderWidth = value; }
        }

        private int _freeShape = 0;
        public int FreeShape
        {
            get { return _freeShape; }
            set { _freeShape = value; }
        }

        private int _adjustmentPoints = 0;
        public int AdjustmentPoints
        {
            get { return _adjustmentPoints; }
            set { _adjustmentPoints = value; }
        }

        /// <summary>
        /// Fixed at 33 floats, all 0 at first. The getter returns the live array, so writes through
        /// Points change this instance, and an index outside 0 to 32 throws
        /// IndexOutOfRangeException.
        /// </summary>
        private float[] _points = new float[33];
        public float[] Points
        {
            get { return _points; }
        }

        /// <summary>
        /// A plain string field that is not generated here, so a new location has an empty Guid
        /// until a caller sets one.
        /// </summary>
        private string _guid = string.Empty;
        public string Guid
        {
            get { return _guid; }
            set { _guid = value; }
        }
        private int _polygonType = 0;
        public int PolygonType
        {
            get { return _polygonType; }
            set { _polygonType = value; }
        }

        private int _zindex = 0;
        public int Zindex
        {
            get { return _zindex; }
            set { _zindex = value; }
        }

        private int _countIndex = 0;
        public int CountIndex
        {
            get { return _countIndex; }
            set { _countIndex = value; }
        }

        private int _mode = 0;
        public int Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        /// <summary>
        /// The solid and brightness RGB values are plain ints with no range check, so any integer
        /// is stored.
        /// </summary>
        private int _solidPolygonRed = 0;
        public int SolidPolygonRed
        {
            get { return _solidPolygonRed; }
            set { _solidPolygonRed = value; }
        }

        private int _solidPolygonGreen = 0;
        public int SolidPolygonGreen
        {
            get { return _solidPolygonGreen; }
            set { _solidPolygonGreen = value; }
        }

        private int _solidPolygonBlue = 0;
        public int SolidPolygonBlue
        {
            get { return _solidPolygonBlue; }
            set { _solidPolygonBlue = value; }
        }

        private int _brightnessPolygonRed = 0;
        public int BrightnessPolygonRed
        {
            get { return _brightnessPolygonRed; }
            set { _brightnessPolygonRed = value; }
        }

        private int _brightnessPolygonGreen = 0;
        public int BrightnessPolygonGreen
        {
            get { return _brightnessPolygonGreen; }
            set { _brightnessPolygonGreen = value; }
        }

        private int _brightnessPolygonBlue = 0;
        public int BrightnessPolygonBlue
        {
            get { return _brightnessPolygonBlue; }
            set { _brightnessPolygonBlue = value; }
        }

        private int _filteringMethod = 0;
        public int FilteringMethod
        {
            get { return _filteringMethod; }
            set { _filteringMethod = value; }
        }

        private int _strength = 0;
        public int Strength
        {
            get { return _strength; }
            set { _strength = value; }
        }

        private List<IIAPoint> _pointCollection = new List<IIAPoint>();
        public List<IIAPoint> PointCollection
        {
            get { return _pointCollection; }
        }


        /// <summary>
        /// The Ori lists sit beside the working lists, and nothing here copies between them, so
        /// callers must keep them in step.
        /// </summary>
        private List<IIAPoint> _pointCollectionOri = new List<IIAPoint>();
        public List<IIAPoint> PointCollectionOri
        {
            get { return _pointCollectionOri; }
        }

        private List<IIAPoint> _contrlPointCollection = new List<IIAPoint>();
        public List<IIAPoint> ContrlPointCollection
        {
            get { return _contrlPointCollection; }
        }

        private List<IIAPoint> _contrlPointCollectionOri = new List<IIAPoint>();
        public List<IIAPoint> ContrlPointCollectionOri
        {
            get { return _contrlPointCollectionOri; }
        }

        private bool _selected = false;
        public bool Selected
        {
            get { return _selected; }
            set { _selected = value; }
        }

        /// <summary>
        /// IsSolidLinked and IsBrightnessLinked are only flags; setting one does not change the RGB
        /// values above.
        /// </summary>
        private bool _isSolidLinked = false;
        public bool IsSolidLinked
        {
            get { return _isSolidLinked; }
            set { _isSolidLinked = value; }
        }

        private bool _isBrightnessLinked = false;
        public bool IsBrightnessLinked
        {
            get { return _isBrightnessLinked; }
            set { _isBrightnessLinked = value; }
        }

        
        private double _left = 0;

        public double Left
        {
            get { return _left; }
            set { _left = value; }
        }

        private double _top = 0;

        public double Top
        {
            get { return _top; }
            set { _top = value; }
        }

        /// <summary>
        /// Starts true, unlike the other flags here, which start false.
        /// </summary>
        private bool _isChecked = true;

        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; }
        }

        /// <summary>
        /// MemberwiseClone first copies every field, including the value fields and the strings,
        /// which are immutable. At that point the list and array fields still point at this
        /// instance's objects, so the next lines replace them. Without that step, adding a point to
        /// the clone would also add it to the original.
        /// </summary>
        public BlackLevelLocation DeepClone()
        {
            BlackLevelLocation obj = (BlackLevelLocation)MemberwiseClone();

            // Each list is rebuilt from the DeepClone of every element, in the same order. For
            // example, a location with two points yields a clone whose list holds two new points;
            // adding a third to the clone leaves the original at two. A null element would throw
            // NullReferenceException here.
            obj._pointCollection = new List<IIAPoint>(from n in _pointCollection select n.DeepClone());
            obj._pointCollectionOri = new List<IIAPoint>(from n in _pointCollectionOri select n.DeepClone());

            obj._contrlPointCollection = new List<IIAPoint>(from n in _contrlPointCollection select n.DeepClone());
            obj._contrlPointCollectionOri = new List<IIAPoint>(from n in _contrlPointCollectionOri select n.DeepClone());

            // _points is copied too, so the clone has its own float array.
            obj._points = (float[])_points.Clone();
            return obj;
        }
    }
}
