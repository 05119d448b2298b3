/*
 * Wraps one native schedule player from the render library and mirrors the day player wrapper call
 * for call. The constructor starts the library, Initialize creates the player and applies the
 * window count and audio and video parameters, and the remaining methods forward to the library
 * with the library handle and player handle. The expected order is Initialize, RegistTexture,
 * OpenSchedule, then Play, Pause, SeekSchedule or StopSchedule, and finally Dispose. Registered
 * texture senders are mirrored in a local list, which gates unregistration. The schedule's total
 * duration is cached when it is opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorviZa.Service
{
    public class SchedulePlayService
    {
        private IIAVideoRenderNative _videoRenderNative = null;
        /// <summary>
        /// 渲染库句柄
        /// </summary>
        private IntPtr _videoRenderHandle = IntPtr.Zero;

        private IntPtr _iSchedulePlayer = IntPtr.Zero;
        /// <summary>
        /// 日程资料
        /// </summary>
        private IntPtr _iScheduleInfo = IntPtr.Zero;

        /// <summary>
        /// 渲染目标
        /// </summary>
        private List<IntPtr> _iTextureSenderList = null;
        /// <summary>
        /// 文件总时长
        /// </summary>
        private AvDuration _avDuration;

        private IntPtr ISchedleInfo;

        /// <summary>
        /// VideoParam
        /// </summary>
        private AvPlayVideoParam _videoParam;
        /// <summary>
        /// AudioParam
        /// </summary>
        private AudioFormat _audioFormat;


        /// <summary>
        /// Only the library is started here. The schedule player handle stays IntPtr.Zero until
        /// Initialize creates it.
        /// </summary>
        public SchedulePlayService()
        {
            this._videoRenderNative = new IIAVideoRenderNative();
            this._videoRenderHandle = this._videoRenderNative.InitLibrary();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="dwVideoWindowNum"></param>
        /// <param name="videoParam"></param>
        /// <param name="audioFormat"></param>
        public void Initialize(uint dwVideoWindowNum, AvPlayVideoParam videoParam, AudioFormat audioFormat)
        {
            this._videoParam = videoParam;
            this._audioFormat = audioFormat;
            // Every later player call uses the handle created here, so calls made before
            // Initialize pass a zero player handle.
            this._iSchedulePlayer = this._videoRenderNative.CreateSchedulePlayer(this._videoRenderHandle);
            this._videoRenderNative.SchedulePlayer_SetRenderParam(this._videoRenderHandle, this._iSchedulePlayer, dwVideoWindowNum, ref videoParam, ref audioFormat);
        }


        /// <summary>
        /// 渲染目标
        /// </summary>
        /// <param name="ITextureSender"></param>
        public void RegistTexture(IntPtr ITextureSender)
        {
            // The list is created on first use. Duplicates are neither checked nor rejected, so
            // each call adds an entry and forwards the registration.
            if (this._iTextureSenderList == null)
                this._iTextureSenderList = new List<IntPtr>();

            this._iTextureSenderList.Add(ITextureSender);
            this._videoRenderNative.SchedulePlayer_RegistTextureSender(this._videoRenderHandle, this._iSchedulePlayer, ITextureSender);
        }

        public void UnRegistTexture(IntPtr ITextureSender)
        {
            // The check keeps unknown senders from reaching the library. Since Remove takes out
            // one matching entry, a sender added twice is still listed after one unregister call.
            if (this._iTextureSenderList != null && this._iTextureSenderList.Contains(ITextureSender))
            {
                this._iTextureSenderList.Remove(ITextureSender);
                this._videoRenderNative.SchedulePlayer_UnRegistTextureSender(this._videoRenderHandle, this._iSchedulePlayer, ITextureSender);
            }
        }
        /// <summary>
        /// 打开日程资料
        /// </summary>
        /// <param name="IScheduleInfo"></param>
        public void OpenSchedule(IntPtr IScheduleInfo)
        {
            this._iScheduleInfo = IScheduleInfo;
            this._videoRenderNative.SchedulePlayer_Open(this._videoRenderHandle, this._iSchedulePlayer, IScheduleInfo);
            // The duration is fetched immediately after opening and stored in _avDuration for
            // GetDuration. Before the first OpenSchedule it holds the default value, and each
            // later open overwrites it.
            this._videoRenderNative.SchedulePlayer_GetFileDuation(this._videoRenderHandle, this._iSchedulePlayer, ref this._avDuration);
        }
        /// <summary>
        /// 获取文件时间总长度
        /// </summary>
        /// <returns></returns>
        private AvDuration GetDuration()
        {
            return this._avDuration;
        }
        /// <summary>
        /// 播放
        /// </summary>
        public void Play()
        {
            this._videoRenderNative.SchedulePlayer_Play(this._videoRenderHandle, this._iSchedulePlayer);
        }

        /// <summary>
        /// 暂停
        /// </summary>
        public void Pause()
        {
            this._videoRenderNative.SchedulePlayer_Pause(this._videoRenderHandle, this._iSchedulePlayer);
        }

        /// <summary>
        /// 停止播放
        /// </summary>
        public void StopSchedule()
        {
            this._videoRenderNative.SchedulePlayer_Stop(this._videoRenderHandle, this._iSchedulePlayer);
        }

        public void SeekSchedule(AvTimeStamp timeStamp)
        {
            this._videoRenderNative.SchedulePlayer_Seek(this._videoRenderHandle, this._iSchedulePlayer, ref timeStamp);
        }

        /// <summary>
        /// 获取同步后时间戳
        /// </summary>
        /// <returns></returns>
        public AvTimeStamp GetCurDataTime()
        {
            AvTimeStamp videoTimeStamp = new AvTimeStamp();
            AvTimeStamp audioTimeStamp = new AvTimeStamp();
            // The library fills audio then video in this single call. GetCurDataTime returns the
            // audio timestamp as the synchronized time, and GetCurTimeStamp returns the video
            // timestamp from the same call.
            this._videoRenderNative.SchedulePlayer_GetCurTime(this._videoRenderHandle, this._iSchedulePlayer, ref audioTimeStamp, ref videoTimeStamp);
            return audioTimeStamp;
        }

        /// <summary>
        /// 获取视频时间戳
        /// </summary>
        /// <returns></returns>
        public AvTimeStamp GetCurTimeStamp()
        {
            AvTimeStamp videoTimeStamp = new AvTimeStamp();
            AvTimeStamp audioTimeStamp = new AvTimeStamp();
            this._videoRenderNative.SchedulePlayer_GetCurTime(this._videoRenderHandle, this._iSchedulePlayer, ref audioTimeStamp, ref videoTimeStamp);
            return videoTimeStamp;
        }



        /// <summary>
        /// 释放对象
        /// </summary>
        public void Dispose()
        {
            // Closing and releasing the player come before FinishLibrary, because both still pass
            // the library handle. The player handle is zeroed once it is released.
            _videoRenderNative.SchedulePlayer_Close(this._videoRenderHandle, this._iSchedulePlayer);
            this._videoRenderNative.ReleaseSchedulePlayer(this._videoRenderHandle, this._iSchedulePlayer);
            this._iSchedulePlayer = IntPtr.Zero;
            this._videoRenderNative.FinishLibrary(this._videoRenderHandle);
            // Clearing the wrapper makes any later call on this object, including another Dispose,
            // throw NullReferenceException.
            _videoRenderNative = null;
        }
    }
}
