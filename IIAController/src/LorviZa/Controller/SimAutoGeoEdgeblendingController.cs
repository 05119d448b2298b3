/*
 * Runs a simulated projector-and-camera auto-adjust workflow for sim content areas. It builds a
 * virtual screen project, writes text inputs (geoinfo.txt and NPD_Param reshape files) into a
 * per-area workspace folder, and calls native DLL steps for grid detection, geometry correction,
 * edge blending, masking and point checking. The resulting .obj and .png files are then pushed to
 * FMP outputs. Grid detection is bracketed: current geometry, blending and masking modes are
 * recorded and switched off, then put back afterwards. Results are copied into a capped on-disk
 * history whose entry lists live on the area's first camera layout entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using GarvoLio.Data;
using LorviZa.Model;
using LorviZa.Service;
using IIAMasterDataManager = IIAController.Controller.MasterDataManager;

namespace LorviZa.Controller
{
    public class SimAutoGeoEdgeblendingController : BaseController
    {
        /// <summary>
        /// Relative path, so it resolves against the process working directory rather than the
        /// workspace. CreateAutoScreenProject creates it if it is missing.
        /// </summary>
        private static string COMMAND_XML_DIR = ".\\CommandXML";
        /// <summary>
        /// Cap on history entries per list in SaveAutoAdjustHistory. Once a list holds this many,
        /// the entry at index 1 is dropped before a new one is added, so index 0 ("Original") is
        /// kept.
        /// </summary>
        private static int AUTO_ADJUST_HISTORY_MAX = 10;
        /// <summary>
        /// Folder name segment used verbatim in every history path, for example
        /// workspace\areaId\AutoAdustHistory\geo\Attempt3. Save, clear and restore must all build
        /// the same path from it.
        /// </summary>
        private static string AUTO_ADJUST_HISTORY_FOLDER_NAME = "AutoAdustHistory";

        #region sim
        private IIAAutoScreenProject _iiaAutoScreenProject = null;
        private IIAImageProviderNative _imageProviderNative = null;
        /// <summary>
        /// Set by CancelDetectGridOnsiteWithCamera and read once by
        /// ExecuteDetectGridOnsiteWithCamera after its 500 ms pause. That method resets it to false
        /// on exit, so a cancel issued while no run is active makes the next run return -1.
        /// </summary>
        private bool _cancelAction = false;
        private int _tryedCorrectStartIndex = 0;

        /// <summary>
        /// Native processing entry points, all using the Cdecl calling convention. No CharSet is
        /// given, so the string arguments are marshalled as ANSI by default. Every caller in this
        /// class treats a return of 0 as success and skips its following steps on any other value.
        /// </summary>
        [DllImport("FMP_GeoCorrect.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int
        CreateProjectorLayout(string pointFileDir);

        [DllImport("FMP_DetectGrid.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int
        DetectGrid(string colorPatternPath, string pointCsvPath, string npdPath, string whiteBmpPath, string logPath);

        [DllImport("FMP_DetectGrid.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int
        DetectGrid3chColor(string whiteBmpPath, string pointCsvPath, string npdPath, string logPath);

        [DllImport("FMP_DetectGrid.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int
        DetectGridGraycode(string graycodePath, string pointCsvPath, string npdPath, string logPath);

        [DllImport("FMP_ArrangeCursor.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int
        ArrangeCursor(string filePath, int mode, int second);

        [DllImport("FMP_GeoCorrect.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int
        GeoCorrect(string filePath, int second);

        [DllImport("FMP_EdgeBlending.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int
        EdgeBlending(string filePath, int second);

        [DllImport("FMP_BlackCorrect.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int
        BlackCorrect(string filePath, int try_count, int second);

        [DllImport("FMP_PointDataChecker.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int
        CheckPointData(string filePath);

        [DllImport("FMP_Masking.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int
        Masking(string strDir, int mode);

        /// <summary>
        /// Read fresh from ProjectManager on every access, so all paths built in this class follow
        /// whatever workspace is current at the moment of the call. They are not fixed at
        /// construction.
        /// </summary>
        private string baseWorkFolder
        {
            get
            {
                return ProjectManager.GetInstance().GetWorkspace();
            }
        }

        private bool _isFirst = true;
        private List<AutoAdjustParam> m_AutoAdjustParamList = new List<AutoAdjustParam>();
        private List<ProjectorObject> m_ProjectorObjList = new List<ProjectorObject>();
        /// <summary>
        /// One shared instance is used so that CancelDetectGridOnsiteWithCamera reaches the same
        /// service that a running ExecuteDetectGridOnsiteWithCamera is detecting with.
        /// </summary>
        private DetectGridService _detectGridService = new DetectGridService();
        private GeoCorrectService _geoCorrectService = new GeoCorrectService();
        private FmpDeviceControlService _fmpService = new FmpDeviceControlService();
        private PjVirtualControlService _pjService = new PjVirtualControlService();
        private CamVirtualControlService _camService = new CamVirtualControlService();

        /// <summary>
        /// Opens the native image-provider library once per controller. The handle is then used by
        /// ExecuteAutoAdjust and released by Dispose.
        /// </summary>
        public SimAutoGeoEdgeblendingController()
        {
            _imageProviderNative = new IIAImageProviderNative();
            _imageProviderHandle = _imageProviderNative.InitLibrary();
        }

        /// <summary>
        /// Declared after the constructor, but field initializers run before any constructor body.
        /// This field therefore starts at IntPtr.Zero and is then replaced by the handle returned
        /// from InitLibrary.
        /// </summary>
        private IntPtr _imageProviderHandle = IntPtr.Zero;
        private Dictionary<string, string> _fmpTestPtnMap = new Dictionary<string, string>();
        private Dictionary<string, IIAPjCmdValueSet> _fmpGeoModeMap = new Dictionary<string, IIAPjCmdValueSet>();
        private Dictionary<string, IIAPjCmdValueSet> _fmpBlackLevelMap = new Dictionary<string, IIAPjCmdValueSet>();

        /// <summary>
        /// Releases the handle from the constructor through the same provider instance, then drops
        /// the provider reference. A later ExecuteAutoAdjust on this instance would hit a null
        /// provider and throw NullReferenceException.
        /// </summary>
        public void Dispose()
        {
            _imageProviderNative.FinishLibrary(_imageProviderHandle);
            _imageProviderNative = null;
        }
        public void OnStart()
        {
        }



        public void OnAdjustCorsorSetting()
        {
        }

        public void OnAutoAdjust()
        {
        }

        /// <summary>
        /// Runs virtual grid detection, with an empty save folder, mode 0 and no cameras or
        /// callback, then geometry correction on the detected points. For each projector result it
        /// starts rendering, applies the warp, and shows a fixed bitmap from the workspace. Result
        /// j is mapped to the projector at layout position (0, j, 0), the first row and first
        /// stack, so more results than columns in that row would make GetProjector go out of range.
        /// </summary>
        public void ExecuteAutoAdjust(IIAAutoScreenProject iIAAutoScreenProject)
        {
            List<IIADetectGridPoint> detectPointList = _detectGridService.DetectGridVirtual(iIAAutoScreenProject, "", 0, null, null, null);

            IIAGeoCorrectResult geoResult = _geoCorrectService.GeoCorrectVirtual(iIAAutoScreenProject, detectPointList);

            for (int j = 0; j < geoResult.GCResultPjList.Count; j++)
            {
                var imageRender = iIAAutoScreenProject.ProjectorLayout.GetProjector(0, j, 0).PjVirtual.ImageRender;
                VideoFormat format = new VideoFormat();
                format.FrameStruct =  VideoFrameStruct.FrmSt_Progressive;
                format.Resolution.Width = 1920;
                format.Resolution.Height = 1080;
                format.AspectRatio.X = 16;
                format.AspectRatio.Y = 9;
                // 30000 / 1001 gives about 29.97 frames per second for the 1920x1080 progressive,
                // 16:9 format handed to StartRendering.
                format.FrameRate.Frame = 30000;
            
                format.FrameRate.Scale = 1001;
                _imageProviderNative.ImageRender_StartRendering(_imageProviderHandle, imageRender, ref format);

                // A one-second pause after StartRendering, before the source mode and render
                // settings are changed. The 100 ms pause at the end of the loop spaces out the
                // per-projector image loads in the same way.
                Thread.Sleep(1000);
                _imageProviderNative.ImageRender_SetSourceMode(_imageProviderHandle, imageRender, 2);

                // Only the first WarpDataList entry of each projector result is applied. ElementAt
                // throws if that list is empty.
                _imageProviderNative.ImageRender_SetRenderSetting(_imageProviderHandle, imageRender,
                    geoResult.GCResultPjList.ElementAt(j).WarpDataList.ElementAt(0).IRmiaGeoAdjustInfo);

                ImageContentInfo info = new ImageContentInfo();
                var baseWorkFolder = ProjectManager.GetInstance().GetWorkspace();
                // The bitmap path comes from the workspace read at this moment. If the file is
                // absent, what the renderer shows depends on ImageRender_SetImageFile.
                info.szFilePath = baseWorkFolder + "\\PIC\\blu.bmp";

                _imageProviderNative.ImageRender_SetImageFile(_imageProviderHandle, imageRender, ref info);
                Thread.Sleep(100);
            }
            _isFirst = false;
        }

        #region sim

        /// <summary>
        /// CreateAutoScreenProject for simulation
        /// </summary>
        private int CreateAutoScreenProject(ContentsOutlineSimObject contentArea, out IIAAutoScreenProject iiaAutoScreenProject, string cameraId, out List<string> cameraIdPositionList, bool IsFmpAll)
        {
            // Fills a new project with projector and camera grids sized from the area's layout
            // info. It returns 0 in every path that does not throw. The cameras it creates through
            // _camService must later be released with ReleaseIIAAutoScreenProject. Positions
            // collected in cameraIdPositionList are one-based "row-column" strings, matching the
            // format used for projector lookup.
            int ret = 0;

            int pjLayoutHorNum = 1;
            int pjLayoutVerNum = 1;
            int pjLayoutStackNum = 1;
            int camLayoutHorNum = 1;
            int camLayoutVerNum = 1;

            iiaAutoScreenProject = new IIAAutoScreenProject();
            cameraIdPositionList = new List<string>();

            pjLayoutHorNum = contentArea.PjLayoutInfo.PjLayoutNumH;
            pjLayoutVerNum = contentArea.PjLayoutInfo.PjLayoutNumV;
            pjLayoutStackNum = contentArea.PjLayoutInfo.PjLayoutNumS;
            camLayoutHorNum = contentArea.CamLayoutInfo.CamLayoutNumH;
            camLayoutVerNum = contentArea.CamLayoutInfo.CamLayoutNumV;

            iiaAutoScreenProject.ProjectorLayout.HorNum = pjLayoutHorNum;
            iiaAutoScreenProject.ProjectorLayout.VerNum = pjLayoutVerNum;
            iiaAutoScreenProject.ProjectorLayout.StackNum = pjLayoutStackNum;
            iiaAutoScreenProject.CameraLayout.HorNum = camLayoutHorNum;
            iiaAutoScreenProject.CameraLayout.VerNum = camLayoutVerNum;

            // Any layout type other than Aligned, including values added later to PjLayoutTypes,
            // maps to the Free layout. Likewise, any outline type other than Projector maps to the
            // FMP projector type below.
            if (contentArea.PjLayoutInfo.LayoutType == PjLayoutTypes.Aligned)
            {
                iiaAutoScreenProject.ProjectorLayout.LayoutType = RmiaProjectorLayoutType.RmiaProjectorLayoutType_Aligned;
            }
            else
            {
                iiaAutoScreenProject.ProjectorLayout.LayoutType = RmiaProjectorLayoutType.RmiaProjectorLayoutType_Free;
            }

            if (contentArea.ContentsOutlineTypes == ContentsOutlineTypes.Projector)
            {
                iiaAutoScreenProject.ProjectorLayout.ProjectorType = RmiaProjectorType.RmiaProjectorType_Projector;
            }
            else
            {
                iiaAutoScreenProject.ProjectorLayout.ProjectorType = RmiaProjectorType.RmiaProjectorType_Fmp;
            }

            // =================================================================
            // PJ Setting
            // =================================================================

            int witchPjIndex = 0;

            // Visits rows, then columns, then stack layers, so each (v, h, s) slot of the
            // projector layout is filled exactly once.
            for (int v = 0; v < pjLayoutVerNum; v++)
            {
                for (int h = 0; h < pjLayoutHorNum; h++)
                {
                    for (int s = 0; s < pjLayoutStackNum; s++)
                    {
                        // One-based position key. For example, v = 1 and h = 2 give "2-3". It is
                        // compared against the name of each layout entry converted by
                        // GetPjLayoutNameHV. If no entry matches, FirstOrDefault returns null and
                        // the index into DevicseID throws.
                        string currentPos = (v + 1).ToString() + "-" + (h + 1).ToString();

                        string pjObjectId = string.Empty;
                        string fmpObjectId = string.Empty;
                        if (contentArea.ContentsOutlineTypes == ContentsOutlineTypes.Projector)
                        {
                            // For plain projector areas, DevicseID holds the projector object id
                            // for each stack layer s.
                            pjObjectId = contentArea.PjLayoutInfo.PjLayoutList.FirstOrDefault(item => IIACommonUtility.GetPjLayoutNameHV(item.ObjName, pjLayoutHorNum, pjLayoutVerNum) == currentPos).DevicseID[s];
                        }
                        else if (contentArea.ContentsOutlineTypes == ContentsOutlineTypes.FMP)
                        {
                            // For FMP areas, the two id lists differ in meaning: DevicseSubID[s]
                            // is the bound projector and DevicseID[s] is the FMP output. The FMP
                            // output's virtual entry takes the projector's Hide flag and is placed
                            // into the same (v, h, s) slot.
                            pjObjectId = contentArea.PjLayoutInfo.PjLayoutList.FirstOrDefault(item => IIACommonUtility.GetPjLayoutNameHV(item.ObjName, pjLayoutHorNum, pjLayoutVerNum) == currentPos).DevicseSubID[s];
                            fmpObjectId = contentArea.PjLayoutInfo.PjLayoutList.FirstOrDefault(item => IIACommonUtility.GetPjLayoutNameHV(item.ObjName, pjLayoutHorNum, pjLayoutVerNum) == currentPos).DevicseID[s];

                            FmpController fmpController = GetFmpControllerByOutput(fmpObjectId);

                            int pjId = GetFmpOutputIndex(fmpObjectId);

                            fmpController.GetIIAFmpVirtual().IFmpVirtualOutputList[pjId].Is3dBindingProjectorHide = IIAMasterDataManager.Default.GetObject(pjObjectId).Hide;

                            iiaAutoScreenProject.ProjectorLayout.SetFmpOutputVirtual(v, h, s, fmpController.GetIIAFmpVirtual().IFmpVirtualOutputList[pjId]);
                        }

                        // This step mutates the master data. The virtual device takes the
                        // projector's Hide flag, and the projector object's stored resolution is
                        // overwritten with the virtual device's current resolution.
                        // OutputGeoIniFile later reads that stored resolution.
                        var pjObject = IIAMasterDataManager.Default.GetObject(pjObjectId) as ProjectorObject;
                        var pjDevice = ((ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjObjectId)).iiaPjVirtualDevice;
                        pjDevice.IsHide = pjObject.Hide;
                        pjObject.ProjectorInfo.ResolutionWidth = pjDevice.RmiaPjSetting.PjResolution.Width;
                        pjObject.ProjectorInfo.ResolutionHeight = pjDevice.RmiaPjSetting.PjResolution.Height;

                        IIAPjObject iiaPj = new IIAPjObject();
                        iiaPj.PjVirtual = pjDevice;
                        iiaAutoScreenProject.ProjectorLayout.SetProjector(v, h, s, iiaPj);

                        string filePath = COMMAND_XML_DIR;
                        // Runs for every slot, but only the first pass can find the directory
                        // missing.
                        if (!Directory.Exists(filePath))
                        {
                            DirectoryInfo di = new DirectoryInfo(filePath);
                            di.Create();
                        }

                        witchPjIndex++;
                    }
                }
            }

            // =================================================================
            // Camera Setting
            // =================================================================
            for (int v = 0; v < camLayoutVerNum; v++)
            {
                for (int h = 0; h < camLayoutHorNum; h++)
                {
                    // Camera entries are read row-major. In a 2-column camera grid, v = 1 and h =
                    // 0 read CamLayoutList[2].
                    string camID = contentArea.CamLayoutInfo.CamLayoutList[v * camLayoutHorNum + h].CameraID;
                    string currentPos = (v+ 1).ToString() + "-" + (h + 1).ToString();

                    // With IsFmpAll false, only positions whose camera id equals cameraId are
                    // collected, so a camera that appears twice yields two positions. With
                    // IsFmpAll true, every camera position is collected regardless of id.
                    if (IsFmpAll == false)
                    {
                        if (camID.Equals(cameraId))
                        {
                            cameraIdPositionList.Add(currentPos);
                        }
                    }
                    else
                    {
                        cameraIdPositionList.Add(currentPos);
                    }

                    // Defaults to a single 1..1 range. In an Aligned layout every camera instead
                    // spans 1..H*V horizontally in one row; for example, 3 columns by 2 rows give
                    // lHorEndIdx = 6.
                    RmiaCaptureRange captureRange = new RmiaCaptureRange();
                    captureRange.lHorStartIdx = 1; captureRange.lHorEndIdx = 1;
                    captureRange.lVerStartIdx = 1; captureRange.lVerEndIdx = 1;
                    if (iiaAutoScreenProject.ProjectorLayout.LayoutType == RmiaProjectorLayoutType.RmiaProjectorLayoutType_Aligned)
                    {
                        captureRange.lHorStartIdx = 1;  captureRange.lHorEndIdx = pjLayoutHorNum * pjLayoutVerNum;
                        captureRange.lVerStartIdx = 1;  captureRange.lVerEndIdx = 1;
                    }

                    CameraObject camObj = IIAMasterDataManager.Default.GetObject(camID) as CameraObject;
                    // The hard cast via as yields null for a non-camera id, and the next line's
                    // TextureReceiver access would then throw. Each virtual camera created here is
                    // released in ReleaseIIAAutoScreenProject by walking the same grid.
                    IIACamVirtual iiaCam = _camService.CreateCamVirtual(camObj.TextureReceiver, captureRange);

                    IIACamObject iiaCamera = new IIACamObject();
                    iiaCamera.CamVirtual = iiaCam;
                    iiaCamera.CamResolution = new Resolution() { Width = camObj.SettingInfo.ResolutionWidth, Height = camObj.SettingInfo.ResolutionHeight };
                    iiaAutoScreenProject.CameraLayout.SetCamera(v, h, iiaCamera);
                }
            }

            return ret;
        }


        /// <summary>
        /// Writes geoinfo.txt for the real-area flow: a layout header, one capture range per
        /// camera, one resolution line per output, a blend pair, the camera layout type with its
        /// point list, and margins. It returns -1 without writing anything when the NumH/NumV
        /// combination has no camera type. The area folder must already exist, since
        /// File.WriteAllText does not create directories.
        /// </summary>
        private int OutputGeoIniFile(ContentsOutlineSimObject contentsOutlineObject, bool geocorrect_fisheye_options)
        {
            int ret = 0;

            StringBuilder sb = new StringBuilder();
            string filePath = baseWorkFolder + @"\" + contentsOutlineObject.ObjId + @"\geoinfo.txt";

            // レイアウト情報 6
            int pjLayoutHorNum = contentsOutlineObject.PjLayoutInfo.PjLayoutNumH;
            int pjLayoutVerNum = contentsOutlineObject.PjLayoutInfo.PjLayoutNumV;
            int pjLayoutStackNum = contentsOutlineObject.PjLayoutInfo.PjLayoutNumS;

            // Layout code mapping: a single camera gives 0. LayoutType 0 gives 1 when horizontal
            // and 2 otherwise. LayoutType 1 adds 16 to that value, giving 17 or 18. Every other
            // case gives 3.
            int camLayoutType = 0;
            if (contentsOutlineObject.CamLayoutInfo.CamLayoutList.Count == 1)
            {
                camLayoutType = 0;
            }
            else if (contentsOutlineObject.LayoutType == 0)
            {
                if (contentsOutlineObject.IsHorizontalMode) camLayoutType = 1;
                else camLayoutType = 2;
            }
            else if (contentsOutlineObject.LayoutType == 1)
            {
                if (contentsOutlineObject.IsHorizontalMode) camLayoutType += 1;
                else camLayoutType += 2;
                camLayoutType += 16;
            }
            else
            {
                camLayoutType = 3;
            }

            // Header example: 3 columns, 1 row, 2 stacks, 2 cameras and horizontal LayoutType 0
            // produce "3, 1, 2, 2, 1, 1".
            sb.AppendLine(string.Format("{0}, {1}, {2}, {3}, {4}, 1",
                pjLayoutHorNum, pjLayoutVerNum, pjLayoutStackNum,
                contentsOutlineObject.CamLayoutInfo.CamLayoutList.Count,
                camLayoutType));

            // PJレイアウト計測範囲 Param1[台数] * 4
            RmiaCaptureRange captureRange = new RmiaCaptureRange();

            // Only the Aligned case sets the range here. Otherwise lHorEndIdx keeps whatever value
            // a new RmiaCaptureRange carries.
            if (contentsOutlineObject.PjLayoutInfo.LayoutType == PjLayoutTypes.Aligned)
            {
                captureRange.lHorStartIdx = 1;
                captureRange.lHorEndIdx = contentsOutlineObject.PjLayoutInfo.PjLayoutNumH * contentsOutlineObject.PjLayoutInfo.PjLayoutNumV;
                captureRange.lVerStartIdx = 1;
                captureRange.lVerEndIdx = 1;
            }

            // Every camera gets the same line, in which only lHorEndIdx varies. The start and
            // vertical values are written as literal 1s.
            for (int i = 0; i < contentsOutlineObject.CamLayoutInfo.CamLayoutList.Count; i++)
            {
                sb.AppendLine(string.Format("{0}, {1}, {2}, {3},",
                                1, captureRange.lHorEndIdx, 1, 1));
            }

            // 出力機器情報 * Param1[台数]
            int count = 0;
            for (int v = 0; v < pjLayoutVerNum; v++)
            {
                for (int h = 0; h < pjLayoutHorNum; h++)
                {
                    for (int s = 0; s < pjLayoutStackNum; s++)
                    {
                        int outputX = 0;
                        int outputY = 0;
                        string outputId = string.Empty;

                        // Layout entries are indexed row-major here (v * H + h), unlike
                        // CreateAutoScreenProject, which matches entries by name. The list order
                        // must therefore already be row-major for both to pick the same device.
                        outputId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[v * pjLayoutHorNum + h].DevicseID[s];
                        IIAMasterDataManager.Default.GetObject(outputId);

                        if (contentsOutlineObject.ContentsOutlineTypes == ContentsOutlineTypes.FMP)
                        {
                            var fmpOutput = IIAMasterDataManager.Default.GetObject(outputId) as FmpOutput;
                            outputX = fmpOutput.FmpInfo.ResolutionInfo.Width;
                            outputY = fmpOutput.FmpInfo.ResolutionInfo.Height;
                        }
                        else if (contentsOutlineObject.ContentsOutlineTypes == ContentsOutlineTypes.Projector)
                        {
                            var pjOutput = IIAMasterDataManager.Default.GetObject(outputId) as ProjectorObject;
                            outputX = (int)pjOutput.ProjectorInfo.ResolutionWidth;
                            outputY = (int)pjOutput.ProjectorInfo.ResolutionHeight;
                        }

                        // The orientation field is the same fixed string for every output. Outputs
                        // of an outline type that is neither FMP nor Projector are written with
                        // resolution 0, 0.
                        string orientation = "11";

                        sb.AppendLine(string.Format("{0}, {1}, {2}, {3}, {4}, {5}, {6},",
                                            outputX, outputY,
                                            orientation, 0, 0, 0, 0));

                        count++;
                    }
                }
            }

            sb.AppendLine(string.Format("{0}, {1},", 0, 0));

            // カメラレイアウト情報
            // layout_type + geocorrect_fisheye_mode
            int camera_type = -1;
            // Camera type mapping from the point grid: 2x2 gives 0; 3 or more columns by 2 rows
            // gives 1; 2 columns by 3 or more rows gives 2; 3 or more in both directions gives 4.
            // Any other shape, such as NumH = 1, leaves -1.
            if (contentsOutlineObject.NumH == 2 && contentsOutlineObject.NumV == 2)
            {
                camera_type = 0;
            }
            else if (contentsOutlineObject.NumH >= 3 && contentsOutlineObject.NumV == 2)
            {
                camera_type = 1;
            }
            else if (contentsOutlineObject.NumV >= 3 && contentsOutlineObject.NumH == 2)
            {
                camera_type = 2;
            }
            else if (contentsOutlineObject.NumV >= 3 && contentsOutlineObject.NumH >= 3)
            {
                camera_type = 4;
            }

            // A -1 result suppresses every remaining section and the final write, so a previously
            // written geoinfo.txt stays on disk unchanged.
            if (camera_type == -1) ret = -1;

            if (ret == 0)
            {
                // The second value on this line is 2 whenever the fisheye option is on. Without
                // the option it is 0 for camera type 0 and 1 for every other type.
                if (geocorrect_fisheye_options)
                {
                    if (camera_type == 0)
                    {
                        sb.AppendLine(string.Format("{0}, {1},", camera_type, 2));
                    }
                    else
                    {
                        sb.AppendLine(string.Format("{0}, {1},", camera_type, 2));
                    }
                }
                else
                {
                    if (camera_type == 0)
                    {
                        sb.AppendLine(string.Format("{0}, {1},", camera_type, 0));
                    }
                    else
                    {
                        sb.AppendLine(string.Format("{0}, {1},", camera_type, 1));
                    }
                }

                // カメラレイアウト計測点計算
                sb.AppendLine(string.Format("{0}, {1}, {2}", contentsOutlineObject.NumH * contentsOutlineObject.NumV, contentsOutlineObject.NumH, contentsOutlineObject.NumV));
                // The four 2x2 points are written in the order 0, 1, 3, 2, swapping the last two
                // list entries. This line requires at least four entries in
                // ContetnsOutlinePointList.
                if (camera_type == 0)
                {
                    var outlinePoint = contentsOutlineObject.ContetnsOutlinePointList[0];
                    sb.AppendLine(string.Format("{0}, {1:F1}, {2:F1},", outlinePoint.LayoutNo, outlinePoint.ConfigInfo.Center.X, outlinePoint.ConfigInfo.Center.Y));
                    outlinePoint = contentsOutlineObject.ContetnsOutlinePointList[1];
                    sb.AppendLine(string.Format("{0}, {1:F1}, {2:F1},", outlinePoint.LayoutNo, outlinePoint.ConfigInfo.Center.X, outlinePoint.ConfigInfo.Center.Y));
                    outlinePoint = contentsOutlineObject.ContetnsOutlinePointList[3];
                    sb.AppendLine(string.Format("{0}, {1:F1}, {2:F1},", outlinePoint.LayoutNo, outlinePoint.ConfigInfo.Center.X, outlinePoint.ConfigInfo.Center.Y));
                    outlinePoint = contentsOutlineObject.ContetnsOutlinePointList[2];
                    sb.AppendLine(string.Format("{0}, {1:F1}, {2:F1},", outlinePoint.LayoutNo, outlinePoint.ConfigInfo.Center.X, outlinePoint.ConfigInfo.Center.Y));
                }
                else if (camera_type == 1 || camera_type == 4)
                {
                    for (int i = 0; i < contentsOutlineObject.ContetnsOutlinePointList.Count; i++)
                    {
                        var outlinePoint = contentsOutlineObject.ContetnsOutlinePointList[i];
                        sb.AppendLine(string.Format("{0}, {1:F1}, {2:F1},", outlinePoint.LayoutNo, outlinePoint.ConfigInfo.Center.X, outlinePoint.ConfigInfo.Center.Y));
                    }
                }
                else if (camera_type == 2)
                {
                    // Type 2 writes the points column by column. With NumH = 2 and NumV = 3, the
                    // list indexes come out as 0, 2, 4, 1, 3, 5.
                    for (int h = 0; h < contentsOutlineObject.NumH; h++)
                    {
                        for (int v = 0; v < contentsOutlineObject.NumV; v++)
                        {
                            var outlinePoint = contentsOutlineObject.ContetnsOutlinePointList[v * contentsOutlineObject.NumH + h];
                            sb.AppendLine(string.Format("{0}, {1:F1}, {2:F1},", outlinePoint.LayoutNo, outlinePoint.ConfigInfo.Center.X, outlinePoint.ConfigInfo.Center.Y));
                        }
                    }
                }
            }
            if (ret == 0)
            {
                sb.AppendLine(string.Format("4,"));

                // When margins are off or none are configured, four zero pairs are written.
                // Otherwise one line is written per MarginSettings entry, however many there are.
                if (contentsOutlineObject.MarginEnable == false || contentsOutlineObject.MarginSettings.Count <= 0)
                {
                    sb.AppendLine(string.Format("0.0, 0.0, "));
                    sb.AppendLine(string.Format("0.0, 0.0, "));
                    sb.AppendLine(string.Format("0.0, 0.0, "));
                    sb.AppendLine(string.Format("0.0, 0.0, "));
                }
                else
                {
                    foreach (var val in contentsOutlineObject.MarginSettings)
                    {
                        // Values are divided by 100. For example, X = 250 and Y = 5 give "2.500,
                        // 0.05, ". Only X gets three fixed decimals.
                        sb.AppendLine(string.Format("{0:F3}, {1}, ", val.X / 100.0, val.Y / 100.0));
                    }
                }
            }

            if (ret == 0)
            {
                // The file is written in one call at the end, so a failed camera-type check never
                // leaves a partly written geoinfo.txt.
                File.WriteAllText(filePath, sb.ToString());
            }
            return ret;
        }

        /// <summary>
        /// Simulation variant of the geoinfo.txt writer. With cameraId == null it describes all
        /// cameras. With a camera id it describes the cameras up to and including that one, counted
        /// by its list position. Unlike OutputGeoIniFile, it derives per-camera capture bounds from
        /// the cameras' binding grid cells, and it writes point layout numbers as -1.
        /// </summary>
        public int SimOutputGeoIniFile(ContentsOutlineSimObject contentsOutlineObject, string cameraId = null)
        {
            int ret = 0;

            StringBuilder sb = new StringBuilder();
            string filePath = baseWorkFolder + @"\" + contentsOutlineObject.ObjId + @"\geoinfo.txt";

            // レイアウト情報 6
            int pjLayoutHorNum = 0;
            int pjLayoutVerNum = 0;
            pjLayoutHorNum = contentsOutlineObject.PjLayoutInfo.PjLayoutNumH;
            pjLayoutVerNum = contentsOutlineObject.PjLayoutInfo.PjLayoutNumV;

            int pjLayoutStackNum = contentsOutlineObject.PjLayoutInfo.PjLayoutNumS;

            int camLayoutType = 0;

            // For a specific camera, the code is 0 when the area has one camera and 3 when
            // LayoutType is 2; every other case stays 0. An empty string takes the whole-area
            // branch here, yet it is not null, so the header below still counts by FindIndex.
            if (string.IsNullOrEmpty(cameraId))
            {
                if (contentsOutlineObject.CamLayoutInfo.CamLayoutList.Count == 1)
                {
                    camLayoutType = 0;
                }
                else if (contentsOutlineObject.LayoutType == 0)
                {
                    if (contentsOutlineObject.IsHorizontalMode) camLayoutType = 1;
                    else camLayoutType = 2;
                }
                else if (contentsOutlineObject.LayoutType == 1)
                {
                    if (contentsOutlineObject.IsHorizontalMode) camLayoutType += 1;
                    else camLayoutType += 2;
                    camLayoutType += 16;
                }
                else
                {
                    camLayoutType = 3;
                }
            }
            else // one of bunkatsu cameras
            {
                if (contentsOutlineObject.CamLayoutInfo.CamLayoutList.Count == 1)
                {
                    camLayoutType = 0;
                }
                else if (contentsOutlineObject.LayoutType == 2)
                {
                    camLayoutType = 3;
                }
            }

            // With a camera id, the camera count is its index plus 1. For example, the third
            // camera gives 3. An id not present in the list makes FindIndex return -1, so the
            // count is 0 and the capture-range loops below write nothing.
            if (cameraId == null)
            {
                sb.AppendLine(string.Format("{0}, {1}, {2}, {3}, {4}, 1",
                    pjLayoutHorNum, pjLayoutVerNum, pjLayoutStackNum,
                    contentsOutlineObject.CamLayoutInfo.CamLayoutList.Count,
                    camLayoutType));
            }
            else
            {
                sb.AppendLine(string.Format("{0}, {1}, {2}, {3}, {4}, 1",
                    pjLayoutHorNum, pjLayoutVerNum, pjLayoutStackNum,
                    contentsOutlineObject.CamLayoutInfo.CamLayoutList.FindIndex(item => item.CameraID.Equals(cameraId)) + 1,
                    camLayoutType));
            }

            // PJレイアウト計測範囲 Param1[台数] * 4
            RmiaCaptureRange captureRange = new RmiaCaptureRange();

            // In this variant the non-aligned case spans H columns by V rows. This range is not
            // written out below, where bounds come from CalculateGridBounds instead.
            if (contentsOutlineObject.PjLayoutInfo.LayoutType == PjLayoutTypes.Aligned)
            {
                captureRange.lHorStartIdx = 1;
                captureRange.lHorEndIdx = pjLayoutHorNum * pjLayoutVerNum;
                captureRange.lVerStartIdx = 1;
                captureRange.lVerEndIdx = 1;
            }
            else
            {
                captureRange.lHorStartIdx = 1;
                captureRange.lHorEndIdx = pjLayoutHorNum;
                captureRange.lVerStartIdx = 1;
                captureRange.lVerEndIdx = pjLayoutVerNum;
            }


            // Layout code 3 reads each camera's cells through GetCameraBindingInfo_1by1; every
            // other code uses GetCameraBindingInfo. Each camera's cell ids become one "horStart,
            // horEnd, verStart, verEnd," line.
            if (camLayoutType == 3)
            {
                if (cameraId == null)
                {
                    for (int i = 0; i < contentsOutlineObject.CamLayoutInfo.CamLayoutList.Count(); i++)
                    {
                        var (horStart2, horEnd2, verStart2, verEnd2) = CalculateGridBounds(IIACommonUtility.GetCameraBindingInfo_1by1(contentsOutlineObject.CamLayoutInfo.CamLayoutList[i].CameraID));
                        sb.AppendLine(string.Format("{0}, {1}, {2}, {3},", horStart2, horEnd2, verStart2, verEnd2));
                    }
                }
                else
                {
                    // Stops after the chosen camera, so for the camera at index 1 both camera 0
                    // and camera 1 get lines. This keeps the line count equal to the header's
                    // camera count.
                    for (int i = 0; i < contentsOutlineObject.CamLayoutInfo.CamLayoutList.FindIndex(item => item.CameraID.Equals(cameraId)) + 1; i++)
                    {
                        var (horStart2, horEnd2, verStart2, verEnd2) = CalculateGridBounds(IIACommonUtility.GetCameraBindingInfo_1by1(contentsOutlineObject.CamLayoutInfo.CamLayoutList[i].CameraID));
                        sb.AppendLine(string.Format("{0}, {1}, {2}, {3},", horStart2, horEnd2, verStart2, verEnd2));
                    }
                }
            }
            else
            {
                if (cameraId == null)
                {
                    for (int i = 0; i < contentsOutlineObject.CamLayoutInfo.CamLayoutList.Count(); i++)
                    {
                        var (horStart2, horEnd2, verStart2, verEnd2) = CalculateGridBounds(IIACommonUtility.GetCameraBindingInfo(contentsOutlineObject.CamLayoutInfo.CamLayoutList[i].CameraID));
                        sb.AppendLine(string.Format("{0}, {1}, {2}, {3},", horStart2, horEnd2, verStart2, verEnd2));
                    }
                }
                else
                {
                    for (int i = 0; i < contentsOutlineObject.CamLayoutInfo.CamLayoutList.FindIndex(item => item.CameraID.Equals(cameraId)) + 1; i++)
                    {
                        var (horStart2, horEnd2, verStart2, verEnd2) = CalculateGridBounds(IIACommonUtility.GetCameraBindingInfo(contentsOutlineObject.CamLayoutInfo.CamLayoutList[i].CameraID));
                        sb.AppendLine(string.Format("{0}, {1}, {2}, {3},", horStart2, horEnd2, verStart2, verEnd2));
                    }
                }


            }

            int count = 0;
            int stack_x_index = 0;
            int stack_y_index = 0;

            // 出力機器情報 * Param1[台数]
            for (int v = 0; v < pjLayoutVerNum; v++)
            {
                for (int h = 0; h < pjLayoutHorNum; h++)
                {
                    for (int s = 0; s < pjLayoutStackNum; s++)
                    {
                        int outputX = 0;
                        int outputY = 0;
                        string outputId = string.Empty;

                        // Same row-major output listing as OutputGeoIniFile. Each output
                        // contributes its resolution followed by the fixed orientation field and
                        // four zeros.
                        outputId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[v * pjLayoutHorNum + h].DevicseID[s];
                        IIAMasterDataManager.Default.GetObject(outputId);

                        if (contentsOutlineObject.ContentsOutlineTypes == ContentsOutlineTypes.FMP)
                        {
                            var fmpOutput = IIAMasterDataManager.Default.GetObject(outputId) as FmpOutput;
                            outputX = fmpOutput.FmpInfo.ResolutionInfo.Width;
                            outputY = fmpOutput.FmpInfo.ResolutionInfo.Height;
                        }
                        else if (contentsOutlineObject.ContentsOutlineTypes == ContentsOutlineTypes.Projector)
                        {
                            var pjOutput = IIAMasterDataManager.Default.GetObject(outputId) as ProjectorObject;
                            outputX = (int)pjOutput.ProjectorInfo.ResolutionWidth;
                            outputY = (int)pjOutput.ProjectorInfo.ResolutionHeight;
                        }

                        string orientation = "11";

                        sb.AppendLine(string.Format("{0}, {1}, {2}, {3}, {4}, {5}, {6},",
                                            outputX, outputY,
                                            orientation, 0, 0, 0, 0));

                        count++;
                    }
                }
            }

            double blend_hor = stack_x_index * (contentsOutlineObject.PjLayoutInfo.BlendingX / 100.0f);
            double blend_ver = stack_y_index * (contentsOutlineObject.PjLayoutInfo.BlendingY / 100.0f);
            sb.AppendLine(string.Format("{0}, {1},", (int)blend_hor, (int)blend_ver));

            // カメラレイアウト情報
            // layout_type + geocorrect_fisheye_mode(I assume this is always 0 in onsite or exported data.) geocorrect_fisheye_mode is embeded in the enum value
            int camera_type = -1;
            if (contentsOutlineObject.NumH == 2 && contentsOutlineObject.NumV == 2)
            {
                camera_type = 0;
            }
            else if (contentsOutlineObject.NumH >= 3 && contentsOutlineObject.NumV == 2)
            {
                camera_type = 1;
            }
            else if (contentsOutlineObject.NumV >= 3 && contentsOutlineObject.NumH == 2)
            {
                camera_type = 2;
            }
            else if (contentsOutlineObject.NumV >= 3 && contentsOutlineObject.NumH >= 3)
            {
                camera_type = 4;
            }

            if (camera_type == -1) ret = -1;

            if (ret == 0)
            {
                // The second value is always 0 here. The fisheye flag of OutputGeoIniFile has no
                // counterpart in this variant.
                sb.AppendLine(string.Format("{0}, {1},", camera_type, 0));


                // カメラレイアウト計測点計算
                sb.AppendLine(string.Format("{0}, {1}, {2}", contentsOutlineObject.NumH * contentsOutlineObject.NumV, contentsOutlineObject.NumH, contentsOutlineObject.NumV));
                if (camera_type == 0)
                {
                    var outlinePoint = contentsOutlineObject.ContetnsOutlinePointList[0];
                    // Coordinates use default number formatting rather than one decimal place, and
                    // the layout number column is -1 for every point.
                    sb.AppendLine(string.Format("{0}, {1}, {2},", -1, outlinePoint.ConfigInfo.Center.X, outlinePoint.ConfigInfo.Center.Y));
                    outlinePoint = contentsOutlineObject.ContetnsOutlinePointList[1];
                    sb.AppendLine(string.Format("{0}, {1}, {2},", -1, outlinePoint.ConfigInfo.Center.X, outlinePoint.ConfigInfo.Center.Y));
                    outlinePoint = contentsOutlineObject.ContetnsOutlinePointList[3];
                    sb.AppendLine(string.Format("{0}, {1}, {2},", -1, outlinePoint.ConfigInfo.Center.X, outlinePoint.ConfigInfo.Center.Y));
                    outlinePoint = contentsOutlineObject.ContetnsOutlinePointList[2];
                    sb.AppendLine(string.Format("{0}, {1}, {2},", -1, outlinePoint.ConfigInfo.Center.X, outlinePoint.ConfigInfo.Center.Y));
                }
                else if (camera_type == 1 || camera_type == 4)
                {
                    for (int i = 0; i < contentsOutlineObject.ContetnsOutlinePointList.Count; i++)
                    {
                        var outlinePoint = contentsOutlineObject.ContetnsOutlinePointList[i];
                        sb.AppendLine(string.Format("{0}, {1}, {2},", -1, outlinePoint.ConfigInfo.Center.X, outlinePoint.ConfigInfo.Center.Y));
                    }
                }
                else if (camera_type == 2)
                {
                    for (int h = 0; h < contentsOutlineObject.NumH; h++)
                    {
                        for (int v = 0; v < contentsOutlineObject.NumV; v++)
                        {
                            var outlinePoint = contentsOutlineObject.ContetnsOutlinePointList[v * contentsOutlineObject.NumH + h];
                            sb.AppendLine(string.Format("{0}, {1}, {2},", -1, outlinePoint.ConfigInfo.Center.X, outlinePoint.ConfigInfo.Center.Y));
                        }
                    }
                }
            }
            if (ret == 0)
            {
                sb.AppendLine(string.Format("4,"));

                if (contentsOutlineObject.MarginEnable == false || contentsOutlineObject.MarginSettings.Count <= 0)
                {
                    sb.AppendLine(string.Format("0.0, 0.0, "));
                    sb.AppendLine(string.Format("0.0, 0.0, "));
                    sb.AppendLine(string.Format("0.0, 0.0, "));
                    sb.AppendLine(string.Format("0.0, 0.0, "));
                }
                else
                {
                    foreach (var val in contentsOutlineObject.MarginSettings)
                    {
                        sb.AppendLine(string.Format("{0:F3}, {1}, ", val.X / 100.0, val.Y / 100.0));
                    }
                }
            }

            if (ret == 0)
            {
                File.WriteAllText(filePath, sb.ToString());
            }
            return ret;
        }

        /// <summary>
        /// Takes cell ids in "row-col" form, such as "1-2", and returns the vertical extent as the
        /// minimum and maximum row over all ids. The horizontal extent is the first and last column
        /// among ids sharing the first id's row, in list order, not sorted. For example,
        /// ["1-2","1-3","2-2","2-3"] gives (2, 3, 1, 2). An empty list throws at squareIds[0], and
        /// an id without a dash throws at lumArray[1].
        /// </summary>
        public (int horStart, int horEnd, int verStart, int verEnd) CalculateGridBounds(List<string> squareIds)
        {
            int horStart = int.MinValue;
            int horEnd = int.MaxValue;
            int verStart = int.MaxValue;
            int verEnd = int.MinValue;

            // The first id always has this row, so horCollection gets at least one value whenever
            // the loop runs. The int.MinValue and int.MaxValue horizontal defaults are therefore
            // only kept if the list is empty, which cannot reach the return.
            int firstItemVal = int.Parse(squareIds[0].Split('-')[0]);

            var horCollection = new List<int>();

            foreach (var squareId in squareIds)
            {
                var lumArray = squareId.Split('-');
                int v = int.Parse(lumArray[0]);
                int h = int.Parse(lumArray[1]);

                if (v == firstItemVal)
                {
                    horCollection.Add(h);
                }



                if (v < verStart) { verStart = v; }
                if (v > verEnd) { verEnd = v; }
            }
            if (horCollection.Count > 0)
            {
                horStart = horCollection[0];
                horEnd = horCollection.Last();
            }
            return (horStart, horEnd, verStart, verEnd);
        }
        #endregion

        public int SetAllFmpTestPatternOff(ContentsOutlineSimObject contentsOutlineObject)
        {
            // Only non-FMP devices are touched. Each is assumed to have a ProjectorController,
            // since a null from the as cast would throw on SetTestPattern. Every stack id of every
            // layout entry is visited, and the method returns 0 unless it throws.
            int ret = 0;
            for (int re = 0; re < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; re++)
            {
                foreach (string pjObjId in contentsOutlineObject.PjLayoutInfo.PjLayoutList[re].DevicseID)
                {
                    var output = IIAMasterDataManager.Default.GetObject(pjObjId);

                    if(output is FmpOutput)
                        continue;

                    var pjController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjObjId) as ProjectorController;
                    pjController.SetTestPattern("OFF");
                }
            }
            return ret;
        }

        public int SetAllDeviceGridOff(ContentsOutlineSimObject contentsOutlineObject)
        {
            // Starts one task per device id, for every stack of every layout entry, and blocks
            // until all finish. Each task turns the panel outer frame off and hides 100 grid
            // cursors. A failure in any task surfaces as an AggregateException from WaitAll.
            int ret = 0;

            List<Task> taskList = new List<Task>();
            for (int re = 0; re < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; re++)
            {
                for (int index = 0; index < contentsOutlineObject.PjLayoutInfo.PjLayoutList[re].DevicseID.Count; index++)
                {
                    // Declared inside the loop body, so each lambda captures its own id rather
                    // than the last one.
                    string pjObjId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[re].DevicseID[index];

                    taskList.Add(Task.Run(() =>
                    {
                        var pjController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjObjId) as ProjectorController;
                        FmpController fmpController = GetFmpControllerByOutput(pjObjId);
                        int pjId = GetFmpOutputIndex(pjObjId);
                        IIAPjCmdValueSet paramter = new IIAPjCmdValueSet();
                        paramter.valueIdx = 0;
                        // An id resolves either to an FMP output or to a projector, and the
                        // null-conditional calls let the same task body serve both kinds.
                        fmpController?.SetPanelOuterFrameCameraLink(pjId, paramter);
                        pjController?.SetPanelOuterFrameCameraLink(paramter, 0);

                        uint num = 100;

                        // Cursor grid numbers 0 through 99 all fit in a byte. Every cursor is sent
                        // with isOnOff = 0.
                        IIACameraLinkCursor[] cursorList = new IIACameraLinkCursor[num];
                        for (int i = 0; i < num; i++)
                        {
                            cursorList[i].isOnOff = 0;
                            cursorList[i].gridNo = (byte)i;
                        }

                        fmpController?.SetDispCursorCameraLink(pjId, paramter, cursorList, num);
                        pjController?.SetDispCursorCameraLink(paramter, cursorList, num);
                    }));
                }
            }
            Task.WaitAll(taskList.ToArray());
            return ret;
        }

        public int AllFmpSetBlackTestPattern(ContentsOutlineSimObject contentsOutlineObject)
        {
            return AllFmpSetTestPattern(contentsOutlineObject, "Black");
        }

        public int AllFmpSetTestPattern(ContentsOutlineSimObject contentsOutlineObject, string testPtnName)
        {
            // Only the first device of each layout entry (DevicseID[0]) is considered, and entries
            // whose first device is not an FMP output are skipped. It returns 0 whether or not any
            // output was changed.
            int ret = 0;

            for (int re = 0; re < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; re++)
            {
                {
                    string pjObjId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[re].DevicseID[0];
                    var pj = IIAMasterDataManager.Default.GetObject(pjObjId) as FmpOutput;

                    if (pj == null)
                        continue;

                    FmpController fmpController = GetFmpControllerByOutput(pjObjId);
                    int pjId = GetFmpOutputIndex(pjObjId);
                    fmpController.SetTestPattern(testPtnName, pjId);
                }
            }
            return ret;
        }

        private int SimOutputReshapeFile(ContentsOutlineSimObject contentsOutlineObject, int cameraIndex)
        {
            // Writes one reshape file per projector bound to the camera at cameraIndex and per
            // stack layer. Each existing file is deleted first, and a new one is written only when
            // that device's filter is enabled. The detection step can therefore tell filtered from
            // unfiltered devices by whether the file exists.
            int ret = 0;

            int camIndex = cameraIndex;

            for (int i = 0; i < contentsOutlineObject.CamLayoutInfo.CamLayoutList[camIndex].PjObjIdList.Count; i++) // this is small pj and cam combination, so deal with them one by one
            {
                // Maps the camera's projector object id to its position in PjLayoutList. An id
                // missing from the list gives -1, which makes the PjLayoutList access below throw.
                var pjLayoutIndex = contentsOutlineObject.PjLayoutInfo.PjLayoutList.FindIndex(item => item.ObjId == contentsOutlineObject.CamLayoutInfo.CamLayoutList[camIndex].PjObjIdList[i]);

                for (int s = 0; s < contentsOutlineObject.PjLayoutInfo.PjLayoutNumS; s++)
                {
                    StringBuilder sb = new StringBuilder();
                    // The file index flattens layout and stack. For example, camera index 0,
                    // layout index 2, 2 stacks and s = 1 give NPD_Param1_5_reshape.dat.
                    string stackFilePath = baseWorkFolder + @"\" + contentsOutlineObject.ObjId + string.Format(@"\NPD_Param{0}_{1}_reshape.dat", camIndex + 1, pjLayoutIndex * contentsOutlineObject.PjLayoutInfo.PjLayoutNumS + s);

                    if (File.Exists(stackFilePath)) { File.Delete(stackFilePath); } // if file exists

                    var pjLayout = contentsOutlineObject.PjLayoutInfo.PjLayoutList.FirstOrDefault(item => item.ObjId.Equals(contentsOutlineObject.PjLayoutInfo.PjLayoutList[pjLayoutIndex].ObjId));
                    // The filter entry is looked up per device id. A device with no entry in
                    // PjObjectFilterList makes FirstOrDefault return null, and reading
                    // FilterEnable then throws.
                    if (contentsOutlineObject.CamLayoutInfo.CamLayoutList[camIndex].PjObjectFilterList.FirstOrDefault(item => item.PjObjId.Equals(pjLayout.DevicseID[s])).FilterEnable)
                    {
                        sb.AppendLine(string.Format("-1, -1, -1, -1, -1, -1, -1, -1"));

                            foreach (var p in contentsOutlineObject.CamLayoutInfo.CamLayoutList[camIndex].PjObjectFilterList.FirstOrDefault(item => item.PjObjId.Equals(pjLayout.DevicseID[s])).FilterList)
                            {
                            // One line per filter polygon. It starts with "0, 4," followed by four
                            // corner points truncated to int; for example, corner (10.7, 3.2) is
                            // written as 10, 3.
                            sb.AppendLine(string.Format("0, 4, {0}, {1}, ", (int)p.iIAPoints[0].X, (int)p.iIAPoints[0].Y)
                                + string.Format("{0}, {1}, ", (int)p.iIAPoints[1].X, (int)p.iIAPoints[1].Y)
                                + string.Format("{0}, {1}, ", (int)p.iIAPoints[2].X, (int)p.iIAPoints[2].Y)
                                + string.Format("{0}, {1}", (int)p.iIAPoints[3].X, (int)p.iIAPoints[3].Y));
                            }

                            if (ret == 0)
                        {
                            File.WriteAllText(stackFilePath, sb.ToString());
                        }
                    }
                }
            }

            return ret;
        }

        private int OutputReshapeFile(ContentsOutlineSimObject contentsOutlineObject)
        {
            // Non-simulation counterpart of SimOutputReshapeFile. The camera number in the name is
            // fixed at 1, the file index is the layout entry's index, and the filter comes from
            // the layout entry itself rather than from a camera's per-device filter list.
            int ret = 0;

            for(int pjLayoutshapeIndex = 0; pjLayoutshapeIndex < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; pjLayoutshapeIndex++)
            {
                var pjLayout = contentsOutlineObject.PjLayoutInfo.PjLayoutList[pjLayoutshapeIndex];
                {
                    StringBuilder sb = new StringBuilder();
                    string stackFilePath = baseWorkFolder + @"\" + contentsOutlineObject.ObjId + string.Format(@"\NPD_Param1_{0}_reshape.dat", pjLayoutshapeIndex);
                    if (File.Exists(stackFilePath)) { File.Delete(stackFilePath); } // if file exists

                    if (pjLayout.FilterEnable)
                    {
                        sb.AppendLine(string.Format("-1, -1, -1, -1, -1, -1, -1, -1"));

                        foreach (var p in pjLayout.FilterList)
                        {
                            sb.AppendLine(string.Format("0, 4, {0}, {1}, ", (int)p.iIAPoints[0].X, (int)p.iIAPoints[0].Y)
                                + string.Format("{0}, {1}, ", (int)p.iIAPoints[1].X, (int)p.iIAPoints[1].Y)
                                + string.Format("{0}, {1}, ", (int)p.iIAPoints[2].X, (int)p.iIAPoints[2].Y)
                                + string.Format("{0}, {1}", (int)p.iIAPoints[3].X, (int)p.iIAPoints[3].Y));
                        }

                        if (ret == 0)
                        {
                            File.WriteAllText(stackFilePath, sb.ToString());
                        }
                    }
                }
            }

            return ret;
        }

        private int AllFmpOutputStartDetectGridMode(ContentsOutlineSimObject contentsOutlineObject, Dictionary<string, Dictionary<string, IIAPjCmdValueSet>> oldSettings)
        {
            // Records, for each device, which of geometry, edge blending and masking are currently
            // enabled in its stored adjust data, then switches those modes for grid detection.
            // Only enabled features are recorded, so AllFmpOutputEndDetectGridMode restores
            // exactly those. Only the first entry of each stored list is inspected.
            int ret = 0;
            List<Task> taskList = new List<Task>();

            for (int pjLayoutIndex = 0; pjLayoutIndex < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; pjLayoutIndex++)
            {
                foreach (string pjObjId in contentsOutlineObject.PjLayoutInfo.PjLayoutList[pjLayoutIndex].DevicseID)
                {
                    var pjObj = IIAMasterDataManager.Default.GetObject(pjObjId);

                    Dictionary<string, IIAPjCmdValueSet> settings = new Dictionary<string, IIAPjCmdValueSet>();
                    // The shared outer dictionary is filled here on the calling thread, before any
                    // task starts, and each task writes only its own inner dictionary. A device id
                    // that appears twice across the layout makes Add throw ArgumentException.
                    oldSettings.Add(pjObjId, settings);

                    if (pjObj is FmpOutput)
                    {
                        taskList.Add(Task.Run(() =>
                        {
                            FmpController fmpController = GetFmpControllerByOutput(pjObjId);
                            int pjIndex = GetFmpOutputIndex(pjObjId);
                            FmpOutput fmpOutput = pjObj as FmpOutput;
                            {
                                IIAPjCmdValueSet? value = null;
                                IIAPjCmdValueSet paramter = new IIAPjCmdValueSet();

                                // These braceless ifs chain: the block below runs only when adjust
                                // info 0, warp history 0 and adjust data 0 all exist.
                                if (fmpOutput.FmpAdjustInfoList.Count > 0 && fmpOutput.FmpAdjustInfoList[0] != null)
                                if (fmpOutput.FmpAdjustInfoList[0].WarpHistoryList.Length > 0 && fmpOutput.FmpAdjustInfoList[0].WarpHistoryList[0] != null)
                                if (fmpOutput.FmpAdjustInfoList[0].WarpHistoryList[0].AdjustDataList.Count > 0 && fmpOutput.FmpAdjustInfoList[0].WarpHistoryList[0].AdjustDataList[0] != null)
                                {
                                    var adjustData = fmpOutput.FmpAdjustInfoList[0].WarpHistoryList[0].AdjustDataList[0] as WarpAdjustData;

                                    // For FMP outputs, enabled geometry is recorded with valueIdx
                                    // 2 and the output is switched to mode valueIdx 1.
                                    // AllFmpOutputEndDetectGridMode later sends the recorded set
                                    // back unchanged.
                                    value = new IIAPjCmdValueSet { valueIdx = adjustData.IsGeoEnable == 1 ? 2 : 0, valueName = ""};

                                    if (adjustData.IsGeoEnable == 1)
                                    {
                                        settings.Add("Geo", value.Value);
                                        
                                        paramter.valueIdx = 1;
                                        fmpController.SetGeometoryMode(pjIndex, paramter);
                                    }
                                }

                                if (fmpOutput.FmpAdjustInfoList.Count > 0 && fmpOutput.FmpAdjustInfoList[0] != null)
                                if (fmpOutput.FmpAdjustInfoList[0].EbHistory.AdjustDataList.Count > 0 && fmpOutput.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0] != null)
                                {
                                    var adjustData = fmpOutput.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0] as EdgeBlendingAdjustData;
                                    
                                    // Enabled edge blending is recorded as valueIdx 1 and switched
                                    // to 0; masking below follows the same pattern. The as casts
                                    // yield null if the first entry is a different data type, and
                                    // the property read then throws inside the task.
                                    value = new IIAPjCmdValueSet { valueIdx = adjustData.EbSetting.Enable == true ? 1 : 0, valueName = "" };

                                    if (adjustData.EbSetting.Enable == true)
                                    {
                                        settings.Add("EB", value.Value);
                                                                                
                                        fmpController.SetBlendMode(pjIndex, 0);
                                    }
                                }

                                if (fmpOutput.FmpAdjustInfoList.Count > 0 && fmpOutput.FmpAdjustInfoList[0] != null)
                                if (fmpOutput.FmpAdjustInfoList[0].MaskBmpHistoryList.Length > 0 && fmpOutput.FmpAdjustInfoList[0].MaskBmpHistoryList[0] != null)
                                if (fmpOutput.FmpAdjustInfoList[0].MaskBmpHistoryList[0].AdjustDataList.Count > 0 && fmpOutput.FmpAdjustInfoList[0].MaskBmpHistoryList[0].AdjustDataList[0] != null)
                                {
                                    var adjustData = fmpOutput.FmpAdjustInfoList[0].MaskBmpHistoryList[0].AdjustDataList[0] as MaskAdjustData;

                                    value = new IIAPjCmdValueSet { valueIdx = adjustData.MaskSetting.Enable == true ? 1 : 0, valueName = "" };

                                    if (adjustData.MaskSetting.Enable == true)
                                    {
                                        settings.Add("Masking", value.Value);

                                        fmpController.SetMaskingMode(pjIndex, 0);
                                    }
                                }
                            }
                        }));
                    }
                    else
                    {
                        taskList.Add(Task.Run(() =>
                        {
                            // Projectors use the slots named by GeoSaveInIndex and MaskSaveInIndex
                            // rather than slot 0. When enabled, geometry is set to 1, and blending
                            // and masking are set to 0.
                            ProjectorController pjController = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjObjId);

                            ProjectorObject pj = (ProjectorObject)pjObj;

                            {
                                IIAPjCmdValueSet? value = null;

                                // The guard checks only that the array is non-empty before
                                // indexing with GeoSaveInIndex, so the index must lie within
                                // WarpHistoryList.
                                if (pj.AdjustInfo.WarpHistoryList.Length > 0 && pj.AdjustInfo.WarpHistoryList[pj.AdjustInfo.GeoSaveInIndex] != null)
                                if (pj.AdjustInfo.WarpHistoryList[pj.AdjustInfo.GeoSaveInIndex].AdjustDataList.Count > 0 && pj.AdjustInfo.WarpHistoryList[pj.AdjustInfo.GeoSaveInIndex].AdjustDataList[0] != null)
                                {
                                    var adjustData = pj.AdjustInfo.WarpHistoryList[pj.AdjustInfo.GeoSaveInIndex].AdjustDataList[0] as WarpAdjustData;
                                    value = new IIAPjCmdValueSet { valueIdx = adjustData.IsGeoEnable == 1 ? 1 : 0, valueName = "" };

                                    if (adjustData.IsGeoEnable == 1)
                                    {
                                        settings.Add("Geo", value.Value);
                                        pjController.SetGeometryMode(1);
                                    }
                                }

                                if (pj.AdjustInfo.EbHistory.AdjustDataList.Count > 0 && pj.AdjustInfo.EbHistory.AdjustDataList[0] != null)
                                {
                                    var adjustData = pj.AdjustInfo.EbHistory.AdjustDataList[0] as EdgeBlendingAdjustData;

                                    value = new IIAPjCmdValueSet { valueIdx = adjustData.EbSetting.Enable == true ? 1 : 0, valueName = "" };

                                    if (adjustData.EbSetting.Enable == true)
                                    {
                                        settings.Add("EB", value.Value);

                                        pjController.SetBlendMode(0);
                                    }
                                }

                                if (pj.AdjustInfo.MaskBmpHistoryList.Length > 0 && pj.AdjustInfo.MaskBmpHistoryList[pj.AdjustInfo.MaskSaveInIndex] != null)
                                if (pj.AdjustInfo.MaskBmpHistoryList[pj.AdjustInfo.MaskSaveInIndex].AdjustDataList.Count > 0 && pj.AdjustInfo.MaskBmpHistoryList[pj.AdjustInfo.MaskSaveInIndex].AdjustDataList[0] != null)
                                {
                                    var adjustData = pj.AdjustInfo.MaskBmpHistoryList[pj.AdjustInfo.MaskSaveInIndex].AdjustDataList[0] as MaskAdjustData;

                                    value = new IIAPjCmdValueSet { valueIdx = adjustData.MaskSetting.Enable == true ? 1 : 0, valueName = "" };

                                    if (adjustData.MaskSetting.Enable == true)
                                    {
                                        settings.Add("Masking", value.Value);
                                        pjController.SetMaskingMode(0);
                                    }
                                }
                            }
                        }));
                    }
                }
            }
            Task.WaitAll(taskList.ToArray());
            return ret;
        }

        private int AllFmpOutputEndDetectGridMode(ContentsOutlineSimObject contentsOutlineObject, Dictionary<string, Dictionary<string, IIAPjCmdValueSet>> oldSettings)
        {
            // Undoes AllFmpOutputStartDetectGridMode using the recorded dictionary. Devices
            // without an entry, or with no recorded features, are left as they are.
            int ret = 0;
            List<Task> taskList = new List<Task>();

            for (int re = 0; re < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; re++)
            {                
                foreach(string pjObjId in contentsOutlineObject.PjLayoutInfo.PjLayoutList[re].DevicseID)
                {
                    var pjObj = IIAMasterDataManager.Default.GetObject(pjObjId);

                    if (pjObj is FmpOutput)
                    {
                        taskList.Add(Task.Run(() =>
                        {
                            FmpController fmpController = GetFmpControllerByOutput(pjObjId);
                            int pjIndex = GetFmpOutputIndex(pjObjId);

                            Dictionary<string, IIAPjCmdValueSet> settings = new Dictionary<string, IIAPjCmdValueSet>();
                            if (oldSettings.ContainsKey(pjObjId))
                            {
                                settings = oldSettings[pjObjId];

                                // FMP outputs get back exactly what was recorded: geometry
                                // receives the stored value set, while blending and masking
                                // receive the stored valueIdx, which is 1 for both.
                                if (settings.ContainsKey("Geo"))
                                {
                                    var geoMode = settings["Geo"];
                                    fmpController.SetGeometoryMode(pjIndex, geoMode);
                                }

                                if (settings.ContainsKey("EB"))
                                {
                                    var ebMode = settings["EB"];
                                    fmpController.SetBlendMode(pjIndex, ebMode.valueIdx);
                                }

                                if (settings.ContainsKey("Masking"))
                                {
                                    var maskMode = settings["Masking"];
                                    fmpController.SetMaskingMode(pjIndex, maskMode.valueIdx);
                                }
                            }
                        }));
                    }
                    else
                    {
                        // Projectors are restored on the calling thread, not in a task. They are
                        // given fixed modes (geometry 2, blending 1, masking 1), and the recorded
                        // entries only decide whether each call is made.
                        ProjectorController pjController = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjObjId);

                        Dictionary<string, IIAPjCmdValueSet> settings = new Dictionary<string, IIAPjCmdValueSet>();
                        if (oldSettings.ContainsKey(pjObjId))
                        {
                            settings = oldSettings[pjObjId];

                            if (settings.ContainsKey("Geo"))
                            {
                                var geoMode = settings["Geo"];
                                pjController.SetGeometryMode(2);
                            }

                            if (settings.ContainsKey("EB"))
                            {
                                var ebMode = settings["EB"];
                                pjController.SetBlendMode(1);
                            }

                            if (settings.ContainsKey("Masking"))
                            {
                                var maskMode = settings["Masking"];
                                pjController.SetMaskingMode(1);
                            }
                        }
                    }
                }
            }
            Task.WaitAll(taskList.ToArray());
            return ret;
        }

        public int CancelDetectGridOnsiteWithCamera()
        {
            // Sets the shared flag and asks the shared detect-grid service to stop. It always
            // returns 0 and does not wait for a running detection to end.
            int ret = 0;

            _cancelAction = true;
            _detectGridService.CancelDetectGrid();

            return ret;
        }



        public int ExecuteDetectGridOnsiteWithCamera(string cameraId, int detectGridMode, ContentsOutlineSimObject contentObjec = null, OnRefreshLoadImageCallbackSim callback = null, bool IsFmpAll = false, int SleepTime = 500, int graycodemode = 0)
        {
            // Full simulated detect-grid run for one camera. It finds the area that holds the
            // camera, builds the virtual project, records and switches the device modes, writes
            // reshape files, runs virtual detection into the area folder and writes
            // geocorrect.ini. It returns 0 on success and -1 if the camera is not found, has no
            // bound projectors, detection yields no points, the run is cancelled, or anything
            // throws. Mode restoration, the cancel-flag reset and project release run whether or
            // not the main block failed.
            int ret = -1;
            ContentsOutlineSimObject contentsOutlineObject = null;
            List<string> pjObjIdList = null;
            List<string> camPositionList = null;
            List<string> camIdList = null;
            IIAAutoScreenProject autoScreenProject = null;
            int pjLayoutIndex = 0;

            // old setting for recovery
            Dictionary<string, Dictionary<string, IIAPjCmdValueSet>> oldSettings = null;

            try
            {
                // Simulation is always going to have only 1 area, but just keep it as is for now.
                if (contentObjec == null)
                {
                    // Without an explicit area, the first sim area whose camera list contains the
                    // id wins. Later areas are not searched.
                    foreach (var contentArea in IIAMasterDataManager.Default.ContentAreaSimList(true))
                    {
                        for (int i = 0; i < contentArea.CamLayoutInfo.CamLayoutList.Count; i++)
                        {
                            if (contentArea.CamLayoutInfo.CamLayoutList[i].CameraID == cameraId)
                            {
                                contentsOutlineObject = contentArea;
                                pjObjIdList = contentArea.CamLayoutInfo.CamLayoutList[i].PjObjIdList;
                                pjLayoutIndex = i;
                                break;
                            }
                        }
                        if (contentsOutlineObject != null)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < contentObjec.CamLayoutInfo.CamLayoutList.Count; i++)
                    {
                        if (contentObjec.CamLayoutInfo.CamLayoutList[i].CameraID == cameraId)
                        {
                            contentsOutlineObject = contentObjec;
                            pjObjIdList = contentObjec.CamLayoutInfo.CamLayoutList[i].PjObjIdList;
                            pjLayoutIndex = i;
                            break;
                        }
                    }
                }

                // A camera with an empty PjObjIdList is treated like a missing one, and ret stays
                // -1.
                if (contentsOutlineObject != null && pjObjIdList != null && pjObjIdList.Count > 0)
                {
                    ret = 0;
                }

                if (ret == 0)
                {
                    ret = CreateAutoScreenProject(contentsOutlineObject, out autoScreenProject, cameraId, out camPositionList, IsFmpAll);
                }

                if (ret == 0)
                {
                    // Created only once the project exists. The restore block below is keyed on
                    // this being non-null, so modes are put back only if they might have been
                    // changed.
                    oldSettings = new Dictionary<string, Dictionary<string, IIAPjCmdValueSet>> ();
                    AllFmpOutputStartDetectGridMode(contentsOutlineObject,  oldSettings);

                    // Gives the devices 500 ms to apply the mode changes before the cancel check
                    // and detection begin.
                    Thread.Sleep(500);

                    if (!_cancelAction) //make IIAPython Cancelable
                    {
                        var saveFolder = baseWorkFolder + @"\" + contentsOutlineObject.ObjId;

                        // pjLayoutIndex holds the camera's index in CamLayoutList, which is what
                        // SimOutputReshapeFile expects as its camera index.
                        SimOutputReshapeFile(contentsOutlineObject, pjLayoutIndex);

                        camIdList = IIACommonUtility.GetCameraBindingInfo(cameraId);
                        // The shared service receives the save folder, mode, bound camera ids and
                        // the positions collected by CreateAutoScreenProject, plus the caller's
                        // sleep time and graycode mode.
                        List<IIADetectGridPoint> detectPointList = _detectGridService.DetectGridVirtual(autoScreenProject, saveFolder, detectGridMode, camIdList, camPositionList, callback, SleepTime , graycodemode);

                        // When detection returns no points, the run fails. The saved modes are
                        // restored after the run in every case.
                        if (detectPointList == null || detectPointList.Count <= 0)
                        {
                            if (ret == 0) ret = -1;
                        }

                        // Because debug is off by default for simulation, we need to do this.
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine(string.Format("[GeoCorrectDebug]"));
                        sb.AppendLine(string.Format("bExportAmateras3Script=4"));
                        // The ini file is rewritten on every non-cancelled run, including runs
                        // whose detection found no points.
                        File.WriteAllText(saveFolder + "\\geocorrect.ini", sb.ToString());
                    }
                    else
                    {
                        ret = -1;
                    }
                }
                // Runs only when nothing above threw. If no area was found, the null area makes
                // this call throw, and the catch below leaves ret at -1.
                SetAllFmpTestPatternOff(contentsOutlineObject);
            }
            catch (Exception e)
            {
                ret = -1;
            }
            // A separate try, so a failure during detection still lets the saved modes be
            // restored. A failure here also turns the result into -1.
            try
            {
                if (oldSettings != null)
                {
                    AllFmpOutputEndDetectGridMode(contentsOutlineObject, oldSettings);
                }
            }
            catch (Exception)
            {
                ret = -1;
            }
            // Cleared after every run, so a cancel affects at most the run that reads it.
            // ReleaseIIAAutoScreenProject returns immediately for a null project.
            _cancelAction = false;
            ReleaseIIAAutoScreenProject(autoScreenProject);

            return ret;
        }



        public int ExecuteDetectGridOnsiteWithImage(string cameraId, int DetectGridMode, int pjLayoutIndex)
        {
            // Re-runs one native detect step on images already saved under the area folder for the
            // camera and the given pjLayoutIndex. It returns -1 when the camera is not found or
            // has no bound projectors; otherwise it returns the native result.
            int ret = -1;
            ContentsOutlineSimObject contentsOutlineObject = null;
            List<string> pjObjIdList = new List<string>();
            int camIndex = 0;
            int posIndex = 0;

            foreach (var contentArea in IIAMasterDataManager.Default.ContentAreaSimList(true))
            {
                for (int i = 0; i < contentArea.CamLayoutInfo.CamLayoutList.Count; i++)
                {
                    if (contentArea.CamLayoutInfo.CamLayoutList[i].CameraID == cameraId)
                    {
                        int pjIndex = 0;
                        // Loops as many times as the camera has bound projectors, but reads
                        // PjLayoutList by that same counter. It collects the device ids of the
                        // first N layout entries, where N is that count, and N must not exceed the
                        // layout list length.
                        while (pjIndex < contentArea.CamLayoutInfo.CamLayoutList[i].PjObjIdList.Count)
                        {
                            contentsOutlineObject = contentArea;

                            foreach(var item in contentsOutlineObject.PjLayoutInfo.PjLayoutList.FirstOrDefault(item => item.ObjId.Equals(contentsOutlineObject.PjLayoutInfo.PjLayoutList[pjIndex].ObjId)).DevicseID)
                            {
                                pjObjIdList.Add(item);
                            }

                            pjIndex++;
                        }
                        posIndex = i;
                        break;
                    }
                }

                if (contentsOutlineObject != null)
                {
                    break;
                }
            }

            if (contentsOutlineObject != null && pjObjIdList != null && pjObjIdList.Count > 0)
            {
                ret = 0;
            }

            if (ret == 0)
            {
                var saveFolder = baseWorkFolder + @"\" + contentsOutlineObject.ObjId;

                SimOutputReshapeFile(contentsOutlineObject, posIndex);

                // Camera numbers in file names are one-based. The camera at index 0 gives Cam001
                // and point_1_3.csv when pjLayoutIndex is 3.
                camIndex = posIndex + 1;
                int pjIndex = pjLayoutIndex;

                string pointFilePath = saveFolder + string.Format(@"\point_{0}_{1}.csv", camIndex, pjIndex);

                // Mode 1 runs the three-channel detector on white_diff; mode 2 runs the graycode
                // detector and writes a .json parameter file; any other mode runs DetectGrid with
                // wuxga_diff as the source and white_diff as the extra image.
                if (DetectGridMode == 1)
                {
                    string diffBmpFilePath = saveFolder + string.Format(@"\testK\Cam{0:D3}\white_diff{1}.bmp", camIndex, pjIndex);
                    string npdFilePath = saveFolder + string.Format(@"\NPD_Param{0}_{1}.dat", camIndex, pjIndex);
                    string logFilePath = saveFolder + string.Format(@"\detectgrid3ch_{0}_{1}.log", camIndex, pjIndex);

                    ret = DetectGrid3chColor(diffBmpFilePath, pointFilePath, npdFilePath, logFilePath);
                }
                else if (DetectGridMode == 2)
                {
                    string graycodeFolder = saveFolder + string.Format(@"\testK\Cam{0:D3}\graycode0_{1}.jpg", camIndex, pjIndex);
                    string npdFilePath = saveFolder + string.Format(@"\NPD_Param{0}_{1}.json", camIndex, pjIndex);
                    string logFilePath = saveFolder + string.Format(@"\detectgridGraycode_{0}_{1}.log", camIndex, pjIndex);

                    ret = DetectGridGraycode(graycodeFolder, pointFilePath, npdFilePath, logFilePath);

                }
                else
                {
                    string diffBmpFilePath = saveFolder + string.Format(@"\testK\Cam{0:D3}\white_diff{1}.bmp", camIndex, pjIndex);
                    string npdFilePath = saveFolder + string.Format(@"\NPD_Param{0}_{1}.dat", camIndex, pjIndex);
                    string srcBmpFilePath = saveFolder + string.Format(@"\testK\Cam{0:D3}\wuxga_diff{1}.bmp", camIndex, pjIndex);
                    string logFilePath = saveFolder + string.Format(@"\detectgrid_{0}_{1}.log", camIndex, pjIndex);
                    ret = DetectGrid(srcBmpFilePath, pointFilePath, npdFilePath, diffBmpFilePath, logFilePath);
                }
            }

            return ret;
        }

        public int ExecuteDetectGridOnsiteWithFilter(string cameraId, bool isColorMode, int pjIndex)
        {
            // Writes the layout-based reshape files, then runs native detection for camera number
            // 1 and the given pjIndex. The loop counter s does not enter the paths, so each pass
            // processes the same files, and ret holds the result of the last pass. isColorMode
            // true selects DetectGrid; false selects DetectGrid3chColor.
            int ret = -1;
            ContentsOutlineSimObject contentsOutlineObject = null;
            List<string> camPositionList = null;

            int camIndex = 1;
            foreach (var contentArea in IIAMasterDataManager.Default.ContentAreaSimList(true))
            {
                foreach (var item in contentArea.CamLayoutInfo.CamLayoutList)
                {
                    if (item.CameraID == cameraId)
                    {
                        contentsOutlineObject = contentArea;
                        camPositionList = item.PjObjIdList;
                        break;
                    }
                }

                if (contentsOutlineObject != null)
                {
                    break;
                }
            }
            
            if (contentsOutlineObject != null && camPositionList != null && camPositionList.Count > 0)
            {
                ret = 0;
            }

            if (ret == 0)
            {
                var saveFolder = baseWorkFolder + @"\" + contentsOutlineObject.ObjId;

                OutputReshapeFile(contentsOutlineObject);

                for (int s = 0; s < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; s++)
                {
                    string diffBmpFilePath = saveFolder + string.Format(@"\testK\Cam{0:D3}\white_diff{1}.bmp", camIndex, pjIndex);
                    string pointFilePath = saveFolder + string.Format(@"\point_{0}_{1}.csv", camIndex, pjIndex);
                    string npdFilePath = saveFolder + string.Format(@"\NPD_Param{0}_{1}.dat", camIndex, pjIndex);

                    if (isColorMode)
                    {
                        string srcBmpFilePath = saveFolder + string.Format(@"\testK\Cam{0:D3}\wuxga_diff{1}.bmp", camIndex, pjIndex);
                        string logFilePath = saveFolder + string.Format(@"\detectgrid_{0}_{1}.log", camIndex, pjIndex);
                        ret = DetectGrid(srcBmpFilePath, pointFilePath, npdFilePath, diffBmpFilePath, logFilePath);
                    }
                    else
                    {
                        string logFilePath = saveFolder + string.Format(@"\detectgrid3ch_{0}_{1}.log", camIndex, pjIndex);
                        ret = DetectGrid3chColor(diffBmpFilePath, pointFilePath, npdFilePath, logFilePath);
                    }
                }
            }
            return ret;
        }

        public int SimExecuteCheckPointDataOnsite(ContentsOutlineSimObject contentObject)
        {
            // Runs the native point-data checker on the given area's folder. It returns -1 for a
            // null area; otherwise it returns the checker's result.
            int ret = -1;
            ContentsOutlineSimObject contentsOutlineObject = contentObject;

            if (contentsOutlineObject != null)
            {
                ret = CheckPointData(baseWorkFolder + @"\" + contentsOutlineObject.ObjId);
            }

            return ret;
        }

        public int ExecuteCheckPointDataOnsite(string cameraId)
        {
            // Same check as SimExecuteCheckPointDataOnsite, but the area is found by scanning sim
            // areas for the first one whose camera list contains the id.
            int ret = -1;
            ContentsOutlineSimObject contentsOutlineObject = null;

            foreach (var contentArea in IIAMasterDataManager.Default.ContentAreaSimList(true))
            {
                foreach (var item in contentArea.CamLayoutInfo.CamLayoutList)
                {
                    if (item.CameraID == cameraId)
                    {
                        contentsOutlineObject = contentArea;
                        break;
                    }
                }

                if (contentsOutlineObject != null)
                {
                    break;
                }
            }

            if (contentsOutlineObject != null)
            {
                ret = CheckPointData(baseWorkFolder + @"\" + contentsOutlineObject.ObjId);
            }

            return ret;
        }

        public int ClearBlackLevelHistory(ContentsOutlineSimObject contentArea)
        {

            // Deletes lut_p2c.csv from the area folder if present, then removes every black-level
            // history folder and empties that list. It always returns 0, including when the area
            // has no cameras and the history step returns early.
            int ret = 0;
            // delete history
            var baseDir = string.Format("{0}\\{1}", baseWorkFolder, contentArea.ObjId);
            // delete file
            string lutp2cFile = baseDir + @"\lut_p2c.csv";
            if (File.Exists(lutp2cFile))
            {
                File.Delete(lutp2cFile);
            }

            ClearAutoAdjustHistory(contentArea, AdjustDataTypes.BlackLevelData);

            return ret;
        }

        public int ClearBlackLevelHistory()
        {
            // Walks the sim content area list in two passes, calling the per-area overload for
            // each area in both.
            int ret = 0;
            foreach (var contentAreaObj in IIAMasterDataManager.Default.ContentAreaSimList(true))
            {
                ClearBlackLevelHistory(contentAreaObj);
            }

            foreach (var dsObj in IIAMasterDataManager.Default.ContentAreaSimList(true))
            {
                ClearBlackLevelHistory(dsObj);
            }
            return ret;
        }

        public AutoAdjustHistory GetRecentlyGeoSetting(ContentsOutlineSimObject contentArea)
        {
            // The latest setting is held on the first camera layout entry only. With no cameras,
            // Get returns null and Clear and Save do nothing.
            if (contentArea.CamLayoutInfo.CamLayoutList.Count > 0)
                return contentArea.CamLayoutInfo.CamLayoutList[0].LatestGeoHistory;
            return null;
        }

        public int ClearRecentlyGeoSetting(ContentsOutlineSimObject contentArea)
        {
            int ret = 0;
            if (contentArea.CamLayoutInfo.CamLayoutList.Count > 0)
                contentArea.CamLayoutInfo.CamLayoutList[0].LatestGeoHistory = null;
            return ret;
        }

        public int SaveRecentlyGeoSetting(ContentsOutlineSimObject contentArea, AutoAdjustHistory setting)
        {
            int ret = 0;
            if (contentArea.CamLayoutInfo.CamLayoutList.Count > 0)
                contentArea.CamLayoutInfo.CamLayoutList[0].LatestGeoHistory = setting;
            return ret;
        }

        private int ClearAutoAdjustHistory(ContentsOutlineSimObject contentArea, AdjustDataTypes dataType)
        {
            // Selects the history list and subfolder by data type and returns -1 for unsupported
            // types. It deletes each entry's folder recursively by its Name and then empties the
            // list. With no cameras it returns 0 without touching anything.
            int ret = 0;
            List<AutoAdjustHistory> historys = null;
            string dir = "";
            string baseDir = string.Format("{0}\\{1}", baseWorkFolder, contentArea.ObjId);

            if (contentArea.CamLayoutInfo.CamLayoutList.Count <= 0)
            {
                return ret;
            }

            var camLayout = contentArea.CamLayoutInfo.CamLayoutList[0];
            if (dataType == AdjustDataTypes.MaskAdjustData)
            {
                dir = "masking";
                historys = camLayout.MaskingHistory;
            }
            else if (dataType == AdjustDataTypes.WarpData)
            {
                dir = "geo";
                historys = camLayout.GeoHistory;
            }
            else if (dataType == AdjustDataTypes.BlackLevelData)
            {
                dir = "blacklevel";
                historys = camLayout.BlackLevelHistory;
            }
            else
            {
                return -1;
            }

            // Folders that no longer exist are skipped, so clearing after manual deletion does not
            // throw.
            foreach (var history in historys)
            {
                var dirpath = string.Format("{0}\\{1}\\{2}\\{3}", baseDir, AUTO_ADJUST_HISTORY_FOLDER_NAME, dir, history.Name);
                if (Directory.Exists(dirpath))
                    Directory.Delete(dirpath, true);
            }
            historys.Clear();
            return ret;
        }
        public int SaveAutoAdjustHistory(ContentsOutlineSimObject contentArea, List<AutoAdjustHistory> historys, AdjustDataTypes dataType, AdjustResultTypes adjustResult = AdjustResultTypes.AutoAdjustOK)
        {
            // Adds one history entry and copies the area's current result files into its own
            // folder. Per layout entry i, the copied files are projector_maskNN.png for masks,
            // projector_NN.obj plus projector_NN.png for geometry, and projector_black_NN.png for
            // black level, with NN = i + 1 in two digits. It returns -1 for other data types
            // before touching disk. Missing source files are skipped.
            int ret = 0;
            string dir = "";
            string file = "";
            string type = "";
            if (dataType == AdjustDataTypes.MaskAdjustData)
            {
                dir = "masking";
                file = "projector_mask";
                type = "png";
            }
            else if (dataType == AdjustDataTypes.WarpData)
            {
                dir = "geo";
                file = "projector_";
                type = "obj";
            }
            else if (dataType == AdjustDataTypes.BlackLevelData)
            {
                dir = "blacklevel";
                file = "projector_black_";
                type = "png";
            }
            else
            {
                return -1;
            }
            string baseDir = string.Format("{0}\\{1}", baseWorkFolder, contentArea.ObjId);

            // cal next history name
            int next = 0;
            AutoAdjustHistory history = new AutoAdjustHistory();
            // Naming: an empty list gives "Original". Otherwise the number after "Attempt" in the
            // last name is incremented, so "Attempt3" gives "Attempt4", while "Original" fails to
            // parse and gives "Attempt1".
            if (historys.Count == 0)
            {
                history.Name = "Original";
            }
            else if (historys.Count >= 1)
            {
                if (int.TryParse(historys[historys.Count - 1].Name.Replace("Attempt", ""), out next) == false)
                {
                    next = 1;
                }
                else
                {
                    next++;
                }
                history.Name = "Attempt" + next.ToString();
            }
            // delete oldest attempt
            if (historys.Count >= AUTO_ADJUST_HISTORY_MAX)
            {
                // Index 1 is the oldest attempt, since index 0 holds "Original". The new name was
                // computed before this removal, so numbering keeps rising. For example, Original
                // plus Attempt1 to Attempt9 yields Attempt10, Attempt1 is dropped, and the count
                // stays 10. Directory.Delete throws DirectoryNotFoundException if that folder is
                // already gone.
                var lastHistory = historys[1];
                Directory.Delete(string.Format("{0}\\{1}\\{2}\\{3}", baseDir, AUTO_ADJUST_HISTORY_FOLDER_NAME, dir, lastHistory.Name), true);
                historys.RemoveAt(1);
            }

            // add history
            DateTime nowTime = DateTime.Now;
            string historyName = history.Name;
            string historyFolder = string.Format("{0}\\{1}\\{2}\\{3}", baseDir, AUTO_ADJUST_HISTORY_FOLDER_NAME, dir, historyName);
            Directory.CreateDirectory(historyFolder);
            // One copy per layout entry, numbered from 01 in list order. The restore methods rely
            // on this same numbering to map files back to DevicseID[0] of each entry.
            for (int i = 0; i < contentArea.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                string srcFile = string.Format(@"{0}\{1}{2:D2}.{3}", baseDir, file, i + 1, type);
                string dstFile = string.Format(@"{0}\{1}{2:D2}.{3}", historyFolder, file, i + 1, type);
                if (File.Exists(srcFile))
                {
                    File.Copy(srcFile, dstFile, true);
                }
                if (dataType == AdjustDataTypes.WarpData)
                {
                    srcFile = string.Format(@"{0}\{1}{2:D2}.{3}", baseDir, file, i + 1, "png");
                    dstFile = string.Format(@"{0}\{1}{2:D2}.{3}", historyFolder, file, i + 1, "png");
                    if (File.Exists(srcFile))
                    {
                        File.Copy(srcFile, dstFile, true);
                    }
                }
            }
            // Geometry entries also keep the geoinfo.txt that produced them.
            if (dataType == AdjustDataTypes.WarpData)
            {
                // add geometry information.
                string srcFile = string.Format(@"{0}\geoinfo.txt", baseDir);
                string dstFile = string.Format(@"{0}\geoinfo.txt", historyFolder);
                if (File.Exists(srcFile))
                {
                    File.Copy(srcFile, dstFile, true);
                }
            }

            history.AdjustDataType = AdjustDataTypes.MaskAdjustData;
            // FilePath is set to the folder name. The restore methods build their source path from
            // FilePath, while ClearAutoAdjustHistory uses Name; the two carry the same value.
            history.UpdateTime = nowTime.ToString("yyyy-MM-dd HH:mm");
            history.FilePath = historyName;
            history.AdjustResult = adjustResult;
            historys.Add(history);
            return ret;
        }

        public int ExecuteGeoOnsiteRestore(string cameraId, int historyIndex)
        {
            // Pushes a stored geometry history entry to each layout entry's first device. Each
            // device gets the .obj warp and the .png blend, with geometry mode valueIdx 2 and
            // blending 1, and the .obj is also copied to manual_Geo.obj in the device's sim space.
            // It returns 0 even if some imports fail, and an out-of-range historyIndex or an
            // unknown camera throws before any task starts.
            int ret = 0;
            var contentArea = IIAMasterDataManager.Default.GetSimContentAreasByCameraId(cameraId);
            var camLayout = contentArea.CamLayoutInfo.CamLayoutList[0];
            var baseDir = string.Format("{0}\\{1}", baseWorkFolder, contentArea.ObjId);
            var history = camLayout.GeoHistory[historyIndex];
            var srcDir = string.Format("{0}\\{1}\\{2}\\{3}", baseDir, AUTO_ADJUST_HISTORY_FOLDER_NAME, "geo", history.FilePath);
            List<Task> taskList = new List<Task>();
            for (int i = 0; i < contentArea.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                string fmpOutputId = contentArea.PjLayoutInfo.PjLayoutList[i].DevicseID[0];
                string objFilePath = string.Format(@"{0}\projector_{1:D2}.obj", srcDir, i + 1);
                string pngFilePath = string.Format(@"{0}\projector_{1:D2}.png", srcDir, i + 1);

                // The id and both paths are declared inside the loop, so each task works on its
                // own entry. Tasks run concurrently and are awaited together.
                taskList.Add(Task.Run(() =>
                {
                    FmpController fmpController = GetFmpControllerByOutput(fmpOutputId);
                    int fmpOutputIndex = GetFmpOutputIndex(fmpOutputId);
                    if (fmpController != null)
                    {
                        // Exceptions are swallowed per output, so one failed import neither stops
                        // the other outputs nor changes the return value. Steps after the failing
                        // call are skipped for that output.
                        try
                        {
                            fmpController.ImportObjFile(fmpOutputIndex, objFilePath);
                            {
                                var fmpspace = ProjectManager.GetInstance().GetSimFmpspaceById(fmpOutputId);
                                var savefile = fmpspace + "\\manual_Geo.obj";
                                File.Copy(objFilePath, savefile, true);
                                IIAPjCmdValueSet paramter = new IIAPjCmdValueSet();
                                paramter.valueIdx = 2;
                                fmpController.SetGeometoryMode(fmpOutputIndex, paramter);
                            }
                            fmpController.ImportBlendPngFile(fmpOutputIndex, pngFilePath);
                            fmpController.SetBlendMode(fmpOutputIndex, 1);
                        }
                        catch
                        {
                        }
                    }
                }));
            }
            Task.WaitAll(taskList.ToArray());

            return ret;
        }
        public int ExecuteMaskingOnsiteRestore(string cameraId, int historyIndex)
        {
            // Imports projector_maskNN.png from the chosen masking history folder into each layout
            // entry's first device and turns masking on. Unlike the geometry restore, an exception
            // in any task is not caught and reaches the caller as an AggregateException from
            // WaitAll.
            int ret = 0;
            var contentArea = IIAMasterDataManager.Default.GetSimContentAreasByCameraId(cameraId);
            var camLayout = contentArea.CamLayoutInfo.CamLayoutList[0];
            var baseDir = string.Format("{0}\\{1}", baseWorkFolder, contentArea.ObjId);

            var history = camLayout.MaskingHistory[historyIndex];
            var srcDir = string.Format("{0}\\{1}\\{2}\\{3}", baseDir, AUTO_ADJUST_HISTORY_FOLDER_NAME, "masking", history.FilePath);
            List<Task> taskList = new List<Task>();
            for (int i = 0; i < contentArea.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                string fmpOutputId = contentArea.PjLayoutInfo.PjLayoutList[i].DevicseID[0];
                string pngFilePath = string.Format(@"{0}\projector_mask{1:D2}.png", srcDir, i + 1);

                taskList.Add(Task.Run(() =>
                {
                    FmpController fmpController = GetFmpControllerByOutput(fmpOutputId);
                    int fmpOutputIndex = GetFmpOutputIndex(fmpOutputId);
                    if (fmpController != null)
                    {
                        fmpController.ImportMaskPngFile(fmpOutputIndex, pngFilePath);
                        fmpController.SetMaskingMode(fmpOutputIndex, 1);
                    }
                }));
            }
            Task.WaitAll(taskList.ToArray());

            // The chosen masking entry is stored through the same slot used for the latest
            // geometry setting.
            SaveRecentlyGeoSetting(contentArea, history);
            return ret;
        }

        public int ExecuteMaskingOnsitePrepare(string cameraId, bool geocorrect_fisheye_options)
        {
            // When IsReDetectGridForMask is set, the masking history is cleared and rebuilt.
            // Because the list is then empty, the new entry is named "Original" and captures the
            // current mask files. Either way geoinfo.txt is rewritten. Its -1 result for an
            // unsupported camera grid is not passed on, so this method always returns 0 when it
            // does not throw.
            int ret = 0;
            var contentArea = IIAMasterDataManager.Default.GetSimContentAreasByCameraId(cameraId);
            var camLayout = contentArea.CamLayoutInfo.CamLayoutList[0];
            if (camLayout.IsReDetectGridForMask)
            {
                ClearAutoAdjustHistory(contentArea, AdjustDataTypes.MaskAdjustData);
                SaveAutoAdjustHistory(contentArea, camLayout.MaskingHistory, AdjustDataTypes.MaskAdjustData, AdjustResultTypes.AutoAdjustOK);
                camLayout.IsReDetectGridForMask = false;
            }
            OutputGeoIniFile(contentArea, geocorrect_fisheye_options);

            return ret;
        }

        public int ExecuteMaskingOnsite(string cameraId)
        {
            // Runs native masking in mode 0 on the area folder. Only on success does it save a new
            // masking history entry and load projector_maskNN.png into each layout entry's first
            // device with masking on. A non-zero native result is returned as is, and nothing is
            // imported.
            int ret = -1;
            int mode = 0;
            var contentArea = IIAMasterDataManager.Default.GetSimContentAreasByCameraId(cameraId);
            var camLayout = contentArea.CamLayoutInfo.CamLayoutList[0];

            ret = Masking(baseWorkFolder + @"\" + contentArea.ObjId, mode);
            if (ret == 0)
            {
                SaveAutoAdjustHistory(contentArea, camLayout.MaskingHistory, AdjustDataTypes.MaskAdjustData, AdjustResultTypes.AutoAdjustOK);

                for (int i = 0; i < contentArea.PjLayoutInfo.PjLayoutList.Count; i++)
                {
                    string fmpOutputId = contentArea.PjLayoutInfo.PjLayoutList[i].DevicseID[0];
                    FmpController fmpController = GetFmpControllerByOutput(fmpOutputId);
                    int fmpOutputIndex = GetFmpOutputIndex(fmpOutputId);
                    var fmpOutput = IIAMasterDataManager.Default.GetObject(fmpOutputId) as FmpOutput;
                    if (fmpController != null)
                    {
                        if (fmpOutput.FmpAdjustInfoList.Count > 0)
                        {
                            // The device's stored mask history is replaced by an empty one before
                            // the new mask is imported.
                            fmpOutput.FmpAdjustInfoList[0].MaskHistory = new AdjustHistory();
                        }
                        string maskFilePath = baseWorkFolder + @"\" + contentArea.ObjId + @"\" + string.Format(@"projector_mask{0:D2}.png", i + 1);
                        fmpController.ImportMaskPngFile(fmpOutputIndex, maskFilePath);
                        fmpController.SetMaskingMode(fmpOutputIndex, 1);
                    }
                }
            }

            return ret;
        }

        public int ChangeCursorCoordination(string contentId, int mode)
        {
            // Creates the Cursor subfolder, then calls the native cursor arranger on the area
            // folder with the given mode and 0. It returns -1 if the id does not resolve to an
            // object.
            int ret = -1;
            // A direct cast, so an id that resolves to a different object type throws
            // InvalidCastException instead of returning -1.
            ContentsOutlineSimObject contentObject = (ContentsOutlineSimObject)IIAMasterDataManager.Default.GetObject(contentId);

            var saveFolder = baseWorkFolder;
            if (contentObject != null)
            {
                saveFolder = baseWorkFolder + @"\" + contentObject.ObjId;
                ret = 0;
            }

            if (ret == 0)
            {
                string filePath = saveFolder + @"\Cursor";
                if (!Directory.Exists(filePath))
                {
                    DirectoryInfo di = new DirectoryInfo(filePath);
                    di.Create();
                }

                ret = ArrangeCursor(saveFolder, mode, 0);
            }
            return ret;
        }

        public int CreateFreeLayout(string contentId)
        {
            // Makes sure the area folder exists, then lets the native layout builder write into
            // it. It returns -1 for an unknown id; otherwise it returns the native result.
            int ret = -1;
            ContentsOutlineSimObject contentObject = (ContentsOutlineSimObject)IIAMasterDataManager.Default.GetObject(contentId);

            var saveFolder = baseWorkFolder;
            if (contentObject != null)
            {
                saveFolder = baseWorkFolder + @"\" + contentObject.ObjId;

                if (!Directory.Exists(saveFolder))
                {
                    DirectoryInfo di = new DirectoryInfo(saveFolder);
                    di.Create();
                }
                ret = 0;
            }

            if (ret == 0)
            {
                ret = CreateProjectorLayout(saveFolder);
            }

            return ret;
        }


        public int ExecuteAutoGeoCorrectOnsitePrepare(string contentId)
        {
            // Resolves the area from contentId, so a null result or an area without cameras throws
            // here.
            int ret = 0;
            var contentArea = IIAMasterDataManager.Default.GetObject(contentId) as ContentsOutlineSimObject;
            var camLayout = contentArea.CamLayoutInfo.CamLayoutList[0];
            var baseDir = string.Format("{0}\\{1}", baseWorkFolder, contentArea.ObjId);
            for (int i = 0; i < contentArea.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                string fmpOutputId = contentArea.PjLayoutInfo.PjLayoutList[i].DevicseID[0];
            }
            // When IsReDetectGridForGeo is set, the flag is always reset. The geometry history is
            // rebuilt with a fresh "Original" entry only when BindingStates is 1.
            if (contentArea.CamLayoutInfo.CamLayoutList[0].IsReDetectGridForGeo)
            {
                if (contentArea.BindingStates == 1)
                {
                    ClearAutoAdjustHistory(contentArea, AdjustDataTypes.WarpData);
                    SaveAutoAdjustHistory(contentArea, camLayout.GeoHistory, AdjustDataTypes.WarpData, AdjustResultTypes.AutoAdjustOK);

                }
                contentArea.CamLayoutInfo.CamLayoutList[0].IsReDetectGridForGeo = false;
            }

            return ret;

        }

        public int ExecuteAutoGeoCorrectOnsite(string contentId, bool geocorrect_fisheye_options)
        {
            // Writes geoinfo.txt, then runs native geometry correction and edge blending on the
            // area folder, each step only if the previous one returned 0. On success it loads the
            // resulting projector_NN.obj and .png into every FMP output whose pair of files
            // exists, then records a new geometry history entry and marks it as the latest. The
            // first non-zero step result is returned.
            int ret = -1;
            var baseDir = baseWorkFolder;
            ContentsOutlineSimObject contentObject = (ContentsOutlineSimObject)IIAMasterDataManager.Default.GetObject(contentId);

            if (contentObject != null)
            {
                baseDir = baseDir + @"\" + contentObject.ObjId;
                if (!Directory.Exists(baseDir))
                {
                    DirectoryInfo di = new DirectoryInfo(baseDir);
                    di.Create();
                }
                ret = 0;
            }

            if (ret == 0)
            {
                // An unsupported camera grid (-1 here) stops the chain before any native call.
                ret = OutputGeoIniFile(contentObject, geocorrect_fisheye_options);
            }

            List<Task> taskList = new List<Task>();
            if (ret == 0)
            {
                ret = GeoCorrect(baseDir, 0);
            }

            if (ret == 0)
            {
                ret = EdgeBlending(baseDir, 0);
            }

            if (ret == 0)
            {
                for (int i = 0; i < contentObject.PjLayoutInfo.PjLayoutList.Count; i++)
                {
                    string pjObjId = contentObject.PjLayoutInfo.PjLayoutList[i].DevicseID[0];

                    var output = IIAMasterDataManager.Default.GetObject(pjObjId);

                    if (output is FmpOutput)
                    {
                        string objFilePath = baseDir + @"\projector_" + (i + 1).ToString("00") + @".obj";
                        string pngFilePath = baseDir + @"\projector_" + (i + 1).ToString("00") + @".png";

                        if (File.Exists(objFilePath) && File.Exists(pngFilePath))
                        {
                            // For 3D objects, the stored adjust data is updated before import. The
                            // first WarpData entry in warp history 0 gets IsGeoEnable = 1, or a
                            // new one is added, and blending data is replaced with one enabled
                            // entry. AllFmpOutputStartDetectGridMode reads these entries, so the
                            // next detect-grid run will switch geometry and blending off and then
                            // restore them.
                            if (output.Is3DObject)
                            {
                                var fmpOutput = output as FmpOutput;
                                if (fmpOutput != null)
                                {
                                    if (fmpOutput.FmpAdjustInfoList.Count == 0)
                                    {
                                        var newInfo = new FmpAdjustInformation();
                                        fmpOutput.FmpAdjustInfoList.Add(newInfo);
                                    }
                                    // Indexing WarpHistoryList[0] assumes the array has at least
                                    // one slot. Only a null slot is filled, not an empty array.
                                    if (fmpOutput.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0] == null)
                                    {
                                        fmpOutput.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0] = new AdjustHistory();
                                    }

                                    bool bFind = false;
                                    foreach (var item in fmpOutput.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0].AdjustDataList)
                                    {
                                        if (item.AdjustDataType == AdjustDataTypes.WarpData)
                                        {
                                            bFind = true;
                                            ((WarpAdjustData)item).IsGeoEnable = 1;
                                            break;
                                        }
                                    }
                                    if (bFind == false)
                                    {
                                        WarpAdjustData geoData = new WarpAdjustData();
                                        geoData.AdjustDataType = AdjustDataTypes.WarpData;
                                        geoData.IsGeoEnable = 1;
                                        fmpOutput.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0].AdjustDataList.Add(geoData);
                                    }

                                    var pngData = new EdgeBlendingAdjustData();
                                    pngData.EbSetting.Enable = true;
                                    fmpOutput.FmpAdjustInfoList[0].EbHistory.AdjustDataList.Clear();
                                    fmpOutput.FmpAdjustInfoList[0].EbHistory.AdjustDataList.Add(pngData);
                                }
                            }

                            // Model updates above happen on the calling thread. The device work
                            // runs in concurrent tasks: import the .obj, set geometry valueIdx 2,
                            // save manual_Geo.obj, import the .png, set blending 1, and save
                            // manual_Edgeblending.png. The tasks are awaited together.
                            taskList.Add(Task.Run(() =>
                            {
                                FmpController fmpController = GetFmpControllerByOutput(pjObjId);
                                int fmpOutputIndex = GetFmpOutputIndex(pjObjId);
                                fmpController.ImportObjFile(fmpOutputIndex, objFilePath);
                                IIAPjCmdValueSet paramter = new IIAPjCmdValueSet();
                                paramter.valueIdx = 2;
                                fmpController.SetGeometoryMode(fmpOutputIndex, paramter);
                                var fmpspace = ProjectManager.GetInstance().GetSimFmpspaceById(pjObjId);
                                var savefile = fmpspace + "\\manual_Geo.obj";
                                File.Copy(objFilePath, savefile, true);
                                fmpController.ImportBlendPngFile(fmpOutputIndex, pngFilePath);
                                fmpController.SetBlendMode(fmpOutputIndex, 1);
                                fmpspace = ProjectManager.GetInstance().GetSimFmpspaceById(pjObjId);
                                savefile = fmpspace + "\\manual_Edgeblending.png";
                                File.Copy(pngFilePath, savefile, true);
                            }));
                        }
                    }
                }
                Task.WaitAll(taskList.ToArray());
            }

            if (ret == 0)
            {
                // Saves the new geometry files as the next Attempt entry. Last() is the entry just
                // added, which becomes the latest geometry setting.
                SaveAutoAdjustHistory(contentObject, contentObject.CamLayoutInfo.CamLayoutList[0].GeoHistory, AdjustDataTypes.WarpData, AdjustResultTypes.AutoAdjustOK);
                SaveRecentlyGeoSetting(contentObject, contentObject.CamLayoutInfo.CamLayoutList[0].GeoHistory.Last());
            }
            return ret;
        }

        #endregion
        public void ReleaseIIAAutoScreenProject(IIAAutoScreenProject autoScreenProject)
        {
            // Releases every virtual camera created by CreateAutoScreenProject, walking the same
            // vertical and horizontal grid. Projectors in the layout are not released here.
            if (autoScreenProject == null)
                return;

            for (int v = 0; v < autoScreenProject.CameraLayout.VerNum; v++)
            {
                for (int h = 0; h < autoScreenProject.CameraLayout.HorNum; h++)
                {
                    var camObj = autoScreenProject.CameraLayout.GetCamera(v, h);
                    _camService.ReleaseCamVirtual(camObj.CamVirtual);
                }
            }
        }

        /// <summary>
        /// Queued commands delivered to this controller are ignored.
        /// </summary>
        protected override void ProcessCmdCallback(Queue<Object> cmdQueue)
        {
        }

        /// <summary>
        /// Plain data holder for a free projector layout: a list of items plus max_horizontal,
        /// max_vertical and n_pj totals. Each item carries integer flip, rotation, pj and position
        /// and span fields.
        /// </summary>
        public class CreateFreeLayoutResult
        {
            public List<FreeLayoutItem> items;
            public int max_horizontal;
            public int max_vertical;
            public int n_pj;
            public class FreeLayoutItem
            {
                public int flip;
                public int horizontal;
                public int n_horizontal;
                public int n_vertical;
                public int pj;
                public int rotation;
                public int vertical;

            }
        }
    }
}
