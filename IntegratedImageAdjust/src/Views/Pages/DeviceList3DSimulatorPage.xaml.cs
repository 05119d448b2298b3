/*
 * Code-behind for a WPF page that holds a device tree, split across Layout, System and Drawing
 * tabs by each node's TreeType, and a scene list. The constructor wires view-model callbacks so
 * that added or pasted nodes get selected, focused and shown on the right tab.
 * DeviceTree_PreviewMouseDown applies the selection rules itself: plain click, modifier toggle, or
 * range from _shiftAnchorNode. It mirrors each choice to same-ID nodes on the other tab and
 * cascades it into group subtrees. Flags on the view model (IsDelete, isPaste, HasSecondLevel)
 * tell DeviceTree_SelectedItemChanged which of the TreeView's own selection changes to skip. The
 * scene list reorders by drag in step with MasterDataManager's image list, and passes wheel input
 * to the outer ScrollHost.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using IIAController.Controller;
using GarvoLio.Data;
using LorviZa.Common;
using LorviZa.CommunicationMsg;
using LorviZa.Controls;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Services;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using TreeView = System.Windows.Controls.TreeView;
using TreeViewItem = System.Windows.Controls.TreeViewItem;
namespace LorviZa.Views.Pages
{
    /// <summary>
    /// DeviceList3DSimulatorPage.xaml 的交互接口
    /// </summary>
    public partial class DeviceList3DSimulatorPage : Wpf.Ui.Controls.UiPage, IDisposable
    {
        /// <summary>
        /// viewmodel
        /// </summary>
        private DeviceList3DSimulatorPageViewModel _vm;
        /// <summary>
        /// 存储当前选中的TreeViewItem列表
        /// </summary>
        private readonly List<TreeViewItem> _selectedItems = new List<TreeViewItem>();
        /// <summary>
        /// 移动阈值，超过此阈值触发拖动事件
        /// </summary>
        private double _moveThreshold = 50;
        /// <summary>
        /// 点击位置
        /// </summary>
        Point _clickPosition;
        /// <summary>
        /// 多选锚点
        /// </summary>
        private DeviceList3DSimulatorPageViewModel.TreeNodeViewModel _shiftAnchorNode;
        /// <summary>
        /// 拖动标记
        /// </summary>
        private bool isDragDrop = false;
        /// <summary>
        /// Scene item under the mouse at the last left press in the scene list.
        /// ListView_PreviewMouseMove drags it once the pointer passes _moveThreshold. ListView_Drop
        /// and listLstView_MouseDoubleClick set it back to null, so a later move does not start a
        /// drag of an old item.
        /// </summary>
        private DeviceList3DSimulatorPageViewModel.SceneItem draggedItem;
        /// <summary>
        /// 最大多选数量
        /// </summary>
        private int _maxSelectCount = -1;
        /// <summary>
        /// 拖动者的ID
        /// </summary>
        string strId = string.Empty;
        /// <summary>
        /// 阶层tree的item tag id
        /// </summary>
        string strTreeItemId = string.Empty;
        /// <summary>
        /// DeviceList3DSimulatorPage
        /// </summary>
        public DeviceList3DSimulatorPage()
        {
            // The view model is created and set as DataContext before InitializeComponent, and its
            // callbacks are hooked up here too. The callbacks use named controls such as
            // DeviceTree and Radio_Layout, which WPF assigns inside InitializeComponent, so they
            // can only work once that call has run.
            this._vm = new DeviceList3DSimulatorPageViewModel();
            this.DataContext = this._vm;
            _vm.ChangeScrollVerticalOffsetEvent = ChangeScrollVerticalOffset;
            _vm.UpdateShiftAnchorNode = UpdateShiftAnchorNodeHandler;
            _vm.NodeAddedCompleted += OnNodeAddedCompleted;     // 添加Node完成时更新
            _vm.PasteNodeAddedCompleted += OnPasteNodeAddedCompleted;     // 添加Node完成时更新
            _vm.UpdateTreeRadio += OnUpdateTreeRadio;
            InitializeComponent();
        }
        /// <summary>
        /// 粘贴时更新Radio按钮状态
        /// </summary>
        private void OnUpdateTreeRadio()
        {
            // Setting IsChecked on a radio that is already checked raises no Checked event, so
            // Radio_Layout_Checked would not run in that case; TreeRadioType is therefore also set
            // to 0 here directly. When the radio does change, Radio_Layout_Checked runs first and
            // also refreshes node visibility, the sort switch and the anchor.
            this.Radio_Layout.IsChecked = true;
            _vm.TreeRadioType = 0;
        }
        /// <summary>
        /// 添加Node完成时更新
        /// </summary>
        /// <param name="ListnewNode"></param>
        private void OnNodeAddedCompleted(List<DeviceList3DSimulatorPageViewModel.TreeNodeViewModel> ListnewNode)
        {
            // A null list is ignored. hasDrawingNode uses the same test as
            // ApplyTreeTabByAddedNodes: any node of one of the five drawing device types, or any
            // node whose TreeType is Drawing.
            if (ListnewNode == null)
            {
                return;
            }

            // 1. 预先检查：是否存在陈列面节点
            bool hasDrawingNode = ListnewNode.Any(node =>
                node.DeviceType == ObjectTypes.OT_Drawing2D ||
                node.DeviceType == ObjectTypes.OT_Drawing2D_HSD ||
                node.DeviceType == ObjectTypes.OT_Drawing2D_HeadOperation ||
                node.DeviceType == ObjectTypes.OT_Drawing2D_RS ||
                node.DeviceType == ObjectTypes.OT_Drawing3D ||
                node.TreeType == TreeTypes.Drawing
            );

            // The tab switches synchronously here, and checking a radio runs its Checked handler
            // at once. So TreeRadioType already matches the new tab when the deferred actions
            // below run. Lists with a count other than 1 or 2 only get this tab switch and no
            // selection change.
            ApplyTreeTabByAddedNodes(ListnewNode);
            // 2. 分支1：单个新节点（原有逻辑）
            if (ListnewNode.Count == 1)
            {
                // 唯一节点
                var newNode = ListnewNode[0];

                // Background priority runs the action after pending layout work, so the tree can
                // create the container for the new node before FindTreeViewItemByNode looks for
                // it. If the container is still missing, only the focus step is skipped; the
                // selection and the view-model update still happen.
                DeviceTree.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    // 检查选中状态
                    if (hasDrawingNode && !newNode.IsCurrentSelected)
                    {
                        // When the single added node is a drawing node that the view model has not
                        // already marked as selected, the current selection is left untouched.
                        return;
                    }

                    // 1. 清空所有节点已选中状态和IsSelect属性（确保单选）
                    ClearSelectedNodes(_vm.DeviceCollection);

                    // 2. 选中当前新节点
                    newNode.IsCurrentSelected = true;
                    // IsSelect is set together with IsCurrentSelected; ClearSelectedNodes above
                    // resets only IsCurrentSelected, so IsSelect on other nodes keeps its value.
                    newNode.IsSelect = true;
                    // The new node becomes the range anchor, so a following range click extends
                    // from it.
                    _shiftAnchorNode = newNode;

                    // 3. 计算并滚动ScrollViewer到该节点位置
                    TreeViewItem targetTreeItem = FindTreeViewItemByNode(DeviceTree, newNode);
                    if (targetTreeItem != null)
                    {
                        // Focusing a TreeViewItem makes WPF select it, which can raise
                        // DeviceTree_SelectedItemChanged before ManualTriggerSelectedItemChanged
                        // passes the change to the view model.
                        targetTreeItem.Focus();
                    }
                    // oldNode is passed as null. The call sets _shiftAnchorNode to newNode again
                    // and hands both nodes to _vm.SelectedChanged.
                    ManualTriggerSelectedItemChanged(DeviceTree, null, newNode);

                }));
            }
            // 3. 分支2：两个新节点（正交新增）
            else if (ListnewNode.Count == 2)
            {
                // Both new nodes are selected, and the anchor depends on the current tab: the
                // first node for Layout (0), the second for System (1). On the Drawing tab (2), or
                // any other value, the anchor keeps its previous node, and that node is the one
                // focused and reported.
                DeviceTree.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    DeviceList3DSimulatorPageViewModel.TreeNodeViewModel itemOne = ListnewNode[0];
                    DeviceList3DSimulatorPageViewModel.TreeNodeViewModel itemSecond = ListnewNode[1];

                    // 清空已有选中状态
                    ClearSelectedNodes(_vm.DeviceCollection);

                    // 选中两个新节点
                    itemOne.IsCurrentSelected = true;
                    itemOne.IsSelect = true;
                    itemSecond.IsCurrentSelected = true;
                    itemSecond.IsSelect = true;

                    // 设置锚点
                    if (_vm.TreeRadioType == 0)
                    {
                        _shiftAnchorNode = itemOne;
                    }
                    else if (_vm.TreeRadioType == 1)
                    {
                        _shiftAnchorNode = itemSecond;
                    }

                    // 滚动到新节点
                    TreeViewItem targetTreeItem = FindTreeViewItemByNode(DeviceTree, _shiftAnchorNode);
                    if (targetTreeItem != null)
                    {
                        targetTreeItem.Focus();
                    }

                    // 触发选中变更
                    ManualTriggerSelectedItemChanged(DeviceTree, null, _shiftAnchorNode);
                }));
            }
        }

        /// <summary>
        /// 粘贴节点完成时更新
        /// </summary>
        /// <param name="ListnewNode"></param>
        private void OnPasteNodeAddedCompleted(DeviceList3DSimulatorPageViewModel.TreeNodeViewModel ListnewNode)
        {
            // Handles one pasted node. The whole update is deferred at Background priority so the
            // pasted node's container can be generated first.
            if (ListnewNode == null)
            {
                return;
            }
            DeviceTree.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                // 单个新节点
                var newNode = ListnewNode;
                // Anchor, focus and the view-model update come before the tab switch. If the radio
                // changes, its Checked handler recomputes visibility and TreeRadioType. It then
                // calls RefreshShiftAnchorByCurrentTab, which can replace the anchor set here with
                // the first selected node of the new tab.
                _shiftAnchorNode = newNode;
                TreeViewItem targetTreeItem = FindTreeViewItemByNode(DeviceTree, _shiftAnchorNode);
                if (targetTreeItem != null)
                {
                    targetTreeItem.Focus();
                }
                ManualTriggerSelectedItemChanged(DeviceTree, null, _shiftAnchorNode);
                // The tab follows the pasted node's TreeType: Drawing and System have their own
                // radios, and every other type, Global included, goes to Layout.
                if (ListnewNode.TreeType == TreeTypes.Drawing)
                {
                    this.Radio_Drawing.IsChecked = true;
                }
                else if (ListnewNode.TreeType == TreeTypes.System)
                {
                    this.Radio_System.IsChecked = true;
                }
                else
                {
                    this.Radio_Layout.IsChecked = true;
                }
                // isPaste is cleared last. While it is true, DeviceTree_SelectedItemChanged skips
                // _vm.UnSelectedNode, so the selection changes caused by the focus above keep the
                // selection that is already there.
                _vm.isPaste = false;
            }));

        }

        /// <summary>
        /// 当新增节点时切换阶层tree tap
        /// </summary>
        /// <param name="addedNodes">此次新增的树节点集合</param>
        private void ApplyTreeTabByAddedNodes(IEnumerable<DeviceList3DSimulatorPageViewModel.TreeNodeViewModel> addedNodes)
        {
            // The priority is fixed: any drawing node wins over balloon tips, and balloon tips win
            // over the default Layout tab. An empty sequence matches nothing and selects Layout.
            // Only a radio that was not yet checked runs its Checked handler.
            if (addedNodes == null)
            {
                return;
            }
            // 优先级：陈列面节点 → 系统图提示框节点 → 布局图
            bool hasDrawing = addedNodes.Any(node =>
                node.DeviceType == ObjectTypes.OT_Drawing2D ||
                node.DeviceType == ObjectTypes.OT_Drawing2D_HSD ||
                node.DeviceType == ObjectTypes.OT_Drawing2D_HeadOperation ||
                node.DeviceType == ObjectTypes.OT_Drawing2D_RS ||
                node.DeviceType == ObjectTypes.OT_Drawing3D ||
                node.TreeType == TreeTypes.Drawing
            );

            // Only the two balloon-tip device types count here; the collection type
            // OT_SystemBalloonTipCollcet does not switch the tab to System.
            bool hasSystemBalloonTip = addedNodes.Any(node =>
                node.DeviceType == ObjectTypes.OT_SystemBalloonTip ||
                node.DeviceType == ObjectTypes.OT_SystemBalloonTipPortrait);

            if (hasDrawing)
            {
                this.Radio_Drawing.IsChecked = true;
            }
            else if (hasSystemBalloonTip)
            {
                this.Radio_System.IsChecked = true;
            }
            else
            {
                this.Radio_Layout.IsChecked = true;
            }
        }
        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {

            // Teardown order: the view model is marked inactive first. Then a selection message
            // with null is sent on a thread-pool task that is not awaited, so Dispose returns
            // without waiting for it.
            _vm.IsActive = false;
            _ = Task.Run(() => CommunicationMsgManager.Default.GetMessage<SelectionObjectMsg>().SelectionObjectWpf(null, (result) => { }));
            // Only the top-level items of DeviceTree are cleared here, and items that are not tree
            // nodes are skipped. Nested nodes keep IsCurrentSelected, while the view model's
            // selection and the shared SelectElement list are emptied afterwards.
            for (int index = 0; index < DeviceTree.Items.Count; index++)
            {
                DeviceList3DSimulatorPageViewModel.TreeNodeViewModel item = DeviceTree.Items[index] as DeviceList3DSimulatorPageViewModel.TreeNodeViewModel;
                if (item != null)
                {
                    item.IsCurrentSelected = false;
                }
            }

            _vm.SetSelectedObjectsEmptyPage();
            MasterDataManager.Default.GetMultiControlObject().SelectElement.Clear();

        }
        /// <summary>
        /// 定位anchazNode 
        /// </summary>
        /// <param name="newAnchorNode"></param>
        private void UpdateShiftAnchorNodeHandler(DeviceList3DSimulatorPageViewModel.TreeNodeViewModel newAnchorNode)
        {
            // 仅更新锚点节点
            if (newAnchorNode != null)
            {
                // A null node changes nothing: the anchor, focus and layout all stay as they were.
                _shiftAnchorNode = newAnchorNode;
            }
            if (newAnchorNode != null)
            {
                // 按ObjectID查找UI Item并聚焦
                TreeViewItem targetItem = FindTreeViewItemByNode(DeviceTree, newAnchorNode);
                // The lookup only sees TreeViewItems that have already been generated. A node
                // inside a collapsed or virtualized branch therefore gets no focus and no layout
                // pass, though the anchor is still updated.
                targetItem?.Focus();
                if (targetItem is null)
                {
                    return;
                }
                // 更新布局，确保聚焦效果立即生效
                targetItem.UpdateLayout();
            }
        }
        #region 3d　tree
        /// <summary>
        /// Handles the MouseMove event of the DeviceTree control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        private void DeviceTree_MouseMove(object sender, MouseEventArgs e)
        {
            // A drag in the device tree starts only while the left button is held and isDragDrop
            // is set. DeviceTreeItem_MouseLeftButtonDown sets that flag on every press, and
            // DeviceTree_Drop clears it. The data passed is the TreeView's SelectedItem, and
            // DoDragDrop does not return until the drag ends.
            var treeView = sender as TreeView;
            if (treeView is not null && e.LeftButton == MouseButtonState.Pressed)
            {
                // 确保有选中的 item 再开始拖动
                if (treeView.SelectedItem is not null && isDragDrop)
                {
                    DragDrop.DoDragDrop(treeView, treeView.SelectedItem, DragDropEffects.Move);
                }
            }
        }
        /// <summary>
        /// Handles the Drop event of the DeviceTree control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.DragEventArgs"/> instance containing the event data.</param>
        private void DeviceTree_Drop(object sender, DragEventArgs e)
        {
            // A drop restores the arrow cursor and clears isDragDrop, so moving with the button
            // held does not start another drag until a new press.
            this.Cursor = System.Windows.Input.Cursors.Arrow;
            isDragDrop = false;
            DeviceList3DSimulatorPageViewModel.TreeNodeViewModel itemModel = GetTreeNodeViewModel(e.OriginalSource);
            if (itemModel == null)
                return;
        }
        /// <summary>
        /// 1.左键拖动
        /// Handles the MouseLeftButtonDown event of the DeviceTreeItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void DeviceTreeItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                isDragDrop = true;
                // strId and strTreeItemId remember the pressed node. TreeViewItem_PreviewDragOver
                // compares strId, so the dragged node never shows drop markers on itself. A press
                // outside any tree item resets both to empty.
                DeviceList3DSimulatorPageViewModel.TreeNodeViewModel itemModel = GetTreeNodeViewModel(e.OriginalSource);
                if (itemModel != null)
                {
                    strId = (itemModel.ObjectID);
                    strTreeItemId = (itemModel.TreeNodeId);
                }
                else
                {
                    strId = (string.Empty);
                    strTreeItemId = (string.Empty);
                }
            }
        }
        /// <summary>
        /// Handles the RequestBringIntoView event of the DeviceTree control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RequestBringIntoViewEventArgs"/> instance containing the event data.</param>
        // 取消滚动
        private void DeviceTree_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // Marking every RequestBringIntoView as handled stops it from travelling further up
            // from the tree. A focus or selection change in the tree therefore does not, by
            // itself, scroll ScrollHost or any other ancestor.
            e.Handled = true;
        }
        /// <summary>
        /// Gets the tree node view model.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>DeviceList3DSimulatorPageViewModel.TreeNodeViewModel.</returns>
        private DeviceList3DSimulatorPageViewModel.TreeNodeViewModel GetTreeNodeViewModel(object obj)
        {
            // Walks up the visual tree to the nearest TreeViewItem or TreeView. A non-visual
            // source makes GetParent throw, and null is returned. Reaching the TreeView itself,
            // as on its empty space, also returns null.
            while (!(obj is TreeViewItem || obj is TreeView))
            {
                try { obj = VisualTreeHelper.GetParent((DependencyObject)obj); } catch { obj = null; break; }
            }
            if (obj is not TreeViewItem) return null;
            return (DeviceList3DSimulatorPageViewModel.TreeNodeViewModel)((TreeViewItem)obj).DataContext;
        }
        /// <summary>
        /// 2.拖动到tree的鼠标事件设置阴影
        /// Handles the MouseLeave event of the TreeViewItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        private void TreeViewItem_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }
        /// <summary>
        /// Handles the PreviewDragOver event of the TreeViewItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DragEventArgs"/> instance containing the event data.</param>
        private void TreeViewItem_PreviewDragOver(object sender, DragEventArgs e)
        {
            // Drop markers split each item by height: a pointer within the top 10
            // device-independent pixels of the sender marks a sibling insert, anything lower marks
            // a child insert. For example, Y = 6 sets IsAddSibiling and Y = 25 sets IsAddSub. The
            // dragged node itself, matched by ObjectID against strId, gets no markers.
            DeviceList3DSimulatorPageViewModel.TreeNodeViewModel itemModel = GetTreeNodeViewModel(e.OriginalSource);
            if (itemModel is not null && itemModel.ObjectID != strId)
            {
                Point cp = e.GetPosition(sender as IInputElement);
                double height = double.Parse(sender.GetType().GetProperty("ActualHeight").GetValue(sender).ToString());
                if (cp.Y < 10)
                {
                    itemModel.IsAddSibiling = true;
                    itemModel.IsAddSub = false;
                }
                else
                {
                    itemModel.IsAddSibiling = false;
                    itemModel.IsAddSub = true;
                }
            }
        }
        /// <summary>
        /// Handles the PreviewDragLeave event of the TreeViewItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DragEventArgs"/> instance containing the event data.</param>
        private void TreeViewItem_PreviewDragLeave(object sender, DragEventArgs e)
        {
            // Leaving an item clears both markers on the node under the pointer, so only the item
            // being hovered shows one.
            setTreeItemEndDrop(e.OriginalSource);
        }
        /// <summary>
        /// Handles the PreviewDrop event of the TreeViewItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DragEventArgs"/> instance containing the event data.</param>
        private void TreeViewItem_PreviewDrop(object sender, DragEventArgs e)
        {
            // The markers are cleared in the tunnelling PreviewDrop phase, before any Drop handler
            // such as DeviceTree_Drop runs.
            setTreeItemEndDrop(e.OriginalSource);
        }
        /// <summary>
        /// 右键复制
        /// Handles the Click event of the TreeViewItemCopyClick control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void TreeViewItemCopyClick(object sender, RoutedEventArgs e)
        {
            // Each tree context-menu handler passes only the MenuItem's CommandParameter to the
            // matching view-model command. A sender that is not a MenuItem is reported and
            // ignored.
            MenuItem menuItem = sender as MenuItem;
            if (menuItem == null)
            {
                DebugInfo.ReportError("menuItem is null");
                return;
            }
            _vm.TreeViewItemCopyClickCommand.Execute(menuItem.CommandParameter);
        }
        /// <summary>
        /// 右键粘贴
        /// Handles the Click event of the TreeViewItemPasteClick control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void TreeViewItemPasteClick(object sender, RoutedEventArgs e)
        {

            MenuItem menuItem = sender as MenuItem;
            if (menuItem == null)
            {
                DebugInfo.ReportError("menuItem is null");
                return;
            }

            _vm.TreeViewItemPasteClickCommand.Execute(menuItem.CommandParameter);

        }
        /// <summary>
        /// 右键delete
        /// Handles the Click event of the TreeViewItemDeleteClick control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void TreeViewItemDeleteClick(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem == null)
            {
                DebugInfo.ReportError("menuItem is null");
                return;
            }
            // IsDelete is raised before the delete command runs. DeviceTree_SelectedItemChanged
            // reads it to send a selection that lands on a balloon-tip collection to the stage
            // node, and then clears it. It therefore acts as a one-shot flag for the selection
            // change that the delete causes.
            _vm.IsDelete = true;
            _vm.TreeViewItemDeleteClickCommand.Execute(menuItem.CommandParameter);
        }
        /// <summary>
        /// 右键重命名
        /// Handles the Click event of the TreeViewItemRenameClick control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void TreeViewItemRenameClick(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem == null)
            {
                DebugInfo.ReportError("menuItem is null");
                return;
            }
            _vm.TreeViewItemRenameClickCommand.Execute(menuItem.CommandParameter);
        }
        /// <summary>
        /// Sets the tree item end drop.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void setTreeItemEndDrop(object obj)
        {
            // Both drop markers are reset on the node found from the event source; a source
            // outside any TreeViewItem changes nothing.
            DeviceList3DSimulatorPageViewModel.TreeNodeViewModel itemModel = GetTreeNodeViewModel(obj);
            if (itemModel is not null)
            {
                itemModel.IsAddSibiling = false;
                itemModel.IsAddSub = false;
            }
        }
        /// <summary>
        /// 修改阶层名
        /// Handles the Click event of the RenameMenuItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void RenameMenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            // Unlike the tree-item menus, the scene rename command gets the MenuItem itself, not
            // its CommandParameter; DeleteMenuItem_Click does the same for the delete command.
            _vm.ReSceneNameCommand.Execute(menuItem);
        }
        /// <summary>
        /// 删除阶层场景
        /// Handles the Click event of the DeleteMenuItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void DeleteMenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            _vm.DeleteSceneCommand.Execute(menuItem);
        }
        #endregion
        #region 2D场景增加菜单
        /// <summary>
        /// Handles the Click event of the Button control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The named DeivceTree element is expanded before the add menu opens. The menu is the
            // button's ContextMenu, opened here in code rather than by a right click.
            DeivceTree.IsExpanded = true;
            var button = sender as Wpf.Ui.Controls.Button;
            if (button == null)
            {
                DebugInfo.ReportError("button is null");
                return;
            }
            button.ContextMenu.IsOpen = true;
        }
        /// <summary>
        /// 解决菜单弹出后无法恢复绕视角操作问题
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItem_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            // Only the WindowsFocusService implementation has SetIsMenu. If the registered service
            // is some other IWindowsFocusService type, the cast yields null and the flag is left
            // unchanged. Opening a submenu sets the flag.
            var service = App.GetService<IWindowsFocusService>() as WindowsFocusService;
            if (service != null)
            {
                service.SetIsMenu(true);
            }
        }
        /// <summary>
        /// 解决菜单弹出后无法恢复绕视角操作问题
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItem_SubmenuClosed(object sender, RoutedEventArgs e)
        {
            // Counterpart of MenuItem_SubmenuOpened: closing the submenu clears the menu flag that
            // opening it set.
            var service = App.GetService<IWindowsFocusService>() as WindowsFocusService;
            if (service != null)
            {
                service.SetIsMenu(false);
            }
        }
        /// <summary>
        /// Handles the Click event of the MenuItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            Wpf.Ui.Controls.MenuItem menuItem = sender as Wpf.Ui.Controls.MenuItem;
            if (menuItem == null)
            {
                DebugInfo.ReportError("menuItem is null");
                return;
            }
            // The add-menu entries are Wpf.Ui MenuItems, not standard ones; any other sender is
            // reported, and otherwise the CommandParameter goes to MenuItemClickCommand.
            _vm.MenuItemClickCommand.Execute(menuItem.CommandParameter);
        }
        #endregion
        #region 场景tree
        /// <summary>
        /// 捕获鼠标按下事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listLstView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // 记录鼠标按下位置
            _clickPosition = e.GetPosition(this);

            // 获取鼠标按下的ListView
            ListView listView = sender as ListView;

            // 获取鼠标按下的ListViewItem
            draggedItem = GetDataObject(e.GetPosition(listView));

            // The press point is stored relative to the page, so ListView_PreviewMouseMove
            // measures movement in the same coordinates. The item is found by hit-testing at the
            // press. A press on empty space leaves SelectSceneItem as it was and sets draggedItem
            // to null, so no drag can start.
            if (draggedItem != null)
            {
                _vm.SelectSceneItem = draggedItem;
            }

            // Scrolls to SelectSceneItem after every press, whether or not the selection changed.
            listLstView.ScrollIntoView(_vm.SelectSceneItem);
        }
        /// <summary>
        /// 捕获鼠标移动事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListView_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // 判断鼠标左键是否按下 
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // 获取当前鼠标位置
                Point currentPosition = e.GetPosition(this);
                // 计算鼠标位置变化
                double distance = Math.Sqrt(Math.Pow(currentPosition.X - _clickPosition.X, 2) + Math.Pow(currentPosition.Y - _clickPosition.Y, 2));
                // 判断鼠标位置变化是否超过阈值
                if (distance > _moveThreshold)
                {
                    // 获取ListView
                    ListView listView = sender as ListView;

                    // 获取ListViewItem
                    if (draggedItem != null)
                    {
                        // A drag starts once the straight-line distance from the press point
                        // exceeds _moveThreshold (50). A press at (0,0) with a move to (30,40)
                        // gives exactly 50 and does nothing; a move to (30,41) gives about 50.6
                        // and starts the drag. The item is selected again before DoDragDrop, which
                        // blocks until the drop or cancel.
                        _vm.SelectSceneItem = draggedItem;
                        // 拖拽开始
                        DragDrop.DoDragDrop(listView, draggedItem, DragDropEffects.Move);
                    }
                }
            }
        }
        /// <summary>
        /// 鼠标松开拖动事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListView_Drop(object sender, DragEventArgs e)
        {
            // 获取ListView
            ListView listView = sender as ListView;
            // 获取被拖动的ListViewItem对应的数据项
            DeviceList3DSimulatorPageViewModel.SceneItem droppedItem = e.Data.GetData(typeof(DeviceList3DSimulatorPageViewModel.SceneItem)) as DeviceList3DSimulatorPageViewModel.SceneItem;
            // A reorder moves the item in two lists kept at matching indexes: the ListView's
            // ItemsSource and MasterDataManager.Default.ScenceItemImageList. targetIndex comes
            // from the item under the pointer before removal. With [A,B,C], dropping A on C gives
            // 2, removal leaves [B,C], and the insert yields [B,C,A]. Dropping C on A gives 0 and
            // yields [C,A,B]. A drop outside any item gives -1 and changes nothing.
            if (listView != null)
            {
                // 获取目标位置的索引
                int targetIndex = GetTargetIndex(e.GetPosition(listView), listView);

                if (droppedItem != null && targetIndex >= 0)
                {
                    // The image entry is matched by ObjId against the scene item's Id, then
                    // removed and reinserted at the same targetIndex as the scene item.
                    SceneItemObject item = MasterDataManager.Default.ScenceItemImageList.FirstOrDefault(x => x.ObjId == droppedItem.Id);
                    // 获取ListView的数据源集合
                    if (listView.ItemsSource is not IList<DeviceList3DSimulatorPageViewModel.SceneItem> items)
                    {
                        DebugInfo.ReportError("items is null");
                        return;
                    }
                    // 删除被拖动的ListViewItem对应的数据项
                    items.Remove(droppedItem);
                    MasterDataManager.Default.ScenceItemImageList.Remove(item);
                    // 将被拖动的ListViewItem对应的数据项插入到目标位置的索引处
                    items.Insert(targetIndex, droppedItem);
                    MasterDataManager.Default.ScenceItemImageList.Insert(targetIndex, item);
                    // 设置被拖动的ListViewItem对应的数据项为选中项
                    listView.SelectedIndex = targetIndex;
                    // Clearing draggedItem ends the drag state, so the next drag needs a fresh
                    // press over an item.
                    draggedItem = null;
                }
            }
        }

        /// <summary>
        /// 通过坐标获取ListView的项数据源对象
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        private DeviceList3DSimulatorPageViewModel.SceneItem GetDataObject(Point position)
        {
            // Always hit-tests listLstView, whatever list the caller used for the point, so the
            // point must be relative to that list. The hit element is walked up to its
            // ListViewItem container and mapped back to its data item. The result is null when no
            // container lies above the hit element.
            ListView listView = listLstView;

            var element = listView.InputHitTest(position) as UIElement;
            var visual = VisualUpwardSearch(element);
            if (visual is not ListViewItem)
            {
                return null;
            }

            return listView.ItemContainerGenerator.ItemFromContainer(visual) as DeviceList3DSimulatorPageViewModel.SceneItem;
        }

        /// <summary>
        /// 获取目标索引
        /// </summary>
        /// <param name="position"></param>
        /// <param name="listView"></param>
        /// <returns></returns>
        private int GetTargetIndex(Point position, ListView listView)
        {
            // Same hit test as GetDataObject, but it returns the container's index among the
            // items, or -1 when the point is not over an item.
            var element = listView.InputHitTest(position) as UIElement;
            var visual = VisualUpwardSearch(element);
            if (visual != null && visual is ListViewItem item)
            {
                return listView.ItemContainerGenerator.IndexFromContainer(visual);
            }

            return -1;
        }
        /// <summary>
        /// 向上查找
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        private UIElement VisualUpwardSearch(UIElement element)
        {
            // 向上查找指定类型的父元素
            while (element != null)
            {
                // 判断当前元素是否为指定类型
                if (element is ListViewItem)
                {
                    break;
                }
                else
                {
                    // Climbs visual parents until it reaches a ListViewItem. Passing the root
                    // yields null, and a parent that is not a UIElement also ends the walk with
                    // null, because the as cast gives null.
                    element = VisualTreeHelper.GetParent(element) as UIElement;
                }
            }
            return element as ListViewItem;
        }
        /// <summary>
        /// ListView 选项改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listLstView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        /// <summary>
        /// 切换滚动条状态
        /// </summary>
        private void ChangeScrollVerticalOffset()
        {
            // 获取ScrollViewer实例
            ListViewAutomationPeer svap = new ListViewAutomationPeer(listLstView);
            // The ScrollViewer is reached through the ListView's automation peer: the Scroll
            // pattern is a ScrollViewerAutomationPeer, whose Owner is the ScrollViewer. Without
            // that pattern the error is reported and nothing scrolls.
            if (svap.GetPattern(PatternInterface.Scroll) is not ScrollViewerAutomationPeer scrollViewerAutomationPeer)
            {
                DebugInfo.ReportError("svap is null");
                return;
            }

            if (scrollViewerAutomationPeer.Owner is ScrollViewer scrollViewer)
            {
                int id = listLstView.SelectedIndex;
                // SelectedIndex is passed unchanged as the vertical offset.
                scrollViewer.ScrollToVerticalOffset(id);
            }
        }
        #endregion

        #region 右键显示隐藏，锁定，删除
        /// <summary>
        /// Handles the Click event of the TreeViewItemShowHideClick control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void TreeViewItemShowHideClick(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem == null)
            {
                DebugInfo.ReportError("menuItem is null");
                return;
            }

            _vm.TreeViewItemShowHideClickCommand.Execute(menuItem.CommandParameter);

        }
        /// <summary>
        /// Handles the Click event of the TreeViewItemLockClick control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void TreeViewItemLockClick(object sender, RoutedEventArgs e)
        {

            MenuItem menuItem = sender as MenuItem;
            if (menuItem == null)
            {
                DebugInfo.ReportError("menuItem is null");
                return;
            }

            _vm.TreeViewItemLockClickCommand.Execute(menuItem.CommandParameter);
        }
        #endregion
        #region Scrollviewer滚动
        /// <summary>
        /// Handles the PreviewMouseWheel event of the ScrollViewer control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseWheelEventArgs"/> instance containing the event data.</param>
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A sender that is not a ScrollViewer is reported, and the wheel event passes through
            // untouched.
            if (sender as ScrollViewer is not ScrollViewer scrollViewer) { DebugInfo.ReportError("innerScrollViewer is null"); return; }
            //判断内部的Scrollviewer的可滚动长度
            double currentOffset = scrollViewer.VerticalOffset;
            double scrollMax = scrollViewer.ScrollableHeight;
            bool isScrollingUpAtTop = e.Delta > 0 && currentOffset <= 0;                 // 情况1：内层向上滚动，且已滚到顶部
            bool isScrollingDownAtBottom = e.Delta < 0 && currentOffset >= scrollMax;    // 情况2：内层向下滚动，且已滚到底部
            // The wheel goes to the outer ScrollHost only when the inner viewer cannot move: it
            // has nothing to scroll, it is at the top while scrolling up (positive Delta), or it
            // is at the bottom while scrolling down.
            if (scrollMax == 0 || isScrollingUpAtTop || isScrollingDownAtBottom)
            {
                // 增加判断：确认外层ScrollViewer还能滚动，才处理
                // 外层ScrollViewer：外层的ScrollViewer 
                double scrollOffset = e.Delta < 0 ? 1 : -1;
                // Only the sign of Delta matters: Delta -120 moves ScrollHost down 40 pixels, and
                // Delta +240 moves it up only 40. At ScrollHost offset 200, an upward notch gives
                // 160. The event is then marked handled so the inner viewer does not react as
                // well.
                ScrollHost.ScrollToVerticalOffset(ScrollHost.VerticalOffset + scrollOffset * 40);
                // 标记事件已处理，停止透传
                e.Handled = true;
            }
        }

        /// <summary>
        /// 鼠标滚轮，list的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // In the scene list the wheel goes to ScrollHost only when the list itself has no
            // scrollable height. The event is not marked handled, so the list still receives it.
            ListView lstView = sender as ListView;
            // 获取ScrollViewer实例
            ListViewAutomationPeer svap = new ListViewAutomationPeer(lstView);
            if (svap.GetPattern(PatternInterface.Scroll) is not ScrollViewerAutomationPeer scrollViewerAutomationPeer)
            {
                DebugInfo.ReportError("svap is null");
                return;
            }
            if (scrollViewerAutomationPeer.Owner is ScrollViewer scrollViewer)
            {
                if (scrollViewer.ScrollableHeight == 0)
                {
                    // 计算外层ScrollViewer应滚动的距离（可按实际需求调整系数）
                    double scrollOffset = e.Delta < 0 ? 1 : -1;
                    // One notch moves ScrollHost 40 pixels, up or down by the sign of Delta alone.
                    ScrollHost.ScrollToVerticalOffset(ScrollHost.VerticalOffset + scrollOffset * 40);
                }
            }
        }
        #endregion
        /// <summary>
        /// 鼠标双击 list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listLstView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Clearing draggedItem stops the mouse movement after a double click from starting a
            // drag. The sender list is then handed to _vm.SceneSelectionChanged.
            draggedItem = null;
            _vm.SceneSelectionChanged(sender);
        }

        /// <summary>
        /// 右键按键打开时将3D增加有模态阻挡
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContextMenu_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The menu flag is raised whenever the context menu is open. On close it is cleared
            // only if CommonGlobal.IsContextMenuWith3D is true; otherwise it stays set.
            var service = App.GetService<IWindowsFocusService>() as WindowsFocusService;
            if (sender is ContextMenu contextMenu && contextMenu.IsOpen)
            {
                // 关键：这里设置系统图右键标识，阻止后续的联动!
                service?.SetIsMenu(true);
            }
            else
            {
                if (CommonGlobal.IsContextMenuWith3D)
                {
                    service?.SetIsMenu(false);
                }
            }
        }      // 有模态
        /// <summary>
        /// 右键菜单操作支持
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void optMenu_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Same open and close handling as ContextMenu_IsVisibleChanged, with one addition on
            // close when IsContextMenuWith3D is true. A pairing click recorded in
            // _vm.IsPairingClick runs once through PairingClick(true, "") and the flag is reset,
            // so the pairing happens after the menu has closed.
            WindowsFocusService? service = App.GetService<IWindowsFocusService>() as WindowsFocusService;
            if (sender is ContextMenu contextMenu && contextMenu.IsOpen)
            {
                // 关键：这里设置系统图右键标识，阻止后续的联动!
                service?.SetIsMenu(true);
            }
            else
            {
                if (CommonGlobal.IsContextMenuWith3D)
                {
                    service?.SetIsMenu(false);
                    // 点击配对
                    if (_vm.IsPairingClick)
                    {
                        _vm.PairingClick(true, "");
                        _vm.IsPairingClick = false;
                    }
                }
            }
        }        // 有模态

        #region 配对，checkbox，radio处理
        /// <summary>
        /// 右键配对
        /// Handles the Click event of the TreeViewItemPairingClick control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void TreeViewItemPairingClick(object sender, RoutedEventArgs e)
        {
            // A sender that is not a MenuItem is reported and ignored. Otherwise the
            // CommandParameter goes to the pairing command; TreeViewItemUnpairingClick does the
            // same for unpairing.
            MenuItem menuItem = sender as MenuItem;
            if (menuItem == null)
            {
                DebugInfo.ReportError("svap is null");
                return;
            }

            _vm.TreeViewItemPairingClickCommand.Execute(menuItem.CommandParameter);
        }
        /// <summary>
        /// 右键取消配对
        /// Handles the Click event of the TreeViewItemUnpairingClick control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void TreeViewItemUnpairingClick(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem == null)
            {
                DebugInfo.ReportError("svap is null");
                return;
            }

            _vm.TreeViewItemUnPairingClickCommand.Execute(menuItem.CommandParameter);
        }
        /// <summary>
        /// 树点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeviceTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The TreeView's own selection change is ignored while either the Select or the
            // MultipleSelect combination is held, because DeviceTree_PreviewMouseDown has already
            // applied those clicks. It is also ignored while _vm.IsNotDelete is set.
            var unityModifiers = KeyShortcutUtils.GetInputCombinationByInputActionTypes(InputActionTypes.Select);
            var unityModifierCombination = KeyShortcutUtils.GetInputCombinationByInputActionTypes(InputActionTypes.MultipleSelect);
            bool singleIsPressed = _vm.AreUnityModifiersPressed(unityModifiers);
            bool multiIsPressed = _vm.AreUnityModifiersPressed(unityModifierCombination);
            if (singleIsPressed || multiIsPressed || _vm.IsNotDelete)
            {
                return;
            }

            var tempTreoNode = e.NewValue as DeviceList3DSimulatorPageViewModel.TreeNodeViewModel;
            if (tempTreoNode != null)
            {
                // Since && binds tighter than ||, the !_vm.IsDelete test applies only to the
                // OT_SystemBalloonTipCollcet comparison. The four drawing group types always stop
                // here, while a balloon-tip collection stops here only outside a delete.
                if (tempTreoNode == null || tempTreoNode.DeviceType == ObjectTypes.OT_Drawing2D_HSD || tempTreoNode.DeviceType == ObjectTypes.OT_Drawing2D_HeadOperation
                    || tempTreoNode.DeviceType == ObjectTypes.OT_Drawing3D || tempTreoNode.DeviceType == ObjectTypes.OT_Drawing2D_RS ||
                    tempTreoNode.DeviceType == ObjectTypes.OT_SystemBalloonTipCollcet && !_vm.IsDelete)
                {
                    return;
                }
            }
            // HasSecondLevel is set by DeviceTree_PreviewMouseDown when the press hit an expander
            // ToggleButton. Such a selection change is skipped, and a pending IsDelete is cleared
            // so it does not carry over.
            if (_vm.HasSecondLevel)
            {
                if (_vm.IsDelete)
                {
                    _vm.IsDelete = false;
                }
                return;
            }

            // 若非粘贴则进行单选
            if (!_vm.isPaste)
            {
                // Outside a paste, the view model's selection is reset first, so the node below
                // becomes the only selection; during a paste the existing selection is kept.
                _vm.UnSelectedNode();
            }

            DeviceList3DSimulatorPageViewModel.TreeNodeViewModel node = e.NewValue as DeviceList3DSimulatorPageViewModel.TreeNodeViewModel;
            if (node is not null)
            {
                if (node.DeviceType == ObjectTypes.OT_SystemBalloonTipCollcet && _vm.IsDelete)
                {
                    // During a delete, a selection that lands on a balloon-tip collection is sent
                    // to the first stage node in DeviceCollection, searching the top level only.
                    // If there is no stage node there, the collection node itself is used.
                    var systemBalloonTipNode = _vm.DeviceCollection.FirstOrDefault(x => x.DeviceType == ObjectTypes.OT_DrawingMucha3DObjectCollect);
                    if (systemBalloonTipNode != null)
                    {
                        node = systemBalloonTipNode;
                    }
                }
                if (node.DeviceType == ObjectTypes.OT_DrawingMucha3DObjectCollect && _vm.IsDelete)
                {
                    _shiftAnchorNode = node;
                    // Only in the delete case does the stage node become the anchor and get passed
                    // to the view model here. The ordinary path below marks IsCurrentSelected
                    // without calling ManualTriggerSelectedItemChanged.
                    ManualTriggerSelectedItemChanged(DeviceTree, null, node);
                }
                node.IsCurrentSelected = true;

                if (node.DeviceType != ObjectTypes.OT_Drawing2D)
                {
                    // OT_Drawing2D nodes are not mirrored to same-ID nodes; all others are, under
                    // the tab rules in SameIdSelectedNodes.
                    SameIdSelectedNodes(_vm.DeviceCollection, node.ObjectID);
                }


            }
            if (_vm.IsDelete)
            {
                // IsDelete is cleared on every path that reaches here, so it affects only one
                // selection change.
                _vm.IsDelete = false;
            }
        }
        /// <summary>
        /// 单击，多选支持
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeviceTree_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {


            #region 空间判断
            // This handler runs in the tunnelling phase, before the TreeView changes its own
            // selection, and applies the selection rules for presses of any mouse button.
            // HasSecondLevel is reset on every press and set again only for expander clicks.
            if (sender is not TreeView tree)
                return;

            var source = e.OriginalSource as DependencyObject;

            // 默认不是二级点击
            _vm.HasSecondLevel = false;

            // 找最近的 TreeViewItem
            var treeListItem = FindTreeViewItem(e.OriginalSource as DependencyObject);
            // Presses outside any TreeViewItem, or on an item whose DataContext is not a tree
            // node, change nothing.
            if (treeListItem == null) return;

            // 获取对应的 DataContext
            DeviceList3DSimulatorPageViewModel.TreeNodeViewModel nodeModel = treeListItem.DataContext as DeviceList3DSimulatorPageViewModel.TreeNodeViewModel;
            if (nodeModel == null) return;

            // 查找所有父节点，判断是否点到 ToggleButton
            while (source != null)
            {
                // The walk starts at the original source and goes up the visual tree; a
                // ToggleButton on the way means the press hit an expander, not the item body.
                if (source is ToggleButton)
                {
                    _vm.HasSecondLevel = true;
                    var treeViewItem = FindTreeViewItem(e.OriginalSource as DependencyObject);
                    if (treeViewItem == null) return;

                    // An expander click never changes the selection. When exactly one node is in
                    // _vm.ListSelected and the expanded item or any of its descendants is
                    // selected, the view model is refreshed with that node.
                    DeviceList3DSimulatorPageViewModel.TreeNodeViewModel node = treeViewItem.DataContext as DeviceList3DSimulatorPageViewModel.TreeNodeViewModel;

                    // TreeViewItem 折叠虚集合（摄像头为 expander ）
                    if (_vm.ListSelected.Count == 1 && HasSelectedNode(node))
                        ManualTriggerSelectedItemChanged(tree, node, node);

                    return; //点在展开按钮，跳过选中逻辑
                }

                source = VisualTreeHelper.GetParent(source);
            }

            #endregion
            #region 单选处理逻辑
            // Both modifier states come from KeyShortcutUtils for the Select and MultipleSelect
            // actions and are read through the view model. A range needs the MultipleSelect
            // combination and a non-null anchor. Without an anchor, the press falls through to the
            // Select toggle branch or, if that is not held either, to a plain click.
            var unityModifiers = KeyShortcutUtils.GetInputCombinationByInputActionTypes(InputActionTypes.Select);
            var unityModifierCombination = KeyShortcutUtils.GetInputCombinationByInputActionTypes(InputActionTypes.MultipleSelect);
            bool singleIsPressed = _vm.AreUnityModifiersPressed(unityModifiers);      // 按下了Ctrl+Alt　
            bool multiIsPressed = _vm.AreUnityModifiersPressed(unityModifierCombination);      // 按下了Ctrl+Shift　
            // 场景继续按下Shift作为白板场景伸缩操作
            if (multiIsPressed && _shiftAnchorNode is not null)
            {
                // The stage node and Global nodes are never taken into a range. GetAllTreeNodes
                // filters out the stage node and the tab filter below drops Global nodes, so an
                // anchor or a click on one could not be indexed anyway; leaving early keeps the
                // current selection as it is.
                if (_shiftAnchorNode!.DeviceType == ObjectTypes.OT_DrawingMucha3DObjectCollect || nodeModel.DeviceType == ObjectTypes.OT_DrawingMucha3DObjectCollect
                    || _shiftAnchorNode.TreeType == TreeTypes.Global || nodeModel.TreeType == TreeTypes.Global)
                {
                    return;
                }
                // 2. 清空所有现有选中状态
                ClearSelectedNodes(_vm.DeviceCollection, ClearNodeRule.NonStageOnly);

                // 3. 获取全局平铺的同类型节点集合（无diff，多级连续）
                var flatSameTypeNodes = GetAllTreeNodes()
                    .Where(n =>
                    {
                        // The range runs over GetAllTreeNodes, a pre-order flattening without the
                        // stage node and its subtree, filtered to the current tab. A TreeRadioType
                        // outside 0 to 2 yields an empty list, so the membership check below
                        // returns early.
                        return _vm.TreeRadioType switch
                        {
                            0 => n.TreeType == TreeTypes.Layout,
                            1 => n.TreeType == TreeTypes.System,
                            2 => n.TreeType == TreeTypes.Drawing,
                            _ => false // 兜底分支：TreeRadioType值异常时返回false
                        };
                    })
                    .ToList();

                // 4. 校验锚点+新选中点是否同类型，避免跨类型多选
                if (!flatSameTypeNodes.Contains(_shiftAnchorNode) || !flatSameTypeNodes.Contains(nodeModel))
                {
                    // When the anchor or the clicked node is not in the current tab's list, the
                    // selection cleared above (all but the stage node) stays cleared; only the
                    // sort switch is refreshed.
                    _vm.SortIsEnabled = !IsMixedLevelSelected();// 刷新排序开关状态
                    return;
                }

                // 5. 查找锚点和新选中点的索引
                int anchorIndex = flatSameTypeNodes.IndexOf(_shiftAnchorNode);
                int newSelectIndex = flatSameTypeNodes.IndexOf(nodeModel);

                if (anchorIndex >= 0 && newSelectIndex >= 0)
                {
                    // selectedCount enforces _maxSelectCount. With the default of -1 the limit
                    // test is never true, so the whole range is taken.
                    int selectedCount = 0;

                    // 6. 按平铺顺序选中连续范围（支持正向/反向）
                    if (newSelectIndex >= anchorIndex)
                    {
                        // 正向连续选中（锚点 → 新选中点）
                        for (int i = anchorIndex; i <= newSelectIndex; i++)
                        {
                            // Ranges are inclusive and run from the anchor. With a flat list
                            // [A,B,C,D], anchor B and a click on D select B, C, D; anchor D and a
                            // click on B use the reverse loop and select D, C, B. With a positive
                            // limit, the nodes nearest the anchor are kept.
                            var node = flatSameTypeNodes[i];
                            bool isTypeMatch = false;
                            if (_vm.TreeRadioType == 0)
                            {
                                isTypeMatch = node.TreeType == TreeTypes.Layout;
                            }
                            else if (_vm.TreeRadioType == 1)
                            {
                                isTypeMatch = node.TreeType == TreeTypes.System;
                            }
                            else if (_vm.TreeRadioType == 2)
                            {
                                isTypeMatch = node.TreeType == TreeTypes.Drawing;
                            }
                            if (isTypeMatch)
                            {
                                if (_maxSelectCount > 0 && selectedCount >= _maxSelectCount)
                                    break;

                                node.IsCurrentSelected = true;
                                // Same-ID mirroring is skipped on the Drawing tab;
                                // SameIdSelectedNodes would also return at once for tab 2.
                                if (_vm.TreeRadioType != 2)
                                {
                                    SameIdSelectedNodes(_vm.DeviceCollection, node.ObjectID);
                                }
                                selectedCount++;
                                // Group nodes (balloon-tip collections and the four drawing group
                                // types) also select their whole subtree. Those children do not
                                // count against the limit, since only range nodes increase
                                // selectedCount.
                                if (node.DeviceType == ObjectTypes.OT_SystemBalloonTipCollcet ||
                               node.DeviceType == ObjectTypes.OT_Drawing2D_HSD ||
                               node.DeviceType == ObjectTypes.OT_Drawing2D_HeadOperation ||
                               node.DeviceType == ObjectTypes.OT_Drawing2D_RS ||
                               node.DeviceType == ObjectTypes.OT_Drawing3D)
                                {
                                    SelectAllChildNodes(node);
                                }
                            }
                        }
                    }
                    else
                    {
                        // 反向连续选中（锚点 → 新选中点）
                        for (int i = anchorIndex; i >= newSelectIndex; i--)
                        {
                            // Mirror of the forward loop, walking from the anchor index down to
                            // the clicked index with the same checks.
                            var node = flatSameTypeNodes[i];
                            bool isTypeMatch = false;
                            if (_vm.TreeRadioType == 0)
                            {
                                isTypeMatch = node.TreeType == TreeTypes.Layout;
                            }
                            else if (_vm.TreeRadioType == 1)
                            {
                                isTypeMatch = node.TreeType == TreeTypes.System;
                            }
                            else if (_vm.TreeRadioType == 2)
                            {
                                isTypeMatch = node.TreeType == TreeTypes.Drawing;
                            }
                            if (isTypeMatch)
                            {
                                if (_maxSelectCount > 0 && selectedCount >= _maxSelectCount)
                                    break;

                                node.IsCurrentSelected = true;
                                if (_vm.TreeRadioType != 2)
                                {
                                    SameIdSelectedNodes(_vm.DeviceCollection, node.ObjectID);
                                }
                                selectedCount++;
                                if (node.DeviceType == ObjectTypes.OT_SystemBalloonTipCollcet ||
                                node.DeviceType == ObjectTypes.OT_Drawing2D_HSD ||
                                node.DeviceType == ObjectTypes.OT_Drawing2D_HeadOperation ||
                                node.DeviceType == ObjectTypes.OT_Drawing2D_RS ||
                                node.DeviceType == ObjectTypes.OT_Drawing3D)
                                {
                                    SelectAllChildNodes(node);
                                }
                            }
                        }
                    }

                    // ManualTriggerSelectedItemChanged sets _shiftAnchorNode to nodeModel, so the
                    // anchor moves to the clicked node and the next range click starts from there.
                    ManualTriggerSelectedItemChanged(tree, _shiftAnchorNode, nodeModel);
                }
                // SortIsEnabled is the negation of IsMixedLevelSelected and is refreshed after
                // every branch that changes the selection.
                _vm.SortIsEnabled = !IsMixedLevelSelected();// 刷新排序开关状态
            }
            else if (singleIsPressed)
            {
                // Toggle clicks never touch the stage node, and they do nothing while the anchor
                // is the stage node.
                if ((_shiftAnchorNode is not null && _shiftAnchorNode.DeviceType == ObjectTypes.OT_DrawingMucha3DObjectCollect)
                    || nodeModel.DeviceType == ObjectTypes.OT_DrawingMucha3DObjectCollect)
                {
                    return;
                }
                // 如果当前节点已经被选择则取消选中
                if (nodeModel.IsCurrentSelected)
                {
                    // -------------几种特殊的情况
                    // 1.第一种若点击block烟道数据时，其父集合已被选中
                    var parentCollection = FindDirectParentCollection(_vm.DeviceCollection, nodeModel);
                    // FindDirectParentCollection checks only top-level balloon-tip collections and
                    // their direct children. When that parent is selected, the child cannot be
                    // toggled off on its own.
                    if (parentCollection != null && parentCollection.IsCurrentSelected)
                    {
                        return;//阻止反选
                    }

                    // 2.若当前只有该烟道集合被选择时
                    bool onlySelected;
                    if (nodeModel.DeviceType == ObjectTypes.OT_SystemBalloonTipCollcet)
                    {
                        // Toggling off is refused when it would leave nothing else selected. For a
                        // collection, that means every selected node lies inside its own subtree;
                        // for any other node, that no other flattened node is selected. The stage
                        // node is not in the flattened list, so a selected stage node does not
                        // count.
                        onlySelected = IsOnlyCurrentCollectionSelected(nodeModel);
                    }
                    else
                    {
                        var flatSameTypeNodes = GetAllTreeNodes();
                        onlySelected = !flatSameTypeNodes.Any(n => n != nodeModel && n.IsCurrentSelected);
                    }

                    if (onlySelected)
                    {
                        return;//阻止反选
                    }

                    // Deselection is mirrored to same-ID nodes, and a collection also clears every
                    // descendant and their same-ID nodes. ManualTriggerSelectedItemChanged then
                    // makes the deselected node the anchor.
                    nodeModel.IsCurrentSelected = false;
                    SameIdSelectedNodes(_vm.DeviceCollection, nodeModel.ObjectID, false);
                    if (nodeModel.DeviceType == ObjectTypes.OT_SystemBalloonTipCollcet)
                    {
                        UnSelectAllChildNodes(nodeModel);
                    }
                    ManualTriggerSelectedItemChanged(tree, _shiftAnchorNode, nodeModel);
                    _vm.SortIsEnabled = !IsMixedLevelSelected();// 刷新排序开关状态
                }
                else
                {
                    // 检查是否已达到最大选中数量限制
                    int currentSelectedCount = GetCurrentTypeSelectedCount();
                    // The limit counts only the selected nodes of the current tab; with
                    // _maxSelectCount at -1 it never blocks.
                    if (_maxSelectCount > 0 && currentSelectedCount >= _maxSelectCount)
                    {
                        // 已达到最大选中数量，不执行选中操作
                        return;
                    }

                    // 选中当前点击节点
                    nodeModel.IsCurrentSelected = true;
                    // The node that was just toggled on becomes the anchor. A group node brings
                    // its whole subtree with it, and each child is mirrored by ObjectID as well.
                    SameIdSelectedNodes(_vm.DeviceCollection, nodeModel.ObjectID, true);
                    _shiftAnchorNode = nodeModel;
                    if (nodeModel.DeviceType == ObjectTypes.OT_SystemBalloonTipCollcet ||
                  nodeModel.DeviceType == ObjectTypes.OT_Drawing2D_HSD ||
                   nodeModel.DeviceType == ObjectTypes.OT_Drawing2D_HeadOperation ||
                     nodeModel.DeviceType == ObjectTypes.OT_Drawing2D_RS ||
                       nodeModel.DeviceType == ObjectTypes.OT_Drawing3D)
                    {
                        SelectAllChildNodes(nodeModel);
                    }
                    ManualTriggerSelectedItemChanged(tree, _shiftAnchorNode, nodeModel);
                    _vm.SortIsEnabled = !IsMixedLevelSelected();// 刷新排序开关状态
                }
            }
            else
            {
                // 3. 无双键按下：清空所有选中状态 + 选中当前
                ClearSelectedNodes(_vm.DeviceCollection, ClearNodeRule.All);
                // A plain click clears everything, stage node included, then selects the clicked
                // node. Same-ID mirroring is skipped for OT_Drawing2D and for collections.
                // Collections and drawing groups still select their subtree, and those children
                // are mirrored.
                nodeModel.IsCurrentSelected = true;
                if (nodeModel.DeviceType != ObjectTypes.OT_Drawing2D && nodeModel.DeviceType != ObjectTypes.OT_SystemBalloonTipCollcet)
                {
                    SameIdSelectedNodes(_vm.DeviceCollection, nodeModel.ObjectID);

                }

                if (nodeModel.DeviceType == ObjectTypes.OT_SystemBalloonTipCollcet ||
                  nodeModel.DeviceType == ObjectTypes.OT_Drawing2D_HSD ||
                   nodeModel.DeviceType == ObjectTypes.OT_Drawing2D_HeadOperation ||
                     nodeModel.DeviceType == ObjectTypes.OT_Drawing2D_RS ||
                       nodeModel.DeviceType == ObjectTypes.OT_Drawing3D)

                {
                    SelectAllChildNodes(nodeModel);
                }
                _shiftAnchorNode = nodeModel;
                // _vm.TreeIsSelected is called only on this plain-click path, before the
                // view-model update in ManualTriggerSelectedItemChanged.
                _vm.TreeIsSelected(nodeModel);
                ManualTriggerSelectedItemChanged(tree, _shiftAnchorNode, nodeModel); _vm.SortIsEnabled = !IsMixedLevelSelected();// 刷新排序开关状态
            }
            #endregion
        }
        /// <summary>
        /// 查找节点的直接父集合
        /// </summary>
        /// <param name="rootNodes"></param>
        /// <param name="targetChild"></param>
        /// <returns></returns>
        private DeviceList3DSimulatorPageViewModel.TreeNodeViewModel FindDirectParentCollection(
                  IEnumerable<DeviceList3DSimulatorPageViewModel.TreeNodeViewModel> rootNodes,
                  DeviceList3DSimulatorPageViewModel.TreeNodeViewModel targetChild)
        {
            // Searches one level only: each balloon-tip collection in rootNodes is checked for
            // targetChild among its direct children. Nested collections and deeper descendants are
            // not examined, and null is returned when nothing matches.
            foreach (var collection in rootNodes)
            {
                if (collection.DeviceType == ObjectTypes.OT_SystemBalloonTipCollcet &&
                    collection.ChildDevice != null &&
                    collection.ChildDevice.Contains(targetChild))
                {
                    return collection;
                }
            }
            return null;
        }
        /// <summary>
        /// 判断：所有选中节点是否都属于该集合（含自身及所有子节点）
        /// </summary>
        /// <param name="collectionNode">要判断的集合节点</param>
        /// <returns></returns>
        private bool IsOnlyCurrentCollectionSelected(DeviceList3DSimulatorPageViewModel.TreeNodeViewModel collectionNode)
        {
            // Builds the collection's subtree as a set, then scans all flattened nodes; any
            // selected node outside that set makes the answer false. If nothing outside the
            // subtree is selected, including when nothing is selected at all, the result is true.
            var allNodes = GetAllTreeNodes();
            var groupNodes = new HashSet<DeviceList3DSimulatorPageViewModel.TreeNodeViewModel>();
            CollectGroupAllNodes(collectionNode, groupNodes);

            foreach (var node in allNodes)
            {
                if (node.IsCurrentSelected && !groupNodes.Contains(node))
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// 递归收集集合节点 + 自身所有子节点（无diff、无混合类型）
        /// </summary>
        private void CollectGroupAllNodes(DeviceList3DSimulatorPageViewModel.TreeNodeViewModel parent, System.Collections.Generic.HashSet<DeviceList3DSimulatorPageViewModel.TreeNodeViewModel> nodeSet)
        {
            // The set also works as a visited guard, so a node reached twice is collected once and
            // a cycle in ChildDevice cannot recurse without end.
            if (parent == null || nodeSet.Contains(parent))
                return;

            nodeSet.Add(parent);
            if (parent.ChildDevice == null)
                return;

            foreach (var child in parent.ChildDevice)
            {
                CollectGroupAllNodes(child, nodeSet);
            }
        }

        /// <summary>
        /// 获取全局当前类型选中节点数量（基础工具）
        /// </summary>
        /// <returns>当前类型选中节点计数</returns>
        private int GetCurrentTypeSelectedCount()
        {
            // Counts the selected nodes of the current tab's TreeType in the flattened tree, stage
            // node excluded; a TreeRadioType outside 0 to 2 counts 0.
            var flatSameTypeNodes = GetAllTreeNodes();
            int count;
            switch (_vm.TreeRadioType)
            {
                case 0:
                    count = flatSameTypeNodes.Count(x => x.TreeType == TreeTypes.Layout && x.IsCurrentSelected);
                    break;
                case 1:
                    count = flatSameTypeNodes.Count(x => x.TreeType == TreeTypes.System && x.IsCurrentSelected);
                    break;
                case 2:
                    count = flatSameTypeNodes.Count(x => x.TreeType == TreeTypes.Drawing && x.IsCurrentSelected);
                    break;
                default:
                    count = 0;
                    break;
            }
            return count;
        }

        /// <summary>
        /// Selects every descendant depth-first and mirrors each one to same-ID nodes through the
        /// tab rules of SameIdSelectedNodes. A node with a null ChildDevice ends the recursion, and
        /// an empty collection ends it because the loop has nothing to visit.
        /// </summary>
        private void SelectAllChildNodes(DeviceList3DSimulatorPageViewModel.TreeNodeViewModel parentNode)
        {
            // 没有子节点则直接返回
            if (parentNode.ChildDevice == null)
                return;
            foreach (var child in parentNode.ChildDevice)
            {
                child.IsCurrentSelected = true;
                SameIdSelectedNodes(_vm.DeviceCollection, child.ObjectID, true);
                // 把这些关联都选中
                SelectAllChildNodes(child);
            }
        }
        /// <summary>
        /// The reverse of SelectAllChildNodes: every descendant and its same-ID counterparts are
        /// set to not selected.
        /// </summary>
        private void UnSelectAllChildNodes(DeviceList3DSimulatorPageViewModel.TreeNodeViewModel parentNode)
        {
            // 没有子节点则直接返回
            if (parentNode.ChildDevice == null)
                return;
            foreach (var child in parentNode.ChildDevice)
            {
                child.IsCurrentSelected = false;
                SameIdSelectedNodes(_vm.DeviceCollection, child.ObjectID, false);
                // 把这些关联都取消选中
                UnSelectAllChildNodes(child);
            }
        }
        /// <summary>
        /// 递归判断某个节点（含子节点）中是否包含指定 SchemeId 的节点
        /// </summary>
        /// <param name="targetId">要查找的 SchemeId</param>
        /// <param name="node">当前节点</param>
        /// <returns></returns>
        public bool ContainsNode(string targetId, DeviceList3DSimulatorPageViewModel.TreeNodeViewModel node)
        {
            // Depth-first search on TreeNodeId, not ObjectID, that stops at the first match. The
            // node itself counts, and null gives false.
            if (node == null) return false;

            if (node.TreeNodeId == targetId)
                return true;

            // 递归遍历所有子节点
            if (node.ChildDevice != null)
            {
                foreach (var child in node.ChildDevice)
                {
                    if (ContainsNode(targetId, child))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 递归判断指定节点及其所有子节点是否存在选中状态（深度优先搜索）
        /// </summary>
        /// <param name="node">
        /// 待检查的根节点（传入空节点时返回false，无副作用）
        /// </param>
        /// <returns>
        /// true：当前节点或任意子节点已选中；false：节点及所有子节点均未选中
        /// </returns>
        public bool HasSelectedNode(DeviceList3DSimulatorPageViewModel.TreeNodeViewModel node)
        {
            // Stops at the first selected node found in pre-order, so a subtree with nothing
            // selected is walked in full before false is returned.
            if (node == null)
                return false;

            // 1. 检查当前节点
            if (node.IsCurrentSelected)
                return true;

            // 2. 递归检查子节点（兼容ChildDevice集合为null的场景）
            if (node.ChildDevice != null)
            {
                foreach (var child in node.ChildDevice)
                {
                    // 匹配到选中子节点直接返回true，终止后续递归
                    if (HasSelectedNode(child))
                        return true;
                }
            }

            // 3. 全部节点未选中
            return false;
        }
        /// <summary>
        /// 手动触发一次 SelectedItemChanged，viewmodel双向绑定满足信任，为了LeftBar显示场景属性
        /// </summary>
        /// <param name="treeView"></param>
        /// <param name="oldNode"></param>
        /// <param name="newNode"></param>
        private void ManualTriggerSelectedItemChanged(TreeView treeView, LorviZa.ViewModels.DeviceList3DSimulatorPageViewModel.TreeNodeViewModel oldNode, LorviZa.ViewModels.DeviceList3DSimulatorPageViewModel.TreeNodeViewModel newNode)
        {
            // Takes the place of the TreeView's SelectedItemChanged: that event is not raised, and
            // the args built from oldNode and newNode go straight to _vm.SelectedChanged. A
            // non-null newNode always becomes the anchor, so callers that pass the clicked node
            // move the anchor to it.
            if (treeView is null)
                return;
            if (newNode != null)
                _shiftAnchorNode = newNode;


            // 获取新节点
            #region 1. 优先通过 ItemContainerGenerator 查找（只能查找已生成的UI）
            TreeViewItem? newUiItem = FindTreeViewItemByNode(treeView, newNode);
            // 3. 聚焦TreeViewItem，触发WPF原生滚动（ScrollViewer自动滚动到Item）
            newUiItem?.Focus();
            #endregion
            // 【最终兜底】强制更新布局，确保滚动位置立刻生效
            treeView.UpdateLayout();
            // UpdateLayout runs before the view model is told, so focus and layout changes are
            // applied first. The args carry the nodes as given, and oldNode may be null.
            RoutedPropertyChangedEventArgs<object> args = new RoutedPropertyChangedEventArgs<object>(oldNode, newNode);
            _vm.SelectedChanged(args);      // 手动更新viewmodel双向绑定
        }
        /// <summary>
        /// 递归查找节点对应的TreeViewItem（只能查找已生成的UI）
        /// </summary>
        /// <param name="container">父容器</param>
        /// <param name="node">目标节点</param>
        /// <returns>对应的TreeViewItem，未找到返回null</returns>
        private TreeViewItem FindTreeViewItemByNode(ItemsControl container, DeviceList3DSimulatorPageViewModel.TreeNodeViewModel node)
        {
            // Checks the container's direct children first, then recurses into each generated
            // child container in item order. Only containers the generator has already made are
            // visited, so nodes in collapsed or virtualized branches give null.
            if (container == null || node == null)
                return null;

            if (container.ItemContainerGenerator.ContainerFromItem(node) is TreeViewItem directItem)
            {
                return directItem;
            }

            foreach (object item in container.Items)
            {
                if (container.ItemContainerGenerator.ContainerFromItem(item) is TreeViewItem childItem)
                {
                    TreeViewItem foundItem = FindTreeViewItemByNode(childItem, node);
                    if (foundItem != null)
                    {
                        return foundItem;
                    }
                }
            }
            return null;
        }
        #endregion
        #region 多选
        /// <summary>
        /// 向上查找所在的TreeViewItem
        /// </summary>
        /// <param name="obj">依赖对象</param>
        /// <returns>对应的TreeViewItem</returns>
        private TreeViewItem FindTreeViewItem(DependencyObject obj)
        {
            // Climbs visual parents from obj until it reaches a TreeViewItem. Passing the root
            // returns null, and a null start returns null at once.
            while (obj != null && !(obj is TreeViewItem))
            {
                obj = VisualTreeHelper.GetParent(obj);
            }
            return obj as TreeViewItem;
        }

        /// <summary>
        /// 清空指定集合里所有节点（含子节点）的选中状态
        /// </summary>
        /// <param name="nodeCollection">要清空选中状态的根节点集合</param>
        /// <param name="rule">清空规则（默认All：清空所有；NonStageOnly：仅清空非舞台节点）</param>
        private void ClearSelectedNodes(IEnumerable<DeviceList3DSimulatorPageViewModel.TreeNodeViewModel> nodeCollection, ClearNodeRule rule = ClearNodeRule.All)
        {
            // The rule is applied node by node, but the recursion into children happens either
            // way. With NonStageOnly, the stage node keeps its IsCurrentSelected while its
            // descendants are still cleared.
            if (nodeCollection == null)
                return;

            foreach (var node in nodeCollection)
            {
                if (node == null)
                    continue;

                // 根据规则判断：是否满足清空条件
                bool clearCondition = rule switch
                {
                    ClearNodeRule.All => true,
                    ClearNodeRule.NonStageOnly => node.DeviceType != ObjectTypes.OT_DrawingMucha3DObjectCollect,
                    _ => true // 兜底：规则异常时默认清空，避免逻辑错误
                };

                // 满足条件则重置选中状态
                if (clearCondition)
                {
                    node.IsCurrentSelected = false;
                }

                // 递归处理子节点
                if (node.ChildDevice != null && node.ChildDevice.Any())
                {
                    ClearSelectedNodes(node.ChildDevice, rule);
                }
            }
        }

        /// <summary>
        /// 相同数据联动
        /// </summary>
        /// <param name="nodeCollection"></param>
        /// <param name="objectID"></param>
        private void SameIdSelectedNodes(IEnumerable<DeviceList3DSimulatorPageViewModel.TreeNodeViewModel> nodeCollection, string objectID)
        {
            // Mirrors selection between tabs by ObjectID. Nothing is mirrored on the Drawing tab
            // or for balloon-tip collection objects. Fmp objects use dedicated searches: on
            // Layout, the first System Fmp node with that ID; on System, the first Layout one.
            // Other objects go to ProcessSelectNode. This overload always selects.
            if (_vm.TreeRadioType == 2)
                return;
            // The object type comes from MasterDataManager by ID; the tree node's own DeviceType
            // plays no part in choosing the branch.
            BaseObject device = MasterDataManager.Default.GetObject(objectID);

            if (nodeCollection == null || device.ObjType == ObjectTypes.OT_SystemBalloonTipCollcet) { return; }
            if (device.ObjType == ObjectTypes.Fmp)
            {
                // 判断当前选中类型
                if (_vm.TreeRadioType == 0)
                {
                    // 布局
                    SelectFirstSystemFmp(nodeCollection, objectID);
                }
                else if (_vm.TreeRadioType == 1)
                {
                    SelectAllLayoutFmp(nodeCollection, objectID);
                }
            }
            else
            {
                bool isFound = false;
                ProcessSelectNode(nodeCollection, objectID, true, ref isFound);
            }
        }
        /// <summary>
        /// 相同数据联动
        /// </summary>
        /// <param name="nodeCollection"></param>
        /// <param name="objectID"></param>
        /// <param name="IsSelected"></param>
        private void SameIdSelectedNodes(IEnumerable<DeviceList3DSimulatorPageViewModel.TreeNodeViewModel> nodeCollection, string objectID, bool IsSelected)
        {
            if (_vm.TreeRadioType == 2)
                return;
            // Same rules as the overload above, except that every branch sets IsSelected.
            BaseObject device = MasterDataManager.Default.GetObject(objectID);
            if (nodeCollection == null || device.ObjType == ObjectTypes.OT_SystemBalloonTipCollcet) { return; }

            if (device.ObjType == ObjectTypes.Fmp)
            {
                if (_vm.TreeRadioType == 0)
                {
                    // 布局
                    SelectFirstSystemFmp(nodeCollection, objectID, IsSelected);
                }
                else if (_vm.TreeRadioType == 1)
                {
                    SelectAllLayoutFmp(nodeCollection, objectID, IsSelected);
                }
            }
            else
            {
                bool isFound = false;
                ProcessSelectNode(nodeCollection, objectID, IsSelected, ref isFound);
            }
        }


        /// <summary>
        /// 处理选中
        /// </summary>
        /// <param name="nodes"></param>
        /// <param name="objectID"></param>
        /// <param name="isSelected"></param>
        /// <param name="findFlag"></param>
        private void ProcessSelectNode(IEnumerable<DeviceList3DSimulatorPageViewModel.TreeNodeViewModel> nodes, string objectID, bool isSelected, ref bool findFlag)
        {
            // findFlag is shared by ref across the whole recursion, so a match stops every level.
            // On the System tab (1), only the first Layout node with the ID in pre-order is set,
            // and the search ends. On Layout, every System node with the ID is set, and the whole
            // tree is walked. Example: an ID with two System nodes and one Layout node changes
            // both System nodes from Layout, and only the Layout node from System.
            if (findFlag) return;
            foreach (var node in nodes)
            {
                if (findFlag) return; // 已找到，直接返回
                if (node is not null)
                {
                    // 判断当前选中类型
                    if (_vm.TreeRadioType == 1)
                    {
                        if (node.ObjectID == objectID && node.TreeType == TreeTypes.Layout)
                        {
                            node.IsCurrentSelected = isSelected;
                            findFlag = true;
                            return;
                        }
                    }
                    else
                    {
                        if (node.ObjectID == objectID && node.TreeType == TreeTypes.System)
                        {
                            node.IsCurrentSelected = isSelected;
                        }
                    }
                    if (node.ChildDevice != null && node.ChildDevice != null)
                    {
                        ProcessSelectNode(node.ChildDevice, objectID, isSelected, ref findFlag);
                    }
                }
            }
        }
        /// <summary>
        /// 选中首个系统图
        /// </summary>
        /// <param name="nodeCollection"></param>
        /// <param name="objectID"></param>
        /// <param name="isSelected"></param>
        /// <returns></returns>
        private bool SelectFirstSystemFmp(IEnumerable<DeviceList3DSimulatorPageViewModel.TreeNodeViewModel> nodeCollection, string objectID, bool isSelected = true)
        {
            // Pre-order search that sets only the first System Fmp node with the matching
            // ObjectID. It returns true as soon as a child call reports a hit; a null collection
            // or an empty ID gives false.
            if (nodeCollection is null || string.IsNullOrEmpty(objectID)) return false;

            foreach (var node in nodeCollection)
            {
                if (node is not null)
                {
                    if (node.DeviceType == ObjectTypes.Fmp && node.TreeType == TreeTypes.System && node.ObjectID == objectID)
                    {
                        node.IsCurrentSelected = isSelected;
                        return true;
                    }
                    if (node.ChildDevice != null && SelectFirstSystemFmp(node.ChildDevice, objectID, isSelected))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 选中布局图
        /// </summary>
        /// <param name="nodeCollection"></param>
        /// <param name="objectID"></param>
        /// <param name="isSelected"></param>
        /// <returns></returns>
        private bool SelectAllLayoutFmp(IEnumerable<DeviceList3DSimulatorPageViewModel.TreeNodeViewModel> nodeCollection, string objectID, bool isSelected = true)
        {
            // Same search as SelectFirstSystemFmp, restricted to Layout Fmp nodes; it also stops
            // at the first match.
            if (nodeCollection is null || string.IsNullOrEmpty(objectID)) return false;

            foreach (var node in nodeCollection)
            {
                if (node is not null)
                {
                    if (node.DeviceType == ObjectTypes.Fmp && node.TreeType == TreeTypes.Layout && node.ObjectID == objectID)
                    {
                        node.IsCurrentSelected = isSelected;
                        return true;
                    }
                    if (node.ChildDevice != null && SelectAllLayoutFmp(node.ChildDevice, objectID, isSelected))
                    {
                        return true;
                    }
                }
            }
            return false;
        }



        /// <summary>
        /// 全局平铺所有树节点（核心：递归+迭代，绕过TreeView层级）
        /// 过滤特殊节点：舞台节点（OT_DrawingMucha3DObjectCollect）
        /// </summary>
        /// <returns>平铺的、已过滤舞台节点的节点列表</returns>
        private List<DeviceList3DSimulatorPageViewModel.TreeNodeViewModel> GetAllTreeNodes()
        {
            // Flattens DeviceCollection in pre-order: a node, then its subtree, then its next
            // sibling. Range selection indexes into this order.
            var allFlatNodes = new List<DeviceList3DSimulatorPageViewModel.TreeNodeViewModel>();
            CollectAllNodes(_vm.DeviceCollection, allFlatNodes);
            return allFlatNodes;
        }
        /// <summary>
        /// 递归收集所有树节点 过滤 舞台类型节点（
        /// </summary>
        /// <param name="nodeCollection"></param>
        /// <param name="result"></param>
        private void CollectAllNodes(IEnumerable<DeviceList3DSimulatorPageViewModel.TreeNodeViewModel> nodeCollection, List<DeviceList3DSimulatorPageViewModel.TreeNodeViewModel> result)
        {
            if (nodeCollection == null)
                return;

            foreach (var node in nodeCollection)
            {
                if (node == null)
                    continue;
                // The stage node is skipped together with its whole subtree, because the continue
                // comes before the recursion.
                if (node.DeviceType == ObjectTypes.OT_DrawingMucha3DObjectCollect)
                {
                    continue;
                }

                result.Add(node);
                if (node.ChildDevice != null)
                {
                    // 单分支安全校验：仅子节点非空、且包含至少1个子项时才递归
                    // ChildDevice为ObservableCollection<TreeNodeViewModel>，Any()检查非空
                    if (node.ChildDevice.Any())
                    {
                        CollectAllNodes(node.ChildDevice, result);
                    }
                }
            }
        }
        /// <summary>
        /// 全局获取当前选中节点总数（匹配全局多选规则）
        /// </summary>
        /// <returns>当前选中节点计数</returns>
        private int GetSelectedNodeCount()
        {
            // Counts selected nodes of every tab in the flattened tree; the stage node and its
            // subtree are not counted.
            var allSelectedNodes = GetAllTreeNodes().Count(n => n.IsCurrentSelected);
            return allSelectedNodes;
        }
        /// <summary>
        /// 核心：判断当前Viewmodel选中状态是否满足全局混级，规则为：
        /// 1.有布局根节点被选中
        /// 2.有无关区域为选中;
        /// 3.有两个区域被选中；
        /// 4.全选中烟道数据区域状态下有 烟道集合状态不一致的情况； 混杂状态下需要显示排序特征
        /// </summary>
        /// <remarks>
        /// 满足下列规则需要显示排序特征否则不显示
        /// 1.有布局根节点被选中
        /// 2.有无关区域为选中;
        /// 3.有两个区域被选中（例如系统布局）；
        /// 4.全选中烟道数据区域状态下有 烟道集合状态不一致的情况
        /// false 有混杂状态
        /// true 纯粹状态
        /// </remarks>
        /// <returns></returns>
        private bool IsMixedLevelSelected()
        {
            // 布局子树判断
            if (_vm.TreeRadioType == 1)
            {
                // True means mixed, and callers store the negation in SortIsEnabled, so true turns
                // sorting off. On the System tab (1) the test is by level: selected System nodes
                // count as level 1 at the top and level 2 at any depth below, and having both
                // levels is mixed. A selected top-level node plus a selected grandchild give {1,2}
                // and true; two selected children give {2} and false; no selection gives false.
                var allSelectedNodes = new List<DeviceList3DSimulatorPageViewModel.TreeNodeViewModel>();
                var nodeLevelDict = new Dictionary<DeviceList3DSimulatorPageViewModel.TreeNodeViewModel, int>();
                CollectSelectedNodesWithLevel(_vm.DeviceCollection, allSelectedNodes, nodeLevelDict);

                if (allSelectedNodes.Count == 0) return false;

                // 获取所有选中节点的层级集合
                return nodeLevelDict.Values.Distinct().ToList().Count > 1; // 层级都为2 ：false
            }
            else
            {
                // 系统图子树判断 首先将鼠标点击项的根区域判断出来
                bool hasTopIndependentSelection = false;
                // Any tab other than System uses the Layout scan in CollectLayoutData, including
                // the Drawing tab when DeviceTree_PreviewMouseDown calls this there.
                List<string> selectedCollectionIds = new List<string>();
                int totalSelectedCount = 0;             // 新增：总选中数，判空用
                bool allSelectIsSecondLevel = true;     // 新增：所有选中项都是二级布局，判空用
                CollectLayoutData(_vm.DeviceCollection, ref hasTopIndependentSelection, selectedCollectionIds, ref totalSelectedCount, ref allSelectIsSecondLevel);// 递归收集选中数据

                if (totalSelectedCount == 0) return false;
                // 仅选中1个根时：不是混合状态（无层级冲突）
                if (totalSelectedCount == 1)
                {
                    // Zero or one selected Layout node is never mixed.
                    return false;
                }

                // 规则：总选中数2个 且无独立层：双选父子单层 不显示
                if (!hasTopIndependentSelection && allSelectIsSecondLevel)
                {
                    // allSelectIsSecondLevel is set false only together with
                    // hasTopIndependentSelection. This line therefore returns false whenever no
                    // selected Layout node has IsCollect false.
                    return false;
                }
                if (hasTopIndependentSelection && selectedCollectionIds.Count > 0)// 核心规则1：存在独立第一level的根 → 必是混合状态，
                {
                    // Mixed case: a selected Layout node with IsCollect false together with a
                    // balloon-tip collection that is selected or has a selected direct child. For
                    // example, one such plain node and one selected collection child give a total
                    // of 2, the top-level flag and one collected ID, so the result is true and
                    // sorting is turned off.
                    return true;
                }
                else
                {
                    // 核心规则2：遍历每个选中的烟道集合
                    foreach (var collectionId in selectedCollectionIds)
                    {
                        // 递归查找该集合的根节点
                        var collectionNode = GetCollectionNodeById(_vm.DeviceCollection, collectionId);
                        if (collectionNode == null) continue;
                        if (!collectionNode.IsCurrentSelected)
                        {
                            return true;
                        }
                        bool allChildSelected = true;
                        if (collectionNode.ChildDevice != null)
                        {
                            foreach (var childDataNode in collectionNode.ChildDevice)
                            {
                                if (!childDataNode.IsCurrentSelected)
                                {
                                    allChildSelected = false;
                                    break;
                                }
                            }
                        }
                        if (!allChildSelected)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        ///    按层级从全局树提取真正选中的节点及其对应层级（rule： 1/2）
        /// </summary>
        /// <param name="nodes"></param>
        /// <param name="selectedList"></param>
        /// <param name="nodeLevelDict"></param>
        /// <param name="currentLevel"></param>
        private void CollectSelectedNodesWithLevel(ObservableCollection<DeviceList3DSimulatorPageViewModel.TreeNodeViewModel> nodes, List<DeviceList3DSimulatorPageViewModel.TreeNodeViewModel> selectedList, Dictionary<DeviceList3DSimulatorPageViewModel.TreeNodeViewModel, int> nodeLevelDict, int currentLevel = 1)
        {
            // Only nodes whose TreeType matches the tab are recorded: Layout for 0, System for 1,
            // nothing for 2. Children of every node are still visited. Every recursive call passes
            // level 2, so depth reduces to two values: 1 for the top list and 2 for anything below
            // it.
            if (nodes == null) return;
            foreach (var node in nodes)
            {
                bool isTypeMatch = false;
                if (_vm.TreeRadioType == 0)
                {
                    isTypeMatch = node.TreeType == TreeTypes.Layout;
                }
                else if (_vm.TreeRadioType == 1)
                {
                    isTypeMatch = node.TreeType == TreeTypes.System;
                }
                if (isTypeMatch)
                {
                    if (node.IsCurrentSelected)
                    {
                        selectedList.Add(node);
                        nodeLevelDict[node] = currentLevel; // 当前层级加入字典 否则为第三层级的子树
                    }
                }
                // 递归收集子级选中项（层级+1）
                CollectSelectedNodesWithLevel(node.ChildDevice, selectedList, nodeLevelDict, 2);
            }
        }

        /// <summary>
        /// 递归收集选中数据（适配需求）
        /// </summary>
        /// <param name="nodes">待遍历的节点集合（支持null）</param>
        /// <param name="hasTopIndependentSelection">是否存在独立第一级的布局图（引用传递，直接修改）</param>
        /// <param name="selectedCollectionIds">存储选中的烟道集合节点ID（引用传递，直接修改）</param>
        private void CollectLayoutData(
            ObservableCollection<DeviceList3DSimulatorPageViewModel.TreeNodeViewModel> nodes,
            ref bool hasTopIndependentSelection,
            List<string> selectedCollectionIds,
            ref int totalSelected,
            ref bool allSelectIsSecondLevel)
        {
            // Walks the whole tree. Nodes whose TreeType is not Layout add nothing, but their
            // children are still visited. A selected Layout node counts toward totalSelected, and
            // if its IsCollect is false it also sets the top-level flag and clears
            // allSelectIsSecondLevel.
            if (nodes == null) return;

            foreach (var node in nodes)
            {
                // 第一步：仅处理布局图Layout类型，过滤其他类型节点
                if (node.TreeType != TreeTypes.Layout)
                {
                    CollectLayoutData(node.ChildDevice, ref hasTopIndependentSelection, selectedCollectionIds, ref totalSelected, ref allSelectIsSecondLevel);
                    continue;
                }

                // 第二步：判断当前布局图是否被选中
                var isCurrentSelected = node.IsCurrentSelected;
                // 统计总选中数
                if (isCurrentSelected)
                {
                    totalSelected++;
                }
                // 第三步：核心层级判断（问题1）
                if (!node.IsCollect)
                {
                    if (isCurrentSelected)
                    {
                        hasTopIndependentSelection = true;
                        allSelectIsSecondLevel = false; // 一级根 → 非双二级
                    }
                    CollectLayoutData(node.ChildDevice, ref hasTopIndependentSelection, selectedCollectionIds, ref totalSelected, ref allSelectIsSecondLevel);
                }
                else
                {
                    // 有选中才判断是否一级
                    if (isCurrentSelected)
                    {
                        allSelectIsSecondLevel = allSelectIsSecondLevel; // 二级不影响
                    }
                    // 第四步：收集选中的烟道集合（问题2）
                    if (node.DeviceType == ObjectTypes.OT_SystemBalloonTipCollcet
                        && (isCurrentSelected || (node.ChildDevice != null && node.ChildDevice.Any(c => c.IsCurrentSelected)))
                        && !selectedCollectionIds.Contains(node.ObjectID))
                    {
                        // A balloon-tip collection is recorded once by ObjectID when it or one of
                        // its direct children is selected; deeper descendants do not count.
                        selectedCollectionIds.Add(node.ObjectID);
                    }
                    // 递归遍历子节点
                    CollectLayoutData(node.ChildDevice, ref hasTopIndependentSelection, selectedCollectionIds, ref totalSelected, ref allSelectIsSecondLevel);
                }
            }
        }
        /// <summary>
        /// 递归根据ObjectID查找布局图中的烟道集合节点
        /// </summary>
        /// <param name="nodes">待遍历的节点集合（支持null）</param>
        /// <param name="targetId">目标集合节点的ObjectID</param>
        /// <returns>匹配的节点，无匹配返回null</returns>
        /// <remarks>时间复杂度O(n)，n为节点总数，与父子节点解耦</remarks>
        private DeviceList3DSimulatorPageViewModel.TreeNodeViewModel GetCollectionNodeById(
            ObservableCollection<DeviceList3DSimulatorPageViewModel.TreeNodeViewModel> nodes,
            string targetId)
        {
            // Pre-order search that returns the first Layout balloon-tip collection with the given
            // ObjectID; other nodes are only walked through.
            if (nodes == null) return null;

            foreach (var node in nodes)
            {
                if (node.TreeType == TreeTypes.Layout && node.DeviceType == ObjectTypes.OT_SystemBalloonTipCollcet)
                {
                    // 匹配ObjectID
                    if (node.ObjectID == targetId)
                    {
                        return node;
                    }
                }
                var foundNode = GetCollectionNodeById(node.ChildDevice, targetId);
                if (foundNode != null)
                {
                    return foundNode;
                }
            }
            return null;
        }
        /// <summary>
        /// Picks the anchor again after a tab switch: the first selected node of the new tab in
        /// pre-order, or null when none is selected there. A null anchor disables range selection
        /// until a toggle or a plain click sets a new one.
        /// </summary>
        private void RefreshShiftAnchorByCurrentTab()
        {
            // 按当前页面选中类型筛选节点
            var currentTypeSelectedNodes = GetAllTreeNodes()
                .Where(n =>
                {
                    return _vm.TreeRadioType switch
                    {
                        0 => n.TreeType == TreeTypes.Layout,
                        1 => n.TreeType == TreeTypes.System,
                        2 => n.TreeType == TreeTypes.Drawing,
                        _ => false
                    };
                })
                .Where(n => n.IsCurrentSelected)
                .ToList();

            // 有选中节点 → 取第一个更新；无选中 → 置空
            if (currentTypeSelectedNodes.Any())
            {
                _shiftAnchorNode = currentTypeSelectedNodes.First();
            }
            else
            {
                _shiftAnchorNode = null;
            }
        }




        #endregion
        #region 布局 系统图按钮选择
        /// <summary>
        /// 切换到布局tree
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Radio_Layout_Checked(object sender, RoutedEventArgs e)
        {
            // Visibility is applied before TreeRadioType changes. IsMixedLevelSelected and
            // RefreshShiftAnchorByCurrentTab both read TreeRadioType, so they must come after the
            // assignment.
            LayoutIsShow(_vm.DeviceCollection);
            _vm.TreeRadioType = 0;
            _vm.SortIsEnabled = !IsMixedLevelSelected();// 刷新排序开关状态
            RefreshShiftAnchorByCurrentTab();
        }
        /// <summary>
        /// 切换到布局显示数据
        /// </summary>
        /// <param name="nodes"></param>
        private void LayoutIsShow(ObservableCollection<DeviceList3DSimulatorPageViewModel.TreeNodeViewModel> nodes)
        {
            // 展示布局tree数据
            foreach (var node in nodes)
            {
                // Global nodes stay visible on every tab, and every other node is shown only on
                // its own tab. Each node's visibility is set on its own, so a child can be visible
                // under a hidden parent.
                var treeType = node.TreeType == TreeTypes.Global || node.TreeType == TreeTypes.Layout;
                node.IsVisible = treeType;
                if (node.ChildDevice is not null && node.ChildDevice.Any())
                {
                    LayoutIsShow(node.ChildDevice);
                }
            }
        }
        /// <summary>
        /// 系统图
        /// </summary>
        private void Radio_System_Checked(object sender, RoutedEventArgs e)
        {
            // Same sequence as the Layout tab with TreeRadioType 1, which makes
            // IsMixedLevelSelected use its level-based System rule.
            SystemIsShow(_vm.DeviceCollection);
            _vm.TreeRadioType = 1;
            _vm.SortIsEnabled = !IsMixedLevelSelected();// 刷新排序开关状态
            RefreshShiftAnchorByCurrentTab();
        }
        /// <summary>
        /// 切换到系统图显示树
        /// </summary>
        /// <param name="nodes"></param>
        private void SystemIsShow(ObservableCollection<DeviceList3DSimulatorPageViewModel.TreeNodeViewModel> nodes)
        {
            // 展示布局tree数据
            foreach (var node in nodes)
            {
                var treeType = node.TreeType == TreeTypes.Global || node.TreeType == TreeTypes.System;
                node.IsVisible = treeType;
                if (node.ChildDevice is not null && node.ChildDevice.Any())
                {
                    SystemIsShow(node.ChildDevice);
                }
            }
        }
        /// <summary>
        /// 陈列面tree
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Radio_Drawing_Checked(object sender, RoutedEventArgs e)
        {
            // The Drawing tab does not refresh SortIsEnabled; it keeps the value from the previous
            // tab.
            DrawingIsShow(_vm.DeviceCollection);
            _vm.TreeRadioType = 2;
            RefreshShiftAnchorByCurrentTab();
        }
        /// <summary>
        /// 切换到陈列面显示树
        /// </summary>
        /// <param name="nodes"></param>
        private void DrawingIsShow(ObservableCollection<DeviceList3DSimulatorPageViewModel.TreeNodeViewModel> nodes)
        {
            // 展示布局tree数据
            foreach (var node in nodes)
            {
                var treeType = node.TreeType == TreeTypes.Global || node.TreeType == TreeTypes.Drawing;
                node.IsVisible = treeType;
                if (node.ChildDevice is not null && node.ChildDevice.Any())
                {
                    DrawingIsShow(node.ChildDevice);
                }
            }
        }
        #endregion
        /// <summary>
        /// 点击进行排序（布局图）
        /// </summary>
        private void TreeViewItemCollectClick(object sender, RoutedEventArgs e)
        {
            // Passes the item's CommandParameter to the sort command; TreeViewItemUnCollectClick
            // below does the same for undoing the sort.
            MenuItem menuItem = sender as MenuItem;
            if (menuItem == null)
            {
                DebugInfo.ReportError("menuItem is null");
                return;
            }
            _vm.TreeViewItemCollectClickCommand.Execute(menuItem.CommandParameter);

        }
        /// <summary>
        /// 撤消排序
        /// </summary>
        private void TreeViewItemUnCollectClick(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem == null)
            {
                DebugInfo.ReportError("menuItem is null");
                return;
            }
            _vm.TreeViewItemUnCollectClickCommand.Execute(menuItem.CommandParameter);

        }

        #region 多选问题修复  添加预览鼠标事件
        private void Border_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // 关键：标记事件为已处理，1. 不触发 Tree 的级联选择；2. 中断右键事件的传播
            e.Handled = true;
        }
        #endregion

        /// <summary>
        /// 清空选中状态的规则
        /// </summary>
        private enum ClearNodeRule
        {
            /// <summary>
            /// 清空所有
            /// </summary>
            All = 0,
            /// <summary>
            /// 仅清空非舞台节点
            /// </summary>
            NonStageOnly = 1,
        }
    }
}
