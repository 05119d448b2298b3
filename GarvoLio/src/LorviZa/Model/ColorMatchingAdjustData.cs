/*
 * Wraps one set of colour matching values as adjustment data and can copy it without sharing those
 * values.
 */
using System;

namespace LorviZa.Model
{
    /// <summary>
    /// カラーマッチング調整データ
    /// </summary>
    [Serializable]
    public class ColorMatchingAdjustData : AdjustData
    {
        private ColorMatchingInformation _colorMatchingInfo = new ColorMatchingInformation();
        public ColorMatchingInformation ColorMatchingInfo
        {
            get { return _colorMatchingInfo; }
            set { _colorMatchingInfo = value; }
        }

        public ColorMatchingAdjustData DeepClone()
        {
            ColorMatchingAdjustData copy = (ColorMatchingAdjustData)this.MemberwiseClone();
            // Gives the copy its own values so edits to it don't reach the source, and a null
            // stays null.
            copy.ColorMatchingInfo = this.ColorMatchingInfo?.DeepClone();
            return copy;
        }
    }
}
