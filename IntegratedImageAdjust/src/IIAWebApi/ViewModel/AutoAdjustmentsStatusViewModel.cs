namespace IIAWebApi.ViewModel
{
    /// <summary>State of one auto-adjustment task (feature detection or adjustment run) of a content area.</summary>
    public class AutoAdjustmentsStatusViewModel
    {
        /// <summary>None: not run; Start: running; Success: ended (whatever its outcome).</summary>
        public enum TaskStatus
        {
            None,
            Start,
            Success,
        }

        public string TaskName { get; set; }

        public int Status { get; set; }
    }
}
