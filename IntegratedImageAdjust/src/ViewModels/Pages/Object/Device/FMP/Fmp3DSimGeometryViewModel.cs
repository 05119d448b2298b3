/*
 * Keeps two tab positions for a page view model as plain integer properties over private fields.
 */
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using LorviZa.ViewModels.Common;

namespace LorviZa.ViewModels.Pages.Object.Device.FMP;

public class Fmp3DSimGeometryViewModel : BasePageViewModel 
{
    /// <summary>
    /// Both start at zero; setters store any value, unchecked.
    /// </summary>
    private int _geometryTabIdx = 0;
    private int _geometryMiddleTabIdx = 0;
    public int GeometryTabIdx
    {
        get => _geometryTabIdx;
        set => _geometryTabIdx = value;
    }

    public int GeometryMiddleTabIdx
    {
        get => _geometryMiddleTabIdx;
        set => _geometryMiddleTabIdx = value;
    }
}
