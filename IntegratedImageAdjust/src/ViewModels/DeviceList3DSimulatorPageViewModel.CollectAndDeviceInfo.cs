/*
 * Turns scene objects from the shared master data into TreeNodeViewModel nodes for the device
 * tree, and groups or ungroups tree nodes into Collection nodes. Object2DeviceInfo maps each
 * object type to a node with its icons, pairing state and, for FMPs, one child per output.
 * CreateCollectionControl and UnCollectionControl take a flag and an ID list, check it, then
 * restructure the shared DeviceCollection through CreateCollect, UnCollect and tree helpers. Both
 * keep ListSelected and MasterDataManager's multi-control list in step with the tree.
 * GetSelectDeviceList and GetDeviceList resolve a node ID into the output device IDs it covers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using LorviZa.ViewModels.Common;
using LorviZa.Model;
using IIAController;
using IIAController.Controller;
using LorviZa.Utilities;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.TrackBar;
using GarvoLio.Data;
using Microsoft.AspNetCore.Http.HttpResults;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Views;
using Wpf.Ui.Controls;
using System.Windows.Interop;
namespace LorviZa.ViewModels
{
    /// <summary>
    /// Device List 3D Simulator画面のデータモデル
    /// </summary>
    public partial class DeviceList3DSimulatorPageViewModel : BasePageViewModel
    {
        #region Methods
        /// <summary>
        /// プロジェクタ情報よりデバイス情報を作成する
        /// </summary>
        /// <param name="objectInfo">接続機器情報</param>
        private TreeNodeViewModel Object2DeviceInfo(BaseObject objectInfo, bool IsCreateFMPOutPut = true)
        {
            // Common fields are filled first, so the node returned from any null-check early exit
            // still has its ID, name and tree type.
            TreeNodeViewModel deviceInfo = new TreeNodeViewModel();

            deviceInfo.ObjectID = objectInfo.ObjId;
            deviceInfo.DeviceName = objectInfo.ObjName;
            deviceInfo.ChildDevice = null;
            deviceInfo.TreeType = objectInfo.TreeType;

            // The type tests run in order and only the first match applies; a type with no branch
            // keeps the constructor's default DeviceType and a null ChildDevice.
            if (objectInfo is ProjectorObject)
            {

                ProjectorObject projectorObject = objectInfo as ProjectorObject;

                deviceInfo.DeviceType = ObjectTypes.Projector;

                // Only projectors show all five status icons; the other branches turn on the info
                // icon at most.
                deviceInfo.ShowPowerIcon = true;
                deviceInfo.ShowConnectIcon = true;
                deviceInfo.ShowShutterIcon = true;
                deviceInfo.ShowWarningIcon = true;
                deviceInfo.ShowInfoIcon = true;

                try
                {
                    // If the cast gives null, the error is logged and the node is returned with
                    // only the common fields and the icon flags set here.
                    if (projectorObject == null)
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("projectorObject is null"));
                    }

                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    return deviceInfo;
                }


                // The IP address comes from the nested ProjectorInfo, so a projector with a null
                // ProjectorInfo would throw here.
                deviceInfo.IpAddress = projectorObject.ProjectorInfo.IpAddress;

                deviceInfo.IsSupportPairing = projectorObject.IsSupportPairing;
                deviceInfo.PairingIsEnabled = projectorObject.PairingIsEnabled;
                deviceInfo.PairingType = projectorObject.PairingType;
            }
            else if (objectInfo is FmpObject)
            {

                FmpObject fmpObject = objectInfo as FmpObject;

                deviceInfo.DeviceType = ObjectTypes.Fmp;
                deviceInfo.ShowInfoIcon = true;
                // ChildDevice is always created for an FMP, even when outputs are not built, so
                // callers can add children to it later.
                deviceInfo.ChildDevice = new ObservableCollection<TreeNodeViewModel>();

                try
                {
                    if (fmpObject == null)
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("fmpObject is null"));
                    }

                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    return deviceInfo;
                }


                // When IsCreateFMPOutPut is false the FMP node is returned with an empty child
                // list; callers pass false when they attach the outputs some other way.
                if (IsCreateFMPOutPut)
                {
                    for (int i = 0; i < fmpObject.FmpOutputs.Count; i++)
                    {
                        // Each entry in FmpOutputs is an object ID looked up in master data; the
                        // direct cast throws InvalidCastException if the object is not an
                        // FmpOutput.
                        var fmp = (FmpOutput)MasterDataManager.Default.GetObject(fmpObject.FmpOutputs[i]);

                        TreeNodeViewModel projectorNode = new TreeNodeViewModel();
                        // Output children are built inline rather than through a recursive call,
                        // so they get no icon flags, and TreeType is forced to Output whatever the
                        // stored object says.
                        projectorNode.TreeType = TreeTypes.Output;
                        projectorNode.ObjectID = fmp.ObjId;

                        projectorNode.DeviceName = fmp.ObjName;
                        projectorNode.IpAddress = fmp.FmpInfo.IpAddress;

                        projectorNode.DeviceType = ObjectTypes.FmpOutput;
                        projectorNode.ChildDevice = new ObservableCollection<TreeNodeViewModel>();

                        projectorNode.IsSupportPairing = fmp.IsSupportPairing;
                        projectorNode.PairingIsEnabled = fmp.PairingIsEnabled;
                        projectorNode.PairingType = fmp.PairingType;

                        deviceInfo.ChildDevice.Add(projectorNode);
                    }
                }
            }
            else if (objectInfo is FmpOutput)
            {
                FmpOutput fmpOutput = objectInfo as FmpOutput;
                // A standalone FmpOutput is also forced to the Output tree type, overriding the
                // TreeType copied from the object above.
                deviceInfo.TreeType = TreeTypes.Output;
                deviceInfo.DeviceType = ObjectTypes.FmpOutput;
                deviceInfo.ChildDevice = new ObservableCollection<TreeNodeViewModel>();

                try
                {
                    if (fmpOutput == null)
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("fmpOutput is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    return deviceInfo;
                }


                // ID and name are set again from the cast object; they hold the same values as the
                // common assignment because both read the same instance.
                deviceInfo.ObjectID = fmpOutput.ObjId;
                deviceInfo.DeviceName = fmpOutput.ObjName;
                deviceInfo.IpAddress = fmpOutput.FmpInfo.IpAddress;
                deviceInfo.IsSupportPairing = fmpOutput.IsSupportPairing;
                deviceInfo.PairingIsEnabled = fmpOutput.PairingIsEnabled;
                deviceInfo.PairingType = fmpOutput.PairingType;
            }
            else if (objectInfo is CameraObject)
            {


                CameraObject cameraObject = objectInfo as CameraObject;

                deviceInfo.DeviceType = ObjectTypes.Camera;

                deviceInfo.ShowInfoIcon = true;
                deviceInfo.ChildDevice = new ObservableCollection<TreeNodeViewModel>();
                try
                {
                    if (cameraObject == null)
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("cameraObject is null"));
                    }

                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    return deviceInfo;
                }


                deviceInfo.IpAddress = cameraObject.CameraInfo.IpAddress;
                deviceInfo.IsSupportPairing = cameraObject.IsSupportPairing;
                deviceInfo.PairingIsEnabled = cameraObject.PairingIsEnabled;
                deviceInfo.PairingType = cameraObject.PairingType;
            }
            else if (objectInfo is LedHubObject)
            {
                LedHubObject ledhubObject = objectInfo as LedHubObject;
                deviceInfo.DeviceType = ObjectTypes.LedHub;


                deviceInfo.ShowInfoIcon = true;
                deviceInfo.ChildDevice = new ObservableCollection<TreeNodeViewModel>();

                try
                {
                    if (ledhubObject == null)
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("ledhubObject is null"));
                    }

                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    return deviceInfo;
                }

                deviceInfo.IpAddress = ledhubObject.LedHubInfo.IpAddress;


            }
            else if (objectInfo is ContentsOutlineObject)
            {
                // A contents outline gets only its type, name and an empty child list; no address
                // or pairing data is read for it.
                deviceInfo.DeviceType = ObjectTypes.Contents;
                deviceInfo.ChildDevice = new ObservableCollection<TreeNodeViewModel>();
                deviceInfo.ShowInfoIcon = true;
                deviceInfo.DeviceName = objectInfo.ObjName.ToString();
            }
            else if (objectInfo is ContentsOutlineSimObject)
            {

                ContentsOutlineSimObject contentsOutlineSimObject = objectInfo as ContentsOutlineSimObject;

                // DeviceType is preset to ContentsOutlineSim so that an outline type other than
                // Simulation or Normal keeps that value.
                deviceInfo.ChildDevice = new ObservableCollection<TreeNodeViewModel>();
                deviceInfo.ShowInfoIcon = true;
                deviceInfo.DeviceName = objectInfo.ObjName.ToString();
                deviceInfo.DeviceType = ObjectTypes.ContentsOutlineSim;

                try
                {
                    if (contentsOutlineSimObject == null)
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("contentsOutlineSimObject is null"));
                    }

                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    return deviceInfo;
                }

                // The stored outline type picks the node type: Simulation gives ContentsOutlineSim
                // and Normal gives ContentsOutline, which changes how the device-list methods
                // below read the node.
                if (contentsOutlineSimObject.ContentsOutlineTypes == ContentsOutlineTypes.Simulation)
                {
                    deviceInfo.DeviceType = ObjectTypes.ContentsOutlineSim;
                }
                else if (contentsOutlineSimObject.ContentsOutlineTypes == ContentsOutlineTypes.Normal)
                {
                    deviceInfo.DeviceType = ObjectTypes.ContentsOutline;
                }


                deviceInfo.IsSupportPairing = contentsOutlineSimObject.IsSupportPairing;
                deviceInfo.PairingIsEnabled = contentsOutlineSimObject.PairingIsEnabled;
                deviceInfo.PairingType = contentsOutlineSimObject.PairingType;
            }
            else if (objectInfo is StructureObject)
            {
                // Structure nodes also carry their StructureType; the scene object types below
                // only get a DeviceType and no child list.
                deviceInfo.DeviceType = ObjectTypes.Structure;
                deviceInfo.StructureType = (objectInfo as StructureObject).StructureType;
            }
            else if (objectInfo is StageObject)
            {
                deviceInfo.DeviceType = ObjectTypes.Stage;
            }
            else if (objectInfo is LightObject)
            {
                deviceInfo.DeviceType = ObjectTypes.Light;
            }
            else if (objectInfo is LedDisplayObject)
            {
                deviceInfo.DeviceType = ObjectTypes.LedDisplay;
            }
            else if (objectInfo is DimensionObject)
            {
                deviceInfo.DeviceType = ObjectTypes.Dimension;
            }

            // One exit serves every type that reaches the end; only the null-check branches return
            // earlier.
            return deviceInfo;
        }

        /// <summary>
        /// Creates a collection control.
        /// </summary>
        /// <param name="obj">The list of objects to add to the collection.</param>
        /// <remarks>
        /// This method checks if the list is valid and contains at least one object. If the list is valid, it calls the CreateCollect method with the list of objects to add to the collection.
        /// </remarks>
        private void CreateCollectionControl(List<object> obj)
        {
            // obj must hold at least two entries: index 0 is the save flag and index 1 the list of
            // object IDs; if entry 1 is not a List<string>, nothing happens.
            var isSave = Convert.ToBoolean(obj[0]);
            List<string> objectList = obj[1] as List<string>;

            if(objectList != null)
            {
                // An empty ID list ends the call before any tree change.
                if(objectList.Count == 0)
                {
                    return;
                }

                bool IsProjectContainsFMP = false;

                foreach (var item in objectList)
                {
                    // An ID that is not in master data would give a null object here, and reading
                    // its TreeType would throw.
                    var baseObject = MasterDataManager.Default.GetObject(item);

                    // The group is built only if at least one ID refers to a Layout or Contents
                    // object; the first match stops the scan.
                    if(baseObject.TreeType == TreeTypes.Layout || baseObject.TreeType == TreeTypes.Contents)
                    {
                        IsProjectContainsFMP = true;
                        break;
                    }
                }

                if(!IsProjectContainsFMP)
                {
                    return;
                }

                // Without the save flag, grouping is only allowed while the Project tree is shown.
                if(!isSave && TreeRadioType != (int)TreeTypes.Project)
                {
                    return;
                }

                List<string> updatingList = null;

                // If only one object is selected, check whether it is part of the current selection
                if(objectList.Count == 1)
                {
                    // Check selected state within the filtered list
                    bool isSelected = FindListObjectInTree(DeviceCollection, objectList[0]).Any(item => item.IsCurrentSelected);

                    // In both branches the update list holds the single ID; isSelected does not
                    // change which objects are grouped.
                    if(isSelected)
                    {
                        updatingList = objectList;
                    }
                    else
                    {
                        updatingList = new List<string>();
                        updatingList.Add(objectList[0]);
                    }
                }
                else
                {
                    updatingList = objectList;
                }

                // Existing selection flags are cleared first, because CreateCollect marks the
                // grouped nodes and the new Collection as current.
                UnSelectedNode(DeviceCollection);

                // IsNotDelete stays raised only while CreateCollect removes nodes from the root
                // and re-adds them inside the new Collection.
                IsNotDelete = true;
                CreateCollect(updatingList);
                IsNotDelete = false;

                // Sorting is turned back on after a Collection is created, whatever the tree type.
                SortIsEnabled = true;

                // A saved change made while another tree is shown asks the tree radio to refresh
                // so that view matches the new structure.
                if(isSave && TreeRadioType != (int)TreeTypes.Project)
                {
                    UpdateTreeRadio?.Invoke();
                }
            }
        }

        /// <summary>
        /// Uncollects a collection control based on the given object.
        /// </summary>
        /// <param name="obj">The object to uncollect the collection control from.</param>
        private void UnCollectionControl(List<object> obj)
        {
            // Same argument shape as CreateCollectionControl: index 0 is the save flag, index 1
            // the ID list.
            var isSave = Convert.ToBoolean(obj[0]);
            List<string> listObjectID = obj[1] as List<string>;

            if(listObjectID != null)
            {
                if(listObjectID.Count == 0)
                {
                    return;
                }

                // As in grouping, the call goes on only if at least one ID is a Layout or Contents
                // object; a missing ID would throw on TreeType.
                bool IsProjectContainsFMP = false;

                foreach (var item in listObjectID)
                {
                    var baseObject = MasterDataManager.Default.GetObject(item);

                    if (baseObject.TreeType == TreeTypes.Layout || baseObject.TreeType == TreeTypes.Contents)
                    {
                        IsProjectContainsFMP = true;
                        break;
                    }
                }

                if (!IsProjectContainsFMP)
                {
                    return;
                }

                // Single selection uses traditional logic
                if(listObjectID.Count == 1)
                {
                    // FindListObjectInTree can return more than one node for an ID, because the
                    // same object may appear at the root and inside one or more Collections.
                    var foundNodes = FindListObjectInTree(DeviceCollection, listObjectID[0]);

                    // Check if selected
                    bool isSelected = foundNodes.Any(item => item.IsCurrentSelected);

                    // If any copy of the single ID is currently selected, the whole current
                    // selection is ungrouped, the same way as the multi-ID path.
                    if(isSelected)
                    {
                        // Is selected - unfold all selected layout nodes and remove Collection
                        // Get all currently selected layout node IDs (including child nodes)
                        var selectedLayoutNodeIds = GetSelectedLayoutNodeIds(DeviceCollection);

                        // Get uncollect items list (only process directly selected items)
                        var deviceIdsToUncollect = FilterUnCollectCollectionItems(selectedLayoutNodeIds);

                        // Handle regular item uncollect logic
                        HandleNormalItemUnCollect(deviceIdsToUncollect);

                        // Remove empty Collection nodes (including new empty Collection nodes after unfolding)
                        ItemsRemoveTopEmptyCollection();
                    }
                    else
                    {
                        // Not selected - use traditional logic
                        TreeNodeViewModel foundNode = null;
                        // FindNodeInTree fills parentNode through the ref argument with the parent
                        // of the node it finds, or leaves it null for a root node.
                        TreeNodeViewModel parentNode = null;
                        if (foundNodes.Count == 0)
                        {
                            return;
                        }

                        // The lookup uses the first found node's TreeNodeId, which picks out that
                        // exact node in the tree rather than any node with the same object ID.
                        foundNode = FindNodeInTree(DeviceCollection, foundNodes[0].TreeNodeId, ref parentNode);

                        if (foundNode == null)
                        {
                            return;
                        }

                        // A node that is not inside a Collection has nothing to ungroup, so the
                        // call ends here.
                        if (foundNode.IsCollect == false)
                        {
                            return;
                        }

                        // If the object appears more than once, only this copy is dropped from its
                        // parent and nothing is added to the root, because another copy stays in
                        // the tree.
                        if (foundNodes.Count > 1)
                        {
                            // Multi-level Collection structure: remove current Collection node only
                            if (foundNode != null)
                            {
                                parentNode?.ChildDevice?.Remove(foundNode);
                            }
                        }
                        else
                        {
                            // Single-level: remove the node from its Collection and move it back to the root
                            if (foundNode != null)
                            {
                                // With a single copy, the node leaves its parent Collection and
                                // the entry from the first lookup is marked uncollected and added
                                // to the root, so the object stays in the tree.
                                parentNode?.ChildDevice?.Remove(foundNode);

                                var firstCollect = foundNodes.First();
                                firstCollect.IsCollect = false;

                                DeviceCollection.Add(firstCollect);
                            }
                        }

                        // Remove empty Collection nodes
                        if (foundNode != null)
                        {
                            // Removing a child can leave its Collection empty;
                            // RemoveTopEmptyCollection is given the moved node to clean up that
                            // Collection.
                            RemoveTopEmptyCollection(foundNode);
                        }
                    }
                }
                else
                {
                    // With several IDs, the currently selected layout nodes drive the ungrouping,
                    // not the passed IDs; the ID list only decided whether to go on.
                    var selectedLayoutNodeIds = GetSelectedLayoutNodeIds(DeviceCollection);

                    // Get uncollect items list (only process directly selected items)
                    var deviceIdsToUncollect = FilterUnCollectCollectionItems(selectedLayoutNodeIds);

                    // Handle regular item uncollect logic
                    HandleNormalItemUnCollect(deviceIdsToUncollect);

                    // Remove empty Collection nodes (including new empty Collection nodes after unfolding)
                    ItemsRemoveTopEmptyCollection();
                }


                // Like grouping, a saved change made outside the Project tree refreshes the tree
                // radio.
                if (isSave && TreeRadioType != (int)TreeTypes.Project)
                {
                    UpdateTreeRadio?.Invoke();
                }
            }
        }

        /// <summary>
        /// Creates a new collect.
        /// </summary>
        /// <param name="listObjectID">The list of TreeNodeViewModel objects to be associated with the collect.</param>
        private void CreateCollect(List<string> listObjectID)
        {
            if (listObjectID != null)
            {
                // CreateCollectTreeNodeViewModel supplies the new Collection node; no change is
                // made unless it and its child list exist.
                TreeNodeViewModel collectNode = CreateCollectTreeNodeViewModel();

                if (collectNode != null && collectNode.ChildDevice != null)
                {
                    foreach(var objectID in listObjectID)
                    {
                        TreeNodeViewModel deviceInfo = null;
                        // PointCloud objects are skipped and never placed in a Collection; a
                        // missing ID gives null here and throws on ObjType.
                        if (MasterDataManager.Default.GetObject(objectID).ObjType != ObjectTypes.PointCloud)
                        {
                            // Only the first node found for the ID is used; IDs with no node in
                            // the tree are skipped.
                            var foundNodes = FindListObjectInTree(DeviceCollection, objectID);
                            if (foundNodes.Count >= 1)
                            {
                                // A node already inside another Collection is cloned so it stays
                                // in its old group and also appears in the new one; a root node is
                                // moved instead.
                                deviceInfo = foundNodes[0];

                                // Check if item already has Collect flag
                                if (deviceInfo.IsCollect)
                                {
                                    // Clone a copy into new collection, keep original unchanged
                                    var clonedNode = CloneTreeNodeViewModel(deviceInfo);
                                    // The clone's IsCollect and selection are set here because the
                                    // clone copies IsCurrentSelected but not IsCollect from the
                                    // source.
                                    clonedNode.IsCollect = true;
                                    clonedNode.IsCurrentSelected = true;
                                    collectNode.ChildDevice.Add(clonedNode);
                                }
                                else
                                {
                                    // Regular node, original logic
                                    DeviceCollection.Remove(deviceInfo);
                                    // DeviceCollection.Remove only removes root entries; a node
                                    // found deeper returns false there and is still added to the
                                    // new Collection.
                                    deviceInfo.IsCollect = true;
                                    deviceInfo.IsCurrentSelected = true;
                                    collectNode.ChildDevice.Add(deviceInfo);
                                }
                            }
                        }
                    }

                    // The Collection is marked selected and collected and added at the root,
                    // expanded, so its new children are visible.
                    collectNode.IsCurrentSelected = true;
                    collectNode.IsCollect = true;
                    // New collection should keep expanded state
                    collectNode.IsExpaned = true;
                    DeviceCollection.Add(collectNode);

                    // The selection is rebuilt as the Collection ID followed by each child ID; for
                    // inputs A at the root and B already grouped, ListSelected becomes
                    // [collection, A, B(clone)].
                    ListSelected.Clear();
                    ListSelected.Add(collectNode.ObjectID);
                    foreach (var childDevice in collectNode.ChildDevice)
                    {
                        ListSelected.Add(childDevice.ObjectID);
                    }

                    // Master data receives the full input list, including PointCloud IDs and IDs
                    // not found in the tree, not just the children added above.
                    MasterDataManager.Default.SetMultiControlObject(listObjectID);

                    // Refresh visibility sorting after collection creation and repositioning
                    RefreshTreeVisibility();

                    // When Shifting is dragging, collectNode should refresh AnchorNode
                    UpdateShiftAnchorNode?.Invoke(collectNode);

                    // A selection-changed event is raised with no old value and the Collection as
                    // the new value, so the page handles it as a fresh selection.
                    RoutedPropertyChangedEventArgs<object> e = new RoutedPropertyChangedEventArgs<object>(null, collectNode);
                    SelectedChanged(e);
                }
            }
        }

        /// <summary>
        /// Collection State
        /// </summary>
        /// <param name="collectNode"></param>
        private void UnCollect(TreeNodeViewModel collectNode)
        {
            // A null node or one without a child list is ignored.
            if (collectNode == null || collectNode.ChildDevice == null)
            {
                return;
            }

            // Move all child devices directly to parent layout
            foreach (var childDevice in collectNode.ChildDevice.ToList())
            {
                // Children are read from a copy of the list, so adding them to the root cannot
                // disturb the loop; the Collection's own child list is left as it was.
                if (childDevice != null)
                {
                    // Check for duplicates in layout (excluding current collection)
                    if (!CheckExistsInLayoutExcludeCollection(DeviceCollection, childDevice.ObjectID, collectNode))
                    {
                        // A child already present as a Layout node outside this Collection is not
                        // added again, so the root does not gain a second copy.
                        childDevice.IsCollect = false;
                        DeviceCollection.Add(childDevice);
                    }
                }
            }

            // The Collection ID leaves the selection before the list is sent to master data, so
            // the multi-control list never names the deleted object.
            ListSelected.Remove(collectNode.ObjectID);

            // Remove collection node
            DeviceCollection.Remove(collectNode);

            // Master data gets the remaining selection first and the Collection object is deleted
            // after that, so its ID is already gone from the list.
            MasterDataManager.Default.SetMultiControlObject(ListSelected);
            MasterDataManager.Default.DeleteObject(collectNode.ObjectID);

            // Refresh visibility sorting after collection removal
            RefreshTreeVisibility();
        }

        /// <summary>
        /// Checks if a node with the specified objectId exists in the layout (excluding the specified collect node).
        /// </summary>
        /// <param name="nodes">The nodes to search.</param>
        /// <param name="objectId">The object ID to check.</param>
        /// <param name="excludeCollectNode">The collect node to exclude from the search.</param>
        /// <returns>True if the node exists, otherwise false.</returns>
        private bool CheckExistsInLayoutExcludeCollection(IEnumerable<TreeNodeViewModel> nodes, string objectId, TreeNodeViewModel excludeCollectNode)
        {
            // A null node list or an empty ID means no match.
            if (nodes == null || string.IsNullOrEmpty(objectId))
                return false;

            foreach (var node in nodes)
            {
                // The excluded Collection is skipped with its whole subtree, because the recursion
                // below runs only for nodes that are not excluded.
                if (node != null && node != excludeCollectNode)
                {
                    // Only nodes of the Layout tree type count as matches; an Output node with the
                    // same ID does not.
                    if (node.ObjectID == objectId && node.TreeType == TreeTypes.Layout)
                    {
                        return true;
                    }

                    // Recursively search child nodes
                    if (node.ChildDevice != null && CheckExistsInLayoutExcludeCollection(node.ChildDevice, objectId, excludeCollectNode))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Clones a TreeNodeViewModel preserving all critical properties.
        /// </summary>
        /// <param name="source">Source node to clone.</param>
        /// <returns>Cloned node with all critical properties copied.</returns>
        private TreeNodeViewModel CloneTreeNodeViewModel(TreeNodeViewModel source)
        {
            // The copy is shallow and new: ChildDevice, TreeNodeId and IsCollect are not in the
            // initializer, so the clone gets the constructor's values for them and the source's
            // children are not copied.
            return new TreeNodeViewModel
            {
                ObjectID = source.ObjectID,
                IpAddress = source.IpAddress,
                DeviceName = source.DeviceName,
                DeviceIcon = source.DeviceIcon,
                ShowPowerIcon = source.ShowPowerIcon,
                ShowConnectIcon = source.ShowConnectIcon,
                ShowShutterIcon = source.ShowShutterIcon,
                ShowWarningIcon = source.ShowWarningIcon,
                ShowInfoIcon = source.ShowInfoIcon,
                IsSelect = source.IsSelect,
                IsHide = source.IsHide,
                IsLock = source.IsLock,
                IsCurrentSelected = source.IsCurrentSelected,
                IsExpaned = source.IsExpaned,
                DeviceType = source.DeviceType,
                StructureType = source.StructureType,
                IsAddSibiling = source.IsAddSibiling,
                IsAddSub = source.IsAddSub,
                SortIndex = source.SortIndex,
                LevelIndex = source.LevelIndex,
                DeviceStatus = source.DeviceStatus,
                CopyMenuItemEnable = source.CopyMenuItemEnable,
                PasteMenuItemEnable = source.PasteMenuItemEnable,
                RenameMenuItemEnable = source.RenameMenuItemEnable,
                ShowMenuItemEnable = source.ShowMenuItemEnable,
                LockMenuItemEnable = source.LockMenuItemEnable,
                DeleteMenuItemEnable = source.DeleteMenuItemEnable,
                IsContentMenuOpened = source.IsContentMenuOpened,
                CollectItemEnable = source.CollectItemEnable,
                UnCollectItemEnable = source.UnCollectItemEnable,
                PairingMenuItemEnable = source.PairingMenuItemEnable,
                UnpairingMenuItemEnable = source.UnpairingMenuItemEnable,
                IsSupportPairing = source.IsSupportPairing,
                PairingIsEnabled = source.PairingIsEnabled,
                PairingType = source.PairingType,
                TreeType = source.TreeType,
                IsVisible = source.IsVisible
            };
        }

        /// <summary>
        /// This function retrieves a list of objectIDs for devices based on the given selected nodeId.
        /// </summary>
        /// <param name="selectNodeId">The nodeId of the device to retrieve the list of devices for.</param>
        /// <returns>A List of objectIDs for the devices associated with the given nodeId.</returns>
        private List<string> GetSelectDeviceList(string selectNodeId)
        {
            // An unknown node ID, or a node type not handled below, gives an empty list.
            List<string> devices = new List<string>();

            // The node is looked up with FindObjectInRootNode, unlike GetDeviceList, which
            // searches the tree with FindNodeInTree.
            var selectNode = FindObjectInRootNode(DeviceCollection, selectNodeId);
            if (selectNode != null)
            {
                // Under a simulation outline, devices are read from the tree only two levels down:
                // the outputs under each FMP child, and projector children taken directly; other
                // child types are ignored.
                if (selectNode.DeviceType == ObjectTypes.ContentsOutlineSim)
                {
                    // ContentsOutline node, handle child device types
                    if (selectNode.ChildDevice != null)
                    {
                        foreach (TreeNodeViewModel childNode in selectNode.ChildDevice)
                        {
                            if (childNode.DeviceType == ObjectTypes.Fmp)
                            {
                                // Second-level is FMP node, skip FMP itself but process its child devices
                                if (childNode.ChildDevice != null)
                                {
                                    foreach (TreeNodeViewModel fmpChildNode in childNode.ChildDevice)
                                    {
                                        devices.Add(fmpChildNode.ObjectID);
                                    }
                                }
                            }
                            else if (childNode.DeviceType == ObjectTypes.Projector)
                            {
                                // Second-level is Projector node, add directly
                                devices.Add(childNode.ObjectID);
                            }
                        }
                    }
                }
                else if (selectNode.DeviceType == ObjectTypes.ContentsOutline)
                {
                    // Normal ContentsOutline node
                    var contentsOutlineSimObject = MasterDataManager.Default.GetObject(selectNode.ObjectID) as ContentsOutlineSimObject;

                    try
                    {
                        if (contentsOutlineSimObject == null)
                        {
                            DebugInfo.GetLocation();
                            throw new InvalidOperationException(DebugInfo.FormatMessage("contentsOutline is null"));
                        }
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                        return devices;
                    }

                    // A normal outline is read from master data rather than from the tree: every
                    // non-empty ID in each layout's DevicseID list is added, with every stack
                    // position included.
                    for (int i = 0; i < contentsOutlineSimObject.PjLayoutInfo.PjLayoutList.Count; i++)
                    {
                        for (int j = 0; j < contentsOutlineSimObject.PjLayoutInfo.PjLayoutList[i].DevicseID.Count; j++)
                        {
                            string id = contentsOutlineSimObject.PjLayoutInfo.PjLayoutList[i].DevicseID[j];
                            if (!string.IsNullOrEmpty(id))
                            {
                                devices.Add(id);
                            }
                        }
                    }
                }
                else if (selectNode.DeviceType == ObjectTypes.Fmp)
                {
                    // Device is FMP node, add its child nodes
                    if (selectNode.ChildDevice != null)
                    {
                        // For an FMP node, each direct child's ID is added; these are the output
                        // nodes built by Object2DeviceInfo.
                        foreach (TreeNodeViewModel childNode in selectNode.ChildDevice)
                        {
                            devices.Add(childNode.ObjectID);
                        }
                    }
                }
            }

            return devices;
        }


        /// <summary>
        /// Resolves a node anywhere in the tree into the device IDs to update; unlike
        /// GetSelectDeviceList it honors the selected stack position, follows a layout FMP to its
        /// Output-tree copy, and returns single devices as themselves.
        /// </summary>
        private List<string> GetDeviceList(string selectNodeId)
        {
            List<string> devices = new List<string>();

            TreeNodeViewModel backTreeNode = null;
            // FindNodeInTree searches the whole tree for the node; backTreeNode receives its
            // parent and is not read afterwards.
            var selectNode = FindNodeInTree(DeviceCollection, selectNodeId, ref backTreeNode);
            if (selectNode != null)
            {
                // The simulation-outline branch reads the tree the same way as in
                // GetSelectDeviceList and does not filter by stack position.
                if (selectNode.DeviceType == ObjectTypes.ContentsOutlineSim)
                {
                    // ContentsOutline node, handle child device types
                    if (selectNode.ChildDevice != null)
                    {
                        foreach (TreeNodeViewModel childNode in selectNode.ChildDevice)
                        {
                            if (childNode.DeviceType == ObjectTypes.Fmp)
                            {
                                // Second-level is FMP node, skip FMP itself but process its child devices
                                if (childNode.ChildDevice != null)
                                {
                                    foreach (TreeNodeViewModel fmpChildNode in childNode.ChildDevice)
                                    {
                                        devices.Add(fmpChildNode.ObjectID);
                                    }
                                }
                            }
                            else if (childNode.DeviceType == ObjectTypes.Projector)
                            {
                                // Second-level is Projector node, add directly
                                devices.Add(childNode.ObjectID);
                            }
                        }
                    }
                }
                else if (selectNode.DeviceType == ObjectTypes.ContentsOutline)
                {
                    // Normal ContentsOutline node
                    var contentsOutlineSimObject = MasterDataManager.Default.GetObject(selectNode.ObjectID) as ContentsOutlineSimObject;

                    try
                    {
                        if (contentsOutlineSimObject == null)
                        {
                            DebugInfo.GetLocation();
                            throw new InvalidOperationException(DebugInfo.FormatMessage("contentsOutline is null"));
                        }
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                        return devices;
                    }

                    for (int i = 0; i < contentsOutlineSimObject.PjLayoutInfo.PjLayoutList.Count; i++)
                    {
                        for (int j = 0; j < contentsOutlineSimObject.PjLayoutInfo.PjLayoutList[i].DevicseID.Count; j++)
                        {
                            // SelectedStackIndex 0 takes every stack position; a value n takes
                            // only index n-1 in each layout, so with 2, only DevicseID[1] of each
                            // entry is used.
                            if (SelectedStackIndex == 0 || j == SelectedStackIndex - 1)
                            {
                                string id = contentsOutlineSimObject.PjLayoutInfo.PjLayoutList[i].DevicseID[j];
                                if (!string.IsNullOrEmpty(id))
                                {
                                    devices.Add(id);
                                }
                            }

                        }
                    }
                }
                else if (selectNode.DeviceType == ObjectTypes.Fmp)
                {

                    // An FMP picked in the Layout tree is swapped for the Output-tree node with
                    // the same object ID, which holds the output children; if none is found, the
                    // list stays empty.
                    if(selectNode.TreeType == TreeTypes.Layout)
                    {
                        selectNode = FindObjectInTree(DeviceCollection, selectNode.ObjectID, ref backTreeNode, TreeTypes.Output);
                    }


                    // Device is FMP node, add its child nodes
                    if (selectNode != null && selectNode.ChildDevice != null)
                    {
                        foreach (TreeNodeViewModel childNode in selectNode.ChildDevice)
                        {
                            devices.Add(childNode.ObjectID);
                        }
                    }
                }
                else if (selectNode.DeviceType == ObjectTypes.FmpOutput)
                {
                    // Device is the updated device node
                    devices.Add(selectNode.ObjectID);
                }
                else if (selectNode.DeviceType == ObjectTypes.Projector)
                {
                    // Device is the updated device node
                    devices.Add(selectNode.ObjectID);
                }
                else if (selectNode.DeviceType == ObjectTypes.LedDisplay)
                {
                    // Device is the updated device node
                    devices.Add(selectNode.ObjectID);
                }
            }

            // The list may hold the same ID more than once if it appears in several layouts or
            // under several parents; no deduplication is done.
            return devices;
        }

        #endregion
    }
}
