using System;
using System.Collections.Generic;

namespace LorviZa.Service
{
	/// <summary>
	/// IFmpDeviceのデータ構造体
	/// </summary>
	public class IIAFmpDevice
	{
		/// <summary>
		/// IFmpDeviceのポインタ
		/// </summary>
		public IntPtr IFmpDevice
		{
			// Starts as IntPtr.Zero; the setter does not check or release a previous handle.
			get { return _iFmpDevice; }
			set { _iFmpDevice = value; }
		}
		/// <summary>
		/// Read-only list of the device's outputs, always created empty and never null.
		/// </summary>
		public List<IIAFmpOutput> IFmpOutputList
		{
			get { return _fmpOutputs; }
		}
		/// <summary>
		/// ビジュアルデバイス情報
		/// </summary>
		public VisualDeviceInfo DeviceInfo
		{
			// DeviceInfo, RmiaModelInfo and RmiaFMPSetting have no initial value and keep their
			// type defaults until set.
			get { return _visualDeviceInfo; }
			set { _visualDeviceInfo = value; }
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
			// The property is named RmiaFMPSetting but backs the _rmiaPjSetting field.
			get { return _rmiaPjSetting; }
			set { _rmiaPjSetting = value; }
		}

		/// <summary>
		/// IFmpDeviceのポインタ
		/// </summary>
		private IntPtr _iFmpDevice = IntPtr.Zero;
		private List<IIAFmpOutput> _fmpOutputs = new List<IIAFmpOutput>();
		/// <summary>
		/// ビジュアルデバイス情報
		/// </summary>
		private VisualDeviceInfo _visualDeviceInfo;
		/// <summary>
		/// RMIAモデル情報
		/// </summary>
		private RmiaModelInfo _rmiaModelInfo;
		/// <summary>
		/// RMIA投影設定
		/// </summary>
		private RmiaPjSetting _rmiaPjSetting;
	}
}
