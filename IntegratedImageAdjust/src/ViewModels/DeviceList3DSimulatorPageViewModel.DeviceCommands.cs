/*
 * Runs the command handlers of the device list page that works with the 3D simulator: show names,
 * test patterns, content playback, file imports, mode changes and pairing. Most handlers pick
 * their targets the same way: when the first item returned by ProcessList(ListSelected) is true,
 * the sorted ids in its second item are the targets; otherwise they fall back to the tree node
 * held in _selectedNodeId, which some commands expand into devices through GetDeviceList.
 * Per-device sends mostly run inside ProgressBarWindow.ShowDialog. The content commands start
 * rendering on each projector, LED display or FMP output controller and pass the collected native
 * render handles to a playlist page or preview window. Import and mode commands act on the single
 * selected node and report the boolean result with a localized success or warning message.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using IIAController.Controller;
using log4net;
using log4net.Config;
using log4net.Repository;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Hosting;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.TestPattern;
using LorviZa.Views.Pages.Object;
using LorviZa.Views.Pages.TestPattern;
using LorviZa.Views.Windows;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Wpf.Ui.Mvvm.Contracts;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;

namespace LorviZa.ViewModels
{
    public partial class DeviceList3DSimulatorPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Sends the on-screen name to each target. A multi-selection takes priority over the tree
        /// node, and an empty node id with no selection does nothing.
        /// </summary>
        [RelayCommand]
        private void ShowName()
        {
            // Item1 decides whether the sorted ids in Item2 are the targets. When it is false, the
            // command uses _selectedNodeId instead.
            var tupleResult = ProcessList(ListSelected);
            bool flgSelect = tupleResult.Item1;
            var sortedList = tupleResult.Item2;
            // Assigned only inside the dialog action. It holds the same list as sortedList.
            List<string> objectIds = null;
            if (flgSelect)
            {
                ProgressBarWindow.ShowDialog(() =>
                {
                    objectIds = sortedList;
                    foreach (var objectId in objectIds)
                    {
                        SendDsplayOnscreenName(objectId, true);
                    }
                });
                // Returning here keeps the node fallback from also sending names after the
                // selection was handled.
                return;
            }
            // Neither a selection nor a selected node means no progress dialog is shown at all.
            if (!string.IsNullOrEmpty(_selectedNodeId))
            {
                ProgressBarWindow.ShowDialog(() =>
                {
                    // Unlike the per-selection loop, the node path passes a third argument, true.
                    // The node id itself is sent and is not expanded with GetDeviceList.
                    SendDsplayOnscreenName(_selectedNodeId, true, true);
                });
            }
        }

        /// <summary>
        /// Switches the current test pattern on for the targets. In the node case every device
        /// returned by GetDeviceList for that node gets the pattern, not the node id itself.
        /// </summary>
        [RelayCommand]
        private void TestPatternOn()
        {
            // "OFF" is the name TestPatternOff sends, so a current pattern name of "OFF" makes
            // this command a no-op with no dialog shown.
            if (CurrentTestPatternCmdName == "OFF")
            {
                return;
            }
            List<string> objectIds = null;

            var tupleResult = ProcessList(ListSelected);
            bool flgSelect = tupleResult.Item1;
            var sortedList = tupleResult.Item2;

            if (flgSelect)
            {

                ProgressBarWindow.ShowDialog(() =>
                {
                    objectIds = sortedList;

                    // The pattern name is read into a local once, so every id in this loop
                    // receives the same name.
                    var strTestPattern = CurrentTestPatternCmdName;
                    foreach (var objectId in objectIds)
                    {
                        SendTestPattern(objectId, strTestPattern);
                    }
                });
                return;
            }
            // Like ShowName, this runs only when a node id exists. Here the node is expanded to
            // its devices before sending.
            if (!string.IsNullOrEmpty(_selectedNodeId))
            {
                    ProgressBarWindow.ShowDialog(() =>
                    {
                        // GetDeviceList runs inside the dialog action, so the lookup happens while
                        // the progress window is up.
                        var deviceList = GetDeviceList(_selectedNodeId);
                        var strTestPattern = CurrentTestPatternCmdName;
                        foreach (var device in deviceList)
                        {
                            SendTestPattern(device, strTestPattern);
                        }
                    });
            }
        }

        /// <summary>
        /// Sends the literal pattern name "OFF" to the same targets TestPatternOn would use. It
        /// uses if/else instead of an early return, with the same effect.
        /// </summary>
        [RelayCommand]
        private void TestPatternOff()
        {
            List<string> objectIds = null;
            var tupleResult = ProcessList(ListSelected);
            bool flgSelect = tupleResult.Item1;
            var sortedList = tupleResult.Item2;
            if (flgSelect)
            {
                ProgressBarWindow.ShowDialog(() =>
                {
                    objectIds = sortedList;
                    foreach (var objectId in objectIds)
                    {
                        SendTestPattern(objectId, "OFF");
                    }
                });
            }
            else
            {
                if (!string.IsNullOrEmpty(_selectedNodeId))
                {
                    ProgressBarWindow.ShowDialog(() =>
                    {
                        var deviceList = GetDeviceList(_selectedNodeId);
                        foreach (var device in deviceList)
                        {
                            SendTestPattern(device, "OFF");
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Opens the test pattern page for the current targets. Boolean.Parse accepts only "True"
        /// or "False" (case-insensitive) and throws FormatException for anything else, so the
        /// command parameter must be one of those. The cast to TestPatternPage3DSimViewModel throws
        /// if the page holds another view model type.
        /// </summary>
        [RelayCommand]
        public void OpenTestPattern(string canEditStr)
        {
            TestPatternPage page = new TestPatternPage(Boolean.Parse(canEditStr), true);
            var viewModel = (TestPatternPage3DSimViewModel)page.viewModel;
            // Test pattern part list used in 3D Sim
            viewModel.Reset3DSimTestPartenList();
            // Targets are the sorted selection or, otherwise, the devices of _selectedNodeId. This
            // command does not check whether the node id is empty before calling GetDeviceList.
            List<string> objectIds = null;
            var tupleResult = ProcessList(ListSelected);
            bool flgSelect = tupleResult.Item1;
            var sortedList = tupleResult.Item2;
            if (flgSelect)
            {
                objectIds = sortedList;
            }
            else
            {
                objectIds = GetDeviceList(_selectedNodeId);
            }
            // The page receives the ids and the view model is flagged for 3D Sim before the dialog
            // is shown, so the page sees both when it opens.
            page.SetObjectIds(objectIds);
            viewModel.Is3DSim = true;
            PopWindowHelper.ShowDialogWindow(page);
        }

        /// <summary>
        /// Opens the playlist page with live render handles from the targets. A null or empty
        /// playlist list from CmsDataManager shows the warning with keys GL_Warning and
        /// S_PlistWarningMsg and stops before any rendering is started.
        /// </summary>
        [RelayCommand]
        public void OpenContents(string canEditStr)
        {
            List<PlayListContents> playlist = CmsDataManager.Default.PlayListList;
            if (playlist == null || playlist.Count <= 0)
            {
                MessageBoxWindow.ShowWarningDialog(null, "GL_Warning", "S_PlistWarningMsg");
                return;
            }
            PlayListPage page = new PlayListPage();

            // Collects one native render handle per handled target, in target order. Devices of
            // other types add nothing.
            List<IntPtr> timelineRenders = new List<IntPtr>();
            //Selected item on 3D Sim
            var tupleResult = ProcessList(ListSelected);
            bool flgSelect = tupleResult.Item1;
            var sortedList = tupleResult.Item2;
            if (flgSelect)
            {
                // The object type from MasterDataManager picks the branch: ProjectorObject,
                // LedDisplayObject or FmpOutput. Any other type, or a null lookup, falls through
                // all three checks and is skipped.
                foreach (var objId in sortedList)
                {
                    var device = MasterDataManager.Default.GetObject(objId);
                    if (device is ProjectorObject)
                    {
                        var projectorController = ProjectManager.GetInstance().GetController(objId) as ProjectorController;
                        // A missing controller is turned into an InvalidOperationException only so
                        // it can be logged through LogUtils.Error. The command then returns
                        // without showing the playlist page.
                        try
                        {
                            if (projectorController == null)
                            {
                                DebugInfo.GetLocation();
                                throw new InvalidOperationException(DebugInfo.FormatMessage("controller is null"));
                            }
                        }
                        catch (InvalidOperationException ex2)
                        {
                            LogUtils.Error(ex2, null);
                            return;
                        }
                        // Rendering is started before the handle is fetched and added, so the page
                        // receives handles of controllers that are already rendering.
                        projectorController.StartRendering();
                        timelineRenders.Add(projectorController.GetRender());
                    }
                    else if (device is LedDisplayObject)
                    {
                        var ledDisplayController = ProjectManager.GetInstance().GetController(objId) as LedDisplayController;
                        try
                        {
                            if (ledDisplayController == null)
                            {
                                DebugInfo.GetLocation();
                                throw new InvalidOperationException(DebugInfo.FormatMessage("controller is null"));
                            }
                        }
                        catch (InvalidOperationException ex2)
                        {
                            LogUtils.Error(ex2, null);
                            return;
                        }
                        ledDisplayController.StartRendering();
                        timelineRenders.Add(ledDisplayController.GetRender());
                    }
                    else if (device is FmpOutput fmpOutput)
                    {
                        // An FMP output is reached through its parent controller plus the output's
                        // index in that controller. The output's render handle is read first.
                        var fmpController = GetFmpControllerByOutput(objId);
                        var index = GetFmpOutputIndex(objId);
                        var fmpRender = fmpController.GetRender(index);
                        // A zero handle skips the output entirely: rendering is not started and
                        // nothing is added. For example, three selected FMP outputs where one
                        // returns IntPtr.Zero yield a list of two handles.
                        if (fmpRender != IntPtr.Zero)
                        {
                            fmpController.StartRendering(index);
                            timelineRenders.Add(fmpRender);
                        }
                    }
                }
            }
            else
            {
                // Without a selection, the same per-type handling runs over every device
                // GetDeviceList returns for the selected node.
                var deviceList = GetDeviceList(_selectedNodeId);
                foreach (var objId in deviceList)
                {
                    var device = MasterDataManager.Default.GetObject(objId);
                    if (device is ProjectorObject)
                    {
                        var projectorController = ProjectManager.GetInstance().GetController(objId) as ProjectorController;
                        try
                        {
                            if (projectorController == null)
                            {
                                DebugInfo.GetLocation();
                                throw new InvalidOperationException(DebugInfo.FormatMessage("controller is null"));
                            }
                        }
                        catch (InvalidOperationException ex2)
                        {
                            LogUtils.Error(ex2, null);
                            return;
                        }
                        projectorController.StartRendering();
                        timelineRenders.Add(projectorController.GetRender());
                    }
                    else if (device is LedDisplayObject)
                    {
                        var ledDisplayController = ProjectManager.GetInstance().GetController(objId) as LedDisplayController;
                        try
                        {
                            if (ledDisplayController == null)
                            {
                                DebugInfo.GetLocation();
                                throw new InvalidOperationException(DebugInfo.FormatMessage("controller is null"));
                            }
                        }
                        catch (InvalidOperationException ex2)
                        {
                            LogUtils.Error(ex2, null);
                            return;
                        }
                        ledDisplayController.StartRendering();
                        timelineRenders.Add(ledDisplayController.GetRender());
                    }
                    else if (device is FmpOutput fmpOutput)
                    {
                        var fmpController = GetFmpControllerByOutput(objId);
                        var index = GetFmpOutputIndex(objId);
                        var fmpRender = fmpController.GetRender(index);
                        if (fmpRender != IntPtr.Zero)
                        {
                            fmpController.StartRendering(index);
                            timelineRenders.Add(fmpRender);
                        }
                    }
                }
            }

            // The page gets the same list object that was filled above, together with the flag
            // that tells it the call came from 3D Sim.
            page.AvDataInputList = timelineRenders;
            page.IsFrom3DSim = true;

            // Cleanup below runs after this call returns.
            PopWindowHelper.ShowDialogWindow(page);

            // Clears whatever list the page holds after the dialog returns, if it is not null.
            if (page.AvDataInputList != null)
            {
                page.AvDataInputList.Clear();
            }
        }

        // 100%プレビューを起動
        [RelayCommand]
        private void ShowContents()
        {
            //Get play list item
            List<PlayListContents> playlist = CmsDataManager.Default.PlayListList;
            // Starts the full-size preview of the content named by CurrentContentShowNameKey. Like
            // OpenContents, it first requires a non-empty playlist list and shows the same warning
            // otherwise.
            if (playlist == null || playlist.Count <= 0)
            {
                MessageBoxWindow.ShowWarningDialog(null, "GL_Warning", "S_PlistWarningMsg");
                return;
            }
            // Matches the playlist entry whose ContentsId equals CurrentContentShowNameKey. No
            // match returns silently, with no message.
            var playListConten = playlist.FirstOrDefault(p => p.ContentsId == CurrentContentShowNameKey);
            if (playListConten == null)
            {
                return;
            }
            // Play items are ordered by PlayBackStaTime ascending. An empty result shows the
            // CMS_TimelineErrorCode error and stops before any device rendering is started.
            var playItems = playListConten.PlayItemList.OrderBy(it => it.PlayBackStaTime).ToList();
            if (playItems == null || playItems.Count <= 0)
            {
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CMS_TimelineErrorCode);
                return;
            }

            // Render handles are gathered exactly as in OpenContents, with the same early return
            // when a projector or LED controller is missing.
            List<IntPtr> timelineRenders = new List<IntPtr>();
            var tupleResult = ProcessList(ListSelected);
            bool flgSelect = tupleResult.Item1;
            var sortedList = tupleResult.Item2;
            if (flgSelect)
            {
                foreach (var obj in sortedList)
                {
                    var device = MasterDataManager.Default.GetObject(obj);
                    if (device is ProjectorObject)
                    {
                        var projectorController = ProjectManager.GetInstance().GetController(obj) as ProjectorController;
                        try
                        {
                            if (projectorController == null)
                            {
                                DebugInfo.GetLocation();
                                throw new InvalidOperationException(DebugInfo.FormatMessage("controller is null"));
                            }
                        }
                        catch (InvalidOperationException ex2)
                        {
                            LogUtils.Error(ex2, null);
                            return;
                        }
                        projectorController.StartRendering();
                        timelineRenders.Add(projectorController.GetRender());
                    }
                    else if (device is LedDisplayObject)
                    {
                        var ledDisplayController = ProjectManager.GetInstance().GetController(obj) as LedDisplayController;
                        try
                        {
                            if (ledDisplayController == null)
                            {
                                DebugInfo.GetLocation();
                                throw new InvalidOperationException(DebugInfo.FormatMessage("controller is null"));
                            }
                        }
                        catch (InvalidOperationException ex2)
                        {
                            LogUtils.Error(ex2, null);
                            return;
                        }
                        ledDisplayController.StartRendering();
                        timelineRenders.Add(ledDisplayController.GetRender());
                    }
                    else if (device is FmpOutput fmpOutput)
                    {
                        var fmpController = GetFmpControllerByOutput(obj);
                        var index = GetFmpOutputIndex(obj);
                        var fmpRender = fmpController.GetRender(index);
                        if (fmpRender != IntPtr.Zero)
                        {
                            fmpController.StartRendering(index);
                            timelineRenders.Add(fmpRender);
                        }
                    }
                }
            }
            else
            {
                // The node fallback here also expands _selectedNodeId through GetDeviceList.
                var deviceList = GetDeviceList(_selectedNodeId);
                foreach (var obj in deviceList)
                {
                    var device = MasterDataManager.Default.GetObject(obj);
                    if (device is ProjectorObject)
                    {
                        var projectorController = ProjectManager.GetInstance().GetController(obj) as ProjectorController;
                        try
                        {
                            if (projectorController == null)
                            {
                                DebugInfo.GetLocation();
                                throw new InvalidOperationException(DebugInfo.FormatMessage("controller is null"));
                            }
                        }
                        catch (InvalidOperationException ex2)
                        {
                            LogUtils.Error(ex2, null);
                            return;
                        }
                        projectorController.StartRendering();
                        timelineRenders.Add(projectorController.GetRender());
                    }
                    else if (device is LedDisplayObject)
                    {
                        var ledDisplayController = ProjectManager.GetInstance().GetController(obj) as LedDisplayController;
                        try
                        {
                            if (ledDisplayController == null)
                            {
                                DebugInfo.GetLocation();
                                throw new InvalidOperationException(DebugInfo.FormatMessage("controller is null"));
                            }
                        }
                        catch (InvalidOperationException ex2)
                        {
                            LogUtils.Error(ex2, null);
                            return;
                        }
                        ledDisplayController.StartRendering();
                        timelineRenders.Add(ledDisplayController.GetRender());
                    }
                    else if (device is FmpOutput fmpOutput)
                    {
                        var fmpController = GetFmpControllerByOutput(obj);
                        var index = GetFmpOutputIndex(obj);
                        var fmpRender = fmpController.GetRender(index);
                        if (fmpRender != IntPtr.Zero)
                        {
                            fmpController.StartRendering(index);
                            timelineRenders.Add(fmpRender);
                        }
                    }
                }
            }

            // The main navigation window is cast to Window so it can own the preview and center
            // it.
            Window parent = (Window)App.GetService<INavigationWindow>();

            // The play path check runs after rendering has been started on the targets. When it
            // reports an error, the preview opens only if the error dialog returns exactly true;
            // false or null returns.
            if (MediaFileHelper.GetPlayPathError(playListConten))
            {
                var errorResult = MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CMS_PlayPathErrorCode);
                if (errorResult != true)
                {
                    return;
                }
            }

            // Handles are assigned before ShowDialog, so the preview window has them when it
            // opens.
            PlayListPreViewWindow playListPreViewWindow = new PlayListPreViewWindow(CurrentContentShowNameKey);
            playListPreViewWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            playListPreViewWindow.Owner = parent;
            playListPreViewWindow.AvDataInputList = timelineRenders;
            playListPreViewWindow.ShowDialog();
        }

        /// <summary>
        /// Imports one .obj file for the selected node. It does nothing when no node is selected.
        /// The canEditStr parameter is not read.
        /// </summary>
        [RelayCommand]
        public void ImportObj(string canEditStr)
        {
            if (!string.IsNullOrEmpty(_selectedNodeId))
            {
                OpenFileDialog fileDialog = null;
                try
                {
                    // Multiselect is false, so FileName holds the single chosen path.
                    fileDialog = new OpenFileDialog()
                    {
                        Multiselect = false,
                        Filter = "Image files (*.obj;)|*.obj;"
                    };
                    // Any result other than OK, such as Cancel, returns. The finally block still
                    // disposes the dialog.
                    if (fileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    {
                        return;
                    }
                    // The path is copied into a local before the dialog action captures it.
                    string filePath = fileDialog.FileName;
                    ProgressBarWindow.ShowDialog(() =>
                    {
                        // SendhObj returns a bool. True shows GL_TransoformSuccessful and false
                        // shows CFE_WarningManualImport, both in a dialog with an empty title.
                        bool result = SendhObj(_selectedNodeId, filePath);
                        if (result)
                        {
                            var message = LanguageUtils.GetLanguageText("GL_TransoformSuccessful");
                            // A plain message dialog with no title shows the success message.
                            MessageBoxWindow.ShowDialog(null, "", message);
                        }
                        else
                        {
                            var message = LanguageUtils.GetLanguageText("CFE_WarningManualImport");
                            MessageBoxWindow.ShowDialog(null, "", message);
                        }
                    });

                }
                catch
                {
                    return;
                }
                finally
                {
                    // Disposing in finally releases the dialog on every exit path, including the
                    // early return after Cancel and the swallowed exception.
                    if (fileDialog != null)
                    {
                        fileDialog.Dispose();
                        fileDialog = null;
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as ImportObj, but the file filter allows .bmp, .jpg and .png images and the
        /// path goes to SendhBlend for the selected node.
        /// </summary>
        [RelayCommand]
        public void ImportBlend(string canEditStr)
        {
            if (!string.IsNullOrEmpty(_selectedNodeId))
            {
                OpenFileDialog fileDialog = null;
                try
                {
                    fileDialog = new OpenFileDialog()
                    {
                        Multiselect = false,
                        Filter = "Image files (*.bmp;*.jpg;*.png;)|*.bmp;*.jpg;*.png;"
                    };
                    if (fileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    {
                        return;
                    }
                    string filePath = fileDialog.FileName;
                    ProgressBarWindow.ShowDialog(() =>
                    {
                        // Success and failure use the same message keys as the other import
                        // commands.
                        bool result = SendhBlend(_selectedNodeId, filePath);
                        if (result)
                        {
                            var message = LanguageUtils.GetLanguageText("GL_TransoformSuccessful");
                            MessageBoxWindow.ShowDialog(null, "", message);
                        }
                        else
                        {
                            var message = LanguageUtils.GetLanguageText("CFE_WarningManualImport");
                            MessageBoxWindow.ShowDialog(null, "", message);
                        }
                    });

                }
                catch
                {
                    return;
                }
                finally
                {
                    if (fileDialog != null)
                    {
                        fileDialog.Dispose();
                        fileDialog = null;
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as ImportBlend, with the chosen image path sent through SendhMask.
        /// </summary>
        [RelayCommand]
        public void ImportMask(string canEditStr)
        {
            if (!string.IsNullOrEmpty(_selectedNodeId))
            {
                OpenFileDialog fileDialog = null;
                try
                {
                    fileDialog = new OpenFileDialog()
                    {
                        Multiselect = false,
                        Filter = "Image files (*.bmp;*.jpg;*.png;)|*.bmp;*.jpg;*.png;"
                    };
                    if (fileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    {
                        return;
                    }
                    string filePath = fileDialog.FileName;
                    ProgressBarWindow.ShowDialog(() =>
                    {
                        // The result of SendhMask picks the success or manual-import warning text.
                        bool result = SendhMask(_selectedNodeId, filePath);
                        if (result)
                        {
                            var message = LanguageUtils.GetLanguageText("GL_TransoformSuccessful");
                            MessageBoxWindow.ShowDialog(null, "", message);
                        }
                        else
                        {
                            var message = LanguageUtils.GetLanguageText("CFE_WarningManualImport");
                            MessageBoxWindow.ShowDialog(null, "", message);
                        }
                    });
                }
                catch
                {
                    return;
                }
                finally
                {
                    if (fileDialog != null)
                    {
                        fileDialog.Dispose();
                        fileDialog = null;
                    }
                }
            }
        }

        /// <summary>
        /// Forwards the command parameter unchanged to SendhGeoMode for the selected node inside
        /// the progress dialog. The bool result picks the same success or warning text as the
        /// imports. No node selected means nothing happens.
        /// </summary>
        [RelayCommand]
        public void SetGeoMode(string param)
        {
            if (!string.IsNullOrEmpty(_selectedNodeId))
            {
                ProgressBarWindow.ShowDialog(() =>
                {
                    bool result = SendhGeoMode(_selectedNodeId, param);
                    if (result)
                    {
                        var message = LanguageUtils.GetLanguageText("GL_TransoformSuccessful");
                        MessageBoxWindow.ShowDialog(null, "", message);
                    }
                    else
                    {
                        var message = LanguageUtils.GetLanguageText("CFE_WarningManualImport");
                        MessageBoxWindow.ShowDialog(null, "", message);
                    }
                });

            }
        }

        /// <summary>
        /// Same pattern as SetGeoMode, with the parameter sent through SendhBlendMode.
        /// </summary>
        [RelayCommand]
        public void SetBlendMode(string param)
        {
            if (!string.IsNullOrEmpty(_selectedNodeId))
            {
                ProgressBarWindow.ShowDialog(() =>
                {
                    bool result = SendhBlendMode(_selectedNodeId, param);
                    if (result)
                    {
                        var message = LanguageUtils.GetLanguageText("GL_TransoformSuccessful");
                        MessageBoxWindow.ShowDialog(null, "", message);
                    }
                    else
                    {
                        var message = LanguageUtils.GetLanguageText("CFE_WarningManualImport");
                        MessageBoxWindow.ShowDialog(null, "", message);
                    }
                });

            }
        }

        /// <summary>
        /// Same pattern as SetGeoMode, with the parameter sent through SendhMaskMode.
        /// </summary>
        [RelayCommand]
        public void SetMaskMode(string param)
        {
            if (!string.IsNullOrEmpty(_selectedNodeId))
            {
                ProgressBarWindow.ShowDialog(() =>
                {
                    bool result = SendhMaskMode(_selectedNodeId, param);
                    if (result)
                    {
                        var message = LanguageUtils.GetLanguageText("GL_TransoformSuccessful");
                        MessageBoxWindow.ShowDialog(null, "", message);
                    }
                    else
                    {
                        var message = LanguageUtils.GetLanguageText("CFE_WarningManualImport");
                        MessageBoxWindow.ShowDialog(null, "", message);
                    }
                });

            }
        }

        /// <summary>
        /// Only sets the IsPairingClick flag. No pairing is performed in this method.
        /// </summary>
        [RelayCommand]
        private void TreeViewItemPairingClick()
        {
            IsPairingClick = true;
        }


        /// <summary>
        /// Acts only when obj is a List&lt;string&gt; holding exactly one id and
        /// CommonGlobal.IsContextMenuWith3D is true. Any other type, an empty list or more than one
        /// id is ignored. Passing false makes PairingClick use the given id instead of
        /// _contentMenuSelectedObjId.
        /// </summary>
        private void PairingControl(object obj)
        {
            List<String> ListSelectedVar = obj as List<String>;
            if (ListSelectedVar != null && ListSelectedVar.Count == 1 && CommonGlobal.IsContextMenuWith3D == true)
            {
                PairingClick(false, ListSelectedVar[0]);
            }
        }

        /// <summary>
        /// Pairs one object found in the device tree. IsDeviceList true takes the id from
        /// _contentMenuSelectedObjId, and false takes the id argument.
        /// </summary>
        public void PairingClick(bool IsDeviceList, string id = "")
        {
            TreeNodeViewModel Result = null;
            TreeNodeViewModel ParentNode = null;
            string objId = string.Empty;
            if (IsDeviceList)
            {
                objId = _contentMenuSelectedObjId;
            }
            else
            {
                objId = id;
            }
            // Searches DeviceCollection for the id. A null result, such as for an empty id or one
            // not in the tree, ends the method without doing anything.
            Result = FindObjectInTree(DeviceCollection, objId, ref ParentNode);
            if (Result != null)
            {
                // FMP outputs and projectors need a confirmation with Export and Cancel buttons.
                // Any result but true, including closing the dialog, cancels.
                if (Result.DeviceType == ObjectTypes.FmpOutput || Result.DeviceType == ObjectTypes.Projector)
                {
                    //Export コンテンツ↑

                    bool? resultPop = MessageBoxWindow.ShowDialog(null, "",
                        LanguageUtils.GetLanguageText("S_Pairing_ExportWarning"),
                        LanguageUtils.GetLanguageText("S_Pairing_Export"),
                        LanguageUtils.GetLanguageText("GL_Cancel"));
                    if (resultPop != true)
                    {
                        return;
                    }

                    // FmpOutput nodes go to FmpContentsPairing and projector nodes go to
                    // ProjectorContentsPairing, both with the node's ObjectID.
                    if (Result.DeviceType == ObjectTypes.FmpOutput)
                    {
                        FmpContentsPairing(Result.ObjectID);
                    }
                    else
                    {
                        ProjectorContentsPairing(Result.ObjectID);
                    }
                    // The tree node is marked Paired as soon as the pairing call returns. This
                    // branch returns, so Pairing is not also called.
                    Result.PairingType = GarvoLio.Enumeration.PairingTypes.Paired;
                    return;
                }
                // Every other device type found in the tree is paired through Pairing with no
                // confirmation dialog.
                Pairing(objId);
            }
        }

        /// <summary>
        /// Unlike the pairing click, which only sets a flag, this calls UnPairing directly with
        /// true.
        /// </summary>
        [RelayCommand]
        private void TreeViewItemUnPairingClick()
        {
            UnPairing(true);
        }

        /// <summary>
        /// Uses the same filter as PairingControl: one id in a List&lt;string&gt; and
        /// CommonGlobal.IsContextMenuWith3D set to true. It then forwards that id to UnPairing with
        /// false.
        /// </summary>
        private void UnPairingControl(object obj)
        {
            List<String> ListSelectedVar = obj as List<String>;
            if (ListSelectedVar != null && ListSelectedVar.Count == 1 && CommonGlobal.IsContextMenuWith3D == true)
            {
                UnPairing(false, ListSelectedVar[0]);
            }
        }
    }
}
