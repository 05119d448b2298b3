/*
 * Converts a Unity quaternion's Euler angles into an IIAVector3, folding each axis into the signed
 * range above -180 up to 180.
 */
using LorviZa.Model;
using UnityEngine;

namespace LorviZa.View3D
{
    /// <summary>
    /// Quaternion extensions.
    /// </summary>
    public static class IIAQuaternionExtensions
    {
        public static IIAVector3 iiaEularAngles(this Quaternion quaternion)
        {
            Vector3 v3 = quaternion.eulerAngles;
            v3.x %= 360;
            v3.y %= 360;
            v3.z %= 360;

            // Example: 270 becomes -90, while exactly 180 stays 180 because only values above 180
            // shift.
            Vector3 v3New = new Vector3(v3.x > 180 ? v3.x - 360 : v3.x, v3.y > 180 ? v3.y - 360 : v3.y, v3.z > 180 ? v3.z - 360 : v3.z);
            return new IIAVector3(v3New.x, v3New.y, v3New.z);
        }
    }
}
