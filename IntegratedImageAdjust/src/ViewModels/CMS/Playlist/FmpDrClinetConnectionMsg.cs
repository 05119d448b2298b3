/*
 * Plain data holder: a State flag plus IP, Port and DeviceID strings defaulting to empty.
 */
namespace LorviZa.ViewModels.CMS.Playlist
{
    public class FmpDrClinetConnectionMsg
    {
        public bool State;

        public string IP = "";

        public string Port = "";

        public string DeviceID = "";

        public FmpDrClinetConnectionMsg() { }
    }
}
