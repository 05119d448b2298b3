namespace IIA.WebApi.DataModel
{
    /// <summary>Body of a DB server request that adds a timetable.</summary>
    public class TimeTableDataModel
    {
        public string timeTableId { get; set; }

        public string timeTableName { get; set; }

        public string tagColor { get; set; }

        public string insertUserId { get; set; }

        public string updateUserId { get; set; }
    }
}
