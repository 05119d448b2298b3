/*
 * Wraps one native playlist player from the video render library, in the same shape as the
 * single-content player service. The constructor loads the library, Initialize creates the player
 * and sets its render parameters, and OpenContent hands it a native play info pointer. Playback,
 * seek and time queries then forward the library and player handles. Texture senders are mirrored
 * in a local list, so only known senders are unregistered. Dispose closes and releases the player
 * and then finishes the library, so it has to be the last call.
 */
using System;
using System.Collections.Generic;

namespace LorviZa.Service
{
	public class PlayInfoPlayService
	{
		private IIAVideoRenderNative _videoRenderNative;
		private IntPtr _videoRenderHandle;

		private IntPtr _iPlaylistPlayer;

		private IntPtr _iPlayInfo;

		/// <summary>
		/// Created lazily on the first RegistTexture and keeps duplicates, so each registration of
		/// the same pointer needs its own unregister.
		/// </summary>
		private List<IntPtr> _iTextureSenderList;

		/// <summary>
		/// Cached by OpenContent right after opening and returned by GetDuration; it holds its
		/// default value until a playlist is opened.
		/// </summary>
		private AvDuration _avDuration;
		private AvPlayVideoParam _videoParam;
		private AudioFormat _audioFormat;

		public PlayInfoPlayService()
		{
			_videoRenderNative = new IIAVideoRenderNative();
			_videoRenderHandle = _videoRenderNative.InitLibrary();
		}

		#region [IPlaylistPlayer連携用メソッド]

		public void Initialize(uint dwVideoWindowNum, AvPlayVideoParam videoParam, AudioFormat audioFormat)
		{
			_videoParam = videoParam;
			_audioFormat = audioFormat;
			// Every later call uses this player handle, so Initialize must run before registering
			// textures or opening a playlist.
			_iPlaylistPlayer = _videoRenderNative.CreatePlaylistPlayer(_videoRenderHandle);
			_videoRenderNative.PlaylistPlayer_SetRenderParam(_videoRenderHandle, _iPlaylistPlayer, dwVideoWindowNum, ref videoParam, ref audioFormat);
		}

		public void RegistTexture(IntPtr ITextureSender)
		{
			if (_iTextureSenderList == null)
			{
				_iTextureSenderList = new List<IntPtr>();
			}
			_iTextureSenderList.Add(ITextureSender);
			_videoRenderNative.PlaylistPlayer_RegistTextureSender(_videoRenderHandle, _iPlaylistPlayer, ITextureSender);
		}

		public void UnRegistTexture(IntPtr ITextureSender)
		{
			// Senders that are not in the local list, or any sender before the first registration,
			// are skipped without calling the native side.
			if (_iTextureSenderList != null && _iTextureSenderList.Contains(ITextureSender))
			{
				_iTextureSenderList.Remove(ITextureSender);
				_videoRenderNative.PlaylistPlayer_UnRegistTextureSender(_videoRenderHandle, _iPlaylistPlayer, ITextureSender);
			}
		}

		public void OpenContent(IntPtr IPlayInfo)
		{
			_iPlayInfo = IPlayInfo;
			_videoRenderNative.PlaylistPlayer_Open(_videoRenderHandle, _iPlaylistPlayer, IPlayInfo);
			// The duration is queried immediately after opening, so it belongs to the play info
			// just passed in, which is also kept in _iPlayInfo.
			_videoRenderNative.PlaylistPlayer_GetFileDuation(_videoRenderHandle, _iPlaylistPlayer, ref _avDuration);
		}
		private AvDuration GetDuration()
		{
			return _avDuration;
		}

		public void Play()
		{
			_videoRenderNative.PlaylistPlayer_Play(_videoRenderHandle, _iPlaylistPlayer);
		}

		public void Pause()
		{
			_videoRenderNative.PlaylistPlayer_Pause(_videoRenderHandle, _iPlaylistPlayer);
		}

		public void StopContent()
		{
			_videoRenderNative.PlaylistPlayer_Stop(_videoRenderHandle, _iPlaylistPlayer);
		}

		public void SeekContent(AvTimeStamp timeStamp)
		{
			_videoRenderNative.PlaylistPlayer_Seek(_videoRenderHandle, _iPlaylistPlayer, ref timeStamp);
		}

		public AvTimeStamp GetCurDataTime()
		{
			AvTimeStamp dataTime = new AvTimeStamp(), timeStamp = new AvTimeStamp();
			// A single native call fills both values; GetCurDataTime returns the data time and
			// GetCurTimeStamp returns the time stamp.
			_videoRenderNative.PlaylistPlayer_GetCurTime(_videoRenderHandle, _iPlaylistPlayer, ref dataTime, ref timeStamp);
			return dataTime;
		}

		public AvTimeStamp GetCurTimeStamp()
		{
			AvTimeStamp dataTime = new AvTimeStamp(), timeStamp = new AvTimeStamp();
			_videoRenderNative.PlaylistPlayer_GetCurTime(_videoRenderHandle, _iPlaylistPlayer, ref dataTime, ref timeStamp);
			return timeStamp;
		}

		public void Dispose()
		{
			// The player is closed, released and zeroed before the library is finished. The
			// wrapper is then set to null, so any later call on this object throws
			// NullReferenceException.
			_videoRenderNative.PlaylistPlayer_Close(_videoRenderHandle, _iPlaylistPlayer);
			_videoRenderNative.ReleasePlaylistPlayer(_videoRenderHandle, _iPlaylistPlayer);
			_iPlaylistPlayer = IntPtr.Zero;

			_videoRenderNative.FinishLibrary(_videoRenderHandle);
			_videoRenderNative = null;
		}

		#endregion
	}
}
