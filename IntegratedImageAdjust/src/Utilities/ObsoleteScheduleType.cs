namespace LorviZa.Utilities
{
    /// <summary>
    /// How an old schedule is stored: a folder of the old format, a tar file, or neither.
    /// </summary>
    public enum ObsoleteScheduleType
    {
        None,
        Directory,
        Tar,
    }
}
