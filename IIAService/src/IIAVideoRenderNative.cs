/*
 * Exposes a native video rendering library to managed code. Each private extern binds one Cdecl
 * export of IIAVideoRender.dll by its own name, and each public instance method passes its
 * arguments unchanged to the matching extern and returns whatever that extern returns. Native
 * objects appear only as IntPtr handles: InitLibrary yields a library handle, each Create method
 * takes it and yields a player or viewer handle, and every later call passes the library handle
 * together with that object handle. The class keeps no fields, so the caller holds both handles
 * and chooses the order of create, use, release and finish. Four player families share one set of
 * operations, and one viewer family adds per-stream mapping, alpha and matrix updates.
 */
using System;
using System.Runtime.InteropServices;

namespace LorviZa.Service
{
    /// <summary>
    /// Holds no state and adds no checks, conversions or error handling, so one instance works as
    /// well as another. No extern here returns a status code: each is void or returns a handle. A
    /// caller therefore receives only returned handles and values written back through ref
    /// parameters, and can learn of a native failure only from those.
    /// </summary>
    public class IIAVideoRenderNative
    {
        /// <summary>
        /// The DLL is resolved on the first call to any extern here, not when the class is
        /// constructed. If the DLL cannot be found, that call throws DllNotFoundException, and a
        /// missing export throws EntryPointNotFoundException at its own call. No EntryPoint is
        /// given, so each export is looked up by the extern's method name, and renaming an extern
        /// breaks its binding. Cdecl must match how the exports were built, and on 32-bit x86 a
        /// mismatch corrupts the stack.
        /// </summary>
        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiavrInitLibrary();

        /// <summary>
        /// Receives the handle that iiavrInitLibrary returned. Nothing in this class tracks the
        /// players or viewers created from that handle, so releasing them before finishing the
        /// library is left to the caller.
        /// </summary>
        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrFinishLibrary(IntPtr phVideoRenderLib);

        /// <summary>
        /// Returns a new content player handle built from the library handle. The value is not
        /// inspected, so a zero result reaches the caller unchanged.
        /// </summary>
        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiavrCreateContentPlayer(IntPtr phVideoRenderLib);

        /// <summary>
        /// The window count is marshaled as a 32-bit unsigned value. AvPlayVideoParam and
        /// AudioFormat go by ref, so the native side receives pointers to the caller's structs, and
        /// any change it makes to them is visible to the caller after the call.
        /// </summary>
        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrContentPlayer_SetRenderParam(IntPtr phVideoRenderLib, 
        IntPtr phIContentPlayer, [MarshalAs(UnmanagedType.U4)] uint dwVideoWindowNum, 
        ref AvPlayVideoParam pVideoParamList, ref AudioFormat pAudioFormat);

        /// <summary>
        /// The texture sender is another opaque handle that is not created in this class.
        /// Registering and unregistering take the same three handles, so the caller must keep the
        /// sender handle in order to undo the registration later.
        /// </summary>
        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrContentPlayer_RegistTextureSender(IntPtr phVideoRenderLib, IntPtr phIContentPlayer, IntPtr phTextureSender);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrContentPlayer_UnRegistTextureSender(IntPtr phVideoRenderLib, IntPtr phIContentPlayer, IntPtr phTextureSender);

        /// <summary>
        /// Unlike the playlist, day and schedule families, the content player opens from a
        /// CmsMiddleContentInfo passed by ref. The marshaler therefore builds the native layout
        /// from the managed struct, so the caller never supplies raw memory for this call.
        /// </summary>
        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrContentPlayer_Open(IntPtr phVideoRenderLib, IntPtr phIContentPlayer, ref CmsMiddleContentInfo pContentInfo);

        /// <summary>
        /// The result arrives through the AvDuration passed by ref. The struct is read back after
        /// the call, whatever its parameter is named.
        /// </summary>
        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrContentPlayer_GetFileDuation(IntPtr phVideoRenderLib, IntPtr phIContentPlayer, ref AvDuration pSeekTime);

        /// <summary>
        /// Play, Pause and Stop take only the two handles and return nothing. A caller that needs
        /// to confirm the player's state has to query afterwards, for example with GetCurTime.
        /// </summary>
        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrContentPlayer_Play(IntPtr phVideoRenderLib, IntPtr phIContentPlayer);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrContentPlayer_Pause(IntPtr phVideoRenderLib, IntPtr phIContentPlayer);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrContentPlayer_Stop(IntPtr phVideoRenderLib, IntPtr phIContentPlayer);

        /// <summary>
        /// The seek target is an AvTimeStamp by ref, the same type that GetCurTime fills. A
        /// position read from GetCurTime can therefore be passed straight back here without
        /// conversion.
        /// </summary>
        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrContentPlayer_Seek(IntPtr phVideoRenderLib, IntPtr phIContentPlayer, ref AvTimeStamp pSeekTime);

        /// <summary>
        /// Fills two AvTimeStamp values in a single native call, a time stamp and a stream PTS, so
        /// both come from one query rather than from two calls made at different moments.
        /// </summary>
        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrContentPlayer_GetCurTime(IntPtr phVideoRenderLib, IntPtr phIContentPlayer, ref AvTimeStamp pTimeStamp, ref AvTimeStamp pStreamPTS);

        /// <summary>
        /// Close and iiavrReleaseContentPlayer are separate exports with the same two handles.
        /// Closing the opened content and releasing the player object are therefore two distinct
        /// steps for the caller.
        /// </summary>
        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrContentPlayer_Close(IntPtr phVideoRenderLib, IntPtr phIContentPlayer);

        /// <summary>
        /// The render index here is 16-bit, while SetVideoFps and SetVideoLiveMode take a 32-bit
        /// window index. A caller that moves an index between these calls must keep it within 0 to
        /// 65535. Two doubles are written back through ref: pdVideoFpsSetting and pdVideoFpsReal.
        /// </summary>
        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrContentPlayer_GetVideoFps(IntPtr phVideoRenderLib, IntPtr phIContentPlayer,
        UInt16 wVideoRenderIdx, ref double pdVideoFpsSetting, ref double pdVideoFpsReal);

        /// <summary>
        /// The rate is passed by ref as a VideoFrameRate struct rather than a double. The doubles
        /// returned by GetVideoFps therefore cannot be handed back here directly.
        /// </summary>
        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrContentPlayer_SetVideoFps(IntPtr phVideoRenderLib, IntPtr phIContentPlayer,
        UInt32 dwVideoWindowIdx, ref VideoFrameRate FrameRate);

        /// <summary>
        /// By default, bool is marshaled as a 4-byte Win32 BOOL and C# long as a 64-bit integer, so
        /// the native parameters must have those widths. Video live mode is set per window index;
        /// the audio call below has no index.
        /// </summary>
        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrContentPlayer_SetVideoLiveMode(IntPtr phVideoRenderLib, IntPtr phIContentPlayer,
        UInt32 dwVideoWindowIdx, bool bIsLiveMode, long llLiveBufLimit);

        /// <summary>
        /// Audio live mode takes no window index, so it applies to the player handle as a whole
        /// rather than to a single window.
        /// </summary>
        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrContentPlayer_SetAudioLiveMode(IntPtr phVideoRenderLib, IntPtr phIContentPlayer,
        bool bIsLiveMode, long llLiveBufLimit);

        /// <summary>
        /// pAudioDb is a single double by ref, not an array. Only one level value is received for
        /// the chosen stream, alongside the channel count written to wChannelCount.
        /// </summary>
        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrContentPlayer_GetAudioLevelMeter(IntPtr phVideoRenderLib, IntPtr phIContentPlayer,
        ushort wStreamIdx, ref double pAudioDb, ref ushort wChannelCount);

        /// <summary>
        /// Takes back the handle that iiavrCreateContentPlayer returned. Because the class keeps no
        /// copy of that handle, discarding or clearing it afterwards is up to the caller.
        /// </summary>
        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrReleaseContentPlayer(IntPtr phVideoRenderLib, IntPtr phIContentPlayer);

        /// <summary>
        /// The playlist, day and schedule families repeat the content player's exports with
        /// identical signatures except for Open. A change to one family's marshaling usually has a
        /// counterpart in the other three.
        /// </summary>
        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiavrCreatePlaylistPlayer(IntPtr phVideoRenderLib);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrPlaylistPlayer_SetRenderParam(IntPtr phVideoRenderLib, IntPtr phIPlaylistPlayer, [MarshalAs(UnmanagedType.U4)] uint dwVideoWindowNum, ref AvPlayVideoParam pVideoParamList, ref AudioFormat pAudioFormat);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrPlaylistPlayer_RegistTextureSender(IntPtr phVideoRenderLib, IntPtr phIPlaylistPlayer, IntPtr phTextureSender);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrPlaylistPlayer_UnRegistTextureSender(IntPtr phVideoRenderLib, IntPtr phIPlaylistPlayer, IntPtr phTextureSender);

        /// <summary>
        /// Play information arrives as a raw IntPtr, not as a marshaled struct. The caller must
        /// supply memory laid out the way the native side reads it and keep that memory valid for
        /// at least the duration of the call.
        /// </summary>
        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrPlaylistPlayer_Open(IntPtr phVideoRenderLib, IntPtr phIPlaylistPlayer, IntPtr phIPlayInfo);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrPlaylistPlayer_GetFileDuation(IntPtr phVideoRenderLib, IntPtr phIPlaylistPlayer, ref AvDuration pSeekTime);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrPlaylistPlayer_Play(IntPtr phVideoRenderLib, IntPtr phIPlaylistPlayer);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrPlaylistPlayer_Pause(IntPtr phVideoRenderLib, IntPtr phIPlaylistPlayer);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrPlaylistPlayer_Stop(IntPtr phVideoRenderLib, IntPtr phIPlaylistPlayer);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrPlaylistPlayer_Seek(IntPtr phVideoRenderLib, IntPtr phIPlaylistPlayer, ref AvTimeStamp pSeekTime);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrPlaylistPlayer_GetCurTime(IntPtr phVideoRenderLib, IntPtr phIPlaylistPlayer, ref AvTimeStamp pTimeStamp, ref AvTimeStamp pStreamPTS);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrPlaylistPlayer_Close(IntPtr phVideoRenderLib, IntPtr phIPlaylistPlayer);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrPlaylistPlayer_GetVideoFps(IntPtr phVideoRenderLib, IntPtr phIPlaylistPlayer,
        UInt16 wVideoRenderIdx, ref double pdVideoFpsSetting, ref double pdVideoFpsReal);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrPlaylistPlayer_SetVideoFps(IntPtr phVideoRenderLib, IntPtr phIPlaylistPlayer,
        UInt32 dwVideoWindowIdx, ref VideoFrameRate FrameRate);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrPlaylistPlayer_SetVideoLiveMode(IntPtr phVideoRenderLib, IntPtr phIPlaylistPlayer,
        UInt32 dwVideoWindowIdx, bool bIsLiveMode, long llLiveBufLimit);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrPlaylistPlayer_SetAudioLiveMode(IntPtr phVideoRenderLib, IntPtr phIPlaylistPlayer,
        bool bIsLiveMode, long llLiveBufLimit);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrPlaylistPlayer_GetAudioLevelMeter(IntPtr phVideoRenderLib, IntPtr phIPlaylistPlayer,
        ushort wStreamIdx, ref double pAudioDb, ref ushort wChannelCount);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrReleasePlaylistPlayer(IntPtr phVideoRenderLib, IntPtr phIPlaylistPlayer);

        /// <summary>
        /// The day player exports mirror the playlist player's, including the raw IntPtr taken by
        /// Open.
        /// </summary>
        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiavrCreateDayPlayer(IntPtr phVideoRenderLib);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrDayPlayer_SetRenderParam(IntPtr phVideoRenderLib, IntPtr phIDayPlayer, [MarshalAs(UnmanagedType.U4)] uint dwVideoWindowNum, ref AvPlayVideoParam pVideoParamList, ref AudioFormat pAudioFormat);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrDayPlayer_RegistTextureSender(IntPtr phVideoRenderLib, IntPtr phIDayPlayer, IntPtr phTextureSender);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrDayPlayer_UnRegistTextureSender(IntPtr phVideoRenderLib, IntPtr phIDayPlayer, IntPtr phTextureSender);

        /// <summary>
        /// Like the playlist Open, this passes play information as an unmarshaled pointer that the
        /// caller prepares.
        /// </summary>
        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrDayPlayer_Open(IntPtr phVideoRenderLib, IntPtr phIDayPlayer, IntPtr phIPlayInfo);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrDayPlayer_GetFileDuation(IntPtr phVideoRenderLib, IntPtr phIDayPlayer, ref AvDuration pSeekTime);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrDayPlayer_Play(IntPtr phVideoRenderLib, IntPtr phIDayPlayer);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrDayPlayer_Pause(IntPtr phVideoRenderLib, IntPtr phIDayPlayer);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrDayPlayer_Stop(IntPtr phVideoRenderLib, IntPtr phIDayPlayer);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrDayPlayer_Seek(IntPtr phVideoRenderLib, IntPtr phIDayPlayer, ref AvTimeStamp pSeekTime);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrDayPlayer_GetCurTime(IntPtr phVideoRenderLib, IntPtr phIDayPlayer, ref AvTimeStamp pTimeStamp, ref AvTimeStamp pStreamPTS);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrDayPlayer_Close(IntPtr phVideoRenderLib, IntPtr phIDayPlayer);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrDayPlayer_GetVideoFps(IntPtr phVideoRenderLib, IntPtr phIDayPlayer,
        UInt16 wVideoRenderIdx, ref double pdVideoFpsSetting, ref double pdVideoFpsReal);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrDayPlayer_SetVideoFps(IntPtr phVideoRenderLib, IntPtr phIDayPlayer,
        UInt32 dwVideoWindowIdx, ref VideoFrameRate FrameRate);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrDayPlayer_SetVideoLiveMode(IntPtr phVideoRenderLib, IntPtr phIDayPlayer,
        UInt32 dwVideoWindowIdx, bool bIsLiveMode, long llLiveBufLimit);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrDayPlayer_SetAudioLiveMode(IntPtr phVideoRenderLib, IntPtr phIDayPlayer,
        bool bIsLiveMode, long llLiveBufLimit);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrDayPlayer_GetAudioLevelMeter(IntPtr phVideoRenderLib, IntPtr phIDayPlayer,
        ushort wStreamIdx, ref double pAudioDb, ref ushort wChannelCount);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrReleaseDayPlayer(IntPtr phVideoRenderLib, IntPtr phIDayPlayer);

        /// <summary>
        /// The schedule player exports mirror the playlist and day players' exports one for one.
        /// </summary>
        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiavrCreateSchedulePlayer(IntPtr phVideoRenderLib);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrSchedulePlayer_SetRenderParam(IntPtr phVideoRenderLib, IntPtr phISchedulePlayer, [MarshalAs(UnmanagedType.U4)] uint dwVideoWindowNum, ref AvPlayVideoParam pVideoParamList, ref AudioFormat pAudioFormat);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrSchedulePlayer_RegistTextureSender(IntPtr phVideoRenderLib, IntPtr phISchedulePlayer, IntPtr phTextureSender);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrSchedulePlayer_UnRegistTextureSender(IntPtr phVideoRenderLib, IntPtr phISchedulePlayer, IntPtr phTextureSender);

        /// <summary>
        /// Play information is again a raw pointer; the marshaler does no layout conversion for it.
        /// </summary>
        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrSchedulePlayer_Open(IntPtr phVideoRenderLib, IntPtr phISchedulePlayer, IntPtr phIPlayInfo);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrSchedulePlayer_GetFileDuation(IntPtr phVideoRenderLib, IntPtr phISchedulePlayer, ref AvDuration pSeekTime);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrSchedulePlayer_Play(IntPtr phVideoRenderLib, IntPtr phISchedulePlayer);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrSchedulePlayer_Pause(IntPtr phVideoRenderLib, IntPtr phISchedulePlayer);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrSchedulePlayer_Stop(IntPtr phVideoRenderLib, IntPtr phISchedulePlayer);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrSchedulePlayer_Seek(IntPtr phVideoRenderLib, IntPtr phISchedulePlayer, ref AvTimeStamp pSeekTime);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrSchedulePlayer_GetCurTime(IntPtr phVideoRenderLib, IntPtr phISchedulePlayer, ref AvTimeStamp pTimeStamp, ref AvTimeStamp pStreamPTS);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrSchedulePlayer_Close(IntPtr phVideoRenderLib, IntPtr phISchedulePlayer);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrSchedulePlayer_GetVideoFps(IntPtr phVideoRenderLib, IntPtr phISchedulePlayer,
        UInt16 wVideoRenderIdx, ref double pdVideoFpsSetting, ref double pdVideoFpsReal);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrSchedulePlayer_SetVideoFps(IntPtr phVideoRenderLib, IntPtr phISchedulePlayer,
        UInt32 dwVideoWindowIdx, ref VideoFrameRate FrameRate);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrSchedulePlayer_SetVideoLiveMode(IntPtr phVideoRenderLib, IntPtr phISchedulePlayer,
        UInt32 dwVideoWindowIdx, bool bIsLiveMode, long llLiveBufLimit);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrSchedulePlayer_SetAudioLiveMode(IntPtr phVideoRenderLib, IntPtr phISchedulePlayer,
        bool bIsLiveMode, long llLiveBufLimit);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrSchedulePlayer_GetAudioLevelMeter(IntPtr phVideoRenderLib, IntPtr phISchedulePlayer,
        ushort wStreamIdx, ref double pAudioDb, ref ushort wChannelCount);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrReleaseSchedulePlayer(IntPtr phVideoRenderLib, IntPtr phISchedulePlayer);

        /// <summary>
        /// The viewer family has its own exports. Create is paired with Release and Start with
        /// Stop, and the per-stream updates address streams by a 16-bit index.
        /// </summary>
        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiavrCreateRmiaSimpleViewer(IntPtr phVideoRenderLib);

        /// <summary>
        /// The viewer's parameters are a single ViewerVideoParam by ref. wMaxStrmNum is a ushort,
        /// so at most 65535 streams can be declared, and the later stream indices share that type.
        /// </summary>
        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrRmiaSimpleViewer_SetRenderParam(IntPtr phVideoRenderLib, IntPtr phIRmiaSimpleViewer, ref ViewerVideoParam pVideoParam, ushort wMaxStrmNum);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrRmiaSimpleViewer_Start(IntPtr phVideoRenderLib, IntPtr phIRmiaSimpleViewer);

        /// <summary>
        /// Each array is marshaled [In] as a pointer to its first element. Data flows only to the
        /// native side, and changes made there are not copied back. No element count is passed, so
        /// the native side must learn the lengths from other arguments or its own state. A null
        /// array is passed as a null pointer.
        /// </summary>
        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrRmiaSimpleViewer_UpdateStreammapping(IntPtr phVideoRenderLib, IntPtr phIRmiaSimpleViewer, ushort wStrmIdx, int lMapWidth, int lMapHeight, [In] [MarshalAs(UnmanagedType.LPArray)] AvOglPos[] pTexturePos, [In] [MarshalAs(UnmanagedType.LPArray)] AvOglPos3D[] pMappingPos);

        /// <summary>
        /// The alpha value goes across as a 32-bit float. No range is enforced on this side.
        /// </summary>
        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrRmiaSimpleViewer_UpdateStreamAlphaVal(IntPtr phVideoRenderLib, IntPtr phIRmiaSimpleViewer, ushort wStrmIdx, float alpha);

        /// <summary>
        /// The model matrix is a flat float array passed [In] in the same way. The marshaler checks
        /// neither its length nor its element order, so both must match what the native side reads.
        /// </summary>
        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrRmiaSimpleViewer_UpdateStreamMatrix(IntPtr phVideoRenderLib, IntPtr phIRmiaSimpleViewer, ushort wStrmIdx, [In] [MarshalAs(UnmanagedType.LPArray)] float[] pModelMtx);

        /// <summary>
        /// Stop and Release are separate exports, so stopping the viewer does not by itself release
        /// the viewer object.
        /// </summary>
        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrRmiaSimpleViewer_Stop(IntPtr phVideoRenderLib, IntPtr phIRmiaSimpleViewer);

        [DllImport("IIAVideoRender.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiavrReleaseRmiaSimpleViewer(IntPtr phVideoRenderLib, IntPtr phIRmiaSimpleViewer);

        /// <summary>
        /// The returned handle becomes the first argument of every other method here. It is neither
        /// stored nor checked, so a zero return reaches the caller unchanged.
        /// </summary>
        public IntPtr InitLibrary()
        {
            return iiavrInitLibrary();
        }

        /// <summary>
        /// Forwards the library handle as given. Calling this twice, or before the created objects
        /// are released, is not prevented here.
        /// </summary>
        public void FinishLibrary(IntPtr phVideoRenderLib)
        {
            iiavrFinishLibrary(phVideoRenderLib);
        }

        /// <summary>
        /// Returns the native handle directly. Every ContentPlayer_ method below expects this
        /// handle together with the same library handle that was used to create it.
        /// </summary>
        public IntPtr CreateContentPlayer(IntPtr phVideoRenderLib)
        {
            return iiavrCreateContentPlayer(phVideoRenderLib);
        }

        /// <summary>
        /// The ref parameters are forwarded by ref, so native writes reach the caller's own
        /// variables rather than a copy held here.
        /// </summary>
        public void ContentPlayer_SetRenderParam(IntPtr phVideoRenderLib, IntPtr phIContentPlayer, [MarshalAs(UnmanagedType.U4)] uint dwVideoWindowNum, ref AvPlayVideoParam pVideoParamList, ref AudioFormat pAudioFormat)
        {
            iiavrContentPlayer_SetRenderParam(phVideoRenderLib, phIContentPlayer, dwVideoWindowNum, ref pVideoParamList, ref pAudioFormat);
        }

        /// <summary>
        /// Forwards the three handles unchanged. Keep the same sender handle for the matching
        /// unregister call.
        /// </summary>
        public void ContentPlayer_RegistTextureSender(IntPtr phVideoRenderLib, IntPtr phIContentPlayer, IntPtr phTextureSender)
        {
            iiavrContentPlayer_RegistTextureSender(phVideoRenderLib, phIContentPlayer, phTextureSender);
        }

        public void ContentPlayer_UnRegistTextureSender(IntPtr phVideoRenderLib, IntPtr phIContentPlayer, IntPtr phTextureSender)
        {
            iiavrContentPlayer_UnRegistTextureSender(phVideoRenderLib, phIContentPlayer, phTextureSender);
        }

        /// <summary>
        /// The content info passes through by ref, so any field the native side updates is visible
        /// in the caller's struct after the call.
        /// </summary>
        public void ContentPlayer_Open(IntPtr phVideoRenderLib, IntPtr phIContentPlayer, ref CmsMiddleContentInfo pContentInfo)
        {
            iiavrContentPlayer_Open(phVideoRenderLib, phIContentPlayer, ref pContentInfo);
        }

        /// <summary>
        /// ref requires the caller's variable to be definitely assigned before the call, unlike
        /// out. Even a variable meant only to receive the duration must be initialised, for example
        /// to default(AvDuration).
        /// </summary>
        public void ContentPlayer_GetFileDuation(IntPtr phVideoRenderLib, IntPtr phIContentPlayer, ref AvDuration pSeekTime)
        {
            iiavrContentPlayer_GetFileDuation(phVideoRenderLib, phIContentPlayer, ref pSeekTime);
        }

        /// <summary>
        /// Forwards only the two handles. No result or status comes back from this call.
        /// </summary>
        public void ContentPlayer_Play(IntPtr phVideoRenderLib, IntPtr phIContentPlayer)
        {
            iiavrContentPlayer_Play(phVideoRenderLib, phIContentPlayer);
        }

        public void ContentPlayer_Pause(IntPtr phVideoRenderLib, IntPtr phIContentPlayer)
        {
            iiavrContentPlayer_Pause(phVideoRenderLib, phIContentPlayer);
        }

        public void ContentPlayer_Stop(IntPtr phVideoRenderLib, IntPtr phIContentPlayer)
        {
            iiavrContentPlayer_Stop(phVideoRenderLib, phIContentPlayer);
        }

        /// <summary>
        /// The seek position is forwarded by ref, so the caller's AvTimeStamp is the exact memory
        /// the native side reads.
        /// </summary>
        public void ContentPlayer_Seek(IntPtr phVideoRenderLib, IntPtr phIContentPlayer, ref AvTimeStamp pSeekTime)
        {
            iiavrContentPlayer_Seek(phVideoRenderLib, phIContentPlayer, ref pSeekTime);
        }

        /// <summary>
        /// Both time stamps must be assigned variables before the call because they are passed by
        /// ref. They are forwarded as two separate pointers.
        /// </summary>
        public void ContentPlayer_GetCurTime(IntPtr phVideoRenderLib, IntPtr phIContentPlayer, ref AvTimeStamp pTimeStamp, ref AvTimeStamp pStreamPTS)
        {
            iiavrContentPlayer_GetCurTime(phVideoRenderLib, phIContentPlayer, ref pTimeStamp, ref pStreamPTS);
        }

        /// <summary>
        /// Forwards the close request only. The player handle stays with the caller until
        /// ReleaseContentPlayer is called.
        /// </summary>
        public void ContentPlayer_Close(IntPtr phVideoRenderLib, IntPtr phIContentPlayer)
        {
            iiavrContentPlayer_Close(phVideoRenderLib, phIContentPlayer);
        }

        /// <summary>
        /// wVideoRenderIdx stays 16-bit end to end. A caller holding a 32-bit window index must
        /// narrow it, and values above 65535 do not fit.
        /// </summary>
        public void ContentPlayer_GetVideoFps(IntPtr phVideoRenderLib, IntPtr phIContentPlayer,
        UInt16 wVideoRenderIdx, ref double pdVideoFpsSetting, ref double pdVideoFpsReal)
        {
            iiavrContentPlayer_GetVideoFps(phVideoRenderLib, phIContentPlayer, wVideoRenderIdx,
            ref pdVideoFpsSetting, ref pdVideoFpsReal);
        }

        /// <summary>
        /// FrameRate is forwarded by ref without any validation, so an invalid rate reaches the
        /// native side as given.
        /// </summary>
        public void ContentPlayer_SetVideoFps(IntPtr phVideoRenderLib, IntPtr phIContentPlayer,
        UInt32 dwVideoWindowIdx, ref VideoFrameRate FrameRate)
        {
            iiavrContentPlayer_SetVideoFps(phVideoRenderLib, phIContentPlayer, dwVideoWindowIdx,
            ref FrameRate);
        }

        /// <summary>
        /// llLiveBufLimit is forwarded unchanged. Negative or very large values are not filtered
        /// here.
        /// </summary>
        public void ContentPlayer_SetVideoLiveMode(IntPtr phVideoRenderLib, IntPtr phIContentPlayer,
        UInt32 dwVideoWindowIdx, bool bIsLiveMode, long llLiveBufLimit)
        {
            iiavrContentPlayer_SetVideoLiveMode(phVideoRenderLib, phIContentPlayer, dwVideoWindowIdx,
            bIsLiveMode, llLiveBufLimit);
        }

        public void ContentPlayer_SetAudioLiveMode(IntPtr phVideoRenderLib, IntPtr phIContentPlayer,
        bool bIsLiveMode, long llLiveBufLimit)
        {
            iiavrContentPlayer_SetAudioLiveMode(phVideoRenderLib, phIContentPlayer,
            bIsLiveMode, llLiveBufLimit);
        }

        /// <summary>
        /// Both outputs are by ref. The caller reads pAudioDb and wChannelCount after the call
        /// returns.
        /// </summary>
        public void ContentPlayer_GetAudioLevelMeter(IntPtr phVideoRenderLib, IntPtr phIContentPlayer,
        ushort wStreamIdx, ref double pAudioDb, ref ushort wChannelCount)
        {
            iiavrContentPlayer_GetAudioLevelMeter(phVideoRenderLib, phIContentPlayer, wStreamIdx,
            ref pAudioDb, ref wChannelCount);
        }

        /// <summary>
        /// After this call the caller's copy of the handle is the only reference left on the
        /// managed side, and nothing here marks it as released.
        /// </summary>
        public void ReleaseContentPlayer(IntPtr phVideoRenderLib, IntPtr phIContentPlayer)
        {
            iiavrReleaseContentPlayer(phVideoRenderLib, phIContentPlayer);
        }

        /// <summary>
        /// Handles from every family share the IntPtr type, so the compiler cannot stop a playlist
        /// handle from reaching a content, day or schedule method. The caller has to keep them
        /// apart.
        /// </summary>
        public IntPtr CreatePlaylistPlayer(IntPtr phVideoRenderLib)
        {
            return iiavrCreatePlaylistPlayer(phVideoRenderLib);
        }

        public void PlaylistPlayer_SetRenderParam(IntPtr phVideoRenderLib, IntPtr phIPlaylistPlayer, [MarshalAs(UnmanagedType.U4)] uint dwVideoWindowNum, ref AvPlayVideoParam pVideoParamList, ref AudioFormat pAudioFormat)
        {
            iiavrPlaylistPlayer_SetRenderParam(phVideoRenderLib, phIPlaylistPlayer, dwVideoWindowNum, ref pVideoParamList, ref pAudioFormat);
        }

        public void PlaylistPlayer_RegistTextureSender(IntPtr phVideoRenderLib, IntPtr phIPlaylistPlayer, IntPtr phTextureSender)
        {
            iiavrPlaylistPlayer_RegistTextureSender(phVideoRenderLib, phIPlaylistPlayer, phTextureSender);
        }

        public void PlaylistPlayer_UnRegistTextureSender(IntPtr phVideoRenderLib, IntPtr phIPlaylistPlayer, IntPtr phTextureSender)
        {
            iiavrPlaylistPlayer_UnRegistTextureSender(phVideoRenderLib, phIPlaylistPlayer, phTextureSender);
        }

        /// <summary>
        /// phIPlayInfo is forwarded as-is. Preparing the memory it points to, and keeping it valid
        /// for the call, is entirely the caller's task.
        /// </summary>
        public void PlaylistPlayer_Open(IntPtr phVideoRenderLib, IntPtr phIPlaylistPlayer, IntPtr phIPlayInfo)
        {
            iiavrPlaylistPlayer_Open(phVideoRenderLib, phIPlaylistPlayer, phIPlayInfo);
        }

        /// <summary>
        /// Same definite-assignment rule as the content player: the AvDuration variable must be
        /// initialised before it is passed.
        /// </summary>
        public void PlaylistPlayer_GetFileDuation(IntPtr phVideoRenderLib, IntPtr phIPlaylistPlayer, ref AvDuration pSeekTime)
        {
            iiavrPlaylistPlayer_GetFileDuation(phVideoRenderLib, phIPlaylistPlayer, ref pSeekTime);
        }

        public void PlaylistPlayer_Play(IntPtr phVideoRenderLib, IntPtr phIPlaylistPlayer)
        {
            iiavrPlaylistPlayer_Play(phVideoRenderLib, phIPlaylistPlayer);
        }

        public void PlaylistPlayer_Pause(IntPtr phVideoRenderLib, IntPtr phIPlaylistPlayer)
        {
            iiavrPlaylistPlayer_Pause(phVideoRenderLib, phIPlaylistPlayer);
        }

        public void PlaylistPlayer_Stop(IntPtr phVideoRenderLib, IntPtr phIPlaylistPlayer)
        {
            iiavrPlaylistPlayer_Stop(phVideoRenderLib, phIPlaylistPlayer);
        }

        /// <summary>
        /// Position values read from PlaylistPlayer_GetCurTime have the same AvTimeStamp type and
        /// can be passed back here unchanged.
        /// </summary>
        public void PlaylistPlayer_Seek(IntPtr phVideoRenderLib, IntPtr phIPlaylistPlayer, ref AvTimeStamp pSeekTime)
        {
            iiavrPlaylistPlayer_Seek(phVideoRenderLib, phIPlaylistPlayer, ref pSeekTime);
        }

        public void PlaylistPlayer_GetCurTime(IntPtr phVideoRenderLib, IntPtr phIPlaylistPlayer, ref AvTimeStamp pTimeStamp, ref AvTimeStamp pStreamPTS)
        {
            iiavrPlaylistPlayer_GetCurTime(phVideoRenderLib, phIPlaylistPlayer, ref pTimeStamp, ref pStreamPTS);
        }

        public void PlaylistPlayer_Close(IntPtr phVideoRenderLib, IntPtr phIPlaylistPlayer)
        {
            iiavrPlaylistPlayer_Close(phVideoRenderLib, phIPlaylistPlayer);
        }

        /// <summary>
        /// Uses the 16-bit render index, like the other families' GetVideoFps methods.
        /// </summary>
        public void PlaylistPlayer_GetVideoFps(IntPtr phVideoRenderLib, IntPtr phIPlaylistPlayer,
        UInt16 wVideoRenderIdx, ref double pdVideoFpsSetting, ref double pdVideoFpsReal)
        {
            iiavrPlaylistPlayer_GetVideoFps(phVideoRenderLib, phIPlaylistPlayer, wVideoRenderIdx,
            ref pdVideoFpsSetting, ref pdVideoFpsReal);
        }

        public void PlaylistPlayer_SetVideoFps(IntPtr phVideoRenderLib, IntPtr phIPlaylistPlayer,
        UInt32 dwVideoWindowIdx, ref VideoFrameRate FrameRate)
        {
            iiavrPlaylistPlayer_SetVideoFps(phVideoRenderLib, phIPlaylistPlayer, dwVideoWindowIdx,
            ref FrameRate);
        }

        /// <summary>
        /// The bool is marshaled as a 4-byte BOOL, and the 64-bit limit is passed without checks.
        /// </summary>
        public void PlaylistPlayer_SetVideoLiveMode(IntPtr phVideoRenderLib, IntPtr phIPlaylistPlayer,
        UInt32 dwVideoWindowIdx, bool bIsLiveMode, long llLiveBufLimit)
        {
            iiavrPlaylistPlayer_SetVideoLiveMode(phVideoRenderLib, phIPlaylistPlayer, dwVideoWindowIdx,
            bIsLiveMode, llLiveBufLimit);
        }

        public void PlaylistPlayer_SetAudioLiveMode(IntPtr phVideoRenderLib, IntPtr phIPlaylistPlayer,
        bool bIsLiveMode, long llLiveBufLimit)
        {
            iiavrPlaylistPlayer_SetAudioLiveMode(phVideoRenderLib, phIPlaylistPlayer,
            bIsLiveMode, llLiveBufLimit);
        }

        public void PlaylistPlayer_GetAudioLevelMeter(IntPtr phVideoRenderLib, IntPtr phIPlaylistPlayer,
        ushort wStreamIdx, ref double pAudioDb, ref ushort wChannelCount)
        {
            iiavrPlaylistPlayer_GetAudioLevelMeter(phVideoRenderLib, phIPlaylistPlayer, wStreamIdx,
            ref pAudioDb, ref wChannelCount);
        }

        /// <summary>
        /// Releases the playlist player's native object. The library handle must be the one that
        /// was used to create it.
        /// </summary>
        public void ReleasePlaylistPlayer(IntPtr phVideoRenderLib, IntPtr phIPlaylistPlayer)
        {
            iiavrReleasePlaylistPlayer(phVideoRenderLib, phIPlaylistPlayer);
        }

        /// <summary>
        /// Returns a day player handle built from the library handle. Only the DayPlayer_ methods
        /// take it.
        /// </summary>
        public IntPtr CreateDayPlayer(IntPtr phVideoRenderLib)
        {
            return iiavrCreateDayPlayer(phVideoRenderLib);
        }

        public void DayPlayer_SetRenderParam(IntPtr phVideoRenderLib, IntPtr phIDayPlayer, [MarshalAs(UnmanagedType.U4)] uint dwVideoWindowNum, ref AvPlayVideoParam pVideoParamList, ref AudioFormat pAudioFormat)
        {
            iiavrDayPlayer_SetRenderParam(phVideoRenderLib, phIDayPlayer, dwVideoWindowNum, ref pVideoParamList, ref pAudioFormat);
        }

        public void DayPlayer_RegistTextureSender(IntPtr phVideoRenderLib, IntPtr phIDayPlayer, IntPtr phTextureSender)
        {
            iiavrDayPlayer_RegistTextureSender(phVideoRenderLib, phIDayPlayer, phTextureSender);
        }

        public void DayPlayer_UnRegistTextureSender(IntPtr phVideoRenderLib, IntPtr phIDayPlayer, IntPtr phTextureSender)
        {
            iiavrDayPlayer_UnRegistTextureSender(phVideoRenderLib, phIDayPlayer, phTextureSender);
        }

        /// <summary>
        /// Forwards the raw play information pointer unchanged, as the playlist and schedule
        /// players do.
        /// </summary>
        public void DayPlayer_Open(IntPtr phVideoRenderLib, IntPtr phIDayPlayer, IntPtr phIPlayInfo)
        {
            iiavrDayPlayer_Open(phVideoRenderLib, phIDayPlayer, phIPlayInfo);
        }

        public void DayPlayer_GetFileDuation(IntPtr phVideoRenderLib, IntPtr phIDayPlayer, ref AvDuration pSeekTime)
        {
            iiavrDayPlayer_GetFileDuation(phVideoRenderLib, phIDayPlayer, ref pSeekTime);
        }

        public void DayPlayer_Play(IntPtr phVideoRenderLib, IntPtr phIDayPlayer)
        {
            iiavrDayPlayer_Play(phVideoRenderLib, phIDayPlayer);
        }

        public void DayPlayer_Pause(IntPtr phVideoRenderLib, IntPtr phIDayPlayer)
        {
            iiavrDayPlayer_Pause(phVideoRenderLib, phIDayPlayer);
        }

        public void DayPlayer_Stop(IntPtr phVideoRenderLib, IntPtr phIDayPlayer)
        {
            iiavrDayPlayer_Stop(phVideoRenderLib, phIDayPlayer);
        }

        public void DayPlayer_Seek(IntPtr phVideoRenderLib, IntPtr phIDayPlayer, ref AvTimeStamp pSeekTime)
        {
            iiavrDayPlayer_Seek(phVideoRenderLib, phIDayPlayer, ref pSeekTime);
        }

        /// <summary>
        /// Both AvTimeStamp outputs come from one native call and are forwarded as separate ref
        /// arguments.
        /// </summary>
        public void DayPlayer_GetCurTime(IntPtr phVideoRenderLib, IntPtr phIDayPlayer, ref AvTimeStamp pTimeStamp, ref AvTimeStamp pStreamPTS)
        {
            iiavrDayPlayer_GetCurTime(phVideoRenderLib, phIDayPlayer, ref pTimeStamp, ref pStreamPTS);
        }

        public void DayPlayer_Close(IntPtr phVideoRenderLib, IntPtr phIDayPlayer)
        {
            iiavrDayPlayer_Close(phVideoRenderLib, phIDayPlayer);
        }

        public void DayPlayer_GetVideoFps(IntPtr phVideoRenderLib, IntPtr phIDayPlayer,
        UInt16 wVideoRenderIdx, ref double pdVideoFpsSetting, ref double pdVideoFpsReal)
        {
            iiavrDayPlayer_GetVideoFps(phVideoRenderLib, phIDayPlayer, wVideoRenderIdx,
            ref pdVideoFpsSetting, ref pdVideoFpsReal);
        }

        /// <summary>
        /// Window index is 32-bit here, unlike the 16-bit index of DayPlayer_GetVideoFps.
        /// </summary>
        public void DayPlayer_SetVideoFps(IntPtr phVideoRenderLib, IntPtr phIDayPlayer,
        UInt32 dwVideoWindowIdx, ref VideoFrameRate FrameRate)
        {
            iiavrDayPlayer_SetVideoFps(phVideoRenderLib, phIDayPlayer, dwVideoWindowIdx,
            ref FrameRate);
        }

        public void DayPlayer_SetVideoLiveMode(IntPtr phVideoRenderLib, IntPtr phIDayPlayer,
        UInt32 dwVideoWindowIdx, bool bIsLiveMode, long llLiveBufLimit)
        {
            iiavrDayPlayer_SetVideoLiveMode(phVideoRenderLib, phIDayPlayer, dwVideoWindowIdx,
            bIsLiveMode, llLiveBufLimit);
        }

        /// <summary>
        /// Audio live mode takes no window index and applies to the day player as a whole.
        /// </summary>
        public void DayPlayer_SetAudioLiveMode(IntPtr phVideoRenderLib, IntPtr phIDayPlayer,
        bool bIsLiveMode, long llLiveBufLimit)
        {
            iiavrDayPlayer_SetAudioLiveMode(phVideoRenderLib, phIDayPlayer,
            bIsLiveMode, llLiveBufLimit);
        }

        public void DayPlayer_GetAudioLevelMeter(IntPtr phVideoRenderLib, IntPtr phIDayPlayer,
        ushort wStreamIdx, ref double pAudioDb, ref ushort wChannelCount)
        {
            iiavrDayPlayer_GetAudioLevelMeter(phVideoRenderLib, phIDayPlayer, wStreamIdx,
            ref pAudioDb, ref wChannelCount);
        }

        /// <summary>
        /// Passes back the day player handle. Nothing here prevents that handle from being used
        /// again after this call.
        /// </summary>
        public void ReleaseDayPlayer(IntPtr phVideoRenderLib, IntPtr phIDayPlayer)
        {
            iiavrReleaseDayPlayer(phVideoRenderLib, phIDayPlayer);
        }

        /// <summary>
        /// Returns a schedule player handle. Like the other Create methods, it does not check for a
        /// zero result.
        /// </summary>
        public IntPtr CreateSchedulePlayer(IntPtr phVideoRenderLib)
        {
            return iiavrCreateSchedulePlayer(phVideoRenderLib);
        }

        public void SchedulePlayer_SetRenderParam(IntPtr phVideoRenderLib, IntPtr phISchedulePlayer, [MarshalAs(UnmanagedType.U4)] uint dwVideoWindowNum, ref AvPlayVideoParam pVideoParamList, ref AudioFormat pAudioFormat)
        {
            iiavrSchedulePlayer_SetRenderParam(phVideoRenderLib, phISchedulePlayer, dwVideoWindowNum, ref pVideoParamList, ref pAudioFormat);
        }

        public void SchedulePlayer_RegistTextureSender(IntPtr phVideoRenderLib, IntPtr phISchedulePlayer, IntPtr phTextureSender)
        {
            iiavrSchedulePlayer_RegistTextureSender(phVideoRenderLib, phISchedulePlayer, phTextureSender);
        }

        public void SchedulePlayer_UnRegistTextureSender(IntPtr phVideoRenderLib, IntPtr phISchedulePlayer, IntPtr phTextureSender)
        {
            iiavrSchedulePlayer_UnRegistTextureSender(phVideoRenderLib, phISchedulePlayer, phTextureSender);
        }

        /// <summary>
        /// The play information pointer is forwarded untouched. Its layout and lifetime are the
        /// caller's responsibility.
        /// </summary>
        public void SchedulePlayer_Open(IntPtr phVideoRenderLib, IntPtr phISchedulePlayer, IntPtr phIPlayInfo)
        {
            iiavrSchedulePlayer_Open(phVideoRenderLib, phISchedulePlayer, phIPlayInfo);
        }

        public void SchedulePlayer_GetFileDuation(IntPtr phVideoRenderLib, IntPtr phISchedulePlayer, ref AvDuration pSeekTime)
        {
            iiavrSchedulePlayer_GetFileDuation(phVideoRenderLib, phISchedulePlayer, ref pSeekTime);
        }

        public void SchedulePlayer_Play(IntPtr phVideoRenderLib, IntPtr phISchedulePlayer)
        {
            iiavrSchedulePlayer_Play(phVideoRenderLib, phISchedulePlayer);
        }

        public void SchedulePlayer_Pause(IntPtr phVideoRenderLib, IntPtr phISchedulePlayer)
        {
            iiavrSchedulePlayer_Pause(phVideoRenderLib, phISchedulePlayer);
        }

        public void SchedulePlayer_Stop(IntPtr phVideoRenderLib, IntPtr phISchedulePlayer)
        {
            iiavrSchedulePlayer_Stop(phVideoRenderLib, phISchedulePlayer);
        }

        /// <summary>
        /// The seek target goes by ref and reaches the native side as a pointer to the caller's own
        /// AvTimeStamp.
        /// </summary>
        public void SchedulePlayer_Seek(IntPtr phVideoRenderLib, IntPtr phISchedulePlayer, ref AvTimeStamp pSeekTime)
        {
            iiavrSchedulePlayer_Seek(phVideoRenderLib, phISchedulePlayer, ref pSeekTime);
        }

        public void SchedulePlayer_GetCurTime(IntPtr phVideoRenderLib, IntPtr phISchedulePlayer, ref AvTimeStamp pTimeStamp, ref AvTimeStamp pStreamPTS)
        {
            iiavrSchedulePlayer_GetCurTime(phVideoRenderLib, phISchedulePlayer, ref pTimeStamp, ref pStreamPTS);
        }

        public void SchedulePlayer_Close(IntPtr phVideoRenderLib, IntPtr phISchedulePlayer)
        {
            iiavrSchedulePlayer_Close(phVideoRenderLib, phISchedulePlayer);
        }

        /// <summary>
        /// The index range is limited to 0 to 65535 by the ushort parameter. Both fps doubles are
        /// written back by ref.
        /// </summary>
        public void SchedulePlayer_GetVideoFps(IntPtr phVideoRenderLib, IntPtr phISchedulePlayer,
        UInt16 wVideoRenderIdx, ref double pdVideoFpsSetting, ref double pdVideoFpsReal)
        {
            iiavrSchedulePlayer_GetVideoFps(phVideoRenderLib, phISchedulePlayer, wVideoRenderIdx,
            ref pdVideoFpsSetting, ref pdVideoFpsReal);
        }

        public void SchedulePlayer_SetVideoFps(IntPtr phVideoRenderLib, IntPtr phISchedulePlayer,
        UInt32 dwVideoWindowIdx, ref VideoFrameRate FrameRate)
        {
            iiavrSchedulePlayer_SetVideoFps(phVideoRenderLib, phISchedulePlayer, dwVideoWindowIdx,
            ref FrameRate);
        }

        public void SchedulePlayer_SetVideoLiveMode(IntPtr phVideoRenderLib, IntPtr phISchedulePlayer,
        UInt32 dwVideoWindowIdx, bool bIsLiveMode, long llLiveBufLimit)
        {
            iiavrSchedulePlayer_SetVideoLiveMode(phVideoRenderLib, phISchedulePlayer, dwVideoWindowIdx,
            bIsLiveMode, llLiveBufLimit);
        }

        /// <summary>
        /// Forwards the live mode flag and buffer limit unchanged, with no per-window index.
        /// </summary>
        public void SchedulePlayer_SetAudioLiveMode(IntPtr phVideoRenderLib, IntPtr phISchedulePlayer,
        bool bIsLiveMode, long llLiveBufLimit)
        {
            iiavrSchedulePlayer_SetAudioLiveMode(phVideoRenderLib, phISchedulePlayer,
            bIsLiveMode, llLiveBufLimit);
        }

        public void SchedulePlayer_GetAudioLevelMeter(IntPtr phVideoRenderLib, IntPtr phISchedulePlayer,
        ushort wStreamIdx, ref double pAudioDb, ref ushort wChannelCount)
        {
            iiavrSchedulePlayer_GetAudioLevelMeter(phVideoRenderLib, phISchedulePlayer, wStreamIdx,
            ref pAudioDb, ref wChannelCount);
        }

        /// <summary>
        /// Releases the schedule player. The library handle passed in must be the one used to
        /// create it.
        /// </summary>
        public void ReleaseSchedulePlayer(IntPtr phVideoRenderLib, IntPtr phISchedulePlayer)
        {
            iiavrReleaseSchedulePlayer(phVideoRenderLib, phISchedulePlayer);
        }

        /// <summary>
        /// Returns a viewer handle that only the RmiaSimpleViewer_ methods accept. It is not
        /// checked for zero.
        /// </summary>
        public IntPtr CreateRmiaSimpleViewer(IntPtr phVideoRenderLib)
        {
            return iiavrCreateRmiaSimpleViewer(phVideoRenderLib);
        }

        /// <summary>
        /// A single ViewerVideoParam goes by ref, together with the maximum stream count that
        /// bounds the later ushort stream indices.
        /// </summary>
        public void RmiaSimpleViewer_SetRenderParam(IntPtr phVideoRenderLib, IntPtr phIRmiaSimpleViewer, ref ViewerVideoParam pVideoParam, ushort wMaxStrmNum)
        {
            iiavrRmiaSimpleViewer_SetRenderParam(phVideoRenderLib, phIRmiaSimpleViewer, ref pVideoParam, wMaxStrmNum);
        }

        /// <summary>
        /// Forwards only the two handles. Render parameters are set by a separate call, and this
        /// class enforces no order between the two.
        /// </summary>
        public void RmiaSimpleViewer_Start(IntPtr phVideoRenderLib, IntPtr phIRmiaSimpleViewer)
        {
            iiavrRmiaSimpleViewer_Start(phVideoRenderLib, phIRmiaSimpleViewer);
        }

        /// <summary>
        /// The wrapper takes plain arrays; the [In] LPArray marshaling is declared on the extern.
        /// Arrays are forwarded without copying or length checks, and changes made on the native
        /// side are not copied back.
        /// </summary>
        public void RmiaSimpleViewer_UpdateStreammapping(IntPtr phVideoRenderLib, IntPtr phIRmiaSimpleViewer, ushort wStrmIdx, int lMapWidth, int lMapHeight, AvOglPos[] pTexturePos, AvOglPos3D[] pMappingPos)
        {
            iiavrRmiaSimpleViewer_UpdateStreammapping(phVideoRenderLib, phIRmiaSimpleViewer, wStrmIdx, lMapWidth, lMapHeight, pTexturePos, pMappingPos);
        }

        /// <summary>
        /// alpha is forwarded as given. Values outside any expected range are not clamped on this
        /// side.
        /// </summary>
        public void RmiaSimpleViewer_UpdateStreamAlphaVal(IntPtr phVideoRenderLib, IntPtr phIRmiaSimpleViewer, ushort wStrmIdx, float alpha)
        {
            iiavrRmiaSimpleViewer_UpdateStreamAlphaVal(phVideoRenderLib, phIRmiaSimpleViewer, wStrmIdx, alpha);
        }

        /// <summary>
        /// The matrix array is forwarded unchanged. Its length and element order are not checked
        /// before the call.
        /// </summary>
        public void RmiaSimpleViewer_UpdateStreamMatrix(IntPtr phVideoRenderLib, IntPtr phIRmiaSimpleViewer, ushort wStrmIdx, float[] pModelMtx)
        {
            iiavrRmiaSimpleViewer_UpdateStreamMatrix(phVideoRenderLib, phIRmiaSimpleViewer, wStrmIdx, pModelMtx);
        }

        /// <summary>
        /// Stops the viewer without releasing it. ReleaseRmiaSimpleViewer remains a separate step.
        /// </summary>
        public void RmiaSimpleViewer_Stop(IntPtr phVideoRenderLib, IntPtr phIRmiaSimpleViewer)
        {
            iiavrRmiaSimpleViewer_Stop(phVideoRenderLib, phIRmiaSimpleViewer);
        }

        /// <summary>
        /// Releases the viewer's native object. The caller still holds the handle afterwards, and
        /// nothing here invalidates it.
        /// </summary>
        public void ReleaseRmiaSimpleViewer(IntPtr phVideoRenderLib, IntPtr phIRmiaSimpleViewer)
        {
            iiavrReleaseRmiaSimpleViewer(phVideoRenderLib, phIRmiaSimpleViewer);
        }

    }
}
