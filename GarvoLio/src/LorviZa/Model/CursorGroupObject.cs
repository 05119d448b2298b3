namespace LorviZa.Model
{
    /// <summary>
    /// カーソルグループ (ObjectTypes.CursorGroup), held in MasterDataSet.CursorGroupList
    /// </summary>
    [System.Serializable]
    public class CursorGroupObject : BaseObject
    {
    }
}
