/*
 * Holds the model objects that describe a projector in the layout. LensTransmittance holds three
 * factors and ProjectorAppearanceObject holds display options. ProjectorObject aggregates
 * projection, contents, projector, adjustment and appearance sub-objects, plus pop-window geometry
 * and pairing settings. The sub-objects are created along with each ProjectorObject, except the
 * lens-type object, which stays null until it is assigned. AdjustInfo, MaskWorkingSaveInIndex and
 * ProjectorAndLensTypeObject carry Newtonsoft JsonIgnore, so JSON output leaves them out, and
 * after JSON deserialization they keep their constructed defaults.
 */
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;
using GarvoLio.Enumeration;

namespace LorviZa.Model
{
    [Serializable]
    public class LensTransmittance
    {
        /// <summary>
        /// The three factors are public fields that start at 1.0f, and nothing here limits their
        /// range.
        /// </summary>
        public float Wide = 1.0f;
        public float Tele = 1.0f;
        public float Fixed = 1.0f;
    }

    [Serializable]
    public class ProjectorAppearanceObject
    {
        /// <summary>
        /// The bool, int and double auto-properties start at their type defaults unless the
        /// constructor below overrides them.
        /// </summary>
        public bool dispProjectionArea
        {
            get;
            set;
        }

        /// <summary>
        /// 投影面の色
        /// </summary>
        public IIAColor color
        {
            get;
            set;
        }

        public IIAColor colorOri
        {
            get;
            set;
        }

        public bool dispLine
        {
            get;
            set;
        }

        public int mesh
        {
            get;
            set;
        }

        public bool dispTriangle
        {
            get;
            set;
        }

        public bool dispLensShiftArea
        {
            get;
            set;
        }

        public int viewType
        {
            get;
            set;
        }

        /// <summary>
        /// 照度
        /// </summary>
        public double illuminance
        {
            get;
            set;
        }

        /// <summary>
        /// The constructor turns on dispProjectionArea and dispTriangle and sets illuminance to 100
        /// and mesh to 1. dispLine and dispLensShiftArea stay false, viewType stays 0, and color
        /// and colorOri stay null until assigned.
        /// </summary>
        public ProjectorAppearanceObject()
        {
            dispProjectionArea = true;
            dispTriangle = true;
            illuminance = 100;
            mesh = 1;
        }
    }

    [Serializable]
    public class ProjectorObject : GeneralObject
    {
        /// <summary>
        /// Each sub-object is created along with the ProjectorObject, so its property getters
        /// return an object before any setter runs, though a setter can still replace it with null.
        /// </summary>
        private ProjectionInformation _projectionInfo = new ProjectionInformation();
        private ContentsInformation _contentsInfo = new ContentsInformation();
        private ProjectorInformation _projectorInfo = new ProjectorInformation();
        private AdjustInformation _adjustInfo = new AdjustInformation();
        private ProjectorAppearanceObject _appearanceObject = new ProjectorAppearanceObject();

        /// <summary>
        /// Unlike the objects above, this one is not created here and stays null until
        /// ProjectorAndLensTypeObject is set.
        /// </summary>
        private ProjectorLensTypeObject _projectorLensTypeObject;

        /// <summary>
        /// Default pop-window geometry is left 600, top 200, width 700 and height 500, stored as
        /// doubles with no bounds checks.
        /// </summary>
        private double _popWindowTop = 200.0;
        private double _popWindowLeft = 600.0;
        private double _popWindowWidth = 700.0;
        private double _popWIndowHeight = 500.0;

        /// <summary>
        /// Starts as IntPtr.Zero; this class only stores the handle and never creates or releases
        /// what it points to.
        /// </summary>
        private IntPtr _textureSender = IntPtr.Zero;

        public ProjectionInformation ProjectionInfo
        {
            get { return _projectionInfo; }
            set { _projectionInfo = value; }
        }

        public ContentsInformation ContentsInfo
        {
            get { return _contentsInfo; }
            set { _contentsInfo = value; }
        }

        public ProjectorInformation ProjectorInfo
        {
            get { return _projectorInfo; }
            set { _projectorInfo = value; }
        }

        /// <summary>
        /// Because of JsonIgnore, JSON deserialization leaves AdjustInfo as the instance created at
        /// construction.
        /// </summary>
        [JsonIgnore]
        public AdjustInformation AdjustInfo
        {
            get { return _adjustInfo; }
            set { _adjustInfo = value; }
        }

        /// <summary>
        /// マスク編集中のメモリー番号
        /// </summary>
        [JsonIgnore]
        public int MaskWorkingSaveInIndex { get; set; }

        public ProjectorAppearanceObject AppearanceObject
        {
            get { return _appearanceObject; }
            set { _appearanceObject = value; }
        }

        [JsonIgnore]
        public ProjectorLensTypeObject ProjectorAndLensTypeObject
        {
            get { return _projectorLensTypeObject; }
            set { _projectorLensTypeObject = value; }
        }

        public IntPtr TextureSender
        {
            get { return _textureSender; }
            set { _textureSender = value; }
        }

        public double PopWindowTop
        {
            get { return _popWindowTop; }
            set { _popWindowTop = value; }
        }

        public double PopWindowLeft
        {
            get { return _popWindowLeft; }
            set { _popWindowLeft = value; }
        }

        public double PopWindowWidth
        {
            get { return _popWindowWidth; }
            set { _popWindowWidth = value; }
        }

        public double PopWIndowHeight
        {
            get { return _popWIndowHeight; }
            set { _popWIndowHeight = value; }
        }

        private bool _isSupportPairing = true;
        /// <summary>
        /// Overrides the base pairing-support flag with a backing field that defaults to true.
        /// </summary>
        public override bool IsSupportPairing { get => _isSupportPairing; set => _isSupportPairing = value; }

        private bool _pairingIsEnabled = true;
        /// <summary>
        /// PairingIsEnabled also defaults to true, PairingType starts at its enum's zero value and
        /// PairingID starts null.
        /// </summary>
        public bool PairingIsEnabled { get => _pairingIsEnabled; set => _pairingIsEnabled = value; }


        private PairingTypes _pairingType;
        public PairingTypes PairingType { get => _pairingType; set => _pairingType = value; }

        private string _pairingID;
        public string PairingID { get => _pairingID; set => _pairingID = value; }

        /// <summary>
        /// Projector objects belong to the TreeTypes.LayoutAndSystem tree, while StructureObject
        /// uses TreeTypes.Layout.
        /// </summary>
        public ProjectorObject()
        {
            TreeType = TreeTypes.LayoutAndSystem;
        }
    }
}
