using System;
namespace LorviZa.Model
{
    /// <summary>
    /// 描画モード種別
    /// </summary>
    [Serializable]
    public enum EditModeType
    {
        // 散布図 表示モード : サーフェイスモード
        // サーフェイスモード：Region算出方式で算出した変化量をサーフェイスでリアルタイム描画する
        Surface,

        // 散布図 表示モード : シェーディングモード
        // シェーディングモード：Region算出方式で算出した変化量をシェーディング技術によって、リアルタイム描画する
        Shading,

        // 散布図 表示モード : ワイヤーフレームモード
        // ワイヤーフレームモード：Region算出方式で算出した変化量をワイヤーフレームでリアルタイム描画する
        Wireframe,


        // 視覚補正モード : シェーディングモード
        // 表示内容はSurface上に表示のため統合

        // 視覚補正モード : ライトマップモード
        // ライトマップモード：Pixel算出方式で算出した視覚補正データの変化量を、リアルタイム描画する
        LightMap,
        // Names that callers in the other projects use, where no member above means the same
        CalibrationView,
        Camera,
        CursorOFF,
        Edit,
        EditObject,
        Lay,
        None,
        Off,
        On,
        Pik,
        VSMode,
        NORMAL,
        NormalMode,
        PREVIEW,
        Play,
        Simulation,
    }
}
