namespace IIA.WebApi.DataModel
{
    /// <summary>Body of a DB server request that links a playlist into a timetable.</summary>
    public class TimeTablePlayListLinkDataModel
    {
        public string timeTableId { get; set; }

        public string playListId { get; set; }

        public string startTime { get; set; }

        public string endTime { get; set; }

        public string insertUserId { get; set; }

        public string updateUserId { get; set; }

        public string repeat { get; set; }
    }
}
