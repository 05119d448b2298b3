/*
 * Wraps an FMP native library for device operations. Each instance builds its own native wrapper,
 * but all instances share one static library handle, guarded by a lock and a reference count. The
 * constructor initializes the library, stores the handle in the shared field, copies it into
 * FmpDeviceControlService and increments the count. Dispose decrements the count and finishes the
 * library only when it reaches zero. The device methods pass the shared handle straight to the
 * native calls, so they work only between construction and Dispose of the instance used.
 */
using System;
using LorviZa.Service;


namespace IIAService.Service
{
    public class CMSDeviceService
    {
        // FMPライブラリ、デバイス制御操作ハンドル
        private IIAFmpDeviceNative _fmpDeviceNative=null;
        /// <summary>
        /// Static and public: a second constructor call or Dispose of the last instance changes the
        /// handle all instances use.
        /// </summary>
        public static IntPtr _fmpDeviceHandle;
        /// <summary>
        /// Number of constructed, not yet disposed instances; it is read and changed only under
        /// _handleLock.
        /// </summary>
        private static int _instanceCount;
        private static readonly object _handleLock = new object();

        public CMSDeviceService()
        {
            _fmpDeviceNative = new IIAFmpDeviceNative();
            lock (_handleLock)
            {
                _fmpDeviceHandle = _fmpDeviceNative.InitLibrary();
                // The copy is made inside the lock, so it always matches the handle just stored in
                // the shared field.
                FmpDeviceControlService.CMSDeviceServicefmpDeviceHandle = _fmpDeviceHandle;
                _instanceCount++;
            }
        }
        public void Dispose()
        {
            // After the last instance is disposed, both the shared static handle and the copy in
            // FmpDeviceControlService are stale until another instance is constructed.
            lock (_handleLock)
            {
                _instanceCount--;
                // Example: two instances constructed gives a count of 2; the first Dispose leaves
                // 1 and keeps the library, and the second reaches 0 and finishes the current
                // handle.
                if (_instanceCount == 0)
                {
                    _fmpDeviceNative.FinishLibrary(_fmpDeviceHandle);
                    _fmpDeviceHandle = IntPtr.Zero;
                }
            }
            // After this, calling any device method on this instance throws
            // NullReferenceException, even while other instances keep the library alive.
            _fmpDeviceNative =null;
        }

        #region Device Relation

        /// <summary>
        /// デバイスの機器情報を取得
        /// </summary>
        public ResResult ConfirmDeviceinformation(string ip, ushort port, string user, string password, ref VisualDeviceInfo visualDeviceInfo)
        {
            // rst and visualDeviceInfo are both filled by the native call through ref; the method
            // returns rst as the native call left it.
            ResResult rst = new ResResult();
            FmpInfo fmpInfo = new FmpInfo();
            fmpInfo.szIpAddress = ip;
            fmpInfo.wPortNo = port;
            fmpInfo.szUserName = user;
            fmpInfo.szPassword = password;
            _fmpDeviceNative.FmpDevice_GetDeviceInfoByAddress(_fmpDeviceHandle, fmpInfo, ref rst, ref visualDeviceInfo);
            return rst;
        }

        /// <summary>
        /// CMSサーバーで登録されているデバイスのリストを読み込む
        /// </summary>
        public void GetDeviceListFromDRServer(ref uint deviceCount, DeviceParam[] deviceParams)
        {
            // deviceParams must be allocated by the caller; deviceCount is passed by ref, so the
            // native call can change it.
            _fmpDeviceNative.FmpDR_GetDeviceList(_fmpDeviceHandle, ref deviceCount, deviceParams);
        }

        /// <summary>
        /// デバイスサーバーに接続
        /// </summary>
        public void ConnectToDRServer(FmpDRInfo fmpDRInfo, DRCommandCallBack m_drCommandCallBack,
                                                   DRResponseCallBack m_drResponseCallBack,
                                                   DRStatusCallBack m_drStatusCallBack,
                                                   DRTransferCallBack m_drTransferCallBack,
                                                   DRConnectStatusCallBack m_drConnectStatusCallBack)
        {
            // The method returns no status, so any outcome of the connection reaches the caller
            // through the five callbacks.
            _fmpDeviceNative.FmpDR_ConnectToServer(_fmpDeviceHandle, fmpDRInfo,
                                                        m_drCommandCallBack,
                                                        m_drResponseCallBack,
                                                        m_drStatusCallBack,
                                                        m_drTransferCallBack,
                                                        m_drConnectStatusCallBack);
        }

        #endregion
    }
}
