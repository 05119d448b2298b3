/*
 * Loads the page's XAML through InitializeComponent and adds no code-behind logic of its own.
 */
using GarvoLio.Enumeration;
using LorviZa.Common;
using LorviZa.Log;
using LorviZa.ViewModels.Messager;
using System.Windows;
using System.Windows.Controls;

namespace LorviZa.Views.Pages.Menu.Settings
{
    /// <summary>
    /// Interaction logic for ContentsPlaylistSettingPage.xaml
    /// </summary>
    public partial class ContentsPlaylistSettingPage : Page
    {
        public ContentsPlaylistSettingPage()
        {
            InitializeComponent();
        }
    }
}
