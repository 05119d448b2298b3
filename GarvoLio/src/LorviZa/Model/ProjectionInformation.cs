/*
 * Describes a projection source as a camera-like view: position, look-at point, up vector and
 * perspective, plus a lighting level and a list of attenuation rates. Everything is stored as
 * assigned; only AttenuationRate is get-only and is filled in place.
 */
using System.Collections.Generic;

namespace LorviZa.Model
{
    /// <summary>
    /// プロジェクション情報クラス
    /// </summary>
    [System.Serializable]
    public class ProjectionInformation
    {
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
            set
            {
                _upVector = value;
            }
        }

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
        /// 明るさ情報(OFF(未接続時)=0.0、ON=1.0)
        /// </summary>
        public float LightingInfo
        {
            get
            {
                return _lightingInfo;
            }
            set
            {
                _lightingInfo = value;
            }
        }

        /// <summary>
        /// 減衰率
        /// </summary>
        public List<float> AttenuationRate
        {
            get
            {
                return _attenuationRate;
            }
        }

        /// <summary>
        /// A PerspectiveInformation is created per instance, so PerspectiveInfo is non-null by
        /// default.
        /// </summary>
        private PerspectiveInformation _perspectiveInfo = new PerspectiveInformation();
        /// <summary>
        /// All three vectors start at (0,0,0). A usable view needs LookAt to differ from Position
        /// and UpVector to be non-zero, and nothing here checks either.
        /// </summary>
        private IIAVector3 _position = new IIAVector3(0f, 0f, 0f);
        private IIAVector3 _lookAt = new IIAVector3(0f, 0f, 0f);
        private IIAVector3 _upVector = new IIAVector3(0f, 0f, 0f);
        /// <summary>
        /// Starts at 0, the off value on the documented scale; values between or beyond 0 and 1 are
        /// not rejected.
        /// </summary>
        private float _lightingInfo;
        /// <summary>
        /// Starts empty, and its length is not tied to any other member.
        /// </summary>
        private List<float> _attenuationRate = new List<float>();
    }
}
