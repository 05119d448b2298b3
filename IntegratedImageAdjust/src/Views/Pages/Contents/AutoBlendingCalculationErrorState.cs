namespace LorviZa.Views.Pages.Contents
{
    /// <summary>
    /// Error codes of AutoGeoEdgeblendingController.ChangeCursorCoordination, each shown with its own
    /// dialog. Values are the ones SimFmpContentsCursorFloatingWindow compares for the same eight
    /// dialogs of the same call.
    /// </summary>
    public enum AutoBlendingCalculationErrorState
    {
        AUTOBLENDINGCALCULATIONERROR_MASKINFONULL = 2001,
        AUTOBLENDINGCALCULATIONERROR_SIMULATIONMOVE = 2002,
        AUTOBLENDINGCALCULATIONERROR_MASKINFORETURN = 2004,
        AUTOBLENDINGCALCULATIONERROR_INCORRECTPOINT = 2005,
        AUTOBLENDINGCALCULATIONERROR_LOCATEMONITOR = 2006,
        AUTOBLENDINGCALCULATIONERROR_MASKARG = 2101,
        AUTOBLENDINGCALCULATIONERROR_COORDINATECONVERT = 2104,
        AUTOBLENDINGCALCULATIONERROR_OVERRANGE = 2105,
    }
}
