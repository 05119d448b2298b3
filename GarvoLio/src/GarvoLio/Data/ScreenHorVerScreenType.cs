/*
 * Describes a screen's curvature as flat, concave or convex.
 */
namespace GarvoLio.Data
{
    public enum ScreenHorVerScreenType
    {
        Flat = 0,
        Concave = 1,
        Convex = 2,
    }
}
