using CommunityToolkit.Mvvm.ComponentModel;

namespace LorviZa.Models;

/// <summary>
/// Add judgement for item controlling
/// </summary>
/// <typeparam name="T"></typeparam>
public partial class IsEnableItemControlModel<T> : ObservableObject
{
    /// <summary>
    /// Item type
    /// </summary>
    [ObservableProperty]
    private T _type;

    /// <summary>
    /// display value
    /// </summary>
    [ObservableProperty]
    private string _displayValue = string.Empty;

    /// <summary>
    /// Can use or not
    /// </summary>
    [ObservableProperty]
    private bool _isEnable;

    /// <summary>
    /// item index
    /// </summary>
    [ObservableProperty]
    private int _itemIndex;

}
