/*
 * Data holders for a lens name and its list of labelled rotation entries, each giving angles about
 * X, Y and Z.
 */
using System.Collections.Generic;

namespace ProjectorSettingSimulator.ProjectorModel
{
    public class LensRotate
    {
        public string LensName;
        public List<LensRotateItem> LensRotateItems;

    }
    public class LensRotateItem
    { 
        public string Disp;
        public float AngleX, AngleY, AngleZ;

    }
}
