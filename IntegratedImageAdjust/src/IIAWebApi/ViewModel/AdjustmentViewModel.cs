/*
 * Binds a nested request: projectId plus a settings tree whose only branch, geometry blending,
 * splits into cursor, overlap and margin parts. Every object and string property starts
 * initialised, so a body that omits a branch still yields a complete tree of zeros, empty strings
 * and empty lists instead of nulls.
 */
using System.Collections.Generic;

namespace IIAWebApi.ViewModel
{
    /// <summary>
    /// Request of auto-adjustments/run: the project and the geometry/blending settings to adjust with.
    /// </summary>
    public class AdjustmentViewModel
    {
        public int projectId { get; set; }

        public AdjustmentSettings Adjustments { get; set; } = new AdjustmentSettings();

        public class AdjustmentSettings
        {
            public GeometryBlendingSetting GeometryBlending { get; set; } = new GeometryBlendingSetting();
        }

        public class GeometryBlendingSetting
        {
            public CursorSettingModel CursorSetting { get; set; } = new CursorSettingModel();

            public OverlapSettingModel OverlapSetting { get; set; } = new OverlapSettingModel();

            public MarginSettingModel MarginSetting { get; set; } = new MarginSettingModel();
        }

        public class CursorSettingModel
        {
            public string CoordinateSystem { get; set; } = "";

            public string ScreenType { get; set; } = "";

            /// <summary>
            /// Cursor points carry their own Id next to X and Y; nothing here orders them or
            /// rejects repeated Ids.
            /// </summary>
            public List<CursorCoordinate> CursorCoordinates { get; set; } = new List<CursorCoordinate>();
        }

        public class CursorCoordinate
        {
            public int Id { get; set; }

            public double X { get; set; }

            public double Y { get; set; }
        }

        public class OverlapSettingModel
        {
            public OverlapValue Horizontal { get; set; } = new OverlapValue();

            public OverlapValue Vertical { get; set; } = new OverlapValue();
        }

        public class OverlapValue
        {
            /// <summary>
            /// Stored as a whole number; no range is checked here.
            /// </summary>
            public int Percentage { get; set; }
        }

        public class MarginSettingModel
        {
            public string Unit { get; set; } = "";

            /// <summary>
            /// The four sides are ints beside the free-text Unit string, so fractional margins
            /// cannot be held.
            /// </summary>
            public int Top { get; set; }

            public int Bottom { get; set; }

            public int Left { get; set; }

            public int Right { get; set; }

            public string AutoMasking { get; set; } = "";
        }
    }
}
