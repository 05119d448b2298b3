namespace IIAWebApi.ViewModel
{
    /// <summary>Whether a content area's adjustment results were saved to its final data folder.</summary>
    public class AdjustmentSaveResponse
    {
        public string ContentAreaId { get; set; } = "";

        public bool Saved { get; set; }
    }
}
