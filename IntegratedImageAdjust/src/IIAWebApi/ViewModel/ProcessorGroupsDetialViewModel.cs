using System.Collections.Generic;

namespace IIAWebApi.ViewModel
{
    /// <summary>A media processor group with its media processors.</summary>
    public class ProcessorGroupsDetialViewModel
    {
        public string id { get; set; }

        public string name { get; set; }

        public List<MediaProcessorsViewModel> mediaProcessors { get; set; } = new List<MediaProcessorsViewModel>();
    }
}
