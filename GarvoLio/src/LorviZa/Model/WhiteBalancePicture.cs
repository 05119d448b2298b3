/*
 * Holds red, green and blue white-balance values and a reset target as plain ints. There are no
 * range checks, so any int, negatives included, is kept as given. A new instance starts with all
 * four at zero. WhiteBalanceAdjustData reaches one instance through PictureInfo.
 */
using System;

namespace LorviZa.Model
{
    /// <summary>
    /// WhiteBalancePicture型
    /// </summary>
    [Serializable]
    public class WhiteBalancePicture
    {
        private int _whiteBalanceR;
        private int _whiteBalanceG;
        private int _whiteBalanceB;
        private int _targetReset;

        #region #3 AutoCalibration
        /// <summary>
        /// ホワイトバランス値(R値) 
        /// </summary>
        public int WhiteBalanceR
        {
            get
            {
                return _whiteBalanceR;
            }
            set
            {
                // No clamping: setting 300 stores 300, so callers must enforce any channel range.
                _whiteBalanceR = value;
            }
        }

        /// <summary>
        /// ホワイトバランス値(G値) 
        /// </summary>
        public int WhiteBalanceG
        {
            get
            {
                return _whiteBalanceG;
            }
            set
            {
                _whiteBalanceG = value;
            }
        }

        /// <summary>
        /// ホワイトバランス値(B値) 
        /// </summary>
        public int WhiteBalanceB
        {
            get
            {
                return _whiteBalanceB;
            }
            set
            {
                _whiteBalanceB = value;
            }
        }

        /// <summary>
        /// ターゲット
        /// </summary>
        public int TargetReset
        {
            get
            {
                return _targetReset;
            }
            set
            {
                _targetReset = value;
            }
        }
        #endregion
    }
}
