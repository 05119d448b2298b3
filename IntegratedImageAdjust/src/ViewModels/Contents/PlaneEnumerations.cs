namespace LorviZa.ViewModels.Contents
{
    /// <summary>
    /// Projector command values used by the auto zoom/shift page (ContentAreaProjectorAutoZoomShiftPageViewModel).
    /// </summary>
    public static class PlaneEnumerations
    {
        /// <summary>
        /// valueIdx of "LENS ZOOM MOTOR TYPE" for a motorless manual zoom lens. The code shows no
        /// number for it: the next free value.
        /// </summary>
        public const int LENS_ZOOM_MANUAL_MOTORLESS = 1;

        /// <summary>
        /// Zoom speed commands (SendZoomCmd). The code shows no number for them.
        /// </summary>
        public enum LensZoomSpeed
        {
            WIDE_SPEED_7 = 0,
        }

        /// <summary>
        /// Color matching mode (SetColorMatchingMode). DEFAULT is 0, the mode GEOController sets after
        /// storing the current one.
        /// </summary>
        public enum COLOR_MATCHING
        {
            DEFAULT = 0,
        }
    }

    /// <summary>
    /// Projector lens values read back by the auto zoom/shift page.
    /// </summary>
    public static class BasePj
    {
        /// <summary>
        /// Zoom position (GetLensZoomCmd). DIRECT_ZOOM_MIN is 0, the absolute zoom the page sends
        /// before polling for it.
        /// </summary>
        public enum ZOOM_TPYE
        {
            DIRECT_ZOOM_MIN = 0,
        }
    }
}
