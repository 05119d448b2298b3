using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.Common.CommonEnum;

namespace LorviZa.Models;

/// <summary>
/// Register custom data
/// </summary>
public partial class LensCalibrationCustomModel : ObservableObject

{
    /// <summary>
    /// Calibration type
    /// </summary>
    [ObservableProperty]
    private LensCalibrationCmdType _selectCalibrationType = LensCalibrationCmdType.Shift;

    /// <summary>
    /// Test data
    /// </summary>
    [ObservableProperty]
    private string _customValue = string.Empty;

    /// <summary>
    /// Can use or not
    /// </summary>
    [ObservableProperty]
    private bool _isComCustomItemEnable = false;
}
