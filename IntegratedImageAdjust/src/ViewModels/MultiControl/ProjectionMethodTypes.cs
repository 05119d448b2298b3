namespace LorviZa.ViewModels.MultiControl
{
    /// <summary>
    /// Projection method of a projector (ProjectorAdjustInfo.ProjectionMethod): 0 is the front desk
    /// setting, the one whose image is not mirrored (1 to 3 mirror it, see the cursor mapping).
    /// </summary>
    public enum ProjectionMethodTypes
    {
        FrontDesk = 0,
    }
}
