using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using IIA.WebApi.DataModel;
using IIAController.Controller;
using GarvoLio.Data;
using IIAService.Service;
using IIAService.ServiceModel;
using IIAWebApi.Constant;
using IIAWebApi.Interface;
using IIAWebApi.Model;
using IIAWebApi.ViewModel;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.SingletonModel;
using LorviZa.Utilities;
using LorviZa.ViewModels.CMS.Playlist;
using LorviZa.ViewModels.CMS.Schedule;
using static LorviZa.ViewModels.RegisterFmpViewModel;


namespace IIAWebApi.Service
{
    /// <summary>
    /// Stateless apart from its three injected dependencies; every lasting change goes to
    /// CmsDataManager.Default, to the remote store, or to a device controller, so two instances act
    /// on the same shared data.
    /// </summary>
    public class CMSService : ICMSSerivce
    {
        /// <summary>
        /// Gateway for every remote write: CreateToDB, UpdateToDB and DeleteToDB take a URL (plus a
        /// JSON body for create and update) and return a ResultModel whose State is compared with
        /// Created, Updated or Deleted. It also supplies the local IPv4 addresses used to search
        /// for devices.
        /// </summary>
        private readonly IHelper _helper;
        private readonly IConfiguration _config;
        /// <summary>
        /// Used only to read the firmware version of each device output found during media
        /// processor registration.
        /// </summary>
        private readonly IMediaProcService _mediaProcService;

        public CMSService(IHelper helper, IConfiguration config, IMediaProcService mediaProcService)
        {
            _helper = helper;
            _config = config;
            _mediaProcService = mediaProcService;
        }

        /// <summary>
        /// Registers a media file in three steps: probe the file, create the in-memory content
        /// object, then post a content row for projectId. The response carries the new id, name,
        /// type, size and path. If the remote post does not return Created, the in-memory content
        /// is removed again so that neither store keeps it alone.
        /// </summary>
        public async Task<ResultModel<ContentDetailViewModel>> CreateContent(int projectId, string path)
        {
            ResultModel<ContentDetailViewModel> result = new ResultModel<ContentDetailViewModel> { };

            // The probe must report ErrorCode.None before anything is registered, so a file with
            // unreadable codec data returns here with no memory or remote change.
            IIATimelineMediaContent iIATimelineMedia = TimelineService.Instance.CreateMediaContent(path);
            if (MediaFileHelper.GetMediaError(iIATimelineMedia, path) != ErrorCode.None)
            {
                result.State = CustomizedStatusCode.InternalServerError;
                result.Message = "Media file codec information is wrong.";
                return result;
            }

            // CreateContentsToSys catches its own exceptions and returns an empty model, so a null
            // Model is the only failure signal it gives.
            ContentMermoryViewModel sysResult = CreateContentsToSys(iIATimelineMedia, path);
            if (sysResult.Model == null)
            {
                result.State = CustomizedStatusCode.InternalServerError;
                result.Message = "crate conents to system error";
                return result;
            }


            // Any content type other than Image is sent as "movie", so a Video maps to "movie" and
            // an Image to "still_image"; the response below repeats the same mapping.
            ContentsDataModel param = new ContentsDataModel
            {
                contentId = sysResult.Model.ContentId,
                contentName = sysResult.Model.MediaName,
                contentType = sysResult.Model.ContentType == ContentsTypes.Image ? "still_image" : "movie",
                contentPath = sysResult.Model.ContentPath,
                insertUserId = "VSS",
               
            };
            // Only videos get a duration, taken as a whole-second count from VideoContents; image
            // rows leave contentDuration unset.
            if (sysResult.Model.ContentType == ContentsTypes.Video)
            {
                param.contentDuration = sysResult.VideoContents.Duration.ToString();
            }

            string url = UriConstant.CmsContentUrl + "?projectId=" + projectId.ToString();
            string writejson = JsonConvert.SerializeObject(param);
            var dbresult = await _helper.CreateToDB(url, writejson);
            // Only Created counts as success; any other state, including another 2xx-like code,
            // takes the rollback branch.
            if (dbresult.State == CustomizedStatusCode.Created)
            {
                result.State = CustomizedStatusCode.Created;
                result.Data = new ContentDetailViewModel
                {
                    id = sysResult.Model.ContentId,
                    name = sysResult.Model.MediaName,
                    type = sysResult.Model.ContentType == ContentsTypes.Image ? "still_image" : "movie",
                    fileSize = sysResult.Model.FileSize,
                    path = sysResult.Model.ContentPath,

                };
            }
            else
            {
                // The remote state and message are passed back unchanged, and the content is
                // deleted from memory only when it can still be found by its id.
                result.State = dbresult.State;
                result.Message = dbresult.Message;
                BaseContents MediContents = CmsDataManager.Default.GetContents(sysResult.Model.ContentId);
                if (MediContents != null)
                {
                    CmsDataManager.Default.DeleteContents(sysResult.Model.ContentId);
                }
            }

            return result;

        }

        /// <summary>
        /// Renames one content item: the cached object is renamed first, then the remote row for
        /// projectId is updated with the new name. A failing remote update still leaves the
        /// in-memory name changed, and any thrown exception becomes an InternalServerError carrying
        /// its message.
        /// </summary>
        public async Task<ResultModel> UpdateContent(string content_id, int projectId, UpdateContentViewModel data)
        {
            ResultModel result = new ResultModel { };

            try
            {
                // Looks the id up across all content kinds in CmsDataManager, so an id that
                // belongs to a playlist or other kind also passes this check.
                BaseContents Contents = GetContentsDetial(content_id);
                if (Contents == null)
                {
                    result.State = CustomizedStatusCode.InternalServerError;
                    result.Message = "content is not found.";
                    return result;
                }

                Contents.ContentsName = data.contentName;

                UpdateContentsDataModel param = new UpdateContentsDataModel
                {                   
                    contentName =data.contentName,
                    updateUserId = "VSS",
                };

                string url = UriConstant.CmsContentUrl + "/" + content_id + "?projectId=" + projectId.ToString();
                string writejson = JsonConvert.SerializeObject(param);
                var dbresult = await _helper.UpdateToDB(url, writejson);
                // Any state other than Updated is reported as InternalServerError, with the remote
                // message kept for the caller.
                if (dbresult.State == CustomizedStatusCode.Updated)
                {
                    result.State = CustomizedStatusCode.Updated;
                    result.Message = "content was updated.";
                    return result;
                }
                else
                {

                    result.State = CustomizedStatusCode.InternalServerError;
                    result.Message = dbresult.Message;

                }



            }
            catch (Exception ex)
            {
                // Exceptions from the lookup or the remote call end up here, and their message is
                // what the client sees.
                result.State = CustomizedStatusCode.InternalServerError;
                result.Message = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Deletes one content item: first strips its references from the cached playlists, then
        /// removes it from memory and finally deletes the remote row for projectId. A missing id
        /// gives "content is not found." and a remote failure gives InternalServerError with the
        /// remote message.
        /// </summary>
        public async Task<ResultModel> DeleteContent(string content_id, int projectId)
        {
            ResultModel result = new ResultModel { };

            try
            {

                BaseContents Contents = GetContentsDetial(content_id);
                if (Contents != null)
                {
                    bool isUse = false;
                    List<PlayListViewModel> playLists = new List<PlayListViewModel>();
                    // For each playlist the inner loop removes the first play item whose MediaId
                    // equals the id and then breaks, because changing a List while foreach
                    // enumerates it makes the next step throw. A playlist holding the same content
                    // twice therefore loses one reference per call.
                    foreach (PlayListContents item in CmsDataManager.Default.PlayListList)
                    {
                        foreach (var playListitem in item.PlayItemList)
                        {
                            if (playListitem.MediaId == content_id)
                            {
                                item.PlayItemList.Remove(playListitem);
                                break;
                            }
                        }
                    }
                    if (isUse)
                    {
                        result.State = CustomizedStatusCode.InternalServerError;
                        result.Message = "content in use.";
                        return result;
                    }

                    // The in-memory delete happens before the remote call, so a failed remote
                    // delete still leaves the content gone from memory.
                    CmsDataManager.Default.DeleteContents(content_id);

                    string url = UriConstant.CmsContentUrl + "/" + content_id + "?projectId=" + projectId.ToString();

                    var dbresult = await _helper.DeleteToDB(url);
                    if (dbresult.State == CustomizedStatusCode.Deleted)
                    {
                        result.State = CustomizedStatusCode.Deleted;
                        result.Message = "content was Deleted.";
                        return result;
                    }
                    else
                    {

                        result.State = CustomizedStatusCode.InternalServerError;
                        result.Message = dbresult.Message;

                    }

                    return result;
                }

                // Reached only when the lookup returned null; the success and remote-failure paths
                // have already returned.
                result.State = CustomizedStatusCode.InternalServerError;
                result.Message = "content is not found.";




            }
            catch (Exception ex)
            {
                result.State = CustomizedStatusCode.InternalServerError;
                result.Message = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Creates a playlist from a name, aspect ratio and ordered content items, writing the
        /// playlist row and then its content rows for data.projectId. It returns the playlist id,
        /// name, aspect ratio and the request's items on success. On failure it removes the
        /// in-memory playlist again.
        /// </summary>
        public async Task<ResultModel<PlayListViewModel>> CreatePlayList(GeneratePlayListViewModel data)
        {
            ResultModel<PlayListViewModel> result = new ResultModel<PlayListViewModel> { };
            // Failure is the default, so each early return below reports InternalServerError, and
            // Data is a non-null empty model in every case.
            result.State = CustomizedStatusCode.InternalServerError;
            result.Data = new PlayListViewModel { };
           

            if (string.IsNullOrEmpty(data.name))
            {
                result.Message = "name empty.";
                return result;
            }

            // Names must be unique among cached playlists; the comparison is an exact,
            // case-sensitive string match.
            if (GetPlayListsCount(data.name) > 0)
            {
                result.Message = "Play List exist";
                return result;
            }

            List<string> conenteIds = data.items.Select(se => se.contentId).ToList();

            // Every requested id must match a cached content. For example, [A, B] with both
            // present gives 2 matches for 2 ids and passes, while [A, A] matches only one cached
            // content (1 against 2) and is rejected. An empty item list is rejected as well.
            if (!conenteIds.Any() || CmsDataManager.Default.ContentsList.Count(mm => conenteIds.Contains(mm.ContentsId)) != conenteIds.Count)
            {
                result.Message = "Content not exist";
                return result;

            }



            // Builds the playlist in memory. An empty id in the returned model means an exception
            // occurred there, and no remote call is made.
            PlayListMermoryViewModel sysResult = CreatePlayListsToSys(data);


            if (!string.IsNullOrEmpty(sysResult.id))
            {
                // The parent playlist row goes first; its content rows reference playlistId and
                // are sent only after it is Created.
                PlayListsDataModel param = new PlayListsDataModel
                {
                    playlistId = sysResult.id,
                    playlistName = sysResult.name,
                    contentAspectRatio = sysResult.aspectRatio,
                    insertUserId = "VSS",
                   
                };

                string url = UriConstant.CmsPlayListUrl + "?projectId=" + data.projectId.ToString();
                string writejson = JsonConvert.SerializeObject(param);
                var dbresult = await _helper.CreateToDB(url, writejson);
                if (dbresult.State == CustomizedStatusCode.Created)
                {
                    if (sysResult.items.Any())
                    {
                        // All content rows go out as one JSON array in a single create call, each
                        // keeping the order and duration text from the request.
                        List<PlayListsContentsDataModel> playListsContentsDataModels = new List<PlayListsContentsDataModel> { };
                        foreach (PlayListItemViewModel item in sysResult.items)
                        {
                            playListsContentsDataModels.Add(new PlayListsContentsDataModel
                            {
                                contentId = item.contentId,
                                contentOrder = item.order,
                                duration = item.duration,
                                insertUserId = "VSS",
                                playlistId = sysResult.id,
                                updateUserId = "VSS",
                            });

                        }
                        url = UriConstant.CmsPlayListContentsUrl + "?projectId=" + data.projectId.ToString();
                        writejson = JsonConvert.SerializeObject(playListsContentsDataModels);
                        var playListcontentdbresult = await _helper.CreateToDB(url, writejson);
                        if (playListcontentdbresult.State == CustomizedStatusCode.Created)
                        {
                            result.State = CustomizedStatusCode.Created;
                        }
                    }
                    else
                    {
                        result.State = CustomizedStatusCode.Created;
                    }


                }
            }

            // The returned items are the request's own items, not the rebuilt play items, so their
            // order values are echoed as sent.
            if (result.State == CustomizedStatusCode.Created)
            {
                result.Data = new PlayListViewModel
                {
                    id = sysResult.id,
                    name = sysResult.name,
                    aspectRatio = sysResult.aspectRatio,
                    items = sysResult.items.Any() ? sysResult.items : new List<PlayListItemViewModel> { },
                };
            }
            else
            {
                // Only the in-memory playlist is removed here; no remote delete is issued for a
                // parent row that may already have been created.
                result.Message = "Play List create error";
                if (CmsDataManager.Default.GetContents(sysResult.id) is PlayListContents)
                {
                    CmsDataManager.Default.DeleteContents(sysResult.id);
                }
            }

            return result;

        }

        /// <summary>
        /// Deletes a playlist from memory and then its remote row for projectId. GetPlayListsDetial
        /// yields null for ids of other content kinds, so those report "Playlist is not found.".
        /// </summary>
        public async Task<ResultModel> DeletePlayLists(string playlist_id, int projectId)
        {
            ResultModel result = new ResultModel { };

            try
            {

                BaseContents Contents = GetPlayListsDetial(playlist_id);
                if (Contents != null)
                {
                    // Memory is cleared before the remote call, so a failed remote delete leaves
                    // the playlist gone from memory while the remote row remains.
                    CmsDataManager.Default.DeleteContents(playlist_id);

                    string url = UriConstant.CmsPlayListUrl + "/" + playlist_id + "?projectId=" + projectId.ToString();
                    var dbresult = await _helper.DeleteToDB(url);
                    if (dbresult.State == CustomizedStatusCode.Deleted)
                    {
                        result.State = CustomizedStatusCode.Deleted;
                        result.Message = "Playlist was Deleted.";
                        return result;
                    }
                    else
                    {

                        result.State = CustomizedStatusCode.InternalServerError;
                        result.Message = dbresult.Message;

                    }

                    return result;
                }

                result.State = CustomizedStatusCode.InternalServerError;
                result.Message = "Playlist is not found.";




            }
            catch (Exception ex)
            {
                result.State = CustomizedStatusCode.InternalServerError;
                result.Message = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Replaces a playlist's name and items. It validates like CreatePlayList, but without the
        /// unique-name check. It then rebuilds the cached playlist and runs three remote steps in
        /// order: update the parent row, delete all its content rows, then insert the new rows.
        /// Each step runs only when the previous one returned the expected state, so a failure part
        /// way leaves earlier steps applied.
        /// </summary>
        public async Task<ResultModel> UpdatePlayLists(string playlist_id, int projectId, UpdatePlayListViewModel data)
        {
            ResultModel result = new ResultModel { };
            // Failure is the default; only a completed insert of the new content rows switches
            // State to Updated.
            result.State = CustomizedStatusCode.InternalServerError;

           

            if (string.IsNullOrEmpty(data.name))
            {
                result.Message = "name empty.";
                return result;
            }

            List<string> conenteIds = data.items.Select(se => se.contentId).ToList();

            // Same existence rule as in CreatePlayList: duplicates or unknown ids make the match
            // count differ from the id count, and an empty list is rejected.
            if (!conenteIds.Any() || CmsDataManager.Default.ContentsList.Count(mm => conenteIds.Contains(mm.ContentsId)) != conenteIds.Count)
            {
                result.Message = "contents not exist";
                return result;

            }




            // The pattern match ensures the id names a playlist and not another content kind
            // before anything is changed.
            if (CmsDataManager.Default.GetContents(playlist_id) is PlayListContents)
            {
                // The cached playlist's name, version id and items are rewritten here, before any
                // remote call, and stay rewritten even if a later remote step fails.
                PlayListMermoryViewModel sysResult = UpdatePlayListToSys(playlist_id, data);

                UpdatePlayListsDataModel updatePlayListsDataModel = new UpdatePlayListsDataModel
                {
                    playlistName = data.name,
                    updateUserId = "VSS",
                };

                string url = UriConstant.CmsPlayListUrl + "/" + playlist_id + "?projectId=" + data.projectId.ToString();

                var playListdbresult = await _helper.UpdateToDB(url, JsonConvert.SerializeObject(updatePlayListsDataModel));
                if (playListdbresult.State == CustomizedStatusCode.Updated)
                {
                    // All existing content rows of the playlist are deleted so that the insert
                    // below fully replaces them.
                    url = UriConstant.CmsPlayListContentsUrl + "/" + playlist_id + "?projectId=" + data.projectId.ToString();
                    var playListcontentsdeletedbresult = await _helper.DeleteToDB(url);
                    if (playListcontentsdeletedbresult.State == CustomizedStatusCode.Deleted)
                    {
                        url = UriConstant.CmsPlayListContentsUrl ?? "";
                        List<PlayListsContentsDataModel> playListsContentsDataModels = new List<PlayListsContentsDataModel> { };
                        // Rows are built from the request items in request order, with each item's
                        // own order value, not from the sorted in-memory items.
                        foreach (PlayListItemViewModel item in data.items)
                        {
                            playListsContentsDataModels.Add(new PlayListsContentsDataModel
                            {
                                contentId = item.contentId,
                                contentOrder = item.order,
                                duration = item.duration,
                                insertUserId = "VSS",
                                playlistId = playlist_id,
                                updateUserId = "VSS",
                            });

                        }
                        string writejson = JsonConvert.SerializeObject(playListsContentsDataModels);
                        var playListcontentsinsertdbresult = await _helper.CreateToDB(url, writejson);
                        if (playListcontentsinsertdbresult.State == CustomizedStatusCode.Created)
                        {
                            result.State = CustomizedStatusCode.Updated;
                            result.Message = "play List was updated.";
                        }
                        else
                        {
                            result.Message = "play List update error.";
                        }
                    }
                    else
                    {
                        result.Message = "play list update error.";
                    }
                }
                else
                {
                    result.Message = "play List update error.";
                }


            }
            else
            {
                result.Message = "play List is not found.";
            }

            return result;
        }

        /// <summary>
        /// Creates a time table from a name, tag colour and playlist entries, writing the time
        /// table row and then its playlist link rows. It returns the new id and name. When any
        /// remote step fails, it removes the in-memory time table and sends deletes for both remote
        /// rows.
        /// </summary>
        public async Task<ResultModel<TimeTableDetailViewModel>> CreateTimeTables([FromBody] GenerateTimeTableViewModel data)
        {
            ResultModel<TimeTableDetailViewModel> result = new ResultModel<TimeTableDetailViewModel> { };
            result.State = CustomizedStatusCode.InternalServerError;

            if (string.IsNullOrEmpty(data.name))
            {
                result.Message = "name empty.";
                return result;
            }

            // Passing an empty id selects the name-only lookup, so time table names are unique by
            // exact match.
            if (GetTimeTableDetial(data.name, "") != null)
            {
                result.Message = "timetable exist.";
                return result;
            }

            List<string> conenteIds = data.entries.Select(se => se.playlistId).ToList();

            // Each entry must name a cached playlist. The same playlist twice is rejected, because
            // the match count then differs from the entry count.
            if (!conenteIds.Any() || CmsDataManager.Default.PlayListList.Count(mm => conenteIds.Contains(mm.ContentsId)) != conenteIds.Count)
            {
                result.Message = "playlist not exist";
                return result;

            }





            // Builds the cached time table. A tagColor the colour converter cannot parse throws
            // from here, and with no try block the exception reaches the caller before any remote
            // call.
            TimeTableContents sysResult = CreateTimeTableToSys(data);


            // The tag colour is stored remotely as the request's text, while memory keeps its A,
            // R, G and B bytes.
            TimeTableDataModel timeTableDataModel = new TimeTableDataModel
            {
                timeTableId = sysResult.ContentsId,
                timeTableName = sysResult.ContentsName,
                tagColor = data.tagColor,
                insertUserId = "VSS",
                updateUserId = "VSS",
            };

            string url = UriConstant.CmsTimeTablesUrl ?? "";
            string writejson = JsonConvert.SerializeObject(timeTableDataModel);
            var dbresult = await _helper.CreateToDB(url, writejson);
            if (dbresult.State == CustomizedStatusCode.Created)
            {
                // PlayListInfoList receives one entry per request entry, so this is non-empty
                // whenever data.entries was.
                if (sysResult.PlayListInfoList.Any())
                {
                    url = UriConstant.CmsTimeTablesPlayListLinkUrl ?? "";
                    List<TimeTablePlayListLinkDataModel> timeTablePlayListLinkDataModels = new List<TimeTablePlayListLinkDataModel> { };
                    // Link rows carry the raw start and end strings and the repeat flag from the
                    // request, while memory keeps the same times as seconds.
                    foreach (var item in data.entries)
                    {
                        timeTablePlayListLinkDataModels.Add(new TimeTablePlayListLinkDataModel
                        {
                            timeTableId = sysResult.ContentsId,
                            playListId = item.playlistId,
                            startTime = item.startTime,
                            endTime = item.endTime,
                            insertUserId = "VSS",
                            updateUserId = "VSS",
                            repeat = item.repeat,
                        });
                    }

                    writejson = JsonConvert.SerializeObject(timeTablePlayListLinkDataModels);
                    var timeTableLinkPlayListResult = await _helper.CreateToDB(url, writejson);
                    if (timeTableLinkPlayListResult.State == CustomizedStatusCode.Created)
                    {
                        result.State = CustomizedStatusCode.Created;
                    }

                }
                else
                {
                    result.State = CustomizedStatusCode.Created;
                }

            }

            // Reached when the parent insert failed or the link insert did not return Created. The
            // cached time table is removed and both remote deletes are sent with their results
            // ignored, so rollback is best effort.
            if (result.State != CustomizedStatusCode.Created)
            {
                result.State = IIAWebApi.Constant.CustomizedStatusCode.InternalServerError;
                result.Message = "time table create error";
                if (GetTimeTableDetial("", sysResult.ContentsId) != null)
                {
                    CmsDataManager.Default.DeleteContents(sysResult.ContentsId);
                }

                url = UriConstant.CmsTimeTablesUrl + "/" + sysResult.ContentsId;
                ResultModel playlistcontendeletedbresult = await _helper.DeleteToDB(url);
                url = UriConstant.CmsTimeTablesPlayListLinkUrl + "/" + sysResult.ContentsId;
                ResultModel timetablePlayListLinkdeletedbresult = await _helper.DeleteToDB(url);
                return result;



            }

            result.State = CustomizedStatusCode.Created;
            result.Data = new TimeTableDetailViewModel
            {
                id = sysResult.ContentsId,
                name = sysResult.ContentsName
            };

            return result;






        }

        /// <summary>
        /// Updates a time table's name, colour and playlist entries. The cached object is changed
        /// first. Then the parent row is updated, its link rows are deleted, and link rows are
        /// inserted again from the full in-memory entry list. A failing step leaves State as
        /// InternalServerError with an update-error message.
        /// </summary>
        public async Task<ResultModel> UpdateTimeTables(string timetable_id, [FromBody] GenerateTimeTableViewModel data)
        {
            ResultModel result = new ResultModel { };
            result.State = CustomizedStatusCode.InternalServerError;

            

            if (string.IsNullOrEmpty(data.name))
            {
                result.Message = "name empty.";
                return result;
            }

            List<string> conenteIds = data.entries.Select(se => se.playlistId).ToList();

            // Same playlist existence rule as in CreateTimeTables; an empty entry list is rejected
            // here.
            if (!conenteIds.Any() || CmsDataManager.Default.PlayListList.Count(mm => conenteIds.Contains(mm.ContentsId)) != conenteIds.Count)
            {
                result.Message = "playlist not exist";
                return result;

            }



            // The pattern match both finds the time table and ensures the id does not belong to
            // another content kind.
            if (CmsDataManager.Default.GetContents(timetable_id) is TimeTableContents timeTableContents)
            {

                // Mutates the cached time table in place before any remote call; an unparseable
                // tagColor throws from here to the caller.
                UpdateTimeTableToSys(timeTableContents, data, result);


                UpdateTimeTableDataModel timeTableDataModel = new UpdateTimeTableDataModel
                {
                    tagColor = data.tagColor,
                    timeTableName = data.name,                   
                    updateUserId = "VSS"
                };

                string url = UriConstant.CmsTimeTablesUrl + "/" + timetable_id;


                var timeTabledbresult = await _helper.UpdateToDB(url, JsonConvert.SerializeObject(timeTableDataModel));
                if (timeTabledbresult.State == CustomizedStatusCode.Updated)
                {
                    url = UriConstant.CmsTimeTablesPlayListLinkUrl + "/" + timetable_id;
                    var timeTablePlayListLinkdeletedbresult = await _helper.DeleteToDB(url);
                    if (timeTablePlayListLinkdeletedbresult.State == CustomizedStatusCode.Deleted)
                    {
                        url = UriConstant.CmsTimeTablesPlayListLinkUrl ?? "";
                        List<UpdateTimeTablePlayListLinkDataModel> UpdateTimeTablePlayListLinkDataModels = new List<UpdateTimeTablePlayListLinkDataModel>();
                        // Rows come from the whole in-memory list, so entries kept from earlier
                        // saves, for playlists not named in this request, are written again as
                        // well.
                        foreach (var item in timeTableContents.PlayListInfoList)
                        {
                            // Seconds are turned back into hh:mm:ss from the span's Hours, Minutes
                            // and Seconds parts. For example, 5400 gives "01:30:00". Hours is the
                            // 0–23 hour part of the span, not its total hours.
                            TimeSpan inTimeSpan = TimeSpan.FromSeconds(item.InTime);
                            string formattedInTime = $"{inTimeSpan.Hours:D2}:{inTimeSpan.Minutes:D2}:{inTimeSpan.Seconds:D2}";

                            TimeSpan outTimeSpan = TimeSpan.FromSeconds(item.OutTime);
                            string formattedOutTime = $"{outTimeSpan.Hours:D2}:{outTimeSpan.Minutes:D2}:{outTimeSpan.Seconds:D2}";


                            UpdateTimeTablePlayListLinkDataModels.Add(new UpdateTimeTablePlayListLinkDataModel
                            {
                                timeTableId = timetable_id,
                                playListId = item.PlayListContentId,
                                startTime = formattedInTime,
                                endTime = formattedOutTime,

                                updateUserId = "VSS"
                            });

                        }
                        url = UriConstant.CmsTimeTablesPlayListLinkUrl ?? "";
                        var writejson = JsonConvert.SerializeObject(UpdateTimeTablePlayListLinkDataModels);
                        var timetableplaylistlinkinsertdbresult = await _helper.CreateToDB(url, writejson);

                        if (timetableplaylistlinkinsertdbresult.State == CustomizedStatusCode.Created)
                        {

                            result.State = CustomizedStatusCode.Updated;
                            result.Message = "time table was updated.";
                        }
                        else
                        {
                            result.Message = "time table update error.";
                        }
                    }
                    else
                    {
                        result.Message = "time table update error.";
                    }
                }
                else
                {

                    result.Message = "time table update error.";
                }



            }
            else
            {
                result.Message = "time table is not found.";
            }

            return result;
        }

        /// <summary>
        /// Deletes a cached time table and then its remote row. The pattern match rejects ids of
        /// other content kinds with "time table is not found.". Memory is cleared before the remote
        /// call, so a failed remote delete leaves the item gone from memory.
        /// </summary>
        public async Task<ResultModel> DeleteTimeTables(string timetable_id)
        {
            ResultModel result = new ResultModel { };

            if (CmsDataManager.Default.GetContents(timetable_id) is TimeTableContents)
            {
                CmsDataManager.Default.DeleteContents(timetable_id);
                string url = UriConstant.CmsTimeTablesUrl + "/" + timetable_id;
                var dbresult = await _helper.DeleteToDB(url);
                if (dbresult.State != CustomizedStatusCode.Deleted)
                {
                    result.State = CustomizedStatusCode.InternalServerError;
                    result.Message = "time table error.";
                }
                else
                {
                    result.State = CustomizedStatusCode.Deleted;
                    result.Message = "time table was Deleted.";
                }
            }
            else
            {
                result.State = CustomizedStatusCode.InternalServerError;
                result.Message = "time table is not found.";
            }

            return result;
        }

        /// <summary>
        /// Same flow as DeleteTimeTables, but for schedules: the type check, the in-memory removal,
        /// then the remote delete of the schedule row.
        /// </summary>
        public async Task<ResultModel> DeleteSchedule(string schedule_id)
        {
            ResultModel result = new ResultModel { };

            if (CmsDataManager.Default.GetContents(schedule_id) is ScheduleContents scheduleContents)
            {
                CmsDataManager.Default.DeleteContents(schedule_id);

                string url = UriConstant.CmsScheduleUrl + "/" + schedule_id;
                var dbresult = await _helper.DeleteToDB(url);
                if (dbresult.State != CustomizedStatusCode.Deleted)
                {
                    result.State = CustomizedStatusCode.InternalServerError;
                    result.Message = "schedule error.";

                }
                else
                {
                    result.State = CustomizedStatusCode.Deleted;
                    result.Message = "schedule was Deleted.";
                }
            }
            else
            {
                result.State = CustomizedStatusCode.InternalServerError;
                result.Message = "schedule is not found.";
            }
            return result;
        }

        /// <summary>
        /// Creates a daily or repeated schedule, writes the schedule row and then one weekday row
        /// per selected day, and returns the new id and name. If a remote step fails, only the
        /// in-memory schedule is removed.
        /// </summary>
        public async Task<ResultModel<SchedulesDetailViewModel>> CreateSchedule(GenerateScheduleViewModel data)
        {
            ResultModel<SchedulesDetailViewModel> result = new ResultModel<SchedulesDetailViewModel> { };
            result.State = CustomizedStatusCode.InternalServerError;

            // The duplicate-name check runs before the empty-name check, so a null name is
            // compared against cached names first.
            if (CmsDataManager.Default.ScheduleList.Count(o => o.ContentsName == data.name) > 0)
            {
                result.Message = "schedule exist";
                return result;
            }
            if (string.IsNullOrEmpty(data.name))
            {
                result.Message = "schedule empty.";
                return result;
            }

            if (data.type != "repeated" && data.type != "daily")
            {
                result.Message = "type support repeated or daily.";
                return result;
            }


            if (data.type == "repeated")
            {
                // Only the presence of the date strings is checked here. Text that
                // DateTime.TryParse later rejects is still accepted and becomes DateTime.MinValue
                // in the cached schedule.
                if (string.IsNullOrEmpty(data.startDate) || string.IsNullOrEmpty(data.endDate) || !data.daysOfWeek.Any())
                {
                    result.Message = "start date、end date 、 daysOfWeek must have value.";
                    return result;

                }
            }


            if (data.type == "daily")
            {
                // A daily schedule needs only data.date; start date, end date and weekdays are not
                // required for it.
                if (string.IsNullOrEmpty(data.date))
                {
                    result.Message = "data must have value.";
                    return result;
                }
            }







            // Builds and registers the cached schedule, including its per-day entries, before the
            // remote insert.
            ScheduleContents sysResult = CreateScheduleToSys(data);


            ScheduleDataModel scheduleDataModel = new ScheduleDataModel
            {

                scheduleId = sysResult.ContentsId,
                scheduleName = sysResult.ContentsName,
                timeTableId = data.timetableId,
                scheduleType = data.type,
                insertUserId = "VSS",
                updateUserId = "VSS"
            };

            // Daily rows carry scheduleDate from CurrentDate. Repeated rows carry start and end
            // dates from the cached schedule, so both use the values after parsing.
            if (data.type == "daily")
            {
                scheduleDataModel.scheduleDate = sysResult.CurrentDate.ToString("yyyy-MM-dd hh:mm:ss");
            }


            if (data.type == "repeated")
            {
                scheduleDataModel.scheduleStartDate = sysResult.StartDate.ToString("yyyy-MM-dd hh:mm:ss");
                scheduleDataModel.scheduleEndDate = sysResult.EndDate.ToString("yyyy-MM-dd hh:mm:ss");
            }



            string url = UriConstant.CmsScheduleUrl;
            string writejson = JsonConvert.SerializeObject(scheduleDataModel);
            var dbresult = await _helper.CreateToDB(url, writejson);
            if (dbresult.State == CustomizedStatusCode.Created)
            {
                // Weekday rows are written whenever daysOfWeek is non-empty, which can also happen
                // for a daily schedule.
                if (data.daysOfWeek.Any())
                {
                    List<SchedulesWeekdayDataModel> schedulesWeekdayDataModelsDataModels = new List<SchedulesWeekdayDataModel> { };
                    // Days are checked in fixed order from Sunday to Saturday, case-insensitively
                    // via ToLower, and each adds at most one row. For example, ["Mon", "mon",
                    // "xyz"] yields a single "mon" row, and unknown names are ignored.
                    if (data.daysOfWeek.Any(mm => mm.ToLower() == "sun"))
                    {
                        schedulesWeekdayDataModelsDataModels.Add(new SchedulesWeekdayDataModel
                        {
                            scheduleId = sysResult.ContentsId,
                            weekday = "sun",
                            insertUserId = "VSS",
                            updateUserId = "VSS"
                        });
                    }
                    if (data.daysOfWeek.Any(mm => mm.ToLower() == "mon"))
                    {
                        schedulesWeekdayDataModelsDataModels.Add(new SchedulesWeekdayDataModel
                        {
                            scheduleId = sysResult.ContentsId,
                            weekday = "mon",
                            insertUserId = "VSS",
                            updateUserId = "VSS"
                        });
                    }
                    if (data.daysOfWeek.Any(mm => mm.ToLower() == "tue"))
                    {
                        schedulesWeekdayDataModelsDataModels.Add(new SchedulesWeekdayDataModel
                        {
                            scheduleId = sysResult.ContentsId,
                            weekday = "tue",
                            insertUserId = "VSS",
                            updateUserId = "VSS"
                        });
                    }
                    if (data.daysOfWeek.Any(mm => mm.ToLower() == "wed"))
                    {
                        schedulesWeekdayDataModelsDataModels.Add(new SchedulesWeekdayDataModel
                        {
                            scheduleId = sysResult.ContentsId,
                            weekday = "wed",
                            insertUserId = "VSS",
                            updateUserId = "VSS"
                        });
                    }
                    if (data.daysOfWeek.Any(mm => mm.ToLower() == "thu"))
                    {
                        schedulesWeekdayDataModelsDataModels.Add(new SchedulesWeekdayDataModel
                        {
                            scheduleId = sysResult.ContentsId,
                            weekday = "thu",
                            insertUserId = "VSS",
                            updateUserId = "VSS"
                        });
                    }
                    if (data.daysOfWeek.Any(mm => mm.ToLower() == "fri"))
                    {
                        schedulesWeekdayDataModelsDataModels.Add(new SchedulesWeekdayDataModel
                        {
                            scheduleId = sysResult.ContentsId,
                            weekday = "fri",
                            insertUserId = "VSS",
                            updateUserId = "VSS"
                        });
                    }
                    if (data.daysOfWeek.Any(mm => mm.ToLower() == "sat"))
                    {
                        schedulesWeekdayDataModelsDataModels.Add(new SchedulesWeekdayDataModel
                        {
                            scheduleId = sysResult.ContentsId,
                            weekday = "sat",
                            insertUserId = "VSS",
                            updateUserId = "VSS"
                        });
                    }

                    url = UriConstant.CmsScheduleWeekdayUrl;
                    writejson = JsonConvert.SerializeObject(schedulesWeekdayDataModelsDataModels);
                    var timetableplaylistlinkinsertdbresult = await _helper.CreateToDB(url, writejson);
                    if (timetableplaylistlinkinsertdbresult.State == CustomizedStatusCode.Created)
                    {

                        result.State = CustomizedStatusCode.Created;

                    }
                }
                else
                {
                    result.State = CustomizedStatusCode.Created;
                }


            }




            // Any outcome other than Created ends here. The cached schedule is removed when it is
            // still found by id, and no remote delete is sent.
            if (result.State != CustomizedStatusCode.Created)
            {
                result.State = IIAWebApi.Constant.CustomizedStatusCode.InternalServerError;
                result.Message = "time table create error";
                if (GetScheduleDetial("", sysResult.ContentsId) != null)
                {
                    CmsDataManager.Default.DeleteContents(sysResult.ContentsId);
                }
                return result;

            }

            result.Data = new SchedulesDetailViewModel
            {
                id = sysResult.ContentsId,
                name = sysResult.ContentsName
            };

            return result;

        }

        /// <summary>
        /// Rewrites an existing schedule with the same validation as CreateSchedule, except that it
        /// checks for existence by id instead of name uniqueness. The cached schedule is rebuilt
        /// first. Then the remote row is updated, its weekday rows are deleted, and new weekday
        /// rows are inserted. Data is filled only when every step succeeds.
        /// </summary>
        public async Task<ResultModel<SchedulesDetailViewModel>> UpdateSchedule(string schedule_Id, GenerateScheduleViewModel data)
        {
            ResultModel<SchedulesDetailViewModel> result = new ResultModel<SchedulesDetailViewModel> { };
            result.State = CustomizedStatusCode.InternalServerError;

            if (CmsDataManager.Default.ScheduleList.Count(o => o.ContentsId == schedule_Id) == 0)
            {
                result.Message = "schedule not exist";
                return result;
            }

            if (string.IsNullOrEmpty(data.name))
            {
                result.Message = "schedule empty.";
                return result;
            }

            if (data.type != "repeated" && data.type != "daily")
            {
                result.Message = "type support repeated or daily.";
                return result;
            }


            if (data.type == "repeated")
            {
                if (string.IsNullOrEmpty(data.startDate) || string.IsNullOrEmpty(data.endDate) || !data.daysOfWeek.Any())
                {
                    result.Message = "start date、end date 、 daysOfWeek must have value.";
                    return result;

                }
            }


            if (data.type == "daily")
            {
                if (string.IsNullOrEmpty(data.date))
                {
                    result.Message = "data must have value.";
                    return result;
                }
            }






            // The cached schedule is cleared and rebuilt here, and stays rebuilt even if a later
            // remote step fails.
            ScheduleContents scheduleContents = UpdateScheduleToSys(schedule_Id, data);


            UpdateScheduleDataModel updateSchedule = new UpdateScheduleDataModel
            {

                scheduleName = scheduleContents.ContentsName,
                timeTableId = data.timetableId,
                scheduleType = data.type,
                insertUserId = "VSS",
                updateUserId = "VSS"
            };

            if (data.type == "daily")
            {
                updateSchedule.scheduleDate = scheduleContents.CurrentDate.ToString("yyyy-MM-dd hh:mm:ss");
            }


            if (data.type == "repeated")
            {
                updateSchedule.scheduleStartDate = scheduleContents.StartDate.ToString("yyyy-MM-dd hh:mm:ss");
                updateSchedule.scheduleEndDate = scheduleContents.EndDate.ToString("yyyy-MM-dd hh:mm:ss");
            }



            string url = UriConstant.CmsScheduleUrl + "/" + schedule_Id;
            var dbresult = await _helper.UpdateToDB(url, JsonConvert.SerializeObject(updateSchedule));
            if (dbresult.State == CustomizedStatusCode.Updated)
            {
                // All weekday rows of the schedule are deleted before the new set is inserted, so
                // the insert fully replaces them.
                url = UriConstant.CmsScheduleWeekdayUrl + "/" + schedule_Id;
                var scheduleWeekdayDeledbresult = await _helper.DeleteToDB(url);
                if (scheduleWeekdayDeledbresult.State == CustomizedStatusCode.Deleted)
                {
                    // With no weekdays the update counts as complete after the delete, leaving the
                    // schedule with no weekday rows.
                    if (data.daysOfWeek.Any())
                    {
                        List<SchedulesWeekdayDataModel> schedulesWeekdayDataModelsDataModels = new List<SchedulesWeekdayDataModel> { };
                        if (data.daysOfWeek.Any(mm => mm.ToLower() == "sun"))
                        {
                            schedulesWeekdayDataModelsDataModels.Add(new SchedulesWeekdayDataModel
                            {
                                scheduleId = scheduleContents.ContentsId,
                                weekday = "sun",
                                insertUserId = "VSS",
                                updateUserId = "VSS"
                            });
                        }
                        if (data.daysOfWeek.Any(mm => mm.ToLower() == "mon"))
                        {
                            schedulesWeekdayDataModelsDataModels.Add(new SchedulesWeekdayDataModel
                            {
                                scheduleId = scheduleContents.ContentsId,
                                weekday = "mon",
                                insertUserId = "VSS",
                                updateUserId = "VSS"
                            });
                        }
                        if (data.daysOfWeek.Any(mm => mm.ToLower() == "tue"))
                        {
                            schedulesWeekdayDataModelsDataModels.Add(new SchedulesWeekdayDataModel
                            {
                                scheduleId = scheduleContents.ContentsId,
                                weekday = "tue",
                                insertUserId = "VSS",
                                updateUserId = "VSS"
                            });
                        }
                        if (data.daysOfWeek.Any(mm => mm.ToLower() == "wed"))
                        {
                            schedulesWeekdayDataModelsDataModels.Add(new SchedulesWeekdayDataModel
                            {
                                scheduleId = scheduleContents.ContentsId,
                                weekday = "wed",
                                insertUserId = "VSS",
                                updateUserId = "VSS"
                            });
                        }
                        if (data.daysOfWeek.Any(mm => mm.ToLower() == "thu"))
                        {
                            schedulesWeekdayDataModelsDataModels.Add(new SchedulesWeekdayDataModel
                            {
                                scheduleId = scheduleContents.ContentsId,
                                weekday = "thu",
                                insertUserId = "VSS",
                                updateUserId = "VSS"
                            });
                        }
                        if (data.daysOfWeek.Any(mm => mm.ToLower() == "fri"))
                        {
                            schedulesWeekdayDataModelsDataModels.Add(new SchedulesWeekdayDataModel
                            {
                                scheduleId = scheduleContents.ContentsId,
                                weekday = "fri",
                                insertUserId = "VSS",
                                updateUserId = "VSS"
                            });
                        }
                        if (data.daysOfWeek.Any(mm => mm.ToLower() == "sat"))
                        {
                            schedulesWeekdayDataModelsDataModels.Add(new SchedulesWeekdayDataModel
                            {
                                scheduleId = scheduleContents.ContentsId,
                                weekday = "sat",
                                insertUserId = "VSS",
                                updateUserId = "VSS"
                            });
                        }

                        url = UriConstant.CmsScheduleWeekdayUrl;
                        var writejson = JsonConvert.SerializeObject(schedulesWeekdayDataModelsDataModels);
                        var timetableplaylistlinkinsertdbresult = await _helper.CreateToDB(url, writejson);
                        if (timetableplaylistlinkinsertdbresult.State == CustomizedStatusCode.Created)
                        {

                            result.State = CustomizedStatusCode.Updated;

                        }

                    }
                    else
                    {
                        result.State = CustomizedStatusCode.Updated;
                    }
                }







            }


            // On any remote failure State stays InternalServerError and no message is set, because
            // none of the failure branches writes one.
            if (result.State == CustomizedStatusCode.Updated)
            {
                result.Data = new SchedulesDetailViewModel
                {
                    id = scheduleContents.ContentsId,
                    name = scheduleContents.ContentsName
                };
            }

            return result;

        }

        /// <summary>
        /// Creates a media processor group from a name and writes its row for data.projectId. It
        /// returns the new id and name. If the remote insert fails, the cached group is removed
        /// again, and any exception becomes an InternalServerError carrying its message.
        /// </summary>
        public async Task<ResultModel<ProcessorGroupsViewModel>> CreateMediaProcessorGroups(MediaProcessorGroupsViewModel data)
        {
            ResultModel<ProcessorGroupsViewModel> result = new ResultModel<ProcessorGroupsViewModel> { };

            try
            {

                if (string.IsNullOrEmpty(data.name))
                {
                    result.State = CustomizedStatusCode.InternalServerError;
                    result.Message = "name empty.";
                    return result;
                }

                // An empty id selects the name-only lookup, so group names are unique by exact
                // match.
                if (GetGroupDetial(data.name, "") != null)
                {
                    result.State = CustomizedStatusCode.InternalServerError;
                    result.Message = "group exist.";
                    return result;
                }

                GroupContents groupContents = new GroupContents();
                groupContents.ContentsName = data.name;
                groupContents.ContentsType = ContentsTypes.Group;
                // The factory registers the group and returns the object that is used from here
                // on, so the name is applied again to that returned object.
                groupContents = (GroupContents)CmsFactory.Defalut.CreateContent(groupContents);
                groupContents.ContentsName = data.name;

                GroupDataModel param = new GroupDataModel
                {
                    mediaProcGroupId = groupContents.ContentsId,
                    mediaProcGroupName = groupContents.ContentsName,
                    insertUserId = "VSS",
                    updateUserId = "VSS",
                };

                string url = UriConstant.CmsMediaGroupUrl + "?projectId=" + data.projectId.ToString();
                string writejson = JsonConvert.SerializeObject(param);
                var dbresult = await _helper.CreateToDB(url, writejson);
                if (dbresult.State == CustomizedStatusCode.Created)
                {
                    result.State = CustomizedStatusCode.Created;
                    result.Data = new ProcessorGroupsViewModel
                    {
                        id = groupContents.ContentsId,
                        name = groupContents.ContentsName
                    };
                    return result;
                }
                else
                {

                    result.State = CustomizedStatusCode.InternalServerError;
                    result.Message = dbresult.Message;
                    // The rollback looks the group up by id only and deletes it from memory when
                    // found.
                    if (GetGroupDetial("", groupContents.ContentsId) != null)
                    {
                        CmsDataManager.Default.DeleteContents(groupContents.ContentsId);
                    }
                }



            }
            catch (Exception ex)
            {
                result.State = CustomizedStatusCode.InternalServerError;
                result.Message = ex.Message;
            }

            return result;

        }

        /// <summary>
        /// Deletes a group from memory and then its remote row. The empty name makes GetGroupDetial
        /// match by id only. Memory is cleared first, so a failed remote delete leaves the group
        /// gone from memory.
        /// </summary>
        public async Task<ResultModel> DeleteMediaProcessorGroups(string group_id)
        {
            ResultModel result = new ResultModel { };

            try
            {

                BaseContents Contents = GetGroupDetial("", group_id);
                if (Contents != null)
                {
                    CmsDataManager.Default.DeleteContents(group_id);

                    string url = UriConstant.CmsMediaGroupUrl + "/" + group_id;

                    var dbresult = await _helper.DeleteToDB(url);
                    if (dbresult.State == CustomizedStatusCode.Deleted)
                    {
                        result.State = CustomizedStatusCode.Deleted;
                        result.Message = "group was Deleted.";
                        return result;
                    }
                    else
                    {

                        result.State = CustomizedStatusCode.InternalServerError;
                        result.Message = dbresult.Message;

                    }

                    return result;
                }

                result.State = CustomizedStatusCode.InternalServerError;
                result.Message = "group is not found.";




            }
            catch (Exception ex)
            {
                result.State = CustomizedStatusCode.InternalServerError;
                result.Message = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Registers a media processor in an existing group. The device is found and set up, then
        /// added to the group in memory, and finally its row, including the login name and
        /// password, is posted for data.projectId. It has no try block, but
        /// CreateMediaProcessorstoSys catches its own exceptions.
        /// </summary>
        public async Task<ResultModel<FMPDetailViewModel>> CreateMediaProcessors(string group_id, GenerateMediaProcessorsViewModel data)
        {
            ResultModel<FMPDetailViewModel> result = new ResultModel<FMPDetailViewModel> { };

            if (GetGroupDetial("", group_id) == null)
            {
                result.State = CustomizedStatusCode.InternalServerError;
                result.Message = "group not found.";
                return result;
                
            }

            FmpObject sysResult = CreateMediaProcessorstoSys(group_id, data);

            // A failed search, a full capacity or an internal exception all come back as a
            // not-connected object. The response still carries whatever id and name that object
            // holds.
            if (!sysResult.IsConnectSuccess)
            {
                result.State = CustomizedStatusCode.InternalServerError;
                result.Data = new FMPDetailViewModel
                {
                    id = sysResult.ObjId,
                    name = sysResult.ObjName
                };
                
                result.Message = "Connect Fail";
                return result;
            }

            

                
                    string url = UriConstant.CmsMediaProcessUrl + "?projectId=" + data.projectId.ToString();

                    // The IP address, user name and password are copied from the set-up FmpObject,
                    // not re-read from the request.
                    string writejson = JsonConvert.SerializeObject(new MediaProcessorsDataModel
                    {
                        mediaProcId = sysResult.ObjId,
                        mediaProcName = sysResult.ObjName,
                        ipAddress = sysResult.FmpInfo.IpAddress,
                        userName = sysResult.FmpInfo.UserId,
                        password = sysResult.FmpInfo.Password,
                        mediaProcGroupId = group_id,
                        insertUserId = "VSS"

                    });

                    var dbresult = await _helper.CreateToDB(url, writejson);
                    if (dbresult.State == CustomizedStatusCode.Created)
                    {
                        result.State = CustomizedStatusCode.Created;
                        result.Data = new FMPDetailViewModel
                        {
                            id = sysResult.ObjId,
                            name = sysResult.ObjName
                        };
                    }
                    else
                    {
                        result.State = CustomizedStatusCode.InternalServerError;
                        result.Message = dbresult.Message;                    
                    }

            return result;
        }

        /// <summary>
        /// Updates the name, address and credentials of a processor already in a group. The request
        /// must name the processor by id and by its stored IP address. A device that cannot be
        /// confirmed reports "Connect Fail" without a remote write. Otherwise the remote row is
        /// updated from the cached object.
        /// </summary>
        public async Task<ResultModel> UpdateMediaProcessors(string group_id, string media_processor_id, GenerateMediaProcessorsViewModel data)
        {
            ResultModel result = new ResultModel { };

            try
            {




                GroupContents Contents = GetGroupDetial("", group_id);
                if (Contents == null)
                {
                    result.State = CustomizedStatusCode.InternalServerError;
                    result.Message = "group is not found.";
                    return result;
                }

               
                

                // Missing credentials or a malformed IP address give the same "media processors
                // not found." answer as a missing processor.
                if (string.IsNullOrEmpty(data.userName) || string.IsNullOrEmpty(data.password) || string.IsNullOrWhiteSpace(data.ipAddress) || !IpHelper.IsValidIPAddress(data.ipAddress)
                    || !IpHelper.IsValidIPAddress(data.ipAddress))
                {
                    result.State = CustomizedStatusCode.InternalServerError;
                    result.Message = "media processors not found.";
                    return result;
                }


                // The lookup needs both the id and the IP address already stored, so the request's
                // ipAddress has to equal the current one.
                if (Contents.FmpList.FirstOrDefault(f => f.ObjId == media_processor_id && f.FmpInfo.IpAddress.Equals(data.ipAddress)) == null)
                {
                    result.State = CustomizedStatusCode.InternalServerError;
                    result.Message = "media processors not found.";
                    return result;
                }

                

                // Rewrites the cached processor and re-runs device setup before the remote update;
                // its IsConnectSuccess reflects the device confirmation.
                FmpObject mediaProcessor = UpdateMediaProcessorstoSys(group_id, media_processor_id, data);

                if (!mediaProcessor.IsConnectSuccess)
                {
                    result.State = CustomizedStatusCode.InternalServerError;
                    result.Message = "Connect Fail";
                    return result;
                }

                string url = UriConstant.CmsMediaProcessUrl + "/" + media_processor_id;
                string writejson = JsonConvert.SerializeObject(new UpdateMediaProcessorsDataModel
                {
                    mediaProcName = mediaProcessor.ObjName,
                    ipAddress = mediaProcessor.FmpInfo.IpAddress,
                    userName = mediaProcessor.FmpInfo.UserId,
                    password = mediaProcessor.FmpInfo.Password,
                    updateUserId = "VSS"

                });

                var dbresult = await _helper.UpdateToDB(url, writejson);
                if (dbresult.State == CustomizedStatusCode.Updated)
                {
                    result.State = CustomizedStatusCode.Updated;
                    result.Message = "Media Process was updated.";
                    return result;
                }
                else
                {

                    result.State = CustomizedStatusCode.InternalServerError;
                    result.Message = dbresult.Message;

                }



            }
            catch (Exception ex)
            {
                result.State = CustomizedStatusCode.InternalServerError;
                result.Message = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Removes a processor from its cached group and then deletes its remote row. A missing
        /// group makes GroupList.First throw InvalidOperationException, and the catch turns that
        /// into InternalServerError carrying the exception message.
        /// </summary>
        public async Task<ResultModel> DeleteMediaProcessor(string group_id, string media_processor_id)
        {
            ResultModel result = new ResultModel { };

            try
            {

                GroupContents Contents = GetGroupDetial("", group_id);



                // The processor is looked up only inside the named group; a processor id from
                // another group gives "Media Process is not found.".
                FmpObject mediaProcessor = CmsDataManager.Default.GroupList.First(mm => mm.ContentsId == group_id).FmpList.FirstOrDefault(mm => mm.ObjId == media_processor_id);

                if (mediaProcessor == null)
                {
                    result.State = CustomizedStatusCode.InternalServerError;
                    result.Message = "Media Process is not found.";
                    return result;
                }

                if (Contents!=null)
                {
               

                ((GroupContents)CmsDataManager.Default.GetContents(group_id)).FmpList.Remove(mediaProcessor);

                // The in-memory removal has already happened, so a failed remote delete leaves the
                // processor gone from the group in memory.
                string url = UriConstant.CmsMediaProcessUrl + "/" + media_processor_id;

                var dbresult = await _helper.DeleteToDB(url);
                    if (dbresult.State == CustomizedStatusCode.Deleted)
                    {
                        result.State = CustomizedStatusCode.Deleted;
                        result.Message = "Media Process was Deleted.";
                        return result;
                    }
                    else
                    {

                        result.State = CustomizedStatusCode.InternalServerError;
                        result.Message = dbresult.Message;

                    }

                    return result;
                }

                result.State = CustomizedStatusCode.InternalServerError;
                result.Message = "group is not found.";




            }
            catch (Exception ex)
            {
                result.State = CustomizedStatusCode.InternalServerError;
                result.Message = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Rebuilds empty CmsFolder and WorkFolder under the user's Templates folder, exports the
        /// given schedule into CmsFolder, and returns the folder paths through the out parameters.
        /// The private playlist overload uses the same two folders, so each call wipes the output
        /// of the previous one.
        /// </summary>
        public bool CreateCmsFile(out string cms, out string work, ScheduleContents schedule)
        {
            string localAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.Templates);
            string strCms = Path.Combine(localAppDataPath, "CmsFolder");
            string strWork = Path.Combine(localAppDataPath, "WorkFolder");
            if (Directory.Exists(strCms))
            {
                // The recursive delete removes any earlier export so that only this schedule's
                // files remain.
                Directory.Delete(strCms, true);
            }
            if (Directory.Exists(strWork))
            {
                Directory.Delete(strWork, true);
            }
            Directory.CreateDirectory(strCms);
            Directory.CreateDirectory(strWork);
            string contentsId = schedule.ContentsId;
            cms = strCms;
            work = strWork;
            // The return value is whatever CmsDataManager.ExportFile reports for the schedule's
            // id.
            return CmsDataManager.Default.ExportFile(contentsId, strCms);
        }

        /// <summary>
        /// Exports the given playlists into the shared CMS folders and asks the processor's
        /// controller to send them. When there is no item or no controller, result is set to false,
        /// an empty code and response code 0.
        /// </summary>
        public void SendPlayListToFmp(FMPItemModel fmpItem, List<PlaylistItemModel> playListItemLists, ref ResResult result)
        {
            string cms = string.Empty;
            string work = string.Empty;
            // The folders are rebuilt before the null check, so the previous export is wiped even
            // when fmpItem turns out to be null.
            CreateCmsFile(out cms, out work, playListItemLists);


            if (fmpItem == null)
            {
                result.Result = false;
                result.Result_cd = string.Empty;
                result.ResponseCode = 0;
                return;
            }
            // The controller is found by the processor's object id; a null result means no
            // controller is registered for that id.
            FmpController controller = (FmpController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.FmpController, fmpItem.FmpObj.ObjId);
            if (controller != null)
            {
                controller.SendPlaylist(cms, work, ref result);
                return;
            }
            result.Result = false;
            result.Result_cd = string.Empty;
            result.ResponseCode = 0;
            return;
        }

        /// <summary>
        /// Passes already prepared CMS and work folders to the controller of the given processor
        /// id. An empty id or an unknown controller sets result to false, an empty code and
        /// response code 0.
        /// </summary>
        public void SendCmsDataToFmp(string fmpObjId, string strCms, string strWork, ref ResResult result)
        {
            if (string.IsNullOrEmpty(fmpObjId))
            {
                result.Result = false;
                result.Result_cd = string.Empty;
                result.ResponseCode = 0;
                return;
            }
            FmpController controller = (FmpController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.FmpController, fmpObjId);
            if (controller != null)
            {
                controller.SendCmsData(strCms, strWork, ref result);
                return;
            }
            result.Result = false;
            result.Result_cd = string.Empty;
            result.ResponseCode = 0;
        }

        /// <summary>
        /// Applies a time table request to the cached object: the name, the tag colour bytes parsed
        /// from text, and replacement entries for each requested playlist. Entries for playlists
        /// not named in the request stay in the list. An empty entry list writes an error into the
        /// passed result.
        /// </summary>
        private void UpdateTimeTableToSys(TimeTableContents timeTableContents, GenerateTimeTableViewModel data, ResultModel result)
        {


            timeTableContents.ContentsName = data.name;
            // The colour converter accepts named colours and hex strings; for example, "#FF0080C0"
            // gives A=255, R=0, G=128 and B=192. Text it cannot parse throws.
            SolidColorBrush colorBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(data.tagColor));
            timeTableContents.TagColorA = colorBrush.Color.A;
            timeTableContents.TagColorG = colorBrush.Color.G;
            timeTableContents.TagColorB = colorBrush.Color.B;
            timeTableContents.TagColorR = colorBrush.Color.R;
            if (data.entries.Any())
            {
                foreach (var item in data.entries)
                {
                    // At most one existing entry per requested playlist is removed before the new
                    // one is added, so an update replaces an entry and does not duplicate it.
                    var outRemove = timeTableContents.PlayListInfoList.FirstOrDefault(mm => mm.PlayListContentId == item.playlistId);
                    if (outRemove != null)
                    {
                        timeTableContents.PlayListInfoList.Remove(outRemove);
                    }

                    // A failed parse leaves a zero span. For example, start "01:30:00" and end
                    // "02:00:00" give InTime 5400, OutTime 7200 and Duration 1800, while an
                    // unparseable end gives 0 and a negative duration.
                    TimeSpan.TryParse(item.startTime, out TimeSpan inlutSpan);
                    TimeSpan.TryParse(item.endTime, out TimeSpan outlutSpan);
                    var inTime = inlutSpan.TotalSeconds;
                    var outTime = outlutSpan.TotalSeconds;
                    long TotalStaTime = (long)inTime;
                    long TotalEndTime = (long)outTime;
                    // Each entry copies the time table's own name and type, not the playlist's.
                    PlayListInformation information = new PlayListInformation
                    {
                        ContentsName = timeTableContents.ContentsName,
                        ContentsType = timeTableContents.ContentsType,
                        PlayListContentId = item.playlistId,
                        InTime = TotalStaTime,
                        OutTime = TotalEndTime,
                        Duration = TotalEndTime - TotalStaTime,
                    };
                    timeTableContents.PlayListInfoList.Add(information);
                }
            }
            else
            {
                result.State = CustomizedStatusCode.InternalServerError;
                result.Message = "time table is not found.";
            }

        }

        /// <summary>
        /// Rebuilds the shared CMS and work folders, exports the playlists into the CMS folder,
        /// then deletes the info/schedule and info/day subfolders so that only the playlist output
        /// remains for the controller.
        /// </summary>
        private void CreateCmsFile(out string cms, out string work, List<PlaylistItemModel> playListItemLists)
        {
            string localAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.Templates);
            string strCms = Path.Combine(localAppDataPath, "CmsFolder");
            string strWork = Path.Combine(localAppDataPath, "WorkFolder");
            string scheduleDir = Path.Combine(strCms, "info", "schedule");
            string dayDir = Path.Combine(strCms, "info", "day");
            if (Directory.Exists(strCms))
            {
                Directory.Delete(strCms, true);
            }
            if (Directory.Exists(strWork))
            {
                Directory.Delete(strWork, true);
            }
            Directory.CreateDirectory(strCms);
            Directory.CreateDirectory(strWork);
            // The export must finish first, because the two subfolders it creates are deleted
            // right after it.
            ExportPlayListFile(strCms, playListItemLists);
            if (Directory.Exists(scheduleDir))
            {
                Directory.Delete(scheduleDir, true);
            }
            if (Directory.Exists(dayDir))
            {
                Directory.Delete(dayDir, true);
            }
            cms = strCms;
            work = strWork;

        }
        /// <summary>
        /// Describes the playlists as a schedule with a single day that has one play entry per
        /// playlist, each listing its items sorted by playback start time. It then asks
        /// ContentCreateService to write the CMS files into SavePath. The call blocks the calling
        /// thread, polling every 500 ms until the manager reports a final status, and releases the
        /// manager afterwards.
        /// </summary>
        private bool ExportPlayListFile(string SavePath, List<PlaylistItemModel> playListItemLists)
        {
            bool result = false;
            IIACmsManager target = null;
            CmsManagerConfig config = default(CmsManagerConfig);
            // Both the day change time and the day's time use today's date in yyyyMMdd form.
            config.dayChangeTime = DateTime.Now.ToString("yyyyMMdd");
            config.outDir = SavePath;
            IIACmsMiddleSchedule iIACmsMiddleSchedule = new IIACmsMiddleSchedule();
            iIACmsMiddleSchedule.MiddleDayInfoList = new List<IIACmsMiddleDayInfo>();
            // The single day uses fixed id and name strings with a duration of 1.
            CmsMiddleDayInfo dayInfo = new CmsMiddleDayInfo
            {

                dayInfoId = "TempDayID",
                dayTime = DateTime.Now.ToString("yyyyMMdd"),
                name = "dayInfoName01",
                updateDateTime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"),
                duration = 1L
            };
            IIACmsMiddleDayInfo Day01Info = new IIACmsMiddleDayInfo
            {
                MiddleDayInfo = dayInfo,
                MiddlePlayInfoList = new List<IIACmsMiddlePlayInfo>()
            };
            for (int i = 0; i < playListItemLists.Count; i++)
            {
                PlaylistItemModel iiaContentsControl = playListItemLists[i];


                // Each playlist's file name joins its name and VersionId; for example, name
                // "Intro" with version "v1" gives "Intro--(v1)". VersionId gets a new GUID on each
                // create or update, so a changed playlist gets a new file name.
                CmsMiddlePlayInfo playInfo = new CmsMiddlePlayInfo
                {
                    name = iiaContentsControl.PlaylistContent.ContentsName,
                    fileName = iiaContentsControl.PlaylistContent.ContentsName + "--(" + iiaContentsControl.PlaylistContent.VersionId + ")",
                    itemType = "list",
                    startTime = "00:00:00",
                    endTime = "00:00:00",
                    duration = ConvertSecondsToTimeFormat(iiaContentsControl.PlaylistContent.Duration),
                    durationT = ConvertSecondsToTimeFormat(iiaContentsControl.PlaylistContent.Duration),
                    update_datetime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")
                };
                IIACmsMiddlePlayInfo IIACmsMiddlePlayInfo = new IIACmsMiddlePlayInfo
                {
                    MiddlePlayInfo = playInfo,
                    MiddleContentInfoList = new List<CmsMiddleContentInfo>()

                };
                // Items are exported in PlayBackStaTime order, not in their order in PlayItemList.
                List<PlayItemInformation> playItemInformations = iiaContentsControl.PlaylistContent.PlayItemList.OrderBy((PlayItemInformation o) => o.PlayBackStaTime).ToList();
                foreach (PlayItemInformation playItem in playItemInformations)
                {
                    CmsMiddleContentInfo middleContentInfo = new CmsMiddleContentInfo
                    {
                        contentId = playItem.ContentsId,
                        updateDateTime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"),
                        label = playItem.ContentsName,
                        filePath = playItem.SourcePath.Replace("\\", "/"),
                        ContentType = ((playItem.ContentsType == ContentsTypes.Video) ? "video" : "still"),
                        thumbnail = "thumbnail",
                        duration = (int)playItem.Duration,
                        durationP = ConvertSecondsToTimeFormat(playItem.Duration)
                    };
                    IIACmsMiddlePlayInfo.MiddleContentInfoList.Add(middleContentInfo);
                }
                Day01Info.MiddlePlayInfoList.Add(IIACmsMiddlePlayInfo);
            }
            iIACmsMiddleSchedule.MiddleDayInfoList.Add(Day01Info);
            ContentCreateService contentCreateService = new ContentCreateService();
            target = contentCreateService.CreateCmsManager(iIACmsMiddleSchedule, config);
            // The counter only counts polls; the loop itself ends only on status 1 or 2.
            int timeout = 0;
            while (true)
            {
                System.Threading.Thread.Sleep(500);
                // Status 2 is done and 1 is failed; both end the wait.
                if (contentCreateService.GetStatusCmsManager(target) is 1 or 2) break;
                timeout++;
            }
            // Release runs after the loop, whether the manager reported the failed or the done
            // status.
            contentCreateService.ReleaseCmsManager(target);
            return result;
        }
        /// <summary>
        /// Splits a second count into two-digit hours, minutes and seconds. For example, 3725 gives
        /// 1 hour, (3725 % 3600) / 60 = 2 minutes and 3725 % 60 = 5 seconds, which is "01:02:05".
        /// Hours are not capped, so 360000 gives "100:00:00".
        /// </summary>
        private string ConvertSecondsToTimeFormat(long totalSeconds)
        {
            long hours = totalSeconds / 3600;
            long minutes = (totalSeconds % 3600) / 60;
            long seconds = totalSeconds % 60;

            return $"{hours:D2}:{minutes:D2}:{seconds:D2}";

        }

        /// <summary>
        /// Turns a probed media file into a cached image or video content, registers its thumbnail
        /// and timeline content under the new id, and returns the model together with the content
        /// object passed to the factory. Any exception yields an empty view model, which
        /// CreateContent reads as failure through its null Model.
        /// </summary>
        private ContentMermoryViewModel CreateContentsToSys(IIATimelineMediaContent iIAMediaContent, string path)
        {
            ContentMermoryViewModel result = new ContentMermoryViewModel { };

            try
            {
                MediaItemModel mediaItemModel = new MediaItemModel();
                // The first thumbnail is read from the source file at 108 by 64; Item3 is the
                // image part of the returned tuple.
                MediaContent mediaContent = new MediaContent
                {
                    Thnumbnail = MediaFileHelper.GetThumbnail(path, 108, 64).Item3
                };

                mediaItemModel = new MediaItemModel(mediaContent, iIAMediaContent);
                // IsLosed is set when the probed media content reports that its file does not
                // exist.
                mediaItemModel.IsLosed = !iIAMediaContent.IsExist();
                if (mediaItemModel.ContentType == ContentsTypes.Image)
                {
                    ImageContents contents = new ImageContents();
                    contents.ContentsType = mediaItemModel.ContentType;
                    // The factory registers the content and returns the object that receives the
                    // name, path, resolution and size; its id then becomes the model's ContentId.
                    ImageContents value = (ImageContents)CmsFactory.Defalut.CreateContent(contents);
                    value.ContentsName = mediaItemModel.FileName;
                    value.ContentsPath = mediaItemModel.ContentPath;
                    value.ImageInfo.ResolutionInfo.Width = mediaItemModel.Width;
                    value.ImageInfo.ResolutionInfo.Height = mediaItemModel.Height;
                    value.FileSize = mediaItemModel.FileSize;
                    mediaItemModel.ContentId = value.ContentsId;
                    result.ImageContents = contents;

                }
                else if (mediaItemModel.ContentType == ContentsTypes.Video)
                {
                    var video = new VideoContents
                    {
                        ContentsType = mediaItemModel.ContentType
                    };
                    var value = (VideoContents)CmsFactory.Defalut.CreateContent(video);
                    value.ContentsName = mediaItemModel.FileName;
                    value.ContentsPath = mediaItemModel.ContentPath;
                    // The duration is cut to whole seconds; for example, a 12.9 s clip stores 12.
                    value.Duration = (long)mediaItemModel.DurationTimeSpan.TotalSeconds;
                    // Both stream lists are cleared so that the content holds exactly one video
                    // stream and one audio stream built from the probe.
                    value.VideoStreamList.Clear();
                    value.VideoStreamList.Add(new VideoStreamInformation
                    {
                        ResolutionInfo = new Resolution
                        {
                            Width = mediaItemModel.Width,
                            Height = mediaItemModel.Height
                        },
                        FrameRateInfo = new FrameRate
                        {
                            Frame = iIAMediaContent.MediaVideoInfo.videoFormat.FrameRate.Frame,
                            Scale = iIAMediaContent.MediaVideoInfo.videoFormat.FrameRate.Scale
                        },
                        AspectInfo = new Aspect
                        {
                            X = iIAMediaContent.MediaVideoInfo.videoFormat.AspectRatio.X,
                            Y = iIAMediaContent.MediaVideoInfo.videoFormat.AspectRatio.Y
                        },
                        CodecType = (CodecTypes)iIAMediaContent.MediaVideoInfo.dwCodecType,
                        FrameStructureType = MediaFileHelper.ConvertToFrameStructureTypes(iIAMediaContent.MediaVideoInfo.videoFormat.FrameStruct)
                    });

                    value.AudioStreamList.Clear();
                    value.AudioStreamList.Add(new AudioStreamInformation
                    {
                        Bitrate = (int)iIAMediaContent.MediaAudioInfo.audioFormat.dwBitsPerSample,
                        Channel = (int)iIAMediaContent.MediaAudioInfo.audioFormat.dwChannelCount,
                        CodecType = (CodecTypes)iIAMediaContent.MediaAudioInfo.dwCodecType,
                        SamplingFrequency = (int)iIAMediaContent.MediaAudioInfo.audioFormat.dwSamplingRate
                    });

                    mediaItemModel.ContentId = value.ContentsId;
                    value.FileSize = mediaItemModel.FileSize;

                    // For videos a 192 by 108 thumbnail is written as <ContentId>.png in the
                    // project's thumbnail folder and then read back at 108 by 64. A black 108 by
                    // 64 image is used when writing it fails.
                    VideoResolution resolution = default(VideoResolution);
                    resolution.Width = 192;
                    resolution.Height = 108;
                    string destFile = System.IO.Path.Combine(ProjectManager.GetInstance().GetThumbnailPath(), mediaItemModel.ContentId + ".png");
                    bool valueOrDefault = GlobalSettingModeService.Instance.GlobalSettingModes.PlayListSettingDatas.CodeSettingIsChecked;
                    if (TimelineService.Instance.CreateMediaContentThumbnail(iIAMediaContent.CIntPtr, 5000L, ref resolution, destFile, valueOrDefault))
                    {
                        mediaContent.Thnumbnail = MediaFileHelper.GetThumbnail(destFile, 108, 64).Item3;
                    }
                    else
                    {
                        mediaContent.Thnumbnail = MediaFileHelper.CreateBlackImg(108, 64);
                    }

                    result.VideoContents = video;
                }





                // Both registrations are keyed by ContentId, so they must come after the type
                // branch that sets it.
                CmsDataManager.Default.AddContentThumbnail(mediaItemModel.ContentId, mediaItemModel.DescImage);
                CmsDataManager.Default.AddIIATimelineMediaContent(mediaItemModel.ContentId, iIAMediaContent);
                result.Model = mediaItemModel;
            }
            catch
            {
                // Discards any partly filled result so that callers see only an all-empty model
                // after a failure.
                result = new ContentMermoryViewModel { };
            }


            return result;
        }

        /// <summary>
        /// Creates and registers a playlist with a fresh VersionId, then adds one play item per
        /// request item in ascending order. Each item holds the content's path, size, requested
        /// duration and default duration. The returned view model carries the new id. Any
        /// exception, such as a bad duration string or an unknown content id, yields an empty model
        /// with no id.
        /// </summary>
        private PlayListMermoryViewModel CreatePlayListsToSys(GeneratePlayListViewModel data)
        {
            PlayListMermoryViewModel result = new PlayListMermoryViewModel { };
            try
            {
                PlayListContents playListContents = new PlayListContents
                {
                    ContentsName = data.name,
                    ContentsType = ContentsTypes.PlayList
                };
                PlayListContents value = (PlayListContents)CmsFactory.Defalut.CreateContent(playListContents);
                value.ContentsName = data.name;
                value.VersionId = Guid.NewGuid().ToString();

                value.ResoutionScale = data.aspectRatio;



                foreach (PlayListItemViewModel item in data.items.OrderBy((PlayListItemViewModel t) => t.order))
                {
                    var conteDate = CmsDataManager.Default.GetContents(item.contentId);
                    string fileName = "";
                    long defaultDuration = 0;
                    long duration = 0;
                    long fileSize = 0;

                    // Duration text must have at least three colon-separated numbers. For example,
                    // "00:01:30" gives 0·3600 + 1·60 + 30 = 90 seconds, while "1:30" makes the
                    // index access throw.
                    string[] tmpTimeArray = item.duration.Split(":");
                    long hoursT = long.Parse(tmpTimeArray[0]);
                    long minutesT = long.Parse(tmpTimeArray[1]);
                    long secondsT = long.Parse(tmpTimeArray[2]);
                    duration = hoursT * 60 * 60 + minutesT * 60 + secondsT;

                    // Images get a fixed default duration of 5, and every other type takes the
                    // video's stored Duration.
                    if (conteDate.ContentsType == ContentsTypes.Image)
                    {
                        ImageContents crunt = conteDate as ImageContents ?? new ImageContents();
                        fileName = crunt.ContentsPath;
                        defaultDuration = 5;
                        fileSize = crunt.FileSize;
                    }
                    else
                    {
                        VideoContents crunt = conteDate as VideoContents ?? new VideoContents();
                        fileName = crunt.ContentsPath;
                        // Reading the first stream throws when the video has no streams, which
                        // sends control to the catch below.
                        VideoStreamInformation videoStream = crunt.VideoStreamList[0];
                        defaultDuration = crunt.Duration;
                        fileSize = crunt.FileSize;
                    }
                    PlayItemInformation playItemInformation = new PlayItemInformation
                    {
                        ContentsName = conteDate.ContentsName,
                        ContentsType = conteDate.ContentsType
                    };
                    // The factory registers the play item and returns the object that receives the
                    // source path, durations and playlist link.
                    PlayItemInformation plicontents = (PlayItemInformation)CmsFactory.Defalut.CreateContent(playItemInformation);
                    plicontents.ContentsName = playItemInformation.ContentsName;
                    plicontents.SourcePath = fileName;
                    plicontents.Duration = duration;
                    plicontents.MediaId = conteDate.ContentsId;
                    plicontents.ContentsType = conteDate.ContentsType;
                    plicontents.PlaylistId = value.ContentsId;
                    plicontents.DefaultDuration = defaultDuration;
                    plicontents.FileSize = fileSize;
                    value.PlayItemList.Add(plicontents);

                    // These fields are overwritten on each pass; after the loop, order holds the
                    // last sorted item's order, and with no items the result keeps an empty id.
                    result.aspectRatio = data.aspectRatio;
                    result.name = data.name;
                    result.items = data.items;
                    result.id = value.ContentsId;
                    result.order = item.order;
                }



            }
            catch
            {
                result = new PlayListMermoryViewModel { };
            }

            return result;
        }

        /// <summary>
        /// Builds a time table with one entry per request entry, with times stored as whole seconds
        /// and a "00:00:00" day start. It registers the time table through the factory and sets the
        /// name and tag colour bytes on the returned object. A tagColor the converter cannot parse
        /// throws to the caller.
        /// </summary>
        private TimeTableContents CreateTimeTableToSys(GenerateTimeTableViewModel data)
        {
            TimeTableContents timeTableContents = new TimeTableContents();
            timeTableContents.ContentsName = data.name;

            timeTableContents.DayStaTime = "00:00:00";
            timeTableContents.ContentsId = Guid.NewGuid().ToString();

            if (data.entries.Any())
            {
                foreach (var item in data.entries)
                {
                    // A failed parse leaves a zero span. For example, "08:00:00" to "09:30:00"
                    // gives InTime 28800, OutTime 34200 and Duration 5400.
                    TimeSpan.TryParse(item.startTime, out TimeSpan inlutSpan);
                    TimeSpan.TryParse(item.endTime, out TimeSpan outlutSpan);
                    var inTime = inlutSpan.TotalSeconds;
                    var outTime = outlutSpan.TotalSeconds;
                    long TotalStaTime = (long)inTime;
                    long TotalEndTime = (long)outTime;

                    timeTableContents.PlayListInfoList.Add(new PlayListInformation
                    {
                        PlayListContentId = item.playlistId,
                        InTime = TotalStaTime,
                        OutTime = TotalEndTime,
                        Duration = TotalEndTime - TotalStaTime,
                    });
                }
            }

            SolidColorBrush colorBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(data.tagColor));
            TimeTableContents createdTimeTable = (TimeTableContents)CmsFactory.Defalut.CreateContent(timeTableContents);
            createdTimeTable.ContentsName = data.name;
            createdTimeTable.TagColorA = colorBrush.Color.A;
            createdTimeTable.TagColorG = colorBrush.Color.G;
            createdTimeTable.TagColorB = colorBrush.Color.B;
            createdTimeTable.TagColorR = colorBrush.Color.R;

            return createdTimeTable;

        }



        /// <summary>
        /// Rewrites the cached playlist's name, VersionId and items from the request, with the same
        /// per-item rules as CreatePlayListsToSys. It has no try block, so an exception part way
        /// through leaves PlayItemList cleared and only partly rebuilt, and the exception
        /// propagates to UpdatePlayLists. An id that is not a playlist returns an empty model.
        /// </summary>
        private PlayListMermoryViewModel UpdatePlayListToSys(string playlist_id, UpdatePlayListViewModel data)
        {
            PlayListMermoryViewModel result = new PlayListMermoryViewModel { };
            PlayListContents palyListContents = CmsDataManager.Default.GetContents(playlist_id) as PlayListContents;

            if (palyListContents!=null)
            {
                palyListContents.ContentsName = data.name;
                palyListContents.VersionId = Guid.NewGuid().ToString();
                // Existing items are dropped so that the list holds exactly the request's items
                // after the loop.
                palyListContents.PlayItemList.Clear();

                foreach (PlayListItemViewModel item in data.items.OrderBy((PlayListItemViewModel t) => t.order))
                {
                    var conteDate = CmsDataManager.Default.GetContents(item.contentId);
                    string fileName = "";
                    long defaultDuration = 0;
                    long duration = 0;
                    long fileSize = 0;

                    string[] tmpTimeArray = item.duration.Split(":");
                    long hoursT = long.Parse(tmpTimeArray[0]);
                    long minutesT = long.Parse(tmpTimeArray[1]);
                    long secondsT = long.Parse(tmpTimeArray[2]);
                    duration = hoursT * 60 * 60 + minutesT * 60 + secondsT;

                    if (conteDate.ContentsType == ContentsTypes.Image)
                    {
                        ImageContents crunt = conteDate as ImageContents ?? new ImageContents();
                        fileName = crunt.ContentsPath;
                        defaultDuration = 5;
                        fileSize = crunt.FileSize;
                    }
                    else
                    {
                        VideoContents crunt = conteDate as VideoContents ?? new VideoContents();
                        fileName = crunt.ContentsPath;
                        VideoStreamInformation videoStream = crunt.VideoStreamList[0];
                        defaultDuration = crunt.Duration;
                        fileSize = crunt.FileSize;
                    }
                    PlayItemInformation playItemInformation = new PlayItemInformation
                    {
                        ContentsName = conteDate.ContentsName,
                        ContentsType = conteDate.ContentsType
                    };
                    PlayItemInformation plicontents = (PlayItemInformation)CmsFactory.Defalut.CreateContent(playItemInformation);
                    plicontents.ContentsName = playItemInformation.ContentsName;
                    plicontents.SourcePath = fileName;
                    plicontents.Duration = duration;
                    plicontents.MediaId = conteDate.ContentsId;
                    plicontents.ContentsType = conteDate.ContentsType;
                    plicontents.PlaylistId = palyListContents.ContentsId;
                    plicontents.DefaultDuration = defaultDuration;
                    plicontents.FileSize = fileSize;
                    palyListContents.PlayItemList.Add(plicontents);

                    result.name = data.name;
                    result.items = data.items;
                    result.id = palyListContents.ContentsId;
                    result.order = item.order;
                }
            }
            else
            {
                result = new PlayListMermoryViewModel { };
            }



            return result;
        }


        private BaseContents GetContentsDetial(string content_id)
        {
            return CmsDataManager.Default.GetContents(content_id);
        }

        /// <summary>
        /// Counts cached playlists whose name matches exactly, which is case-sensitive.
        /// </summary>
        private int GetPlayListsCount(string playlist_name)
        {
            return CmsDataManager.Default.PlayListList.Where(pl => pl.ContentsName == playlist_name).Count();
        }

        private BaseContents GetPlayListsDetial(string playlist_id)
        {
            // The as cast yields null when the id belongs to another content kind, so callers
            // treat that the same as not found.
            return CmsDataManager.Default.GetContents(playlist_id) as PlayListContents;
        }

        /// <summary>
        /// Finds a cached group by name and id, by name only or by id only, depending on which
        /// arguments are non-empty. Both empty returns null; with both given, a group must match
        /// both.
        /// </summary>
        private GroupContents GetGroupDetial(string content_name, string content_Id)
        {
            if (!String.IsNullOrEmpty(content_name) && !string.IsNullOrEmpty(content_Id))
            {
                return CmsDataManager.Default.GroupList.FirstOrDefault(pl => pl.ContentsName == content_name && pl.ContentsId == content_Id);
            }
            else if (!String.IsNullOrEmpty(content_name))
            {
                return CmsDataManager.Default.GroupList.FirstOrDefault(pl => pl.ContentsName == content_name);
            }
            else if (!string.IsNullOrEmpty(content_Id))
            {
                return CmsDataManager.Default.GroupList.FirstOrDefault(pl => pl.ContentsId == content_Id);
            }

            return null;
        }

        /// <summary>
        /// Finds a device at data.ipAddress by searching from each local IPv4 address until one
        /// search returns devices. It checks capacity, creates and sets up an FmpObject, and adds
        /// it to the group's cached FmpList under a default name derived from data.name. Every
        /// failure, including exceptions, returns a new FmpObject without any of these settings,
        /// which callers test through IsConnectSuccess.
        /// </summary>
        private FmpObject CreateMediaProcessorstoSys(string group_id, GenerateMediaProcessorsViewModel data)
        {


            try
            {
                List<string> adds = _helper.GetAllIPv4Addresses();

                ProjectorScanController projectorScanController = new ProjectorScanController();
                // A port value outside the ushort range makes this conversion throw, which the
                // catch turns into the empty result.
                uint port = Convert.ToUInt16(UriConstant.Port);
                List<FmpDeviceInfo> fmpDeviceInfos = new List<FmpDeviceInfo> { };
                foreach (string add in adds)
                {
                    List<FmpDeviceInfo> foundOnAddress = projectorScanController.SearchFmpDevice(data.userName, data.password, port, add);
                    if (foundOnAddress.Any())
                    {
                        fmpDeviceInfos.AddRange(foundOnAddress);
                        break;
                    }
                }

                // Accepted only if some found device's first entry has the requested IP address;
                // the data used below is still taken from the first device found.
                if (fmpDeviceInfos.Count > 0 && fmpDeviceInfos.Any(sd => sd.devideInfoList[0].szIpAddress == data.ipAddress))
                {

                    List<FmpDeviceModel> fmpDeviceModels = new List<FmpDeviceModel>();
                    List<FmpObject> allregestList = new List<FmpObject>();
                    VisualDeviceInfo info = fmpDeviceInfos[0].devideInfoList[0];
                    // One model is built per output of the first device, but only the output at
                    // index 0 is marked checked, so selectCount is 1 whenever the device has an
                    // output.
                    for (int sw = 0; sw < fmpDeviceInfos[0].dwOutputNum; sw++)
                    {
                        FmpDeviceModel tmpInfo = new FmpDeviceModel
                        {

                            DataIndex = fmpDeviceModels.Count,
                            IpAddress = fmpDeviceInfos[0].devideInfoList[sw].szIpAddress,
                            Name = fmpDeviceInfos[0].devideInfoList[sw].szNickname,
                            VersionText = _mediaProcService.GetFirmWareVersion(fmpDeviceInfos[0].devideInfoList[sw].szIpAddress, data.userName, data.password, data.password, port)
                        };

                        if (sw == 0)
                        {
                            tmpInfo.Model = fmpDeviceInfos[0].devideInfoList[sw].szModelName;
                            tmpInfo.IsVisible = "Visible";
                            tmpInfo.DeviceInfo = fmpDeviceInfos[0];
                            tmpInfo.IsChecked = true;
                            tmpInfo.IsEnabled = true;
                        }

                        fmpDeviceModels.Add(tmpInfo);
                    }
                    int selectCount = 0;
                    for (int sw = 0; sw < fmpDeviceModels.Count; sw++)
                    {
                        if (fmpDeviceModels[sw].IsChecked)
                        {
                            selectCount++;
                        }
                    }

                    // Capacity counts processors across all groups. For example, with Maximum 8
                    // and 8 already registered, 8 + 1 > 8 rejects the new one.
                    if (CmsDataManager.Default.GroupList.SelectMany(group => group.FmpList).Count() + selectCount > LorviZa.Utilities.Utilities.Maximum)
                    {
                        return new FmpObject();


                    }

                    // With no outputs the list is empty and this index throws, which ends in the
                    // catch.
                    FmpDeviceModel fmpDeviceInfo = fmpDeviceModels[0];
                    FmpObject reg_object = new FmpObject();

                    FmpObject fmpObject = (FmpObject)IIAObjectFactory.Default.CreateObjectCMS(reg_object, "");
                    fmpObject.FmpInfo.IpAddress = fmpDeviceInfo.IpAddress;
                    fmpObject.FmpInfo.UserId = data.userName;
                    fmpObject.FmpInfo.Password = data.password;
                    fmpObject.FmpInfo.ModelName = fmpDeviceInfo.Model;
                    fmpObject.FmpInfo.HasHapCodec = FmpHelper.CheckHasHapCodec(fmpDeviceInfo.Model, fmpDeviceInfo.VersionText);
                    fmpObject.ObjName = fmpDeviceInfo.Name;
                    // The controller is fetched by the new object's id and set up with a
                    // one-element device array holding only its IP address.
                    FmpController fmpController = (FmpController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.FmpController, fmpObject.ObjId);
                    VisualDeviceInfo[] deviceArray = new VisualDeviceInfo[1];
                    deviceArray[0].szIpAddress = fmpObject.FmpInfo.IpAddress;
                    string UserId = fmpObject.FmpInfo.UserId;
                    string pwd = fmpObject.FmpInfo.Password;
                    fmpController.SetupDevice(1, deviceArray, UserId, pwd, pwd);
                    allregestList.Add(fmpObject);



                    foreach (FmpObject fmp in allregestList)
                    {
                        if (fmp != null)
                        {
                            // The nickname read from the device is replaced by the default name
                            // built from the request's name before the processor joins the group.
                            string str = LorviZa.Utilities.Utilities.GetFmpDefaultName(data.name);
                            fmp.ObjName = str;
                            ((GroupContents)CmsDataManager.Default.GetContents(group_id)).FmpList.Add(fmp);                      

                            FmpItem fmpItem = new FmpItem();
                            fmpItem.Fmp = fmp;
                            fmpItem.IsChecked = true;
                            fmpItem.IsConnectSuccess = true;
                            fmpItem.ParentId = group_id;
                            fmpItem.Fmp.IsConnectSuccess = true;
                            fmpItem.Fmp.IsSelected = true;
                           

                        }

                    }


                    return fmpObject;

                }

                return new FmpObject();
            }
            catch (Exception)
            {
                return new FmpObject();

            }




        }

        /// <summary>
        /// Rewrites the address, credentials and name of the cached processor that matches both id
        /// and IP. It confirms the device on the processor port, sets IsConnectSuccess from that
        /// result, and re-runs controller setup. A missing group, a missing processor or any
        /// exception returns a new FmpObject without these settings.
        /// </summary>
        private FmpObject UpdateMediaProcessorstoSys(string group_id, string media_processor_id, GenerateMediaProcessorsViewModel data)
        {
            try
            {
                GroupContents groupContents = CmsDataManager.Default.GroupList.FirstOrDefault(pl => pl.ContentsId == group_id);
                ProjectorScanController projectorScanController = new ProjectorScanController();
                uint port = Convert.ToUInt16(UriConstant.Port);
                List<string> adds = _helper.GetAllIPv4Addresses();
                // The search result is not kept. An empty address list makes adds[0] throw, which
                // the catch turns into the empty result.
                projectorScanController.SearchFmpDevice(data.userName, data.password, port, adds[0]);

                

                var allRegestList = (CmsDataManager.Default.GroupList.SelectMany(group => group.FmpList)).ToList();



                // The null-conditional covers a missing group, which, like a missing processor,
                // leads to the empty result.
                FmpObject fmpObject = groupContents?.FmpList.FirstOrDefault(f => f.ObjId == media_processor_id && f.FmpInfo.IpAddress.Equals(data.ipAddress));

                if (fmpObject == null)
                {
                    return new FmpObject();
                }





                VisualDeviceInfo deviceInfo = default;
                ResResult resResult = CmsDataManager.Default.ConfirmDeviceinformation(data.ipAddress, LorviZa.Utilities.Utilities.FMP_PORT, data.userName, data.password, ref deviceInfo);
                // The cached fields are overwritten before the confirmation result is checked, so
                // even a failed confirmation leaves the new values in memory.
                fmpObject.FmpInfo.IpAddress = data.ipAddress;
                fmpObject.FmpInfo.UserId = data.userName;
                fmpObject.FmpInfo.Password = data.password;
                fmpObject.ObjName = data.name;
                fmpObject.IsConnectSuccess = true;
                FmpController fmpController = (FmpController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.FmpController, fmpObject.ObjId);

                if (!resResult.Result)
                {
                    fmpObject.IsConnectSuccess = false;
                }

                VisualDeviceInfo[] deviceArray = new VisualDeviceInfo[1];
                deviceArray[0].szIpAddress = fmpObject.FmpInfo.IpAddress;
                string UserId = fmpObject.FmpInfo.UserId;
                string pwd = fmpObject.FmpInfo.Password;
                // Setup runs whether or not confirmation succeeded; only IsConnectSuccess records
                // the outcome.
                fmpController.SetupDevice(1, deviceArray, UserId, pwd, pwd);



                return fmpObject;

            }
            catch (Exception)
            {
                return new FmpObject();

            }





        }

        
        /// <summary>
        /// Finds a cached time table by name and id, by name only or by id only, depending on which
        /// arguments are non-empty. Both empty returns null.
        /// </summary>
        private TimeTableContents GetTimeTableDetial(string content_name, string content_Id)
        {
            if (!String.IsNullOrEmpty(content_name) && !string.IsNullOrEmpty(content_Id))
            {
                return CmsDataManager.Default.TimeTableList.FirstOrDefault(pl => pl.ContentsName == content_name && pl.ContentsId == content_Id);
            }
            else if (!String.IsNullOrEmpty(content_name))
            {
                return CmsDataManager.Default.TimeTableList.FirstOrDefault(pl => pl.ContentsName == content_name);
            }
            else if (!string.IsNullOrEmpty(content_Id))
            {
                return CmsDataManager.Default.TimeTableList.FirstOrDefault(pl => pl.ContentsId == content_Id);
            }

            return null;
        }
        

        /// <summary>
        /// Parses the request dates, registers a new schedule and fills its per-day entries. A
        /// repeated schedule gets one entry for each day from start to end inclusive that falls on
        /// a selected weekday. A daily schedule gets a single entry for its date. Every entry links
        /// to data.timetableId.
        /// </summary>
        private ScheduleContents CreateScheduleToSys(GenerateScheduleViewModel data)
        {

            DateTime startData = DateTime.MinValue;
            DateTime endData = DateTime.MinValue;
            // Each date that is not parsed, or whose type does not use it, stays
            // DateTime.MinValue.
            DateTime drunData = DateTime.MinValue;

            if (data.type == "daily")
            {
                DateTime.TryParse(data.date, out drunData);
            }

            if (data.type == "repeated")
            {
                DateTime.TryParse(data.startDate, out startData);
                DateTime.TryParse(data.endDate, out endData);
                drunData = startData;
            }




            ScheduleContents m_content = new ScheduleContents();
            m_content.ContentsName = data.name;

            ScheduleContents scheduleContents = (ScheduleContents)CmsFactory.Defalut.CreateContent(m_content);

            scheduleContents.DayStaTime = IIAConstant.START_TIME_ZERO;


            if (data.type == "repeated")
            {
                List<int> daysOfWeekList = new List<int>();
                // Indices follow DayOfWeek numbering (Sunday 0 to Saturday 6), so they can be
                // compared directly with (int)day.DayOfWeek below.
                if (data.daysOfWeek.Any(mm => mm.ToLower() == "sun"))
                {
                    daysOfWeekList.Add(0);
                    scheduleContents.HasSunday = true;
                }
                if (data.daysOfWeek.Any(mm => mm.ToLower() == "mon"))
                {
                    daysOfWeekList.Add(1);
                    scheduleContents.HasMonday = true;
                }
                if (data.daysOfWeek.Any(mm => mm.ToLower() == "tue"))
                {
                    daysOfWeekList.Add(2);
                    scheduleContents.HasTuesday = true;
                }
                if (data.daysOfWeek.Any(mm => mm.ToLower() == "wed"))
                {
                    daysOfWeekList.Add(3);
                    scheduleContents.HasWednesday = true;
                }
                if (data.daysOfWeek.Any(mm => mm.ToLower() == "thu"))
                {
                    daysOfWeekList.Add(4);
                    scheduleContents.HasThursday = true;
                }
                if (data.daysOfWeek.Any(mm => mm.ToLower() == "fri"))
                {
                    daysOfWeekList.Add(5);
                    scheduleContents.HasFriday = true;
                }
                if (data.daysOfWeek.Any(mm => mm.ToLower() == "sat"))
                {
                    daysOfWeekList.Add(6);
                    scheduleContents.HasSaturday = true;
                }

                // Equal start and end dates give at most one entry, and only when that day is
                // selected.
                if (endData == startData)
                {
                    DateTime day = startData.AddDays(0);
                    if (daysOfWeekList.Contains((int)day.DayOfWeek))
                    {
                        var dayInfo = new DayInfoContents();
                        dayInfo.DateTime = day;
                        dayInfo.TimeTableId = data.timetableId;
                        dayInfo.IsWeek = true;
                        scheduleContents.DayInfoList.Add(dayInfo);
                    }
                }
                else
                {
                    // interval.Days counts whole days and the loop includes both ends. For
                    // example, a Monday start and the following Sunday end give Days = 6 and seven
                    // passes; with "mon" and "wed" selected that adds two entries. An end date
                    // before the start makes Days negative, so no entries are added.
                    TimeSpan interval = endData - startData;
                    int daysInInterval = interval.Days;

                    for (int i = 0; i <= daysInInterval; i++)
                    {
                        DateTime day = startData.AddDays(i);
                        if (daysOfWeekList.Contains((int)day.DayOfWeek))
                        {
                            var dayInfo = new DayInfoContents();
                            dayInfo.DateTime = day;
                            dayInfo.TimeTableId = data.timetableId;
                            dayInfo.IsWeek = true;

                            scheduleContents.DayInfoList.Add(dayInfo);
                        }
                    }
                }
            }
            else
            {

                // The daily entry is added even when the date could not be parsed, in which case
                // it holds DateTime.MinValue.
                var dayInfo = new DayInfoContents();
                dayInfo.DateTime = drunData;
                dayInfo.TimeTableId = data.timetableId;
                dayInfo.IsWeek = false;
                scheduleContents.DayInfoList.Add(dayInfo);
            }




            // For a repeated schedule CurrentDate is the start date, because drunData was set to
            // startData above.
            scheduleContents.CurrentDate = drunData;
            if (data.type == "repeated")
            {
                scheduleContents.StartDate = startData;
                scheduleContents.EndDate = endData;
            }




            return scheduleContents;


        }

        /// <summary>
        /// Finds a cached schedule by name and id, by name only or by id only, depending on which
        /// arguments are non-empty. Both empty returns null.
        /// </summary>
        private ScheduleContents GetScheduleDetial(string content_name, string content_Id)
        {
            if (!String.IsNullOrEmpty(content_name) && !string.IsNullOrEmpty(content_Id))
            {
                return CmsDataManager.Default.ScheduleList.FirstOrDefault(pl => pl.ContentsName == content_name && pl.ContentsId == content_Id);
            }
            else if (!String.IsNullOrEmpty(content_name))
            {
                return CmsDataManager.Default.ScheduleList.FirstOrDefault(pl => pl.ContentsName == content_name);
            }
            else if (!string.IsNullOrEmpty(content_Id))
            {
                return CmsDataManager.Default.ScheduleList.FirstOrDefault(pl => pl.ContentsId == content_Id);
            }

            return null;
        }

        /// <summary>
        /// Rebuilds an existing cached schedule in place using the same date and weekday rules as
        /// CreateScheduleToSys. The name, day entries and weekday flags are reset before the new
        /// values are applied, so nothing from the old settings carries over.
        /// </summary>
        private ScheduleContents UpdateScheduleToSys(string schedule_Id, GenerateScheduleViewModel data)
        {

            DateTime startData = DateTime.MinValue;
            DateTime endData = DateTime.MinValue;
            DateTime drunData = DateTime.MinValue;

            if (data.type == "daily")
            {
                DateTime.TryParse(data.date, out drunData);
            }

            if (data.type == "repeated")
            {
                DateTime.TryParse(data.startDate, out startData);
                DateTime.TryParse(data.endDate, out endData);
                drunData = startData;
            }
            // First throws when no schedule has this id; UpdateSchedule checks for the id before
            // calling, so the lookup succeeds there.
            ScheduleContents scheduleContents = CmsDataManager.Default.ScheduleList.First(mm => mm.ContentsId == schedule_Id);

            scheduleContents.ContentsName = data.name;
            // Clearing the entries and all seven flags means a switch from repeated to daily
            // leaves no weekday flags set.
            scheduleContents.DayInfoList.Clear();
            scheduleContents.HasSunday = false;
            scheduleContents.HasMonday = false;
            scheduleContents.HasTuesday = false;
            scheduleContents.HasWednesday = false;
            scheduleContents.HasThursday = false;
            scheduleContents.HasFriday = false;
            scheduleContents.HasSaturday = false;


            if (data.type == "repeated")
            {
                List<int> daysOfWeekList = new List<int>();
                if (data.daysOfWeek.Any(mm => mm.ToLower() == "sun"))
                {
                    daysOfWeekList.Add(0);
                    scheduleContents.HasSunday = true;
                }
                if (data.daysOfWeek.Any(mm => mm.ToLower() == "mon"))
                {
                    daysOfWeekList.Add(1);
                    scheduleContents.HasMonday = true;
                }
                if (data.daysOfWeek.Any(mm => mm.ToLower() == "tue"))
                {
                    daysOfWeekList.Add(2);
                    scheduleContents.HasTuesday = true;
                }
                if (data.daysOfWeek.Any(mm => mm.ToLower() == "wed"))
                {
                    daysOfWeekList.Add(3);
                    scheduleContents.HasWednesday = true;
                }
                if (data.daysOfWeek.Any(mm => mm.ToLower() == "thu"))
                {
                    daysOfWeekList.Add(4);
                    scheduleContents.HasThursday = true;
                }
                if (data.daysOfWeek.Any(mm => mm.ToLower() == "fri"))
                {
                    daysOfWeekList.Add(5);
                    scheduleContents.HasFriday = true;
                }
                if (data.daysOfWeek.Any(mm => mm.ToLower() == "sat"))
                {
                    daysOfWeekList.Add(6);
                    scheduleContents.HasSaturday = true;
                }

                if (endData == startData)
                {
                    DateTime day = startData.AddDays(0);
                    if (daysOfWeekList.Contains((int)day.DayOfWeek))
                    {
                        var dayInfo = new DayInfoContents();
                        dayInfo.DateTime = day;
                        dayInfo.TimeTableId = data.timetableId;
                        dayInfo.IsWeek = true;
                        scheduleContents.DayInfoList.Add(dayInfo);
                    }
                }
                else
                {
                    TimeSpan interval = endData - startData;
                    int daysInInterval = interval.Days;

                    for (int i = 0; i <= daysInInterval; i++)
                    {
                        DateTime day = startData.AddDays(i);
                        if (daysOfWeekList.Contains((int)day.DayOfWeek))
                        {
                            var dayInfo = new DayInfoContents();
                            dayInfo.DateTime = day;
                            dayInfo.TimeTableId = data.timetableId;
                            dayInfo.IsWeek = true;

                            scheduleContents.DayInfoList.Add(dayInfo);
                        }
                    }
                }
            }
            else
            {

                var dayInfo = new DayInfoContents();
                dayInfo.DateTime = drunData;
                dayInfo.TimeTableId = data.timetableId;
                dayInfo.IsWeek = false;
                scheduleContents.DayInfoList.Add(dayInfo);
            }




            scheduleContents.CurrentDate = drunData;
            if (data.type == "repeated")
            {
                scheduleContents.StartDate = startData;
                scheduleContents.EndDate = endData;
            }




            return scheduleContents;
        }

    }
}
