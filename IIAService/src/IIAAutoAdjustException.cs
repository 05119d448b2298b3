/*
 * Exception pairing a message with unsigned error codes; only code in its own assembly can
 * construct it.
 */
using System;
using System.Collections.Generic;

namespace LorviZa.Service
{
	public class IIAAutoAdjustException : Exception
	{
		private List<uint> _errorCodeList = new List<uint>();
		internal IIAAutoAdjustException(string message, List<uint> errorCodeList) : base(message)
		{
			// A null argument replaces the default empty list, leaving ErrorCodeList null.
			this.ErrorCodeList = errorCodeList;
		}
		public List<uint> ErrorCodeList
		{
			get { return _errorCodeList; }
			private set { _errorCodeList = value; }
		}
	}
}
