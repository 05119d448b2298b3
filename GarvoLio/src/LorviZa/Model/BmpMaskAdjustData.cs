/*
 * Stores bitmap-mask adjustment data on top of AdjustData: a frame size starting at 0 and a list
 * of integer mask values.
 */
using System;
using System.Collections.Generic;
namespace LorviZa.Model
{
    /// <summary>
    /// Bmpマスク設定データ。
    /// </summary>
    [Serializable]
    public class BmpMaskAdjustData : AdjustData
    {
        private int _frameSize = 0;
        /// <summary>
        /// 枠サイズ。
        /// </summary>
        public int FrameSize
        {
            get { return _frameSize; }
            set { _frameSize = value; }
        }

        /// <summary>
        /// Get-only and starts empty, so callers fill or clear this list in place rather than
        /// replacing it.
        /// </summary>
        private List<int> _maskDataList = new List<int>();
        /// <summary>
        /// マスクデータリスト。
        /// </summary>
        public List<int> MaskDataList
        {
            get { return _maskDataList; }
        }
    }
}
