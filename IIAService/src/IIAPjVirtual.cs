/*
 * Holds the virtual side of one projector: three native handles, the device, model and setting
 * records, and a hide flag. Every property reads or writes its field directly.
 */
using System;
using LorviZa.Model;

namespace LorviZa.Service
{
    public class IIAPjVirtual
    {
        /// <summary>
        /// The handles start as IntPtr.Zero, and the setters only store the new value, so replacing
        /// a handle does nothing with the previous one.
        /// </summary>
        private IntPtr _iRmiaProjector = IntPtr.Zero;
        private IntPtr _textureSender = IntPtr.Zero;
        private IntPtr _imageRender = IntPtr.Zero;
        private VisualDeviceInfo _deviceInfo;
        private RmiaModelInfo _rmiaModelInfo;
        private RmiaPjSetting _rmiaPjSetting;
        /// <summary>
        /// Defaults to false until IsHide is set.
        /// </summary>
        private bool _isHide;

        public IntPtr IRmiaProjector
        {
            get { return _iRmiaProjector; }
            set { _iRmiaProjector = value; }
        }

        public IntPtr TextureSender
        {
            get { return _textureSender; }
            set { _textureSender = value; }
        }

        public IntPtr ImageRender
        {
            get { return _imageRender; }
            set { _imageRender = value; }
        }
        

        public VisualDeviceInfo DeviceInfo{
            get { return _deviceInfo; }
            set { _deviceInfo = value; }
        }

        public RmiaModelInfo RmiaModelInfo
        {
            get { return _rmiaModelInfo; }
            set { _rmiaModelInfo = value; }
        }

        public RmiaPjSetting RmiaPjSetting
        {
            get { return _rmiaPjSetting; }
            set { _rmiaPjSetting = value; }
        }

        public bool IsHide
        {
            get { return _isHide; }
            set { _isHide = value; }
        }
    }
}
