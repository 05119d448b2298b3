namespace IIAWebApi.ViewModel
{
    /// <summary>A place in a content area's projector layout: column, row and stack layer, counted from 1.</summary>
    public class LayoutPositionViewModel
    {
        public int unitHorizontal { get; set; }

        public int unitVertical { get; set; }

        public int stackLayer { get; set; }
    }
}
