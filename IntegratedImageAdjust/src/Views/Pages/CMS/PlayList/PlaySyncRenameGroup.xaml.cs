/*
 * A rename dialog checks a group name in three steps: not blank after trimming, no illegal
 * characters, and not already used by another group. Each failed check shows a warning dialog. If
 * all checks pass, it sends the name and id through the weak-reference messenger under one of two
 * tokens, then closes its window. The view model is the data context, and its Id keeps the group's
 * own entry out of the duplicate test. The public flag, which the opener must set before OK, picks
 * the token.
 */
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Utilities;
using LorviZa.ViewModels.CMS.Playlist;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using System.Windows;
using System.Windows.Controls;
using System.Linq;

namespace LorviZa.Views.Pages.CMS.PlayList
{
    /// <summary>
    /// PlaySyncRenameGroup.xaml 的交互逻辑
    /// </summary>
    public partial class PlaySyncRenameGroup : Page
    {
        public PlaySyncRenameGroup()
        {
            // The view model is set as data context before InitializeComponent so bindings resolve
            // while the XAML loads.
            viewModel = new PlaySyncRenameGroupViewModel();
            this.DataContext = viewModel;
            InitializeComponent();
        }
        private PlaySyncRenameGroupViewModel viewModel;
        /// <summary>
        /// Left at its default of false, a rename goes out under the schedule group name token.
        /// </summary>
        public bool blnParentIsPlayListPage;

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closes without sending any message, so no page sees a change.
            LorviZa.Utilities.Utilities.CloseWindow(this);
        }

        private void Okbtn_Click(object sender, RoutedEventArgs e)
        {
            //Name為必填項
            if (string.IsNullOrEmpty(oldName.Text.Trim()))
            {
                MessageBoxWindow message = new MessageBoxWindow(null, LanguageUtils.GetLanguageText("WM_CMS_NB_Title"),
                    LanguageUtils.GetLanguageText("WM_CMS_NB_Content"), "",
                    LanguageUtils.GetLanguageText("GL_Close"));
                message.MessageIcon = MessageBoxWindow.IconType.Warning;
                // Each check returns only when the warning dialog closes with false or no result;
                // a dialog that returns true lets the checks go on.
                if (!message.ShowDialog().GetValueOrDefault())
                    return;

            }

            //檢查文件名稱是否含有非法字符
            if (!MediaFileHelper.ValidateInputStr(oldName.Text))
            {
                // The character check runs on the untrimmed text, while the blank check above
                // trims it.
                MessageBoxWindow message = new MessageBoxWindow(null, LanguageUtils.GetLanguageText("WM_CMS_ICL_Title"),
                                    LanguageUtils.GetLanguageText("WM_CMS_ICL_Content"), "",
                                    LanguageUtils.GetLanguageText("GL_Close"));
                message.MessageIcon = MessageBoxWindow.IconType.Warning;
                if (!message.ShowDialog().GetValueOrDefault())
                    return;
            }

            //組名稱不可重複
            if (CmsDataManager.Default.GroupList.FirstOrDefault(pl => pl.ContentsName == oldName.Text && pl.ContentsId != viewModel.Id) != null)
            {
                // Reached when a group whose ContentsId differs from viewModel.Id has exactly this
                // text as its name; skipping the group's own entry lets it keep its current name.
                MessageBoxWindow message = new MessageBoxWindow(null, LanguageUtils.GetLanguageText("WM_CMS_SG_Title"),
                                  LanguageUtils.GetLanguageText("WM_CMS_SG_Content"), "",
                                  LanguageUtils.GetLanguageText("GL_Close"));
                message.MessageIcon = MessageBoxWindow.IconType.Warning;
                if (!message.ShowDialog().GetValueOrDefault())
                    return;
            }

            // The message carries the untrimmed text and the id box's text, not viewModel.Id.
            PlaylistDataMessage plmessage = new()
            {
                NewName = oldName.Text,
                Id = this.id.Text
            };

            // The flag picks which page gets the new name: the play-sync list, or the schedule
            // when false.
            if (blnParentIsPlayListPage)
                CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Send(new TransferValueMessage<PlaylistDataMessage>(plmessage), MessageToken.UpatePlaySyncGroupName);
            else
                CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Send(new TransferValueMessage<PlaylistDataMessage>(plmessage), MessageToken.UpateScheduleGroupName);

            LorviZa.Utilities.Utilities.CloseWindow(this);
        }
    }
}
