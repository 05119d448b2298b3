using System;
using System.Collections.Generic;

namespace LorviZa.Service
{
	/// <summary>
	/// FMPの設置情報構造体
	/// </summary>
	public class IIAFmpCgiContent
	{
		/// <summary>
		/// FMPの設置情報のポインタ
		/// </summary>
		public IntPtr IFmpCgiContent
		{
			// Starts as IntPtr.Zero; the setter does not check or release a previous handle, so
			// replacing it leaves the old one to the caller.
			get { return _iFmpCgiContent; }
			set { _iFmpCgiContent = value; }
		}
		/// <summary>
		/// FMPデータリスト
		/// </summary>
		public List<IIAFmpCgiData> FmpCgiDataList
		{
			// Read-only property: callers fill or clear this list in place, and it is never null.
			get { return _fmpCgiDataList; }
		}

		/// <summary>
		/// FMPの設置情報のポインタ
		/// </summary>
		private IntPtr _iFmpCgiContent = IntPtr.Zero;
		/// <summary>
		/// FMPデータリスト
		/// </summary>
		private List<IIAFmpCgiData> _fmpCgiDataList = new List<IIAFmpCgiData>();
	}
}
