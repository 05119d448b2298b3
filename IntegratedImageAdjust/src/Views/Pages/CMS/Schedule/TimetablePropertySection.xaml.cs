/*
 * Runs a WPF page that edits the start time, end time and length of one selected playlist block on
 * a schedule canvas. Assigning CvItem writes the block's InTime and Duration seconds into the
 * start and end time pickers, in 12- or 24-hour form. When the user changes any picker,
 * cmbValueChg or cmbAMPMValueChg passes it to ConvertHMSToSec. That method turns the pickers back
 * into seconds, keeps a 10-second minimum and the block's top and bottom limits, then moves and
 * resizes the block on its Canvas. Seconds become pixels through a fixed per-hour scale times a
 * zoom ratio received by message. Messages also redraw the pickers when the time format or the
 * language changes.
 */
using Microsoft.DwayneNeed.Extensions;
using
LorviZa.Models;
using LorviZa.SingletonModel;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.CMS.CMSControls;
using System;
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;

namespace LorviZa.Views.Pages.CMS.Schedule
{
    /// <summary>
    /// Interaction logic for TimetablePropertySection.xaml
    /// </summary>
    public partial class TimetablePropertySection : Page
    {
        private const double EDIT_CV_HEIGHT = 787.74;

        /// <summary>
        /// The block being edited; it stays null until CvItem is set. Most methods here dereference
        /// it directly; only AMPMModeChange and ChangeHintMsg check it for null first.
        /// </summary>
        private LorviZa.Views.Pages.CMS.CMSControls.PlayListCanvasItem _cvItem;

        /// <summary>
        /// Multiplies the pixel scale in SecondToPixel and divides it in PixelToSecond. It starts
        /// at 1 and is replaced only by the zoom-ratio message.
        /// </summary>
        private double ZoomRatio = 1;
        /// <summary>
        /// Gets or sets the CV item.
        /// </summary>
        /// <value>The CV item.</value>
        public LorviZa.Views.Pages.CMS.CMSControls.PlayListCanvasItem CvItem
        {
            get
            {
                return _cvItem;
            }
            set
            {
                _cvItem = value;
                // SetTime must come after the field is stored, because ConvertSecToHMS reads
                // _cvItem.playListInfo to fill the pickers.
                this.SetTime();

                this.txbPlayListNm.Text = _cvItem.ItemTitle;
                this.txbPlayListNm.ToolTip = _cvItem.ItemTitle;
            }
        }

        private double timeInterval
        {
            // At zoom 1 this gives 1800 seconds = 1800 * 32.8225 / 3600 = 16.41125 pixels.
            get => 32.822500; // pixel per 1 hour
        }

        private bool blnDayStaTimeZero
        {
            get
            {
                // Starts true and turns false once any timetable entry whose DayStaTime equals
                // START_TIME_THREE lists a playlist with this block's ContentsId. The break leaves
                // only the inner loop, and result never returns to true.
                bool result = true;
                foreach (var item in CmsDataManager.Default.TimeTableList)
                {
                    foreach (var plyinfo in item.PlayListInfoList)
                    {
                        if (plyinfo.PlayListContentId == _cvItem.playListInfo.ContentsId && item.DayStaTime == IIAConstant.START_TIME_THREE)
                        {
                            result = false;
                            break;
                        }
                    }
                }
                return result;
            }
        }

        public TimetablePropertySection()
        {
            InitializeComponent();
            // Init runs after InitializeComponent because it uses the named pickers ucCmbSta and
            // ucCmbEnd from the XAML.
            this.Init();
        }

        private void Init()
        {
            // At construction _cvItem is still null, so this only sets the picker mode and
            // rebuilds the picker items. It runs before InitComboBox attaches the change handlers.
            AMPMModeChange();
            this.InitComboBox();
            // Each registration uses this page as recipient and a string token as the channel. The
            // time-format and language messages ignore their payload, while the zoom message
            // passes its payload on.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ChgTimeTableTimeFormat, (o, m) =>
            {
                AMPMModeChange();
            });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.SettingUpdateLangText, (o, m) =>
            {
                ChangeHintMsg();
            });
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.ChangeTimetableEditSectionZoomRatio, (o, m) =>
            {
                ChangeTimetableEditSectionZoomRatio(m);
            });
        }
        /// <summary>
        /// 変更
        /// </summary>
        /// <param name="zoomRatio"></param>
        private void ChangeTimetableEditSectionZoomRatio(object zoomRatio)
        {
            this.ZoomRatio = Convert.ToDouble(zoomRatio);
        }
        /// <summary>
        /// 時刻表示変更
        /// </summary>
        private void AMPMModeChange()
        {
            // Both branches differ only in the AMPMMode flag. After the pickers are rebuilt for
            // the new mode, a selected block is redrawn from its stored seconds, so the shown
            // values match the new format.
            if (GlobalSettingModeService.Instance.GlobalSettingModes!.ScheduleSettingDatas.IsTime12HourFormat)
            {
                ucCmbSta.AMPMMode = true;
                ucCmbEnd.AMPMMode = true;
                ucCmbSta.UpdateCmbItem(false);
                ucCmbEnd.UpdateCmbItem(false);
                if (_cvItem != null)
                {
                    this.ConvertSecToHMS();
                }
            }
            else
            {
                ucCmbSta.AMPMMode = false;
                ucCmbEnd.AMPMMode = false;
                ucCmbSta.UpdateCmbItem(false);
                ucCmbEnd.UpdateCmbItem(false);
                if (_cvItem != null)
                {
                    this.ConvertSecToHMS();
                }
            }
        }
        /// <summary>
        /// Initializes the COM box.
        /// </summary>
        private void InitComboBox()
        {
            // All six hour, minute and second pickers share one handler, and both AM/PM pickers
            // share another. The handlers tell start from end by the Name of the enclosing
            // CmbPlayListItemTime.
            this.ucCmbSta.cmbHour.SelectionChanged += this.cmbValueChg;
            this.ucCmbSta.cmbMin.SelectionChanged += this.cmbValueChg;
            this.ucCmbSta.cmbSec.SelectionChanged += this.cmbValueChg;
            this.ucCmbEnd.cmbHour.SelectionChanged += this.cmbValueChg;
            this.ucCmbEnd.cmbMin.SelectionChanged += this.cmbValueChg;
            this.ucCmbEnd.cmbSec.SelectionChanged += this.cmbValueChg;
            this.ucCmbSta.cmbAMPM.SelectionChanged += this.cmbAMPMValueChg;
            this.ucCmbEnd.cmbAMPM.SelectionChanged += this.cmbAMPMValueChg;
        }

        /// <summary>
        /// Sets the time.
        /// </summary>
        public void SetTime()
        {
            // Public entry for refreshing the pickers from the block's current InTime and
            // Duration.
            this.ConvertSecToHMS();
        }

        /// <summary>
        /// Converts the sec to HMS.
        /// </summary>
        private void ConvertSecToHMS()
        {
            // The handlers are detached while values are written in code. Otherwise each
            // SelectedValue write would call ConvertHMSToSec, which would move and resize the
            // block using partly updated pickers. They are reattached at the end.
            this.ucCmbSta.cmbHour.SelectionChanged -= this.cmbValueChg;
            this.ucCmbSta.cmbMin.SelectionChanged -= this.cmbValueChg;
            this.ucCmbSta.cmbSec.SelectionChanged -= this.cmbValueChg;
            this.ucCmbEnd.cmbHour.SelectionChanged -= this.cmbValueChg;
            this.ucCmbEnd.cmbMin.SelectionChanged -= this.cmbValueChg;
            this.ucCmbEnd.cmbSec.SelectionChanged -= this.cmbValueChg;
            this.ucCmbSta.cmbAMPM.SelectionChanged -= this.cmbAMPMValueChg;
            this.ucCmbEnd.cmbAMPM.SelectionChanged -= this.cmbAMPMValueChg;

            // 開始時刻
            long staTimeSec = this._cvItem.playListInfo.InTime;
            long durationSec = this._cvItem.playListInfo.Duration;//Duration
            // Absolute end of the block in seconds from the start of the day, e.g. InTime 3600 +
            // Duration 1800 = 5400.
            long sumSecond = this._cvItem.playListInfo.InTime + this._cvItem.playListInfo.Duration;


            // Splits "HH:mm:ss" into hour, minute and second strings, with the hour not wrapped at
            // 12 or 24.
            string[] arrStaTime = ConvertSecondsToTimeFormat(staTimeSec).Split(":");

            // Before HalfDaySecond in 12-hour mode the hour string is used as is, e.g. 9000
            // seconds gives "02:30:00" and is shown as AM 02:30:00.
            if (staTimeSec < Utilities.Utilities.HalfDaySecond && ucCmbSta.AMPMMode)
            {
                ucCmbSta.cmbAMPM.SelectedValue = "AM";
                ucCmbSta.cmbHour.SelectedValue = arrStaTime[0];
                ucCmbSta.cmbMin.SelectedValue = arrStaTime[1];
                ucCmbSta.cmbSec.SelectedValue = arrStaTime[2];
            }
            else if (staTimeSec >= Utilities.Utilities.HalfDaySecond && ucCmbSta.AMPMMode)
            {
                ucCmbSta.cmbAMPM.SelectedValue = "PM";
                // In the afternoon hour 12 stays 12 and other hours drop by 12. For example, 50400
                // seconds ("14:00:00") shows as PM 02:00:00, and 45000 ("12:30:00") shows as PM
                // 12:30:00.
                if (arrStaTime[0] == "12")
                {
                    ucCmbSta.cmbHour.SelectedValue = int.Parse(arrStaTime[0]).ToString("00");
                }
                else
                {
                    ucCmbSta.cmbHour.SelectedValue = (int.Parse(arrStaTime[0]) - 12).ToString("00");
                }
                ucCmbSta.cmbMin.SelectedValue = arrStaTime[1];
                ucCmbSta.cmbSec.SelectedValue = arrStaTime[2];
            }
            else
            {
                // In 24-hour mode the three parts go straight into the pickers, with no AM/PM
                // value set.
                ucCmbSta.cmbHour.SelectedValue = arrStaTime[0];
                ucCmbSta.cmbMin.SelectedValue = arrStaTime[1];
                ucCmbSta.cmbSec.SelectedValue = arrStaTime[2];
            }

            // 終了時刻
            string[] arrEndTime = ConvertSecondsToTimeFormat(sumSecond).Split(":");

            // The end uses the same mapping as the start, with one extra case for AllDaySecond.
            // That case is checked before the >= HalfDaySecond test, so it shows as AM 12:00:00,
            // which ConvertHMSToSec reads back as end hour 24. Without it, "24" minus 12 would
            // show PM 12, which reads back as noon.
            if (sumSecond < Utilities.Utilities.HalfDaySecond && ucCmbEnd.AMPMMode)
            {
                ucCmbEnd.cmbAMPM.SelectedValue = "AM";
                ucCmbEnd.cmbHour.SelectedValue = arrEndTime[0];
                ucCmbEnd.cmbMin.SelectedValue = arrEndTime[1];
                ucCmbEnd.cmbSec.SelectedValue = arrEndTime[2];
            }
            else if (sumSecond == Utilities.Utilities.AllDaySecond && ucCmbEnd.AMPMMode)
            {
                ucCmbEnd.cmbAMPM.SelectedValue = "AM";
                ucCmbEnd.cmbHour.SelectedValue = "12";
                ucCmbEnd.cmbMin.SelectedValue = "00";
                ucCmbEnd.cmbSec.SelectedValue = "00";
            }
            else if (sumSecond >= Utilities.Utilities.HalfDaySecond && ucCmbEnd.AMPMMode)
            {
                ucCmbEnd.cmbAMPM.SelectedValue = "PM";
                if (arrEndTime[0] == "12")
                {
                    ucCmbEnd.cmbHour.SelectedValue = int.Parse(arrEndTime[0]).ToString("00");
                }
                else
                {
                    ucCmbEnd.cmbHour.SelectedValue = (int.Parse(arrEndTime[0]) - 12).ToString("00");
                }
                ucCmbEnd.cmbMin.SelectedValue = arrEndTime[1];
                ucCmbEnd.cmbSec.SelectedValue = arrEndTime[2];
            }
            else
            {
                ucCmbEnd.cmbHour.SelectedValue = arrEndTime[0];
                ucCmbEnd.cmbMin.SelectedValue = arrEndTime[1];
                ucCmbEnd.cmbSec.SelectedValue = arrEndTime[2];
            }

            // 長さ
            this.tbkDur.Text = ConvertSecondsToTimeFormat(durationSec);

            // Refreshes the hint after the pickers are filled; it returns early while the page is
            // hidden.
            ChangeHintMsg();

            this.ucCmbSta.cmbHour.SelectionChanged += this.cmbValueChg;
            this.ucCmbSta.cmbMin.SelectionChanged += this.cmbValueChg;
            this.ucCmbSta.cmbSec.SelectionChanged += this.cmbValueChg;

            this.ucCmbEnd.cmbHour.SelectionChanged += this.cmbValueChg;
            this.ucCmbEnd.cmbMin.SelectionChanged += this.cmbValueChg;
            this.ucCmbEnd.cmbSec.SelectionChanged += this.cmbValueChg;

            this.ucCmbSta.cmbAMPM.SelectionChanged += this.cmbAMPMValueChg;
            this.ucCmbEnd.cmbAMPM.SelectionChanged += this.cmbAMPMValueChg;
        }


        private static String ConvertSecondsToTimeFormat(long totalSeconds)
        {
            // Uses integer division and remainder, e.g. 3725 gives 1 hour, 2 minutes and 5
            // seconds, formatted as "01:02:05". The hours are not capped, so 86400 gives
            // "24:00:00".
            long hours = totalSeconds / 3600;
            long minutes = (totalSeconds % 3600) / 60;
            long seconds = totalSeconds % 60;

            return $"{hours:D2}:{minutes:D2}:{seconds:D2}";
        }

        /// <summary>
        /// Converts the HMS to sec.
        /// </summary>
        /// <param name="blnCmbEndTrigger">The BLN COM end trigger.</param>
        private void ConvertHMSToSec(Boolean blnCmbEndTrigger)
        {
            // Reads both pickers and rebuilds the start as seconds from the start of the day and
            // the length as end minus start. It then applies the 10-second minimum and clamps to
            // the block's limits before writing top and height in pixels.
            long staHour = 0;

            long staMin = 0;
            long staSecond = 0;

            string? strStaHour = this.ucCmbSta.cmbHour.SelectedValue.ToString();
            if (strStaHour != null)
            {
                if (this.ucCmbSta.AMPMMode)
                {
                    // PM 12 stays hour 12 and PM 1 to 11 add 12, so PM 03 gives hour 15.
                    if ("PM".Equals(this.ucCmbSta.cmbAMPM.SelectedValue.ToString()))
                    {
                        if (long.Parse(strStaHour) == 12)
                        {
                            staHour = 12;
                        }
                        else
                        {
                            staHour = long.Parse(strStaHour) + 12;
                        }
                    }
                    else
                    {
                        // In 12-hour form, AM 12 maps to hour 0 for the start, so the block
                        // begins just after midnight.
                        if (long.Parse(strStaHour) == 12)
                        {
                            staHour = 0;
                        }
                        else
                        {
                            staHour = long.Parse(strStaHour);
                        }
                    }
                }
                else
                {
                    staHour = long.Parse(strStaHour);
                }
            }

            var strStaMin = this.ucCmbSta.cmbMin.SelectedValue.ToString();
            if (strStaMin != null)
            {
                staMin = long.Parse(strStaMin);
            }

            var strStaSeconds = this.ucCmbSta.cmbSec.SelectedValue.ToString();
            if (strStaSeconds != null)
            {
                staSecond = long.Parse(strStaSeconds);
            }

            // For example, 14:05:30 gives 14 * 3600 + 5 * 60 + 30 = 50730.
            long staTimeSec = staHour * 3600 + staMin * 60 + staSecond;

            // These zeros come after staTimeSec has been computed, so they do not change the start
            // seconds already derived. A start of AM 12:15:00 counts as 900.
            if (staHour == 24)
            {
                staMin = 0;
                staSecond = 0;
            }

            long endHour = 0;

            string? strEndHour = this.ucCmbEnd.cmbHour.SelectedValue.ToString();
            if (strEndHour != null)
            {
                if (this.ucCmbEnd.AMPMMode)
                {
                    if ("PM".Equals(this.ucCmbEnd.cmbAMPM.SelectedValue.ToString()))
                    {
                        if (long.Parse(strEndHour) == 12)
                        {
                            endHour = 12;
                        }
                        else
                        {
                            endHour = long.Parse(strEndHour) + 12;
                        }
                    }
                    else
                    {
                        // For the end, AM 12 means hour 24, the end of the day, while the same
                        // picker value for the start means hour 0.
                        if (long.Parse(strEndHour) == 12)
                        {
                            endHour = 24;
                        }
                        else
                        {
                            endHour = long.Parse(strEndHour);
                        }
                    }
                }
                else
                {
                    endHour = long.Parse(strEndHour);
                }
            }

            long endMin = 0;
            long endSecond = 0;

            var strEndMin = this.ucCmbEnd.cmbMin.SelectedValue.ToString();
            if (strEndMin != null)
            {
                endMin = long.Parse(strEndMin);
            }

            var strEndSecond = this.ucCmbEnd.cmbSec.SelectedValue.ToString();
            if (strEndSecond != null)
            {
                endSecond = long.Parse(strEndSecond);
            }

            // Hour 24 forces minutes and seconds to zero, so the end can never pass 24:00:00.
            if (endHour == 24)
            {
                endMin = 0;
                endSecond = 0;
            }

            // endSec holds the new length, not an absolute time. For example, an end of 5400 with
            // a start of 3600 gives 1800.
            long endSec = endHour * 3600 + endMin * 60 + endSecond - staTimeSec;

            // Lengths under 10 seconds are raised to 10. When the start picker caused the change,
            // the end stays fixed and the start moves to end minus 10; an end of 5400 gives a
            // start of 5390. When the end picker caused it, the start stays fixed and the end
            // becomes start plus 10.
            if (endSec < 10)
            {
                if (blnCmbEndTrigger == false)
                {
                    //再生の開始時刻繰り下げ
                    staTimeSec = endHour * 3600 + endMin * 60 + endSecond - 10;
                    endSec = 10;
                }
                else
                {
                    endSec = 10;
                }
            }

            //drag in top limit
            if (staTimeSec < this._cvItem.topLimitSec)
            {
                Canvas.SetTop(this._cvItem, this.SecondToPixel(this._cvItem.topLimitSec));
                this._cvItem.Height = this.SecondToPixel(this._cvItem.playListInfo.Duration + this._cvItem.playListInfo.InTime - this._cvItem.topLimitSec);
            }
            //drag in bottom limit
            else if (staTimeSec + endSec > this._cvItem.bottomLimitSec)
            {
                // When the new end passes bottomLimitSec, the height is cut to reach exactly that
                // limit from the new start.
                this._cvItem.Height = this.SecondToPixel(this._cvItem.bottomLimitSec - staTimeSec);
            }
            else
            {
                // Inside both limits the block takes the new start and length; at zoom 1, a start
                // of 3600 gives top 32.8225 and a length of 1800 gives height 16.41125.
                Canvas.SetTop(this._cvItem, this.SecondToPixel(staTimeSec));
                this._cvItem.Height = this.SecondToPixel(endSec);
            }

            // Called only after top and height are set, so the block works from its new geometry;
            // the hint is refreshed after it.
            this._cvItem.updatePlayListItemLimitAction();
            ChangeHintMsg();
        }

        private void cmbValueChg(object sender, SelectionChangedEventArgs e)
        {
            // Stays false for start-picker changes, which in ConvertHMSToSec decides whether a
            // too-short block moves its start or its end.
            bool blnCmbEndTrigger = false;

            var combo = sender as ComboBox;
            if (combo != null)
            {
                // Walks up the visual tree to find which time picker, ucCmbSta or ucCmbEnd, holds
                // the combo.
                var parent = combo.FindAncestor<CmbPlayListItemTime>();
                // Changes that leave no selected value are ignored, so the block is not moved.
                if (combo.SelectedValue != null)
                {
                    // Both branches clear ThumbMouseDown, and only the end picker also clears
                    // blnTopThumbMove, before the block is recalculated.
                    this._cvItem.itemMove = true;

                    if (parent.Name == "ucCmbSta")
                    {
                        this._cvItem.ThumbMouseDown = false;
                    }
                    else
                    {
                        this._cvItem.ThumbMouseDown = false;
                        this._cvItem.blnTopThumbMove = false;
                    }

                    if (parent.Name == "ucCmbEnd")
                    {
                        blnCmbEndTrigger = true;
                    }

                    ConvertHMSToSec(blnCmbEndTrigger);
                }
            }
        }

        private void cmbAMPMValueChg(object sender, SelectionChangedEventArgs e)
        {
            // Follows the same path as cmbValueChg for the AM/PM pickers.
            bool blnCmbEndTrigger = false;

            var combo = sender as ComboBox;
            if (combo != null)
            {
                var parent = combo.FindAncestor<CmbPlayListItemTime>();
                if (combo.SelectedValue != null)
                {
                    this._cvItem.itemMove = true;

                    if (parent.Name == "ucCmbSta")
                    {
                        this._cvItem.ThumbMouseDown = false;
                    }
                    else
                    {
                        // Unlike cmbValueChg, this sets ThumbMouseDown to true for the end picker.
                        this._cvItem.ThumbMouseDown = true;
                        this._cvItem.blnTopThumbMove = false;
                    }

                    if (parent.Name == "ucCmbEnd")
                    {
                        blnCmbEndTrigger = true;
                    }

                    this.ConvertHMSToSec(blnCmbEndTrigger);
                }
            }
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // The page is hidden before the block deletes itself, so any later ChangeHintMsg call
            // on this page returns at once.
            this.Visibility = System.Windows.Visibility.Hidden;
            this._cvItem.selfDelete();
        }

        /// <summary>
        /// HintMsgを更新します。
        /// </summary>
        private void ChangeHintMsg()
        {
            // Skips work with no selected block or while the page is hidden.
            if (this._cvItem == null || this.Visibility == System.Windows.Visibility.Hidden)
                return;

            // Compares the block's playListDuration with its info Duration. A smaller value shows
            // the "R" text and a larger one the "H" text, both looked up by key in the current
            // language; equal values hide the hint border.
            if (_cvItem.playListDuration < _cvItem!.playListInfo.Duration)
            {
                hintMsgBorder.Visibility = Visibility.Visible;
                HintMsg.Text = LanguageUtils.GetLanguageText("CMS_S_InfoMsg_R");
            }
            else if (_cvItem.playListDuration > _cvItem!.playListInfo.Duration)
            {
                hintMsgBorder.Visibility = Visibility.Visible;
                HintMsg.Text = LanguageUtils.GetLanguageText("CMS_S_InfoMsg_H");
            }
            else
            {
                hintMsgBorder.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// second to pixel
        /// </summary>
        /// <param name="second"></param>
        /// <returns></returns>
        private double SecondToPixel(double second)
        {
            // At zoom 2, 3600 seconds gives 3600 * 32.8225 * 2 / 3600 = 65.645 pixels.
            return second * timeInterval * this.ZoomRatio / 3600;
        }

        /// <summary>
        /// pixel to second
        /// </summary>
        /// <param name="pixel"></param>
        /// <returns></returns>
        private double PixelToSecond(double pixel)
        {
            // The inverse of SecondToPixel; at zoom 1, 32.8225 pixels gives back 3600 seconds.
            return (pixel * 3600) / timeInterval / this.ZoomRatio;
        }
    }
}
