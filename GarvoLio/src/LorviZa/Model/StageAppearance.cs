using System;

namespace LorviZa.Model
{
    /// <summary>
    /// ステージ外観クラス
    /// </summary>
    [Serializable]
    public class StageAppearance
    {
        /// <summary>
        /// ステージ
        /// </summary>
        private StageInfo _stage = new StageInfo();

        /// <summary>
        /// ステージ
        /// </summary>
        public StageInfo Stage
        {
            // Each StageAppearance creates its own StageInfo, so the value is not null until null
            // is assigned.
            get { return this._stage; }
            set { this._stage = value; }
        }

        /// <summary>
        /// 輝度オブジェクト
        /// </summary>
        private Brightness _brightness = new Brightness();

        /// <summary>
        /// 輝度オブジェクト
        /// </summary>
        public Brightness Brightness
        {
            // Each instance starts with its own Brightness, which is lit white at intensity 1.0.
            get { return this._brightness; }
            set { this._brightness = value; }
        }

        /// <summary>
        /// 光軸角度
        /// </summary>
        private IIAVector2 _zenithAngle = new IIAVector2(90, 0);
        /// <summary>
        /// 光軸角度
        /// </summary>
        public IIAVector2 ZenithAngle
        {
            // Defaults to (90, 0). The two components are stored as given, with no wrapping into a
            // fixed range.
            get { return this._zenithAngle; }
            set { this._zenithAngle = value; }
        }

        /// <summary>
        /// 基準測量
        /// </summary>
        private Ranging _ranging = new Ranging();

        /// <summary>
        /// 基準測量
        /// </summary>
        public Ranging Ranging
        {
            // Each instance starts with its own Ranging, with both end markers hidden.
            get { return this._ranging; }
            set { this._ranging = value; }
        }
    }
}
