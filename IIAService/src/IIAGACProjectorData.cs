using System;

namespace LorviZa.Service
{
	/// <summary>
	/// GAC投影機情報
	/// </summary>
	public class IIAGACProjectorData
	{
		/// <summary>
		/// GAC投影機
		/// </summary>
		public IIAPjObject pjObj
		{
			// A new IIAPjObject is created with each instance, so it is non-null unless a caller
			// sets null.
			get { return _pjObj; }
			set { _pjObj = value; }
		}
		/// <summary>
		/// 自動更正投影機情報
		/// </summary>
		public RmiaACProjectorData acProjectorData
		{
			get { return _acProjectorData; }
			set { _acProjectorData = value; }
		}
		/// <summary>
		/// GAC成否判定済みの幾何補正情報
		/// </summary>
		public IntPtr IRmiaGeoAdjustInfo_Calibed
		{
			// Both native pointers start as IntPtr.Zero and are replaced without release.
			get { return _iRmiaGeoAdjustInfo_Calibed; }
			set { _iRmiaGeoAdjustInfo_Calibed = value; }
		}
		/// <summary>
		/// ライトマップ情報
		/// </summary>
		public IntPtr IRmiaLookupTable_P2C
		{
			get { return _iRmiaLookupTable_P2C; }
			set { _iRmiaLookupTable_P2C = value; }
		}

		/// <summary>
		/// GAC投影機
		/// </summary>
		private IIAPjObject _pjObj = new IIAPjObject();
		/// <summary>
		/// 自動更正投影機情報
		/// </summary>
		private RmiaACProjectorData _acProjectorData;
		/// <summary>
		/// GAC成否判定済みの幾何補正情報
		/// </summary>
		private IntPtr _iRmiaGeoAdjustInfo_Calibed = IntPtr.Zero;
		/// <summary>
		/// ライトマップ情報
		/// </summary>
		private IntPtr _iRmiaLookupTable_P2C = IntPtr.Zero;
	}
}
