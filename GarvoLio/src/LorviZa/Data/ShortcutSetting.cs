/*
 * Defines small setting sections that GlobalSettingMode holds. Each section is a serializable
 * class whose constructor or property defaults set its starting state: mouse and orbit indexes, 3D
 * brightness and visibility, playlist checkboxes, schedule format flags and length unit types.
 */
using System;

namespace LorviZa.Data
{
    [Serializable]
    public class ShortcutSetting
    {
        /// <summary>
        /// Both indexes start at the int default of 0. What each index selects is decided by the
        /// code that reads it.
        /// </summary>
        public int SelectedMouseModeIndex { get; set; }
        public int SelectedOrbitIndex { get; set; }
    }

    [Serializable]
    public class SaveSetting
    {
    }

    [Serializable]
    public class Simulation_3DSetting
    {
        public double ProBrightness { get; set; }
        public bool IsHide3DSim { get; set; }
        /// <summary>
        /// A new section gets ProBrightness 100. Setting IsHide3DSim to false matches the bool
        /// default, so that line does not change the starting value.
        /// </summary>
        public Simulation_3DSetting()
        {
            ProBrightness = 100;
            IsHide3DSim = false;
        }
    }

    [Serializable]
    public class Adjustment_SiteSetting
    {
    }

    [Serializable]
    public class PlayListSetting
    {
        /// <summary>
        /// CodeSettingチェック
        /// </summary>
        public bool CodeSettingIsChecked { get; set; }

        /// <summary>
        /// LogOut Outpputチェック
        /// </summary>
        public bool LogOutPutIsChecked { get; set; }

        /// <summary>
        /// A new playlist section starts with CodeSettingIsChecked true and LogOutPutIsChecked
        /// false.
        /// </summary>
        public PlayListSetting()
        {
            CodeSettingIsChecked = true;
            LogOutPutIsChecked = false;
        }
    }

    [Serializable]
    public class ScheduleSetting
    {
        /// <summary>
        /// 時間フォーマット
        /// </summary>
        public bool IsTime12HourFormat { get; set; }

        /// <summary>
        /// カレンダー
        /// </summary>
        public bool IsStartFromSunday { get; set; }

        /// <summary>
        /// Both flags start true, so, going by the property comments, a fresh section uses a
        /// 12-hour clock and a calendar that starts on Sunday.
        /// </summary>
        public ScheduleSetting()
        {
            IsTime12HourFormat = true;
            IsStartFromSunday = true;
        }
    }

    [Serializable]
    public class LengthSetting
    {
        /// <summary>
        /// Length Type: 物理サイズ(mm) / ピクセル
        /// </summary>
        public int LengthType { get; set; }

        /// <summary>
        /// Step Size Type: 物理サイズ(mm) / ピクセル
        /// </summary>
        public int StepSizeType { get; set; }

        /// <summary>
        /// Both types start at 0, the same as the int default. Which of the two units named in the
        /// property comments 0 selects is set by the code that reads these values.
        /// </summary>
        public LengthSetting()
        {
            LengthType = 0;
            StepSizeType = 0;
        }
    }
}
