/*
 * Adds white-balance picture values to AdjustData. PictureInfo starts as a fresh, non-null
 * instance.
 */
using System;

namespace LorviZa.Model
{
    [Serializable]
    public class WhiteBalanceAdjustData : AdjustData
    {
        private WhiteBalancePicture _pictureInfo = new WhiteBalancePicture();
        public WhiteBalancePicture PictureInfo { get { return this._pictureInfo; } set { this._pictureInfo = value; } }
    }
}
