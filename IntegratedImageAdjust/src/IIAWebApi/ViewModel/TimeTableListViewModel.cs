using System.Collections.Generic;

namespace IIAWebApi.ViewModel
{
    /// <summary>A timetable of the timetables list, with its playlists.</summary>
    public class TimeTableListViewModel
    {
        public string id { get; set; }

        public string name { get; set; }

        public List<TimeTableEntriesViewModel> entries { get; set; } = new List<TimeTableEntriesViewModel>();
    }
}
