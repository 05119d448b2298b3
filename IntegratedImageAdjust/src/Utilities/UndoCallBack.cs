namespace LorviZa.Utilities
{
    /// <summary>
    /// Called to take back the change an UndoContent records.
    /// </summary>
    public delegate void UndoCallBack(UndoContent undoContent);
}
