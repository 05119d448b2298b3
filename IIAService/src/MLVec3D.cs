namespace LorviZa.Service
{
	/// <summary>
	/// 3次元ベクトル
	/// </summary>
	public class MLVec3D
	{
		/// <summary>
		/// X成分
		/// </summary>
		public float x
		{
			// All three components start at 0.
			get { return _x; }
			set { _x = value; }
		}
		/// <summary>
		/// Y成分
		/// </summary>
		public float y
		{
			get { return _y; }
			set { _y = value; }
		}
		/// <summary>
		/// Z成分
		/// </summary>
		public float z
		{
			get { return _z; }
			set { _z = value; }
		}

		/// <summary>
		/// X成分
		/// </summary>
		private float _x;
		/// <summary>
		/// Y成分
		/// </summary>
		private float _y;
		/// <summary>
		/// Z成分
		/// </summary>
		private float _z;
	}
}
