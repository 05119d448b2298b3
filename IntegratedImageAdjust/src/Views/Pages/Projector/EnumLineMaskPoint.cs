namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// Tags of the anchor points of the line mask: two ends and a middle point on each edge. The
    /// anchors are found by comparing their Tag with the member name.
    /// </summary>
    public enum EnumLineMaskPoint
    {
        LeftLine1,
        LeftLine2,
        LeftLineMid,
        RightLine1,
        RightLine2,
        RightLineMid,
        UpLine1,
        UpLine2,
        UpLineMid,
        DownLine1,
        DownLine2,
        DownLineMid,
    }
}
