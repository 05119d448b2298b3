/*
 * Contract for the CMS side of the web API. It covers contents, playlists, media-processor groups,
 * time tables, media processors and schedules, mostly as async calls that return a ResultModel.
 * Two synchronous calls push data to an FMP and report through a ResResult passed by ref.
 * CreateCmsFile builds the cms and work strings that SendCmsDataToFmp takes as strCms and strWork.
 */
using IIAWebApi.Model;
using IIAWebApi.ViewModel;
using Microsoft.AspNetCore.Mvc;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.ViewModels.CMS.Playlist;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IIAWebApi.Interface
{
    public interface ICMSSerivce
    {
        /// <summary>
        /// Registers the content at the given path under the project and returns its details.
        /// </summary>
        Task<ResultModel<ContentDetailViewModel>> CreateContent(int projectId, string path);

        Task<ResultModel> DeleteContent(string content_id, int projectId);
        Task<ResultModel> UpdateContent(string content_id, int projectId, UpdateContentViewModel data);

        Task<ResultModel<PlayListViewModel>> CreatePlayList(GeneratePlayListViewModel data);

        Task<ResultModel> DeletePlayLists(string content_id, int projectId);
        Task<ResultModel> UpdatePlayLists(string content_id, int projectId, UpdatePlayListViewModel data);

        /// <summary>
        /// Returns void, so the outcome comes back only through result, which the caller passes in
        /// and reads after the call.
        /// </summary>
        void SendPlayListToFmp(FMPItemModel fmpItem, List<PlaylistItemModel> playListItemLists, ref ResResult result);

        Task<ResultModel<ProcessorGroupsViewModel>> CreateMediaProcessorGroups(MediaProcessorGroupsViewModel data);

        Task<ResultModel> DeleteMediaProcessorGroups(string group_id);
        Task<ResultModel<TimeTableDetailViewModel>> CreateTimeTables([FromBody] GenerateTimeTableViewModel data);
        Task<ResultModel> UpdateTimeTables(string timetable_id, [FromBody] GenerateTimeTableViewModel data);
        Task<ResultModel> DeleteTimeTables(string timetable_id);
        /// <summary>
        /// Media processors are created, updated and deleted under a group_id, so the group must
        /// exist first.
        /// </summary>
        Task<ResultModel<FMPDetailViewModel>> CreateMediaProcessors(string group_id, [FromBody] GenerateMediaProcessorsViewModel data);

        Task<ResultModel> UpdateMediaProcessors(string group_id, string media_processor_id, GenerateMediaProcessorsViewModel data);

        Task<ResultModel> DeleteMediaProcessor(string group_id, string media_processor_id);

        /// <summary>
        /// Reports success as its bool return and hands back the two generated texts through the
        /// out parameters.
        /// </summary>
        bool CreateCmsFile(out string cms, out string work, ScheduleContents schedule);

        void SendCmsDataToFmp(string fmpObjId, string strCms, string strWork, ref ResResult result);

        Task<ResultModel> DeleteSchedule(string schedule_id);

        Task<ResultModel<SchedulesDetailViewModel>> CreateSchedule(GenerateScheduleViewModel data);
        Task<ResultModel<SchedulesDetailViewModel>> UpdateSchedule(string schedule_Id, GenerateScheduleViewModel data);
    }
}
