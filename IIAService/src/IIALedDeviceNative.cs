/*
 * Exposes a native LED device library to managed code: each public method forwards its arguments
 * unchanged to one cdecl import from IIALedDevice.dll and returns that import's result. The class
 * keeps no state, so callers hold every handle as an IntPtr. InitLibrary yields the library handle
 * that every other method takes first. CreateLedManagerSync and CreateLedHub yield the handles
 * that the manager and hub methods take second. Search and detected-hub lookups go through a
 * manager handle, while pin counts and pin states are read and written through a hub handle;
 * handle lifetimes are left to the caller.
 */
using System;

namespace LorviZa.Service
{
    /// <summary>
    /// The methods use no instance fields, so any number of instances behave alike and each call
    /// goes straight to the native library.
    /// </summary>
    public class IIALedDeviceNative
    {
        #region DLL Import
        /// <summary>
        /// CallingConvention.Cdecl must match how the native exports were built, because a mismatch
        /// cleans the stack wrongly on every call. The DLL is loaded on the first call to any
        /// import, so a missing DLL or entry point shows up then as DllNotFoundException or
        /// EntryPointNotFoundException, not when the class is constructed.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("IIALedDevice.dll", EntryPoint = "iialedInitLibrary", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        static extern System.IntPtr iialedInitLibrary();

        [System.Runtime.InteropServices.DllImport("IIALedDevice.dll", EntryPoint = "iialedFinishLibrary", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        static extern void iialedFinishLibrary(System.IntPtr phLedDeviceLib);

        [System.Runtime.InteropServices.DllImport("IIALedDevice.dll", EntryPoint = "iialedCreateLedManagerSync", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        static extern System.IntPtr iialedCreateLedManagerSync(System.IntPtr phLedDeviceLib);

        [System.Runtime.InteropServices.DllImport("IIALedDevice.dll", EntryPoint = "iialedReleaseLedManagerSync", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        static extern void iialedReleaseLedManagerSync(System.IntPtr phLedDeviceLib, System.IntPtr phLedManagerSync);

        [System.Runtime.InteropServices.DllImport("IIALedDevice.dll", EntryPoint = "iialedLedManagerSync_Initialize", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        static extern void iialedLedManagerSync_Initialize(System.IntPtr phLedDeviceLib, System.IntPtr phLedManagerSync);

        [System.Runtime.InteropServices.DllImport("IIALedDevice.dll", EntryPoint = "iialedLedManagerSync_SearchLedHub", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        static extern int iialedLedManagerSync_SearchLedHub(System.IntPtr phLedDeviceLib, System.IntPtr phLedManagerSync, LedMgrSearchParam pSearchParam);

        [System.Runtime.InteropServices.DllImport("IIALedDevice.dll", EntryPoint = "iialedLedManagerSync_GetDetectedLedHub", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        static extern System.IntPtr iialedLedManagerSync_GetDetectedLedHub(System.IntPtr phLedDeviceLib, System.IntPtr phLedManagerSync, int dwIdx);

        [System.Runtime.InteropServices.DllImport("IIALedDevice.dll", EntryPoint = "iialedLedManagerSync_Finalize", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        static extern void iialedLedManagerSync_Finalize(System.IntPtr phLedDeviceLib, System.IntPtr phLedManagerSync);

        [System.Runtime.InteropServices.DllImport("IIALedDevice.dll", EntryPoint = "iialedCreateLedHub", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        static extern System.IntPtr iialedCreateLedHub(System.IntPtr phLedDeviceLib);

        [System.Runtime.InteropServices.DllImport("IIALedDevice.dll", EntryPoint = "iialedReleaseLedHub", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        static extern void iialedReleaseLedHub(System.IntPtr phLedDeviceLib, System.IntPtr phLedHub);

        [System.Runtime.InteropServices.DllImport("IIALedDevice.dll", EntryPoint = "iialedLedHub_Initialize", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        static extern void iialedLedHub_Initialize(System.IntPtr phLedDeviceLib, System.IntPtr phLedHub);

        [System.Runtime.InteropServices.DllImport("IIALedDevice.dll", EntryPoint = "iialedLedHub_Connect", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        static extern bool iialedLedHub_Connect(System.IntPtr phLedDeviceLib, System.IntPtr phLedHub, LedConnectParam pConnectParam);

        [System.Runtime.InteropServices.DllImport("IIALedDevice.dll", EntryPoint = "iialedLedHub_GetConnectParam", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        static extern void iialedLedHub_GetConnectParam(System.IntPtr phLedDeviceLib, System.IntPtr phLedHub, ref LedConnectParam pConnectParam);

        [System.Runtime.InteropServices.DllImport("IIALedDevice.dll", EntryPoint = "iialedLedHub_GetLedPinNum", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        static extern int iialedLedHub_GetLedPinNum(System.IntPtr phLedDeviceLib, System.IntPtr phLedHub);

        [System.Runtime.InteropServices.DllImport("IIALedDevice.dll", EntryPoint = "iialedLedHub_GetLedPinStatus", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        static extern int iialedLedHub_GetLedPinStatus(System.IntPtr phLedDeviceLib, System.IntPtr phLedHub, int dwIdx);

        [System.Runtime.InteropServices.DllImport("IIALedDevice.dll", EntryPoint = "iialedLedHub_SetLedPinStatus", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        static extern void iialedLedHub_SetLedPinStatus(System.IntPtr phLedDeviceLib, System.IntPtr phLedHub, int dwIdx, int dwLedPinStatus);

        [System.Runtime.InteropServices.DllImport("IIALedDevice.dll", EntryPoint = "iialedLedHub_Disconnect", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        static extern void iialedLedHub_Disconnect(System.IntPtr phLedDeviceLib, System.IntPtr phLedHub);

        [System.Runtime.InteropServices.DllImport("IIALedDevice.dll", EntryPoint = "iialedLedHub_Finalize", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        static extern void iialedLedHub_Finalize(System.IntPtr phLedDeviceLib, System.IntPtr phLedHub);
        #endregion

        #region LedDeviceLib

        /// <summary>
        /// The returned handle is the library argument for every other method here, and nothing
        /// checks it for IntPtr.Zero before it is used.
        /// </summary>
        public System.IntPtr InitLibrary()
        {
            return iialedInitLibrary();
        }

        /// <summary>
        /// No record of released handles is kept, so nothing on the managed side stops the same
        /// handle from being passed again after this call.
        /// </summary>
        public void FinishLibrary(System.IntPtr pLedDeviceLib)
        {
            iialedFinishLibrary(pLedDeviceLib);
        }

        public System.IntPtr CreateLedManagerSync(System.IntPtr iLedDeviceLib)
        {
            return iialedCreateLedManagerSync(iLedDeviceLib);
        }

        public void ReleaseLedManagerSync(System.IntPtr iLedDeviceLib, System.IntPtr iLedManagerSync)
        {
            iialedReleaseLedManagerSync(iLedDeviceLib, iLedManagerSync);
        }

        public void LedManagerSync_Initialize(System.IntPtr iLedDeviceLib, System.IntPtr iLedManagerSync)
        {
            iialedLedManagerSync_Initialize(iLedDeviceLib, iLedManagerSync);
        }

        public int LedManagerSync_SearchLedHub(System.IntPtr iLedDeviceLib, System.IntPtr iLedManagerSync, LedMgrSearchParam structSearchParam)
        {
            return iialedLedManagerSync_SearchLedHub(iLedDeviceLib, iLedManagerSync, structSearchParam);
        }

        /// <summary>
        /// idwIdx flows straight to the import with no range check on the managed side, so any
        /// bound on the index is left to the caller and the native library.
        /// </summary>
        public System.IntPtr LedManagerSync_GetDetectedLedHub(System.IntPtr iLedDeviceLib, System.IntPtr iLedManagerSync, int idwIdx)
        {
            return iialedLedManagerSync_GetDetectedLedHub(iLedDeviceLib, iLedManagerSync, idwIdx);
        }

        public void LedManagerSync_Finalize(System.IntPtr iLedDeviceLib, System.IntPtr iLedManagerSync)
        {
            iialedLedManagerSync_Finalize(iLedDeviceLib, iLedManagerSync);
        }

        #endregion

        #region LedHub

        public System.IntPtr CreateLedHub(System.IntPtr iLedDeviceLib)
        {
            return iialedCreateLedHub(iLedDeviceLib);
        }

        public void ReleaseLedHub(System.IntPtr iLedDeviceLib, System.IntPtr iLedHub)
        {
            iialedReleaseLedHub(iLedDeviceLib, iLedHub);
        }

        public void LedHub_Initialize(System.IntPtr iLedDeviceLib, System.IntPtr iLedHub)
        {
            iialedLedHub_Initialize(iLedDeviceLib, iLedHub);
        }

        /// <summary>
        /// The native result is returned directly. A false value is the only failure signal this
        /// wrapper gives, because it adds no exception of its own.
        /// </summary>
        public bool LedHub_Connect(System.IntPtr iLedDeviceLib, System.IntPtr iLedHub, LedConnectParam structConnectParam)
        {
            return iialedLedHub_Connect(iLedDeviceLib, iLedHub, structConnectParam);
        }

        public void LedHub_GetConnectParam(System.IntPtr iLedDeviceLib, System.IntPtr iLedHub, ref LedConnectParam structConnectParam)
        {
            iialedLedHub_GetConnectParam(iLedDeviceLib, iLedHub, ref structConnectParam);
        }

        public int LedHub_GetLedPinNum(System.IntPtr iLedDeviceLib, System.IntPtr iLedHub)
        {
            return iialedLedHub_GetLedPinNum(iLedDeviceLib, iLedHub);
        }

        /// <summary>
        /// Nothing here compares idwIdx with the count from LedHub_GetLedPinNum, so bounding the
        /// index is left to the caller.
        /// </summary>
        public int LedHub_GetLedPinStatus(System.IntPtr iLedDeviceLib, System.IntPtr iLedHub, int idwIdx)
        {
            return iialedLedHub_GetLedPinStatus(iLedDeviceLib, iLedHub, idwIdx);
        }

        /// <summary>
        /// The status int is passed through unvalidated, so its meaning and range come entirely
        /// from the native library.
        /// </summary>
        public void LedHub_SetLedPinStatus(System.IntPtr iLedDeviceLib, System.IntPtr iLedHub, int idwIdx, int idwLedPinStatus)
        {
            iialedLedHub_SetLedPinStatus(iLedDeviceLib, iLedHub, idwIdx, idwLedPinStatus);
        }

        /// <summary>
        /// The wrapper does not track whether the hub is connected, so this call goes to native
        /// code whatever state the hub is in.
        /// </summary>
        public void LedHub_Disconnect(System.IntPtr iLedDeviceLib, System.IntPtr iLedHub)
        {
            iialedLedHub_Disconnect(iLedDeviceLib, iLedHub);
        }

        public void LedHub_Finalize(System.IntPtr iLedDeviceLib, System.IntPtr iLedHub)
        {
            iialedLedHub_Finalize(iLedDeviceLib, iLedHub);
        }

        #endregion

    }
}
