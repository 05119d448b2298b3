/*
 * Drives the playlist list on the CMS playlist-editing timeline: it keeps a collection of playlist
 * models, the current selection and a zoom slider value, and offers commands to add, rename,
 * duplicate, delete and zoom. Adding and renaming open a dialog after sending it the name through
 * the messenger; the result comes back through the AddPlaylistName or UpatePlaylistName message,
 * whose handlers change CmsDataManager's playlist data and rebroadcast the whole collection. Every
 * change of selection is announced with ChangeSelectedPlaylist so other views follow it. Message
 * handlers are registered when the instance activates in its constructor and removed in
 * OnDeactivated.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAService.ServiceModel;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.CMS;
using LorviZa.Views.Pages.CMS.PlayList;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;

namespace LorviZa.ViewModels.CMS.Playlist
{
    internal partial class EditPlaylistTimelineSectionViewModel : ObservableRecipient
    {
        #region ObservableProperty
        [ObservableProperty]
        private ObservableCollection<PlayListContentModel> _playlistItems = new ObservableCollection<PlayListContentModel>();

        /// <summary>
        /// Starts true and is set false only when a playlist gets selected on import or add; it
        /// turns true again when the list becomes empty.
        /// </summary>
        [ObservableProperty]
        private bool _isShowHint = true;

        /// <summary>
        /// Timeline zoom level, moved in steps of 1.0 by the zoom commands and kept between
        /// SliderMin and SliderMax (1 to 600).
        /// </summary>
        [ObservableProperty]
        private double _sliderValue = 1;

        [ObservableProperty]
        private double _sliderMin = 1;

        [ObservableProperty]
        private double _sliderMax = 600;

        #endregion

        #region Data Member

        private PlayListContentModel _selectedItem;

        /// <summary>
        /// True only while SetProperty runs inside the SelectedItem setter, so handlers called
        /// synchronously by the PropertyChanged notification can tell a selection change from other
        /// updates.
        /// </summary>
        public bool IsSelectedItemChanged { get; set; }

        public PlayListContentModel SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                // An equal value does nothing, so no message is sent and the flag is not touched.
                if (_selectedItem != value)
                {
                    this.IsSelectedItemChanged = true;
                    SetProperty(ref _selectedItem, value);
                    this.IsSelectedItemChanged = false;
                    // The view section shows the playlist selected here.
                    if (value != null)
                    {
                        // Setting null, as happens when the last playlist is deleted, sends no
                        // message.
                        WeakReferenceMessenger.Default.Send(value, MessageToken.ChangeSelectedPlaylist);
                    }
                }
            }
        }
        #endregion

        #region Action

        [RelayCommand]
        private void AddPlayList()
        {
            // The limit check runs before the name is made; when the warning dialog does not
            // return true, nothing is created.
            if (PlaylistItems.Count >= Utilities.Utilities.Maximum)
            {
                MessageBoxWindow mb = new MessageBoxWindow(null,
                            LanguageUtils.GetLanguageText("WM_CMS_MP_Title"),
                            LanguageUtils.GetLanguageText("WM_CMS_MP_Content"),
                            "", LanguageUtils.GetLanguageText("GL_Close"));

                mb.MessageIcon = MessageBoxWindow.IconType.Warning;

                if (mb.ShowDialog() != true)
                {
                    return;
                }
            }
            // The default name is built against every playlist in CmsDataManager, not only the
            // ones shown here.
            string name = Utilities.Utilities.GetDefaultName<PlayListContents>(CmsDataManager.Default.PlayListList,  "Playlist");

            EditPlaylistAdd newplaylistadd = new EditPlaylistAdd();

            var dataMessage = new PlaylistDataMessage()
            {
                Name = name,
            };

            // The dialog is created before this send, so a recipient it registers on construction
            // can receive the proposed name; the new playlist itself is created later in
            // AddPlayListName when the AddPlaylistName message arrives.
            WeakReferenceMessenger.Default.Send(new TransferValueMessage<PlaylistDataMessage>(dataMessage), MessageToken.GetPlaylistName);

            PopWindowHelper.ShowDialogWindow(newplaylistadd);
        }

        [RelayCommand]
        private void RenamePlaylist(object obj)
        {
            // The command parameter is expected to be a PlayListContentModel; anything else fails
            // at the cast below.
            if (obj == null)
            {
                return;
            }

            var play = (PlayListContentModel)obj;
            RenamePlaylist newplaylistadd = new RenamePlaylist();

            // The id lets UpdatePlayListName find the same playlist when the dialog answers with
            // UpatePlaylistName.
            var dataMessage = new PlaylistDataMessage()
            {
                Id = play.ContentsId,
                Name = play.Name,
            };

            WeakReferenceMessenger.Default.Send(new TransferValueMessage<PlaylistDataMessage>(dataMessage), MessageToken.GetPlaylistName);

            PopWindowHelper.ShowDialogWindow(newplaylistadd);

        }

        [RelayCommand]
        private void DuplicatePlaylist(object obj)
        {
            // Same limit check and warning as AddPlayList; creating the copy continues only if the
            // dialog returns true.
            if (PlaylistItems.Count >= Utilities.Utilities.Maximum)
            {
                MessageBoxWindow mb = new MessageBoxWindow(null,
                            LanguageUtils.GetLanguageText("WM_CMS_MP_Title"),
                            LanguageUtils.GetLanguageText("WM_CMS_MP_Content"),
                            "", LanguageUtils.GetLanguageText("GL_Close"));

                mb.MessageIcon = MessageBoxWindow.IconType.Warning;

                if (mb.ShowDialog() != true)
                {
                    return;
                }
            }


            if (obj == null)
            {
                return;
            }

            PlayListContentModel plList = (PlayListContentModel)obj;
            string name = Utilities.Utilities.GetCopyName<PlayListContents>(CmsDataManager.Default.PlayListList,  plList.Name);
            // The copy name can grow past the input limit, for example when the source name is
            // already near it; the copy is still made if the warning dialog returns true.
            if (name.Length > Utilities.Utilities.InputMaxLength)
            {
                MessageBoxWindow mb = new MessageBoxWindow(null,
                    LanguageUtils.GetLanguageText("WM_CMS_EC_Title"),
                    LanguageUtils.GetLanguageText("WM_CMS_EC_Content"),
                       "", LanguageUtils.GetLanguageText("GL_Close"));

                mb.MessageIcon = MessageBoxWindow.IconType.Warning;

                if (mb.ShowDialog() != true)
                {
                    return;
                }
            }

            PlayListContents playListContent = new PlayListContents()
            {
                ContentsName = name,
                ContentsType = ContentsTypes.PlayList
            };

            // The factory builds the content; the name is written again afterwards, and the copy
            // gets a fresh VersionId and the source's resolution.
            PlayListContents newplayList = (PlayListContents)IIAController.Controller.CmsFactory.Defalut.CreateContent(playListContent);
            newplayList.ContentsName = name;

            newplayList.VersionId = Guid.NewGuid().ToString();
            newplayList.ResoutionScale = plList.PlayListResolution;

            PlayListContentModel listContent = new PlayListContentModel
            {
                ChildrenContent = new ObservableCollection<PlayItemControl>(),

                PlaylistContent = newplayList,
            };



            // Each item is copied with a new ContentsId and the new playlist's id, but it keeps
            // the source item's MediaId.
            foreach (PlayItemInformation item in plList.PlaylistContent.PlayItemList)
            {
                PlayItemInformation newContent = new PlayItemInformation()
                {
                    ContentsId = Guid.NewGuid().ToString(),
                    ContentsName = item.ContentsName,
                    ContentsType = item.ContentsType,
                    DefaultDuration = item.DefaultDuration,
                    DefaultInTime = item.DefaultInTime,
                    DefaultThumbnailTime = item.DefaultThumbnailTime,
                    Duration = item.Duration,
                    UpdateDateTime = item.UpdateDateTime,
                    InTime = item.InTime,
                    MediaId = item.MediaId,
                    OutTime = item.OutTime,
                    PlayBackStaTime = item.PlayBackStaTime,
                    PlaylistId = newplayList.ContentsId,
                    SourcePath = item.SourcePath,
                    FileSize = item.FileSize,
                    FadeInTime = item.FadeInTime,
                    FadeOutTime = item.FadeOutTime
                };

                IIATimelineMediaContent mediaContent = CmsDataManager.Default.GetIIATimelineMediaContent(item.MediaId);
                // Timeline media content and thumbnail are registered under newContent.MediaId,
                // which has the same value as item.MediaId.
                CmsDataManager.Default.AddIIATimelineMediaContent(newContent.MediaId, mediaContent);

                ImageSource imgsource = CmsDataManager.Default.GetContentThumbnail(item.MediaId);
                CmsDataManager.Default.AddContentThumbnail(newContent.MediaId, imgsource);

                newplayList.PlayItemList.Add(newContent);

                PlayItemControl przitem = new PlayItemControl(newContent);

                listContent.ChildrenContent.Add(przitem);

            }

            // The playlist thumbnail is copied to the new ContentsId only when the source has one.
            ImageSource imageSource = CmsDataManager.Default.GetContentThumbnail(plList.ContentsId);
            if (imageSource != null)
            {
                CmsDataManager.Default.AddContentThumbnail(newplayList.ContentsId, imageSource);
            }

            // Selecting before adding sends ChangeSelectedPlaylist with the copy before it appears
            // in PlaylistItems.
            SelectedItem = listContent;

            PlaylistItems.Add(listContent);

        }

        [RelayCommand]
        private void DeletePlaylist(object obj)
        {
            // A first confirmation is always asked; cancelling leaves everything unchanged.
            if (obj == null)
                return;

            var msg = new MessageBoxWindow(null,
                    LanguageUtils.GetLanguageText("WM_CMS_DP_Title"),
                    LanguageUtils.GetLanguageText("WM_CMS_DP_Content"),
                    LanguageUtils.GetLanguageText("GL_OK"), LanguageUtils.GetLanguageText("GL_Cancel"));

            msg.MessageIcon = MessageBoxWindow.IconType.Warning;

            var res = msg.ShowDialog();
            if (res != true)
            {
                return;
            }

            var item = (PlayListContentModel)obj;
            // Looks across every timetable for an entry that points at this playlist, to decide
            // whether a second warning is needed.
            var timetable = CmsDataManager.Default.TimeTableList
                .SelectMany(tb => tb.PlayListInfoList).FirstOrDefault(pl => pl.PlayListContentId == item.ContentsId);


            if (timetable == null)
            {
                // The next selection is chosen before removal, because SetSelectItem needs the
                // item's current index.
                SetSelectItem(item);
                PlaylistItems.Remove(item);
                CmsDataManager.Default.DeleteContents(item.ContentsId);
                CmsDataManager.Default.DeleteContentThumbnail(item.ContentsId);
                MediaFileHelper.DeleteThumbnailFromDisk(item.ContentsId);
                // The same deletion steps run in both branches: model, stored content, cached and
                // on-disk thumbnail, then a message with the id for other views.
                WeakReferenceMessenger.Default.Send(item.ContentsId, MessageToken.DeletePlaySyncPlaylist);
            }
            else
            {
                msg = new MessageBoxWindow(null,
                         LanguageUtils.GetLanguageText("WM_CMS_AT_Title"),
                         LanguageUtils.GetLanguageText("WM_CMS_AT_Content"),
                          LanguageUtils.GetLanguageText("GL_OK"), LanguageUtils.GetLanguageText("GL_Cancel"));

                msg.MessageIcon = MessageBoxWindow.IconType.Warning;
                res = msg.ShowDialog();


                if (res == true)
                {
                    SetSelectItem(item);
                    PlaylistItems.Remove(item);
                    CmsDataManager.Default.DeleteContents(item.ContentsId);
                    CmsDataManager.Default.DeleteContentThumbnail(item.ContentsId);
                    MediaFileHelper.DeleteThumbnailFromDisk(item.ContentsId);
                    WeakReferenceMessenger.Default.Send(item.ContentsId, MessageToken.DeletePlaySyncPlaylist);

                    // After the second confirmation, every timetable entry pointing at the deleted
                    // playlist is removed too.
                    CmsDataManager.Default.TimeTableList
                .ForEach(timetable =>
                {
                    var item1 = timetable.PlayListInfoList;
                    // Walking backwards lets entries be removed without shifting the ones not yet
                    // checked; with two matches at indexes 1 and 3, index 3 goes first and index 1
                    // keeps its place.
                    for (int i = item1.Count - 1; i >= 0; i--)
                    {
                        if (item.ContentsId == item1[i].PlayListContentId)
                        {
                            item1.Remove(item1[i]);
                        }

                    }
                });
                }
            }

            // Shows the hint when the list is empty after the delete; a cancelled second warning
            // leaves the list as it was.
            if (PlaylistItems.Count == 0)
            {
                IsShowHint = true;
            }
            
        }
        

        /// <summary>
        /// Writes the combo box's selected value into the selected playlist's ResoutionScale,
        /// refreshes the model, then broadcasts the new aspect; IsSelectItem tells receivers
        /// whether the call came while SelectedItem was being changed.
        /// </summary>
        [RelayCommand]
        public void SelectionChanged(object obj)
        {
            // The combo box is read only when the selected playlist has content.
            ComboBox comboBox = obj as ComboBox;
            if (this.SelectedItem != null)
            {
                if (this.SelectedItem.PlaylistContent != null)
                {

                    //set displaysize
                    this.SelectedItem.PlaylistContent.ResoutionScale = comboBox.SelectedValue.ToString();
                    this.SelectedItem.Refresh();
                }

                var dataMessage = new PlayListUpdateAspectReadyMedia();

                dataMessage.IsSelectItem = this.IsSelectedItemChanged;
                dataMessage.Aspect = SelectedItem.GetPlayListResolutionAspect;

                WeakReferenceMessenger.Default.Send(dataMessage, MessageToken.UpdatePlayListResolution);

            }
        }

        /// <summary>
        /// Picks the playlist to select once the given one is removed: the next one if there is
        /// one, else the previous one, else none. With three items, removing index 1 selects index
        /// 2, removing index 2 selects index 1, and removing the only item selects null.
        /// </summary>
        private void SetSelectItem(PlayListContentModel item)
        {
            int cr = PlaylistItems.IndexOf(item);
            int count = PlaylistItems.Count;
            if (cr < count - 1)
            {
                SelectedItem = PlaylistItems[cr + 1];
            }
            else
            {
                if (cr - 1 < 0)
                {
                    SelectedItem = null;
                }
                else
                {
                    SelectedItem = PlaylistItems[cr - 1];
                }
            }
        }

        [RelayCommand]
        private void ZoomSmall()
        {
            // Stepping down from 1.5 gives 0.5, which is clamped back to SliderMin of 1.
            this.SliderValue -= 1.0;

            if (this.SliderValue <= SliderMin)
            {
                this.SliderValue = SliderMin;
            }
        }

        [RelayCommand]
        private void ZoomBig()
        {
            // Stepping up from 599.5 gives 600.5, which is clamped to SliderMax of 600.
            this.SliderValue += 1.0;
            if (this.SliderValue >= SliderMax)
            {
                this.SliderValue = SliderMax;
            }
        }

        #endregion

        #region Life Period & Register Message

        public EditPlaylistTimelineSectionViewModel()
        {
            // Setting IsActive to true calls OnActivated, which registers the message handlers
            // below.
            this.IsActive = true;

        }

        /// <summary>
        /// Every registration uses a string token, and OnDeactivated removes each of the same five.
        /// </summary>
        protected override void OnActivated()
        {

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ImportOldEditPlaylist, (o, p) =>
            {
                ImportOldEditPlaylist(p);
            });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ImportEditPlaylist, (o, m) =>
            {
                ImportEditPlaylist(m);
            });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateTimeScaleData, (o, m) =>
            {
                UpdateTimeScaleData(m);
            });

            WeakReferenceMessenger.Default.Register<TransferValueMessage<PlaylistDataMessage>, string>(this, MessageToken.AddPlaylistName, (o, m) =>
            {
                AddPlayListName(m);
            });

            WeakReferenceMessenger.Default.Register<TransferValueMessage<PlaylistDataMessage>, string>(this, MessageToken.UpatePlaylistName, (o, m) =>
            {
                UpdatePlayListName(m);
            });

        }

        /// <summary>
        /// The old import message is handled the same way as the current one; its text argument is
        /// not used.
        /// </summary>
        private void ImportOldEditPlaylist(string p)
        {
            ImportEditPlaylist(p);
        }

        /// <summary>
        /// Rebuilds the whole list from CmsDataManager.PlayListList; the message text is not used.
        /// </summary>
        private void ImportEditPlaylist(string m)
        {
            PlaylistItems.Clear();
            CmsDataManager.Default.PlayListList.ForEach(pls =>
            {
                // A ContentsId that is already in the new list is skipped, so duplicate entries in
                // the data manager show once.
                if (PlaylistItems.FirstOrDefault(pl => pl.PlaylistContent.ContentsId == pls.ContentsId) == null)
                {
                    PlayListContentModel listContent = new PlayListContentModel
                    {
                        PlaylistContent = pls
                    };
                    listContent.IsFitMedia = true;
                    //add child contents
                    pls.PlayItemList.ForEach(item =>
                    {
                        PlayItemControl child = new PlayItemControl(item);
                        listContent.ChildrenContent.Add(child);
                    });

                    PlaylistItems.Add(listContent);
                }
            });

            // A selection that is already set is left unchanged; the first playlist is picked only
            // when there is none.
            if (SelectedItem == null && PlaylistItems.Count > 0)
            {
                SelectedItem = PlaylistItems[0];
                IsShowHint = false;
            }

            if (this.PlaylistItems.Count == 0)
            {
                this.IsShowHint = true;
            }

            // The rebuilt collection is sent so other views work with the same instance.
            WeakReferenceMessenger.Default.Send(this.PlaylistItems, MessageToken.GetPlaylistCollection);
        }

        private void UpdateTimeScaleData(string m)
        {
            if (m == null)
            {
                return;
            }

            // The text is parsed with the current culture and written straight to SliderValue,
            // with no clamp to the slider range.
            SliderValue = double.Parse(m);

        }

        /// <summary>
        /// Applies a rename from the rename dialog: the stored playlist found by id gets the new
        /// name, and the matching model gets that playlist reassigned before the collection is
        /// rebroadcast.
        /// </summary>
        private void UpdatePlayListName(TransferValueMessage<PlaylistDataMessage> msg)
        {
            PlaylistDataMessage? dataMessage = msg.TValue;
            PlayListContents play = CmsDataManager.Default.PlayListList.FirstOrDefault(p => p.ContentsId == dataMessage?.Id);

            play.ContentsName = dataMessage?.NewName;

            PlaylistItems.FirstOrDefault(p => p.ContentsId == dataMessage?.Id).PlaylistContent = play;


            WeakReferenceMessenger.Default.Send(this.PlaylistItems, MessageToken.GetPlaylistCollection);

        }

        /// <summary>
        /// Creates the playlist the add dialog confirmed, using its name and resolution scale; a
        /// message without data is ignored.
        /// </summary>
        private void AddPlayListName(TransferValueMessage<PlaylistDataMessage> msg)
        {
            PlaylistDataMessage? dataMessage = msg.TValue;

            if (dataMessage == null)
            {
                return;
            }

            var playListContent = new PlayListContents()
            {
                ContentsName = dataMessage?.Name,
                ContentsType = ContentsTypes.PlayList
            };

            // As in DuplicatePlaylist, the name is set again after the factory call and a fresh
            // VersionId is given.
            PlayListContents newplayList = (PlayListContents)IIAController.Controller.CmsFactory.Defalut.CreateContent(playListContent);
            newplayList.ContentsName = dataMessage?.Name;

            newplayList.VersionId = Guid.NewGuid().ToString();
            newplayList.ResoutionScale = dataMessage?.ResolutionScale;

            var model = new PlayListContentModel()
            {
                PlaylistContent = newplayList
            };
            // The new playlist is selected, which sends ChangeSelectedPlaylist, before it is added
            // to the list and the collection is broadcast.
            SelectedItem = model;
            IsShowHint = false;

            PlaylistItems.Add(model);
            WeakReferenceMessenger.Default.Send(this.PlaylistItems, MessageToken.GetPlaylistCollection);

        }

        /// <summary>
        /// Removes the same five registrations made in OnActivated, so a deactivated instance
        /// handles no more of these messages.
        /// </summary>
        protected override void OnDeactivated()
        {
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<PlaylistDataMessage>, string>(this, MessageToken.AddPlaylistName);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<PlaylistDataMessage>, string>(this, MessageToken.UpatePlaylistName);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateTimeScaleData);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ImportEditPlaylist);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ImportOldEditPlaylist);
        }

        #endregion
    }
}
