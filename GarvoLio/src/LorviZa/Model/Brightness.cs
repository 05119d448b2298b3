using System;

namespace LorviZa.Model
{
    /// <summary>
    /// 輝度オブジェクト
    /// </summary>
    [Serializable]
    public class Brightness
    {

        /// <summary>
        /// ステージを光らせるかどうか
        /// </summary>
        private bool _brightenStage = true;

        /// <summary>
        /// ステージを光らせるかどうか
        /// </summary>
        public bool BrightenStage
        {
            // Defaults to true, so a new stage is lit unless this is turned off.
            get { return this._brightenStage; }
            set { this._brightenStage = value; }
        }

        /// <summary>
        /// 光の色
        /// </summary>
        private IIAColor _brightnessColor = new IIAColor(255, 255, 255, 255);

        /// <summary>
        /// 光の色
        /// </summary>
        public IIAColor BrightnessColor
        {
            // Defaults to opaque white, with all four channels set to 255.
            get { return this._brightnessColor; }
            set { this._brightnessColor = value; }
        }

        /// <summary>
        /// 光の強さ
        /// </summary>
        private float _intensity = 1.0f;

        /// <summary>
        /// 光の強さ
        /// </summary>
        public float Intensity
        {
            // Defaults to 1.0. The setter accepts any float without clamping, including zero and
            // negative values.
            get { return this._intensity; }
            set { this._intensity = value; }
        }
    }
}
