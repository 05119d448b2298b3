/*
 * Keeps an in-memory store of CMS content objects, exports a stored schedule as a day-by-day play
 * plan, and brokers commands, responses and status events with a DR server through a shared
 * CMSDeviceService. Content lives twice, in a dictionary keyed by ID for lookups and in a list
 * that keeps insertion order for the typed views, each guarded by its own lock object. Export
 * reads a schedule, its timetables and their playlists from that store and hands the result to
 * ContentCreateService, then polls until it reports success or failure. For DR commands, callers
 * register a callback per command ID. Responses and a background timeout sweep move entries into a
 * UI queue, which DRCommndCallBackTimeUITimerProcess drains and invokes. Thumbnails and timeline
 * media are kept in separate dictionaries that take no locks.
 */
using IIAService.Service;
using IIAService.ServiceModel;
using System;
using LorviZa.Service;
using System.IO;
using System.Windows.Media;
using System.Collections.Generic;
using System.Linq;
using LorviZa.Model;
using System.Threading.Tasks;
using Microsoft.Win32;
using System.Threading;
using System.Security.Principal;
using GarvoLio.Data;

namespace LorviZa.Controller
{
    /// <summary>
    /// Reached mainly through Default. Every instance shares the static CMSDeviceService, but each
    /// one holds its own content store and runs its own DR timeout task.
    /// </summary>
    public class CmsDataManager
    {
        /// <summary>
        /// Created on the first read of this property, with no lock around the null check. The
        /// constructor is public, so code that calls it directly gets a separate instance that
        /// Default does not return.
        /// </summary>
        public static CmsDataManager Default
        {
            get
            {
                if (sInstance == null)
                {
                    sInstance = new CmsDataManager();
                }
                return sInstance;
            }
        }

        #region ExportCMS

        /// <summary>
        /// These import lists are held apart from _contentsDict and _contentsList, so adding to
        /// them changes neither the typed views nor GetContents.
        /// </summary>
        public List<PlayListContents> ImportPlayListContentsList = new List<PlayListContents>();
        public List<TimeTableContents> ImportTimeTableContentsList = new List<TimeTableContents>();
        public List<ScheduleContents> ImportScheduleContentsList = new List<ScheduleContents>();
        public List<MediaFileOverview> ImportMediaFileOverviewList = new List<MediaFileOverview>();
        public List<GroupContents> ImportGroupContentsList = new List<GroupContents>();

        #endregion

        /// <summary>
        /// CMSDeviceService
        /// </summary>
        private static CMSDeviceService cMSDeviceService;

        /// <summary>
        /// 单实例对象
        /// </summary>
        private static CmsDataManager sInstance;

        /// <summary>
        /// App情報
        /// </summary>
        private const string COMPANY_NAME = "Lorvolin";
        /// <summary>
        /// Joined after the company name to form the last folder in GetGlobalPath.
        /// </summary>
        private const string APP_NAME = "Visual Software Suite";        

        /// <summary>
        /// DRServerConnectStatus
        /// </summary>
        public Action<bool> DRServerConnectStatusCallBack;

        /// <summary>
        /// DrCommandUpdateFmpStatusCallBack
        /// </summary>
        public Action<string, string, string, bool> DrCommandUpdateFmpStatusCallBack;

        /// <summary>
        /// dRCommndCallBackTask
        /// </summary>
        private Task dRCommndCallBackTask;

        /// <summary>
        /// dRCommndCallBackTaskIsWorking
        /// </summary>
        private bool dRCommndCallBackTaskIsWorking = false;

        /// <summary>
        /// drCommandCallBack
        /// </summary>
        private DRCommandCallBack drCommandCallBack;

        /// <summary>
        /// drResponseCallBack
        /// </summary>
        private DRResponseCallBack drResponseCallBack;

        /// <summary>
        /// drStatusCallBack
        /// </summary>
        private DRStatusCallBack drStatusCallBack;

        /// <summary>
        /// drTransferCallBack
        /// </summary>
        private DRTransferCallBack drTransferCallBack;

        /// <summary>
        /// drConnectStatusCallBack
        /// </summary>
        private DRConnectStatusCallBack drConnectStatusCallBack;

        /// <summary>
        /// DRServerConnectStatus
        /// </summary>
        public bool DRServerConnectStatus = true;

        /// <summary>
        /// DRServerConnectStatusPrev
        /// </summary>
        private bool DRServerConnectStatusPrev = true;

        /// <summary>
        /// _objContentDict
        /// </summary>
        private object _objContentDict = new object();

        /// <summary>
        /// _objContentsList
        /// </summary>
        private object _objContentsList = new object();

        /// <summary>
        /// _contentsDict
        /// </summary>
        private Dictionary<string, BaseContents> _contentsDict = new Dictionary<string, BaseContents>();

        /// <summary>
        /// _contentsList
        /// </summary>
        private List<BaseContents> _contentsList = new List<BaseContents>();

        /// <summary>
        /// _contentThumbnailDic
        /// </summary>
        private Dictionary<string, ImageSource> _contentThumbnailDic = new Dictionary<string, ImageSource>();

        /// <summary>
        /// _iIATimelineMediaContentDic
        /// </summary>
        private Dictionary<string, IIATimelineMediaContent> _iIATimelineMediaContentDic = new Dictionary<string, IIATimelineMediaContent>();

        /// <summary>
        /// dRCommndCallBackResult
        /// </summary>
        private Dictionary<string, DRResponseWapper> dRCommndCallBackResult = new Dictionary<string, DRResponseWapper>();

        /// <summary>
        /// dRCommndCallBackResultUI
        /// </summary>
        private List<DRResponseWapper> dRCommndCallBackResultUI = new List<DRResponseWapper>(1000);

        /// <summary>
        /// dRCommndLockObject
        /// </summary>
        private object dRCommndLockObject = new object();

        /// <summary>
        /// dRCommndCallBackTaskCts
        /// </summary>
        private CancellationTokenSource dRCommndCallBackTaskCts = new CancellationTokenSource();

        /// <summary>
        /// dRCommndCallBackTaskEvent
        /// </summary>
        private ManualResetEvent dRCommndCallBackTaskEvent = new ManualResetEvent(true);

        /// <summary>
        /// dRCommndCallBackTimeOutTotalSeconds
        /// </summary>
        private double dRCommndCallBackTimeOutTotalSeconds = 5;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CmsDataManager()
        {
            // The service field is static, so only the first instance built creates it, and later
            // instances reuse it.
            if (cMSDeviceService == null)
            {
                cMSDeviceService = new CMSDeviceService();
            }

            // Starting the sweep here means timeouts are tracked as soon as the manager exists,
            // before any DR connection is made.
            StartDRCommandCallBackTask();
        }

        /// <summary>
        /// グローバルフォルダパスを取得する
        /// </summary>
        /// <returns>グローバルフォルダパス</returns>
        private static string GetGlobalPath()
        {
            // The folder is under the user's roaming AppData, for example
            // ...\AppData\Roaming\Lorvolin\Visual Software Suite.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), COMPANY_NAME, APP_NAME);
        }

        /// <summary>
        /// A null argument is ignored. The dictionary is updated first, so a duplicate ContentsId
        /// makes Dictionary.Add throw ArgumentException before the list is touched. The two locks
        /// are taken one after the other, not nested.
        /// </summary>
        public void AddContent(BaseContents contentsData)
        {
            if (contentsData != null)
            {
                lock (_objContentDict)
                {
                    _contentsDict.Add(contentsData.ContentsId, contentsData);
                }
                lock (_objContentsList)
                {
                    _contentsList.Add(contentsData);
                }
            }

        }

        /// <summary>
        /// CMSのリストをClearする。
        /// </summary>
        public void ClearCMS()
        {
            // Each lock is released before the next is taken, so another thread can briefly see an
            // empty dictionary while the list still holds items.
            lock (_objContentDict)
            {
                _contentsDict.Clear();
            }
            lock (_objContentsList)
            {
                _contentsList.Clear();
            }
        }

        /// <summary>
        /// HMI上のコンテンツ件数を取得する
        /// </summary>
        public int GetCMSContentCount()
        {
            // Counts the list, not the dictionary, and reads it without taking _objContentsList.
            return _contentsList.Count;
        }

        /// <summary>
        /// IDを指定して、里のCMSリストの要素を取得する
        /// </summary>
        /// <param name="contentsId">ID</param>
        public BaseContents GetContents(string contentsId)
        {
            BaseContents contents = null;

            lock (_objContentDict)
            {
                // A null or empty ID and an unknown ID all return null rather than throwing.
                if (!string.IsNullOrEmpty(contentsId) && _contentsDict.ContainsKey(contentsId))
                {
                    contents = _contentsDict[contentsId];
                }
            }

            return contents;
        }

        /// <summary>
        /// IDを指定して、その要素を削除する
        /// </summary>
        /// <param name="contentsId">ID</param>
        public void DeleteContents(string contentsId)
        {
            // The list lock is nested inside the dictionary lock, the same order UpdateContents
            // and AddContentsByContentsId use, so both stores change together for other callers
            // that take both locks.
            lock (_objContentDict)
            {
                if (!string.IsNullOrEmpty(contentsId) && _contentsDict.ContainsKey(contentsId))
                {
                    var contents = _contentsDict[contentsId];
                    _contentsDict.Remove(contentsId);
                    lock (_objContentsList)
                    {
                        // List.Remove drops only the first element that Equals the stored object.
                        _contentsList.Remove(contents);
                    }
                }
            }
        }

        /// <summary>
        /// IDを指定して、CMSリストの要素を更新する
        /// </summary>
        /// <param name="contentsId">ID</param>
        /// <param name="contents">コンテンツ</param>
        public void UpdateContents(string contentsId, BaseContents contents)
        {
            lock (_objContentDict)
            {
                // An unknown ID is a no-op, not an insert. On success, the replacement goes to the
                // end of the list, so the typed views list it after everything else.
                if (!string.IsNullOrEmpty(contentsId) && _contentsDict.ContainsKey(contentsId))
                {
                    BaseContents oldcontents = _contentsDict[contentsId];
                    _contentsDict[contentsId] = contents;
                    lock (_objContentsList)
                    {
                        _contentsList.Remove(oldcontents);
                        _contentsList.Add(contents);
                    }
                }
            }
        }

        /// <summary>
        /// CMSのリストに要素を追加する
        /// </summary>
        /// <param name="contentsId">ID</param>
        /// <param name="contents">コンテンツ</param>
        public void AddContentsByContentsId(string contentsId, BaseContents contents)
        {
            lock (_objContentDict)
            {
                // The key is the given ID, not contents.ContentsId, so the two can differ. An ID
                // that is already present is ignored silently, unlike AddContent, which throws.
                if (!string.IsNullOrEmpty(contentsId) && !_contentsDict.ContainsKey(contentsId))
                {
                    _contentsDict.Add(contentsId, contents);
                    lock (_objContentsList)
                    {
                        _contentsList.Add(contents);
                    }
                }
            }
        }

        #region ScheduleList

        /// <summary>
        /// CMSのリストからスケジュールリストを取得する
        /// </summary>
        public List<ScheduleContents> ScheduleList
        {
            get
            {
                // スケジュールだけを格納しているリストを生成
                List<ScheduleContents> newScheduleList = new List<ScheduleContents>();

                // ロックして全体のリストからスケジュールだけを格納しているリストを生成
                lock (_objContentsList)
                {
                    // Each call builds a new list under the lock. Callers can change the result
                    // without affecting the store, but the elements are the stored objects
                    // themselves. The is test also matches subclasses of ScheduleContents, and the
                    // store's insertion order is kept.
                    _contentsList.ForEach(conts =>
                    {
                        if (conts is ScheduleContents schedule)
                        {
                            newScheduleList.Add(schedule);
                        }
                    });
                }

                return newScheduleList;
            }
        }

        #endregion

        #region TimeTableList

        /// <summary>
        /// CMSのリストからタイムテーブルを取得する
        /// </summary>
        public List<TimeTableContents> TimeTableList
        {
            get
            {
                // タイムテーブルだけを格納しているリストを生成
                List<TimeTableContents> newtimetableList = new List<TimeTableContents>();

                // ロックして全体のリストからタイムテーブルだけを格納しているリストを生成
                lock (_objContentsList)
                {
                    // Used by ExportFile indirectly, since it looks timetables up by ID. This view
                    // gives the same snapshot of the same objects.
                    _contentsList.ForEach(conts =>
                    {
                        if (conts is TimeTableContents _object)
                        {
                            newtimetableList.Add(_object);
                        }
                    });
                }

                return newtimetableList;
            }
        }

        #endregion

        #region PlayListList

        /// <summary>
        /// CMSのリストからプレイリストを取得する
        /// </summary>
        public List<PlayListContents> PlayListList
        {
            get
            {
                // プレイリストだけを格納しているリストを生成
                List<PlayListContents> newPlayList = new List<PlayListContents>();

                // ロックして全体のリストからプレイリストだけを格納しているリストを生成
                lock (_objContentsList)
                {
                    // A new list on every read, so repeated reads cost a full scan of the store
                    // each time.
                    _contentsList.ForEach(conts =>
                    {
                        if (conts is PlayListContents playlist)
                        {
                            newPlayList.Add(playlist);
                        }
                    });
                }

                return newPlayList;
            }
        }

        #endregion

        #region VideoList

        /// <summary>
        /// CMSのリストから動画リストを取得する
        /// </summary>
        public List<VideoContents> VideoList
        {
            get
            {
                // 動画だけを格納しているリストを生成
                List<VideoContents> newVideoList = new List<VideoContents>();

                // ロックして全体のリストから動画だけを格納しているリストを生成
                lock (_objContentsList)
                {
                    // A content object appears here only if its runtime type is VideoContents or
                    // derives from it. The ContentsType field is not consulted.
                    _contentsList.ForEach(conts =>
                    {
                        if (conts is VideoContents vControents)
                        {
                            newVideoList.Add(vControents);
                        }
                    });
                }

                return newVideoList;
            }
        }

        #endregion

        #region ImageList

        /// <summary>
        /// CMSのリストから画像リストを取得する
        /// </summary>
        public List<ImageContents> ImageList
        {
            get
            {
                // 画像だけを格納しているリストを生成
                List<ImageContents> newImageList = new List<ImageContents>();

                // ロックして全体のリストから画像だけを格納しているリストを生成
                lock (_objContentsList)
                {
                    // A snapshot like the other views, filtered on the runtime type ImageContents.
                    _contentsList.ForEach(conts =>
                    {
                        if (conts is ImageContents iControents)
                        {
                            newImageList.Add(iControents);
                        }
                    });
                }

                return newImageList;
            }
        }

        #endregion

        #region GroupList

        /// <summary>
        /// CMSのリストからグループリストを取得する
        /// </summary>
        public List<GroupContents> GroupList
        {
            get
            {
                // グループだけを格納しているリストを生成
                List<GroupContents> newGroupList = new List<GroupContents>();

                // ロックして全体のリストからグループだけを格納しているリストを生成
                lock (_objContentsList)
                {
                    // A snapshot like the other views, filtered on the runtime type GroupContents.
                    _contentsList.ForEach(conts =>
                    {
                        if (conts is GroupContents gControents)
                        {
                            newGroupList.Add(gControents);
                        }
                    });
                }

                return newGroupList;
            }
        }

        #endregion

        public List<BaseContents> ContentsList
        {
            // Returns the live list instance that _objContentsList guards, not a copy.
            // AllObjectList is the copying alternative.
            get
            {
                return _contentsList;
            }
        }
        /// <summary>
        /// Writes a solid black PNG of the given size at 96 DPI, using the Bgr32 pixel format (four
        /// bytes per pixel).
        /// </summary>
        private void CreateBlankPng(string filePath, int width, int height)
        {
            // 黒い画像を作成
            var blackImage = new System.Windows.Media.Imaging.WriteableBitmap(width, height, 96, 96, System.Windows.Media.PixelFormats.Bgr32, null);
            // Four bytes per pixel. A 2×2 image needs 2 * 2 * 4 = 16 bytes.
            var pixels = new byte[width * height * (System.Windows.Media.PixelFormats.Bgr32.BitsPerPixel / 8)];

            // 全ての画素を黒に設定
            for (int i = 0; i < pixels.Length; i += 4)
            {
                pixels[i] = 0; // B
                pixels[i + 1] = 0; // G
                pixels[i + 2] = 0; // R
                // In Bgr32 the fourth byte of each pixel is not used for colour, so only the three
                // zero bytes decide that the image is black.
                pixels[i + 3] = 255;
            }

            blackImage.Lock();
            // The stride is one row in bytes, width * 4. A width of 2 gives a stride of 8.
            blackImage.WritePixels(new System.Windows.Int32Rect(0, 0, width, height), pixels, width * (System.Windows.Media.PixelFormats.Bgr32.BitsPerPixel / 8), 0);
            blackImage.Unlock();

            // 画像をPNG形式でファイルに保存
            var png = new System.Windows.Media.Imaging.PngBitmapEncoder();
            png.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(blackImage));

            // File.Create replaces any existing file at filePath.
            using (var stream = System.IO.File.Create(filePath))
            {
                png.Save(stream);
            }
        }
        /// <summary>
        /// Returns false when no content has ScheduleID or when the builder reports failure, and
        /// true once it reports completion. The call blocks its thread while the builder runs.
        /// </summary>
        public bool ExportFile(string ScheduleID, string SavePath)
        {
            bool result = true;
            IIACmsManager pManager = null;
            // A missing ID gives null, which the cast lets through to the check below. An ID that
            // belongs to another content type makes the cast throw InvalidCastException.
            ScheduleContents schedule = (ScheduleContents)Default.GetContents(ScheduleID);

            if (schedule == null)
            {
                result = false;
                return result;
            }

            //FileOutput//////////////////////////////////////////////////////
            CmsManagerConfig config = new CmsManagerConfig();
            // The schedule's day start time is passed on as the builder's day change time.
            // SavePath is the output folder.
            config.dayChangeTime = schedule.DayStaTime;
            config.outDir = SavePath;

            IIACmsMiddleSchedule IIA_Schedule = new IIACmsMiddleSchedule();
            IIA_Schedule.MiddleDayInfoList = new List<IIACmsMiddleDayInfo>();
            // Each DayInfo entry becomes one day in the output, linked to its timetable by
            // TimeTableId.
            foreach (var dayinfo in schedule.DayInfoList)
            {
                // The day is written as yyyyMMdd, with a fixed name and a duration of 1. The
                // update stamp is the current local time.
                CmsMiddleDayInfo object2 = new CmsMiddleDayInfo()
                {
                    dayInfoId = dayinfo.TimeTableId,
                    dayTime = dayinfo.DateTime.ToString("yyyyMMdd"),
                    name = "dayInfoName01",
                    updateDateTime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"),
                    duration = 1
                };

                IIACmsMiddleDayInfo dayInfo = new IIACmsMiddleDayInfo()
                {
                    MiddleDayInfo = object2,
                };
                dayInfo.MiddlePlayInfoList = new List<IIACmsMiddlePlayInfo>();

                //timelist
                TimeTableContents timelist = (TimeTableContents)Default.GetContents(dayinfo.TimeTableId);
                // oldE holds the end, in seconds from the start of the day, of the last slot
                // written, and currS holds the start of the current item. Together they let the
                // loop find gaps and fill them with blank slots.
                long oldE = 0;
                long currS = 0;
                // Sorts the stored timetable's own list in place, so the new order stays on the
                // object after export.
                timelist.PlayListInfoList.Sort((plist1, plist2) =>
                {
                    return plist1.InTime <= plist2.InTime ? -1 : 1;
                });
                foreach (var item in timelist.PlayListInfoList)//Sort by time OK
                {
                    currS = item.InTime;
                    // Example: items at 3600 s for 1800 s and at 7200 s for 600 s. First a blank
                    // slot 00:00:00–01:00:00 is written. After the first item, oldE is 5400, so
                    // 7200 gets a blank slot 01:30:00–02:00:00. An item at 0 gets no leading
                    // blank.
                    if (oldE != currS)
                    {
                        //Add black image///////////////////////////
                        CreateBlankPlaylist(dayInfo, oldE, currS);
                        //////////////////////////////////////////////
                        oldE = item.InTime + item.Duration;
                    }

                    //playlist
                    PlayListContents playlist = (PlayListContents)Default.GetContents(item.PlayListContentId);

                    // The slot takes the playlist's name from the content store, while fileName
                    // comes from the timetable entry. Start, end and durations are formatted with
                    // ConvertSecondsToTimeFormat.
                    CmsMiddlePlayInfo object4 = new CmsMiddlePlayInfo()
                    {
                        name = playlist.ContentsName,
                        fileName = item.ContentsName,
                        itemType = "list",
                        startTime = ConvertSecondsToTimeFormat(item.InTime),
                        endTime = ConvertSecondsToTimeFormat(item.InTime + item.Duration),
                        duration = ConvertSecondsToTimeFormat(item.Duration),
                        durationT = ConvertSecondsToTimeFormat(item.Duration),
                        update_datetime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")
                    };
                    IIACmsMiddlePlayInfo playlistFolder = new IIACmsMiddlePlayInfo()
                    {
                        MiddlePlayInfo = object4,
                    };

                    playlistFolder.MiddleContentInfoList = new List<CmsMiddleContentInfo>();

                    // Items are written in order of playback start time. OrderBy gives a new list,
                    // so the playlist itself is not reordered.
                    var orderedList = playlist.PlayItemList.OrderBy(o => o.PlayBackStaTime).ToList();
                    foreach (var element in orderedList)
                    {
                        // Backslashes in the source path become forward slashes. Any type other
                        // than Video is written as "still". Duration and fade times are cast to
                        // int, which drops any fraction.
                        CmsMiddleContentInfo object6 = new CmsMiddleContentInfo()
                        {
                            contentId = element.ContentsId,
                            updateDateTime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"),
                            label = element.ContentsName,
                            filePath = element.SourcePath.Replace("\\", "/"),                            
                            ContentType = element.ContentsType == ContentsTypes.Video ? "video" : "still",
                            thumbnail = "thumbnail",
                            duration = (int)element.Duration,
                            fadein = (int)element.FadeInTime,
                            fadeout = (int)element.FadeOutTime,
                            durationP = ConvertSecondsToTimeFormat(element.Duration)
                        };
                        playlistFolder.MiddleContentInfoList.Add(object6);
                    }

                    dayInfo.MiddlePlayInfoList.Add(playlistFolder);

                    // Set to the end of the item just written, so the next item's start is
                    // compared against it.
                    oldE = item.InTime + item.Duration;
                }

                // 86400 is the number of seconds in a day. If the last slot ends at 7800, a blank
                // slot 02:10:00–24:00:00 fills the rest of the day.
                if (oldE < 86400)
                {
                    CreateBlankPlaylist(dayInfo, oldE, 86400);
                }
                IIA_Schedule.MiddleDayInfoList.Add(dayInfo);
            }

            ContentCreateService conf = new ContentCreateService();

            // All days are collected before the builder is created, so the whole schedule goes to
            // it in one call.
            pManager = conf.CreateCmsManager(IIA_Schedule, config);

            int status1 = -1;

            int Step = 0;

            // Checks the status every 500 ms. Per the inline notes, 2 means completed and 1 means
            // failed. Any other value keeps the loop waiting, with no time limit.
            while (true)
            {
                Thread.Sleep(500);
                status1 = conf.GetStatusCmsManager(pManager);

                if (status1 == 2) //Completed
                {
                    break;
                }
                else if (status1 == 1) //Fail
                {
                    result = false;
                    break;
                }

                Step++;
            }
            // Called after both the success and the failure exit, since the loop can only be left
            // by a break.
            conf.ReleaseCmsManager(pManager);

            return result;
        }

        /// <summary>
        /// Writes a slot of type "blank" with an empty name and no content items, covering
        /// startTime up to endTime. Example: 0 and 3600 give 00:00:00–01:00:00 with a duration of
        /// 01:00:00.
        /// </summary>
        private void CreateBlankPlaylist(IIACmsMiddleDayInfo iiaDayInfo, long startTime, long endTime)
        {
            CmsMiddlePlayInfo Object4 = new CmsMiddlePlayInfo()
            {
                name = "",
                itemType = "blank",
                startTime = ConvertSecondsToTimeFormat(startTime),
                endTime = ConvertSecondsToTimeFormat(endTime),
                duration = ConvertSecondsToTimeFormat(endTime - startTime),
                durationT = ConvertSecondsToTimeFormat(endTime - startTime),
                update_datetime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")
            };
            IIACmsMiddlePlayInfo playlistFolder = new IIACmsMiddlePlayInfo()
            {
                MiddlePlayInfo = Object4,
            };

            playlistFolder.MiddleContentInfoList = new List<CmsMiddleContentInfo>();

            iiaDayInfo.MiddlePlayInfoList.Add(playlistFolder);
        }

        /// <summary>
        /// TimeSpan.ToString gives hh:mm:ss, adding a day part at 24 hours or more. 3661 gives
        /// "01:01:01" and 90000 gives "1.01:00:00", unlike ConvertSecondsToTimeFormat.
        /// </summary>
        private string ConvertSecondsToHMS(long secondes)
        {
            TimeSpan timeSpan = TimeSpan.FromSeconds(secondes);
            return timeSpan.ToString();
        }

        /// <summary>
        /// Hours are not wrapped at 24, so 86400 gives "24:00:00", which ExportFile relies on to
        /// mark the end of the day. 3725 gives 1 hour, 125 s left, then 2 minutes and 5 seconds, so
        /// "01:02:05". D2 pads each part to at least two digits.
        /// </summary>
        public static string ConvertSecondsToTimeFormat(long totalSeconds)
        {
            // 時間単位に変換
            long hours = totalSeconds / 3600;

            // 残りの秒数
            long remainingSeconds = totalSeconds % 3600;

            // 分単位に変換
            long minutes = remainingSeconds / 60;

            // 残りの秒数
            long seconds = remainingSeconds % 60;

            // 時:分:秒形式にフォーマット
            return $"{hours:D2}:{minutes:D2}:{seconds:D2}";
        }

        /// <summary>
        /// Copies the list under the lock, so the caller can enumerate the result while other
        /// threads change the store.
        /// </summary>
        public List<BaseContents> AllObjectList()
        {
            List<BaseContents> newList = new List<BaseContents>();

            lock (_objContentsList)
            {
                _contentsList.ForEach(obj =>
                {
                    newList.Add(obj);
                });
            }

            return newList;
        }

        /// <summary>
        /// CMSDeviceService 解放
        /// </summary>
        public void DisposeCMSDeviceService()
        {
            // Disposes the shared static service but leaves the field set, so a later manager
            // built in this process does not create a new service.
            if (cMSDeviceService != null)
            {
                cMSDeviceService.Dispose();
            }
        }

        /// <summary>
        /// 装置情報を確定し、ファイルにキャッシュする
        /// </summary>
        /// <param name="ip">IPアドレス</param>
        /// <param name="port">ポート番号</param>
        /// <param name="user">ユーザー名</param>
        /// <param name="password">パスワード</param>
        /// <param name="visualDeviceInfo">VisualDeviceInfo</param>
        /// <returns>ResResult</returns>
        public ResResult ConfirmDeviceinformation(string ip, int port, string user, string password, ref VisualDeviceInfo visualDeviceInfo)
        {
            // The int port is narrowed to ushort before the call. visualDeviceInfo is passed by
            // ref and comes back as the service leaves it.
            return cMSDeviceService.ConfirmDeviceinformation(ip, (ushort)port, user, password, ref visualDeviceInfo);
        }

        /// <summary>
        /// Commnd コールバック情報を追加する
        /// </summary>
        /// <param name="ID">ID</param>
        /// <param name="callback">DRResponse</param>
        public void AddDRCallBack(string ID, Action<DRResponse> callback)
        {
            // Dictionary.Add throws ArgumentException if ID is already registered. The entry stays
            // pending until ResponseCallBack matches it, the timeout sweep expires it, or
            // RemoveDRCallBack drops it.
            lock (dRCommndLockObject)
            {
                dRCommndCallBackResult.Add(ID, new DRResponseWapper(callback));
            }
        }

        /// <summary>
        /// Commnd コールバック情報を削除する
        /// </summary>
        /// <param name="ID">ID</param>
        public void RemoveDRCallBack(string ID)
        {
            lock (dRCommndLockObject)
            {
                // An unknown ID is ignored. Removing an entry before it resolves means its
                // callback is never queued or invoked.
                if (dRCommndCallBackResult.ContainsKey(ID))
                {
                    dRCommndCallBackResult.Remove(ID);
                }
            }
        }

        /// <summary>
        /// Commnd コールバック情報を取得する
        /// </summary>
        /// <param name="ID">ID</param>
        /// <returns>DRResponseWapper</returns>
        public DRResponseWapper GetDRCallBack(string ID)
        {
            // Returns null for an ID that is not pending, which includes one that has already
            // timed out or received its response.
            lock (dRCommndLockObject)
            {
                if (dRCommndCallBackResult.ContainsKey(ID))
                {
                    return dRCommndCallBackResult[ID];
                }
            }
            return null;
        }

        /// <summary>
        /// Login DRServer（同期的）
        /// </summary>
        /// <param name="ip">DRServerIP</param>
        /// <param name="port">DRServerPort</param>
        /// <param name="userid">UserID</param>
        /// <param name="password">Password</param>
        /// <param name="connectStatusCallBack">ConnectStatusCallBack</param>
        public void ConnectToDRServer(string ip, ushort port, string userid, string password, DRConnectStatusCallBack connectStatusCallBack = null)
        {
            // Returns once the service call does. Results come back later through the five
            // callbacks wired below.
            var fmpDRInfo = new FmpDRInfo
            {
                szIpAddress = ip,
                wPortNo = port,
                szUserName = userid,
                szPassword = password
            };

            // The delegates are kept in fields, so they stay referenced for as long as this
            // manager does. Each connect replaces the previous set.
            drCommandCallBack = new DRCommandCallBack(CommandCallBack);
            drResponseCallBack = new DRResponseCallBack(ResponseCallBack);
            drStatusCallBack = new DRStatusCallBack(StatusCallBack);
            drTransferCallBack = new DRTransferCallBack(TransferCallBack);
            drConnectStatusCallBack = new DRConnectStatusCallBack(ConnectStatusCallBack);

            if (connectStatusCallBack != null)
            {
                // The caller's handler is combined into the same multicast delegate, so
                // ConnectStatusCallBack updates DRServerConnectStatus first and the caller's
                // handler runs after it.
                drConnectStatusCallBack += connectStatusCallBack;
            }

            cMSDeviceService.ConnectToDRServer(fmpDRInfo, drCommandCallBack, drResponseCallBack, drStatusCallBack, drTransferCallBack, drConnectStatusCallBack);
        }

        /// <summary>
        /// DRCommndCallBackTimeUITimerProcess
        /// </summary>
        public void DRCommndCallBackTimeUITimerProcess()
        {
            // Meant to be called on the UI side. The queue is taken and cleared under the lock, and
            // its entries are then walked from the end outside it. Each timed out or arrived entry
            // has its callback invoked; entries with no callback are just dropped. The timeout case
            // passes the stored response with ResponseCode set to "TIMEOUT".
            List<DRResponseWapper> uiQueue;
            lock (dRCommndLockObject)
            {
                uiQueue = new List<DRResponseWapper>(dRCommndCallBackResultUI);
                dRCommndCallBackResultUI.Clear();
            }

            // Walking from the end means the most recently queued entry is handled first.
            // Callbacks run on whichever thread calls this method.
            for (var i = uiQueue.Count - 1; i >= 0; i--)
            {
                if (uiQueue[i].DRResponseStatus == DRResponseStatus.Timeout)
                {
                    if (uiQueue[i].CallBack != null)
                    {
                        uiQueue[i].DRResponse.ResponseCode = "TIMEOUT";
                        uiQueue[i].CallBack(uiQueue[i].DRResponse);
                    }
                }
                else if (uiQueue[i].DRResponseStatus == DRResponseStatus.Arrived)
                {
                    if (uiQueue[i].CallBack != null)
                    {
                        uiQueue[i].CallBack(uiQueue[i].DRResponse);
                    }
                }
            }

            // Only a change since the last call is reported, and both flags start as true. The
            // first report therefore comes after a disconnect, not at startup.
            if (DRServerConnectStatus != DRServerConnectStatusPrev)
            {
                if (DRServerConnectStatusCallBack != null)
                {
                    DRServerConnectStatusCallBack(DRServerConnectStatus);
                }
                DRServerConnectStatusPrev = DRServerConnectStatus;
            }
        }

        /// <summary>
        /// StartDRCommandCallBackTask
        /// </summary>
        private void StartDRCommandCallBackTask()
        {
            // A cancelled token source cannot be reused, so a new one is made before the task is
            // created again.
            if (dRCommndCallBackTaskCts.IsCancellationRequested)
            {
                dRCommndCallBackTaskCts = new CancellationTokenSource();

            }

            // Only one sweep task runs at a time. A call while it is still alive just sets the
            // working flag.
            if (dRCommndCallBackTask == null)
            {
                dRCommndCallBackTask = new Task(DRResponseCallBackTaskProcess, dRCommndCallBackTaskCts.Token);
                dRCommndCallBackTask.Start();
            }

            dRCommndCallBackTaskIsWorking = true;
        }

        /// <summary>
        /// PauseDRCommandCallBackTask
        /// </summary>
        /// <param name="isPause">是否暂时</param>
        private void PauseDRCommandCallBackTask(bool isPause)
        {
            // Resetting the event makes the sweep block at WaitOne before its next pass. Setting
            // it lets the sweep run again. The event starts set, so the sweep runs from the start.
            if (isPause)
            {
                dRCommndCallBackTaskEvent.Reset();
            }
            else
            {
                dRCommndCallBackTaskEvent.Set();
            }
        }

        /// <summary>
        /// StopDRCommandCallBackTask
        /// </summary>
        private void StopDRCommandCallBackTask()
        {
            // The loop checks the token only once per pass, so the sweep ends after the current
            // pass and its 10 ms sleep.
            dRCommndCallBackTaskCts.Cancel();
        }

        /// <summary>
        /// DRResponseCallBackTaskProcess
        /// </summary>
        private void DRResponseCallBackTaskProcess()
        {
            // Sweeps the pending commands about every 10 ms. Any entry still Waiting 5 seconds or
            // more after its recorded time is marked Timeout and moved to the UI queue.
            var timeOutList = new List<string>();

            while (!dRCommndCallBackTaskCts.IsCancellationRequested)
            {
                dRCommndCallBackTaskEvent.WaitOne();

                // This count is read without the lock. It only decides whether to skip a pass, and
                // the lock is taken before any entry is touched.
                if (dRCommndCallBackResult.Count <= 0)
                {
                    Thread.Sleep(10);
                    continue;
                }

                lock (dRCommndLockObject)
                {
                    timeOutList.Clear();
                    // Expired keys are collected first and removed in a second loop, because
                    // removing from a Dictionary while enumerating it makes the enumerator throw
                    // InvalidOperationException.
                    foreach (KeyValuePair<string, DRResponseWapper> entry in dRCommndCallBackResult)
                    {
                        if (entry.Value.DRResponseStatus == DRResponseStatus.Waiting
                            && (DateTime.Now - entry.Value.Time).TotalSeconds >= dRCommndCallBackTimeOutTotalSeconds)
                        {
                            entry.Value.DRResponseStatus = DRResponseStatus.Timeout;
                            timeOutList.Add(entry.Key);
                        }
                    }

                    foreach (string ID in timeOutList)
                    {
                        var drResponseWapper = dRCommndCallBackResult[ID];
                        dRCommndCallBackResult.Remove(ID);
                        dRCommndCallBackResultUI.Add(drResponseWapper);
                    }
                }

                Thread.Sleep(10);
            }

            // Clearing the task reference and the working flag lets StartDRCommandCallBackTask
            // create a fresh task after a stop.
            dRCommndCallBackTask.Dispose();
            dRCommndCallBackTask = null;
            dRCommndCallBackTaskIsWorking = false;
        }

        /// <summary>
        /// CommandCallBack
        /// </summary>
        /// <param name="drCommand"></param>
        private void CommandCallBack(ref DRCommand drCommand)
        {
            // Incoming commands are only logged. Nothing is queued or answered here.
            LorviZa.Log.DRServerLog.LogInfo(string.Format("[CommandCallBack]   ID:{0}   Path:{1}   DeviceID:{2}    Parmas:{3}", drCommand.ID,
                                                                                                                        drCommand.Path,
                                                                                                                        drCommand.DeviceID,
                                                                                                                        drCommand.Parmas));
        }

        /// <summary>
        /// ResponseCallBack
        /// </summary>
        /// <param name="drResponse"></param>
        private void ResponseCallBack(ref DRResponse drResponse)
        {
            LorviZa.Log.DRServerLog.LogInfo(string.Format("[ResponseCallBack]   ID:{0}   Code:{1}   DeviceID:{2}    Parmas:{3}", drResponse.ID,
                                                                                                                        drResponse.ResponseCode,
                                                                                                                        drResponse.DeviceID,
                                                                                                                        drResponse.Parmas));
            // A response is matched to a pending entry by its ID. One that arrives after its entry
            // timed out or was removed finds no key and is only logged. A match moves the entry to
            // the UI queue as Arrived, carrying the received response.
            lock (dRCommndLockObject)
            {
                if (dRCommndCallBackResult.ContainsKey(drResponse.ID))
                {
                    var drResponseWapper = dRCommndCallBackResult[drResponse.ID];
                    dRCommndCallBackResult.Remove(drResponse.ID);
                    drResponseWapper.DRResponseStatus = DRResponseStatus.Arrived;
                    drResponseWapper.DRResponse = drResponse;
                    dRCommndCallBackResultUI.Add(drResponseWapper);
                }
            }
        }

        /// <summary>
        /// StatusCallBack
        /// </summary>
        /// <param name="drStatus"></param>
        private void StatusCallBack(ref DRStatus drStatus)
        {
            // Only "DRConnectState" statuses with a listener and non-empty Parmas are parsed.
            // Every status is logged below either way.
            if (drStatus.Category == "DRConnectState")
            {
                if (DrCommandUpdateFmpStatusCallBack != null
                    && !string.IsNullOrEmpty(drStatus.Parmas))
                {
                    string ip = "";
                    string port = "";
                    string linkState = "";
                    string deviceName = "";

                    // Parmas must split into exactly five key=value pairs on '&'. Keys are not
                    // checked. Position 0 is the IP, 1 the device name, 2 the port and 4 the link
                    // state, and position 3 is ignored.
                    var allParams = drStatus.Parmas.Split('&');

                    if (allParams != null && allParams.Length == 5)
                    {
                        var ips = allParams[0].Split('=');
                        // A pair must split into exactly two parts, so a value that itself
                        // contains '=' is treated as missing.
                        if (ips != null && ips.Length == 2)
                        {
                            ip = ips[1];
                        }

                        var ports = allParams[2].Split('=');
                        if (ports != null && ports.Length == 2)
                        {
                            port = ports[1];
                        }

                        var linkStates = allParams[4].Split('=');
                        if (linkStates != null && linkStates.Length == 2)
                        {
                            linkState = linkStates[1];
                        }

                        var deviceNames = allParams[1].Split('=');
                        if (deviceNames != null && deviceNames.Length == 2)
                        {
                            deviceName = deviceNames[1];
                        }
                    }

                    // Example: "k0=A&k1=B&k2=C&k3=D&k4=2" gives ip A, device B, port C and link
                    // state 2, which is reported as linked. If any of the four fields is empty,
                    // nothing is reported.
                    if (!string.IsNullOrEmpty(ip) &&
                        !string.IsNullOrEmpty(port) &&
                        !string.IsNullOrEmpty(linkState) &&
                        !string.IsNullOrEmpty(deviceName))
                    {
                        // The argument order is IP, device name, port, then the linked flag, which
                        // is not the order the pairs appear in Parmas.
                        DrCommandUpdateFmpStatusCallBack(ip, deviceName, port, linkState == "2");
                    }
                }
            }

            LorviZa.Log.DRServerLog.LogInfo(string.Format("[StatusCallBack]   ID:{0}   DeviceID:{1}   Category:{2}   Parmas:{3}", drStatus.ID,
                                                                                                                        drStatus.DeviceID,
                                                                                                                        drStatus.Category,
                                                                                                                        drStatus.Parmas));
        }

        /// <summary>
        /// TransferCallBack
        /// </summary>
        /// <param name="drTransfer"></param>
        private void TransferCallBack(ref DRTransfer drTransfer)
        {
            LorviZa.Log.DRServerLog.LogInfo(string.Format("[TransferCallBack]   ID:{0}   Status:{1}   ContentDataIdx:{2}    DeviceID:{3}    Parmas:{4}", drTransfer.ID,
                                                                                                                        drTransfer.Status,
                                                                                                                        drTransfer.ContentDataIdx,
                                                                                                                        drTransfer.DeviceID,
                                                                                                                        drTransfer.Parmas));
        }

        /// <summary>
        /// ConnectStatusCallBack
        /// </summary>
        /// <param name="status"></param>
        private void ConnectStatusCallBack(ref int status)
        {
            // Only a status of 2 counts as connected. The flag is read later by
            // DRCommndCallBackTimeUITimerProcess, which raises DRServerConnectStatusCallBack when
            // it changes.
            DRServerConnectStatus = status == 2;

        }

        /// <summary>
        /// DRServer からデバイスリストを取得する（同期的）
        /// </summary>
        /// <param name="deviceCount">デバイスカウント</param>
        /// <param name="deviceParams">デバイスパラメータ</param>
        public void GetDeviceListFromDRServer(ref uint deviceCount, DeviceParam[] deviceParams)
        {
            // The service sets deviceCount and fills deviceParams. The logging loop then indexes
            // deviceParams up to deviceCount, so the array must have at least that many elements.
            cMSDeviceService.GetDeviceListFromDRServer(ref deviceCount, deviceParams);

            for (int i = 0; i < deviceCount; i++)
            {
                LorviZa.Log.DRServerLog.LogInfo(string.Format("[GetDeviceList]  Index:{0}   DeviceID:{1}   DeviceName:{2}     DeviceAddress:{3}", i,
                                                                                                       deviceParams[i].deviceID,
                                                                                                       deviceParams[i].nickName,
                                                                                                       deviceParams[i].gobalAddr));
            }
        }

        /// <summary>
        /// CMSのリストにサムネイル画像を追加
        /// </summary>
        /// <param name="contentId">ID</param>
        /// <param name="imageSource">画像</param>
        public void AddContentThumbnail(string contentId, ImageSource imageSource)
        {
            // Adds or overwrites, so the last image stored for an ID wins. This dictionary takes
            // no lock.
            if (!_contentThumbnailDic.ContainsKey(contentId))
            {
                _contentThumbnailDic.Add(contentId, imageSource);
            }
            else
            {
                _contentThumbnailDic[contentId] = imageSource;
            }           
        }

        /// <summary>
        /// CMSのリストからサムネイル画像を取得
        /// </summary>
        /// <param name="contentId">ID</param>
        public ImageSource GetContentThumbnail(string contentId)
        {
            // Returns null for an ID with no stored thumbnail.
            if (_contentThumbnailDic.ContainsKey(contentId))
            {
                var image = _contentThumbnailDic[contentId];

                return image;
            }

            return null;
        }

        /// <summary>
        /// サムネイルのコピーが必要となった場合、利用する
        /// </summary>     
        /// <param name="srcContentId">コピー元ID</param>
        /// <param name="targetContentId">コピー先ID</param>
        public void CopyContentThumbnail(string srcContentId, string targetContentId)
        {
            // If the source has no thumbnail, the target still gets an entry, set to null, and any
            // image it had before is replaced.
            ImageSource image = null;

            if (_contentThumbnailDic.ContainsKey(srcContentId))
            {
                image = _contentThumbnailDic[srcContentId];
            }            

            // The same ImageSource object is shared by both IDs rather than duplicated.
            if (_contentThumbnailDic.ContainsKey(targetContentId))
            {
                _contentThumbnailDic[targetContentId] = image;
            }
            else
            {
                _contentThumbnailDic.Add(targetContentId, image);
            }
          
        }

        /// <summary>
        /// サムネイルのを削除する
        /// </summary>     
        /// <param name="contentId">ID</param>
        public void DeleteContentThumbnail(string contentId)
        {
            // An unknown ID is ignored.
            if (_contentThumbnailDic.ContainsKey(contentId))
            {
                _contentThumbnailDic.Remove(contentId);
            }
        }

        /// <summary>
        /// CMSのリストにIIATimelineMediaContent情報を追加
        /// </summary>
        /// <param name="contentId">ID</param>
        /// <param name="iIATimelineMediaContent">IIATimelineMediaContent</param>
        public void AddIIATimelineMediaContent(string contentId, IIATimelineMediaContent iIATimelineMediaContent)
        {
            // Adds or overwrites, like the thumbnail map, and also takes no lock.
            if (!_iIATimelineMediaContentDic.ContainsKey(contentId))
            {
                _iIATimelineMediaContentDic.Add(contentId, iIATimelineMediaContent);
            }
            else
            {
                _iIATimelineMediaContentDic[contentId] = iIATimelineMediaContent;
            }
        }

        /// <summary>
        /// CMSのリストからIIATimelineMediaContent情報を取得
        /// </summary>
        /// <param name="contentId">ID</param>
        public IIATimelineMediaContent GetIIATimelineMediaContent(string contentId)
        {
            // Returns null for an ID with no stored timeline media.
            if (_iIATimelineMediaContentDic.ContainsKey(contentId))
            {
                return _iIATimelineMediaContentDic[contentId];
            }

            return null;
        }

        /// <summary>
        /// IIATimelineMediaContent情報のコピーが必要となった場合、利用する
        /// </summary>     
        /// <param name="srcContentId">コピー元ID</param>
        /// <param name="targetContentId">コピー先ID</param>
        public void CopyIIATimelineMediaContent(string srcContentId, string targetContentId)
        {
            // A missing source still writes a null entry for the target, replacing anything stored
            // there.
            IIATimelineMediaContent mediaContent = null;

            if (_iIATimelineMediaContentDic.ContainsKey(srcContentId))
            {
                mediaContent = _iIATimelineMediaContentDic[srcContentId];
            }

            if (_iIATimelineMediaContentDic.ContainsKey(targetContentId))
            {
                _iIATimelineMediaContentDic[targetContentId] = mediaContent;
            }
            else
            {
                _iIATimelineMediaContentDic.Add(targetContentId, mediaContent);
            }

        }

        /// <summary>
        /// IIATimelineMediaContent情報を削除する
        /// </summary>     
        /// <param name="contentId">ID</param>
        public void DeleteIIATimelineMediaContent(string contentId)
        {
            // An unknown ID is ignored.
            if (_iIATimelineMediaContentDic.ContainsKey(contentId))
            {
                _iIATimelineMediaContentDic.Remove(contentId);
            }
        }
    }
}
