/*
 * Lets the user pick which of five stage parts go into a DXF export and runs that export behind a
 * modal progress window. The Export button stays enabled only while at least one part is ticked.
 * ExportDxf asks for a target path and passes a background job and a stop action to
 * ProgressBarWindow, which fills PVCDelegate in return. Progress then arrives as messages under
 * ExportDxfCallBack, which ViewInit registers and ViewUnInit removes. Each message is passed
 * through PVCDelegate to update, close or fail the window. The flag fields are static, so the
 * choices are shared across instances.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using IIAController.Controller;
using LorviZa.CommunicationMsg;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.Views.Windows;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using Application = System.Windows.Application;
using Cursors = System.Windows.Input.Cursors;
using MessageBox = System.Windows.MessageBox;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
using LorviZa.ViewModels.Messager;
using CommunityToolkit.Mvvm.Messaging;

namespace LorviZa.ViewModels.Pages.Object.Stage
{
    public partial class StageExportPageViewModel : BasePageViewModel
    {
        private ToolsMsg toolsMsg;
        private StageObject Sobject;

        [ObservableProperty]
        private static bool _isProjectorBody = true;

        [ObservableProperty]
        private static bool _isWarpedGrid = true;

        [ObservableProperty]
        private static bool _isNonwarpedGrid = true;

        [ObservableProperty]
        private static bool _isViewFrustum = true;

        [ObservableProperty]
        private static bool _isStructureObject = true;

        /// <summary>
        /// Bound to the Export button; Loaded and ViewInit keep it equal to "any flag set".
        /// </summary>
        [ObservableProperty]
        private static bool _exportIsEnabled = true;
        /// <summary>
        /// Stays null until ShowDialogWithProgressBar fills it through its ref argument, so export
        /// messages that arrive before then are dropped.
        /// </summary>
        ProgressBarWindow.ProgressValueChangeDelegate PVCDelegate;

        /// <summary>
        /// Path of the last chosen target file; the progress callback uses it to reveal the
        /// finished file in Explorer.
        /// </summary>
        private string DxfFilePath = "";

        public StageExportPageViewModel()
        {
            // ObjectId is read from the base class at construction time.
            Sobject = (StageObject)MasterDataManager.Default.GetObject(ObjectId);
            toolsMsg = CommunicationMsgManager.Default.GetMessage<ToolsMsg>();
        }

        public void ViewInit()
        {
            // IsInit suppresses the OnPropertyChanged hook, so setting ExportIsEnabled below does
            // not call Loaded again.
            IsInit = true;
            // All five false gives ExportIsEnabled false; a single true (for example IsViewFrustum
            // alone) gives true.
            bool[] state = { IsProjectorBody, IsWarpedGrid, IsNonwarpedGrid, IsViewFrustum, IsStructureObject };
            bool isEnabled = false;
            foreach (var item in state)
            {
                if (item == true)
                {
                    isEnabled = true;
                    break;
                }
            }
            ExportIsEnabled = isEnabled;
            IsInit = false;
            // WeakReferenceMessenger throws when the same recipient registers the same token
            // twice, so ViewUnInit must run before ViewInit is called again.
            WeakReferenceMessenger.Default.Register<object[], string>
                (this, MessageToken.ExportDxfCallBack, (o, m) => { ExportDxfCallBack(m); });
        }

        public void ViewUnInit()
        {
            WeakReferenceMessenger.Default.Unregister<object[], string>
                (this, MessageToken.ExportDxfCallBack);
        }

        private void Loaded()
        {
            IsInit = true;
            bool[] state = { IsProjectorBody, IsWarpedGrid, IsNonwarpedGrid, IsViewFrustum, IsStructureObject };
            bool isEnabled = false;
            foreach (var item in state)
            {
                if (item == true)
                {
                    isEnabled = true;
                    break;
                }
            }
            ExportIsEnabled = isEnabled;
            IsInit = false;
        }

        /// <summary>
        /// Any property change made outside an IsInit window recomputes ExportIsEnabled, so ticking
        /// or unticking a flag updates the button at once.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (IsInit == false)
            {
                Loaded();
            }
        }

        [RelayCommand]
        public void InitData()
        {
            IsInit = true;
            IsProjectorBody = true;
            IsWarpedGrid = true;
            IsNonwarpedGrid = true;
            IsViewFrustum = true;
            // IsStructureObject is set false while change handling is suppressed and then true
            // afterwards, so the last assignment is a real change. That change fires
            // OnPropertyChanged and recomputes ExportIsEnabled, even if every flag was already
            // true before.
            IsStructureObject = false;
            IsInit = false;
            IsStructureObject = true;
        }

        /// <summary>
        /// Expects a two-element payload of progress (0 to 100) and a success flag; payloads of any
        /// other length are ignored.
        /// </summary>
        private void ExportDxfCallBack(object?[] message)
        {
            if (PVCDelegate != null)
            {
                if (message.Length == 2)
                {
                    var progress = System.Convert.ToDouble(message[0]);
                    var state = System.Convert.ToBoolean(message[1]);

                    PVCDelegate(pbw =>
                    {
                        if (state == true)
                        {
                            pbw.progressBar.Value = progress;
                            // When progress reaches 100 or more, the window closes, and Explorer
                            // opens with the file selected only if the file exists on disk.
                            if (progress >= 100)
                            {
                                pbw.Close();

                                if (File.Exists(DxfFilePath))
                                {
                                   Process.Start("explorer.exe", "/select,\"" + DxfFilePath + "\"");
                                }
                            }
                        }
                        else
                        {
                            // A false flag means the write failed, so the file-write error dialog
                            // is shown and the progress window is closed.
                            MessageBoxWindow.ShowErrorDialog(Application.Current?.MainWindow, ErrorCode.C_FileWriteErrorCode, "", "");
                            pbw.Close();
                        }
                    });
                }
            }
        }

        [RelayCommand]
        public void ExportDxf()
        {
            string dirpath = System.Environment.ExpandEnvironmentVariables("%USERPROFILE%");
            using (var saveFileDialog = new SaveFileDialog
            {
                Filter = "Dxf files(*.dxf)|*.dxf",
                InitialDirectory = dirpath,
                FileName = $"Dxf_{DateTime.Now.ToString("yyyyMMddHHmmss")}.dxf"
            })
            {
                if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    var selectedPath = saveFileDialog.FileName;
                    // Stored before the emptiness check, so an empty selection still overwrites
                    // the previous path.
                    DxfFilePath = selectedPath;
                    if (!string.IsNullOrEmpty(selectedPath))
                    {
                        var dirPath = Path.GetDirectoryName(selectedPath);
                        var fileName = Path.GetFileNameWithoutExtension(selectedPath);

                        // The export job runs ExportDxfWpf on the thread pool, with the flags read
                        // at run time and the project's SaveFolder. Its completion callback is
                        // empty because progress arrives through the ExportDxfCallBack messages
                        // instead.
                        Action action = (() =>
                        {
                            Task task1 = Task.Run(() =>
                            {
                                toolsMsg.ExportDxfWpf(selectedPath, new bool[] { IsProjectorBody, IsWarpedGrid, IsNonwarpedGrid, IsViewFrustum, IsStructureObject }, LorviZa.Controller.ProjectManager.GetInstance().SaveFolder, (v) =>
                                {
                                });
                            });
                            // Keeps the job from returning before ExportDxfWpf itself returns.
                            Task.WaitAll(task1);
                        });

                        // Handed to the progress window as its stop action; it asks the export to
                        // stop and closes the window only if the stop reports true.
                        Action closeProgress = (() =>
                        {
                            toolsMsg.ExportDxfStopWpf((v) =>
                            {
                                if(v && PVCDelegate != null)
                                {
                                    PVCDelegate(pbw =>
                                    {
                                        pbw.Close();
                                    });
                                }
                            });
                        });

                        // PVCDelegate is passed by ref so the progress window can hand back the
                        // delegate that later callbacks use to reach it.
                        ProgressBarWindow.ShowDialogWithProgressBar(Application.Current?.MainWindow, action, ref PVCDelegate, "", "", true, "", closeProgress);
                    }
                }
            }
        }
    }
}
