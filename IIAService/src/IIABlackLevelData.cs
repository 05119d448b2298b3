/*
 * Carries a black level correction result: a raw black level info handle plus the edge blend
 * setting, location, inside and outside brightness tags and a black level location tag, all as
 * plain get/set properties.
 */
using System;

namespace LorviZa.Service
{
    public class IIABlackLevelData
    {
        /// <summary>
        /// 黒色補正情報
        /// </summary>
        private IntPtr _iRmiaGeoBlackLevelInfo = System.IntPtr.Zero; // BlackLevel情報
        /// <summary>
        /// Starts at IntPtr.Zero. This class neither creates nor frees the handle, so the code that
        /// sets it owns its lifetime.
        /// </summary>
        public IntPtr IRmiaGeoBlackLevelInfo
        {
            get { return _iRmiaGeoBlackLevelInfo; }
            set { _iRmiaGeoBlackLevelInfo = value; }
        }

        /// <summary>
        /// 色合わせタグ
        /// </summary>
        private RmiaGeoEdgeBlendSettingTag _eBSettingTag;
        /// <summary>
        /// Each tag is stored and returned as given, and no consistency between the tags is checked
        /// here.
        /// </summary>
        public RmiaGeoEdgeBlendSettingTag EBSettingTag
        {
            get { return _eBSettingTag; }
            set { _eBSettingTag = value; }
        }
        private RmiaGeoEdgeBlendLocationTag _eBLocationTag;
        public RmiaGeoEdgeBlendLocationTag EBLocationTag
        {
            get { return _eBLocationTag; }
            set { _eBLocationTag = value; }
        }
        private RmiaGeoEdgeBlendBrightInsideTag _eBBrightInsideTag;
        public RmiaGeoEdgeBlendBrightInsideTag EBBrightInsideTag
        {
            get { return _eBBrightInsideTag; }
            set { _eBBrightInsideTag = value; }
        }
        private RmiaGeoEdgeBlendBrightOutsideTag _eBBrightOutsideTag;
        public RmiaGeoEdgeBlendBrightOutsideTag EBBrightOutsideTag
        {
            get { return _eBBrightOutsideTag; }
            set { _eBBrightOutsideTag = value; }
        }
        private RmiaGeoBlackLevelLocationTag _bLLocationTag;
        public RmiaGeoBlackLevelLocationTag BLLocationTag
        {
            get { return _bLLocationTag; }
            set { _bLLocationTag = value; }
        }
    }
}
