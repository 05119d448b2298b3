/*
 * Every field is a string that starts empty, so an unset camera serialises with empty values, not
 * nulls.
 */
namespace IIAWebApi.ViewModel
{
    /// <summary>One camera of the cameras list.</summary>
    public class CameraListvViewModel
    {
        public string id { get; set; } = "";

        public string model { get; set; } = "";

        public string connectionType { get; set; } = "";

        public string ipAddress { get; set; } = "";

        public string status { get; set; } = "";
    }
}
