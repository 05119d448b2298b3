/*
 * Mesh record with a 64-character inline name, a material index and a primitive type value.
 */
using System.Runtime.InteropServices;
using UnityEngine.Rendering;

public struct MLMeshinfo
{
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
    public string name;
    public int MaterialIndex;
    public int PrimitiveTypes;
}
