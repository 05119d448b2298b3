using Newtonsoft.Json;
using System;
using static GarvoLio.Enumeration.ApplicationSettingTypes;

namespace LorviZa.Data
{
    /// <summary>
    /// App-wide settings; the constructor sets defaults that deserialization then overwrites for
    /// any keys present.
    /// </summary>
    [Serializable]
    public class GeneralSetting
    {
        public GeneralSetting()
        {
            MatchPCLangSetting = true;
            MatchPCTimeSetting = true;
            ServiceModeStatus = false;
            ServiceUseTransmittance = false;
            // Stored as ints, so the enum order must stay in step with the numbering in the
            // property comments, for example ja_JP = 0 and UTC = 0.
            LangType = (int)LangTypes.ja_JP;
            TimeZone = (int)TimeZoneTypes.UTC;
            Simulation = (int)SimulationTypes.Inch;
        }

        /// <summary>
        /// PC言語設定に合わせる場合、trueになる。 true
        /// </summary>
        public bool MatchPCLangSetting { get; set; }

        /// <summary>
        /// 言語タイプ 0 (日本語が選択された場合: 0, 英語が選択された場合: 1, 中国語が選択された場合: 2)
        /// </summary>
        public int LangType { get; set; }

        /// <summary>
        ///  PCの時間設定に合わせる サーバー時間を物理デバイスの時間が変更される場合、trueになる。 true 
        /// </summary>
        public bool MatchPCTimeSetting { get; set; }

        /// <summary>
        /// タイムゾーン 0 (UTC-0の場合: 0, JST-9の場合: 1, EST-5の場合: 2)
        /// </summary>
        public int TimeZone { get; set; }

        /// <summary>
        /// Simulation 0 (インチモードの場合: 0, ミリモードの場合: 1)
        /// </summary>
        public int Simulation { get; set; }

        /// <summary>
        /// Not saved, so after a file is loaded this keeps the constructor's value of false.
        /// </summary>
        [JsonIgnore]
        /// <summary>
        /// Service Mode
        /// </summary>
        public bool ServiceModeStatus { get; set; }

        [JsonIgnore]
        /// <summary>
        /// Service Mode有効時のUseTransmittanceの状態
        /// </summary>
        public bool ServiceUseTransmittance { get; set; }
    }
}
