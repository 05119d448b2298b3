/*
 * Shows a camera's live preview in a page and lets the user zoom it and change the camera image's
 * rotation and flip. Setting ObjectId builds a new view model, finds the camera object and its
 * controller, and sends the stored flip and rotation to the controller. StartLive and
 * UpdateViewDirection read the camera object and view model that ObjectId sets, so ObjectId must
 * be set first. StartLive connects inside a progress dialog, sets up the live view on the preview
 * handle at the scaled size, then streams or captures one frame, while StopLive stops and releases
 * it. Each rotation or flip change is saved on the camera object, sent to the controller with a
 * capture, and resets grid detection for the content areas tied to this camera.
 */
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using UiControl = Wpf.Ui.Controls;
using Window = System.Windows.Window;

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// CameraSettingsGraph.xaml
    /// </summary>
    public partial class CameraSettingsGraph : Wpf.Ui.Controls.UiPage
    {
        /// <summary>
        /// Empty until ObjectId is set; StartLive and StopLive use it to look up the camera
        /// controller.
        /// </summary>
        private string _objectId = "";
        /// <summary>
        /// Keeps StartLive from running twice. It is set before the connection attempt, so it stays
        /// true after a caught failure until StopLive clears it.
        /// </summary>
        private bool isLiveRun = false;
        /// <summary>
        /// Native handle of the preview control, read once in the constructor and given to
        /// SetupLiveView as the drawing target.
        /// </summary>
        private IntPtr cameraPreviewViewHandler = IntPtr.Zero;
        private CameraSettingsGraphViewModel m_ViewModel;
        private CameraObject? cameraObject;
        /// <summary>
        /// Makes StopLive skip a second stop request that arrives while one is still running.
        /// </summary>
        private bool _isStopping = false;
        private bool isInitialize = false;
        public CameraSettingsGraph()
        {
            this.InitializeComponent();

            // The handle is read right after InitializeComponent, when the XAML-created preview
            // control exists.
            this.cameraPreviewViewHandler = cameraPreviewPicBox.Handle;
        }
        public string ObjectId
        {
            set
            {
                // While this flag is set, the radio button Checked handlers skip writing the flip
                // setting, sending it to the camera and clearing grid detection, so that binding
                // IsFlip during setup does not count as a user change.
                isInitialize = true;
                // Each ObjectId assignment replaces the view model. The starting Scale is taken
                // from the project-wide CameraUIInfo, and the Scale setter writes later changes
                // back to it.
                this.m_ViewModel = new CameraSettingsGraphViewModel();
                this.m_ViewModel.Scale = ProjectManager.GetInstance().CameraUIInfo.Scale;
                this.DataContext = this.m_ViewModel;

                _objectId = value;
                // The cast gives null when the id is unknown or is not a camera. The controller
                // lookup then gets a null id.
                cameraObject = MasterDataManager.Default.GetObject(_objectId) as CameraObject;
                var cameracontroller = ProjectManager.GetInstance().GetController(
                    ProjectManager.ControllerType.CameraController,
                    cameraObject?.ObjId) as CameraController;

                // If either lookup fails, the view model keeps its defaults (not flipped, angle 0)
                // and nothing is sent to the controller.
                if (cameraObject != null && cameracontroller != null)
                {
                    m_ViewModel.IsFlip = cameraObject.SettingInfo.IsFlip;
                    m_ViewModel.RotationAngle = cameraObject.SettingInfo.RotationAngle;

                    // Uses SetCamImageDirection without a capture, unlike the user-driven handlers
                    // below, which call SetCamImageDirectionWithCapture.
                    cameracontroller.SetCamImageDirection(GetCamImageFlipTypes(cameraObject.SettingInfo.IsFlip),
                        GetCamImageRotation(cameraObject.SettingInfo.RotationAngle));
                }
                isInitialize = false;
            }
        }
        /// <summary>
        /// ライブ表示終了
        /// </summary>
        public void StopLive()
        {
            isLiveRun = false;
            // _isStopping is cleared only after ShowDialog returns.
            if (this._isStopping is false)
            {
                this._isStopping = true;

                // The controller is looked up again by _objectId at stop time. Live capture is
                // stopped before the live view is released.
                ProgressBarWindow.ShowDialog(null, () =>
                {
                    var cameracontroller = ProjectManager.GetInstance().GetController(
                        ProjectManager.ControllerType.CameraController,
                        _objectId) as CameraController;
                    if (cameracontroller != null)
                    {
                        cameracontroller.StopCameraLive();
                        cameracontroller.ReleaseLiveView();
                    }
                });

                this._isStopping = false;
            }
        }

        /// <summary>
        /// ライブ表示開始
        /// </summary>
        /// <param name="isGigE"></param>
        public void StartLive(bool isGigE)
        {
            if (isLiveRun)
            {
                return;
            }
            if (cameraObject == null)
            {
                return;
            }
            isLiveRun = true;

            // The preview size is the image size times Scale, with the fraction dropped. For
            // example, 1920×1080 at Scale 0.33 gives 633×356.
            var width = (int)(cameraObject.SettingInfo.ImageWidth * m_ViewModel.Scale);
            var height = (int)(cameraObject.SettingInfo.ImageHeight * m_ViewModel.Scale);
            var cameracontroller = ProjectManager.GetInstance().GetController(
            ProjectManager.ControllerType.CameraController,
            _objectId) as CameraController;
            try
            {
                if (cameracontroller == null)
                {
                    // Thrown only to reach the catch below, which logs it. isLiveRun stays true in
                    // that case.
                    throw new InvalidOperationException("CameraSettingsGraph.cs StartLive cameraController is null");
                }
                ProgressBarWindow.ShowDialog(null, () =>
                {
                    // Connect runs inside the progress dialog action. SetupLiveView is called
                    // after ShowDialog returns.
                    cameracontroller.Connect(false);

                    // For Nikon devices, waits until the controller's queue is empty and then
                    // waits another 500 ms before the live view is set up.
                    if (cameraObject.CameraInfo.DeviceType == CameraTypes.Nikon)
                    {
                        // キューにタスクが残る限り待つ
                        while (cameracontroller.GetQueueCount() > 0)
                        {
                            // 通信が多重になるのを防ぐため待つ。
                            // Controllerの通信はQueueに入れ順番にシーケンシャルに行いたいので待つ。
                            Thread.Sleep(10);
                        }
                        Thread.Sleep(500);
                    }
                });

                // SetupLiveView runs for every device type. isGigE then chooses continuous
                // streaming (true) or a single frame from NikonCaptureOneFrame (false).
                cameracontroller.SetupLiveView(this.cameraPreviewViewHandler, width, height);

                if (isGigE)
                {
                    cameracontroller.StartCameraLive();
                }
                else
                {
                    cameracontroller.NikonCaptureOneFrame();
                }
            }
            catch (InvalidOperationException ex)
            {
                // アクセスできるカメラがない場合
                LogUtils.Error(ex);
            }
            // ライブ起動時にMainWindowが隠れる場合があるため
            Application.Current.MainWindow.Topmost = true;
            // Setting Topmost to true and then straight back to false brings the main window to
            // the front once without keeping it above other windows.
            Application.Current.MainWindow.Topmost = false;
        }

        /// <summary>
        /// Runs the same setup-then-start steps as the end of StartLive, with the size and
        /// controller already worked out.
        /// </summary>
        private void StartCameraLive(bool isGigE, int width, int height, CameraController cameracontroller)
        {
            cameracontroller.SetupLiveView(this.cameraPreviewViewHandler, width, height);
            if (isGigE)
            {
                cameracontroller.StartCameraLive();
            }
            else
            {
                cameracontroller.NikonCaptureOneFrame();
            }
        }

        #region 表示系イベント
        /// <summary>
        /// メインページから離れたとき実行する。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UiPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Leaving the page always goes through StopLive, which returns at once if a stop is
            // already in progress.
            this.StopLive();
        }

        /// <summary>
        /// メインページのロードが完了したとき実行する。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UiPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Loading the page only sizes the view elements; live preview starts only when
            // StartLive is called.
            UpdateViewDirection();
        }

        /// <summary>
        /// 画像向きの更新処理
        /// </summary>
        private void UpdateViewDirection()
        {
            // Reloads cameraObject from the master data, so later handlers use the current
            // instance.
            cameraObject = MasterDataManager.Default.GetObject(_objectId) as CameraObject;
            if (cameraObject == null)
            {
                return;
            }

            var w = cameraObject.SettingInfo.ImageWidth;
            var h = cameraObject.SettingInfo.ImageHeight;
            // gridViewbox keeps the full image size; the live-view host and container are scaled
            // and truncated to whole numbers, and the border is scaled without truncation. For
            // example, 1920×1080 at 0.5 gives 960×540.
            this.gridViewbox.Width = w;
            this.gridViewbox.Height = h;
            this.airspaceDecorator.Width = (int)(w * m_ViewModel.Scale);
            this.airspaceDecorator.Height = (int)(h * m_ViewModel.Scale);
            this.previewContainer.Width = (int)(w * m_ViewModel.Scale);
            this.previewContainer.Height = (int)(h * m_ViewModel.Scale);

            this.cameraBorder.Width = w * m_ViewModel.Scale;
            this.cameraBorder.Height = h * m_ViewModel.Scale;
        }

        #endregion 表示系イベント

        /// <summary>
        /// キーイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UiPage_KeyDown(object sender, KeyEventArgs e)
        {
            // Shift with an arrow key scrolls mainsv by one line in that direction and stops
            // further handling.
            if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Shift))
            {
                // shift + ←
                if (e.Key == Key.Left)
                {
                    CommandManager.InvalidateRequerySuggested();
                    this.mainsv.LineLeft();
                    e.Handled = true;
                    return;
                }
                // shift + →
                else if (e.Key == Key.Right)
                {
                    CommandManager.InvalidateRequerySuggested();
                    this.mainsv.LineRight();
                    e.Handled = true;
                    return;
                }
                // shift + ↑
                else if (e.Key == Key.Up)
                {
                    CommandManager.InvalidateRequerySuggested();
                    this.mainsv.LineUp();
                    e.Handled = true;
                    return;
                }
                // shift + ↓
                else if (e.Key == Key.Down)
                {
                    CommandManager.InvalidateRequerySuggested();
                    this.mainsv.LineDown();
                    e.Handled = true;
                    return;
                }
            }

            // Plus keys call gridZoomOut_Click, which raises Scale, and minus keys call
            // gridZoomIn_Click, which lowers it. A key counts as a match when the event's key
            // state equals that key's current state.
            if (e.KeyStates == Keyboard.GetKeyStates(Key.Add)
                || e.KeyStates == Keyboard.GetKeyStates(Key.OemPlus))
            {
                this.gridZoomOut_Click(new object(), new RoutedEventArgs());
                e.Handled = true;
                return;
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.OemMinus)
                || e.KeyStates == Keyboard.GetKeyStates(Key.Subtract))
            {
                this.gridZoomIn_Click(new object(), new RoutedEventArgs());
                e.Handled = true;
                return;
            }

            // Every other key is also marked handled, so no key press on this page reaches
            // handlers further along the route.
            e.Handled = true;
        }

        /// <summary>
        /// 画像グリッドズーム変更１
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gridZoomIn_Click(object sender, RoutedEventArgs e)
        {
            // Scale goes down in steps of 0.01 and has a floor of 0.1. For example, 0.115 becomes
            // 0.105, and the next step snaps to 0.1.
            if (this.m_ViewModel.Scale <= 0.11)
            {
                this.m_ViewModel.Scale = 0.1;
            }
            else
            {
                this.m_ViewModel.Scale = this.m_ViewModel.Scale - 0.01;
            }

            // ScaleX and ScaleY already include the flip factors and are recomputed by the Scale
            // setter, so they are read after Scale is changed.
            this.cameraBorder.Width = this.gridViewbox.Width * m_ViewModel.ScaleX;
            this.cameraBorder.Height = this.gridViewbox.Height * m_ViewModel.ScaleY;
        }

        /// <summary>
        /// 画像グリッドズーム変更２
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gridZoomOut_Click(object sender, RoutedEventArgs e)
        {
            // Scale goes up in steps of 0.01 and has a ceiling of 1. For example, 0.985 becomes
            // 0.995, and the next step snaps to 1.
            if (this.m_ViewModel.Scale >= 0.99)
            {
                this.m_ViewModel.Scale = 1;
            }
            else
            {
                this.m_ViewModel.Scale = this.m_ViewModel.Scale + 0.01;
            }

            this.cameraBorder.Width = this.gridViewbox.Width * m_ViewModel.ScaleX;
            this.cameraBorder.Height = this.gridViewbox.Height * m_ViewModel.ScaleY;
        }

        /// <summary>
        /// 画像グリッドズーム変更３
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // m_ViewModel is null until ObjectId is set, so slider changes that come before that
            // are ignored.
            if (this.m_ViewModel != null)
            {
                this.cameraBorder.Width = this.gridViewbox.Width * m_ViewModel.ScaleX;
                this.cameraBorder.Height = this.gridViewbox.Height * m_ViewModel.ScaleY;
            }
        }

        /// <summary>
        /// マウスホイールスクロール
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftShift)
                || Keyboard.IsKeyDown(Key.RightShift))
            {
                // Delta is divided as an integer, so a 120 notch moves 24 units. A positive delta
                // (wheel away from the user) moves the view left.
                double x = e.Delta / 5;
                x = this.mainsv.HorizontalOffset - x;
                this.mainsv.ScrollToHorizontalOffset(x);
                this.mainsv.ScrollToVerticalOffset(this.mainsv.VerticalOffset);
            }
        }

        /// <summary>
        /// 画像グリッドイメージボタン１
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnRotationAngle_Click(object sender, RoutedEventArgs e)
        {
            if (cameraObject != null)
            {
                var cameracontroller = ProjectManager.GetInstance().GetController(
                    ProjectManager.ControllerType.CameraController,
                    cameraObject.ObjId) as CameraController;

                // Steps through 0, 90, 180 and 270, then back to 0. For example, 270 + 90 = 360 is
                // over 270, so it resets to 0.
                cameraObject.SettingInfo.RotationAngle += 90;
                if (cameraObject.SettingInfo.RotationAngle > 270)
                {
                    cameraObject.SettingInfo.RotationAngle = 0;
                }

                this.m_ViewModel.RotationAngle = cameraObject.SettingInfo.RotationAngle;

                // The new rotation is sent together with the current flip, so the other setting is
                // kept.
                cameracontroller?.SetCamImageDirectionWithCapture(GetCamImageFlipTypes(cameraObject.SettingInfo.IsFlip),
                    GetCamImageRotation(cameraObject.SettingInfo.RotationAngle));

                // Resizes the view from the reloaded camera object, then resets grid detection for
                // this camera's content areas.
                UpdateViewDirection();
                ClearDaetctGrid();
            }
        }

        /// <summary>
        /// 画像グリッドニフティボタン１
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbnStay_Checked(object sender, RoutedEventArgs e)
        {
            if (cameraObject != null)
            {
                var cameracontroller = ProjectManager.GetInstance().GetController(
                    ProjectManager.ControllerType.CameraController,
                    cameraObject.ObjId) as CameraController;
                // Only a user change updates the model, the view model and the controller; the
                // same check is used in rbnFlip_Checked.
                if (!isInitialize)
                {
                    // The chained assignment sets the camera setting and the view model to the
                    // same value.
                    this.m_ViewModel.IsFlip = cameraObject.SettingInfo.IsFlip = false;

                    cameracontroller?.SetCamImageDirectionWithCapture(CamImageFlipTypes.None,
                    GetCamImageRotation(cameraObject.SettingInfo.RotationAngle));
                    ClearDaetctGrid();
                }
            }
        }

        /// <summary>
        /// 画像グリッドニフティボタン２
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbnFlip_Checked(object sender, RoutedEventArgs e)
        {
            if (cameraObject != null)
            {
                var cameracontroller = ProjectManager.GetInstance().GetController(
                    ProjectManager.ControllerType.CameraController,
                    cameraObject.ObjId) as CameraController;
                if (!isInitialize)
                {
                    // Sets the flip to true in both the camera setting and the view model, then
                    // sends Flip with the current rotation.
                    this.m_ViewModel.IsFlip = cameraObject.SettingInfo.IsFlip = true;

                    cameracontroller?.SetCamImageDirectionWithCapture(CamImageFlipTypes.Flip,
                    GetCamImageRotation(cameraObject.SettingInfo.RotationAngle));
                    ClearDaetctGrid();
                }
            }
        }

        /// <summary>
        /// 入力した回転角度を返す
        /// </summary>
        /// <param name="Rotation"></param>
        /// <returns></returns>
        private CamImageRotationTypes GetCamImageRotation(int Rotation)
        {
            // Any angle other than 0, 90, 180 or 270 falls back to Rotation_0. For example, 45 or
            // 360 maps to no rotation.
            CamImageRotationTypes corRotation = CamImageRotationTypes.Rotation_0;

            switch (Rotation)
            {
                case 0:
                    corRotation = CamImageRotationTypes.Rotation_0;
                    break;
                case 90:
                    corRotation = CamImageRotationTypes.Rotation_90;
                    break;
                case 180:
                    corRotation = CamImageRotationTypes.Rotation_180;
                    break;
                case 270:
                    corRotation = CamImageRotationTypes.Rotation_270;
                    break;
            }
            return corRotation;
        }

        private CamImageFlipTypes GetCamImageFlipTypes(bool isFlip)
        {
            CamImageFlipTypes flip = CamImageFlipTypes.None;

            if (isFlip)
            {
                flip = CamImageFlipTypes.Flip;
            }
            else
            {
                flip = CamImageFlipTypes.None;
            }
            return flip;
        }

        /// <summary>
        /// 歪みを補正のリストをクリアする。
        /// </summary>
        private void ClearDaetctGrid()
        {
            // カメラIDよりコンテンツエリアを取得
            var contentsOutline = MasterDataManager.Default.GetContentAreasByCameraId(cameraObject?.ObjId);

            // Nothing is cleared or announced when no content area is linked to this camera.
            if (contentsOutline != null)
            {
                // Each layout of the content area loses its filter list and has its grid-detection
                // flag cleared, in two separate passes over a copied list.
                contentsOutline.CamLayoutInfo.CamLayoutList.ToList().ForEach(item =>
                {
                    item.PjObjectFilterList.Clear();
                });
                contentsOutline.CamLayoutInfo.CamLayoutList.ToList().ForEach(item =>
                {
                    item.IsDetectGridDone = false;
                });
                // Sends the content area id under the ContentsAreaClearDetectGridDone token so
                // that registered receivers can react to the reset.
                WeakReferenceMessenger.Default.Send(contentsOutline.ObjId, MessageToken.ContentsAreaClearDetectGridDone);                
            }
        }
    }

}
