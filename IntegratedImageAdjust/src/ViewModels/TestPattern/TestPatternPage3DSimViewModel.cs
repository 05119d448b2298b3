/*
 * Sends display test patterns to a set of devices and stores or uploads user images for the custom
 * pattern slots. A selection runs PatternSelectChanged, which passes each id in ObjectIds to
 * SendTestPattern. SendTestPattern picks the projector, LED display or FMP helper by the device
 * type that MasterDataManager returns, then a TestPatternUpdateMessage is broadcast. OpenEdit
 * picks an image file and hands it to UploadTestPattern. That method either copies the file into
 * the device's object space, where the send helpers later find it by pattern name and extension,
 * or uploads its bytes to the FMP controller. The constructor and Reset3DSimTestPartenList each
 * replace the pattern list, and a selection reads that list by position.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using GarvoLio;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;

namespace LorviZa.ViewModels.TestPattern
{
    public partial class TestPatternPage3DSimViewModel : BasePageViewModel
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public TestPatternPage3DSimViewModel()
        {
            // The default list has 27 entries whose Index and ClickCount both equal their
            // position, 0 through 26. Only the last four, the user pattern slots, have Display and
            // CustomFlag set. CmdName is the string later sent to devices, and for custom patterns
            // it is also the base of the stored file name.
            TestPatternModelCollection = new ObservableCollection<TestPatternModel>()
            {
                //OFF
                new TestPatternModel() { Index = 0, NameKey = "O_TP_OFF", CmdName = "OFF", ImgSource = "../../../Resources/TestPattern/Off.png", Display = false, CustomFlag = false, ClickCount = 0 },
                //WHITE
                new TestPatternModel() { Index = 1, NameKey = "GL_White", CmdName = "White", ImgSource = "../../../Resources/TestPattern/White.png", Display = false, CustomFlag = false, ClickCount = 1 },
                //BLACK
                new TestPatternModel() { Index = 2, NameKey = "GL_Black", CmdName = "Black", ImgSource = "../../../Resources/TestPattern/Black.png", Display = false, CustomFlag = false, ClickCount = 2 },
                //RED
                new TestPatternModel() { Index = 3, NameKey = "GL_Red", CmdName = "Red", ImgSource = "../../../Resources/TestPattern/Red.png", Display = false, CustomFlag = false, ClickCount = 3 },
                //GREEN
                new TestPatternModel() { Index = 4, NameKey = "GL_Green", CmdName = "Green", ImgSource = "../../../Resources/TestPattern/Green.png", Display = false, CustomFlag = false, ClickCount = 4 },
                //BLUE
                new TestPatternModel() { Index = 5, NameKey = "GL_Blue", CmdName = "Blue", ImgSource = "../../../Resources/TestPattern/Blue.png", Display = false, CustomFlag = false, ClickCount = 5 },
                //CYAN
                new TestPatternModel() { Index = 6, NameKey = "GL_Cyan", CmdName = "Cyan", ImgSource = "../../../Resources/TestPattern/Cyan.png", Display = false, CustomFlag = false, ClickCount = 6 },
                //MAGENTA
                new TestPatternModel() { Index = 7, NameKey = "GL_Magenta", CmdName = "Magenta", ImgSource = "../../../Resources/TestPattern/Magenta.png", Display = false, CustomFlag = false, ClickCount = 7 },
                //YELLOW
                new TestPatternModel() { Index = 8, NameKey = "GL_Yellow", CmdName = "Yellow", ImgSource = "../../../Resources/TestPattern/Yellow.png", Display = false, CustomFlag = false, ClickCount = 8 },
                //WINDOW
                new TestPatternModel() { Index = 9, NameKey = "O_TP_Window", CmdName = "Window", ImgSource = "../../../Resources/TestPattern/Window.png", Display = false, CustomFlag = false, ClickCount = 9 },
                //REVERSED WINDOW
                new TestPatternModel() { Index = 10, NameKey = "O_TP_Window_inv", CmdName = "Reversed Window", ImgSource = "../../../Resources/TestPattern/Window_inv.png", Display = false, CustomFlag = false, ClickCount = 10 },
                //COLOR BAR V
                new TestPatternModel() { Index = 11, NameKey = "O_TP_Colorbar_Vertical", CmdName ="Color Bar V", ImgSource = "../../../Resources/TestPattern/Colorbar_v.png", Display = false, CustomFlag = false, ClickCount = 11 },
                //COLOR BAR SIDE
                new TestPatternModel() { Index = 12, NameKey = "O_TP_Colorbar_Horizontal", CmdName = "Color Bar Side", ImgSource = "../../../Resources/TestPattern/Colorbar.png", Display = false, CustomFlag = false, ClickCount = 12 },
                //16:9 4:3
                new TestPatternModel() { Index = 13, NameKey = "O_TP_ScreenAspectFrame", CmdName = "16:9/4:3", ImgSource = "../../../Resources/TestPattern/Aspect.png", Display = false, CustomFlag = false, ClickCount = 13 },
                //CROSS HATCH WHITE
                new TestPatternModel() { Index = 14, NameKey = "O_TP_Crosshatch_White", CmdName = "Cross Hatch", ImgSource = "../../../Resources/TestPattern/Ch_White.png", Display = false, CustomFlag = false, ClickCount = 14 },
                //RED
                new TestPatternModel() { Index = 15, NameKey = "O_TP_Crosshatch_Red", CmdName = "Focus Red", ImgSource = "../../../Resources/TestPattern/Ch_Red.png", Display = false, CustomFlag = false, ClickCount = 15 },
                //GREEN
                new TestPatternModel() { Index = 16, NameKey = "O_TP_Crosshatch_Green", CmdName = "Focus Green", ImgSource = "../../../Resources/TestPattern/Ch_Green.png", Display = false, CustomFlag = false, ClickCount = 16 },
                //BLUE
                new TestPatternModel() { Index = 17, NameKey = "O_TP_Crosshatch_Blue", CmdName = "Focus Blue", ImgSource = "../../../Resources/TestPattern/Ch_Blue.png", Display = false, CustomFlag = false, ClickCount = 17 },
                //CYAN
                new TestPatternModel() { Index = 18, NameKey = "O_TP_Crosshatch_Cyan", CmdName = "Focus Cyan", ImgSource = "../../../Resources/TestPattern/Ch_Cyan.png", Display = false, CustomFlag = false, ClickCount = 18 },
                //MAGENTA
                new TestPatternModel() { Index = 19, NameKey = "O_TP_Crosshatch_Magenta", CmdName = "Focus Magenta", ImgSource = "../../../Resources/TestPattern/Ch_Magenta.png", Display = false, CustomFlag = false, ClickCount = 19 },
                //YELLOW
                new TestPatternModel() { Index = 20, NameKey = "O_TP_Crosshatch_Yellow", CmdName = "Focus Yellow", ImgSource = "../../../Resources/TestPattern/Ch_Yellow.png", Display = false, CustomFlag = false, ClickCount = 20 },
                //CIRCLE
                new TestPatternModel() { Index = 21, NameKey = "O_TP_Circle", CmdName ="CIRCLE", ImgSource = "../../../Resources/TestPattern/Circle2.png", Display = false, CustomFlag = false, ClickCount = 21 },
                //FOCUS
                new TestPatternModel() { Index = 22, NameKey = "GL_Focus", CmdName = "Focus", ImgSource = "../../../Resources/TestPattern/Focus.png", Display = false, CustomFlag = false, ClickCount = 22 },

                //CUSTOM PATTERN 1
                new TestPatternModel() { Index = 23, NameKey = "O_TP_UserImg1", CmdName = "USER TEST PATTERN 1", ImgSource = "../../../Resources/TestPattern/Custom1.png", Display = true, CustomFlag = true, ClickCount = 23 },
                //CUSTOM PATTERN 2
                new TestPatternModel() { Index = 24, NameKey = "O_TP_UserImg2", CmdName = "USER TEST PATTERN 2", ImgSource = "../../../Resources/TestPattern/Custom2.png", Display = true, CustomFlag = true, ClickCount = 24},
                //CUSTOM PATTERN 3
                new TestPatternModel() { Index = 25, NameKey = "O_TP_UserImg3", CmdName = "USER TEST PATTERN 3", ImgSource = "../../../Resources/TestPattern/Custom3.png", Display = true, CustomFlag = true, ClickCount = 25},
                //CUSTOM PATTERN 4
                new TestPatternModel() { Index = 26, NameKey = "O_TP_UserImg4", CmdName = "USER TEST PATTERN 4", ImgSource = "../../../Resources/TestPattern/Custom4.png", Display = true, CustomFlag = true, ClickCount = 26},
            };
            // Each entry gets its display Name from the language table. When the lookup returns
            // null or empty, the raw key is shown instead; for example, a missing "GL_Focus" text
            // makes the item read "GL_Focus".
            foreach (TestPatternModel model in TestPatternModelCollection)
            {
                var name = LanguageUtils.GetLanguageText(model.NameKey);
                if (string.IsNullOrEmpty(name))
                {
                    model.Name = model.NameKey;
                }
                else
                {
                    model.Name = name;
                }
            }
        }

        /// <summary>
        /// Replaces the whole collection with a shorter list and then enables or dims every entry
        /// according to the device shown in the floating window. The property is assigned a new
        /// instance rather than the old list being cleared, so the generated setter raises a change
        /// notification and bindings pick up the new collection.
        /// </summary>
        public void Reset3DSimTestPartenList()
        {
            // The 14 entries have non-contiguous Index values (0 to 7, 12, 13, 20 to 23), so an
            // entry's Index no longer matches its position. For example, "Cross Hatch" sits at
            // position 9 with Index 13. ClickCount is not set here. The CmdName values "FMP series
            // Default" and "CustomPattern 1" to "3" are the exact names that the non-3D branch of
            // SendTestPatternFmp recognises.
            TestPatternModelCollection = new ObservableCollection<TestPatternModel>()
            {
                //WHITE
                new TestPatternModel() { Index = 0, NameKey = "GL_White", CmdName = "White", ImgSource = "../../../Resources/TestPattern/White.png", Display = false, CustomFlag = false },
                //BLACK
                new TestPatternModel() { Index = 1, NameKey = "GL_Black", CmdName = "Black", ImgSource = "../../../Resources/TestPattern/Black.png", Display = false, CustomFlag = false },
                //RED
                new TestPatternModel() { Index = 2, NameKey = "GL_Red", CmdName = "Red", ImgSource = "../../../Resources/TestPattern/Red.png", Display = false, CustomFlag = false },
                //GREEN
                new TestPatternModel() { Index = 3, NameKey = "GL_Green", CmdName = "Green", ImgSource = "../../../Resources/TestPattern/Green.png", Display = false, CustomFlag = false },
                //BLUE
                new TestPatternModel() { Index = 4, NameKey = "GL_Blue", CmdName = "Blue", ImgSource = "../../../Resources/TestPattern/Blue.png", Display = false, CustomFlag = false },
                //CYAN
                new TestPatternModel() { Index = 5, NameKey = "GL_Cyan", CmdName = "Cyan", ImgSource = "../../../Resources/TestPattern/Cyan.png", Display = false, CustomFlag = false },
                //MAGENTA
                new TestPatternModel() { Index = 6, NameKey = "GL_Magenta", CmdName = "Magenta", ImgSource = "../../../Resources/TestPattern/Magenta.png", Display = false, CustomFlag = false },
                //YELLOW
                new TestPatternModel() { Index = 7, NameKey = "GL_Yellow", CmdName = "Yellow", ImgSource = "../../../Resources/TestPattern/Yellow.png", Display = false, CustomFlag = false },
                //16:9 4:3
                new TestPatternModel() { Index = 12, NameKey = "O_TP_ScreenAspectFrame", CmdName = "16:9/4:3", ImgSource = "../../../Resources/TestPattern/Aspect.png", Display = false, CustomFlag = false },
                //CROSS HATCH WHITE
                new TestPatternModel() { Index = 13, NameKey = "O_TP_Crosshatch_White", CmdName = "Cross Hatch", ImgSource = "../../../Resources/TestPattern/Ch_White.png", Display = false, CustomFlag = false },

                //S_DCtrl_TP_Default
                new TestPatternModel() { Index = 20, NameKey = "S_DCtrl_TP_Default", CmdName = "FMP series Default", ImgSource = "../../../Resources/TestPattern/Vss.png", Display = false, CustomFlag = false },
                //S_DCtrl_TP_Custom1
                new TestPatternModel() { Index = 21, NameKey = "S_DCtrl_TP_Custom1", CmdName = "CustomPattern 1", ImgSource = "../../../Resources/TestPattern/Custom1.png", Display = true, CustomFlag = true },
                //S_DCtrl_TP_Custom2
                new TestPatternModel() { Index = 22, NameKey = "S_DCtrl_TP_Custom2", CmdName = "CustomPattern 2", ImgSource = "../../../Resources/TestPattern/Custom2.png", Display = true, CustomFlag = true },
                //S_DCtrl_TP_Custom3
                new TestPatternModel() { Index = 23, NameKey = "S_DCtrl_TP_Custom3", CmdName = "CustomPattern 3", ImgSource = "../../../Resources/TestPattern/Custom3.png", Display = true, CustomFlag = true },

            };
            // The device is looked up only when the window view model resolves and has a non-empty
            // ShowDeviceId. Otherwise deviceObject stays null.
            BaseObject deviceObject = null;
            var messageObject = App.GetService<RightFloatingWindowViewModel>();
            var deviceObjectId = string.Empty;
            if (messageObject is not null)
            {
                deviceObjectId = messageObject.ShowDeviceId;
                if (!string.IsNullOrEmpty(deviceObjectId))
                {
                    deviceObject = MasterDataManager.Default.GetObject(deviceObjectId);
                }
            }

            foreach (TestPatternModel model in TestPatternModelCollection)
            {
                var name = LanguageUtils.GetLanguageText(model.NameKey);
                if (string.IsNullOrEmpty(name))
                {
                    model.Name = model.NameKey;
                }
                else
                {
                    model.Name = name;
                }

                // Only FMP outputs, projectors and LED displays enable the patterns. Any other
                // type, or a null device, leaves every entry disabled at half opacity (0.5).
                if (deviceObject is FmpOutput ||
                    deviceObject is ProjectorObject ||
                    deviceObject is LedDisplayObject)
                {
                    model.Enable = true;
                    model.Opacity = 1;
                }
                else
                {
                    model.Enable = false;
                    model.Opacity = 0.5;
                }
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// This is a plain public field, not an observable property, so setting it raises no change
        /// notification. Its value is copied into each TestPatternUpdateMessage when a pattern is
        /// selected.
        /// </summary>
        public bool Is3DSim;

        /// <summary>
        /// TestPattern
        /// </summary> 
        [ObservableProperty]
        private ObservableCollection<TestPatternModel> _testPatternModelCollection = new ObservableCollection<TestPatternModel>();

        /// <summary>
        /// List DeviceObject
        /// </summary>
        [ObservableProperty]
        private List<string> _objectIds;

        /// <summary>
        /// TestPattern
        /// </summary>
        [ObservableProperty]
        public int _selectedIndex = -1;

        /// <summary>
        /// TestPattern
        /// </summary>
        [ObservableProperty]
        private string _testPModel = string.Empty;

        /// <summary>
        /// OSD and TestPattern save value direction
        /// </summary>
        [ObservableProperty]
        private int _direction = 2;
        #endregion

        #region Selection change 
        /// <summary>
        /// Event Selection change
        /// </summary>
        [RelayCommand]
        private void PatternSelectChanged()
        {
            // -1, the initial value, means nothing is selected, and the command then does nothing.
            // Any other value is used as a position in TestPatternModelCollection and is not
            // matched against an entry's Index.
            if (SelectedIndex < 0)
            {
                return;
            }
            // The id list and command name are read before the progress dialog runs, so the send
            // loop uses these captured values. The message fields below read the collection and
            // SelectedIndex again when the action itself executes.
            List<string> deviceIdList = ObjectIds;
            var patternName = TestPatternModelCollection[SelectedIndex].CmdName;

            ProgressBarWindow.ShowDialog(() =>
            {
                // Device ids are handled in list order, and the update message is sent only after
                // the loop over all ids has finished.
                foreach (var deviceObjectId in deviceIdList)
                {
                    //Send cmd to device
                    SendTestPattern(deviceObjectId, patternName);
                }

                //send messag for 3DSim
                TestPatternUpdateMessage message = new TestPatternUpdateMessage();

                message.Is3DSim = Is3DSim;
                message.TestPatternName = patternName;
                message.TestShowNameKey = TestPatternModelCollection[SelectedIndex].NameKey;
                message.TestPatternImage = TestPatternModelCollection[SelectedIndex].ImgSource;

                // Every recipient registered on the default WeakReferenceMessenger for
                // TestPatternUpdateMessage receives the command name, the name key, the image path
                // and the Is3DSim flag.
                WeakReferenceMessenger.Default.Send(message);
            });
        }


        /// <summary>
        /// Open file manager for user to select png file and send to Projector/FMP
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        private void OpenEdit(object obj)
        {
            // The using declaration disposes the dialog when the method returns. Single selection
            // means at most one path comes back.
            using var fDialog = new System.Windows.Forms.OpenFileDialog
            {
                Multiselect = false
            };
            // The filter offers .bmp, .jpg and .png only, although the send helpers and
            // UploadTestPattern also handle a .jpeg name.
            fDialog.Filter = "Image files (*.bmp;*.jpg;*.png;)|*.bmp;*.jpg;*.png;";
            // Any exception thrown in this block, whether from the dialog or from the file check,
            // is swallowed by the empty catch, and the command ends without feedback.
            try
            {
                // Cancelling or closing the dialog ends the command with no upload. The empty
                // FileNames check is a second guard before FileName is read.
                if (fDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }
                if (fDialog.FileNames.Length == 0)
                {
                    return;
                }
                var filePath = fDialog.FileName;

                // A file that fails the shared image check is ignored, and this method shows no
                // message for it.
                if (!Utilities.Utilities.CheckSelectImageFile(filePath))
                {
                    return;
                }

                List<string> deviceIdList = ObjectIds;

                // The pattern model comes from the command parameter. A parameter that is not a
                // TestPatternModel still shows the progress dialog but uploads nothing. The
                // model's CmdName becomes the stored file name, e.g. "CustomPattern 2" plus the
                // picked file's extension.
                ProgressBarWindow.ShowDialog(() =>
                {
                    if (obj is TestPatternModel testPatternModel)
                    {
                        foreach (var deviceObjectId in deviceIdList)
                        {
                            UploadTestPattern(deviceObjectId, testPatternModel.CmdName, filePath);
                        }
                    }
                });
            }
            catch { }
        }
        #endregion

        #region Utilities
        /// <summary>
        /// Send FPM and Projector
        /// </summary>
        /// <param name="deviceObjectId"></param>
        /// <param name="patternName"></param>
        private void SendTestPattern(string deviceObjectId, string patternName)
        {
            // Routing is by runtime type. Projectors and LED displays have their own helpers, and
            // every other type, including FmpOutput, goes to the FMP helper.
            var deviceObject = MasterDataManager.Default.GetObject(deviceObjectId);
            if (deviceObject is ProjectorObject)
            {
                SendTestPatternProjector(deviceObjectId, patternName);
            }
            else if (deviceObject is LedDisplayObject)
            {
                SendTestPatternLedDisplayObject(deviceObjectId, patternName);
            }
            else
            {
                // For "Black" on an FmpOutput that has a linked projector id, the linked projector
                // gets the command first. The FMP output itself then still receives the same
                // command below.
                if (patternName == "Black")
                {
                    // need send cmd to Projector
                    if (MasterDataManager.Default.GetObject(deviceObjectId) is FmpOutput fmpOutput)
                    {
                        if (!string.IsNullOrEmpty(fmpOutput.FmpOutputProjectorId))
                        {
                            SendTestPatternProjector(fmpOutput.FmpOutputProjectorId, patternName);
                        }
                    }
                }
                SendTestPatternFmp(deviceObjectId, patternName);
            }
        }

        private void SendTestPatternLedDisplayObject(string deviceObjectId, string patternName)
        {
            // The controller is looked up by controller type and device id. When none is found, or
            // it is not an LedDisplayController, nothing is sent.
            var ledController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.LedDisplayController, deviceObjectId) as LedDisplayController;
            if (ledController is not null)
            {
                var obj = MasterDataManager.Default.GetObject(deviceObjectId);
                // String.Contains is ordinal and case-sensitive here. Names such as "CustomPattern
                // 1" take the file route, while built-in names like "Red" go to the controller
                // unchanged.
                if (patternName.Contains("Custom"))
                {
                    var folderPath = ProjectManager.GetInstance().GetObjectSpace(obj);
                    // Paths are plain concatenations of the object-space string, the pattern name
                    // and an extension, e.g. space + "CustomPattern 1" + ".png". Each extension is
                    // checked on its own: if several such files exist, the controller gets one
                    // call per file in png, jpg, jpeg, bmp order, and it gets none when no file
                    // exists.
                    var pngPath = folderPath + patternName + ".png";
                    if (File.Exists(pngPath))
                    {
                        ledController.SetTestPattern(pngPath);
                    }
                    var jpgPath = folderPath + patternName + ".jpg";
                    if (File.Exists(jpgPath))
                    {
                        ledController.SetTestPattern(jpgPath);
                    }
                    var jpegPath = folderPath + patternName + ".jpeg";
                    if (File.Exists(jpegPath))
                    {
                        ledController.SetTestPattern(jpegPath);
                    }
                    var bmpPath = folderPath + patternName + ".bmp";
                    if (File.Exists(bmpPath))
                    {
                        ledController.SetTestPattern(bmpPath);
                    }
                }
                else
                {
                    ledController.SetTestPattern(patternName);
                }
            }
        }

        private void SendTestPatternProjector(string deviceObjectId, string patternName)
        {
            // The controller may be null here, and each call uses ?. so a missing controller just
            // skips sending. The object lookup still decides between the file route and the plain
            // name.
            var projectorController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, deviceObjectId) as ProjectorController;
            var obj = MasterDataManager.Default.GetObject(deviceObjectId);
            if (obj is ProjectorObject)
            {
                if (patternName.Contains("Custom"))
                {
                    var folderPath = ProjectManager.GetInstance().GetObjectSpace(obj);
                    var pngPath = folderPath + patternName + ".png";
                    if (File.Exists(pngPath))
                    {
                        projectorController?.SetTestPattern(pngPath);
                    }
                    var jpgPath = folderPath + patternName + ".jpg";
                    if (File.Exists(jpgPath))
                    {
                        projectorController?.SetTestPattern(jpgPath);
                    }
                    var jpegPath = folderPath + patternName + ".jpeg";
                    if (File.Exists(jpegPath))
                    {
                        projectorController?.SetTestPattern(jpegPath);
                    }
                    var bmpPath = folderPath + patternName + ".bmp";
                    if (File.Exists(bmpPath))
                    {
                        projectorController?.SetTestPattern(bmpPath);
                    }
                }
                else
                {
                    projectorController?.SetTestPattern(patternName);
                }
            }
            else
            {
                // When the id does not resolve to a ProjectorObject, for instance the projector id
                // linked to an FmpOutput, the pattern name is sent unchanged, even for custom
                // names.
                projectorController?.SetTestPattern(patternName);
            }
        }

        private void SendTestPatternFmp(string deviceObjectId, string patternName)
        {
            // The controller and output index are both resolved from the output id. The index is
            // passed with every command so that the controller addresses that one output.
            var fmpController = GetFmpControllerByOutput(deviceObjectId);
            var fmpOutputIndex = GetFmpOutputIndex(deviceObjectId);
            var obj = MasterDataManager.Default.GetObject(deviceObjectId);
            // 3D objects use the same custom-file probing as projectors and LED displays. Other
            // outputs map four fixed names to SetCustomTestPattern with a numeric argument and
            // send every other name through SetTestPattern.
            if (obj.Is3DObject)
            {
                if (fmpController is not null)
                {
                    if (patternName.Contains("Custom"))
                    {
                        var folderPath = ProjectManager.GetInstance().GetObjectSpace(obj);
                        var pngPath = folderPath + patternName + ".png";
                        if (File.Exists(pngPath))
                        {
                            fmpController.SetTestPattern(pngPath, fmpOutputIndex);
                        }
                        var jpgPath = folderPath + patternName + ".jpg";
                        if (File.Exists(jpgPath))
                        {
                            fmpController.SetTestPattern(jpgPath, fmpOutputIndex);
                        }
                        var jpegPath = folderPath + patternName + ".jpeg";
                        if (File.Exists(jpegPath))
                        {
                            fmpController.SetTestPattern(jpegPath, fmpOutputIndex);
                        }
                        var bmpPath = folderPath + patternName + ".bmp";
                        if (File.Exists(bmpPath))
                        {
                            fmpController.SetTestPattern(bmpPath, fmpOutputIndex);
                        }
                    }
                    else
                    {
                        fmpController.SetTestPattern(patternName, fmpOutputIndex);
                    }
                }
            }
            else
            {
                if (fmpController is not null)
                {
                    // Exact, case-sensitive matches pick the numeric argument: "FMP series
                    // Default" gives 2, "CustomPattern 1" gives 3, "CustomPattern 2" gives 4 and
                    // "CustomPattern 3" gives 5. These names come from the reset list.
                    // Default-list names such as "USER TEST PATTERN 1" fall through to
                    // SetTestPattern.
                    if (patternName == "FMP series Default")
                    {
                        fmpController.SetCustomTestPattern(patternName, fmpOutputIndex, 2);
                    }
                    else if (patternName == "CustomPattern 1")
                    {
                        fmpController.SetCustomTestPattern(patternName, fmpOutputIndex, 3);
                    }
                    else if (patternName == "CustomPattern 2")
                    {
                        fmpController.SetCustomTestPattern(patternName, fmpOutputIndex, 4);
                    }
                    else if (patternName == "CustomPattern 3")
                    {
                        fmpController.SetCustomTestPattern(patternName, fmpOutputIndex, 5);
                    }
                    else
                    {
                        fmpController.SetTestPattern(patternName, fmpOutputIndex);
                    }
                }

            }

        }

        /// <summary>
        /// Projectors and 3D objects keep the image in their object space under the pattern name,
        /// where the send helpers find it on a later selection. Every other device type gets the
        /// raw bytes uploaded through its FMP controller at once, and no file is stored.
        /// </summary>
        private void UploadTestPattern(string deviceObjectId, string patternName, string filePath)
        {
            var deviceObject = MasterDataManager.Default.GetObject(deviceObjectId);
            if (deviceObject is ProjectorObject)
            {
                var extension = Path.GetExtension(filePath);


                var objectStoragePath = ProjectManager.GetInstance().GetObjectSpace(deviceObject);
                var destinationPath = objectStoragePath + patternName + ".bmp";
                // All four known extensions under this pattern name are deleted before the copy.
                // Afterwards the new file is the only one left under that name among .bmp, .png,
                // .jpg and .jpeg, so a later send makes a single SetTestPattern call. For example,
                // storing a .bmp for "CustomPattern 1" removes an older "CustomPattern 1.png".
                if (File.Exists(destinationPath))
                {
                    File.Delete(destinationPath);
                }
                destinationPath = objectStoragePath + patternName + ".png";
                if (File.Exists(destinationPath))
                {
                    File.Delete(destinationPath);
                }
                destinationPath = objectStoragePath + patternName + ".jpg";
                if (File.Exists(destinationPath))
                {
                    File.Delete(destinationPath);
                }
                destinationPath = objectStoragePath + patternName + ".jpeg";
                if (File.Exists(destinationPath))
                {
                    File.Delete(destinationPath);
                }

                // The copy keeps the picked file's own extension and overwrites an existing target
                // with that exact name.
                destinationPath = objectStoragePath + patternName + extension;
                File.Copy(filePath, destinationPath, true);
            }
            else if (deviceObject.Is3DObject)
            {
                // These are the same delete-then-copy steps as the projector branch, applied to 3D
                // objects, whose stored file SendTestPatternFmp later reads by the same name and
                // extensions.
                var extension = Path.GetExtension(filePath);

                var objectStoragePath = ProjectManager.GetInstance().GetObjectSpace(deviceObject);
                var destinationPath = objectStoragePath + patternName + ".bmp";
                if (File.Exists(destinationPath))
                {
                    File.Delete(destinationPath);
                }
                destinationPath = objectStoragePath + patternName + ".png";
                if (File.Exists(destinationPath))
                {
                    File.Delete(destinationPath);
                }
                destinationPath = objectStoragePath + patternName + ".jpg";
                if (File.Exists(destinationPath))
                {
                    File.Delete(destinationPath);
                }
                destinationPath = objectStoragePath + patternName + ".jpeg";
                if (File.Exists(destinationPath))
                {
                    File.Delete(destinationPath);
                }

                destinationPath = objectStoragePath + patternName + extension;
                File.Copy(filePath, destinationPath, true);
            }
            else
            {
                // When no FMP controller is found for the id, nothing is uploaded for this device.
                var fmpController = GetFmpControllerByOutput(deviceObjectId);
                var fmpOutputIndex = GetFmpOutputIndex(deviceObjectId);
                if (fmpController is not null)
                {
                    // The whole file is read into memory and wrapped as the one data item of a new
                    // CGI content object.
                    var fileByte = File.ReadAllBytes(filePath);
                    var ifCgiContent = new IIAFmpCgiContent();
                    var ifData = new IIAFmpCgiData();
                    // TEST_PATTERN1024x768 is the default type (as TestPatternPageViewModel). The type is
                    // narrowed by exact pattern name after the item is added, so any other name, such
                    // as "USER TEST PATTERN 1", is uploaded with the default type.
                    ifData.DataType = FmpCgiDataTypes.TEST_PATTERN1024x768;
                    ifData.Data = fileByte;
                    ifCgiContent.FmpCgiDataList.Add(ifData);

                    // The three names matched here are the same slot names that the non-3D branch
                    // of SendTestPatternFmp maps to arguments 3, 4 and 5. For example,
                    // "CustomPattern 3" is uploaded as the 3840x2160 type.
                    if (patternName == "CustomPattern 1")
                    {
                        ifData.DataType = FmpCgiDataTypes.TEST_PATTERN1920x1080;
                    }
                    else if (patternName == "CustomPattern 2")
                    {
                        ifData.DataType = FmpCgiDataTypes.TEST_PATTERN2048x1080;
                    }
                    else if (patternName == "CustomPattern 3")
                    {
                        ifData.DataType = FmpCgiDataTypes.TEST_PATTERN3840x2160;
                    }
                    // The output index directs the content to the single output that this id
                    // resolves to.
                    fmpController.UploadData(fmpOutputIndex, ifCgiContent);
                }
            }

        }
        #endregion
    }
}
