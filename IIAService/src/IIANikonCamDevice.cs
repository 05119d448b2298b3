/*
 * Bundles a camera info record with two native handles, one for the camera and one for the image
 * provider. Both handles stay IntPtr.Zero until assigned, and the class neither opens nor releases
 * them.
 */
using System;

namespace LorviZa.Service
{
    public class IIANikonCamDevice
    {
        private NikonCameraInfo _deviceInfo;
        public NikonCameraInfo DeviceInfo
        {
            get { return _deviceInfo; }
            set { _deviceInfo = value; }
        }
        private IntPtr _iRmiaCamera = IntPtr.Zero;
        public IntPtr IRmiaCamera
        {
            get { return _iRmiaCamera; }
            set { _iRmiaCamera = value; }
        }

        private IntPtr _iImageProvider = IntPtr.Zero;
        public IntPtr IImageProvider {
            get { return _iImageProvider; }
            set { _iImageProvider = value; }
        }
    }
}
