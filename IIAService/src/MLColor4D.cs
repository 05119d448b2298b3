namespace LorviZa.Service
{
	/// <summary>
	/// Mlunti色情報
	/// </summary>
	public class MLColor4D
	{
		/// <summary>
		/// 赤色に関して0.0 - 1.0 float値
		/// </summary>
		public float r
		{
			// The 0.0 to 1.0 range is not enforced; any float value is stored as given.
			get { return _r; }
			set { _r = value; }
		}
		/// <summary>
		/// 緑色に関して0.0 - 1.0 float値
		/// </summary>
		public float g
		{
			get { return _g; }
			set { _g = value; }
		}
		/// <summary>
		/// 青色に関して0.0 - 1.0 float値
		/// </summary>
		public float b
		{
			get { return _b; }
			set { _b = value; }
		}
		/// <summary>
		/// アルファ(不透明さ)に関して0.0 - 1.0 float値
		/// </summary>
		public float a
		{
			get { return _a; }
			set { _a = value; }
		}

		/// <summary>
		/// 赤色に関して0.0 - 1.0 float値
		/// </summary>
		private float _r;
		/// <summary>
		/// 緑色に関して0.0 - 1.0 float値
		/// </summary>
		private float _g;
		/// <summary>
		/// 青色に関して0.0 - 1.0 float値
		/// </summary>
		private float _b;
		/// <summary>
		/// アルファ(不透明さ)に関して0.0 - 1.0 float値
		/// </summary>
		private float _a;
	}
}
