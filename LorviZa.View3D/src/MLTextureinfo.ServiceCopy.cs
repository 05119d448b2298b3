/*
 * Texture record with a 64-character inline name and format, 16-bit height and width, and a
 * managed byte list.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

public struct MLTextureinfo
{
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
    public string name;
    public ushort height;
    public ushort width;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
    public string format;
    public List<byte> data;
}
