/*
 * Defines the masking sections of the JSON project file. Each PrjsListItem holds three sets of
 * them, and each set is made of a setting, a fixed-area, a free-shape and a bitmap block.
 */
using System;

namespace LorviZa.Model
{
    /// <summary>[screen number][screen type]</summary>
    [Serializable]
    public class PrjsMaskingSetting
    {
        /// <summary>
        /// Property casing varies here: mode, mask and qpd are lower case, next to Enhancement and
        /// Screen.
        /// </summary>
        public int mode { get; set; }
        public int Enhancement { get; set; }
        // 画像ファイル選択ID
        public int mask { get; set; }
        public int Screen { get; set; }
        public int qpd { get; set; }
    }

    /// <summary>[screen number][screen type]</summary>
    [Serializable]
    public class PrjsMaskingFixed
    {
        /// <summary>
        /// The fixed mask is given by CenterX/Y, Width and Height, with a blur value and an
        /// adjustment value for each of the four sides.
        /// </summary>
        public int CenterX { get; set; }
        public int CenterY { get; set; }
        public int Height { get; set; }
        public int Width { get; set; }
        public int LeftAreaBlur { get; set; }
        public int LeftAreaAdjustment { get; set; }
        public int RightAreaBlur { get; set; }
        public int RightAreaAdjustment { get; set; }
        public int UpperAreaBlur { get; set; }
        public int UpperAreaAdjustment { get; set; }
        public int LowerAreaBlur { get; set; }
        public int LowerAreaAdjustment { get; set; }
    }

    /// <summary>[screen number][screen type][0x00=left,0x01=right,0x02=upper,0x03=lower ]</summary>
    [Serializable]
    public class PrjsMaskingFree
    {
        /// <summary>
        /// Holds up to three shapes, each with a shape id, a point count and a double point array
        /// that starts null. Shapes 1 and 3 have blur values, shape 2 has none, and the block has a
        /// single Reverse value.
        /// </summary>
        public int Active1 { get; set; }
        public int Blur1 { get; set; }
        public int Active2 { get; set; }
        public int Active3 { get; set; }
        public int Blur3 { get; set; }
        public int Reverse { get; set; }
        public int ShapeID1 { get; set; }
        public int Adjustmentpoints1 { get; set; }
        public double[] Point1 { get; set; }
        public int ShapeID2 { get; set; }
        public int Adjustmentpoints2 { get; set; }
        public double[] Point2 { get; set; }
        public int ShapeID3 { get; set; }
        public int Adjustmentpoints3 { get; set; }
        public double[] Point3 { get; set; }
    }

    /// <summary> [screen number][screen type][0x00=left,0x01=right,0x02=upper,0x03=lower ] </summary>
    [Serializable]
    public class PrjsMaskingBitmap
    {
        /// <summary>
        /// A bitmap mask with one shape id, its X and Y values, an active flag and a reverse flag.
        /// </summary>
        public int Active { get; set; }
        public int ShapeID { get; set; }
        public int ShapeX { get; set; }
        public int ShapeY { get; set; }
        public int Reverse { get; set; }
    }
}
