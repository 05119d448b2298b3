namespace IIAWebApi.ViewModel
{
    public class FeatureDetectionTaskResult
    {
    }
}
