/*
 * Exposes a native projector-control library to managed code by pairing private static extern
 * imports with public instance methods that forward their arguments. The class keeps no fields, so
 * all state lives behind the opaque handles the native side returns, and the caller holds them. A
 * session starts with InitLibrary; projector handles then come from SetupRmiaProjector or
 * SetupRmiaProjectorVirtual and go to the manager getters, command executors, setting senders and
 * readers. Data objects such as grid points, geometry-adjust, lookup-table, colour, black-level,
 * mask and uniformity objects are handled through create, initialize, set and get, serialize and
 * finalize or remove calls. A few wrappers do more than forward: they allocate unmanaged buffers
 * for serialization or decode returned bytes into strings.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace LorviZa.Service
{
    /// <summary>
    /// Thin instance wrapper over the native projector-control library. Every call takes the
    /// library handle returned by InitLibrary as its first argument, and most take a native object
    /// handle as their second.
    /// </summary>
    public class IIAPjDeviceNative
    {
        /// <summary>
        /// All imports use the C calling convention and ANSI strings, so .NET strings reach the
        /// native side as single-byte, null-terminated text.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern nint iiapjdInitLibrary(); //hDLL

        /// <summary>
        /// Takes the library handle by value and returns nothing, so FinishLibrary cannot report
        /// whether teardown succeeded. The class keeps no record of projectors or objects created
        /// under this handle, so releasing them is left to the caller's own calls.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdFinishLibrary(nint phPjDeviceLib);

        /// <summary>
        /// The directory path is converted to a null-terminated string in the system ANSI code page
        /// for the call. Characters that code page cannot represent therefore do not reach the
        /// native side unchanged, which matters for paths that contain non-ASCII folder names.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdSetXmlDirectry(nint phPjDeviceLib, string pszXmlDirectry);

        /// <summary>
        /// The explicit LPStr on the five text arguments agrees with the class-wide ANSI setting.
        /// The control port is an unsigned 32-bit value. PjInfo4Rmia and errCode both travel as
        /// pointers to the caller's variables, so the native side can write into them while also
        /// returning the projector handle as a pointer-sized value.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiapjdSetupRmiaProjector(IntPtr phPjDeviceLib,
                                                              [MarshalAs(UnmanagedType.LPStr)] string pszIpAddress,
                                                              [MarshalAs(UnmanagedType.LPStr)] string pszDeviceName,
                                                              UInt32 dwNTCtrlPort,
                                                              [MarshalAs(UnmanagedType.LPStr)] string pszNtcUserID,
                                                              [MarshalAs(UnmanagedType.LPStr)] string pszNtcPassword,
                                                              [MarshalAs(UnmanagedType.LPStr)] string pszPjlPassword,
                                                              ref PjInfo4Rmia pPjInfo4Rmia,
                                                              ref int errCode);

        /// <summary>
        /// Takes the library handle as nint and the projector handle as IntPtr. Both are the same
        /// runtime type, so mixing the two spellings makes no difference at the native boundary.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdReleaseRmiaProjector(nint phPjDeviceLib, IntPtr phIRmiaProjector);

        /// <summary>
        /// All three structures are passed as pointers into the caller's storage. Their managed
        /// layouts must match the native definitions field for field, or the written data lands in
        /// the wrong members with no error raised.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdGetPjDeviceInfo(IntPtr dllHandle, IntPtr pjHandle, ref VisualDeviceInfo pDeviceInfo, ref RmiaModelInfo pModelInfo, ref RmiaPjSetting pPjSetting);

        /// <summary>
        /// Returns the grid-point manager as an opaque handle. The grid-point count, add, get and
        /// remove imports below take a handle in this position as their second argument.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern nint iiapjdGetGridPointManager(nint phPjDeviceLib, nint phIRmiaProjector);

        /// <summary>
        /// Returns the geometry-adjust manager handle that the GeoAdjustInfo count, add, get and
        /// remove imports take as their second argument.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern nint iiapjdGetGeoAdjustInfoManager(nint phPjDeviceLib, nint phIRmiaProjector);

        /// <summary>
        /// Same pattern as the grid-point manager getter, applied to lookup tables. The managed
        /// side never inspects the returned handle; it only passes it back.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern nint iiapjdGetLookUpTableManager(nint phPjDeviceLib, nint phIRmiaProjector);

        /// <summary>
        /// Colour-info counterpart of the manager getters. The returned handle is opaque, and
        /// nothing here checks it for zero before callers use it.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern nint iiapjdGetColorInfoManager(nint phPjDeviceLib, nint phIRmiaProjector);

        /// <summary>
        /// Black-level counterpart of the manager getters. Its handle is what the black-level
        /// count, add, get and remove imports take as their manager argument.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern nint iiapjdGetBlackLevelInfoManager(nint phPjDeviceLib, nint phIRmiaProjector);

        /// <summary>
        /// Takes only the library handle. The returned object handle is what the grid-point
        /// Initialize, setters, getters, serializer, Finalize and AddRmiaGridPoint expect.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern nint iiapjdCreateRmiaGridPoint(nint phPjDeviceLib);

        /// <summary>
        /// The count is unsigned 32-bit, the same type the get and remove imports take for their
        /// index, so a loop counter can be passed straight through without conversion.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern uint iiapjdGetRmiaGridPointCount(nint phPjDeviceLib, nint phIRmiaObjectMgrGP);

        /// <summary>
        /// Adds an existing grid-point object to the manager. The unsigned 32-bit result is
        /// returned to the caller without being interpreted anywhere in this class.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern uint iiapjdAddRmiaGridPoint(nint phPjDeviceLib, nint phIRmiaObjectMgrGP, nint phIRmiaGridPoint);

        /// <summary>
        /// Returns the grid point at an unsigned index as an opaque handle. The index is not
        /// checked against the count on the managed side.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern nint iiapjdGetRmiaGridPoint(nint phPjDeviceLib, nint phIRmiaObjectMgrGP, uint idx);

        /// <summary>
        /// Removes by index, not by handle. The class keeps no copy of the manager's contents, so
        /// any indexes a caller has cached are not updated here.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRemoveRmiaGridPointByIndex(nint phPjDeviceLib, nint phIRmiaObjectMgrGP, uint idx);

        /// <summary>
        /// Passes the camera and projector IDs as signed 32-bit integers and the name as a
        /// temporary null-terminated ANSI copy that exists only for the duration of the call.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGridPoint_Initialize(nint phPjDeviceLib,
                                                                 nint phIRmiaGridPoint,
                                                                 int CameraID,
                                                                 int ProjectorID,
                                                                 [MarshalAs(UnmanagedType.LPStr)] string pszName);


        /// <summary>
        /// The name comes back through a StringBuilder. The marshaler hands the native side a
        /// buffer sized from the builder's capacity and copies the text back afterwards, so the
        /// caller must give the builder enough capacity before the call.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGridPoint_GetNameInfo(nint phPjDeviceLib,
                                                                  nint phIRmiaGridPoint,
                                                                  ref int pCameraID,
                                                                  ref int pProjectorID,
                                                                  [MarshalAs(UnmanagedType.LPStr)] StringBuilder pszName);

        /// <summary>
        /// The grid-point info structure is passed by value, so the native side works on a copy of
        /// its fields and not on the caller's variable.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGridPoint_SetGridPointInfo(nint phPjDeviceLib,
                                                                       nint phIRmiaGridPoint,
                                                                       [In] RmiaGridPointInfo pGridPointInfo);

        /// <summary>
        /// Horizontal and vertical indexes select one detect point in the grid. The point itself is
        /// passed by value as a copy.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGridPoint_SetDetectPoint(nint phPjDeviceLib,
                                                                    nint phIRmiaGridPoint,
                                                                    int HorIdx, int VerIdx,
                                                                    [In] RmiaDetectPoint pDetectPoint);

        /// <summary>
        /// Passed by reference, so the native side fills the caller's structure in place and the
        /// managed variable holds the result once the call returns.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGridPoint_GetGridPointInfo(nint phPjDeviceLib,
                                                                       nint phIRmiaGridPoint,
                                                                       ref RmiaGridPointInfo pGridPointInfo);

        /// <summary>
        /// Reads one detect point, selected by horizontal and vertical index, into the caller's
        /// structure through a pointer.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGridPoint_GetDetectPoint(nint phPjDeviceLib,
                                                                     nint phIRmiaGridPoint,
                                                                     int HorIdx, int VerIdx,
                                                                     ref RmiaDetectPoint pDetectPoint);


        /// <summary>
        /// The file data travels as a string: the marshaler makes a temporary null-terminated ANSI
        /// copy, and the byte count goes separately as a 4-byte unsigned value. The count is passed
        /// independently of the converted text's length.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGridPoint_DeSerialize(nint phPjDeviceLib,
                                                                  nint phIRmiaGridPoint,
                                                                  [MarshalAs(UnmanagedType.LPStr)] string pbFileData,
                                                                  [MarshalAs(UnmanagedType.U4)] UInt32 dwDataSize);

        /// <summary>
        /// The buffer is a raw pointer, so allocation and freeing belong to the managed caller.
        /// dwDataSize carries its capacity in, and pdwWriteSize receives the native write count
        /// through a pointer.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGridPoint_Serialize(nint phPjDeviceLib,
                                                                 nint phIRmiaGridPoint,
                                                                 nint pbFileData,
                                                                 [MarshalAs(UnmanagedType.U4)] UInt32 dwDataSize,
                                                                 [MarshalAs(UnmanagedType.U4)] ref UInt32 pdwWriteSize);

        /// <summary>
        /// Takes the object handle by value, so the caller's handle variable still holds the same
        /// number after the call.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGridPoint_Finalize(nint phPjDeviceLib,
                                                               nint phIRmiaGridPoint);


        /// <summary>
        /// Creates a geometry-adjust object from the library handle alone. Its handle is the one
        /// that the sender, reader and data-utility imports take in their geometry-adjust
        /// parameters.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern nint iiapjdCreateRmiaGeoAdjustInfo(nint phPjDeviceLib);

        /// <summary>
        /// Count of geometry-adjust entries as unsigned 32-bit. The get and remove imports take an
        /// index of the same type.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern uint iiapjdGetRmiaGeoAdjustInfoCount(nint phPjDeviceLib, nint phIRmiaObjectMgrGAI);

        /// <summary>
        /// Adds an existing geometry-adjust object to the manager and returns an unsigned 32-bit
        /// result that is passed back unchanged.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern uint iiapjdAddRmiaGeoAdjustInfo(nint phPjDeviceLib, nint phIRmiaObjectMgrGAI, nint phIRmiaGeoAdjustInfo);

        /// <summary>
        /// Returns the entry at an unsigned index as an opaque handle.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern nint iiapjdGetRmiaGeoAdjustInfo(nint phPjDeviceLib, nint phIRmiaObjectMgrGAI, uint idx);

        /// <summary>
        /// The entry-point name has no ByIndex suffix, unlike the grid-point and colour imports,
        /// but it also removes by an unsigned index.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRemoveRmiaGeoAdjustInfo(nint phPjDeviceLib, nint phIRmiaObjectMgrGAI, uint idx);



        /// <summary>
        /// Initializes with a projector ID and an ANSI name. Unlike the grid-point initializer,
        /// there is no camera ID.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoAdjustInfo_Initialize(nint phPjDeviceLib,
                                                                     nint phIRmiaGeoAdjustInfo,
                                                                     int ProjectorID,
                                                                     [MarshalAs(UnmanagedType.LPStr)] string pszName);

        /// <summary>
        /// The name comes back as a raw char pointer written into pszName rather than into a caller
        /// buffer. The text therefore stays in native memory and has to be read through a
        /// pointer-to-string conversion.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoAdjustInfo_GetNameInfo(nint phPjDeviceLib,
                                                                     nint phIRmiaGeoAdjustInfo,
                                                                     ref int pProjectorID,
                                                                     ref IntPtr pszName);

        /// <summary>
        /// Although this is a setter, all five header tags are passed by reference. They travel as
        /// pointers to the caller's structures, which is why the wrapper must take them as ref too.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoAdjustInfo_SetHeaderInfo(nint phPjDeviceLib,
                                                                        nint phIRmiaGeoAdjustInfo,
                                                                        ref RmiaGeoVersionTag pVersionTag,
                                                                        ref RmiaGeoProjectorAddressTag pProjectorAddressTag,
                                                                        ref RmiaGeoProjectorTag pProjectorTag,
                                                                        ref RmiaGeoAutoCalibTag pAutoCalibTag,
                                                                        ref RmiaGeoGeometrySettingTag pGeometrySettingTag);

        /// <summary>
        /// Reads the same five header tags that SetHeaderInfo writes, each into the caller's
        /// structure through a pointer.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoAdjustInfo_GetHeaderInfo(nint phPjDeviceLib,
                                                                        nint phIRmiaGeoAdjustInfo,
                                                                        ref RmiaGeoVersionTag pVersionTag,
                                                                        ref RmiaGeoProjectorAddressTag pProjectorAddressTag,
                                                                        ref RmiaGeoProjectorTag pProjectorTag,
                                                                        ref RmiaGeoAutoCalibTag pAutoCalibTag,
                                                                        ref RmiaGeoGeometrySettingTag pGeometrySettingTag);


        /// <summary>
        /// Stores an other-screen tag, given as an opaque handle, at a signed index of the
        /// geometry-adjust object. Only the handle is passed, not the tag's data.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoAdjustInfo_SetOtherScreen(nint phPjDeviceLib,
                                                                         nint phIRmiaGeoAdjustInfo,
                                                                         int idx,
                                                                         nint pIOtherScreenTag);

        /// <summary>
        /// Returns the other-screen tag at a signed index as an opaque handle. The index is not
        /// checked on the managed side.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern nint iiapjdRmiaGeoAdjustInfo_GetOtherScreen(nint phPjDeviceLib,
                                                                         nint phIRmiaGeoAdjustInfo,
                                                                         int idx);


        /// <summary>
        /// The four edge-blend tags are passed by value as copies. This differs from the
        /// by-reference header tags of the same object.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoAdjustInfo_SetEdgeBlendInfo(nint phPjDeviceLib,
                                                                           nint phIRmiaGeoAdjustInfo,
                                                                           [In] RmiaGeoEdgeBlendSettingTag pEBSettingTag,
                                                                           [In] RmiaGeoEdgeBlendLocationTag pEBLocationTag,
                                                                           [In] RmiaGeoEdgeBlendBrightInsideTag pEBBrightInsideTag,
                                                                           [In] RmiaGeoEdgeBlendGammaDataTag pEBGammaDataTag);

        /// <summary>
        /// Fills the four edge-blend tags through pointers to the caller's structures.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoAdjustInfo_GetEdgeBlendInfo(nint phPjDeviceLib,
                                                                           nint phIRmiaGeoAdjustInfo,
                                                                           ref RmiaGeoEdgeBlendSettingTag pEBSettingTag,
                                                                           ref RmiaGeoEdgeBlendLocationTag pEBLocationTag,
                                                                           ref RmiaGeoEdgeBlendBrightInsideTag pEBBrightInsideTag,
                                                                           ref RmiaGeoEdgeBlendGammaDataTag pEBGammaDataTag);

        /// <summary>
        /// The byte array is passed as a pointer to its first element. Byte arrays are blittable,
        /// so the marshaler pins the array rather than copying it, and the count goes separately as
        /// a 4-byte unsigned value.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoAdjustInfo_DeSerialize(nint phPjDeviceLib,
                                                                      nint phIRmiaGeoAdjustInfo,
                                                                      [MarshalAs(UnmanagedType.LPArray)] byte[] pbFileData,
                                                                      [MarshalAs(UnmanagedType.U4)] UInt32 dwDataSize);

        /// <summary>
        /// Serializes into a raw buffer the caller supplies. The capacity goes in by value and the
        /// written size comes out through a pointer.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoAdjustInfo_Serialize(nint phPjDeviceLib,
                                                                     nint phIRmiaGeoAdjustInfo,
                                                                     nint pbFileData,
                                                                     [MarshalAs(UnmanagedType.U4)] UInt32 dwDataSize,
                                                                     [MarshalAs(UnmanagedType.U4)] ref UInt32 pdwWriteSize);

        /// <summary>
        /// Takes only the library and object handles and returns nothing, so a failure inside
        /// Finalize cannot be seen by the caller.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoAdjustInfo_Finalize(nint phPjDeviceLib,
                                                                   nint phIRmiaGeoAdjustInfo);



        /// <summary>
        /// Initialize for the other-screen tag takes no ID and no name, only the library and tag
        /// handles.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoOtherScreenTag_Initialize(nint phPjDeviceLib,
                                                                         nint phIRmiaGeoOtherScreenTag);

        /// <summary>
        /// Reports the tag's unit grid size through two pointers, horizontal first and vertical
        /// second.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoOtherScreenTag_GetUnitSize(nint phPjDeviceLib,
                                                                          nint phIRmiaGeoOtherScreenTag,
                                                                          ref int plUnitSizeHor,
                                                                          ref int plUnitSizeVe);

        /// <summary>
        /// Coordinates arrive as Y first, then X. The lookup-table item imports below take the
        /// opposite order, so arguments must not be copied between the two without swapping. The
        /// position is a copy passed by value.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoOtherScreenTag_SetScreenPos(nint phPjDeviceLib,
                                                                         nint phIRmiaGeoOtherScreenTag,
                                                                         int lUnitY,
                                                                         int lUnitX,
                                                                         [In] RmiaPosition2D pPosition);

        /// <summary>
        /// Reads the position at the given Y, X unit into the caller's structure through a pointer.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoOtherScreenTag_GetScreenPos(nint phPjDeviceLib,
                                                                         nint phIRmiaGeoOtherScreenTag,
                                                                         int lUnitY,
                                                                         int lUnitX,
                                                                         ref RmiaPosition2D pPosition);

        /// <summary>
        /// Takes the tag handle by value, so the caller's copy of the handle keeps the same value
        /// after Finalize.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoOtherScreenTag_Finalize(nint phPjDeviceLib,
                                                                       nint phIRmiaGeoOtherScreenTag);


        /// <summary>
        /// Lookup-table initialization carries a source ID, a destination ID and an ANSI name.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaLookUpTable_Initialize(nint phPjDeviceLib,
                                                                    nint phIRmiaLookUpTable,
                                                                    int SrcID,
                                                                    int DstID,
                                                                    [MarshalAs(UnmanagedType.LPStr)] string pszName);

        /// <summary>
        /// Returns the source and destination IDs through pointers and the name through a
        /// StringBuilder whose capacity bounds the text that can come back.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaLookUpTable_GetNameInfo(nint phPjDeviceLib,
                                                                     nint phIRmiaLookUpTable,
                                                                     ref int pSrcID,
                                                                     ref int pDstID,
                                                                     [MarshalAs(UnmanagedType.LPStr)] StringBuilder pszName);

        /// <summary>
        /// Sets horizontal and vertical unit counts as two signed 32-bit values.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaLookUpTable_SetUnitSize(nint phPjDeviceLib,
                                                                     nint phIRmiaLookUpTable,
                                                                     int lUnitSizeHor, int lUnitSizeVer);

        /// <summary>
        /// Reads back the horizontal and vertical unit counts into two caller variables.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaLookUpTable_GetUnitSize(nint phPjDeviceLib,
                                                                     nint phIRmiaLookUpTable,
                                                                     ref int plUnitSizeHor,
                                                                     ref int plUnitSizeVer);

        /// <summary>
        /// Item coordinates are X then Y here, the reverse of the other-screen position imports.
        /// The item structure is passed by value.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaLookUpTable_SetLutItem(nint phPjDeviceLib,
                                                                   nint phIRmiaLookUpTable,
                                                                   int lUnitX,
                                                                   int lUnitY,
                                                                   [In] RmiaLUT2D pLutItem);

        /// <summary>
        /// Reads one item at X, Y into the caller's structure through a pointer.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaLookUpTable_GetLutItem(nint phPjDeviceLib,
                                                                    nint phIRmiaLookUpTable,
                                                                    int lUnitX,
                                                                    int lUnitY,
                                                                    ref RmiaLUT2D pLutItem);

        /// <summary>
        /// Finalize for a single lookup table. It takes only the library and table handles.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaLookUpTable_Finalize(nint phPjDeviceLib,
                                                                  nint phIRmiaLookUpTable);


        /// <summary>
        /// Returns the new list handle typed as IntPtr, the same runtime type as the nint used by
        /// most of the other imports.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiapjdCreateRmiaLookUpTableList(nint phPjDeviceLib);

        /// <summary>
        /// Unlike the grid-point and geometry-adjust counts, this count and the matching index
        /// arguments are signed 32-bit.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiapjdGetRmiaLookUpTableListCount(nint phPjDeviceLib,
                                                                    nint phIRmiaObjectMgrLUTL);

        /// <summary>
        /// Adds a list object to the manager. The signed result is passed back without being
        /// examined.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiapjdAddRmiaLookUpTableList(nint phPjDeviceLib,
                                                              nint phIRmiaObjectMgrLUTL,
                                                              nint phIRmiaLookUpTableList);

        /// <summary>
        /// Returns the list at a signed index as an IntPtr handle.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiapjdGetRmiaLookUpTableList(nint phPjDeviceLib,
                                                                  nint phIRmiaObjectMgrLUTL,
                                                                  int idx);

        /// <summary>
        /// Removes the list at a signed index.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRemoveRmiaLookUpTableList(nint phPjDeviceLib,
                                                                  nint phIRmiaObjectMgrLUTL,
                                                                  int idx);


        /// <summary>
        /// List initialization takes only a name, with no IDs.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaLookUpTableList_Initialize(nint phPjDeviceLib,
                                                                       nint phIRmiaLookUpTableList,
                                                                       [MarshalAs(UnmanagedType.LPStr)] string pszName);

        /// <summary>
        /// The list name comes back through a StringBuilder buffer sized by the caller's capacity.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaLookUpTableList_GetNameInfo(nint phPjDeviceLib,
                                                                        nint phIRmiaLookUpTableList,
                                                                        [MarshalAs(UnmanagedType.LPStr)] StringBuilder pszName);

        /// <summary>
        /// Appends a single lookup-table handle to the list object.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaLookUpTableList_AddLUT(nint phPjDeviceLib,
                                                                   nint phIRmiaLookUpTableList,
                                                                   nint pILUTL);

        /// <summary>
        /// The list size comes back through a pointer to a 4-byte value that the managed side holds
        /// in a signed int.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaLookUpTableList_GetLUTListSize(nint phPjDeviceLib,
                                                                           nint phIRmiaLookUpTableList,
                                                                           [MarshalAs(UnmanagedType.U4)] ref int pdwListSize);

        /// <summary>
        /// Returns one table handle from the list by index. The index is marshalled as a 4-byte
        /// unsigned value even though the managed type is int.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern nint iiapjdRmiaLookUpTableList_GetLut(nint phPjDeviceLib,
                                                                   nint phIRmiaLookUpTableList,
                                                                   [MarshalAs(UnmanagedType.U4)] int dwListIdx);


        /// <summary>
        /// The text is marshalled as a temporary ANSI copy. The accompanying integer is named as a
        /// list index on both sides and is passed as a 4-byte value.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaLookUpTableList_DeSerialize(nint phPjDeviceLib,
                                                                        nint phIRmiaLookUpTableList,
                                                                        [MarshalAs(UnmanagedType.LPStr)] string pbFileData,
                                                                        [MarshalAs(UnmanagedType.U4)] int dwListIdx);

        /// <summary>
        /// Uses the same raw-buffer pattern as the grid-point serializer, but with signed int sizes
        /// that are marshalled as 4-byte unsigned values.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaLookUpTableList_Serialize(nint phPjDeviceLib,
                                                                      nint phIRmiaLookUpTableList,
                                                                      nint pbFileData,
                                                                      [MarshalAs(UnmanagedType.U4)] int dwDataSize,
                                                                     [MarshalAs(UnmanagedType.U4)] ref int pdwWriteSize);

        /// <summary>
        /// Finalize for a lookup-table list.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaLookUpTableList_Finalize(nint phPjDeviceLib,
                                                                     nint phIRmiaLookUpTableList);


        /// <summary>
        /// Creates a colour-info object from the library handle only.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern nint iiapjdCreateRmiaGeoColorInfo(nint phPjDeviceLib);

        /// <summary>
        /// Signed count of the colour-info entries held by a colour manager.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiapjdGetRmiaGeoColorInfoCount(nint phPjDeviceLib,
                                                                nint phIRmiaObjectMgrGCI);

        /// <summary>
        /// Adds a colour-info object to the manager and returns a signed result.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiapjdAddRmiaGeoColorInfo(nint phPjDeviceLib,
                                                           nint phIRmiaObjectMgrGCI,
                                                           nint phIRmiaGeoColorInfo);

        /// <summary>
        /// Returns the colour-info entry at a signed index as an IntPtr handle.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiapjdGetRmiaGeoColorInfo(nint phPjDeviceLib,
                                                              nint phIRmiaObjectMgrGCI,
                                                              int idx);

        /// <summary>
        /// Removes a colour-info entry at a signed index.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRemoveRmiaGeoColorInfoByIndex(nint phPjDeviceLib,
                                                                      nint phIRmiaObjectMgrGCI,
                                                                      int idx);


        /// <summary>
        /// Initializes with a projector ID and an ANSI name, the same shape as the geometry-adjust
        /// initializer.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoColorInfo_Initialize(nint phPjDeviceLib,
                                                                    nint phIRmiaGeoColorInfo,
                                                                    int ProjectorID,
                                                                    [MarshalAs(UnmanagedType.LPStr)] string pszName);

        /// <summary>
        /// Returns the projector ID through a pointer and the name through a caller-sized
        /// StringBuilder.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoColorInfo_GetNameInfo(nint phPjDeviceLib,
                                                                     nint phIRmiaGeoColorInfo,
                                                                     ref int ProjectorID,
                                                                     [MarshalAs(UnmanagedType.LPStr)] StringBuilder pszName);

        /// <summary>
        /// Here the three header tags are passed by value as copies, whereas the geometry-adjust
        /// header setter passes its tags by reference.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoColorInfo_SetHeaderInfo(nint phPjDeviceLib,
                                                                       nint phIRmiaGeoColorInfo,
                                                                       [In] RmiaGeoVersionTag pVersionTag,
                                                                       [In] RmiaGeoProjectorAddressTag pProjectorAddressTag,
                                                                       [In] RmiaGeoProjectorTag pProjectorTag);

        /// <summary>
        /// Reads the three header tags into the caller's structures through pointers.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoColorInfo_GetHeaderInfo(nint phPjDeviceLib,
                                                                       nint phIRmiaGeoColorInfo,
                                                                       ref RmiaGeoVersionTag pVersionTag,
                                                                       ref RmiaGeoProjectorAddressTag pProjectorAddressTag,
                                                                       ref RmiaGeoProjectorTag pProjectorTag);

        /// <summary>
        /// The colour-matching tag is passed by value, so the native side receives a copy.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoColorInfo_SetColorMatching(nint phPjDeviceLib,
                                                                         nint phIRmiaGeoColorInfo,
                                                                         [In] RmiaGeoColorMatchingTag pColorMatchingTag);

        /// <summary>
        /// Reads the colour-matching tag into the caller's structure.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoColorInfo_GetColorMatching(nint phPjDeviceLib,
                                                                          nint phIRmiaGeoColorInfo,
                                                                          ref RmiaGeoColorMatchingTag pColorMatchingTag);

        /// <summary>
        /// The picture tag is passed by value as a copy.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoColorInfo_SetPicture(nint phPjDeviceLib, 
                                                                    nint phIRmiaGeoColorInfo,
                                                                    [In] RmiaGeoPictureTag pPictureTag);

        /// <summary>
        /// Reads the picture tag into the caller's structure.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoColorInfo_GetPicture(nint phPjDeviceLib,
                                                                    nint phIRmiaGeoColorInfo,
                                                                    ref RmiaGeoPictureTag pPictureTag);


        /// <summary>
        /// Deserializes from a pinned byte array, with the count passed as an unsigned 32-bit
        /// value.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoColorInfo_DeSerialize(nint phPjDeviceLib,
                                                                     nint phIRmiaGeoColorInfo,
                                                                     [MarshalAs(UnmanagedType.LPArray)] byte[] pbFileData,
                                                                     [MarshalAs(UnmanagedType.U4)] UInt32 dwDataSize);

        /// <summary>
        /// The output is a managed byte array rather than a raw pointer. Bytes are blittable, so
        /// the pinned array is written in place and no unmanaged buffer is needed.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoColorInfo_Serialize(nint phPjDeviceLib,
                                                                   nint phIRmiaLookUpTableList,
                                                                   [Out][MarshalAs(UnmanagedType.LPArray)] byte[] pbFileData,
                                                                   [MarshalAs(UnmanagedType.U4)] UInt32 dwDataSize,
                                                                   [MarshalAs(UnmanagedType.U4)] ref UInt32 pdwWriteSize);

        /// <summary>
        /// Finalize for a colour-info object.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoColorInfo_Finalize(nint phPjDeviceLib,
                                                                  nint phIRmiaGeoColorInfo);


        /// <summary>
        /// Creates a black-level object from the library handle alone.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern nint iiapjdCreateRmiaGeoBlackLevelInfo(nint phPjDeviceLib);

        /// <summary>
        /// The get and remove imports for this manager take a signed int index, so a caller that
        /// loops over the pointer-sized count has to narrow it to int.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern nint iiapjdGetRmiaGeoBlackLevelInfoCount(nint phPjDeviceLib,
                                                                      nint phIRmiaObjectMgrBLI);

        /// <summary>
        /// Adds a black-level object to the manager. The int result is passed back unexamined.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiapjdAddRmiaGeoBlackLevelInfo(nint phPjDeviceLib,
                                                                nint phIRmiaObjectMgrBLI,
                                                                nint phIRmiaGeoBlackLevelInfo);

        /// <summary>
        /// Returns the black-level entry at a signed index.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiapjdGetRmiaGeoBlackLevelInfo(nint phPjDeviceLib,
                                                                   nint phIRmiaObjectMgrBLI,
                                                                   int idx);

        /// <summary>
        /// Removes the black-level entry at a signed index.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRemoveRmiaGeoBlackLevelInfoByIndex(nint phPjDeviceLib,
                                                                           nint phIRmiaObjectMgrBLI,
                                                                           int idx);

        /// <summary>
        /// Initializes with a projector ID and an ANSI name.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoBlackLevelInfo_Initialize(nint phPjDeviceLib,
                                                                         nint phIRmiaGeoBlackLevelInfo,
                                                                         int ProjectorID,
                                                                         [MarshalAs(UnmanagedType.LPStr)] string pszName);

        /// <summary>
        /// Writes the projector ID through a pointer and the name into a caller-sized
        /// StringBuilder.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoBlackLevelInfo_GetNameInfo(nint phPjDeviceLib,
                                                                          nint phIRmiaGeoColorInfo,
                                                                          ref int ProjectorID,
                                                                          [MarshalAs(UnmanagedType.LPStr)] StringBuilder pszName);

        /// <summary>
        /// The header tags are passed by value, matching the colour-info form rather than the
        /// geometry-adjust form.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoBlackLevelInfo_SetHeaderInfo(nint phPjDeviceLib,
                                                                            nint phIRmiaGeoColorInfo,
                                                                            [In] RmiaGeoVersionTag pVersionTag,
                                                                            [In] RmiaGeoProjectorAddressTag pProjectorAddressTag,
                                                                            [In] RmiaGeoProjectorTag pProjectorTag);


        /// <summary>
        /// Reads the three header tags through pointers into the caller's structures.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoBlackLevelInfo_GetHeaderInfo(nint phPjDeviceLib,
                                                                             nint phIRmiaGeoColorInfo,
                                                                             ref RmiaGeoVersionTag pVersionTag,
                                                                             ref RmiaGeoProjectorAddressTag pProjectorAddressTag,
                                                                             ref RmiaGeoProjectorTag pProjectorTag);

        /// <summary>
        /// The four edge-blend tags are passed as pointers to the caller's structures. The fourth
        /// is a bright-outside tag, where the geometry-adjust form has a gamma-data tag.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void iiapjdRmiaGeoBlackLevelInfo_SetEdgeBlendInfo(nint phPjDeviceLib,
                                                                               nint phIRmiaGeoBlackLevelInfo,
                                                                               [In] ref RmiaGeoEdgeBlendSettingTag pEBSettingTag,
                                                                               [In] ref RmiaGeoEdgeBlendLocationTag pEBLocationTag,
                                                                               [In] ref RmiaGeoEdgeBlendBrightInsideTag pEBBrightInsideTag,
                                                                               [In] ref RmiaGeoEdgeBlendBrightOutsideTag pEBBrightOutsideTag);

        /// <summary>
        /// Reads the same four tags into the caller's structures through pointers.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoBlackLevelInfo_GetEdgeBlendInfo(nint phPjDeviceLib,
                                                                               nint phIRmiaGeoBlackLevelInfo,
                                                                               ref RmiaGeoEdgeBlendSettingTag pEBSettingTag,
                                                                               ref RmiaGeoEdgeBlendLocationTag pEBLocationTag,
                                                                               ref RmiaGeoEdgeBlendBrightInsideTag pEBBrightInsideTag,
                                                                               ref RmiaGeoEdgeBlendBrightOutsideTag pEBBrightOutsideTag);


        /// <summary>
        /// Passes the black-level location tag by pointer even though this is a setter.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoBlackLevelInfo_SetGeoBlackLevelInfo(nint phPjDeviceLib, 
                                                                                   nint phIRmiaGeoBlackLevelInfo,
                                                                                   [In] ref RmiaGeoBlackLevelLocationTag pBLLocationTag);


        /// <summary>
        /// Reads the location tag into the caller's structure.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoBlackLevelInfo_GetGeoBlackLevelInfo(nint phPjDeviceLib,
                                                                                   nint phIRmiaGeoBlackLevelInfo,
                                                                                   ref RmiaGeoBlackLevelLocationTag pBLLocationTag);

        /// <summary>
        /// Deserializes from a pinned byte array. Here the count is a signed int marshalled as a
        /// 4-byte unsigned value.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoBlackLevelInfo_DeSerialize(nint phPjDeviceLib, 
                                                                          nint phIRmiaGeoBlackLevelInfo,
                                                                          [MarshalAs(UnmanagedType.LPArray)] byte[] pbFileData,
                                                                          [MarshalAs(UnmanagedType.U4)] int dwDataSize);

        /// <summary>
        /// Serializes into the caller's byte array in place, with the capacity going in and the
        /// written size coming out through a pointer.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoBlackLevelInfo_Serialize(nint phPjDeviceLib, 
                                                                         nint phIRmiaLookUpTableList,
                                                                         [Out][MarshalAs(UnmanagedType.LPArray)] byte[] pbFileData,
                                                                         [MarshalAs(UnmanagedType.U4)] UInt32 dwDataSize,
                                                                         [MarshalAs(UnmanagedType.U4)] ref UInt32 pdwWriteSize);


        /// <summary>
        /// Finalize for a black-level object.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoBlackLevelInfo_Finalize(nint phPjDeviceLib, 
                                                                       nint phIRmiaGeoBlackLevelInfo);

        /// <summary>
        /// Creates a mask-frame object from the library handle.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiapjdCreateRmiaGeoMaskFrame(nint phPjDeviceLib);


        /// <summary>
        /// Initializes the mask frame with a projector ID and an ANSI name.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoMaskFrame_Initialize(nint phPjDeviceLib, 
                                                                    nint phIRmiaGeoMaskFrame, 
                                                                    int iProjectorID,
                                                                    [MarshalAs(UnmanagedType.LPStr)] string pszName);

        /// <summary>
        /// The frame size is passed by value as a copy.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoMaskFrame_AllocFrameBuffer(nint phPjDeviceLib,
                                                                          nint phIRmiaGeoMaskFrame,
                                                                          [In] RmiaUnitSize pFrameSize);

        /// <summary>
        /// Reports both the frame size and the mask data size through pointers. The data size is a
        /// 4-byte value.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoMaskFrame_GetMaskFrameDataSize(nint phPjDeviceLib,
                                                                              nint phIRmiaGeoMaskFrame,
                                                                              ref RmiaUnitSize pFrameSize,
                                                                              [MarshalAs(UnmanagedType.U4)] ref int dwMaskDataSize);

        /// <summary>
        /// sMaskData is a raw pointer and dwInputSize its capacity, so the managed caller owns the
        /// memory behind it. The frame size and the data size come back through pointers.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoMaskFrame_AccessMaskInfo(nint phPjDeviceLib,
                                                                        nint phIRmiaGeoMaskFrame,
                                                                        ref RmiaUnitSize pFrameSize,
                                                                        nint sMaskData,
                                                                        int dwInputSize,
                                                                        [MarshalAs(UnmanagedType.U4)] ref int dwMaskDataSize);



        /// <summary>
        /// Creates a mask-line object from the library handle.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiapjdCreateRmiaGeoMaskLine(nint phPjDeviceLib);

        /// <summary>
        /// Remove returns a pointer-sized value, which the wrapper hands back unchanged.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiapjdRemoveRmiaGeoMaskLine(nint phPjDeviceLib, nint phIRmiaGeoMaskLine);

        /// <summary>
        /// Initializes with a projector ID and an input-only ANSI name.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoMaskLine_Initialize(nint phPjDeviceLib, nint phIRmiaGeoMaskLine,
                                                                   int iProjectorID,
                                                                    [In][MarshalAs(UnmanagedType.LPStr)] string pszName);

        /// <summary>
        /// Reads the projector ID through a pointer.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoMaskLine_GetProjectorID(nint phPjDeviceLib,
                                                                       nint phIRmiaGeoMaskLine,
                                                                       ref int iProjectorID);

        /// <summary>
        /// The frame size is passed as a pointer even though this is a setter.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoMaskLine_SetFrameSize(nint phPjDeviceLib,
                                                                     nint phIRmiaGeoMaskLine,
                                                                     ref RmiaUnitSize pFrameSize);

        /// <summary>
        /// Reads the frame size into the caller's structure.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoMaskLine_GetFrameSize(nint phPjDeviceLib,
                                                                     nint phRmiaGeoMaskLine,
                                                                     ref RmiaUnitSize pFrameSize);


        /// <summary>
        /// The availability flag is a plain int here while the getter uses ref bool. Both are four
        /// bytes wide under default marshalling, so a caller can pass 1 for true and 0 for false.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoMaskLine_SetLineInfo(nint phPjDeviceLib,
                                                                    nint phRmiaGeoMaskLine,
                                                                    int idx,
                                                                    int bAvailable,
                                                                    [In] RmiaPosition2D pStartPos,
                                                                    [In] RmiaPosition2D pEndPos);

        /// <summary>
        /// The flag comes back as a 4-byte BOOL converted to bool, so any nonzero native value
        /// reads as true. The start and end positions are filled through pointers.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoMaskLine_GetLineInfo(nint phPjDeviceLib,
                                                                    nint phRmiaGeoMaskLine,
                                                                    int idx,
                                                                    ref bool pbAvailable,
                                                                    ref RmiaPosition2D pStartPos,
                                                                    ref RmiaPosition2D pEndPos);

        /// <summary>
        /// Each bool travels as a 4-byte BOOL, the default for platform-invoke bool parameters.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoMaskLine_SetMaskFuncInfo(nint phPjDeviceLib,
                                                                       nint phRmiaGeoMaskLine,
                                                                       bool isAvailableBitmapMask,
                                                                       bool isAvailableLineMask,
                                                                       bool isBitmapInvertON,
                                                                       bool isLineInvertON);

        /// <summary>
        /// Reads all four flags back through pointers to 4-byte BOOL values.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoMaskLine_GetMaskFuncInfo(nint phPjDeviceLib,
                                                                       nint phRmiaGeoMaskLine,
                                                                       ref bool isAvailableBitmapMask,
                                                                       ref bool isAvailableLineMask,
                                                                       ref bool isBitmapInvertON,
                                                                       ref bool isLineInvertON);



        /// <summary>
        /// Creates a flexible-uniformity object from the library handle.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiapjdCreateRmiaGeoUniformityFlexible(nint phPjDeviceLib);

        /// <summary>
        /// Removes a flexible-uniformity object by handle rather than by index.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRemoveRmiaGeoUniformityFlexible(nint phPjDeviceLib, nint phIRmiaGeoUniformityFlexible);

        /// <summary>
        /// Initializes the object given in the second argument with a projector ID and an
        /// input-only ANSI name.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoUniformityFlexible_Initialize(nint phPjDeviceLib, nint phIRmiaGeoMaskLine,
                                                                   int iProjectorID,
                                                                    [In][MarshalAs(UnmanagedType.LPStr)] string pszName);

        /// <summary>
        /// Takes one rectangle and one float RGB colour, both copied by value.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoUniformityFlexible_SetFlexibleInfo(nint phPjDeviceLib,
                                                                                   nint phIRmiaGeoMaskLine,
                                                                                   [In] RmiaRect pChangeRange,
                                                                                   [In] RmiaColorFloatRGB pColorRGB);

        /// <summary>
        /// The mode flag is marshalled as a 4-byte BOOL.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoUniformityFlexible_SetFlexibleMode(nint phPjDeviceLib,
                                                                                   nint phIRmiaGeoUniformityFlexible,
                                                                                   bool bMode);

        /// <summary>
        /// Reports the change rectangle and the colour entry count through pointers. The count is
        /// 64-bit.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoUniformityFlexible_GetFlexibleInfoSize(nint phPjDeviceLib,
                                                                                      nint phIRmiaGeoUniformityFlexible,
                                                                                      ref RmiaRect pChangeRange,
                                                                                      ref long pllColorRgbSize);

        /// <summary>
        /// Fills a caller-owned colour array marked [Out]. The input capacity and the available
        /// count are 64-bit, and the array itself is marshalled without a size hint.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoUniformityFlexible_GetFlexibleInfo(nint phPjDeviceLib,
                                                                                  nint phIRmiaGeoUniformityFlexible,
                                                                                  ref RmiaRect pChangeRange,
                                                                                  [Out][MarshalAs(UnmanagedType.LPArray)] RmiaColorFloatRGB[] pColorRGB,
                                                                                  long llInputArraySize,
                                                                                  ref long pllAvailArraySize);

        /// <summary>
        /// Reads the mode flag through a pointer to a 4-byte BOOL.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoUniformityFlexible_GetFlexibleMode(nint phPjDeviceLib,
                                                                                   nint phIRmiaGeoUniformityFlexible,
                                                                                   ref bool bMode);

        /// <summary>
        /// Reads the flexible-uniformity mode flag into bMode.
        /// </summary>
        public void RmiaGeoUniformityFlexible_GetFlexibleMode(nint iPjDeviceLib,
                                                                    nint iIRmiaGeoUniformityFlexible,
                                                                    ref bool bMode)
        {
            // This wrapper sits among the imports rather than with the other uniformity wrappers
            // further down. It forwards the caller's variable by reference.
            iiapjdRmiaGeoUniformityFlexible_GetFlexibleMode(iPjDeviceLib, iIRmiaGeoUniformityFlexible, ref bMode);
        }



        /// <summary>
        /// Creates a gradient-uniformity object from the library handle.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiapjdCreateRmiaGeoUniformityGradient(nint phPjDeviceLib);

        /// <summary>
        /// Removes a gradient object by handle.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRemoveRmiaGeoUniformityGradient(nint phPjDeviceLib, nint phIRmiaGeoUniformityGradient);

        /// <summary>
        /// Initializes the gradient object with a projector ID and an input-only ANSI name.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoUniformityGradient_Initialize(nint phPjDeviceLib, nint phIRmiaGeoUniformityGradient,
                                                                   int iProjectorID,
                                                                    [In][MarshalAs(UnmanagedType.LPStr)] string pszName);

        /// <summary>
        /// Two WRGB colours are passed by value, one named V and one named H.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoUniformityGradient_SetGradientInfo(nint phPjDeviceLib,
                                                   nint phIRmiaGeoMaskLine,
                                                   [In] RmiaColorWRGB pColorWRGBV,
                                                   [In] RmiaColorWRGB pColorWRGBH);

        /// <summary>
        /// Reads the V and H colours back through pointers into the caller's structures.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaGeoUniformityGradient_GetGradientInfo(nint phPjDeviceLib,
                                                                                   nint phIRmiaGeoUniformityGradient,
                                                                                   ref RmiaColorWRGB pColorWRGBV,
                                                                                   ref RmiaColorWRGB pColorWRGBH);


        /// <summary>
        /// Creates the setting-sender object. Every RmiaSettingSender import takes a handle of this
        /// kind.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiapjdCreateRmiaSettingSender(nint phPjDeviceLib);

        /// <summary>
        /// Removes the sender object by handle.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRemoveRmiaSettingSender(nint phPjDeviceLib, nint phIRmiaSettingSender);

        /// <summary>
        /// Sends warp data taken from a geometry-adjust object. The parameter structure is passed
        /// as a pointer.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaSettingSender_SendWarpDataTemp(nint phPjDeviceLib,
                                                                          nint phIRmiaSettingSender,
                                                                          nint phIRmiaProjector,
                                                                          ref RmiaWarpSendParam pWarpSendParam,
                                                                          nint phIRmiaGeoAdjustInfo);

        /// <summary>
        /// Same shape as SendWarpDataTemp; only the entry point differs.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaSettingSender_SendWarpDataMem(nint phPjDeviceLib,
                                                                          nint phIRmiaSettingSender,
                                                                          nint phIRmiaProjector,
                                                                          ref RmiaWarpSendParam pWarpSendParam,
                                                                          nint phIRmiaGeoAdjustInfo);

        /// <summary>
        /// The by-path forms take a file path instead of a geometry-adjust handle and return a
        /// 64-bit result.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern long iiapjdRmiaSettingSender_SendWarpDataTempByPath(nint phPjDeviceLib,
                                                                          nint phIRmiaSettingSender,
                                                                          nint phIRmiaProjector,
                                                                          ref RmiaWarpSendParam pWarpSendParam,
                                                                          [MarshalAs(UnmanagedType.LPStr)] string prjPath);

        /// <summary>
        /// Mem counterpart of the Temp by-path send, also returning a 64-bit result and passing the
        /// parameters by pointer.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern long iiapjdRmiaSettingSender_SendWarpDataMemByPath(nint phPjDeviceLib,
                                                                          nint phIRmiaSettingSender,
                                                                          nint phIRmiaProjector,
                                                                          ref RmiaWarpSendParam pWarpSendParam,
                                                                          [MarshalAs(UnmanagedType.LPStr)] string prjPath);

        /// <summary>
        /// The layout is three signed counts named V, H and S. No projector handle is involved.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaSettingSender_SetLayout(nint phPjDeviceLib,
                                                                    nint phIRmiaSettingSender,
                                                                    int lVNum,
                                                                    int lHNum,
                                                                    int lSNum);


        /// <summary>
        /// 疑似エラーブレンディング・手動ブラックレベルデータの転送
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaSettingSender_SendEBBLAllDataManual(uint type,
                                                                    nint iPjDeviceLib,
                                                                    nint phIRmiaSettingSender,
                                                                    nint phIRmiaProjector,
                                                                    RmiaGeoEBBLMaunalTag rmiaGeoEBBLMaunalTag);


        /// <summary>
        /// Takes only the library, sender and projector handles, with no data object and no return
        /// value.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaSettingSender_SendEdgeBlendingSaveData(nint iPjDeviceLib,
                                                                          nint phIRmiaSettingSender,
                                                                          nint phIRmiaProjector);

        /// <summary>
        /// Sends a single signed gamma value for the projector.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaSettingSender_SendEdgeBlendingUserGamma(nint iPjDeviceLib,
                                                                          nint phIRmiaSettingSender,
                                                                          nint phIRmiaProjector,
                                                                          int gamma);

        /// <summary>
        /// A read that is declared on the sender. The gamma value comes back through a pointer.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaSettingSender_GetEdgeBlendingUserGamma(nint iPjDeviceLib,
                                                                          nint phIRmiaSettingSender,
                                                                          nint phIRmiaProjector,
                                                                          ref int gamma);

        /// <summary>
        /// Sends edge-blending data from a geometry-adjust object handle.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaSettingSender_SendEdgeBlendingData(nint phPjDeviceLib,
                                                                      nint phIRmiaSettingSender,
                                                                      nint phIRmiaProjector,
                                                                      nint phIRmiaGeoAdjustInfo);

        /// <summary>
        /// File-path form of the edge-blend send, with a colour flag marshalled as a 4-byte BOOL.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaSettingSender_SendEdgeBlendingDataByPath(nint phPjDeviceLib,
                                                      nint phIRmiaSettingSender,
                                                      nint phIRmiaProjector,
                                                      [MarshalAs(UnmanagedType.LPStr)] string prjPath,
                                                      bool isColorEnable);
        /// <summary>
        /// Sends black-level edge-blend data from a geometry-adjust handle, controlled by a 4-byte
        /// BOOL flag.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaSettingSender_SendEdgeBlendingBLKData(nint phPjDeviceLib,
                                                                      nint phIRmiaSettingSender,
                                                                      nint phIRmiaProjector,
                                                                      nint phIRmiaGeoAdjustInfo,
                                                                      bool bBLKFlag);

        /// <summary>
        /// Sends colour data from a colour-info handle.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaSettingSender_SendColorData(nint phPjDeviceLib,
                                                                        nint phIRmiaSettingSender,
                                                                        nint phIRmiaProjector,
                                                                        nint phIRmiaGeoColorInfo);


        /// <summary>
        /// Sends white-balance data, also taken from a colour-info handle.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaSettingSender_SendWhiteBalanceData(nint phPjDeviceLib,
                                                                               nint phIRmiaSettingSender,
                                                                               nint phIRmiaProjector,
                                                                               nint phIRmiaGeoColorInfo);


        /// <summary>
        /// The mask parameter structure is passed by value as a copy.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaSettingSender_SendMaskFrameData(nint phPjDeviceLib,
                                                                            nint phIRmiaSettingSender,
                                                                            nint phIRmiaProjector,
                                                                            [In] RmiaMaskSendParam pMaskSendParam,
                                                                            nint phIRmiaGeoMaskFrame);

        /// <summary>
        /// The by-path form passes the mask parameters by pointer, unlike SendMaskFrameData.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaSettingSender_SendMaskFrameDataByPath(nint phPjDeviceLib,
                                                                            nint phIRmiaSettingSender,
                                                                            nint phIRmiaProjector,
                                                                           ref RmiaMaskSendParam pMaskSendParam,
                                                                           [MarshalAs(UnmanagedType.LPStr)] string filePath);

        /// <summary>
        /// Mask-line send with its parameters passed by pointer.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaSettingSender_SendMaskLineData(nint phPjDeviceLib,
                                                                            nint phIRmiaSettingSender,
                                                                            nint phIRmiaProjector,
                                                                            ref RmiaMaskSendParam pMaskSendParam,
                                                                            nint phIRmiaGeoMaskLine);


        /// <summary>
        /// Sends gradient uniformity from a gradient object handle.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaSettingSender_SendUniformityGCData(nint phPjDeviceLib,
                                                                    nint phIRmiaSettingSender,
                                                                    nint phIRmiaProjector,
                                                                    nint phIRmiaGeoUniformityGradient);

        /// <summary>
        /// Sends flexible uniformity from an object handle, with the send parameters passed by
        /// value.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaSettingSender_SendUniformityFCData(nint phPjDeviceLib,
                                                                    nint phIRmiaSettingSender,
                                                                    nint phIRmiaProjector,
                                                                    [In] RmiaUniformitySendParam pUniformitySendParam,
                                                                    nint phIRmiaGeoUniformityFlexible);

        /// <summary>
        /// Array form: the rectangle and parameters are copied by value, and the colour array is
        /// passed as a pointer with no element count alongside it.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaSettingSender_SendUniformityFCDataArray(nint phPjDeviceLib,
                                                                    nint phIRmiaSettingSender,
                                                                    nint phIRmiaProjector,
                                                                    [In] RmiaUniformitySendParam pUniformitySendParam,
                                                                    [In] RmiaRect changeArea,
                                                                    [In][MarshalAs(UnmanagedType.LPArray)] RmiaColorFloatRGB[] pColorRGB);




        /// <summary>
        /// Creates the setting-reader object that the Read and Download imports take.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiapjdCreateRmiaSettingReader(nint phPjDeviceLib);

        /// <summary>
        /// Removes the reader object by handle.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRemoveRmiaSettingReader(nint phPjDeviceLib, nint phIRmiaSettingReader);

        /// <summary>
        /// The warp parameters are copied by value, while the geometry-adjust handle is passed as a
        /// pointer to the caller's variable so that a handle can be written back.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaSettingReader_ReadWarpDataTemp(nint phPjDeviceLib,
                                                                           nint phIRmiaSettingReader,
                                                                           nint phIRmiaProjector,
                                                                           [In] RmiaWarpSendParam pWarpReadParam,
                                                                           ref nint phIRmiaGeoAdjustInfo);

        /// <summary>
        /// Here the parameters go by pointer and the geometry-adjust handle goes by value, the
        /// reverse of ReadWarpDataTemp.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaSettingReader_ReadWarpDataMem(nint phPjDeviceLib,
                                                                          nint phIRmiaSettingReader,
                                                                          nint phIRmiaProjector,
                                                                          ref RmiaWarpSendParam pWarpReadParam,
                                                                          nint phIRmiaGeoAdjustInfo);

        /// <summary>
        /// 疑似エラーブレンディング・手動ブラックレベルデータの取得
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaSettingReader_ReadEBBLAllDataManual(uint type,
                                                                    nint phPjDeviceLib,
                                                                    nint phIRmiaSettingReader,
                                                                    nint phIRmiaProjector,
                                                                    ref RmiaGeoEBBLMaunalTag pRmiaGeoEBBLMaunalTag);


        /// <summary>
        /// Reads edge-blending data into a geometry-adjust object given by value.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaSettingReader_ReadEdgeBlendingData(nint phPjDeviceLib,
                                                                       nint phIRmiaSettingReader,
                                                                       nint phIRmiaProjector,
                                                                       nint phIRmiaGeoAdjustInfo);

        /// <summary>
        /// Reads black-level edge-blend data into a black-level object given by value.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaSettingReader_ReadEdgeBlendingBLKData(nint phPjDeviceLib,
                                                                         nint phIRmiaSettingReader,
                                                                         nint phIRmiaProjector,
                                                                         nint phIRmiaGeoBlackLevelInfo);

        /// <summary>
        /// Reads colour data into a colour-info object given by value.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaSettingReader_ReadColorData(nint phPjDeviceLib,
                                                                         nint phIRmiaSettingReader,
                                                                         nint phIRmiaProjector,
                                                                         nint phIRmiaGeoColorInfo);


        /// <summary>
        /// Unlike ReadColorData, the colour-info handle is passed as a pointer to the caller's
        /// variable.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaSettingReader_ReadWhiteBalanceData(nint phPjDeviceLib,
                                                                                nint phIRmiaSettingReader,
                                                                                nint phIRmiaProjector,
                                                                                ref nint phIRmiaGeoColorInfo);


        /// <summary>
        /// Reads a mask frame. The read parameters are passed by pointer.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaSettingReader_ReadMaskFrameData(nint phPjDeviceLib,
                                                                             nint phIRmiaSettingReader,
                                                                             nint phIRmiaProjector,
                                                                             ref RmiaMaskReadParam pMaskReadParam,
                                                                             nint phIRmiaGeoMaskFrame);

        /// <summary>
        /// Mask-line read with its parameters passed by pointer but marked input-only.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaSettingReader_ReadMaskLineData(nint phPjDeviceLib,
                                                                            nint phIRmiaSettingReader,
                                                                            nint phIRmiaProjector,
                                                                           [In] ref RmiaMaskReadParam pMaskReadParam,
                                                                            nint phIRmiaGeoMaskLine);


        /// <summary>
        /// The gradient handle is passed through a pointer to the caller's variable.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaSettingReader_ReadUniformityGCData(nint phPjDeviceLib,
                                                                                nint phIRmiaSettingReader,
                                                                                nint phIRmiaProjector,
                                                                                ref nint phIRmiaGeoUniformityGradient);

        /// <summary>
        /// The flexible-uniformity handle is passed through a pointer to the caller's variable.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaSettingReader_ReadUniformityFCData(nint phPjDeviceLib,
                                                                                nint phIRmiaSettingReader,
                                                                                nint phIRmiaProjector,
                                                                                ref nint phIRmiaGeoUniformityFlexible);


        /// <summary>
        /// Array read: a level value selects the data, the grid sizes come back through pointers,
        /// and the colour array is marked [Out] with no capacity argument.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaSettingReader_ReadUniformityFCDataArray(nint phPjDeviceLib,
                                                                                nint phIRmiaSettingReader,
                                                                                nint phIRmiaProjector,
                                                                                uint level,
                                                                                       ref uint horSize,
                                                                              ref uint verSize,
                                                                                [Out][MarshalAs(UnmanagedType.LPArray)] RmiaColorFloatRGB[] pColorRGB);

        /// <summary>
        /// Downloads to a file path, with both the warp and the mask parameters passed by pointer.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaSettingReader_DownloadPrjFile(nint phPjDeviceLib,
                                                                           nint phIRmiaSettingReader,
                                                                           nint phIRmiaProjector,
                                                                           ref RmiaWarpSendParam pWarpReadParam,
                                                                           ref RmiaMaskSendParam pMaskReadParam,
                                                                           [MarshalAs(UnmanagedType.LPStr)] string prjFilePath);

        /// <summary>
        /// Free-shape variant of the download, with the same parameters and marshalling.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdRmiaSettingReader_DownloadPrjFileForFreeShape(nint phPjDeviceLib,
                                                                   nint phIRmiaSettingReader,
                                                                   nint phIRmiaProjector,
                                                                   ref RmiaWarpSendParam pWarpReadParam,
                                                                   ref RmiaMaskSendParam pMaskReadParam,
                                                                   [MarshalAs(UnmanagedType.LPStr)] string prjFilePath);


        /// <summary>
        /// The return value is marshalled from a 4-byte BOOL, so any nonzero native value becomes
        /// true.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool iiapjdPjCmdExecute_GetPower(nint phPjDeviceLib, nint phIRmiaProjector);

        /// <summary>
        /// The power flag is sent as a 4-byte BOOL.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdPjCmdExecute_SetPower(nint phPjDeviceLib, nint phIRmiaProjector, bool bPowerOn);

        /// <summary>
        /// The shutter state is read back as a 4-byte BOOL converted to bool.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool iiapjdPjCmdExecute_GetShutter(nint phPjDeviceLib, nint phIRmiaProjector);

        /// <summary>
        /// The shutter flag is sent as a 4-byte BOOL.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdPjCmdExecute_SetShutter(nint phPjDeviceLib, nint phIRmiaProjector, bool bShutterOn);

        /// <summary>
        /// The OSD state is read back as a 4-byte BOOL.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool iiapjdPjCmdExecute_GetOsdEnable(nint phPjDeviceLib, nint phIRmiaProjector);

        /// <summary>
        /// The OSD flag is sent as a 4-byte BOOL.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdPjCmdExecute_SetOsdEnable(nint phPjDeviceLib, nint phIRmiaProjector, bool bOsdEnable);

        /// <summary>
        /// Lens home takes no value, only the two handles.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdPjCmdExecute_SetLensHome(nint phPjDeviceLib, nint phIRmiaProjector);

        /// <summary>
        /// The shift values are signed 32-bit. The explicit I4 matches the default marshalling for
        /// int.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdPjCmdExecute_SetLensShift(nint phPjDeviceLib,
                                                                  nint phIRmiaProjector,
                                                                  [MarshalAs(UnmanagedType.I4)] int lLensShiftHor,
                                                                  [MarshalAs(UnmanagedType.I4)] int lLensShiftVer);

        /// <summary>
        /// Zoom is a single signed 32-bit value.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdPjCmdExecute_SetLensZoom(nint phPjDeviceLib, nint phIRmiaProjector, 
                                                                  [MarshalAs(UnmanagedType.I4)] int lLensZoom);

        /// <summary>
        /// Focus is a single signed 32-bit value.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdPjCmdExecute_SetLensFocus(nint phPjDeviceLib, nint phIRmiaProjector,
                                                                  [MarshalAs(UnmanagedType.I4)] int lLensFocus);

        /// <summary>
        /// The capacity comes before the [Out] array, and the available count is written back
        /// through a pointer.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdPjCmdExecute_GetGeometoryModeList(nint phPjDeviceLib,
                                                                          nint phIRmiaProjector,
                                                                          [MarshalAs(UnmanagedType.U4)] UInt32 dwInputListSize,
                                                                          [Out][MarshalAs(UnmanagedType.LPArray)] IIAPjCmdValueSet[] pCmdValueSetList,
                                                                          [MarshalAs(UnmanagedType.U4)] ref UInt32 pdwAvailListSize);

        /// <summary>
        /// Returns a signed status and fills one value set through a pointer.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiapjdPjCmdExecute_GetGeometoryMode(nint phPjDeviceLib,
                                                                           nint phIRmiaProjector,
                                                                           ref IIAPjCmdValueSet pCmdValueSet);

        /// <summary>
        /// Sets the geometry mode from a value set passed by pointer.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdPjCmdExecute_SetGeometoryMode(nint phPjDeviceLib,
                                                                           nint phIRmiaProjector,
                                                                           ref IIAPjCmdValueSet pCmdValueSet);

        /// <summary>
        /// Test-pattern list, with the same capacity, array and available-count order as the
        /// geometry-mode list.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdPjCmdExecute_GetTestPatternList(nint phPjDeviceLib,
                                                                        nint phIRmiaProjector,
                                                                        [MarshalAs(UnmanagedType.U4)] UInt32 dwInputListSize,
                                                                        [Out][MarshalAs(UnmanagedType.LPArray)] IIAPjCmdValueSet[] pCmdValueSetList,
                                                                        [MarshalAs(UnmanagedType.U4)] ref UInt32 pdwAvailListSize);

        /// <summary>
        /// Reads the current test pattern into one value set, with no status return.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdPjCmdExecute_GetTestPattern(nint phPjDeviceLib,
                                                                     nint phIRmiaProjector,
                                                                     ref IIAPjCmdValueSet pCmdValueSet);

        /// <summary>
        /// Sets the test pattern from a value set passed by pointer.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdPjCmdExecute_SetTestPattern(nint phPjDeviceLib,
                                                                     nint phIRmiaProjector,
                                                                     ref IIAPjCmdValueSet pCmdValueSet);

        /// <summary>
        /// Generic command read: a protocol selector plus function and command names pick the
        /// command, and one value set is filled through a pointer.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiapjdPjCmdExecute_GetCustomCommand(nint phPjDeviceLib,
                                                                     nint phIRmiaProjector,
                                                                     int protocolTypes,
                                                                     [MarshalAs(UnmanagedType.LPStr)] string functionName,
                                                                     [MarshalAs(UnmanagedType.LPStr)] string commandName,
                                                                     ref IIAPjCmdValueSet pCmdValueSet);

        /// <summary>
        /// The parameter bytes go to a pinned array with no capacity argument. Only the written
        /// length comes back, through a pointer.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiapjdPjCmdExecute_GetCustomCommandParam(nint phPjDeviceLib,
                                                                     nint phIRmiaProjector,
                                                                     int protocolTypes,
                                                                     [MarshalAs(UnmanagedType.LPStr)] string functionName,
                                                                     [MarshalAs(UnmanagedType.LPStr)] string commandName,
                                                                     [MarshalAs(UnmanagedType.LPArray)] byte[] paramBytes,
                                                                     ref int outParamLength);

        /// <summary>
        /// Generic list read addressed by protocol, function and command names, using the capacity,
        /// array and available-count pattern.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdPjCmdExecute_GetValueSetList(nint phPjDeviceLib,
                                                                     nint phIRmiaProjector,
                                                                     int protocolTypes,
                                                                     [MarshalAs(UnmanagedType.LPStr)] string functionName,
                                                                     [MarshalAs(UnmanagedType.LPStr)] string commandName,
                                                                     [MarshalAs(UnmanagedType.U4)] UInt32 dwInputListSize,
                                                                     [Out][MarshalAs(UnmanagedType.LPArray)] IIAPjCmdValueSet[] pCmdValueSetList,
                                                                     [MarshalAs(UnmanagedType.U4)] ref UInt32 pdwAvailListSize);

        /// <summary>
        /// Same as GetValueSetList but with the Other value-set element type.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdPjCmdExecute_GetCustomCommandOther(nint phPjDeviceLib,
                                                                           nint phIRmiaProjector,
                                                                           int protocolTypes,
                                                                           [MarshalAs(UnmanagedType.LPStr)] string functionName,
                                                                           [MarshalAs(UnmanagedType.LPStr)] string commandName,
                                                                           [MarshalAs(UnmanagedType.U4)] UInt32 dwInputListSize,
                                                                           [Out][MarshalAs(UnmanagedType.LPArray)] IIAPjCmdValueSetOther[] pCmdValueSetList,
                                                                           [MarshalAs(UnmanagedType.U4)] ref UInt32 pdwAvailListSize);

        /// <summary>
        /// Reads a single indexed entry into the caller's array. No capacity argument is passed.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdPjCmdExecute_GetCustomCommandOtherByIndex(nint phPjDeviceLib,
                                                                           nint phIRmiaProjector,
                                                                           int protocolTypes,
                                                                           [MarshalAs(UnmanagedType.LPStr)] string functionName,
                                                                           [MarshalAs(UnmanagedType.LPStr)] string commandName,
                                                                           int valueSetIndex,
                                                                           [Out][MarshalAs(UnmanagedType.LPArray)] IIAPjCmdValueSetOther[] pCmdValueSetList);

        /// <summary>
        /// Sends the caller's array as input only, without a count.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdPjCmdExecute_SetCustomCommandOther(nint phPjDeviceLib,
                                                                           nint phIRmiaProjector,
                                                                           int protocolTypes,
                                                                           [MarshalAs(UnmanagedType.LPStr)] string functionName,
                                                                           [MarshalAs(UnmanagedType.LPStr)] string commandName,
                                                                           [In][MarshalAs(UnmanagedType.LPArray)] IIAPjCmdValueSetOther[] pCmdValueSetList);

        /// <summary>
        /// The reply is passed by reference as LPStr. The marshaler sends a pointer to a string
        /// pointer and converts whatever pointer the native side leaves there back into a managed
        /// string.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiapjdPjCmdExecute_SetCustomSCommand(nint phPjDeviceLib,
                                                                      nint phIRmiaProjector,
                                                                      [MarshalAs(UnmanagedType.LPStr)] string sCommand,
                                                                      [MarshalAs(UnmanagedType.LPStr)] ref string rCommand);

        /// <summary>
        /// Generic command write. The value set goes by pointer and a signed status is returned.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiapjdPjCmdExecute_SetCustomCommand(nint phPjDeviceLib,
                                                                    nint phIRmiaProjector,
                                                                    int protocolTypes,
                                                                    [MarshalAs(UnmanagedType.LPStr)] string functionName,
                                                                    [MarshalAs(UnmanagedType.LPStr)] string commandName,
                                                                    ref IIAPjCmdValueSet pCmdValueSet);

        /// <summary>
        /// Integer write addressed by protocol, function and command names and a 64-bit unsigned
        /// value-set index.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiapjdPjCmdExecute_SetIntValueCommand(nint phPjDeviceLib,
                                                                nint phIRmiaProjector,
                                                                int protocolTypes,
                                                                [MarshalAs(UnmanagedType.LPStr)] string functionName,
                                                                [MarshalAs(UnmanagedType.LPStr)] string commandName,
                                                                UInt64 valueSetIndex,
                                                                int intValue);

        /// <summary>
        /// String write with the same addressing as the integer write. The value is sent as a
        /// temporary ANSI copy.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiapjdPjCmdExecute_SetStringValueCommand(nint phPjDeviceLib,
                                                                nint phIRmiaProjector,
                                                                int protocolTypes,
                                                                [MarshalAs(UnmanagedType.LPStr)] string functionName,
                                                                [MarshalAs(UnmanagedType.LPStr)] string commandName,
                                                                UInt64 valueSetIndex,
                                                                [MarshalAs(UnmanagedType.LPStr)] string strValue);

        /// <summary>
        /// Returns the connection status as an unsigned 32-bit code.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 iiapjdPjCmdExecute_CheckConnectStatus(nint phPjDeviceLib,
                                                                          nint phIRmiaProjector);

        /// <summary>
        /// The byte array has no MarshalAs, and a byte[] parameter defaults to a pointer to its
        /// pinned first element. The bool goes as a 4-byte BOOL.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern uint iiapjdPjCmdExecute_SetGeoGridPoint(nint phPjDeviceLib, nint phIRmiaProjector,
            bool isAllPoint, Int32 horCount, Int32 verCount, byte[] pointInfo);

        /// <summary>
        /// exeクラスから本クラスのメソッドを呼出し通信コマンド送受信前にプロトコルがサポートしているかを確認する。
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiapjdPjCmdExecute_IsSupportCommand(nint phPjDeviceLib,
                                            nint phIRmiaProjector,
                                            int protocolTypes,
                                            [MarshalAs(UnmanagedType.LPStr)] string functionName,
                                            [MarshalAs(UnmanagedType.LPStr)] string commandName,
                                            ref bool pbSupport);

        /// <summary>
        /// Starts the projector detector sequence. Start, GetPjDevice, Stop and Finalize are then
        /// called with the same library handle.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdPjDetector_Initialize(nint phPjDeviceLib);
        
        /// <summary>
        /// Start takes the detector parameters by pointer.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdPjDetector_Start(nint phPjDeviceLib, ref PjDetectorParam pParam);
        
        /// <summary>
        /// Capacity and count are 16-bit values, so at most 65535 entries can be requested in one
        /// call.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdPjDetector_GetPjDevice(nint phPjDeviceLib,
                                                            UInt16 wInputArraySize,
                                                            [Out][MarshalAs(UnmanagedType.LPArray)] PjCbDetectedParam[] pParam,
                                                            ref UInt16 pwAvailArraySize);
        
        /// <summary>
        /// Stops the projector detector.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdPjDetector_Stop(nint phPjDeviceLib);
        
        /// <summary>
        /// Finalizes the projector detector.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdPjDetector_Finalize(nint phPjDeviceLib);

        /// <summary>
        /// First step of the generic detector sequence: Initialize, SetParams, Start,
        /// GetGenericDevice, Stop and Finalize.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdGenericDetector_Initialize(nint phPjDeviceLib);

        /// <summary>
        /// The two credential strings have no MarshalAs, so the class-wide ANSI setting converts
        /// them. The port is unsigned 32-bit.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdGenericDetector_SetParams(nint phPjDeviceLib, 
            ref FpDetectorParam pParam, string authID, string authPW, UInt32 portNo);

        /// <summary>
        /// Start takes only the library handle, so the parameter structure and credentials reach
        /// the native side only through SetParams.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdGenericDetector_Start(nint phPjDeviceLib);

        /// <summary>
        /// Same 16-bit capacity and count shape as GetPjDevice.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdGenericDetector_GetGenericDevice(nint phPjDeviceLib,
                                                            UInt16 wInputArraySize,
                                                            [Out][MarshalAs(UnmanagedType.LPArray)] GenericCbDetectedParam[] pParam,
                                                            ref UInt16 pwAvailArraySize);

        /// <summary>
        /// Stops the generic detector.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdGenericDetector_Stop(nint phPjDeviceLib);

        /// <summary>
        /// Finalizes the generic detector.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdGenericDetector_Finalize(nint phPjDeviceLib);


        /// <summary>
        /// The info structure is copied by value here, while the networked setup passes it by
        /// pointer.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiapjdSetupRmiaProjectorVirtual(nint phPjDeviceLib,
                                                              [MarshalAs(UnmanagedType.LPStr)] string pszModelName,
                                                              [In] PjInfo4Rmia pjInfo4Rmia);


        /// <summary>
        /// The image bytes go as a pinned array with an explicit size and a type code.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdPjCgiExecutor_SendUserTestPattern(nint phPjDeviceLib,
                                                              nint phIRmiaProjector,
                                                              [MarshalAs(UnmanagedType.LPArray)] byte[] phImageData,
                                                              UInt32 dwImageSize,
                                                              UInt32 dwType);

        /// <summary>
        /// Returns an unsigned 32-bit confirmation code.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 iiapjdPjCgiExecutor_GetUserTestPatternConfirm(nint phPjDeviceLib, nint phIRmiaProjector);

        /// <summary>
        /// Sends free-shape edge-blend bytes with an explicit size and a target code.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdPjCgiExecutor_SendFreeShapeEdgeblengingData(nint phPjDeviceLib,
                                                              nint phIRmiaProjector,
                                                              [In][MarshalAs(UnmanagedType.LPArray)] byte[] pbData,
                                                              UInt32 dwBufferSize,
                                                              UInt32 dwTarget);

        /// <summary>
        /// Receives into a caller array: the target comes first, then the buffer and its capacity,
        /// and the real length is written back through a pointer.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdPjCgiExecutor_RecvFreeShapeEdgeblengingData(nint phPjDeviceLib,
                                                              nint phIRmiaProjector,
                                                              UInt32 dwTarget,
                                                              [Out][MarshalAs(UnmanagedType.LPArray)] byte[] pbData,
                                                              UInt32 dwBufferSize,
                                                              ref UInt32 dwBufferSizeReal);

        /// <summary>
        /// Sends the three channel arrays, each followed by its own size, and then the target.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdPjCgiExecutor_SendFreeShapeBlackLevelData(nint phPjDeviceLib,
                                                              nint phIRmiaProjector,
                                                              [In][MarshalAs(UnmanagedType.LPArray)] byte[] pbDataR,
                                                              UInt32 dwBufferSizeR,
                                                              [In][MarshalAs(UnmanagedType.LPArray)] byte[] pbDataG,
                                                              UInt32 dwBufferSizeG,
                                                              [In][MarshalAs(UnmanagedType.LPArray)] byte[] pbDataB,
                                                              UInt32 dwBufferSizeB,
                                                              UInt32 dwTarget);

        /// <summary>
        /// The receive order differs from the send: the target and one shared capacity come first,
        /// then each channel array paired with its own real-length pointer.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdPjCgiExecutor_RecvFreeShapeBlackLevelData(nint phPjDeviceLib,
                                                              nint phIRmiaProjector,
                                                              UInt32 dwTarget,
                                                              UInt32 dwBufferSize,
                                                              [Out][MarshalAs(UnmanagedType.LPArray)] byte[] pbDataR,
                                                              ref UInt32 dwBufferSizeRealR,
                                                              [Out][MarshalAs(UnmanagedType.LPArray)] byte[] pbDataG,
                                                              ref UInt32 dwBufferSizeRealG,
                                                              [Out][MarshalAs(UnmanagedType.LPArray)] byte[] pbDataB,
                                                              ref UInt32 dwBufferSizeRealB);

        /// <summary>
        /// Sends marker bytes with an explicit size.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdPjCgiExecutor_SendMaskMarkerData(nint phPjDeviceLib,
                                                              nint phIRmiaProjector,
                                                              [In][MarshalAs(UnmanagedType.LPArray)] byte[] pbData,
                                                              UInt32 dwBufferSize);


        /// <summary>
        /// The data-utility entry points carry a different prefix from the device ones. The
        /// converter handle comes back as IntPtr.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaRmiaDataUtility_CreateRmiaDataConverter(nint phPjDeviceLib);

        /// <summary>
        /// Releases the converter and returns a signed status.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaRmiaDataUtility_ReleaseRmiaDataConverter(nint phPjDeviceLib,
            nint phRmiaDataConverter);

        /// <summary>
        /// Converts a geometry-adjust object. Resolution, grid size and texture offset go by
        /// pointer, the output array is pinned, and the length travels in and out.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaRmiaDataUtility_DataConverter_ConvToObjData(nint phPjDeviceLib,
            nint phRmiaDataConverter, nint pIGeoAdjustInfo,
            ref RmiaUnitSize pResolution, ref RmiaUnitSize pGridSize, ref TextureOffsetInfo pTextureOffset,
            byte[] pOutBuffer, ref UInt32 pBufferLen);

        /// <summary>
        /// Creates a mask-image creator handle.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiaRmiaDataUtility_CreateRmiaMaskImageCreator(nint phPjDeviceLib);

        /// <summary>
        /// Releases the creator and returns a signed status.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaRmiaDataUtility_ReleaseRmiaMaskImageCreator(nint phPjDeviceLib,
            nint phMaskImageCreator);

        /// <summary>
        /// Initializes the creator and returns a signed status.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaRmiaDataUtility_MaskImageCreator_Initialize(nint phPjDeviceLib,
            nint phMaskImageCreator);

        /// <summary>
        /// The video format is passed by pointer.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaRmiaDataUtility_MaskImageCreator_SetVideoFormat(nint phPjDeviceLib,
            nint phMaskImageCreator, ref VideoFormat phVideoFormat);

        /// <summary>
        /// Takes edge-blend data from a geometry-adjust handle.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaRmiaDataUtility_MaskImageCreator_SetEdgeBlend(nint phPjDeviceLib,
            nint phMaskImageCreator, nint phGeoAdjust);

        /// <summary>
        /// Manual edge blend: a 64-bit edge ID, a 4-byte BOOL flag and three doubles for start,
        /// width and gamma.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaRmiaDataUtility_MaskImageCreator_SetEdgeBlendManual(nint phPjDeviceLib,
            nint phMaskImageCreator, long EdgeID, bool bEnableEB, double startRatio, double widthRatio, double gammaValue);

        /// <summary>
        /// Bitmap mask taken from a mask-frame handle.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaRmiaDataUtility_MaskImageCreator_SetBmpMask(nint phPjDeviceLib,
            nint phMaskImageCreator, nint phGeoMaskFrame);

        /// <summary>
        /// Line mask taken from a mask-line handle.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaRmiaDataUtility_MaskImageCreator_SetLineMask(nint phPjDeviceLib,
            nint phMaskImageCreator, nint phGeoMaskLine);

        /// <summary>
        /// The PNG bytes go to a pinned array, with the length travelling in and out.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaRmiaDataUtility_MaskImageCreator_GetPngData(nint phPjDeviceLib,
            nint phMaskImageCreator, byte[] pBuffer, ref UInt32 pBufferLen);



        /// <summary>
        /// The cursor array is input-only, and its count is passed separately as an unsigned 32-bit
        /// value.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdPjCmdExecute_SetDispCursorCameraLink(nint phPjDeviceLib,
                                                                     nint phIRmiaProjector,
                                                                     ref IIAPjCmdValueSet pCmdValueSet,
                                                                     [In][MarshalAs(UnmanagedType.LPArray)] IIACameraLinkCursor[] pCameraLinkCursor,
                                                                     UInt32 cursorNum);

        /// <summary>
        /// Sets the panel outer frame from a value set passed by pointer.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiapjdPjCmdExecute_SetPanelOuterFrameCameraLink(nint phPjDeviceLib,
                                                                     nint phIRmiaProjector,
                                                                     ref IIAPjCmdValueSet pCmdValueSet);

        /// <summary>
        /// Both the device info and the activation code go by pointer, and a signed status is
        /// returned.
        /// </summary>
        [DllImport("IIAPjDevice.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiaCommonUtility_CreateActivationCode(nint phPjDeviceLib,
                                                                        ref ActiDeviceInfo phDeviceInfo,
                                                                        ref ActivationCode phActivationCode);





        /// <summary>
        /// The returned handle must be passed to every other call and finally to FinishLibrary.
        /// </summary>
        public nint InitLibrary()
        {
            // Returns the native value unchanged, so a zero handle is not turned into an exception
            // here and would be forwarded as-is by every later call.
            return iiapjdInitLibrary();
        }

        /// <summary>
        /// Ends the library session for the handle obtained from InitLibrary.
        /// </summary>
        public void FinishLibrary(nint pPjDeviceLib)
        {
            // Forwards the handle. The class neither clears nor tracks it, so a finished handle
            // remains a plain number in the caller's variable.
            iiapjdFinishLibrary(pPjDeviceLib);
        }

        /// <summary>
        /// Passes the path through without checking it for null or for existence.
        /// </summary>
        public void SetXmlDirectry(nint iPjDeviceLib, string strXmlDirectry)
        {
            iiapjdSetXmlDirectry(iPjDeviceLib, strXmlDirectry);
        }

        /// <summary>
        /// Opens a session with one networked projector and returns its handle. The pjInfo4Rmia
        /// structure is passed by reference so the native side can read and update it.
        /// </summary>
        public nint SetupRmiaProjector(nint phPjDeviceLib,
                                     string sIpAddress,
                                     string sDeviceName,
                                     UInt32 dwNTCtrlPort,
                                     string sNtcUserID,
                                     string sNtcPassword,
                                     string sPjlPassword,
                                     ref PjInfo4Rmia pjInfo4Rmia,
                                     ref int errCode)
        {
            // errCode is passed by reference so the native side can report a failure code
            // alongside the returned projector handle.
            return iiapjdSetupRmiaProjector(phPjDeviceLib,
                                            sIpAddress,
                                            sDeviceName,
                                            dwNTCtrlPort,
                                            sNtcUserID,
                                            sNtcPassword,
                                            sPjlPassword,
                                            ref pjInfo4Rmia,
                                            ref errCode);
        }

        /// <summary>
        /// Releases a projector handle obtained from SetupRmiaProjector or
        /// SetupRmiaProjectorVirtual.
        /// </summary>
        public void ReleaseRmiaProjector(nint iPjDeviceLib, //pDll
                                        nint iIRmiaProjector) //pPJ
        {
            // Both handles are forwarded unchanged, and the caller's projector variable still
            // holds the old value afterwards.
            iiapjdReleaseRmiaProjector(iPjDeviceLib, iIRmiaProjector);
        }

        /// <summary>
        /// Fills the three structures in place with the device, model and setting information for
        /// the given projector.
        /// </summary>
        public void GetPjDeviceInfo(nint pDll, nint pPJ, ref VisualDeviceInfo structDeviceInfo, ref RmiaModelInfo structModelInfo, ref RmiaPjSetting structpPjSetting)
        {
            // The three structures are forwarded by reference, so whatever the native side writes
            // lands directly in the caller's variables.
            iiapjdGetPjDeviceInfo(pDll, pPJ, ref structDeviceInfo, ref structModelInfo, ref structpPjSetting); //hPJ
        }

        /// <summary>
        /// Returns the grid-point manager owned by the given projector handle.
        /// </summary>
        public nint GetGridPointManager(nint iPjDeviceLib,
                                        nint iIRmiaProjector)
        {
            // No result is cached: each call asks the native side again and returns its handle
            // unchanged.
            return iiapjdGetGridPointManager(iPjDeviceLib, iIRmiaProjector);
        }

        /// <summary>
        /// Geometry-adjust manager getter. The returned handle feeds GetRmiaGeoAdjustInfoCount,
        /// AddRmiaGeoAdjustInfo, GetRmiaGeoAdjustInfo and RemoveRmiaGeoAdjustInfo.
        /// </summary>
        public nint GetGeoAdjustInfoManager(nint iPjDeviceLib,
                                            nint iIRmiaProjector)
        {
            return iiapjdGetGeoAdjustInfoManager(iPjDeviceLib, iIRmiaProjector);
        }

        /// <summary>
        /// Lookup-table manager getter. The handle is returned without checks.
        /// </summary>
        public nint GetLookUpTableManager(nint iPjDeviceLib,
                                          nint iIRmiaProjector)
        {
            return iiapjdGetLookUpTableManager(iPjDeviceLib, iIRmiaProjector);
        }

        /// <summary>
        /// Colour-info manager getter. Its handle feeds the colour count, add and get wrappers,
        /// which share the CreateRmiaGeoColorInfo name, and RemoveRmiaGeoColorInfoByIndex.
        /// </summary>
        public nint GetColorInfoManager(nint iPjDeviceLib,
                                        nint iIRmiaProjector)
        {
            return iiapjdGetColorInfoManager(iPjDeviceLib, iIRmiaProjector);
        }

        /// <summary>
        /// Black-level manager getter. The handle is returned without checks.
        /// </summary>
        public nint GetBlackLevelInfoManager(nint iPjDeviceLib,
                                             nint iIRmiaProjector)
        {
            return iiapjdGetBlackLevelInfoManager(iPjDeviceLib, iIRmiaProjector);
        }

        /// <summary>
        /// Creates a grid point. The handle is the one RmiaGridPoint_Initialize, the setters and
        /// AddRmiaGridPoint take.
        /// </summary>
        public nint CreateRmiaGridPoint(nint iPjDeviceLib)
        {
            return iiapjdCreateRmiaGridPoint(iPjDeviceLib);
        }

        /// <summary>
        /// Count, add, get and remove all address entries of the manager by zero-based index.
        /// </summary>
        public uint GetRmiaGridPointCount(nint iPjDeviceLib,
                                               nint iIRmiaObjectMgrGP)
        {
            // Returns the native count as uint. A count of 0 leaves no index to pass to
            // GetRmiaGridPoint.
            return iiapjdGetRmiaGridPointCount(iPjDeviceLib, iIRmiaObjectMgrGP);
        }

        /// <summary>
        /// Uses IntPtr where its neighbours use nint. The two are the same runtime type, so callers
        /// can pass either.
        /// </summary>
        public uint AddRmiaGridPoint(IntPtr iPjDeviceLib, IntPtr iIRmiaObjectMgrGP, IntPtr iIRmiaGridPoint)
        {
            return iiapjdAddRmiaGridPoint(iPjDeviceLib, iIRmiaObjectMgrGP, iIRmiaGridPoint);
        }

        /// <summary>
        /// The index is uint, so an int from caller code needs an explicit cast.
        /// </summary>
        public IntPtr GetRmiaGridPoint(nint iPjDeviceLib,
                                       nint iIRmiaObjectMgrGP,
                                       uint idx)
        {
            return iiapjdGetRmiaGridPoint(iPjDeviceLib, iIRmiaObjectMgrGP, idx);
        }

        /// <summary>
        /// Forwards to the ByIndex import. Nothing here checks idx against the count.
        /// </summary>
        public void RemoveRmiaGridPoint(nint iPjDeviceLib,
                                       nint iIRmiaObjectMgrGP,
                                       uint idx)
        {
            iiapjdRemoveRmiaGridPointByIndex(iPjDeviceLib, iIRmiaObjectMgrGP, idx);
        }

        /// <summary>
        /// The IDs and name are forwarded as given. A null name is marshalled as a null pointer.
        /// </summary>
        public void RmiaGridPoint_Initialize(nint   iPjDeviceLib,
                                            nint    iIRmiaGridPoint,
                                            int     iCameraID,
                                            int     iProjectorID,
                                            string  sName)
        {
            iiapjdRmiaGridPoint_Initialize(iPjDeviceLib,
                                            iIRmiaGridPoint,
                                            iCameraID,
                                            iProjectorID,
                                            sName);
        }

        /// <summary>
        /// The StringBuilder is filled in place, so the caller reads the name from the same builder
        /// after the call.
        /// </summary>
        public void RmiaGridPoint_GetNameInfo(nint          iPjDeviceLib,
                                              nint          iIRmiaGridPoint,
                                              ref int       iCameraID,
                                              ref int       iProjectorID,
                                              StringBuilder sName)
        {
            iiapjdRmiaGridPoint_GetNameInfo(iPjDeviceLib,
                                            iIRmiaGridPoint,
                                            ref iCameraID,
                                            ref iProjectorID,
                                            sName);
        }

        /// <summary>
        /// The structure is passed by value with [In], so changes made by the native side do not
        /// come back to the caller.
        /// </summary>
        public void RmiaGridPoint_SetGridPointInfo(IntPtr iPjDeviceLib,
                                                   IntPtr phIRmiaGridPoint,
                                                   RmiaGridPointInfo pGridPointInfo)
        {
            // The caller's structure is copied for the call, so later changes to it do not affect
            // the stored grid point.
            iiapjdRmiaGridPoint_SetGridPointInfo(iPjDeviceLib,
                                                 phIRmiaGridPoint,
                                                 pGridPointInfo);
        }

        /// <summary>
        /// Sets one detect point at the given horizontal and vertical index from a copied
        /// structure.
        /// </summary>
        public void RmiaGridPoint_SetDetectPoint(IntPtr iPjDeviceLib,
                                                 IntPtr phIRmiaGridPoint,
                                                 int HorIdx, int VerIdx,
                                                 RmiaDetectPoint pDetectPoint)
        {
            iiapjdRmiaGridPoint_SetDetectPoint(iPjDeviceLib,
                                                 phIRmiaGridPoint,
                                                 HorIdx, VerIdx,
                                                 pDetectPoint);
        }

        /// <summary>
        /// Reads the grid-point info into the caller's structure in place.
        /// </summary>
        public void RmiaGridPoint_GetGridPointInfo(nint iPjDeviceLib,
                                                   nint iIRmiaGridPoint,
                                                   ref RmiaGridPointInfo structGridPointInfo)
        {
            iiapjdRmiaGridPoint_GetGridPointInfo(iPjDeviceLib,
                                                 iIRmiaGridPoint,
                                                 ref structGridPointInfo);
        }

        /// <summary>
        /// Reads the detect point at the given index into the caller's structure.
        /// </summary>
        public void RmiaGridPoint_GetDetectPoint(nint iPjDeviceLib,
                                                 nint iIRmiaGridPoint,
                                                 int HorIdx, int VerIdx,
                                                 ref RmiaDetectPoint structDetectPoint)
        {
            iiapjdRmiaGridPoint_GetDetectPoint(iPjDeviceLib,
                                               iIRmiaGridPoint,
                                               HorIdx, VerIdx,
                                               ref structDetectPoint);
        }

        /// <summary>
        /// iDataSize is forwarded as the byte count alongside the string. The wrapper does not
        /// compute it from sFileData.
        /// </summary>
        public void RmiaGridPoint_DeSerialize(IntPtr iPjDeviceLib,
                                              IntPtr iIRmiaGridPoint,
                                              string sFileData,
                                              uint iDataSize)
        {
            iiapjdRmiaGridPoint_DeSerialize(iPjDeviceLib,
                                              iIRmiaGridPoint,
                                              sFileData,
                                              iDataSize);
        }

        /// <summary>
        /// Example: with iDataSize 4096 the wrapper allocates 4096 unmanaged bytes, the native call
        /// writes into them, and the text up to the first zero byte becomes sFileData.
        /// </summary>
        public void RmiaGridPoint_Serialize(nint iPjDeviceLib,
                                              nint iIRmiaGridPoint,
                                              ref string sFileData,
                                              uint iDataSize,
                                              ref uint iWriteSize)
        {
            // The native side writes into an unmanaged buffer of iDataSize bytes. The cast to int
            // requires iDataSize to fit in an int.
            IntPtr buf = Marshal.AllocHGlobal((int)iDataSize);
            // The written count reaches the caller unchanged but is not used to cut the string,
            // unlike in RmiaGeoAdjustInfo_Serialize.
            iiapjdRmiaGridPoint_Serialize(iPjDeviceLib,
                                              iIRmiaGridPoint,
                                              buf,
                                              iDataSize,
                                              ref iWriteSize);
            // The string is read only up to the first null byte in the buffer, so it is copied out
            // before the buffer is freed on the next line.
            sFileData = Marshal.PtrToStringAnsi(buf);
            // The buffer is freed only after a normal return. An exception in the native call or
            // the string copy would leave it allocated.
            Marshal.FreeHGlobal(buf);
        }

        /// <summary>
        /// Finalize is forwarded unchanged, and the handle variable is not cleared.
        /// </summary>
        public void RmiaGridPoint_Finalize(nint iPjDeviceLib,
                                           nint iIRmiaGridPoint)
        {
            iiapjdRmiaGridPoint_Finalize(iPjDeviceLib,
                                         iIRmiaGridPoint);
        }

        /// <summary>
        /// Creates a geometry-adjust object. Its handle goes to the GeoAdjustInfo initializer,
        /// setters and serializers, and to the send and read wrappers.
        /// </summary>
        public nint CreateRmiaGeoAdjustInfo(nint iPjDeviceLib)
        {
            return iiapjdCreateRmiaGeoAdjustInfo(iPjDeviceLib);
        }

        /// <summary>
        /// Returns an unsigned count. The indexes for Get and Remove are uint as well.
        /// </summary>
        public uint GetRmiaGeoAdjustInfoCount(nint iPjDeviceLib,
                                            nint iIRmiaObjectMgrGAI)
        {
            return iiapjdGetRmiaGeoAdjustInfoCount(iPjDeviceLib,
                                                   iIRmiaObjectMgrGAI);
        }

        /// <summary>
        /// Adds the object to the manager and returns the native uint result unchanged.
        /// </summary>
        public uint AddRmiaGeoAdjustInfo(nint iPjDeviceLib,
                                           nint iIRmiaObjectMgrGAI,
                                           nint iIRmiaGeoAdjustInfo)
        {
            return iiapjdAddRmiaGeoAdjustInfo(iPjDeviceLib,
                                              iIRmiaObjectMgrGAI,
                                              iIRmiaGeoAdjustInfo);
        }

        /// <summary>
        /// Returns the entry handle at idx with no range check.
        /// </summary>
        public nint GetRmiaGeoAdjustInfo(nint iPjDeviceLib,
                                       nint iIRmiaObjectMgrGAI,
                                       uint idx)
        {
            return iiapjdGetRmiaGeoAdjustInfo(iPjDeviceLib,
                                              iIRmiaObjectMgrGAI,
                                              idx);
        }

        /// <summary>
        /// Removes the entry at idx with no range check.
        /// </summary>
        public void RemoveRmiaGeoAdjustInfo(nint iPjDeviceLib,
                                           nint iIRmiaObjectMgrGAI,
                                           uint idx)
        {
            iiapjdRemoveRmiaGeoAdjustInfo(iPjDeviceLib,
                                         iIRmiaObjectMgrGAI,
                                         idx);
        }

        /// <summary>
        /// The projector ID and name are forwarded as given.
        /// </summary>
        public void RmiaGeoAdjustInfo_Initialize(nint iPjDeviceLib,
                                                nint iIRmiaGeoAdjustInfo,
                                                int iProjectorID,
                                                string sName)
        {
            iiapjdRmiaGeoAdjustInfo_Initialize(iPjDeviceLib,
                                                iIRmiaGeoAdjustInfo,
                                                iProjectorID,
                                                sName);
        }

        /// <summary>
        /// Unlike the other GetNameInfo wrappers, which fill a StringBuilder, this one returns the
        /// name as a new string through a ref parameter.
        /// </summary>
        public void RmiaGeoAdjustInfo_GetNameInfo(nint    iPjDeviceLib,
                                                   nint    iIRmiaGeoAdjustInfo,
                                                   ref     int iProjectorID,
                                                   ref     string sName)
        {
            // The native call is expected to fill in a pointer to a name string that it owns.
            // Nothing here frees that pointer.
            IntPtr pszName;
            pszName = default(IntPtr);
            // The projector ID is written straight into the caller's variable, while the name
            // pointer lands in the local pszName first.
            iiapjdRmiaGeoAdjustInfo_GetNameInfo(iPjDeviceLib,
                                            iIRmiaGeoAdjustInfo,
                                            ref iProjectorID,
                                            ref pszName);
            // PtrToStringAnsi returns null when the pointer is still zero, so sName can come back
            // null.
            sName = Marshal.PtrToStringAnsi(pszName);
        }

        /// <summary>
        /// All five tags are forwarded by reference, so the caller must pass variables, not values,
        /// even for this setter.
        /// </summary>
        public void RmiaGeoAdjustInfo_SetHeaderInfo(nint iPjDeviceLib,
                                           nint iIRmiaGeoAdjustInfo,
                                           ref RmiaGeoVersionTag pVersionTag,
                                           ref RmiaGeoProjectorAddressTag pProjectorAddressTag,
                                           ref RmiaGeoProjectorTag pProjectorTag,
                                           ref RmiaGeoAutoCalibTag pAutoCalibTag,
                                           ref RmiaGeoGeometrySettingTag pGeometrySettingTag)
        {
            iiapjdRmiaGeoAdjustInfo_SetHeaderInfo(iPjDeviceLib,
                                            iIRmiaGeoAdjustInfo,
                                           ref pVersionTag,
                                           ref pProjectorAddressTag,
                                           ref pProjectorTag,
                                           ref pAutoCalibTag,
                                           ref pGeometrySettingTag);
        }

        /// <summary>
        /// Fills the caller's five tag variables in place.
        /// </summary>
        public void RmiaGeoAdjustInfo_GetHeaderInfo(nint iPjDeviceLib,
                                           nint iIRmiaGeoAdjustInfo,
                                           ref RmiaGeoVersionTag pVersionTag,
                                           ref RmiaGeoProjectorAddressTag pProjectorAddressTag,
                                           ref RmiaGeoProjectorTag pProjectorTag,
                                           ref RmiaGeoAutoCalibTag pAutoCalibTag,
                                           ref RmiaGeoGeometrySettingTag pGeometrySettingTag)
        {
            iiapjdRmiaGeoAdjustInfo_GetHeaderInfo(iPjDeviceLib,
                                                iIRmiaGeoAdjustInfo,
                                                ref pVersionTag,
                                                ref pProjectorAddressTag,
                                                ref pProjectorTag,
                                                ref pAutoCalibTag,
                                                ref pGeometrySettingTag);
        }

        /// <summary>
        /// Stores the other-screen tag handle at idx. The tag is referred to by handle and not
        /// copied on the managed side.
        /// </summary>
        public void RmiaGeoAdjustInfo_SetOtherScreen(nint iPjDeviceLib,
                                                    nint iIRmiaGeoAdjustInfo,
                                                    int idx,
                                                    nint iIOtherScreenTag)
        {
            iiapjdRmiaGeoAdjustInfo_SetOtherScreen(iPjDeviceLib,
                                                iIRmiaGeoAdjustInfo,
                                                idx,
                                                iIOtherScreenTag);
        }

        /// <summary>
        /// Returns the tag handle stored at idx.
        /// </summary>
        public nint RmiaGeoAdjustInfo_GetOtherScreen(nint iPjDeviceLib,
                                                    nint iIRmiaGeoAdjustInfo,
                                                    int idx)
        {
            return iiapjdRmiaGeoAdjustInfo_GetOtherScreen(iPjDeviceLib,
                                                iIRmiaGeoAdjustInfo,
                                                idx);
        }

        /// <summary>
        /// The tags are taken by value and passed by value, so each is copied on the way in.
        /// </summary>
        public void RmiaGeoAdjustInfo_SetEdgeBlendInfo(nint iPjDeviceLib,
                                           nint iIRmiaGeoAdjustInfo,
                                           RmiaGeoEdgeBlendSettingTag pEBSettingTag,
                                           RmiaGeoEdgeBlendLocationTag pEBLocationTag,
                                           RmiaGeoEdgeBlendBrightInsideTag pEBBrightInsideTag,
                                           RmiaGeoEdgeBlendGammaDataTag pEBGammaDataTag)
        {
            iiapjdRmiaGeoAdjustInfo_SetEdgeBlendInfo(iPjDeviceLib,
                                            iIRmiaGeoAdjustInfo,
                                           pEBSettingTag,
                                           pEBLocationTag,
                                           pEBBrightInsideTag,
                                           pEBGammaDataTag);
        }

        /// <summary>
        /// Fills the caller's four edge-blend tags in place.
        /// </summary>
        public void RmiaGeoAdjustInfo_GetEdgeBlendInfo(nint iPjDeviceLib,
                                           nint iIRmiaGeoAdjustInfo,
                                           ref RmiaGeoEdgeBlendSettingTag pEBSettingTag,
                                           ref RmiaGeoEdgeBlendLocationTag pEBLocationTag,
                                           ref RmiaGeoEdgeBlendBrightInsideTag pEBBrightInsideTag,
                                           ref RmiaGeoEdgeBlendGammaDataTag pEBGammaDataTag)
        {
            iiapjdRmiaGeoAdjustInfo_GetEdgeBlendInfo(iPjDeviceLib,
                                                iIRmiaGeoAdjustInfo,
                                                ref pEBSettingTag,
                                                ref pEBLocationTag,
                                                ref pEBBrightInsideTag,
                                                ref pEBGammaDataTag);
        }

        /// <summary>
        /// The array is pinned for the call and the count is forwarded separately. The wrapper does
        /// not compare the two.
        /// </summary>
        public void RmiaGeoAdjustInfo_DeSerialize(nint iPjDeviceLib,
                                                  nint iIRmiaGeoAdjustInfo,
                                                  byte[] pbFileData,
                                                  uint iDataSize)
        {
            iiapjdRmiaGeoAdjustInfo_DeSerialize(iPjDeviceLib,
                                                iIRmiaGeoAdjustInfo,
                                                pbFileData,
                                                iDataSize);
        }

        /// <summary>
        /// Example: with iDataSize 4096 and a native write count of 1200, sDtata is built from the
        /// first 1200 bytes; a reported count of 5000 is clamped to 4096.
        /// </summary>
        public void RmiaGeoAdjustInfo_Serialize(nint iPjDeviceLib,
                                                  nint iIRmiaGeoAdjustInfo,
                                                  ref string sDtata,
                                                  uint iDataSize,
                                                  ref uint iWriteSize)
        {
            // Unmanaged buffer of iDataSize bytes; the written bytes (at most iDataSize) are
            // copied to a string, then the buffer is freed.
            IntPtr buf = Marshal.AllocHGlobal((int)iDataSize);
            iiapjdRmiaGeoAdjustInfo_Serialize(iPjDeviceLib,
                                                  iIRmiaGeoAdjustInfo,
                                                  buf,
                                                  iDataSize,
                                                  ref iWriteSize);
            // Math.Min works on the two uints before the cast, so the int cast only sees a value
            // no larger than iDataSize.
            sDtata = Marshal.PtrToStringAnsi(buf, (int)Math.Min(iWriteSize, iDataSize));
            Marshal.FreeHGlobal(buf);
        }

        /// <summary>
        /// Finalize is forwarded unchanged.
        /// </summary>
        public void RmiaGeoAdjustInfo_Finalize(nint iPjDeviceLib,
                                           nint iIRmiaGeoAdjustInfo)
        {
            iiapjdRmiaGeoAdjustInfo_Finalize(iPjDeviceLib,
                                         iIRmiaGeoAdjustInfo);
        }

        /// <summary>
        /// Initializes an other-screen tag given by handle.
        /// </summary>
        public void RmiaGeoOtherScreenTag_Initialize(nint iPjDeviceLib,
                                                    nint iIRmiaGeoOtherScreenTag)
        {
            iiapjdRmiaGeoOtherScreenTag_Initialize(iPjDeviceLib,
                                                iIRmiaGeoOtherScreenTag);
        }

        /// <summary>
        /// The unit sizes land in the caller's two variables, horizontal first.
        /// </summary>
        public void RmiaGeoOtherScreenTag_GetUnitSize(nint iPjDeviceLib,
                                                     nint iIRmiaGeoOtherScreenTag,
                                                     ref int iUnitSizeHor,
                                                     ref int iUnitSizeVer)
        {
            iiapjdRmiaGeoOtherScreenTag_GetUnitSize(iPjDeviceLib,
                                            iIRmiaGeoOtherScreenTag,
                                            ref iUnitSizeHor,
                                            ref iUnitSizeVer);
        }

        /// <summary>
        /// Forwards Y before X, matching the native order. A caller that swaps them addresses a
        /// different cell.
        /// </summary>
        public void RmiaGeoOtherScreenTag_SetScreenPos(nint iPjDeviceLib,
                                                      nint iIRmiaGeoOtherScreenTag,
                                                      int iUnitY,
                                                      int iUnitX,
                                                      RmiaPosition2D pPosition)
        {
            iiapjdRmiaGeoOtherScreenTag_SetScreenPos(iPjDeviceLib,
                                            iIRmiaGeoOtherScreenTag,
                                            iUnitY, iUnitX,
                                            pPosition);
        }

        /// <summary>
        /// Reads the position at Y, X into the caller's structure.
        /// </summary>
        public void RmiaGeoOtherScreenTag_GetScreenPos(nint iPjDeviceLib,
                                                      nint iIRmiaGeoOtherScreenTag,
                                                      int iUnitY,
                                                      int iUnitX,
                                                      ref RmiaPosition2D pPosition)
        {
            iiapjdRmiaGeoOtherScreenTag_GetScreenPos(iPjDeviceLib,
                                                iIRmiaGeoOtherScreenTag,
                                                iUnitY,
                                                iUnitX,
                                                ref pPosition);
        }

        /// <summary>
        /// Finalize for the tag, forwarded unchanged.
        /// </summary>
        public void RmiaGeoOtherScreenTag_Finalize(nint iPjDeviceLib,
                                                    nint iIRmiaGeoOtherScreenTag)
        {
            iiapjdRmiaGeoOtherScreenTag_Finalize(iPjDeviceLib,
                                                    iIRmiaGeoOtherScreenTag);
        }

        /// <summary>
        /// The source ID, destination ID and name are forwarded unchanged.
        /// </summary>
        public void RmiaLookUpTable_Initialize(nint iPjDeviceLib,
                                               nint iIRmiaLookUpTable,
                                               int iSrcID,
                                               int iDstID,
                                               string sName)
        {
            iiapjdRmiaLookUpTable_Initialize(iPjDeviceLib,
                                             iIRmiaLookUpTable,
                                             iSrcID,
                                             iDstID,
                                             sName);
        }

        /// <summary>
        /// The IDs are written to the caller's variables and the name into the caller's builder.
        /// </summary>
        public void RmiaLookUpTable_GetNameInfo(nint iPjDeviceLib,
                                                 nint iIRmiaLookUpTable,
                                                 ref int iSrcID,
                                                 ref int iDstID,
                                                 StringBuilder sName)
        {
            iiapjdRmiaLookUpTable_GetNameInfo(iPjDeviceLib,
                                             iIRmiaLookUpTable,
                                             ref iSrcID,
                                             ref iDstID,
                                             sName);
        }

        /// <summary>
        /// The horizontal and vertical unit counts are forwarded unchanged.
        /// </summary>
        public void RmiaLookUpTable_SetUnitSize(nint iPjDeviceLib,
                                                 nint iIRmiaLookUpTable,
                                                 int iUnitSizeHor, int iUnitSizeVer)
        {
            iiapjdRmiaLookUpTable_SetUnitSize(iPjDeviceLib,
                                             iIRmiaLookUpTable,
                                             iUnitSizeHor, iUnitSizeVer);
        }

        /// <summary>
        /// Reads both unit counts into the caller's variables.
        /// </summary>
        public void RmiaLookUpTable_GetUnitSize(nint iPjDeviceLib,
                                                 nint iIRmiaLookUpTable,
                                                 ref int iUnitSizeHor,
                                                 ref int iUnitSizeVer)
        {
            iiapjdRmiaLookUpTable_GetUnitSize(iPjDeviceLib,
                                                 iIRmiaLookUpTable,
                                                 ref iUnitSizeHor,
                                                 ref iUnitSizeVer);
        }

        /// <summary>
        /// The wrapper's iUnitSizeHor and iUnitSizeVer are forwarded as the native lUnitX and
        /// lUnitY arguments.
        /// </summary>
        public void RmiaLookUpTable_SetLutItem(nint iPjDeviceLib,
                                                nint iIRmiaLookUpTable,
                                                int iUnitSizeHor,
                                                int iUnitSizeVer, 
                                                RmiaLUT2D pLutItem)
        {
            iiapjdRmiaLookUpTable_SetLutItem(iPjDeviceLib,
                                             iIRmiaLookUpTable,
                                             iUnitSizeHor,
                                             iUnitSizeVer,
                                             pLutItem);
        }

        /// <summary>
        /// Same parameter mapping as the setter: the Hor and Ver names arrive as lUnitX and lUnitY.
        /// </summary>
        public void RmiaLookUpTable_GetLutItem(nint iPjDeviceLib,
                                                nint iIRmiaLookUpTable,
                                                int iUnitSizeHor,
                                                int iUnitSizeVer,
                                                ref RmiaLUT2D pLutItem)
        {
            iiapjdRmiaLookUpTable_GetLutItem(iPjDeviceLib,
                                             iIRmiaLookUpTable,
                                             iUnitSizeHor,
                                             iUnitSizeVer,
                                             ref pLutItem);
        }

        /// <summary>
        /// Finalize for a lookup table.
        /// </summary>
        public void RmiaLookUpTable_Finalize(nint iPjDeviceLib,
                                            nint iIRmiaLookUpTable)
        {
            iiapjdRmiaLookUpTable_Finalize(iPjDeviceLib,
                                             iIRmiaLookUpTable);
        }

        /// <summary>
        /// Creates a lookup-table list.
        /// </summary>
        public nint CreateRmiaLookUpTableList(nint iPjDeviceLib)
        {
            return iiapjdCreateRmiaLookUpTableList(iPjDeviceLib);
        }

        /// <summary>
        /// Returns the signed count of lookup-table lists.
        /// </summary>
        public int GetRmiaLookUpTableListCount(nint iPjDeviceLib,
                                                 nint iIRmiaObjectMgrLUTL)
        {
            return iiapjdGetRmiaLookUpTableListCount(iPjDeviceLib,
                                                     iIRmiaObjectMgrLUTL);
        }

        /// <summary>
        /// Adds a list to the manager. IntPtr and nint are interchangeable here.
        /// </summary>
        public int AddRmiaLookUpTableList(IntPtr pPjDeviceLib,
                                            IntPtr pIRmiaObjectMgrLUTL,
                                            IntPtr pIRmiaLookUpTableList)
        {
            return iiapjdAddRmiaLookUpTableList(pPjDeviceLib,
                                            pIRmiaObjectMgrLUTL,
                                            pIRmiaLookUpTableList);
            }

        /// <summary>
        /// Returns the list at a signed index.
        /// </summary>
        public IntPtr GetRmiaLookUpTableList(IntPtr pPjDeviceLib,
                                            IntPtr pIRmiaObjectMgrLUTL,
                                            int idx)
        {
           return iiapjdGetRmiaLookUpTableList(pPjDeviceLib,
                                            pIRmiaObjectMgrLUTL,
                                            idx);
        }

        /// <summary>
        /// Removes the list at a signed index.
        /// </summary>
        public void RemoveRmiaLookUpTableList(IntPtr pPjDeviceLib,
                                            IntPtr pIRmiaObjectMgrLUTL,
                                            int idx)
        {
            iiapjdRemoveRmiaLookUpTableList(pPjDeviceLib,
                                            pIRmiaObjectMgrLUTL,
                                            idx);
        }

        /// <summary>
        /// List initialization with a name only.
        /// </summary>
        public void RmiaLookUpTableList_Initialize(IntPtr pPjDeviceLib,
                                            IntPtr phIRmiaLookUpTableList,
                                            string sName)
            {
            iiapjdRmiaLookUpTableList_Initialize(pPjDeviceLib,
                                                phIRmiaLookUpTableList,
                                                sName);
        }

        /// <summary>
        /// The name is written into the caller's builder.
        /// </summary>
        public void RmiaLookUpTableList_GetNameInfo(IntPtr pPjDeviceLib,
                                                    IntPtr phIRmiaLookUpTableList,
                                                    StringBuilder sName)
        {
            iiapjdRmiaLookUpTableList_GetNameInfo(pPjDeviceLib,
                                                phIRmiaLookUpTableList,
                                                sName);
        }

        /// <summary>
        /// Appends one table handle to the list object.
        /// </summary>
        public void RmiaLookUpTableList_AddLUT(nint iPjDeviceLib,
                                            nint iIRmiaLookUpTableList,
                                            nint iILUTL)
        {
            iiapjdRmiaLookUpTableList_AddLUT(iPjDeviceLib,
                                                iIRmiaLookUpTableList,
                                                iILUTL);
        }

        /// <summary>
        /// Despite its name, this overload returns the number of tables in the list through
        /// iListSize.
        /// </summary>
        public void RmiaLookUpTableList_AddLUT(nint iPjDeviceLib,
                                            nint iIRmiaLookUpTableList,
                                            ref int iListSize)
        {
            // The count is written through the caller's int variable.
            iiapjdRmiaLookUpTableList_GetLUTListSize(iPjDeviceLib,
                                            iIRmiaLookUpTableList,
                                             ref iListSize);
        }

        /// <summary>
        /// Returns a table handle by list index. The index travels as a 4-byte unsigned value.
        /// </summary>
        public nint RmiaLookUpTableList_GetLut(nint iPjDeviceLib,
                                            nint iIRmiaLookUpTableList,
                                            int iListIdx)
        {
           return iiapjdRmiaLookUpTableList_GetLut(iPjDeviceLib,
                                            iIRmiaLookUpTableList,
                                            iListIdx);
        }

        /// <summary>
        /// The string and index are forwarded. The string is marshalled as a temporary ANSI copy.
        /// </summary>
        public void RmiaLookUpTableList_DeSerialize(nint iPjDeviceLib,
                                            nint iIRmiaLookUpTableList,
                                            string sFileData,
                                            int iListIdx)
        {
            iiapjdRmiaLookUpTableList_DeSerialize(iPjDeviceLib,
                                                iIRmiaLookUpTableList,
                                                sFileData,
                                                iListIdx);
        }

        /// <summary>
        /// iWriteSize comes back to the caller by reference. iDataSize is an int here, so
        /// AllocHGlobal takes it without a cast.
        /// </summary>
        public void RmiaLookUpTableList_Serialize(nint iPjDeviceLib,
                                            nint iIRmiaLookUpTableList,
                                            string sFileData,
                                            int iDataSize,
                                            ref int iWriteSize)
        {
            // The unmanaged buffer is sized by iDataSize and freed after the copy. The copied
            // string is assigned only to the local parameter.
            IntPtr buf = Marshal.AllocHGlobal(iDataSize);
            iiapjdRmiaLookUpTableList_Serialize(iPjDeviceLib,
                                                iIRmiaLookUpTableList,
                                                buf,
                                                iDataSize,
                                                ref iWriteSize);
            sFileData = Marshal.PtrToStringAnsi(buf);
            Marshal.FreeHGlobal(buf);
        }

        /// <summary>
        /// Finalize for a list.
        /// </summary>
        public void RmiaLookUpTableList_Finalize(nint iPjDeviceLib,
                                            nint iIRmiaLookUpTableList)
        {
           iiapjdRmiaLookUpTableList_Finalize(iPjDeviceLib,
                                                iIRmiaLookUpTableList);
        }

        /// <summary>
        /// This single-argument overload is the only one that creates a colour-info object. The
        /// other overloads share the name but count, add or get.
        /// </summary>
        public nint CreateRmiaGeoColorInfo(nint iPjDeviceLib)
        {
            return iiapjdCreateRmiaGeoColorInfo(iPjDeviceLib);
        }

        /// <summary>
        /// This overload returns the number of colour-info objects held by the manager.
        /// </summary>
        public int CreateRmiaGeoColorInfo(nint iPjDeviceLib, nint iIRmiaObjectMgrGCI)
        {
            // The signed count from the native side is returned as is.
            return iiapjdGetRmiaGeoColorInfoCount(iPjDeviceLib, iIRmiaObjectMgrGCI);
        }


        /// <summary>
        /// This overload adds a colour-info object to the manager and returns the native result.
        /// </summary>
        public int CreateRmiaGeoColorInfo(nint iPjDeviceLib, nint iIRmiaObjectMgrGCI, nint iIRmiaGeoColorInfo)
        {
            return iiapjdAddRmiaGeoColorInfo(iPjDeviceLib, iIRmiaObjectMgrGCI, iIRmiaGeoColorInfo);
        }
        
        /// <summary>
        /// This overload returns the colour-info object at the given index of the manager.
        /// </summary>
        public nint CreateRmiaGeoColorInfo(nint iPjDeviceLib,
                                            nint iIRmiaObjectMgrGCI,
                                            int idx)
        {
           // Returns the entry handle at a signed index with no range check.
           return iiapjdGetRmiaGeoColorInfo(iPjDeviceLib,
                                            iIRmiaObjectMgrGCI,
                                            idx);
        }

        /// <summary>
        /// Removes the colour-info entry at idx.
        /// </summary>
        public void RemoveRmiaGeoColorInfoByIndex(nint iPjDeviceLib,
                                            nint iIRmiaObjectMgrGCI,
                                            int idx)
        {
            iiapjdRemoveRmiaGeoColorInfoByIndex(iPjDeviceLib,
                                                iIRmiaObjectMgrGCI,
                                                idx);
        }

        /// <summary>
        /// The second parameter is named for a manager but is passed in the object position of the
        /// native initializer.
        /// </summary>
        public void RmiaGeoColorInfo_Initialize(nint iPjDeviceLib,
                                            nint iIRmiaObjectMgrGCI,
                                            int ProjectorID,
                                            string sName)
        {
            iiapjdRmiaGeoColorInfo_Initialize(iPjDeviceLib,
                                                iIRmiaObjectMgrGCI,
                                                ProjectorID,
                                                sName);
        }

        /// <summary>
        /// Writes the projector ID to the caller's variable and the name into the caller's builder.
        /// </summary>
        public void RmiaGeoColorInfo_GetNameInfo(nint iPjDeviceLib,
                                                 nint iIRmiaGeoColorInfo,
                                                 ref int iProjectorID,
                                                 StringBuilder sName)
        {
            iiapjdRmiaGeoColorInfo_GetNameInfo(iPjDeviceLib,
                                                 iIRmiaGeoColorInfo,
                                                 ref iProjectorID,
                                                 sName);
        }

        /// <summary>
        /// The three tags are copied on the way in, unlike in the by-reference geometry-adjust
        /// header setter.
        /// </summary>
        public void RmiaGeoColorInfo_SetHeaderInfo(nint iPjDeviceLib,
                                                 nint iIRmiaGeoColorInfo,
                                                 RmiaGeoVersionTag pVersionTag,
                                                 RmiaGeoProjectorAddressTag pProjectorAddressTag,
                                                 RmiaGeoProjectorTag pProjectorTag)
        {
            iiapjdRmiaGeoColorInfo_SetHeaderInfo(iPjDeviceLib,
                                                 iIRmiaGeoColorInfo,
                                                 pVersionTag,
                                                 pProjectorAddressTag,
                                                 pProjectorTag);
        }

        /// <summary>
        /// Fills the caller's three tags in place.
        /// </summary>
        public void RmiaGeoColorInfo_GetHeaderInfo(nint iPjDeviceLib,
                                                 nint iIRmiaGeoColorInfo,
                                                 ref RmiaGeoVersionTag pVersionTag,
                                                 ref RmiaGeoProjectorAddressTag pProjectorAddressTag,
                                                 ref RmiaGeoProjectorTag pProjectorTag)
        {
            iiapjdRmiaGeoColorInfo_GetHeaderInfo(iPjDeviceLib,
                                                 iIRmiaGeoColorInfo,
                                                 ref pVersionTag,
                                                 ref pProjectorAddressTag,
                                                 ref pProjectorTag);
        }

        /// <summary>
        /// The colour-matching tag is copied on the way in.
        /// </summary>
        public void RmiaGeoColorInfo_SetColorMatching(nint iPjDeviceLib,
                                                 nint iIRmiaGeoColorInfo,
                                                 RmiaGeoColorMatchingTag pColorMatchingTag)
        {
            iiapjdRmiaGeoColorInfo_SetColorMatching(iPjDeviceLib,
                                                 iIRmiaGeoColorInfo,
                                                 pColorMatchingTag);
        }

        /// <summary>
        /// Fills the caller's colour-matching tag.
        /// </summary>
        public void RmiaGeoColorInfo_GetColorMatching(nint iPjDeviceLib,
                                                 nint iIRmiaGeoColorInfo,
                                                 ref RmiaGeoColorMatchingTag pColorMatchingTag)
        {
            iiapjdRmiaGeoColorInfo_GetColorMatching(iPjDeviceLib,
                                                 iIRmiaGeoColorInfo,
                                                 ref pColorMatchingTag);
        }

        /// <summary>
        /// The picture tag is copied on the way in.
        /// </summary>
        public void RmiaGeoColorInfo_SetPicture(nint iPjDeviceLib,
                                                 nint iIRmiaGeoColorInfo,
                                                 RmiaGeoPictureTag pPictureTag)
        {
            iiapjdRmiaGeoColorInfo_SetPicture(iPjDeviceLib,
                                                 iIRmiaGeoColorInfo,
                                                 pPictureTag);
        }

        /// <summary>
        /// Fills the caller's picture tag.
        /// </summary>
        public void RmiaGeoColorInfo_GetPicture(nint iPjDeviceLib,
                                                 nint iIRmiaGeoColorInfo,
                                                 ref RmiaGeoPictureTag pPictureTag)
        {
            iiapjdRmiaGeoColorInfo_GetPicture(iPjDeviceLib,
                                                 iIRmiaGeoColorInfo,
                                                 ref pPictureTag);
        }

        /// <summary>
        /// The pinned array and the unsigned count are forwarded unchanged.
        /// </summary>
        public void RmiaGeoColorInfo_DeSerialize(nint iPjDeviceLib,
                                                nint iIRmiaGeoColorInfo,
                                                byte[] pbFileData,
                                                uint iDataSize)
        {
            iiapjdRmiaGeoColorInfo_DeSerialize(iPjDeviceLib,
                                                 iIRmiaGeoColorInfo,
                                                 pbFileData,
                                                 iDataSize);
        }

        /// <summary>
        /// Example: a 65536-element array passed with iDataSize 65536 is written in place, and
        /// iWriteSize then holds the count the native side reports.
        /// </summary>
        public void RmiaGeoColorInfo_Serialize(IntPtr iPjDeviceLib,
                                                IntPtr phIRmiaGeoColorInfo,
                                                ref byte[] pbFileData,
                                                uint iDataSize,
                                                ref uint iWriteSize)
        {
            // The caller's array is passed directly and filled in place. It must hold at least
            // iDataSize bytes, and the bytes actually written are reported in iWriteSize.
            iiapjdRmiaGeoColorInfo_Serialize(iPjDeviceLib, phIRmiaGeoColorInfo, pbFileData, iDataSize, ref iWriteSize);
        }

        /// <summary>
        /// Finalize for colour info.
        /// </summary>
        public void RmiaGeoColorInfo_Finalize(IntPtr iPjDeviceLib, IntPtr iIRmiaGeoColorInfo)
        {
            iiapjdRmiaGeoColorInfo_Finalize(iPjDeviceLib, iIRmiaGeoColorInfo);
        }

        /// <summary>
        /// Creates a black-level object.
        /// </summary>
        public nint CreateRmiaGeoBlackLevelInfo(IntPtr iPjDeviceLib)
        {
            return iiapjdCreateRmiaGeoBlackLevelInfo(iPjDeviceLib);
        }

        /// <summary>
        /// The count is returned as a pointer-sized integer, matching the native import.
        /// </summary>
        public IntPtr GetRmiaGeoBlackLevelInfoCount(IntPtr iPjDeviceLib, IntPtr iIRmiaObjectMgrBLI)
        {
            return iiapjdGetRmiaGeoBlackLevelInfoCount(iPjDeviceLib, iIRmiaObjectMgrBLI);
        }

        /// <summary>
        /// Adds a black-level object. The int result is returned as is.
        /// </summary>
        public int AddRmiaGeoBlackLevelInfo(IntPtr iPjDeviceLib, IntPtr iIRmiaObjectMgrBLI, IntPtr iIRmiaGeoBlackLevelInfo)
        {
            return iiapjdAddRmiaGeoBlackLevelInfo(iPjDeviceLib, iIRmiaObjectMgrBLI, iIRmiaGeoBlackLevelInfo);
        }

        /// <summary>
        /// Returns the entry at a signed index.
        /// </summary>
        public IntPtr GetRmiaGeoBlackLevelInfo(IntPtr iPjDeviceLib, IntPtr iIRmiaObjectMgrBLI, int idx)
        {
            return iiapjdGetRmiaGeoBlackLevelInfo(iPjDeviceLib, iIRmiaObjectMgrBLI, idx);
        }

        /// <summary>
        /// Removes the entry at a signed index.
        /// </summary>
        public void RemoveRmiaGeoBlackLevelInfoByIndex(IntPtr iPjDeviceLib, IntPtr iIRmiaObjectMgrBLI, int idx)
        {
            iiapjdRemoveRmiaGeoBlackLevelInfoByIndex(iPjDeviceLib, iIRmiaObjectMgrBLI, idx);
        }

        /// <summary>
        /// The handle named for a colour manager is passed as the black-level object to initialize.
        /// </summary>
        public void RmiaGeoBlackLevelInfo_Initialize(IntPtr iPjDeviceLib, IntPtr iIRmiaObjectMgrGCI, 
                                                                        int ProjectorID, string sName)
        {
            iiapjdRmiaGeoBlackLevelInfo_Initialize(iPjDeviceLib, iIRmiaObjectMgrGCI, ProjectorID, sName);
        }

        /// <summary>
        /// The projector ID and name are written to the caller's variable and builder.
        /// </summary>
        public void RmiaGeoBlackLevelInfo_GetNameInfo(IntPtr iPjDeviceLib, IntPtr iIRmiaGeoColorInfo, ref int iProjectorID, StringBuilder sName)
        {
            iiapjdRmiaGeoBlackLevelInfo_GetNameInfo(iPjDeviceLib, iIRmiaGeoColorInfo, ref iProjectorID, sName);
        }

        /// <summary>
        /// The tags are copied on the way in.
        /// </summary>
        public void RmiaGeoBlackLevelInfo_SetHeaderInfo(IntPtr iPjDeviceLib, IntPtr iIRmiaGeoColorInfo, 
                                                            RmiaGeoVersionTag pVersionTag,
                                                            RmiaGeoProjectorAddressTag pProjectorAddressTag,
                                                            RmiaGeoProjectorTag pProjectorTag)
        {
            iiapjdRmiaGeoBlackLevelInfo_SetHeaderInfo(iPjDeviceLib, iIRmiaGeoColorInfo, 
                                                      pVersionTag, pProjectorAddressTag, pProjectorTag);
        }

        /// <summary>
        /// Fills the caller's three tags in place.
        /// </summary>
        public void RmiaGeoBlackLevelInfo_GetHeaderInfo(nint iPjDeviceLib, nint iIRmiaGeoColorInfo,  
                                                        ref RmiaGeoVersionTag pVersionTag,
                                                        ref RmiaGeoProjectorAddressTag pProjectorAddressTag,
                                                        ref RmiaGeoProjectorTag pProjectorTag)
        {
            iiapjdRmiaGeoBlackLevelInfo_GetHeaderInfo(iPjDeviceLib, iIRmiaGeoColorInfo, 
                                                      ref pVersionTag, ref pProjectorAddressTag, 
                                                      ref pProjectorTag);
        }

        /// <summary>
        /// All four tags are forwarded by reference to match the import.
        /// </summary>
        public void RmiaGeoBlackLevelInfo_SetEdgeBlendInfo(IntPtr iPjDeviceLib,
                                                            IntPtr phIRmiaGeoBlackLevelInfo,
                                                            ref RmiaGeoEdgeBlendSettingTag pEBSettingTag,
                                                            ref RmiaGeoEdgeBlendLocationTag pEBLocationTag,
                                                            ref RmiaGeoEdgeBlendBrightInsideTag pEBBrightInsideTag,
                                                            ref RmiaGeoEdgeBlendBrightOutsideTag pEBBrightOutsideTag)
        {
            iiapjdRmiaGeoBlackLevelInfo_SetEdgeBlendInfo(iPjDeviceLib, phIRmiaGeoBlackLevelInfo,
                                            ref pEBSettingTag, ref pEBLocationTag, ref pEBBrightInsideTag,
                                            ref pEBBrightOutsideTag);
        }

        /// <summary>
        /// Fills the four tags in place.
        /// </summary>
        public void RmiaGeoBlackLevelInfo_GetEdgeBlendInfo(nint iPjDeviceLib, nint iIRmiaGeoBlackLevelInfo,
                                            ref RmiaGeoEdgeBlendSettingTag pEBSettingTag,
                                            ref RmiaGeoEdgeBlendLocationTag pEBLocationTag,
                                            ref RmiaGeoEdgeBlendBrightInsideTag pEBBrightInsideTag,
                                            ref RmiaGeoEdgeBlendBrightOutsideTag pEBBrightOutsideTag)
        {
            iiapjdRmiaGeoBlackLevelInfo_GetEdgeBlendInfo(iPjDeviceLib, iIRmiaGeoBlackLevelInfo,
                                                ref pEBSettingTag, ref pEBLocationTag,
                                                ref pEBBrightInsideTag, ref pEBBrightOutsideTag);
        }

        /// <summary>
        /// The location tag is forwarded by reference.
        /// </summary>
        public void RmiaGeoBlackLevelInfo_SetGeoBlackLevelInfo(IntPtr iPjDeviceLib,
                                                                IntPtr phIRmiaGeoBlackLevelInfo,
                                                                ref RmiaGeoBlackLevelLocationTag pBLLocationTag)
        {
            iiapjdRmiaGeoBlackLevelInfo_SetGeoBlackLevelInfo(iPjDeviceLib, phIRmiaGeoBlackLevelInfo,
                                                             ref pBLLocationTag);
        }

        /// <summary>
        /// Fills the caller's location tag.
        /// </summary>
        public void RmiaGeoBlackLevelInfo_GetGeoBlackLevelInfo(IntPtr iPjDeviceLib,
                                                                IntPtr phIRmiaGeoBlackLevelInfo,
                                                                ref RmiaGeoBlackLevelLocationTag pBLLocationTag)
        {
            iiapjdRmiaGeoBlackLevelInfo_GetGeoBlackLevelInfo(iPjDeviceLib, phIRmiaGeoBlackLevelInfo,
                                                             ref pBLLocationTag);
        }

        /// <summary>
        /// The byte array is pinned, and the int count is forwarded separately.
        /// </summary>
        public void RmiaGeoBlackLevelInfo_DeSerialize(nint iPjDeviceLib, nint iIRmiaGeoBlackLevelInfo,
                                                        byte[] sFileData, int iDataSize)
        {
            iiapjdRmiaGeoBlackLevelInfo_DeSerialize(iPjDeviceLib, iIRmiaGeoBlackLevelInfo, 
                                                    sFileData, iDataSize);
        }

        public void RmiaGeoBlackLevelInfo_Serialize(nint iPjDeviceLib, nint phIRmiaGeoBlackLevelInfo,
                                                        ref byte[] sFileData, uint iDataSize, ref uint iWriteSize)
        {
            // As with the colour serializer, the array is filled in place and is not replaced, so
            // the ref modifier never changes which array the caller holds.
            iiapjdRmiaGeoBlackLevelInfo_Serialize(iPjDeviceLib, phIRmiaGeoBlackLevelInfo,
                                                    sFileData, iDataSize, ref iWriteSize);
        }

        /// <summary>
        /// Finalize for a black-level object.
        /// </summary>
        public void RmiaGeoBlackLevelInfo_Finalize(nint iPjDeviceLib, nint iIRmiaGeoBlackLevelInfo)
        {
            iiapjdRmiaGeoBlackLevelInfo_Finalize(iPjDeviceLib, iIRmiaGeoBlackLevelInfo);
        }

        /// <summary>
        /// Creates a mask-frame object.
        /// </summary>
        public nint CreateRmiaGeoMaskFrame(IntPtr iPjDeviceLib)
        {
            return iiapjdCreateRmiaGeoMaskFrame(iPjDeviceLib);
        }

        /// <summary>
        /// The handle named for a colour manager is the mask frame being initialized.
        /// </summary>
        public void RmiaGeoMaskFrame_Initialize(IntPtr iPjDeviceLib, IntPtr iIRmiaObjectMgrGCI,
                                                                       int iProjectorID, string sName)
        {
            iiapjdRmiaGeoMaskFrame_Initialize(iPjDeviceLib, iIRmiaObjectMgrGCI, iProjectorID, sName);
        }

        /// <summary>
        /// The frame size is copied on the way in.
        /// </summary>
        public void RmiaGeoMaskFrame_AllocFrameBuffer(IntPtr iPjDeviceLib, IntPtr iIRmiaObjectMgrGCI,
                                                       RmiaUnitSize pFrameSize)
        {
            iiapjdRmiaGeoMaskFrame_AllocFrameBuffer(iPjDeviceLib, iIRmiaObjectMgrGCI, pFrameSize);
        }

        /// <summary>
        /// The frame size and data size are written into the caller's variables.
        /// </summary>
        public void RmiaGeoMaskFrame_GetMaskFrameDataSize(IntPtr phPjDeviceLib, IntPtr phIRmiaGeoMaskFrame,
                                                         ref RmiaUnitSize pFrameSize, ref int dwMaskDataSize)
        {
            iiapjdRmiaGeoMaskFrame_GetMaskFrameDataSize(phPjDeviceLib, phIRmiaGeoMaskFrame, ref pFrameSize, ref dwMaskDataSize);
        }

        /// <summary>
        /// The caller provides the raw buffer and its capacity. The wrapper neither allocates nor
        /// frees it.
        /// </summary>
        public void RmiaGeoMaskFrame_AccessMaskInfo(IntPtr phPjDeviceLib, IntPtr phIRmiaGeoMaskFrame,
            ref RmiaUnitSize pFrameSize, IntPtr sMaskData, int dwInputSize, ref int dwMaskDataSize)
        {
            iiapjdRmiaGeoMaskFrame_AccessMaskInfo(phPjDeviceLib, phIRmiaGeoMaskFrame,
                ref pFrameSize, sMaskData, dwInputSize, ref dwMaskDataSize);
        }



        /// <summary>
        /// Creates a mask-line object.
        /// </summary>
        public nint CreateRmiaGeoMaskLine(IntPtr iPjDeviceLib)
        {
            return iiapjdCreateRmiaGeoMaskLine(iPjDeviceLib);
        }

        /// <summary>
        /// Returns whatever pointer-sized value the native remove returns.
        /// </summary>
        public nint RemoveRmiaGeoMaskLine(IntPtr iPjDeviceLib, IntPtr phIRmiaGeoMaskLine)
        {
            return iiapjdRemoveRmiaGeoMaskLine(iPjDeviceLib, phIRmiaGeoMaskLine);
        }

        /// <summary>
        /// The projector ID and name are forwarded.
        /// </summary>
        public void RmiaGeoMaskLine_Initialize(IntPtr iPjDeviceLib, IntPtr iIRmiaGeoMaskLine,
                                                              int iProjectorID, string sName)
        {
            iiapjdRmiaGeoMaskLine_Initialize(iPjDeviceLib, iIRmiaGeoMaskLine, iProjectorID, sName);
        }

        /// <summary>
        /// The projector ID is written into the caller's variable.
        /// </summary>
        public void RmiaGeoMaskLine_GetProjectorID(IntPtr iPjDeviceLib, IntPtr iIRmiaGeoMaskLine,
                                                                       ref int iProjectorID)
        {
            iiapjdRmiaGeoMaskLine_GetProjectorID(iPjDeviceLib, iIRmiaGeoMaskLine, ref iProjectorID);
        }

        public void RmiaGeoMaskLine_SetFrameSize(IntPtr iPjDeviceLib, IntPtr iIRmiaGeoMaskLine, RmiaUnitSize pFrameSize)
        {
            // The frame size is taken by value and then passed by reference, so any native change
            // to it stays inside this method.
            iiapjdRmiaGeoMaskLine_SetFrameSize(iPjDeviceLib, iIRmiaGeoMaskLine, ref pFrameSize);
        }

        /// <summary>
        /// Fills the caller's frame size in place.
        /// </summary>
        public void RmiaGeoMaskLine_GetFrameSize(IntPtr iPjDeviceLib,
                                                 IntPtr iIRmiaGeoMaskLine,
                                                 ref RmiaUnitSize pFrameSize)
        {
            iiapjdRmiaGeoMaskLine_GetFrameSize(iPjDeviceLib, iIRmiaGeoMaskLine, ref pFrameSize);
        }

        /// <summary>
        /// bAvailable is taken as an int, not a bool.
        /// </summary>
        public void RmiaGeoMaskLine_SetLineInfo(IntPtr iPjDeviceLib,
                                  IntPtr iIRmiaGeoMaskLine, int idx, int bAvailable,
                                  RmiaPosition2D pStartPos, RmiaPosition2D pEndPos)
        {
            iiapjdRmiaGeoMaskLine_SetLineInfo(iPjDeviceLib, iIRmiaGeoMaskLine, idx, bAvailable, 
                                              pStartPos, pEndPos);
        }

        /// <summary>
        /// The flag arrives as bool, while the setter takes int.
        /// </summary>
        public void RmiaGeoMaskLine_GetLineInfo(IntPtr iPjDeviceLib,
                                  IntPtr iIRmiaGeoMaskLine, int idx, ref bool pbAvailable,
                                  ref RmiaPosition2D pStartPos, ref RmiaPosition2D pEndPos)
        {
            iiapjdRmiaGeoMaskLine_GetLineInfo(iPjDeviceLib, iIRmiaGeoMaskLine, idx, ref pbAvailable,
                                              ref pStartPos, ref pEndPos);
        }

        /// <summary>
        /// The four flags are forwarded as 4-byte BOOLs.
        /// </summary>
        public void RmiaGeoMaskLine_SetMaskFuncInfo(IntPtr iPjDeviceLib,
                                                    IntPtr iIRmiaGeoMaskLine,
                                                    bool isAvailableBitmapMask,
                                                    bool isAvailableLineMask,
                                                    bool isBitmapInvertON,
                                                    bool isLineInvertON)
        {
            iiapjdRmiaGeoMaskLine_SetMaskFuncInfo(iPjDeviceLib, iIRmiaGeoMaskLine, isAvailableBitmapMask,
                isAvailableLineMask, isBitmapInvertON, isLineInvertON);
        }

        /// <summary>
        /// The four flags are written into the caller's variables.
        /// </summary>
        public void RmiaGeoMaskLine_GetMaskFuncInfo(IntPtr iPjDeviceLib,
                                                    IntPtr iIRmiaGeoMaskLine,
                                                    ref bool isAvailableBitmapMask,
                                                    ref bool isAvailableLineMask,
                                                    ref bool isBitmapInvertON,
                                                    ref bool isLineInvertON)
        {
            iiapjdRmiaGeoMaskLine_GetMaskFuncInfo(iPjDeviceLib, iIRmiaGeoMaskLine, ref isAvailableBitmapMask,
                ref isAvailableLineMask, ref isBitmapInvertON, ref isLineInvertON);
        }



        /// <summary>
        /// Creates a flexible-uniformity object.
        /// </summary>
        public nint CreateRmiaGeoUniformityFlexible(IntPtr iPjDeviceLib)
        {
            return iiapjdCreateRmiaGeoUniformityFlexible(iPjDeviceLib);
        }

        /// <summary>
        /// Removes it by handle.
        /// </summary>
        public void RemoveRmiaGeoUniformityFlexible(IntPtr iPjDeviceLib,
            IntPtr iIRmiaGeoUniformityFlexible)
        {
            iiapjdRemoveRmiaGeoUniformityFlexible(iPjDeviceLib, iIRmiaGeoUniformityFlexible);
        }

        /// <summary>
        /// The parameter named for a mask line receives the flexible-uniformity object.
        /// </summary>
        public void RmiaGeoUniformityFlexible_Initialize(IntPtr iPjDeviceLib,
            IntPtr iIRmiaGeoMaskLine,
            int iProjectorID, string sName)
        {
            iiapjdRmiaGeoUniformityFlexible_Initialize(iPjDeviceLib, iIRmiaGeoMaskLine, iProjectorID, sName);
        }

        /// <summary>
        /// The rectangle and colour are copied on the way in.
        /// </summary>
        public void RmiaGeoUniformityFlexible_SetFlexibleInfo(IntPtr iPjDeviceLib,
            IntPtr iIRmiaGeoMaskLine,
            RmiaRect pChangeRange,
            RmiaColorFloatRGB pColorRGB)
        {
            iiapjdRmiaGeoUniformityFlexible_SetFlexibleInfo(iPjDeviceLib,
                iIRmiaGeoMaskLine, pChangeRange, pColorRGB);
        }

        /// <summary>
        /// The mode flag is forwarded as a 4-byte BOOL.
        /// </summary>
        public void RmiaGeoUniformityFlexible_SetFlexibleMode(nint iPjDeviceLib,
                                                            nint iIRmiaGeoUniformityFlexible,
                                                            bool bMode)
        {
            iiapjdRmiaGeoUniformityFlexible_SetFlexibleMode(iPjDeviceLib,
                                                            iIRmiaGeoUniformityFlexible,
                                                            bMode);
        }

        /// <summary>
        /// Call this first to learn the change range and the number of colour entries, then size
        /// the array for GetFlexibleInfo.
        /// </summary>
        public void RmiaGeoUniformityFlexible_GetFlexibleInfoSize(IntPtr iPjDeviceLib,
            IntPtr phIRmiaGeoUniformityFlexible, ref RmiaRect pChangeRange, ref Int64 pllColorRgbSize)
        {
            iiapjdRmiaGeoUniformityFlexible_GetFlexibleInfoSize(iPjDeviceLib, phIRmiaGeoUniformityFlexible,
                                                             ref pChangeRange, ref pllColorRgbSize);
        }

        /// <summary>
        /// The caller supplies the array and its length in llInputArraySize, and the native side
        /// reports the usable length in pllAvailArraySize.
        /// </summary>
        public void RmiaGeoUniformityFlexible_GetFlexibleInfo(IntPtr iPjDeviceLib,
            IntPtr phIRmiaGeoUniformityFlexible, ref RmiaRect pChangeRange, RmiaColorFloatRGB[] pColorRGB,
            Int64 llInputArraySize, ref Int64 pllAvailArraySize)
        {
            // The array is forwarded without checking its length against llInputArraySize.
            iiapjdRmiaGeoUniformityFlexible_GetFlexibleInfo(iPjDeviceLib, phIRmiaGeoUniformityFlexible,
                                                   ref pChangeRange, pColorRGB, llInputArraySize, ref pllAvailArraySize);
        }




        /// <summary>
        /// Creates a gradient-uniformity object.
        /// </summary>
        public nint CreateRmiaGeoUniformityGradient(IntPtr iPjDeviceLib)
        {
            return iiapjdCreateRmiaGeoUniformityGradient(iPjDeviceLib);
        }

        /// <summary>
        /// Removes it by handle.
        /// </summary>
        public void RemoveRmiaGeoUniformityGradient(IntPtr iPjDeviceLib,
            IntPtr iIRmiaGeoUniformityGradient)
        {
            iiapjdRemoveRmiaGeoUniformityGradient(iPjDeviceLib, iIRmiaGeoUniformityGradient);
        }

        /// <summary>
        /// The projector ID and name are forwarded.
        /// </summary>
        public void RmiaGeoUniformityGradient_Initialize(IntPtr iPjDeviceLib,
            IntPtr iIRmiaGeoUniformityGradient,
            int iProjectorID, string sName)
        {
            iiapjdRmiaGeoUniformityGradient_Initialize(iPjDeviceLib, iIRmiaGeoUniformityGradient, 
                                                        iProjectorID, sName);
        }

        /// <summary>
        /// The two colours are copied on the way in. The handle parameter carries a mask-line name
        /// but receives the gradient object.
        /// </summary>
        public void RmiaGeoUniformityGradient_SetGradientInfo(IntPtr iPjDeviceLib,
            IntPtr iIRmiaGeoMaskLine,
            RmiaColorWRGB pColorWRGBV,
            RmiaColorWRGB pColorWRGBH)
        {
            iiapjdRmiaGeoUniformityGradient_SetGradientInfo(iPjDeviceLib,
                iIRmiaGeoMaskLine, pColorWRGBV, pColorWRGBH);
        }
        /// <summary>
        /// Fills the caller's two colours in place.
        /// </summary>
        public void RmiaGeoUniformityGradient_GetGradientInfo(nint iPjDeviceLib,
                                                    nint iIRmiaGeoUniformityGradient,
                                                    ref RmiaColorWRGB pColorWRGBV,
                                                    ref RmiaColorWRGB pColorWRGBH)
        {
            iiapjdRmiaGeoUniformityGradient_GetGradientInfo(iPjDeviceLib, iIRmiaGeoUniformityGradient,
                                                            ref pColorWRGBV, ref pColorWRGBH);
        }




        /// <summary>
        /// Creates a setting sender. Every RmiaSettingSender wrapper takes this handle, and
        /// RemoveRmiaSettingSender takes it back.
        /// </summary>
        public nint CreateRmiaSettingSender(nint iPjDeviceLib)
        {
            return iiapjdCreateRmiaSettingSender(iPjDeviceLib);
        }

        /// <summary>
        /// Removes the sender by handle.
        /// </summary>
        public void RemoveRmiaSettingSender(nint iPjDeviceLib,
                                            nint phIRmiaSettingSender)
        {
            iiapjdRemoveRmiaSettingSender(iPjDeviceLib, phIRmiaSettingSender);
        }

        public void RmiaSettingSender_SendWarpDataTemp(nint phPjDeviceLib,
                                                       nint phIRmiaSettingSender,
                                                       IntPtr phIRmiaProjector,
                                                       RmiaWarpSendParam pWarpSendParam,
                                                       nint phIRmiaGeoAdjustInfo)
        {
            // The warp parameters are copied into a local and passed by reference. Native changes
            // to them are not returned to the caller.
            iiapjdRmiaSettingSender_SendWarpDataTemp(phPjDeviceLib,
                                                     phIRmiaSettingSender,
                                                     phIRmiaProjector,
                                                     ref pWarpSendParam,
                                                     phIRmiaGeoAdjustInfo);
        }

        /// <summary>
        /// The warp parameters are a by-value copy passed by reference, so native writes to them
        /// stay inside this method.
        /// </summary>
        public void RmiaSettingSender_SendWarpDataMem(nint phPjDeviceLib,
                                                       nint phIRmiaSettingSender,
                                                       IntPtr phIRmiaProjector,
                                                       RmiaWarpSendParam pWarpSendParam,
                                                       nint phIRmiaGeoAdjustInfo)
        {
            iiapjdRmiaSettingSender_SendWarpDataMem(phPjDeviceLib,
                                             phIRmiaSettingSender,
                                             phIRmiaProjector,
                                             ref pWarpSendParam,
                                             phIRmiaGeoAdjustInfo);
        }

        /// <summary>
        /// Returns the native 64-bit result of sending warp data read from the given file path.
        /// </summary>
        public long RmiaSettingSender_SendWarpDataTempByPath(nint phPjDeviceLib,
                                       nint phIRmiaSettingSender,
                                       IntPtr phIRmiaProjector,
                                       RmiaWarpSendParam pWarpSendParam,
                                       string prjPath)
        {
            return iiapjdRmiaSettingSender_SendWarpDataTempByPath(phPjDeviceLib,
                                     phIRmiaSettingSender,
                                     phIRmiaProjector,
                                     ref pWarpSendParam,
                                     prjPath);
        }

        /// <summary>
        /// Mem by-path counterpart. The parameters are a local copy, and the 64-bit result is
        /// returned unchanged.
        /// </summary>
        public long RmiaSettingSender_SendWarpDataMemByPath(nint phPjDeviceLib,
                                           nint phIRmiaSettingSender,
                                           IntPtr phIRmiaProjector,
                                           RmiaWarpSendParam pWarpSendParam,
                                           string prjPath)
        {
            return iiapjdRmiaSettingSender_SendWarpDataMemByPath(phPjDeviceLib,
                                         phIRmiaSettingSender,
                                         phIRmiaProjector,
                                         ref pWarpSendParam,
                                         prjPath);
        }

        /// <summary>
        /// The layout counts are forwarded as V, H and S.
        /// </summary>
        public void RmiaSettingSender_SetLayout(nint phPjDeviceLib,
                                                nint phIRmiaSettingSender,
                                                int lVNum, int lHNum, int lSNum)
        {
            iiapjdRmiaSettingSender_SetLayout(phPjDeviceLib, phIRmiaSettingSender, lVNum, lHNum, lSNum);
        }


        /// <summary>
        /// 疑似エラーブレンディング・手動ブラックレベルデータの転送
        /// </summary>
        public void RmiaSettingSender_SendEBBLAllDataManual(uint type,
                                            nint iPjDeviceLib,
                                            nint phIRmiaSettingSender,
                                            nint phIRmiaProjector,
                                            RmiaGeoEBBLMaunalTag rmiaGeoEBBLMaunalTag)
        {
            // The type selector comes before the library handle, so the argument order differs
            // from the other sender calls. The tag is copied by value.
            iiapjdRmiaSettingSender_SendEBBLAllDataManual(type,
                                        iPjDeviceLib,
                                         phIRmiaSettingSender,
                                         phIRmiaProjector,
                                         rmiaGeoEBBLMaunalTag);
        }


        /// <summary>
        /// Forwards only the three handles.
        /// </summary>
        public void RmiaSettingSender_SendEdgeBlendingSaveData(nint iPjDeviceLib,
                                            nint phIRmiaSettingSender,
                                            nint phIRmiaProjector)
        {
            iiapjdRmiaSettingSender_SendEdgeBlendingSaveData(iPjDeviceLib, phIRmiaSettingSender, phIRmiaProjector);
        }

        /// <summary>
        /// The gamma value is forwarded as a signed int.
        /// </summary>
        public void RmiaSettingSender_SendEdgeBlendingUserGamma(nint iPjDeviceLib,
                                            nint phIRmiaSettingSender,
                                            nint phIRmiaProjector,
                                            int gamma)
        {
            iiapjdRmiaSettingSender_SendEdgeBlendingUserGamma(iPjDeviceLib, phIRmiaSettingSender, phIRmiaProjector, gamma);
        }

        /// <summary>
        /// The gamma value is written into the caller's variable.
        /// </summary>
        public void RmiaSettingSender_GetEdgeBlendingUserGamma(nint iPjDeviceLib,
                                          nint phIRmiaSettingSender,
                                          nint phIRmiaProjector,
                                          ref int gamma)
        {
            iiapjdRmiaSettingSender_GetEdgeBlendingUserGamma(iPjDeviceLib, phIRmiaSettingSender, phIRmiaProjector, ref gamma);
        }

        /// <summary>
        /// Edge-blend data is sent from a geometry-adjust object.
        /// </summary>
        public void RmiaSettingSender_SendEdgeBlendingData(nint phPjDeviceLib,
                                            nint phIRmiaSettingSender,
                                            nint iIRmiaProjector,
                                            nint iIRmiaGeoAdjustInfo)
        {
            iiapjdRmiaSettingSender_SendEdgeBlendingData(phPjDeviceLib,
                                       phIRmiaSettingSender,
                                       iIRmiaProjector,
                                       iIRmiaGeoAdjustInfo);
        }

        /// <summary>
        /// The path and colour flag are forwarded. The flag becomes a 4-byte BOOL.
        /// </summary>
        public void RmiaSettingSender_SendEdgeBlendingDataByPath(nint phPjDeviceLib,
                                            nint phIRmiaSettingSender,
                                            nint iIRmiaProjector,
                                            string prjPath,
                                            bool isColorEnable)
        {
            iiapjdRmiaSettingSender_SendEdgeBlendingDataByPath(phPjDeviceLib,
                                       phIRmiaSettingSender,
                                       iIRmiaProjector,
                                       prjPath,
                                       isColorEnable);
        }

        /// <summary>
        /// The flag is forwarded as a 4-byte BOOL together with the geometry-adjust handle.
        /// </summary>
        public void RmiaSettingSender_SendEdgeBlendingBLKData(nint iPjDeviceLib,
                                            nint iIRmiaSettingSender,
                                            nint iIRmiaProjector,
                                            nint iIRmiaGeoAdjustInfo,
                                            bool bBLKFlag)
        {
            iiapjdRmiaSettingSender_SendEdgeBlendingBLKData(iPjDeviceLib,
                                            iIRmiaSettingSender,
                                            iIRmiaProjector,
                                            iIRmiaGeoAdjustInfo,
                                            bBLKFlag);
        }




        /// <summary>
        /// Colour data is sent from a colour-info object.
        /// </summary>
        public void RmiaSettingSender_SendColorData(nint iPjDeviceLib,
                                                    nint iIRmiaSettingSender,
                                                    nint iIRmiaProjector,
                                                    nint iIRmiaGeoColorInfo)
        {
            iiapjdRmiaSettingSender_SendColorData(iPjDeviceLib,
                                                  iIRmiaSettingSender,
                                                  iIRmiaProjector,
                                                  iIRmiaGeoColorInfo);
        }

        /// <summary>
        /// White-balance data is sent from a colour-info object.
        /// </summary>
        public void RmiaSettingSender_SendWhiteBalanceData(nint iPjDeviceLib,
                                                           nint iIRmiaSettingSender,
                                                           nint iIRmiaProjector,
                                                           nint iIRmiaGeoColorInfo)
        {
            iiapjdRmiaSettingSender_SendWhiteBalanceData(iPjDeviceLib,
                                                         iIRmiaSettingSender,
                                                         iIRmiaProjector,
                                                         iIRmiaGeoColorInfo);
        }



        /// <summary>
        /// The mask parameters are copied by value into the native call.
        /// </summary>
        public void RmiaSettingSender_SendMaskFrameData(nint iPjDeviceLib,
                                                        nint iIRmiaSettingSender,
                                                        nint iIRmiaProjector,
                                                        RmiaMaskSendParam pMaskSendParam,
                                                        nint iIRmiaGeoMaskFrame)
        {
            iiapjdRmiaSettingSender_SendMaskFrameData(iPjDeviceLib,
                                                      iIRmiaSettingSender,
                                                      iIRmiaProjector,
                                                      pMaskSendParam,
                                                      iIRmiaGeoMaskFrame);
        }

        public void RmiaSettingSender_SendMaskFrameDataByPath(nint iPjDeviceLib,
                                                        nint iIRmiaSettingSender,
                                                        nint iIRmiaProjector,
                                                        RmiaMaskSendParam pMaskSendParam,
                                                        string filePath)
        {
            // The mask parameters are a local copy, so the reference passed to native does not
            // reach the caller's variable.
            iiapjdRmiaSettingSender_SendMaskFrameDataByPath(iPjDeviceLib,
                                                      iIRmiaSettingSender,
                                                      iIRmiaProjector,
                                                      ref pMaskSendParam,
                                                      filePath);
        }

        /// <summary>
        /// A by-value parameter passed by reference, so native writes stay local.
        /// </summary>
        public void RmiaSettingSender_SendMaskLineData(nint iPjDeviceLib,
                                                       nint iIRmiaSettingSender,
                                                       nint iIRmiaProjector,
                                                       RmiaMaskSendParam pMaskSendParam,
                                                       nint iIRmiaGeoMaskLine)
        {
            iiapjdRmiaSettingSender_SendMaskLineData(iPjDeviceLib,
                                                     iIRmiaSettingSender,
                                                     iIRmiaProjector,
                                                     ref pMaskSendParam,
                                                     iIRmiaGeoMaskLine);
        }




        /// <summary>
        /// Gradient data is sent from its object.
        /// </summary>
        public void RmiaSettingSender_SendUniformityGCData(nint iPjDeviceLib,
                                                           nint iIRmiaSettingSender,
                                                           nint iIRmiaProjector,
                                                           nint iIRmiaGeoUniformityGradient)
        {
            iiapjdRmiaSettingSender_SendUniformityGCData(iPjDeviceLib,
                                           iIRmiaSettingSender,
                                           iIRmiaProjector,
                                           iIRmiaGeoUniformityGradient);
        }

        /// <summary>
        /// Flexible data is sent, with the parameters copied by value.
        /// </summary>
        public void RmiaSettingSender_SendUniformityFCData(nint iPjDeviceLib,
                                                          nint iIRmiaSettingSender,
                                                          nint iIRmiaProjector,
                                                          RmiaUniformitySendParam pUniformitySendParam,
                                                          nint iIRmiaGeoUniformityFlexible)
        {
            iiapjdRmiaSettingSender_SendUniformityFCData(iPjDeviceLib,
                                                        iIRmiaSettingSender,
                                                        iIRmiaProjector,
                                                        pUniformitySendParam,
                                                        iIRmiaGeoUniformityFlexible);
        }

        /// <summary>
        /// Array form: the colour array is passed without a count.
        /// </summary>
        public void RmiaSettingSender_SendUniformityFCDataArray(nint iPjDeviceLib,
                                                          nint iIRmiaSettingSender,
                                                          nint iIRmiaProjector,
                                                          RmiaUniformitySendParam pUniformitySendParam,
                                                          RmiaRect changeArea,
                                                          RmiaColorFloatRGB[] pColorRGB)
        {
            iiapjdRmiaSettingSender_SendUniformityFCDataArray(iPjDeviceLib,
                                            iIRmiaSettingSender,
                                            iIRmiaProjector,
                                            pUniformitySendParam,
                                            changeArea,
                                            pColorRGB);
        }




        /// <summary>
        /// Creates a setting reader. Every RmiaSettingReader wrapper takes this handle.
        /// </summary>
        public nint CreateRmiaSettingReader(nint iPjDeviceLib)
        {
            return iiapjdCreateRmiaSettingReader(iPjDeviceLib);
        }

        /// <summary>
        /// Removes the reader by handle.
        /// </summary>
        public void RemoveRmiaSettingReader(nint iPjDeviceLib,
                                            nint iIRmiaSettingReader)
        {
            iiapjdRemoveRmiaSettingReader(iPjDeviceLib,
                                          iIRmiaSettingReader);
        }

        public void RmiaSettingReader_ReadWarpDataTemp(nint iPjDeviceLib,
                                                       nint iIRmiaSettingReader,
                                                       nint iIRmiaProjector,
                                                       RmiaWarpSendParam pWarpSendParam,
                                                       ref nint iIRmiaGeoAdjustInfo)
        {
            // The native side may replace the geometry-adjust handle, so it is passed by reference
            // back to the caller.
            iiapjdRmiaSettingReader_ReadWarpDataTemp(iPjDeviceLib,
                                                      iIRmiaSettingReader,
                                                      iIRmiaProjector,
                                                      pWarpSendParam,
                                                      ref iIRmiaGeoAdjustInfo);
        }

        /// <summary>
        /// The parameters go by reference, so values the native side writes reach the caller.
        /// </summary>
        public void RmiaSettingReader_ReadWarpDataMem(nint iPjDeviceLib,
                                                       nint iIRmiaSettingReader,
                                                       nint iIRmiaProjector,
                                                       ref RmiaWarpSendParam pWarpSendParam,
                                                       ref nint iIRmiaGeoAdjustInfo)
        {
            iiapjdRmiaSettingReader_ReadWarpDataMem(iPjDeviceLib,
                                             iIRmiaSettingReader,
                                             iIRmiaProjector,
                                             ref pWarpSendParam,
                                             iIRmiaGeoAdjustInfo);
        }

        /// <summary>
        /// 疑似エラーブレンディング・手動ブラックレベルデータの取得
        /// </summary>
        public void RmiaSettingReader_ReadEBBLAllDataManual(uint type,
                                            nint iPjDeviceLib,
                                            nint iIRmiaSettingReader,
                                            nint iIRmiaProjector,
                                            ref RmiaGeoEBBLMaunalTag pRmiaGeoEBBLMaunalTag)
        {
            // The type selector comes first, then the library handle, as in the matching send. The
            // tag is filled in place.
            iiapjdRmiaSettingReader_ReadEBBLAllDataManual(type,
                                        iPjDeviceLib,
                                         iIRmiaSettingReader,
                                         iIRmiaProjector,
                                         ref pRmiaGeoEBBLMaunalTag);
        }



        /// <summary>
        /// Reads edge-blend data into the given geometry-adjust object.
        /// </summary>
        public void RmiaSettingReader_ReadEdgeBlendingData(nint iPjDeviceLib,
                                                    nint iIRmiaSettingReader,
                                                    nint iIRmiaProjector,
                                                    nint iIRmiaGeoAdjustInfo)
        {
            iiapjdRmiaSettingReader_ReadEdgeBlendingData(iPjDeviceLib,
                                                         iIRmiaSettingReader,
                                                         iIRmiaProjector,
                                                         iIRmiaGeoAdjustInfo);
        }

        /// <summary>
        /// Reads into a black-level object.
        /// </summary>
        public void RmiaSettingReader_ReadEdgeBlendingBLKData(nint iPjDeviceLib,
                                                        nint iIRmiaSettingReader,
                                                        nint iIRmiaProjector,
                                                        nint iIRmiaGeoBlackLevelInfo)
        {
            iiapjdRmiaSettingReader_ReadEdgeBlendingBLKData(iPjDeviceLib,
                                                            iIRmiaSettingReader,
                                                            iIRmiaProjector,
                                                            iIRmiaGeoBlackLevelInfo);
        }

        /// <summary>
        /// Reads colour data into the given object, passed by value.
        /// </summary>
        public void RmiaSettingReader_ReadColorData(nint iPjDeviceLib,
                                                    nint iIRmiaSettingReader,
                                                    nint iIRmiaProjector,
                                                    nint iIRmiaGeoColorInfo)
        {
            iiapjdRmiaSettingReader_ReadColorData(iPjDeviceLib,
                                                  iIRmiaSettingReader,
                                                  iIRmiaProjector,
                                                  iIRmiaGeoColorInfo);
        }

        public void RmiaSettingReader_ReadWhiteBalanceData(nint iPjDeviceLib,
                                                           nint iIRmiaSettingReader,
                                                           nint iIRmiaProjector,
                                                           ref nint iIRmiaGeoColorInfo)
        {
            // The colour-info handle is passed by reference so the native side can return a handle
            // it created or replaced.
            iiapjdRmiaSettingReader_ReadWhiteBalanceData(iPjDeviceLib,
                                                         iIRmiaSettingReader,
                                                         iIRmiaProjector,
                                                         ref iIRmiaGeoColorInfo);
        }

        /// <summary>
        /// The read parameters are forwarded by reference.
        /// </summary>
        public void RmiaSettingReader_ReadMaskFrameData(nint iPjDeviceLib,
                                                        nint iIRmiaSettingReader,
                                                        nint iIRmiaProjector,
                                                        ref RmiaMaskReadParam pMaskReadParam,
                                                        nint iIRmiaGeoMaskFrame)
        {
            iiapjdRmiaSettingReader_ReadMaskFrameData(iPjDeviceLib,
                                                      iIRmiaSettingReader,
                                                      iIRmiaProjector,
                                                      ref pMaskReadParam,
                                                      iIRmiaGeoMaskFrame);
        }

        /// <summary>
        /// The read parameters are a local copy, passed by reference and marked input-only.
        /// </summary>
        public void RmiaSettingReader_ReadMaskLineData(nint iPjDeviceLib,
                                                      nint iIRmiaSettingReader,
                                                      nint iIRmiaProjector,
                                                      RmiaMaskReadParam pMaskReadParam,
                                                      nint iIRmiaGeoMaskLine)
        {
            iiapjdRmiaSettingReader_ReadMaskLineData(iPjDeviceLib,
                                                     iIRmiaSettingReader,
                                                     iIRmiaProjector,
                                                     ref pMaskReadParam,
                                                     iIRmiaGeoMaskLine);
        }



        public void RmiaSettingReader_ReadUniformityGCData(nint iPjDeviceLib,
                                                            nint iIRmiaSettingReader,
                                                            nint iIRmiaProjector,
                                                            ref nint iIRmiaGeoUniformityGradient)
        {
            // The gradient handle comes back by reference from the native side.
            iiapjdRmiaSettingReader_ReadUniformityGCData(iPjDeviceLib,
                                                          iIRmiaSettingReader,
                                                          iIRmiaProjector,
                                                          ref iIRmiaGeoUniformityGradient);
        }

        /// <summary>
        /// The flexible handle is forwarded by reference, so a handle written by the native side
        /// reaches the caller.
        /// </summary>
        public void RmiaSettingReader_ReadUniformityFCData(nint iPjDeviceLib,
                                                            nint iIRmiaSettingReader,
                                                            nint iIRmiaProjector,
                                                            ref nint iIRmiaGeoUniformityFlexible)
        {
            iiapjdRmiaSettingReader_ReadUniformityFCData(iPjDeviceLib,
                                                          iIRmiaSettingReader,
                                                          iIRmiaProjector,
                                                          ref iIRmiaGeoUniformityFlexible);
        }

        /// <summary>
        /// horSize and verSize come back by reference with the grid dimensions. pColorRGB must be
        /// allocated by the caller before the call.
        /// </summary>
        public void RmiaSettingReader_ReadUniformityFCDataArray(nint iPjDeviceLib,
                                                          nint iIRmiaSettingReader,
                                                          nint iIRmiaProjector,
                                                          uint level,
                                                          ref uint horSize,
                                                          ref uint verSize,
                                                          RmiaColorFloatRGB[] pColorRGB)
        {
            // The array is forwarded as is, and horSize and verSize land in the caller's
            // variables.
            iiapjdRmiaSettingReader_ReadUniformityFCDataArray(iPjDeviceLib,
                                                          iIRmiaSettingReader,
                                                          iIRmiaProjector,
                                                          level,
                                                          ref horSize,
                                                          ref verSize,
                                                          pColorRGB);
        }

        public void RmiaSettingReader_DownloadPrjFile(nint iPjDeviceLib,
                                                          nint iIRmiaSettingReader,
                                                          nint iIRmiaProjector,
                                                          RmiaWarpSendParam pWarpSendParam,
                                                          RmiaMaskSendParam pMaskReadParam,
                                                          string prjFilePath)
        {
            // Both parameter structures are local copies, so any values the native side writes
            // into them are discarded.
            iiapjdRmiaSettingReader_DownloadPrjFile(iPjDeviceLib,
                                                    iIRmiaSettingReader,
                                                    iIRmiaProjector,
                                                    ref pWarpSendParam,
                                                    ref pMaskReadParam,
                                                    prjFilePath);
        }

        /// <summary>
        /// Same local-copy behaviour as DownloadPrjFile, for the free-shape variant.
        /// </summary>
        public void RmiaSettingReader_DownloadPrjFileForFreeShape(nint iPjDeviceLib,
                                                          nint iIRmiaSettingReader,
                                                          nint iIRmiaProjector,
                                                          RmiaWarpSendParam pWarpSendParam,
                                                          RmiaMaskSendParam pMaskReadParam,
                                                          string prjFilePath)
        {
            iiapjdRmiaSettingReader_DownloadPrjFileForFreeShape(iPjDeviceLib,
                                                    iIRmiaSettingReader,
                                                    iIRmiaProjector,
                                                    ref pWarpSendParam,
                                                    ref pMaskReadParam,
                                                    prjFilePath);
        }




        /// <summary>
        /// The native boolean result is returned unchanged.
        /// </summary>
        public bool PjCmdExecute_GetPower(nint phPjDeviceLib, nint phIRmiaProjector)
        {
            bool res;
            res = iiapjdPjCmdExecute_GetPower(phPjDeviceLib, phIRmiaProjector);
            return res;
        }

        /// <summary>
        /// The power flag is forwarded.
        /// </summary>
        public void PjCmdExecute_SetPower(nint phPjDeviceLib, nint phIRmiaProjector, bool bPowerOn)
        {
            iiapjdPjCmdExecute_SetPower(phPjDeviceLib, phIRmiaProjector, bPowerOn);
        }

        /// <summary>
        /// The shutter state is returned unchanged.
        /// </summary>
        public bool PjCmdExecute_GetShutter(nint phPjDeviceLib, nint phIRmiaProjector)
        {
            bool res;
            res = iiapjdPjCmdExecute_GetShutter(phPjDeviceLib, phIRmiaProjector);
            return res;
        }

        /// <summary>
        /// The shutter flag is forwarded.
        /// </summary>
        public void PjCmdExecute_SetShutter(nint phPjDeviceLib, nint phIRmiaProjector, bool bShutterOn)
        {
            iiapjdPjCmdExecute_SetShutter(phPjDeviceLib, phIRmiaProjector, bShutterOn);
        }

        /// <summary>
        /// The OSD state is returned unchanged.
        /// </summary>
        public bool CmdExecute_GetOsdEnable(nint phPjDeviceLib, nint phIRmiaProjector)
        {
            bool res;
            res = iiapjdPjCmdExecute_GetOsdEnable(phPjDeviceLib, phIRmiaProjector);
            return res;
        }

        /// <summary>
        /// The OSD flag is forwarded.
        /// </summary>
        public void PjCmdExecute_SetOsdEnable(nint phPjDeviceLib,
                                                nint phIRmiaProjector,
                                                bool bOsdEnable
                                                )
        {
            iiapjdPjCmdExecute_SetOsdEnable(phPjDeviceLib, phIRmiaProjector, bOsdEnable);
        }

        /// <summary>
        /// Lens home, with no value.
        /// </summary>
        public void PjCmdExecute_SetLensHome(nint phPjDeviceLib, nint phIRmiaProjector)
        {
            iiapjdPjCmdExecute_SetLensHome(phPjDeviceLib, phIRmiaProjector);
        }

        /// <summary>
        /// The horizontal and vertical shift are forwarded unchanged.
        /// </summary>
        public void PjCmdExecute_SetLensShift(nint phPjDeviceLib,
                                            nint phIRmiaProjector,
                                            int lLensShiftHor,
                                            int lLensShiftVer)
        {
            iiapjdPjCmdExecute_SetLensShift(phPjDeviceLib,
                                            phIRmiaProjector,
                                            lLensShiftHor,
                                            lLensShiftVer);
        }

        /// <summary>
        /// Zoom is forwarded unchanged.
        /// </summary>
        public void PjCmdExecute_SetLensZoom(nint phPjDeviceLib,
                                       nint phIRmiaProjector,
                                       int lLensZoom)
        {
            iiapjdPjCmdExecute_SetLensZoom(phPjDeviceLib,
                                            phIRmiaProjector,
                                            lLensZoom);
        }

        /// <summary>
        /// Focus is forwarded unchanged.
        /// </summary>
        public void PjCmdExecute_SetLensFocus(nint phPjDeviceLib,
                                       nint phIRmiaProjector,
                                       int lLensFocus)
        {
            iiapjdPjCmdExecute_SetLensFocus(phPjDeviceLib,
                                       phIRmiaProjector,
                                       lLensFocus);
        }

        /// <summary>
        /// The array length is passed separately in dwInputListSize, and the number of valid
        /// entries comes back in pdwAvailListSize.
        /// </summary>
        public void PjCmdExecute_GetGeometoryModeList(nint phPjDeviceLib,
                                               nint phIRmiaProjector,
                                               UInt32 dwInputListSize,
                                               IIAPjCmdValueSet[] pCmdValueSetList,
                                               ref UInt32 pdwAvailListSize)
        {
            // Example: a 16-element array goes with dwInputListSize 16, and the native count comes
            // back in pdwAvailListSize. The wrapper does not check either size against the array.
            iiapjdPjCmdExecute_GetGeometoryModeList(phPjDeviceLib,
                                                        phIRmiaProjector,
                                       dwInputListSize,
                                        pCmdValueSetList,
                                        ref pdwAvailListSize);
        }

        /// <summary>
        /// Returns the native status code for the geometry-mode read.
        /// </summary>
        public int PjCmdExecute_GetGeometoryMode(nint phPjDeviceLib,
                                               nint phIRmiaProjector,
                                               ref IIAPjCmdValueSet pCmdValueSet
                                               )
        {
            int res;
            res = iiapjdPjCmdExecute_GetGeometoryMode(phPjDeviceLib,
                                                                            phIRmiaProjector,
                                                                            ref pCmdValueSet);
            return res;
        }

        /// <summary>
        /// The value set is forwarded by reference.
        /// </summary>
        public void PjCmdExecute_SetGeometoryMode(nint phPjDeviceLib,
                                nint phIRmiaProjector,
                                ref IIAPjCmdValueSet pCmdValueSet)
        {
            iiapjdPjCmdExecute_SetGeometoryMode(phPjDeviceLib,
                                                    phIRmiaProjector,
                                                    ref pCmdValueSet);
        }

        /// <summary>
        /// Same list contract as the geometry-mode list: a caller-sized array, its length, and the
        /// available count returned by reference.
        /// </summary>
        public void PjCmdExecute_GetTestPatternList(nint phPjDeviceLib,
                                nint phIRmiaProjector,
                                uint dwInputListSize,
                                IIAPjCmdValueSet[] pCmdValueSetList,
                                ref uint pdwAvailListSize)
        {
            iiapjdPjCmdExecute_GetTestPatternList(phPjDeviceLib,
                                                      phIRmiaProjector,
                                                  dwInputListSize,
                                                    pCmdValueSetList,
                                                    ref pdwAvailListSize);
        }

        /// <summary>
        /// Fills the caller's value set. There is no status return.
        /// </summary>
        public void PjCmdExecute_GetTestPattern(nint phPjDeviceLib,
                                       nint phIRmiaProjector,
                                       ref IIAPjCmdValueSet pCmdValueSet)
        {
            iiapjdPjCmdExecute_GetTestPattern(phPjDeviceLib,
                                                  phIRmiaProjector,
                                                  ref pCmdValueSet);
        }

        /// <summary>
        /// Sets the test pattern from the caller's value set, passed by reference.
        /// </summary>
        public void PjCmdExecute_SetTestPattern(nint phPjDeviceLib,
            nint phIRmiaProjector,
            ref IIAPjCmdValueSet pCmdValueSet)
        {
            iiapjdPjCmdExecute_SetTestPattern(phPjDeviceLib,
                                                phIRmiaProjector,
                                              ref pCmdValueSet);
        }

        /// <summary>
        /// Returns the native status code, and the command value is written into pCmdValueSet.
        /// </summary>
        public int PjCmdExecute_GetCustomCommand(nint phPjDeviceLib,
                                       nint phIRmiaProjector,
                                       int protocolTypes,
                                       string functionName,
                                       string commandName,
                                       ref IIAPjCmdValueSet pCmdValueSet)
        {
            int res;
            res = iiapjdPjCmdExecute_GetCustomCommand(phPjDeviceLib,
                                                                  phIRmiaProjector,
                                                               protocolTypes,
                                                               functionName,
                                                               commandName,
                                                               ref pCmdValueSet);
            return res;
        }

        /// <summary>
        /// プロトコル指定により、コマンドパラメータを取得する。
        /// </summary>
        public Int32 PjCmdExecute_GetCustomCommandParamString(nint   phPjDeviceLib,
                                                              nint   phIRmiaProjector,
                                                              Int32  protocolTypes,
                                                              string functionName,
                                                              string commandName,
                                                              out string paramString)
        {
            // A fixed 128-byte buffer is passed without its size. The native side reports how many
            // bytes it wrote through length.
            byte[]  buffer = new byte[128];
            // Starts at zero, so if the native side reports success without writing a length, the
            // result is an empty string.
            Int32   length = 0;

            // The buffer is pinned and written in place. Only length tells how much of it holds
            // data.
            Int32   err = iiapjdPjCmdExecute_GetCustomCommandParam(phPjDeviceLib,
                                                                   phIRmiaProjector,
                                                                   protocolTypes,
                                                                   functionName,
                                                                   commandName,
                                                                   buffer,
                                                                   ref length);

            // Zero is treated as success here, and any other code takes the empty-string path. On
            // success, a length above 128 or below 0 makes GetString throw
            // ArgumentOutOfRangeException.
            if (err == 0)
            {
                // Only the first length bytes are decoded as UTF-8. For example, length 5 yields a
                // string from buffer[0] to buffer[4].
                paramString = Encoding.UTF8.GetString(buffer, 0, length);
                return err;
            }

            // On any non-zero error code the out string is empty rather than null, so callers can
            // use it without a null check.
            paramString = "";
            return err;
        }

        /// <summary>
        /// The function and command names select the command. The list follows the same
        /// caller-sized array contract.
        /// </summary>
        public void PjCmdExecute_GetValueSetList(nint phPjDeviceLib,
                                        nint phIRmiaProjector,
                                        int protocolTypes,
                                        string functionName,
                                        string commandName,
                                        uint dwInputListSize,
                                        IIAPjCmdValueSet[] pCmdValueSetList,
                                        ref uint pdwAvailListSize)
        {
            iiapjdPjCmdExecute_GetValueSetList(phPjDeviceLib,
                                                phIRmiaProjector,
                                           protocolTypes,
                                           functionName,
                                           commandName,
                                           dwInputListSize,
                                           pCmdValueSetList,
                                           ref pdwAvailListSize);
        }

        /// <summary>
        /// Same capacity, array and available-count pattern, using the Other value-set type.
        /// </summary>
        public void PjCmdExecute_GetCustomCommandOther(nint phPjDeviceLib,
                                              nint phIRmiaProjector,
                                              int protocolTypes,
                                              string functionName,
                                              string commandName,
                                              uint dwInputListSize,
                                              IIAPjCmdValueSetOther[] pCmdValueSetList,
                                              ref uint pdwAvailListSize)
        {
            iiapjdPjCmdExecute_GetCustomCommandOther(phPjDeviceLib,
                                                        phIRmiaProjector,
                                                    protocolTypes,
                                                    functionName,
                                                    commandName,
                                                    dwInputListSize,
                                                    pCmdValueSetList,
                                                    ref pdwAvailListSize);
        }

        /// <summary>
        /// valueSetIndex selects one value set, which is written into the caller's array.
        /// </summary>
        public void PjCmdExecute_GetCustomCommandOtherByIndex(nint phPjDeviceLib,
                                              nint phIRmiaProjector,
                                              int protocolTypes,
                                              string functionName,
                                              string commandName,
                                              int valueSetIndex,
                                              IIAPjCmdValueSetOther[] pCmdValueSetList)
        {
            iiapjdPjCmdExecute_GetCustomCommandOtherByIndex(phPjDeviceLib,
                                                            phIRmiaProjector,
                                                            protocolTypes,
                                                            functionName,
                                                            commandName,
                                                            valueSetIndex,
                                                            pCmdValueSetList);
        }

        /// <summary>
        /// The caller's array is sent as input only, and its length is not passed.
        /// </summary>
        public void PjCmdExecute_SetCustomCommandOther(nint phPjDeviceLib,
                                              nint phIRmiaProjector,
                                              int protocolTypes,
                                              string functionName,
                                              string commandName,
                                              IIAPjCmdValueSetOther[] pCmdValueSetList)
        {
            iiapjdPjCmdExecute_SetCustomCommandOther(phPjDeviceLib,
                                                        phIRmiaProjector,
                                                    protocolTypes,
                                                    functionName,
                                                    commandName,
                                                    pCmdValueSetList);
        }



        /// <summary>
        /// rCommand is passed by reference as an ANSI string, so the native side can return the
        /// reply text in it.
        /// </summary>
        public int PjCmdExecute_SetCustomSCommand(nint phPjDeviceLib,
                                                        nint phIRmiaProjector,
                                                        string sCommand, ref string rCommand)
        {
            int res;
            // The reply replaces the caller's rCommand string after the call.
            res = iiapjdPjCmdExecute_SetCustomSCommand(phPjDeviceLib,
                                                                   phIRmiaProjector,
                                                                sCommand, ref rCommand);
            return res;
        }

        /// <summary>
        /// Generic write that returns the native status. The value set is forwarded by reference.
        /// </summary>
        public int PjCmdExecute_SetCustomCommand(nint phPjDeviceLib,
                                        nint phIRmiaProjector,
                                        int protocolTypes,
                                        string functionName,
                                        string commandName,
                                        ref IIAPjCmdValueSet pCmdValueSet)
        {
            int res;
            res = iiapjdPjCmdExecute_SetCustomCommand(phPjDeviceLib,
                                                                    phIRmiaProjector,
                                                                    protocolTypes,
                                                                    functionName,
                                                                    commandName,
                                                                    ref pCmdValueSet);
            return res;
        }

        /// <summary>
        /// The value-set index is 64-bit to match the native parameter width.
        /// </summary>
        public int PjCmdExecute_SetIntValueCommand(nint phPjDeviceLib,
                                        nint phIRmiaProjector,
                                        int protocolTypes,
                                        string functionName,
                                        string commandName,
                                        UInt64 valueSetIndex,
                                        int intValue)
        {
            int res;
            res = iiapjdPjCmdExecute_SetIntValueCommand(phPjDeviceLib,
                                                                phIRmiaProjector,
                                                                protocolTypes,
                                                                functionName,
                                                                commandName,
                                                                valueSetIndex,
                                                                intValue);
            return res;
        }

        /// <summary>
        /// String write addressed like the integer write, with the value converted to ANSI.
        /// </summary>
        public int PjCmdExecute_SetStringValueCommand(nint phPjDeviceLib,
                                              nint phIRmiaProjector,
                                              int protocolTypes,
                                              string functionName,
                                              string commandName,
                                              UInt64 valueSetIndex,
                                              string strValue)
        {
            int res;
            res = iiapjdPjCmdExecute_SetStringValueCommand(phPjDeviceLib,
                                                                        phIRmiaProjector,
                                                                        protocolTypes,
                                                                        functionName,
                                                                        commandName,
                                                                        valueSetIndex,
                                                                        strValue);
            return res;
        }

        /// <summary>
        /// Returns the unsigned status code unchanged.
        /// </summary>
        public UInt32 PjCmdExecute_CheckConnectStatus(nint phPjDeviceLib,
                                                      nint phIRmiaProjector)
        {
            return iiapjdPjCmdExecute_CheckConnectStatus(phPjDeviceLib, phIRmiaProjector);
        }

        /// <summary>
        /// pointInfo is passed as a plain byte array. horCount and verCount describe the grid it
        /// holds.
        /// </summary>
        public uint PjCmdExecute_SetGeoGridPoint(nint phPjDeviceLib,
                                                                 nint phIRmiaProjector,
                                                                 bool isAllPoint,
                                                                 Int32 horCount,
                                                                 Int32 verCount,
                                                                 byte[] pointInfo)
        {
            // The byte array is forwarded as is. The wrapper does not check its length against
            // horCount and verCount.
            return iiapjdPjCmdExecute_SetGeoGridPoint(phPjDeviceLib,
                                                       phIRmiaProjector,
                                                     isAllPoint,
                                                      horCount,
                                                      verCount,
                                                      pointInfo);
        }


        /// <summary>
        /// Lets callers check, before sending a command, whether the projector's protocol supports
        /// it. The result comes back in pbSupport and the native status is returned.
        /// </summary>
        public int PjCmdExecute_IsSupportCommand(nint phPjDeviceLib,
                                      nint phIRmiaProjector,
                                      int protocolTypes,
                                      string functionName,
                                      string commandName,
                                      ref bool pbSupport)
        {
            int res;
            res = iiapjdPjCmdExecute_IsSupportCommand(phPjDeviceLib,
                                                                phIRmiaProjector,
                                                                protocolTypes,
                                                                functionName,
                                                                commandName,
                                                                ref pbSupport);
            return res;
        }

        /// <summary>
        /// First step of the projector detector sequence.
        /// </summary>
        public void PjDetector_Initialize(nint phPjDeviceLib)
        {
            iiapjdPjDetector_Initialize(phPjDeviceLib);
        }

        /// <summary>
        /// The detector parameters are forwarded by reference.
        /// </summary>
        public void PjDetector_Start(nint phPjDeviceLib,
                                     ref PjDetectorParam pParam)
        {
            iiapjdPjDetector_Start(phPjDeviceLib, ref pParam);
        }

        /// <summary>
        /// Copies at most wInputArraySize detected entries into pParam and reports the available
        /// count in pwAvailArraySize.
        /// </summary>
        public void PjDetector_GetPjDevice(nint phPjDeviceLib,
                                        UInt16 wInputArraySize,
                                        PjCbDetectedParam[] pParam,
                                        ref UInt16 pwAvailArraySize)
        {
            iiapjdPjDetector_GetPjDevice(phPjDeviceLib,
                                                    wInputArraySize,
                                                    pParam,
                                                    ref pwAvailArraySize);
        }

        /// <summary>
        /// Stops the detector.
        /// </summary>
        public void PjDetector_Stop(nint phPjDeviceLib)
        {
            iiapjdPjDetector_Stop(phPjDeviceLib);
        }

        /// <summary>
        /// Finalizes the detector.
        /// </summary>
        public void PjDetector_Finalize(nint phPjDeviceLib)
        {
            iiapjdPjDetector_Finalize(phPjDeviceLib);
        }

        /// <summary>
        /// First step of the generic detector sequence.
        /// </summary>
        public void GenericDetector_Initialize(nint phPjDeviceLib)
        {
            iiapjdGenericDetector_Initialize(phPjDeviceLib);
        }

        /// <summary>
        /// The credentials and port are handed to the native detector together with the parameter
        /// structure.
        /// </summary>
        public void GenericDetector_SetParams(nint phPjDeviceLib, 
            ref FpDetectorParam pParam, string authID, string authPW, UInt32 portNo)
        {
            iiapjdGenericDetector_SetParams(phPjDeviceLib, 
                ref pParam, authID, authPW, portNo);
        }

        /// <summary>
        /// Starts the generic detector with whatever SetParams supplied.
        /// </summary>
        public void GenericDetector_Start(nint phPjDeviceLib)
        {
            iiapjdGenericDetector_Start(phPjDeviceLib);
        }

        /// <summary>
        /// Same array contract as PjDetector_GetPjDevice, applied to generic devices.
        /// </summary>
        public void GenericDetector_GetGenericDevice(nint phPjDeviceLib,
                                        UInt16 wInputArraySize,
                                        GenericCbDetectedParam[] pParam,
                                        ref UInt16 pwAvailArraySize)

        {
            iiapjdGenericDetector_GetGenericDevice(phPjDeviceLib,
                                                   wInputArraySize,
                                                   pParam,
                                                   ref pwAvailArraySize);
        }

        /// <summary>
        /// Stops the generic detector.
        /// </summary>
        public void GenericDetector_Stop(nint phPjDeviceLib)
        {
            iiapjdGenericDetector_Stop(phPjDeviceLib);
        }

        /// <summary>
        /// Finalizes the generic detector.
        /// </summary>
        public void GenericDetector_Finalize(nint phPjDeviceLib)
        {
            iiapjdGenericDetector_Finalize(phPjDeviceLib);
        }



        /// <summary>
        /// Creates a projector handle from a model name without a network connection. The info
        /// structure is passed by value.
        /// </summary>
        public nint SetupRmiaProjectorVirtual(nint phPjDeviceLib,
                                              string sModelName,
                                              PjInfo4Rmia pjInfo4Rmia)
        {
            return iiapjdSetupRmiaProjectorVirtual(phPjDeviceLib,
                                            sModelName,
                                            pjInfo4Rmia);
        }

        /// <summary>
        /// The image bytes and size are forwarded. The wrapper does not compare dwImageSize with
        /// the array length.
        /// </summary>
        public void PjCgiExecutor_SendUserTestPattern(nint phPjDeviceLib,
                                                      nint phIRmiaProjector,
                                                      byte[] phImageData,
                                                      uint dwImageSize,
                                                      UInt32 dwType)
        {
            iiapjdPjCgiExecutor_SendUserTestPattern(phPjDeviceLib,
                                                    phIRmiaProjector,
                                                    phImageData,
                                                    dwImageSize,
                                                    dwType);
        }

        /// <summary>
        /// The confirmation code is returned unchanged.
        /// </summary>
        public uint PjCgiExecutor_GetUserTestPatternConfirm(nint phPjDeviceLib,
                                                            nint phIRmiaProjector)
        {
            return iiapjdPjCgiExecutor_GetUserTestPatternConfirm(phPjDeviceLib,
                                                                  phIRmiaProjector);
        }

        /// <summary>
        /// The edge-blend bytes are forwarded with their size and target.
        /// </summary>
        public void PjCgiExecutor_SendFreeShapeEdgeblengingData(nint phPjDeviceLib,
                                                              nint phIRmiaProjector,
                                                              byte[] pbData,
                                                              UInt32 dwBufferSize,
                                                              UInt32 dwTarget)
        {
            iiapjdPjCgiExecutor_SendFreeShapeEdgeblengingData(phPjDeviceLib,
                                                              phIRmiaProjector,
                                                              pbData,
                                                              dwBufferSize,
                                                              dwTarget);
        }

        /// <summary>
        /// pbData is filled in place up to dwBufferSize bytes, and the number of bytes actually
        /// received comes back in dwBufferSizeReal.
        /// </summary>
        public void PjCgiExecutor_RecvFreeShapeEdgeblengingData(nint phPjDeviceLib,
                                                              nint phIRmiaProjector,
                                                              UInt32 dwTarget,
                                                              byte[] pbData,
                                                              UInt32 dwBufferSize,
                                                              ref UInt32 dwBufferSizeReal
                                )
        {
            iiapjdPjCgiExecutor_RecvFreeShapeEdgeblengingData(phPjDeviceLib,
                                                              phIRmiaProjector,
                                                              dwTarget,
                                                              pbData,
                                                              dwBufferSize,
                                                              ref dwBufferSizeReal);
        }


        /// <summary>
        /// Each colour channel is sent as its own array with its own length.
        /// </summary>
        public void PjCgiExecutor_SendFreeShapeBlackLevelData(nint phPjDeviceLib,
                                                              nint phIRmiaProjector,
                                                              byte[] pbDataR,
                                                              UInt32 dwBufferSizeR,
                                                              byte[] pbDataG,
                                                              UInt32 dwBufferSizeG,
                                                              byte[] pbDataB,
                                                              UInt32 dwBufferSizeB,
                                                              UInt32 dwTarget)
        {
            iiapjdPjCgiExecutor_SendFreeShapeBlackLevelData(phPjDeviceLib,
                                                            phIRmiaProjector,
                                                            pbDataR,
                                                            dwBufferSizeR,
                                                            pbDataG,
                                                            dwBufferSizeG,
                                                            pbDataB,
                                                            dwBufferSizeB,
                                                            dwTarget);
        }

        /// <summary>
        /// A single dwBufferSize applies to all three channel arrays, and each channel reports its
        /// own received length.
        /// </summary>
        public void PjCgiExecutor_RecvFreeShapeBlackLevelData(nint phPjDeviceLib,
                                                              nint phIRmiaProjector,
                                                              UInt32 dwTarget,
                                                              UInt32 dwBufferSize,
                                                              byte[] pbDataR,
                                                              ref UInt32 dwBufferSizeRealR,
                                                              byte[] pbDataG,
                                                              ref UInt32 dwBufferSizeRealG,
                                                              byte[] pbDataB,
                                                              ref UInt32 dwBufferSizeRealB)
        {
            iiapjdPjCgiExecutor_RecvFreeShapeBlackLevelData(phPjDeviceLib,
                                                            phIRmiaProjector,
                                                            dwTarget,
                                                            dwBufferSize,
                                                            pbDataR,
                                                            ref dwBufferSizeRealR,
                                                            pbDataG,
                                                            ref dwBufferSizeRealG,
                                                            pbDataB,
                                                            ref dwBufferSizeRealB);
        }


        /// <summary>
        /// The size parameter is named dwBufferSizeReal, but it is the count sent with pbData.
        /// </summary>
        public void PjCgiExecutor_SendMaskMarkerData(nint phPjDeviceLib,
                                                              nint phIRmiaProjector,
                                                              byte[] pbData,
                                                              UInt32 dwBufferSizeReal)
        {
            iiapjdPjCgiExecutor_SendMaskMarkerData(phPjDeviceLib,
                                                        phIRmiaProjector,
                                                        pbData,
                                                        dwBufferSizeReal);
        }



        /// <summary>
        /// Creates a data converter for ConvToObjData.
        /// </summary>
        public IntPtr RmiaDataUtility_CreateRmiaDataConverter(nint phPjDeviceLib)
        {
            return iiaRmiaDataUtility_CreateRmiaDataConverter(phPjDeviceLib);
        }

        /// <summary>
        /// Releases the converter and returns its status.
        /// </summary>
        public int RmiaDataUtility_ReleaseRmiaDataConverter(nint phPjDeviceLib,
                                                            nint phRmiaDataConverter)
        {
            return iiaRmiaDataUtility_ReleaseRmiaDataConverter(phPjDeviceLib,
                                                                phRmiaDataConverter);
        }

        /// <summary>
        /// pOutBuffer is filled in place, and pBufferLen carries the buffer size in and the written
        /// length out.
        /// </summary>
        public int RmiaDataUtility_DataConverter_ConvToObjData(nint phPjDeviceLib,
                                                              nint phRmiaDataConverter,
                                                              nint pIGeoAdjustInfo,
                                                              ref RmiaUnitSize pResolution,
                                                              ref RmiaUnitSize pGridSize,
                                                              ref TextureOffsetInfo pTextureOffset,
                                                              byte[] pOutBuffer,
                                                              ref UInt32 pBufferLen)
        {
            return iiaRmiaDataUtility_DataConverter_ConvToObjData(phPjDeviceLib,
                                                                  phRmiaDataConverter,
                                                                  pIGeoAdjustInfo,
                                                                  ref pResolution,
                                                                  ref pGridSize,
                                                                  ref pTextureOffset,
                                                                  pOutBuffer,
                                                                  ref pBufferLen);
        }


        /// <summary>
        /// Creates a mask-image creator. The MaskImageCreator wrappers take this handle.
        /// </summary>
        public IntPtr RmiaDataUtility_CreateRmiaMaskImageCreator(nint phPjDeviceLib)
        {
            return iiaRmiaDataUtility_CreateRmiaMaskImageCreator(phPjDeviceLib);
        }

        /// <summary>
        /// Releases the creator and returns its status.
        /// </summary>
        public int RmiaDataUtility_ReleaseRmiaMaskImageCreator(nint phPjDeviceLib,
                                                              nint phRmiaMaskImageCreator)
        {
            return iiaRmiaDataUtility_ReleaseRmiaMaskImageCreator(phPjDeviceLib,
                                                                phRmiaMaskImageCreator);
        }

        /// <summary>
        /// Initializes the creator and returns its status.
        /// </summary>
        public int RmiaDataUtility_MaskImageCreator_Initialize(nint phPjDeviceLib,
                                                              nint phMaskImageCreator)
        {
            return iiaRmiaDataUtility_MaskImageCreator_Initialize(phPjDeviceLib,
                                                                phMaskImageCreator);
        }

        /// <summary>
        /// The video format is forwarded by reference.
        /// </summary>
        public int RmiaDataUtility_MaskImageCreator_SetVideoFormat(nint phPjDeviceLib,
                                                                   nint phMaskImageCreator,
            ref VideoFormat phVideoFormat)
        {
            return iiaRmiaDataUtility_MaskImageCreator_SetVideoFormat(phPjDeviceLib,
                                                                phMaskImageCreator,
                                                                ref phVideoFormat);
        }

        /// <summary>
        /// The edge-blend source is given as a geometry-adjust handle.
        /// </summary>
        public int RmiaDataUtility_MaskImageCreator_SetEdgeBlend(nint phPjDeviceLib,
                                                                 nint phMaskImageCreator,
                                                                nint phGeoAdjust)
        {
            return iiaRmiaDataUtility_MaskImageCreator_SetEdgeBlend(phPjDeviceLib,
                                                                phMaskImageCreator,
                                                                phGeoAdjust);
        }

        /// <summary>
        /// The manual edge-blend values are forwarded unchanged. The flag becomes a 4-byte BOOL.
        /// </summary>
        public int RmiaDataUtility_MaskImageCreator_SetEdgeBlendManual(nint phPjDeviceLib,
                                                                 nint phMaskImageCreator,
                                                                long EdgeID,
                                                                bool bEnableEB,
                                                                double startRatio,
                                                                double widthRatio,
                                                                double gammaValue
                                                                )
        {
            return iiaRmiaDataUtility_MaskImageCreator_SetEdgeBlendManual(phPjDeviceLib,
                                                                phMaskImageCreator,
                                                                EdgeID,
                                                                bEnableEB,
                                                                startRatio,
                                                                widthRatio,
                                                                gammaValue
                                                       );
        }

        /// <summary>
        /// The bitmap mask source is given as a mask-frame handle.
        /// </summary>
        public int RmiaDataUtility_MaskImageCreator_SetBmpMask(nint phPjDeviceLib,
                                                              nint phMaskImageCreator,
                                                              nint phGeoMaskFrame)
        {
            return iiaRmiaDataUtility_MaskImageCreator_SetBmpMask(phPjDeviceLib,
                                                                phMaskImageCreator,
                                                                phGeoMaskFrame);
        }

        /// <summary>
        /// The line mask source is given as a mask-line handle.
        /// </summary>
        public int RmiaDataUtility_MaskImageCreator_SetLineMask(nint phPjDeviceLib,
                                                              nint phMaskImageCreator,
                                                              nint phGeoMaskLine)
        {
            return iiaRmiaDataUtility_MaskImageCreator_SetLineMask(phPjDeviceLib,
                                                                phMaskImageCreator,
                                                                phGeoMaskLine);
        }

        /// <summary>
        /// Same in/out length contract as ConvToObjData, applied to the PNG image bytes.
        /// </summary>
        public int RmiaDataUtility_MaskImageCreator_GetPngData(nint phPjDeviceLib,
                                                              nint phMaskImageCreator,
                                                              byte[] pBuffer,
                                                              ref UInt32 pBufferLen)
        {
            return iiaRmiaDataUtility_MaskImageCreator_GetPngData(phPjDeviceLib,
                                                                phMaskImageCreator,
                                                                pBuffer,
                                                                ref pBufferLen);
        }

        /// <summary>
        /// cursorNum gives the number of valid entries in pCameraLinkCursor.
        /// </summary>
        public void PjCmdExecute_SetDispCursorCameraLink(nint     phPjDeviceLib,
                                                    nint   phIRmiaProjector,
                                                    ref IIAPjCmdValueSet    pCmdValueSet,
                                                    IIACameraLinkCursor[] pCameraLinkCursor,
                                                    UInt32  cursorNum
                                               )
        {
            iiapjdPjCmdExecute_SetDispCursorCameraLink(phPjDeviceLib,
                                                        phIRmiaProjector,
                                                    ref pCmdValueSet,
                                                    pCameraLinkCursor,
                                                    cursorNum
                                                    );
        }


        /// <summary>
        /// The value set is forwarded by reference.
        /// </summary>
        public void PjCmdExecute_SetPanelOuterFrameCameraLink(nint          phPjDeviceLib,
                                                    nint    phIRmiaProjector,
                                                    ref IIAPjCmdValueSet    pCmdValueSet
                                                    )
        {
            iiapjdPjCmdExecute_SetPanelOuterFrameCameraLink(phPjDeviceLib,
                                                              phIRmiaProjector,
                                                        ref pCmdValueSet
                                                        );
        }

        //公開鍵基短縮対応
        public int CommonUtility_CreateActivationCode(nint phPjDeviceLib, 
            ref ActiDeviceInfo phDeviceInfo, //CreateActivationCode からも使われるようになった
            ref ActivationCode phActivationCode)
        {
            // Both structures are forwarded by reference, and the signed status is returned.
            return iiaCommonUtility_CreateActivationCode(phPjDeviceLib,
                ref phDeviceInfo, ref phActivationCode);
        }
    }
}
