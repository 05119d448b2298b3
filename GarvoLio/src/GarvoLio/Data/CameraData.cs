/*
 * Wraps a list of Camera3DInformation entries; the list is null until assigned.
 */
using System;
using System.Collections.Generic;

namespace GarvoLio.Data
{
    [Serializable]
    public class CameraData
    {
        public List<Camera3DInformation> Cameras { get; set; }
    }
}
