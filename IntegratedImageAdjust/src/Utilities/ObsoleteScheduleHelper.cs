/*
 * Imports schedules kept in an older on-card folder layout into the CMS import lists. Playlist,
 * timetable and day/week XML files under a fixed SCHEDULE folder become PlayListContents,
 * TimeTableContents and ScheduleContents objects, and the media they reference become
 * MediaFileOverview entries. CreateScheduleObjectByObsoleteScheduleFiles resets the shared static
 * state, seeds the name indexes from the existing library and picks the directories that hold both
 * info and contents folders. For each directory it parses playlists, then timetables, then
 * schedules, and that order matters: timetables look up playlist ids, and schedules look up
 * timetable ids, in path dictionaries filled by the earlier step. Finally, media files used by
 * imported playlists are renamed on disk and their play items repointed, with all state kept in
 * static fields shared by every call.
 */
using IIAController.Controller;
using LorviZa.Controller;
using LorviZa.Model;
using SharpCompress.Common;
using SharpCompress.Readers;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using static LorviZa.Controller.CmsDataManager;

namespace LorviZa.Utilities
{
    public static class ObsoleteScheduleHelper
    {

        /// <summary>
        /// 获取到播放列表、时间表、天信息的目录
        /// </summary>
        private const string ObsoleteScheduleSubDir = "\\PRIVATE\\PANA_GRP\\PAVC\\DISPLAY\\SCHEDULE";
        /// <summary>
        /// 作为子目录及文件夹，最基本的存在
        /// </summary>
        private const string info = "info";
        /// <summary>
        /// 作为子目录及文件夹，最基本的存在
        /// </summary>
        private const string contents = "contents";
        /// <summary>
        /// Path.Combine with one argument returns it unchanged; these relative paths are later
        /// combined with each schedule directory, e.g. root "D:\S\A1" gives
        /// "D:\S\A1\info/playlist/", and Windows file APIs accept the mixed separators.
        /// </summary>
        private static string playlistRootPath = Path.Combine("info/playlist/");
        private static string scheduleRootPath = Path.Combine("info/schedule/");
        private static string timetableRootPath = Path.Combine("info/day/");
        private static List<string> weekNames = new List<string>()
        {
            "Monday","Tuesday","Wednesday","Thursday","Friday","Saturday","Sunday"
        };
        /// <summary>
        /// 存储playlist路径和播放列表id的键值对
        /// -----播放列表 路径(此路径已经处理为字符串统一状态):ContentsId
        /// </summary>
        private static Dictionary<String, String> tempPlayListContentsDic = new Dictionary<string, string>();
        /// <summary>
        /// 存储Timetable路径和时间表id的键值对
        /// -----时间表 路径(此路径已经处理为字符串统一状态):ContentsId
        /// </summary>
        private static Dictionary<string, string> tempTimetableContentsDic = new Dictionary<string, string>();
        /// <summary>
        /// 存储播放列表名称列表，防止生成重复的对象
        /// ---------播放列表 名称列表
        /// </summary>
        private static List<string> tempPlayListContentsNameIndex = new List<string>();
        /// <summary>
        /// 存储时间表名称列表，防止生成重复的对象
        /// ---------时间表 名称列表
        /// </summary>
        private static List<string> tempTimetableContentsNameIndex = new List<string>();
        /// <summary>
        /// 存储媒体名称列表，防止生成重复的对象,需要加媒体文件的后缀名
        /// </summary>
        private static List<string> tempMediaContentsNameIndex = new List<string>();
        /// <summary>
        /// Set from the last segment of the path passed to
        /// CreateScheduleObjectByObsoleteScheduleFiles and appended to every renamed media file by
        /// GetNewMediaFileName, so it must be set before the rename pass runs.
        /// </summary>
        private static string tarFileName = "";
        /// <summary>
        /// 获取此目录是旧档格式还是Tar格式
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static ObsoleteScheduleType GetObsoleteScheduleFileType(string path)
        {
            // The directory test runs first; any existing file is reported as Tar without its
            // contents being examined, and a path that exists as neither gives None.
            if (Directory.Exists(path))
            {

                return ObsoleteScheduleType.Directory;
            }

            if (File.Exists(path))
            {
                return ObsoleteScheduleType.Tar;
            }
            return ObsoleteScheduleType.None;
        }
        /// <summary>
        /// Reserves a playlist name that is unique within the index: an unused name is taken as is,
        /// otherwise the first free numbered suffix is used, e.g. with "Promo" and "Promo(1)"
        /// reserved, "Promo" yields "Promo(2)". Each returned name is added to the index, so
        /// repeated calls never return the same name twice.
        /// </summary>
        private static string GetPlayListName(string playListName)
        {
            if (!tempPlayListContentsNameIndex.Contains(playListName))
            {
                tempPlayListContentsNameIndex.Add(playListName);
                return playListName;
            }
            int count = 0;
            string newName = "";
            do
            {
                newName = playListName + "(" + (++count) + ")";
            }
            while (tempPlayListContentsNameIndex.Contains(newName));
            tempPlayListContentsNameIndex.Add(newName);
            return newName;
        }
        /// <summary>
        /// 获取不重复的媒体命名，会同时判断图片和视频对象，如果在集合中已经存在了，那么将会直接使用现有的命名
        /// </summary>
        /// <param name="mediaFileName"></param>
        /// <param name="mediaExtName"></param>
        /// <returns></returns>
        private static string GetMediaContentsName(string mediaFileName, string mediaExtName)
        {
            // The suffix goes before the extension, so a taken "clip.mp4" becomes "clip(1).mp4";
            // the index holds full names with extensions, seeded from the library's image and
            // video names.
            string newName = mediaFileName + mediaExtName;
            if (!tempMediaContentsNameIndex.Contains(newName))
            {
                tempMediaContentsNameIndex.Add(newName);
                return newName;
            }
            int count = 0;
            do
            {
                newName = mediaFileName + "(" + (++count) + ")" + mediaExtName;
            }
            while (tempMediaContentsNameIndex.Contains(newName));
            tempMediaContentsNameIndex.Add(newName);
            return newName;
        }
        /// <summary>
        /// Same reservation scheme as GetPlayListName over the timetable name index, e.g. "Weekday"
        /// already present yields "Weekday(1)".
        /// </summary>
        private static string GetTimeTableName(string timeTableName)
        {
            if (!tempTimetableContentsNameIndex.Contains(timeTableName))
            {
                tempTimetableContentsNameIndex.Add(timeTableName);
                return timeTableName;
            }
            int count = 0;
            string newName = "";
            do
            {
                newName = timeTableName + "(" + (++count) + ")";
            }
            while (tempTimetableContentsNameIndex.Contains(newName));
            tempTimetableContentsNameIndex.Add(newName);
            return newName;
        }
        /// <summary>
        /// 通过播放列表的路径查找播放列表的Id
        /// </summary>
        /// <param name="path">播放列表的路径</param>
        /// <returns></returns>
        private static string FindPlaylistContentsIdByPlaylistPath(string path)
        {
            // Keys are separator-stripped paths from UnityPathFormat, so callers must normalise
            // the same way; an unknown path gives an empty id rather than null.
            if (tempPlayListContentsDic.ContainsKey(path))
            {
                return tempPlayListContentsDic[path];
            }
            return "";
        }

        /// <summary>
        /// 通过时间表的路径查找时间表的Id
        /// </summary>
        /// <param name="path">时间表的路径</param>
        /// <returns></returns>
        private static string FindTimetableContentsIdByTimetablePath(string path)
        {
            // Keys stored by AnalyseTimetable are built from the timetable file name only, with
            // separators removed; an unknown key gives an empty id.
            if (tempTimetableContentsDic.ContainsKey(path))
            {
                return tempTimetableContentsDic[path];
            }
            return "";
        }
        /// <summary>
        /// 通过媒体路径来查找媒体的对象，防止已经存在的对象被_n化名
        /// </summary>
        /// <param name="path">媒体路径</param>
        /// <returns>媒体对象</returns>
        private static MediaFileOverview FindMediaFileOverview(string path)
        {

            // Library videos are checked first, then images, comparing separator-stripped paths; a
            // match yields a new overview carrying only the existing content id and type, which is
            // not added to the import list.
            List<VideoContents> videoContents = CmsDataManager.Default.VideoList;
            string tempSourcePath = UnityPathFormat(path);
            foreach (var item in videoContents)
            {
                string tempContentsPath = UnityPathFormat(item.ContentsPath);
                if (tempSourcePath.Equals(tempContentsPath))
                {
                    return new MediaFileOverview()
                    {
                        ContentId = item.ContentsId,
                        ContentType = ContentsTypes.Video
                    };
                }
            }
            List<ImageContents> imageContents = CmsDataManager.Default.ImageList;
            foreach (var item in imageContents)
            {
                string tempContentsPath = UnityPathFormat(item.ContentsPath);
                if (tempSourcePath.Equals(tempContentsPath))
                {
                    return new MediaFileOverview()
                    {
                        ContentId = item.ContentsId,
                        ContentType = ContentsTypes.Image
                    };
                }
            }
            // Entries created earlier in this import are compared by raw path, so a play item
            // shares an earlier overview and its content id only when the path strings match
            // exactly.
            List<MediaFileOverview> mediaFileOverviews = CmsDataManager.Default.ImportMediaFileOverviewList;
            for (int i = 0; i < mediaFileOverviews.Count; i++)
            {
                if (mediaFileOverviews[i].ContentsPath.Equals(path))
                {
                    return mediaFileOverviews[i];
                }
            }
            // Null tells AnalysePlaylist to create a new import entry for this media.
            return null;
        }

        /// <summary>
        /// 在播放列表和时间表处理的过程中，路径会拥有  / 或者  \  的状态，需要将路径的状态统一。
        /// 例：播放列表的路径为A:\test,而时间表中指向播放列表的路径为A:\test/
        /// 此时将会导致时间表找不到播放列表。
        /// </summary>
        /// <param name="path">目录的路径</param>
        /// <returns></returns>
        private static string UnityPathFormat(string path)
        {
            // Separators are removed, not swapped: "A:\test" and "A:\test/" both become "A:test",
            // so the result is only a lookup key and never a usable path.
            path = path.Replace("\\", "");
            path = path.Replace("/", "");
            return path;
        }
        /// <summary>
        /// 解析播放列表
        /// </summary>
        /// <param name="rootpath"></param>
        private static void AnalysePlaylist(string rootpath)
        {
            //播放列表xml的路径 
            string playlistInfoPath = Path.Combine(rootpath, playlistRootPath);
            // A directory without info/playlist simply contributes no playlists.
            if (!Directory.Exists(playlistInfoPath))
            {
                return;
            }
            // Each file in the folder is treated as one playlist XML; a file that fails to read or
            // load is skipped by the outer catch without logging.
            string[] childFiles = Directory.GetFiles(playlistInfoPath);
            for (int j = 0; j < childFiles.Length; j++)
            {
                if (File.Exists(childFiles[j]))
                {
                    try
                    {
                        string innerText = File.ReadAllText(childFiles[j]);

                        var xmldoc = new XmlDocument();
                        xmldoc.LoadXml(innerText);
                        XmlElement xmlroot = xmldoc.DocumentElement;

                        // Only InvalidOperationException is logged here; other errors, such as a
                        // bad date or duration or a non-element child failing the XmlElement cast,
                        // fall through to the outer catch and the playlist is dropped silently.
                        try
                        {
                            if (xmlroot == null)
                            {
                                throw new InvalidOperationException("ObsoleteScheduleHelper.cs AnalysePlaylist rootElement is null");
                            }
                            var version = xmlroot.GetAttribute("version").ToString();

                            XmlNodeList nodes = null;

                            //先创建一个播放列表对象
                            var playlistobject = new PlayListContents()
                            {
                                ContentsType = ContentsTypes.PlayList,
                                ContentsId = CmsFactory.Defalut.GenerateObjectId(),
                                VersionId = Guid.NewGuid().ToString()
                            };
                            // The full path, stripped of separators, becomes the key that
                            // AnalyseTimetable later rebuilds from its item_info text to find this
                            // playlist's id.
                            childFiles[j] = Path.GetFullPath(childFiles[j]);
                            string tempPath = UnityPathFormat(childFiles[j]);
                            //将播放列表的路径先保存，因为有些在播放列表后面解析出来的schedule信息会需要
                            if (!tempPlayListContentsDic.ContainsKey(tempPath))
                            {
                                // Only the first playlist for a key is kept. The id here and the
                                // name reserved next are registered before the body is parsed, so
                                // they remain even if parsing later throws and the playlist is
                                // never added.
                                tempPlayListContentsDic.Add(tempPath, playlistobject.ContentsId);
                            }

                            // The name comes from the file name without extension, made unique
                            // against existing and already imported playlists.
                            playlistobject.ContentsName = GetPlayListName(Path.GetFileNameWithoutExtension(childFiles[j]));

                            foreach (XmlElement xmldom in xmlroot.ChildNodes)
                            {
                                if (xmldom.Name == "update_datetime")
                                {
                                    // DateTime.Parse uses the current culture, so text it cannot
                                    // read throws and the outer catch drops the playlist.
                                    playlistobject.UpdateDateTime = DateTime.Parse(xmldom.InnerText);
                                }
                                else if (xmldom.Name == "item_list")
                                {
                                    nodes = xmldom.ChildNodes;
                                }
                            }
                            // A playlist with no item_list is still imported, with no items.
                            if (nodes == null)
                            {
                                //没有item_list节点，没有播放表的列表
                                CmsDataManager.Default.ImportPlayListContentsList.Add(playlistobject);
                                continue;
                            }
                            // Running total of durations: each item starts at the sum of the
                            // durations before it, e.g. durations 10 and 20 give start times 0, 10
                            // and 30 for three items.
                            double playTime = 0;
                            foreach (XmlElement item in nodes)
                            {
                                var playItemInfo = new PlayItemInformation();
                                playItemInfo.ContentsId = CmsFactory.Defalut.GenerateObjectId();
                                // Set before this item's duration is read, so an item with no
                                // duration element adds nothing to later start times.
                                playItemInfo.PlayBackStaTime = (long)playTime;
                                playItemInfo.PlaylistId = playlistobject.ContentsId;

                                var itemtype = item.GetAttribute("type").ToString();
                                bool outsideRoot = false;
                                foreach (XmlElement itemdom in item.ChildNodes)
                                {
                                    if (itemdom.Name == "item_info")
                                    {
                                        // Drops the first seven and last five characters of the
                                        // text, then a leading slash, leaving a path relative to
                                        // the schedule directory; text too short for these cuts
                                        // throws, and the outer catch drops the whole playlist.
                                        var filepath = itemdom.InnerText.Remove(0, 7);
                                        filepath = filepath.Remove(filepath.Length - 5);
                                        if (filepath.StartsWith("/"))
                                        {
                                            filepath = filepath.Substring(1);
                                        }
                                        // Path.Combine keeps only filepath if it is rooted, and
                                        // ProcessPath turns its forward slashes into backslashes.
                                        string sourcePath = ProcessPath(Path.Combine(rootpath, filepath));
                                        // Items resolving outside the schedule directory, e.g.
                                        // through ".." segments, are dropped along with all their
                                        // other fields.
                                        if (!IsPathUnderRoot(rootpath, sourcePath))
                                        {
                                            outsideRoot = true;
                                            break;
                                        }
                                        playItemInfo.SourcePath = sourcePath;
                                        playItemInfo.ContentsName = Path.GetFileName(playItemInfo.SourcePath);
                                        //通过路径查找数据
                                        MediaFileOverview mediaFileOverview = FindMediaFileOverview(playItemInfo.SourcePath);
                                        //判断的方式是先通过路径来查找是否又现有的对象，在通过媒体的Id来判断媒体是否已经在集合中
                                        if (mediaFileOverview == null)
                                        {
                                            // Unknown media gets a new import entry with a unique
                                            // display name that includes the extension and a size
                                            // read from disk.
                                            mediaFileOverview = new MediaFileOverview();
                                            mediaFileOverview.ContentId = CmsFactory.Defalut.GenerateObjectId();
                                            mediaFileOverview.ContentsPath = playItemInfo.SourcePath;
                                            string mediaFileName = Path.GetFileNameWithoutExtension(mediaFileOverview.ContentsPath);
                                            string mediaExtName = Path.GetExtension(mediaFileOverview.ContentsPath);
                                            mediaFileOverview.Name = GetMediaContentsName(mediaFileName, mediaExtName);
                                            mediaFileOverview.FileSize = MediaFileHelper.GetMediaFileSize(mediaFileOverview.ContentsPath);
                                            CmsDataManager.Default.ImportMediaFileOverviewList.Add(mediaFileOverview);
                                        }
                                        playItemInfo.MediaId = mediaFileOverview.ContentId;
                                        playItemInfo.FileSize = mediaFileOverview.FileSize;

                                    }
                                    else if (itemdom.Name == "duration")
                                    {
                                        // Whole seconds of the TimeSpan text, e.g. "00:01:30"
                                        // gives 90; values above 36000 seconds, which is ten
                                        // hours, are capped.
                                        playItemInfo.Duration = (long)TimeSpan.Parse(itemdom.InnerText).TotalSeconds;
                                        if (playItemInfo.Duration > 36000)
                                        {
                                            playItemInfo.Duration = 36000;
                                        }
                                        //累加播放时长，作为下一个播放项的开始时间
                                        playTime += playItemInfo.Duration;
                                    }
                                }
                                // The break above left the child loop early, so the item is
                                // discarded rather than added half-filled.
                                if (outsideRoot)
                                {
                                    continue;
                                }
                                playlistobject.PlayItemList.Add(playItemInfo);
                            }

                            CmsDataManager.Default.ImportPlayListContentsList.Add(playlistobject);


                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }
                    }
                    catch (Exception e)
                    {

                    }
                }
            }


        }
        /// <summary>
        /// 将节目表的路径的斜杠全部换成\，方法暂时用在播放列表和日期的处理中。
        /// </summary>
        /// <param name="path">需要调节的路径</param>
        /// <returns></returns>
        private static string ProcessPath(string path)
        {
            // Only forward slashes are replaced, e.g. "D:\S\A1\contents/clip.mp4" becomes
            // "D:\S\A1\contents\clip.mp4".
            string tempPath = path;
            if (tempPath.Contains("/"))
            {
                tempPath = tempPath.Replace("/", "\\");
            }
            return tempPath;
        }
        /// <summary>
        /// Both paths are resolved with GetFullPath, so ".." segments collapse before comparison.
        /// The separator appended to the root keeps a sibling such as "D:\S\A10\x" from passing for
        /// root "D:\S\A1", and case is ignored.
        /// </summary>
        private static bool IsPathUnderRoot(string rootpath, string path)
        {
            string root = Path.GetFullPath(rootpath);
            if (!Path.EndsInDirectorySeparator(root))
            {
                root += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// 解析时间表数据
        /// </summary>
        /// <param name="rootpath"></param>
        private static void AnalyseTimetable(string rootpath)
        {
            //时间表文件
            string timetableinfoPath = Path.Combine(rootpath, timetableRootPath);
            // Without an info/day folder, no timetables come from this directory.
            if (!Directory.Exists(timetableinfoPath))
            {
                return;
            }
            string[] childFiles = Directory.GetFiles(timetableinfoPath);
            for (int j = 0; j < childFiles.Length; j++)
            {
                if (File.Exists(childFiles[j]))
                {
                    try
                    {
                        string innerText = File.ReadAllText(childFiles[j]);
                        var xmldoc = new XmlDocument();
                        xmldoc.LoadXml(innerText);
                        XmlElement xmlroot = xmldoc.DocumentElement;
                        try
                        {
                            if (xmlroot == null)
                            {
                                throw new InvalidOperationException("ObsoleteScheduleHelper.cs AnalyseTimetable rootElement is null");
                            }
                            var version = xmlroot.GetAttribute("version").ToString();
                            XmlNodeList nodes = null;
                            //先创建一个时间表对象
                            var timetableobject = new TimeTableContents()
                            {
                                ContentsType = ContentsTypes.TimeTable,
                                ContentsId = CmsFactory.Defalut.GenerateObjectId()
                            };
                            // Unlike playlists, only the file name is kept, so the key is e.g.
                            // "mon.xml", and timetables with the same file name in different
                            // schedule directories share the first one's id.
                            childFiles[j] = Path.GetFileName(childFiles[j]);
                            string tempPath = UnityPathFormat(childFiles[j]);
                            //将时间表的路径先保存，因为有些在时间表后面解析出来的schedule信息会需要
                            if (!tempTimetableContentsDic.ContainsKey(tempPath))
                            {
                                tempTimetableContentsDic.Add(tempPath, timetableobject.ContentsId);
                            }

                            // The display name comes from the file name without extension and is
                            // made unique in the same way as playlist names.
                            timetableobject.ContentsName = GetTimeTableName(Path.GetFileNameWithoutExtension(childFiles[j]));
                            foreach (XmlElement xmlelement in xmlroot.ChildNodes)
                            {
                                if (xmlelement.Name == "update_datetime")
                                {
                                    timetableobject.UpdateDateTime = DateTime.Parse(xmlelement.InnerText);
                                }
                                else if (xmlelement.Name == "item_list")
                                {
                                    nodes = xmlelement.ChildNodes;
                                }
                            }
                            // A timetable with no item_list is imported empty.
                            if (nodes == null)
                            {
                                //没有item_list节点，没有时间表的列表
                                CmsDataManager.Default.ImportTimeTableContentsList.Add(timetableobject);
                                continue;
                            }
                            foreach (XmlElement item in nodes)
                            {
                                string type = item.GetAttribute("type").ToString();
                                // Only entries of type "list" become playlist slots; any other
                                // type is ignored.
                                if ("list".Equals(type))
                                {//播放表
                                    var playListInfo = new PlayListInformation();
                                    playListInfo.ContentsType = ContentsTypes.PlayListInfo;
                                    playListInfo.ContentsId = CmsFactory.Defalut.GenerateObjectId();
                                    // Added before its fields are read; because it is a reference,
                                    // the later assignments still show in the timetable.
                                    timetableobject.PlayListInfoList.Add(playListInfo);
                                    foreach (XmlElement itemdom in item.ChildNodes)
                                    {
                                        if (itemdom.Name == "color")
                                        {
                                            continue;
                                        }
                                        else if (itemdom.Name == "item_info")
                                        {
                                            // A leading copy of this directory's own name is cut,
                                            // the rest is resolved under the directory and
                                            // stripped of separators to match AnalysePlaylist
                                            // keys, e.g. root "D:\S\A1" with text
                                            // "A1/info/playlist/p1.xml" gives key
                                            // "D:SA1infoplaylistp1.xml".
                                            string tempname = new DirectoryInfo(rootpath).Name;
                                            string itemPath = itemdom.InnerText;
                                            if (itemPath.StartsWith(tempname))
                                            {
                                                itemPath = itemPath.Remove(0, tempname.Length);
                                            }
                                            string entryName = Path.GetFileNameWithoutExtension(itemPath);
                                            string tempSourcePath = Path.GetFullPath(rootpath + "\\" + itemPath);
                                            tempSourcePath = UnityPathFormat(tempSourcePath);
                                            // Stays an empty id when no playlist was parsed at
                                            // that path.
                                            playListInfo.PlayListContentId = FindPlaylistContentsIdByPlaylistPath(tempSourcePath);
                                            playListInfo.ContentsName = entryName;
                                        }
                                        else if (itemdom.Name == "start_time")
                                        {
                                            // Seconds of the TimeSpan text, capped at 86400, which
                                            // is 24 hours; end time and duration get the same cap.
                                            playListInfo.InTime = (long)TimeSpan.Parse(itemdom.InnerText).TotalSeconds;
                                            if (playListInfo.InTime > 24 * 3600)
                                            {
                                                playListInfo.InTime = 24 * 3600;
                                            }
                                        }
                                        else if (itemdom.Name == "end_time")
                                        {
                                            playListInfo.OutTime = (long)TimeSpan.Parse(itemdom.InnerText).TotalSeconds;
                                            if (playListInfo.OutTime > 24 * 3600)
                                            {
                                                playListInfo.OutTime = 24 * 3600;
                                            }
                                        }
                                        else if (itemdom.Name == "duration")
                                        {
                                            playListInfo.Duration = (long)TimeSpan.Parse(itemdom.InnerText).TotalSeconds;
                                            if (playListInfo.Duration > 24 * 3600)
                                            {
                                                playListInfo.Duration = 24 * 3600;
                                            }
                                        }
                                    }

                                }

                            }
                            CmsDataManager.Default.ImportTimeTableContentsList.Add(timetableobject);
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }
                    }
                    catch (Exception e)
                    {

                    }
                }
            }
        }
        /// <summary>
        /// 解析天信息以及周信息
        /// </summary>
        /// <param name="rootpath"></param>
        private static void AnalyseSchedule(string rootpath)
        {
            //schedule文件
            string scheduleinfoPath = Path.Combine(rootpath, scheduleRootPath);
            if (!Directory.Exists(scheduleinfoPath))
            {
                return;
            }
            string[] childFiles = Directory.GetFiles(scheduleinfoPath);
            // An empty folder adds no ScheduleContents at all.
            if (childFiles == null || childFiles.Length == 0)
            {
                return;
            }
            //先创建schedule对象
            var scheduleobject = new ScheduleContents()
            {
                ContentsType = ContentsTypes.Schedule
            };
            // One ScheduleContents collects a DayInfoContents per file in this directory and is
            // added after the loop, even if every file failed.
            for (int j = 0; j < childFiles.Length; j++)
            {
                if (File.Exists(childFiles[j]))
                {
                    try
                    {
                        string innerText = File.ReadAllText(childFiles[j]);
                        var xmldoc = new XmlDocument();
                        xmldoc.LoadXml(innerText);
                        XmlElement xmlroot = xmldoc.DocumentElement;
                        // Created per file and added only if the file's body is read without
                        // throwing.
                        var dayInfo = new DayInfoContents()
                        {
                            ContentsType = ContentsTypes.DayInfo
                        };
                        try
                        {
                            if (xmlroot == null)
                            {
                                throw new InvalidOperationException("App.xaml.cs OnStartup version is null");
                            }
                            // A root element named "weekday" marks a weekly entry; any other root
                            // name is read as a dated day entry.
                            if (xmlroot.Name.Equals("weekday"))
                            {//周信息
                                string fileName = Path.GetFileNameWithoutExtension(childFiles[j]);
                                dayInfo.IsWeek = true;
                                foreach (XmlElement xmlelement in xmlroot.ChildNodes)
                                {
                                    if (xmlelement.Name == "id")
                                    {
                                        var version = xmlelement.InnerText;
                                    }
                                    else if (xmlelement.Name == "item_info")
                                    {
                                        // Uses the same prefix cut and separator-stripped full
                                        // path as the playlist lookup in AnalyseTimetable; an
                                        // unmatched key leaves TimeTableId empty.
                                        string tempname = new DirectoryInfo(rootpath).Name;
                                        string tempPath = xmlelement.InnerText;
                                        if (tempPath.StartsWith(tempname))
                                        {
                                            tempPath = tempPath.Remove(0, tempname.Length);
                                        }
                                        string tempSourcePath = Path.GetFullPath(rootpath + "\\" + tempPath);
                                        tempSourcePath = UnityPathFormat(tempSourcePath);
                                        dayInfo.TimeTableId = FindTimetableContentsIdByTimetablePath(tempSourcePath);
                                    }
                                }

                            }
                            else
                            {//天信息
                                dayInfo.IsWeek = false;
                                foreach (XmlElement xmlelement in xmlroot.ChildNodes)
                                {
                                    if (xmlelement.Name == "day")
                                    {
                                        // Text DateTime.Parse cannot read throws FormatException,
                                        // which the outer catch swallows, so that day is skipped.
                                        dayInfo.DateTime = DateTime.Parse(xmlelement.InnerText);
                                    }
                                    else if (xmlelement.Name == "id")
                                    {
                                        var version = xmlelement.InnerText;
                                    }
                                    else if (xmlelement.Name == "item_info")
                                    {
                                        string tempSourcePath = Path.GetFullPath(rootpath + "\\" + xmlelement.InnerText);
                                        dayInfo.TimeTableId = FindTimetableContentsIdByTimetablePath(tempSourcePath);
                                    }
                                }
                            }
                            scheduleobject.DayInfoList.Add(dayInfo);
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }
                    }
                    catch (Exception e)
                    {

                    }
                }
            }
            CmsDataManager.Default.ImportScheduleContentsList.Add(scheduleobject);
        }

        /// <summary>
        /// 验证目录中是否拥有schedule目录
        /// </summary>
        /// <param name="path">存储介质目录路径</param>
        /// <returns>返回schedule目录的子目录集合，如果返回值为null
        /// 那么schedule可能不存在和非子目录中不存在schedule目录</returns>
        private static string[] VerificationObsoleteScheduleFiles(string path)
        {
            string[] childFiles = null;
            // For "D:\card" this gives "D:\card\PRIVATE\PANA_GRP\PAVC\DISPLAY\SCHEDULE".
            string schedulePath = path + ObsoleteScheduleSubDir;
            if (Directory.Exists(schedulePath))
            {
                // If the SCHEDULE folder itself has info and contents, it is the single directory
                // to parse and its subfolders are not searched.
                if (VerificationChildDirectory(schedulePath))
                {
                    childFiles = new string[] { schedulePath };
                    return childFiles;
                }
                // Otherwise, each direct subfolder with both info and contents is a schedule
                // directory, and deeper levels are not searched; no subfolders gives an empty
                // array, and a missing SCHEDULE folder gives null.
                childFiles = Directory.GetDirectories(schedulePath);
                if (childFiles == null || childFiles.Length == 0)
                {
                    return childFiles;
                }
                List<string> tempChildFiles = new List<string>();
                for (int i = 0; i < childFiles.Length; i++)
                {
                    bool result = VerificationChildDirectory(childFiles[i]);
                    if (result)
                    {
                        tempChildFiles.Add(childFiles[i]);
                    }
                }
                return tempChildFiles.ToArray();
            }
            return childFiles;
        }

        /// <summary>
        /// All three steps finish for one directory before the next starts; the path dictionaries
        /// are not cleared between directories, so later directories can find ids from earlier
        /// ones.
        /// </summary>
        private static void AnalyseScheduleFileChildDirectory(string[] childDirectory)
        {
            //先解析播放列表，在解析时间表
            for (int i = 0; i < childDirectory.Length; i++)
            {
                //解析播放列表   
                AnalysePlaylist(childDirectory[i]);
                //解析时间表
                AnalyseTimetable(childDirectory[i]);
                AnalyseSchedule(childDirectory[i]);
            }
        }


        /// <summary>
        /// 通过Tar文件来生成播放列表，时间表，天信息对象
        /// </summary>
        /// <param name="path"></param>
        public static void CreateScheduleObjectByObsoleteScheduleFiles(string path)
        {
            // Kept in a static field for GetNewMediaFileName during the rename pass; for
            // "D:\media\card" it is "card".
            tarFileName = Path.GetFileName(path);
            // Discards everything from any previous import, including the path dictionaries.
            CmsDataManager.Default.ImportTimeTableContentsList.Clear();
            CmsDataManager.Default.ImportPlayListContentsList.Clear();
            CmsDataManager.Default.ImportScheduleContentsList.Clear();
            CmsDataManager.Default.ImportMediaFileOverviewList.Clear();
            tempTimetableContentsNameIndex.Clear();
            tempPlayListContentsNameIndex.Clear();
            tempMediaContentsNameIndex.Clear();
            tempPlayListContentsDic.Clear();
            tempTimetableContentsDic.Clear();
            //存储播放列表名称列表，防止生成重复的名字
            foreach (var item in CmsDataManager.Default.PlayListList)
            {
                // Existing library names are seeded so imported playlists, timetables and media
                // get suffixed names instead of duplicates.
                tempPlayListContentsNameIndex.Add(item.ContentsName);
            }
            //存储时间表名称列表,防止生成重复的名字
            foreach (var item in CmsDataManager.Default.TimeTableList)
            {
                tempTimetableContentsNameIndex.Add(item.ContentsName);
            }
            //存储媒体名称列表，防止生成重复的媒体名字
            foreach (var item in CmsDataManager.Default.ImageList)
            {
                tempMediaContentsNameIndex.Add(item.ContentsName);
            }
            foreach (var item in CmsDataManager.Default.VideoList)
            {
                tempMediaContentsNameIndex.Add(item.ContentsName);
            }
            string[] childDirectory = VerificationObsoleteScheduleFiles(path);
            // Null or empty means no usable schedule directory; the rename pass then finds no
            // playlists and returns.
            if (childDirectory != null && childDirectory.Length != 0)
            {
                AnalyseScheduleFileChildDirectory(childDirectory);
            }
            //清除Index
            tempTimetableContentsNameIndex.Clear();
            tempPlayListContentsNameIndex.Clear();
            tempMediaContentsNameIndex.Clear();
            // Must run after parsing, because it moves files on disk and rewrites the SourcePath
            // of the imported play items.
            RenameMediaFileUpdatePlaylist();
        }

        /// <summary>
        /// 清除所有的生成的对象
        /// </summary>
        public static void Clear()
        {
            // Resets the same state as the start of an import, leaving the library lists alone;
            // files already renamed on disk stay renamed.
            CmsDataManager.Default.ImportTimeTableContentsList.Clear();
            CmsDataManager.Default.ImportPlayListContentsList.Clear();
            CmsDataManager.Default.ImportScheduleContentsList.Clear();
            CmsDataManager.Default.ImportMediaFileOverviewList.Clear();
            tempPlayListContentsDic.Clear();
            tempTimetableContentsDic.Clear();
            tempTimetableContentsNameIndex.Clear();
            tempPlayListContentsNameIndex.Clear();
            tempMediaContentsNameIndex.Clear();
        }



        //-----------工具方法-----------
        /// <summary>
        /// 查看子目录是否满足文件结构部分规则
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private static bool VerificationChildDirectory(string path)
        {
            // True only when both "info" and "contents" exist as subdirectories; files with those
            // names do not count.
            bool isInfo = false;
            bool isContents = false;
            if (Directory.Exists(Path.Combine(path, info)))
            {
                isInfo = true;
            }
            if (Directory.Exists(Path.Combine(path, contents)))
            {
                isContents = true;
            }
            if (isInfo && isContents)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 得到新的媒体文件的命名，防止命名冲突
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private static string GetNewMediaFileName(string path)
        {
            // Builds name_segment_tar without extension, where segment is the path part right
            // after "SCHEDULE", compared case-insensitively, or "0" if there is none. Example:
            // "D:\card\PRIVATE\PANA_GRP\PAVC\DISPLAY\SCHEDULE\A1\contents\clip.mp4" with
            // tarFileName "card" gives "clip_A1_card".
            string newFileName = "";
            string dayString = "0";
            string oldfileName = Path.GetFileNameWithoutExtension(path);
            string fileEXTName = Path.GetExtension(path);
            string[] array = path.Split('\\');
            if (array != null && array.Length != 0)
            {
                for (int i = 0; i < array.Length; i++)
                {
                    if (array[i].ToUpper().Equals("SCHEDULE") && i + 1 < array.Length)
                    {
                        dayString = array[i + 1];
                        break;
                    }
                }

                newFileName = oldfileName + "_" + dayString + "_" + tarFileName;
                // The 80-character cap counts the extension: for a total of 85, the original name
                // loses its last 5 characters. If the name is shorter than the excess, Substring
                // throws, the catch keeps the name unchanged, and the result can stay over 80.
                int length = (newFileName.Length) + (fileEXTName.Length);
                if (length > 80)
                {
                    int length2 = length - 80;
                    try
                    {
                        oldfileName = oldfileName.Substring(0, oldfileName.Length - length2);

                    }
                    catch (Exception ex)
                    {
                    }
                    newFileName = oldfileName + "_" + dayString + "_" + tarFileName;
                }
            }
            return newFileName;
        }
        /// <summary>
        /// Searches only the import list by content id, so media matched to existing library videos
        /// or images gives null and is left unrenamed.
        /// </summary>
        private static MediaFileOverview GetMediaFileOverviewList(string mediaid)
        {
            foreach (MediaFileOverview mediaFileOverview in CmsDataManager.Default.ImportMediaFileOverviewList)
            {
                if (mediaFileOverview.ContentId.Equals(mediaid))
                {
                    return mediaFileOverview;
                }
            }
            return null;
        }
        private static void RenameMediaFileUpdatePlaylist()
        {
            // Each play item gets a name from its own path, and the shared overview then decides
            // whether the file is actually moved.
            List<PlayListContents> contents = CmsDataManager.Default.ImportPlayListContentsList;
            if (contents == null || contents.Count <= 0)
            {
                return;
            }

            foreach (var playList in contents)
            {
                foreach (var playItem in playList.PlayItemList)
                {
                    string newFileName = GetNewMediaFileName(playItem.SourcePath);
                    if (newFileName != "")
                    {
                        string fpath = Path.GetDirectoryName(playItem.SourcePath);
                        string extName = Path.GetExtension(playItem.SourcePath);
                        if (fpath != null)
                        {
                            string newMediaPath = Path.Combine(fpath, newFileName + extName);
                            MediaFileOverview mediaFileOverview = GetMediaFileOverviewList(playItem.MediaId);
                            //改名的两个条件，presenter媒体overView集合中有媒体以及媒体的全名不等于要改的新名字字符串
                            if (mediaFileOverview != null && mediaFileOverview.Name != newFileName)
                            {
                                try
                                {
                                    // A file already at the target is deleted first so File.Move
                                    // can succeed. On the first pass the overview name still has
                                    // its extension, e.g. "clip.mp4" against "clip_A1_card", so
                                    // the two differ and the move runs.
                                    if (File.Exists(newMediaPath))
                                    {
                                        File.Delete(newMediaPath);
                                    }
                                    File.Move(playItem.SourcePath, newMediaPath);
                                }
                                catch (Exception e)
                                {
                                    //此处如果报错，那么name将会使用默认的名字，而path不会改变，所以播放表会正常解析。
                                    continue;
                                }
                                // Stored without extension, so a later item for the same media
                                // whose computed name matches skips the move.
                                mediaFileOverview.Name = newFileName;
                                mediaFileOverview.ContentsPath = newMediaPath;
                            }
                            // Runs for media in the import list even when the move was skipped, so
                            // items shared with an already renamed media pick up its new path.
                            if (mediaFileOverview != null)
                            {
                                // ContentsName gets the extension back, e.g. "clip_A1_card.mp4".
                                playItem.ContentsName = newFileName + extName;
                                playItem.SourcePath = newMediaPath;
                            }
                        }
                    }
                }

            }
        }

    }
}
