/*
 * Imports project files into the on-site workspace, choosing a path from the major version read
 * from the file. Version 5 files describe FMPs: they are checked, then loaded once the left
 * floating window shows the geometry page, and settings are sent to each output inside a progress
 * dialog. Version 4 files list projectors, which are set up, sent their settings and registered as
 * devices. Both paths ask for confirmation first and clear existing on-site objects before
 * loading. Results and refreshes travel to other views through WeakReferenceMessenger tokens.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using log4net.Util;
using Newtonsoft.Json;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views;
using LorviZa.Views.Windows;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;

namespace LorviZa.ViewModels
{
    public partial class IIAMainWindowViewModel : BasePageViewModel
    {
        /// <summary>
        /// Broadcasts refresh requests to the playlist, schedule, timetable and calendar
        /// recipients. The first three carry "1" as payload and the last three carry an empty
        /// string.
        /// </summary>
        private void SendScheduleMessage()
        {
            WeakReferenceMessenger.Default.Send("1", MessageToken.RefreshPlayList);
            WeakReferenceMessenger.Default.Send("1", MessageToken.RefreshScheduleFmp);
            WeakReferenceMessenger.Default.Send("1", MessageToken.RefreshTimetable);
            WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.UpdateTimeTableInfoInCalendar);
            WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.UpdateCalendarProperty);
            WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.RefreshAllTimetable);
        }

        /// <summary>
        /// Returns -1 for an unsupported version. Version 4 always yields 0, since the projector
        /// import is async void and its outcome never reaches here. Version 5 yields
        /// ImportManyPrj4Fmp's code.
        /// </summary>
        private int ImportManyPrj(string filePath)
        {
            int result = 0;
            int majorVersion = GeoPrjFileUtils.GetMajorVersion(filePath);
            // For example, version 5 takes the FMP path, version 4 the projector path, and version
            // 3 shows the Prjs error dialog and returns -1.
            if (majorVersion == 5)
            {
                result = ImportManyPrj4Fmp(filePath);
            }
            else if (majorVersion == 4)
            {
                ImportManyPrj4Projector(filePath);
            }
            else
            {
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileImportError_PrjsErrorCode);
                result = -1;
            }

            return result;
        }

        /// <summary>
        /// Unlike ImportManyPrj, the version 5 branch ignores ImportPrj4Fmp's outcome and returns
        /// 0. ImportPrjEnd is sent as soon as ImportPrj4Projector returns.
        /// </summary>
        private int ImportPrj(string filePath)
        {
            int result = 0;
            int majorVersion = GeoPrjFileUtils.GetMajorVersion(filePath);
            if (majorVersion == 5)
            {
                ImportPrj4Fmp(filePath);
            }
            else if (majorVersion == 4)
            {
                ImportPrj4Projector(filePath);
                WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.ImportPrjEnd);
            }
            else
            {
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileImportError_PrjsErrorCode);
                result = -1;
            }

            return result;
        }


        /// <summary>
        /// Async void, so callers get no result or exceptions from here; ImportManyPrj reports 0
        /// for version 4 files as soon as the file check starts, before any setting is sent.
        /// </summary>
        private async void ImportManyPrj4Projector(string filePath)
        {
            var result = MessageBoxWindow.ShowDialog(null, LanguageUtils.GetLanguageText("WM_OnSite_ODL_Title"),
                LanguageUtils.GetLanguageText("WM_OnSite_ODL_Content"),
                LanguageUtils.GetLanguageText("GL_OK"), LanguageUtils.GetLanguageText("GL_Cancel"));

            // Only an explicit false stops here; a null dialog result lets the import continue.
            if (result == false)
            {
                return;
            }

            if (string.IsNullOrEmpty(filePath))
            {
                // An empty path falls back to the first recently opened project, so at least one
                // recently opened project must exist here.
                filePath = SingletonModel.GlobalRecentlyOpenedService.Instance.RecentlyOpenedFileItems[0].ProjectSavePath ?? "";
            }
            // A missing file reports the Prjs error code, while a path without an extension
            // reports the Prj error code.
            if (!File.Exists(filePath))
            {
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileImportError_PrjsErrorCode);
                return;
            }
            var fileExtension = Path.GetExtension(filePath);
            if (fileExtension == "")
            {
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileImportError_PrjErrorCode);
                return;
            }

            // On-site objects are cleared before the file is read. A file that then fails to load
            // leaves the workspace empty.
            Utilities.Utilities.ClearOnsiteObject();
            var directory = Directory.GetParent(filePath);
            // Assigned through the out parameter inside the background task. If reading throws
            // before that, it stays null and the loop below has nothing to register.
            PrjsConfig? geoPrjFile = null;

            try
            {
                // The file is read off the UI thread. The await resumes on the dispatcher before
                // the progress dialog opens.
                await Task.Run(() =>
                {
                    // The file is read and verified. One verify-param line is logged per projector
                    // entry, with that entry's address.
                    var verifyparammanylistproject = GeoPrjFileUtils.LoadFile(filePath, out geoPrjFile) == 0 ? geoPrjFile.PROJECTOR_ADDRESS ?? new List<PrjsListItem>() : new List<PrjsListItem>();
                    foreach (var item in verifyparammanylistproject)
                    {
                        LogUtils.Info("Project/verifyparam " + item.PROJECTOR_ADDRESS);
                    }
                });
            }
            catch (Exception e)
            {
                // A read failure is only logged, and the import goes on with whatever geoPrjFile
                // holds.
                LogUtils.Error(e.ToString());
            }

            // Each projector entry is registered at the entry's address with its login (port 0
            // means 1024), as AddFmpWithPrjs registers the FMPs, sent its settings and added to
            // the device tree.
            ProgressBarWindow.ShowDialog(null, () =>
            {
                foreach (var item in geoPrjFile?.PROJECTOR_ADDRESS ?? new List<PrjsListItem>())
                {
                    // The object is created from a template that carries only the entry's IP
                    // address; the login fields are filled in afterwards.
                    var pj = (ProjectorObject)IIAObjectFactory.Default.CreateObject(new ProjectorObject { ProjectorInfo = { IpAddress = item.PROJECTOR_ADDRESS } }, false);
                    pj.ProjectorInfo.UserId = item.LOGIN?.User2 ?? "";
                    pj.ProjectorInfo.Password = pj.ProjectorInfo.PasswordPjLink = item.LOGIN?.Password2 ?? "";
                    // For example, a missing LOGIN or Port 0 gives 1024, while Port 4352 stays
                    // 4352.
                    pj.ProjectorInfo.NTCtrlPort = item.LOGIN?.Port > 0 ? item.LOGIN.Port : 1024;
                    var ctrl = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pj.ObjId);
                    ctrl.SetupPjDevice(pj.ProjectorInfo.IpAddress, pj.ProjectorInfo.DeviceName, pj.ProjectorInfo.NTCtrlPort, pj.ProjectorInfo.UserId, pj.ProjectorInfo.Password, pj.ProjectorInfo.PasswordPjLink);
                    // The commands that send the settings are gated on the connection status, which only this refreshes.
                    ctrl.UpdateConnectStatus();
                    // Without a device object after setup, the IDs, resolution and settings are
                    // skipped, but the projector is still registered below.
                    if (ctrl.iiaPjDevice != null)
                    {
                        pj.ProjectorInfo.MajorId = ctrl.iiaPjDevice.MajorId;
                        pj.ProjectorInfo.MinorId = ctrl.iiaPjDevice.MinorId;
                        pj.ProjectorInfo.ExtId = ctrl.iiaPjDevice.ExtId;
                        pj.ProjectorInfo.ResolutionWidth = ctrl.iiaPjDevice.RmiaPjSetting.PjResolution.Width;
                        pj.ProjectorInfo.ResolutionHeight = ctrl.iiaPjDevice.RmiaPjSetting.PjResolution.Height;
                        SendSettingToProjector(pj.ObjId, item);
                    }
                    WeakReferenceMessenger.Default.Send(new Models.RegisterDeviceEndCommand { objectInfo = pj });
                }
            }, () => WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.ImportPrjEnd));
        }

        /// <summary>
        /// Returns -1 when the dialog is cancelled or closed without a value, or when the file is
        /// missing. Otherwise it returns the file check's code. updateUI's code replaces it only
        /// when the geometry page is already loaded.
        /// </summary>
        private int ImportManyPrj4Fmp(string filePath)
        {
            int result = 0;
            GeoPrjFile geoPrjFile = new GeoPrjFile();
            // AddFmpWithPrjs fills this map, and updateUI then walks each entry's outputs.
            Dictionary<string, FmpObject> fmpMap = new Dictionary<string, FmpObject>();

            bool? dialogResult = MessageBoxWindow.ShowDialog(null, LanguageUtils.GetLanguageText("WM_OnSite_ODL_Title"),
                LanguageUtils.GetLanguageText("WM_OnSite_ODL_Content"),
                LanguageUtils.GetLanguageText("GL_OK"), LanguageUtils.GetLanguageText("GL_Cancel"));

            if (!dialogResult.HasValue || !dialogResult.Value)
            {
                return -1;
            }
            if (!File.Exists(filePath))
            {
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileImportError_PrjsErrorCode);
                return -1;
            }

            // result is always 0 here, so the check always runs. Its nonzero code skips the whole
            // load.
            if (result == 0)
                result = CheckFileBeforeImportPrj(filePath, out geoPrjFile);

            if (result == 0)
            {
                LeftFloatingWindow lfwvm = App.GetService<LeftFloatingWindow>();
                // Asks for the page switch. The geometry page may load later, which is why the
                // load is tied to the frame's Navigated event.
                OnNavigate(2);

                // With no LeftFloatingWindow service nothing is loaded, yet the file check's 0 is
                // still returned.
                if (lfwvm != null)
                {
                    // Removes itself first so the load runs once, even if the frame navigates
                    // again. When it runs after ImportManyPrj4Fmp has returned, the result it
                    // assigns is no longer seen by the caller.
                    void UpdateActionFMP(object m, System.Windows.Navigation.NavigationEventArgs n)
                    {
                        lfwvm.WorkAreaLeft.Navigated -= UpdateActionFMP;
                        result = updateUI(filePath, geoPrjFile, fmpMap, lfwvm, result);
                    }
                    // If the geometry page is already loaded, no Navigated event will follow, so
                    // the update runs at once instead of waiting; a frame still empty waits too.
                    if ((lfwvm.WorkAreaLeft.Content as FrameworkElement)?.DataContext is GeometryLeftViewModel)
                    {
                        UpdateActionFMP(null, null);
                    }
                    else
                    {
                        lfwvm.WorkAreaLeft.Navigated += UpdateActionFMP;
                    }
                }
            }


            return result;
        }
        /// <summary>
        /// result is the previous step's code; a nonzero value skips clearing, loading and the UI
        /// refresh, and is returned unchanged. On 0, FMPs from the file are added into fmpMap. Each
        /// output with an IP address is then sent its settings and reloaded from the project's
        /// folder.
        /// </summary>
        public int updateUI(string filePath, GeoPrjFile geoPrjFile, Dictionary<string, FmpObject> fmpMap, LeftFloatingWindow lfwvm, int result)
        {
            if (result == 0)
                Utilities.Utilities.ClearOnsiteObject();

            var directory = Directory.GetParent(filePath);
            ProgressBarWindow.ShowDialog(null, () =>
            {
                if (result == 0)
                    result = AddFmpWithPrjs(geoPrjFile, fmpMap);

                if (result == 0)
                {
                    foreach (var item in fmpMap)
                    {
                        foreach (var itemoutput in item.Value.FmpOutputs)
                        {
                            // Outputs are looked up by ID in MasterDataManager, and the cast
                            // assumes each ID names an FmpOutput.
                            var fmpOutput = (FmpOutput)IIAController.Controller.MasterDataManager.Default.GetObject(itemoutput);
                            // An output with an empty IP address gets no settings and no reload.
                            if (!string.IsNullOrEmpty(fmpOutput.FmpInfo.IpAddress))
                            {
                                // Directory.GetParent returns null for a root path, in which case
                                // nothing is sent or reloaded.
                                if (directory is not null)
                                {
                                    SendSettingToFmpOutput(fmpOutput, geoPrjFile, directory.FullName, false);
                                    ReloadFmpData(fmpOutput, geoPrjFile, directory.FullName, false);
                                }
                            }
                        }
                    }
                }
            }, () =>
            {
                // Runs after the progress work and reads the result that the work callback left in
                // the captured variable.
                if (result == 0)
                    if (directory is not null)
                        UpdateUIAfterImportManyPrj(fmpMap, geoPrjFile, directory.FullName);
            });
            if (lfwvm != null)
                lfwvm.WorkAreaLeft.Navigated -= (object m, System.Windows.Navigation.NavigationEventArgs n) =>
                {
                    return;
                };
            // The returned value includes AddFmpWithPrjs's code only if the progress work has
            // finished by the time ShowDialog returns.
            return result;
        }

        /// <summary>
        /// Resolves the device shown in the right floating panel by its ShowDeviceId. Returns null
        /// when that view model is unavailable or the ID is empty.
        /// </summary>
        private BaseObject GetSelectDeviceInTree()
        {
            BaseObject result = null;
            var rightVM = App.GetService<RightFloatingWindowViewModel>();
            string id = string.Empty;
            if (rightVM is not null)
            {
                id = rightVM.ShowDeviceId;
                if (!string.IsNullOrEmpty(id))
                {
                    result = IIAController.Controller.MasterDataManager.Default.GetObject(id);
                }
            }
            return result;
        }
    }
}
