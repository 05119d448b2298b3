/*
 * Chooses which transform part to refresh, or all; None is zero.
 */
namespace LorviZa.View3D
{
    public enum RefreshConfigType
    {
        None = 0,
        All,
        Position,
        Rotation,
        Scale,
    }
}
