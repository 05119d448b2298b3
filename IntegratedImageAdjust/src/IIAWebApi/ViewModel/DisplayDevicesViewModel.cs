/*
 * One type covers both projectors and media processors; outputs holds plain strings while
 * fmpOutPutList holds structured FmpOutPuts records.
 */
using System.Collections.Generic;

namespace IIAWebApi.ViewModel
{
    /// <summary>One projector or media processor of the display-devices list.</summary>
    public class DisplayDevicesViewModel
    {
        public string id { get; set; } = "";

        public string type { get; set; } = "";

        public string model { get; set; } = "";

        public string ipAddress { get; set; } = "";

        /// <summary>
        /// Unsigned, so negative ports cannot be held.
        /// </summary>
        public uint port { get; set; }

        public string status { get; set; } = "";

        /// <summary>
        /// A separate int, not derived from either list, so it can disagree with them.
        /// </summary>
        public int outputCount { get; set; }

        public List<string> outputs { get; set; } = new List<string>();

        public List<FmpOutPuts> fmpOutPutList { get; set; } = new List<FmpOutPuts>();
    }
}
