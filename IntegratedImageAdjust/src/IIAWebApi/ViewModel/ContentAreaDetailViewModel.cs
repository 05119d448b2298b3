/*
 * Has the fields of ContentAreaListViewModel plus the nested configuration; each starts empty or
 * as a new object, so a detail serialises without nulls.
 */
using System.Collections.Generic;

namespace IIAWebApi.ViewModel
{
    /// <summary>A content area with its projector and camera layout.</summary>
    public class ContentAreaDetailViewModel
    {
        public string id { get; set; } = "";

        public string name { get; set; } = "";

        public string type { get; set; } = "";

        public ConfigurationViewModel configuration { get; set; } = new ConfigurationViewModel();

        /// <summary>
        /// Devices and cameras are plain string lists, not full device objects.
        /// </summary>
        public List<string> displayDevices { get; set; } = new List<string>();

        public List<string> cameras { get; set; } = new List<string>();

        public string status { get; set; } = "";

        public string lastAdjustedAt { get; set; } = "";
    }
}
