namespace IIA.WebApi.DataModel
{
    /// <summary>Body of a DB server request that adds a schedule (a date for a daily one, dates for a repeated one).</summary>
    public class ScheduleDataModel
    {
        public string scheduleId { get; set; }

        public string scheduleName { get; set; }

        public string timeTableId { get; set; }

        public string scheduleType { get; set; }

        public string scheduleDate { get; set; }

        public string scheduleStartDate { get; set; }

        public string scheduleEndDate { get; set; }

        public string insertUserId { get; set; }

        public string updateUserId { get; set; }
    }
}
