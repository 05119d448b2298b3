/*
 * Builds the edge-blending marker data and mask images for this panel, and switches its toolbar
 * between select and Bezier mode. MakeMarkersData turns the tagged anchor points and Bezier
 * control points of each side enabled in _lineFlg into start and end marker lines, and also saves
 * the points. SendMarkersData passes that marker to the view model only when blending is enabled,
 * in control mode 0, with markers shown. The Calc methods only raise upload flags and do no work
 * themselves. The Make methods do the work: a quarter-resolution OpenCV mask, a native auto edge
 * blend over the shared content area, or a native gamma update of the existing mask. Each Make
 * method that succeeds replaces _backgroundImage.Source with the new mask.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using Wpf.Ui.Common;
using Wpf.Ui.Controls;
using IIAController.Controller;
using System.IO.Compression;
using System.Drawing.Drawing2D;
using IIAService;
using GarvoLio.Data;

namespace LorviZa.Views.Pages.Object.Device.FMP
{
    /// <summary>
    /// Fmp3DSimEdgeBlendingPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class Fmp3DSimEdgeBlendingPanel : UiPage
    {
        #region markersData送信用データ編集

        /// <summary>
        /// markersData送信用データ編集
        /// </summary>
        private IIAFmpVssLineMarker MakeMarkersData()
        {
            // Sides are appended in the order left, upper, right, lower, and each enabled side
            // adds a start line and then an end line, so with all four side bits set this method
            // adds eight lines.
            var lineInfoData = new IIAFmpVssLineMarker(3);
            // Each Single() call throws if no anchor or more than one anchor carries the tag, so
            // every enabled side needs exactly one anchor per tag in _anchorPointList.
            if ((_lineFlg & (int)LineFlgBit.LeftBit) != 0)
            {
                // A start line pairs the LeftStart1 and LeftStart2 anchors with the two control
                // points of _bezierLineLeftStart.
                var lineInfo = new MarkerLineInfo();
                var leftStartAnchorPoint1 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart1")).Single();
                lineInfo.Anchor_1 = new RmiaPosition2D() { X = leftStartAnchorPoint1.X, Y = leftStartAnchorPoint1.Y };
                lineInfo.CtrlPoint_1 = new RmiaPosition2D() { X = _bezierLineLeftStart.BezierPoint1.X, Y = _bezierLineLeftStart.BezierPoint1.Y };
                var leftStartAnchorPoint2 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart2")).Single();
                lineInfo.Anchor_2 = new RmiaPosition2D() { X = leftStartAnchorPoint2.X, Y = leftStartAnchorPoint2.Y };
                lineInfo.CtrlPoint_2 = new RmiaPosition2D() { X = _bezierLineLeftStart.BezierPoint2.X, Y = _bezierLineLeftStart.BezierPoint2.Y };
                // Both lines of a side share one color, here (180, 255, 0), so each side is told
                // apart by color alone.
                lineInfo.Color.R = 180;
                lineInfo.Color.G = 255;
                lineInfo.Color.B = 0;
                lineInfo.Width = (ushort)_ebAdjustData.EbSetting.LineWidth;
                // Start lines get Attribute 1 and end lines get Attribute 0, on every side.
                lineInfo.Attribute = 1;
                lineInfoData.LineInfoList.Add(lineInfo);

                // The end line is built the same way from the LeftEnd tags and _bezierLineLeftEnd.
                var leftEndAnchorPoint1 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd1")).Single();
                lineInfo = new MarkerLineInfo();
                lineInfo.Anchor_1 = new RmiaPosition2D() { X = leftEndAnchorPoint1.X, Y = leftEndAnchorPoint1.Y };
                lineInfo.CtrlPoint_1 = new RmiaPosition2D() { X = _bezierLineLeftEnd.BezierPoint1.X, Y = _bezierLineLeftEnd.BezierPoint1.Y };
                var leftEndAnchorPoint2 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd2")).Single();
                lineInfo.Anchor_2 = new RmiaPosition2D() { X = leftEndAnchorPoint2.X, Y = leftEndAnchorPoint2.Y };
                lineInfo.CtrlPoint_2 = new RmiaPosition2D() { X = _bezierLineLeftEnd.BezierPoint2.X, Y = _bezierLineLeftEnd.BezierPoint2.Y };
                lineInfo.Color.R = 180;
                lineInfo.Color.G = 255;
                lineInfo.Color.B = 0;
                lineInfo.Width = (ushort)_ebAdjustData.EbSetting.LineWidth;
                lineInfo.Attribute = 0;
                lineInfoData.LineInfoList.Add(lineInfo);
            }
            // The upper side uses color (0, 255, 255).
            if ((_lineFlg & (int)LineFlgBit.UpperBit) != 0)
            {
                var upperStartAnchorPoint1 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart1")).Single();
                var lineInfo = new MarkerLineInfo();
                
                lineInfo.Anchor_1 = new RmiaPosition2D() { X = upperStartAnchorPoint1.X, Y = upperStartAnchorPoint1.Y };
                lineInfo.CtrlPoint_1 = new RmiaPosition2D() { X = _bezierLineUpperStart.BezierPoint1.X, Y = _bezierLineUpperStart.BezierPoint1.Y };
                var upperStartAnchorPoint2 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart2")).Single();
                lineInfo.Anchor_2 = new RmiaPosition2D() { X = upperStartAnchorPoint2.X, Y = upperStartAnchorPoint2.Y };
                lineInfo.CtrlPoint_2 = new RmiaPosition2D() { X = _bezierLineUpperStart.BezierPoint2.X, Y = _bezierLineUpperStart.BezierPoint2.Y };
                lineInfo.Color.R = 0;
                lineInfo.Color.G = 255;
                lineInfo.Color.B = 255;
                lineInfo.Width = (ushort)_ebAdjustData.EbSetting.LineWidth;
                lineInfo.Attribute = 1;
                lineInfoData.LineInfoList.Add(lineInfo);

                lineInfo = new MarkerLineInfo();
                var upperEndAnchorPoint1 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd1")).Single();
                lineInfo.Anchor_1 = new RmiaPosition2D() { X = upperEndAnchorPoint1.X, Y = upperEndAnchorPoint1.Y };
                lineInfo.CtrlPoint_1 = new RmiaPosition2D() { X = _bezierLineUpperEnd.BezierPoint1.X, Y = _bezierLineUpperEnd.BezierPoint1.Y };
                var upperEndAnchorPoint2 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd2")).Single();
                lineInfo.Anchor_2 = new RmiaPosition2D() { X = upperEndAnchorPoint2.X, Y = upperEndAnchorPoint2.Y };
                lineInfo.CtrlPoint_2 = new RmiaPosition2D() { X = _bezierLineUpperEnd.BezierPoint2.X, Y = _bezierLineUpperEnd.BezierPoint2.Y };
                lineInfo.Color.R = 0;
                lineInfo.Color.G = 255;
                lineInfo.Color.B = 255;
                lineInfo.Width = (ushort)_ebAdjustData.EbSetting.LineWidth;
                lineInfo.Attribute = 0;
                lineInfoData.LineInfoList.Add(lineInfo);
            }
            // The right side uses color (255, 128, 128).
            if ((_lineFlg & (int)LineFlgBit.RightBit) != 0)
            {
                var rightStartAnchorPoint1 = _anchorPointList.Where(o => o.Tag.Equals("RightStart1")).Single();
                var lineInfo = new MarkerLineInfo();
                lineInfo.Anchor_1 = new RmiaPosition2D() { X = rightStartAnchorPoint1.X, Y = rightStartAnchorPoint1.Y };
                lineInfo.CtrlPoint_1 = new RmiaPosition2D() { X = _bezierLineRightStart.BezierPoint1.X, Y = _bezierLineRightStart.BezierPoint1.Y };
                var rightStartAnchorPoint2 = _anchorPointList.Where(o => o.Tag.Equals("RightStart2")).Single();
                lineInfo.Anchor_2 = new RmiaPosition2D() { X = rightStartAnchorPoint2.X, Y = rightStartAnchorPoint2.Y };
                lineInfo.CtrlPoint_2 = new RmiaPosition2D() { X = _bezierLineRightStart.BezierPoint2.X, Y = _bezierLineRightStart.BezierPoint2.Y };
                lineInfo.Color.R = 255;
                lineInfo.Color.G = 128;
                lineInfo.Color.B = 128;
                lineInfo.Width = (ushort)_ebAdjustData.EbSetting.LineWidth;
                lineInfo.Attribute = 1;
                lineInfoData.LineInfoList.Add(lineInfo);

                lineInfo = new MarkerLineInfo();
                var rightEndAnchorPoint1 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd1")).Single();
                lineInfo.Anchor_1 = new RmiaPosition2D() { X = rightEndAnchorPoint1.X, Y = rightEndAnchorPoint1.Y };
                lineInfo.CtrlPoint_1 = new RmiaPosition2D() { X = _bezierLineRightEnd.BezierPoint1.X, Y = _bezierLineRightEnd.BezierPoint1.Y };
                var rightEndAnchorPoint2 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd2")).Single();
                lineInfo.Anchor_2 = new RmiaPosition2D() { X = rightEndAnchorPoint2.X, Y = rightEndAnchorPoint2.Y };
                lineInfo.CtrlPoint_2 = new RmiaPosition2D() { X = _bezierLineRightEnd.BezierPoint2.X, Y = _bezierLineRightEnd.BezierPoint2.Y };
                lineInfo.Color.R = 255;
                lineInfo.Color.G = 128;
                lineInfo.Color.B = 128;
                lineInfo.Width = (ushort)_ebAdjustData.EbSetting.LineWidth;
                lineInfo.Attribute = 0;
                lineInfoData.LineInfoList.Add(lineInfo);
            }
            // The lower side uses color (255, 180, 0).
            if ((_lineFlg & (int)LineFlgBit.LowerBit) != 0)
            {
                var lowerStartAnchorPoint1 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart1")).Single();
                var lineInfo = new MarkerLineInfo();
                lineInfo.Anchor_1 = new RmiaPosition2D() { X = lowerStartAnchorPoint1.X, Y = lowerStartAnchorPoint1.Y };
                lineInfo.CtrlPoint_1 = new RmiaPosition2D() { X = _bezierLineLowerStart.BezierPoint1.X, Y = _bezierLineLowerStart.BezierPoint1.Y };
                var lowerStartAnchorPoint2 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart2")).Single();
                lineInfo.Anchor_2 = new RmiaPosition2D() { X = lowerStartAnchorPoint2.X, Y = lowerStartAnchorPoint2.Y };
                lineInfo.CtrlPoint_2 = new RmiaPosition2D() { X = _bezierLineLowerStart.BezierPoint2.X, Y = _bezierLineLowerStart.BezierPoint2.Y };
                lineInfo.Color.R = 255;
                lineInfo.Color.G = 180;
                lineInfo.Color.B = 0;
                lineInfo.Width = (ushort)_ebAdjustData.EbSetting.LineWidth;
                lineInfo.Attribute = 1;
                lineInfoData.LineInfoList.Add(lineInfo);

                lineInfo = new MarkerLineInfo();
                var lowerEndAnchorPoint1 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd1")).Single();
                lineInfo.Anchor_1 = new RmiaPosition2D() { X = lowerEndAnchorPoint1.X, Y = lowerEndAnchorPoint1.Y };
                lineInfo.CtrlPoint_1 = new RmiaPosition2D() { X = _bezierLineLowerEnd.BezierPoint1.X, Y = _bezierLineLowerEnd.BezierPoint1.Y };
                var lowerEndAnchorPoint2 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd2")).Single();
                lineInfo.Anchor_2 = new RmiaPosition2D() { X = lowerEndAnchorPoint2.X, Y = lowerEndAnchorPoint2.Y };
                lineInfo.CtrlPoint_2 = new RmiaPosition2D() { X = _bezierLineLowerEnd.BezierPoint2.X, Y = _bezierLineLowerEnd.BezierPoint2.Y };
                lineInfo.Color.R = 255;
                lineInfo.Color.G = 180;
                lineInfo.Color.B = 0;
                lineInfo.Width = (ushort)_ebAdjustData.EbSetting.LineWidth;
                lineInfo.Attribute = 0;
                lineInfoData.LineInfoList.Add(lineInfo);
            }
            //ebAdjustData.json 保存
            SavePointsAndLines();

            return lineInfoData;
        }

        #endregion

        #region markersData送信前チェック

        /// <summary>
        /// markersData送信前チェック
        /// </summary>
        private void SendMarkersData(IIAFmpVssLineMarker marker)
        {
            //エッジブレンディング："有効","制御モード=0","マーカー表示"なら　
            if (_ebAdjustData.EbSetting.Enable == true && _ebAdjustData.EbSetting.ControlMode == 0 && _showMarkersFlg)
            {
                // The view-model method is named by a string, so renaming SetEBVssLineMarker there
                // is not caught at compile time.
                Utilities.Utilities.InvokeMethod(this._viewModel, "SetEBVssLineMarker", new object[] { marker });
            }
        }
        #endregion

        /// <summary>
        /// Encodes the GDI+ bitmap as BMP into memory and decodes it with BitmapImage. It returns
        /// null for a null input.
        /// </summary>
        private BitmapSource ConvertBitmapToBitmapSource(Bitmap bitmap)
        {
            if (bitmap == null)
            {
                return null;
            }
            BitmapImage bitmapImage = new BitmapImage();
            MemoryStream stream = new MemoryStream();
            bitmap.Save(stream, ImageFormat.Bmp);
            // Save leaves the stream at its end, so without this rewind the decoder would read no
            // data.
            stream.Position = 0;

            bitmapImage.BeginInit();
            bitmapImage.StreamSource = stream;
            // OnLoad decodes all pixels at EndInit, so the result no longer needs the source
            // Bitmap and the caller can dispose it.
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.EndInit();
            // ここでディスポーズすると、親の表示までおぼつかなくなる
            return bitmapImage;
        }

        /// <summary>
        /// 干渉領域データを作成
        /// </summary>
        public void CalcIndividualBlending()
        {
            // Only raises the flag; no mask is computed here.
            _uploadIndividualFlag = true;
        }
        /// <summary>
        /// Returns true when the mask was computed, exported and shown. Any exception is swallowed
        /// and gives false.
        /// </summary>
        private bool MakeIndividualData()
        {
            Bitmap ortImage = null;
            try
            {
                // The working image is a quarter of the output resolution, and integer division
                // truncates it. For example, 1920x1080 gives 480x270, and a width of 1366 gives
                // 341. The 0.25 scale passed below matches this size.
                ortImage = new Bitmap(_resolutionInfo.Width / 4, _resolutionInfo.Height / 4, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                // Locking exposes the raw 32bpp buffer (Scan0) to the native calls. The stride is
                // the real row length in bytes, for example 480 × 4 = 1920.
                var ortBmpData = ortImage.LockBits(new System.Drawing.Rectangle(0, 0, ortImage.Width, ortImage.Height), ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                var ortExtBmpStep = ortBmpData.Stride;

                // マスク画像のパス
                string maskImagePath = ProjectManager.GetInstance().GetObjectSpace(_baseObject) + _ebAdjustData.ImagePath;

                var opencvUtilController = new OpencvUtilController();
                // A side is blended only when both its _lineFlg bit and the global Enable are set.
                // _gammaList[0] to [3] hold the gammas for left, upper, right and lower in that
                // order.
                opencvUtilController.CalcIndividualBlendingMask(
                    ortBmpData.Scan0, _resolutionInfo.Width / 4, _resolutionInfo.Height / 4, ortExtBmpStep, 0.25,
                    _bezierLineLeftStart.GetPoints(), _bezierLineLeftEnd.GetPoints(), ((_lineFlg & (int)LineFlgBit.LeftBit) != 0 && _ebAdjustData.EbSetting.Enable), _gammaList[0],
                    _bezierLineUpperStart.GetPoints(), _bezierLineUpperEnd.GetPoints(), ((_lineFlg & (int)LineFlgBit.UpperBit) != 0 && _ebAdjustData.EbSetting.Enable), _gammaList[1],
                    _bezierLineRightStart.GetPoints(), _bezierLineRightEnd.GetPoints(), ((_lineFlg & (int)LineFlgBit.RightBit) != 0 && _ebAdjustData.EbSetting.Enable), _gammaList[2],
                    _bezierLineLowerStart.GetPoints(), _bezierLineLowerEnd.GetPoints(), ((_lineFlg & (int)LineFlgBit.LowerBit) != 0 && _ebAdjustData.EbSetting.Enable), _gammaList[3]
                );
                // The export receives both the quarter-size buffer and the full output resolution,
                // and writes to the same maskImagePath that the other Make methods use.
                opencvUtilController.ExportMaskPng(ortBmpData.Scan0, _resolutionInfo.Width / 4, _resolutionInfo.Height / 4, ortExtBmpStep, 0, 0, _resolutionInfo.Width, _resolutionInfo.Height, maskImagePath);
                // The bits are unlocked before ConvertBitmapToBitmapSource saves the bitmap to a
                // stream.
                ortImage.UnlockBits(ortBmpData);

                // マスクの背景画像を表示用の物に変換
                _backgroundImage.Source = ConvertBitmapToBitmapSource(ortImage);

                return true;
            }
            catch
            {

            }
            finally
            {
                // Disposing here does not blank the displayed image, because the OnLoad cache
                // already holds its own decoded pixels.
                if (ortImage != null)
                {
                    ortImage.Dispose();
                    ortImage = null;
                }
            }

            return false;
        }

        /// <summary>
        /// コンテンツエリア調整データを作成
        /// </summary>
        private void CalcContentBlending()
        {
            // Only raises the flag; MakeContentData does the work.
            _uploadContentFlag = true;
        }

        /// <summary>
        /// ガンマ調整データを作成
        /// </summary>
        public void CalcGammaBlending()
        {
            // Only raises the flag; MakeGammaData does the work.
            _uploadGammaFlag = true;
        }

        /// <summary>
        /// コンテンツエリア調整データを作成
        /// </summary>
        private bool MakeContentData()
        {
            // Stays false when there is no base object or the output belongs to no simulated
            // content area.
            bool retFlg = false;

            if (_baseObject != null)
            {
                // マスク画像のパス
                string maskImagePath = ProjectManager.GetInstance().GetObjectSpace(_baseObject) + _ebAdjustData.ImagePath;

                // Returning here happens before InitLibrary, so no native handle needs releasing.
                var simContent = MasterDataManager.Default.GetSimContentAreasByFmpOutputId(_baseObject.ObjId);
                if (simContent == null)
                {
                    return retFlg;
                }

                IIAAutoEdgeBlendNative iiaAutoEdgeBlendNative = new IIAAutoEdgeBlendNative();

                // Every later native call uses this handle, and FinishLibrary releases it at the
                // end of this branch.
                IntPtr handle = iiaAutoEdgeBlendNative.InitLibrary();
                List<IntPtr> geoObjInfoList = new List<IntPtr>();
                int fmpNo = -1;
                // The first pass loads the geometry of every projector in the content area, using
                // each layout's first device ID only. Layouts with no device, objects that are not
                // FmpOutput, and failed loads are skipped, so list positions can differ from
                // layout positions.
                foreach (var pjLayout in simContent.PjLayoutInfo.PjLayoutList)
                {
                    if (pjLayout.DevicseID.Count > 0)
                    {
                        var devicseId = pjLayout.DevicseID[0];
                        if (MasterDataManager.Default.GetObject(devicseId) is FmpOutput fmpOutput)
                        {
                            // Each output's geometry is read from the manual_Geo.obj file in that
                            // output's own object space.
                            string fmpGeoObjPath = ProjectManager.GetInstance().GetObjectSpace(fmpOutput) + "manual_Geo.obj";
                            var geoObjInfo = iiaAutoEdgeBlendNative.LoadGeoObjDataFromFile(handle, fmpGeoObjPath, ref IIAAutoEdgeBlendNative.DefaultTblSize);
                            if (geoObjInfo != IntPtr.Zero)
                            {
                                RmiaUnitSize unitSize = new RmiaUnitSize();
                                unitSize.HorSize = fmpOutput.FmpInfo.ResolutionInfo.Width;
                                unitSize.VerSize = fmpOutput.FmpInfo.ResolutionInfo.Height;
                                // Each geometry is given the resolution of its own output, not of
                                // the base object.
                                iiaAutoEdgeBlendNative.SetGeoObjDataPjResolution(handle, geoObjInfo, ref unitSize);
                                // fmpNo records where this output's geometry sits in the list, and
                                // only the first match counts. For example, if layout A has no
                                // device and layout B is this output, B's geometry is at index 0,
                                // so fmpNo = 0.
                                if (fmpNo < 0 && _baseObject.ObjId.Equals(devicseId))
                                {
                                    fmpNo = geoObjInfoList.Count;
                                }
                                geoObjInfoList.Add(geoObjInfo);
                            }
                        }
                    }
                }

                if (geoObjInfoList.Count > 0)
                {
                    // 対象のRDFMPに絞ってエッジブレンドを実行
                    foreach (var pjLayout in simContent.PjLayoutInfo.PjLayoutList)
                    {
                        if (pjLayout.DevicseID.Count > 0)
                        {
                            var devicseId = pjLayout.DevicseID[0];
                            if (_baseObject.ObjId.Equals(devicseId))
                            {
                                BaseController.GetFmpOutputIndex(_baseObject.ObjId);
                                // fmpNo is the position of this output's geometry in
                                // geoObjInfoList, and the blend is skipped when that geometry did
                                // not load. _gammaList[4] is the gamma for the shared content area.
                                if (fmpNo >= 0)
                                {
                                    // _gammaList[4] is the gamma for the shared content area. The
                                    // result is written to maskImagePath.
                                    iiaAutoEdgeBlendNative.RunAutoEdgeBlendOne(handle, geoObjInfoList.ToArray(), (uint)geoObjInfoList.Count, _gammaList[4], true, true, maskImagePath, fmpNo);
                                }
                                // Releases the loaded geometry objects after the blend and before
                                // the library is finished.
                                iiaAutoEdgeBlendNative.ClearGeoObjDataList(handle, geoObjInfoList.ToArray(), (uint)geoObjInfoList.Count);
                                break;
                            }
                        }
                    }
                }

                iiaAutoEdgeBlendNative.FinishLibrary(handle);

                // The mask is reloaded from disk so that the panel shows the native result.
                _backgroundImage.Source = GetImage(maskImagePath);
                retFlg = true;
            }
            return retFlg;
        }

        /// <summary>
        /// ガンマ調整データを作成
        /// </summary>
        private bool MakeGammaData()
        {
            // Stays false when there is no base object or the output has no simulated content
            // area.
            bool retFlg = false;

            // マスク画像のパス
            if (_baseObject != null)
            {
                string maskImagePath = ProjectManager.GetInstance().GetObjectSpace(_baseObject) + _ebAdjustData.ImagePath;

                // The native update receives the object-space folder, while the display below
                // reads the mask file at maskImagePath inside it.
                string iiaDataPath = ProjectManager.GetInstance().GetObjectSpace(_baseObject);

                // Returning here happens before InitLibrary, so no native handle is opened.
                if (MasterDataManager.Default.GetSimContentAreasByFmpOutputId(_baseObject.ObjId) == null)
                {
                    return retFlg;
                }

                IIAAutoEdgeBlendNative iiaAutoEdgeBlendNative = new IIAAutoEdgeBlendNative();

                IntPtr handle = iiaAutoEdgeBlendNative.InitLibrary();

                // Only the content-area gamma _gammaList[4] is reapplied. No geometry is loaded,
                // so this relies on files already in the object-space folder.
                iiaAutoEdgeBlendNative.UpdateEdgeBlendMask(handle, _gammaList[4], iiaDataPath);

                iiaAutoEdgeBlendNative.FinishLibrary(handle);

                _backgroundImage.Source = GetImage(maskImagePath);
                retFlg = true;
            }
            return retFlg;
        }

        private void SelectBtn_Click(object sender, RoutedEventArgs e)
        {
            // Leaving Bezier mode puts the panel back into selection mode.
            _bezierModeFlg = false;
            SetToolBarSelectedItem();
        }

        private void BezierBtn_Click(object sender, RoutedEventArgs e)
        {
            _bezierModeFlg = true;
            SetToolBarSelectedItem();
        }

        /// <summary>
        /// The active tool's button gets Primary appearance and the other gets Secondary, so
        /// exactly one tool appears selected.
        /// </summary>
        private void SetToolBarSelectedItem()
        {
            if (_bezierModeFlg)
            {
                selectBtn.Appearance = ControlAppearance.Secondary;
                bezierBtn.Appearance = ControlAppearance.Primary;
            }
            else
            {
                selectBtn.Appearance = ControlAppearance.Primary;
                bezierBtn.Appearance = ControlAppearance.Secondary;
            }
        }
    }
}
