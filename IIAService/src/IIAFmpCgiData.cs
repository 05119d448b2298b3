namespace LorviZa.Service
{
	/// <summary>
	/// FMP設置情報データ構造体
	/// </summary>
	public class IIAFmpCgiData
	{
		/// <summary>
		/// データの種類
		/// </summary>
		public FmpCgiDataTypes DataType
		{
			// Defaults to FmpFileType_Geo, so a new instance is typed Geo until DataType is set.
			get { return _dataType; }
			set { _dataType = value; }
		}
		/// <summary>
		/// データのバイト配列
		/// </summary>
		public byte[] Data
		{
			// Starts null; readers must check before use, and the array is held by reference, not
			// copied.
			get { return _data; }
			set { _data = value; }
		}

		/// <summary>
		/// データの種類
		/// </summary>
		private FmpCgiDataTypes _dataType = FmpCgiDataTypes.FmpFileType_Geo;
		/// <summary>
		/// データのバイト配列
		/// </summary>
		private byte[] _data;
	}
}
