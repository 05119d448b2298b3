namespace IIAWebApi.ViewModel
{
    /// <summary>Request that creates a content area of the given type.</summary>
    public class GenerateContentAreaViewModel
    {
        public string type { get; set; } = "";
    }
}
