using System.Collections.Generic;

namespace IIAWebApi.ViewModel
{
    /// <summary>Request that renames a playlist and replaces its contents.</summary>
    public class UpdatePlayListViewModel
    {
        public int projectId { get; set; }

        public string name { get; set; } = "";

        public List<PlayListItemViewModel> items { get; set; } = new List<PlayListItemViewModel>();
    }
}
