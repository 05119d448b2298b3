/*
 * Holds the settings for automatic screen projection: the projector, camera and cursor layouts,
 * the projection info, a work path and the chosen coordinate system. The three layouts are created
 * at construction, so their getters return usable objects until they are replaced. Every setter
 * stores its value without checks.
 */
using LorviZa.Model;

namespace LorviZa.Service
{
    /// <summary>
    /// スクリーン自動投影の情報
    /// </summary>
    public class IIAAutoScreenProject
    {
        private IIAProjectorLayout _projectorLayout = new IIAProjectorLayout();
        private IIACameraLayout _cameraLayout       = new IIACameraLayout();
        private IIACursorLayout _cursorLayout       = new IIACursorLayout();
        private RmiaProjectionInfo _projectionInfo;

        /// <summary>
        /// ワークPath
        /// </summary>
        private string _workPath;
        /// <summary>
        /// Null until assigned.
        /// </summary>
        public string WorkPath
        {
            get { return _workPath; }
            set { _workPath = value; }
        }
        /// <summary>
        /// 投写機レイアウト情報
        /// </summary>
        public IIAProjectorLayout ProjectorLayout
        {
            get { return _projectorLayout; }
            set { _projectorLayout = value; }
        }
        /// <summary>
        /// カメラレイアウト情報
        /// </summary>
        public IIACameraLayout CameraLayout
        {
            get { return _cameraLayout; }
            set { _cameraLayout = value; }
        }
        /// <summary>
        /// カーソルレイアウト情報
        /// </summary>
        public IIACursorLayout CursorLayout
        {
            get { return _cursorLayout; }
            set { _cursorLayout = value; }
        }
        /// <summary>
        /// 投影情報
        /// </summary>
        public RmiaProjectionInfo ProjectionInfo
        {
            get { return _projectionInfo; }
            set { _projectionInfo = value; }
        }

        /// <summary>
        /// 投影座標系(0：Projector 1：Screen 2：World)
        /// </summary>
        private int _coordinate = -1;
        /// <summary>
        /// Starts at -1, outside the 0–2 range listed above, so an unset value can be told apart
        /// from the three systems. The setter accepts any int.
        /// </summary>
        public int Coordinate
        {
            get
            {
                return _coordinate;
            }

            set
            {
                _coordinate = value;
            }
        }
    }
}
