/*
 * Keeps the play-sync left panel's list of group sections in step with the group list held by
 * CmsDataManager.Default, and reacts to messenger tokens that add, rename, delete or refresh
 * groups. The constructor hooks the collection's change events, activates the messenger
 * registrations and then runs RefreshGroup, which rebuilds the sections and their FMP models from
 * the data manager. Group add and rename flow through a dialog that sends its result back on a
 * messenger token; the handlers then update both the data manager and the matching section.
 * Switching off play sync disconnects DR-server FMPs on the UI thread. The Send All flag follows
 * the section count and is cleared while the timeline plays.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using GarvoLio.Data;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.CMS.PlayList;
using LorviZa.Views.Windows;
using SharpCompress;
using static LorviZa.Controller.ProjectManager;
using static LorviZa.Utilities.LogUtils;

namespace LorviZa.ViewModels.CMS.Playlist
{
    public partial class PlaySyncLeftPanelViewModel : ObservableRecipient
    {
        public string ContentId { get; set; }
        /// <summary>
        /// Set on the first group added through AddPlaySyncGroupName and never reset, so the
        /// "FirstCreate" notice is sent at most once per instance of this view model.
        /// </summary>
        private bool isCreateGroup = false;
        [ObservableProperty]
        private bool _isEnableSendAll = false;

        public PlaySyncLeftPanelViewModel()
        {
            // Removing before adding keeps the handler from being attached twice. The collection
            // already exists here because field initializers run before the constructor body.
            GroupSections.CollectionChanged -= GroupSections_CollectionChanged;
            GroupSections.CollectionChanged += GroupSections_CollectionChanged;

            // Setting IsActive to true makes ObservableRecipient call OnActivated, so the message
            // handlers are registered before RefreshGroup fills the sections.
            IsActive = true;
            RefreshGroup();

        }

        private void GroupSections_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove are handled, and RemoveAt also raises Remove. Reset, Replace and
            // Move leave IsEnableSendAll unchanged.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (GroupSections.Count > 0)
                    {
                        IsEnableSendAll = true;
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    if (GroupSections.Count <= 0)
                    {
                        IsEnableSendAll = false;
                    }
                    break;
            }
        }
        [ObservableProperty]
        private ObservableCollection<PlaySyncGroupSectionViewModel> _groupSections = new ObservableCollection<PlaySyncGroupSectionViewModel>();
        /// <summary>
        /// Cleared while the play-sync timeline is playing, and set again when it stops.
        /// </summary>
        [ObservableProperty]
        public bool _disableGroupEnable = true;


        [RelayCommand]
        private void AddContentItem()
        {
            // At or above the limit, a warning dialog is shown. Adding continues only if that
            // dialog returns true.
            if (GroupSections.Count >= Utilities.Utilities.Maximum)
            {
                if (new MessageBoxWindow(null, LanguageUtils.GetLanguageText("WM_CMS_MG_Title"), LanguageUtils.GetLanguageText("WM_CMS_MG_Content"), "", LanguageUtils.GetLanguageText("GL_Close"))
                {
                    MessageIcon = MessageBoxWindow.IconType.Warning
                }.ShowDialog() != true)
                    return;
            }
            string strName = Utilities.Utilities.GetDefaultName(CmsDataManager.Default.GroupList, "Group");
            PlaySyncAddGroup panelContent = new PlaySyncAddGroup();
            panelContent.blnParentIsPlayListPage = true;
            // The proposed default name is sent on GetPlaySyncGroupName before the add-group
            // dialog opens. The chosen name later comes back on the AddPlaySyncGroupName token.
            WeakReferenceMessenger.Default.Send(new TransferValueMessage<PlaylistDataMessage>(new PlaylistDataMessage() { Name = strName }), MessageToken.GetPlaySyncGroupName);
            PopWindowHelper.ShowDialogWindow(panelContent);
        }

        [RelayCommand]
        private void UpdateContentItems()
        {
            // Counts the groups that are not yet playing on FMP, have at least one playlist item
            // and at least one checked FMP, and whose playlist has no path error. The send prompt
            // appears only if at least one group meets all four conditions.
            int playonFMPGroupCount = GroupSections.Count(x => x.IsPlayonFMP == false && x.PlaylistItemsCollection.Count > 0 && x.FmpModelsCollection.Where(fmp => fmp.IsChecked).Count() > 0 && x.PopPlaylistPathError(x.PlaylistItemsCollection.ToList()) == false);
            if (playonFMPGroupCount > 0)
            {
                if (new MessageBoxWindow(null, LanguageUtils.GetLanguageText("NM_CMS_DTA_Title"), LanguageUtils.GetLanguageText("NM_CMS_DTR_Content"),
                        LanguageUtils.GetLanguageText("GL_OK"), LanguageUtils.GetLanguageText("GL_Cancel"))
                {

                    MessageIcon = MessageBoxWindow.IconType.Info
                }.ShowDialog() == true)
                {
                    var popupUploadingFilesToDR = new UploadingFilesToFMPWindow(
                        LanguageUtils.GetLanguageText("NM_CMS_SEP_Title"),
                        LanguageUtils.GetLanguageText("NM_CMS_SEP_Content"),
                        LanguageUtils.GetLanguageText("CMS_S_SendM_SendingSAbort"), true);
                    popupUploadingFilesToDR.ShowDialog();

                    // Pairs sections by index with the upload window's PlaylistGroupSections. This
                    // relies on both lists having the same order and at least as many entries as
                    // GroupSections.
                    for (int i = 0; i < GroupSections.Count; i++)
                    {
                        var thisFmpModels = GroupSections[i].FmpModelsCollection.Where(x => x.IsChecked == true).ToList();
                        var updatedFmpModels = popupUploadingFilesToDR.PlaylistGroupSections[i].FmpModelsCollection;
                        foreach (var item in thisFmpModels)
                        {
                            var checkFmp = updatedFmpModels.FirstOrDefault(x => x.FmpObj.ContensId.Equals(item.FmpObj.ContensId));
                            // An FMP whose connection state changed during the upload is unchecked
                            // and marked as not connected, both on the item model and on its
                            // FmpObj, so it is left out of the next send.
                            if (checkFmp != null && checkFmp.BConnectingStatus != item.BConnectingStatus)
                            {
                                item.IsChecked = false;
                                item.IsConnectSuccess = false;
                                item.FmpObj.IsSelected = false;
                                item.FmpObj.IsConnectSuccess = false;
                                item.UpdateConnectionStatus();
                            }
                        }
                    }
                }
            }
        }

        [RelayCommand]
        private void UpdateContent()
        {
        }

        /// <summary>
        /// when viewmodel is activate,will call this function
        /// </summary>
        protected override void OnActivated()
        {
            // Each token registered here has a matching Unregister in OnDeactivated.
            // WeakReferenceMessenger throws if the same recipient registers the same message type
            // and token twice, so the two lists must be kept in step.
            WeakReferenceMessenger.Default.Register<TransferValueMessage<PlaylistDataMessage>, string>(this, MessageToken.AddPlaySyncGroupName, (o, m) =>
            {
                AddPlaySyncGroupName(m);
            });

            WeakReferenceMessenger.Default.Register<TransferValueMessage<PlaylistDataMessage>, string>(this, MessageToken.UpatePlaySyncGroupName, (o, m) =>
            {
                UpatePlaySyncGroupName(m);
            });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.DeletGroupItem, (o, m) =>
            {
                DeletGroupItem(m);
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.RefreshPlayListFmp, (o, m) =>
            {
                RefreshGroup();
            });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.RefreshReplaceLosedMedia, (o, m) =>
            {
                RefreshReplaceLosedMedia();
            });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.SwitchPageOffPlaySync, (o, m) =>
            {
                SwitchPageOffPlaySync();
            });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.GroupFmpDisconnectDrServer, (o, m) =>
            {
                GroupFmpDisconnectDrServer();
            });

            WeakReferenceMessenger.Default.Register<PlaySyncDataMessage, string>(this, MessageToken.PlaySyncTimelinePlaying, (o, m) =>
            {
                PlaySyncTimelinePlaying(m);
            });
        }

        private void PlaySyncTimelinePlaying(PlaySyncDataMessage m)
        {
            if (m != null)
            {
                // While playing, both the group controls and Send All are disabled. When playback
                // stops, both are enabled again.
                this.DisableGroupEnable = !m.IsPlaying;
                this.IsEnableSendAll = !m.IsPlaying;
            }
        }

        private void GroupFmpDisconnectDrServer()
        {
            SwitchPageOffPlaySync();
        }

        private void SwitchPageOffPlaySync()
        {
            bool isShow = false;
            // isShow is worked out before the loop below resets the DR-server flags. After that
            // reset the count of connected DR-server FMPs would no longer reflect the earlier
            // state. The hint shows only if some group was playing on FMP and at least one
            // connected FMP was on a DR server.
            var group = GroupSections.FirstOrDefault(g => g.IsPlayonFMP == true);
            var fmpCount = CmsDataManager.Default.GroupList.SelectMany(g => g.FmpList).Count(f => f.IsConnectSuccess && f.IsConnectionDrServer == 1);
            if (group != null && fmpCount != 0)
            {
                isShow = true;
            }

            // Invoke runs the reset synchronously on the UI thread, because it changes bound
            // collections and properties. IsSwitchPage stays true for the whole reset.
            Application.Current.Dispatcher.Invoke(() =>
            {
                Utilities.Utilities.IsSwitchPage = true;
                GroupSections.ToList().ForEach(group =>
                {
                    if (group.IsPlayonFMP)
                    {
                        group.FmpModelsCollection.ToList().ForEach(model =>
                        {
                            if (model.IsConnectionDrServer == 1)
                            {
                                var fmpController = (FmpController)ProjectManager.GetInstance().GetController(ControllerType.FmpController, model.FmpObj.ObjId);
                                // The disconnect command is sent only when DRServerCommandCheck
                                // passes, but the DR-server flags on the model and on FmpObj are
                                // cleared either way.
                                if (FmpHelper.DRServerCommandCheck())
                                {
                                    fmpController.DisconnectToDRServer();
                                }
                                model.IsConnectionDrServer = 0;
                                model.FmpObj.IsConnectionDrServer = 0;
                            }
                        });
                        group.IsPlayonFMP = false;
                    }
                });
                Utilities.Utilities.IsSwitchPage = false;
            });

            if (isShow)
            {
                FmpHelper.ShowHintWindow(5);
            }
        }

        private void RefreshReplaceLosedMedia()
        {
            // Snapshots with ToList so that a content update changing the collections cannot break
            // the enumeration.
            GroupSections.ToList().ForEach(group =>
            {
                group.PlaylistItemsCollection.ToList().ForEach(pl =>
                {
                    pl.UpdateContent();
                });
            });
        }

        /// <summary>
        /// Edit group name action
        /// </summary>
        /// <param name="m">return Id , return name </param>
        private void UpatePlaySyncGroupName(TransferValueMessage<PlaylistDataMessage> m)
        {
            var playlistDataMessage = m.TValue;
            // The data manager's group is renamed first. If no section matches the Id, the error
            // is logged through Error, and the data manager keeps the new name while the panel
            // keeps the old one.
            CmsDataManager.Default.GroupList.FirstOrDefault(g => g.ContentsId == playlistDataMessage?.Id).ContentsName = playlistDataMessage?.NewName;
            var item = GroupSections.FirstOrDefault(g => g.GroupId == playlistDataMessage?.Id);
            try
            {
                if (item == null)
                {
                    throw new InvalidOperationException($"{nameof(PlaySyncLeftPanelViewModel)}.cs UpatePlaySyncGroupName item is null");
                }
                item.GroupName = playlistDataMessage?.NewName;
            }
            catch (InvalidOperationException e)
            {
                Error(e);
            }
        }

        /// <summary>
        /// Add a new group with the given name
        /// </summary>
        /// <param name="m"></param>
        private void AddPlaySyncGroupName(TransferValueMessage<PlaylistDataMessage> m)
        {
            var playlistDataMessage = m.TValue;
            if (playlistDataMessage == null)
                return;
            var newGroup = new GroupContents();
            // The group id comes from the content the factory creates. That id links the new
            // section to the data manager entry, which RefreshGroup later uses for matching.
            var ct = (GroupContents)CmsFactory.Defalut.CreateContent(newGroup);
            PlaySyncGroupSectionViewModel cUl = new PlaySyncGroupSectionViewModel();
            cUl.GroupId = ct.ContentsId;
            cUl.GroupName = playlistDataMessage?.Name;
            ct.ContentsName = cUl.GroupName;
            // Each section holds a reference to the shared GroupSections collection, not a copy.
            cUl.GroupSections = GroupSections;
            // This Add raises CollectionChanged, which turns Send All on.
            GroupSections.Add(cUl);

            if (isCreateGroup == false)
            {
                isCreateGroup = true;
                WeakReferenceMessenger.Default.Send<string, string>("FirstCreate", MessageToken.CreatePlaySyncGroup);
            }
        }

        /// <summary>
        /// Delete Group by Id
        /// </summary>
        /// <param name="msg">Id</param>
        private void DeletGroupItem(string msg)
        {
            string itemId = msg;
            if (itemId != null)
            {
                // If no section has this id, Remove(null) returns false and raises no change
                // event, so only the data manager entry is deleted.
                var item = GroupSections.FirstOrDefault(x => x.GroupId == itemId);
                CmsDataManager.Default.DeleteContents(itemId);
                // This removal raises a Remove change; when the last section goes, Send All is
                // turned off.
                GroupSections.Remove(item);
            }
        }

        /// <summary>
        /// when viewmodel is deactivate,will call this function
        /// </summary>
        protected override void OnDeactivated()
        {
            // The base OnDeactivated is not called, so only the registrations listed here are
            // removed. Any token added to OnActivated must also be added here.
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<PlaylistDataMessage>, string>(this, MessageToken.AddPlaySyncGroupName);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<PlaylistDataMessage>, string>(this, MessageToken.UpatePlaySyncGroupName);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.DeletGroupItem);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.RefreshPlayListFmp);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.RefreshReplaceLosedMedia);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.SwitchPageOffPlaySync);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.GroupFmpDisconnectDrServer);
            WeakReferenceMessenger.Default.Unregister<PlaySyncDataMessage, string>(this, MessageToken.PlaySyncTimelinePlaying);
        }

        /// <summary>
        /// Starts from the group count plus one, padded to two digits, and counts upward until the
        /// name is not in use. For example, with three groups where "Group04" already exists, it
        /// tries "Group04" and then returns "Group05". With 99 groups it returns "Group100",
        /// because the "00" format only sets a minimum width.
        /// </summary>
        private string getGroupnName()
        {
            string strName = "Group";
            int count = CmsDataManager.Default.GroupList.Count;
            count++;
            strName += count.ToString("00");
            int sameCount = CmsDataManager.Default.GroupList.Count(o => o.ContentsName == strName);
            while (sameCount > 0)
            {
                count++;
                strName = "Group" + count.ToString("00");
                sameCount = CmsDataManager.Default.GroupList.Count(o => o.ContentsName == strName);
            }
            return strName;
        }

        private void RefreshGroup()
        {
            // Sections are deactivated during the sync and reactivated at the end, including any
            // added in between.
            GroupSections.ToList().ForEach(group =>
            {
                group.IsActive = false;
            });

            var data = CmsDataManager.Default.GroupList;

            //Delete old group
            for (int i = GroupSections.Count - 1; i >= 0; i--)
            {
                var group = GroupSections[i];
                var item = data.FirstOrDefault(gl => gl.ContentsId == group.GroupId);
                if (item == null)
                {
                    GroupSections.RemoveAt(i);
                }
                else
                {
                    //Update name
                    group.GroupName = item.ContentsName;

                    //Delete fmp
                    for (int j = group.FmpModelsCollection.Count - 1; j >= 0; j--)
                    {
                        var fmpUi = group.FmpModelsCollection[j];
                        if (fmpUi.FmpObj != null)
                        {
                            var fmp = item.FmpList.FirstOrDefault(f => f.ObjId == fmpUi.FmpObj.ObjId);
                            if (fmp == null)
                            {
                                group.FmpModelsCollection.RemoveAt(j);
                            }
                            else
                            {
                                // After this, FmpObj points to the data manager's own FMP object.
                                // That is why flag changes made through model.FmpObj elsewhere
                                // also show up in CmsDataManager.Default.GroupList.
                                group.FmpModelsCollection[j].FmpObj = fmp;
                                group.FmpModelsCollection[j].IsChecked = fmp.IsSelected;
                                group.FmpModelsCollection[j].IsConnectSuccess = fmp.IsConnectSuccess;
                                group.FmpModelsCollection[j].IsConnectionDrServer = fmp.IsConnectionDrServer;
                                group.FmpModelsCollection[j].UpdateConnectionStatus();
                            }
                        }
                    }
                }
            }

            //Add new group
            foreach (var fmpGroup in CmsDataManager.Default.GroupList)
            {
                var newGroup = GroupSections.FirstOrDefault(group => group.GroupId == fmpGroup.ContentsId);
                if (newGroup == null)
                {
                    PlaySyncGroupSectionViewModel cUl = new PlaySyncGroupSectionViewModel(fmpGroup.ContentsId);
                    GroupSections.Add(cUl);
                }
                else
                {
                    //fmp refresh
                    foreach (var fmp in fmpGroup.FmpList)
                    {
                        var updateFmpObject = newGroup.FmpModelsCollection.FirstOrDefault(fmpModel => fmpModel.FmpObj != null && fmpModel.FmpObj.ObjId == fmp.ObjId);
                        if (updateFmpObject == null)
                        {
                            FMPItemModel fmpObj = new FMPItemModel();
                            fmpObj.FmpObj = fmp;
                            fmpObj.ParentId = newGroup.GroupId;
                            fmpObj.IsChecked = fmp.IsSelected;
                            fmpObj.IsConnectSuccess = fmp.IsConnectSuccess;
                            fmpObj.IsConnectionDrServer = fmp.IsConnectionDrServer;
                            fmpObj.UpdateConnectionStatus();
                            newGroup.FmpModelsCollection.Add(fmpObj);
                        }
                    }
                }
            }

            GroupSections.ToList().ForEach(group =>
            {
                group.IsActive = true;
            });
        }
    }
}
