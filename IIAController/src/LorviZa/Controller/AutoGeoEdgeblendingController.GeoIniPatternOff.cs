/*
 * Builds a geometry and edge-blending parameter text file for a contents outline, and switches off
 * test patterns, grids and projector uniformity and color-matching settings on FMP outputs and
 * projectors. The file writer reads the projector layout, camera layout, device resolutions,
 * overlap, outline points and margins, then writes the text only when the outline grid maps to a
 * connection mode. Most device operations start one Task per device ID and block on Task.WaitAll;
 * the restore method does not wait. The off and restore methods share an oldSettings dictionary
 * keyed by device ID, whose inner keys "UFC", "UNIFORMITY-…" and "Color" must match between the
 * two, so the off step must run first with the same dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using LorviZa.Model;
using LorviZa.Service;
using static IIAController.Controller.MasterDataManager;

namespace LorviZa.Controller
{
    public partial class AutoGeoEdgeblendingController : BaseController
    {
        /// <summary>
        /// Appends lines to the geoinfo.txt text in a fixed order: a header, one capture range per
        /// camera, one resolution line per device, the blending overlap, the connection mode, the
        /// outline grid size, the outline points and the margins. With cameraId null every camera
        /// is covered; otherwise only cameras up to and including the matching one. Returns 0 after
        /// writing the file, or -1 without writing anything when NumH and NumV fit no connection
        /// mode.
        /// </summary>
        public int PJOutputGeoIniFile(ContentsOutlineObject contentsOutlineObject, string cameraId = null, bool geocorrect_fisheye_options = false)
        {
            int ret = 0;

            // 変数テキストファイルを作成
            StringBuilder text = new StringBuilder();
            // The path is joined with backslashes by plain concatenation, so the ObjId folder
            // under baseWorkFolder must already exist when File.WriteAllText runs, or it throws
            // DirectoryNotFoundException.
            string filePath = baseWorkFolder + "\\" + contentsOutlineObject.ObjId + "\\geoinfo.txt";

            // マルチプロジェクタの横並びサイズ
            int projectorInstallX = 0;
            // マルチプロジェクタの縦並びサイズ
            int projectorInstallY = 0;
            projectorInstallX = contentsOutlineObject.PjLayoutInfo.PjLayoutNumH;
            projectorInstallY = contentsOutlineObject.PjLayoutInfo.PjLayoutNumV;
            // PjLayoutNumS is the number of device IDs read from each layout slot in the
            // resolution loop below.
            int projectorInstallCount = contentsOutlineObject.PjLayoutInfo.PjLayoutNumS;

            // 歪み補正情報ファイル1行目
            int geomode = 0;
            // A null or empty cameraId picks the mode from the camera count and layout type; a
            // given camera takes the shorter branch further down.
            if (string.IsNullOrEmpty(cameraId))
            {
                // 撮影指定して生成させるため、カメラ番号はせずとする
                if (contentsOutlineObject.CamLayoutInfo.CamLayoutList.Count == (int)ServiceDefinitionNo.CommonDef.FIXED_CAMERA_TYPE.SGL_CAMERA)
                {
                    // 常にカメラが1台しか存在しないためシングルカメラと判定⇒0
                    geomode = (int)ServiceDefinitionNo.CommonDef.MODE_TYPE.NOT_USE;
                }
                else
                {
                    // Both-side layouts choose between two modes by orientation only.
                    if (contentsOutlineObject.LayoutType == (int)ContentsOutlineModel.LAYOUT_TYPE.bothside)
                    {
                        if (contentsOutlineObject.IsHorizontalMode)
                        {
                            // 横の両面
                            geomode = (int)ServiceDefinitionNo.CommonDef.MODE_TYPE.TWO_BOTH_POSITIONS;
                        }
                        else
                        {
                            // 縦の両面
                            geomode = (int)ServiceDefinitionNo.CommonDef.MODE_TYPE.TWO_ONE_ON_TOP_OF_ANOTHER;
                        }

                    }
                    else if (contentsOutlineObject.LayoutType == (int)ContentsOutlineModel.LAYOUT_TYPE.mixed)
                    {
                        // 横穴あき
                        if (contentsOutlineObject.IsHorizontalMode)
                        {
                            // The mixed-layout mode is computed from 0 rather than taken from an
                            // enum: horizontal gives 1 + 0x10 = 0x11 (17), vertical gives 2 + 0x10
                            // = 0x12 (18).
                            geomode++;
                        }
                        else
                        {
                            geomode += 2;
                        }
                        geomode += 0x10;
                    }
                    else
                    {
                        // Any other layout type with more than one camera falls back to FOUR.
                        geomode = (int)ServiceDefinitionNo.CommonDef.MODE_TYPE.FOUR;
                    }
                }
            }
            else
            {
                // カメラ撮影指定のため常にカメラ1台とする
                if (contentsOutlineObject.CamLayoutInfo.CamLayoutList.Count == (int)ServiceDefinitionNo.CommonDef.FIXED_CAMERA_TYPE.SGL_CAMERA)
                {
                    // With a camera given, a single camera gives NOT_USE and layout type 2 gives
                    // FOUR; any other case leaves geomode at 0.
                    geomode = (int)ServiceDefinitionNo.CommonDef.MODE_TYPE.NOT_USE;
                }
                else if (contentsOutlineObject.LayoutType == 2)
                {
                    geomode = (int)ServiceDefinitionNo.CommonDef.MODE_TYPE.FOUR;
                }
            }
            // Only null selects the all-camera header. Any other value, an empty string included,
            // is looked up by CameraID and written as its 1-based position; FindIndex returns -1
            // on no match, so an unknown ID writes 0.
            if (cameraId == null)
            {
                // カメラ番号⇒撮影に使用したカメラ番号を渡す(0は単一カメラ)
                text.AppendLine($"{projectorInstallX}, {projectorInstallY}, {projectorInstallCount}, " +
                                $"{contentsOutlineObject.CamLayoutInfo.CamLayoutList.Count}, {geomode}, 0");
            }
            else
            {
                // 撮影で指定したカメラが位置するプロジェクター投映領域情報を渡す
                text.AppendLine($"{projectorInstallX}, {projectorInstallY}, {projectorInstallCount}, " +
                                $"{contentsOutlineObject.CamLayoutInfo.CamLayoutList.FindIndex(item => item.CameraID.Equals(cameraId)) + 1}, {geomode}, 0");
            }

            // プロジェクター投映領域情報ファイル2行目格子番号１
            RmiaCaptureRange captureRangeInfo = new RmiaCaptureRange();
            // A free layout treats the whole array as one row: 3 columns by 2 rows gives 1, 6, 1,
            // 1, while a grid layout gives 1, 3, 1, 2. Only the FMP branch below uses this range.
            if (contentsOutlineObject.PjLayoutInfo.LayoutType == PjLayoutTypes.Free)
            {
                captureRangeInfo.lHorStartIdx = 1;
                captureRangeInfo.lHorEndIdx = projectorInstallX * projectorInstallY;
                captureRangeInfo.lVerStartIdx = 1;
                captureRangeInfo.lVerEndIdx = 1;
            }
            else
            {
                captureRangeInfo.lHorStartIdx = 1;
                captureRangeInfo.lHorEndIdx = projectorInstallX;
                captureRangeInfo.lVerStartIdx = 1;
                captureRangeInfo.lVerEndIdx = projectorInstallY;
            }

            // FMP contents repeat the same capture range once per camera; other contents compute a
            // range per camera from its binding info.
            if (contentsOutlineObject.ContentsOutlineTypes == ContentsOutlineTypes.FMP)
            {
                // With a cameraId the loop bound is the matched index plus 1, so cameras 0 through
                // the matched one get a line, and an unknown ID gives no lines at all.
                if (cameraId == null)
                {
                    // 撮影に使用したカメラ台数分格子番号１の値を記載する
                    for (int i = 0; i < Enumerable.Count(contentsOutlineObject.CamLayoutInfo.CamLayoutList); i++)
                    {
                        text.AppendLine($"{captureRangeInfo.lHorStartIdx}, {captureRangeInfo.lHorEndIdx}, " +
                                        $"{captureRangeInfo.lVerStartIdx}, {captureRangeInfo.lVerEndIdx},");
                    }
                }
                else
                {
                    // 撮影に使用したカメラまでの台数分格子番号１の値を記載する
                    for (int i = 0; i < contentsOutlineObject.CamLayoutInfo.CamLayoutList.FindIndex(item => item.CameraID.Equals(cameraId)) + 1; i++)
                    {
                        text.AppendLine($"{captureRangeInfo.lHorStartIdx}, {captureRangeInfo.lHorEndIdx}, " +
                                        $"{captureRangeInfo.lVerStartIdx}, {captureRangeInfo.lVerEndIdx},");
                    }
                }
            }
            else
            {
                // In FOUR mode each camera's binding comes from GetCameraBindingInfo_1by1,
                // otherwise from GetCameraBindingInfo. CalculateGridBounds returns Begin, End,
                // Top, Bottom in the same horizontal start, end, vertical start, end order as the
                // FMP lines.
                if (geomode == (int)ServiceDefinitionNo.CommonDef.MODE_TYPE.FOUR)
                {
                    if (cameraId == null)
                    {
                        // 撮影に使用したカメラ台数分格子番号１の値を記載する
                        for (int i = 0; i < Enumerable.Count(contentsOutlineObject.CamLayoutInfo.CamLayoutList); i++)
                        {
                            var ret_bind = CalculateGridBounds(IIACommonUtility.GetCameraBindingInfo_1by1(contentsOutlineObject.CamLayoutInfo.CamLayoutList[i].CameraID));

                            text.AppendLine($"{ret_bind.Begin}, {ret_bind.End}, " +
                                            $"{ret_bind.Top}, {ret_bind.Bottom},");
                        }
                    }
                    else
                    {
                        // 撮影に使用したカメラまでの台数分格子番号１の値を記載する
                        for (int i = 0; i < contentsOutlineObject.CamLayoutInfo.CamLayoutList.FindIndex(item => item.CameraID.Equals(cameraId)) + 1; i++)
                        {
                            var ret_bind = CalculateGridBounds(IIACommonUtility.GetCameraBindingInfo_1by1(contentsOutlineObject.CamLayoutInfo.CamLayoutList[i].CameraID));

                            text.AppendLine($"{ret_bind.Begin}, {ret_bind.End}, " +
                                            $"{ret_bind.Top}, {ret_bind.Bottom},");
                        }
                    }
                }
                else
                {
                    if (cameraId == null)
                    {
                        // 撮影に使用したカメラ台数分格子番号１の値を記載する
                        for (int i = 0; i < Enumerable.Count(contentsOutlineObject.CamLayoutInfo.CamLayoutList); i++)
                        {
                            var ret_bind = CalculateGridBounds(IIACommonUtility.GetCameraBindingInfo(contentsOutlineObject.CamLayoutInfo.CamLayoutList[i].CameraID));

                            text.AppendLine($"{ret_bind.Begin}, {ret_bind.End}, " +
                                            $"{ret_bind.Top}, {ret_bind.Bottom},");
                        }
                    }
                    else
                    {
                        // 撮影に使用したカメラまでの台数分格子番号１の値を記載する
                        for (int i = 0; i < contentsOutlineObject.CamLayoutInfo.CamLayoutList.FindIndex(item => item.CameraID.Equals(cameraId)) + 1; i++)
                        {
                            var ret_bind = CalculateGridBounds(IIACommonUtility.GetCameraBindingInfo(contentsOutlineObject.CamLayoutInfo.CamLayoutList[i].CameraID));

                            text.AppendLine($"{ret_bind.Begin}, {ret_bind.End}, " +
                                            $"{ret_bind.Top}, {ret_bind.Bottom},");
                        }
                    }
                }
            }

            // 出力映像サイズ
            int projectionImageWidth = 0;
            int projectionImageHeight = 0;
            // 効果検証用
            int mashCnt = 0;
            // Visits rows, then columns, then device slots, indexing PjLayoutList row-major as
            // upCnt * X + leftCnt; with X = 3, row 1, column 2 reads entry 5. The list needs at
            // least X * Y entries, each with at least S device IDs, or indexing throws.
            for (int upCnt = 0; upCnt < projectorInstallY; upCnt++)
            {
                for (int leftCnt = 0; leftCnt < projectorInstallX; leftCnt++)
                {
                    for (int sideCnt = 0; sideCnt < projectorInstallCount; sideCnt++)
                    {
                        int resolutionWidth = 0;
                        int resolutionHeight = 0;

                        string projectorID = string.Empty;
                        projectorID = contentsOutlineObject.PjLayoutInfo.PjLayoutList[upCnt * projectorInstallX + leftCnt].DevicseID[sideCnt];

                        BaseObject obj = Default.GetObject(projectorID);

                        // Each device adds one line; a device of any other contents type is
                        // counted by mashCnt but writes nothing.
                        if (contentsOutlineObject.ContentsOutlineTypes == ContentsOutlineTypes.FMP)
                        {
                            // FMP出力解像度
                            FmpOutput fmpOutput = obj as FmpOutput;

                            // The object is cast with as, so a device that is not an FmpOutput
                            // leaves fmpOutput null and this dereference throws
                            // NullReferenceException.
                            resolutionWidth = fmpOutput.FmpInfo.ResolutionInfo.Width;
                            resolutionHeight = fmpOutput.FmpInfo.ResolutionInfo.Height;

                            // These are overwritten on every device, so after the loop they hold
                            // the resolution of the last device visited, which the overlap
                            // calculation uses.
                            projectionImageWidth = resolutionWidth;
                            projectionImageHeight = resolutionHeight;
                            // FMP lines carry the fixed size kind "11" and four zero fields where
                            // projector lines carry model values.
                            string sizeKind = "11";

                            text.AppendLine($"{resolutionWidth}, {resolutionHeight}, " +
                                            $"{sizeKind}, {0}, {0}, {0}, {0},");
                        }
                        else if (contentsOutlineObject.ContentsOutlineTypes == ContentsOutlineTypes.Projector)
                        {
                            // ProjectorM出力解像度
                            ProjectorObject projector = obj as ProjectorObject;

                            resolutionWidth = (int)projector.ProjectorInfo.ResolutionWidth;
                            resolutionHeight = (int)projector.ProjectorInfo.ResolutionHeight;

                            ProjectorController projectorController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, projectorID) as ProjectorController;
                            projectionImageWidth = resolutionWidth;
                            projectionImageHeight = resolutionHeight;

                            string sizeKind = string.Empty;
                            // A square frame resolution writes its single side; otherwise width *
                            // 1000 + height is padded to six digits, so width 4 and height 2 give
                            // 4002, written as "004002".
                            if ((int)projectorController.iiaPjDevice.RmiaModelInfo.FrameResolution.Width == (int)projectorController.iiaPjDevice.RmiaModelInfo.FrameResolution.Height)
                            {
                                sizeKind = ((int)projectorController.iiaPjDevice.RmiaModelInfo.FrameResolution.Width).ToString();
                            }
                            else
                            {
                                sizeKind = ((int)(projectorController.iiaPjDevice.RmiaModelInfo.FrameResolution.Width * 1000 + projectorController.iiaPjDevice.RmiaModelInfo.FrameResolution.Height)).ToString("D6");
                            }

                            // The projector line adds the model's BlackLevel, SpecBlackMode and
                            // SpecVThinning, then a trailing 0.
                            text.AppendLine($"{resolutionWidth}, {resolutionHeight}, " +
                                            $"{sizeKind}, {projectorController.iiaPjDevice.RmiaModelInfo.BlackLevel}, " +
                                            $"{projectorController.iiaPjDevice.RmiaModelInfo.SpecBlackMode}, " +
                                            $"{projectorController.iiaPjDevice.RmiaModelInfo.SpecVThinning}, {0},");
                        }
                        mashCnt++;
                    }
                }
            }

            // 幾何、エッジブレンディング情報ファイル3行目
            double blendingXOverlap = contentsOutlineObject.PjLayoutInfo.BlendingX_Overlap_Auto ? -1 : projectionImageWidth * (contentsOutlineObject.PjLayoutInfo.BlendingX_Overlap / 100);
            // An auto overlap writes the sentinel -1; otherwise the last device's resolution is
            // scaled by the overlap divided by 100, and the int cast on output truncates the
            // fraction.
            double blendingYOverlap = contentsOutlineObject.PjLayoutInfo.BlendingY_Overlap_Auto ? -1 : projectionImageHeight * (contentsOutlineObject.PjLayoutInfo.BlendingY_Overlap / 100);


            text.AppendLine($"{(int)blendingXOverlap}, {(int)blendingYOverlap},");

            // 幾何、エッジブレンディング情報ファイル4行目
            int cnctMode = -1;
            // 2 x 2 gives FOUR, NumH >= 3 with NumV == 2 gives H8, NumH == 2 with NumV >= 3 gives
            // V8, and both >= 3 gives V12. Any dimension below 2, such as 1 x 3, matches nothing
            // and leaves -1.
            if (contentsOutlineObject.NumH == 2 && contentsOutlineObject.NumV == 2)
            {
                cnctMode = (int)ServiceDefinitionNo.CommonDef.CNCT_MODE_TYPE.FOUR;
            }
            else if (contentsOutlineObject.NumH >= 3 && contentsOutlineObject.NumV == 2)
            {
                cnctMode = (int)ServiceDefinitionNo.CommonDef.CNCT_MODE_TYPE.H8;
            }
            else if (contentsOutlineObject.NumV >= 3 && contentsOutlineObject.NumH == 2)
            {
                cnctMode = (int)ServiceDefinitionNo.CommonDef.CNCT_MODE_TYPE.V8;
            }
            else if (contentsOutlineObject.NumV >= 3 && contentsOutlineObject.NumH >= 3)
            {
                cnctMode = (int)ServiceDefinitionNo.CommonDef.CNCT_MODE_TYPE.V12;
            }



            // The -1 result skips every remaining section and the file write.
            if (cnctMode == -1)
            {
                ret = -1;
            }

            if (ret == 0)
            {
                // With the fisheye option every mode writes FISHEYE_OPTION_TYPE.FOUR; without it a
                // 2 x 2 grid writes NOT_USE and every larger grid writes USE.
                if (geocorrect_fisheye_options)
                {
                    // 5行目  
                    if (cnctMode == (int)ServiceDefinitionNo.CommonDef.CNCT_MODE_TYPE.FOUR)
                    {
                        text.AppendLine($"{cnctMode}, {(int)ServiceDefinitionNo.CommonDef.FISHEYE_OPTION_TYPE.FOUR},");
                    }
                    else
                    {
                        text.AppendLine($"{cnctMode}, {(int)ServiceDefinitionNo.CommonDef.FISHEYE_OPTION_TYPE.FOUR},");
                    }
                }
                else
                {
                    if (cnctMode == (int)ServiceDefinitionNo.CommonDef.CNCT_MODE_TYPE.FOUR)
                    {
                        text.AppendLine($"{cnctMode}, {(int)ServiceDefinitionNo.CommonDef.FISHEYE_OPTION_TYPE.NOT_USE},");
                    }
                    else
                    {
                        text.AppendLine($"{cnctMode}, {(int)ServiceDefinitionNo.CommonDef.FISHEYE_OPTION_TYPE.USE},");
                    }
                }

                // 6行目
                text.AppendLine($"{contentsOutlineObject.NumH * contentsOutlineObject.NumV}, " +
                                $"{contentsOutlineObject.NumH}, {contentsOutlineObject.NumV}");

                // 7行移行は繰り返す
                if (cnctMode == (int)ServiceDefinitionNo.CommonDef.CNCT_MODE_TYPE.FOUR)
                {
                    ContentsOutlinePoint contentsOutlinePoint;

                    // In the FOUR mode the points are written in the order 0, 1, 3, 2; for a
                    // row-major 2 x 2 list this walks the corners around the rectangle instead of
                    // row by row. The list needs at least four points.
                    contentsOutlinePoint = contentsOutlineObject.ContetnsOutlinePointList[0];
                    text.AppendLine($"{(int)ServiceDefinitionNo.CommonDef.PG_CTRL_TYPE.CUSTOM_CONVERSION_POINT}, " +
                                        $"{contentsOutlinePoint.ConfigInfo.Center.X:F1}, {contentsOutlinePoint.ConfigInfo.Center.Y:F1},");

                    contentsOutlinePoint = contentsOutlineObject.ContetnsOutlinePointList[1];
                    text.AppendLine($"{(int)ServiceDefinitionNo.CommonDef.PG_CTRL_TYPE.CUSTOM_CONVERSION_POINT}, " +
                                        $"{contentsOutlinePoint.ConfigInfo.Center.X:F1}, {contentsOutlinePoint.ConfigInfo.Center.Y:F1},");

                    contentsOutlinePoint = contentsOutlineObject.ContetnsOutlinePointList[3];
                    text.AppendLine($"{(int)ServiceDefinitionNo.CommonDef.PG_CTRL_TYPE.CUSTOM_CONVERSION_POINT}, " +
                                        $"{contentsOutlinePoint.ConfigInfo.Center.X:F1}, {contentsOutlinePoint.ConfigInfo.Center.Y:F1},");

                    contentsOutlinePoint = contentsOutlineObject.ContetnsOutlinePointList[2];
                    text.AppendLine($"{(int)ServiceDefinitionNo.CommonDef.PG_CTRL_TYPE.CUSTOM_CONVERSION_POINT}, " +
                                        $"{contentsOutlinePoint.ConfigInfo.Center.X:F1}, {contentsOutlinePoint.ConfigInfo.Center.Y:F1},");
                }
                else if (cnctMode == (int)ServiceDefinitionNo.CommonDef.CNCT_MODE_TYPE.H8 || cnctMode == (int)ServiceDefinitionNo.CommonDef.CNCT_MODE_TYPE.V12)
                {
                    ContentsOutlinePoint contentsOutlinePoint;

                    // H8 and V12 write every point in stored list order, one line each, with
                    // coordinates formatted to one decimal place.
                    for (int i = 0; i < contentsOutlineObject.ContetnsOutlinePointList.Count; i++)
                    {
                        contentsOutlinePoint = contentsOutlineObject.ContetnsOutlinePointList[i];
                        text.AppendLine($"{(int)ServiceDefinitionNo.CommonDef.PG_CTRL_TYPE.CUSTOM_CONVERSION_POINT}, " +
                                        $"{contentsOutlinePoint.ConfigInfo.Center.X:F1}, {contentsOutlinePoint.ConfigInfo.Center.Y:F1},");
                    }
                }
                else if (cnctMode == (int)ServiceDefinitionNo.CommonDef.CNCT_MODE_TYPE.V8)
                {
                    ContentsOutlinePoint contentsOutlinePoint;

                    // V8 writes column by column from a row-major list: NumH = 2 and NumV = 3 read
                    // indices 0, 2, 4, 1, 3, 5.
                    for (int i = 0; i < contentsOutlineObject.NumH; i++)
                    {
                        for (int j = 0; j < contentsOutlineObject.NumV; j++)
                        {
                            contentsOutlinePoint = contentsOutlineObject.ContetnsOutlinePointList[j * contentsOutlineObject.NumH + i];
                            text.AppendLine($"{(int)ServiceDefinitionNo.CommonDef.PG_CTRL_TYPE.CUSTOM_CONVERSION_POINT}, " +
                                            $"{contentsOutlinePoint.ConfigInfo.Center.X:F1}, {contentsOutlinePoint.ConfigInfo.Center.Y:F1},");
                        }
                    }
                }
            }

            // 8行目
            if (ret == 0)
            {
                // The margin block always opens with "4,", followed by the margin pairs.
                text.AppendLine("4,");

                // Disabled margins, or an enabled but empty list, write four zero pairs.
                if (!contentsOutlineObject.MarginEnable || contentsOutlineObject.MarginSettings.Count <= 0)
                {
                    text.AppendLine("0.0, 0.0, ");
                    text.AppendLine("0.0, 0.0, ");
                    text.AppendLine("0.0, 0.0, ");
                    text.AppendLine("0.0, 0.0, ");
                }
                else
                {
                    foreach (var marginSetting in contentsOutlineObject.MarginSettings)
                    {
                        // Each setting writes one line, X divided by 100 with three decimals and Y
                        // divided by 100 in default format, so the line count follows the list
                        // length.
                        text.AppendLine($"{marginSetting.X / 100:F3}, {marginSetting.Y / 100}, ");
                    }
                }
            }

            if (ret == 0)
            {
                // WriteAllText replaces any existing file at this path.
                File.WriteAllText(filePath, text.ToString());
            }

            return ret;
        }

        /// <summary>
        /// Parses IDs of the form "a-b". Top and Bottom are the smallest and largest first numbers;
        /// Begin and End are the first and last second numbers, in list order, among IDs whose
        /// first number equals that of the first ID. ["2-1","2-2","3-1","3-2"] gives (1, 2, 2, 3).
        /// An empty list throws at squareIds[0], an ID without "-" throws at parts[1], and
        /// non-numeric parts make int.Parse throw.
        /// </summary>
        public (int Begin, int End, int Top, int Bottom) CalculateGridBounds(List<string> squareIds)
        {
            // These starting values are returned only if ends stays empty, which a non-empty list
            // cannot produce, since the first ID always matches begin.
            int maxBegin = int.MinValue;
            int maxEnd = int.MaxValue;
            int maxTop = int.MaxValue;
            int maxBottom = int.MinValue;

            int begin = int.Parse(squareIds[0].Split('-')[0]);
            List<int> ends = new List<int>();

            foreach (var id in squareIds)
            {
                var parts = id.Split('-');
                int x = int.Parse(parts[0]);
                int y = int.Parse(parts[1]);

                // Only IDs in the same first-number group as the first ID feed Begin and End.
                if (x == begin)
                {
                    ends.Add(y);
                }

                // The comparisons use x, the first number, so Top and Bottom span the first
                // numbers.
                if (x < maxTop) maxTop = x;
                if (x > maxBottom) maxBottom = x;
            }

            if (ends.Count > 0)
            {
                maxBegin = ends[0];
                // Last takes the final entry in list order, not the largest value, so the input
                // order decides End.
                maxEnd = ends.Last<int>();
            }

            return (maxBegin, maxEnd, maxTop, maxBottom);
        }

        /// <summary>
        /// Sends test pattern OFF to the first device ID of each layout entry when it is an
        /// FmpOutput, in parallel, and waits for all of them. Always returns 0.
        /// </summary>
        public int SetAllFmpTestPatternOff(LorviZa.Model.ContentsOutlineObject contentsOutlineObject)
        {
            int ret = 0;

            List<Task> taskList = new List<Task>();

            for (int sideCnt = 0; sideCnt < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; sideCnt++)
            {
                // Declared inside the loop so that each task captures its own ID rather than a
                // shared loop variable.
                string fmpObjId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[sideCnt].DevicseID[0];

                BaseObject obj = Default.GetObject(fmpObjId);

                // Objects of any other type are skipped without a task.
                if (obj is FmpOutput)
                {
                    taskList.Add(Task.Run(() =>
                    {
                        var controller = GetFmpControllerByOutput(fmpObjId);
                        var outputIndex = GetFmpOutputIndex(fmpObjId);
                        controller.SetTestPattern("OFF", outputIndex, false);
                    }));
                }
            }
            // タスクを待ち合わせる
            Task.WaitAll(taskList.ToArray());
            return ret;
        }

        /// <summary>
        /// For every sub-device ID, saves the current uniformity flexible correction, per-color
        /// uniformity and color matching values, sets them off, and then turns off the test
        /// patterns. Saved values go into oldSettings under the device ID, in the format
        /// SetAllProjectorForFMPRestore reads.
        /// </summary>
        public void SetAllProjectorForFMPOff(ContentsOutlineObject contentsOutlineObject, Dictionary<string, Dictionary<string, object>> oldSettings)
        {
            List<Task> taskList = new List<Task>();
            for (int sideCnt = 0; sideCnt < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; sideCnt++)
            {
                if (contentsOutlineObject.PjLayoutInfo.PjLayoutList[sideCnt].DevicseSubID.Count != 0)
                {
                    for (int subCnt = 0; subCnt < contentsOutlineObject.PjLayoutInfo.PjLayoutList[sideCnt].DevicseSubID.Count; subCnt++)
                    {
                        string pjId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[sideCnt].DevicseSubID[subCnt].ToString();
                        BaseObject obj = Default.GetObject(pjId);

                        Dictionary<string, object> settings = new Dictionary<string, object>();
                        // Dictionary.Add throws ArgumentException when this ID is already a key,
                        // so oldSettings must not already hold it and the same sub-ID must not
                        // appear twice. The entry is added on the calling thread, and each task
                        // writes only to its own settings dictionary.
                        oldSettings.Add(pjId, settings);

                        // タスクに入れる
                        taskList.Add(Task.Run(() =>
                        {
                            ProjectorController projectorController = ProjectManager.GetInstance().GetController
                                 (ProjectManager.ControllerType.ProjectorController, pjId) as ProjectorController;

                            IIAPjCmdValueSet? value;

                            // UFC OFF
                            IIAPjCmdValueSet setValueOff = new IIAPjCmdValueSet();

                            // The current value is saved under "UFC" before index 0 is sent; if it
                            // cannot be read, nothing is saved or changed.
                            if (projectorController.IsSupporttUniformityFlexibleCorrection())
                            {
                                value = projectorController.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "UNIFORMITY", "UNIFORMITY-FLEXIBLE CORRECTION");
                                if (value != null)
                                {
                                    settings.Add("UFC", (IIAPjCmdValueSet)value);
                                    setValueOff.valueIdx = 0;
                                    projectorController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "UNIFORMITY", "UNIFORMITY-FLEXIBLE CORRECTION", setValueOff);
                                }
                            }

                            // Each color is read and zeroed by UFMISetDictionary, and its original
                            // array is saved under the command name, which the restore finds by
                            // the "UNIFORMITY-" prefix.
                            if (projectorController.IsSupportUniformityColor())
                            {
                                // 白
                                UFMISetDictionary(projectorController, settings, "UNIFORMITY-WHITE", "UNIFORMITY-WHITE");

                                // 赤
                                UFMISetDictionary(projectorController, settings, "UNIFORMITY-RED", "UNIFORMITY-RED");

                                // 緑
                                UFMISetDictionary(projectorController, settings, "UNIFORMITY-GREEN", "UNIFORMITY-GREEN");

                                // 青
                                UFMISetDictionary(projectorController, settings, "UNIFORMITY-BLUE", "UNIFORMITY-BLUE");
                            }

                            // CM OFF
                            value = projectorController.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING");
                            // Color matching is saved under "Color" and switched off the same way
                            // as UFC, reusing setValueOff with index 0.
                            if (value != null)
                            {
                                settings.Add("Color", (IIAPjCmdValueSet)value);
                                setValueOff.valueIdx = 0;
                                projectorController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING", setValueOff);
                            }
                        }));
                    }
                }
            }
            // タスクを待ち合わせる
            Task.WaitAll(taskList.ToArray());

            // テストパターンOFF
            SetAllProjectorForFMPTestPatternOff(contentsOutlineObject);
        }

        /// <summary>
        /// Restores every sub-device of each layout entry, as saved by the off step. The tasks are
        /// started but not waited for, so this returns before the restore is done.
        /// </summary>
        public void SetAllProjectorForFMPRestore(ContentsOutlineObject contentsOutlineObject, Dictionary<string, Dictionary<string, object>> oldSettings)
        {
            // Gain等元に戻す
            List<Task> taskList = new List<Task>();
            for (int sideCnt = 0; sideCnt < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; sideCnt++)
            {
                for (int subCnt = 0; subCnt < contentsOutlineObject.PjLayoutInfo.PjLayoutList[sideCnt].DevicseSubID.Count; subCnt++)
                {
                    string pjObjId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[sideCnt].DevicseSubID[subCnt];
                    BaseObject obj = Default.GetObject(pjObjId);

                    taskList.Add(Task.Run(() =>
                    {
                        ProjectorController projectorController = ProjectManager.GetInstance().GetController
                            (ProjectManager.ControllerType.ProjectorController, pjObjId) as ProjectorController;

                        Dictionary<string, object> settings = new Dictionary<string, object>();
                        // Devices without a saved entry are left unchanged.
                        if (oldSettings.ContainsKey(pjObjId))
                        {
                            settings = oldSettings[pjObjId];
                            object value;

                            // UFC ON
                            if (projectorController.IsSupporttUniformityFlexibleCorrection())
                            {
                                // UFC is restored only when the device still supports it and a
                                // value was saved.
                                if (settings != null && settings.ContainsKey("UFC"))
                                {
                                    value = settings["UFC"];
                                    if (value is IIAPjCmdValueSet setValue)
                                    {
                                        projectorController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "UNIFORMITY", "UNIFORMITY-FLEXIBLE CORRECTION", setValue);
                                    }
                                }
                            }

                            if (projectorController.IsSupportUniformityColor())
                            {
                                // The keys are copied into a list before the loop, and "UFC" and
                                // "Color" are excluded because they lack the "UNIFORMITY-" text.
                                foreach (string key in settings.Keys.Where(key => key.Contains("UNIFORMITY-")).ToList())
                                {
                                    value = settings[key];
                                    // Only values stored as arrays are sent back; anything else
                                    // under a matching key is skipped.
                                    IIAPjCmdValueSetOther[] setValueOther = value as IIAPjCmdValueSetOther[];
                                    if (setValueOther != null)
                                    {
                                        projectorController.SetCustomCommandOther("UNIFORMITY", key, setValueOther);
                                    }
                                }
                            }

                            // CM ON
                            if (settings != null && settings.ContainsKey("Color"))
                            {
                                // Color matching is restored last, the same order the off step
                                // used.
                                value = settings["Color"];
                                if (value is IIAPjCmdValueSet setValue)
                                {
                                    projectorController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING", setValue);
                                }
                            }
                        }
                    }));
                }
            }
        }

        /// <summary>
        /// Zeroes one uniformity color through UFMISetColor and keeps the original array under
        /// commandL1orL2, but only when the device returned entries.
        /// </summary>
        private void UFMISetDictionary(ProjectorController controller, Dictionary<string, object> settings, string command, string commandL1orL2)
        {
            IIAPjCmdValueSetOther[] colorConfig = UFMISetColor(controller, commandL1orL2);
            if (colorConfig.Length != 0)
            {
                settings.Add(commandL1orL2, colorConfig);
            }
        }

        /// <summary>
        /// Reads the current entries for one uniformity color and, when there are any, writes Type
        /// 1 with Value 0 to the first two of them. It returns the original array, not the zeroed
        /// one, so the caller can save it for the restore.
        /// </summary>
        private IIAPjCmdValueSetOther[] UFMISetColor(ProjectorController controller, string CommandName)
        {
            IIAPjCmdValueSetOther[] colorConfig = controller.GetUFMIColorMode(CommandName);
            if (colorConfig.Length != 0)
            {
                // A non-empty result must hold at least two entries, or reading colorConfig[1]
                // throws IndexOutOfRangeException.
                IIAPjCmdValueSetOther[] setValue = new IIAPjCmdValueSetOther[2];
                IIAPjCmdValueSetOther setValueOff = new IIAPjCmdValueSetOther();
                IIAPjCmdValueSetOther setValueOther = new IIAPjCmdValueSetOther();
                setValueOff.Type = 1;
                setValueOff.Value = 0;
                // Each entry keeps its own valueIdx so the write targets the same items that were
                // read.
                setValueOff.valueIdx = colorConfig[0].valueIdx;
                setValue[0] = setValueOff;
                setValueOther.Type = 1;
                setValueOther.Value = 0;
                setValueOther.valueIdx = colorConfig[1].valueIdx;
                setValue[1] = setValueOther;

                controller.SetCustomCommandOther("UNIFORMITY", CommandName, setValue);
            }
            return colorConfig;
        }

        /// <summary>
        /// Sends test pattern OFF to every non-empty sub-device ID in parallel and waits for all
        /// tasks.
        /// </summary>
        public void SetAllProjectorForFMPTestPatternOff(ContentsOutlineObject contentsOutlineObject)
        {
            List<Task> taskList = new List<Task>();
            for (int sideCnt = 0; sideCnt < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; sideCnt++)
            {
                if (contentsOutlineObject.PjLayoutInfo.PjLayoutList[sideCnt].DevicseSubID.Count != 0)
                {
                    for (int subCnt = 0; subCnt < contentsOutlineObject.PjLayoutInfo.PjLayoutList[sideCnt].DevicseSubID.Count; subCnt++)
                    {
                        string pjObjId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[sideCnt].DevicseSubID[subCnt].ToString();
                        if (!string.IsNullOrEmpty(pjObjId))
                        {
                            taskList.Add(Task.Run(() =>
                            {
                                ProjectorController projectorController = ProjectManager.GetInstance().GetController
                                    (ProjectManager.ControllerType.ProjectorController, pjObjId) as ProjectorController;
                                // IDs with no ProjectorController are skipped by the
                                // null-conditional call.
                                projectorController?.SetTestPatternByName("OFF");
                            }));
                        }
                    }
                }
            }
            // タスクを待ち合わせる
            Task.WaitAll(taskList.ToArray());
        }

        /// <summary>
        /// Turns off the test pattern on every device ID of every layout entry, FMP outputs through
        /// their FMP controller and projectors through their ProjectorController, and waits for all
        /// tasks. Always returns 0.
        /// </summary>
        public int SetAllPJTestPatternOff(ContentsOutlineObject contentsOutlineObject)
        {
            int ret = 0;
            List<Task> taskList = new List<Task>();
            for (int sideCnt = 0; sideCnt < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; sideCnt++)
            {
                for (int virtCnt = 0; virtCnt < contentsOutlineObject.PjLayoutInfo.PjLayoutList[sideCnt].DevicseID.Count; virtCnt++)
                {
                    string pjObjId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[sideCnt].DevicseID[virtCnt];

                    // The object is looked up on the calling thread, and each task branches on its
                    // type; other types make the task do nothing.
                    BaseObject obj = Default.GetObject(pjObjId);
                    taskList.Add(Task.Run(() =>
                    {
                        if (obj is FmpOutput)
                        {
                            var controller = GetFmpControllerByOutput(pjObjId);
                            var outputIndex = GetFmpOutputIndex(pjObjId);
                            controller.SetTestPattern("OFF", outputIndex, false);
                        }
                        else if (obj is ProjectorObject)
                        {
                            ProjectorController controller = ProjectManager.GetInstance().GetController
                            (ProjectManager.ControllerType.ProjectorController, pjObjId) as ProjectorController;
                            controller?.SetTestPatternByName("OFF");
                        }
                    }));
                }
            }
            // タスクを待ち合わせる
            Task.WaitAll(taskList.ToArray());
            return ret;
        }

        /// <summary>
        /// For the first device ID of each layout entry that is an FmpOutput, switches off the 360
        /// outer frame and clears the mask cursors, in parallel, then waits. Always returns 0.
        /// </summary>
        public int SetAllFmpOutputGridOff(ContentsOutlineObject contentsOutlineObject)
        {
            int ret = 0;

            // 360 OFF
            // マスク枠 解除

            List<Task> taskList = new List<Task>();
            for (int sideCnt = 0; sideCnt < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; sideCnt++)
            {
                string pjObjId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[sideCnt].DevicseID[0];
                BaseObject obj = Default.GetObject(pjObjId);

                if (obj is FmpOutput)
                {
                    taskList.Add(Task.Run(() =>
                    {
                        var controller = GetFmpControllerByOutput(pjObjId);
                        var outputIndex = GetFmpOutputIndex(pjObjId);

                        // 360 OFF
                        IIAPjCmdValueSet setFmp360Off = new IIAPjCmdValueSet();
                        // Index 0 is sent as the off value, and the same value set is passed again
                        // with the cursor mask below.
                        setFmp360Off.valueIdx = 0;
                        controller.SetPanelOuterFrameCameraLink(outputIndex, setFmp360Off);

                        // マスク枠解除
                        uint showPatternMask = 100;

                        // Builds 100 cursors, each switched off with gridNo 0 to 99; every value
                        // fits the byte cast.
                        IIACameraLinkCursor[] mask = new IIACameraLinkCursor[showPatternMask];
                        for (int show = 0; show < showPatternMask; show++)
                        {
                            mask[show].isOnOff = 0;
                            mask[show].gridNo = (byte)show;
                        }

                        controller.SetDispCursorCameraLink(outputIndex, setFmp360Off, mask, showPatternMask);
                    }));
                }
            }
            // タスクを待ち合わせる
            Task.WaitAll(taskList.ToArray());

            return ret;
        }

        /// <summary>
        /// Covers every device ID of each entry. FMP outputs get the same 360 off and mask clearing
        /// as SetAllFmpOutputGridOff in tasks, while projectors only get 360 off, sent
        /// synchronously on the calling thread before the wait. Always returns 0.
        /// </summary>
        public int SetAllPJOutputGridOff(ContentsOutlineObject contentsOutlineObject)
        {
            int ret = 0;

            List<Task> taskList = new List<Task>();
            for (int sideCnt = 0; sideCnt < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; sideCnt++)
            {
                foreach (var pjObjId in contentsOutlineObject.PjLayoutInfo.PjLayoutList[sideCnt].DevicseID)
                {
                    BaseObject obj = Default.GetObject(pjObjId);

                    if (obj is FmpOutput)
                    {
                        taskList.Add(Task.Run(() =>
                        {
                            var controller = GetFmpControllerByOutput(pjObjId);
                            var outputIndex = GetFmpOutputIndex(pjObjId);

                            // 360 OFF
                            IIAPjCmdValueSet setProjector360Off = new IIAPjCmdValueSet();
                            setProjector360Off.valueIdx = 0;
                            controller.SetPanelOuterFrameCameraLink(outputIndex, setProjector360Off);

                            // マスク枠解除
                            uint showPatternMask = 100;
                            IIACameraLinkCursor[] mask = new IIACameraLinkCursor[showPatternMask];
                            for (int show = 0; show < showPatternMask; show++)
                            {
                                mask[show].isOnOff = 0;
                                mask[show].gridNo = (byte)show;
                            }
                            controller.SetDispCursorCameraLink(outputIndex, setProjector360Off, mask, showPatternMask);
                        }));
                    }
                    else if (obj is ProjectorObject)
                    {
                        // Unlike the FMP branch, this call runs on the calling thread, so each
                        // projector completes before the loop moves on.
                        ProjectorController controller = ProjectManager.GetInstance().GetController
                            (ProjectManager.ControllerType.ProjectorController, pjObjId) as ProjectorController;

                        // 360 OFF
                        IIAPjCmdValueSet setProjector360Off = new IIAPjCmdValueSet();
                        setProjector360Off.valueIdx = 0;
                        controller.SetProjectorPanelOuterFrameCameraLink(setProjector360Off);
                    }
                }
            }
            // タスクを待ち合わせる
            Task.WaitAll(taskList.ToArray());

            return ret;
        }
    }
}
