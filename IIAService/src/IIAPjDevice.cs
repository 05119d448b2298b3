/*
 * Groups what is known about one device: its IRmiaProjector handle, device and model info, its
 * settings and three unsigned ids, all as plain properties set from outside.
 */
using System;

namespace LorviZa.Service
{
    public class IIAPjDevice
    {
        /// <summary>
        /// Starts as IntPtr.Zero, and the class neither opens nor releases this handle.
        /// </summary>
        private IntPtr _iRmiaProjector = IntPtr.Zero;

        public IntPtr IRmiaProjector {
            get { return _iRmiaProjector; }
            set { _iRmiaProjector = value; }
        }

        private VisualDeviceInfo _deviceInfo;
        public VisualDeviceInfo DeviceInfo
        {
            get { return _deviceInfo; }
            set { _deviceInfo = value; }
        }

        private RmiaModelInfo _rmiaModelInfo;
        public RmiaModelInfo RmiaModelInfo
        {
            get { return _rmiaModelInfo; }
            set { _rmiaModelInfo = value; }
        }

        private RmiaPjSetting _rmiaPjSetting;
        public RmiaPjSetting RmiaPjSetting
        {
            get { return _rmiaPjSetting; }
            set { _rmiaPjSetting = value; }
        }

        /// <summary>
        /// The three ids are auto-properties that start at 0.
        /// </summary>
        public uint MajorId { get; set; }

        public uint MinorId { get; set; }

        public uint ExtId { get; set; }
    }
}
