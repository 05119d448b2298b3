/*
 * Three-valued operation code; NONE is the zero default.
 */
namespace LorviZa.ViewModels.Messager
{
    /// <summary>
    /// カーソル（格子点）の行・列の追加か削除か
    /// </summary>
    public enum InsertType
    {
        NONE,
        INSERT,
        DELETE,
    }
}
