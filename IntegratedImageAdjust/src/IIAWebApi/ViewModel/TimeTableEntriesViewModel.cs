namespace IIAWebApi.ViewModel
{
    /// <summary>One playlist in a timetable, with its start and end time ("hh:mm:ss").</summary>
    public class TimeTableEntriesViewModel
    {
        public string playlistId { get; set; } = "";

        public string startTime { get; set; } = "";

        public string endTime { get; set; } = "";

        /// <summary>Passed on to the DB server as it came.</summary>
        public string repeat { get; set; }
    }
}
