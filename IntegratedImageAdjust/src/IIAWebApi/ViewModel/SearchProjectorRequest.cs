namespace IIAWebApi.ViewModel
{
    /// <summary>Query of sim/search: the brightness, throw ratio, resolution and technology a projector must meet.</summary>
    public class SearchProjectorRequest
    {
        public string brightness_min { get; set; }

        public string throw_ratio_max { get; set; }

        public string resolution_min { get; set; }

        public string technology { get; set; }
    }
}
