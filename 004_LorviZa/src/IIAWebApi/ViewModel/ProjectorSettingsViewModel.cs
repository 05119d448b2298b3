namespace IIAWebApi.ViewModel
{
    public class ProjectorSettingsViewModel
    {
    }
}
