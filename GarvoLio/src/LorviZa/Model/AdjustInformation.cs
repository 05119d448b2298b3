/*
 * Carries the adjustment settings for one device: lens shift, focus, zoom and rotation with their
 * limits, switch states paired with saved copies, save-in indexes, a flip type, manual color
 * matching, and a set of AdjustHistory holders. Every member is a plain field behind a property,
 * so the class keeps no rules between values, and callers must do any clamping or syncing
 * themselves. The single histories are created with the object. The history arrays start with
 * empty slots that callers must fill.
 */
using System;

namespace LorviZa.Model
{
    [Serializable]
    public class AdjustInformation
    {
        private int _lensShift = 0;
        public int LensShift
        {
            get { return _lensShift; }
            set { _lensShift = value; }
        }

        private int _lensFocus = 0;
        public int LensFocus
        {
            get { return _lensFocus; }
            set { _lensFocus = value; }
        }

        /// <summary>
        /// LensShiftV stays between LensShiftVMin and LensShiftVMax only if callers keep it there.
        /// The setters store any double, and all three start at 0, so a new instance has a
        /// zero-width range.
        /// </summary>
        private double _lensShiftV = 0;
        public double LensShiftV
        {
            get { return _lensShiftV; }
            set { _lensShiftV = value; }
        }

        private double _lensShiftVMax = 0;
        public double LensShiftVMax
        {
            get { return _lensShiftVMax; }
            set { _lensShiftVMax = value; }
        }

        private double _lensShiftVMin = 0;
        public double LensShiftVMin
        {
            get { return _lensShiftVMin; }
            set { _lensShiftVMin = value; }
        }

        /// <summary>
        /// Same pattern as the vertical shift: the H value and its Max and Min bounds are
        /// independent fields with no clamping.
        /// </summary>
        private double _lensShiftH = 0;
        public double LensShiftH
        {
            get { return _lensShiftH; }
            set { _lensShiftH = value; }
        }

        private double _lensShiftHMax = 0;
        public double LensShiftHMax
        {
            get { return _lensShiftHMax; }
            set { _lensShiftHMax = value; }
        }

        private double _lensShiftHMin = 0;
        public double LensShiftHMin
        {
            get { return _lensShiftHMin; }
            set { _lensShiftHMin = value; }
        }

        /// <summary>
        /// Zoom follows the same value-plus-bounds pattern. For example, setting LensZoom to 5
        /// while LensZoomMax is 3 stores 5.
        /// </summary>
        private double _lensZoom = 0;
        public double LensZoom
        {
            get { return _lensZoom; }
            set { _lensZoom = value; }
        }

        private double _lensZoomMax = 0;
        public double LensZoomMax
        {
            get { return _lensZoomMax; }
            set { _lensZoomMax = value; }
        }

        private double _lensZoomMin = 0;
        public double LensZoomMin
        {
            get { return _lensZoomMin; }
            set { _lensZoomMin = value; }
        }

        private int _lensRotate = 0;
        public int LensRotate
        {
            get { return _lensRotate; }
            set { _lensRotate = value; }
        }

        private double _distanceMin = 0;
        public double DistanceMin
        {
            get { return _distanceMin; }
            set { _distanceMin = value; }
        }

        /// <summary>
        /// Created eagerly, so ManualColor is non-null on a new instance, though the setter accepts
        /// any replacement, including null.
        /// </summary>
        private ManualColorMatching _manualColor = new ManualColorMatching();
        public ManualColorMatching ManualColor
        {
            get { return _manualColor; }
            set { _manualColor = value; }
        }

        private bool _geoSwitchState = false;
        public bool GeoSwitchState
        {
            get { return _geoSwitchState; }
            set { _geoSwitchState = value; }
        }

        private bool _blendSwitchState = false;
        public bool BlendSwitchState
        {
            get { return _blendSwitchState; }
            set { _blendSwitchState = value; }
        }

        private bool _maskSwitchState = false;
        public bool MaskSwitchState
        {
            get { return _maskSwitchState; }
            set { _maskSwitchState = value; }
        }

        /// <summary>
        /// The Orig flags are separate fields from GeoSwitchState, BlendSwitchState and
        /// MaskSwitchState. Changing one set does not touch the other, so any copy or restore
        /// between them is up to the caller.
        /// </summary>
        private bool _origGeoSwitchState = false;
        public bool OrigGeoSwitchState
        {
            get { return _origGeoSwitchState; }
            set { _origGeoSwitchState = value; }
        }

        private bool _origBlendSwitchState = false;
        public bool OrigBlendSwitchState
        {
            get { return _origBlendSwitchState; }
            set { _origBlendSwitchState = value; }
        }

        private bool _origMaskSwitchState = false;
        public bool OrigMaskSwitchState
        {
            get { return _origMaskSwitchState; }
            set { _origMaskSwitchState = value; }
        }

        private int _projectionMethod = 0;
        public int ProjectionMethod
        {
            get { return _projectionMethod; }
            set { _projectionMethod = value; }
        }

        private int _geoSaveInIndex = 0;
        public int GeoSaveInIndex
        {
            get { return _geoSaveInIndex; }
            set { _geoSaveInIndex = value; }
        }

        private int _maskSaveInIndex = 0;
        public int MaskSaveInIndex
        {
            get { return _maskSaveInIndex; }
            set { _maskSaveInIndex = value; }
        }

        private int _uniformityAdjustmentLevelIndex = 0;
        public int UniformityAdjustmentLevelIndex
        {
            get { return _uniformityAdjustmentLevelIndex; }
            set { _uniformityAdjustmentLevelIndex = value; }
        }

        /// <summary>
        /// With no initializer, FlipType starts at the enum's zero value.
        /// </summary>
        private FlipTypes _flipType;
        public FlipTypes FlipType
        {
            get { return _flipType; }
            set { _flipType = value; }
        }

        /// <summary>
        /// new AdjustHistory[3] makes an array of three null slots, not three histories. Reading
        /// WarpHistoryList[0].AdjustDataList on a new instance throws NullReferenceException until
        /// a caller stores a history there. The array itself is getter-only, so its length stays 3
        /// while its slots stay writable.
        /// </summary>
        private AdjustHistory[] _warpHistoryList = new AdjustHistory[3];
        public AdjustHistory[] WarpHistoryList
        {
            get { return _warpHistoryList; }
        }

        /// <summary>
        /// Same as WarpHistoryList: three slots, each null until assigned.
        /// </summary>
        private AdjustHistory[] _maskBmpHistoryList = new AdjustHistory[3];
        public AdjustHistory[] MaskBmpHistoryList
        {
            get { return _maskBmpHistoryList; }
        }

        private AdjustHistory[] _maskLineHistoryList = new AdjustHistory[3];
        public AdjustHistory[] MaskLineHistoryList
        {
            get { return _maskLineHistoryList; }
        }

        /// <summary>
        /// Unlike the arrays, each single history below is created with the object. EbHistory,
        /// PjEbHistory, WbHistory, CmHistory and BlHistory are therefore non-null until a setter
        /// replaces them.
        /// </summary>
        private AdjustHistory _ebHistory = new AdjustHistory();

        public AdjustHistory EbHistory
        {
            get { return _ebHistory; }
            set { _ebHistory = value; }
        }

        private AdjustHistory _pjEbHistory = new AdjustHistory();

        public AdjustHistory PjEbHistory
        {
            get { return _pjEbHistory; }
            set { _pjEbHistory = value; }
        }

        private AdjustHistory _wbHistory = new AdjustHistory();

        public AdjustHistory WbHistory
        {
            get { return _wbHistory; }
            set { _wbHistory = value; }
        }

        private AdjustHistory _cmHistory = new AdjustHistory();

        public AdjustHistory CmHistory
        {
            get { return _cmHistory; }
            set { _cmHistory = value; }
        }

        private AdjustHistory _blHistory = new AdjustHistory();
        public AdjustHistory BlHistory
        {
            get { return _blHistory; }
            set { _blHistory = value; }
        }
        /// <summary>
        /// Seven null slots of fixed length, filled by callers; valid indexes are 0 through 6.
        /// </summary>
        private AdjustHistory[] _uniHistoryList = new AdjustHistory[7];
        public AdjustHistory[] UniHistoryList
        {
            get { return _uniHistoryList; }
        }

        /// <summary>
        /// Stored apart from GeoSaveInIndex; nothing here ties the flag to the index value.
        /// </summary>
        private bool _geoSaveInIndexEnable = false;

        public bool GeoSaveInIndexEnable
        {
            get { return _geoSaveInIndexEnable; }
            set { _geoSaveInIndexEnable = value; }
        }


    }
}
