/*
 * Dialog page for renaming a playlist media item, with a view model supplied by the caller. OK
 * appends the view model's FileExtension to the typed name. It then looks for an existing video or
 * image with that exact name in the data manager's lists. On a match, a warning box is shown, and
 * the rename goes on only if the box returns true. The new name and the item id are then sent on
 * the UpdateMediaContentName token, and the window closes.
 */
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.CMS.Playlist;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;
using LorviZa.Utilities;
using LorviZa.Views.Windows;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace LorviZa.Views.Pages.CMS.PlayList
{
    /// <summary>
    /// EditPlaylistRenameMedia.xaml 的交互逻辑
    /// </summary>
    public partial class EditPlaylistRenameMedia : Page
    {
        private EditPlaylistRenameMediaViewModel _viewModel;
        public EditPlaylistRenameMedia(EditPlaylistRenameMediaViewModel viewModel)
        {
            _viewModel = viewModel;
            DataContext = _viewModel;
            InitializeComponent();
        }
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Utilities.Utilities.CloseWindow(this);
        }

        private void Okbtn_Click(object sender, RoutedEventArgs e)
        {
            // A blank or whitespace-only name closes the dialog without sending anything.
            if (string.IsNullOrWhiteSpace(oldName.Text))
            {
                Utilities.Utilities.CloseWindow(this);
                return;
            }
            BaseContents filename = null;
            // Only Video and Image contents are checked for a clash; any other type skips the
            // check.
            switch (_viewModel.MediaItem.ContentType)
            {
                case ContentsTypes.Video:
                    // Names are compared with ==, exact and case-sensitive: typing "intro" with
                    // extension ".mp4" matches only a content named "intro.mp4".
                    filename = Controller.CmsDataManager.Default.VideoList.FirstOrDefault(x => x.ContentsName == oldName.Text + _viewModel.FileExtension);
                    break;
                case ContentsTypes.Image:
                    filename = Controller.CmsDataManager.Default.ImageList.FirstOrDefault(x => x.ContentsName == oldName.Text + _viewModel.FileExtension);
                    break;
                default:
                    break;
            }
            if (filename != null)
            {
                MessageBoxWindow mw = new MessageBoxWindow(null, LanguageUtils.GetLanguageText("WM_CMS_SM_Title"), LanguageUtils.GetLanguageText("WM_CMS_SM_Content"), "", LanguageUtils.GetLanguageText("GL_Close"))
                {
                    MessageIcon = MessageBoxWindow.IconType.Warning
                };
                var result = mw.ShowDialog();
                // A false or null result, as when the box is closed without confirming, cancels
                // the rename and leaves the dialog open.
                if (result.GetValueOrDefault() == false)
                {
                    return;
                }
            }

            // NewName carries the extension; the Id comes from the id text box as text.
            PlaylistDataMessage playlistDataMessage = new PlaylistDataMessage()
            {
                NewName = oldName.Text + _viewModel.FileExtension,
                Id = id.Text
            };

            // Recipients handle the message during this call, before the window closes.
            WeakReferenceMessenger.Default.Send<PlaylistDataMessage, string>(playlistDataMessage, MessageToken.UpdateMediaContentName);

            Utilities.Utilities.CloseWindow(this);
        }
    }
}
