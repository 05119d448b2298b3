/*
 * Provides static helpers and settings for the application: a visual-tree parent search, a
 * divide-by-16 conversion, version and install checks, teardown of the simulation project, cloud
 * upload of the open project, and an encrypted device-list export for a color plugin. The upload
 * runs in this order: login check, local save, a cloud existence check with an optional overwrite
 * prompt, then compression and upload under a cancellable progress dialog, and finally a refresh
 * of the cloud file list and storage info. All uploads share one static CancellationTokenSource,
 * which each call replaces and the dialog's cancel button triggers. Project teardown stops each
 * projector and LED display controller from rendering before sending one bulk delete.
 */
using IIAController.Controller;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorviZa.CommunicationMsg;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.SingletonModel;
using LorviZa.ViewModels;
using LorviZa.Views;
using LorviZa.Views.Windows;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Web;
using System.Windows;
using System;
using System.Collections.Generic;

namespace LorviZa.Utilities
{
    public partial class Utilities
    {
        /// <summary>
        /// Walks up the visual tree starting with child itself, so a child that is already a T is
        /// returned as is; returns null once VisualTreeHelper.GetParent runs out of parents or when
        /// child is null.
        /// </summary>
        public static T? FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            while (child != null)
            {
                if (child is T parent)
                {
                    return parent;
                }
                child = System.Windows.Media.VisualTreeHelper.GetParent(child);
            }
            return null;
        }
        public static bool IsExit = false;
        public static bool IsSwitchPage = false;
        public static int Maximum = 99;
        //json file path
        private static string licenseConfigFilePath = GetGlobalPath() + @"\config.Json";
        /// <summary>
        /// Both license file paths are fixed once, at class initialization, from whatever
        /// GetGlobalPath returns at that moment.
        /// </summary>
        private static string licenseActivationFilePath = GetGlobalPath() + @"\activation.Json";
        public static int InputMaxLength = 35;
        public static int InputMaxProjectFileName = 128;
        public static int PlaylistPageIndex = 0;
        public static int SkipSeconds = 15;
        public static bool IsOpenRecentProject = false;
        public static int HalfDaySecond = 43200;
        public static int AllDaySecond = 86400;
        public static string requestCode = "";
        public static string SYSTEM_DATETIME = "";
        public static SortedList ACTIVAACTIVATION_CODE_CHANGE = new SortedList()
        {
            { "0", "G" },
            { "1", "H" },
            { "2", "J" },
            { "3", "K" },
            { "4", "L" },
            { "5", "M" },
            { "6", "N" },
            { "7", "P" },
            { "8", "Q" },
            { "9", "R" }
        };
        private static HashSet<string> createdFmpObjectIds = new HashSet<string>();
        private static List<DeviceList3DSimulatorPageViewModel.TreeNodeViewModel> itemsToAdd = new List<DeviceList3DSimulatorPageViewModel.TreeNodeViewModel>();
        public static int FMP_PORT = 8082;
        private static long longPressTimerCount = 0;
        private static Action<int>? callback = null;
        private static nint sImageRender = IntPtr.Zero;
        private static nint sIIAPjDevice = IntPtr.Zero;
        /// <summary>
        /// Each UploadFile call cancels the previous source and installs a new one, and the
        /// progress dialog's cancel button cancels the current one.
        /// </summary>
        private static CancellationTokenSource _uploadCts = new CancellationTokenSource();

        /// <summary>
        /// Divides by 16 in decimal, rounds to three places away from zero, then goes through a
        /// "0.000" string back to double; for example 5 gives 0.3125, which rounds to 0.313, and -5
        /// gives -0.313.
        /// </summary>
        public static double NumberConverterReduced16(int input)
        {
            decimal result = input / 16.0m;
            result = Math.Round(result, 3, MidpointRounding.AwayFromZero);
            return double.Parse(result.ToString("0.000"));
        }

        #region Check Version
        public static string GetAppVersion()
        {
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            // Returns an empty string when the assembly carries no version.
            return version?.ToString() ?? "";
        }

        public static bool IsSoftwareInstalledByEnvVar(string variableName)
        {
            try
            {
                // A missing and an empty variable both count as not installed; any exception, such
                // as ArgumentNullException for a null name, also yields false.
                var installFolder = Environment.GetEnvironmentVariable(variableName);
                if (string.IsNullOrEmpty(installFolder))
                {
                    // The environment variable does not exist, the software is not installed
                    return false;
                }
                else
                {
                    // The environment variable exists, indicating the software is installed
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }

        }
        #endregion

        public static void ClearSimProject()
        {
            // When there are no objects, the stop, delete and sleep steps are skipped, but
            // ClearSimObject still runs.
            if (MasterDataManager.Default.AllObjectList(true).Count() > 0)
            {
                //Object Tree items
                var ids = MasterDataManager.Default.AllObjectList(true).Select(item => item.ObjId).ToArray();
                foreach (var id in ids)
                {
                    var obj = MasterDataManager.Default.GetObject(id);
                    if (obj is ProjectorObject)
                    {
                        // Rendering is stopped on each projector and LED display controller before
                        // the bulk delete; the ?. skips ids that have no matching controller.
                        var projectoremu = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, id) as ProjectorController;
                        projectoremu?.StopRendering();
                    }
                    else if (obj is LedDisplayObject)
                    {
                        var ledemu = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.LedDisplayController, id) as LedDisplayController;
                        ledemu?.StopRendering();
                    }

                }
                //Delete All Objects
                CommunicationMsgManager.Default.GetMessage<DeleteObjectMsg>().DeleteObjectsWpf(ids, (result) =>
                {

                });

                // Blocks the calling thread for 5 ms per deleted id before ClearSimObject runs,
                // for example 40 ms for 8 objects; the delete callback itself does nothing.
                Thread.Sleep(ids.Length * 5);
            }
            ClearSimObject();
        }


        public static void UploadFile()
        {
            int statusCode = 200;

            // Without a user token, the method shows a login prompt and returns before saving or
            // touching the cancellation source.
            if (string.IsNullOrEmpty(LoginHelper.UserTokenInfo))
            {
                MessageBoxWindow.ShowDialog(null
               , MessageBoxWindow.IconType.Error, LanguageUtils.GetLanguageText("WM_C_CLD_PleaseLogin_Title"), LanguageUtils.GetLanguageText("WM_C_CLD_PleaseLogin_Msg"));
                statusCode = 401;
                return;
            }

            // Nothing is uploaded unless the local save succeeds.
            if (SaveVSSFile(null, false))
            {
                // Cancelling first signals any upload still holding the old token before the new
                // source replaces it.
                _uploadCts?.Cancel();
                _uploadCts = new CancellationTokenSource();
                var uploadToken = _uploadCts.Token;
                string errorMessage = string.Empty;
                List<VssProjectInfo> vssProjects = new List<VssProjectInfo>();

                // Picks the recent-files entry whose name and save folder both match the open
                // project; First throws if no such entry exists.
                var uploadItem = GlobalRecentlyOpenedService.Instance.RecentlyOpenedFileItems.Where(mm => mm.ProjectName == ProjectManager.GetInstance().ProjectName && mm.ProjectSavePath == ProjectManager.GetInstance().SaveFolder).First();
                CloudHelper cloudHelper = new CloudHelper();
                CloudTransferHelper transferHelper = new CloudTransferHelper();

                bool hasFileInCloud = false;
                // hasFileInCloud is declared outside the lambda so that the result of the cloud
                // check, made inside the progress dialog, can be read afterwards.
                ProgressBarWindow.ShowDialog(null, () =>
                {
                    hasFileInCloud = cloudHelper.CheckProjectFileInCloud(uploadItem.ProjectName);
                }, LanguageUtils.GetLanguageText("GL_Uploading"), LanguageUtils.GetLanguageText("GL_PleaseWait"));

                if (hasFileInCloud)
                {
                    var overWrite = MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Warning, LanguageUtils.GetLanguageText("C_HomeSaveCloud"), "The file is in the cloud, can it be overwritten?", LanguageUtils.GetLanguageText("GL_OK"), LanguageUtils.GetLanguageText("GL_Cancel"));
                    // Choosing Cancel sets the status to 409, which skips the upload block below;
                    // when the project is not in the cloud, the upload goes ahead without asking.
                    if (overWrite == false)
                    {
                        statusCode = 409;
                    }
                }

                if (statusCode == 200)
                {
                    // Each temp path gets a fresh GUID, so every upload uses distinct temp files;
                    // cloud-side names come from the project name, for example project Hall gives
                    // Hall.zip and Hall_mpcdi.zip.
                    UploadConfigModel configInfo = new UploadConfigModel
                    {
                        VssProjectName = uploadItem.ProjectName,
                        VssProjectPath = uploadItem.ProjectSavePath,
                        VssFileName = uploadItem.ProjectName + ".zip",
                        VssTempZipPath = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.zip"),
                        MpcdiTempSavePath = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}"),
                        MpcdiFileName = uploadItem.ProjectName + "_mpcdi.zip",
                        MpcdiTempZipPath = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.zip")
                    };
                    ProgressBarWindow.ShowDialog(null,
                       () =>
                       {
                           try
                           {
                               transferHelper.CompressAndUploadFile(configInfo, uploadToken);
                               // The database record is created only after the compress-and-upload
                               // call returns without throwing.
                               cloudHelper.CreateVssProjectToDB(uploadItem, configInfo);
                           }
                           catch (OperationCanceledException)
                           {
                           }
                           catch (Exception ex)
                           {
                               // A cancelled upload ends silently. Other errors become a message
                               // only if cancellation was not requested, and the inner exception's
                               // message is used when it has one.
                               if (!_uploadCts.IsCancellationRequested)
                               {
                                   string msg = ex.InnerException != null && !string.IsNullOrEmpty(ex.InnerException.Message) ? ex.InnerException.Message : ex.Message;
                                   errorMessage = "Error message: " + msg + "\nPlease try again later.";
                               }
                           }
                           finally
                           {
                               // Temp files are removed whether the upload succeeded, failed or
                               // was cancelled; the MPCDI folder and zip are deleted only when
                               // HasMpcdi is set.
                               CloudTransferHelper.DeleteFile(configInfo.VssTempZipPath);
                               if (configInfo.HasMpcdi)
                               {
                                   CloudTransferHelper.DeleteFolder(configInfo.MpcdiTempSavePath);
                                   CloudTransferHelper.DeleteFile(configInfo.MpcdiTempZipPath);
                               }
                           }
                           // This sits outside the try, so the cloud list and storage figures are
                           // refreshed after every attempt, including failed or cancelled ones,
                           // and an exception here is not caught by the handlers above.
                           vssProjects = cloudHelper.GetFilesList();

                           StorageInfo vssCloudInfo = cloudHelper.GetVssCloudInfo();
                           CloudHelper.FillVssCloudInfo(VssCloudInfo.Instance, vssCloudInfo);
                       },
                       LanguageUtils.GetLanguageText("GL_Uploading") + ": " + configInfo.VssProjectName,
                       LanguageUtils.GetLanguageText("GL_PleaseWait"), true,
                       LanguageUtils.GetLanguageText("GL_Cancel"),
                       () => { _uploadCts.Cancel(); });

                    // Runs once ShowDialog returns and copies the fetched list into the shared
                    // cloud file collection; if the upload block was skipped, nothing is
                    // refreshed.
                    CloudHelper.FillCloudFile(vssProjects, GlobalCloudFileService.CloudFileItems);
                }
                // The collected error is shown only after the progress dialog has closed.
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Error, "Upload failed", errorMessage);
                    statusCode = 500;
                }
            }
        }

        #region colorPlugin
        /// <summary>
        /// Writes the non-3D projectors whose ConnectStatus is 0 as comma-separated lines between
        /// START and END markers, encrypts the text through FmpDeviceControlService and saves it to
        /// Geo_DeviceList.dat under the common application data folder.
        /// </summary>
        public static void EncryptSaveFileForColorPlugin()
        {
            //************ color sdk save File ****************************
            var jsonFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Lorvolin", "VisualSoftwareSuite", "Geo_DeviceList.dat");
            var data = "START\r\n";
            // Without the CAPPRONAME license the method returns before reading any projector, so
            // an existing file is left untouched.
            if (!LicenseUtility.GetLicenseStateByLicenseNameWordKey(LicenseUtility.CAPPRONAME))
            {
                return;
            }

            foreach (var ObjChild in MasterDataManager.Default.ProjectorList)
            {
                if (!ObjChild.Is3DObject)
                {
                    // The direct cast and the PjStatus access both require a ProjectorController
                    // for every non-3D projector.
                    var CurrentProjectorController = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, ObjChild.ObjId);
                    // Each line has eight fields: empty, model name, device name, IP address, user
                    // id, password, empty, and the control port.
                    if (CurrentProjectorController.PjStatus.ConnectStatus == 0)
                        data += string.Format("{0},{1},{2},{3},{4},{5},{6},{7}\r\n", "",
                        ObjChild.ProjectorInfo.ModelName, ObjChild.ProjectorInfo.DeviceName,
                        ObjChild.ProjectorInfo.IpAddress, ObjChild.ProjectorInfo.UserId,
                        ObjChild.ProjectorInfo.Password, "", ObjChild.ProjectorInfo.NTCtrlPort.ToString());
                }
            }

            data += "END";

            int nLen, nDataLen;
            nLen = data.Length;
            // The output buffer is sized at the input length plus 100 bytes, and nDataLen starts
            // as that capacity.
            nDataLen = nLen + 100;
            byte[] pData = new byte[nLen];
            byte[] pEncrypt = new byte[nDataLen];

            // Each character becomes one byte; Convert.ToByte throws OverflowException for any
            // character above 255, and this loop is outside the try.
            for (int i = 0; i < nLen; i++)
            {
                pData[i] = Convert.ToByte(data.ToCharArray()[i]);
            }

            var FmpDeviceControlService = new FmpDeviceControlService();
            // nDataLen is passed by ref, so the value left after the call sets how many bytes the
            // file gets; zero or less ends the method without writing.
            FmpDeviceControlService.CommonUtility_CryptTextAES(pData, nLen, pEncrypt, ref nDataLen, 1);
            FmpDeviceControlService.Dispose();
            if (pEncrypt == null || nDataLen <= 0)
            {
                return;
            }

            try
            {
                string? dir = Path.GetDirectoryName(jsonFilePath);
                if (dir != null && !Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                // FileMode.Create replaces any earlier file. Errors while creating the folder or
                // writing are caught and ignored, so the caller gets no sign of them.
                using (FileStream fs = new FileStream(jsonFilePath, FileMode.Create, FileAccess.Write))
                {
                    fs.Write(pEncrypt, 0, nDataLen);
                }
            }
            catch
            {
            }
        }
        #endregion
    }
}
