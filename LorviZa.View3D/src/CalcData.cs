/*
 * Plain data holders: CalcData groups a position, rotation, calculation grid resolutions, lens
 * shifts, a PanelSize and several further scalar and vector values, and PanelSize holds a
 * diagonal, width and height.
 */
using UnityEngine;

public class CalcData
{
    public Vector3 Position { get; set; }
    public Vector3 Rotation { get; set; }
    public int CalcGridResolutionV { get; set; }
    public int CalcGridResolutionH { get; set; }
    public float LensShiftV { get; set; }
    public float LensShiftH { get; set; }
    public PanelSize PanelSize { get; set; }
    public float f { get; set; }
    public float F { get; set; }
    public float D { get; set; }
    public Vector3[] g { get; set; }
}

public class PanelSize
{
    public float Diagonal;
    public float Width;
    public float Height;
}
