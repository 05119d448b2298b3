/*
 * Plain data holder for one timetable entry: its title, duration, image, content id, a flag, and
 * height, width and cvTop values, all as public fields.
 */
namespace LorviZa.ViewModels.CMS.Schedule
{
    public class TimeTableItem
    {
        public string itemTitle = string.Empty;

        public string itemDuration = string.Empty;

        public System.Windows.Media.ImageSource playListImg;

        public string playListContentId = string.Empty;

        public bool IsLosed;

        public double height;

        public double width;

        public double cvTop;
    }
}
