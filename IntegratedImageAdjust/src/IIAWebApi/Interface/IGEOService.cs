/*
 * Contract for content areas and camera-driven automatic adjustment. Content areas are created and
 * read, and projectors, FMPs and cameras are then attached to their layouts. CreateAutoAdjustment
 * starts an exposure task, and GetExposureTask looks that task up again by its id. Feature
 * detection and adjustments each have a start call and a status call. SaveAdjustmentResults stores
 * the results for a content area.
 */
using IIAWebApi.Model;
using IIAWebApi.ViewModel;
using LorviZa.Model;
using LorviZa.Service;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IIAWebApi.Interface
{
    public interface IGEOService
    {
        Task<ResultModel<ContentAreaDetailViewModel>> CreateContentArea(GenerateContentAreaViewModel data);

        Task<ResultModel<ContentAreaListViewModel>> GetContentArea();

        Task<ResultModel<ContentAreaDetailViewModel>> GetContentAreaByContentId(string contentAreaId);

        Task<ResultModel<ContentsOutlineObject>> CreateFMPContentArea(string FMPName);
        /// <summary>
        /// Returns one content area by id, while the parameterless overload returns the list as a
        /// ResultListModel.
        /// </summary>
        Task<ResultModel<ContentAreaDetailViewModel>> ContentAreas(string contentAreaId);
        Task<ResultListModel<ContentAreaListViewModel>> ContentAreas();
        Task<ResultModel<List<DisplayDevicesViewModel>>> GetDisplayDevices();

        /// <summary>
        /// Takes no content area id, unlike the FMP and camera layout calls, and returns the whole
        /// outline object.
        /// </summary>
        Task<ResultModel<ContentsOutlineObject>> ConnectProjectorLayout(ProjectorDispDevicesViewModel data);

        Task<ResultModel<ContentAreaDetailViewModel>> ConnectFMPLayout(string contentAreaId,
            MediaProcessorDispDevicesViewModel request);

        Task<ResultModel<List<CameraListvViewModel>>> GetCameras();

        Task<ResultModel<ContentAreaDetailViewModel>> ConnectCameraLayout(string contentAreaId, CameraDevicesViewModel data);

        /// <summary>
        /// Starts the exposure task of a content area; prepare sets its projectors up first.
        /// </summary>
        Task<ResultModel<ExposureTask>> CreateAutoAdjustment(string contentAreaId, AutoAdjustmentViewModel data, System.Action<ContentsOutlineObject> prepare);

        Task<ResultModel<ContentsOutlineObject>> CreateFeatureDetection(CameraDetectionConfig data);

        /// <summary>
        /// Returns the same ExposureTask type that CreateAutoAdjustment and SubmitAdjustments
        /// return, so a task id from either one can be looked up here.
        /// </summary>
        Task<ResultModel<ExposureTask>> GetExposureTask(string taskId);

        Task<ResultModel<ExposureTask>> SubmitAdjustments(AdjustmentViewModel request);

        /// <summary>
        /// Takes no id, so the service alone decides which detection run is reported.
        /// GetAdjustments works the same way.
        /// </summary>
        Task<ResultModel<FeatureDetectionTaskResult>> GetFeatureDetection();

        Task<ResultModel<AdjustmentsTaskRunStatus>> GetAdjustments();

        Task<ResultModel<AdjustmentSaveResponse>> SaveAdjustmentResults(string contentAreaId, AdjustmentSaveRequest request);
    }
}
