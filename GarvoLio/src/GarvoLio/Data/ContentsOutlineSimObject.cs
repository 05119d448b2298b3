/*
 * Holds the settings of one contents outline in the simulator: outline point lists, split counts,
 * projector and camera layouts, margin and cursor settings, arc transform values, orientation
 * mode, layout type, pairing and color mode. It extends GeneralObject and marks itself as a System
 * tree item when created. Each property is a plain read and write of its own backing field, with
 * no checks and no change notification, so callers must keep any rules between the values.
 */
using GarvoLio.Enumeration;
using Newtonsoft.Json;
using LorviZa.Model;
using System;
using System.Collections.Generic;

namespace GarvoLio.Data
{
    [Serializable]
    public class ContentsOutlineSimObject : GeneralObject
    {
        /// <summary>
        /// Field initializers run before this body wherever they sit in the class, so the defaults
        /// declared below the properties, such as the arc values, are already set when this runs.
        /// </summary>
        public ContentsOutlineSimObject()
        {
            // TreeType comes from GeneralObject; every instance built through this constructor
            // starts as System.
            TreeType = TreeTypes.System;
        }

        /// <summary>
        /// Both point lists start empty rather than null, so callers can add at once; the setters
        /// accept any list, null included.
        /// </summary>
        private List<ContentsOutlinePoint> _contentsOutlinePointList = new List<ContentsOutlinePoint>();

        private List<ContentsOutlinePoint> _contentsOutlineScreenPointList = new List<ContentsOutlinePoint>();

        /// <summary>
        /// NumV and NumH start at 0, and nothing here ties them to the length of the point lists.
        /// </summary>
        private int _numV = 0;

        private int _numH = 0;

        /// <summary>
        /// The projector and camera layout objects are created with the instance, so both are
        /// non-null until a setter replaces them.
        /// </summary>
        private PjLayoutInformation _pjLayoutInfo = new PjLayoutInformation();

        private CamLayoutInformation _camLayoutInfo = new CamLayoutInformation();

        /// <summary>
        /// Starts at 0, which the ScreenType comment maps to FMP.
        /// </summary>
        private int _screentType = 0;

        /// <summary>
        /// Starts at 2, the scale-fit choice in the ShowGuideType value list.
        /// </summary>
        private int _showGuideType = 2;

        /// <summary>
        /// MarginSettings starts empty and MarginEnable starts false; no code here checks the list
        /// length against the flag.
        /// </summary>
        private List<IIAPoint> _marginSettings = new List<IIAPoint>();

        private bool _marginEnable = false;

        /// <summary>
        /// 自動補正のフラグかどうかの判定
        /// </summary>
        private int _autoMasking = 0;

        /// <summary>
        /// 自動補正のフラグ [0 = pixel , 1 = %] 
        /// </summary>
        private int _unitType = 0;

        /// <summary>
        /// 数値調整ピクセル値x
        /// デフォルト値は 3840
        /// </summary>
        private double _marginSettingPixelWidth = 3840;

        /// <summary>
        /// 数値調整ピクセル値y
        /// デフォルト値は 3840
        /// </summary>
        private double _marginSettingPixelHeight = 3840;

        /// <summary>
        /// Starts empty and is handed out by reference, so changes made through CursorInfoList
        /// alter this object's list.
        /// </summary>
        private List<CursorInfo> _cursorInfoList = new List<CursorInfo>();

        /// <summary>
        /// Stored as an int rather than as PjLayoutBindingStates; a new object starts at 0, the
        /// value of Free.
        /// </summary>
        private int _bindingstates = 0;

        /// <summary>
        /// Starts as FMP; ScreenType is a separate int, and this class does not keep the two in
        /// step.
        /// </summary>
        private ContentsOutlineTypes _contentsOutlineTypes = ContentsOutlineTypes.FMP;

        public int NumV { get => _numV; set => _numV = value; }
        public int NumH { get => _numH; set => _numH = value; }
        public List<ContentsOutlinePoint> ContetnsOutlinePointList { get => _contentsOutlinePointList; set => _contentsOutlinePointList = value; }
        public List<ContentsOutlinePoint> ContetnsOutlineScreenPointList { get => _contentsOutlineScreenPointList; set => _contentsOutlineScreenPointList = value; }
        public PjLayoutInformation PjLayoutInfo { get => _pjLayoutInfo; set => _pjLayoutInfo = value; }
        public CamLayoutInformation CamLayoutInfo { get => _camLayoutInfo; set => _camLayoutInfo = value; }
        //0 = FMP , 1 = CAM
        public int ScreenType { get => _screentType; set => _screentType = value; }
        //-1非表示、0原寸、1ピクセルに合わせる 2拡大縮小に合わせる
        public int ShowGuideType { get => _showGuideType; set => _showGuideType = value; }
        public List<IIAPoint> MarginSettings { get => _marginSettings; set => _marginSettings = value; }
        public bool MarginEnable { get => _marginEnable; set => _marginEnable = value; }
        public int AutoMasking { get => _autoMasking; set => _autoMasking = value; }
        public int UnitType { get => _unitType; set => _unitType = value; }
        public double MarginSettingPixelWidth { get => _marginSettingPixelWidth; set => _marginSettingPixelWidth = value; }
        public double MarginSettingPixelHeight { get => _marginSettingPixelHeight; set => _marginSettingPixelHeight = value; }
        public List<CursorInfo> CursorInfoList { get => _cursorInfoList; set => _cursorInfoList = value; }
        public int BindingStates { get => _bindingstates ; set => _bindingstates = value ; }
        public ContentsOutlineTypes ContentsOutlineTypes { get => _contentsOutlineTypes ; set => _contentsOutlineTypes = value; }

        /// <summary>
        /// These properties read fields declared further down, which start with IsFlatOrCircle
        /// true, arc height 1.0, radius 0.5, angle 360 and IsInnerOrOuter true.
        /// </summary>
        public bool Sim_Transform_IsFlatOrCircle { get => _sim_Transform_IsFlatOrCircle; set => _sim_Transform_IsFlatOrCircle = value; }
        public float Sim_Transform_CircleHeight { get => _sim_Transform_CircleHeight; set => _sim_Transform_CircleHeight = value; }
        public float Sim_Transform_CircleRadius { get => _sim_Transform_CircleRadius; set => _sim_Transform_CircleRadius = value; }
        public float Sim_Transform_CircleAngle { get => _sim_Transform_CircleAngle; set => _sim_Transform_CircleAngle = value; }
        public bool Sim_Transform_IsInnerOrOuter { get => _sim_Transform_IsInnerOrOuter; set => _sim_Transform_IsInnerOrOuter = value; }


        /// <summary>
        /// 平面か円弧か
        /// </summary>
        private bool _sim_Transform_IsFlatOrCircle = true;

        /// <summary>
        /// 円弧高さ
        /// </summary>
        private float _sim_Transform_CircleHeight = 1.0f;

        /// <summary>
        /// 半径Float
        /// </summary>
        private float _sim_Transform_CircleRadius = 0.5f;

        /// <summary>
        /// 角度 Float
        /// </summary>
        private float _sim_Transform_CircleAngle = 360.0f;

        /// <summary>
        /// IsInnerOrOuterとして使用する　true 
        /// </summary>
        private bool _sim_Transform_IsInnerOrOuter = true;

        /// <summary>
        /// 3Dのグリッドの色
        /// </summary>
        private IIAColor color = new IIAColor(0x00, 0x00, 0x00, 0xFF);

        /// <summary>
        /// The grid color starts as IIAColor(0, 0, 0, 0xFF).
        /// </summary>
        public IIAColor Color { get => color; set => color = value; }
        /// <summary>
        /// IsSolidLinked starts false here, while StructureImport starts its own flag true.
        /// </summary>
        public bool IsSolidLinked { get => _isSolidLinked; set => _isSolidLinked = value; }

        /// <summary>
        /// BindingStates: 0 while no projector layout is bound.
        /// </summary>
        public enum PjLayoutBindingStates
        {
            Free = 0,
        }

        /// <summary>
        /// Stored in Sim_orientationModeSelectIndex. No values are assigned, so the members count
        /// up from LandScape = 0 in declaration order, and a member added anywhere but the end
        /// shifts the integers of every member after it.
        /// </summary>
        public enum Sim_Layout_RenderingModeListMode
        {
            /// <summary>
            /// 横
            /// </summary>
            LandScape,

            /// <summary>
            /// 横反転
            /// </summary>
            LandScape_Flipped,

            /// <summary>
            /// 縦（時計方向）
            /// </summary>
            Portrait_Clockwise,

            /// <summary>
            /// 縦（反時計方向 ）
            /// </summary>
            Portrait_CounterClockwise,
            // Names that callers in the other projects use, where no member above means the same
            HLandscape,
            HPortrait,
            Landscape16_10,
            Landscape16_9,
            OWH_HorizontalWall,
            OWH_VerticalWall,
            PojectFromBottom,
            PojectFromTop,
            Portrait,
            Portrait10_16,
            Portrait9_16,
            PortraitFlipped,
            Portrait_Flip,
            ReverseWrt_Holizonatl,
            ReverseWrt_Vertical,
            VLandscape,
            VPortrait,
        }

        private bool _isSolidLinked = false;

        /// <summary>
        /// <para>Sim_orientationModeSelectIndexを設定を取得する</para>
        /// </summary>
        public ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode Sim_orientationModeSelectIndex { get => _sim_orientationModeSelectIndex; set => _sim_orientationModeSelectIndex = value; }

        /// <summary>
        /// true:横 .false:縦
        /// </summary>
        private bool _isHorizontalMode = true;

        /// <summary>
        /// true:横 .false:縦
        /// </summary>
        public bool IsHorizontalMode { get => _isHorizontalMode; set => _isHorizontalMode = value; }

        /// <summary>
        ///  向きモード選択のリスト.
        /// </summary>
        private Sim_Layout_RenderingModeListMode _sim_orientationModeSelectIndex = Sim_Layout_RenderingModeListMode.LandScape;

        private int _layoutType = 0;//0がマルチ画面300　Dynamicが1, マルチ画面600が2

        public int LayoutType { get => _layoutType; set => _layoutType = value; }

        /// <summary>
        /// The backing field has no initializer, so OpenOldProject starts false.
        /// </summary>
        public bool OpenOldProject { get => _openOldProject; set => _openOldProject = value; }

        private bool _openOldProject;

        /// <summary>
        /// Pairing support starts true, and the property overrides the base IsSupportPairing, so
        /// code reading it through a GeneralObject reference gets this field.
        /// </summary>
        private bool _isSupportPairing = true;

        /// <summary>
        /// オブジェクトがペアリングをサポートするかどうかを表すboolean値を取得または設定します。
        /// </summary>
        /// <value>
        ///   <c>true</c>オブジェクトがペアリングをサポートする場合: <c>false</c>.
        /// </value>
        public override bool IsSupportPairing { get => _isSupportPairing; set => _isSupportPairing = value; }

        /// <summary>
        /// PairingIsEnabled starts false, so a new object supports pairing but does not have it
        /// enabled.
        /// </summary>
        private bool _pairingIsEnabled = false;

        
        /// <summary>
        /// このオブジェクトがペアリングを有効にするかどうかを表すboolean値を取得または設定します。
        /// </summary>
        /// <value>
        ///   <c> true </c>オブジェクトがペアリングを有効にする場合: <c>false</c>.
        /// </value>
        public bool PairingIsEnabled { get => _pairingIsEnabled; set => _pairingIsEnabled = value; }

        /// <summary>
        /// The field has no initializer, so PairingType starts at the PairingTypes value 0.
        /// </summary>
        private PairingTypes _pairingType;

        /// <summary>
        /// Obtain the Pairing setting type in this objects
        /// 1つのオブジェクト内で設定されているペアリングのオブジェクトのタイプを設定する。
        /// </summary>
        /// <value>
        /// The type of the pairing.
        /// </value>
        public PairingTypes PairingType { get => _pairingType; set => _pairingType = value; }

        /// <summary>
        /// Starts at 0, the gray setting by the IsColorMode comment; any other int is stored as
        /// given.
        /// </summary>
        private int _isColorMode = 0;

        /// <summary>
        /// 1:color, 0:gray
        /// </summary>
        public int IsColorMode { get => _isColorMode; set => _isColorMode = value; }
    }
}
