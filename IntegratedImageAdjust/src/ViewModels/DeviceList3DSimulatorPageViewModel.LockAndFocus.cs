/*
 * Toggles and sets the lock and hide state of device tree nodes and their model objects, and sends
 * focus requests to the viewport. Each action finds nodes in DeviceCollection and writes the new
 * state both to the TreeNodeViewModel and to the object from MasterDataManager. It then reports
 * the change to the WPF view through updateObjectMsg, and lock changes also go out through
 * WeakReferenceMessenger. Collection actions derive one new state from the target node and apply
 * it to every ID in ListSelected, in TempListSelected, or among the target's children, as the
 * right-click flags choose. Every lock change also calls UndoUtils.Delete for the affected ID.
 */
using LorviZa;
using LorviZa.CommunicationMsg;
using LorviZa.Common;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using CommunityToolkit.Mvvm.Messaging;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace LorviZa.ViewModels
{
    public partial class DeviceList3DSimulatorPageViewModel : BasePageViewModel
    {
        private void CollectionHide()
        {
            TreeNodeViewModel item = null;
            TreeNodeViewModel parent = null;
            // The starting point is whichever node SelectTreeNodeId names. If that node is missing
            // from the tree, nothing changes.
            item = FindNodeInTree(this.DeviceCollection, this.SelectTreeNodeId, ref parent);
            if (item == null)
            {
                return;
            }
            // For a normal selection on a non-collection node, the target becomes the first
            // top-level collection whose ID is in ListSelected. This needs at least one such
            // collection, because indexing [0] on an empty result throws.
            if (!isRightClickUnSelectedCollection && item.DeviceType != ObjectTypes.Collection)
            {
                item = DeviceCollection.Where(node => node.DeviceType == ObjectTypes.Collection).ToList()
                                              .Where(coll => ListSelected.Contains(coll.ObjectID)).ToList()[0];
            }
            var obj = IIAController.Controller.MasterDataManager.Default.GetObject(item.ObjectID);
            // The collection's new state is the inverse of its current IsHide. That single value
            // is then copied to every member, so a collection that is shown with one hidden member
            // hides them all.
            if (!item.IsHide)
            {
                obj.Hide = true;
                item.IsHide = true;
            }
            else
            {
                obj.Hide = false;
                item.IsHide = false;
            }
            // A normal selection applies the state to ListSelected. A right-click on a collection
            // that is not selected applies it to TempListSelected instead.
            List<string> selectedVolumeIDs = null;
            if (!isRightClickUnSelectedCollection)
            {
                selectedVolumeIDs = ListSelected;
            }
            else
            {
                selectedVolumeIDs = TempListSelected;
            }
            foreach (var selectedId in selectedVolumeIDs)
            {
                string[] strings = new string[1];
                var selectedObject = IIAController.Controller.MasterDataManager.Default.GetObject(selectedId);
                var devicelistModel = FindObjectInTree(this.DeviceCollection, selectedId, ref parent);
                if (devicelistModel != null)
                {
                    // A member only changes state when its node is found in the tree. Otherwise
                    // selectedObject keeps its old Hide value, and strings[0] stays null when it is sent to
                    // the view.
                    devicelistModel.IsHide = item.IsHide;
                    selectedObject.Hide = item.IsHide;
                    strings[0] = devicelistModel.ObjectID;
                }
                // This runs for every ID, found or not, and it passes the model's Hide value,
                // which has already been updated whenever the node was found.
                SameIdShowHideNodes(this.DeviceCollection, selectedId, selectedObject.Hide);
                updateObjectMsg.UpdateDeviceShowHideWpf(strings, selectedObject.Hide, v => { });
            }
        }

        private void CollectionLock()
        {
            // Mirrors CollectionHide step by step, but for IsLock and Lock, and it adds a lock
            // message and an undo call for each member.
            TreeNodeViewModel item = null;
            TreeNodeViewModel parent = null;
            item = FindNodeInTree(this.DeviceCollection, this.SelectTreeNodeId, ref parent);
            if (item == null)
            {
                return;
            }
            // This needs at least one top-level collection in ListSelected. Otherwise indexing [0]
            // throws.
            if (!isRightClickUnSelectedCollection && item.DeviceType != ObjectTypes.Collection)
            {
                item = DeviceCollection.Where(node => node.DeviceType == ObjectTypes.Collection).ToList()
                                              .Where(coll => ListSelected.Contains(coll.ObjectID)).ToList()[0];
            }
            var obj = IIAController.Controller.MasterDataManager.Default.GetObject(item.ObjectID);
            if (!item.IsLock)
            {
                obj.Lock = true;
                item.IsLock = true;
            }
            else
            {
                obj.Lock = false;
                item.IsLock = false;
            }
            List<string> selectedVolumeIDs = null;
            if (!isRightClickUnSelectedCollection)
            {
                selectedVolumeIDs = ListSelected;
            }
            else
            {
                selectedVolumeIDs = TempListSelected;
            }
            foreach (var selectedId in selectedVolumeIDs)
            {
                string[] strings = new string[1];
                var selectedObject = IIAController.Controller.MasterDataManager.Default.GetObject(selectedId);
                var devicelistModel = FindObjectInTree(this.DeviceCollection, selectedId, ref parent);
                if (devicelistModel != null)
                {
                    devicelistModel.IsLock = item.IsLock;
                    selectedObject.Lock = item.IsLock;
                    strings[0] = devicelistModel.ObjectID;
                }
                // Copies the lock value onto every other tree node that carries the same ObjectID.
                SameIdLockNodes(this.DeviceCollection, selectedId, selectedObject.Lock);
                // UpdateDeviceLockSim carries the ID only when it is the currently selected
                // object, and an empty string otherwise.
                if (_selectedObjId != selectedId)
                {
                    WeakReferenceMessenger.Default.Send<string, string>("", MessageToken.UpdateDeviceLockSim);
                }
                else
                {
                    WeakReferenceMessenger.Default.Send<string, string>(selectedId, MessageToken.UpdateDeviceLockSim);
                }
                updateObjectMsg.UpdateDeviceLockWpf(strings, selectedObject.Lock, v => { });
                // Runs after each member's lock is written and reported to the view.
                UndoUtils.Delete(selectedId);
            }
        }

        private List<TreeNodeViewModel> GetDimensionGroups()
        {
            // These four dimension types mark a top-level node as a dimension group.
            var dimTypes = new HashSet<ObjectTypes>
            {
                ObjectTypes.DistortionDimension,
                ObjectTypes.InaccuracyDimension,
                ObjectTypes.TotalDimension,
                ObjectTypes.GlobalDimension
            };

            // Only the top level of DeviceCollection is checked, so a dimension group nested under
            // another node is never returned.
            return DeviceCollection
                .Where(node => dimTypes.Contains(node.DeviceType))
                .ToList();
        }

        /// <summary>
        /// Locks or unlocks all members of a dimension group together. The new state comes from the
        /// children's current states rather than from the group's own flag.
        /// </summary>
        private void DimensionCollectionLock()
        {
            TreeNodeViewModel item = null;
            TreeNodeViewModel parent = null;

            item = FindNodeInTree(this.DeviceCollection, this.SelectTreeNodeId, ref parent);
            if (item == null)
            {
                return;
            }

            // The condition is the reverse of the one in CollectionLock. When the starting node is
            // a Collection, the target becomes the first top-level dimension group with
            // IsCurrentSelected, and if there is none, indexing [0] throws.
            if (!isRightClickUnSelectedDimensionCollection && item.DeviceType == ObjectTypes.Collection)
            {
                item = GetDimensionGroups().Where(coll => coll.IsCurrentSelected).ToList()[0];
            }

            // A group with a null or empty ChildDevice has no state to derive, so the method
            // returns before anything is written.
            if (item.ChildDevice == null)
            {
                return;
            }
            if (item.ChildDevice.Count == 0)
            {
                return;
            }

            // The set holds the distinct lock values of the children. Its size is 2 only when they
            // disagree.
            var listColl = item.ChildDevice.Select(group => group.IsLock).ToHashSet();
            bool isLocked = false;
            // Mixed children lock, and uniform children flip. For example, [true, false] becomes
            // locked, [true, true] becomes unlocked, and [false, false] becomes locked.
            if (listColl.Count == 2)
            {
                isLocked = true;
            }

            else
            {
                if (item.ChildDevice[0].IsLock)
                {
                    isLocked = false;
                }
                else
                {
                    isLocked = true;
                }
            }
            List<string> selectedVolumeIDs = null;
            // A normal selection applies the state to ListSelected, even though it was derived
            // from the group's children. A right-click on a group that is not selected applies it
            // to that group's own children.
            if (!isRightClickUnSelectedDimensionCollection)
            {
                selectedVolumeIDs = ListSelected;
            }
            else
            {
                selectedVolumeIDs = new List<string>();
                if (item.ChildDevice != null)
                {
                    foreach (var child in item.ChildDevice)
                    {
                        selectedVolumeIDs.Add(child.ObjectID);
                    }
                }
            }
            foreach (var selectedId in selectedVolumeIDs)
            {
                string[] strings = new string[1];
                var selectedObject = IIAController.Controller.MasterDataManager.Default.GetObject(selectedId);
                var devicelistModel = FindObjectInTree(this.DeviceCollection, selectedId, ref parent);
                if (devicelistModel != null)
                {
                    devicelistModel.IsLock = isLocked;
                    selectedObject.Lock = isLocked;
                    strings[0] = devicelistModel.ObjectID;
                }
                // Unlike CollectionLock, this loop does not call SameIdLockNodes, so other tree
                // nodes with the same ID keep their IsLock value.
                if (_selectedObjId != selectedId)
                {
                    WeakReferenceMessenger.Default.Send<string, string>("", MessageToken.UpdateDeviceLockSim);
                }
                else
                {
                    WeakReferenceMessenger.Default.Send<string, string>(selectedId, MessageToken.UpdateDeviceLockSim);
                }
                updateObjectMsg.UpdateDeviceLockWpf(strings, selectedObject.Lock, v => { });
                UndoUtils.Delete(selectedId);
            }
        }

        /// <summary>
        /// Same flow as DimensionCollectionLock, but for IsHide and Hide. No messenger, undo or
        /// same-ID call is made.
        /// </summary>
        private void DimensionCollectionHide()
        {
            TreeNodeViewModel item = null;
            TreeNodeViewModel parent = null;

            item = FindNodeInTree(this.DeviceCollection, this.SelectTreeNodeId, ref parent);
            if (item == null)
            {
                return;
            }

            if (!isRightClickUnSelectedDimensionCollection && item.DeviceType == ObjectTypes.Collection)
            {
                item = GetDimensionGroups().Where(coll => coll.IsCurrentSelected).ToList()[0];
            }

            if (item.ChildDevice == null)
            {
                return;
            }
            if (item.ChildDevice.Count == 0)
            {
                return;
            }

            var listColl = item.ChildDevice.Select(group => group.IsHide).ToHashSet();
            bool isHide = false;
            // Works like the lock rule. Mixed children all hide, and uniform children flip from
            // the first child's value.
            if (listColl.Count == 2)
            {
                isHide = true;
            }
            else
            {
                if (item.ChildDevice[0].IsHide)
                {
                    isHide = false;
                }
                else
                {
                    isHide = true;
                }
            }
            List<string> selectedVolumeIDs = null;
            if (!isRightClickUnSelectedDimensionCollection)
            {
                selectedVolumeIDs = ListSelected;
            }
            else
            {
                selectedVolumeIDs = new List<string>();
                if (item.ChildDevice != null)
                {
                    foreach (var child in item.ChildDevice)
                    {
                        selectedVolumeIDs.Add(child.ObjectID);
                    }
                }
            }

            // Members not found in the tree keep their old Hide. The view is still told that old
            // value, with a null ID.
            foreach (var selectedId in selectedVolumeIDs)
            {
                string[] strings = new string[1];
                var selectedObject = IIAController.Controller.MasterDataManager.Default.GetObject(selectedId);
                var devicelistModel = FindObjectInTree(this.DeviceCollection, selectedId, ref parent);
                if (devicelistModel != null)
                {
                    devicelistModel.IsHide = isHide;
                    selectedObject.Hide = isHide;
                    strings[0] = devicelistModel.ObjectID;
                }

                updateObjectMsg.UpdateDeviceShowHideWpf(strings, selectedObject.Hide, v => { });
            }
        }
        /// <summary>
        /// Flips the lock of one object. An empty ID does nothing, but a null ID goes on to the
        /// lookup.
        /// </summary>
        private void ItemLock(string ObjId)
        {
            if (ObjId == "") { return; }
            TreeNodeViewModel item = null;
            TreeNodeViewModel parent = null;
            string[] strings = new string[1];
            var obj = IIAController.Controller.MasterDataManager.Default.GetObject(ObjId);
            // An FmpObject can appear as several tree nodes, so each node found is flipped, and
            // the model's Lock takes the first node's new value. This relies on the list having at
            // least one entry.
            if (obj is FmpObject)
            {
                var listModel = FindNodeListInTree(this.DeviceCollection, ObjId);

                foreach (var model in listModel)
                {
                    if (model != null)
                    {
                        if (!model.IsLock)
                        {
                            model.IsLock = true;
                        }
                        else
                        {
                            model.IsLock = false;
                        }
                    }
                }

                obj.Lock = listModel[0].IsLock;
                strings[0] = listModel[0].ObjectID;
            }
            else
            {
                // For other objects only the first matching node is flipped. SameIdLockNodes then
                // copies the model's Lock onto every other node with that ID.
                item = FindObjectInTree(this.DeviceCollection, ObjId, ref parent);
                if (item != null)
                {
                    if (!item.IsLock)
                    {
                        item.IsLock = true;
                    }
                    else
                    {
                        item.IsLock = false;
                    }
                    obj.Lock = item.IsLock;
                    strings[0] = item.ObjectID;
                }
                // If no node was found, obj.Lock is unchanged, and this call and the view update
                // both use that old value.
                SameIdLockNodes(this.DeviceCollection, ObjId, obj.Lock);
            }
            if (_selectedObjId != ObjId)
            {
                WeakReferenceMessenger.Default.Send<string, string>("", MessageToken.UpdateDeviceLockSim);
            }
            else
            {
                WeakReferenceMessenger.Default.Send<string, string>(ObjId, MessageToken.UpdateDeviceLockSim);
            }
            updateObjectMsg.UpdateDeviceLockWpf(strings, obj.Lock, v => { });
            UndoUtils.Delete(ObjId);
        }

        /// <summary>
        /// Walks the whole tree depth first and sets IsLock on every node whose ObjectID matches,
        /// at any depth. Null nodes and null collections are skipped.
        /// </summary>
        private void SameIdLockNodes(IEnumerable<TreeNodeViewModel> nodeCollection, String objectID, Boolean IsLock)
        {
            if (nodeCollection == null)
            {
                return;
            }
            foreach (var node in nodeCollection)
            {
                if (node != null)
                {
                    if (node.ObjectID == objectID)
                    {
                        node.IsLock = IsLock;
                    }
                    if (node.ChildDevice != null && node.ChildDevice.Any())
                    {
                        SameIdLockNodes(node.ChildDevice, objectID, IsLock);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false as soon as two counted objects differ in lock state, and true otherwise.
        /// That includes null or empty input, and lists where no ID is counted.
        /// </summary>
        private bool CheckAllLockStatusSame(List<string> ObjIds)
        {
            if (ObjIds == null || ObjIds.Count == 0)
            {
                return true;
            }

            bool? firstLockStatus = null;
            foreach (var objId in ObjIds)
            {
                // Blank IDs and IDs with no tree node are skipped, not counted. For example, A
                // locked, B missing and C locked gives true, while A locked and C unlocked returns
                // false at C.
                if (!string.IsNullOrWhiteSpace(objId))
                {
                    TreeNodeViewModel item = null;
                    TreeNodeViewModel parent = null;
                    var obj = IIAController.Controller.MasterDataManager.Default.GetObject(objId);
                    bool isLocked = false;

                    // For an FmpObject the state is read from the first of its matching nodes,
                    // just as ItemLock writes it.
                    if (obj is FmpObject)
                    {
                        var listModel = FindNodeListInTree(this.DeviceCollection, objId);
                        if (listModel == null || listModel.Count == 0)
                        {
                            continue;
                        }
                        isLocked = listModel[0].IsLock;
                    }
                    else
                    {
                        item = FindObjectInTree(this.DeviceCollection, objId, ref parent);
                        if (item == null)
                        {
                            continue;
                        }
                        isLocked = item.IsLock;
                    }

                    if (firstLockStatus == null)
                    {
                        firstLockStatus = isLocked;
                    }
                    else if (isLocked != firstLockStatus.Value)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Locks each listed object without toggling, so calling it twice leaves everything locked.
        /// </summary>
        private void SetAllLockToTrue(List<string> ObjIds)
        {
            if (ObjIds == null || ObjIds.Count == 0)
            {
                return;
            }

            foreach (var objId in ObjIds)
            {
                if (!string.IsNullOrWhiteSpace(objId))
                {
                    var obj = IIAController.Controller.MasterDataManager.Default.GetObject(objId);
                    string[] strings = new string[1];
                    strings[0] = objId;

                    // The model is set to locked and the view is notified only when at least one
                    // tree node exists for the ID. Otherwise the model's Lock is left as it was.
                    if (obj is FmpObject)
                    {
                        var listModel = FindNodeListInTree(this.DeviceCollection, objId);
                        foreach (var model in listModel)
                        {
                            if (model != null)
                            {
                                model.IsLock = true;
                            }
                        }
                        if (listModel != null && listModel.Count > 0)
                        {
                            obj.Lock = true;
                            updateObjectMsg.UpdateDeviceLockWpf(strings, true, v =>
                            {
                            });
                        }
                    }
                    else
                    {
                        TreeNodeViewModel item = null;
                        TreeNodeViewModel parent = null;
                        item = FindObjectInTree(this.DeviceCollection, objId, ref parent);
                        if (item != null)
                        {
                            item.IsLock = true;
                            obj.Lock = true;

                            // Copies the lock onto other nodes that share the ID, which the
                            // FmpObject branch already covered by setting each node from its list.
                            SameIdLockNodes(this.DeviceCollection, objId, obj.Lock);
                            updateObjectMsg.UpdateDeviceLockWpf(strings, true, v =>
                            {
                            });
                        }
                    }

                    // Uses the DeviceLockSim token rather than UpdateDeviceLockSim. It is sent for
                    // every non-blank ID, even when no node was found.
                    if (_selectedObjId != objId)
                    {
                        WeakReferenceMessenger.Default.Send<string, string>("", MessageToken.DeviceLockSim);
                    }
                    else
                    {
                        WeakReferenceMessenger.Default.Send<string, string>(objId, MessageToken.DeviceLockSim);
                    }
                    UndoUtils.Delete(objId);
                }
            }
        }

        /// <summary>
        /// Double click frame all action
        /// </summary>
        public void FrameALL(string ObjId)
        {
            // An empty target ID is passed to the view, the same request FocusOnSelection makes
            // for an empty ID or a projector.
            updateObjectMsg.DeviceDoubleClickQuadWpf(CommonGlobal.VPViewType, "", v => { });
        }

        /// <summary>
        /// Focus selection
        /// </summary>
        /// <param name="ObjId">OBJ ID</param>
        public void FocusOnSelection(string ObjId)
        {
            // An empty ID asks the view to frame everything, with an empty target.
            if (ObjId == "")
            {
                updateObjectMsg.DeviceDoubleClickQuadWpf(CommonGlobal.VPViewType, "", v => { });
                return;
            }
            TreeNodeViewModel item = new TreeNodeViewModel();
            TreeNodeViewModel parent = new TreeNodeViewModel();
            // If the ID has no tree node, no focus request is sent at all.
            item = FindObjectInTree(this.DeviceCollection, ObjId, ref parent);
            if (item == null)
            {
                return;
            }
            // A sensor is framed through its parent's ID. The cast to FmpOutput throws if the
            // model object for a sensor node is of another type.
            if (item.DeviceType == ObjectTypes.Sensor)
            {
                var obj = (FmpOutput)IIAController.Controller.MasterDataManager.Default.GetObject(item.ObjectID);
                updateObjectMsg.DeviceDoubleClickQuadWpf(CommonGlobal.VPViewType, obj.ParentId, v => { });
            }
            else if (item.DeviceType == ObjectTypes.Projector)
            {
                updateObjectMsg.DeviceDoubleClickQuadWpf(CommonGlobal.VPViewType, "", v => { });
            }
            else
            {
                // Every other found type is framed by its own ObjectID.
                updateObjectMsg.DeviceDoubleClickQuadWpf(CommonGlobal.VPViewType, item.ObjectID, v => { });
            }
        }
        private void UpdateEditMode(object obj)
        {
            // Lay edit mode switches IsSurface on and Pik switches IsShading on. Any other mode
            // leaves both flags as they are, and neither flag is ever set to false here.
            if (CommonGlobal.VSEditMode == EditModeType.Lay)
            {
                this.IsSurface = true;
            }
            else if (CommonGlobal.VSEditMode == EditModeType.Pik)
            {
                this.IsShading = true;
            }
        }
    }
}
