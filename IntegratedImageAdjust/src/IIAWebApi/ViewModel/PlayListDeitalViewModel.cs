using System.Collections.Generic;

namespace IIAWebApi.ViewModel
{
    /// <summary>A playlist with its contents, returned by the web API.</summary>
    public class PlayListDeitalViewModel
    {
        public string name { get; set; }

        public List<PlayListItemViewModel> items { get; set; } = new List<PlayListItemViewModel>();
    }
}
