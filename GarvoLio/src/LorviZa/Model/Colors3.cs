/*
 * Holds red, green and blue entries, each split into separate R, G and B ints, plus a single White
 * int; all ten values start at 0.
 */
using System;

namespace LorviZa.Model
{
    [Serializable]
    public class Colors3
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
        /// <summary>
        /// White is one value, unlike the three-part entries above, so it has no R, G and B parts.
        /// </summary>
        private int _white;

        public int RedR { get => _redR; set => _redR = value; }
        public int RedG { get => _redG; set => _redG = value; }
        public int RedB { get => _redB; set => _redB = value; }
        public int GreenR { get => _greenR; set => _greenR = value; }
        public int GreenG { get => _greenG; set => _greenG = value; }
        public int GreenB { get => _greenB; set => _greenB = value; }
        public int BlueR { get => _blueR; set => _blueR = value; }
        public int BlueG { get => _blueG; set => _blueG = value; }
        public int BlueB { get => _blueB; set => _blueB = value; }
        public int White { get => _white; set => _white = value; }
    }
}
