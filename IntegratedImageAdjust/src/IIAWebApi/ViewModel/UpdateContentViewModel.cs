namespace IIAWebApi.ViewModel
{
    /// <summary>Request that renames a content.</summary>
    public class UpdateContentViewModel
    {
        public string contentName { get; set; } = "";
    }
}
