/*
 * Turns the on-screen edge-blending guides into data for the projector and into blend-mask images.
 * _lineFlg has one bit per edge (1 left, 2 upper, 4 right, 8 lower). Each set bit selects that
 * edge's tagged anchor points, its start and end bezier lines and its _gammaList slot 0 to 3; slot
 * 4 is used for the content blend. MakeMarkersData and SendMarkersData build and forward marker
 * lines, while the Make* methods write mask images to the output's work space plus
 * _ebAdjustData.ImagePath, which is then reloaded into _backgroundImage. CalcContentBlending and
 * CalcFixBlending run their work inside ProgressBarWindow.ShowDialog and go back through the
 * dispatcher for UI changes; the other Calc* methods only raise upload flags.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.ViewModels.FMP;
using LorviZa.Views.Windows;
using System.Drawing;
using Rectangle = System.Drawing.Rectangle;
using Point = System.Windows.Point;
using Color = System.Windows.Media.Color;
using PixelFormat = System.Windows.Media.PixelFormat;
using IIAController.Controller;
using System.Windows.Threading;

namespace LorviZa.Views.Pages.FMP
{
    /// <summary>
    ///     Interaction logic for FmpEdgeBlendingPanel.xaml
    /// </summary>
    public partial class FmpEdgeBlendingPanel
    {
        /// <summary>
        /// Builds the marker line list from the current guide geometry, adding two lines (start,
        /// then end) for each edge bit set in _lineFlg, in the order left, upper, right, lower. For
        /// example, _lineFlg = 5 gives four entries: left start, left end, right start, right end.
        /// It also saves points and lines to the work folder, so each call has that file side
        /// effect.
        /// </summary>
        private IIAFmpVssLineMarker MakeMarkersData()
        {
            // The 6 passed here is not tied to how many lines are added below, which can be zero
            // to eight depending on _lineFlg.
            var markers = new IIAFmpVssLineMarker(6);
            var lineinfo = new MarkerLineInfo();
            var position = new RmiaPosition2D();
            // Bit 1 selects the left edge. Each line pairs two anchor points, looked up by tag,
            // with the two control points of the matching bezier line.
            if ((_lineFlg & 1) != 0)
            {
                // Single() throws when no anchor or more than one anchor carries this tag, and an
                // anchor with a null Tag throws on Equals. The anchor list must therefore hold
                // exactly one point per tag for every enabled edge.
                var leftStart1 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart1")).Single();
                lineinfo = new MarkerLineInfo();
                position = new RmiaPosition2D();
                position.X = leftStart1.X;
                position.Y = leftStart1.Y;
                lineinfo.Anchor_1 = position;
                position = new RmiaPosition2D();
                position.X = _bezierLineLeftStart.BezierPoint1.X;
                position.Y = _bezierLineLeftStart.BezierPoint1.Y;
                lineinfo.CtrlPoint_1 = position;
                var leftStart2 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart2")).Single();
                position = new RmiaPosition2D();
                position.X = leftStart2.X;
                position.Y = leftStart2.Y;
                lineinfo.Anchor_2 = position;
                position = new RmiaPosition2D();
                position.X = _bezierLineLeftStart.BezierPoint2.X;
                position.Y = _bezierLineLeftStart.BezierPoint2.Y;
                lineinfo.CtrlPoint_2 = position;
                // Each edge has its own fixed colour, and both its lines use it. The start and end
                // lines of one edge differ only in Attribute.
                lineinfo.Color.R = 180;
                lineinfo.Color.G = 255;
                lineinfo.Color.B = 0;
                // Every line of every edge takes the same width from the current EbSetting,
                // narrowed to ushort.
                lineinfo.Width = (ushort)(_ebAdjustData.EbSetting.LineWidth);
                // Start lines are marked with Attribute 1 and end lines with Attribute 0. This is
                // the same for all four edges.
                lineinfo.Attribute = 1;
                markers.LineInfoList.Add(lineinfo);
                var leftEnd1 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd1")).Single();
                lineinfo = new MarkerLineInfo();
                position = new RmiaPosition2D();
                position.X = leftEnd1.X;
                position.Y = leftEnd1.Y;
                lineinfo.Anchor_1 = position;
                position = new RmiaPosition2D();
                position.X = _bezierLineLeftEnd.BezierPoint1.X;
                position.Y = _bezierLineLeftEnd.BezierPoint1.Y;
                lineinfo.CtrlPoint_1 = position;
                var leftEnd2 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd2")).Single();
                position = new RmiaPosition2D();
                position.X = leftEnd2.X;
                position.Y = leftEnd2.Y;
                lineinfo.Anchor_2 = position;
                position = new RmiaPosition2D();
                position.X = _bezierLineLeftEnd.BezierPoint2.X;
                position.Y = _bezierLineLeftEnd.BezierPoint2.Y;
                lineinfo.CtrlPoint_2 = position;
                lineinfo.Color.R = 180;
                lineinfo.Color.G = 255;
                lineinfo.Color.B = 0;
                lineinfo.Width = (ushort)(_ebAdjustData.EbSetting.LineWidth);
                lineinfo.Attribute = 0;
                markers.LineInfoList.Add(lineinfo);
            }
            // Bit 2 selects the upper edge. It is built the same way as the left edge, using the
            // Upper tags and the upper bezier lines.
            if ((_lineFlg & 2) != 0)
            {
                var upperStart1 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart1")).Single();
                lineinfo = new MarkerLineInfo();
                position = new RmiaPosition2D();
                position.X = upperStart1.X;
                position.Y = upperStart1.Y;
                lineinfo.Anchor_1 = position;
                position = new RmiaPosition2D();
                position.X = _bezierLineUpperStart.BezierPoint1.X;
                position.Y = _bezierLineUpperStart.BezierPoint1.Y;
                lineinfo.CtrlPoint_1 = position;
                var upperStart2 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart2")).Single();
                position = new RmiaPosition2D();
                position.X = upperStart2.X;
                position.Y = upperStart2.Y;
                lineinfo.Anchor_2 = position;
                position = new RmiaPosition2D();
                position.X = _bezierLineUpperStart.BezierPoint2.X;
                position.Y = _bezierLineUpperStart.BezierPoint2.Y;
                lineinfo.CtrlPoint_2 = position;
                lineinfo.Color.R = 0;
                lineinfo.Color.G = 255;
                lineinfo.Color.B = 255;
                lineinfo.Width = (ushort)(_ebAdjustData.EbSetting.LineWidth);
                lineinfo.Attribute = 1;
                markers.LineInfoList.Add(lineinfo);
                var upperEnd1 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd1")).Single();
                lineinfo = new MarkerLineInfo();
                position = new RmiaPosition2D();
                position.X = upperEnd1.X;
                position.Y = upperEnd1.Y;
                lineinfo.Anchor_1 = position;
                position = new RmiaPosition2D();
                position.X = _bezierLineUpperEnd.BezierPoint1.X;
                position.Y = _bezierLineUpperEnd.BezierPoint1.Y;
                lineinfo.CtrlPoint_1 = position;
                var upperEnd2 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd2")).Single();
                position = new RmiaPosition2D();
                position.X = upperEnd2.X;
                position.Y = upperEnd2.Y;
                lineinfo.Anchor_2 = position;
                position = new RmiaPosition2D();
                position.X = _bezierLineUpperEnd.BezierPoint2.X;
                position.Y = _bezierLineUpperEnd.BezierPoint2.Y;
                lineinfo.CtrlPoint_2 = position;
                lineinfo.Color.R = 0;
                lineinfo.Color.G = 255;
                lineinfo.Color.B = 255;
                lineinfo.Width = (ushort)(_ebAdjustData.EbSetting.LineWidth);
                lineinfo.Attribute = 0;
                markers.LineInfoList.Add(lineinfo);
            }
            // Bit 4 selects the right edge. It is built the same way, using the Right tags and the
            // right bezier lines.
            if ((_lineFlg & 4) != 0)
            {
                var rightStart1 = _anchorPointList.Where(o => o.Tag.Equals("RightStart1")).Single();
                lineinfo = new MarkerLineInfo();
                position = new RmiaPosition2D();
                position.X = rightStart1.X;
                position.Y = rightStart1.Y;
                lineinfo.Anchor_1 = position;
                position = new RmiaPosition2D();
                position.X = _bezierLineRightStart.BezierPoint1.X;
                position.Y = _bezierLineRightStart.BezierPoint1.Y;
                lineinfo.CtrlPoint_1 = position;
                var rightStart2 = _anchorPointList.Where(o => o.Tag.Equals("RightStart2")).Single();
                position = new RmiaPosition2D();
                position.X = rightStart2.X;
                position.Y = rightStart2.Y;
                lineinfo.Anchor_2 = position;
                position = new RmiaPosition2D();
                position.X = _bezierLineRightStart.BezierPoint2.X;
                position.Y = _bezierLineRightStart.BezierPoint2.Y;
                lineinfo.CtrlPoint_2 = position;
                lineinfo.Color.R = 255;
                lineinfo.Color.G = 128;
                lineinfo.Color.B = 128;
                lineinfo.Width = (ushort)(_ebAdjustData.EbSetting.LineWidth);
                lineinfo.Attribute = 1;
                markers.LineInfoList.Add(lineinfo);
                var rightEnd1 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd1")).Single();
                lineinfo = new MarkerLineInfo();
                position = new RmiaPosition2D();
                position.X = rightEnd1.X;
                position.Y = rightEnd1.Y;
                lineinfo.Anchor_1 = position;
                position = new RmiaPosition2D();
                position.X = _bezierLineRightEnd.BezierPoint1.X;
                position.Y = _bezierLineRightEnd.BezierPoint1.Y;
                lineinfo.CtrlPoint_1 = position;
                var rightEnd2 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd2")).Single();
                position = new RmiaPosition2D();
                position.X = rightEnd2.X;
                position.Y = rightEnd2.Y;
                lineinfo.Anchor_2 = position;
                position = new RmiaPosition2D();
                position.X = _bezierLineRightEnd.BezierPoint2.X;
                position.Y = _bezierLineRightEnd.BezierPoint2.Y;
                lineinfo.CtrlPoint_2 = position;
                lineinfo.Color.R = 255;
                lineinfo.Color.G = 128;
                lineinfo.Color.B = 128;
                lineinfo.Width = (ushort)(_ebAdjustData.EbSetting.LineWidth);
                lineinfo.Attribute = 0;
                markers.LineInfoList.Add(lineinfo);
            }
            // Bit 8 selects the lower edge. It is built the same way, using the Lower tags and the
            // lower bezier lines.
            if ((_lineFlg & 8) != 0)
            {
                var lowerStart1 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart1")).Single();
                lineinfo = new MarkerLineInfo();
                position = new RmiaPosition2D();
                position.X = lowerStart1.X;
                position.Y = lowerStart1.Y;
                lineinfo.Anchor_1 = position;
                position = new RmiaPosition2D();
                position.X = _bezierLineLowerStart.BezierPoint1.X;
                position.Y = _bezierLineLowerStart.BezierPoint1.Y;
                lineinfo.CtrlPoint_1 = position;
                var lowerStart2 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart2")).Single();
                position = new RmiaPosition2D();
                position.X = lowerStart2.X;
                position.Y = lowerStart2.Y;
                lineinfo.Anchor_2 = position;
                position = new RmiaPosition2D();
                position.X = _bezierLineLowerStart.BezierPoint2.X;
                position.Y = _bezierLineLowerStart.BezierPoint2.Y;
                lineinfo.CtrlPoint_2 = position;
                lineinfo.Color.R = 255;
                lineinfo.Color.G = 180;
                lineinfo.Color.B = 0;
                lineinfo.Width = (ushort)(_ebAdjustData.EbSetting.LineWidth);
                lineinfo.Attribute = 1;
                markers.LineInfoList.Add(lineinfo);
                var lowerEnd1 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd1")).Single();
                lineinfo = new MarkerLineInfo();
                position = new RmiaPosition2D();
                position.X = lowerEnd1.X;
                position.Y = lowerEnd1.Y;
                lineinfo.Anchor_1 = position;
                position = new RmiaPosition2D();
                position.X = _bezierLineLowerEnd.BezierPoint1.X;
                position.Y = _bezierLineLowerEnd.BezierPoint1.Y;
                lineinfo.CtrlPoint_1 = position;
                var lowerEnd2 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd2")).Single();
                position = new RmiaPosition2D();
                position.X = lowerEnd2.X;
                position.Y = lowerEnd2.Y;
                lineinfo.Anchor_2 = position;
                position = new RmiaPosition2D();
                position.X = _bezierLineLowerEnd.BezierPoint2.X;
                position.Y = _bezierLineLowerEnd.BezierPoint2.Y;
                lineinfo.CtrlPoint_2 = position;
                lineinfo.Color.R = 255;
                lineinfo.Color.G = 180;
                lineinfo.Color.B = 0;
                lineinfo.Width = (ushort)(_ebAdjustData.EbSetting.LineWidth);
                lineinfo.Attribute = 0;
                markers.LineInfoList.Add(lineinfo);
            }

            // 座標データ・ライン情報をワークフォルダに保存する
            SavePointsAndLines();

            // An empty list is returned when no edge bit is set, but the save above still runs.
            return markers;
        }

        /// <summary>
        /// 調整用マーカーデータをAPI経由でファームに送る
        /// </summary>
        /// <param name="marker"></param>
        private void SendMarkersData(IIAFmpVssLineMarker marker)
        {
            // Nothing is sent while edge blending is disabled. The caller gets no sign that the
            // markers were dropped.
            if (_ebAdjustData.EbSetting.Enable)
            {
                //調整用エッジブレンディングON && 調整用ラインON || 上書き調整用エッジブレンディングON && 上書き調整用ラインON
                if (((_ebAdjustData.EbSetting.ControlMode == (int)ControlMode.Marker && _showMarkersFlg) || (_ebAdjustData.EbSetting.ControlMode == (int)ControlMode.Retouching && _showRetouchMarkersFlg)))
                {
                    // Reached only when the active control mode's own show flag is set: Marker
                    // mode needs _showMarkersFlg and Retouching mode needs _showRetouchMarkersFlg.
                    // In any other mode nothing is sent.
                    _viewModel.SetEBVssLineMarker(marker);
                }
            }
        }

        /// <summary>
        /// bitmapデータをBitmapSource変換
        /// </summary>
        /// <param name="bitmap">ビットマップデータ</param>
        /// <returns>ビットマップソース</returns>
        private BitmapSource ConvertBitmapToBitmapSource(System.Drawing.Bitmap bitmap)
        {
            // The bitmap is round-tripped through BMP encoding in memory so that WPF can decode it
            // as an ordinary image stream.
            MemoryStream ms = new MemoryStream();
            bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
            // Rewinding is required because Save leaves the stream at its end; without it the
            // decoder would find no data to read.
            ms.Position = 0;

            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.StreamSource = ms;
            // OnLoad makes the decoder read all pixels during EndInit. The returned image
            // therefore no longer depends on the source bitmap, which MakeIndividualData disposes
            // right after this call.
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.EndInit();

            return bitmapImage;
        }

        /// <summary>
        /// ブレンディング範囲個別算出処理
        /// </summary>
        public void CalcIndividualBlending()
        {
            // Only raises the upload flag; no mask is computed in this method.
            _uploadIndividualFlag = true;
        }

        /// <summary>
        /// 個別計算
        /// </summary>
        /// <returns>計算ステータス</returns>
        private bool MakeIndividualData()
        {
            System.Drawing.Bitmap? bitmap = null;

            try
            {
                // The mask is computed at quarter resolution, with integer division. For example,
                // a 1920x1080 output gives a 480x270 buffer, and 1921 wide would also give 480.
                // The 0.25 passed below matches this scale.
                bitmap = new Bitmap(_resolutionInfo.Width / 4, _resolutionInfo.Height / 4, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                // Locking exposes the raw 32-bit ARGB buffer (Scan0 and Stride) so that the native
                // calls below can write pixels directly. The stride, not width times 4, must be
                // used to step between rows.
                var bmpData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                var destStride = bmpData.Stride;
                var imageFolder = ProjectManager.GetInstance().GetFmpSpace(fmpOutputObject) + _ebAdjustData.ImagePath;

                // For each edge, the mask call receives the start and end bezier points, an on/off
                // flag and that edge's gamma from slots 0 to 3. An edge is on only when its
                // _lineFlg bit is set and edge blending is enabled. ExportMaskPng then writes the
                // quarter-size buffer to the image path along with the full output size.
                var controller = new OpencvUtilController();

                // OverviewImageの作成
                controller.CalcIndividualBlendingMask(bmpData.Scan0, _resolutionInfo.Width / 4, _resolutionInfo.Height / 4, destStride, 0.25,
                                                      _bezierLineLeftStart.GetPoints(), _bezierLineLeftEnd.GetPoints(), ((_lineFlg & 1) != 0 && _ebAdjustData.EbSetting.Enable), _gammaList[0],
                                                      _bezierLineUpperStart.GetPoints(), _bezierLineUpperEnd.GetPoints(), ((_lineFlg & 2) != 0 && _ebAdjustData.EbSetting.Enable), _gammaList[1],
                                                      _bezierLineRightStart.GetPoints(), _bezierLineRightEnd.GetPoints(), ((_lineFlg & 4) != 0 && _ebAdjustData.EbSetting.Enable), _gammaList[2],
                                                      _bezierLineLowerStart.GetPoints(), _bezierLineLowerEnd.GetPoints(), ((_lineFlg & 8) != 0 && _ebAdjustData.EbSetting.Enable), _gammaList[3]);

                // マスク画像を出力する
                controller.ExportMaskPng(bmpData.Scan0, _resolutionInfo.Width / 4,
                                         _resolutionInfo.Height / 4, destStride, 0, 0, _resolutionInfo.Width, _resolutionInfo.Height, imageFolder);

                // Bits must be unlocked before the bitmap is saved to a stream in
                // ConvertBitmapToBitmapSource, since GDI+ will not save a locked bitmap.
                bitmap.UnlockBits(bmpData);

                // オーバービューに表示
                _backgroundImage.Source = ConvertBitmapToBitmapSource(bitmap);

                // On success, the mask file has been written and the overview shows the new mask.
                return true;
            }
            catch
            {
                // Any failure in allocation, native calls or conversion is reported only as false;
                // the exception itself is discarded.
                return false;
            }
            finally
            {
                if (bitmap != null)
                {
                    // The GDI+ bitmap is disposed on every path. The overview image stays valid
                    // because it was fully decoded with OnLoad.
                    bitmap.Dispose();
                    bitmap = null;
                }
            }
        }

        /// <summary>
        /// 親富範囲調整処理
        /// </summary>
        private void CalcContentBlending()
        {
            // _uploadContentFlag is set before the dialog and is not cleared in this method.
            _uploadContentFlag = true;

            // The calculation runs inside the progress dialog. The UI update is sent through the
            // dispatcher because WPF elements may only be touched from the thread that owns them.
            ProgressBarWindow.ShowDialog(() =>
            {
                // コンテンツ親富計算
                if (this.MakeContentData())
                {
                    // The work-space image is uploaded only when MakeContentData reports success.
                    _viewModel.UploadData(ProjectManager.GetInstance().GetFmpSpace(fmpOutputObject) + _ebAdjustData.ImagePath);
                }

                // The overview image is reloaded even when the calculation failed, so it shows
                // whatever file is currently at the image path.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var imageFolder = ProjectManager.GetInstance().GetFmpSpace(fmpOutputObject) + _ebAdjustData.ImagePath;

                    _backgroundImage.Source = GetImage(imageFolder);
                });
            });
        }

        /// <summary>
        /// 色味調整処理
        /// </summary>
        public void CalcGammaBlending()
        {
            // Only raises the upload flag; MakeGammaData is not called here.
            _uploadGammaFlag = true;
        }

        /// <summary>
        /// Applies the hand-drawn fix or erase path to the mask image, uploads the result and then
        /// resets the drawing state so that a new path can be started.
        /// </summary>
        public void CalcFixBlending()
        {
            _uploadFixFlag = true;

            // The fix and upload run under the progress dialog; the path reset happens afterwards
            // on the UI thread.
            ProgressBarWindow.ShowDialog(() =>
            {
                // 修正
                if (this.MakeFixData())
                {
                    _viewModel.UploadData(ProjectManager.GetInstance().GetFmpSpace(fmpOutputObject) + _ebAdjustData.ImagePath);
                }

                Application.Current.Dispatcher.Invoke(() =>
                {
                    var imageFolder = ProjectManager.GetInstance().GetFmpSpace(fmpOutputObject) + _ebAdjustData.ImagePath;
                    _backgroundImage.Source = GetImage(imageFolder);

                    // 修正用パスを初期化
                    _fixPoints.Clear();
                    // The drawn path shape is removed from the grid, but the _currentPath
                    // reference itself is kept. _fixPoints is emptied just above, so the next fix
                    // starts with no points.
                    if (_currentPath != null)
                    {
                        gridContainer.Children.Remove(_currentPath);
                    }
                    _isCurrentPathClose = false;
                });
            });
            // The flag is cleared once ShowDialog returns. It is set only for the duration of this
            // fix.
            _uploadFixFlag = false;
        }

        /// <summary>
        /// 親富データ作成
        /// </summary>
        /// <returns>計算ステータス</returns>
        private bool MakeContentData()
        {
            // Stays false when there is no current output or no content area for it. Otherwise it
            // becomes true even if no geometry loaded and no blend ran.
            bool ret = false;

            if (fmpOutputObject != null)
            {
                var imageFolder = ProjectManager.GetInstance().GetFmpSpace(fmpOutputObject) + _ebAdjustData.ImagePath;
                var contentAreas = MasterDataManager.Default.GetContentAreasByFmpOutputId(fmpOutputObject.ObjId);

                if (contentAreas != null)
                {
                    var controller = new IIAAutoEdgeBlendNative();

                    // The engine handle from InitLibrary is passed to every native call below and
                    // released by FinishLibrary.
                    var engine = controller.InitLibrary();

                    var geoArray = new List<IntPtr>();
                    int fmpNumber = -1;
                    // The first pass loads the geometry of every projector in the content area's
                    // layout, so the native blend can use all neighbouring outputs and not only
                    // this one.
                    foreach (var pjItem in contentAreas.PjLayoutInfo.PjLayoutList)
                    {
                        if (pjItem.DevicseID.Count > 0)
                        {
                            // Only the first device ID of each layout entry is used; entries with
                            // no device ID are skipped.
                            var deviceId = pjItem.DevicseID[0];

                            // 製品情報取得
                            var fmpObj = MasterDataManager.Default.GetObject(deviceId) as FmpOutput;
                            if (fmpObj != null)
                            {
                                //ジオメトリオブジェクトのパスを取得
                                string geoPath = ProjectManager.GetInstance().GetFmpSpace(fmpObj) + "manual_Geo.obj";
                                //ジオメトリオブジェクトを読み込んでデータを読み書きする
                                var GeoPoint = controller.LoadGeoObjDataFromFile(engine, geoPath, ref IIAAutoEdgeBlendNative.DefaultTblSize);
                                //ジオメトリオブジェクトの解像度情報を更新する
                                if (GeoPoint != IntPtr.Zero)
                                {
                                    // Each loaded geometry is given its own device's resolution,
                                    // not the resolution of the current output.
                                    RmiaUnitSize RmiaUnitSize = new RmiaUnitSize();
                                    RmiaUnitSize.HorSize = fmpObj.FmpInfo.ResolutionInfo.Width;
                                    RmiaUnitSize.VerSize = fmpObj.FmpInfo.ResolutionInfo.Height;
                                    controller.SetGeoObjDataPjResolution(engine, GeoPoint, ref RmiaUnitSize);
                                    // Records the current output's position among the geometries
                                    // that loaded. For example, if the layout is A, B, C with B
                                    // current and A's file fails to load, geoArray becomes [B, C]
                                    // and fmpNumber is 0.
                                    if (fmpNumber < 0 && fmpOutputObject.ObjId.Equals(deviceId))
                                    {
                                        fmpNumber = geoArray.Count;
                                    }
                                    // Only handles that loaded are added, so positions in geoArray
                                    // can differ from positions in the layout list.
                                    geoArray.Add(GeoPoint);
                                }
                            }
                        }
                    }

                    // With no geometry loaded, no blend runs and the library is still finished
                    // below.
                    if (geoArray.Count > 0)
                    {
                        // fmpNumber is the position of this output's geometry in geoArray. The
                        // native blend for this output receives that position, and is skipped
                        // when this output's geometry did not load.
                        foreach (var pjitem in contentAreas.PjLayoutInfo.PjLayoutList)
                        {
                            if (pjitem.DevicseID.Count > 0)
                            {
                                var deviceId = pjitem.DevicseID[0];
                                // Only the first layout entry whose device is the current output
                                // is handled, and the loop breaks after it. The geometry list is
                                // cleared inside this branch, whether or not the blend ran.
                                if (fmpOutputObject.ObjId.Equals(deviceId))
                                {
                                    var deIndex = BaseController.GetFmpOutputIndex(fmpOutputObject.ObjId);
                                    //コンテンツレイヤ画像の出力を行う
                                    if (fmpNumber >= 0)
                                    {
                                        // All loaded geometries are passed together with the
                                        // content gamma from slot 4, and the output is written to
                                        // this output's image path.
                                        controller.RunAutoEdgeBlendOne(engine, geoArray.ToArray(), (uint)geoArray.Count, _gammaList[4], true, true, imageFolder, fmpNumber);
                                    }
                                    //一時バッファのジオメトリオブジェクトをクリアする
                                    controller.ClearGeoObjDataList(engine, geoArray.ToArray(), (uint)geoArray.Count);
                                    break;
                                }
                            }
                        }
                    }

                    // FinishLibrary runs whenever a content area was found, after the geometries
                    // have been handled.
                    controller.FinishLibrary(engine);

                    // Success here means only that the native pass was reached without an
                    // exception. It does not mean an image was produced.
                    ret = true;
                }
            }

            return (ret);
        }

        /// <summary>
        /// ガンマデータ作成
        /// </summary>
        /// <returns>計算ステータス</returns>
        private bool MakeGammaData()
        {
            // Returns true whenever a content area exists for the current output, even if the mask
            // file was missing and nothing was recalculated.
            bool ret = false;

            if (fmpOutputObject != null)
            {
                var imageFolder = ProjectManager.GetInstance().GetFmpSpace(fmpOutputObject) + _ebAdjustData.ImagePath;
                // imageDir is the output's work space without ImagePath. The existence check and
                // UpdateEdgeBlendMask both use this directory, while the reload below uses the
                // full image path.
                var imageDir = ProjectManager.GetInstance().GetFmpSpace(fmpOutputObject);
                var contentAreas = MasterDataManager.Default.GetContentAreasByFmpOutputId(fmpOutputObject.ObjId);

                if (contentAreas != null)
                {
                    // The gamma update needs an existing ContentEdgeBlend.png in the work space;
                    // without it, only the overview reload below takes place.
                    if (File.Exists(imageDir + "ContentEdgeBlend.png"))
                    {
                        var controller = new IIAAutoEdgeBlendNative();

                        var engine = controller.InitLibrary();

                        // The mask is updated with the content gamma from slot 4, the same value
                        // used by RunAutoEdgeBlendOne.
                        controller.UpdateEdgeBlendMask(engine, _gammaList[4], imageDir);

                        controller.FinishLibrary(engine);
                    }

                    // _backgroundImage is set directly here, without the dispatcher, so this
                    // method has to run on the UI thread.
                    _backgroundImage.Source = GetImage(imageFolder);

                    ret = true;
                }
            }

            return (ret);
        }

        /// <summary>
        /// 親富データ修正
        /// </summary>
        /// <returns>計算ステータス</returns>
        private bool MakeFixData()
        {
            // Only a missing current output makes this return false. Every other path, including
            // an edit mode that applies nothing, returns true.
            bool ret = false;

            if (fmpOutputObject != null)
            {
                var imageFolder = ProjectManager.GetInstance().GetFmpSpace(fmpOutputObject) + _ebAdjustData.ImagePath;

                // One undo copy is kept. Each fix overwrites the previous _undo file before the
                // new edit is applied.
                if (File.Exists(imageFolder))
                {
                    // 修正用パスのアンドゥ用
                    File.Copy(imageFolder, imageFolder + "_undo", true);
                }

                var controller = new OpencvUtilController();

                var pointxy = new List<OpencvPoint>();
                // Each drawn point is shifted by _overViewSize on both axes to map it into image
                // coordinates. For example, with _overViewSize 50 the point (150, 80) becomes
                // (100, 30).
                for (int ii = 0; ii < _fixPoints.Count; ii++)
                {
                    OpencvPoint point;
                    point.X = _fixPoints[ii].X - _overViewSize;
                    point.Y = _fixPoints[ii].Y - _overViewSize;
                    pointxy.Add(point);
                }

                // 消しゴムと描画の判定
                if (_editMode == EditMode.Fix)
                {
                    // Fix mode draws the path into the mask image; the last argument is false.
                    controller.FixFmpEdgeBlendingImage(imageFolder, pointxy.ToArray(), pointxy.Count, false);
                }
                else if (_editMode == EditMode.Erase)
                {
                    // Erase mode uses the same call with true. Any other edit mode leaves the
                    // image unchanged, although the undo copy has already been made.
                    controller.FixFmpEdgeBlendingImage(imageFolder, pointxy.ToArray(), pointxy.Count, true);
                }

                // The return value does not report whether the native fix call succeeded.
                ret = true;
            }

            return (ret);
        }
    }
}
