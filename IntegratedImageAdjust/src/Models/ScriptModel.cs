/*
 * One script entry: a number starting at 1, a title and command text, each an observable property.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace LorviZa.Models;

/// <summary>
/// スクリプトmodel
/// </summary>
public partial class ScriptModel : ObservableObject
{
    [ObservableProperty]
    private int _no = 1;

    [ObservableProperty]
    private string _title = "";

    [ObservableProperty]
    private string _commandContent = "";
}
