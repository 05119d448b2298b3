namespace LorviZa.ViewModels.FMP
{
    /// <summary>
    /// Attribute of one marker line: 0 a plain line, as the masking pages send their lines.
    /// </summary>
    public enum IIAFmpVssLineAttributeDefs
    {
        LINE_NO_ATTRIBUTE = 0,
    }
}
