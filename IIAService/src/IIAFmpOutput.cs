using System;

namespace LorviZa.Service
{
	/// <summary>
	/// IFmpOutputのデータ構造体
	/// </summary>
	public class IIAFmpOutput
	{
		/// <summary>
		/// IFmpOutputのポインタ
		/// </summary>
		public IntPtr IFmpOutput
		{
			// Starts as IntPtr.Zero; the setter does not release a previous handle.
			get { return _iFmpOutput; }
			set { _iFmpOutput = value; }
		}
		/// <summary>
		/// ビジュアルデバイス情報
		/// </summary>
		public VisualDeviceInfo DeviceInfo
		{
			get { return _deviceInfo; }
			set { _deviceInfo = value; }
		}
		/// <summary>
		/// 投影デバイス構造体
		/// </summary>
		public IIAPjDevice IIAPjDevice
		{
			// A new IIAPjDevice is created with each instance, so it is non-null unless a caller
			// sets null.
			get { return _iIAPjDevice; }
			set { _iIAPjDevice = value; }
		}

		/// <summary>
		/// IFmpOutputのポインタ
		/// </summary>
		private IntPtr _iFmpOutput = IntPtr.Zero;
		/// <summary>
		/// ビジュアルデバイス情報
		/// </summary>
		private VisualDeviceInfo _deviceInfo;
		/// <summary>
		/// 投影デバイス構造体
		/// </summary>
		private IIAPjDevice _iIAPjDevice = new IIAPjDevice();
	}
}
