/*
 * Holds seven color entries (red, green, blue, cyan, magenta, yellow and white), each split into
 * R, G and B ints. That gives 21 fields, and all of them start at 0. DeepClone returns a separate
 * object holding the same 21 values.
 */
using System;

namespace LorviZa.Model
{
    [Serializable]
    public class Colors7
    {
        private int _redR;
        private int _redG;
        private int _redB;
        private int _greenR;
        private int _greenG;
        private int _greenB;
        private int _blueR;
        private int _blueG;
        private int _blueB;
        private int _cyanR;
        private int _cyanG;
        private int _cyanB;
        private int _magentaR;
        private int _magentaG;
        private int _magentaB;
        private int _yellowR;
        private int _yellowG;
        private int _yellowB;
        /// <summary>
        /// White here has R, G and B parts, unlike Colors3, where White is a single int.
        /// </summary>
        private int _whiteR;
        private int _whiteG;
        private int _whiteB;

        public int RedR { get => _redR; set => _redR = value; }
        public int RedG { get => _redG; set => _redG = value; }
        public int RedB { get => _redB; set => _redB = value; }
        public int GreenR { get => _greenR; set => _greenR = value; }
        public int GreenG { get => _greenG; set => _greenG = value; }
        public int GreenB { get => _greenB; set => _greenB = value; }
        public int BlueR { get => _blueR; set => _blueR = value; }
        public int BlueG { get => _blueG; set => _blueG = value; }
        public int BlueB { get => _blueB; set => _blueB = value; }
        public int CyanR { get => _cyanR; set => _cyanR = value; }
        public int CyanG { get => _cyanG; set => _cyanG = value; }
        public int CyanB { get => _cyanB; set => _cyanB = value; }
        public int MagentaR { get => _magentaR; set => _magentaR = value; }
        public int MagentaG { get => _magentaG; set => _magentaG = value; }
        public int MagentaB { get => _magentaB; set => _magentaB = value; }
        public int YellowR { get => _yellowR; set => _yellowR = value; }
        public int YellowG { get => _yellowG; set => _yellowG = value; }
        public int YellowB { get => _yellowB; set => _yellowB = value; }
        public int WhiteR { get => _whiteR; set => _whiteR = value; }
        public int WhiteG { get => _whiteG; set => _whiteG = value; }
        public int WhiteB { get => _whiteB; set => _whiteB = value; }

        /// <summary>
        /// MemberwiseClone gives a full copy here because every field is an int. A reference-type
        /// field added later would be shared between original and copy unless it were copied
        /// separately in this method.
        /// </summary>
        public Colors7 DeepClone()
        {
            return (Colors7)this.MemberwiseClone();
        }
    }
}
