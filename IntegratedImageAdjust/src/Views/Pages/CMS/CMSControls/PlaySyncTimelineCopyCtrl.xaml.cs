/*
 * Code-behind for a user control that only loads its XAML layout and exposes a plain, settable
 * GroupId string.
 */
using System.Windows.Controls;

namespace LorviZa.Views.Pages.CMS.CMSControls
{
    /// <summary>
    /// Interaction logic for PlaySyncTimelineCopyCtrl.xaml
    /// </summary>
    public partial class PlaySyncTimelineCopyCtrl : UserControl
    {
        public PlaySyncTimelineCopyCtrl()
        {
            InitializeComponent();
        }

        public string GroupId { get; set; }

    }
}
