/*
 * Code-behind for a WPF page that lists projector devices and lets the user drag them, show their
 * numbers, and change their layout and blending from a context menu. The mouse handlers share
 * three fields: listLstView_MouseLeftButtonDown arms isDrop, ListView_MouseMove uses it to start a
 * drag with a cursor rendered from an item template, and ListView_GiveFeedback applies that cursor
 * during the drag. While a submenu is open, isMenu blocks both dragging and the number display
 * triggered on mouse-up. Menu commands either send the selected DeviceInfoItem over
 * WeakReferenceMessenger or, for blending, drive the ProjectorController directly and record the
 * applied values in the view model's current-setting dictionary.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;
using LorviZa.ViewModels.Messager;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.Views.Windows;
using IIAController.Controller;
using GarvoLio.Data;
using LorviZa.ViewModels.Contents;
using LorviZa.Models;
using LorviZa.Model;

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// ContentAreaProjectorLayoutPage.xaml の相互作用ロジック
    /// </summary>
    public partial class ContentAreaProjectorLayoutPage : Wpf.Ui.Controls.UiPage
    {
        /// <summary>
        /// Created in the constructor and assigned as DataContext before InitializeComponent, so
        /// XAML bindings resolve against it from the start.
        /// </summary>
        ContentAreaProjectorLayoutPageViewModel _vm;
        CenterFloatingWindow centerFloatingWindow = null;

        // イメージを取り込むためのカーソル
        Cursor customCursor = null;

        // ドロップ可能判断フラグ
        private bool isDrop = false;

        // メニュー表示状態「true: 表示中、false: 非表示」を表すフラグ
        private bool isMenu = false;

        public ContentAreaProjectorLayoutPage()
        {
            _vm = new ContentAreaProjectorLayoutPageViewModel();

            this.DataContext = _vm;

            InitializeComponent();
        }

        /// <summary>
        /// Deactivates the view model and detaches it from the page, after which the page's
        /// bindings no longer see _vm.
        /// </summary>
        public void Dispose()
        {
            _vm.IsActive = false;
            this.DataContext = null;
        }

        void UiPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Sends "2" on the FloatingCenterWinShow token when the page loads; UiPage_Unloaded
            // sends "1" on the same token.
            WeakReferenceMessenger.Default.Send("2", MessageToken.FloatingCenterWinShow);
        }

        void UiPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Projection mode is switched off on unload, so imgLstView_PreviewMouseUp does nothing
            // until the view model sets it again.
            _vm.IsProjection = false;
            WeakReferenceMessenger.Default.Send("1", MessageToken.FloatingCenterWinShow);
        }

        #region imgLstView TreeView Drag Drop
        /// <summary>
        /// A drag starts only when the left button is held, an item is selected, the last
        /// button-down armed isDrop outside the scrollbar strip, and no submenu is open.
        /// </summary>
        private void ListView_MouseMove(object sender, MouseEventArgs e)
        {
            ListView _listView = sender as ListView;
            if (_listView != null && e.LeftButton == MouseButtonState.Pressed && _listView.SelectedItem != null && isDrop && !isMenu)
            {
                // The pointer's visual source is walked up to its ListViewItem; moving over empty
                // list space yields null and nothing happens.
                ListViewItem li = Utilities.Utilities.FindAncestor<ListViewItem>((DependencyObject)e.OriginalSource);
                if (li != null)
                {
                    DeviceInfoItem deviceInfoItem = (DeviceInfoItem)li?.DataContext;
                    try
                    {
                        if (deviceInfoItem != null)
                        {
                            // Linked devices get the error image with a uniform margin, and others
                            // get the drag arrow with 10 at the bottom. This is set before the
                            // template is rendered so the cursor picture shows it.
                            if (!deviceInfoItem.IsLinkDevice)
                            {
                                deviceInfoItem.DropCursorStatePath = "pack://application:,,,/Resources/pj_drag_arrow.png";
                                deviceInfoItem.CursorMargin = new Thickness(0, 0, 0, 10);
                            }
                            else
                            {
                                deviceInfoItem.DropCursorStatePath = "pack://application:,,,/Resources/pj_drag_error.png";
                                deviceInfoItem.CursorMargin = new Thickness(5);
                            }
                        }
                        else
                        {
                            // Thrown into the catch below, so a row without a DeviceInfoItem is
                            // only logged and no drag starts.
                            throw new InvalidOperationException($"ContentAreaProjectorLayoutPage.xaml.cs ListView_MouseMove deviceInfoItem is null");
                        }

                        // The createVisualTemplate resource is rendered into a detached
                        // ContentPresenter sized to the row. It is then measured and arranged so
                        // it has a layout before CursorHelper converts it into a cursor.
                        object template = FindResource("createVisualTemplate");

                        ContentPresenter visual = new ContentPresenter();
                        visual.ContentTemplate = (DataTemplate)template;

                        if (li != null)
                        {
                            visual.Width = li.ActualWidth;
                            visual.Height = li.ActualHeight;
                            visual.Measure(li.DesiredSize);

                            visual.DataContext = li.DataContext;
                            visual.UpdateLayout();
                            visual.Arrange(new Rect(li.DesiredSize));

                            customCursor = CursorHelper.CreateCursor(visual);

                            // DoDragDrop runs the drag loop synchronously; during it
                            // ListView_GiveFeedback swaps in customCursor because the effect
                            // offered is Copy.
                            DragDrop.DoDragDrop(_listView, _listView.SelectedItem, DragDropEffects.Copy);
                        }
                        else
                        {
                            throw new InvalidOperationException($"ContentAreaProjectorLayoutPage.xaml.cs ListView_MouseMove selectViewItem is null");
                        }
                    } catch (InvalidOperationException ioe)
                    {
                        LogUtils.Error(ioe);
                    }

                }
            }
        }

        /// <summary>
        /// Dragging is armed only for clicks left of a strip 20 wide scaled by DpiScaleX. With
        /// ActualWidth 300 and DpiScaleX 1.5, clicks at X of 270 or more leave isDrop false, so
        /// dragging the scrollbar cannot start a device drag.
        /// </summary>
        private void listLstView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            isDrop = false;
            Point mousePos = e.GetPosition(deviceListView);

            // 現在のDPIスケールを取得
            DpiScale dpiScale = VisualTreeHelper.GetDpi(this);

            // スクロールバーの判定
            if (deviceListView != null && mousePos.X < deviceListView.ActualWidth - (20 * dpiScale.DpiScaleX))
            {
                isDrop = true;
            }
        }

        /// <summary>
        /// On mouse-up in projection mode, clicking the row that is already DeviceSelectItem shows
        /// that projector's number on its device and blanks every other projector.
        /// </summary>
        private void imgLstView_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_vm.IsProjection)
            {
                // Disarms dragging, so the next drag needs a fresh button-down outside the
                // scrollbar strip.
                isDrop = false;

                ListViewItem selectViewItem = Utilities.Utilities.FindAncestor<ListViewItem>((DependencyObject)e.OriginalSource);
                ContentsOutlineSimObject pjLayoutObject = (ContentsOutlineSimObject)MasterDataManager.Default.GetObject(_vm.ObjectId);
                if (selectViewItem != null && _vm.DeviceSelectItem != null)
                {
                    DeviceInfoItem deviceInfoItem = (DeviceInfoItem)selectViewItem.Content;
                    if (!isMenu)
                    {
                        // Compares the clicked row's content with the view model's
                        // DeviceSelectItem; a click on any other row does nothing.
                        if (_vm.DeviceSelectItem.Equals(selectViewItem.Content))
                        {
                            ProgressBarWindow.ShowDialog(() =>
                            {
                                // Each projector is handled on a Parallel.For iteration inside the
                                // progress dialog's action, so controller calls for different
                                // projectors can run concurrently; entries that are not
                                // ProjectorObject are skipped.
                                Parallel.For(0, _vm.AllProjectorList.Count, (i) =>
                                {
                                    if (_vm.AllProjectorList[i] is ProjectorObject obj)
                                    {
                                        // The controller may be null, and the null-conditional
                                        // calls below then skip that projector.
                                        ProjectorController controller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, obj.ObjId);
                                        if (obj.ObjId.Equals(deviceInfoItem.DeviceID))
                                        {
                                            // Only the last two digits are shown: ObjNumId 1203
                                            // gives 3, and 57 gives 57.
                                            int shownNumber = obj.ObjNumId % 100;
                                            controller?.ShowProjectorNumber(shownNumber);
                                        }
                                        else
                                        {
                                            // Every projector other than the clicked one has its
                                            // number hidden and the test pattern named Black
                                            // applied.
                                            controller?.HideProjectorNumber();
                                            controller?.SetTestPatternByName("Black");
                                        }
                                    }
                                });
                            });
                        }
                    }
                }
            }
        }

        private void imgLstView_Drop(object sender, DragEventArgs e)
        {
        }

        /// <summary>
        /// While a Copy drag runs and a cursor was built, this replaces the system drag cursor; the
        /// event is marked handled either way.
        /// </summary>
        private void ListView_GiveFeedback(object sender, System.Windows.GiveFeedbackEventArgs e)
        {
            if (e.Effects == DragDropEffects.Copy && customCursor != null)
            {
                e.UseDefaultCursors = false;
                Mouse.SetCursor(customCursor);
            }
            e.Handled = true;
        }
        #endregion

        #region プロジェクションレイアウト用右クリック時の制御
        private void Menu_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Sends the right-clicked row's DeviceInfoItem on ProjectorMoveUpPjlayoutRect; the move
        /// itself is done by whichever recipient is registered for that token.
        /// </summary>
        private void menuUp_Click(object sender, RoutedEventArgs e)
        {
            // 選択プロジェクター移動（上方向）
            DeviceInfoItem deviceItem = (sender as MenuItem)?.DataContext as DeviceInfoItem;
            WeakReferenceMessenger.Default.Send(deviceItem, MessageToken.ProjectorMoveUpPjlayoutRect);
        }

        /// <summary>
        /// Same as menuUp_Click, but on the ProjectorMoveDownPjlayoutRect token.
        /// </summary>
        private void menuDown_Click(object sender, RoutedEventArgs e)
        {
            // 選択プロジェクター移動（下方向）
            DeviceInfoItem deviceItem = (sender as MenuItem)?.DataContext as DeviceInfoItem;
            WeakReferenceMessenger.Default.Send(deviceItem, MessageToken.ProjectorMoveDownPjlayoutRect);
        }

        /// <summary>
        /// Setting isMenu blocks drag starts and the mouse-up number display until
        /// MenuItem_SubmenuClosed clears it. The row under the menu is also stored as
        /// DeviceSelectItem.
        /// </summary>
        private void MenuItem_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            isMenu = true;
            // 右クリック 選択プロジェクター情報保持
            MenuItem menu = sender as MenuItem;
            if (menu != null)
            {
                DeviceInfoItem deviceInfoItem = menu.DataContext as DeviceInfoItem;
                _vm.DeviceSelectItem = deviceInfoItem;
            }
        }

        /// <summary>
        /// プロジェクター登録解除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuUnregister_Click(object sender, RoutedEventArgs e)
        {
            DeviceInfoItem deviceItem = (sender as MenuItem)?.DataContext as DeviceInfoItem;
            // Unregistration is carried out by the recipients of ProjectorPjlayoutItemUnregister.
            WeakReferenceMessenger.Default.Send(deviceItem, MessageToken.ProjectorPjlayoutItemUnregister);
        }

        /// <summary>
        /// ブレンディング（geometry/edge blending切り替え）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuSetGeometry_Click(object sender, RoutedEventArgs e)
        {
            // 選択プロジェクター指定
            DeviceInfoItem deviceItem = (sender as MenuItem)?.DataContext as DeviceInfoItem;

            try
            {
                // A menu item without a DeviceInfoItem throws into the catch below and is only
                // logged.
                if (deviceItem == null)
                {
                    throw new InvalidOperationException($"ContentAreaProjectorLayoutPage.xaml.cs menuSetGeometry_Click deviceItem is null");
                }
                var projectorObtHelper = MasterDataManager.Default.GetObject(deviceItem.DeviceID) as ProjectorObject;

                // Configured values come from _projectorSettingDic, while the values actually sent
                // are tracked in _projectorCurrentSettingDic; both are keyed by DeviceID.
                ProjectorSettingValue settingValue = _vm._projectorSettingDic[deviceItem.DeviceID];
                IIAPjCmdValueSet geoPjCmd = new IIAPjCmdValueSet();
                // All controller commands and the IsGeometry toggle run inside the progress
                // dialog's action.
                ProgressBarWindow.ShowDialog(() =>
                {
                    ProjectorController controller = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, deviceItem.DeviceID) as ProjectorController;
                    if (controller != null)
                    {
                        // Geometry is switched only when the configured GeoIndex is 3, 4 or 5. If
                        // IsGeometry is true, 0 with name "OFF" is sent; otherwise the configured
                        // index is sent, so GeoIndex 4 sends 4 with name "PC2".
                        if (settingValue.GeoIndex == 3 || settingValue.GeoIndex == 4 || settingValue.GeoIndex == 5)
                        {
                            if (deviceItem.IsGeometry)
                            {
                                geoPjCmd.valueIdx = 0;
                            }
                            else
                            {
                                geoPjCmd.valueIdx = settingValue.GeoIndex;
                            }
                            if (geoPjCmd.valueIdx == 0)
                            {
                                geoPjCmd.valueName = "OFF";
                            }
                            else if (geoPjCmd.valueIdx == 3)
                            {
                                geoPjCmd.valueName = "PC1";
                            }
                            else if (geoPjCmd.valueIdx == 4)
                            {
                                geoPjCmd.valueName = "PC2";
                            }
                            else if (geoPjCmd.valueIdx == 5)
                            {
                                geoPjCmd.valueName = "PC3";
                            }
                            controller.SetGeometoryMode(geoPjCmd);
                        }

                        // The current valueIdx is stored as the device's current GeoIndex; a new
                        // entry starts with EdgeBlendingIndex -1.
                        if (!_vm._projectorCurrentSettingDic.ContainsKey(deviceItem.DeviceID))
                        {
                            _vm._projectorCurrentSettingDic.Add(deviceItem.DeviceID, new ProjectorSettingValue() { GeoIndex = geoPjCmd.valueIdx, EdgeBlendingIndex = -1 });
                        }
                        else
                        {
                            _vm._projectorCurrentSettingDic[deviceItem.DeviceID].GeoIndex = geoPjCmd.valueIdx;
                        }

                        // Edge blending is switched only when the configured EdgeBlendingIndex is
                        // 1, reusing geoPjCmd. It follows the same IsGeometry state: true sends 0
                        // "OFF", false sends 1 "ON".
                        if (settingValue.EdgeBlendingIndex == 1)
                        {
                            int Index = deviceItem.IsGeometry ? 0 : 1;
                            geoPjCmd.valueIdx = Index;
                            if (Index == 0)
                            {
                                geoPjCmd.valueName = "OFF";
                            }
                            else
                            {
                                geoPjCmd.valueName = "ON";
                            }
                            controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", geoPjCmd);

                        }
                        if (settingValue.EdgeBlendingIndex == 1 && _vm._projectorCurrentSettingDic.ContainsKey(deviceItem.DeviceID))
                        {
                            // Written only when edge blending was sent, so a skipped step leaves
                            // the current EdgeBlendingIndex as it is.
                            _vm._projectorCurrentSettingDic[deviceItem.DeviceID].EdgeBlendingIndex = geoPjCmd.valueIdx;
                        }
                        // IsGeometry flips after the commands, so the next click sends the
                        // opposite values; with a null controller nothing is sent and it does not
                        // flip.
                        deviceItem.IsGeometry = !deviceItem.IsGeometry;
                    }
                });
            }
            catch (InvalidOperationException ioe)
            {
                LogUtils.Error(ioe);
            }
        }

        private void MenuItem_SubmenuClosed(object sender, RoutedEventArgs e)
        {
            // メニューが閉じられたことをフラグで管理する
            isMenu = false;
        }
        #endregion

        #region スクロールイベント

        /// <summary>
        /// Re-raises the wheel as a new MouseWheelEvent on deviceListView so scrolling over nested
        /// elements still scrolls the list; the original event is not marked handled.
        /// </summary>
        private void listLstView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {

            var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            eventArg.RoutedEvent = MouseWheelEvent;
            eventArg.Source = sender;
            deviceListView.RaiseEvent(eventArg);
        }
        #endregion

        #region スクロールとコンボボックスの連動防止

        /// <summary>
        /// Marking the wheel event handled stops it from travelling further up its route from the
        /// ComboBox.
        /// </summary>
        private void ComboBox_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Keyboard events routed here are marked handled, so they go no further along their route.
        /// </summary>
        private void ComboBox_PreviewKeyBoard(object sender, KeyboardEventArgs e)
        {
            e.Handled = true;
        }
        #endregion
    }

}
