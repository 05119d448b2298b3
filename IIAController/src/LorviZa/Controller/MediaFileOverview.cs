/*
 * A plain data holder describing one media content item: its identity and path, name and
 * description, duration, resolution text, pixel width and height, file size, frame rate and
 * content type.
 */
using LorviZa.Model;

namespace LorviZa.Controller
{
    public class MediaFileOverview
    {
        public MediaFileOverview()
        { 
        }

        public string ContentId { get; set; }

        public string ContentsPath { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public long Duration { get; set; }

        public string Resolution { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public long FileSize { get; set; }

        public int Fps { get; set; }

        public ContentsTypes ContentType { get; set; }
    }
}
