/*
 * Handles the device list page's paste naming, pairing dialog, deletion, collection menu state and
 * rename actions for objects shown as nodes in the DeviceCollection tree. DeleteControl reads the
 * shift flag and the selected ids and routes to ItemDelete, which confirms and deletes one object,
 * or to ItemsDelete, which deletes a batch after one shared confirmation. A delete removes the
 * object's node and its twin nodes under the other tree type, sends DeleteObjectMsg, records an
 * undo entry and broadcasts messenger tokens so other views refresh. Paste names are built as
 * "_copy" or "_copyN" from the names in MasterDataManager and are capped at 35 characters, the
 * same limit given to the rename dialog.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using LorviZa;
using LorviZa.CommunicationMsg;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Services;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.Pairing;
using LorviZa.Views.Windows;

namespace LorviZa.ViewModels;

public partial class DeviceList3DSimulatorPageViewModel : BasePageViewModel
{
    #region Copy & Paste
    /// <summary>
    ///  Paste Object Name Convers: {originalName}_copy or {originalName}_copy{Count}
    /// </summary>
    /// <param name="originalName"> Original Object  </param>
    /// <returns>New Object Name</returns>
    private string GetPasteObjectName(string originalName)
    {
        // Strips trailing "_copy" or "_copy<int>" tails repeatedly so copies of copies count from
        // the same root: "Cam_copy2_copy" becomes "Cam_copy2", then "Cam". A tail such as "_copyA"
        // does not parse, so "Cam_copyA" stays as the base.
        var baseName = originalName;
        while (true)
        {
            int lastCopyIndex = baseName.LastIndexOf("_copy");
            if (lastCopyIndex == -1)
            {
                break;
            }
            // The 5 skips the length of "_copy". int.TryParse uses its default integer style, so a
            // signed tail such as "-1" also counts as numeric and is stripped.
            string suffixAfterCopy = baseName.Substring(lastCopyIndex + 5);
            if (!string.IsNullOrEmpty(suffixAfterCopy) && !int.TryParse(suffixAfterCopy, out _))
            {
                break;
            }

            baseName = baseName.Substring(0, lastCopyIndex);
        }

        // Indices are gathered from every object name currently held by MasterDataManager, not
        // only from the tree, so a name already in use elsewhere still counts as taken.
        var DeviceSimulatorObjectList = MasterDataManager.Default.AllObjectList(true);

        var existingCopyIndices = new List<int>();
        foreach (var obj in DeviceSimulatorObjectList)
        {
            string name = obj.ObjName;
            // A bare "_copy" counts as index 1. A suffix that does not parse, such as "2_copy" in
            // "Cam_copy2_copy", is ignored and blocks no index.
            if (name.StartsWith(baseName + "_copy"))
            {
                string suffix = name.Substring((baseName + "_copy").Length);

                if (string.IsNullOrEmpty(suffix))
                {
                    existingCopyIndices.Add(1);
                }
                else if (int.TryParse(suffix, out int existingIndex))
                {
                    existingCopyIndices.Add(existingIndex);
                }
            }
        }

        // Picks the lowest free index from 1 upward, so gaps are reused. With "Cam_copy" and
        // "Cam_copy3" existing, the indices are {1, 3} and the result is "Cam_copy2". Zero or
        // negative suffixes never block index 1.
        int newCopyIndex = 1;
        while (existingCopyIndices.Contains(newCopyIndex))
        {
            newCopyIndex++;
        }

        // Index 1 is written without a number, which is why a bare "_copy" was counted as 1 above.
        string newName = newCopyIndex == 1
            ? baseName + "_copy"
            : $"{baseName}_copy{newCopyIndex}";

        // if object name over 35 , don't paste
        if (newName.Length > 35)
        {
            // An empty string is returned in place of a name when the result is longer than 35
            // characters.
            return string.Empty;
        }

        return newName;
    }

    /// <summary>
    /// Applies the same naming rule as GetPasteObjectName to each object in a paste batch, writing
    /// the result back into ObjName. Unlike that method, every name it assigns is added to the
    /// known names, so pasting "Cam" twice with no existing copies gives "Cam_copy" and then
    /// "Cam_copy2" rather than two identical names.
    /// </summary>
    private void RenamePasteObjectName(List<VSSObjectCopyModel> copyObjects)
    {
        // The name list is copied once from MasterDataManager and then grown locally as names are
        // assigned, so later objects in the same batch see earlier ones.
        var existingObjectNames = new List<string>();
        var DeviceSimulatorObjectList = MasterDataManager.Default.AllObjectList(true);
        foreach (var obj in DeviceSimulatorObjectList)
        {
            existingObjectNames.Add(obj.ObjName);
        }

        foreach (var copyObject in copyObjects)
        {
            // Null entries are skipped and left in the list unchanged.
            if (copyObject == null)
            {
                continue;
            }

            string originalName = copyObject.ObjName;

            // Same repeated stripping of numeric "_copy" tails as in GetPasteObjectName, so
            // "Cam_copy_copy3" reduces to the base "Cam".
            string baseName = originalName;
            while (true)
            {
                int lastCopyIndex = baseName.LastIndexOf("_copy");
                if (lastCopyIndex == -1)
                {
                    break;
                }
                string suffixAfterCopy = baseName.Substring(lastCopyIndex + 5);
                if (!string.IsNullOrEmpty(suffixAfterCopy) && !int.TryParse(suffixAfterCopy, out _))
                {
                    break;
                }

                baseName = baseName.Substring(0, lastCopyIndex);
            }

            var index = new List<int>();
            foreach (var objName in existingObjectNames)
            {
                if (objName.StartsWith(baseName + "_copy"))
                {
                    string suffix = objName.Substring((baseName + "_copy").Length);
                    if (string.IsNullOrEmpty(suffix))
                    {
                        index.Add(1);
                    }
                    else if (int.TryParse(suffix, out int existingIndex))
                    {
                        index.Add(existingIndex);
                    }
                }
            }

            int newCopyIndex = 1;
            while (index.Contains(newCopyIndex))
            {
                newCopyIndex++;
            }

            string newName = newCopyIndex == 1
                ? baseName + "_copy"
                : $"{baseName}_copy{newCopyIndex}";

            // if object name over 35 , don't paste
            if (newName.Length > 35)
            {
                // An over-long name is replaced by an empty ObjName and is not added to the known
                // names, so it does not use up an index for later objects.
                copyObject.ObjName = string.Empty;
                continue;
            }

            copyObject.ObjName = newName;
            // Recording the new name here is what makes the next object with the same base move on
            // to the next free index.
            existingObjectNames.Add(newName);
        }
    }
    #endregion

    #region Pairing
    /// <summary>
    /// Looks up the tree node for the object id and opens the pairing page as a modal dialog,
    /// passing the node's device type and the id. If no node is found, nothing is shown.
    /// </summary>
    private void Pairing(string ObjId)
    {
        TreeNodeViewModel deleteTreeNode = null;
        TreeNodeViewModel deleteParentNode = null;
        deleteTreeNode = FindObjectInTree(DeviceCollection, ObjId, ref deleteParentNode);

        if (deleteTreeNode != null)
        {
            var pairing = new PairingPage();
            pairing.viewModel.ObjectTypes = deleteTreeNode.DeviceType;
            pairing.viewModel.PairingID = ObjId;
            PopWindowHelper.ShowDialogWindow(pairing);
        }
    }
    #endregion

    #region Delete
    /// <summary>
    /// obj[0] holds the shift-key flag and obj[1] the selected object ids as a List&lt;string&gt;.
    /// IsDelete stays true for the whole call and is cleared on every exit path, including when
    /// obj[1] is not a list and nothing is deleted.
    /// </summary>
    private void DeleteControl(List<object> obj)
    {
        IsDelete = true;
        bool shiftKey = Convert.ToBoolean(obj[0]);
        var ObjIdList = obj[1] as List<string>;
        if (ObjIdList != null)
        {
            // An empty list without shift deletes nothing. With shift held, an empty list falls
            // through to the multi-delete branch, which works from ListSelected rather than from
            // this list.
            if (ObjIdList.Count == 0 && shiftKey == false)
            {
                IsDelete = false;
                return; // Deny operation
            }
            else if (ObjIdList.Count == 1 && shiftKey == false)
            {
                // single delete
                isRightClickMultiSelect = false;
                TreeNodeViewModel deleteTreeNode = null;
                TreeNodeViewModel deleteParentNode = null;

                string deleteObjID = ObjIdList[0];
                deleteTreeNode = FindObjectInTree(DeviceCollection, deleteObjID, ref deleteParentNode);
                if (deleteTreeNode != null)
                {
                    // A Layout node must pass IsDeviceDelete first. A COLLECTION node is kept
                    // while its sim device is linked. Any other tree type is deleted without a
                    // pre-check. Each allowed case goes through ItemDelete, which shows its own
                    // confirmation.
                    if (deleteTreeNode.TreeType == TreeTypes.Layout) // layout item , or overlay stitch item
                    {
                        if (!IsDeviceDelete(deleteObjID, TreeNodeOperation.Delete))
                        {
                            IsDelete = false;
                            return;
                        }

                        ItemDelete(deleteObjID, false);
                    }
                    else if (deleteTreeNode.TreeType == TreeTypes.COLLECTION) // collection tree item
                    {
                        // is sim device linked , return
                        if (IsSimDeviceLinked(deleteTreeNode))
                        {
                            IsDelete = false;
                            return; // no change
                        }

                        ItemDelete(deleteObjID, false);
                    }
                    else
                    {
                        ItemDelete(deleteObjID, false);
                    }
                }
            }
            else
            {
                // multi delete
                isRightClickMultiSelect = true;
                // When the selection is only a single dimension collection, the delete is refused
                // as a whole.
                if (IsOnlySingleDimensionCollectionSelected(ObjIdList))
                {
                    IsDelete = false;
                    return;
                }

                // Candidates come from ListSelected, not from ObjIdList, and keep only the ids
                // whose Delete operation is enabled.
                var filterDelList = ListSelected.Where(id => IsDeviceOperationEnabled(id, TreeNodeOperation.Delete)).ToList();

                // A single id that the filter rejected still goes to ItemDelete, with its own
                // confirmation and type-based handling, instead of being silently dropped from the
                // batch.
                if (ObjIdList.Count == 1 && !filterDelList.Contains(ObjIdList[0]))
                {
                    ItemDelete(ObjIdList[0]);
                }
                else
                {
                    // IsNotDelete stays raised while the confirmation and filtering run. It is
                    // cleared when the user confirms or cancels.
                    IsNotDelete = true;
                    // HandleLinkedSpecialDevice narrows the candidates further. If nothing is
                    // left, no dialog is shown and nothing is deleted.
                    var deleteItems = HandleLinkedSpecialDevice(filterDelList);
                    if (deleteItems.Count != 0)
                    {
                        var text = LanguageUtils.GetLanguageText("S_DL_Delete_Msg_Object");
                        var result = MessageBoxWindow.ShowDialog(null, LanguageUtils.GetLanguageText("GL_Delete"), text, LanguageUtils.GetLanguageText("GL_Delete"), LanguageUtils.GetLanguageText("GL_Cancel"));
                        // A null result, meaning the dialog closed without a choice, is treated
                        // the same as Cancel.
                        if (result == null || result == false)
                        {
                            IsNotDelete = false;
                            IsDelete = false;
                            return;
                        }

                        // The shift flag is passed to FilterDeleteCollectionItems, but it is
                        // forced to false when any top-level Dimension node is currently selected.
                        bool isShowOk = shiftKey;

                        var dimensionCount = DeviceCollection.Where(node => node.DeviceType == ObjectTypes.Dimension).Where(coll => coll.IsCurrentSelected).ToList().Count;
                        if (dimensionCount >= 1)
                        {
                            isShowOk = false;
                        }
                        var finalDelList = FilterDeleteCollectionItems(deleteItems, isShowOk);
                        IsNotDelete = false;
                        // IsNotDelete is cleared before the batch delete runs, after the filtering
                        // step has finished.
                        ItemsDelete(finalDelList);
                    }
                }
            }
        }

        IsDelete = false;
    }

    /// <summary>
    /// IsDevicelist selects the lookup. True treats ObjId as a tree node id and uses
    /// FindNodeInTree. False treats it as an object id and uses FindObjectInTree. The user is asked
    /// to confirm each call, and cancelling returns before the refresh messages at the end are
    /// sent.
    /// </summary>
    private void ItemDelete(string ObjId, bool IsDevicelist = false)
    {
        TreeNodeViewModel deleteTreeNode;
        TreeNodeViewModel deleteParentNode = null;

        if (IsDevicelist)
        {
            deleteTreeNode = FindNodeInTree(DeviceCollection, ObjId, ref deleteParentNode);
        }
        else
        {
            deleteTreeNode = FindObjectInTree(DeviceCollection, ObjId, ref deleteParentNode);
        }

        if (deleteTreeNode != null)
        {
            var text = LanguageUtils.GetLanguageText("S_DL_Delete_Msg_Object");
            var result = MessageBoxWindow.ShowDialog(null, LanguageUtils.GetLanguageText("GL_Delete"), text, LanguageUtils.GetLanguageText("GL_Delete"), LanguageUtils.GetLanguageText("GL_Cancel"));
            if (result == null || result == false)
            {
                return;
            }

            // For a camera, the object is captured here so the DeleteObjectWpf callback can reset
            // its TextureReceiver to 0 once the remote delete reports success.
            CameraObject obj= null;
            if(deleteTreeNode.DeviceType == ObjectTypes.Camera)
            {
                obj = MasterDataManager.Default.GetObject(deleteTreeNode.ObjectID) as CameraObject;
            }

            // The branch is chosen by the tree type stored in master data for the object, combined
            // with the tree type of the node that was clicked, since a LayoutAndSystem object can
            // appear both under Layout and inside collections.
            var ComponentObj = MasterDataManager.Default.GetObject(deleteTreeNode.ObjectID);

            if (ComponentObj.TreeType == TreeTypes.LayoutAndSystem)
            {
                if (deleteTreeNode.TreeType == TreeTypes.COLLECTION)
                {
                    // When CheckExistsInLayoutExcludeCollection returns false, the clicked
                    // collection node and its Layout twin are removed and the object is deleted
                    // remotely. A linked sim device leaves everything unchanged.
                    if (!CheckExistsInLayoutExcludeCollection(DeviceCollection, deleteTreeNode.ObjectID, deleteTreeNode))
                    {
                        // is sim device linked , no change
                        if (!IsSimDeviceLinked(deleteTreeNode))
                        {
                            DeleteDeviceInTree(deleteTreeNode.TreeNodeId);
                            TreeTypes sibling = TreeTypes.Layout;
                            var opposedTreeNode = FindObjectInTree(DeviceCollection, deleteTreeNode.ObjectID, ref deleteParentNode, sibling);
                            if (opposedTreeNode != null)
                            {
                                DeleteDeviceInTree(opposedTreeNode.TreeNodeId);
                            }

                            var deleteObjectMsg = CommunicationMsgManager.Default.GetMessage<DeleteObjectMsg>();
                            deleteObjectMsg.DeleteObjectWpf(deleteTreeNode.ObjectID, (result) =>
                            {
                                if (result && obj != null)
                                {
                                    obj.TextureReceiver = 0;
                                }
                            });

                            Utilities.UndoUtils.Delete(deleteTreeNode.ObjectID);
                        }
                    }
                    else
                    {
                        // Otherwise every collection entry for the object is detached from its
                        // parent's ChildDevice list. Only the parents are searched, so an entry
                        // sitting at the top level is not removed by this loop.
                        var matchingCollItems = FindListObjectInTree(DeviceCollection, deleteTreeNode.ObjectID);
                        // is sim device linked , remove, but not INVALID
                        if (IsSimDeviceLinked(deleteTreeNode))
                        {
                            foreach (var item in matchingCollItems.ToList())
                            {
                                TreeNodeViewModel deleteItemParentNode = null;
                                FindNodeInTree(DeviceCollection, item.TreeNodeId, ref deleteItemParentNode);
                                deleteItemParentNode?.ChildDevice?.Remove(item);
                            }

                            // If all matched entries were collect items, the first one is put back
                            // at the top level with IsCollect cleared, so the linked device stays
                            // visible outside collections.
                            if (!matchingCollItems.Any(x => !x.IsCollect) && matchingCollItems.Any())
                            {
                                // Only Collect Object Setting
                                var firstItem = matchingCollItems.First();
                                firstItem.IsCollect = false;
                                DeviceCollection.Add(firstItem);
                            }
                        }
                        else
                        {
                            foreach (var item in matchingCollItems.ToList())
                            {
                                TreeNodeViewModel deleteItemParentNode = null;
                                FindNodeInTree(DeviceCollection, item.TreeNodeId, ref deleteItemParentNode);
                                deleteItemParentNode?.ChildDevice?.Remove(item);
                            }

                            // The unlinked case also removes the Layout twin and deletes the
                            // object from MasterDataManager. It then drops the id from
                            // ListSelected before pushing the updated selection to
                            // SetMultiControlObject, so the multi-control set never holds a
                            // deleted id.
                            TreeTypes sibling = TreeTypes.Layout;
                            var opposedTreeNode = FindObjectInTree(DeviceCollection, deleteTreeNode.ObjectID, ref deleteParentNode, sibling);
                            if (opposedTreeNode != null)
                            {
                                DeleteDeviceInTree(opposedTreeNode.TreeNodeId);
                            }

                            var deleteObjectMsg = CommunicationMsgManager.Default.GetMessage<DeleteObjectMsg>();
                            MasterDataManager.Default.DeleteObject(deleteTreeNode.ObjectID);
                            if (ListSelected.Contains(deleteTreeNode.ObjectID))
                            {
                                ListSelected.Remove(deleteTreeNode.ObjectID);
                            }

                            MasterDataManager.Default.SetMultiControlObject(ListSelected);
                            deleteObjectMsg.DeleteObjectWpf(deleteTreeNode.ObjectID, (result) =>
                            {
                                if (result && obj != null)
                                {
                                    obj.TextureReceiver = 0;
                                }
                            });

                            Utilities.UndoUtils.Delete(deleteTreeNode.ObjectID);
                        }
                    }
                }
                else
                {
                    // is sim device linked , no change
                    if (!IsSimDeviceLinked(deleteTreeNode))
                    {
                        // A node of another tree type for a LayoutAndSystem object removes itself
                        // plus every collection entry of the same object, unless its sim device is
                        // linked.
                        DeleteDeviceInTree(deleteTreeNode.TreeNodeId);
                        var matchingCollItems = FindListObjectInTree(DeviceCollection, deleteTreeNode.ObjectID);
                        foreach (var item in matchingCollItems)
                        {
                            DeleteDeviceInTree(item.TreeNodeId);
                        }

                        var deleteObjectMsg = CommunicationMsgManager.Default.GetMessage<DeleteObjectMsg>();
                        deleteObjectMsg.DeleteObjectWpf(deleteTreeNode.ObjectID, (result) =>
                        {
                            if (result && obj != null)
                            {
                                obj.TextureReceiver = 0;
                            }
                        });

                        Utilities.UndoUtils.Delete(deleteTreeNode.ObjectID);
                    }
                }
            }
            else if (ComponentObj.TreeType == TreeTypes.COLLECTION)
            {
                // An object stored with the COLLECTION tree type follows the same split as above,
                // using CheckExistsInLayoutExcludeCollection, but makes no sim-link check.
                if (!CheckExistsInLayoutExcludeCollection(DeviceCollection, deleteTreeNode.ObjectID, deleteTreeNode))
                {
                    DeleteDeviceInTree(deleteTreeNode.TreeNodeId);
                    var deleteObjectMsg = CommunicationMsgManager.Default.GetMessage<DeleteObjectMsg>();
                    deleteObjectMsg.DeleteObjectWpf(deleteTreeNode.ObjectID, (result) =>
                    {
                        if (result && obj != null)
                        {
                            obj.TextureReceiver = 0;
                        }
                    });

                    Utilities.UndoUtils.Delete(deleteTreeNode.ObjectID);
                }
                else
                {
                    var matchingCollItems = FindListObjectInTree(DeviceCollection, deleteTreeNode.ObjectID);
                    foreach (var item in matchingCollItems.ToList())
                    {
                        TreeNodeViewModel deleteItemParentNode = null;
                        FindNodeInTree(DeviceCollection, item.TreeNodeId, ref deleteItemParentNode);
                        deleteItemParentNode?.ChildDevice?.Remove(item);
                    }

                    MasterDataManager.Default.DeleteObject(deleteTreeNode.ObjectID);
                    if (ListSelected.Contains(deleteTreeNode.ObjectID))
                    {
                        ListSelected.Remove(deleteTreeNode.ObjectID);
                    }

                    MasterDataManager.Default.SetMultiControlObject(ListSelected);
                    var deleteObjectMsg = CommunicationMsgManager.Default.GetMessage<DeleteObjectMsg>();

                    deleteObjectMsg.DeleteObjectWpf(deleteTreeNode.ObjectID, (result) =>
                     {
                         if (result && obj != null)
                         {
                             obj.TextureReceiver = 0;
                         }
                     });

                    Utilities.UndoUtils.Delete(deleteTreeNode.ObjectID);
                }
            }
            else
            {
                // Any other stored tree type only removes its own node before the remote delete
                // and the undo record.
                DeleteDeviceInTree(deleteTreeNode.TreeNodeId);
                var deleteObjectMsg = CommunicationMsgManager.Default.GetMessage<DeleteObjectMsg>();
                deleteObjectMsg.DeleteObjectWpf(deleteTreeNode.ObjectID, (result) =>
                {
                    if (result && obj != null)
                    {
                        obj.TextureReceiver = 0;
                    }
                });

                Utilities.UndoUtils.Delete(deleteTreeNode.ObjectID);
            }

            // Runs after every confirmed delete whose node was found, whichever branch was taken,
            // including the linked cases that changed nothing.
            RemoveTopEmptyCollection(deleteTreeNode);
        }

        // clear all sim device fore areo
        WeakReferenceMessenger.Default.Send("", MessageToken.UpdateContentAreaHintMsg);
        // These broadcasts go out even when no node was found for the id. They are skipped only
        // when the user cancels the confirmation.
        WeakReferenceMessenger.Default.Send("", MessageToken.UnregisterSim);
    }

    /// <summary>
    /// Deletes a batch that DeleteControl has already confirmed and filtered, so no dialog is shown
    /// here. A null or empty list returns before any messages are sent.
    /// </summary>
    private void ItemsDelete(List<string> ObjIdList)
    {
        if (ObjIdList == null || ObjIdList.Count == 0)
        {
            return;
        }

        foreach (var deleteObjId in ObjIdList)
        {
            TreeNodeViewModel deleteTreeNode;
            TreeNodeViewModel deleteParentNode = null;
            // Ids are resolved as object ids. An id that no longer has a node, for example because
            // an earlier iteration already removed it, is skipped.
            deleteTreeNode = FindObjectInTree(DeviceCollection, deleteObjId, ref deleteParentNode);
            if (deleteTreeNode != null)
            {
                CameraObject obj =null;
                if(deleteTreeNode.DeviceType == ObjectTypes.Camera)
                {
                    obj = MasterDataManager.Default.GetObject(deleteTreeNode.ObjectID) as CameraObject;
                }

                var ComponentObj = MasterDataManager.Default.GetObject(deleteTreeNode.ObjectID);
                if (ComponentObj.TreeType == TreeTypes.LayoutAndSystem)
                {
                    DeleteDeviceInTree(deleteTreeNode.TreeNodeId);
                    // The twin to remove is the opposite tree type. A COLLECTION node removes its
                    // Layout twin, and a Layout node removes every collection entry of the object.
                    // For any other node type, sibling stays EMPTY and only the node itself goes.
                    TreeTypes sibling = TreeTypes.EMPTY;

                    if (deleteTreeNode.TreeType == TreeTypes.COLLECTION)
                    {
                        sibling = TreeTypes.Layout;
                    }
                    else if (deleteTreeNode.TreeType == TreeTypes.Layout)
                    {
                        sibling = TreeTypes.COLLECTION;
                    }

                    if (sibling == TreeTypes.Layout)
                    {
                        var opposedTreeNode = FindObjectInTree(DeviceCollection, deleteObjId, ref deleteParentNode, sibling);
                        if (opposedTreeNode != null)
                        {
                            DeleteDeviceInTree(opposedTreeNode.TreeNodeId);
                        }
                    }
                    else if (sibling == TreeTypes.COLLECTION)
                    {
                        var matchingCollItems = FindListObjectInTree(DeviceCollection, deleteObjId);
                        foreach (var item in matchingCollItems)
                        {
                            DeleteDeviceInTree(item.TreeNodeId);
                        }
                    }
                }
                else
                {
                    DeleteDeviceInTree(deleteTreeNode.TreeNodeId);
                }

                // Each object found gets its own DeleteObjectWpf call and undo entry, with the
                // same camera TextureReceiver reset as in ItemDelete.
                var deleteObjectMsg = CommunicationMsgManager.Default.GetMessage<DeleteObjectMsg>();
                deleteObjectMsg.DeleteObjectWpf(deleteTreeNode.ObjectID, (result) =>
                {
                    if (result && obj != null)
                    {
                        obj.TextureReceiver = 0;
                    }
                });

                Utilities.UndoUtils.Delete(deleteObjId);
            }
        }

        // clear all sim device fore areo
        WeakReferenceMessenger.Default.Send("", MessageToken.UpdateContentAreaHintMsg);
        // The refresh messages and the empty-collection cleanup run once after the whole batch,
        // not once per item.
        WeakReferenceMessenger.Default.Send("", MessageToken.UnregisterSim);
        ItemsRemoveTopEmptyCollection();
    }
    #endregion

    #region Collection

    /// <summary>
    /// Works out whether the selection is a single collection and sends the result as an object
    /// under MenuItemSetCollectionState. An argument that is not a List&lt;string&gt; sends
    /// nothing.
    /// </summary>
    private void GetCollectionState(object obj)
    {
        var ObjIdList = obj as List<string>;
        if (ObjIdList != null)
        {
            bool IsOnlySingleCollection = false;
            IsOnlySingleCollection = MenuIsOnlySingleCollectionSelected(ObjIdList);

            WeakReferenceMessenger.Default.Send<object, string>(IsOnlySingleCollection, MessageToken.MenuItemSetCollectionState);
        }
    }

    /// <summary>
    /// Same pattern as GetCollectionState, using the dimension-collection check and the
    /// MenuItemSetDimensionCollectionState token.
    /// </summary>
    private void GetDimensionCollectionState(object obj)
    {
        var ObjIdList = obj as List<string>;
        if (ObjIdList != null)
        {
            bool IsOnlySingleDimensionCollection = false;
            IsOnlySingleDimensionCollection = IsOnlySingleDimensionCollectionSelected(ObjIdList);

            WeakReferenceMessenger.Default.Send<object, string>(IsOnlySingleDimensionCollection, MessageToken.MenuItemSetDimensionCollectionState);
        }
    }

    #endregion

    #region Rename
    /// <summary>
    /// Accepts either one object id as a string or a list of ids. Any other argument leaves
    /// objectName empty, so no node is found and the dialog opens without a prefilled name.
    /// </summary>
    private void ItemRename(object obj)
    {
        var objectName = string.Empty;

        if (obj is string ObjId)
            objectName = ObjId;
        else if (obj is List<string> ObjIdList)
        {
            bool IsOnlySingleCollection = false;
            IsOnlySingleCollection = MenuIsOnlySingleCollectionSelected(ObjIdList);
            if (IsOnlySingleCollection)
            {
                // For a single selected collection, the id comes from the first currently selected
                // top-level Dimension node rather than from the list passed in. Otherwise the
                // first id in the list is used.
                objectName = DeviceCollection
                    .Where(node => node.DeviceType == ObjectTypes.Dimension)
                    .Where(coll => coll.IsCurrentSelected)
                    .ToList()[0].ObjectID;
            }
            else
                objectName = ObjIdList[0];
        }

        TreeNodeViewModel deleteTreeNode = null;
        TreeNodeViewModel deleteParentNode = null;
        deleteTreeNode = FindObjectInTree(DeviceCollection, objectName, ref deleteParentNode);

        // 35 is the maximum name length passed to the dialog. It matches the limit applied to
        // generated paste names.
        int length = 35;
        var dialog = new RenameWindow(
            null,
            LanguageUtils.GetLanguageText("GL_Rename"),
            LanguageUtils.GetLanguageText("GL_Name"),
            LanguageUtils.GetLanguageText("GL_RenameExec"),
            LanguageUtils.GetLanguageText("GL_Cancel"),
            length,
            true);

        if (deleteTreeNode != null)
        {
            dialog.newName = deleteTreeNode.DeviceName;
        }

        // Without an explicit owner, the dialog is attached to the main navigation window resolved
        // from the app's services.
        if (dialog.Owner == null)
        {
            Window owner = LorviZa.IntegratedImageAdjust.App.GetService<Wpf.Ui.Mvvm.Contracts.INavigationWindow>() as Window;
            dialog.Owner = owner;
        }

        // The focus service's except list stops the rename dialog from triggering the deactivation
        // handling while it is open. The window is taken off the list again after ShowDialog
        // returns.
        var windowsFocusService = LorviZa.IntegratedImageAdjust.App.GetService<IWindowsFocusService>() as WindowsFocusService;
        // except renameWindow to trigger DeactivatedAction
        windowsFocusService?.AddWindowToExceptList(dialog);

        var result = dialog.ShowDialog();

        // The rename applies only when the dialog returned true and the new name is not empty.
        if (result.HasValue && result.Value && !string.IsNullOrEmpty(dialog.newName))
        {
            var msg = MasterDataManager.Default.GetObject(objectName);
            msg.ObjName = dialog.newName;

            // The same object can appear as several tree nodes, for example under Layout and
            // inside collections, so every node carrying its id is renamed.
            foreach (var treeItem in FindNodeListInTree(DeviceCollection, objectName))
            {
                treeItem.DeviceName = dialog.newName;
            }

            // The new name is sent through updateObjectMsg with an empty callback, and an
            // UpdateDeviceName message is broadcast so other views reload the name.
            updateObjectMsg.UpdateDeviceNameWpf(msg.ObjId, msg.ObjName, v => { });
            WeakReferenceMessenger.Default.Send("", MessageToken.UpdateDeviceName);
            if (msg is ProjectorObject)
            {
                // Projectors and LED displays also refresh the name held by their controller. A
                // missing controller is logged through LogUtils.Error, and the method returns at
                // that point.
                var controller = ProjectManager.GetInstance().GetController(msg.ObjId) as ProjectorController;
                try
                {
                    if (controller == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("controller is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    return;
                }
                controller.RefreshName();
            }
            else if (msg is LedDisplayObject)
            {
                var controller = ProjectManager.GetInstance().GetController(msg.ObjId) as LedDisplayController;
                try
                {
                    if (controller == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("LedDisplayController is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    return;
                }

                controller.RefreshName();
            }
        }

        windowsFocusService?.RemoveWindowFromExceptList(dialog);
    }
    #endregion
}
