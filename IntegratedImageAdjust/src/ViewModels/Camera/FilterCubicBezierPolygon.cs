using LorviZa.Controls;

namespace LorviZa.ViewModels.Camera
{
    /// <summary>
    /// One row of the filter list: a mask outline in the zoom grid and the name shown for it.
    /// The outline's Tag is its id in the zoom grid; FilterName ends in the mask's two-digit index.
    /// </summary>
    public class FilterCubicBezierPolygon
    {
        public CubicBezierPolygon FilterBezierPolygon { get; set; }

        public string FilterName { get; set; }
    }
}
