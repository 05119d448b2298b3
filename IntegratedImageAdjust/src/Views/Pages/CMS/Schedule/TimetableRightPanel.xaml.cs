/*
 * Right-hand schedule panel that shows one TimetableEditSection for each timetable in
 * CmsDataManager and a detail pane for a selected playlist item. The constructor creates two
 * callbacks, registers for AddNewTimeTable and RefreshAllTimetable messages, and builds the list
 * once. Every section gets the same callbacks, so any of them can open or hide the one shared
 * detail frame. A refresh rebuilds all sections from the data manager, fills in missing start
 * times and colors on the stored timetables, then hides the detail pane. A day filter shows all
 * sections or only those with one of two start times.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Models;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.CMS.Schedule;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.CMS.CMSControls;
using LorviZa.Views.Windows;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LorviZa.Views.Pages.CMS.Schedule
{
    /// <summary>
    /// Interaction logic for TimetableRightPanel.xaml
    /// </summary>
    public partial class TimetableRightPanel : Page
    {
        /// <summary>
        /// Created once and handed to every section, so they all drive this panel's single detail
        /// frame.
        /// </summary>
        Action<PlayListCanvasItem> showTimeScaleDetialAction;
        Action hideTimeScaleDetialAction;
        public TimetableRightPanel()
        {
            InitializeComponent();
            this.showTimeScaleDetialAction = new (playListTimeScaleDetial);
            this.hideTimeScaleDetialAction = new (hidePlayListTimeScaleDetail);
            // The messenger holds this page weakly; a new timetable is appended without a rebuild,
            // while a refresh message rebuilds the whole list.
            WeakReferenceMessenger.Default.Register<TransferValueMessage<TimeTableContents>, string>(this, MessageToken.AddNewTimeTable, (o, m) => this.addTimeTable(m));
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.RefreshAllTimetable, (o, m) => this.refreshTimeTable() );
            refreshTimeTable();

            // A filter change only toggles the visibility of existing sections and does not
            // rebuild them.
            this.cmbFilter.SelectionChanged += new SelectionChangedEventHandler(cmbFilter_SelectionChanged);
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            // At or above the limit a warning is shown, and the add dialog still opens if the
            // warning box returns true.
            if (CmsDataManager.Default.TimeTableList.Count >= Utilities.Utilities.Maximum)
            {
                MessageBoxWindow msg_box = new MessageBoxWindow(null, LanguageUtils.GetLanguageText("WM_CMS_MT_Title"), LanguageUtils.GetLanguageText("WM_CMS_MT_Content"), "", LanguageUtils.GetLanguageText("GL_Close"));
                msg_box.MessageIcon = MessageBoxWindow.IconType.Warning;
                if (msg_box.ShowDialog() != true) return;
            }



            // The main navigation window becomes the owner, so the modal dialog opens centred over
            // it.
            Window curWindow = (Window)App.GetService<Wpf.Ui.Mvvm.Contracts.INavigationWindow>();
            AddTimeTablePopWindow dlg = new AddTimeTablePopWindow();
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dlg.Owner = curWindow;
            dlg.ShowDialog();
        }

        private void playListTimeScaleDetial(PlayListCanvasItem cvItem)
        {
            this.frmTimeScaleDetailPage.Visibility = Visibility.Visible;
            // The frame's content is cast directly to TimetablePropertySection, so the cast throws
            // if it holds any other type.
            TimetablePropertySection timeTableSection = (TimetablePropertySection)this.frmTimeScaleDetailPage.Content;
            timeTableSection.Visibility = Visibility.Visible;
            timeTableSection.CvItem = cvItem;
        }

        private void hidePlayListTimeScaleDetail()
        {
            this.frmTimeScaleDetailPage.Visibility = Visibility.Collapsed;
            TimetablePropertySection timeTableSection = (TimetablePropertySection)this.frmTimeScaleDetailPage.Content;
            // The frame may have no content yet, so the section is hidden only when it exists.
            if (timeTableSection != null) {
                timeTableSection.Visibility = Visibility.Collapsed;
            }
        }

        private void addTimeTable(TransferValueMessage<TimeTableContents> msg)
        {
            TimeTableContents timeTableContent = msg.TValue;
            // A null payload adds nothing; new sections pass false as the second argument, while
            // rebuilt sections pass true.
            if (timeTableContent == null) return;

            TimetableEditSection timetableEditSection = new TimetableEditSection(timeTableContent, false);
            timetableEditSection.showTimeScaleDetailAction = this.showTimeScaleDetialAction;
            timetableEditSection.hideTimeScaleDetialAction = this.hideTimeScaleDetialAction;
            this.cvContainer.Children.Add(timetableEditSection);
        }



        /// <summary>
        /// Filter function by day
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbFilter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each section is hidden first and shown again only on a match: index 0 shows all, 1
            // shows those starting at START_TIME_ZERO, 2 those starting at START_TIME_THREE, and
            // any other index leaves all of them hidden.
            foreach (var item in cvContainer.Children)
            {
                if (item is TimetableEditSection)
                {
                    ((TimetableEditSection)item).Visibility = Visibility.Collapsed;
                    if (cmbFilter.SelectedIndex == 0)
                    {
                        ((TimetableEditSection)item).Visibility = Visibility.Visible;
                    }
                    else if (cmbFilter.SelectedIndex == 1 &&
                        ((TimetableEditSection)item).timeTableContent.DayStaTime == IIAConstant.START_TIME_ZERO)
                    {
                        ((TimetableEditSection)item).Visibility = Visibility.Visible;
                    }
                    else if(cmbFilter.SelectedIndex == 2 &&
                        ((TimetableEditSection)item).timeTableContent.DayStaTime == IIAConstant.START_TIME_THREE)
                    {
                        ((TimetableEditSection)item).Visibility = Visibility.Visible;
                    }
                }
            }
        }

        private void refreshTimeTable()
        {
            // Clearing first means sections added by addTimeTable are replaced by whatever the
            // data manager now holds.
            cvContainer.Children.Clear();
            foreach (var timeTableContent in CmsDataManager.Default.TimeTableList)
            {
                // Add timetable
                if (string.IsNullOrEmpty(timeTableContent.DayStaTime))
                    timeTableContent.DayStaTime = "00:00:00";

                //Set color
                Color timeTableContentColor = new Color
                {
                    A = timeTableContent.TagColorA,
                    B = timeTableContent.TagColorB,
                    G = timeTableContent.TagColorG,
                    R = timeTableContent.TagColorR
                };
                // Color.ToString gives #AARRGGBB, so all four channels at zero read as #00000000;
                // such a timetable gets #FFFF0055, which is then stored back into its four
                // channels.
                if (timeTableContentColor.ToString() == "#00000000")
                {
                    timeTableContentColor = (Color)ColorConverter.ConvertFromString("#FFFF0055");
                    timeTableContent.TagColorA = timeTableContentColor.A;
                    timeTableContent.TagColorB = timeTableContentColor.B;
                    timeTableContent.TagColorG = timeTableContentColor.G;
                    timeTableContent.TagColorR = timeTableContentColor.R;
                }

                // Create new section
                TimetableEditSection timetableEditSection = new TimetableEditSection(timeTableContent, true);
                timetableEditSection.showTimeScaleDetailAction = this.showTimeScaleDetialAction;
                timetableEditSection.hideTimeScaleDetialAction = this.hideTimeScaleDetialAction;

                // Set name
                timetableEditSection.TimeTableID = timeTableContent.ContentsId;
                this.cvContainer.Children.Add(timetableEditSection);
            }

            // Hidden after each rebuild so no detail shown before it stays on screen.
            hidePlayListTimeScaleDetail();
        }
    }
}
