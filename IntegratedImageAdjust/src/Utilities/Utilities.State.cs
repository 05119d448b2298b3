using System.Collections.ObjectModel;
using LorviZa.Model;
using LorviZa.ViewModels;

namespace LorviZa.Utilities
{
    /// <summary>
    /// State of the on-site project load that the Utilities pieces use and none declares.
    /// </summary>
    public partial class Utilities
    {
        /// <summary>The on-site data read by ReadJson_Onsite.</summary>
        private static SaveDataOnsite saveDataOnsite;

        /// <summary>The folder of the on-site file read by ReadJson_Onsite; each output's adjustments are in OnSite\&lt;id&gt;\ below it.</summary>
        private static string onsiteFolder;

        /// <summary>The device tree built from the loaded file, for the left panel.</summary>
        private static ObservableCollection<GeometryLeftViewModel.TreeNodeViewModel> TreeNodeList = new ObservableCollection<GeometryLeftViewModel.TreeNodeViewModel>();

        /// <summary>Set while loading when the file has media processors whose data is to be sent to them.</summary>
        private static bool IsSend;
    }
}
