namespace LorviZa.ViewModels.Messager
{
    /// <summary>
    /// FmpOutput映像表示エリアとカメラの連携状態
    /// </summary>
    public class FmpOutLinkToContenArea
    {
        /// <summary>
        /// FmpOutputの ID
        /// </summary>
        public string FmpOutputId { get; set; }

        /// <summary>
        /// FmpのProjectorOutputの ID
        /// </summary>
        public string FmpPorjectorOutputId { get; set; }

        /// <summary>
        /// 映像表示エリアの ID
        /// </summary>
        public string ContentAreaId { get; set; }

        /// <summary>
        /// 連携状態
        /// true:連携
        /// false:解除
        /// </summary>
        public bool LinkTo;
    }
}
