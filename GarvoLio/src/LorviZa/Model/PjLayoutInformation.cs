/*
 * Describes a whole projector arrangement. It holds counts of stacked images in three directions,
 * the list of PjLayout areas, the layout type and blending widths in several forms. It also holds
 * a content region and flags for mixed setups. Every property is a direct field pass-through, so
 * values such as BlendingX_pixel or ContentsCenter are never computed here. They agree with
 * BlendingX or the content bounds only if the caller sets each one. PjLayoutList is the only
 * get-only member; Point is the System.Windows struct, so ContentsCenter is copied on each access.
 */
using System.Collections.Generic;
using System.Windows;

namespace LorviZa.Model
{
    /// <summary>
    /// プロジェクター情報クラス
    /// </summary>
    [System.Serializable]
    public class PjLayoutInformation
    {
        /// <summary>
        /// 上下方向（佃）の重畳画像数
        /// </summary>
        public int PjLayoutNumV
        {
            get
            {
                return _pjLayoutNumV;
            }

            set
            {
                _pjLayoutNumV = value;
            }
        }

        /// <summary>
        /// 左右方向（間）の重畳画像数
        /// </summary>
        public int PjLayoutNumH
        {
            get
            {
                return _pjLayoutNumH;
            }

            set
            {
                _pjLayoutNumH = value;
            }
        }

        /// <summary>
        /// 奥行方向（段）の重畳画像数
        /// </summary>
        public int PjLayoutNumS
        {
            get
            {
                return _pjLayoutNumS;
            }

            set
            {
                _pjLayoutNumS = value;
            }
        }

        /// <summary>
        /// プロジェクター情報集合
        /// </summary>
        public List<PjLayout> PjLayoutList
        {
            // Get-only: the same list instance is returned on every read.
            get
            {
                return _pjLayoutList;
            }
        }

        /// <summary>
        /// プロジェクターの配置タイプ
        /// </summary>
        public PjLayoutTypes LayoutType
        {
            // LayoutType is not checked against the counts or the list; any combination is
            // accepted.
            get
            {
                return _layoutType;
            }
            set
            {
                _layoutType = value;
            }
        }

        /// <summary>
        /// プロジェクター投影ブレンディング長さ情報幅
        /// </summary>
        public double BlendingX
        {
            get
            {
                return _blendingX;
            }
            set
            {
                _blendingX = value;
            }
        }

        /// <summary>
        /// プロジェクター投影ブレンディング長さ情報幅（浮動小数点数）
        /// </summary>
        public double BlendingX_double
        {
            get
            {
                return _blendingX_double;
            }
            set
            {
                _blendingX_double = value;
            }
        }

        /// <summary>
        /// プロジェクター投影ブレンディング長さ情報幅（１ピクセル単位、INT）
        /// </summary>
        public double BlendingX_pixel
        {
            get
            {
                return _blendingX_pixel;
            }
            set
            {
                _blendingX_pixel = value;
            }
        }

        /// <summary>
        /// プロジェクター投影ブレンディング長さ情報幅
        /// </summary>
        public double BlendingY
        {
            get
            {
                return _blendingY;
            }
            set
            {
                _blendingY = value;
            }
        }

        /// <summary>
        /// プロジェクター投影ブレンディング長さ情報幅（浮動小数点数）
        /// </summary>
        public double BlendingY_double
        {
            get
            {
                return _blendingY_double;
            }
            set
            {
                _blendingY_double = value;
            }
        }

        /// <summary>
        /// プロジェクター投影ブレンディング長さ情報幅（１ピクセル単位、INT）
        /// </summary>
        public double BlendingY_pixel
        {
            get
            {
                return _blendingY_pixel;
            }
            set
            {
                _blendingY_pixel = value;
            }
        }

        #region ContentsInformation
        public string ContentsId
        {
            get
            {
                return _contentsId;
            }

            set
            {
                _contentsId = value;
            }
        }

        public double ContentsStartX
        {
            get
            {
                return _contentsStartX;
            }
            set
            {
                _contentsStartX = value;
            }
        }

        public int ContentsType
        {
            get
            {
                return _contentsType;
            }
            set
            {
                _contentsType = value;
            }
        }

        public double ContentsStartY
        {
            get
            {
                return _contentsStartY;
            }
            set
            {
                _contentsStartY = value;
            }
        }

        public double ContentsEndX
        {
            get
            {
                return _contentsEndX;
            }

            set
            {
                _contentsEndX = value;
            }
        }

        public double ContentsEndY
        {
            get
            {
                return _contentsEndY;
            }

            set
            {
                _contentsEndY = value;
            }
        }
        /// <summary>
        /// ContentsCenter returns a copy of the Point; to move it, assign a new Point rather than
        /// changing X or Y on the returned value.
        /// </summary>
        public Point ContentsCenter
        {
            get
            {
                return _contentsCenter;
            }

            set
            {
                _contentsCenter = value;
            }
        }

        public double ContentsLayoutWidth
        {
            get
            {
                return _contentsLayoutWidth;
            }
            set
            {
                _contentsLayoutWidth = value;
            }
        }
        public double ContentsLayoutHeight
        {
            get
            {
                return _contentsLayoutHeight;
            }
            set
            {
                _contentsLayoutHeight = value;
            }
        }

        /// <summary>
        /// プロジェクターの回転角度
        /// </summary>
        public double ContentsRotation
        {
            get
            {
                return _contentsRotation;
            }
            set
            {
                _contentsRotation = value;
            }
        }
        /// <summary>
        /// 画像のパス
        /// </summary>
        public string ImagePath
        {
            get
            {
                return _imagePath;
            }

            set
            {
                _imagePath = value;
            }
        }

        /// <summary>
        /// BlendingX_Overlap is independent of BlendingX; setting one never changes the other.
        /// </summary>
        public double BlendingX_Overlap
        {
            get
            {
                return _blendingX_Overlap;
            }
            set
            {
                _blendingX_Overlap = value;
            }
        }

        public double BlendingY_Overlap
        {
            get
            {
                return _blendingY_Overlap;
            }
            set
            {
                _blendingY_Overlap = value;
            }
        }

        public double BlendingX_Overlap_Pixel
        {
            get
            {
                return _blendingX_Overlap_Pixel;
            }
            set
            {
                _blendingX_Overlap_Pixel = value;
            }
        }

        public double BlendingY_Overlap_Pixel
        {
            get
            {
                return _blendingY_Overlap_Pixel;
            }
            set
            {
                _blendingY_Overlap_Pixel = value;
            }
        }

        /// <summary>
        /// The Auto flags are plain booleans; nothing in this class reacts when they change.
        /// </summary>
        public bool BlendingX_Overlap_Auto
        {
            get
            {
                return _blendingX_Overlap_Auto;
            }
            set
            {
                _blendingX_Overlap_Auto = value;
            }
        }

        public bool BlendingY_Overlap_Auto
        {
            get
            {
                return _blendingY_Overlap_Auto;
            }
            set
            {
                _blendingY_Overlap_Auto = value;
            }
        }

        /// <summary>
        /// 解像度が前後区別しているかどうかフラグ (Alignedで使用する）
        /// </summary>
        public bool IsMixResolution
        {
            // The flag is stored as assigned; this class does not derive it from PjLayoutList.
            get
            {
                return _isMixResolution;
            }
            set
            {
                _isMixResolution = value;
            }
        }

        /// <summary>
        /// 機種シリーズが前後区別しているかどうかフラグ (Alignedで使用する）
        /// </summary>
        public bool IsMixModelTypes
        {
            get
            {
                return _isMixModelTypes;
            }
            set
            {
                _isMixModelTypes = value;
            }
        }

        /// <summary>
        /// ブラックレベル補正があるかどうかフラグ (Alignedで使用する）
        /// </summary>
        public bool IsContainsBlackLevelSupported
        {
            get
            {
                return _isContainsBlackLevelSupported;
            }
            set
            {
                _isContainsBlackLevelSupported = value;
            }
        }
        #endregion


        #region Field
        /// <summary>
        /// ContentsId and ImagePath both start empty, not null.
        /// </summary>
        private string _contentsId = "";
        private string _imagePath = string.Empty;
        /// <summary>
        /// Created once; PjLayout areas are added and removed in place. Its count is not tied to
        /// PjLayoutNumV, PjLayoutNumH or PjLayoutNumS.
        /// </summary>
        private List<PjLayout> _pjLayoutList = new List<PjLayout>();
        /// <summary>
        /// An explicit default of Aligned, so a fresh object does not depend on the zero value of
        /// PjLayoutTypes.
        /// </summary>
        private PjLayoutTypes _layoutType = PjLayoutTypes.Aligned;
        /// <summary>
        /// The three counts start at 0 and accept any int, including negatives; they are not
        /// checked against each other or against PjLayoutList.
        /// </summary>
        private int _pjLayoutNumV;
        private int _pjLayoutNumH;
        private int _pjLayoutNumS;
        /// <summary>
        /// Each axis keeps three blending values: plain, _double and _pixel. Each setter writes
        /// only its own field, so the three can disagree. The _pixel fields are double, so a value
        /// such as 12.6 is stored unrounded; nothing here rounds it to a whole pixel.
        /// </summary>
        private double _blendingX;
        private double _blendingY;
        private double _blendingX_double;
        private double _blendingY_double;
        private double _blendingX_pixel;
        private double _blendingY_pixel;

        // オーバレーション強度
        private double _blendingX_Overlap;
        /// <summary>
        /// The overlap group mirrors the blending group per axis with a value, a pixel value and an
        /// Auto flag. Setting an Auto flag neither clears nor recomputes the stored values.
        /// </summary>
        private double _blendingY_Overlap;
        private double _blendingX_Overlap_Pixel;
        private double _blendingY_Overlap_Pixel;
        /// <summary>
        /// Both Auto flags default to false.
        /// </summary>
        private bool _blendingX_Overlap_Auto;
        private bool _blendingY_Overlap_Auto;

        /// <summary>
        /// ContentsType is a raw int, not an enum, so any int is accepted with no mapping to named
        /// values.
        /// </summary>
        private int _contentsType;
        /// <summary>
        /// The content region keeps start, end, centre, width, height and rotation separately. For
        /// example, setting ContentsStartX=0 and ContentsEndX=1920 leaves ContentsLayoutWidth at 0
        /// until it is set too.
        /// </summary>
        private double _contentsStartX;
        private double _contentsStartY;
        private double _contentsEndX;
        private double _contentsEndY;
        /// <summary>
        /// Unassigned, ContentsCenter is the struct default (0,0); unlike PjLayout.Center it has no
        /// explicit initializer.
        /// </summary>
        private Point _contentsCenter;
        private double _contentsLayoutWidth;
        /// <summary>
        /// Width and height start at 0 and accept negative values as well.
        /// </summary>
        private double _contentsLayoutHeight;
        private double _contentsRotation;

        // 前後マルチ混在モード対応
        private bool _isMixResolution;
        /// <summary>
        /// All three mixed-setup flags default to false.
        /// </summary>
        private bool _isMixModelTypes;
        private bool _isContainsBlackLevelSupported;

        #endregion フィールド
    }
}
