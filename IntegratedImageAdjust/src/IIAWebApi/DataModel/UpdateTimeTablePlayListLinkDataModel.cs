namespace IIA.WebApi.DataModel
{
    /// <summary>Body of a DB server request that changes a playlist link of a timetable.</summary>
    public class UpdateTimeTablePlayListLinkDataModel
    {
        public string timeTableId { get; set; }

        public string playListId { get; set; }

        public string startTime { get; set; }

        public string endTime { get; set; }

        public string updateUserId { get; set; }
    }
}
