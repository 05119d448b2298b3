namespace LorviZa.ViewModels.Contents
{
    /// <summary>
    /// Value index of the projector's COLOR MATCHING command that detailed matching needs: 2, the
    /// mode the content-area colour matching checks for before it allows it.
    /// </summary>
    public enum ColorMatchingMode
    {
        POWERDGRAPHIC = 2,
    }
}
