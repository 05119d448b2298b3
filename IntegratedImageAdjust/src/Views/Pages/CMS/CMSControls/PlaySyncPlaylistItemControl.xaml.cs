/*
 * Displays one PlayListContents item and exposes it, along with status values, as dependency
 * properties so that XAML bound to the control itself can track them. The constructor stores the
 * model before InitializeComponent and then sets DataContext to this, so bindings resolve against
 * DataModel, ParentName, IsLosed and Duration. Duration treats the model's Duration as seconds and
 * converts it to a TimeSpan; it is a plain getter that raises no change notification.
 */
using LorviZa.Model;
using LorviZa.Utilities;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.CodeDom;
using System.Windows;
using System.Windows.Controls;

namespace LorviZa.Views.Pages.CMS.CMSControls;

/// <summary>
///PlaySyncPlaylistItemControl.xaml の相互作用ロジック
/// </summary>
public partial class PlaySyncPlaylistItemControl : UserControl
{
    public PlaySyncPlaylistItemControl(PlayListContents listContents)
    {
        DataModel = listContents;
        InitializeComponent();
        DataContext = this;
    }

    public static readonly DependencyProperty DataModelProperty =
        DependencyProperty.Register(nameof(DataModel), typeof(PlayListContents), typeof(PlaySyncPlaylistItemControl), new PropertyMetadata(null));
    public static readonly DependencyProperty ParentNameProperty =
        DependencyProperty.Register(nameof(ParentName), typeof(string), typeof(PlaySyncPlaylistItemControl), new PropertyMetadata(string.Empty));

    /// <summary>
    /// 再生時間
    /// </summary>
    public TimeSpan Duration
    { get => TimeSpan.FromSeconds(DataModel.Duration); }

    /// <summary>
    /// データモデル
    /// </summary>
    public PlayListContents DataModel
    {
        get => (PlayListContents)GetValue(DataModelProperty); set => SetValue(DataModelProperty, value);
    }
    /// <summary>
    /// 親名(ファイル名、フォルダ名)
    /// </summary>
    public string ParentName
    {
        get => (string)GetValue(ParentNameProperty); set => SetValue(ParentNameProperty, value);
    }
    /// <summary>
    /// ライブ表示元のID
    /// </summary>
    public string ParentId
    {
        // A plain CLR property rather than a dependency property, so bindings to it are not told
        // when it changes.
        get; set;
    }
    public static readonly DependencyProperty IsLosedProperty =
             DependencyProperty.Register(nameof(IsLosed), typeof(bool), typeof(PlaySyncPlaylistItemControl), new PropertyMetadata(false));

    /// <summary>
    /// 断ステータス
    /// </summary>
    public bool IsLosed
    {
        get => (bool)GetValue(IsLosedProperty); set => SetValue(IsLosedProperty, value);
    }
}
