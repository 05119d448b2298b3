namespace LorviZa.ViewModels.FMP
{
    /// <summary>
    /// Marker mode of the FMP edge-blending lines (the value IIAFmpVssLineMarker takes): 6, the
    /// mode the FMP edge-blending panel sends the same start and end lines with.
    /// </summary>
    public enum FmpVssLineMarker
    {
        VATT_FMP_LINE_MARKER_MAX = 6,
    }
}
