/*
 * Dialog for naming a new playlist and choosing its resolution. On OK the name is checked for
 * being empty, for its characters and for clashing with an existing playlist. It is then sent with
 * the view model's PlayListResolution to listeners on the AddPlaylistName token, and the window
 * closes. Each check shows a warning and stops unless the warning box returns true. The view model
 * becomes the DataContext before InitializeComponent, so bindings resolve against it from the
 * start.
 */
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json.Linq;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.CMS.Playlist;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using System;
using System.Linq;
using System.Runtime.ConstrainedExecution;
using System.Windows;
using System.Windows.Controls;

namespace LorviZa.Views.Pages.CMS.PlayList
{
    /// <summary>
    /// Logic interaction for EditPlaylistAdd.xaml
    /// </summary>
    public partial class EditPlaylistAdd : Page
    {
        /// <summary>
        /// Holds the chosen resolution, which is read back when OK builds the message.
        /// </summary>
        EditPlaylistAddViewModel viewModel;
        public EditPlaylistAdd()
        {
            this.viewModel = new EditPlaylistAddViewModel();
            this.DataContext = this.viewModel;
            InitializeComponent();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Utilities.Utilities.CloseWindow(this);
        }

        private void Okbtn_Click(object sender, RoutedEventArgs e)
        {
            #region -- validation

            // validation
            if (String.IsNullOrEmpty(name.Text.Trim()))
            {
                MessageBoxWindow msg_box = new MessageBoxWindow(null, LanguageUtils.GetLanguageText("WM_CMS_NB_Title"), LanguageUtils.GetLanguageText("WM_CMS_NB_Content"), "", LanguageUtils.GetLanguageText("GL_Close"));
                msg_box.MessageIcon = MessageBoxWindow.IconType.Warning;
                if (msg_box.ShowDialog() != true) return;
            }

            // input character limit validation
            if (!MediaFileHelper.ValidateInputStr(name.Text))
            {
                MessageBoxWindow msg_box = new MessageBoxWindow(null, LanguageUtils.GetLanguageText("WM_CMS_ICL_Title"), LanguageUtils.GetLanguageText("WM_CMS_ICL_Content"), "", LanguageUtils.GetLanguageText("GL_Close"));
                msg_box.MessageIcon = MessageBoxWindow.IconType.Warning;
                if (msg_box.ShowDialog() != true) return;
            }

            // Playlist name exist validation
            if (CmsDataManager.Default.PlayListList.FirstOrDefault(pl => pl.ContentsName == name.Text) != null)
            {
                MessageBoxWindow msg_box = new MessageBoxWindow(null, LanguageUtils.GetLanguageText("WM_CMS_SP_Title"), LanguageUtils.GetLanguageText("WM_CMS_SP_Content"), "", LanguageUtils.GetLanguageText("GL_Close"));
                msg_box.MessageIcon = MessageBoxWindow.IconType.Warning;
                if (msg_box.ShowDialog() != true) return;
            }

            #endregion

            PlaylistDataMessage formData = new PlaylistDataMessage
            {
                Name = name.Text,
                ResolutionScale = viewModel.PlayListResolution
            };

            // Send data back to main screen.
            WeakReferenceMessenger.Default.Send(new TransferValueMessage<PlaylistDataMessage>(formData), MessageToken.AddPlaylistName);

            Utilities.Utilities.CloseWindow(this);
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Index 4 selects the fifth resolution entry as the default each time the page loads.
            this.resolution.SelectedIndex = 4;
        }
    }
}
