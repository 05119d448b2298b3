/*
 * Code-behind for a WPF page where the user edits a projector's mask list (line, polygon, ellipse,
 * bitmap and one "Default" image) in a data grid, with each change mirrored onto the shared
 * ProjectorMaskingAdjustPanel through the mask's Guid. On load it ties the panel to the device
 * shown in the right floating window, restores the stored selection, and registers messenger
 * handlers for selection, reset, upload, gradation, marker and language tokens. Most of those
 * handlers first check that this page's projector is the current object. Button handlers change
 * _viewModel.MaskList (insert at row 1, move, delete, toggle flags), call the matching panel
 * method, and often end with UploadMask, which builds and uploads mask data under a progress
 * dialog. Unload unregisters the tokens and raises the stop flags.
 */
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using IIAController.Controller;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Services;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.Projector;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using LorviZa.Common.CommonEnum;
using static LorviZa.ViewModels.Projector.ProjectorMaskingAdjustViewModel;
using LorviZa.Common.CommonEnum;
using Path = System.IO.Path;

namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// ProjectorMaskingAdjust.xaml
    /// </summary>
    public partial class ProjectorMaskingAdjust : Page
    {
        /// <summary>
        /// Panel resolved once when the page is built; every handler reaches it through ?., so a
        /// missing service turns the panel calls into no-ops while MaskList edits still happen.
        /// </summary>
        private ProjectorMaskingAdjustPanel maskingAdjustPanel = App.GetService<ProjectorMaskingAdjustPanel>();
        /// <summary>
        /// Cast to int, these give the MaskModel.Type codes Line=0, CustomPolygon=1,
        /// CustomEllipse=2 and Bitmap=3; the code also uses Type 4 for the "Default" image mask,
        /// which has no member here.
        /// </summary>
        private enum MaskType
        {
            Line, CustomPolygon, CustomEllipse, Bitmap
        }


        /// <summary>
        /// Built directly rather than from the service container, so this page and its bindings own
        /// their own view model instance.
        /// </summary>
        private ProjectorMaskingAdjustViewModel _viewModel = new ProjectorMaskingAdjustViewModel();
        private bool _uploadFlag = false;
        /// <summary>
        /// Device id taken from RightFloatingWindowViewModel.ShowDeviceId in Page_Loaded;
        /// ButtonReload_Click and closeWindow look the projector up again by this id.
        /// </summary>
        private string _objectId = "";

        /// <summary>
        /// When this stays null, the IsCurrentObject guards in the message handlers are skipped and
        /// the handlers act for any object.
        /// </summary>
        private ProjectorObject _projectorObject;
        /// <summary>
        /// These stop flags are set in Page_Unloaded; _isStopLineWidth ends the polling loop in
        /// SetLineWidthProcessMessages.
        /// </summary>
        private bool _isStopMarker;
        private bool _isStopUpload;
        private bool _isStopLineWidth;
        /// <summary>
        /// Last line width passed to SendLineWidth, compared against the view model so that only
        /// changes are sent.
        /// </summary>
        private int _lineWidth;

        public ProjectorMaskingAdjust()
        {
            // Assigned before InitializeComponent so bindings created by the XAML resolve against
            // this view model from the start.
            DataContext = _viewModel;
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Binds the shared panel to the device shown in the floating window and shows it on
            // the GeomtryPage; if there is no view model, or the id is empty, the panel is left as
            // it was.
            RightFloatingWindowViewModel viewModel = App.GetService<RightFloatingWindowViewModel>();
            if (viewModel != null)
            {
                _objectId = viewModel.ShowDeviceId;
                if (!string.IsNullOrEmpty(_objectId))
                {
                    var maskingAdjust = App.GetService<ProjectorMaskingAdjustPanel>();
                    if (maskingAdjust != null)
                    {
                        maskingAdjust.SetObjectId(_objectId);
                        GeomtryPage geomtryPage = App.GetService<GeomtryPage>();
                        if (geomtryPage != null)
                        {
                            geomtryPage.ShowPanel(maskingAdjust);
                        }
                    }
                }
            }
            // Resolved after the panel setup so the guards in the handlers registered below
            // compare against this device.
            _projectorObject = MasterDataManager.Default.GetObject(_objectId) as ProjectorObject;

            if (_viewModel.MaskAdjustData != null)
            {
                if (!string.IsNullOrEmpty(_viewModel.MaskAdjustData.SelectedGuid))
                {
                    // Restores the previously selected mask; MaskSelectedChange selects the grid
                    // row or re-sends the selection to the panel.
                    MaskSelectedChange(_viewModel.MaskAdjustData.SelectedGuid);
                }

                // With masking switched off in the settings, all masks are shown as disabled on
                // the panel, whatever their own IsEnable flags say.
                if (!_viewModel.MaskAdjustData.MaskSetting.Enable)
                {
                    maskingAdjustPanel?.SetAllMasksDisable();
                }


            }





            // WeakReferenceMessenger throws InvalidOperationException when the same recipient
            // registers the same message type and token twice, so each Register here must stay
            // paired with an Unregister in Page_Unloaded, or a second load of the page fails.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.MaskSelectedChange, (o, m) =>
            {
                MaskSelectedChange(m);
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.MaskReset, (o, m) =>
            {
                MaskReset();
            });
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.MaskUpload, (o, m) =>
            {
                // The payload arrives as object and is unboxed to MaskingUploadType; a sender
                // posting any other type makes this cast throw InvalidCastException.
                UploadMask((MaskingUploadType)m);
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.MaskGradation, (o, m) =>
            {
                GradationMask(m);
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.MaskGradationBorder, (o, m) =>
            {
                GradationBorderMask(m);
            });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.MaskUpdateMarker, (o, m) =>
            {
                MaskUpdateMarker(m);
            });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.SettingUpdateLangText, (o, m) =>
            {
                if (_projectorObject != null)
                {
                    if (!Utilities.Utilities.IsCurrentObject(_projectorObject.ObjId))
                        return;
                }
                // 刷新 remark
                mask_datagrid.ItemsSource = null;
                // Setting ItemsSource to null and then back makes the grid rebuild its rows, so
                // texts bound in the rows are read again in the new language.
                mask_datagrid.ItemsSource = _viewModel.MaskList;
            });

            if (_viewModel.MaskAdjustData != null)
            {
                if (_viewModel.MaskAdjustData.RequiresSending == true)
                {
                    // The flag is cleared before the upload, so a pending full upload runs once
                    // for this load and is not repeated on the next one.
                    _viewModel.MaskAdjustData.RequiresSending = false;
                    UploadMask(MaskingUploadType.All);
                }
            }
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.MaskSelectedChange);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.MaskReset);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.MaskUpload);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.MaskGradation);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.MaskGradationBorder);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.MaskUpdateMarker);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.SettingUpdateLangText);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.FloatingCenterWinShow);
            //停止线程
            _isStopMarker = true;
            // Setting these flags lets polling loops such as SetLineWidthProcessMessages end once
            // the page is gone.
            _isStopUpload = true;
            _isStopLineWidth = true;
        }

        #region process messages
        /// <summary>
        /// Renumbers z-order from grid order: row i gets Count - i + 5, so with 4 rows the ZIndex
        /// values are 9, 8, 7, 6 from top to bottom, and the top row is drawn frontmost. Type 4
        /// rows keep their own ZIndex. The panel is told each new value, and then a Bitmap upload
        /// is sent.
        /// </summary>
        private void SortMaskList()
        {
            for (int i = 0; i < _viewModel.MaskList.Count; i++)
            {
                if (_viewModel.MaskList[i].Type != 4)
                {
                    _viewModel.MaskList[i].ZIndex = _viewModel.MaskList.Count - i + 5;
                    maskingAdjustPanel?.ResetZindex(_viewModel.MaskList[i].Guid, _viewModel.MaskList[i].ZIndex);
                }
            }
            UploadMask(MaskingUploadType.Bitmap);
        }

        private void MarkerProcessMessages()
        {
        }

        /// <summary>
        /// Blocking poll that checks every 100 ms until the stop flag or Utilities.IsExit is set;
        /// SendLineWidth is called only when LineWidth differs from the cached value, e.g. 3 then 5
        /// sends 5 once.
        /// </summary>
        private void SetLineWidthProcessMessages()
        {
            while (!_isStopLineWidth && !Utilities.Utilities.IsExit)
            {
                if (_lineWidth != _viewModel.LineWidth)
                {
                    _lineWidth = _viewModel.LineWidth;
                    _viewModel.SendLineWidth(_viewModel.LineWidth);
                }

                Thread.Sleep(100);
            }
        }

        private void MaskUpdateMarker(string guid)
        {
            if (_projectorObject != null)
            {
                if (!Utilities.Utilities.IsCurrentObject(_projectorObject.ObjId))
                    return;
            }
        }

        /// <summary>
        /// Runs only for the current projector, and an unknown guid does nothing. If the row is
        /// already selected, setting SelectedIndex would not change the selection, so the panel is
        /// told directly. Otherwise the new SelectedIndex leaves the panel update to the grid's
        /// selection handler.
        /// </summary>
        private void MaskSelectedChange(string guid)
        {
            if (_projectorObject != null)
            {
                if (!Utilities.Utilities.IsCurrentObject(_projectorObject.ObjId))
                    return;
            }

            var vm = _viewModel.MaskList.FirstOrDefault(x => x.Guid == guid);
            if (vm != null)
            {
                int index = _viewModel.MaskList.IndexOf(vm);
                if (mask_datagrid.SelectedIndex == index)
                {
                    maskingAdjustPanel?.SetMaskSelected(guid, vm.IsEnable, vm.IsGradation, vm.GradationValue, vm.IsInvert);
                }
                else
                {
                    mask_datagrid.SelectedIndex = index;
                }
            }
        }

        /// <summary>
        /// Adds the fixed "Default" Type 4 entry at ZIndex 0, whose image is read from the object
        /// space; e.g. MaskSaveInIndex 2 gives "manual_Mask_old_2.png". Filepath keeps only the
        /// file name.
        /// </summary>
        private void AddDefalutMask()
        {
            var objectPath = ProjectManager.GetInstance().GetObjectSpace(_projectorObject);
            string fileName = string.Format("manual_Mask_old_{0}.png", _projectorObject?.AdjustInfo.MaskSaveInIndex);
            var filepath = objectPath + fileName;
            var image = GetImage(filepath);
            var vm = new MaskModel
            {
                IsEnable = true,
                Type = 4,
                CountIndex = 0,
                ZIndex = 0,
                Guid = "Default",
                Filepath = fileName
            };

            // A duplicate check on the "Default" guid, so calling this more than once leaves one
            // Default entry in the list; the panel image is still added on each call when the file
            // exists.
            if (_viewModel.MaskList.Where(C => C.Guid == "Default").ToList().Count == 0)
            {
                _viewModel.MaskList.Add(vm);
            }

            // GetImage returns null when the file is absent, and then nothing is drawn for the
            // Default entry.
            if (image != null)
            {
                maskingAdjustPanel?.AddDefaultImage(image, vm.Guid, vm.ZIndex, true);
            }
        }

        private void MaskReset()
        {
            if (_projectorObject != null)
            {
                if (!Utilities.Utilities.IsCurrentObject(_projectorObject.ObjId))
                    return;
            }

            // Iterates backward so that RemoveAt does not shift entries not yet visited. Only Type
            // 0 (Line) entries survive, with their invert cleared, so the Default entry is removed
            // as well. The panel is not updated here.
            for (int i = _viewModel.MaskList.Count - 1; i >= 0; i--)
            {
                if (_viewModel.MaskList[i].Type != 0)
                {
                    _viewModel.MaskList.RemoveAt(i);
                }
                else
                {
                    _viewModel.MaskList[i].IsInvert = false;
                }
            }

            if (_viewModel.MaskAdjustData != null)
            {
                // Selection is stored as "Line" so the next load restores the line mask.
                _viewModel.MaskAdjustData.SelectedGuid = "Line";
            }
        }

        /// <summary>
        /// Skipped when another object is current. Otherwise the work runs inside
        /// ProgressBarWindow.ShowDialog: mask image data is created from the panel with its
        /// FlipX/FlipY state, and then UploadMasking is called with the same panel and upload type.
        /// </summary>
        private void UploadMask(MaskingUploadType maskingUploadType)
        {
            if (_projectorObject != null)
            {
                if (!Utilities.Utilities.IsCurrentObject(_projectorObject.ObjId))
                    return;
            }
            ProgressBarWindow.ShowDialog(null, () =>
            {
                if (maskingAdjustPanel != null)
                {
                    _viewModel.CreateUploadMaskImageData(maskingAdjustPanel, maskingAdjustPanel.m_ViewModel.FlipX, maskingAdjustPanel.m_ViewModel.FlipY, maskingUploadType);
                    _viewModel.UploadMasking(maskingAdjustPanel, maskingUploadType);
                }
            });
        }

        private void GradationMask(string gradationValue)
        {
            if (_projectorObject != null)
            {
                if (!Utilities.Utilities.IsCurrentObject(_projectorObject.ObjId))
                    return;
            }

            // Applies to the grid's selected row. SelectedIndex -1 throws
            // ArgumentOutOfRangeException, and double.Parse uses the current culture, throwing
            // FormatException on text it cannot read.
            var vm = _viewModel.MaskList[mask_datagrid.SelectedIndex];
            vm.GradationValue = double.Parse(gradationValue);
            // Redraws the blend with the final argument true, then sends a Bitmap upload so the
            // device gets the new gradation value.
            maskingAdjustPanel?.GradationBlend(vm.Guid, vm.IsGradation, vm.GradationValue, vm.IsInvert, true);
            UploadMask(MaskingUploadType.Bitmap);
        }

        private void GradationBorderMask(string guid)
        {
            if (_projectorObject != null)
            {
                if (!Utilities.Utilities.IsCurrentObject(_projectorObject.ObjId))
                    return;
            }
            var vm = _viewModel.MaskList.FirstOrDefault(x => x.Guid == guid);
            if (vm != null)
            {
                // Unlike GradationMask, this redraws with false as the final argument and sends no
                // upload; it only refreshes the panel for the named mask.
                maskingAdjustPanel?.GradationBlend(vm.Guid, vm.IsGradation, vm.GradationValue, vm.IsInvert, false);
            }
            else
            {
                try
                {
                    // Throwing and catching at once makes LogUtils.Error receive an exception with
                    // a stack trace; the unknown guid is then ignored.
                    throw new InvalidOperationException(DebugInfo.FormatMessage("maskmodel is null"));
                }
                catch (InvalidOperationException e)
                {
                    Utilities.LogUtils.Error(e);
                }
                return;
            }
        }
        #endregion

        #region button event
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Resetting to item 0 and closing the drop-down after every pick makes the combo box
            // act as a menu of add commands rather than holding a choice.
            addCmb.SelectedIndex = 0;
            addCmb.IsDropDownOpen = false;
        }

        private void upBtn_Click(object sender, RoutedEventArgs e)
        {
            int index = mask_datagrid.SelectedIndex;
            // Rows 0 and 1 cannot move up, so nothing can be moved into row 0, which
            // AddViewModelData also leaves alone by inserting at 1.
            if (index == -1 || index == 0 || index == 1)
                return;

            // Only polygon, ellipse and bitmap masks can be reordered; e.g. a polygon at row 3
            // moves to row 2, and SortMaskList then renumbers z-order and uploads.
            if (_viewModel.MaskList[index].Type == (int)MaskType.CustomPolygon || _viewModel.MaskList[index].Type == (int)MaskType.CustomEllipse || _viewModel.MaskList[index].Type == (int)MaskType.Bitmap)
            {
                _viewModel.MaskList.Move(index, index - 1);
                SortMaskList();
            }
        }

        private void DownBtn_Click(object sender, RoutedEventArgs e)
        {
            int index = mask_datagrid.SelectedIndex;
            // Excluding the last row keeps index + 1 valid for the check below.
            if (index == -1 || index == _viewModel.MaskList.Count - 1)
                return;

            if (_viewModel.MaskList[index].Type == (int)MaskType.CustomPolygon || _viewModel.MaskList[index].Type == (int)MaskType.CustomEllipse || _viewModel.MaskList[index].Type == (int)MaskType.Bitmap)
            {
                // A mask is never moved below a Type 4 row, so the Default entry keeps its place
                // under the movable masks.
                if (_viewModel.MaskList[index + 1].Type != 4)
                {
                    _viewModel.MaskList.Move(index, index + 1);
                    SortMaskList();
                }
            }
        }

        private void addBmpBtn_Click(object sender, RoutedEventArgs e)
        {
            // The list holds at most 99 entries; further add clicks are ignored.
            if (_viewModel.MaskList.Count >= 99)
                return;

            if (_projectorObject == null)
            {
                try
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("_projectorObject is null"));
                }
                catch (InvalidOperationException ex)
                {
                    Utilities.LogUtils.Error(ex);
                }
                return;
            }

            using (System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog())
            {
                // The dialog is disposed by the using block on both the OK and cancel paths.
                openFileDialog.Filter = "Image files (*.bmp;*.dib;)|*.bmp;*.dib;";

                var windowsFocusService = App.GetService<IWindowsFocusService>() as WindowsFocusService;
                // The focus service is put into menu mode while the modal file dialog is open and
                // reset on both the OK and cancel branches.
                windowsFocusService?.SetIsMenu(true);
                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // && binds tighter than ||, so this is true for either of the two listed 2K
                    // width/height pairs; the 4K flag below works the same way for three pairs. A
                    // projector matching neither gets no format checks.
                    bool isFlagTest2K = _projectorObject.ProjectorInfo.ResolutionWidth.Equals(MaskConstant.RESOLUTION_1920_2K) && _projectorObject.ProjectorInfo.ResolutionHeight.Equals(MaskConstant.RESOLUTION_1200_2K) ||
                              (_projectorObject.ProjectorInfo.ResolutionWidth.Equals(MaskConstant.RESOLUTION_1400_2K) && _projectorObject.ProjectorInfo.ResolutionHeight.Equals(MaskConstant.RESOLUTION_1050_2K));

                    bool isFlagTest4K = (_projectorObject.ProjectorInfo.ResolutionWidth.Equals(MaskConstant.RESOLUTION_4096_4K) && _projectorObject.ProjectorInfo.ResolutionHeight.Equals(MaskConstant.RESOLUTION_2160_4K)) ||
                               (_projectorObject.ProjectorInfo.ResolutionWidth.Equals(MaskConstant.RESOLUTION_3840_4K) && _projectorObject.ProjectorInfo.ResolutionHeight.Equals(MaskConstant.RESOLUTION_2400_4K)) ||
                               (_projectorObject.ProjectorInfo.ResolutionWidth.Equals(MaskConstant.RESOLUTION_3840_4K) && _projectorObject.ProjectorInfo.ResolutionHeight.Equals(MaskConstant.RESOLUTION_2160_4K));

                    windowsFocusService?.SetIsMenu(false);
                    using (FileStream stream = new FileStream(openFileDialog.FileName, FileMode.Open, FileAccess.Read))
                    {
                        try
                        {
                            BitmapImage image = new BitmapImage();
                            image.BeginInit();
                            // OnLoad decodes the whole bitmap during EndInit, so the image stays
                            // usable after the using block closes the stream; Freeze makes it
                            // read-only and usable from other threads.
                            image.CacheOption = BitmapCacheOption.OnLoad;
                            image.StreamSource = stream;
                            image.EndInit();
                            image.Freeze();

                            // test means a 1 bit-per-pixel image, test2 and test4 mean both sides
                            // are at least 8 px and within the 2K or 4K limits, and test3 means a
                            // .bmp or .dib extension; each flag must hold for its resolution
                            // class.
                            var test = (image.Format.BitsPerPixel == 1);
                            var test2 = (image.PixelWidth >= 8 && image.PixelWidth <= MaskConstant.RESOLUTION_1920_2K && image.PixelHeight >= 8 && image.PixelHeight <= MaskConstant.RESOLUTION_1200_2K);
                            var test4 = (image.PixelWidth >= 8 && image.PixelWidth <= MaskConstant.RESOLUTION_4096_4K && image.PixelHeight >= 8 && image.PixelHeight <= MaskConstant.RESOLUTION_2400_4K);
                            var extension = Path.GetExtension(openFileDialog.FileName).ToLower();
                            bool test3 = extension == ".bmp" || extension == ".dib";
                            if (isFlagTest2K)
                            {
                                if (!test2 || !test3 || !test)
                                {
                                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.S_ImageFormat2kErrorCode, "", "");
                                    return;
                                }
                            }

                            if (isFlagTest4K)
                            {
                                if (!test4 || !test3 || !test)
                                {
                                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.S_ImageFormat4kErrorCode, "", "");
                                    return;
                                }
                            }

                            // AddViewModelData copies the file into the object space before the
                            // panel receives the image; a copy failure throws into the catch
                            // below.
                            var vm = AddViewModelData(MaskType.Bitmap, openFileDialog.FileName);
                            maskingAdjustPanel?.AddImage(image, vm.Guid, vm.ZIndex);
                        }
                        catch (Exception ex)
                        {
                            // Decode or copy failures show the error for the projector's
                            // resolution class; for a projector in neither class the failure is
                            // dropped silently.
                            if (isFlagTest2K)
                            {
                                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.S_ImageFormat2kErrorCode, "", "");
                            }

                            if (isFlagTest4K)
                            {
                                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.S_ImageFormat4kErrorCode, "", "");
                            }
                            return;
                        }
                    }
                }
                else
                {
                    windowsFocusService?.SetIsMenu(false);
                }
            }
        }

        private void addPolygonBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.MaskList.Count >= 99)
                return;
            var vm = AddViewModelData(MaskType.CustomPolygon);
            // Adds the polygon with fixed initial values and closes the add drop-down.
            maskingAdjustPanel?.AddPolygon(vm.Guid, vm.ZIndex, 576d, 324d, 760d, 340d);
            addCmb.IsDropDownOpen = false;
        }

        private void addEllipseBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.MaskList.Count >= 99)
                return;
            var vm = AddViewModelData(MaskType.CustomEllipse);
            maskingAdjustPanel?.AddEllipse(vm.Guid, vm.ZIndex, 800d, 400d, 140d, 85d);
            addCmb.IsDropDownOpen = false;
        }

        /// <summary>
        /// Builds and inserts a new MaskModel and returns it so callers can pass its Guid and
        /// ZIndex to the panel.
        /// </summary>
        private MaskModel AddViewModelData(MaskType maskType, string filePath = "")
        {
            int maskId = (int)maskType;
            int countId = 1;
            List<MaskModel> list;
            // Polygons and ellipses draw CountIndex from one shared pool of every non-bitmap
            // entry, Line and Default included; bitmaps are numbered only among bitmaps.
            if (maskType == MaskType.CustomPolygon || maskType == MaskType.CustomEllipse)
            {
                list = _viewModel.MaskList.Where(x => x.Type != (int)MaskType.Bitmap).ToList();
            }
            else
            {
                list = _viewModel.MaskList.Where(x => x.Type == maskId).ToList();
            }

            int maxCountIndex = 0;
            if (list.Count > 0)
                maxCountIndex = list.Max(x => x.CountIndex);

            // Normally the next number is max + 1, e.g. existing {1, 2, 5} gives 6. Once the max
            // reaches 99, the lowest free number from 1 to 99 is reused, e.g. {1..3, 5..99} gives
            // 4. If all are taken, countId stays at 1.
            if (maxCountIndex >= 99)
            {
                for (int i = 1; i < 100; i++)
                {
                    if (!ExistIndex(i, list))
                    {
                        countId = i;
                        break;
                    }
                }
            }
            else
            {
                countId = maxCountIndex + 1;
            }

            // Copies the chosen file into the object space, overwriting any file of the same name,
            // and stores only the bare file name as Filepath.
            if (!string.IsNullOrEmpty(filePath))
            {
                var fileName = Path.GetFileName(filePath);
                var objectPath = ProjectManager.GetInstance().GetObjectSpace(_projectorObject);
                var isCopy = true;
                var m_filepath = objectPath + fileName;
                File.Copy(filePath, m_filepath, isCopy);
                filePath = fileName;
            }

            var item = new MaskModel()
            {
                Type = maskId,
                IsInvert = false,
                IsEnable = true,
                CountIndex = countId,
                ZIndex = _viewModel.MaskList.Max(c => c.ZIndex) + 1,
                Guid = Guid.NewGuid().ToString(),
                Filepath = filePath
            };
            // Inserted at row 1 so new masks appear directly under row 0; MaskListCount is then
            // refreshed for bindings.
            _viewModel.MaskList.Insert(1, item);
            _viewModel.MaskListCount = _viewModel.MaskList.Count;

            return item;
        }

        /// <summary>
        /// Linear scan used by the number search; true when any mask already holds this CountIndex.
        /// </summary>
        private bool ExistIndex(int index, List<MaskModel> maskModels)
        {
            foreach (var maskItem in maskModels)
            {
                if (maskItem.CountIndex == index)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Does two jobs. For a Bitmap row it swaps the image, using the same dialog, resolution
        /// checks and copy rules as addBmpBtn_Click. For any other type it toggles gradation. The
        /// selected row is read without checking for -1.
        /// </summary>
        private void changeImagebtn_Click(object sender, RoutedEventArgs e)
        {
            if (_projectorObject == null)
            {
                try
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("_projectorObject is null"));
                }
                catch (InvalidOperationException ex)
                {
                    Utilities.LogUtils.Error(ex);
                }
                return;
            }

            if (sender is PathButton)
            {
                var vm = _viewModel.MaskList[mask_datagrid.SelectedIndex];
                if (vm.Type == (int)MaskType.Bitmap)
                {
                    // This dialog is not in a using block; it is disposed in the finally on the OK
                    // path and explicitly on cancel.
                    System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
                    openFileDialog.Filter = "Image files (*.bmp;*.dib;)|*.bmp;*.dib;";
                    var windowsFocusService = App.GetService<IWindowsFocusService>() as WindowsFocusService;
                    windowsFocusService?.SetIsMenu(true);
                    if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        bool isFlagTest2K = _projectorObject.ProjectorInfo.ResolutionWidth.Equals(1920) && _projectorObject.ProjectorInfo.ResolutionHeight.Equals(1200) ||
                                  (_projectorObject.ProjectorInfo.ResolutionWidth.Equals(1400) && _projectorObject.ProjectorInfo.ResolutionHeight.Equals(1050));

                        bool isFlagTest4K = (_projectorObject.ProjectorInfo.ResolutionWidth.Equals(4096) && _projectorObject.ProjectorInfo.ResolutionHeight.Equals(2160)) ||
                                   (_projectorObject.ProjectorInfo.ResolutionWidth.Equals(3840) && _projectorObject.ProjectorInfo.ResolutionHeight.Equals(2400)) ||
                                   (_projectorObject.ProjectorInfo.ResolutionWidth.Equals(3840) && _projectorObject.ProjectorInfo.ResolutionHeight.Equals(2160));

                        windowsFocusService?.SetIsMenu(false);
                        using (FileStream stream = new FileStream(openFileDialog.FileName, FileMode.Open, FileAccess.Read))
                        {
                            try
                            {
                                BitmapImage image = new BitmapImage();
                                image.BeginInit();
                                image.CacheOption = BitmapCacheOption.OnLoad;
                                image.StreamSource = stream;
                                image.EndInit();
                                image.Freeze();

                                var test = (image.Format.BitsPerPixel == 1);
                                var test2 = (image.PixelWidth >= 8 && image.PixelWidth <= MaskConstant.RESOLUTION_1920_2K && image.PixelHeight >= 8 && image.PixelHeight <= MaskConstant.RESOLUTION_1200_2K);
                                var test4 = (image.PixelWidth >= 8 && image.PixelWidth <= MaskConstant.RESOLUTION_4096_4K && image.PixelHeight >= 8 && image.PixelHeight <= MaskConstant.RESOLUTION_2400_4K);
                                var extension = Path.GetExtension(openFileDialog.FileName).ToLower();
                                bool test3 = extension == ".bmp" || extension == ".dib";
                                if (isFlagTest2K)
                                {
                                    if (!test2 || !test3 || !test)
                                    {
                                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.S_ImageFormat2kErrorCode, "", "");
                                        return;
                                    }
                                }

                                if (isFlagTest4K)
                                {
                                    if (!test4 || !test3 || !test)
                                    {
                                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.S_ImageFormat4kErrorCode, "", "");
                                        return;
                                    }
                                }

                                var fileName = Path.GetFileName(openFileDialog.FileName);
                                var objectPath = ProjectManager.GetInstance().GetObjectSpace(_projectorObject);
                                var isCopy = true;
                                var m_filepath = objectPath + fileName;
                                // The file is copied before Filepath is updated, so a failed copy
                                // leaves the model pointing at the old image; the panel then swaps
                                // the image and keeps the current invert state.
                                File.Copy(openFileDialog.FileName, m_filepath, isCopy);
                                vm.Filepath = fileName;
                                maskingAdjustPanel?.ChangeImagePath(vm.Guid, image, vm.IsInvert);
                            }
                            catch (Exception ex)
                            {
                                if (isFlagTest2K)
                                {
                                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.S_ImageFormat2kErrorCode, "", "");
                                }

                                if (isFlagTest4K)
                                {
                                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.S_ImageFormat4kErrorCode, "", "");
                                }
                                return;
                            }
                            finally
                            {
                                openFileDialog.Dispose();
                            }
                        }
                    }
                    else
                    {
                        windowsFocusService?.SetIsMenu(false);
                        openFileDialog.Dispose();
                    }
                }
                else
                {
                    // Gradation is toggled in the model either way, but the panel redraw and
                    // Bitmap upload only happen for an enabled mask.
                    vm.IsGradation = !vm.IsGradation;
                    if (vm.IsEnable)
                    {
                        maskingAdjustPanel?.GradationBlend(vm.Guid, vm.IsGradation, vm.GradationValue, vm.IsInvert, true);
                        UploadMask(MaskingUploadType.Bitmap);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the panel selection and the stored SelectedGuid in step with the grid, so
        /// Page_Loaded can restore the selection later.
        /// </summary>
        private void mask_datagraid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            if (mask_datagrid.SelectedIndex != -1)
            {
                var vm = _viewModel.MaskList[mask_datagrid.SelectedIndex];
                var tempGuid = vm.Guid;
                maskingAdjustPanel?.SetMaskSelected(tempGuid, vm.IsEnable, vm.IsGradation, vm.GradationValue, vm.IsInvert);
                if (_viewModel.MaskAdjustData != null) { _viewModel.MaskAdjustData.SelectedGuid = tempGuid; }
            }
        }

        private void isEnable_chk_Click(object sender, RoutedEventArgs e)
        {
            if (mask_datagrid.SelectedIndex != -1)
            {
                var vm = _viewModel.MaskList[mask_datagrid.SelectedIndex];
                var tempGuid = vm.Guid;
                // Passes IsEnable as it stands when the click handler runs; an enabled mask then
                // gets keyboard focus on the panel.
                maskingAdjustPanel?.SetMaskEnable(tempGuid, vm.IsEnable, true);

                if (vm.IsEnable)
                {
                    maskingAdjustPanel?.Focus();
                }
            }
        }

        private void invert_btn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is PathButton && mask_datagrid.SelectedIndex != -1)
            {
                // Flips the model flag first, then re-reads the row so the panel gets the new
                // invert value along with the gradation settings.
                _viewModel.MaskList[mask_datagrid.SelectedIndex].IsInvert = !_viewModel.MaskList[mask_datagrid.SelectedIndex].IsInvert;
                var vm = _viewModel.MaskList[mask_datagrid.SelectedIndex];
                var tempGuid = vm.Guid;
                maskingAdjustPanel?.SetMaskInvert(tempGuid, vm.IsInvert, vm.IsGradation, vm.GradationValue, true);
            }
        }

        private void delete_btn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is PathButton)
            {
                if (mask_datagrid.SelectedIndex == -1)
                    return;

                // The guid is saved before RemoveAt so the panel element can still be found. The
                // index is then clamped to the new last row; deleting the only row gives -1, which
                // clears the selection. MaskListCount is refreshed even when sender is not a
                // PathButton.
                var index = mask_datagrid.SelectedIndex;
                var tempGuid = _viewModel.MaskList[mask_datagrid.SelectedIndex].Guid;
                _viewModel.MaskList.RemoveAt(mask_datagrid.SelectedIndex);
                maskingAdjustPanel?.RemoveUIElement(tempGuid);

                if (index > _viewModel.MaskList.Count - 1)
                {
                    index = _viewModel.MaskList.Count - 1;
                }
                mask_datagrid.SelectedIndex = index;
            }
            _viewModel.MaskListCount = _viewModel.MaskList.Count;
        }
        #endregion

        private void mask_datagrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marks every key press in the grid as handled before the grid sees it, so the
            // keyboard cannot move the selection or edit rows.
            e.Handled = true;
        }

        /// <summary>
        /// Returns null when the file does not exist. The whole file is read into memory and
        /// decoded with OnLoad inside the using block, so the disposed stream is no longer needed;
        /// Freeze allows use across threads. Decode errors propagate to the caller.
        /// </summary>
        private BitmapImage? GetImage(string imagePath)
        {
            BitmapImage? image = null;
            if (File.Exists(imagePath))
            {
                image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                using (var stream = new MemoryStream(File.ReadAllBytes(imagePath)))
                {
                    image.StreamSource = stream;
                    image.EndInit();
                    image.Freeze();
                }
            }
            return image;
        }

        private void mask_datagrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (mask_datagrid.SelectedIndex != -1)
            {
                if (_viewModel.MaskList[mask_datagrid.SelectedIndex].IsEnable)
                {
                    // Clicking an enabled row hands keyboard focus to the panel.
                    maskingAdjustPanel?.Focus();
                }
            }
        }

        private void closeWindow(string message)
        {
            // Acts only on the message "-1". When the panel is hosted in a UiWindow, that window's
            // position and actual size are stored on the projector object before the window is
            // closed.
            if (message == "-1")
            {
                var maskingAdjust = App.GetService<ProjectorMaskingAdjustPanel>();
                if (maskingAdjust != null)
                {
                    if (maskingAdjust.Parent is Wpf.Ui.Controls.UiWindow)
                    {
                        var window = maskingAdjust.Parent as Wpf.Ui.Controls.UiWindow;
                        if (window != null)
                        {
                            var proObject = MasterDataManager.Default.GetObject(_objectId) as ProjectorObject;
                            if (proObject != null)
                            {
                                proObject.PopWindowLeft = window.Left;
                                proObject.PopWindowTop = window.Top;
                                proObject.PopWindowWidth = window.ActualWidth;
                                proObject.PopWIndowHeight = window.ActualHeight;
                            }
                        }
                    }
                    Utilities.Utilities.CloseWindow(maskingAdjust);
                }
            }
        }

        /// <summary>
        /// 投影仪Mask页,点击reload按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonReload_Click(object sender, RoutedEventArgs e)
        {
            // The information dialog is shown first, then the projector is looked up again by
            // _objectId. Its three mask filter reset history slots are cleared, the view model
            // data is refreshed, and the panel is rebound the same way Page_Loaded does, including
            // disabling all masks when masking is off.
            MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Info,
                LanguageUtils.GetLanguageText("NM_O_PJ_Mask_Reload_Title"),
                LanguageUtils.GetLanguageText("NM_O_PJ_Mask_Reload_Content"));
            if (!string.IsNullOrEmpty(_objectId))
            {
                _projectorObject = MasterDataManager.Default.GetObject(_objectId) as ProjectorObject;
                if (_projectorObject != null)
                {
                    //清空滤镜的历史数据
                    _projectorObject.AdjustInfo.MaskBmpHistoryList[(int)FilterHistoryType.MaskFilterImageReset_Bar1] = null;
                    _projectorObject.AdjustInfo.MaskBmpHistoryList[(int)FilterHistoryType.MaskFilterImageReset_Bar2] = null;
                    _projectorObject.AdjustInfo.MaskBmpHistoryList[(int)FilterHistoryType.MaskFilterImageReset_Bar3] = null;
                }

                // 刷新Accordion
                _viewModel.UpdateShowData(_objectId);

                var maskingAdjust = App.GetService<ProjectorMaskingAdjustPanel>();
                if (maskingAdjust != null)
                {
                    maskingAdjust.SetObjectId(_objectId);

                    if (_viewModel.MaskAdjustData != null && _viewModel.MaskAdjustData.MaskSetting.Enable == false)
                    {
                        maskingAdjust.SetAllMasksDisable();
                    }
                }

            }
        }
    }
}
