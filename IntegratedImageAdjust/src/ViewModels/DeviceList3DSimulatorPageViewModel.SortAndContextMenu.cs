/*
 * Reorders nodes in the 3D simulator page's device tree with up/down commands and sets up each
 * node's right-click menu. The sort commands gather selected, sortable nodes with a depth-first
 * walk of DeviceCollection and find each node's parent with FindNodeParent, where null means root
 * level. One node swaps with its nearest sortable sibling; several nodes move as a block per
 * parent through MoveSelectedBlockInCollection. IsNotDelete stays true for the whole of each sort
 * command. The right-click handler chooses a multi-selection or single-node menu, records that
 * choice in isRightClickMultiSelect and related flags, and switches each menu item's Enable
 * property by device type, master-data links and clipboard contents, while ContextMenuOpening and
 * ContextMenuClosing only toggle IsContentMenuOpened.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using GarvoLio.Data;
using GarvoLio.Enumeration;
using log4net;
using LorviZa.Model;
using LorviZa.Views;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static LorviZa.ViewModels.DeviceList3DSimulatorPageViewModel;

namespace LorviZa.ViewModels
{
    public partial class DeviceList3DSimulatorPageViewModel : Common.BasePageViewModel
    {
        #region Button Up/Down
        /// <summary>
        /// Moves the selection one sortable step up among its siblings. A single node trades places
        /// with the nearest sortable sibling above it; several nodes are moved per parent as one
        /// block.
        /// </summary>
        [RelayCommand]
        private void SortUpClick()
        {
            // Raised before any collection change and lowered again on every return path below,
            // including each early exit, so it is only true while this command runs.
            IsNotDelete = true;

            // Depth-first list of nodes that are both selected and accepted by IsNodeCanSort; its
            // count alone chooses between the single-node and the block path.
            var selectedNodes = GetCurrentViewSelectedSortableNodes();

            if (selectedNodes.Count <= 1)
            {
                if (selectedNodes.Count == 0)
                {
                    IsNotDelete = false;
                    return;
                }

                var target = selectedNodes[0];
                if (!IsNodeCanSort(target))
                {
                    IsNotDelete = false;
                    return;
                }

                // FindNodeParent leaves parent null when the node sits directly in
                // DeviceCollection, which sends the swap to the root-level branch below.
                TreeNodeViewModel parent = null;
                FindNodeParent(DeviceCollection, target.TreeNodeId, ref parent);

                if (parent != null)
                {
                    if (parent.ChildDevice == null)
                    {
                        IsNotDelete = false;
                        return;
                    }

                    // Walks upward from the node to the nearest sibling that IsNodeCanSort
                    // accepts, skipping unsortable ones; if the node is first or none qualifies,
                    // targetIndex stays -1 and nothing moves.
                    int index = parent.ChildDevice.IndexOf(target);
                    int targetIndex = -1;
                    for (int i = index - 1; i >= 0; i--)
                    {
                        if (IsNodeCanSort(parent.ChildDevice[i]))
                        {
                            targetIndex = i;
                            break;
                        }
                    }

                    if (targetIndex >= 0)
                    {
                        // Removing the earlier sibling shifts the node down to index - 1, and
                        // reinserting that sibling at index puts it right after the node. Example:
                        // [A, X, T] with X unsortable and T selected gives index 2, targetIndex 0
                        // and [X, T, A], so T also passes the skipped X.
                        var targetNode = parent.ChildDevice[targetIndex];
                        parent.ChildDevice.RemoveAt(targetIndex);
                        parent.ChildDevice.Insert(index, targetNode);
                    }
                }
                else
                {
                    // Same swap as in the child branch, done on the root collection.
                    int index = DeviceCollection.IndexOf(target);
                    int targetIndex = -1;
                    for (int i = index - 1; i >= 0; i--)
                    {
                        if (IsNodeCanSort(DeviceCollection[i]))
                        {
                            targetIndex = i;
                            break;
                        }
                    }

                    if (targetIndex >= 0)
                    {
                        var targetNode = DeviceCollection[targetIndex];
                        DeviceCollection.RemoveAt(targetIndex);
                        DeviceCollection.Insert(index, targetNode);
                    }
                }
            }
            else if (selectedNodes.Count > 1)
            {
                // Nodes are grouped by parent because a block can only move inside the collection
                // that holds it; top-level nodes share the string key RootLevel, which the check
                // below maps back to DeviceCollection.
                var groupedSelectedNodes = GetSelectedNodesGroupedByParent();

                foreach (var group in groupedSelectedNodes)
                {
                    ObservableCollection<TreeNodeViewModel> targetCollection = null;

                    // A key is either that string or a parent node; any other key, or a parent
                    // whose ChildDevice is null, leaves targetCollection null and the group is
                    // skipped.
                    if (group.Key is string && group.Key.ToString() == "RootLevel")
                    {
                        targetCollection = DeviceCollection;
                    }
                    else if (group.Key is TreeNodeViewModel parentNode)
                    {
                        targetCollection = parentNode.ChildDevice;
                    }

                    if (targetCollection != null)
                    {
                        MoveSelectedBlockInCollection(targetCollection, group.Value, true);
                    }
                }

                // After the collections are rebuilt, UnSelectedNode is run over the whole tree and
                // every moved node is marked selected again, so the highlight stays on the same
                // instances.
                UnSelectedNode(DeviceCollection);
                foreach (var node in selectedNodes)
                {
                    node.IsCurrentSelected = true;
                    // In the Group tree type the selection is also extended to nodes sharing each
                    // node's ObjectID through SameIdSelectedNodes.
                    if (TreeRadioType == (int)TreeTypes.Group)
                    {
                        // 同一ID選択用処理
                        SameIdSelectedNodes(DeviceCollection, node.ObjectID);

                    }
                }
            }

            IsNotDelete = false;
        }

        /// <summary>
        /// Mirror of SortUpClick: one node trades places with the nearest sortable sibling below
        /// it, several nodes move down as one block per parent, and IsNotDelete is raised for the
        /// whole command.
        /// </summary>
        [RelayCommand]
        private void SortDownClick()
        {
            IsNotDelete = true;

            var selectedNodes = GetCurrentViewSelectedSortableNodes();

            if (selectedNodes.Count <= 1)
            {
                if (selectedNodes.Count == 0)
                {
                    IsNotDelete = false;
                    return;
                }

                var target = selectedNodes[0];
                if (!IsNodeCanSort(target))
                {
                    IsNotDelete = false;
                    return;
                }

                TreeNodeViewModel parent = null;
                FindNodeParent(DeviceCollection, target.TreeNodeId, ref parent);

                if (parent != null)
                {
                    if (parent.ChildDevice == null)
                    {
                        IsNotDelete = false;
                        return;
                    }

                    // Scans forward from the node for the next sortable sibling; if the node is
                    // last or none qualifies, targetIndex stays -1 and nothing moves.
                    int index = parent.ChildDevice.IndexOf(target);
                    int targetIndex = -1;
                    for (int i = index + 1; i < parent.ChildDevice.Count; i++)
                    {
                        if (IsNodeCanSort(parent.ChildDevice[i]))
                        {
                            targetIndex = i;
                            break;
                        }
                    }

                    if (targetIndex >= 0 && targetIndex < parent.ChildDevice.Count)
                    {
                        // The later sibling is taken out and put back at the node's index, so it
                        // lands just before the node and the node moves down by one. Example: [T,
                        // X, B] with X unsortable gives index 0, targetIndex 2 and [B, T, X]; the
                        // skipped X stays after T.
                        var targetNode = parent.ChildDevice[targetIndex];
                        parent.ChildDevice.RemoveAt(targetIndex);
                        parent.ChildDevice.Insert(index, targetNode);
                    }
                }
                else
                {
                    // Same forward swap, done on the root collection.
                    int index = DeviceCollection.IndexOf(target);
                    int targetIndex = -1;
                    for (int i = index + 1; i < DeviceCollection.Count; i++)
                    {
                        if (IsNodeCanSort(DeviceCollection[i]))
                        {
                            targetIndex = i;
                            break;
                        }
                    }

                    if (targetIndex >= 0 && targetIndex < DeviceCollection.Count)
                    {
                        var targetNode = DeviceCollection[targetIndex];
                        DeviceCollection.RemoveAt(targetIndex);
                        DeviceCollection.Insert(index, targetNode);
                    }
                }
            }
            else
            {
                // Each parent's selected nodes move down as one block; the RootLevel key maps to
                // DeviceCollection as in SortUpClick.
                var groupedSelectedNodes = GetSelectedNodesGroupedByParent();

                foreach (var group in groupedSelectedNodes)
                {
                    ObservableCollection<TreeNodeViewModel> targetCollection = null;

                    if (group.Key is string && group.Key.ToString() == "RootLevel")
                    {
                        targetCollection = DeviceCollection;
                    }
                    else if (group.Key is TreeNodeViewModel parentNode)
                    {
                        targetCollection = parentNode.ChildDevice;
                    }

                    if (targetCollection != null)
                    {
                        MoveSelectedBlockInCollection(targetCollection, group.Value, false);
                    }
                }

                // Selection flags are restored on the moved nodes exactly as in SortUpClick.
                UnSelectedNode(DeviceCollection);
                foreach (var node in selectedNodes)
                {
                    node.IsCurrentSelected = true;
                    if (TreeRadioType == (int)TreeTypes.Group)
                    {
                        // 同一ID選択用処理
                        SameIdSelectedNodes(DeviceCollection, node.ObjectID);

                    }
                }
            }

            IsNotDelete = false;
        }

        /// <summary>
        /// Returns selected, sortable nodes in pre-order: a parent before its descendants, siblings
        /// in collection order; a tree with no selection gives an empty list.
        /// </summary>
        private List<TreeNodeViewModel> GetCurrentViewSelectedSortableNodes()
        {
            var list = new List<TreeNodeViewModel>();

            TraverseCollectViewSelected(DeviceCollection, list);

            return list;
        }

        /// <summary>
        /// Descends into every node's children whether or not that node is selected, so selected
        /// children under an unselected parent are still collected.
        /// </summary>
        private void TraverseCollectViewSelected(IEnumerable<TreeNodeViewModel> nodes, List<TreeNodeViewModel> outList)
        {
            foreach (var node in nodes)
            {
                if (node.IsCurrentSelected && IsNodeCanSort(node))
                {
                    outList.Add(node);
                }

                if (node.ChildDevice != null && node.ChildDevice.Any())
                {
                    TraverseCollectViewSelected(node.ChildDevice, outList);
                }
            }
        }

        /// <summary>
        /// Maps each selected sortable node to its parent node, or to the string key RootLevel for
        /// top-level nodes. Lists keep the pre-order of the walk, and a node already listed under
        /// its key is not added twice.
        /// </summary>
        private Dictionary<object, List<TreeNodeViewModel>> GetSelectedNodesGroupedByParent()
        {
            var grouped = new Dictionary<object, List<TreeNodeViewModel>>();
            object rootKey = "RootLevel";

            var selectedNodes = GetCurrentViewSelectedSortableNodes();
            foreach (var node in selectedNodes)
            {
                TreeNodeViewModel parent = null;
                FindNodeParent(DeviceCollection, node.TreeNodeId, ref parent);

                // A null parent means no node in the tree has this node as a direct child, so it
                // is filed under the root key.
                object key = parent ?? rootKey;

                if (!grouped.ContainsKey(key))
                {
                    grouped[key] = new List<TreeNodeViewModel>();
                }

                if (!grouped[key].Contains(node))
                {
                    grouped[key].Add(node);
                }
            }
            return grouped;
        }

        /// <summary>
        /// Moves the sortable selected nodes of one collection as a contiguous block past the
        /// nearest sortable neighbour in the given direction. The work is done on a copied list and
        /// then written back, so the bound collection is cleared and refilled once rather than
        /// edited item by item.
        /// </summary>
        private void MoveSelectedBlockInCollection(ObservableCollection<TreeNodeViewModel> collection, List<TreeNodeViewModel> selectedNodes, bool isMoveUp)
        {
            // Set for the whole rebuild and cleared on every return path, so an early exit never
            // leaves it true.
            _isMoving = true;

            // Nodes rejected by IsNodeCanSort stay where they are; if none remain, the collection
            // is left unchanged.
            var canSortSelectedNodes = selectedNodes.Where(IsNodeCanSort).ToList();
            if (canSortSelectedNodes.Count == 0)
            {
                _isMoving = false;
                return;
            }

            var tempList = collection.ToList();

            // Positions are matched by TreeNodeId rather than by reference; nodes not found in
            // this collection are dropped, and the rest are sorted so the block keeps its current
            // relative order.
            var selectedIndexes = canSortSelectedNodes
                .Select(n => tempList.FindIndex(x => x.TreeNodeId == n.TreeNodeId))
                .Where(i => i >= 0)
                .OrderBy(i => i)
                .ToList();

            if (selectedIndexes.Count == 0)
            {
                _isMoving = false;
                return;
            }

            int minIndex = selectedIndexes.First();
            int maxIndex = selectedIndexes.Last();

            int count = selectedIndexes.Count;

            // Items are copied out in ascending index order before removal so they are reinserted
            // in that same order.
            var selectedItems = new List<TreeNodeViewModel>();
            foreach (var i in selectedIndexes)
                selectedItems.Add(tempList[i]);

            // Removing from the highest index down keeps the lower indexes valid while the list
            // shrinks.
            foreach (var i in selectedIndexes.OrderByDescending(i => i))
                tempList.RemoveAt(i);

            if (isMoveUp)
            {
                // Every removed index is at least minIndex, so positions below it are unchanged
                // and can be scanned directly. The block goes in front of the nearest sortable
                // node above it, or at 0 if there is none. Example: [A, S1, B, S2] with S1 and S2
                // selected leaves [A, B]; A is sortable, giving [S1, S2, A, B] with the gap
                // closed.
                int targetIndex = 0;
                for (int i = minIndex - 1; i >= 0; i--)
                {
                    if (IsNodeCanSort(tempList[i]))
                    {
                        targetIndex = i;
                        break;
                    }
                }

                foreach (var item in selectedItems)
                {
                    tempList.Insert(targetIndex++, item);
                }
            }
            else
            {
                // After count removals, all at or before maxIndex, the node that followed the last
                // selected one now sits at maxIndex - count + 1. Example: [S1, A, S2, B, C] with
                // selections at 0 and 2 leaves [A, B, C]; scanStart is 1, B is sortable, so the
                // block is inserted at 2, giving [A, B, S1, S2, C].
                int scanStart = maxIndex - count + 1;

                int targetIndex = -1;
                for (int i = scanStart; i < tempList.Count; i++)
                {
                    if (IsNodeCanSort(tempList[i]))
                    {
                        targetIndex = i + 1;
                        break;
                    }
                }

                // With no sortable node after the block, it is appended at the end.
                if (targetIndex == -1)
                {
                    targetIndex = tempList.Count;
                }

                foreach (var item in selectedItems)
                {
                    tempList.Insert(targetIndex++, item);
                }
            }

            // The same collection instance is kept and refilled, so bindings to it stay attached;
            // Clear raises a reset notification before the items are added back.
            collection.Clear();
            foreach (var item in tempList)
            {
                collection.Add(item);
            }

            _isMoving = false;
        }


        /// <summary>
        /// Recursively looks for the node whose direct ChildDevice holds an entry with the given
        /// TreeNodeId and stores it in parent. Top-level nodes and ids not found leave parent null.
        /// Callers must pass parent as null, because a non-null value makes the call return at
        /// once.
        /// </summary>
        private void FindNodeParent(ObservableCollection<TreeNodeViewModel> nodes, string treeNodeId, ref TreeNodeViewModel parent)
        {
            if (nodes == null || parent != null)
                return;

            foreach (var node in nodes)
            {
                // Direct children are checked before descending, so a match one level down is
                // found without recursing into that node's subtree.
                if (node.ChildDevice != null)
                {
                    foreach (var child in node.ChildDevice)
                    {
                        if (child.TreeNodeId == treeNodeId)
                        {
                            parent = node;
                            return;
                        }
                    }

                    FindNodeParent(node.ChildDevice, treeNodeId, ref parent);
                }
            }
        }

        #endregion

        #region Right Click Background Color

        /// <summary>
        /// Prepares the context menu of the right-clicked node: decides whether the menu acts on
        /// the multi-selection or on this node alone, and sets every menu item's Enable flag. obj
        /// must be a TreeNodeViewModel or null; null returns at once, while another type fails the
        /// cast.
        /// </summary>
        [RelayCommand]
        public void MouseRightButtonUp(object obj)
        {
            // Both unselected-collection flags are cleared on every click and are only set again
            // in the single-node branch below.
            isRightClickUnSelectedCollection = false;
            isRightClickUnSelectedDimensionCollection = false;
            TreeNodeViewModel modelTreeNodeModel = (TreeNodeViewModel)obj;
            if (modelTreeNodeModel == null) return;

            //
            // 同一ツリータイプで選択されていても、右クリック位置によっては、単独に設定する
            //
            SelectTreeNodeId = modelTreeNodeModel.TreeNodeId;
            // The multi-selection menu is used only when the clicked node is itself selected,
            // ListSelected holds more than one id and IsOnlyCurrentCollectionSelected is false;
            // otherwise the node gets a single-node menu even if other nodes are selected.
            if (modelTreeNodeModel.IsCurrentSelected && ListSelected.Count > 1 && !IsOnlyCurrentCollectionSelected())
            {
                // 選択している場合
                isRightClickMultiSelect = true;
                // Every item starts disabled here; only paste, copy, show, lock, delete and the
                // grouping items can be turned back on below.
                modelTreeNodeModel.IsContentMenuOpened = true;
                modelTreeNodeModel.RenameMenuItemEnable = false;
                modelTreeNodeModel.PairingMenuItemEnable = false;
                modelTreeNodeModel.UnpairingMenuItemEnable = false;
                modelTreeNodeModel.CollectItemEnable = false;
                modelTreeNodeModel.UnCollectItemEnable = false;
                modelTreeNodeModel.CopyMenuItemEnable = false;
                modelTreeNodeModel.PasteMenuItemEnable = false;
                modelTreeNodeModel.ShowMenuItemEnable = false;
                modelTreeNodeModel.LockMenuItemEnable = false;
                modelTreeNodeModel.DeleteMenuItemEnable = false;
                // Paste ends up enabled when the clipboard holds either a VSSMultiObjectCopyModel
                // or a VSSObjectCopyModel; the second check leaves isCopyMultiEnable true if the
                // first one already set it.
                IDataObject comatobject = Clipboard.GetDataObject();
                bool isCopyMultiEnable = false;
                if (comatobject != null)
                {
                    if (comatobject.GetDataPresent(typeof(VSSMultiObjectCopyModel)))
                    {
                        if (comatobject.GetData(typeof(VSSMultiObjectCopyModel)) is VSSMultiObjectCopyModel)
                        {
                            isCopyMultiEnable = true;
                        }
                    }
                }
                modelTreeNodeModel.PasteMenuItemEnable = isCopyMultiEnable;
                if (comatobject != null)
                {
                    if (comatobject.GetDataPresent(typeof(VSSObjectCopyModel)))
                    {
                        var copy = (VSSObjectCopyModel)comatobject.GetData(typeof(VSSObjectCopyModel));
                        if (copy != null)
                        {
                            isCopyMultiEnable = true;
                        }
                    }
                }
                modelTreeNodeModel.PasteMenuItemEnable = isCopyMultiEnable;

                List<TreeNodeViewModel> selectedNodes = new List<TreeNodeViewModel>();

                // ListSelected holds object ids; each is resolved to its tree node, and ids not
                // found in the tree are skipped.
                foreach (var objId in ListSelected)
                {
                    TreeNodeViewModel modelTreeNodeModelOut = null;
                    TreeNodeViewModel modelSelectNode = FindObjectInTree(DeviceCollection, objId, ref modelTreeNodeModelOut);
                    if (modelSelectNode != null)
                    {
                        selectedNodes.Add(modelSelectNode);
                    }
                }


                // If none resolve, the method returns with the menu already open and every item
                // except possibly paste disabled.
                if (!selectedNodes.Any()) return;

                // Each aggregate flag is set when at least one selected node allows the action, so
                // a mixed selection keeps an item available if any member supports it. Lock is not
                // refused for any node type, so it is enabled whenever a node was found.
                bool isCopyEnabled = false;
                bool isShowEnabled = false;
                bool isLockEnabled = false;
                bool isDeleteEnabled = false;

                foreach (TreeNodeViewModel modelNode in selectedNodes)
                {
                    //右クリックしたものから含まれる部品一覧を取得
                    TreeNodeViewModel modelParentNode = null;
                    FindObjectInTree(DeviceCollection, modelNode.ObjectID, ref modelParentNode);


                    bool isTempCopyEnable = true;
                    bool isTempShowEnable = true;
                    bool isTempLockEnable = true;
                    bool isTempDeleteEnabled = true;
                    // Livescreen and Zone nodes that have children refuse copy and delete.
                    if (modelNode.DeviceType == ObjectTypes.Livescreen
                        || modelNode.DeviceType == ObjectTypes.Zone)
                    {
                        if (modelNode.ChildDevice?.Count > 0)
                        {
                            //子供がいれば、削除・コピー不能
                            isTempCopyEnable = false;
                            isTempDeleteEnabled = false;
                        }
                    }
                    else if (modelNode.DeviceType == ObjectTypes.FixedRealObject)
                    {
                        bool isBelongSelf = false;

                        // Outside the Normal tree type, a FixedRealObject counts as owned when any
                        // of its children has children of its own; in the Normal type the master
                        // data's CheckFMPForProjector decides.
                        if ((TreeRadioType != (int)TreeTypes.Normal))
                        {
                            if (modelNode.ChildDevice != null)
                            {
                                if (modelNode.ChildDevice.Count > 0)
                                {
                                    foreach (TreeNodeViewModel ndSub in modelNode.ChildDevice)
                                    {
                                        if (ndSub.ChildDevice?.Count > 0)
                                        {
                                            isBelongSelf = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            isBelongSelf = IIAController.Controller.MasterDataManager.Default.CheckFMPForProjector(modelNode.ObjectID);
                        }



                        // bLink becomes true when the master-data object is an FmpObject and any
                        // of its FmpOutputs appears among the DevicseID values of a layout entry
                        // in the content-area simulation list; the nested break stops at the first
                        // match.
                        bool bLink = false;
                        List<ContentsOutlineSimObject> contentsOutlineSimObject = IIAController.Controller.MasterDataManager.Default.ContentAreaSimList(true);
                        FmpObject fmp = IIAController.Controller.MasterDataManager.Default.GetObject(modelNode.ObjectID) as FmpObject;
                        if (fmp != null)
                        {
                            bool isBreak = false;
                            foreach (var ofobj in contentsOutlineSimObject)
                            {
                                foreach (var fmpOutput in fmp.FmpOutputs)
                                {
                                    if (ofobj.PjLayoutInfo.PjLayoutList.Any(x => x.DevicseID.Any(j => j.Equals(fmpOutput))))
                                    {
                                        bLink = true;
                                        isBreak = true;
                                        break;
                                    }
                                }
                                if (isBreak)
                                    break;
                            }
                        }
                        // Either condition blocks copy and delete for this node.
                        if (bLink || isBelongSelf)
                        {
                            //該当プロジェクター位置情報を使用した座席がある,或FMPに属する位置情報
                            isTempCopyEnable = false;
                            isTempDeleteEnabled = false;
                        }
                    }
                    else if (modelNode.DeviceType == ObjectTypes.Motion)
                    {
                        // A Motion node refuses copy, show and delete.
                        isTempCopyEnable = false;
                        isTempShowEnable = false;
                        isTempDeleteEnabled = false;
                    }
                    else if (modelNode.DeviceType == ObjectTypes.Projector)
                    {
                        // A Projector, and below it a SimCamera, that the master data reports as
                        // linked cannot be deleted but can still be copied.
                        if (IIAController.Controller.MasterDataManager.Default.ProjectorIsLinked(modelNode.ObjectID))
                        {
                            //該当 projectが、該当位置情報を使用した座席がある。
                            isTempDeleteEnabled = false;
                        }
                    }
                    else if (modelNode.DeviceType == ObjectTypes.SimCamera)
                    {
                        if (IIAController.Controller.MasterDataManager.Default.SimCameraIsLinked(modelNode.ObjectID))
                        {
                            //该当SimCamera对应的位置情報在座席中使用到
                            isTempDeleteEnabled = false;
                        }
                    }
                    else if (modelNode.DeviceType == ObjectTypes.ForcastObject)
                    {
                        //ユービキタス予測は、コピー・削除できない
                        isTempCopyEnable = false;
                        isTempDeleteEnabled = false;
                    }
                    else if (modelNode.DeviceType == ObjectTypes.BuiltInFeatures)
                    {
                        //内蔵機能をコピーできない
                        isTempCopyEnable = false;
                    }

                    if (isTempCopyEnable)
                        isCopyEnabled = true;
                    if (isTempShowEnable)
                        isShowEnabled = true;
                    if (isTempLockEnable)
                        isLockEnabled = true;
                    if (isTempDeleteEnabled)
                        isDeleteEnabled = true;
                }

                //組み分けできるように
                if (modelTreeNodeModel.TreeType == TreeTypes.Group)
                {
                    // The grouping items depend on the clicked node's tree type, not on what else
                    // is selected.
                    modelTreeNodeModel.CollectItemEnable = true;
                    modelTreeNodeModel.UnCollectItemEnable = true;
                }

                // 次元コレクションのみ選択されている場合、コピー・削除を無効化
                if (IsOnlyCurrentDimensionCollectionSelected(SelectTreeNodeId))
                {
                    // This check runs last and overrides the copy and delete results gathered from
                    // the selected nodes.
                    isDeleteEnabled = false;
                    isCopyEnabled = false;
                }

                // Rename and both pairing items stay disabled for a multi-selection.
                modelTreeNodeModel.CopyMenuItemEnable = isCopyEnabled;
                modelTreeNodeModel.ShowMenuItemEnable = isShowEnabled;
                modelTreeNodeModel.LockMenuItemEnable = isLockEnabled;
                modelTreeNodeModel.DeleteMenuItemEnable = isDeleteEnabled;
            }
            else
            {
                // 同一ツリータイプ選択でない
                if (IsOnlyCurrentCollectionSelected())
                {
                    // 複数選択状態
                    isRightClickMultiSelect = true;
                }
                else if (!modelTreeNodeModel.IsCurrentSelected && modelTreeNodeModel.DeviceType == ObjectTypes.LiveScreenCollection)
                {
                    // TempListSelected is rebuilt to hold the collection's own ObjectID followed
                    // by each child's; with a null ChildDevice it stays empty, but the flags below
                    // are still set.
                    TempListSelected.Clear();
                    if (modelTreeNodeModel.ChildDevice != null)
                    {
                        TempListSelected.Add(modelTreeNodeModel.ObjectID);

                        foreach (var data in modelTreeNodeModel.ChildDevice)
                        {
                            TempListSelected.Add(data.ObjectID);
                        }
                    }
                    isRightClickUnSelectedCollection = true;
                    //　現在ツリータイプのコレクション未選択で、
                    // 右クリックがLiveScreenコレクションの場合、コレクションと子の値を保存して、全部選択する。
                    isRightClickMultiSelect = true;
                }
                else if (!modelTreeNodeModel.IsCurrentSelected
                    && (modelTreeNodeModel.DeviceType == ObjectTypes.DynamicImageMixedCollection
                    || modelTreeNodeModel.DeviceType == ObjectTypes.SpaceObjectCollection
                    || modelTreeNodeModel.DeviceType == ObjectTypes.FMPCollection
                    || modelTreeNodeModel.DeviceType == ObjectTypes.CameraKeystoneCollection))
                {
                    // Only the flag is recorded here; unlike the LiveScreen collection branch, no
                    // ids are gathered into TempListSelected.
                    isRightClickUnSelectedDimensionCollection = true;
                    //　現在ツリータイプのコレクション未選択で、
                    // 右クリックがDIM、Space、FMP、CameraKeystoneコレクションの場合、全部選択する。
                    isRightClickMultiSelect = true;
                }
                else
                {
                    //右クリックしたものが他のツリー構造
                    isRightClickMultiSelect = false;
                }

                // Single-node menu: the clicked object's id is remembered and most items start
                // enabled, then the checks below switch items by device type. Later checks
                // override earlier ones, so their order decides the final state.
                _contentMenuSelectedObjId = modelTreeNodeModel.ObjectID;
                modelTreeNodeModel.IsContentMenuOpened = true;
                modelTreeNodeModel.CopyMenuItemEnable = true;
                modelTreeNodeModel.PasteMenuItemEnable = false;

                modelTreeNodeModel.RenameMenuItemEnable = true;
                modelTreeNodeModel.ShowMenuItemEnable = true;
                modelTreeNodeModel.LockMenuItemEnable = true;
                modelTreeNodeModel.DeleteMenuItemEnable = true;
                modelTreeNodeModel.PairingMenuItemEnable = false;
                modelTreeNodeModel.UnpairingMenuItemEnable = false;
                modelTreeNodeModel.CollectItemEnable = false;
                modelTreeNodeModel.UnCollectItemEnable = false;
                // Paste is enabled when either a single-object or a multi-object copy model is on
                // the clipboard.
                IDataObject comatobject = Clipboard.GetDataObject();
                if (comatobject != null && comatobject.GetDataPresent(typeof(VSSObjectCopyModel)))
                {
                    var copy = (VSSObjectCopyModel)comatobject.GetData(typeof(VSSObjectCopyModel));
                    if (copy != null)
                    {
                        modelTreeNodeModel.PasteMenuItemEnable = true;
                    }
                }
                if (comatobject != null)
                {
                    if (comatobject.GetDataPresent(typeof(VSSMultiObjectCopyModel)))
                    {
                        if (comatobject.GetData(typeof(VSSMultiObjectCopyModel)) is VSSMultiObjectCopyModel)
                        {
                            modelTreeNodeModel.PasteMenuItemEnable = true;
                        }
                    }
                }
                TreeNodeViewModel selectParent = null;
                // selectNode is the node found in DeviceCollection with the clicked TreeNodeId;
                // the linked Projector and SimCamera checks below read its type and id.
                TreeNodeViewModel selectNode = FindNodeInTree(DeviceCollection, modelTreeNodeModel.TreeNodeId, ref selectParent);
                //右クリックしたものから含まれる部品一覧を取得


                if (modelTreeNodeModel.DeviceType == ObjectTypes.Livescreen
                    || modelTreeNodeModel.DeviceType == ObjectTypes.Zone)
                {
                    // A Livescreen or Zone without children keeps the defaults; with children,
                    // copy and delete are off, pairing follows PairingIsEnabled and unpairing is
                    // offered only when already paired.
                    bool bChildren = false;
                    if (modelTreeNodeModel.ChildDevice?.Any() == true)
                    {
                        bChildren = true;
                    }

                    if (bChildren != false)
                    {
                        //子供がいれば、削除・コピー不能
                        modelTreeNodeModel.CopyMenuItemEnable = false;
                        modelTreeNodeModel.RenameMenuItemEnable = true;
                        modelTreeNodeModel.ShowMenuItemEnable = true;
                        modelTreeNodeModel.LockMenuItemEnable = true;
                        modelTreeNodeModel.DeleteMenuItemEnable = false;
                        modelTreeNodeModel.PairingMenuItemEnable = modelTreeNodeModel.PairingIsEnabled;
                        modelTreeNodeModel.UnpairingMenuItemEnable = false;
                        if (modelTreeNodeModel.PairingType == PairingTypes.Paired)
                        {
                            modelTreeNodeModel.UnpairingMenuItemEnable = true;
                        }
                    }
                }
                else if (modelTreeNodeModel.DeviceType == ObjectTypes.FixedRealObject)
                {
                    // Same ownership and projector-layout link checks as in the multi-selection
                    // branch; either one turns off copy and delete while rename, show and lock
                    // stay on.
                    bool isBelongSelf = false;

                    if ((TreeRadioType != (int)TreeTypes.Normal))
                    {
                        if (modelTreeNodeModel.ChildDevice != null)
                        {
                            if (modelTreeNodeModel.ChildDevice.Count > 0)
                            {
                                foreach (TreeNodeViewModel ndSub in modelTreeNodeModel.ChildDevice)
                                {
                                    if (ndSub.ChildDevice?.Count > 0)
                                    {
                                        isBelongSelf = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        isBelongSelf = IIAController.Controller.MasterDataManager.Default.CheckFMPForProjector(modelTreeNodeModel.ObjectID);
                    }



                    bool bLink = false;
                    List<ContentsOutlineSimObject> contentsOutlineSimObject = IIAController.Controller.MasterDataManager.Default.ContentAreaSimList(true);
                    FmpObject fmp = IIAController.Controller.MasterDataManager.Default.GetObject(modelTreeNodeModel.ObjectID) as FmpObject;
                    if (fmp != null)
                    {
                        bool isBreak = false;
                        foreach (var ofobj in contentsOutlineSimObject)
                        {
                            foreach (var fmpOutput in fmp.FmpOutputs)
                            {
                                if (ofobj.PjLayoutInfo.PjLayoutList.Any(x => x.DevicseID.Any(j => j.Equals(fmpOutput))))
                                {
                                    bLink = true;
                                    isBreak = true;
                                    break;
                                }
                            }
                            if (isBreak)
                                break;
                        }
                    }
                    if (bLink || isBelongSelf)
                    {
                        //該当プロジェクター位置情報を使用した座席がある,或FMPに属する位置情報
                        modelTreeNodeModel.CopyMenuItemEnable = false;
                        modelTreeNodeModel.RenameMenuItemEnable = true;
                        modelTreeNodeModel.ShowMenuItemEnable = true;
                        modelTreeNodeModel.LockMenuItemEnable = true;
                        modelTreeNodeModel.DeleteMenuItemEnable = false;
                    }
                }
                else if (modelTreeNodeModel.DeviceType == ObjectTypes.Motion)
                {
                    // Motion nodes keep rename, lock and pairing but lose copy, paste, show and
                    // delete; unpairing appears only when the node is already paired.
                    modelTreeNodeModel.CopyMenuItemEnable = false;
                    modelTreeNodeModel.PasteMenuItemEnable = false;
                    modelTreeNodeModel.RenameMenuItemEnable = true;
                    modelTreeNodeModel.ShowMenuItemEnable = false;
                    modelTreeNodeModel.LockMenuItemEnable = true;
                    modelTreeNodeModel.DeleteMenuItemEnable = false;
                    modelTreeNodeModel.PairingMenuItemEnable = true;
                    modelTreeNodeModel.UnpairingMenuItemEnable = false;
                    if (modelTreeNodeModel.PairingType == PairingTypes.Paired)
                    {
                        modelTreeNodeModel.UnpairingMenuItemEnable = true;
                    }
                }

                // For a linked SimCamera or Projector, delete is turned off and copy is set back
                // on explicitly.
                if (selectNode != null)
                {
                    if (selectNode.DeviceType == ObjectTypes.SimCamera)
                    {
                        if (IIAController.Controller.MasterDataManager.Default.SimCameraIsLinked(selectNode.ObjectID))
                        {
                            //该当SimCamera对应的位置情報在座席中使用到
                            modelTreeNodeModel.CopyMenuItemEnable = true;
                            modelTreeNodeModel.RenameMenuItemEnable = true;
                            modelTreeNodeModel.ShowMenuItemEnable = true;
                            modelTreeNodeModel.LockMenuItemEnable = true;
                            modelTreeNodeModel.DeleteMenuItemEnable = false;
                        }
                    }

                    if (selectNode.DeviceType == ObjectTypes.Projector)
                    {
                        if (IIAController.Controller.MasterDataManager.Default.ProjectorIsLinked(selectNode.ObjectID))
                        {
                            //該当 projectが、該当位置情報を使用した座席がある。
                            modelTreeNodeModel.CopyMenuItemEnable = true;
                            modelTreeNodeModel.RenameMenuItemEnable = true;
                            modelTreeNodeModel.ShowMenuItemEnable = true;
                            modelTreeNodeModel.LockMenuItemEnable = true;
                            modelTreeNodeModel.DeleteMenuItemEnable = false;
                        }
                    }
                }

                // Projector and SimCamera nodes always offer pairing, and unpairing only when
                // PairingType is Paired.
                if (modelTreeNodeModel.DeviceType == ObjectTypes.Projector
                    || modelTreeNodeModel.DeviceType == ObjectTypes.SimCamera)
                {
                    modelTreeNodeModel.PairingMenuItemEnable = true;
                    modelTreeNodeModel.UnpairingMenuItemEnable = false;
                    if (modelTreeNodeModel.PairingType == PairingTypes.Paired)
                    {
                        modelTreeNodeModel.UnpairingMenuItemEnable = true;
                    }
                }

                //組み分けできるように
                if (modelTreeNodeModel.TreeType == TreeTypes.Group)
                {
                    modelTreeNodeModel.CollectItemEnable = true;
                    modelTreeNodeModel.UnCollectItemEnable = true;
                }
                // Placed after the Group block so these nodes lose the grouping items even in the
                // Group tree type.
                if (modelTreeNodeModel.DeviceType == ObjectTypes.ForcastObject)
                {
                    //ユービキタス予測は、組み合わせ不能
                    modelTreeNodeModel.CollectItemEnable = false;
                    modelTreeNodeModel.UnCollectItemEnable = false;
                    //ユービキタス予測は、コピーできない
                    modelTreeNodeModel.CopyMenuItemEnable = false;
                    //ユービキタス予測は、貼り付けできない
                    modelTreeNodeModel.PasteMenuItemEnable = false;
                    //ユービキタス予測は、名前変更できない
                    modelTreeNodeModel.RenameMenuItemEnable = false;
                    //ユービキタス予測は、削除できない
                    modelTreeNodeModel.DeleteMenuItemEnable = false;
                }
                if (modelTreeNodeModel.DeviceType == ObjectTypes.BuiltInFeatures)
                {
                    //内蔵機能のコピー禁止
                    modelTreeNodeModel.CopyMenuItemEnable = false;
                }

                // コレクションノードは、組み分け・コピー・名前変更・削除・ペアリング機能を無効化
                if (modelTreeNodeModel.DeviceType == ObjectTypes.SpaceObjectCollection
                    || modelTreeNodeModel.DeviceType == ObjectTypes.FMPCollection
                    || modelTreeNodeModel.DeviceType == ObjectTypes.DynamicImageMixedCollection
                    || modelTreeNodeModel.DeviceType == ObjectTypes.CameraKeystoneCollection)
                {
                    // As the last check, this overrides every earlier setting for these four
                    // collection types, including the grouping items from the Group tree type;
                    // show, lock and paste keep their earlier values.
                    modelTreeNodeModel.CollectItemEnable = false;
                    modelTreeNodeModel.UnCollectItemEnable = false;
                    modelTreeNodeModel.CopyMenuItemEnable = false;
                    modelTreeNodeModel.RenameMenuItemEnable = false;
                    modelTreeNodeModel.DeleteMenuItemEnable = false;
                    modelTreeNodeModel.PairingMenuItemEnable = false;
                    modelTreeNodeModel.UnpairingMenuItemEnable = false;
                }
            }
        }
        #endregion

        #region Right clcik Menu Open/Close

        /// <summary>
        /// 右クリックメニュー表示処理
        /// </summary>
        /// <param name="obj">The object.</param>
        [RelayCommand]
        public void ContextMenuOpening(object obj)
        {
            // A null argument is ignored; an argument of another type would fail the cast.
            TreeNodeViewModel modelTreeNodeModel = (TreeNodeViewModel)obj;
            if (modelTreeNodeModel == null)
                return;

            modelTreeNodeModel.IsContentMenuOpened = true;

        }


        /// <summary>
        /// 右クリックメニュー非表示処理
        /// </summary>
        /// <param name="obj">The object.</param>
        [RelayCommand]
        public void ContextMenuClosing(object obj)
        {
            // Clears the flag that MouseRightButtonUp and ContextMenuOpening set, so the node no
            // longer reports an open menu.
            TreeNodeViewModel modelTreeNodeModel = (TreeNodeViewModel)obj;
            if (modelTreeNodeModel == null)
                return;

            modelTreeNodeModel.IsContentMenuOpened = false;
        }
        #endregion
    }
}
