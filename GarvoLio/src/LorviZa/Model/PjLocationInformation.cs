using System;

namespace LorviZa.Model
{
    /// <summary>
    /// ژqƒfƒoƒCƒX‚جƒvƒچƒWƒFƒNƒ^‚جر”چs”ڈî•ٌ
    /// </summary>
    [Serializable]
    public class PjLocationInformation
    {
        /// <summary>
        /// ƒvƒچƒWƒFƒNƒ^“à‚جژqƒvƒچƒWƒFƒNƒ^”شچ†
        /// </summary>
        public int Pj { get; set; }
        /// <summary>
        /// ٹi”[‚·‚éƒOƒŒƒbƒh‚جچs”شچ†
        /// </summary>
        public int RowIndex { get; set; }
        /// <summary>
        /// ٹi”[‚·‚éƒOƒŒƒbƒh‚جگ””شچ†
        /// </summary>
        public int ColIndex { get; set; }
        /// <summary>
        /// ٹi”[گو‚جچs”
        /// </summary>
        public int RowSpan { get; set; }
    }
}
