/*
 * Holds three raw handles for a virtual camera: the camera itself, its image provider and its
 * texture receiver. Each starts at IntPtr.Zero, and the class neither creates nor frees them, so
 * whoever assigns a handle owns it.
 */
using System;

namespace LorviZa.Service
{
    public class IIACamVirtual
    {
        /// <summary>
        /// カメラ仮想
        /// </summary>
        private IntPtr _iRmiaCamera = System.IntPtr.Zero;
        public IntPtr IRmiaCamera
        {
            get { return _iRmiaCamera; }
            set { _iRmiaCamera = value; }
        }

        /// <summary>
        /// カメラ仮想　イメージプロバイダ
        /// </summary>
        private IntPtr _iImageProvider = System.IntPtr.Zero;
        public IntPtr IImageProvider
        {
            get { return _iImageProvider; }
            set { _iImageProvider = value; }
        }

        /// <summary>
        /// カメラ仮想　テクスチャレシーバ
        /// </summary>
        private IntPtr _iTextureReceiver = System.IntPtr.Zero;
        public IntPtr TextureReceiver
        {
            get { return _iTextureReceiver; }
            set { _iTextureReceiver = value; }
        }
    }
}
