/*
 * Code-behind for a playlist control; the constructor only builds the XAML tree, and everything
 * else is left to the XAML and its bindings.
 */
using LorviZa.Controller;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.CMS.Playlist;
using System.Windows;
using System.Windows.Controls;
using LorviZa.Model;

namespace LorviZa.Views.Pages.CMS.CMSControls
{
    /// <summary>
    /// EditPlaylistPlaylistControl.xaml の相互作用ロジック
    /// </summary>
    public partial class EditPlaylistPlaylistControl : UserControl
    {

        public EditPlaylistPlaylistControl()
        {
            InitializeComponent();
        }
    }
}
