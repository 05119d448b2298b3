/*
 * Dialog page for picking playlists to add under the content identified by ContentId. The opener
 * sets AddedPlaylist, which locks already-added entries as selected and, once 99 are present,
 * disables every unselected one. OK collects only the entries newly selected, stamps them with
 * ContentId, closes the window and sends the list on GetPlaylistItems.
 */
using LorviZa.ViewModels.CMS.Playlist;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Utilities;

namespace LorviZa.Views.Pages.CMS.PlayList
{
    /// <summary>
    /// Interaction logic for PlaySyncAddPlaylist.xaml
    /// </summary>
    public partial class PlaySyncAddPlaylist : Page
    {
        private PlaySyncAddPlaylistViewModel viewModel;
        public string ContentId { get; set; }

        /// <summary>
        /// Write-only pass-through to the view model's IsDisappear.
        /// </summary>
        public bool IsDisappear
        {
            set
            {
                viewModel.IsDisappear = value;
            }
        }

        private List<PlaylistItemModel> addPlaylist;

        /// <summary>
        /// Entries are matched by PlaylistContent.ContentsId; the stored list is also what
        /// Okbtn_Click filters against.
        /// </summary>
        public List<PlaylistItemModel> AddedPlaylist
        {
            set
            {
                addPlaylist = value;
                foreach (var item in viewModel.PlaylistCollection)
                {
                    if (addPlaylist.FirstOrDefault(pl => pl.PlaylistContent.ContentsId == item.PlaylistContent.ContentsId) != null)
                    {
                        item.IsSelected = true;
                        item.IsEnabled = false;
                    }
                }

                // With exactly 99 already added, every entry not yet selected is disabled, so
                // nothing more can be picked; at 98 no extra entry is disabled.
                if (addPlaylist.Count == 99)
                {
                    foreach (PlaySyncAddPlaylistItemModel item in viewModel.PlaylistCollection)
                    {
                        if (!item.IsSelected)
                            item.IsEnabled = false;
                    }
                }
            }
        }

        public PlaySyncAddPlaylist()
        {
            viewModel = new PlaySyncAddPlaylistViewModel();
            DataContext = viewModel;

            InitializeComponent();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Utilities.Utilities.CloseWindow(this);
        }

        private void Okbtn_Click(object sender, RoutedEventArgs e)
        {
            // An empty list closes the dialog without sending anything.
            if (viewModel.PlaylistCollection.Count == 0)
            {
                Utilities.Utilities.CloseWindow(this);
                return;
            }

            List<PlaySyncAddPlaylistItemModel> selectedItems = new List<PlaySyncAddPlaylistItemModel>();
            foreach (var item in viewModel.PlaylistCollection)
            {
                // Entries already in addPlaylist are selected but skipped, so only new picks are
                // stamped and sent.
                if (item.IsSelected
                    && addPlaylist.FirstOrDefault(pl => pl.PlaylistContent.ContentsId == item.PlaylistContent.ContentsId) == null)
                {
                    item.ParentContentId = ContentId;
                    selectedItems.Add(item);
                }
            }

            if (selectedItems.Count == 0)
            {
                Utilities.Utilities.CloseWindow(this);
                return;
            }

            // The window closes before the send, so the receiver handles the items after the
            // dialog is gone.
            Utilities.Utilities.CloseWindow(this);
            WeakReferenceMessenger.Default.Send<TransferValueMessage<List<PlaySyncAddPlaylistItemModel>>, string>(new TransferValueMessage<List<PlaySyncAddPlaylistItemModel>>(selectedItems), MessageToken.GetPlaylistItems);
        }
    }
}
