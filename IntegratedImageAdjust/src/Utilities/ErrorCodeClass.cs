/*
 * Plain data holder that pairs an ErrorCode and a numeric display code with a title and three text
 * fields.
 */
namespace LorviZa.Utilities;

/// <summary>
/// ErrorCodeClass
/// </summary>
public class ErrorCodeClass {
    public string Title { get; set; }

    public ErrorCode Code { get; set; }

    public uint DispCode { get; set; }

    public string HappenInfo { get; set; }

    public string CauseInfo { get; set; }

    public string ApproachInfo { get; set; }
}
