/*
 * Wraps one native content player from the video render library. The constructor loads the library
 * and keeps its handle, and Initialize creates the player and sets its render parameters. Every
 * later call forwards that library handle and the player handle to the native side. Texture
 * senders are registered with the player and mirrored in a local list, so unregistering only
 * reaches senders known here. Calls need the order: construct, Initialize, OpenContent, playback
 * controls, then Dispose last, because Dispose closes and releases the player before finishing the
 * library.
 */
using System;
using System.Collections.Generic;

namespace LorviZa.Service
{
	public class ContentInfoPlayService
	{
		private IIAVideoRenderNative _videoRenderNative;
		private IntPtr _videoRenderHandle;

		private IntPtr _iContentPlayer;

		/// <summary>
		/// Holds every sender passed to RegistTexture, duplicates included. It is created lazily on
		/// the first registration and stays null until then.
		/// </summary>
		private List<IntPtr> _iTextureSenderList;

		/// <summary>
		/// Filled by OpenContent from the native player and returned by GetDuration; it keeps its
		/// default value until content is opened.
		/// </summary>
		private AvDuration _avDuration;
		private CmsMiddleContentInfo _middlecontentInfo;
		private AvPlayVideoParam _videoParam;
		private AudioFormat _audioFormat;

		public ContentInfoPlayService()
		{
			_videoRenderNative = new IIAVideoRenderNative();
			_videoRenderHandle = _videoRenderNative.InitLibrary();
		}

		#region [IContentPlayer連携用メソッド]

		public void Initialize(uint dwVideoWindowNum, AvPlayVideoParam videoParam, AudioFormat audioFormat)
		{
			_videoParam = videoParam;
			_audioFormat = audioFormat;
			// Every later call uses the player handle created here, so Initialize has to run
			// before registering textures or opening content.
			_iContentPlayer = _videoRenderNative.CreateContentPlayer(_videoRenderHandle);
			_videoRenderNative.ContentPlayer_SetRenderParam(_videoRenderHandle, _iContentPlayer, dwVideoWindowNum, ref videoParam, ref audioFormat);
		}

		public void RegistTexture(IntPtr ITextureSender)
		{
			if (_iTextureSenderList == null)
			{
				_iTextureSenderList = new List<IntPtr>();
			}
			_iTextureSenderList.Add(ITextureSender);
			_videoRenderNative.ContentPlayer_RegistTextureSender(_videoRenderHandle, _iContentPlayer, ITextureSender);
		}

		public void UnRegistTexture(IntPtr ITextureSender)
		{
			// The local list is checked first, so a sender that was never registered, or an
			// unregister before any registration, is ignored without a native call. List.Remove
			// drops one occurrence, so a sender registered twice needs two unregister calls.
			if (_iTextureSenderList != null && _iTextureSenderList.Contains(ITextureSender))
			{
				_iTextureSenderList.Remove(ITextureSender);
				_videoRenderNative.ContentPlayer_UnRegistTextureSender(_videoRenderHandle, _iContentPlayer, ITextureSender);
			}
		}

		public void OpenContent(CmsMiddleContentInfo middleContentInfo)
		{
			_middlecontentInfo = middleContentInfo;
			_videoRenderNative.ContentPlayer_Open(_videoRenderHandle, _iContentPlayer, ref middleContentInfo);
			// The duration is read straight after opening, so the cached value describes the
			// content just opened.
			_videoRenderNative.ContentPlayer_GetFileDuation(_videoRenderHandle, _iContentPlayer, ref _avDuration);
		}
		private AvDuration GetDuration()
		{
			return _avDuration;
		}

		public void Play()
		{
			_videoRenderNative.ContentPlayer_Play(_videoRenderHandle, _iContentPlayer);
		}

		public void Pause()
		{
			_videoRenderNative.ContentPlayer_Pause(_videoRenderHandle, _iContentPlayer);
		}

		public void StopContent()
		{
			_videoRenderNative.ContentPlayer_Stop(_videoRenderHandle, _iContentPlayer);
		}

		public void SeekContent(AvTimeStamp timeStamp)
		{
			_videoRenderNative.ContentPlayer_Seek(_videoRenderHandle, _iContentPlayer, ref timeStamp);
		}

		public AvTimeStamp GetCurDataTime()
		{
			AvTimeStamp dataTime = new AvTimeStamp(), timeStamp = new AvTimeStamp();
			// One native call fills both the data time and the time stamp; this method keeps the
			// data time and GetCurTimeStamp keeps the other.
			_videoRenderNative.ContentPlayer_GetCurTime(_videoRenderHandle, _iContentPlayer, ref dataTime, ref timeStamp);
			return dataTime;
		}

		public AvTimeStamp GetCurTimeStamp()
		{
			AvTimeStamp dataTime = new AvTimeStamp(), timeStamp = new AvTimeStamp();
			_videoRenderNative.ContentPlayer_GetCurTime(_videoRenderHandle, _iContentPlayer, ref dataTime, ref timeStamp);
			return timeStamp;
		}

		public void Dispose()
		{
			// The player is closed before it is released, and the library is finished only after
			// that. Afterwards _videoRenderNative is null, so any further call on this object
			// throws NullReferenceException.
			_videoRenderNative.ContentPlayer_Close(_videoRenderHandle, _iContentPlayer);
			_videoRenderNative.ReleaseContentPlayer(_videoRenderHandle, _iContentPlayer);
			_iContentPlayer = IntPtr.Zero;

			_videoRenderNative.FinishLibrary(_videoRenderHandle);
			_videoRenderNative = null;
		}

		#endregion
	}
}
