/*
 * Has the fields of ContentAreaDetailViewModel minus configuration, so list entries omit the
 * projector and camera layout.
 */
using System.Collections.Generic;

namespace IIAWebApi.ViewModel
{
    /// <summary>One content area of the content-areas list.</summary>
    public class ContentAreaListViewModel
    {
        public string id { get; set; } = "";

        public string name { get; set; } = "";

        public string type { get; set; } = "";

        public List<string> displayDevices { get; set; } = new List<string>();

        public List<string> cameras { get; set; } = new List<string>();

        public string status { get; set; } = "";

        /// <summary>
        /// A plain string; this type fixes no time format.
        /// </summary>
        public string lastAdjustedAt { get; set; } = "";
    }
}
