/*
 * Holds a color unevenness correction result as a raw info handle plus its color matching tag.
 */
using System;

namespace LorviZa.Service
{
    public class IIAColorData
    {
        /// <summary>
        /// 色ムラ補正情報
        /// </summary>
        private IntPtr _iRmiaGeoColorInfo = System.IntPtr.Zero; // 色ムラ情報
        /// <summary>
        /// Starts at IntPtr.Zero and is never created or freed here, so the code that assigns the
        /// handle owns it.
        /// </summary>
        public IntPtr IRmiaGeoColorInfo
        {
            get { return _iRmiaGeoColorInfo; }
            set { _iRmiaGeoColorInfo = value; }
        }

        /// <summary>
        /// 色ムラ補正タグ
        /// </summary>
        private RmiaGeoColorMatchingTag _colorMatchingTag;  // 色ムラ補正情報 Tag
        public RmiaGeoColorMatchingTag ColorMatchingTag
        {
            get { return _colorMatchingTag; }
            set { _colorMatchingTag = value; }
        }
    }
}
