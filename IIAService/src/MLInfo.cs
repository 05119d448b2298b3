using System.Collections.Generic;

namespace LorviZa.Service
{
	/// <summary>
	/// シーンデータ
	/// </summary>
	public class MLInfo
	{
		/// <summary>
		/// シーン名
		/// </summary>
		public string name
		{
			// Starts as an empty string, not null.
			get { return _name; }
			set { _name = value; }
		}
		/// <summary>
		/// メッシュデータ
		/// </summary>
		public List<MLMesh> mesh
		{
			// The mesh, texture and material lists are read-only and never null; a mesh's
			// materialIndex points into material.
			get { return _mesh; }
		}
		/// <summary>
		/// テクスチャのデータ
		/// </summary>
		public List<MLTexture> texture
		{
			get { return _texture; }
		}
		/// <summary>
		/// メッシュの参照先材質データ
		/// </summary>
		public List<MLMaterial> material
		{
			get { return _material; }
		}

		/// <summary>
		/// シーン名
		/// </summary>
		private string _name = string.Empty;
		/// <summary>
		/// メッシュデータ
		/// </summary>
		private List<MLMesh> _mesh = new List<MLMesh>();
		/// <summary>
		/// テクスチャのデータ
		/// </summary>
		private List<MLTexture> _texture = new List<MLTexture>();
		/// <summary>
		/// メッシュの参照先材質データ
		/// </summary>
		private List<MLMaterial> _material = new List<MLMaterial>();
	}
}
