/// <summary>
/// Declares two selectable values, SD and SH; SD is the default zero.
/// </summary>
public enum LensShiftCalcType { SD, SH }
