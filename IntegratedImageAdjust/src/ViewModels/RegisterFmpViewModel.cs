/*
 * Lets the user find FMP devices, either by scanning the network from a chosen local IPv4 adapter
 * or by probing projector addresses read from a .csv or .prjc file, and then register the checked
 * ones. StartSearch fills DeviceItemCollection inside a progress dialog, with one row per device
 * output. CheckingSingle and CheckAll keep SelectedCount, IsCheckAll and IsConnectEnabled in step
 * with the check boxes. OnConnectClick turns each checked device row into an FmpObject with its
 * outputs, sets the device up through its controller, and announces it with a
 * RegisterDeviceEndCommand message. In file mode, OnConnectClick takes credentials from the
 * settings list that StartSearch loaded, so a search must run before connecting.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using log4net;
using Newtonsoft.Json;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.Views;
using LorviZa.Views.Windows;
using Wpf.Ui.Controls;
using Forms = System.Windows.Forms;
using LorviZa.SingletonModel;

namespace LorviZa.ViewModels;

public partial class RegisterFmpViewModel : ObservableObject
{
    /// <summary>
    /// One projector entry read from a file: its address, an optional port (0 when none is given),
    /// and the credentials later used to probe and register it.
    /// </summary>
    private struct ProjectorSettings
    {
        public string ProjectorAddress { get; set; }

        public uint Port { get; set; }

        public string User { get; set; }

        /// <summary>
        /// Paired with NtPassword and passed beside it when a device is set up; the .prjc reader
        /// fills both from the same Password2 value.
        /// </summary>
        public string PjPassword { get; set; }

        public string NtPassword { get; set; }
    }

    public partial class FmpDeviceModel : ObservableObject
    {
        /// <summary>
        /// Position of this row in the flat list, counting every output row, not just device rows.
        /// </summary>
        [ObservableProperty]
        private int _dataIndex;

        [ObservableProperty]
        private bool _isChecked;

        /// <summary>
        /// False for device rows whose MAC address could not be read, so they cannot be selected.
        /// </summary>
        [ObservableProperty]
        private bool _isEnabled;

        [ObservableProperty]
        private string _statusText = "";

        [ObservableProperty]
        private string _ipAddress = "";

        [ObservableProperty]
        private string _model = "";

        [ObservableProperty]
        private string _versionText = "";

        [ObservableProperty]
        private string _name = "";

        /// <summary>
        /// Holds a visibility name as text: "Visible" marks the first row of a device, "Collapsed"
        /// marks rows for its additional outputs. The counting and check-all code compares against
        /// these exact strings.
        /// </summary>
        [ObservableProperty]
        private string _isVisible = "Collapsed";

        /// <summary>
        /// Set only on a device's first row, where it holds the FmpDeviceInfo that OnConnectClick
        /// casts back and registers; output rows leave it null.
        /// </summary>
        public object? DeviceInfo;
    }

    public partial class NetAdapterModel : ObservableObject
    {
        /// <summary>
        /// One local IPv4 address with its mask, offered as the scan source.
        /// </summary>
        [ObservableProperty]
        private int _dataIndex;

        [ObservableProperty]
        private bool _isChecked;

        [ObservableProperty]
        private string _ipAddress = "";

        [ObservableProperty]
        private string _maskAddress = "";

        /// <summary>
        /// Shown in the adapter list as "address / mask".
        /// </summary>
        [ObservableProperty]
        private string _displayText = "";
    }

    /// <summary>
    /// Filled by StartSearch in file mode and read again by OnConnectClick to match credentials by
    /// address; null until a file search has run.
    /// </summary>
    private List<ProjectorSettings> _projectorSettings;
    /// <summary>
    /// Default command port: the initial Port value and the port used for file entries whose port
    /// is 0.
    /// </summary>
    private static readonly uint NT_CMD_PORT = 1024;

    private static readonly Regex ProjectorAddressRegex =
        new Regex("PROJECTOR_ADDRESS\\[([^\\]]+)\\]");

    private static readonly Regex PortRegex = new Regex("Port=(\\d+)");
    /// <summary>
    /// The lazy capture stops before an optional "Password2=", a closing bracket or the end of the
    /// line, so a line holding both user and password yields only the user here.
    /// </summary>
    private static readonly Regex UserRegex = new Regex("User2=([^\\]]+?)(?=\\s*Password2=|\\]|$)");
    /// <summary>
    /// Captures everything after "Password2=" up to the first closing bracket.
    /// </summary>
    private static readonly Regex PassWordRegex = new Regex("Password2=([^\\]]+)");

    [ObservableProperty]
    private uint _port = NT_CMD_PORT;

    [ObservableProperty]
    private bool _isCheckAll;

    [ObservableProperty]
    private bool _isIndeterminate;

    [ObservableProperty]
    private int _totalCount;

    [ObservableProperty]
    private int _selectedCount;

    [ObservableProperty]
    private bool _isConnectEnabled;

    /// <summary>
    /// Backing field for the UserId property below, seeded from the saved application settings so
    /// the last user id is shown again.
    /// </summary>
    private string _userId = GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.RegistFmpUserId;

    [ObservableProperty]
    private string _password = "";

    [ObservableProperty]
    private bool _isSearchEnabled;

    /// <summary>
    /// A plain List, so item changes do not notify the view; StartSearch assigns a whole new list
    /// so that the generated setter raises the change.
    /// </summary>
    [ObservableProperty]
    private List<FmpDeviceModel> _deviceItemCollection = new List<FmpDeviceModel>();
    private ProjectorScanController _scanController = new ProjectorScanController();

    [ObservableProperty]
    private ObservableCollection<NetAdapterModel> _netAdapters = new ObservableCollection<NetAdapterModel>();

    [ObservableProperty]
    private string _selectedIpAddress = "";

    [ObservableProperty]
    private string _selectedIpMask = "";
    /// <summary>
    /// Raw results of the last search, kept between the scan and the building of list rows.
    /// </summary>
    private List<FmpDeviceInfo> searchDevices = new List<FmpDeviceInfo>();

    [ObservableProperty]
    private bool _isFromNetwork = true;

    [ObservableProperty]
    private bool _isFromFile = false;

    [ObservableProperty]
    private string _selectedFilePath = "";

    /// <summary>
    /// Raised when the network option is switched on; OnPropertyChanged enables search itself only
    /// for the file option.
    /// </summary>
    public Action SearchIsEnabledChanged;

    public RegisterFmpViewModel()
    {
        // Fills NetAdapters and preselects the first adapter, so SelectedIpAddress and
        // SelectedIpMask have values before the first scan.
        InitializeData();
    }

    private void InitializeData()
    {
        // NetAdaptersの取得
        GetLocalIPAddressWithNetworkInterface();
    }

    /// <summary>
    /// Every write also goes to the global application settings, so the entered id persists there.
    /// </summary>
    public string UserId
    {
        get { return _userId; }
        set
        {
            SetProperty(ref _userId, value);
            GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.RegistFmpUserId = value;
        }
    }

    /// <summary>
    /// In file mode it loads settings first and stops with a format error dialog when none can be
    /// read; otherwise it scans the network with the entered credentials and port. Devices already
    /// registered (same MAC) are left out, and in network mode so are devices outside the selected
    /// adapter's subnet.
    /// </summary>
    [RelayCommand]
    private void StartSearch()
    {
        if (IsFromFile)
        {
            // Cleared first so a failed read does not leave settings from an earlier file for
            // OnConnectClick.
            _projectorSettings = null;

            if (!String.IsNullOrEmpty(SelectedFilePath))
            {
                // The extension alone picks the parser: .csv (any case) goes to the comma reader,
                // anything else to the .prjc line reader.
                if (SelectedFilePath.EndsWith(".csv", StringComparison.OrdinalIgnoreCase))
                {
                    _projectorSettings = ReadProjectorConfigsFromCsv(SelectedFilePath);
                }
                else
                {
                    _projectorSettings = ReadProjectorConfigs(SelectedFilePath);
                }
            }

            // Both parsers return an empty list instead of throwing on read errors, so an empty
            // result is the failure case here.
            if (_projectorSettings == null || _projectorSettings.Count <= 0)
            {
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileFmtErrorCode, "", "");
                return;
            }
        }

        // 一覧をクリアする
        DeviceItemCollection.Clear();
        TotalCount = 0;
        SelectedCount = 0;
        // The list is built inside the progress dialog's action, and the results are assigned to
        // the bound properties only once every device has been processed.
        ProgressBarWindow.ShowDialog(Application.Current.MainWindow, () =>
        {
            IsIndeterminate = true;
            int searchCount = 0;
            int checkedCount = 0;
            List<FmpDeviceModel> fmpDeviceItems = new List<FmpDeviceModel>();

            // File mode probes each listed address with its own credentials; network mode searches
            // from the selected local address with one user id and password.
            if (IsFromFile)
            {
                searchDevices = ConnectDevices(_projectorSettings);
            }
            else
            {
                // ポート設定取得
                uint cmdPort = this.Port;
                searchDevices = _scanController.SearchFmpDevice(UserId, Password, cmdPort, SelectedIpAddress);
            }

            for (var i = 0; i < searchDevices.Count; ++i)
            {
                // Skips devices whose MAC is already in the master FMP list, so a repeat search
                // does not offer duplicates.
                if (IsAlreadyExist(searchDevices[i].szMacAddress))
                {
                    continue;
                }

                // The first output's address stands for the whole device in the subnet test.
                string ip = searchDevices[i].devideInfoList[0].szIpAddress;
                if (IsFromNetwork)
                {
                    if (!IsInSubnetRange(IPAddress.Parse(ip), IPAddress.Parse(SelectedIpAddress),
                            IPAddress.Parse(SelectedIpMask)))
                    {
                        continue;
                    }

                }

                // Adds one row per reported output; only the j == 0 row gets the model, the
                // visible state, the check box state and the DeviceInfo reference.
                for (var j = 0; j < searchDevices[i].dwOutputNum; ++j)
                {
                    FmpDeviceModel fmpDeviceModel = new FmpDeviceModel();

                    fmpDeviceModel.DataIndex = fmpDeviceItems.Count;
                    fmpDeviceModel.IpAddress = searchDevices[i].devideInfoList[j].szIpAddress;
                    fmpDeviceModel.Name = searchDevices[i].devideInfoList[j].szNickname;

                    if (j == 0)
                    {
                        fmpDeviceModel.Model = searchDevices[i].devideInfoList[j].szModelName;
                        fmpDeviceModel.IsVisible = "Visible";
                        fmpDeviceModel.DeviceInfo = searchDevices[i];
                        // A device without a MAC address is shown disabled and unchecked with an
                        // explanatory status text, and is not counted as selected.
                        if (String.IsNullOrEmpty(searchDevices[i].szMacAddress))
                        {
                            fmpDeviceModel.IsChecked = false;
                            fmpDeviceModel.StatusText = LanguageUtils.GetLanguageText("O_FMP_S_R_StatusErrMsg2"); // 「MAC ADDRESS」が取得できないため、このデバイスは要素です。
                            fmpDeviceModel.IsEnabled = false;
                        }
                        else
                        {
                            fmpDeviceModel.IsChecked = true;
                            fmpDeviceModel.IsEnabled = true;
                            checkedCount++;
                        }

                        // TotalCount counts devices, including disabled ones, not output rows.
                        searchCount++;
                    }

                    fmpDeviceItems.Add(fmpDeviceModel);
                }
            }

            DeviceItemCollection = fmpDeviceItems;
            TotalCount = searchCount;
            SelectedCount = checkedCount;
            // Connecting is possible only when at least one device row starts checked.
            IsConnectEnabled = SelectedCount > 0;
            IsIndeterminate = false;
        }, "", "");
    }

    [RelayCommand]
    private void StopSearch()
    {
    }

    /// <summary>
    /// Recounts checked rows after one check box changes, counting visible rows only, and ticks the
    /// select-all box just when that count equals TotalCount.
    /// </summary>
    [RelayCommand]
    private void CheckingSingle()
    {
        int sum = 0;
        foreach (FmpDeviceModel fmpDeviceModel in DeviceItemCollection)
        {
            if (fmpDeviceModel.IsChecked && fmpDeviceModel.IsVisible == "Visible")
            {
                ++sum;
            }
        }
        SelectedCount = sum;
        IsConnectEnabled = SelectedCount > 0;

        // TotalCount includes disabled rows that cannot be checked, so when such a device exists
        // the sum stays below it and IsCheckAll remains false.
        if (sum == TotalCount)
        {
            IsCheckAll = true;
        }
        else
        {
            IsCheckAll = false;
        }
    }

    /// <summary>
    /// Applies the current IsCheckAll value to every selectable device row and recounts.
    /// </summary>
    [RelayCommand]
    private void CheckAll()
    {
        int sum = 0;
        foreach (FmpDeviceModel fmpDeviceModel in DeviceItemCollection)
        {
            // Output rows (no DeviceInfo, collapsed) and disabled rows are skipped, so their check
            // state is never changed here and they never add to the count.
            if (fmpDeviceModel.DeviceInfo == null || !fmpDeviceModel.IsEnabled || fmpDeviceModel.IsVisible != "Visible")
            {
                continue;
            }

            fmpDeviceModel.IsChecked = IsCheckAll;

            if (IsCheckAll)
            {
                ++sum;
            }
        }

        SelectedCount = sum;
        IsConnectEnabled = SelectedCount > 0;
    }

    /// <summary>
    /// Returns false without registering anything when file mode has no loaded settings or network
    /// mode lacks a user id or password. Otherwise it registers each checked row and returns false
    /// if any step throws; devices handled before the exception stay registered, because their
    /// messages have already been sent.
    /// </summary>
    public bool OnConnectClick()
    {
        bool bSuccess = true;
        string user = String.Empty;
        string pjPassword = String.Empty;
        string ntPassword = String.Empty;
        if (IsFromFile)
        {
            if (_projectorSettings == null || _projectorSettings.Count <= 0)
            {
                bSuccess = false;
                return bSuccess;
            }
        }
        else
        {
            if (string.IsNullOrEmpty(UserId) || string.IsNullOrEmpty(Password))
            {
                bSuccess = false;
                return bSuccess;
            }
        }

        try
        {
            // チェック済みのFMPデバイスを登録する
            int cnt = DeviceItemCollection.Count;
            for (var i = 0; i < cnt; i++)
            {
                // Only rows with IsChecked set are registered; these are device rows, whose
                // DeviceInfo holds the FmpDeviceInfo.
                if (DeviceItemCollection[i].IsChecked == true)
                {
                    // ログイン情報を更新する
                    if (IsFromFile)
                    {
                        if (_projectorSettings != null)
                        {
                            FmpDeviceInfo fileDevice = (FmpDeviceInfo)(DeviceItemCollection[i].DeviceInfo);
                            string fileAddress = fileDevice.devideInfoList[0].szIpAddress;
                            // Settings are matched by exact address text against the device's
                            // first output address.
                            int settingIndex = _projectorSettings.FindIndex(s => s.ProjectorAddress == fileAddress);
                            if (settingIndex >= 0)
                            {
                                user = _projectorSettings[settingIndex].User;
                                pjPassword = _projectorSettings[settingIndex].PjPassword;
                                ntPassword = _projectorSettings[settingIndex].NtPassword;
                            }
                        }
                    }
                    else
                    {
                        // In network mode one password serves as both the projector and the NT
                        // password.
                        user = UserId;
                        pjPassword = Password;
                        ntPassword = Password;
                    }
                    FmpDeviceInfo item = (FmpDeviceInfo)(DeviceItemCollection[i].DeviceInfo);

                    // A template object carrying the first address and an output count of 4 is
                    // handed to the factory; the object it returns is then filled in with the
                    // device's real data and output count.
                    FmpObject fmpObject = new FmpObject();
                    fmpObject.FmpInfo.IpAddress = item.devideInfoList[0].szIpAddress;
                    fmpObject.OutputNum = 4;
                    // モデルオブジェクトを作成
                    FmpObject fmp =
                        (FmpObject)IIAObjectFactory.Default.CreateObject(fmpObject, is3DObject: false);

                    fmp.FmpInfo.IpAddress = item.devideInfoList[0].szIpAddress;
                    fmp.FmpInfo.ModelName = item.devideInfoList[0].szModelName;
                    fmp.FmpInfo.SerialNo = item.devideInfoList[0].szSerialNo;
                    fmp.FmpInfo.UserId = user;
                    fmp.FmpInfo.Password = pjPassword;
                    fmp.FmpInfo.MacAddress = item.szMacAddress;
                    fmp.OutputNum = item.dwOutputNum;

                    // FMPコントローラーを作成
                    FmpController fmpControl =
                        (FmpController)ProjectManager.GetInstance()
                            .GetController(ProjectManager.ControllerType.FmpController, fmp.ObjId);

                    // The output count is cast to short for the setup call and also sizes the
                    // per-output info array.
                    short outputNum = (short)item.dwOutputNum;
                    VisualDeviceInfo[] outputInfo = new VisualDeviceInfo[outputNum];

                    // For each output, copies address, port and model into the setup array and
                    // writes the same data plus MAC, serial and credentials into the output object
                    // kept in master data.
                    for (int j = 0; j < item.dwOutputNum; ++j)
                    {
                        VisualDeviceInfo temp = item.devideInfoList[j];

                        outputInfo[j].szIpAddress = temp.szIpAddress;
                        outputInfo[j].portNo = temp.portNo;
                        outputInfo[j].szModelName = temp.szModelName;

                        FmpOutput fmpOutput =
                            (FmpOutput)IIAController.Controller.MasterDataManager.Default
                                .GetObject(fmp.FmpOutputs[j]);

                        fmpOutput.FmpInfo.IpAddress = temp.szIpAddress;
                        fmpOutput.FmpInfo.ModelName = temp.szModelName;
                        fmpOutput.FmpInfo.MacAddress = item.szMacAddress;
                        fmpOutput.FmpInfo.SerialNo = temp.szSerialNo;
                        fmpOutput.FmpInfo.UserId = user;
                        fmpOutput.FmpInfo.Password = pjPassword;
                        fmpOutput.FmpInfo.Port = (int)temp.portNo;
                    }

                    // Setup runs before the resolution loop, because GetFmpModelInfo reads from
                    // the device that this call sets up.
                    fmpControl.SetupDevice(outputNum, outputInfo, user, pjPassword, ntPassword);

                    for (int j = 0; j < item.dwOutputNum; ++j)
                    {
                        FmpOutput fmpOutput =
                            (FmpOutput)IIAController.Controller.MasterDataManager.Default
                                .GetObject(fmp.FmpOutputs[j]);

                        IIAPjCmdValueSet info = new IIAPjCmdValueSet();
                        // The value name reported for each output selects its resolution: "FullHD"
                        // gives 1920x1080, "WUXGA" gives 1920x1200, and "4KUHD" or any other name
                        // gives 3840x2160.
                        fmpControl.GetFmpModelInfo(j, ref info);

                        if (info.valueName.Equals("FullHD"))
                        {
                            fmpOutput.FmpInfo.ResolutionInfo.Width = 1920;
                            fmpOutput.FmpInfo.ResolutionInfo.Height = 1080;
                        }
                        else if (info.valueName.Equals("WUXGA"))
                        {
                            fmpOutput.FmpInfo.ResolutionInfo.Width = 1920;
                            fmpOutput.FmpInfo.ResolutionInfo.Height = 1200;
                        }
                        else if (info.valueName.Equals("4KUHD"))
                        {
                            fmpOutput.FmpInfo.ResolutionInfo.Width = 3840;
                            fmpOutput.FmpInfo.ResolutionInfo.Height = 2160;
                        }
                        else
                        {
                            fmpOutput.FmpInfo.ResolutionInfo.Width = 3840;
                            fmpOutput.FmpInfo.ResolutionInfo.Height = 2160;
                        }
                    }

                    // Sends one message per registered device, carrying the new FmpObject to
                    // whichever recipients handle RegisterDeviceEndCommand.
                    RegisterDeviceEndCommand endMessage = new RegisterDeviceEndCommand();
                    endMessage.objectInfo = fmp;
                    WeakReferenceMessenger.Default.Send(endMessage);
                }
            }
        }
        catch (Exception)
        {
            bSuccess = false;
        }

        return bSuccess;
    }

    /// <summary>
    /// Copies the mask of the adapter whose address matches the selection; with no match the
    /// previous mask stays.
    /// </summary>
    [RelayCommand]
    private void NetAdapterSelectChanged()
    {
        foreach (var item in NetAdapters)
        {
            if (SelectedIpAddress == item.IpAddress)
            {
                SelectedIpMask = item.MaskAddress;
                break;
            }
        }
    }

    [RelayCommand]
    private void SelectedFileClick()
    {
        Forms.OpenFileDialog openFileDialog = null;
        try
        {
            // Only one file can be picked, and the filter offers .prjc and .csv files together.
            openFileDialog = new Forms.OpenFileDialog
            {
                Multiselect = false,
                Filter = "All files (*.prjc;*.csv)|*.prjc;*.csv" // Filtrado de archivos
            };

            if (openFileDialog.ShowDialog() == Forms.DialogResult.OK)
            {
                // Guards against an OK result with no file name before index 0 is read.
                if (openFileDialog.FileNames.Length == 0)
                {
                    return;
                }

                SelectedFilePath = openFileDialog.FileNames[0];
            }
        }
        catch
        {
            // ignored
        }
        finally
        {
            // Disposed in finally so the dialog is released on every path, including the ignored
            // exception and the early return.
            openFileDialog?.Dispose();
            openFileDialog = null;
        }
    }


    /// <summary>
    /// Masks both addresses and compares the resulting network parts. Each address is turned into a
    /// uint from its bytes in the same way and the AND works byte by byte, so the comparison does
    /// not depend on byte order.
    /// </summary>
    public bool IsInSubnetRange(IPAddress ip, IPAddress subnet, IPAddress subnetMask)
    {
        byte[] ipBytes = ip.GetAddressBytes();
        byte[] subnetBytes = subnet.GetAddressBytes();
        byte[] maskBytes = subnetMask.GetAddressBytes();

        uint ipUint = BitConverter.ToUInt32(ipBytes, 0);
        uint subnetUint = BitConverter.ToUInt32(subnetBytes, 0);
        uint maskUint = BitConverter.ToUInt32(maskBytes, 0);


        uint ipNetwork = ipUint & maskUint;
        subnetUint = subnetUint & maskUint;

        return ipNetwork == subnetUint;
    }

    /// <summary>
    /// Linear search of the master FMP list for an exact, case-sensitive MAC string match.
    /// </summary>
    public bool IsAlreadyExist(string macAddress)
    {
        var findFlag = false;

        var fmpList = IIAController.Controller.MasterDataManager.Default.FmpList;
        for (var i = 0; i < fmpList.Count; ++i)
        {
            if (fmpList[i].FmpInfo.MacAddress == macAddress)
            {
                findFlag = true;
                break;
            }
        }

        return findFlag;
    }

    /// <summary>
    /// Rebuilds NetAdapters from the IPv4 unicast addresses of interfaces that are up, leaving out
    /// addresses whose text starts with "127", and selects the first entry when any remain.
    /// </summary>
    private void GetLocalIPAddressWithNetworkInterface()
    {
        NetAdapters.Clear();
        // ローカルコンピュータ上の全ネットワークアダプタに関する情報を取得
        foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
        {
            // ネットワークアダプタの情報からIPアドレス一覧情報を取得
            if (ni.OperationalStatus == OperationalStatus.Up)
            {
                IPInterfaceProperties ip = ni.GetIPProperties();

                // IPアドレス情報を参照
                foreach (UnicastIPAddressInformation ua in ip.UnicastAddresses)
                {
                    // ネットワークインターフェイスのIPアドレス情報のうちIPv4のものを表示する
                    if (ua.Address.AddressFamily == AddressFamily.InterNetwork &&
                        !ua.Address.ToString().StartsWith("127"))
                    {
                        // Each address becomes its own entry, so an adapter with several IPv4
                        // addresses appears several times.
                        NetAdapterModel netAdapterModel = new NetAdapterModel();

                        netAdapterModel.IpAddress = ua.Address.ToString();
                        netAdapterModel.MaskAddress = ua.IPv4Mask.ToString();
                        netAdapterModel.DisplayText = $"{netAdapterModel.IpAddress} / {netAdapterModel.MaskAddress}";

                        NetAdapters.Add(netAdapterModel);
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
    /// Lines with exactly four fields are read as address, user, projector password, NT password,
    /// with Port left 0. Lines with five or more are read as address, port, user, projector
    /// password, NT password, and the extra fields are ignored. Shorter lines are skipped.
    /// </summary>
    private List<ProjectorSettings> ReadProjectorConfigsFromCsv(string csvfilePath)
    {
        List<ProjectorSettings> projectorSettingsList = new List<ProjectorSettings>();

        try
        {
            // Read all lines from the CSV file
            string[] lines = File.ReadAllLines(csvfilePath);

            // Process each line to extract the information
            foreach (string line in lines)
            {
                string[] values = line.Split(',');

                // Ensure there are enough values in the line
                if (values.Length == 4)
                {
                    ProjectorSettings projectorSetting = new ProjectorSettings
                    {
                        ProjectorAddress = values[0].Trim(),
                        User = values[1].Trim(),
                        PjPassword = values[2].Trim(),
                        NtPassword = values[3].Trim()
                    };

                    // Add the extracted ProjectorSettings to the list
                    projectorSettingsList.Add(projectorSetting);
                }
                else if (values.Length > 4)
                {
                    // A port that is not a number makes uint.Parse throw; the catch below then
                    // stops reading, so only the entries read before that line are returned.
                    ProjectorSettings projectorSetting = new ProjectorSettings
                    {
                        ProjectorAddress = values[0].Trim(),
                        Port = uint.Parse(values[1].Trim()),
                        User = values[2].Trim(),
                        PjPassword = values[3].Trim(),
                        NtPassword = values[4].Trim()
                    };

                    // Add the extracted ProjectorSettings to the list
                    projectorSettingsList.Add(projectorSetting);
                }
            }
        }
        catch (Exception ex)
        {
            // Handle any exceptions that may occur during file reading or data extraction
            Console.WriteLine("Error reading or parsing the CSV file: " + ex.Message);
        }

        // Empty when the file cannot be read or holds no usable lines; StartSearch treats that as
        // a format error.
        return projectorSettingsList;
    }

    /// <summary>
    /// Reads the .prjc file as a line-by-line state machine. A PROJECTOR_ADDRESS line starts an
    /// entry, Port= and User2= update it, and Password2= completes it and adds it to the list. All
    /// tests run on every line, in that order, so one line holding every field still yields an
    /// entry.
    /// </summary>
    private List<ProjectorSettings> ReadProjectorConfigs(string prjcfilePath)
    {
        List<ProjectorSettings> projectorSettingsList = new List<ProjectorSettings>();

        try
        {
            // Read all lines from the file
            string[] lines = File.ReadAllLines(prjcfilePath);

            // Process each line to extract the information
            string currentProjectorAddress = null;
            // Port and user are not reset after an entry is added, so a later entry without its
            // own Port= or User2= takes the previous values.
            uint currentPort = 0;
            string currentUser = null;
            string currentPassWord = null;

            foreach (string line in lines)
            {
                Match projectorAddressMatch = ProjectorAddressRegex.Match(line);
                if (projectorAddressMatch.Success)
                {
                    currentProjectorAddress = projectorAddressMatch.Groups[1].Value;
                    int colon = currentProjectorAddress.LastIndexOf(':');
                    if (colon > 0 && uint.TryParse(currentProjectorAddress.Substring(colon + 1), out uint addrPort))
                    {
                        currentPort = addrPort;
                        currentProjectorAddress = currentProjectorAddress.Substring(0, colon);
                    }
                }

                Match portMatch = PortRegex.Match(line);
                // Port, user and password are taken only while an address is pending, so those
                // keys before the first address, or after an entry is closed, are ignored.
                if (portMatch.Success && currentProjectorAddress != null)
                {
                    // An explicit Port= on a later line overrides a port taken from the address.
                    currentPort = uint.Parse(portMatch.Groups[1].Value);
                }

                Match userMatch = UserRegex.Match(line);
                if (userMatch.Success && currentProjectorAddress != null)
                {
                    currentUser = userMatch.Groups[1].Value;
                    // User and password are stored encrypted in the file and decrypted before use.
                    currentUser = DescryptString(currentUser);
                }

                Match passWordMatch = PassWordRegex.Match(line);
                if (passWordMatch.Success && currentProjectorAddress != null)
                {
                    currentPassWord = passWordMatch.Groups[1].Value;
                    currentPassWord = DescryptString(currentPassWord);

                    // Add the extracted ProjectorSettings to the list
                    projectorSettingsList.Add(new ProjectorSettings
                    {
                        ProjectorAddress = currentProjectorAddress,
                        Port = currentPort,
                        User = currentUser,
                        NtPassword = currentPassWord,
                        PjPassword = currentPassWord
                    });
                    // Clears the address so that fields which follow are ignored until the next
                    // PROJECTOR_ADDRESS line.
                    currentProjectorAddress = null;
                }
            }
        }
        catch (Exception ex)
        {
            // Handle any exceptions that may occur during file reading or data extraction
            Console.WriteLine("Error reading or parsing the file: " + ex.Message);
        }

        return projectorSettingsList;
    }

    /// <summary>
    /// Decrypts a value read from a .prjc file using the shared utility.
    /// </summary>
    private string DescryptString(string desString)
    {
        return IIACommonUtility.DeCryptText(desString);
    }

    /// <summary>
    /// Probes each file entry as a one-output device to read its MAC, then merges entries that
    /// share a non-empty MAC into one FmpDeviceInfo with up to four outputs. Entries without a MAC
    /// never match another, so each becomes its own device. The temporary device is released at the
    /// end of every iteration.
    /// </summary>
    private List<FmpDeviceInfo> ConnectDevices(List<ProjectorSettings> projectorSettings)
    {
        List<FmpDeviceInfo> deviceInfos = new List<FmpDeviceInfo>();
        FmpDeviceControlService _fmpDeviceControlService = new FmpDeviceControlService();

        for (int j = 0; projectorSettings != null && j < projectorSettings.Count; j++)
        {
            // One output is probed per entry, so each setup call addresses a single IP and port.
            VisualDeviceInfo[] outputInfo = new VisualDeviceInfo[1];
            outputInfo[0].szIpAddress = projectorSettings[j].ProjectorAddress;
            outputInfo[0].portNo = projectorSettings[j].Port;
            // A port of 0 (none given in the file) falls back to NT_CMD_PORT, 1024.
            if (outputInfo[0].portNo == 0)
            {
                outputInfo[0].portNo = NT_CMD_PORT;
            }

            string user = projectorSettings[j].User;
            string ntPassword = projectorSettings[j].NtPassword;
            string pjPassword = projectorSettings[j].PjPassword;
            string macAddr = "";

            IIAFmpDevice tempDevice = _fmpDeviceControlService.SetupFmpDevice(1, outputInfo, user, ntPassword, pjPassword);
            _fmpDeviceControlService.GetCustomCommandParamString(VisualProtocolTypes.VisProtocol_MIS,
                "MAC ADDRESS", "MAC ADDRESS",
                tempDevice.IFmpOutputList[0],
                out macAddr);
            // Only a 12-character reply is accepted and reformatted as six upper-case hyphenated
            // pairs, such as "0011aabbccdd" becoming "00-11-AA-BB-CC-DD"; any other length gives
            // an empty MAC.
            if (macAddr.Length != 12)
            {
                //NG
                macAddr = "";
            }
            else
            {
                //OK
                string tempMac = macAddr;
                macAddr = "";
                for (int i = 0; i < 6; i++)
                {
                    if (i != 0)
                    {
                        macAddr += "-";
                    }

                    macAddr += tempMac.Substring(i * 2, 2);
                }

                macAddr = macAddr.ToUpper();
            }

            // findIndex counts the entries passed before a match, so it ends up as the index of
            // the matching device.
            var findFlag = false;
            int findIndex = 0;
            FmpDeviceInfo info = new FmpDeviceInfo();
            foreach (var fmpInfo in deviceInfos)
            {
                if (!string.IsNullOrEmpty(macAddr) && fmpInfo.szMacAddress == macAddr)
                {
                    info = fmpInfo;
                    findFlag = true;
                    break;
                }

                findIndex++;
            }

            // A new device gets four empty output slots and is appended; findIndex then points at
            // it.
            if (!findFlag)
            {
                info.szMacAddress = macAddr;
                info.devideInfoList = new VisualDeviceInfo[4];

                deviceInfos.Add(info);

                findIndex = deviceInfos.Count - 1;
            }

            if (info.devideInfoList != null)
            {
                // The entry fills the first slot with an empty address, and dwOutputNum grows by
                // one; when all four slots are taken the entry is not added.
                for (var i = 0; i < info.devideInfoList.Length; ++i)
                {
                    if (string.IsNullOrEmpty(info.devideInfoList[i].szIpAddress))
                    {
                        string modelName = "";
                        string nickName = "";
                        // Model and projector name are queried only for devices with a MAC;
                        // devices without one keep empty strings.
                        if (!string.IsNullOrEmpty(info.szMacAddress))
                        {
                            _fmpDeviceControlService.GetCustomCommandParamString(VisualProtocolTypes.VisProtocol_MIS,
                                "MODEL NAME", "MODEL NAME", tempDevice.IFmpOutputList[0],
                                out modelName);
                            _fmpDeviceControlService.GetCustomCommandParamString(VisualProtocolTypes.VisProtocol_MIS,
                                "PROJECTOR NAME CHANGE", "PROJECTOR NAME SETTING",
                                tempDevice.IFmpOutputList[0], out nickName);
                        }

                        info.devideInfoList[i].szIpAddress = projectorSettings[j].ProjectorAddress;
                        info.devideInfoList[i].portNo = outputInfo[0].portNo;
                        info.devideInfoList[i].szModelName = modelName;
                        info.devideInfoList[i].szNickname = nickName;
                        info.dwOutputNum++;

                        break;
                    }
                }

                // Writes the updated entry back by index, so the list holds the new output and
                // count even when info is a copy of the list element.
                deviceInfos[findIndex] = info;
            }

            _fmpDeviceControlService.ReleaseFmpDevice(tempDevice);
        }

        return deviceInfos;
    }


    /// <summary>
    /// Forwards to the SearchIsEnabledChanged callback, if one is set.
    /// </summary>
    protected virtual void OnRadioButton()
    {
        SearchIsEnabledChanged?.Invoke();
    }

    /// <summary>
    /// The base call runs first so bindings see the change before the reaction. Only a change to
    /// true counts: choosing the file option enables search directly, while choosing the network
    /// option invokes the callback.
    /// </summary>
    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);

        switch (e.PropertyName)
        {
            case "IsFromFile" when IsFromFile:
                IsSearchEnabled = true;
                break;
            case "IsFromNetwork" when IsFromNetwork:
                OnRadioButton();
                break;
        }
    }
}
