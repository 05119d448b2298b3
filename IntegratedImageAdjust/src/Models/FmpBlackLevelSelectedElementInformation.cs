namespace LorviZa.Models;

/// <summary>
/// FMP黒レベル補正の画面で選択している要素の情報（Undo履歴に記録するため取得）
/// </summary>
public class FmpBlackLevelSelectedElementInformation
{
    /// <summary>
    /// 選択していた要素の種類
    /// </summary>
    public FmpBlackLevelSelectableElementType SelectedElementType { get; set; }

    /// <summary>
    /// 選択していた要素のID
    /// </summary>
    public string? SelectedElementGuid { get; set; }

    /// <summary>
    /// ベジェハンドルを選択していた場合、その親ポイントのKey
    /// </summary>
    public string? BezierPointParentGuid { get; set; }

    /// <summary>
    /// 座標ポイントを選択していた場合、その親ポリゴンのGUID
    /// </summary>
    public string? PointParentPolygonGuid { get; set; }
}
