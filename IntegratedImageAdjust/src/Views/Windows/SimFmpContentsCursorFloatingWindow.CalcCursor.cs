/*
 * Converts cursor positions between screen, camera-image and stitched-image coordinates for the
 * simulation window, and ends a multi-select drag on the layout canvas. Each conversion calls
 * OutputGeoIniFile, then has the auto geo-blend controller run a numbered conversion for
 * `_objectId`, then reads `Cursor\cursor.json` from that object's workspace folder and copies the
 * results into `_viewModel.CursorCollenction`. Camera positions are stored normalised by the
 * camera's image size, and screen positions go through ConvertPjPoint2Screen. The mouse-up handler
 * works only on the `_cursorActMode` state set elsewhere in the class and resets it.
 */
using IIAController.Controller;
using GarvoLio.Data;
using log4net;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Services;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Contents;
using LorviZa.Views.Pages.Contents;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Policy;
using System.Security.RightsManagement;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Threading;

namespace LorviZa.Views.Windows
{
    /// <summary>
    /// SimFmpContentsCursorFloatingWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SimFmpContentsCursorFloatingWindow : Window
    {
        /// <summary>
        /// Current pointer gesture on the canvas, held in `_cursorActMode`; mouse-up only acts when
        /// it is MultiSelect, whose implicit value is 2.
        /// </summary>
        public enum CursorActionMode : int
        {
            CursorActionMode_NONE = 0,
            CursorActionMode_Drage = 1,
            CursorActionMode_MultiSelect
        }

        private void gridCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only a multi-select gesture is finished here; any other mode returns at once, so
            // this handler does not release mouse capture in that case.
            if (_cursorActMode != CursorActionMode.CursorActionMode_MultiSelect)
                return;
            // The mode is reset before the rest of the work, so later pointer events are no longer
            // treated as part of the selection.
            _cursorActMode = CursorActionMode.CursorActionMode_NONE;

            var position = e.GetPosition((IInputElement)sender);
            // Setting both selection rectangles to zero size hides the marquee on the projector
            // and camera views without removing the elements.
            selectArea_Projector.Width = 0;
            selectArea_Projector.Height = 0;
            selectArea_Camera.Width = 0;
            selectArea_Camera.Height = 0;

            // ガイド表示
            ContentsOutlineSimObject ContentsSim = (ContentsOutlineSimObject)MasterDataManager.Default.GetObject(this._objectId);
            // The guides are shown again with the type stored on the object, looked up through
            // `_objectId`.
            ShowGuide(ContentsSim.ShowGuideType);

            // Marking the canvas selected and giving it focus sends later keyboard input to the
            // layout canvas.
            Selector.SetIsSelected(ScreenLayoutCanvas, true);
            ScreenLayoutCanvas.Focus();

            ((IInputElement)sender).ReleaseMouseCapture();
        }


        /// <summary>
        /// Runs one cursor coordinate conversion through the controller for the given mode and,
        /// when it succeeds, updates every cursor in the view model from cursor.json. It returns
        /// the controller's last result code. 0 means success, and any other code opens an error
        /// dialog before returning.
        /// </summary>
        public int CalcScreenOrCameraCursor(ContentsCursorPanel.CoordinatePositionConverterType mode, int camid)
        {
            // Starts at 0, so a mode that matches no case makes no controller call, shows no
            // dialog and returns 0.
            int ret = 0;

            // パス
            string path = ProjectManager.GetInstance().GetWorkspace();
            // Every branch reads `<workspace>\<objectId>\Cursor\cursor.json` right after a
            // ChangeCursorCoordination call, so the read always follows the conversion it belongs
            // to.
            path = path + "\\" + _objectId;


            // Supplies CamLayoutList, which maps each entry's cam index to a CameraObject whose
            // image size normalises the camera coordinates.
            ContentsOutlineSimObject ContentsSim = (ContentsOutlineSimObject)MasterDataManager.Default.GetObject(this._objectId);

            // 初期化
            _viewModel.CurrentCamId = camid;

            // Every case calls OutputGeoIniFile with its own argument before each controller call;
            // the arguments and conversion numbers are passed through as they stand.
            switch (mode)
            {
                // Single pass that writes camera positions only; the screen positions of the
                // cursors are left unchanged.
                case ContentsCursorPanel.CoordinatePositionConverterType.CoordinatePositionConverterType_ScreenToCamera: // スクリーン座標 -> カメラ画像座標
                    {
                        // GEO.ini確認
                        OutputGeoIniFile(1);

                        // stitched座標出力
                        ret = this._autoGeoBlendController.ChangeCursorCoordination(_objectId, 4);
                        // In C#, this break leaves the whole switch, so the cursors keep their old
                        // values and the error switch below shows the dialog for `ret`.
                        if (ret != 0) break;

                        // カメラ画像座標を計算
                        List<CursorInfoJson> cursorInfos = analyseCursorInfoJson(path + "\\Cursor\\cursor.json");
                        // Cursors are matched to entries by cursor_index == CursorID. A cursor
                        // with no matching entry keeps its previous values.
                        foreach (var cursor in _viewModel.CursorCollenction)
                        {
                            foreach (var cursorInfo in cursorInfos)
                            {
                                if (cursorInfo.cursor_index == cursor.CursorID)
                                {

                                    // The cam value is stored on the cursor and also indexes
                                    // CamLayoutList, so it must be a valid index into that list or
                                    // the lookup throws.
                                    cursor.CameraId = cursorInfo.cam;
                                    CameraObject cameraObject = (CameraObject)MasterDataManager.Default.GetObject(ContentsSim.CamLayoutInfo.CamLayoutList[cursorInfo.cam].CameraID);
                                    double width = cameraObject.SettingInfo.ImageWidth;
                                    double height = cameraObject.SettingInfo.ImageHeight;

                                    // Pixel coordinates become fractions of the image size; for
                                    // example, point (960, 540) on a 1920×1080 camera becomes
                                    // (0.5, 0.5).
                                    cursor.CursorPos = new IIAPoint() { X = (double)cursorInfo.cursor.X / width, Y = (double)cursorInfo.cursor.Y / height };

                                    // Stops at the first entry with this cursor_index, so a later
                                    // duplicate entry in the file is ignored for this cursor.
                                    break;
                                }
                            }
                        }
                        break;
                    }
                // Single pass that writes screen positions and grid cells; the camera positions
                // are left unchanged.
                case ContentsCursorPanel.CoordinatePositionConverterType.CoordinatePositionConverterType_CameraToScreen: // カメラ画像座標 -> スクリーン座標
                    {
                        // GEO.ini確認
                        OutputGeoIniFile(0);

                        ret = this._autoGeoBlendController.ChangeCursorCoordination(_objectId, 3);
                        if (ret != 0) break;
                        List<CursorInfoJson> cursorInfos1 = analyseCursorInfoJson(path + "\\Cursor\\cursor.json");
                        foreach (var cursor in _viewModel.CursorCollenction)
                        {
                            foreach (var cursorInfo in cursorInfos1)
                            {
                                if (cursorInfo.cursor_index == cursor.CursorID)
                                {
                                    IIAPoint crosspos = new IIAPoint();
                                    // Fills `crosspos` through ref from the projector index `pj`
                                    // and the raw point read from the file.
                                    ConvertPjPoint2Screen(cursorInfo.pj, new IIAPoint() { X = cursorInfo.cursor.X, Y = cursorInfo.cursor.Y }, ref crosspos);

                                    // Row-major grid cell from the index; with HorGridNum 5, index
                                    // 12 gives PosX 2 and PosY 2.
                                    cursor.PosX = cursorInfo.cursor_index % _viewModel.HorGridNum;
                                    cursor.PosY = cursorInfo.cursor_index / _viewModel.HorGridNum;
                                    cursor.ScreenCursorPos = crosspos;
                                    break;
                                }
                            }
                        }
                        break;
                    }
                // Two passes: conversion 5 updates camera positions, then conversion 3 updates
                // screen positions. The second call runs even if the first one failed, and its
                // result replaces `ret`, so the dialog and the return value reflect the second
                // call only.
                case ContentsCursorPanel.CoordinatePositionConverterType.CoordinatePositionConverterType_CameraToCamera: // カメラ画像座標 -> カメラ画像座標

                    // GEO.ini確認
                    OutputGeoIniFile(0);

                    // light変換
                    ret = this._autoGeoBlendController.ChangeCursorCoordination(_objectId, 5);
                    if (ret == 0)
                    {
                        List<CursorInfoJson> cursorInfos3 = analyseCursorInfoJson(path + "\\Cursor\\cursor.json");
                        // Entries are the outer loop here and there is no break, so if the file
                        // has duplicate cursor_index values, the last matching entry wins.
                        foreach (var cursorInfo in cursorInfos3)
                        {
                            foreach (var cursor in _viewModel.CursorCollenction)
                            {
                                if (cursor.CursorID == cursorInfo.cursor_index)
                                {
                                    cursor.CameraId = cursorInfo.cam;
                                    CameraObject cameraObject = (CameraObject)MasterDataManager.Default.GetObject(ContentsSim.CamLayoutInfo.CamLayoutList[cursorInfo.cam].CameraID);
                                    double width = cameraObject.SettingInfo.ImageWidth;
                                    double height = cameraObject.SettingInfo.ImageHeight;

                                    cursor.CursorPos = new IIAPoint() { X = (double)cursorInfo.cursor.X / width, Y = (double)cursorInfo.cursor.Y / height };
                                }
                            }
                        }
                    }
                    // 座標変換
                    ret = this._autoGeoBlendController.ChangeCursorCoordination(_objectId, 3);
                    // Reads the file again because the second controller call follows the first
                    // pass.
                    if (ret == 0)
                    {
                        List<CursorInfoJson> cursorInfos2 = analyseCursorInfoJson(path + "\\Cursor\\cursor.json");
                        foreach (var cursor in _viewModel.CursorCollenction)
                        {
                            foreach (var cursorInfo in cursorInfos2)
                            {
                                if (cursorInfo.cursor_index == cursor.CursorID)
                                {
                                    IIAPoint crosspos = new IIAPoint();
                                    ConvertPjPoint2Screen(cursorInfo.pj, new IIAPoint() { X = cursorInfo.cursor.X, Y = cursorInfo.cursor.Y }, ref crosspos);

                                    cursor.PosX = cursorInfo.cursor_index % _viewModel.HorGridNum;
                                    cursor.PosY = cursorInfo.cursor_index / _viewModel.HorGridNum;
                                    cursor.ScreenCursorPos = crosspos;

                                    break;
                                }
                            }
                        }
                    }
                    break;
                // Camera positions come from conversion 1 under argument 2. Then
                // OutputGeoIniFile(0) is called and conversion 3 supplies the screen positions. As
                // in the case above, the second call's result replaces `ret`.
                case ContentsCursorPanel.CoordinatePositionConverterType.CoordinatePositionConverterType_StitchedImgToCamera: // stitched画像座標 -> カメラ画像座標

                    // GEO.ini確認
                    OutputGeoIniFile(2);

                    // stitched座標出力
                    ret = this._autoGeoBlendController.ChangeCursorCoordination(_objectId, 1);
                    if (ret == 0)
                    {
                        // As in the camera-to-camera pass, there is no break, so duplicate indices
                        // resolve to the last entry.
                        List<CursorInfoJson> cursorInfos = analyseCursorInfoJson(path + "\\Cursor\\cursor.json");
                        foreach (var cursorInfo in cursorInfos)
                        {

                            foreach (var cursor in _viewModel.CursorCollenction)
                            {
                                // カメラ画像座標を計算
                                if (cursor.CursorID == cursorInfo.cursor_index)
                                {
                                    cursor.CameraId = cursorInfo.cam;
                                    CameraObject cameraObject = (CameraObject)MasterDataManager.Default.GetObject(ContentsSim.CamLayoutInfo.CamLayoutList[cursorInfo.cam].CameraID);
                                    double width = cameraObject.SettingInfo.ImageWidth;
                                    double height = cameraObject.SettingInfo.ImageHeight;

                                    cursor.CursorPos = new IIAPoint() { X = (double)cursorInfo.cursor.X / width, Y = (double)cursorInfo.cursor.Y / height };
                                }
                            }
                        }
                    }


                    // GEO.ini確認
                    OutputGeoIniFile(0);

                    // 座標変換
                    ret = this._autoGeoBlendController.ChangeCursorCoordination(_objectId, 3);
                    if (ret == 0)
                    {
                        // This list comes from the file as it stands after the second controller
                        // call.
                        List<CursorInfoJson> cursorInfos1 = analyseCursorInfoJson(path + "\\Cursor\\cursor.json");
                        foreach (var cursor in _viewModel.CursorCollenction)
                        {
                            foreach (var cursorInfo in cursorInfos1)
                            {
                                if (cursorInfo.cursor_index == cursor.CursorID)
                                {
                                    IIAPoint crosspos = new IIAPoint();
                                    ConvertPjPoint2Screen(cursorInfo.pj, new IIAPoint() { X = cursorInfo.cursor.X, Y = cursorInfo.cursor.Y }, ref crosspos);
                                    cursor.PosX = cursorInfo.cursor_index % _viewModel.HorGridNum;
                                    cursor.PosY = cursorInfo.cursor_index / _viewModel.HorGridNum;
                                    cursor.ScreenCursorPos = crosspos;

                                    break;
                                }
                            }
                        }
                    }
                    break;
                // Single pass: conversion 2 under argument 2 writes the screen positions directly,
                // without a camera step.
                case ContentsCursorPanel.CoordinatePositionConverterType.CoordinatePositionConverterType_StitchedImgToScreen: // stitched画像座標 -> スクリーン座標
                    {
                        // GEO.ini確認
                        OutputGeoIniFile(2);

                        // stitched座標出力
                        ret = this._autoGeoBlendController.ChangeCursorCoordination(_objectId, 2);
                        // A non-zero code skips the file read, so the stale file contents are
                        // never applied.
                        if (ret != 0) break;

                        // 座標変換
                        List<CursorInfoJson> cursorInfos2 = analyseCursorInfoJson(path + "\\Cursor\\cursor.json");
                        foreach (var cursor in _viewModel.CursorCollenction)
                        {
                            foreach (var cursorInfo in cursorInfos2)
                            {
                                if (cursorInfo.cursor_index == cursor.CursorID)
                                {
                                    IIAPoint crosspos = new IIAPoint();
                                    ConvertPjPoint2Screen(cursorInfo.pj, new IIAPoint() { X = cursorInfo.cursor.X, Y = cursorInfo.cursor.Y }, ref crosspos);

                                    cursor.PosX = cursorInfo.cursor_index % _viewModel.HorGridNum;
                                    cursor.PosY = cursorInfo.cursor_index / _viewModel.HorGridNum;
                                    cursor.ScreenCursorPos = crosspos;

                                    break;
                                }
                            }
                        }
                        break;
                    }
            }

            // Matches result codes to dialogs. C# matches case labels by value, not by where they
            // appear, so `default` sitting among the cases still catches only codes with no label.
            // 2003, 2102, 2103 and unknown codes share the generic not-completed message.
            switch (ret)
            {
                case 0:
                    break;
                case 2001:
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadGeoInfoErrorCode);
                    break;
                case 2002:
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadPointcsvErrorCode);
                    break;
                case 2003:
                case 2102:
                case 2103:
                default:
                    MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Error, LanguageUtils.GetLanguageText("O_CA_M_NotComleted"), "", "", "");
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
            }
            // The code is returned even after a dialog has been shown, so the caller can tell
            // success (0) from failure.
            return ret;

        }


        /// <summary>
        /// The event is not marked handled, so the press still travels on to the title bar's own
        /// elements after the capture and release.
        /// </summary>
        private void TitleBar_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {

                CaptureMouse();
                ReleaseMouseCapture();
            }
        }
    }

}
