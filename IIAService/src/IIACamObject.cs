/*
 * Gathers the data for one camera slot: device data for either of two camera device kinds, its
 * virtual camera handles and its resolution. IIACameraLayout fills its grid with these, and each
 * one starts with every field unset.
 */
using LorviZa.Model;

namespace LorviZa.Service
{
    /// <summary>
    /// カメラ管理情報
    /// </summary>
    public class IIACamObject
    {
        /// <summary>
        /// Nothing here requires exactly one device kind to be set; both may be null at once.
        /// </summary>
        private IIAAravisCamDevice  _aravisCamDevice;
        private IIANikonCamDevice   _nikonCamDevice;
        private IIACamVirtual       _camVirtual;
        private Resolution          _camResolution;

        /// <summary>
        /// アラビスカメラデバイスデータ
        /// </summary>
        public IIAAravisCamDevice AravisCamDevice {
            get { return _aravisCamDevice; }
            set { _aravisCamDevice = value; }
        }

        /// <summary>
        /// ニコンカメラデバイスデータ
        /// </summary>
        public IIANikonCamDevice NikonCamDevice {
            get { return _nikonCamDevice; }
            set { _nikonCamDevice = value; }
        }

        /// <summary>
        /// カメラ仮想
        /// </summary>
        public IIACamVirtual CamVirtual {
            get { return _camVirtual; }
            set { _camVirtual = value; }
        }

        /// <summary>
        /// カメラ解像度
        /// </summary>
        public Resolution CamResolution {
            get { return _camResolution; }
            set { _camResolution = value; }
        }
    }
}
