/*
 * Holds one list of 16-bit unsigned values named texture; it starts null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public struct MLFaceinfo
{
    public List<UInt16> texture;
}
