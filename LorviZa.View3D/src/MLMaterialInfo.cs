/*
 * Material counts, plus a texture path marshaled as a fixed 1024-character inline string.
 */
using System;
using System.Runtime.InteropServices;

public struct MLMaterialInfo
{
    public UInt32 NumProperties;
    public UInt32 NumAllocated;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)] public string TexturePath;
}
