/*
 * Controls real projectors through a native device library. The constructor opens the library and
 * keeps its handle. SetupPjDevice returns an IIAPjDevice that holds a per-projector handle, and
 * most other methods pass both handles to native calls for status, lens, test patterns, custom
 * commands, warp, mask, edge blend, black level, color and free-shape data. A setting sender and a
 * setting reader are created on first use by two properties and shared by all transfers until
 * Dispose removes them and finishes the library. Several read methods return native objects inside
 * their result, and from then on the caller holds them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace LorviZa.Service
{
    using LorviZa.Model;

    /// <summary>
    /// プロジェクターデバイスのコントロールサービスクラス
    /// (real projectors over IIAPjDevice.dll; each method forwards to IIAPjDeviceNative)
    /// </summary>
    public class PjDeviceControlService
    {
        #region Private Field

        /// <summary>
        /// Set to null by Dispose; a call that reaches it afterwards throws a
        /// NullReferenceException.
        /// </summary>
        private IIAPjDeviceNative _pjDeviceNative = null;
        /// <summary>
        /// Library handle from InitLibrary. It goes first in almost every native call and is handed
        /// back to FinishLibrary in Dispose.
        /// </summary>
        private IntPtr _pjDeviceHandle;

        /// <summary>
        /// 読み込みポインタ取得 (created on first use, released in Dispose).
        /// </summary>
        private IntPtr _IRmiaSettingReader
        {
            get
            {
                // IntPtr.Zero means the reader has not been created yet. The first get creates it,
                // and later gets return the same handle.
                if (_RmiaSettingReaderHandle == IntPtr.Zero)
                {
                    _RmiaSettingReaderHandle = this._pjDeviceNative.CreateRmiaSettingReader(this._pjDeviceHandle);
                }
                return _RmiaSettingReaderHandle;
            }
        }

        /// <summary>
        /// 送信ポインタ取得 (created on first use, released in Dispose).
        /// </summary>
        private IntPtr _IRmiaSettingSender
        {
            get
            {
                // Same lazy rule as the reader: created on the first send, then reused by every
                // later send.
                if (_RmiaSettingSenderHandle == IntPtr.Zero)
                {
                    _RmiaSettingSenderHandle = this._pjDeviceNative.CreateRmiaSettingSender(this._pjDeviceHandle);
                }
                return _RmiaSettingSenderHandle;
            }
        }

        /// <summary>
        /// Stays zero until the property getter creates the object; Dispose removes each object
        /// only when its handle is non-zero.
        /// </summary>
        private IntPtr _RmiaSettingReaderHandle = IntPtr.Zero;
        private IntPtr _RmiaSettingSenderHandle = IntPtr.Zero;
        #endregion

        #region Public Method

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PjDeviceControlService()
        {
            this._pjDeviceNative = new IIAPjDeviceNative();
            this._pjDeviceHandle = this._pjDeviceNative.InitLibrary();
        }

        /// <summary>
        /// デストラクタ相当処理
        /// </summary>
        public void Dispose()
        {
            if (this._pjDeviceNative != null)
            {
                // The reader and sender are removed while the library handle is still open, before
                // FinishLibrary closes it.
                if (this._RmiaSettingReaderHandle != IntPtr.Zero)
                {
                    this._pjDeviceNative.RemoveRmiaSettingReader(this._pjDeviceHandle, this._RmiaSettingReaderHandle);
                }
                if (this._RmiaSettingSenderHandle != IntPtr.Zero)
                {
                    this._pjDeviceNative.RemoveRmiaSettingSender(this._pjDeviceHandle, this._RmiaSettingSenderHandle);
                }
                this._pjDeviceNative.FinishLibrary(this._pjDeviceHandle);
                this._pjDeviceNative = null;
            }
        }

        /// <summary>
        /// プロジェクターの検出. Searches from the given adapter address with the given login and
        /// returns one entry per device found.
        /// </summary>
        public List<DetectProjectorInfo> DetectPjDevice(string authID, string authPW, uint portNo, string selectedIpAddress)
        {
            List<DetectProjectorInfo> list = new List<DetectProjectorInfo>();

            FpDetectorParam param = new FpDetectorParam();
            // Only the adapter address is set on the parameter; its other fields keep their
            // defaults.
            param.AdptIp = selectedIpAddress;

            // The detector runs Initialize, SetParams and Start in that order before results are
            // read. After reading, Stop and Finalize close it, even when nothing was found.
            this._pjDeviceNative.GenericDetector_Initialize(this._pjDeviceHandle);
            this._pjDeviceNative.GenericDetector_SetParams(this._pjDeviceHandle, ref param, authID, authPW, portNo);
            this._pjDeviceNative.GenericDetector_Start(this._pjDeviceHandle);

            // Same two-pass sizing as the command lists: a larger buffer is used when the native
            // side reports more devices than the first one holds.
            UInt16 size = 64;
            // avail receives the number of devices found, which can be larger than size. For
            // example, with 80 found, the first call fills at most 64 entries and sets avail to
            // 80, and the second call then uses an 80-entry array.
            UInt16 avail = 0;
            GenericCbDetectedParam[] found = new GenericCbDetectedParam[size];
            this._pjDeviceNative.GenericDetector_GetGenericDevice(this._pjDeviceHandle, size, found, ref avail);
            if (avail > size)
            {
                size = avail;
                found = new GenericCbDetectedParam[size];
                this._pjDeviceNative.GenericDetector_GetGenericDevice(this._pjDeviceHandle, size, found, ref avail);
            }

            this._pjDeviceNative.GenericDetector_Stop(this._pjDeviceHandle);
            this._pjDeviceNative.GenericDetector_Finalize(this._pjDeviceHandle);

            // The loop bound is avail from the last call made, so it covers the final count. With
            // 10 found, the 64-entry buffer is kept and 10 entries are read.
            for (int i = 0; i < avail; i++)
            {
                DetectProjectorInfo info = new DetectProjectorInfo();
                // IpAddr holds the address in network byte order, so its bytes read in address order.
                info.IpAddress = new System.Net.IPAddress(found[i].IpAddr).ToString();
                // The port and login are the values passed in, not values read back from the
                // device, so every entry carries the search's credentials.
                info.NTCtrlPort = (int)portNo;
                info.UserId = authID;
                info.Password = authPW;
                info.ModelName = found[i].szModelName;
                info.DeviceName = found[i].szNickname;
                info.SerialNo = found[i].szSerialNo;
                // MacAddr becomes hyphen-separated hex; for example, bytes 00 1A 2B give
                // "00-1A-2B". A null array gives an empty string.
                info.MacAddress = found[i].MacAddr == null ? "" : BitConverter.ToString(found[i].MacAddr);
                list.Add(info);
            }

            return list;
        }

        /// <summary>
        /// プロジェクターをセットアップし、返却する。Returns null when the native setup gives no
        /// projector; result holds the native error code.
        /// </summary>
        public IIAPjDevice SetupPjDevice(string ipAddress, string deviceName, int ntcPort, string ntcUserID, string ntcPassword, string pjlPassword, out int result)
        {
            // result starts at 0, and SetupRmiaProjector overwrites it through ref with the native
            // code.
            result = 0;
            PjInfo4Rmia pjInfo4Rmia = new PjInfo4Rmia();

            // pjInfo4Rmia is filled by the same native call and supplies the model ids parsed
            // below.
            IntPtr handleRmiaProjector = this._pjDeviceNative.SetupRmiaProjector(this._pjDeviceHandle, ipAddress, deviceName, (UInt32)ntcPort, ntcUserID, ntcPassword, pjlPassword, ref pjInfo4Rmia, ref result);
            if (handleRmiaProjector == IntPtr.Zero)
            {
                return null;
            }

            // The projector handle goes into the device object, and later calls pass it back as
            // IRmiaProjector.
            IIAPjDevice iiaPjDevice = new IIAPjDevice();
            iiaPjDevice.IRmiaProjector = handleRmiaProjector;

            VisualDeviceInfo deviceInfo = new VisualDeviceInfo();
            RmiaModelInfo rmiaModelInfo = new RmiaModelInfo();
            RmiaPjSetting rmiaPjSetting = new RmiaPjSetting();
            // One native call fills the device info, the model info and the projector setting
            // together.
            this._pjDeviceNative.GetPjDeviceInfo(this._pjDeviceHandle, handleRmiaProjector, ref deviceInfo, ref rmiaModelInfo, ref rmiaPjSetting);
            iiaPjDevice.DeviceInfo = deviceInfo;
            iiaPjDevice.RmiaModelInfo = rmiaModelInfo;
            iiaPjDevice.RmiaPjSetting = rmiaPjSetting;

            // The model ids come back as text: hex for old-type models, decimal otherwise (the
            // rule the projector model list in IntegratedImageAdjust uses). Text that does not parse leaves 0.
            iiaPjDevice.MajorId = ParsePjId(pjInfo4Rmia.MajorId, pjInfo4Rmia.OldType);
            iiaPjDevice.MinorId = ParsePjId(pjInfo4Rmia.MinorId, pjInfo4Rmia.OldType);
            iiaPjDevice.ExtId = ParsePjId(pjInfo4Rmia.ExtId, pjInfo4Rmia.OldType);

            return iiaPjDevice;
        }

        /// <summary>
        /// TryParse leaves id at 0 on failure, and 0 is the fallback, so its bool result is not
        /// needed. For example, "1A" with oldType gives 26, and without oldType it gives 0. "26"
        /// without oldType gives 26. Null text gives 0. HexNumber takes no "0x" prefix, so "0x1A"
        /// gives 0.
        /// </summary>
        private static uint ParsePjId(string text, bool oldType)
        {
            uint id;
            uint.TryParse(text, oldType ? System.Globalization.NumberStyles.HexNumber : System.Globalization.NumberStyles.Integer, null, out id);
            return id;
        }

        /// <summary>
        /// プロジェクターの解放
        /// </summary>
        public void ReleasePjDevice(IIAPjDevice iiaPjDevice)
        {
            // The handle is zeroed after release so the device object no longer holds the released
            // projector.
            this._pjDeviceNative.ReleaseRmiaProjector(this._pjDeviceHandle, iiaPjDevice.IRmiaProjector);
            iiaPjDevice.IRmiaProjector = IntPtr.Zero;
        }

        /// <summary>
        /// 接続状態の確認
        /// </summary>
        public IIAConnectionStatus CheckConnectStatus(IIAPjDevice iiaPjDevice)
        {
            IIAConnectionStatus connectStatus = new IIAConnectionStatus();
            // Only ConnectStatus is filled in the returned object.
            connectStatus.ConnectStatus = this._pjDeviceNative.PjCmdExecute_CheckConnectStatus(this._pjDeviceHandle, iiaPjDevice.IRmiaProjector);
            return connectStatus;
        }

        /// <summary>
        /// 電源・シャッター・OSDの状態取得
        /// </summary>
        public IIAPjStatus GetStatus(IIAPjDevice iiaPjDevice)
        {
            IIAPjStatus status = new IIAPjStatus();
            // Three separate native queries fill the status. The OSD query goes through
            // CmdExecute_GetOsdEnable, while power and shutter use the PjCmdExecute_ calls.
            status.Power = this._pjDeviceNative.PjCmdExecute_GetPower(this._pjDeviceHandle, iiaPjDevice.IRmiaProjector);
            status.Shutter = this._pjDeviceNative.PjCmdExecute_GetShutter(this._pjDeviceHandle, iiaPjDevice.IRmiaProjector);
            status.OsdEnable = this._pjDeviceNative.CmdExecute_GetOsdEnable(this._pjDeviceHandle, iiaPjDevice.IRmiaProjector);
            return status;
        }

        public void SetPower(IIAPjDevice iiaPjDevice, bool enable)
        {
            this._pjDeviceNative.PjCmdExecute_SetPower(this._pjDeviceHandle, iiaPjDevice.IRmiaProjector, enable);
        }

        public bool GetShutter(IIAPjDevice iiaPjDevice)
        {
            return this._pjDeviceNative.PjCmdExecute_GetShutter(this._pjDeviceHandle, iiaPjDevice.IRmiaProjector);
        }

        public void SetShutter(IIAPjDevice iiaPjDevice, bool enable)
        {
            this._pjDeviceNative.PjCmdExecute_SetShutter(this._pjDeviceHandle, iiaPjDevice.IRmiaProjector, enable);
        }

        public void SetOsdEnable(IIAPjDevice iiaPjDevice, bool enable)
        {
            this._pjDeviceNative.PjCmdExecute_SetOsdEnable(this._pjDeviceHandle, iiaPjDevice.IRmiaProjector, enable);
        }

        public void LensHome(IIAPjDevice iiaPjDevice)
        {
            this._pjDeviceNative.PjCmdExecute_SetLensHome(this._pjDeviceHandle, iiaPjDevice.IRmiaProjector);
        }

        /// <summary>
        /// Both axes go in one native call; the units and ranges are the native command's own.
        /// </summary>
        public void LensShift(IIAPjDevice iiaPjDevice, int lLensShiftHor, int lLensShiftVer)
        {
            this._pjDeviceNative.PjCmdExecute_SetLensShift(this._pjDeviceHandle, iiaPjDevice.IRmiaProjector, lLensShiftHor, lLensShiftVer);
        }

        public void LensZoom(IIAPjDevice iiaPjDevice, int lLensZoom)
        {
            this._pjDeviceNative.PjCmdExecute_SetLensZoom(this._pjDeviceHandle, iiaPjDevice.IRmiaProjector, lLensZoom);
        }

        public void LensFocus(IIAPjDevice iiaPjDevice, int lLensFocus)
        {
            this._pjDeviceNative.PjCmdExecute_SetLensFocus(this._pjDeviceHandle, iiaPjDevice.IRmiaProjector, lLensFocus);
        }

        public List<IIAPjCmdValueSet> GetTestPatternList(IIAPjDevice iiaPjDevice)
        {
            List<IIAPjCmdValueSet> pcCmdList = new List<IIAPjCmdValueSet>();

            // Two-pass sizing: if the device reports more than 50, the call is repeated with a
            // buffer of the reported size.
            uint unit_giCount = 50;
            IIAPjCmdValueSet[] list = new IIAPjCmdValueSet[unit_giCount];
            uint count = 0;
            // count receives the total number of patterns. For example, with 72 patterns the first
            // call fills 50 and sets count to 72, and the second call uses a 72-entry array.
            this._pjDeviceNative.PjCmdExecute_GetTestPatternList(this._pjDeviceHandle, iiaPjDevice.IRmiaProjector, unit_giCount, list, ref count);
            if (count > unit_giCount)
            {
                unit_giCount = count;
                list = new IIAPjCmdValueSet[unit_giCount];
                this._pjDeviceNative.PjCmdExecute_GetTestPatternList(this._pjDeviceHandle, iiaPjDevice.IRmiaProjector, unit_giCount, list, ref count);
            }

            // Only the first count entries are copied, so unfilled array slots never reach the
            // result.
            for (int i = 0; i < count; i++)
            {
                pcCmdList.Add(list[i]);
            }
            return pcCmdList;
        }

        public IIAPjCmdValueSet GetTestPattern(IIAPjDevice iiaPjDevice)
        {
            IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();
            // valueSet goes by ref and is filled by the native call; a default value set is
            // returned if nothing is written.
            this._pjDeviceNative.PjCmdExecute_GetTestPattern(this._pjDeviceHandle, iiaPjDevice.IRmiaProjector, ref valueSet);
            return valueSet;
        }

        public void SetTestPattern(IIAPjDevice iiaPjDevice, IIAPjCmdValueSet valueSet)
        {
            this._pjDeviceNative.PjCmdExecute_SetTestPattern(this._pjDeviceHandle, iiaPjDevice.IRmiaProjector, ref valueSet);
        }

        public IIAPjCmdValueSet GetGeometoryMode(IIAPjDevice iiaPjDevice)
        {
            IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();
            this._pjDeviceNative.PjCmdExecute_GetGeometoryMode(this._pjDeviceHandle, iiaPjDevice.IRmiaProjector, ref valueSet);
            return valueSet;
        }

        public void SetGeometoryMode(IIAPjDevice iiaPjDevice, IIAPjCmdValueSet valueSet)
        {
            this._pjDeviceNative.PjCmdExecute_SetGeometoryMode(this._pjDeviceHandle, iiaPjDevice.IRmiaProjector, ref valueSet);
        }

        public void SetGeoGridPoint(IIAPjDevice iiaPjDevice, bool isAllPoint, int horCount, int verCount, byte[] pointInfo)
        {
            // The grid counts and pointInfo are passed as given; the byte layout of pointInfo is
            // defined by the native call.
            this._pjDeviceNative.PjCmdExecute_SetGeoGridPoint(this._pjDeviceHandle, iiaPjDevice.IRmiaProjector, isAllPoint, horCount, verCount, pointInfo);
        }

        public void SetDispCursorCameraLink(IIAPjDevice iiaPjDevice, IIAPjCmdValueSet valueSet, IIACameraLinkCursor[] cursor, uint num)
        {
            this._pjDeviceNative.PjCmdExecute_SetDispCursorCameraLink(this._pjDeviceHandle, iiaPjDevice.IRmiaProjector, ref valueSet, cursor, num);
        }

        public void SetPanelOuterFrameCameraLink(IIAPjDevice iiaPjDevice, IIAPjCmdValueSet valueSet)
        {
            this._pjDeviceNative.PjCmdExecute_SetPanelOuterFrameCameraLink(this._pjDeviceHandle, iiaPjDevice.IRmiaProjector, ref valueSet);
        }

        #region カスタムコマンド

        public int IsSupportCommand(IIAPjDevice iiaPjDevice, VisualProtocolTypes protocolTypes, string functionName, string commandName, ref bool support)
        {
            // Returns the native code and writes the answer into support through ref;
            // protocolTypes is passed as its int value.
            return this._pjDeviceNative.PjCmdExecute_IsSupportCommand(this._pjDeviceHandle, iiaPjDevice.IRmiaProjector, (int)protocolTypes, functionName, commandName, ref support);
        }

        public int GetCustomCommand(IIAPjDevice iiaPjDevice, VisualProtocolTypes protocolTypes, string functionName, string commandName, ref IIAPjCmdValueSet valueSet)
        {
            return this._pjDeviceNative.PjCmdExecute_GetCustomCommand(this._pjDeviceHandle, iiaPjDevice.IRmiaProjector, (int)protocolTypes, functionName, commandName, ref valueSet);
        }

        /// <summary>
        /// Returns the native error code; on an error paramValue is empty.
        /// </summary>
        public int GetCustomCommandParamString(IIAPjDevice iiaPjDevice, VisualProtocolTypes protocolTypes, string functionName, string commandName, out string paramValue)
        {
            return this._pjDeviceNative.PjCmdExecute_GetCustomCommandParamString(this._pjDeviceHandle, iiaPjDevice.IRmiaProjector, (int)protocolTypes, functionName, commandName, out paramValue);
        }

        public int SetCustomCommand(IIAPjDevice iiaPjDevice, VisualProtocolTypes protocolTypes, string functionName, string commandName, ref IIAPjCmdValueSet valueSet)
        {
            return this._pjDeviceNative.PjCmdExecute_SetCustomCommand(this._pjDeviceHandle, iiaPjDevice.IRmiaProjector, (int)protocolTypes, functionName, commandName, ref valueSet);
        }

        /// <summary>
        /// Selects one of the command's value sets (the same native call as SetCustomCommand).
        /// </summary>
        public int SetSelectCommand(IIAPjDevice iiaPjDevice, VisualProtocolTypes protocolTypes, string functionName, string commandName, IIAPjCmdValueSet valueSet)
        {
            // valueSet arrives by value and its local copy is passed by ref, so if the native call
            // assigns a new value to the argument, the caller's variable does not see it.
            return SetCustomCommand(iiaPjDevice, protocolTypes, functionName, commandName, ref valueSet);
        }

        public int SetCustomSCommand(IIAPjDevice iiaPjDevice, string command, ref string result)
        {
            return this._pjDeviceNative.PjCmdExecute_SetCustomSCommand(this._pjDeviceHandle, iiaPjDevice.IRmiaProjector, command, ref result);
        }

        public int SetIntValueCommand(IIAPjDevice iiaPjDevice, VisualProtocolTypes protocolTypes, string functionName, string commandName, int valueSetIndex, int intValue)
        {
            // valueSetIndex is widened to UInt64. In the default unchecked context a negative
            // index sign-extends, so -1 becomes 18446744073709551615.
            return this._pjDeviceNative.PjCmdExecute_SetIntValueCommand(this._pjDeviceHandle, iiaPjDevice.IRmiaProjector, (int)protocolTypes, functionName, commandName, (UInt64)valueSetIndex, intValue);
        }

        public int SetStringValueCommand(IIAPjDevice iiaPjDevice, VisualProtocolTypes protocolTypes, string functionName, string commandName, int valueSetIndex, string strValue)
        {
            return this._pjDeviceNative.PjCmdExecute_SetStringValueCommand(this._pjDeviceHandle, iiaPjDevice.IRmiaProjector, (int)protocolTypes, functionName, commandName, (UInt64)valueSetIndex, strValue);
        }

        public List<IIAPjCmdValueSet> GetValueSetList(IIAPjDevice iiaPjDevice, VisualProtocolTypes protocolTypes, string functionName, string commandName)
        {
            List<IIAPjCmdValueSet> valueSetList = new List<IIAPjCmdValueSet>();

            uint unit_giCount = 50;
            IIAPjCmdValueSet[] list = new IIAPjCmdValueSet[unit_giCount];
            uint count = 0;
            // The same two-pass sizing as GetTestPatternList. The first call uses 50 entries, and
            // the second runs only when count reports more.
            this._pjDeviceNative.PjCmdExecute_GetValueSetList(this._pjDeviceHandle, iiaPjDevice.IRmiaProjector, (int)protocolTypes, functionName, commandName, unit_giCount, list, ref count);
            if (count > unit_giCount)
            {
                unit_giCount = count;
                list = new IIAPjCmdValueSet[unit_giCount];
                this._pjDeviceNative.PjCmdExecute_GetValueSetList(this._pjDeviceHandle, iiaPjDevice.IRmiaProjector, (int)protocolTypes, functionName, commandName, unit_giCount, list, ref count);
            }

            for (int i = 0; i < count; i++)
            {
                valueSetList.Add(list[i]);
            }
            return valueSetList;
        }

        public List<IIAPjCmdValueSetOther> GetCustomCommandOther(IIAPjDevice iiaPjDevice, VisualProtocolTypes protocolTypes, string functionName, string commandName)
        {
            List<IIAPjCmdValueSetOther> valueSetList = new List<IIAPjCmdValueSetOther>();

            uint unit_giCount = 50;
            IIAPjCmdValueSetOther[] list = new IIAPjCmdValueSetOther[unit_giCount];
            uint count = 0;
            // Same two-pass read with IIAPjCmdValueSetOther entries, which
            // GetCustomCommandOtherByIndex also uses to learn the current value count.
            this._pjDeviceNative.PjCmdExecute_GetCustomCommandOther(this._pjDeviceHandle, iiaPjDevice.IRmiaProjector, (int)protocolTypes, functionName, commandName, unit_giCount, list, ref count);
            if (count > unit_giCount)
            {
                unit_giCount = count;
                list = new IIAPjCmdValueSetOther[unit_giCount];
                this._pjDeviceNative.PjCmdExecute_GetCustomCommandOther(this._pjDeviceHandle, iiaPjDevice.IRmiaProjector, (int)protocolTypes, functionName, commandName, unit_giCount, list, ref count);
            }

            for (int i = 0; i < count; i++)
            {
                valueSetList.Add(list[i]);
            }
            return valueSetList;
        }

        /// <summary>
        /// Reads the value set at valueSetIndex. The native call writes one value set into a
        /// caller-sized array, so the array is sized by the command's current value count.
        /// </summary>
        public List<IIAPjCmdValueSetOther> GetCustomCommandOtherByIndex(IIAPjDevice iiaPjDevice, VisualProtocolTypes protocolTypes, string functionName, string commandName, int valueSetIndex)
        {
            // Learning the size costs a full GetCustomCommandOther read, which can be two native
            // calls. With 0 values, an empty list comes back without the by-index call.
            int count = GetCustomCommandOther(iiaPjDevice, protocolTypes, functionName, commandName).Count;
            IIAPjCmdValueSetOther[] list = new IIAPjCmdValueSetOther[count];
            if (count > 0)
            {
                this._pjDeviceNative.PjCmdExecute_GetCustomCommandOtherByIndex(this._pjDeviceHandle, iiaPjDevice.IRmiaProjector, (int)protocolTypes, functionName, commandName, valueSetIndex, list);
            }
            // The list always has count entries, as many as the array, whatever the native call
            // wrote into them.
            return new List<IIAPjCmdValueSetOther>(list);
        }

        public void SetCustomCommandOther(IIAPjDevice iiaPjDevice, VisualProtocolTypes protocolTypes, string functionName, string commandName, IIAPjCmdValueSetOther[] valueSetList)
        {
            this._pjDeviceNative.PjCmdExecute_SetCustomCommandOther(this._pjDeviceHandle, iiaPjDevice.IRmiaProjector, (int)protocolTypes, functionName, commandName, valueSetList);
        }

        #endregion

        #region 幾何補正データ・マスクデータ 送信

        public void WriteWarpDataMem(IIAPjDevice iiaPjDevice, PjStorageType storageType, IIAWarpData warpData)
        {
            RmiaWarpSendParam rmiaWarpSendParam = new RmiaWarpSendParam();
            rmiaWarpSendParam.PjStorage = storageType;
            // Fills the native geo-adjust object from the grid first, so
            // warpData.IRmiaGeoAdjustInfo is non-zero when it is sent below.
            SetGeoAdjustInfoFromIIAWarpData(warpData);
            // Sent through the shared sender, which is created on the first send of any kind.
            this._pjDeviceNative.RmiaSettingSender_SendWarpDataMem(this._pjDeviceHandle, this._IRmiaSettingSender, iiaPjDevice.IRmiaProjector, rmiaWarpSendParam, warpData.IRmiaGeoAdjustInfo);
        }

        public void WriteWarpDataRAM(IIAPjDevice iiaPjDevice, PjStorageType storageType, IIAWarpData warpData)
        {
            RmiaWarpSendParam rmiaWarpSendParam = new RmiaWarpSendParam();
            rmiaWarpSendParam.PjStorage = storageType;
            SetGeoAdjustInfoFromIIAWarpData(warpData);
            // Same conversion as the Mem overload; only the native send call differs
            // (SendWarpDataTemp).
            this._pjDeviceNative.RmiaSettingSender_SendWarpDataTemp(this._pjDeviceHandle, this._IRmiaSettingSender, iiaPjDevice.IRmiaProjector, rmiaWarpSendParam, warpData.IRmiaGeoAdjustInfo);
        }

        /// <summary>
        /// 幾何補正データ(.prj)をメモリへ送信. Returns the native result.
        /// </summary>
        public long WriteWarpDataMem(IIAPjDevice iiaPjDevice, PjStorageType storageType, string filePath)
        {
            RmiaWarpSendParam rmiaWarpSendParam = new RmiaWarpSendParam();
            rmiaWarpSendParam.PjStorage = storageType;
            // Sends a file by path without building a geo-adjust object; the native result is
            // returned as long.
            return this._pjDeviceNative.RmiaSettingSender_SendWarpDataMemByPath(this._pjDeviceHandle, this._IRmiaSettingSender, iiaPjDevice.IRmiaProjector, rmiaWarpSendParam, filePath);
        }

        /// <summary>
        /// 幾何補正データ(.prj)をRAMへ送信. Returns the native result.
        /// </summary>
        public long WriteWarpDataRam(IIAPjDevice iiaPjDevice, PjStorageType storageType, string filePath)
        {
            RmiaWarpSendParam rmiaWarpSendParam = new RmiaWarpSendParam();
            rmiaWarpSendParam.PjStorage = storageType;
            return this._pjDeviceNative.RmiaSettingSender_SendWarpDataTempByPath(this._pjDeviceHandle, this._IRmiaSettingSender, iiaPjDevice.IRmiaProjector, rmiaWarpSendParam, filePath);
        }

        /// <summary>
        /// IIAWarpDataからRmiaGeoAdjustInfoへ変換 (as in FmpDeviceControlService)
        /// </summary>
        void SetGeoAdjustInfoFromIIAWarpData(IIAWarpData warpData)
        {
            // The object is created and initialized once per IIAWarpData. Later calls reuse it and
            // overwrite its three screens.
            if (warpData.IRmiaGeoAdjustInfo == IntPtr.Zero)
            {
                warpData.IRmiaGeoAdjustInfo = this._pjDeviceNative.CreateRmiaGeoAdjustInfo(this._pjDeviceHandle);
                this._pjDeviceNative.RmiaGeoAdjustInfo_Initialize(_pjDeviceHandle, warpData.IRmiaGeoAdjustInfo, 0, "");
            }

            // The R grid goes to the RMIA_GEO_CS_MODE_SINGLE screen, and G and B go to their
            // primary-color screens.
            IntPtr otherScreenTagR = this._pjDeviceNative.RmiaGeoAdjustInfo_GetOtherScreen(this._pjDeviceHandle, warpData.IRmiaGeoAdjustInfo, (int)RmiaGeoColorMode.RMIA_GEO_CS_MODE_SINGLE);
            IntPtr otherScreenTagG = this._pjDeviceNative.RmiaGeoAdjustInfo_GetOtherScreen(this._pjDeviceHandle, warpData.IRmiaGeoAdjustInfo, (int)RmiaGeoColorMode.RMIA_GEO_CS_MODE_PRIMALY_G);
            IntPtr otherScreenTagB = this._pjDeviceNative.RmiaGeoAdjustInfo_GetOtherScreen(this._pjDeviceHandle, warpData.IRmiaGeoAdjustInfo, (int)RmiaGeoColorMode.RMIA_GEO_CS_MODE_PRIMALY_B);

            // Each screen is reset before its grid points are written.
            this._pjDeviceNative.RmiaGeoOtherScreenTag_Initialize(_pjDeviceHandle, otherScreenTagR);
            this._pjDeviceNative.RmiaGeoOtherScreenTag_Initialize(_pjDeviceHandle, otherScreenTagG);
            this._pjDeviceNative.RmiaGeoOtherScreenTag_Initialize(_pjDeviceHandle, otherScreenTagB);

            // i runs over rows up to GridSizeVer and j over columns up to GridSizeHor. WarpDataR,
            // WarpDataG and WarpDataB must each be at least that size, or indexing throws an
            // IndexOutOfRangeException. A 17x17 grid makes 289 SetScreenPos calls per color, 867
            // in all.
            for (int i = 0; i < warpData.GridSizeVer; i++)
            {
                for (int j = 0; j < warpData.GridSizeHor; j++)
                {
                    this._pjDeviceNative.RmiaGeoOtherScreenTag_SetScreenPos(this._pjDeviceHandle, otherScreenTagR, i, j, warpData.WarpDataR[i, j]);
                    this._pjDeviceNative.RmiaGeoOtherScreenTag_SetScreenPos(this._pjDeviceHandle, otherScreenTagG, i, j, warpData.WarpDataG[i, j]);
                    this._pjDeviceNative.RmiaGeoOtherScreenTag_SetScreenPos(this._pjDeviceHandle, otherScreenTagB, i, j, warpData.WarpDataB[i, j]);
                }
            }
        }

        /// <summary>
        /// マスク画像(PNG)をファイルから送信
        /// </summary>
        public void WriteMaskDataByPath(IIAPjDevice iiaPjDevice, PjStorageType storageType, string filePath)
        {
            RmiaMaskSendParam rmiaMaskSendParam = new RmiaMaskSendParam();
            rmiaMaskSendParam.PjStorage = storageType;
            this._pjDeviceNative.RmiaSettingSender_SendMaskFrameDataByPath(this._pjDeviceHandle, this._IRmiaSettingSender, iiaPjDevice.IRmiaProjector, rmiaMaskSendParam, filePath);
        }

        /// <summary>
        /// ラインマスクの送信. Each entry of the list is one mask line, in index order.
        /// </summary>
        public void SendMaskLine(IIAPjDevice iiaPjDevice, PjStorageType storageType, List<IIALineMaskInfo> list, bool isAvailableLineMask, bool isLineInvertON)
        {
            // A mask-line object that lives only for this method: it is created, initialized,
            // filled, sent and then removed.
            IntPtr pIRmiaGeoMaskLine = this._pjDeviceNative.CreateRmiaGeoMaskLine(this._pjDeviceHandle);
            this._pjDeviceNative.RmiaGeoMaskLine_Initialize(this._pjDeviceHandle, pIRmiaGeoMaskLine, 0, "");
            // Only the line-mask enable and line-invert flags come from the arguments; the two
            // bitmap-mask flags are sent as false. The order matches GetMaskFuncInfo in
            // ReadMaskData.
            this._pjDeviceNative.RmiaGeoMaskLine_SetMaskFuncInfo(this._pjDeviceHandle, pIRmiaGeoMaskLine, false, isAvailableLineMask, false, isLineInvertON);

            for (int i = 0; i < list.Count; i++)
            {
                this._pjDeviceNative.RmiaGeoMaskLine_SetLineInfo(this._pjDeviceHandle, pIRmiaGeoMaskLine, i, list[i].isAvailable ? 1 : 0, list[i].StartPos, list[i].EndPos);
            }

            RmiaMaskSendParam rmiaMaskSendParam = new RmiaMaskSendParam();
            rmiaMaskSendParam.PjStorage = storageType;
            this._pjDeviceNative.RmiaSettingSender_SendMaskLineData(this._pjDeviceHandle, this._IRmiaSettingSender, iiaPjDevice.IRmiaProjector, rmiaMaskSendParam, pIRmiaGeoMaskLine);
            this._pjDeviceNative.RemoveRmiaGeoMaskLine(this._pjDeviceHandle, pIRmiaGeoMaskLine);
        }

        /// <summary>
        /// マスクデータ読出し (as in FmpDeviceControlService)
        /// </summary>
        public IIAMaskData ReadMaskData(IIAPjDevice iiaPjDevice, PjStorageType storageType)
        {
            IIAMaskData maskData = new IIAMaskData();

            // This mask-line object is not removed here: it goes out in maskData.IRmiaGeoMaskLine,
            // so it outlives the call.
            IntPtr pIRmiaGeoMaskLine = this._pjDeviceNative.CreateRmiaGeoMaskLine(this._pjDeviceHandle);
            RmiaMaskReadParam rmiaMaskReadParam = new RmiaMaskReadParam();
            rmiaMaskReadParam.PjStorage = storageType;
            this._pjDeviceNative.RmiaGeoMaskLine_Initialize(this._pjDeviceHandle, pIRmiaGeoMaskLine, 0, "");
            // The reader fills the line data from the storage named in rmiaMaskReadParam.
            this._pjDeviceNative.RmiaSettingReader_ReadMaskLineData(this._pjDeviceHandle, this._IRmiaSettingReader, iiaPjDevice.IRmiaProjector, rmiaMaskReadParam, pIRmiaGeoMaskLine);
            maskData.IRmiaGeoMaskLine = pIRmiaGeoMaskLine;

            RmiaUnitSize frameSize = new RmiaUnitSize();
            this._pjDeviceNative.RmiaGeoMaskLine_GetFrameSize(this._pjDeviceHandle, pIRmiaGeoMaskLine, ref frameSize);
            maskData.FrameSizeHor = frameSize.HorSize;
            maskData.FrameSizeVer = frameSize.VerSize;

            Boolean availableBitmap = false;
            Boolean availableLine = false;
            Boolean bitmapInvertON = false;
            Boolean LineInvertON = false;
            this._pjDeviceNative.RmiaGeoMaskLine_GetMaskFuncInfo(this._pjDeviceHandle, pIRmiaGeoMaskLine, ref availableBitmap, ref availableLine, ref bitmapInvertON, ref LineInvertON);
            maskData.IsAvailableBitmapMask = availableBitmap;
            maskData.IsAvailableLineMask = availableLine;
            maskData.IsBitmapInvertON = bitmapInvertON;
            maskData.IsLineInvertON = LineInvertON;

            // The device has four mask lines.
            for (int i = 0; i < 4; i++)
            {
                Boolean isAvailable = false;
                RmiaPosition2D startPos = new RmiaPosition2D();
                RmiaPosition2D endPos = new RmiaPosition2D();
                // Each line's enable flag and end points come back through ref into fresh locals,
                // so each line is read into values of its own.
                this._pjDeviceNative.RmiaGeoMaskLine_GetLineInfo(this._pjDeviceHandle, pIRmiaGeoMaskLine, i, ref isAvailable, ref startPos, ref endPos);
                IIALineMaskInfo iiaLineMaskInfo = new IIALineMaskInfo();
                iiaLineMaskInfo.isAvailable = isAvailable;
                iiaLineMaskInfo.StartPos = startPos;
                iiaLineMaskInfo.EndPos = endPos;
                maskData.LineMaskList.Add(iiaLineMaskInfo);
            }

            // The frame object is likewise kept in the result instead of being removed.
            IntPtr pIRmiaGeoMaskFrame = this._pjDeviceNative.CreateRmiaGeoMaskFrame(this._pjDeviceHandle);
            this._pjDeviceNative.RmiaGeoMaskFrame_Initialize(this._pjDeviceHandle, pIRmiaGeoMaskFrame, 0, "");
            // The same read parameter, and so the same storage, is used here as for the line data;
            // this call takes it by ref.
            this._pjDeviceNative.RmiaSettingReader_ReadMaskFrameData(this._pjDeviceHandle, this._IRmiaSettingReader, iiaPjDevice.IRmiaProjector, ref rmiaMaskReadParam, pIRmiaGeoMaskFrame);
            maskData.IRmiaGeoMaskFrame = pIRmiaGeoMaskFrame;

            // Two-step read: the size first, then the frame bytes into a buffer of that size.
            RmiaUnitSize unitSize = new RmiaUnitSize();
            int length = 0;
            this._pjDeviceNative.RmiaGeoMaskFrame_GetMaskFrameDataSize(this._pjDeviceHandle, pIRmiaGeoMaskFrame, ref unitSize, ref length);
            // length bytes of unmanaged memory are reserved, and the finally block frees them even
            // if AccessMaskInfo or Marshal.Copy throws.
            IntPtr maskFrameData = Marshal.AllocHGlobal(length);
            try
            {
                // length is the buffer size going in and the byte count coming out, so data is cut
                // to the size the native side reports.
                this._pjDeviceNative.RmiaGeoMaskFrame_AccessMaskInfo(this._pjDeviceHandle, pIRmiaGeoMaskFrame, ref unitSize, maskFrameData, length, ref length);
                byte[] data = new byte[length];
                Marshal.Copy(maskFrameData, data, 0, length);
                // The bytes are appended to the fresh object's list, so it holds only this frame.
                maskData.MaskFrameData.AddRange(data);
            }
            finally
            {
                Marshal.FreeHGlobal(maskFrameData);
            }

            return maskData;
        }

        /// <summary>
        /// プロジェクターから.prjファイルをダウンロード
        /// </summary>
        public void DownloadPrjFile(IIAPjDevice iiaPjDevice, PjStorageType geoType, PjStorageType maskType, string filePath)
        {
            // Warp and mask storages are chosen separately, each in its own parameter structure,
            // and the download goes to filePath through the reader.
            RmiaWarpSendParam warpParam = new RmiaWarpSendParam();
            warpParam.PjStorage = geoType;
            RmiaMaskSendParam maskParam = new RmiaMaskSendParam();
            maskParam.PjStorage = maskType;
            this._pjDeviceNative.RmiaSettingReader_DownloadPrjFile(this._pjDeviceHandle, this._IRmiaSettingReader, iiaPjDevice.IRmiaProjector, warpParam, maskParam, filePath);
        }

        public void DownloadPrjFileForFreeShape(IIAPjDevice iiaPjDevice, PjStorageType geoType, PjStorageType maskType, string filePath)
        {
            RmiaWarpSendParam warpParam = new RmiaWarpSendParam();
            warpParam.PjStorage = geoType;
            RmiaMaskSendParam maskParam = new RmiaMaskSendParam();
            maskParam.PjStorage = maskType;
            // The same parameters as DownloadPrjFile, passed to the free-shape download call.
            this._pjDeviceNative.RmiaSettingReader_DownloadPrjFileForFreeShape(this._pjDeviceHandle, this._IRmiaSettingReader, iiaPjDevice.IRmiaProjector, warpParam, maskParam, filePath);
        }

        #endregion

        #region エッジブレンディング・ブラックレベル・カラー

        /// <summary>
        /// エッジブレンディングデータ(.prj)の送信
        /// </summary>
        public void WriteEdgeBlendData(IIAPjDevice iiaPjDevice, string filePath, bool isColorEnable)
        {
            // isColorEnable is passed on with the file.
            this._pjDeviceNative.RmiaSettingSender_SendEdgeBlendingDataByPath(this._pjDeviceHandle, this._IRmiaSettingSender, iiaPjDevice.IRmiaProjector, filePath, isColorEnable);
        }

        public void SendEdgeBlendingSaveData(IIAPjDevice iiaPjDevice)
        {
            this._pjDeviceNative.RmiaSettingSender_SendEdgeBlendingSaveData(this._pjDeviceHandle, this._IRmiaSettingSender, iiaPjDevice.IRmiaProjector);
        }

        public void SendEdgeBlendingUserGamma(IIAPjDevice iiaPjDevice, int gamma)
        {
            this._pjDeviceNative.RmiaSettingSender_SendEdgeBlendingUserGamma(this._pjDeviceHandle, this._IRmiaSettingSender, iiaPjDevice.IRmiaProjector, gamma);
        }

        public void GetEdgeBlendingUserGamma(IIAPjDevice iiaPjDevice, ref int gamma)
        {
            this._pjDeviceNative.RmiaSettingSender_GetEdgeBlendingUserGamma(this._pjDeviceHandle, this._IRmiaSettingSender, iiaPjDevice.IRmiaProjector, ref gamma);
        }

        public void SendEdgeBlendingBLKData(IIAPjDevice iiaPjDevice, IntPtr pIRmiaGeoBlackLevelInfo, bool isBlackflag)
        {
            this._pjDeviceNative.RmiaSettingSender_SendEdgeBlendingBLKData(this._pjDeviceHandle, this._IRmiaSettingSender, iiaPjDevice.IRmiaProjector, pIRmiaGeoBlackLevelInfo, isBlackflag);
        }

        public void SendEBBLAllManualData(IIAPjDevice iiaPjDevice, uint type, RmiaGeoEBBLMaunalTag tag)
        {
            // type goes first in this native call, ahead of the library handle.
            this._pjDeviceNative.RmiaSettingSender_SendEBBLAllDataManual(type, this._pjDeviceHandle, this._IRmiaSettingSender, iiaPjDevice.IRmiaProjector, tag);
        }

        public RmiaGeoEBBLMaunalTag ReadEdgeBlendAllDataManual(uint type, IIAPjDevice iiaPjDevice)
        {
            RmiaGeoEBBLMaunalTag tag = new RmiaGeoEBBLMaunalTag();
            // The tag is filled through ref and returned by value.
            this._pjDeviceNative.RmiaSettingReader_ReadEBBLAllDataManual(type, this._pjDeviceHandle, this._IRmiaSettingReader, iiaPjDevice.IRmiaProjector, ref tag);
            return tag;
        }

        /// <summary>
        /// Writes the edge-blend tags into a black level info object. type is accepted but not
        /// passed on: the native call has no such argument.
        /// </summary>
        public void SetEdgeBlendInfo(IntPtr pIRmiaGeoBlackLevelInfo, ref RmiaGeoEdgeBlendSettingTag pEBSettingTag, ref RmiaGeoEdgeBlendLocationTag pEBLocationTag, ref RmiaGeoEdgeBlendBrightInsideTag pEBBrightInsideTag, ref RmiaGeoEdgeBlendBrightOutsideTag pEBBrightOutsideTag, int type)
        {
            this._pjDeviceNative.RmiaGeoBlackLevelInfo_SetEdgeBlendInfo(this._pjDeviceHandle, pIRmiaGeoBlackLevelInfo, ref pEBSettingTag, ref pEBLocationTag, ref pEBBrightInsideTag, ref pEBBrightOutsideTag);
        }

        /// <summary>
        /// Writes the black level location tag into a black level info object. type is accepted
        /// but not passed on.
        /// </summary>
        public void SetGeoBlackLevelInfo(IntPtr pIRmiaGeoBlackLevelInfo, ref RmiaGeoBlackLevelLocationTag pBLLocationTag, int type)
        {
            this._pjDeviceNative.RmiaGeoBlackLevelInfo_SetGeoBlackLevelInfo(this._pjDeviceHandle, pIRmiaGeoBlackLevelInfo, ref pBLLocationTag);
        }

        /// <summary>
        /// ブラックレベルデータ読出し (as in FmpDeviceControlService)
        /// </summary>
        public IIABlackLevelData ReadBlackLevelData(IIAPjDevice iiaPjDevice)
        {
            // Created, initialized and filled from the projector through the reader. It is not
            // removed here, because ReadBlackLevelDataBuffer returns it inside the result.
            IntPtr pIRmiaGeoBlackLevelInfo = this._pjDeviceNative.CreateRmiaGeoBlackLevelInfo(this._pjDeviceHandle);
            this._pjDeviceNative.RmiaGeoBlackLevelInfo_Initialize(this._pjDeviceHandle, pIRmiaGeoBlackLevelInfo, 0, "");
            this._pjDeviceNative.RmiaSettingReader_ReadEdgeBlendingBLKData(this._pjDeviceHandle, this._IRmiaSettingReader, iiaPjDevice.IRmiaProjector, pIRmiaGeoBlackLevelInfo);
            return ReadBlackLevelDataBuffer(pIRmiaGeoBlackLevelInfo);
        }

        /// <summary>
        /// Reads the tags of a black level info object that is already filled.
        /// </summary>
        public IIABlackLevelData ReadBlackLevelDataBuffer(IntPtr pIRmiaGeoBlackLevelInfo)
        {
            IIABlackLevelData blData = new IIABlackLevelData();
            // Keeps the native object so the caller can later pass it to SendEdgeBlendingBLKData
            // or serialize it.
            blData.IRmiaGeoBlackLevelInfo = pIRmiaGeoBlackLevelInfo;

            RmiaGeoEdgeBlendSettingTag giSettingTag = new RmiaGeoEdgeBlendSettingTag();
            RmiaGeoEdgeBlendLocationTag eBLocationTag = new RmiaGeoEdgeBlendLocationTag();
            RmiaGeoEdgeBlendBrightInsideTag eBBrightInsideTag = new RmiaGeoEdgeBlendBrightInsideTag();
            RmiaGeoEdgeBlendBrightOutsideTag eBBrightOutsideTag = new RmiaGeoEdgeBlendBrightOutsideTag();
            // One native call fills all four edge-blend tags; the black level location is a second
            // call.
            this._pjDeviceNative.RmiaGeoBlackLevelInfo_GetEdgeBlendInfo(this._pjDeviceHandle, pIRmiaGeoBlackLevelInfo, ref giSettingTag, ref eBLocationTag, ref eBBrightInsideTag, ref eBBrightOutsideTag);
            blData.EBSettingTag = giSettingTag;
            blData.EBLocationTag = eBLocationTag;
            blData.EBBrightInsideTag = eBBrightInsideTag;
            blData.EBBrightOutsideTag = eBBrightOutsideTag;

            RmiaGeoBlackLevelLocationTag blLocationTag = new RmiaGeoBlackLevelLocationTag();
            this._pjDeviceNative.RmiaGeoBlackLevelInfo_GetGeoBlackLevelInfo(this._pjDeviceHandle, pIRmiaGeoBlackLevelInfo, ref blLocationTag);
            blData.BLLocationTag = blLocationTag;

            return blData;
        }

        /// <summary>
        /// Serialises a black level info object into sFileData; iWriteSize receives the bytes written.
        /// </summary>
        public void ReadBlackLevelDataBuffer(IntPtr pIRmiaGeoBlackLevelInfo, ref byte[] sFileData, uint iDataSize, ref uint iWriteSize)
        {
            // The caller allocates sFileData and gives its size in iDataSize.
            this._pjDeviceNative.RmiaGeoBlackLevelInfo_Serialize(this._pjDeviceHandle, pIRmiaGeoBlackLevelInfo, ref sFileData, iDataSize, ref iWriteSize);
        }

        public void DeSerializeBlackLevelDataBuffer(IntPtr pIRmiaGeoBlackLevelInfo, byte[] sFileData, int iDataSize)
        {
            this._pjDeviceNative.RmiaGeoBlackLevelInfo_DeSerialize(this._pjDeviceHandle, pIRmiaGeoBlackLevelInfo, sFileData, iDataSize);
        }

        /// <summary>
        /// カラーデータ読出し; the color info is initialised with the projector number and name.
        /// </summary>
        public IIAColorData ReadColorData(IIAPjDevice iiaPjDevice, int pjNum, string name)
        {
            IIAColorData colorData = new IIAColorData();

            IntPtr pIRmiaGeoColorInfo = this._pjDeviceNative.CreateRmiaGeoColorInfo(this._pjDeviceHandle);
            // pjNum and name initialize the object; SetColorData uses 0 and an empty string
            // instead.
            this._pjDeviceNative.RmiaGeoColorInfo_Initialize(this._pjDeviceHandle, pIRmiaGeoColorInfo, pjNum, name);
            this._pjDeviceNative.RmiaSettingReader_ReadColorData(this._pjDeviceHandle, this._IRmiaSettingReader, iiaPjDevice.IRmiaProjector, pIRmiaGeoColorInfo);
            // The color object goes to the caller in the result, for example for
            // SerializeColorData or WriteColorData.
            colorData.IRmiaGeoColorInfo = pIRmiaGeoColorInfo;

            RmiaGeoColorMatchingTag colorMatchingTag = new RmiaGeoColorMatchingTag();
            this._pjDeviceNative.RmiaGeoColorInfo_GetColorMatching(this._pjDeviceHandle, pIRmiaGeoColorInfo, ref colorMatchingTag);
            colorData.ColorMatchingTag = colorMatchingTag;

            return colorData;
        }

        /// <summary>
        /// カラーマッチングの設定と送信
        /// </summary>
        public void SetColorData(IIAPjDevice iiaPjDevice, RmiaGeoColorMatchingTag colorMatchingTag)
        {
            // A color object that lives only for this method: it is created, initialized, given
            // the tag, sent and finalized in this order.
            IntPtr pIRmiaGeoColorInfo = this._pjDeviceNative.CreateRmiaGeoColorInfo(this._pjDeviceHandle);
            this._pjDeviceNative.RmiaGeoColorInfo_Initialize(this._pjDeviceHandle, pIRmiaGeoColorInfo, 0, "");
            this._pjDeviceNative.RmiaGeoColorInfo_SetColorMatching(this._pjDeviceHandle, pIRmiaGeoColorInfo, colorMatchingTag);
            this._pjDeviceNative.RmiaSettingSender_SendColorData(this._pjDeviceHandle, this._IRmiaSettingSender, iiaPjDevice.IRmiaProjector, pIRmiaGeoColorInfo);
            this._pjDeviceNative.RmiaGeoColorInfo_Finalize(this._pjDeviceHandle, pIRmiaGeoColorInfo);
        }

        public void WriteColorData(IIAPjDevice iiaPjDevice, IntPtr pIRmiaGeoColorInfo)
        {
            // Sends an object that the caller has already built, such as one from ReadColorData or
            // DeSerializeColorData.
            this._pjDeviceNative.RmiaSettingSender_SendColorData(this._pjDeviceHandle, this._IRmiaSettingSender, iiaPjDevice.IRmiaProjector, pIRmiaGeoColorInfo);
        }

        public void SerializeColorData(IntPtr pIRmiaGeoColorInfo, ref byte[] sFileData, uint iDataSize, ref uint iWriteSize)
        {
            this._pjDeviceNative.RmiaGeoColorInfo_Serialize(this._pjDeviceHandle, pIRmiaGeoColorInfo, ref sFileData, iDataSize, ref iWriteSize);
        }

        public void DeSerializeColorData(IntPtr pIRmiaGeoColorInfo, byte[] sFileData, uint iDataSize)
        {
            this._pjDeviceNative.RmiaGeoColorInfo_DeSerialize(this._pjDeviceHandle, pIRmiaGeoColorInfo, sFileData, iDataSize);
        }

        public void ReadUniformityFCDataArray(IIAPjDevice iiaPjDevice, uint level, ref uint horSize, ref uint verSize, RmiaColorFloatRGB[] pColorRGB)
        {
            // horSize and verSize come back through ref, and pColorRGB is the caller's array for
            // the color values.
            this._pjDeviceNative.RmiaSettingReader_ReadUniformityFCDataArray(this._pjDeviceHandle, this._IRmiaSettingReader, iiaPjDevice.IRmiaProjector, level, ref horSize, ref verSize, pColorRGB);
        }

        public void SendUniformityFCDataArray(IIAPjDevice iiaPjDevice, RmiaUniformitySendParam flexibleParam, RmiaRect changeArea, RmiaColorFloatRGB[] pColorRGB)
        {
            this._pjDeviceNative.RmiaSettingSender_SendUniformityFCDataArray(this._pjDeviceHandle, this._IRmiaSettingSender, iiaPjDevice.IRmiaProjector, flexibleParam, changeArea, pColorRGB);
        }

        /// <summary>
        /// プロジェクターレイアウト(V x H x S)の設定
        /// </summary>
        public void SetProjectorLayout(IIAAutoScreenProject autoScreenProject)
        {
            IIAProjectorLayout layout = autoScreenProject.ProjectorLayout;
            // The layout goes to the shared sender as vertical count, horizontal count and stack
            // count; no projector handle is involved.
            this._pjDeviceNative.RmiaSettingSender_SetLayout(this._pjDeviceHandle, this._IRmiaSettingSender, layout.VerNum, layout.HorNum, layout.StackNum);
        }

        #endregion

        #region CGI (user test pattern, free shape, masking marker)

        public void PjCgiExecutor_SendUserTestPattern(IIAPjDevice iiaPjDevice, byte[] phImageData, int dwImageSize, int dwType)
        {
            // The image size and type are cast to unsigned; in the default unchecked context a
            // negative size wraps to a large value.
            this._pjDeviceNative.PjCgiExecutor_SendUserTestPattern(this._pjDeviceHandle, iiaPjDevice.IRmiaProjector, phImageData, (uint)dwImageSize, (UInt32)dwType);
        }

        /// <summary>
        /// Free-shape data upload to slot target. Black level data is three images (R, G, B);
        /// edge-blend data is the first image of the content.
        /// </summary>
        public void UploadFreeShapeData(IIAPjDevice iiaPjDevice, IIAFmpCgiContent content, int target, FmpCgiDataTypes dataType)
        {
            List<IIAFmpCgiData> list = content.FmpCgiDataList;
            // Only FOURCC_FREESHAPE_R_NODE selects the black-level upload. It needs three entries
            // in FmpCgiDataList, or list[2] throws an ArgumentOutOfRangeException. Any other type
            // sends list[0].
            if (dataType == FmpCgiDataTypes.FOURCC_FREESHAPE_R_NODE)
            {
                this._pjDeviceNative.PjCgiExecutor_SendFreeShapeBlackLevelData(this._pjDeviceHandle, iiaPjDevice.IRmiaProjector,
                    list[0].Data, (UInt32)list[0].Data.Length, list[1].Data, (UInt32)list[1].Data.Length, list[2].Data, (UInt32)list[2].Data.Length, (UInt32)target);
            }
            else
            {
                this._pjDeviceNative.PjCgiExecutor_SendFreeShapeEdgeblengingData(this._pjDeviceHandle, iiaPjDevice.IRmiaProjector, list[0].Data, (UInt32)list[0].Data.Length, (UInt32)target);
            }
        }

        /// <summary>
        /// Free-shape data download from slot target, in the same layout as UploadFreeShapeData.
        /// Each image is read into a buffer of 170 MB (as FmpDeviceControlService.Download) and cut
        /// to the size the device reports.
        /// </summary>
        public IIAFmpCgiContent DownloadFreeShapeData(IIAPjDevice iiaPjDevice, int target, FmpCgiDataTypes dataType)
        {
            IIAFmpCgiContent content = new IIAFmpCgiContent();
            // 178257920 bytes is 170 × 1024 × 1024. The black-level branch allocates three such
            // arrays, about 510 MB in all, before AddCgiData copies out the reported sizes.
            UInt32 bufferSize = 178257920;

            if (dataType == FmpCgiDataTypes.FOURCC_FREESHAPE_R_NODE)
            {
                byte[] r = new byte[bufferSize], g = new byte[bufferSize], b = new byte[bufferSize];
                UInt32 sizeR = 0, sizeG = 0, sizeB = 0;
                // Here bufferSize goes before the buffers; in the edge-blend receive below it
                // follows the buffer.
                this._pjDeviceNative.PjCgiExecutor_RecvFreeShapeBlackLevelData(this._pjDeviceHandle, iiaPjDevice.IRmiaProjector, (UInt32)target, bufferSize, r, ref sizeR, g, ref sizeG, b, ref sizeB);
                AddCgiData(content, dataType, r, sizeR);
                AddCgiData(content, dataType, g, sizeG);
                AddCgiData(content, dataType, b, sizeB);
            }
            else
            {
                byte[] data = new byte[bufferSize];
                UInt32 size = 0;
                this._pjDeviceNative.PjCgiExecutor_RecvFreeShapeEdgeblengingData(this._pjDeviceHandle, iiaPjDevice.IRmiaProjector, (UInt32)target, data, bufferSize, ref size);
                AddCgiData(content, dataType, data, size);
            }
            return content;
        }

        /// <summary>
        /// Copies only the first size bytes into a new array, so a size of 0 still adds an empty
        /// item. A size above the buffer length makes Array.Copy throw an ArgumentException.
        /// </summary>
        private static void AddCgiData(IIAFmpCgiContent content, FmpCgiDataTypes dataType, byte[] buffer, UInt32 size)
        {
            IIAFmpCgiData item = new IIAFmpCgiData();
            item.DataType = dataType;
            item.Data = new byte[size];
            Array.Copy(buffer, item.Data, size);
            content.FmpCgiDataList.Add(item);
        }

        /// <summary>
        /// マスキングマーカーの送信 (the first image of the content)
        /// </summary>
        public void SendMakingMarkerData(IIAPjDevice iiaPjDevice, IIAFmpCgiContent content)
        {
            // Needs at least one entry in FmpCgiDataList; that entry's whole array is sent with
            // its length.
            byte[] data = content.FmpCgiDataList[0].Data;
            this._pjDeviceNative.PjCgiExecutor_SendMaskMarkerData(this._pjDeviceHandle, iiaPjDevice.IRmiaProjector, data, (UInt32)data.Length);
        }

        /// <summary>
        /// Called for units whose activation state is not active. No activation code is made
        /// here: nothing is sent and -1 is returned.
        /// </summary>
        public int ForceActivationUK20(IIAPjDevice iiaPjDevice, string modelName, string serialNo)
        {
            return -1;
        }

        #endregion

        #endregion
    }
}
