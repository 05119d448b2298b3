/*
 * Sets up and synchronises the projector-screen cursors and the camera-image cursors of this
 * floating window. ConvertCameraCursorToScreen rewrites the geo ini file and asks the blend
 * controller to convert the cursor coordinates. It then rebuilds the cross-cursor controls on
 * ScreenLayoutCanvas from cursor.json and copies each position into the view model's
 * CursorCollenction. InitPjLayoutData turns pjLayout.json into _pjLocationInfos. InitScreenPoint
 * uses that list to place the four corner cursors, either from reference points returned through
 * UpdateObjectMsg or at fixed 10%/90% positions, then recalculates the grid, converts it to camera
 * coordinates and redraws. UpdateSubWinSizeAndPos keeps the window geometry in CommonGlobal so it
 * is reused on the next open.
 */
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Services;
using LorviZa.ViewModels.Contents;
using LorviZa.Views.Pages.Contents;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using LorviZa.ViewModels.Messager;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using LorviZa.Utilities;
using LorviZa.Common;
using System.Drawing;
using LorviZa.CommunicationMsg;
using Point = System.Windows.Point;
using static LorviZa.Views.Pages.Contents.ContentsCursorPanel;
using LorviZa.ViewModels;
using Size = System.Windows.Size;
using Newtonsoft.Json.Linq;

namespace LorviZa.Views.Windows
{
    public partial class SimFmpContentsCursorFloatingWindow : Window
    {
        /// <summary>
        /// カメラカーソル座標からスクリーンカーソルを作る
        /// </summary>
        public int ConvertCameraCursorToScreen()
        {
            // Ends as 0 on success, or as the controller's own result code on failure, so the
            // caller can tell which error occurred.
            int retValue;
            //projectMapファイル再出力
            OutputGeoIniFile(0);

            // Per-object folder: workspace root plus the object id. cursor.json is read from its
            // Cursor subfolder further down.
            string workspace = ProjectManager.GetInstance().GetWorkspace() + "\\" + _objectId;

            // Zero means success. Any other value is treated as an error code and mapped to a
            // dialog in the else branch.
            int ret = _autoGeoBlendController.ChangeCursorCoordination(_objectId, 3);
            if (ret == 0)
            {//成功した場合
                //ローカルのスクリーンカーソル更新
                for (int i = ScreenLayoutCanvas.Children.Count - 1; i >= 0; i--)
                {
                    // Walks backwards so RemoveAt does not shift the children still to be visited.
                    // Only cross cursors are removed; other canvas children stay.
                    if (ScreenLayoutCanvas.Children[i] is CrossCursorUserControl)
                    {
                        ScreenLayoutCanvas.Children.RemoveAt(i);
                    }
                }
                // Cleared together with the canvas so that the list and the canvas hold exactly
                // the same controls after the rebuild.
                _screenLayoutCursorList.Clear();
                // Each entry carries the projector id (pj), the cursor position in that
                // projector's space and the cursor_index within the grid.
                List<CursorInfoJson> cameraCursorInfoJsons = analyseCursorInfoJson(workspace + @"\Cursor\cursor.json");
                foreach (CursorInfoJson cameraCursorInfoJson in cameraCursorInfoJsons)
                {
                    // ConvertPjPoint2Screen writes the result into cursorPoint through ref. The
                    // result is later multiplied by the canvas width and height, so it is used as
                    // a 0..1 fraction.
                    IIAPoint cursorPoint = new IIAPoint();
                    ConvertPjPoint2Screen(cameraCursorInfoJson.pj, new IIAPoint() { X = cameraCursorInfoJson.cursor.X, Y = cameraCursorInfoJson.cursor.Y }, ref cursorPoint);

                    //カーソルサイズ計算
                    double cursorSizeRef = 50 * 34 / 100;
                    // The reference is integer arithmetic: 50*34/100 = 1700/100 = 17. Dividing by
                    // Scale shrinks the cursor as Scale grows, e.g. Scale 2 gives 8.5.
                    double cursorSize = cursorSizeRef / _viewModel.Scale;

                    //スクリーンカーソル作る
                    CrossCursorInfo cursorInfoTmp = new CrossCursorInfo();
                    cursorInfoTmp.CursorID = cameraCursorInfoJson.cursor_index;
                    // cursor_index is row-major over the grid. With HorGridNum 5, index 12 gives
                    // PosX 12%5 = 2 and PosY 12/5 = 2.
                    cursorInfoTmp.PosX = cameraCursorInfoJson.cursor_index % _viewModel.HorGridNum;
                    cursorInfoTmp.PosY = cameraCursorInfoJson.cursor_index / _viewModel.HorGridNum;
                    cursorInfoTmp.ScreenCursorPos = cursorPoint;
                    // The three mouse handlers attached below let the user drag the new cursor.
                    CrossCursorUserControl screenCursorTmp = createCrossCursor(cursorSize, cursorInfoTmp);
                    screenCursorTmp.MouseDown += ScreenCursor_MouseDown;
                    screenCursorTmp.MouseMove += ScreenCursor_MouseMove;
                    screenCursorTmp.MouseUp += ScreenCursor_MouseUp;

                    // Added to both the canvas and the list so they stay in step for the next
                    // rebuild.
                    ScreenLayoutCanvas.Children.Add(screenCursorTmp);
                    _screenLayoutCursorList.Add(screenCursorTmp);

                    // Before the first layout pass ActualWidth is 0, so multiplying by it would
                    // stack every cursor at the origin. The size is estimated from the projector
                    // grid plus 200 (100 margin per side). Example: _pjDefaultWidth 400 with
                    // max_horizontial 3 gives 1400.
                    if (ScreenLayoutGrid.ActualWidth == 0)
                    {
                        //投影範囲の幅高さからスクリーンサイズを推定する
                        double estimatedScreenWidth = (_pjDefaultWidth * _pjLayoutJsonData.max_horizontial) + 200;
                        double estimatedScreenHeight = (_pjDefaultHeight * _pjLayoutJsonData.max_vertical) + 200;

                        // The control is shifted left and up by 1.5 × cursorSize from the computed
                        // point.
                        Canvas.SetLeft(screenCursorTmp, estimatedScreenWidth * cursorPoint.X - cursorSize * 3.0 / 2);
                        Canvas.SetTop(screenCursorTmp, estimatedScreenHeight * cursorPoint.Y - cursorSize * 3.0 / 2);
                    }
                    else
                    {
                        // After layout, the real canvas size turns the fractional position into
                        // pixels.
                        Canvas.SetLeft(screenCursorTmp, ScreenLayoutCanvas.ActualWidth * cursorPoint.X - cursorSize * 3.0 / 2);
                        Canvas.SetTop(screenCursorTmp, ScreenLayoutCanvas.ActualHeight * cursorPoint.Y - cursorSize * 3.0 / 2);
                    }

                    // Every view-model entry with the same PosX, PosY and CursorID gets the new
                    // position.
                    foreach (var item in _viewModel.CursorCollenction)
                    {
                        if (item.PosX == cursorInfoTmp.PosX && item.PosY == cursorInfoTmp.PosY && item.CursorID == cursorInfoTmp.CursorID)
                        {
                            // A new IIAPoint is built so the view-model item does not share its
                            // point object with cursorInfoTmp.
                            item.ScreenCursorPos = new IIAPoint() { X = cursorInfoTmp.ScreenCursorPos.X, Y = cursorInfoTmp.ScreenCursorPos.Y };
                        }
                    }
                }

                retValue = 0;
            }
            else
            {//失敗した場合
                // Known controller codes map to specific error dialogs. Any other nonzero code
                // shows the generic "not completed" text.
                switch (ret)
                {
                    case 2001:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadGeoInfoErrorCode);
                        break;
                    case 2002:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadPointcsvErrorCode);
                        break;
                    case 2004:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_GeoCorrectErrorCode);
                        break;
                    case 2005:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CursorErrorCode);
                        break;
                    case 2006:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_OutOfAreaErrorCode);
                        break;
                    case 2101:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ArgumentErrorCode);
                        break;
                    case 2104:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CursorTransformationErrorCode);
                        break;
                    case 2105:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CursorOutOfAreaErrorCode);
                        break;
                    default:
                        MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Error, string.Empty, LanguageUtils.GetLanguageText("O_CA_M_NotComleted"));
                        break;
                }

                // Passed back unchanged; the dialog has already been shown to the user here.
                retValue = ret;
            }

            return retValue;
        }

        /// <summary>
        /// カメラカーソルの画像(Sketchpad)を作る
        /// </summary>
        public int ShowCameraLayout()
        {
            // Never changed, so this method always returns 0.
            int retValue = 0;

            // Switches from the screen-layout view to the camera view.
            Sketchpad.Visibility = Visibility.Visible;
            ScreenLayoutCanvas.Visibility = Visibility.Collapsed;

            // Sketchpad and the viewbox take the size of the camera image source, so cursor
            // coordinates on the sketchpad line up with image coordinates.
            Sketchpad.Width = bci.Source.Width;
            Sketchpad.Height = bci.Source.Height;
            gridViewbox.Width = Sketchpad.Width;
            gridViewbox.Height = Sketchpad.Height;
            // Children are re-added in order: the image first, then the selection area, so the
            // selection area draws above the image.
            Sketchpad.Children.Clear();
            Sketchpad.Children.Add(bci);
            Sketchpad.Children.Add(selectArea_Camera);
            return retValue;
        }

        /// <summary>
        /// カーソル座標の初期化
        /// </summary>
        public void InitCameraCursorPoint()
        {
            // The cursor initialisation itself is done by InitScreenPoint.
            InitScreenPoint();
        }

        /// <summary>
        /// スクリーン座標の初期化
        /// </summary>
        private void InitScreenPoint()
        {
            // Assigned only in the branch with projector locations; the callback in that branch
            // uses these totals.
            double pjmapTotalWidth, pjmapTotalHeight;
            // With no projector layout known, the corners go to fixed default positions in the
            // else branch.
            if (_pjLocationInfos != null && _pjLocationInfos.Count > 0)
            {
                //ひずみ補正箇所の計算
                List<PjLocationInformation> pjLocationList = new List<PjLocationInformation>();
                // Copies each location into the message type that ContentAreaReferencePointFMPWpf
                // takes.
                foreach (var item in _pjLocationInfos)
                {
                    PjLocationInformation pjLocationInfo = new PjLocationInformation();
                    pjLocationInfo.Pj = item.pj;
                    pjLocationInfo.RowSpan = item.rowSpan;
                    pjLocationInfo.ColIndex = item.colIndex;
                    pjLocationInfo.RowIndex = item.rowIndex;
                    pjLocationList.Add(pjLocationInfo);
                }

                //足レイアウトJsonの行数／列数
                int tmpMaxRow = 0;
                int tmpMaxCol = 0;
                // The bottom row a projector covers is RowIndex + RowSpan − 1 (e.g. RowIndex 1,
                // RowSpan 2 covers up to row 2). Columns have no span, so ColIndex alone gives the
                // rightmost column.
                for (int i = 0; i < pjLocationList.Count; i++)
                {
                    var itemTmp = pjLocationList[i];
                    int tmpRow = itemTmp.RowIndex + itemTmp.RowSpan - 1;
                    if (tmpRow > tmpMaxRow)
                    {
                        tmpMaxRow = tmpRow;
                    }

                    int tmpCol = itemTmp.ColIndex;
                    if (tmpCol > tmpMaxCol)
                    {
                        tmpMaxCol = tmpCol;
                    }
                }

                // Indices are zero-based, hence +1. Example: max column 2 with width 400 gives a
                // total width of 1200.
                pjmapTotalWidth = _pjDefaultWidth * (tmpMaxCol + 1);
                pjmapTotalHeight = _pjDefaultHeight * (tmpMaxRow + 1);

                UpdateObjectMsg updateObjectMessager = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
                // All remaining work for this branch runs inside this callback, which receives
                // projector ids and reference points for the four corners.
                updateObjectMessager.ContentAreaReferencePointFMPWpf(contents.ObjId, pjLocationList, (ids, pointsresult) =>
                {
                    //refpoint->ctrlpt の情報
                    if (ids != null && pointsresult != null)
                    {
                        // Loops over the four corners, with curveId 0..3 ordered top-left,
                        // top-right, bottom-left, bottom-right.
                        for (int curveIdV = 0; curveIdV < 2; curveIdV++)
                        {//垂直方向(Height)
                            for (int curveIdH = 0; curveIdH < 2; curveIdH++)
                            {//水平方向(Width)
                                int curveId = curveIdV * 2 + curveIdH;
                                // Row-major id of the grid corner. With HorGridNum 5 and
                                // VerGridNum 4: (V0,H1) gives 4, (V1,H0) gives 15, (V1,H1) gives
                                // 1*3*5+1*4 = 19.
                                int cursorCollectionId = curveIdV * (_viewModel.VerGridNum - 1) * _viewModel.HorGridNum + curveIdH * (_viewModel.HorGridNum - 1);

                                // The pair is the corner's x,y as a fraction of its projector. It
                                // is clamped to 0..1 before use.
                                float[] pointsResult = pointsresult[curveId];
                                //範囲外の修正
                                SimPointsResultCorrection(ref pointsResult);

                                //FMPから出力したpointcsv情報に有るpjの情報を取ってくる
                                PjLocation pjLocation = _pjLocationInfos.FirstOrDefault(o => o.pj == ids[curveId]);
                                double screenCursorPosX = 0;
                                double screenCursorPosY = 0;
                                // Projector origin plus the fraction of its extent. The height
                                // uses rowSpan, then the result is normalised by the map totals.
                                // Example: colIndex 1, x 0.5, width 400, total 1200 gives
                                // (400+200)/1200 = 0.5.
                                if (pjLocation != null)
                                {
                                    screenCursorPosX = _pjDefaultWidth * pjLocation.colIndex + _pjDefaultWidth * pointsResult[0];
                                    screenCursorPosY = _pjDefaultHeight * pjLocation.rowIndex + _pjDefaultHeight * pjLocation.rowSpan * pointsResult[1];

                                    screenCursorPosX = screenCursorPosX / pjmapTotalWidth;
                                    screenCursorPosY = screenCursorPosY / pjmapTotalHeight;
                                }
                                else
                                {
                                    // When the projector is not in the layout, the error is only
                                    // logged, and the corner keeps position 0,0.
                                    try
                                    {
                                        DebugInfo.GetLocation();
                                        throw new InvalidOperationException(DebugInfo.FormatMessage("pjLocation is null"));
                                    }
                                    catch (InvalidOperationException ex)
                                    {
                                        LogUtils.Error(ex);
                                    }
                                }

                                // Looks up the view-model cursor by the corner id computed above.
                                CrossCursorInfo cursorInfo = _viewModel.CursorCollenction.FirstOrDefault(o => o.CursorID == cursorCollectionId);
                                if (cursorInfo != null)
                                {
                                    IIAPoint cursorScreenPoint = new IIAPoint();
                                    // Maps the 0..1 map fraction into the canvas minus a 100
                                    // margin on each side. With Width 1000: 0.5 stays 0.5, and 0
                                    // becomes 100/1000 = 0.1.
                                    cursorScreenPoint.X = (screenCursorPosX * (ScreenLayoutCanvas.Width - 200) + 100) / ScreenLayoutCanvas.Width;
                                    cursorScreenPoint.Y = (screenCursorPosY * (ScreenLayoutCanvas.Height - 200) + 100) / ScreenLayoutCanvas.Height;

                                    //スクリーン座標を配列に格納する
                                    cursorInfo.ScreenCursorPos = cursorScreenPoint;
                                }
                                else
                                {
                                    try
                                    {
                                        DebugInfo.GetLocation();
                                        throw new InvalidOperationException(DebugInfo.FormatMessage("cursorInfo is null"));
                                    }
                                    catch (InvalidOperationException ex)
                                    {
                                        LogUtils.Error(ex);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {//紐付け情報が無い場合は無条件出力
                        // Without linkage data, the corners go to 10% and 90% of the inner area.
                        // With Width 1000 and curveIdH 1: (0.9*800+100)/1000 = 0.82.
                        for (int curveIdV = 0; curveIdV < 2; curveIdV++)
                        {//垂直方向(Height)
                            for (int curveIdH = 0; curveIdH < 2; curveIdH++)
                            {//水平方向(Width)
                                int curveId = curveIdV * 2 + curveIdH;
                                int cursorCollectionId = curveIdV * (_viewModel.VerGridNum - 1) * _viewModel.HorGridNum + curveIdH * (_viewModel.HorGridNum - 1);
                                CrossCursorInfo cursorInfo = _viewModel.CursorCollenction.FirstOrDefault(o => o.CursorID == cursorCollectionId);
                                if (cursorInfo != null)
                                {
                                    IIAPoint cursorScreenPoint = new IIAPoint();
                                    cursorScreenPoint.X = ((0.1 + 0.8 * curveIdH) * (ScreenLayoutCanvas.Width - 200) + 100) / ScreenLayoutCanvas.Width;
                                    cursorScreenPoint.Y = ((0.1 + 0.8 * curveIdV) * (ScreenLayoutCanvas.Height - 200) + 100) / ScreenLayoutCanvas.Height;

                                    //スクリーン座標を配列に格納する
                                    cursorInfo.ScreenCursorPos = cursorScreenPoint;
                                }
                                else
                                {
                                    try
                                    {
                                        DebugInfo.GetLocation();
                                        throw new InvalidOperationException(DebugInfo.FormatMessage("cursorInfo is null"));
                                    }
                                    catch (InvalidOperationException ex)
                                    {
                                        LogUtils.Error(ex);
                                    }
                                }
                            }
                        }
                    }
                    // After the corners are set, the grid points are recalculated through
                    // CalPoints, then converted to camera coordinates for the current camera.
                    _viewModel.CalPoints(_viewModel.HorGridNum, _viewModel.VerGridNum, false, InsertType.NONE);

                    CalcScreenOrCameraCursor(CoordinatePositionConverterType.CoordinatePositionConverterType_ScreenToCamera, _viewModel.CurrentCamId);
                    // If there are no stored reset points yet, RestoreResetCursor is called.
                    if (_viewModel.retsetCursorPoints.Count == 0)
                    {
                        _viewModel.RestoreResetCursor();
                    }
                    // Coordinate 0 redraws on the camera sketchpad, rebuilding its children first.
                    // Any other value redraws the screen cursors.
                    if (_viewModel.Coordinate == 0)
                    {
                        Sketchpad.Children.Clear();
                        Sketchpad.Children.Add(bci);
                        Sketchpad.Children.Add(selectArea_Camera);

                        this.drawCameraCursor();
                        this.drawCameraCursorLine();
                    }
                    else
                    {
                        drawScreenCursor(true);
                    }
                    // Notifies RefreshCursor's listeners once the cursors have been redrawn.
                    RefreshCursor.Invoke();
                });
                // Returns here so the shared recalculation below is not also run for this branch;
                // the callback performs it.
                return;
            }
            else
            {
                // Same fixed 10%/90% corner placement as the callback's branch without linkage.
                for (int curveIdV = 0; curveIdV < 2; curveIdV++)
                {//垂直方向(Height)
                    for (int curveIdH = 0; curveIdH < 2; curveIdH++)
                    {//水平方向(Width)
                        int curveId = curveIdV * 2 + curveIdH;
                        int cursorCollectionId = curveIdV * (_viewModel.VerGridNum - 1) * _viewModel.HorGridNum + curveIdH * (_viewModel.HorGridNum - 1);
                        CrossCursorInfo cursorInfo = _viewModel.CursorCollenction.FirstOrDefault(o => o.CursorID == cursorCollectionId);
                        if (cursorInfo != null)
                        {
                            IIAPoint cursorScreenPoint = new IIAPoint();
                            cursorScreenPoint.X = ((0.1 + 0.8 * curveIdH) * (ScreenLayoutCanvas.Width - 200) + 100) / ScreenLayoutCanvas.Width;
                            cursorScreenPoint.Y = ((0.1 + 0.8 * curveIdV) * (ScreenLayoutCanvas.Height - 200) + 100) / ScreenLayoutCanvas.Height;

                            //スクリーン座標を配列に格納する
                            cursorInfo.ScreenCursorPos = cursorScreenPoint;
                        }
                        else
                        {
                            try
                            {
                                DebugInfo.GetLocation();
                                throw new InvalidOperationException(DebugInfo.FormatMessage("cursorInfo is null"));
                            }
                            catch (InvalidOperationException ex)
                            {
                                LogUtils.Error(ex);
                            }
                        }
                    }
                }
            }

            // Same recalculate, convert and redraw sequence as at the end of the callback.
            _viewModel.CalPoints(_viewModel.HorGridNum, _viewModel.VerGridNum, false, InsertType.NONE);
            //カメラ画像に再表示
            CalcScreenOrCameraCursor(CoordinatePositionConverterType.CoordinatePositionConverterType_ScreenToCamera, _viewModel.CurrentCamId);
            if (_viewModel.retsetCursorPoints.Count == 0)
            {
                _viewModel.RestoreResetCursor();
            }

            if (_viewModel.Coordinate == 0)
            {
                Sketchpad.Children.Clear();
                Sketchpad.Children.Add(bci);
                Sketchpad.Children.Add(selectArea_Camera);

                this.drawCameraCursor();
                this.drawCameraCursorLine();
            }
            else
            {
                drawScreenCursor(true);
            }
        }

        /// <summary>
        /// Pj座標修正（ここではスクリーンカーソル座標）
        /// </summary>
        /// <param name="xy"></param>
        private void SimPointsResultCorrection(ref float[] xy)
        {
            // Clamps x and y to 0..1 in place, e.g. −0.05 becomes 0 and 1.2 becomes 1. The array
            // needs at least two elements.
            if (xy[0] < 0)
            {
                xy[0] = 0;
            }

            if (xy[0] > 1)
            {
                xy[0] = 1;
            }

            if (xy[1] < 0)
            {
                xy[1] = 0;
            }

            if (xy[1] > 1)
            {
                xy[1] = 1;
            }
        }

        /// <summary>
        /// 足レイアウト情報設定＆pjLayout.jsonからの情報に変換
        /// </summary>
        private void InitPjLayoutData()
        {
            // pjLayout.json is read from the same per-object folder that
            // ConvertCameraCursorToScreen uses.
            string workspace = ProjectManager.GetInstance().GetWorkspace() + "\\" + _objectId;
            _pjLayoutJsonData = analysePjLayoutJson(workspace + "\\pjLayout.json");
            //Json->List<PjLocation>
            List<PjLocation> pjLocationInfosTmp = new List<PjLocation>();
            // When pjInfoList is null, _pjLocationInfos keeps its previous value.
            if (_pjLayoutJsonData.pjInfoList != null)
            {
                // Processed in ascending pj order, so the resulting list is ordered by projector
                // id.
                foreach (PjInfoJson infoJson in _pjLayoutJsonData.pjInfoList.OrderBy(o => o.pj).ToList())
                {
                    // A projector whose n_vertical equals max_vertical keeps its own row, with
                    // rowSpan 1.
                    if (infoJson.n_vertical == _pjLayoutJsonData.max_vertical)
                    {//足レイアウトのpjLayoutを作成した時に、申告と同じ段の情報をPjLocationにコピーする
                        pjLocationInfosTmp.Add(new PjLocation()
                        {
                            pj = infoJson.pj,
                            rowIndex = infoJson.vertical,
                            colIndex = infoJson.horizontal,
                            rowSpan = 1
                        });
                    }
                    else
                    {
                        //足レイアウトのpjLayoutを作成した時に、申告と段は違うが、縦に接した情報があった場合はそこを接続する
                        //同じ列でpj情報を作っておく
                        List<PjInfoJson> rowInfo = _pjLayoutJsonData.pjInfoList.Where(c => c.horizontal == infoJson.horizontal).ToList();
                        // Otherwise the projector is stretched over neighbouring rows in the same
                        // column (horizontal).
                        if (rowInfo != null)
                        {
                            int topSpan = 0, bottomSpan = 0;
                            // getRowSpan fills in how many rows to extend above and below.
                            // Example: vertical 2, topSpan 1, bottomSpan 0 gives rowIndex 1 and
                            // rowSpan 2.
                            getRowSpan(rowInfo, infoJson.vertical, _pjLayoutJsonData.max_vertical, ref topSpan, ref bottomSpan);
                            pjLocationInfosTmp.Add(new PjLocation()
                            {
                                pj = infoJson.pj,
                                rowIndex = infoJson.vertical - topSpan,
                                colIndex = infoJson.horizontal,
                                rowSpan = topSpan + bottomSpan + 1
                            });
                        }
                    }
                }
                // The field is replaced only once the whole list is built.
                _pjLocationInfos = pjLocationInfosTmp;
            }
        }

        /// <summary>
        /// ウィンドウの位置と高さ
        /// </summary>
        public void UpdateSubWinSizeAndPos()
        {
            // Lays out the main window first so its position and size can be read for the
            // placement below.
            _mainWindow.UpdateLayout();
            // Detached so that setting Width, Height, Left and Top here does not write
            // intermediate values back into CommonGlobal through the handlers.
            this.SizeChanged -= Window_SizeChanged;
            this.LocationChanged -= Window_LocationChanged;
            var dpi = System.Windows.Media.VisualTreeHelper.GetDpi(this);
            // On the first open the window is 700×500 and aligned to the main window's bottom
            // edge.
            if (!CommonGlobal.isFirstOpenFloating)
            {
                CommonGlobal.windowWidth = this.Width = 700;
                CommonGlobal.windowHeight = this.Height = 500;
                var (mainLeft, mainTop, mainWidht, mainHeight) = PopWindowHelper.GetMainWindowPos(this);

                CommonGlobal.windowTop = this.Top = mainTop + mainHeight - 500;
                // Centres the 700-wide window (half = 350) in the main window's area between 455
                // on the left and 575+6 on the right. Example: mainLeft 0, width 1920 gives 455 +
                // (1920−1036)/2 − 350 = 547.
                CommonGlobal.windowLeft = this.Left = mainLeft + 455 + (mainWidht - 455 - 575 - 6) / 2 - 350;
                CommonGlobal.isFirstOpenFloating = true;
            }
            else
            {
                // On later opens the geometry stored in CommonGlobal is restored.
                this.Left = CommonGlobal.windowLeft;
                this.Top = CommonGlobal.windowTop;
                this.Height = CommonGlobal.windowHeight;
                this.Width = CommonGlobal.windowWidth;
            }

            _mainWindow.UpdateLayout();
            // Reattached only after all four values are set, so only later user moves and resizes
            // are recorded.
            this.SizeChanged += Window_SizeChanged;
            this.LocationChanged += Window_LocationChanged;
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Stores the size so the next UpdateSubWinSizeAndPos call restores it.
            CommonGlobal.windowHeight = this.Height;
            CommonGlobal.windowWidth = this.Width;
        }

        private void Window_LocationChanged(object sender, EventArgs e)
        {
            // Stores the position for the same restore on the next open.
            CommonGlobal.windowTop = this.Top;
            CommonGlobal.windowLeft = this.Left;
        }
    }
}
