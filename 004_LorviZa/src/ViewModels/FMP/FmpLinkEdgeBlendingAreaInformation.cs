namespace LorviZa.ViewModels.FMP
{
    /// <summary>
    /// Attribute of an edge-blending marker line: 1 the dotted start line of a zone, 0 its solid
    /// end line, as the edge-blending panels send them.
    /// </summary>
    public enum FmpLinkEdgeBlendingAreaInformation
    {
        EDGE_BLENDING_AREA_SOLIDLINE = 0,
        EDGE_BLENDING_AREA_DOTLINE = 1,
    }
}
