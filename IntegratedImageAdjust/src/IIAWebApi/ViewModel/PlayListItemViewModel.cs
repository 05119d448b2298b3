namespace IIAWebApi.ViewModel
{
    /// <summary>One content of a playlist: its id, place in the list and play time ("hh:mm:ss").</summary>
    public class PlayListItemViewModel
    {
        public string contentId { get; set; } = "";

        public int order { get; set; }

        public string duration { get; set; } = "";
    }
}
