using System.Collections.Generic;
using System.Windows;

namespace IIAWebApi.ViewModel
{
    /// <summary>Request of auto-zoom-shift: the four corner points of the target area.</summary>
    public class AutoZoomShiftDto
    {
        public List<Point> Points { get; set; } = new List<Point>();
    }
}
