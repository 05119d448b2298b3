/*
 * Turns a contents outline into the layouts used for automatic geometry correction, edge blending
 * and color matching. The two project builders fill projector, camera and cursor grids plus
 * projection info into the controller's _iiaAutoScreenProject field and return that same object,
 * so each call replaces the project built by the previous one. Projector and camera devices are
 * resolved by id through MasterDataManager, and their device handles are taken from the
 * controllers that ProjectManager holds for those ids. The color-matching builder also pushes each
 * camera's capture range to its camera controller and can ask for automatic overlap.
 * CreateIIAProjectorLayout builds only a projector grid and leaves the shared project untouched.
 */
using IIAController.Controller;
using LorviZa.Model;
using LorviZa.Service;
using System.Linq;

namespace LorviZa.Controller
{
    /// <summary>
    /// Controller for auto geometric correction and edge blending
    /// </summary>
    public partial class AutoGeoEdgeblendingController : BaseController
    {
        /// <summary>
        /// Create iia Auto screen project
        /// </summary>
        public IIAAutoScreenProject CreateIIAAutoScreenProject(ContentsOutlineObject contentsOutlineObject)
        {
            // A new project is created on every call and stored in the shared field, so any
            // project built earlier is discarded.
            _iiaAutoScreenProject = new IIAAutoScreenProject();
            _iiaAutoScreenProject.ProjectorLayout.HorNum = contentsOutlineObject.PjLayoutInfo.PjLayoutNumH;
            _iiaAutoScreenProject.ProjectorLayout.VerNum = contentsOutlineObject.PjLayoutInfo.PjLayoutNumV;
            _iiaAutoScreenProject.ProjectorLayout.StackNum = contentsOutlineObject.PjLayoutInfo.PjLayoutNumS;
            _iiaAutoScreenProject.CameraLayout.HorNum = contentsOutlineObject.CamLayoutInfo.CamLayoutNumH;
            _iiaAutoScreenProject.CameraLayout.VerNum = contentsOutlineObject.CamLayoutInfo.CamLayoutNumV;
            // index walks PjLayoutList one entry per grid cell in row-major order, while stkNum
            // picks a device from that cell's DevicseID list; for a 2x1 grid with two stacks, cell
            // (0,0) uses entry 0 for stacks 0 and 1, and cell (0,1) uses entry 1. prjResWidth and
            // prjResHeight keep the resolution of the last projector found and stay 0 if none is
            // found.
            int index = 0;
            int prjResWidth = 0;
            int prjResHeight = 0;
            for (int vNum = 0; vNum < _iiaAutoScreenProject.ProjectorLayout.VerNum; vNum++)
            {
                for (int hNum = 0; hNum < _iiaAutoScreenProject.ProjectorLayout.HorNum; hNum++)
                {
                    for (int stkNum = 0; stkNum < _iiaAutoScreenProject.ProjectorLayout.StackNum; stkNum++)
                    {
                        var pjLayout = contentsOutlineObject.PjLayoutInfo.PjLayoutList.ElementAt(index);
                        // The as cast yields null when the id does not resolve to a
                        // ProjectorObject, and that grid slot is then left unset.
                        var pjDeviceObject = MasterDataManager.Default.GetObject(pjLayout.DevicseID[stkNum]) as ProjectorObject;
                        if (pjDeviceObject != null)
                        {
                            prjResWidth = (int)pjDeviceObject.ProjectorInfo.ResolutionWidth;
                            prjResHeight = (int)pjDeviceObject.ProjectorInfo.ResolutionHeight;
                            var prjController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjDeviceObject.ObjId) as ProjectorController;
                            IIAPjObject iiaPjObject = new IIAPjObject(pjDeviceObject.ObjId);
                            iiaPjObject.PjDevice = prjController.iiaPjDevice;
                            _iiaAutoScreenProject.ProjectorLayout.SetProjector(vNum, hNum, stkNum, iiaPjObject);
                        }
                    }
                    // Advanced per cell rather than per stack, because all stacked devices of a
                    // cell share one PjLayoutList entry.
                    index++;
                }
            }

            var rmiaPjInfo = new RmiaProjectionInfo();
            // BlendingX and BlendingY are percentages of the last found projector's resolution,
            // turned into pixels; with a width of 1920 and BlendingX 15 the horizontal overlap is
            // 1920 * 0.15 = 288. Dividing by 100.0 keeps fractional results.
            rmiaPjInfo.EdgeBlendOverlap = new RmiaSize2D(prjResWidth * (contentsOutlineObject.PjLayoutInfo.BlendingX / 100.0), prjResHeight * (contentsOutlineObject.PjLayoutInfo.BlendingY / 100.0));
            // The cast applies before the addition, so the outline value is turned into
            // RmiaScreenType and then raised by one; outline value 0 becomes enum value 1.
            rmiaPjInfo.ScreenType = (RmiaScreenType)contentsOutlineObject.ScreenType + 1;
            _iiaAutoScreenProject.ProjectionInfo = rmiaPjInfo;

            // The camera grid uses the outline's own counts, and CamLayoutList is read row-major;
            // with CamLayoutNumH 3, row 1 column 2 reads entry 1 * 3 + 2 = 5.
            for (int vNum = 0; vNum < contentsOutlineObject.CamLayoutInfo.CamLayoutNumV; vNum++)
            {
                for (int hNum = 0; hNum < contentsOutlineObject.CamLayoutInfo.CamLayoutNumH; hNum++)
                {
                    int idx = vNum * contentsOutlineObject.CamLayoutInfo.CamLayoutNumH + hNum;
                    var camLayout = contentsOutlineObject.CamLayoutInfo.CamLayoutList.ElementAt(idx);
                    var camDeviceObject = MasterDataManager.Default.GetObject(camLayout.CameraID) as CameraObject;
                    if (camDeviceObject != null)
                    {
                        // Locates, in PjLayoutList, the first and last projector ids the camera
                        // covers; FindIndex returns -1 when an id is not present.
                        int layoutStartIndex = contentsOutlineObject.PjLayoutInfo.PjLayoutList.FindIndex(pjLayout => camLayout.PjObjIdList.ElementAt(0) == pjLayout.ObjId);
                        int layoutEndIndex = contentsOutlineObject.PjLayoutInfo.PjLayoutList.FindIndex(pjLayout => camLayout.PjObjIdList.ElementAt(camLayout.PjObjIdList.Count - 1) == pjLayout.ObjId);

                        RmiaCaptureRange pCaptureRange = new RmiaCaptureRange();
                        // Converts a flat row-major layout index into 1-based column and row
                        // numbers; with HorNum 3, index 4 gives column 4 % 3 + 1 = 2 and row 4 / 3
                        // + 1 = 2.
                        pCaptureRange.lHorStartIdx = layoutStartIndex % _iiaAutoScreenProject.ProjectorLayout.HorNum + 1;
                        pCaptureRange.lHorEndIdx = layoutEndIndex % _iiaAutoScreenProject.ProjectorLayout.HorNum + 1;
                        pCaptureRange.lVerStartIdx = layoutStartIndex / _iiaAutoScreenProject.ProjectorLayout.HorNum + 1;
                        pCaptureRange.lVerEndIdx = layoutEndIndex / _iiaAutoScreenProject.ProjectorLayout.HorNum + 1;

                        var camController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, camDeviceObject.ObjId) as CameraController;
                        // Both the Aravis and the Nikon device handles are copied from the camera
                        // controller, and the resolution comes from the camera's setting info.
                        IIACamObject iiaCamObj = new IIACamObject();
                        iiaCamObj.AravisCamDevice = camController.iIAAravisCamDevice;
                        iiaCamObj.NikonCamDevice = camController.iIANikonCamDevice;
                        iiaCamObj.CamResolution = new Resolution
                        {
                            Width = camDeviceObject.SettingInfo.ResolutionWidth,
                            Height = camDeviceObject.SettingInfo.ResolutionHeight
                        };
                        _iiaAutoScreenProject.CameraLayout.SetCamera(vNum, hNum, iiaCamObj);
                    }
                }
            }

            // LayoutType 1 maps to camera layout shape 2, and any other value maps to shape 1.
            _iiaAutoScreenProject.CameraLayout.CameraLayoutShape = contentsOutlineObject.LayoutType == 1 ? 2 : 1;

            // The cursor grid size comes from the outline's NumH and NumV and does not depend on
            // the projector or camera grids.
            _iiaAutoScreenProject.CursorLayout.HorNum = contentsOutlineObject.NumH;
            _iiaAutoScreenProject.CursorLayout.VerNum = contentsOutlineObject.NumV;

            for (int vNum = 0; vNum < _iiaAutoScreenProject.CursorLayout.VerNum; vNum++)
            {
                for (int hNum = 0; hNum < _iiaAutoScreenProject.CursorLayout.HorNum; hNum++)
                {
                    // ContetnsOutlinePointList holds one point per cursor in row-major order;
                    // ElementAt throws if the list is shorter than NumH * NumV.
                    int idx = vNum * _iiaAutoScreenProject.CursorLayout.HorNum + hNum;
                    var cursor = contentsOutlineObject.ContetnsOutlinePointList.ElementAt(idx);

                    IIACursor iiaCursor = new IIACursor();
                    // Only the center of each outline point is used as the cursor position.
                    iiaCursor.CursorPos = new RmiaPosition2D(cursor.ConfigInfo.Center.X, cursor.ConfigInfo.Center.Y);
                    _iiaAutoScreenProject.CursorLayout.SetCursor(vNum, hNum, iiaCursor);
                }
            }
            return _iiaAutoScreenProject;
        }
        /// <summary>
        /// Create iia auto screen project for color matching
        /// </summary>
        public IIAAutoScreenProject CreateIIAAutoScreenProjectColorMatching(ContentsOutlineObject contentsOutlineObject)
        {
            // Builds the same structure as CreateIIAAutoScreenProject and also overwrites the
            // shared field; the differences are the projector object construction, the overlap
            // rule and the capture range handed to each camera.
            _iiaAutoScreenProject = new IIAAutoScreenProject();
            _iiaAutoScreenProject.ProjectorLayout.HorNum = contentsOutlineObject.PjLayoutInfo.PjLayoutNumH;
            _iiaAutoScreenProject.ProjectorLayout.VerNum = contentsOutlineObject.PjLayoutInfo.PjLayoutNumV;
            _iiaAutoScreenProject.ProjectorLayout.StackNum = contentsOutlineObject.PjLayoutInfo.PjLayoutNumS;
            _iiaAutoScreenProject.CameraLayout.HorNum = contentsOutlineObject.CamLayoutInfo.CamLayoutNumH;
            _iiaAutoScreenProject.CameraLayout.VerNum = contentsOutlineObject.CamLayoutInfo.CamLayoutNumV;
            int index = 0;
            int prjResWidth = 0;
            int prjResHeight = 0;
            for (int vNum = 0; vNum < _iiaAutoScreenProject.ProjectorLayout.VerNum; vNum++)
            {
                for (int hNum = 0; hNum < _iiaAutoScreenProject.ProjectorLayout.HorNum; hNum++)
                {
                    for (int stkNum = 0; stkNum < _iiaAutoScreenProject.ProjectorLayout.StackNum; stkNum++)
                    {
                        var pjLayout = contentsOutlineObject.PjLayoutInfo.PjLayoutList.ElementAt(index);
                        var pjDeviceObject = MasterDataManager.Default.GetObject(pjLayout.DevicseID[stkNum]) as ProjectorObject;
                        if (pjDeviceObject != null)
                        {
                            prjResWidth = (int)pjDeviceObject.ProjectorInfo.ResolutionWidth;
                            prjResHeight = (int)pjDeviceObject.ProjectorInfo.ResolutionHeight;
                            var prjController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjDeviceObject.ObjId) as ProjectorController;
                            // Unlike the first builder, the projector object is created without
                            // the device object id.
                            IIAPjObject iiaPjObject = new IIAPjObject();
                            iiaPjObject.PjDevice = prjController.iiaPjDevice;
                            _iiaAutoScreenProject.ProjectorLayout.SetProjector(vNum, hNum, stkNum, iiaPjObject);
                        }
                    }
                    index++;
                }
            }

            var rmiaPjInfo = new RmiaProjectionInfo();
            // When an axis's auto flag is set, -1.0 is passed for that axis in place of a pixel
            // value. Otherwise BlendingX_Overlap and BlendingY_Overlap, not BlendingX and
            // BlendingY, are applied as percentages; a 1280-wide projector at 10 gives 128.
            var overlapX = contentsOutlineObject.PjLayoutInfo.BlendingX_Overlap_Auto ? -1.0 : prjResWidth * (contentsOutlineObject.PjLayoutInfo.BlendingX_Overlap / 100.0);
            var overlapY = contentsOutlineObject.PjLayoutInfo.BlendingY_Overlap_Auto ? -1.0 : prjResHeight * (contentsOutlineObject.PjLayoutInfo.BlendingY_Overlap / 100.0);
            rmiaPjInfo.EdgeBlendOverlap = new RmiaSize2D(overlapX, overlapY);
            rmiaPjInfo.ScreenType = (RmiaScreenType)contentsOutlineObject.ScreenType + 1;
            _iiaAutoScreenProject.ProjectionInfo = rmiaPjInfo;

            for (int vNum = 0; vNum < contentsOutlineObject.CamLayoutInfo.CamLayoutNumV; vNum++)
            {
                for (int hNum = 0; hNum < contentsOutlineObject.CamLayoutInfo.CamLayoutNumH; hNum++)
                {
                    int idx = vNum * contentsOutlineObject.CamLayoutInfo.CamLayoutNumH + hNum;
                    var camLayout = contentsOutlineObject.CamLayoutInfo.CamLayoutList.ElementAt(idx);
                    var camDeviceObject = MasterDataManager.Default.GetObject(camLayout.CameraID) as CameraObject;
                    if (camDeviceObject != null)
                    {
                        // Same first and last lookups as in the first builder, with -1 when an id
                        // is missing.
                        int layoutStartIndex = contentsOutlineObject.PjLayoutInfo.PjLayoutList.FindIndex(pjLayout => camLayout.PjObjIdList.ElementAt(0) == pjLayout.ObjId);
                        int layoutEndIndex = contentsOutlineObject.PjLayoutInfo.PjLayoutList.FindIndex(pjLayout => camLayout.PjObjIdList.ElementAt(camLayout.PjObjIdList.Count - 1) == pjLayout.ObjId);

                        RmiaCaptureRange pCaptureRange = new RmiaCaptureRange();
                        pCaptureRange.lHorStartIdx = layoutStartIndex % _iiaAutoScreenProject.ProjectorLayout.HorNum + 1;
                        pCaptureRange.lHorEndIdx = layoutEndIndex % _iiaAutoScreenProject.ProjectorLayout.HorNum + 1;
                        pCaptureRange.lVerStartIdx = layoutStartIndex / _iiaAutoScreenProject.ProjectorLayout.HorNum + 1;
                        pCaptureRange.lVerEndIdx = layoutEndIndex / _iiaAutoScreenProject.ProjectorLayout.HorNum + 1;

                        var camController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, camDeviceObject.ObjId) as CameraController;
                        // The capture range, in 1-based projector columns and rows, is given to
                        // the camera controller before its device handles are copied into the
                        // camera object.
                        camController.SetCaptureRange(pCaptureRange);
                        IIACamObject iiaCamObj = new IIACamObject();
                        iiaCamObj.AravisCamDevice = camController.iIAAravisCamDevice;
                        iiaCamObj.NikonCamDevice = camController.iIANikonCamDevice;
                        iiaCamObj.CamResolution = new Resolution
                        {
                            Width = camDeviceObject.SettingInfo.ResolutionWidth,
                            Height = camDeviceObject.SettingInfo.ResolutionHeight
                        };
                        _iiaAutoScreenProject.CameraLayout.SetCamera(vNum, hNum, iiaCamObj);
                    }
                }
            }

            // Same LayoutType-to-shape mapping as in the first builder.
            _iiaAutoScreenProject.CameraLayout.CameraLayoutShape = contentsOutlineObject.LayoutType == 1 ? 2 : 1;

            _iiaAutoScreenProject.CursorLayout.HorNum = contentsOutlineObject.NumH;
            _iiaAutoScreenProject.CursorLayout.VerNum = contentsOutlineObject.NumV;

            for (int vNum = 0; vNum < _iiaAutoScreenProject.CursorLayout.VerNum; vNum++)
            {
                for (int hNum = 0; hNum < _iiaAutoScreenProject.CursorLayout.HorNum; hNum++)
                {
                    // Cursors are read row-major from the outline points, as in the first builder.
                    int idx = vNum * _iiaAutoScreenProject.CursorLayout.HorNum + hNum;
                    var cursor = contentsOutlineObject.ContetnsOutlinePointList.ElementAt(idx);

                    IIACursor iiaCursor = new IIACursor();
                    iiaCursor.CursorPos = new RmiaPosition2D(cursor.ConfigInfo.Center.X, cursor.ConfigInfo.Center.Y);
                    _iiaAutoScreenProject.CursorLayout.SetCursor(vNum, hNum, iiaCursor);
                }
            }
            return _iiaAutoScreenProject;
        }
        /// <summary>
        /// Create iIAProjector Layout
        /// </summary>
        public IIAProjectorLayout CreateIIAProjectorLayout(ContentsOutlineObject contentArea)
        {
            // Builds a standalone projector layout, does not touch _iiaAutoScreenProject, and
            // skips MasterDataManager: each DevicseID entry is used directly as the controller
            // key.
            IIAProjectorLayout pIIAProjectorLayout = new IIAProjectorLayout();

            int stackNum = contentArea.PjLayoutInfo.PjLayoutNumS;
            int horNum = contentArea.PjLayoutInfo.PjLayoutNumH;
            int verNum = contentArea.PjLayoutInfo.PjLayoutNumV;
            pIIAProjectorLayout.StackNum = stackNum;
            pIIAProjectorLayout.HorNum = horNum;
            pIIAProjectorLayout.VerNum = verNum;

            for (int v = 0; v < verNum; v++)
            {
                for (int h = 0; h < horNum; h++)
                {
                    for (int s = 0; s < stackNum; s++)
                    {
                        // The cell entry is found row-major; with horNum 2, row 1 column 0 reads
                        // entry 2. The list indexer throws if PjLayoutList or DevicseID is too
                        // short.
                        var deviceId = contentArea.PjLayoutInfo.PjLayoutList[v * horNum + h].DevicseID[s];
                        // A direct cast is used here, so a controller of another type throws
                        // InvalidCastException, while a null result passes through and leaves that
                        // slot empty.
                        var prjController = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, deviceId);
                        if (prjController != null)
                        {
                            IIAPjObject iiaPjObject = new IIAPjObject();
                            iiaPjObject.PjDevice = prjController.iiaPjDevice;
                            pIIAProjectorLayout.SetProjector(v, h, s, iiaPjObject);

                        }
                    }
                }
            }
            // Slots whose controller was not found stay unset in the returned layout.
            return pIIAProjectorLayout;
        }
    }
}
