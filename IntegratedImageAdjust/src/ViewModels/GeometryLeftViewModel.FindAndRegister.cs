/*
 * Maintains the device tree shown in the geometry pane, held in DeviceCollection. It reorders
 * checked nodes, clears selection flags, searches the tree recursively by object ID or tree-node
 * ID, and adds and deletes nodes. Deleting a node also updates MasterDataManager; deleting a
 * content area moves its children up to the root. RegisterEvent wires messenger handlers that feed
 * registered devices, link changes and status requests back into the tree, and disable the tree
 * during auto adjustment. IsShowHintView follows whether the root collection is empty.
 * Registration pop-ups are modal windows owned by the main window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorviZa.Model;
using LorviZa.Controller;
using LorviZa.Views.Pages;
using System.Windows;
using Wpf.Ui.Controls;
using System.Collections.ObjectModel;
using IIAController.Controller;
using System.Windows.Controls;
using LorviZa.Common;
using CommunityToolkit.Mvvm.Messaging;
using static LorviZa.Controller.ProjectManager;
using System.Windows.Input;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Threading;
using Wpf.Ui.Mvvm.Contracts;
using IIAService.Service;
using log4net;
using Swashbuckle.AspNetCore.SwaggerGen;
using CommonEnum = LorviZa.Common.CommonEnum;
using LorviZa.IntegratedImageAdjust;

namespace LorviZa.ViewModels
{
    /// <summary>
    /// Geometry左侧画面的个人ビューモデル
    /// </summary>
    public partial class GeometryLeftViewModel : BasePageViewModel
    {
        /// <summary>
        /// 移动已被勾選的節點
        /// </summary>
        /// <param name="collection">包含所有節點的集合</param>
        /// <param name="selectedNodes">已被勾選的節點清單</param>
        /// <param name="isMoveUp">true表示向上移動，false表示向下移動</param>
        private void MoveSelectedBlockInCollection(ObservableCollection<TreeNodeViewModel> collection, List<TreeNodeViewModel> selectedNodes, bool isMoveUp)
        {
            // 將已被勾選的節點轉換成Id的列表，方便查找
            List<string> selectedNodeIds = selectedNodes.Select(n => n.TreeNodeId).ToList();

            // 把collection轉換為List，方便操作
            List<TreeNodeViewModel> tempList = collection.ToList();

            // 找出已被勾選節點的所有索引並排序
            var selectedIdxs = selectedNodeIds
                .Select(id => tempList.FindIndex(x => x.TreeNodeId == id))
                .Where(i => i >= 0)
                .OrderBy(i => i)
                .ToList();

            // Checked nodes missing from the collection were already dropped by the index filter,
            // so an empty result means nothing to move and the collection stays untouched.
            if (!selectedIdxs.Any()) return; // 如果沒有任何已被勾選的節點則離開

            // 找出已被勾選節點區域的範圍
            int firstIndexOfSelectedBlock = selectedIdxs.First();
            // The move works on the span between the first and last checked index; unchecked nodes
            // inside that span stay behind when the checked ones are removed.
            int lastIndexOfSelectedBlock = selectedIdxs.Last();
            int selectedCount = selectedIdxs.Count;
            // The nodes are captured in ascending index order before removal so their relative
            // order is kept. Removal then runs from the highest index down so earlier removals
            // don't shift later indexes. Example: [A,B,C,D,E] with B,D checked (1,3) leaves
            // [A,C,E].
            var nodesToMove = selectedIdxs.Select(i => tempList[i]).ToList();

            // 由大檢查到小，把已被勾選的節點全部移除（但會保留被包進來的非勾選節點！）
            foreach (var idx in selectedIdxs.OrderByDescending(i => i))
                tempList.RemoveAt(idx);

            // Move up example: from [A,C,E] with first index 1, target is 0 and the result is
            // [B,D,A,C,E]; a block already starting at 0 is reinserted at 0 and stays at the top.
            if (isMoveUp)
            {
                // 更新目標索引（就是已被勾選區域的上一接地點）
                int targetIndex = firstIndexOfSelectedBlock > 0 ? firstIndexOfSelectedBlock - 1 : 0;

                // 從「目標索引」開始一個個插入已被勾選的節點
                foreach (var node in nodesToMove)
                    tempList.Insert(targetIndex++, node);
            }
            else
            {
                // 更新目標索引（就是已被勾選區域的下一接地點）
                int targetIndex = lastIndexOfSelectedBlock < tempList.Count ?
                    lastIndexOfSelectedBlock + 1 - (selectedCount - 1) : tempList.Count;

                // 從目標索引開始一個個插入已被勾選的節點
                foreach (var node in nodesToMove)
                    tempList.Insert(targetIndex++, node);
            }

            // 清空原始集合，然後把整理好的清單復原
            collection.Clear();
            // Clear then Add raises a reset followed by per-item add notifications, and the same
            // node instances are put back.
            foreach (var node in tempList)
            {
                collection.Add(node);
            }
        }

        /// <summary>
        /// 改变已被選擇的節點
        /// </summary>
        /// <param name="treeNodeViewModelList"></param>
        public void UnSelectedNode(ObservableCollection<TreeNodeViewModel> treeNodeViewModelList)
        {
            // Walks the given level and recurses through ChildDevice, clearing the check,
            // current-selection and context-menu flags; null entries are skipped.
            foreach (TreeNodeViewModel item in treeNodeViewModelList)
            {
                if (item != null)
                {
                    item.IsSelect = false;
                    item.IsCurrentSelected = false;
                    item.IsContentMenuOpened = false;
                    if (item.ChildDevice != null)
                    {
                        UnSelectedNode(item.ChildDevice);
                    }
                }
            }
        }

        /// <summary>
        /// 改变已被選擇的節點
        /// </summary>
        public void UnSelectedNode()
        {
            // Root overload over DeviceCollection; unlike the list overload it does not skip null
            // entries before delegating each child list.
            foreach (TreeNodeViewModel item in DeviceCollection)
            {
                item.IsSelect = false;
                item.IsCurrentSelected = false;
                item.IsContentMenuOpened = false;
                if (item.ChildDevice != null)
                {
                    UnSelectedNode(item.ChildDevice);
                }
            }
        }

        /// <summary>
        /// 入力されたショートカットコマンドの修飾キーが、
        /// 現在押されているキーと一致しているかを判定する
        /// </summary>
        /// <param name="inputCombination">判定するショートカットコマンド</param>
        /// <returns>ショートカットコマンドの修飾キーが、
        /// 現在押されているキーと一致しているかを判定する</returns>
        public bool AreUnityModifiersPressed(InputCombination inputCombination)
        {
            // A null combination or an empty modifier list counts as matched, so shortcuts without
            // modifiers always pass.
            if (inputCombination == null || inputCombination.UnityModifiers == null ||
                inputCombination.UnityModifiers.Count == 0)
            {
                return true; // 修飾キーがない
            }

            // Each listed modifier must be held on either its left or right key; one missing
            // modifier ends the check with false.
            foreach (var modifier in inputCombination.UnityModifiers)
            {
                switch (modifier)
                {
                    case UnityModifierKeys.Shift:
                        if (!(Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)))
                            return false;
                        break;
                    case UnityModifierKeys.Control:
                        if (!(Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
                            return false;
                        break;
                    case UnityModifierKeys.Alt:
                        if (!(Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt)))
                            return false;
                        break;
                    // Command is read from the Windows keys.
                    case UnityModifierKeys.Command:
                        if (!(Keyboard.IsKeyDown(Key.LWin) || Keyboard.IsKeyDown(Key.RWin)))
                            return false;
                        break;
                    default:
                        //未対応の修飾キー判定は非対応とする
                        return false;
                }
            }

            // Only listed modifiers are checked; extra keys held that are not in the list do not
            // make the result false.
            return true;
        }

        /// <summary>
        /// 選択中ノードのオブジェクトIDを保持する
        /// </summary>
        /// <param name="model"></param>
        public void TreeIsSelected(TreeNodeViewModel model)
        {
            // After this ListSelected holds only this node's object ID; a node that is not the
            // current selection leaves the list unchanged.
            if (model != null && model.IsCurrentSelected)
            {
                ListSelected.Clear();
                ListSelected.Add(model.ObjectID);
            }
        }

        /// <summary>
        /// 接続できないIPのプロジェクタシャッター状態を更新
        /// </summary>
        /// <param name="pjId"></param>
        private void projectorShutterStatusByPjBL(string pjId)
        {
            // The controller is looked up by projector ID and cast directly to
            // ProjectorController. When its ConnectStatus is 0, the first tree node with that
            // object ID gets ShutterStatus 0. Other nodes sharing the ID are not updated.
            var ctrl = (ProjectorController)ProjectManager.GetInstance().GetController(ControllerType.ProjectorController, pjId);
            if (ctrl.PjStatus.ConnectStatus == 0)
            {
                // ツリー内の該当プロジェクタとFMP出力を取得
                TreeNodeViewModel parentNode = null;
                var treeNodeViewModel = FindObjectInTree(DeviceCollection, pjId, ref parentNode);
                if (treeNodeViewModel != null)
                {
                    // ツリー上のシャッターステータスを更新
                    treeNodeViewModel.ShutterStatus = 0;
                }
            }
        }

        /// <summary>
        /// フォーカス移動時、接続できないIPのプロジェクタ電源状態を更新
        /// </summary>
        /// <param name="pjId">対象IPプロジェクタのオブジェクトID</param>
        private void projectorPowerStatusByPjBL(string pjId)
        {
            // Same lookup as the shutter variant, but a ConnectStatus of 0 sets PowerStatus to 1
            // on the first matching node.
            var ctrl = (ProjectorController)ProjectManager.GetInstance().GetController(ControllerType.ProjectorController, pjId);
            if (ctrl.PjStatus.ConnectStatus == 0)
            {
                // ツリー内の該当プロジェクタとFMP出力を取得
                TreeNodeViewModel parentNode = null;
                var treeNodeViewModel = FindObjectInTree(DeviceCollection, pjId, ref parentNode);
                if (treeNodeViewModel != null)
                {
                    // ツリー上の電源ステータスを更新
                    treeNodeViewModel.PowerStatus = 1;
                }
            }
        }

        /// <summary>
        /// 删除节点&DeviceList
        /// </summary>
        /// <param name="nodeId"></param>
        private void DeleteDevice(string nodeId)
        {

            // ツリーノード削除
            DeleteDeviceInTree(nodeId);

            // ツリー上に何も存在しなければヒント画面表示
            if (this.DeviceCollection.Count > 0)
            {
                // The hint view is re-evaluated after deletion because deleting a group may move
                // its children to the root, so the root can still be non-empty.
                this.IsShowHintView = false;
            }
            else
            {
                this.IsShowHintView = true;
            }
        }

        /// <summary>
        /// 选中的节点
        /// </summary>
        /// <param name="devices"></param>
        /// <returns></returns>
        private TreeNodeViewModel getSelectedDevice(IList<TreeNodeViewModel> devices)
        {
            // Depth-first pre-order search: a node's own IsCurrentSelected is checked before its
            // children, and the first hit ends the search. Returns null when no node is selected.
            TreeNodeViewModel device = null;
            foreach (var tmpVal in devices)
            {
                if (!tmpVal.IsCurrentSelected)
                {
                    // Leaf nodes that aren't selected are skipped; otherwise the child list is
                    // copied with ToList and searched, and a null result moves on to the next
                    // sibling.
                    if (tmpVal.ChildDevice == null) continue;
                    device = getSelectedDevice(tmpVal.ChildDevice.ToList());
                    if (device == null)
                    {
                        continue;
                    }
                    break;
                }
                device = tmpVal;
                break;
            }
            return device;
        }

        /// <summary>
        /// ツリーノード内のノード削除
        /// </summary>
        /// <param name="deleteNodeId"></param>
        private bool DeleteDeviceInTree(string deleteNodeId)
        {
            // Deletion is keyed by tree-node ID rather than object ID, so only one node is
            // targeted even when several nodes share an object ID.
            bool deletedObject = false;
            TreeNodeViewModel parentValue = null;
            TreeNodeViewModel deviceFinded = null;
            // 先找出来
            deviceFinded = FindNodeInTree(DeviceCollection, deleteNodeId, ref parentValue);
            // 存在すればノードを削除
            if (deviceFinded == null)
            {
                // An unknown node ID changes nothing in the tree or the master data.
                return false;
            }
            // Deleting a content area dissolves the group. Non-projector children are appended to
            // the root. Projector children are held back until the group itself is removed from
            // the root and from the master data.
            if (deviceFinded.DeviceType == ObjectTypes.ContentsOutline) //グループ削除時の対象
            {
                //Storing the children
                List<TreeNodeViewModel> lst_Proj_Child = new List<TreeNodeViewModel>();
                if (deviceFinded.ChildDevice != null)
                {
                    foreach (TreeNodeViewModel device in deviceFinded.ChildDevice)
                    {
                        if (device.DeviceType == ObjectTypes.Projector)
                        {
                            lst_Proj_Child.Add(device);
                        }
                        else
                        {
                            // Inserting at Count appends, so moved children land after the
                            // existing root nodes in their original order.
                            DeviceCollection.Insert(DeviceCollection.Count, device);
                        }
                    }
                    // The group's children are cleared only after the foreach, since changing the
                    // collection while enumerating it would throw.
                    deviceFinded.ChildDevice.Clear();
                }
                DeviceCollection.Remove(deviceFinded);
                IIAController.Controller.MasterDataManager.Default.DeleteObject(deviceFinded.ObjectID);
                //Relocation the selected projector to attach to rootnode

                foreach (TreeNodeViewModel proj in lst_Proj_Child)
                {
                    // The lookup runs after the group was removed. A hit is another node with the
                    // same object ID, and that node receives the projector's children; with no hit
                    // the projector itself is appended to the root.
                    TreeNodeViewModel parent_Device = FindObjectInTree(DeviceCollection, proj.ObjectID, ref parentValue);


                    if (parent_Device != null)
                    {
                        if (proj.ChildDevice != null)
                        {
                            foreach (TreeNodeViewModel child in proj.ChildDevice)
                            {
                                // Children are only appended when the found node already has a
                                // ChildDevice list; otherwise they are not re-attached.
                                if (parent_Device.ChildDevice != null)
                                {
                                    parent_Device.ChildDevice.Add(child);
                                }
                            }
                        }
                    }
                    else
                    {
                        DeviceCollection.Add(proj);
                    }
                }
            }
            else //親がグループの場合はノードをルートへ移動
                if (parentValue != null && (parentValue.DeviceType == ObjectTypes.ContentsOutline || parentValue.DeviceType == ObjectTypes.ContentsOutlineProjector))
            {
                // A node under either kind of content area is only detached and moved to the end
                // of the root; its master data object is kept.
                DeviceCollection.Insert(DeviceCollection.Count, deviceFinded);
                if (parentValue.ChildDevice != null && parentValue.ChildDevice.Count > 0)
                {
                    parentValue.ChildDevice.Remove(deviceFinded);
                }
            }
            else
            {
                // Any other parent: ClearAllSetting receives the parent's and the node's object
                // IDs, and the node is detached from that parent.
                if (parentValue != null)
                {
                    ClearAllSetting(parentValue.ObjectID, deviceFinded.ObjectID);
                    if (parentValue.ChildDevice != null && parentValue.ChildDevice.Count > 0)
                    {
                        parentValue.ChildDevice.Remove(deviceFinded);
                    }
                }
                else
                {
                    // A root node has no parent, so ClearAllSetting gets its own object ID with an
                    // empty second ID.
                    ClearAllSetting(deviceFinded.ObjectID, string.Empty);
                    FmpObject fmpObj = null;
                    BaseObject baseObj = IIAController.Controller.MasterDataManager.Default.GetObject(deviceFinded.ObjectID);
                    if (baseObj != null)
                    {
                        fmpObj = baseObj as FmpObject;
                        if (fmpObj != null)
                        {
                            // For an FMP, each of its output objects is deleted from the master
                            // data before the FMP itself.
                            for (int i = 0; i < fmpObj.FmpOutputs.Count; i++)
                            {
                                IIAController.Controller.MasterDataManager.Default.DeleteObject(fmpObj.FmpOutputs[i]);
                            }
                        }
                        // A projector deletion also notifies the projector list through the
                        // messenger with a Delete operation and re-saves the color plugin file.
                        if (baseObj is ProjectorObject)
                        {
                            //プロジェクターを削除したので、BG_02_プロジェクター登録を更新
                            IIAController.Controller.MasterDataManager.Default.DeleteObject(deviceFinded.ObjectID);
                            UpdateDeviceTreeRefreshDeviceList msg = new UpdateDeviceTreeRefreshDeviceList();
                            msg.DeviceObjId = deviceFinded.ObjectID;
                            msg.DeviceOperation = CommonEnum.DeviceOptionType.Delete;
                            WeakReferenceMessenger.Default.Send(msg, MessageToken.RefreshProjectorList);
                            Utilities.Utilities.EncryptSaveFileForColorPlugin();
                        }
                    }
                }

                // Both branches end by removing the node from the root and deleting its object.
                // ObservableCollection.Remove returns false without error when the node was only
                // under a parent.
                DeviceCollection.Remove(deviceFinded);
                IIAController.Controller.MasterDataManager.Default.DeleteObject(deviceFinded.ObjectID);
            }
            return deletedObject;
        }

        /// <summary>
        /// 查找tree中的设备显示。
        /// </summary>
        /// <param name="devices"></param>
        /// <param name="objectId"></param>
        /// <param name="parentNode"></param>
        /// <returns></returns>
        private TreeNodeViewModel FindObjectInTree(IList<TreeNodeViewModel> devices, string objectId, ref TreeNodeViewModel parentNode)
        {
            // Depth-first pre-order search by ObjectID; null entries are skipped and the first
            // match wins.
            TreeNodeViewModel deviceFinded = null;
            foreach (TreeNodeViewModel tmpVal in devices)
            {
                if (tmpVal == null) continue;
                if (tmpVal.ObjectID == objectId)
                {
                    deviceFinded = tmpVal;
                }
                // 子デバイス内検索
                else if (tmpVal.ChildDevice != null && tmpVal.ChildDevice.Count > 0)
                {
                    IList<TreeNodeViewModel> children = tmpVal.ChildDevice;
                    // parentNode is filled on the way back up the recursion, and only while still
                    // null, so it ends as the direct parent. Example: for G > H > P, the H level
                    // sets H and the G level leaves it. A root match leaves it null, and callers
                    // must pass null in because a non-null value is never overwritten.
                    deviceFinded = FindObjectInTree(children, objectId, ref parentNode);
                    // 親ノード保持用に親から設定・子内では親が引っかからないため
                    if (deviceFinded != null && parentNode == null)
                    {
                        parentNode = tmpVal;
                    }
                }
                // 見つかったら終了
                if (deviceFinded != null)
                {
                    break;
                }
            }
            return deviceFinded;
        }

        /// <summary>
        /// 查找tree中的设备显示。
        /// </summary>
        /// <param name="devices"></param>
        /// <param name="objectId"></param>
        /// <returns></returns>
        private TreeNodeViewModel FindObjectInRootNode(IList<TreeNodeViewModel> devices, string objectId)
        {
            // Checks only the top level with no recursion, returning the first node whose ObjectID
            // matches, or null.
            TreeNodeViewModel deviceFinded = null;
            foreach (TreeNodeViewModel val in devices)
            {
                if (val.ObjectID == objectId)
                {
                    deviceFinded = val;
                    break;
                }
            }
            return deviceFinded;
        }


        /// <summary>
        /// GUIDを使用して
        /// ツリーノード内のノード検索
        /// </summary>
        /// <param name="nodetId"></param>
        private TreeNodeViewModel FindNodeInTree(IList<TreeNodeViewModel> devices, string nodetId, ref TreeNodeViewModel parentNode)
        {
            // Same search and parent rule as FindObjectInTree but by TreeNodeId, and without
            // skipping null entries.
            TreeNodeViewModel deviceFinded = null;
            foreach (TreeNodeViewModel tmpVal in devices)
            {
                if (tmpVal.TreeNodeId == nodetId)
                {
                    deviceFinded = tmpVal;
                }
                // 子デバイス内検索
                else if (tmpVal.ChildDevice != null && tmpVal.ChildDevice.Count > 0)
                {
                    IList<TreeNodeViewModel> children = tmpVal.ChildDevice;
                    deviceFinded = FindNodeInTree(children, nodetId, ref parentNode);
                    // 親ノード保持用に親から設定・子内では親が引っかからないため
                    if (deviceFinded != null && parentNode == null)
                    {
                        parentNode = tmpVal;
                    }
                }
                // 見つかったら終了
                if (deviceFinded != null)
                {
                    break;
                }
            }
            return deviceFinded;
        }

        /// <summary>
        /// ツリーノード内のノードリスト検索
        /// </summary>
        /// <param name="objectId"></param>
        private List<TreeNodeViewModel> FindNodeListInTree(IList<TreeNodeViewModel> devices, string objectId)
        {
            // Collects every node with the object ID in pre-order. A matching node's own children
            // are not searched, because the child search is in the else branch.
            List<TreeNodeViewModel> deviceFinded = new List<TreeNodeViewModel>();
            foreach (TreeNodeViewModel tmpVal in devices)
            {
                if (tmpVal.ObjectID == objectId)
                {
                    deviceFinded.Add(tmpVal);
                }
                // 子デバイス内検索
                else if (tmpVal.ChildDevice != null && tmpVal.ChildDevice.Count > 0)
                {
                    IList<TreeNodeViewModel> children = tmpVal.ChildDevice;
                    var childList = FindNodeListInTree(children, objectId);
                    if (childList.Count > 0)
                    {
                        deviceFinded.AddRange(childList);
                    }
                }
            }
            return deviceFinded;
        }

        /// <summary>
        /// ツリーノードを全部リセットする
        /// </summary>
        public void ClearAll()
        {
            // Resets only the instance tree, shows the hint view and raises OnDeleteCompleted if
            // anyone subscribed.
            DeviceCollection.Clear();
            IsShowHintView = true;
            OnDeleteCompleted?.Invoke();
        }

        /// <summary>
        /// ページが離開するとき、staticな情報をクリアする
        /// このクラスを使用しているページが離開するそうなとき、このメソッドを呼ぶこと
        /// </summary>
        public static void ClearAllStatic()
        {
            // Clears the static collection shared across instances, so its contents outlive a
            // single view model until this is called.
            _deviceCollection.Clear();
        }

        /// <summary>
        /// 处理树状列表已勾选情况
        /// </summary>
        /// <param name="objIDs"></param>
        public void SetSelectedObjects(List<string> objIDs)
        {
            // treeNodeTemp is reset for each ID because FindObjectInTree only fills the parent
            // while it is null. Existing selections are not cleared, so the IDs add to them.
            TreeNodeViewModel treeNodeTemp = null;
            foreach (var objID in objIDs)
            {
                treeNodeTemp = null;
                var deviceFinded = FindObjectInTree(DeviceCollection, objID, ref treeNodeTemp);
                if (treeNodeTemp != null)
                {
                    // The direct parent is expanded so the checked child is visible; root-level
                    // matches have no parent to expand.
                    treeNodeTemp.IsExpaned = true;
                }
                if (deviceFinded != null)
                {
                    deviceFinded.IsSelect = true;
                    deviceFinded.IsCurrentSelected = true;
                }
            }
        }

        /// <summary>
        /// コンテンツエリアを追加
        /// </summary>
        /// <returns></returns>
        public string AddContentArea()
        {
            // The factory creates and registers an FMP-type content area. The node gets an empty
            // child list so devices can be linked under it, and it is appended at the root.
            var contentObj = new ContentsOutlineObject();
            var tempValue = LorviZa.Controller.IIAObjectFactory.Default.CreateObjectContents(contentObj, ContentsOutlineTypes.FMP) as ContentsOutlineObject;
            TreeNodeViewModel viewModels = new TreeNodeViewModel();
            viewModels.ObjectID = tempValue.ObjId;
            viewModels.ChildDevice = new ObservableCollection<TreeNodeViewModel>();
            viewModels.DeviceName = tempValue.ObjName;
            viewModels.DeviceType = ObjectTypes.ContentsOutline;
            DeviceCollection.Add(viewModels);
            //ツリー上に何か存在すればヒント画面非表示
            if (this.DeviceCollection.Count > 0)
            {
                // After the Add the root has at least one node, so the hint view is hidden.
                this.IsShowHintView = false;
            }
            else
            {
                this.IsShowHintView = true;
            }
            // The caller receives the new object's ID, not the tree-node ID.
            return viewModels.ObjectID;
        }

        /// <summary>
        /// プロジェクターを使用
        /// </summary>
        /// <return></return>
        public string AddContentAreaProjector()
        {
            // Same as AddContentArea but with the Projector content type and DeviceType
            // ContentsOutlineProjector. Deleting this kind of node removes it like a plain device,
            // while its children are detached by the parent rule.
            var contentObj = new ContentsOutlineObject();
            var tempValue = LorviZa.Controller.IIAObjectFactory.Default.CreateObjectContents(contentObj, ContentsOutlineTypes.Projector) as ContentsOutlineObject;
            TreeNodeViewModel viewModels = new TreeNodeViewModel();
            viewModels.ObjectID = tempValue.ObjId;
            viewModels.ChildDevice = new ObservableCollection<TreeNodeViewModel>();
            viewModels.DeviceName = tempValue.ObjName;
            viewModels.DeviceType = ObjectTypes.ContentsOutlineProjector;
            DeviceCollection.Add(viewModels);
            //ツリー上に何か存在すればヒント画面非表示
            if (this.DeviceCollection.Count > 0)
            {
                this.IsShowHintView = false;
            }
            else
            {
                this.IsShowHintView = true;
            }
            return viewModels.ObjectID;
        }

        /// <summary>
        /// プロジェクタ登録-開く
        /// </summary>
        /// <param name="showView"></param>
        private void ShowPopWindow(FrameworkElement showView)
        {
            // The window is owned by the main window and centred on it, with its size taken from
            // the view's Width and Height. ShowDialog blocks until the user closes it.
            var window = new Wpf.Ui.Controls.UiWindow
            {
                Owner = Application.Current.MainWindow,
            };
            window.Content = showView;
            window.Width = showView.Width;
            window.Height = showView.Height;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ExtendsContentIntoTitleBar = true;
            window.ResizeMode = ResizeMode.NoResize;
            window.ShowInTaskbar = false;
            window.ShowDialog();
        }

        /// <summary>
        /// ShowRegisterPjPanel
        /// </summary>
        private void ShowRegisterPjPanel()
        {
            // Opens the projector registration panel modally; results come back through
            // RegisterDeviceEndCommand handled in OnRegistDeviceEnd.
            var registerPjPanel = new RegisterProjectorPanel(); ;

            // プロジェクター登録画面を開く
            ShowPopWindow(registerPjPanel);
        }

        /// <summary>
        /// ShowRegisterFmpPanel
        /// </summary>
        private void ShowRegisterFmpPanel()
        {
            // Opens the FMP registration panel modally in the same way.
            var registerFmpPanel = new RegisterFmpPanel(); ;

            // FMP登録画面を開く
            ShowPopWindow(registerFmpPanel);
        }

        /// <summary>
        /// ShowRegisterCameraPanel
        /// </summary>
        private void ShowRegisterCameraPanel()
        {
            // Opens the camera registration panel modally; the dialog closes before the hint
            // message is sent.
            var registerCameraPanel = new RegisterCameraPanel(); ;

            // カメラ登録画面を開く
            ShowPopWindow(registerCameraPanel);
            // An empty string is sent on the content-area hint token once the camera dialog has
            // closed.
            WeakReferenceMessenger.Default.Send<string, string>("", MessageToken.UpdateContentAreaHintMsg);
        }

        /// <summary>
        /// ShowRegisterLedPanel
        /// </summary>
        private void ShowRegisterLedPanel()
        {
            // Opens the LED registration panel modally.
            var registerLedPanel = new RegisterLEDPanel();

            // LED登録画面を開く
            ShowPopWindow(registerLedPanel);
        }

        /// <summary>
        /// 消息事件注册
        /// </summary>
        private void RegisterEvent()
        {
            // Every handler is registered with this instance as recipient, and
            // WeakReferenceMessenger throws on a second registration of the same message type and
            // token. This method must therefore run once per instance.
            WeakReferenceMessenger.Default.Register<RegisterDeviceEndCommand>(this, (recipient, message) =>
            {
                // 登録
                OnRegistDeviceEnd(message);
            });

            // デバイス編集時の末尾処理
            WeakReferenceMessenger.Default.Register<UpdateDeviceEndCommand>(this, (recipient, message) => OnUpdateDeviceEnd(message));

            // Test pattern updates flagged as 3D simulation are ignored here.
            WeakReferenceMessenger.Default.Register<TestPatternUpdateMessage>(this, (recipient, message) =>
            {
                if (!message.Is3DSim)
                    OnTestPatternUpdate(message);
            });
            //プロジェクターとコンテンツエリアをリンクメッセージを受信する
            WeakReferenceMessenger.Default.Register<ProjectorLinkToContenArea>(this, (recipient, message) => OnProjectorLinkToContentArea(message));
            //FMPとコンテンツエリアをリンクメッセージを受信する
            WeakReferenceMessenger.Default.Register<FmpOutLinkToContenArea>(this, (recipient, message) => OnFmpOutputLinkToContentArea(message));
            //カメラとコンテンツエリアをリンクメッセージを受信する
            WeakReferenceMessenger.Default.Register<CameraLinkToContenArea>(this, (recipient, message) => OnCameraLinkToContentArea(message));

            WeakReferenceMessenger.Default.Register<FmpOutputShowMessage>(this, (recipient, message) => OnFmpOutputShowChange(message));

            // 自動調整中にTreeView操作禁止
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.AutoAdjustStart, (o, m) =>
            {
                // Both tree enable flags are cleared while auto adjustment runs so the tree can't
                // be edited.
                TreeViewTopEnable = false;
                TreeViewEnable = false;
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.AutoAdjustEnd, (o, m) =>
            {
                // Auto adjustment end re-enables both flags; an end message without a start simply
                // leaves them enabled.
                TreeViewTopEnable = true;
                TreeViewEnable = true;
            });

            // Request-reply handler. For a camera directly under an FMP content area, the group's
            // tree-node ID goes to UpdateStatus; otherwise an empty ID is passed. A positive
            // result replies "False" and anything else "true". The search runs on the static
            // collection.
            WeakReferenceMessenger.Default.Register<GeometryLeftViewModel, UpdateDeviceRequestMessage>(this, (r, m) =>
            {
                string nodeID = "";
                string objID = m.ObjId;
                bool skipCam = m.IsSkipCam;
                var baseObj = IIAController.Controller.MasterDataManager.Default.GetObject(objID);
                if (baseObj is CameraObject)
                {
                    TreeNodeViewModel? parentNode = null;
                    FindObjectInTree(_deviceCollection, objID, ref parentNode);
                    if (parentNode != null && parentNode.DeviceType == ObjectTypes.ContentsOutline)
                    {
                        nodeID = parentNode.TreeNodeId;
                    }
                }
                int result = UpdateStatus(nodeID, skipCam);
                if (result > 0)
                {
                    m.Reply("False");
                }
                else
                {
                    m.Reply("true");
                }
            });
            // An opened project rebuilds the tree from the master data.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ReInitValues, (r, m) => InitializeData());
            // The stack list is refreshed only when the message carries the currently selected
            // object ID.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ContentsProjectorUpdateStack, (r, m) =>
            {
                // 不要な通信を行わないため、選択中のオブジェクトのみ更新
                if (_selectedObjId == m)
                    UpdateStackList();
            });
        }

        /// <summary>
        /// 登録を終了した設備オブジェクトをツリーに表示する
        /// </summary>
        /// <param name="command">登録を終了した設備オブジェクト</param>
        private void OnRegistDeviceEnd(RegisterDeviceEndCommand command)
        {
            // The node is built by Object2DeviceInfo from the registered object, replacing the
            // freshly created instance.
            var objectInfo = command.objectInfo;
            TreeNodeViewModel di = new TreeNodeViewModel();

            // プロジェクター情報を表示用に変換
            di = Object2DeviceInfo(objectInfo);

            //3面合わせ登録時にプロジェクター状態を反映
            if (objectInfo is ProjectorObject && command.pjExtStatus != null)
            {
                // Registered with extended status: a true flag maps to 1 and false to 0 for power
                // and shutter.
                di.PowerStatus = command.pjExtStatus.Power != false ? 1 : 0;
                di.ShutterStatus = command.pjExtStatus.Shutter != false ? 1 : 0;
            }

            // 現在選択されているノード取得
            TreeNodeViewModel selectedNode = null;
            if (this.DeviceCollection.Count > 0)
            {
                // Only root-level nodes are checked for the current selection before
                // CheckParentTreeNode receives the selected type and the new object type.
                selectedNode = this.DeviceCollection.FirstOrDefault(e => e.IsCurrentSelected);
                if (selectedNode != null)
                {
                    CheckParentTreeNode(selectedNode.DeviceType, objectInfo.ObjType);
                }
            }

            // Dispatcher.Invoke runs the block synchronously on the UI thread, which a bound
            // ObservableCollection requires when the message arrives from another thread. The new
            // node is appended at the root, expanded, and the hint view is hidden.
            App.Current.Dispatcher.Invoke(new Action(() =>
            {
                //ツリー階層を展開状態にしておく
                di.IsExpaned = true;
                this.DeviceCollection.Add(di);

                // ツリー上に何か存在すればヒント画面非表示
                if (this.DeviceCollection.Count > 0)
                {
                    this.IsShowHintView = false;
                }
                else
                {
                    this.IsShowHintView = true;
                }
            }));
        }
    }
}
