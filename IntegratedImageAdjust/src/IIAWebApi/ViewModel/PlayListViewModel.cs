using System.Collections.Generic;

namespace IIAWebApi.ViewModel
{
    /// <summary>A playlist returned by the web API: its id, name, aspect ratio and contents.</summary>
    public class PlayListViewModel
    {
        public string id { get; set; } = "";

        public string name { get; set; } = "";

        public string aspectRatio { get; set; } = "";

        public List<PlayListItemViewModel> items { get; set; } = new List<PlayListItemViewModel>();
    }
}
