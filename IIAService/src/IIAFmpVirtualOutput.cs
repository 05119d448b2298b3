using System;

namespace LorviZa.Service
{
	/// <summary>
	/// IIAFmpVirtualOutputのデータ構造体
	/// </summary>
	public class IIAFmpVirtualOutput
	{
		/// <summary>
		/// IIAFmpVirtualOutputのポインタ
		/// </summary>
		public IntPtr IFmpVirtualOutput
		{
			// Both this handle and ImageRender start as IntPtr.Zero and are replaced by the setter
			// without release.
			get { return _iFmpVirtualOutput; }
			set { _iFmpVirtualOutput = value; }
		}
		/// <summary>
		/// Unityテクスチャのポインタ
		/// </summary>
		public IntPtr ImageRender
		{
			get { return _imageRender; }
			set { _imageRender = value; }
		}
		/// <summary>
		/// ビジュアルデバイス情報
		/// </summary>
		public VisualDeviceInfo DeviceInfo
		{
			get { return _deviceInfo; }
			set { _deviceInfo = value; }
		}
		/// <summary>
		/// 投影デバイス構造体
		/// </summary>
		public IIAPjVirtual IIAPjVirtual
		{
			// A new IIAPjVirtual is created with each instance, so it is non-null unless a caller
			// sets null.
			get { return _iIAPjVirtual; }
			set { _iIAPjVirtual = value; }
		}
		/// <summary>
		/// 解像度の横幅
		/// </summary>
		public int Width
		{
			// Width and Height start at 0 until set, so anything dividing by them must check for
			// zero first.
			get { return _width; }
			set { _width = value; }
		}
		/// <summary>
		/// 解像度の縦幅
		/// </summary>
		public int Height
		{
			get { return _height; }
			set { _height = value; }
		}
		/// <summary>
		/// 投影機ジオメトリ調整画面からの投影機表示非表示フラグ
		/// </summary>
		public bool Is3dBindingProjectorHide
		{
			// Defaults to false, so the projector is shown until this flag is set.
			get { return _is3dBindingProjectorHide; }
			set { _is3dBindingProjectorHide = value; }
		}

		/// <summary>
		/// IIAFmpVirtualOutputのポインタ
		/// </summary>
		private IntPtr _iFmpVirtualOutput = IntPtr.Zero;
		/// <summary>
		/// Unityテクスチャのポインタ
		/// </summary>
		private IntPtr _imageRender = IntPtr.Zero;
		/// <summary>
		/// ビジュアルデバイス情報
		/// </summary>
		private VisualDeviceInfo _deviceInfo;
		/// <summary>
		/// 投影デバイス構造体
		/// </summary>
		private IIAPjVirtual _iIAPjVirtual = new IIAPjVirtual();
		/// <summary>
		/// 解像度の横幅
		/// </summary>
		private int _width;
		/// <summary>
		/// 解像度の縦幅
		/// </summary>
		private int _height;
		/// <summary>
		/// 投影機ジオメトリ調整画面からの投影機表示非表示フラグ
		/// </summary>
		private bool _is3dBindingProjectorHide;
	}
}
