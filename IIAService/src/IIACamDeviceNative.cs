/*
 * Exposes the native camera library IIACamDevice.dll to managed code as private P/Invoke entry
 * points, each paired with a public instance method that forwards its arguments unchanged and
 * returns the native result as is. All native objects are seen only as IntPtr handles that form a
 * chain: InitLibrary yields the library handle, the Create calls turn that into manager or Rmia
 * camera handles, and a manager's CreateCamera turns one of its result records into a camera
 * handle that the camera calls then take. Every call except InitLibrary takes the library handle
 * first and, where there is one, the object handle second. The class keeps no state and checks
 * nothing, so handle validity, call order and cleanup are left to the caller and the native side.
 */
namespace LorviZa.Service
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// It has no fields, so every instance behaves the same and all of them reach the same loaded
    /// native library; no lock or other synchronisation is taken anywhere in this class.
    /// </summary>
    public class IIACamDeviceNative
    {
        #region CamDeviceLib API

        /// <summary>
        /// Every import here names the same DLL with the Cdecl convention, so the caller pops the
        /// arguments and the native exports must be cdecl too, or the stack is left unbalanced
        /// after each call. The DLL is loaded on the first call into any import, and a missing file
        /// or export shows up then as DllNotFoundException or EntryPointNotFoundException, not when
        /// the class is constructed.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamd_InitLibrary", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern System.IntPtr iiacamd_InitLibrary();

        /// <summary>
        /// Takes the handle InitLibrary returned; nothing on the managed side clears or invalidates
        /// that IntPtr afterwards, so copies held elsewhere still hold the old address.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamd_FinishLibrary", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void iiacamd_FinishLibrary(System.IntPtr phCamDeviceLib);

        #endregion


        #region AravisManager API
        /// <summary>
        /// The manager handle comes from the library handle and is returned without a zero test, so
        /// callers see whatever the native side hands back.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdCreateAravisManager", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern System.IntPtr iiacamdCreateAravisManager(IntPtr phCamDeviceLib);

        /// <summary>
        /// Initialize is a call separate from Create, so a manager handle exists before it is
        /// initialized and the wrapper does nothing to stop use in between.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdAravisManager_Initialize", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void iiacamdAravisManager_Initialize(System.IntPtr phCamDeviceLib, System.IntPtr phAravisManager);

        /// <summary>
        /// pUserData goes through as an opaque pointer that managed code here never reads. hostIp
        /// has no CharSet named, so it is marshalled with the default CharSet.Ansi as a
        /// null-terminated narrow-character copy that lives only for the duration of the call.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdAravisManager_Start", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void iiacamdAravisManager_Start(System.IntPtr phCamDeviceLib, System.IntPtr phAravisManager, System.IntPtr pUserData, string hostIp);

        /// <summary>
        /// The Int32 status is returned raw; its values are defined by the native library and are
        /// not mapped to anything here.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdAravisManager_GetStatus", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern Int32 iiacamdAravisManager_GetStatus(System.IntPtr phCamDeviceLib, System.IntPtr phAravisManager);

        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdAravisManager_Stop", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void iiacamdAravisManager_Stop(System.IntPtr phCamDeviceLib, System.IntPtr phAravisManager);

        /// <summary>
        /// GetResultNum gives the count that the native side currently reports; GetResult below
        /// forwards idx with no range check against it.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdAravisManager_GetResultNum", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern Int32 iiacamdAravisManager_GetResultNum(System.IntPtr phCamDeviceLib, System.IntPtr phAravisManager);

        /// <summary>
        /// ref passes the address of the caller's variable, so the native side fills the record in
        /// place and the caller reads it after return.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdAravisManager_GetResult", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void iiacamdAravisManager_GetResult(System.IntPtr phCamDeviceLib, System.IntPtr phAravisManager, Int32 idx, ref AravisCameraInfo pCamInfo);

        /// <summary>
        /// Unlike GetResult, the info goes in without ref, so a record read through GetResult can
        /// be passed straight back here to get a camera handle.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdAravisManager_CreateCamera", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern IntPtr iiacamdAravisManager_CreateCamera(System.IntPtr phCamDeviceLib, System.IntPtr phAravisManager, AravisCameraInfo pCamInfo);

        /// <summary>
        /// Finalize and Release are two separate imports, so undoing a manager takes two calls; the
        /// wrapper does not tie them together or fix their order.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdAravisManager_Finalize", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void iiacamdAravisManager_Finalize(System.IntPtr phCamDeviceLib, System.IntPtr phAravisManager);

        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdReleaseAravisManager", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void iiacamdReleaseAravisManager(System.IntPtr phCamDeviceLib, System.IntPtr phAravisManager);
        #endregion


        #region NikonCameraManager API

        /// <summary>
        /// The Nikon manager mirrors the Aravis one call for call, except that its Initialize takes
        /// a name and its Start takes no host address.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdCreateNikonManager", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern System.IntPtr iiacamdCreateNikonManager(IntPtr phCamDeviceLib);

        /// <summary>
        /// pszName is marshalled like hostIp above: a default-Ansi, null-terminated copy valid only
        /// during the call.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdNikonCameraManager_Initialize", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void iiacamdNikonCameraManager_Initialize(System.IntPtr phCamDeviceLib, System.IntPtr phNikonCameraManager, string pszName);

        /// <summary>
        /// Only the opaque user-data pointer is passed on; this class never reads it.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdNikonCameraManager_Start", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void iiacamdNikonCameraManager_Start(System.IntPtr phCamDeviceLib, System.IntPtr phNikonCameraManager, System.IntPtr pUserData);

        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdNikonCameraManager_GetStatus", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern Int32 iiacamdNikonCameraManager_GetStatus(System.IntPtr phCamDeviceLib, System.IntPtr phNikonCameraManager);

        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdNikonCameraManager_Stop", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void iiacamdNikonCameraManager_Stop(System.IntPtr phCamDeviceLib, System.IntPtr phNikonCameraManager);

        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdNikonCameraManager_GetResultNum", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern Int32 iiacamdNikonCameraManager_GetResultNum(System.IntPtr phCamDeviceLib, System.IntPtr phNikonCameraManager);

        /// <summary>
        /// Same in-place fill as the Aravis GetResult, with its own record type NikonCameraInfo.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdNikonCameraManager_GetResult", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void iiacamdNikonCameraManager_GetResult(System.IntPtr phCamDeviceLib, System.IntPtr phNikonCameraManager, Int32 idx, ref NikonCameraInfo pCamInfo);

        /// <summary>
        /// Takes the record by value, so a record from GetResult can be handed back directly to
        /// obtain a camera handle.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdNikonCameraManager_CreateCamera", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern IntPtr iiacamdNikonCameraManager_CreateCamera(System.IntPtr phCamDeviceLib, System.IntPtr phNikonCameraManager, NikonCameraInfo pCamInfo);

        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdNikonCameraManager_Finalize", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void iiacamdNikonCameraManager_Finalize(System.IntPtr phCamDeviceLib, System.IntPtr phNikonCameraManager);

        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdReleaseNikonManager", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void iiacamdReleaseNikonManager(System.IntPtr phCamDeviceLib, System.IntPtr phNikonCameraManager);

        #endregion


        #region RmiaCamera API

        /// <summary>
        /// Rmia cameras are created straight from the library handle, not through a discovery
        /// manager, so there is no result record or CreateCamera step for them.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdCreateRmiaCamera", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern System.IntPtr iiacamdCreateRmiaCamera(IntPtr phCamDeviceLib);

        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdRmiaCamera_Initialize", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void iiacamdRmiaCamera_Initialize(IntPtr phCamDeviceLib, IntPtr phRmiaCamera);

        /// <summary>
        /// Layout is set as two Int32 values, vertical first and horizontal second; GetLayout
        /// returns them in the same order through ref.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdRmiaCamera_SetLayout", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void iiacamdRmiaCamera_SetLayout(IntPtr phCamDeviceLib, IntPtr phRmiaCamera, Int32 VerIdx, Int32 HorIdx);

        /// <summary>
        /// Both ref arguments are read back after the call, so the caller's variables hold whatever
        /// the native side wrote.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdRmiaCamera_GetLayout", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void iiacamdRmiaCamera_GetLayout(IntPtr phCamDeviceLib, IntPtr phRmiaCamera, ref Int32 verIdx, ref Int32 horIdx);

        /// <summary>
        /// The capture range goes in by value here and comes back by ref from the getter below, the
        /// same in/out pattern used for the layout.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdRmiaCamera_SetCaptureRange", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void iiacamdRmiaCamera_SetCaptureRange(IntPtr phCamDeviceLib, IntPtr phRmiaCamera, RmiaCaptureRange pPjCapRange);

        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdRmiaCamera_GetCaptureRange", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void iiacamdRmiaCamera_GetCaptureRange(IntPtr phCamDeviceLib, IntPtr phRmiaCamera, ref RmiaCaptureRange pPjCapRange);

        /// <summary>
        /// The operator is an opaque pointer set from outside and returned unchanged in kind by the
        /// getter; nothing here checks what it points to.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdRmiaCamera_SetCameraOperator", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void iiacamdRmiaCamera_SetCameraOperator(IntPtr phCamDeviceLib, IntPtr phRmiaCamera, IntPtr pICameraOperator);

        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdRmiaCamera_GetCameraOperator", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern IntPtr iiacamdRmiaCamera_GetCameraOperator(IntPtr phCamDeviceLib, IntPtr phRmiaCamera);

        /// <summary>
        /// Both getters return pointers to objects reached through the Rmia camera; they are passed
        /// back as raw IntPtr with no wrapping.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdRmiaCamera_GetCameraSettingManager", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern IntPtr iiacamdRmiaCamera_GetCameraSettingManager(IntPtr phCamDeviceLib, IntPtr phRmiaCamera);

        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdRmiaCamera_GetLookUpTableManager", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern IntPtr iiacamdRmiaCamera_GetLookUpTableManager(IntPtr phCamDeviceLib, IntPtr phRmiaCamera);

        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdRmiaCamera_Finalize", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void iiacamdRmiaCamera_Finalize(IntPtr phCamDeviceLib, IntPtr phRmiaCamera);

        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdReleaseRmiaCamera", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void iiacamdReleaseRmiaCamera(IntPtr phCamDeviceLib, IntPtr phRmiaCamera);

        #endregion


        #region AravisCamera API
        /// <summary>
        /// The four ref ints come back in the order x, y, width, height; SetRegion below takes them
        /// by value in that same order.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdAravisCamera_GetRegion", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void iiacamdAravisCamera_GetRegion(IntPtr phCamDeviceLib, IntPtr phAravisCamera, ref int x, ref int y, ref int width, ref int height);

        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdAravisCamera_SetRegion", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void iiacamdAravisCamera_SetRegion(IntPtr phCamDeviceLib, IntPtr phAravisCamera, int x, int y, int width, int height);

        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdAravisCamera_GetCameraInfo", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void iiacamdAravisCamera_GetCameraInfo(IntPtr phCamDeviceLib, IntPtr phAravisCamera, ref AravisCameraInfo pCamInfo);

        /// <summary>
        /// The property to read is picked by the first argument and the value comes back as Int32;
        /// the setter below writes an Int32 for the same selector.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdAravisCamera_GetCameraVideoProperty", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern Int32 iiacamdAravisCamera_GetCameraVideoProperty(IntPtr phCamDeviceLib, IntPtr phAravisCamera, AravisCameraVideoProperty videoProperty);

        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdAravisCamera_SetCameraVideoProperty", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void iiacamdAravisCamera_SetCameraVideoProperty(IntPtr phCamDeviceLib, IntPtr phAravisCamera, AravisCameraVideoProperty videoProperty, Int32 value);

        /// <summary>
        /// gainType picks which gain the range is for; min and max are written into the caller's
        /// variables through ref.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdAravisCamera_GetGainRange", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void iiacamdAravisCamera_GetGainRange(IntPtr phCamDeviceLib, IntPtr phAravisCamera, AravisCameraGainTypes gainType, ref Int32 pMinValue, ref Int32 pMaxValue);

        /// <summary>
        /// Exposure-time limits come back as Double, unlike the Int32 gain limits.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdAravisCamera_GetExposureTimeRange", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void iiacamdAravisCamera_GetExposureTimeRange(IntPtr phCamDeviceLib, IntPtr phAravisCamera, ref Double pMinValue, ref Double pMaxValue);

        /// <summary>
        /// The caller allocates pPixelFormats; [Out] makes the marshaller copy the native element
        /// values back into that array after the call. The native buffer is sized from
        /// pPixelFormats.Length alone, not from inPixelFormatNum, which is only forwarded as a
        /// plain int; the number written comes back through outPixelFormatNum.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdAravisCamera_GetPixelFormatList", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void iiacamdAravisCamera_GetPixelFormatList(IntPtr phCamDeviceLib, IntPtr phAravisCamera, [Out, MarshalAs(UnmanagedType.LPArray)] AravisPixedlFormat[] pPixelFormats, int inPixelFormatNum, ref int outPixelFormatNum);

        /// <summary>
        /// bool is marshalled by default as a 4-byte Win32 BOOL, 1 for true and 0 for false, so the
        /// native parameter must have that width. The returned IntPtr is opaque here; its layout
        /// and who frees it are decided by the native side.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdAravisCamera_Capture", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern IntPtr iiacamdAravisCamera_Capture(IntPtr phCamDeviceLib, IntPtr phAravisCamera, bool isMonoMode);

        /// <summary>
        /// outFilePath is marshalled as a default-Ansi, null-terminated copy valid only during the
        /// call.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdAravisCamera_CaptureToFile", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void iiacamdAravisCamera_CaptureToFile(IntPtr phCamDeviceLib, IntPtr phAravisCamera, bool isMonoMode, String outFilePath);

        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdAravisCamera_Finalize", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void iiacamdAravisCamera_Finalize(IntPtr phCamDeviceLib, IntPtr phAravisCamera);

        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdReleaseAravisCamera", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void iiacamdReleaseAravisCamera(IntPtr phCamDeviceLib, IntPtr phAravisCamera);

        #endregion


        #region NikonCamera API

        /// <summary>
        /// Setter takes the record by value and the getter below fills it by ref, the same in/out
        /// pattern as the Aravis calls.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdNikonCamera_SetCameraInfo", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void iiacamdNikonCamera_SetCameraInfo(IntPtr phCamDeviceLib, IntPtr phNikonCamera, NikonCameraInfo pCameraInfo);

        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdNikonCamera_GetCameraInfo", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void iiacamdNikonCamera_GetCameraInfo(IntPtr phCamDeviceLib, IntPtr phNikonCamera, ref NikonCameraInfo pCameraInfo);

        /// <summary>
        /// Each Nikon property is set or read through one of three typed pairs, Int64, double or
        /// string, chosen by the caller; which type a given propID needs is not checked here.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdNikonCamera_SetCameraPropertyInt", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void iiacamdNikonCamera_SetCameraPropertyInt(IntPtr phCamDeviceLib, IntPtr phNikonCamera, NikonCameraPropType propID, Int64 value);

        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdNikonCamera_SetCameraPropertyDouble", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void iiacamdNikonCamera_SetCameraPropertyDouble(IntPtr phCamDeviceLib, IntPtr phNikonCamera, NikonCameraPropType propID, double value);

        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdNikonCamera_SetCameraPropertyString", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void iiacamdNikonCamera_SetCameraPropertyString(IntPtr phCamDeviceLib, IntPtr phNikonCamera, NikonCameraPropType propID, String value);

        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdNikonCamera_GetCameraPropertyInt", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern Int64 iiacamdNikonCamera_GetCameraPropertyInt(IntPtr phCamDeviceLib, IntPtr phNikonCamera, NikonCameraPropType propID);

        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdNikonCamera_GetCameraPropertyDouble", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern double iiacamdNikonCamera_GetCameraPropertyDouble(IntPtr phCamDeviceLib, IntPtr phNikonCamera, NikonCameraPropType propID);

        /// <summary>
        /// The string read uses a ref buffer record rather than a return value;
        /// NikonCamera_GetCameraPropertyString below hides this from callers.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdNikonCamera_GetCameraPropertyString", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void iiacamdNikonCamera_GetCameraPropertyString(IntPtr phCamDeviceLib, IntPtr phNikonCamera, NikonCameraPropType propID, ref NikonStringBuffer value);

        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdNikonCamera_Capture", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern IntPtr iiacamdNikonCamera_Capture(IntPtr phCamDeviceLib, IntPtr phNikonCamera, bool isMonoMode);

        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdNikonCamera_CaptureToFile", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void iiacamdNikonCamera_CaptureToFile(IntPtr phCamDeviceLib, IntPtr phNikonCamera, bool isMonoMode, String outFilePath);

        /// <summary>
        /// The status comes back as an unsigned value, unlike the signed Int32 status of the
        /// managers.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdNikonCamera_CheckConnectStatus", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern uint iiacamdNikonCamera_CheckConnectStatus(IntPtr phCamDeviceLib, IntPtr phNikonCamera);

        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdNikonCamera_Finalize", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void iiacamdNikonCamera_Finalize(IntPtr phCamDeviceLib, IntPtr phNikonCamera);

        [System.Runtime.InteropServices.DllImport("IIACamDevice.dll", EntryPoint = "iiacamdReleaseNikonCamera", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void iiacamdReleaseNikonCamera(IntPtr phCamDeviceLib, IntPtr phNikonCamera);

        #endregion

        /// <summary>
        /// The returned library handle is not tested for zero; every other method here expects it
        /// as its first argument.
        /// </summary>
        public IntPtr InitLibrary()
        {
            return iiacamd_InitLibrary();
        }

        public void FinishLibrary(IntPtr pCamDeviceLib)
        {
            iiacamd_FinishLibrary(pCamDeviceLib);
        }


        public IntPtr CreateAravisManager(IntPtr iCamDeviceLib)
        {
            return iiacamdCreateAravisManager(iCamDeviceLib);
        }
        public void AravisManager_Initialize(IntPtr iCamDeviceLib, IntPtr iAravisManager)
        {
            iiacamdAravisManager_Initialize(iCamDeviceLib, iAravisManager);
        }
        /// <summary>
        /// Forwards hostIp unchanged, so a null string reaches the native side as a null pointer.
        /// </summary>
        public void AravisManager_Start(IntPtr iCamDeviceLib, IntPtr iAravisManager, IntPtr pUserData, string hostIp)
        {
            iiacamdAravisManager_Start(iCamDeviceLib, iAravisManager, pUserData, hostIp);
        }
        public Int32 AravisManager_GetStatus(IntPtr iCamDeviceLib, IntPtr iAravisManager)
        {
            return iiacamdAravisManager_GetStatus(iCamDeviceLib,iAravisManager);
        }
        public void AravisManager_Stop(IntPtr iCamDeviceLib, IntPtr iAravisManager)
        {
            iiacamdAravisManager_Stop(iCamDeviceLib, iAravisManager);
        }
        public Int32 AravisManager_GetResultNum(IntPtr iCamDeviceLib, IntPtr iAravisManager)
        {
            return iiacamdAravisManager_GetResultNum(iCamDeviceLib, iAravisManager);
        }
        /// <summary>
        /// Passes the caller's variable on by ref, so the filled record lands directly in it.
        /// </summary>
        public void AravisManager_GetResult(IntPtr iCamDeviceLib, IntPtr iAravisManager, Int32 idx, ref AravisCameraInfo structCamInfo)
        {
            iiacamdAravisManager_GetResult(iCamDeviceLib, iAravisManager, idx, ref structCamInfo);
        }
        /// <summary>
        /// The camera handle returned here is the one the AravisCamera methods below take as their
        /// second argument.
        /// </summary>
        public IntPtr AravisManager_CreateCamera(IntPtr iCamDeviceLib, IntPtr iAravisManager, AravisCameraInfo structCamInfo)
        {
            return iiacamdAravisManager_CreateCamera(iCamDeviceLib, iAravisManager, structCamInfo);
        }
        public void AravisManager_Finalize(IntPtr iCamDeviceLib, IntPtr iAravisManager)
        {
            iiacamdAravisManager_Finalize(iCamDeviceLib, iAravisManager);
        }
        public void ReleaseAravisManager(IntPtr iCamDeviceLib, IntPtr iAravisManager)
        {
            iiacamdReleaseAravisManager(iCamDeviceLib, iAravisManager);
        }

        public IntPtr CreateNikonManager(IntPtr iCamDeviceLib)
        {
            return iiacamdCreateNikonManager(iCamDeviceLib);
        }
        public void NikonCameraManager_Initialize(IntPtr iCamDeviceLib, IntPtr iNikonCameraManager, string sName)
        {
            iiacamdNikonCameraManager_Initialize(iCamDeviceLib, iNikonCameraManager, sName);
        }
        public void NikonCameraManager_Start(IntPtr iCamDeviceLib, IntPtr iNikonCameraManager, IntPtr pUserData)
        {
            iiacamdNikonCameraManager_Start(iCamDeviceLib, iNikonCameraManager, pUserData);
        }
        public Int32 NikonCameraManager_GetStatus(IntPtr iCamDeviceLib, IntPtr iNikonCameraManager)
        {
            return iiacamdNikonCameraManager_GetStatus(iCamDeviceLib, iNikonCameraManager);
        }
        public void NikonCameraManager_Stop(IntPtr iCamDeviceLib, IntPtr iNikonCameraManager)
        {
            iiacamdNikonCameraManager_Stop(iCamDeviceLib, iNikonCameraManager);
        }
        public Int32 NikonCameraManager_GetResultNum(IntPtr iCamDeviceLib, IntPtr iNikonCameraManager)
        {
            return iiacamdNikonCameraManager_GetResultNum(iCamDeviceLib, iNikonCameraManager);
        }
        public void NikonCameraManager_GetResult(IntPtr iCamDeviceLib, IntPtr iNikonCameraManager, Int32 idx, ref NikonCameraInfo structCamInfo)
        {
            iiacamdNikonCameraManager_GetResult(iCamDeviceLib, iNikonCameraManager, idx, ref structCamInfo);
        }
        /// <summary>
        /// The camera handle returned here is the one the NikonCamera methods below take as their
        /// second argument.
        /// </summary>
        public IntPtr NikonCameraManager_CreateCamera(IntPtr iCamDeviceLib, IntPtr iNikonCameraManager, NikonCameraInfo structCamInfo)
        {
            return iiacamdNikonCameraManager_CreateCamera(iCamDeviceLib, iNikonCameraManager, structCamInfo);
        }
        public void NikonCameraManager_Finalize(IntPtr iCamDeviceLib, IntPtr iNikonCameraManager)
        {
            iiacamdNikonCameraManager_Finalize(iCamDeviceLib, iNikonCameraManager);
        }
        public void ReleaseNikonManager(IntPtr iCamDeviceLib, IntPtr iNikonCameraManager)
        {
            iiacamdReleaseNikonManager(iCamDeviceLib, iNikonCameraManager);
        }



        /// <summary>
        /// The handle returned here is the one the RmiaCamera methods take as their second
        /// argument.
        /// </summary>
        public IntPtr CreateRmiaCamera(IntPtr iCamDeviceLib)
        {
            return iiacamdCreateRmiaCamera(iCamDeviceLib);
        }
        public void RmiaCamera_Initialize(IntPtr iCamDeviceLib, IntPtr iRmiaCamera)
        {
            iiacamdRmiaCamera_Initialize(iCamDeviceLib, iRmiaCamera);
        }
        public void RmiaCamera_SetLayout(IntPtr iCamDeviceLib, IntPtr iRmiaCamera, Int32 iVerIdx, Int32 iHorIdx)
        {
            iiacamdRmiaCamera_SetLayout(iCamDeviceLib, iRmiaCamera, iVerIdx, iHorIdx);
        }
        public void RmiaCamera_GetLayout(IntPtr iCamDeviceLib, IntPtr iRmiaCamera, ref Int32 verIdx, ref Int32 horIdx)
        {
            iiacamdRmiaCamera_GetLayout(iCamDeviceLib, iRmiaCamera, ref verIdx, ref horIdx);
        }
        public void RmiaCamera_SetCaptureRange(IntPtr iCamDeviceLib, IntPtr iRmiaCamera, RmiaCaptureRange structPjCapRange)
        {
            iiacamdRmiaCamera_SetCaptureRange(iCamDeviceLib, iRmiaCamera, structPjCapRange);
        }
        public void RmiaCamera_GetCaptureRange(IntPtr iCamDeviceLib, IntPtr iRmiaCamera, ref RmiaCaptureRange structPjCapRange)
        {
            iiacamdRmiaCamera_GetCaptureRange(iCamDeviceLib, iRmiaCamera, ref structPjCapRange);
        }
        public void RmiaCamera_SetCameraOperator(IntPtr iCamDeviceLib, IntPtr iRmiaCamera, IntPtr pICameraOperator)
        {
            iiacamdRmiaCamera_SetCameraOperator(iCamDeviceLib, iRmiaCamera, pICameraOperator);
        }
        public IntPtr RmiaCamera_GetCameraOperator(IntPtr iCamDeviceLib, IntPtr iRmiaCamera)
        {
            return iiacamdRmiaCamera_GetCameraOperator(iCamDeviceLib, iRmiaCamera);
        }
        public IntPtr RmiaCamera_GetCameraSettingManager(IntPtr iCamDeviceLib, IntPtr iRmiaCamera)
        {
            return iiacamdRmiaCamera_GetCameraSettingManager(iCamDeviceLib, iRmiaCamera);
        }
        public IntPtr RmiaCamera_GetLookUpTableManager(IntPtr iCamDeviceLib, IntPtr iRmiaCamera)
        {
            return iiacamdRmiaCamera_GetLookUpTableManager(iCamDeviceLib, iRmiaCamera);
        }
        public void RmiaCamera_Finalize(IntPtr iCamDeviceLib, IntPtr iRmiaCamera)
        {
            iiacamdRmiaCamera_Finalize(iCamDeviceLib, iRmiaCamera);
        }
        public void ReleaseRmiaCamera(IntPtr iCamDeviceLib, IntPtr iRmiaCamera)
        {
            iiacamdReleaseRmiaCamera(iCamDeviceLib, iRmiaCamera);
        }


        public void AravisCamera_GetRegion(IntPtr iCamDeviceLib, IntPtr iAravisCamera, ref int x, ref int y, ref int width, ref int height)
        {
            iiacamdAravisCamera_GetRegion(iCamDeviceLib, iAravisCamera, ref x, ref y, ref width, ref height);
        }
        public void AravisCamera_SetRegion(IntPtr iCamDeviceLib, IntPtr iAravisCamera, int x, int y, int iwidth, int iheight)
        {
            iiacamdAravisCamera_SetRegion(iCamDeviceLib, iAravisCamera, x, y, iwidth, iheight);
        }
        public void AravisCamera_GetCameraInfo(IntPtr iCamDeviceLib, IntPtr iAravisCamera, ref AravisCameraInfo structCamInfo)
        {
            iiacamdAravisCamera_GetCameraInfo(iCamDeviceLib, iAravisCamera, ref structCamInfo);
        }
        public Int32 AravisCamera_GetCameraVideoProperty(IntPtr iCamDeviceLib, IntPtr iAravisCamera, AravisCameraVideoProperty structvideoProperty)
        {
            return iiacamdAravisCamera_GetCameraVideoProperty(iCamDeviceLib, iAravisCamera, structvideoProperty);
        }
        public void AravisCamera_SetCameraVideoProperty(IntPtr iCamDeviceLib, IntPtr iAravisCamera, AravisCameraVideoProperty structvideoProperty, Int32 ivalue)
        {
            iiacamdAravisCamera_SetCameraVideoProperty(iCamDeviceLib, iAravisCamera, structvideoProperty, ivalue);
        }
        public void AravisCamera_GetGainRange(IntPtr iCamDeviceLib, IntPtr iAravisCamera, AravisCameraGainTypes structgainType, ref Int32 iMinValue, ref Int32 iMaxValue)
        {
            iiacamdAravisCamera_GetGainRange(iCamDeviceLib, iAravisCamera, structgainType, ref iMinValue, ref iMaxValue);
        }
        public void AravisCamera_GetExposureTimeRange(IntPtr iCamDeviceLib, IntPtr iAravisCamera, ref Double dMinValue, ref Double dMaxValue)
        {
            iiacamdAravisCamera_GetExposureTimeRange(iCamDeviceLib, iAravisCamera, ref dMinValue, ref dMaxValue);
        }
        /// <summary>
        /// The caller must supply the array before calling; after return its elements hold what the
        /// native side wrote, and outPixelFormatNum holds the count it reported.
        /// </summary>
        public void AravisCamera_GetPixelFormatList(IntPtr iCamDeviceLib, IntPtr iAravisCamera, [Out, MarshalAs(UnmanagedType.LPArray)] AravisPixedlFormat[] pPixelFormats, int inPixelFormatNum, ref int outPixelFormatNum)
        {
            iiacamdAravisCamera_GetPixelFormatList(iCamDeviceLib, iAravisCamera, pPixelFormats,inPixelFormatNum, ref outPixelFormatNum);
        }

        /// <summary>
        /// The pointer is returned as is; reading the captured data from it is up to the caller.
        /// </summary>
        public IntPtr AravisCamera_Capture(IntPtr iCamDeviceLib, IntPtr iAravisCamera, bool isMonoMode)
        {
            return iiacamdAravisCamera_Capture(iCamDeviceLib, iAravisCamera, isMonoMode);
        }
        public void AravisCamera_CaptureToFile(IntPtr iCamDeviceLib, IntPtr iAravisCamera,bool isMonoMode , String outFilePath)
        {
            iiacamdAravisCamera_CaptureToFile(iCamDeviceLib, iAravisCamera, isMonoMode, outFilePath);
        }
        public void AravisCamera_Finalize(IntPtr iCamDeviceLib, IntPtr iAravisCamera)
        {
            iiacamdAravisCamera_Finalize(iCamDeviceLib, iAravisCamera);
        }
        public void ReleaseAravisCamera(IntPtr iCamDeviceLib, IntPtr iAravisCamera)
        {
            iiacamdReleaseAravisCamera(iCamDeviceLib, iAravisCamera);
        }


        public void NikonCamera_SetCameraInfo(IntPtr iCamDeviceLib, IntPtr iNikonCamera, NikonCameraInfo structCameraInfo)
        {
            iiacamdNikonCamera_SetCameraInfo(iCamDeviceLib, iNikonCamera, structCameraInfo);
        }
        public void NikonCamera_GetCameraInfo(IntPtr iCamDeviceLib, IntPtr iNikonCamera, ref NikonCameraInfo structCameraInfo)
        {
            iiacamdNikonCamera_GetCameraInfo(iCamDeviceLib, iNikonCamera, ref structCameraInfo);
        }
        public void NikonCamera_SetCameraPropertyInt(IntPtr iCamDeviceLib, IntPtr iNikonCamera, NikonCameraPropType structpropID, Int64 ivalue)
        {
            iiacamdNikonCamera_SetCameraPropertyInt(iCamDeviceLib, iNikonCamera, structpropID, ivalue);
        }
        public void NikonCamera_SetCameraPropertyDouble(IntPtr iCamDeviceLib, IntPtr iNikonCamera, NikonCameraPropType structpropID, double dvalue)
        {
            iiacamdNikonCamera_SetCameraPropertyDouble(iCamDeviceLib, iNikonCamera, structpropID, dvalue);
        }
        public void NikonCamera_SetCameraPropertyString(IntPtr iCamDeviceLib, IntPtr iNikonCamera, NikonCameraPropType structpropID, string svalue)
        {
            iiacamdNikonCamera_SetCameraPropertyString(iCamDeviceLib, iNikonCamera, structpropID, svalue);
        }
        public Int64 NikonCamera_GetCameraPropertyInt(IntPtr iCamDeviceLib, IntPtr iNikonCamera, NikonCameraPropType structpropID)
        {
            return iiacamdNikonCamera_GetCameraPropertyInt(iCamDeviceLib, iNikonCamera, structpropID);
        }
        public Double NikonCamera_GetCameraPropertyDouble(IntPtr iCamDeviceLib, IntPtr iNikonCamera, NikonCameraPropType structpropID)
        {
            return iiacamdNikonCamera_GetCameraPropertyDouble(iCamDeviceLib, iNikonCamera, structpropID);
        }
        /// <summary>
        /// Unlike the other getters, this one hides the native buffer and hands callers a plain
        /// string.
        /// </summary>
        public string NikonCamera_GetCameraPropertyString(IntPtr iCamDeviceLib, IntPtr iNikonCamera, NikonCameraPropType structpropID)
        {
            // A fresh buffer each call means no text from an earlier read carries over; it starts
            // with the type's default contents.
            NikonStringBuffer value = new NikonStringBuffer();
            iiacamdNikonCamera_GetCameraPropertyString(iCamDeviceLib, iNikonCamera, structpropID, ref value);
            // Only strValue is read back; anything else the native side wrote into the buffer is
            // dropped when the method returns.
            return value.strValue;
        }
        public IntPtr NikonCamera_Capture(IntPtr iCamDeviceLib, IntPtr iNikonCamera, bool isMonoMode)
        {
            return iiacamdNikonCamera_Capture(iCamDeviceLib, iNikonCamera, isMonoMode);
        }
        public void NikonCamera_CaptureToFile(IntPtr iCamDeviceLib, IntPtr iNikonCamera, bool isMonoMode, String outFilePath)
        {
            iiacamdNikonCamera_CaptureToFile(iCamDeviceLib, iNikonCamera, isMonoMode, outFilePath);
        }
        /// <summary>
        /// The raw unsigned status is returned untranslated; its meaning is set by the native
        /// library.
        /// </summary>
        public uint NikonCamera_CheckConnectStatus(IntPtr iCamDeviceLib, IntPtr iNikonCamera)
        {
            return iiacamdNikonCamera_CheckConnectStatus(iCamDeviceLib,iNikonCamera);
        }
        public void NikonCamera_Finalize(IntPtr iCamDeviceLib, IntPtr iNikonCamera)
        {
            iiacamdNikonCamera_Finalize(iCamDeviceLib, iNikonCamera);
        }
        /// <summary>
        /// Like the other Release calls, this is separate from Finalize, and the wrapper does
        /// nothing to pair or order the two.
        /// </summary>
        public void ReleaseNikonCamera(IntPtr iCamDeviceLib, IntPtr iNikonCamera)
        {
            iiacamdReleaseNikonCamera(iCamDeviceLib, iNikonCamera);
        }

    }
}
