/*
 * Holds the settings for a reference measurement: whether the start and end markers are shown, and
 * where the two points lie. By default both markers are hidden, with the start at (1,0,1) and the
 * end at (-1,0,-1), mirror images through the origin. StageAppearance creates one of these for
 * each new instance.
 */
using System;

namespace LorviZa.Model
{
    /// <summary>
    /// 基準測量オブジェクト
    /// </summary>
    [Serializable]
    public class Ranging
    {
        /// <summary>
        /// 開始位置を表示するかどうか
        /// </summary>
        private bool _showStartPoint = false;

        /// <summary>
        /// 開始位置を表示するかどうか
        /// </summary>
        public bool ShowStartPoint
        {
            get { return this._showStartPoint; }
            set { this._showStartPoint = value; }
        }

        /// <summary>
        /// 終了位置を表示するかどうか
        /// </summary>
        private bool _showEndPoint = false;

        /// <summary>
        /// 終了位置を表示するかどうか
        /// </summary>
        public bool ShowEndPoint
        {
            get { return this._showEndPoint; }
            set { this._showEndPoint = value; }
        }

        /// <summary>
        /// 開始位置
        /// </summary>
        private IIAVector3 _startPoint = new IIAVector3(1, 0, 1);

        /// <summary>
        /// 開始位置
        /// </summary>
        public IIAVector3 StartPoint
        {
            get { return this._startPoint; }
            // The given value is stored with no check that it differs from EndPoint.
            set { this._startPoint = value; }
        }

        /// <summary>
        /// 終了位置
        /// </summary>
        private IIAVector3 _endPoint = new IIAVector3(-1, 0, -1);

        /// <summary>
        /// 終了位置
        /// </summary>
        public IIAVector3 EndPoint
        {
            get { return this._endPoint; }
            // The given value is stored with no check.
            set { this._endPoint = value; }
        }
    }
}
