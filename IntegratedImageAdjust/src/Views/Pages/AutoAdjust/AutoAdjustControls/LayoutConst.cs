namespace LorviZa.Views.Pages.AutoAdjust.AutoAdjustControls
{
    /// <summary>
    /// Values of the layout rectangles of the camera layout window: the tile size, the orientation
    /// names and the int codes the window and RectLayout pass to each other.
    /// </summary>
    public static class LayoutConst
    {
        /// <summary>Size of one projector tile in landscape (swapped in portrait).</summary>
        public const double DEFAULTWIDTH = 1920;
        public const double DEFAULTHEIGH = 1080;

        /// <summary>Orientation names the camera layout window sends.</summary>
        public const string LANDSCAPE = "LandScape";
        public const string PORTRAIT = "Portrait";

        /// <summary>
        /// Kind of rectangle: projector tiles are WIDE (1) or PICK_UP (3); camera areas are
        /// TRACKING (2) or PERSON_CENTERED_TRACKING (4).
        /// </summary>
        public enum LayoutType
        {
            NONE = 0,
            WIDE = 1,
            TRACKING = 2,
            PICK_UP = 3,
            PERSON_CENTERED_TRACKING = 4,
        }

        /// <summary>
        /// How camera areas are arranged: -1 a single camera, 0 stacked by height, 1 side by side.
        /// </summary>
        public enum ArrangementMode
        {
            NONE_BOTH = -1,
            HEIGHT = 0,
            WIDTH = 1,
        }

        /// <summary>Thumb being dragged: -1 none, 0 left, 1 top, 2 right, 3 bottom.</summary>
        public enum ThumbMoveSide
        {
            None = -1,
            LeftThumb = 0,
            TopThumb = 1,
            RightThumb = 2,
            BottomThumb = 3,
        }
    }
}
