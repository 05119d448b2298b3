/*
 * Builds new in-memory CMS content objects from a template object. The template's runtime type
 * picks the kind to create, and each new object gets a fresh GUID as its ContentsId. CreateContent
 * sends each kind to a private builder, fills in a default name when the built object has none,
 * and adds only some kinds to CmsDataManager.Default. Default names come from per-kind counters on
 * the shared instance, each behind its own lock, so numbers keep rising across calls. Copying a
 * timetable calls CreateContent again for each nested play list entry.
 */
using System;
using LorviZa.Controller;
using LorviZa.Model;
using GarvoLio.Data;

namespace IIAController.Controller
{
    /// <summary>
    /// CMSオブジェクト作成 
    /// </summary>
    public class CmsFactory
    {
        /// <summary>
        /// CMSファクトリーイン・スタンス
        /// </summary>
        private static CmsFactory sInstance = new CmsFactory();

        /// <summary>
        /// CMSファクトリーイン・スタンス
        /// </summary>
        public static CmsFactory Defalut
        {
            // Callers that use this property share one set of name counters; an instance made with
            // the implicit public constructor starts its own counters at zero.
            get { return sInstance; }
        }

        /// <summary>
        /// ランダムな番号を発行する
        /// </summary>
        /// <returns></returns>
        public string GenerateObjectId()
        {
            // Gives a new random GUID in its default hyphenated text form; CreateContent uses it
            // as the ContentsId of every object it builds.
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Each kind has its own lock object, so naming one kind never waits on another. Because
        /// the increment and the read for formatting happen inside the same lock, two threads can't
        /// get the same number.
        /// </summary>
        private object _lockScheduleContentsDefaultName = new object();
        /// <summary>
        /// スケジュールデフルトオブジェクト名称
        /// </summary>
        private int _scheduleContentsDefaultName = 0;

        private object _lockDayInfoContentsDefaultName = new object();
        /// <summary>
        /// 日投影時間表デフルトオブジェクト名称
        /// </summary>
        private int _dayInfoContentsDefaultName = 0;

        private object _lockPlayListInfoDefaultName = new object();
        /// <summary>
        /// 日投影時間表プレイ情報デフルト名称
        /// </summary>
        private int _playListInfoDefaultName = 0;

        private object _lockPlayListContentsDefaultName = new object();
        /// <summary>
        /// プレイリストデフルト名称
        /// </summary>
        private int _playListContentsDefaultName = 0;

        private object _lockTimeTableContentsDefaultName = new object();
        /// <summary>
        /// Wekk表示名称
        /// </summary>
        private int _timeTableContentsDefaultName = 0;

        private object _lockPlayItemDefaultName = new object();
        /// <summary>
        /// プレイアイテムデフルト名称
        /// </summary>
        private int _playItemDefaultName = 0;

        private object _lockVideoDefaultName = new object();
        /// <summary>
        /// 動画デフルト名称
        /// </summary>
        private int _videoDefaultName = 0;

        private object _lockImageDefaultName = new object();
        /// <summary>
        /// 画像デフルト名称
        /// </summary>
        private int _imageDefaultName = 0;

        private object _lockGroupDefaultName = new object();
        /// <summary>
        /// グループデフルト名称
        /// </summary>
        private int _groupDefaultName = 0;

        /// <summary>
        /// 作成CMSオブジェクトのデフルト名称を取得
        /// </summary>
        /// <param name="contentsParam"></param>
        /// <returns></returns>
        public string GetObjectDefauleName(BaseContents contentsParam)
        {
            // Stays empty for PlayListInformation, for null and for any unmatched type, so callers
            // get an empty string rather than null.
            string returnValue = string.Empty;
            // The first matching is-check wins, so the order of these branches decides the kind
            // when an object matches more than one type.
            if (contentsParam is ScheduleContents)
            {
                lock (this._lockScheduleContentsDefaultName)
                {
                    // The counter is incremented before formatting, so the first name is
                    // "Schedule01". The "00" format pads to at least two digits: 9 gives "09" and
                    // 100 gives "100". Counters never reset, and existing names are not checked
                    // for clashes.
                    this._scheduleContentsDefaultName++;
                    returnValue = "Schedule" + this._scheduleContentsDefaultName.ToString("00");
                }
            }
            else if (contentsParam is DayInfoContents)
            {
                lock (this._lockDayInfoContentsDefaultName)
                {
                    this._dayInfoContentsDefaultName++;
                    // Same scheme as schedules: the third call returns "DayInfo03".
                    returnValue = "DayInfo" + this._dayInfoContentsDefaultName.ToString("00");
                }
            }
            else if (contentsParam is TimeTableContents)
            {
                lock (this._lockTimeTableContentsDefaultName)
                {
                    this._timeTableContentsDefaultName++;
                    returnValue = "Timetable" + this._timeTableContentsDefaultName.ToString("00");
                }
            }
            else if (contentsParam is PlayListInformation)
            {
                //プレイ情報はデフルト名称を発行しない
            }
            else if (contentsParam is PlayListContents)
            {
                lock (this._lockPlayListContentsDefaultName)
                {
                    this._playListContentsDefaultName++;
                    // A playlist template copies no fields, so every new playlist is named here
                    // unless a name is set later.
                    returnValue = "PlayList" + this._playListContentsDefaultName.ToString("00");
                }
            }
            else if (contentsParam is PlayItemInformation)
            {
                lock (this._lockPlayItemDefaultName)
                {
                    this._playItemDefaultName++;
                    // Play items share one counter no matter which ContentsType they carry.
                    returnValue = "PlayItem" + this._playItemDefaultName.ToString("00");
                }
            }
            else if (contentsParam is VideoContents)
            {
                lock (this._lockVideoDefaultName)
                {
                    this._videoDefaultName++;
                    returnValue = "Video" + this._videoDefaultName.ToString("00");
                }
            }
            else if (contentsParam is ImageContents)
            {
                lock (this._lockImageDefaultName)
                {
                    this._imageDefaultName++;
                    returnValue = "Iamge" + this._imageDefaultName.ToString("00");
                }
            }
            else if (contentsParam is GroupContents)
            {
                lock (this._lockGroupDefaultName)
                {
                    this._groupDefaultName++;
                    // The counter lives as long as the instance, so group numbers are not reused
                    // after deletion.
                    returnValue = "Group" + this._groupDefaultName.ToString("00");
                }
            }
            // Returns the name without assigning it; CreateContent stores it on the new object.
            return returnValue;
        }

        /// <summary>
        /// CMSデータオブジェクトのインメモリ作成
        /// 【備考】
        /// 1、デフルト属性設定
        /// 2、CMSデータ・リストに追加
        /// </summary>
        /// <param name="contentParam"></param>
        /// <returns></returns>
        public BaseContents CreateContent(BaseContents contentParam)
        {
            // Stays null when contentParam is null or matches no branch; the method then returns
            // null without naming or registering anything.
            BaseContents returnValue = null;

            // The id is generated before the type is checked, so a GUID is drawn even when nothing
            // is created.
            string objectId = this.GenerateObjectId();
            //スケジュールオブジェクトを作成
            if (contentParam is ScheduleContents)
            {
                returnValue = this.CreateScheduleContents(contentParam, objectId);
            }
            //事業日オブジェクトを作成する
            else if (contentParam is DayInfoContents)
            {
                returnValue = this.CreateDayInfoContents(contentParam, objectId);
            }
            //Weekテーブル表オブジェクトを作成する
            else if (contentParam is TimeTableContents)
            {
                returnValue = this.CreateTimeTableContents(contentParam, objectId);
            }
            //日投影時間表情報オブジェクトを作成する
            else if (contentParam is PlayListInformation)
            {
                returnValue = this.CreatePlayListInfoContents(contentParam, objectId);
            }
            //プレイリストオブジェクトを作成する
            else if (contentParam is PlayListContents)
            {
                returnValue = this.CreatePlayListContents(contentParam, objectId);
            }
            //プレイリストアイテムオブジェクトを作成する
            else if (contentParam is PlayItemInformation)
            {
                returnValue = this.CreatePlayItem(contentParam, objectId);
            }
            //動画ファイルオブジェクトを作成する
            else if (contentParam is VideoContents)
            {
                returnValue = this.CreateVideoContents(contentParam, objectId);
            }
            //画像ファイルオブジェクトを作成する
            else if (contentParam is ImageContents)
            {
                returnValue = this.CreateIamgeContents(contentParam, objectId);
            }
            //グループオブジェクトを作成する
            else if (contentParam is GroupContents)
            {
                returnValue = this.CreateGroupContents(contentParam, objectId);
            }

            // Naming happens after the builder runs, so a name the builder copied or derived from
            // the template is kept and no counter is consumed.
            if (returnValue != null)
            {
                //ファイル名称が存在しない場合
                if (string.IsNullOrEmpty(returnValue.ContentsName))
                {
                    //プレイリストオブジェクト場合
                    if (returnValue is PlayListInformation)
                    {
                        // No counter is changed under this lock; the name comes from the new id.
                        // For example, id "a1b2…" gives "playlist_a1b2…".
                        lock (this._lockPlayListInfoDefaultName)
                        {
                            returnValue.ContentsName = "playlist_" + returnValue.ContentsId.ToString();
                        }
                    }
                    //その他の場合
                    else
                    {
                        // Passes the template, not the result; every builder returns the same kind
                        // as its template, so the same counter branch is chosen.
                        returnValue.ContentsName = this.GetObjectDefauleName(contentParam);
                    }
                }

                //【変更】CMSデータ・リストに追加
                if (contentParam is ScheduleContents ||
                    contentParam is TimeTableContents ||
                    contentParam is PlayListContents ||
                    contentParam is VideoContents ||
                    contentParam is ImageContents ||
                    contentParam is GroupContents)
                {
                    // DayInfo, PlayListInformation and PlayItemInformation objects are returned
                    // but not added to the manager list here.
                    CmsDataManager.Default.AddContent(returnValue);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// スケジュールオブジェクトを作成する
        /// </summary>
        /// <param name="contentParam"></param>
        /// <param name="contentId"></param>
        /// <returns></returns>
        private ScheduleContents CreateScheduleContents(BaseContents contentParam, string contentId)
        {
            // Only the id, type and possibly the name are set; no other schedule data is taken
            // from the template.
            ScheduleContents returnValue = new ScheduleContents() { ContentsId = contentId, ContentsType = ContentsTypes.Schedule };

            //InMemory内のオブジェクトにコピー
            ScheduleContents baseObj = (ScheduleContents)contentParam;
            //ファイルIDが存在せず、ファイル名存在する場合
            if (string.IsNullOrEmpty(baseObj.ContentsId) && !string.IsNullOrEmpty(baseObj.ContentsName))
            {
                returnValue.ContentsName = baseObj.ContentsName;
            }
            return returnValue;
        }

        /// <summary>
        /// 事業日オブジェクトを作成する
        /// </summary>
        /// <param name="contentParam"></param>
        /// <param name="contentId"></param>
        /// <returns></returns>
        private DayInfoContents CreateDayInfoContents(BaseContents contentParam, string contentId)
        {
            // The template only selects this branch; none of its values are copied.
            return new DayInfoContents() { ContentsId = contentId, ContentsType = ContentsTypes.DayInfo };
        }

        /// <summary>
        /// Wekk時刻表オブジェクトを作成する
        /// </summary>
        /// <param name="contentParam"></param>
        /// <param name="contentId"></param>
        /// <returns></returns>
        private TimeTableContents CreateTimeTableContents(BaseContents contentParam, string contentId)
        {
            TimeTableContents returnValue = new TimeTableContents() { ContentsId = contentId, ContentsType = ContentsTypes.TimeTable };
            // Start time and the four colour channels are copied whether or not the template has
            // an id.
            returnValue.DayStaTime = ((TimeTableContents)contentParam).DayStaTime;

            returnValue.TagColorA = ((TimeTableContents)contentParam).TagColorA;
            returnValue.TagColorB = ((TimeTableContents)contentParam).TagColorB;
            returnValue.TagColorG = ((TimeTableContents)contentParam).TagColorG;
            returnValue.TagColorR = ((TimeTableContents)contentParam).TagColorR;

            //InMemory内のオブジェクトにコピー
            TimeTableContents baseObj = (TimeTableContents)contentParam;
            //ファイルIDが存在する場合
            if (!string.IsNullOrEmpty(baseObj.ContentsId))
            {
                //同じ名称がある場合、_01を追加する
                int intIndex = 1;
                if (intIndex > 0)
                {
                    // Searches TimeTableList for the first free suffix. If "Week_01" and "Week_02"
                    // exist, the loop ends at 3 and the name becomes "Week_03". The lambda
                    // captures intIndex, so each FindIndex sees the updated value.
                    bool existSame = CmsDataManager.Default.TimeTableList.FindIndex(o => (o.ContentsName == contentParam.ContentsName + intIndex.ToString("_00"))) >= 0;

                    while (existSame)
                    {
                        intIndex++;
                        existSame = CmsDataManager.Default.TimeTableList.FindIndex(o => (o.ContentsName == contentParam.ContentsName + intIndex.ToString("_00"))) >= 0;
                    }
                }
                else
                {
                    intIndex = 1;
                }

                // The suffix is added to the template's full name, so duplicating "Week_01" gives
                // "Week_01_01". The unsuffixed name itself is never checked.
                returnValue.ContentsName = contentParam.ContentsName + intIndex.ToString("_00");
                returnValue.TagColorA = baseObj.TagColorA;
                returnValue.TagColorB = baseObj.TagColorB;
                returnValue.TagColorG = baseObj.TagColorG;
                returnValue.TagColorR = baseObj.TagColorR;

                //Wekk時刻表オブジェクト内の日投影時間表プレイリストに追加
                foreach (var eachPlayListInfo in baseObj.PlayListInfoList)
                {
                    // The recursive call gives the entry a new GUID and a temporary
                    // "playlist_<id>" name. It is not added to the manager, because
                    // PlayListInformation is not in the registration list.
                    PlayListInformation playListInfoObj = (PlayListInformation)this.CreateContent(eachPlayListInfo);

                    // The new entry points to the same playlist as the source and keeps its
                    // timing. The source's name replaces the temporary name set by CreateContent.
                    playListInfoObj.PlayListContentId = eachPlayListInfo.PlayListContentId;
                    playListInfoObj.ContentsName = eachPlayListInfo.ContentsName;
                    playListInfoObj.Duration = eachPlayListInfo.Duration;
                    playListInfoObj.InTime = eachPlayListInfo.InTime;
                    playListInfoObj.OutTime = eachPlayListInfo.OutTime;

                    // Entries keep their source order, since they are appended in iteration order.
                    returnValue.PlayListInfoList.Add(playListInfoObj);
                }
            }

            //ファイルIDが存在せず、ファイル名存在する場合のみ、ファイル名称をオブジェクトのコピー
            if (string.IsNullOrEmpty(baseObj.ContentsId) && !string.IsNullOrEmpty(baseObj.ContentsName))
            {
                // The timetable keeps the caller's name as given, with no duplicate check; unlike
                // the copy path, it gets no play list entries.
                returnValue.ContentsName = baseObj.ContentsName;
            }

            return returnValue;
        }
        /// <summary>
        /// プレイ情報オブジェクトを作成する
        /// </summary>
        /// <param name="contentParam"></param>
        /// <param name="contentId"></param>
        /// <returns></returns>
        private PlayListInformation CreatePlayListInfoContents(BaseContents contentParam, string contentId)
        {
            // Nothing is copied from the template; the caller fills in fields on the returned
            // object, as the timetable copy does.
            return new PlayListInformation() { ContentsId = contentId, ContentsType = ContentsTypes.PlayListInfo };
        }
        /// <summary>
        /// プレイリストオブジェクトの作成
        /// </summary>
        /// <param name="contentParam"></param>
        /// <param name="contentId"></param>
        /// <returns></returns>
        private PlayListContents CreatePlayListContents(BaseContents contentParam, string contentId)
        {
            // The new playlist starts empty, with only an id and type.
            return new PlayListContents() { ContentsId = contentId, ContentsType = ContentsTypes.PlayList };
        }
        /// <summary>
        /// プレイアイテムオブジェクトの作成
        /// </summary>
        /// <param name="contentParam"></param>
        /// <param name="contentId"></param>
        /// <returns></returns>
        private PlayItemInformation CreatePlayItem(BaseContents contentParam, string contentId)
        {
            // Unlike the other builders, the type comes from the template, so the caller decides
            // which ContentsType the item carries.
            return new PlayItemInformation() { ContentsId = contentId, ContentsType = contentParam.ContentsType };
        }

        /// <summary>
        /// 動画オブジェクトの作成
        /// </summary>
        /// <param name="contentParam"></param>
        /// <param name="contentId"></param>
        /// <returns></returns>
        private VideoContents CreateVideoContents(BaseContents contentParam, string contentId)
        {
            // Only the id and a fixed Video type are set; file details must be filled in by the
            // caller.
            return new VideoContents() { ContentsId = contentId, ContentsType = ContentsTypes.Video };
        }

        /// <summary>
        /// 画像オブジェクトの作成
        /// </summary>
        /// <param name="contentParam"></param>
        /// <param name="contentId"></param>
        /// <returns></returns>
        private ImageContents CreateIamgeContents(BaseContents contentParam, string contentId)
        {
            // Same as video: only the id and the Image type are set here.
            return new ImageContents() { ContentsId = contentId, ContentsType = ContentsTypes.Image };
        }

        /// <summary>
        /// グループオブジェクトの作成
        /// </summary>
        /// <param name="contentParam"></param>
        /// <param name="contentId"></param>
        /// <returns></returns>
        private GroupContents CreateGroupContents(BaseContents contentParam, string contentId)
        {
            // Groups are created empty; CreateContent then names them "GroupNN" and adds them to
            // the manager list.
            return new GroupContents() { ContentsId = contentId, ContentsType = ContentsTypes.Group };
        }
    }
}
