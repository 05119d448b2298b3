/*
 * Holds one camera device's native camera handle, image-provider handle and camera information as
 * plain get/set properties; both handles stay IntPtr.Zero until a caller assigns them.
 */
using LorviZa.Model;
using System;

namespace LorviZa.Service
{
    public class IIAAravisCamDevice
    {
        public IntPtr IRmiaCamera
        {
            get { return _iRmiaCamera; }
            set { _iRmiaCamera = value; }
        }

        /// <summary>
        /// FocusScoringService adds and removes its scorer as an output of this provider handle.
        /// </summary>
        public IntPtr IImageProvider
        {
            get { return _iImageProvide; }
            set { _iImageProvide = value; }
        }
        /// <summary>
        /// カメラ情報(Aravis用)
        /// </summary>
        public AravisCameraInfo DeviceInfo
        {
            get { return _deviceInfo; }
            set { _deviceInfo = value; }
        }
        private IntPtr _iRmiaCamera = IntPtr.Zero;
        private IntPtr _iImageProvide = IntPtr.Zero;
        AravisCameraInfo _deviceInfo;

        public IIAAravisCamDevice()
        {
        }
    }
}
