/*
 * Holds one line mask: an availability flag plus start and end points as System.Drawing.PointF
 * values.
 */
using System;
using System.Drawing;

namespace LorviZa.Model
{
    /// <summary>
    /// 線形マスキングデータクラス
    /// </summary>
    [Serializable]
    public class LineMaskData
    {
        /// <summary>
        /// Liteバージョンなどのため、線形マスキングが使用できない場合true、使用できる場合false
        /// </summary>
        public bool Available
        {
            get
            {
                return _available;
            }
            set
            {
                _available = value;
            }
        }
        /// <summary>
        /// 始点のポジション
        /// </summary>
        public PointF StartPos
        {
            get
            {
                // PointF is a struct, so StartPos and EndPos return copies. To move a point,
                // assign a new PointF rather than changing X or Y on the returned value.
                return _startPos;
            }
            set
            {
                _startPos = value;
            }
        }
        /// <summary>
        /// 終点のポジション
        /// </summary>
        public PointF EndPos
        {
            get
            {
                return _endPos;
            }
            set
            {
                _endPos = value;
            }
        }

        /// <summary>
        /// A new instance has Available false and both points at (0,0).
        /// </summary>
        private bool _available;
        private PointF _startPos;
        private PointF _endPos;
    }
}
