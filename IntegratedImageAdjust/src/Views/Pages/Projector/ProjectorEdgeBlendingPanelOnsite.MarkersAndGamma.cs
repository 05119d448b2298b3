using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Service;
using IIAController.Controller;
using Newtonsoft.Json;

namespace LorviZa.Views.Pages.Projector
{
    public partial class ProjectorEdgeBlendingPanelOnsite
    {
#if false // duplicate piece: the copy built is in ProjectorEdgeBlendingPanelOnsite.xaml.cs
        private ProjectorObject _projectorObject = new();

        private int _lineFlg;

        private bool _uploadIndividualFlag;
        public bool IsShowGeometry;
        public bool GeometryChecked;

        public int ModeSelectIndex;

        public int tabIndex = 0; //0:EB調整、1:Black調整

        private bool individualProcessing;

        public Resolution _resolutionInfo = new();

        private BezierLine _bezierLineLeftStart;
        private BezierLine _bezierLineLeftEnd;
        private BezierLine _bezierLineUpperStart;
        private BezierLine _bezierLineUpperEnd;
        private BezierLine _bezierLineRightStart;
        private BezierLine _bezierLineRightEnd;
        private BezierLine _bezierLineLowerStart;
        private BezierLine _bezierLineLowerEnd;

        private List<AnchorPoint> _anchorPointList;
        private System.Windows.Controls.Image _backgroundImage;
        public double[] _gammaList = { 1.0, 1.0, 1.0, 1.0 };

        public PjEdgeBlendingAdjustData _ebAdjustData = new();

        public List<System.Windows.Point> _bezierLineLeftStartPoints = new();
        public List<System.Windows.Point> _bezierLineLeftEndPoints = new();
        public List<System.Windows.Point> _bezierLineLeftBorderBlackPoints = new();
        public List<System.Windows.Point> _bezierLineUpperStartPoints = new();
        public List<System.Windows.Point> _bezierLineUpperEndPoints = new();
        public List<System.Windows.Point> _bezierLineUpperBorderBlackPoints = new();
        public List<System.Windows.Point> _bezierLineRightStartPoints = new();
        public List<System.Windows.Point> _bezierLineRightEndPoints = new();
        public List<System.Windows.Point> _bezierLineRightBorderBlackPoints = new();
        public List<System.Windows.Point> _bezierLineLowerStartPoints = new();
        public List<System.Windows.Point> _bezierLineLowerEndPoints = new();
        public List<System.Windows.Point> _bezierLineLowerBorderBlackPoints = new();
        public RmiaColorRGB[] RmiaColorRGBArray { get; set; } = null;
#endif

        #region Marker

        /// <summary>
        /// Builds one start line and one end line for each edge whose bit is set in _lineFlg, in
        /// the order 0x1 left, 0x2 upper, 0x4 right, 0x8 lower. When no bit is set, the list comes
        /// back empty. Each edge must have exactly one anchor for each of its tags in
        /// _anchorPointList, because Single throws when a tag is missing or repeated. Its Bezier
        /// line fields must also be set.
        /// </summary>
        private IIAFmpVssLineMarker MakeMarkersData()
        {
            var lineMarker = new IIAFmpVssLineMarker(3);

            var markerLineInfo = new MarkerLineInfo();
            var pos = new RmiaPosition2D();

            // Left edge lines are drawn in colour (0xb4, 0xff, 0).
            if ((_lineFlg & 0x1) != 0)
            {
                var pLeftStart1 = _anchorPointList
                        .Where(o => o.Tag.Equals("LeftStart1"))
                        .Single();

                markerLineInfo = new MarkerLineInfo();
                pos = new RmiaPosition2D();

                pos.X = pLeftStart1.X;
                pos.Y = pLeftStart1.Y;
                markerLineInfo.Anchor_1 = pos;

                pos = new RmiaPosition2D();
                pos.X = _bezierLineLeftStart.BezierPoint1.X;
                pos.Y = _bezierLineLeftStart.BezierPoint1.Y;
                markerLineInfo.CtrlPoint_1 = pos;

                var pLeftStart2 = _anchorPointList
                        .Where(o => o.Tag.Equals("LeftStart2"))
                        .Single();

                pos = new RmiaPosition2D();
                pos.X = pLeftStart2.X;
                pos.Y = pLeftStart2.Y;
                markerLineInfo.Anchor_2 = pos;

                pos = new RmiaPosition2D();
                pos.X = _bezierLineLeftStart.BezierPoint2.X;
                pos.Y = _bezierLineLeftStart.BezierPoint2.Y;
                markerLineInfo.CtrlPoint_2 = pos;

                markerLineInfo.Color.R = 0xb4;
                markerLineInfo.Color.G = 0xff;
                markerLineInfo.Color.B = 0;

                // The cast to ushort keeps only the low 16 bits of LineWidth, so a width above
                // 65535 wraps around.
                markerLineInfo.Width = (ushort)_ebAdjustData.EbSetting.LineWidth;
                // The start line of each edge is marked ON and its end line OFF. The same pattern
                // is used for all four edges.
                markerLineInfo.Attribute = (int)IIAFmpVssLineMarker.StatusInA.ON;

                lineMarker.LineInfoList.Add(markerLineInfo);

                var pLeftEnd1 = _anchorPointList
                        .Where(o => o.Tag.Equals("LeftEnd1"))
                        .Single();

                markerLineInfo = new MarkerLineInfo();
                pos = new RmiaPosition2D();

                pos.X = pLeftEnd1.X;
                pos.Y = pLeftEnd1.Y;
                markerLineInfo.Anchor_1 = pos;

                pos = new RmiaPosition2D();
                pos.X = _bezierLineLeftEnd.BezierPoint1.X;
                pos.Y = _bezierLineLeftEnd.BezierPoint1.Y;
                markerLineInfo.CtrlPoint_1 = pos;

                var pLeftEnd2 = _anchorPointList
                        .Where(o => o.Tag.Equals("LeftEnd2"))
                        .Single();
                pos = new RmiaPosition2D();
                pos.X = pLeftEnd2.X;
                pos.Y = pLeftEnd2.Y;
                markerLineInfo.Anchor_2 = pos;

                pos = new RmiaPosition2D();
                pos.X = _bezierLineLeftEnd.BezierPoint2.X;
                pos.Y = _bezierLineLeftEnd.BezierPoint2.Y;
                markerLineInfo.CtrlPoint_2 = pos;

                markerLineInfo.Color.R = 0xb4;
                markerLineInfo.Color.G = 0xff;
                markerLineInfo.Color.B = 0;

                markerLineInfo.Width = (ushort)_ebAdjustData.EbSetting.LineWidth;
                markerLineInfo.Attribute = (int)IIAFmpVssLineMarker.StatusInA.OFF;

                lineMarker.LineInfoList.Add(markerLineInfo);
            }

            if ((_lineFlg & 0x2) != 0)
            {
                var pUpperStart1 = _anchorPointList
                        .Where(o => o.Tag.Equals("UpperStart1"))
                        .Single();

                markerLineInfo = new MarkerLineInfo();
                pos = new RmiaPosition2D();

                pos.X = pUpperStart1.X;
                pos.Y = pUpperStart1.Y;
                markerLineInfo.Anchor_1 = pos;

                pos = new RmiaPosition2D();
                pos.X = _bezierLineUpperStart.BezierPoint1.X;
                pos.Y = _bezierLineUpperStart.BezierPoint1.Y;
                markerLineInfo.CtrlPoint_1 = pos;

                var pUpperStart2 = _anchorPointList
                        .Where(o => o.Tag.Equals("UpperStart2"))
                        .Single();

                pos = new RmiaPosition2D();
                pos.X = pUpperStart2.X;
                pos.Y = pUpperStart2.Y;
                markerLineInfo.Anchor_2 = pos;

                pos = new RmiaPosition2D();
                pos.X = _bezierLineUpperStart.BezierPoint2.X;
                pos.Y = _bezierLineUpperStart.BezierPoint2.Y;
                markerLineInfo.CtrlPoint_2 = pos;

                // Upper edge lines are drawn in colour (0, 0xff, 0xff).
                markerLineInfo.Color.R = 0;
                markerLineInfo.Color.G = 0xff;
                markerLineInfo.Color.B = 0xff;

                markerLineInfo.Width = (ushort)_ebAdjustData.EbSetting.LineWidth;
                markerLineInfo.Attribute = (int)IIAFmpVssLineMarker.StatusInA.ON;

                lineMarker.LineInfoList.Add(markerLineInfo);

                var pUpperEnd1 = _anchorPointList
                        .Where(o => o.Tag.Equals("UpperEnd1"))
                        .Single();

                markerLineInfo = new MarkerLineInfo();
                pos = new RmiaPosition2D();

                pos.X = pUpperEnd1.X;
                pos.Y = pUpperEnd1.Y;
                markerLineInfo.Anchor_1 = pos;

                pos = new RmiaPosition2D();
                pos.X = _bezierLineUpperEnd.BezierPoint1.X;
                pos.Y = _bezierLineUpperEnd.BezierPoint1.Y;
                markerLineInfo.CtrlPoint_1 = pos;

                var pUpperEnd2 = _anchorPointList
                        .Where(o => o.Tag.Equals("UpperEnd2"))
                        .Single();

                pos = new RmiaPosition2D();
                pos.X = pUpperEnd2.X;
                pos.Y = pUpperEnd2.Y;
                markerLineInfo.Anchor_2 = pos;

                pos = new RmiaPosition2D();
                pos.X = _bezierLineUpperEnd.BezierPoint2.X;
                pos.Y = _bezierLineUpperEnd.BezierPoint2.Y;
                markerLineInfo.CtrlPoint_2 = pos;

                markerLineInfo.Color.R = 0;
                markerLineInfo.Color.G = 0xff;
                markerLineInfo.Color.B = 0xff;

                markerLineInfo.Width = (ushort)_ebAdjustData.EbSetting.LineWidth;
                markerLineInfo.Attribute = (int)IIAFmpVssLineMarker.StatusInA.OFF;

                lineMarker.LineInfoList.Add(markerLineInfo);
            }

            if ((_lineFlg & 0x4) != 0)
            {
                var pRightStart1 = _anchorPointList
                        .Where(o => o.Tag.Equals("RightStart1"))
                        .Single();

                markerLineInfo = new MarkerLineInfo();
                pos = new RmiaPosition2D();

                pos.X = pRightStart1.X;
                pos.Y = pRightStart1.Y;
                markerLineInfo.Anchor_1 = pos;

                pos = new RmiaPosition2D();
                pos.X = _bezierLineRightStart.BezierPoint1.X;
                pos.Y = _bezierLineRightStart.BezierPoint1.Y;
                markerLineInfo.CtrlPoint_1 = pos;

                var pRightStart2 = _anchorPointList
                        .Where(o => o.Tag.Equals("RightStart2"))
                        .Single();

                pos = new RmiaPosition2D();
                pos.X = pRightStart2.X;
                pos.Y = pRightStart2.Y;
                markerLineInfo.Anchor_2 = pos;

                pos = new RmiaPosition2D();
                pos.X = _bezierLineRightStart.BezierPoint2.X;
                pos.Y = _bezierLineRightStart.BezierPoint2.Y;
                markerLineInfo.CtrlPoint_2 = pos;

                // Right edge lines are drawn in colour (0xff, 0x80, 0x80).
                markerLineInfo.Color.R = 0xff;
                markerLineInfo.Color.G = 0x80;
                markerLineInfo.Color.B = 0x80;

                markerLineInfo.Width = (ushort)_ebAdjustData.EbSetting.LineWidth;
                markerLineInfo.Attribute = (int)IIAFmpVssLineMarker.StatusInA.ON;

                lineMarker.LineInfoList.Add(markerLineInfo);

                var pRightEnd1 = _anchorPointList
                        .Where(o => o.Tag.Equals("RightEnd1"))
                        .Single();

                markerLineInfo = new MarkerLineInfo();
                pos = new RmiaPosition2D();

                pos.X = pRightEnd1.X;
                pos.Y = pRightEnd1.Y;
                markerLineInfo.Anchor_1 = pos;

                pos = new RmiaPosition2D();
                pos.X = _bezierLineRightEnd.BezierPoint1.X;
                pos.Y = _bezierLineRightEnd.BezierPoint1.Y;
                markerLineInfo.CtrlPoint_1 = pos;

                var pRightEnd2 = _anchorPointList
                        .Where(o => o.Tag.Equals("RightEnd2"))
                        .Single();

                pos = new RmiaPosition2D();
                pos.X = pRightEnd2.X;
                pos.Y = pRightEnd2.Y;
                markerLineInfo.Anchor_2 = pos;

                pos = new RmiaPosition2D();
                pos.X = _bezierLineRightEnd.BezierPoint2.X;
                pos.Y = _bezierLineRightEnd.BezierPoint2.Y;
                markerLineInfo.CtrlPoint_2 = pos;

                markerLineInfo.Color.R = 0xff;
                markerLineInfo.Color.G = 0x80;
                markerLineInfo.Color.B = 0x80;

                markerLineInfo.Width = (ushort)_ebAdjustData.EbSetting.LineWidth;
                markerLineInfo.Attribute = (int)IIAFmpVssLineMarker.StatusInA.OFF;

                lineMarker.LineInfoList.Add(markerLineInfo);
            }

            if ((_lineFlg & 0x8) != 0)
            {
                var pLowerStart1 = _anchorPointList
                        .Where(o => o.Tag.Equals("LowerStart1"))
                        .Single();

                markerLineInfo = new MarkerLineInfo();
                pos = new RmiaPosition2D();

                pos.X = pLowerStart1.X;
                pos.Y = pLowerStart1.Y;
                markerLineInfo.Anchor_1 = pos;

                pos = new RmiaPosition2D();
                pos.X = _bezierLineLowerStart.BezierPoint1.X;
                pos.Y = _bezierLineLowerStart.BezierPoint1.Y;
                markerLineInfo.CtrlPoint_1 = pos;

                var pLowerStart2 = _anchorPointList
                        .Where(o => o.Tag.Equals("LowerStart2"))
                        .Single();

                pos = new RmiaPosition2D();
                pos.X = pLowerStart2.X;
                pos.Y = pLowerStart2.Y;
                markerLineInfo.Anchor_2 = pos;

                pos = new RmiaPosition2D();
                pos.X = _bezierLineLowerStart.BezierPoint2.X;
                pos.Y = _bezierLineLowerStart.BezierPoint2.Y;
                markerLineInfo.CtrlPoint_2 = pos;

                // Lower edge lines are drawn in colour (0xff, 0xb4, 0).
                markerLineInfo.Color.R = 0xff;
                markerLineInfo.Color.G = 0xb4;
                markerLineInfo.Color.B = 0;

                markerLineInfo.Width = (ushort)_ebAdjustData.EbSetting.LineWidth;
                markerLineInfo.Attribute = (int)IIAFmpVssLineMarker.StatusInA.ON;

                lineMarker.LineInfoList.Add(markerLineInfo);

                var pLowerEnd1 = _anchorPointList
                        .Where(o => o.Tag.Equals("LowerEnd1"))
                        .Single();

                markerLineInfo = new MarkerLineInfo();
                pos = new RmiaPosition2D();

                pos.X = pLowerEnd1.X;
                pos.Y = pLowerEnd1.Y;
                markerLineInfo.Anchor_1 = pos;

                pos = new RmiaPosition2D();
                pos.X = _bezierLineLowerEnd.BezierPoint1.X;
                pos.Y = _bezierLineLowerEnd.BezierPoint1.Y;
                markerLineInfo.CtrlPoint_1 = pos;

                var pLowerEnd2 = _anchorPointList
                        .Where(o => o.Tag.Equals("LowerEnd2"))
                        .Single();

                pos = new RmiaPosition2D();
                pos.X = pLowerEnd2.X;
                pos.Y = pLowerEnd2.Y;
                markerLineInfo.Anchor_2 = pos;

                pos = new RmiaPosition2D();
                pos.X = _bezierLineLowerEnd.BezierPoint2.X;
                pos.Y = _bezierLineLowerEnd.BezierPoint2.Y;
                markerLineInfo.CtrlPoint_2 = pos;

                markerLineInfo.Color.R = 0xff;
                markerLineInfo.Color.G = 0xb4;
                markerLineInfo.Color.B = 0;

                markerLineInfo.Width = (ushort)_ebAdjustData.EbSetting.LineWidth;
                markerLineInfo.Attribute = (int)IIAFmpVssLineMarker.StatusInA.OFF;

                lineMarker.LineInfoList.Add(markerLineInfo);
            }

            return lineMarker;
        }

        #endregion

        #region BitmapSource

        /// <summary>
        /// Bitmap型のデータをBitmapSource型に変換する
        /// </summary>
        /// <param name="bitmap">Bitmap型データ</param>
        /// <returns>BitmapSource型データ</returns>
        private BitmapSource ConvertBitmapToBitmapSource(System.Drawing.Bitmap bitmap)
        {
            // The bitmap is saved as BMP so that it decodes without loss for the preview.
            var stream = new MemoryStream();
            bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);
            stream.Position = 0;

            var bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.StreamSource = stream;
            // OnLoad decodes the whole stream during EndInit, so the image no longer depends on
            // the source bitmap once it has been built.
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.EndInit();

            return bitmapImage;
        }
        #endregion

        #region 個別ブレンディング

        /// <summary>
        /// 個別ブレンディングデータ作成
        /// </summary>
        public void CalcIndividualBlending()
        {
            // This only sets the flag. No mask is built here.
            _uploadIndividualFlag = true;
        }

        /// <summary>
        /// ガンマ付きマスク作成
        /// </summary>
        public void MakeImgWithGammaData(int idx)
        {
            // idx 0 to 3 copies one edge's gamma in the order left, top, right, bottom, matching
            // _gammaList. idx 4 copies all four. Any other idx copies nothing, but the mask is
            // still redrawn.
            if (idx == 0)
            {
                _gammaList[0] = _ebAdjustData.EbGamma.GammaL;
            }
            else if (idx == 1)
            {
                _gammaList[1] = _ebAdjustData.EbGamma.GammaT;
            }
            else if (idx == 2)
            {
                _gammaList[2] = _ebAdjustData.EbGamma.GammaR;
            }
            else if (idx == 3)
            {
                _gammaList[3] = _ebAdjustData.EbGamma.GammaB;
            }
            else if (idx == 4)
            {
                _gammaList[0] = _ebAdjustData.EbGamma.GammaL;
                _gammaList[1] = _ebAdjustData.EbGamma.GammaT;
                _gammaList[2] = _ebAdjustData.EbGamma.GammaR;
                _gammaList[3] = _ebAdjustData.EbGamma.GammaB;
            }
            MakeIndividualData();
        }

        /// <summary>
        /// デフォルト値のガンマ付きマスク作成
        /// </summary>
        public void MakeImgWithDefaultGammaData()
        {
            // A gamma of 1.0 for all four edges sets the mask back to its defaults.
            _gammaList[0] = 1.0;
            _gammaList[1] = 1.0;
            _gammaList[2] = 1.0;
            _gammaList[3] = 1.0;
            MakeIndividualData();
        }

        /// <summary>
        /// Renders the mask for the current tab at a quarter of the panel resolution, saves it
        /// under the object space, and shows it as the background. A call made while another is
        /// still running returns false and does nothing, because individualProcessing is set before
        /// any work starts. It is cleared on every return path, so any new return added here must
        /// clear it as well, or every later call will be refused.
        /// </summary>
        public bool MakeIndividualData()
        {
            if (individualProcessing)
            {
                return false;
            }
            individualProcessing = true;

            // ControlMode 0 to 2 draws the mask here. Any higher mode shows the free-shape view
            // for the current tab instead and writes no mask file.
            if (_ebAdjustData.EbSetting.ControlMode <= 2)
            {
                Bitmap? bmp = null;
                try
                {
                    // Runs synchronously on the UI thread before the bitmap is built, so that the
                    // white-processed area view has been updated first.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        //---背景の白加工エリア表示
                        ChangeViewActive(IsShowGeometry, GeometryChecked);
                    });

                    // The bitmap is a quarter of the full resolution in each direction, which
                    // matches the 0.25 scale passed to the mask calls. For example, 1920x1080
                    // gives a 480x270 buffer. Integer division drops any remainder, so a width of
                    // 1922 also gives 480.
                    bmp = new Bitmap(_resolutionInfo.Width / 4, _resolutionInfo.Height / 4, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    var bmpData = bmp.LockBits(new System.Drawing.Rectangle(0, 0,
                            bmp.Width, bmp.Height),
                        System.Drawing.Imaging.ImageLockMode.ReadWrite,
                        System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    // Rows can be padded beyond width times 4 bytes, so the native calls must walk
                    // rows by this stride and not by the width.
                    var Step = bmpData.Stride;

                    var objPath = ProjectManager.GetInstance().GetObjectSpace(_projectorObject) + _ebAdjustData.ImagePath;
                    var ocvController = new OpencvUtilController();
                    if(tabIndex == 0)
                    {
                        // An edge takes part in the mask only when its bit in _lineFlg is set and
                        // ControlMode is not 0. In mode 0 no edge is blended, but the mask is
                        // still rendered and saved.
                        ocvController.CalcIndividualBlendingMaskProjectorEdgeBlending(bmpData.Scan0,
                            _resolutionInfo.Width / 4,
                            _resolutionInfo.Height / 4,
                            Step,
                            0.25,
                            _bezierLineLeftStartPoints, _bezierLineLeftEndPoints, ((_lineFlg & 0x1) != 0 && _ebAdjustData.EbSetting.ControlMode != 0), _gammaList[0],
                            _bezierLineUpperStartPoints, _bezierLineUpperEndPoints, ((_lineFlg & 0x2) != 0 && _ebAdjustData.EbSetting.ControlMode != 0), _gammaList[1],
                            _bezierLineRightStartPoints, _bezierLineRightEndPoints, ((_lineFlg & 0x4) != 0 && _ebAdjustData.EbSetting.ControlMode != 0), _gammaList[2],
                            _bezierLineLowerStartPoints, _bezierLineLowerEndPoints, ((_lineFlg & 0x8) != 0 && _ebAdjustData.EbSetting.ControlMode != 0), _gammaList[3]);
                    }
                    else//0:EB調整、1:Black調整
                    {
                        // On the black-level tab, RmiaColorRGBArray must hold at least six
                        // entries. A shorter array throws here, and the catch turns that into a
                        // false return. Each edge gets two bands: start to end, then end to the
                        // border-black line. Both bands use that edge's gamma and the same enable
                        // condition.
                        ocvController.CalcIndividualBlendingMaskProjector(bmpData.Scan0,
                            _resolutionInfo.Width / 4,
                            _resolutionInfo.Height / 4,
                            Step,
                            0.25,
                            ModeSelectIndex,
                            RmiaColorRGBArray[0],
                            RmiaColorRGBArray[1],
                            _bezierLineLeftStartPoints, _bezierLineLeftEndPoints, ((_lineFlg & 0x1) != 0 && _ebAdjustData.EbSetting.ControlMode != 0), _gammaList[0],
                            RmiaColorRGBArray[2],
                            _bezierLineLeftEndPoints, _bezierLineLeftBorderBlackPoints, ((_lineFlg & 0x1) != 0 && _ebAdjustData.EbSetting.ControlMode != 0), _gammaList[0],
                            _bezierLineUpperStartPoints, _bezierLineUpperEndPoints, ((_lineFlg & 0x2) != 0 && _ebAdjustData.EbSetting.ControlMode != 0), _gammaList[1],
                            RmiaColorRGBArray[3],
                            _bezierLineUpperEndPoints, _bezierLineUpperBorderBlackPoints, ((_lineFlg & 0x2) != 0 && _ebAdjustData.EbSetting.ControlMode != 0), _gammaList[1],
                            _bezierLineRightStartPoints, _bezierLineRightEndPoints, ((_lineFlg & 0x4) != 0 && _ebAdjustData.EbSetting.ControlMode != 0), _gammaList[2],
                            RmiaColorRGBArray[4],
                            _bezierLineRightEndPoints, _bezierLineRightBorderBlackPoints, ((_lineFlg & 0x4) != 0 && _ebAdjustData.EbSetting.ControlMode != 0), _gammaList[2],
                            _bezierLineLowerStartPoints, _bezierLineLowerEndPoints, ((_lineFlg & 0x8) != 0 && _ebAdjustData.EbSetting.ControlMode != 0), _gammaList[3],
                            RmiaColorRGBArray[5],
                            _bezierLineLowerEndPoints, _bezierLineLowerBorderBlackPoints, ((_lineFlg & 0x8) != 0 && _ebAdjustData.EbSetting.ControlMode != 0), _gammaList[3]);
                    }


                    // The buffer is quarter size, but the full resolution is passed as the export
                    // size. This call reads the pixels through Scan0, so it must run before
                    // UnlockBits.
                    ocvController.ExportMaskPngColor(bmpData.Scan0,
                        _resolutionInfo.Width / 4,
                        _resolutionInfo.Height / 4,
                        Step,
                        0,
                        0,
                        _resolutionInfo.Width,
                        _resolutionInfo.Height,
                        objPath);

                    // The pixels must be unlocked before the bitmap is saved into a stream for the
                    // preview.
                    bmp.UnlockBits(bmpData);

                    // The preview is built and assigned on the image's dispatcher thread, because
                    // a WPF Source may only be set there. The bitmap is still alive at this point,
                    // because the finally block runs only after this synchronous Invoke returns.
                    _backgroundImage.Dispatcher.Invoke(() =>
                    {
                        _backgroundImage.Source = ConvertBitmapToBitmapSource(bmp);
                        SetBackgroundImage(_ebAdjustData.EbSetting.ControlMode != 0);
                    });

                    individualProcessing = false;

                    return true;
                }
                catch (Exception)
                {
                    individualProcessing = false;
                    return false;
                }
                finally
                {
                    // The GDI bitmap is released on every path through the mask branch. The
                    // preview no longer needs it, because the BitmapImage has already copied the
                    // stream.
                    if (bmp != null)
                    {
                        bmp.Dispose();
                        bmp = null;
                    }
                }
            }
            else
            {
                if (tabIndex == 0)
                {
                    // The free-shape view is shown for the current tab. tabIndex 0 is
                    // edge-blending adjustment and any other value is black-level adjustment.
                    ShowEBFreeShape();
                }
                else
                {
                    ShowBLFreeShape();
                }

                _backgroundImage.Dispatcher.Invoke(() =>
                {
                    SetBackgroundImage(true);
                });

                individualProcessing = false;

                return true;
            }
        }
        #endregion
    }
}
