using System;
using System.Collections.Generic;

namespace LorviZa.Service
{
	/// <summary>
	/// IIALedHubDeviceのデータ構造体
	/// </summary>
	public class IIALedHubDevice
	{
		/// <summary>
		/// LEDハブのポインタ
		/// </summary>
		public IntPtr ILedHub
		{
			// Starts as IntPtr.Zero; the setter does not release a previous handle.
			get { return _iLedHub; }
			set { _iLedHub = value; }
		}
		/// <summary>
		/// LEDハブの接続情報
		/// </summary>
		public LedConnectParam ConnectParam
		{
			get { return _connectParam; }
			set { _connectParam = value; }
		}
		/// <summary>
		/// LEDハブのピンの個数
		/// </summary>
		public int LedPinNum
		{
			// LedPinNum is set separately from the LedPin list, and nothing here keeps the two
			// counts equal.
			get { return _ledPinNum; }
			set { _ledPinNum = value; }
		}
		/// <summary>
		/// LEDハブピンの集
		/// </summary>
		public List<IIALedPin> LedPin
		{
			// Read-only list, created empty and never null.
			get { return _ledPin; }
		}

		/// <summary>
		/// LEDハブのポインタ
		/// </summary>
		private IntPtr _iLedHub = IntPtr.Zero;
		/// <summary>
		/// LEDハブの接続情報
		/// </summary>
		private LedConnectParam _connectParam;
		/// <summary>
		/// LEDハブのピンの個数
		/// </summary>
		private int _ledPinNum;
		/// <summary>
		/// LEDハブピンの集
		/// </summary>
		private List<IIALedPin> _ledPin = new List<IIALedPin>();
	}
}
