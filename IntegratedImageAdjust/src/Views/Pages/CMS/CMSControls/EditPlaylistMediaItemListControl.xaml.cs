/*
 * Code-behind for a playlist media-item list control; the constructor only builds the XAML tree,
 * and everything else is left to the XAML and its bindings.
 */
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.CMS.Playlist;
using System.Windows.Controls;

namespace LorviZa.Views.Pages.CMS.CMSControls
{
    /// <summary>
    /// EditPlaylistMediaItemListControl.xaml の相互作用ロジック
    /// </summary>
    public partial class EditPlaylistMediaItemListControl : UserControl
    {
        public EditPlaylistMediaItemListControl()
        {
            InitializeComponent();
        }
    }
}
