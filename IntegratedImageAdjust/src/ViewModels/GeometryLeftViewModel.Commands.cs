/*
 * Runs the device tree's menu and toolbar commands: projector control, test patterns, adding
 * objects, delete, rename and reordering nodes in DeviceCollection. Projector commands build a
 * target list in one of two ways. With more than one entry in ListSelected they use
 * GetAllProjectorsInSelected; otherwise they use GetProjectorList or GetDeviceList on
 * _selectedNodeId. They then fetch a ProjectorController per id from ProjectManager, mostly inside
 * ProgressBarWindow.ShowDialog so the user waits. Tree edits share ListSelected, _selectedNodeId
 * and _contentMenuSelectedNodeId with the rest of the class, and they raise OnDeleteCompleted or
 * messenger tokens so other views can refresh.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using GarvoLio;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.TestPattern;
using LorviZa.Views.Pages;
using LorviZa.Views.Pages.Command;
using LorviZa.Views.Pages.TestPattern;
using LorviZa.Views.Windows;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Concurrent;
using static LorviZa.Controller.ProjectManager;

namespace LorviZa.ViewModels;

public partial class GeometryLeftViewModel : BasePageViewModel
{
    //Recursively collect the strings in all selected nodes
    private void CollectSelectedStrings(ObservableCollection<TreeNodeViewModel> nodeCollection,
        List<string> result, Func<TreeNodeViewModel, string>? stringSelector = null)
    {
        // A null collection or null result list makes the call a no-op, so callers can pass a
        // node's ChildDevice without checking it first.
        if (nodeCollection == null || result == null)
        {
            return;
        }

        foreach (TreeNodeViewModel node in nodeCollection)
        {
            if(node == null)
            {
                continue;
            }
            // 处理当前节点（如果被选中）
            if (node.DeviceType != ObjectTypes.Folder && node.IsCurrentSelected)
            {
                // 提取需要的字符串
                var str = stringSelector?.Invoke(node) ?? node.ObjectID;

                // The selector's result, or ObjectID when the selector is absent or returns null,
                // is added only if non-empty. Duplicates are kept, so an id reached twice is added
                // twice.
                if (!string.IsNullOrEmpty(str))
                {
                    result.Add(str);
                }
            }

            // 递归处理子节点（无论当前节点是否被选中）
            if (node.ChildDevice != null && node.ChildDevice.Any())
            {
                // Children are visited even when the parent is a Folder or unselected, so a
                // selected device inside an unselected folder is still collected.
                CollectSelectedStrings(node.ChildDevice, result, stringSelector);
            }
        }
    }

    /// <summary>
    /// Clears both selection flags, IsCurrentSelected and IsSelect, on the node and on every
    /// descendant, depth-first. A null node ends that branch.
    /// </summary>
    public void ResetSelection(TreeNodeViewModel node)
    {
        if (node == null) return;

        node.IsCurrentSelected = false;
        node.IsSelect = false;
        // 递归处理子节点
        if (node.ChildDevice != null)
        {
            foreach (var child in node.ChildDevice)
            {
                ResetSelection(child);
            }
        }
    }

    /// <summary>
    /// Turns off the cross-line cursor and grid point on every 2D FMP output except the one whose
    /// ObjId equals objID. 3D outputs are skipped entirely. Each output is handled on its own pool
    /// thread, and the method returns without waiting for those threads.
    /// </summary>
    private void ClearOtherGeoCursor(string objID)
    {
        List<Task> tasks = new List<Task>();
        foreach (var output in MasterDataManager.Default.FmpOutputList)
        {
            if (output.Is3DObject)
                continue;
            tasks.Add(Task.Run(() =>
            {
                if (!objID.Equals(output.ObjId))
                {
                    int outputIndex = 0;
                    FmpController ctrl = new FmpController();
                    ctrl = GetFmpControllerByOutput(output.ObjId);
                    // A negative output index means the output could not be resolved, and nothing
                    // is sent to it.
                    outputIndex = GetFmpOutputIndex(output.ObjId);
                    if (outputIndex >= 0)
                    {
                        try
                        {
                            // The reset lock is held around both display calls so they run as one
                            // step for that output index.
                            ctrl.LockForResetProcess(outputIndex);

                            //リセットにより描画していたクロスラインをOFFにする
                            IIAPjCmdValueSet valSet = new IIAPjCmdValueSet();
                            valSet.valueIdx = 0;
                            // valueIdx 0 together with the zero arguments switches the cursor
                            // display off for the whole output.
                            ctrl.SetDispCursorAll(outputIndex, valSet, 0, 0, 0);
                            ctrl.SetGeoGridPoint(outputIndex, 0, 0, null);
                        }
                        catch
                        {
                            // キャッチした例外内容は出力しない
                        }
                        finally
                        {
                            // Unlock sits in finally so the output is released even when a display
                            // call throws. The exception itself is swallowed.
                            ctrl.UnlockForResetProcess(outputIndex);
                        }
                    }
                }
            }));
        }
    }

    [RelayCommand]
    private void SetPower(string param)
    {
        // Only the exact string "1" turns power on. Any other value, including null, means
        // standby.
        var enable = param == "1" ? true : false;
        // Standby asks for confirmation first. Cancelling returns before any projector is touched,
        // and the StandBy message is sent only after the user confirms.
        if (!enable)
        {
            var confirmResult = MessageBoxWindow.ShowDialog(null, LanguageUtils.GetLanguageText("O_PJ_Ctrl_Standby"), LanguageUtils.GetLanguageText("O_PJ_Ctrl_Standby_Notice"),
                LanguageUtils.GetLanguageText("GL_OK"), LanguageUtils.GetLanguageText("GL_Cancel"));
            if (confirmResult != true)
                return;
            WeakReferenceMessenger.Default.Send("StandBy", MessageToken.ProjectorModuleStoreConfirm);
        }

        // Nothing runs while _selectedObjId is empty, even if ListSelected holds entries.
        if (!string.IsNullOrEmpty(_selectedObjId))
        {
            ProgressBarWindow.ShowDialog(() =>
            {
                List<string> pjList;
                // A multi-selection expands content areas into their projectors. A single
                // selection resolves the projectors under _selectedNodeId.
                if (ListSelected.Count > 1)
                {
                    pjList = GetAllProjectorsInSelected(ListSelected);
                }
                else
                {
                    pjList = GetProjectorList(_selectedNodeId);
                }
                foreach (var pjId in pjList)
                {
                    var pjController = (ProjectorController)ProjectManager.GetInstance().GetController(ControllerType.ProjectorController, pjId);
                    // A missing controller is logged and ends the whole batch at that point.
                    // Projectors earlier in the list have already been switched; later ones get no
                    // command.
                    try
                    {
                        if (pjController == null)
                            throw new InvalidOperationException(DebugInfo.FormatMessage("pjController is null"));
                    }
                    catch (InvalidOperationException e)
                    {
                        LogUtils.Error(e);
                        return;
                    }
                    pjController.SetPower(enable);

                    // The tree icon is updated only for projectors reported as connected, with 1
                    // for on and 0 for standby. A disconnected projector keeps its previous
                    // PowerStatus.
                    if (pjController.PjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
                    {
                        TreeNodeViewModel foundNode = null;

                        TreeNodeViewModel foundObject = FindObjectInTree(DeviceCollection, pjId, ref foundNode);
                        if (foundObject != null)
                        {
                            foundObject.PowerStatus = enable ? 1 : 0;
                        }
                    }
                }
            });
        }
    }

    [RelayCommand]
    private void SetShutter(string param)
    {
        // Same target resolution and null-controller handling as SetPower, but with no
        // confirmation dialog. "1" opens the shutter state flag (ShutterStatus 1), and any other
        // value sets it to 0.
        var enable = param == "1" ? true : false;
        if (!string.IsNullOrEmpty(_selectedObjId))
        {
            ProgressBarWindow.ShowDialog(() =>
            {
                List<string> pjList;
                if (ListSelected.Count > 1)
                {
                    pjList = GetAllProjectorsInSelected(ListSelected);
                }
                else
                {
                    pjList = GetProjectorList(_selectedNodeId);
                }
                foreach (var pjId in pjList)
                {
                    var pjController = (ProjectorController)ProjectManager.GetInstance().GetController(ControllerType.ProjectorController, pjId);
                    try
                    {
                        if (pjController == null)
                            throw new InvalidOperationException(DebugInfo.FormatMessage("pjController is null"));
                    }
                    catch (InvalidOperationException e)
                    {
                        LogUtils.Error(e);
                        return;
                    }
                    pjController.SetShutter(enable);
                    // As with power, ShutterStatus in the tree changes only when the projector is
                    // connected.
                    if (pjController.PjStatus.ConnectStatus == IIAConnectionStatus.CONNECTED)
                    {
                        TreeNodeViewModel foundNode = null;

                        TreeNodeViewModel foundObject = FindObjectInTree(DeviceCollection, pjId, ref foundNode);
                        if (foundObject != null)
                        {
                            foundObject.ShutterStatus = enable ? 1 : 0;
                        }
                    }
                }
            });
        }
    }

    [RelayCommand]
    private void SetOsdEnable(string param)
    {
        // "1" enables the on-screen display and anything else disables it. No tree status is
        // updated, because nodes carry no OSD field here.
        var enable = param == "1" ? true : false;
        if (!string.IsNullOrEmpty(_selectedObjId))
        {
            ProgressBarWindow.ShowDialog(() =>
            {
                List<string> pjList;
                if (ListSelected.Count > 1)
                {
                    pjList = GetAllProjectorsInSelected(ListSelected);
                }
                else
                {
                    pjList = GetProjectorList(_selectedNodeId);
                }
                foreach (var pjId in pjList)
                {
                    var pjController = (ProjectorController)ProjectManager.GetInstance().GetController(ControllerType.ProjectorController, pjId);
                    try
                    {
                        if (pjController == null)
                            throw new InvalidOperationException(DebugInfo.FormatMessage("pjController is null"));
                    }
                    catch (InvalidOperationException e)
                    {
                        LogUtils.Error(e);
                        return;
                    }
                    pjController.SetOsdEnable(enable);
                }
            });
        }
    }

    [RelayCommand]
    private void SetStatusEnable(string param)
    {
        // Mirrors SetOsdEnable but calls SetStatusEnable on each projector. A null controller
        // likewise stops the remaining projectors.
        var enable = param == "1" ? true : false;
        if (!string.IsNullOrEmpty(_selectedObjId))
        {
            ProgressBarWindow.ShowDialog(() =>
            {
                List<string> pjList;
                if (ListSelected.Count > 1)
                {
                    pjList = GetAllProjectorsInSelected(ListSelected);
                }
                else
                {
                    pjList = GetProjectorList(_selectedNodeId);
                }
                foreach (var pjId in pjList)
                {
                    var pjController = (ProjectorController)ProjectManager.GetInstance().GetController(ControllerType.ProjectorController, pjId);
                    try
                    {
                        if (pjController == null)
                            throw new InvalidOperationException(DebugInfo.FormatMessage("pjController is null"));
                    }
                    catch (InvalidOperationException e)
                    {
                        LogUtils.Error(e);
                        return;
                    }
                    pjController.SetStatusEnable(enable);
                }
            });
        }
    }

    [RelayCommand]
    private void AddObject(string strMenuItem)
    {
        // Each menu tag opens its own add or register flow. Unknown tags are ignored without
        // feedback.
        switch (strMenuItem)
        {
            case "ContentArea":
                AddContentArea();
                break;
            case "ContentAreaProjector":
                AddContentAreaProjector();
                break;
            case "FMP":
                ShowRegisterFmpPanel();
                break;
            case "Projector":
                ShowRegisterPjPanel();
                break;
            case "Camera":
                ShowRegisterCameraPanel();
                break;
            case "Led":
                ShowRegisterLedPanel();
                break;
            default:
                break;
        }
    }

    [RelayCommand]
    private void OpenCommandCtrl(object param)
    {
        // No progress dialog and no empty check here: the command panel opens even when the
        // resolved list is empty.
        List<string> pjList;
        if (ListSelected.Count > 1)
        {
            pjList = GetAllProjectorsInSelected(ListSelected);
        }
        else
        {
            pjList = GetProjectorList(_selectedNodeId);
        }
        PopWindowHelper.ShowDialogWindow(new CmdCtrlRootPanel(pjList));
    }

    [RelayCommand]
    private void InputSelect(object param)
    {
        List<string> pjList;
        if (ListSelected.Count > 1)
        {
            pjList = GetAllProjectorsInSelected(ListSelected);
        }
        else
        {
            pjList = GetProjectorList(_selectedNodeId);
        }
        // The input panel receives the same projector list as the command panel, resolved the same
        // way.
        PopWindowHelper.ShowDialogWindow(new InputSelectPanel(pjList));
    }
    /// <summary>
    /// Expands selected ids into projector ObjectIDs. A Projector node adds itself.
    /// ContentsOutline, L_PROJECTOR and R_PROJECTOR nodes add only their direct Projector children,
    /// one level deep. Other types, and ids not found in the tree, add nothing.
    /// </summary>
    List<string> GetAllProjectorsInSelected(List<string> listSelected)
    {
        List<string> result = new List<string>();
        if (listSelected == null || listSelected.Count == 0)
        {
            return result;
        }
        // Duplicates are not removed. Suppose ListSelected is [areaA, P1] and areaA holds P1 and
        // P2: the result is [P1, P2, P1], and P1 gets the command twice.
        foreach (string item in listSelected)
        {
            // 查找对象
            TreeNodeViewModel tempNode = null;
            TreeNodeViewModel foundNode = FindObjectInTree(DeviceCollection, item, ref tempNode);
            if (foundNode != null)
            {
                if (foundNode.DeviceType == ObjectTypes.Projector)
                {
                    result.Add(foundNode.ObjectID);
                }
                else if (foundNode.DeviceType == ObjectTypes.ContentsOutline || foundNode.DeviceType == ObjectTypes.L_PROJECTOR || foundNode.DeviceType == ObjectTypes.R_PROJECTOR)
                {
                    if (foundNode.ChildDevice == null)
                    {
                        continue;
                    }
                    foreach (TreeNodeViewModel childItem in foundNode.ChildDevice)
                    {
                        if (childItem.DeviceType == ObjectTypes.Projector)
                        {
                            result.Add(childItem.ObjectID);
                        }
                    }
                }
            }
        }
        return result;
    }
    [RelayCommand]
    private void ShowName()
    {
        // Unlike the power commands, this one is guarded by _selectedNodeId rather than
        // _selectedObjId.
        if (!string.IsNullOrEmpty(_selectedNodeId))
        {
            ProgressBarWindow.ShowDialog(() =>
            {
                List<string> pjList;
                if (ListSelected.Count > 1)
                {
                    pjList = GetAllProjectorsInSelected(ListSelected);
                }
                else
                {
                    pjList = GetProjectorList(_selectedNodeId);
                }

                // An empty target list returns at once, which closes the progress dialog without
                // sending anything.
                if (pjList.Count <= 0)
                    return;

                List<Task> tasks = new List<Task>();
                foreach (string projectorID in pjList)
                {
                    // Ids unknown to MasterDataManager are skipped before any task is started for
                    // them.
                    var item = MasterDataManager.Default.GetObject(projectorID);
                    if (item == null)
                        continue;
                    // Each projector shows its number on its screen (ProjectorController.ShowName).
                    tasks.Add(Task.Run(() =>
                    {
                        // The as-cast turns a missing or wrong-typed controller into null, and the
                        // null-conditional call skips it silently instead of aborting the batch.
                        var pjController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, projectorID) as ProjectorController;
                        pjController?.ShowName();
                    }));
                }
                // The dialog stays open until every projector has been sent the command.
                Task.WaitAll(tasks.ToArray());
            });
        }
    }

    [RelayCommand]
    private void TestPatternOn()
    {
        // "OFF" is not a pattern to display, so turning on with it selected does nothing. Use
        // TestPatternOff to clear patterns.
        if (CurrentTestPatternCmdName == "OFF")
            return;
        if (!string.IsNullOrEmpty(_selectedNodeId))
        {
            ProgressBarWindow.ShowDialog(() =>
            {
                // Targets come only from _selectedNodeId through GetDeviceList. A multi-selection
                // in ListSelected is not considered by this command.
                var deviceList = GetDeviceList(_selectedNodeId);
                // The pattern name is copied once before the tasks start, so every device receives
                // the same pattern even if the property changes meanwhile.
                var testPatternCmdName = CurrentTestPatternCmdName;
                List<Task> tasks = new List<Task>();
                foreach (var pjId in deviceList)
                {
                    tasks.Add(Task.Run(() =>
                    {
                        SendTestPattern(pjId, testPatternCmdName);
                    }));
                }
                // Sending runs in parallel, one task per device, and the progress dialog closes
                // only after all sends have finished.
                Task.WaitAll(tasks.ToArray());
            });
        }
    }

    [RelayCommand]
    private void TestPatternOff()
    {
        if (!string.IsNullOrEmpty(_selectedNodeId))
        {
            ProgressBarWindow.ShowDialog(() =>
            {
                var deviceList = GetDeviceList(_selectedNodeId);
                List<Task> tasks = new List<Task>();
                foreach (var pjId in deviceList)
                {
                    tasks.Add(Task.Run(() =>
                    {
                        // Every device under the selected node receives the "OFF" pattern in
                        // parallel, the same way TestPatternOn sends its pattern.
                        SendTestPattern(pjId, "OFF");
                    }));
                }
                Task.WaitAll(tasks.ToArray());
            });
        }
    }

    [RelayCommand]
    public void OpenTestPattern(string canEditStr)
    {
        // Boolean.Parse accepts only "true" or "false", ignoring case and surrounding whitespace.
        // Any other text throws FormatException before the page is built.
        var canEdit = Boolean.Parse(canEditStr);
        var testPatternType = String.Empty;
        // An empty pattern type means FMP mode. In that mode the page's FMP pattern list is reset,
        // while projector mode passes "Projector".
        if (!IsFMPTestPattern)
        {
            testPatternType = "Projector";
        }
        var testPatternPage = new TestPatternPage(customUploadEnable: canEdit, is3d: false, Model: testPatternType);
        if (string.IsNullOrEmpty(testPatternType))
        {
            ((TestPatternPageViewModel)testPatternPage.viewModel).ResetFMPTestPartenList();
        }

        List<string> posIdList = null;
        List<string> subIdList = null;
        // A multi-selection gives projector ids with an empty sub-id list. A single selection
        // gives the device list plus FMP sub-ids for _selectedNodeId.
        if (ListSelected.Count > 1)
        {
            posIdList = GetAllProjectorsInSelected(ListSelected);
            subIdList = new List<string>();
        }
        else
        {
            posIdList = GetDeviceList(_selectedNodeId);
            subIdList = GeFmpDevicseSubID(_selectedNodeId);
        }

        // Both id lists must be set before the dialog opens, because ShowDialogWindow shows the
        // page as a dialog.
        testPatternPage.SetObjectIds(posIdList);
        testPatternPage.SetPJDeviceIds(subIdList);

        PopWindowHelper.ShowDialogWindow(testPatternPage);
    }

    #region ツリービューのコンテキストメニュー項目のイベント

    /// <summary>
    /// Update the communication status of the project, camera, and fmp objects in DeviceCollection obj.
    /// </summary>
    [RelayCommand]
    private void RefreshStatusClick()
    {
        // Send IPAddress = "" to acquire all
        UpdateStatus("", false);//再更新状态
    }

    /// <summary>
    /// Delete selected projector, camera, fmp and term(content area) objects in DeviceCollection obj.
    /// </summary>
    [RelayCommand]
    private void TreeViewItemDeleteClick()
    {
        // Multiple Nodes Deletion
        if (ListSelected != null && ListSelected.Count > 1 && isRightClickMultiSelect == true)
        {
            // confirmList holds only nodes that will really be deleted. existLinkedDevice records
            // that at least one selected node was held back because it is linked.
            var confirmList = new List<TreeNodeViewModel>();
            bool existLinkedDevice = false;

            // Initialize Delete list
            foreach (var TreeNodeId in ListSelected)
            {
                TreeNodeViewModel tempNode = null;
                var nodeForConfirm = FindObjectInTree(DeviceCollection, TreeNodeId, ref tempNode);
                if (nodeForConfirm == null)
                    continue;

                // && binds tighter than ||, so each line is one type-and-linked pair. A node
                // counts as linked only when its type matches and the matching MasterDataManager
                // check is true.
                var flgImlinked = nodeForConfirm.DeviceType == ObjectTypes.Camera && MasterDataManager.Default.CameraIsLinked(nodeForConfirm.ObjectID) ||
                    nodeForConfirm.DeviceType == ObjectTypes.Fmp && MasterDataManager.Default.FmpIsLinked(nodeForConfirm.ObjectID) ||
                    nodeForConfirm.DeviceType == ObjectTypes.Projector && MasterDataManager.Default.ProjectorIsLinked(nodeForConfirm.ObjectID) ||
                    nodeForConfirm.DeviceType == ObjectTypes.FmpOutput && MasterDataManager.Default.FmpOutputIsLinked(nodeForConfirm.ObjectID);

                // Linked nodes are never deleted in bulk. Unlinked FMP outputs are also skipped,
                // as are ContentsOutline or R_PROJECTOR nodes that still have children. Everything
                // else goes into confirmList.
                if (flgImlinked)
                {
                    existLinkedDevice = true;
                }
                else if (nodeForConfirm.DeviceType == ObjectTypes.FmpOutput)
                {
                    continue;
                }
                else if ((nodeForConfirm.DeviceType == ObjectTypes.ContentsOutline || nodeForConfirm.DeviceType == ObjectTypes.R_PROJECTOR)
                    && nodeForConfirm.ChildDevice != null && nodeForConfirm.ChildDevice.Count > 0)
                {
                    continue;
                }
                else
                {
                    confirmList.Add(nodeForConfirm);
                }
            }

            // When nothing is deletable, no confirmation is shown. The linked-device warning
            // appears only if a linked node caused the skip, and the content-area hint is still
            // refreshed.
            if (confirmList.Count == 0)
            {
                if (existLinkedDevice)
                    MessageBoxWindow.ShowWarningDialog(null, "GL_Warning", "WM_OnSite_LinkedDeviceDel_Content");
                WeakReferenceMessenger.Default.Send("", MessageToken.UpdateContentAreaHintMsg);
                return;
            }

            // The empty fourth argument is the cancel button text passed to the dialog.
            var ret = MessageBoxWindow.ShowDialog(null, LanguageUtils.GetLanguageText("GL_Delete"),
                LanguageUtils.GetLanguageText("O_Delete_Msg_Device"), LanguageUtils.GetLanguageText("GL_Delete"), "");

            // Deletion goes by TreeNodeId. ListSelected is cleared only after a confirmed delete,
            // so cancelling keeps the selection.
            if (ret == true)
            {
                foreach (var node in confirmList)
                {
                    DeleteDevice(node.TreeNodeId);
                }
                ListSelected.Clear();

                // The warning after deletion tells the user that some selected devices were kept
                // because they are linked.
                if (existLinkedDevice)
                    MessageBoxWindow.ShowWarningDialog(null, "GL_Warning", "WM_OnSite_LinkedDeviceDel_Content");
                OnDeleteCompleted?.Invoke();
            }
            // The hint refresh is sent whether or not the user confirmed.
            WeakReferenceMessenger.Default.Send("", MessageToken.UpdateContentAreaHintMsg);
        }
        else // Right Click Single Node Deletion
        {
            // This is value assigned to right click on tree view
            TreeNodeViewModel foundNode = null;
            TreeNodeViewModel parentNode = null;
            // The single-node path uses _contentMenuSelectedNodeId, the right-clicked node, rather
            // than the current selection. It searches by tree node id.
            foundNode = FindNodeInTree(DeviceCollection, _contentMenuSelectedNodeId, ref parentNode);

            if (foundNode != null)
            {
                // Each linked device type blocks the delete with a warning and returns before any
                // confirmation dialog appears.
                if (foundNode.DeviceType == ObjectTypes.Camera && MasterDataManager.Default.CameraIsLinked(foundNode.ObjectID))
                {
                    MessageBoxWindow.ShowWarningDialog(null, "GL_Warning", "WM_OnSite_LinkedDeviceDel_Content");
                    return;
                }
                if (foundNode.DeviceType == ObjectTypes.Fmp && MasterDataManager.Default.FmpIsLinked(foundNode.ObjectID))
                {
                    MessageBoxWindow.ShowWarningDialog(null, "GL_Warning", "WM_OnSite_LinkedDeviceDel_Content");
                    return;
                }
                if (foundNode.DeviceType == ObjectTypes.Projector && MasterDataManager.Default.ProjectorIsLinked(foundNode.ObjectID))
                {
                    MessageBoxWindow.ShowWarningDialog(null, "GL_Warning", "WM_OnSite_LinkedDeviceDel_Content");
                    return;
                }
                if (foundNode.DeviceType == ObjectTypes.FmpOutput && MasterDataManager.Default.FmpOutputIsLinked(foundNode.ObjectID))
                {
                    MessageBoxWindow.ShowWarningDialog(null, "GL_Warning", "WM_OnSite_LinkedDeviceDel_Content");
                    return;
                }
                string msgText;
                // Content areas get their own confirmation text; every other node type shares the
                // device message.
                if (foundNode.DeviceType == ObjectTypes.ContentsOutline)
                {
                    msgText = LanguageUtils.GetLanguageText("O_Delete_Msg_CArea");
                }
                else
                {
                    msgText = LanguageUtils.GetLanguageText("O_Delete_Msg_Device");
                }
                var ret = MessageBoxWindow.ShowDialog(null, LanguageUtils.GetLanguageText("GL_Delete"),
                    msgText, LanguageUtils.GetLanguageText("GL_Delete"), "");

                if (ret == true)
                {
                    DeleteDevice(foundNode.TreeNodeId);
                    // OnDeleteCompleted fires when the deleted node is the one currently selected.
                    if (_selectedNodeId == foundNode.TreeNodeId)
                        OnDeleteCompleted?.Invoke();

                    // Deleting an FMP also fires OnDeleteCompleted when the current selection is
                    // one of its output nodes. The children are read from foundNode after
                    // DeleteDevice returns.
                    if (foundNode.DeviceType == ObjectTypes.Fmp)
                    {
                        bool isFmpDelete = false;
                        if (foundNode.ChildDevice != null)
                        {
                            foreach (var fmpOutput in foundNode.ChildDevice)
                            {
                                if (fmpOutput.TreeNodeId.Equals(_selectedNodeId))
                                {
                                    isFmpDelete = true;
                                    break;
                                }
                            }
                        }

                        if (isFmpDelete)
                            OnDeleteCompleted?.Invoke();
                    }
                }
            }
            WeakReferenceMessenger.Default.Send("", MessageToken.UpdateContentAreaHintMsg);
        }
    }

    [RelayCommand]
    private void TreeViewItemRenameClick()
    {
        TreeNodeViewModel foundNode = null;
        TreeNodeViewModel parentNode = null;
        // Rename works on the right-clicked node found by tree node id, not on ListSelected.
        foundNode = FindNodeInTree(DeviceCollection, _contentMenuSelectedNodeId, ref parentNode);

        if (foundNode != null)
        {
            // The rename dialog limits new names to 35 characters.
            int newNameLengthMax = 35;
            var inputWindow = new RenameWindow(null, LanguageUtils.GetLanguageText("GL_Rename"), LanguageUtils.GetLanguageText("GL_Name"),
                LanguageUtils.GetLanguageText("GL_Save"), LanguageUtils.GetLanguageText("GL_Close"), newNameLengthMax, false);

            // Set Current Value
            inputWindow.newName = foundNode.DeviceName;

            // Without an owner, the dialog is parented to the main navigation window so it opens
            // over the app.
            if (inputWindow.Owner == null)
            {
                Window parentWindow = (Window)App.GetService<Wpf.Ui.Mvvm.Contracts.INavigationWindow>();
                inputWindow.Owner = parentWindow;
            }

            var ret = inputWindow.ShowDialog();

            // Cancelling or submitting an empty name leaves everything unchanged.
            if (ret == true && !string.IsNullOrEmpty(inputWindow.newName))
            {
                var objID = foundNode.ObjectID;
                // The master object is renamed first, then every node returned for the same
                // ObjectID. This keeps all places where the object appears in the tree consistent.
                MasterDataManager.Default.GetObject(objID).ObjName = inputWindow.newName;
                foreach (var node in FindNodeListInTree(DeviceCollection, objID))
                {
                    node.DeviceName = inputWindow.newName;
                }
                // Other views are told which object id changed so they can reload its name.
                WeakReferenceMessenger.Default.Send(objID, MessageToken.UpdateDeviceName);

            }
        }
    }

    /// <summary>
    /// 将选中的节点向上移动一个位置。
    /// </summary>
    [RelayCommand]
    private void SortUpClick()
    {
        // With exactly one selection, the node swaps with its previous sibling in whichever
        // collection holds it: the parent's ChildDevice or DeviceCollection for a root node.
        if (ListSelected.Count == 1)
        {
            // 查找当前选中的节点
            TreeNodeViewModel parentNode = null;
            TreeNodeViewModel foundNode = FindNodeInTree(DeviceCollection, _selectedNodeId, ref parentNode);

            if (foundNode != null)
            {
                if (parentNode != null)
                {
                    // 如果节点有父节点，则在父节点的子节点集合中移动
                    if (parentNode.ChildDevice != null)
                    {
                        int index = parentNode.ChildDevice.IndexOf(foundNode);
                        if (index > 0)
                        {
                            // At index 2, the node at 1 is removed and reinserted at 2, which puts
                            // it after the found node, and the found node ends up at 1. Index 0
                            // leaves the order unchanged.
                            var prevNode = parentNode.ChildDevice[index - 1];
                            parentNode.ChildDevice.RemoveAt(index - 1);
                            parentNode.ChildDevice.Insert(index, prevNode);
                        }
                    }
                }
                else
                {
                    // 如果节点是根节点，则在 DeviceCollection 中移动
                    int index = DeviceCollection.IndexOf(foundNode);
                    if (index > 0)
                    {
                        var prevNode = DeviceCollection[index - 1];
                        DeviceCollection.RemoveAt(index - 1);
                        DeviceCollection.Insert(index, prevNode);
                    }
                }
            }
        }
        else if (ListSelected.Count > 1)
        {
            // 1. 按父节点分组选中的节点
            var groupedNodes = GetSelectedNodesGroupedByParent();

            foreach (var group in groupedNodes)
            {
                ObservableCollection<TreeNodeViewModel> nodes;

                // 确定当前组的父节点集合
                if (group.Key is string key && key == "RootLevel")
                {
                    // 根节点层级
                    nodes = DeviceCollection;
                }
                else if (group.Key is TreeNodeViewModel parentNode)
                {
                    // 非根节点层级
                    nodes = parentNode.ChildDevice;
                }
                else
                {
                    // A key that is neither the root marker nor a node is skipped rather than
                    // guessed at.
                    continue; // 安全检查
                }

                if (nodes == null)
                {
                    continue; // 父节点没有子节点
                }

                // 2.1 在当前父节点的子节点集合中查找选中项
                MoveSelectedBlockInCollection(nodes, group.Value, isMoveUp: true);
            }
            // 取消之前的选中状态
            UnSelectedNode(DeviceCollection);
            
            foreach (var objId in ListSelected)
            {
                TreeNodeViewModel parentNode = null;
                TreeNodeViewModel foundNode = FindObjectInTree(DeviceCollection, objId, ref parentNode);
                if (foundNode != null)
                {
                    foundNode.IsCurrentSelected = true;
                }
            }
        }
    }

    /// <summary>
    /// 将选中的节点向下移动一个位置。
    /// </summary>
    [RelayCommand]
    private void SortDownClick()
    {
        // With exactly one selection, the node swaps with its next sibling in its parent's
        // ChildDevice or in DeviceCollection.
        if (ListSelected.Count == 1)
        {
            // 查找当前选中的节点
            TreeNodeViewModel parentNode = null;
            TreeNodeViewModel foundNode = FindNodeInTree(DeviceCollection, _selectedNodeId, ref parentNode);

            if (foundNode != null)
            {
                if (parentNode != null)
                {
                    // 如果节点有父节点，则在父节点的子节点集合中移动
                    if (parentNode.ChildDevice != null)
                    {
                        int index = parentNode.ChildDevice.IndexOf(foundNode);
                        if (index + 1 < parentNode.ChildDevice.Count)
                        {
                            // At index 1 of 3, the node at 2 is removed and reinserted at 1, which
                            // moves the found node to 2. The last node stays where it is.
                            var nextNode = parentNode.ChildDevice[index + 1];
                            parentNode.ChildDevice.RemoveAt(index + 1);
                            parentNode.ChildDevice.Insert(index, nextNode);
                        }
                    }
                }
                else
                {
                    // 如果节点是根节点，则在 DeviceCollection 中移动
                    int index = DeviceCollection.IndexOf(foundNode);
                    if (index + 1 < DeviceCollection.Count)
                    {
                        var nextNode = DeviceCollection[index + 1];
                        DeviceCollection.RemoveAt(index + 1);
                        DeviceCollection.Insert(index, nextNode);
                    }
                }
            }
        }
        else
        {
            // 1. 按父节点分组选中的节点
            var groupedNodes = GetSelectedNodesGroupedByParent();

            foreach (var group in groupedNodes)
            {
                ObservableCollection<TreeNodeViewModel> nodes;

                // 确定当前组的父节点集合
                if (group.Key is string key && key == "RootLevel")
                {
                    // 根节点层级
                    nodes = DeviceCollection;
                }
                else if (group.Key is TreeNodeViewModel parentNode)
                {
                    // 非根节点层级
                    nodes = parentNode.ChildDevice;
                }
                else
                {
                    continue; // 安全检查
                }

                if (nodes == null)
                {
                    continue; // 父节点没有子节点
                }

                // 2.1 在当前父节点的子节点集合中查找选中项
                MoveSelectedBlockInCollection(nodes, group.Value, isMoveUp: false);
            }
            // 取消之前的选中状态
            UnSelectedNode(DeviceCollection);

            // Selection flags are rebuilt from ListSelected after the moves, as in SortUpClick.
            foreach (var objId in ListSelected)
            {
                TreeNodeViewModel parentNode = null;
                TreeNodeViewModel foundNode = FindObjectInTree(DeviceCollection, objId, ref parentNode);
                if (foundNode != null)
                {
                    foundNode.IsCurrentSelected = true;
                }
            }
        }
    }

    /// <summary>
    /// Groups the selected nodes by the collection that holds them. The key is the parent node, or
    /// the string "RootLevel" for top-level nodes. Ids not found in the tree are dropped.
    /// </summary>
    private Dictionary<object, List<TreeNodeViewModel>> GetSelectedNodesGroupedByParent()
    {
        var grouped = new Dictionary<object, List<TreeNodeViewModel>>();
        // 使用唯一的字符串 "RootLevel" 作为根节点层级的键
        object rootLevelKey = "RootLevel";

        foreach (var objId in ListSelected)
        {
            TreeNodeViewModel parentNode = null;
            TreeNodeViewModel foundNode = FindObjectInTree(DeviceCollection, objId, ref parentNode);

            if (foundNode != null)
            {
                // 使用 parentNode 作为键，如果为 null 则使用 rootLevelKey
                object key = (parentNode != null) ? parentNode : rootLevelKey;

                if (!grouped.ContainsKey(key))
                {
                    grouped[key] = new List<TreeNodeViewModel>();
                }

                // Within a group, nodes keep ListSelected order, and a node selected more than
                // once is listed only once.
                if (!grouped[key].Contains(foundNode))
                {
                    grouped[key].Add(foundNode);
                }
            }
        }

        // The result is empty when nothing in ListSelected resolves, and callers then move
        // nothing.
        return grouped;
    }


    #endregion
}
