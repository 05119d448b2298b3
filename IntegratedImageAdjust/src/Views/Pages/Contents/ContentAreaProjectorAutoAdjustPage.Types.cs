namespace LorviZa.Views.Pages.Contents
{
    public partial class ContentAreaProjectorAutoAdjustPage
    {
        /// <summary>
        /// Camera layout type of the content area (contents.LayoutType): 0 normal, 1 360-degree,
        /// 2 one camera per area, as ContentAreaProjectorAutoAdjustViewModel switches them.
        /// </summary>
        private enum LayoutType
        {
            LayoutTypeNormal = 0,
            LayoutType360 = 1,
            LayoutType1 = 2,
        }

        /// <summary>
        /// Columns of the detection grid, in the order of AutoAdjustDetectionItem's shown values:
        /// camera name, detection result, exposure (light control) status.
        /// </summary>
        private enum DataGird_Index
        {
            Index_CameraName = 0,
            Index_Detection = 1,
            Index_LC = 2,
        }
    }
}
