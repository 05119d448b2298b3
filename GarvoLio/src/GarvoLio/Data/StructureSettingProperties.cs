/*
 * Holds one rendering mode for a structure: opaque, transparent or rear projection.
 */
using System;

namespace GarvoLio.Data
{
    [Serializable]
    public class StructureSettingProperties
    {
        public enum StructureSettingRenderingMode
        {
            Opaque,
            Transparent,
            Rear_Projection
        }

        /// <summary>
        /// The field has no initializer, so the mode starts as Opaque, the first member, with value
        /// 0.
        /// </summary>
        private StructureSettingRenderingMode renderingMode;

        public StructureSettingRenderingMode RenderingMode
        {
            get
            {
                return renderingMode;
            }
            set
            {
                renderingMode = value;
            }
        }

    }
}
