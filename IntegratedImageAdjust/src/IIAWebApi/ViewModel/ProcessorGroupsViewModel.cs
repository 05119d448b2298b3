namespace IIAWebApi.ViewModel
{
    /// <summary>Id and name of the created item, returned by the web API.</summary>
    public class ProcessorGroupsViewModel
    {
        public string id { get; set; } = "";

        public string name { get; set; } = "";
    }
}
