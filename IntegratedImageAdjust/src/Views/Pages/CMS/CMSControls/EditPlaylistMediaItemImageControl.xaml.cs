/*
 * Code-behind for a playlist media-item image control; it only builds the XAML-defined tree in its
 * constructor, so all behaviour comes from the XAML and its data context.
 */
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Command;
using LorviZa.ViewModels.CMS.Playlist;
using System.Windows;
using System.Windows.Controls;

namespace LorviZa.Views.Pages.CMS.CMSControls
{
    /// <summary>
    /// EditPlaylistMediaItemImageControl.xaml の相互作用ロジック
    /// </summary>
    public partial class EditPlaylistMediaItemImageControl : UserControl
    {
        public EditPlaylistMediaItemImageControl()
        {
            InitializeComponent();
        }
    }
}
