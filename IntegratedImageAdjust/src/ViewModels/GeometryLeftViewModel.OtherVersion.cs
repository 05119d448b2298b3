using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LorviZa.ViewModels.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Wpf.Ui.Controls;
using Color = System.Drawing.Color;
using ContextMenu = System.Windows.Controls.ContextMenu;
using MenuItem = System.Windows.Controls.MenuItem;
using Point = System.Drawing.Point;
using System.Net.Http.Json;
using log4net;
using Microsoft.Win32;
using static Wpf.Ui.Controls.NumberBox;
using LorviZa.Views.Windows;

namespace LorviZa.ViewModels
{
    public partial class GeometryLeftViewModel : BasePageViewModel
    {
#if false // duplicate piece: the copy built is in GeometryLeftViewModel.cs, GeometryLeftViewModel.Commands.cs
        /// <summary>
        /// 左侧树状控件是否启用
        /// </summary>
        [ObservableProperty]
        private bool treeViewTopEnable;

        /// <summary>
        /// 左侧树状控件是否启用
        /// </summary>
        [ObservableProperty]
        private bool treeViewEnable;

        /// <summary>
        /// 基础控制栏是否启用
        /// </summary>
        [ObservableProperty]
        private bool basicControlEnable;

        /// <summary>
        /// 图像控制栏是否启用
        /// </summary>
        [ObservableProperty]
        private bool imageControlEnable;

        /// <summary>
        /// Stack控制栏是否启用
        /// </summary>
        [ObservableProperty]
        private bool stackControlEnable;

        /// <summary>
        /// Stack菜单列表
        /// </summary>
        [ObservableProperty]
        [NotNull]
        private ObservableCollection<string> stackList;

        /// <summary>
        /// Stack菜单列表选中Index
        /// </summary>
        [ObservableProperty]
        private int selectedStackIndex;

        /// <summary>
        /// 当前测试图像CMD的NAME
        /// </summary>
        [ObservableProperty]
        [NotNull]
        private string currentTestPatternCmdName;

        /// <summary>
        /// 当前测试图像按钮的显示名称
        /// </summary>
        [ObservableProperty]
        [NotNull]
        private string currentTestPatternShowName;

        /// <summary>
        /// 当前测试图像按钮的显示名称的KEY
        /// </summary>
        [ObservableProperty]
        [NotNull]
        private string currentTestPatternShowNameKey;

        /// <summary>
        /// 当前图像路径
        /// </summary>
        [ObservableProperty]
        [NotNull]
        private string currentTestPatternImage;

        /// <summary>
        /// 测试图像路径1
        /// </summary>
        [ObservableProperty]
        [NotNull]
        private string fMPTestPatternImageHR1;

        /// <summary>
        /// 测试图像路径2
        /// </summary>
        [ObservableProperty]
        [NotNull]
        private string fMPTestPatternImageHR2;

        /// <summary>
        /// 测试图像路径3
        /// </summary>
        [ObservableProperty]
        [NotNull]
        private string fMPTestPatternImageHR3;

        /// <summary>
        /// 测试图像路径4
        /// </summary>
        [ObservableProperty]
        [NotNull]
        private string fMPTestPatternImageHR4;

        /// <summary>
        /// 测试图像路径5
        /// </summary>
        [ObservableProperty]
        [NotNull]
        private string fMPTestPatternImageHR5;

        /// <summary>
        /// 测试图像显示与否1
        /// </summary>
        [ObservableProperty]
        private Visibility fMPTestPatternIsEnabledHR1;

        /// <summary>
        /// 测试图像显示与否2
        /// </summary>
        [ObservableProperty]
        private Visibility fMPTestPatternIsEnabledHR2;

        /// <summary>
        /// 测试图像显示与否3
        /// </summary>
        [ObservableProperty]
        private Visibility fMPTestPatternIsEnabledHR3;

        /// <summary>
        /// 测试图像显示与否4
        /// </summary>
        [ObservableProperty]
        private Visibility fMPTestPatternIsEnabledHR4;

        /// <summary>
        /// 测试图像显示与否5
        /// </summary>
        [ObservableProperty]
        private Visibility fMPTestPatternIsEnabledHR5;

        /// <summary>
        /// Load命令
        /// </summary>
        [RelayCommand]
        private void Loaded()
        {
            // The shutter is restored only while communication is up. The stored state for the
            // current PO number decides which command is sent.
            if (_communicationState)
            {
                // First() here is the query library's call. The null check below covers a PO
                // number that has no shutter row.
                var shutter = coreSystemModel.Db.Queryable<ED00012>().Where(i => i.PONo == Variable.PoNo).First();
                if (shutter != null)
                {
                    // "1" is the stored value for shutter open. Any other value, including an
                    // empty one, sends shutteroff.
                    if (shutter.ShutterState == "1")
                    {
                        SetShutter("shutteron");
                    }
                    else
                    {
                        SetShutter("shutteroff");
                    }
                }
            }

            // Only a non-empty language is checked, and only "Int16" is replaced. All other codes
            // are left as they are.
            if (!string.IsNullOrEmpty(Variable.Language))
            {
                // Loaded时语言无效（Int16）强制赋值英语(Int13)
                if (Variable.Language == "Int16")
                {
                    Variable.Language = "Int13";
                }
            }
            // Line breaks in the button caption are flattened to spaces. The name itself must not
            // be null, or Replace throws.
            CurrentTestPatternShowName = CurrentTestPatternShowName.Replace("\n", " ");
            TreeViewEnable = true;
            BasicControlEnable = true;
            ImageControlEnable = true;
            // The stack controls always start disabled on load, whatever state they were left in
            // before.
            StackControlEnable = false;
        }

        /// <summary>
        /// 右键up
        /// </summary>
        /// <param name="obj">传入数据</param>
        [RelayCommand]
        private void MouseRightButtonUp(object obj)
        {
            // The exact type is compared, so subclasses of TreeViewItem are ignored. Any other
            // sender gets no menu.
            if (obj.GetType() != typeof(TreeViewItem))
            {
                return;
            }

            var selectedTreeViewItem = (TreeViewItem)obj;
            // The item is selected before the menu is built, so the menu acts on the item that was
            // clicked.
            selectedTreeViewItem.IsSelected = true;
            //获取TreeView控件右键菜单所有信息
            string deviceIPtest = selectedTreeViewItem.Tag.ToString();
            // The root node gets no context menu.
            if (deviceIPtest == "root")
            {
                return;
            }

            _selectedTreeName = selectedTreeViewItem.Tag.ToString();

            // The menu is rebuilt on every right-click and replaces any menu the item had before.
            var contextMenu = new ContextMenu();

            var addCell = new MenuItem
            {
                Name = "AddCell",
                Tag = "AddCell",
                Header = "AddFMP",
                Command = AddFMPCommand
            };
            contextMenu.Items.Add(addCell);

            var refreshCell = new MenuItem
            {
                Name = "Refresh",
                Tag = "Refresh",
                Header = "Refresh",
                Command = LoadedCommand
            };
            contextMenu.Items.Add(refreshCell);

            var deleteCell = new MenuItem
            {
                Name = "Delete",
                Tag = "Delete",
                Header = "Delete",
                CommandParameter = selectedTreeViewItem,
                Command = DeleteDevicesCommand
            };
            contextMenu.Items.Add(deleteCell);

            var importCell = new MenuItem
            {
                Name = "Import",
                Tag = "Import",
                Header = "Import",
            };
            contextMenu.Items.Add(importCell);

            var exportCell = new MenuItem
            {
                Name = "Export",
                Tag = "Export",
                Header = "Export",
            };
            contextMenu.Items.Add(exportCell);

            selectedTreeViewItem.ContextMenu = contextMenu;
        }

        /// <summary>
        /// 右键down
        /// </summary>
        /// <param name="obj">传入数据</param>
        [RelayCommand]
        private void MouseRightButtonDown(object obj)
        {
            if (obj.GetType() != typeof(TreeViewItem))
            {
                return;
            }

            var selectedTreeViewItem = (TreeViewItem)obj;
            // The item is selected on button down so it is already the selected item when the
            // button-up handler runs.
            selectedTreeViewItem.IsSelected = true;
        }

        /// <summary>
        /// 鼠标左键down
        /// </summary>
        /// <param name="obj">传入数据</param>
        [RelayCommand]
        private void MouseLeftButtonDown(object obj)
        {
            if (obj.GetType() != typeof(TreeViewItem))
            {
                return;
            }

            var selectedTreeViewItem = (TreeViewItem)obj;
            selectedTreeViewItem.IsSelected = true;
        }

        /// <summary>
        /// ContextMenu Opening
        /// </summary>
        /// <param name="obj">传入数据</param>
        [RelayCommand]
        private void ContextMenuOpening(object obj)
        {
            var contextMenu = (ContextMenu)obj;
            // The menu opens to the right of the tree item.
            contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
            // _selectedIP and _selectedCell are refreshed from the global selection only when a
            // device IP is set. Otherwise they keep their last values.
            if (GlobalDataHelper<DeviceObjectMode>.Instance.SelectDevice.DeviceIP != null)
            {
                _selectedIP = GlobalDataHelper<DeviceObjectMode>.Instance.SelectDevice.DeviceIP;
                // Search is assumed to find the selected IP. A null result makes the DeviceCell
                // read throw.
                var selectDevice = GlobalDataHelper<DeviceObjectMode>.Instance.AllNodeDic.Search(new RowCol(_selectedIP));
                _selectedCell = selectDevice.DeviceCell;
            }
        }

        /// <summary>
        /// ContextMenu Closing
        /// </summary>
        /// <param name="obj">传入数据</param>
        [RelayCommand]
        private void ContextMenuClosing(object obj)
        {
        }

        /// <summary>
        /// AddFMP (Tree Item添加FMP)
        /// </summary>
        [RelayCommand]
        private void AddFMP()
        {
            // The find dialog is modal and owned by the main window. Its result is discarded.
            _ = new FindFMPWindow
            {
                Owner = Application.Current.MainWindow
            }.ShowDialog();
        }

        /// <summary>
        /// 删除Device。
        /// </summary>
        /// <param name="obj">传入数据</param>
        [RelayCommand]
        private void DeleteDevices(object obj)
        {
            // With no devices there is nothing to delete, and no confirmation is shown.
            if (GlobalCollectHelper<IIADeviceInfo>.Instance.AllDeviceslist.Count < 1)
            {
                return;
            }

            var messageWindow = new MessageWindow(new MessageError
            {
                ErrorCode = "I2-30034",
                ErrorType = GlobalDataDefine.DefineMessageInfo,
            });

            // Anything but an explicit confirm, including closing the dialog, cancels the delete.
            if (messageWindow.ShowDialog() != true)
            {
                return;
            }

            ED00099[] updData = null;
            // _selectedIP must already be set. "root" never names a device.
            if (GlobalCollectHelper<IIADeviceInfo>.Instance.AllDeviceslist.Count > 0 && !_selectedIP.Equals("root"))
            {
                var selected = GlobalCollectHelper<IIADeviceInfo>.Instance.AllDeviceslist.Find(val => val.DeviceIP == _selectedIP);
                if (selected != null)
                {
                    var deviceIP = selected.DeviceIP;
                    // The index is captured before removal, because the renumbering loops below
                    // start from it.
                    var index = Convert.ToInt32(selected.DeviceIndex);

                    GlobalCollectHelper<IIADeviceInfo>.Instance.Remove(selected);
                    // Removal comes before UpdateIndex so the remaining devices close the gap left
                    // at this index.
                    GlobalCollectHelper<IIADeviceInfo>.Instance.UpdateIndex(index);

                    // 在本地数据中删除对应数据。
                    IIASoftware.IIASoftwareService.ResetDevices(ref GlobalDataHelper<DeviceObjectMode>.Instance.AllNodeDic, AssemblyInfo.AssemblyConfigFileName);

                    // This snapshot is taken before the node is removed, so its positions are one
                    // ahead of the current dictionary. That is why the loops below read j + 1.
                    var allNodeList = GlobalDataHelper<DeviceObjectMode>.Instance.AllNodeDic.ToList();
                    // The node is fetched before Remove so its blank and empty cell counts can
                    // decide what is put back.
                    var deleteNode = GlobalDataHelper<DeviceObjectMode>.Instance.AllNodeDic.Search(new RowCol(deviceIP));
                    GlobalDataHelper<DeviceObjectMode>.Instance.AllNodeDic.Remove(new RowCol(deviceIP));
                    var infoLog = "DeviceList Remove【Assembly】：[AssemblyLine = " + Variable.AssemblyLine + " Chain = " + Variable.Chain + " AssemblyCode1 = " + Variable.AssemblyCode1 + " AssemblyCode2 = " + Variable.AssemblyCode2 + " Location = " + Variable.Location + " Location2 = " + Variable.Location2 + " WIPID = " + Variable.WIPID + " Sequence = " + Variable.Sequence + " StationNo = " + Variable.StationNo + " Slot = " + Variable.Slot + "][1][deviceIP = " + deviceIP + "]" + "SUCCESS";
                    Log.Info(infoLog);

                    // The FMP link table is updated only when connected. The row keeps existing,
                    // with its DeviceIP1 set to null.
                    if (Variable.FMPConnect)
                    {
                        var delFmpDevice = coreSystemModel.Db.Queryable<ED00097>().Where(i => i.DeviceIP1 == deviceIP).First();
                        if (delFmpDevice != null)
                        {
                            delFmpDevice.DeviceIP1 = null;
                            // Only DeviceIP1 is written back, so other columns of the row are not
                            // overwritten.
                            coreSystemModel.Db.Updateable(delFmpDevice).UpdateColumns(it => new { it.DeviceIP1 }).ExecuteCommand();
                        }
                    }

                    // rowCount and the remaining group devices are read after the node is removed,
                    // so they describe what is left in the group.
                    var tempDeviceInfo = GlobalDataHelper<DeviceObjectMode>.Instance.DisplayDevicStatus(new RowCol(deviceIP), out int rowCount);

                    if (Variable.FMPConnect)
                    {
                        // Only rows flagged "1" for this IP are turned off. Rows already at "0"
                        // are left alone.
                        updData = coreSystemModel.Db.Queryable<ED00099>()
                            .Where(i => i.DeviceFlag == "1" && i.DeviceIP.Equals(deviceIP)).ToArray();
                        if (updData != null && updData.Length > 0)
                        {
                            foreach (var item in updData)
                            {
                                item.DeviceFlag = "0";
                            }
                        }

                        if (updData != null)
                        {
                            coreSystemModel.Db.Updateable(updData).ExecuteCommand();
                        }
                    }

                    // A node with no blank cells but with empty cells is put back as a
                    // placeholder. Its first count is rowCount minus the remaining devices: 4 rows
                    // with 3 remaining gives 1.
                    if (deleteNode.NodeBlankCell == 0 && deleteNode.NodeEmptyCell != 0)
                    {
                        GlobalDataHelper<DeviceObjectMode>.Instance.AllNodeDic.Add(new DeviceObjectMode(new RowCol(deviceIP), 0, 0, rowCount - tempDeviceInfo.Count, tempDeviceInfo.Count));

                        var allNodeNewList = GlobalDataHelper<DeviceObjectMode>.Instance.AllNodeDic.ToList();
                        if (allNodeNewList.Count > 0)
                        {
                            // Each node after the deleted one is renumbered to its new one-based
                            // position. For index 2, the snapshot entry at 3 gets "3".
                            for (var j = index; j + 1 < allNodeList.Count; j++)
                            {
                                allNodeList[j + 1].Value.DeviceIndex = (j + 1).ToString();
                                GlobalDataHelper<DeviceObjectMode>.Instance.AllNodeDic[allNodeList[j + 1].Key] = allNodeList[j + 1].Value;
                            }
                        }
                    }
                    else
                    {
                        var allNodeNewList = GlobalDataHelper<DeviceObjectMode>.Instance.AllNodeDic.ToList();
                        if (allNodeNewList.Count > 0)
                        {
                            for (var j = index; j < allNodeNewList.Count; j++)
                            {
                                allNodeList[j + 1].Value.DeviceIndex = (j + 1).ToString();
                                GlobalDataHelper<DeviceObjectMode>.Instance.AllNodeDic[allNodeList[j + 1].Key] = allNodeList[j + 1].Value;
                            }
                        }
                    }

                    // A node with blank cells is replaced by a blank node under the same IP. That
                    // node is saved and counted as one device fewer.
                    if (deleteNode.NodeBlankCell > 0)
                    {
                        var blankNode = new DeviceObjectMode(new RowCol(deviceIP), 0, 0, deleteNode.DeviceCell, deleteNode.DeviceCell)
                        {
                            NodeBlankCell = 1,
                        };
                        GlobalDataHelper<DeviceObjectMode>.Instance.AllNodeDic.Add(blankNode);
                        // The deleted address is kept globally so other views can tell which
                        // device left.
                        Variable.DeleteIPAddress = deviceIP;
                        Variable.AllDeviceCount--;

                        IIASoftware.IIASoftwareService.SaveDevice(blankNode);
                    }

                    // The selection is cleared so later commands do not target the deleted IP.
                    _selectedIP = string.Empty;
                    // Mode 2 is set after every delete, whichever branch ran above.
                    Global.CheckCellMode = Global.CHECK_CELL_MODE_2;

                    TreeViewTopEnable = true;
                    TreeViewEnable = false;
                    BasicControlEnable = false;
                    ImageControlEnable = false;
                    StackControlEnable = false;
                    if (Global.CheckReconnect)
                    {
                        Global.CheckReconnect = false;
                    }

                    // The view state and the current test pattern are mirrored into Global, so
                    // another page can restore them after this view model is replaced.
                    Global.TreeViewTopEnable = TreeViewTopEnable;
                    Global.TreeViewEnable = TreeViewEnable;
                    Global.BasicControlEnable = BasicControlEnable;
                    Global.ImageControlEnable = ImageControlEnable;
                    Global.StackControlEnable = StackControlEnable;
                    Global.SelectedStackIndex = SelectedStackIndex;
                    Global.CurrentTestPatternCmdName = CurrentTestPatternCmdName;
                    Global.CurrentTestPatternShowName = CurrentTestPatternShowName;
                    Global.CurrentTestPatternShowNameKey = CurrentTestPatternShowNameKey;
                    Global.CurrentTestPatternImage = CurrentTestPatternImage;
                    Global.CurrentTestFMPName = Variable.FMPNameMain;
                    Global.CurrentTestEFEMToolUnitNo = Variable.EFEMToolUnitNoMain;
                    Global.FMPTestPatternImageHR1 = FMPTestPatternImageHR1;
                    Global.FMPTestPatternImageHR2 = FMPTestPatternImageHR2;
                    Global.FMPTestPatternImageHR3 = FMPTestPatternImageHR3;
                    Global.FMPTestPatternImageHR4 = FMPTestPatternImageHR4;
                    Global.FMPTestPatternImageHR5 = FMPTestPatternImageHR5;
                    Global.FMPTestPatternIsEnabledHR1 = FMPTestPatternIsEnabledHR1;
                    Global.FMPTestPatternIsEnabledHR2 = FMPTestPatternIsEnabledHR2;
                    Global.FMPTestPatternIsEnabledHR3 = FMPTestPatternIsEnabledHR3;
                    Global.FMPTestPatternIsEnabledHR4 = FMPTestPatternIsEnabledHR4;
                    Global.FMPTestPatternIsEnabledHR5 = FMPTestPatternIsEnabledHR5;
                }
            }
        }

        /// <summary>
        /// 左树状菜单
        /// </summary>
        [RelayCommand]
        private void TreeViewClick()
        {
            // The tree toggles and the global flag follows, so both always agree.
            TreeViewEnable = !TreeViewEnable;
            Global.TreeViewEnable = TreeViewEnable;
        }

        /// <summary>
        /// tree菜单选择改变
        /// </summary>
        /// <param name="obj">传入数据</param>
        [RelayCommand]
        private async Task SelectedChanged(object obj)
        {
            // Selection changes are handled only when the browsing user matches the logged-in
            // user. Otherwise the tree click has no effect at all.
            if (_browseUserId != Variable.UserId)
            {
                return;
            }

            if (obj.ToString().Length == 15 && _selectedIP != obj.ToString())
            {
                Global.SelectChangeIP = obj.ToString();
                // The previous IP is kept before _selectedIP is overwritten below, so the last
                // selection stays available after this call.
                _selectedIPLast = _selectedIP;
            }
            else
            {
                return;
            }

            // 第4步 获取当前选中的IP地址
            _selectedIP = obj.ToString();
            // 第5步 获取当前选中的IP配置信息
            var selectDeviceKey = new RowCol(_selectedIP);
            var currentDeviceInfo = GlobalDataHelper<DeviceObjectMode>.Instance.SelectedDisplayDevicStatus(selectDeviceKey, out int rowCount);
            // SelectDevice may come out null if no entry in the selected display group has this
            // IP. Later steps test for null or fall back to the node found by Search.
            GlobalDataHelper<DeviceObjectMode>.Instance.SelectDevice = currentDeviceInfo.Find(val => val.DeviceIP.Equals(selectDeviceKey.IP));

            // GroupCounts is read before any of the early returns, so the row totals below use the
            // state from before this selection.
            var groupCounts = GlobalDataHelper<DeviceObjectMode>.Instance.AllNodeDic.GroupCounts;
            if (GlobalDataHelper<DeviceObjectMode>.Instance.SelectDevice != null)
            {
                Variable.DeviceIP = GlobalDataHelper<DeviceObjectMode>.Instance.SelectDevice.DeviceIP;
            }

            // The null-conditional writes a null user, password and channel when no device
            // matched. That clears the credentials of the previous device rather than keeping
            // them.
            UserInfoHelper.Instance.UserId = GlobalDataHelper<DeviceObjectMode>.Instance.SelectDevice?.UserID;
            UserInfoHelper.Instance.Password = GlobalDataHelper<DeviceObjectMode>.Instance.SelectDevice?.PassWord;
            UserInfoHelper.Instance.ChannelId = GlobalDataHelper<DeviceObjectMode>.Instance.SelectDevice?.ChannelID;

            TreeViewTopEnable = false;
            TreeViewEnable = true;
            BasicControlEnable = false;
            ImageControlEnable = false;
            StackControlEnable = false;
            if (Global.CheckReconnect)
            {
                Global.CheckReconnect = false;
            }

            // With an empty node dictionary nothing can be selected. The controls go back to their
            // idle state and the cleared state is mirrored into Global before returning.
            if (GlobalDataHelper<DeviceObjectMode>.Instance.AllNodeDic.Count < 1)
            {
                Variable.DeviceIP = string.Empty;
                TreeViewEnable = false;
                BasicControlEnable = true;
                ImageControlEnable = true;
                StackControlEnable = false;
                UserInfoHelper.Instance.UserId = string.Empty;
                UserInfoHelper.Instance.Password = string.Empty;
                UserInfoHelper.Instance.ChannelId = string.Empty;
                _selectedIP = string.Empty;

                Global.TreeViewTopEnable = TreeViewTopEnable;
                Global.TreeViewEnable = TreeViewEnable;
                Global.BasicControlEnable = BasicControlEnable;
                Global.ImageControlEnable = ImageControlEnable;
                Global.StackControlEnable = StackControlEnable;
                return;
            }

            // A negative DeviceCell clears the selection here, but the method keeps going. The
            // steps after this point then run with an empty _selectedIP.
            if (GlobalDataHelper<DeviceObjectMode>.Instance.AllNodeDic.Search(new RowCol(_selectedIP)).DeviceCell < 0)
            {
                _selectedIP = string.Empty;
            }
            else
            {
                switch (GlobalDataHelper<DeviceObjectMode>.Instance.AllNodeDic.Search(new RowCol(_selectedIP)).DeviceCell < 0)
                {
                    case true:
                        TreeViewEnable = false;
                        BasicControlEnable = true;
                        ImageControlEnable = true;
                        StackControlEnable = false;
                        UserInfoHelper.Instance.UserId = string.Empty;
                        UserInfoHelper.Instance.Password = string.Empty;
                        UserInfoHelper.Instance.ChannelId = string.Empty;
                        return;

                    case false:
                        // The status list for the host is computed first, then checked again
                        // against the host to decide whether action is needed.
                        var displayHostConnectionStatus = GlobalDataHelper<DeviceObjectMode>.Instance.SelectedDisplayHostConnectionStatus(_selectedIP, currentDeviceInfo);
                        // "2" is the connection status this code treats as blocking. It is true if
                        // any device in the selected group has it.
                        var firstConnectionStatus = currentDeviceInfo.Exists(o => o.ConnectionStatus == "2");
                        var checkAction = GlobalDataHelper<DeviceObjectMode>.Instance.SelectedDisplayHostConnectionStatus(_selectedIP, displayHostConnectionStatus);

                        if (checkAction && firstConnectionStatus)
                        {
                            var tempList = new List<DeviceObjectMode>();
                            // Statuses are reset only when the IP is still listed in the geometry
                            // control's device list.
                            var tempKey = UserCtrlGeometry.Instance.DeviceIPList.Find(k => k == _selectedIP);
                            if (tempKey != null)
                            {
                                foreach (var r in displayHostConnectionStatus)
                                {
                                    if (r.ConnectionStatus == "2")
                                    {
                                        // Each device at status "2" is set back to "1" and
                                        // collected, so only changed devices are saved.
                                        r.ConnectionStatus = "1";
                                        tempList.Add(r);
                                    }
                                }
                            }

                            if (tempList.Count > 0)
                            {
                                try
                                {
                                    // If the save throws, an information dialog is shown and the
                                    // method returns whichever button is pressed. The tree and
                                    // controls then keep the state set above.
                                    await IIASoftwareService.SaveDevicesListAsync(tempList);
                                }
                                catch (Exception ex)
                                {
                                    var infoLog = "DeviceList Save【Assembly】：[AssemblyLine = " + Variable.AssemblyLine + " Chain = " + Variable.Chain + " Location = " + Variable.Location + "]" + ex.Message;
                                    Log.Error(infoLog);
                                    MessageWindow messageInformationWindow = new(new MessageInformation
                                    {
                                        ErrorCode = "I2-30094",
                                    });

                                    if (messageInformationWindow.ShowDialog() != true)
                                    {
                                        return;
                                    }

                                    return;
                                }
                            }

                            // After a reset, the selection is treated as handled. The basic and
                            // image controls are enabled and the credentials cleared, without
                            // asking for confirmation.
                            TreeViewEnable = false;
                            BasicControlEnable = true;
                            ImageControlEnable = true;
                            StackControlEnable = false;
                            UserInfoHelper.Instance.UserId = string.Empty;
                            UserInfoHelper.Instance.Password = string.Empty;
                            UserInfoHelper.Instance.ChannelId = string.Empty;
                            return;
                        }

                        break;
                }
            }

            var selectDevice = GlobalDataHelper<DeviceObjectMode>.Instance.AllNodeDic.Search(new RowCol(_selectedIP));
            if (selectDevice != null)
            {
                // An already-resolved SelectDevice is kept. The dictionary node is used only when
                // the group lookup found nothing.
                GlobalDataHelper<DeviceObjectMode>.Instance.SelectDevice = GlobalDataHelper<DeviceObjectMode>.Instance.SelectDevice ?? selectDevice;

                _selectedCell = selectDevice.DeviceCell;
            }

            // 第6步 清空当前选中的IP配置信息中的NodeA属性和NodeB属性中存储的关于IP的信息
            GlobalDataHelper<DeviceObjectMode>.Instance.ResetCurrentDeviceInfo();

            // This is the highest zero-based index, i.e. the node count minus one.
            var allDeviceList = GlobalDataHelper<DeviceObjectMode>.Instance.AllNodeDic.Count - 1;
            // The loop runs once per decimal digit of AllDeviceCount and tries formats "D0", "D1",
            // and so on. For example, with 120 devices and allDeviceList 5, the keys looked up are
            // "5", "5" and "05", and the count of each group found is added to rowCount.
            for (var i = 0; i < Variable.AllDeviceCount.ToString().Length; i++)
            {
                // The null-forgiving operator does not guard the lookup. A format with no matching
                // group key makes .Count throw.
                rowCount += groupCounts.FirstOrDefault(k => k.Key == allDeviceList.ToString("D" + i.ToString()))!.Count;
            }

            // The " Hz" suffix is stripped before parsing. A stored int.MaxValue means no maximum
            // and is shown as "-".
            UserCtrlGeometry.Instance.StringFmax =
                Convert.ToInt32(UserCtrlGeometry.Instance.Fmax.Replace(" Hz", "")) != int.MaxValue ?
                UserCtrlGeometry.Instance.Fmax.Replace(" Hz", "") :
                "-";

            // In the same way, a stored int.MinValue means no minimum and is shown as "-".
            UserCtrlGeometry.Instance.StringFmin =
                Convert.ToInt32(UserCtrlGeometry.Instance.Fmin.Replace(" Hz", "")) != int.MinValue ?
                UserCtrlGeometry.Instance.Fmin.Replace(" Hz", "") :
                "-";

            // This covers two cases: no device selected, or a selected device that is not at
            // status "2".
            if (GlobalDataHelper<DeviceObjectMode>.Instance.SelectDevice == null ||
                GlobalDataHelper<DeviceObjectMode>.Instance.SelectDevice.ConnectionStatus != "2")
            {
                var flag = false;
                if (GlobalDataHelper<DeviceObjectMode>.Instance.SelectDevice != null &&
                    GlobalDataHelper<DeviceObjectMode>.Instance.SelectDevice.ConnectionStatus != "2")
                {
                    // This looks for another cell in the same group that is at status "2". If one
                    // exists, the selection is abandoned without a prompt.
                    foreach (var list in currentDeviceInfo)
                    {
                        // selectDevice is dereferenced here, so this branch relies on Search
                        // having returned a node.
                        if (list.DeviceCell != selectDevice.DeviceCell)
                        {
                            if (list.ConnectionStatus == "2")
                            {
                                flag = true;
                                break;
                            }
                        }
                    }
                }

                if (flag)
                {
                    Variable.DeviceIP = string.Empty;
                    TreeViewEnable = false;
                    BasicControlEnable = true;
                    ImageControlEnable = true;
                    StackControlEnable = false;
                    UserInfoHelper.Instance.UserId = string.Empty;
                    UserInfoHelper.Instance.Password = string.Empty;
                    UserInfoHelper.Instance.ChannelId = string.Empty;
                    _selectedIP = string.Empty;

                    Global.TreeViewTopEnable = TreeViewTopEnable;
                    Global.TreeViewEnable = TreeViewEnable;
                    Global.BasicControlEnable = BasicControlEnable;
                    Global.ImageControlEnable = ImageControlEnable;
                    Global.StackControlEnable = StackControlEnable;
                    return;
                }
            }

            // The operator must confirm before the selection takes effect. Every path that reaches
            // here passed the status checks above.
            var messageWindow = new MessageWindow(new MessageError
            {
                ErrorCode = "I2-30033",
                ErrorType = GlobalDataDefine.DefineMessageInfo,
            });

            if (messageWindow.ShowDialog() != true)
            {
                TreeViewEnable = false;
                BasicControlEnable = true;
                ImageControlEnable = true;
                StackControlEnable = false;
                // && binds tighter than ||, so the selection is cleared if either the selected
                // device is not at status "2", or the cell is real (not -1) while the projector
                // state is off.
                if (GlobalDataHelper<DeviceObjectMode>.Instance.SelectDevice is not null &&
                    GlobalDataHelper<DeviceObjectMode>.Instance.SelectDevice.ConnectionStatus != "2"
                    ||
                    selectDevice.DeviceCell != -1 &&
                    !UserCtrlGeometry.Instance.ProjectorState)
                {
                    Variable.DeviceIP = string.Empty;
                    TreeViewEnable = false;
                    BasicControlEnable = true;
                    ImageControlEnable = true;
                    StackControlEnable = false;
                    UserInfoHelper.Instance.UserId = string.Empty;
                    UserInfoHelper.Instance.Password = string.Empty;
                    UserInfoHelper.Instance.ChannelId = string.Empty;
                    _selectedIP = string.Empty;

                    Global.TreeViewTopEnable = TreeViewTopEnable;
                    Global.TreeViewEnable = TreeViewEnable;
                    Global.BasicControlEnable = BasicControlEnable;
                    Global.ImageControlEnable = ImageControlEnable;
                    Global.StackControlEnable = StackControlEnable;
                    return;
                }

                // On a rejected dialog where neither condition holds, only the control flags
                // change. _selectedIP and the credentials stay set.
                return;
            }

            // A snapshot of the keys is iterated so the dictionary values can be written during
            // the loop. Exactly one host, the selected IP, gets "1"; all the others get "0".
            var signalList = GlobalDataHelper<DeviceObjectMode>.Instance.AllNodeDic.ToList();
            for (var i = 0; i < signalList.Count; i++)
            {
                var hostPatternStatus = signalList[i].Key.IP == _selectedIP;
                GlobalDataHelper<DeviceObjectMode>.Instance.AllNodeDic[signalList[i].Key].HostPatternStatus = hostPatternStatus ? "1" : "0";
            }

            // The model is written only after every HostPatternStatus has been updated, so the
            // saved state never marks two hosts.
            LorviZa.Utility.GlobalDataHelper<LorviZa.Model.DeviceObjectMode>.Instance.WriteDeviceModel();

            TreeViewTopEnable = true;
            TreeViewEnable = false;
            BasicControlEnable = true;
            ImageControlEnable = true;
            StackControlEnable = false;

            Global.TreeViewTopEnable = TreeViewTopEnable;
            Global.TreeViewEnable = TreeViewEnable;
            Global.BasicControlEnable = BasicControlEnable;
            Global.ImageControlEnable = ImageControlEnable;
            Global.StackControlEnable = StackControlEnable;

            // Only the "Assembly" chain switches to cell check mode 1 and clears the stack flag.
            if (Variable.Chain.Equals("Assembly"))
            {
                Global.CheckCellMode = Global.CHECK_CELL_MODE_1;
                Global.StackFlag = false;
            }

            // After a connection error, the pattern name is taken back from the geometry control
            // and the error flag is reset, so this happens once per error.
            if (Variable.CheckConnectError)
            {
                CurrentTestPatternShowName = UserCtrlGeometry.Instance.CurrentTestPatternShowName;
                Variable.CheckConnectError = false;
            }
        }

        /// <summary>
        /// 配置按钮
        /// </summary>
        [RelayCommand]
        private void SetPower(string action)
        {
            var result = string.Empty;
            var flag = false;
            var enabled = string.Empty;
            // Power-on uses a plain MIP path. Every other action is sent as a POST command with
            // the POWER command id and the action's payload.
            if (action == "poweron")
            {
                var httpClient = new HttpClient();
                // action must be a key in ComProtocols, or the indexer throws and the catch logs
                // it.
                var url = string.Format(@"http://{0}/MIP/{1}", _selectedIP, Var.ComProtocols[action]);

                try
                {
                    // The request gets 2 seconds. The wait blocks the calling thread, which for a
                    // command is the UI thread.
                    var timeSpan = TimeSpan.FromSeconds(2); ;
                    var tasks = httpClient.GetAsync(url).ContinueWith(async t =>
                    {
                        return await t.Result.Content.ReadAsStringAsync();
                    }).Unwrap();
                    // On timeout the method only logs and returns. No dialog is shown, the timer
                    // is untouched, and the database is not updated.
                    if (!tasks.Wait(timeSpan))
                    {
                        result = "Not Responding...";
                        Log.Error($"{url}-【{action}】{result}");
                        return;
                    }

                    // The task has already completed here, so GetResult returns at once or
                    // rethrows the request's error into the catch.
                    result = tasks.GetAwaiter().GetResult();

                    // An empty body is treated like a timeout, and logged and skipped the same
                    // way.
                    if (string.IsNullOrWhiteSpace(result))
                    {
                        result = "Not Responding...";
                        Log.Error($"{url}-【{action}】{result}");
                        return;
                    }

                    // The message timer is stopped before the dialog is shown. It is restarted
                    // with UpdateMessageWindowTime below.
                    _timer.Interval = 0;
                    _timer.Stop();
                    Log.Warn("host1 Interval" + _timer.Interval);
                    // "Command not supported!" leaves the power text and enabled unchanged. It
                    // still goes through the result-to-code mapping below.
                    if (result != "Command not supported!")
                    {
                        if (result == "Not Responding...")
                        {
                            flag = true;
                            enabled = "0";
                            UserCtrlGeometry.Instance.StringPower = string.Empty;
                            Global.StringPower = string.Empty;
                        }
                        else
                        {
                            flag = false;
                            UserCtrlGeometry.Instance.StringPower = result;
                            Global.StringPower = result;
                            enabled = "1";
                        }
                    }

                    var errorCode = string.Empty;
                    // Only the SUCCESS text maps to I2-30004. Any other result must be a key in
                    // ResultError, or the lookup throws into the catch and no dialog is shown.
                    if (result == Var.ComResult["SUCCESS"])
                    {
                        errorCode = "I2-30004";
                    }
                    else
                    {
                        errorCode = $"E2-{Var.ResultError[result]}";
                    }
                    // Codes starting with I2 are shown as information; all others as errors.
                    var errorType = errorCode.StartsWith("I2") ? GlobalDataDefine.DefineMessageInfo : GlobalDataDefine.DefineMessageError;
                    var message = new MessageWindow(new MessageInformation
                    {
                        ErrorCode = errorCode,
                        ErrorType = errorType,
                    })
                    {
                        Owner = MahApps.Metro.Controls.Dialogs.DialogParticipation.GetRegisteredDialogOwner(UserCtrlGeometry.Instance)
                    };

                    message.Show();
                    Log.Warn("host1 Interval.2" + _timer.Interval);

                    // The auto-close task is started only if the dialog became active. Otherwise
                    // it stays open until the operator closes it.
                    if (message.IsActive)
                    {
                        Task.Run(async () =>
                        {
                            _timer.Interval = GlobalDataDefine.UpdateMessageWindowTime;
                            _timer.Start();
                            await Task.Delay(TimeSpan.FromMilliseconds(GlobalDataDefine.UpdateMessageWindowTime));

                            // Close is marshalled to the dialog's dispatcher because this lambda
                            // runs on a pool thread.
                            Action action = () => message.Close();
                            message.Dispatcher.Invoke(action);
                        });
                    }

                    // The device row is updated in the background with the enabled value and flag
                    // captured above. When the command was not supported, enabled is an empty
                    // string.
                    if (Variable.FMPConnect)
                    {
                        Task.Run(() =>
                        {
                            var deviceInfo =
                                coreSystemModel.ED00099Service.GetDataById(_selectedIP);

                            if (deviceInfo != null)
                            {
                                deviceInfo.Enabled = enabled;
                                deviceInfo.MessageFlag = flag.ToString();
                                coreSystemModel.ED00099Service.Update(deviceInfo);
                            }
                        });
                    }
                }
                catch (Exception ex)
                {
                    var infoLog = $"{url}：{Environment.NewLine}{ex.Message}";
                    Log.Error(infoLog);
                    return;
                }
            }
            else
            {
                var httpClient = new HttpClient();
                // Every action other than poweron goes through this POST form. The same timeout
                // and result handling follow.
                var url = string.Format(@"http://{0}/MIP/POST?CommandId=POWER&PayLoadData={1}",
                    _selectedIP, Var.ComProtocols[action]);

                try
                {
                    var timeSpan = TimeSpan.FromSeconds(2); ;
                    var tasks = httpClient.GetAsync(url).ContinueWith(async t =>
                    {
                        return await t.Result.Content.ReadAsStringAsync();
                    }).Unwrap();
                    if (!tasks.Wait(timeSpan))
                    {
                        result = "Not Responding...";
                        Log.Error($"{url}-【{action}】{result}");
                        return;
                    }

                    result = tasks.GetAwaiter().GetResult();


                    if (string.IsNullOrWhiteSpace(result))
                    {
                        result = "Not Responding...";
                        Log.Error($"{url}-【{action}】{result}");
                        return;
                    }
                    _timer.Interval = 0;
                    _timer.Stop();
                    Log.Warn("host2 Interval" + _timer.Interval);

                    if (result != "Command not supported!")
                    {
                        if (result == "Not Responding...")
                        {
                            flag = true;
                            enabled = "0";
                            UserCtrlGeometry.Instance.StringPower = string.Empty;
                            Global.StringPower = string.Empty;
                        }
                        else
                        {
                            flag = false;
                            UserCtrlGeometry.Instance.StringPower = result;
                            Global.StringPower = result;
                            enabled = "1";
                        }
                    }
                    var errorCode = string.Empty;
                    if (result == Var.ComResult["SUCCESS"])
                    {
                        errorCode = "I2-30004";
                    }
                    else
                    {
                        errorCode = $"E2-{Var.ResultError[result]}";
                    }
                    var errorType = errorCode.StartsWith("I2") ? GlobalDataDefine.DefineMessageInfo : GlobalDataDefine.DefineMessageError;
                    var message = new MessageWindow(new MessageInformation
                    {
                        ErrorCode = errorCode,
                        ErrorType = errorType
                    })
                    {
                        Owner = MahApps.Metro.Controls.Dialogs.DialogParticipation.GetRegisteredDialogOwner(UserCtrlGeometry.Instance)

                    };

                    message.Show();
                    Log.Warn("host2 Interval.2" + _timer.Interval);

                    if (message.IsActive)
                    {
                        Task.Run(async () =>
                        {
                            _timer.Interval = GlobalDataDefine.UpdateMessageWindowTime;
                            _timer.Start();
                            await Task.Delay(TimeSpan.FromMilliseconds(GlobalDataDefine.UpdateMessageWindowTime));

                            Action action = () => message.Close();
                            message.Dispatcher.Invoke(action);
                        });
                    }

                    if (Variable.FMPConnect)
                    {
                        Task.Run(() =>
                        {
                            var deviceInfo =
                                coreSystemModel.ED00099Service.GetDataById(_selectedIP);

                            if (deviceInfo != null)
                            {
                                deviceInfo.Enabled = enabled;
                                deviceInfo.MessageFlag = flag.ToString();
                                coreSystemModel.ED00099Service.Update(deviceInfo);
                            }
                        });
                    }
                }
                catch (Exception ex)
                {
                    var infoLog = $"{url}：{Environment.NewLine}{ex.Message}";
                    Log.Error(infoLog);
                    return;
                }
            }
        }

        /// <summary>
        /// Shutter按钮
        /// </summary>
        [RelayCommand]
        private void SetShutter(string action)
        {
            var result = string.Empty;
            var flag = false;
            var enabled = string.Empty;
            var httpClient = new HttpClient();
            // The shutter command uses the plain MIP path. Loaded calls this with shutteron or
            // shutteroff.
            var url = string.Format(@"http://{0}/MIP/{1}", _selectedIP, Var.ComProtocols[action]);

            try
            {
                var timeSpan = TimeSpan.FromSeconds(2); ;
                var tasks = httpClient.GetAsync(url).ContinueWith(async t =>
                {
                    return await t.Result.Content.ReadAsStringAsync();
                }).Unwrap();
                if (!tasks.Wait(timeSpan))
                {
                    result = "Not Responding...";
                    Log.Error($"{url}-【{action}】{result}");
                    return;
                }

                result = tasks.GetAwaiter().GetResult();

                if (string.IsNullOrWhiteSpace(result))
                {
                    result = "Not Responding...";
                    Log.Error($"{url}-【{action}】{result}");
                    return;
                }
                _timer.Interval = 0;
                _timer.Stop();

                // "Command not supported!" skips the status update and leaves enabled empty, but
                // the database write below still runs.
                if (result != "Command not supported!")
                {
                    // On a not-responding reply, the shutter text is cleared, a fixed E2-20001
                    // error is shown and the method returns before the database write.
                    if (result == "Not Responding...")
                    {
                        flag = true;
                        enabled = "0";
                        UserCtrlGeometry.Instance.StringShutter = string.Empty;
                        Global.StringShutter = string.Empty;
                        {
                            MessageWindow message = new(new MessageError
                            {
                                ErrorCode = "E2-20001 ",
                                ErrorType = GlobalDataDefine.DefineMessageError,
                                ErrorLogFlag = true
                            })
                            {
                                Owner = MahApps.Metro.Controls.Dialogs.DialogParticipation.GetRegisteredDialogOwner(UserCtrlGeometry.Instance)
                            };

                            message.Show();

                            Task.Run(async () =>
                            {
                                _timer.Interval = GlobalDataDefine.UpdateMessageWindowTime;
                                _timer.Start();
                                await Task.Delay(TimeSpan.FromMilliseconds(GlobalDataDefine.UpdateMessageWindowTime));

                                Action action = () => message.Close();
                                message.Dispatcher.Invoke(action);
                            });

                            return;
                        }
                    }
                    // Any other reply is stored as the shutter text and marks the device enabled.
                    // No success dialog is shown for the shutter.
                    flag = false;
                    UserCtrlGeometry.Instance.StringShutter = result;
                    Global.StringShutter = result;
                    enabled = "1";

                }

                if (Variable.FMPConnect)
                {
                    Task.Run(() =>
                    {
                        var deviceInfo =
                            coreSystemModel.ED00099Service.GetDataById(_selectedIP);

                        if (deviceInfo != null)
                        {
                            deviceInfo.Enabled = enabled;
                            deviceInfo.MessageFlag = flag.ToString();
                            coreSystemModel.ED00099Service.Update(deviceInfo);
                        }
                    });
                }

            }
            catch (Exception ex)
            {
                var infoLog = $"{url}：{Environment.NewLine}{ex.Message}";
                Log.Error(infoLog);
                return;
            }
        }

        /// <summary>
        /// OSD
        /// </summary>
        [RelayCommand]
        private void SetOsdEnable(string action)
        {
            var result = string.Empty;
            var flag = false;
            var enabled = string.Empty;
            var httpClient = new HttpClient();
            var url = string.Format(@"http://{0}/MIP/{1}", _selectedIP, Var.ComProtocols[action]);

            try
            {
                // OSD and status get 3 seconds; power, shutter and test pattern get 2.
                var timeSpan = TimeSpan.FromSeconds(3);
                var tasks = httpClient.GetAsync(url).ContinueWith(async t =>
                {
                    return await t.Result.Content.ReadAsStringAsync();
                }).Unwrap();
                if (!tasks.Wait(timeSpan))
                {
                    result = "Not Responding...";
                    Log.Error($"{url}-【{action}】{result}");
                    return;
                }

                result = tasks.GetAwaiter().GetResult();

                if (string.IsNullOrWhiteSpace(result))
                {
                    result = "Not Responding...";
                    Log.Error($"{url}-【{action}】{result}");
                    return;
                }
                _timer.Interval = 0;
                _timer.Stop();

                // The OSD counts as not responding on the NOTRESPONDING text or on any reply that
                // contains that device code.
                if (result == Var.ComResult["NOTRESPONDING"] || result.Contains("0x84530002"))
                {
                    flag = true;
                    enabled = "0";
                    UserCtrlGeometry.Instance.StringOsdEnable = string.Empty;
                    Global.StringOsdEnable = string.Empty;
                    if (Variable.FMPConnect)
                    {
                        Task.Run(() =>
                        {
                            var deviceInfo =
                                coreSystemModel.ED00099Service.GetDataById(_selectedIP);

                            if (deviceInfo != null)
                            {
                                deviceInfo.Enabled = enabled;
                                deviceInfo.MessageFlag = flag.ToString();
                                coreSystemModel.ED00099Service.Update(deviceInfo);
                            }
                        });
                    }
                }
                else if (result == Var.ComResult["SUCCESS"])
                {
                    flag = false;
                    UserCtrlGeometry.Instance.StringOsdEnable = result;
                    Global.StringOsdEnable = result;
                    enabled = "1";
                }
                else if (result == "Command not supported!")
                {
                    // An unsupported command leaves enabled empty. The mapping below still looks
                    // the reply up in ResultError.
                    enabled = string.Empty;
                }
                else
                {
                    // Any other reply still counts as enabled even though it is not SUCCESS. Its
                    // error code is shown below.
                    enabled = "1";
                }

                var errorCode = string.Empty;
                if (result == Var.ComResult["SUCCESS"])
                {
                    errorCode = "I2-30004";
                }
                else
                {
                    errorCode = $"E2-{Var.ResultError[result]}";
                }
                // A not-responding reply always shows the fixed E2-20001 error instead of the
                // mapped code.
                if (flag == true)
                {
                    MessageWindow message = new(new MessageError
                    {
                        ErrorCode = "E2-20001 ",
                        ErrorType = GlobalDataDefine.DefineMessageError,
                        ErrorLogFlag = true
                    })
                    {
                        Owner = MahApps.Metro.Controls.Dialogs.DialogParticipation.GetRegisteredDialogOwner(UserCtrlGeometry.Instance)
                    };
                    message.Show();


                    Task.Run(async () =>
                    {
                        _timer.Interval = GlobalDataDefine.UpdateMessageWindowTime;
                        _timer.Start();
                        await Task.Delay(TimeSpan.FromMilliseconds(GlobalDataDefine.UpdateMessageWindowTime));

                        Action action = () => message.Close();
                        message.Dispatcher.Invoke(action);
                    });


                }
                else
                {
                    var errorType = errorCode.StartsWith("I2") ? GlobalDataDefine.DefineMessageInfo : GlobalDataDefine.DefineMessageError;
                    var message = new MessageWindow(new MessageInformation
                    {
                        ErrorCode = errorCode,
                        ErrorType = errorType,
                    })
                    {
                        Owner = MahApps.Metro.Controls.Dialogs.DialogParticipation.GetRegisteredDialogOwner(UserCtrlGeometry.Instance)
                    };
                    message.Show();


                    Task.Run(async () =>
                    {
                        _timer.Interval = GlobalDataDefine.UpdateMessageWindowTime;
                        _timer.Start();
                        await Task.Delay(TimeSpan.FromMilliseconds(GlobalDataDefine.UpdateMessageWindowTime));

                        Action action = () => message.Close();
                        message.Dispatcher.Invoke(action);
                    });

                }
            }
            catch (Exception ex)
            {
                var infoLog = $"{url}：{Environment.NewLine}{ex.Message}";
                Log.Error(infoLog);

            }
        }

        /// <summary>
        /// Status
        /// </summary>
        [RelayCommand]
        private void SetStatusEnable(string action)
        {
            var result = string.Empty;
            var flag = false;
            var enabled = string.Empty;
            var httpClient = new HttpClient();
            var url = string.Format(@"http://{0}/MIP/{1}", _selectedIP, Var.ComProtocols[action]);

            try
            {
                var timeSpan = TimeSpan.FromSeconds(3); ;
                var tasks = httpClient.GetAsync(url).ContinueWith(async t =>
                {
                    return await t.Result.Content.ReadAsStringAsync();
                }).Unwrap();
                if (!tasks.Wait(timeSpan))
                {
                    result = "Not Responding...";
                    Log.Error($"{url}-【{action}】{result}");
                    return;
                }

                result = tasks.GetAwaiter().GetResult();

                if (string.IsNullOrWhiteSpace(result))
                {
                    result = "Not Responding...";
                    Log.Error($"{url}-【{action}】{result}");
                    return;
                }
                _timer.Interval = 0;
                _timer.Stop();

                // Here a not-responding reply is matched by substring, unlike the exact match used
                // for the OSD.
                if (result.Contains(Var.ComResult["NOTRESPONDING"]))
                {
                    flag = true;
                    enabled = "0";
                    UserCtrlGeometry.Instance.StringStatusEnable = string.Empty;
                    Global.StringStatusEnable = string.Empty;
                    if (Variable.FMPConnect)
                    {
                        Task.Run(() =>
                        {
                            var deviceInfo =
                                coreSystemModel.ED00099Service.GetDataById(_selectedIP);

                            if (deviceInfo != null)
                            {
                                deviceInfo.Enabled = enabled;
                                deviceInfo.MessageFlag = flag.ToString();
                                coreSystemModel.ED00099Service.Update(deviceInfo);
                            }
                        });
                    }
                }
                else if (result.EndsWith(Var.ComResult["ON"]) || result == Var.ComResult["OFF"])
                {
                    flag = false;
                    UserCtrlGeometry.Instance.StringStatusEnable = result;
                    Global.StringStatusEnable = result;
                    enabled = "1";
                }
                else
                {
                    // Any other reply is treated like no response. It clears the status text and
                    // records the device as disabled.
                    flag = true;
                    enabled = "0";
                    UserCtrlGeometry.Instance.StringStatusEnable = string.Empty;
                    Global.StringStatusEnable = string.Empty;
                    if (Variable.FMPConnect)
                    {
                        Task.Run(() =>
                        {
                            var deviceInfo =
                                coreSystemModel.ED00099Service.GetDataById(_selectedIP);

                            if (deviceInfo != null)
                            {
                                deviceInfo.Enabled = enabled;
                                deviceInfo.MessageFlag = flag.ToString();
                                coreSystemModel.ED00099Service.Update(deviceInfo);
                            }
                        });
                    }
                }

                if (flag == true)
                {
                    MessageWindow message = new(new MessageError
                    {
                        ErrorCode = "E2-20001 ",
                        ErrorType = GlobalDataDefine.DefineMessageError,
                        ErrorLogFlag = true
                    })
                    {
                        Owner = MahApps.Metro.Controls.Dialogs.DialogParticipation.GetRegisteredDialogOwner(UserCtrlGeometry.Instance)
                    };
                    message.Show();


                    Task.Run(async () =>
                    {
                        _timer.Interval = GlobalDataDefine.UpdateMessageWindowTime;
                        _timer.Start();
                        await Task.Delay(TimeSpan.FromMilliseconds(GlobalDataDefine.UpdateMessageWindowTime));

                        Action action = () => message.Close();
                        message.Dispatcher.Invoke(action);
                    });


                }
                else
                {
                    // Only accepted replies reach this mapping. A reply that is neither SUCCESS
                    // nor a ResultError key throws into the catch.
                    var errorCode = string.Empty;
                    if (result == Var.ComResult["SUCCESS"])
                    {
                        errorCode = "I2-30004";
                    }
                    else
                    {
                        errorCode = $"E2-{Var.ResultError[result]}";
                    }
                    var errorType = errorCode.StartsWith("I2") ? GlobalDataDefine.DefineMessageInfo : GlobalDataDefine.DefineMessageError;
                    var message = new MessageWindow(new MessageInformation
                    {
                        ErrorCode = errorCode,
                        ErrorType = errorType,
                    })
                    {
                        Owner = MahApps.Metro.Controls.Dialogs.DialogParticipation.GetRegisteredDialogOwner(UserCtrlGeometry.Instance)
                    };
                    message.Show();



                    Task.Run(async () =>
                    {
                        _timer.Interval = GlobalDataDefine.UpdateMessageWindowTime;
                        _timer.Start();
                        await Task.Delay(TimeSpan.FromMilliseconds(GlobalDataDefine.UpdateMessageWindowTime));

                        Action action = () => message.Close();
                        message.Dispatcher.Invoke(action);
                    });

                }
            }
            catch (Exception ex)
            {
                var infoLog = $"{url}：{Environment.NewLine}{ex.Message}";
                Log.Error(infoLog);

            }
        }

        /// <summary>
        /// Test Pattern
        /// </summary>
        [RelayCommand]
        private void AddObject(string action)
        {
            // Each call is logged before the request so pattern changes show in the log even when
            // the device fails.
            Log.Info("Model change");
            var result = string.Empty;
            var flag = false;
            var enabled = string.Empty;
            var httpClient = new HttpClient();
            // The protocol entry is the whole query string after "POST?". It includes the command
            // id as well as the data.
            var url = string.Format(@"http://{0}/MIP/POST?{1}", _selectedIP, Var.ComProtocols[action]);
            try
            {
                var timeSpan = TimeSpan.FromSeconds(2); ;
                var tasks = httpClient.GetAsync(url).ContinueWith(async t =>
                {
                    return await t.Result.Content.ReadAsStringAsync();
                }).Unwrap();
                if (!tasks.Wait(timeSpan))
                {
                    result = "Not Responding...";
                    Log.Error($"{url}-【{action}】{result}");
                    return;
                }

                result = tasks.GetAwaiter().GetResult();

                if (string.IsNullOrWhiteSpace(result))
                {
                    result = "Not Responding...";
                    Log.Error($"{url}-【{action}】{result}");
                    return;
                }
                _timer.Interval = 0;
                _timer.Stop();

                // A not-responding text anywhere in the reply marks the device disabled. Every
                // other reply marks it enabled.
                if (result.Contains(Var.ComResult["NOTRESPONDING"]))
                {
                    flag = true;
                    enabled = "0";
                }
                else
                {
                    flag = false;
                    enabled = "1";
                }

                // The database update here runs for both outcomes, before the dialog is chosen.
                if (Variable.FMPConnect)
                {
                    Task.Run(() =>
                    {
                        var deviceInfo =
                            coreSystemModel.ED00099Service.GetDataById(_selectedIP);

                        if (deviceInfo != null)
                        {
                            deviceInfo.Enabled = enabled;
                            deviceInfo.MessageFlag = flag.ToString();
                            coreSystemModel.ED00099Service.Update(deviceInfo);
                        }
                    });
                }

                if (flag == true)
                {
                    // This error has no log flag set, unlike the other E2-20001 dialogs.
                    MessageWindow message = new(new MessageError
                    {
                        ErrorCode = "E2-20001 ",
                        ErrorType = GlobalDataDefine.DefineMessageError,
                    })
                    {
                        Owner = MahApps.Metro.Controls.Dialogs.DialogParticipation.GetRegisteredDialogOwner(UserCtrlGeometry.Instance)
                    };
                    message.Show();


                    Task.Run(async () =>
                    {
                        _timer.Interval = GlobalDataDefine.UpdateMessageWindowTime;
                        _timer.Start();
                        await Task.Delay(TimeSpan.FromMilliseconds(GlobalDataDefine.UpdateMessageWindowTime));

                        Action action = () => message.Close();
                        message.Dispatcher.Invoke(action);
                    });

                }
                else
                {
                    var errorCode = string.Empty;
                    if (result == Var.ComResult["SUCCESS"])
                    {
                        errorCode = "I2-30004";
                    }
                    else
                    {
                        errorCode = $"E2-{Var.ResultError[result]}";
                    }
                    var errorType = errorCode.StartsWith("I2") ? GlobalDataDefine.DefineMessageInfo : GlobalDataDefine.DefineMessageError;
                    var message = new MessageWindow(new MessageInformation
                    {
                        ErrorCode = errorCode,
                        ErrorType = errorType,
                    })
                    {
                        Owner = MahApps.Metro.Controls.Dialogs.DialogParticipation.GetRegisteredDialogOwner(UserCtrlGeometry.Instance)
                    };
                    message.Show();


                    Task.Run(async () =>
                    {
                        _timer.Interval = GlobalDataDefine.UpdateMessageWindowTime;
                        _timer.Start();
                        await Task.Delay(TimeSpan.FromMilliseconds(GlobalDataDefine.UpdateMessageWindowTime));

                        Action action = () => message.Close();
                        message.Dispatcher.Invoke(action);
                    });

                }
            }
            catch (Exception ex)
            {
                var infoLog = $"{url}：{Environment.NewLine}{ex.Message}";
                Log.Error(infoLog);
            }
        }
#endif
    }
}
