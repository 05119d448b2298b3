namespace LorviZa.ViewModels.Common
{
    /// <summary>
    /// Values of ContentsOutlineObject.BindingStates the auto adjustment checks: 2 once the
    /// simulation mapping has been done, when a detection run is the second pass and keeps the
    /// black-level history (as the camera auto-adjust pages compare it).
    /// </summary>
    public static class BindingState
    {
        public const int BindingMappingSecondTime = 2;
    }
}
