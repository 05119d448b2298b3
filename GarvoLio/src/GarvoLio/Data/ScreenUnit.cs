/*
 * Picks whether screen size is given as width-height or aspect ratio.
 */
namespace GarvoLio.Data
{
    public enum ScreenUnit
    {
        Width_By_Height = 0,
        Aspect_Ratio = 1
    }
}
