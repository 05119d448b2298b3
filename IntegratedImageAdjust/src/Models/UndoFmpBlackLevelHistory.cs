using LorviZa.Model;
using System.Collections.Generic;
using System.Windows;

namespace LorviZa.Models;

/// <summary>
/// FMP黒レベル補正のポリゴン1件分の復元情報（追加・削除・一括変更のUndoHistoryで使用）
/// </summary>
public class UndoFmpBlackLevelCustomPolygonItemInfo
{
    /// <summary>
    /// ポリゴンのGUID
    /// </summary>
    public string Guid { get; set; } = "";

    /// <summary>
    /// ポリゴンの種別（PolygonTypeの値）
    /// </summary>
    public int Type { get; set; }

    /// <summary>
    /// 有効/無効
    /// </summary>
    public bool Enable { get; set; }

    /// <summary>
    /// 一覧（PolygonList）での位置
    /// </summary>
    public int ModelIndex { get; set; }

    /// <summary>
    /// ポリゴンのデータ（AutoAdjustの場合はnull）
    /// </summary>
    public BlackLevelLocation? Data { get; set; }

    /// <summary>
    /// PolygonDataListでの位置（AutoAdjustの場合は-1）
    /// </summary>
    public int DataIndex { get; set; }

    /// <summary>
    /// ポリゴンの座標ポイントのKey
    /// </summary>
    public List<string>? PointKeys { get; set; }
}

/// <summary>
/// FMP黒レベル補正のポリゴンを追加するUndoHistoryクラス
/// </summary>
public class UndoFmpBlackLevelAddCustomPolygonHistory : UndoHistory
{
    /// <summary>
    /// 追加したポリゴン
    /// </summary>
    public UndoFmpBlackLevelCustomPolygonItemInfo AddedItem { get; set; }
}

/// <summary>
/// FMP黒レベル補正のポリゴンの有効/無効を変更するUndoHistoryクラス
/// </summary>
public class UndoFmpBlackLevelChangeCustomPolygonEnableHistory : UndoHistory
{
    /// <summary>
    /// 変更前の有効/無効
    /// </summary>
    public bool OldValue { get; set; }

    /// <summary>
    /// 変更後の有効/無効
    /// </summary>
    public bool NewValue { get; set; }

    /// <summary>
    /// 変更前に選択していた一覧の位置
    /// </summary>
    public int OldItemIndex { get; set; }

    /// <summary>
    /// 変更したポリゴンの一覧の位置
    /// </summary>
    public int NewItemIndex { get; set; }

    /// <summary>
    /// 更新前の選択していた要素の種類
    /// </summary>
    public FmpBlackLevelSelectableElementType OldSelectedElementType { get; set; }

    /// <summary>
    /// 更新前の選択していた要素のID
    /// </summary>
    public string? OldSelectedElementGuid { get; set; }

    /// <summary>
    /// 更新前に親ポリゴンの座標配点を選択していた場合、その親ポリゴンのGUID
    /// </summary>
    public string? OldSelectedBezierPointParentGuid { get; set; }

    /// <summary>
    /// ポリゴンの座標ポイントを選択していた親ポリゴンのGuid
    /// </summary>
    public string? PointParentPolygonGuid { get; set; }
}

/// <summary>
/// FMP黒レベル補正のポリゴンを削除するUndoHistoryクラス
/// </summary>
public class UndoFmpBlackLevelDeleteCustomPolygonHistory : UndoHistory
{
    /// <summary>
    /// 削除したポリゴン
    /// </summary>
    public UndoFmpBlackLevelCustomPolygonItemInfo DeletedItem { get; set; }

    /// <summary>
    /// 削除前に選択していた一覧の位置
    /// </summary>
    public int OldItemIndex { get; set; }

    /// <summary>
    /// 削除したポリゴンの一覧の位置
    /// </summary>
    public int DeletedItemIndex { get; set; }

    /// <summary>
    /// 更新前の選択していた要素の種類
    /// </summary>
    public FmpBlackLevelSelectableElementType OldSelectedElementType { get; set; }

    /// <summary>
    /// 更新前の選択していた要素のID
    /// </summary>
    public string? OldSelectedElementGuid { get; set; }

    /// <summary>
    /// 更新前に親ポリゴンの座標配点を選択していた場合、その親ポリゴンのGUID
    /// </summary>
    public string? OldSelectedBezierPointParentGuid { get; set; }

    /// <summary>
    /// ポリゴンの座標ポイントを選択していた親ポリゴンのGuid
    /// </summary>
    public string? PointParentPolygonGuid { get; set; }
}

/// <summary>
/// FMP黒レベル補正の色（Solid / Brightness）を変更するUndoHistoryクラス
/// </summary>
public class UndoFmpBlackLevelChangeColorsHistory : UndoHistory
{
    /// <summary>
    /// リセットボタンによる変更か
    /// </summary>
    public bool IsReset { get; set; }

    /// <summary>
    /// 変更した色の種類
    /// </summary>
    public FmpBlackLevelColorType ColorType { get; set; }

    /// <summary>
    /// 変更した成分（"R" / "G" / "B"）
    /// </summary>
    public string RGB { get; set; } = "";

    /// <summary>
    /// 変更前のRGB
    /// </summary>
    public int OldRed { get; set; }
    public int OldGreen { get; set; }
    public int OldBlue { get; set; }

    /// <summary>
    /// 変更後のRGB
    /// </summary>
    public int NewRed { get; set; }
    public int NewGreen { get; set; }
    public int NewBlue { get; set; }
}

/// <summary>
/// FMP黒レベル補正のポリゴンを一括で変更（リセット、エッジブレンドから生成）するUndoHistoryクラス
/// </summary>
public class UndoFmpBlackLevelBatchChangePolygonsHistory : UndoHistory
{
    /// <summary>
    /// 操作の種類
    /// </summary>
    public FmpBlackLevelBatchChangePolygonsOperationType OperationType { get; set; }

    /// <summary>
    /// 削除したポリゴン
    /// </summary>
    public List<UndoFmpBlackLevelCustomPolygonItemInfo> DeletedItems { get; set; } = new();

    /// <summary>
    /// 追加したポリゴン
    /// </summary>
    public List<UndoFmpBlackLevelCustomPolygonItemInfo> AddedItems { get; set; } = new();

    /// <summary>
    /// 更新前の選択していた要素の種類
    /// </summary>
    public FmpBlackLevelSelectableElementType OldSelectedElementType { get; set; }

    /// <summary>
    /// 更新前の選択していた要素のID
    /// </summary>
    public string? OldSelectedElementGuid { get; set; }

    /// <summary>
    /// 更新前に親ポリゴンの座標配点を選択していた場合、その親ポリゴンのGUID
    /// </summary>
    public string? OldSelectedBezierPointParentGuid { get; set; }

    /// <summary>
    /// ポリゴンの座標ポイントを選択していた親ポリゴンのGuid
    /// </summary>
    public string? PointParentPolygonGuid { get; set; }
}

/// <summary>
/// FMP黒レベル補正のポリゴン・画像を移動するUndoHistoryクラス
/// </summary>
public class UndoFmpBlackLevelChangeMoveElementHistory : UndoHistory
{
    /// <summary>
    /// 更新前の選択していた要素の種類
    /// </summary>
    public FmpBlackLevelSelectableElementType OldSelectedElementType { get; set; }

    /// <summary>
    /// 更新前の選択していた要素のID
    /// </summary>
    public string? OldSelectedElementGuid { get; set; }

    /// <summary>
    /// 更新前に親ポリゴンの座標配点を選択していた場合、その親ポリゴンのGUID
    /// </summary>
    public string? OldSelectedBezierPointParentGuid { get; set; }

    /// <summary>
    /// 更新前に座標ポイントを選択していた場合、その親ポリゴンのGUID
    /// </summary>
    public string? OldPointParentPolygonGuid { get; set; }

    /// <summary>
    /// 移動した要素のGUID
    /// </summary>
    public string? MovedElementGuid { get; set; }

    /// <summary>
    /// 移動前の位置
    /// </summary>
    public Point OldPosition { get; set; }

    /// <summary>
    /// 移動後の位置
    /// </summary>
    public Point NewPosition { get; set; }
}

/// <summary>
/// FMP黒レベル補正の座標ポイント・ベジェハンドルを移動するUndoHistoryクラス
/// </summary>
public class UndoFmpBlackLevelChangeMoveThumbHistory : UndoHistory
{
    /// <summary>
    /// 更新前の選択していた要素の種類
    /// </summary>
    public FmpBlackLevelSelectableElementType OldSelectedElementType { get; set; }

    /// <summary>
    /// 更新前の選択していた要素のID
    /// </summary>
    public string? OldSelectedElementGuid { get; set; }

    /// <summary>
    /// 更新前に親ポリゴンの座標配点を選択していた場合、その親ポリゴンのGUID
    /// </summary>
    public string? OldSelectedBezierPointParentGuid { get; set; }

    /// <summary>
    /// 移動したポイントのKey（ベジェハンドルの場合はnull）
    /// </summary>
    public string? MovedThumbGuid { get; set; }

    /// <summary>
    /// 移動したThumbの種類
    /// </summary>
    public FmpBlackLevelSelectableElementType MovedThumbType { get; set; }

    /// <summary>
    /// 移動前の位置
    /// </summary>
    public Point OldPosition { get; set; }

    /// <summary>
    /// 移動後の位置
    /// </summary>
    public Point NewPosition { get; set; }
}

/// <summary>
/// FMP黒レベル補正 横反転
/// </summary>
public class UndoFmpBLFlipH : UndoHistory
{
}

/// <summary>
/// FMP黒レベル補正 縦反転
/// </summary>
public class UndoFmpBLFlipV : UndoHistory
{
}

/// <summary>
/// FMP黒レベル補正 ポリゴンの辺からポイントを追加
/// </summary>
public class UndoFmpBLAddPointFromBorder : UndoHistory
{
    /// <summary>
    /// 追加した位置（ポリゴン基準）
    /// </summary>
    public Point AnchorPoint { get; set; }

    /// <summary>
    /// 追加したポイントのm_anchorPointsでの位置
    /// </summary>
    public int IndexInAnchorPoints { get; set; }
}

/// <summary>
/// FMP黒レベル補正 選択中のポイントと同じ位置にポイントを追加
/// </summary>
public class UndoFmpBLAddPointFromPoint : UndoHistory
{
    /// <summary>
    /// 追加したポイントのm_anchorPointsでの位置
    /// </summary>
    public int IndexInAnchorPoints { get; set; }
}

/// <summary>
/// FMP黒レベル補正 ポイントを削除
/// </summary>
public class UndoFmpBLDeletePoint : UndoHistory
{
    public int Zindex { get; set; }
    public bool IsEnableBezier { get; set; }
    public bool IsSelected { get; set; }

    /// <summary>
    /// 削除したポイントのm_anchorPointsでの位置 / ポリゴン内での位置
    /// </summary>
    public int IndexInAnchorPoints { get; set; }
    public int IndexInCurrentPolygon { get; set; }

    /// <summary>
    /// 削除したポイントの位置（ポリゴン基準）と制御点
    /// </summary>
    public Point AnchorPoint { get; set; }
    public Point ControlPointLeft { get; set; }
    public Point ControlPointRight { get; set; }

    /// <summary>
    /// ベジェハンドルを復元するか、復元時のハンドルの選択状態
    /// </summary>
    public bool IsRestoreBezier { get; set; }
    public bool IsSelected1 { get; set; }
    public bool IsSelected2 { get; set; }
}

/// <summary>
/// FMP黒レベル補正 ポイントのベジェを有効化
/// </summary>
public class UndoFmpBLEnableBezier : UndoHistory
{
    /// <summary>
    /// 有効化したポイントのm_anchorPointsでの位置と選択状態
    /// </summary>
    public int IndexInAnchorPoints { get; set; }
    public bool IsSelected { get; set; }

    /// <summary>
    /// 有効化前にハンドルを持っていたポイントの位置と選択状態、そのハンドルの制御点
    /// </summary>
    public int IndexInAnchorPointsOld { get; set; }
    public bool IsSelectedOld { get; set; }
    public Point ControlPointLeft { get; set; }
    public Point ControlPointRight { get; set; }

    /// <summary>
    /// ベジェハンドルを復元するか、復元時のハンドルの選択状態
    /// </summary>
    public bool IsRestoreBezier { get; set; }
    public bool IsSelected1 { get; set; }
    public bool IsSelected2 { get; set; }
}

/// <summary>
/// FMP黒レベル補正 ポイントのベジェを無効化
/// </summary>
public class UndoFmpBLDisableBezier : UndoHistory
{
    /// <summary>
    /// 無効化したポイントのm_anchorPointsでの位置 / ポリゴン内での位置
    /// </summary>
    public int IndexInAnchorPoints { get; set; }
    public int IndexInCurrentPolygon { get; set; }

    /// <summary>
    /// 無効化前の制御点
    /// </summary>
    public Point ControlPointLeft { get; set; }
    public Point ControlPointRight { get; set; }

    /// <summary>
    /// ベジェハンドルを復元するか、復元時のハンドルの選択状態
    /// </summary>
    public bool IsRestoreBezier { get; set; }
    public bool IsSelected1 { get; set; }
    public bool IsSelected2 { get; set; }
}
