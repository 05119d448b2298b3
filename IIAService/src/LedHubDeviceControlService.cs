using System;
using System.Collections.Generic;

namespace LorviZa.Service
{
    /// <summary>
    /// LEDハブデバイスのコントロールサービスクラス (LED marker hubs over IIALedDevice.dll; each
    /// method forwards to IIALedDeviceNative)
    /// </summary>
    public class LedHubDeviceControlService
    {
        private IIALedDeviceNative _ledDeviceNative = null;
        private IntPtr _ledDeviceHandle;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LedHubDeviceControlService()
        {
            this._ledDeviceNative = new IIALedDeviceNative();
            this._ledDeviceHandle = this._ledDeviceNative.InitLibrary();
        }

        /// <summary>
        /// デストラクタ相当処理
        /// </summary>
        public void Dispose()
        {
            if (this._ledDeviceNative != null)
            {
                this._ledDeviceNative.FinishLibrary(this._ledDeviceHandle);
                this._ledDeviceNative = null;
            }
        }

        /// <summary>
        /// LEDハブの検索. Searches the IP range of the parameter and returns one device per hub
        /// found, with its connect parameter and pins read.
        /// </summary>
        public List<IIALedHubDevice> SearchLedHubDevice(LedMgrSearchParam searchParam)
        {
            // Sync search: create, Initialize, search, read results, Finalize, Release.
            List<IIALedHubDevice> list = new List<IIALedHubDevice>();

            IntPtr handleLedManagerSync = this._ledDeviceNative.CreateLedManagerSync(this._ledDeviceHandle);
            this._ledDeviceNative.LedManagerSync_Initialize(this._ledDeviceHandle, handleLedManagerSync);

            int count = this._ledDeviceNative.LedManagerSync_SearchLedHub(this._ledDeviceHandle, handleLedManagerSync, searchParam);
            for (int i = 0; i < count; i++)
            {
                IntPtr handleLedHub = this._ledDeviceNative.LedManagerSync_GetDetectedLedHub(this._ledDeviceHandle, handleLedManagerSync, i);
                list.Add(ReadLedHubDevice(handleLedHub));
            }

            this._ledDeviceNative.LedManagerSync_Finalize(this._ledDeviceHandle, handleLedManagerSync);
            this._ledDeviceNative.ReleaseLedManagerSync(this._ledDeviceHandle, handleLedManagerSync);

            return list;
        }

        /// <summary>
        /// LEDハブへ接続. Returns null, with the hub released, when the connect fails.
        /// </summary>
        public IIALedHubDevice SetupLedHubDevice(LedConnectParam connectParam)
        {
            IntPtr handleLedHub = this._ledDeviceNative.CreateLedHub(this._ledDeviceHandle);
            this._ledDeviceNative.LedHub_Initialize(this._ledDeviceHandle, handleLedHub);

            if (!this._ledDeviceNative.LedHub_Connect(this._ledDeviceHandle, handleLedHub, connectParam))
            {
                this._ledDeviceNative.LedHub_Finalize(this._ledDeviceHandle, handleLedHub);
                this._ledDeviceNative.ReleaseLedHub(this._ledDeviceHandle, handleLedHub);
                return null;
            }

            return ReadLedHubDevice(handleLedHub);
        }

        /// <summary>
        /// LEDピンの点灯/消灯. Sets one pin of a connected hub and keeps the device's pin list in step.
        /// </summary>
        public void SetLedPinStatus(IIALedHubDevice device, int pinIndex, LedPinStatusTypes status)
        {
            this._ledDeviceNative.LedHub_SetLedPinStatus(this._ledDeviceHandle, device.ILedHub, pinIndex, (int)status);
            if (pinIndex < device.LedPin.Count)
            {
                device.LedPin[pinIndex].PinStatus = status;
            }
        }

        /// <summary>
        /// Builds the device object of a hub handle: connect parameter, pin count and pin states.
        /// </summary>
        private IIALedHubDevice ReadLedHubDevice(IntPtr handleLedHub)
        {
            IIALedHubDevice device = new IIALedHubDevice();
            device.ILedHub = handleLedHub;

            LedConnectParam connectParam = new LedConnectParam();
            this._ledDeviceNative.LedHub_GetConnectParam(this._ledDeviceHandle, handleLedHub, ref connectParam);
            device.ConnectParam = connectParam;

            device.LedPinNum = this._ledDeviceNative.LedHub_GetLedPinNum(this._ledDeviceHandle, handleLedHub);
            for (int i = 0; i < device.LedPinNum; i++)
            {
                IIALedPin pin = new IIALedPin();
                pin.PinStatus = (LedPinStatusTypes)this._ledDeviceNative.LedHub_GetLedPinStatus(this._ledDeviceHandle, handleLedHub, i);
                device.LedPin.Add(pin);
            }
            return device;
        }
    }
}
