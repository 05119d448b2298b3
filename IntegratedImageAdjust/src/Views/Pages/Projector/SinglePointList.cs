namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// Tags of the single anchor points of the edge-blending panel: the end points and the black
    /// border points of each edge. The anchors are found by comparing their Tag with the member name.
    /// </summary>
    public enum SinglePointList
    {
        LeftEnd1,
        LeftEnd2,
        LeftBorderBlack1,
        LeftBorderBlack2,
        LeftBorderBlack3,
        UpperEnd1,
        UpperBorderBlack1,
        UpperBorderBlack2,
        UpperBorderBlack3,
        RightBorderBlack1,
        RightBorderBlack2,
        LowerEnd1,
        LowerEnd2,
        LowerBorderBlack1,
        LowerBorderBlack2,
        LowerBorderBlack3,
    }
}
