namespace LorviZa.Model
{
    /// <summary>
    /// 3Dビューの表示形式
    /// </summary>
    public enum ViewPortType
    {
        View3D,    // 3D表示。
        ThreeViews, // 3面図表示。
    }
}
