using LorviZa.Model;


namespace LorviZa.ViewModels.Contents
{
    /// <summary>
    /// クロスカーソル情報クラス
    /// </summary>
    public class CrossCursorInfo
    {
        /// <summary>
        /// カーソルID
        /// </summary>
        public int CursorID { get; set; }
        /// <summary>
        /// 位置情報
        /// </summary>
        public IIAPoint CursorPos { get; set; }

        /// <summary>
        /// スクリーン上の位置情報
        /// </summary>
        public IIAPoint ScreenCursorPos { get; set; }

        /// <summary>
        /// X座標情報
        /// </summary>
        public int PosX { get; set; }

        /// <summary>
        /// Integer Y coordinate, the counterpart of PosX. This class keeps it as a separate
        /// property and never updates it from CursorPos or ScreenCursorPos, so callers must set it
        /// themselves.
        /// </summary>
        public int PosY { get; set; }

        /// <summary>
        /// カメラID
        /// </summary>
        public int CameraId { get; set; }
    }
}
