/*
 * Keeps the list of test patterns shown on the page, sends the picked pattern to each device id in
 * ObjectIds, and uploads an image file into a custom pattern slot. The constructor builds the
 * default list, and ResetFMPTestPartenList swaps in a second list whose custom entries use other
 * command names. Both select commands capture the id list, start one SendTestPattern task per
 * device inside a progress dialog, wait for all of them, and then post messenger notifications.
 * SendTestPattern and the two upload methods turn an entry's CmdName into a slot number or data
 * type by exact string match, so CmdName values must stay in step with those checks. SetModel and
 * ObjectIds need to be set before any command runs, because TestPModel picks the upload path and
 * the notification rule.
 */
using LorviZa.Controller;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.TestPattern;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Policy;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Bitmap = System.Drawing.Bitmap;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LorviZa.Utilities;
using static LorviZa.Controller.ProjectManager;
using Newtonsoft.Json.Linq;
using Microsoft.Extensions.Logging;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.Messaging;
using System.CodeDom;
using System.Reflection.Emit;

namespace LorviZa.ViewModels.TestPattern
{
    partial class TestPatternPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Bound pattern list. The toolkit generates a TestPatternModelCollection property, so
        /// assigning a new collection raises change notification and the view rebinds. CmdName is
        /// the string sent to devices, and Name is only display text.
        /// </summary>
        [ObservableProperty]
        ObservableCollection<TestPatternModel> _testPatternModelCollection;

        /// <summary>
        /// Device ids that every send and upload goes to. The commands copy the reference into a
        /// local at the start and iterate it directly, so it must hold a list before a command is
        /// invoked.
        /// </summary>
        [ObservableProperty]
        private List<string> _objectIds;

        /// <summary>
        /// Id list read only by PJTestPatternOff, which turns projector patterns off. A null or
        /// empty list makes that method do nothing.
        /// </summary>
        public List<string> PJDevicetIds;

        /// <summary>
        /// Position in TestPatternModelCollection picked in the view. -1 means nothing is picked,
        /// and PatternSelectChanged ignores any value outside 0..Count-1.
        /// </summary>
        [ObservableProperty]
        public int _selectedIndex = -1;

        /// <summary>
        /// Either "Projector" or empty, as set by SetModel. It is compared exactly with "Projector"
        /// to choose the projector upload path and to decide which notifications
        /// PatternSelectChanged sends.
        /// </summary>
        [ObservableProperty]
        private string _testPModel = string.Empty;

        /// <summary>
        /// Starts at 2, and SetModel resets it to 2 in both of its branches.
        /// </summary>
        [ObservableProperty]
        private int _direction = 2;

        /// <summary>
        /// ジオメトリ調整左パネルからの実行可否
        /// </summary>
        public bool GeometryLeftPanelSource = true;

        /// <summary>
        /// Builds the default 27-entry list, where Index matches position 0..26 and ClickCount
        /// equals Index. Entry 0 is OFF, which PatternRadioChecked and the projector branch of
        /// PatternSelectChanged recognise by index 0. Entries 23–26 are the four user slots, with
        /// Display and CustomFlag true. Their CmdName values "USER TEST PATTERN 1".."4" are what
        /// PJUploadTestPattern maps to slot numbers 1..4.
        /// </summary>
        public TestPatternPageViewModel()
        {
            // テストパターンをプロパティに設定する
            this.TestPatternModelCollection = new ObservableCollection<TestPatternModel>()
            {
                new TestPatternModel() { Index = 0, NameKey = "O_TP_OFF", CmdName="OFF", ImgSource="../../../Resources/TestPattern/Off.png", Display=false, CustomFlag = false, ClickCount= 0 },
                new TestPatternModel() { Index = 1, NameKey = "GL_White", CmdName="White",ImgSource="../../../Resources/TestPattern/White.png", Display=false, CustomFlag = false, ClickCount= 1 },
                new TestPatternModel() { Index = 2, NameKey = "GL_Black", CmdName="Black",ImgSource="../../../Resources/TestPattern/Black.png", Display=false, CustomFlag = false, ClickCount= 2 },
                new TestPatternModel() { Index = 3, NameKey = "GL_Red", CmdName="Red",ImgSource="../../../Resources/TestPattern/Red.png", Display=false, CustomFlag = false, ClickCount= 3 },
                new TestPatternModel() { Index = 4, NameKey = "GL_Green", CmdName="Green",ImgSource="../../../Resources/TestPattern/Green.png", Display=false, CustomFlag = false, ClickCount= 4 },
                new TestPatternModel() { Index = 5, NameKey = "GL_Blue", CmdName="Blue",ImgSource="../../../Resources/TestPattern/Blue.png", Display=false, CustomFlag = false, ClickCount= 5 },
                new TestPatternModel() { Index = 6, NameKey = "GL_Cyan", CmdName="Cyan",ImgSource="../../../Resources/TestPattern/Cyan.png", Display=false, CustomFlag = false, ClickCount= 6 },
                new TestPatternModel() { Index = 7, NameKey = "GL_Magenta", CmdName="Magenta",ImgSource="../../../Resources/TestPattern/Magenta.png", Display=false, CustomFlag = false, ClickCount= 7 },
                new TestPatternModel() { Index = 8, NameKey = "GL_Yellow", CmdName="Yellow",ImgSource="../../../Resources/TestPattern/Yellow.png", Display=false, CustomFlag = false, ClickCount= 8 },
                new TestPatternModel() { Index = 9, NameKey = "O_TP_Window", CmdName="Window",ImgSource="../../../Resources/TestPattern/Window.png", Display=false, CustomFlag = false, ClickCount= 9 },
                new TestPatternModel() { Index = 10, NameKey = "O_TP_Window_inv", CmdName="Reversed Window",ImgSource="../../../Resources/TestPattern/Window_inv.png", Display=false, CustomFlag = false, ClickCount= 10 },
                new TestPatternModel() { Index = 11, NameKey = "O_TP_Colorbar_Vertical", CmdName="Color Bar V",ImgSource="../../../Resources/TestPattern/Colorbar_v.png", Display=false, CustomFlag = false, ClickCount= 11 },
                new TestPatternModel() { Index = 12, NameKey = "O_TP_Colorbar_Horizontal", CmdName="Color Bar Side",ImgSource="../../../Resources/TestPattern/Colorbar.png", Display=false, CustomFlag = false, ClickCount= 12 },
                new TestPatternModel() { Index = 13, NameKey = "O_TP_ScreenAspectFrame", CmdName="16:9/4:3",ImgSource="../../../Resources/TestPattern/Aspect.png", Display=false, CustomFlag = false, ClickCount= 13 },
                new TestPatternModel() { Index = 14, NameKey = "O_TP_Crosshatch_White", CmdName="Cross Hatch",ImgSource="../../../Resources/TestPattern/Ch_White.png", Display=false, CustomFlag = false, ClickCount= 14 },
                new TestPatternModel() { Index = 15, NameKey = "O_TP_Crosshatch_Red", CmdName="Focus Red",ImgSource="../../../Resources/TestPattern/Ch_Red.png", Display=false, CustomFlag = false, ClickCount= 15 },
                new TestPatternModel() { Index = 16, NameKey = "O_TP_Crosshatch_Green", CmdName="Focus Green",ImgSource="../../../Resources/TestPattern/Ch_Green.png", Display=false, CustomFlag = false, ClickCount= 16 },
                new TestPatternModel() { Index = 17, NameKey = "O_TP_Crosshatch_Blue", CmdName="Focus Blue",ImgSource="../../../Resources/TestPattern/Ch_Blue.png", Display=false, CustomFlag = false, ClickCount= 17 },
                new TestPatternModel() { Index = 18, NameKey = "O_TP_Crosshatch_Cyan", CmdName="Focus Cyan",ImgSource="../../../Resources/TestPattern/Ch_Cyan.png", Display=false, CustomFlag = false, ClickCount= 18 },
                new TestPatternModel() { Index = 19, NameKey = "O_TP_Crosshatch_Magenta", CmdName="Focus Magenta",ImgSource="../../../Resources/TestPattern/Ch_Magenta.png", Display=false, CustomFlag = false, ClickCount= 19 },
                new TestPatternModel() { Index = 20, NameKey = "O_TP_Crosshatch_Yellow", CmdName="Focus Yellow",ImgSource="../../../Resources/TestPattern/Ch_Yellow.png", Display=false, CustomFlag = false, ClickCount= 20 },
                new TestPatternModel() { Index = 21, NameKey = "O_TP_Circle", CmdName="CIRCLE",ImgSource="../../../Resources/TestPattern/Circle2.png", Display=false, CustomFlag = false, ClickCount= 21 },
                new TestPatternModel() { Index = 22, NameKey = "GL_Focus", CmdName="Focus",ImgSource="../../../Resources/TestPattern/Focus2.png", Display=false, CustomFlag = false, ClickCount= 22 },
                new TestPatternModel() { Index = 23, NameKey = "O_TP_UserImg1", CmdName="USER TEST PATTERN 1",ImgSource="../../../Resources/TestPattern/Custom1.png", Display=true, CustomFlag = true, ClickCount= 23 },
                new TestPatternModel() { Index = 24, NameKey = "O_TP_UserImg2", CmdName="USER TEST PATTERN 2",ImgSource="../../../Resources/TestPattern/Custom2.png", Display=true, CustomFlag = true, ClickCount= 24 },
                new TestPatternModel() { Index = 25, NameKey = "O_TP_UserImg3", CmdName="USER TEST PATTERN 3",ImgSource="../../../Resources/TestPattern/Custom3.png", Display=true, CustomFlag = true, ClickCount= 25 },
                new TestPatternModel() { Index = 26, NameKey = "O_TP_UserImg4", CmdName="USER TEST PATTERN 4",ImgSource="../../../Resources/TestPattern/Custom4.png", Display=true, CustomFlag = true, ClickCount= 26 },
            };

            // In the shown code Name is set only here and in ResetFMPTestPartenList. Display text
            // therefore follows the language active when the list is built, and entries are not
            // renamed until the list is rebuilt.
            foreach (TestPatternModel lData in this.TestPatternModelCollection)
            {
                string lCommandName = LanguageUtils.GetLanguageText(lData.NameKey);

                if (string.IsNullOrEmpty(lCommandName))
                {
                    lData.Name = lData.NameKey;
                    //"OFF"や"White"などコマンドがわからないものはキーを表示
                }
                else
                {
                    lData.Name = lCommandName;
                }
            }
        }
        /// <summary>
        /// FMPテストパターン画面更新
        /// </summary>
        public void ResetFMPTestPartenList()
        {
            // Replaces the whole list with a new instance of 24 entries: there is no OFF entry,
            // Index runs 0..23, and every ClickCount is 0. Entries 20–23 carry CmdName
            // "CustomPattern 0".."3", which SendTestPattern maps to slot arguments 2..5 and
            // UploadTestPattern maps to image data types. SelectedIndex is left unchanged, so the
            // same number now picks a different entry; for example, 1 meant White before the swap
            // and means Black after it.
            this.TestPatternModelCollection = new ObservableCollection<TestPatternModel>()
            {
                new TestPatternModel() { Index=0, NameKey= "GL_White", CmdName="White",ImgSource="../../../Resources/TestPattern/White.png", Display=false, CustomFlag = false, ClickCount= 0 },
                new TestPatternModel() { Index=1, NameKey= "GL_Black", CmdName="Black",ImgSource="../../../Resources/TestPattern/Black.png", Display=false, CustomFlag = false, ClickCount= 0 },
                new TestPatternModel() { Index=2, NameKey= "GL_Red", CmdName="Red",ImgSource="../../../Resources/TestPattern/Red.png", Display=false, CustomFlag = false, ClickCount= 0 },
                new TestPatternModel() { Index=3, NameKey= "GL_Green", CmdName="Green",ImgSource="../../../Resources/TestPattern/Green.png", Display=false, CustomFlag = false, ClickCount= 0 },
                new TestPatternModel() { Index=4, NameKey= "GL_Blue", CmdName="Blue",ImgSource="../../../Resources/TestPattern/Blue.png", Display=false, CustomFlag = false, ClickCount= 0 },
                new TestPatternModel() { Index=5, NameKey= "GL_Cyan", CmdName="Cyan",ImgSource="../../../Resources/TestPattern/Cyan.png", Display=false, CustomFlag = false, ClickCount= 0 },
                new TestPatternModel() { Index=6, NameKey= "GL_Magenta", CmdName="Magenta",ImgSource="../../../Resources/TestPattern/Magenta.png", Display=false, CustomFlag = false, ClickCount= 0 },
                new TestPatternModel() { Index=7, NameKey= "GL_Yellow", CmdName="Yellow",ImgSource="../../../Resources/TestPattern/Yellow.png", Display=false, CustomFlag = false, ClickCount= 0 },
                new TestPatternModel() { Index=8, NameKey= "O_TP_Window", CmdName="Window",ImgSource="../../../Resources/TestPattern/Window.png", Display=false, CustomFlag = false, ClickCount= 0 },
                new TestPatternModel() { Index=9, NameKey= "O_TP_Window_inv", CmdName="Reversed Window",ImgSource="../../../Resources/TestPattern/Window_inv.png", Display=false, CustomFlag = false, ClickCount= 0 },
                new TestPatternModel() { Index=10, NameKey= "O_TP_Colorbar_Vertical", CmdName="Color Bar V",ImgSource="../../../Resources/TestPattern/Colorbar_v.png", Display=false, CustomFlag = false, ClickCount= 0 },
                new TestPatternModel() { Index=11, NameKey= "O_TP_Colorbar_Horizontal", CmdName="Color Bar Side",ImgSource="../../../Resources/TestPattern/Colorbar.png", Display=false, CustomFlag = false, ClickCount= 0 },
                new TestPatternModel() { Index=12, NameKey= "O_TP_ScreenAspectFrame", CmdName="16:9/4:3",ImgSource="../../../Resources/TestPattern/Aspect.png", Display=false, CustomFlag = false, ClickCount= 0 },
                new TestPatternModel() { Index=13, NameKey= "O_TP_Crosshatch_White", CmdName="Cross Hatch",ImgSource="../../../Resources/TestPattern/Ch_White.png", Display=false, CustomFlag = false, ClickCount= 0 },
                new TestPatternModel() { Index=14, NameKey= "O_TP_Crosshatch_Red", CmdName="Focus Red",ImgSource="../../../Resources/TestPattern/Ch_Red.png", Display=false, CustomFlag = false, ClickCount= 0 },
                new TestPatternModel() { Index=15, NameKey= "O_TP_Crosshatch_Green", CmdName="Focus Green",ImgSource="../../../Resources/TestPattern/Ch_Green.png", Display=false, CustomFlag = false, ClickCount= 0 },
                new TestPatternModel() { Index=16, NameKey= "O_TP_Crosshatch_Blue", CmdName="Focus Blue",ImgSource="../../../Resources/TestPattern/Ch_Blue.png", Display=false, CustomFlag = false, ClickCount= 0 },
                new TestPatternModel() { Index=17, NameKey= "O_TP_Crosshatch_Cyan", CmdName="Focus Cyan",ImgSource="../../../Resources/TestPattern/Ch_Cyan.png", Display=false, CustomFlag = false, ClickCount= 0 },
                new TestPatternModel() { Index=18, NameKey= "O_TP_Crosshatch_Magenta", CmdName="Focus Magenta",ImgSource="../../../Resources/TestPattern/Ch_Magenta.png", Display=false, CustomFlag = false, ClickCount= 0 },
                new TestPatternModel() { Index=19, NameKey= "O_TP_Crosshatch_Yellow", CmdName="Focus Yellow",ImgSource="../../../Resources/TestPattern/Ch_Yellow.png", Display=false, CustomFlag = false, ClickCount= 0 },
                new TestPatternModel() { Index=20, NameKey= "O_TP_FMP_Default", CmdName="CustomPattern 0",ImgSource="../../../Resources/TestPattern/Vss.png", Display=false, CustomFlag = false, ClickCount= 0 },
                new TestPatternModel() { Index=21, NameKey= "O_DCtrl_TP_FMPCustom1", CmdName="CustomPattern 1", ImgSource="../../../Resources/TestPattern/Custom1.png", Display=true, CustomFlag = true, ClickCount= 0 },
                new TestPatternModel() { Index=22, NameKey= "O_DCtrl_TP_FMPCustom2", CmdName="CustomPattern 2", ImgSource="../../../Resources/TestPattern/Custom2.png", Display=true, CustomFlag = true, ClickCount= 0 },
                new TestPatternModel() { Index=23, NameKey= "O_DCtrl_TP_FMPCustom3", CmdName="CustomPattern 3", ImgSource="../../../Resources/TestPattern/Custom3.png", Display=true, CustomFlag = true, ClickCount= 0 },
            };

            // Same localisation fallback as the constructor: a null or empty lookup result leaves
            // the raw key as Name.
            foreach (TestPatternModel data in this.TestPatternModelCollection)
            {
                string str = LanguageUtils.GetLanguageText(data.NameKey);

                if (string.IsNullOrEmpty(str))
                {
                    data.Name = data.NameKey;
                }
                else
                {
                    data.Name = str;
                }
            }
        }

        /// <summary>
        /// テストパターン　選択チェック
        /// </summary>
        [RelayCommand]
        private void PatternSelectChanged()
        {
            // The id list is taken before the dialog opens, so the tasks use the list that was
            // current at the time of the click, even if ObjectIds is later assigned a new list.
            List<string> lDeviceIdList = this.ObjectIds;

            // Guards against -1 (nothing picked) and against an index left over from a longer
            // list. In either case the method returns before any device traffic.
            if (SelectedIndex < 0 || SelectedIndex >= TestPatternModelCollection.Count)
            {
                return;
            }

            // CmdName, not the localised Name, goes to the devices, so changing the language never
            // changes what is sent.
            string lSetPatternName = TestPatternModelCollection[SelectedIndex].CmdName;

            // The work runs as the callback given to ProgressBarWindow.ShowDialog. SelectedIndex
            // and TestPatternModelCollection are read again inside the callback, not captured
            // here.
            ProgressBarWindow.ShowDialog(() =>
            {
                var lTasks = new List<Task>();

                foreach (var lDeviceId in lDeviceIdList)
                {
                    // Starts one task per device. lDeviceId is a fresh variable in each foreach
                    // iteration, so each task sends to its own id.
                    lTasks.Add(Task.Run(() => SendTestPattern(lDeviceId, lSetPatternName)));
                }

                // Notifications wait until every send has finished. If any task throws, WaitAll
                // still waits for all of them and then throws an AggregateException, which skips
                // the notifications below.
                Task.WaitAll(lTasks.ToArray());

                // When GeometryLeftPanelSource is false, the pattern is still sent but no
                // notification goes out and projectors are not switched off.
                if (GeometryLeftPanelSource)
                {
                    // In projector mode index 0 is skipped, because in the constructor's list that
                    // position is OFF.
                    if (TestPModel.Equals("Projector"))
                    {
                        //プロジェクター
                        if (SelectedIndex != 0)
                        {
                             WeakReferenceMessenger.Default.Send<TestPatternModel, string>(TestPatternModelCollection[SelectedIndex], MessageToken.UpdateProjectorTestPatternSort);
                        }
                    }
                    else
                    {
                        // In any other mode, every index is forwarded, including 0. The projector
                        // ids in PJDevicetIds are then switched off, and this runs only after the
                        // sends above have completed.
                        WeakReferenceMessenger.Default.Send<TestPatternModel, string>(TestPatternModelCollection[SelectedIndex], MessageToken.UpdateProjectorTestPatternSort);

                        //プロジェクター
                        PJTestPatternOff();
                    }
                }
            });
        }

        /// <summary>
        /// テストパターンファイル選択
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        private void OpenEdit(object obj)
        {
            // Opens a file picker, then uploads the chosen image to the clicked custom entry on
            // every device in ObjectIds.
            List<string> lDeviceIdList;

            Bitmap? lBitmap = null;

            // Allows a single file with a bmp, jpg or png extension. The using block disposes the
            // dialog when this method returns.
            using (System.Windows.Forms.OpenFileDialog lOpenDialog = new System.Windows.Forms.OpenFileDialog
            {
                Multiselect = false,
                Filter = "Image files (*.bmp;*.jpg;*.png;)|*.bmp;*.jpg;*.png;"
            })
            {
                // Any exception from the picker, the file check or an upload ends the command at
                // the catch, with nothing reported from here.
                try
                {
                    // Cancelling the picker or leaving it without a file returns before the device
                    // list is read or the progress dialog opens.
                    if (lOpenDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                        return;

                    if (lOpenDialog.FileNames.Length == 0)
                        return;

                    // ファイルチェック
                    if (!Utilities.Utilities.CheckSelectImageFile(lOpenDialog.FileName))
                        return;

                    // The id list is read only after a valid file has been chosen.
                    lDeviceIdList = this.ObjectIds;

                    ProgressBarWindow.ShowDialog(() =>
                    {
                        // If obj is not a TestPatternModel, the progress dialog still opens but
                        // nothing is uploaded.
                        if (obj is TestPatternModel lTestPattern)
                        {
                            // Uploads run one device after another on this callback, unlike the
                            // parallel tasks used for sending patterns.
                            foreach (var ID in lDeviceIdList)
                            {
                                // PJ単独モデルにのみ、Uploadが有るため
                                if (TestPModel.Equals("Projector"))
                                {
                                    // Passes CmdName such as "USER TEST PATTERN 2", which
                                    // PJUploadTestPattern turns into slot number 2.
                                    PJUploadTestPattern(ID, lTestPattern.CmdName, lOpenDialog.FileName);
                                }
                                else
                                {
                                    // Passes CmdName such as "CustomPattern 2", which
                                    // UploadTestPattern turns into an image data type.
                                    UploadTestPattern(ID, lTestPattern.CmdName, lOpenDialog.FileName);
                                }
                            }
                        }
                    });
                }
                catch
                {
                    return;
                }
                finally
                {
                    if (lBitmap != null)
                    {
                        lBitmap.Dispose();
                        lBitmap = null;
                    }
                }
            }
        }

        /// <summary>
        /// 子画面にパラメータを送信する
        /// </summary>
        /// <param name="model"></param>
        public void SetModel(string model)
        {
            // Equals here is an ordinal, case-sensitive compare, so "projector" takes the else
            // branch and clears TestPModel. model must not be null, because Equals is called on
            // it.
            if (model.Equals("Projector"))
            {
                this.TestPModel = model;
                this.Direction = 2;
            }
            else
            {
                // 初期化する
                this.TestPModel = string.Empty;
                this.Direction = 2;
            }
        }

        /// <summary>
        /// テストパターン　選択チェック
        /// </summary>
        [RelayCommand]
        private void PatternRadioChecked(object obj)
        {
            // Acts on the clicked entry passed in obj and ignores SelectedIndex,
            // GeometryLeftPanelSource and TestPModel. Like PatternSelectChanged, it captures the
            // id list first.
            List<string> lDeviceIdList = this.ObjectIds;

            // DataContext未取得　処理終了
            if (obj == null)
            {
                return;
            }

            // Soft cast: any other type yields null and is rejected by the check below.
            TestPatternModel? lClickedData = obj as TestPatternModel;

            // 型違い（TestPatternModel以外の型が渡っていないか）　処理終了
            if (lClickedData == null)
            {
                return;
            }

            string lSetPatternName = lClickedData.CmdName;

            ProgressBarWindow.ShowDialog(() =>
            {
                var lTasks = new List<Task>();

                foreach (var lDeviceId in lDeviceIdList)
                {
                    // One parallel send per device, with the same per-iteration capture of
                    // lDeviceId as in PatternSelectChanged.
                    lTasks.Add(Task.Run(() => SendTestPattern(lDeviceId, lSetPatternName)));
                }

                Task.WaitAll(lTasks.ToArray());

                // The check uses Index, not CmdName. In the list built by ResetFMPTestPartenList,
                // Index 0 is White, so that entry is not forwarded either.
                if (lClickedData.Index != 0) // 「OFF」以外
                {
                    WeakReferenceMessenger.Default.Send<TestPatternModel, string>(lClickedData, MessageToken.UpdateProjectorTestPatternSort);
                }
            });
        }

        /// <summary>
        /// テストパターンを送る
        /// </summary>
        /// <param name="deviceObjectId"></param>
        /// <param name="patternName"></param>
        private void SendTestPattern(string deviceObjectId, string patternName)
        {
            // Both an FMP controller and a projector controller are looked up for the same id, and
            // either may be null. The ?. calls below then skip whichever controller is missing.
            var lFmpController = this.GetFmpControllerByOutput(deviceObjectId);
            int lIndex = this.GetFmpOutputIndex(deviceObjectId);
            ProjectorController? lPjController = ProjectManager.GetInstance().GetController(ControllerType.ProjectorController, deviceObjectId) as ProjectorController;

            // Custom slot names go only to the FMP controller, with a slot argument equal to the
            // name's number plus 2: "CustomPattern 0"→2, 1→3, 2→4, 3→5. No projector call is made
            // for these names.
            if (patternName == "CustomPattern 0")
            {
                lFmpController?.SetCustomTestPattern(patternName, lIndex, 2);
            }
            else if (patternName == "CustomPattern 1")
            {
                lFmpController?.SetCustomTestPattern(patternName, lIndex, 3);
            }
            else if (patternName == "CustomPattern 2")
            {
                lFmpController?.SetCustomTestPattern(patternName, lIndex, 4);
            }
            else if (patternName == "CustomPattern 3")
            {
                lFmpController?.SetCustomTestPattern(patternName, lIndex, 5);
            }
            else
            {
                // Every other name, including "OFF" and the "USER TEST PATTERN n" names, is sent
                // unchanged to both controllers.
                lFmpController?.SetTestPattern(patternName, lIndex);
                lPjController?.SetTestPattern(patternName);
            }

            // 【フォーカス調整】子画面のテストパターン変更ができるようにする
            WeakReferenceMessenger.Default.Send<string, string>(string.Empty, MessageToken.TestPatternSet);
        }
        /// <summary>
        /// Sends "OFF" to every id in PJDevicetIds in parallel and blocks until all are done. Ids
        /// with no projector controller are skipped by the ?. call. A null or empty list does
        /// nothing.
        /// </summary>
        public void PJTestPatternOff()
        {
            if (this.PJDevicetIds?.Count > 0)
            {
                List<Task> lTasks = [];
                foreach (var lDeviceId in this.PJDevicetIds)
                {
                    lTasks.Add(Task.Run(() =>
                    {
                        ProjectorController? lPjController = ProjectManager.GetInstance().GetController(ControllerType.ProjectorController, lDeviceId) as ProjectorController;
                        lPjController?.SetTestPattern("OFF");
                    }));
                }
                // The collection expression spreads the task list into the array that WaitAll
                // needs.
                Task.WaitAll([.. lTasks]);
            }
        }
        /// <summary>
        /// UploadTestPattern
        /// </summary>
        /// <param name="deviceObjectId"></param>
        /// <param name="patternName"></param>
        private void UploadTestPattern(string deviceObjectId, string patternName, string filePath)
        {
            // Does nothing when no FMP controller is found for the id; in that case the file is
            // not even read.
            var lFmpController = GetFmpControllerByOutput(deviceObjectId);
            int lIndex = GetFmpOutputIndex(deviceObjectId);

            if (lFmpController != null)
            {
                // The whole file is read into memory and sent as one data item of one content
                // object.
                byte[] fileData = File.ReadAllBytes(filePath);

                IIAFmpCgiContent content = new IIAFmpCgiContent();
                IIAFmpCgiData data = new IIAFmpCgiData();
                // The default type covers any name not matched below, including "CustomPattern 0".
                // The three checks that follow overwrite it for slots 1 to 3.
                data.DataType = FmpCgiDataTypes.TEST_PATTERN1024x768;
                data.Data = fileData;
                content.FmpCgiDataList.Add(data);

                if (patternName == "CustomPattern 1")
                {//取り込みパターン１
                    data.DataType = FmpCgiDataTypes.TEST_PATTERN1920x1080;
                }
                else if (patternName == "CustomPattern 2")
                {//取り込みパターン２
                    data.DataType = FmpCgiDataTypes.TEST_PATTERN2048x1080;
                }
                else if (patternName == "CustomPattern 3")
                {//取り込みパターン３
                    data.DataType = FmpCgiDataTypes.TEST_PATTERN3840x2160;
                }

                // The content goes to the output index resolved for this device.
                lFmpController.UploadData(lIndex, content);
            }
        }
        /// <summary>
        /// Reads the file only if a projector controller exists for the id. lNo stays 0 for any
        /// CmdName other than the four "USER TEST PATTERN n" names, for example "USER TEST PATTERN
        /// 3"→3. The bytes, their length and lNo are passed to PJUpLoad.
        /// </summary>
        private void PJUploadTestPattern(string deviceObjectId, string patternName, string filePath)
        {
            int lNo = 0;

            ProjectorController? lFmpController = ProjectManager.GetInstance().GetController(ControllerType.ProjectorController, deviceObjectId) as ProjectorController;

            if(null != lFmpController)
            {
                byte[] fileData = File.ReadAllBytes(filePath);

                // 取り込みパターン１～４
                if (patternName == "USER TEST PATTERN 1")
                {
                    lNo = 1;
                }
                else if (patternName == "USER TEST PATTERN 2")
                {
                    lNo = 2;
                }
                else if (patternName == "USER TEST PATTERN 3")
                {
                    lNo = 3;
                }
                else if (patternName == "USER TEST PATTERN 4")
                {
                    lNo = 4;
                }

                lFmpController.PJUpLoad(fileData, fileData.Length, lNo);
            }
        }
    }

}
