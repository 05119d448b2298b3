/*
 * Builds the automatic screen-adjustment project from a contents outline, runs virtual geometric
 * correction, drives projector test renders and writes the geoinfo.txt layout file.
 * CreateAutoScreenProject turns the outline's projector grid, stack depth and camera list into an
 * IIAAutoScreenProject and sets each camera's capture range. ExecuteAutoAdjust or
 * ExecuteAutoAdjustGeo then pass that project to GeoCorrectService.GeoCorrectVirtual.
 * ExecuteAutoAdjust also starts a crosshatch render with warp settings on every projector through
 * the native image-provider handle. The constructor opens that handle and Dispose releases it, so
 * rendering must happen between the two. Cancel shares the _cancelAction flag with a running
 * ExecuteAutoAdjust, and OutputGeoIniFile independently serializes the same layout as text.
 */
using IIAController.Controller;
using LorviZa.Model;
using LorviZa.Service;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;

namespace LorviZa.Controller
{
    public partial class AutoGeoEdgeblendingController : BaseController
    {
        private IIAAutoScreenProject _iiaAutoScreenProject;
        private IIAImageProviderNative _imageProviderNative;
        /// <summary>
        /// Set by Cancel and read before each projector render in ExecuteAutoAdjust, which clears
        /// it when it finishes. A Cancel made while no run is active stays set, so the next run
        /// skips every render and then clears it.
        /// </summary>
        private bool _cancelAction;
        private AutoBlackLevelService autoBlackLevelService;
        private int _tryedCorrectStartIndex;

        /// <summary>
        /// Native entry points use the cdecl convention, which must match the exports. String paths
        /// are marshalled with the default DllImport character set (ANSI).
        /// </summary>
        [DllImport("FMP_GeoCorrect.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int CreateProjectorLayout(string pointFileDir);

        [DllImport("FMP_DetectGrid.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int DetectGrid(string colorPatternPath, string pointCsvPath, string npdPath, string whiteBmpPath, string logPath);

        [DllImport("FMP_DetectGrid.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int DetectGrid3chColor(string whiteBmpPath, string pointCsvPath, string npdPath, string logPath);

        [DllImport("FMP_DetectGrid.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int DetectGridGraycode(string graycodePath, string pointCsvPath, string npdPath, string logPath);

        [DllImport("FMP_ArrangeCursor.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ArrangeCursor(string filePath, int mode, int second);

        [DllImport("FMP_GeoCorrect.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int GeoCorrect(string filePath, int second);

        [DllImport("FMP_EdgeBlending.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int EdgeBlending(string filePath, int second);

        /// <summary>
        /// try_count, second and method are passed to the native side unchanged as plain ints.
        /// </summary>
        [DllImport("FMP_BlackCorrect.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int BlackCorrect(string filePath, int try_count, int second, int method);

        [DllImport("FMP_PointDataChecker.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int CheckPointData(string filePath);

        [DllImport("FMP_Masking.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int Masking(string strDir, int mode);

        /// <summary>
        /// Read again from the ProjectManager singleton on every access, so OutputGeoIniFile always
        /// writes under the workspace that is current at call time.
        /// </summary>
        private string baseWorkFolder => ProjectManager.GetInstance().GetWorkspace();
        /// <summary>
        /// Starts true and becomes false when either ExecuteAutoAdjust or ExecuteAutoAdjustGeo
        /// returns. A failed correction clears it too.
        /// </summary>
        private bool _isFirst = true;

        /// <summary>
        /// Lists of adjustment parameters and projector objects held by the controller, created
        /// empty with the instance.
        /// </summary>
        private List<AutoAdjustParam> m_AutoAdjustParamList = new List<AutoAdjustParam>();
        private List<ProjectorObject> m_ProjectorObjList = new List<ProjectorObject>();

        private DetectGridService _detectGridService = new DetectGridService();

        private GeoCorrectService _geoCorrectService = new GeoCorrectService();

        private PjDeviceControlService _pjService = new PjDeviceControlService();

        private FmpDeviceControlService _fmpService = new FmpDeviceControlService();

        private AutoFocusService _autoFocusService = new AutoFocusService();

        /// <summary>
        /// Returned by InitLibrary in the constructor and passed as the first argument to every
        /// ImageRender call. It stays valid until Dispose hands it to FinishLibrary.
        /// </summary>
        private IntPtr _imageProviderHandle = IntPtr.Zero;

        private AravisCamDeviceControlService _camDeviceControlService = new AravisCamDeviceControlService();

        private AutoColorMatchingService _autoColorMatchingService = new AutoColorMatchingService();

        private AutoColorMatchingService _colorServiceForDetailed = new AutoColorMatchingService();

        private PjVirtualControlService _pjVirtualService = new PjVirtualControlService();
        /// <summary>
        /// Virtual projector and camera control services, created with the controller like the
        /// other service fields.
        /// </summary>
        private CamVirtualControlService _camVirtualService = new CamVirtualControlService();

        /// <summary>
        /// Lookup tables keyed by string, created empty with the controller.
        /// </summary>
        private Dictionary<string, string> _fmpTestPtnMap = new Dictionary<string, string>();
        private Dictionary<string, IIAPjCmdValueSet> _fmpGeoModeMap = new Dictionary<string, IIAPjCmdValueSet>();
        private Dictionary<string, IIAPjCmdValueSet> _fmpBlackLevelMap = new Dictionary<string, IIAPjCmdValueSet>();

        /// <summary>
        /// Opens the native image-provider library once per controller instance. The resulting
        /// handle is the one all later renders use.
        /// </summary>
        public AutoGeoEdgeblendingController()
        {
            _imageProviderNative = new IIAImageProviderNative();
            _imageProviderHandle = _imageProviderNative.InitLibrary();

        }

        /// <summary>
        /// Releases the native handle and then drops the wrapper. After this, any ExecuteAutoAdjust
        /// that reaches a render fails on the null wrapper, so Dispose must run once, after the
        /// last render.
        /// </summary>
        public void Dispose()
        {
            //隱パラの解放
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
        /// Runs virtual geometric correction and, when it yields per-projector results, shows a
        /// crosshatch on every projector with that projector's first warp setting. The two sleeps
        /// block about 1.1 s per projector, so a 2x2 single-stack layout takes about 4.4 s. The
        /// correction's error code is returned whatever the renders did.
        /// </summary>
        public uint ExecuteAutoAdjust(IIAAutoScreenProject iIAAutoScreenProject)
        {
            List<IIADetectGridPoint> grid_pointList = null;

            IIAGeoCorrectResult GeoResult = _geoCorrectService.GeoCorrectVirtual(iIAAutoScreenProject, grid_pointList);

            // When the correction produced no per-projector results, nothing is rendered; only the
            // flags are reset and the error code is returned.
            if(GeoResult.GCResultPjList.Count > 0)
            {
                var hor_num = iIAAutoScreenProject.ProjectorLayout.HorNum;
                var ver_num = iIAAutoScreenProject.ProjectorLayout.VerNum;
                var stack_num = iIAAutoScreenProject.ProjectorLayout.StackNum;
                // Loops run column, then row, then stack. The result index is computed from the
                // position rather than counted, so the loop order does not change which result a
                // projector receives.
                for (int col = 0; col < hor_num; col++)
                {
                    for (int row = 0; row < ver_num; row++)
                    {
                        for (int stack = 0; stack < stack_num; stack++)
                        {
                            // Cancel() stops the renders still to come.
                            if (_cancelAction) continue;
                            // Row-major flattening with the stack innermost, which must match the
                            // order of GCResultPjList. For hor_num=3 and stack_num=2, the
                            // projector at row 1, column 2, stack 1 gets ((3*1+2)*2)+1 = 11.
                            int index = ((hor_num * row + col) * stack_num) + stack;

                            // GetProjector takes row first, then column, then stack; swapping the
                            // first two would address the wrong projector in non-square layouts.
                            IntPtr pjVirtual = iIAAutoScreenProject.ProjectorLayout.GetProjector(row, col, stack).PjVirtual.ImageRender;
                            var deviceInfo = iIAAutoScreenProject.ProjectorLayout.GetProjector(row, col, stack).DeviceInfo;
                            // A zero width in the projector settings falls back to 1920, and a
                            // zero height to 1080. Both values are therefore nonzero, which the
                            // ratio reduction below depends on.
                            var width = iIAAutoScreenProject.ProjectorLayout.GetProjector(row, col, stack).RmiaPjSetting.PjResolution.Width != 0 ? 
                                        (int)iIAAutoScreenProject.ProjectorLayout.GetProjector(row, col, stack).RmiaPjSetting.PjResolution.Width : 1920;
                            var height = iIAAutoScreenProject.ProjectorLayout.GetProjector(row, col, stack).RmiaPjSetting.PjResolution.Height != 0 ?
                                        (int)iIAAutoScreenProject.ProjectorLayout.GetProjector(row, col, stack).RmiaPjSetting.PjResolution.Height : 1080;
                            VideoFormat videoFormat = new VideoFormat();
                            videoFormat.FrameStruct = VideoFrameStruct.FrmSt_Progressive;
                            videoFormat.Resolution.Width = width;
                            videoFormat.Resolution.Height = height;

                            // 縦横比最簡分数化。　　例：1920x1080 = 16:9, 1920:1920 = 1:1, 1200x1080 = 10:9 
                            int mtx = width;
                            int mty = height;
                            int tmp;
                            // Euclid's algorithm leaves the greatest common divisor in mtx. For
                            // 1920x1080 the pairs go (1920,1080), (1080,840), (840,240),
                            // (240,120), (120,0), so mtx=120 and the ratio is 1920/120 : 1080/120
                            // = 16:9.
                            while (mty != 0)
                            {
                                tmp = mtx;
                                mtx = mty;
                                mty = tmp % mty;
                            }
                            videoFormat.AspectRatio.X = width / mtx;
                            videoFormat.AspectRatio.Y = height / mtx;
                            // 30000/1001 gives the NTSC-style rate of about 29.97 frames per
                            // second.
                            videoFormat.FrameRate.Frame = 30000;
                            videoFormat.FrameRate.Scale = 1001;
                            _imageProviderNative.ImageRender_StartRendering(_imageProviderHandle, pjVirtual, ref videoFormat);

                            // Order per projector is start rendering, wait 1 s, switch the source
                            // mode, apply warp settings, wait 100 ms. The waits make the renderer
                            // see each step separately and account for nearly all the run time.
                            Thread.Sleep(1000);

                            // Switches the running render to the crosshatch pattern before the
                            // warp is applied, so the correction is shown on a grid image.
                            _imageProviderNative.ImageRender_SetSourceMode(_imageProviderHandle, pjVirtual, (uint)ImageSigSrcmode.IIA_ISS_CROSSHATCH);

                            // Only the first warp entry of the projector's result is applied.
                            // ElementAt throws ArgumentOutOfRangeException if the result list is
                            // shorter than the layout or the warp list is empty.
                            _imageProviderNative.ImageRender_SetRenderSetting(_imageProviderHandle, pjVirtual,
                                                                              GeoResult.GCResultPjList.ElementAt(index).WarpDataList.ElementAt(0).IRmiaGeoAdjustInfo);

                            Thread.Sleep(100);
                        }
                    }
                }
            }

            // Renders already started are not stopped here or by Cancel; clearing _cancelAction
            // means a cancel affects only the remaining projectors of this run.
            _isFirst = false;
            _cancelAction = false;
            return GeoResult.ErrorCode;

        }

        /// <summary>
        /// Asks a running ExecuteAutoAdjust to skip the projector renders it has not started.
        /// </summary>
        public void Cancel()
        {
            _cancelAction = true;
        }

        /// <summary>
        /// Same correction as ExecuteAutoAdjust without any rendering. It leaves _cancelAction
        /// untouched, so a pending Cancel still applies to the next ExecuteAutoAdjust.
        /// </summary>
        public uint ExecuteAutoAdjustGeo(IIAAutoScreenProject iIAAutoScreenProject)
        {
            List<IIADetectGridPoint> grid_pointList = null;

            IIAGeoCorrectResult GeoResult = _geoCorrectService.GeoCorrectVirtual(iIAAutoScreenProject, grid_pointList);

            _isFirst = false;
            return GeoResult.ErrorCode;
        }

        /// <summary>
        /// 自動調整用パラメーターを作成
        /// </summary>
        /// <param name="contentArea">セットアップ待のプロジェクト情報</param>
        /// <param name="iiaAutoScreenProject">投影・撮影範囲情報</param>
        /// <param name="cameraId">カメラID</param>
        /// <param name="cameraIdPositionList">対象カメラの位置情報（縦,横）のリスト</param>
        /// <returns></returns>
        public int CreateAutoScreenProject(ContentsOutlineObject contentArea, out IIAAutoScreenProject iiaAutoScreenProject, string cameraId, out List<string> cameraIdPositionList)
        {
            // Projector and camera grid sizes default to 1 but are overwritten from the outline
            // right below. errorCode stays 0 until a capture-range call reports a nonzero result.
            int errorCode = 0;
            int pjLayoutHorNum = 1;
            int pjLayoutVerNum = 1;
            int stackNum = 1;
            int camLayoutHorNum = 1;
            int camLayoutVerNum = 1;

            iiaAutoScreenProject = new IIAAutoScreenProject();
            cameraIdPositionList = new List<string>();

            pjLayoutHorNum = contentArea.PjLayoutInfo.PjLayoutNumH;
            pjLayoutVerNum = contentArea.PjLayoutInfo.PjLayoutNumV;
            stackNum = contentArea.PjLayoutInfo.PjLayoutNumS;
            camLayoutHorNum = contentArea.CamLayoutInfo.CamLayoutNumH;
            camLayoutVerNum = contentArea.CamLayoutInfo.CamLayoutNumV;

            // For FMP outlines the camera grid comes from the camera count and orientation, not
            // from the outline's own camera dimensions. Three cameras in horizontal mode give 3x1;
            // in vertical mode they give 1x3.
            if (contentArea.ContentsOutlineTypes == ContentsOutlineTypes.FMP)
            {
                iiaAutoScreenProject.ProjectorLayout.ProjectorType = RmiaProjectorType.RmiaProjectorType_Fmp;
                if (contentArea.IsHorizontalMode == true)
                {
                    camLayoutHorNum = contentArea.CamLayoutInfo.CamLayoutList.Count;
                    camLayoutVerNum = 1;
                }
                else
                {
                    camLayoutHorNum = 1;
                    camLayoutVerNum = contentArea.CamLayoutInfo.CamLayoutList.Count;
                }
            }
            else
            {
                iiaAutoScreenProject.ProjectorLayout.ProjectorType = RmiaProjectorType.RmiaProjectorType_Projector;
            }

            iiaAutoScreenProject.ProjectorLayout.HorNum = pjLayoutHorNum;
            iiaAutoScreenProject.ProjectorLayout.VerNum = pjLayoutVerNum;
            iiaAutoScreenProject.ProjectorLayout.StackNum = stackNum;
            iiaAutoScreenProject.CameraLayout.HorNum = camLayoutHorNum;
            iiaAutoScreenProject.CameraLayout.VerNum = camLayoutVerNum;

            // The camera layout shape is the outline's LayoutType plus one, so an outline value of
            // 0 becomes 1.
            iiaAutoScreenProject.CameraLayout.CameraLayoutShape = contentArea.LayoutType + 1;

            // Sets the layout type from the outline, but the FMP branch inside the loop later
            // forces Free for FMP projectors.
            if (contentArea.PjLayoutInfo.LayoutType == PjLayoutTypes.Free)
            {
                iiaAutoScreenProject.ProjectorLayout.LayoutType = RmiaProjectorLayoutType.RmiaProjectorLayoutType_Free;
            }
            else
            {
                iiaAutoScreenProject.ProjectorLayout.LayoutType = RmiaProjectorLayoutType.RmiaProjectorLayoutType_Aligned;
            }

            int counter = 0;
            // Visits every projector position with the stack innermost. The key is the one-based
            // "row-column" name, such as "1-3" for v=0, h=2. It is compared with each layout
            // entry's name as normalized by GetPjLayoutNameHV, and DevicseID is then indexed by
            // stack.
            for (int v = 0; v < pjLayoutVerNum; v++)
            {
                for (int h = 0; h < pjLayoutHorNum; h++)
                {
                    for (int s = 0; s < stackNum; s++)
                    {
                        string key = (v + 1).ToString() + "-" + (h + 1).ToString();
                        string _pjId = string.Empty;
                        var _pjObj = new IIAPjObject();
                        // FMP path: resolves the output's controller and output index, then builds
                        // a projector device from the output's resolution.
                        if (contentArea.ContentsOutlineTypes == ContentsOutlineTypes.FMP)
                        {
                            _pjId = contentArea.PjLayoutInfo.PjLayoutList.FirstOrDefault(item => IIACommonUtility.GetPjLayoutNameHV(item.ObjName, pjLayoutHorNum, pjLayoutVerNum) == key).DevicseID[s];
                            var iiaProjectorObj = MasterDataManager.Default.GetObject(_pjId);

                            var controller = GetFmpControllerByOutput(_pjId);
                            int output_index = BaseController.GetFmpOutputIndex(_pjId);

                            // If the controller has no FMP device, the projector object is stored
                            // without a PjDevice.
                            IIAFmpDevice fmp_device = controller.GetIIAFmpDevice();
                            if (fmp_device != null)
                            {
                                var fmp_output = iiaProjectorObj as FmpOutput;
                                int width = fmp_output.FmpInfo.ResolutionInfo.Width;
                                int height = fmp_output.FmpInfo.ResolutionInfo.Height;

                                // Only the resolution is taken from the output; the other model
                                // fields are zero. The grid table and warp sizes below are fixed
                                // at 96x54 with a step of 20, which spans 1920x1080 (96*20, 54*20)
                                // whatever the resolution. The movable range is the resolution
                                // plus 400 each way, so 2320x1480 for 1920x1080.
                                RmiaModelInfo pjModelInfo = new RmiaModelInfo()
                                {
                                    szModelCode = "",
                                    FrameResolution = new RmiaSize2D()
                                    {
                                        Width = width,
                                        Height = height
                                    },
                                    BlackLevel = 0,
                                    DisplayDevice = 0,
                                    SpecBlackMode = 0,
                                    SpecVThinning = 0,
                                    IsAvailBlackLevelFreeShape = 0,
                                    IsGCX2 = 0,
                                    Is4KFPGA = 0,
                                    IsNoInverse = 0
                                };

                                // 例）1920x1080
                                RmiaPjSetting pjSetting = new RmiaPjSetting()
                                {
                                    PjResolution = new RmiaSize2D()
                                    {
                                        Width = width,
                                        Height = height
                                    },
                                    SpecBlackLevelFreeShape = new RmiaBlackLevelFreeShape(),
                                    GridTableSize = new RmiaUnitSize()
                                    {
                                        HorSize = 96,
                                        VerSize = 54
                                    },
                                    GridStepSize = new RmiaUnitSize()
                                    {
                                        HorSize = 20,
                                        VerSize = 20
                                    },
                                    WarpInnerSize = new RmiaUnitSize()
                                    {
                                        HorSize = 96,
                                        VerSize = 54
                                    },
                                    WarpViewSize = new RmiaUnitSize()
                                    {
                                        HorSize = 96,
                                        VerSize = 54
                                    },
                                    WarpMovableRange = new RmiaUnitSize()
                                    {
                                        HorSize = width + 400,
                                        VerSize = height + 400
                                    }
                                };
                                // The device wraps the output at output_index in the FMP device's
                                // output list, so that index must be within IFmpOutputList.
                                _pjObj.PjDevice = _fmpService.SetupPjDevice(fmp_device.IFmpOutputList[output_index], pjModelInfo, pjSetting);
                            }


                            // Set on every FMP projector, overriding both the type and the
                            // Aligned/Free choice made from the outline.
                            iiaAutoScreenProject.ProjectorLayout.ProjectorType = RmiaProjectorType.RmiaProjectorType_Fmp;
                            iiaAutoScreenProject.ProjectorLayout.LayoutType = RmiaProjectorLayoutType.RmiaProjectorLayoutType_Free;

                        }
                        else if (contentArea.ContentsOutlineTypes == ContentsOutlineTypes.Projector)
                        {
                            // Projector path: reuses the device already held by that projector's
                            // ProjectorController. It also copies the device's resolution into the
                            // master-data projector object, which OutputGeoIniFile later reads for
                            // its per-projector lines.
                            _pjId = contentArea.PjLayoutInfo.PjLayoutList.FirstOrDefault(item => IIACommonUtility.GetPjLayoutNameHV(item.ObjName, pjLayoutHorNum, pjLayoutVerNum) == key).DevicseID[s];
                            var outline_controller = (ProjectorObject)MasterDataManager.Default.GetObject(_pjId);
                            var controller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, _pjId);
                            _pjObj.PjDevice = controller.iiaPjDevice;

                            var pjDevice = controller.iiaPjDevice;
                            outline_controller.ProjectorInfo.ResolutionWidth = pjDevice.RmiaPjSetting.PjResolution.Width;
                            outline_controller.ProjectorInfo.ResolutionHeight = pjDevice.RmiaPjSetting.PjResolution.Height;
                        }
                        // Every position is filled, including outline types that match neither
                        // branch; those get an IIAPjObject with no device.
                        iiaAutoScreenProject.ProjectorLayout.SetProjector(v, h, s, _pjObj);
                        counter = counter + 1;
                    }
                }
            }

            // Maps the camera arrangement to a layout code: 0 for a single camera, 1 or 2 for
            // LayoutType 0 (horizontal or vertical), 17 or 18 for LayoutType 1 (the same plus 16),
            // and 3 otherwise. OutputGeoIniFile uses the same mapping; here only the value 3
            // changes behaviour.
            int layoutType = 0;

            if (contentArea.CamLayoutInfo.CamLayoutList.Count == 1)
            {
                layoutType = 0;
            }
            else if (contentArea.LayoutType == 0)//個別
            {
                if (contentArea.IsHorizontalMode == true)
                {
                    //個別×横
                    layoutType = 1;
                }
                else
                {
                    //個別×縦
                    layoutType = 2;
                }
            }
            else if (contentArea.LayoutType == 1)
            {

                if (contentArea.IsHorizontalMode == true)
                {
                    //合成×横
                    layoutType = 1;
                }
                else
                {
                    //合成×縦
                    layoutType = 2;
                }
                layoutType += 16; //xxxx_B形
            }
            else
            {
                //グリッド
                layoutType = 3;
            }

            // Camera list entries are read row-major, at v * camLayoutHorNum + h. The list must
            // hold at least HorNum x VerNum entries; for FMP that equals its count by construction
            // above.
            for (int v = 0; v < camLayoutVerNum; v++)
            {
                for (int h = 0; h < camLayoutHorNum; h++)
                {
                    string _cameraId = contentArea.CamLayoutInfo.CamLayoutList[v * camLayoutHorNum + h].CameraID;
                    string key = (v + 1).ToString() + "-" + (h + 1).ToString();
                    // Every grid position occupied by the requested camera ID is reported as a
                    // one-based "row-column" key, so one camera can produce several entries.
                    if (_cameraId.Equals(cameraId))
                    {
                        cameraIdPositionList.Add(key);
                    }

                    RmiaCaptureRange captureRange = new RmiaCaptureRange();

                    CameraController cameraController;
                    IIACamObject _camDevice = new IIACamObject();

                    // FMP cameras capture the whole projector grid, from 1 to H horizontally and 1
                    // to V vertically. Otherwise the range is taken from the bounds of the
                    // camera's bound projectors, using the one-to-one binding list for the grid
                    // layout code 3.
                    if (contentArea.ContentsOutlineTypes == ContentsOutlineTypes.FMP)
                    {
                        var captureRangeHor = 1;
                        var captureRangeVer = 1;
                        captureRange.lHorStartIdx = captureRangeHor;
                        captureRange.lHorEndIdx = contentArea.PjLayoutInfo.PjLayoutNumH;
                        captureRange.lVerStartIdx = captureRangeVer;
                        captureRange.lVerEndIdx = contentArea.PjLayoutInfo.PjLayoutNumV;
                    }
                    else if (layoutType == 3)
                    {
                        var grid_list = IIACommonUtility.GetCameraBindingInfo_1by1(_cameraId);
                        var ret = CalculateGridBounds(grid_list);
                        // Top and Bottom of the computed bounds go into the horizontal indices,
                        // and Begin and End into the vertical ones.
                        captureRange.lHorStartIdx = ret.Top;
                        captureRange.lHorEndIdx = ret.Bottom;
                        captureRange.lVerStartIdx = ret.Begin;
                        captureRange.lVerEndIdx = ret.End;
                    }
                    else
                    {
                        var grid_list = IIACommonUtility.GetCameraBindingInfo(_cameraId);
                        var ret = CalculateGridBounds(grid_list);
                        captureRange.lHorStartIdx = ret.Top;
                        captureRange.lHorEndIdx = ret.Bottom;
                        captureRange.lVerStartIdx = ret.Begin;
                        captureRange.lVerEndIdx = ret.End;
                    }

                    // Each camera is looked up by ID to get its controller, whose Aravis and Nikon
                    // device handles are copied into the camera object placed at this grid
                    // position.
                    cameraController = (CameraController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, _cameraId);
                    // The first failing SetCaptureRange result is kept and returned.
                    int rangeResult = cameraController.SetCaptureRange(captureRange);
                    if (errorCode == 0)
                    {
                        errorCode = rangeResult;
                    }

                    _camDevice = new IIACamObject();
                    _camDevice.AravisCamDevice = cameraController.iIAAravisCamDevice;
                    _camDevice.NikonCamDevice = cameraController.iIANikonCamDevice;
                    iiaAutoScreenProject.CameraLayout.SetCamera(v, h, _camDevice);
                }
            }

            return errorCode;
        }

        /// <summary>
        /// Geo.ini出力
        /// </summary>
        /// <param name="contentsOutlineObject">セットアップ待のプロジェクト情報</param>
        /// <param name="geocorrect_fisheye_options">魚眼補正</param>
        /// <returns>処理結果</returns>
        public int OutputGeoIniFile(ContentsOutlineObject contentsOutlineObject, bool geocorrect_fisheye_options = false)
        {
            int ret = 0;
            StringBuilder sbGeoInfo = new StringBuilder();
            string geoDir = baseWorkFolder + "\\" + contentsOutlineObject.ObjId + @"\" + "geoinfo.txt";
            int pjLayoutHorNum = contentsOutlineObject.PjLayoutInfo.PjLayoutNumH;
            int pjLayoutVerNum = contentsOutlineObject.PjLayoutInfo.PjLayoutNumV;
            int pjLayoutStackNum = contentsOutlineObject.PjLayoutInfo.PjLayoutNumS;
            // Same camera layout code mapping as in CreateAutoScreenProject; the two copies must
            // stay in step for the file and the project to agree.
            int layoutType = 0;

            if (contentsOutlineObject.CamLayoutInfo.CamLayoutList.Count == 1)
            {
                layoutType = 0;
            }
            else if (contentsOutlineObject.LayoutType == 0)//個別
            {
                if (contentsOutlineObject.IsHorizontalMode == true)
                {
                    //個別×横
                    layoutType = 1;
                }
                else
                {
                    //個別×縦
                    layoutType = 2;
                }
            }
            else if (contentsOutlineObject.LayoutType == 1)
            {

                if (contentsOutlineObject.IsHorizontalMode == true)
                {
                    //合成×横
                    layoutType = 1;
                }
                else
                {
                    //合成×縦
                    layoutType = 2;
                }
                layoutType += 16; //xxxx_B形
            }
            else
            {
                //グリッド
                layoutType = 3;
            }

            // Header line: projector columns, rows, stack depth, camera count, layout code, and a
            // constant 1. A 2x1 single-stack wall with two separate horizontal cameras writes "2,
            // 1, 1, 2, 1, 1".
            sbGeoInfo.AppendLine(string.Format("{0}, {1}, {2}, {3}, {4}, 1", pjLayoutHorNum, pjLayoutVerNum, pjLayoutStackNum, contentsOutlineObject.CamLayoutInfo.CamLayoutList.Count, layoutType));

            // Only a Free layout fills the range, treating all projectors as one row, so HorEnd is
            // H*V (4 for 2x2). Other layouts leave the fields as the constructor set them.
            RmiaCaptureRange captureRange = new RmiaCaptureRange();

            if (contentsOutlineObject.PjLayoutInfo.LayoutType == PjLayoutTypes.Free)
            {
                captureRange.lHorStartIdx = 1;
                captureRange.lHorEndIdx = contentsOutlineObject.PjLayoutInfo.PjLayoutNumH * contentsOutlineObject.PjLayoutInfo.PjLayoutNumV;
                captureRange.lVerStartIdx = 1;
                captureRange.lVerEndIdx = 1;
            }

            for (int i = 0; i < contentsOutlineObject.CamLayoutInfo.CamLayoutList.Count; i++)
            {
                // One line per camera, each identical: start 1, the range end computed above, then
                // 1 and 1.
                sbGeoInfo.AppendLine(string.Format("{0}, {1}, {2}, {3},", 1, captureRange.lHorEndIdx, 1, 1));
            }

            int writeNum = 0;
            for (int layout_idx_v = 0; layout_idx_v < pjLayoutVerNum; layout_idx_v++)
            {
                for (int layout_idx_h = 0; layout_idx_h < pjLayoutHorNum; layout_idx_h++)
                {
                    for (int layout_idx_s = 0; layout_idx_s < pjLayoutStackNum; layout_idx_s++)
                    {
                        // Projector entries are read row-major with DevicseID indexed by stack,
                        // matching the loop nesting. Objects that are neither FMP outputs nor
                        // projectors are written with resolution 0x0.
                        var _pjId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[layout_idx_v * pjLayoutHorNum + layout_idx_h].DevicseID[layout_idx_s];
                        int pjResolution_Width = 0, pjResolution_Height = 0;
                        var iiaProjectorObj = MasterDataManager.Default.GetObject(_pjId);
                        if (iiaProjectorObj is FmpOutput)
                        {
                            var fmp_output = MasterDataManager.Default.GetObject(_pjId) as FmpOutput;
                            pjResolution_Width = fmp_output.FmpInfo.ResolutionInfo.Width;
                            pjResolution_Height = fmp_output.FmpInfo.ResolutionInfo.Height;
                        }
                        else if (iiaProjectorObj is ProjectorObject)
                        {
                            var projector_obj = MasterDataManager.Default.GetObject(_pjId) as ProjectorObject;
                            pjResolution_Width = (int)projector_obj.ProjectorInfo.ResolutionWidth;
                            pjResolution_Height = (int)projector_obj.ProjectorInfo.ResolutionHeight;
                        }

                        // Each projector line is width, height, the binding text "11" and four
                        // zeros.
                        var bind = "11";
                        sbGeoInfo.AppendLine(string.Format("{0}, {1}, {2}, {3}, {4}, {5}, {6},",
                            pjResolution_Width, pjResolution_Height, bind, 0, 0, 0, 0));

                        writeNum++;

                    }
                }
            }

            // Separator line written between the projector block and the matching section.
            sbGeoInfo.AppendLine(string.Format("{0}, {1},", 0, 0));

            // Chooses the matching mode from the outline's NumH x NumV: 2x2 gives 0, at least 3x2
            // gives 1, 2x at least 3 gives 2, and at least 3x3 gives 4. Any other shape, such as
            // 1x2 or 2x1, sets ret to -1, which skips every later section and the file write.
            int matchingMode = -1;
            if (contentsOutlineObject.NumH == 2 && contentsOutlineObject.NumV == 2)
            {
                matchingMode = 0;
            }
            else if (contentsOutlineObject.NumH >= 3 && contentsOutlineObject.NumV == 2)
            {
                matchingMode = 1;
            }
            else if (contentsOutlineObject.NumV >= 3 && contentsOutlineObject.NumH == 2)
            {
                matchingMode = 2;
            }
            else if (contentsOutlineObject.NumV >= 3 && contentsOutlineObject.NumH >= 3)
            {
                matchingMode = 4;
            }
            else
            {
                ret = -1;
            }

            if (ret == 0)
            {
                // With the fisheye option the second value is 2 for every mode. Without it the
                // value is 0 for mode 0 and 1 for the other modes.
                if (geocorrect_fisheye_options == true)
                {
                    //前後モードをGTM対応にする
                    if (matchingMode == 0)
                    {
                        sbGeoInfo.AppendLine(string.Format("{0}, {1},", matchingMode, 2));
                    }
                    else
                    {
                        sbGeoInfo.AppendLine(string.Format("{0}, {1},", matchingMode, 2));
                    }
                }
                else
                {
                    if (matchingMode == 0)
                    {
                        sbGeoInfo.AppendLine(string.Format("{0}, {1},", matchingMode, 0));
                    }
                    else
                    {
                        sbGeoInfo.AppendLine(string.Format("{0}, {1},", matchingMode, 1));
                    }
                }

                // Point count followed by the grid dimensions, such as "6, 3, 2" for 3x2.
                sbGeoInfo.AppendLine(string.Format("{0}, {1}, {2}", contentsOutlineObject.NumH * contentsOutlineObject.NumV, contentsOutlineObject.NumH, contentsOutlineObject.NumV));
                // Mode 0 writes the four points in list order 0, 1, 3, 2. With a row-major 2x2
                // list this traces top-left, top-right, bottom-right, bottom-left, and the list
                // must hold at least four points.
                if (matchingMode == 0)
                {
                    ContentsOutlinePoint point = contentsOutlineObject.ContetnsOutlinePointList[0];
                    sbGeoInfo.AppendLine(string.Format("{0}, {1:F1}, {2:F1},", point.LayoutNo, point.ConfigInfo.Center.X, point.ConfigInfo.Center.Y));
                    point = contentsOutlineObject.ContetnsOutlinePointList[1];
                    sbGeoInfo.AppendLine(string.Format("{0}, {1:F1}, {2:F1},", point.LayoutNo, point.ConfigInfo.Center.X, point.ConfigInfo.Center.Y));
                    point = contentsOutlineObject.ContetnsOutlinePointList[3];
                    sbGeoInfo.AppendLine(string.Format("{0}, {1:F1}, {2:F1},", point.LayoutNo, point.ConfigInfo.Center.X, point.ConfigInfo.Center.Y));
                    point = contentsOutlineObject.ContetnsOutlinePointList[2];
                    sbGeoInfo.AppendLine(string.Format("{0}, {1:F1}, {2:F1},", point.LayoutNo, point.ConfigInfo.Center.X, point.ConfigInfo.Center.Y));
                }
                else if (matchingMode == 1 || matchingMode == 4)
                {
                    // Modes 1 and 4 write every point in list order.
                    for (int i = 0; i < contentsOutlineObject.ContetnsOutlinePointList.Count; i++)
                    {
                        ContentsOutlinePoint point = contentsOutlineObject.ContetnsOutlinePointList[i];
                        sbGeoInfo.AppendLine(string.Format("{0}, {1:F1}, {2:F1},", point.LayoutNo, point.ConfigInfo.Center.X, point.ConfigInfo.Center.Y));
                    }
                }
                else if (matchingMode == 2)
                {
                    // Mode 2 reads the row-major list column by column. With NumH=2 and NumV=3 the
                    // indexes written are 0, 2, 4, 1, 3, 5.
                    for(int h = 0; h < contentsOutlineObject.NumH; h++)
                    {
                        for (int v = 0; v < contentsOutlineObject.NumV; v++)
                        {
                            ContentsOutlinePoint point = contentsOutlineObject.ContetnsOutlinePointList[v * contentsOutlineObject.NumH + h];
                            sbGeoInfo.AppendLine(string.Format("{0}, {1:F1}, {2:F1},", point.LayoutNo, point.ConfigInfo.Center.X, point.ConfigInfo.Center.Y));
                        }
                    }
                }
            }

            if(ret == 0)
            {
                // The margin block starts with "4,". When margins are disabled or empty, four zero
                // lines follow. Otherwise there is one line per MarginSettings entry, with each
                // value divided by 100, so 25 becomes 0.250.
                sbGeoInfo.AppendLine("4,");

                if(contentsOutlineObject.MarginEnable == false || contentsOutlineObject.MarginSettings.Count <= 0)
                { 
                    sbGeoInfo.AppendLine("0.0, 0.0, ");
                    sbGeoInfo.AppendLine("0.0, 0.0, ");
                    sbGeoInfo.AppendLine("0.0, 0.0, ");
                    sbGeoInfo.AppendLine("0.0, 0.0, ");
                }
                else
                {
                    foreach (var margin in contentsOutlineObject.MarginSettings)
                    {
                        sbGeoInfo.AppendLine(string.Format("{0:F3}, {1}, ", margin.X/100.0, margin.Y/100.0));
                    }
                }
            }

            if (ret == 0)
            {
                // Replaces any existing geoinfo.txt in full. File.WriteAllText throws
                // DirectoryNotFoundException if the ObjId folder does not exist.
                File.WriteAllText(geoDir, sbGeoInfo.ToString());
            }

            return ret;
        }

        
    }
}
