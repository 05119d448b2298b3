/*
 * Links the web API to the in-memory CMS data. UpdateProject serialises any object and sends it to
 * the database as a project update. ImportProject clears the loaded master, CMS and task data,
 * recreates the project's save folder, then loads the project's playlist and content rows from the
 * database. Each row becomes a playlist through ImportPlaylist, a media entry through
 * ImportContent and a play item through ImportPlayItem, which links the two. These steps share
 * state only through the CmsDataManager singleton, so the order playlist, content, play item
 * matters. Both public methods report failure through the result's State and Message rather than
 * throwing.
 */
using IIA.WebApi.DataModel;
using IIAWebApi.Constant;
using IIAWebApi.Interface;
using IIAWebApi.Model;
using IIAWebApi.ViewModel;
using IIAService.Service;
using IIAService.ServiceModel;
using Newtonsoft.Json;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.SingletonModel;
using LorviZa.Utilities;
using LorviZa.ViewModels.CMS.Playlist;
using System.Net.Http;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IIAWebApi.Service
{
    public class ProjectService : IProjectService
    {
        /// <summary>
        /// Performs the JSON conversion and the database calls; set once through the constructor.
        /// </summary>
        private readonly IHelper _helper;

        public ProjectService(IHelper helper)
        {
            _helper = helper;
        }

        /// <summary>
        /// Null members are serialised explicitly so the database update receives them rather than
        /// omitting those fields.
        /// </summary>
        public async Task<ResultModel<ProjectDataModel>> UpdateProject<T>(int project_id, T data, UserContextDataModel user = null)
        {
            ResultModel<ProjectDataModel> result = new ResultModel<ProjectDataModel>();

            try
            {
                // The project id is appended as a path segment, e.g. id 12 targets ProjectUri/12.
                string url = $"{UriConstant.ProjectUri}/{project_id}";
                string requestJson = _helper.JsonConvertSerializeObject(data, new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Include,
                    Formatting = Formatting.None
                });

                // The user context may be null and is passed to the helper as given.
                var response = await _helper.UpdateToDB(url, requestJson, user);

                if (response.State == CustomizedStatusCode.Updated)
                {
                    result.State = CustomizedStatusCode.Updated;
                    // Only an Updated state counts as success; any other state becomes
                    // InternalServerError with the response message.
                    result.Data = _helper.JsonConvertDeserializeObject<CreateProjectViewModel>(response.Data).data;
                }
                else
                {
                    result.State = CustomizedStatusCode.InternalServerError;
                    result.Message = response.Message;
                    result.Data = new ProjectDataModel();
                }
            }
            catch (Exception ex)
            {
                // Exceptions take the same failure shape, and on every failure path Data is an
                // empty model rather than null.
                result.State = CustomizedStatusCode.InternalServerError;
                result.Message = ex.Message;
                result.Data = new ProjectDataModel();
            }

            return result;
        }

        /// <summary>
        /// Stays InternalServerError unless the query succeeds and returns at least one row, so an
        /// empty project reports failure.
        /// </summary>
        public async Task<ResultModel> ImportProject(int project_id)
        {
            ResultModel result = new ResultModel();
            result.State = CustomizedStatusCode.InternalServerError;

            try
            {
                // All in-memory master, CMS and task data is cleared before the save folder is
                // deleted and recreated, so a failed import leaves an empty project.
                IIAController.Controller.MasterDataManager.Default.Clear();
                CmsDataManager.Default.ClearCMS();
                APIManager.ClearTask();

                // The folder is the latest save root combined with the current project name, so it
                // depends on ProjectManager already holding the target project's name.
                var path = Path.Combine(GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.LatestSaveRootPath, ProjectManager.GetInstance().ProjectName);
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
                Directory.CreateDirectory(path);

                // The project id is appended to the CMS playlist contents URL; each returned row
                // carries a playlist, a content and a duration.
                string url = $"{UriConstant.CmsPlayListContentsUrl}/{project_id}";
                var response = await _helper.SelectToDB(url, null);

                if (response.State == CustomizedStatusCode.Ok)
                {
                    List<ImportProjectVewModel> importProjects = _helper.JsonConvertDeserializeObject<List<ImportProjectVewModel>>(response.Data);

                    if (importProjects.Any())
                    {
                        // listMappingContent records imported playlist ids, so a playlist shared
                        // by several rows is created only once; listDeleteContent collects each id
                        // that was deleted and imported again.
                        List<string> listMappingContent = new List<string>();
                        List<string> listDeleteContent = new List<string>();
                        //import playlist and content
                        foreach (var item in importProjects)
                        {
                            //playlist
                            if (!listMappingContent.Any(mm => mm == item.playlistId))
                            {
                                if (item.playlist != null)
                                {
                                    // Any loaded playlist with the same id is removed before the
                                    // new one is added, so importing again does not duplicate it.
                                    DeleteContents(item.playlistId);
                                    listDeleteContent.Add(item.playlistId);

                                    // The aspect ratio text is stored as the playlist's
                                    // ResoutionScale.
                                    ImportPlaylist(item.playlistId, item.playlist.playlistName, item.playlist.contentAspectRatio);
                                    listMappingContent.Add(item.playlistId);
                                }
                            }

                            //content
                            if (!listMappingContent.Any(mm => mm == item.contentId))
                            {
                                if (item.content != null)
                                {
                                    // Deleting first keeps a re-imported id from being added
                                    // twice.
                                    DeleteContents(item.contentId);

                                    // ImportContent runs before ImportPlayItem because the play
                                    // item looks up the content just added.
                                    ImportContent(item.content.contentPath, item.content.contentId, item.content.contentName);
                                    ImportPlayItem(item.contentId, item.playlistId, item.duration);

                                    listDeleteContent.Add(item.contentId);
                                }
                            }
                        }

                        // Ok is set only after all rows are processed; any exception above leaves
                        // InternalServerError and sets Message.
                        result.State = CustomizedStatusCode.Ok;
                    }
                }
            }
            catch (Exception ex)
            {
                result.Message = ex.Message;
            }

            return result;
        }

        private void DeleteContents(string id)
        {
            // Deletion happens only when the id is currently loaded, so unknown ids are ignored.
            var content = CmsDataManager.Default.GetContents(id);
            if (content != null)
            {
                CmsDataManager.Default.DeleteContents(id);
            }
        }

        /// <summary>
        /// Media with a path error is skipped silently, and the play item for it then finds no
        /// content and is not added.
        /// </summary>
        private void ImportContent(string curContentPath, string curContentId, string curContentName) 
        {
            // The timeline media object is created from the path first, because both the error
            // check and the MediaItemModel are built from it.
            var IIATimelineMediaContent = TimelineService.Instance.CreateMediaContent(curContentPath);

            var isPathValid = MediaFileHelper.GetMediaError(IIATimelineMediaContent, curContentPath);
            if (isPathValid != ErrorCode.None)
            {
                return;
            }

            var item = new MediaItemModel();

            // Item3 of the result is used as the 108 by 64 thumbnail.
            var ii = MediaFileHelper.GetThumbnail(curContentPath, 108, 64);
            item = new MediaItemModel(new MediaContent { Thnumbnail = ii.Item3 }, IIATimelineMediaContent);

            // Only image and video content is saved here; any other type returns without
            // generating a media model.
            if (item.ContentType == ContentsTypes.Image)
            {
                MediaFileOverview mediaFileOverview = new MediaFileOverview()
                {
                    ContentId = curContentId,
                    ContentsPath = curContentPath,
                    Width = item.Width,
                    Height = item.Height,
                    FileSize = item.FileSize,
                    Name = curContentName,
                    ContentType = ContentsTypes.Image
                };

                //save media file model
                string ifilePath = mediaFileOverview.ContentsPath;
                MediaFileHelper.GenerateMediaItemModel(mediaFileOverview, ifilePath, mediaFileOverview.ContentId, mediaFileOverview.Name);
            }

            if (item.ContentType == ContentsTypes.Video)
            {
                // The video duration is truncated to whole seconds, e.g. 12.9 seconds is stored as
                // 12.
                MediaFileOverview mediaFileOverview = new MediaFileOverview()
                {
                    Duration = (long)item.DurationTimeSpan.TotalSeconds,
                    ContentId = curContentId,
                    ContentsPath = curContentPath,
                    Width = item.Width,
                    Height = item.Height,
                    Fps = item.Fps,
                    FileSize = item.FileSize,
                    Name = curContentName,
                    ContentType = ContentsTypes.Video
                };

                //save media file model
                string vfilePath = mediaFileOverview.ContentsPath;
                MediaFileHelper.GenerateMediaItemModel(mediaFileOverview, vfilePath, mediaFileOverview.ContentId, mediaFileOverview.Name);
            }
        }

        private void ImportPlaylist(string curPlaylistId, string curPlaylistName, string curContentAspectRatio)
        {
            // A fresh VersionId is generated on every import, and the playlist starts with IsLosed
            // false, index 0 selected and thumbnail time 0.
            PlayListContents myContents = new PlayListContents()
            {
                ContentsId = curPlaylistId,
                ContentsName = curPlaylistName,
                ContentsType = ContentsTypes.PlayList,
                IsLosed = false,
                ResoutionScale = curContentAspectRatio,
                SelectedPlayItemListIndex = 0,
                ThumbnailTime = 0,
                VersionId = Guid.NewGuid().ToString()
            };

            CmsDataManager.Default.AddContent(myContents);
        }

        /// <summary>
        /// Does nothing unless both the content and the playlist are already loaded, so content
        /// must be imported before its play item.
        /// </summary>
        private void ImportPlayItem(string curContentId, string curPlaylistId, string curDuration) 
        {
            var content = CmsDataManager.Default.GetContents(curContentId);
            // The content is found through GetContents and the playlist through PlayListList, so
            // both must already be held by CmsDataManager.
            var playlist = CmsDataManager.Default.PlayListList.FirstOrDefault(mm => mm.ContentsId == curPlaylistId);

            if (content != null && playlist != null)
            {
                string itemPath = "";
                long defaultDuration = 0;
                long playDuration = 0;
                long fileSize = 0;

                // Duration must be "hh:mm:ss", e.g. "01:02:03" gives 3723 seconds; other formats
                // throw and end the whole import.
                var item = curDuration.Split(":");
                var hhDuration = long.Parse(item[0]);
                var mmDuration = long.Parse(item[1]);
                var ssDuration = long.Parse(item[2]);

                playDuration = (hhDuration * 60 * 60) + (mmDuration * 60) + ssDuration;

                // Anything that is not an image is treated as a video; if neither list holds the
                // id, the path stays empty and the default duration and size stay zero.
                if (content.ContentsType == ContentsTypes.Image)
                {
                    var image = CmsDataManager.Default.ImageList.FirstOrDefault(mm => mm.ContentsId == curContentId);

                    if (image != null)
                    {
                        itemPath = image.ContentsPath;
                        // Images get a fixed default of 5 seconds; videos use their own length.
                        defaultDuration = 5;
                        fileSize = image.FileSize;
                    }
                }
                else
                {
                    var video = CmsDataManager.Default.VideoList.FirstOrDefault(mm => mm.ContentsId == curContentId);
                    if (video != null)
                    {
                        itemPath = video.ContentsPath;
                        // Reading the first stream throws when a video has no streams, which stops
                        // the import.
                        _ = video.VideoStreamList[0];
                        defaultDuration = video.Duration;
                        fileSize = video.FileSize;
                    }
                }

                // The play item is added even when the image or video lookup failed, carrying an
                // empty path and zero size.
                if (!string.IsNullOrEmpty(content.ContentsId))
                {
                    //add playitem list for the selected playlist
                    PlayItemInformation curSelectedItem = new PlayItemInformation() { ContentsName = content.ContentsName, ContentsType = content.ContentsType };
                    // The factory builds the play item from a template that carries only name and
                    // type; the remaining fields are then set on the result.
                    PlayItemInformation newItemView = (PlayItemInformation)IIAController.Controller.CmsFactory.Defalut.CreateContent(curSelectedItem);
                    newItemView.ContentsName = curSelectedItem.ContentsName;
                    newItemView.SourcePath = itemPath;
                    // Duration is the parsed row duration, while DefaultDuration is the media's
                    // own length, or 5 for images.
                    newItemView.Duration = playDuration; //second
                    newItemView.MediaId = content.ContentsId;
                    newItemView.ContentsType = content.ContentsType;
                    newItemView.PlaylistId = curPlaylistId;
                    newItemView.DefaultDuration = defaultDuration;
                    newItemView.FileSize = fileSize;

                    // Items are appended, so their order in the playlist follows the row order of
                    // the query result.
                    playlist.PlayItemList.Add(newItemView);
                }
            }
        }
    }
}
