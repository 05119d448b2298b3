/*
 * A BaseContents entry for a single image: its path, an ImageInfomation with type and resolution,
 * and a file size, all stored without reading the file itself.
 */
namespace LorviZa.Model
{
    /// <summary>
    /// 画像コンテンツのクラス
    /// </summary>
    [System.Serializable]
    public class ImageContents : BaseContents
    {
        /// <summary>
        /// コンテンツパス
        /// </summary>
        public string ContentsPath
        {
            get
            {
                return _contentsPath;
            }

            set
            {
                _contentsPath = value;
            }
        }

        /// <summary>
        /// 画像情報
        /// </summary>
        public ImageInfomation ImageInfo
        {
            get
            {
                return _imageInfo;
            }

            set
            {
                _imageInfo = value;
            }
        }

        public long FileSize
        {
            get
            {
                return _fileSize;
            }
            set
            {
                _fileSize = value;
            }
        }

        private string _contentsPath = string.Empty;
        /// <summary>
        /// ImageInfo is created per instance, so it is non-null on a new object.
        /// </summary>
        private ImageInfomation _imageInfo = new ImageInfomation();
        /// <summary>
        /// FileSize starts at 0 and holds only what a caller assigns; it is not read from
        /// ContentsPath.
        /// </summary>
        private long _fileSize;
    }
}
