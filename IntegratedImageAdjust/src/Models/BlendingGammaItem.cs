/*
 * Holds the gamma value for one camera in a blending area, along with its area id, device item
 * strings and output ids. Only BlendingGamma raises PropertyChanged, so bound views refresh when
 * the gamma is edited but not when other members or lists are replaced.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

namespace LorviZa.Models;

public class BlendingGammaItem : INotifyPropertyChanged
{
    private int _areaId = 0;
    public int AreaId { get => _areaId; set => _areaId = value; }

    private int _cameraIndex;
    public int CameraIndex { get => _cameraIndex; set => _cameraIndex = value; }

    /// <summary>
    /// Defaults to 2.2 until a value is assigned.
    /// </summary>
    private double _blendingGamma = 2.2;
    public double BlendingGamma
    {
        get => _blendingGamma;
        set
        {
            // The field is written before notifying, so handlers read the new value; the event
            // fires even when the value is unchanged.
            _blendingGamma = value;
            OnPropertyChanged(nameof(BlendingGamma));
        }
    }

    private List<string> _blendingAreaDeviceItems = new();
    public List<string> BlendingAreaDeviceItems { get => _blendingAreaDeviceItems; set => _blendingAreaDeviceItems = value; }

    private List<int> _outputIdList = new();
    public List<int> OutputIdList { get => _outputIdList; set => _outputIdList = value; }

    public event PropertyChangedEventHandler? PropertyChanged;
    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }


}
