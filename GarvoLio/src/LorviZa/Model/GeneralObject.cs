/*
 * Extends BaseObject with a configuration object and a shape object; FmpObject, LedHubObject and
 * MarkerObject derive from it.
 */
namespace LorviZa.Model
{
    /// <summary>
    /// マーカー情報クラス
    /// </summary>
    [System.Serializable]
    public class GeneralObject : BaseObject
    {
        /// <summary>
        /// コンフィグ情報クラス
        /// </summary>
        public ConfigInformation ConfigInfo
        {
            get
            {
                return _configInfo;
            }
            set
            {
                _configInfo = value;
            }
        }

        /// <summary>
        /// 形情報クラス
        /// </summary>
        public ShapeInformation ShapeInfo
        {
            get
            {
                return _shapeInfo;
            }
            set
            {
                _shapeInfo = value;
            }
        }

        /// <summary>
        /// Both are created per instance, so derived objects start with non-null ConfigInfo and
        /// ShapeInfo until a setter stores null.
        /// </summary>
        private ConfigInformation _configInfo = new ConfigInformation();
        private ShapeInformation _shapeInfo = new ShapeInformation();
    }
}
