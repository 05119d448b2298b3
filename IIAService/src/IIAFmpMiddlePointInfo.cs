namespace LorviZa.Service
{
	/// <summary>
	/// FMPパターン_SLPC/LLPCミドルポイント情報構造体
	/// </summary>
	public class IIAFmpMiddlePointInfo
	{
		/// <summary>
		/// ミドルポイントの種類
		/// </summary>
		public EdgeTypes EdgeType
		{
			// Uses EdgeTypes, the same enum as the edge points, and defaults to its zero value.
			get { return _edgeType; }
			set { _edgeType = value; }
		}
		/// <summary>
		/// 個別マーカポイント
		/// </summary>
		public MarkerPointInfo MarkerPoint
		{
			// Holds the MarkerPointInfo as given; no copy is made.
			get { return _markerPoint; }
			set { _markerPoint = value; }
		}

		/// <summary>
		/// ミドルポイントの種類
		/// </summary>
		private EdgeTypes _edgeType;
		/// <summary>
		/// 個別マーカポイント
		/// </summary>
		private MarkerPointInfo _markerPoint;
	}
}
