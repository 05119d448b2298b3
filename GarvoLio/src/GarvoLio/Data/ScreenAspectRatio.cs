/*
 * Lists three screen aspect ratios as fixed values zero to two.
 */
namespace GarvoLio.Data
{
    public enum ScreenAspectRatio
    {
        Sixteen_Nine = 0,
        Sixteen_Ten = 1,
        Four_Three = 2
    }
}
