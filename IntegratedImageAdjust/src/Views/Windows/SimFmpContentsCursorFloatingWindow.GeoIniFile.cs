/*
 * Builds the cross-cursor controls for a calibration grid, keeps the lines joining cursors
 * attached when one moves, and writes the grid and projector layout to a geoinfo.txt text file.
 * OutputGeoIniFile reads the outline object from MasterDataManager and writes lines in a fixed
 * order: a header, one capture range per camera, one resolution line per projector slot, the grid
 * type, and then one line per cursor. The cursorType argument picks the coordinates for the cursor
 * lines: camera image pixels, projector pixels, or canvas pixels. For projector pixels, a cursor's
 * screen position goes through GetProjectId and JudgePointInPj to find the projector and a local
 * position, then RotationScreenConvertToPjPosition and GetPjResolution turn it into that
 * projector's pixels. The methods share _viewModel (grid counts, cursor collection, scale), the
 * projector layout fields (_pjLayoutJsonData, _pjLocationInfos, the default cell and screen layout
 * sizes), _objectId and the Sketchpad canvas.
 */
using LorviZa.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using LorviZa;
using System.Text.RegularExpressions;
using LorviZa.Controller;
using Point = System.Windows.Point;
using System.Windows.Media.Animation;
using LorviZa.Views.Pages.Contents;
using System.IO;
using GarvoLio.Data;
using LorviZa.Model;
using IIAController.Controller;
using LorviZa.Utilities;
using LorviZa.ViewModels.Contents;
using LorviZa.Service;
using System.Windows.Threading;

namespace LorviZa.Views.Windows
{
    public partial class SimFmpContentsCursorFloatingWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Builds a square cursor control, 3 * size on each side, for one grid point and picks
        /// which side of the cross its label is drawn on; the control is only returned, and the
        /// caller must add it to a canvas. The label shows the 1-based id, so CursorID 0 shows "1".
        /// </summary>
        public LorviZa.Controls.CrossCursorUserControl createCrossCursor(double size, LorviZa.ViewModels.Contents.CrossCursorInfo item)
        {
            Controls.CrossCursorUserControl cursor = new Controls.CrossCursorUserControl();

            // CursorLineChange reads the last three characters of this name back as the id, so
            // this "000" format and that parsing must stay in step (id 7 gives "Cursor007").
            cursor.Name = "Cursor" + item.CursorID.ToString("000");
            cursor.Width = 3 * size;
            cursor.Height = 3 * size;
            cursor.CusorId = item.CursorID;
            cursor.ShowText = (item.CursorID + 1).ToString();
            cursor.CursorColor = Brushes.Gold;
            // The font size is divided by the view scale, so the label gets smaller as Scale
            // grows: Scale 2 gives 8.5.
            cursor.FontSize = 17 / _viewModel.Scale;
            cursor.Foreground = Brushes.Gold;
            // The label goes toward the middle of the grid. The halves use integer division: with
            // HorGridNum 4, columns 0 and 1 (PosX + 1 <= 2) are the left half. With HorGridNum 3,
            // only column 0 counts as left, because 3 / 2 is 1.
            if ((item.PosX + 1) <= (_viewModel.HorGridNum / 2) && (item.PosY + 1) <= (_viewModel.VerGridNum / 2))
            {
                cursor.TextShowPosition = Controls.TextShowPosition.RightDown;
            }
            else if (item.PosX + 1 <= (_viewModel.HorGridNum / 2) && (item.PosY + 1) > (_viewModel.VerGridNum / 2))
            {
                cursor.TextShowPosition = Controls.TextShowPosition.RightUp;
            }
            else if (item.PosX + 1 > (_viewModel.HorGridNum / 2) && (item.PosY + 1) <= (_viewModel.VerGridNum / 2))
            {
                cursor.TextShowPosition = Controls.TextShowPosition.LeftDown;
            }
            else if (item.PosX + 1 > (_viewModel.HorGridNum / 2) && (item.PosY + 1) > (_viewModel.VerGridNum / 2))
            {
                cursor.TextShowPosition = Controls.TextShowPosition.LeftUp;
            }

            return cursor;
        }

        /// <summary>
        /// Moves the ends of every connecting line that touches this cursor to the cursor's centre,
        /// with (dLeft, dTop) as the cursor's new top-left. Lines are found by name: "line{a}to{b}"
        /// starts at cursor a and ends at cursor b.
        /// </summary>
        private void CursorLineChange(LorviZa.Controls.CrossCursorUserControl cursor, double dLeft, double dTop)
        {
            int Cursorid = 0;
            // If the last three characters don't parse, Cursorid stays 0 and the lines of cursor 0
            // are matched.
            int.TryParse(cursor.Name.Substring(cursor.Name.Length - 3), out Cursorid);
            List<Line> arrLine = new List<Line>();
            // Matches are gathered first and changed afterwards, because Children can't be changed
            // while this foreach runs over it.
            foreach (UIElement item in Sketchpad.Children)
            {
                if (item is Line)
                {
                    Line line = (Line)item;
                    // The "to" right after the id keeps "^line1to" from matching "line12to3";
                    // likewise "to1$" doesn't match "line3to11".
                    if (Regex.IsMatch(line.Name, "^line" + Cursorid.ToString() + "to"))
                    {
                        arrLine.Add(line);
                        continue;
                    }
                    if (Regex.IsMatch(line.Name, "to" + Cursorid.ToString() + "$"))
                    {
                        arrLine.Add(line);
                        continue;
                    }
                }
            }
            // Each line is removed and added back, so it ends up last in Children and is drawn
            // above the earlier elements.
            foreach (Line line in arrLine)
            {
                Sketchpad.Children.Remove(line);
            }
            foreach (Line line in arrLine)
            {
                // The start point moves when the name holds "line{CusorId}"; otherwise the end
                // point moves. The centre uses ActualHeight / 2 for both X and Y, which depends on
                // the control being square as createCrossCursor makes it.
                if (line.Name.Contains("line" + cursor.CusorId.ToString()))
                {
                    line.X1 = dLeft + cursor.ActualHeight / 2;
                    line.Y1 = dTop + cursor.ActualHeight / 2;
                }
                else
                {
                    line.X2 = dLeft + cursor.ActualHeight / 2;
                    line.Y2 = dTop + cursor.ActualHeight / 2;
                }
                Sketchpad.Children.Add(line);
            }
        }


        /// <summary>
        /// Returns 0 after writing the file. It returns -1 when a projector output is missing (the
        /// text so far is still written) or when the grid shape has no grid type (nothing is
        /// written). cursorType 0 writes camera image pixels tagged with a negative camera number,
        /// 1 writes projector pixels tagged with the projector id, and 2 writes canvas or image
        /// pixels tagged with 0.
        /// </summary>
        private int OutputGeoIniFile(int cursorType)
        {
            int ret = 0;

            ContentsOutlineSimObject systemOutLine;
            systemOutLine = (ContentsOutlineSimObject)IIAController.Controller.MasterDataManager.Default.GetObject(_objectId);

            // The first camera in the layout gives the image size used by the 2x2 camera branch,
            // so the layout needs at least one camera.
            CameraObject cameraObject = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(systemOutLine.CamLayoutInfo.CamLayoutList[0].CameraID);
            double dImgWidth = cameraObject.SettingInfo.ImageWidth;
            double dImgHeight = cameraObject.SettingInfo.ImageHeight;

            StringBuilder sb = new StringBuilder();

            // The output path is <workspace>\<ObjId>\geoinfo.txt, and File.WriteAllText replaces
            // any earlier file there.
            var geoInfoFile = ProjectManager.GetInstance().GetWorkspace() + "\\" + systemOutLine.ObjId + "\\geoinfo.txt";
            int iHorizontalCtrlPointNum = systemOutLine.PjLayoutInfo.PjLayoutNumH;
            int iVerticalCtrlPointNum = systemOutLine.PjLayoutInfo.PjLayoutNumV;
            int iProjectionsNum = systemOutLine.PjLayoutInfo.PjLayoutNumS;
            // The type code: one camera gives 0. LayoutType 0 gives 1 for horizontal mode and 2
            // for vertical. LayoutType 1 gives the same plus 16, so 17 or 18. Any other layout
            // gives 3.
            int iprojectTypeI = 0;
            if (systemOutLine.CamLayoutInfo.CamLayoutList.Count == 1)
            {
                iprojectTypeI = 0;
            }
            else if (systemOutLine.LayoutType == 0)
            {

                if (systemOutLine.IsHorizontalMode)
                {
                    iprojectTypeI = 1;
                }
                else
                {
                    iprojectTypeI = 2;
                }
            }
            else if (systemOutLine.LayoutType == 1)
            {
                if (systemOutLine.IsHorizontalMode)
                {
                    iprojectTypeI = iprojectTypeI + 1;
                }
                else
                {
                    iprojectTypeI = iprojectTypeI + 2;
                }
                iprojectTypeI = iprojectTypeI + 16;
            }
            else
            {
                iprojectTypeI = 3;
            }

            // Header: horizontal points, vertical points, projections per point, camera count,
            // type code, then a constant 1. For example, "3, 2, 1, 2, 17, 1".
            sb.AppendLine(string.Format("{0}, {1}, {2}, {3}, {4}, 1", iHorizontalCtrlPointNum, iVerticalCtrlPointNum, iProjectionsNum, systemOutLine.CamLayoutInfo.CamLayoutList.Count, iprojectTypeI));

            // A Special layout puts every control point in one row: for 3 x 2 points the
            // horizontal end is 6 and the vertical end is 1. Only the end indices are read; the
            // start columns are written as literal 1s.
            RmiaCaptureRange captureRange = default(RmiaCaptureRange);
            if (systemOutLine.PjLayoutInfo.LayoutType == PjLayoutTypes.Special)
            {
                captureRange.lHorStartIdx = 1;
                captureRange.lHorEndIdx = iHorizontalCtrlPointNum * iVerticalCtrlPointNum;
                captureRange.lVerStartIdx = 1;
                captureRange.lVerEndIdx = 1;
            }
            else
            {
                captureRange.lHorStartIdx = 1;
                captureRange.lHorEndIdx = iHorizontalCtrlPointNum;
                captureRange.lVerStartIdx = 1;
                captureRange.lVerEndIdx = iVerticalCtrlPointNum;
            }

            // Each camera gets the same range line.
            for (int i = 0; i < systemOutLine.CamLayoutInfo.CamLayoutList.Count; i++)
            {
                sb.AppendLine(string.Format("{0}, {1}, {2}, {3},", 1, captureRange.lHorEndIdx, 1, captureRange.lVerEndIdx));
            }

            int pjCounter;
            pjCounter = 0;
            // Projector lines are written row by row over the control points, then over each
            // projection slot of a point. For H = 3, point (j = 1, h = 2) is PjLayoutList[5].
            for (int j = 0; j < iVerticalCtrlPointNum; j++)
            {
                for (int h = 0; h < iHorizontalCtrlPointNum; h++)
                {
                    for (int i = 0; i < iProjectionsNum; i++)
                    {
                        string deviceId = systemOutLine.PjLayoutInfo.PjLayoutList[j * iHorizontalCtrlPointNum + h].DevicseID[i];
                        FmpOutput fmpOutput = IIAController.Controller.MasterDataManager.Default.GetObject(deviceId) as FmpOutput;
                        // When a device id has no FmpOutput, the error is logged, the lines built
                        // so far are written to the file and -1 is returned, so that file holds
                        // only part of the layout.
                        try
                        {
                            if (fmpOutput == null)
                            {
                                throw new InvalidOperationException(Utilities.DebugInfo.FormatMessage("fmpOutput is null"));
                            }
                        }
                        catch (InvalidOperationException e1)
                        {
                            LorviZa.Utilities.LogUtils.Error(e1); // ERROR
                            File.WriteAllText(geoInfoFile, sb.ToString());
                            return -1;
                        }
                        int width = fmpOutput.FmpInfo.ResolutionInfo.Width;
                        int height = fmpOutput.FmpInfo.ResolutionInfo.Height;
                        // The rotation column is always this constant string, followed by four
                        // zero columns; the projector's real rotation is only used in the
                        // conversion methods below.
                        string devRotation = "11";

                        sb.AppendLine(string.Format("{0}, {1}, {2}, {3}, {4}, {5}, {6},", width, height, devRotation, 0, 0, 0, 0));

                        pjCounter = pjCounter + 1;

                    }
                }
            }

            // A fixed line of two zeros ends the projector block.
            sb.AppendLine(string.Format("{0}, {1},", 0, 0));

            // Grid type from the cursor grid size: 2x2 gives 0; 3 or more columns by 2 rows gives
            // 1; 2 columns by 3 or more rows gives 2; 3 or more in both gives 4. Any size below 2
            // (such as 1x5) leaves -1, which stops all further output and the file write.
            int GridType;
            GridType = -1;
            if (_viewModel.HorGridNum == 2 && _viewModel.VerGridNum == 2)
            {
                GridType = 0;
            }
            else if (_viewModel.HorGridNum >= 3 && _viewModel.VerGridNum == 2)
            {
                GridType = 1;
            }
            else if (_viewModel.VerGridNum >= 3 && _viewModel.HorGridNum == 2)
            {
                GridType = 2;
            }
            else if (_viewModel.VerGridNum >= 3 && _viewModel.HorGridNum >= 3)
            {
                GridType = 4;
            }

            if (GridType == -1)
            {
                ret = -1;
            }

            if (ret == 0)
            {
                // The second value is 2 in the new execute mode whatever the grid type. Otherwise
                // it is 0 for 2x2 and 1 for the other types.
                if (SingletonModel.GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.IsNewGeoCorrectExecuteMode)
                {
                    if (GridType == 0)
                    {
                        sb.AppendLine(string.Format("{0}, {1},", GridType, 2));
                    }
                    else
                    {
                        sb.AppendLine(string.Format("{0}, {1},", GridType, 2));
                    }
                }
                else
                {
                    if (GridType == 0)
                    {
                        sb.AppendLine(string.Format("{0}, {1},", GridType, 0));
                    }
                    else
                    {
                        sb.AppendLine(string.Format("{0}, {1},", GridType, 1));
                    }
                }

                // Point count, columns, rows: for example, 4 x 3 gives "12, 4, 3".
                sb.AppendLine(string.Format("{0}, {1}, {2}", _viewModel.HorGridNum * _viewModel.VerGridNum, _viewModel.HorGridNum, _viewModel.VerGridNum));

                // The four corners are written as (row 0, col 0), (0, 1), (1, 1), (1, 0). This
                // goes around the quad, not in row order. A corner with no cursor is skipped, so
                // fewer than four lines can be written.
                if (GridType == 0)
                {
                    if (cursorType == 0)
                    {
                        // In this branch all four points are scaled by the first camera's image
                        // size; the larger grids below look up each cursor's own camera.
                        double dImgWidthTemp = dImgWidth;
                        double dImgHeightTemp = dImgHeight;

                        LorviZa.ViewModels.Contents.CrossCursorInfo item = new LorviZa.ViewModels.Contents.CrossCursorInfo();
                        if (GetCrossCursorInfo(0, 0, ref item) == 0)
                        {
                            // The first column is -(CameraId + 1), so camera 0 gives -1. CursorPos
                            // is a fraction of the image: 0.25 × 1920 gives 480.
                            sb.AppendLine(string.Format("{0}, {1}, {2},", -1 * (item.CameraId + 1), item.CursorPos.X * dImgWidthTemp, item.CursorPos.Y * dImgHeightTemp));
                        }
                        if (GetCrossCursorInfo(0, 1, ref item) == 0)
                        {
                            sb.AppendLine(string.Format("{0}, {1}, {2},", -1 * (item.CameraId + 1), item.CursorPos.X * dImgWidthTemp, item.CursorPos.Y * dImgHeightTemp));
                        }
                        if (GetCrossCursorInfo(1, 1, ref item) == 0)
                        {
                            sb.AppendLine(string.Format("{0}, {1}, {2},", -1 * (item.CameraId + 1), item.CursorPos.X * dImgWidthTemp, item.CursorPos.Y * dImgHeightTemp));
                        }
                        if (GetCrossCursorInfo(1, 0, ref item) == 0)
                        {
                            sb.AppendLine(string.Format("{0}, {1}, {2},", -1 * (item.CameraId + 1), item.CursorPos.X * dImgWidthTemp, item.CursorPos.Y * dImgHeightTemp));
                        }
                    }
                    else if (cursorType == 1)
                    {
                        LorviZa.ViewModels.Contents.CrossCursorInfo item = new LorviZa.ViewModels.Contents.CrossCursorInfo();


                        // The normalised screen position is turned into a projector id and a
                        // position inside that projector, then into that projector's pixels with
                        // its rotation applied. A point inside no projector (pjid -1) writes no
                        // line.
                        int pjid = 0;
                        Point cursorPos = new Point();
                        if (GetCrossCursorInfo(0, 0, ref item) == 0)
                        {
                            pjid = GetProjectId(item.ScreenCursorPos.X, item.ScreenCursorPos.Y, ref cursorPos, true);
                            if (pjid >= 0)
                            {
                                IIAPoint screenPoint = RotationScreenConvertToPjPosition(new IIAPoint { X = cursorPos.X, Y = cursorPos.Y }, pjid);
                                sb.AppendLine(string.Format("{0}, {1}, {2},", pjid, screenPoint.X, screenPoint.Y));
                            }
                        }
                        if (GetCrossCursorInfo(0, 1, ref item) == 0)
                        {
                            pjid = GetProjectId(item.ScreenCursorPos.X, item.ScreenCursorPos.Y, ref cursorPos, true);
                            if (pjid >= 0)
                            {
                                IIAPoint screenPoint = RotationScreenConvertToPjPosition(new IIAPoint { X = cursorPos.X, Y = cursorPos.Y }, pjid);
                                sb.AppendLine(string.Format("{0}, {1}, {2},", pjid, screenPoint.X, screenPoint.Y));
                            }
                        }
                        if (GetCrossCursorInfo(1, 1, ref item) == 0)
                        {
                            pjid = GetProjectId(item.ScreenCursorPos.X, item.ScreenCursorPos.Y, ref cursorPos, true);
                            if (pjid >= 0)
                            {
                                IIAPoint screenPoint = RotationScreenConvertToPjPosition(new IIAPoint { X = cursorPos.X, Y = cursorPos.Y }, pjid);
                                sb.AppendLine(string.Format("{0}, {1}, {2},", pjid, screenPoint.X, screenPoint.Y));
                            }
                        }
                        if (GetCrossCursorInfo(1, 0, ref item) == 0)
                        {
                            pjid = GetProjectId(item.ScreenCursorPos.X, item.ScreenCursorPos.Y, ref cursorPos, true);
                            if (pjid >= 0)
                            {
                                IIAPoint screenPoint = RotationScreenConvertToPjPosition(new IIAPoint { X = cursorPos.X, Y = cursorPos.Y }, pjid);
                                sb.AppendLine(string.Format("{0}, {1}, {2},", pjid, screenPoint.X, screenPoint.Y));
                            }
                        }
                    }
                    else if (cursorType == 2)
                    {
                        // Until the canvas has been laid out its ActualWidth/ActualHeight are 0,
                        // so the image source size is used instead. Points are written with a 0
                        // tag.
                        double dCanvasWidth = (Sketchpad.ActualWidth != 0 ? Sketchpad.ActualWidth : this.bci.Source.Width);
                        double dCanvasHeight = (Sketchpad.ActualHeight != 0 ? Sketchpad.ActualHeight : this.bci.Source.Height);
                        LorviZa.ViewModels.Contents.CrossCursorInfo item = new LorviZa.ViewModels.Contents.CrossCursorInfo();
                        if (GetCrossCursorInfo(0, 0, ref item) == 0)
                        {
                            sb.AppendLine(string.Format("{0}, {1}, {2},", 0, item.CursorPos.X * dCanvasWidth, item.CursorPos.Y * dCanvasHeight));
                        }
                        if (GetCrossCursorInfo(0, 1, ref item) == 0)
                        {
                            sb.AppendLine(string.Format("{0}, {1}, {2},", 0, item.CursorPos.X * dCanvasWidth, item.CursorPos.Y * dCanvasHeight));
                        }
                        if (GetCrossCursorInfo(1, 1, ref item) == 0)
                        {
                            sb.AppendLine(string.Format("{0}, {1}, {2},", 0, item.CursorPos.X * dCanvasWidth, item.CursorPos.Y * dCanvasHeight));
                        }
                        if (GetCrossCursorInfo(1, 0, ref item) == 0)
                        {
                            sb.AppendLine(string.Format("{0}, {1}, {2},", 0, item.CursorPos.X * dCanvasWidth, item.CursorPos.Y * dCanvasHeight));
                        }
                    }
                }
                else if (GridType == 1 || GridType == 4)
                {
                    // Rows are the outer loop and columns the inner loop, so cursors are written
                    // row by row. Each cursor is scaled by the image size of the camera given by
                    // its own CameraId.
                    if (cursorType == 0)
                    {
                        for (int i = 0; i < _viewModel.VerGridNum; i++)
                        {
                            for (int j = 0; j < _viewModel.HorGridNum; j++)
                            {
                                LorviZa.ViewModels.Contents.CrossCursorInfo item = new LorviZa.ViewModels.Contents.CrossCursorInfo();
                                int ret1 = GetCrossCursorInfo(i, j, ref item);
                                CameraObject cameraObject1 = IIAController.Controller.MasterDataManager.Default.GetObject(systemOutLine.CamLayoutInfo.CamLayoutList[item.CameraId].CameraID) as CameraObject;
                                double dImgWidth1 = cameraObject1.SettingInfo.ImageWidth;
                                double dImgHeight1 = cameraObject1.SettingInfo.ImageHeight;
                                if (ret1 == 0)
                                {
                                    sb.AppendLine(string.Format("{0}, {1}, {2},", -1 * (item.CameraId + 1), item.CursorPos.X * dImgWidth1, item.CursorPos.Y * dImgHeight1));
                                }
                            }
                        }
                    }
                    else if (cursorType == 1)
                    {
                        for (int i = 0; i < _viewModel.VerGridNum; i++)
                        {
                            for (int j = 0; j < _viewModel.HorGridNum; j++)
                            {
                                LorviZa.ViewModels.Contents.CrossCursorInfo item = new LorviZa.ViewModels.Contents.CrossCursorInfo();
                                int pjid = 0;
                                Point cursorPos = new Point();
                                if (GetCrossCursorInfo(i, j, ref item) == 0)
                                {
                                    pjid = GetProjectId(item.ScreenCursorPos.X, item.ScreenCursorPos.Y, ref cursorPos, true);
                                    if (pjid >= 0)
                                    {
                                        IIAPoint screenPoint = RotationScreenConvertToPjPosition(new IIAPoint { X = cursorPos.X, Y = cursorPos.Y }, pjid);
                                        sb.AppendLine(string.Format("{0}, {1}, {2},", pjid, screenPoint.X, screenPoint.Y));
                                    }
                                }
                            }
                        }
                    }
                    else if (cursorType == 2)
                    {
                        // For the larger grids this type scales by the cursor's camera image size,
                        // not by the canvas size the 2x2 branch uses.
                        for (int i = 0; i < _viewModel.VerGridNum; i++)
                        {
                            for (int j = 0; j < _viewModel.HorGridNum; j++)
                            {
                                LorviZa.ViewModels.Contents.CrossCursorInfo item = new LorviZa.ViewModels.Contents.CrossCursorInfo();
                                int ret1 = GetCrossCursorInfo(i, j, ref item);
                                CameraObject cameraObject1 = IIAController.Controller.MasterDataManager.Default.GetObject(systemOutLine.CamLayoutInfo.CamLayoutList[item.CameraId].CameraID) as CameraObject;
                                double dImgWidth1 = cameraObject1.SettingInfo.ImageWidth;
                                double dImgHeight1 = cameraObject1.SettingInfo.ImageHeight;
                                if (ret1 == 0)
                                {
                                    sb.AppendLine(string.Format("{0}, {1}, {2},", 0, item.CursorPos.X * dImgWidth1, item.CursorPos.Y * dImgHeight1));
                                }
                            }
                        }
                    }
                }
                else if (GridType == 2)
                {
                    // For this type the loops swap: columns are outer and rows inner, so cursors
                    // go down each column. For a 2 x 3 grid the order is (0,0), (1,0), (2,0),
                    // (0,1), (1,1), (2,1), with (row, column) order.
                    if (cursorType == 0)
                    {
                        for (int i = 0; i < _viewModel.HorGridNum; i++)
                        {
                            for (int j = 0; j < _viewModel.VerGridNum; j++)
                            {
                                LorviZa.ViewModels.Contents.CrossCursorInfo result = new LorviZa.ViewModels.Contents.CrossCursorInfo();
                                int ret1 = GetCrossCursorInfo(j, i, ref result);
                                CameraObject cameraObject1 = IIAController.Controller.MasterDataManager.Default.GetObject(systemOutLine.CamLayoutInfo.CamLayoutList[result.CameraId].CameraID) as CameraObject;
                                double dImgWidth1 = cameraObject1.SettingInfo.ImageWidth;
                                double dImgHeight1 = cameraObject1.SettingInfo.ImageHeight;
                                if (ret1 == 0)
                                {
                                    sb.AppendLine(string.Format("{0}, {1}, {2},", -1 * (result.CameraId + 1), result.CursorPos.X * dImgWidth1, result.CursorPos.Y * dImgHeight1));
                                }
                            }
                        }
                    }
                    else if (cursorType == 1)
                    {
                        for (int i = 0; i < _viewModel.HorGridNum; i++)
                        {
                            for (int j = 0; j < _viewModel.VerGridNum; j++)
                            {
                                LorviZa.ViewModels.Contents.CrossCursorInfo item = new LorviZa.ViewModels.Contents.CrossCursorInfo();
                                int pjid = 0;
                                Point cursorPos = new Point();
                                if (GetCrossCursorInfo(j, i, ref item) == 0)
                                {
                                    pjid = GetProjectId(item.ScreenCursorPos.X, item.ScreenCursorPos.Y, ref cursorPos, true);
                                    if (pjid >= 0)
                                    {
                                        IIAPoint screenPoint = RotationScreenConvertToPjPosition(new IIAPoint { X = cursorPos.X, Y = cursorPos.Y }, pjid);
                                        sb.AppendLine(string.Format("{0}, {1}, {2},", pjid, screenPoint.X, screenPoint.Y));
                                    }
                                }
                            }
                        }
                    }
                    else if (cursorType == 2)
                    {
                        for (int i = 0; i < _viewModel.HorGridNum; i++)
                        {
                            for (int j = 0; j < _viewModel.VerGridNum; j++)
                            {
                                LorviZa.ViewModels.Contents.CrossCursorInfo result = new LorviZa.ViewModels.Contents.CrossCursorInfo();
                                int ret1 = GetCrossCursorInfo(j, i, ref result);
                                CameraObject cameraObject1 = IIAController.Controller.MasterDataManager.Default.GetObject(systemOutLine.CamLayoutInfo.CamLayoutList[result.CameraId].CameraID) as CameraObject;
                                double dImgWidth1 = cameraObject1.SettingInfo.ImageWidth;
                                double dImgHeight1 = cameraObject1.SettingInfo.ImageHeight;
                                if (ret1 == 0)
                                {
                                    sb.AppendLine(string.Format("{0}, {1}, {2},", 0, result.CursorPos.X * dImgWidth1, result.CursorPos.Y * dImgHeight1));
                                }
                            }
                        }
                    }
                }
            }

            //文件生成
            if (ret == 0)
            {
                // The file is written here only on success. When the grid type is unsupported,
                // nothing is written and any earlier geoinfo.txt stays as it was.
                File.WriteAllText(geoInfoFile, sb.ToString());
            }
            return ret;
        }

        /// <summary>
        /// v is the row, matched against PosY, and h is the column, matched against PosX; callers
        /// pass (row, column). The first matching cursor is assigned to info and 0 is returned.
        /// With no match, info is unchanged and the result is -1.
        /// </summary>
        private int GetCrossCursorInfo(int v, int h, ref LorviZa.ViewModels.Contents.CrossCursorInfo info)
        {
            int ret = -1;
            foreach (var cursorinfo in _viewModel.CursorCollenction)
            {
                if (cursorinfo.PosX == h && cursorinfo.PosY == v)
                {
                    info = cursorinfo;
                    ret = 0;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Uses the projector id directly as an index into PjLayoutList and reads only that slot's
        /// first device. If the output is missing, the error is logged and a Resolution built by
        /// its default constructor is returned.
        /// </summary>
        private LorviZa.Model.Resolution GetPjResolution(int id)
        {

            LorviZa.Model.Resolution resolution = new LorviZa.Model.Resolution();

            ContentsOutlineSimObject systemOutLine = (ContentsOutlineSimObject)IIAController.Controller.MasterDataManager.Default.GetObject(_objectId);
            string deviceId = systemOutLine.PjLayoutInfo.PjLayoutList[id].DevicseID[0];
            LorviZa.Model.FmpOutput fmpOutput = IIAController.Controller.MasterDataManager.Default.GetObject(deviceId) as LorviZa.Model.FmpOutput;
            if (fmpOutput != null)
            {
                resolution = new LorviZa.Model.Resolution
                {
                    Width = fmpOutput.FmpInfo.ResolutionInfo.Width,
                    Height = fmpOutput.FmpInfo.ResolutionInfo.Height
                };
            }
            else
            {
                try
                {
                    throw new InvalidOperationException(Utilities.DebugInfo.FormatMessage("fmpOutput is null"));
                }
                catch (InvalidOperationException e)
                {
                    LorviZa.Utilities.LogUtils.Error(e); // ERROR
                }
            }
            return resolution;
        }

        /// <summary>
        /// Scales the normalised position by the screen layout size, then shifts it by 100 on both
        /// axes. For example, 0.5 × 2200 − 100 = 1000. Projectors are tested in pjInfoList order
        /// and the first hit wins. cursorPos gets the position relative to that projector. With no
        /// hit, or a null list, the result is -1 and cursorPos is unchanged.
        /// </summary>
        private int GetProjectId(double positionX, double positionY, ref Point cursorPos, bool blnRealPos = false)
        {
            int ret = -1;
            double pointX = positionX * _screenLayoutWidth - 100;
            double pointY = positionY * _screenLayoutHeight - 100;
            if (_pjLayoutJsonData.pjInfoList != null)
            {
                foreach (var item in _pjLayoutJsonData.pjInfoList)
                {
                    // JudgePointInPj changes pointX/pointY only on a hit, so a miss leaves the
                    // original point for the next projector.
                    if (JudgePointInPj(item, ref pointX, ref pointY, blnRealPos))
                    {
                        ret = item.pj;
                        cursorPos.X = pointX;
                        cursorPos.Y = pointY;
                        break;
                    }
                }
            }

            return ret;
        }
        /// <summary>
        /// A projector's cell is one default width wide (colIndex to colIndex + 1) and rowSpan
        /// default heights tall. Edges are inclusive, so a point on a shared edge goes to whichever
        /// projector is tested first. A projector with no location entry never matches.
        /// </summary>
        private bool JudgePointInPj(PjInfoJson pjInfo, ref double pointX, ref double pointY, bool blnRealPos = false)
        {
            bool ret = false;
            var pjLocation = _pjLocationInfos.FirstOrDefault(o => o.pj == pjInfo.pj);
            if (pjLocation != null && ((pointX >= (pjLocation.colIndex * _pjDefaultWidth) && pointX <= ((pjLocation.colIndex + 1) * _pjDefaultWidth))) && ((pointY >= (pjLocation.rowIndex * _pjDefaultHeight) && pointY <= ((pjLocation.rowIndex + pjLocation.rowSpan) * _pjDefaultHeight))))
            {
                ret = true;
                pointX = pointX - pjLocation.colIndex * _pjDefaultWidth;
                pointY = pointY - pjLocation.rowIndex * _pjDefaultHeight;
                // With blnRealPos, local Y is divided by rowSpan to bring a tall cell back to one
                // default height. For example, rowIndex 1, rowSpan 2, height 500 and Y 1400: local
                // Y is 900, then 450.
                if (blnRealPos)
                {
                    pointY = pointY / pjLocation.rowSpan;
                }
            }
            return ret;
        }

        /// <summary>
        /// Turns a position inside a projector's cell (0.._pjDefaultWidth, 0.._pjDefaultHeight)
        /// into that projector's pixels, using its rotation. With rotation 90, a 400x300 cell,
        /// 1920x1080 output and point (100, 150): X = 150 / 300 × 1920 = 960 and Y = 1080 × (1 −
        /// 100 / 400) = 810. A rotation other than 0, 90, 180 or 270 returns the point as
        /// constructed.
        /// </summary>
        private IIAPoint RotationScreenConvertToPjPosition(IIAPoint cursorPoint, int pjId)
        {
            IIAPoint newCursorPos = new IIAPoint();
            // The resolution is looked up before the layout-entry check, so a missing output is
            // logged even when the entry is also missing.
            LorviZa.Model.Resolution resolution = GetPjResolution(pjId);
            var pjInfoJson = _pjLayoutJsonData.pjInfoList?.FirstOrDefault(o => o.pj == pjId);

            try
            {
                if (pjInfoJson == null)
                {
                    throw new InvalidOperationException(Utilities.DebugInfo.FormatMessage("pjInfoJson is null"));
                }
            }
            catch (InvalidOperationException e)
            {
                LorviZa.Utilities.LogUtils.Error(e); // ERROR
                return newCursorPos;
            }

            double pjDefaultWidth = _pjDefaultWidth;
            double pjDefaultHeight = _pjDefaultHeight;
            double rotation = pjInfoJson.rotation;
            if (rotation == 0)
            {

                newCursorPos.X = (cursorPoint.X / _pjDefaultWidth * resolution.Width);
                newCursorPos.Y = (cursorPoint.Y / _pjDefaultHeight * resolution.Height);
            }
            else if (rotation == 90)
            {
                newCursorPos.X = (cursorPoint.Y / pjDefaultHeight * resolution.Width);
                newCursorPos.Y = (resolution.Height * (1 - cursorPoint.X / pjDefaultWidth));
            }
            else if (rotation == 180)
            {
                newCursorPos.X = (resolution.Width * (1 - cursorPoint.X / pjDefaultWidth));
                newCursorPos.Y = (resolution.Height * (1 - cursorPoint.Y / pjDefaultHeight));
            }
            else if (rotation == 270)
            {
                newCursorPos.X = (resolution.Width * (1 - cursorPoint.Y / pjDefaultHeight));
                newCursorPos.Y = (cursorPoint.X / pjDefaultWidth * resolution.Height);
            }
            return newCursorPos;
        }

        /// <summary>
        /// The inverse of RotationScreenConvertToPjPosition for each rotation: projector pixels go
        /// back to a position inside the cell. Using the example above, (960, 810) at rotation 90
        /// gives X = (1080 − 810) / 1080 × 400 = 100 and Y = 960 / 1920 × 300 = 150. A missing
        /// layout entry or an unhandled rotation returns the point as constructed.
        /// </summary>
        private IIAPoint RotationPjPositionConvertToScreen(IIAPoint pjPoint, int pjId)
        {
            IIAPoint newCursorPos = new IIAPoint();
            var resolution = GetPjResolution(pjId);
            var pjInfoJson = _pjLayoutJsonData.pjInfoList?.FirstOrDefault(o => o.pj == pjId);
            try
            {
                if (pjInfoJson == null)
                {
                    throw new InvalidOperationException(Utilities.DebugInfo.FormatMessage("pjInfoJson is null"));
                }
            }
            catch (InvalidOperationException e)
            {
                LorviZa.Utilities.LogUtils.Error(e); // ERROR
                return newCursorPos;
            }

            double pjDefaultWidth = _pjDefaultWidth;
            double pjDefaultHeight = _pjDefaultHeight;
            double rotation = pjInfoJson.rotation;
            // Each branch must stay the exact inverse of the matching branch in
            // RotationScreenConvertToPjPosition, or points converted both ways will drift.
            if (rotation == 0)
            {
                newCursorPos.X = ((pjPoint.X / resolution.Width * _pjDefaultWidth));
                newCursorPos.Y = (pjPoint.Y / resolution.Height * _pjDefaultHeight);
            }
            else if (rotation == 90)
            {
                newCursorPos.X = (resolution.Height - pjPoint.Y) / resolution.Height * pjDefaultWidth;
                newCursorPos.Y = (pjPoint.X / resolution.Width * pjDefaultHeight);
            }
            else if (rotation == 180)
            {
                newCursorPos.X = (resolution.Width - pjPoint.X) / resolution.Width * pjDefaultWidth;
                newCursorPos.Y = (resolution.Height - pjPoint.Y) / resolution.Height * pjDefaultHeight;
            }
            else if (rotation == 270)
            {
                newCursorPos.X = (pjPoint.Y / resolution.Height * pjDefaultWidth);
                newCursorPos.Y = (resolution.Width - pjPoint.X) / resolution.Width * pjDefaultHeight;
            }
            return newCursorPos;
        }
    }
}
