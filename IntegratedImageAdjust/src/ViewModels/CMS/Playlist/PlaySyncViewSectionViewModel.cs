/*
 * Keeps one tile control per playlist that is playing for a sync group, in Playinglist, and sizes
 * those tiles to fit a grid of ColumnNum by RowNum cells. Three messenger tokens registered in
 * OnActivated drive it. AddPlaylistPlaying adds a tile, or replaces the tile of the same group.
 * CancelPlaylistPlaying removes a tile, and CreatePlaySyncGroup switches the hint text off. After
 * each add or cancel, SetItemControlWH recomputes tile sizes from ActualWidth and ActualHeight,
 * and ShowPlayingEvent tells the view to redraw. OnDeactivated unregisters the same three tokens.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.CMS.CMSControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using LorviZa.Common.CommonEnum;

namespace LorviZa.ViewModels.CMS.Playlist
{
    internal partial class PlaySyncViewSectionViewModel : ObservableRecipient
    {
        public event Action? ShowPlayingEvent;
        public event Action<double,double> SetItemControlViewWH;
        /// <summary>
        /// List order is tile order, and a replacement takes the position of the tile it replaces.
        /// </summary>
        public List<PlaySyncViewItemControl> Playinglist = new ();
        /// <summary>
        /// Last control built or updated by AddPlaylistPlaying; its DataView's resolution scale
        /// sets the aspect ratio used for every tile in SetItemControlWH.
        /// </summary>
        public PlaySyncViewItemControl viewItemCtrl;
        /// <summary>
        /// While false, SetItemControlWH also rewrites the shared online video format.
        /// </summary>
        bool isPlaying = false;

        [ObservableProperty]
        private int _columnNum = 1;
        [ObservableProperty]
        private int _rowNum = 1;
        [ObservableProperty]
        private double _actualWidth;
        [ObservableProperty]
        private double _actualHeight;
        double titleHeight = 25;
        [ObservableProperty]
        private double _customWidth;
        [ObservableProperty]
        private double _customHeight;
        [ObservableProperty]
        private bool _isShowHintTxt = true;
        [ObservableProperty]
        private bool _isShowAirSpace;


        public PlaySyncViewSectionViewModel()
        {
            // Setting IsActive to true runs OnActivated, so the handlers are registered as soon as
            // the view model is constructed.
            IsActive = true;
        }

        #region OnActivated/OnDeactivated
        protected override void OnActivated()
        {
            base.OnActivated();

            // Handlers are keyed by token, so only messages sent with these exact tokens arrive
            // here.
            WeakReferenceMessenger.Default.Register<PlaySyncDataMessage, string>(this, MessageToken.AddPlaylistPlaying, (o, m) =>
            {
                AddPlaylistPlaying(m);
            });

            WeakReferenceMessenger.Default.Register<PlaySyncDataMessage, string>(this, MessageToken.CancelPlaylistPlaying, (o, m) =>
            {
                CancelPlaylistPlaying(m);
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.CreatePlaySyncGroup, (o, m) =>
            {
                CreatePlaySyncGroup(m);
            });
        }

        private void CreatePlaySyncGroup(string m)
        {
            // Blank group names are ignored; otherwise the hint is hidden and the airspace area is
            // shown.
            if (string.IsNullOrWhiteSpace(m))
            {
                return;
            }
            IsShowHintTxt = false;
            IsShowAirSpace = true;
        }

        private void CancelPlaylistPlaying(PlaySyncDataMessage m)
        {
            if (m == null)
            {
                return;
            }
            // The cancel is dropped when the playlist id is not in the CMS playlist list, even if
            // a tile for it exists.
            var PlaylistContent = CmsDataManager.Default.PlayListList.FirstOrDefault(it => it.ContentsId == m.PlaylistId);
            if (PlaylistContent != null)
            {
                PlaySyncViewItemControl targetView = null;
                // Matches on both playlist id and group id, so the same playlist shown for another
                // group keeps its tile.
                var item = Playinglist.FirstOrDefault(item => item.DataView.ContentsId == m.PlaylistId&&item.GroupControlId == m.GroupId);
                if (item != null) 
                { 
                    targetView = item; 
                    Playinglist.Remove(item);
                }
                int count = Playinglist.Count;

                // Layout is recomputed even when no tile matched; a count of 0 resets the item
                // view to the full area.
                SetItemControlWH(count);

                // The send is synchronous, so the wait cursor covers the recipients' handling of
                // the cancelled tile.
                Mouse.SetCursor(Cursors.Wait);
                if(targetView != null)
                    WeakReferenceMessenger.Default.Send(targetView, MessageToken.CancelMultiPlaylistPlaying);
                Mouse.SetCursor(Cursors.Arrow);

                ShowPlayingEvent?.Invoke();

                // With no tiles left, the airspace area is shown again.
                if (count == 0)
                {
                    IsShowAirSpace = true;
                }
            }
        }
        /// <summary>
        /// A new viewItemCtrl is created whenever the current one is already shown as a tile, so
        /// each tile keeps its own fields. Its ControlId is set only when it is created.
        /// </summary>
        private void AddPlaylistPlaying(PlaySyncDataMessage? m)
        {
            if (m == null)
            {
                return;
            }

            Mouse.SetCursor(Cursors.Wait);
            var PlaylistContent = CmsDataManager.Default.PlayListList.FirstOrDefault(it => it.ContentsId == m.PlaylistId);
            if (PlaylistContent != null)
            {
                // A control is created when there is none or the current one is in the list.
                // Otherwise only its data, group and replace flag change.
                if (viewItemCtrl == null || Playinglist.Contains(viewItemCtrl))
                {
                    // A fresh control gets a new ControlId. This branch runs when there is no
                    // control yet, or after the last control was added to Playinglist.
                    viewItemCtrl = new PlaySyncViewItemControl()
                    {
                        DataView = PlaylistContent,
                        ImgSource = CmsDataManager.Default.GetContentThumbnail(PlaylistContent.ContentsId),
                        PlaylistName = m.PlaylistName,
                        GroupName = m.GroupName,
                        ControlId = Guid.NewGuid().ToString(),
                        GroupControlId = m.GroupId,
                        IsReplace = m.IsReplace,
                    };
                }
                else
                {
                    // Reached only when the last control was removed by a cancel; it is reused and
                    // keeps its earlier ControlId.
                    viewItemCtrl.DataView = PlaylistContent;
                    viewItemCtrl.ImgSource = CmsDataManager.Default.GetContentThumbnail(PlaylistContent.ContentsId);
                    viewItemCtrl.PlaylistName = m.PlaylistName;
                    viewItemCtrl.GroupName = m.GroupName;
                    viewItemCtrl.GroupControlId = m.GroupId;
                    viewItemCtrl.IsReplace = m.IsReplace;
                }

                int count;
                //replace
                if (m.IsReplace)
                {
                    //find item in same group; if found, replace it, otherwise add the new item
                    var delItem = Playinglist.FirstOrDefault(it => it.GroupControlId == viewItemCtrl.GroupControlId);
                    if (delItem != null)
                    {
                        // Only the first tile of the group is replaced. Example: [A,B,C] where B
                        // shares the group; inserting N at index 1 gives [A,N,B,C], and removing B
                        // gives [A,N,C], so the count is unchanged.
                        var delItemIndex = Playinglist.IndexOf(delItem);
                        Playinglist.Insert(delItemIndex, viewItemCtrl);
                        Playinglist.Remove(delItem);
                    }
                    else
                    {
                        Playinglist.Add(viewItemCtrl);
                    }
                }
                else
                {
                    Playinglist.Add(viewItemCtrl);
                }

                count = Playinglist.Count;
                // The player stays hidden while ReadyMultiPlaylistPlaying recipients run
                // synchronously, then it is shown.
                viewItemCtrl.IsShowPlayer = Visibility.Hidden;
                SetItemControlWH(count);
                WeakReferenceMessenger.Default.Send(viewItemCtrl, MessageToken.ReadyMultiPlaylistPlaying);
                viewItemCtrl.IsShowPlayer = Visibility.Visible;
                ShowPlayingEvent?.Invoke();

                // Any successful add hides the airspace area.
                IsShowAirSpace = false;
            }
            // The cursor is restored even when the playlist was not found.
            Mouse.SetCursor(Cursors.Arrow);
        }
        private void SetItemControlWH(int count)
        {
            if (count == 0)//reset;
            {
                // With no tiles, the item view gets the whole section size.
                SetItemControlViewWH?.Invoke(ActualWidth, ActualHeight);
                return;
            }
            // Cell size example: 1920x1080 with 2 columns and 2 rows gives 960x540 cells.
            CustomWidth = ActualWidth / ColumnNum;
            CustomHeight = ActualHeight / RowNum;

            if (viewItemCtrl != null && viewItemCtrl.DataView != null)
            {
                var aspect = CommonGlobal.Playlist_Resolution[viewItemCtrl.DataView.ResoutionScale];
                double parentAspectRatio = aspect.X / (double)aspect.Y;
                Playinglist.ForEach(Playlist =>
                {
                    // Height is tried first. With a 16:9 ratio and a 960x540 cell, the width is
                    // 960 and fits. With an 800x540 cell the width of 960 is too wide, so it
                    // becomes 800 and the height 450.
                    Playlist.Height = CustomHeight;
                    Playlist.Width = CustomHeight * parentAspectRatio;
                    if (Playlist.Width > CustomWidth)
                    {
                        Playlist.Width = CustomWidth;
                        Playlist.Height = CustomWidth / parentAspectRatio;
                    }

                    // The same values are written once for each tile that has a play item: width
                    // fixed at 1920 and height at 1920 divided by the ratio, e.g. 1080 for 16:9.
                    if (!isPlaying && Playlist.DataView.PlayItemList.FirstOrDefault() != null)
                    {
                        MediaFileHelper.TagetOnlineVideoFormat.AspectRatio.X = aspect.X;
                        MediaFileHelper.TagetOnlineVideoFormat.AspectRatio.Y = aspect.Y;
                        MediaFileHelper.TagetOnlineVideoFormat.Resolution.Width = 1920;
                        MediaFileHelper.TagetOnlineVideoFormat.Resolution.Height = (int)(1920 / parentAspectRatio);
                    }
                });
            }
        }
        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            WeakReferenceMessenger.Default.Unregister<PlaySyncDataMessage, string>(this, MessageToken.CancelPlaylistPlaying);
            WeakReferenceMessenger.Default.Unregister<PlaySyncDataMessage, string>(this, MessageToken.AddPlaylistPlaying);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.CreatePlaySyncGroup);
        }
        #endregion

    }

}
