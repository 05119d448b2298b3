/*
 * Manages a page's list of masks (lines, custom polygons, custom ellipses and bitmaps) held in the
 * view model's MaskList, and mirrors every change onto one ContentsMaskingAdjustPanel that the
 * view model also holds. Rows and panel elements are matched by each entry's Guid string. New
 * entries go in at index 0 and get the highest ZIndex, and reordering rewrites ZIndex from list
 * position. Page_Loaded registers messenger handlers that Page_Unloaded must remove. Several
 * handlers then push the panel's drawing out through Utilities.UploadMask, hiding the camera image
 * while they do.
 */
using IIAController.Controller;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.IO;
using System.Windows.Media.Imaging;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels.Contents;
using System.Windows.Documents;
using static LorviZa.Controls.CubicBezierPolygon;

namespace LorviZa.Views.Pages.Contents
{
    /// <summary>
    /// ContentsMaskingAdjust.xaml 的互動邏輯
    /// </summary>
    public partial class ContentsMaskingAdjust : Page
    {
        /// <summary>
        /// Holds the id of the current object. The constructor takes it from the view model and
        /// SetObjectId replaces it; bitmap files are copied into a workspace subfolder named by it.
        /// </summary>
        private string _objectId = "";
        /// <summary>
        /// Created once in the constructor and handed to the view model, so the page and the view
        /// model work on the same panel.
        /// </summary>
        private ContentsMaskingAdjustPanel maskingAdjustPanel;
        /// <summary>
        /// Built at field initialization so it already exists when the constructor assigns
        /// DataContext.
        /// </summary>
        private ContentsMaskingAdjustViewModel maskingAdjustViewModel = new ContentsMaskingAdjustViewModel();

        /// <summary>
        /// DataGrid Selected Index change first enter flag.
        /// </summary>
        private bool blnFirstEnter = true;

        private bool isLoad = false;

        /// <summary>
        /// 構造函式
        /// </summary>
        public ContentsMaskingAdjust()
        {
            // DataContext is set before InitializeComponent, so bindings in the XAML find this
            // view model as soon as they are created.
            DataContext = maskingAdjustViewModel;
            InitializeComponent();

            // The panel is assigned only after InitializeComponent, so handlers that fire during
            // XAML loading can still see it as null.
            maskingAdjustPanel = new ContentsMaskingAdjustPanel(AddShapeUIType.MaskingPage);

            _objectId = maskingAdjustViewModel.ObjectId;

            // From here on the view model reaches the same panel instance the page uses.
            maskingAdjustViewModel.maskingAdjustPanel = maskingAdjustPanel;

            SetObjectId(_objectId);
        }

        /// <summary>
        /// Stores the id first, so even a 3D object updates _objectId before the early return. For
        /// other objects, and for ids the manager does not find, the panel is shown on the
        /// GeomtryPage service and loaded for the selected camera.
        /// </summary>
        public void SetObjectId(string objectId)
        {
            _objectId = objectId;
            BaseObject obj = MasterDataManager.Default.GetObject(objectId);
            // A null lookup does not stop the method, so the panel is still shown for an id that
            // is not found.
            if (obj != null && obj.Is3DObject)
            {
                return;
            }

            GeomtryPage geomtryPage = App.GetService<GeomtryPage>();
            if (geomtryPage != null)
            {
                geomtryPage.ShowPanel(maskingAdjustPanel);
                maskingAdjustPanel.SetObjectId(objectId, maskingAdjustViewModel.SelectCameraID,true);

                // The first call that finds the panel's canvas clears blnFirstEnter, and the
                // branch does nothing more.
                if (maskingAdjustPanel.m_Canvas != null && blnFirstEnter)
                {
                    blnFirstEnter = false;
               
                }

            }
           
        }
        /// <summary>
        /// The order matters: camera settings are read first, so SelectCameraID is current when
        /// SetObjectId passes it to the panel. The history baseline is then taken only when a
        /// device id is showing.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            maskingAdjustViewModel.GetCameraSettingFromPre();

            // 右側にあるフローティングウィンドウのviewmodelを取得
            RightFloatingWindowViewModel rightFloatingWindowViewModel = App.GetService<RightFloatingWindowViewModel>();
            string strDeviceID = string.Empty;
            if (rightFloatingWindowViewModel != null)
            {
                strDeviceID = rightFloatingWindowViewModel.ShowDeviceId;
                if (!string.IsNullOrEmpty(strDeviceID))
                {
                    SetObjectId(strDeviceID);
                    maskingAdjustViewModel.SetOriginalHistoryMaskList();
                }
            }

            // Each load registers this page for eight tokens. This messenger throws if the same
            // recipient registers twice for a token, so every load must be matched by
            // Page_Unloaded.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ContentsMaskSelectedChange,
                (o, m) => { MaskSelectedChange(m); });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ContentsMaskReset,
                (o, m) => { MaskReset(); });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ContentsMaskUpload,
                (o, m) => { UploadMask(); });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ContentsMaskGradation,
                (o, m) => { GradationMask(m); });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ContentsMaskGradationBorder,
               (o, m) => { GradationBorderMask(m); });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ContentsSaveMaskHistory,
              (o, m) => { SaveMaskHistory(m); });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ContentsShowMaskHistory,
              (o, m) => { ShowMaskHistory(m); });

            // After a language change, clearing ItemsSource and setting it again makes the grid
            // rebuild its rows from MaskList, so text bound in them is read again.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.SettingUpdateLangText, (o, m) =>
            {
                this.mask_datagrid.ItemsSource = null;
                this.mask_datagrid.ItemsSource = maskingAdjustViewModel.MaskList;
            });
        }

        /// <summary>
        /// Removes exactly the tokens registered in Page_Loaded, which lets the next load register
        /// them again without throwing.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ContentsMaskSelectedChange);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ContentsMaskReset);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ContentsMaskUpload);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ContentsMaskGradation);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ContentsMaskGradationBorder);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ContentsSaveMaskHistory);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ContentsShowMaskHistory);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.SettingUpdateLangText);
        }

        /// <summary>
        /// Renumbers ZIndex from list position so the top row is drawn highest: ZIndex = Count - i
        /// + 5. With three entries, rows 0, 1 and 2 get 8, 7 and 6. Entries whose Type is 4 are
        /// skipped and keep their ZIndex. Each new value goes to the panel by Guid, and the mask is
        /// uploaded once at the end.
        /// </summary>
        private void SortMaskList()
        {
            for (int i = 0; i < maskingAdjustViewModel.MaskList.Count; i++)
            {
                if (maskingAdjustViewModel.MaskList[i].Type == 4)
                {
                    continue;
                }
                maskingAdjustViewModel.MaskList[i].ZIndex = maskingAdjustViewModel.MaskList.Count - i + 5;
                maskingAdjustPanel.ResetZindex(maskingAdjustViewModel.MaskList[i].Guid, maskingAdjustViewModel.MaskList[i].ZIndex);
            }
            UploadMask();
        }

        /// <summary>
        /// If the grid already shows that row, the panel is updated directly, because selecting the
        /// same index again changes nothing. Otherwise only SelectedIndex is set, and the panel
        /// update is left to the grid's selection change (see mask_datagraid_SelectedCellsChanged).
        /// </summary>
        private void MaskSelectedChange(string guid)
        {
            var selectModel = maskingAdjustViewModel.MaskList.FirstOrDefault(x => x.Guid == guid);
            if (selectModel == null)
            {
                return;
            }
            int selectIndex = maskingAdjustViewModel.MaskList.IndexOf(selectModel);

            if (selectIndex == -1)
            {
                return;
            }

            if (mask_datagrid.SelectedIndex == selectIndex)
            {
                maskingAdjustPanel.SetMaskSelected(guid, selectModel.IsEnable, selectModel.IsGradation, selectModel.GradationValue, selectModel.IsInvert);
            }
            else
            {
                mask_datagrid.SelectedIndex = selectIndex;
            }
        }

        /// <summary>
        /// Walks backward so that RemoveAt does not shift rows not yet visited. Every entry except
        /// Line-type entries is removed, and only from MaskList; the panel is not called here.
        /// </summary>
        private void MaskReset()
        {
            for (int i = maskingAdjustViewModel.MaskList.Count - 1; i >= 0; i--)
            {
                if (maskingAdjustViewModel.MaskList[i].Type != (int)MaskType.Line)
                {
                    maskingAdjustViewModel.MaskList.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Saves the camera image's visibility and hides it while the panel is uploaded, then
        /// restores the saved value rather than forcing it to Visible.
        /// </summary>
        private void UploadMask()
        {
            var visibility = maskingAdjustPanel.cameraImage.Visibility;
            maskingAdjustPanel.cameraImage.Visibility = Visibility.Hidden;

            Utilities.Utilities.UploadMask(maskingAdjustPanel, maskingAdjustPanel.m_ViewModel.FlipX, maskingAdjustPanel.m_ViewModel.FlipY, maskingAdjustViewModel.m_borderThickness, maskingAdjustViewModel.m_BorderColorBrush, maskingAdjustViewModel.SelectCameraID, maskingAdjustViewModel.ObjectId, AddShapeUIType.MaskingPage, false);

            maskingAdjustPanel.cameraImage.Visibility = visibility;
        }

        /// <summary>
        /// Works on the selected row, so a SelectedIndex of -1 makes the indexer throw. The value
        /// is parsed with double.Parse under the current culture and throws on text that is not a
        /// number. It is applied with the last flag true, then uploaded the same way UploadMask
        /// does.
        /// </summary>
        private void GradationMask(string gradationValue)
        {
            var maskmodel = maskingAdjustViewModel.MaskList[mask_datagrid.SelectedIndex];
            maskmodel.GradationValue = double.Parse(gradationValue);
            maskingAdjustPanel.GradationBlend(maskmodel.Guid, maskmodel.IsGradation, maskmodel.GradationValue, maskmodel.IsInvert, true);
            var visibility = maskingAdjustPanel.cameraImage.Visibility;
            maskingAdjustPanel.cameraImage.Visibility = Visibility.Hidden;

            Utilities.Utilities.UploadMask(maskingAdjustPanel, maskingAdjustPanel.m_ViewModel.FlipX, maskingAdjustPanel.m_ViewModel.FlipY, maskingAdjustViewModel.m_borderThickness, maskingAdjustViewModel.m_BorderColorBrush, maskingAdjustViewModel.SelectCameraID, maskingAdjustViewModel.ObjectId, AddShapeUIType.MaskingPage, false);
            maskingAdjustPanel.cameraImage.Visibility = visibility;
        }

        /// <summary>
        /// Reapplies the stored gradation with the last flag false and uploads nothing. An unknown
        /// guid is not thrown to the caller: the exception is thrown and caught at once so that it
        /// can be logged with DebugInfo's location.
        /// </summary>
        private void GradationBorderMask(string guid)
        {
            var maskmodel = maskingAdjustViewModel.MaskList.FirstOrDefault(x => x.Guid == guid);
            if (maskmodel != null)
            {
                maskingAdjustPanel.GradationBlend(maskmodel.Guid, maskmodel.IsGradation, maskmodel.GradationValue, maskmodel.IsInvert, false);
            }
            else
            {
                try
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("maskmodel is null"));
                }
                catch (InvalidOperationException e)
                {
                    LogUtils.Error(e);
                }
            }            
        }

        /// <summary>
        /// Whatever item is picked, the combo box goes back to index 0 and closes. Setting index 0
        /// here raises this handler again, but a second set to the same index changes nothing, so
        /// it stops there.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            addCmb.SelectedIndex = 0;
            addCmb.IsDropDownOpen = false;
        } // end of ComboBox_SelectionChanged()

        /// <summary>
        /// Does nothing when no row is selected or the top row is selected. Only custom polygon,
        /// custom ellipse and bitmap rows move; after the move, SortMaskList renumbers ZIndex and
        /// uploads.
        /// </summary>
        private void upBtn_Click(object sender, RoutedEventArgs e)
        {
            int index = mask_datagrid.SelectedIndex;
            if (index == -1 || index == 0)
            {
                return;
            }

            if (maskingAdjustViewModel.MaskList[index].Type == (int)MaskType.CustomPolygon ||
                maskingAdjustViewModel.MaskList[index].Type == (int)MaskType.CustomEllipse ||
                maskingAdjustViewModel.MaskList[index].Type == (int)MaskType.Bitmap)
            {
                maskingAdjustViewModel.MaskList.Move(index, index - 1);

                SortMaskList();
            }
            
        }

        /// <summary>
        /// Does nothing when no row is selected or the last row is selected, and only the same
        /// three types move. A row directly above a Line entry stays put; for example, in [Polygon,
        /// Line], selecting row 0 returns without a change.
        /// </summary>
        private void DownBtn_Click(object sender, RoutedEventArgs e)
        {
            int index = mask_datagrid.SelectedIndex;
            if (index == -1 || index == maskingAdjustViewModel.MaskList.Count - 1)
            {
                return;
            }

            if (maskingAdjustViewModel.MaskList[index].Type == (int)MaskType.CustomPolygon ||
                maskingAdjustViewModel.MaskList[index].Type == (int)MaskType.CustomEllipse ||
                maskingAdjustViewModel.MaskList[index].Type == (int)MaskType.Bitmap)
            {
                if (maskingAdjustViewModel.MaskList[index + 1].Type == (int)MaskType.Line)
                {
                    return;
                }

                maskingAdjustViewModel.MaskList.Move(index, index + 1);

                SortMaskList();
            }
        }

        /// <summary>
        /// The integer values match MaskModel.Type, which stores the type as an int and is compared
        /// through casts throughout this class.
        /// </summary>
        private enum MaskType
        {
            Line = 0,
            CustomPolygon = 1,
            CustomEllipse = 2,
            Bitmap = 3
        }

        /// <summary>
        /// Adds nothing once the list holds 99 entries. A cancelled dialog returns quietly, while a
        /// null dialog result shows the read error. Only images with 1 or 8 bits per pixel are
        /// accepted. OnLoad reads the whole image before the stream is disposed, and Freeze lets
        /// the frozen image be shared. Because the try block also covers AddViewModelData, a failed
        /// file copy shows the same read error.
        /// </summary>
        private void addBmpBtn_Click(object sender, RoutedEventArgs e)
        {
            if (maskingAdjustViewModel.MaskList.Count >= 99)
            {
                return;
            }
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Image files (*.bmp;*.dib;*.png;)|*.bmp;*.dib;*.png;";
            var showDialogResult = openFileDialog.ShowDialog();
            if (showDialogResult != null)
            {
                if (showDialogResult.Value == true)
                {
                    using (FileStream fs = new FileStream(openFileDialog.FileName, FileMode.Open, FileAccess.Read))
                    {
                        try
                        {
                            BitmapImage image = new BitmapImage();
                            image.BeginInit();
                            image.CacheOption = BitmapCacheOption.OnLoad;
                            image.StreamSource = fs;
                            image.EndInit();
                            image.Freeze();

                            if (image.Format.BitsPerPixel == 1 || image.Format.BitsPerPixel == 8)
                            {
                                AddViewModelData(MaskType.Bitmap, openFileDialog.FileName);
                                // AddViewModelData inserts at index 0, so the first entry is the
                                // one just created.
                                var newModel = maskingAdjustViewModel.MaskList.FirstOrDefault();
                                if (newModel != null)
                                {
                                    maskingAdjustPanel.AddImage(image, newModel.Guid, newModel.ZIndex);
                                }
                                else
                                {
                                    try
                                    {
                                        DebugInfo.GetLocation();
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

                            return;
                        }
                        catch (Exception)
                        {
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.O_ReadCustomMaskErrorCode);
                            return;
                        }
                    }
                }
                else
                {
                    return;
                }

            }
            else
            {
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.O_ReadCustomMaskErrorCode);
            }
        }

        /// <summary>
        /// Uses the same 99-entry limit, and the new entry is again found at index 0. The four
        /// numbers are passed to the panel unchanged. The drop-down is closed because the button is
        /// reached from addCmb.
        /// </summary>
        private void addPolygonBtn_Click(object sender, RoutedEventArgs e)
        {
            if (maskingAdjustViewModel.MaskList.Count >= 99)
            {
                return;
            }
            AddViewModelData(MaskType.CustomPolygon);
            var newModel = maskingAdjustViewModel.MaskList.FirstOrDefault();
            if (newModel != null)
            {
                maskingAdjustPanel.AddPolygon(newModel.Guid, newModel.ZIndex, AddShapeUIType.MaskingPage, 576d, 324d, 760d, 340d);
            }
            else
            {
                try
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("newModel is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }
            addCmb.IsDropDownOpen = false;
        }

        /// <summary>
        /// Follows the same steps as the polygon button, creating an ellipse element on the panel
        /// from the four fixed values.
        /// </summary>
        private void addEllipseBtn_Click(object sender, RoutedEventArgs e)
        {
            if (maskingAdjustViewModel.MaskList.Count >= 99)
            {
                return;
            }
            AddViewModelData(MaskType.CustomEllipse);
            var newModel = maskingAdjustViewModel.MaskList.FirstOrDefault();
            if (newModel != null)
            {
                maskingAdjustPanel.AddEllipse(newModel.Guid, newModel.ZIndex, 800d, 400d, 140d, 85d);
            }
            else
            {
                try
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("newModel is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }
            addCmb.IsDropDownOpen = false;
        }


        /// <summary>
        /// Picks a display number (CountIndex). Polygons and ellipses share their numbering with
        /// every entry that is not a bitmap, Line entries included; bitmaps number only among
        /// bitmaps. Below 99 the next number is max + 1, so indexes 1, 2 and 5 give 6. Once the max
        /// reaches 99, the lowest free number from 1 to 99 is used, so 1 to 3 taken gives 4. If
        /// none is free, countIndex stays 1.
        /// </summary>
        private void AddViewModelData(MaskType maskType, string filePath = "")
        {
            int mastType = (int)maskType;

            int countIndex = 1;


            List<MaskingAdjustViewModel.MaskModel> tempModel;
            if (maskType == MaskType.CustomPolygon || maskType == MaskType.CustomEllipse)
            {
                tempModel = maskingAdjustViewModel.MaskList.Where(x => x.Type != (int)MaskType.Bitmap).ToList();
            }
            else
            {
                tempModel = maskingAdjustViewModel.MaskList.Where(x => x.Type == mastType).ToList();
            }
            int maxIndex = 0;
            if (tempModel.Count > 0)
            {
                maxIndex = tempModel.Max(x => x.CountIndex);
            }

            if (maxIndex >= 99)
            {
                for (int i = 1; i < 100; i++)
                {
                    if (!ExistIndex(i, tempModel))
                    {
                        countIndex = i;
                        break;
                    }
                }
            }
            else
            {
                countIndex = maxIndex + 1;
            }

            MaskingAdjustViewModel.MaskModel newModel = new MaskingAdjustViewModel.MaskModel();
            newModel.Type = mastType;
            newModel.IsInvert = false;
            newModel.IsEnable = true;
            newModel.CountIndex = countIndex;
            // ZIndex is one above the current maximum, or 1 in an empty list, so the new entry is
            // drawn above every existing one.
            if (maskingAdjustViewModel.MaskList.Count > 0)
            {
                newModel.ZIndex = maskingAdjustViewModel.MaskList.Max(c => c.ZIndex) + 1;
            }
            else
            {
                newModel.ZIndex = 1;
            }
            newModel.Guid = Guid.NewGuid().ToString();
            if (maskType == MaskType.Bitmap)
            {
                // The copy goes to the workspace folder plus \objectId and keeps only the file
                // name. A file with the same name picked from another folder therefore overwrites
                // the earlier copy, because overwrite is true.
                var filename = System.IO.Path.Combine($"{ProjectManager.GetInstance().GetWorkspace()}\\{_objectId}", System.IO.Path.GetFileName(filePath));
                File.Copy(filePath, filename, true);
                newModel.Filepath = filename;
            }
            // Inserting at index 0 puts the new entry in the top row, which callers rely on.
            // MaskListCount is updated by hand because it is a separate property from the list.
            maskingAdjustViewModel.MaskList.Insert(0, newModel);
            maskingAdjustViewModel.MaskListCount = maskingAdjustViewModel.MaskList.Count;
        }

        /// <summary>
        /// A linear scan that reports whether any model in the list already uses the given
        /// CountIndex.
        /// </summary>
        private bool ExistIndex(int index, List<MaskingAdjustViewModel.MaskModel> maskModels)
        {
            foreach (var mastModel in maskModels)
            {
                if (mastModel.CountIndex == index)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Works on the selected row, so a SelectedIndex of -1 makes the indexer throw. For bitmap
        /// rows it replaces the image with the same 1-bit or 8-bit check, copies the file into the
        /// workspace and swaps it on the panel, keeping the current invert state. For other rows it
        /// flips IsGradation. Only enabled rows then have the blend reapplied, the anchor selection
        /// set and the mask uploaded; disabled rows only have the flag flipped.
        /// </summary>
        private void changeImagebtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is PathButton)
            {
                PathButton button = sender as PathButton;
                MaskingAdjustViewModel.MaskModel maskModel = maskingAdjustViewModel.MaskList[mask_datagrid.SelectedIndex];
                if (maskModel.Type == (int)MaskType.Bitmap)
                {
                    OpenFileDialog openFileDialog = new OpenFileDialog();
                    openFileDialog.Filter = "Image files (*.bmp;*.dib;*.png;)|*.bmp;*.dib;*.png;";
                    var showDialogResult = openFileDialog.ShowDialog();
                    if (showDialogResult != null)
                    {
                        if (showDialogResult.Value == true)
                        {
                            using (FileStream fs = new FileStream(openFileDialog.FileName, FileMode.Open, FileAccess.Read))
                            {
                                try
                                {
                                    BitmapImage image = new BitmapImage();
                                    image.BeginInit();
                                    image.CacheOption = BitmapCacheOption.OnLoad;
                                    image.StreamSource = fs;
                                    image.EndInit();
                                    image.Freeze();

                                    if (image.Format.BitsPerPixel == 1 || image.Format.BitsPerPixel == 8)
                                    {
                                        var filename = System.IO.Path.Combine($"{ProjectManager.GetInstance().GetWorkspace()}\\{_objectId}", System.IO.Path.GetFileName(openFileDialog.FileName));
                                        File.Copy(openFileDialog.FileName, filename, true);
                                        maskModel.Filepath = filename;
                                        maskingAdjustPanel.ChangeImagePath(maskModel.Guid, image, maskModel.IsInvert);
                                    }
                                    else
                                    {
                                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.O_ReadCustomMaskErrorCode);
                                    }

                                    return;
                                }
                                catch (Exception)
                                {
                                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.O_ReadCustomMaskErrorCode);
                                    return;
                                }
                            }
                        }
                        else
                        {
                            return;
                        }

                    }
                    else
                    {
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.O_ReadCustomMaskErrorCode);
                        return;
                    }
                }
                else
                {
                    maskModel.IsGradation = !maskModel.IsGradation;
                    if (maskModel.IsEnable)
                    {
                        maskingAdjustPanel.GradationBlend(maskModel.Guid, maskModel.IsGradation, maskModel.GradationValue, maskModel.IsInvert, true);
                        maskingAdjustPanel.SetAnchorPointSelect(maskModel.IsGradation);
                        Utilities.Utilities.UploadMask(maskingAdjustPanel, maskingAdjustPanel.m_ViewModel.FlipX, maskingAdjustPanel.m_ViewModel.FlipY, maskingAdjustViewModel.m_borderThickness, maskingAdjustViewModel.m_BorderColorBrush, maskingAdjustViewModel.SelectCameraID, maskingAdjustViewModel.ObjectId, AddShapeUIType.MaskingPage, false);
                    }
                }
            }
        }

        /// <summary>
        /// Whenever a row is selected, sends its enable, gradation and invert state to the panel so
        /// the panel's selection matches the grid.
        /// </summary>
        private void mask_datagraid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            if (mask_datagrid.SelectedIndex != -1)
            {
                var maskmodel = maskingAdjustViewModel.MaskList[mask_datagrid.SelectedIndex];
                string guid = maskmodel.Guid;
                maskingAdjustPanel.SetMaskSelected(guid, maskmodel.IsEnable, maskmodel.IsGradation, maskmodel.GradationValue, maskmodel.IsInvert);
            }
        }

        /// <summary>
        /// Passes the model's current IsEnable to the panel with the last flag true; this handler
        /// does not change the value itself.
        /// </summary>
        private void isEnable_chk_Click(object sender, RoutedEventArgs e)
        {
            if (mask_datagrid.SelectedIndex != -1)
            {
                var maskmodel = maskingAdjustViewModel.MaskList[mask_datagrid.SelectedIndex];
                string guid = maskmodel.Guid;
                maskingAdjustPanel.SetMaskEnable(guid, maskmodel.IsEnable, true);
            }
        }

        /// <summary>
        /// Flips IsInvert on the model first, then passes the new value together with the gradation
        /// state, so the panel redraws the inverted mask with its current blend.
        /// </summary>
        private void invert_btn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is PathButton && mask_datagrid.SelectedIndex != -1)
            {
                PathButton button = sender as PathButton;

                maskingAdjustViewModel.MaskList[mask_datagrid.SelectedIndex].IsInvert = !maskingAdjustViewModel.MaskList[mask_datagrid.SelectedIndex].IsInvert;
                var maskmodel = maskingAdjustViewModel.MaskList[mask_datagrid.SelectedIndex];
                string guid = maskmodel.Guid;
                maskingAdjustPanel.SetMaskInvert(guid, maskmodel.IsInvert, maskmodel.IsGradation, maskmodel.GradationValue);
            }
        }

        /// <summary>
        /// Removes the panel element by Guid before removing the row, while the Guid can still be
        /// read. The same index is then selected again, or the new last row if the deleted row was
        /// last. For example, deleting row 2 of 3 leaves 2 rows and selects row 1. An emptied list
        /// gives -1, which means no selection.
        /// </summary>
        private void delete_btn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is PathButton)
            {
                if (mask_datagrid.SelectedIndex != -1)
                {
                    PathButton button = sender as PathButton;
                    int tempIndex = mask_datagrid.SelectedIndex;
                    string guid = maskingAdjustViewModel.MaskList[mask_datagrid.SelectedIndex].Guid;

                    maskingAdjustPanel.RemoveUIElement(guid);

                    maskingAdjustViewModel.MaskList.RemoveAt(mask_datagrid.SelectedIndex);
                    if (tempIndex > maskingAdjustViewModel.MaskList.Count - 1)
                    {
                        tempIndex = maskingAdjustViewModel.MaskList.Count - 1;
                    }
                    mask_datagrid.SelectedIndex = tempIndex;

                    maskingAdjustViewModel.MaskListCount = maskingAdjustViewModel.MaskList.Count;
                }
            }

        }

        /// <summary>
        /// The null checks matter because this switch can fire during InitializeComponent, before
        /// the constructor assigns the panel. After every entry is enabled, the selected row is
        /// synced again through MaskSelectedChange so the panel shows its new state.
        /// </summary>
        private void allEnable_tgSwitch_Checked(object sender, RoutedEventArgs e)
        {
            foreach (var maskmodel in maskingAdjustViewModel.MaskList)
            {
                maskmodel.IsEnable = true;
                if (maskingAdjustPanel != null)
                {
                    maskingAdjustPanel.SetMaskEnable(maskmodel.Guid, maskmodel.IsEnable, false);
                }
            }
            if (mask_datagrid != null)
            {
                if (mask_datagrid.SelectedIndex != -1)
                {
                    MaskSelectedChange(maskingAdjustViewModel.MaskList[mask_datagrid.SelectedIndex].Guid);
                }
            }

            maskingAdjustViewModel.SetMaskEnable();
        }

        /// <summary>
        /// Disables every entry on the model and the panel, using the same null guard. The
        /// selection is not re-synced here.
        /// </summary>
        private void allEnable_tgSwitch_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (var maskmodel in maskingAdjustViewModel.MaskList)
            {
                maskmodel.IsEnable = false;
                if (maskingAdjustPanel != null)
                {
                    maskingAdjustPanel.SetMaskEnable(maskmodel.Guid, maskmodel.IsEnable, false);
                }
            }

            maskingAdjustViewModel.SetMaskEnable();
        }

        /// <summary>
        /// Asks the panel to show the image of the camera chosen in the view model.
        /// </summary>
        private void shotButton_Click(object sender, RoutedEventArgs e)
        {
            maskingAdjustPanel.ShowCameraImage(maskingAdjustViewModel.SelectCameraID);
        }

        /// <summary>
        /// The save is queued through Dispatcher.BeginInvoke, so it runs on the UI thread after the
        /// current message handler returns. int.Parse throws on text that is not an integer, and it
        /// throws inside that queued action.
        /// </summary>
        private void SaveMaskHistory(string historyIndex)
        {

            Dispatcher.BeginInvoke(new Action(() =>
            {
                maskingAdjustViewModel.SaveMaskHistory(int.Parse(historyIndex));
            }));
        }
        /// <summary>
        /// Unlike saving, this runs at once and asks the panel to show the history entry at the
        /// parsed index.
        /// </summary>
        private void ShowMaskHistory(string historyIndex)
        {
            maskingAdjustPanel.ShowHistoryMask(int.Parse(historyIndex));
        }
    }
}
