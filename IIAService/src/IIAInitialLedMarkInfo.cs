using System.Collections.Generic;

namespace LorviZa.Service
{
	/// <summary>
	/// LedMarkの撮影に必要な情報をまとめた構造体
	/// </summary>
	public class IIAInitialLedMarkInfo
	{
		/// <summary>
		/// カメラのポインタ
		/// </summary>
		public IIACamObject CamObject
		{
			// A new camera object and LED hub object are created with each instance, so both are
			// non-null by default.
			get { return _CamObject; }
			set { _CamObject = value; }
		}
		/// <summary>
		/// 初回撮影マーカ集
		/// </summary>
		public List<RmiaLedMark> InitialLedMarkList
		{
			// Read-only list of the initial LED markers, created empty.
			get { return _InitialLedMarkList; }
		}
		/// <summary>
		/// LEDハブのポインタ
		/// </summary>
		public IIALedHubObject LedHubObject
		{
			get { return _LedHubObject; }
			set { _LedHubObject = value; }
		}

		/// <summary>
		/// カメラのポインタ
		/// </summary>
		private IIACamObject _CamObject = new IIACamObject();
		/// <summary>
		/// LEDハブのポインタ
		/// </summary>
		private IIALedHubObject _LedHubObject = new IIALedHubObject();
		/// <summary>
		/// 初回撮影マーカ集
		/// </summary>
		private List<RmiaLedMark> _InitialLedMarkList = new List<RmiaLedMark>();
	}
}
