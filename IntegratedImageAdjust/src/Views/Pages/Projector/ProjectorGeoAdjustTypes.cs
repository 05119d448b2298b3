namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// Screen type of a geometry object (GeoObj_ScreenType): 0 pincushion, 2 keystone.
    /// </summary>
    public enum FmpType
    {
        PinCushin = 0,
        Keystone = 2,
    }

    /// <summary>
    /// Tab of the geometry adjustment (FmpGeoAdjTabIdx): 0 keystone, 1 pincushion.
    /// </summary>
    public enum GeoAdjMode
    {
        KeyStone = 0,
        PinCushion = 1,
    }
}
