/*
 * Each item gives contentId, order and duration; order is its own field, apart from the item's
 * position in the list.
 */
using System.Collections.Generic;

namespace IIAWebApi.ViewModel
{
    /// <summary>Request that creates a playlist from contents.</summary>
    public class GeneratePlayListViewModel
    {
        public int projectId { get; set; }

        public string name { get; set; } = "";

        public string aspectRatio { get; set; } = "";

        public List<PlayListItemViewModel> items { get; set; } = new List<PlayListItemViewModel>();
    }
}
