/*
 * Material property record: a 1024-character inline key plus the unsigned fields Semantic, Index,
 * DataLength and mType.
 */
using System.Runtime.InteropServices;
using UnityEngine.Rendering;

public struct MaterialPropertyInfo
{
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
    public string Key;
    public uint Semantic;
    public uint Index;
    public uint DataLength;
    public uint mType;
}
