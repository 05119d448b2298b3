using LorviZa.ViewModels.Contents;

namespace LorviZa.ViewModels
{
    /// <summary>
    /// View model of ContentAreaFMPManualAdjustPage: the manual adjustment of a content area (base
    /// contents and target layout rotation, sent when a slider is released) that
    /// ContentsDeviceManualAdjustSectionViewModel does for the contents device section.
    /// </summary>
    public class ContentAreaFMPManualAdjustPageViewModel : ContentsDeviceManualAdjustSectionViewModel
    {
    }
}
