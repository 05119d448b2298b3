namespace IIA.WebApi.DataModel
{
    /// <summary>Body of a DB server request that changes a timetable.</summary>
    public class UpdateTimeTableDataModel
    {
        public string timeTableName { get; set; }

        public string tagColor { get; set; }

        public string updateUserId { get; set; }
    }
}
