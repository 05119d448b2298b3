namespace LorviZa.Model
{
    /// <summary>
    /// The numbers start at 1, so 0 matches no member.
    /// </summary>
    public enum ProjectorEdgeBlendingCommandType
    {
        EdgeBlending = 1,
        BlackLevel = 2,
        // Names that callers in the other projects use, where no member above means the same
        EdgeBlendingUpdateCMD = 3,
        SEND = 4,
    }
}
