namespace LorviZa.ViewModels.Projector
{
    /// <summary>
    /// 固定のマスクの ID（名前がそのままマスクの Guid になる）
    /// </summary>
    public enum MaskGuid
    {
        /// <summary>
        /// 既定のマスク
        /// </summary>
        Default,
        /// <summary>
        /// 線マスク
        /// </summary>
        Line,
    }
}
