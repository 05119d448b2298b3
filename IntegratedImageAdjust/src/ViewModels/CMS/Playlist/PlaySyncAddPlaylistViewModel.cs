/*
 * Lists every playlist known to CmsDataManager as a PlaySyncAddPlaylistItemModel and caps how many
 * can be selected at once. Each time CheckPlaylist runs, it recounts the selected rows and enables
 * or disables the unselected ones to match the cap.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace LorviZa.ViewModels.CMS.Playlist
{
    partial class PlaySyncAddPlaylistViewModel : ObservableRecipient
    {
        [ObservableProperty]
        private ObservableCollection<PlaySyncAddPlaylistItemModel> _playlistCollection = new ObservableCollection<PlaySyncAddPlaylistItemModel>();

        [ObservableProperty]
        private bool _isDisappear = true;

        public PlaySyncAddPlaylistViewModel()
        {
            IsActive = true;
            RefreshPlayList();
        }

        /// <summary>
        /// This is the cap on selected rows. Once 99 are selected, every unselected row is
        /// disabled, and dropping back to 98 re-enables them all.
        /// </summary>
        private int chooseCount = 99;

        [RelayCommand]
        private void CheckPlaylist(object obj)
        {
            if (obj == null)
            {
                return;
            }
            // Selected rows are skipped in both branches, so a selected row keeps its IsEnabled
            // value.
            if(PlaylistCollection.Count(it => it.IsSelected) >= chooseCount)
            {
                foreach (var item in PlaylistCollection)
                {
                    if (item.IsSelected)
                    {
                        continue;
                    }
                    item.IsEnabled = false;
                }
            }
            else
            {
                foreach (var item in PlaylistCollection)
                {
                    if (item.IsSelected)
                    {
                        continue;
                    }
                    item.IsEnabled = true;
                }
            }
        }

        [RelayCommand]
        private void DeletePlaylist(object obj)
        {

        }

        [RelayCommand]
        private void UpdatePlaylist(object obj)
        {

        }

        void RefreshPlayList()
        {
            // Clearing first means a repeated refresh rebuilds the list instead of appending
            // duplicates.
            PlaylistCollection.Clear();
            foreach (var item in CmsDataManager.Default.PlayListList)
            {
                var playitem = new PlaySyncAddPlaylistItemModel(item);
                PlaylistCollection.Add(playitem);
            }
        }
    }
}
