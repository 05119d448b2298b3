/*
 * View model for a command-control panel that edits a list of function rows and a list of scripts,
 * and sends text commands to projector controllers resolved by name when it is constructed.
 * Commands from the view add, delete and reorder entries, and import or export the whole script
 * list as JSON in .cmnd files. Running a script splits its content into lines. A line of the form
 * wait(n) pauses n milliseconds, and any other line goes to SendDataCommon, which starts one task
 * per controller, logs each reply and calls the action callback on the UI dispatcher. All sending
 * runs in the delegate given to ProgressBarWindow.ShowDialog, which waits for every task it
 * started.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using IIAController.Controller;
using GarvoLio;
using LorviZa.Controller;
using LorviZa.ViewModels.Common;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Windows;
using Wpf.Ui.Controls;
using System.Threading;
using System.Windows.Forms;

namespace LorviZa.ViewModels.Command
{
    public partial class CmdCtrlRoolPanelViewModel : BasePageViewModel
    {
        public partial class FunctionModel : ObservableObject
        {
            /// <summary>
            /// The ObservableProperty fields generate the bindable Title and CommandContent
            /// properties with change notification.
            /// </summary>
            [ObservableProperty]
            private string _title = "";

            [ObservableProperty]
            private string _commandContent = "";
            
            public FunctionModel()
            {  }
        }
        #region class variables

        // controller related variable
        private List<LorviZa.Controller.ProjectorController> controllerList = new List<LorviZa.Controller.ProjectorController>();

        /// <summary>
        /// Optional callback that SendDataCommon invokes on the UI dispatcher after each log entry
        /// is added; when it is null, only the log is written.
        /// </summary>
        public Action action;

        #endregion

        #region @property related variable

        /// <summary>
        /// Function is exist Datagrid its content is Script tab
        /// </summary>        
        [ObservableProperty]
        private ObservableCollection<FunctionModel> functionList = new ObservableCollection<FunctionModel>();

        /// <summary>
        /// Script Group List
        /// </summary>        
        [ObservableProperty]
        private ObservableCollection<ScriptModel> scriptList = new ObservableCollection<ScriptModel>();

        /// <summary>
        /// add script state
        /// </summary>
        [ObservableProperty]
        private bool _addScriptState = true;

        /// <summary>
        /// add script tabpage selected index
        /// </summary>
        [ObservableProperty]
        private int _sptSelectedIndex = 0;

        #endregion
        #region constructor and destructor
        /// <summary>
        /// With a null projectorList nothing is loaded, so both the script list and the controller
        /// list stay empty. Names for which ProjectManager returns null are skipped.
        /// </summary>
        public CmdCtrlRoolPanelViewModel(List<string> projectorList)
        {
            // Assigning through the generated properties raises change notification for the bound
            // views.
            FunctionList = new ObservableCollection<FunctionModel>();
            ScriptList = new ObservableCollection<ScriptModel>();

            //Constructor Controller's
            if (projectorList != null)
            {
                //Load Class List
                if (CommandControlUtils.ScriptModels.Any())
                {
                    // Scripts are seeded from CommandControlUtils.ScriptModels in that
                    // collection's order.
                    foreach (ScriptModel model in CommandControlUtils.ScriptModels)
                    {
                        ScriptList.Add(model);
                    }
                }

                foreach (string name in projectorList)
                {
                    //Create controller
                    var controller = (LorviZa.Controller.ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, name);
                    if (controller != null)
                    {
                        // The connect status is copied once here. SendDataCommon reads this copy,
                        // and only the value 0 lets a command be sent to that projector.
                        controller.CommandControlController.PjServiceConnectStatus = controller.PjStatus.ConnectStatus; ;
                        //Add controller and user control list
                        lock (controllerList)
                        {
                            controllerList.Add(controller);
                        }
                    }
                }
            }
        }
        #endregion
        #region @property
        #endregion

        #region Command Function

        /// <summary>
        /// A new row is always titled "Script" and has empty content.
        /// </summary>
        [RelayCommand]
        private void AddFunction()
        {
            FunctionModel newItem = new FunctionModel
            {
                Title = "Script",
                CommandContent = ""
            };
            //Add new script to function list
            FunctionList.Add(newItem);
        }

        [RelayCommand]
        private void DeleteFunction(object obj)
        {
            // A null argument removes nothing, but an object that is not a FunctionModel makes the
            // cast throw InvalidCastException.
            FunctionList.Remove((FunctionModel)obj);
        }

        [RelayCommand]
        private void UpFunction(object obj)
        {
            if (obj == null)
            {
                return;
            }
            var target = (FunctionModel)obj;
            int index = FunctionList.IndexOf(target);
            //Script is the first item, no event trigger
            if (index == 0)
            {
                return;
            }
            // Moving up is a remove then reinsert one slot earlier. For example, an item at index
            // 2 is removed and inserted at 1, and the item that was at 1 shifts to 2.
            FunctionList.RemoveAt(index);
            index--;
            FunctionList.Insert(index, target);
        }

        [RelayCommand]
        private void DownFunction(object obj)
        {
            if (obj == null)
            {
                return;
            }
            var target = (FunctionModel)obj;
            int index = FunctionList.IndexOf(target);
            //Selected the last item, no event trigger
            if (index == FunctionList.Count - 1)
            {
                return;
            }
            // Moving down mirrors moving up. With four rows, an item at index 1 is removed and
            // reinserted at 2.
            FunctionList.RemoveAt(index);
            index++;
            FunctionList.Insert(index, target);
        }

        #endregion
        #region Command Script
        [RelayCommand]
        private void AddScript()
        {
            //Add new script to script list
            ScriptModel model = new ScriptModel();
            // The new number is the last script's No plus one, not the largest No. For example,
            // scripts numbered 1 and 5 give 6 when 5 is last, and with an empty list No keeps
            // ScriptModel's default.
            if (ScriptList.Any())
            {
                ScriptModel lastModel = ScriptList[ScriptList.Count - 1];
                model.No =
                    lastModel.No + 1;
            }
            // Titles are filled only for scripts already in the list; the new model is added on
            // the next line.
            UpdataScriptName();
            ScriptList.Add(model);

            //Selected the last tab page
            if (ScriptList.Any())
            {
                // The newest tab is selected so the added script is shown.
                SptSelectedIndex = ScriptList.Count - 1;
            }
            //Save Button Limit
            if (ScriptList.Count == 30)
            {
                AddScriptState = false;
            }
        }

        [RelayCommand]
        private void DeleteScript(object obj)
        {
            ScriptList.Remove((ScriptModel)obj);
            //Save Button Release
            if (ScriptList.Count < 30)
            {
                AddScriptState = true;
            }
        }

        [RelayCommand]
        private void Import()
        {
            // The dialog is disposed in the finally block, whether the import succeeds, fails or
            // is cancelled.
            OpenFileDialog ofdImport = null;
            try
            {
                ofdImport = new OpenFileDialog();
                ofdImport.Filter = "Command Files (*.cmnd)|*.cmnd";
                if (ofdImport.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string filePath = ofdImport.FileName;
                    try
                    {
                        string str = File.ReadAllText(filePath);
                        // The file must hold a JSON array of ScriptModel. Malformed JSON throws
                        // JsonException, which the surrounding empty catch swallows, so the list
                        // is left unchanged.
                        ObservableCollection<ScriptModel>? modelList = JsonSerializer.Deserialize<ObservableCollection<ScriptModel>>(str);
                        try
                        {
                            // A file containing only the JSON literal null deserializes to null.
                            // The exception thrown here is logged, and the current scripts are
                            // kept.
                            if (modelList is null)
                            {
                                throw new InvalidOperationException("CmdCtrlRoolPanelViewModel.cs Import list is null");
                            }
                            
                            //Delete Old item
                            if(ScriptList.Any())
                            {
                                // Importing replaces the whole list rather than merging into it.
                                ScriptList.Clear();
                            }

                            //Add new item
                            foreach (var item in modelList)
                            {
                                ScriptList.Add(item);
                            }
                        }
                        catch (InvalidOperationException e)
                        {
                            LogUtils.Error(e);
                        }
                    }
                    catch (Exception ex)
                    { }
                }
            }
            catch
            {
                return;
            }
            finally
            {
                if (ofdImport != null)
                {
                    ofdImport.Dispose();
                    ofdImport = null;
                }
            }
        }

        [RelayCommand]
        private void Export()
        {
            try
            {
                // The list is serialized before the save dialog opens, so the written file
                // reflects the scripts at the moment Export was invoked.
                var str = JsonSerializer.Serialize(ScriptList);
                using (var sfdExport = new System.Windows.Forms.SaveFileDialog())
                {
                    sfdExport.Filter = "Command Files (*.cmnd)|*.cmnd";
                    sfdExport.ShowDialog();
                    // A cancelled dialog leaves FileName empty, so nothing is written.
                    if (sfdExport.FileName != "")
                    {
                        File.WriteAllText(sfdExport.FileName, str);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtils.Error(ex);
                // Serialization and write failures are logged and shown as a file-write error
                // dialog.
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileWriteErrorCode);
            }
        }

        [RelayCommand]
        private void ScriptItemClick(object? obj)
        {
            //Selected item command content convert to command list
            var script = obj as ScriptModel;
            if (script != null)
            {
                var cmd = script.CommandContent;
                var splitKey = Environment.NewLine;
                List<string> cmds = new List<string>();
                // StringSplitOptions.None keeps blank lines, which SendLines later skips. Split
                // always returns at least one element, so a non-null content always reaches
                // SendLines.
                cmds.AddRange(cmd.Split(new string[] { splitKey }, StringSplitOptions.None));
                if (cmds.Any())
                {
                    //Script Controll
                    SendLines(cmds);
                }
            }
        }

        /// <summary>
        /// Matches only a whole line such as "wait(250)", ignoring case and allowing one to four
        /// digits, and sets num to 250. "wait(0)" sets num to 0 but returns false. " wait(5)" with
        /// a leading space does not match, so both are sent as commands.
        /// </summary>
        private bool IsValidWaitFormat(string input, ref int num)
        {
            var regex = new Regex(@"^wait\((\d{1,4})\)$", RegexOptions.IgnoreCase);
            var match = regex.Match(input);

            if (match.Success && int.TryParse(match.Groups[1].Value, out int value))
            {
                num = value;
                return value >= 1 && value <= 9999;
            }

            return false;
        }

        private void SendLines(List<string> lines)
        {
            try
            {
                if (lines.Any())
                {
                    // The whole script runs inside the progress dialog's delegate, so waits and
                    // the final WaitAll happen there.
                    ProgressBarWindow.ShowDialog(() =>
                    {
                        List<Task> tasks = new List<Task>();
                        //Script Control
                        foreach (var text in lines)
                        {
                            if (!String.IsNullOrEmpty(text))
                            {
                                int num = 0;
                                if (IsValidWaitFormat(text, ref num))
                                {
                                    // The sleep blocks only the delegate. Tasks started for
                                    // earlier lines keep running, so a wait delays when later
                                    // lines start, not when earlier ones finish.
                                    Thread.Sleep(num);
                                }
                                else
                                {
                                    tasks.AddRange(SendDataCommon(text));
                                }
                            }
                        }
                        if (tasks.Any())
                        {
                            // The delegate ends only after every task from every line has
                            // completed.
                            Task.WaitAll(tasks.ToArray());
                        }
                    });
                }
            }
            catch (Exception e)
            { }
        }

        /// <summary>
        /// define ScriptModel.Title
        /// </summary>
        public void UpdataScriptName()
        {
            // Only empty titles are filled, as "Script " plus No; for example, No 3 becomes
            // "Script 3". Existing titles are kept.
            if (ScriptList.Any())
            {
                foreach (var scriptModel in ScriptList)
                {
                    if (String.IsNullOrEmpty(scriptModel.Title))
                    {
                        scriptModel.Title = "Script " + scriptModel.No;
                    }
                }
            }
        }
        #endregion
        [RelayCommand]
        private void SendData(string text)
        {
            // Sends one command text to all controllers and waits for every reply inside the
            // progress dialog.
            ProgressBarWindow.ShowDialog(() =>
            {
                var tasks = SendDataCommon(text);
                if (tasks.Any())
                {
                    Task.WaitAll(tasks.ToArray());
                }
            });
        }

        private List<Task> SendDataCommon(string text)
        {
            List<Task> tasks = new List<Task>();
            // Blank or whitespace-only text, or an empty controller list, yields an empty task
            // list, so the callers skip WaitAll.
            if (!string.IsNullOrEmpty(text?.Trim()) && controllerList.Any())
            {
                foreach (var controller in controllerList)
                {
                    // One task per controller lets all projectors be contacted in parallel. Each
                    // lambda captures its own loop variable.
                    tasks.Add(Task.Run(() =>
                    {
                        string logContent = string.Empty;
                        int retCode = 0;

                        if (controller.CommandControlController.PjServiceConnectStatus == 0)
                        {
                            retCode = controller.CommandControlController.SendCommand(text, ref logContent);
                        }
                        else
                        {
                            logContent = LanguageUtils.GetLanguageText("O_PJ_CmndCtrl_Log_AuthErr");
                        }
                        //Timeout
                        if (string.IsNullOrEmpty(logContent) || retCode != 0)
                        {
                            logContent = LanguageUtils.GetLanguageText("O_PJ_CmndCtrl_Log_TimeOut");
                        }
                        //Get Project Name
                        var projectorObj = MasterDataManager.Default.GetObject(controller.Objectid);
                        var model = projectorObj as ProjectorObject;
                        if (model != null)
                        {
                            // The log source is the object name, with the device name in brackets
                            // when one is set, such as "Name [Device]". When the master-data
                            // object is not a ProjectorObject, nothing is logged.
                            CommandControlUtils.AddLog(String.IsNullOrEmpty(model.ProjectorInfo.DeviceName)
                                ? projectorObj.ObjName
                                : projectorObj.ObjName + " [" + model.ProjectorInfo.DeviceName + "]", text,
                                logContent);

                            //Log Windows page change
                            if (action != null)
                            {
                                // Invoke runs the callback on the UI thread and blocks this worker
                                // task until the callback returns.
                                System.Windows.Application.Current.Dispatcher.Invoke(() => action());
                            }
                        }
                    }
                    ));
                }
            }
            return tasks;
        }
    }
}
