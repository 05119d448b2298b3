using System;
using System.Collections.Generic;

namespace LorviZa.Service
{
	/// <summary>
	/// FMPパターン_SLPC/LLPC制御点情報構造体
	/// </summary>
	public class IIAFmpMultipleMarker
	{
		/// <summary>
		/// マーカの色
		/// </summary>
		public RmiaColorRGB ColorRGB
		{
			// No initial value, so the colour stays at its type default until set.
			get { return _colorRGB; }
			set { _colorRGB = value; }
		}
		/// <summary>
		/// FMPパターン_SLPC/LLPC制御点情報のポインタ
		/// </summary>
		public IntPtr IMultipleMarker
		{
			// Starts as IntPtr.Zero; the setter replaces the handle without releasing the old one.
			get { return _iMultipleMarker; }
			set { _iMultipleMarker = value; }
		}
		/// <summary>
		/// コーナーポイント情報
		/// </summary>
		public List<IIAFmpCornerPointInfo> CornerPointInfoList
		{
			// Corner and middle point lists are read-only, created empty and never null; callers
			// fill them in place.
			get { return _cornerPointInfoList; }
		}
		/// <summary>
		/// ミドルポイント情報
		/// </summary>
		public List<IIAFmpMiddlePointInfo> MiddlerPointInfoList
		{
			// The property is spelled MiddlerPointInfoList and callers must use that name.
			get { return _middlerPointInfoList; }
		}

		/// <summary>
		/// マーカの色
		/// </summary>
		private RmiaColorRGB _colorRGB;
		/// <summary>
		/// FMPパターン_SLPC/LLPC制御点情報のポインタ
		/// </summary>
		private IntPtr _iMultipleMarker = IntPtr.Zero;
		/// <summary>
		/// コーナーポイント情報
		/// </summary>
		private List<IIAFmpCornerPointInfo> _cornerPointInfoList = new List<IIAFmpCornerPointInfo>();
		/// <summary>
		/// ミドルポイント情報
		/// </summary>
		private List<IIAFmpMiddlePointInfo> _middlerPointInfoList = new List<IIAFmpMiddlePointInfo>();
	}
}
