namespace LorviZa.ViewModels.Projector
{
    /// <summary>
    /// 有効・無効（WarpAdjustData.IsGeoEnable などの値：1 が有効）
    /// </summary>
    public enum IIAEnableType
    {
        IIA_ENABLE_TYPE_OFF = 0,
        IIA_ENABLE_TYPE_ON = 1,
    }
}
