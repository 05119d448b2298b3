namespace IIAWebApi.ViewModel
{
    /// <summary>Projector layout of a content area: columns, rows, stack layers and orientation.</summary>
    public class ProjectorLayoutViewModel
    {
        public int unitHorizontal { get; set; }

        public int unitVertical { get; set; }

        public int stackLayer { get; set; }

        public string orientation { get; set; } = "";
    }
}
