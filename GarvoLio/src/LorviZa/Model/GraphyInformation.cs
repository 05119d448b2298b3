/*
 * Describes a camera view: a perspective projection plus the camera's position, look-at point and
 * up vector, each stored as given with no validation.
 */
namespace LorviZa.Model
{
    /// <summary>
    /// カメラキャプチャ情報クラス
    /// </summary>
    [System.Serializable]
    public class GraphyInformation
    {
        /// <summary>
        /// perspective情報クラス
        /// </summary>
        public PerspectiveInformation PerspectiveInfo
        {
            get
            {
                return _perspectiveInfo;
            }
            set
            {
                _perspectiveInfo = value;
            }
        }

        /// <summary>
        /// カメラの位置
        /// </summary>
        public IIAVector3 Position
        {
            get
            {
                return _position;
            }
            set
            {
                _position = value;
            }
        }

        /// <summary>
        /// カメラの向き
        /// </summary>
        public IIAVector3 LookAt
        {
            get
            {
                return _lookAt;
            }
            set
            {
                _lookAt = value;
            }
        }

        /// <summary>
        /// カメラの下のベクトル
        /// </summary>
        public IIAVector3 UpVector
        {
            get
            {
                return _upVector;
            }
            // The setter stores the assigned vector directly; UpVector is not normalized here.
            set
            {
                _upVector = value;
            }
        }

        /// <summary>
        /// A PerspectiveInformation is created per instance, so PerspectiveInfo is non-null on a
        /// new object.
        /// </summary>
        private PerspectiveInformation _perspectiveInfo = new PerspectiveInformation();
        /// <summary>
        /// All three vectors start at (0,0,0). A usable view needs LookAt to differ from Position
        /// and UpVector to be non-zero, and nothing here checks either.
        /// </summary>
        private IIAVector3 _position = new IIAVector3(0f, 0f, 0f);
        private IIAVector3 _lookAt = new IIAVector3(0f, 0f, 0f);
        private IIAVector3 _upVector = new IIAVector3(0f, 0f, 0f);
    }
}
