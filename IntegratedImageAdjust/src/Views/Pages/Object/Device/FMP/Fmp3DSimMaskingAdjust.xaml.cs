/*
 * Keeps a mask list page and a separate masking panel window in step for the selected projector or
 * FMP output object. The constructor picks a view model and a panel by object kind. Both are held
 * as object, so every list read, list write and panel action goes through the Utilities helpers
 * with the member name given as a string, and the compiler does not check those names. Page_Loaded
 * opens the panel window, seeds the default mask, starts the polling loops and registers messenger
 * handlers. Grid buttons and messages edit the shared MaskList and mirror each edit onto the
 * panel. Edits that need output call UploadMask, which only sets _uploadFlag for the upload loop
 * to act on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using CommunityToolkit.Mvvm.Messaging;

using IIAController.Controller;

using Microsoft.Win32;

using LorviZa.Controls;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Services;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.Pages.Object.Device;
using LorviZa.ViewModels.Pages.Object.Device.FMP;
using LorviZa.Views.Windows;

using Wpf.Ui.Controls;

using MessageBox = System.Windows.MessageBox;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using MouseEventHandler = System.Windows.Input.MouseEventHandler;
using Keyboard = System.Windows.Input.Keyboard;
using Point = System.Windows.Point;

namespace LorviZa.Views.Pages.Object.Device.FMP
{
    /// <summary>
    /// Fmp3DSimMaskingAdjust.xaml の相互作用ロジック
    /// </summary>
    public partial class Fmp3DSimMaskingAdjust : Page
    {
        /// <summary>
        /// Panel chosen in CreateViewModel. Three different panel classes can fill it, so it is
        /// typed as object and every call on it passes a method name string to InvokeMethod. It
        /// stays null when the object kind matches none of the cases in CreateViewModel.
        /// </summary>
        private object maskingAdjustPanel;
        /// <summary>
        /// Object resolved from _objectId in Page_Loaded. It chooses the projector or FMP branch in
        /// each method, and the message handlers pass its ObjId to IsCurrentObject.
        /// </summary>
        private BaseObject _baseObject;
        /// <summary>
        /// Each MaskModel stores its kind as an int Type, so Line is 0, CustomPolygon 1,
        /// CustomEllipse 2 and Bitmap 3. The default mask entry uses Type 4, which has no member
        /// here, and the code compares against the literal 4.
        /// </summary>
        enum MaskType
        {
            Line,
            CustomPolygon,
            CustomEllipse,
            Bitmap
        }

        /// <summary>
        /// Filled in Page_Loaded. closeWindow uses it again to fetch the object whose window
        /// geometry it saves.
        /// </summary>
        private string _objectId = "";  //アクティブオブジェクトのGUID

        /// <summary>
        /// View model created in CreateViewModel and set as DataContext. Its MaskList,
        /// SelectedGuid, IsAllEnable, LineWidth and MaskListCount are read and written through the
        /// by-name helpers.
        /// </summary>
        private object maskingAdjustViewModel;

        /// <summary>
        /// UploadMask sets this on the calling thread, and the upload loop clears it on a pool
        /// thread when it polls every 100 ms. Several requests made between two polls merge into
        /// one upload.
        /// </summary>
        private bool _uploadFlag;
        /// <summary>
        /// Stop flags that Page_Unloaded sets. Each polling loop checks its own flag before every
        /// pass.
        /// </summary>
        private bool _isStopMarker;
        private bool _isStopUpload;
        private bool _isStopLineWidth;

        /// <summary>
        /// Last line width handed to SendLineWidth. Page_Loaded resets it to 0, so a nonzero
        /// LineWidth is sent on the first poll after each load.
        /// </summary>
        private int _lineWidth;

        public Fmp3DSimMaskingAdjust()
        {
            // CreateViewModel runs before DataContext is assigned, so the XAML bindings see the
            // chosen view model rather than null.
            this.InitializeComponent();
            CreateViewModel();
            DataContext = maskingAdjustViewModel;

        }

        /// <summary>
        /// Runs on each load. It opens the panel window for the object shown in the right floating
        /// window, adds the default mask when the history says so, starts the three polling loops
        /// and registers the messenger handlers. Page_Unloaded undoes the registrations by token,
        /// so every token registered here has a matching Unregister there.
        /// </summary>
        private void Page_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // The message text is passed to closeWindow, which acts only on "-1". Any other text
            // is ignored.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.FloatingCenterWinShow, (o, m) =>
            {
                closeWindow(m);
            });

            // データ更新/アップロードスレッド
            _isStopMarker = false;
            // Each loop runs on a thread pool thread until its stop flag or Utilities.IsExit
            // becomes true. Each stop flag is cleared right before its loop starts, so a reload
            // restarts loops that the last unload stopped.
            Task.Run(() => MarkerProcessMessages());

            _isStopUpload = false;
            Task.Run(() => UploadProcessMessages());

            _lineWidth = 0;
            _isStopLineWidth = false;
            Task.Run(() => SetLineWidthProcessMessages());

            RightFloatingWindowViewModel windowViewModel = App.GetService<RightFloatingWindowViewModel>();
            if (windowViewModel != null)
            {
                // With an empty id, no panel window opens, no default mask is added and
                // _baseObject keeps its earlier value.
                _objectId = windowViewModel.ShowDeviceId;
                if (!string.IsNullOrEmpty(_objectId))
                { 
                    // 指定したオブジェクトIDに対応したBaseObjectを取得
                    _baseObject = IIAController.Controller.MasterDataManager.Default.GetObject(_objectId);

                    if (_baseObject is ProjectorObject projectorObj)
                    {
                        // Projectorの場合
                        Projector3DSimMaskingAdjustPanel maskingAdjustPanelProjector = App.GetService<Projector3DSimMaskingAdjustPanel>();
                        if (maskingAdjustPanelProjector != null)
                        {
                            maskingAdjustPanelProjector.SetObjectId(_objectId);
                            ProjectorObject projector = _baseObject as ProjectorObject;
                            if (projector != null)
                            {
                                // ShowWindow receives height, width, left and top in that order,
                                // each cast to int. These are the values closeWindow stored when
                                // the window last closed.
                                PopWindowHelper.ShowWindow(maskingAdjustPanelProjector, (int)projector.PopWIndowHeight, (int)projector.PopWindowWidth, (int)projector.PopWindowLeft, (int)projector.PopWindowTop);

                                // The history slot is picked by MaskSaveInIndex. The default mask
                                // is added only when that slot's first adjust entry exists and its
                                // IsInitLine is false. An empty list adds nothing.
                                if (projector.AdjustInfo.MaskBmpHistoryList[projector.AdjustInfo.MaskSaveInIndex].AdjustDataList.Count > 0)
                                {
                                    if(!((MaskAdjustData)projector.AdjustInfo.MaskBmpHistoryList[projector.AdjustInfo.MaskSaveInIndex].AdjustDataList[0]).IsInitLine)
                                    {
                                        AddDefalutMask();
                                    }                                    
                                }
                            }
                        }
                    }
                    else if (_baseObject is FmpOutput fmp)
                    {
                        // 表示するFmp3DSimMaskingAdjustPanel
                        Fmp3DSimMaskingAdjustPanel maskingAdjustPanelFmp = App.GetService<Fmp3DSimMaskingAdjustPanel>();
                        if (maskingAdjustPanelFmp != null)
                        {
                            maskingAdjustPanelFmp.SetObjectId(_objectId);
                            FmpOutput mFmp = _baseObject as FmpOutput;
                            if (mFmp != null)
                            {
                                PopWindowHelper.ShowWindow(maskingAdjustPanelFmp, (int)mFmp.PopWIndowHeight, (int)mFmp.PopWindowWidth, (int)mFmp.PopWindowLeft, (int)mFmp.PopWindowTop);
                                // FMP outputs always read the first FmpAdjustInfoList item and its
                                // single MaskHistory, not an indexed slot as projectors do.
                                if (mFmp.FmpAdjustInfoList.ElementAt(0).MaskHistory.AdjustDataList.Count > 0)
                                {
                                    if(!((MaskAdjustData)mFmp.FmpAdjustInfoList.ElementAt(0).MaskHistory.AdjustDataList[0]).IsInitLine)
                                    {
                                        AddDefalutMask();
                                    }                                    
                                }
                            }

                        }
                    }
                }
            }
            // The list is cast to the FMP 3D MaskModel collection whatever view model kind
            // CreateViewModel made. SelectedGuid and IsAllEnable are read at the same point, so
            // they reflect any default mask just added.
            ObservableCollection<Fmp3DSimMaskingAdjustViewModel.MaskModel> maskModels = (ObservableCollection<Fmp3DSimMaskingAdjustViewModel.MaskModel>)LorviZa.Utilities.Utilities.GetFieldValueByName(maskingAdjustViewModel, "MaskList");
            string guid = (string)LorviZa.Utilities.Utilities.GetFieldValueByName(maskingAdjustViewModel, "SelectedGuid");
            bool enable = (bool)LorviZa.Utilities.Utilities.GetFieldValueByName(maskingAdjustViewModel, "IsAllEnable");

            // BeginInvoke queues the panel calls to run after the current dispatcher work. When
            // IsAllEnable is false, every mask in the list is disabled on the panel, passing false
            // for both flags. When it is true, nothing is changed.
            Dispatcher.BeginInvoke(() =>
            {
                if (!enable)
                {
                    foreach (Fmp3DSimMaskingAdjustViewModel.MaskModel model in maskModels)
                    {
                        if (maskingAdjustPanel != null)
                        {
                            LorviZa.Utilities.Utilities.InvokeMethod(maskingAdjustPanel, "SetMaskEnable", new object[] { model.Guid, false , false});
                        }
                        
                    }
                }
            });
            // Restores the previous selection. MaskSelectedChange either moves the grid row or
            // tells the panel directly.
            if (!string.IsNullOrEmpty(guid))
            {
                MaskSelectedChange(guid);
            }
            // The handlers below, and the language handler, return early when _baseObject is set
            // and IsCurrentObject says another object is current. The page may still be registered
            // while a different object is being edited.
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

            //言語切替時のDatagridの表示物更新用
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.SettingUpdateLangText, (o, m) =>
            {
                if (_baseObject != null)
                {
                    if (!Utilities.Utilities.IsCurrentObject(_baseObject.ObjId))
                    {
                        return;
                    }
                }
                // Setting ItemsSource to null and back to the same collection makes the grid
                // rebuild its rows, so the column text picks up the new language.
                mask_datagrid.ItemsSource = null;
                mask_datagrid.ItemsSource = maskModels;
            });
        }

        /// <summary>
        /// Unregisters every token that Page_Loaded registered, so a later load does not add a
        /// second handler to the same tokens. It then saves the window geometry, closes the panel
        /// window and stops the loops.
        /// </summary>
        private void Page_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.MaskSelectedChange);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.MaskReset);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.MaskUpload);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.MaskGradation);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.MaskGradationBorder);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.MaskUpdateMarker);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.SettingUpdateLangText);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.FloatingCenterWinShow);
            // "-1" is the only value closeWindow acts on. It writes the window position and size
            // back to the object before closing.
            closeWindow("-1");

            // The loops check these flags only between sleeps, so they end within about one 100 ms
            // interval after unload.
            _isStopMarker = true;
            _isStopUpload = true;
            _isStopLineWidth = true;
        }

        /// <summary>
        /// Recomputes ZIndex from list order, so rows higher in the grid draw above lower ones, and
        /// pushes each value to the panel. It then queues an upload. With three non-default
        /// entries, i=0 gets 3-0+5=8, i=1 gets 7 and i=2 gets 6. Type 4 entries keep their ZIndex,
        /// which is 0 for the default mask.
        /// </summary>
        private void SortMaskList()
        {
            try
            {
                if (maskingAdjustPanel == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"maskingAdjustPanel is null"));
                }
                if (maskingAdjustViewModel == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"maskingAdjustViewModel is null"));
                }

            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }
            ObservableCollection<Fmp3DSimMaskingAdjustViewModel.MaskModel> maskModels = (ObservableCollection<Fmp3DSimMaskingAdjustViewModel.MaskModel>)LorviZa.Utilities.Utilities.GetFieldValueByName(maskingAdjustViewModel, "MaskList");

            for (int i=0; i<maskModels.Count; i++)
            {
                if (maskModels[i].Type != 4)
                {
                    maskModels[i].ZIndex = maskModels.Count - i + 5;
                    LorviZa.Utilities.Utilities.InvokeMethod(maskingAdjustPanel, "ResetZindex", new object[] { maskModels[i].Guid, maskModels[i].ZIndex });
                }
            }
            // Writes the same collection back to MaskList after its items were changed in place.
            LorviZa.Utilities.Utilities.SetFieldValueByName(maskingAdjustViewModel, "MaskList", maskModels);
            UploadMask();
        }

        private void MarkerProcessMessages()
        {
            // 処理なし
        }

        /// <summary>
        /// Upload worker. Every 100 ms it checks _uploadFlag. When the flag is set, it builds the
        /// upload image data on the UI thread and then, for the matching object kind, sends the
        /// saved mask PNG through UploadBlackLevel.
        /// </summary>
        private async void UploadProcessMessages()
        {
            while (!_isStopUpload && !Utilities.Utilities.IsExit)
            {
                //処理開始/終了を区切る為にFlagを用意することで処理が入らないようにする
                if (_uploadFlag)
                {
                    // The flag is cleared before the work starts, so a request made during an
                    // upload sets it again and causes another pass. A pass that stops at a null
                    // check below has already consumed its request, and only a later UploadMask
                    // call sets the flag again.
                    _uploadFlag = false;
                    try
                    {
                        if (maskingAdjustPanel == null)
                        {
                            DebugInfo.GetLocation();
                            throw new InvalidOperationException(DebugInfo.FormatMessage($"maskingAdjustPanel is null"));
                        }

                        if (maskingAdjustViewModel == null)
                        {
                            DebugInfo.GetLocation();
                            throw new InvalidOperationException(DebugInfo.FormatMessage($"maskingAdjustViewModel is null"));
                        }
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                        continue;
                    }

                    await Task.Run(() =>
                    {
                        // Dispatcher.Invoke waits until the UI thread has run the delegate. The
                        // image data is therefore built before the second Task checks for the PNG
                        // file.
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            if (maskingAdjustPanel != null)
                            {
                                // FlipX and FlipY come from the panel's own m_ViewModel and are
                                // unboxed as double, so they must be doubles there.
                                var mvm = LorviZa.Utilities.Utilities.GetFieldValueByName(maskingAdjustPanel, "m_ViewModel");
                                double flipX = (double)LorviZa.Utilities.Utilities.GetFieldValueByName(mvm, "FlipX");
                                double flipY = (double)LorviZa.Utilities.Utilities.GetFieldValueByName(mvm, "FlipY");
                                LorviZa.Utilities.Utilities.InvokeMethod(maskingAdjustViewModel, "CreateUploadMaskImageData", new object[] { maskingAdjustPanel, flipX, flipY });
                            }
                            
                        }));
                    });
                    await Task.Run(() =>
                    {
                        if (_baseObject is ProjectorObject projectorObj)
                        {
                            ProjectorObject projector = _baseObject as ProjectorObject;
                            if (projector != null)
                            {
                                // Projectors keep one file per history slot. For example,
                                // MaskSaveInIndex 2 gives "manual_Mask_2.png" under the object
                                // space path.
                                string name = string.Format("manual_Mask_{0}", projector.AdjustInfo.MaskSaveInIndex);
                                string imageSpacePath = ProjectManager.GetInstance().GetObjectSpace(_baseObject) + name + ".png";
                                // When the file is missing, no upload happens and nothing is
                                // logged.
                                if (File.Exists(imageSpacePath))
                                {
                                    LorviZa.Utilities.Utilities.InvokeMethod(maskingAdjustViewModel, "UploadBlackLevel", new object [] { imageSpacePath });
                                }
                            }
                        }
                        else if (_baseObject is FmpOutput fmp)
                        {
                            // FMP outputs use a single "manual_Mask.png" with no slot number.
                            string name = "manual_Mask";
                            string imageSpacePath = ProjectManager.GetInstance().GetObjectSpace(_baseObject) + name + ".png";
                            if (File.Exists(imageSpacePath))
                            {
                                LorviZa.Utilities.Utilities.InvokeMethod(maskingAdjustViewModel, "UploadBlackLevel", new object[] { imageSpacePath });
                            }
                        }
                    });


                }

                // The polling interval. Requests wait up to 100 ms before this loop sees them.
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Polls LineWidth every 100 ms and calls SendLineWidth only when the value differs from
        /// _lineWidth. If LineWidth is 3 after load, 3 is sent once. A later change to 5 sends 5 on
        /// the next poll. A width of 0 is never sent right after load, because _lineWidth starts at
        /// 0.
        /// </summary>
        private void SetLineWidthProcessMessages()
        {
            while (!_isStopLineWidth && !Utilities.Utilities.IsExit)
            {
                try
                {
                    if (maskingAdjustViewModel == null)
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage($"maskingAdjustViewModel is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    // While the view model is null, the loop logs and retries after 10 ms instead
                    // of the usual 100 ms.
                    Thread.Sleep(10);
                    continue;
                }

                // The value is unboxed as int, so LineWidth must hold an int.
                int lineWidth = (int)LorviZa.Utilities.Utilities.GetFieldValueByName(maskingAdjustViewModel, "LineWidth");
                if (_lineWidth != lineWidth)
                {
                    _lineWidth = lineWidth;
                    LorviZa.Utilities.Utilities.InvokeMethod(maskingAdjustViewModel, "SendLineWidth", new object[] { lineWidth });
                }

                Thread.Sleep(100);
            }
        }

        private void MaskUpdateMarker(string guid)
        {
            if (_baseObject != null)
            {
                if (!Utilities.Utilities.IsCurrentObject(_baseObject.ObjId))
                {
                    return;
                }
            }

        }
        /// <summary>
        /// Selects the grid row whose Guid equals the given one. An unknown Guid changes nothing.
        /// </summary>
        private void MaskSelectedChange(string guid)
        {
            try
            {
                if (maskingAdjustPanel == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"maskingAdjustPanel is null"));
                }
                if (maskingAdjustViewModel == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"maskingAdjustViewModel is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            if (_baseObject != null)
            {
                if (!Utilities.Utilities.IsCurrentObject(_baseObject.ObjId))
                {
                    return;
                }
            }

            ObservableCollection<Fmp3DSimMaskingAdjustViewModel.MaskModel> maskModels = (ObservableCollection<Fmp3DSimMaskingAdjustViewModel.MaskModel>)LorviZa.Utilities.Utilities.GetFieldValueByName(maskingAdjustViewModel, "MaskList");
            Fmp3DSimMaskingAdjustViewModel.MaskModel model = maskModels.FirstOrDefault(x => x.Guid == guid);
            if (model != null)
            {
                // The index is taken from the MaskList collection that the grid is bound to, so it
                // matches the grid row order.
                int index = maskModels.IndexOf(model);
                // Setting SelectedIndex to the value it already has raises no selection change. In
                // that case the panel gets the row's enable, gradation and invert state directly.
                if (mask_datagrid.SelectedIndex == index)
                {
                    LorviZa.Utilities.Utilities.InvokeMethod(maskingAdjustPanel, "SetMaskSelected", new object[] { guid, model.IsEnable, model.IsGradation, model.GradationValue, model.IsInvert });
                }
                else
                {
                    mask_datagrid.SelectedIndex = index;
                }
            }
        }

        /// <summary>
        /// Adds the entry with Guid "Default", Type 4 and ZIndex 0, so it sits below every custom
        /// mask. Its image is loaded from the object space path and handed to the panel through
        /// AddDefaultImage.
        /// </summary>
        private void AddDefalutMask()
        {
            try
            {
                if (maskingAdjustPanel == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"maskingAdjustPanel is null"));
                }
                if (maskingAdjustViewModel == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"maskingAdjustViewModel is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            ObservableCollection<Fmp3DSimMaskingAdjustViewModel.MaskModel> maskModels = (ObservableCollection<Fmp3DSimMaskingAdjustViewModel.MaskModel>)LorviZa.Utilities.Utilities.GetFieldValueByName(maskingAdjustViewModel, "MaskList");
            

            string scheduleSpace = ProjectManager.GetInstance().GetObjectSpace(_baseObject);
            var name = string.Empty;
            if (_baseObject is ProjectorObject projectorObj)
            {
                ProjectorObject projector = _baseObject as ProjectorObject;
                if (projector != null)
                {
                    // The projector name includes the history slot and the .png extension. For
                    // example, MaskSaveInIndex 1 gives "manual_Mask_old_1.png". The FMP name below
                    // has no extension and is appended to the path as it stands.
                    name = string.Format("manual_Mask_old_{0}.png", projector.AdjustInfo.MaskSaveInIndex); // 検証用
                }
            }
            else if (_baseObject is FmpOutput fmp)
            {
                name = "manual_Mask_old";
            }

            // When _baseObject is neither kind, name stays empty and the path is just the object
            // space path.
            string path = scheduleSpace + name;

            // GetImage returns an uninitialised BitmapImage when the file does not exist. That
            // object is still passed to AddDefaultImage.
            BitmapImage image = GetImage(path);
            Fmp3DSimMaskingAdjustViewModel.MaskModel newModel = new Fmp3DSimMaskingAdjustViewModel.MaskModel
            {
                IsEnable = true,
                Type = 4,
                CountIndex = 0,
                ZIndex = 0,
                Guid = "Default",
                Filepath = name
            };

            // The list entry is added only when no "Default" Guid is present. AddDefaultImage
            // below still runs on every call.
            if(maskModels.Where(C => C.Guid == "Default").ToList().Count == 0)
            {
                maskModels.Add(newModel);
            }

            LorviZa.Utilities.Utilities.SetFieldValueByName(maskingAdjustViewModel, "MaskList", maskModels);
            LorviZa.Utilities.Utilities.InvokeMethod(maskingAdjustPanel, "AddDefaultImage", new object[] { image, newModel.Guid, newModel.ZIndex, true });
        }

        /// <summary>
        /// Removes every entry whose Type is not Line, including the default mask and all custom
        /// masks. It then sets SelectedGuid to "Line". The loop runs from the end so that RemoveAt
        /// does not shift items it has not yet checked.
        /// </summary>
        private void MaskReset()
        {
            try
            {
                if (maskingAdjustViewModel == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"maskingAdjustViewModel is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            if (_baseObject != null)
            {
                if (!Utilities.Utilities.IsCurrentObject(_baseObject.ObjId))
                {
                    return;
                }
            }

            ObservableCollection<Fmp3DSimMaskingAdjustViewModel.MaskModel> maskModels = (ObservableCollection<Fmp3DSimMaskingAdjustViewModel.MaskModel>)LorviZa.Utilities.Utilities.GetFieldValueByName(maskingAdjustViewModel, "MaskList");
            for (int i = maskModels.Count - 1; i >= 0; i--)
            {
                if (maskModels[i].Type != (int)MaskType.Line)
                {
                    maskModels.RemoveAt(i);
                }
            }
            LorviZa.Utilities.Utilities.SetFieldValueByName(maskingAdjustViewModel, "MaskList", maskModels);
            LorviZa.Utilities.Utilities.SetFieldValueByName(maskingAdjustViewModel, "SelectedGuid", "Line");
        }

        /// <summary>
        /// Does no upload work itself. It only raises _uploadFlag for UploadProcessMessages, so
        /// several calls in quick succession produce one upload.
        /// </summary>
        private void UploadMask()
        {
            if (_baseObject != null)
            {
                if (!Utilities.Utilities.IsCurrentObject(_baseObject.ObjId))
                {
                    return;
                }
            }
            _uploadFlag = true;
        }

        /// <summary>
        /// Applies a new gradation value from the message to the row selected in the grid. It then
        /// reapplies the blend on the panel with the last argument true and queues an upload.
        /// double.Parse uses the current culture, so text it cannot parse throws FormatException.
        /// </summary>
        private void GradationMask(string gradationValue)
        {
            try
            {
                if (maskingAdjustPanel == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"maskingAdjustPanel is null"));
                }
                if (maskingAdjustViewModel == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"maskingAdjustViewModel is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            if (_baseObject != null)
            {
                if (!Utilities.Utilities.IsCurrentObject(_baseObject.ObjId))
                {
                    return;
                }
            }

            ObservableCollection<Fmp3DSimMaskingAdjustViewModel.MaskModel> maskModels = (ObservableCollection<Fmp3DSimMaskingAdjustViewModel.MaskModel>)LorviZa.Utilities.Utilities.GetFieldValueByName(maskingAdjustViewModel, "MaskList");
            Fmp3DSimMaskingAdjustViewModel.MaskModel model = maskModels[mask_datagrid.SelectedIndex];
            model.GradationValue = double.Parse(gradationValue);
            LorviZa.Utilities.Utilities.InvokeMethod(maskingAdjustPanel, "GradationBlend", new object[] { model.Guid, model.IsGradation, model.GradationValue, model.IsInvert, true });
            UploadMask();
        }

        /// <summary>
        /// Finds the mask by the Guid in the message and reapplies its stored gradation settings on
        /// the panel with the last argument false. Unlike GradationMask, it changes no value and
        /// queues no upload.
        /// </summary>
        private void GradationBorderMask(string guid)
        {
            try
            {
                if (maskingAdjustPanel == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"maskingAdjustPanel is null"));
                }
                if (maskingAdjustViewModel == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"maskingAdjustViewModel is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            if (_baseObject != null)
            {
                if (!Utilities.Utilities.IsCurrentObject(_baseObject.ObjId))
                {
                    return;
                }
            }

            ObservableCollection<Fmp3DSimMaskingAdjustViewModel.MaskModel> maskModels = (ObservableCollection<Fmp3DSimMaskingAdjustViewModel.MaskModel>)LorviZa.Utilities.Utilities.GetFieldValueByName(maskingAdjustViewModel, "MaskList"); 
            Fmp3DSimMaskingAdjustViewModel.MaskModel model = maskModels.FirstOrDefault(x => x.Guid == guid);
            if (model != null)
            {
                LorviZa.Utilities.Utilities.InvokeMethod(maskingAdjustPanel, "GradationBlend", new object[] { model.Guid, model.IsGradation, model.GradationValue, model.IsInvert, false });
            }
        }

        /// <summary>
        /// Each pick in addCmb returns the combo box to its first item and closes the drop-down.
        /// The combo box thus acts as a menu, and the same item can be chosen again.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            addCmb.SelectedIndex = 0;
            addCmb.IsDropDownOpen = false;
        }

        /// <summary>
        /// Moves the selected polygon, ellipse or bitmap row one place up. Row 0, Line rows and the
        /// Type 4 default row stay where they are. SortMaskList then renumbers ZIndex from the new
        /// order and queues an upload.
        /// </summary>
        private void upBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        { 

            try
            {
                if (maskingAdjustViewModel == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"maskingAdjustViewModel is null"));
                }

            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            ObservableCollection<Fmp3DSimMaskingAdjustViewModel.MaskModel> maskModels = (ObservableCollection<Fmp3DSimMaskingAdjustViewModel.MaskModel>)LorviZa.Utilities.Utilities.GetFieldValueByName(maskingAdjustViewModel, "MaskList");

            int index = mask_datagrid.SelectedIndex;
            if (index == -1) return;
            if (index == 0) return;
            if (maskModels[index].Type == (int)MaskType.CustomPolygon || maskModels[index].Type == (int)MaskType.CustomEllipse || maskModels[index].Type == (int)MaskType.Bitmap)
            {
                maskModels.Move(index, index - 1);
                LorviZa.Utilities.Utilities.SetFieldValueByName(maskingAdjustViewModel, "MaskList", maskModels);
                this.SortMaskList();
            }
        }

        /// <summary>
        /// Moves the selected polygon, ellipse or bitmap row one place down. It stops when the row
        /// below is a Line, so custom masks never pass below a Line entry. The last row cannot move
        /// down.
        /// </summary>
        private void DownBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (maskingAdjustViewModel == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"maskingAdjustViewModel is null"));
                }

            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            ObservableCollection<Fmp3DSimMaskingAdjustViewModel.MaskModel> maskModels = (ObservableCollection<Fmp3DSimMaskingAdjustViewModel.MaskModel>)LorviZa.Utilities.Utilities.GetFieldValueByName(maskingAdjustViewModel, "MaskList");

            int index = mask_datagrid.SelectedIndex;
            if (index == -1) return;
            if (index == maskModels.Count - 1) return;

            if (maskModels[index].Type == (int)MaskType.CustomPolygon || maskModels[index].Type == (int)MaskType.CustomEllipse || maskModels[index].Type == (int)MaskType.Bitmap) 
            {
                if (maskModels[index + 1].Type == (int)MaskType.Line) 
                {
                    return;
                }
                maskModels.Move(index, index + 1);
                LorviZa.Utilities.Utilities.SetFieldValueByName(maskingAdjustViewModel, "MaskList", maskModels);
                this.SortMaskList();
            }
        }

        /// <summary>
        /// Adds a bitmap mask from a user-chosen file. The file is checked for bit depth, copied
        /// into the object space by AddViewModelData, and drawn on the panel with the new row's
        /// Guid and ZIndex.
        /// </summary>
        private void addBmpBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (maskingAdjustPanel == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"maskingAdjustPanel is null"));
                }
                if (maskingAdjustViewModel == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"maskingAdjustViewModel is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            ObservableCollection<Fmp3DSimMaskingAdjustViewModel.MaskModel> maskModels = (ObservableCollection<Fmp3DSimMaskingAdjustViewModel.MaskModel>)LorviZa.Utilities.Utilities.GetFieldValueByName(maskingAdjustViewModel, "MaskList");

            // The list is capped at 99 entries, default and Line rows included. At 99 the button
            // does nothing.
            if (maskModels.Count >= 99) return;

            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Filter = "Image files (*.bmp;*.dib;*.png;)|*.bmp;*.dib;*.png;";
            // SetIsMenu(true) is in effect while the file dialog is open. Both the OK and the
            // cancel branches set it back to false.
            WindowsFocusService windowsFocus = App.GetService<IWindowsFocusService>() as WindowsFocusService;
            if (windowsFocus != null)
            {
                windowsFocus.SetIsMenu(true);
            }
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (windowsFocus != null)
                {
                    windowsFocus.SetIsMenu(false);
                }
                using (FileStream stream = new FileStream(openFileDialog.FileName, FileMode.Open, System.IO.FileAccess.Read))
                {
                    try
                    {
                        BitmapImage bitmapImage = new BitmapImage();
                        {
                            bitmapImage.BeginInit();
                            // OnLoad reads the whole stream during EndInit, so the image stays
                            // valid after the using block closes the file. Freeze makes it
                            // readable from other threads.
                            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                            bitmapImage.StreamSource = stream;
                            bitmapImage.EndInit();
                            bitmapImage.Freeze();
                        }
                        // Only 1 and 8 bits per pixel are accepted. A 24-bit PNG, for example,
                        // shows the error dialog and adds no row.
                        if ((bitmapImage.Format.BitsPerPixel != 1) && (bitmapImage.Format.BitsPerPixel != 8))
                        {
                            Views.Windows.MessageBoxWindow.ShowErrorDialog(null, ErrorCode.O_ReadCustomMaskErrorCode);
                            return;
                        }
                        // AddViewModelData inserts the new model at index 0, and FirstOrDefault
                        // below relies on that to get it.
                        AddViewModelData(MaskType.Bitmap, openFileDialog.FileName);
                        Fmp3DSimMaskingAdjustViewModel.MaskModel model = maskModels.FirstOrDefault();
                        if (model != null)
                        {
                            LorviZa.Utilities.Utilities.InvokeMethod(maskingAdjustPanel, "AddImage", new object[] { bitmapImage, model.Guid, model.ZIndex });
                        }
                        else
                        {
                            try
                            {
                                DebugInfo.GetLocation();
                                throw new InvalidOperationException(DebugInfo.FormatMessage($"newModel is null"));
                            }
                            catch (InvalidOperationException ex)
                            {
                                LogUtils.Error(ex);
                            }
                        }

                    }
                    catch (Exception)
                    {
                        // Any exception while decoding, copying or adding shows the same error
                        // dialog used for a wrong bit depth.
                        Views.Windows.MessageBoxWindow.ShowErrorDialog(null, ErrorCode.O_ReadCustomMaskErrorCode);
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
                if (windowsFocus != null)
                {
                    windowsFocus.SetIsMenu(false);
                }
            }
            openFileDialog.Dispose();
        }

        /// <summary>
        /// Adds a polygon mask row and draws it on the panel. The four numbers after Guid and
        /// ZIndex are passed to AddPolygon as fixed values. The ellipse button below follows the
        /// same steps with AddEllipse.
        /// </summary>
        private void addPolygonBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (maskingAdjustPanel == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"maskingAdjustPanel is null"));
                }
                if (maskingAdjustViewModel == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"maskingAdjustViewModel is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            ObservableCollection<Fmp3DSimMaskingAdjustViewModel.MaskModel> maskModels = (ObservableCollection<Fmp3DSimMaskingAdjustViewModel.MaskModel>)LorviZa.Utilities.Utilities.GetFieldValueByName(maskingAdjustViewModel, "MaskList");

            if (maskModels.Count >= 99) return;

            // The new row lands at index 0, so FirstOrDefault returns it.
            AddViewModelData(MaskType.CustomPolygon);
            Fmp3DSimMaskingAdjustViewModel.MaskModel model = maskModels.FirstOrDefault();
            if (model != null)
            {
                LorviZa.Utilities.Utilities.InvokeMethod(maskingAdjustPanel, "AddPolygon", new object[] { model.Guid, model.ZIndex, 576, 324, 760, 340 });
            }
            else
            {
                try
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"newModel is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }
            // Closes the add drop-down, since this button is picked from inside it.
            addCmb.IsDropDownOpen = false;
        }

        private void addEllipseBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (maskingAdjustPanel == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"maskingAdjustPanel is null"));
                }
                if (maskingAdjustViewModel == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"maskingAdjustViewModel is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            ObservableCollection<Fmp3DSimMaskingAdjustViewModel.MaskModel> maskModels = (ObservableCollection<Fmp3DSimMaskingAdjustViewModel.MaskModel>)LorviZa.Utilities.Utilities.GetFieldValueByName(maskingAdjustViewModel, "MaskList");

            if (maskModels.Count >= 99) return;

            AddViewModelData(MaskType.CustomEllipse);
            Fmp3DSimMaskingAdjustViewModel.MaskModel model = maskModels.FirstOrDefault();
            if (model != null)
            {
                LorviZa.Utilities.Utilities.InvokeMethod(maskingAdjustPanel, "AddEllipse", new object[] { model.Guid, model.ZIndex, 800, 400, 140, 85 });
            }
            else
            {
                try
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"newModel is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }
            addCmb.IsDropDownOpen = false;
        }

        /// <summary>
        /// Builds a new MaskModel and puts it at the top of MaskList with the next CountIndex and a
        /// ZIndex above all others. Polygons and ellipses are numbered among all non-bitmap rows,
        /// including Line and default rows. Bitmaps are numbered only among bitmaps. It also
        /// updates MaskListCount.
        /// </summary>
        private void AddViewModelData(MaskType maskType, string filePath = "")
        {
            try
            {
                if (maskingAdjustViewModel == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"maskingAdjustViewModel is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            ObservableCollection<Fmp3DSimMaskingAdjustViewModel.MaskModel> maskModels = (ObservableCollection<Fmp3DSimMaskingAdjustViewModel.MaskModel>)LorviZa.Utilities.Utilities.GetFieldValueByName(maskingAdjustViewModel, "MaskList");
            int type = (int)maskType;
            int count = 1;
            List<Fmp3DSimMaskingAdjustViewModel.MaskModel> models;
            if (maskType == MaskType.CustomPolygon || maskType == MaskType.CustomEllipse)
            {
                models = maskModels.Where(x => x.Type != (int)MaskType.Bitmap).ToList();
            }
            else
            {
                models = maskModels.Where(x => x.Type == type).ToList();
            }
            // If existing CountIndex values are 1, 2 and 5, then maxCount is 5 and the new count
            // is 6. Once the maximum reaches 99, the lowest unused number from 1 to 99 is taken
            // instead. For example, with every number but 3 in use, count becomes 3. If all 99 are
            // taken, count stays 1.
            int maxCount = 0;
            if (models.Count > 0)
            {
                maxCount = models.Max(x => x.CountIndex);
            }
            if (maxCount >= 99)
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
                count = maxCount + 1;
            }

            // The chosen file is copied into the object space, overwriting any file with the same
            // name. Only the bare file name is stored in Filepath.
            if (!string.IsNullOrEmpty(filePath))
            {
                string folderName = Path.GetFileName(filePath);
                string infoSpacePath = ProjectManager.GetInstance().GetObjectSpace(_baseObject) + folderName;
                File.Copy(filePath, infoSpacePath, true);
                filePath = folderName;
            }

            Fmp3DSimMaskingAdjustViewModel.MaskModel maskModel = new Fmp3DSimMaskingAdjustViewModel.MaskModel();
            maskModel.Type = type;
            maskModel.IsInvert = false;
            maskModel.IsEnable = true;
            maskModel.CountIndex = count;
            // DefaultIfEmpty makes an empty list give 0, so the first mask gets ZIndex 1.
            // Otherwise it is one above the current maximum, for example 8 becomes 9.
            maskModel.ZIndex = maskModels.Select(c => c.ZIndex).DefaultIfEmpty().Max() + 1;
            maskModel.Guid = Guid.NewGuid().ToString();
            maskModel.Filepath = filePath;
            // Inserting at index 0 places the new row first in the grid, and callers fetch it with
            // FirstOrDefault.
            maskModels.Insert(0, maskModel);

            LorviZa.Utilities.Utilities.SetFieldValueByName(maskingAdjustViewModel, "MaskList", maskModels);
            LorviZa.Utilities.Utilities.SetFieldValueByName(maskingAdjustViewModel, "MaskListCount", maskModels.Count);
        }

        /// <summary>
        /// Linear search used by AddViewModelData to find a free CountIndex among the filtered
        /// rows.
        /// </summary>
        private bool ExistIndex(int index, List<Fmp3DSimMaskingAdjustViewModel.MaskModel> maskModels)
        {
            foreach (Fmp3DSimMaskingAdjustViewModel.MaskModel maskModel in maskModels)
            {
                if (maskModel.CountIndex == index)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Acts on the selected row and does different things by Type. For a bitmap, it swaps the
        /// image for a newly chosen file with the same bit-depth check and file copy as adding. For
        /// any other type, it toggles gradation.
        /// </summary>
        private void changeImagebtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (maskingAdjustPanel == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"maskingAdjustPanel is null"));
                }
                if (maskingAdjustViewModel == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"maskingAdjustViewModel is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            ObservableCollection<Fmp3DSimMaskingAdjustViewModel.MaskModel> maskModels = (ObservableCollection<Fmp3DSimMaskingAdjustViewModel.MaskModel>)LorviZa.Utilities.Utilities.GetFieldValueByName(maskingAdjustViewModel, "MaskList");

            if (sender is PathButton)
            { 
                Fmp3DSimMaskingAdjustViewModel.MaskModel model = maskModels[mask_datagrid.SelectedIndex];
                if (model.Type == (int)MaskType.Bitmap)
                {
                    OpenFileDialog openFileDialog = new OpenFileDialog();
                    openFileDialog.Filter = "Image files (*.bmp;*.dib;*.png;)|*.bmp;*.dib;*.png;";
                    // The Win32 dialog returns bool?. Null shows the error dialog. False, a
                    // cancel, does nothing.
                    var dialogRes = openFileDialog.ShowDialog();
                    if (dialogRes != null)
                    {
                        if ((bool)dialogRes)
                        {
                            using (FileStream stream = new FileStream(openFileDialog.FileName, FileMode.Open, System.IO.FileAccess.Read))
                            {
                                try
                                {
                                    BitmapImage bitmapImage = new BitmapImage();
                                    {
                                        bitmapImage.BeginInit();
                                        bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                                        bitmapImage.StreamSource = stream;
                                        bitmapImage.EndInit();
                                        bitmapImage.Freeze();
                                    }

                                    if ((bitmapImage.Format.BitsPerPixel != 1) && (bitmapImage.Format.BitsPerPixel != 8))
                                    {
                                        Views.Windows.MessageBoxWindow.ShowErrorDialog(null, ErrorCode.O_ReadCustomMaskErrorCode);
                                        return;
                                    }
                                    var folderName = Path.GetFileName(openFileDialog.FileName);
                                    var infoSpacePath = ProjectManager.GetInstance().GetObjectSpace(_baseObject) + folderName;
                                    // Same copy rule as in AddViewModelData: the file is
                                    // overwritten in the object space and only its name is kept in
                                    // Filepath.
                                    File.Copy(openFileDialog.FileName, infoSpacePath, true);
                                    model.Filepath = folderName;
                                    LorviZa.Utilities.Utilities.InvokeMethod(maskingAdjustPanel, "ChangeImagePath", new object[] { model.Guid, bitmapImage, model.IsInvert });

                                }
                                catch (Exception)
                                {
                                    Views.Windows.MessageBoxWindow.ShowErrorDialog(null, ErrorCode.O_ReadCustomMaskErrorCode);
                                    return;
                                }
                            }
                        }
                    }
                    else
                    {
                        Views.Windows.MessageBoxWindow.ShowErrorDialog(null, ErrorCode.O_ReadCustomMaskErrorCode);
                        return;
                    }                   
                }
                else
                {
                    // The gradation flag always flips. The panel update, the anchor point state
                    // and the upload happen only for an enabled mask, so a disabled mask keeps its
                    // new flag until it is shown again.
                    model.IsGradation = !model.IsGradation;

                    if (model.IsEnable)
                    {                       
                        LorviZa.Utilities.Utilities.InvokeMethod(maskingAdjustPanel, "GradationBlend", new object[] { model.Guid, model.IsGradation, model.GradationValue, model.IsInvert, true });
                        LorviZa.Utilities.Utilities.InvokeMethod(maskingAdjustPanel, "SetAnchorPointSelect", new object[] { model.IsGradation });
                        UploadMask();
                    }
                }
            }
        }

        /// <summary>
        /// Sends the newly selected row's enable, gradation and invert state to the panel and
        /// stores its Guid in SelectedGuid. Page_Loaded reads SelectedGuid back to restore the
        /// selection.
        /// </summary>
        private void mask_datagraid_SelectedCellsChanged(object sender, System.Windows.Controls.SelectedCellsChangedEventArgs e)
        {
            try
            {
                if (maskingAdjustPanel == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"maskingAdjustPanel is null"));
                }
                if (maskingAdjustViewModel == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"maskingAdjustViewModel is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            ObservableCollection<Fmp3DSimMaskingAdjustViewModel.MaskModel> maskModels = (ObservableCollection<Fmp3DSimMaskingAdjustViewModel.MaskModel>)LorviZa.Utilities.Utilities.GetFieldValueByName(maskingAdjustViewModel, "MaskList");

            if (mask_datagrid.SelectedIndex != -1)
            {
                Fmp3DSimMaskingAdjustViewModel.MaskModel model = maskModels[mask_datagrid.SelectedIndex];
                string guid = model.Guid;

                LorviZa.Utilities.Utilities.InvokeMethod(maskingAdjustPanel, "SetMaskSelected", new object[] { guid, model.IsEnable, model.IsGradation, model.GradationValue, model.IsInvert });
                LorviZa.Utilities.Utilities.SetFieldValueByName(maskingAdjustViewModel, "SelectedGuid", guid);
            }
        }

        /// <summary>
        /// Sends the selected row's IsEnable value to the panel with the last argument true.
        /// Page_Loaded's bulk disable passes false there. When the mask is enabled, focus moves to
        /// the panel.
        /// </summary>
        private void isEnable_chk_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (maskingAdjustPanel == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"maskingAdjustPanel is null"));
                }
                if (maskingAdjustViewModel == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"maskingAdjustViewModel is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            if (mask_datagrid.SelectedIndex != -1)
            {
                ObservableCollection<Fmp3DSimMaskingAdjustViewModel.MaskModel> maskModels = (ObservableCollection<Fmp3DSimMaskingAdjustViewModel.MaskModel>)LorviZa.Utilities.Utilities.GetFieldValueByName(maskingAdjustViewModel, "MaskList");

                Fmp3DSimMaskingAdjustViewModel.MaskModel model = maskModels[mask_datagrid.SelectedIndex];
                string guid = model.Guid;
                

                LorviZa.Utilities.Utilities.InvokeMethod(maskingAdjustPanel, "SetMaskEnable", new object[] { guid, model.IsEnable, true });

                if (model.IsEnable)
                {
                    LorviZa.Utilities.Utilities.InvokeMethod(maskingAdjustPanel, "Focus", null);
                }

            }

        }
        /// <summary>
        /// Flips IsInvert on the selected row and sends it to the panel together with the row's
        /// gradation settings. Nothing happens when no row is selected.
        /// </summary>
        private void invert_btn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (maskingAdjustPanel == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"maskingAdjustPanel is null"));
                }
                if (maskingAdjustViewModel == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"maskingAdjustViewModel is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            ObservableCollection<Fmp3DSimMaskingAdjustViewModel.MaskModel> maskModels = (ObservableCollection<Fmp3DSimMaskingAdjustViewModel.MaskModel>)LorviZa.Utilities.Utilities.GetFieldValueByName(maskingAdjustViewModel, "MaskList");

            if (sender is PathButton && mask_datagrid.SelectedIndex != -1)
            {
                maskModels[mask_datagrid.SelectedIndex].IsInvert = !maskModels[mask_datagrid.SelectedIndex].IsInvert;

                Fmp3DSimMaskingAdjustViewModel.MaskModel model = maskModels[mask_datagrid.SelectedIndex];
                string guid = model.Guid;

                LorviZa.Utilities.Utilities.InvokeMethod(maskingAdjustPanel, "SetMaskInvert", new object[] { guid, model.IsInvert, model.IsGradation, model.GradationValue });
            }
        }
        /// <summary>
        /// Removes the panel element first, while the Guid is still at hand, and then the row. The
        /// selection is then clamped to the new end of the list. With three rows, deleting index 2
        /// leaves two, so index becomes 1. Deleting the only row gives -1 and clears the selection.
        /// </summary>
        private void delete_btn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (maskingAdjustPanel == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"maskingAdjustPanel is null"));
                }
                if (maskingAdjustViewModel == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"maskingAdjustViewModel is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            ObservableCollection<Fmp3DSimMaskingAdjustViewModel.MaskModel> maskModels = (ObservableCollection<Fmp3DSimMaskingAdjustViewModel.MaskModel>)LorviZa.Utilities.Utilities.GetFieldValueByName(maskingAdjustViewModel, "MaskList");

            if (sender is PathButton)
            {
                if (mask_datagrid.SelectedIndex != -1)
                {
                    int index = mask_datagrid.SelectedIndex;

                    string guid = maskModels[mask_datagrid.SelectedIndex].Guid;
                    LorviZa.Utilities.Utilities.InvokeMethod(maskingAdjustPanel, "RemoveUIElement", new object[] { guid });
                    maskModels.RemoveAt(mask_datagrid.SelectedIndex);
                    if (index > maskModels.Count - 1)
                    {
                        index = maskModels.Count - 1;
                    }
                    mask_datagrid.SelectedIndex = index;
                }
            }
            // MaskListCount is refreshed even when no row was removed.
            LorviZa.Utilities.Utilities.SetFieldValueByName(maskingAdjustViewModel, "MaskListCount", maskModels.Count);
        }

        /// <summary>
        /// Marks every key as handled in the tunnelling phase, so the grid itself never acts on
        /// keyboard input such as arrow keys.
        /// </summary>
        private void mask_datagrid_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            e.Handled = true;
        }
        
        /// <summary>
        /// Reads the file fully into memory before decoding, so the file is not held open. When the
        /// file is missing, it returns a BitmapImage that was never initialised.
        /// </summary>
        private BitmapImage GetImage(string imagePath)
        {
            BitmapImage bmp = new BitmapImage();

            if (File.Exists(imagePath))
            {
                bmp.BeginInit();
                bmp.CacheOption = BitmapCacheOption.OnLoad;
                using (Stream stream = new MemoryStream(File.ReadAllBytes(imagePath)))
                {
                    bmp.StreamSource = stream;
                    bmp.EndInit();
                    bmp.Freeze();
                }
            }
            return bmp;
        }

        /// <summary>
        /// Clicking an enabled row moves focus to the panel. A disabled row leaves focus on the
        /// page.
        /// </summary>
        private void mask_datagrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (maskingAdjustPanel == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"maskingAdjustPanel is null"));
                }
                if (maskingAdjustViewModel == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"maskingAdjustViewModel is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            ObservableCollection<Fmp3DSimMaskingAdjustViewModel.MaskModel> maskModels = (ObservableCollection<Fmp3DSimMaskingAdjustViewModel.MaskModel>)LorviZa.Utilities.Utilities.GetFieldValueByName(maskingAdjustViewModel, "MaskList");

            if(mask_datagrid.SelectedIndex != -1)
            {
                if(maskModels[mask_datagrid.SelectedIndex].IsEnable)
                {
                    LorviZa.Utilities.Utilities.InvokeMethod(maskingAdjustPanel, "Focus", null);
                }                             
            }           
        }
        /// <summary>
        /// Acts only when the message is "-1" and ignores any other text. It stores the panel
        /// window's position and size in the object looked up again by _objectId, which Page_Loaded
        /// uses when it reopens the window, and then closes the panel. The local maskingAdjustPanel
        /// in each branch is a fresh service lookup and hides the field of the same name.
        /// </summary>
        private void closeWindow(string message)
        {
            if (message == "-1")
            {
                if (_baseObject is ProjectorObject projector)
                {
                    Projector3DSimMaskingAdjustPanel maskingAdjustPanel = App.GetService<Projector3DSimMaskingAdjustPanel>();
                    if (maskingAdjustPanel != null)
                    {
                        // Geometry is saved only when the panel is hosted in a UiWindow. The panel
                        // is closed either way.
                        if (maskingAdjustPanel.Parent is UiWindow maskingAdjustWindow)
                        {
                            ProjectorObject baseObject = IIAController.Controller.MasterDataManager.Default.GetObject(_objectId) as ProjectorObject;
                            if (baseObject != null)
                            {
                                baseObject.PopWindowLeft = maskingAdjustWindow.Left;
                                baseObject.PopWindowTop = maskingAdjustWindow.Top;
                                baseObject.PopWindowWidth = maskingAdjustWindow.ActualWidth;
                                baseObject.PopWIndowHeight = maskingAdjustWindow.ActualHeight;
                            }
                        }
                        Utilities.Utilities.CloseWindow(maskingAdjustPanel);
                    }
                }
                else if (_baseObject is FmpOutput fmp)
                {
                    Fmp3DSimMaskingAdjustPanel maskingAdjustPanel = App.GetService<Fmp3DSimMaskingAdjustPanel>();
                    if (maskingAdjustPanel != null)
                    {
                        if (maskingAdjustPanel.Parent is UiWindow maskingAdjustWindow)
                        {
                            FmpOutput baseObject = IIAController.Controller.MasterDataManager.Default.GetObject(_objectId) as FmpOutput;
                            if (baseObject != null)
                            {
                                baseObject.PopWindowLeft = maskingAdjustWindow.Left;
                                baseObject.PopWindowTop = maskingAdjustWindow.Top;
                                baseObject.PopWindowWidth = maskingAdjustWindow.ActualWidth;
                                baseObject.PopWIndowHeight = maskingAdjustWindow.ActualHeight;
                            }
                        }
                        Utilities.Utilities.CloseWindow(maskingAdjustPanel);
                    }
                }
            }
        }

        /// <summary>
        /// 指定した2Dobject、3DObjectに応じて該当するViewModel、NamagementPanelのインスタンスを生成する
        /// </summary>
        private void CreateViewModel()
        {
            // Only three combinations set the fields: a 3D projector, a 3D FMP output, or a non-3D
            // FMP output. Anything else, such as a non-3D projector or an unknown id, leaves both
            // fields null, and every handler that checks them logs and returns.
            RightFloatingWindowViewModel windowViewModel = App.GetService<RightFloatingWindowViewModel>();
            string objectId = string.Empty;
            if (windowViewModel != null)
            {
                objectId = windowViewModel.ShowDeviceId;
                if (!string.IsNullOrEmpty(objectId))
                {
                    // 指定したオブジェクトIDに対応したBaseObjectを取得
                    var baseObject = IIAController.Controller.MasterDataManager.Default.GetObject(objectId);
                    if (baseObject != null)
                    {
                        if (baseObject.Is3DObject)
                        {
                            if (baseObject is ProjectorObject projectorObj)
                            {
                                maskingAdjustViewModel = new Projector3DSimMaskingAdjustViewModel();
                                maskingAdjustPanel = App.GetService<Projector3DSimMaskingAdjustPanel>();
                            }
                            else if (baseObject is FmpOutput fmpOutput)
                            {
                                maskingAdjustViewModel = new Fmp3DSimMaskingAdjustViewModel();
                                maskingAdjustPanel = App.GetService<Fmp3DSimMaskingAdjustPanel>();
                            }
                        }
                        else
                        {
                            if (baseObject is FmpOutput fmpOutput)
                            {
                                maskingAdjustViewModel = new MaskingAdjustViewModel();
                                maskingAdjustPanel = App.GetService<FmpMaskingAdjustPanel>();
                            }
                        }
                    }

                }
            }
        }


    }
}
