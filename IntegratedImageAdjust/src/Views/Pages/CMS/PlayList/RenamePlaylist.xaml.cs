/*
 * Dialog page for renaming a playlist. It creates its own view model as data context and checks
 * the name typed into oldName. On success it sends the new name, with the id box's text, through
 * WeakReferenceMessenger under the UpatePlaylistName token, then closes its window. Three checks
 * run in order: an empty or whitespace-only name, characters rejected by
 * MediaFileHelper.ValidateInputStr, and a name already used by another playlist in CmsDataManager.
 */
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.CMS.Playlist;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Button = Wpf.Ui.Controls.Button;
using TextBox = Wpf.Ui.Controls.TextBox;

namespace LorviZa.Views.Pages.CMS.PlayList
{
    /// <summary>
    /// RenamePlaylist.xaml の相互作用ロジック
    /// </summary>
    public partial class RenamePlaylist : Page
    {
        private RenamePlaylistViewMode viewModel;

        public RenamePlaylist()
        {
            // The view model becomes DataContext before InitializeComponent, so XAML bindings
            // resolve against it as soon as they are created.
            viewModel = new RenamePlaylistViewMode();
            this.DataContext = viewModel;
            InitializeComponent();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            LorviZa.Utilities.Utilities.CloseWindow(this);
        }

        private void Okbtn_Click(object sender, RoutedEventArgs e)
        {
            // Trim makes a whitespace-only name count as empty, but the later checks and the sent
            // name use the untrimmed text.
            if (string.IsNullOrEmpty(oldName.Text.Trim()))
            {
                // Each check shows a warning dialog and stops the handler only when the dialog
                // does not return true; GetValueOrDefault turns a null result into false.
                if (!new MessageBoxWindow(null, LanguageUtils.GetLanguageText("WM_CMS_NB_Title"),
                    LanguageUtils.GetLanguageText("WM_CMS_NB_Content"), "",
                    LanguageUtils.GetLanguageText("GL_Close"))
                {
                    MessageIcon = MessageBoxWindow.IconType.Warning
                }.ShowDialog().GetValueOrDefault())
                {
                    return; // お名前を入力してください
                }
            }
            //validate
            if (MediaFileHelper.ValidateInputStr(oldName.Text) == false)
            {
                if (!new MessageBoxWindow(null, LanguageUtils.GetLanguageText("WM_CMS_ICL_Title"),
                    LanguageUtils.GetLanguageText("WM_CMS_ICL_Content"), "",
                    LanguageUtils.GetLanguageText("GL_Close"))
                {
                    MessageIcon = MessageBoxWindow.IconType.Warning
                }.ShowDialog().GetValueOrDefault())
                {
                    return; // 不正な文字が含まれています。
                }
            }
            //validate
            if (CmsDataManager.Default.PlayListList.FirstOrDefault(pl => pl.ContentsName == oldName.Text && pl.ContentsId != this.viewModel.Id) != null)
            {
                if (!new MessageBoxWindow(null, LanguageUtils.GetLanguageText("WM_CMS_SP_Title"),
                    LanguageUtils.GetLanguageText("WM_CMS_SP_Content"), "",
                    LanguageUtils.GetLanguageText("GL_Close"))
                {
                    MessageIcon = MessageBoxWindow.IconType.Warning
                }.ShowDialog().GetValueOrDefault())
                {
                    return; // 同じプレイリスト名がありますので、別の名前を使用してください。
                }
            }

            var data = new PlaylistDataMessage() { NewName = this.oldName.Text, Id = id.Text };
            // Send is synchronous, so handlers registered for this token run while the page is
            // still open. The message carries id.Text, not viewModel.Id.
            WeakReferenceMessenger.Default.Send(new TransferValueMessage<PlaylistDataMessage>(data), MessageToken.UpatePlaylistName);
            LorviZa.Utilities.Utilities.CloseWindow(this);
        }
    }
}
