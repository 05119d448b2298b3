/*
 * Code-behind for an edge-blending panel that handles zoom, scrolling, background image loading
 * and the retouch tool bar. Zoom changes go through the view model's Scale and then ResetScale,
 * which rescales handles, lines and the marker cursor so they keep a constant on-screen size and
 * keeps the scroll position proportional. The retouch buttons keep a working image in the FMP
 * space folder and toggle it against sibling files with "_undo", "_redo" and "Init.png" names.
 * ChangeModeShow must run before Revert can work, because it writes the Init.png snapshot that
 * Revert copies back.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using IIAController.Controller;
using IIAService.Service;
using LorviZa;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.ViewModels;
using LorviZa.ViewModels.FMP;
using LorviZa.Views.Pages;
using Thumb = System.Windows.Controls.Primitives.Thumb;

namespace LorviZa.Views.Pages.FMP
{
    /// <summary>
    /// FmpEdgeBlendingPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class FmpEdgeBlendingPanel
    {
        /// <summary>
        /// Tools of the retouch tool bar; the click handler stores Fix, Erase or Marker in
        /// _editMode, and ChangeModeShow resets it to Fix.
        /// </summary>
        private enum EditMode
        {
            Fix,
            Erase,
            Marker,
            Undo,
            Redo,
            Revert
        }

        #region Event handlers
        /// <summary>
        /// グリッド画像の拡大ボタン_クリック
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント情報</param>
        private void gridZoomIn_Click(object sender, RoutedEventArgs e)
        {
            // Steps the scale by one percent and clamps it to 10%–100%, so 0.995 + 0.01 = 1.005
            // becomes 1.0 and the button stops at the limit.
            _viewModel.Scale = Math.Max(0.1, Math.Min(1, _viewModel.Scale + 0.01));
        }

        /// <summary>
        /// グリッド画像の縮小ボタン_クリック
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント情報</param>
        private void gridZoomOut_Click(object sender, RoutedEventArgs e)
        {
            // Same one-percent step in the other direction; 0.105 − 0.01 = 0.095 is raised to the
            // 0.1 floor.
            _viewModel.Scale = Math.Max(0.1, Math.Min(1, _viewModel.Scale - 0.01));
        }

        /// <summary>
        /// Keeps the viewport at the same relative scroll position across a zoom. The new extent is
        /// estimated as the current extent times afterScale / beforeScale, so it assumes the
        /// ScrollViewer still reports the extent at beforeScale.
        /// </summary>
        private void AdjustViewScrollPosition(double beforeScale, double afterScale)
        {
            // Equal scales would change nothing, and the early return also skips any scroll call.
            if (beforeScale == afterScale)
            {
                return;
            }
            double offsetH = 0.0;
            double offsetV = 0.0;

            // Scrollable range is extent minus viewport. Example: extent 2000, viewport 1000,
            // offset 500 at ratio 1.5 gives range 1000, new range 3000 − 1000 = 2000, new offset
            // 500 × 2000 / 1000 = 1000, still halfway.
            double range_H = mainsv.ExtentWidth - mainsv.ViewportWidth;
            double afterRange_H = (mainsv.ExtentWidth * afterScale / beforeScale) - mainsv.ViewportWidth;
            if (range_H > 0.0 && afterRange_H > 0.0)
            {
                offsetH = mainsv.HorizontalOffset * afterRange_H / range_H;
            }
            else if (afterRange_H > 0)
            {
                // Content that fit before had no range to keep a ratio of, so the newly scrollable
                // view is centred instead. When the new range is zero or negative the offset stays
                // 0.
                offsetH = afterRange_H * 0.5;
            }

            double range_V = mainsv.ExtentHeight - mainsv.ViewportHeight;
            double afterRange_V = (mainsv.ExtentHeight * afterScale / beforeScale) - mainsv.ViewportHeight;
            if (range_V > 0.0 && afterRange_V > 0.0)
            {
                offsetV = mainsv.VerticalOffset * afterRange_V / range_V;
            }
            else if (afterRange_V > 0)
            {
                offsetV = afterRange_V * 0.5;
            }

            // Both scroll calls always run, so a zoom-out that makes the content fit resets the
            // view to the origin.
            mainsv.ScrollToHorizontalOffset(offsetH);
            mainsv.ScrollToVerticalOffset(offsetV);
        }
       /// <summary>
        /// キャンバスサイズをView倍率に応じて調整する
        /// </summary>
        /// <param name="scale">新しい倍率</param>
        public void ResetScale(double scale)
        {
            // _zoom holds the previous scale, so it must be read before being overwritten to give
            // AdjustViewScrollPosition its before value.
            double beforeScale = _zoom;
            _zoom = scale;
            double afterScale = _zoom;
            AdjustViewScrollPosition(beforeScale, afterScale);

            // Thumbs are sized as 10 / Scale canvas units so they stay 10 screen pixels. At Scale
            // 0.5 a thumb becomes 20 units with border 2, and the translate (10 − 20) / 2 = −5
            // shifts it back by half the growth so its centre stays put.
            foreach (var child in _canvas.Children)
            {
                Thumb? graphNodeThumb = child as Thumb;
                if (graphNodeThumb is not null)
                {
                    TranslateTransform thumbTransform = new TranslateTransform();

                    // FindResource throws if the key can't be resolved from the thumb, so the
                    // style must stay reachable. Only the diamond style gets an X-only shift
                    // scaled by √2; every other thumb shifts on both axes.
                    if (graphNodeThumb.Style == graphNodeThumb.FindResource("ThumbDiamondStyle") as Style)
                    {
                        thumbTransform.X = Math.Sqrt(2.0f) * (10.0f - 10.0f / _viewModel.Scale) / 2;
                    }
                    else
                    {
                        thumbTransform.X = (10.0 - 10.0 / _viewModel.Scale) / 2;
                        thumbTransform.Y = (10.0 - 10.0 / _viewModel.Scale) / 2;
                    }

                    graphNodeThumb.BorderThickness = new Thickness(1.0f / _viewModel.Scale);
                    graphNodeThumb.RenderTransform = thumbTransform;
                    graphNodeThumb.Height = 10.0f / _viewModel.Scale;
                    graphNodeThumb.Width = 10.0f / _viewModel.Scale;
                }
            }

            // At 90° and 270° the W/E and N/S handles swap cursors so the cursor arrow matches the
            // on-screen drag direction. Other angles leave the cursors unchanged.
            foreach (var anchorPoint in _anchorPointList) 
            {
                if (_viewModel.FlipAngle == 0 || _viewModel.FlipAngle == 180)
                {
                    if (anchorPoint.AnchorPointType == AnchorPointType.W ||
                        anchorPoint.AnchorPointType == AnchorPointType.E)
                    {
                        anchorPoint.Cursor = System.Windows.Input.Cursors.SizeWE;
                    }
                    else if (anchorPoint.AnchorPointType == AnchorPointType.N ||
                        anchorPoint.AnchorPointType == AnchorPointType.S)
                    {
                        anchorPoint.Cursor = System.Windows.Input.Cursors.SizeNS;
                    }
                }
                else if (_viewModel.FlipAngle == 90 || _viewModel.FlipAngle == 270)
                {
                    if (anchorPoint.AnchorPointType == AnchorPointType.W ||
                        anchorPoint.AnchorPointType == AnchorPointType.E)
                    {
                        anchorPoint.Cursor = System.Windows.Input.Cursors.SizeNS;
                    }
                    else if (anchorPoint.AnchorPointType == AnchorPointType.N ||
                        anchorPoint.AnchorPointType == AnchorPointType.S)
                    {
                        anchorPoint.Cursor = System.Windows.Input.Cursors.SizeWE;
                    }
                }
            }

            // Line widths are divided by Scale so each curve, including the selected one, stays 2
            // screen pixels thick at any zoom.
            _bezierLineLeftStart.StrokeThickness = 2.0f / _viewModel.Scale;
            _bezierLineLeftEnd.StrokeThickness = 2.0f / _viewModel.Scale;
            _bezierLineRightStart.StrokeThickness = 2.0f / _viewModel.Scale;
            _bezierLineRightEnd.StrokeThickness = 2.0f / _viewModel.Scale;
            _bezierLineUpperStart.StrokeThickness = 2.0f / _viewModel.Scale;
            _bezierLineUpperEnd.StrokeThickness = 2.0f / _viewModel.Scale;
            _bezierLineLowerStart.StrokeThickness = 2.0f / _viewModel.Scale;
            _bezierLineLowerEnd.StrokeThickness = 2.0f / _viewModel.Scale;
            _selectedBezierLine.StrokeThickness = 2.0f / _viewModel.Scale;

            // The flip centre is half of the viewbox size after scaling. A 1920-wide viewbox at
            // Scale 0.5 gives FlipCenterX 480.
            _viewModel.FlipCenterX = gridViewbox.Width * _viewModel.Scale / 2;
            _viewModel.FlipCenterY = gridViewbox.Height * _viewModel.Scale / 2;

            // 4K＋の場合はマーカカーソル線幅を調整
            if (_resolutionInfo.Width >= 3840 || _resolutionInfo.Height >= 2160)
            {
                MarkerCursor.StrokeThickness = 6.0f / _viewModel.Scale;
            }
            else
            {
                MarkerCursor.StrokeThickness = 3.0f / _viewModel.Scale;
            }            
        }

        /// <summary>
        /// If the file is missing, this returns null, so the caller shows nothing. OnLoad decodes
        /// the pixels during EndInit, which means the memory stream can be disposed afterwards and
        /// the file is not kept locked while the undo, redo and revert copies overwrite it.
        /// </summary>
        private BitmapImage GetImage(string imagePath)
        {
            // The BitmapImage is created before the existence check but only returned when the
            // file exists.
            var bmp = new BitmapImage();
            if (File.Exists(imagePath))
            {
                bmp.BeginInit();
                bmp.CacheOption = BitmapCacheOption.OnLoad;
                using (Stream stream = new MemoryStream(File.ReadAllBytes(imagePath)))
                {
                    bmp.StreamSource = stream;
                    bmp.EndInit();
                    // Freezing makes the decoded bitmap read-only so it can be shared across
                    // threads.
                    bmp.Freeze();
                }
                return bmp;
            }
            return null;
        }

        /// <summary>
        /// Sizes the background to the output resolution on every call, then refreshes the
        /// generated content for the current control mode before loading the image file.
        /// </summary>
        public void SetBackgroundImage(bool enableFlg)
        {
            _backgroundImage.Height = _resolutionInfo.Height;
            _backgroundImage.Width = _resolutionInfo.Width;

            if (enableFlg)
            {
                // The path is a plain string concatenation of the FMP space and the relative
                // ImagePath, so the space string has to end in a separator.
                string imagePath = ProjectManager.GetInstance().GetFmpSpace(fmpOutputObject) + _ebAdjustData.ImagePath;

                // グレーパターン表示
                if (_ebAdjustData.EbSetting.ControlMode == (int)ControlMode.Marker)
                {
                    // 背景画像は編集するラインが変更されたときを検知して生成する
                    if (_lineFlg != 0)
                    {
                        UpdateProjectingMarkers();
                    }
                }
                // コンテンツ重畳
                else if (_ebAdjustData.EbSetting.ControlMode == 1)
                {
                   CalcContentBlending();
                }
                // グレーパターン＋コンテンツ重畳
                else
                {
                    UpdateProjectingMarkers();
                }
                // The file is reloaded after the generation step so the view shows what that step
                // just wrote. A missing file gives a null Source, so the area stays blank.
                _backgroundImage.Source = GetImage(imagePath);
            }
            else
            {
                _backgroundImage.Source = null;
            }
        }

        /// <summary>
        /// データ更新
        /// </summary>
        public void UploadData()
        {
            // If the local image exists, its full path goes to _viewModel.UploadData. Otherwise
            // _viewModel.DownloadData gets the relative ImagePath, and the background is then
            // reloaded from whatever that produced.
            string imagePath = ProjectManager.GetInstance().GetFmpSpace(fmpOutputObject) + _ebAdjustData.ImagePath;
            if (File.Exists(imagePath))
            {
                _viewModel.UploadData(imagePath);
            }
            else
            {
                _viewModel.DownloadData(_ebAdjustData.ImagePath);
                SetBackgroundImage(true);
            }
        }

        /// <summary>
        /// 調整方法切替制御
        /// </summary>
        /// <param name="mode">mode 0,1:個別調整表示, それ以外:修正表示</param>
        public void ChangeModeShow(int mode)
        {
            // Modes 0 and 1 show the individual controls and hide the marker cursor. Every other
            // value, including negatives, opens the retouch controls.
            if (mode == 0 || mode == 1)
            {
                IndividualControl.Visibility = Visibility.Visible;
                RetouchingControl.Visibility = Visibility.Collapsed;
                SetContentAreaMarkerShow(false);
            }
            else
            {
                IndividualControl.Visibility = Visibility.Collapsed;
                RetouchingControl.Visibility = Visibility.Visible;

                // Entering retouch always starts on the fix brush, highlighted as Primary, with
                // the other five buttons Secondary.
                FixMode.Appearance = Wpf.Ui.Common.ControlAppearance.Primary;
                EraseMode.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
                MarkerMode.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
                UndoMode.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
                RedoMode.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
                RevertMode.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;

                SetContentAreaMarkerShow(ShowRetouchMarkersFlg);
                _editMode = EditMode.Fix;

                // 編集対象のFMPを取得
                RightFloatingWindowViewModel? rightFloatingWindowViewModel = App.GetService<RightFloatingWindowViewModel>();
                string showDeviceId = string.Empty;
                if (rightFloatingWindowViewModel != null)
                {
                    // A nonempty ShowDeviceId from the floating window replaces ObjectId. If the
                    // service is missing or the id is empty, the previous ObjectId is kept.
                    showDeviceId = rightFloatingWindowViewModel.ShowDeviceId;
                    if (!string.IsNullOrEmpty(showDeviceId))
                    {
                        _viewModel.ObjectId = showDeviceId;
                    }
                }

                // 初期状態のファイル作成（リバート用）
                FmpOutput fmpOutputObject = IIAController.Controller.MasterDataManager.Default.GetObject(_viewModel.ObjectId) as FmpOutput;
                if (fmpOutputObject != null)
                {
                    string target = ProjectManager.GetInstance().GetFmpSpace(fmpOutputObject) + _ebAdjustData.ImagePath;
                    string origine = ProjectManager.GetInstance().GetFmpSpace(fmpOutputObject) + "Init.png";
                    if (File.Exists(target))
                    {
                        // The snapshot is overwritten each time retouch mode opens, so Revert
                        // returns to the image as it was on the latest entry, not the first.
                        File.Copy(target, origine, true);
                    }
                }
                // UNDO/REDO/初期状態ファイルのリセット
                _viewModel.UndoEnable = false;
                _viewModel.RedoEnable = false;
                _viewModel.RevertEnable = false;
            }
        }

        /// <summary>
        /// 投影領域マーカーの表示状態設定
        /// </summary>
        /// <param name="isMarkerShow">投影領域マーカーの表示状態 false:非表示 true:表示</param>
        public void SetContentAreaMarkerShow(bool isMarkerShow)
        {
            // ZIndex 100 puts the cursor above the other canvas children. Its stored position is
            // its centre, so _markerCursorSize is subtracted to get the top-left corner.
            if (isMarkerShow)
            {
                MarkerCursor.Visibility = Visibility.Visible;
                Panel.SetZIndex(MarkerCursor, 100);
                // An X of 0 is treated as unset and the cursor is centred on the canvas. This also
                // means a marker placed exactly at X = 0 reappears at the centre.
                if (_ebAdjustData.EbSetting.RetouchMarkerX == 0)
                {
                    Canvas.SetLeft(MarkerCursor, (_canvas.Width / 2)  - _markerCursorSize);
                    Canvas.SetTop(MarkerCursor, (_canvas.Height / 2) - _markerCursorSize);
                }
                else
                {
                    Canvas.SetLeft(MarkerCursor, _ebAdjustData.EbSetting.RetouchMarkerX - _markerCursorSize);
                    Canvas.SetTop(MarkerCursor, _ebAdjustData.EbSetting.RetouchMarkerY - _markerCursorSize);
                }
            }
            else
            {
                MarkerCursor.Visibility = Visibility.Collapsed;

                // 保存する必要がない値
                if (fmpOutputObject != null)
                {
                    // Hiding the cursor moves the stored marker back to the centre of the output
                    // resolution and resets its colour index to 0. The next show then starts from
                    // there.
                    _ebAdjustData.EbSetting.RetouchMarkerX = fmpOutputObject.FmpInfo.ResolutionInfo.Width / 2;
                    _ebAdjustData.EbSetting.RetouchMarkerY = fmpOutputObject.FmpInfo.ResolutionInfo.Height / 2;
                    _ebAdjustData.EbSetting.RetouchMarkerColor = 0;
                }
            }
        }

        /// <summary>
        /// 投影領域マーカーの表示色設定
        /// </summary>
        /// <param name="colorIdx">要素0：緑、要素１：青、要素２：赤、要素３：黄</param>
        public void SetContentAreaMarkerColor(int colorIdx)
        {
            // Any index outside 0–3, such as −1 or 4, falls through to the default and uses the
            // same colour as index 0.
            switch (colorIdx)
            {
                case 0:
                    MarkerCursor.Stroke = new SolidColorBrush(Color.FromRgb(180, 255, 0));
                    break;
                case 1:
                    MarkerCursor.Stroke = new SolidColorBrush(Color.FromRgb(0, 255, 255));
                    break;
                case 2:
                    MarkerCursor.Stroke = new SolidColorBrush(Color.FromRgb(255, 128, 128));
                    break;
                case 3:
                    MarkerCursor.Stroke = new SolidColorBrush(Color.FromRgb(255, 180, 0));
                    break;
                default:
                    MarkerCursor.Stroke = new SolidColorBrush(Color.FromRgb(180, 255, 0));
                    break;
            }
        }

        /// <summary>
        /// 投影領域マーカーの編集ボタンを強制的に押す
        /// </summary>
        public void SelectMarkerMode()
        {
            // Raises Click on the MarkerMode button, so its attached handlers run the same way
            // they would for a user click.
            RoutedEventArgs eventArgs = new RoutedEventArgs(Button.ClickEvent);
            MarkerMode.RaiseEvent(eventArgs);
        }

        #endregion


        /// <summary>
        /// Ctrl+wheel zooms and Shift+wheel scrolls sideways. Both mark the event handled so the
        /// ScrollViewer doesn't also scroll. With no modifier the event is left alone and scrolls
        /// normally.
        /// </summary>
        private void UiPage_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Ctrl+ホイール操作判定
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                // 基になる倍率 (初期値-10%)
                double zoom = 0.1;

                // Viewの描画倍率が30%以下の場合
                if (_viewModel.Scale <= 0.3)
                {
                    // Smaller scales use finer steps. At Scale 0.4 the step is 0.02, so one notch
                    // down gives 0.38. Scale is clamped to 1 below, so the 0.1 default only
                    // applies if Scale was set above 1 elsewhere.
                    zoom = 0.01;
                }
                // Viewの描画倍率が50%以下の場合
                else if (_viewModel.Scale <= 0.5)
                {
                    zoom = 0.02;
                }
                // Viewの描画倍率が100%以下の場合
                else if (_viewModel.Scale <= 1)
                {
                    zoom = 0.05;
                }

                // ホイール操作判定
                if (e.Delta < 0)
                {
                    zoom *= -1;
                }

                // The result is clamped to the same 10%–100% range as the zoom buttons.
                _viewModel.Scale = Math.Max(0.1, Math.Min(1, _viewModel.Scale + zoom));

                e.Handled = true;
                return;
            }

            // Shiftホイール操作判定
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                // One 120-unit notch moves 24 pixels. A positive delta scrolls left because it is
                // subtracted from the offset.
                var x = (e.Delta / 5.0);
                x = mainsv.HorizontalOffset - x;
                mainsv.ScrollToHorizontalOffset(x);

                // The vertical offset is written back unchanged, so Shift+wheel moves the view
                // only horizontally.
                var y = mainsv.VerticalOffset;
                mainsv.ScrollToVerticalOffset(y);

                e.Handled = true;
                return;
            }
        }
        /// <summary>
        /// MouseWheelメッセージをフックして、マウスホイールの横方向回転(WM_MOUSEHWHEEL)を検知する
        /// </summary>
        private IntPtr HwndHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Window procedure hook for horizontal-wheel messages. Returning nonzero with handled
            // set stops further processing, while IntPtr.Zero with handled untouched lets every
            // other message pass on.
            if (msg == WM_MOUSEHWHEEL)
            {
                // wParamの上位ワードから回転量を取得
                int scrollValue = (short)((long)wParam >> 16 & ushort.MaxValue);

                HandleHorizontalScroll(scrollValue);

                // メッセージを処理したので、デフォルト処理をしない
                handled = true;
                return new IntPtr(1);
            }

            return IntPtr.Zero;
        }


        /// <summary>
        /// 横方向スクロールのイベントハンドラ
        /// </summary>
        private void HandleHorizontalScroll(int delta)
        {
            // The scroll is queued onto the dispatcher, so the hook returns at once and the
            // ScrollViewer is touched from the UI thread. Any exception from the scroll is
            // dropped.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // A positive delta (tilt to the right) raises the offset.
                    double newOffset = mainsv.HorizontalOffset + delta / 3.0;
                    // One 120-unit tilt step moves the view 40 pixels.
                    mainsv.ScrollToHorizontalOffset(newOffset);
                }
                catch (Exception)
                {
                }
            }));
        }

        /// <summary>
        /// Handles every retouch tool bar button and tells them apart by the x:Name string, so
        /// renaming a button in XAML silently stops its branch from running.
        /// </summary>
        private void RetouchingControlBtn_Click(object sender, RoutedEventArgs e)
        {
            // スタートアップ メニューでセットアップされていない場合は押下不可
            if (!_ebAdjustData.EbSetting.Enable)
            {
                // Before the startup menu has enabled the setting, clicks are ignored and neither
                // the mode nor the files change.
                return;
            }

            var button = sender as Button;
            if (button != null)
            {
                // 修正ブラシボタンを押下した場合
                if (button.Name.Equals("FixMode"))
                {
                    FixMode.Appearance = Wpf.Ui.Common.ControlAppearance.Primary;
                    EraseMode.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
                    MarkerMode.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
                    UndoMode.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
                    RedoMode.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
                    RevertMode.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
                    _editMode = EditMode.Fix;
                }
                // 消去ブラシボタンを押下した場合
                else if (button.Name.Equals("EraseMode"))
                {
                    FixMode.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
                    EraseMode.Appearance = Wpf.Ui.Common.ControlAppearance.Primary;
                    MarkerMode.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
                    UndoMode.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
                    RedoMode.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
                    RevertMode.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
                    _editMode = EditMode.Erase;
                }
                // マーカ編集ブラシボタンを押下した場合
                else if (button.Name.Equals("MarkerMode"))
                {
                    FixMode.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
                    EraseMode.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
                    MarkerMode.Appearance = Wpf.Ui.Common.ControlAppearance.Primary;
                    UndoMode.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
                    RedoMode.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
                    RevertMode.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
                    _editMode = EditMode.Marker;
                }
                // UndoボタンをおしたらRedoボタンが使用可能になる
                else if (button.Name.Equals("UndoMode"))
                {
                    // Undo and redo form a single-level toggle. Undo saves the current image as
                    // "_redo" and then copies "_undo" over it. The flags flip even when "_undo" is
                    // missing, in which case the image and view stay as they were.
                    _viewModel.UndoEnable = false;
                    _viewModel.RedoEnable = true;

                    // 編集済みの投影画像(レンズシフト補正)を保存
                    string ImageTarget = ProjectManager.GetInstance().GetFmpSpace(fmpOutputObject) + _ebAdjustData.ImagePath;
                    if (File.Exists(ImageTarget))
                    {
                        File.Copy(ImageTarget, ImageTarget + "_redo", true);
                    }
                    // baseの投影画像(レンズシフト)を書き戻して表示
                    if (File.Exists(ImageTarget + "_undo"))
                    {
                        File.Copy(ImageTarget + "_undo", ImageTarget, true);
                        _backgroundImage.Source = GetImage(ImageTarget);
                        // After the file is restored, it is reloaded into the view and handed to
                        // UploadData, so the view and the view model follow the same file.
                        _viewModel.UploadData(ProjectManager.GetInstance().GetFmpSpace(fmpOutputObject) + _ebAdjustData.ImagePath);
                    }
                }
                // RedoボタンをおしたらUndoボタンが使用可能になる
                else if (button.Name.Equals("RedoMode"))
                {
                    // Redo mirrors Undo. The current image becomes "_undo" and "_redo" is copied
                    // back, so a later Undo returns to the image that was shown before this Redo.
                    _viewModel.UndoEnable = true;
                    _viewModel.RedoEnable = false;

                    // 編集前の投影画像(レンズシフト補正)を保存
                    string ImageTarget = ProjectManager.GetInstance().GetFmpSpace(fmpOutputObject) + _ebAdjustData.ImagePath;
                    if (File.Exists(ImageTarget))
                    {
                        File.Copy(ImageTarget, ImageTarget + "_undo", true);
                    }
                    // Redo用画像が保存済みの場合、投影画像(レンズシフト)を書き戻して表示
                    if (File.Exists(ImageTarget + "_redo"))
                    {
                        File.Copy(ImageTarget + "_redo", ImageTarget, true);
                        _backgroundImage.Source = GetImage(ImageTarget);
                        _viewModel.UploadData(ProjectManager.GetInstance().GetFmpSpace(fmpOutputObject) + _ebAdjustData.ImagePath);
                    }
                }
                // リバートボタンを押したら編集前の投影画像(レンズシフト補正)を表示、RedoボタンUndoボタンが使用不可になる
                else if (button.Name.Equals("RevertMode"))
                {
                    // Revert copies the Init.png snapshot made by ChangeModeShow over the working
                    // image. It leaves the "_undo" and "_redo" files in place but disables both
                    // buttons, even if no snapshot exists.
                    string ImageTarget = ProjectManager.GetInstance().GetFmpSpace(fmpOutputObject) + _ebAdjustData.ImagePath;
                    string origine = ProjectManager.GetInstance().GetFmpSpace(fmpOutputObject) + "Init.png";
                    if (File.Exists(origine))
                    {
                        File.Copy(origine, ImageTarget, true);
                        _backgroundImage.Source = GetImage(ImageTarget);
                        _viewModel.UploadData(ProjectManager.GetInstance().GetFmpSpace(fmpOutputObject) + _ebAdjustData.ImagePath);
                    }
                    // UNDO/REDOのリセット
                    _viewModel.UndoEnable = false;
                    _viewModel.RedoEnable = false;
                }
            }
        }
    }
}
