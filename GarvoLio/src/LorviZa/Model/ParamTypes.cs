namespace LorviZa.Model
{
    /// <summary>
    /// パラメーター種別
    /// </summary>
    public enum ParamTypes
    {
        //レイアウト一部修正
        AutoAdjustLayout,
    }
}
