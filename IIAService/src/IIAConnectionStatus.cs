namespace LorviZa.Service
{
	/// <summary>
	/// IIAConnectionStatus
	/// </summary>
	public class IIAConnectionStatus
	{
		/// <summary>
		/// 接続状態(接続成功:RMIA_SUCCEEDED)
		/// </summary>
		public const uint CONNECTED = 0;
		/// <summary>
		/// 接続状態(切断済み)
		/// </summary>
		public const uint DISCONNECTED = 0xFFFF0001u;
		/// <summary>
		/// 接続状態(自己診断結果不整合)
		/// </summary>
		public const uint INCOMPATIBLE = 0xFFFF0002u;
		/// <summary>
		/// 接続状態(認証エラー)
		/// </summary>
		public const uint AUTHERROR = 0xFFFF0003u;
		/// <summary>
		/// 接続状態(サービスモード移行)
		/// </summary>
		public const uint SERVICE_MODE = 0xFFFF0004u;

		/// <summary>
		/// 本体バッテリの残容量(Fine)
		/// </summary>
		public const uint BUTTERY_FINE = 0;
		/// <summary>
		/// 本体バッテリの残容量(Low)
		/// </summary>
		public const uint BUTTERY_LOW = 1;

		/// <summary>
		/// 接続状態
		/// </summary>
		public uint ConnectStatus
		{
			// Stored as a raw uint with no check that it is one of the constants above.
			get { return _connectStatus; }
			set { _connectStatus = value; }
		}
		/// <summary>
		/// 本体バッテリの残容量
		/// </summary>
		public uint ButteryStatus
		{
			get { return _butteryStatus; }
			set { _butteryStatus = value; }
		}

		/// <summary>
		/// 接続状態
		/// </summary>
		private uint _connectStatus;
		/// <summary>
		/// 本体バッテリの残容量
		/// </summary>
		private uint _butteryStatus;
	}
}
