/*
 * Backs the property panel for one playlist item: start time, in and out points, duration, fades
 * and RGB color are shown as separate hour, minute and second (or channel) fields and written back
 * into the selected PlayItemInformation in whole seconds. A PlayItemControl arrives through the
 * UpdatePropertyPage or UpdatePropertyPageMove message and becomes the shared model and
 * itemControl. InitDefaultValue then pushes its values through the same setters the user edits,
 * with isFromTimeLineMsg raised so the timeline is not sent its own values back. The setters
 * clamp, derive duration or out time by content type, keep fades inside the out time and renew the
 * playlist's VersionId, so an item must be loaded before any field is edited.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.CMS.PlayList;
using System;
using System.Linq;

namespace LorviZa.ViewModels.CMS.Playlist
{
    public partial class EditPlaylistPropertySectionViewMode: ObservableRecipient
    {
        /// <summary>
        /// Bound to the panel header; InitDefaultValue fills it from the item's ContentsName.
        /// </summary>
        [ObservableProperty]
        private string _title = string.Empty;

        /// <summary>
        /// The generated IsPlayingDisable starts true and is replaced by the text sent with the
        /// SetPlaylistPlayStatus message.
        /// </summary>
        [ObservableProperty]
        private bool isPlayingDisable = true;

        /// <summary>
        /// Raised while UpdatePropertyPage or UpdatePropertyPageMove runs InitDefaultValue, so the
        /// start time and duration setters skip sending UpdatePropertyPlayItemControl for values
        /// that came from the timeline itself.
        /// </summary>
        private bool isFromTimeLineMsg = false;

        /// <summary>
        /// The item being edited, taken from the ViewModel of the PlayItemControl in the last
        /// update message; the setters write their totals straight into it.
        /// </summary>
        private PlayItemInformation model;

        /// <summary>
        /// Set from the media content type in InitDefaultValue; it chooses the out time cap and
        /// whether GetDuration recomputes the duration.
        /// </summary>
        private bool isImage;

        private long DefaultInTime;

        /// <summary>
        /// Taken from the item's DefaultDuration; the out time of non-image items is capped at this
        /// value and ResetTime restores it.
        /// </summary>
        private long DefaultOutTime;

        /// <summary>
        /// Control the model came from; the duration setters call its RefreshProperty after each
        /// change.
        /// </summary>
        private PlayItemControl itemControl;

        /// <summary>
        /// Seconds left in the playlist for this item: MaximumDuration minus the durations of the
        /// other items. It can drop to zero or below, so the setters use Math.Max(maximum, minimum)
        /// as the cap.
        /// </summary>
        private long maximum;

        #region Common properties

        // For Start Time
        private string _startTime1 = "00";
        private string _startTime2 = "00";
        private string _startTime3 = "00";

        /// <summary>
        /// Hour part of the playback start time, kept as text. The three parts are parsed with
        /// int.Parse when the total is built, so text that is not an integer throws; 1, 02 and 05
        /// give 3725 seconds. The start time is not clamped.
        /// </summary>
        public string StartTime1
        {
            get => _startTime1;
            set
            {
                if (_startTime1 != value)
                {
                    SetProperty(ref _startTime1, value);
                    model.PlayBackStaTime = StartTimeToTotalSecond();
                    SetPlaylistVersionId();
                    if (!isFromTimeLineMsg)
                    {
                        // Tells the timeline control about the new start time; suppressed during
                        // message-driven loads.
                        WeakReferenceMessenger.Default.Send<PlayItemInformation, string>(model, MessageToken.UpdatePropertyPlayItemControl);
                    }
                }
            }
        }

        /// <summary>
        /// Minute part; same path as StartTime1, so a change is written back, renews the playlist
        /// version and notifies the timeline.
        /// </summary>
        public string StartTime2
        {
            get => _startTime2;
            set
            {
                if (_startTime2 != value)
                {
                    SetProperty(ref _startTime2, value);
                    model.PlayBackStaTime = StartTimeToTotalSecond();
                    SetPlaylistVersionId();
                    if (!isFromTimeLineMsg)
                    {
                        WeakReferenceMessenger.Default.Send<PlayItemInformation, string>(model, MessageToken.UpdatePropertyPlayItemControl);
                    }
                }

            }
        }

        public string StartTime3
        {
            get => _startTime3;
            set
            {
                if (_startTime3 != value)
                {
                    SetProperty(ref _startTime3, value);
                    model.PlayBackStaTime = StartTimeToTotalSecond();
                    SetPlaylistVersionId();
                    if (!isFromTimeLineMsg)
                    {
                        WeakReferenceMessenger.Default.Send<PlayItemInformation, string>(model, MessageToken.UpdatePropertyPlayItemControl);
                    }
                }

            }
        }

        // For IN Time
        private int _iN1;
        private int _iN2;
        private int _iN3;

        /// <summary>
        /// Hour part of the in point. The three parts are summed to seconds in the model's InTime
        /// without clamping. When InOutNotInput is true the duration is then recomputed as out
        /// minus in.
        /// </summary>
        public int IN1
        {
            get => _iN1;
            set
            {
                if (value != _iN1)
                {
                    SetProperty(ref _iN1, value);
                    model.InTime = INToTotalSecond();
                    SetPlaylistVersionId();
                    if (InOutNotInput)
                        GetDuration();
                }
            }
        }

        public int IN2
        {
            get => _iN2;
            set
            {
                if (value != _iN2)
                {
                    SetProperty(ref _iN2, value);
                    model.InTime = INToTotalSecond();
                    SetPlaylistVersionId();
                    if (InOutNotInput)
                        GetDuration();
                }
            }
        }

        public int IN3
        {
            get => _iN3;
            set
            {
                if (value != _iN3)
                {
                    SetProperty(ref _iN3, value);
                    model.InTime = INToTotalSecond();
                    SetPlaylistVersionId();
                    if (InOutNotInput)
                        GetDuration();
                }
            }
        }

        // For Duration
        private int _duration1;
        private int _duration2;
        /// <summary>
        /// The seconds part starts at 10 so the initial total equals minimum.
        /// </summary>
        private int _duration3 = 10;

        /// <summary>
        /// When true, changing the in or out point recomputes the duration; InitDefaultValue sets
        /// it true for MediaContent_Video.
        /// </summary>
        [ObservableProperty]
        private bool _inOutNotInput;
        /// <summary>
        /// When true, changing the duration recomputes the out point as in plus duration;
        /// InitDefaultValue sets it true for muted video and images.
        /// </summary>
        [ObservableProperty]
        private bool _durationNotInput;
        /// <summary>
        /// Exposed for binding; InitDefaultValue sets it true for Muted_Video.
        /// </summary>
        [ObservableProperty]
        private bool _rgbNotInput;

        /// <summary>
        /// Lower bound, in seconds, for both the duration and the out time.
        /// </summary>
        private long minimum = 10;

        /// <summary>
        /// Total seconds a whole playlist may hold; InitDefaultValue subtracts the other items'
        /// durations from it to get maximum.
        /// </summary>
        private long MaximumDuration = 36000;

        /// <summary>
        /// Hour part of the duration. The setter sums the three parts to seconds and clamps to the
        /// range minimum to Math.Max(maximum, minimum); with other items totalling 35000 seconds
        /// the cap is 1000, so entering 0:20:00 (1200) is rewritten to 0:16:40. The clamp goes back
        /// through SetDuration, which re-enters these setters, before this call stores the clamped
        /// total in the model.
        /// </summary>
        public int Duration1
        {
            get => _duration1;
            set
            {
                if (value != _duration1)
                {
                    SetProperty(ref _duration1, value);
                    long totalSec = DurationToTotalSecond();
                    if (totalSec < minimum)
                    {
                        totalSec = minimum;
                        SetDuration(totalSec);
                    }
                    else if (totalSec > Math.Max(maximum, minimum))
                    {
                        totalSec = Math.Max(maximum, minimum);
                        SetDuration(totalSec);
                    }
                    model.Duration = totalSec;
                    SetPlaylistVersionId();
                    // For muted video and images the out point follows the duration; for video the
                    // duration follows in and out instead.
                    if (DurationNotInput)
                    {
                        GetOutTime();
                    }
                    if (!isFromTimeLineMsg)
                    {
                        WeakReferenceMessenger.Default.Send<PlayItemInformation, string>(model, MessageToken.UpdatePropertyPlayItemControl);
                    }
                    // Refreshes the timeline control after each duration change, including loads,
                    // so itemControl must already be set.
                    UpdateDuration();
                }
            }
        }

        public int Duration2
        {
            get => _duration2;
            set
            {
                if (value != _duration2)
                {
                    SetProperty(ref _duration2, value);
                    long totalSec = DurationToTotalSecond();
                    if (totalSec < minimum)
                    {
                        totalSec = minimum;
                        SetDuration(totalSec);
                    }
                    else if (totalSec > Math.Max(maximum, minimum))
                    {
                        totalSec = Math.Max(maximum, minimum);
                        SetDuration(totalSec);
                    }
                    model.Duration = totalSec;
                    SetPlaylistVersionId();
                    if (DurationNotInput)
                    {
                        GetOutTime();
                    }
                    if (!isFromTimeLineMsg)
                    {
                        WeakReferenceMessenger.Default.Send<PlayItemInformation, string>(model, MessageToken.UpdatePropertyPlayItemControl);
                    }
                    UpdateDuration();
                }
            }
        }

        public int Duration3
        {
            get => _duration3;
            set
            {
                if (value != _duration3)
                {
                    SetProperty(ref _duration3, value);
                    long totalSec = DurationToTotalSecond();
                    if (totalSec < minimum)
                    {
                        totalSec = minimum;
                        SetDuration(totalSec);
                    }
                    else if (totalSec > Math.Max(maximum, minimum))
                    {
                        totalSec = Math.Max(maximum, minimum);
                        SetDuration(totalSec);
                    }
                    model.Duration = totalSec;
                    SetPlaylistVersionId();
                    if (DurationNotInput)
                    {

                        GetOutTime();
                    }

                    if (!isFromTimeLineMsg)
                    {
                        WeakReferenceMessenger.Default.Send<PlayItemInformation, string>(model, MessageToken.UpdatePropertyPlayItemControl);
                    }
                    UpdateDuration();
                }
            }
        }

        // For Out
        private int _out1;
        private int _out2;
        /// <summary>
        /// The seconds part starts at 10 so the initial out time equals minimum.
        /// </summary>
        private int _out3 = 10;

        /// <summary>
        /// Hour part of the out point. The total is raised to minimum, and capped at
        /// Math.Max(maximum, minimum) for images or at DefaultOutTime for other media; an
        /// over-range value is written back through SetOutTime. A video with DefaultOutTime 120 set
        /// to 0:05:00 becomes 0:02:00. After storing, the fades are re-checked and, when
        /// InOutNotInput is true, the duration is recomputed.
        /// </summary>
        public int Out1
        {
            get => _out1;
            set
            {
                if (value != _out1)
                {
                    SetProperty(ref _out1, value);
                    long totalSec = OutToTotalSecond();
                    if (totalSec < minimum)
                    {
                        totalSec = minimum;
                        SetOutTime(totalSec);
                    }
                    else if (isImage)
                    {
                        if (totalSec > Math.Max(maximum, minimum))
                        {
                            totalSec = Math.Max(maximum, minimum);
                            SetOutTime(totalSec);
                        }
                    }
                    else if (totalSec > DefaultOutTime)
                    {
                        totalSec = DefaultOutTime;
                        SetOutTime(totalSec);
                    }
                    model.OutTime = totalSec;
                    SetPlaylistVersionId();
                    // Runs after OutTime is stored because ClampFadeTime compares the fades with
                    // model.OutTime.
                    ClampFadeTime();
                    if (InOutNotInput)
                        GetDuration();
                }
            }
        }

        public int Out2
        {
            get => _out2;
            set
            {
                if (value != _out2)
                {
                    SetProperty(ref _out2, value);
                    long totalSec = OutToTotalSecond();
                    if (totalSec < minimum)
                    {
                        totalSec = minimum;
                        SetOutTime(totalSec);
                    }
                    else if (isImage)
                    {
                        if (totalSec > Math.Max(maximum, minimum))
                        {
                            totalSec = Math.Max(maximum, minimum);
                            SetOutTime(totalSec);
                        }
                    }
                    else if (totalSec > DefaultOutTime)
                    {
                        totalSec = DefaultOutTime;
                        SetOutTime(totalSec);
                    }
                    model.OutTime = totalSec;
                    SetPlaylistVersionId();
                    ClampFadeTime();
                    if (InOutNotInput)
                        GetDuration();
                }
            }
        }

        public int Out3
        {
            get => _out3;
            set
            {
                if (value != _out3)
                {
                    SetProperty(ref _out3, value);
                    long totalSec = OutToTotalSecond();
                    if (totalSec < minimum)
                    {
                        totalSec = minimum;
                        SetOutTime(totalSec);
                    }
                    else if (isImage)
                    {
                        if (totalSec > Math.Max(maximum, minimum))
                        {
                            totalSec = Math.Max(maximum, minimum);
                            SetOutTime(totalSec);
                        }
                    }
                    else if (totalSec > DefaultOutTime)
                    {
                        totalSec = DefaultOutTime;
                        SetOutTime(totalSec);
                    }
                    model.OutTime = totalSec;
                    SetPlaylistVersionId();
                    ClampFadeTime();
                    if (InOutNotInput)
                        GetDuration();
                }
            }
        }

        // For RGB
        private int _red;
        private int _green;
        private int _blue;

        /// <summary>
        /// Each channel setter rebuilds the whole four-byte ColorRGBA from Red, Green and Blue.
        /// Unlike the time setters, they neither renew the playlist version nor notify the
        /// timeline.
        /// </summary>
        public int Red
        {
            get => _red;
            set
            {
                if (value != _red)
                {
                    SetProperty(ref _red, value);
                    model.ColorRGBA = RGBToTotalColorRGB();

                }
            }
        }

        public int Green
        {
            get => _green;
            set
            {
                if (value != _green)
                {
                    SetProperty(ref _green, value);
                    model.ColorRGBA = RGBToTotalColorRGB();
                }
            }
        }

        public int Blue
        {
            get => _blue;
            set
            {
                if (value != _blue)
                {
                    SetProperty(ref _blue, value);
                    model.ColorRGBA = RGBToTotalColorRGB();
                }
            }
        }

        // For Fade Time
        private int _fadeIn3;
        private int _fadeOut3;

        private bool isUpdateFadeTime = false;

        /// <summary>
        /// Fade-in length in seconds. A new value is accepted only if it plus the current fade-out
        /// fits within the out time shown in the Out fields; otherwise the setter returns with
        /// nothing changed, so with an out time of 30 and a fade-out of 20 a request of 15 is
        /// dropped and the old value stays.
        /// </summary>
        public int FadeIn3
        {
            get => _fadeIn3;
            set
            {
                if (isUpdateFadeTime)
                    return;

                long requestFadeIn = value;
                // Prefers the model's fade-out, which ClampFadeTime updates before the field.
                long currentFadeOut = model != null ? (int)model.FadeOutTime : _fadeOut3;
                if (requestFadeIn + currentFadeOut <= OutToTotalSecond())
                {
                    // SetProperty returns false for an unchanged value, so the model and playlist
                    // version are touched only on a real change.
                    if (SetProperty(ref _fadeIn3, value))
                    {
                        model.FadeInTime = _fadeIn3;
                        SetPlaylistVersionId();
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of FadeIn3: the requested fade-out plus the current fade-in must fit within the
        /// out time, or the request is ignored.
        /// </summary>
        public int FadeOut3
        {
            get => _fadeOut3;
            set
            {
                if (isUpdateFadeTime)
                    return;

                long requestFadeOut = value;
                long currentFadeIn = model != null ? (int)model.FadeInTime : _fadeIn3;
                if (currentFadeIn + requestFadeOut <= OutToTotalSecond())
                {
                    if (SetProperty(ref _fadeOut3, value))
                    {
                        model.FadeOutTime = _fadeOut3;
                        SetPlaylistVersionId();
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Setting IsActive makes ObservableRecipient call OnActivated, which registers the message
        /// handlers, so the instance listens from construction on.
        /// </summary>
        public EditPlaylistPropertySectionViewMode()
        {
            IsActive = true;
        }

        /// <summary>
        /// Loads the current model into the panel by assigning each field through its public
        /// setter, so loading runs the same clamping, derivation and write-back as user edits.
        /// Duration is loaded before in, start and out times, and the fades after the out time so
        /// their check uses the new out point.
        /// </summary>
        private void InitDefaultValue()
        {
            DefaultInTime = model.DefaultInTime;
            DefaultOutTime = (long)model.DefaultDuration;
            // The playlist is matched by ContentsId; if none matches, maximum keeps its previous
            // value, which is 0 before any match and so leaves a cap of 10.
            var playListControl=CmsDataManager.Default.PlayListList.FirstOrDefault(pl =>pl.ContentsId==model.PlaylistId);
            if (playListControl != null)
            {
                // Excludes this item by ContentsId so its own old duration is not counted against
                // it.
                maximum = MaximumDuration - playListControl.PlayItemList.Where(it => it.ContentsId != model.ContentsId).Sum(it => it.Duration);
            }

            // Title
            Title = model.ContentsName;

            // Disable depend on type of content
            MediaContentTypes type =
                CmsDataManager.Default.GetIIATimelineMediaContent(model.MediaId).MediaContentInfo.ContentType;
            // Any other content type leaves isImage and the three flags as they were for the
            // previous item.
            switch (type)
            {
                case MediaContentTypes.MediaContent_Video:
                    DurationNotInput = false;
                    RgbNotInput = false;
                    isImage = false;
                    InOutNotInput = true;
                    break;
                case MediaContentTypes.Muted_Video:
                    DurationNotInput = true;
                    InOutNotInput = false;
                    RgbNotInput = true;
                    isImage = false;
                    break;
                case MediaContentTypes.MediaContent_Image:
                    DurationNotInput = true;
                    isImage = true;
                    InOutNotInput = false;
                    RgbNotInput = false;
                    break;
                default:
                    break;
            }

            // Duration
            (string hour, string minute, string second) durationTuple = MediaFileHelper.ConvertSecondToStringTuple(model.Duration);
            // Each assignment runs the clamping setter, which may rewrite model.Duration and, for
            // some types, the out point.
            Duration1 = int.Parse(durationTuple.hour);
            Duration2 = int.Parse(durationTuple.minute);
            Duration3 = int.Parse(durationTuple.second);
            // In Time
            (string hour, string minute, string second) inTimeTuple = MediaFileHelper.ConvertSecondToStringTuple(model.InTime);
            IN1 = int.Parse(inTimeTuple.hour);
            IN2 = int.Parse(inTimeTuple.minute);
            IN3 = int.Parse(inTimeTuple.second);
            // Start Time
            (string hour, string minute, string second) startTimeTuple = MediaFileHelper.ConvertSecondToStringTuple(model.PlayBackStaTime);
            StartTime1 = startTimeTuple.hour;
            StartTime2 = startTimeTuple.minute;
            StartTime3 = startTimeTuple.second;
            // Out Time
            (string hour, string minute, string second) outTimeTuple = MediaFileHelper.ConvertSecondToStringTuple(model.Duration + model.InTime);
            Out1 = int.Parse(outTimeTuple.hour);
            Out2 = int.Parse(outTimeTuple.minute);
            Out3 = int.Parse(outTimeTuple.second);
            // Fade Time
            FadeIn3 = (int)model.FadeInTime;
            FadeOut3 = (int)model.FadeOutTime;
            // RGB
            byte[] rgbValue = model.ColorRGBA;
            // ColorRGBA must hold at least three bytes; the fourth is not read here.
            Red = rgbValue[0];
            Green = rgbValue[1];
            Blue = rgbValue[2];
        }

        /// <summary>
        /// 設定 Duration 輸出到 UI，給定我們內部需要的數值輸出時 Duration 數值有限制，超過上下限會幫你切換
        /// </summary>
        /// <param name="duration"></param>
        private void SetDuration(long duration)
        {
            (string hour, string minute, string second) durationTuple = MediaFileHelper.ConvertSecondToStringTuple(duration);
            // Assigns the parts one at a time through the Duration setters, so each assignment
            // runs the full clamp and write-back with the parts set so far.
            Duration1 = int.Parse(durationTuple.hour);
            Duration2 = int.Parse(durationTuple.minute);
            Duration3 = int.Parse(durationTuple.second);
        }

        /// <summary>
        ///  設定 OutTime 輸出到 UI，給定我們內部需要的數值輸出時 OutTime 數值有限制，超過上下限會幫你切換
        /// </summary>
        /// <param name="outTime"></param>
        private void SetOutTime(long outTime)
        {
            (string hour, string minute, string second) outTuple = MediaFileHelper.ConvertSecondToStringTuple(outTime);
            // Assigns the parts one at a time through the Out setters, so each assignment runs
            // their clamp, fade check and duration update with the parts set so far.
            Out1 = int.Parse(outTuple.hour);
            Out2 = int.Parse(outTuple.minute);
            Out3 = int.Parse(outTuple.second);
        }

        /// <summary>
        /// Keeps fade-in plus fade-out within the stored out time, splitting it evenly into both
        /// fades when the sum is too large; each Out setter calls it after storing the new out
        /// time.
        /// </summary>
        private void ClampFadeTime()
        {
            long outTime = model.OutTime;
            long fadeIn = model != null ? (int)model.FadeInTime : _fadeIn3;
            long fadeOut = model != null ? (int)model.FadeOutTime : _fadeOut3;
            // 若兩個Fade時間加總超過 Out Time，則改為0.5倍的Out Time
            if (fadeIn + fadeOut > outTime)
            {
                // Halve the out time for both fades so their sum never exceeds it; for example, an
                // out time of 25 gives fades of 12 and 12 after truncation. Both model values are
                // written first, so each FadeIn3 or FadeOut3 setter checks against the new pair.
                long fadeNewTime = (long)(outTime * 0.5f);
                model.FadeInTime = (int)fadeNewTime;
                model.FadeOutTime = (int)fadeNewTime;
                FadeIn3 = (int)fadeNewTime;
                FadeOut3 = (int)fadeNewTime;
            }
        }

        /// <summary>
        /// For non-image items, sets the duration to out minus in, so in 0:00:10 and out 0:01:00
        /// give 50 seconds, and pushes it into the Duration fields, whose setters clamp it and send
        /// it to the timeline. Images keep their entered duration.
        /// </summary>
        private void GetDuration()
        {
            if (isImage == false)
            {
                model.Duration = model.OutTime - model.InTime;
                (string hour, string minute, string second) durationTuple = MediaFileHelper.ConvertSecondToStringTuple(model.Duration);
                Duration1 = int.Parse(durationTuple.hour);
                Duration2 = int.Parse(durationTuple.minute);
                Duration3 = int.Parse(durationTuple.second);
            }
        }

        /// <summary>
        /// Sets the out point to in plus duration and pushes it into the Out fields, whose setters
        /// then clamp it against the cap for the content type.
        /// </summary>
        private void GetOutTime()
        {
            model.OutTime = model.Duration + model.InTime;
            (string hour, string minute, string second) outTimeTuple = MediaFileHelper.ConvertSecondToStringTuple(model.OutTime);
            Out1 = int.Parse(outTimeTuple.hour);
            Out2 = int.Parse(outTimeTuple.minute);
            Out3 = int.Parse(outTimeTuple.second);
        }

        private void GetOutInnerTime()
        {
            model.OutTime = model.Duration + model.InTime;
            (string hour, string minute, string second) outTimeTuple = MediaFileHelper.ConvertSecondToStringTuple(model.OutTime);
            InOutNotInput = false;
            Out1 = int.Parse(outTimeTuple.hour);
            Out2 = int.Parse(outTimeTuple.minute);
            Out3 = int.Parse(outTimeTuple.second);
            InOutNotInput = true;
        }

        private long StartTimeToTotalSecond()
        {
            string hour = StartTime1;
            string minute = StartTime2;
            string second = StartTime3;
            return int.Parse(hour) * 3600 + int.Parse(minute) * 60 + int.Parse(second);
        }

        /// <summary>
        /// Converts hours, minutes and seconds to seconds, so 1, 2 and 5 give 3725; the sum is
        /// computed in int before widening to long.
        /// </summary>
        private long INToTotalSecond()
        {
            return IN1 * 3600 + IN2 * 60 + IN3;
        }

        private long OutToTotalSecond()
        {
            return Out1 * 3600 + Out2 * 60 + Out3;
        }

        private long DurationToTotalSecond()
        {
            return Duration1 * 3600 + Duration2 * 60 + Duration3;
        }

        /// <summary>
        /// The alpha byte is always 0x00, and each int channel is cast to byte.
        /// </summary>
        private byte[] RGBToTotalColorRGB()
        {
            return new byte[] { (byte)Red, (byte)Green, (byte)Blue, 0x00 };
        }

        /// <summary>
        /// Cleared while UpdatePropertyPageMove reloads an item, so that reload leaves the
        /// playlist's VersionId unchanged.
        /// </summary>
        private bool isUpdatePlaylistGUID = true;

        /// <summary>
        /// Marks the owning playlist as changed by giving it a fresh GUID string as VersionId; does
        /// nothing if no playlist has the model's PlaylistId.
        /// </summary>
        private void SetPlaylistVersionId()
        {
            if (!isUpdatePlaylistGUID)
                return;

            var pl = CmsDataManager.Default.PlayListList.FirstOrDefault(p => p.ContentsId == this.model?.PlaylistId);

            if (pl != null)
            {
                pl.VersionId = Guid.NewGuid().ToString();
            }
        }

        private void UpdateDuration()
        {
            itemControl.RefreshProperty();
        }

        #region Command

        /// <summary>
        /// Zeros the in point and restores the out point to DefaultOutTime through the Out setters,
        /// so for video the duration is recomputed, and for images the out point is still capped at
        /// Math.Max(maximum, minimum).
        /// </summary>
        [RelayCommand]
        private void ResetTime()
        {
            IN1 = 0;
            IN2 = 0;
            IN3 = 0;
            (string hour, string minute, string second) outTimeTuple = MediaFileHelper.ConvertSecondToStringTuple(DefaultOutTime);
            Out1 = int.Parse(outTimeTuple.hour);
            Out2 = int.Parse(outTimeTuple.minute);
            Out3 = int.Parse(outTimeTuple.second);
        }

        /// <summary>
        /// Clears the fade-out before the fade-in; each zero still goes through the fit check
        /// against the out time.
        /// </summary>
        [RelayCommand]
        private void ResetFadeTime()
        {
            FadeOut3 = 0;
            FadeIn3 = 0;
        }

        /// <summary>
        /// Sets all three channels to 0 through their setters, rewriting ColorRGBA on each change.
        /// </summary>
        [RelayCommand]
        private void ResetRGB()
        {
            Red = 0;
            Green = 0;
            Blue = 0;
        }
        #endregion

        /// <summary>
        /// Registers three token-keyed handlers with the weak messenger; OnDeactivated removes the
        /// same three.
        /// </summary>
        protected override void OnActivated()
        {
            WeakReferenceMessenger.Default.Register<object, PlayItemControl, string>(this, MessageToken.UpdatePropertyPage, (o, m) =>
            {
                this.UpdatePropertyPage(m);
            });

            WeakReferenceMessenger.Default.Register<object, PlayItemControl, string>(this, MessageToken.UpdatePropertyPageMove, (o, m) =>
            {
                this.UpdatePropertyPageMove(m);
            });

            WeakReferenceMessenger.Default.Register<object, string, string>(this, MessageToken.SetPlaylistPlayStatus, (o, m) =>
            {
                this.SetPlaylistPlayStatus(m);
            });
        }

        private void SetPlaylistPlayStatus(string m)
        {
            // Null or whitespace text is ignored; other text goes to bool.Parse, which throws on
            // anything but true or false.
            if (!string.IsNullOrWhiteSpace(m))
            {
                IsPlayingDisable = bool.Parse(m);
            }
        }

        /// <summary>
        /// Switches the panel to the control in the message and reloads it; the loading setters
        /// renew the playlist VersionId as they write.
        /// </summary>
        private void UpdatePropertyPage(PlayItemControl msg)
        {
            if (msg == null)
            {
                return;
            }
            // Set before the model changes and cleared after loading, so the timeline is not sent
            // back its own values.
            isFromTimeLineMsg = true;
            itemControl = msg;
            model = msg.ViewModel;
            InitDefaultValue();
            isFromTimeLineMsg = false;
        }

        /// <summary>
        /// Same reload as UpdatePropertyPage, but with isUpdatePlaylistGUID cleared so moving an
        /// item does not renew the playlist VersionId.
        /// </summary>
        private void UpdatePropertyPageMove(PlayItemControl msg)
        {
            if (msg == null)
            {
                return;
            }

            isUpdatePlaylistGUID = false;

            isFromTimeLineMsg = true;
            itemControl = msg;
            model = msg.ViewModel;
            InitDefaultValue();
            isFromTimeLineMsg = false;

            isUpdatePlaylistGUID = true;
        }

        /// <summary>
        /// Unregisters by the same message types and tokens used in OnActivated.
        /// </summary>
        protected override void OnDeactivated()
        {
            WeakReferenceMessenger.Default.Unregister<PlayItemControl, string>(this, MessageToken.UpdatePropertyPage);
            WeakReferenceMessenger.Default.Unregister<PlayItemControl, string>(this, MessageToken.UpdatePropertyPageMove);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.SetPlaylistPlayStatus);
        }
    }
}
