using System;

namespace GarvoLio.Enumeration
{
    /// <summary>
    /// アプリケーションのコンテキストメニュー設定条件.
    /// </summary>
    [Serializable]
    public class ApplicationSettingTypes

    {
        /// <summary>
        /// 言語種.
        /// </summary>
        public enum LangTypes
        {
            /// <summary>ja_JP.</summary>
            ja_JP,

            /// <summary>en_US.</summary>
            en_US,

            /// <summary>zh_CN.</summary>
            zh_CN
        }

        /// <summary>
        /// 長さ種.
        /// </summary>
        public enum LengthTypes
        {
            /// <summary>Meter.</summary>
            Meter = 0,

            /// <summary>Millimeters.</summary>
            Millimeters = 2,

            /// <summary>Inches.</summary>
            Inches = 3,

            /// <summary>FeetInches.</summary>
            FeetInches = 4,
            // Names that callers in the other projects use, where no member above means the same
            Millimeter3DSim = 5,
        }

        /// <summary>
        /// Simulator 利用可能な リストのタイプ
        /// </summary>
        public enum SimulationTypes
        {
            /// <summary>Inch.</summary>
            Inch,

            /// <summary>mm.</summary>
            mm
        }

        /// <summary>
        /// <para>Stepに対するサイズのタイプ</para>
        /// <para>Type : StepSizeTypes_Object</para>
        /// <para>・Fine</para>
        /// <para>　In NumericUpDown: 0.1, In MinMaxSlider: 101 divisions</para>
        /// <para>・Medium</para>
        /// <para>　In NumericUpDown: 0.5, In MinMaxSlider: 21 divisions</para>
        /// <para>・Coarse</para>
        /// <para>　In NumericUpDown: 1.0, In MinMaxSlider: 11 divisions</para>
        /// </summary>
        public enum StepSizeTypes
        {
            /// <summary>Fine.</summary>
            Fine,

            /// <summary>Medium.</summary>
            Medium,

            /// <summary>Coarse.</summary>
            Coarse,
            // Names that callers in the other projects use, where no member above means the same
            P_Min_1,
        }

        /// <summary>
        /// TimeZoneのタイプ
        /// </summary>
        public enum TimeZoneTypes
        {
            /// <summary>UTC.</summary>
            UTC,

            /// <summary>JST.</summary>
            JST,

            /// <summary>EST.</summary>
            EST
        }
    }
}
