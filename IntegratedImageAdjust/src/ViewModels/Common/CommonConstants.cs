namespace LorviZa.ViewModels.Common
{
    /// <summary>
    /// Limits the object pages pass when picking and copying an image: 8192 pixels on each side,
    /// the same default the image file helpers use.
    /// </summary>
    public static class CommonConstants
    {
        public const int IntWidth8192 = 8192;
        public const int IntHeight8192 = 8192;
    }
}
