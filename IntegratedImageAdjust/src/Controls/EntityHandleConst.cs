namespace LorviZa.Controls;

/// <summary>
/// Unitenum
/// </summary>
public enum Unit
{
    /// <summary>
    /// 単位：cm
    /// </summary>
    Cm,

    /// <summary>
    /// 単位：inch
    /// </summary>
    Inch
}

/// <summary>
/// AnchorPointTypeenum
/// </summary>
public enum AnchorPointType
{
    /// <summary>
    /// null
    /// </summary>
    None = 0,

    /// <summary>
    /// ↑
    /// </summary>
    N,

    /// <summary>
    /// ↓
    /// </summary>
    S,

    /// <summary>
    /// ←
    /// </summary>
    W,

    /// <summary>
    /// →
    /// </summary>
    E,

    /// <summary>
    /// ↗
    /// </summary>
    NE,

    /// <summary>
    /// ↙
    /// </summary>
    SW,

    /// <summary>
    /// ↖
    /// </summary>
    NW,

    /// <summary>
    /// ↘
    /// </summary>
    SE
}

/// <summary>
/// MarksLocationenum
/// </summary>
public enum MarksLocation
{
    /// <summary>
    /// 上
    /// </summary>
    Up,

    /// <summary>
    /// 下
    /// </summary>
    Down
}

/// <summary>
/// 選択ツールタイプ
/// </summary>
public enum SelectTools
{
    /// <summary>
    /// null
    /// </summary>
    None = 0,

    /// <summary>
    /// 選択
    /// </summary>
    Selector = 1,

    /// <summary>
    /// Bezier
    /// </summary>
    Bezier = 2,

    /// <summary>
    /// Add
    /// </summary>
    Add = 3,

    /// <summary>
    /// Subtract
    /// </summary>
    Subtract = 4
}

/// <summary>
/// 文字の表示位置
/// </summary>
public enum TextShowPosition
{
    /// <summary>
    /// 非表示
    /// </summary>
    NunVisible = -1,

    /// <summary>
    /// ↖
    /// </summary>
    LeftUp = 1,

    /// <summary>
    /// ↗
    /// </summary>
    RightUp = 2,

    /// <summary>
    /// ↘
    /// </summary>
    RightDown = 3,

    /// <summary>
    /// ↙
    /// </summary>
    LeftDown = 4
}
