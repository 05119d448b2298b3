/*
 * Serves authenticated REST endpoints over the CMS data held in CmsDataManager.Default: media
 * contents, playlists, timetables, weekly schedules and media-processor groups. Read endpoints map
 * that shared store straight into view models, turning second counts into HH:mm:ss strings.
 * Create, update and delete calls go to ICMSSerivce, and the controller returns the service's
 * State as the status code. Playlist previews run in one of two places. One is a WPF window on
 * this machine, held in a static field and created, played and closed through the application
 * dispatcher. The other is a media processor, located by id across all groups and reached by JSON
 * posts through IDigestAuthHelper. The media-processor preview and send endpoints catch any
 * exception and report it as a 500 with its message.
 */
using IIAWebApi.Constant;
using IIAWebApi.Interface;
using IIAWebApi.Model;
using IIAWebApi.ViewModel;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.ViewModels.CMS.Playlist;
using LorviZa.Service;
using LorviZa.Utilities;
using Swashbuckle.AspNetCore.SwaggerGen;
using Microsoft.AspNetCore.Authentication;
using log4net;
using IIA.WebApi.DataModel;
using GarvoLio.Data;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IIAWebApi.Controllers;

/// <summary>
/// Every action requires a caller authenticated by the UniqueIdAuth scheme. Replies are built by
/// StatusCodeExtend from a status code, a message and an optional payload. Service results pass
/// their State, cast to int, as that status code.
/// </summary>
[Authorize(AuthenticationSchemes = "UniqueIdAuth")]
[ApiController]
[Route("api/cms/")]
public class CMSController : BaseController
{
    /// <summary>
    /// _helper supplies the file sizes, Base64 file reads and JSON parsing of device replies used
    /// by the actions below.
    /// </summary>
    private readonly IHelper _helper;
    /// <summary>
    /// _service receives the create, update and delete calls for contents, playlists, timetables,
    /// schedules and media processors. It also builds and sends playlists and schedule files to
    /// devices, and the controller only shapes its results.
    /// </summary>
    private readonly ICMSSerivce _service;

    private readonly IConfiguration _config;
    /// <summary>
    /// _mediaProcService is consulted once, just before a playlist is sent to a device, to stop
    /// pairs that CheckCannotPlayHAPError flags.
    /// </summary>
    private readonly IMediaProcService _mediaProcService;
    /// <summary>
    /// _digestAuthHelper posts a JSON body to a device URL with the device's stored user id and
    /// password and returns the reply as text.
    /// </summary>
    private readonly IDigestAuthHelper _digestAuthHelper;
    /// <summary>
    /// _project is used only to record a playlist id on a project after a playlist create or update
    /// that carries a nonzero projectId.
    /// </summary>
    private readonly IProjectService _project;
    /// <summary>
    /// _userContextProxy is called at the start of the playlist create and update actions.
    /// </summary>
    private readonly IUserContextProxy _userContextProxy;

    /// <summary>
    /// The local preview the API started (one at a time, as the program's preview window).
    /// </summary>
    private static LorviZa.Views.Windows.PlayListPreViewWindow? localPreview;

    /// <summary>
    /// All dependencies arrive through constructor injection. Apart from the static preview window,
    /// the controller keeps no state between requests.
    /// </summary>
    public CMSController(IHelper helper, ICMSSerivce service, IConfiguration config, IMediaProcService mediaProcService, IDigestAuthHelper digestAuthHelper, IProjectService project, IUserContextProxy userContextProxy)
    {
        _helper = helper;
        _service = service;
        _config = config;
        _mediaProcService = mediaProcService;
        _digestAuthHelper = digestAuthHelper;
        _project = project;
        _userContextProxy = userContextProxy;
    }


    #region contents

    /// <summary>
    /// Create a new contents
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    [HttpPost("contents")]
    public async Task<IActionResult> CreateContents([FromBody] GenerateContentViewModel data)
    {
        try
        {
            // The file path is the name appended to UriConstant.DefaultFolder after a backslash. A
            // name such as ..\other would resolve outside that folder, and the check below catches
            // it before the service sees the path.
            string path = UriConstant.DefaultFolder + @"\" + data.name;
            // A name that resolves outside the default folder gets a 400, and nothing is created.
            if (!IsInsideFolder(UriConstant.DefaultFolder + @"\", path))
            {
                return StatusCodeExtend(400, "invalid content name");
            }
            // The service receives the full path, not the bare name, together with the project id.
            // Its State becomes the status code and its Data the payload.
            var res = await _service.CreateContent(data.projectId, path);

            return StatusCodeExtend((int)res.State, res.Message, res.Data);
        }
        catch (Exception e)
        {
            // Any exception inside the try, such as a null body or a path that GetFullPath
            // rejects, becomes a 500 carrying the exception message.
            return StatusCodeExtend(500, e.Message);
        }

    }

    /// <summary>
    /// Tests containment by comparing fully resolved paths, so . and .. segments collapse before
    /// the prefix test. Example: base C:\Media\ and path C:\Media\..\Temp\a resolve to C:\Media\
    /// and C:\Temp\a. The second does not start with the first, so the result is false.
    /// </summary>
    private static bool IsInsideFolder(string baseFolder, string path)
    {
        string root = System.IO.Path.GetFullPath(baseFolder);
        // The root must end in a separator so that a sibling folder sharing the prefix, such as
        // C:\MediaOld next to C:\Media, does not count as inside.
        if (!System.IO.Path.EndsInDirectorySeparator(root))
        {
            root += System.IO.Path.DirectorySeparatorChar;
        }
        string full = System.IO.Path.GetFullPath(path);
        // Case is ignored in the prefix test, so C:\MEDIA\a counts as inside C:\Media\.
        return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Delete a contents
    /// </summary>
    /// <param name="content_id"></param>
    /// <returns></returns>
    [HttpDelete("contents/{content_id}")]
    public async Task<IActionResult> DeleteContents(string content_id,int projectId)
    {
        // Deletion is handed to the service whole. content_id binds from the route and projectId
        // from the query string, and the reply carries only State and Message.
        var result = await _service.DeleteContent(content_id, projectId);

        return StatusCodeExtend((int)result.State, result.Message);
    }

    /// <summary>
    /// Update a contents
    /// </summary>
    /// <param name="content_id"></param>
    /// <param name="data"></param>
    /// <returns></returns>
    [HttpPut("contents/{content_id}")]
    public async Task<IActionResult> UpdateContents(string content_id,int projectId, [FromBody] UpdateContentViewModel data)
    {
        // The update also takes content_id from the route and projectId from the query string,
        // with the changes in the body; no payload is returned.
        var result = await _service.UpdateContent(content_id,projectId, data);

        return StatusCodeExtend((int)result.State, result.Message);
    }

    /// <summary>
    /// Get contents list
    /// </summary>
    /// <returns></returns>
    [HttpGet("contents")]
    public IActionResult GetContentList()
    {
        // Reads straight from the shared ContentsList instead of going through the service, so the
        // reply reflects the store as it is at this moment.
        List<ContentListViewModel> result = new List<ContentListViewModel>();
        foreach (BaseContents cc in CmsDataManager.Default.ContentsList)
        {
            ContentListViewModel content = new ContentListViewModel();
            content.id = cc.ContentsId;
            content.name = cc.ContentsName;
            string strType = "";
            string strPath = "";
            string strFormat = "";
            string strResolution = "";
            string strDuration = "";
            long filesize = 0;
            // Only static images and videos are processed among CMS contents
            if ((cc.ContentsType == ContentsTypes.Video) || (cc.ContentsType == ContentsTypes.Image)) 
            {
                if (cc.ContentsType == ContentsTypes.Image)
                {
                    // The as-cast with a fallback instance keeps ec non-null even if the object is
                    // not an ImageContents.
                    ImageContents ec = cc as ImageContents ?? new ImageContents();
                    strPath = ec.ContentsPath;
                    strType = "still_image";
                    Resolution reso = ec.ImageInfo.ResolutionInfo;
                    strResolution = $"{reso.Width}x{reso.Height}";
                    // Still images report a fixed duration string and leave format as an empty
                    // string.
                    strDuration = "00:00:05";
                    filesize = ec.FileSize;
                }
                else
                {
                    VideoContents vc = cc as VideoContents ?? new VideoContents();
                    strPath = vc.ContentsPath;
                    strType = "movie";
                    // Only the first video stream is read for format and resolution, so a video
                    // needs at least one stream or the indexing throws. Codecs other than the four
                    // named map to OTHER.
                    VideoStreamInformation vsi = vc.VideoStreamList[0];
                    if (CodecTypes.H264 == vsi.CodecType)
                        strFormat = "H264";
                    else if (CodecTypes.HEVC == vsi.CodecType)
                        strFormat = "HEVC";
                    else if (CodecTypes.HAP == vsi.CodecType)
                        strFormat = "HAP";
                    else if (CodecTypes.AAC == vsi.CodecType)
                        strFormat = "AAC";
                    else
                        strFormat = "OTHER";
                    Resolution reso = vsi.ResolutionInfo;
                    strResolution = $"{reso.Width}x{reso.Height}";
                    // Duration is whole seconds multiplied by 10,000,000 ticks per second.
                    // Example: 3725 becomes 1 h 2 min 5 s, printed as 01:02:05. TimeSpan.Hours
                    // excludes whole days, so 90000 seconds prints as 01:00:00.
                    TimeSpan t = new TimeSpan(10000000L * vc.Duration);
                    long l_hour = t.Hours;
                    long l_minute = t.Minutes;
                    long l_second = t.Seconds;
                    strDuration = $"{l_hour:00}:{l_minute:00}:{l_second:00}";
                    filesize = vc.FileSize;
                }
                content.type = strType;
                content.format = strFormat;
                content.resolution = strResolution;
                content.duration = strDuration;
                content.path = strPath;
                // A stored size of zero is treated as unknown, and the size is then read from the
                // file at strPath.
                if (filesize == 0)
                    content.filesize = _helper.GetFileSize(strPath);
                else
                    content.filesize = filesize;
                result.Add(content);
            }
        }
        return StatusCodeExtend(200, "", result);
    }

    /// <summary>
    /// Get contents detail
    /// </summary>
    /// <param name="content_id"></param>
    /// <returns></returns>
    [HttpGet("contents/{content_id}")]
    public IActionResult GetContentDetail(string content_id)
    {
        // GetContents looks the id up in the shared store. A null result means there is no such
        // content and yields a 400.
        var content = CmsDataManager.Default.GetContents(content_id);
        if (content != null)
        {
            string strType = "";
            string strPath = "";
            string strDuration = "";
            // Anything other than an image takes the video branch. An object that is not a
            // VideoContents is read through an empty VideoContents instance instead.
            if (content.ContentsType == ContentsTypes.Image)
            {
                ImageContents ec = content as ImageContents ?? new ImageContents();
                strPath = ec.ContentsPath;
                strType = "still_image";
                strDuration = "00:00:10";
            }
            else
            {
                VideoContents vc = content as VideoContents ?? new VideoContents();
                strPath = vc.ContentsPath;
                strType = "movie";
                // Same seconds-to-ticks conversion as the list action, with whole days likewise
                // left out of the hours.
                TimeSpan t = new TimeSpan(10000000L * vc.Duration);
                strDuration = $"{((long)t.Hours):00}:{((long)t.Minutes):00}:{((long)t.Seconds):00}";
            }

            // Only still images carry their file content as Base64; videos return an empty string
            // in that field.
            ContentDetailViewModel data = new ContentDetailViewModel()
            {
                id = content.ContentsId ?? "",
                name = content.ContentsName ?? "",
                path = strPath ?? "",
                type = strType ?? "",
                duration = strDuration ?? "",
                base64value = strType == "still_image" ? _helper.ConvertFileToBase64(strPath) : "",
            };
            
            return StatusCodeExtend(200,"",data);
        }
        return StatusCodeExtend(400, "content is not found.");
    }

    #endregion


    #region playlists

    /// <summary>
    /// Create a new playlists
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    [HttpPost("playlists")]
    public async Task<IActionResult> CreatePlayLists([FromBody] GeneratePlayListViewModel data)
    {
        _userContextProxy.GetCurrentUser();
        // The service creates the playlist first. Only when it reports Created and the body's
        // projectId is nonzero is the new id written to that project.
        ResultModel<PlayListViewModel> result = await _service.CreatePlayList(data);
        if (result.State == CustomizedStatusCode.Created && data.projectId != 0)
        {
            string playlist_id = result.Data.id;
            var project_data = new UpdateProjectPlaylistIdDataModel()
            {
                playlist_id = playlist_id,
            };
            // Links the project to the new playlist id. If this step fails, the reply is a 500
            // with an empty message, although the playlist itself stays created.
            var updateProject = await _project.UpdateProject(data.projectId, project_data, null);

            if (updateProject.State != CustomizedStatusCode.Updated)
            {
                return StatusCodeExtend(500,"");
            }

        }
        // The reply copies id, aspect ratio, items and name from the service's Data into a fresh
        // view model.
        return StatusCodeExtend((int)result.State, result.Message, new PlayListViewModel() { id = result.Data.id, aspectRatio = result.Data.aspectRatio, items = result.Data.items, name = result.Data.name });
    }

    /// <summary>
    /// Delete a playlists
    /// </summary>
    /// <param name="playlist_id"></param>
    /// <returns></returns>
    [HttpDelete("playlists/{playlist_id}")]
    public async Task<IActionResult> DeletePlayLists(string playlist_id,int projectId)
    {
        // Removal is left to the service, which gets the route id and the query-string projectId.
        var result = await _service.DeletePlayLists(playlist_id, projectId);
        return StatusCodeExtend((int)result.State, result.Message);
    }

    /// <summary>
    /// Update a playlists
    /// </summary>
    /// <param name="playlist_id"></param>
    /// <param name="data"></param>
    /// <returns></returns>
    [HttpPut("playlists/{playlist_id}")]
    public async Task<IActionResult> UpdatePlayLists(string playlist_id, int projectId ,[FromBody] UpdatePlayListViewModel data)
    {
        _userContextProxy.GetCurrentUser();
        // The service call uses the query-string projectId, while the project link below uses
        // data.projectId from the body. The link is written only when the update reports Updated
        // and that body value is nonzero.
        var result = await _service.UpdatePlayLists(playlist_id, projectId, data);
        if (result.State == CustomizedStatusCode.Updated &&  data.projectId != 0)
        {
            var project_data = new UpdateProjectPlaylistIdDataModel()
            {
                playlist_id = playlist_id,
            };
            // The route's playlist_id is written to the project. A failed project update turns an
            // otherwise successful playlist update into a 500.
            var updateProject = await _project.UpdateProject(data.projectId, project_data, null);

            if (updateProject.State != CustomizedStatusCode.Updated)
            {
                return StatusCodeExtend(500,"");
            }

        }

        return StatusCodeExtend((int)result.State, result.Message);
    }

    /// <summary>
    /// Get playlist list
    /// </summary>
    /// <returns></returns>
    [HttpGet("playlists")]
    public IActionResult GetPlayLists()
    {
        // Each stored playlist is copied to a view model. Its items keep their stored order and
        // get a zero-based order index, so three items get orders 0, 1 and 2.
        List<PlayListViewModel> result = new List<PlayListViewModel>();
        foreach (PlayListContents pc in CmsDataManager.Default.PlayListList)
        {
            PlayListViewModel item = new PlayListViewModel();
            item.name = pc.ContentsName;
            item.id = pc.ContentsId;
            item.aspectRatio = pc.ResoutionScale;
            int oidx = 0;
            foreach (PlayItemInformation pl in pc.PlayItemList)
            {
                PlayListItemViewModel vm = new PlayListItemViewModel();
                vm.contentId = pl.MediaId;
                // Item durations are whole seconds converted through ticks, so 75 gives 00:01:15;
                // whole days are left out as elsewhere.
                TimeSpan t = new TimeSpan(10000000L * pl.Duration);
                long l_hour = t.Hours;
                long l_minute = t.Minutes;
                long l_second = t.Seconds;
                string strDuration = $"{l_hour:00}:{l_minute:00}:{l_second:00}";
                vm.duration = strDuration;
                vm.order = oidx;
                item.items.Add(vm);
                ++oidx;
            }
            result.Add(item);

        }
        return StatusCodeExtend(200, "", result);
    }

    /// <summary>
    /// Get playlist detail
    /// </summary>
    /// <param name="playlist_id"></param>
    /// <returns></returns>
    [HttpGet("playlists/{playlist_id}")]
    public IActionResult GetPlayListDetail(string playlist_id)
    {
        var data = new PlayListDeitalViewModel();
        // The as-cast yields null both for an unknown id and for an id naming content that is not
        // a playlist, and either case gives the 400 below.
        var result = CmsDataManager.Default.GetContents(playlist_id) as PlayListContents;
        if (result != null)
        {
            // Unlike the list action, only the name and the items are filled in here; the id and
            // aspect ratio are not set.
            data.name = result.ContentsName;
            int oidx = 0;
            foreach (PlayItemInformation pl in result.PlayItemList)
            {
                PlayListItemViewModel vm = new PlayListItemViewModel();
                vm.contentId = pl.MediaId;
                TimeSpan t = new TimeSpan(10000000L * pl.Duration);
                long l_hour = t.Hours;
                long l_minute = t.Minutes;
                long l_second = t.Seconds;
                string strDuration = $"{l_hour:00}:{l_minute:00}:{l_second:00}";
                vm.duration = strDuration;
                vm.order = oidx;
                data.items.Add(vm);
                ++oidx;
            }
            return StatusCodeExtend(200, "", data);
        }
        return StatusCodeExtend(400, "play list is not found.");
    }

    /// <summary>
    /// Start playlist on LFD
    /// </summary>
    /// <param name="playlist_id"></param>
    /// <returns></returns>
    [HttpPost("playlists/{playlist_id}/preview/local/start")]
    public async Task<IActionResult> StartPlayListPreview(string playlist_id, string aspectRatio)
    {
        // The playlist must exist in the shared store. This check runs on the request thread
        // before any window work.
        if (!CmsDataManager.Default.PlayListList.Any(mm => mm.ContentsId == playlist_id))
        {
            return StatusCodeExtend(400, "play list is not found.");
        }
        // The preview window of the program plays the playlist on this machine's screen; its
        // Loaded handler opens the player, so Play is queued behind it.
        var dispatcher = System.Windows.Application.Current.Dispatcher;
        // WPF windows must be created and used on their UI thread, so the whole swap runs inside
        // Dispatcher.Invoke. It closes any earlier preview, creates and registers the new one, and
        // shows it.
        var window = dispatcher.Invoke(() =>
        {
            // Closing the previous window raises its Closed handler, which still finds
            // localPreview equal to that window and clears the field just before it is reassigned.
            localPreview?.Close();
            var preview = new LorviZa.Views.Windows.PlayListPreViewWindow(playlist_id);
            // The handler clears the static field only if it still points at this window. Closing
            // an older preview after a newer one replaced it therefore leaves the newer reference
            // in place.
            preview.Closed += (s, e) => { if (localPreview == preview) localPreview = null; };
            localPreview = preview;
            preview.Show();
            return preview;
        });
        // IsPlaying, read on the UI thread right after Play, alone decides between 200 "start ok"
        // and 500 "start error". The window stays open either way.
        bool playing = dispatcher.Invoke(() =>
        {
            window.Play();
            return window.IsPlaying;
        }, System.Windows.Threading.DispatcherPriority.Background);
        return playing ? StatusCodeExtend(200, "start ok") : StatusCodeExtend(500, "start error");
    }

    /// <summary>
    /// Stop playlist on LFD
    /// </summary>
    /// <param name="playlist_id"></param>
    /// <returns></returns>
    [HttpPost("playlists/{playlist_id}/preview/local/stop")]
    public async Task<IActionResult> StopPlayListPreview(string playlist_id)
    {
        // The static field is copied once, so the null check, the id check and the Close call all
        // act on the same window even if another request replaces it meanwhile.
        var preview = localPreview;
        // Stop acts only on the playlist currently previewed. A different id, or no preview at
        // all, gives a 400 and leaves any running preview as it is.
        if (preview == null || preview.PlayListId != playlist_id)
        {
            return StatusCodeExtend(400, "play list is not previewed.");
        }
        // Closing the window stops and releases its player.
        System.Windows.Application.Current.Dispatcher.Invoke(() => preview.Close());
        // Dispatcher.Invoke waits for Close to finish, and the window's Closed handler has reset
        // localPreview to null before this reply is sent.
        return StatusCodeExtend(200, "stop ok");
    }


    /// <summary>
    /// Pushes one playlist to one media processor and sets it looping. It locates the device and
    /// its group, wraps both in the models the service expects, and makes sure the group lists the
    /// playlist. It then checks playability, sends the playlist through the service, and posts the
    /// playlist name and a loop-on request to the device. Each failing step returns a 500 with its
    /// own message, and the reply is 200 only when both device posts report success.
    /// </summary>
    [HttpPost("playlists/{playlist_id}/preview/mediaprocessor/{media_processor_id}/send")]
    public async Task<IActionResult> SendMediaProcessorPreviewByPlayList(string playlist_id, string media_processor_id)
    {
        try
        {
            if (CmsDataManager.Default.GroupList.Any())
            {
                Boolean bFind = true;
                GroupContents? currentGroup = null;
                FmpObject? currentFmp = null;
                // The search stops at the first group whose FmpList holds the id, leaving
                // currentGroup as that group. If no group matches, bFind ends false and the 500
                // below is returned.
                foreach (var group in CmsDataManager.Default.GroupList)
                {
                    currentGroup = group;
                    currentFmp = group.FmpList.
                        FirstOrDefault(mm => mm.ObjId == media_processor_id);
                    bFind = currentFmp != null;
                    if (bFind)
                    {
                        break;
                    }
                }
                if (bFind == false || currentGroup == null || currentFmp == null)
                {
                    return StatusCodeExtend(500, "media processor not found");
                }
                List<PlaySyncAddPlaylistItemModel> SelectedPlaylistItems = new List<PlaySyncAddPlaylistItemModel>();
                List<FMPItemModel> SelectedFmps = new List<FMPItemModel>();
                // If the playlist id is unknown, SelectedPlaylistItems stays empty and the flow
                // ends with "play list not found" further down.
                if (CmsDataManager.Default.PlayListList.Any(mm => mm.ContentsId == playlist_id) == true)
                {
                    PlaySyncAddPlaylistItemModel item = new PlaySyncAddPlaylistItemModel(CmsDataManager.Default.PlayListList.
                        First(mm => mm.ContentsId == playlist_id));
                    SelectedPlaylistItems.Add(item);
                }
                // The device is wrapped with its group id and its current selection and connection
                // flags before UpdateConnectionStatus is called on the wrapper.
                var fmpItem = new FMPItemModel();
                fmpItem.FmpObj = currentFmp;
                fmpItem.ParentId = currentGroup.ContentsId;
                
                fmpItem.IsChecked = currentFmp.IsSelected;
                fmpItem.IsConnectSuccess = currentFmp.IsConnectSuccess;
                fmpItem.IsConnectionDrServer = currentFmp.IsConnectionDrServer;
                fmpItem.UpdateConnectionStatus();
                SelectedFmps.Add(fmpItem);
                #region for playlist
                if (SelectedPlaylistItems.Any(mm => mm.ContentId == playlist_id) == true)
                {
                    var selected = SelectedPlaylistItems.First(mm => mm.ContentId == playlist_id);
                    // The selected item is stamped with the current group's id, so it passes the
                    // ParentContentId checks applied to res below.
                    selected.IsSelected = true;
                    selected.IsEnabled = false;
                    selected.ParentContentId = currentGroup.ContentsId;
                    List<PlaySyncAddPlaylistItemModel> res = new List<PlaySyncAddPlaylistItemModel>();
                    res.Add(selected);
                    List<PlaylistItemModel> playlistItems = new List<PlaylistItemModel>();
                    // Each item of res becomes a PlaylistItemModel naming the group as parent.
                    // With the single item in res, playlistItems ends up holding one entry.
                    res
                    .ForEach(item => {
                        if (item.ParentContentId == currentGroup.ContentsId)
                        {
                            PlayListContents pc = item.PlaylistContent;
                            PlaylistItemModel pmm = new PlaylistItemModel()
                            {
                                PlaylistContent = pc,
                                ParentId = currentGroup.ContentsId,
                                ParentName = currentGroup.ContentsName,
                            };
                            playlistItems.Add(pmm);
                        }
                        
                    });
                    // When the group does not already list this playlist, the playlist is appended
                    // to the PlaylistContentsList of the group object returned by GetContents.
                    // This happens before any send, so a later failure does not undo it.
                    if (currentGroup.PlaylistContentsList.Any(mm => mm.ContentsId ==  playlist_id) == false)
                    {
                        res
                        .ForEach(item => {
                            if (item.ParentContentId == currentGroup.ContentsId)
                            {
                                PlayListContents pc = item.PlaylistContent;
                                GroupContents gc = CmsDataManager.Default.GetContents(currentGroup.ContentsId) as GroupContents;
                                gc.PlaylistContentsList.Add(pc);
                            }
                        }
                        );
                    }
                    List<PlaylistItemModel> PlaylistItemsCollection = new List<PlaylistItemModel>();
                    PlaylistItemModel entity = new PlaylistItemModel();
                    playlistItems.ForEach(item => {
                        PlaylistItemsCollection.Add(item);
                    }
                    );
                    if (PlaylistItemsCollection.Count > 0)
                    {
                        var find = PlaylistItemsCollection[0];
                    }
                        
                    // Once the playlist was found, each list holds exactly one entry here, so one
                    // device and one playlist are sent as a pair.
                    if (SelectedFmps.Count > 0 && PlaylistItemsCollection.Count > 0)
                    {
                        // check whether syncable or not
                        if (_mediaProcService.CheckCannotPlayHAPError(PlaylistItemsCollection, SelectedFmps) == true)
                        {
                            // A true result from the HAP check ends the flow with "sync error"
                            // before anything is sent.
                            return StatusCodeExtend(500,"sync error");
                        }
                        ResResult sendResult = new ResResult();
                        // The service reports success through the ref ResResult, not a return
                        // value. SelectedFmps[0] is the single device found above.
                        _service.SendPlayListToFmp(SelectedFmps[0], PlaylistItemsCollection, ref sendResult);
                        if (sendResult.Result == true)
                        {
                            var fmp = SelectedFmps[0].FmpObj;
                            if (fmp == null)
                            {
                                return StatusCodeExtend(500,"sync data error");
                            }
                            string userName = fmp.FmpInfo.UserId;
                            string password = fmp.FmpInfo.Password;
                            // The name is serialized with JsonConvert, so quotes and backslashes
                            // in it are escaped, and a null name becomes an empty string. Example:
                            // Lobby gives {"name":"Lobby"}.
                            string playListName = JsonConvert.SerializeObject(new { name = selected.PlaylistName ?? "" });
                            string setPlayListNameUrl = $"http://" + fmp.FmpInfo.IpAddress + UriConstant.SetPlaylistUrl;
                            string strResponse = await _digestAuthHelper.
                                    PostJsonWithDigestAuthAsync(setPlayListNameUrl, userName, password, playListName);
                            // Only the status field of the parsed reply is checked. Any value
                            // other than "success" ends the flow with "send Error".
                            RespFmpSysViewModel response = _helper.JsonConvertDeserializeObject<RespFmpSysViewModel>(strResponse);
                            if(response.status == "success")
                            {
                                // The same variable is reused for the second body, a fixed JSON
                                // object with state "1", posted to the loop-on path with the same
                                // credentials.
                                playListName = "{\"state\":\"1\"}";
                                string setLoopOnUrl = $"http://" + fmp.FmpInfo.IpAddress + UriConstant.LoopOnFmpUrl;
                                strResponse = await _digestAuthHelper.
                                    PostJsonWithDigestAuthAsync(setLoopOnUrl, userName, password, playListName);
                                 response = _helper.JsonConvertDeserializeObject<RespFmpSysViewModel>(strResponse);
                                if(response.status == "success")
                                {
                                    return StatusCodeExtend(200, "send ok");
                                }
                                else
                                {
                                    return StatusCodeExtend(500, "send Error");
                                }
                            }
                            else
                            {
                                return StatusCodeExtend(500, "send Error");
                            }
                            
                        }
                        else
                        {
                            return StatusCodeExtend(500, "sync data error");
                        }
                    }
                    return StatusCodeExtend(500, "play list or fmp not found");
                }
                return StatusCodeExtend(500, "play list not found");
                #endregion

            }
            return StatusCodeExtend(500, "group not found");
        }
        catch(Exception e)
        {
            return StatusCodeExtend(500, e.Message);
        }
    }



    /// <summary>
    /// Start playlist on ASD for preview
    /// </summary>
    /// <param name="playlist_id"></param>
    /// <returns></returns>
    [HttpPost("playlists/{playlist_id}/preview/mediaprocessor/{media_processor_id}/start")]
    public async Task<IActionResult> StartMediaProcessorPreview(string playlist_id, string media_processor_id)
    {
        // Finds the device by id across all groups, then posts an empty body to its play path.
        // playlist_id only has to name a known playlist; it is not included in the request sent to
        // the device.
        try
        {
            // With no groups at all there can be no device, so the reply is "group not found"
            // rather than "media processor not found".
            if (CmsDataManager.Default.GroupList.Any())
            {
                Boolean bFind = true;
                FmpObject? currentFmp = null;
                // The loop leaves currentFmp as the first match, or null when no group lists the
                // id.
                foreach (var group in CmsDataManager.Default.GroupList)
                {
                    currentFmp = group.FmpList.
                        FirstOrDefault(mm => mm.ObjId == media_processor_id);
                    bFind = currentFmp != null;
                    if (bFind)
                    {
                        break;
                    }
                }
                if (bFind == false || currentFmp == null)
                {
                    return StatusCodeExtend(500, "media processor not found");
                }
                if (CmsDataManager.Default.PlayListList.Any(mm => mm.ContentsId == playlist_id) == true)
                {
                    string userName = currentFmp.FmpInfo.UserId;
                    string password = currentFmp.FmpInfo.Password;
                    string setPlayOnUrl = $"http://" + currentFmp.FmpInfo.IpAddress + UriConstant.PlayOnFmpUrl;
                    // Play and pause send an empty string as the body, while seek, preseek, skip
                    // and preskip send an empty JSON object.
                    string strResponse = await _digestAuthHelper.
                            PostJsonWithDigestAuthAsync(setPlayOnUrl, userName, password, "");
                    RespFmpSysViewModel res = _helper.JsonConvertDeserializeObject<RespFmpSysViewModel>(strResponse);
                    // A reply whose status is not "success" gives a 500. An exception thrown
                    // anywhere in the try, from the post or from reading the reply, becomes a 500
                    // through the catch.
                    if (res.status == "success")
                    {
                        return StatusCodeExtend(200, "played");
                    }
                    else
                    {
                        return StatusCodeExtend(500, "playerror error");
                    }

                }
                return StatusCodeExtend(500, "play list or fmp not found");

            }
            return StatusCodeExtend(500, "group not found");

        }
        catch(Exception e)
        {
            return StatusCodeExtend(500, e.Message);
        }
    }



    /// <summary>
    /// Stop playlist on ASD for preview
    /// </summary>
    /// <param name="playlist_id"></param>
    /// <returns></returns>
    [HttpPost("playlists/{playlist_id}/preview/mediaprocessor/{media_processor_id}/stop")]
    public async Task<IActionResult> StopMediaProcessor(string playlist_id, string media_processor_id)
    {
        // Same device lookup and playlist check as the start action, but posts to the pause path
        // and reports "paused" on success.
        try
        {
            if (CmsDataManager.Default.GroupList.Any())
            {
                Boolean bFind = true;
                FmpObject? currentFmp = null;
                foreach (var group in CmsDataManager.Default.GroupList)
                {
                    currentFmp = group.FmpList.
                        FirstOrDefault(mm => mm.ObjId == media_processor_id);
                    bFind = currentFmp != null;
                    if (bFind)
                    {
                        break;
                    }
                }
                if (bFind == false || currentFmp == null)
                {
                    return StatusCodeExtend(500, "media processor not found");
                }
                if (CmsDataManager.Default.PlayListList.Any(mm => mm.ContentsId == playlist_id) == true)
                {
                    string userName = currentFmp.FmpInfo.UserId;
                    string password = currentFmp.FmpInfo.Password;
                    string setPauseOnUrl = $"http://" + currentFmp.FmpInfo.IpAddress + UriConstant.PauseOnFmpUrl;
                    string strResponse = await _digestAuthHelper.
                            PostJsonWithDigestAuthAsync(setPauseOnUrl, userName, password, "");
                    RespFmpSysViewModel res = _helper.JsonConvertDeserializeObject<RespFmpSysViewModel>(strResponse);
                    if (res.status == "success")
                    {
                        return StatusCodeExtend(200, "paused");
                    }
                    else
                    {
                        return StatusCodeExtend(500, "pause error");
                    }

                }
                return StatusCodeExtend(500, "play list or fmp not found");

            }
            return StatusCodeExtend(500, "group not found");

        }
        catch(Exception e)
        {
            return StatusCodeExtend(500, e.Message);
        }
    }


    [HttpPost("playlists/{playlist_id}/preview/mediaprocessor/{media_processor_id}/seek")]
    public async Task<IActionResult> SeekMediaProcessor(string playlist_id, string media_processor_id)
    {
        // Same device lookup and playlist check again. Here the body is {} and the target is the
        // seek path from UriConstant.
        try
        {
            if (CmsDataManager.Default.GroupList.Any())
            {
                Boolean bFind = true;
                FmpObject? currentFmp = null;
                foreach (var group in CmsDataManager.Default.GroupList)
                {
                    currentFmp = group.FmpList.
                        FirstOrDefault(mm => mm.ObjId == media_processor_id);
                    bFind = currentFmp != null;
                    if (bFind)
                    {
                        break;
                    }
                }
                if (bFind == false || currentFmp == null)
                {
                    return StatusCodeExtend(500, "media processor not found");
                }
                if (CmsDataManager.Default.PlayListList.Any(mm => mm.ContentsId == playlist_id) == true)
                {
                    string userName = currentFmp.FmpInfo.UserId;
                    string password = currentFmp.FmpInfo.Password;
                    string setSeekOnUrl = $"http://" + currentFmp.FmpInfo.IpAddress + UriConstant.SeekOnFmpUrl;
                    string jsonData = "{}";
                    string strResponse = await _digestAuthHelper.
                            PostJsonWithDigestAuthAsync(setSeekOnUrl, userName, password, jsonData);
                    RespFmpSysViewModel res = _helper.JsonConvertDeserializeObject<RespFmpSysViewModel>(strResponse);
                    if (res.status == "success")
                    {
                        return StatusCodeExtend(200, "seeked");
                    }
                    else
                    {
                        return StatusCodeExtend(500, "seek error");
                    }

                }
                return StatusCodeExtend(500, "play list or fmp not found");

            }
            return StatusCodeExtend(500, "group not found");

        }
        catch(Exception e)
        {
            return StatusCodeExtend(500, e.Message);
        }

    }


    [HttpPost("playlists/{playlist_id}/preview/mediaprocessor/{media_processor_id}/preseek")]
    public async Task<IActionResult> PreSeekMediaProcessor(string playlist_id, string media_processor_id)
    {
        // Has the same shape as the seek action; only the URL constant and the reply messages
        // differ.
        try
        {
            if (CmsDataManager.Default.GroupList.Any())
            {
                Boolean bFind = true;
                FmpObject? currentFmp = null;
                foreach (var group in CmsDataManager.Default.GroupList)
                {
                    currentFmp = group.FmpList.
                        FirstOrDefault(mm => mm.ObjId == media_processor_id);
                    bFind = currentFmp != null;
                    if (bFind)
                    {
                        break;
                    }
                }
                if (bFind == false || currentFmp == null)
                {
                    return StatusCodeExtend(500, "media processor not found");
                }
                if (CmsDataManager.Default.PlayListList.Any(mm => mm.ContentsId == playlist_id) == true)
                {
                    string userName = currentFmp.FmpInfo.UserId;
                    string password = currentFmp.FmpInfo.Password;
                    string setPreSeekOnUrl = $"http://" + currentFmp.FmpInfo.IpAddress + UriConstant.PreSeekOnFmpUrl;
                    string jsonData = "{}";
                    string strResponse = await _digestAuthHelper.
                            PostJsonWithDigestAuthAsync(setPreSeekOnUrl, userName, password, jsonData);
                    RespFmpSysViewModel res = _helper.JsonConvertDeserializeObject<RespFmpSysViewModel>(strResponse);
                    if (res.status == "success")
                    {
                        return StatusCodeExtend(200, "preseeked");
                    }
                    else
                    {
                        return StatusCodeExtend(500, "preseek error");
                    }

                }
                return StatusCodeExtend(500, "play list or fmp not found");

            }
            return StatusCodeExtend(500, "group not found");

        }
        catch(Exception e)
        {
            return StatusCodeExtend(500, e.Message);
        }

    }



    [HttpPost("playlists/{playlist_id}/preview/mediaprocessor/{media_processor_id}/skip")]
    public async Task<IActionResult> SkipMediaProcessor(string playlist_id, string media_processor_id)
    {
        // Follows the same device lookup, playlist check and success test as the other device
        // controls, targeting the skip path.
        try
        {
            if (CmsDataManager.Default.GroupList.Any())
            {
                Boolean bFind = true;
                FmpObject? currentFmp = null;
                foreach (var group in CmsDataManager.Default.GroupList)
                {
                    currentFmp = group.FmpList.
                        FirstOrDefault(mm => mm.ObjId == media_processor_id);
                    bFind = currentFmp != null;
                    if (bFind)
                    {
                        break;
                    }
                }
                if (bFind == false || currentFmp == null)
                {
                    return StatusCodeExtend(500, "media processor not found");
                }
                if (CmsDataManager.Default.PlayListList.Any(mm => mm.ContentsId == playlist_id) == true)
                {
                    string userName = currentFmp.FmpInfo.UserId;
                    string password = currentFmp.FmpInfo.Password;
                    string setSkipOnUrl = $"http://" + currentFmp.FmpInfo.IpAddress + UriConstant.SkipOnFmpUrl;
                    string jsonData = "{}";
                    string strResponse = await _digestAuthHelper.
                            PostJsonWithDigestAuthAsync(setSkipOnUrl, userName, password, jsonData);
                    RespFmpSysViewModel res = _helper.JsonConvertDeserializeObject<RespFmpSysViewModel>(strResponse);
                    if (res.status == "success")
                    {
                        return StatusCodeExtend(200, "skiped");
                    }
                    else
                    {
                        return StatusCodeExtend(500, "skip error");
                    }

                }
                return StatusCodeExtend(500, "play list or fmp not found");

            }
            return StatusCodeExtend(500, "group not found");

        }
        catch(Exception e)
        {
            return StatusCodeExtend(500, e.Message);
        }

    }

    [HttpPost("playlists/{playlist_id}/preview/mediaprocessor/{media_processor_id}/preskip")]
    public async Task<IActionResult> PreSkipMediaProcessor(string playlist_id, string media_processor_id)
    {
        // Differs from the skip action only in its URL constant and messages.
        try
        {
            if (CmsDataManager.Default.GroupList.Any())
            {
                Boolean bFind = true;
                FmpObject? currentFmp = null;
                foreach (var group in CmsDataManager.Default.GroupList)
                {
                    currentFmp = group.FmpList.
                        FirstOrDefault(mm => mm.ObjId == media_processor_id);
                    bFind = currentFmp != null;
                    if (bFind)
                    {
                        break;
                    }
                }
                if (bFind == false || currentFmp == null)
                {
                    return StatusCodeExtend(500, "media processor not found");
                }
                if (CmsDataManager.Default.PlayListList.Any(mm => mm.ContentsId == playlist_id) == true)
                {
                    string userName = currentFmp.FmpInfo.UserId;
                    string password = currentFmp.FmpInfo.Password;
                    string setPreSkipOnUrl = $"http://" + currentFmp.FmpInfo.IpAddress + UriConstant.PreSkipOnFmpUrl;
                    string jsonData = "{}";
                    string strResponse = await _digestAuthHelper.
                            PostJsonWithDigestAuthAsync(setPreSkipOnUrl, userName, password, jsonData);
                    RespFmpSysViewModel res = _helper.JsonConvertDeserializeObject<RespFmpSysViewModel>(strResponse);
                    if (res.status == "success")
                    {
                        return StatusCodeExtend(200, "preskiped");
                    }
                    else
                    {
                        return StatusCodeExtend(500, "preskiped error");
                    }

                }
                return StatusCodeExtend(500, "play list or fmp not found");

            }
            return StatusCodeExtend(500, "group not found");

        }
        catch(Exception e)
        {
            return StatusCodeExtend(500, e.Message);
        }

    }

    /// <summary>
    /// Get the playback status of the current playlist
    /// </summary>
    /// <returns></returns>
    [HttpGet("playlists/preview/status")]
    public async Task<IActionResult> PlayListStatus()
    {
        // The field is copied once, so the null test and the later reads see the same window. No
        // preview means a 200 with the message "stopped".
        var preview = localPreview;
        if (preview == null)
        {
            return StatusCodeExtend(200, "stopped");
        }
        // IsPlaying is read on the UI thread through the dispatcher. The reply carries "playing"
        // or "paused" as its message and the previewed playlist id as its data.
        bool playing = System.Windows.Application.Current.Dispatcher.Invoke(() => preview.IsPlaying);
        return StatusCodeExtend(200, playing ? "playing" : "paused", preview.PlayListId);
    }

    #endregion







    #region timetables

    /// <summary>
    /// Get all timetables
    /// </summary>
    /// <returns></returns>
    [HttpGet("timetables")]
    public IActionResult GetTimeTables()
    {
        // Each timetable becomes a view model with one entry per playlist. InTime and OutTime are
        // seconds, from which hours, minutes and seconds are printed two digits each.
        List<TimeTableListViewModel> result = new List<TimeTableListViewModel>();
        var recentTTList = CmsDataManager.Default.TimeTableList;
        foreach (TimeTableContents tc in recentTTList)
        {
            TimeTableListViewModel item = new TimeTableListViewModel();
            item.id = tc.ContentsId;
            item.name = tc.ContentsName;
            foreach (PlayListInformation pl in tc.PlayListInfoList)
            {
                // Example: an InTime of 45000 gives 12:30:00. TimeSpan.Hours excludes whole days,
                // so 86400 would print as 00:00:00.
                TimeSpan topt = TimeSpan.FromSeconds(pl.InTime);
                string formattedInpointTime = $"{topt.Hours:D2}:{topt.Minutes:D2}:{topt.Seconds:D2}";
                TimeSpan opt = TimeSpan.FromSeconds(pl.OutTime);
                string formattedOutpointTime = $"{opt.Hours:D2}:{opt.Minutes:D2}:{opt.Seconds:D2}";
                item.entries.Add(new TimeTableEntriesViewModel() { playlistId = pl.PlayListContentId, startTime = formattedInpointTime, endTime = formattedOutpointTime});
            }
            result.Add(item);

        }
        return StatusCodeExtend(200, "",result);

    }

    /// <summary>
    /// Create a new timetables
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    [HttpPost("timetables")]
    public async Task<IActionResult> CreateTimeTables([FromBody] GenerateTimeTableViewModel data)
    {
        // Creation is left to the service, and its Data is returned as the payload.
        var result = await _service.CreateTimeTables(data);

        return StatusCodeExtend((int)result.State, result.Message,result.Data);
    }

    /// <summary>
    /// GetTimeTables
    /// </summary>
    /// <param name="timetable_id"></param>
    /// <returns></returns>
    [HttpGet("timetables/{timetable_id}")]
    public IActionResult GetTimeTablesDetail(string timetable_id)
    {
        // An unknown timetable id is reported as a 500. The First call below repeats the same scan
        // of the shared list.
        if(CmsDataManager.Default.TimeTableList.Any(mm => mm.ContentsId == timetable_id) == false)
        {
            return StatusCodeExtend(500, "time table not found");
        }
        TimeTableListViewModel item = new TimeTableListViewModel();
        var tc = CmsDataManager.Default.TimeTableList.First(mm => mm.ContentsId == timetable_id);
        item.id = tc.ContentsId;
        item.name = tc.ContentsName;
        // Entries use the same seconds-to-HH:mm:ss conversion as the list action.
        foreach (PlayListInformation pl in tc.PlayListInfoList)
        {
            TimeSpan topt = TimeSpan.FromSeconds(pl.InTime);
            string formattedInpointTime = $"{topt.Hours:D2}:{topt.Minutes:D2}:{topt.Seconds:D2}";
            TimeSpan opt = TimeSpan.FromSeconds(pl.OutTime);
            string formattedOutpointTime = $"{opt.Hours:D2}:{opt.Minutes:D2}:{opt.Seconds:D2}";
            item.entries.Add(new TimeTableEntriesViewModel() { playlistId = pl.PlayListContentId, startTime = formattedInpointTime, endTime = formattedOutpointTime });
        }
        return StatusCodeExtend(200, "", item);

    }

    /// <summary>
    /// Update the designated timetables
    /// </summary>
    /// <param name="timetable_id"></param>
    /// <param name="data"></param>
    /// <returns></returns>
    [HttpPut("timetables/{timetable_id}")]
    public async Task<IActionResult> UpdateTimeTables(string timetable_id, [FromBody] GenerateTimeTableViewModel data)
    {
        // Updating takes the same body type as creation and returns no payload.
        var result = await _service.UpdateTimeTables(timetable_id, data);

        return StatusCodeExtend((int)result.State, result.Message);
    }

    /// <summary>
    /// Delete the designated timetables
    /// </summary>
    /// <param name="timetable_id"></param>
    /// <returns></returns>
    [HttpDelete("timetables/{timetable_id}")]
    public async Task<IActionResult> DeleteTimeTables(string timetable_id)
    {
        var result = await _service.DeleteTimeTables(timetable_id);

        return StatusCodeExtend((int)result.State, result.Message);
    }






    #endregion







    #region weekly contents

    /// <summary>
    /// Get weekly contents
    /// </summary>
    /// <returns></returns>
    [HttpGet("schedules")]
    public IActionResult GetSchedules()
    {
        // Each schedule becomes a view model with dates in yyyy-MM-dd form and a fixed type of
        // "repeated". Its timetable id is that of the first DayInfoList entry, or "" when that
        // list is empty.
        List<SchedulesWeekDetailViewModel> lists = new List<SchedulesWeekDetailViewModel>();
        foreach (var item in CmsDataManager.Default.ScheduleList)
        {
            var data = new SchedulesWeekDetailViewModel();
            data.id = item.ContentsId;
            data.name = item.ContentsName;
            data.startDate = item.StartDate.ToString("yyyy-MM-dd");
            data.endDate = item.EndDate.ToString("yyyy-MM-dd");
            data.type = "repeated";
            data.timetableId = item.DayInfoList.Any() ? item.DayInfoList.First().TimeTableId : "";
            // Day flags are appended in the fixed order Sun to Sat, so a schedule with HasMonday
            // and HasFriday set yields Mon then Fri.
            if (item.HasSunday)
            {
                data.daysOfWeek.Add("Sun");
            }
            if (item.HasMonday)
            {
                data.daysOfWeek.Add("Mon");
            }
            if (item.HasTuesday)
            {
                data.daysOfWeek.Add("Tue");
            }
            if (item.HasWednesday)
            {
                data.daysOfWeek.Add("Wed");
            }
            if (item.HasThursday)
            {
                data.daysOfWeek.Add("Thu");
            }
            if (item.HasFriday)
            {
                data.daysOfWeek.Add("Fri");
            }
            if (item.HasSaturday)
            {
                data.daysOfWeek.Add("Sat");
            }
            lists.Add(data);
        }
        return StatusCodeExtend(200, "", lists);
    }

    /// <summary>
    /// Create weekly contents
    /// </summary>
    /// <returns></returns>
    [HttpPost("schedules")]
    public async Task<IActionResult> CreateSchedule([FromBody] GenerateScheduleViewModel data)
    {
        // Create and update both pass the service's Data through as the payload.
        var result = await _service.CreateSchedule(data);

        return StatusCodeExtend((int)result.State, result.Message,result.Data);
    }

    /// <summary>
    /// Edit weekly contents
    /// </summary>
    /// <returns></returns>
    [HttpPut("schedules/{schedule_id}")]
    public async Task<IActionResult> UpdateSchedule(string schedule_id,[FromBody] GenerateScheduleViewModel data)
    {
        var result = await _service.UpdateSchedule(schedule_id, data);

        return StatusCodeExtend((int)result.State, result.Message, result.Data);
    }

    /// <summary>
    /// Delete weekly contents
    /// </summary>
    /// <returns></returns>
    [HttpDelete("schedules/{schedule_id}")]
    public async Task<IActionResult> DeleteSchedule(string schedule_id)
    {
        var result = await _service.DeleteSchedule(schedule_id);

        return StatusCodeExtend((int)result.State, result.Message);
    }

    /// <summary>
    /// Applies the same mapping as the list action to one schedule; an unknown id gives a 500.
    /// </summary>
    [HttpGet("schedules/{schedule_id}")]
    public IActionResult GetSchedules(string schedule_id)
    {
        if (CmsDataManager.Default.ScheduleList.Any(mm => mm.ContentsId == schedule_id) == false)
        {
            return StatusCodeExtend(500, "schedule not found");
        }
        var data = new SchedulesWeekDetailViewModel();
        var item = CmsDataManager.Default.ScheduleList.
            First(mm => mm.ContentsId == schedule_id);
        data.id = item.ContentsId;
        data.name = item.ContentsName;
        data.startDate = item.StartDate.ToString("yyyy-MM-dd");
        data.endDate = item.EndDate.ToString("yyyy-MM-dd");
        data.type = "repeated";
        data.timetableId = item.DayInfoList.Any() ? item.DayInfoList.First().TimeTableId : "";
        if (item.HasSunday)
        {
            data.daysOfWeek.Add("Sun");
        }
        if (item.HasMonday)
        {
            data.daysOfWeek.Add("Mon");
        }
        if (item.HasTuesday)
        {
            data.daysOfWeek.Add("Tue");
        }
        if (item.HasWednesday)
        {
            data.daysOfWeek.Add("Wed");
        }
        if (item.HasThursday)
        {
            data.daysOfWeek.Add("Thu");
        }
        if (item.HasFriday)
        {
            data.daysOfWeek.Add("Fri");
        }
        if (item.HasSaturday)
        {
            data.daysOfWeek.Add("Sat");
        }
        return StatusCodeExtend(200, "", data);
    }

    #endregion

    #region media-processor group

    /// <summary>
    /// Create a new media processor
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    [HttpPost("media-processor-groups")]
    public async Task<IActionResult> CreateMediaProcessorGroups([FromBody] MediaProcessorGroupsViewModel data)
    {
        var result = await _service.CreateMediaProcessorGroups(data);

        return StatusCodeExtend((int)result.State, result.Message, result.Data);
    }

    /// <summary>
    /// Get media processor groups
    /// </summary>
    /// <returns></returns>
    [HttpGet("media-processor-groups")]
    public IActionResult GetProcessorGroups()
    {
        // The status string here comes from each device's IsConnectSuccess property, with no call
        // to ConfirmDeviceinformation; the status action below makes that call.
        List<ProcessorGroupsDetialViewModel> lists = new List<ProcessorGroupsDetialViewModel>();
        foreach (var group in CmsDataManager.Default.GroupList)
        {
            var data = new ProcessorGroupsDetialViewModel();
            data.id = group.ContentsId;
            data.name = group.ContentsName;
            foreach(var fmp in group.FmpList)
            {
                data.mediaProcessors.Add(new MediaProcessorsViewModel()
                {
                    id = fmp.ObjId,
                    name = fmp.ObjName,
                    ipAddress = fmp.FmpInfo.IpAddress,
                    status = fmp.IsConnectSuccess ? "connected" : "no connected",
                });
            }
            lists.Add(data);
        }
        return StatusCodeExtend(200, "",lists);
    }

    /// <summary>
    /// Get designated media processor group
    /// </summary>
    /// <returns></returns>
    [HttpGet("media-processor-groups/{group_id}")]
    public IActionResult GetProcessorGroupsDetail(string group_id)
    {
        // An unknown group id gives a 500.
        if(CmsDataManager.Default.GroupList.Any(mm => mm.ContentsId == group_id) == false)
        {
            return StatusCodeExtend(500, "time table not found");
        }
        var data = new ProcessorGroupsDetialViewModel();
        var group = CmsDataManager.Default.GroupList.First(mm => mm.ContentsId == group_id);
        data.id = group.ContentsId;
        data.name = group.ContentsName;
        foreach (var fmp in group.FmpList)
        {
            data.mediaProcessors.Add(new MediaProcessorsViewModel()
            {
                id = fmp.ObjId,
                name = fmp.ObjName,
                ipAddress = fmp.FmpInfo.IpAddress,
                status = fmp.IsConnectSuccess ? "connected" : "no connected",
            });
        }
        return StatusCodeExtend(200, "", data);
    }


    /// <summary>
    /// Delete the existing media processor
    /// </summary>
    /// <param name="group_id"></param>
    /// <returns></returns>
    [HttpDelete("media-processor-groups/{group_id}")]
    public async Task<IActionResult> DeleteProcessorGroups(string group_id)
    {
        var result = await _service.DeleteMediaProcessorGroups(group_id);

        return StatusCodeExtend((int)result.State, result.Message);
    }



    /// <summary>
    /// Create a new media processor
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    [HttpPost("media-processor-groups/{group_id}/media-processors")]
    public async Task<IActionResult> CreateMediaProcessors(string group_id, [FromBody] GenerateMediaProcessorsViewModel data)
    {
        // Exceptions from the service are caught and returned as a 500 with their message, as in
        // the update and delete actions below.
        try
        {
            var result = await _service.CreateMediaProcessors(group_id, data);

            return StatusCodeExtend((int)result.State, result.Message, result.Data);
        }
        catch(Exception e)
        {
            return StatusCodeExtend(500, e.Message);
        }
    }


    /// <summary>
    /// Update designated media processor
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    [HttpPut("media-processor-groups/{group_id}/media-processors/update/{media_processor_id}")]
    public async Task<IActionResult> UpdateMediaProcessors(string group_id, string media_processor_id, [FromBody] GenerateMediaProcessorsViewModel data)
    {
        try
        {
            var result = await _service.UpdateMediaProcessors(group_id, media_processor_id, data);

            return StatusCodeExtend((int)result.State, result.Message);
        }
        catch(Exception e)
        {
            return StatusCodeExtend(500, e.Message);
        }
    }

    /// <summary>
    /// Delete designated media processor
    /// </summary>
    /// <param name="group_id"></param>
    /// <param name="media_processor_id"></param>
    /// <returns></returns>
    [HttpPut("media-processor-groups/{group_id}/media-processors/{media_processor_id}")]
    public async Task<IActionResult> DeleteMediaProcessors(string group_id, string media_processor_id)
    {
        try
        {
            // This action is bound to PUT on the processor's route, and the service call receives
            // both the group id and the processor id.
            var result = await _service.DeleteMediaProcessor(group_id, media_processor_id);

            return StatusCodeExtend((int)result.State, result.Message);
        }
        catch(Exception e)
        {
            return StatusCodeExtend(500, e.Message);
        }
    }

    /// <summary>
    /// Get the status of the media processor
    /// </summary>
    /// <param name="media_processor_id"></param>
    /// <returns></returns>
    [HttpGet("media-processors/{media_processor_id}/status")]
    public async Task<IActionResult> GetMediaProcessorsStatus(string media_processor_id)
    {
        // SelectMany flattens every group's device list, and the first device with a matching id
        // is used. An id present in several groups therefore resolves to the earliest group.
        var fmp = CmsDataManager.Default.GroupList.SelectMany(g => g.FmpList).FirstOrDefault(f => f.ObjId == media_processor_id);
        MediaProcessorsViewModel m_fmp = new MediaProcessorsViewModel();
        if (fmp != null)
        {
            VisualDeviceInfo fmpInfo = new VisualDeviceInfo();
            // Calls ConfirmDeviceinformation on each request with the device's address,
            // Utilities.FMP_PORT and its stored credentials. The status becomes the string "true"
            // or "false" from that call's Result.
            ResResult resFmp = CmsDataManager.Default.ConfirmDeviceinformation(fmp.FmpInfo.IpAddress
                , Utilities.FMP_PORT
                , fmp.FmpInfo.UserId
                , fmp.FmpInfo.Password
                , ref fmpInfo);
            m_fmp.id = fmp.ObjId;
            m_fmp.name = fmp.ObjName;
            
            m_fmp.status = resFmp.Result ? "true" : "false";
            m_fmp.ipAddress = fmp.FmpInfo.IpAddress;
            return StatusCodeExtend(200, "", m_fmp);
        }


        return StatusCodeExtend(500,
            "play list is not found.");

    }

    /// <summary>
    /// Get FMP Device Information
    /// </summary>
    /// <returns></returns>
    [HttpGet("media-processors/fmpinfo")]
    public IActionResult GetFmpListInfo()
    {
        // Returns the user id, IP and password of the first entry in UriConstant.ASDevices.Fmps,
        // packed into the view model used to create a media processor, with the name left blank.
        // The list must hold at least one entry or the indexing throws, and this action has no
        // catch.
        GenerateMediaProcessorsViewModel data = new GenerateMediaProcessorsViewModel
        {
            userName = UriConstant.ASDevices.Fmps[0].UserId,
            ipAddress = UriConstant.ASDevices.Fmps[0].Ip,
            name = "",
            password = UriConstant.ASDevices.Fmps[0].Password,
        };
        return StatusCodeExtend(200, "", data);
    }
    /// <summary>
    /// Builds a CMS file from one schedule and sends it to one device. The checks run in order
    /// (schedule, then groups, then device), each with its own 500 message. CreateCmsFile yields
    /// code and message through out parameters, and SendCmsDataToFmp reports through a ref
    /// ResResult. The action runs synchronously.
    /// </summary>
    [HttpPost("media-processors/{media_processor_id}/send-schedule/{schedule_id}")]
    public IActionResult SendToMediaProcessors(string media_processor_id, string schedule_id)
    {

        try
        {
            if(CmsDataManager.Default.ScheduleList.Any(mm => mm.ContentsId == schedule_id) == false)
            {
                return StatusCodeExtend(500, "schedule not found");
            }
            if (CmsDataManager.Default.GroupList.Any() == false)
            {
                return StatusCodeExtend(500, "group not found");
            }
            bool bFind = false;
            FmpObject? currentFmp = null;
            // The first group listing the id wins, and bFind turns true only on a match.
            foreach(var group in CmsDataManager.Default.GroupList)
            {
                if(group.FmpList.Any(mm => mm.ObjId == media_processor_id) == true)
                {
                    currentFmp = group.FmpList.First(mm => mm.ObjId == media_processor_id);
                    bFind = true;
                    break;
                }
            }
            if(bFind == false || currentFmp == null)
            {
                return StatusCodeExtend(500, "fmp not found");
            }
            string code = string.Empty;
            string message = string.Empty;
            var schm = CmsDataManager.Default.ScheduleList.First(mm => mm.ContentsId == schedule_id);
            // A false return from CreateCmsFile skips the send and falls through to the generic
            // "send error".
            if (_service.CreateCmsFile(out code, out message, schm))
            {
                ResResult res = new ResResult();
                // The device is passed by id rather than as an object, together with the generated
                // code and message.
                _service.SendCmsDataToFmp(currentFmp.ObjId, code, message, ref res);
                if(res.Result == true)
                {
                    return StatusCodeExtend(200, "send ok");
                }
                else
                {
                    return StatusCodeExtend(500, "send error");
                }
            }
            return StatusCodeExtend(500, "send error");
        }
        catch(Exception e)
        {
            return StatusCodeExtend(500, e.Message);
        }

    }
    /// <summary>
    /// Sends one schedule to every device in a group. The CMS file is regenerated for each device,
    /// and a device whose file creation or send fails is recorded. The loop never stops early, so
    /// the remaining devices still receive the schedule.
    /// </summary>
    [HttpPost("media-processor-groups/{group_id}/send-schedule/{schedule_id}")]
    public IActionResult SendToMediaProcessorsGroup(string group_id, string schedule_id)
    {

        try
        {
            if (CmsDataManager.Default.ScheduleList.Any(mm => mm.ContentsId == schedule_id) == false)
            {
                return StatusCodeExtend(500, "schedule not found");
            }
            if (CmsDataManager.Default.GroupList.Any(mm => mm.ContentsId == group_id) == false)
            {
                return StatusCodeExtend(500, "group not found");
            }
            // failFmps collects device names, but the reply only reports whether the list is
            // empty. Any failure gives 500 "send error" even though other devices may already hold
            // the schedule.
            var failFmps = new List<string>();
            foreach (var fmp in CmsDataManager.Default.GroupList.First(mm => mm.ContentsId == group_id).FmpList)
            {
                string code = string.Empty;
                string message = string.Empty;
                var schm = CmsDataManager.Default.ScheduleList.First(mm => mm.ContentsId == schedule_id);
                if (_service.CreateCmsFile(out code, out message, schm))
                {
                    ResResult res = new ResResult();
                    _service.SendCmsDataToFmp(fmp.ObjId, code, message, ref res);
                    if(res.Result!= true)
                    {
                        failFmps.Add(fmp.ObjName);
                    }
                }
                else
                {
                    failFmps.Add(fmp.ObjName);
                }
            }
            // A group with no devices runs the loop zero times and so answers 200 "send ok".
            if (failFmps.Any())
            {
                return StatusCodeExtend(500, "send error");
            }
            return StatusCodeExtend(200, "send ok");
        }
        catch(Exception e)
        {
            return StatusCodeExtend(500, e.Message);
        }
    }

    #endregion


}
