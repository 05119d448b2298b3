using System.Collections.Generic;

namespace IIAWebApi.ViewModel
{
    /// <summary>
    /// Request that creates a schedule: a timetable played on one date ("daily") or on the given
    /// days of the week between two dates ("repeated").
    /// </summary>
    public class GenerateScheduleViewModel
    {
        public string name { get; set; } = "";

        public string timetableId { get; set; } = "";

        public string type { get; set; } = "";

        public string date { get; set; } = "";

        public string startDate { get; set; } = "";

        public string endDate { get; set; } = "";

        public List<string> daysOfWeek { get; set; } = new List<string>();
    }
}
