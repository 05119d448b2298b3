/*
 * Static helpers for a WPF desktop application: visual-tree searches, a press-and-hold repeat for
 * NumberBox buttons, loading and saving the shared GlobalSettingModeService settings from JSON and
 * an INI file, choosing and creating a default project folder outside OneDrive, zipping a folder,
 * and building request and activation codes. GetRequestCode combines a disk serial, such as
 * GetDiskSN returns, with a compact timestamp, such as GetSystemDateTime builds from GetUtcNow's
 * text, and stores the result in the shared requestCode field. GetVolumeSerial and
 * GetActivationCode read that field, so they give useful results only after GetRequestCode has
 * succeeded. Licence data is saved as JSON, with its fields passed through
 * IIACommonUtility.CryptText and read back with DeCryptText. Many methods swallow exceptions and
 * return an empty string, null or an empty list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LorviZa.Data;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LorviZa.SingletonModel;
using LorviZa.Model;
using LorviZa.Controller;
using Newtonsoft.Json;
using System.Linq;
using System.Windows.Controls;
using System.Collections.Generic;
using Wpf.Ui.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Size = System.Windows.Size;
using Point = System.Windows.Point;
using LorviZa.Extensions;

namespace LorviZa.Utilities
{
    public partial class Utilities
    {
        /// <summary>
        /// Reads one key of an INI-format file into the caller's StringBuilder; ReadInivalue wraps
        /// it with a fixed default and buffer size.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        // requestCode, the licence file paths and ACTIVAACTIVATION_CODE_CHANGE are declared once, in
        // Utilities.FieldsAndUpload.cs (the paths that CommonConst and LicenseUtility use).

        #region CommandMethod
        public static void CloseWindow(DependencyObject dependencyObject)
        {
            // GetWindow returns null for an element that is not hosted in a window, and in that
            // case nothing is closed.
            if (System.Windows.Window.GetWindow(dependencyObject) != null)
            {
                System.Windows.Window.GetWindow(dependencyObject).Close();
            }
        }
        #endregion
        #region VisualTree helpers to find the named DataGridColumn if defined

        /// <summary>
        /// 將 Visual 轉存為 Bitmap
        /// </summary>
        public static RenderTargetBitmap CreateBitmapFromVisual(Visual targetVisual)
        {
            // A null visual gives a null bitmap rather than an empty one.
            if (targetVisual == null)
            {
                return null;
            }

            //取得 Visual 的大小
            var bounds = VisualTreeHelper.GetDescendantBounds(targetVisual);
            // The bitmap size is the descendant bounds truncated to whole pixels. At 96 DPI one
            // device-independent unit is one pixel, so a 200.7 x 50.2 visual gives a 200 x 50
            // bitmap.
            var renderTarget = new RenderTargetBitmap((int)(bounds.Width), (int)(bounds.Height), 96, 96, PixelFormats.Pbgra32);

            //開始產生新的圖像
            var drawingVisual = new DrawingVisual();
            using (var drawingContext = drawingVisual.RenderOpen())
            {
                var visualBrush = new VisualBrush(targetVisual);
                // By default a VisualBrush maps the visual's content bounds onto the rectangle, so
                // drawing it at the origin captures the content from its top-left corner even when
                // those bounds do not start at zero.
                drawingContext.DrawRectangle(visualBrush, null, new Rect(new Point(), bounds.Size));
            }

            renderTarget.Render(drawingVisual);
            return renderTarget;
        }

        /// <summary>
        /// Depth-first walk that appends every ListViewItem it finds to the caller's list, which is
        /// not cleared first. It does not look inside a matched item, so a ListViewItem nested
        /// within another one is not collected.
        /// </summary>
        public static void FindListViewItems(DependencyObject parent, List<System.Windows.Controls.ListViewItem> items)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                // Retreive child visual at specified index value.
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);

                // Do processing of the child visual object.

                if (child is System.Windows.Controls.ListViewItem)
                {
                    items.Add((System.Windows.Controls.ListViewItem)child);
                }
                else
                {
                    FindListViewItems(child, items);
                }
            }
        }

        /// <summary>
        /// 增加NumberBox長按按鈕功能
        /// </summary>
        /// <returns> true : 增減長按按鈕基本功能  fales : 無此功能 </returns>
        public static bool AddNumberBoxButtonLongPressEvent(DependencyObject numberbox)
        {
            // The buttons exist only as visual children of the applied template, so calling this
            // before the NumberBox is templated finds none and returns false.
            List<Wpf.Ui.Controls.Button> items = new List<Wpf.Ui.Controls.Button>();
            FindButtonItems(numberbox, items);

            foreach (var it in items)
            {
                // Handlers are added, not replaced, so calling this twice on the same box doubles
                // the step applied on each tick. The preview handler does not mark the event
                // handled, so the button's own click behaviour still runs.
                it.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(NumberBoxInlineButton_MouseDown);
            }
            if (items.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same walk as FindListViewItems, collecting Wpf.Ui buttons and not descending into a
        /// matched button.
        /// </summary>
        public static void FindButtonItems(DependencyObject parent, List<Wpf.Ui.Controls.Button> items)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                // Retreive child visual at specified index value.
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);

                // Do processing of the child visual object.

                if (child is Wpf.Ui.Controls.Button)
                {
                    items.Add((Wpf.Ui.Controls.Button)child);
                }
                else
                {
                    FindButtonItems(child, items);
                }
            }
        }
        public static void NumberBoxInlineButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var pressState = sender as Wpf.Ui.Controls.Button;//判斷按鈕加/減
            // The counter is a single static value shared by every timer. Resetting it here
            // restarts the hold delay for the new press, and any timer still running from an
            // earlier press sees the reset too.
            longPressTimerCount = 0;
            DispatcherTimer longPressTimer = new DispatcherTimer();            
            // 10 ms is only the requested interval; dispatcher ticks can arrive later when the UI
            // thread is busy.
            longPressTimer.Interval = TimeSpan.FromSeconds(0.01);
            longPressTimer.Tick += (s, args) =>
            {
                // Polls the global mouse state instead of waiting for a release event, so
                // releasing the button anywhere, even outside the control, stops the timer on the
                // next tick.
                if (Mouse.LeftButton == MouseButtonState.Pressed)
                {
                    longPressTimerCount++;
                    // The first five ticks do nothing, so repeating starts on the sixth tick,
                    // about 60 ms into the hold at the nominal rate. A quick click ends before
                    // then and adds no extra step.
                    if (longPressTimerCount > 5 && pressState != null)
                    {
                        // The inline buttons are parts of the NumberBox template, so
                        // TemplatedParent is the owning box. A button in any other template fails
                        // the cast and is ignored.
                        var numberBox = pressState.TemplatedParent as NumberBox;
                        if (numberBox != null)
                        {
                            // The direction is chosen by the template part name. Any other name
                            // changes nothing, but the timer still runs until the mouse is
                            // released.
                            if (pressState.Name == "InlineIncrementButton")
                                numberBox.Value += numberBox.SmallChange;
                            else if (pressState.Name == "InlineDecrementButton")
                                numberBox.Value -= numberBox.SmallChange;
                        }
                        
                    }
                }
                else
                {
                    (s as DispatcherTimer)?.Stop();
                }                
            };
            // No reference to the timer is kept outside its own Tick handler; it ends only when
            // that handler stops it after release.
            longPressTimer.Start();
        }





        /// <summary>
        /// The check starts with current itself, so an element that is already of type T is
        /// returned. The result is null when no element of type T is found up to the root.
        /// </summary>
        public static T? FindAncestor<T>(DependencyObject? current)
            where T : DependencyObject
        {
            do
            {
                if (current is T ancestor)
                {
                    return ancestor;
                }
                // GetParent follows only the visual tree, so the walk ends at the root of a
                // separate visual tree, such as a popup's content, and does not reach the element
                // that owns it.
                current = VisualTreeHelper.GetParent(current);
            }
            while (current != null);
            return null;
        }
        #endregion

        /// <summary>
        /// 讀取本機檔案 Application_Setting.Json
        /// </summary>
        /// <param name="applicationPath">datamode</param>
        public static void ReadSettingJson(string applicationPath)
        {
            // A missing file leaves the current settings untouched and goes straight to the
            // save-path checks below.
            if (System.IO.File.Exists(applicationPath))
            {
                using (StreamReader file = File.OpenText(applicationPath))
                {
                    //json解碼器Deserialize
                    JsonSerializer jsonSerializer = new JsonSerializer();
                    jsonSerializer.Formatting = Formatting.Indented;
                    try
                    {
                        // On success the whole settings object is replaced. The two service flags
                        // are then forced false, so values saved in the file do not carry over
                        // into the new session.
                        GlobalSettingMode globalSettingMode = (GlobalSettingMode)jsonSerializer.Deserialize(file, typeof(GlobalSettingMode));
                        if (globalSettingMode != null)
                        {
                            GlobalSettingModeService.Instance.GlobalSettingModes = globalSettingMode;
                            GlobalSettingModeService.Instance.GlobalSettingModes.GeneralSettingDatas.ServiceModeStatus = false;
                            GlobalSettingModeService.Instance.GlobalSettingModes.GeneralSettingDatas.ServiceUseTransmittance = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A malformed or unreadable file is ignored, and the previous settings
                        // stay in place.
                        ;
                    }
                }
            }
            // Also on a first run, with no file yet: the default project is made under this folder.
            if (string.IsNullOrEmpty(GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.LatestSaveRootPath))
            {
                // Both branches dereference GlobalSettingModes and AppConfigDatas, so these must
                // already be non-null when no file was loaded.
                GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.LatestSaveRootPath = Utilities.GetDefaultProjectSaveFolder();
            }
            else
            {
                // A stored root path that resolves inside OneDrive is replaced with the same
                // common application data folder that GetDefaultProjectSaveFolder falls back to.
                if (IsMyDocumentsInOneDrive(GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.LatestSaveRootPath))
                {
                    GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.LatestSaveRootPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Lorvolin", "VisualSoftwareSuite"));
                }
            }
        }

        public static string ReadInivalue(string Section, string Key, string filePath)
        {
            StringBuilder temp = new StringBuilder(1024);
            // "-1" is returned when the file, section or key is missing. The 1024-character buffer
            // includes the terminator, so longer values are cut to 1023 characters.
            GetPrivateProfileString(Section, Key, "-1", temp, 1024, filePath);
            return temp.ToString();
        }

        public static void ReadObjNumIni(string globalObjNumPath)
        {
            if (System.IO.File.Exists(globalObjNumPath))
            {
                try
                {
                    // All eight values are parsed into locals before any is stored, so one
                    // non-numeric value throws here and leaves every count unchanged. A missing
                    // key reads as "-1", which parses, so it is stored as -1.
                    int contentsarea_Media_Num = Int32.Parse(ReadInivalue("ObjNum", "CONTENTSAREA_MEDIA_NUM", globalObjNumPath));
                    int contentsarea_Projector_Num = Int32.Parse(ReadInivalue("ObjNum", "CONTENTSAREA_PROJECTOR_NUM", globalObjNumPath));
                    int media_Num = Int32.Parse(ReadInivalue("ObjNum", "MEDIA_NUM", globalObjNumPath));
                    int projector_Num = Int32.Parse(ReadInivalue("ObjNum", "PROJECTOR_NUM", globalObjNumPath));
                    int camera_Num = Int32.Parse(ReadInivalue("ObjNum", "CAMERA_NUM", globalObjNumPath));
                    int light_Num = Int32.Parse(ReadInivalue("ObjNum", "LIGHT_NUM", globalObjNumPath));
                    int structure_Num = Int32.Parse(ReadInivalue("ObjNum", "STRUCTURE_NUM", globalObjNumPath));
                    int import_Obj_Num = Int32.Parse(ReadInivalue("ObjNum", "IMPORT_OBJ_NUM", globalObjNumPath));
                    GlobalSettingModeService.Instance.globalObjNumMode.Contentsarea_Media_Num = contentsarea_Media_Num;
                    GlobalSettingModeService.Instance.globalObjNumMode.Contentsarea_Projector_Num = contentsarea_Projector_Num;
                    GlobalSettingModeService.Instance.globalObjNumMode.Media_Num = media_Num;
                    GlobalSettingModeService.Instance.globalObjNumMode.Projector_Num = projector_Num;
                    GlobalSettingModeService.Instance.globalObjNumMode.Camera_Num = camera_Num;
                    GlobalSettingModeService.Instance.globalObjNumMode.Light_Num = light_Num;
                    GlobalSettingModeService.Instance.globalObjNumMode.Structure_Num = structure_Num;
                    GlobalSettingModeService.Instance.globalObjNumMode.Import_Obj_Num = import_Obj_Num;
                }
                catch (Exception ex)
                {
                    ;
                }
            }
        }

        /// <summary>
        /// 將本機 Application_Setting.Json 檔案更新
        /// </summary>
        public static void WriteSettingJson()
        {
            var globalPath = GetGlobalPath();
            var payloadFile = System.IO.Path.Combine(globalPath, "Application_Setting.Json");
            System.IO.FileInfo oInfo = new System.IO.FileInfo(payloadFile);
            // The folder is created only when the file does not exist yet; CreateDirectory does
            // nothing if the folder is already there.
            if (!System.IO.File.Exists(payloadFile))
            {
                if (oInfo.DirectoryName != null)
                    System.IO.Directory.CreateDirectory(oInfo.DirectoryName);
            }

            // CreateText empties an existing file before serializing starts, and any serialization
            // error is then swallowed.
            using (StreamWriter file = File.CreateText(payloadFile))
            {
                //json解碼器Serialize
                JsonSerializer jsonSerializer = new JsonSerializer();
                jsonSerializer.Formatting = Formatting.Indented;
                try
                {
                    jsonSerializer.Serialize(file, GlobalSettingModeService.Instance.GlobalSettingModes);
                }
                catch (Exception ex)
                {
                }
            }
        }

        public static string GetDefaultProjectName(string basePath = "")
        {
            // The GUID is used only if all 999 numbered names are taken.
            string newProjectName = Guid.NewGuid().ToString();
            for (int i = 1; i < 1000; i++)
            {
                string projectName = "New Project " + i.ToString();
                string newPath = System.IO.Path.Combine(basePath, projectName);
                // A name counts as taken if either a file or a folder has it, because the project
                // becomes a folder. For example, if "New Project 1" and "New Project 2" exist, the
                // result is "New Project 3". An empty basePath checks names against the working
                // directory.
                if (!System.IO.File.Exists(newPath) && !System.IO.Directory.Exists(newPath))
                {
                    newProjectName = projectName;
                    break;
                }
            }
            return newProjectName;
        }

        public static bool IsMyDocumentsInOneDrive(string documentsPath)
        {
            if (string.IsNullOrEmpty(documentsPath))
            {
                return false;
            }

            string realDocumentsPath = documentsPath;

            var di = new DirectoryInfo(documentsPath);

            // For a symbolic link or junction, the link target is compared instead of the link's
            // own path.
            if (di.Attributes.HasFlag(FileAttributes.ReparsePoint))
            {
                realDocumentsPath = di.LinkTarget;

                // When LinkTarget gives null or empty, the path is compared as given.
                if (string.IsNullOrEmpty(realDocumentsPath))
                {
                    realDocumentsPath = documentsPath;
                }
            }


            string oneDrivePath = System.Environment.GetEnvironmentVariable("OneDrive");


            if (string.IsNullOrEmpty(oneDrivePath))
            {
                // Without the OneDrive environment variable, the user profile's OneDrive subfolder
                // is assumed.
                oneDrivePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), "OneDrive");
            }

            if (!string.IsNullOrEmpty(oneDrivePath) && realDocumentsPath.StartsWith(oneDrivePath, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }


            return false;
        }

        public static string GetDefaultProjectSaveFolder()
        {
            string defaultProjectSaveFolderPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "VisualSoftwareSuite"));
            // A Documents folder redirected into OneDrive is not used; projects then go under the
            // common application data folder.
            if (Utilities.IsMyDocumentsInOneDrive(defaultProjectSaveFolderPath))
            {
                defaultProjectSaveFolderPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Lorvolin", "VisualSoftwareSuite"));
            }
            return defaultProjectSaveFolderPath;
        }

        /// <summary>
        /// 產生新專案
        /// </summary>
        /// <returns>新專案名稱</returns>
        public static string CreateDefaultProject()
        {
            string newProjectSaveFolder = GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.LatestSaveRootPath;
            string newProjectName = "New Project ";
            newProjectName = Utilities.GetDefaultProjectName(newProjectSaveFolder);

            // The singleton's project fields are set before the folder exists, and they are
            // overwritten again if creating the folder fails.
            ProjectManager.GetInstance().ProjectName = newProjectName;
            ProjectManager.GetInstance().CreateTime = DateTime.Now;
            ProjectManager.GetInstance().UpdateTime = DateTime.Now;
            ProjectManager.GetInstance().SaveFolder = System.IO.Path.Combine(newProjectSaveFolder, newProjectName);

            try
            {
                // Creating the folder can fail when the stored root path is invalid or not
                // writable. The catch then resets the root path to the default folder and tries
                // once more with a newly chosen name.
                System.IO.Directory.CreateDirectory(ProjectManager.GetInstance().SaveFolder);
            }
            catch (Exception ex)
            {
                GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.LatestSaveRootPath = Utilities.GetDefaultProjectSaveFolder();
                newProjectSaveFolder = GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.LatestSaveRootPath;
                newProjectName = Utilities.GetDefaultProjectName(newProjectSaveFolder);
                ProjectManager.GetInstance().ProjectName = newProjectName;
                ProjectManager.GetInstance().CreateTime = DateTime.Now;
                ProjectManager.GetInstance().UpdateTime = DateTime.Now;
                ProjectManager.GetInstance().SaveFolder = System.IO.Path.Combine(newProjectSaveFolder, newProjectName);
                // A second failure is not caught and propagates to the caller.
                System.IO.Directory.CreateDirectory(ProjectManager.GetInstance().SaveFolder);
            }

            return newProjectName;
        }

        #region zipFile
        /// <summary>
        /// 壓縮資料夾
        /// </summary>
        /// <param name="sourceDirectory">來源資料夾路徑</param>
        /// <param name="destinationArchive">壓縮檔路徑</param>
        public static void ZipDirectory(string sourceDirectory, string destinationArchive)
        {
            // A missing source folder makes this do nothing.
            if (System.IO.Directory.Exists(sourceDirectory))
            {
                try
                {
                    // CreateFromDirectory throws when the archive already exists, so an old
                    // archive is removed first; if zipping then fails, that old archive is already
                    // gone.
                    if (System.IO.File.Exists(destinationArchive))
                    {
                        System.IO.File.Delete(destinationArchive);
                    }
                    ZipFile.CreateFromDirectory(sourceDirectory, destinationArchive);
                    // The source folder is deleted only after the archive has been written. Any
                    // failure is swallowed, and if zipping throws, the source stays in place.
                    System.IO.Directory.Delete(sourceDirectory, true);
                }
                catch (Exception ex)
                {

                }
            }
            
        }
        #endregion

        #region 指標需求碼
        public static string GetRequestCode(string diskSN, string systemDateTime)
        {
            try
            {
                // With an 8-character disk serial and an 11-character timestamp, the 19-character
                // input is reordered into 15 characters.
                string newString = GetNewString(diskSN + systemDateTime);

                string requestCodeCheckSum = GetRequestCodeCheckSum(newString);

                // Layout: reordered characters 0–7, a hyphen, characters 8–14, then one checksum
                // digit, giving 17 characters, for example "ABCD1234-5678901" plus the checksum.
                // The result is also kept in requestCode for GetVolumeSerial and
                // GetActivationCode. Input that is too short makes Substring throw, and then "" is
                // returned and the field is left unchanged.
                requestCode = newString.Substring(0, 8) + "-" + newString.Substring(8, 7) + requestCodeCheckSum;

                return requestCode;
            }
            catch (Exception ex)
            {
            }
            return "";
        }

        public static string GetRequestCodeCheckSum(string RequestCodeData)
        {
            try
            {
                // Each character is read as a hex digit and the digit values are added. Only the
                // last hex digit of the sum is kept; for example, a sum of 90 (0x5A) gives "A". A
                // non-hex character throws, and the result is "".
                int sum = ConvertHexCharsToDecimalAndSum(RequestCodeData);
                string hexValue = sum.ToString("X");
                string conclusion = hexValue.Substring(hexValue.Length - 1, 1);
                return conclusion;
            }
            catch (Exception ex)
            {

            }
            return "";
        }

        /// <summary>
        /// 將號碼重新碼列
        /// </summary>
        public static string GetNewString(string oldString)
        {
            try
            {
                var theOldString = oldString.ToArray();
                SortedList sortedList = new SortedList();

                // With a 19-character input, V1–V12 are characters 0–11, Y1–Y6 are 8–13, D1–D7 are
                // 10–16 and H1–H6 are 13–18. Keys within each group are unique, so Add never meets
                // a duplicate.
                for (int i = 0; i < theOldString.Length - 7; i++)
                {
                    string str = Convert.ToString(theOldString.GetValue(i));
                    sortedList.Add("V" + (i + 1).ToString(), str);
                }

                for (int i = 8; i < theOldString.Length - 5; i++)
                {
                    string str = Convert.ToString(theOldString.GetValue(i));
                    sortedList.Add("Y" + (i - 7).ToString(), str);
                }

                for (int i = 10; i < theOldString.Length - 2; i++)
                {
                    string str = Convert.ToString(theOldString.GetValue(i));
                    sortedList.Add("D" + (i - 9).ToString(), str);
                }

                for (int i = 13; i < theOldString.Length; i++)
                {
                    string str = Convert.ToString(theOldString.GetValue(i));
                    sortedList.Add("H" + (i - 12).ToString(), str);
                }

                // The key order selects characters 0, 14, 1, 13, 2, 12, 3, 11, 4, 10, 5, 9, 6, 8
                // and 4 of the input, so character 4 appears twice.
                var result = new string[] { "V1", "H2", "V2", "H1", "V3", "D3", "V4", "D2", "V5", "D1", "V6", "Y2", "V7", "Y1", "V5" };
                StringBuilder StrINITCODE = new StringBuilder();
                for (int j = 0; j < result.Length; j++)
                {
                    // Linear search for each key. At most one entry matches, and a key absent
                    // because of a short input is skipped, which gives a shorter result.
                    foreach (DictionaryEntry entry in sortedList) // Loop through SortedList
                    {
                        if (result[j].Equals(entry.Key) && entry.Value != null)
                        {
                            StrINITCODE.Append(entry.Value.ToString());
                        }
                    }
                }
                return StrINITCODE.ToString();
            }
            catch (Exception ex)
            {
            }
            return "";
        }

        private static int ConvertHexCharsToDecimalAndSum(string hexString)
        {
            int sum = 0;
            foreach (char c in hexString)
            {
                // Parses one character as base 16; any character outside 0–9, A–F and a–f throws
                // FormatException to the caller.
                int decimalValue = Convert.ToInt32(c.ToString(), 16);
                sum += decimalValue;
            }
            return sum;
        }

        /// <summary>
        /// 以ISO8601格式傳送，不包含毫秒值
        /// </summary>
        public static string GetUtcNow()
        {
            try
            {
                DateTime utcTime = DateTime.UtcNow;
    
                TimeZoneInfo taipeiZone = TimeZoneInfo.FindSystemTimeZoneById("Asia/Tokyo");
                DateTime taipeiTime = TimeZoneInfo.ConvertTimeFromUtc(utcTime, taipeiZone);
    
                var roundedTime = taipeiTime.AddMilliseconds(-DateTime.UtcNow.Millisecond);
    
                // The offset is fixed at +09:00 rather than taken from the zone's rules.
                DateTimeOffset dateTimeOffset = new DateTimeOffset(roundedTime, TimeSpan.FromHours(9));
    
                // Produces text such as "2024-02-01T13:05:09+09:00", without fractional seconds.
                // Any exception, including a failed zone lookup, gives "".
                return dateTimeOffset.ToString("yyyy-MM-ddTHH:mm:sszzz", System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
            }
            return "";
        }

        public static string GetSystemDateTime(string iso8601WithoutMilliseconds)
        {
            try
            {
                // The date and time parts below come from the parsed offset's local clock, not
                // from UTC.
                DateTimeOffset dateTimeOffset = DateTimeOffset.Parse(iso8601WithoutMilliseconds);
                DateTime utcTime = dateTimeOffset.UtcDateTime;
    
                int lastTwoYears = dateTimeOffset.Year % 100;
                int dayOfYear = dateTimeOffset.DayOfYear;
                int hour = dateTimeOffset.Hour;
                int minute = dateTimeOffset.Minute;
                int second = dateTimeOffset.Second;
    
                // Two-digit year, three-digit day of year, then hour, minute and second. For
                // example, "2024-02-01T13:05:09+09:00" gives "24" + "032" + "13" + "05" + "09" =
                // "24032130509". Unparseable input gives "".
                return $"{lastTwoYears}{dayOfYear:D3}{hour:D2}{minute:D2}{second:D2}";
            }
            catch (Exception ex)
            {
            }
            return "";
        }

        public static string GetDiskSN()
        {
            ManagementClass managementClass = new ManagementClass("Win32_LogicalDisk");
            ManagementObjectCollection managementObjectCollection = managementClass.GetInstances();
            foreach (var hardDiskSerialNumber in managementObjectCollection)
            {
                try
                {
                    // A disk whose serial is missing makes ToString throw; the catch skips to the
                    // next disk.
                    string SerialNumber = hardDiskSerialNumber.Properties["VolumeSerialNumber"].Value.ToString();
                    if (SerialNumber != null)
                    {
                        SerialNumber = SerialNumber.Replace("_", "").Replace(".", "");
                        // Returns the last eight characters of the first usable serial after
                        // removing underscores and dots. A serial shorter than eight characters
                        // throws and the next disk is tried; "" is returned when none qualifies.
                        return SerialNumber.Substring(SerialNumber.Length - 8, 8);
                    }
                }
                catch (Exception ex)
                {

                }
            }
            managementObjectCollection.Dispose();
            managementClass.Dispose();
            return "";
        }
        /// <summary>
        /// GetActivationCode appends this value to the request code before hashing, so changing it
        /// changes every activation code derived afterwards.
        /// </summary>
        public static string GetSecretKey()
        {
            try
            {
                return "YOUR_SECRET_KEY";
            }
            catch (Exception ex)
            {

            }
            return "";
        }

        public static string GetVolumeSerial()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Keeps the characters at even positions of requestCode. A 17-character request
                // code gives 9 characters, including the hyphen at position 8. Before
                // GetRequestCode has set the field, the exception is caught and "" is returned.
                for (int i = 0; i < requestCode.Length; i++)
                {
                    if (i % 2 == 0)
                    {
                        sb.Append(requestCode[i].ToString());
                    }
                }
                return sb.ToString();
            }
            catch (Exception ex)
            {

            }
            return "";
        }
        #endregion

        #region 授權碼驗證

        public static string MD5Encrypt32(string str)
        {
            using (var md5 = MD5.Create())
            {
                // Hashes the UTF-8 bytes of the string and returns 32 uppercase hex characters.
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(str));
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hash.Length; i++)
                {
                    sb.Append(hash[i].ToString("x2"));
                }
                return sb.ToString().ToUpper();
            }
        }
        public static string GetActivationCodeChange(string str)
        {
            // Needs at least 16 characters; anything after position 15 is dropped. Characters 0–3
            // and 8–11 are remapped, while 4–7 and 12–15 are kept as they are. Shorter input
            // throws to the caller.
            string fourDecimalValue = str.Substring(0, 4);
            string symbols = str.Substring(4, 4);
            string sevenDecimalValue = str.Substring(8, 4);
            string fiveDecimalValue = str.Substring(12, 4);
            string v1 = ActivationCodeChange(fourDecimalValue);
            string v2 = ActivationCodeChange(sevenDecimalValue);
            return v1 + symbols + v2 + fiveDecimalValue;
        }

        public static string ActivationCodeChange(string str)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in str)
            {
                // Each character is looked up as a one-character key; characters with no entry in
                // ACTIVAACTIVATION_CODE_CHANGE pass through unchanged.
                if (ACTIVAACTIVATION_CODE_CHANGE.ContainsKey(c.ToString()))
                {
                    sb.Append(ACTIVAACTIVATION_CODE_CHANGE[c.ToString()]);
                }
                else
                {
                    sb.Append(c.ToString());
                }
            }
            return sb.ToString();
        }

        public static string GetActivationCode()
        {
            // Hyphens are removed from the stored request code, the secret value is appended, the
            // result is MD5-hashed, and the first 16 hex characters are remapped. requestCode must
            // already be set, or Replace throws.
            return GetActivationCodeChange(MD5Encrypt32(requestCode.Replace("-", "") + GetSecretKey()));
        }
        #endregion

        #region 讀取路徑
        /// <summary>
        /// 取得安裝的路徑
        /// </summary>
        public static string GetRelativePath()
        {
            // This is the process working directory, so it follows any later change to
            // Environment.CurrentDirectory.
            return Environment.CurrentDirectory;
        }

        /// <summary>
        /// 取得Global路徑
        /// </summary>
        public static string GetGlobalPath()
        {
            // A fixed two-level folder under the roaming application data directory;
            // WriteSettingJson writes Application_Setting.Json here.
            var roamingPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            var globalPath = System.IO.Path.Combine(roamingPath, "Lorvolin", "Visual Software Suite");
            return globalPath;
        }
        #endregion

        #region Overprint檢查授權碼

        public static void WriteLicenseConfig(LicenseConfigModel configModel)
        {
            // A null model writes nothing.
            if(configModel == null) { return; }
            if (!System.IO.File.Exists(licenseConfigFilePath))
            {
                System.IO.FileInfo oInfo = new System.IO.FileInfo(licenseConfigFilePath);
                if (!System.IO.File.Exists(oInfo.DirectoryName) && oInfo.DirectoryName != null)
                    System.IO.Directory.CreateDirectory(oInfo.DirectoryName);
            }
            // Only the first two cks entries are written, encrypted into a new model, so the
            // caller's model is not modified. ObjectToJson then writes it to
            // licenseConfigFilePath.
            LicenseConfigModel save = new LicenseConfigModel();
            save.cks[0] = IIACommonUtility.CryptText(configModel.cks[0]);
            save.cks[1] = IIACommonUtility.CryptText(configModel.cks[1]);
            Extensions.Extensions.ObjectToJson(save, licenseConfigFilePath);
        }

        public static LicenseConfigModel? ReadLicenseConfig()
        {
            if(!System.IO.File.Exists(licenseConfigFilePath))
            {
                return null;
            }
            // Returns null when the file is missing, does not deserialize, does not hold exactly
            // two cks entries, or fails to decrypt; otherwise it returns a new model with
            // decrypted values.
            LicenseConfigModel saved = Extensions.Extensions.JsonToObject<LicenseConfigModel>(licenseConfigFilePath);
            if (saved == null)
            {
                return null;
            }
            if(saved.cks == null || saved.cks.Length != 2)
            {
                return null;
            }
            LicenseConfigModel read = new LicenseConfigModel();
            try
            {
                read.cks[0] = IIACommonUtility.DeCryptText(saved.cks[0]);
                read.cks[1] = IIACommonUtility.DeCryptText(saved.cks[1]);
                return read;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public static bool IsLicenseFileLocked()
        {
            try
            {
                if(!System.IO.File.Exists(licenseActivationFilePath))
                {
                    return false;
                }
                // Opening with FileShare.None fails with an IOException while any other handle is
                // open, which is read as locked. A missing file counts as unlocked. Other
                // exceptions, such as denied access, are not caught and reach the caller.
                using (var stream = System.IO.File.Open(licenseActivationFilePath, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None))
                {
                    stream.Close();
                }
            }
            catch (IOException ex)
            {
                return true;
            }
            //文件没有问题
            return false;
        }

        public static void WriteLicenseActivationConfig(List<LicenseActivationModel> configModel)
        {
            // A null list writes nothing, while an empty list writes an empty JSON array.
            if (configModel == null) { return; }
            if (!System.IO.File.Exists(licenseActivationFilePath))
            {
                System.IO.FileInfo oInfo = new System.IO.FileInfo(licenseActivationFilePath);
                if (!System.IO.File.Exists(oInfo.DirectoryName) && oInfo.DirectoryName != null)
                    System.IO.Directory.CreateDirectory(oInfo.DirectoryName);
            }
            // LicenseName and RequestCode are stored as plain text; the activation code,
            // deactivation code and activation time are encrypted. The whole list replaces the
            // file's contents.
            List<LicenseActivationModel> save = new List<LicenseActivationModel>();
            foreach (var license in configModel)
            {
                LicenseActivationModel saveLicense = new LicenseActivationModel();
                saveLicense.LicenseName = license.LicenseName;
                saveLicense.RequestCode = license.RequestCode;
                saveLicense.ActivationCode = IIACommonUtility.CryptText(license.ActivationCode);
                saveLicense.DeActivationCode = IIACommonUtility.CryptText(license.DeActivationCode);
                saveLicense.ActivationTime = IIACommonUtility.CryptText(license.ActivationTime);
                save.Add(saveLicense);
            }          
            Extensions.Extensions.ObjectToJson(save, licenseActivationFilePath);
        }

        public static List<LicenseActivationModel> ReadLicenseActivationConfig()
        {
            // Never returns null: a missing or empty file gives an empty list.
            List<LicenseActivationModel> savedList = new List<LicenseActivationModel>();
            if(!System.IO.File.Exists(licenseActivationFilePath))
            {
                return savedList;
            }
            List<LicenseActivationModel> read = Extensions.Extensions.JsonToObject<List<LicenseActivationModel>>(licenseActivationFilePath);
            if (read != null && read.Count > 0)
            {
                foreach(var license in read)
                {
                    LicenseActivationModel saved = new LicenseActivationModel();
                    // Only RequestCode and the three decrypted fields are copied into each
                    // returned model.
                    saved.RequestCode = license.RequestCode;
                    try
                    {
                        saved.ActivationCode = IIACommonUtility.DeCryptText(license.ActivationCode);
                        saved.DeActivationCode = IIACommonUtility.DeCryptText(license.DeActivationCode);
                        saved.ActivationTime = IIACommonUtility.DeCryptText(license.ActivationTime);
                        savedList.Add(saved);
                    }
                    catch (Exception ex) { }
                }
                return savedList;
            }
            return savedList;
        }
        #endregion
    }


}
