/*
 * Exposes the IIAAutoEdgeBlend native library to managed code through public instance methods,
 * each forwarding its arguments unchanged to a private Cdecl P/Invoke entry point. InitLibrary
 * returns a library handle, and every other wrapper takes that handle as its first argument.
 * Per-object handles come back from LoadGeoObjDataFromFile, are passed as IntPtr arrays to the run
 * methods, and are passed back to the clear methods. The class keeps no state between calls apart
 * from its public static defaults, so the caller owns all handles and decides the call order.
 */
using System;
using System.Runtime.InteropServices;

namespace LorviZa.Service
{
    public class IIAAutoEdgeBlendNative
    {
        /// <summary>
        /// This field is public, static and mutable. If a caller passes it directly as the ref
        /// argument of LoadGeoObjDataFromFile or SetGeoObjDataPjResolution, anything the native
        /// code writes back lands here and changes the default for every later reader.
        /// </summary>
        public static RmiaUnitSize DefaultTblSize = new RmiaUnitSize { HorSize = 97, VerSize = 55 };
        /// <summary>
        /// No wrapper in this class reads these defaults. They take effect only when a caller
        /// passes them as the gamma, multi-thread or weight-blend arguments of the run methods.
        /// </summary>
        public static uint DefaultAlgorithm = 1;
        public static double DefaultGamma = 2.2;
        public static bool DefaultMultiThread = true;
        public static bool DefaultWeightBlend = true;

        #region [DLL Import]
        /// <summary>
        /// Each entry point is bound by name in IIAAutoEdgeBlend.dll on its first call. A missing
        /// DLL or export therefore appears as DllNotFoundException or EntryPointNotFoundException
        /// at that call, not when the class is constructed.
        /// </summary>
        [DllImport("IIAAutoEdgeBlend.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaInitLibrary();

        [DllImport("IIAAutoEdgeBlend.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaFinishLibrary(IntPtr phAutoEdgeBlendLib);

        /// <summary>
        /// With the default CharSet the path is marshalled as an ANSI char pointer. The size is
        /// passed by pointer, so the native code can read or write it in place.
        /// </summary>
        [DllImport("IIAAutoEdgeBlend.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaLoadGeoObjDataFromFile(IntPtr phAutoEdgeBlendLib, string pszFilePath, ref RmiaUnitSize phSize);

        [DllImport("IIAAutoEdgeBlend.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaSetGeoObjDataPjResolution(IntPtr phAutoEdgeBlendLib, IntPtr phGeoObjData, ref RmiaUnitSize phSize);

        /// <summary>
        /// IntPtr[] and String[] are marshalled as pointers to their first elements with no length
        /// attached. dwListSize is the only count the library receives, so it must not exceed the
        /// length of either array.
        /// </summary>
        [DllImport("IIAAutoEdgeBlend.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaRunEdgeBlendFromContents(IntPtr phAutoEdgeBlendLib, [In, MarshalAs(UnmanagedType.LPArray)]IntPtr[] pGeoObjDataList, [In, MarshalAs(UnmanagedType.LPArray)]String[] pszWorkPathList, [MarshalAs(UnmanagedType.U4)]UInt32 dwListSize);

        /// <summary>
        /// By default each bool is marshalled as a 4-byte Win32 BOOL, where any nonzero value means
        /// true.
        /// </summary>
        [DllImport("IIAAutoEdgeBlend.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaRunAutoEdgeBlend(IntPtr phAutoEdgeBlendLib, [In, MarshalAs(UnmanagedType.LPArray)]IntPtr[] pGeoObjDataList, [In, MarshalAs(UnmanagedType.LPArray)]String[] pszWorkPathList, [MarshalAs(UnmanagedType.U4)]UInt32 dwListSize, double gamma, bool bMultiThread, bool bWeightBlend);

        [DllImport("IIAAutoEdgeBlend.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaRunAutoEdgeBlendOne(IntPtr phAutoEdgeBlendLib, [In, MarshalAs(UnmanagedType.LPArray)] IntPtr[] pGeoObjDataList, [MarshalAs(UnmanagedType.U4)] UInt32 dwListSize, double gamma, bool bMultiThread, bool bWeightBlend, string pszWorkDir, int outputId);

        [DllImport("IIAAutoEdgeBlend.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaUpdateEdgeBlendMask(IntPtr phAutoEdgeBlendLib, double gamma, string pszWorkDir);

        /// <summary>
        /// gammaList carries no length of its own and is passed as a pointer to its elements. How
        /// many values are read is decided on the native side, not here.
        /// </summary>
        [DllImport("IIAAutoEdgeBlend.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaRunAutoEdgeBlendGammaList(IntPtr phAutoEdgeBlendLib, [In, MarshalAs(UnmanagedType.LPArray)]IntPtr[] pGeoObjDataList, [In, MarshalAs(UnmanagedType.LPArray)] String[] pszWorkPathList, [MarshalAs(UnmanagedType.U4)]UInt32 dwListSize, double[] gammaList, bool bMultiThread, bool bWeightBlend);

        [DllImport("IIAAutoEdgeBlend.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaClearGeoObjData(IntPtr phAutoEdgeBlendLib, IntPtr phGeoObjData);

        [DllImport("IIAAutoEdgeBlend.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaClearGeoObjDataList(IntPtr phAutoEdgeBlendLib, [In, MarshalAs(UnmanagedType.LPArray)]IntPtr[] pGeoObjDataList, [MarshalAs(UnmanagedType.U4)]UInt32 dwListSize);

        [DllImport("IIAAutoEdgeBlend.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaSetGeoObjDataState(IntPtr phAutoEdgeBlendLib, IntPtr phGeoObjData, bool isCreate);
        #endregion [DLL Import]

        #region -- Lib Method --

        public IIAAutoEdgeBlendNative()
        {
        }

        /// <summary>
        /// The returned handle is not stored anywhere. The caller must keep it, pass it to every
        /// other wrapper, and hand it to FinishLibrary when done.
        /// </summary>
        public IntPtr InitLibrary()
        {
            return iiaInitLibrary();
        }

        public void FinishLibrary(IntPtr phAutoEdgeBlendLib)
        {
            iiaFinishLibrary(phAutoEdgeBlendLib);
        }

        /// <summary>
        /// phSize is passed through by reference, so any value the library writes into it is
        /// visible in the caller's variable after the call returns. The returned handle is not
        /// checked here.
        /// </summary>
        public IntPtr LoadGeoObjDataFromFile(IntPtr phAutoEdgeBlendLib, string pszFilePath, ref RmiaUnitSize phSize)
        {
            return iiaLoadGeoObjDataFromFile(phAutoEdgeBlendLib, pszFilePath, ref phSize);
        }

        public void SetGeoObjDataPjResolution(IntPtr phAutoEdgeBlendLib, IntPtr phGeoObjData, ref RmiaUnitSize phSize)
        {
            iiaSetGeoObjDataPjResolution(phAutoEdgeBlendLib, phGeoObjData, ref phSize);
        }

        /// <summary>
        /// Unlike RunAutoEdgeBlend, this call takes no gamma, threading or weighting arguments. It
        /// only pairs each object handle with a work path.
        /// </summary>
        public void RunEdgeBlendFromContents(IntPtr phAutoEdgeBlendLib, IntPtr[] phGeoObjDataList, string[] pszWorkPathList, uint dwListSize)
        {
            iiaRunEdgeBlendFromContents(phAutoEdgeBlendLib, phGeoObjDataList, pszWorkPathList, dwListSize);
        }

        public void RunAutoEdgeBlend(IntPtr phAutoEdgeBlendLib, IntPtr[] phGeoObjDataList, string[] pszWorkPathList, uint dwListSize, double gamma, bool bMultiThread, bool bWeightBlend)
        {
            iiaRunAutoEdgeBlend(phAutoEdgeBlendLib, phGeoObjDataList, pszWorkPathList, dwListSize, gamma, bMultiThread, bWeightBlend);
        }

        /// <summary>
        /// This variant takes a single work directory plus an integer outputId instead of one work
        /// path per object handle.
        /// </summary>
        public void RunAutoEdgeBlendOne(IntPtr phAutoEdgeBlendLib, IntPtr[] phGeoObjDataList, uint dwListSize, double gamma, bool bMultiThread, bool bWeightBlend, string pszWorkDir, int outputId)
        {
            iiaRunAutoEdgeBlendOne(phAutoEdgeBlendLib, phGeoObjDataList, dwListSize, gamma, bMultiThread, bWeightBlend, pszWorkDir, outputId);
        }

        public void UpdateEdgeBlendMask(IntPtr phAutoEdgeBlendLib, double gamma, string pszWorkDir)
        {
            iiaUpdateEdgeBlendMask(phAutoEdgeBlendLib, gamma, pszWorkDir);
        }

        /// <summary>
        /// The list shape is the same as RunAutoEdgeBlend, but it takes an array of gamma values
        /// where RunAutoEdgeBlend takes one.
        /// </summary>
        public void RunAutoEdgeBlendGammaList(IntPtr phAutoEdgeBlendLib, IntPtr[] phGeoObjDataList, string[] pszWorkPathList, uint dwListSize, double[] gammaList, bool bMultiThread, bool bWeightBlend)
        {
            iiaRunAutoEdgeBlendGammaList(phAutoEdgeBlendLib, phGeoObjDataList, pszWorkPathList, dwListSize, gammaList, bMultiThread, bWeightBlend);
        }

        public void ClearGeoObjData(IntPtr phAutoEdgeBlendLib, IntPtr phGeoObjData)
        {
            iiaClearGeoObjData(phAutoEdgeBlendLib, phGeoObjData);
        }

        /// <summary>
        /// dwListSize is again the only length the library receives for the handle array.
        /// </summary>
        public void ClearGeoObjDataList(IntPtr phAutoEdgeBlendLib, IntPtr[] phGeoObjDataList, uint dwListSize)
        {
            iiaClearGeoObjDataList(phAutoEdgeBlendLib, phGeoObjDataList, dwListSize);
        }

        public void SetGeoObjDataState(IntPtr phAutoEdgeBlendLib, IntPtr phGeoObjData, bool isCreate)
        {
            iiaSetGeoObjDataState(phAutoEdgeBlendLib, phGeoObjData, isCreate);
        }
        #endregion
    }
}
