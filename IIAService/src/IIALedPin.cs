namespace LorviZa.Service
{
	/// <summary>
	/// LEDハブのピン情報を格納する構造体
	/// </summary>
	public class IIALedPin
	{
		/// <summary>
		/// LEDハブのピンの状態
		/// </summary>
		public LedPinStatusTypes PinStatus
		{
			// No default is set, so the status is the enum's zero value.
			get { return _pinStatus; }
			set { _pinStatus = value; }
		}

		/// <summary>
		/// LEDハブのピンの状態
		/// </summary>
		private LedPinStatusTypes _pinStatus;
	}
}
