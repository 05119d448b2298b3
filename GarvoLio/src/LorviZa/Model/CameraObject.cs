/*
 * Groups what the program holds for one camera object: GraphyInformation, CameraInformation, the
 * current CamSettingInformation and several saved setting lists, plus pairing state, a texture
 * receiver handle, and appearance and image objects. The constructor gives each new instance the
 * LayoutAndSystem tree type. Pairing is supported and enabled by default. The sub-objects and
 * lists are created with the object, but PairingID starts as null.
 */
using System;
using System.Collections.Generic;
using GarvoLio.Data;
using GarvoLio.Enumeration;
namespace LorviZa.Model
{
    /// <summary>
    /// 参照カメラのオブジェクトクラス。
    /// </summary>
    [Serializable]
    public class CameraObject : GeneralObject
    {
        // カメラ情報。
        private GraphyInformation _graphyInfo = new GraphyInformation();
        public GraphyInformation GraphyInfo
        {
            get { return _graphyInfo; }
            set { _graphyInfo = value; }
        }

        private CameraInformation _cameraInfo = new CameraInformation();
        public CameraInformation CameraInfo
        {
            get { return _cameraInfo; }
            set { _cameraInfo = value; }
        }

        private CamSettingInformation _settingInfo = new CamSettingInformation();
        public CamSettingInformation SettingInfo
        {
            get { return _settingInfo; }
            set { _settingInfo = value; }
        }

        /// <summary>
        /// Getter-only, so callers fill this list in place. The three Pre lists below have setters
        /// and can be replaced wholesale or set to null.
        /// </summary>
        private List<CamSettingInformation> _autoAdjustSettingList = new List<CamSettingInformation>();
        /// <summary>
        /// 自動調整のパラメータを格納する。
        /// </summary>
        public List<CamSettingInformation> AutoAdjustSettingList
        {
            get { return _autoAdjustSettingList; }
        }

        /// <summary>
        /// new IntPtr() is IntPtr.Zero, so a new object holds no handle until a caller sets one.
        /// </summary>
        private IntPtr _textureReceiver = new IntPtr();
        public IntPtr TextureReceiver
        {
            get { return _textureReceiver; }
            set { _textureReceiver = value; }
        }

        //格子点表示
        private CameraAppearance _cameraAppearance = new CameraAppearance();
        public CameraAppearance CameraAppearance
        {
            get { return _cameraAppearance; }
            set { _cameraAppearance = value; }
        }

        //カメラ画像表示
        private CameraImage _cameraImage = new CameraImage();
        public CameraImage CameraImage
        {
            get { return _cameraImage; }
            set { _cameraImage = value; }
        }

        /// <summary>
        /// Kept apart from the base class's pairing field: the override reads and writes only this
        /// field, which starts true, so a CameraObject supports pairing by default.
        /// </summary>
        private bool _isSupportPairing = true;
        public override bool IsSupportPairing
        {
            get
            {
                return _isSupportPairing;
            }
            set
            {
                _isSupportPairing = value;
            }
        }

        private bool _pairingIsEnabled = true;

        public bool PairingIsEnabled
        {
            get { return _pairingIsEnabled; }
            set { _pairingIsEnabled = value; }
        }

        private PairingTypes _pairingType;

        public PairingTypes PairingType
        {
            get { return _pairingType; }
            set { _pairingType = value; }
        }

        /// <summary>
        /// With no initializer, PairingID is null rather than string.Empty like the ids elsewhere,
        /// so check for null before using it.
        /// </summary>
        private string _pairingID;

        public string PairingID
        {
            get { return _pairingID; }
            set { _pairingID = value; }
        }

        private List<CamSettingInformation> _preCamSettingDetectGridList = new List<CamSettingInformation>();

        public List<CamSettingInformation> PreCamSettingDetectGridList
        {
            get { return _preCamSettingDetectGridList; }
            set { _preCamSettingDetectGridList = value; }
        }
        private List<CamSettingInformation> _preCamSettingColorAdjustList = new List<CamSettingInformation>();

        public List<CamSettingInformation> PreCamSettingColorAdjustList
        {
            get { return _preCamSettingColorAdjustList; }
            set { _preCamSettingColorAdjustList = value; }
        }
        private List<CamSettingInformation> _preCamSettingBlackLevelList = new List<CamSettingInformation>();

        public List<CamSettingInformation> PreCamSettingBlackLevelList
        {
            get { return _preCamSettingBlackLevelList; }
            set { _preCamSettingBlackLevelList = value; }
        }

        public CameraObject()
        {
            // Sets the tree type at construction; without this line the object would keep the
            // enum's zero value from the base property.
            this.TreeType = TreeTypes.LayoutAndSystem;
        }

    }
}
