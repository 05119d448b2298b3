/*
 * Turns separate X, Y and Z angles in degrees into Unity's own Euler triple and returns each angle
 * wrapped into [-180, 180); HelloUnity returns a fixed reply.
 */
using LorviZa.Model;
using UnityEngine;

public class ConvertRotationMsg
{
    public object HelloUnity(object baseObjects)
    {
        return " I am here!";
    }

    public object XYZEuler2ZXYEuler(IIAVector3 xyz)
    {
        var rot = Quaternion.identity;

        Quaternion rotX = Quaternion.AngleAxis(xyz.X, Vector3.right);
        Quaternion rotY = Quaternion.AngleAxis(xyz.Y, Vector3.up);
        Quaternion rotZ = Quaternion.AngleAxis(xyz.Z, Vector3.forward);

        // In this product X is applied to a vector first, then Y, then Z; eulerAngles then splits
        // the result in Unity's own order and gives 0 to 360 degrees.
        rot = rotZ * rotY * rotX;
        var eulerAngles = rot.eulerAngles;

        // Wrap to [-180, 180)
        eulerAngles.x = Mathf.Repeat(eulerAngles.x + 180f, 360f) - 180f;
        eulerAngles.y = Mathf.Repeat(eulerAngles.y + 180f, 360f) - 180f;
        eulerAngles.z = Mathf.Repeat(eulerAngles.z + 180f, 360f) - 180f;

        return new IIAVector3(eulerAngles.x, eulerAngles.y, eulerAngles.z);
    }
}
