/*
 * Describes one device entry named FMP. It holds connection details (address, port, user ID,
 * password) and identity strings (model, device name, serial number, MAC address). It also has a
 * codec capability flag, two brightness-correction flags, a resolution, an image direction and a
 * pair of geometric offsets. Every property stores and returns its backing field with no parsing
 * or range check, so an IP or MAC address is whatever string was assigned. The field initializers
 * below define the state of a freshly created entry.
 */
using System;
using GarvoLio.Enumeration;

namespace LorviZa.Model
{
    /// <summary>
    /// FMP情報クラス
    /// </summary>
    [Serializable]
    public class FmpInformation
    {
        /// <summary>
        /// IPアドレス
        /// </summary>
        public string IpAddress
        {
            get
            {
                return _ipAddress;
            }

            set
            {
                _ipAddress = value;
            }
        }

        /// <summary>
        /// ポート
        /// </summary>
        public int Port
        {
            get
            {
                return _port;
            }

            set
            {
                _port = value;
            }
        }

        /// <summary>
        /// ユーザID
        /// </summary>
        public string UserId
        {
            get
            {
                return _userId;
            }

            set
            {
                _userId = value;
            }
        }

        /// <summary>
        /// パスワード
        /// </summary>
        public string Password
        {
            get
            {
                return _password;
            }

            set
            {
                _password = value;
            }
        }

        /// <summary>
        /// モデル名
        /// </summary>
        public string ModelName
        {
            get
            {
                return _modelName;
            }

            set
            {
                _modelName = value;
            }
        }

        /// <summary>
        /// Hap対応かどうか
        /// </summary>
        public bool HasHapCodec
        {
            get
            {
                return _hasHapCodec;
            }

            set
            {
                _hasHapCodec = value;
            }
        }

        /// <summary>
        /// デバイス名
        /// </summary>
        public string DeviceName
        {
            get
            {
                return _deviceName;
            }

            set
            {
                _deviceName = value;
            }
        }

        /// <summary>
        /// シリアルNo
        /// </summary>
        public string SerialNo
        {
            get
            {
                return _serialNo;
            }

            set
            {
                _serialNo = value;
            }
        }

        /// <summary>
        /// MACアドレス
        /// </summary>
        public string MacAddress
        {
            get
            {
                return _macAddress;
            }

            set
            {
                _macAddress = value;
            }
        }

        /// <summary>
        /// 明暗補正計算に使用する否か
        /// </summary>
        public bool IsShow
        {
            get
            {
                return _isShow;
            }
            set
            {
                _isShow = value;
            }
        }

        /// <summary>
        /// 明暗補正を行うか
        /// </summary>
        public bool IsEnable
        {
            get
            {
                return _isEnable;
            }
            set
            {
                _isEnable = value;
            }
        }

        /// <summary>
        /// 解像度クラス
        /// </summary>
        public Resolution ResolutionInfo
        {
            get
            {
                return _resolutionInfo;
            }

            set
            {
                _resolutionInfo = value;
            }
        }

        /// <summary>
        /// 画像配置
        /// </summary>
        public ImageDirectionTypes ImageDirection
        {
            get
            {
                return _imageDirection;
            }
            set
            {
                _imageDirection = value;
            }
        }

        /// <summary>
        /// 水平オフセット
        /// </summary>
        public double GeoHorizontalOffset
        {
            get
            {
                return _geoHorizontalOffset;
            }

            set
            {
                _geoHorizontalOffset = value;
            }
        }

        /// <summary>
        /// 垂直オフセット
        /// </summary>
        public double GeoVerticalOffset
        {
            get
            {
                return _geoVerticalOffset;
            }

            set
            {
                _geoVerticalOffset = value;
            }
        }

        /// <summary>
        /// All string fields start as string.Empty rather than null, so a new instance can be read
        /// and concatenated without null checks; a setter can still store null.
        /// </summary>
        private string _ipAddress = string.Empty;
        /// <summary>
        /// Port starts at 0 and is not range-checked; a network port number lies between 1 and
        /// 65535.
        /// </summary>
        private int _port;
        /// <summary>
        /// UserId and Password are stored exactly as given, with no trimming or encoding.
        /// </summary>
        private string _userId = string.Empty;
        private string _password = string.Empty;
        private string _modelName = string.Empty;
        private bool _hasHapCodec;
        private string _deviceName = string.Empty;
        private string _serialNo = string.Empty;
        /// <summary>
        /// MacAddress is free text; no separator style or letter case is normalized.
        /// </summary>
        private string _macAddress = string.Empty;
        /// <summary>
        /// Both IsShow and IsEnable default to true, so a new entry is included in
        /// brightness-correction calculation and has correction applied until either flag is
        /// cleared.
        /// </summary>
        private bool _isShow = true;
        private bool _isEnable = true;
        /// <summary>
        /// A Resolution is created per instance so ResolutionInfo is non-null on a new entry.
        /// </summary>
        private Resolution _resolutionInfo = new Resolution();
        /// <summary>
        /// Until assigned, ImageDirection holds the zero value of ImageDirectionTypes.
        /// </summary>
        private ImageDirectionTypes _imageDirection;
        /// <summary>
        /// Both geometric offsets start at 0.5 rather than 0, and no range is enforced on what a
        /// setter accepts.
        /// </summary>
        private double _geoHorizontalOffset = 0.5;
        private double _geoVerticalOffset = 0.5;
    }
}
