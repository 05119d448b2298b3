/*
 * Edits the list of masks for one projector object and keeps a separate floating panel in step
 * with it. Page_Loaded registers messenger handlers, starts the background polling loops, opens
 * the panel at its saved position and may add a default mask. Page_Unloaded undoes the
 * registrations, saves the panel geometry and sets the stop flags that end the loops. The view
 * model's MaskList is the shared state: new masks go in at index 0, the data grid's SelectedIndex
 * addresses the list directly, and the panel is addressed by each mask's Guid. Upload requests
 * only raise _uploadFlag, which the upload loop checks every 100 ms before it renders and sends a
 * PNG.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.Pages.Object.Device;
using LorviZa.Views.Windows;
using Application = System.Windows.Application;
using CheckBox = System.Windows.Controls.CheckBox;
using ComboBox = System.Windows.Controls.ComboBox;
using FileDialog = Microsoft.Win32.FileDialog;
using Page = System.Windows.Controls.Page;
using PixelFormat = System.Windows.Media.PixelFormat;
using Utilities = LorviZa.Utilities.Utilities;

namespace LorviZa.Views.Pages.Object.Device
{
    /// <summary>
    /// Projector 3D sim manual adjust
    /// </summary>
    public partial class Projector3DSimMaskingAdjust : Page
    {
        /// <summary>
        /// Panel that draws the masks. Every add, remove, select, reorder and style change in this
        /// page is repeated on it by the mask's Guid. Every call on it uses ?., so a null panel
        /// turns those calls into no-ops.
        /// </summary>
        private Projector3DSimMaskingAdjustPanel maskingAdjustPanel = App.GetService<Projector3DSimMaskingAdjustPanel>();

        /// <summary>
        /// Bound as DataContext. The grid shows MaskList in the same order, so
        /// mask_datagrid.SelectedIndex is used as a MaskList index throughout.
        /// </summary>
        private Projector3DSimMaskingAdjustViewModel maskingAdjustViewModel = new Projector3DSimMaskingAdjustViewModel();
        /// <summary>
        /// Set in Page_Loaded. While it is null, the handlers skip their current-object check and
        /// run anyway.
        /// </summary>
        private ProjectorObject _projectorObject = null;
        /// <summary>
        /// Device id read from the right floating window view model on load. closeWindow also uses
        /// it to find the object that stores the panel geometry.
        /// </summary>
        private string _objectId = "";

        // upload flag
        private bool _uploadFlag = false;

        // stop flag
        private bool _isStopMarker = false;

        // stop flag
        private bool _isStopUpload = false;

        // stop flag
        private bool _isStopLineWidth = false;

        // line width
        private int _lineWidth = 0;

        /// <summary>
        /// DataContext is set before InitializeComponent, so bindings created while the XAML loads
        /// already resolve against the view model.
        /// </summary>
        public Projector3DSimMaskingAdjust()
        {
            DataContext = maskingAdjustViewModel;
            InitializeComponent();
        }

        /// <summary>
        /// Wires the page up each time it is loaded. The stop flags are cleared before each loop
        /// starts, so a page that was unloaded and then loaded again gets fresh loops.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // closeWindow acts only on the message "-1". Any other value from this message leaves
            // the panel open.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.FloatingCenterWinShow, (o, m) =>
            {
                closeWindow(m);
            });

            _isStopMarker = false;
            Task.Run(() => { MarkerProcessMessages(); });

            _isStopUpload = false;
            // UploadProcessMessages is async void. Task.Run only starts it, and its loop then runs
            // until _isStopUpload or Utilities.IsExit is set.
            Task.Run(() => { UploadProcessMessages(); });

            // Resetting the cached width to 0 makes the first pass of the loop send the view
            // model's width to the device, unless that width is also 0.
            _lineWidth = 0;
            _isStopLineWidth = false;
            Task.Run(() => { SetLineWidthProcessMessages(); });

            var vm = App.GetService<RightFloatingWindowViewModel>();
            if (vm != null)
            {
                this._objectId = vm.ShowDeviceId;
                // An empty device id skips opening the panel entirely.
                if (!string.IsNullOrEmpty(this._objectId))
                {
                    var popWindow = App.GetService<Projector3DSimMaskingAdjustPanel>();
                    if (popWindow != null)
                    {
                        popWindow.SetObjectId(this._objectId);
                        var projObj = IIAController.Controller.MasterDataManager.Default.GetObject(_objectId) as ProjectorObject;
                        if (projObj != null)
                        {
                            // Reopens the panel at the geometry that closeWindow saved on the
                            // projector object. The arguments go in the order height, width, left,
                            // top.
                            PopWindowHelper.ShowWindow(popWindow, (int)projObj.PopWIndowHeight, (int)projObj.PopWindowWidth, (int)projObj.PopWindowLeft, (int)projObj.PopWindowTop);
                        }
                    }
                }
            }

            // If the id does not resolve to a ProjectorObject, this stays null and the
            // default-mask step is skipped.
            _projectorObject = IIAController.Controller.MasterDataManager.Default.GetObject(_objectId) as ProjectorObject;
            if (_projectorObject != null)
            {
                // Reads the history entry at MaskSaveInIndex, so that index must be valid for
                // MaskBmpHistoryList. The default mask is added only when the first adjust entry
                // is not an initial line. An empty AdjustDataList adds nothing.
                if (_projectorObject.AdjustInfo.MaskBmpHistoryList[_projectorObject.AdjustInfo.MaskSaveInIndex].AdjustDataList.Count != 0)
                {
                    if (!((MaskAdjustData)_projectorObject.AdjustInfo.MaskBmpHistoryList[_projectorObject.AdjustInfo.MaskSaveInIndex].AdjustDataList[0]).IsInitLine)
                    {
                        AddDefalutMask();
                    }
                }
            }

            // Queued on the dispatcher, so it runs after Page_Loaded returns. When the view model
            // says not all masks are enabled, every mask in the list is switched off on the panel.
            Dispatcher.BeginInvoke(() =>
            {
                if (!maskingAdjustViewModel.IsAllEnable)
                {
                    foreach (var maskModel in maskingAdjustViewModel.MaskList)
                    {
                        maskingAdjustPanel?.SetMaskEnable(maskModel.Guid, false, false);
                    }
                }
            });

            // Restores the selection that mask_datagraid_SelectedCellsChanged recorded in
            // SelectedGuid before the page was last unloaded.
            if (!string.IsNullOrEmpty(maskingAdjustViewModel.SelectedGuid))
            {
                MaskSelectedChange(maskingAdjustViewModel.SelectedGuid);
            }

            // The remaining handlers let the panel drive this page: selection, reset, upload,
            // gradation and marker updates arrive as string messages.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.MaskSelectedChange, (o, m) =>
            {
                MaskSelectedChange(m);
            });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.MaskReset, (o, m) =>
            {
                MaskReset();
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.MaskUpload, (o, m) =>
            {
                UploadMask();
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

            // 言語表示数値更新
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.SettingUpdateLangText, (o, m) =>
            {
                // Ignored when another object is current. Setting ItemsSource to null and back
                // makes the grid rebuild its rows, so text shown in the new language is refreshed.
                if (_projectorObject != null && !Utilities.Utilities.IsCurrentObject(_projectorObject.ObjId))
                {
                    return;
                }
                mask_datagrid.ItemsSource = null;
                mask_datagrid.ItemsSource = maskingAdjustViewModel.MaskList;
            });
        }
        /// <summary>
        /// Unregisters every token that Page_Loaded registered, then closes the panel through
        /// closeWindow's "-1" path so its geometry is saved. The loops see the stop flags within
        /// one 100 ms sleep.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {

            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.MaskSelectedChange);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.MaskReset);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.MaskUpload);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.MaskGradation);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.MaskGradationBorder);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.MaskUpdateMarker);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.SettingUpdateLangText);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.FloatingCenterWinShow);

            closeWindow("-1");

            // stop flag
            _isStopMarker = true;
            _isStopUpload = true;
            _isStopLineWidth = true;
        }
        /// <summary>
        /// ソートマスクリスト順番
        /// </summary>
        private void SortMaskList()
        {
            // Gives row i the Z-index Count - i + 5, so the top row is drawn highest. For example,
            // three masks get 8, 7 and 6. Type 4 (the default mask) is skipped and keeps ZIndex 0,
            // so it stays underneath. The panel is told each new value before an upload is
            // requested.
            for (var i = 0; i < maskingAdjustViewModel.MaskList.Count; i++)
            {
                if (maskingAdjustViewModel.MaskList[i].Type != 4)
                {
                    maskingAdjustViewModel.MaskList[i].ZIndex = maskingAdjustViewModel.MaskList.Count - i + 5;
                    maskingAdjustPanel?.ResetZindex(maskingAdjustViewModel.MaskList[i].Guid, maskingAdjustViewModel.MaskList[i].ZIndex);
                }
            }
            UploadMask();
        }

        private void MarkerProcessMessages()
        {
        }

        /// <summary>
        /// upload process messages
        /// </summary>
        private async void UploadProcessMessages()
        {
            // Polls every 100 ms. Repeated UploadMask calls between two polls collapse into one
            // upload.
            while (!_isStopUpload && !Utilities.Utilities.IsExit)
            {
                if (_uploadFlag)
                {
                    // The flag is cleared before the work starts, so a request that arrives during
                    // an upload triggers another pass.
                    _uploadFlag = false;
                    await Task.Run(() =>
                    {
                        // The mask image is built through the application dispatcher because it
                        // reads the panel, a UI object, while the loop runs off the UI thread. The
                        // panel's FlipX and FlipY are passed along.
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            if (maskingAdjustPanel != null)
                            {
                                maskingAdjustViewModel.CreateUploadMaskImageData(maskingAdjustPanel, maskingAdjustPanel.m_ViewModel.FlipX, maskingAdjustPanel.m_ViewModel.FlipY);
                            }
                        }));
                    });
                    await Task.Run(() =>
                    {
                        if (_projectorObject != null)
                        {
                            // File name built from the history index. For example, MaskSaveInIndex
                            // 2 gives "manual_Mask_2.png" in the object's space. When that file is
                            // not there, nothing is uploaded.
                            var bmpName = string.Format("manual_Mask_{0}", _projectorObject?.AdjustInfo.MaskSaveInIndex);
                            var uploadFilePath = ProjectManager.GetInstance().GetObjectSpace(_projectorObject) + bmpName + ".png";
                            if (System.IO.File.Exists(uploadFilePath))
                            {
                                maskingAdjustViewModel.UploadMask(uploadFilePath);
                            }
                        }
                    });
                }

                System.Threading.Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Sends the line width only when it differs from the last value sent. Several changes
        /// within one 100 ms sleep therefore reach the device as one value, the last.
        /// </summary>
        private void SetLineWidthProcessMessages()
        {
            while (!_isStopLineWidth && !Utilities.Utilities.IsExit)
            {
                if (_lineWidth != maskingAdjustViewModel.LineWidth)
                {
                    _lineWidth = maskingAdjustViewModel.LineWidth;
                    maskingAdjustViewModel.SendLineWidth(maskingAdjustViewModel.LineWidth);
                }

                System.Threading.Thread.Sleep(100);
            }
        }
        private void MaskUpdateMarker(string guid)
        {
            if (_projectorObject != null)
            {
                if (!Utilities.Utilities.IsCurrentObject(_projectorObject.ObjId))
                {
                    return;
                }
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// マスク選択を変更する
        /// </summary>
        /// <param name="guid"></param>
        private void MaskSelectedChange(string guid)
        {
            // Same guard as the other message handlers: messages meant for another current object
            // are dropped.
            if (_projectorObject != null)
            {
                if (!Utilities.Utilities.IsCurrentObject(_projectorObject.ObjId))
                {
                    return;
                }
            }

            // A Guid that is not in the list is ignored.
            var maskModel = maskingAdjustViewModel.MaskList.FirstOrDefault(x => x.Guid == guid);
            if (maskModel != null)
            {
                var index = maskingAdjustViewModel.MaskList.IndexOf(maskModel);
                // When the grid already has this row, changing SelectedIndex would not change the
                // selection, so the panel is updated directly. Otherwise the panel update is left
                // to the grid's selection-changed path.
                if (mask_datagrid.SelectedIndex == index)
                {
                    maskingAdjustPanel?.SetMaskSelected(guid, maskModel.IsEnable, maskModel.IsGradation, maskModel.GradationValue, maskModel.IsInvert);
                }
                else
                {
                    mask_datagrid.SelectedIndex = index;
                }
            }
        }

        /// <summary>
        /// 追加のデフォルトのマスク
        /// </summary>
        private void AddDefalutMask()
        {
            // OldのPNG保存先
            var filePath = ProjectManager.GetInstance().GetObjectSpace(_projectorObject);
            // Name of the saved old mask image. For example, index 1 gives
            // "manual_Mask_old_1.png". GetImage returns an empty BitmapImage when the file is
            // missing.
            var fileName = string.Format("manual_Mask_old_{0}.png", _projectorObject?.AdjustInfo.MaskSaveInIndex);
            var file = filePath + fileName;
            var image = GetImage(file);
            // The default mask uses Type 4, which MaskType has no member for, and the fixed Guid
            // "Default". SortMaskList, upBtn_Click and DownBtn_Click never move it.
            var model = new Projector3DSimMaskingAdjustViewModel.MaskModel() { IsEnable = true, Type = 4, CountIndex = 0, ZIndex = 0, Guid = "Default", Filepath = fileName };

            // The list holds at most one "Default" entry, but the panel is given the image on
            // every call.
            if (maskingAdjustViewModel.MaskList.Where(C => C.Guid == "Default").ToList().Count == 0)
            {
                maskingAdjustViewModel.MaskList.Add(model);
            }

            maskingAdjustPanel?.AddDefaultImage(image, model.Guid, model.ZIndex, true);
        }

        /// <summary>
        /// リセットマスク
        /// </summary>
        private void MaskReset()
        {
            if (_projectorObject != null)
            {
                if (!Utilities.Utilities.IsCurrentObject(_projectorObject.ObjId))
                {
                    return;
                }
            }

            // Walks backwards so RemoveAt does not shift rows not yet visited. Line rows (Type 0)
            // stay and lose their invert flag. Polygon, ellipse, bitmap and default rows are
            // removed from the list only, not from the panel.
            for (var i = maskingAdjustViewModel.MaskList.Count - 1; i >= 0; i--)
            {
                if (maskingAdjustViewModel.MaskList[i].Type != 0)
                {
                    maskingAdjustViewModel.MaskList.RemoveAt(i);
                }
                else
                {
                    maskingAdjustViewModel.MaskList[i].IsInvert = false;
                }
            }

            maskingAdjustViewModel.SelectedGuid = "Line";
        }

        /// <summary>
        /// マスクをアップロードする
        /// </summary>
        private void UploadMask()
        {
            if (_projectorObject != null)
            {
                if (!Utilities.Utilities.IsCurrentObject(_projectorObject.ObjId))
                {
                    return;
                }
            }
            // Only raises the flag. UploadProcessMessages does the actual upload on its next poll.
            _uploadFlag = true;
        }

        /// <summary>
        /// グラデーションマスク
        /// </summary>
        /// <param name="gradationValue"></param>
        private void GradationMask(string gradationValue)
        {
            if (_projectorObject != null)
            {
                if (!Utilities.Utilities.IsCurrentObject(_projectorObject.ObjId))
                {
                    return;
                }
            }
            // Applies the value to the row selected in the grid. double.Parse uses the current
            // culture and throws FormatException for non-numeric text.
            var maskModel = maskingAdjustViewModel.MaskList[mask_datagrid.SelectedIndex];
            maskModel.GradationValue = double.Parse(gradationValue);
            maskingAdjustPanel?.GradationBlend(maskModel.Guid, maskModel.IsGradation, maskModel.GradationValue, maskModel.IsInvert, true);
            // The new gradation is drawn on the panel first and then queued for upload.
            UploadMask();
        }

        /// <summary>
        /// 画像選択時のグラデーション設定
        /// </summary>
        /// <param name="guid"></param>
        private void GradationBorderMask(string guid)
        {
            if (_projectorObject != null)
            {
                if (!Utilities.Utilities.IsCurrentObject(_projectorObject.ObjId))
                {
                    return;
                }
            }
            // When no mask has this Guid, an InvalidOperationException is thrown and caught at
            // once, so the case is only logged.
            var maskModel = maskingAdjustViewModel.MaskList.FirstOrDefault(x => x.Guid == guid);
            if (maskModel != null)
            {
                maskingAdjustPanel?.GradationBlend(maskModel.Guid, maskModel.IsGradation, maskModel.GradationValue, maskModel.IsInvert, false);
            }
            else
            {
                try
                {
                    DebugInfo.GetLocation("C:\\Work\\SVN\\VSS\\v2.2\\prototype-app_release\\Source\\App\\IntegratedImageAdjust\\Views\\Pages\\Object\\Device\\Projector\\Projector3DSimMaskingAdjust.xaml.cs", "GradationBorderMask", 443);
                    throw new InvalidOperationException(DebugInfo.FormatMessage("maskmodel is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex, null);
                }
            }
        }

        /// <summary>
        /// コンボボックスの選択変更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // After any choice, the combo box returns to item 0 and closes.
            addCmb.SelectedIndex = 0;
            addCmb.IsDropDownOpen = false;
        }

        /// <summary>
        /// マスクの上にボタンをクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void upBtn_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            var i = mask_datagrid.SelectedIndex;
            // No selection (-1) or the top row (0) cannot move up.
            if (i == -1 || i == 0)
            {
                return;
            }
            // Only polygon, ellipse and bitmap rows (Types 1 to 3) move. SortMaskList then
            // renumbers the Z-indexes and requests an upload.
            if (maskingAdjustViewModel.MaskList[i].Type == 1 || maskingAdjustViewModel.MaskList[i].Type == 2 || maskingAdjustViewModel.MaskList[i].Type == 3)
            {
                maskingAdjustViewModel.MaskList.Move(i, i - 1);
                SortMaskList();
            }
        }

        /// <summary>
        /// マスクの下ボタンをクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DownBtn_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            int i = mask_datagrid.SelectedIndex;
            // No selection or the last row cannot move down.
            if (i == -1 || i == maskingAdjustViewModel.MaskList.Count - 1)
            {
                return;
            }
            if (maskingAdjustViewModel.MaskList[i].Type == 1 || maskingAdjustViewModel.MaskList[i].Type == 2 || maskingAdjustViewModel.MaskList[i].Type == 3)
            {
                // A movable mask never moves below a Line row, so Line rows stay under the movable
                // masks.
                if (maskingAdjustViewModel.MaskList[i + 1].Type == 0)
                {
                    return;
                }
                maskingAdjustViewModel.MaskList.Move(i, i + 1);
                SortMaskList();
            }
        }

        /// <summary>
        /// 追加BMPボタンをクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void addBmpBtn_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            // The list, including Line and default rows, is capped at 99 entries.
            if (maskingAdjustViewModel.MaskList.Count >= 99)
            {
                return;
            }
            try
            {
                DebugInfo.GetLocation("C:\\Work\\SVN\\VSS\\v2.2\\prototype-app_release\\Source\\App\\IntegratedImageAdjust\\Views\\Pages\\Object\\Device\\Projector\\Projector3DSimMaskingAdjust.xaml.cs", "addBmpBtn_Click", 502);
                // Without a projector object the method logs and returns before any dialog opens.
                if (_projectorObject == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("maskmodel is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex, null);
                return;
            }
            OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Filter = "Image files (*.bmp;*.dib;)|*.bmp;*.dib;";
            var focusService = App.GetService<Services.IWindowsFocusService>() as Services.WindowsFocusService;
            // The focus service is put in menu mode while the dialog is open. Both the OK and the
            // cancel paths switch it back.
            focusService?.SetIsMenu(true);

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                // 2K means exactly 1920x1200. 4K means 4096x2160, 3840x2400 or 3840x2160. For any
                // other resolution, neither check below runs and the image is accepted as it
                // loads.
                bool is2k = (_projectorObject.ProjectorInfo.ResolutionWidth.Equals(1920d) && _projectorObject.ProjectorInfo.ResolutionHeight.Equals(1200d));
                bool is4k = (_projectorObject.ProjectorInfo.ResolutionWidth.Equals(4096d) && _projectorObject.ProjectorInfo.ResolutionHeight.Equals(2160d))
                    || (_projectorObject.ProjectorInfo.ResolutionWidth.Equals(3840d) && _projectorObject.ProjectorInfo.ResolutionHeight.Equals(2400d))
                    || (_projectorObject.ProjectorInfo.ResolutionWidth.Equals(3840d) && _projectorObject.ProjectorInfo.ResolutionHeight.Equals(2160d));

                focusService?.SetIsMenu(false);

                using (var stream = new FileStream(openFileDialog.FileName, FileMode.Open, FileAccess.Read))
                {
                    try
                    {
                        BitmapImage bitmapImage = new BitmapImage();
                        bitmapImage.BeginInit();
                        bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                        bitmapImage.StreamSource = stream;
                        bitmapImage.EndInit();
                        bitmapImage.Freeze();

                        // Only 1 bit and 8 bit per pixel images pass.
                        bool isbit = bitmapImage.Format.BitsPerPixel == 1 || bitmapImage.Format.BitsPerPixel == 8;
                        // Both sides must be at least 8 pixels. 2K allows up to 1920x1200 and 4K
                        // up to 4096x2400. For example, a 4096x2160 image passes the 4K bound but
                        // fails the 2K one.
                        bool isXY2kMax = (bitmapImage.PixelWidth >= 8)
                            && (bitmapImage.PixelWidth <= 1920)
                            && (bitmapImage.PixelHeight >= 8)
                            && (bitmapImage.PixelHeight <= 1200);
                        bool isXY4kMax = bitmapImage.PixelWidth >= 8
                            && bitmapImage.PixelWidth <= 4096
                            && bitmapImage.PixelHeight >= 8
                            && bitmapImage.PixelHeight <= 2400;

                        // The pattern matches when the extension contains "bmp" or "bid" anywhere.
                        // For example, ".bmp" passes.
                        bool isExtBmpOrBid = Regex.IsMatch(Path.GetExtension(openFileDialog.FileName), "bmp|bid");
                        if (is2k)
                        {
                            if (!isXY2kMax || !isExtBmpOrBid || !isbit)
                            {
                                //マスクサイズの上限は1920*1200
                                //フォーマットが1bitまたは8bit（2K）
                                //データ拡張子が.bmpか.bid
                                MessageBoxWindow.ShowErrorDialog(null, Utilities.ErrorCode.S_ImageFormat2kErrorCode, "", "");

                                return;
                            }
                        }
                        if (is4k)
                        {
                            if (!isXY4kMax || !isExtBmpOrBid || !isbit)
                            {
                                //マスクサイズの上限は4096*2400
                                //フォーマットが1bitまたは8bit
                                //データ拡張子が.bmpか.bid
                                MessageBoxWindow.ShowErrorDialog(null, Utilities.ErrorCode.S_ImageFormat4kErrorCode, "", "");
                                return;
                            }
                        }

                        // AddViewModelData copies the file into the object space and inserts the
                        // new row at index 0, so FirstOrDefault returns that new row.
                        AddViewModelData(MaskType.Bitmap, openFileDialog.FileName);
                        var newModel = maskingAdjustViewModel.MaskList.FirstOrDefault();
                        if (newModel != null)
                        {
                            maskingAdjustPanel?.AddImage(bitmapImage, newModel.Guid, newModel.ZIndex);
                        }
                        else
                        {
                            try
                            {
                                DebugInfo.GetLocation("C:\\Work\\SVN\\VSS\\v2.2\\prototype-app_release\\Source\\App\\IntegratedImageAdjust\\Views\\Pages\\Object\\Device\\Projector\\Projector3DSimMaskingAdjust.xaml.cs", "addBmpBtn_Click", 567);
                                throw new InvalidOperationException(DebugInfo.FormatMessage("newModel is null"));
                            }
                            catch (InvalidOperationException ex)
                            {
                                LogUtils.Error(ex, null);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Any failure while loading or adding shows the format error for the
                        // projector's resolution. For other resolutions, no dialog is shown.
                        if (is2k)
                        {
                            MessageBoxWindow.ShowErrorDialog(null, Utilities.ErrorCode.S_ImageFormat2kErrorCode, "", "");
                        }
                        if (is4k)
                        {
                            MessageBoxWindow.ShowErrorDialog(null, Utilities.ErrorCode.S_ImageFormat4kErrorCode, "", "");
                        }
                    }
                    finally
                    {
                        // Also runs on the early returns above, so the dialog is disposed on every
                        // path after OK.
                        openFileDialog.Dispose();
                    }
                }
            }
            else
            {
                focusService?.SetIsMenu(false);
                openFileDialog.Dispose();
            }
        }

        /// <summary>
        /// ポリゴンマスクの追加
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void addPolygonBtn_Click(object sender, RoutedEventArgs e)
        {
            if (maskingAdjustViewModel.MaskList.Count >= 99)
            {
                return;
            }
            // Adds the row at index 0, then creates the shape on the panel with the fixed initial
            // values given here.
            AddViewModelData(MaskType.CustomPolygon);
            var newModel = maskingAdjustViewModel.MaskList.FirstOrDefault();
            if (newModel != null)
            {
                maskingAdjustPanel?.AddPolygon(newModel.Guid, newModel.ZIndex, 576d, 324d,
                    760d, 340d);
            }
            else
            {
                try
                {
                    DebugInfo.GetLocation("C:\\Work\\SVN\\VSS\\v2.2\\prototype-app_release\\Source\\App\\IntegratedImageAdjust\\Views\\Pages\\Object\\Device\\Projector\\Projector3DSimMaskingAdjust.xaml.cs", "addPolygonBtn_Click", 621);
                    throw new InvalidOperationException(DebugInfo.FormatMessage("newModel is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex, null);
                }
            }
            // 一個ずつ作成する
            addCmb.IsDropDownOpen = false;
        }


        /// <summary>
        /// 楕円マスクの追加
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void addEllipseBtn_Click(object sender, RoutedEventArgs e)
        {
            if (maskingAdjustViewModel.MaskList.Count >= 99)
            {
                return;
            }
            // Same flow as addPolygonBtn_Click, but with an ellipse and its own initial values.
            AddViewModelData(MaskType.CustomEllipse);
            var newModel = maskingAdjustViewModel.MaskList.FirstOrDefault();
            if (newModel != null)
            {
                maskingAdjustPanel?.AddEllipse(newModel.Guid, newModel.ZIndex, 800d, 400d,
                    140d, 85d);
            }
            else
            {
                try
                {
                    DebugInfo.GetLocation("C:\\Work\\SVN\\VSS\\v2.2\\prototype-app_release\\Source\\App\\IntegratedImageAdjust\\Views\\Pages\\Object\\Device\\Projector\\Projector3DSimMaskingAdjust.xaml.cs", "addEllipseBtn_Click", 650);
                    throw new InvalidOperationException(DebugInfo.FormatMessage("newModel is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex, null);
                }
            }
            // 一個ずつ作成する
            addCmb.IsDropDownOpen = false;

        }

        /// <summary>
        /// 追加ViewModelデータ
        /// </summary>
        private void AddViewModelData(MaskType maskType, string filePath = "")
        {
            // Works out CountIndex. Polygons and ellipses share one sequence, counted over every
            // row that is not a bitmap. Bitmaps have their own sequence. The next number is the
            // highest plus one. For example, bitmaps numbered 1, 2 and 5 give 6. Once the highest
            // number reaches 99, the first unused number from 1 to 99 is reused. If all of them
            // are used, the number stays 1.
            var type = (int)maskType;
            int max = 1;
            var list = new List<Projector3DSimMaskingAdjustViewModel.MaskModel>();
            if (maskType == MaskType.CustomPolygon || maskType == MaskType.CustomEllipse)
            {
                list = maskingAdjustViewModel.MaskList.Where(x => x.Type != (int)MaskType.Bitmap).ToList();
            }
            else
            {
                list = maskingAdjustViewModel.MaskList.Where(x => x.Type == type).ToList();
            }

            var maxIndex = 0;
            if (list.Count > 0)
            {
                maxIndex = list.Max(x => x.CountIndex);
            }


            if (maxIndex >= 99)
            {
                for (var i = 1; i < 100; i++)
                {
                    if (ExistIndex(i, list))
                    {
                    }
                    else
                    {
                        max = i;
                        break;
                    }
                }
            }
            else
            {
                max = maxIndex + 1;
            }

            if (!string.IsNullOrEmpty(filePath))
            {
                // ファイル名にディレクトリは不要のため、取り除く
                string srcFileName = Path.GetFileName(filePath);
                // C:\Users\各ユーザアカウント\AppData\Local\Temp\IntegratedImageAdjust にコピーして保存する
                string filePathNormal = ProjectManager.GetInstance().GetObjectSpace(_projectorObject) + srcFileName;
                // Overwrites any same-named file already in the object space. Filepath keeps only
                // the bare file name.
                File.Copy(filePath, filePathNormal, true);
                filePath = srcFileName;
            }
            var model = new Projector3DSimMaskingAdjustViewModel.MaskModel();
            model.Type = type;
            model.IsInvert = false;
            model.IsEnable = true;
            model.CountIndex = max;
            // The new mask is drawn above every existing one. An empty list starts at 1.
            model.ZIndex = maskingAdjustViewModel.MaskList.Select(c => c.ZIndex).DefaultIfEmpty().Max() + 1;
            model.Guid = Guid.NewGuid().ToString();
            model.Filepath = filePath;


            // New masks always become the top row. MaskListCount is kept equal to the list size.
            maskingAdjustViewModel.MaskList.Insert(0, model);
            maskingAdjustViewModel.MaskListCount = maskingAdjustViewModel.MaskList.Count;
        }

        /// <summary>
        /// 存在インデックス
        /// </summary>
        /// <returns></returns>
        private bool ExistIndex(int index, List<Projector3DSimMaskingAdjustViewModel.MaskModel> maskModels)
        {
            // Linear scan that returns true on the first row with a matching CountIndex.
            foreach (var maskModel in maskModels)
            {
                if (maskModel.CountIndex == index)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 画像変更のボタン(BMP、BITで追加されたイメージの変更に使用する)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void changeImagebtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // One button with two roles. For a bitmap row (Type 3) it replaces the image; for any
            // other row it toggles gradation. The selected row is used, so a row must be selected.
            if (sender is Controls.PathButton)
            {
                var maskModel = maskingAdjustViewModel.MaskList[mask_datagrid.SelectedIndex];
                if (maskModel.Type == 3)
                {
                    Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                    // Unlike adding a bitmap, this accepts PNG as well, and it checks only the bit
                    // depth, not the size.
                    openFileDialog.Filter = "Image files (*.bmp;*.dib;*.png;)|*.bmp;*.dib;*.png;";

                    var dialogResult = openFileDialog.ShowDialog();

                    // A null dialog result shows the read error. False (cancel) does nothing.
                    if (dialogResult != null)
                    {
                        if ((bool)dialogResult)
                        {
                            using (var stream = new FileStream(openFileDialog.FileName, FileMode.Open, FileAccess.Read))
                            {
                                try
                                {
                                    BitmapImage bitmapImage = new BitmapImage();
                                    bitmapImage.BeginInit();
                                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                                    bitmapImage.StreamSource = stream;
                                    bitmapImage.EndInit();
                                    bitmapImage.Freeze();

                                    if (bitmapImage.Format.BitsPerPixel == 1 || bitmapImage.Format.BitsPerPixel == 8)
                                    {
                                        // ファイル名にディレクトリは不要のため、取り除く
                                        string srcFileName = Path.GetFileName(openFileDialog.FileName);
                                        // C:\Users\各ユーザアカウント\AppData\Local\Temp\IntegratedImageAdjust にコピーして保存する
                                        string filePath = ProjectManager.GetInstance().GetObjectSpace(_projectorObject) + srcFileName;
                                        // The new file is copied into the object space before the
                                        // panel switches to the new image, keeping the current
                                        // invert state.
                                        File.Copy(openFileDialog.FileName, filePath, true);
                                        maskModel.Filepath = srcFileName;

                                        maskingAdjustPanel?.ChangeImagePath(maskModel.Guid, bitmapImage, maskModel.IsInvert);
                                    }
                                    else
                                    {
                                        //諸元で不許可
                                        MessageBoxWindow.ShowErrorDialog(null, Utilities.ErrorCode.O_ReadCustomMaskErrorCode, "", "");
                                    }
                                }
                                catch (Exception)
                                {
                                    //諸元で画像変更不許可
                                    MessageBoxWindow.ShowErrorDialog(null, Utilities.ErrorCode.O_ReadCustomMaskErrorCode, "", "");
                                }
                            }

                        }
                    }
                    else
                    {
                        //諸元で画像変更不許可
                        MessageBoxWindow.ShowErrorDialog(null, Utilities.ErrorCode.O_ReadCustomMaskErrorCode, "", "");
                    }

                }
                else
                {
                    // グラデーションボタンのトリガー関数は初期状態を持つため、変更可能
                    maskModel.IsGradation = !maskModel.IsGradation;
                    // A disabled mask only has its flag toggled. It is redrawn and uploaded only
                    // while enabled.
                    if (maskModel.IsEnable)
                    {
                        maskingAdjustPanel?.GradationBlend(maskModel.Guid, maskModel.IsGradation, maskModel.GradationValue, maskModel.IsInvert, true);
                        UploadMask();
                    }
                }
            }
        }

        /// <summary>
        /// 選択したマスクの情報を変更する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mask_datagraid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // Updates the panel and records the Guid, which Page_Loaded uses to restore the
            // selection.
            if (mask_datagrid.SelectedIndex != -1)
            {
                var model = maskingAdjustViewModel.MaskList[mask_datagrid.SelectedIndex];
                var guid = model.Guid;
                maskingAdjustPanel?.SetMaskSelected(guid, model.IsEnable, model.IsGradation, model.GradationValue, model.IsInvert);
                maskingAdjustViewModel.SelectedGuid = guid;
            }
        }

        /// <summary>
        /// 選択チェック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void isEnable_chk_Click(object sender, RoutedEventArgs e)
        {
            if (mask_datagrid.SelectedIndex != -1)
            {
                var model = maskingAdjustViewModel.MaskList[mask_datagrid.SelectedIndex];
                var guid = model.Guid;

                // Passes IsEnable as the model holds it when the click is handled. Enabled masks
                // also get keyboard focus moved to the panel.
                maskingAdjustPanel?.SetMaskEnable(guid, model.IsEnable, true);
                if (model.IsEnable)
                {
                    maskingAdjustPanel?.Focus();
                }
            }
        }

        /// <summary>
        /// 画像反転ボタンの反転トリガ関数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void invert_btn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (sender is Controls.PathButton && mask_datagrid.SelectedIndex != -1)
            {
                // Nothing happens without a selected row. The flag is flipped first, so the panel
                // receives the new state.
                maskingAdjustViewModel.MaskList[mask_datagrid.SelectedIndex].IsInvert = !maskingAdjustViewModel.MaskList[mask_datagrid.SelectedIndex].IsInvert;
                var model = maskingAdjustViewModel.MaskList[mask_datagrid.SelectedIndex];
                var guid = model.Guid;
                // The panel receives the flipped invert state together with the row's gradation
                // settings.
                maskingAdjustPanel?.SetMaskInvert(guid, model.IsInvert, model.IsGradation, model.GradationValue);
            }
        }

        /// <summary>
        /// 追加マスクを削除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void delete_btn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (sender is Controls.PathButton)
            {
                if (mask_datagrid.SelectedIndex != -1)
                {
                    // The element is removed from the panel while its Guid is still readable from
                    // the list.
                    var index = mask_datagrid.SelectedIndex;
                    var guid = maskingAdjustViewModel.MaskList[mask_datagrid.SelectedIndex].Guid;
                    maskingAdjustPanel?.RemoveUIElement(guid);

                    maskingAdjustViewModel.MaskList.RemoveAt(mask_datagrid.SelectedIndex);
                    // Keeps the same row index, clamped to the new last row. For example, deleting
                    // row 4 of 5 selects row 3. An empty list gives -1, which clears the
                    // selection.
                    if (index > maskingAdjustViewModel.MaskList.Count - 1)
                    {
                        index = maskingAdjustViewModel.MaskList.Count - 1;
                    }
                    mask_datagrid.SelectedIndex = index;
                }
            }

            // Runs even when nothing was deleted, so the count always matches the list.
            maskingAdjustViewModel.MaskListCount = maskingAdjustViewModel.MaskList.Count;
        }

        #region Checkbox直接クリックできない対策

        /// <summary>
        /// CheckBoxが直接Clickできない対策
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mask_datagrid_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Every key pressed in the grid is swallowed, so the keyboard cannot change the
            // selection or toggle cells.
            e.Handled = true;
        }

        #endregion


        /// <summary>
        /// 指定ファイルのBitmapImageを取得する
        /// ファイルロックを回避するのにメモリ展開する
        /// </summary>
        /// <param name="imagePath"></param>
        /// <returns></returns>
        private BitmapImage GetImage(string imagePath)
        {
            // A missing file returns this uninitialised BitmapImage rather than throwing.
            BitmapImage image = new BitmapImage();
            var exist = System.IO.File.Exists(imagePath);
            
            //ファイルが存在しない場合は初期化画像を返す。
            if (exist)
            {
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                //ファイルをメモリストリームで開いて、リソース占有を防ぐ。
                using (System.IO.Stream stream = new System.IO.MemoryStream(System.IO.File.ReadAllBytes(imagePath)))
                {
                    image.StreamSource = stream;
                    image.EndInit();
                    image.Freeze();
                }
            }
            return image;
        }

        #region checkboxのマウスキャプチャ問題の対応

        /// <summary>
        /// checkboxのマウスキャプチャ問題の対応
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mask_datagrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing the mouse on an enabled row moves focus to the panel.
            if (mask_datagrid.SelectedIndex != -1)
            {
                var maskModel = maskingAdjustViewModel.MaskList[mask_datagrid.SelectedIndex];
                if (maskModel.IsEnable)
                {
                    maskingAdjustPanel?.Focus();
                }
            }
        }

        #endregion

        #region ポップウィンドウを閉じる

        /// <summary>
        /// ポップウィンドウを閉じる
        /// </summary>
        private void closeWindow(string message)
        {
            // 右メニュー(0)か隠すボタン(1)か(-1)でクローズされたかを判定
            if (message == "-1")
            {
                // Before closing, the panel's position and actual size are stored on the projector
                // object. Page_Loaded reads them back the next time it opens the panel.
                var popWindow = App.GetService<Projector3DSimMaskingAdjustPanel>();
                if (popWindow != null)
                {
                    // ウインドウ座標,サイズ情報保持　
                    Window window = Window.GetWindow(popWindow);
                    if (window != null)
                    {
                        // 該当のプロジェクターオブジェクトにウインドウ情報を保持
                        var projObj = IIAController.Controller.MasterDataManager.Default.GetObject(_objectId) as ProjectorObject;
                        if (projObj != null)
                        {
                            projObj.PopWindowLeft = window.Left;
                            projObj.PopWindowTop = window.Top;
                            projObj.PopWindowWidth = window.ActualWidth;
                            projObj.PopWIndowHeight = window.ActualHeight;
                        }
                    }

                    Utilities.Utilities.CloseWindow(popWindow);
                }
            }
        }

        #endregion

        /// <summary>
        /// These values are the Type numbers stored on each MaskModel. Type 4, used only for the
        /// default mask, has no member.
        /// </summary>
        private enum MaskType : int
        {
            Line = 0,
            CustomPolygon = 1,
            CustomEllipse = 2,
            Bitmap = 3,
        }
    }
}
