using LorviZa.ViewModels.Contents;
using System.Windows.Controls;
using System.Windows;
using System;
using System.Collections.Generic;

namespace LorviZa.Models;

/// <summary>
/// Base record for one undoable step; DataType says which subclass carries the values, and the two
/// UI-part members are untyped objects.
/// </summary>
public class UndoHistory
{
    public HistoryType DataType { get; set; }
    public string ObjId { get; set; }
    public uint PageKind { get; set; }
    public Object OwnerUIParts { get; set; }
    public Object TriggerUIParts { get; set; }
}

/// <summary>
/// メニュー選択ページ変更
/// </summary>
public class UndoSwitchPageIndex : UndoHistory
{
    /// <summary>
    /// Stores both pages so one entry can step back to FromPage or forward to ToPage.
    /// </summary>
    public int FromPage { get; set; }
    public int ToPage { get; set; }
}

/// <summary>
/// M-. GeometricCorrectionの選択項目Idxを保持する
/// </summary>
public class UndoGeoEnable : UndoHistory
{
    /// <summary>
    /// 変更前:true false:未使用
    /// </summary>
    public bool OldValue { get; set; }

    /// <summary>
    /// 変更後 :true false:未使用
    /// </summary>
    public bool NewValue { get;set; }
}

/// <summary>
/// M-115 GeometricCorrection 補正データ保存先 指定して保持する
/// </summary>
public class UndoGeSaveIn : UndoHistory
{
    /// <summary>
    /// 変更前:本体対応0 カメラ対応1
    /// </summary>
    public int OldValue { get; set; }

    /// <summary>
    /// 変更後 :本体対応0 カメラ対応1
    /// </summary>
    public int NewValue { get; set; }
}

/// <summary>
/// M-110 GeometricCorrection 縦反転
/// </summary>
public class UndoGeoGridFlipV : UndoHistory
{
    /// <summary>
    /// 変更前:true false:未使用
    /// </summary>
    public bool OldValue { get; set; }

    /// <summary>
    /// 変更後 :true false:未使用
    /// </summary>
    public bool NewValue { get; set; }
}

/// <summary>
/// M-109 GeometricCorrection　横反転
/// </summary>
public class UndoGeoGridFlipH : UndoHistory
{
    /// <summary>
    /// 変更前:true false:未使用
    /// </summary>
    public bool OldValue { get; set; }

    /// <summary>
    /// 変更後 :true false:未使用
    /// </summary>
    public bool NewValue { get; set; }
}

/// <summary>
///　プロパティの値
/// </summary>
public class UndoCommonValue
{
    /// <summary>
    /// Only the member that suits the property's type is meant to hold data; the others keep their
    /// defaults, and ObjectValue starts as a new plain object rather than null.
    /// </summary>
    public int IntValue { get; set; }
    public bool BoolValue { get; set; }
    public double DoubleValue { get; set; }
    public string StringValue { get; set; } = "";
    public Object ObjectValue { get; set; } = new();
}

/// <summary>
/// プロパティ名と値
/// </summary>
public class UndoPropertyValue : UndoHistory
{
    /// <summary>
    /// A single step that holds both the old and new value of the named property.
    /// </summary>
    public string PropertyName { get; set; } = "";
    public UndoCommonValue OldValue { get; set; } = new();
    public UndoCommonValue NewValue { get; set; } = new();
}

/// <summary>
/// プロパティ名と値　リスト形式
/// </summary>
public class UndoPropertyValueList : UndoHistory
{
    /// <summary>
    /// Groups several property changes so they are undone as one step.
    /// </summary>
    public List<UndoPropertyValue> PropertyValues { get; set; } = new();
}

/// <summary>
/// M-127 GeometricCorrection カーブ補正のパターン指定
/// </summary>
public class UndoSwitchBezierView : UndoHistory
{
    /// <summary>
    /// 変更前　　true：Bezier false:Grids
    /// </summary>
    public bool OldValue { get; set; }

    /// <summary>
    /// 変更後 true：Bezier　false:Grids
    /// </summary>
    public bool NewValue { get; set; }
}

/// <summary>
/// M-36_GeometricCorrection 補正モード　エッジブレンド追従モードON
/// </summary>
public class CalculateEdgeData : UndoHistory
{
    /// <summary>
    /// 変更前　
    /// </summary>
    public List<ContentsDeviceManualAdjustSectionViewModel.CalculateEdgeDataView> OldValue { get; set; }

    /// <summary>
    /// 変更後 
    /// </summary>
    public List<ContentsDeviceManualAdjustSectionViewModel.CalculateEdgeDataView> NewValue { get; set; }
}

/// <summary>
/// Geometric 関連の　基本クラス
/// </summary>
public class UndoGeoWarpDataBase : UndoHistory
{
    /// <summary>
    /// 変更前 ※未使用
    /// </summary>
    public Service.RmiaPosition2D[] OldRealGridData { get; set; }

    /// <summary>
    /// 変更後   ※未使用
    /// </summary>
    public Service.RmiaPosition2D[] NewRealGridData { get; set; }

    /// <summary>
    /// 変更前
    /// </summary>
    public int OldBezierOpePointIdx { get; set; }

    /// <summary>
    /// 変更後  
    /// </summary>
    public int NewBezierOpePointIdx { get; set; }

    /// <summary>
    /// 変更前
    /// </summary>
    public List<Controls.RectIntersection> OldOptGridRectangles = new();
    /// <summary>
    /// 変更後
    /// </summary>
    public List<Controls.RectIntersection> NewOptGridRectangles = new();
    /// <summary>
    /// 変更前
    /// </summary>
    public List<Controls.RectIntersection> OldSelectedRectangles = new();
    /// <summary>
    /// 変更後
    /// </summary>
    public List<Controls.RectIntersection> NewSelectedRectangles= new();
}


/// <summary>
/// mousepad操作　ドラッグ ※未使用
/// </summary>
public class UndoMouseEvent : UndoGeoWarpDataBase
{
    /// <summary>
    /// Public fields rather than properties, so these are left out of any binding or serializer
    /// that only looks at properties.
    /// </summary>
    public bool IsMouseUp = false;
}

/// <summary>
/// BZ 操作
/// </summary>
public class UndoGeoPointBezier : UndoGeoWarpDataBase
{
    /// <summary>
    /// 変更前:true false:未使用
    /// </summary>
    public bool EnableBezierAction { get; set; }
}

/// <summary>
/// GeometricCorrection　グリッドサイズ変更 リスト形式
/// </summary>
public class UndoGeoSetGridSize : UndoGeoWarpDataBase
{
    /// <summary>
    /// Holds the grid-size property changes together with the warp data inherited from the base
    /// class.
    /// </summary>
    public List<UndoPropertyValue> PropertyValues { get; set; } = new();
}

/// <summary>
/// GeometricCorrection 登録グリッドの初期化
/// </summary>
public class UndoGeoResetGridPoint : UndoGeoWarpDataBase
{
}

/// <summary>
/// Projecter Progress ProjecterのwaitTimeの変更
/// </summary>
public class UndoPjProgressPropertyValue : UndoPropertyValue
{
}

/// <summary>
/// BasicSetting 矩形隅指定　Undo用クラス
/// </summary>
public class TransformUndoHistory : UndoHistory
{
    /// <summary>
    /// Operate and the two data members are fields; the data is typed as object, so a reader must
    /// cast it to whatever the operation stored.
    /// </summary>
    public TransformOperate Operate;
    /// <summary>
    /// 変更後データ
    /// </summary>
    public Object NewTransformDate;
    /// <summary>
    /// 変更前データ
    /// </summary>
    public Object OldTransformDate;
}

/// <summary>
/// BasicSetting 矩形隅指定　Undo用クラス リスト形式
/// </summary>
public class TransformUndoHistoryList : UndoHistory
{
    /// <summary>
    /// One step that covers several corner transforms together with their output IDs.
    /// </summary>
    public TransformOperate Operate;
    /// <summary>
    /// 矩形隅指定操作
    /// </summary>
    public List<TransformUndoHistory> TransformList { get; set; } = new();
    /// <summary>
    /// FMPの出力先配列
    /// </summary>
    public List<string> FMPOutPutIDs { get; set; } = new();
}

/// <summary>
/// FMP黒レベル補正の要素の選択を変更するUndoHistoryクラス
/// </summary>
public class UndoFmpBlackLevelChangeSelectionHistory : UndoHistory
{
    /// <summary>
    /// Selection indexes from before and after the change, for restoring either side.
    /// </summary>
    public int OldItemIndex { get; set; }

    /// <summary>
    /// OldSelectedElementGuid and OldSelectedBezierPointParentGuid may be null, but
    /// PointParentPolygonGuid is non-nullable and has no initialiser.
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

    // 更新前に親ポリゴンの座標配点を選択していた場合、その親ポリゴンのGUID（何も選択状態でなくてもあり。）
    public string? OldSelectedBezierPointParentGuid { get; set; }

    /// <summary>
    /// ポリゴンの座標ポイントを選択していた親ポリゴンのGuid（親ポリゴンの座標ポイントを変更するときのみ使用）
    /// </summary>
    public string PointParentPolygonGuid { get; set; }
}

/// <summary>
/// FMP黒レベル補正の要素をレイヤーで１つ上に移動させるUndoHistoryクラス
/// </summary>
public class UndoFmpBlackLevelLayerUpHistory : UndoHistory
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
    /// ポリゴンの座標ポイントを選択していた親ポリゴンのGuid（親ポリゴンの座標ポイントを変更するときのみ使用）
    /// </summary>
    public string PointParentPolygonGuid { get; set; }
}

/// <summary>
/// FMP黒レベル補正の要素をレイヤーで１つ下に移動させるUndoHistoryクラス
/// </summary>
public class UndoFmpBlackLevelLayerDownHistory : UndoHistory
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
    /// ポリゴンの座標ポイントを選択していた親ポリゴンのGuid（親ポリゴンの座標ポイントを変更するときのみ使用）
    /// </summary>
    public string PointParentPolygonGuid { get; set; }
}
