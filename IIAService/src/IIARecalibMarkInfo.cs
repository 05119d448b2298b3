using System;
using System.Collections.Generic;

namespace LorviZa.Service
{
	/// <summary>
	/// 再キャリブレーションに必要な情報をまとめた構造体
	/// </summary>
	public class IIARecalibMarkInfo
	{
		/// <summary>
		/// カメラのポインタ
		/// </summary>
		public IIACamObject CamObject
		{
			// A new IIACamObject is created with each instance.
			get { return _CamObject; }
			set { _CamObject = value; }
		}
		/// <summary>
		/// 初回撮影マーカ集
		/// </summary>
		public List<RmiaPosition2D> InitialMarkList
		{
			// The initial and recalibration marker lists are separate and never null; nothing here
			// pairs them or checks that their counts match.
			get { return _InitialMarkList; }
		}
		/// <summary>
		/// 初回撮影際の静止画のポインタ
		/// </summary>
		public IntPtr IVideoFrame_Initial
		{
			// Both frame pointers start as IntPtr.Zero and are overwritten without releasing the
			// previous frame.
			get { return _IVideoFrame_Initial; }
			set { _IVideoFrame_Initial = value; }
		}
		/// <summary>
		/// 再キャリブ撮影マーカ集
		/// </summary>
		public List<RmiaPosition2D> RecalibMarkList
		{
			get { return _RecalibMarkList; }
		}
		/// <summary>
		/// 再キャリブ撮影際の静止画のポインタ
		/// </summary>
		public IntPtr IVideoFrame_Recalib
		{
			get { return _IVideoFrame_Recalib; }
			set { _IVideoFrame_Recalib = value; }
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
		/// <summary>
		/// 再キャリブ撮影マーカ集
		/// </summary>
		private List<RmiaPosition2D> _RecalibMarkList = new List<RmiaPosition2D>();
		/// <summary>
		/// 再キャリブ撮影際の静止画のポインタ
		/// </summary>
		private IntPtr _IVideoFrame_Recalib = IntPtr.Zero;
	}
}
