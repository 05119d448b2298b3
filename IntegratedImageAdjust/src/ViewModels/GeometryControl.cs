namespace LorviZa.ViewModels
{
    /// <summary>
    /// State shared by the geometry tree: GeometryLeftViewModel sets _isUpdatingNode when it starts
    /// updating the tree nodes' device connection status.
    /// </summary>
    public static class GeometryControl
    {
        public static bool _isUpdatingNode;
    }
}
