/*
 * Routes clicks on the page's numbered check boxes to LED hub pin states. CheckBox_Click reads the
 * hub id shown in the right floating panel, looks up that hub's controller through ProjectManager,
 * and turns on or off the pin whose number ends the check box name. A second handler matches
 * twelve debugCard_ names but takes no action on them.
 */
using System.Windows;
using System.Windows.Controls;
namespace LorviZa.Views.Pages.LED;

public partial class LEDRootPanel : Page
{
    public LEDRootPanel()
    {
        InitializeComponent();
    }





    private void CheckBox_Click(object sender, RoutedEventArgs e)
    {
        // Anything that is not a CheckBox is ignored.
        var checkBox = sender as CheckBox;
        if (checkBox is not null)
        {
            var name = checkBox.Name;
            switch (name)
            {
                case "cbNo0":
                case "cbNo1":
                case "cbNo2":
                case "cbNo3":
                case "cbNo4":
                case "cbNo5":
                case "cbNo6":
                case "cbNo7":
                case "cbNo8":    
                case "cbNo9":
                case "cbNo10":
                case "cbNo11":
                    // The pin of the hub shown in the right panel follows its check box.
                    var showDeviceId = LorviZa.IntegratedImageAdjust.App.GetService<LorviZa.ViewModels.RightFloatingWindowViewModel>()?.ShowDeviceId;
                    // If the service or its ShowDeviceId is missing, null is passed as the id. The
                    // "as" cast gives null for any controller that is not a LedHubController, and
                    // the null-conditional call below then skips the update.
                    var controller = LorviZa.Controller.ProjectManager.GetInstance().GetController(LorviZa.Controller.ProjectManager.ControllerType.LedHubController, showDeviceId) as LorviZa.Controller.LedHubController;
                    // The pin number is the text after the "cbNo" prefix, so "cbNo10" becomes pin
                    // 10. An indeterminate IsChecked (null) counts as unchecked, because only true
                    // compares equal.
                    controller?.SetLedPinStatus(int.Parse(name.Substring("cbNo".Length)), checkBox.IsChecked == true);
                    break;
            }
        }
    }
    /// <summary>
    /// Same shape as CheckBox_Click but for the debugCard_ names; a name outside the list is also
    /// ignored.
    /// </summary>
    private void debugCard_CheckBox_Click(object sender, RoutedEventArgs e)
    {
        var checkBox = sender as CheckBox;
        if (checkBox is not null)
        {
            var name = checkBox.Name;
            switch (name)
            {
                case "debugCard_cbNo0":
                case "debugCard_cbNo1":
                case "debugCard_cbNo2":
                case "debugCard_cbNo3":
                case "debugCard_cbNo4":
                case "debugCard_cbNo5":
                case "debugCard_cbNo6":
                case "debugCard_cbNo7":
                case "debugCard_cbNo8":
                case "debugCard_cbNo9":
                case "debugCard_cbNo10":
                case "debugCard_cbNo11":
                    break;
            }
        }
    }
}
