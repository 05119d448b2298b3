/*
 * Holds one cursor's data: an ID, two optional points, integer X and Y positions and a camera
 * index. DeepClone gives the copy its own points.
 */
using System;

namespace LorviZa.Model
{
    [Serializable]
    public class CursorInfo
    {

        public int CursorID { get; set; }
        /// <summary>
        /// 歪み補正時の2D空間の補正グリッドのID
        /// </summary>
        public IIAPoint CursorPos { get; set; }
        /// <summary>
        /// スクリーン上のカーソル位置
        /// </summary>
        public IIAPoint ScreenCursorPos { get; set; }
        /// <summary>
        /// 補正点座標
        /// </summary>
        public int PosX { get; set; }
        public int PosY { get; set; }
        /// <summary>{ <see cref="CameraInstance"/> のインデックス }</summary>
        public int CameraId { get; set; }
        /// <summary>
        /// クローン(NOTクローンしないもの) 
        /// </summary>
        /// <returns></returns>
        public CursorInfo DeepClone()
        {
            CursorInfo copy = (CursorInfo)this.MemberwiseClone();
            // The null-conditional keeps a null point null in the copy instead of throwing, and
            // otherwise gives the copy its own point. The int members were already copied by
            // MemberwiseClone.
            copy.CursorPos = this.CursorPos?.DeepClone();
            copy.ScreenCursorPos = this.ScreenCursorPos?.DeepClone();
            return copy;
        }

    }
}
