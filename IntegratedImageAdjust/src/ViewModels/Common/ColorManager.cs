using System.Windows.Media;
using System.Collections.Generic;

namespace LorviZa.ViewModels.Common;
/// <summary>
/// ColorManager
/// </summary>
public class ColorManager
{
    /// <summary>
    ///MapArea展示用顏色
    /// </summary>
    /// <returns></returns>
    public Color GetColor()
    {
        // Colours are handed out in list order and wrap: the 12th call returns the first colour
        // again.
        string color = colors[currentIndex];
        // The index is per instance, so separate managers each start at the first colour.
        currentIndex = (currentIndex + 1) % colors.Count;
        return (Color)ColorConverter.ConvertFromString(color)!;
    }

    /// <summary>
    /// ColorManager
    /// </summary>
    private readonly List<string> colors = new(){"#FF0055", "#00FF09", "#007BFF", "#FF9900", "#D900FF",
    "#00FFE6", "#FF6699", "#1500FF", "#FF6A00", "#66CFFF", "#FFFFFF"}; // 色系//紅綠藍橙紫靛粉紫橘淺藍白

    /// <summary>
    /// ColorManager
    /// </summary>
    private int currentIndex = 0; //  0 = #FF0055,   1 = #00FF09,  2 = #007BFF,
                                  //  3 = #FF9900,   4 = #D900FF,  5 = #00FFE6,
                                  //  6 = #FF6699,   7 = #1500FF,  8 = #FF6A00,
                                  //  9 = #66CFFF,  10 = #FFFFFF
}
