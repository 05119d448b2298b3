/*
 * Numeric codes the web API uses for the kinds of vision task, their run states and the status
 * codes of its own responses.
 */
namespace IIAWebApi.Constant
{
    public enum VssTaskType
    {
        None = 0,
        Exposure = 1,
        AutoZoomShift = 2,
        FeatureDetection = 3,
        AutoAdjustments = 4,
    }
    /// <summary>
    /// Numbering starts at 1, so a default value of 0 matches no member.
    /// </summary>
    public enum VssTaskStatus
    {
        Start = 1,
        Fail = 2,
        Success = 3,
        UnauthorizedFail = 4,
    }
    /// <summary>
    /// These reuse HTTP status numbers, but Updated and Deleted take 202 and 203 with their own
    /// meanings.
    /// </summary>
    public enum CustomizedStatusCode
    {
        Ok = 200,
        Created = 201,
        Updated = 202,
        Deleted = 203,

        BadRequest = 400,
        Unauthorized = 401,
        Forbidden = 403,
        Conflict = 409,
        UnprocessableEntity = 422,
        InternalServerError = 500,
    }
}
