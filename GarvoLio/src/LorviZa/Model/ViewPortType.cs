namespace LorviZa.Model
{
    /// <summary>
    /// 3Dビューの表示形式 (ViewportManager), and the view a dimension (DimensionObject) is drawn in
    /// </summary>
    public enum ViewPortType
    {
        View3D,    // 3D表示。
        ThreeViews, // 3面図表示。 (4画面: 3D + 上面 + 正面 + 側面)
        TOP,       // 上面図 (TopCamera)
        FORWARD,   // 正面図 (FwdCamera)
        LEFT,      // 側面図 (LeftCamera)
        FPV,       // 一人称視点
        None,      // 未設定
        // Views the program compares with and never sets (DeviceList3DSimulatorPageViewModel).
        WORLD,
        USER1,
        Isometric,
        STEL_VIEW,
        ViewPort1,
        ViewPort2,
        AR,        // a dimension set to it is not shown (DimensionAppearancePageViewModel)
    }
}
