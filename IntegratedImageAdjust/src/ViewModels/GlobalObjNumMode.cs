using LorviZa.Model;

namespace LorviZa.ViewModels
{
  /// <summary>
  /// Default upper limits on how many objects of each type may exist.
  /// </summary>
  public class GlobalObjNumMode
  {
    /// <summary>
    /// ObjectTypes.ContentsAreaMedia の上限数
    /// </summary>
    public int Contentsarea_Media_Num
    {
      get;
      set;
    }

    /// <summary>
    /// ObjectTypes.ContentsAreaPJ の上限数
    /// </summary>
    public int Contentsarea_Projector_Num
    {
      get;
      set;
    }

    /// <summary>
    /// ObjectTypes.Media の上限数
    /// </summary>
    public int Media_Num
    {
      get;
      set;
    }

    /// <summary>
    /// ObjectTypes.Projector の上限数
    /// </summary>
    public int Projector_Num
    {
      get;
      set;
    }

    /// <summary>
    /// ObjectTypes.Camera の上限数
    /// </summary>
    public int Camera_Num
    {
      get;
      set;
    }

    /// <summary>
    /// ObjectTypes.Lignt の上限数
    /// </summary>
    public int Light_Num
    {
      get;
      set;
    }

    /// <summary>
    /// ObjectTypes.Structure の上限数
    /// </summary>
    public int Structure_Num
    {
      get;
      set;
    }
    /// <summary>
    /// ObjectTypes.Import_Obj_Num の上限数
    /// </summary>
    public int Import_Obj_Num
    {
      get;
      set;
    }

    /// <summary>
    /// ObjectTypes.LedDisplayの上限数
    /// </summary>
    public int LedDisplay_Num
    {
      get;
      set;
    }

    /// <summary>
    /// ObjectTypes.Collectionの上限数
    /// </summary>
    public int Collection_Num
    {
      get;
      set;
    }

    public GlobalObjNumMode()
    {
      // Every type defaults to 99 except imported objects.
      Contentsarea_Media_Num = 99;
      Contentsarea_Projector_Num = 99;
      Media_Num = 99;
      Projector_Num = 99;
      Camera_Num = 99;
      Light_Num = 99;
      Structure_Num = 99;
      // Imported objects are capped at 9, far below the other types.
      Import_Obj_Num = 9;
      LedDisplay_Num = 99;
      Collection_Num = 99;
    }
  }
}
