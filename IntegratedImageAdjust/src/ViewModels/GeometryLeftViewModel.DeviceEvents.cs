/*
 * Handles device events for the geometry side panel by keeping the device tree (DeviceCollection
 * of TreeNodeViewModel) in step with master data, and by sending test-pattern, reset and status
 * calls to device controllers. Incoming messages refresh a node's address and power or shutter
 * state, move projector nodes between the root list and a content area node, and add or remove FMP
 * output nodes under their parent FMP node. Object2DeviceInfo builds the nodes for all of these
 * paths. The ID-collecting helpers turn the selected node, and for stack nodes SelectedStackIndex,
 * into a list of device IDs. The reset and status helpers resolve each output to an FmpController
 * and an output index before acting.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel; // 添加对System.Collections.ObjectModel的引用以使用ObservableCollection类
using System.ComponentModel.DataAnnotations;
using System.IO.Packaging;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.Messaging;
using log4net.Util;
using LorviZa.Controller;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.ViewModels.Messager;

namespace LorviZa.ViewModels;

public partial class GeometryLeftViewModel : BasePageViewModel
{
    /// <summary>
    /// Refreshes the tree node of the updated object, looked up by ObjId in the whole
    /// DeviceCollection. Cameras, FMP outputs and projectors get their IpAddress copied; any other
    /// type leaves the node as it was. When objectInfo is null, the lookup receives a null id.
    /// </summary>
    private void OnUpdateDeviceEnd(UpdateDeviceEndCommand command)
    {
        BaseObject objectInfo = command.objectInfo;
        Dictionary<string, uint> deviceStatus = new Dictionary<string, uint>();
        TreeNodeViewModel? foundNode = null;  // 初始化为 null
        TreeNodeViewModel? parentNode = null; // 定义 parentNode 变量

        // The node is looked up by the updated object's id, so the fields below are written to
        // that device's node whatever is selected.
        foundNode = FindObjectInTree(DeviceCollection, objectInfo?.ObjId, ref parentNode);
        if (foundNode != null)
        {
            if (objectInfo is CameraObject)
            {
                var cameraObject = objectInfo as CameraObject;
                try
                {
                    if (cameraObject == null) // 属性检查
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("cameraObject is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    return;
                }

                foundNode.IpAddress = cameraObject.CameraInfo.IpAddress;
            }
            else if (objectInfo is FmpOutput)
            {
                var fmpOutput = objectInfo as FmpOutput;
                try
                {
                    if (fmpOutput == null) // 属性检查
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("fmpOutput is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    return;
                }

                foundNode.IpAddress = fmpOutput.FmpInfo.IpAddress;
            }
            else if (objectInfo is ProjectorObject)
            {
                var projectorObj = objectInfo as ProjectorObject;
                try
                {
                    if (projectorObj == null) // 属性检查
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("projectorObj is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    return;
                }

                foundNode.IpAddress = projectorObj.ProjectorInfo.IpAddress;
                // PjExtStatus is optional; when it is null the node keeps its earlier power and
                // shutter values. Booleans are stored as ints, so Power true gives PowerStatus 1
                // and false gives 0.
                if (command.PjExtStatus != null)
                {
                    foundNode.PowerStatus = (command.PjExtStatus.Power ? 1 : 0);
                    foundNode.ShutterStatus = (command.PjExtStatus.Shutter ? 1 : 0);
                }
            }
        }

        // Runs on every call, including when no node was found or the object type matched no
        // branch.
        UpdateStatus("", false);
    }

    /// <summary>
    /// Dispatcher.Invoke runs the assignments on the UI thread and blocks the sender until they
    /// finish, because these properties are bound by the view.
    /// </summary>
    private void OnTestPatternUpdate(TestPatternUpdateMessage command)
    {
        Application.Current.Dispatcher.Invoke(() =>
        {
            CurrentTestPatternCmdName = command.TestPatternName;
            CurrentTestPatternShowNameKey = command.TestShowNameKey;
            // Translation falls back to the raw key: if GetLanguageText returns null or empty, the
            // key itself becomes CurrentTestPatternShowName.
            string languageTxt = LanguageUtils.GetLanguageText(command.TestShowNameKey);
            if (string.IsNullOrEmpty(languageTxt))
            {
                languageTxt = command.TestShowNameKey;
            }

            CurrentTestPatternShowName = languageTxt;
            CurrentTestPatternImage = command.TestPatternImage;
        });
    }
        
    
    /// <summary>
    /// 界面设置面板项目链接到内容领域
    /// </summary>
    /// <param name="projectorId"></param>
    /// <param name="contentAreaId"></param>
    public void ProjectorLinkToContentArea(string projectorId, string contentAreaId)
    {
        // Both lookups share suitNode by ref, so the second call overwrites what the first wrote;
        // suitNode is not read afterwards.
        TreeNodeViewModel? suitNode = null;
        TreeNodeViewModel? projetorNode = FindObjectInTree(DeviceCollection, projectorId, ref suitNode);
        TreeNodeViewModel? contentNode = FindObjectInTree(DeviceCollection, contentAreaId, ref suitNode);

        if (projetorNode is not null && contentNode is not null)
        {
            // Only the top-level DeviceCollection is edited here. If the projector node sits
            // deeper, this Remove finds nothing, and the node is still added under the content
            // area. If contentNode.ChildDevice is null, the projector leaves the root list without
            // being attached anywhere else.
            DeviceCollection.Remove(projetorNode); // 从 DeviceCollection 集合中移除指定的 projectorNode
            if (contentNode.ChildDevice != null)
            {
                contentNode.ChildDevice.Add(projetorNode); // 将projectorNode添加到contentNode的ChildDevice列表中
            }

            // Expanding the content node keeps the newly attached projector visible in the tree.
            contentNode.IsExpaned = true;
        }
    }

    /// <summary>
    /// Reverses ProjectorLinkToContentArea. The projector is removed from the content area's
    /// children when that list has entries, then appended to the end of the root list. The append
    /// runs whether or not the removal found the node.
    /// </summary>
    public void ProjectorUnlinkContentArea(string projectorId, string contentAreaId)
    {
        TreeNodeViewModel? suitNode = null;
        TreeNodeViewModel? projetorNode = FindObjectInTree(DeviceCollection, projectorId, ref suitNode);
        TreeNodeViewModel? contentNode = FindObjectInTree(DeviceCollection, contentAreaId, ref suitNode);

        if (projetorNode is not null && contentNode is not null)
        {
            if (contentNode.ChildDevice != null && contentNode.ChildDevice.Count > 0)
            {
                contentNode.ChildDevice.Remove(projetorNode);
            }
            DeviceCollection.Add(projetorNode);
        }
    }

    /// <summary>
    /// Routes the message by LinkTo: true attaches the projector under the content area, false
    /// returns it to the root list.
    /// </summary>
    private void OnProjectorLinkToContentArea(ProjectorLinkToContenArea command)
    {
        if (command.LinkTo)
        {
            ProjectorLinkToContentArea(command.ProjectorId, command.ContentAreaId);
        }
        else
        {
            ProjectorUnlinkContentArea(command.ProjectorId, command.ContentAreaId);
        }
    }

    /// <summary>
    /// Same LinkTo routing as the projector handler, for an FMP output and a content area.
    /// </summary>
    private void OnFmpOutputLinkToContentArea(FmpOutLinkToContenArea command)
    {
        if (command.LinkTo)
        {
            FmpOutputLinkToContentArea(command.FmpOutputId, command.ContentAreaId);
        }
        else
        {
            FmpOutputUnlinkContentArea(command.FmpOutputId, command.ContentAreaId);
        }
    }

    /// <summary>
    /// Same LinkTo routing, for a camera and a content area.
    /// </summary>
    private void OnCameraLinkToContentArea(CameraLinkToContenArea command)
    {
        if (command.LinkTo)
        {
            CameraLinkToContentArea(command.CameraId, command.ContentAreaId);
        }
        else
        {
            CameraUnlinkContentArea(command.CameraId, command.ContentAreaId);
        }
    }

    /// <summary>
    /// Shows or hides one FMP output under its parent FMP node. The parent is found through the
    /// output's ParentId. When no node exists, the parent is built from master data and appended to
    /// DeviceCollection.
    /// </summary>
    private void OnFmpOutputShowChange(FmpOutputShowMessage command)
    {
        BaseObject fmpOutputBaseInfo = IIAController.Controller.MasterDataManager.Default.GetObject(command.FmpOutputId);
        TreeNodeViewModel? fmpNode = FindObjectInRootNode(DeviceCollection, fmpOutputBaseInfo.ParentId);
        if (fmpNode == null)
        {
            FmpObject? fmpObject = IIAController.Controller.MasterDataManager.Default.GetObject(fmpOutputBaseInfo.ParentId) as FmpObject;
            if (fmpObject != null)
            {
                fmpNode = Object2DeviceInfo(fmpObject);
                if (fmpNode.ChildDevice != null)
                {
                    // Object2DeviceInfo fills an FMP node with every output that has an address.
                    // Clearing that list here means outputs appear under this node only through
                    // show messages.
                    fmpNode.ChildDevice.Clear();
                }
                DeviceCollection.Add(fmpNode);
            }
        }
        
        if(fmpNode != null && fmpNode.ChildDevice != null)
        {
            // Show appends a fresh node for the output without checking whether one is already
            // present.
            if (command.IsShow)
            {
                var node = Object2DeviceInfo(fmpOutputBaseInfo);
                fmpNode.ChildDevice.Add(node);
            }
            else
            {
                var node = FindObjectInRootNode(fmpNode.ChildDevice, command.FmpOutputId);
                // Hide resets the output's device settings through ClearAllSetting before the tree
                // node is removed. The reset runs even when no matching child node is found.
                ClearAllSetting(fmpNode.ObjectID, command.FmpOutputId);
                if (node != null)
                {
                    fmpNode.ChildDevice.Remove(node);
                }
            }
        }
    }

    /// <summary>
    /// Returns whether a child type may sit under a parent type. Content nodes of either kind
    /// accept Projector, Camera, LedHub and Fmp, and an Fmp node accepts only Projector. For
    /// example, (ContentsOutlineProjector, LedHub) gives true, (Fmp, Camera) gives false, and any
    /// other parent type gives false.
    /// </summary>
    private bool CheckParentTreeNode(ObjectTypes parentType, ObjectTypes chirldType)
    {
        bool flag = false;
        if (IsContentNode(parentType)) // Content
        {
            if (chirldType == ObjectTypes.Projector || chirldType == ObjectTypes.Camera
                || chirldType == ObjectTypes.LedHub || chirldType == ObjectTypes.Fmp)
            {
                flag = true;
            }
        }

        if (parentType == ObjectTypes.Fmp)
        {
            if (chirldType == ObjectTypes.Projector)
            {
                flag = true;
            }
        }

        return flag;
    }

    
    /// <summary>
    /// 输出设备名称到界面项目的信息
    /// </summary>
    /// <param name="objectInfo"></param>
    /// <returns></returns>
    private TreeNodeViewModel Object2DeviceInfo(BaseObject objectInfo)
    {
        // Id and name come from the base object for every type. ChildDevice starts null, and each
        // recognised type below replaces it with an empty collection, so an unrecognised type
        // returns a node with null ChildDevice and the default DeviceType.
        TreeNodeViewModel dviceNode = new TreeNodeViewModel();
        dviceNode.ObjectID = objectInfo.ObjId;
        dviceNode.DeviceName = objectInfo.ObjName;
        dviceNode.ChildDevice = null;
        if (objectInfo is ProjectorObject )
        {
            var projectorObject = objectInfo as ProjectorObject;
            dviceNode.DeviceType = ObjectTypes.Projector;
            dviceNode.ChildDevice = new ObservableCollection<TreeNodeViewModel>();
            dviceNode.ShowInfoIcon = true;
            try
            {
                if (projectorObject == null) // 属性检查
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("projectorObject is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return dviceNode;
            }

            dviceNode.IpAddress = projectorObject.ProjectorInfo.IpAddress;
        }
        else if (objectInfo is FmpObject)
        {
            var fmpObject = objectInfo as FmpObject;
            dviceNode.DeviceType = ObjectTypes.Fmp;
            dviceNode.ChildDevice = new ObservableCollection<TreeNodeViewModel>();
            dviceNode.ShowInfoIcon = true;
            try
            {
                if (fmpObject == null) // 属性检查
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("fmpObject is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return dviceNode;
            }
            
            // Each output id listed on the FMP is resolved in master data, and only outputs with a
            // non-empty IpAddress become child nodes. For example, an FMP with three outputs, one
            // of them with IpAddress "", yields two children. Output children get an empty
            // ChildDevice and keep ShowInfoIcon unset.
            for (int i = 0; i < fmpObject.FmpOutputs.Count; i++)
            {
                var outputObj = (FmpOutput)IIAController.Controller.MasterDataManager.Default.GetObject(fmpObject.FmpOutputs[i]);
                if (outputObj.FmpInfo.IpAddress.Length > 0)
                {
                    var outputNode = new TreeNodeViewModel();
                    outputNode.ObjectID = outputObj.ObjId;
                    outputNode.DeviceName = outputObj.ObjName;
                    outputNode.IpAddress = outputObj.FmpInfo.IpAddress;
                    outputNode.DeviceType = ObjectTypes.FmpOutput;
                    outputNode.ChildDevice = new ObservableCollection<TreeNodeViewModel>();
                    dviceNode.ChildDevice.Add(outputNode);
                }
            }
        }
        else if (objectInfo is FmpOutput)
        {
            var fmpOutput = objectInfo as FmpOutput;
            dviceNode.DeviceType = ObjectTypes.FmpOutput;
            // Unlike the other device types, an FMP output node does not set ShowInfoIcon.
            dviceNode.ChildDevice = new ObservableCollection<TreeNodeViewModel>();
            try
            {
                if (fmpOutput == null) // 属性检查
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("fmpOutput is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return dviceNode;
            }
            dviceNode.ObjectID = fmpOutput.ObjId;
            dviceNode.DeviceName = fmpOutput.ObjName;
            dviceNode.IpAddress = fmpOutput.FmpInfo.IpAddress;
        }
        else if (objectInfo is CameraObject)
        {
            var cameraObject = objectInfo as CameraObject;
            dviceNode.DeviceType = ObjectTypes.Camera;
            dviceNode.ChildDevice = new ObservableCollection<TreeNodeViewModel>();
            dviceNode.ShowInfoIcon = true;
            try
            {
                if (cameraObject == null) // 属性检查
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("cameraObject is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return dviceNode;
            }

            dviceNode.IpAddress = cameraObject.CameraInfo.IpAddress;
        }
        else if (objectInfo is LedHubObject)
        {
            var ledhubObject = objectInfo as LedHubObject;
            dviceNode.DeviceType = ObjectTypes.LedHub;
            dviceNode.ChildDevice = new ObservableCollection<TreeNodeViewModel>();
            dviceNode.ShowInfoIcon = true;
            try
            {
                if (ledhubObject == null) // 属性检查
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("ledhubObject is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return dviceNode;
            }
            
            dviceNode.IpAddress = ledhubObject.LedHubInfo.IpAddress; 
        }
        else if (objectInfo is ContentsOutlineObject contentsOutline)
        {
            // ContentsOutlineTypes.Projector maps to ContentsOutlineProjector, and every other
            // value maps to ContentsOutline. Content area nodes carry no IpAddress.
            dviceNode.DeviceType = contentsOutline.ContentsOutlineTypes == ContentsOutlineTypes.Projector
                ? ObjectTypes.ContentsOutlineProjector : ObjectTypes.ContentsOutline;
            dviceNode.ChildDevice = new ObservableCollection<TreeNodeViewModel>();
            dviceNode.ShowInfoIcon = true;
        }
        return dviceNode;
    }

    /// <summary>
    /// A content area node, of either kind (processor or projector-only).
    /// </summary>
    private static bool IsContentNode(ObjectTypes nodeType)
    {
        return nodeType == ObjectTypes.ContentsOutline || nodeType == ObjectTypes.ContentsOutlineProjector;
    }

    /// <summary>
    /// For a content area node, reads the ContentsOutlineObject from master data and collects every
    /// non-empty DevicseSubID entry from every PjLayout in layout order. Duplicates are kept. A
    /// missing node, a node of another type or a failed lookup gives an empty list.
    /// </summary>
    private List<string> GeFmpDevicseSubID(string selectNodeId)
    {
        List<string> allProjectorIDs = new List<string>();
        
        TreeNodeViewModel suitNode = null;
        TreeNodeViewModel outlineNode = FindNodeInTree(this.DeviceCollection, selectNodeId, ref suitNode);
        if (outlineNode is not null)
        {
            if (IsContentNode(outlineNode.DeviceType)) // 如果选择内容领
            {
                ContentsOutlineObject? curContentsOutline = IIAController.Controller.MasterDataManager.Default.GetObject(outlineNode.ObjectID) as ContentsOutlineObject;
                try
                {
                    if (curContentsOutline == null) // 属性检查
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("contentsOutline is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    return allProjectorIDs;
                }

                for (int i = 0; i < curContentsOutline.PjLayoutInfo.PjLayoutList.Count; i++)
                {
                    PjLayout pjLayout = curContentsOutline.PjLayoutInfo.PjLayoutList[i];
                    for (int j = 0; j < pjLayout.DevicseSubID.Count; j++)
                    {
                        var FmpOutputID = pjLayout.DevicseSubID[j];
                        if (!string.IsNullOrEmpty(FmpOutputID))
                        {
                            allProjectorIDs.Add(FmpOutputID);
                        }
                    }
                }
            }
        }
        return allProjectorIDs;
    }

    /// <summary>
    /// Builds the ID list for the selected node by its type. A content area collects the children
    /// of its Fmp children and ignores other child types. A stack node reads DevicseID from the
    /// layouts, an Fmp node gives its children, and an FmpOutput or Projector gives itself. Any
    /// other type gives an empty list.
    /// </summary>
    private List<string> GetDeviceList(string selectNodeId)
    {
        List<string> allProjectorIDs = new List<string>();
        
        TreeNodeViewModel suitNode = null;
        TreeNodeViewModel outlineNode = FindNodeInTree(this.DeviceCollection, selectNodeId, ref suitNode);
        if (outlineNode is not null)
        {
            if (IsContentNode(outlineNode.DeviceType)) // 如果选择内容领
            {
                if (outlineNode.ChildDevice != null)
                {
                    foreach (TreeNodeViewModel device in outlineNode.ChildDevice)
                    {
                        if (device.DeviceType == ObjectTypes.Fmp)
                        {
                            if (device.ChildDevice is not null)
                            {
                                foreach (TreeNodeViewModel outputNode in device.ChildDevice)
                                {
                                    allProjectorIDs.Add(outputNode.ObjectID);
                                }
                            }
                        }
                    }
                }
            }
            else if (outlineNode.DeviceType == ObjectTypes.FmpOutputStackNode) // 如果选择堆叠
            {
                // The stack node's ObjectID is resolved as a ContentsOutlineObject, so the IDs
                // come from that content area's layout list rather than from the tree.
                ContentsOutlineObject? curContentsOutline = IIAController.Controller.MasterDataManager.Default.GetObject(outlineNode.ObjectID) as ContentsOutlineObject;
                try
                {
                    if (curContentsOutline == null) // 属性检查
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("contentsOutline is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    return allProjectorIDs;
                }

                for (int i = 0; i < curContentsOutline.PjLayoutInfo.PjLayoutList.Count; i++)
                {
                    PjLayout pjLayout = curContentsOutline.PjLayoutInfo.PjLayoutList[i];
                    for (int j = 0; j < pjLayout.DevicseID.Count; j++)
                    {
                        // SelectedStackIndex 0 takes every position; a value N above 0 takes only
                        // position N-1 from each layout. For example, with N = 2 and layouts [a,
                        // b, c] and [d, e], the result is [b, e], and a one-entry layout
                        // contributes nothing.
                        if (this.SelectedStackIndex == 0 || j == (this.SelectedStackIndex - 1))
                        {
                            var projectorOrCameraId = pjLayout.DevicseID[j];
                            if (!string.IsNullOrEmpty(projectorOrCameraId))
                            {
                                allProjectorIDs.Add(projectorOrCameraId);
                            }
                        }
                    }
                }
            }
            else if (outlineNode.DeviceType == ObjectTypes.Fmp)
            {
                if (outlineNode.ChildDevice is not null)
                {
                    foreach (TreeNodeViewModel outputNode in outlineNode.ChildDevice)
                    {
                        allProjectorIDs.Add(outputNode.ObjectID);
                    }
                }
            }
            else if (outlineNode.DeviceType == ObjectTypes.FmpOutput)
            {
                allProjectorIDs.Add(outlineNode.ObjectID);
            }
            else if (outlineNode.DeviceType == ObjectTypes.Projector)
            {
                allProjectorIDs.Add(outlineNode.ObjectID);
            }
        }
        return allProjectorIDs;
    }

    /// <summary>
    /// Like GetDeviceList, but a content area uses the layouts' DevicseSubID entries instead of the
    /// tree children, and Fmp or FmpOutput selections give an empty list.
    /// </summary>
    private List<string> GetProjectorList(string selectNodeId)
    {
        List<string> allProjectorIDs = new List<string>();
        
        TreeNodeViewModel suitNode = null;
        TreeNodeViewModel outlineNode = FindNodeInTree(this.DeviceCollection, selectNodeId, ref suitNode);
        if (outlineNode is not null)
        {
            if (IsContentNode(outlineNode.DeviceType)) // 如果选择内容领
            {
                // GeFmpDevicseSubID repeats the tree lookup for the same id and applies its own
                // content-area check.
                allProjectorIDs = GeFmpDevicseSubID(selectNodeId);
            }
            else if (outlineNode.DeviceType == ObjectTypes.FmpOutputStackNode) // 如果选择堆叠
            {
                ContentsOutlineObject? curContentsOutline = IIAController.Controller.MasterDataManager.Default.GetObject(outlineNode.ObjectID) as ContentsOutlineObject;
                try
                {
                    if (curContentsOutline == null) // 属性检查
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("contentsOutline is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    return allProjectorIDs;
                }

                for (int i = 0; i < curContentsOutline.PjLayoutInfo.PjLayoutList.Count; i++)
                {
                    PjLayout pjLayout = curContentsOutline.PjLayoutInfo.PjLayoutList[i];
                    for (int j = 0; j < pjLayout.DevicseID.Count; j++)
                    {
                        if (this.SelectedStackIndex == 0 || j == (this.SelectedStackIndex - 1))
                        {
                            var projectorOrCameraId = pjLayout.DevicseID[j];
                            if (!string.IsNullOrEmpty(projectorOrCameraId))
                            {
                                allProjectorIDs.Add(projectorOrCameraId);
                            }
                        }
                    }
                }
            }
            else if (outlineNode.DeviceType == ObjectTypes.Projector)
            {
                allProjectorIDs.Add(outlineNode.ObjectID);
            }
        }
        return allProjectorIDs;
    }
        
    /// <summary>
    /// 下发测试图形命令
    /// </summary>
    /// <param name="deviceObjectId"></param>
    /// <param name="patternName"></param>
    private void SendTestPattern(string deviceObjectId, string patternName)
    {
        // The same id is resolved to both an FMP controller with an output index and a projector
        // controller. Either controller may be null, and the null-conditional calls skip a missing
        // one.
        FmpController fmpContorller = GetFmpControllerByOutput(deviceObjectId);
        int OutputIndex = GetFmpOutputIndex(deviceObjectId);
        ProjectorController projectorContorller = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, deviceObjectId) as ProjectorController;
        // Custom patterns go only to the FMP, with the pattern number plus two as the last
        // argument: "CustomPattern 0" passes 2 and "CustomPattern 3" passes 5. Every other name
        // goes to both controllers.
        if (patternName == "CustomPattern 0")
        {
            fmpContorller?.SetCustomTestPattern(patternName, OutputIndex, 2);
        }
        else if (patternName == "CustomPattern 1")
        {
            fmpContorller?.SetCustomTestPattern(patternName, OutputIndex, 3);
        }
        else if(patternName == "CustomPattern 2")
        {
            fmpContorller?.SetCustomTestPattern(patternName, OutputIndex, 4);
        }
        else if (patternName == "CustomPattern 3")
        {
            fmpContorller?.SetCustomTestPattern(patternName, OutputIndex, 5);
        }
        else
        {
            fmpContorller?.SetTestPattern(patternName, OutputIndex);
            projectorContorller?.SetTestPattern(patternName);
        }
        
        // Sent on every call, including when neither controller existed.
        WeakReferenceMessenger.Default.Send("", MessageToken.TestPatternSet);
    }

    /// <summary>
    /// For every FMP output in master data, starts a Task.Run that resets marker, grid, cursor and
    /// geometry grid on that output. The tasks are collected in a list, and the method returns
    /// without waiting for them.
    /// </summary>
    private void ClearMarkerAndGeo()
    {
        var tasks = new List<Task>();

        // 对所有要执行的操作进行异步调用
        foreach (var output in IIAController.Controller.MasterDataManager.Default.FmpOutputList)
        {
            tasks.Add(Task.Run(() =>
            {
                int outputIndex = 0;
                FmpController fmpContorller = new FmpController();
                fmpContorller = GetFmpControllerByOutput(output.ObjId);
                outputIndex = GetFmpOutputIndex(output.ObjId);
                // A negative index means the output could not be resolved, and that output is
                // skipped.
                if (outputIndex >= 0)
                {
                    try
                    {
                        // The reset steps sit between LockForResetProcess and
                        // UnlockForResetProcess. The unlock is in finally, so it runs even when a
                        // step throws. The exception itself is discarded.
                        fmpContorller.LockForResetProcess(outputIndex);
                        fmpContorller.SetMarker(outputIndex, false);
                        IIAPjCmdValueSet bgValue = new IIAPjCmdValueSet();
                        bgValue.valueIdx = 0;
                        fmpContorller.SetDispGridAll(outputIndex, bgValue, 0, 0, 0);
                        fmpContorller.SetDispCursorAll(outputIndex, bgValue, 0, 0, 0);
                        fmpContorller.SetGeoGridPoint(outputIndex, 0, 0, null);
                    }
                    catch
                    {
                    }
                    finally
                    {
                        fmpContorller.UnlockForResetProcess(outputIndex);
                    }
                }
            }));
        }
    }
    
    /// <summary>
    /// An empty outputObjId resets every output of the FMP; otherwise only the output whose id
    /// equals it is reset. For example, passing "" for an FMP with two outputs resets both. This
    /// runs synchronously on the caller's thread and takes no reset lock.
    /// </summary>
    private void ClearAllSetting(string fmpObjId, string outputObjId)
    {
        FmpObject? fmpObject = null;
        BaseObject? fmpObj = IIAController.Controller.MasterDataManager.Default.GetObject(fmpObjId);
        if (fmpObj != null)
        {
            fmpObject = fmpObj as FmpObject;
            if (fmpObject != null)
            {
                for (int i = 0; i < fmpObject.FmpOutputs.Count; i++)
                {
                    if (string.Empty.Equals(outputObjId) || outputObjId.Equals(fmpObject.FmpOutputs[i]))
                    {
                        // This is a direct cast, so a null lookup reaches the null check below,
                        // while an object of another type throws.
                        var outputObj = (FmpOutput)IIAController.Controller.MasterDataManager.Default.GetObject(fmpObject.FmpOutputs[i]);
                        if (outputObj is not null)
                        {
                            int outputIndex = 0;
                            FmpController fmpContorller = new FmpController();
                            fmpContorller = GetFmpControllerByOutput(outputObj.ObjId);
                            outputIndex = GetFmpOutputIndex(outputObj.ObjId);
                            if (outputIndex >= 0)
                            {
                                IIAPjCmdValueSet bgValue = new IIAPjCmdValueSet();
                                // Besides the grid, cursor, geometry grid and marker reset done by
                                // ClearMarkerAndGeo, this path also turns the test pattern OFF and
                                // switches calibration mode off.
                                fmpContorller.SetTestPattern("OFF", outputIndex);
                                bgValue.valueIdx = 0;
                                fmpContorller.SetDispGridAll(outputIndex, bgValue, 0, 0, 0);
                                fmpContorller.SetDispCursorAll(outputIndex, bgValue, 0, 0, 0);
                                fmpContorller.SetGeoGridPoint(outputIndex, 0, 0, null);
                                fmpContorller.SetMarker(outputIndex, false);
                                fmpContorller.SetCalibMode(outputIndex, false);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns 0 for a null or empty id and for an output whose index does not resolve. Otherwise,
    /// the controller's status is refreshed first, and then ConnectStatus is read from
    /// OutputStatusList at that output's index.
    /// </summary>
    private uint DoUpdateFmpConnectStatus(string objId)
    {
        if (string.IsNullOrEmpty(objId))
        {
            return 0;
        }

        uint State = 0;
        int outputIndex = 0;
        FmpController fmpContorller = new FmpController();
        fmpContorller = GetFmpControllerByOutput(objId);
        outputIndex = GetFmpOutputIndex(objId);
        if (outputIndex >= 0)
        {
            fmpContorller.UpdateConnectStatus(outputIndex);
            State = fmpContorller.OutputStatusList[outputIndex].ConnectStatus;
        }

        return State;
    }

    /// <summary>
    /// Returns 0 for a null or empty id. Otherwise, the camera's controller refreshes its status
    /// before CameraStatus is read, so the value returned is current.
    /// </summary>
    private uint DoUpdateCameraConnectStatus(string objId)
    {
        if (string.IsNullOrEmpty(objId))
        {
            return 0;
        }
        
        uint state = 0;
        CameraObject? projctor = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(objId);
        CameraController CameraController = (CameraController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, objId);
        CameraController.UpdateConnectStatus();
        state = CameraController.CameraStatus.ConnectStatus;
        // A connected camera reporting an error battery state is returned as BUTTERY_LOW (1, the battery error) instead
        // of its connection state.
        if (CameraController.CameraStatus.ConnectStatus == IIAConnectionStatus.CONNECTED && CameraController.CameraStatus.ButteryStatus == IIAConnectionStatus.BUTTERY_LOW)
        {
            state = IIAConnectionStatus.BUTTERY_LOW;
        }
        return state;
    }
}
