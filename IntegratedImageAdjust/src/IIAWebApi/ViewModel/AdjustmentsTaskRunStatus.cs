namespace IIAWebApi.ViewModel
{
    /// <summary>State of the adjustment run of a content area.</summary>
    public class AdjustmentsTaskRunStatus
    {
        public string TaskId { get; set; } = "";

        public string Status { get; set; } = "";

        public TaskResults Results { get; set; }
    }
}
