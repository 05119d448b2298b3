namespace LorviZa.ViewModels
{
    /// <summary>
    /// ユニフォーミティ補正のモデルの種類（None は未設定）
    /// </summary>
    public enum UniformityModelType
    {
        None,
        Default,
        Ellipse,
    }
}
