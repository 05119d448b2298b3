/*
 * Code-behind for a property page whose NumberBoxes fall back to view-model values when cleared. A
 * single handler serves all eight boxes. It finds the sender by comparing names. When that box's
 * text is empty, it writes the matching view-model property back into the box's Value. Boxes with
 * text, and boxes with other names, are left alone.
 */
using LorviZa.ViewModels.Messager;
using LorviZa.Utilities;
using LorviZa.ViewModels.CMS.Playlist;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.CMS.PlayList
{
    /// <summary>
    /// EditPlaylistPropertySection.xaml 的交互逻辑
    /// </summary>
    public partial class EditPlaylistPropertySection : Page
    {
        /// <summary>
        /// Created here and set as the DataContext; the same instance supplies the fallback values.
        /// </summary>
        private EditPlaylistPropertySectionViewMode viewMode;
        public EditPlaylistPropertySection()
        {
            viewMode = new EditPlaylistPropertySectionViewMode();
            DataContext = viewMode;

            InitializeComponent();
        }
        private void NumberBox_ValueChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            // The boxes are told apart by Name, so each named box must carry a unique name.
            NumberBox numberBox = sender as NumberBox;
            if (numberBox.Name == out1Num.Name)
            {
                // An empty text means the user cleared the box; if Out1 holds 5, clearing the box
                // puts 5 back instead of leaving it blank.
                if (string.IsNullOrEmpty(out1Num.Text))
                {
                    out1Num.Value = viewMode.Out1;
                }
            }
            else if (numberBox.Name == out2Num.Name)
            {
                if (string.IsNullOrEmpty(out2Num.Text))
                {
                    out2Num.Value = viewMode.Out2;
                }
            }
            else if (numberBox.Name == out3Num.Name)
            {
                if (string.IsNullOrEmpty(out3Num.Text))
                {
                    out3Num.Value = viewMode.Out3;
                }
            }
            else if (numberBox.Name == duration1Num.Name)
            {
                if (string.IsNullOrEmpty(duration1Num.Text))
                {
                    duration1Num.Value = viewMode.Duration1;
                }
            }
            else if (numberBox.Name == duration2Num.Name)
            {
                if (string.IsNullOrEmpty(duration2Num.Text))
                {
                    duration2Num.Value = viewMode.Duration2;
                }
            }
            else if (numberBox.Name == duration3Num.Name)
            {
                if (string.IsNullOrEmpty(duration3Num.Text))
                {
                    duration3Num.Value = viewMode.Duration3;
                }
            }
            else if (numberBox.Name == fadeInNum3.Name)
            {
                // Fade in and fade out are handled only for the third set of boxes, fadeInNum3 and
                // fadeOutNum3.
                if (string.IsNullOrEmpty(fadeInNum3.Text))
                {
                    fadeInNum3.Value = viewMode.FadeIn3;
                }
            }
            else if (numberBox.Name == fadeOutNum3.Name)
            {
                if (string.IsNullOrEmpty(fadeOutNum3.Text))
                {
                    fadeOutNum3.Value = viewMode.FadeOut3;
                }
            }
        }
    }
}
