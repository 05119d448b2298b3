using System.Windows.Interop;

namespace LorviZa.Models;

/// <summary>
/// 選択可能な要素の種別
/// </summary>
public enum FmpBlackLevelSelectableElementType
{
    /// <summary>
    /// ポリゴン
    /// </summary>
    Polygon = 0,

    /// <summary>
    /// イメージ
    /// </summary>
    Image = 1,

    /// <summary>
    /// 端点
    /// </summary>
    Point = 2,

    /// <summary>
    /// ベジエ制御点1
    /// </summary>
    BezierPoint1 = 3,

    /// <summary>
    /// ベジエ制御点2
    /// </summary>
    BezierPoint2 = 4,

    /// <summary>
    /// ブランク要素（移動不可）
    /// </summary>
    Blank = 99,
}

/// <summary>
/// 色タイプ
/// </summary>
public enum FmpBlackLevelColorType
{
    /// <summary>
    /// 単色
    /// </summary>
    Solid = 0,

    /// <summary>
    /// グラデーション
    /// </summary>
    Brightness = 1,
}

    /// <summary>
    /// ポリゴンのバッチ変更出力操作の種類
    /// </summary>
    public enum FmpBlackLevelBatchChangePolygonsOperationType
    {
        /// <summary>
        /// エッジブレンディング定義情報からポリゴン定義情報を生成
        /// </summary>
        GeneratePolygonsFromEdgeBlending = 0,

        /// <summary>
        /// リセット
        /// </summary>
        Reset = 1,
    }
