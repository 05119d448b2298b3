/*
 * Dialog page for naming a new sync or schedule group. The OK handler checks the typed name in
 * three stages (blank, invalid characters, and an existing group with the same name), each of
 * which shows a warning box. It then wraps the name in a PlaylistDataMessage, sends it on one of
 * two tokens chosen by blnParentIsPlayListPage, and closes its window.
 */
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.CMS.Playlist;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.Messaging;

namespace LorviZa.Views.Pages.CMS.PlayList
{
    /// <summary>
    /// Interaction logic for PlaySyncAddGroup.xaml
    /// </summary>
    public partial class PlaySyncAddGroup : Page
    {
        private PlaySyncAddGroupViewModel viewModel;

        /// <summary>
        /// Set by the opener: true routes the new name to AddPlaySyncGroupName, false to
        /// AddScheduleGroupName.
        /// </summary>
        public bool blnParentIsPlayListPage = false;

        public PlaySyncAddGroup()
        {
            viewModel = new PlaySyncAddGroupViewModel();
            DataContext = viewModel;

            InitializeComponent();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Utilities.Utilities.CloseWindow(this);
        }

        /// <summary>
        /// Only the blank test trims the text, so a name of spaces alone counts as blank, while the
        /// later checks and the sent Name use the untrimmed text.
        /// </summary>
        private void Okbtn_Click(object sender, RoutedEventArgs e)
        {
            // 检查空
            if (string.IsNullOrEmpty(name.Text.Trim()))
            {
                var result = new MessageBoxWindow(
                null,
                LanguageUtils.GetLanguageText("WM_CMS_NB_Title"),
                LanguageUtils.GetLanguageText("WM_CMS_NB_Content"),
                "",
                LanguageUtils.GetLanguageText("GL_Close"))
                {
                    MessageIcon = MessageBoxWindow.IconType.Warning,
                };
                // The handler stops here only when ShowDialog does not return true; the box is
                // given an empty first button label and a Close button.
                if (result.ShowDialog() != true)
                {
                    return;
                }
            }
            // 检查非法字符
            if (!MediaFileHelper.ValidateInputStr(name.Text))
            {
                var result = new MessageBoxWindow(
                null,
                LanguageUtils.GetLanguageText("WM_CMS_ICL_Title"),
                LanguageUtils.GetLanguageText("WM_CMS_ICL_Content"),
                "",
                LanguageUtils.GetLanguageText("GL_Close"))
                {
                    MessageIcon = MessageBoxWindow.IconType.Warning,
                };
                if (result.ShowDialog() != true)
                {
                    return;
                }
            }
            //  重名
            var playlistPage = CmsDataManager.Default.GroupList.FirstOrDefault(pl => pl.ContentsName == name.Text);
            // The name match uses ==, an exact case-sensitive comparison, so "Group A" and "group
            // a" count as different names.
            if (playlistPage != null)
            {
                var result = new MessageBoxWindow(
                    null,
                    LanguageUtils.GetLanguageText("WM_CMS_SG_Title"),
                    LanguageUtils.GetLanguageText("WM_CMS_SG_Content"),
                    "",
                    LanguageUtils.GetLanguageText("GL_Close"))
                {
                    MessageIcon = MessageBoxWindow.IconType.Warning,
                };
                if (result.ShowDialog() != true)
                {
                    return;
                }
            }

            // Only Name is filled in; receivers get it wrapped in a TransferValueMessage.
            PlaylistDataMessage playlistDataMessage = new PlaylistDataMessage()
            {
                Name = name.Text
            };

            if (blnParentIsPlayListPage)
            {
                WeakReferenceMessenger.Default.Send<TransferValueMessage<PlaylistDataMessage>, string>(new TransferValueMessage<PlaylistDataMessage>(playlistDataMessage), MessageToken.AddPlaySyncGroupName);
            }
            else
            {
                WeakReferenceMessenger.Default.Send<TransferValueMessage<PlaylistDataMessage>, string>(new TransferValueMessage<PlaylistDataMessage>(playlistDataMessage), MessageToken.AddScheduleGroupName);
            }

            // Messenger sends are synchronous, so receivers have already run when the window
            // closes here.
            Utilities.Utilities.CloseWindow(this);
        }

    }
}
