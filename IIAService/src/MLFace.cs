using System.Collections.Generic;

namespace LorviZa.Service
{
	/// <summary>
	/// 面データ
	/// </summary>
	public class MLFace
	{
		/// <summary>
		/// 頂点データとインデックス値
		/// </summary>
		public List<uint> indices
		{
			// Read-only list of vertex indices, with no bounds check against the mesh's vertex
			// count.
			get { return _indices; }
		}

		/// <summary>
		/// 頂点データとインデックス値
		/// </summary>
		private List<uint> _indices = new List<uint>();
	}
}
