namespace LorviZa.Model
{
    /// <summary>
    /// PhotoImageのコンテンツ種別．
    /// </summary>
    public enum ImageTypes
    {
        /// <summary>
        /// BMP.
        /// </summary>
        BMP,

        /// <summary>
        /// JPEG.
        /// </summary>
        JPEG,

        /// <summary>
        /// NEF.
        /// </summary>
        NEF,

        /// <summary>
        /// other.
        /// </summary>
        OTHER
    }
}
