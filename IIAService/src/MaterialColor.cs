using System.Collections.Generic;

namespace LorviZa.Service
{
	/// <summary>
	/// マテリアルデータの色情報
	/// </summary>
	public class MaterialColor
	{
		/// <summary>
		/// 色情報
		/// </summary>
		public List<MLVec3D> color
		{
			// Read-only list, created empty and never null.
			get { return _color; }
		}

		/// <summary>
		/// 色情報
		/// </summary>
		private List<MLVec3D> _color = new List<MLVec3D>();
	}
}
