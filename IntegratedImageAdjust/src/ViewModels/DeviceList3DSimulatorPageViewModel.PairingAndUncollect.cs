/*
 * Builds a new network content area from a simulated one. It copies the outline, the projector
 * layouts and the camera layouts, swaps each simulated projector and camera for the device named
 * in its PairingID, detaches that paired device from the content area that held it first, and
 * copies the auto-adjust history with its workspace folder. The rest of the partial class works on
 * the device tree: an undo callback reselects objects, a modifier check reads the live keyboard,
 * recursive helpers mark selection or gather selected Layout ids, and the un-collect helpers move
 * nodes out of collection groups. RemoveTopEmptyCollection then prunes top-level groups left
 * empty. Tree edits snapshot child lists with ToList before removing from them.
 */
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LorviZa.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Windows.Media.Imaging;
using GarvoLio.Data;
using IIAController.Controller;

namespace LorviZa.ViewModels
{
    /// <summary>
    /// DeviceList3DSimulatorPageViewModel
    /// </summary>
    public partial class DeviceList3DSimulatorPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// オンサイトのプロジェクターデータを接続
        /// </summary>
        /// <param name="objId"></param>
        private void ProjectorContentsPairing(string objId)
        {
            // The content-area list is read before the new network area is created in the next
            // step. This same list is searched later when a paired device is detached from its
            // previous area.
            var contentareaObjList = MasterDataManager.Default.ContentAreaList();
            // Only a ContentsOutlineSimObject source is handled; any other object type makes the
            // method do nothing.
            if (MasterDataManager.Default.GetObject(objId) is ContentsOutlineSimObject sourceContentArea)
            {
                // ネットワーク用のオブジェクトを生成
                var newProjectorContentAreaId = AddOnsiteContentArea(ContentsOutlineTypes.Network);
                // The id returned by AddOnsiteContentArea is resolved back through
                // MasterDataManager, so every later write goes to the stored object itself.
                ContentsOutlineObject newProjectorContentAreaObj = (ContentsOutlineObject)MasterDataManager.Default.GetObject(newProjectorContentAreaId);
                newProjectorContentAreaObj.NumV = sourceContentArea.NumV;
                newProjectorContentAreaObj.NumH = sourceContentArea.NumH;
                // Outline points are deep-cloned so that edits on the new area do not move the
                // points of the simulated source.
                foreach (var sourceOutlinePoint in sourceContentArea.ContetnsOutlinePointList)
                {
                    newProjectorContentAreaObj.ContetnsOutlinePointList.Add(sourceOutlinePoint.DeepClone());
                }
                // The new layout info points to its own area, not the source. The H and V counts
                // must be copied before the layout loop, because GetNameHV reads them from the new
                // area.
                newProjectorContentAreaObj.PjLayoutInfo.ContentsId = newProjectorContentAreaId;
                newProjectorContentAreaObj.PjLayoutInfo.LayoutType = sourceContentArea.PjLayoutInfo.LayoutType;
                newProjectorContentAreaObj.PjLayoutInfo.PjLayoutNumH = sourceContentArea.PjLayoutInfo.PjLayoutNumH;
                newProjectorContentAreaObj.PjLayoutInfo.PjLayoutNumV = sourceContentArea.PjLayoutInfo.PjLayoutNumV;
                newProjectorContentAreaObj.PjLayoutInfo.PjLayoutNumS = sourceContentArea.PjLayoutInfo.PjLayoutNumS;
                newProjectorContentAreaObj.OrientationModeSelectIndex = (ContentsOutlineObject.Layout_RenderingModeListMode)sourceContentArea.Sim_orientationModeSelectIndex;
                // Cleared so the new area holds only the layouts rebuilt below, one per source
                // layout, in source order.
                newProjectorContentAreaObj.PjLayoutInfo.PjLayoutList.Clear();
                // ペアリング
                var newLayoutDic = new Dictionary<string, string>();
                // newLayoutDic maps each source layout ObjId to its newly generated ObjId, and the
                // camera section uses it to remap projector references. keyValuePairs gathers
                // every paired projector id with value 0 and later becomes the projector storage
                // map of the first copied geometry history.
                var keyValuePairs = new Dictionary<string, int>();
                foreach (PjLayout sourcePjLayout in sourceContentArea.PjLayoutInfo.PjLayoutList)
                {
                    PjLayout newPjLayout = new PjLayout();

                    // Each copied layout gets a new id instead of reusing the source id, which is
                    // why the id mapping in newLayoutDic is needed.
                    newPjLayout.ObjId = IIAObjectFactory.Default.GenerateObjectId();
                    newPjLayout.StartX = sourcePjLayout.StartX;
                    newPjLayout.StartY = sourcePjLayout.StartY;
                    newPjLayout.LayoutWidth = sourcePjLayout.LayoutWidth;
                    newPjLayout.LayoutHeight = sourcePjLayout.LayoutHeight;
                    newPjLayout.Rotation = sourcePjLayout.Rotation;
                    newPjLayout.ObjName = sourcePjLayout.ObjName;
                    newPjLayout.ObjNameHV = Utilities.Utilities.GetNameHV(sourcePjLayout.ObjName, newProjectorContentAreaObj.PjLayoutInfo.PjLayoutNumH, newProjectorContentAreaObj.PjLayoutInfo.PjLayoutNumV);
                    newPjLayout.ParentId = newProjectorContentAreaId;
                    newLayoutDic.Add(sourcePjLayout.ObjId, newPjLayout.ObjId);

                    #region  オンサイトのプロジェクターデータとペアリング
                    // Each non-empty device slot of the source layout is replaced by its paired
                    // device. A projector with an empty PairingID is dropped, so the new layout's
                    // DevicseID list can be shorter than the source's and holds no empty slots.
                    for (int deviceIndex = 0; deviceIndex < sourcePjLayout.DevicseID.Count; deviceIndex++)
                    {
                        if (!string.IsNullOrEmpty(sourcePjLayout.DevicseID[deviceIndex]))
                        {
                            var sourceProjectorObj = (ProjectorObject)MasterDataManager.Default.GetObject(sourcePjLayout.DevicseID[deviceIndex]);

                            // オンサイトプロジェクター、ネットワークプロジェクターが設定済かどうかチェック
                            bool isConfigured = false;

                            if (!string.IsNullOrEmpty(sourceProjectorObj.PairingID))
                            {
                                //プロジェクターのオンサイト、ネットワーク連動処理を追加
                                newPjLayout.DevicseID.Add(sourceProjectorObj.PairingID);
                                // Dictionary.Add throws on a repeated key, so each PairingID is
                                // expected to appear only once across all source layouts. The
                                // paired projector is re-parented to the new layout before any old
                                // assignment is cleared, and it is linked to the new area after
                                // the search below, whether or not an earlier assignment was
                                // found.
                                keyValuePairs.Add(sourceProjectorObj.PairingID, 0);
                                ((ProjectorObject)MasterDataManager.Default.GetObject(sourceProjectorObj.PairingID)).ParentId = newPjLayout.ObjId;
                                #region プロジェクターの設定を解除する

                                // Searches the areas read at the start for the first place where
                                // the paired projector is already assigned, and clears only that
                                // place: the first DevicseSubID slot on a Sim area, or any
                                // DevicseID slot on a Network area. Example: if the paired id sits
                                // in slot 1 of a network layout, slot 1 becomes empty, the device
                                // is unlinked from that area, and the flag stops all three loops.
                                isConfigured = false;
                                foreach (ContentsOutlineObject contentArea in contentareaObjList)
                                {
                                    foreach (PjLayout pjLayout in contentArea.PjLayoutInfo.PjLayoutList)
                                    {
                                        if (contentArea.ContentsOutlineTypes == ContentsOutlineTypes.Sim)
                                        {
                                            // Layouts without sub-ids are skipped so that reading
                                            // DevicseSubID[0] cannot go out of range.
                                            if (pjLayout.DevicseSubID.Count == 0)
                                            {
                                                continue;
                                            }
                                            // オンサイトプロジェクターを設定
                                            if (!string.IsNullOrEmpty(pjLayout.DevicseSubID[0]) && sourceProjectorObj.PairingID.Equals(pjLayout.DevicseSubID[0]))
                                            {
                                                // 擬似プロジェクターの設定を解除する
                                                pjLayout.DevicseSubID[0] = string.Empty;
                                                // プロジェクター情報（オンサイト）
                                                OnsiteProjectorUnlinkContentArea(sourceProjectorObj.PairingID, contentArea.ObjId);

                                                isConfigured = true;
                                                // Leaves the layout loop; the flag check after it
                                                // then stops the content-area loop too.
                                                break;
                                            }

                                        }
                                        else if (contentArea.ContentsOutlineTypes == ContentsOutlineTypes.Network) 
                                        {
                                            for (int i = 0; i < pjLayout.DevicseID.Count; i++)
                                            {
                                                // ネットワークプロジェクターを設定
                                                if (!string.IsNullOrEmpty(pjLayout.DevicseID[i]) && sourceProjectorObj.PairingID.Equals(pjLayout.DevicseID[i]))
                                                {
                                                    // プロジェクターの設定を解除する
                                                    pjLayout.DevicseID[i] = string.Empty;
                                                    // プロジェクター情報（ネットワーク）
                                                    OnsiteProjectorUnlinkContentArea(sourceProjectorObj.PairingID, contentArea.ObjId);

                                                    isConfigured = true;
                                                    // Exits only the slot loop; the isConfigured checks
                                                    // below carry the stop through the layout and
                                                    // content-area loops.
                                                    break;
                                                }
                                            }
                                        }

                                        if (isConfigured)
                                            break;
                                    }
                                    if (isConfigured)
                                        break;
                                }
                                #endregion
                                // プロジェクター情報（オンサイト）
                                OnsiteProjectorLinkToContentArea(sourceProjectorObj.PairingID, newProjectorContentAreaId);
                            }
                        }
                    }
                    #endregion
                    // The layout is added only after all of its device slots are resolved.
                    newProjectorContentAreaObj.PjLayoutInfo.PjLayoutList.Add(newPjLayout);
                }
                #region カメラレイアウトデータのコピー

                // レイアウトタイプ
                newProjectorContentAreaObj.LayoutType = sourceContentArea.LayoutType;
                // Layout type, orientation flag and camera counts are copied unchanged, with no
                // remapping.
                newProjectorContentAreaObj.IsHorizontalMode = sourceContentArea.IsHorizontalMode;

                // カメラ情報
                newProjectorContentAreaObj.CamLayoutInfo.CamNum = sourceContentArea.CamLayoutInfo.CamNum;
                newProjectorContentAreaObj.CamLayoutInfo.CamLayoutNumV = sourceContentArea.CamLayoutInfo.CamLayoutNumV;
                newProjectorContentAreaObj.CamLayoutInfo.CamLayoutNumH = sourceContentArea.CamLayoutInfo.CamLayoutNumH;

                // One CamLayout is added per source camera layout, even when the source has no
                // camera or the camera has no PairingID. Such entries stay empty but keep the list
                // positions aligned with the source, which the history copy below relies on for
                // index 0.
                newProjectorContentAreaObj.CamLayoutInfo.CamLayoutList.Clear();
                foreach (CamLayout sourceCamLayout in sourceContentArea.CamLayoutInfo.CamLayoutList)
                {
                    var camLayout = new CamLayout();
                    if (!string.IsNullOrEmpty(sourceCamLayout.CameraID))
                    {
                        // Cameras are swapped for their paired device the same way projectors are,
                        // and a camera with no PairingID leaves its new entry empty.
                        CameraObject sourceCameraObject = (CameraObject)MasterDataManager.Default.GetObject(sourceCamLayout.CameraID);
                        if (!string.IsNullOrEmpty(sourceCameraObject.PairingID))
                        {
                            // カメラ情報
                            camLayout.CameraID = sourceCameraObject.PairingID;
                            camLayout.ParentId = newProjectorContentAreaObj.ObjId;

                            // Projector references are translated through newLayoutDic; an id with
                            // no copied layout is dropped.
                            foreach (string pjObjId in sourceCamLayout.PjObjIdList)
                            {
                                if (newLayoutDic.ContainsKey(pjObjId))
                                {
                                    var value = newLayoutDic[pjObjId];
                                    camLayout.PjObjIdList.Add(value);
                                }
                            }

                            // UI ids may carry a "_copy" suffix, which is stripped for the lookup
                            // and added back after mapping. Example: "A_copy" with A mapped to B
                            // yields "B_copy", and "A" alone yields "B".
                            foreach (string pjObjId in sourceCamLayout.UiPjObjIdList)
                            {
                                bool isCopy = pjObjId.EndsWith("_copy");
                                string originalKey = isCopy ? pjObjId.Replace("_copy", "") : pjObjId;

                                if (newLayoutDic.ContainsKey(originalKey))
                                {
                                    string value = newLayoutDic[originalKey];
                                    if (isCopy)
                                    {
                                        value = value + "_copy";
                                    }
                                    camLayout.UiPjObjIdList.Add(value);
                                }
                            }

                            // カメラ情報（オセレオン）
                            bool isConfigured = false;
                            // Clears the first camera layout, among the areas read at the start,
                            // that already uses the paired camera. Its camera id and both
                            // projector lists are emptied and the camera is unlinked from that
                            // area; it is then linked to the new area.
                            foreach (ContentsOutlineObject contentArea in contentareaObjList)
                            {
                                foreach (var camLayoutTemp in contentArea.CamLayoutInfo.CamLayoutList)
                                {
                                    if (sourceCameraObject.PairingID.Equals(camLayoutTemp.CameraID))
                                    {
                                        // カメラ情報（オセレオン）
                                        // カメラの設定を解除する
                                        camLayoutTemp.CameraID = string.Empty;
                                        camLayoutTemp.PjObjIdList.Clear();
                                        camLayoutTemp.UiPjObjIdList.Clear();
                                        OnsiteCameraUnlinkContentArea(sourceCameraObject.PairingID, contentArea.ObjId);

                                        isConfigured = true;
                                        // Exits the inner loop; the flag check below then leaves
                                        // the outer loop.
                                        break;
                                    }
                                }
                                if (isConfigured)
                                    break;
                            }
                            // カメラ情報（オンサイト）
                            OnsiteCameraLinkToContentArea(sourceCameraObject.PairingID, newProjectorContentAreaId);
                        }
                    }
                    newProjectorContentAreaObj.CamLayoutInfo.CamLayoutList.Add(camLayout);
                }
                // カメラ情報（Auto Adjust履歴）
                if (sourceContentArea.CamLayoutInfo.CamLayoutList != null && sourceContentArea.CamLayoutInfo.CamLayoutList.Count > 0)
                {
                    // Only the first source camera layout's history is copied, into the first new
                    // camera layout. That layout exists because the loop above added one entry per
                    // source entry.
                    for (var historyIndex = 0; historyIndex < sourceContentArea.CamLayoutInfo.CamLayoutList[0].GeoHistory.Count; historyIndex++)
                    {
                        var newHistory = sourceContentArea.CamLayoutInfo.CamLayoutList[0].GeoHistory[historyIndex].DeepClone();
                        // Only the first copied history entry receives the map of paired projector
                        // ids, and the dictionary instance itself is assigned.
                        if(historyIndex == 0)
                        {
                            newHistory.PjGeoStorageType = keyValuePairs;
                        }
                        // Every copied history entry gets coordinate index 1, whatever its value
                        // was in the source.
                        newHistory.CoordinateIdx = 1;
                        newProjectorContentAreaObj.CamLayoutInfo.CamLayoutList[0].GeoHistory.Add(newHistory);
                    }

                    // The source's selected index is reused, and the latest history is taken at
                    // that index of the copied list, so the index must fall within the copied
                    // entries.
                    if (newProjectorContentAreaObj.CamLayoutInfo.CamLayoutList[0].GeoHistory.Count > 0)
                    {
                        newProjectorContentAreaObj.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex = sourceContentArea.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex;
                        newProjectorContentAreaObj.CamLayoutInfo.CamLayoutList[0].LatestGeoHistory = newProjectorContentAreaObj.CamLayoutInfo.CamLayoutList[0].GeoHistory[newProjectorContentAreaObj.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex];
                    } 
                    // The auto-adjust history folder is kept per content area under the workspace
                    // and named by the area's ObjId. Copying it from the source id folder to the
                    // new id folder gives the new area its own copy.
                    var original = ProjectManager.GetInstance().GetWorkspace() + @"\" + sourceContentArea.ObjId + @"\AutoAdustHistory";
                    var destPath = ProjectManager.GetInstance().GetWorkspace() + @"\" + newProjectorContentAreaObj.ObjId + $@"\AutoAdustHistory";
                    Utilities.Utilities.CopyDirectory(original, destPath, true);
                }

                #endregion
                
            }
        }

        /// <summary>
        /// OnUndoCallback
        /// </summary>
        /// <param name="recipient"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            // Messages owned by a different page type are ignored. Every path through this method
            // returns 0.
            if (message.OwnerUIParts.GetType() != this.GetType())
            {
                return 0;
            }

            if( message is UndoSimObjectSelect undoSimObjectSelect)
            {
                try
                {
                    if (undoSimObjectSelect == null)
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("history is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    //Nothing to do;
                    return 0;
                }
                // The selection to restore depends on the data type: System entries reselect
                // OldValue and all others reselect NewValue. Example: a System entry with OldValue
                // "a" and NewValue "b" selects "a".
                if (undoSimObjectSelect.DataType == ObjectTypes.System)
                {
                    var ids = new List<string>();
                    ids.Add(undoSimObjectSelect.OldValue);
                    OnSelectObject(ids);
                }
                else
                {
                    var ids = new List<string>();
                    ids.Add(undoSimObjectSelect.NewValue);
                    OnSelectObject(ids);
                }
            }

            return 0;
        }


        /// <summary>
        /// 全ての修飾キー（Ctrl、Alt、Shift、Cmd）がキー入力に設定されているかどうかをチェックします。
        /// </summary>
        /// <param name="inputCombination">入力コンビネーション情報</param>
        /// <returns></returns>
        public bool AreUnityModifiersPressed(InputCombination inputCombination)
        {
            // キー入力情報がNullの場合
            if (inputCombination == null || inputCombination.UnityModifiers == null || inputCombination.UnityModifiers.Count == 0)
            {
                // Having no required modifiers counts as satisfied, so a null combination or an
                // empty list returns true.
                return true;
            }

            // Every listed modifier must be held, and the first one not held returns false. Either
            // the left or right key satisfies a modifier, and Command maps to the Windows keys.
            // Example: with Control and Shift required and only Right Ctrl down, the checks give
            // true then false, so the result is false.
            bool mod = false;
            foreach (var modifier in inputCombination.UnityModifiers)
            {
                // 有効でなければfalse
                switch (modifier)
                {
                    case UnityModifierKeys.Alt:
                        mod = Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt);
                        break;
                    case UnityModifierKeys.Control:
                        mod = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
                        break;
                    case UnityModifierKeys.Shift:
                        mod = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
                        break;
                    case UnityModifierKeys.Command:
                        mod = Keyboard.IsKeyDown(Key.LWin) || Keyboard.IsKeyDown(Key.RWin);
                        break;
                    // A modifier value not listed here can never be satisfied and makes the result
                    // false.
                    default:
                        mod = false;
                        break;
                }

                if (!mod)
                    return mod;
            }

            return true;
        }
        /// <summary>
        /// n個選択状態を処理する。
        /// </summary>
        /// <param name="nodeCollection"></param>
        /// <param name="objectID"></param>
        private void SameIdSelectedNodes(IEnumerable<TreeNodeViewModel> nodeCollection, string objectID)
        {
            if (nodeCollection == null)
            {
                return;
            }
            // For FMP objects the selected tab decides. TreeRadioType 0 marks only the first
            // System-tree FMP node with this id, and 1 marks the matching Layout-tree FMP nodes in
            // the given collection; any other value marks nothing.
            if (MasterDataManager.Default.GetObject(objectID).ObjType == ObjectTypes.Fmp)
            {
                if(TreeRadioType ==0)
                {
                    //システムタブが選択である場合、最初FMPノードのみ選択。
                    SelectFirstSystemFmp(nodeCollection, objectID);
                }
                else if (TreeRadioType == 1)
                {
                    //全体タブにて、FMPノードを含めて、全部のノードを選択する必要がある。
                    SelectAllLayoutFmp(nodeCollection, objectID);
                }
                
            }
            else
            {
                //その他タブ全部の場合 アイテムを掘りうる処理
                foreach (var item in nodeCollection)
                {
                    // Other object types mark every node with this id at any depth, so one object
                    // shown in several places ends up selected in all of them.
                    if (item is not null)
                    {
                        if (item.ObjectID == objectID)
                        {
                            item.IsCurrentSelected = true;
                        }
                        if (item.ChildDevice is not null && item.ChildDevice.Any())
                        {
                            SameIdSelectedNodes(item.ChildDevice, objectID);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// 部分的な処理を行うメソッド
        /// </summary>
        /// <param name="nodeCollection"></param>
        /// <param name="objectID"></param>
        private void SelectAllLayoutFmp(IEnumerable<TreeNodeViewModel> nodeCollection, string objectID)
        {
            if (nodeCollection == null)
            {
                return;
            }

            // Only the given collection is scanned, not its children, so matching nodes nested
            // deeper are not marked.
            foreach (var item in nodeCollection)
            {
                if (item is not null &&
                    item.DeviceType == ObjectTypes.Fmp &&
                    item.TreeType == TreeTypes.Layout &&
                    item.ObjectID == objectID)
                {
                    item.IsCurrentSelected = true;
                }
            }
        }

        /// <summary>
        /// 部分的な処理を行うメソッド
        /// </summary>
        /// <param name="nodeCollection"></param>
        /// <param name="objectID"></param>
        private bool SelectFirstSystemFmp(IEnumerable<TreeNodeViewModel> nodeCollection, string objectID)
        {
            if (nodeCollection == null)
            {
                return false;
            }

            // Each level is scanned for a match before the search descends, and children are then
            // searched in order. The first hit stops everything and true is passed back up.
            // Example: a match at the root wins over one inside the first root node's children.
            foreach (var item in nodeCollection)
            {
                if (item is not null &&
                    item.DeviceType == ObjectTypes.Fmp &&
                    item.TreeType == TreeTypes.System &&
                    item.ObjectID == objectID)
                {
                    item.IsCurrentSelected = true;
                    return true;
                }
            }

            
            foreach (var item in nodeCollection)
            {
                if (item is not null && item.ChildDevice != null)
                {
                    if (SelectFirstSystemFmp(item.ChildDevice, objectID))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 仮想寸法を追加する
        /// </summary>
        /// <param name="obj"></param>
        private void CreateDimension(object obj)
        {
            // Any argument that is not a BaseObject array is ignored. Each element gets its own
            // virtual dimension, in array order.
            if (obj is BaseObject[] baseObj)
            {
                for (int i = 0; i < baseObj.Length; ++i)
                {
                    ObjectManager.GetInstance().AddVirtualDimension(baseObj[i]);
                }
            }
        }

        /// <summary>
        /// Collectの役割が含まれない複数選択を処理する。
        /// </summary>
        /// <param name="selectTreeIdList"></param>
        /// <returns></returns>
        private List<string> FilterUnCollectCollectionItems(List<string> selectTreeIdList)
        {
            // skipUnCollectList gathers the tree node ids already handled here, so the final pass
            // leaves them out. tempTreeSelectIdList is the result that is returned.
            var skipUnCollectList = new List<string>();
            List<string> tempTreeSelectIdList = new List<string>();
            var collectIds = new List<string>();
            // First pass: keep only the selected ids whose node is a collection group.
            foreach (var treeNodeId in selectTreeIdList)
            {
                TreeNodeViewModel node = null;
                TreeNodeViewModel parent = null;
                node = FindNodeInTree(this.DeviceCollection, treeNodeId, ref parent);
                if (node != null && node.DeviceType == ObjectTypes.Collection)
                {
                    collectIds.Add(treeNodeId);
                }
            }

            // Second pass: for each selected group, every child object is located everywhere in
            // the tree and taken out of its groups.
            foreach (var collectId in collectIds)
            {
                TreeNodeViewModel node = null;
                TreeNodeViewModel parent = null;
                node = FindNodeInTree(this.DeviceCollection, collectId, ref parent);
                if (node != null && node.ChildDevice != null)
                {
                    // ToList snapshots the children, because nodes are removed from these lists
                    // inside the loop.
                    foreach (var child in node.ChildDevice.ToList())
                    {
                        if (child != null)
                        {
                            // This is every tree node showing the same object. Deciding on the
                            // whole set keeps the object from vanishing from the tree entirely.
                            var sameLayoutItems = FindListObjectInTree(DeviceCollection, child.ObjectID);

                            // If every occurrence is inside a group, all of them are removed and
                            // the first is added to the root with IsCollect false, so the object
                            // stays once at top level. If some occurrence is outside a group, only
                            // the grouped occurrences are removed.
                            if (sameLayoutItems.All(item => item.IsCollect))
                            {
                                foreach (var sameLayoutItem in sameLayoutItems.ToList())
                                {
                                    TreeNodeViewModel availableTreeItem = null;
                                    // The ref result is used as the node whose ChildDevice holds
                                    // the item. When it is null, the ?. chain makes the removal a
                                    // no-op.
                                    FindNodeInTree(DeviceCollection, sameLayoutItem.TreeNodeId, ref availableTreeItem);
                                    availableTreeItem?.ChildDevice?.Remove(sameLayoutItem);
                                    if (!skipUnCollectList.Contains(sameLayoutItem.TreeNodeId))
                                    {
                                        skipUnCollectList.Add(sameLayoutItem.TreeNodeId);
                                    }

                                }

                                // Given the All test above, this holds for any non-empty list; it
                                // guards First against an empty set.
                                if (!sameLayoutItems.Any(item => !item.IsCollect) && sameLayoutItems.Any())
                                {
                                    var firstItem = sameLayoutItems.First();
                                    firstItem.IsCollect = false;
                                    DeviceCollection.Add(firstItem);
                                }
                            }
                            else
                            {
                                foreach (var sameLayoutItem in sameLayoutItems.Where(item => item.IsCollect).ToList())
                                {
                                    TreeNodeViewModel availableTreeItem = null;
                                    FindNodeInTree(DeviceCollection, sameLayoutItem.TreeNodeId, ref availableTreeItem);
                                    availableTreeItem?.ChildDevice?.Remove(sameLayoutItem);
                                    if (!skipUnCollectList.Contains(sameLayoutItem.TreeNodeId))
                                    {
                                        skipUnCollectList.Add(sameLayoutItem.TreeNodeId);
                                    }
                                }
                            }
                        }
                    }
                    // The group node itself is marked as handled so the final pass skips it.
                    if (!skipUnCollectList.Contains(node.TreeNodeId))
                    {
                        skipUnCollectList.Add(node.TreeNodeId);
                    }
                }
            }


            // Third pass: the remaining selected ids, deduplicated, whose node still sits in a
            // group are returned. Nodes that are not found, lie outside groups or were already
            // handled are dropped.
            foreach (var selectedNodeId in selectTreeIdList.Where(id => !skipUnCollectList.Contains(id)).Distinct().ToList())
            {
                TreeNodeViewModel node = null;
                TreeNodeViewModel parent = null;
                node = FindNodeInTree(this.DeviceCollection, selectedNodeId, ref parent);
                if (node != null)
                {
                    if (node.IsCollect)
                    {
                        tempTreeSelectIdList.Add(selectedNodeId);
                    }
                }
            }

            return tempTreeSelectIdList;
        }


        /// <summary>
        /// Collectの役割が含まれない複数選択を処理する。
        /// </summary>
        /// <param name="selectTreeIdList"></param>
        private void HandleNormalItemUnCollect(List<string> selectTreeIdList)
        {
            // Each selected ordinary node is moved out of its groups, and group nodes are skipped.
            // The rule is the one used in FilterUnCollectCollectionItems, but driven by
            // IsCurrentSelected instead of IsCollect.
            foreach (var selectedNodeId in selectTreeIdList)
            {
                TreeNodeViewModel node = null;
                TreeNodeViewModel parent = null;
                node = FindNodeInTree(this.DeviceCollection, selectedNodeId, ref parent);
                if (node != null)
                {
                    if (node.DeviceType != ObjectTypes.Collection)
                    {
                        var sameLayoutItems = FindListObjectInTree(DeviceCollection, node.ObjectID);
                        // When every occurrence of the object is selected, all of them are
                        // removed, and if all were grouped the first is put back at the root
                        // ungrouped. Otherwise only the selected occurrences are removed.
                        if (sameLayoutItems.All(item => item.IsCurrentSelected))
                        {
                            foreach (var sameLayoutItem in sameLayoutItems.ToList())
                            {
                                TreeNodeViewModel availableTreeItem = null;
                                FindNodeInTree(DeviceCollection, sameLayoutItem.TreeNodeId, ref availableTreeItem);
                                availableTreeItem?.ChildDevice?.Remove(sameLayoutItem);
                            }

                            if (!sameLayoutItems.Any(item => !item.IsCollect) && sameLayoutItems.Any())
                            {
                                var firstItem = sameLayoutItems.First();
                                firstItem.IsCollect = false;
                                DeviceCollection.Add(firstItem);
                                // The promoted node is passed to UpdateShiftAnchorNode only when a
                                // handler is attached.
                                UpdateShiftAnchorNode?.Invoke(firstItem);
                            }
                        }
                        else
                        {
                            foreach (var sameLayoutItem in sameLayoutItems.Where(x => x.IsCurrentSelected).ToList())
                            {
                                TreeNodeViewModel availableTreeItem = null;
                                FindNodeInTree(DeviceCollection, sameLayoutItem.TreeNodeId, ref availableTreeItem);
                                availableTreeItem?.ChildDevice?.Remove(sameLayoutItem);
                            }
                        }
                    }
                }
            }

            return;
        }

        /// <summary>
        /// 主なFmpだけを取得する
        /// </summary>
        /// <param name="nodes"></param>
        /// <returns></returns>
        private List<string> GetSelectedLayoutNodeIds(IEnumerable<TreeNodeViewModel> nodes)
        {
            var res = new List<string>();
            if (nodes == null)
            {
                return res;
            }

            // The search is depth-first, parent before children: a selected Layout node's id is
            // added first, then the ids found under it. Nodes of other tree types still have their
            // children searched.
            foreach (var node in nodes)
            {
                if (node != null)
                {
                    if (node.TreeType == TreeTypes.Layout && node.IsCurrentSelected)
                    {
                        res.Add(node.TreeNodeId);

                    }
                    if (node.ChildDevice != null)
                    {
                        var childIds = GetSelectedLayoutNodeIds(node.ChildDevice);
                        res.AddRange(childIds);
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// 複数グループ削除後に上位グループタブを削除する
        /// </summary>
        /// <param name="Item"></param>
        private void RemoveTopEmptyCollection(TreeNodeViewModel Item)
        {
            if (DeviceCollection == null)
            {
                return;
            }
            // Only top-level groups are checked. A group with a null or empty child list is
            // removed from the tree and its object is deleted from master data. ToList lets the
            // loop remove from DeviceCollection while iterating.
            foreach (var node in DeviceCollection.ToList())
            {
                if (node.DeviceType == ObjectTypes.Collection)
                {
                    if (node.ChildDevice == null || !node.ChildDevice.Any())
                    {
                        DeviceCollection.Remove(node);
                        MasterDataManager.Default.DeleteObject(node.ObjectID);
                    }
                }
            }
            // Selection moves to the stage node only when the passed item was selected. The item
            // need not be one of the removed groups.
            if (Item.IsCurrentSelected)
            {
                //最初の所属グループで選択する
                SelectStageNode();
            }

        }

        /// <summary>
        /// セット設定値を持つ機器か
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private bool IsSimDeviceLinked(TreeNodeViewModel node)
        {
            if (node == null)
            {
                return false;
            }
            // Returns true when the node's device has a linked setting for its type. Cameras use
            // SimCameraIsLinked, projectors use ProjectorIsLinked, and FMPs use SimFmpIsLinked or
            // CheckFMPForProjector; a null node or any other type gives false.
            if (node.DeviceType == ObjectTypes.Camera && MasterDataManager.Default.SimCameraIsLinked(node.ObjectID))
            {
                return true;
            }
            if (node.DeviceType == ObjectTypes.Fmp && MasterDataManager.Default.SimFmpIsLinked(node.ObjectID))
            {
                return true;
            }
            if (node.DeviceType == ObjectTypes.Projector && MasterDataManager.Default.ProjectorIsLinked(node.ObjectID))
            {
                return true;
            }
            if (node.DeviceType == ObjectTypes.Projector && MasterDataManager.Default.ProjectorIsLinked(node.ObjectID))
            {
                return true;
            }
            if (node.DeviceType == ObjectTypes.Fmp && MasterDataManager.Default.CheckFMPForProjector(node.ObjectID))
            {
                return true;
            }
            return false;
        }
    }
}
