/*
 * Colour-temperature settings: an integer selector, three low/high white-balance pairs suffixed _0
 * to _2, and two name strings that start null.
 */
using System;

namespace LorviZa.Model
{
    [Serializable]
    public class PrjsPicture
    {
        public int ColorTemperature{ get; set; } = 0;
        public int WhiteBalanceLow_0{ get; set; } = 0;
        public int WhiteBalanceHigh_0 { get; set; } = 0;
        public int WhiteBalanceLow_1{ get; set; } = 0;
        public int WhiteBalanceHigh_1 { get; set; } = 0;
        public int WhiteBalanceLow_2{ get; set; } = 0;
        public int WhiteBalanceHigh_2 { get; set; } = 0;
        public string ColorTemperatureName1 { get; set; }
        public string ColorTemperatureName2 { get; set; }
    }
}
