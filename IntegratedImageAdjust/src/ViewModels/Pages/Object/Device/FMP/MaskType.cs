namespace LorviZa.ViewModels.Pages.Object.Device.FMP;

/// <summary>
/// Kinds of the masks in the masking list (MaskModel.Type): 0 the edge line, 1 a polygon,
/// 2 an ellipse, 3 an image, 4 the default mask image underneath, as the masking view models
/// number them.
/// </summary>
public enum MaskType
{
    Line = 0,
    Polygon = 1,
    Ellipse = 2,
    Image = 3,
    Default = 4,
}
