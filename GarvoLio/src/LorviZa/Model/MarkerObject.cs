/*
 * A GeneralObject that adds one float, LightingInfo, which starts at 0 and is stored without any
 * range check.
 */
namespace LorviZa.Model
{
    /// <summary>
    /// マーカー情報クラス
    /// </summary>
    [System.Serializable]
    public class MarkerObject : GeneralObject
    {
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

        private float _lightingInfo;


    }
}
