using System;
namespace LorviZa.Model
{
    /// <summary>
    /// 入力アクションタイプ            
    /// </summary>
    [Serializable]
    public enum InputActionTypes
    {
        /// <summary> 選択． </summary>
        Select = 0,

        /// <summary> マルチ選択． </summary>
        MultipleSelect = 1,

        /// <summary> パン． </summary>
        Pan = 2,

        /// <summary> ズーム． </summary>
        Zoom = 3,

        /// <summary> ファーストパーソン回転． </summary>
        FirstPersonRotate = 4,

        /// <summary> コンテキストメニュー． </summary>
        ContextMenu = 5,

        /// <summary> 範囲選択． </summary>
        RangeSelect = 6,

        /// <summary> オービット． </summary>
        Orbit = 7,

        /// <summary> ドリー． </summary>
        Dolly = 8,

        /// <summary> 2Dビュー上面． </summary>
        TopView2D = 9,

        /// <summary> 2Dビュー正面． </summary>
        FrontView2D = 10,

        /// <summary> 2Dビュー側面． </summary>
        SideView2D = 11,

        /// <summary> 3Dビュー上面． </summary>
        TopView3D = 12,

        /// <summary> 3Dビュー正面． </summary>
        FrontView3D = 13,

        /// <summary> 3Dビュー側面． </summary>
        SideView3D = 14,

        /// <summary> 上下フリップ． </summary>
        FlipView = 15,

        /// <summary> クワッドビュー． </summary>
        QuadView = 16,

        /// <summary> すべて． </summary>
        FrameAll = 17,

        /// <summary> 手前． </summary>
        CameraShiftFront = 18,

        /// <summary> 後ろ． </summary>
        CameraShiftBack = 19,

        /// <summary> 上． </summary>
        CameraShiftTop = 20,

        /// <summary> フリー． </summary>
        FreeView3D = 21,

        /// <summary> カメラ等角． </summary>
        CycleIsometric = 22,

        /// <summary> ビュー設定． </summary>
        ToggleViewSettings = 23,

        /// <summary> 選択オブジェクトへのフォーカス． </summary>
        FocusonSelection = 24,

        /// <summary> 左． </summary>
        CameraShiftLeft = 25,

        /// <summary> 右． </summary>
        CameraShiftRight = 26,

        /// <summary> 下． </summary>
        CameraShiftBottom = 27,

        /// <summary> 選択モード． </summary>
        SelectMode = 28,

        /// <summary> Rotate(AR)． </summary>
        RotateMode = 29,

        /// <summary> コピー． </summary>
        Copy = 30,

        /// <summary> ペースト． </summary>
        Paste = 31,

        /// <summary> 表示/非表示切り替え． </summary>
        HideOrShow = 32,

        /// <summary> 寸法の表示/非表示切り替え． </summary>
        HideOrShowDimensions = 33,

        /// <summary> 移動モード． </summary>
        MoveMode = 34,

        /// <summary> リサイズ． </summary>
        ResizeMode = 35,

        /// <summary> Dimension用Mode． </summary>
        DimensionsMode = 36,

        /// <summary> 複製． </summary>
        Duplicate = 37,

        /// <summary> 削除． </summary>
        Delete = 38,

        /// <summary> ロック/ロック解除． </summary>
        LockOrUnlock = 39,

        /// <summary> グループ化/グループ化解除． </summary>
        GroupOrUngroup = 40,

        /// <summary> グリッドスナップ全体 10倍 上方向に移動． </summary>
        GridSnap10x = 41,

        /// <summary> プロジェクター/マーカーを1度回転． </summary>
        AngleSnap1 = 42,

        /// <summary> 調整モード時に上下方向キーで手動調整値10倍． </summary>
        AdjustValue10x = 43,

        /// <summary> 2Dビューで上矢印キーで上方向に移動． </summary>
        MoveUpin2DView = 44,

        /// <summary> 2Dビューで右矢印キーで右方向方向に移動． </summary>
        MoveRightin2DView = 45,

        /// <summary> グリッドスナップ全体 100倍 上方向に移動． </summary>
        GridSnap100x = 46,

        /// <summary> プロジェクター/マーカーを15度回転． </summary>
        AngleSnap15 = 47,

        /// <summary> 調整モード時に上下方向キーで手動調整値100倍． </summary>
        AdjustValue100x = 48,

        /// <summary> 2Dビューで下矢印キーで下方向に移動． </summary>
        MoveDownin2DView = 49,

        /// <summary> 2Dビューで左矢印キーで左方向方向に移動． </summary>
        MoveLeftin2DView = 50,

        /// <summary> スクリーンショットを撮る． </summary>
        TakeScreenshot = 51,

        /// <summary> エクスポートメニューを表示． </summary>
        ShowExportMenu = 52,

        /// <summary> スクリーンショット一覧を表示/非表示を切り替える． </summary>
        ShowScreenshotList = 53,

        /// <summary> ショートカット一覧を表示/非表示を切り替える． </summary>
        ShowOrHideShortcutList = 54,

        /// <summary> ファイルを保存する． </summary>
        SaveFile = 55,

        /// <summary> 名前をつけて保存する． </summary>
        SaveAs = 56,

        /// <summary> 元に戻す． </summary>
        Undo = 57,

        /// <summary> やり直し． </summary>
        Redo = 58,

        /// <summary> 左パネルを表示/非表示を切り替える． </summary>
        ShowOrHideLeftPanel = 59,

        /// <summary> 右パネルを表示/非表示を切り替える． </summary>
        ShowOrHideRightPanel = 60,
        // Names that callers in the other projects use, where no member above means the same
        AutoAdjust = 61,
        Collection = 62,
        LeftModelChange = 63,
        None = 64,
        None_P = 65,
        None_Q = 66,
        RightModelChange = 67,
        SelectObjectInLayer = 68,
        ShiftClick = 69,
        ToggleSelectObject = 70,
        VehicleElevationDecrement = 71,
        VehicleElevationIncrement = 72,
        VirtualSelect = 73,
        CmdSelectionMoveAlt0 = 74,
        CmdSelectionMoveAlt1 = 75,
        CmdSelectionMoveAlt2 = 76,
        CmdSelectionMoveOut = 77,
        CmdSelectionMoveShift0 = 78,
        CmdSelectionMoveShift1 = 79,
        CmdSelectionMoveShiftAlt0 = 80,
        CmdSelectionMoveShiftAlt1 = 81,
        CmdSelectionMoveShiftAlt2 = 82,
        CmdSelectionMoveShiftAlt3 = 83,
        CmdSelectionRotateRotateMode = 84,
        ViewSlectionCameraBase = 85,
        ViewSlectionWindow = 86,
    }
}
