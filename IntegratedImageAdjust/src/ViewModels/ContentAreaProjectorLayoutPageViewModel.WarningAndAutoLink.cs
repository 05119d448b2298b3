/*
 * Provides two commands for the projector layout page. One builds a display list from
 * AllProjectorList and picks as reference the first projector that appears in any layout entry. It
 * warns once if any linked projector's resolution differs from that reference, and warns once more
 * if any linked projector's stored BlkLevelGeoLinked value is 2. The other counts empty device
 * slots in the page's layout entries and refuses with a warning when those plus existing
 * projectors exceed the configured projector limit. Otherwise it opens the automatic placement
 * dialog.
 */
using IIAController.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Contents;
using LorviZa.Views.Pages;
using LorviZa.Views.Windows;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Application = System.Windows.Application;
using LorviZa.Models;
using GarvoLio.Data;
using LorviZa.SingletonModel;

namespace LorviZa.ViewModels;

public partial class ContentAreaProjectorLayoutPageViewModel : BasePageViewModel
{
    [RelayCommand]
    public void ShowWarningMessage()
    {
        var deviceList = new List<DeviceInfoItem>();
        foreach (var device in AllProjectorList)
        {
            // The numeric ID is padded to two digits in brackets, so ObjNumId 3 with name X gives
            // "[03]X".
            var deviceName = $"[{device.ObjNumId:00}]{device.ObjName}";
            var deviceItem = new DeviceInfoItem()
            {
                DeviceID = device.ObjId,
                DeviceNumId = device.ObjNumId,
                DeviceName = deviceName,
                ResolutionInfo = { Width = (int)((ProjectorObject)device).ProjectorInfo.ResolutionWidth, Height = (int)((ProjectorObject)device).ProjectorInfo.ResolutionHeight, },
                DeviceModel = ((ProjectorObject)device).ProjectorInfo.ModelName,
                IsShow = true
            };
            // A device with a parent ID counts as linked, and only linked devices are tested by
            // both warnings below.
            if (!string.IsNullOrEmpty(device.ParentId))
            {
                deviceItem.IsLinkDevice = true;
            }
            deviceList.Add(deviceItem);
        }

        string standardProjectorId = string.Empty;
        // The first device in list order that appears in any layout entry's device list becomes
        // the resolution reference.
        foreach (var item in deviceList)
        {
            if (contents.PjLayoutInfo.PjLayoutList.Any(x => x.DevicseID.Any(j => j.Equals(item.DeviceID))))
            {
                standardProjectorId = item.DeviceID;
                break;
            }
        }
        var standardProjector = deviceList.FirstOrDefault(x => x.DeviceID.Equals(standardProjectorId));
        if (standardProjector != null)
        {
            // All linked devices are compared, but one dialog is shown however many of them
            // differ.
            if (deviceList.Any(x => x.IsLinkDevice && (x.ResolutionInfo.Width != standardProjector.ResolutionInfo.Width || x.ResolutionInfo.Height != standardProjector.ResolutionInfo.Height)))
            {
                MessageBoxWindow.ShowWarningDialog(null, ErrorCode.WM_O_CA_RErrorCode);
            }
        }
        foreach (var item in deviceList)
        {
            // The projector is read again from MasterDataManager, and the loop stops after the
            // first match so this warning also appears at most once.
            if (item.IsLinkDevice && ((ProjectorObject)MasterDataManager.Default.GetObject(item.DeviceID)).ProjectorInfo.BlkLevelGeoLinked == 2)
            {
                MessageBoxWindow.ShowWarningDialog(null, ErrorCode.WM_O_CA_LBLErrorCode);
                break;
            }
        }
    }

    [RelayCommand]
    public void AutoPlacementLink(object obj)
    {
        var contents = (ContentsOutlineSimObject)MasterDataManager.Default.GetObject(this.ObjectId);
        var lockPjCount = 0;
        for (var i = 0; i < contents.PjLayoutInfo.PjLayoutList.Count(); i++)
        {
            // Empty entries in a layout's device list are slots that have no projector assigned
            // yet.
            lockPjCount += contents.PjLayoutInfo.PjLayoutList[i].DevicseID.Where(x=>string.IsNullOrEmpty(x)).ToList().Count();
        }
        // For example, 10 projectors plus 3 empty slots against a limit of 12 gives 13, so the
        // warning shows and the dialog is not opened.
        if (MasterDataManager.Default.GetObjectNum(ObjectTypes.Projector) + lockPjCount > GlobalSettingModeService.Instance.globalObjNumMode.Projector_Num)
        {
            MessageBoxWindow.ShowWarningDialog(null, ErrorCode.S_MaximumNumErrorCode);
            return;
        }
        PopWindowHelper.ShowDialogWindow(new ContentAreaProjectorLayoutAutoPage());
    }

}
