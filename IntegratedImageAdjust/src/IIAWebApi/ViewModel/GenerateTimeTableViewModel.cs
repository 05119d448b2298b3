using System.Collections.Generic;

namespace IIAWebApi.ViewModel
{
    /// <summary>Request that creates a timetable: its name, tag colour and playlists.</summary>
    public class GenerateTimeTableViewModel
    {
        public string name { get; set; } = "";

        public string tagColor { get; set; } = "";

        public List<TimeTableEntriesViewModel> entries { get; set; } = new List<TimeTableEntriesViewModel>();
    }
}
