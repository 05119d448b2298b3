using control = LorviZa.Controls;
using System;
using System.Collections.Generic;
using LorviZa.Utilities;
using System.Windows;
using System.Windows.Controls;
using Wpf = Wpf.Ui.Controls;
using System.Windows.Media;
using GarvoLio.Data;
using System.Linq;
using log4net;
using GarvoLio;
using IIAController.Controller;
using LorviZa.Model;
using LorviZa.ViewModels;
using System.Windows.Input;
using LorviZa.ViewModels.Contents;
using LorviZa.Controller;
using System.Drawing;
using Font = System.Drawing.Font;
using Point = System.Windows.Point;
using Brushes = System.Windows.Media.Brushes;
using System.Windows.Documents;
using LorviZa.Views.Pages.Contents;

namespace LorviZa.Views.Windows
{
    public partial class SimFmpContentsCursorFloatingWindow : Window
    {
#if false // duplicate piece: the copy built is in SimFmpContentsCursorFloatingWindow.CalcCursor.cs
        enum CursorActionMode
        {
            CursorActionMode_NONE,
            CursorActionMode_Drage,
            CursorActionMode_PenLeftButton,
            CursorActionMode_PenMiddleButton,
            CursorActionMode_PenRightButton,
        }
#endif

        /// <summary>
        /// Converts a keyboard step in projector pixels into layout-canvas units for the projector
        /// whose sub-screen holds the point. The 100 subtracted from each coordinate is the canvas
        /// margin, so (positionX, positionY) must be in canvas space with that margin. For example,
        /// with _pjDefaultWidth 200 and a 1920-wide unrotated projector, a step of 10 becomes 10 ×
        /// 200 / 1920 ≈ 1.04.
        /// </summary>
        double JudgeKeyBoardMoveInterval(double movePixel, double positionX, double positionY, bool blnDirectionX)
        {
            //投射サブスクリーン上の位置からpj特定
            double transferSubspointX = positionX - 100;
            double transferSubspointY = positionY - 100;
            //サブスクが存在するpj特定
            if(_pjLayoutJsonData.pjInfoList != null)
            {
                // The hit test uses inclusive bounds, so a point on a shared edge belongs to
                // whichever projector comes first in pjInfoList. Horizontally a cell is one column
                // wide; vertically it covers rowSpan rows.
                foreach (var info in _pjLayoutJsonData.pjInfoList)
                {
                    var pjLocationInfo = _pjLocationInfos.FirstOrDefault(o => o.pj == info.pj);
                    //画面を跨ぐ必要は無いので最小単位の値でサブスク当たり判定を行う
                    if (pjLocationInfo != null && transferSubspointX >= pjLocationInfo.colIndex * _pjDefaultWidth && transferSubspointX <= (pjLocationInfo.colIndex + 1) * _pjDefaultWidth &&
                        transferSubspointY >= pjLocationInfo.rowIndex * _pjDefaultHeight && transferSubspointY <= (pjLocationInfo.rowIndex + pjLocationInfo.rowSpan) * _pjDefaultHeight)
                    {
                        //サブスクの解像度
                        var pjResolution = GetPjResolution(info.pj);
                        //投射サブスク上の長さに変換
                        if (blnDirectionX)
                        {
                            // At 0° or 180° the projector's width lies along the canvas X axis. At
                            // 90° or 270° the axes swap, so its height is used instead.
                            if (info.rotation == 0 || info.rotation == 180)
                            {
                                movePixel *= _pjDefaultWidth / pjResolution.Width;
                            }
                            else
                            {
                                movePixel *= _pjDefaultWidth / pjResolution.Height;
                            }
                        } else {
                            if (info.rotation == 0 || info.rotation == 180)
                            {
                                // A vertical step is scaled over the projector's full spanned
                                // height. With rowSpan 2, the same pixel step moves twice as far
                                // on the canvas as with rowSpan 1.
                                movePixel *= _pjDefaultHeight * pjLocationInfo.rowSpan / pjResolution.Height;
                            }
                            else
                            {
                                movePixel *= _pjDefaultHeight * pjLocationInfo.rowSpan / pjResolution.Width;
                            }
                        }
                        // Only the first matching projector scales the step; any later overlap is
                        // ignored.
                        break;
                    }
                }
            }
            // If no projector contains the point, or pjInfoList is null, the step comes back
            // unscaled in projector pixels.
            return movePixel;
        }

        /// <summary>
        /// Rebuilds the screen-layout cursors from cursor.json after the controller converts the
        /// coordinates. Returns the controller's code: 0 means success, and any other value shows
        /// an error dialog and leaves the existing cursors in place.
        /// </summary>
        public int drawConvertedScreenCursor()
        {
            // The geometry ini file is written before ChangeCursorCoordination runs, so the
            // controller reads the current settings.
            OutputGeoIniFile(0);
            string avwPath = ProjectManager.GetInstance().GetWorkspace();
            avwPath = avwPath + "\\" + _objectId;
            int ret = _autoGeoBlendController.ChangeCursorCoordination(_objectId, 3);
            if (ret == 0)
            {
                // Iterates backwards so that RemoveAt does not shift the indices still to be
                // visited. Only cross cursors are removed; other canvas children stay.
                for (int i = ScreenLayoutCanvas.Children.Count - 1; i >= 0; i--)
                {
                    if (ScreenLayoutCanvas.Children[i] is control.CrossCursorUserControl)
                    {
                        ScreenLayoutCanvas.Children.RemoveAt(i);
                    }
                }
                // The cursor list and the view-model collection are cleared together so that
                // cursor IDs keep lining up between them.
                _screenLayoutCursorList.Clear();
                // カーソル情報を取得
                _viewModel.CursorCollenction.Clear();
                var cursorInfoJsons = analyseCursorInfoJson(avwPath + "\\Cursor\\cursor.json");
                foreach (var cursorInfoJson in cursorInfoJsons)
                {
                    IIAPoint screenPoint = new IIAPoint();
                    ConvertPjPoint2Screen(cursorInfoJson.pj, new IIAPoint()
                    {
                        X = cursorInfoJson.cursor.X,
                        Y = cursorInfoJson.cursor.Y
                    }, ref screenPoint);
                    
                    // The cursor shrinks as the view zooms in so it keeps a constant on-screen
                    // size. With Scale 2, cursorsize is 8.5.
                    double cursorsize = 17 / _viewModel.Scale;
                    CrossCursorInfo crossCursorInfo = new CrossCursorInfo();
                    crossCursorInfo.CursorID = cursorInfoJson.cursor_index;
                    // The cursor index is laid out row-major on the grid. With HorGridNum 4, index
                    // 6 gives PosX 2 and PosY 1.
                    crossCursorInfo.PosX = cursorInfoJson.cursor_index % _viewModel.HorGridNum;
                    crossCursorInfo.PosY = cursorInfoJson.cursor_index / _viewModel.HorGridNum;
                    crossCursorInfo.ScreenCursorPos = screenPoint;
                    var crossCursor = createCrossCursor(cursorsize, crossCursorInfo);
                    crossCursor.MouseDown += ScreenCursor_MouseDown;
                    crossCursor.MouseMove += ScreenCursor_MouseMove;
                    crossCursor.MouseUp += ScreenCursor_MouseUp;

                    ScreenLayoutCanvas.Children.Add(crossCursor);
                    _screenLayoutCursorList.Add(crossCursor);

                    // Before the first layout pass ActualWidth is still 0, so the canvas size is
                    // rebuilt from the projector layout plus the 200 margin (100 on each side).
                    // This matches the denominators used in ConvertPjPoint2Screen.
                    if (ScreenLayoutGrid.ActualWidth == 0)
                    {
                        double canvasWidth = _pjDefaultWidth * _pjLayoutJsonData.max_horizontial + 200;
                        double canvasHeight = _pjDefaultHeight * _pjLayoutJsonData.max_vertical + 200;
                        // screenPoint is a 0–1 fraction of the canvas. Subtracting half of 3 ×
                        // cursorsize puts the centre of the control on the point.
                        Canvas.SetLeft(crossCursor, canvasWidth * screenPoint.X - cursorsize * 3 / 2);
                        Canvas.SetTop(crossCursor, canvasHeight * screenPoint.Y - cursorsize * 3 / 2);
                    }
                    else
                    {
                        Canvas.SetLeft(crossCursor, ScreenLayoutCanvas.ActualWidth * screenPoint.X - cursorsize * 3 / 2);
                        Canvas.SetTop(crossCursor, ScreenLayoutCanvas.ActualHeight * screenPoint.Y - cursorsize * 3 / 2);
                    }

                    _viewModel.CursorCollenction.Add(crossCursorInfo);
                }
            }
            else
            {
                // 処理失敗した場合

                switch (ret)
                {
                    case 2001:
                        // 2001	D_ReadGeoInfoErrorCode	幾何補正情報読込に失敗した
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadGeoInfoErrorCode, "");
                        break;

                    case 2002:
                        // 2002	D_ReadPointcsvErrorCode	Point.csv読込に失敗した
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadPointcsvErrorCode, "");
                        break;

                    // These codes and any unknown code show the generic "not completed" text
                    // rather than a coded error dialog.
                    case 2003:
                        MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Error, string.Empty, LanguageUtils.GetLanguageText("O_CA_M_NotComleted"));
                        break;
                    case 2004:
                        // 2004	D_GeoCorrectErrorCode	幾何補正処理に失敗した
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_GeoCorrectErrorCode, "");
                        break;

                    case 2005:
                        // 2005	D_CursorErrorCode	カーソル情報書き出しに失敗した
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CursorErrorCode, "");
                        break;

                    case 2006:
                        // 2006	D_OutOfAreaErrorCode	カーソルが投射エリアを外れた
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_OutOfAreaErrorCode, "");
                        break;

                    case 2101:
                        // 2101	D_ArgumentErrorCode	引数不正
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ArgumentErrorCode, "");
                        break;

                    case 2102:
                        MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Error, string.Empty, LanguageUtils.GetLanguageText("O_CA_M_NotComleted"));
                        break;

                    case 2103:
                        MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Error, string.Empty, LanguageUtils.GetLanguageText("O_CA_M_NotComleted"));
                        break;

                    case 2104:
                        // 2104	D_CursorTransformationErrorCode	カーソル移動処理に失敗した
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CursorTransformationErrorCode, "");
                        break;

                    case 2105:
                        // 2105	D_CursorOutOfAreaErrorCode	カーソルが投射エリアを外れた
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CursorOutOfAreaErrorCode, "");
                        break;

                    default:
                        MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Error, string.Empty, LanguageUtils.GetLanguageText("O_CA_M_NotComleted"));
                        break;
                }
            }
            return ret;
        }

        private void ConvertCameraPoint2Pj(List<IIAPoint> cameraPoints, ref List<CursorInfoJson> pjPoints)
        {
            // 仮処理
            pjPoints.Clear();
            pjPoints.Add(new CursorInfoJson()
            {
                pj = 0,
                cursor_index = 0,
                cursor = new PointF(0f, 0f)
            });
            pjPoints.Add(new CursorInfoJson()
            {
                pj = 1,
                cursor_index = 1,
                cursor = new PointF(1910f, 10f)
            });
            pjPoints.Add(new CursorInfoJson()
            {
                pj = 2,
                cursor_index = 2,
                cursor = new PointF(1910f, 1070f)
            });
            pjPoints.Add(new CursorInfoJson()
            {
                pj = 3,
                cursor_index = 3,
                cursor = new PointF(10f, 1070f)
            });
        }

        /// <summary>
        /// Maps a projector pixel to a 0–1 fraction of the screen-layout canvas, including its 100
        /// margin on each side. If the projector is not in _pjLocationInfos, the error is logged
        /// and screenPoint is left exactly as the caller passed it.
        /// </summary>
        private void ConvertPjPoint2Screen(int pjId, IIAPoint pjPoint, ref IIAPoint screenPoint)
        {
            var pjInfo = _pjLocationInfos.FirstOrDefault(o => o.pj == pjId);
            try
            {
                if (pjInfo == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("pjInfo is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex, null);
                return;
            }

            //サブスクのデフォルト投射領域サイズ
            double bouderWidth = _pjDefaultWidth * _pjLayoutJsonData.max_horizontial + 200;
            double bouderHeight = _pjDefaultHeight * _pjLayoutJsonData.max_vertical + 200;

            //回転サブス位置をサブスクリーン上の位置に変換
            IIAPoint pjPosInScreen = RotationPjPositionConvertToScreen(pjPoint, pjId);

            //2次元配列の位置はone base
            screenPoint.X = (pjInfo.colIndex * _pjDefaultWidth + pjPosInScreen.X + 100) / bouderWidth;

            // Both offset by whole rows of _pjDefaultHeight from the starting row; a spanned
            // projector stretches its Y over its rowSpan rows.
            if(pjInfo.rowSpan != 1)
            {
                screenPoint.Y = (pjInfo.rowIndex * _pjDefaultHeight + pjInfo.rowSpan * pjPosInScreen.Y + 100) / bouderHeight;
            }
            else
            {
                screenPoint.Y = (pjInfo.rowIndex * _pjDefaultHeight + pjPosInScreen.Y + 100) / bouderHeight;
            }

        }

        // 画面⇒pj⇒カメラ
        private void ConvertScreenPoint2Pj(IIAPoint screenPoint, ref int pjId, ref IIAPoint pjPoint)
        {
        }

        // 画⇒カメラ
        private void ConvertScreenToCamera(IIAPoint screenPoint, ref IIAPoint pjPoint)
        {
            // 仮処理
        }

        /// <summary>
        /// Counts how many empty rows lie directly above and below row vIdx before reaching a row
        /// that some entry in list occupies. When an occupied row is found above, upOffset is set
        /// to 0. When no occupied row exists above, upOffset becomes vIdx. Below, the count stops
        /// at vMax, so with nothing below, lowOffset is vMax − vIdx − 1.
        /// </summary>
        private void getRowSpan(List<PjInfoJson> list, int vIdx, int vMax, ref int upOffset, ref int lowOffset)
        {
            //探索済みサブスクの有無
            bool blnSchedule = false;
            //上部探索結果用のインデックス
            int offsetUp = 1;
            //下部探索結果用のインデックス
            int offsetLow = 1;

            //上探索
            while (vIdx - offsetUp >= 0)
            {
                //同一列優先で探索
                foreach (var info in list)
                {
                    if (info.vertical == (vIdx - offsetUp))
                    {
                        blnSchedule = true;
                        break;
                    }
                }

                //同一列優先でサブスクリーンが見つかっていればループを抜ける
                if (blnSchedule)
                {
                    offsetUp = 1;
                    break;
                }

                offsetUp++;
            }

            blnSchedule = false;

            //下探索
            while (vIdx + offsetLow < vMax)
            {
                //同一列優先で探索
                foreach (var info in list)
                {
                    if (info.vertical == (vIdx + offsetLow))
                    {
                        blnSchedule = true;
                        break;
                    }
                }
                //同一列優先でサブスクリーンが見つかっていればループを抜ける
                if (blnSchedule)
                {
                    break;
                }

                offsetLow++;
            }

            upOffset = offsetUp - 1;
            lowOffset = offsetLow - 1;
        }

        /// <summary>
        /// Moves a cursor by a delta and clamps it so that its centre stays inside the active view.
        /// On the screen layout (Coordinate 1) the limits are shifted by the 100 canvas margin,
        /// because ScreenLayoutGrid excludes that margin.
        /// </summary>
        private void MoveCursor(control.CrossCursorUserControl crossCursorUserControl, double moveX, double moveY)
        {
            var curPosX = Canvas.GetLeft(crossCursorUserControl);
            var curPosY = Canvas.GetTop(crossCursorUserControl);
            double newPosX;
            double newPosY;
            if (_viewModel.Coordinate == 0)
            {
                double maxPosX = Sketchpad.ActualWidth - crossCursorUserControl.ActualWidth / 2;
                double maxPosY = Sketchpad.ActualHeight - crossCursorUserControl.ActualHeight / 2;
                double minPosX = 0 - crossCursorUserControl.ActualWidth / 2;
                double minPosY = 0 - crossCursorUserControl.ActualHeight / 2;

                newPosX = curPosX + moveX;
                if (newPosX < minPosX)
                {
                    newPosX = minPosX;
                }
                if (newPosX > maxPosX)
                {
                    newPosX = maxPosX;
                }

                newPosY = curPosY + moveY;
                if (newPosY < minPosY)
                {
                    newPosY = minPosY;
                }
                if (newPosY > maxPosY)
                {
                    newPosY = maxPosY;
                }
            }
            else
            {
                double maxPosX = ScreenLayoutGrid.ActualWidth - crossCursorUserControl.ActualWidth / 2 + 100;
                double maxPosY = ScreenLayoutGrid.ActualHeight - crossCursorUserControl.ActualHeight / 2 + 100;
                double minPosX = 0 - crossCursorUserControl.ActualWidth / 2 + 100;
                double minPosY = 0 - crossCursorUserControl.ActualHeight / 2 + 100;

                newPosX = curPosX + moveX;
                if (newPosX < minPosX)
                {
                    newPosX = minPosX;
                }
                if (newPosX > maxPosX)
                {
                    newPosX = maxPosX;
                }

                newPosY = curPosY + moveY;
                if (newPosY < minPosY)
                {
                    newPosY = minPosY;
                }
                if (newPosY > maxPosY)
                {
                    newPosY = maxPosY;
                }
            }

            Canvas.SetLeft(crossCursorUserControl, newPosX);
            Canvas.SetTop(crossCursorUserControl, newPosY);
            // Connecting lines are redrawn for every view except the screen layout.
            if (_viewModel.Coordinate != 1)
            {
                CursorLineChange(crossCursorUserControl, newPosX, newPosY);
            }
        }

        /// <summary>
        /// Moves the selection to the neighbouring cursor ID, using only the first selected cursor
        /// as the reference; any multi-selection collapses to one. Wrapping assumes the IDs run
        /// 0..Count−1. When there is neither a neighbour nor a wrap, the same ID is reselected and
        /// _IskeyboradMove stays unchanged.
        /// </summary>
        private void SelectNextorLastCursor(bool isNext)
        {
            if (_curSelectedCursors.Count > 0)
            {
                var cursorList = _cameraLayoutCursorList;
                if (_viewModel.Coordinate == 1) cursorList = _screenLayoutCursorList;
                var cursorIndex = _curSelectedCursors[0].CusorId;
                _curSelectedCursors.Clear();
                _curSelectedCursorIds.Clear();

                // 次のカーソルを選択
                if (isNext)
                {
                    if (cursorList.Where(c => c.CusorId == cursorIndex + 1).ToList().Count > 0)
                    {
                        cursorIndex += 1;
                        _IskeyboradMove = true;
                    }
                    else if (cursorIndex + 1 == cursorList.Count)
                    {
                        cursorIndex = 0;
                        _IskeyboradMove = true;
                    }
                }
                else
                {
                    if (cursorList.Where(c => c.CusorId == cursorIndex - 1).ToList().Count > 0)
                    {
                        cursorIndex -= 1;
                        _IskeyboradMove = true;
                    }
                    else if (cursorIndex - 1 < 0)
                    {
                        cursorIndex = cursorList.Count - 1;
                        _IskeyboradMove = true;
                    }
                }

                // Every cursor is restyled in one pass. The selected cursor turns white on the
                // screen layout and red on the camera layout, and all others turn gold.
                foreach (var cameraListItem in cursorList)
                {
                    if (cameraListItem.CusorId == cursorIndex)
                    {
                        if (_viewModel.Coordinate == 1)
                        {
                            cameraListItem.CursorColor = Brushes.White;
                            cameraListItem.FontSize = 17 / _viewModel.Scale;
                            cameraListItem.Foreground = Brushes.White;
                        }
                        else
                        {
                            cameraListItem.CursorColor = Brushes.Red;
                            cameraListItem.FontSize = 17 / _viewModel.Scale;
                            cameraListItem.Foreground = Brushes.Red;
                        }

                        _curSelectedCursors.Add(cameraListItem);
                        _curSelectedCursorIds.Add(cursorIndex);
                    }
                    else
                    {
                        cameraListItem.CursorColor = Brushes.Gold;
                        cameraListItem.FontSize = 17 / _viewModel.Scale;
                        cameraListItem.Foreground = Brushes.Gold;
                    }
                }
            }
        }

        /// <summary>
        /// Selects exactly one cursor by ID in the active view. IDs above the largest existing one
        /// are ignored. Max throws on an empty list, so at least one cursor must exist.
        /// </summary>
        private void SelectCursorById(int cursorId)
        {
            bool change = false;
            var cursorList = _cameraLayoutCursorList;
            if (_viewModel.Coordinate == 1) cursorList = _screenLayoutCursorList;
            if (cursorId <= cursorList.Max(o => o.CusorId))
            {
                // The guides are refreshed only when the selection actually changes.
                if (_curSelectedCursors.Count == 0 || _curSelectedCursors[0].CusorId != cursorId)
                    change = true;

                foreach (var crosscursor in cursorList)
                {
                    if (crosscursor.CusorId == cursorId)
                    {
                        if (_viewModel.Coordinate == 1)
                        {
                            crosscursor.CursorColor = Brushes.White;
                            crosscursor.FontSize = 17 / _viewModel.Scale;
                            crosscursor.Foreground = Brushes.White;
                        }
                        else
                        {
                            crosscursor.CursorColor = Brushes.Red;
                            crosscursor.FontSize = 17 / _viewModel.Scale;
                            crosscursor.Foreground = Brushes.Red;
                        }
                        _curSelectedCursors.Clear();
                        _curSelectedCursors.Add(crosscursor);
                        _curSelectedCursorIds.Clear();
                        _curSelectedCursorIds.Add(crosscursor.CusorId);
                    }
                    else
                    {
                        crosscursor.CursorColor = Brushes.Gold;
                        crosscursor.FontSize = 17 / _viewModel.Scale;
                        crosscursor.Foreground = Brushes.Gold;
                    }
                }
                // Both operands are bools, so the non-short-circuit & gives the same result as &&.
                if (_viewModel.Coordinate == 1 & change)
                {
                    ContentsOutlineSimObject contents = (ContentsOutlineSimObject)MasterDataManager.Default.GetObject(_objectId);
                    //四隅のガイド表示処理
                    ShowGuide(contents.ShowGuideType);
                }
            }
        }

        /// <summary>
        /// カメラ配置画面のカーソルのマウスUp
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cursor_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Ends a drag on the camera layout and stores each selected cursor's centre as a 0–1
            // fraction of Sketchpad.
            _cursorActMode = CursorActionMode.CursorActionMode_NONE;

            if (_isDragging)
            {
                _isDragging = false;
                var cursor = (control.CrossCursorUserControl)sender;
                cursor.ReleaseMouseCapture();

                foreach (var item in _curSelectedCursors)
                {
                    int cursorIndex = item.CusorId;
                    // The range check treats IDs as 0..Count−1. First then throws if no entry
                    // carries that ID.
                    if (cursorIndex >= 0 && cursorIndex < _viewModel.CursorCollenction.Count)
                    {
                        var updataCursor = _viewModel.CursorCollenction.First(o => o.CursorID == cursorIndex);
                        double posX = Canvas.GetLeft(item);
                        double posY = Canvas.GetTop(item);
                        double relativeX = (posX + item.ActualWidth / 2) / Sketchpad.ActualWidth;
                        double relativeY = (posY + item.ActualHeight / 2) / Sketchpad.ActualHeight;
                        updataCursor.CursorPos = new IIAPoint()
                        {
                            X = relativeX,
                            Y = relativeY
                        };
                    }
                }
            }
        }

        /// <summary>
        /// カメラ配置画面のカーソルのマウスMove
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cursor_MouseMove(object sender, MouseEventArgs e)
        {
            if (_isDragging && e.LeftButton == MouseButtonState.Pressed)
            {
                var sourceCursor = (control.CrossCursorUserControl)sender;
                Point currentMousePosition = e.GetPosition(Sketchpad);
                // The delta is taken from the previous move event rather than from the drag start,
                // so all selected cursors shift by the same amount each step.
                Vector moveSpan = currentMousePosition - _lastMousePosition;
                foreach (var action in _curSelectedCursors)
                {
                    MoveCursor(action, moveSpan.X, moveSpan.Y);
                }
                _lastMousePosition = currentMousePosition;
            }
        }

        /// <summary>
        /// カメラ配置画面のカーソルのマウスDown
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cursor_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _cursorActMode = CursorActionMode.CursorActionMode_Drage;

            var cursor = (control.CrossCursorUserControl)sender;
            // Clicking a cursor that is already selected keeps the whole multi-selection, so all
            // of them can be dragged together.
            if (_curSelectedCursors.Count == 0 || !_curSelectedCursorIds.Contains(cursor.CusorId))
            {
                _curSelectedCursors.Clear();
                _curSelectedCursorIds.Clear();
                _curSelectedCursors.Add(cursor);
                _curSelectedCursorIds.Add(cursor.CusorId);
                foreach (var item in _cameraLayoutCursorList)
                {
                    if (item == cursor)
                    {
                        item.CursorColor = Brushes.Red;
                        item.FontSize = 17 / _viewModel.Scale;
                        item.Foreground = Brushes.Red;
                    }
                    else
                    {
                        item.CursorColor = Brushes.Gold;
                        item.FontSize = 17 / _viewModel.Scale;
                        item.Foreground = Brushes.Gold;
                    }
                }
            }

            _isDragging = true;
            // Positions are captured here before mouse capture; later move deltas are measured
            // from _lastMousePosition.
            _dragStartPosition = e.GetPosition(cursor);
            _lastMousePosition = e.GetPosition(Sketchpad);
            // Mouse capture keeps the move and up events coming to this cursor even when the
            // pointer leaves it during the drag.
            cursor.CaptureMouse();
        }

        /// <summary>
        /// 画面配置画面のカーソルのマウスUp
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScreenCursor_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Ends a drag on the screen layout and stores each cursor's centre as a 0–1 fraction
            // of ScreenLayoutCanvas. The guides are then redrawn.
            _cursorActMode = CursorActionMode.CursorActionMode_NONE;
            if (_isDragging)
            {
                _isDragging = false;
                control.CrossCursorUserControl crossCursor = (control.CrossCursorUserControl)sender;
                crossCursor.ReleaseMouseCapture();

                foreach (var item in _curSelectedCursors)
                {
                    var cursorIndex = item.CusorId;
                    if (cursorIndex >= 0 && cursorIndex < _viewModel.CursorCollenction.Count)
                    {
                        var updataCursor = _viewModel.CursorCollenction.First(o => o.CursorID == cursorIndex);
                        double posX = Canvas.GetLeft(item);
                        double posY = Canvas.GetTop(item);
                        double relativeX = (posX + item.ActualWidth / 2) / ScreenLayoutCanvas.ActualWidth;
                        double relativeY = (posY + item.ActualHeight / 2) / ScreenLayoutCanvas.ActualHeight;
                        updataCursor.ScreenCursorPos = new IIAPoint()
                        {
                            X = relativeX,
                            Y = relativeY
                        };
                    }
                }
                ContentsOutlineSimObject contents = (ContentsOutlineSimObject)MasterDataManager.Default.GetObject(_objectId);
                //四隅のガイド表示処理
                ShowGuide(contents.ShowGuideType);
            }
        }

        /// <summary>
        /// 画面配置画面のカーソルのマウスMove
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScreenCursor_MouseMove(object sender, MouseEventArgs e)
        {
            // Unlike the camera view, positions are written back on every move step, so the guides
            // follow the drag as it happens.
            if (_isDragging && e.LeftButton == MouseButtonState.Pressed)
            {
                control.CrossCursorUserControl crossCursor = (control.CrossCursorUserControl)sender;
                Point currentMousePosition = e.GetPosition(ScreenLayoutCanvas);
                Vector moveSpan = currentMousePosition - _lastMousePosition;
                // The reference point is updated before the loop. Each cursor still uses the same
                // delta because moveSpan was already computed.
                _lastMousePosition = currentMousePosition;
                foreach (var item in _curSelectedCursors)
                {
                    MoveCursor(item, moveSpan.X, moveSpan.Y);

                    var cursorIndex = item.CusorId;
                    double posX = Canvas.GetLeft(item);
                    double posY = Canvas.GetTop(item);
                    double relativeX = (posX + item.ActualWidth / 2) / ScreenLayoutCanvas.ActualWidth;
                    double relativeY = (posY + item.ActualHeight / 2) / ScreenLayoutCanvas.ActualHeight;

                    if (cursorIndex >= 0 && cursorIndex < _viewModel.CursorCollenction.Count)
                    {
                        var updataCursor = _viewModel.CursorCollenction.First(o => o.CursorID == cursorIndex);
                        updataCursor.ScreenCursorPos = new IIAPoint()
                        {
                            X = relativeX,
                            Y = relativeY
                        };
                    }
                }
                ContentsOutlineSimObject contents = (ContentsOutlineSimObject)MasterDataManager.Default.GetObject(_objectId);
                //四隅のガイド表示処理
                ShowGuide(contents.ShowGuideType);
            }
        }

        /// <summary>
        /// 画面配置画面のカーソルのマウスDown
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScreenCursor_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Screen-layout counterpart of Cursor_MouseDown. Selection is shown in white, and
            // deltas are measured against ScreenLayoutCanvas.
            _cursorActMode = CursorActionMode.CursorActionMode_Drage;

            var cursor = (control.CrossCursorUserControl)sender;
            if (_curSelectedCursors.Count == 0 || !_curSelectedCursorIds.Contains(cursor.CusorId))
            {
                _curSelectedCursors.Clear();
                _curSelectedCursorIds.Clear();
                _curSelectedCursors.Add(cursor);
                _curSelectedCursorIds.Add(cursor.CusorId);
                foreach (var item in _screenLayoutCursorList)
                {
                    if (item == cursor)
                    {
                        item.CursorColor = Brushes.White;
                        item.FontSize = 17 / _viewModel.Scale;
                        item.Foreground = Brushes.White;
                    }
                    else
                    {
                        item.CursorColor = Brushes.Gold;
                        item.FontSize = 17 / _viewModel.Scale;
                        item.Foreground = Brushes.Gold;
                    }
                }
            }

            _isDragging = true;
            _dragStartPosition = e.GetPosition(cursor);
            _lastMousePosition = e.GetPosition(ScreenLayoutCanvas);
            cursor.CaptureMouse();
        }
    }
}
