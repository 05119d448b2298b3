/*
 * Holds bindable state for an image page, namely a path, a rotation angle, X and Y scale factors,
 * a slider value and four rotation choices, with the toolkit generating a change-notifying public
 * property for each field.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.ViewModels.Common;

namespace LorviZa.ViewModels;

public partial class AddContentDiagramPageViewModel : BasePageViewModel
{
    [ObservableProperty] private double _imageAngle;
    
    [ObservableProperty] private string _imgPath = string.Empty;

    [ObservableProperty] private double _sizeX = 1;

    [ObservableProperty] private double _sizeY = 1;

    [ObservableProperty] private double _sliderValue = 100;

    /// <summary>
    /// Each pair maps an index from 0 to 3 to a quarter-turn rotation in degrees, so index 2 gives
    /// 180.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<KeyValuePair<int, double>> _rotateItemSource = new()
    {
        new KeyValuePair<int, double>(0, 0), new KeyValuePair<int, double>(1, 90),
        new KeyValuePair<int, double>(2, 180), new KeyValuePair<int, double>(3, 270),
    };

    [ObservableProperty] private bool _isDiagram = true;
}
