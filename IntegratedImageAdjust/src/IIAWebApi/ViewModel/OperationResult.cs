namespace IIAWebApi.ViewModel
{
    /// <summary>Outcome of one part of an adjustment run.</summary>
    public class OperationResult
    {
        public string Status { get; set; } = "";

        public string Details { get; set; } = "";
    }
}
