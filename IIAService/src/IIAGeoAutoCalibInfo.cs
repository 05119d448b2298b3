using System.Collections.Generic;

namespace LorviZa.Service
{
	/// <summary>
	/// 自動更正情報
	/// </summary>
	public class IIAGeoAutoCalibInfo
	{
		/// <summary>
		/// GAC基本情報
		/// </summary>
		public RmiaACBasicInfo basicInfo
		{
			// No initial value, so basicInfo keeps its type default until set.
			get { return _basicInfo; }
			set { _basicInfo = value; }
		}
		/// <summary>
		/// GACカメラ情報リスト
		/// </summary>
		public List<IIAGACCameraData> cameraDataList
		{
			// Camera and projector lists are read-only, created empty and never null.
			get { return _cameraDataList; }
		}
		/// <summary>
		/// GAC投影機情報リスト
		/// </summary>
		public List<IIAGACProjectorData> projectorDataList
		{
			get { return _projectorDataList; }
		}

		/// <summary>
		/// GAC基本情報
		/// </summary>
		private RmiaACBasicInfo _basicInfo;
		/// <summary>
		/// GACカメラ情報リスト
		/// </summary>
		private List<IIAGACCameraData> _cameraDataList = new List<IIAGACCameraData>();
		/// <summary>
		/// GAC投影機情報リスト
		/// </summary>
		private List<IIAGACProjectorData> _projectorDataList = new List<IIAGACProjectorData>();
	}
}
