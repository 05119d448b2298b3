/*
 * Holds one ViewSettingObject, created with the instance so it is non-null until replaced.
 */
using System;

namespace GarvoLio.Data
{
    [Serializable]
    public class DeviceList3DSimulatorObject
    {
        private ViewSettingObject _viewSettingObject = new ViewSettingObject();

        public ViewSettingObject ViewSettingObject { get => _viewSettingObject; set => _viewSettingObject = value; }
    }
}
