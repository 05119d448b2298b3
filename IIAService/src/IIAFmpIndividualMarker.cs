/*
 * Holds a native pointer to an individual edge marker, starting at IntPtr.Zero until set,
 * alongside a list of edge control-point entries.
 */
using System;
using System.Collections.Generic;

namespace LorviZa.Service
{
	/// <summary>
	/// FMPパターン_EDGE個別マーカの入れ物
	/// </summary>
	public class IIAFmpIndividualMarker
	{
		/// <summary>
		/// FMPパターン_EDGE個別マーカのポインタ
		/// </summary>
		public IntPtr IIndividualMarker
		{
			get { return _iIndividualMarker; }
			set { _iIndividualMarker = value; }
		}
		public List<IIAFmpEdgePointInfo> EdgePointInfoList
		{
			get { return _edgePointInfoList; }
		}
		/// <summary>
		/// FMPパターン_EDGE個別マーカのポインタ
		/// </summary>
		private IntPtr _iIndividualMarker = IntPtr.Zero;
		/// <summary>
		/// The list has a getter and no setter, so callers fill this one instance in place rather
		/// than replacing it.
		/// </summary>
		private List<IIAFmpEdgePointInfo> _edgePointInfoList = new List<IIAFmpEdgePointInfo>();
	}
}
