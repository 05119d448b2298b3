/*
 * Code-behind for a WPF page that edits the masks for one object. The page owns a view model whose
 * MaskList backs the mask_datagrid, and it drives a floating window that draws each mask under the
 * same Guid. Button handlers and messenger callbacks change a MaskModel first, then push that
 * state to the floating window, and often call the view model's UploadMask with the window's FlipX
 * and FlipY. Messenger handlers are registered in Page_Loaded and removed in Page_Unloaded, so
 * they are live only while the page is shown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using Button = Wpf.Ui.Controls.Button;
using Messager = LorviZa.ViewModels.Messager;

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// SimContentsMaskingAdjust.xaml の相互作用ロジック
    /// </summary>
    public partial class SimContentsMaskingAdjust : Page
    {
        /// <summary>
        /// Created with the page and set as DataContext before InitializeComponent, so XAML
        /// bindings resolve against it from the start.
        /// </summary>
        private SimContentsMaskingAdjustViewModel simMaskingAdjustViewModel = new SimContentsMaskingAdjustViewModel();
        /// <summary>
        /// Floating window taken from the app's service container, so the page and the view model
        /// refer to one instance.
        /// </summary>
        private SimContentsMaskingAdjustFloatingWindow maskingAdjustPanel;
        /// <summary>
        /// Current object id. AddViewModelData and changeImagebtn_Click use it as the folder name
        /// under the workspace when they copy bitmap files.
        /// </summary>
        private string _objectId = "";
        /// <summary>
        /// Set to false the first time SetObjectId finds the floating window's canvas present.
        /// </summary>
        private bool blnFirstEnter = true;

        private bool isLoad = false;

        public SimContentsMaskingAdjust()
        {
            // DataContext is assigned before InitializeComponent so bindings made while the XAML
            // loads already find the view model.
            this.DataContext = simMaskingAdjustViewModel;
            InitializeComponent();
            maskingAdjustPanel = IntegratedImageAdjust.App.GetService<SimContentsMaskingAdjustFloatingWindow>();
            _objectId = simMaskingAdjustViewModel.ObjectId;
            // Gives the view model the same window instance that this page drives, so both send
            // commands to one canvas.
            simMaskingAdjustViewModel.maskingAdjustPanel = maskingAdjustPanel;
            SetObjectId(_objectId);
        }

        /// <summary>
        /// Acts only when the master data has no object for the id or the object is 3D. For any
        /// other object, only _objectId changes.
        /// </summary>
        public void SetObjectId(string objectId)
        {
            _objectId = objectId;
            BaseObject baseObject = IIAController.Controller.MasterDataManager.Default.GetObject(objectId);
            if (baseObject == null || baseObject.Is3DObject)
            {
                // Shows a white test pattern, opens the floating window through the messenger with
                // "true", then passes the object and the selected camera to the window.
                simMaskingAdjustViewModel.SetTestPattern("White");
                WeakReferenceMessenger.Default.Send<string, string>("true", MessageToken.SimContentsMaskingAdjustFloatingWinShow);
                maskingAdjustPanel?.SetObjectId(objectId,simMaskingAdjustViewModel.SelectCameraID, true);
                if (maskingAdjustPanel?.m_Canvas != null && blnFirstEnter)
                {
                    blnFirstEnter = false;
                }
            }
        }

        /// <summary>
        /// Takes the device id shown in the right floating window as the object id. When it is
        /// empty, the object from the constructor stays in use.
        /// </summary>
        private void Page_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            RightFloatingWindowViewModel m_RightFloatingWindowViewModel = App.GetService<RightFloatingWindowViewModel>();
            string deviceId = string.Empty;
            if (m_RightFloatingWindowViewModel != null) {
                deviceId = m_RightFloatingWindowViewModel.ShowDeviceId;
                if (!string.IsNullOrEmpty(deviceId)) {
                    SetObjectId(deviceId);

                    // Restores the saved mask list. An empty result also clears the window's
                    // canvas, so shapes from the previous object are not left behind.
                    simMaskingAdjustViewModel.SetOriginalHistoryMaskList();
                    if (simMaskingAdjustViewModel.MaskList.Count == 0)
                    {
                        maskingAdjustPanel?.ClearCanvasModel();
                    }

                }
            }

            // Each registration here is paired with an Unregister in Page_Unloaded. The messenger
            // rejects a second registration of the same recipient and token, so the two lists must
            // change together.
            WeakReferenceMessenger.Default.Register<string, string>(this, Messager.MessageToken.ContentsMaskSelectedChange, (o, m) =>
            {
                MaskSelectedChange(m);
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, Messager.MessageToken.ContentsMaskReset, (o, m) =>
            {
                MaskReset();
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, Messager.MessageToken.ContentsMaskUpload, (o, m) =>
            {
                UploadMask();
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, Messager.MessageToken.ContentsMaskGradation, (o, m) =>
            {
                GradationMask(m);
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, Messager.MessageToken.ContentsMaskGradationBorder, (o, m) =>
            {
                GradationBorderMask(m);
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ContentsSaveMaskHistory, (o, m) =>
            {
                SaveMaskHistory(m);
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ContentsShowMaskHistory, (o, m) =>
            {
                ShowMaskHistory(m);
            });
            // 言語変更
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.SettingUpdateLangText, (o, m) =>
            {
                // Sets ItemsSource to null and then back after RefreshHistoryView, which makes the
                // grid rebuild its rows with the texts for the new language.
                this.mask_datagrid.ItemsSource = null;
                simMaskingAdjustViewModel.RefreshHistoryView();
                this.mask_datagrid.ItemsSource = simMaskingAdjustViewModel.MaskList;

            });

        }
        private void Page_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Removes every handler registered in Page_Loaded, then sends "false" to hide the
            // floating window.
            WeakReferenceMessenger.Default.Unregister<string, string>(this, Messager.MessageToken.ContentsMaskSelectedChange);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, Messager.MessageToken.ContentsMaskReset);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, Messager.MessageToken.ContentsMaskUpload);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, Messager.MessageToken.ContentsMaskGradation);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, Messager.MessageToken.ContentsMaskGradationBorder);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ContentsSaveMaskHistory);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ContentsShowMaskHistory);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.SettingUpdateLangText);
            WeakReferenceMessenger.Default.Send<string, string>("false", MessageToken.SimContentsMaskingAdjustFloatingWinShow);
        }

        /// <summary>
        /// Gives stacking order from list position: the top row gets the highest ZIndex. With 3
        /// masks, rows 0, 1 and 2 get 3-0+5=8, 7 and 6. Rows whose Type is 4 keep their ZIndex.
        /// Each new value is sent to the window, then the result is uploaded.
        /// </summary>
        private void SortMaskList()
        {
            for (int i = 0;i < simMaskingAdjustViewModel.MaskList.Count;i++)
            {
                if (simMaskingAdjustViewModel.MaskList[i].Type != 4)
                {
                    simMaskingAdjustViewModel.MaskList[i].ZIndex = simMaskingAdjustViewModel.MaskList.Count - i + 5;
                    maskingAdjustPanel?.ResetZindex(simMaskingAdjustViewModel.MaskList[i].Guid, simMaskingAdjustViewModel.MaskList[i].ZIndex);
                }
            }
            UploadMask();
        }

        /// <summary>
        /// If the grid already selects this row, the panel is told directly. Otherwise only the
        /// grid selection moves, and mask_datagraid_SelectedCellsChanged passes the same values to
        /// the panel.
        /// </summary>
        private void MaskSelectedChange(string guid)
        {
            var maskModel = simMaskingAdjustViewModel.MaskList.FirstOrDefault(x => x.Guid == guid);
            if (maskModel is not null)
            {
                int index = simMaskingAdjustViewModel.MaskList.IndexOf(maskModel);
                // A row that FirstOrDefault just returned should always have an index, so this
                // return is only a guard.
                if (index == -1)
                    return;
                if (mask_datagrid.SelectedIndex == index)
                {
                    maskingAdjustPanel?.SetMaskSelected(guid, maskModel.IsEnable, maskModel.IsGradation, maskModel.GradationValue, maskModel.IsInvert);
                }
                else
                    this.mask_datagrid.SelectedIndex = index;
            }
        }

        /// <summary>
        /// Removes every mask except Line entries. It walks backwards, so each RemoveAt shifts only
        /// rows that have already been visited.
        /// </summary>
        private void MaskReset()
        {
            for (int i = simMaskingAdjustViewModel.MaskList.Count - 1; i >= 0; i--)
            {
                if (simMaskingAdjustViewModel.MaskList[i].Type != (int)MaskType.Line)
                {
                    simMaskingAdjustViewModel.MaskList.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Without a floating window it logs the error and returns. The throw and catch are only a
        /// way to log it.
        /// </summary>
        private void UploadMask()
        {
            try
            {
                if (maskingAdjustPanel == null) throw new InvalidOperationException(DebugInfo.FormatMessage("maskingAdjustPanel is null"));
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            // The camera image is hidden while the view model uploads, so the upload works on the
            // panel without that image. Its earlier visibility is restored afterwards.
            var tmpVisible = maskingAdjustPanel.cameraImage.Visibility;
            maskingAdjustPanel.cameraImage.Visibility = Visibility.Hidden;
            simMaskingAdjustViewModel.UploadMask(maskingAdjustPanel, maskingAdjustPanel.m_ViewModel.FlipX, maskingAdjustPanel.m_ViewModel.FlipY);
            maskingAdjustPanel.cameraImage.Visibility = tmpVisible;
        }

        /// <summary>
        /// Applies a gradation value from the messenger to the selected row. It stores the value,
        /// redraws that mask's blend, and uploads the same way UploadMask does.
        /// </summary>
        private void GradationMask(string gradationValue)
        {
            try
            {
                if (maskingAdjustPanel == null) throw new InvalidOperationException(DebugInfo.FormatMessage("maskingAdjustPanel is null"));
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            var item = simMaskingAdjustViewModel.MaskList[this.mask_datagrid.SelectedIndex];
            // The message text is parsed as a double. Text that cannot be parsed throws here,
            // before the window is changed.
            item.GradationValue = double.Parse(gradationValue);
            maskingAdjustPanel.GradationBlend(item.Guid, item.IsGradation, item.GradationValue, item.IsInvert);

            var tmpVisible = maskingAdjustPanel.cameraImage.Visibility;
            maskingAdjustPanel.cameraImage.Visibility = Visibility.Hidden;
            simMaskingAdjustViewModel.UploadMask(maskingAdjustPanel, maskingAdjustPanel.m_ViewModel.FlipX, maskingAdjustPanel.m_ViewModel.FlipY);
            maskingAdjustPanel.cameraImage.Visibility = tmpVisible;
        }

        /// <summary>
        /// Redraws the blend of one mask found by Guid, with false as the last argument and with no
        /// upload. An unknown Guid is logged only.
        /// </summary>
        private void GradationBorderMask(string guid)
        {
            var maskModel = simMaskingAdjustViewModel.MaskList.FirstOrDefault(x => x.Guid == guid);
            if (maskModel is not null)
            {
                maskingAdjustPanel?.GradationBlend(maskModel.Guid, maskModel.IsGradation, maskModel.GradationValue, maskModel.IsInvert, false);
            }
            else
            {
                try
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("maskmodel is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }
        }

        /// <summary>
        /// Every selection puts the combo back on item 0 and closes the drop-down, so its visible
        /// entry never changes.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.addCmb.SelectedIndex = 0;
            this.addCmb.IsDropDownOpen = false;
        }

        /// <summary>
        /// Only polygon, ellipse and bitmap masks can move up, and the top row cannot. After the
        /// move, SortMaskList gives out the ZIndex values again and uploads.
        /// </summary>
        private void upBtn_Click(object sender, RoutedEventArgs e)
        {
            var index = this.mask_datagrid.SelectedIndex;
            if (index == -1 || index == 0)
                return;
            if (simMaskingAdjustViewModel.MaskList[index].Type == (int)MaskType.CustomPolygon || simMaskingAdjustViewModel.MaskList[index].Type == (int)MaskType.CustomEllipse || simMaskingAdjustViewModel.MaskList[index].Type == (int)MaskType.Bitmap)
            {
                simMaskingAdjustViewModel.MaskList.Move(index, index - 1);
                SortMaskList();
            }
        }

        private void DownBtn_Click(object sender, RoutedEventArgs e)
        {
            var index = this.mask_datagrid.SelectedIndex;
            if (index == -1 || index == simMaskingAdjustViewModel.MaskList.Count - 1)
                return;
            if (simMaskingAdjustViewModel.MaskList[index].Type == (int)MaskType.CustomPolygon || simMaskingAdjustViewModel.MaskList[index].Type == (int)MaskType.CustomEllipse || simMaskingAdjustViewModel.MaskList[index].Type == (int)MaskType.Bitmap)
            {
                // A movable mask never moves below a Line entry, so Line rows stay beneath the
                // custom masks.
                if (simMaskingAdjustViewModel.MaskList[index + 1].Type == (int)MaskType.Line)
                    return;
                simMaskingAdjustViewModel.MaskList.Move(index, index + 1);
                SortMaskList();
            }
        }

        /// <summary>
        /// Adds a bitmap mask, up to 99 list entries. A cancelled dialog does nothing, but a dialog
        /// with no result shows the read error.
        /// </summary>
        private void addBmpBtn_Click(object sender, RoutedEventArgs e)
        {
            if (simMaskingAdjustViewModel.MaskList.Count >= 99)
                return;
            var op = new Microsoft.Win32.OpenFileDialog();
            op.Filter = "Image files (*.bmp;*.dib;*.png;)|*.bmp;*.dib;*.png;";
            var result = op.ShowDialog();
            if (result.HasValue)
            {
                if (result.Value == true)
                {
                    using (FileStream fs = new FileStream(op.FileName, FileMode.Open, FileAccess.Read))
                    {
                        try
                        {
                            var image = new System.Windows.Media.Imaging.BitmapImage();
                            image.BeginInit();
                            // OnLoad reads the whole image while the stream is open, so the frozen
                            // bitmap stays valid after the using block disposes the stream.
                            image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                            image.StreamSource = fs;
                            image.EndInit();
                            image.Freeze();
                            // Only 1-bit and 8-bit images are accepted. Any other format, or a
                            // decode failure caught below, shows the same read error.
                            if (image.Format.BitsPerPixel == 1 || image.Format.BitsPerPixel == 8)
                            {
                                this.AddViewModelData(SimContentsMaskingAdjust.MaskType.Bitmap, op.FileName);
                                // AddViewModelData inserts the new model at index 0, so
                                // FirstOrDefault returns it here.
                                var newModel = simMaskingAdjustViewModel.MaskList.FirstOrDefault();
                                if (newModel is not null)
                                {
                                    maskingAdjustPanel?.AddImage(image, newModel.Guid, newModel.ZIndex);
                                }
                                else
                                {
                                    try
                                    {
                                        throw new InvalidOperationException(DebugInfo.FormatMessage("newModel is null"));
                                    }
                                    catch (InvalidOperationException ex)
                                    {
                                        LogUtils.Error(ex);
                                    }
                                }
                            }
                            else
                            {
                                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.O_ReadCustomMaskErrorCode);
                            }
                        }
                        catch (Exception)
                        {
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.O_ReadCustomMaskErrorCode);
                        }
                    }
                }
            }
            else
            {
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.O_ReadCustomMaskErrorCode);
            }
        }

        /// <summary>
        /// Adds a polygon mask, using the same 99 limit and the same new-row lookup as the bitmap
        /// case. The window receives 576 and 324 (1920*0.3 and 1080*0.3) followed by 760 and 340.
        /// </summary>
        private void addPolygonBtn_Click(object sender, RoutedEventArgs e)
        {
            if (simMaskingAdjustViewModel.MaskList.Count >= 99)
                return;

            this.AddViewModelData(SimContentsMaskingAdjust.MaskType.CustomPolygon);
            var newModel = simMaskingAdjustViewModel.MaskList.FirstOrDefault();
            if (newModel is not null)
            {
                maskingAdjustPanel?.AddPolygon(newModel.Guid, newModel.ZIndex, 1920 * 0.3, 1080 * 0.3, 760, 340);
            }
            else
            {
                try
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("newModel is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }
            this.addCmb.IsDropDownOpen = false;
        }

        /// <summary>
        /// Adds an ellipse mask with fixed arguments 800, 400, 140 and 85, then closes the add
        /// drop-down.
        /// </summary>
        private void addEllipseBtn_Click(object sender, RoutedEventArgs e)
        {
            if (simMaskingAdjustViewModel.MaskList.Count >= 99)
                return;

            this.AddViewModelData(SimContentsMaskingAdjust.MaskType.CustomEllipse);
            var newModel = simMaskingAdjustViewModel.MaskList.FirstOrDefault();
            if (newModel is not null)
            {
                maskingAdjustPanel?.AddEllipse(newModel.Guid, newModel.ZIndex, 800, 400, 140, 85);
            }
            else
            {
                try
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("newModel is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }
            this.addCmb.IsDropDownOpen = false;
        }
        /// <summary>
        /// Builds a new MaskModel and inserts it as the top row. CountIndex numbering is shared by
        /// every non-bitmap mask when a polygon or ellipse is added; bitmaps are numbered only
        /// among bitmaps.
        /// </summary>
        private void AddViewModelData(MaskType maskType, string filePath = "")
        {
            var type = (int)maskType;
            int idx = 1;
            List<MaskingAdjustViewModel.MaskModel> existCountIndex;
            if (maskType == MaskType.CustomPolygon || maskType == MaskType.CustomEllipse)
            {
                existCountIndex = simMaskingAdjustViewModel.MaskList.Where(x => x.Type != (int)MaskType.Bitmap).ToList();
            }
            else
            {
                existCountIndex = simMaskingAdjustViewModel.MaskList.Where(x => x.Type == type).ToList();
            }
            var index = 0;
            if (existCountIndex.Count > 0)
            {
                // The next number is the highest CountIndex plus one: with 1, 2 and 5 in use, the
                // new mask gets 6. Once the highest reaches 99, the lowest free number from 1 to
                // 99 is used, such as 4 when 1 to 3 are taken.
                index = existCountIndex.Max(x=>x.CountIndex);
            }
            if (index >= 99)
            {
                for (int i = 1; i < 100; i++)
                {
                    if (!ExistIndex(i, existCountIndex))
                    {
                        // If every number from 1 to 99 is taken, idx keeps its initial 1.
                        idx = i;
                        break;
                    }
                }
            }
            else
            {
                idx = index + 1;
            }

            var model = new MaskingAdjustViewModel.MaskModel();

            model.Type = type;
            model.IsInvert = false;
            model.IsEnable = true;
            model.CountIndex = idx;
            if (simMaskingAdjustViewModel.MaskList.Count > 0)
            {
                // The new mask gets a ZIndex one above the current highest, or 1 in an empty list,
                // so it draws above all others until SortMaskList runs.
                model.ZIndex = simMaskingAdjustViewModel.MaskList.Max(c=>c.ZIndex) + 1;
            }
            else
            {
                model.ZIndex = 1;
            }
            model.Guid = System.Guid.NewGuid().ToString();
            if (maskType == MaskType.Bitmap)
            {
                // The source file is copied into the object's workspace folder under its own file
                // name, and overwrite is on. Two sources with the same name therefore end up in
                // one file.
                var pattenFile = Path.Combine($"{ProjectManager.GetInstance().GetWorkspace()}\\{_objectId}", Path.GetFileName(filePath));
                File.Copy(filePath, pattenFile, true);
                model.Filepath = pattenFile;
            }
            simMaskingAdjustViewModel.MaskList.Insert(0, model);
            // MaskListCount is updated by hand after each insert, just as delete_btn_Click does
            // after each removal.
            simMaskingAdjustViewModel.MaskListCount = simMaskingAdjustViewModel.MaskList.Count;
        }

        /// <summary>
        /// Linear search over the given models for a CountIndex. Used only when AddViewModelData
        /// looks for a free number.
        /// </summary>
        private bool ExistIndex(int index, List<MaskingAdjustViewModel.MaskModel> maskModels)
        {
            foreach (var item in maskModels)
            {
                if (item.CountIndex == index)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Does two jobs: for a bitmap row it swaps the image, and for any other row it toggles
        /// gradation.
        /// </summary>
        private void changeImagebtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is not PathButton)
                return;
            var item = simMaskingAdjustViewModel.MaskList[this.mask_datagrid.SelectedIndex];
            if (item.Type == (int)MaskType.Bitmap)
            {
                var op = new Microsoft.Win32.OpenFileDialog();
                op.Filter = "Image files (*.bmp;*.dib;*.png;)|*.bmp;*.dib;*.png;";
                var result = op.ShowDialog();
                if (result.HasValue)
                {
                    if (result.Value == true)
                    {
                        using (FileStream fs = new FileStream(op.FileName, FileMode.Open, FileAccess.Read))
                        {
                            try
                            {
                                var image = new System.Windows.Media.Imaging.BitmapImage();
                                image.BeginInit();
                                image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                                image.StreamSource = fs;
                                image.EndInit();
                                image.Freeze();
                                if (image.Format.BitsPerPixel == 1 || image.Format.BitsPerPixel == 8)
                                {
                                    // The replacement image is copied into the object's workspace
                                    // folder, the model's path is changed, and the window redraws
                                    // the mask with the current invert state.
                                    var pattenFile = Path.Combine($"{ProjectManager.GetInstance().GetWorkspace()}\\{_objectId}", Path.GetFileName(op.FileName));
                                    File.Copy(op.FileName, pattenFile, true);
                                    item.Filepath = pattenFile;
                                    maskingAdjustPanel?.ChangeImagePath(item.Guid,image,item.IsInvert);
                                }
                                else
                                {
                                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.O_ReadCustomMaskErrorCode);
                                }
                            }
                            catch (Exception)
                            {
                                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.O_ReadCustomMaskErrorCode);
                            }
                        }
                    }
                }
                else
                {
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.O_ReadCustomMaskErrorCode);
                }
            }
            else
            {
                // IsGradation changes even when the mask is disabled, but the blend, the anchor
                // display and the upload are applied only for enabled masks.
                item.IsGradation = !item.IsGradation;
                if (item.IsEnable)
                {
                    if (maskingAdjustPanel != null)
                    {
                        maskingAdjustPanel.GradationBlend(item.Guid, item.IsGradation, item.GradationValue, item.IsInvert);
                        maskingAdjustPanel.SetAnchorPointSelect(item.IsGradation);
                        simMaskingAdjustViewModel.UploadMask(maskingAdjustPanel, maskingAdjustPanel.m_ViewModel.FlipX, maskingAdjustPanel.m_ViewModel.FlipY);
                    }
                    else
                    {
                        try
                        {
                            throw new InvalidOperationException(DebugInfo.FormatMessage("maskingAdjustPanel is null"));
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends the selected row's enable, gradation and invert state to the window, so the canvas
        /// highlights the same mask as the grid.
        /// </summary>
        private void mask_datagraid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            if (this.mask_datagrid.SelectedIndex != -1)
            {
                var model = simMaskingAdjustViewModel.MaskList[this.mask_datagrid.SelectedIndex];
                var guid = model.Guid;
                maskingAdjustPanel?.SetMaskSelected(guid, model.IsEnable, model.IsGradation, model.GradationValue, model.IsInvert);
            }
        }

        /// <summary>
        /// Passes the model's current IsEnable to the window for the selected row.
        /// </summary>
        private void isEnable_chk_Click(object sender, RoutedEventArgs e)
        {
            if (this.mask_datagrid.SelectedIndex != -1)
            {
                var model = simMaskingAdjustViewModel.MaskList[this.mask_datagrid.SelectedIndex];
                var guid = model.Guid;
                maskingAdjustPanel?.SetMaskEnable(guid, model.IsEnable);
            }
        }

        private void invert_btn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is not PathButton)
                return;
            // Flips IsInvert on the model first. The window then gets the new value together with
            // the gradation settings it needs to redraw.
            simMaskingAdjustViewModel.MaskList[this.mask_datagrid.SelectedIndex].IsInvert = !simMaskingAdjustViewModel.MaskList[this.mask_datagrid.SelectedIndex].IsInvert;
            var model = simMaskingAdjustViewModel.MaskList[this.mask_datagrid.SelectedIndex];
            var guid = model.Guid;
            maskingAdjustPanel?.SetMaskInvert(guid, model.IsInvert, model.IsGradation, model.GradationValue);
        }

        private void delete_btn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is PathButton && mask_datagrid.SelectedIndex != -1)
            {
                // The removal index is saved so the selection stays at the same position. After
                // the last row is deleted it moves to the new last row; in an empty list it
                // becomes -1.
                var tempIndex = this.mask_datagrid.SelectedIndex;
                var guid = simMaskingAdjustViewModel.MaskList[this.mask_datagrid.SelectedIndex].Guid;
                // The shape is removed from the window while its Guid can still be read from the
                // list.
                maskingAdjustPanel?.RemoveUIElement(guid);
                simMaskingAdjustViewModel.MaskList.RemoveAt(this.mask_datagrid.SelectedIndex);
                if (tempIndex > simMaskingAdjustViewModel.MaskList.Count-1)
                {
                    tempIndex = simMaskingAdjustViewModel.MaskList.Count - 1;
                }
                mask_datagrid.SelectedIndex = tempIndex;
                simMaskingAdjustViewModel.MaskListCount = simMaskingAdjustViewModel.MaskList.Count;
            }
        }

        /// <summary>
        /// Enables every mask, passing false as the third argument, and then sends the selected row
        /// again so the window shows it as selected. SetMaskEnable then updates the view model.
        /// </summary>
        private void allEnable_tgSwitch_Checked(object sender, RoutedEventArgs e)
        {
            foreach (var item in simMaskingAdjustViewModel.MaskList)
            {
                item.IsEnable = true;
                maskingAdjustPanel?.SetMaskEnable(item.Guid, item.IsEnable, false);
            }
            if (mask_datagrid != null && this.mask_datagrid.SelectedIndex != -1)
            {
                MaskSelectedChange(simMaskingAdjustViewModel.MaskList[this.mask_datagrid.SelectedIndex].Guid);
            }
            simMaskingAdjustViewModel.SetMaskEnable();
        }

        /// <summary>
        /// Disables every mask the same way. The selection is not sent again here.
        /// </summary>
        private void allEnable_tgSwitch_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (var item in simMaskingAdjustViewModel.MaskList)
            {
                item.IsEnable = false;
                maskingAdjustPanel?.SetMaskEnable(item.Guid, item.IsEnable,false);
            }
            simMaskingAdjustViewModel.SetMaskEnable();
        }

        /// <summary>
        /// Shows the camera image for the camera selected in the view model.
        /// </summary>
        private void shotButton_Click(object sender, RoutedEventArgs e)
        {
            maskingAdjustPanel?.ShowCameraImage(simMaskingAdjustViewModel.SelectCameraID);
        }
        private enum MaskType
        {
            Line,
            CustomPolygon,
            CustomEllipse,
            Bitmap,
        }

        /// <summary>
        /// The save is queued on the dispatcher instead of running inside the messenger callback.
        /// The history index arrives as text and is parsed with int.Parse.
        /// </summary>
        private void SaveMaskHistory(string historyIndex)
        {
            Dispatcher.BeginInvoke(() =>
            {
                simMaskingAdjustViewModel.SaveMaskHistory(int.Parse(historyIndex));
            });
        }

        /// <summary>
        /// Tells the window to show the mask saved at the parsed history index. It runs right away,
        /// unlike SaveMaskHistory.
        /// </summary>
        private void ShowMaskHistory(string historyIndex)
        {
            maskingAdjustPanel?.ShowHistoryMask(int.Parse(historyIndex));
        }
    }
}
