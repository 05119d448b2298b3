using System.Collections.Generic;

namespace LorviZa.Service
{
	/// <summary>
	/// テクスチャデータ
	/// </summary>
	public class MLTexture
	{
		/// <summary>
		/// テクスチャファイル名
		/// </summary>
		public string filename
		{
			get { return _filename; }
			set { _filename = value; }
		}
		/// <summary>
		/// テクスチャの縦幅
		/// </summary>
		public uint heigth
		{
			// The property is spelled heigth and callers must use that name; it starts at 0.
			get { return _heigth; }
			set { _heigth = value; }
		}
		/// <summary>
		/// テクスチャの横幅
		/// </summary>
		public uint width
		{
			get { return _width; }
			set { _width = value; }
		}
		/// <summary>
		/// フォーマット
		/// </summary>
		public string format
		{
			// filename and format start as empty strings, not null.
			get { return _format; }
			set { _format = value; }
		}
		/// <summary>
		/// データ
		/// </summary>
		public List<byte> data
		{
			// Read-only byte list, with no size check against width and height.
			get { return _data; }
		}

		/// <summary>
		/// テクスチャファイル名
		/// </summary>
		private string _filename = string.Empty;
		/// <summary>
		/// テクスチャの縦幅
		/// </summary>
		private uint _heigth;
		/// <summary>
		/// テクスチャの横幅
		/// </summary>
		private uint _width;
		/// <summary>
		/// フォーマット
		/// </summary>
		private string _format = string.Empty;
		/// <summary>
		/// データ
		/// </summary>
		private List<byte> _data = new List<byte>();
	}
}
