/*
 * Helper routines for projects, projectors and disks: copying imported 3D models with their
 * material and texture files into the project's SIM folders, rebuilding those paths from stored
 * file names, reading stage sizes and projector resolution, lens and power state, estimating the
 * disk space an adjustment run needs, and packing colours and bit fields. Paths follow the layout
 * SaveFolder\SIM\type\objectId\, so names returned by the copy can later be resolved with
 * getPathFromFileName. The two init methods must run before anything uses the static native
 * handles sImageRender and sIIAPjDevice.
 */
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using GarvoLio.Data;
using System.Text.RegularExpressions;
using System.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LorviZa.Utilities
{
    public partial class Utilities
    {
        /// <summary>
        /// スクリーンにコピーされた3Dファイルを、複製するメソッド
        /// </summary>
        /// <param name="baseFilePath"></param>
        /// <param name="type"></param>
        /// <param name="objectId"></param>
        /// <returns></returns>
        public static List<string> CopyFileToDescImport(string baseFilePath, string type, string objectId)
        {
            List<string> listFilePath = new List<string>();
            string projectFolder = ProjectManager.GetInstance().SaveFolder;

            // Folder layout is SaveFolder\SIM\type\objectId\; getPathFromFileName builds the same
            // path, so the two must change together.
            string descFolderPath = projectFolder + @"\SIM\" + type + @"\" + objectId + @"\";

            FileInfo baseFileFilePath = new FileInfo(baseFilePath);
            string descFilePath = descFolderPath + baseFileFilePath.Name;
            try
            {
                if (Directory.Exists(descFolderPath) == false)
                {
                    Directory.CreateDirectory(descFolderPath);
                }

                // The file is copied for any extension, but its name is added to the returned list
                // only for the four model extensions below, so other files give an empty list.
                File.Copy(baseFilePath, descFilePath, true);

                // Each of these files is read as text lines looking for OBJ directives; files
                // without them just skip the MTL and texture steps.
                if (baseFileFilePath.Extension.ToLower().Equals(".dxf") || baseFileFilePath.Extension.ToLower().Equals(".fbx") ||
                    baseFileFilePath.Extension.ToLower().Equals(".obj") || baseFileFilePath.Extension.ToLower().Equals(".stl"))
                {
                    listFilePath.Add(baseFileFilePath.Name);
                    string mtlName = "";
                    // Reads the source file, not the copy, to find the first "mtllib" line; e.g.
                    // "mtllib car.mtl" gives "car.mtl".
                    string[] lines = File.ReadAllLines(baseFilePath);
                    for (int i = 0; i < lines.Count(); i++)
                    {
                        string line = lines[i];
                        if (line.StartsWith("mtllib"))
                        {
                            mtlName = line.Replace("mtllib ", "");
                            break;
                        }
                    }
                    //OBJ時、MTL ファイル複製
                    string mtlPath = baseFileFilePath.DirectoryName + @"\" + mtlName;
                    // With no mtllib line mtlName stays empty, the path names the model folder
                    // itself, and FileInfo does not report it as an existing file, so the MTL step
                    // is skipped. IsWithinFolder rejects names such as "..\x.mtl" that resolve
                    // outside the model folder.
                    var mtlPathInfo = new FileInfo(mtlPath);
                    if (mtlPathInfo.Exists && baseFileFilePath.DirectoryName != null && IsWithinFolder(baseFileFilePath.DirectoryName, mtlPath))
                    {
                        // The MTL file is copied beside the model, but its name is not added to
                        // the returned list.
                        descFilePath = descFolderPath + mtlPathInfo.Name;
                        File.Copy(mtlPath, descFilePath, true);

                        //OBJ時、MTL に対応する画像ファイル複製
                        //画像サイズ、フォーマット制限
                        string pngName = "";
                        // Only the first "map_Kd" line (diffuse texture) is used; later texture
                        // lines are ignored.
                        string[] mtlFiles = File.ReadAllLines(mtlPath);
                        for (int i = 0; i < mtlFiles.Count(); i++)
                        {
                            string line = mtlFiles[i];
                            if (line.StartsWith("map_Kd"))
                            {
                                pngName = line.Replace("map_Kd ", "");
                                break;
                            }
                        }
                        // Textures are taken from a sibling Image folder: "C:\P\Model\Car" becomes
                        // "C:\P\Model\Car\", then "C:\P\Image\Car\", and [..^1] drops the trailing
                        // backslash to give "C:\P\Image\Car". The added backslash lets a final
                        // "Model" segment match too.
                        string? pngFolder = baseFileFilePath.DirectoryName == null ? null : (baseFileFilePath.DirectoryName + @"\").Replace(@"\Model\", @"\Image\")[..^1];
                        string pngPath = pngFolder + @"\" + pngName;
                        var pngBitmapPath = new FileInfo(pngPath);
                        if (pngBitmapPath.Exists && pngFolder != null && IsWithinFolder(pngFolder, pngPath))
                        {
                            using (System.Drawing.Bitmap image = new System.Drawing.Bitmap(pngPath))
                            {
                                // Textures wider or taller than 8192 pixels, in a format other
                                // than png/jpeg/jpg/bmp, or bmp not 24bpp RGB are not copied; the
                                // list returned so far holds only the model name.
                                if (image.Width > 8192 || image.Height > 8192)
                                {
                                    return listFilePath;
                                }
                                else
                                {
                                    string extension = pngBitmapPath.Extension.ToLower();
                                    if (extension == ".png" ||
                                        extension == ".jpeg" ||
                                        extension == ".bmp" ||
                                        extension == ".jpg")
                                    {
                                        if (extension == ".bmp")
                                        {
                                            if ((int)image.PixelFormat != (int)System.Drawing.Imaging.PixelFormat.Format24bppRgb)
                                            {
                                                return listFilePath;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        return listFilePath;
                                    }
                                }
                            }

                            // Accepted textures go to SaveFolder\SIM\Image\objectId\, not the
                            // model's type folder, and their name is added as the second list
                            // entry.
                            string imageFolder = projectFolder + @"\SIM\Image\" + objectId + @"\";
                            descFilePath = imageFolder + pngBitmapPath.Name;
                            if (Directory.Exists(imageFolder) == false)
                            {
                                Directory.CreateDirectory(imageFolder);
                            }
                            File.Copy(pngPath, descFilePath, true);
                            listFilePath.Add(pngBitmapPath.Name);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any I/O or image error ends the copy quietly and returns the names gathered
                // before the failure; files already copied stay in place.
                return listFilePath;
            }
            return listFilePath;
        }

        /// <summary>
        /// Reports whether path, after full-path normalisation, lies inside baseFolder.
        /// </summary>
        private static bool IsWithinFolder(string baseFolder, string path)
        {
            string basePath = Path.GetFullPath(baseFolder);
            // The trailing separator keeps "C:\A" from matching "C:\AB\x"; the comparison ignores
            // case, as Windows paths do.
            if (!basePath.EndsWith(Path.DirectorySeparatorChar))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// ファイル名取得
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static string getFileNameFromPath(string filePath)
        {
            string filename = "";
            // Returns "" for null, empty or the built-in pack resource image, so that default
            // picture is never treated as a user file.
            if (!string.IsNullOrEmpty(filePath) && !filePath.Equals("pack://application:,,,/Resources/geopro.png"))
            {
                filename = new FileInfo(filePath).Name;
            }
            return filename;
        }

        /// <summary>
        /// ファイルPath取得
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="type"></param>
        /// <param name="objectId"></param>
        /// <returns></returns>
        public static string getPathFromFileName(string fileName, string type, string objectId)
        {
            string filePath = "";
            // An empty fileName yields "" rather than the bare folder path.
            if (!string.IsNullOrEmpty(fileName))
            {

                string folderPath = ProjectManager.GetInstance().SaveFolder + @"\SIM\" + type + @"\" + objectId + @"\";
                filePath = folderPath + fileName;
            }
            return filePath;
        }

        public static string getPathFromFileNameByReload(string fileName, string type, string objectId, string curPath)
        {
            string filePath = "";
            // FileInfo is built before fileName is checked, so curPath must be a non-empty path
            // even when fileName is empty.
            FileInfo fileInfo = new FileInfo(curPath);
            if (!string.IsNullOrEmpty(fileName))
            {

                // Same layout as getPathFromFileName, but rooted at the folder containing curPath.
                // If that folder is null the concatenation starts with "\SIM\".
                string folderPath = fileInfo.Directory?.ToString() + @"\SIM\" + type + @"\" + objectId + @"\";
                filePath = folderPath + fileName;
            }
            return filePath;
        }

        /// <summary>
        /// Arrayサイズを修正する
        /// </summary>
        /// <param name="origArray"></param>
        /// <param name="desiredSize"></param>
        /// <returns></returns>
        public static string[] ReSetArray(Array origArray, int desiredSize)
        {
            // The new array has the same element type, so the cast below succeeds only when
            // origArray is a string array.
            Array newArray = Array.CreateInstance(origArray.GetType().GetElementType(), desiredSize);
            // Copies as many elements as fit: growing 3 elements to 5 leaves the last two null,
            // shrinking to 2 drops the third.
            Array.Copy(origArray, 0, newArray, 0, Math.Min(origArray.Length, desiredSize));
            return (string[])newArray;
        }

        /// <summary>
        /// ステージのWidth, Height, Depthを取得する
        /// </summary>
        /// <param name="isInOut"></param>
        /// <returns></returns>
        public static Dictionary<string, float> getMaxWHD(bool isInOut = false)
        {
            Dictionary<string, float> max = new Dictionary<string, float>();
            List<float> arr = new List<float>();

            // Only the first stage of StageList(true) is used. With no stage the dictionary holds
            // just "Max" = -1, so callers must check it before reading MaxX, MaxY or MaxZ.
            if (IIAController.Controller.MasterDataManager.Default.StageList(true) != null && IIAController.Controller.MasterDataManager.Default.StageList(true).Count > 0)
            {
                arr.Add(IIAController.Controller.MasterDataManager.Default.StageList(true)[0].Property.Size.X);
                max.Add("MaxX", arr[0]);
                if (isInOut)
                {
                    // With isInOut, non-circle stages use a fixed 500 for Y. E.g. size (1000, 300,
                    // 800) on a rectangle gives MaxY 500 and Max 1000.
                    if (IIAController.Controller.MasterDataManager.Default.StageList(true)[0].Property.Type == StageTypes.Circle)
                    {
                        arr.Add(IIAController.Controller.MasterDataManager.Default.StageList(true)[0].Property.Size.Y);
                    }
                    else
                    {
                        arr.Add(500f);
                    }
                }
                else
                {
                    arr.Add(IIAController.Controller.MasterDataManager.Default.StageList(true)[0].Property.Size.Y);
                }

                max.Add("MaxY", arr[1]);
                arr.Add(IIAController.Controller.MasterDataManager.Default.StageList(true)[0].Property.Size.Z);
                max.Add("MaxZ", arr[2]);
                // Max is the largest of the three values stored in arr, not only of X.
                max.Add("Max", arr.Max());
            }
            else
            {
                max.Add("Max", -1);
            }
            return max;
        }

        /// <summary>
        /// 2台のプロジェクタの解像度比較
        /// </summary>
        /// <param name="projectorId1"></param>
        /// <param name="projectorId2"></param>
        /// <returns></returns>
        public static bool CompareResolution(string projectorId1, string projectorId2)
        {
            bool isSame = false;
            ProjectorController srcController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, projectorId1) as ProjectorController;
            ProjectorController distController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, projectorId2) as ProjectorController;

            // Physical devices are compared when both controllers have one, otherwise virtual
            // devices when both have one. A mixed pair or a missing controller returns false.
            if (srcController != null && distController != null && srcController.iiaPjDevice != null && distController.iiaPjDevice != null)
            {
                RmiaUnitSize src = srcController.iiaPjDevice.RmiaPjSetting.WarpViewSize;
                RmiaUnitSize dist = distController.iiaPjDevice.RmiaPjSetting.WarpViewSize;
                if (src.HorSize == dist.HorSize && src.VerSize == dist.VerSize)
                {
                    isSame = true;
                }
            }
            else if (srcController != null && distController != null && srcController.iiaPjVirtualDevice != null && distController.iiaPjVirtualDevice != null)
            {
                RmiaUnitSize src = srcController.iiaPjVirtualDevice.RmiaPjSetting.WarpViewSize;
                RmiaUnitSize dist = distController.iiaPjVirtualDevice.RmiaPjSetting.WarpViewSize;
                if (src.HorSize == dist.HorSize && src.VerSize == dist.VerSize)
                {
                    isSame = true;
                }
            }
            return isSame;
        }

        /// <summary>
        /// OpenGlContext初期化処理
        /// </summary>
        public static void initOpenGlContext()
        {
            IIAImageProviderNative provider = new IIAImageProviderNative();
            // The context from InitLibrary must exist before the renderer is created and
            // initialised; the renderer handle is kept in the static sImageRender.
            IntPtr context = provider.InitLibrary();
            sImageRender = provider.CreateImageRender(context);
            provider.ImageRender_Initialize(context, sImageRender);
        }

        /// <summary>
        /// IIAPjDeviceセットアップ
        /// </summary>
        public static void initIIAPjDeviceContext()
        {
            IIAPjDeviceNative pjDevice = new IIAPjDeviceNative();
            // Stores the native handle in the static sIIAPjDevice for later use.
            sIIAPjDevice = pjDevice.InitLibrary();
        }

        public static long GetDiskFreeSpace(string path)
        {
            long freeSpace = 0;
            // Returns 0 when the path does not exist, has no root, or its drive is not ready;
            // callers then see no free space.
            if (Path.Exists(path))
            {
                string? localPath = Path.GetPathRoot(path);
                if (localPath != null)
                {
                    DriveInfo drive = new DriveInfo(localPath);
                    if (drive.IsReady)
                    {
                        // AvailableFreeSpace is the space usable by the current user, which can be
                        // below the drive's total free space when quotas apply.
                        freeSpace = drive.AvailableFreeSpace;
                    }
                }
            }
            return freeSpace;
        }

        public static bool CheckDiskSpaceForAutoAdjust(ContentsOutlineObject contentArea, int actionType)
        {
            bool ret = true;

            // 100 << 20 = 104,857,600 bytes; any smaller estimate is raised to this minimum.
            long recommendDiskSpace = 100 << 20;    //100MByte
            long areaNeedDiskSpace = 0;
            // A null area skips the check and returns true with no dialog.
            if (contentArea == null)
            {
                return ret;
            }

            long diskCurrentFreeSpace = Utilities.GetDiskFreeSpace(ProjectManager.GetInstance().GetWorkspace());

            // 48 << 20 = 50,331,648 bytes, the per-image size used for every estimate below.
            long pjNeedDiskSpace = 48 << 20;    //48MByte
            long pjLayoutNum = contentArea.PjLayoutInfo.PjLayoutNumH * contentArea.PjLayoutInfo.PjLayoutNumV * contentArea.PjLayoutInfo.PjLayoutNumS;
            long camLayoutNum = contentArea.CamLayoutInfo.CamLayoutNumH * contentArea.CamLayoutInfo.CamLayoutNumV;
            if (actionType == 0)
            {
                // E.g. projectors 2 x 1 x 1 = 2 gives 2 x 48 MB x 3 = 288 MB; with more than one
                // camera it becomes 384 MB. Multiplying before dividing keeps the 4/3 exact in
                // integers.
                areaNeedDiskSpace = pjLayoutNum * pjNeedDiskSpace * 3;    //RGB3面分
                if (camLayoutNum > 1)
                {
                    areaNeedDiskSpace = (areaNeedDiskSpace) * 4 / 3;  //重畳中のワーク：4/3(Pj3Cam1.5倍,Pj4Cam1.75倍,Pj5Cam2倍)
                }
            }
            else if (actionType == 2)
            {
                long colorPhaseNum = 10; //カラーフェーズ
                long nextStepNum = 8;   //前後のステップ補正値、歪みファイルを含む数
                // E.g. 2 cameras give 2 x 48 MB x 10 x 8 = 7,680 MB.
                areaNeedDiskSpace = camLayoutNum * pjNeedDiskSpace * colorPhaseNum * nextStepNum;
            }
            else if (actionType == 3)
            {
                // Type 3 needs space only for projection areas: 20 images per camera, e.g. 960 MB
                // for one camera. Other areas and other action types fall back to the 100 MB
                // minimum.
                if (contentArea.ContentsOutlineTypes == ContentsOutlineTypes.ProjectionArea)
                {
                    long pattern = 20;
                    areaNeedDiskSpace = camLayoutNum * pjNeedDiskSpace * pattern;
                }
            }
            if (areaNeedDiskSpace < recommendDiskSpace)
            {
                areaNeedDiskSpace = recommendDiskSpace;
            }
            // When free space could not be read it is 0, so the check fails and the dialog is
            // shown.
            if (areaNeedDiskSpace > diskCurrentFreeSpace)
            {
                ret = false;
            }

            if (!ret)
            {
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileOpenError_StorageFullErrorCode);
            }

            return ret;
        }

        /// <summary>
        /// LensCalibration値取得
        /// </summary>
        /// <param name="objectId"></param>
        /// <returns></returns>
        public static int GetLensSpeedType(string objectId)
        {
            // 1 means SHIFT v2 lens support, 2 UDLR shift support, 3 neither; a missing controller
            // also gives 3 because the null-conditional result is not equal to true.
            int intSpeedType = 3;
            ProjectorController controller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, objectId);

            if (controller?.LensController.IsSupportLens_SHIFT_v2() == true)
            {
                intSpeedType = 1;
            }
            else if (controller?.LensController.IsSupportLens_SHIFT_UDLR() == true)
            {
                intSpeedType = 2;
            }
            else
            {
                intSpeedType = 3;
            }
            return intSpeedType;
        }

        /// <summary>
        /// レンズキャリブレーションタイプ取得
        /// </summary>
        /// <param name="objectId"></param>
        /// <returns></returns>
        public static List<KeyValuePair<string, int>> GetLensCalibrationType(string objectId)
        {
            ProjectorController controller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, objectId);
            // Returns null when no controller exists for objectId.
            return controller?.LensController.GetLensCalibrationCmdList();
        }
        /// <summary>
        /// RGB値をLong型数値に変換
        /// </summary>
        /// <param name="r"></param>
        /// <param name="g"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static long RgbToLong(int r, int g, int b)
        {
            // Packs as 0x00BBGGRR with red in the low byte, the Windows COLORREF layout. E.g.
            // r=255, g=128, b=0 gives 33,023. Inputs are not masked, so values above 255 spill
            // into the next channel.
            return (long)b << 16 | (long)g << 8 | r;
        }

        /// <summary>
        /// Long型数値をRGB値に変換
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static (int, int, int) LongToRgb(long color)
        {
            // Inverse of RgbToLong: 33,023 gives (255, 128, 0). Each channel is masked to 8 bits,
            // so bits above 23 are ignored.
            int b = (int)((color >> 16) & 0xFF);
            int g = (int)((color >> 8) & 0xFF);
            int r = (int)((color) & 0xFF);
            return (r, g, b);
        }

        /// <summary>
        /// IntをByte配列に変換
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static byte[] IntToByte(Int16 value)
        {
            // Returns two bytes in the machine's byte order, low byte first on little-endian
            // hardware.
            return BitConverter.GetBytes(value);
        }

        /// <summary>
        /// Shortを二進数数配列に変換
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool[] ShortToBitArray(Int16 value)
        {
            bool[] rst = new bool[16];
            for (int i = 0; i < 16; i++)
            {
                // Index 0 is the least significant bit: 5 gives true, false, true, then false. A
                // negative short is sign-extended to int, so bit 15 is still read correctly.
                rst[i] = ((value & (1 << i)) != 0);
            }
            return rst;
        }

        public static decimal GammaPiexlToGain(int value)
        {
            double phraseGainMax = 200d;
            // Maps 0..200 to a gain of value / 200 rounded to two places away from zero: 150 gives
            // 0.75, 1 gives 0.01.
            return Math.Round(Convert.ToDecimal(value / phraseGainMax), 2, MidpointRounding.AwayFromZero);
        }

        public static decimal GammaPiexlToPosition(int value, int min, int max)
        {
            double phraseGainMax = 200d;
            // Scales value / 200 over the span max - min; min is not added. E.g. value 100 with
            // min 0 and max 1023 gives 511.5.
            return Math.Round(Convert.ToDecimal((value / phraseGainMax) * (max - min)), 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// 機器状態判別
        /// </summary>
        /// <param name="pjList"></param>
        /// <returns></returns>
        public static bool CheckPowerStatus(List<BaseObject> pjList)
        {
            bool bRet = false;
            int standbyCnt = 0;
            List<Task> taskList = new List<Task>();
            // The foreach casts every element to ProjectorObject, so the list must contain only
            // projectors.
            pjList = pjList.OrderBy(x => x.ObjNumId).ToList();

            foreach (ProjectorObject item in pjList)
            {
                if (!string.IsNullOrEmpty(item.ObjId))
                {
                    // Each projector's status is queried on its own task, so slow devices are
                    // polled in parallel.
                    taskList.Add(Task.Run(() =>
                    {
                        ProjectorController controller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, item.ObjId);
                        if (controller != null)
                        {
                            IIAPjStatus status = controller.GetExtStatus();
                            if (status != null)
                            {
                                // A powered-off projector counts as standby. A powered one with
                                // its shutter closed has the shutter opened and a message sent
                                // with its id so views can update.
                                if (!status.Power)
                                {
                                    standbyCnt++;
                                }
                                else if (status.Shutter)
                                {
                                    controller.SetShutter(false);
                                    WeakReferenceMessenger.Default.Send(item.ObjId, MessageToken.ProjectorShutterStatusByPjBL);
                                }
                            }
                        }
                    }));
                }
            }
            // Blocks until every query has finished, so the count is complete before it is tested.
            Task.WaitAll(taskList.ToArray());

            // True when at least one projector was found powered off.
            if (standbyCnt > 0)
            {
                bRet = true;
            }

            return bRet;
        }

        public static bool VerifyTextInput(string text)
        {
            // 文字列が空でないかどうかをチェック
            if (!string.IsNullOrEmpty(text))
            {
                // 使用許可の文字を指定
                Regex regex = new Regex(@"^[a-zA-Z0-9\s,.'""\-!?@#$%^&*()_+={}\[\]:;'<>/?\\|]+$");
                // Null or empty text is rejected. Otherwise every character must be an ASCII
                // letter or digit, whitespace or one of the listed symbols, so text with Japanese
                // characters fails.
                return regex.IsMatch(text);
            }
            return false;
        }

        /// <summary>
        /// プロジェクター接続状態取得
        /// </summary>
        /// <param name="pjList"></param>
        /// <returns></returns>
        public static List<uint> CheckProjectorConnectedStatus(List<BaseObject> pjList)
        {
            List<uint> listStatus = new();
            foreach (var item in pjList)
            {
                ProjectorController controller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, item.ObjId);
                // One status per input item, in list order; every item needs a registered
                // projector controller.
                listStatus.Add(controller.PjStatus.ConnectStatus);
            }
            return listStatus;
        }

        /// <summary>
        /// Standbyチェック処理、Try機能用
        /// </summary>
        /// <param name="obj"></param>
        public static void CheckStandbyStatus(object obj)
        {
            List<BaseObject> pjList = new List<BaseObject>();
            if (obj is ContentsOutlineObject)
            {
                ContentsOutlineObject contents = (ContentsOutlineObject)obj;
                // Projectors are chosen by ParentId matching an ObjId in the area's layout list.
                // Real areas search AllObjectList(false), simulation areas AllObjectList(true);
                // any other object gives an empty list.
                pjList = IIAController.Controller.MasterDataManager.Default.AllObjectList(false).FindAll(
                    x => x.ObjType == ObjectTypes.Projector && contents.PjLayoutInfo.PjLayoutList.Any(j => j.ObjId.Equals(x.ParentId)));
            }
            else if (obj is ContentsOutlineSimObject)
            {
                ContentsOutlineSimObject contents = (ContentsOutlineSimObject)obj;
                pjList = IIAController.Controller.MasterDataManager.Default.AllObjectList(true).FindAll(
                    x => x.ObjType == ObjectTypes.Projector && contents.PjLayoutInfo.PjLayoutList.Any(j => j.ObjId.Equals(x.ParentId)));
            }

            //接続状態確認
            List<uint> listStatus = CheckProjectorConnectedStatus(pjList);
            // CheckPowerStatus, which also opens closed shutters, runs only when every connect
            // status equals 0. An empty list passes All but gives false from CheckPowerStatus, so
            // no dialog appears.
            if (listStatus.All(x => x.Equals(0)) && CheckPowerStatus(pjList))
            {
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.PJ_AutoAdjust_StandbyErrorCode);
            }
        }
    }
}
