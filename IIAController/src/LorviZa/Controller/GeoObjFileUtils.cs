/*
 * Reads, rewrites and resamples grid-mesh OBJ files that carry projector geometry. LoadFile parses
 * "#key value" header lines into a GeoObjFile. UpdateContentsObjFile and its Sim twin regenerate
 * those headers from projector and content layout data and overwrite the vt coordinates in order
 * from a point array, writing through a .Temp file. The two UpLoadAllContents methods run that
 * rewrite on each device's manual_Geo.obj and then hand the result to that device's FmpController.
 * ConvertToStandardObjFile infers the source grid size, resamples the v and vt grids through
 * per-cell homographies in ConvertMatrixSize, and writes a new mesh with quad faces.
 */
using IIAController.Controller;
using LorviZa.Model;
using LorviZa.Service;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;

namespace LorviZa.Controller
{
    public class GeoObjFileUtils
    {
        /// <summary>
        /// Returns -1 with an empty GeoObjFile when the path does not exist, otherwise 0. The first
        /// space-separated token selects the field, and unknown keys are ignored. int.Parse throws
        /// on a missing or non-integer token and nothing here catches it, so a malformed header
        /// line aborts the whole load.
        /// </summary>
        public static int LoadFile( string objFilePath, out GeoObjFile geoObjFile)
        {
            int result = 0;
            geoObjFile = new GeoObjFile();
            if (!File.Exists(objFilePath))
            {
               return -1;
            }
            // GridSize is always set to these fixed values and no file line changes it.
            geoObjFile.GridSize.X = 97;
            geoObjFile.GridSize.Y = 55;
            string[] objLines = File.ReadAllLines(objFilePath);
            foreach (string objLine in objLines)
            {
                // Splitting on a single space means two adjacent spaces produce an empty token,
                // and int.Parse then throws on it.
                string[] strs = objLine.Split(' ');
                string key = strs[0];
                if (key == "#auto")
                {
                    geoObjFile.AutoFlag = int.Parse(strs[1]);
                }
                else if (key == "#ScreenType")
                {
                    geoObjFile.ScreenType = int.Parse(strs[1]);
                }
                else if (key == "#GUIGridCount")
                {
                    geoObjFile.GUIGridCount.X = int.Parse(strs[1]);
                    geoObjFile.GUIGridCount.Y = int.Parse(strs[2]);
                }
                else if (key == "#projectorsize")
                {
                    geoObjFile.ProjectionSize.X = int.Parse(strs[1]);
                    geoObjFile.ProjectionSize.Y = int.Parse(strs[2]);
                }
                else if (key == "#projectorposition")
                {
                    geoObjFile.ProjectionPosition.X = int.Parse(strs[1]);
                    geoObjFile.ProjectionPosition.Y = int.Parse(strs[2]);
                }
                else if (key == "#projectorrotation")
                {
                    geoObjFile.ProjectionRotation = int.Parse(strs[1]);
                }
                else if (key == "#contentsize")
                {
                    geoObjFile.Contentsize.X = int.Parse(strs[1]);
                    geoObjFile.Contentsize.Y = int.Parse(strs[2]);
                }
                else if (key == "#contentposition")
                {
                    geoObjFile.ContentPosition.X = int.Parse(strs[1]);
                    geoObjFile.ContentPosition.Y = int.Parse(strs[2]);
                }
                else if (key == "#contentrotation")
                {
                    geoObjFile.ContentRotation = int.Parse(strs[1]);
                }
                else if (key == "#horizontalflip")
                {
                    geoObjFile.HorizontalFlip = int.Parse(strs[1]);
                }
                else if (key == "#verticalflip")
                {
                    geoObjFile.VerticalFlip = int.Parse(strs[1]);
                }
            }
            return result;
        }

        /// <summary>
        /// Rewrites the file in place and keeps its line count and order. Recognised header lines
        /// are regenerated from pjLayout and the content layout, each vt line takes the next point
        /// of ContourPoinVt, and every other line is copied unchanged. Returns 0 on success, -1
        /// when the file is missing and -2 on any exception, including a ContourPoinVt with fewer
        /// points than the file has vt lines.
        /// </summary>
        public static int UpdateContentsObjFile(string objFilePath, Point[] ContourPoinVt
            , ContentsOutlineObject contentsOutlineObject, PjLayout pjLayout, ref byte[] fileBytes)
        {
            try
            {
                // The rewritten lines go to a sibling .Temp file first, and that file then
                // replaces the original, so the source is never read and written at the same time.
                string newFilePath = objFilePath + ".Temp";
                // 读取 .obj 文件
                if (!File.Exists(objFilePath))
                {
                    return -1;  // 文件不存在
                }

                string[] objLines = File.ReadAllLines(objFilePath);

                // 创建修改后的内容
                string[] modifiedLines = new string[objLines.Length];

                // 遍历每一行进行修改
                int vt_index = 0;
                string horizontalFlip = "0";
                string verticalFlip = "0";

                // ContentsType maps to the (horizontal, vertical) flip pair 0→(0,0), 1→(1,0),
                // 2→(0,1) and 3→(1,1); any other value keeps both flips at "0".
                if (contentsOutlineObject.PjLayoutInfo.ContentsType == 0)
                {
                    horizontalFlip = "0";
                    verticalFlip = "0";
                }
                else if (contentsOutlineObject.PjLayoutInfo.ContentsType == 1)
                {
                    horizontalFlip = "1";
                    verticalFlip = "0";
                }
                else if (contentsOutlineObject.PjLayoutInfo.ContentsType == 2)
                {
                    horizontalFlip = "0";
                    verticalFlip = "1";
                }
                else if (contentsOutlineObject.PjLayoutInfo.ContentsType == 3)
                {
                    horizontalFlip = "1";
                    verticalFlip = "1";
                }

                for (int i = 0; i < objLines.Count(); i++)
                {
                    var objLine = objLines[i];
                    string key = objLine.Split(' ')[0];

                    // Keys are compared as exact, case-sensitive strings, so "#ProjectorSize"
                    // would fall through to the copy branch unchanged.
                    if (key.Equals("#projectorsize"))
                    {
                        // Math.Round with zero digits rounds midpoints to even, so 1920.5 becomes
                        // 1920 and 1921.5 becomes 1922.
                        modifiedLines[i] = "#projectorsize "
                            + Math.Round(pjLayout.LayoutWidth, 0).ToString() + " "
                            + Math.Round(pjLayout.LayoutHeight, 0).ToString();
                    }   
                    else if (key.Equals("#projectorposition"))
                    {
                        modifiedLines[i] = "#projectorposition "
                           + Math.Round(pjLayout.StartX, 0).ToString() + " "
                           + Math.Round(pjLayout.StartY, 0).ToString();
                    }
                    else if (key.Equals("#projectorrotation"))
                    {
                        // Rotation is written with its own ToString and is not rounded, unlike the
                        // size and position values.
                        modifiedLines[i] = "#projectorrotation "
                           + pjLayout.Rotation.ToString();
                    }        
                    else if (key.Equals("#contentsize"))
                    {
                        modifiedLines[i] = "#contentsize "
                           + Math.Round(contentsOutlineObject.PjLayoutInfo.ContentsLayoutWidth, 0).ToString() + " "
                           + Math.Round(contentsOutlineObject.PjLayoutInfo.ContentsLayoutHeight, 0).ToString();
                    }
                    else if (key.Equals("#contentposition"))
                    {
                        modifiedLines[i] = "#contentposition "
                           + Math.Round(contentsOutlineObject.PjLayoutInfo.ContentsStartX, 0).ToString() + " "
                           + Math.Round(contentsOutlineObject.PjLayoutInfo.ContentsStartY, 0).ToString();
                    }
                    else if (key.Equals("#contentrotation"))
                    {
                        modifiedLines[i] = "#contentrotation "
                           + contentsOutlineObject.PjLayoutInfo.ContentsRotation.ToString();
                    }
                    else if (key.Equals("#horizontalflip"))
                    {
                        modifiedLines[i] = "#horizontalflip "
                            + horizontalFlip;
                    }
                    else if (key.Equals("#verticalflip"))
                    {
                        modifiedLines[i] = "#verticalflip "
                           + verticalFlip;
                    }
                    else if (key.Equals("vt"))
                    {
                        // vt lines consume ContourPoinVt in file order; for example, X 0.1234567
                        // is written as "0.123457". The format uses the current culture's decimal
                        // separator, a trailing space is kept, and any third component of the
                        // original vt line is dropped.
                        modifiedLines[i] = "vt "
                            + Math.Round(ContourPoinVt[vt_index].X, 6).ToString("0.000000") + " "
                            + Math.Round(ContourPoinVt[vt_index].Y, 6).ToString("0.000000") + " ";
                        vt_index++;
                    }
                    else
                    {
                        modifiedLines[i] = objLine;
                    }
                }

                // Delete runs before Move, so if Move fails only the .Temp file remains and the
                // catch returns -2.
                File.WriteAllLines(newFilePath, modifiedLines);
                File.Delete(objFilePath);
                File.Move(newFilePath, objFilePath);
                return 0;
            }
            catch (Exception ex)
            {
                // The caller receives only -2, and the exception's details are dropped.
                return -2;
            }


           
        }

        /// <summary>
        /// Finds the PjLayout whose ObjId equals PjLayoutId and does nothing if there is none. For
        /// each non-empty device ID it rewrites that device's manual_Geo.obj in its Fmp workspace
        /// and, on success, uploads the whole file as OBJ_FILE data through the device's
        /// FmpController at the device's output index. A device whose file is missing or whose
        /// rewrite does not return 0 is skipped with no report.
        /// </summary>
        public static void UpLoadAllContentsObjFile(ContentsOutlineObject contentsOutlineObject, string PjLayoutId, Point[] ContourPoinVt)
        {
            var pjLayout = contentsOutlineObject.PjLayoutInfo.PjLayoutList.FirstOrDefault(x => x.ObjId == PjLayoutId);
            if (pjLayout != null)
            {
                for (int i = 0; i < pjLayout.DevicseID.Count; i++)
                {
                    var devicseID = pjLayout.DevicseID[i];
                    if (string.IsNullOrEmpty(devicseID))
                    {
                        continue;
                    }
                    string name = "manual_Geo.obj";
                    // The workspace path is concatenated directly with the file name, so it must
                    // already end with a directory separator.
                    string objFilePath = ProjectManager.GetInstance().GetFmpspaceById(devicseID) + name;
                    if (File.Exists(objFilePath))
                    {
                        var fileBytes = new byte[21429];
                        var ret = GeoObjFileUtils.UpdateContentsObjFile(objFilePath, ContourPoinVt, contentsOutlineObject, pjLayout, ref fileBytes);

                        if (ret == 0)
                        {
                            FmpController fmpController =
                            BaseController.GetFmpControllerByOutput(devicseID);
                            int outputIndex = BaseController.GetFmpOutputIndex(devicseID);
                            IIAFmpCgiContent contet = new IIAFmpCgiContent();
                            IIAFmpCgiData cgiData = new IIAFmpCgiData();

                            cgiData.DataType = FmpCgiDataTypes.OBJ_FILE;
                            // The bytes are read back from disk after the rewrite, so the upload
                            // carries exactly what was written.
                            cgiData.Data = File.ReadAllBytes(objFilePath);

                            contet.FmpCgiDataList.Add(cgiData);

                            fmpController.UploadData(outputIndex, contet);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resamples a row-major grid of orgHorCount by orgVerCount points to newHorCount by
        /// newVerCount points. Each source cell gets a homography from its corners on the unit
        /// square to its actual corner points. Each new point's unit-square position selects a cell
        /// and is transformed by that cell's homography. orgPoint must hold at least
        /// orgHorCount*orgVerCount points, and each count must be at least 2, or the steps divide
        /// by zero.
        /// </summary>
        static List<Point> ConvertMatrixSize(List<Point> orgPoint, int orgHorCount, int orgVerCount,
                   double newHorCount, double newVerCount)
        {
            List<Point> newPointList = new List<Point>();
            OpencvUtilController opencvUtilController = new OpencvUtilController();
            List<IntPtr> homographyPtrList = new List<IntPtr>();
            List<Point> srcPoint = new List<Point>();
            List<Point> dstPoint = new List<Point>();

            double orgHorStep = 1.0 / (orgHorCount - 1);
            double orgVerStep = 1.0 / (orgVerCount - 1);

            for (int y = 0; y < orgVerCount - 1; y++)
            {
                for (int x = 0; x < orgHorCount - 1; x++)
                {
                    srcPoint.Clear();
                    dstPoint.Clear();
                    // These are the cell's corner indices in the row-major list; for example, with
                    // orgHorCount 3 the cell at x 1, y 0 uses lt 1, tr 2, lb 4 and rb 5.
                    int lt = orgHorCount * y + x;
                    int tr = orgHorCount * y + x + 1;
                    int lb = orgHorCount * (y + 1) + x;
                    int rb = orgHorCount * (y + 1) + x + 1;
                    dstPoint.Add(orgPoint[lt]);
                    dstPoint.Add(orgPoint[tr]);
                    dstPoint.Add(orgPoint[lb]);
                    dstPoint.Add(orgPoint[rb]);

                    // Source corners are the cell's position on an even unit grid; with 3 columns
                    // the step is 0.5, so column 1 spans 0.5 to 1.0.
                    srcPoint.Add(new Point(x * orgHorStep, y * orgVerStep));
                    srcPoint.Add(new Point((x + 1) * orgHorStep, y * orgVerStep));
                    srcPoint.Add(new Point(x * orgHorStep, (y + 1) * orgVerStep));
                    srcPoint.Add(new Point((x + 1) * orgHorStep, (y + 1) * orgVerStep));

                    IntPtr homography = opencvUtilController.CreateHomography(srcPoint, dstPoint);
                    // Homographies are added in cell order, so the index y*(orgHorCount-1)+x later
                    // finds the cell at (x, y).
                    homographyPtrList.Add(homography);
                }
            }

            double newHorStep = newHorCount;
            double newVerStep = newVerCount;
            Point resultPoint = new Point();
            for (int y = 0; y < newVerStep; y++)
            {
                for (int x = 0; x < newHorStep; x++)
                {
                    // rateValue is the new point's position on the unit square; for example, x 2
                    // out of 5 new columns gives 0.5.
                    Point rateValue = new Point(x / (newHorStep - 1), y / (newVerStep - 1));

                    // This converts the unit position into source-cell units; for example, 0.5
                    // with orgHorCount 5 gives 2.0, meaning cell column 2.
                    double newHorRate = (x / (newHorStep - 1)) * (orgHorCount - 1);
                    double newVerRate = (y / (newVerStep - 1)) * (orgVerCount - 1);
                    // The last new row or column lands exactly on the far edge, where no cell
                    // begins, so it is moved back one cell. The transform still uses rateValue, so
                    // the result is that cell's far corner.
                    if (newHorRate == orgHorCount - 1)
                    {
                        newHorRate --;
                    }
                    if (newVerRate == orgVerCount - 1)
                    {
                        newVerRate --;
                    }
                    
                    // For example, with orgHorCount 5, a horizontal rate of 2.0 and a vertical
                    // rate of 1.3, the index is 1*4+2 = 6.
                    int homographyIndex = (int)Math.Floor(newVerRate) * (orgHorCount - 1) + (int)Math.Floor(newHorRate);
                    opencvUtilController.HomographyTransform(homographyPtrList[homographyIndex], rateValue, ref resultPoint);
                    // System.Windows.Point is a struct, so each Add stores a copy of the value the
                    // transform just wrote into resultPoint.
                    newPointList.Add(resultPoint);
                }
            }

            // Each native handle created for a cell is released here, after every transform that
            // uses it has finished.
            foreach (var homographyPtr in homographyPtrList)
            {
                opencvUtilController.DeleteHomography(homographyPtr);
            }
            homographyPtrList.Clear();

            return newPointList;
        }

        /// <summary>
        /// Reads the v and vt points from objFilePath, infers the source grid size, resamples both
        /// grids to hCount by vCount, and writes a new OBJ to targetFilePath containing a header,
        /// #prev, v, vt and face lines. It returns without writing anything if the source file does
        /// not exist.
        /// </summary>
        public static void ConvertToStandardObjFile(string objFilePath, string targetFilePath, int hCount, int vCount)
        {
            if (!File.Exists(objFilePath))
            {
                return;
            }

            // 读取.obj文件的所有行
            var lines = File.ReadAllLines(objFilePath);
            List<Point> v_PointList = new List<Point>();

            // 用来存储 vt 坐标和其他非 vt 坐标
            List<Point> vt_PointList = new List<Point>();
            List<Point> v_standardPointList = new List<Point>();
            List<Point> vt_standardPointList = new List<Point>();

            // These dictionaries act as sets of the distinct X and Y texts, so their counts give
            // the column and row counts of an axis-aligned grid. Values are compared as text, so
            // "0.5" and "0.50" count as two different values.
            Dictionary<string,string> v_PointX = new Dictionary<string, string>();
            Dictionary<string,string> v_PointY = new Dictionary<string, string>();
            Dictionary<string, string> vt_PointX = new Dictionary<string, string>();
            Dictionary<string, string> vt_PointY = new Dictionary<string, string>();

            int vt_Count = 0;
            int org_Hor_Count = 0;
            int org_Ver_Count = 0;

            // 遍历文件中的每一行
            foreach (var line in lines)
            {
                // 拆分每一行并检查是否包含 vt
                var parts = line.Split(' ');
                string Flag = parts[0];
                if (Flag == "vt")
                {
                    // double.Parse here uses the current culture, so the file's decimal separator
                    // must match it.
                    var vt_point = new Point(double.Parse(parts[1]), double.Parse(parts[2]));
                    vt_PointList.Add(vt_point);
                    vt_Count++;
                    vt_PointX[parts[1]] = parts[1];
                    vt_PointY[parts[2]] = parts[2];

                }
                else if (Flag == "v")
                {
                    var v_point = new Point(double.Parse(parts[1]), double.Parse(parts[2]));
                    v_PointList.Add(v_point);
                    v_PointX[parts[1]] = parts[1];
                    v_PointY[parts[2]] = parts[2];
                }
            }

            // The v grid is tried first; for example, 9 distinct v X values, 5 distinct Y values
            // and 45 vt lines give 45 % 45 == 0, so the grid is 9 by 5. Otherwise the distinct vt
            // counts are tried, and 64 by 64 is the last resort. With no v lines the first divisor
            // is zero and the modulo throws DivideByZeroException.
            if (vt_Count % (v_PointX.Count * v_PointY.Count) == 0)
            {
                org_Hor_Count = v_PointX.Count;
                org_Ver_Count = v_PointY.Count;
            }
            else if (vt_Count % (vt_PointX.Count * vt_PointY.Count) == 0)
            {
                org_Hor_Count = vt_PointX.Count;
                org_Ver_Count = vt_PointY.Count;
            }
            else
            {
                org_Hor_Count = 64;
                org_Ver_Count = 64;
            }

            // Both grids are resampled with the same source size, so the v and vt lists must share
            // one grid layout and order.
            v_standardPointList = ConvertMatrixSize(v_PointList, org_Hor_Count, org_Ver_Count, hCount, vCount);
            vt_standardPointList = ConvertMatrixSize(vt_PointList, org_Hor_Count, org_Ver_Count, hCount, vCount);

            StringBuilder stringBuilder = new StringBuilder();

            // This fixed header names the material library, the group and the material, and
            // records the new grid size.
            stringBuilder.AppendLine("mtllib default.mtl");
            stringBuilder.AppendLine("g obj0");
            stringBuilder.AppendLine("usemtl Default");
            stringBuilder.AppendLine("#gridsize " + $"{hCount} {vCount}");

            // The #prev lines repeat the resampled v coordinates, one per point, ahead of the v
            // lines.
            foreach (var vt in v_standardPointList)
            {
                stringBuilder.AppendLine($"#prev {vt.X:F6} {vt.Y:F6} 0.0");
            }

            foreach (var v in v_standardPointList)
            {
                stringBuilder.AppendLine($"v {v.X:F6} {v.Y:F6} 0.0");
            }

            // 添加所有 vt 行
            foreach (var vt in vt_standardPointList)
            {
                stringBuilder.AppendLine($"vt {vt.X:F6} {vt.Y:F6}");
            }

            // The replacement runs over all text built so far and turns negative zeros in the
            // #prev, v and vt lines into "0.000000"; the face lines added after it contain only
            // integers.
            stringBuilder.Replace("-0.000000", "0.000000");

            // Faces are 1-based quads, one per cell. For hCount 3, the cell at (0,0) has v_index 1
            // and vt_index 4 and is written as "f 4/4 5/5 2/2 1/1": next row left, next row right,
            // this row right, this row left. The same index is used for both v and vt.
            for (int vty = 0; vty < vCount - 1; vty++)
            {
                for (int vtx = 0; vtx < hCount - 1; vtx++)
                {
                    int v_index = 1 + vty * hCount + vtx;
                    int vt_index = 1 + (vty + 1) * hCount + vtx;
                    stringBuilder.AppendLine($"f {vt_index}/{vt_index} {vt_index+1}/{vt_index+1} {v_index+1}/{v_index+1} {v_index}/{v_index}");
                }
            }

            // 写回文件
            File.WriteAllText(targetFilePath, stringBuilder.ToString());
        }

        /// <summary>
        /// Runs the same device loop as UpLoadAllContentsObjFile but in the simulation workspace.
        /// After a successful rewrite, the file is imported by path through ImportObjFile. The
        /// device's FmpOutput in MasterDataManager is then updated so that its first adjust entry's
        /// first warp history holds a WarpAdjustData with IsGeoEnable set to 1.
        /// </summary>
        public static void UpLoadAllContentsObjFileSim(GarvoLio.Data.ContentsOutlineSimObject contentsOutlineObject, string PjLayoutId, Point[] ContourPoinVt)
        {
            var pjLayout = contentsOutlineObject.PjLayoutInfo.PjLayoutList.FirstOrDefault(x => x.ObjId == PjLayoutId);
            if (pjLayout != null)
            {
                for (int i = 0; i < pjLayout.DevicseID.Count; i++)
                {
                    var devicseID = pjLayout.DevicseID[i];
                    if (string.IsNullOrEmpty(devicseID))
                    {
                        continue;
                    }
                    string name = "manual_Geo.obj";
                    string objFilePath = ProjectManager.GetInstance().GetSimFmpspaceById(devicseID) + name;
                    if (File.Exists(objFilePath))
                    {
                        var fileBytes = new byte[21429];
                        // This uses the Sim rewrite, which takes its layout values from the
                        // ContentsOutlineSimObject.
                        var ret = GeoObjFileUtils.UpdateContentsObjFileSim(objFilePath, ContourPoinVt, contentsOutlineObject, pjLayout, ref fileBytes);

                        if (ret == 0)
                        {
                            FmpController fmpController =
                            BaseController.GetFmpControllerByOutput(devicseID);
                            int outputIndex = BaseController.GetFmpOutputIndex(devicseID);
                            IIAFmpCgiContent contet = new IIAFmpCgiContent();
                            IIAFmpCgiData cgiData = new IIAFmpCgiData();

                            cgiData.DataType = FmpCgiDataTypes.OBJ_FILE;
                            cgiData.Data = System.IO.File.ReadAllBytes(objFilePath);

                            contet.FmpCgiDataList.Add(cgiData);
                            fmpController.ImportObjFile(outputIndex, objFilePath);
                            var outputInfo = MasterDataManager.Default.GetObject(devicseID) as FmpOutput;

                            if (outputInfo != null)
                            {
                                // An output with no adjust info gets a new entry, and that entry's
                                // first warp history slot is replaced with a fresh AdjustHistory;
                                // this requires WarpHistoryList to already contain an element at
                                // index 0.
                                if (outputInfo.FmpAdjustInfoList.Count == 0)
                                {
                                    FmpAdjustInformation fmpAdjustInformation = new FmpAdjustInformation();
                                    outputInfo.FmpAdjustInfoList.Add(fmpAdjustInformation);
                                    outputInfo.FmpAdjustInfoList[0].WarpHistoryList[0] = new AdjustHistory();
                                }

                                // When there is no adjust data, a WarpAdjustData with geometry
                                // enabled is added. Otherwise only IsGeoEnable of the first entry
                                // is set, and if that entry is not a WarpAdjustData the cast
                                // yields null and the assignment throws.
                                if (outputInfo.FmpAdjustInfoList[0].WarpHistoryList[0].AdjustDataList.Count == 0)
                                {
                                    WarpAdjustData warpAdjustData = new WarpAdjustData();
                                    warpAdjustData.AdjustDataType = AdjustDataTypes.WarpData;
                                    warpAdjustData.IsGeoEnable = 1;

                                    outputInfo.FmpAdjustInfoList[0].WarpHistoryList[0].AdjustDataList.Add(warpAdjustData);
                                }
                                else
                                {
                                    (outputInfo.FmpAdjustInfoList[0].WarpHistoryList[0].AdjustDataList[0] as WarpAdjustData).IsGeoEnable = 1;
                                }
                                    
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Behaves the same as UpdateContentsObjFile, with the same return codes, but reads
        /// ContentsType, content size, position and rotation from a ContentsOutlineSimObject.
        /// </summary>
        public static int UpdateContentsObjFileSim(string objFilePath, Point[] ContourPoinVt
            , GarvoLio.Data.ContentsOutlineSimObject contentsOutlineObject, PjLayout pjLayout, ref byte[] fileBytes)
        {
            try
            {
                string newFilePath = objFilePath + ".Temp";
                // 读取 .obj 文件
                if (!File.Exists(objFilePath))
                {
                    return -1;  // 文件不存在
                }

                string[] objLines = File.ReadAllLines(objFilePath);

                // 创建修改后的内容
                string[] modifiedLines = new string[objLines.Length];

                // 遍历每一行进行修改
                int vt_index = 0;
                string horizontalFlip = "0";
                string verticalFlip = "0";

                // The flip mapping matches the non-Sim rewrite: type 1 flips horizontally, 2 flips
                // vertically, 3 flips both, and anything else flips neither.
                if (contentsOutlineObject.PjLayoutInfo.ContentsType == 0)
                {
                    horizontalFlip = "0";
                    verticalFlip = "0";
                }
                else if (contentsOutlineObject.PjLayoutInfo.ContentsType == 1)
                {
                    horizontalFlip = "1";
                    verticalFlip = "0";
                }
                else if (contentsOutlineObject.PjLayoutInfo.ContentsType == 2)
                {
                    horizontalFlip = "0";
                    verticalFlip = "1";
                }
                else if (contentsOutlineObject.PjLayoutInfo.ContentsType == 3)
                {
                    horizontalFlip = "1";
                    verticalFlip = "1";
                }

                for (int i = 0; i < objLines.Count(); i++)
                {
                    var objLine = objLines[i];
                    string key = objLine.Split(' ')[0];

                    if (key.Equals("#projectorsize"))
                    {
                        modifiedLines[i] = "#projectorsize "
                            + Math.Round(pjLayout.LayoutWidth, 0).ToString() + " "
                            + Math.Round(pjLayout.LayoutHeight, 0).ToString();
                    }   
                    else if (key.Equals("#projectorposition"))
                    {
                        modifiedLines[i] = "#projectorposition "
                           + Math.Round(pjLayout.StartX, 0).ToString() + " "
                           + Math.Round(pjLayout.StartY, 0).ToString();
                    }
                    else if (key.Equals("#projectorrotation"))
                    {
                        modifiedLines[i] = "#projectorrotation "
                           + pjLayout.Rotation.ToString();
                    }        
                    else if (key.Equals("#contentsize"))
                    {
                        modifiedLines[i] = "#contentsize "
                           + Math.Round(contentsOutlineObject.PjLayoutInfo.ContentsLayoutWidth, 0).ToString() + " "
                           + Math.Round(contentsOutlineObject.PjLayoutInfo.ContentsLayoutHeight, 0).ToString();
                    }
                    else if (key.Equals("#contentposition"))
                    {
                        modifiedLines[i] = "#contentposition "
                           + Math.Round(contentsOutlineObject.PjLayoutInfo.ContentsStartX, 0).ToString() + " "
                           + Math.Round(contentsOutlineObject.PjLayoutInfo.ContentsStartY, 0).ToString();
                    }
                    else if (key.Equals("#contentrotation"))
                    {
                        modifiedLines[i] = "#contentrotation "
                           + contentsOutlineObject.PjLayoutInfo.ContentsRotation.ToString();
                    }
                    else if (key.Equals("#horizontalflip"))
                    {
                        modifiedLines[i] = "#horizontalflip "
                            + horizontalFlip;
                    }
                    else if (key.Equals("#verticalflip"))
                    {
                        modifiedLines[i] = "#verticalflip "
                           + verticalFlip;
                    }
                    else if (key.Equals("vt"))
                    {
                        // An index error here, from fewer points than vt lines, happens before any
                        // file is written, so the original file stays untouched and -2 is
                        // returned.
                        modifiedLines[i] = "vt "
                            + Math.Round(ContourPoinVt[vt_index].X, 6).ToString("0.000000") + " "
                            + Math.Round(ContourPoinVt[vt_index].Y, 6).ToString("0.000000") + " ";
                        vt_index++;
                    }
                    else
                    {
                        modifiedLines[i] = objLine;
                    }
                }

                // The original file is replaced only after all lines have been built in memory.
                File.WriteAllLines(newFilePath, modifiedLines);
                File.Delete(objFilePath);
                File.Move(newFilePath, objFilePath);
                return 0;
            }
            catch (Exception ex)
            {
                return -2;
            }
        }
    }
}
