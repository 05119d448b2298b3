using System.Collections.Generic;

namespace LorviZa.Service
{
	/// <summary>
	/// マテリアルデータ生成時に利用するデータ
	/// </summary>
	public class MaterialProperty
	{
		/// <summary>
		/// materialに対する設定のキー
		/// </summary>
		public string key
		{
			// Starts as an empty string, not null.
			get { return _key; }
			set { _key = value; }
		}
		/// <summary>
		/// テクスチャの使用用途
		/// </summary>
		public uint semantic
		{
			// semantic, index and mType are raw uint codes with no validation here.
			get { return _semantic; }
			set { _semantic = value; }
		}
		/// <summary>
		/// ファイル内のテクスチャのインデックス値
		/// </summary>
		public uint index
		{
			get { return _index; }
			set { _index = value; }
		}
		/// <summary>
		/// データの保存形式
		/// </summary>
		public uint mType
		{
			get { return _mType; }
			set { _mType = value; }
		}
		/// <summary>
		/// データの長さ
		/// </summary>
		public uint dataLength
		{
			// dataLength is set separately from data, and nothing here makes it equal data.Count.
			get { return _dataLength; }
			set { _dataLength = value; }
		}
		/// <summary>
		/// Materialプロパティデータ
		/// </summary>
		public List<byte> data
		{
			// Unlike most lists here, this has a setter, so a caller can replace it or set it to
			// null.
			get { return _data; }
			set { _data = value; }
		}

		/// <summary>
		/// materialに対する設定のキー
		/// </summary>
		private string _key = string.Empty;
		/// <summary>
		/// テクスチャの使用用途
		/// </summary>
		private uint _semantic;
		/// <summary>
		/// ファイル内のテクスチャのインデックス値
		/// </summary>
		private uint _index;
		/// <summary>
		/// データの保存形式
		/// </summary>
		private uint _mType;
		/// <summary>
		/// データの長さ
		/// </summary>
		private uint _dataLength;
		/// <summary>
		/// Materialプロパティデータ
		/// </summary>
		private List<byte> _data = new List<byte>();
	}
}
