namespace LorviZa.ViewModels.Contents
{
    /// <summary>
    /// Values of ContentsOutlineObject.IsFromAZS: 0 no automatic run, 1 after an automatic
    /// adjustment, 2 while the automatic adjustment is started from the zoom/shift page.
    /// </summary>
    public enum SimpleAutoFlag
    {
        NORMAL = 0,
        AUTO_FALG = 1,
        AZS_AUTO_FLAG = 2,
    }
}
