namespace LorviZa.Views.Pages.Contents
{
    /// <summary>
    /// Shape of a stored mask (MaskDataModel.type): the numbers ContentsMaskingAdjust's MaskType and
    /// the simulator masking window use for polygon, ellipse and image masks.
    /// </summary>
    public enum MaskAdjustShapeType
    {
        Polygon = 1,
        Ellipse = 2,
        Image = 3,
    }
}
