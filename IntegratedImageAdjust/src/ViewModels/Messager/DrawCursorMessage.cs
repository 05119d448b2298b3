/*
 * Carries what is needed to draw a cursor on a camera view: the camera, coordinate type, cursor
 * rectangle, image, screen and insert types, horizontal and vertical cursor counts, and flags for
 * showing the cursor and grid, resetting, initialising and stitched images.
 */
using LorviZa.Model;
using LorviZa.Utilities;
using System.Windows;

namespace LorviZa.ViewModels.Messager
{
    public class DrawCursorMessage
    {
        public int CameraId { get; set; }

        public ContourUtil.CoordinatesType CoordinateType { get; set; }

        public Rect CursorRange { get; set; }

        public string? ShowImage { get; set; }

        public ScreenTypes ScreenType { get; set; }

        public int CursorHorNum { get; set; }

        public int CursorVerNum { get; set; }

        public bool ShowCursor { get; set; }

        public bool ShowGrid { get; set; }

        public bool ResetCursor { get; set; }

        public bool Init { get; set; }

        public bool IsStitchedImage { get; set; }

        public string ContentID { get; set; }

        public InsertType InsertType { get; set; }
    }
}
