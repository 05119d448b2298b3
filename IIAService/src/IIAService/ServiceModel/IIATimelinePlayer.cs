/*
 * Wraps a native timeline player and tracks whether it has been opened. Open and OpenOnlinePlayer
 * set the codec config from isHardwareCodec, mark the player open and call a native open with the
 * story's pointer. While the player is not open, Play, Pause, Stop and the seek methods return
 * true without calling native code, and Close calls native close once per open. Dispose deletes
 * the native player regardless of isOpen.
 */
using IIAService.Service;
using LorviZa.Service;
using System;

namespace IIAService.ServiceModel
{
    public class IIATimelinePlayer : IIATimelineBase
    {
        bool isOpen = false;
        public IIATimelinePlayer(Native.IIATimelineNative iIATimelineNative, IntPtr cIntPtr)
            : base(iIATimelineNative, cIntPtr) { }

        public void Dispose()
        {
            if(this.TimelineNative != null)
            {
                this.TimelineNative.TimelineDeletePlayer(this.CIntPtr);
            }
        }

        public Int64 GetDurationFrame()
        {
            // Neither frame query checks isOpen; both always call native code.
            return this.TimelineNative.TimelinePlayerGetDurationFrame(this.CIntPtr);
        }

        public Int64 GetCurrentFrame()
        {
            return this.TimelineNative.TimelinePlayerGetCurFrame(this.CIntPtr);
        }

        public void SetCodecConfig(uint dwVideoDecoderMode, uint dwVideoEncoderMode)
        {
            this.TimelineNative.SetCodecConfig(dwVideoDecoderMode, dwVideoEncoderMode);
        }

        public uint GetdwStatus()
        {
            return this.TimelineNative.TimelinePlayerGetdwStatus(this.CIntPtr);
        }

        /// <summary>
        /// The int results of AddOutput and Remove are returned from the native calls unchanged.
        /// </summary>
        public int AddOutput(IntPtr pIAvDataInput)
        {
            return this.TimelineNative.TimelinePlayerAddOutput(this.CIntPtr,pIAvDataInput);
        }

        public int Remove(IntPtr pIAvDataInput)
        {
            return this.TimelineNative.TimelinePlayerRemoveOutput(this.CIntPtr, pIAvDataInput);
        }

        public bool Open(IntPtr windowHandle,
            VideoFormat videoFormat, AudioFormat audioFormat,
            IIATimelineStory iATimelineStory, bool isHardwareCodec)
        {
            // The codec config is set before the native open, which is where it takes effect.
            uint dwVideoDecoderMode = isHardwareCodec ? 4u : 0u;
            uint dwVideoEncoderMode = isHardwareCodec ? 2u : 0u;
            this.TimelineNative.SetCodecConfig(dwVideoDecoderMode, dwVideoEncoderMode);
            // isOpen becomes true before the native result is known, so it stays true even when
            // the open returns false.
            isOpen = true;
            return TimelineNative.TimelinePlayerOpen(
                   this.CIntPtr,
                   windowHandle,
                   videoFormat,
                   audioFormat,
                   iATimelineStory.CIntPtr);
        }

        public bool OpenOnlinePlayer(IntPtr windowHandle,
            VideoFormat videoFormat, AudioFormat audioFormat,
            IIATimelineStory iATimelineStory, bool isHardwareCodec)
        {
            // ビデオデコーダコンフィグの再設定、プレイヤオープンで反映
            uint dwVideoDecoderMode = isHardwareCodec ? 4u : 0u;
            uint dwVideoEncoderMode = isHardwareCodec ? 2u : 0u;
            this.TimelineNative.SetCodecConfig(dwVideoDecoderMode, dwVideoEncoderMode);
            isOpen = true;
            // Differs from Open only in calling the loop player open function.
            return TimelineNative.TimelineLoopPlayerOpen(
                   this.CIntPtr,
                   windowHandle,
                   videoFormat,
                   audioFormat,
                   iATimelineStory.CIntPtr);
        }

        /// <summary>
        /// ループ再生モード
        /// </summary>
        /// <param name="isLoopMode"></param>
        public bool SetLoopMode(bool isLoopMode)
        {
            return TimelineNative.TimelineSetLoopMode(this.CIntPtr, isLoopMode);
        }

        public bool Close()
        {
            // A Close without an open, or a second Close, returns true without a native call.
            if (isOpen)
            {
                isOpen = false;
                return TimelineNative.TimelinePlayerClose(this.CIntPtr);
            }
            return true;
        }

        public bool Play()
        {
            // Returning true when not open means callers can't tell a skipped call from a
            // successful one.
            if (!isOpen)
                return true;
            return this.TimelineNative.TimelinePlayerPlay(this.CIntPtr);
        }

        public bool Pause()
        {
            if (!isOpen)
                return true;
            return this.TimelineNative.TimelinePlayerPause(this.CIntPtr);
        }

        public bool Stop()
        {
            if (!isOpen)
                return true;
            return this.TimelineNative.TimelinePlayerStop(this.CIntPtr);
        }

        public bool Seek(int frame)
        {
            if (!isOpen)
                return true;
            // The frame is passed as is; no range check happens here.
            return TimelineNative.TimelinePlayerSeek(this.CIntPtr, frame);
        }

        public bool Seeking(int frame)
        {
            if (!isOpen)
                return true;
            return this.TimelineNative.TimelinePlayerSeeking(this.CIntPtr, frame);
        }

        public bool BeginSeeking()
        {
            if (!isOpen)
                return true;
            return this.TimelineNative.TimelinePlayerBeginSeeking(this.CIntPtr);
        }

        public bool EndSeeking()
        {
            if (!isOpen)
                return true;
            return this.TimelineNative.TimelinePlayerEndSeeking(this.CIntPtr);
        }
    }
}
