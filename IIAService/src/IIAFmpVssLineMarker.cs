using System;
using System.Collections.Generic;

namespace LorviZa.Service
{
	/// <summary>
	/// FMPパターン_VSSのポインタ
	/// </summary>
	public class IIAFmpVssLineMarker
	{
		/// <summary>
		/// FMPパターン_VSSのポインタ
		/// </summary>
		public IntPtr IVssLineMarker
		{
			// Starts as IntPtr.Zero; the setter does not release a previous handle.
			get { return _iVssLineMarker; }
			set { _iVssLineMarker = value; }
		}
		/// <summary>
		/// 明るさ
		/// </summary>
		public int Mode
		{
			// The field is documented as brightness but is named Mode, and it is set by the
			// constructor.
			get { return _mode; }
			set { _mode = value; }
		}
		/// <summary>
		/// Read-only list, created empty and never null.
		/// </summary>
		public List<MarkerLineInfo> LineInfoList
		{
			get { return _lineInfoList; }
		}

		/// <summary>
		/// FMPパターン_VSSのポインタ
		/// </summary>
		private IntPtr _iVssLineMarker = IntPtr.Zero;
		/// <summary>
		/// 明るさ
		/// </summary>
		private int _mode;
		private List<MarkerLineInfo> _lineInfoList = new List<MarkerLineInfo>();
		/// <summary>
		/// The only constructor, so every instance needs a mode value.
		/// </summary>
		public IIAFmpVssLineMarker(int mode)
		{
			_mode = mode;
		}
		/// <summary>
		/// A marker line's attribute (MarkerLineInfo.Attribute): 0 is a line without attribute, as the
		/// other senders set it.
		/// </summary>
		public enum StatusInA
		{
			OFF = 0,
			ON = 1,
		}
	}
}
