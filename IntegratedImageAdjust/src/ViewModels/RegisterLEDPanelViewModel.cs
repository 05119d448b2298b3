/*
 * Backs a dialog that scans an IP range for LED hub devices, lists them with checkboxes and
 * registers one hub. StartSearch clears the list and counters, runs the scan inside
 * ProgressBarWindow.ShowDialog and replaces DeviceItemCollection with one row per device found.
 * CheckingSingle and CheckAll keep SelectedCount and IsCheckAll in step with the rows' IsChecked
 * flags. OnConnectClick builds a hub object from StartIp, PortNo and the credentials, connects its
 * controller and announces the new object through WeakReferenceMessenger.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace LorviZa.ViewModels
{
    public partial class RegisterLEDPanelViewModel : ObservableObject
    {
        #region - Variable -
        /// <summary>
        /// One scanner instance is reused by every StartSearch call.
        /// </summary>
        private LEDScanController _scanController = new LEDScanController(); // 스캔 처리
        #endregion

        #region - Properties -
        /// <summary>
        /// Each [ObservableProperty] field makes the toolkit generate a public property with change
        /// notification, such as StartIp here, and the code uses those generated names.
        /// </summary>
        [ObservableProperty]
        private string _startIp = "192.168.0.8";
        [ObservableProperty]
        private string _endIp = "192.168.0.10";
        [ObservableProperty]
        private string _userId = "dispadmin";
        [ObservableProperty]
        private string _password = "YOUR_PASSWORD";
        [ObservableProperty]
        private bool _isCheckAll;
        [ObservableProperty]
        private bool _isIndeterminate;
        [ObservableProperty]
        private int _totalCount;
        [ObservableProperty]
        private int _selectedCount;
        /// <summary>
        /// The port stays a string and goes unchanged to both the scanner and the hub connection.
        /// </summary>
        [ObservableProperty]
        private string _portNo = "9200";
        [ObservableProperty]
        private ObservableCollection<LEDDeviceModel> _deviceItemCollection  = new ObservableCollection<LEDDeviceModel>();

        /// <summary>
        /// LedPanel 정보 (Model)
        /// </summary>
        public partial class LEDDeviceModel : ObservableObject
        {
            [ObservableProperty]
            private int _dataIndex;
            [ObservableProperty]
            private bool _isChecked;
            [ObservableProperty]
            private string _ipAddress = "";

            /// <summary>
            /// Holds the scanned device object as returned by the scan; as a plain field it raises
            /// no change notification.
            /// </summary>
            public object LEDDeviceInfo;
        }
        #endregion

        #region - Constructor -
        public RegisterLEDPanelViewModel()
        {
            InitializeData();
        }
        private void InitializeData()
        {
        }
        #endregion

        #region - Commands -
        /// <summary>
        /// 명령 동작 - 서치 동작 시작
        /// </summary>
        [RelayCommand]
        private void StartSearch()
        {
            // Resetting before the scan means an empty scan leaves the list empty and both
            // counters at zero.
            DeviceItemCollection.Clear();
            TotalCount = 0;
            SelectedCount = 0;

            ProgressBarWindow.ShowDialog(System.Windows.Application.Current.MainWindow, () =>
            {
                IsIndeterminate = true;

                List<LEDDeviceModel> tempPanelItems = new List<LEDDeviceModel>();
                List<Service.IIALedHubDevice> tempDevices = _scanController.SearchDevice(UserId, Password, StartIp, EndIp, PortNo);
                for (int i = 0; i < tempDevices.Count; i++)
                {
                    LorviZa.Service.IIALedHubDevice item = tempDevices[i];

                    LEDDeviceModel itemModel = new LEDDeviceModel();
                    // DataIndex is the row's zero-based position, so the third device found gets
                    // 2.
                    itemModel.DataIndex = tempPanelItems.Count;
                    itemModel.IsChecked = false;
                    itemModel.IpAddress = BaseController.IpUintToString(item.ConnectParam.dwIpAddr);
                    itemModel.LEDDeviceInfo = item;

                    tempPanelItems.Add(itemModel);
                }

                // 리스트 업데이트
                DeviceItemCollection = new ObservableCollection<LEDDeviceModel>(tempPanelItems);

                // SelectedCount stays 0 here because every new row starts unchecked.
                TotalCount = DeviceItemCollection.Count;
                IsIndeterminate = false;
            });
        }

        /// <summary>
        /// 명령 동작 - 서치 동작 정지
        /// </summary>
        [RelayCommand]
        private void StopSearch()
        {

        }

        /// <summary>
        /// 명령 동작 - 개별 체크박스 동작
        /// </summary>
        [RelayCommand]
        private void CheckingSingle()
        {
            // 체크 상태 개수 확인
            int count = 0;
            // Recounting every row keeps SelectedCount correct whichever checkbox changed.
            foreach (var item in DeviceItemCollection)
            {
                if (item.IsChecked) count++;
            }

            SelectedCount = count;

            // 전체 체크 상태 확인
            if(count == DeviceItemCollection.Count)
            {
                IsCheckAll = true;
            }
            else
            {
                IsCheckAll = false;
            }
        }

        /// <summary>
        /// 명령 동작 - 모두 체크박스 동작
        /// </summary>
        [RelayCommand]
        private void CheckAll()
        {
            // Copies the current IsCheckAll value onto every row, so SelectedCount is then either
            // all rows or none.
            foreach (var item in DeviceItemCollection)
            {
                item.IsChecked = IsCheckAll;
            }

            if (IsCheckAll)
                SelectedCount = DeviceItemCollection.Count;
            else
                SelectedCount = 0;
        }
        #endregion

        #region - Command Event - 
        /// <summary>
        /// 연결 버튼 클릭
        /// </summary>
        /// <returns>true: 다이얼로그 종료, false: 처리 진행 (View: RegistLEDPanelWindow)</returns>
        public bool OnConnectClick()
        {
            // true tells the window it may close; false keeps the dialog open.
            bool result = true;
            if (string.IsNullOrEmpty(StartIp) || string.IsNullOrEmpty(StartIp) ||
                string.IsNullOrEmpty(UserId) || string.IsNullOrEmpty(Password))
            {
                result = false;
                return result;
            }

            try
            {
                // 해당 LedHub 객체 생성
                LedHubObject ledHubObject = new LedHubObject();
                // Only StartIp is used as the hub address; EndIp plays no part in connecting.
                ledHubObject.LedHubInfo.IpAddress = StartIp;
                ledHubObject.LedHubInfo.Port = PortNo;
                ledHubObject.LedHubInfo.UserName = UserId;
                ledHubObject.LedHubInfo.PassWord = Password;
                var obj = IIAObjectFactory.Default.CreateObject(ledHubObject, is3DObject: false);
                // The controller is found by the ObjId of the object the factory just created, so
                // CreateObject must run first. A failed cast or lookup throws, and the catch below
                // handles it.
                LedHubController controller = (LedHubController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.LedHubController, obj.ObjId);
                // The controller keeps the connected hub for its pin commands.
                controller.ConnectLED(UserId, Password, StartIp, PortNo);

                // The message is sent only after ConnectLED returns without throwing, and it
                // carries the created object to whoever is registered for it.
                RegisterDeviceEndCommand message = new RegisterDeviceEndCommand();
                message.objectInfo = obj;
                WeakReferenceMessenger.Default.Send(message); // 장치 등록 완료
            }
            catch (Exception ex)
            {
                // Any exception from creating, connecting or messaging is shown to the user, and
                // false keeps the dialog open.
                MessageBox.Show(ex.Message);
                result = false;
            }

            return result;
        }
        #endregion
    }
}
