using System.Collections.Generic;

namespace LorviZa.Service
{
	/// <summary>
	/// LedMark認識用の再キャリブレーションに必要な情報をまとめた構造体
	/// </summary>
	public class IIARecalibLedMarkInfo
	{
		/// <summary>
		/// カメラのポインタ
		/// </summary>
		public IIACamObject CamObject
		{
			// A new camera object and LED hub object are created with each instance.
			get { return _CamObject; }
			set { _CamObject = value; }
		}
		/// <summary>
		/// 初回撮影マーカ集
		/// </summary>
		public List<RmiaLedMark> InitialLedMarkList
		{
			// The initial and recalibration marker lists are separate, read-only, and never null;
			// nothing here checks that their lengths match.
			get { return _InitialLedMarkList; }
		}
		/// <summary>
		/// 再キャリブ撮影マーカ集
		/// </summary>
		public List<RmiaLedMark> RecalibLedMarkList
		{
			get { return _RecalibLedMarkList; }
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
		/// <summary>
		/// 再キャリブ撮影マーカ集
		/// </summary>
		private List<RmiaLedMark> _RecalibLedMarkList = new List<RmiaLedMark>();
	}
}
