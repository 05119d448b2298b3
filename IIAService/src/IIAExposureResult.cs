/*
 * Records an exposure result: a score plus camera settings for each of two device kinds. The score
 * starts at 0, and both setting objects are created at construction, so their getters return
 * objects until a caller replaces them.
 */
using LorviZa.Model;

namespace LorviZa.Service
{
    public class IIAExposureResult
    {
        private double _score = 0;
        /// <summary>
        /// 1点に対するエラー
        /// </summary>
        public double Score
        {
            get { return _score; }
            set { _score = value; }
        }

        private IIAAravisCamSetting _aravisSetting = new IIAAravisCamSetting();
        public IIAAravisCamSetting aravisSetting
        {
            set { _aravisSetting = value; }
            get { return _aravisSetting; }
        }

        private IIANikonCamSetting _nikonSetting = new IIANikonCamSetting();
        public IIANikonCamSetting nikonSetting
        {
            set { _nikonSetting = value; }
            get { return _nikonSetting; }
        }
    }
}
