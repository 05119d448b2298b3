namespace LorviZa.ViewModels.FMP
{
    /// <summary>
    /// Marker mode of the FMP black-level lines (the value IIAFmpVssLineMarker takes): 4, the mode
    /// the black-level page sends its markers with.
    /// </summary>
    public enum IIAFmpVssLineMarkerDefs
    {
        MAX_LINES_IN_LINEINFOLIST = 4,
    }
}
