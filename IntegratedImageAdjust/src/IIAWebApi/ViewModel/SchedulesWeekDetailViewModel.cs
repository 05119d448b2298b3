using System.Collections.Generic;

namespace IIAWebApi.ViewModel
{
    /// <summary>A schedule of the schedules list: its timetable, dates and days of the week.</summary>
    public class SchedulesWeekDetailViewModel
    {
        public string id { get; set; }

        public string name { get; set; }

        public string timetableId { get; set; }

        public string type { get; set; }

        public string startDate { get; set; }

        public string endDate { get; set; }

        public List<string> daysOfWeek { get; set; } = new List<string>();
    }
}
