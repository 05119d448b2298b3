/*
 * Keeps the schedule calendar's left-panel list of group sections in step with the CMS group list
 * and with messenger traffic. Turning the recipient on in the constructor registers four
 * token-keyed handlers that add, rename, delete or rebuild sections, and deactivation unregisters
 * the same four. Each path that adds, deletes or rebuilds sections then recomputes IsEnableSendAll
 * from whether any section remains. AddNewGroup only fills in a default name and opens a naming
 * dialog. Sections are added by the AddScheduleGroupName handler.
 */
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.ViewModels.Messager;
using System.Collections.ObjectModel;
using System.Linq;
using LorviZa.Views.Pages.CMS.PlayList;
using CommunityToolkit.Mvvm.Input;
using System.Collections.Generic;
using LorviZa.Utilities;
using LorviZa.Views.Windows;
using Newtonsoft.Json.Linq;
using System.Windows.Media.Media3D;
using GarvoLio.Data;

namespace LorviZa.ViewModels.CMS.Schedule;

public partial class CalendarLeftPanelViewModel : ObservableRecipient
{
    public CalendarLeftPanelViewModel()
    {
        // Setting IsActive to true runs OnActivated, so the handlers are registered before the
        // first RefreshGroup fills the list.
        IsActive = true;
        RefreshGroup();
    }

    protected override void OnActivated()
    {

        // The string token acts as the channel, so only messages sent with this token reach the
        // handler, and the sender argument o is ignored.
        WeakReferenceMessenger.Default.Register<TransferValueMessage<PlaylistDataMessage>, string>(this, MessageToken.AddScheduleGroupName, (o, m) => AddScheduleGroupName(m));
        WeakReferenceMessenger.Default.Register<CalendarGroupSectionViewModel, string>(this, MessageToken.DeletGroupItem, (o, m) => DeleteGroup(m));
        WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.RefreshScheduleFmp, (o, m) => RefreshGroup());
        WeakReferenceMessenger.Default.Register<TransferValueMessage<PlaylistDataMessage>, string>(this, MessageToken.UpateScheduleGroupName, (o, m) => UpateScheduleGroupName(m));

    }
    /// <summary>
    /// A null payload or a null name is ignored. If the name fails validation, a warning dialog is
    /// shown and the group is still created only when that dialog returns true. Any other result
    /// stops here.
    /// </summary>
    private void AddScheduleGroupName(TransferValueMessage<PlaylistDataMessage> m)
    {
        var dataMessage = m.TValue;
        if (dataMessage == null || dataMessage.Name == null)
        {
            return;
        }
        if (!MediaFileHelper.ValidateInputStr(dataMessage.Name))
        {
            var title = LanguageUtils.GetLanguageText("WM_CMS_ICL_Title");
            var conent = LanguageUtils.GetLanguageText("WM_CMS_ICL_Content");
            if (new MessageBoxWindow(default, title, conent, "", LanguageUtils.GetLanguageText("GL_Close"))
            {
                MessageIcon = MessageBoxWindow.IconType.Warning
            }.ShowDialog() is not true)
            {
                return;
            }
        }
        GroupContents gc = new GroupContents();
        // The factory creates the group contents and supplies its ContentsId, which becomes the
        // key of the new section. The entered name is then copied onto the created contents.
        GroupContents createdGroup = (GroupContents)IIAController.Controller.CmsFactory.Defalut.CreateContent(gc);
        CalendarGroupSectionViewModel newGroup = new CalendarGroupSectionViewModel
        {
            GroupId = createdGroup.ContentsId,
            GroupName = dataMessage.Name,
        };
        createdGroup.ContentsName = newGroup.GroupName;
        GroupSections.Add(newGroup);
        // For example, after the first add Count is 1, so the send-all button becomes enabled.
        if (GroupSections.Count > 0) IsEnableSendAll = true;
        else IsEnableSendAll = false;
    }

    /// <summary>
    /// Uses the same validate-then-confirm rule as adding, then renames both the data-manager group
    /// and the section view model whose id equals the message Id.
    /// </summary>
    private void UpateScheduleGroupName(TransferValueMessage<PlaylistDataMessage> m)
    {
        var dataMessage = m.TValue;
        if (!MediaFileHelper.ValidateInputStr(dataMessage.NewName))
        {
            var title = LanguageUtils.GetLanguageText("WM_CMS_ICL_Title");
            var conent = LanguageUtils.GetLanguageText("WM_CMS_ICL_Content");
            if (new MessageBoxWindow(default, title, conent, "", LanguageUtils.GetLanguageText("GL_Close"))
            {
                MessageIcon = MessageBoxWindow.IconType.Warning
            }.ShowDialog() is not true)
            {
                return;
            }
        }
        var group = Controller.CmsDataManager.Default.GroupList.FirstOrDefault(g => g.ContentsId == dataMessage?.Id);
        group.ContentsName = dataMessage?.NewName;
        var groupVM = GroupSections.FirstOrDefault(g => g.GroupId == dataMessage?.Id);
        groupVM.GroupName = dataMessage.NewName;

    }

    /// <summary>
    /// Removes this exact section instance, and a null message does nothing. Only the view-model
    /// list and the send-all flag change here.
    /// </summary>
    public void DeleteGroup(CalendarGroupSectionViewModel msg)
    {
        if (msg != null )
         {
            GroupSections.Remove(msg);
            if (GroupSections.Count > 0) IsEnableSendAll = true;
            else IsEnableSendAll = false;
        };

    }

    /// <summary>
    /// Unregisters exactly the four message/token pairs registered in OnActivated, so any new
    /// registration needs a matching entry here.
    /// </summary>
    protected override void OnDeactivated()
    {
        WeakReferenceMessenger.Default.Unregister<TransferValueMessage<PlaylistDataMessage>, string>(this, MessageToken.AddScheduleGroupName);
        WeakReferenceMessenger.Default.Unregister<CalendarGroupSectionViewModel, string>(this, MessageToken.DeletGroupItem);
        WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.RefreshScheduleFmp);
        WeakReferenceMessenger.Default.Unregister<TransferValueMessage<PlaylistDataMessage>, string>(this, MessageToken.UpateScheduleGroupName);
    }

    /// <summary>Groups list</summary>
    [ObservableProperty]
    private ObservableCollection<CalendarGroupSectionViewModel> _groupSections = new();

    /// <summary>
    /// // 禁用全局发送按钮IsEnableSendAll
    /// </summary>
    [ObservableProperty]
    private bool _isEnableSendAll = false;

    /// <summary>
    /// 点击AddGroup按钮
    /// </summary>
    [RelayCommand]
    public void AddNewGroup()
    {
        // Utilities.Maximum caps the group count. At or above it a warning appears, and the naming
        // dialog still opens only if that warning returns true.
        if (GroupSections.Count >= Utilities.Utilities.Maximum)
        {
            var title= LanguageUtils.GetLanguageText("WM_CMS_MG_Title");
            var conent = LanguageUtils.GetLanguageText("WM_CMS_MG_Content");
            var dialogResult = new MessageBoxWindow(null,title , conent, "", LanguageUtils.GetLanguageText("GL_Close"))
            {
                MessageIcon = MessageBoxWindow.IconType.Warning
            }.ShowDialog();
            if (dialogResult is not true)
                return;
        }
        // The default name is derived from the existing group names using the prefix "Group".
        string defaultGroupName = Utilities.Utilities.GetDefaultName (Controller.CmsDataManager.Default.GroupList,"Group");
        var playListAddGroup = new PlaySyncAddGroup();
        // This flag tells the dialog that its parent is not the playlist page.
        playListAddGroup.blnParentIsPlayListPage = false;
        PlaylistDataMessage message = new PlaylistDataMessage()
        {
            Name = defaultGroupName,
        };
        // The default name is sent after the dialog object has been constructed but before it is
        // shown modally.
        WeakReferenceMessenger.Default.Send(new TransferValueMessage<PlaylistDataMessage>(message), MessageToken.GetPlaySyncGroupName);
        PopWindowHelper.ShowDialogWindow(playListAddGroup);
    }

    [RelayCommand]
    public void SendAllSchedule()
    {
        // Continues only when at least one section has a schedule and at least one checked device,
        // and then only after the user confirms with OK.
        if (GroupSections.Count(x => x.FmpList.Count(fmp => fmp.IsChecked)>0 && x.Schedule !=null) > 0)
        {
            bool ? result = new MessageBoxWindow(null, LanguageUtils.GetLanguageText("NM_CMS_DTA_Title"), LanguageUtils.GetLanguageText("NM_CMS_DTR_Content"), LanguageUtils.GetLanguageText("GL_OK"), LanguageUtils.GetLanguageText("GL_Cancel")) { MessageIcon = MessageBoxWindow.IconType.Info }.ShowDialog();
            if (result == true)
            {
                // The upload window runs modally. After it closes, its ScheduleGroupSections are
                // read by the same index i as this panel's sections, so the two lists are expected
                // to line up in order and length.
                UploadingFilesToFMPWindow win = new UploadingFilesToFMPWindow(LanguageUtils.GetLanguageText("NM_CMS_SES_Title"), LanguageUtils.GetLanguageText("NM_CMS_SES_Content"), LanguageUtils.GetLanguageText("CMS_S_SendM_SendingSAbort"), false);
                win.ShowDialog();
                for (int i = 0; i < GroupSections.Count; i++)
                {
                    var checkedItem=GroupSections[i].FmpList.Where(x => x.IsChecked).ToList();
                    ObservableCollection<FmpItem> fmpList = win.ScheduleGroupSections[i].FmpList;
                    foreach (var item in checkedItem)
                    {
                        // Devices are matched by ContensId. When the upload window's connection
                        // result differs from the item's, the item is unchecked and its connection
                        // and selection flags are cleared, so that device is no longer selected.
                        var fe = fmpList.FirstOrDefault(x=>x.Fmp.ContensId.Equals(item.Fmp.ContensId));
                        if(fe != null)
                        {
                            if(fe.IsConnectSuccess != item.IsConnectSuccess)
                            {
                                item.IsChecked = false;
                                item.IsConnectSuccess = false;
                                item.Fmp.IsSelected = false;
                                item.Fmp.IsScheduleSelected = false;
                                item.Fmp.IsConnectSuccess = false;
                            }
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// Discards all current sections and builds one section per group in the data manager, each
    /// created from its ContentsId.
    /// </summary>
    private void RefreshGroup()
    {
        GroupSections.Clear();
        foreach (GroupContents group in Controller.CmsDataManager.Default.GroupList)
        {
            CalendarGroupSectionViewModel section = new CalendarGroupSectionViewModel(group.ContentsId);
            GroupSections.Add(section);
        }
        if (GroupSections.Count > 0) IsEnableSendAll = true;
        else IsEnableSendAll = false;
    }
}
