using System;
using System.Collections.Generic;

namespace LorviZa.Service
{
	/// <summary>
	/// IIAFmpVirtualのデータ構造体
	/// </summary>
	public class IIAFmpVirtual
	{
		/// <summary>
		/// IIAFmpVirtualのポインタ
		/// </summary>
		public IntPtr IFmpVirtual
		{
			// Starts as IntPtr.Zero; the setter does not release a previous handle.
			get { return _iFmpVirtual; }
			set { _iFmpVirtual = value; }
		}
		/// <summary>
		/// Read-only list of virtual outputs, always created empty and never null.
		/// </summary>
		public List<IIAFmpVirtualOutput> IFmpVirtualOutputList
		{
			get { return _iFmpVirtualOutputList; }
		}
		/// <summary>
		/// ビジュアルバーチャルデバイス情報
		/// </summary>
		public VisualDeviceInfo DeviceInfo
		{
			// DeviceInfo, RmiaModelInfo and RmiaFMPSetting have no initial value and keep their
			// type defaults until set.
			get { return _deviceInfo; }
			set { _deviceInfo = value; }
		}
		/// <summary>
		/// RMIAモデル情報
		/// </summary>
		public RmiaModelInfo RmiaModelInfo
		{
			get { return _rmiaModelInfo; }
			set { _rmiaModelInfo = value; }
		}
		/// <summary>
		/// RMIA投影設定
		/// </summary>
		public RmiaPjSetting RmiaFMPSetting
		{
			get { return _rmiaFMPSetting; }
			set { _rmiaFMPSetting = value; }
		}

		/// <summary>
		/// IIAFmpVirtualのポインタ
		/// </summary>
		private IntPtr _iFmpVirtual = IntPtr.Zero;
		private List<IIAFmpVirtualOutput> _iFmpVirtualOutputList = new List<IIAFmpVirtualOutput>();
		/// <summary>
		/// ビジュアルバーチャルデバイス情報
		/// </summary>
		private VisualDeviceInfo _deviceInfo;
		/// <summary>
		/// RMIAモデル情報
		/// </summary>
		private RmiaModelInfo _rmiaModelInfo;
		/// <summary>
		/// RMIA投影設定
		/// </summary>
		private RmiaPjSetting _rmiaFMPSetting;
	}
}
