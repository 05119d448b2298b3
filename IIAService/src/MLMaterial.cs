using System.Collections.Generic;

namespace LorviZa.Service
{
	/// <summary>
	/// 材質データ
	/// </summary>
	public class MLMaterial
	{
		/// <summary>
		/// プロパティの数
		/// </summary>
		public uint numProperties
		{
			// Both counts are stored as given; nothing here makes them equal property.Count or
			// caps it.
			get { return _numProperties; }
			set { _numProperties = value; }
		}
		/// <summary>
		/// プロパティの上限値
		/// </summary>
		public uint numAllocated
		{
			get { return _numAllocated; }
			set { _numAllocated = value; }
		}
		/// <summary>
		/// テクスチャのパス
		/// </summary>
		public string texturePath
		{
			// Starts as an empty string, not null.
			get { return _texturePath; }
			set { _texturePath = value; }
		}
		/// <summary>
		/// 材質データ
		/// </summary>
		public List<MaterialProperty> property
		{
			get { return _property; }
		}
		/// <summary>
		/// 色データ
		/// </summary>
		public List<MaterialColor> colors
		{
			get { return _colors; }
		}

		/// <summary>
		/// テクスチャのパス
		/// </summary>
		private string _texturePath = string.Empty;
		/// <summary>
		/// プロパティの数
		/// </summary>
		private uint _numProperties;
		/// <summary>
		/// プロパティの上限値
		/// </summary>
		private uint _numAllocated;
		/// <summary>
		/// 材質データ
		/// </summary>
		private List<MaterialProperty> _property = new List<MaterialProperty>();
		/// <summary>
		/// 色データ
		/// </summary>
		private List<MaterialColor> _colors = new List<MaterialColor>();
	}
}
