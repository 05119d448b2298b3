using System.Collections.Generic;

namespace LorviZa.Service
{
	/// <summary>
	/// バーチャルデバイス時のIIALedHubのデータ構造体
	/// </summary>
	public class IIALedHubVirtual
	{
		/// <summary>
		/// LEDハブのピンの個数
		/// </summary>
		public int LedPinNum
		{
			// This count is not tied to LedPin.Count; nothing here keeps the two equal.
			get { return _ledPinNum; }
			set { _ledPinNum = value; }
		}
		/// <summary>
		/// LEDハブピンの集
		/// </summary>
		public List<IIALedPin> LedPin
		{
			get { return _ledPin; }
		}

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
