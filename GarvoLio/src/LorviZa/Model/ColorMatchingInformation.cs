/*
 * Holds the colour matching gains of one output: a 3-colour set for red, green and blue, and a
 * 7-colour set that adds cyan, magenta, yellow and white, plus a load flag and a mode. Every gain
 * starts at 255, the top of its 0-255 range.
 */
using System;

namespace LorviZa.Model
{
    /// <summary>
    /// カラーマッチング値 (3-colour and 7-colour gains, 0-255)
    /// </summary>
    [Serializable]
    public class ColorMatchingInformation
    {
        /// <summary> Edits are applied only once the values have been loaded </summary>
        public bool Isload { get; set; }
        public int ColorMatchingMode { get; set; }
        public int RedR { get; set; } = 255;
        public int RedG { get; set; } = 255;
        public int RedB { get; set; } = 255;
        public int GreenR { get; set; } = 255;
        public int GreenG { get; set; } = 255;
        public int GreenB { get; set; } = 255;
        public int BlueR { get; set; } = 255;
        public int BlueG { get; set; } = 255;
        public int BlueB { get; set; } = 255;
        /// <summary>
        /// The suffix 7 marks the red, green and blue entries of the 7-colour set, kept apart from
        /// the 3-colour entries above.
        /// </summary>
        public int RedR7 { get; set; } = 255;
        public int RedG7 { get; set; } = 255;
        public int RedB7 { get; set; } = 255;
        public int GreenR7 { get; set; } = 255;
        public int GreenG7 { get; set; } = 255;
        public int GreenB7 { get; set; } = 255;
        public int BlueR7 { get; set; } = 255;
        public int BlueG7 { get; set; } = 255;
        public int BlueB7 { get; set; } = 255;
        public int CyanR { get; set; } = 255;
        public int CyanG { get; set; } = 255;
        public int CyanB { get; set; } = 255;
        public int MagentaR { get; set; } = 255;
        public int MagentaG { get; set; } = 255;
        public int MagentaB { get; set; } = 255;
        public int YellowR { get; set; } = 255;
        public int YellowG { get; set; } = 255;
        public int YellowB { get; set; } = 255;
        public int WhiteR { get; set; } = 255;
        public int WhiteG { get; set; } = 255;
        public int WhiteB { get; set; } = 255;
        /// <summary>
        /// White is a separate value from WhiteR, WhiteG and WhiteB, and it also defaults to 255.
        /// </summary>
        public int White { get; set; } = 255;

        /// <summary>
        /// A shallow copy is already a full copy, because every property is an int or a bool.
        /// </summary>
        public ColorMatchingInformation DeepClone()
        {
            return (ColorMatchingInformation)this.MemberwiseClone();
        }
    }
}
