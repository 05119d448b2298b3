namespace LorviZa.ViewModels.Contents
{
    /// <summary>
    /// Coordinate system of the geometry cursors (Coordinate, CoordinateIdx): 0 the projector
    /// coordinates the cursors start in (投影機座標).
    /// </summary>
    public enum CoordinateTypes
    {
        Original = 0,
    }
}
