namespace LorviZa.Service
{
	/// <summary>
	/// FMPパターン_SLPC/LLPC制御点情報構造体
	/// </summary>
	public class IIAFmpCornerPointInfo
	{
		/// <summary>
		/// コーナーポイントの種類
		/// </summary>
		public CornerPointTypes CornerType
		{
			// No default is set, so the type is the enum's zero value until assigned.
			get { return _cornerType; }
			set { _cornerType = value; }
		}
		/// <summary>
		/// 個別のマーカポイント情報
		/// </summary>
		public MarkerPointInfo MarkerPoint
		{
			// Holds the MarkerPointInfo as given; no copy is made.
			get { return _markerPoint; }
			set { _markerPoint = value; }
		}

		/// <summary>
		/// コーナーポイントの種類
		/// </summary>
		private CornerPointTypes _cornerType;
		/// <summary>
		/// 個別のマーカポイント情報
		/// </summary>
		private MarkerPointInfo _markerPoint;
	}
}
