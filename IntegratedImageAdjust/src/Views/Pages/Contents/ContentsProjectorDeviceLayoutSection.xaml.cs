/*
 * Drives a list of projector devices, deviceListView, inside a page section. Items can be dragged
 * with a cursor rendered from the item itself, and context-menu actions are forwarded as
 * WeakReferenceMessenger messages. The geometry toggle instead sends geometry-mode and
 * edge-blending commands straight to the device's ProjectorController and records them in the view
 * model's current-setting dictionary. Handlers share state through fields: isDrop is set on
 * mouse-down and gates drag starts, isMenu is true while a device submenu is open, and
 * customCursor is built in MouseMove and shown by GiveFeedback. Loading shows a reused
 * ContentsRootPanel in the GeomtryPage service, unloading clears IsProjection, and Dispose
 * deactivates the view model.
 */
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using Newtonsoft.Json.Linq;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using LorviZa.ViewModels.Contents;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Wpf.Ui.Controls;
using DataFormats = System.Windows.DataFormats;
using ListView = System.Windows.Controls.ListView;
using ListViewItem = System.Windows.Controls.ListViewItem;
using MenuItem = System.Windows.Controls.MenuItem;

namespace LorviZa.Views.Pages.Contents
{
    public partial class ContentsProjectorDeviceLayoutSection : UiPage, IDisposable
    {
        /// <summary>
        /// The view model must exist and be the DataContext before InitializeComponent, so bindings
        /// created from XAML attach to it.
        /// </summary>
        public ContentsProjectorDeviceLayoutSection()
        {
            _viewModel = new ContentsProjectorDeviceLayoutSectionViewModel();

            DataContext = _viewModel;

            // 畫面の初期化
            this.InitializeComponent();
        }


        /// <summary>
        /// Only the view model link is released here; contentsRootPanel and customCursor are left
        /// as they are.
        /// </summary>
        public void Dispose()
        {
            _viewModel.IsActive = false;

            // Disable referenced ViewModel object
            this.DataContext = null;
        }
        ContentsProjectorDeviceLayoutSectionViewModel _viewModel = null;
        #region UiPage_Loaded
        /// <summary>
        /// One ContentsRootPanel is created lazily on the first load and shown again on later
        /// loads. If the GeomtryPage service returns null, nothing is created or shown.
        /// </summary>
        private void UiPage_Loaded(object sender, RoutedEventArgs e)
        {
            var contentDisplayPage = App.GetService<GeomtryPage>();
            if (contentDisplayPage != null)
            {
                if (contentsRootPanel == null)
                {
                    contentsRootPanel = new ContentsRootPanel();
                }
                contentDisplayPage.ShowPanel(contentsRootPanel);
            }
        }
        #endregion
        #region UiPage_Unloaded
        /// <summary>
        /// imgLstView_PreviewMouseUp checks IsProjection before sending any projector command, so
        /// this stops those commands once the page is gone.
        /// </summary>
        private void UiPage_Unloaded(object sender, RoutedEventArgs e)
        {
            _viewModel.IsProjection = false;
        }
        #endregion

        #region PreviewMouseWheel
        /// <summary>
        /// Marking the preview event handled swallows wheel input for this control, so scrolling
        /// over it cannot change its value.
        /// </summary>
        private void cmbFMP_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = true;
        }
        #endregion


        #region PreviewKeyBoard
        /// <summary>
        /// Two overloads share this name. This one, taking KeyboardEventArgs, swallows the event,
        /// while the KeyEventArgs overload below leaves it untouched.
        /// </summary>
        private void cmbFMP_PreviewKeyBoard(object sender, KeyboardEventArgs e)
        {
            e.Handled = true;
        }

        private void cmbFMP_PreviewKeyBoard(object sender, KeyEventArgs e)
        {
            //do nothing
        }
        #endregion

        #region ListView_MouseMove
        /// <summary>
        /// A drag starts only when all of these hold: the left button is held, the list has a
        /// selected item, the last press landed outside the right-hand strip (isDrop), and no
        /// device submenu is open (isMenu false).
        /// </summary>
        private void ListView_MouseMove(object sender, MouseEventArgs e)
        {
            ListView listLstView = sender as ListView;
            if (listLstView != null &&
                (e.LeftButton == MouseButtonState.Pressed) &&
                (listLstView.SelectedItem != null) &&
                isDrop && !isMenu)
            {
                // The ListViewItem is found by walking up from the element actually under the
                // pointer. If the pointer is not over an item, no drag is started.
                ListViewItem listViewItem = LorviZa.Utilities.Utilities.FindAncestor<ListViewItem>((DependencyObject)e.OriginalSource);
                if (listViewItem != null)
                {
                    try
                    {
                        var deviceInfoItem = (DeviceInfoItem)listViewItem?.DataContext;
                        // A null item is thrown and caught below, so it is logged and the drag is
                        // abandoned instead of failing later.
                        if (null == deviceInfoItem)
                        {
                            throw new InvalidOperationException("ContentsProjectorDeviceLayoutSection.xaml.cs ListView_MouseMove deviceInfoItem is null");
                        }
                        // Linked devices get the error arrow with an even margin of 5, and others
                        // get the drag arrow with a bottom margin of 10. These values are set on
                        // the item before the drag visual below is built from it.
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

                        // The drag visual is an off-screen ContentPresenter with the item's size
                        // and data. Because it is not in any visual tree, it has to be measured
                        // and arranged by hand before CursorHelper renders it into a cursor.
                        var template = FindResource("createVisualTemplate");
                        ContentPresenter cp = new ContentPresenter();
                        cp.ContentTemplate = template as DataTemplate;
                        cp.Width = listViewItem.ActualWidth;
                        cp.Height = listViewItem.ActualHeight;
                        cp.Measure(listViewItem.DesiredSize);

                        cp.DataContext = listViewItem.DataContext; // 设置数据上下文
                        cp.UpdateLayout(); // 更新布局
                        cp.Arrange(new Rect(listViewItem.DesiredSize)); // 强制布局

                        customCursor = CursorHelper.CreateCursor(cp);
                        // DoDragDrop blocks until the drag ends, and ListView_GiveFeedback shows
                        // customCursor while it runs. The payload is the list's SelectedItem.
                        DragDrop.DoDragDrop(listLstView, listLstView.SelectedItem, DragDropEffects.Copy);
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                        return;
                    }
                }
            }
        }
        #endregion

        #region listLstView_MouseLeftButtonDown
        /// <summary>
        /// isDrop is cleared on every press and set again only when the press X is left of the
        /// width minus 20 scaled by DpiScaleX. For example, with a width of 300 and a scale of 1.5
        /// the limit is 270, so a press at 280 does not allow a drag.
        /// </summary>
        private void listLstView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            isDrop = false;
            Point point = e.GetPosition(deviceListView);
            DpiScale dpi = VisualTreeHelper.GetDpi(this);
            if ((null != deviceListView) && (point.X < deviceListView.ActualWidth - (20 * dpi.DpiScaleX)))
            {
                isDrop = true;
            }

        }
        #endregion


        #region imgLstView_PreviewMouseUp
        /// <summary>
        /// Runs only while projecting. It identifies a projector only when no submenu is open and
        /// the clicked item equals DeviceSelectItem, which is set when a device submenu opens.
        /// </summary>
        private void imgLstView_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_viewModel.IsProjection)
            {
                isDrop = false;
                ListViewItem listViewItem = LorviZa.Utilities.Utilities.FindAncestor<ListViewItem>((DependencyObject)e.OriginalSource);

                ContentsOutlineObject contentsOutlineObject = MasterDataManager.Default.GetObject(_viewModel.ObjectId) as ContentsOutlineObject;
                // 多個Device取消選擇時使用到
                if (listViewItem != null)
                {
                    if (_viewModel.DeviceSelectItem != null)
                    {
                        DeviceInfoItem dataContext = (DeviceInfoItem)listViewItem.Content;
                        if (isMenu == false)
                        {
                            if (_viewModel.DeviceSelectItem.Equals(listViewItem.Content))
                            {
                                ProgressBarWindow.ShowDialog(() =>
                                {
                                    // All projectors are handled in parallel inside the progress
                                    // dialog. Entries that are not ProjectorObject are skipped,
                                    // and a missing controller is skipped through the
                                    // null-conditional calls.
                                    Parallel.For(0, _viewModel.AllProjectorList.Count, (int i) =>
                                    {
                                        if (_viewModel.AllProjectorList[i] is ProjectorObject projectorObject)
                                        {
                                            ProjectorController pc = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, projectorObject.ObjId) as ProjectorController;
                                            if (projectorObject.ObjId.Equals(dataContext.DeviceID) == true)
                                            {
                                                // The number shown is the last two digits of
                                                // ObjNumId; for example, 1203 % 100 gives 3.
                                                int no = projectorObject.ObjNumId % 100;
                                                pc?.ShowProjectorNumber(no);
                                            }
                                            else
                                            {
                                                pc?.HideProjectorNumber(); // 先把Projector的黑白格關閉，有可能用 SetDeviceStatus 停止調整時，格線沒有關閉的情形。
                                                pc?.SetTestPatternByName("Black");
                                            }
                                        }
                                    });
                                });
                            }
                        }

                    }

                }

            }
        }
        #endregion

        #region imgLstView_Drop
        private void imgLstView_Drop(object sender, DragEventArgs e)
        {
        }
        #endregion

        #region ListView_GiveFeedback
        /// <summary>
        /// The custom cursor replaces the default only for Copy drags when one has been built. The
        /// event is marked handled in every case.
        /// </summary>
        private void ListView_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            if (e.Effects == DragDropEffects.Copy && customCursor != null)
            {
                e.UseDefaultCursors = false;
                Mouse.SetCursor(customCursor);
            }
            e.Handled = true;
        }
        #endregion

        #region Menu_PreviewMouseLeftButtonDown
        private void Menu_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
        #endregion


        #region menuUp_Click
        /// <summary>
        /// PJlayout 上移
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuUp_Click(object sender, RoutedEventArgs e)
        {
            // This handler only forwards the item; whatever receivers are registered for
            // ProjectorMoveUpPjlayoutRect perform the move.
            MenuItem menuItem = sender as MenuItem;
            DeviceInfoItem deviceItem = ((FrameworkElement)menuItem)?.DataContext as DeviceInfoItem;
            // 上移
            WeakReferenceMessenger.Default.Send<DeviceInfoItem, string>(deviceItem, MessageToken.ProjectorMoveUpPjlayoutRect);
        }
        #endregion

        #region menuDown_Click
        /// <summary>
        /// PJlayout 下移
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuDown_Click(object sender, RoutedEventArgs e)
        {
            // Forwards the item under the ProjectorMoveDownPjlayoutRect token, just as
            // menuUp_Click does.
            MenuItem menuItem = sender as MenuItem;
            DeviceInfoItem deviceItem = ((FrameworkElement)menuItem)?.DataContext as DeviceInfoItem;
            // 下移
            WeakReferenceMessenger.Default.Send<DeviceInfoItem, string>(deviceItem, MessageToken.ProjectorMoveDownPjlayoutRect);
        }
        #endregion

        #region MenuItem_SubmenuOpened
        /// <summary>
        /// 選取控制 Projector 的 Menu 項目時，ListView 需要關閉 MouseMove ，所以改用 isMenu 來控制
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItem_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            // isMenu stays true until MenuItem_SubmenuClosed, which blocks drag starts and
            // projector identification on mouse-up. The menu's device becomes DeviceSelectItem for
            // that mouse-up comparison.
            isMenu = true;
            MenuItem menuItem = sender as System.Windows.Controls.MenuItem;
            if (menuItem != null)
            {
                DeviceInfoItem deviceItem = menuItem.DataContext as DeviceInfoItem;
                _viewModel.DeviceSelectItem = deviceItem;
            }
        }

        #endregion

        #region menuUnregister_Click
        /// <summary>
        /// 取消註冊
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuUnregister_Click(object sender, RoutedEventArgs e)
        {
            // Unregistration is done by receivers of the ProjectorPjlayoutItemUnregister token,
            // not here.
            MenuItem menuItem = sender as MenuItem;
            DeviceInfoItem deviceItem = ((FrameworkElement)menuItem)?.DataContext as DeviceInfoItem;
            WeakReferenceMessenger.Default.Send<DeviceInfoItem, string>(deviceItem, MessageToken.ProjectorPjlayoutItemUnregister);
        }
        #endregion

        #region menuSetGeometry_Click
        /// <summary>
        /// 設定geo
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuSetGeometry_Click(object sender, RoutedEventArgs e) // Right menu use.
        {
            // Toggles geometry for the menu's device. A null item is logged and the method
            // returns. Otherwise the stored setting from _projectorSettingDic drives the commands,
            // sent inside the progress dialog. For example, with GeoIndex 4 and IsGeometry false
            // it sends PC2 and sets IsGeometry true; the next click sends OFF.
            MenuItem menuItem = sender as MenuItem;
            DeviceInfoItem deviceItem = ((FrameworkElement)menuItem)?.DataContext as DeviceInfoItem;
            try
            {
                if (null == deviceItem)
                {
                    throw new InvalidOperationException("ContentsProjectorDeviceLayoutSection.xaml.cs menuSetGeometry_Click deviceItem is null");
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }
            ProjectorObject pjObj = MasterDataManager.Default.GetObject(deviceItem?.DeviceID) as ProjectorObject;
            // The dictionary indexer throws KeyNotFoundException if the device has no stored
            // setting.
            ProjectorSettingValue settingValue = _viewModel._projectorSettingDic[deviceItem.DeviceID];
            IIAPjCmdValueSet iIAPjCmd = new IIAPjCmdValueSet();
            ProgressBarWindow.ShowDialog(() =>
            {
                ProjectorController pc = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, deviceItem.DeviceID) as ProjectorController;
                if (pc != null)
                {
                    if (settingValue.GeoIndex == 3 || settingValue.GeoIndex == 4 || settingValue.GeoIndex == 5) // 不是 Geo 的選項
                    {
                        // If geometry is currently on, this click turns it off by sending index 0.
                        // Otherwise it sends the stored PC index.
                        if (deviceItem.IsGeometry)
                        {
                            iIAPjCmd.valueIdx = 0;
                        }
                        else
                        {
                            iIAPjCmd.valueIdx = settingValue.GeoIndex;
                        }

                        // send geometrymode command
                        if (iIAPjCmd.valueIdx == 0)
                        {
                            iIAPjCmd.valueName = "OFF";
                        }
                        else if (iIAPjCmd.valueIdx == 3)
                        {
                            iIAPjCmd.valueName = "PC1";
                        }
                        else if (iIAPjCmd.valueIdx == 4)
                        {
                            iIAPjCmd.valueName = "PC2";
                        }
                        else if (iIAPjCmd.valueIdx == 5)
                        {
                            iIAPjCmd.valueName = "PC3";
                        }
                        pc.SetGeometoryMode(iIAPjCmd);
                    }

                    // The sent geometry index is recorded as the device's current setting, adding
                    // an entry with EdgeBlendingIndex -1 if none exists yet.
                    if (!_viewModel._projectorCurrentSettingDic.ContainsKey(deviceItem.DeviceID))
                    {
                        _viewModel._projectorCurrentSettingDic.Add(deviceItem.DeviceID, new ProjectorSettingValue() { GeoIndex = iIAPjCmd.valueIdx, EdgeBlendingIndex = -1 });
                    }
                    else
                    {
                        _viewModel._projectorCurrentSettingDic[deviceItem.DeviceID].GeoIndex = iIAPjCmd.valueIdx;
                    }



                    // Edge blending follows geometry only when it is stored as on (1); otherwise
                    // the current EdgeBlendingIndex is left as it is.
                    if (settingValue.EdgeBlendingIndex == 1)
                    {
                        // Edge blending is switched opposite to the current geometry state: OFF
                        // when geometry is on and about to be turned off, ON otherwise.
                        iIAPjCmd.valueIdx = deviceItem.IsGeometry ? 0 : 1;
                        // 再送 Egde Blend

                        if (iIAPjCmd.valueIdx == 0)
                        {
                            iIAPjCmd.valueName = "OFF";
                        }
                        else
                        {
                            iIAPjCmd.valueName = "ON";
                        }
                        pc.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", iIAPjCmd);
                    }
                    if (settingValue.EdgeBlendingIndex == 1 && _viewModel._projectorCurrentSettingDic.ContainsKey(deviceItem.DeviceID))
                    {
                        _viewModel._projectorCurrentSettingDic[deviceItem.DeviceID].EdgeBlendingIndex = iIAPjCmd.valueIdx;
                    }
                    // IsGeometry is flipped last, so every check above sees the state from before
                    // the click.
                    deviceItem.IsGeometry = !deviceItem.IsGeometry;

                }
            });
        }
        #endregion

        #region MenuItem_SubmenuClosed
        /// <summary>
        /// Clearing isMenu lets drags and the mouse-up projector identification work again.
        /// </summary>
        private void MenuItem_SubmenuClosed(object sender, RoutedEventArgs e)
        {
            isMenu = false;
        }
        #endregion

        #region listLstView_PreviewMouseWheel
        /// <summary>
        /// A new wheel event with the same device, timestamp and delta is raised on deviceListView,
        /// with sender as Source, so the outer list receives the scroll.
        /// </summary>
        private void listLstView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            MouseWheelEventArgs wheel = new(e.MouseDevice, e.Timestamp, e.Delta);
            wheel.RoutedEvent = MouseWheelEvent;
            wheel.Source = sender;
            deviceListView.RaiseEvent(wheel);
        }
        #endregion


        /// <summary>
        /// Created on the first load and reused on every later load.
        /// </summary>
        private ContentsRootPanel contentsRootPanel = null;
        /// <summary>
        /// Built for each drag in ListView_MouseMove and kept afterwards; ListView_GiveFeedback
        /// only uses it while a drag runs.
        /// </summary>
        private Cursor customCursor;
        /// <summary>
        /// Set by the last left press, true only outside the right-hand strip, and cleared again on
        /// mouse-up while projecting.
        /// </summary>
        private bool isDrop = false;
        /// <summary>
        /// True while a device submenu is open.
        /// </summary>
        private bool isMenu = false;
    }
}
