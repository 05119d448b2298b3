/*
 * Keeps the device tree and the master data in step for pairing, selection, copy and paste in the
 * 3D simulator page. UnPairing clears the pairing on a master-data object and its partner, then on
 * every tree node that shows it. It then enables or disables pairing on the top-level device and
 * video nodes. IsDeviceOperationEnabled and IsDeviceDelete look a node up in DeviceCollection and
 * check its type, its children and its links to content areas to decide whether Copy, Delete or
 * ShowHide is allowed. The selection helpers walk the tree recursively, and ProcessList turns
 * selected ids into a list of device ids with no duplicates. CopyControl and PasteControl choose
 * the single-item or multi-item path from the argument's runtime type, and ItemCopy puts a cloned
 * snapshot of the object on the clipboard.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController;
using IIAController.Controller;
using log4net;
using Microsoft.Extensions.Configuration;
using LorviZa.Utilities;
using LorviZa.Model;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using Task = System.Threading.Tasks.Task;
using GarvoLio.Data;
using Brushes = System.Windows.Media.Brushes;
using GarvoLio.Enumeration;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace LorviZa.ViewModels
{
    public partial class DeviceList3DSimulatorPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Resets pairing for one object, in master data and in the tree. When IsDeviceList is true
        /// the id comes from _contentMenuSelectedObjId and the id argument is ignored; otherwise
        /// the given id is used. If the id is in no tree node, nothing changes.
        /// </summary>
        private void UnPairing(bool IsDeviceList,string id="")
        {
            TreeNodeViewModel node = null;
            TreeNodeViewModel parentNode = null;
            string currentId = string.Empty;
            if (IsDeviceList)
            {
                currentId =_contentMenuSelectedObjId;
            }
            else
            {
                currentId = id;
            }


            node = FindObjectInTree(DeviceCollection, currentId, ref parentNode);
            if (node != null)
            {
                // Only leaf objects carry a PairingID. Top-level DEVICE and Video nodes are
                // handled later by the loop over DeviceCollection.
                if (node.DeviceType != ObjectTypes.DEVICE && node.DeviceType != ObjectTypes.Video)
                {
                    if (node.DeviceType == ObjectTypes.Camera)
                    {
                        var obj = MasterDataManager.Default.GetObject(currentId) as CameraObject;
                        // The partner is looked up through the stored PairingID. The "as" cast
                        // gives null when no object of the same type is found, so the partner is
                        // reset only when it exists. The object itself is always cleared.
                        var pairingId = MasterDataManager.Default.GetObject(obj.PairingID) as CameraObject;
                        if (pairingId != null)
                        {
                            pairingId.PairingType = PairingTypes.NotPaired;
                        }
                        obj.PairingType = PairingTypes.NotPaired;
                        obj.PairingID = string.Empty;
                    }
                    else if (node.DeviceType == ObjectTypes.FmpOutput)
                    {
                        var obj = MasterDataManager.Default.GetObject(currentId) as FmpOutput;
                        var pairingId = MasterDataManager.Default.GetObject(obj.PairingID) as FmpOutput;
                        if (pairingId != null)
                        {
                            pairingId.PairingType = PairingTypes.NotPaired;
                        }
                        obj.PairingType = PairingTypes.NotPaired;
                        obj.PairingID = string.Empty;
                    }
                    else if (node.DeviceType == ObjectTypes.Projector)
                    {
                        var obj = MasterDataManager.Default.GetObject(currentId) as ProjectorObject;
                        var pairingId = MasterDataManager.Default.GetObject(obj.PairingID) as ProjectorObject;
                        if (pairingId != null)
                        {
                            pairingId.PairingType = PairingTypes.NotPaired;
                        }
                        obj.PairingType = PairingTypes.NotPaired;
                        obj.PairingID = string.Empty;
                    }
                }
                // An object can show up both in the object-type tree and in the scene-type tree.
                // When the found node is in the object tree, the node with the same id in the
                // scene tree is reset too.
                if (node.TreeType == TreeTypes.ObjectType)
                {
                    var fmp = FindObjectInTree(DeviceCollection, currentId, ref parentNode, TreeTypes.SceneType);
                    fmp.PairingType = PairingTypes.NotPaired;
                }
                // Resets every other tree node that carries the same id, so no view still shows it
                // as paired.
                var nodes = FindListObjectInTree(DeviceCollection, currentId);
                foreach (var item in nodes)
                {
                    item.PairingType = PairingTypes.NotPaired;
                }

                node.PairingType = PairingTypes.NotPaired;
                // Checks again each top-level DEVICE or Video entry in DeviceCollection, not their
                // descendants. When IsCurrentItemFullyPaired returns true, pairing is switched off
                // and the entry is shown as NotPaired. Otherwise pairing is enabled again.
                DeviceCollection.ToList().ForEach(item => {
                    if (item.DeviceType == ObjectTypes.DEVICE || item.DeviceType == ObjectTypes.Video)
                    {
                        if (IsCurrentItemFullyPaired(item))
                        {
                            item.PairingIsEnabled = false;
                            item.PairingType = PairingTypes.NotPaired;
                        }
                        else
                        {
                            item.PairingIsEnabled = true;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Tells whether a node can be reordered in the view chosen by TreeRadioType. Mode 0 allows
        /// ObjectType nodes, 1 allows SceneType and 2 allows Layer, and each mode also allows
        /// DeviceType. A null node or any other mode value gives false; for example, mode 1 with a
        /// Layer node gives false.
        /// </summary>
        private bool IsNodeCanSort(TreeNodeViewModel node)
        {
            if (node == null) return false;
            if (TreeRadioType == 0)
            {
                return node.TreeType == TreeTypes.ObjectType || node.TreeType == TreeTypes.DeviceType;
            }
            else if (TreeRadioType == 1)
            {
                return node.TreeType == TreeTypes.SceneType || node.TreeType == TreeTypes.DeviceType;
            }
            else if (TreeRadioType == 2)
            {
                return node.TreeType == TreeTypes.Layer||node.TreeType == TreeTypes.DeviceType;
            }
            return false;
        }
        /// <summary>
        /// Decides whether Copy, Delete or ShowHide is allowed for the node with this id. All three
        /// start as allowed, and each type check below can only turn one off, except where Delete
        /// is set again from the tree type. An empty id, an id that is not found or any exception
        /// gives false. CopyControl uses this with Copy to filter a multi-selection.
        /// </summary>
        private bool IsDeviceOperationEnabled(string deviceId, TreeNodeOperation operation)
        {
            try
            {
                if (string.IsNullOrEmpty(deviceId))
                    return false;

                TreeNodeViewModel parent = null;
                TreeNodeViewModel node = null;
                //找到要删除控件删除权限
                node = FindObjectInTree(DeviceCollection, deviceId, ref parent);
                if (node == null)
                {
                    return false;
                }
                ObjectTypes objType = node.DeviceType;
                bool canCopy = true;
                bool canDelete = true;
                bool canShowHide = true; // Default to true unless disabled

                // A DEVICE or Video node that still has child nodes can be neither copied nor
                // deleted. An empty one keeps all operations.
                if (objType == ObjectTypes.DEVICE || objType == ObjectTypes.Video)
                {
                    // Disable Copy and Delete for Device or Video if they have child nodes
                    if (node.ChildDevice != null &&
                        node.ChildDevice.Count > 0)
                    {
                        canCopy = false;
                        canDelete = false;
                    }

                }
                // An Fmp is locked when any of its direct children has children of its own. It is
                // also locked when any of its FmpOutputs is listed in the DevicseID of a layout
                // entry in any content area.
                if (objType == ObjectTypes.Fmp)
                {
                    // 检查是否有任何子节点下还有子节点
                    bool hasFMPFlag = false;
                    if (node.ChildDevice != null && node.ChildDevice.Count > 0)
                    {
                        foreach (TreeNodeViewModel item in node.ChildDevice)
                        {
                            if (item.ChildDevice != null && item.ChildDevice.Count > 0)
                            {
                                hasFMPFlag = true;
                                break;
                            }
                        }
                    }
                    bool isAssociated = false;
                    bool isFMPFlag = false;

                    // 检查 FmpOutputs 与内容区域 PjLayoutList 的关联性
                    foreach (var contentItem in MasterDataManager.Default.ContentAreaSimList(true))
                    {
                        // The Fmp master object is fetched again for each content area. isFMPFlag
                        // ends the outer loop as soon as the inner loop finds a match. With no
                        // content areas the Fmp counts as not linked.
                        if (MasterDataManager.Default.GetObject(node.ObjectID) is FmpObject fmpPent)
                        {
                            foreach (var FmpOutput in fmpPent.FmpOutputs)
                            {
                                if (contentItem.PjLayoutInfo.PjLayoutList.Any(x => x.DevicseID.Any(j => j.Equals(FmpOutput))))
                                {
                                    isAssociated = true;
                                    isFMPFlag = true;
                                    break;
                                }
                            }
                        }
                        if (isFMPFlag)
                            break;
                    }

                    // A locked Fmp can never be copied. Delete is still allowed from the
                    // object-type tree and blocked in the other trees.
                    if (isAssociated || hasFMPFlag)
                    {
                        canCopy = false;
                        if (node.TreeType == TreeTypes.ObjectType)
                        {
                            canDelete = true;
                        }
                        else
                        {
                            canDelete = false;
                        }
                    }
                }
                // An FmpOutput node never allows Copy, Delete or ShowHide, whatever its state.
                if (objType == ObjectTypes.FmpOutput)
                {
                    canCopy = false;
                    canShowHide = false; // Disable ShowHide
                    canDelete = false;
                }
                // Only affects Projector and Camera nodes that have a parent in the tree;
                // top-level ones keep their defaults. Under a parent, Delete follows the tree
                // type: allowed in the object-type tree, blocked elsewhere.
                if (objType == ObjectTypes.Projector || objType == ObjectTypes.Camera)
                {
                    if (parent != null)
                    {
                        if (node.TreeType == TreeTypes.ObjectType)
                        {
                            canDelete = true;
                        }
                        else
                        {
                            canDelete = false;
                        }
                    }
                }
				//プロジェクターエッジブレド出力の場合は、Copy,Deleteアイコングレーアウトの処理
                if (objType == ObjectTypes.EdgeBlend)
                {
                    canCopy = false;
                    canDelete = false;
                }
                //コンプレキャプチャーの場合は、Copyアイコングレーアウト
                if (objType == ObjectTypes.NVR)
                {
                    canCopy = false;
                }
                //プロジェクターメッシュの処理
                if (objType == ObjectTypes.ProjectorMesh)
                {
                    canCopy = false;
                }

                // An operation value with no case here gives false.
                return operation switch
                {
                    TreeNodeOperation.Copy => canCopy,
                    TreeNodeOperation.Delete => canDelete,
                    TreeNodeOperation.ShowHide => canShowHide,
                    _ => false
                };
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Runs the same checks as IsDeviceOperationEnabled, with Delete as the default operation,
        /// but more strictly. A linked or nested Fmp and any Projector or Camera with a parent
        /// cannot be deleted in any tree type. NVR and ProjectorMesh have no Copy restriction here.
        /// </summary>
        private bool IsDeviceDelete(string deviceId, TreeNodeOperation operation = TreeNodeOperation.Delete)
        {
            try
            {
                if (string.IsNullOrEmpty(deviceId))
                    return false;

                TreeNodeViewModel parent = null;
                TreeNodeViewModel node = null;
                //找到要删除控件删除权限
                node = FindObjectInTree(DeviceCollection, deviceId, ref parent);
                if (node == null)
                {
                    return false;
                }
                ObjectTypes objType = node.DeviceType;
                bool canCopy = true;
                bool canDelete = true;
                bool canShowHide = true; // Default to true unless disabled

                if (objType == ObjectTypes.DEVICE || objType == ObjectTypes.Video)
                {
                    // Disable Copy and Delete for Device or Video if they have child nodes
                    if (node.ChildDevice != null &&
                        node.ChildDevice.Count > 0)
                    {
                        canCopy = false;
                        canDelete = false;
                    }

                }
                if (objType == ObjectTypes.Fmp)
                {
                    // 检查是否有任何子节点下还有子节点
                    bool hasFMPFlag = false;
                    if (node.ChildDevice != null && node.ChildDevice.Count > 0)
                    {
                        foreach (TreeNodeViewModel item in node.ChildDevice)
                        {
                            if (item.ChildDevice != null && item.ChildDevice.Count > 0)
                            {
                                hasFMPFlag = true;
                                break;
                            }
                        }
                    }
                    bool isAssociated = false;
                    bool isFMPFlag = false;

                    // 检查 FmpOutputs 与内容区域 PjLayoutList 的关联性
                    foreach (var contentItem in MasterDataManager.Default.ContentAreaSimList(true))
                    {
                        if (MasterDataManager.Default.GetObject(node.ObjectID) is FmpObject fmpPent)
                        {
                            foreach (var FmpOutput in fmpPent.FmpOutputs)
                            {
                                if (contentItem.PjLayoutInfo.PjLayoutList.Any(x => x.DevicseID.Any(j => j.Equals(FmpOutput))))
                                {
                                    isAssociated = true;
                                    isFMPFlag = true;
                                    break;
                                }
                            }
                        }
                        if (isFMPFlag)
                            break;
                    }

                    // Unlike IsDeviceOperationEnabled, this ignores the tree type: a locked Fmp is
                    // never deletable here.
                    if (isAssociated || hasFMPFlag)
                    {
                        canCopy = false;
                        canDelete = false;
                    }
                }
                if (objType == ObjectTypes.FmpOutput)
                {
                    canCopy = false;
                    canShowHide = false; // Disable ShowHide
                    canDelete = false;
                }
                // Any Projector or Camera that sits under a parent node is not deletable here,
                // even in the object-type tree.
                if (objType == ObjectTypes.Projector || objType == ObjectTypes.Camera)
                {
                    if (parent != null)
                    {
                        canDelete = false;
                    }
                }
                //プロジェクターエッジブレド出力の場合は、Copy,Deleteアイコングレーアウトの処理
                if (objType == ObjectTypes.EdgeBlend)
                {
                    canCopy = false;
                    canDelete = false;
                }

                return operation switch
                {
                    TreeNodeOperation.Copy => canCopy,
                    TreeNodeOperation.Delete => canDelete,
                    TreeNodeOperation.ShowHide => canShowHide,
                    _ => false
                };
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Clears both IsCurrentSelected and IsSelect on the node and, by recursion, on all of its
        /// descendants, depth first. A null node is a no-op.
        /// </summary>
        public void ResetSelection(TreeNodeViewModel node)
        {
            if (node == null) return;
            node.IsCurrentSelected = false;
            node.IsSelect = false;
            if (node.ChildDevice != null)
            {
                foreach (TreeNodeViewModel childNode in node.ChildDevice)
                {
                    ResetSelection(childNode);
                }
            }
        }

        /// <summary>
        /// 这个方法会收集ObservableCollection<TreeNodeViewModel>的ObjId或者从外界根据TreeNodeViewModel获取的字符串
        /// </summary>
        /// <param name="nodeCollection"></param>
        /// <param name="result"></param>
        /// <param name="stringSelector"></param>
        private void CollectSelectedStrings(ObservableCollection<TreeNodeViewModel> nodeCollection, List<string> result, Func<TreeNodeViewModel, string>? stringSelector = null)
        {
            if (nodeCollection == null || result == null)
                return;

            foreach (var node in nodeCollection)
            {
                if (node != null)
                {
                    // EdgeBlend nodes are never collected, but the recursion below still visits
                    // their children.
                    if (node.DeviceType != ObjectTypes.EdgeBlend)
                    {
                        if (node.IsCurrentSelected)
                        {
                            // When the selector is missing or returns null, the node's ObjectID is
                            // used. Empty results are dropped. Duplicates are kept, and strings
                            // are added in pre-order, parents before children.
                            string selectedString = stringSelector?.Invoke(node) ?? node.ObjectID;
                            if (!string.IsNullOrEmpty(selectedString))
                            {
                                result.Add(selectedString);
                            }
                        }
                    }

                    if (node.ChildDevice != null && node.ChildDevice.Any())
                    {
                        CollectSelectedStrings(node.ChildDevice, result, stringSelector);
                    }
                }
            }
        }
        /// <summary>
        /// Turns a list of selected ids into a multi-select flag and a list of device ids with no
        /// duplicates. The flag counts the input before filtering. Ids whose type is not Projector,
        /// Fmp, FmpOutput, ContentsOutline or LedDisplay are dropped.
        /// </summary>
        public (bool, List<string>) ProcessList(List<string> ListSelected)
        {

            bool isMultiSelect = ListSelected.Count > 1;
            List<(string objId, ObjectTypes type)> resultList = new List<(string, ObjectTypes)>();

            // 过滤符合条件的对象
            foreach (string id in ListSelected)
            {
                var obj = MasterDataManager.Default.GetObject(id);
                if (obj.ObjType == ObjectTypes.Projector || obj.ObjType == ObjectTypes.Fmp ||
                    obj.ObjType == ObjectTypes.FmpOutput || obj.ObjType == ObjectTypes.ContentsOutline ||
                    obj.ObjType == ObjectTypes.LedDisplay)
                {
                    resultList.Add((id, obj.ObjType));
                }
            }

            // 按类型优先级排序
            List<ObjectTypes> typePriority = new List<ObjectTypes>
            {
                ObjectTypes.ContentsOutline,
                ObjectTypes.Fmp,
                ObjectTypes.FmpOutput,
                ObjectTypes.Projector
            };

            // LedDisplay is not in typePriority, so IndexOf returns -1 and LedDisplay entries sort
            // ahead of ContentsOutline. OrderBy is stable, so entries of the same type keep their
            // input order. For example, [A Projector, B LedDisplay] sorts to B (-1), then A (3).
            List<(string objId, ObjectTypes type)> sortedList = resultList
                .OrderBy(entry => typePriority.IndexOf(entry.type))
                .ToList();

            // 记录去重
            HashSet<string> uniqueValues = new HashSet<string>();

            foreach (var item in sortedList)
            {
                // ContentsOutline and Fmp entries are expanded through GetSelectDeviceList. Other
                // entries contribute their own id. The HashSet drops ids that appear more than
                // once. For example, a single selected Structure gives (false, empty list).
                if (item.type == ObjectTypes.ContentsOutline || item.type == ObjectTypes.Fmp)
                {
                    foreach (string value in GetSelectDeviceList(item.objId))
                    {
                        uniqueValues.Add(value);
                    }
                }
                else
                {
                    uniqueValues.Add(item.objId);
                }
            }

            return (isMultiSelect, uniqueValues.ToList());
        }

        /// <summary>
        /// Puts the page back in a usable state: the undo history is cleared, the toolbar gets an
        /// empty message on ToolBarUndoClearState, and scene adding is enabled again.
        /// </summary>
        private void Restore3D(string m)
        {
            //操作回滚的相关方法
            UndoUtils.Clear();
            WeakReferenceMessenger.Default.Send<string, string>("", MessageToken.ToolBarUndoClearState);
            _addSceneIsEnabled = true;
            // Makes sure at least one scene and one content stage exist before the scene strip is
            // rebuilt.
            if (MasterDataManager.Default.SceneList(true).Count == 0)
            {
                ObjectManager.GetInstance().AddVirtualScene();
            }
            if (MasterDataManager.Default.StageList(true).Count == 0)
            {
                AddContentStage();
            }
            // Rebuilds the scene thumbnails from the master scene image list, loading each image
            // from its stored path. The tree visibility is refreshed at the end.
            SceneItemsList.Clear();
            if (MasterDataManager.Default.ScenceItemImageList.Count > 0)
            {
                foreach (var item in MasterDataManager.Default.ScenceItemImageList)
                {
                    SceneItemsList.Add(new SceneItem
                    {
                        BitImage = SceneLoadImage(item.SceneImagePath),
                        ImagePath = item.SceneImagePath,
                        SceneName = item.ObjName,
                        Id = item.ObjId

                    });
                }
            }
            RefreshTreeVisibility();
        }

        /// <summary>
        /// Copies the camera center, rotation and Fov from the given scene onto the master-data
        /// scene that has the same ObjId. Other scene fields are left as they are.
        /// </summary>
        private void loadSence(GarvoLio.Data.SceneObject Obj)
        {
            GarvoLio.Data.SceneObject Scene = MasterDataManager.Default.GetObject(Obj.ObjId) as GarvoLio.Data.SceneObject;
            Scene.ConfigInfo.Center = Obj.ConfigInfo.Center;
            Scene.ConfigInfo.Rotation = Obj.ConfigInfo.Rotation;
            Scene.Fov = Obj.Fov;
        }

        /// <summary>
        /// Ignores the clicked object and only calls Set on ARScenePlay.
        /// </summary>
        private void SceneItemDoubleClickEvent_CallBack(object Obj)
        {
            ARScenePlay.Set();
        }

        /// <summary>
        /// A string argument is a right-click on one item and is copied with no permission check. A
        /// List&lt;string&gt; argument is a multi-selection: it is filtered with
        /// IsDeviceOperationEnabled for Copy, and ItemsCopy runs only if something remains.
        /// isRightClickMultiSelect records which case ran; any other argument type does nothing.
        /// </summary>
        private void CopyControl(object obj)
        {
            if (obj is String)
            {
                //右键单选触发这个
                isRightClickMultiSelect = false;
                ItemCopy(obj as String);
            }
            else if (obj is List<string>)
            {
                //右键多选触发这个
                isRightClickMultiSelect = true;
                List<string> list = obj as List<string>;
                var filteredList = list.Where(id => IsDeviceOperationEnabled(id, TreeNodeOperation.Copy)).ToList();
                if (filteredList.Any()) // 确保过滤后的列表中至少有一项
                {
                    ItemsCopy(filteredList);
                }
            }

        }

        /// <summary>
        /// Only the argument's runtime type matters: a string pastes one item and a list pastes
        /// several. The value itself is not passed on.
        /// </summary>
        private void PasteControl(object obj)
        {

            if (obj is String)
            {
                ItemPaste();
            }

            else if (obj is List<string>)
            {
                ItemsPaste();
            }
        }

        /// <summary>
        /// Builds a clipboard model from the object's id, type and name, plus a detached copy for
        /// the listed types. Projectors go through ProjectorObjectCopy; the other listed types are
        /// cloned with ObjectUtils.CloneJson.
        /// </summary>
        private void ItemCopy(string ObjId)
        {
            VSSObjectCopyModel objModel = new VSSObjectCopyModel();
            BaseObject obj = MasterDataManager.Default.GetObject(ObjId);
            objModel.ObjectId = obj.ObjId;
            objModel.ObjectType = obj.ObjType;
            objModel.ObjName = obj.ObjName;

            // For any type without a case here, such as FmpOutput or EdgeBlend, Object is left
            // unset, but the model still goes on the clipboard.
            switch (obj.ObjType)
            {
                case ObjectTypes.ContentsOutline: //コンテンツエリア
                    ContentsOutlineSimObject contentsOutlineSimObject = MasterDataManager.Default.GetObject(ObjId) as ContentsOutlineSimObject;
                    objModel.Object = ObjectUtils.CloneJson(contentsOutlineSimObject);
                    break;
                case ObjectTypes.Camera:  //カメラ
                    CameraObject cameraObject = MasterDataManager.Default.GetObject(ObjId) as CameraObject;
                    objModel.Object = ObjectUtils.CloneJson(cameraObject);
                    break;
                case ObjectTypes.Fmp: //FMP
                    FmpObject fmpObject = MasterDataManager.Default.GetObject(ObjId) as FmpObject;
                    objModel.Object = ObjectUtils.CloneJson(fmpObject);
                    break;
                case ObjectTypes.Light:   //照明
                    LightObject lightObject = MasterDataManager.Default.GetObject(ObjId) as LightObject;
                    objModel.Object = ObjectUtils.CloneJson(lightObject);
                    break;
                case ObjectTypes.Projector: //プロジェクター
                    ProjectorObject projectorObject = MasterDataManager.Default.GetObject(ObjId) as ProjectorObject;
                    var ProjObject = ProjectorObjectCopy(projectorObject);
                    objModel.Object = ProjObject;
                    break;
                case ObjectTypes.Structure:  //構造物
                    StructureObject structureObject = MasterDataManager.Default.GetObject(ObjId) as StructureObject;
                    objModel.Object = ObjectUtils.CloneJson(structureObject);
                    break;
                case ObjectTypes.LedDisplay:    //LEDディスプレイ
                    LedDisplayObject ledDisplayObject = MasterDataManager.Default.GetObject(ObjId) as LedDisplayObject;
                    objModel.Object = ObjectUtils.CloneJson(ledDisplayObject);
                    break;
                case ObjectTypes.NVR:   //コンプレキャプチャー
                    CollectObject collectObject = MasterDataManager.Default.GetObject(ObjId) as CollectObject;
                    objModel.Object = ObjectUtils.CloneJson(collectObject);
                    break;

            }
            Clipboard.SetDataObject(objModel);
        }
    }
}
