using CommunityToolkit.Mvvm.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace LorviZa.ViewModels;

/// <summary>
/// スタック一覧の 1 行（スタック内の位置と紐づいたプロジェクタ、上下移動・解除のボタン）
/// </summary>
public partial class StackListViewItemModel : ObservableObject
{
    /// <summary>
    /// スタック内の位置
    /// </summary>
    [ObservableProperty]
    private string _index;

    /// <summary>
    /// 表示名（未紐づけは "---"）
    /// </summary>
    [ObservableProperty]
    private string _text;

    /// <summary>
    /// 紐づいたプロジェクタの ID（未紐づけは空）
    /// </summary>
    [ObservableProperty]
    private string _deviceID;

    [ObservableProperty]
    private bool _upEnabled = true;

    [ObservableProperty]
    private bool _downEnabled = true;

    /// <summary>
    /// 上下移動・解除ボタンの表示（紐づいたプロジェクタがあるときだけ表示）
    /// </summary>
    [ObservableProperty]
    private Visibility _isBtnShow = Visibility.Collapsed;

    /// <summary>
    /// 行のマスク表示（選択中の 1 行だけ true、RectLayout の DataTrigger が見る）
    /// </summary>
    [ObservableProperty]
    private bool _isShowMask;

    public ICommand BtnUpCommand { get; set; }

    public ICommand BtnDownCommand { get; set; }

    public ICommand BtnDelCommand { get; set; }
}
