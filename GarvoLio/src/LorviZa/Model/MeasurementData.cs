/*
 * Serializable set of readings for five colours, black, red, green, blue and white, each with an
 * integer Y value and a pair of double coordinates, all starting at zero. The properties are
 * direct get/set over the fields with no range checks, and DeepClone returns a copy that shares no
 * state with the source.
 */
using System;

namespace LorviZa.Model
{
    [Serializable]
    public class MeasurementData
    {
        /// <summary>
        /// The Y values are int while the coordinates are double, so assigning a double reading to
        /// a Y property needs an explicit cast, which truncates toward zero: 12.9 is stored as 12.
        /// </summary>
        private int _blackY = 0;
        private double _blackCoordX = 0;
        private double _blackCoordY = 0;
        private int _redY = 0;
        private double _redCoordX = 0;
        private double _redCoordY = 0;
        private int _greenY = 0;
        private double _greenCoordX = 0;
        private double _greenCoordY = 0;
        private int _blueY = 0;
        private double _blueCoordX = 0;
        private double _blueCoordY = 0;
        private int _whiteY = 0;
        private double _whiteCoordX = 0;
        private double _whiteCoordY = 0;

        public int BlackY
        {
            get { return _blackY; }
            set { _blackY = value; }
        }
        public double BlackCoordX
        {
            get { return _blackCoordX; }
            set { _blackCoordX = value; }
        }
        public double BlackCoordY
        {
            get { return _blackCoordY; }
            set { _blackCoordY = value; }
        }
        public int RedY
        {
            get { return _redY; }
            set { _redY = value; }
        }
        public double RedCoordX
        {
            get { return _redCoordX; }
            set { _redCoordX = value; }
        }
        public double RedCoordY
        {
            get { return _redCoordY; }
            set { _redCoordY = value; }
        }
        public int GreenY
        {
            get { return _greenY; }
            set { _greenY = value; }
        }
        public double GreenCoordX
        {
            get { return _greenCoordX; }
            set { _greenCoordX = value; }
        }
        public double GreenCoordY
        {
            get { return _greenCoordY; }
            set { _greenCoordY = value; }
        }
        public int BlueY
        {
            get { return _blueY; }
            set { _blueY = value; }
        }
        public double BlueCoordX
        {
            get { return _blueCoordX; }
            set { _blueCoordX = value; }
        }
        public double BlueCoordY
        {
            get { return _blueCoordY; }
            set { _blueCoordY = value; }
        }
        public int WhiteY
        {
            get { return _whiteY; }
            set { _whiteY = value; }
        }
        public double WhiteCoordX
        {
            get { return _whiteCoordX; }
            set { _whiteCoordX = value; }
        }
        public double WhiteCoordY
        {
            get { return _whiteCoordY; }
            set { _whiteCoordY = value; }
        }

        /// <summary>
        /// ڈ‘•ژ‌‚جDeepCopy
        /// </summary>
        public MeasurementData DeepClone()
        {
            // MemberwiseClone gives a full copy because every field is a value type: setting
            // clone.RedY to 5 leaves the source's RedY unchanged. If a reference-type field were
            // added, both copies would share that object.
            return (MeasurementData)this.MemberwiseClone();
        }
    }
}
