/*
 * Bundles the application's settings into one object with one section per area: general, shortcut,
 * save, 3D view, adjustment site, playlist, schedule, length and the AppConfig values. Each
 * section is its own class with its own defaults, and the parameterless constructor creates all
 * nine sections, so none starts null.
 */
using System;

namespace LorviZa.Data
{
    /// <summary>
    /// 設定データ
    /// </summary>
    [Serializable]
    public class GlobalSettingMode
    {
        /// <summary>
        /// 全般設定
        /// </summary>
        public GeneralSetting GeneralSettingDatas { get; set; }

        /// <summary>
        /// ショートカット設定
        /// </summary>
        public ShortcutSetting ShortcutSettingDatas { get; set; }

        /// <summary>
        /// 保存設定
        /// </summary>
        public SaveSetting SaveSettingDatas { get; set; }

        /// <summary>
        /// 3D画面の設定
        /// </summary>
        public Simulation_3DSetting Simulation_3DSettingDatas { get; set; }

        /// <summary>
        /// 調節サイトの設定
        /// </summary>
        public Adjustment_SiteSetting Adjustment_SiteSettingDatas { get; set; }

        /// <summary>
        /// プレイリストの設定
        /// </summary>
        public PlayListSetting PlayListSettingDatas { get; set; }

        /// <summary>
        /// スケジュールの設定
        /// </summary>
        public ScheduleSetting ScheduleSettingDatas { get; set; }

        /// <summary>
        /// 距離の設定
        /// </summary>
        public LengthSetting LengthSettingDatas { get; set; }

        /// <summary>
        /// アプリ内に保存する情報
        /// </summary>
        public AppConfig AppConfigDatas { get; set; }

        /// <summary>
        /// Creating every section here lets code read any section of a new instance without a null
        /// check. A serializer that calls this constructor and then fills only the members it finds
        /// leaves any missing section at its constructed defaults.
        /// </summary>
        public GlobalSettingMode()
        {
            GeneralSettingDatas = new GeneralSetting();
            ShortcutSettingDatas = new ShortcutSetting();
            SaveSettingDatas = new SaveSetting();
            Simulation_3DSettingDatas = new Simulation_3DSetting();
            Adjustment_SiteSettingDatas = new Adjustment_SiteSetting();
            PlayListSettingDatas = new PlayListSetting();
            ScheduleSettingDatas = new ScheduleSetting();
            LengthSettingDatas = new LengthSetting();
            AppConfigDatas = new AppConfig();
        }
    }
}
