using System.Collections.Generic;

namespace LorviZa.Service
{
	/// <summary>
	/// メッシュデータ
	/// </summary>
	public class MLMesh
	{
		/// <summary>
		/// 名前
		/// </summary>
		public string name
		{
			get { return _name; }
			set { _name = value; }
		}
		/// <summary>
		/// 材質インデックス値
		/// </summary>
		public int materialIndex
		{
			// A signed int with no bounds check; it must be range-checked before indexing
			// MLInfo.material.
			get { return _materialIndex; }
			set { _materialIndex = value; }
		}
		/// <summary>
		/// プリミティブタイプ
		/// </summary>
		public int primitiveTypes
		{
			// Stored as a raw int code with no validation.
			get { return _primitiveTypes; }
			set { _primitiveTypes = value; }
		}
		/// <summary>
		/// 頂点データ
		/// </summary>
		public List<MLVec3D> vertices
		{
			// Read-only list of vertices, created empty and never null.
			get { return _vertices; }
		}
		/// <summary>
		/// 頂点ごとのデータ
		/// </summary>
		public List<MLFace> faces
		{
			get { return _faces; }
		}
		/// <summary>
		/// テクスチャのUVデータ
		/// </summary>
		public List<MLVec3D> textureUVCoords
		{
			// The UV, normal and colour lists are independent; nothing here makes them as long as
			// vertices.
			get { return _textureUVCoords; }
		}
		/// <summary>
		/// 法線データ
		/// </summary>
		public List<MLVec3D> normals
		{
			get { return _normals; }
		}
		/// <summary>
		/// 色データ
		/// </summary>
		public List<MLColor4D> colors
		{
			get { return _colors; }
		}
		/// <summary>
		/// UVの要素数
		/// </summary>
		public List<uint> numUVComponents
		{
			// Each numUVComponents entry is a uint count, for example 2 for UV pairs; the z value
			// of textureUVCoords may not be used.
			get { return _numUVComponents; }
		}

		/// <summary>
		/// 名前
		/// </summary>
		private string _name = string.Empty;
		/// <summary>
		/// 材質インデックス値
		/// </summary>
		private int _materialIndex;
		/// <summary>
		/// プリミティブタイプ
		/// </summary>
		private int _primitiveTypes;
		/// <summary>
		/// 頂点データ
		/// </summary>
		private List<MLVec3D> _vertices = new List<MLVec3D>();
		/// <summary>
		/// 頂点ごとのデータ
		/// </summary>
		private List<MLFace> _faces = new List<MLFace>();
		/// <summary>
		/// テクスチャのUVデータ
		/// </summary>
		private List<MLVec3D> _textureUVCoords = new List<MLVec3D>();
		/// <summary>
		/// 法線データ
		/// </summary>
		private List<MLVec3D> _normals = new List<MLVec3D>();
		/// <summary>
		/// 色データ
		/// </summary>
		private List<MLColor4D> _colors = new List<MLColor4D>();
		/// <summary>
		/// UVの要素数
		/// </summary>
		private List<uint> _numUVComponents = new List<uint>();
	}
}
