/*
 * Code-behind for a user control that only loads its layout defined in XAML and has no logic of
 * its own.
 */
using System.Windows;
using System.Windows.Controls;
using LorviZa.Utilities;
using CommunityToolkit.Mvvm.Messaging;


namespace LorviZa.Views.Pages.CMS.CMSControls;

/// <summary>
///PlaySyncGroupSectionPlaylistItemControl.xaml の相互作用ロジック
/// </summary>
public partial class PlaySyncGroupSectionPlaylistItemControl : UserControl
{
    public PlaySyncGroupSectionPlaylistItemControl()
    {
        InitializeComponent();
    }
}
