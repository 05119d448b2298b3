/*
 * Toggles the hide and lock flags of device-tree nodes and writes each result both to the
 * TreeNodeViewModel and to the model object fetched from MasterDataManager. ShowControl and
 * LockControl take the list of selected ids and route it to one of four paths: a whole top-level
 * collection, a whole dimension group, a single item, or several items. When several items are
 * chosen, they are toggled together only if they all share the same state; otherwise they are all
 * set hidden or locked. An object can appear as several nodes in the tree, so SameIdShowHideNodes
 * copies a new hide value to every node with that id. After each change an update goes out through
 * updateObjectMsg.
 */
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.CommunicationMsg;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;

namespace LorviZa.ViewModels
{
    /// <summary>
    /// Represents the view model for the 3D simulator device list page.
    /// </summary>
    /// <remarks>This view model manages the state and behavior of the device list and its associated tree
    /// structure in the 3D simulator interface. It provides functionality for loading device data, handling device
    /// selection, and managing device visibility and lock states. All properties and methods are designed to support
    /// interactive controls and data binding within the WPF framework.</remarks>
    public partial class DeviceList3DSimulatorPageViewModel : BasePageViewModel
    {
        #region Method

        #region
        /// <summary>
        /// Flips the hide state of the selected top-level collection and forces every direct child
        /// to the collection's new state. At least one selected Collection must exist at the top
        /// level of DeviceCollection; ShowControl only calls this after
        /// MenuIsOnlySingleCollectionSelected has confirmed exactly one.
        /// </summary>
        public void CollShowHide(List<string>  idList)
        {
            // Only top-level entries of DeviceCollection are searched, so a collection nested
            // deeper is never picked here; the first selected one is used.
            var parentNode = DeviceCollection.Where(node => node.DeviceType == ObjectTypes.Collection).ToList().Where(coll => coll.IsCurrentSelected).ToList()[0];
            var currentDeviceObj = IIAController.Controller.MasterDataManager.Default.GetObject(parentNode.ObjectID);
            if (!parentNode.IsHide)
            {
                currentDeviceObj.Hide = true;
                parentNode.IsHide = true;
            }
            else
            {
                currentDeviceObj.Hide = false;
                parentNode.IsHide = false;
            }
            // Children inherit the state rather than each flipping. For example, a visible
            // collection with children A (visible) and B (hidden) becomes hidden, and both A and B
            // end up hidden.
            if (parentNode != null && parentNode.ChildDevice != null)
            {
                foreach (var child in parentNode.ChildDevice)
                {
                    string[] childObjIds = new string[1];
                    var childDeviceObj = IIAController.Controller.MasterDataManager.Default.GetObject(child.ObjectID);
                    if (child != null)
                    {
                        child.IsHide = parentNode.IsHide;
                        childDeviceObj.Hide = parentNode.IsHide;
                        childObjIds[0] = child.ObjectID;
                        // The same object may sit under other branches too, so the whole tree is
                        // walked to keep every copy of this child in step before the update is
                        // sent.
                        SameIdShowHideNodes(DeviceCollection,child.ObjectID, childDeviceObj.Hide);
                        updateObjectMsg.UpdateDeviceShowHideWpf(childObjIds, childDeviceObj.Hide, v => { });
                    }
                }
            }
        }
        /// <summary>
        /// Applies one shared hide state to every child of the selected dimension group. It picks
        /// the group from GetDimensionGroups rather than from idList, and only writes the child
        /// nodes and their objects, not the group node itself.
        /// </summary>
        public void DimensionCollShowHide()
        {
            var parentNode = GetDimensionGroups().ToList().Where(coll => coll.IsCurrentSelected).ToList()[0];
            if ( parentNode != null && parentNode.ChildDevice != null)
            {
                // The set holds the distinct IsHide values. A count of 2 means the children are
                // mixed, and mixed children are all hidden. With children [visible, hidden] the
                // set is {false, true}, so status is true. With [hidden, hidden] the set is
                // {true}, the first child is hidden, and so all are shown.
                HashSet<bool> setValue = parentNode.ChildDevice.Select(group => group.IsHide).ToHashSet();
                bool status = false;
                if (setValue.Count == 2)
                {
                    status = true;
                }
                else
                {
                    // An empty child list gives an empty set, so the code lands here and returns
                    // before ChildDevice[0] is read.
                    if (parentNode.ChildDevice.Count == 0)
                    {
                        return;
                    }
                    if (parentNode.ChildDevice[0].IsHide)
                    {
                        status = false;
                    }
                    else
                    {
                        status = true;
                    }
                }


                foreach (var child in parentNode.ChildDevice)
                {
                    string[] childObjIds = new string[1];
                    var childDeviceObj = IIAController.Controller.MasterDataManager.Default.GetObject(child.ObjectID);
                    if (child != null)
                    {
                        child.IsHide = status;
                        childDeviceObj.Hide = status;
                        childObjIds[0] = child.ObjectID;
                        updateObjectMsg.UpdateDeviceShowHideWpf(childObjIds, childDeviceObj.Hide, v => { });
                    }
                }
            }
        }
        /// <summary>
        /// Command handler for show/hide; anything other than a List&lt;string&gt; is ignored. The
        /// order of the checks matters: the collection and dimension-group cases must win before
        /// the list is treated as plain items.
        /// </summary>
        private void ShowControl(object obj)
        {
            if (obj is List<string> idList)
            {
                if (MenuIsOnlySingleCollectionSelected(idList))
                {
                    CollShowHide(idList);
                    return;
                }
                if (IsOnlySingleDimensionCollectionSelected(idList))
                {
                    DimensionCollShowHide();
                    return;
                }
                // The first top-level TBL_OBJ_GROUP node is used as a fallback. An empty selection
                // list while that node is selected becomes a list holding only the group's id.
                TreeNodeViewModel? group = DeviceCollection.FirstOrDefault(x => x.DeviceType == ObjectTypes.TBL_OBJ_GROUP);
                if (idList.Count == 0 && group.IsCurrentSelected)
                {
                    idList.Add(group.ObjectID);
                }
                isRightClickMultiSelect = true;
                // A single id is toggled directly and skips the IsDeviceOperationEnabled filter
                // used for several ids.
                if (idList.Count == 1)
                {
                    ShowHide(idList[0]);
                    return;
                }
                // Ids whose ShowHide operation is not enabled are dropped. Collection ids appended
                // afterwards by CollectionControl do not pass through this filter.
                List<string> listId = idList.Where(id => IsDeviceOperationEnabled(id, TreeNodeOperation.ShowHide)).ToList();
                // CollectionControl appends each selected collection id not already present to the
                // same list it is given, so a collection toggles together with its items.
                var controlList = CollectionControl(listId);
                // Uniform state flips every id: for example, three visible items all become
                // hidden. Mixed state, such as one hidden and two visible, hides all three, so a
                // second press then shows all of them.
                if (CheckAllHideStatusSame(controlList))
                {
                    foreach (var id in controlList)
                    {
                        ShowHide(id);
                    }
                }
                else
                {
                    SetAllHideToTrue(controlList);
                }
            }
        }

        /// <summary>
        /// True when exactly one top-level collection is selected, every id other than the
        /// collection's own is one of its direct children, and each child is selected exactly once
        /// across the tree. For collection C with children A and B, [C, A, B] passes, while [A, X]
        /// fails because X is not a child. The collection's own id may be missing from idList.
        /// </summary>
        private bool MenuIsOnlySingleCollectionSelected(List<string> idList)
        {
            #region Check follower
            //9. Collection 1 個選択、配下はすべて選択の状態
            if (idList == null || idList.Count == 0)
            {
                // An empty or null list never takes the collection path, so ShowControl falls
                // through to its group fallback.
                return false;
            }
            List<TreeNodeViewModel> collections = DeviceCollection
                .Where(node => node.DeviceType == ObjectTypes.Collection)
                .Where(coll => coll.IsCurrentSelected)
                .ToList();
            if (collections.Count != 1)
            {
                return false;
            }
            TreeNodeViewModel singleCollectsion = collections[0];
            string singleCollId = singleCollectsion.ObjectID;
            HashSet<string> childObjIds = new HashSet<string>();
            if (singleCollectsion.ChildDevice != null)
            {
                foreach (var child in singleCollectsion.ChildDevice)
                {
                    childObjIds.Add(child.ObjectID);
                }
            }
            foreach (var id in idList.Where(id => id != singleCollId).ToList())
            {
                if (!childObjIds.Contains(id))
                {
                    return false;
                }
            }
            if (singleCollectsion.ChildDevice != null)
            {
                bool isAllChildrenOnlyExist = true;
                foreach (var child in singleCollectsion.ChildDevice)
                {
                    // FindListObjectInTree is expected to return every node carrying this id.
                    // Exactly one of them must be selected: zero means the child itself is
                    // unselected, and two or more means another copy elsewhere is also selected.
                    int count = FindListObjectInTree(DeviceCollection, child.ObjectID).Count(n => n.IsCurrentSelected);
                    if (count != 1)
                    {
                        isAllChildrenOnlyExist = false;
                        break;
                    }
                }
                if (!isAllChildrenOnlyExist)
                {
                    return false;
                }
            }
            return true;
            #endregion
        }

        /// <summary>
        /// Depth-first recursion over the whole subtree that sets IsHide on every node whose
        /// ObjectID matches. Null collections and null nodes are skipped. Only view nodes change
        /// here, so callers set the model object's Hide themselves.
        /// </summary>
        private void SameIdShowHideNodes(IEnumerable<TreeNodeViewModel> nodeCollection, string objectID, bool IsShowHide)
        {
            if (nodeCollection == null)
            {
                return;
            }
            foreach (var node in nodeCollection)
            {
                if (node is not null)
                {
                    if (node.ObjectID == objectID)
                    {
                        node.IsHide = IsShowHide;
                    }
                    if (node.ChildDevice is not null && node.ChildDevice.Any())
                    {
                        SameIdShowHideNodes(node.ChildDevice, objectID, IsShowHide);
                    }
                }
            }
        }
        /// <summary>
        /// Same flow as CollShowHide but for the lock flag. In addition, each child sends a
        /// simulator lock message and calls UndoUtils.Delete for its id after its WPF update.
        /// </summary>
        public void CollLock(List<string> idList)
        {
            var parentNode = DeviceCollection.Where(node => node.DeviceType == ObjectTypes.Collection).ToList().Where(coll => coll.IsCurrentSelected).ToList()[0];
            var currentDeviceObj = IIAController.Controller.MasterDataManager.Default.GetObject(parentNode.ObjectID);
            if (!parentNode.IsLock)
            {
                currentDeviceObj.Lock = true;
                parentNode.IsLock = true;
            }
            else
            {
                currentDeviceObj.Lock = false;
                parentNode.IsLock = false;
            }
            if (parentNode != null && parentNode.ChildDevice != null)
            {
                foreach (var child in parentNode.ChildDevice)
                {
                    string[] childObjIds = new string[1];
                    var childDeviceObj = IIAController.Controller.MasterDataManager.Default.GetObject(child.ObjectID);
                    if (child != null)
                    {
                        child.IsLock = parentNode.IsLock;
                        childDeviceObj.Lock = parentNode.IsLock;
                        childObjIds[0] = child.ObjectID;
                        SameIdLockNodes(DeviceCollection, child.ObjectID, childDeviceObj.Lock);
                        // The simulator message carries the child's id only when that child is the
                        // currently selected object (_selectedObjId); otherwise it sends an empty
                        // string.
                        if (_selectedObjId != child.ObjectID)
                        {
                            WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.UpdateDeviceLockSim);
                        }
                        else
                        {
                            WeakReferenceMessenger.Default.Send(child.ObjectID, MessageToken.UpdateDeviceLockSim);
                        }
                        updateObjectMsg.UpdateDeviceLockWpf(childObjIds, childDeviceObj.Lock, v => { });
                        UndoUtils.Delete(child.ObjectID);
                    }
                }
            }
        }
        /// <summary>
        /// Uses the same rule as DimensionCollShowHide, applied to IsLock: mixed children are all
        /// locked, uniform children are flipped, and an empty group is left unchanged. Each child
        /// also sends the simulator lock message and calls UndoUtils.Delete.
        /// </summary>
        public void DimensionCollLock()
        {
            var parentNode = GetDimensionGroups().ToList().Where(coll => coll.IsCurrentSelected).ToList()[0];
            if (parentNode != null && parentNode.ChildDevice != null)
            {
                HashSet<bool> setValue = parentNode.ChildDevice.Select(group => group.IsLock).ToHashSet();
                bool status = false;
                if(setValue.Count == 2)
                {
                    status = true;
                }
                else
                {
                    if (parentNode.ChildDevice.Count == 0)
                    {
                        return;
                    }
                    if (parentNode.ChildDevice[0].IsLock)
                    {
                        status = false;
                    }
                    else
                    {
                        status = true;
                    }
                }


                foreach (var child in parentNode.ChildDevice)
                {
                    string[] childObjIds = new string[1];
                    var childDeviceObj = IIAController.Controller.MasterDataManager.Default.GetObject(child.ObjectID);
                    if (child != null)
                    {
                        child.IsLock = status;
                        childDeviceObj.Lock = status;
                        childObjIds[0] = child.ObjectID;
                        if (_selectedObjId != child.ObjectID)
                        {
                            WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.UpdateDeviceLockSim);
                        }
                        else
                        {
                            WeakReferenceMessenger.Default.Send(child.ObjectID, MessageToken.UpdateDeviceLockSim);
                        }
                        updateObjectMsg.UpdateDeviceLockWpf(childObjIds, childDeviceObj.Lock, v => { });
                        UndoUtils.Delete(child.ObjectID);
                    }
                }
            }
        }
        /// <summary>
        /// Unlike ShowControl, this fills in the group fallback and sets isRightClickMultiSelect
        /// before the collection checks, so an empty list with the group selected reaches
        /// MenuIsOnlySingleCollectionSelected as [groupId]. No IsDeviceOperationEnabled filter is
        /// applied before CollectionControl.
        /// </summary>
        private void LockControl(object obj)
        {
            if (obj is List<string> idList)
            {
                TreeNodeViewModel? group = DeviceCollection.FirstOrDefault(x => x.DeviceType == ObjectTypes.TBL_OBJ_GROUP);
                if (idList.Count == 0 && group.IsCurrentSelected)
                {
                    idList.Add(group.ObjectID);
                }
                isRightClickMultiSelect = true;
                if (MenuIsOnlySingleCollectionSelected(idList))
                {
                    CollLock(idList);
                    return;
                }
                if (IsOnlySingleDimensionCollectionSelected(idList))
                {
                    DimensionCollLock();
                    return;
                }
                if (idList.Count == 1)
                {
                    ItemLock(idList[0]);
                    return;
                }
                var controlList = CollectionControl(idList);
                // Same rule as for hiding: a uniform lock state flips each id through ItemLock,
                // and a mixed state locks them all.
                if (CheckAllLockStatusSame(controlList))
                {
                    foreach (var id in controlList)
                    {
                        ItemLock(id);
                    }
                }
                else
                {
                    SetAllLockToTrue(controlList);
                }
            }
        }

        /// <summary>
        /// This mutates and returns the caller's list, and does not make a copy. A collection id
        /// already in the list is not added again.
        /// </summary>
        private List<string> CollectionControl(List<string> idList)
        {
            List<string> listId = idList;
            // Only top-level selected collections are appended. For example, idList [A] with
            // collection C selected returns the same list object, now [A, C].
            var selectedCollections = DeviceCollection
                .Where(node => node.DeviceType == ObjectTypes.Collection)
                .Where(coll => coll.IsCurrentSelected)
                .ToList();
            foreach (var coll in selectedCollections)
            {
                if (!listId.Contains(coll.ObjectID))
                {
                    listId.Add(coll.ObjectID);
                }
            }
            return listId;
        }
        /// <summary>
        /// Flips the hide state of one object. The empty string is rejected, but other ids are
        /// looked up as given.
        /// </summary>
        private void ShowHide(string ObjId)
        {
            if (ObjId == "")
            {
                return;
            }
            TreeNodeViewModel isDevice = null;
            TreeNodeViewModel parent = null;
            string[] childObjIds = new string[1];
            var currentDeviceObj = IIAController.Controller.MasterDataManager.Default.GetObject(ObjId);

            // For an FmpObject every node in the returned list is flipped on its own, and the
            // model then follows the first node. Nodes [visible, visible] both become hidden and
            // Hide is true; nodes [visible, hidden] become [hidden, visible] and Hide is true. The
            // list must be non-empty because index 0 is read.
            if (currentDeviceObj is FmpObject)
            {
                List<TreeNodeViewModel> fmpObjList = FindNodeListInTree(DeviceCollection, ObjId);
                foreach (var fmpObj in fmpObjList)
                {
                    if (fmpObj is not null)
                    {
                        if (!fmpObj.IsHide)
                        {
                            fmpObj.IsHide = true;

                        }
                        else
                        {
                            fmpObj.IsHide = false;
                        }
                    }
                }
                currentDeviceObj.Hide = fmpObjList[0].IsHide;
                childObjIds[0] = fmpObjList[0].ObjectID;
            }
            else
            {
                // Other objects flip one found node, and SameIdShowHideNodes then copies that
                // value to every other node with the id. If no node is found, the model's existing
                // Hide value is what gets spread and sent.
                isDevice = FindObjectInTree(DeviceCollection, ObjId, ref parent);
                if (isDevice is not null)
                {
                    if (!isDevice.IsHide)
                    {
                        isDevice.IsHide = true;

                    }
                    else
                    {
                        isDevice.IsHide = false;
                    }
                    currentDeviceObj.Hide = isDevice.IsHide;
                    childObjIds[0] = isDevice.ObjectID;
                }
                SameIdShowHideNodes(DeviceCollection, ObjId, currentDeviceObj.Hide);
            }
            updateObjectMsg.UpdateDeviceShowHideWpf(childObjIds, currentDeviceObj.Hide, v => { });
        }

        /// <summary>
        /// Compares the hide state of every id that resolves to a tree node. Blank ids and ids with
        /// no node are skipped, so [A hidden, missing, B hidden] counts as uniform. [A hidden, B
        /// hidden, C visible] returns false when C is reached.
        /// </summary>
        private bool CheckAllHideStatusSame(List<string> ObjIds)
        {
            if (ObjIds == null || ObjIds.Count == 0)
            {
                return true;
            }

            bool? firstValue = null;

            foreach (var objId in ObjIds)
            {
                if (!string.IsNullOrWhiteSpace(objId))
                {
                    TreeNodeViewModel? parent = null;
                    TreeNodeViewModel? item = null;
                    BaseObject currentObj = IIAController.Controller.MasterDataManager.Default.GetObject(objId);
                    bool currentHideValue = false;
     

                    // An FmpObject is represented by the first node in its list, even when its
                    // copies differ.
                    if (currentObj is FmpObject)
                    {
                        List<TreeNodeViewModel> fmpObjs = FindNodeListInTree(DeviceCollection, objId);
                        if (fmpObjs == null || fmpObjs.Count == 0)
                        {
                            continue;
                        }
                        currentHideValue = fmpObjs[0].IsHide;
                    }
                    else
                    {
                        item = FindObjectInTree(DeviceCollection, objId, ref parent);
                        if (item == null)
                        {
                            continue;
                        }
                        currentHideValue = item.IsHide;
                    }

                    if (firstValue == null)
                    {
                        firstValue = currentHideValue;
                    }
                    else if (currentHideValue != firstValue.Value)
                    {
                        return false; // Status is inconsistent, no need to check further
                    }
                }
            }

            return true; // All statuses are the same (or current valid object count <= 1)
        }
        /// <summary>
        /// Forces every id to hidden instead of toggling. A node must be found for the model's Hide
        /// to be set and an update sent; blank ids are skipped.
        /// </summary>
        private void SetAllHideToTrue(List<string> ObjIds)
        {
            if (ObjIds == null || ObjIds.Count == 0)
            {
                return;
            }

            foreach (var objId in ObjIds)
            {
                if (!string.IsNullOrWhiteSpace(objId))
                {
                    BaseObject currentObj = IIAController.Controller.MasterDataManager.Default.GetObject(objId);
                    string[] childObjIds = new string[1];
                    childObjIds[0] = objId;
     

                    // Every node returned for an FmpObject is set directly, so no
                    // SameIdShowHideNodes pass follows in this branch.
                    if (currentObj is FmpObject)
                    {
                        List<TreeNodeViewModel> fmpObjs = FindNodeListInTree(DeviceCollection, objId);
                        foreach (var fmpObj in fmpObjs)
                        {
                            if (fmpObj is not null)
                            {
                                fmpObj.IsHide = true;
                            }
                        }
                        if (fmpObjs is not null && fmpObjs.Count > 0)
                        {
                            currentObj.Hide = true;
                            updateObjectMsg.UpdateDeviceShowHideWpf(childObjIds, true, v => { });
                        }
                    }
                    else
                    {
                        TreeNodeViewModel? isDevice = null;
                        TreeNodeViewModel? parent = null;
                        isDevice = FindObjectInTree(DeviceCollection, objId, ref parent);
                        if (isDevice is not null)
                        {
                            isDevice.IsHide = true;
                            currentObj.Hide = true;
                            SameIdShowHideNodes(DeviceCollection, objId, currentObj.Hide);
                            updateObjectMsg.UpdateDeviceShowHideWpf(childObjIds, true, v => { });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks the folder to test: the parent when the selected node is a TBL_OBJ_DIMENSIONGROUP,
        /// otherwise the node itself. The folder must have children, be of one of the four listed
        /// device types, and be selected.
        /// </summary>
        private bool IsOnlyCurrentDimensionCollectionSelected(string selectTreeID)
        {
            TreeNodeViewModel currentFolder = null;
            TreeNodeViewModel selectTreeItem = null;
            TreeNodeViewModel parent = null;
            selectTreeItem = FindNodeInTree(DeviceCollection, selectTreeID, ref parent);
            if (selectTreeItem != null)
            {
                if (selectTreeItem.DeviceType == ObjectTypes.TBL_OBJ_DIMENSIONGROUP)
                {
                    currentFolder = parent;
                }
                else
                {
                    currentFolder = selectTreeItem;
                }
            }
            if (currentFolder == null ||
                currentFolder.ChildDevice == null ||
                !currentFolder.ChildDevice.Any())
            {
                return false;
            }
            var validTypes = new HashSet<ObjectTypes>
            {
                ObjectTypes.TBL_OBJ_LASERTRACKER,
                ObjectTypes.TBL_OBJ_LASERSCANNER,
                ObjectTypes.TBL_OBJ_TOTALSTATION,
                ObjectTypes.TBL_OBJ_ARTEMIS
            };
            if (!validTypes.Contains(currentFolder.DeviceType))
            {
                return false;
            }
            if (!currentFolder.IsCurrentSelected)
            {
                return false;
            }
            // ListSelected must equal the folder's child ids exactly as sets. Children {D1, D2}
            // with [D1, D2] pass; [D1] fails on count; [D1, D1] collapses to {D1}, count 1 against
            // 2, and fails.
            HashSet<string> childObjIds = currentFolder.ChildDevice
                .Where(x => x is not null)
                .Select(x => x.ObjectID)
                .ToHashSet();
            HashSet<string> selectedIds = ListSelected.ToHashSet();
            if (childObjIds.Count != selectedIds.Count)
            {
                return false;
            }
            return selectedIds.All(id => childObjIds.Contains(id));
        }
        /// <summary>
        /// Tests the node named by SelectTreeNodeId in two cases: it is itself a Collection, or its
        /// parent is a selected Collection. In both cases ListSelected must hold exactly the child
        /// count plus one ids, include the selected node's id, and have each child selected exactly
        /// once. For a collection with 3 children, ListSelected needs 4 ids.
        /// </summary>
        private bool IsOnlyCurrentCollectionSelected()
        {
            bool checkfollow = false;
            #region Check follower
            TreeNodeViewModel? selectTreeItem, collection = null;
            selectTreeItem = FindNodeInTree(DeviceCollection, SelectTreeNodeId, ref collection);
            // Only an explicit IsCollect of false exits here; a missing node gives null and falls
            // through to the type checks.
            if (selectTreeItem?.IsCollect == false)
            {
                return false;
            }

            if (selectTreeItem?.DeviceType == ObjectTypes.Collection)
            {
                // When ChildDevice is null, Count + 1 is null and the comparison is false, so a
                // collection without a child list never matches.
                if (ListSelected.Count == selectTreeItem.ChildDevice?.Count + 1 && ListSelected.Contains(selectTreeItem.ObjectID))
                {
                    bool flag = true;
                    if (selectTreeItem?.ChildDevice != null)
                    {
                        foreach (var child in selectTreeItem.ChildDevice)
                        {
                            if (FindListObjectInTree(DeviceCollection, child.ObjectID).Count(n => n.IsCurrentSelected == true) != 1)
                            {
                                flag = false;
                                break;
                            }
                        }
                    }
                    if (flag)
                    {
                        checkfollow = true;
                    }
                }
            }
            else if (collection != null && collection.DeviceType == ObjectTypes.Collection && collection?.IsCurrentSelected == true)
            {
                // Here the id that must be in ListSelected is the selected child's own id; the
                // parent collection accounts for the extra one in the count.
                if (ListSelected.Count == collection.ChildDevice?.Count + 1 && ListSelected.Contains(selectTreeItem.ObjectID))
                {
                    bool flag = true;
                    if (collection?.ChildDevice != null)
                    {
                        foreach (var child in collection.ChildDevice)
                        {
                            if (FindListObjectInTree(DeviceCollection, child.ObjectID).Count(n => n.IsCurrentSelected == true) != 1)
                            {
                                flag = false;
                                break;
                            }
                        }
                        if (flag)
                        {
                            checkfollow = true;
                        }
                    }
                }
            }
            #endregion

            return checkfollow;
        }
        #endregion

        #endregion
    }
}
