namespace LorviZa.Models;

/// <summary>
/// Reference json file
/// </summary>
public class JsonFileObject
{
    /// <summary>
    /// Both members start as empty strings rather than null, so readers can use them without a null
    /// check.
    /// </summary>
    private string jsonFileName = string.Empty;
    /// <summary>
    /// GammaFile name
    /// </summary>
    public string JsonFileName { get => jsonFileName; set => jsonFileName = value; }

    private string _value = string.Empty;
    /// <summary>
    /// Value in json
    /// </summary>
    public string Value { get => _value; set => _value = value; }
}
