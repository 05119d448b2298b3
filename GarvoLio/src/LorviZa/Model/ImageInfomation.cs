/*
 * Pairs an image type with a Resolution, both stored as assigned with no validation.
 */
using System;

namespace LorviZa.Model
{
    /// <summary>
    /// 画像情報クラス
    /// </summary>
    [Serializable]
    public class ImageInfomation
    {
        /// <summary>
        /// 画像種類
        /// </summary>
        public ImageTypes ImageType
        {
            get
            {
                return _imageType;
            }
            set
            {
                _imageType = value;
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
        /// Until assigned, ImageType holds the zero value of ImageTypes.
        /// </summary>
        private ImageTypes _imageType;
        /// <summary>
        /// A new Resolution per instance keeps ResolutionInfo non-null on a fresh object.
        /// </summary>
        private Resolution _resolutionInfo = new Resolution();
    }
}
