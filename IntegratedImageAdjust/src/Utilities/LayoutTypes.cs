namespace LorviZa.Utilities
{
    /// <summary>
    /// Kind of a layout rectangle (RectLayoutLandScape.LayoutType): main/sub stack, additional
    /// screen or unused screen. Written from its callers; values in declaration order.
    /// </summary>
    public enum LayoutTypes
    {
        MainStack,
        SubStack,
        AdditionalScreen,
        NoUseScreen,
    }
}
