/*
 * Stores one automatic adjustment result: its name, update time and file path, result and data
 * kinds, cursor data, screen type and counts, margin and mask data, black-level and color-matching
 * data, blending overlaps, and a storage kind per PjId. Each property reads and writes a backing
 * field whose initializer supplies the default, so the lists, the dictionary and the nested
 * objects are non-null on a new instance. DeepClone first copies every field at once, then
 * replaces each collection and nested object with a fresh copy, so edits to the clone do not reach
 * the original.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorviZa.Model
{
    /// <summary>
    /// 自動調整結果の保持クラス
    /// </summary>
    [Serializable]
    public class AutoAdjustHistory
    {
        #region Field
        private string _name = string.Empty;
        private string _updateTime = string.Empty;
        private string _filePath = string.Empty;
        private AdjustResultTypes _adjustResult;
        private AdjustDataTypes _adjustDataType;
        /// <summary>
        /// Starts as an empty list rather than null, so DeepClone's Select over it works on a fresh
        /// instance and yields an empty copy.
        /// </summary>
        private List<CursorInfo> _cursorInfoList = new List<CursorInfo>();
        private bool _cursorInfoInitialDone = false;
        private int _screenType;
        /// <summary>
        /// NumV and NumH both start at 2 rather than 0.
        /// </summary>
        private int _numV = 2;
        private int _numH = 2;
        private bool _marginEnable;
        private int _autoMasking;
        private List<IIAPoint> _marginSettings = new List<IIAPoint>();
        private MaskAdjustData _maskAdjustData = new MaskAdjustData();
        private BlackLevelDataModel _blackLevelData = new BlackLevelDataModel();
        private int _unitType;
        /// <summary>
        /// Width and height both default to 3840, so a new instance reports 3840 by 3840 until real
        /// values are set.
        /// </summary>
        private double _marginSettingPixelWidth = 3840;
        private double _marginSettingPixelHeight = 3840;
        private AutoColorMatching _colorMatching = new AutoColorMatching();
        /// <summary>
        /// The float literal 0f converts exactly to the double 0.0, so all four overlap values
        /// start at zero.
        /// </summary>
        private double _blendingX_Overlap = 0f;
        private double _blendingY_Overlap = 0f;
        private double _blendingX_Overlap_Pixel = 0f;
        private double _blendingY_Overlap_Pixel = 0f;
        private bool _blendingX_Overlap_Auto = false;
        private bool _blendingY_Overlap_Auto = false;
        /// <summary>
        /// Starts empty. DeepClone copies it with the Dictionary copy constructor, and that copy is
        /// enough because the values are ints.
        /// </summary>
        private Dictionary<string, int> _pjGeoStorageType = new Dictionary<string, int>();
        private int _pjMaskStorageType;
        private int _coordinateIdx = 0;
        private int _targetValueIdx = 0;
        private bool _isGeoAdjustDataLocked = false;
        private bool _isGeoOriginalHistoryNeedUpdate = false;//データが開かれた時点でオリジナルの場合は0、一時保存とか行った際に更新された場合に内容が更新したかをチェックするフラグ
        #endregion Field

        public AdjustResultTypes AdjustResult { get => _adjustResult; set => _adjustResult = value; }
        public AdjustDataTypes AdjustDataType { get => _adjustDataType; set => _adjustDataType = value; }
        public string Name { get => _name; set => _name = value; }
        public string UpdateTime { get => _updateTime; set => _updateTime = value; }
        public string FilePath { get => _filePath; set => _filePath = value; }
        public List<CursorInfo> CursorInfoList { get => _cursorInfoList; set => _cursorInfoList = value; }
        public int ScreenType { get => _screenType; set => _screenType = value; }
        public int NumV { get => _numV; set => _numV = value; }
        public int NumH { get => _numH; set => _numH = value; }
        /// <summary>
        /// The property is spelled MarginEnbale while its field is _marginEnable. Serializers that
        /// go by property names store it as MarginEnbale, so renaming the property would keep data
        /// saved under that name from loading.
        /// </summary>
        public bool MarginEnbale { get => _marginEnable; set => _marginEnable = value; }
        public int AutoMasking { get => _autoMasking; set => _autoMasking = value; }
        public List<IIAPoint> MarginSettings { get => _marginSettings; set => _marginSettings = value; }
        public MaskAdjustData MaskAdjustData { get => _maskAdjustData; set => _maskAdjustData = value; }
        public BlackLevelDataModel BlackLevelData { get => _blackLevelData; set => _blackLevelData = value; }
        public int UnitType { get => _unitType; set => _unitType = value; }
        public double MarginSettingPixelWidth { get => _marginSettingPixelWidth; set => _marginSettingPixelWidth = value; }
        public double MarginSettingPixelHeight { get => _marginSettingPixelHeight; set => _marginSettingPixelHeight = value; }
        public AutoColorMatching ColorMatching { get => _colorMatching; set => _colorMatching = value; }
        public double BlendingX_Overlap { get => _blendingX_Overlap; set => _blendingX_Overlap = value; }
        public double BlendingY_Overlap { get => _blendingY_Overlap; set => _blendingY_Overlap = value; }
        public double BlendingX_Overlap_Pixel { get => _blendingX_Overlap_Pixel; set => _blendingX_Overlap_Pixel = value; }
        public double BlendingY_Overlap_Pixel { get => _blendingY_Overlap_Pixel; set => _blendingY_Overlap_Pixel = value; }
        public bool BlendingX_Overlap_Auto { get => _blendingX_Overlap_Auto; set => _blendingX_Overlap_Auto = value; }
        public bool BlendingY_Overlap_Auto { get => _blendingY_Overlap_Auto; set => _blendingY_Overlap_Auto = value; }
        /// <summary>{Key:PjId,Value:0:正常|1:推定|2:ブレンディングから}</summary>
        public Dictionary<string, int> PjGeoStorageType { get => _pjGeoStorageType; set => _pjGeoStorageType = value; }
        public int PjMaskStorageType { get => _pjMaskStorageType; set => _pjMaskStorageType = value; }
        public int CoordinateIdx { get => _coordinateIdx; set => _coordinateIdx = value; }
        public int TargetValueIdx { get => _targetValueIdx; set => _targetValueIdx = value; }
        public bool IsGeoAdjustDataLocked { get => _isGeoAdjustDataLocked; set => _isGeoAdjustDataLocked = value; }
        public bool IsGeoOriginalHistoryNeedUpdate { get => _isGeoOriginalHistoryNeedUpdate; set => _isGeoOriginalHistoryNeedUpdate = value; }
        public bool CursorInfoInitialDone { get => _cursorInfoInitialDone; set => _cursorInfoInitialDone = value; }

        /// <summary>
        /// クローン
        /// </summary>
        /// <returns></returns>
        public AutoAdjustHistory DeepClone()
        {
            // MemberwiseClone copies every field as it is. Value types and strings are then
            // independent, but the lists, the dictionary and the nested objects stay shared with
            // the original until the lines below replace them.
            AutoAdjustHistory copy = (AutoAdjustHistory)this.MemberwiseClone();

            // CursorInfoListクローン
            copy.CursorInfoList = new List<CursorInfo>(CursorInfoList.Select(n => n.DeepClone()));
            // Each point is copied through its own DeepClone into a new list, in the same order
            // and count, so changing a margin point on the clone leaves the original's points
            // untouched.
            copy.MarginSettings = new List<IIAPoint>(MarginSettings.Select(n => n.DeepClone()));

            // These three nested objects are replaced by their own DeepClone results. How deep
            // each copy goes is decided by that type's method; for ColorMatching, the color info
            // list is copied item by item.
            copy.MaskAdjustData = this.MaskAdjustData.DeepClone();
            copy.BlackLevelData = this.BlackLevelData.DeepClone();
            copy.ColorMatching = this.ColorMatching.DeepClone();
            // Copies every key-value pair into a new dictionary, so adding or changing an entry on
            // the clone leaves the original's dictionary as it was.
            copy.PjGeoStorageType = new Dictionary<string, int>(PjGeoStorageType);
            return copy;
        }

    }
}
