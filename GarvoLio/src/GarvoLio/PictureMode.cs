namespace GarvoLio
{
    /// <summary>
    /// 图像模式
    /// </summary>
    public enum PictureMode
    {
        /// <summary>
        /// Numbers are set explicitly, so renumbering changes each mode's integer value.
        /// </summary>
        NATURAL = 0, // 真实
        STANDARD = 1, // 标准
        DYNAMIC = 2, // 动态
        CINEMA = 3, // 影院
        GRAPHIC = 4, // 图形
        DICOM = 5, // 医疗
        REC709 = 6, //彩色数字高清电视制式标准2
    }
}
