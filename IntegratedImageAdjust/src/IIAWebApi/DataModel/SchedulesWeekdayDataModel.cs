namespace IIA.WebApi.DataModel
{
    /// <summary>Body of a DB server request that sets a weekday of a repeated schedule.</summary>
    public class SchedulesWeekdayDataModel
    {
        public string scheduleId { get; set; }

        public string weekday { get; set; }

        public string insertUserId { get; set; }

        public string updateUserId { get; set; }
    }
}
