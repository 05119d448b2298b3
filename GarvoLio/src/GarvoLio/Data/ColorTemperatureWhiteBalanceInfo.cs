/*
 * Holds two sets of integer red, green and blue values, labelled High and Low.
 */
namespace GarvoLio.Data
{
    public class ColorTemperatureWhiteBalanceInfo
    {
        public int HighRed { get; set; }
        public int HighGreen { get; set; }
        public int HighBlue { get; set; }

        public int LowRed { get; set; }
        public int LowGreen { get; set; }
        public int LowBlue { get; set; }
    }
}
