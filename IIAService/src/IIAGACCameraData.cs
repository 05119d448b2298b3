namespace LorviZa.Service
{
	/// <summary>
	/// GACカメラ情報
	/// </summary>
	public class IIAGACCameraData
	{
		/// <summary>
		/// GACカメラ
		/// </summary>
		public IIACamObject camObj
		{
			// A new IIACamObject is created with each instance; acCameraData keeps its type
			// default until set.
			get { return _camObj; }
			set { _camObj = value; }
		}
		/// <summary>
		/// 自動更正カメラ情報
		/// </summary>
		public RmiaACCameraData acCameraData
		{
			get { return _acCameraData; }
			set { _acCameraData = value; }
		}

		/// <summary>
		/// GACカメラ
		/// </summary>
		private IIACamObject _camObj = new IIACamObject();
		/// <summary>
		/// 自動更正カメラ情報
		/// </summary>
		private RmiaACCameraData _acCameraData;
	}
}
