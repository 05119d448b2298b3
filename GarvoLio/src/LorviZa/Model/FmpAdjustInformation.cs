/*
 * Keeps the adjustment histories of one FMP output, one per adjustment kind, with three slots each
 * for warp and mask bitmap.
 */
using System;

namespace LorviZa.Model
{
    /// <summary>
    /// FMP 出力の調整情報 (adjustment histories of one FMP output)
    /// </summary>
    [Serializable]
    public class FmpAdjustInformation
    {
        /// <summary>
        /// The three array slots start as null, unlike the single histories below, so each slot
        /// must be assigned before use.
        /// </summary>
        public AdjustHistory[] WarpHistoryList { get; set; } = new AdjustHistory[3];
        public AdjustHistory[] MaskBmpHistoryList { get; set; } = new AdjustHistory[3];
        public AdjustHistory MaskHistory { get; set; } = new AdjustHistory();
        public AdjustHistory EbHistory { get; set; } = new AdjustHistory();
        public AdjustHistory WbHistory { get; set; } = new AdjustHistory();
        public AdjustHistory CmHistory { get; set; } = new AdjustHistory();
        public AdjustHistory BlHistory { get; set; } = new AdjustHistory();
        public AdjustHistory UniHistory { get; set; } = new AdjustHistory();
    }
}
