namespace LorviZa.Service
{
	/// <summary>
	/// FMPパターン_EDGE制御点情報構造体
	/// </summary>
	public class IIAFmpEdgePointInfo
	{
		/// <summary>
		/// 制御点の種類
		/// </summary>
		public EdgeTypes EdgeType
		{
			// EdgeType and Enable start at their type defaults, the enum's zero value and false.
			get { return _edgeType; }
			set { _edgeType = value; }
		}
		/// <summary>
		/// 有効無効
		/// </summary>
		public bool Enable
		{
			// A false value is kept alongside the marker data; nothing in this class clears the
			// markers when disabled.
			get { return _enable; }
			set { _enable = value; }
		}
		/// <summary>
		/// 頂点側のくさび形マーカ
		/// </summary>
		public MarkerPointInfo MarkerSolidStr
		{
			// The four marker properties hold start and end points for the wedge and dotted
			// markers, stored as given with no check.
			get { return _markerSolidStr; }
			set { _markerSolidStr = value; }
		}
		/// <summary>
		/// 頂点側のくさび形マーカ終了点
		/// </summary>
		public MarkerPointInfo MarkerSolidEnd
		{
			get { return _markerSolidEnd; }
			set { _markerSolidEnd = value; }
		}
		/// <summary>
		/// 頂点側のドット点線マーカ
		/// </summary>
		public MarkerPointInfo MarkerDotStr
		{
			get { return _markerDotStr; }
			set { _markerDotStr = value; }
		}
		/// <summary>
		/// 頂点側のドット点線マーカ終了点
		/// </summary>
		public MarkerPointInfo MarkerDotEnd
		{
			get { return _markerDotEnd; }
			set { _markerDotEnd = value; }
		}

		/// <summary>
		/// 制御点の種類
		/// </summary>
		private EdgeTypes _edgeType;
		/// <summary>
		/// 有効無効
		/// </summary>
		private bool _enable;
		/// <summary>
		/// 頂点側のくさび形マーカ
		/// </summary>
		private MarkerPointInfo _markerSolidStr;
		/// <summary>
		/// 頂点側のくさび形マーカ終了点
		/// </summary>
		private MarkerPointInfo _markerSolidEnd;
		/// <summary>
		/// 頂点側のドット点線マーカ
		/// </summary>
		private MarkerPointInfo _markerDotStr;
		/// <summary>
		/// 頂点側のドット点線マーカ終了点
		/// </summary>
		private MarkerPointInfo _markerDotEnd;
	}
}
