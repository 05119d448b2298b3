namespace LorviZa.ViewModels.Contents
{
    /// <summary>
    /// Coordinate mode the geometry cursor buttons switch to (Coordinate): 1 the camera
    /// coordinates (攝影機座標), where each cursor is tied to its camera layout.
    /// </summary>
    public enum AdjustButtonClickMode
    {
        CameraLink = 1,
    }
}
