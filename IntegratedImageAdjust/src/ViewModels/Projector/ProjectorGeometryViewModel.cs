/*
 * Keeps two integer tab indices for a projector geometry page, each exposed through a property
 * whose setter only stores the value.
 */
using Microsoft.Extensions.DependencyInjection;
using LorviZa.ViewModels.Common;

namespace LorviZa.ViewModels.Projector
{
    public class ProjectorGeometryViewModel : BasePageViewModel
    {
        private int _geometryTabIdx;
        private int _geometryMiddleTabIdx;

        public int GeometryTabIdx
        {
            get => _geometryTabIdx;
            set
            {
                // Stored as given, with negative or out-of-range values included.
                _geometryTabIdx = value;
            }
        }

        public int GeometryMiddleTabIdx
        {
            get => _geometryMiddleTabIdx;
            set
            {
                _geometryMiddleTabIdx = value;
            }

        }

    }
}
