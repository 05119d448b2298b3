namespace LorviZa.Model
{
    /// <summary>
    /// カーソルオブジェクト (ObjectTypes.Cursor), held in MasterDataSet.CursorList
    /// </summary>
    [System.Serializable]
    public class CursorObject : GeneralObject
    {
    }
}
