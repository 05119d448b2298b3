/*
 * Code-behind for the right panel page; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace LorviZa.Views.Pages.CMS.PlayList
{
    /// <summary>
    /// PlaySyncRightPanel.xaml 的交互逻辑
    /// </summary>
    public partial class PlaySyncRightPanel : Page
    {
        public PlaySyncRightPanel()
        {
            InitializeComponent();
        }
    }
}
