/*
 * Drives a floating window whose canvas shows cross cursors in either a camera layout (Coordinate
 * 0) or a screen layout (Coordinate 1), and pushes guide cursors and frames out to devices through
 * FmpController calls and FmpCursorTaskProcessor. Keyboard input scrolls, zooms, moves the
 * selected cursors or collects typed digits; a background polling loop turns those digits into a
 * cursor selection once typing pauses. On key up, moved cursors are written back to the view model
 * as fractions of the canvas size, and in screen layout the guides are re-sent at once. Drag
 * selection with the mouse fills _curSelectedCursors and _curSelectedCursorIds, which keyboard
 * moves and ShowGuide then read. Page_Loaded starts the polling loop and the page-change
 * subscription, and Page_Unloaded cancels both.
 */
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;

using GarvoLio.Data;
using Microsoft.Extensions.Primitives;

using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.Contents;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using Point = System.Windows.Point;
using Image = System.Windows.Controls.Image;
using Window = System.Windows.Window;

namespace LorviZa.Views.Windows
{
    /// <summary>
    /// SimFmpContentsCursorFloatingWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SimFmpContentsCursorFloatingWindow : Window
    {
        /// <summary>
        /// Keeps the background image bci sized to the sketchpad whenever it is shown. In camera
        /// layout it also rebuilds the whole canvas, because drawn cursors and lines depend on the
        /// sketchpad size.
        /// </summary>
        private void Sketchpad_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (bci.Visibility == Visibility.Visible)
            {
                bci.Width = Sketchpad.ActualWidth;
                bci.Height = Sketchpad.ActualHeight;
            }

            // A negative Coordinate stops after the resize, and screen layout (1) skips the redraw
            // below.
            if (_viewModel.Coordinate < 0)
            {
                return;
            }

            if (_viewModel.Coordinate == 0)
            {
                // Clearing removes every child, so bci and the selection rectangle must be added
                // back first. Later children draw on top, which puts the cursors and lines from
                // drawCursor and drawLine above the image.
                Sketchpad.Children.Clear();
                Sketchpad.Children.Add(bci);
                Sketchpad.Children.Add(selectArea_Camera);
                drawCursor();
                drawLine();

            }
        }

        /// <summary>
        /// With Shift held, arrows scroll the main scroll viewer by one line and Shift+Tab calls
        /// SelectNextorLastCursor(false); plain Tab calls it with true. Plus and minus change the
        /// zoom, digit keys feed the typed cursor number, and the remaining path moves the selected
        /// cursors.
        /// </summary>
        private void m_Canvas_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Shift))
            {
                if (e.Key == Key.Left)
                {
                    // Makes WPF re-query command CanExecute states. Clearing _IskeyboradMove means
                    // the following KeyUp will not write positions back, since the scroll moved no
                    // cursor.
                    CommandManager.InvalidateRequerySuggested();
                    _IskeyboradMove = false;
                    mainsv.LineLeft();

                    e.Handled = true;
                    return;
                }
                else if (e.Key == Key.Right)
                {
                    CommandManager.InvalidateRequerySuggested();
                    _IskeyboradMove = false;
                    mainsv.LineRight();

                    e.Handled = true;
                    return;
                }
                else if (e.Key == Key.Up)
                {
                    CommandManager.InvalidateRequerySuggested();
                    _IskeyboradMove = false;
                    mainsv.LineUp();

                    e.Handled = true;
                    return;
                }
                else if (e.Key == Key.Down)
                {
                    CommandManager.InvalidateRequerySuggested();
                    _IskeyboradMove = false;
                    mainsv.LineDown();
                    e.Handled = true;
                    return;
                }

                else if (e.Key == Key.Tab)
                {
                    SelectNextorLastCursor(false);
                    e.Handled = true;
                    return;
                }


            }
            else if (e.Key == Key.Tab)
            {
                SelectNextorLastCursor(true);
                e.Handled = true;
                return;
            }

            //+キーまたは=キーが押されて
            if (e.KeyStates == Keyboard.GetKeyStates(Key.Add) || e.KeyStates == Keyboard.GetKeyStates(Key.OemPlus))
            {
                // gridZoomOut_Click raises Scale by 0.01 up to 1. Its sender and event args are
                // unused, so throwaway objects are passed.
                gridZoomOut_Click(new object(), new RoutedEventArgs());
                _IskeyboradMove = false;
                e.Handled = true;
                return;
            }
            //-キーまたはキーパッド-キーが押されて
            if (e.KeyStates == Keyboard.GetKeyStates(Key.OemMinus) || e.KeyStates == Keyboard.GetKeyStates(Key.Subtract))
            {
                // gridZoomIn_Click lowers Scale by 0.01 down to 0.1.
                gridZoomIn_Click(new object(), new RoutedEventArgs());
                _IskeyboradMove = false;
                e.Handled = true;
                return;
            }

            if ((e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
            {
                // Digits do not move cursors. They are buffered, and KeyboardTask parses them
                // after a typing pause.
                _IskeyboradMove = false;
                // キーコードを文字列に変換
                KeyConverter converter = new KeyConverter();
                string? str = converter.ConvertToString(e.Key);
                if (str != null)
                {

                    // Numpad keys convert to names such as "NumPad7", so removing the prefix
                    // leaves "7" to append.
                    if (str.Contains("NumPad"))
                    {
                        str = str.Replace("NumPad", "");
                    }

                    // The timestamp lets KeyboardTask detect the pause. For example, pressing 1
                    // then 2 within _maxGaptime gives "12", which later selects id 11.
                    _lastInputTime = DateTime.Now;
                    _lastInputValue += str;
                }
                else
                {
                    // A key that converts to null adds nothing to the buffer. The condition is
                    // logged through a thrown and caught exception, and the key is still marked
                    // handled.
                    try
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("key is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                }


                e.Handled = true;
                return;
            }

            // d is the step passed to JudgeKeyBoardMoveInterval: 8 by default, 64 with Alt and 1
            // with Ctrl. Ctrl is checked last, so Ctrl+Alt gives 1.
            double d = 8;
            double xOffset = 0;
            double yOffset = 0;

            // カーソル移動
            if (e.KeyStates == Keyboard.GetKeyStates(Key.Left))
            {
                xOffset = -1;
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Up))
            {
                yOffset = -1;
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Right))
            {
                xOffset = 1;
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Down))
            {
                yOffset = 1;
            }

            if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Alt))
            {
                d = 64;
            }
            if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Control))
            {
                d = 1;
            }
            // For each selected cursor, its centre (left/top plus half its size) is passed to
            // JudgeKeyBoardMoveInterval once per axis, and the resulting interval is scaled by the
            // direction sign. Setting _IskeyboradMove makes KeyUp store the new positions.
            foreach (var cursor in _curSelectedCursors)
            {
                this._IskeyboradMove = true;
                var x = Canvas.GetLeft(cursor);
                var y = Canvas.GetTop(cursor);
                var xPoint = x + cursor.ActualWidth / 2;
                var yPoint = y + cursor.ActualHeight / 2;

                var xMove = JudgeKeyBoardMoveInterval(d, xPoint, yPoint, true);
                var yMove = JudgeKeyBoardMoveInterval(d, xPoint, yPoint, false);

                MoveCursor(cursor, xOffset * xMove, yOffset * yMove);

                sendCursorInfoTimer.Start();

            }

            if (_curSelectedCursors.Count > 0)
            {
                if (xOffset != 0 || yOffset != 0)
                {
                    sendCursorInfoTimer.Start();
                }

            }

            // Every key that reaches this point is marked handled, including non-arrow keys that
            // moved nothing.
            e.Handled = true;
        }


        /// <summary>
        /// Runs only after a keyboard move. It stores each selected cursor's centre as a fraction
        /// of the canvas size, for example left 90, width 20 and canvas width 400 give (90 + 10) /
        /// 400 = 0.25.
        /// </summary>
        private void m_Canvas_KeyUp(object sender, KeyEventArgs e)
        {
            if (this._IskeyboradMove)
            {
                foreach (var cursor in _curSelectedCursors)
                {
                    var idx = cursor.CusorId;
                    // The id is checked against the collection size, but the entry is then looked
                    // up by CursorID, not by index. First throws if no entry has that CursorID.
                    if (idx >= 0 && idx < this._viewModel.CursorCollenction.Count)
                    {
                        var obj = this._viewModel.CursorCollenction.First(o => o.CursorID == idx);
                        // Camera layout measures against Sketchpad and writes CursorPos. Screen
                        // layout measures against ScreenLayoutCanvas and writes ScreenCursorPos.
                        if (_viewModel.Coordinate == 0)
                        {
                            var x = Canvas.GetLeft(cursor);
                            var y = Canvas.GetTop(cursor);
                            var xPercent = (x + cursor.ActualWidth / 2) / Sketchpad.ActualWidth;
                            var yPercent = (y + cursor.ActualHeight / 2) / Sketchpad.ActualHeight;
                            obj.CursorPos = new IIAPoint { X = xPercent, Y = yPercent };
                        }
                        else
                        {
                            var x = Canvas.GetLeft(cursor);
                            var y = Canvas.GetTop(cursor);
                            var xPercent = (x + cursor.ActualWidth / 2) / ScreenLayoutCanvas.ActualWidth;
                            var yPercent = (y + cursor.ActualHeight / 2) / ScreenLayoutCanvas.ActualHeight;
                            obj.ScreenCursorPos = new IIAPoint { X = xPercent, Y = yPercent };
                        }
                    }

                }

                // In screen layout, the send timer is stopped and the guides are pushed
                // immediately, using the object's stored ShowGuideType.
                if (_viewModel.Coordinate == 1)
                {
                    var obj = (ContentsOutlineSimObject)MasterDataManager.Default.GetObject(_objectId)!;
                    sendCursorInfoTimer.Stop();
                    ShowGuide(obj.ShowGuideType);
                }
                this._IskeyboradMove = false;

            }

        }

        /// <summary>
        /// ズーム用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gridZoomIn_Click(object sender, RoutedEventArgs e)
        {
            // Steps the zoom down by 0.01 with a floor of 0.1. For example, 0.105 fails the 0.11
            // test and snaps to 0.1 rather than going to 0.095.
            if (_viewModel.Scale >= 0.11)
            {
                _viewModel.Scale -= 0.01;
            }
            else
            {
                _viewModel.Scale = 0.1;
            }

            // The new scale is copied to the project setting for the active layout, so camera and
            // screen layouts each keep their own zoom.
            if (_viewModel.Coordinate == 0)
            {
                //カメラレイアウト
                ProjectManager.GetInstance().CameraUIInfo.Scale = _viewModel.Scale;
            }
            else
            {
                //スクリーンレイアウト
                ProjectManager.GetInstance().ScreenScale = _viewModel.Scale;

            }
        }

        private void gridZoomOut_Click(object sender, RoutedEventArgs e)
        {
            // Steps the zoom up by 0.01 inside [0.1, 1]. A value below 0.1 snaps to 0.1, and a
            // value of 0.99 or more snaps to 1, for example 0.995 becomes 1 instead of 1.005.
            if (_viewModel.Scale < 0.1)
            {
                _viewModel.Scale = 0.1;
            }
            else if (_viewModel.Scale >= 0.99)
            {
                _viewModel.Scale = 1;
            }
            else
            {
                _viewModel.Scale += 0.01;
            }


            // Same per-layout copy as in gridZoomIn_Click.
            if (_viewModel.Coordinate == 0)
            {
                //カメラレイアウト
                ProjectManager.GetInstance().CameraUIInfo.Scale = _viewModel.Scale;
            }
            else
            {

                //スクリーンレイアウト
                ProjectManager.GetInstance().ScreenScale = _viewModel.Scale;

            }
        }

        private void ScreenLayout_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }


        public void ShowSingleCursor()
        {
            IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();
            valueSet.valueIdx = 0;
            return;
        }




        /// <summary>
        /// シミュレータ用;コーナー調整の色合わせ
        /// </summary>
        /// <param name="type">0:表示、1:非表示</param>
        public void ShowGuide(int type)
        {
            // Only type 2 returns early; every other value builds and sends cursors. gridNum is
            // the fixed length of every per-output cursor array. showCursorType picks the id group
            // from the first selected id: under 100 is group 1, 100 to 199 is group 2, and 200 or
            // more is group 3. With nothing selected, group 1 is used.
            uint gridNum = 100;
            int showCursorType = 1;
            if (contents != null)
            {
                if (type == 2)
                {
                    return;
                }
                if (_curSelectedCursors.Count > 0)
                {
                    if (_curSelectedCursorIds[0] >= 200)
                    {
                        showCursorType = 3;
                    }
                    else if (_curSelectedCursorIds[0] < 100)
                    {
                        showCursorType = 1;
                    }
                    else
                    {
                        showCursorType = 2;
                    }

                }

                // First pass, for every output of every layout: scan the VerGridNum by HorGridNum
                // grid and keep cursors that GetCrossCursorInfo returns with 0 and that fall in
                // the group's id range. A cursor must also map through GetProjectId to this
                // output's fmpId. With group 2, only ids 100 to 199 can qualify.
                Dictionary<string, List<CrossCursorInfo>> cursorInfoForDevice = new Dictionary<string, List<CrossCursorInfo>>();
                foreach (PjLayout pjLayout in contents.PjLayoutInfo.PjLayoutList)
                {
                    foreach (string outputId in pjLayout.DevicseID)
                    {
                        int fmpId = 0;
                        MasterDataManager.Default.SimGetPJLayoutByFmpOutputId(outputId, out fmpId);
                        for (int i = 0; i < _viewModel.VerGridNum; i++)
                        {
                            for (int j = 0; j < _viewModel.HorGridNum; j++)
                            {
                                CrossCursorInfo cursorInfo = new CrossCursorInfo();
                                Point pointScreen = new Point();
                                if (GetCrossCursorInfo(i, j, ref cursorInfo) == 0 &&
                                    cursorInfo.CursorID >= ((showCursorType - 1) * 100) && cursorInfo.CursorID < showCursorType * 100)
                                {
                                    if (GetProjectId(cursorInfo.ScreenCursorPos.X, cursorInfo.ScreenCursorPos.Y, ref pointScreen, false) == fmpId)
                                    {
                                        if (cursorInfoForDevice.ContainsKey(outputId))
                                        {
                                            cursorInfoForDevice[outputId].Add(cursorInfo);
                                        }
                                        else
                                        {
                                            cursorInfoForDevice[outputId] = new List<CrossCursorInfo>();
                                            cursorInfoForDevice[outputId].Add(cursorInfo);
                                        }
                                    }
                                }
                            }
                        }

                    }
                }

                // Second pass builds an all-off 100-entry array for every output. Outputs that end
                // up with no cursors are sent this array, which turns their old cursors off.
                List<OutputCursorInfo> cursorsToBeRest = new List<OutputCursorInfo>();
                foreach (var pjLayout in contents.PjLayoutInfo.PjLayoutList)
                {
                    foreach (var outputId in pjLayout.DevicseID)
                    {
                        FmpController deviceController = BaseController.GetFmpControllerByOutput(outputId);
                        int outputIndex = BaseController.GetFmpOutputIndex(outputId);
                        IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();
                        valueSet.valueIdx = 0;
                        IIACameraLinkCursor[] cursors = new IIACameraLinkCursor[gridNum];
                        for (int i = 0; i < gridNum; i++)
                        {
                            cursors[i].isOnOff = 0;
                            cursors[i].gridNo = (byte)i;
                        }
                        OutputCursorInfo outputCursorInfo = new OutputCursorInfo();
                        outputCursorInfo.deviceController = deviceController;
                        outputCursorInfo.outputIndex = outputIndex;
                        outputCursorInfo.valueSet = valueSet;
                        outputCursorInfo.cursors = cursors;
                        outputCursorInfo.num = gridNum;
                        cursorsToBeRest.Add(outputCursorInfo);
                    }
                }
                // Third pass fills one array per output that has cursors. Slot k is CursorID %
                // 100, and gridNo is (k + 1) % 100. For example, id 137 goes to slot 37 with
                // gridNo 38, and id 199 goes to slot 99 with gridNo 0.
                foreach (KeyValuePair<string, List<CrossCursorInfo>> itemPair in cursorInfoForDevice)
                {
                    FmpController deviceController = BaseController.GetFmpControllerByOutput(itemPair.Key);
                    var obj = MasterDataManager.Default.GetObject(itemPair.Key);
                    {
                        IIACameraLinkCursor[] cursors = new IIACameraLinkCursor[gridNum];
                        for (int i = 0; i < gridNum; i++)
                        {
                            cursors[i].isOnOff = 0;
                            cursors[i].gridNo = (byte)(i + 1);
                        }
                        for (int j = 0; j < itemPair.Value.Count; j++)
                        {
                            int k = itemPair.Value[j].CursorID % 100;
                            cursors[k].isOnOff = 1;
                            cursors[k].gridNo = (byte)((k + 1) % 100);
                            Point cursorPoint = new Point();
                            // The screen position is resolved to a projector and point by
                            // GetProjectId, then converted to projector coordinates. The UInt32
                            // casts drop any fraction.
                            int projectId = (GetProjectId(itemPair.Value[j].ScreenCursorPos.X, itemPair.Value[j].ScreenCursorPos.Y, ref cursorPoint, true));
                            IIAPoint pj = RotationScreenConvertToPjPosition(new IIAPoint() {X = cursorPoint.X, Y = cursorPoint.Y }, projectId);
                            
                            cursors[k].positionX = (UInt32)pj.X;
                            cursors[k].positionY = (UInt32)pj.Y;
                            // Colours by group: group 1 is yellow (255, 255, 0), group 2 cyan (0,
                            // 255, 255) and group 3 magenta (255, 0, 255). Selected cursors are
                            // then overridden to white.
                            if (showCursorType == 1)
                            {
                                cursors[k].colorR = 255;
                                cursors[k].colorG = 255;
                                cursors[k].colorB = 0;
                            }
                            else if (showCursorType == 2)
                            {
                                cursors[k].colorR = 0;
                                cursors[k].colorG = 255;
                                cursors[k].colorB = 255;
                            }
                            else
                            {
                                cursors[k].colorR = 255;
                                cursors[k].colorG = 0;
                                cursors[k].colorB = 255;
                            }
                            if (this._curSelectedCursorIds.Contains(itemPair.Value[j].CursorID))
                            {
                                cursors[k].colorR = 255;
                                cursors[k].colorG = 255;
                                cursors[k].colorB = 255;
                            }
                        }

                        int outputIndex = BaseController.GetFmpOutputIndex(itemPair.Key);
                        IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();
                        valueSet.valueIdx = 0;

                        OutputCursorInfo outputCursorInfo = new OutputCursorInfo();
                        outputCursorInfo.deviceController = deviceController;
                        outputCursorInfo.outputIndex = outputIndex;
                        outputCursorInfo.valueSet = valueSet;
                        outputCursorInfo.cursors = cursors;
                        outputCursorInfo.num = gridNum;
                        // Swaps in the filled array for the baseline entry with the same output
                        // index and controller. The list handed to the processor then holds
                        // exactly one entry per output.
                        for (int i = 0; i < cursorsToBeRest.Count; i++)
                        {
                            if (cursorsToBeRest[i].outputIndex == outputCursorInfo.outputIndex && 
                                cursorsToBeRest[i].deviceController == outputCursorInfo.deviceController)
                            {
                                cursorsToBeRest[i] = outputCursorInfo;
                                break;
                            }
                        }
                    }
                }
                // All outputs are queued in one call rather than being sent to each controller
                // directly.
                FmpCursorTaskProcessor.EnqueueData(cursorsToBeRest);
            }
        }

        /// <summary>
        /// コーナー調整の色合わせ
        /// </summary>
        /// <param name="type">0:表示、1:非表示</param>
        public void ShowGuideLine(int type)
        {
            // Sets the outer-frame value on every output: valueIdx 1 for type 0, otherwise 0. Type
            // 2 also clears all cursors afterwards.
            if (contents != null)
            {
                foreach (PjLayout pjLayout in contents.PjLayoutInfo.PjLayoutList)
                {
                    foreach (string outputId in pjLayout.DevicseID)
                    {
                        {
                            FmpController deviceController = BaseController.GetFmpControllerByOutput(outputId);
                            int outputIndex = BaseController.GetFmpOutputIndex(outputId);
                            IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();
                            if (type == 0)
                            {
                                valueSet.valueIdx = 1;
                            }
                            else
                            {
                                valueSet.valueIdx = 0;
                            }

                            deviceController.SetPanelOuterFrameCameraLink(outputIndex, valueSet);
                        }
                    }
                }
                if (type == 2)
                {
                    ClearCursorOfFmp();
                }
            }
        }

        private void ClearCursorOfFmp()
        {
            if (contents != null)
            {
                // Unlike ShowGuide, this sends the all-off 100-entry array straight to each
                // controller, then clears whatever the processor holds.
                uint gridNum = 100;
                foreach (PjLayout pjLayout in contents.PjLayoutInfo.PjLayoutList)
                {
                    foreach (string outputId in pjLayout.DevicseID)
                    {
                        {
                            FmpController deviceController = BaseController.GetFmpControllerByOutput(outputId);
                            int outputIndex = BaseController.GetFmpOutputIndex(outputId);
                            IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();
                            valueSet.valueIdx = 0;
                            IIACameraLinkCursor[] cursors = new IIACameraLinkCursor[gridNum];
                            for (int i = 0; i < gridNum; i++)
                            {
                                cursors[i].isOnOff = 0;
                                cursors[i].gridNo = (byte)i;
                            }
                            deviceController.SetDispCursorCameraLink(outputIndex, valueSet, cursors, gridNum);
                        }
                    }
                }
                FmpCursorTaskProcessor.ClearAllCursor();
            }
        }

        private void HideFirstEnterCanvas()
        {
            Sketchpad.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// ページ変更に非アクティブになったときの実行
        /// </summary>
        /// <param name="strFlag"></param>
        private void selectPageChgAct(string strFlag)
        {
            // The message carries "True" or "False"; bool.Parse throws on any other string. Active
            // re-sends frames and then cursors from the stored ShowGuideType, while inactive turns
            // frames off and clears cursors through ShowGuideLine(2). Both run inside the progress
            // dialog.
            ProgressBarWindow.ShowDialog(null, () =>
            {
                // アクティブ
                if (bool.Parse(strFlag))
                {
                    ContentsOutlineSimObject obj = (ContentsOutlineSimObject)MasterDataManager.Default.GetObject(_objectId)!;

                    ShowGuideLine(obj.ShowGuideType);
                    ShowGuide(obj.ShowGuideType);
                }
                // 非アクティブ
                else
                {
                    ShowGuideLine(2);
                }


            });
        }



        /// <summary>
        /// Runs on a background thread until cancellation, polling every 100 ms. Once more than
        /// _maxGaptime ms have passed since the last digit and the buffer is not empty, the number
        /// is parsed and selection runs on the UI thread.
        /// </summary>
        private void KeyboardTask()
        {
            while (!cancelTokenSource.IsCancellationRequested)
            {
                if (_lastInputTime != System.DateTime.MinValue)
                {
                    if ((DateTime.Now - _lastInputTime).TotalMilliseconds > _maxGaptime && !string.IsNullOrEmpty(_lastInputValue))
                    {
                        try
                        {
                            // Typed numbers are one-based, so typing 3 selects id 2. A parse
                            // failure, such as too many digits for an int, is ignored. The buffer
                            // is emptied either way, so each pause fires at most once.
                            int selectindex = int.Parse(_lastInputValue);
                            this.Dispatcher.BeginInvoke(() =>
                            {
                                SelectCursorById(selectindex - 1);
                            });

                        }
                        catch (Exception)
                        {

                        }
                        _lastInputValue = String.Empty;
                    }

                }

                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Registering here and unregistering in Page_Unloaded keeps one subscription per load.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // ページ変更に非アクティブになったときの登録処理
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.SelectPageChangeAction, (o, m) => selectPageChgAct(m));

            // A fresh token source each load lets a reloaded page start a new polling loop. The
            // loop itself stops by checking the token.
            cancelTokenSource = new CancellationTokenSource();
            Task.Factory.StartNew(KeyboardTask, cancelTokenSource.Token);
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {

            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.SelectPageChangeAction);

            // Cancelling ends KeyboardTask within one 100 ms sleep. The cursor processor is
            // stopped as well.
            cancelTokenSource.Cancel();
            FmpCursorTaskProcessor.StopProcessing();
        }
        private void UpdateCursorSelect()
        {
            _curSelectedCursors.Clear();
            this._curSelectedCursorIds.Clear();
        }

        private void Grid_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // With Shift held, the wheel scrolls horizontally. Delta is divided as an int, so one
            // notch of 120 gives 24 pixels. A positive delta moves left, because it is subtracted
            // from the offset.
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                double offset = e.Delta / 5;
                offset = mainsv.HorizontalOffset - offset;
                mainsv.ScrollToHorizontalOffset(offset);
                mainsv.ScrollToVerticalOffset(mainsv.VerticalOffset);
            }
        }

        private void gridCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // ドラグ選択
            if (_cursorActMode != CursorActionMode.CursorActionMode_NONE)
            {
                return;
            }

            _cursorActMode = CursorActionMode.CursorActionMode_MultiSelect;

            Point point = e.GetPosition((UIElement)sender);

            Grid_MouseLeftButtonDown(point);

            ((UIElement)sender).CaptureMouse();
        }



        private void Grid_MouseLeftButtonDown( Point endPoint)
        {
            // Both selection rectangles collapse to zero size at the press point, so MouseMove
            // grows them from there.
            mouseDownPoint = endPoint;

            selectArea_Projector.SetValue(Canvas.LeftProperty, mouseDownPoint.X);
            selectArea_Projector.SetValue(Canvas.TopProperty, mouseDownPoint.Y);
            selectArea_Projector.Width = 0;
            selectArea_Projector.Height = 0;

            selectArea_Camera.SetValue(Canvas.LeftProperty, mouseDownPoint.X);
            selectArea_Camera.SetValue(Canvas.TopProperty, mouseDownPoint.Y);
            selectArea_Camera.Width = 0;
            selectArea_Camera.Height = 0;


        }

        private void gridCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            // ドラグ選択の処理
            if (_cursorActMode != CursorActionMode.CursorActionMode_MultiSelect)
            {
                return;
            }

            List<CrossCursorUserControl> selectedCursors = new List<CrossCursorUserControl>();
            List<int> cursorids = new List<int>();
            Point endPoint = e.GetPosition((UIElement)sender);

            // Drag sizes are truncated to int. The rectangle is normalised to start at the smaller
            // corner, for example press (100, 50) and pointer (60, 80) give left 60, top 50 and
            // size 40 by 30.
            int width = (int)(endPoint.X - mouseDownPoint.X);
            int height = (int)(endPoint.Y - mouseDownPoint.Y);

            double x_line_start = 0;
            double y_line_start = 0;

            if (width > 0) { x_line_start = mouseDownPoint.X; }
            else { x_line_start = endPoint.X; }
            selectArea_Projector.SetValue(Canvas.LeftProperty, x_line_start);
            selectArea_Camera.SetValue(Canvas.LeftProperty, x_line_start);

            if (height > 0) { y_line_start = mouseDownPoint.Y; }
            else { y_line_start = endPoint.Y; }
            selectArea_Projector.SetValue(Canvas.TopProperty, y_line_start);
            selectArea_Camera.SetValue(Canvas.TopProperty, y_line_start);

            selectArea_Projector.Width = Math.Abs(width);
            selectArea_Projector.Height = Math.Abs(height);

            selectArea_Camera.Width = Math.Abs(width);
            selectArea_Camera.Height = Math.Abs(height);

            Rect rect = new Rect(x_line_start, y_line_start, Math.Abs(width), Math.Abs(height));
            // Each cursor is hit-tested at its left/top plus 1.5 times cursorSize. For example,
            // Scale 0.5 gives cursorSize 34 and an offset of 51.
            double cursorSize = 17 / _viewModel.Scale;



            if (_viewModel.Coordinate == 0)
            {
                List<CrossCursorUserControl> cuclist = new List<CrossCursorUserControl>();
                foreach (CrossCursorUserControl cucc in _cameraLayoutCursorList)
                {
                    double left = Canvas.GetLeft(cucc) + cursorSize * 3 / 2;
                    double top = Canvas.GetTop(cucc) + cursorSize * 3 / 2;
                    bool contain = rect.Contains(new Point(left, top));
                    if (contain)
                    {
                        cuclist.Add(cucc);
                        selectedCursors.Add(cucc);
                        cursorids.Add(cucc.CusorId);
                    }

                }

                // Recolouring happens only when something is hit: hits turn red in camera layout,
                // others turn gold, and all text sizes follow 17 / Scale.
                if (cuclist.Count > 0)
                {
                    foreach (CrossCursorUserControl cucc in _cameraLayoutCursorList)
                    {
                        if (cuclist.Contains(cucc))
                        {
                            cucc.CursorColor = Brushes.Red;
                            cucc.FontSize = (double)(17 / _viewModel.Scale);
                            cucc.Foreground = Brushes.Red;
                        }
                        else
                        {
                            cucc.CursorColor = Brushes.Gold;
                            cucc.FontSize = (double)(17 / _viewModel.Scale);
                            cucc.Foreground = Brushes.Gold;
                        }

                    }
                }

            }
            else
            {
                List<CrossCursorUserControl> cuclist = new List<CrossCursorUserControl>();
                foreach (CrossCursorUserControl cucc in _screenLayoutCursorList)
                {
                    double left = Canvas.GetLeft(cucc) + cursorSize * 3 / 2;
                    double top = Canvas.GetTop(cucc) + cursorSize * 3 / 2;
                    bool contain = rect.Contains(new Point(left, top));
                    if (contain)
                    {
                        cuclist.Add(cucc);
                        selectedCursors.Add(cucc);
                        cursorids.Add(cucc.CusorId);

                    }

                }

                // Screen layout marks hits white instead of red.
                if (cuclist.Count > 0)
                {
                    foreach (CrossCursorUserControl cucc in _screenLayoutCursorList)
                    {
                        if (cuclist.Contains(cucc))
                        {
                            cucc.CursorColor = Brushes.White;
                            cucc.FontSize = (double)(17 / _viewModel.Scale);
                            cucc.Foreground = Brushes.White;
                        }
                        else
                        {
                            cucc.CursorColor = Brushes.Gold;
                            cucc.FontSize = (double)(17 / _viewModel.Scale);
                            cucc.Foreground = Brushes.Gold;
                        }

                    }
                }

            }

            // The selection is replaced only when the drag covers at least one cursor, so a drag
            // over empty space keeps the previous selection.
            if (selectedCursors.Count > 0)
            {
                _curSelectedCursors.Clear();
                _curSelectedCursorIds.Clear();


                _curSelectedCursors = selectedCursors;
                _curSelectedCursorIds = cursorids;
            }


        }


    }
}
