/*
 * Holds the mask display options: line width, marker, flip, enable and QPD values. Every field is
 * an int or a bool, so the memberwise copy in DeepClone is complete and independent.
 */
using System;

namespace LorviZa.Model
{
    [Serializable]
    public class MaskSetting
    {
        #region [field]

        int _lineWidth = 3;
        bool _enable = false;
        bool _marker = true;
        bool _qpd;
        /// <summary>
        /// Both flip factors start at 1, the enable flag starts false and the marker flag starts
        /// true, so a new instance is disabled but shows markers.
        /// </summary>
        int _flipX = 1;
        int _flipY = 1;
        #endregion

        #region [property]
        /// <summary> QPDマーカー：水平線 幅 unit -> dot </summary>
        public int LineWidth { get => _lineWidth; set => _lineWidth = value; }
        /// <summary> QPDマーカー：水平線・垂直線 表示 有効/無効 </summary>
        public bool Marker { get => _marker; set => _marker = value; }
        /// <summary> FLIP X </summary>
        public int FlipX { get => _flipX; set => _flipX = value; }
        /// <summary> FLIP Y </summary>
        public int FlipY { get => _flipY; set => _flipY = value; }

        public bool Enable { get => _enable; set => _enable = value; }
        public bool QPD { get => _qpd; set => _qpd = value; }
        #endregion

        #region [method]
        public MaskSetting DeepClone()
        {
            return (MaskSetting)this.MemberwiseClone();
        }
        #endregion

    }
}
