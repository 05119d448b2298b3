namespace LorviZa.Model
{
    /// <summary>
    /// 3Dビュー(Unity)側で判定する修飾キー
    /// </summary>
    public enum UnityModifierKeys
    {
        None,
        Alt,
        Control,
        Shift,
        Command
    }
}
