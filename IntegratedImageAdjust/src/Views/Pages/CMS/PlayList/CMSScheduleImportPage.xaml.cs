/*
 * Extracts a schedule archive into a workspace folder while showing progress, then imports what
 * was extracted and closes with a result string in Tag. On load it builds extractPath from
 * schedulePath, replaces any folder already at that path, starts TargzHelper and hooks
 * ProgressChanged. That callback treats values up to 100 as progress, 200 as success and any other
 * value above 100 as failure. Tag ends as "Success", "Error" or "Cancel", and Cancel stops the
 * extraction and closes at once.
 */
using LorviZa.Controller;
using LorviZa.Utilities;
using SharpCompress.Common;
using System.IO;
using System.Windows.Controls;

namespace LorviZa.Views.Pages.CMS.PlayList
{
    /// <summary>
    /// Logic interaction for CMSScheduleImportPage.xaml
    /// </summary>
    public partial class CMSScheduleImportPage : Page
    {
        /// <summary>
        /// Read when the page loads, so the caller sets it before the page is shown; extractPath is
        /// derived from it.
        /// </summary>
        public string schedulePath = "";
        public string extractPath = "";
        public CMSScheduleImportPage()
        {
            InitializeComponent();
            progressBar.Value = 0;
            Loaded += CMSScheduleImportPage_Loaded;
        }

        /// <summary>
        /// Only the last extension is removed, so C:\in\Week1.tar.gz gives a folder named Week1.tar
        /// inside the workspace.
        /// </summary>
        private void CreateExtractPath()
        {
            var scheduleName = Path.GetFileNameWithoutExtension(schedulePath);
            var workspace = ProjectManager.GetInstance().GetWorkspace();
            extractPath = Path.Combine(workspace, scheduleName);
        }

        private void CMSScheduleImportPage_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            CreateExtractPath();
            if (Directory.Exists(extractPath))
            {
                // Removing an existing folder first keeps files from an earlier import of the same
                // schedule out of this one.
                Directory.Delete(extractPath, true);
            }
            Directory.CreateDirectory(extractPath);
            TargzHelper.Begin(schedulePath, extractPath);
            TargzHelper.ProgressChanged = ProgressChanged;
        }

        private void ProgressChanged(int value)
        {
            // After a cancel nothing is imported; the partly extracted folder is removed once the
            // extraction ends, so the same schedule can be imported again.
            if ((this.Tag as string) == "Cancel")
            {
                if (value > 100 && Directory.Exists(extractPath))
                {
                    Directory.Delete(extractPath, true);
                }
                return;
            }
            if (value <= 100) // process
            {
                progressBar.Value = value;
                return;
            }
            if (value == 200)//success
            {
                // The extracted files are turned into schedule objects before the import list is
                // processed, and only then are the result set and the window closed.
                ObsoleteScheduleHelper.CreateScheduleObjectByObsoleteScheduleFiles(extractPath);
                CmsHelper.ImportCMSFileByImportList();
                this.Tag = "Success";
                Utilities.Utilities.CloseWindow(this);
                return;
            }
            // Any value above 100 other than 200 counts as a failure.
            this.Tag = "Error";
            Utilities.Utilities.CloseWindow(this);
        }

        private void CancelButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Tag is set before Stop so any later progress callback sees the cancel and only
            // cleans up.
            this.Tag = "Cancel";
            TargzHelper.Stop();
            Utilities.Utilities.CloseWindow(this);
        }
    }
}
