using System.Windows;
using System.Windows.Controls;
using LorviZa.Utilities;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Messages.Commands.CMS.CMSPlayItemInformation;
using LorviZa.Utilities.File;

using LorviZa.Messages.Commands.CMS.Playlist;
using LorviZa.Messages.Commands.CMS.GroupSection;

namespace LorviZa.Views.Pages.CMS.CMSControls;

/// <summary>
///PlaySyncGroupSectionPlaylistItemControl.xaml の相互作用ロジック
/// </summary>
public partial class PlaySyncGroupSectionPlaylistItemControl : UserControl
{
    /// <summary>
    /// Has no code-behind logic; all behaviour comes from the XAML.
    /// </summary>
    public PlaySyncGroupSectionPlaylistItemControl()
    {
        InitializeComponent();
    }
}
