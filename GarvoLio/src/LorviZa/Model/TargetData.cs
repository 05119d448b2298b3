using System;

namespace LorviZa.Model
{
    /// <summary>
    /// Holds target luminance and chromaticity for seven colours: red, green, blue, cyan, magenta,
    /// yellow and white. Every value starts at 0.
    /// </summary>
    [Serializable]
    public class TargetData
    {
        /// <summary>
        /// 赤目標値Cd/m2
        /// </summary>
        private double _redG = 0;
        /// <summary>
        /// 赤目標値Cd/m2
        /// </summary>
        public double RedG {
            // The target luminance in cd/m², stored unvalidated, so zero or negative values are
            // kept.
            get { return this._redG; }
            set { this._redG = value; }
        }

        /// <summary>
        /// 赤目標値X
        /// </summary>
        private double _redCoordX = 0;
        /// <summary>
        /// 赤目標値X
        /// </summary>
        public double RedCoordX {
            // The X and Y values for each colour are stored as given, with no range check.
            get { return this._redCoordX; }
            set { this._redCoordX = value; }
        }

        /// <summary>
        /// 赤目標値Y
        /// </summary>
        private double _redCoordY = 0;
        /// <summary>
        /// 赤目標値Y
        /// </summary>
        public double RedCoordY {
            get { return this._redCoordY; }
            set { this._redCoordY = value; }
        }

        /// <summary>
        /// 緑目標値Cd/m2
        /// </summary>
        private double _greenG = 0;
        /// <summary>
        /// 緑目標値Cd/m2
        /// </summary>
        public double GreenG
        {
            // Luminance for green. Like the other colours, it defaults to 0.
            get { return this._greenG; }
            set { this._greenG = value; }
        }

        /// <summary>
        /// 緑目標値X
        /// </summary>
        private double _greenCoordX = 0;
        /// <summary>
        /// 緑目標値X
        /// </summary>
        public double GreenCoordX {
            get { return this._greenCoordX; }
            set { this._greenCoordX = value; }
        }

        /// <summary>
        /// 緑目標値Y
        /// </summary>
        private double _greenCoordY = 0;
        /// <summary>
        /// 緑目標値Y
        /// </summary>
        public double GreenCoordY {
            get { return this._greenCoordY; }
            set { this._greenCoordY = value; }
        }

        /// <summary>
        /// 青目標値Cd/m2
        /// </summary>
        private double _blueG = 0;
        /// <summary>
        /// 青目標値Cd/m2
        /// </summary>
        public double BlueG {
            // Luminance for blue, also stored without validation.
            get { return this._blueG; }
            set { this._blueG = value; }
        }

        /// <summary>
        /// 青目標値X
        /// </summary>
        private double _blueCoordX = 0;
        /// <summary>
        /// 青目標値X
        /// </summary>
        public double BlueCoordX {
            get { return this._blueCoordX; }
            set { this._blueCoordX = value; }
        }

        /// <summary>
        /// 青目標値Y
        /// </summary>
        private double _blueCoordY = 0;
        /// <summary>
        /// 青目標値Y
        /// </summary>
        public double BlueCoordY {
            get { return this._blueCoordY; }
            set { this._blueCoordY = value; }
        }

        /// <summary>
        /// 緑青目標値Cd/m2
        /// </summary>
        private double _cyanG = 0;
        /// <summary>
        /// 緑青目標値Cd/m2
        /// </summary>
        public double CyanG {
            // Luminance for cyan, also stored without validation.
            get { return this._cyanG; }
            set { this._cyanG = value; }
        }

        /// <summary>
        /// 緑青目標値X
        /// </summary>
        private double _cyanCoordX = 0;
        /// <summary>
        /// 緑青目標値X
        /// </summary>
        public double CyanCoordX {
            get { return this._cyanCoordX; }
            set { this._cyanCoordX = value; }
        }

        /// <summary>
        /// 緑青目標値Y
        /// </summary>
        private double _cyanCoordY = 0;
        /// <summary>
        /// 緑青目標値Y
        /// </summary>
        public double CyanCoordY {
            get { return this._cyanCoordY; }
            set { this._cyanCoordY = value; }
        }

        /// <summary>
        /// 赤赤目標値Cd/m2
        /// </summary>
        private double _magentaG = 0;
        /// <summary>
        /// 赤赤目標値Cd/m2
        /// </summary>
        public double MagentaG {
            // Luminance for magenta, also stored without validation.
            get { return this._magentaG; }
            set { this._magentaG = value; }
        }

        /// <summary>
        /// 赤赤目標値X
        /// </summary>
        private double _magentaCoordX = 0;
        /// <summary>
        /// 赤赤目標値X
        /// </summary>
        public double MagentaCoordX {
            get { return this._magentaCoordX; }
            set { this._magentaCoordX = value; }
        }

        /// <summary>
        /// 赤赤目標値Y
        /// </summary>
        private double _magentaCoordY = 0;
        /// <summary>
        /// 赤赤目標値Y
        /// </summary>
        public double MagentaCoordY {
            get { return this._magentaCoordY; }
            set { this._magentaCoordY = value; }
        }

        /// <summary>
        /// 黄目標値Cd/m2
        /// </summary>
        private double _yellowG = 0;
        /// <summary>
        /// 黄目標値Cd/m2
        /// </summary>
        public double YellowG {
            // Luminance for yellow, also stored without validation.
            get { return this._yellowG; }
            set { this._yellowG = value; }
        }

        /// <summary>
        /// 黄目標値X
        /// </summary>
        private double _yellowCoordX = 0;
        /// <summary>
        /// 黄目標値X
        /// </summary>
        public double YellowCoordX {
            get { return this._yellowCoordX; }
            set { this._yellowCoordX = value; }
        }

        /// <summary>
        /// 黄目標値Y
        /// </summary>
        private double _yellowCoordY = 0;
        /// <summary>
        /// 黄目標値Y
        /// </summary>
        public double YellowCoordY {
            get { return this._yellowCoordY; }
            set { this._yellowCoordY = value; }
        }

        /// <summary>
        /// 白目標値Cd/m2
        /// </summary>
        private double _whiteG = 0;
        /// <summary>
        /// 白目標値Cd/m2
        /// </summary>
        public double WhiteG {
            // Luminance for white, also stored without validation.
            get { return this._whiteG; }
            set { this._whiteG = value; }
        }

        /// <summary>
        /// 白目標値X
        /// </summary>
        private double _whiteCoordX = 0;
        /// <summary>
        /// 白目標値X
        /// </summary>
        public double WhiteCoordX {
            get { return this._whiteCoordX; }
            set { this._whiteCoordX = value; }
        }

        /// <summary>
        /// 白目標値Y
        /// </summary>
        private double _whiteCoordY = 0;
        /// <summary>
        /// 白目標値Y
        /// </summary>
        public double WhiteCoordY {
            get { return this._whiteCoordY; }
            set { this._whiteCoordY = value; }
        }

        /// <summary>
        /// ディープコピー
        /// </summary>
        /// <returns></returns>
        public TargetData DeepClone()
        {
            // MemberwiseClone gives a full independent copy here only because every field is a
            // double. A reference-type field added later would be shared between the copies.
            return (TargetData)this.MemberwiseClone();
        }
    }
}
