/*
 * Code-behind for a user control that only loads its layout defined in XAML.
 */
using System.Windows.Controls;

namespace LorviZa.Views.Pages.CMS.CMSControls;

/// <summary>
///PlaySyncAddPlaylistControl.xaml の相互作用ロジック
/// </summary>
public partial class PlaySyncAddPlaylistControl : UserControl
{
    public PlaySyncAddPlaylistControl()
    {
        InitializeComponent();
    }
}
