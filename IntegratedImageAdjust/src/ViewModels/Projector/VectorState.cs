namespace LorviZa.ViewModels.Projector
{
    /// <summary>
    /// カメラの並べ方の向き（LayoutTypeDictionary の方向の文字列と同じ名前）
    /// </summary>
    public enum VectorState
    {
        Horizontal,
        Vertical,
    }
}
