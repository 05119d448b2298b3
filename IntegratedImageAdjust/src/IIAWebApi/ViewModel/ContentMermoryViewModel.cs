using LorviZa.Model;
using LorviZa.ViewModels.CMS.Playlist;

namespace IIAWebApi.ViewModel
{
    /// <summary>
    /// A media file registered in the program's CMS data: its media item and the image or video
    /// contents made from it. Model stays null when the registration failed.
    /// </summary>
    public class ContentMermoryViewModel
    {
        public MediaItemModel Model { get; set; }

        public ImageContents ImageContents { get; set; }

        public VideoContents VideoContents { get; set; }
    }
}
