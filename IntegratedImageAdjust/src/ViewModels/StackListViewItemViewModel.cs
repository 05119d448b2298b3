/*
 * Manages one ordered list of projector entries for a layout. Each StackListViewItemModel in Items
 * carries a DeviceID, and its position matches the DevicseID array of the layout whose ObjId
 * equals PjLayoutId in MasterDataManager. Up and down clicks swap an entry with its neighbour in
 * both Items and that array, send a RefreshLinkDeviceList message, then recompute which arrows are
 * enabled. Delete clicks unlink a device through whichever rect layout field is set and blank the
 * entry instead of removing it. Changes to RegPjLayoutNum and AllPjLayoutNum set the background
 * brush of the simple list.
 */
using LogUtils = LorviZa.Utilities.LogUtils;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using IIAController.Controller;
using Microsoft.Extensions.Logging;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using System.Linq;
using LorviZa.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using System.Runtime.CompilerServices;
using static LorviZa.Model.ObjectTypes;
using GarvoLio.Data;
using System;

namespace LorviZa.ViewModels;

public partial class StackListViewItemViewModel : ObservableRecipient
{
    [ObservableProperty] public ContentsOutlineObject.Layout_RenderingModeListMode _orientationModeSelectIndex;

    /// <summary>
    /// 初期化フラグ
    /// </summary>
    private bool isInit = false;
    /// <summary>
    /// 3D時の矩形
    /// </summary>
    public RectLayoutLandScape rectLayoutLandScape = null;
    /// <summary>
    /// 2D時の矩形
    /// </summary>
    public RectLayoutPortrait rectLayoutPortrait = null;
    /// <summary>
    /// 簡易プロジェクター設定時の矩形
    /// </summary>
    public RectLayoutSimple rectLayoutSimple = null;

    [ObservableProperty] private string layoutNameHV;
    /// <summary>
    /// This event is declared on this class and is raised only by the OnPropertyChanged(string)
    /// method below. The generated properties notify through the override that takes
    /// PropertyChangedEventArgs.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Item order is the stack order, and the up/down handlers use an item's index here as the
    /// index into the layout's DevicseID array. Items must be assigned before any click handler
    /// runs, because each handler searches it.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<StackListViewItemModel> items;

    /// <summary>
    /// Each click handler sets this to the entry whose DeviceID matches its argument, or to null
    /// when none matches.
    /// </summary>
    [ObservableProperty]
    private StackListViewItemModel selectedItem;

    /// <summary>
    /// Key matched against layout ObjId values when the reordered DevicseID entries are written
    /// back.
    /// </summary>
    [ObservableProperty]
    private string pjLayoutId;


    /// <summary>
    /// Items, PjLayoutId and the three rect layout fields are left unset here and must be assigned
    /// by the caller.
    /// </summary>
    public StackListViewItemViewModel()
    {
    }

    public RelayCommand SelectNextItemCommand { get; }
    public RelayCommand SelectPreviousItemCommand { get; }

    /// <summary>
    /// Unlinks the device from its slot. Only the first non-null rect layout field is used, checked
    /// in the order landscape, portrait, simple. If all three are null, no LinkedToDevice message
    /// is sent, but the refresh message and blanking still happen.
    /// </summary>
    public void OnBtnDelClick(string deviceID)
    {
        if (deviceID == null)
        {
            return;
        }

        SelectedItem = Items.FirstOrDefault(x => x.DeviceID.Equals(deviceID));
        // The same lookup is repeated into a local, which the rest of the method uses.
        var selectedItem = Items.FirstOrDefault(x => x.DeviceID.Equals(deviceID));
        if (selectedItem != null)
        {
            if (rectLayoutLandScape != null)
            {
                rectLayoutLandScape.deviceInfoItem = new DeviceInfoItem();
                rectLayoutLandScape.deviceInfoItem.DeviceID = "";
                rectLayoutLandScape.deviceInfoItem.IsLinkDevice = false;
                // delDeviceId is filled only for the duration of the Send. WeakReferenceMessenger
                // delivers synchronously, so recipients see the id, and it is cleared again right
                // after.
                rectLayoutLandScape.delDeviceId = deviceID;
                rectLayoutLandScape.Stack = selectedItem;
                WeakReferenceMessenger.Default.Send<object, string>(rectLayoutLandScape, MessageToken.LinkedToDevice);
                rectLayoutLandScape.delDeviceId = "";
            }
            else if (rectLayoutPortrait != null)
            {
                rectLayoutPortrait.deviceInfoItem = new DeviceInfoItem();
                rectLayoutPortrait.deviceInfoItem.DeviceID = "";
                rectLayoutPortrait.deviceInfoItem.IsLinkDevice = false;
                rectLayoutPortrait.delDeviceId = deviceID;
                rectLayoutPortrait.Stack = selectedItem;
                WeakReferenceMessenger.Default.Send<object, string>(rectLayoutPortrait, MessageToken.LinkedToDevice);
                rectLayoutPortrait.delDeviceId = "";
            }
            else if (rectLayoutSimple != null)
            {
                rectLayoutSimple.deviceInfoItem = new DeviceInfoItem();
                rectLayoutSimple.deviceInfoItem.DeviceID = "";
                rectLayoutSimple.deviceInfoItem.IsLinkDevice = false;
                rectLayoutSimple.delDeviceId = deviceID;
                rectLayoutSimple.Stack = selectedItem;
                WeakReferenceMessenger.Default.Send<object, string>(rectLayoutSimple, MessageToken.LinkedToDevice);
                rectLayoutSimple.delDeviceId = "";
            }

            // DealType 2 marks a delete. The entry stays in Items with text "---" and an empty
            // DeviceID, so positions and the count are unchanged. The up/down handlers reject an
            // empty id.
            var dobj = new ContentProjectorMoveDownOrUp() { DealType = 2, DeviceId = selectedItem.DeviceID };
            WeakReferenceMessenger.Default.Send(dobj, MessageToken.RefreshLinkDeviceList);
            selectedItem.Text = "---";
            selectedItem.DeviceID = "";
        }
    }

    /// <summary>
    /// Moves the entry one place up. For Items [A,B,C] with B's id, orgIdx is 1, A becomes
    /// currentModel and B becomes downModel, giving [B,A,C], and DevicseID[0] and [1] become B's
    /// and A's ids.
    /// </summary>
    public void OnBtnUpClick(string deviceID)
    {
        // These placeholders are replaced before use whenever a swap happens.
        StackListViewItemModel currentModel = new StackListViewItemModel();
        StackListViewItemModel downModel = new StackListViewItemModel();
        int orgIdx = 0;
        SelectedItem = Items.FirstOrDefault(x => x.DeviceID.Equals(deviceID));
        // With an empty id or no match, nothing is swapped, but the arrow states are still
        // recomputed at the end.
        if (!string.IsNullOrEmpty(deviceID) && SelectedItem != null)
        {
            orgIdx = Items.IndexOf(SelectedItem);
            // The top entry, at index 0, has nothing above it to swap with.
            if (orgIdx > 0)
            {
                currentModel = Items[orgIdx - 1];
                downModel = SelectedItem;
                Items[orgIdx - 1] = downModel;
                Items[orgIdx] = currentModel;
                SelectedItem = downModel;

                // DealType 0 marks a move up. The message goes out before the layout data is
                // updated.
                var dobj = new ContentProjectorMoveDownOrUp() { DealType = 0, DeviceId = downModel.DeviceID };
                WeakReferenceMessenger.Default.Send(dobj, MessageToken.RefreshLinkDeviceList);
                var projectorObject = MasterDataManager.Default.ProjectorList.FirstOrDefault(x => x.ObjId == deviceID);
                try
                {
                    // The exception is caught just below and logged. The swap already made in
                    // Items is kept, and the DevicseID array is left unchanged.
                    if (projectorObject == null)
                    {
                        throw new InvalidOperationException($"StackListViewItemViewModel.cs OnBtnUpClick projectorObject is null");
                    }

                    // 2D projectors search AllObjectList(false) as ContentsOutlineObject, and 3D
                    // ones search AllObjectList(true) as ContentsOutlineSimObject. Both branches
                    // then do the same swap.
                    if (!projectorObject.Is3DObject)
                    {
                        foreach (var item in MasterDataManager.Default.AllObjectList(false))
                        {
                            if (item.ObjType == ObjectTypes.PjLayout && ((ContentsOutlineObject)item).PjLayoutInfo.PjLayoutList.Count() > 0)
                            {
                                var pjLayout = ((ContentsOutlineObject)item).PjLayoutInfo.PjLayoutList.FirstOrDefault(x => x.ObjId.Equals(PjLayoutId));
                                if (pjLayout != null)
                                {
                                    // Mirrors the Items swap at the same two indexes. Only the
                                    // first layout whose ObjId equals PjLayoutId is changed, and
                                    // then the loop stops.
                                    pjLayout.DevicseID[orgIdx - 1] = downModel.DeviceID;
                                    pjLayout.DevicseID[orgIdx] = currentModel.DeviceID;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        foreach (var item in IIAController.Controller.MasterDataManager.Default.AllObjectList(true))
                        {
                            if (item.ObjType == ObjectTypes.PjLayout && (((ContentsOutlineSimObject)item).PjLayoutInfo.PjLayoutList.Count() > 0))
                            {
                                var pjLayout = ((ContentsOutlineSimObject)item).PjLayoutInfo.PjLayoutList.FirstOrDefault(x => x.ObjId.Equals(PjLayoutId));
                                if (pjLayout != null)
                                {
                                    pjLayout.DevicseID[orgIdx - 1] = downModel.DeviceID;
                                    pjLayout.DevicseID[orgIdx] = currentModel.DeviceID;
                                    break;
                                }
                            }
                        }

                    }
                }
                catch (InvalidOperationException e)
                {
                    LogUtils.Error(e);
                }
            }
        }

        // Runs on every call, including when nothing moved.
        UpdataUpOrDownState();
    }

    /// <summary>
    /// Moves the entry one place down. For Items [A,B,C] with B's id, orgIdx is 1, C becomes
    /// currentModel and B stays downModel, giving [A,C,B], and DevicseID[1] and [2] become C's and
    /// B's ids.
    /// </summary>
    public void OnBtnDownClick(string deviceID)
    {
        StackListViewItemModel currentModel = new StackListViewItemModel();
        StackListViewItemModel downModel = new StackListViewItemModel();
        int orgIdx = 0;
        SelectedItem = Items.FirstOrDefault(x => x.DeviceID.Equals(deviceID));
        if (!string.IsNullOrEmpty(deviceID) && SelectedItem != null)
        {
            orgIdx = Items.IndexOf(SelectedItem);
            // The last entry has nothing below it to swap with.
            if (orgIdx < Items.Count - 1)
            {
                currentModel = Items[orgIdx + 1];
                downModel = SelectedItem;
                Items[orgIdx + 1] = downModel;
                Items[orgIdx] = currentModel;
                SelectedItem = downModel;


                // DealType 1 marks a move down.
                var dobj = new ContentProjectorMoveDownOrUp() { DealType = 1, DeviceId = downModel.DeviceID };
                WeakReferenceMessenger.Default.Send(dobj, MessageToken.RefreshLinkDeviceList);
                var projectorObject = MasterDataManager.Default.ProjectorList.FirstOrDefault(x => x.ObjId == deviceID);
                try
                {
                    // As in the up handler, the caught exception leaves the Items swap in place
                    // and the array unchanged.
                    if (projectorObject == null)
                    {
                        throw new InvalidOperationException($"StackListViewItemViewModel.cs OnBtnDownClick projectorObject is null");
                    }

                    if (!projectorObject.Is3DObject)
                    {
                        foreach (var item in MasterDataManager.Default.AllObjectList(false))
                        {
                            if (item.ObjType == ObjectTypes.PjLayout && ((ContentsOutlineObject)item).PjLayoutInfo.PjLayoutList.Count() > 0)
                            {
                                var pjLayout = ((ContentsOutlineObject)item).PjLayoutInfo.PjLayoutList.FirstOrDefault(x => x.ObjId.Equals(PjLayoutId));
                                if (pjLayout != null)
                                {
                                    // The same index-aligned swap as in the up handler, shifted
                                    // one place down.
                                    pjLayout.DevicseID[orgIdx + 1] = downModel.DeviceID;
                                    pjLayout.DevicseID[orgIdx] = currentModel.DeviceID;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        foreach (var item in IIAController.Controller.MasterDataManager.Default.AllObjectList(true))
                        {
                            if (item.ObjType == ObjectTypes.PjLayout && (((ContentsOutlineSimObject)item).PjLayoutInfo.PjLayoutList.Count() > 0))
                            {
                                var pjLayout = ((ContentsOutlineSimObject)item).PjLayoutInfo.PjLayoutList.FirstOrDefault(x => x.ObjId.Equals(PjLayoutId));
                                if (pjLayout != null)
                                {
                                    pjLayout.DevicseID[orgIdx + 1] = downModel.DeviceID;
                                    pjLayout.DevicseID[orgIdx] = currentModel.DeviceID;
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (InvalidOperationException e)
                {
                    LogUtils.Error(e);
                }
            }
        }

        UpdataUpOrDownState();
    }

    private void SelectNextItem()
    {
    }

    private void SelectPreviousItem()
    {
    }

    /// <summary>
    /// Raises the PropertyChanged event declared on this class, defaulting the name to the calling
    /// member.
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// 選択されたプジェクター数
    /// </summary>
    [ObservableProperty]
    private int regPjLayoutNum = 0;
    /// <summary>
    /// プロジェクター数
    /// </summary>
    [ObservableProperty]
    private int allPjLayoutNum = 1;
    /// <summary>
    /// 簡易：プロジェクター選択マスク表示切替
    /// </summary>
    [ObservableProperty]
    private bool _isShowMask_Simple = false;
    /// <summary>
    /// 簡易：プロジェクター選択リストBG色
    /// </summary>
    [ObservableProperty]
    private Brush _simRectBGColor = new SolidColorBrush(Color.FromRgb(47, 47, 47));
    /// <summary>
    /// Calls the base first so the normal notification fires. It then recolours the simple list
    /// whenever either projector count changes.
    /// </summary>
    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);

        switch (e.PropertyName)
        {
            case "RegPjLayoutNum":
            case "AllPjLayoutNum":
                // Equal counts give white, and unequal counts give the dark grey (47,47,47). The
                // defaults 0 and 1 differ, which matches the initial dark brush. Reg 3 and All 3
                // would switch it to white. Setting SimRectBGColor re-enters this method with a
                // name the switch ignores.
                if (RegPjLayoutNum.Equals(AllPjLayoutNum))
                {
                    //簡易：プロジェクター選択リストの背景色を変更する
                    SimRectBGColor = new SolidColorBrush(Color.FromRgb(255, 255, 255));
                }
                else
                {
                    //簡易：プロジェクター選択リストの背景色を変更する
                    SimRectBGColor = new SolidColorBrush(Color.FromRgb(47, 47, 47));
                }
                break;
        }
    }

    /// <summary>
    /// Enables the arrows by position: the first entry cannot go up, and the last cannot go down.
    /// For three entries the up/down states are off/on, on/on and on/off. A single entry gets both
    /// off, and a null or empty Items changes nothing.
    /// </summary>
    public void UpdataUpOrDownState()
    {
        if (Items != null && Items.Any())
        {
            if (Items.Count == 1)
            {
                Items[0].UpEnabled = false;
                Items[0].DownEnabled = false;
            }
            else
            {
                for (int index = 0; index < Items.Count; index++)
                {
                    var item = Items[index];
                    if (index == 0)
                    {
                        item.UpEnabled = false;
                        item.DownEnabled = true;
                    }
                    else if (index == Items.Count - 1)
                    {
                        item.UpEnabled = true;
                        item.DownEnabled = false;
                    }
                    else
                    {
                        item.UpEnabled = true;
                        item.DownEnabled = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 初期化フラグ
    /// </summary>
    public bool IsInit
    {
        // A plain accessor over isInit, which starts false and is changed only through this
        // setter.
        get { return isInit; }
        set { isInit = value; }
    }

}
