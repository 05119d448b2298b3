namespace LorviZa.Views.Pages.Projector
{
    public partial class ProjectorPicture
    {
        /// <summary>
        /// Display device of the projector (view model's DisplayDevice), which decides the colour
        /// temperature presets offered. Written from its callers; values in declaration order.
        /// </summary>
        private enum DisplayDevice
        {
            AWXGA,
            AWUXGA,
            DZF700,
        }
    }
}
