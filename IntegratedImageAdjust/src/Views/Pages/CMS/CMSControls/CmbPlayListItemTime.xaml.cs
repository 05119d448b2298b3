/*
 * Provides a composite time picker made of hour, minute, second and AM/PM combo boxes, whose items
 * are two-digit strings. The constructor builds the XAML tree, then Init fills the lists through
 * UpdateCmbItem and selects 00:00:00 AM. That order matters because the selections are matched
 * against items that must already exist. Callers can refill the lists later through UpdateCmbItem,
 * passing true for a duration picker. Two bool dependency properties, both defaulting to true,
 * show or hide the AM/PM box with its separator and switch the border brush through static change
 * handlers.
 */
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.SingletonModel;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LorviZa.Views.Pages.CMS.CMSControls
{
    /// <summary>
    /// CmbPlayListItemTime.xaml の相互作用ロジック
    /// プレイリスト編集の動画の時刻用Combobox
    /// </summary>
    public partial class CmbPlayListItemTime : UserControl
    {

        public CmbPlayListItemTime()
        {
            InitializeComponent();
            // Init runs after InitializeComponent because it uses the named combo boxes that the
            // XAML creates.
            Init();
        }
        #region method 
        void Init()
        {
            // The lists are filled before the selections below, so that each string value such as
            // "00" can be matched to an existing item.
            UpdateCmbItem();
            //初期値設定
            cmbHour.SelectedValue = "00";
            cmbMin.SelectedValue = "00";
            cmbSec.SelectedValue = "00";
            cmbAMPM.SelectedValue = "AM";
        }

        /// <param name="blnDurCmb">再生時間用Combobox（０～２４時）</param>
        public void UpdateCmbItem(bool blnDurCmb = false)
        {
            // All four lists are cleared first, so a repeated call replaces the items instead of
            // appending to them, and any current selection is dropped along with them.
            this.cmbHour.Items.Clear();
            this.cmbMin.Items.Clear();
            this.cmbSec.Items.Clear();
            this.cmbAMPM.Items.Clear();
            //時間用Comboboxの場合
            if (blnDurCmb == false)
            {
                // The format flag is read from the global settings singleton at call time, so a
                // later change to the setting only shows after another call. In 12-hour mode the
                // hour list holds 00 through 12, which is 13 entries.
                if (GlobalSettingModeService.Instance.GlobalSettingModes.ScheduleSettingDatas.IsTime12HourFormat)
                {
                    // One loop of 60 passes fills minutes and seconds with 00 to 59, and the guard
                    // stops hours early. For example, i = 13 adds "13" to the minute and second
                    // lists only.
                    for (int i = 0; i < 60; i++)
                    {
                        if (i <= 12)
                        {
                            this.cmbHour.Items.Add(i.ToString("00"));
                        }
                        this.cmbMin.Items.Add(i.ToString("00"));
                        this.cmbSec.Items.Add(i.ToString("00"));
                    }

                    this.cmbAMPM.Items.Add("AM");
                    this.cmbAMPM.Items.Add("PM");
                }
                else
                {
                    // In 24-hour mode the guard i <= 24 gives hours 00 through 24, which is 25
                    // entries.
                    for (int i = 0; i < 60; i++)
                    {
                        if (i <= 24)
                        {
                            this.cmbHour.Items.Add(i.ToString("00"));
                        }
                        this.cmbMin.Items.Add(i.ToString("00"));
                        this.cmbSec.Items.Add(i.ToString("00"));
                    }

                    // AM and PM are added in every branch. Whether that box is visible depends on
                    // AMPMMode, not on this method.
                    this.cmbAMPM.Items.Add("AM");
                    this.cmbAMPM.Items.Add("PM");
                }
            }
            else
            {    //再生時間用Comboboxの場合
                // The duration branch ignores the global format setting and uses the same 00 to 24
                // hour range as the 24-hour branch.
                for (int i = 0; i < 60; i++)
                {
                    if (i <= 24)
                    {
                        this.cmbHour.Items.Add(i.ToString("00"));
                    }
                    this.cmbMin.Items.Add(i.ToString("00"));
                    this.cmbSec.Items.Add(i.ToString("00"));
                }

                this.cmbAMPM.Items.Add("AM");
                this.cmbAMPM.Items.Add("PM");
            }
        }
        #endregion

        #region DependencyProperty

        /// <summary>
        /// プロパティのフィールド
        /// </summary>
        public static readonly DependencyProperty AMPMModeProperty = DependencyProperty.Register(
            "AMPMMode", typeof(bool), typeof(CmbPlayListItemTime), new PropertyMetadata(true, OnAMPMModeChanged));

        /// <summary>
        /// プロパティ
        /// </summary>
        public bool AMPMMode
        {
            // The property is backed by AMPMModeProperty, so bindings and styles go through the
            // dependency property system, and OnAMPMModeChanged runs on each change of value.
            get { return (bool)GetValue(AMPMModeProperty); }
            set { SetValue(AMPMModeProperty, value); }
        }

        /// <summary>
        /// プロパティ変更ハンドラ
        /// </summary>
        private static void OnAMPMModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // d is the control whose property changed. The as-cast yields null for any other type,
            // and that case is logged below rather than thrown to the caller.
            var cmbPlItemTime = d as CmbPlayListItemTime;

            try
            {
                if (cmbPlItemTime == null)
                {
                    throw new InvalidOperationException($"CmbPlayListItemTime.xaml.cs OnAMPMModeChanged cmbPlItemTime is null");
                }

                // true shows the AM/PM box and its separator. false uses Hidden, which keeps their
                // layout space, so the neighbouring boxes do not move.
                if ((bool)e.NewValue   )
                {
                    cmbPlItemTime.cmbAMPM.Visibility = Visibility.Visible;
                    cmbPlItemTime.cmbPartLine.Visibility = Visibility.Visible;
                }else
                {                   
                    cmbPlItemTime.cmbAMPM.Visibility = Visibility.Hidden;
                    cmbPlItemTime.cmbPartLine.Visibility = Visibility.Hidden;
                }
            }
            catch (InvalidOperationException e1)
            {
                // Only the null case reaches this catch. It is logged, and no visibility is
                // changed.
                LogUtils.Error(e1, null);
            }

        }
        /// <summary>
        /// プロパティのフィールド
        /// </summary>
        public static readonly DependencyProperty BorderVisiblityProperty = DependencyProperty.Register(
        "BorderVisiblity", typeof(bool), typeof(CmbPlayListItemTime), new PropertyMetadata(true,OnBorderVisiblityChanged));

        /// <summary>
        /// プロパティ
        /// </summary>
        public bool BorderVisiblity
        {
            get { return (bool)GetValue(BorderVisiblityProperty); }
            set { SetValue(BorderVisiblityProperty, value); }
        }

        /// <summary>
        /// プロパティ変更ハンドラ
        /// </summary>
        private static void OnBorderVisiblityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cmbPlItemTime = d as CmbPlayListItemTime;

            try
            {
                if (cmbPlItemTime == null)
                {
                    throw new InvalidOperationException($"CmbPlayListItemTime.xaml.cs OnBorderVisiblityChanged cmbPlItemTime is null");
                }

                // Each value selects one of two fixed ARGB colour strings, and a new
                // SolidColorBrush is created on every change.
                if ((bool)e.NewValue)
                {
                    cmbPlItemTime.cmbBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF444444"));
                }
                else
                {
                    cmbPlItemTime.cmbBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF383838"));
                }
            }
            catch (InvalidOperationException e1)
            {
                LogUtils.Error(e1, null);
            }

        }
        #endregion        
    }
}
