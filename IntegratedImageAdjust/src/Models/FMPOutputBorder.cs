/*
 * Plain record of a projection layout's ID, name, description, size, position point and rotation
 * angle, with no change notification.
 */
namespace LorviZa.Models
{
    public class FMPOutputBorder
    {
        public string pjLayoutID { get; set; } = "";

        public string pjLayoutName { get; set; }  = "-1";

        public string PjlayoutDescription { get; set; }  = "";

        public double width { get; set; }

        public double height { get; set; }

        public System.Windows.Point point { get; set; }

        public double RotationAngle { get; set; }
    }
}
