using System.Collections.Generic;

namespace IIAWebApi.ViewModel
{
    /// <summary>A playlist registered in the program's CMS data, as the web API reports it to the DB server.</summary>
    public class PlayListMermoryViewModel
    {
        public string id { get; set; } = "";

        public string name { get; set; } = "";

        public string aspectRatio { get; set; } = "";

        public int order { get; set; }

        public List<PlayListItemViewModel> items { get; set; } = new List<PlayListItemViewModel>();
    }
}
