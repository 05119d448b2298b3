namespace LorviZa.ViewModels.MultiControl
{
    /// <summary>
    /// Direction of a rotatable lens as a projector stores it (ProjectorAdjustInfo.LensRotate):
    /// 1 to 4 in the order Left, Right, Top, Bottom, 0 when none is chosen, as the projector
    /// setting page numbers them.
    /// </summary>
    public enum IIALensRotationType
    {
        Unknown = 0,
        Left = 1,
        Right = 2,
        Up = 3,
        Down = 4,
    }
}
