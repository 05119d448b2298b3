/*
 * Code-behind that only builds the page's XAML content; it sets no data context and handles no
 * events.
 */
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;

namespace LorviZa.Views.Pages.CMS.PlayList
{
    /// <summary>
    /// EditPlaylistRightPanel.xaml 的交互逻辑
    /// </summary>
    public partial class EditPlaylistRightPanel : Page
    {
        public EditPlaylistRightPanel()
        {
            InitializeComponent();
        }
    }
}
