namespace LorviZa.Model
{
    /// <summary>
    /// 調整データ保存の種別
    /// </summary>
    public enum SaveDataTypes
    {
        // モードを識別できる状態で保存
        Sim,
        // 都度上書き保存
        OnSite,
        //CMS保存
        Cms,
    }
}
