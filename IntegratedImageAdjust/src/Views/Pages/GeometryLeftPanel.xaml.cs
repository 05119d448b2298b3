/*
 * Runs the left-hand geometry tree page. The page is a TreeView bound to the view model's
 * DeviceCollection, and it keeps its own multi-selection in each node's IsCurrentSelected flag
 * instead of using the TreeView's single selected item. Mouse presses (plain, toggle and range
 * modifiers) and Up/Down keys (with or without Shift) are caught in preview handlers. These
 * handlers flatten the tree into a parent-before-children list without Stage nodes, rewrite the
 * flags, and move two shared cursors: the range anchor and the last focused node. Each change is
 * then reported to the view model through SelectedChanged, and SortIsEnabled is recomputed from
 * the selection's tree levels. The other handlers forward menu clicks to view model commands, pass
 * wheel scrolling to the outer page scroller at the inner list's ends, switch projector test
 * patterns, and clear the selection on Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using LorviZa.Common;
using LorviZa.CommunicationMsg;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels;

namespace LorviZa.Views.Pages
{
    public partial class GeometryLeftPanel : Wpf.Ui.Controls.UiPage, IDisposable
    {
        /// <summary>
        /// Decides which nodes ClearSelectedNodes unflags. All clears every node. NonStageOnly
        /// leaves the flag of Stage nodes set but still descends into their children.
        /// </summary>
        private enum ClearNodeRule
        {
            All,
            NonStageOnly
        }

        /// <summary>
        /// Created once in the constructor and used as the page's DataContext until Dispose sets
        /// DataContext to null. Every handler reads and writes nodes through this instance.
        /// </summary>
        private GeometryLeftViewModel viewModel;
        /// <summary>
        /// Fixed end of a range selection. A plain click, a toggle click, a plain arrow move and
        /// SelectFirstItemAfterDelete all set it. A range click and Shift+arrow leave it unchanged,
        /// so repeated range gestures all measure from the same node.
        /// </summary>
        private GeometryLeftViewModel.TreeNodeViewModel? _shiftAnchorNode = null;
        /// <summary>
        /// Moving end of the selection, where arrow keys continue from. Unlike the anchor, a range
        /// click and Shift+arrow also move it.
        /// </summary>
        private GeometryLeftViewModel.TreeNodeViewModel? _lastFocusNode = null;
        /// <summary>
        /// Used only by toggle clicks. The guard there also checks that it is above zero, so a
        /// value of zero or less removes the limit. With 20 nodes selected, toggling on a 21st node
        /// is ignored, but toggling off a selected node still works.
        /// </summary>
        private int _maxSelectCount = 20;

        public GeometryLeftPanel()
        {
            // The view model is set as DataContext before InitializeComponent, so bindings created
            // while the XAML loads already find it.
            viewModel = new GeometryLeftViewModel();
            DataContext = viewModel;

            InitializeComponent();
            // PreviewKeyDown is a tunneling event hooked on the whole page, so the handler sees
            // arrow keys before the TreeView does. Setting Handled there stops the TreeView's own
            // arrow navigation.
            PreviewKeyDown += TreeView_KeyPreviewKeyDown;

            // After the view model finishes a delete, the selection jumps to the first top-level
            // node, so it never points at a removed node.
            viewModel.OnDeleteCompleted += () => SelectFirstItemAfterDelete();
        }

        public void SelectFirstItemAfterDelete()
        {
            // When the tree is empty, the anchors are reset and an empty selection event is sent,
            // so the view model does not keep pointing at a deleted node.
            if (viewModel.DeviceCollection == null || viewModel.DeviceCollection.Count == 0)
            {
                _shiftAnchorNode = null;
                _lastFocusNode = null;
                viewModel.SelectedChanged(new RoutedPropertyChangedEventArgs<object>(null, null));
                return;
            }
            var firstNode = viewModel.DeviceCollection[0];

            // Every flag is cleared, including those on Stage nodes, so the first node ends up as
            // the only selected node.
            ClearSelectedNodes(viewModel.DeviceCollection, ClearNodeRule.All);

            firstNode.IsCurrentSelected = true;
            firstNode.IsSelect = true;
            _shiftAnchorNode = firstNode;
            _lastFocusNode = firstNode;

            // The focus call is queued at Background priority so it runs after the tree has
            // rebuilt its item containers; before that, FindTreeViewItemByData can return null
            // because ContainerFromItem has nothing yet.
            DeviceTree.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                FindTreeViewItemByData(DeviceTree, firstNode)?.Focus();
            }));

            // The old node is passed as null because the previous selection may have been the
            // deleted node.
            ManualTriggerSelectedItemChanged(DeviceTree, null, firstNode);
        }



        private void TreeView_KeyPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The flat list is rebuilt on every key press, so it always matches the current
            // collection. It includes children of collapsed nodes, because CollectAllNodes does
            // not check expansion.
            var allNodes = GetAllTreeNodes();
            if (allNodes == null || allNodes.Count == 0) return;

            // Shift is read from the live keyboard state rather than from the event, so either
            // Shift key counts.
            bool isShiftDown = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
            bool isUp = e.Key == Key.Up;
            bool isDown = e.Key == Key.Down;
            // Keys other than Up and Down return without setting Handled, so the TreeView and
            // other controls still receive them.
            if (!isUp && !isDown) return;

            // 找出目前選中的節點 (正常或 Shift 模式都以 IsCurrentSelected 為準判斷方向)
            var currentSelectedNode = allNodes.FirstOrDefault(x => x.IsCurrentSelected);
            // _lastFocusNode is seeded from the current selection when it is empty, so arrow keys
            // can start from a selection made somewhere else, such as by the view model.
            if (currentSelectedNode != null && _lastFocusNode == null)
            {
                _lastFocusNode = currentSelectedNode;
            }

            // ==================== 1. 正常方向鍵 (無 Shift) ====================
            // 一般瀏覽模式：單選移動到上一個或下一個節點。
            if (!isShiftDown)
            {
                if (_lastFocusNode == null) return;

                // IndexOf returns -1 when the last focused node is no longer in the flat list.
                // Down then goes to index 0, and Up is rejected by the bounds check below.
                int lastIndex = allNodes.IndexOf(_lastFocusNode);
                int nextIndex = isDown ? lastIndex + 1 : lastIndex - 1;

                // 越界防護：到頂或到底時吃掉事件，防止焦點丟失或不預期跳轉
                if (nextIndex < 0 || nextIndex >= allNodes.Count)
                {
                    e.Handled = true;
                    return;
                }

                var nextNode = allNodes[nextIndex];
                var previousNode = _lastFocusNode;

                // 清除目前狀態並高亮新項目
                foreach (var node in allNodes)
                {
                    // A plain arrow collapses any multi-selection to the single next node. Stage
                    // nodes are not in allNodes, so their flags are left as they were.
                    node.IsCurrentSelected = false;
                }

                nextNode.IsCurrentSelected = true;
                _lastFocusNode = nextNode;

                // 非 Shift 方向鍵：正常移動時將錨點會重設為剛移動到的項目
                _shiftAnchorNode = nextNode;

                // The focus call can do nothing when the node's container does not exist yet, for
                // example inside a collapsed parent. The selection flags and the view model notice
                // are still updated.
                FindTreeViewItemByData(DeviceTree, nextNode)?.Focus();
                ManualTriggerSelectedItemChanged(DeviceTree, previousNode, nextNode);
                // The sort setting is recalculated after every selection change, because moving or
                // toggling can leave selected nodes on different levels.
                viewModel.SortIsEnabled = !IsMixedLevelSelected();
                e.Handled = true;
                return;
            }

            // ==================== 2. Shift + 方向鍵 (群組選取) ====================
            if (_shiftAnchorNode == null || _lastFocusNode == null)
            {
                e.Handled = true;
                return;
            }

            // The anchor's family decides which nodes Shift+arrow steps over and selects. Nodes of
            // the other family and nodes in neither family are skipped.
            var anchorNode = _shiftAnchorNode;
            // An anchor in neither family gives false here, so the walk then visits device groups.
            bool anchorIsOutline = IsOutlineGroup(anchorNode.DeviceType);

            // 找出下一個屬於「同一個大分類」的項目 (忽略子設備，純粹以大分類為索引跳來跳去)
            GeometryLeftViewModel.TreeNodeViewModel? nextGroupNode = null;

            if (isUp)
            {
                // The search starts from the last focused node, not the anchor, so each key press
                // grows or shrinks the range by one node of the same category.
                int lastIndex = allNodes.IndexOf(_lastFocusNode);
                // Example: the flat list is [Projector 0, child 1, Camera 2, child 3, Outline 4],
                // the anchor and focus are at 0, and Down is pressed. The loop skips index 1 and
                // stops at Camera 2, because the anchor is a device group.
                for (int i = lastIndex - 1; i >= 0; i--)
                {
                    var targetNode = allNodes[i];
                    bool sameGroup = anchorIsOutline ? IsOutlineGroup(targetNode.DeviceType)
                                                     : IsDeviceGroup(targetNode.DeviceType);
                    if (sameGroup)
                    {
                        nextGroupNode = targetNode;
                        break;
                    }
                }
            }
            else if (isDown)
            {
                int lastIndex = allNodes.IndexOf(_lastFocusNode);
                for (int i = lastIndex + 1; i < allNodes.Count; i++)
                {
                    var targetNode = allNodes[i];
                    bool sameGroup = anchorIsOutline ? IsOutlineGroup(targetNode.DeviceType)
                                                     : IsDeviceGroup(targetNode.DeviceType);
                    if (sameGroup)
                    {
                        nextGroupNode = targetNode;
                        break;
                    }
                }
            }

            // No node of the same family lies further in that direction. The key is consumed and
            // the selection stays as it was.
            if (nextGroupNode == null)
            {
                e.Handled = true;
                return;
            }

            // 計算範圍：將「錨點 Index」到「下一個同類群組 Index」之間的所有同類群組全部打勾
            int anchorIndex = allNodes.IndexOf(anchorNode);
            int nextGroupIndex = allNodes.IndexOf(nextGroupNode);

            // The range is measured from the anchor, not the old focus, so the opposite key
            // shrinks it. Example: anchor 2 and focus 5, then Up finds a same-family node at 3, so
            // the range becomes 2..3.
            int minIndex = Math.Min(anchorIndex, nextGroupIndex);
            int maxIndex = Math.Max(anchorIndex, nextGroupIndex);

            // 先清空目前的選取狀態
            foreach (var node in allNodes)
            {
                // Every flag is cleared before the range is filled, so nodes outside the new
                // range, and nodes of the other family inside it, end up unselected.
                node.IsCurrentSelected = false;
            }

            // 在指定範圍內將「大分類相同」的項目設為 IsCurrentSelected
            for (int i = minIndex; i <= maxIndex; i++)
            {
                // Example, continuing the list above: the range 0..2 selects Projector 0 and
                // Camera 2 and leaves child 1 cleared.
                var node = allNodes[i];
                bool checkGroup = anchorIsOutline ? IsOutlineGroup(node.DeviceType)
                                                  : IsDeviceGroup(node.DeviceType);
                if (checkGroup)
                {
                    node.IsCurrentSelected = true;
                }
            }

            // 同步更新游標位置與聚焦
            _lastFocusNode = nextGroupNode;
            // Shift+arrow moves focus to the new end of the range, while the anchor stays where
            // the range began.
            FindTreeViewItemByData(DeviceTree, nextGroupNode)?.Focus();
            // _lastFocusNode has already been set to nextGroupNode, so the old and new nodes
            // passed here are the same node.
            ManualTriggerSelectedItemChanged(DeviceTree, _lastFocusNode, nextGroupNode);
            viewModel.SortIsEnabled = !IsMixedLevelSelected();
            e.Handled = true;
        }

        /// <summary>
        /// 在巢狀 TreeView 中透過 Item Data 遞迴尋找對應的 TreeViewItem 容器
        /// </summary>
        private TreeViewItem? FindTreeViewItemByData(ItemsControl parent, object data)
        {
            // Searches depth-first in item order and compares each item to the data with
            // object.Equals. The first matching container found is returned.
            if (parent == null || data == null) return null;

            foreach (var item in parent.Items)
            {
                // ContainerFromItem returns null for items whose containers have not been
                // generated, such as children of collapsed nodes, so those branches are skipped
                // and the search can return null.
                TreeViewItem? container = parent.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                if (container != null && object.Equals(item, data))
                {
                    return container;
                }

                if (container != null) // 內部找尋
                {
                    TreeViewItem? result = FindTreeViewItemByData(container, data);
                    if (result != null) return result;
                }
            }
            return null;
        }

        /// <summary>
        /// A left click on the add button opens the button's own context menu. A sender that is not
        /// the expected button is logged and ignored.
        /// </summary>
        private void AddMenu_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Wpf.Ui.Controls.Button;
            try
            {
                if (button == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("button is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }
            // The menu is opened in code, because a context menu normally opens only on a right
            // click.
            button.ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Each add-menu entry carries the object kind as its CommandParameter, and that parameter
        /// is passed unchanged to AddObjectCommand.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            try
            {
                if (menuItem == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("menuItem is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }
            viewModel.AddObjectCommand.Execute(menuItem.CommandParameter);
        }

        /// <summary>
        /// Forwards the clicked menu item's CommandParameter to the view model's delete command. A
        /// wrong sender is logged and nothing is deleted.
        /// </summary>
        private void TreeViewItemDeleteClick(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            try
            {
                if (menuItem == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("menuItem is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }
            viewModel.TreeViewItemDeleteClickCommand.Execute(menuItem.CommandParameter);
        }

        /// <summary>
        /// Forwards the clicked menu item's CommandParameter to the view model's rename command. A
        /// wrong sender is logged and nothing is renamed.
        /// </summary>
        private void TreeViewItemRenameClick(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            try
            {
                if (menuItem == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("menuItem is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }
            viewModel.TreeViewItemRenameClickCommand.Execute(menuItem.CommandParameter);
        }

        /// <summary>
        /// A ContextMenu opens in its own popup tree and does not take the DataContext of the
        /// element it belongs to. Setting it to the view model when the menu opens lets the menu's
        /// bindings reach the view model.
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            var contextMenu = sender as ContextMenu;
            if (contextMenu != null)
            {
                contextMenu.DataContext = viewModel;
            }
        }

        /// <summary>
        /// Nested scrollers would otherwise trap the wheel. This handler lets the inner list scroll
        /// while it can, then scrolls the page instead.
        /// </summary>
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var innerScrollViewer = sender as ScrollViewer;

            try
            {
                if (innerScrollViewer == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("innerScrollViewer is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            // 取得外層捲軸
            ScrollViewer outerScrollViewer = this.ScrollHost;

            // Example: the inner list sits at offset 0 and the wheel turns up (Delta +120). Only
            // this case, or reaching the bottom while turning down, forwards the scroll.
            double innerOffset = innerScrollViewer.VerticalOffset;
            double innerScrollableHeight = innerScrollViewer.ScrollableHeight;

            // 判斷是否應該往外面傳遞 (滑到底或頂時)
            bool isAtTopAndScrollUp = (e.Delta > 0 && innerOffset <= 0);
            // A list with no scrollable height is also forwarded, whatever the direction.
            bool isAtBottomAndScrollDown = (e.Delta < 0 && innerOffset >= innerScrollableHeight);

            // 內層沒捲動可能性，或者已經滑到底就把滑鼠事件轉為畫面捲動
            if (innerScrollableHeight == 0 || isAtTopAndScrollUp || isAtBottomAndScrollDown)
            {
                // A negative Delta means the wheel moved down, which increases the outer offset.
                double direction = (e.Delta < 0) ? 1 : -1;
                // The outer scroller moves a fixed 40 units per wheel event, whatever the size of
                // Delta.
                outerScrollViewer.ScrollToVerticalOffset(outerScrollViewer.VerticalOffset + (direction * 40));

                // 吃掉事件，防止內層再觸發一次自己的捲動
                e.Handled = true;
            }
        }

        public void Dispose()
        {
            // The view model is switched off before any selection is cleared, so the later flag
            // changes run while it is inactive.
            viewModel.IsActive = false;
            // The empty selection message is sent from a background thread, and Dispose does not
            // wait for it to finish.
            Task.Run(() =>
            {
                // The callback's result is ignored.
                CommunicationMsgManager.Default.GetMessage<SelectionObjectMsg>().SelectionObjectWpf(null, (result) => { });
            });

            // Only top-level items are cleared here; nested nodes keep their IsCurrentSelected
            // state.
            for (int i = 0; i < DeviceTree.Items.Count; i++)
            {
                if (DeviceTree.Items[i] is GeometryLeftViewModel.TreeNodeViewModel node)
                {
                    node.IsCurrentSelected = false;
                }
            }
            // The view model's own empty-selection state is set before the DataContext is removed.
            viewModel.SetSelectedObjectsEmptyPage();
            // Removing the DataContext detaches the page's bindings from the view model.
            DataContext = null;
            CommonGlobal.Sim_SelectObjectId = "";
        }

        /// <summary>
        /// A left press on the OFF button turns the projector test pattern off through the view
        /// model.
        /// </summary>
        private void OFFButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            viewModel.PJTestPatternOff();
        }

        /// <summary>
        /// The pattern buttons share this handler and are told apart only by their names.
        /// </summary>
        private void MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Wpf.Ui.Controls.Button)
            {
                // 名稱只有radx，取數字字串
                string number = ((Wpf.Ui.Controls.Button)sender).Name.Replace("rad", "");
                // Example: a button named rad3 gives the number 3, which is passed to
                // PJTestPatternOn.
                viewModel.PJTestPatternOn(Convert.ToInt32(number));
            }
        }

        private void DeviceTree_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var treeView = sender as TreeView;
            if (treeView == null) return;
            var dependencyObject = e.OriginalSource as DependencyObject;
            // 若 dependencyObject 是階層化展開按鈕則 return
            viewModel.HasSecondLevel = false;
            // The walk climbs from the pressed element toward the root. A ToggleButton anywhere on
            // the way marks the press as an expand or collapse click, and that click never changes
            // the selection.
            while (dependencyObject != null)
            {
                if (dependencyObject is ToggleButton)
                {
                    viewModel.HasSecondLevel = true;
                    // The event source is cast without a check.
                    var expandedItem = FindTreeViewItem((DependencyObject)e.OriginalSource);
                    if (expandedItem == null) return;
                    var expandedClickedNode = expandedItem.DataContext as GeometryLeftViewModel.TreeNodeViewModel;
                    // 若節點已經被選取，要讓畫面正確顯示
                    if (HasSelectedNode(expandedClickedNode))
                    {
                        // The same node is passed as old and new, so the view model redraws the
                        // current selection after the expand, without a selection change.
                        ManualTriggerSelectedItemChanged(treeView, oldNode: expandedClickedNode, newNode: expandedClickedNode);
                    }
                    return;
                }
                dependencyObject = System.Windows.Media.VisualTreeHelper.GetParent(dependencyObject);
            }

            // 找出點到的項目
            var treeViewItem = FindTreeViewItem((DependencyObject)e.OriginalSource);
            if (treeViewItem == null) return;
            var clickedNode = treeViewItem.DataContext as GeometryLeftViewModel.TreeNodeViewModel;
            if (clickedNode == null) return;

            // The toggle and range gestures come from configurable shortcut combinations, not from
            // fixed Ctrl and Shift keys. If both are pressed, range mode wins, because it is
            // checked first.
            var toggleCombination = KeyShortcutUtils.GetInputCombinationByInputActionTypes(InputActionTypes.ToggleSelectObject);
            var rangeCombination = KeyShortcutUtils.GetInputCombinationByInputActionTypes(InputActionTypes.SelectObjectInLayer);
            bool isToggleMode = viewModel.AreUnityModifiersPressed(toggleCombination);
            bool isRangeMode = viewModel.AreUnityModifiersPressed(rangeCombination);

            // With toggle or range modifiers held, a click is ignored if it would put a device
            // group and an outline group in the same selection.
            if (isToggleMode|| isRangeMode)
            {
                // Only the first selected node in flat order is compared with the clicked node.
                // With no current selection, any click is allowed.
                var currentSelectedNode = GetAllTreeNodes().FirstOrDefault(n => n.IsCurrentSelected);
                if (currentSelectedNode != null)
                {
                    bool currentIsDevice = IsDeviceGroup(currentSelectedNode.DeviceType);
                    bool currentIsOutline = IsOutlineGroup(currentSelectedNode.DeviceType);

                    bool clickedIsDevice = IsDeviceGroup(clickedNode.DeviceType);
                    bool clickedIsOutline = IsOutlineGroup(clickedNode.DeviceType);

                    // 全域硬性阻擋互斥
                    if ((currentIsDevice && clickedIsOutline) || (currentIsOutline && clickedIsDevice))
                    {
                        return;
                    }
                }
            }

            // ==================== Shift：區間填滿選取 ====================
            if (isRangeMode && _shiftAnchorNode != null)
            {
                // Range mode needs an anchor. Without one, the click falls through to toggle mode
                // or a plain click.
                bool anchorIsClickedDeviceGroup = IsDeviceGroup(_shiftAnchorNode.DeviceType);
                bool anchorIsClickedOutlineGroup = IsOutlineGroup(_shiftAnchorNode.DeviceType);

                bool clickedIsClickedDeviceGroup = IsDeviceGroup(clickedNode.DeviceType);
                bool clickedIsClickedOutlineGroup = IsOutlineGroup(clickedNode.DeviceType);

                // 禁止 Device 群與 Outline 群交叉 Shift
                if ((anchorIsClickedDeviceGroup && clickedIsClickedOutlineGroup) ||
                    (anchorIsClickedOutlineGroup && clickedIsClickedDeviceGroup))
                {
                    return;
                }

                // Shift 模式先清空非 Stage 的舊選取狀態
                ClearSelectedNodes(viewModel.DeviceCollection, ClearNodeRule.NonStageOnly);

                // Non-Stage flags were cleared just above, and Stage nodes are also absent from
                // this flat list, so a range click never touches a selected Stage node.
                var allNodes = GetAllTreeNodes();
                int anchorIndex = allNodes.IndexOf(_shiftAnchorNode);
                int clickedIndex = allNodes.IndexOf(clickedNode);

                // If either node was removed from the list, IndexOf gives -1 and no range is
                // filled, though the non-Stage nodes are still cleared.
                if (anchorIndex >= 0 && clickedIndex >= 0)
                {
                    int minIndex = Math.Min(anchorIndex, clickedIndex);
                    int maxIndex = Math.Max(anchorIndex, clickedIndex);

                    var anchorNode = _shiftAnchorNode;;

                    for (int i = minIndex; i <= maxIndex; i++)
                    {
                        var node = allNodes[i];
                        // A node is checked only if it is in the same family as the anchor. An
                        // anchor in neither family therefore selects nothing. Example: anchor
                        // Camera 1, clicked at 4; among nodes 1 to 4, only the device groups
                        // become selected.
                        bool currentDeviceTypeIsDeviceGroup = IsDeviceGroup(anchorNode.DeviceType) && IsDeviceGroup(node.DeviceType);
                        bool currentDeviceTypeIsOutlineGroup = IsOutlineGroup(anchorNode.DeviceType) && IsOutlineGroup(node.DeviceType);

                        // 只有當前項目與目標「同屬一個大分類」，才會被打勾
                        if (currentDeviceTypeIsDeviceGroup || currentDeviceTypeIsOutlineGroup)
                        {
                            node.IsCurrentSelected = true;
                        }
                    }

                    // 保持錨點不動
                    var oldNode = _shiftAnchorNode;
                    // Focus moves to the clicked node, so a later Shift+arrow continues from the
                    // clicked end while the range still grows from the anchor.
                    _lastFocusNode = clickedNode;
                    ManualTriggerSelectedItemChanged(treeView, oldNode, clickedNode);
                }
                viewModel.SortIsEnabled = !IsMixedLevelSelected();
                return;
            }
            // ==================== Ctrl 可自由反選勾選 (上限 20) ====================
            if (isToggleMode)
            {
                // The count comes from the flat list, so selected Stage nodes are not counted
                // toward the limit or toward the last-node rule.
                int selectedCount = GetSelectedNodeCount();

                // 已勾選取消時禁止取消最後一個
                if (clickedNode.IsCurrentSelected && selectedCount == 1)
                {
                    return;
                }

                // 超過 20 上限時不可勾選
                if (!clickedNode.IsCurrentSelected && _maxSelectCount > 0 && selectedCount >= _maxSelectCount)
                {
                    return;
                }

                // The old anchor is reported as the previous node.
                var oldNode = _shiftAnchorNode;
                clickedNode.IsCurrentSelected = !clickedNode.IsCurrentSelected;
                // A toggled node becomes the new anchor, whether it was just selected or just
                // cleared.
                _shiftAnchorNode = clickedNode;
                _lastFocusNode = clickedNode;
                ManualTriggerSelectedItemChanged(treeView, oldNode, clickedNode);
                viewModel.SortIsEnabled = !IsMixedLevelSelected();
                return;
            }

            // A plain click clears every flag, including Stage nodes, before selecting the single
            // clicked node.
            ClearSelectedNodes(viewModel.DeviceCollection, ClearNodeRule.All);
            // The old anchor is kept, so the code can tell whether the clicked node was already
            // the anchor and report it as the previous node.
            var shiftAnchorNode = _shiftAnchorNode;
            _lastFocusNode = clickedNode;

            // 2. 點擊動作：僅打勾被點中的節點
            clickedNode.IsCurrentSelected = true;
            // Focus is set on the clicked container directly, so later keyboard input starts from
            // it.
            treeViewItem.Focus();

            // 錨點更新
            _shiftAnchorNode = clickedNode;

            // Clicking the node that is already the anchor calls TreeIsSelected, which lets a
            // repeated click on the same node be handled.
            if (shiftAnchorNode != null && clickedNode != null && shiftAnchorNode == clickedNode)
            {
                viewModel.TreeIsSelected(clickedNode);
            }
            viewModel.SortIsEnabled = !IsMixedLevelSelected();

            // The previous node may be null on the first click after the page opens.
            ManualTriggerSelectedItemChanged(treeView, shiftAnchorNode, clickedNode);
        }

        /// <summary>
        /// Searches depth-first through ChildDevice and compares TreeNodeId with string equality.
        /// It returns true for the node itself or any node below it, and false for a null node.
        /// </summary>
        public bool ContainsNode(string targetId, GeometryLeftViewModel.TreeNodeViewModel? node)
        {
            if (node == null) return false;
            if (node.TreeNodeId == targetId) return true;

            if (node.ChildDevice != null)
            {
                foreach (var child in node.ChildDevice)
                {
                    if (ContainsNode(targetId, child)) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true if the node or any node below it is flagged. The expand-click branch uses
        /// it to decide whether to refresh the view.
        /// </summary>
        public bool HasSelectedNode(GeometryLeftViewModel.TreeNodeViewModel? node)
        {
            if (node == null) return false;
            if (node.IsCurrentSelected) return true;

            if (node.ChildDevice != null)
            {
                foreach (var child in node.ChildDevice)
                {
                    if (HasSelectedNode(child)) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The arguments have the same shape as a TreeView SelectedItemChanged event, so the view
        /// model gets the same input whether the TreeView or this page's own code makes the
        /// selection.
        /// </summary>
        private void ManualTriggerSelectedItemChanged(TreeView treeView, GeometryLeftViewModel.TreeNodeViewModel? oldNode, GeometryLeftViewModel.TreeNodeViewModel? newNode)
        {
            // Nothing is sent when there is no new node, so a null selection must be sent to
            // SelectedChanged directly, as SelectFirstItemAfterDelete does.
            if (treeView == null || newNode == null) return;
            viewModel.SelectedChanged(new RoutedPropertyChangedEventArgs<object>(oldNode, newNode));
        }

        /// <summary>
        /// 向上尋找 visual tree 中的 TreeViewItem
        /// </summary>
        private TreeViewItem? FindTreeViewItem(DependencyObject obj)
        {
            // Climbs visual parents from the pressed element and returns the nearest TreeViewItem.
            // For nested items this is the innermost one, the node actually clicked.
            while (obj != null)
            {
                if (obj is TreeViewItem item) return item;
                obj = System.Windows.Media.VisualTreeHelper.GetParent(obj);
            }
            return null;
        }

        /// <summary>
        /// Recurses through ChildDevice. A null collection or null entry is skipped.
        /// </summary>
        private void ClearSelectedNodes(IEnumerable<GeometryLeftViewModel.TreeNodeViewModel> nodeCollection, ClearNodeRule rule)
        {
            if (nodeCollection == null) return;
            foreach (var node in nodeCollection)
            {
                if (node == null) continue;
                // Stage nodes are skipped only for themselves; their children are still visited
                // and cleared.
                bool shouldClear = rule switch
                {
                    ClearNodeRule.All => true,
                    ClearNodeRule.NonStageOnly => node.DeviceType != ObjectTypes.Stage,
                    _ => true
                };

                if (shouldClear)
                {
                    node.IsCurrentSelected = false;
                }
                if (node.ChildDevice != null && node.ChildDevice.Any())
                {
                    ClearSelectedNodes(node.ChildDevice, rule);
                }
            }
        }

        /// <summary>
        /// Builds a new list on each call, ordered like the tree on screen: a parent first, then
        /// its children in order. Arrow keys and range clicks rely on this order for index
        /// arithmetic.
        /// </summary>
        private List<GeometryLeftViewModel.TreeNodeViewModel> GetAllTreeNodes()
        {
            var result = new List<GeometryLeftViewModel.TreeNodeViewModel>();
            CollectAllNodes(viewModel.DeviceCollection, result);
            return result;
        }

        /// <summary>
        /// Appends in pre-order. Nested nodes always follow their parent, so the range between two
        /// indexes covers exactly the rows displayed between them when all nodes are expanded.
        /// </summary>
        private void CollectAllNodes(IEnumerable<GeometryLeftViewModel.TreeNodeViewModel> nodeCollection, List<GeometryLeftViewModel.TreeNodeViewModel> result)
        {
            if (nodeCollection == null) return;
            foreach (var node in nodeCollection)
            {
                // Stage nodes and their whole subtree are left out, so keyboard navigation, range
                // selection and the selection count never see them.
                if (node == null || node.DeviceType == ObjectTypes.Stage)
                {
                    // 忽略舞台不納入導覽列表中
                    continue;
                }
                result.Add(node);
                if (node.ChildDevice != null && node.ChildDevice.Any())
                {
                    CollectAllNodes(node.ChildDevice, result);
                }
            }
        }

        /// <summary>
        /// Returns true when the selection holds both top-level and nested nodes. Every caller sets
        /// SortIsEnabled to the opposite. Example: a selected top-level group and a selected child
        /// give levels {1, 2}, so the result is true and sorting is disabled.
        /// </summary>
        private bool IsMixedLevelSelected()
        {
            // 以「TreeNodeViewModel」為鍵的 Dictionary 記錄階層
            var selectedList = new List<GeometryLeftViewModel.TreeNodeViewModel>();
            // Each selected node gets one level entry. Stage nodes are counted here, unlike in the
            // flat navigation list.
            var nodeLevelDict = new Dictionary<GeometryLeftViewModel.TreeNodeViewModel, int>();

            // 從第一層開始檢查
            CollectSelectedNodesWithLevel(viewModel.DeviceCollection, selectedList, nodeLevelDict, 1);

            // 當沒有任何選取項目時，直接回傳 false
            if (selectedList.Count == 0)
            {
                return false;
            }

            // 如果有選中項目，則檢查其階層數是否跨不同層級
            return nodeLevelDict.Values.Distinct().ToList().Count > 1;
        }

        /// <summary>
        /// Level 1 is used only for the collection passed in. Every recursive call passes 2.
        /// </summary>
        private void CollectSelectedNodesWithLevel(
            IEnumerable<GeometryLeftViewModel.TreeNodeViewModel> nodes,
            List<GeometryLeftViewModel.TreeNodeViewModel> selectedList,
            Dictionary<GeometryLeftViewModel.TreeNodeViewModel, int> nodeLevelDict,
            int currentLevel = 1)
        {
            if (nodes == null) return;

            // A null ChildDevice ends the recursion through the null check at the top.
            foreach (var node in nodes)
            {
                // 若該項目當前有被選取
                if (node.IsCurrentSelected)
                {
                    selectedList.Add(node);
                    nodeLevelDict[node] = currentLevel;
                }

                // Children are always recorded at level 2 whatever their depth, so nodes below the
                // second level count as level 2; the mixed-level check only tells top-level nodes
                // from nested ones.
                CollectSelectedNodesWithLevel(node.ChildDevice, selectedList, nodeLevelDict, 2);
            }
        }

        /// <summary>
        /// Counts only flagged nodes from the flat list, so Stage nodes are excluded.
        /// </summary>
        private int GetSelectedNodeCount()
        {
            return GetAllTreeNodes().Count(n => n.IsCurrentSelected);
        }

        /// <summary>
        /// The device family. It shares no type with IsOutlineGroup, so a node is in at most one
        /// family. Types in neither family, such as Stage, fall outside both.
        /// </summary>
        private bool IsDeviceGroup(ObjectTypes type)
        {
            return type == ObjectTypes.ProjectorGroup ||
                    type == ObjectTypes.CameraGroup ||
                    type == ObjectTypes.MaskModelGroup ||
                    type == ObjectTypes.MaskGroup;
        }

        /// <summary>
        /// The outline family. The mouse and keyboard handlers never let it share a selection with
        /// the device family.
        /// </summary>
        private bool IsOutlineGroup(ObjectTypes type)
        {
            return type == ObjectTypes.OutlineGroup ||
                   type == ObjectTypes.CaptureArea ||
                   type == ObjectTypes.MeasureArea;
        }

        /// <summary>
        /// Runs for each node's Grid before its context menu appears.
        /// </summary>
        private void Grid_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var grid = sender as Grid;
            if (grid != null)
            {
                // The cast gives null when the Grid's DataContext is not a tree node. That null is
                // still passed to MouseRightButtonUp.
                var node = grid.DataContext as GeometryLeftViewModel.TreeNodeViewModel;
                // Rename and delete act on the node whose menu is opened.
                viewModel.MouseRightButtonUp(node);
                // The context menu is suppressed only when both Delete and Rename are collapsed,
                // so no empty menu is shown.
                if (node != null && node.IsGridMenuItemShow == Visibility.Collapsed && node.IsGridMenuItemUpdateNameShow == Visibility.Collapsed)
                {
                    e.Handled = true;
                }
            }
        }
    }
}
