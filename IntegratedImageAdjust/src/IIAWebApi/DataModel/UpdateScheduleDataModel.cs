/*
 * Holds the same fields as ScheduleDataModel apart from scheduleId, all as strings, so no date,
 * type or id is parsed or checked at this point.
 */
namespace IIA.WebApi.DataModel
{
    /// <summary>Body of a DB server request that changes a schedule.</summary>
    public class UpdateScheduleDataModel
    {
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
