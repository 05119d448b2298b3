/*
 * Stores the four corner points, in pixels, of the polygon named by PolygonId, each corner split
 * into its X and Y values. Every coordinate is a toolkit-generated observable property, so
 * bindings update per axis, but PolygonId itself raises no notification.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace LorviZa.Models;

/// <summary>
/// トリミング用のモデル
/// </summary>
public partial class MarginSettingZoom_PX : ObservableRecipient
{
    public string PolygonId { get; set; }

    [ObservableProperty]
    private double _horizontalLeftTopX_Px;

    [ObservableProperty]
    private double _verticalLeftTopY_Px;

    [ObservableProperty]
    private double _horizontalRightTopX_Px;

    [ObservableProperty]
    private double _verticalRightTopY_Px;

    [ObservableProperty]
    private double _horizontalLeftBottomX_Px;

    [ObservableProperty]
    private double _verticalLeftBottomY_Px;

    [ObservableProperty]
    private double _horizontalRightBottomX_Px;

    [ObservableProperty]
    private double _verticalRightBottomY_Px;
}
