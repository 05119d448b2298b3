using LorviZa.Model;
using LorviZa.Service;
using System;
using System.Collections.Generic;

namespace LorviZa.Controller
{
    public class LedHubController : BaseController
    {
        private LedHubDeviceControlService ledHubDeviceControlService;
        private IIALedHubDevice _ledHubDevice;
        private Object _currentData;
        private Object _viewProperty;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LedHubController()
        {
            ledHubDeviceControlService = new LedHubDeviceControlService();
        }

        /// <summary>
        /// LED接続
        /// </summary>
        /// <param name="userName"> LED認証ユーザ名</param>
        /// <param name="passWord"> LED認証パスワード</param>
        /// <param name="ipAddress"> LED IPアドレス</param>
        /// <param name="port">LED ポート番号</param>
        /// <returns>LEDデバイス</returns>
        public IIALedHubDevice ConnectLED(string userName, string passWord, string ipAddress, string port)
        {
            LedConnectParam param = new LedConnectParam();
            param.szUserName = userName;
            param.szPassword = passWord;
            // The dotted IP string is converted to the numeric form the connect parameter holds.
            var ipUint = IpStringToUint(ipAddress);
            param.dwIpAddr = ipUint;
            // ushort.Parse throws on non-numeric text or a value outside 0 to 65535.
            param.wPortNo = ushort.Parse(port);
            _ledHubDevice = ledHubDeviceControlService.SetupLedHubDevice(param);
            return _ledHubDevice;
        }

        /// <summary>
        /// LEDピンの点灯/消灯. A hub not connected yet (e.g. after a project is opened) is connected
        /// first with the address and credentials of its object; nothing is sent when that fails.
        /// </summary>
        /// <param name="pinIndex">ピン番号</param>
        /// <param name="isOn">点灯</param>
        public void SetLedPinStatus(int pinIndex, bool isOn)
        {
            if (_ledHubDevice == null && IIAController.Controller.MasterDataManager.Default.GetObject(Objectid) is LedHubObject hub)
            {
                ConnectLED(hub.LedHubInfo.UserName, hub.LedHubInfo.PassWord, hub.LedHubInfo.IpAddress, hub.LedHubInfo.Port);
            }
            if (_ledHubDevice != null)
            {
                ledHubDeviceControlService.SetLedPinStatus(_ledHubDevice, pinIndex, isOn ? LedPinStatusTypes.LedPinStatus_ON : LedPinStatusTypes.LedPinStatus_OFF);
            }
        }

        /// <summary>
        /// 内部処理用コマンドリストを処理
        /// </summary>
        /// <param name="cmdQueue"></param>
        protected override void ProcessCmdCallback(Queue<object> cmdQueue)
        {
            // Like the other controllers, this removes at most one queued command per call under
            // the queue lock, without processing it.
            lock (cmdQueue)
            {
                if (cmdQueue.Count > 0)
                {
                    cmdQueue.Dequeue();
                }
            }
        }
    }
}
