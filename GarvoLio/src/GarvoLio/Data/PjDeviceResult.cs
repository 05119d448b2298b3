/*
 * Holds a filter flag, a list of indexed point lists and an effective point ratio; the lists are
 * null until assigned.
 */
using LorviZa.Model;
using System;
using System.Collections.Generic;

namespace GarvoLio.Data
{
    [Serializable]
    public class IIAPointFilterInfo
    {
        public int Index { get; set; }

        public List<IIAPoint> iIAPoints { get; set; }
    }


    [Serializable]
    public class PjDeviceResult
    {

        public bool filterEnable { get; set; }

        public List<IIAPointFilterInfo> filterList { get; set; }

        public double _effectivePointRatio{ get; set; }
    }
}
