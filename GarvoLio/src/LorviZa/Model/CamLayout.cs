/*
 * Serializable model of one camera in a content area: its ID, the projector layout cell and
 * projectors it is linked to, one auto-adjust history list per adjustment type, and progress flags
 * for grid detection and exposure. Every list and string property here starts non-null and empty,
 * so a fresh object can be added to without null checks; LatestGeoHistory is the only property
 * here left null by default. The controller uses CameraID to look up each camera's controller, and
 * saves geometry results into the first camera's GeoHistory.
 */
using System;
using System.Collections.Generic;

namespace LorviZa.Model
{
    /// <summary>
    /// コンテンツ領域の中の1台のカメラの配置と調整履歴
    /// </summary>
    [Serializable]
    public class CamLayout : BaseObject
    {
        /// <summary>
        /// Key passed to the camera-controller and object lookups; it defaults to empty rather than
        /// null.
        /// </summary>
        public string CameraID { get; set; } = string.Empty;
        /// <summary>Row and column of the projector layout area the camera is linked to.</summary>
        public int PjLayoutRow { get; set; }
        public int PjLayoutColumn { get; set; }

        /// <summary> このカメラで撮影するプロジェクター (PjLayout.ObjId) </summary>
        public List<string> PjObjIdList { get; set; } = new List<string>();
        /// <summary> 画面で選択されたプロジェクター (PjLayout.ObjId) </summary>
        public List<string> UiPjObjIdList { get; set; } = new List<string>();
        /// <summary> プロジェクターごとのフィルター </summary>
        public List<PjFilterState> PjObjectFilterList { get; set; } = new List<PjFilterState>();

        /// <summary> 自動調整履歴 </summary>
        public List<AutoAdjustHistory> GeoHistory { get; set; } = new List<AutoAdjustHistory>();
        /// <summary>
        /// Each history list starts empty, so code taking its Last() entry needs at least one saved
        /// entry first.
        /// </summary>
        public List<AutoAdjustHistory> GeoFSHistory { get; set; } = new List<AutoAdjustHistory>();
        public List<AutoAdjustHistory> ColorHistory { get; set; } = new List<AutoAdjustHistory>();
        public List<AutoAdjustHistory> MaskingHistory { get; set; } = new List<AutoAdjustHistory>();
        public List<AutoAdjustHistory> BlackLevelHistory { get; set; } = new List<AutoAdjustHistory>();
        /// <summary>
        /// Both indices default to 0 and are not checked against their history lists here.
        /// </summary>
        public int GeoSelectHistoryIndex { get; set; }
        public int MaskSelectHistoryIndex { get; set; }
        /// <summary> 編集中の幾何補正設定 </summary>
        public AutoAdjustHistory GeoSetting { get; set; } = new AutoAdjustHistory();
        /// <summary> 最後に適用した幾何補正 (null: なし) </summary>
        public AutoAdjustHistory LatestGeoHistory { get; set; }

        /// <summary>
        /// All these flags start false on a newly created object.
        /// </summary>
        public bool IsDetectGridDone { get; set; }
        public bool IsExposureGridDone { get; set; }
        public bool IsDetectGridParameterChanged { get; set; }
        public bool IsReDetectGridForGeo { get; set; }
        public bool IsReDetectGridForMask { get; set; }
        public bool IsReDetectGridForGeoGamma { get; set; }
        public bool FeaturePointEnable { get; set; }
        public bool OpenOldProjectForMask { get; set; }
        public bool OpenOldProjectForGeo { get; set; }
        /// <summary> 露出調整のエラーコード (空: エラーなし) </summary>
        public string ExposureResults { get; set; } = string.Empty;
    }
}
