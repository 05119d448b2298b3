/*
 * Drives a projector registration dialog. At creation it lists the local IPv4 adapters. A search
 * builds candidates from one of three sources: a scan on the selected adapter, a last-octet
 * address range, or a .csv/.prjc file. Each candidate is probed in parallel for model, name, MAC
 * and serial, and the results become checkable rows that are filtered, deduplicated by IP and
 * disabled with a status text when a probe shows a problem. OnConnectClick turns each checked row
 * into a project projector object, sets up its controller, copies model settings from it and
 * announces the registration through the messenger.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using LorviZa.Views;
using LorviZa.Views.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System;
using System.IO;
using System.Linq;
using CommonEnum = LorviZa.Common.CommonEnum;

namespace LorviZa.ViewModels
{
    /// <summary>
    /// RegisterProjectorViewModel 的摘要说明。
    /// </summary>
    public partial class RegisterProjectorViewModel : ObservableObject
    {
        /// <summary>
        /// Import entries for the file source. StartSearch resets this to null on each file search,
        /// so a failed read never reuses entries from an earlier file.
        /// </summary>
        private List<ProjectorSettings> _projectorSettings;
        /// <summary>
        /// Performs the adapter-based scan when neither the file source nor the range source is
        /// selected.
        /// </summary>
        private ProjectorScanController _scanController = new ProjectorScanController();
        /// <summary>
        /// Port used when a file entry or detected device has port 0; also the initial value of
        /// Port.
        /// </summary>
        private const uint NT_CMD_PORT = 1024;

        public partial class NetAdapterModel : ObservableObject
        {
            [ObservableProperty]
            private int _dataIndex;

            [ObservableProperty]
            private bool _isChecked;

            /// <summary>
            /// Compared against SelectedIpAddress in NetAdapterSelectChanged to find the matching
            /// mask.
            /// </summary>
            [ObservableProperty]
            private string _ipAddress = "";

            [ObservableProperty]
            private string _maskAddress = "";

            /// <summary>
            /// Built as "address / mask" when the adapter list is filled.
            /// </summary>
            [ObservableProperty]
            private string _displayText = "";
        }
        public partial class PjDeviceModel : ObservableObject
        {
            /// <summary>
            /// Set to the number of rows already added, so it is the row's position in the result
            /// list.
            /// </summary>
            [ObservableProperty]
            private int _dataIndex;

            [ObservableProperty]
            private bool _isChecked;
            /// <summary>
            /// False for rows that received an error status; CheckAll skips such rows, so they
            /// cannot be bulk-selected.
            /// </summary>
            [ObservableProperty]
            private bool _isEnabled;
            /// <summary>
            /// Stays empty for usable rows; holds a localized error text for disabled ones.
            /// </summary>
            [ObservableProperty]
            private string _statusText = "";
            [ObservableProperty]
            private string _ipAddress = "";
            [ObservableProperty]
            private string _macAddress = "";
            [ObservableProperty]
            private string _model = "";
            [ObservableProperty]
            private string _name = "";
            [ObservableProperty]
            private string _serialNo = "";

            /// <summary>
            /// Not observable: these carry the detected credentials from the search to
            /// OnConnectClick.
            /// </summary>
            public string UserId { set; get; } = "";
            public string Password { set; get; } = "";
            /// <summary>
            /// Holds the DetectProjectorInfo for the row. OnConnectClick reads the PJLink password
            /// and port from it, and CheckAll only touches rows where it is non-null.
            /// </summary>
            public object? DeviceInfo;
            public uint Port { set; get; }
        }

        /// <summary>
        /// One entry read from an import file. A Port of 0 means none was given, and ConnectDevices
        /// replaces it with NT_CMD_PORT.
        /// </summary>
        private struct ProjectorSettings
        {
            public string ProjectorAddress { get; set; }
            public uint Port { get; set; }
            public string User { get; set; }
            public string PjPassword { get; set; }
            public string NtPassword { get; set; }
        }
        /// <summary>
        /// In range mode the first three octets give the network and the fourth gives one end of
        /// the range.
        /// </summary>
        [ObservableProperty]
        private string _startIp = "192.168.0.8";
        /// <summary>
        /// Only the fourth octet is read; an empty value makes the range a single address.
        /// </summary>
        [ObservableProperty]
        private string _endIp = "";
        /// <summary>
        /// Used for the adapter scan and range probing, and as the fallback port in OnConnectClick
        /// when the detected info has none.
        /// </summary>
        [ObservableProperty]
        private uint _port = NT_CMD_PORT;
        [ObservableProperty]
        private string _userId = "dispadmin";
        [ObservableProperty]
        private string _password = "";

        Dictionary<string, string> supportProjectorMap = new Dictionary<string, string>() { { "", "" } };


        /// <summary>
        /// Bound to the select-all box. CheckAll copies its current value to the rows, and
        /// CheckingSingle sets it true only when every row is checked.
        /// </summary>
        [ObservableProperty]
        private bool _isCheckAll = false;

        /// <summary>
        /// True while the search action runs inside the progress dialog.
        /// </summary>
        [ObservableProperty]
        private bool _isIndeterminate = false;

        /// <summary>
        /// A plain List, so changes to its contents raise no notification; the search publishes
        /// results by assigning a new list at the end.
        /// </summary>
        [ObservableProperty]
        private List<PjDeviceModel> _deviceItemCollection = [];

        /// <summary>
        /// Counts all rows added by the last search, including disabled ones.
        /// </summary>
        [ObservableProperty]
        private int _totalCount = 0;

        [ObservableProperty]
        private int _selectedCount = 0;

        /// <summary>
        /// True when at least one row is checked; recomputed after every search and checkbox
        /// change.
        /// </summary>
        [ObservableProperty]
        private bool _isConnectEnabled;

        /// <summary>
        /// Written by the window from the current source and its inputs.
        /// </summary>
        [ObservableProperty]
        private bool _isSearchEnabled;

        [ObservableProperty]
        private ObservableCollection<NetAdapterModel> _netAdapters = [];

        /// <summary>
        /// Address of the adapter used for the scan, and the base address for the subnet filter in
        /// network mode.
        /// </summary>
        [ObservableProperty]
        private string _selectedIpAddress = "";

        [ObservableProperty]
        private string _selectedIpMask = "";

        /// <summary>
        /// The three source flags are kept mutually exclusive by OnPropertyChanged.
        /// </summary>
        [ObservableProperty]
        private bool _isFromNetwork = true;

        [ObservableProperty]
        private bool _isFromIpRange;

        [ObservableProperty]
        private bool _isFromFile = false;

        [ObservableProperty]
        private string _selectedFilePath = "";

        /// <summary>
        /// Raised whenever a source flag turns true, so the window can recompute IsSearchEnabled.
        /// </summary>
        public System.Action? SearchIsEnabledChanged;

        //prjc file [PROJECTOR_ADDRESS[192.168.37.21:1024]User2=<encrypted user> Password2=<encrypted password>    ]
        private static readonly Regex ProjectorAddressRegex = new Regex(@"PROJECTOR_ADDRESS\[([^\]]+)\]");
        /// <summary>
        /// These match anywhere in a line; User2 values run up to a following Password2, the next
        /// ']' or the line end, Password2 values up to the next ']', and so may include spaces.
        /// </summary>
        private static readonly Regex PortRegex = new Regex(@"Port=(\d+)");
        /// <summary>
        /// Example: for "User2=ab Password2=cd]" the captured group is "ab", because the spaces
        /// before Password2 are matched by the lookahead and not by the lazy group.
        /// </summary>
        private static readonly Regex UserRegex = new Regex(@"User2=([^\]]+?)(?=\s*Password2=|\]|$)");
        /// <summary>
        /// Greedy up to the first ']': for "Password2=cd]" the group is "cd".
        /// </summary>
        private static readonly Regex PassWordRegex = new Regex(@"Password2=([^\]]+)");

        /// <summary>
        /// The adapter list is filled at construction, so the adapter selector has entries and a
        /// preselection when the window binds to it.
        /// </summary>
        public RegisterProjectorViewModel()
        {
            //初始化数据
            this.InitializeData();
        }

        private void InitializeData()
        {
            // Also preselects the first adapter's address and mask.
            this.GetLocalIPAddressWithNetworkInterface();
        }
        /// <summary>
        /// 搜索
        /// </summary>
        [RelayCommand]
        private void StartSearch()
        {
            //获取投影仪配置
            if (IsFromFile)
            {
                // Cleared first, so an empty path or a failed read ends in the format-error branch
                // below.
                this._projectorSettings = null;
                if (!string.IsNullOrEmpty(this.SelectedFilePath))
                {
                    // The extension is compared without regard to case; any other extension is
                    // parsed in the prjc format.
                    if (this.SelectedFilePath.EndsWith(".csv", StringComparison.OrdinalIgnoreCase))
                    {
                        this._projectorSettings = this.ReadProjectorConfigsFromCsv(this.SelectedFilePath);
                    }
                    else
                    {
                        this._projectorSettings = this.ReadProjectorConfigs(this.SelectedFilePath);
                    }
                }

                // Also covers files where no line matched the expected layout. The search stops
                // here, before existing results are cleared.
                if (this._projectorSettings == null || this._projectorSettings.Count <= 0)
                {
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileFmtErrorCode, "", "");
                    return;
                }
            }

            // Clearing the old list raises no notification; the shown rows change only when a new
            // list is assigned at the end of the search.
            this.DeviceItemCollection.Clear();
            this.TotalCount = 0;
            this.SelectedCount = 0;

            //搜索
            ProgressBarWindow.ShowDialog(Application.Current.MainWindow, () =>
            {
                // 搜索进度状态
                this.IsIndeterminate = true;
                // Counts the rows added, so it always ends equal to devicesList.Count; selectCount
                // counts only the rows that start checked.
                int index = 0;
                int selectCount = 0;
                List<PjDeviceModel> devicesList = new List<PjDeviceModel>();
                List<DetectProjectorInfo> searchDevices = new List<DetectProjectorInfo>();
                // File and range modes only build candidate entries here; the actual probing of
                // every source happens in GetProjectorCommonInfo below.
                if (IsFromFile)
                {
                    searchDevices = this.ConnectDevices(this._projectorSettings);
                }
                else if (IsFromIpRange)
                {
                    searchDevices = this.ConnectDevicesWithIpRange();
                }
                else
                {
                    // Network mode delegates discovery to the scan controller, bound to the
                    // selected adapter's address.
                    uint port = this.Port;
                    // 通过IP查找设备
                    searchDevices = this._scanController.SearchDevice(this.UserId, this.Password, port, this.SelectedIpAddress);
                }

                // 校验和格式化获得的设备信息
                this.GetProjectorCommonInfo(searchDevices);

                // Change Device Status in Mark
                for (int i = 0; i < searchDevices.Count; i++)
                {
                    // Devices whose MAC matches an already registered projector are left out
                    // entirely, not shown as disabled.
                    if (!this.IsAlreadyExist(searchDevices[i].MacAddress))
                    {
                        //从网络查找
                        if (IsFromNetwork)
                        {
                            string filterIp = searchDevices[i].IpAddress;
                            if (!this.IsInSubnetRange(IPAddress.Parse(filterIp), IPAddress.Parse(SelectedIpAddress), IPAddress.Parse(SelectedIpMask)))
                            {
                                continue;
                            }
                        }
                        if (IsFromIpRange)
                        {
                            // In range mode, addresses that gave no model name are dropped unless
                            // ResponseState is 2, so response-code errors still show as rows.
                            if (string.IsNullOrEmpty(searchDevices[i].ModelName) && searchDevices[i].ResponseState != 2)
                            {
                                //非对应投影仪
                                continue;
                            }
                        }
                        //根据MAC地址,IP地址去重
                        int listCountIp = devicesList.Count(info => info.IpAddress == searchDevices[i].IpAddress);
                        // Only the first device per IP becomes a row; later devices with the same
                        // address are skipped.
                        if (listCountIp > 0)
                        {
                            continue;
                        }
                        PjDeviceModel device = new PjDeviceModel();
                        // Taken before the Add below, so indexes run 0, 1, 2 and so on.
                        device.DataIndex = devicesList.Count;
                        device.IsChecked = false;
                        device.UserId = searchDevices[i].UserId;
                        device.Password = searchDevices[i].Password;
                        device.IpAddress = searchDevices[i].IpAddress;
                        device.MacAddress = searchDevices[i].MacAddress;
                        device.SerialNo = searchDevices[i].SerialNo;
                        device.Name = searchDevices[i].DeviceName;
                        device.Model = searchDevices[i].ModelName;
                        device.DeviceInfo = searchDevices[i];

                        //同IP设备登录，异常设备反馈
                        if (searchDevices.Count(info => info.IpAddress == searchDevices[i].IpAddress) > 1)
                        {
                            device.IsChecked = false;
                            // The duplicate count runs over the unfiltered search list. An address
                            // reported more than once therefore appears as one disabled row with
                            // this status.
                            device.StatusText = LanguageUtils.GetLanguageText("O_PJ_S_R_StatusErrMsg3");
                            device.IsEnabled = false;
                        }
                        else if (searchDevices[i].ResponseState == 0)
                        {
                            //无反馈，IP设定错误
                            device.IsChecked = false;
                            // ResponseState 0 is set in GetProjectorCommonInfo when the device
                            // setup took at least 10 seconds.
                            device.StatusText = LanguageUtils.GetLanguageText("O_PJ_S_R_StatusErrMsg4");
                            device.IsEnabled = false;
                        }
                        else if (searchDevices[i].Command == "B00")
                        {
                            //userid或password错误
                            device.IsChecked = false;
                            device.StatusText = LanguageUtils.GetLanguageText("O_PJ_S_R_StatusErrMsg1");
                            device.IsEnabled = false;
                        }
                        else if (string.IsNullOrEmpty(searchDevices[i].MacAddress))
                        {
                            //其他mac地址异常情况，可能响应的不是对应的投影仪
                            device.IsChecked = false;
                            // The MAC is empty when the probe got no device or the reported MAC
                            // did not have exactly 12 characters.
                            device.StatusText = LanguageUtils.GetLanguageText("O_PJ_S_R_StatusErrMsg2");
                            device.IsEnabled = false;
                        }
                        else
                        {
                            // Only rows that pass every check start checked and enabled, and only
                            // these are counted in selectCount.
                            device.IsChecked = true;
                            device.IsEnabled = true;
                            selectCount++;
                        }

                        // Increments once per added row, so TotalCount matches the number of rows.
                        index++;
                        devicesList.Add(device);
                    }
                }
                
                // 搜索结果加入到订阅属性
                this.DeviceItemCollection = devicesList;
                this.TotalCount = index;
                this.SelectedCount = selectCount;
                // Connect is enabled only if at least one row passed every check.
                this.IsConnectEnabled = this.SelectedCount > 0;
                this.IsIndeterminate = false;
            });
        }
        /// <summary>
        /// 终止搜索
        /// </summary>
        [RelayCommand]
        private void StopSearch()
        {
        }
        /// <summary>
        /// CheckStatusチェックボックス 単一クリック
        /// </summary>
        [RelayCommand]
        private void CheckingSingle()
        {
            // Recounts every row on each click instead of adjusting the previous count.
            int selectedCount = 0;
            foreach (PjDeviceModel model in this.DeviceItemCollection)
            {
                if (model.IsChecked)
                {
                    selectedCount++;
                }
            }
            this.SelectedCount = selectedCount;
            this.IsConnectEnabled = this.SelectedCount > 0;
            // TotalCount includes disabled rows, which start unchecked. Example: 3 rows, 1
            // disabled, 2 checked gives 2 != 3, so IsCheckAll becomes false.
            if (selectedCount == this.TotalCount)
            {
                this.IsCheckAll = true;
            }
            else
            {
                this.IsCheckAll = false;
            }
        }
        /// <summary>
        /// CheckStatusチェックボックス 全选
        /// </summary>
        [RelayCommand]
        private void CheckAll()
        {
            int selectedCount = 0;
            foreach (PjDeviceModel model in this.DeviceItemCollection)
            {
                // Rows without detected info or with an error status are never changed by
                // select-all.
                if (model.DeviceInfo != null && model.IsEnabled)
                {
                    // Copies the current value of IsCheckAll onto each eligible row.
                    model.IsChecked = this.IsCheckAll;
                    if (this.IsCheckAll)
                    {
                        selectedCount++;
                    }
                }
            }
            // Counts only the rows checked here, so unchecking all gives 0 and disables Connect.
            this.SelectedCount = selectedCount;
            this.IsConnectEnabled = this.SelectedCount > 0;
        }

        /// <summary>
        /// Registers each checked row as a project projector. Any exception stops the loop without
        /// a message, and the result is then false.
        /// </summary>
        public bool OnConnectClick()
        {
            // Stays true unless an exception is caught.
            bool result = true;
            string UserId = string.Empty;
            string password = string.Empty;
            string pjLinkPassword = string.Empty;
            try
            {
                for (int i = 0; i < this.DeviceItemCollection.Count; i++)
                {
                    // Unchecked rows are skipped; rows are registered in list order.
                    if (this.DeviceItemCollection[i].IsChecked)
                    {
                        UserId = this.DeviceItemCollection[i].UserId;
                        password = this.DeviceItemCollection[i].Password;
                        // The PJLink password comes from the detected info; the row password is
                        // used when that is empty, as after a network search.
                        pjLinkPassword = (this.DeviceItemCollection[i].DeviceInfo as DetectProjectorInfo)?.PasswordPjLink;
                        if (string.IsNullOrEmpty(pjLinkPassword))
                        {
                            pjLinkPassword = this.DeviceItemCollection[i].Password;
                        }
                        // Serves only as the template passed to the factory; from there on the
                        // returned object pj is used and its fields are set again.
                        ProjectorObject prjdevice = new ProjectorObject();
                        prjdevice.ProjectorInfo.IpAddress = this.DeviceItemCollection[i].IpAddress;
                        prjdevice.ProjectorInfo.UserId = UserId;
                        prjdevice.ProjectorInfo.PasswordPjLink = pjLinkPassword;
                        prjdevice.ProjectorInfo.Password = password;

                        ProjectorObject pj = (ProjectorObject)IIAObjectFactory.Default.CreateObject(prjdevice, is3DObject: false);
                        // Looks up the controller for the new object by its object id.
                        ProjectorController ctrl = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pj.ObjId);
                        pj.ProjectorInfo.IpAddress = this.DeviceItemCollection[i].IpAddress;
                        pj.ProjectorInfo.ModelName = this.DeviceItemCollection[i].Model;
                        pj.ProjectorInfo.MacAddress = this.DeviceItemCollection[i].MacAddress;
                        pj.ProjectorInfo.DeviceName = this.DeviceItemCollection[i].Name;
                        pj.ProjectorInfo.SerialNo = this.DeviceItemCollection[i].SerialNo;
                        pj.ProjectorInfo.UserId = UserId;
                        pj.ProjectorInfo.PasswordPjLink = pjLinkPassword;
                        pj.ProjectorInfo.Password = password;
                        int devicePort = (this.DeviceItemCollection[i].DeviceInfo as DetectProjectorInfo)?.NTCtrlPort ?? 0;
                        // Example: detected port 0 with Port 1024 gives 1024; a detected port of
                        // 5000 wins over Port.
                        pj.ProjectorInfo.NTCtrlPort = devicePort > 0 ? devicePort : (int)this.Port;

                        // Connects the controller with the address, name, port and both passwords
                        // of the new object.
                        ctrl.SetupPjDevice(pj.ProjectorInfo.IpAddress, pj.ProjectorInfo.DeviceName, pj.ProjectorInfo.NTCtrlPort, pj.ProjectorInfo.UserId, pj.ProjectorInfo.Password, pj.ProjectorInfo.PasswordPjLink);
                        // The commands below are gated on the connection status, which only this refreshes.
                        ctrl.UpdateConnectStatus();

                        RegisterDeviceEndCommand regCmd = new RegisterDeviceEndCommand();
                        // With no device on the controller, model settings and extended status are
                        // not read, but the registration messages below are still sent.
                        if (ctrl.iiaPjDevice != null)
                        {
                            pj.ProjectorInfo.MajorId = ctrl.iiaPjDevice.MajorId;
                            pj.ProjectorInfo.MinorId = ctrl.iiaPjDevice.MinorId;
                            pj.ProjectorInfo.ExtId = ctrl.iiaPjDevice.ExtId;
                            //投影仪初始化
                            pj.ProjectorInfo.ResolutionWidth = ctrl.iiaPjDevice.RmiaPjSetting.PjResolution.Width;
                            pj.ProjectorInfo.ResolutionHeight = ctrl.iiaPjDevice.RmiaPjSetting.PjResolution.Height;

                            pj.ProjectorInfo.DisplayDevice = ctrl.iiaPjDevice.RmiaModelInfo.DisplayDevice;
                            pj.ProjectorInfo.BlkLevelGeoLinked = ctrl.iiaPjDevice.RmiaModelInfo.BlkLevelGeoLinked;
                            pj.ProjectorInfo.UniTableSizeHor = ctrl.iiaPjDevice.RmiaModelInfo.UniTableSizeHor;
                            pj.ProjectorInfo.UniTableSizeVer = ctrl.iiaPjDevice.RmiaModelInfo.UniTableSizeVer;
                            pj.ProjectorInfo.UniStepSizeHor = ctrl.iiaPjDevice.RmiaModelInfo.UniStepSizeHor;
                            pj.ProjectorInfo.UniStepSizeVer = ctrl.iiaPjDevice.RmiaModelInfo.UniStepSizeVer;
                            pj.ProjectorInfo.UniAdjustmentLevel = ctrl.iiaPjDevice.RmiaModelInfo.UniAdjustmentLevel;
                            pj.ProjectorInfo.UniAdjustmentRangeMin = ctrl.iiaPjDevice.RmiaModelInfo.UniAdjustmentRangeMin;
                            pj.ProjectorInfo.UniAdjustmentRangeMax = ctrl.iiaPjDevice.RmiaModelInfo.UniAdjustmentRangeMax;
                            pj.ProjectorInfo.GeoCursorSelect = ctrl.iiaPjDevice.RmiaModelInfo.GeoCursorSelect;
                            //获取激活状态
                            IIAPjCmdValueSet? receiver = ctrl.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "GET ACTIVATION STATE", "GET ACTIVATION STATE");
                            if (receiver != null)
                            {
                                // A null receiver skips activation. Any returned value index other
                                // than 1 or 3 triggers forced activation with the row's model name
                                // and serial number.
                                if (receiver?.valueIdx != 1 && receiver?.valueIdx != 3)
                                {
                                    ctrl.ForceActivationUK20(pj.ProjectorInfo.ModelName, pj.ProjectorInfo.SerialNo);
                                }
                            }
                            // The extended status travels with the registration message.
                            IIAPjStatus? status = ctrl.GetExtStatus();
                            regCmd.pjExtStatus = status;
                        }

                        // The registration message is sent before the device-tree refresh for the
                        // same object id.
                        regCmd.objectInfo = pj;
                        _ = WeakReferenceMessenger.Default.Send(regCmd);
                        UpdateDeviceTreeRefreshDeviceList treerefCommand = new UpdateDeviceTreeRefreshDeviceList();
                        treerefCommand.DeviceObjId = regCmd.objectInfo.ObjId;
                        treerefCommand.DeviceOperation = CommonEnum.DeviceOptionType.Add;
                        // Sent with the RefreshProjectorList token, so only recipients registered
                        // for that token receive it.
                        _ = WeakReferenceMessenger.Default.Send(treerefCommand, MessageToken.RefreshProjectorList);
                    }
                }
                //プロジェクター情報の暗号化
                Utilities.Utilities.EncryptSaveFileForColorPlugin();
            }
            catch (Exception)
            {
                // Rows processed before the exception have already been sent as registrations, and
                // the encryption step is not reached.
                result = false;
            }
            return result;
        }

        /// <summary>
        /// ネットワークアダプターの選択変更イベント
        /// </summary>
        [RelayCommand]
        private void NetAdapterSelectChanged()
        {
            // Finds the adapter by address. If none matches, the previous mask stays in place.
            foreach (NetAdapterModel net in this.NetAdapters)
            {
                if (this.SelectedIpAddress == net.IpAddress)
                {
                    this.SelectedIpMask = net.MaskAddress;
                    break;
                }
            }
        }
        /// <summary>
        /// ファイル選択ボタンクリックイベント
        /// </summary>
        [RelayCommand]
        private void SelectedFileClick()
        {
            // Declared outside the try so the finally block can dispose it.
            System.Windows.Forms.OpenFileDialog? openDialog = null;
            try
            {
                // Fileダイアログのインスタンスを生成
                openDialog = new System.Windows.Forms.OpenFileDialog();
                // 複数選択を不可
                openDialog.Multiselect = false;
                // Filterを設定する
                openDialog.Filter = "All files (*.prjc;*.csv)|*.prjc;*.csv";
                // ダイアログを表示する
                var dlgResult = openDialog.ShowDialog();
                // Cancelling leaves SelectedFilePath unchanged.
                if (dlgResult != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }
                if (openDialog.FileNames.Length == 0)
                {
                    return;
                }
                // Multiselect is off, so only the first name is taken.
                this.SelectedFilePath = openDialog.FileNames[0];
            }
            catch
            {
            }
            finally
            {
                // Runs after the early returns as well, so the dialog is disposed on every path.
                if (openDialog != null)
                {
                    openDialog.Dispose();
                    openDialog = null;
                }
            }
        }

        /// <summary>
        ///  Check IP in sub network
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="subnet">Network node Ip</param>
        /// <param name="subnetMask"></param>
        /// <returns></returns>
        public bool IsInSubnetRange(IPAddress ip, IPAddress subnet, IPAddress subnetMask)
        {
            // IPv4 addresses give 4 bytes, which fit one UInt32.
            var ipBytes = ip.GetAddressBytes();
            var subnetBytes = subnet.GetAddressBytes();
            var subnetMaskBytes = subnetMask.GetAddressBytes();

            // All three values use the same byte order, and AND plus equality work bit by bit, so
            // the result does not depend on that order.
            var ipInt = BitConverter.ToUInt32(ipBytes, 0);
            var subnetInt = BitConverter.ToUInt32(subnetBytes, 0);
            var subnetMaskInt = BitConverter.ToUInt32(subnetMaskBytes, 0);

            var ipNetwork = ipInt & subnetMaskInt;
            var subnetNetwork = subnetInt & subnetMaskInt;

            return ipNetwork == subnetNetwork;
        }

        /// <summary>
        /// Check device mac Address is exist or not
        /// </summary>
        /// <param name="macAddress"></param>
        /// <returns></returns>
        public bool IsAlreadyExist(string macAddress)
        {
            var result = false;

            // Compares against the master projector list of the project.
            List<ProjectorObject> projectorList = IIAController.Controller.MasterDataManager.Default.ProjectorList;
            for (var i = 0; i < projectorList.Count; i++)
            {
                // An exact, case-sensitive string comparison, so both sides must use the same
                // formatting, such as the uppercase dashed form built during detection.
                if (projectorList[i].ProjectorInfo.MacAddress == macAddress)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }
        private void GetLocalIPAddressWithNetworkInterface()
        {
            //选择IP层
            this.NetAdapters.Clear();
            // Only interfaces that are up and have an IPv4 unicast address not starting with "127"
            // are added.
            NetworkInterface[] mNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface ni in mNetworkInterfaces)
            {
                // Only protocol is Up[OperationalStatus.Up], will return relevant ipList
                if (ni.OperationalStatus != OperationalStatus.Up)
                {
                    // Interfaces that are down or in any other state are skipped.
                    continue;
                }
                // Filter [wired, wireless, 3G], exclude LVMI
                foreach (UnicastIPAddressInformation ip in ni.GetIPProperties().UnicastAddresses)
                {
                    // With IPV4 Protocol, excluding LVMI network
                    if (ip.Address.AddressFamily == AddressFamily.InterNetwork && !ip.Address.ToString().StartsWith("127"))
                    {
                        // An interface with several IPv4 addresses contributes one entry per
                        // address.
                        NetAdapterModel adapter = new NetAdapterModel();
                        adapter.IpAddress = ip.Address.ToString();
                        adapter.MaskAddress = ip.IPv4Mask.ToString();
                        adapter.DisplayText = adapter.IpAddress + " / " + adapter.MaskAddress;
                        NetAdapters.Add(adapter);
                    }
                }
            }
            // With no adapter found, the selected address and mask stay empty.
            if (NetAdapters.Count > 0)
            {
                SelectedIpAddress = NetAdapters[0].IpAddress;
                SelectedIpMask = NetAdapters[0].MaskAddress;
            }
        }

        //4列结构 IP,User,PjPassword,NtPassword；5列结构 IP,Port,User,PjPassword,NtPassword
        private List<ProjectorSettings> ReadProjectorConfigsFromCsv(string csvfilePath)
        {
            // One entry per line. Lines with fewer than four comma-separated fields are skipped
            // silently.
            var configs = new List<ProjectorSettings>();
            try
            {
                // 逐行读取CSV文件
                foreach (var line in File.ReadAllLines(csvfilePath))
                {
                    // 分割行内容
                    var parts = line.Split(',');

                    // In the four-column form Port stays 0 and is replaced by the default port
                    // later.
                    if (parts.Length == 4)
                    {
                        var config = new ProjectorSettings
                        {
                            ProjectorAddress = parts[0].Trim(),
                            User = parts[1].Trim(),
                            PjPassword = parts[2].Trim(),
                            NtPassword = parts[3].Trim()
                        };
                        configs.Add(config);
                    }
                    else if(parts.Length > 4)
                    {
                        // Five or more columns: the second is the port and columns after the fifth
                        // are ignored. A non-numeric port throws, which ends the read.
                        var config = new ProjectorSettings
                        {
                            ProjectorAddress = parts[0].Trim(),
                            Port = uint.Parse(parts[1].Trim()),
                            User = parts[2].Trim(),
                            PjPassword = parts[3].Trim(),
                            NtPassword = parts[4].Trim()
                        };
                        configs.Add(config);
                    }
                }
            }
            catch (Exception ex)
            {
                // Entries read before the error are still returned; an empty result makes
                // StartSearch show the format error.
                Console.WriteLine("Error reading or parsing the CSV file: " + ex.Message);
            }
            return configs;
        }

        private List<ProjectorSettings> ReadProjectorConfigs(string prjcfilePath)
        {
            var configs = new List<ProjectorSettings>();
            try
            {
                // Values are carried across lines, so one entry may span several lines. A non-null
                // projectorAddress marks an entry that is still open.
                var lines = File.ReadAllLines(prjcfilePath);

                string? projectorAddress = null;
                uint port = 0;
                string? user = null;
                string? password = null;

                foreach (var line in lines)
                {
                    // 投影仪地址
                    var projectorAddressMatch = ProjectorAddressRegex.Match(line);
                    // A match starts a new entry, replacing any address still open.
                    if (projectorAddressMatch.Success)
                    {
                        projectorAddress = projectorAddressMatch.Groups[1].Value;
                        int colon = projectorAddress.LastIndexOf(':');
                        if (colon > 0 && uint.TryParse(projectorAddress.Substring(colon + 1), out uint addrPort))
                        {
                            port = addrPort;
                            projectorAddress = projectorAddress.Substring(0, colon);
                        }
                    }

                    // 端口
                    var portMatch = PortRegex.Match(line);
                    // A Port= value overrides the port taken from the address while an entry is
                    // open.
                    if (portMatch.Success && projectorAddress != null)
                    {
                        port = uint.Parse(portMatch.Groups[1].Value);
                    }

                    // 用户
                    var userMatch = UserRegex.Match(line);
                    // Values are decrypted before they are stored.
                    if (userMatch.Success && projectorAddress != null)
                    {
                        user = userMatch.Groups[1].Value;
                        user = this.DescryptString(user);
                    }

                    // 密码
                    var passwordMatch = PassWordRegex.Match(line);
                    // A Password2 value closes the entry. Lines after it are ignored until the
                    // next PROJECTOR_ADDRESS.
                    if (passwordMatch.Success && projectorAddress != null)
                    {
                        password = passwordMatch.Groups[1].Value;
                        password = this.DescryptString(password);
                        // The same decrypted password is used both as the NT password and as the
                        // PJLink password.
                        configs.Add(new ProjectorSettings { ProjectorAddress = projectorAddress, Port = port, User = user, NtPassword = password, PjPassword = password });
                        projectorAddress = null;
                    }
                }
            }
            catch (Exception ex)
            {
                // As with CSV, a partial list is returned after an error.
                Console.WriteLine("Error reading or parsing the file: " + ex.Message);
            }
            return configs;
        }

        private string DescryptString(string desString)
        {
            // Thin wrapper over the shared decryption routine.
            string result = IIACommonUtility.DeCryptText(desString);
            return result;
        }

        private List<DetectProjectorInfo> ConnectDevices(List<ProjectorSettings> projectorSettings)
        {
            List<DetectProjectorInfo> searchDevices = new List<DetectProjectorInfo>();

            // A null list gives an empty result.
            for (int i = 0; (projectorSettings != null) && (i < projectorSettings.Count); i++)
            {
                string projectorIp = projectorSettings[i].ProjectorAddress;
                uint port = projectorSettings[i].Port;
                if (port <= 0)
                {
                    port = NT_CMD_PORT;
                }
                string userId = projectorSettings[i].User;
                string ntPassword = projectorSettings[i].NtPassword;
                string pjPassword = projectorSettings[i].PjPassword;

                // Builds unprobed entries only; GetProjectorCommonInfo fills in model, MAC and
                // response state.
                DetectProjectorInfo detectInfo = new DetectProjectorInfo();
                detectInfo.IpAddress = projectorIp;
                detectInfo.NTCtrlPort = (int)port;
                detectInfo.UserId = userId;
                detectInfo.PasswordPjLink = pjPassword;
                detectInfo.Password = ntPassword;
                searchDevices.Add(detectInfo);
            }
            return searchDevices;
        }

        private List<DetectProjectorInfo> ConnectDevicesWithIpRange()
        {
            List<DetectProjectorInfo> searchDevices = new List<DetectProjectorInfo>();
            //192.168.1.1-192.168.1.255 最长255个
            string startIp = this.StartIp;
            string endIp = this.EndIp;
            var startIpSplit = startIp.Split(".");
            var endIpSplit = endIp.Split(".");
            int start = int.Parse(startIpSplit[3]);
            // An empty EndIp makes the range the single StartIp address.
            int end = start;
            if (!string.IsNullOrEmpty(endIp))
            {
                end= int.Parse(endIpSplit[3]);
            }
            if (start > end)
            {
                int tmp = start;
                start = end;
                end = tmp;
            }
            // Both ends are included, so a full range such as .1 to .255 gives 255 entries.
            for (int i = start; i <= end; i++)
            {
                string projectorIp = $"{startIpSplit[0]}.{startIpSplit[1]}.{startIpSplit[2]}.{i}";
                DetectProjectorInfo detectInfo = new DetectProjectorInfo();
                detectInfo.IpAddress = projectorIp;
                detectInfo.NTCtrlPort = (int)this.Port;
                detectInfo.UserId = this.UserId;
                detectInfo.PasswordPjLink = this.Password;
                // The one password entered is used both as the NT password and as the PJLink
                // password.
                detectInfo.Password = this.Password;
                searchDevices.Add(detectInfo);
            }            
            return searchDevices;
        }

        private DetectProjectorInfo? ConnectDevicesWithIp(string ipAddress, int port, string userId, string ntPassword, string pjPassword)
        {            
            DetectProjectorInfo prjInfo = new DetectProjectorInfo();

            PjDeviceControlService service = new PjDeviceControlService();
            int result = 0;
            var pjDevice = service.SetupPjDevice(ipAddress, "", port, userId, ntPassword, pjPassword, out result);

            if (pjDevice != null)
            {
                string macAddress = "";
                service.GetCustomCommandParamString(pjDevice, VisualProtocolTypes.VisProtocol_MIS, "MAC ADDRESS", "MAC ADDRESS", out macAddress);
                // Anything other than exactly 12 characters is treated as no MAC.
                if (macAddress.Length != 12)
                {
                    macAddress = ""; // format 12+5
                }
                else
                {
                    string m = macAddress;
                    macAddress = "";
                    for (int j = 0; j < 6; j++)
                    {
                        //投影仪返回6位组成的MAC地址，中间需要加"-"
                        if (j != 0)
                        {
                            macAddress += "-";
                        }
                        macAddress += m.Substring(j * 2, 2);
                    }
                    macAddress = macAddress.ToUpper();
                }
                string model = "";
                string projectorName = "";

                if (!string.IsNullOrEmpty(macAddress))
                {
                    service.GetCustomCommandParamString(pjDevice, VisualProtocolTypes.VisProtocol_MIS, "MODEL NAME", "MODEL NAME", out model);
                    service.GetCustomCommandParamString(pjDevice, VisualProtocolTypes.VisProtocol_MIS, "PROJECTOR NAME CHANGE", "PROJECTOR NAME SETTING", out projectorName);
                }

                // The connection is released before the results are stored.
                service.ReleasePjDevice(pjDevice);
                service.Dispose();

                // MAC and name are stored only when a model name was returned.
                if (!string.IsNullOrEmpty(model))
                {
                    prjInfo.MacAddress = macAddress;
                    prjInfo.ModelName = model;
                    prjInfo.DeviceName = projectorName;
                }
            }
            prjInfo.IpAddress = ipAddress;
            prjInfo.NTCtrlPort = port;
            prjInfo.PasswordPjLink = pjPassword;
            prjInfo.Password = ntPassword;
            
            return prjInfo;
        }        

        private void GetProjectorCommonInfo(List<DetectProjectorInfo> searchDevices)
        {
            // Starts one task per device and blocks until all finish; StartSearch runs this inside
            // the progress dialog.
            List<Task> tasks = [];
            for (int i = 0; (searchDevices != null) && (i < searchDevices.Count); i++)
            {
                // Each task writes only to its own DetectProjectorInfo, so the tasks share no
                // mutable state.
                DetectProjectorInfo detectProjector = searchDevices[i];
                string ipAddress = detectProjector.IpAddress;
                int portNo = detectProjector.NTCtrlPort;
                // Falls back to the default port when the entry has none.
                if (portNo <= 0)
                {
                    portNo = (int)NT_CMD_PORT;
                }
                string userId = detectProjector.UserId;
                string ntPassword = detectProjector.Password;
                string pjPassword = detectProjector.PasswordPjLink;
                tasks.Add(Task.Run(() =>
                {
                    // 连接设备设定4个参数 1.IP地址 2.NT起点端口 3.UserId 4.password
                    PjDeviceControlService deviceService = new PjDeviceControlService();
                    int result = 0;
                    DateTime start = DateTime.Now;
                    IIAPjDevice? pjDevice = deviceService.SetupPjDevice(ipAddress, "", portNo, userId, ntPassword, pjPassword, out result);

                    // Elapsed time decides the state, whatever the setup returned: 10000 ms or
                    // more gives 0 (no response) and anything faster gives 1.
                    if ((DateTime.Now - start).TotalMilliseconds >= 10000)
                    {
                        detectProjector.ResponseState = 0;
                    }
                    else
                    {
                        detectProjector.ResponseState = 1;
                    }

                    // A setup result of 2 overrides the timing state; StartSearch keeps such
                    // devices in range mode even without a model name.
                    if(result == 2)
                    {
                        //响应码错误（2）
                        detectProjector.ResponseState = 2;
                    }
                    
                    // 搜索投影仪
                    if (pjDevice != null)
                    {
                        // 获取投影仪机种
                        if (string.IsNullOrEmpty(detectProjector.ModelName))
                        {
                            string model = "";
                            deviceService.GetCustomCommandParamString(pjDevice, VisualProtocolTypes.VisProtocol_MIS, "MODEL NAME", "MODEL NAME", out model);
                            detectProjector.ModelName = model;
                        }
                        // 获取投影仪Name
                        if (string.IsNullOrEmpty(detectProjector.DeviceName))
                        {
                            string projectorName = "";
                            deviceService.GetCustomCommandParamString(pjDevice, VisualProtocolTypes.VisProtocol_MIS, "PROJECTOR NAME CHANGE", "PROJECTOR NAME SETTING", out projectorName);
                            detectProjector.DeviceName = projectorName;
                        }
                        //获取投影仪MAC地址
                        if (string.IsNullOrEmpty(detectProjector.MacAddress))
                        {
                            string macAddress = "";
                            deviceService.GetCustomCommandParamString(pjDevice, VisualProtocolTypes.VisProtocol_MIS, "MAC ADDRESS", "MAC ADDRESS", out macAddress);
                            // 检查MAC地址值
                            if (macAddress.Length != 12)
                            {
                                macAddress = ""; // 5个连接字符 + 12位有效字符
                            }
                            else
                            {
                                // Format MAC地址，为MAC地址添加"-"
                                string m = macAddress;
                                macAddress = "";
                                // Example: "0a1b2c3d4e5f" becomes "0A-1B-2C-3D-4E-5F", six pairs
                                // joined by dashes and uppercased.
                                for (int j = 0; j < 6; j++)
                                {
                                    //投影仪返回6位组成的MAC地址，中间需要加"-"
                                    if (j != 0)
                                    {
                                        macAddress += "-";
                                    }
                                    macAddress += m.Substring(j * 2, 2);
                                }
                                macAddress = macAddress.ToUpper();
                            }
                            detectProjector.MacAddress = macAddress;
                        }
                        // 获取投影仪序列号
                        if (string.IsNullOrEmpty(detectProjector.SerialNo))
                        {
                            string serialNo = "";
                            deviceService.GetCustomCommandParamString(pjDevice, VisualProtocolTypes.VisProtocol_MIS, "SERIAL NUMBER", "SERIAL NUMBER", out serialNo);
                            detectProjector.SerialNo = serialNo;
                        }
                        // 断开连接
                        deviceService.ReleasePjDevice(pjDevice);
                    }
                    else
                    {
                        // 找不到投影仪机种
                        detectProjector.ModelName = "";
                    }
                    // The service is disposed whether or not a device was obtained.
                    deviceService.Dispose();
                }));
            }
            // An exception thrown in any task surfaces here wrapped in an AggregateException.
            Task.WaitAll(tasks.ToArray());
        }

        protected virtual void OnRadioButton()
        {
            // Only the window subscribes in the shown code; without a subscriber nothing happens.
            this.SearchIsEnabledChanged?.Invoke();
        }

        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The base call runs first, so bindings see the change before the other flags are
            // cleared.
            base.OnPropertyChanged(e);

            switch (e.PropertyName)
            {
                case nameof(IsFromFile):
                    if (IsFromFile)
                    {
                        // Clearing another flag re-enters this method, but only a flag turning
                        // true does anything, so the updates end after one level.
                        IsFromIpRange = false;
                        IsFromNetwork = false;
                        OnRadioButton();
                    }
                    break;
                case nameof(IsFromNetwork):
                    if (IsFromNetwork)
                    {
                        IsFromIpRange = false;
                        IsFromFile = false;
                        OnRadioButton();
                    }
                    break;
                case nameof(IsFromIpRange):
                    if (IsFromIpRange)
                    {
                        IsFromNetwork = false;
                        IsFromFile = false;
                        OnRadioButton();
                    }
                    break;
                default:
                    break;
            }

        }
    }
}
