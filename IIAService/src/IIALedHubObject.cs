namespace LorviZa.Service
{
	/// <summary>
	/// LEDハブのデータ構造体
	/// </summary>
	public class IIALedHubObject
	{
		/// <summary>
		/// LEDハブのデバイス接続時のデータ構造体
		/// </summary>
		public IIALedHubDevice LedHubDevice
		{
			// Both the device and virtual holders are created up front, so either one can be used
			// without a null check.
			get { return _ledHubDevice; }
			set { _ledHubDevice = value; }
		}
		/// <summary>
		/// LEDハブのバーチャルデバイス時のデータ構造体
		/// </summary>
		public IIALedHubVirtual LedHubVirtual
		{
			get { return _ledHubVirtual; }
			set { _ledHubVirtual = value; }
		}

		/// <summary>
		/// LEDハブのデバイス接続時のデータ構造体
		/// </summary>
		private IIALedHubDevice _ledHubDevice = new IIALedHubDevice();
		/// <summary>
		/// LEDハブのバーチャルデバイス時のデータ構造体
		/// </summary>
		private IIALedHubVirtual _ledHubVirtual = new IIALedHubVirtual();
	}
}
