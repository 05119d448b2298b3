/*
 * Describes one blending area: its id, name, a two-quantity flag, sync and selection state, and
 * the BlendingGammaItem entries for its devices. IsInSync and IsSelected raise PropertyChanged on
 * every set, even with an unchanged value, while the other members change silently.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

namespace LorviZa.Models;

/// <summary>
/// Lens curved blending data
/// </summary>
public class BlendingGammaSettingArea : INotifyPropertyChanged
{
    private int _id;
    public int Id { get => _id; set => _id = value; }

    private string _blendingAreaName = string.Empty;
    public string BlendingAreaName { get => _blendingAreaName; set => _blendingAreaName = value; }

    private bool _isQuantityTwo;
    public bool IsQuantityTwo { get => _isQuantityTwo; set => _isQuantityTwo = value; }

    /// <summary>
    /// A new area starts out in sync.
    /// </summary>
    private bool _isInSync = true;
    public bool IsInSync { get => _isInSync; set { _isInSync = value; OnPropertyChanged(nameof(IsInSync)); } }

    private bool _isSelected;
    /// <summary>
    /// If the area is selected he true, false otherwise.
    /// </summary>
    public bool IsSelected { get => _isSelected; set { _isSelected = value;  OnPropertyChanged(nameof(IsSelected)); } }

    /// <summary>
    /// Replacing this list or editing its contents raises no notification, so views bound to it are
    /// not told of the change.
    /// </summary>
    private List<BlendingGammaItem> _blendingAreaDevices = new();
    public List<BlendingGammaItem> BlendingAreaDevices { get => _blendingAreaDevices; set => _blendingAreaDevices = value; }

    public event PropertyChangedEventHandler? PropertyChanged;
    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
