/*
 * Wraps the IIATimeline native library in one-to-one instance methods over private Cdecl P/Invoke
 * entry points, grouped into library, media content, story and player calls. Handles to media
 * content, timeline items, stories and players are returned as raw IntPtr values that the caller
 * must hold and pass back into later calls. A story is created empty and filled with AV or BGM
 * items built from content handles, and a player is then opened on the story. Results come back as
 * bool or int return values or are written into structs passed by ref, and no wrapper checks them.
 * The one piece of shared state is the public static library handle field.
 */
using System;
using System.Runtime.InteropServices;

using LorviZa.Service;

namespace IIAService.Native
{
    public class IIATimelineNative
    {
        /// <summary>
        /// This field starts as IntPtr.Zero and is shared across all instances. InitLibrary returns
        /// the handle without storing it here, and the parameter of the same name in FinishLibrary
        /// shadows this field. Callers therefore have to assign the field and pass it along
        /// themselves.
        /// </summary>
        public static IntPtr libraryIntPtr = IntPtr.Zero;

        #region [DLL Import]

        /// <summary>
        /// Entry points are bound by name in IIATimeline.dll on first use. A missing DLL or export
        /// surfaces only when that first call is made.
        /// </summary>
        [DllImport("IIATimeline.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiatimelineInitLibrary();

        [DllImport("IIATimeline.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiatimelineFinishLibrary(IntPtr libraryIntPtr);

        [DllImport("IIATimeline.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 iiatimelineGetdwStatus(IntPtr pPlayer);

        /// <summary>
        /// This is the only import that takes no library, content, story or player handle. Here it
        /// is tied to no particular object.
        /// </summary>
        [DllImport("IIATimeline.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiatimelineSetCodecConfig(UInt32 dwVideoDecoderMode, UInt32 dwVideoEncoderMode);

        // Timeline Item 관련 함수
        [DllImport("IIATimeline.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiatimelineLoadMediaContent(
          string pszFilePath,
          ref MediaContentInfo ppIMediaContent);

        /// <summary>
        /// The color array is passed as a pointer to its first byte with no length. The native side
        /// decides how many bytes it reads.
        /// </summary>
        [DllImport("IIATimeline.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiatimelineCreateColorContent(
          byte[] color, ref MediaContentInfo ppIMediaContent);

        /// <summary>
        /// By default the bool result is marshalled from a 4-byte Win32 BOOL. Both info structs are
        /// passed by pointer, so the native code can fill them in place.
        /// </summary>
        [DllImport("IIATimeline.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool iiatimelineGetMediaVideoInfo(
          IntPtr pMediaContent,
          ref MediaVideoInfo pMediaVideoInfo,
          ref MediaAudioInfo pMediaAudioInfo);

        [DllImport("IIATimeline.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool iiatimelineGetMediaAudioInfo(
          IntPtr pMediaContent,
          ref MediaAudioInfo pMediaAudioInfo);

        [DllImport("IIATimeline.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool iiatimelineGetMediaColorInfo(
          IntPtr pMediaContent,
          ref MediaColorInfo pIMediaColorInfo);

        [DllImport("IIATimeline.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiatimelineDeleteMediaContent(
          IntPtr pMediaContent);

        /// <summary>
        /// The story handle is the one returned by iiatimelineCreateStory. The clear and delete
        /// calls are separate entry points that take the same pointer.
        /// </summary>
        [DllImport("IIATimeline.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiatimelineStoryClear(IntPtr pTimelineStory);

        [DllImport("IIATimeline.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiatimelineDeleteStory(IntPtr pTimelineStory);

        [DllImport("IIATimeline.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiatimelineCreateStory();

        [DllImport("IIATimeline.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiatimelineStoryFixTimelineItem(IntPtr pTimelineStory);

        [DllImport("IIATimeline.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiatimelineStoryGetDuration(
          IntPtr pTimelineStory, ref AvDuration pDuration);

        /// <summary>
        /// Start and end are 64-bit millisecond values, so long media cannot overflow them. For
        /// example, a 90-second clip starting at zero is startMsec 0 and endMsec 90000.
        /// </summary>
        [DllImport("IIATimeline.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiatimelineCreateAvTimelineItem(
          IntPtr pIMediaContent, VideoFormat pVF, AudioFormat pAF, long startMsec, long endMsec);

        [DllImport("IIATimeline.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiatimelineCreateBGMTimelineItem(
          IntPtr pIMediaContent, VideoFormat pVF, AudioFormat pAF, long startMsec, long endMsec);

        [DllImport("IIATimeline.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiatimelineDeleteTimelineItem(IntPtr pTimelineItem);

        [DllImport("IIATimeline.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool iiatimelineStoryAddAVLayerItem(IntPtr pTimelineStory, IntPtr pTimelineItem);

        [DllImport("IIATimeline.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool iiatimelineStoryAddBGMLayerItem(IntPtr pTimelineStory, IntPtr pTimelineItem);

        [DllImport("IIATimeline.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr iiatimelineCreateTimelinePlayer();

        /// <summary>
        /// The int result is returned unchanged through TimelinePlayerAddOutput. Its meaning is
        /// defined by the library.
        /// </summary>
        [DllImport("IIATimeline.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiatimelinePlayerAddOutput(IntPtr pPlayer, IntPtr pIAvDataInput);

        [DllImport("IIATimeline.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiatimelinePlayerRemoveOutput(IntPtr pPlayer, IntPtr pIAvDataInput);

        /// <summary>
        /// hWnd is passed as a raw window handle alongside the story pointer. The managed side does
        /// no validation of either.
        /// </summary>
        [DllImport("IIATimeline.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool iiatimelinePlayerOpen(
          IntPtr pPlayer, IntPtr hWnd, VideoFormat pVF, AudioFormat pAF, IntPtr pIStory);

        [DllImport("IIATimeline.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool iiatimelineLoopPlayerOpen(
          IntPtr pPlayer, IntPtr hWnd, VideoFormat pVF, AudioFormat pAF, IntPtr pIStory);

        [DllImport("IIATimeline.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool iiatimelineSetLoopMode(IntPtr pPlayer, bool isLoopMode);

        /// <summary>
        /// Player positions are counted in frames as 32-bit ints, while timeline items are placed
        /// in milliseconds.
        /// </summary>
        [DllImport("IIATimeline.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiatimelinePlayerGetDurationFrame(IntPtr pPlayer);

        [DllImport("IIATimeline.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiatimelinePlayerGetCurFrame(IntPtr pPlayer);

        [DllImport("IIATimeline.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool iiatimelinePlayerBeginSeeking(IntPtr pPlayer);

        [DllImport("IIATimeline.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool iiatimelinePlayerSeeking(IntPtr pPlayer, int lSeekFrame);

        [DllImport("IIATimeline.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool iiatimelinePlayerEndSeeking(IntPtr pPlayer);

        [DllImport("IIATimeline.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool iiatimelinePlayerSeek(IntPtr pPlayer, int lSeekFrame);

        [DllImport("IIATimeline.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool iiatimelinePlayerPlay(IntPtr pPlayer);

        [DllImport("IIATimeline.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool iiatimelinePlayerPause(IntPtr pPlayer);

        [DllImport("IIATimeline.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool iiatimelinePlayerStop(IntPtr pPlayer);

        [DllImport("IIATimeline.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool iiatimelinePlayerClose(IntPtr pPlayer);

        [DllImport("IIATimeline.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool iiatimelineDeletePlayer(IntPtr pPlayer);

        /// <summary>
        /// The time is in milliseconds and the resolution is passed by pointer. The file path is
        /// marshalled as an ANSI string.
        /// </summary>
        [DllImport("IIATimeline.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool iiatimelineCreateThumbnail(
          IntPtr pIMediaContent, long llTimeMS, ref VideoResolution pThumbResolution, string pszFilePath);

        #endregion [DLL Import]

        #region -- Lib Method --

        public IIATimelineNative()
        {
        }

        public IntPtr InitLibrary()
        {
            // The handle is returned to the caller and is not written into the static
            // libraryIntPtr field.
            return iiatimelineInitLibrary();
        }

        public void FinishLibrary(IntPtr libraryIntPtr)
        {
            // The libraryIntPtr used here is the parameter, not the static field, because the
            // parameter shadows the field inside this method.
            iiatimelineFinishLibrary(libraryIntPtr);
        }
        // 타임라인 플레이어 상태를 얻어온다.
        public UInt32 TimelinePlayerGetdwStatus(IntPtr pPlayer)
        {
            // The raw UInt32 status is passed through without interpretation, so its values have
            // to be read against the native library's definitions.
            return iiatimelineGetdwStatus(pPlayer);
        }

        // H/W 디코딩 및 인코딩을 설정한다.
        public void SetCodecConfig(UInt32 dwVideoDecoderMode, UInt32 dwVideoEncoderMode)
        {
            iiatimelineSetCodecConfig(dwVideoDecoderMode, dwVideoEncoderMode);
        }
        
        #endregion

        #region -- Timeline Item Method --
        // 미디어 컨텐츠를 로딩한다.
        public IntPtr TimelineLoadMediaContent(string pszFilePath, ref MediaContentInfo ppIMediaContent)
        {
            // ppIMediaContent is filled by reference, and a separate IntPtr is returned. That
            // returned pointer has the same type as the content argument taken by the info
            // getters, the item creators, TimelineCreateThumbnail and TimelineDeleteMediaContent.
            return iiatimelineLoadMediaContent(pszFilePath, ref ppIMediaContent);
        }

        // 단색상 컨텐츠를 생성한다. 
        public IntPtr TimelineCreateColorContent(byte[] color, ref MediaContentInfo ppIMediaContent)
        {
            // The content handle is returned the same way as for loaded media. The byte array's
            // length is not checked here.
            return iiatimelineCreateColorContent(color, ref ppIMediaContent);
        }
        
        // 로딩된 미디어 컨텐츠의 비디오 정보를 얻는다.
        public bool TimelineGetMediaVideoInfo(IntPtr pMediaContent, ref MediaVideoInfo pMediaVideoInfo, ref MediaAudioInfo pMediaAudioInfo)
        {
            // Despite its name, this call also fills the audio info struct. Both structs must be
            // initialised by the caller because they are passed by ref.
            return iiatimelineGetMediaVideoInfo(pMediaContent, ref pMediaVideoInfo, ref pMediaAudioInfo);
        }

        // 로딩된 미디어 컨텐츠의 오디오 정보를 얻는다.
        public bool TimelineGetMediaAudioInfo(IntPtr pMediaContent, ref MediaAudioInfo pMediaAudioInfo)
        {
            return iiatimelineGetMediaAudioInfo(pMediaContent, ref pMediaAudioInfo);
        }

        // 로딩된 미디어 컨텐츠의 단색상 정보를 얻는다.
        public bool TimelineGetMediaColorInfo(IntPtr pMediaContent, ref MediaColorInfo pIMediaColorInfo)
        {
            // The bool from the native call is the only success signal. On false, the contents of
            // pIMediaColorInfo are whatever the native code left there.
            return iiatimelineGetMediaColorInfo(pMediaContent, ref pIMediaColorInfo);
        }

        // 로딩된 미디어 컨텐츠를 제거한다.
        public void TimelineDeleteMediaContent(IntPtr pMediaContent)
        {
            iiatimelineDeleteMediaContent(pMediaContent);
        }
        #endregion

        #region -- Timeline Story Method --

        // 타임라인 스토리에 포함된 히스토리를 제거한다.
        public void TimelineStoryClear(IntPtr pTimelineStory)
        {
            iiatimelineStoryClear(pTimelineStory);
        }

        // 타임라인 스토리를 제거한다.
        public void TimelineDeleteStory(IntPtr pTimelineStory)
        {
            // The native story object is released here. Any item pointers that were added to it
            // are not touched by this wrapper.
            iiatimelineDeleteStory(pTimelineStory);
            // This assignment clears only this method's copy of the handle. The caller's variable
            // still holds the old value, so the caller has to reset it.
            pTimelineStory = IntPtr.Zero;
        }

        // 타임라인 스토리를 생성한다.
        public IntPtr TimelineCreateStory()
        {
            // The returned story pointer is the one expected by the story item, duration and clear
            // calls, and as pIStory when a player is opened.
            return iiatimelineCreateStory();
        }

        // 갭, 트랜지션, 오버랩 등이 자동으로 입력되도록 타이밍을 재설정한다이 기능은 DLL 내부에서 사용하는 것으로 응용프로그램은 일반적으로 사용할 필요가 없다
        public void TimelineStoryFixTimelineItem(IntPtr pTimelineStory)
        {
            iiatimelineStoryFixTimelineItem(pTimelineStory);
        }

        // 타임라인 스토리 전체의 선언시간, 재생시간, 종료시간을 얻는다
        public void TimelineStoryGetDuration(IntPtr pTimelineStory, ref AvDuration pDuration)
        {
            // The duration comes back only through the ref struct, because the native call returns
            // nothing.
            iiatimelineStoryGetDuration(pTimelineStory, ref pDuration);
        }

        public IntPtr TimelineCreateAvTimelineItem(IntPtr pIMediaContent, VideoFormat pVF, AudioFormat pAF, long startMsec, long endMsec)
        {
            // The content handle and both format values are forwarded as given. The item handle
            // that comes back is what TimelineStoryAddAVLayerItem expects.
            return iiatimelineCreateAvTimelineItem(pIMediaContent, pVF, pAF, startMsec, endMsec);
        }

        public IntPtr TimelineCreateBGMTimelineItem(IntPtr pIMediaContent, VideoFormat pVF, AudioFormat pAF, long startMsec, long endMsec)
        {
            // This mirrors the AV item creator with the same arguments. The resulting handle is
            // intended for TimelineStoryAddBGMLayerItem.
            return iiatimelineCreateBGMTimelineItem(pIMediaContent, pVF, pAF, startMsec, endMsec);
        }

        public void TimelineDeleteTimelineItem(IntPtr pTimelineItem)
        {
            iiatimelineDeleteTimelineItem(pTimelineItem);
        }

        public bool TimelineStoryAddAVLayerItem(IntPtr pTimelineStory, IntPtr pTimelineItem)
        {
            // The bool result is handed back unchecked. A false return leaves the item handle with
            // the caller.
            return iiatimelineStoryAddAVLayerItem(pTimelineStory, pTimelineItem);
        }

        public bool TimelineStoryAddBGMLayerItem(IntPtr pTimelineStory, IntPtr pTimelineItem)
        {
            return iiatimelineStoryAddBGMLayerItem(pTimelineStory, pTimelineItem);
        }

        #endregion

        #region -- Timeline Player Method --

        public IntPtr TimelineCreateTimelinePlayer()
        {
            // The new player handle is the pPlayer argument taken by every player method below it
            // and by TimelinePlayerGetdwStatus.
            return iiatimelineCreateTimelinePlayer();
        }

        public int TimelinePlayerAddOutput(IntPtr pPlayer, IntPtr pIAvDataInput)
        {
            return iiatimelinePlayerAddOutput(pPlayer, pIAvDataInput);
        }

        public int TimelinePlayerRemoveOutput(IntPtr pPlayer, IntPtr pIAvDataInput)
        {
            return iiatimelinePlayerRemoveOutput(pPlayer, pIAvDataInput);
        }

        public bool TimelinePlayerOpen(IntPtr pPlayer, IntPtr hWnd, VideoFormat pVF, AudioFormat pAF, IntPtr pIStory)
        {
            // The story pointer goes last, after the window handle and formats. It is the same
            // handle returned by TimelineCreateStory.
            return iiatimelinePlayerOpen(pPlayer, hWnd, pVF, pAF, pIStory);
        }

        public bool TimelineLoopPlayerOpen(IntPtr pPlayer, IntPtr hWnd, VideoFormat pVF, AudioFormat pAF, IntPtr pIStory)
        {
            // This takes the same arguments as TimelinePlayerOpen but calls a separate loop-player
            // entry point.
            return iiatimelineLoopPlayerOpen(pPlayer, hWnd, pVF, pAF, pIStory);
        }

        public bool TimelineSetLoopMode(IntPtr pPlayer, bool isLoopMode)
        {
            // The loop flag is marshalled as a 4-byte BOOL. The bool result reports the native
            // outcome.
            return iiatimelineSetLoopMode(pPlayer, isLoopMode);
        }

        public int TimelinePlayerGetDurationFrame(IntPtr pPlayer)
        {
            // The length is counted in frames, not in the milliseconds used by AvDuration and the
            // item creators.
            return iiatimelinePlayerGetDurationFrame(pPlayer);
        }

        public int TimelinePlayerGetCurFrame(IntPtr pPlayer)
        {
            return iiatimelinePlayerGetCurFrame(pPlayer);
        }

        public bool TimelinePlayerBeginSeeking(IntPtr pPlayer)
        {
            return iiatimelinePlayerBeginSeeking(pPlayer);
        }

        public bool TimelinePlayerSeeking(IntPtr pPlayer, int lSeekFrame)
        {
            // The frame index is passed as a signed 32-bit int. Range checking, if any, happens in
            // the native library.
            return iiatimelinePlayerSeeking(pPlayer, lSeekFrame);
        }

        public bool TimelinePlayerEndSeeking(IntPtr pPlayer)
        {
            return iiatimelinePlayerEndSeeking(pPlayer);
        }

        public bool TimelinePlayerSeek(IntPtr pPlayer, int lSeekFrame)
        {
            // This is a single call taking a frame index. It is separate from the begin, seeking
            // and end calls above.
            return iiatimelinePlayerSeek(pPlayer, lSeekFrame);
        }

        public bool TimelinePlayerPlay(IntPtr pPlayer)
        {
            return iiatimelinePlayerPlay(pPlayer);
        }

        public bool TimelinePlayerPause(IntPtr pPlayer)
        {
            return iiatimelinePlayerPause(pPlayer);
        }

        public bool TimelinePlayerStop(IntPtr pPlayer)
        {
            return iiatimelinePlayerStop(pPlayer);
        }

        public bool TimelinePlayerClose(IntPtr pPlayer)
        {
            // Close and delete are separate calls here. Closing does not release the player
            // handle.
            return iiatimelinePlayerClose(pPlayer);
        }

        public bool TimelineDeletePlayer(IntPtr pPlayer)
        {
            // Unlike TimelineDeleteStory, this delete returns the native bool result.
            return iiatimelineDeletePlayer(pPlayer);
        }

        public bool TimelineCreateThumbnail(IntPtr pIMediaContent, long llTimeMS, ref VideoResolution pThumbResolution, string pszFilePath)
        {
            // The resolution is passed by ref, so the native code may write it back. The method
            // returns true or false with no exception on failure.
            return iiatimelineCreateThumbnail(pIMediaContent, llTimeMS, ref pThumbResolution, pszFilePath);
        }

        #endregion
    }
}
