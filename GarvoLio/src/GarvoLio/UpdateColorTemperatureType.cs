/*
 * Implicit values: NotUpdated is 0 and CustomValue is 7; inserting renumbers.
 */
namespace GarvoLio
{
    public enum UpdateColorTemperatureType
    {
        NotUpdated,
        HighRed,
        HighGreen,
        HighBlue,
        LowRed,
        LowGreen,
        LowBlue,
        CustomValue
    }
}
