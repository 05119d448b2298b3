/*
 * Texture record with filename and format as 64-character inline strings, plus unsigned height and
 * width.
 */
using System.Runtime.InteropServices;
using UnityEngine.Rendering;

public struct MLTextureInfo
{
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
    public string filename;
    public uint height;
    public uint width;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
    public string format;
}
