/*
 * Adjustment data extended with the detected reference points for distortion correction and a list
 * of LUT entries.
 */
using System;
using System.Collections.Generic;

namespace LorviZa.Model
{
    /// <summary>
    /// Inherits the id, name, project and path fields from AdjustData.
    /// </summary>
    [Serializable]
    public class WarpInitalCalibData : AdjustData
    {
        /// <summary>
        /// 歪み補正基準点情報リスト
        /// </summary>
        private List<DetectedPoint> _detectedPointList = new List<DetectedPoint>();

        /// <summary>
        /// 歪み補正基準点情報リスト
        /// </summary>
        public List<DetectedPoint> DetectedPointList
        {
            // The property has no setter, so callers edit this list in place.
            get { return this._detectedPointList; }
        }

        /// <summary>
        /// LUT情報リスト
        /// </summary>
        private List<LutInformation> _lutInfoList = new List<LutInformation>();

        /// <summary>
        /// LUT情報リスト
        /// </summary>
        public List<LutInformation> LutInfoList
        {
            // Like DetectedPointList, this list is created once and is changed only through its
            // own methods.
            get { return this._lutInfoList; }
        }
    }
}
