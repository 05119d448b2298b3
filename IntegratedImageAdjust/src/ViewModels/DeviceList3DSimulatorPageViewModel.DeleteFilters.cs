/*
 * Works out which objects in the device tree get deleted, and reshapes DeviceCollection while
 * doing so. FilterDeleteCollectionItems and HandleLinkedSpecialDevice detach tree nodes for the
 * chosen IDs from their parents and return the object IDs still to be deleted.
 * ItemsRemoveTopEmptyCollection drops empty top-level collections and then selects the stage node,
 * and IsOnlySingleDimensionCollectionSelected checks the requested IDs against a single selected
 * group. One object can appear as several tree nodes sharing an ObjectID, so removals look up
 * every copy with FindListObjectInTree and act on them together. The methods share
 * DeviceCollection and read the IsCurrentSelected flags of nodes, so the selection must be in
 * place before they run.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LorviZa.Common;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.ViewModels.Common;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ColorConverter = System.Windows.Media.ColorConverter;

namespace LorviZa.ViewModels
{
      public partial class DeviceList3DSimulatorPageViewModel : BasePageViewModel
      {
            /// <summary>
            /// 対象リストを元に削除リストをフィルタリングします。<br />
            /// コレクションを削除する場合、中の子要素に自由配置要素がある場合、コレクションが削除されません。
            /// </summary>
            private List<string> FilterDeleteCollectionItems(List<string> deleteEnabledList, bool Is3d = false)
            {
                  // Collects the IDs to delete. Entries may repeat, which the Distinct in the
                  // return absorbs.
                  var onlySoundDirectionalElementIds = new List<string>();
                  // IDs placed here are filtered out of the result even if they were also added to
                  // the delete list, so exclusion always wins.
                  var notDeleteList = new List<string>();
                  // With Is3d set, every listed ID found in the tree is deleted regardless of
                  // selection or the right-click flag, and collections get no special handling.
                  if (Is3d)
                  {
                        foreach (var deleteItem in deleteEnabledList)
                        {
                              TreeNodeViewModel treeParent = null;
                              TreeNodeViewModel findTreeNode = FindObjectInTree(DeviceCollection, deleteItem, ref treeParent);
                              // IDs not found in the tree are skipped and never reach the result.
                              if (findTreeNode != null)
                              {
                                    if (!onlySoundDirectionalElementIds.Contains(findTreeNode.ObjectID))
                                          onlySoundDirectionalElementIds.Add(findTreeNode.ObjectID);
                                    // 見つかった場合
                                    var findListTreeNodes = FindListObjectInTree(DeviceCollection, findTreeNode.ObjectID);

                                    // Every node sharing this ObjectID is detached from the parent
                                    // that FindObjectInTree reports. Iterating a ToList snapshot
                                    // keeps the loop apart from the removals, and a copy with no
                                    // reported parent is skipped by the null-conditional.
                                    foreach (var findListTreeNode in findListTreeNodes.ToList())
                                    {
                                          TreeNodeViewModel findListTreeNodeParent = null;
                                          FindObjectInTree(DeviceCollection, findListTreeNode.ObjectID, ref findListTreeNodeParent, TreeTypes.Parent);
                                          findListTreeNodeParent?.ChildDevice?.Remove(findListTreeNode);
                                    }

                                    // Only when the list is non-empty and every copy had IsCollect
                                    // set is the first copy put back at the top of
                                    // DeviceCollection, with IsCollect cleared, and passed to
                                    // UpdateShiftAnchorNode. For example, two flagged copies lead
                                    // to the first being re-added, but one unflagged copy means
                                    // none is re-added.
                                    if (!findListTreeNodes.Any(x => !x.IsCollect) && findListTreeNodes.Any())
                                    {
                                          var root = findListTreeNodes.First();
                                          root.IsCollect = false;
                                          DeviceCollection.Add(root);
                                          UpdateShiftAnchorNode?.Invoke(root);
                                    }
                              }
                        }
                  }
                  else
                  {
                        // Splits the IDs so that collections are handled first. Their children can
                        // land in notDeleteList, which then stops the later per-item pass from
                        // deleting those objects. IDs not found in the tree fall into the
                        // non-collection list and are ignored there.
                        var deleteEnabledCollectionList = new List<string>();
                        var deleteNotEnabledCollectionList = new List<string>();

                        foreach (var deleteItem in deleteEnabledList)
                        {
                              TreeNodeViewModel treeParent = null;
                              TreeNodeViewModel findTreeNode = FindObjectInTree(DeviceCollection, deleteItem, ref treeParent);
                              if (findTreeNode != null && findTreeNode.DeviceType == ObjectTypes.Layout3DCollection)
                              {
                                    deleteEnabledCollectionList.Add(deleteItem);
                              }
                              else
                              {
                                    deleteNotEnabledCollectionList.Add(deleteItem);
                              }
                        }

                        foreach (var deleteItem in deleteEnabledCollectionList)
                        {
                              TreeNodeViewModel treeParent = null;
                              TreeNodeViewModel findTreeNode = FindObjectInTree(DeviceCollection, deleteItem, ref treeParent);
                              // The Is3d test always holds in this branch. The collection's
                              // ChildDevice must be non-null for its children to be walked.
                              if (findTreeNode != null && Is3d == false && findTreeNode.DeviceType == ObjectTypes.Layout3DCollection && findTreeNode.ChildDevice != null)
                              {
                                    // A snapshot is iterated because children are removed from
                                    // this collection inside the loop.
                                    foreach (var item in findTreeNode.ChildDevice.ToList())
                                    {
                                          if (item != null)
                                          {
                                                if (isRightClickUnSelectedCollection == false)
                                                {
                                                      var findListTreeNodes = FindListObjectInTree(DeviceCollection, item.ObjectID);
                                                      // Without the right-click flag, a child is deleted
                                                      // only if every copy anywhere in the tree is
                                                      // selected. For example, if child A has selected
                                                      // copies here and in another collection, A is
                                                      // queued, both copies are detached, and if both had
                                                      // IsCollect the first returns to the top level. If
                                                      // only one copy were selected, A would go to
                                                      // notDeleteList.
                                                      if (findListTreeNodes.All(item => item.IsCurrentSelected))
                                                      {
                                                            if (!onlySoundDirectionalElementIds.Contains(item.ObjectID))
                                                                  onlySoundDirectionalElementIds.Add(item.ObjectID);
                                                            foreach (var findListTreeNode in findListTreeNodes.ToList())
                                                            {
                                                                  TreeNodeViewModel findListTreeNodeParent = null;
                                                                  // Each copy's parent is found by that copy's
                                                                  // TreeNodeId rather than by the ObjectID that all
                                                                  // copies share.
                                                                  FindNodeInTree(DeviceCollection, findListTreeNode.TreeNodeId, ref findListTreeNodeParent);
                                                                  findListTreeNodeParent?.ChildDevice?.Remove(findListTreeNode);
                                                            }
                                                            // 全てのTreeNodeにIsCollectがない場合、かつ、firstをnullでない場合
                                                            if (!findListTreeNodes.Any(x => !x.IsCollect) && findListTreeNodes.Any())
                                                            {
                                                                  // Unlike the other detach paths,
                                                                  // UpdateShiftAnchorNode is not invoked for the node
                                                                  // re-added here.
                                                                  var root = findListTreeNodes.First();
                                                                  root.IsCollect = false;
                                                                  DeviceCollection.Add(root);
                                                            }
                                                      }
                                                      else
                                                      {
                                                            // A partly selected object is kept, so its ID is
                                                            // excluded from the result even though its selected
                                                            // copies are detached below.
                                                            if (!notDeleteList.Contains(item.ObjectID))
                                                                  notDeleteList.Add(item.ObjectID);
                                                            foreach (var findListTreeNode in findListTreeNodes.ToList().Where(x => x.IsCurrentSelected).ToList())
                                                            {
                                                                  TreeNodeViewModel findListTreeNodeParent = null;
                                                                  FindNodeInTree(DeviceCollection, findListTreeNode.TreeNodeId, ref findListTreeNodeParent);
                                                                  findListTreeNodeParent?.ChildDevice?.Remove(findListTreeNode);
                                                            }
                                                      }
                                                }
                                                else// isRightClickUnSelectedCollection == true
                                                {
                                                      // With the right-click flag set, selection is
                                                      // ignored. Each child leaves this collection, and
                                                      // whether it is deleted depends only on
                                                      // deleteEnabledList and on how many copies exist.
                                                      if (deleteEnabledList.Contains(item.ObjectID))
                                                      {
                                                            var findListTreeNodes = FindListObjectInTree(DeviceCollection, item.ObjectID);
                                                            // An object with other copies only loses the copy in
                                                            // this collection and is kept. For example, two
                                                            // copies give Count 2, so this copy is removed and
                                                            // the ID goes to notDeleteList.
                                                            if (findListTreeNodes.Count > 1)
                                                            {
                                                                  findTreeNode?.ChildDevice?.Remove(item);
                                                                  if (!notDeleteList.Contains(item.ObjectID))
                                                                        notDeleteList.Add(item.ObjectID);
                                                            }
                                                            else
                                                            {
                                                                  // The sole copy is moved to the top level with
                                                                  // IsCollect cleared before it leaves the collection,
                                                                  // so the node stays in the tree. Its ID is queued
                                                                  // only because it was listed.
                                                                  item.IsCollect = false;
                                                                  DeviceCollection.Add(item);
                                                                  findTreeNode?.ChildDevice?.Remove(item);
                                                                  if (!onlySoundDirectionalElementIds.Contains(item.ObjectID))
                                                                        onlySoundDirectionalElementIds.Add(item.ObjectID);
                                                            }
                                                      }
                                                      else
                                                      {
                                                            // A child that was not listed is always kept. With
                                                            // other copies it only leaves this collection, and a
                                                            // sole copy is moved to the top level.
                                                            var findListTreeNodes = FindListObjectInTree(DeviceCollection, item.ObjectID);
                                                            if (findListTreeNodes.Count > 1)
                                                            {
                                                                  findTreeNode?.ChildDevice?.Remove(item);
                                                                  if (!notDeleteList.Contains(item.ObjectID))
                                                                        notDeleteList.Add(item.ObjectID);
                                                            }
                                                            else
                                                            {
                                                                  item.IsCollect = false;
                                                                  DeviceCollection.Add(item);
                                                                  findTreeNode?.ChildDevice?.Remove(item);
                                                                  if (!notDeleteList.Contains(item.ObjectID))
                                                                        notDeleteList.Add(item.ObjectID);
                                                            }
                                                      }
                                                }
                                          }
                                    }
                                    // The collection itself is queued even when some children were
                                    // kept. No Contains check is needed because the return applies
                                    // Distinct.
                                    onlySoundDirectionalElementIds.Add(findTreeNode.ObjectID);
                              }
                        }

                        // Runs after the collection pass so that notDeleteList already holds the
                        // children kept there. With the right-click flag set, this pass deletes
                        // nothing.
                        foreach (var deleteItem in deleteNotEnabledCollectionList)
                        {
                              TreeNodeViewModel treeParent = null;
                              TreeNodeViewModel findTreeNode = FindObjectInTree(DeviceCollection, deleteItem, ref treeParent);
                              if (findTreeNode != null && notDeleteList.Contains(findTreeNode.ObjectID) == false && findTreeNode.DeviceType != ObjectTypes.Layout3DCollection && isRightClickUnSelectedCollection == false)
                              {
                                    // 見つかった場合
                                    var findListTreeNodes = FindListObjectInTree(DeviceCollection, findTreeNode.ObjectID);
                                    // Same detach-all-copies step as in the collection pass,
                                    // except that the re-added first copy is also passed to
                                    // UpdateShiftAnchorNode.
                                    if (!onlySoundDirectionalElementIds.Contains(findTreeNode.ObjectID))
                                          onlySoundDirectionalElementIds.Add(findTreeNode.ObjectID);
                                    foreach (var findListTreeNode in findListTreeNodes.ToList())
                                    {
                                          TreeNodeViewModel findListTreeNodeParent = null;
                                          FindNodeInTree(DeviceCollection, findListTreeNode.TreeNodeId, ref findListTreeNodeParent);
                                          findListTreeNodeParent?.ChildDevice?.Remove(findListTreeNode);
                                    }

                                    if (!findListTreeNodes.Any(x => !x.IsCollect) && findListTreeNodes.Any())
                                    {
                                          var root = findListTreeNodes.First();
                                          root.IsCollect = false;
                                          DeviceCollection.Add(root);
                                          UpdateShiftAnchorNode?.Invoke(root);
                                    }
                              }
                        }
                  }
                  // For example, queued [A, C, A, B] with notDeleteList [B] gives [A, C]:
                  // duplicates collapse and any excluded ID is dropped.
                  return onlySoundDirectionalElementIds.Distinct().Where(id => !notDeleteList.Contains(id)).ToList();
            }

            /// <summary>
            /// 指向性スピーカー・表示デバイス・カメラのような星座をしている要素はなら、削除されません。
            /// </summary>
            private List<string> HandleLinkedSpecialDevice(List<string> sourceDeleteIds)
            {
                  // Works on a copy so that IDs can be removed from the result while the input
                  // list is enumerated. IDs that are not found, of another type, or not linked
                  // pass through unchanged.
                  var output = new List<string>(sourceDeleteIds);

                  foreach (var id in sourceDeleteIds)
                  {
                        TreeNodeViewModel treeParent = null;
                        TreeNodeViewModel findTreeNode = FindObjectInTree(DeviceCollection, id, ref treeParent);

                        if (findTreeNode != null)
                        {
                              // Only these three physical device types are tested for a link via
                              // IsSimDeviceLinked.
                              if (findTreeNode.DeviceType == ObjectTypes.PhysicalSpeaker ||
                                  findTreeNode.DeviceType == ObjectTypes.PhysicalProjector ||
                                  findTreeNode.DeviceType == ObjectTypes.PhysicalStereoCamera)
                              {

                                    var rootNode = findTreeNode;

                                    if (IsSimDeviceLinked(rootNode))
                                    {
                                          var findListTreeNodes = FindListObjectInTree(DeviceCollection, id);
                                          // A linked device's tree copies are detached by the same
                                          // rule as in FilterDeleteCollectionItems: all copies if
                                          // all are selected, otherwise only the selected ones.
                                          if (findListTreeNodes.All(item => item.IsCurrentSelected))
                                          {
                                                foreach (var findListTreeNode in findListTreeNodes.ToList())
                                                {
                                                      TreeNodeViewModel findListTreeNodeParent = null;
                                                      FindNodeInTree(DeviceCollection, findListTreeNode.TreeNodeId, ref findListTreeNodeParent);
                                                      findListTreeNodeParent?.ChildDevice?.Remove(findListTreeNode);
                                                }

                                                // The first copy is re-added at the top level only
                                                // in the all-selected case and only if every copy
                                                // had IsCollect. In the partial case, the unselected
                                                // copies stay where they are.
                                                if (!findListTreeNodes.Any(x => !x.IsCollect) && findListTreeNodes.Any())
                                                {
                                                      var first = findListTreeNodes.First();
                                                      first.IsCollect = false;
                                                      DeviceCollection.Add(first);
                                                      UpdateShiftAnchorNode?.Invoke(first);
                                                }
                                          }
                                          else
                                          {
                                                foreach (var findListTreeNode in findListTreeNodes.ToList().Where(x => x.IsCurrentSelected).ToList())
                                                {
                                                      TreeNodeViewModel findListTreeNodeParent = null;
                                                      FindNodeInTree(DeviceCollection, findListTreeNode.TreeNodeId, ref findListTreeNodeParent);
                                                      findListTreeNodeParent?.ChildDevice?.Remove(findListTreeNode);
                                                }
                                          }
                                          // The ID leaves the output even though its copies were
                                          // detached, so it is not passed on for deletion. For
                                          // example, input [S, X], where S is a linked
                                          // PhysicalSpeaker, returns [X].
                                          output.Remove(id);
                                    }
                              }
                        }
                  }
                  return output;
            }

            private void SelectStageNode()
            {
                  // Clears the existing selection before the stage node is looked up.
                  UnSelectedNode(DeviceCollection);
                  if (DeviceCollection == null)
                        return;

                  // Only top-level nodes are searched, and the first Layout3DStage wins. Without
                  // one, the selection stays cleared and SelectedChanged is not raised.
                  TreeNodeViewModel stageNode = DeviceCollection.FirstOrDefault(x => x.DeviceType == ObjectTypes.Layout3DStage);
                  if (stageNode != null)
                  {
                        stageNode.IsCurrentSelected = true;
                        UpdateShiftAnchorNode?.Invoke(stageNode);

                        // SelectedChanged receives the stage node as the new value and null as the
                        // old value.
                        RoutedPropertyChangedEventArgs<object> args = new RoutedPropertyChangedEventArgs<object>(null, stageNode);
                        SelectedChanged(args);
                  }
            }

            private void ItemsRemoveTopEmptyCollection()
            {
                  if (DeviceCollection == null)
                        return;

                  // A snapshot is iterated because matching items are removed from
                  // DeviceCollection. Only top-level collections are checked, so an empty
                  // collection nested inside another stays.
                  foreach (var item in DeviceCollection.ToList())
                  {
                        if (item.DeviceType == ObjectTypes.Layout3DCollection)
                        {
                              if (item.ChildDevice == null || item.ChildDevice.Any() == false)
                              {
                                    DeviceCollection.Remove(item);
                                    // Besides leaving the tree, the collection is deleted from the
                                    // master data by its ObjectID.
                                    IIAController.Controller.MasterDataManager.Default.DeleteObject(item.ObjectID);
                              }
                        }
                  }
                  // Runs whenever DeviceCollection is non-null, even if nothing was removed, so
                  // each call resets the selection to the stage node.
                  SelectStageNode();
            }

            private bool IsOnlySingleDimensionCollectionSelected(List<string> ListID)
            {
                  // The group types that count as a selected group. Selected nodes of any other
                  // type are ignored by the traversal.
                  var dimTypes = new HashSet<ObjectTypes>
                  {
                      ObjectTypes.Layout3DStageGroup,
                      ObjectTypes.Layout3DSoundField,
                      ObjectTypes.Layout3DSoundDirectional,
                      ObjectTypes.Layout3DDisplay
                  };

                  var dimGroups = new List<TreeNodeViewModel>();
                  TraverseAllDimGroups(DeviceCollection, dimTypes, dimGroups);

                  // Zero selected groups, or more than one (including one nested in another),
                  // gives false.
                  if (dimGroups.Count != 1)
                        return false;

                  var onlyGroup = dimGroups[0];

                  // Duplicates in ListID are dropped, so repeated IDs do not affect the count
                  // comparison below.
                  var groupIds = ListID.ToHashSet();

                  var targetChildIds = new List<string>();
                  // Gathers every descendant's ObjectID but not the group's own, so a ListID that
                  // contains the group's ID returns false.
                  GetAllChildObjectIds(onlyGroup, targetChildIds);
                  var targetIds = targetChildIds.ToHashSet();

                  // Every requested ID must lie somewhere under the group.
                  foreach (var id in groupIds)
                  {
                        if (!targetIds.Contains(id))
                              return false;
                  }

                  // Since groupIds is already a subset, equal counts mean the two sets match
                  // exactly. For example, if G holds X and Y and Y holds Z, targetIds is {X, Y,
                  // Z}: [X, Z, Y, X] gives true, while [X, Y] gives 2 ≠ 3 and false. An empty
                  // ListID is true only for a group with no descendants.
                  if (groupIds.Count != targetIds.Count)
                        return false;
                  return true;
            }

            private void TraverseAllDimGroups(IEnumerable<TreeNodeViewModel> nodes, HashSet<ObjectTypes> dimTypes, List<TreeNodeViewModel> result)
            {
                  foreach (var node in nodes)
                  {
                        // A node is collected only when it is both of a listed type and selected,
                        // in depth-first pre-order.
                        if (dimTypes.Contains(node.DeviceType) && node.IsCurrentSelected)
                              result.Add(node);

                        // Recursion continues below a match, so selected groups nested inside
                        // other groups are also found and raise the count.
                        if (node.ChildDevice != null && node.ChildDevice.Any())
                              TraverseAllDimGroups(node.ChildDevice, dimTypes, result);
                  }
            }

            private void GetAllChildObjectIds(TreeNodeViewModel parent, List<string> idList)
            {
                  // Stops at leaves, whose ChildDevice may be null or empty.
                  if (parent.ChildDevice == null || !parent.ChildDevice.Any())
                        return;

                  foreach (var child in parent.ChildDevice)
                  {
                        // Each child is added before its own descendants. An ObjectID shared by
                        // several copies is added once per copy; the caller's HashSet collapses
                        // these.
                        idList.Add(child.ObjectID);
                        GetAllChildObjectIds(child, idList);
                  }
            }
      }
}
