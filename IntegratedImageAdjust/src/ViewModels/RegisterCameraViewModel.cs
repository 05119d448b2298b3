/*
 * Backs a dialog that finds USB and GigE cameras, lets the user tick which ones to register, and
 * registers the ticked ones with the application. At construction it lists the local IPv4 adapters
 * and preselects the first one. StartSearch asks the scan controller for cameras of each enabled
 * kind and drops any that MasterDataManager already holds. For GigE cameras it also keeps only
 * those in the selected adapter's subnet. The check commands keep SelectedCount, IsCheckAll and
 * IsConnectEnabled in step with the rows' IsChecked flags, and OnConnectClick sends one
 * RegisterDeviceEndCommand message per ticked row.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows;
using IIAController.Controller;

namespace LorviZa.ViewModels
{
    public partial class RegisterCameraViewModel : ObservableObject
    {
        public partial class CameraDeviceModel : ObservableObject
        {
            /// <summary>
            /// Position of the row in the list built by StartSearch, counted from 0 in the order
            /// rows were added.
            /// </summary>
            [ObservableProperty]
            private int _dataIndex;

            [ObservableProperty]
            private bool _isChecked;

            /// <summary>
            /// 0 marks a USB camera and 1 a network camera, as set in StartSearch.
            /// </summary>
            [ObservableProperty]
            private int _type;

            [ObservableProperty]
            private string _typeText = "";

            [ObservableProperty]
            private string _model = "";

            [ObservableProperty]
            private string _ipAddress = "";
            
            /// <summary>
            /// Holds the NikonCameraInfo or AravisCameraInfo the row was built from; OnConnectClick
            /// tests its runtime type to decide which fields to copy.
            /// </summary>
            public object CameraInfo;
        }
        
        public partial class NetAdapterModel : ObservableObject
        {
            [ObservableProperty]
            private int _dataIndex;

            [ObservableProperty]
            private bool _isChecked;

            [ObservableProperty]
            private string _ipAddress = "";
            
            [ObservableProperty]
            private string _maskAddress = "";
            
            [ObservableProperty]
            private string _displayText = "";
        }

        /// <summary>
        /// One controller instance serves every search run by this view model.
        /// </summary>
        private CameraScanController _scanController = new CameraScanController();

        /// <summary>
        /// Header check state; CheckAll pushes it to every row and CheckingSingle recomputes it
        /// from the rows.
        /// </summary>
        [ObservableProperty]
        private bool _isCheckAll;
        
        [ObservableProperty]
        private bool _isUsbChecked = true;
        
        [ObservableProperty]
        private bool _isGigeChecked = true;
        
        /// <summary>
        /// Set while a search runs and cleared at its end, so a progress indicator can spin without
        /// a known total.
        /// </summary>
        [ObservableProperty]
        private bool _isIndeterminate;

        /// <summary>
        /// A plain List raises no change events on Add or Clear, so StartSearch assigns a whole new
        /// list to make the property setter notify bindings.
        /// </summary>
        [ObservableProperty]
        private List<CameraDeviceModel> _deviceItemCollection = new List<CameraDeviceModel>();

        [ObservableProperty]
        private int _totalCount;

        [ObservableProperty]
        private int _selectedCount;

        /// <summary>
        /// True whenever at least one row is ticked; each command that changes SelectedCount
        /// recomputes it.
        /// </summary>
        [ObservableProperty]
        private bool _isConnectEnabled;
        
        [ObservableProperty]
        private ObservableCollection<NetAdapterModel> _netAdapters = new ObservableCollection<NetAdapterModel>();
        
        /// <summary>
        /// The selected adapter's address and mask decide which GigE cameras pass the subnet
        /// filter; both stay empty when no adapter was found, and then every GigE camera is
        /// accepted.
        /// </summary>
        [ObservableProperty]
        private string _selectedIpAddress = "";
        
        [ObservableProperty]
        private string _selectedIpMask = "";

        public RegisterCameraViewModel()
        {
            // Filling the adapter list here means a subnet is already selected before the first
            // search.
            InitializeData();
        }

        private void InitializeData()
        {
            GetLocalIPAddressWithNetworkInterface();
        }

        [RelayCommand]
        private void StartSearch()
        {
            // Resets the counts before the progress dialog runs; the search lambda replaces the
            // list and sets the counts again.
            DeviceItemCollection.Clear();
            TotalCount = 0;
            SelectedCount = 0;

            // Run Progress Bar.
            ProgressBarWindow.ShowDialog(Application.Current.MainWindow, () =>
            {
                // All results are gathered in a temporary list and assigned in one step at the
                // end.
                IsIndeterminate = true;
                List<CameraDeviceModel> tmpDeviceItemCollection = new List<CameraDeviceModel>();

                // USB Camera scan.
                if (IsUsbChecked)
                {
                    List<NikonCameraInfo> camInfoList = _scanController.SearchUsbCamera();

                    for (int i = 0; i < camInfoList.Count; i++)
                    {
                        CameraDeviceModel deviceData = new CameraDeviceModel();
                        if(!IsAlreadyExistNikon(camInfoList[i]))
                        {
                            // DataIndex is the count before Add, so rows get 0, 1, 2 and so on
                            // across USB and GigE results combined.
                            deviceData.DataIndex = tmpDeviceItemCollection.Count;
                            deviceData.IsChecked = true;
                            deviceData.Type = 0;
                            deviceData.TypeText = "USB Camera";
                            deviceData.IpAddress = "---";
                            deviceData.Model = camInfoList[i].model;
                            deviceData.CameraInfo = camInfoList[i];
                            tmpDeviceItemCollection.Add(deviceData);
                        }
                    }
                }

                // GigE Camera scan.
                if (IsGigeChecked)
                {
                    // The selected adapter address is passed to the scan, so the search uses the
                    // chosen interface.
                    List<AravisCameraInfo> camInfoList = _scanController.SearchGigeCamera(SelectedIpAddress);

                    for (int i = 0; i < camInfoList.Count; i++)
                    {
                        CameraDeviceModel deviceData = new CameraDeviceModel();
                        if(!IsAlreadyExist(camInfoList[i].deviceId))   // Not already exist check.
                        {
                            string cameraIpAdress = camInfoList[i].ipAddress;
                            // IP Address check.
                            if (IPAddress.IsLoopback(IPAddress.Parse(cameraIpAdress)) 
                                || string.IsNullOrEmpty(SelectedIpAddress)
                                || string.IsNullOrEmpty(SelectedIpMask)
                                || IsInSubnetRange(IPAddress.Parse(cameraIpAdress),IPAddress.Parse(SelectedIpAddress),IPAddress.Parse(SelectedIpMask)))
                            {
                                deviceData.DataIndex = tmpDeviceItemCollection.Count;
                                deviceData.IsChecked = true;
                                deviceData.Type = 1;
                                deviceData.TypeText = "Network Camera";
                                deviceData.IpAddress = camInfoList[i].ipAddress;
                                deviceData.Model = camInfoList[i].modelName;
                                deviceData.CameraInfo = camInfoList[i];
                                tmpDeviceItemCollection.Add(deviceData);
                            }
                        }
                        
                    }
                }
                
                // Assigning the new list raises the property change, and every found camera starts
                // ticked, so the selected count equals the total.
                DeviceItemCollection = tmpDeviceItemCollection;
                TotalCount = DeviceItemCollection.Count;
                SelectedCount = TotalCount;
                IsConnectEnabled = SelectedCount > 0;
                IsIndeterminate = false;
            });
        }

        [RelayCommand]
        private void StopSearch()
        {
        }
        
        [RelayCommand]
        private void SelectUsb()
        {
            
        }
        
        [RelayCommand]
        private void SelectGige()
        {
            
        }
        
        [RelayCommand]
        private void CheckingSingle()
        {
            // Recounts from scratch instead of adjusting by one, so the count cannot drift from
            // the rows' actual state. For example, 2 ticked rows out of 3 give SelectedCount 2,
            // connect enabled and IsCheckAll false.
            int tmpCount = 0;
            // Calculate the checked count.
            foreach (var itemTmp in DeviceItemCollection)
            {
                if (itemTmp.IsChecked)
                {
                    tmpCount++;
                }
            }
            
            SelectedCount = tmpCount;
            
            IsConnectEnabled = SelectedCount > 0;
            
            // All Check
            if (tmpCount == DeviceItemCollection.Count)
            {
                IsCheckAll = true;
            }
            else
            {
                IsCheckAll = false;
            }
        }
        
        [RelayCommand]
        private void CheckAll()
        {
            // Check each item and set 
            foreach (var itemTmp in DeviceItemCollection)
            {
                // Applies the IsCheckAll value that is current when the command runs to every row.
                itemTmp.IsChecked = IsCheckAll;
            }

            // Set the checked count.
            if (IsCheckAll)
            {
                SelectedCount = DeviceItemCollection.Count;
            }
            else
            {
                SelectedCount = 0;
            }

            // Set the connect button enable flag.
            IsConnectEnabled = SelectedCount > 0;
        }

        [RelayCommand]
        private void NetAdapterSelectChanged()
        {
            // Takes the mask of the first adapter whose address matches the selection; if no
            // adapter matches, the previous mask is kept.
            foreach (var adapter in NetAdapters)
            {
                if(SelectedIpAddress == adapter.IpAddress)
                {
                    SelectedIpMask = adapter.MaskAddress;
                    break;
                }
            }
        }
        
        public bool IsInSubnetRange(IPAddress ip, IPAddress subnet, IPAddress subnetMask)
        {
            // The three addresses must have the same byte length for the 4-byte reads below; IPv4
            // addresses give exactly 4 bytes.
            byte[] ipBytes = ip.GetAddressBytes();
            byte[] subnetBytes = subnet.GetAddressBytes();
            byte[] maskBytes = subnetMask.GetAddressBytes();

            // Convert IP address, subnet address, and subnet mask to uint
            uint ipAsUint = BitConverter.ToUInt32(ipBytes, 0);
            uint subnetAsUint = BitConverter.ToUInt32(subnetBytes, 0);
            uint maskAsUint = BitConverter.ToUInt32(maskBytes, 0);

            // Apply the subnet mask to both the IP address and the subnet address
            uint ipSubnet = ipAsUint & maskAsUint;
            uint subnetSubnet = subnetAsUint & maskAsUint;

            // Compare the two addresses
            return ipSubnet == subnetSubnet;
        }

        /// <summary>
        /// Scans every registered camera and stops at the first whose DeviceId equals the scanned
        /// id.
        /// </summary>
        public bool IsAlreadyExist(string cameraId)
        {
            bool isAlreadyExist = false;

            // Gigeカメラの場合のみ比較する。
            List<CameraObject> camList = MasterDataManager.Default.CameraList;
            // Entries of any DeviceType are compared, not only GigE ones.
            for (int i = 0; i < camList.Count; i++)
            {
                if (camList[i].CameraInfo.DeviceId == cameraId)
                {
                    isAlreadyExist = true;
                    break;
                }
            }

            return isAlreadyExist;
        }

        /// <summary>
        /// Matches a USB scan result against registered cameras; an empty camera list yields false.
        /// </summary>
        public bool IsAlreadyExistNikon(NikonCameraInfo nikonCamInfo)
        {
            bool isAlreadyExist = false;

            // ベンダー名、モデル名、シリアルの3つで確認する。
            List<CameraObject> camList = MasterDataManager.Default.CameraList;
            for (int i = 0; i < camList.Count; i++)
            {
                // Entries of other device types are skipped even if their vendor, model and serial
                // are equal.
                if(camList[i].CameraInfo.DeviceType == CameraTypes.Nikon)
                {
                    if(camList[i].CameraInfo.Vendor == nikonCamInfo.vendor
                        && camList[i].CameraInfo.ModelName == nikonCamInfo.model
                        && camList[i].CameraInfo.SerialNo == nikonCamInfo.serialNo)
                    {
                        isAlreadyExist = true;
                        break;
                    }
                }
                
            }

            return isAlreadyExist;
        }

        /// <summary>
        /// Registers each checked camera as a camera object, as the other register dialogs do
        /// (View: RegisterCameraPanel). The controller connects it by its DeviceType.
        /// </summary>
        /// <returns>true: the dialog closes</returns>
        public bool OnConnectClick()
        {
            // Unticked rows are skipped, so only the user's current selection is registered.
            foreach (CameraDeviceModel device in DeviceItemCollection)
            {
                if (!device.IsChecked)
                {
                    continue;
                }
                CameraObject cameraObject = new CameraObject();
                // Nikon cameras are matched by vendor, model and serial, while GigE entries also
                // carry the device id and IP address that IsAlreadyExist and the network
                // connection use.
                if (device.CameraInfo is NikonCameraInfo nikon)
                {
                    cameraObject.CameraInfo.DeviceType = CameraTypes.Nikon;
                    cameraObject.CameraInfo.Vendor = nikon.vendor;
                    cameraObject.CameraInfo.ModelName = nikon.model;
                    cameraObject.CameraInfo.SerialNo = nikon.serialNo;
                }
                else if (device.CameraInfo is AravisCameraInfo aravis)
                {
                    cameraObject.CameraInfo.DeviceType = CameraTypes.GiGE;
                    cameraObject.CameraInfo.DeviceId = aravis.deviceId;
                    cameraObject.CameraInfo.IpAddress = aravis.ipAddress;
                    cameraObject.CameraInfo.Vendor = aravis.vendor;
                    cameraObject.CameraInfo.ModelName = aravis.modelName;
                    cameraObject.CameraInfo.SerialNo = aravis.serialNo;
                }
                // Each camera gets its own factory object and its own message, so listeners
                // receive one notice per registered camera.
                var obj = IIAObjectFactory.Default.CreateObject(cameraObject, is3DObject: false);
                RegisterDeviceEndCommand message = new RegisterDeviceEndCommand();
                message.objectInfo = obj;
                WeakReferenceMessenger.Default.Send(message); // 装置登録完了
            }
            // Returns true in every case, so the dialog always closes after this call.
            return true;
        }

        private void GetLocalIPAddressWithNetworkInterface()
        {
            // Clearing first means the list holds only adapters found in this pass.
            NetAdapters.Clear();
            
            NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();

            foreach (NetworkInterface networkInterface in networkInterfaces)
            {
                // Is Up Check
                if (networkInterface.OperationalStatus == OperationalStatus.Up)
                {
                    // Get IP Information.
                    foreach (var ipInfo in networkInterface.GetIPProperties().UnicastAddresses)
                    {
                        // AddressFamily check (IPv4) and Loopback check.
                        if (ipInfo.Address.AddressFamily == AddressFamily.InterNetwork && !ipInfo.Address.ToString().StartsWith("127"))
                        {
                            NetAdapterModel netAdapter = new NetAdapterModel();
                            netAdapter.IpAddress = ipInfo.Address.ToString();
                            netAdapter.MaskAddress = ipInfo.IPv4Mask.ToString();
                            netAdapter.DisplayText = netAdapter.IpAddress + " / " + netAdapter.MaskAddress;
                            NetAdapters.Add(netAdapter);
                        }
                    }
                }
            }

            // Set the default adapter
            if (NetAdapters.Count > 0)
            {
                SelectedIpAddress = NetAdapters[0].IpAddress;
                SelectedIpMask = NetAdapters[0].MaskAddress;
            }
        }
    }

}
