/*
 * Bundles what is held about one projector: a string id, its device, model and setting records,
 * and a device-side and a virtual-side companion object. A second small class carries three on/off
 * flags. Both classes are plain holders whose properties read and write their fields directly,
 * with no checks.
 */
using LorviZa.Model;

namespace LorviZa.Service
{
    public class IIAPjObject
    {
        public string ObjId = "";
        private VisualDeviceInfo _deviceInfo;
        private RmiaModelInfo _rmiaModelInfo;
        private RmiaPjSetting _rmiaPjSetting;
        /// <summary>
        /// The device and virtual companions are created with each instance, so PjDevice and
        /// PjVirtual return a usable object unless someone assigns null to them.
        /// </summary>
        private IIAPjDevice _pjDevice = new IIAPjDevice();
        private IIAPjVirtual _pjVirtual = new IIAPjVirtual();

        /// <summary>
        /// Leaves ObjId as the empty string; IIAProjectorLayout fills its grid with objects built
        /// this way.
        /// </summary>
        public IIAPjObject()
        {

        }

        public IIAPjObject(string objId)
        {
            ObjId = objId;
        }

        public IIAPjDevice PjDevice
        {
            get { return _pjDevice; }
            set { _pjDevice = value; }
        }

        public IIAPjVirtual PjVirtual
        {
            get { return _pjVirtual; }
            set { _pjVirtual = value; }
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
    }

    /// <summary>
    /// All three flags start false and change only through their setters.
    /// </summary>
    public class IIAPjStatus
    {     
        private bool _power;
        private bool _shutter;
        private bool _osdEnable;

        public bool Power
        {
            get { return _power; }
            set { _power = value; }
        }

        public bool Shutter
        {
            get { return _shutter; }
            set { _shutter = value; }
        }

        public bool OsdEnable
        {
            get { return _osdEnable; }
            set { _osdEnable = value; }
        }
    }
}
