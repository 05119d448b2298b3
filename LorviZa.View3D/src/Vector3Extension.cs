/*
 * Adds a component-wise absolute value to Vector3 as an extension method.
 */
using UnityEngine;

internal static class Vector3Extension
{
    public static Vector3 Abs(this Vector3 vec)
    {
        return new Vector3(Mathf.Abs(vec.x), Mathf.Abs(vec.y), Mathf.Abs(vec.z));
    }
}
