/*
 * BITMAP starts null, and WIDTH, HEIGHT, METHOD and SIZE have no link to its contents.
 */
using System;

namespace LorviZa.Model
{
    [Serializable]
    public class PrjsMaskingBitmap
    {
        public int WIDTH { get; set; } = 0;
        public int HEIGHT { get; set; } = 0;
        public int METHOD { get; set; } = 0;
        public int SIZE { get; set; } = 0;
        public PrjsMaskingBitmapData BITMAP { get; set; } = null;
    }
}
