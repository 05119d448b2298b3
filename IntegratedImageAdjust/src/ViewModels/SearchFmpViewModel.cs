/*
 * Lets a user find projector devices and register them as new objects, either by scanning from a
 * chosen local IPv4 adapter or by loading addresses and credentials from a .csv or .prjc file.
 * StartSearch fills DeviceItemCollection with one row per device output, skipping devices whose
 * first address is already registered and, in network mode, devices outside the adapter's subnet;
 * only the first row of each device is preselected and counted. The check commands keep
 * SelectedCount, IsCheckAll and IsConnectEnabled in step with that list. OnConnectClick then turns
 * each checked row into an object with a set-up controller and appends it to registerFmpList; in
 * file mode it relies on the _projectorSettings loaded by the preceding StartSearch.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows;
using GarvoLio;
using static LorviZa.ViewModels.SearchFmpViewModel;
using System.Web;
using System.Windows.Media.Media3D;
using System.Runtime;
using System.Windows.Forms;
using IIAService;
using IIAController;
using LorviZa.SingletonModel;


namespace LorviZa.ViewModels
{
    public partial class SearchFmpViewModel : ObservableObject
    {
        /// <summary>
        /// Default command port: the initial value of Port, and the value ConnectDevices and
        /// GetFirmWareVersion use whenever a port of 0 is given.
        /// </summary>
        private static readonly uint NT_CMD_PORT = 1024;
        /// <summary>
        /// Captures everything inside the brackets after PROJECTOR_ADDRESS; a trailing ":number" is
        /// split off as the port by ReadProjectorConfigs.
        /// </summary>
        private static readonly Regex ProjectorAddressRegex = new Regex(@"PROJECTOR_ADDRESS\[([^\]]+)\]");
        private static readonly Regex PortRegex = new Regex(@"Port=(\d+)");
        /// <summary>
        /// Takes the value after User2= lazily, stopping before optional whitespace plus
        /// Password2=, a closing bracket or the line end, so "User2=abc Password2=xyz]" yields
        /// "abc" here and "xyz" from PassWordRegex.
        /// </summary>
        private static readonly Regex UserRegex = new Regex(@"User2=([^\]]+?)(?=\s*Password2=|\]|$)");
        private static readonly Regex PassWordRegex = new Regex(@"Password2=([^\]]+)");
        private ProjectorScanController _scanController = new ProjectorScanController();
        /// <summary>
        /// Raw result of the latest search, one entry per physical device with its outputs in
        /// devideInfoList.
        /// </summary>
        private List<FmpDeviceInfo> searchDevices = new List<FmpDeviceInfo>();
        /// <summary>
        /// Set by StartSearch in file mode (null when no path is chosen) and read again by
        /// OnConnectClick to pick per-address credentials, so it must stay unchanged between the
        /// two calls.
        /// </summary>
        private List<ProjectorSettings> _projectorSettings;
        /// <summary>
        /// Value type: a FirstOrDefault lookup that finds nothing returns an entry whose
        /// ProjectorAddress is null, which OnConnectClick uses as its "not found" test.
        /// </summary>
        struct ProjectorSettings
        {
            public string ProjectorAddress { get; set; }
            public uint Port { get; set; }
            public string User { get; set; }
            /// <summary>
            /// The .prjc reader fills this with the same decrypted value as NtPassword; only the
            /// .csv reader sets it from its own column.
            /// </summary>
            public string PjPassword { get; set; }
            public string NtPassword { get; set; }
        }

        /// <summary>
        /// Builds the adapter list at construction so an adapter and mask are already selected
        /// before any search.
        /// </summary>
        public SearchFmpViewModel()
        {
            InitializeData();
        }

        private void InitializeData()
        {
            GetLocalIPAddressWithNetworkInterface();
        }

        /// <summary>
        /// Passed to the network scan and to every firmware-version query during StartSearch.
        /// </summary>
        [ObservableProperty]
        private uint _port = NT_CMD_PORT;

        /// <summary>
        /// Starts from the user id stored in the global application settings.
        /// </summary>
        private string _userId = GlobalSettingModeService.Instance.GlobalSettingModes!.AppConfigDatas.RegistFmpUserId;

        public string UserId
        {
            get { return _userId; }
            set
            {
                SetProperty(ref _userId, value);
                // Writing through to the global settings lets the next instance of this view model
                // read the last entered id back at construction.
                GlobalSettingModeService.Instance.GlobalSettingModes!.AppConfigDatas.RegistFmpUserId = value;
            }
        }

        [ObservableProperty]
        private string _password = ""; 
        public bool HasHapVideo { get; set; }
        /// <summary>
        /// A plain List, so changing it in place raises no notification; StartSearch builds a new
        /// list and assigns it to refresh the bound view. Each device contributes its primary row
        /// first, followed by rows for its other outputs.
        /// </summary>
        [ObservableProperty]
        private List<RegisterFmpViewModel.FmpDeviceModel> _deviceItemCollection= new List<RegisterFmpViewModel.FmpDeviceModel>();

        /// <summary>
        /// OnConnectClick appends one object per checked row; nothing in this class removes
        /// entries.
        /// </summary>
        public List<FmpObject> registerFmpList = new List<FmpObject>();

        [ObservableProperty]
        private bool _isCheckAll;

        [ObservableProperty]
        private bool _isIndeterminate;

        /// <summary>
        /// Counts only primary rows, one per device, not the extra output rows, so CheckingSingle
        /// can compare it with the checked count.
        /// </summary>
        [ObservableProperty]
        private int _totalCount;

        [ObservableProperty]
        private int _selectedCount;

        [ObservableProperty]
        private bool _isConnectEnabled;

        /// <summary>
        /// Filled by the constructor with every up, non-loopback IPv4 address; the first entry
        /// becomes the default selection.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<RegisterFmpViewModel.NetAdapterModel> _netAdapters = new ObservableCollection<RegisterFmpViewModel.NetAdapterModel>();

        /// <summary>
        /// Used both as the source address for the network scan and, with SelectedIpMask, as the
        /// subnet filter in StartSearch.
        /// </summary>
        [ObservableProperty]
        private string _selectedIpAddress = "";

        [ObservableProperty]
        private string _selectedIpMask = "";

        /// <summary>
        /// Kept as the inverse of IsFromFile by the two radio commands.
        /// </summary>
        [ObservableProperty]
        private bool _isFromNetwork = true;

        [ObservableProperty]
        private bool _isFromFile;

        [ObservableProperty]
        private string _selectedFilePath = "";

        [ObservableProperty]
        private string _selectFmpIpAddress = string.Empty;

        [ObservableProperty]
        private bool _revealButtonEnabled = true;


        #region Fmp酔付き登録のCommandとメソッド

        /// <summary>
        /// Builds the device list. In file mode the settings are loaded first by extension (a
        /// case-insensitive .csv uses the comma reader, anything else the .prjc reader), and the
        /// search stops with an error dialog when no path was chosen or no entry could be parsed.
        /// </summary>
        [RelayCommand]
        private void StartSearch()
        {
            if (IsFromFile)
            {
                // Cleared first so a failed load can't leave settings from an earlier file for
                // OnConnectClick to use.
                _projectorSettings = null;
                if (!string.IsNullOrEmpty(SelectedFilePath))
                {
                    if (SelectedFilePath.EndsWith(".csv", StringComparison.OrdinalIgnoreCase))
                    {
                        _projectorSettings = ReadProjectorConfigsFromCsv(SelectedFilePath);
                    }
                    else
                    {
                        _projectorSettings = ReadProjectorConfigs(SelectedFilePath);
                    }
                }
                
                if (_projectorSettings == null || _projectorSettings.Count <= 0)
                {   
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileImportError_PrjErrorCode, "", "" );
                    return;
                }
            }

            // Clear とyield setting.
            DeviceItemCollection.Clear();
            // Counts are reset before the dialog opens so the previous totals are not shown while
            // searching.
            TotalCount = 0;
            SelectedCount = 0;

            // Results are collected in local variables and published together at the end of the
            // dialog's work, so the bound properties change once per search.
            ProgressBarWindow.ShowDialog(System.Windows.Application.Current.MainWindow, () =>
            {

                IsIndeterminate = true;
                var totalCount = 0;
                var selectedCount = 0;
                var itemCollection = new List<RegisterFmpViewModel.FmpDeviceModel>();

                if (IsFromFile)
                {
                    // Each configured address is contacted, and addresses reporting the same MAC
                    // address are grouped as outputs of one device.
                    searchDevices = ConnectDevices(_projectorSettings);
                }
                else
                {
                    var ntPort = Port;
                    searchDevices = _scanController.SearchFmpMasterDevice(UserId, Password, ntPort, SelectedIpAddress);
                }
                
                for (int i = 0; i < searchDevices.Count; i++)
                {
                    // The first output's address identifies the device; if any group already holds
                    // an object with that address, all rows for the device are skipped.
                    var mainIp = searchDevices[i].devideInfoList[0].szIpAddress;
                    var exists = CmsDataManager.Default.GroupList.SelectMany(g => g.FmpList)
                                  .FirstOrDefault(fmp => fmp.FmpInfo.IpAddress == mainIp) != null;


                    if (!exists)
                    {
                        if (!IsFromNetwork  || (IPAddress.TryParse(mainIp, out IPAddress ipAddress) && IsInSubnetRange(IPAddress.Parse(mainIp), IPAddress.Parse(SelectedIpAddress), IPAddress.Parse(SelectedIpMask))))
                        {

                            // One row per reported output; DataIndex is the row's position in the
                            // flat list, so it keeps counting across devices.
                            for (int j = 0; j < searchDevices[i].dwOutputNum; j++)
                            {
                                var item = new RegisterFmpViewModel.FmpDeviceModel();
                                
                                item.DataIndex = itemCollection.Count;

                                item.IpAddress = searchDevices[i].devideInfoList[j].szIpAddress;
                                item.Name = searchDevices[i].devideInfoList[j].szNickname;
                                // Opens a separate connection per row to read the firmware
                                // version, using the dialog's UserId, Password (as both passwords)
                                // and Port even in file mode.
                                item.VersionText = GetFirmWareVersion(item.IpAddress,UserId, Password,Password,Port);

                                // Only the first output's row gets the model, DeviceInfo,
                                // visibility and checked and enabled state, and only it is
                                // counted; later output rows keep whatever defaults FmpDeviceModel
                                // gives them.
                                if (j == 0)
                                {
                                    item.Model = searchDevices[i].devideInfoList[j].szModelName;
                                    item.IsVisible = "Visible";
                                    item.DeviceInfo = searchDevices[i];
                                    item.IsChecked = true;
                                    item.IsEnabled = true;
                                    selectedCount++;
                                    totalCount++;
                                }

                                itemCollection.Add(item);
                            }
                        }
                    }
                }

                // Assigning a new list is what raises the change notification for the view.
                DeviceItemCollection = itemCollection;
                TotalCount = totalCount;
                SelectedCount = selectedCount;
                // Connect is enabled only when at least one device was preselected.
                IsConnectEnabled = SelectedCount > 0;
                IsIndeterminate = false;
                
            });
        }

        [RelayCommand]
        private void StopSearch()
        {

        }

        /// <summary>
        /// Recounts instead of using dataIndex: every visible checked row is counted, and
        /// IsCheckAll is set only when that count equals TotalCount, e.g. 2 of 3 devices checked
        /// gives SelectedCount 2 and IsCheckAll false. With an empty list 0 equals 0, so IsCheckAll
        /// becomes true.
        /// </summary>
        [RelayCommand]
        private void CheckingSingle(object dataIndex)
        {
            var selectedCount = 0;
            foreach (var item in DeviceItemCollection!)
            {
                if (item.IsChecked && item.IsVisible == "Visible")
                    selectedCount++;
            }
            SelectedCount = selectedCount;
            IsConnectEnabled = SelectedCount > 0;
            if (selectedCount == TotalCount)
            {
                IsCheckAll = true;
            }
            else
            {
                IsCheckAll = false;
            }
        }

        /// <summary>
        /// Applies the current IsCheckAll value to every visible, enabled row that has DeviceInfo;
        /// unchecking leaves SelectedCount at 0, while checking counts each row it changed.
        /// </summary>
        [RelayCommand]
        private void CheckAll()
        {
            var selectedCount = 0;
            foreach (var item in DeviceItemCollection!)
            {
                if (item.DeviceInfo != null && item.IsEnabled && item.IsVisible == "Visible")
                {
                    item.IsChecked = IsCheckAll;
                    if (IsCheckAll)
                        selectedCount++;
                }
            }
            SelectedCount = selectedCount;
            IsConnectEnabled = SelectedCount > 0;
        }

        /// <summary>
        /// Registers every checked row and returns false when preconditions fail, the capacity
        /// warning is not confirmed, or an exception reaches the handler. File mode needs loaded
        /// settings; network mode needs a non-empty UserId and Password.
        /// </summary>
        public bool OnConnectClick()
        {   
            bool ret = true;
            
            if (IsFromFile)
            {
                if (_projectorSettings == null || _projectorSettings.Count <= 0)
                {
                    ret = false;
                    return ret;
                }
            }
            else
            {
                if (string.IsNullOrEmpty(UserId) || string.IsNullOrEmpty(Password))
                {
                    ret = false;
                    return ret;
                }
            }
            try
            {
                int connectCount = 0;
                for (int i = 0; i < DeviceItemCollection.Count; i++)
                {
                    if (DeviceItemCollection[i].IsChecked)
                        connectCount++;
                }

                // Capacity check across all groups: with E existing objects and C checked rows,
                // the warning appears when E + C exceeds Utilities.Maximum, e.g. 98 + 3 against a
                // maximum of 100.
                if (CmsDataManager.Default.GroupList.SelectMany(g => g.FmpList).Count() + connectCount > LorviZa.Utilities.Utilities.Maximum)
                {
                    var isOK = new MessageBoxWindow(null, LanguageUtils.GetLanguageText("WM_CMS_MF_Title"),
                        LanguageUtils.GetLanguageText("WM_CMS_MF_Content"), "", LanguageUtils.GetLanguageText("GL_Close"))
                    {
                        MessageIcon = MessageBoxWindow.IconType.Warning
                    }.ShowDialog();
                    // No device is registered on this path; the result only reports whether the
                    // dialog returned true.
                    if (isOK != true) ret = false;
                    return ret;
                }

                // The old-firmware warning only informs and does not stop registration.
                ShowOldVersionWarning();

                ProgressBarWindow.ShowDialog(System.Windows.Application.Current.MainWindow, () =>
                {

                    for (int i = 0; i < DeviceItemCollection.Count; i++)
                    {
                        if (DeviceItemCollection[i].IsChecked)
                        {
                            var vm = DeviceItemCollection[i];
                            // The object comes from the shared factory and then receives the row's
                            // address, credentials, model, name and HAP flag.
                            FmpObject fmp = (FmpObject)IIAObjectFactory.Default.CreateObjectCMS(new FmpObject(), "");
                            fmp.FmpInfo.IpAddress = vm.IpAddress;
                            // In file mode the settings entry is matched by exact address; when
                            // none matches, the default struct has a null address, so
                            // useFileSetting turns false and the dialog credentials are used
                            // instead.
                            var fileSetting = IsFromFile ? _projectorSettings.FirstOrDefault(s => s.ProjectorAddress == vm.IpAddress) : default(ProjectorSettings);
                            bool useFileSetting = IsFromFile && fileSetting.ProjectorAddress != null;
                            fmp.FmpInfo.UserId = useFileSetting ? fileSetting.User : UserId;
                            // The file's NtPassword becomes the stored password; PjPassword is not
                            // used here.
                            fmp.FmpInfo.Password = useFileSetting ? fileSetting.NtPassword : Password;
                            fmp.FmpInfo.ModelName = vm.Model;
                            // HAP support is decided from the model and the version text read
                            // during the search.
                            fmp.FmpInfo.HasHapCodec = FmpHelper.CheckHasHapCodec(vm.Model, vm.VersionText);
                            fmp.ObjName = vm.Name;

                            FmpController fmpCtrl = (FmpController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.FmpController, fmp.ObjId);
                            // セットアップ情報構築
                            VisualDeviceInfo[] visualDeviceInfoList = new VisualDeviceInfo[1];
                            // Only the address is filled in; portNo is not set here, unlike in
                            // ConnectDevices.
                            visualDeviceInfoList[0].szIpAddress = fmp.FmpInfo.IpAddress;
                            string userId = fmp.FmpInfo.UserId;
                            string pass = fmp.FmpInfo.Password;
                            // The same password is passed as both the second and third password
                            // arguments.
                            fmpCtrl.SetupDevice((short)visualDeviceInfoList.Length, visualDeviceInfoList, userId, pass, pass);

                            registerFmpList.Add(fmp);
                        }
                    }
                });
            }
            catch (Exception)
            {
                // Objects appended before the exception stay in registerFmpList.
                ret = false;
            }
            return ret;
        }
        #endregion

        #region Fmp簡易登録のCommandとメソッド

        /// <summary>
        /// Netアダプター選択を変更する
        /// </summary>
        [RelayCommand]
        private void NetAdapterSelectChanged()
        {
            // Copies the mask of the adapter whose address equals the selection; with no match the
            // previous mask stays.
            foreach (var item in NetAdapters)
            {
                if (SelectedIpAddress == item.IpAddress)
                {
                    SelectedIpMask = item.MaskAddress;
                    return;
                }
            }
        }

        /// <summary>
        /// 「指定した範囲でスキャンする」を選択した場合
        /// </summary>
        [RelayCommand]
        private void NetWorkRadioClick()
        {
            // Both radio flags are set together here so only one mode is active.
            IsFromNetwork = true;
            IsFromFile = false;
        }

        /// <summary>
        /// 「IPアドレスを指定して登録」を選択した場合
        /// </summary>
        [RelayCommand]
        private void FromFileRadioClick()
        {
            IsFromNetwork = false;
            IsFromFile = true;    
        }

        /// <summary>
        /// ファイルを選択ボタンをクリックした場合
        /// </summary>
        [RelayCommand]
        private void SelectedFileClick()
        {
            // Cancelling, choosing nothing or any exception leaves SelectedFilePath unchanged; the
            // dialog is disposed in the finally block.
            OpenFileDialog? ofd = null;
            try
            {
                ofd = new OpenFileDialog()
                {
                    Multiselect = false,
                    Filter = "All files (*.prjc;*.csv)|*.prjc;*.csv",
                };

                // Show file dialog
                if (ofd.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                if (ofd.FileNames.Length == 0) return;
                SelectedFilePath = ofd.FileNames[0];
            }
            catch
            {
            }
            finally
            {
                ofd?.Dispose();
                ofd = null;
            }
        }

        #endregion

        /// <summary>
        /// IPセグメントの範いであるかどうかを判断する
        /// </summary>
        public bool IsInSubnetRange(IPAddress ip, IPAddress subnet, IPAddress subnetMask)
        {
            // IP address of the device
            byte[] ipBytes = ip.GetAddressBytes();

            // Subnet address
            byte[] subnetBytes = subnet.GetAddressBytes();

            // Subnet mask address
            byte[] maskBytes = subnetMask.GetAddressBytes();

            // Convert all bytes to subnet address.
            uint ipbits = BitConverter.ToUInt32(ipBytes, 0);
            uint subnetBits = BitConverter.ToUInt32(subnetBytes, 0);
            uint maskBits = BitConverter.ToUInt32(maskBytes, 0);

            // Both addresses are masked the same way, and equal network parts mean the same
            // subnet. BitConverter uses machine byte order, but all three values are converted
            // identically, so the bitwise AND still compares byte for byte.
            uint NetBits = ipbits & maskBits;
            subnetBits &= maskBits;

            return (NetBits == subnetBits);
        }

        /// <summary>
        /// リストにあるかどうかを判断する
        /// </summary>
        public bool IsAlreadyExist(string ipAddress)
        {
            // Returns true at the first row with exactly that address string, including
            // non-primary output rows.
            bool ret = false;
            for (int i = 0; i < DeviceItemCollection.Count; i++)
            {
                if (DeviceItemCollection[i].IpAddress == ipAddress)
                {
                    ret = true;
                    break;
                }
            }
            return ret;
        }

        #region プライベートメソッド
        /// <summary>
        /// Lists each IPv4 unicast address of every adapter that is up, skipping addresses whose
        /// text starts with "127", and preselects the first; if none qualify, the selection stays
        /// empty.
        /// </summary>
        private void GetLocalIPAddressWithNetworkInterface()
        {

            NetAdapters.Clear();
            foreach (var netAdapter in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
            {
                if (netAdapter.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up)
                {
                    foreach (var unicastAddress in netAdapter.GetIPProperties().UnicastAddresses)
                    {
                        if (unicastAddress.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork &&
                            !unicastAddress.Address.ToString().StartsWith("127"))
                        {
                            var item = new RegisterFmpViewModel.NetAdapterModel();

                            item.IpAddress = unicastAddress.Address.ToString();
                            item.MaskAddress = unicastAddress.IPv4Mask.ToString();
                            item.DisplayText = item.IpAddress + " / " + item.MaskAddress;
                            NetAdapters.Add(item);
                        }
                    }
                }
            }
            if (NetAdapters.Count > 0)
            {
                SelectedIpAddress = NetAdapters[0].IpAddress;
                SelectedIpMask = NetAdapters[0].MaskAddress;
            }
        }

        /// <summary>
        /// Each line needs at least four comma-separated fields, read as ProjectorAddress, User,
        /// PjPassword and NtPassword; extra fields are ignored and shorter lines skipped. Fields
        /// are trimmed but quotes are not handled. Port stays 0, so ConnectDevices later
        /// substitutes NT_CMD_PORT.
        /// </summary>
        private List<ProjectorSettings> ReadProjectorConfigsFromCsv(string csvfilePath)
        {
            List<ProjectorSettings> projectorSettings = new List<ProjectorSettings>();

            try
            {
                string[] lines = File.ReadAllLines(csvfilePath);

                foreach (var line in lines)
                {
                    string[] parts = line.Split(','); // 根据您的CSV格式，可能需要使用其他分隔符
                    if (parts.Length >= 4)
                    {
                        ProjectorSettings settings = new ProjectorSettings
                        {
                            ProjectorAddress = parts[0].Trim(),
                            User = parts[1].Trim(),
                            PjPassword = parts[2].Trim(),
                            NtPassword = parts[3].Trim()
                        };

                        projectorSettings.Add(settings);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only written to the console; the caller gets the entries parsed so
                // far, and StartSearch reports an empty result as an import error.
                Console.WriteLine("Error reading or parsing the CSV file: " + ex.Message);
            }

            return projectorSettings;
        }

        /// <summary>
        /// Reads records line by line: a PROJECTOR_ADDRESS match opens a record, Port= and User2=
        /// are taken only while one is open, and Password2= closes it and adds the entry. Each
        /// check runs on every line, so one line can carry all four values. port and User are not
        /// reset between records, so a record lacking them reuses the previous record's values.
        /// </summary>
        private List<ProjectorSettings> ReadProjectorConfigs(string prjcfilePath)
        {
            List<ProjectorSettings> projectorSettings = new List<ProjectorSettings>();

            try
            {
                string[] lines = File.ReadAllLines(prjcfilePath);

                string projectorAddress = null;
                uint port = 0;
                string User = null;
                string NtPassword = null;

                foreach (var line in lines)
                {
                    // 檢查此行是否包含 PROJECTOR_ADDRESS
                    Match projectorAddressMatch = ProjectorAddressRegex.Match(line);
                    if (projectorAddressMatch.Success)
                    {
                        projectorAddress = projectorAddressMatch.Groups[1].Value;
                        int colon = projectorAddress.LastIndexOf(':');
                        // A trailing numeric ":port" is split off, e.g. "host:5000" gives address
                        // "host" and port 5000; colon > 0 keeps a leading colon from producing an
                        // empty address. A later Port= line overrides it.
                        if (colon > 0 && uint.TryParse(projectorAddress.Substring(colon + 1), out uint addrPort))
                        {
                            port = addrPort;
                            projectorAddress = projectorAddress.Substring(0, colon);
                        }
                    }

                    // 檢查此行是否包含端口號
                    Match portMatch = PortRegex.Match(line);
                    // uint.Parse throws if the digits exceed the uint range, which ends parsing
                    // through the catch below with the records found so far.
                    if (portMatch.Success && projectorAddress != null)
                    {
                        port = uint.Parse(portMatch.Groups[1].Value);
                    }


                    // 檢查此行是否包含User2
                    Match userMatch = UserRegex.Match(line);
                    if (userMatch.Success && projectorAddress != null)
                    {
                        User = userMatch.Groups[1].Value;
                        User =   DescryptString(User);
                    }

                    // 檢查此行是否包含Password2
                    Match passMatch = PassWordRegex.Match(line);
                    if (passMatch.Success && projectorAddress != null)
                    {
                        NtPassword = passMatch.Groups[1].Value;
                        // Both values are decrypted with IIACommonUtility.DeCryptText, and the
                        // decrypted password fills both NtPassword and PjPassword.
                        NtPassword = DescryptString(NtPassword);

                        // 将解析的信息添加到列表中
                        projectorSettings.Add(new ProjectorSettings
                        {
                            ProjectorAddress = projectorAddress,
                            Port = port,
                            User = User,
                            NtPassword = NtPassword,
                            PjPassword = NtPassword
                        });

                        // 重置变量为下一个配置做准备
                        projectorAddress = null;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error reading or parsing the file: " + ex.Message);
            }

            return projectorSettings;
        }

        private string DescryptString(string desString)
        {
            return IIACommonUtility.DeCryptText(desString);
        }

        /// <summary>
        /// Contacts each configured address and groups those reporting the same MAC address into
        /// one FmpDeviceInfo with up to four outputs, returning one entry per device in first-seen
        /// order. A handle is set up and released for each setting.
        /// </summary>
        private List<FmpDeviceInfo> ConnectDevices(List<ProjectorSettings> projectorSettings)

        {
            List<FmpDeviceInfo> retList = new List<FmpDeviceInfo>();
            FmpDeviceControlService fmpDevCtrlService = new FmpDeviceControlService();
            
            for (int i = 0; projectorSettings != null && i < projectorSettings.Count; i++)
            {
                VisualDeviceInfo[] visualDeviceInfoList = new VisualDeviceInfo[1];
                visualDeviceInfoList[0].szIpAddress = projectorSettings[i].ProjectorAddress;
                visualDeviceInfoList[0].portNo = projectorSettings[i].Port;
                // A port of 0, as every CSV entry has, falls back to NT_CMD_PORT for this
                // connection only.
                if (visualDeviceInfoList[0].portNo == 0)
                    visualDeviceInfoList[0].portNo = NT_CMD_PORT;

                string userId = projectorSettings[i].User;
                string ntPass = projectorSettings[i].NtPassword;
                string pjPass = projectorSettings[i].PjPassword;
                string retParam = "";

                var fmpHandle = fmpDevCtrlService.SetupFmpDevice((short)visualDeviceInfoList.Length, visualDeviceInfoList, userId, ntPass, pjPass);
                // The MAC address is read from the handle's first output.
                fmpDevCtrlService.GetCustomCommandParamString(VisualProtocolTypes.VisProtocol_MIS, "MAC ADDRESS", "MAC ADDRESS", fmpHandle.IFmpOutputList[0], out retParam);

                // A 12-character reply is reformatted into six upper-case pairs, e.g.
                // "0a1b2c3d4e5f" becomes "0A-1B-2C-3D-4E-5F"; any other length counts as unknown
                // and becomes empty.
                if (retParam.Length != 12)
                {
                    retParam = "";
                }
                else
                {
                    string _szMacAddressString = retParam;
                    retParam = "";
                    for (int j = 0; j < 6; j++)
                    {
                        if (j != 0)
                            retParam += "-";
                        retParam += _szMacAddressString.Substring(j * 2, 2);
                    }
                    retParam = retParam.ToUpper();
                }

                bool isAnother = false;
                int serachListIndex = 0;
                FmpDeviceInfo fmpDeviceInfo = new FmpDeviceInfo();
                foreach (var subItems in retList)
                {
                    // An empty MAC never matches, so each address without a readable MAC becomes
                    // its own device.
                    if (!(string.IsNullOrEmpty(retParam)) && subItems.szMacAddress == retParam)
                    {
                        fmpDeviceInfo = subItems;
                        isAnother = true;
                        break;
                    }
                    serachListIndex++;
                }

                if (!(isAnother))
                {
                    fmpDeviceInfo.szMacAddress = retParam;
                    // A new device gets four output slots, and serachListIndex points at the entry
                    // to update.
                    fmpDeviceInfo.devideInfoList = new VisualDeviceInfo[4];
                    retList.Add(fmpDeviceInfo);
                    serachListIndex = retList.Count - 1;
                }
                if (fmpDeviceInfo.devideInfoList != null)
                {
                    for (int i2 = 0; i2 < fmpDeviceInfo.devideInfoList.Length; i2++)
                    {

                        // The setting fills the first empty slot; if all four are taken, it is
                        // dropped.
                        if (string.IsNullOrEmpty(fmpDeviceInfo.devideInfoList[i2].szIpAddress))
                        {
                            string retModelParam = "";
                            string retNickNameParam = "";
                            // Model and nickname are queried only when the device's MAC is known;
                            // otherwise the slot gets empty strings.
                            if (!(string.IsNullOrEmpty(fmpDeviceInfo.szMacAddress)))
                            {
                                fmpDevCtrlService.GetCustomCommandParamString(VisualProtocolTypes.VisProtocol_MIS, "MODEL NAME", "MODEL NAME", fmpHandle.IFmpOutputList[0], out retModelParam);
                                fmpDevCtrlService.GetCustomCommandParamString(VisualProtocolTypes.VisProtocol_MIS, "PROJECTOR NAME CHANGE", "PROJECTOR NAME SETTING", fmpHandle.IFmpOutputList[0], out retNickNameParam);
                            }

                            fmpDeviceInfo.devideInfoList[i2].szIpAddress = projectorSettings[i].ProjectorAddress;
                            // The configured port is stored as given, so 0 stays 0 here.
                            fmpDeviceInfo.devideInfoList[i2].portNo = projectorSettings[i].Port;
                            fmpDeviceInfo.devideInfoList[i2].szModelName = retModelParam;
                            fmpDeviceInfo.devideInfoList[i2].szNickname = retNickNameParam;
                            fmpDeviceInfo.dwOutputNum++;

                            break;
                        }
                    }
                    // Storing the entry back at its index keeps the list in step with the changes
                    // made through fmpDeviceInfo, including the incremented dwOutputNum.
                    retList[serachListIndex] = fmpDeviceInfo;
                }
                fmpDevCtrlService.ReleaseFmpDevice(fmpHandle);
            }
            
            return retList;
        }

        /// <summary>
        /// Opens a one-off handle to the address, reads the firmware version string from its first
        /// output, then releases the handle and disposes the service; a port of 0 falls back to
        /// NT_CMD_PORT.
        /// </summary>
        private string GetFirmWareVersion(string fmpIp, string userId, string ntPassword, string pjPassword, uint portNo)
        {
            FmpDeviceControlService fmpDevCtrlService = new FmpDeviceControlService();
            var paramString = "";
            VisualDeviceInfo[] visualDeviceInfoList = new VisualDeviceInfo[1];
            visualDeviceInfoList[0].szIpAddress = fmpIp;
            visualDeviceInfoList[0].portNo = portNo;
            if (visualDeviceInfoList[0].portNo == 0)
                visualDeviceInfoList[0].portNo = NT_CMD_PORT;

            var fmpHandle = fmpDevCtrlService.SetupFmpDevice((short)visualDeviceInfoList.Length, visualDeviceInfoList, userId, ntPassword, pjPassword);
            fmpDevCtrlService.GetCustomCommandParamString(VisualProtocolTypes.VisProtocol_MIS, "FIRMWARE VERSION", "FIRMWARE VERSION", fmpHandle.IFmpOutputList[0], out paramString);
            var ret = paramString;
            fmpDevCtrlService.ReleaseFmpDevice(fmpHandle);
            fmpDevCtrlService.Dispose();
            return ret;
        }

        private void ShowOldVersionWarning()
        {
            // Check if any of the checked ET-FMP50 devices lacks HAP codec support.
            bool isShowWarning = false;

            for (int i = 0; i < DeviceItemCollection.Count; i++)
            {
                if (DeviceItemCollection[i].IsChecked)
                {
                    var vm = DeviceItemCollection[i];
                    // Only rows whose model equals the compared model string are tested; the loop
                    // stops at the first one lacking HAP support, so the warning appears at most
                    // once.
                    if (vm.Model == "ET-FMP50" && !FmpHelper.CheckHasHapCodec(vm.Model, vm.VersionText))
                    {
                        isShowWarning = true;
                        break;
                    }
                }
            }

            if (isShowWarning)
            {
                MessageBoxWindow.ShowWarningDialog(null, "WM_CMS_OldVer_Title", "WM_CMS_OldVer_Content");
            }
        }
        #endregion

    }
}
