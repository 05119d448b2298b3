namespace LorviZa.Views.Pages.Contents
{
    public partial class ContentsCursorPanel
    {
        /// <summary>
        /// Camera layout of the content area (LayoutType) for geoinfo.txt: 0 no convergence, 1 with
        /// overlap, as SimFmpContentsCursorFloatingWindow writes the same project type.
        /// </summary>
        private enum PJLayoutType
        {
            NoConverge = 0,
            WithOverlapped = 1,
        }

        private static class FmpCursor
        {
            /// <summary>
            /// Cursor grid colour written after the grid type in geoinfo.txt: 0 for a 2x2 grid and 1
            /// for larger grids, as SimFmpContentsCursorFloatingWindow writes them.
            /// </summary>
            public enum GridType
            {
                red = 0,
                lightblue = 1,
            }
        }

        private static class Constants
        {
            /// <summary>
            /// Guide shown with the cursors (ShowGuideLine/ShowGuide type): 0 turns the outer frame
            /// on, 2 clears the cursors, as the simulator cursor window reads the same numbers.
            /// </summary>
            public enum ShowGuideType
            {
                Wall = 0,
                Clear = 2,
            }
        }
    }
}
