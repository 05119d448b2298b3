/*
 * Keeps an ordered mask list in the view model in step with a masking adjust panel: user actions
 * add, reorder, enable, invert, grade or delete masks, and each change is pushed to the panel by
 * the mask's GUID. Page_Loaded starts three polling loops on pool threads and registers messenger
 * handlers. One loop drains the marker queue, one watches an upload flag, and one sends line width
 * changes. Page_Unloaded unregisters the handlers and raises stop flags that end the loops.
 * Message handlers first check that the current object is fmpOutputObject. Row 0 of the list is
 * the top mask, and new masks are inserted there.
 */
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using static LorviZa.ViewModels.MaskingAdjustViewModel;
using LorviZa.IntegratedImageAdjust;
using CommunityToolkit.Mvvm.Messaging;

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// MaskingAdjust.xaml の相互作用ロジック
    /// </summary>
    public partial class MaskingAdjust : Page
    {
        /// <summary>
        /// Set in Page_Loaded from the object found by the shown device id, and null when that
        /// object is not an FmpOutput; while null, the current-object guards in the handlers never
        /// return early.
        /// </summary>
        private FmpOutput? fmpOutputObject;
        private string _objectId = "";
        /// <summary>
        /// Resolved from the application service container when the page is constructed; every
        /// drawing, selection, z-order and gradation call below goes to this instance, keyed by
        /// mask GUID.
        /// </summary>
        private FmpMaskingAdjustPanel maskingAdjustPanel = LorviZa.IntegratedImageAdjust.App.GetService<FmpMaskingAdjustPanel>()!;
        private MaskingAdjustViewModel maskingAdjustViewModel = new MaskingAdjustViewModel();
        /// <summary>
        /// A pending-request flag, not a count: UploadMask sets it and the upload loop clears it,
        /// so several requests within one 100 ms poll produce a single upload.
        /// </summary>
        private bool _uploadFlag = false;
        /// <summary>
        /// Stop flags read by the three polling loops; Page_Unloaded sets them and Page_Loaded
        /// clears them before starting new loops.
        /// </summary>
        private bool _isStopMarker = false;
        private bool _isStopUpload = false;
        private bool _isStopLineWidth = false;
        /// <summary>
        /// Last line width sent; reset to 0 on load so the first poll resends the current width
        /// unless that width is 0.
        /// </summary>
        private int _lineWidth = 0;

        private enum MaskType
        {
            Line,
            CustomPolygon,
            CustomEllipse,
            Bitmap
        }

        public MaskingAdjust()
        {
            // The data context is assigned before InitializeComponent, so XAML bindings find the
            // view model as soon as they are created.
            DataContext = maskingAdjustViewModel;
            InitializeComponent();
        }

        // 画面ロード
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Cleared before Task.Run so the new loop does not see a stop request left over from a
            // previous unload and exit at once.
            _isStopMarker = false;
            // The loops block on Thread.Sleep, so they run on pool threads and leave the UI thread
            // free.
            Task.Run(() =>
            {
                // プログレスバー処理が止まるため、別タスクとする
                MarkerProcessMessages();
            });

            _isStopUpload = false;
            Task.Run(() =>
            {
                UploadProcessMessages();
            });

            // Reset together with its stop flag so the restarted loop compares against 0 and
            // resends the current width.
            _lineWidth = 0;
            _isStopLineWidth = false;
            Task.Run(() =>
            {
                SetLineWidthProcessMessages();
            });

            // The device id stays empty when the service or its ShowDeviceId is missing; the panel
            // then gets no object id, and the lookup below uses the empty id.
            RightFloatingWindowViewModel? rightFloatingWindowViewModel = App.GetService<RightFloatingWindowViewModel>();
            string? showDeviceId = string.Empty;
            if (rightFloatingWindowViewModel != null)
            {
                showDeviceId = rightFloatingWindowViewModel.ShowDeviceId;
                if (!string.IsNullOrEmpty(showDeviceId))
                {
                    FmpMaskingAdjustPanel? fmpMaskingAdjustPanel = App.GetService<FmpMaskingAdjustPanel>();
                    if (fmpMaskingAdjustPanel != null)
                    {
                        fmpMaskingAdjustPanel.SetObjectId(showDeviceId);

                        //2d調整のみ表示
                        BaseObject? targetObject = IIAController.Controller.MasterDataManager.Default.GetObject(showDeviceId);
                        if (targetObject == null || !targetObject.Is3DObject)
                        {
                            GeomtryPage? geomtryPage = App.GetService<GeomtryPage>();
                            if (geomtryPage != null)
                            {
                                geomtryPage.ShowPanel(fmpMaskingAdjustPanel);
                            }
                        }
                    }
                }
            }

            // The as-cast yields null for any object that is not an FmpOutput, and that case is
            // only logged.
            fmpOutputObject = IIAController.Controller.MasterDataManager.Default.GetObject(showDeviceId) as FmpOutput;
            if (fmpOutputObject != null)
            {
                // The default mask is added only when the first adjust info has mask history and
                // its first entry is not flagged IsInitLine; the cast expects that entry to be a
                // MaskAdjustData.
                if ((fmpOutputObject.FmpAdjustInfoList.Count > 0) && (fmpOutputObject.FmpAdjustInfoList[0].MaskHistory.AdjustDataList.Count > 0) && !((MaskAdjustData)fmpOutputObject.FmpAdjustInfoList[0].MaskHistory.AdjustDataList[0]).IsInitLine)
                {
                    AddDefalutMask();
                }
            }
            else
            {
                // Throwing and catching at once gives LogUtils.Error an exception to record, and
                // loading carries on.
                try
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("fmpOutputObject is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }

            // Queued on the dispatcher instead of run inline, so the disable calls reach the panel
            // after the current load handler has finished.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!maskingAdjustViewModel.IsAllEnable)
                {

                    // When the view model reports that not all masks are enabled, every listed
                    // mask is disabled on the panel.
                    foreach (MaskingAdjustViewModel.MaskModel maskModel in maskingAdjustViewModel.MaskList)
                    {
                        if (maskingAdjustPanel != null)
                        {
                            maskingAdjustPanel.SetMaskEnable(maskModel.Guid, false, false);
                        }
                    }
                }
            }));

            // Restores the selection saved by mask_datagraid_SelectedCellsChanged on a previous
            // visit.
            if (!string.IsNullOrEmpty(maskingAdjustViewModel.SelectedGuid))
            {
                MaskSelectedChange(maskingAdjustViewModel.SelectedGuid);
            }

            // Each token maps to one handler, with this page as the recipient; the string payload
            // is a GUID or a value, depending on the token.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.MaskSelectedChange, (object o, string m) =>
            {
                MaskSelectedChange(m);
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.MaskReset, (object o, string m) =>
            {
                MaskReset();
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.MaskUpload, (object o, string m) =>
            {
                UploadMask();
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.MaskGradation, (object o, string m) =>
            {
                GradationMask(m);
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.MaskGradationBorder, (object o, string m) =>
            {
                GradationBorderMask(m);
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.MaskUpdateMarker, (object o, string m) =>
            {
                MaskUpdateMarker(m);
            });
            // Clearing and reassigning ItemsSource makes the grid rebuild its rows, so text that
            // depends on the language is shown again.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.SettingUpdateLangText, (object o, string m) =>
            {
                // 以下のデータがfalseの時は、OutputSettingで設定したObjectIdでfmpOutputObjectが更新されていない可能性がある。
                if (fmpOutputObject != null && !Utilities.Utilities.IsCurrentObject(fmpOutputObject.ObjId))
                {
                    return;
                }
                // グリッドを更新
                mask_datagrid.ItemsSource = null;
                mask_datagrid.ItemsSource = maskingAdjustViewModel.MaskList;
            });
        }

        // 画面アンロード
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // Each token registered in Page_Loaded is unregistered here; the messenger does not
            // allow one recipient to register twice for the same token, so the next load needs
            // this.
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.MaskSelectedChange);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.MaskReset);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.MaskUpload);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.MaskGradation);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.MaskGradationBorder);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.MaskUpdateMarker);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.SettingUpdateLangText);

            // Each loop sees its flag within one 100 ms sleep and exits; an upload pass that has
            // already started runs to completion.
            _isStopMarker = true;
            _isStopUpload = true;
            _isStopLineWidth = true;
        }

        // Indexを並び替え
        private void SortMaskList()
        {
            // Zindexを計算して並び替え
            for (int i = 0; i < maskingAdjustViewModel.MaskList.Count; i++)
            {
                // Recomputes z-order from list position, top row highest, for example four masks
                // get 9, 8, 7 and 6; the default mask (type 4) is skipped and keeps ZIndex 0,
                // below the lowest computed value of 6.
                if (maskingAdjustViewModel.MaskList[i].Type != 4)
                {
                    maskingAdjustViewModel.MaskList[i].ZIndex = maskingAdjustViewModel.MaskList.Count - i + 5;
                    maskingAdjustPanel.ResetZindex(maskingAdjustViewModel.MaskList[i].Guid, maskingAdjustViewModel.MaskList[i].ZIndex);
                }
            }
            // A reorder changes the composed mask, so an upload is requested.
            UploadMask();
        }

        // マーカーを処理
        private void MarkerProcessMessages()
        {
            // Polls every 100 ms until the page unloads or the application reports it is exiting.
            while (!_isStopMarker && !Utilities.Utilities.IsExit)
            {
                MaskingMarkerInfo info;
                IIAFmpVssLineMarker? marker = null;
                // Drains every queued request; the panel update runs on the UI thread through a
                // blocking Invoke, and SendMarker then runs on this pool thread with the marker it
                // returned.
                while (maskingAdjustViewModel.SetMarkerQueue.TryDequeue(out info))
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        marker = maskingAdjustViewModel.UpdateProjectingMarkersVss(maskingAdjustPanel!, info.guid, info.enable);
                    });

                    // SendMarker is skipped when UpdateProjectingMarkersVss returns no marker.
                    if (marker != null)
                    {
                        maskingAdjustViewModel.SendMarker(marker, info.enable);
                    }
                }
                Thread.Sleep(100);
            }
        }

        // アップロード
        private async void UploadProcessMessages()
        {
            while (!_isStopUpload && !Utilities.Utilities.IsExit)
            {
                if (_uploadFlag == true)
                {
                    // Cleared before the work starts, so a request that arrives during this pass
                    // triggers one more pass afterwards.
                    _uploadFlag = false;
                    byte[]? imageData = null;

                    // The mask image data is built first, on the UI thread because it reads the
                    // panel and its flip settings; the file read below starts only after this has
                    // finished.
                    await Task.Run(() =>
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            if (maskingAdjustPanel != null)
                            {
                                maskingAdjustViewModel.CreateUploadMaskImageData(maskingAdjustPanel, maskingAdjustPanel.m_ViewModel.FlipX, maskingAdjustPanel.m_ViewModel.FlipY);
                            }
                        });
                    });

                    await Task.Run(() =>
                    {
                        if (fmpOutputObject != null)
                        {
                            // Reads manual_Mask.png from the object's FmpSpace folder; nothing is
                            // uploaded when the file is absent or its bytes come back null.
                            string uploadFilePath = ProjectManager.GetInstance().GetFmpSpace(fmpOutputObject) + "manual_Mask.png";
                            if (File.Exists(uploadFilePath))
                            {
                                imageData = maskingAdjustViewModel.GetBytesByImagePath(uploadFilePath);
                                if (imageData != null)
                                {
                                    // アップロード処理
                                    maskingAdjustViewModel.UploadBlackLevel(imageData);
                                }
                            }
                        }
                    });
                }
                Thread.Sleep(100);
            }
        }

        // 線幅
        private void SetLineWidthProcessMessages()
        {
            while (!_isStopLineWidth && !Utilities.Utilities.IsExit)
            {
                // Polls the view model value instead of handling a change event, and sends only on
                // a difference; for example, going from 0 to 3 sends 3 once.
                if (this._lineWidth != maskingAdjustViewModel.LineWidth)
                {
                    this._lineWidth = maskingAdjustViewModel.LineWidth;
                    maskingAdjustViewModel.SendLineWidth(maskingAdjustViewModel.LineWidth);
                }

                Thread.Sleep(100);
            }
        }

        // マスクマーカー更新
        private void MaskUpdateMarker(string guid)
        {
            // 以下のデータがfalseの時は、OutputSettingで設定したObjectIdでfmpOutputObjectが更新されていない可能性がある。
            if (fmpOutputObject != null && !Utilities.Utilities.IsCurrentObject(fmpOutputObject.ObjId))
            {
                return;
            }

            // 最初のマスクデータの場合、空文字で送られてくる
            if (string.IsNullOrWhiteSpace(guid))
            {
                // An empty or whitespace GUID means the first mask data; the selected row's GUID
                // is used, or "Line" when no row is selected.
                int selecetedIndex = mask_datagrid.SelectedIndex;
                if (selecetedIndex != -1)
                {
                    guid = maskingAdjustViewModel.MaskList[selecetedIndex].Guid;
                }
                else
                {
                    guid = "Line";
                }
            }

            // Every GUID containing "Line" is reduced to the single "Line" entry, so all frame
            // lines share one marker update.
            if (guid.Contains("Line")) // Frameマスクの場合は全て同じデータのため、上記のみ
            {
                guid = "Line";
            }

            MaskModel? model = maskingAdjustViewModel.MaskList.Where(c => c.Guid == guid).FirstOrDefault();
            if (model != null)
            {
                // Clearing before enqueueing drops stale requests, so the marker loop handles only
                // the latest one.
                maskingAdjustViewModel.SetMarkerQueue.Clear();
                MaskingMarkerInfo info = new MaskingMarkerInfo();
                info.guid = model.Guid;
                info.enable = model.IsEnable;
                maskingAdjustViewModel.SetMarkerQueue.Enqueue(info);
            }
        }

        // 選択状態が同じ場合かDataGridを右クリックした場合の処理
        private void MaskSelectedChange(string guid)
        {
            // 以下のデータがfalseの時は、OutputSettingで設定したObjectIdでfmpOutputObjectが更新されていない可能性がある。
            if (fmpOutputObject != null && !Utilities.Utilities.IsCurrentObject(fmpOutputObject.ObjId))
            {
                return;
            }

            MaskModel? model = maskingAdjustViewModel.MaskList.FirstOrDefault(x => x.Guid == guid);
            if (model != null)
            {
                int newIndex = maskingAdjustViewModel.MaskList.IndexOf(model);
                // Reselecting the row that is already selected raises no selection change, so the
                // panel selection and marker are refreshed here; otherwise setting SelectedIndex
                // leaves that work to mask_datagraid_SelectedCellsChanged.
                if (mask_datagrid.SelectedIndex == newIndex)
                {
                    maskingAdjustPanel.SetMaskSelected(guid, model.IsEnable, model.IsGradation, model.GradationValue, model.IsInvert);
                    maskingAdjustViewModel.SetMarkerQueue.Clear();
                    MaskingAdjustViewModel.MaskingMarkerInfo info = new MaskingAdjustViewModel.MaskingMarkerInfo();
                    info.guid = model.Guid;
                    info.enable = model.IsEnable;
                    maskingAdjustViewModel.SetMarkerQueue.Enqueue(info);
                }
                else
                {
                    mask_datagrid.SelectedIndex = newIndex;
                }
            }
        }

        // デフォルトマスクの追加
        private void AddDefalutMask()
        {
            // GetImage returns an empty BitmapImage when manual_Mask_old.png does not exist in the
            // FmpSpace folder.
            string maskFile = ProjectManager.GetInstance().GetFmpSpace(fmpOutputObject) + "manual_Mask_old.png";

            BitmapImage image = GetImage(maskFile);

            MaskModel newModel = new MaskModel();
            newModel.IsEnable = true;
            newModel.Type = 4;
            newModel.CountIndex = 0;
            newModel.ZIndex = 0;
            newModel.Guid = "Default";
            newModel.Filepath = "manual_Mask_old.png";

            // Repeated loads add at most one "Default" list entry, appended at the end, but the
            // image is passed to the panel on every call.
            MaskModel? firstModel = maskingAdjustViewModel.MaskList.Where(C => C.Guid == "Default").FirstOrDefault();

            if (firstModel == null)
            {
                maskingAdjustViewModel.MaskList.Add(newModel);
            }

            maskingAdjustPanel.AddDefaultImage(image, newModel.Guid, newModel.ZIndex, true);
        }

        // マスクのリセット
        private void MaskReset()
        {
            // 以下のデータがfalseの時は、OutputSettingで設定したObjectIdでfmpOutputObjectが更新されていない可能性がある。
            if (fmpOutputObject != null && !Utilities.Utilities.IsCurrentObject(fmpOutputObject.ObjId))
            {
                return;
            }

            // マスクリセット
            for (int i = maskingAdjustViewModel.MaskList.Count - 1; i >= 0; i--)
            {
                if (maskingAdjustViewModel.MaskList[i].Type != (int)MaskType.Line)
                {
                    maskingAdjustViewModel.MaskList.RemoveAt(i);
                }
            }

            // Selection falls back to the line mask, the only kind left.
            maskingAdjustViewModel.SelectedGuid = "Line";
        }

        // マスクのアップロード
        private void UploadMask()
        {
            // 以下のデータがfalseの時は、OutputSettingで設定したObjectIdでfmpOutputObjectが更新されていない可能性がある。
            if (fmpOutputObject != null && !Utilities.Utilities.IsCurrentObject(fmpOutputObject.ObjId))
            {
                return;
            }

            // Only raises the flag; UploadProcessMessages does the work on its next poll.
            _uploadFlag = true;
        }

        // グラデーションマスク
        private void GradationMask(string gradationValue)
        {

            // 以下のデータがfalseの時は、OutputSettingで設定したObjectIdでfmpOutputObjectが更新されていない可能性がある。
            if (fmpOutputObject != null && !Utilities.Utilities.IsCurrentObject(fmpOutputObject.ObjId))
            {
                return;
            }

            // Applies to the selected row, not to a GUID from the message; the payload is parsed
            // with the current culture's number format.
            MaskModel model = maskingAdjustViewModel.MaskList[mask_datagrid.SelectedIndex];
            model.GradationValue = double.Parse(gradationValue);
            maskingAdjustPanel.GradationBlend(model.Guid, model.IsGradation, model.GradationValue, model.IsInvert);
            UploadMask();
        }

        // グラデーションマスクの幅
        private void GradationBorderMask(string guid)
        {
            // 以下のデータがfalseの時は、OutputSettingで設定したObjectIdでfmpOutputObjectが更新されていない可能性がある。
            if (fmpOutputObject != null && !Utilities.Utilities.IsCurrentObject(fmpOutputObject.ObjId))
            {
                return;
            }

            MaskModel? model = maskingAdjustViewModel.MaskList.FirstOrDefault(x => x.Guid == guid);
            if (model != null)
            {
                // Looks the mask up by GUID from the message; an unknown GUID is logged and
                // nothing is sent to the panel.
                maskingAdjustPanel.GradationBlend(model.Guid, model.IsGradation, model.GradationValue, model.IsInvert, false);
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

        // コンボボックスのドロップダウンが閉じたら、処理をする
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Resetting to index 0 after each pick makes the combo box act as a menu; assigning
            // the same index again raises no further change.
            addCmb.SelectedIndex = 0;
            addCmb.IsDropDownOpen = false;
        }

        // マスクをUp
        private void upBtn_Click(object sender, RoutedEventArgs e)
        {
            int selectedIndex = mask_datagrid.SelectedIndex;
            // Index 0 is already the top row; only polygon, ellipse and bitmap masks can move, so
            // Line and Default rows stay in place.
            if (selectedIndex == -1 || selectedIndex == 0)
            {
                return;
            }
            int type = maskingAdjustViewModel.MaskList[selectedIndex].Type;
            if (type == (int)MaskType.CustomPolygon || type == (int)MaskType.CustomEllipse || type == (int)MaskType.Bitmap)
            {
                maskingAdjustViewModel.MaskList.Move(selectedIndex, selectedIndex - 1);
                SortMaskList();
            }
        }

        // マスクをDown
        private void DownBtn_Click(object sender, RoutedEventArgs e)
        {
            int selectedIndex = mask_datagrid.SelectedIndex;
            if (selectedIndex == -1 || selectedIndex == maskingAdjustViewModel.MaskList.Count - 1)
            {
                return;
            }
            int type = maskingAdjustViewModel.MaskList[selectedIndex].Type;
            if (type == (int)MaskType.CustomPolygon || type == (int)MaskType.CustomEllipse || type == (int)MaskType.Bitmap)
            {
                // A custom mask is never moved below a Line row, so Line rows stay after the
                // custom masks they follow.
                if (maskingAdjustViewModel.MaskList[selectedIndex + 1].Type == (int)MaskType.Line)
                {
                    return;
                }
                maskingAdjustViewModel.MaskList.Move(selectedIndex, selectedIndex + 1);
                SortMaskList();
            }
        }

        // 画像をFmpSpaceフォルダ下にコピーしてデータを追加
        private void addBmpBtn_Click(object sender, RoutedEventArgs e)
        {
            // Caps the whole list, Line and Default entries included, at 99 rows.
            if (maskingAdjustViewModel.MaskList.Count >= 99)
            {
                return;
            }
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog
            {
                Filter = "Image files (*.bmp;*.dib;*.png;)|*.bmp;*.dib;*.png;"
            };
            var dialogResult = dialog.ShowDialog();
            if (dialogResult == true)
            {
                using (FileStream fs = new FileStream(dialog.FileName, FileMode.Open, FileAccess.Read))
                {
                    try
                    {
                        BitmapImage image = new BitmapImage();
                        image.BeginInit();
                        // With OnLoad the image is decoded during EndInit, so closing the stream
                        // at the end of the using block does not affect it.
                        image.CacheOption = BitmapCacheOption.OnLoad; // 既存のStreamを閉じる
                        image.StreamSource = fs;
                        image.EndInit();
                        image.Freeze();
                        // Only 1-bit and 8-bit images are accepted as masks; for example a 24-bit
                        // PNG shows the read error instead.
                        if (image.Format.BitsPerPixel == 1 || image.Format.BitsPerPixel == 8)
                        {
                            AddViewModelData(MaskType.Bitmap, dialog.FileName);
                            // AddViewModelData copies the file into the FmpSpace folder and
                            // inserts the new row at index 0, so the first row is the mask just
                            // added.
                            MaskModel? newModel = maskingAdjustViewModel.MaskList.FirstOrDefault();
                            if (newModel != null)
                            {
                                maskingAdjustPanel.AddImage(image, newModel.Guid, newModel.ZIndex);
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
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.O_ReadCustomMaskErrorCode, string.Empty, string.Empty);
                        }
                    }
                    catch (Exception)
                    {
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.O_ReadCustomMaskErrorCode, string.Empty, string.Empty);
                    }
                }
            }
            else if (dialogResult == null)
            {
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.O_ReadCustomMaskErrorCode, string.Empty, string.Empty);
            }
        }
        // ポリゴンの図形を追加
        private void addPolygonBtn_Click(object sender, RoutedEventArgs e)
        {
            if (maskingAdjustViewModel.MaskList.Count >= 99)
            {
                return;
            }
            // The new row goes in at index 0, which FirstOrDefault then returns.
            AddViewModelData(MaskType.CustomPolygon);
            MaskModel? newModel = maskingAdjustViewModel.MaskList.FirstOrDefault();
            if (newModel != null)
            {
                maskingAdjustPanel.AddPolygon(newModel.Guid, newModel.ZIndex);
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
            // Closes the add menu once the shape is placed.
            addCmb.IsDropDownOpen = false;
        }

        // 楕円の図形を追加
        private void addEllipseBtn_Click(object sender, RoutedEventArgs e)
        {
            if (maskingAdjustViewModel.MaskList.Count >= 99)
            {
                return;
            }
            // Same flow as the polygon button, drawing an ellipse instead.
            AddViewModelData(MaskType.CustomEllipse);
            MaskModel? newModel = maskingAdjustViewModel.MaskList.FirstOrDefault();
            if (newModel != null)
            {
                maskingAdjustPanel.AddEllipse(newModel.Guid, newModel.ZIndex);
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
            addCmb.IsDropDownOpen = false;
        }

        // マスクのリストを作成するためのデータを作成
        private void AddViewModelData(MaskType maskType, string filePath = "")
        {
            int type = (int)maskType;
            int count = 1;
            List<MaskModel>? models;
            // Polygons and ellipses share one numbering sequence drawn from every non-bitmap row,
            // Line and Default included, while bitmaps are numbered only among bitmaps.
            if (maskType == MaskType.CustomPolygon || maskType == MaskType.CustomEllipse)
            {
                models = maskingAdjustViewModel.MaskList.Where(x => x.Type != (int)MaskType.Bitmap).ToList();
            }
            else
            {
                models = maskingAdjustViewModel.MaskList.Where(x => x.Type == type).ToList();
            }

            int maxCountIndex = 0;
            if (models.Count > 0)
            {
                maxCountIndex = models.Max(x => x.CountIndex);
            }
            // Once the highest number reaches 99, the lowest free number from 1 to 99 is reused,
            // for example 5 after mask 5 was deleted; when none is free, count stays 1.
            if (maxCountIndex >= 99)
            {
                for (int i = 1; i < 100; i++)
                {
                    if (!ExistIndex(i, models))
                    {
                        count = i;
                        break;
                    }
                }
            }
            else
            {
                // Below 99 the next number is the maximum plus one even if lower numbers are free,
                // for example 1 and 3 give 4.
                count = maxCountIndex + 1;
            }
            if (!String.IsNullOrEmpty(filePath))
            {
                string fileName = Path.GetFileName(filePath);
                string copyPath = ProjectManager.GetInstance().GetFmpSpace(fmpOutputObject) + fileName;
                // Overwrites any file of the same name; the model keeps only the file name, which
                // is relative to the FmpSpace folder.
                File.Copy(filePath, copyPath, true);
                filePath = fileName;
            }

            MaskModel newModel = new MaskModel();
            newModel.Type = type;
            newModel.IsInvert = false;
            newModel.IsEnable = true;
            newModel.CountIndex = count;
            // One above the current highest ZIndex, so the new mask draws on top until
            // SortMaskList recomputes the order.
            newModel.ZIndex = maskingAdjustViewModel.MaskList.Max(c => c.ZIndex) + 1;
            newModel.Guid = Guid.NewGuid().ToString();
            newModel.Filepath = filePath;

            // Inserted as the top row; MaskListCount is kept equal to the list's size for
            // bindings.
            maskingAdjustViewModel.MaskList.Insert(0, newModel);
            maskingAdjustViewModel.MaskListCount = maskingAdjustViewModel.MaskList.Count;
        }

        // いずれかの図形データに、番号が被っていないかを確認
        private bool ExistIndex(int index, List<MaskModel> maskModels)
        {
            // Linear scan for a row already using this number.
            foreach (MaskModel maskModel in maskModels)
            {
                if (maskModel.CountIndex == index)
                {
                    return true;
                }
            }
            return false;
        }

        // Library
        private void changeImagebtn_Click(object sender, RoutedEventArgs e)
        {
            // The same button has two roles: a bitmap row gets a new image, and any other row
            // toggles gradation.
            if (sender is Controls.PathButton)
            {
                MaskModel model = maskingAdjustViewModel.MaskList[mask_datagrid.SelectedIndex];
                if (model.Type == (int)MaskType.Bitmap)
                {
                    Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog
                    {
                        Filter = "Image files (*.bmp;*.dib;*.png;)|*.bmp;*.dib;*.png;"
                    };
                    var dialogResult = dialog.ShowDialog();
                    if (dialogResult == true)
                    {
                        using (FileStream fs = new FileStream(dialog.FileName, FileMode.Open, FileAccess.Read))
                        {
                            try
                            {
                                BitmapImage image = new BitmapImage();
                                image.BeginInit();
                                image.CacheOption = BitmapCacheOption.OnLoad; // 既存のStreamを閉じる
                                image.StreamSource = fs;
                                image.EndInit();
                                image.Freeze();
                                // Uses the same 1-bit or 8-bit rule as adding a bitmap; the copy
                                // and the Filepath change happen only for an accepted image.
                                if (image.Format.BitsPerPixel == 1 || image.Format.BitsPerPixel == 8)
                                {
                                    string fileName = Path.GetFileName(dialog.FileName);
                                    string copyPath = ProjectManager.GetInstance().GetFmpSpace(fmpOutputObject) + fileName;
                                    File.Copy(dialog.FileName, copyPath, true);
                                    model.Filepath = fileName;
                                    maskingAdjustPanel.ChangeImagePath(model.Guid, image, model.IsInvert);
                                }
                                else
                                {
                                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.O_ReadCustomMaskErrorCode, string.Empty, string.Empty);
                                }
                            }
                            catch (Exception)
                            {
                                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.O_ReadCustomMaskErrorCode, string.Empty, string.Empty);
                            }
                        }
                    }
                    else if (dialogResult == null)
                    {
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.O_ReadCustomMaskErrorCode, string.Empty, string.Empty);
                    }
                }
                else
                {
                    // The gradation flag flips even on a disabled mask, but the panel and the
                    // upload are updated only while the mask is enabled.
                    model.IsGradation = !model.IsGradation;
                    if (model.IsEnable)
                    {
                        maskingAdjustPanel.GradationBlend(model.Guid, model.IsGradation, model.GradationValue, model.IsInvert);
                        maskingAdjustPanel.SetAnchorPointSelect(model.IsGradation);
                        UploadMask();
                    }
                }
            }
        }

        // 選択行が変わった時の処理
        private void mask_datagraid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // SelectedIndex is -1 when the selection is cleared, for example after the only row is
            // deleted.
            if (mask_datagrid.SelectedIndex != -1)
            {
                MaskModel model = maskingAdjustViewModel.MaskList[mask_datagrid.SelectedIndex];
                string guid = model.Guid;
                // Pushes the row's full state to the panel, then queues one marker request for it,
                // replacing any pending ones.
                maskingAdjustPanel.SetMaskSelected(guid, model.IsEnable, model.IsGradation, model.GradationValue, model.IsInvert);

                maskingAdjustViewModel.SetMarkerQueue.Clear();
                MaskingAdjustViewModel.MaskingMarkerInfo info = new MaskingAdjustViewModel.MaskingMarkerInfo();
                info.guid = model.Guid;
                info.enable = model.IsEnable;
                maskingAdjustViewModel.SetMarkerQueue.Enqueue(info);

                // Saved so Page_Loaded can restore this selection on the next visit.
                maskingAdjustViewModel.SelectedGuid = guid;
            }
        }

        // 有効/無効のトグルボタンのクリック時
        private void isEnable_chk_Click(object sender, RoutedEventArgs e)
        {
            if (mask_datagrid.SelectedIndex != -1)
            {
                MaskModel model = maskingAdjustViewModel.MaskList[mask_datagrid.SelectedIndex];
                string guid = model.Guid;
                // model.IsEnable is read as it stands after the click; re-enabling also reapplies
                // gradation and moves focus to the panel.
                maskingAdjustPanel.SetMaskEnable(guid, model.IsEnable, true);
                if (model.IsEnable)
                {
                    maskingAdjustPanel.GradationBlend(model.Guid, model.IsGradation, model.GradationValue, model.IsInvert);
                    maskingAdjustPanel.Focus();
                }

                // The marker request carries the new enabled state, and stale requests are dropped
                // first.
                maskingAdjustViewModel.SetMarkerQueue.Clear();
                MaskingAdjustViewModel.MaskingMarkerInfo info = new MaskingAdjustViewModel.MaskingMarkerInfo();
                info.guid = guid;
                info.enable = model.IsEnable;
                maskingAdjustViewModel.SetMarkerQueue.Enqueue(info);
            }
        }

        // 反転
        private void invert_btn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Controls.PathButton && mask_datagrid.SelectedIndex != -1)
            {
                // Toggles the selected row's invert flag, then sends the new state with its
                // gradation settings to the panel.
                maskingAdjustViewModel.MaskList[mask_datagrid.SelectedIndex].IsInvert = !maskingAdjustViewModel.MaskList[mask_datagrid.SelectedIndex].IsInvert;
                MaskModel model = maskingAdjustViewModel.MaskList[mask_datagrid.SelectedIndex];
                string guid = model.Guid;
                maskingAdjustPanel.SetMaskInvert(guid, model.IsInvert, model.IsGradation, model.GradationValue);
            }
        }

        // 削除
        private void delete_btn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Controls.PathButton)
            {
                if (mask_datagrid.SelectedIndex != -1)
                {
                    int index = mask_datagrid.SelectedIndex;
                    string guid = maskingAdjustViewModel.MaskList[mask_datagrid.SelectedIndex].Guid;

                    // The panel element is removed by GUID before the row is, while the GUID is
                    // still known.
                    maskingAdjustPanel.RemoveUIElement(guid);
                    maskingAdjustViewModel.MaskList.RemoveAt(mask_datagrid.SelectedIndex);
                    // Keeps the selection at the same position, clamped to the new last row; for
                    // example deleting row 2 of 3 selects row 1, and deleting the only row gives
                    // -1.
                    if (index > maskingAdjustViewModel.MaskList.Count - 1)
                    {
                        index = maskingAdjustViewModel.MaskList.Count - 1;
                    }
                    mask_datagrid.SelectedIndex = index;
                }
            }
            // Updated even when nothing was deleted.
            maskingAdjustViewModel.MaskListCount = maskingAdjustViewModel.MaskList.Count;
        }

        // キーイベント時は処理を受け取らない
        private void mask_datagrid_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Marks every key as handled so keyboard input cannot move the selection or edit rows.
            e.Handled = true;
        }

        // 画像のファイルをパスを渡すと、BitmapImageが返る
        private BitmapImage GetImage(string imagePath)
        {
            BitmapImage image = new BitmapImage();

            // A missing file returns an uninitialized BitmapImage instead of throwing.
            if (File.Exists(imagePath))
            {
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                // The file is read fully into memory and decoded during EndInit with OnLoad, so
                // neither the file nor the stream stays open after the return.
                using (Stream stream = new MemoryStream(File.ReadAllBytes(imagePath)))
                {
                    image.StreamSource = stream;
                    image.EndInit();
                    image.Freeze();
                }
            }
            return image;
        }

        // 有効なマスクを選択中の場合、パネルにフォーカスを移動する
        private void mask_datagrid_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Focus moves to the panel only for an enabled mask.
            if (mask_datagrid.SelectedIndex != -1 && maskingAdjustViewModel.MaskList[mask_datagrid.SelectedIndex].IsEnable)
            {
                maskingAdjustPanel.Focus();
            }
        }
    }
}
