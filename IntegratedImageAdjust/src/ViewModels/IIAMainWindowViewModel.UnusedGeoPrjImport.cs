/*
 * Imports a geo project file as a set of projectors once the user confirms. The file is loaded
 * through GeoPrjFileUtils and must list projector addresses; the left work area is then brought to
 * the geometry panel before anything is added. Inside a progress dialog, each address becomes a
 * ProjectorObject filled from the file's shared settings and added to the main window's projector
 * tree, and successes and failures go into two lists. A second callback reads those lists to keep,
 * partly keep or clear the import.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController;
using GarvoLio;
using Microsoft.AspNetCore.Localization;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views;
using LorviZa.Views.Pages;
using LorviZa.Views.Windows;
using System.Text.Json;
using System.Timers;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Navigation;
using Application = System.Windows.Application;
using ColumnDefinition = System.Windows.Controls.ColumnDefinition;
using DataGridRow = System.Windows.Controls.DataGridRow;
using MenuItem = System.Windows.Controls.MenuItem;
using RowDefinition = System.Windows.Controls.RowDefinition;
using TextBox = System.Windows.Controls.TextBox;
using Timer = System.Timers.Timer;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LorviZa.ViewModels
{
    public partial class IIAMainWindowViewModel : BasePageViewModel
    {
        #region Properties
        #endregion
        #region Contructor
        #endregion
        #region Methods
        /// <summary>
        /// Import geoPrj file
        /// </summary>
        private async void ImportGeoPrjFileAsync(string filePath)
        {
            int result = 0;
            List<ProjectorObject> errorPjList = new List<ProjectorObject>();
            List<ProjectorObject> importPjList = new List<ProjectorObject>();
            LorviZa.Model.GeoPrjFile geoPrjFile = null;
            Dictionary<string, FmpObject> KeyFmp = new Dictionary<string, FmpObject>();
            bool? messageResult = null;

            // Anything but an explicit OK stops the import: a null result (dialog closed) also
            // returns here.
            messageResult = MessageBoxWindow.ShowDialog(null, LanguageUtils.GetLanguageText("WM_OnSite_ODL_Title"), LanguageUtils.GetLanguageText("WM_O_ODL_PJ_Content"), LanguageUtils.GetLanguageText("GL_OK"), LanguageUtils.GetLanguageText("GL_Cancel"));
            if (messageResult != true)
            {
                return;
            }
            // LoadFile fills geoPrjFile through the ref argument. Each later step runs only while
            // result is still 0, so a failed load shows its error once and stops.
            result = GeoPrjFileUtils.LoadFile(filePath, ref geoPrjFile);
            if (result != ReturnCode.Success)
            {
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileImportError_PrjsErrorCode);
            }
            if (result == 0)
            {
                //Parameter in prj file has cleared here, if address missed no need to proceed
                if (geoPrjFile.PROJECTOR_ADDRESS == null || geoPrjFile.PROJECTOR_ADDRESS.Count <= 0)
                {
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileImportError_PrjsErrorCode);
                    result = -1;
                }
            }

            if (result == 0)
            {
                bool isNavigated = false;
                LeftFloatingWindow? lfwvm = App.GetService<LeftFloatingWindow>();
                OnNavigate(2);
                // Waiting is only needed when the left panel is not already showing the geometry
                // view model. Otherwise the navigation requested above has nothing new to show.
                if (lfwvm != null && ((FrameworkElement)lfwvm.WorkAreaLeft.Content).DataContext is not GeometryLeftViewModel)
                {
                    // 添加Navigated事件处理器
                    NavigatedEventHandler handler = (s, e) =>
                    {
                        if (e.Content is LorviZa.Views.Pages.GeometryLeftPanel)
                        {
                            isNavigated = true;
                        }
                    };
                    lfwvm.WorkAreaLeft.Navigated += handler;
                    // Polls every 10 ms and yields to the UI thread, so the Navigated event can
                    // fire and set the flag once GeometryLeftPanel is loaded.
                    while (!isNavigated)
                    {
                        await Task.Delay(10);
                    }
                }

                // Importing PJ need waiting session started
                LorviZa.Utilities.Utilities.ClearOnsiteObject();
                ProgressBarWindow.ShowDialog(null, () =>
                {
                    // The two delays start before the loop, and Task.WaitAll at the end waits for
                    // the longer one. The whole step therefore takes at least about two seconds,
                    // even for a single projector.
                    var delayTasks = new List<Task>();
                    delayTasks.Add(Task.Delay(500));
                    delayTasks.Add(Task.Delay(2000));

                    // Every projector shares the model, foldback, size, border, overlap and
                    // resolution values from the file. Only the address, screen index, position
                    // and arrange list differ per address.
                    foreach (var item in geoPrjFile.PROJECTOR_ADDRESS)
                    {
                        ProjectorObject tmpPJ = new ProjectorObject();
                        tmpPJ.IpAddress = item;
                        tmpPJ.Model = geoPrjFile.Projector_Type;
                        tmpPJ.FoldBack = geoPrjFile.Foldback;
                        tmpPJ.DispSize = geoPrjFile.PJ_Distance;
                        // Display_Position comes from the layout. For example, with layout "2WAY"
                        // and StackReversing "X" it becomes "DP_X", and "4WAY" uses StackReversing
                        // unchanged. Any other layout gives "HV" only when Inversion is exactly
                        // "TRUE", otherwise "H".
                        switch (geoPrjFile.Layout)
                        {
                            case "2WAY":
                                tmpPJ.Display_Position = "DP_" + geoPrjFile.twoScreenLayout.StackReversing;
                                break;
                            case "4WAY":
                                tmpPJ.Display_Position = geoPrjFile.fourScreenLayout.StackReversing;
                                break;
                            default:
                                if(geoPrjFile.Inversion == "TRUE")
                                {
                                    tmpPJ.Display_Position = "HV";
                                }
                                else
                                {
                                    tmpPJ.Display_Position = "H";
                                }
                                break;
                        }
                        tmpPJ.BorderWidth = geoPrjFile.BoarderWidth;
                        tmpPJ.OverlapWidth = geoPrjFile.OverlapWidth;
                        tmpPJ.CustomModelWidth = GeoPrjFileUtils.GetPJWidth(geoPrjFile,geoPrjFile.ModelName);
                        tmpPJ.CustomModelHeight = GeoPrjFileUtils.GetPJHeight(geoPrjFile, geoPrjFile.ModelName);
                        tmpPJ.OsdDisp = true;
                        // The screen index is the address's last character plus one; if ToInt
                        // reads a trailing "3" as 3, the index is 4.
                        tmpPJ.MultiScreenIndex = StringUtils.ToInt(item[item.Length - 1].ToString()) + 1;
                        // Position data is looked up with the address string itself as the key.
                        FmpObject fmpobj = geoPrjFile.FMPInfoList[item];
                        tmpPJ.PosX = StringUtils.ToInt(fmpobj.atFmpPosX);
                        tmpPJ.PosY = StringUtils.ToInt(fmpobj.atFmpPosY);
                        tmpPJ.Resolution = geoPrjFile.AspectRate;
                        string[] pl = GeoPrjFileUtils.GetPJArrangeList(geoPrjFile, item);
                        foreach (var arrangeIp in pl)
                        {
                            tmpPJ.ArrangeIpList.Add(arrangeIp);
                        }
                        // result is overwritten on each pass, so after the loop it reflects only
                        // the last projector added. That last value is what the API key step below
                        // checks.
                        result = ((MainWindow)(_mainWindow)).PJ_tree_control.AddProjectorDevice(tmpPJ, false);
                        if (result != ReturnCode.Success)
                        {
                            errorPjList.Add(tmpPJ);
                        }
                        else
                        {
                            importPjList.Add(tmpPJ);
                        }
                    }
                    Task.WaitAll(delayTasks.ToArray());
                    if (result == ReturnCode.Success && apiKeyList != null)
                    {
                        apiKeyList = geoPrjFile.APIKEY;
                        // When a key fails to connect, it is removed and i is stepped back so the
                        // key that shifts into its slot is not skipped. For example, with keys [a,
                        // b, c] and b failing at i = 1, i returns to 0, and the next pass reads c
                        // at index 1. A failed connection shows a notice and is logged but does
                        // not fail the import.
                        for (int i = 0; i < apiKeyList.Count; i++)
                        {
                            try
                            {
                                SignalRUtils.ConnectServer(apiKeyList[i]);
                            }
                            catch (Exception ex)
                            {
                                if (apiKeyList.Contains(apiKeyList[i]))
                                {
                                    apiKeyList.Remove(apiKeyList[i]);
                                    i--;
                                }
                                _ = MessageBoxWindow.ShowNoticeDialog(_mainWindow, ErrorCode.W_FailConnect_Instance601);
                                result = ReturnCode.Success;
                                Logger.Error($"ConnectServer failed: {ex}");
                            }
                        }
                        // The returned task is discarded, so display details are requested without
                        // waiting for them here.
                        _ = RestApiManager.GetInstance().GetDisplayDetail(geoPrjFile);
                    }
                }, () =>
                {
                    // This callback reads the two lists the first one fills. With no failures
                    // nothing happens. If every projector failed, the tree is cleared and an error
                    // is shown. If only some failed, the user chooses between keeping the added
                    // ones and clearing everything.
                    if (errorPjList.Count != 0)
                    {
                        if (importPjList.Count == 0)
                        {
                            //add projectors into view error. based on requirement, need to revert import
                            var deviceInfoCtrl = ((MainWindow)(_mainWindow)).PJ_tree_control;
                            deviceInfoCtrl.ClearProjectorDevice();
                            MessageBoxWindow.ShowErrorDialog(_mainWindow, ErrorCode.E_ERROR_GEO_ADD_PJ);
                            result = ReturnCode.OtherErrorCode;
                        }
                        else
                        {
                            //add projector error. base on requirement, need to continue
                            MessageIIABox message = new MessageIIABox(2, "Do you wish to continue?", "error message", ErrorUtils.GetMessage(ErrorCode.E_ERROR_GEO_ADD_PJ));
                            // A true result keeps the projectors that were added successfully. Any
                            // other answer clears the whole tree, including the successful ones.
                            if (message.ShowDialog() == true)
                            {
                                result = ReturnCode.Success;
                                Logger.Information($"No");
                            }
                            else
                            {
                                //add projectors into view error. based on requirement, need to revert import
                                var deviceInfoCtrl = ((MainWindow)(_mainWindow)).PJ_tree_control;
                                deviceInfoCtrl.ClearProjectorDevice();
                                MessageIIABox failedMessage = new MessageIIABox(2, "", "Import PrjFile Failed", ErrorUtils.GetMessage(ErrorCode.E_ERROR_GEO_ADD_PJ));
                                failedMessage.ShowDialog();
                                result = ReturnCode.OtherErrorCode;
                            }
                        }
                    }
                });
            }
        }
        #endregion
    }
}
