/*
 * Carries two integer indexes, both zero by default; setting them raises no change notification.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace LorviZa.ViewModels.Contents;

public class ProjectorSettingValue : ObservableObject
{
    public int EdgeBlendingIndex
    {
        get; set;
    } = default;

    public int GeoIndex
    {
        get; set;
    } = default;

}
