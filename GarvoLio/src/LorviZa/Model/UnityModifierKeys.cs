namespace LorviZa.Model
{
    /// <summary>
    /// 3Dビュー(Unity)側で判定する修飾キー. The numbers are those of WPF ModifierKeys (Command is the
    /// Windows key), because the WPF side converts a ModifierKeys by its number.
    /// </summary>
    public enum UnityModifierKeys
    {
        None = 0,
        Alt = 1,
        Control = 2,
        Shift = 4,
        Command = 8
    }
}
