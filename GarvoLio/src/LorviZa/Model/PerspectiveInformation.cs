/*
 * Holds the parameters of a perspective projection: an elevation angle, an Aspect object and near
 * and far clip distances, each stored as assigned.
 */
namespace LorviZa.Model
{
    /// <summary>
    /// perspective情報クラス
    /// </summary>
    [System.Serializable]
    public class PerspectiveInformation
    {
        /// <summary>
        /// 仰角
        /// </summary>
        public float Elevation
        {
            get
            {
                return _elevation;
            }
            // Setters accept any float, including negative or NaN values.
            set
            {
                _elevation = value;
            }
        }

        /// <summary>
        /// アスペクト情報クラス
        /// </summary>
        public Aspect AspectInfo
        {
            get
            {
                return _aspectInfo;
            }
            set
            {
                _aspectInfo = value;
            }
        }

        /// <summary>
        /// nearクリップの値
        /// </summary>
        public float NearClip
        {
            get
            {
                return _nearClip;
            }
            set
            {
                _nearClip = value;
            }
        }

        /// <summary>
        /// farクリップの値
        /// </summary>
        public float FarClip
        {
            get
            {
                return _farClip;
            }
            set
            {
                _farClip = value;
            }
        }

        /// <summary>
        /// All floats start at 0. A usable perspective projection needs NearClip above 0 and
        /// FarClip above NearClip, and nothing here checks either.
        /// </summary>
        private float _elevation;
        /// <summary>
        /// An Aspect is created per instance, so AspectInfo is non-null by default.
        /// </summary>
        private Aspect _aspectInfo = new Aspect();
        private float _nearClip;
        private float _farClip;
    }
}
