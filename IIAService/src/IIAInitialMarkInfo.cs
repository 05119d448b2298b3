using System;
using System.Collections.Generic;

namespace LorviZa.Service
{
	/// <summary>
	/// 初回撮影時の情報をまとめた構造体
	/// </summary>
	public class IIAInitialMarkInfo
	{
		/// <summary>
		/// カメラのポインタ
		/// </summary>
		public IIACamObject CamObject
		{
			// A new IIACamObject is created with each instance, so it is non-null by default.
			get { return _CamObject; }
			set { _CamObject = value; }
		}
		/// <summary>
		/// 初回撮影マーカ集
		/// </summary>
		public List<RmiaPosition2D> InitialMarkList
		{
			// Read-only list of the initial 2D marker positions, filled in place.
			get { return _InitialMarkList; }
		}
		/// <summary>
		/// 初回撮影際の静止画のポインタ
		/// </summary>
		public IntPtr IVideoFrame_Initial
		{
			// Starts as IntPtr.Zero until a frame is captured; the setter does not release an
			// earlier frame.
			get { return _IVideoFrame_Initial; }
			set { _IVideoFrame_Initial = value; }
		}

		/// <summary>
		/// カメラのポインタ
		/// </summary>
		private IIACamObject _CamObject = new IIACamObject();
		/// <summary>
		/// 初回撮影マーカ集
		/// </summary>
		private List<RmiaPosition2D> _InitialMarkList = new List<RmiaPosition2D>();
		/// <summary>
		/// 初回撮影際の静止画のポインタ
		/// </summary>
		private IntPtr _IVideoFrame_Initial = IntPtr.Zero;
	}
}
