using System.Collections.Generic;

namespace IIAWebApi.ViewModel
{
    /// <summary>An exposure auto-adjustment task of a content area (the task id is the area's id).</summary>
    public class ExposureTask
    {
        public string TaskId { get; set; } = "";

        public ExposureTaskStatus Status { get; set; }

        public List<ExposureCameraResult> Results { get; set; } = new List<ExposureCameraResult>();
    }

    /// <summary>One camera's exposure result; ErrorCode 0 is success.</summary>
    public class ExposureCameraResult
    {
        public string CameraId { get; set; } = "";

        public string CameraName { get; set; } = "";

        public int ErrorCode { get; set; }
    }
}
