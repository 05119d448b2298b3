using System;

namespace LorviZa.Service
{
	/// <summary>
	/// IIALedDisplayVirtualのデータ構造体
	/// </summary>
	public class IIALedDisplayVirtual
	{
		/// <summary>
		/// G-Sender SDKのポインタ
		/// </summary>
		public IntPtr TextureSender
		{
			// Both native pointers start as IntPtr.Zero and are replaced without release.
			get { return _textureSender; }
			set { _textureSender = value; }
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
		/// LED提示/隠蔽画面の横サイズ
		/// </summary>
		public double ResolutionWidth
		{
			// Width and height are doubles starting at 0, so a ratio must check for zero first.
			get { return _resolutionWidth; }
			set { _resolutionWidth = value; }
		}
		/// <summary>
		/// LED提示/隠蔽画面の縦サイズ
		/// </summary>
		public double ResolutionHeight
		{
			get { return _resolutionHeight; }
			set { _resolutionHeight = value; }
		}

		/// <summary>
		/// G-Sender SDKのポインタ
		/// </summary>
		private IntPtr _textureSender = IntPtr.Zero;
		/// <summary>
		/// Unityテクスチャのポインタ
		/// </summary>
		private IntPtr _imageRender = IntPtr.Zero;
		/// <summary>
		/// LED提示/隠蔽画面の横サイズ
		/// </summary>
		private double _resolutionWidth;
		/// <summary>
		/// LED提示/隠蔽画面の縦サイズ
		/// </summary>
		private double _resolutionHeight;
	}
}
