using IIA.WebApi.DataModel;

namespace IIAWebApi.ViewModel
{
    /// <summary>
    /// One row of a project on the DB server, as ImportProject reads it: a content of a playlist,
    /// with the playlist and the content when the server sends them.
    /// </summary>
    public class ImportProjectVewModel
    {
        public string playlistId { get; set; }

        public PlayListsDataModel playlist { get; set; }

        public string contentId { get; set; }

        public ContentsDataModel content { get; set; }

        public string duration { get; set; }
    }
}
