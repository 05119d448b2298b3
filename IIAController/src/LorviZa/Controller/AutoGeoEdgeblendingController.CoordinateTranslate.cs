/*
 * Builds an auto-screen project from a content outline, and maps grid cells and cursor coordinates
 * between the outline's unrotated layout and the layout seen under the chosen orientation:
 * landscape, flipped, or a clockwise or counter-clockwise portrait turn.
 * CreateIIAAutoScreenProjectForAutoGeo keeps a new project in the shared _iiaAutoScreenProject
 * field and fills it in a fixed order: projectors, projection info, cameras and cursors. It uses
 * PositionTranslate to place each device or cursor in its rotated grid cell, and
 * CoordinateTranslate to turn projector-space cursor centres. DePositionTranslate runs the cell
 * mapping backwards. TranslateAndCopyPointCsv uses it to rename point CSV files from rotated
 * indices to unrotated ones while copying them. In portrait modes the rotated grid has its H and V
 * counts swapped, which is why many steps here swap them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LorviZa.Model;
using LorviZa.Service;
using IIAController.Controller;
using static LorviZa.Model.ContentsOutlineObject;
using GarvoLio.Data;

namespace LorviZa.Controller
{
    public partial class AutoGeoEdgeblendingController : BaseController
    {
        /// <summary>
        /// Coordinate selects how cursors are filled later: 0 gives camera-based cursors with raw
        /// centres, and any other value gives projector-based cursors with rotated centres. The
        /// returned object is the same instance now held in _iiaAutoScreenProject, so a later call
        /// replaces it.
        /// </summary>
        public IIAAutoScreenProject CreateIIAAutoScreenProjectForAutoGeo(ContentsOutlineObject contentsOutlineObject, int Coordinate)
        {
            // A fresh project is created on every call, so nothing from an earlier build carries
            // over.
            _iiaAutoScreenProject = new IIAAutoScreenProject();
            _iiaAutoScreenProject.Coordinate = Coordinate;

            // Only the two landscape modes keep the outline's H/V counts; every other mode stores
            // them swapped, because a quarter turn turns columns into rows.
            if (contentsOutlineObject.OrientationModeSelectIndex == Layout_RenderingModeListMode.LandScape
                || contentsOutlineObject.OrientationModeSelectIndex == Layout_RenderingModeListMode.LandScape_Flipped)
            {
                _iiaAutoScreenProject.ProjectorLayout.HorNum = contentsOutlineObject.PjLayoutInfo.PjLayoutNumH;
                _iiaAutoScreenProject.ProjectorLayout.VerNum = contentsOutlineObject.PjLayoutInfo.PjLayoutNumV;
                _iiaAutoScreenProject.ProjectorLayout.StackNum = contentsOutlineObject.PjLayoutInfo.PjLayoutNumS;
                _iiaAutoScreenProject.CameraLayout.HorNum = contentsOutlineObject.CamLayoutInfo.CamLayoutNumH;
                _iiaAutoScreenProject.CameraLayout.VerNum = contentsOutlineObject.CamLayoutInfo.CamLayoutNumV;
                // LayoutType is stored shifted up by one, so LayoutType 0 becomes shape 1.
                _iiaAutoScreenProject.CameraLayout.CameraLayoutShape = contentsOutlineObject.LayoutType + 1;
            }
            else
            {
                _iiaAutoScreenProject.ProjectorLayout.HorNum = contentsOutlineObject.PjLayoutInfo.PjLayoutNumV;
                _iiaAutoScreenProject.ProjectorLayout.VerNum = contentsOutlineObject.PjLayoutInfo.PjLayoutNumH;
                _iiaAutoScreenProject.ProjectorLayout.StackNum = contentsOutlineObject.PjLayoutInfo.PjLayoutNumS;
                _iiaAutoScreenProject.CameraLayout.HorNum = contentsOutlineObject.CamLayoutInfo.CamLayoutNumV;
                _iiaAutoScreenProject.CameraLayout.VerNum = contentsOutlineObject.CamLayoutInfo.CamLayoutNumH;
                _iiaAutoScreenProject.CameraLayout.CameraLayoutShape = contentsOutlineObject.LayoutType + 1;
            }
            int nLayout = 0; // 何行目の投影レイアウトがあるか
            int horNum = contentsOutlineObject.PjLayoutInfo.PjLayoutNumH;
            int verNum = contentsOutlineObject.PjLayoutInfo.PjLayoutNumV;
            int stackNum = contentsOutlineObject.PjLayoutInfo.PjLayoutNumS;
            // Walks the unrotated projector grid row by row, then each stack slot in a cell, and
            // lets PositionTranslate choose the rotated cell.
            for (int i = 0; i < verNum; i++)
            {
                for (int j = 0; j < horNum; j++)
                {
                    // nLayout is the row-major cell index, used both for PjLayoutList and,
                    // multiplied by the stack count, for the flat device index.
                    nLayout = i * horNum + j;

                    for (int s = 0; s < stackNum; s++)
                    {
                        // Flat device index; with 3 columns and 2 stacks, row 1, column 0, slot 1
                        // gives (1*3+0)*2+1 = 7.
                        int nIndex = nLayout * stackNum + s;
                        (int hor, int ver) = PositionTranslate(nIndex, contentsOutlineObject.PjLayoutInfo.PjLayoutNumH, contentsOutlineObject.PjLayoutInfo.PjLayoutNumV, contentsOutlineObject.PjLayoutInfo.PjLayoutNumS, contentsOutlineObject.OrientationModeSelectIndex);

                        // PjLayoutList must hold at least H*V entries in row-major order, and each
                        // entry's DevicseID must hold at least stackNum ids.
                        var pjLayout = contentsOutlineObject.PjLayoutInfo.PjLayoutList.ElementAt(nLayout);

                        var model = (ProjectorObject)MasterDataManager.Default.GetObject(pjLayout.DevicseID[s]);

                        // An id that master data does not resolve to a ProjectorObject leaves that
                        // grid slot unset instead of failing.
                        if (model != null)
                        {
                            var pjController = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, model.ObjId);
                            var projector = new IIAPjObject();
                            projector.PjDevice = pjController.iiaPjDevice;
                            // Row comes first, then column, then stack slot, all in rotated-grid
                            // terms.
                            _iiaAutoScreenProject.ProjectorLayout.SetProjector(ver, hor, s, projector);
                        }
                    }
                }
            }

            RmiaProjectionInfo info = new RmiaProjectionInfo();
            double blendX = 0;
            // With a single column there is no horizontal overlap, so blendX stays 0; otherwise -1
            // marks automatic overlap and any other value is the pixel overlap.
            if (contentsOutlineObject.PjLayoutInfo.PjLayoutNumH > 1)
            {
                blendX = contentsOutlineObject.PjLayoutInfo.BlendingX_Overlap_Auto ? -1 : contentsOutlineObject.PjLayoutInfo.BlendingX_Overlap_Pixel;
            }
            double blendY = 0;
            if (contentsOutlineObject.PjLayoutInfo.PjLayoutNumV > 1)
            {
                blendY = contentsOutlineObject.PjLayoutInfo.BlendingY_Overlap_Auto ? -1 : contentsOutlineObject.PjLayoutInfo.BlendingY_Overlap_Pixel;
            }
            if (contentsOutlineObject.OrientationModeSelectIndex == Layout_RenderingModeListMode.LandScape || contentsOutlineObject.OrientationModeSelectIndex == Layout_RenderingModeListMode.LandScape_Flipped)
            {
                // Landscape keeps overlap as (X, Y); the portrait branch below passes it as (Y, X)
                // to match the swapped grid.
                info.EdgeBlendOverlap = new RmiaSize2D(blendX, blendY);
                info.ScreenType = (RmiaScreenType)(contentsOutlineObject.ScreenType + 1);
            }
            else
            {
                info.EdgeBlendOverlap = new RmiaSize2D(blendY, blendX);
                // ScreenType is shifted by one for the same reason as the layout shape. Horizontal
                // and vertical curves swap when turned, and other screen types pass through
                // unchanged.
                RmiaScreenType screenType = (RmiaScreenType)(contentsOutlineObject.ScreenType + 1);
                if (screenType == RmiaScreenType.RmiaGCScreenType_HorizontalCurve)
                    screenType = RmiaScreenType.RmiaGCScreenType_VerticalCurve;
                else if (screenType == RmiaScreenType.RmiaGCScreenType_VerticalCurve)
                    screenType = RmiaScreenType.RmiaGCScreenType_HorizontalCurve;
                info.ScreenType = screenType;
            }
            // Corner margins below are stored as the settings divided by 100, so a setting of 25
            // becomes 0.25.
            info.MarginEnable = contentsOutlineObject.MarginEnable;

            // マージン詳細設定適用
            if (contentsOutlineObject.MarginSettings.Count == 0) // 外枠のマージンを設定していない場合はデフォルト値を設定
            {
                double defaultMarginSize = 0.0;
                info.MarginLeftTop = new RmiaPosition2D(defaultMarginSize / 100, defaultMarginSize / 100);
                info.MarginRightTop = new RmiaPosition2D(defaultMarginSize / 100, defaultMarginSize / 100);
                info.MarginRightBottom = new RmiaPosition2D(defaultMarginSize / 100, defaultMarginSize / 100);
                info.MarginLeftBottom = new RmiaPosition2D(defaultMarginSize / 100, defaultMarginSize / 100);
            }
            else
            {
                // A non-empty MarginSettings is read at indexes 0 to 3 in the order left-top,
                // right-top, right-bottom, left-bottom, so it needs at least four entries.
                info.MarginLeftTop = new RmiaPosition2D((double)contentsOutlineObject.MarginSettings[0].X / 100, (double)contentsOutlineObject.MarginSettings[0].Y / 100);
                info.MarginRightTop = new RmiaPosition2D((double)contentsOutlineObject.MarginSettings[1].X / 100, (double)contentsOutlineObject.MarginSettings[1].Y / 100);
                info.MarginRightBottom = new RmiaPosition2D((double)contentsOutlineObject.MarginSettings[2].X / 100, (double)contentsOutlineObject.MarginSettings[2].Y / 100);
                info.MarginLeftBottom = new RmiaPosition2D((double)contentsOutlineObject.MarginSettings[3].X / 100, (double)contentsOutlineObject.MarginSettings[3].Y / 100);
            }
            if (contentsOutlineObject.FreeShapeSaveIn > 0) // 自由形状が存在する場合
            {
                info.LayoutType = 1;// 自由形状マージンを適用
            }
            else
            {
                info.LayoutType = 0; // 四角マージンを適用
            }
            // Projection info is attached before cameras are processed; the camera step does not
            // read it.
            _iiaAutoScreenProject.ProjectionInfo = info;

            // Walks the unrotated camera grid row by row; cameras have no stacks, so the stack
            // count passed on is 1.
            for (int i = 0; i < contentsOutlineObject.CamLayoutInfo.CamLayoutNumV; ++i)
            {
                for (int j = 0; j < contentsOutlineObject.CamLayoutInfo.CamLayoutNumH; ++j)
                {
                    int nCamLayout = i * contentsOutlineObject.CamLayoutInfo.CamLayoutNumH + j;
                    (int hor, int ver) = PositionTranslate(nCamLayout, contentsOutlineObject.CamLayoutInfo.CamLayoutNumH, contentsOutlineObject.CamLayoutInfo.CamLayoutNumV, 1, contentsOutlineObject.OrientationModeSelectIndex);

                    // CamLayoutList must be row-major with at least CamLayoutNumH*CamLayoutNumV
                    // entries.
                    var camLayout = contentsOutlineObject.CamLayoutInfo.CamLayoutList.ElementAt(nCamLayout);

                    var model = (CameraObject)MasterDataManager.Default.GetObject(camLayout.CameraID);
                    if (model != null)
                    {
                        int projectorStartIndex = 0;
                        int projectorEndIndex = 0;
                        // LayoutType 2 takes the camera's projector coverage from UiPjObjIdList
                        // and other types take it from PjObjIdList; in both cases only the first
                        // and last ids count.
                        if (contentsOutlineObject.LayoutType == 2)
                        {
                            // FindIndex yields the unrotated cell index of the matching projector
                            // layout, or -1 when the id is missing from PjLayoutList.
                            projectorStartIndex = contentsOutlineObject.PjLayoutInfo.PjLayoutList.FindIndex(pjLayout => camLayout.UiPjObjIdList.ElementAt(0) == pjLayout.ObjId);
                            projectorEndIndex = contentsOutlineObject.PjLayoutInfo.PjLayoutList.FindIndex(pjLayout => camLayout.UiPjObjIdList.ElementAt(camLayout.UiPjObjIdList.Count() - 1) == pjLayout.ObjId);
                        }
                        else
                        {
                            projectorStartIndex = contentsOutlineObject.PjLayoutInfo.PjLayoutList.FindIndex(pjLayout => camLayout.PjObjIdList.ElementAt(0) == pjLayout.ObjId);
                            projectorEndIndex = contentsOutlineObject.PjLayoutInfo.PjLayoutList.FindIndex(pjLayout => camLayout.PjObjIdList.ElementAt(camLayout.PjObjIdList.Count() - 1) == pjLayout.ObjId);
                        }
                        (int lHorStartIdx, int lVerStartIdx) = PositionTranslate(projectorStartIndex * contentsOutlineObject.PjLayoutInfo.PjLayoutNumS, contentsOutlineObject.PjLayoutInfo.PjLayoutNumH, contentsOutlineObject.PjLayoutInfo.PjLayoutNumV, contentsOutlineObject.PjLayoutInfo.PjLayoutNumS, contentsOutlineObject.OrientationModeSelectIndex);
                        (int lHorEndIdx, int lVerEndIdx) = PositionTranslate(projectorEndIndex * contentsOutlineObject.PjLayoutInfo.PjLayoutNumS, contentsOutlineObject.PjLayoutInfo.PjLayoutNumH, contentsOutlineObject.PjLayoutInfo.PjLayoutNumV, contentsOutlineObject.PjLayoutInfo.PjLayoutNumS, contentsOutlineObject.OrientationModeSelectIndex);
                        // The start and end cell indices were multiplied by the stack count above
                        // because PositionTranslate divides by it, which selects slot 0 of that
                        // cell. The range stored here is 1-based, so a landscape span from cell 1
                        // to cell 4 on a 3-wide grid becomes horizontal 2..2 and vertical 1..2.
                        var captureRange = new RmiaCaptureRange();
                        if (contentsOutlineObject.OrientationModeSelectIndex == Layout_RenderingModeListMode.LandScape)
                        {
                            captureRange.lHorStartIdx = lHorStartIdx + 1;
                            captureRange.lHorEndIdx = lHorEndIdx + 1;
                            captureRange.lVerStartIdx = lVerStartIdx + 1;
                            captureRange.lVerEndIdx = lVerEndIdx + 1;
                        }
                        else if (contentsOutlineObject.OrientationModeSelectIndex == Layout_RenderingModeListMode.LandScape_Flipped)
                        {
                            // Flipping reverses both axes, so the rotated position of the last
                            // projector is the smaller one on each axis, and start and end are
                            // swapped on both.
                            captureRange.lHorStartIdx = lHorEndIdx + 1;
                            captureRange.lHorEndIdx = lHorStartIdx + 1;
                            captureRange.lVerStartIdx = lVerEndIdx + 1;
                            captureRange.lVerEndIdx = lVerStartIdx + 1;
                        }
                        else if (contentsOutlineObject.OrientationModeSelectIndex == Layout_RenderingModeListMode.Portrait_Clockwise)
                        {
                            // A clockwise turn reverses only the vertical axis: a larger unrotated
                            // column gives a smaller row. Only the vertical bounds are swapped.
                            captureRange.lHorStartIdx = lHorStartIdx + 1;
                            captureRange.lHorEndIdx = lHorEndIdx + 1;
                            captureRange.lVerStartIdx = lVerEndIdx + 1;
                            captureRange.lVerEndIdx = lVerStartIdx + 1;
                        }
                        else if (contentsOutlineObject.OrientationModeSelectIndex == Layout_RenderingModeListMode.Portrait_CounterClockwise)
                        {
                            // A counter-clockwise turn reverses only the horizontal axis, so only
                            // the horizontal bounds are swapped.
                            captureRange.lHorStartIdx = lHorEndIdx + 1;
                            captureRange.lHorEndIdx = lHorStartIdx + 1;
                            captureRange.lVerStartIdx = lVerStartIdx + 1;
                            captureRange.lVerEndIdx = lVerEndIdx + 1;
                        }
                        var cameraController = (CameraController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, model.ObjId);
                        // The range is handed to the camera controller before the camera object is
                        // built from that controller's devices.
                        cameraController.SetCaptureRange(captureRange);

                        var camera = new IIACamObject();
                        camera.AravisCamDevice = cameraController.iIAAravisCamDevice;
                        camera.NikonCamDevice = cameraController.iIANikonCamDevice;

                        // Camera resolution is taken from the camera's own settings and is not
                        // rotated with the layout.
                        camera.CamResolution = new LorviZa.Model.Resolution
                        {
                            Width = model.SettingInfo.ResolutionWidth,
                            Height = model.SettingInfo.ResolutionHeight
                        };
                        // Cameras are placed in the rotated cell computed from nCamLayout, with
                        // the row given first.
                        _iiaAutoScreenProject.CameraLayout.SetCamera(ver, hor, camera);
                    }
                }
            }
            // The cursor grid gets the same portrait swap as the device grids.
            if (contentsOutlineObject.OrientationModeSelectIndex == Layout_RenderingModeListMode.LandScape || contentsOutlineObject.OrientationModeSelectIndex == Layout_RenderingModeListMode.LandScape_Flipped)
            {
                _iiaAutoScreenProject.CursorLayout.HorNum = contentsOutlineObject.NumH;
                _iiaAutoScreenProject.CursorLayout.VerNum = contentsOutlineObject.NumV;
            }
            else
            {
                _iiaAutoScreenProject.CursorLayout.HorNum = contentsOutlineObject.NumV;
                _iiaAutoScreenProject.CursorLayout.VerNum = contentsOutlineObject.NumH;
            }

            // ContetnsOutlinePointList is read in row-major order over NumH*NumV points, with each
            // point placed in its rotated cell.
            for (int i = 0; i < contentsOutlineObject.NumV; ++i)
            {
                for (int j = 0; j < contentsOutlineObject.NumH; ++j)
                {
                    int nIndex = i * contentsOutlineObject.NumH + j;
                    (int hor, int ver) = PositionTranslate(nIndex, contentsOutlineObject.NumH, contentsOutlineObject.NumV, 1, contentsOutlineObject.OrientationModeSelectIndex);

                    var point = contentsOutlineObject.ContetnsOutlinePointList.ElementAt(nIndex);
                    var dot = new IIACursor();
                    // Camera mode: the point's LayoutNo is taken as a camera cell index, and the
                    // id becomes that cell's row-major index in the rotated camera grid.
                    if (Coordinate == 0)
                    {
                        (int hori, int veri) = PositionTranslate(point.LayoutNo, contentsOutlineObject.CamLayoutInfo.CamLayoutNumH, contentsOutlineObject.CamLayoutInfo.CamLayoutNumV, 1, contentsOutlineObject.OrientationModeSelectIndex);
                        if (contentsOutlineObject.OrientationModeSelectIndex == Layout_RenderingModeListMode.LandScape || contentsOutlineObject.OrientationModeSelectIndex == Layout_RenderingModeListMode.LandScape_Flipped)
                        {
                            // The rotated landscape grid has CamLayoutNumH columns, so that count
                            // is the row stride.
                            dot.PjOrCameraId = veri * contentsOutlineObject.CamLayoutInfo.CamLayoutNumH + hori;
                        }
                        else
                        {
                            // A turned grid has CamLayoutNumV columns, so the row stride becomes
                            // the V count; for example H=3, V=2, veri=2, hori=1 gives 5.
                            dot.PjOrCameraId = veri * contentsOutlineObject.CamLayoutInfo.CamLayoutNumV + hori;
                        }
                        // In camera mode the centre is stored as it is, without
                        // CoordinateTranslate.
                        dot.CursorPos = new RmiaPosition2D(point.ConfigInfo.Center.X, point.ConfigInfo.Center.Y);
                    }
                    else
                    {
                        (int hori, int veri) = PositionTranslate(point.LayoutNo, contentsOutlineObject.PjLayoutInfo.PjLayoutNumH, contentsOutlineObject.PjLayoutInfo.PjLayoutNumV, contentsOutlineObject.PjLayoutInfo.PjLayoutNumS, contentsOutlineObject.OrientationModeSelectIndex);
                        if (contentsOutlineObject.OrientationModeSelectIndex == Layout_RenderingModeListMode.LandScape|| contentsOutlineObject.OrientationModeSelectIndex == Layout_RenderingModeListMode.LandScape_Flipped)
                        {
                            // The id is the flat index of slot 0 in the rotated cell; with 3
                            // columns and 2 stacks, LayoutNo 7 gives cell (0,1) and id 1*3*2+0*2 =
                            // 6.
                            dot.PjOrCameraId = veri * contentsOutlineObject.PjLayoutInfo.PjLayoutNumH * contentsOutlineObject.PjLayoutInfo.PjLayoutNumS + hori * contentsOutlineObject.PjLayoutInfo.PjLayoutNumS;
                        }
                        else
                        {
                            dot.PjOrCameraId = veri * contentsOutlineObject.PjLayoutInfo.PjLayoutNumV * contentsOutlineObject.PjLayoutInfo.PjLayoutNumS + hori * contentsOutlineObject.PjLayoutInfo.PjLayoutNumS;
                        }
                        // The resolution of the first projector of the layout that master data
                        // holds is used to rotate every cursor, so all projectors are taken to
                        // share one resolution.
                        string devicseID = contentsOutlineObject.PjLayoutInfo.PjLayoutList.SelectMany(pjLayout => pjLayout.DevicseID).First(id => MasterDataManager.Default.GetObject(id) is ProjectorObject);
                        var model = (ProjectorObject)MasterDataManager.Default.GetObject(devicseID);
                        // For example, a clockwise turn with 1920x1080 maps centre (100,200) to
                        // (200, 1080-100) = (200,980).
                        var coordinate = CoordinateTranslate(point.ConfigInfo.Center.X, point.ConfigInfo.Center.Y, model.ProjectorInfo.ResolutionWidth, model.ProjectorInfo.ResolutionHeight, contentsOutlineObject.OrientationModeSelectIndex);
                        dot.CursorPos = new RmiaPosition2D(coordinate.cx, coordinate.cy);
                    }
                    // Each cursor is set at its rotated cell, in the same row-then-column order
                    // used for devices.
                    _iiaAutoScreenProject.CursorLayout.SetCursor(ver, hor, dot);
                }
            }

            return _iiaAutoScreenProject;
        }

        /// <summary>
        /// Maps a flat index in the unrotated grid, in row-major order with nStack slots per cell,
        /// to its column and row in the rotated grid. Dividing by nStack first gives the cell, so
        /// all slots of a cell land in the same place, and nStack or nHor of 0 throws. For example,
        /// with nHor=3, nVer=2, nStack=2 and index 7 (cell 3), landscape gives (0,1), flipped gives
        /// (2,0), clockwise gives (1,2) and counter-clockwise gives (0,0). Any other mode returns
        /// (0,0).
        /// </summary>
        public (int hor, int ver) PositionTranslate(int index, int nHor, int nVer, int nStack, Layout_RenderingModeListMode mode)
        {
            int ver = 0;
            int hor = 0;
            if (mode == Layout_RenderingModeListMode.LandScape)
            {
                ver = index / (nStack) / nHor;
                hor = index / nStack % nHor;
            }
            else if (mode == Layout_RenderingModeListMode.LandScape_Flipped)
            {
                ver = nVer - 1 - index / (nStack) / nHor;
                hor = nHor - 1 - index / (nStack) % nHor;
            }
            else if (mode == Layout_RenderingModeListMode.Portrait_Clockwise)
            {
                // After a clockwise turn the grid has nVer columns and nHor rows: the old row
                // becomes the column, and the old column counts down from the bottom row.
                hor = index / (nStack) / nHor;
                ver = nHor - 1 - index / (nStack) % nHor;

            }
            else if (mode == Layout_RenderingModeListMode.Portrait_CounterClockwise)
            {
                // After a counter-clockwise turn the old row counts down from the last column and
                // the old column becomes the row.
                hor = nVer - 1 - index / (nStack) / nHor;
                ver = index / (nStack) % nHor;
            }
            return (hor, ver);
        }
        /// <summary>
        /// Reverses PositionTranslate: it takes a flat index laid out row-major over the rotated
        /// grid and returns the unrotated column and row. In portrait modes the rotated grid has
        /// nVer columns, which is why nVer is the stride. For example, with nHor=3, nVer=2 and
        /// stack 1, clockwise index 5 gives hor = 2-5/2 = 0 and ver = 5%2 = 1. That is the cell
        /// PositionTranslate sends to (1,2), and 2*2+1 = 5. Both landscape branches are identical
        /// to PositionTranslate because each is its own reverse.
        /// </summary>
        public (int hor, int ver) DePositionTranslate(int index, int nHor, int nVer, int nStack, Layout_RenderingModeListMode mode)
        {
            int ver = 0;
            int hor = 0;
            if (mode == Layout_RenderingModeListMode.LandScape)
            {
                ver = index / (nStack) / nHor;
                hor = index / nStack % nHor;
            }
            else if (mode == Layout_RenderingModeListMode.LandScape_Flipped)
            {
                ver = nVer - 1 - index / (nStack) / nHor;
                hor = nHor - 1 - index / (nStack) % nHor;
            }
            else if (mode == Layout_RenderingModeListMode.Portrait_Clockwise)
            {
                // Clockwise reverse: the rotated row index counts back down to the unrotated
                // column, and the rotated column gives the unrotated row.
                hor = nHor - 1 - index / (nStack) / nVer;
                ver = index / (nStack) % nVer;

            }
            else if (mode == Layout_RenderingModeListMode.Portrait_CounterClockwise)
            {
                // Counter-clockwise reverse: the rotated row gives the unrotated column, and the
                // rotated column counts down to the unrotated row.
                hor = index / (nStack) / nVer;
                ver = nVer - 1 - index / (nStack) % nVer;
            }
            return (hor, ver);
        }

        /// <summary>
        /// Moves a point by the orientation within a width x height frame: landscape keeps it,
        /// flipped mirrors both axes, and the portrait modes swap the axes and mirror one of them.
        /// Any other mode returns (0,0).
        /// </summary>
        public (double cx, double cy) CoordinateTranslate(double dx,double dy,double width,double height, Layout_RenderingModeListMode mode)
        {
            double cx = 0;
            double cy = 0;
            if (mode == Layout_RenderingModeListMode.LandScape)
            {
                cx = dx;
                cy = dy;
            }
            else if (mode == Layout_RenderingModeListMode.LandScape_Flipped)
            {
                cx = width-dx;
                cy = height-dy;
            }
            else if (mode == Layout_RenderingModeListMode.Portrait_Clockwise)
            {
                cx = dy;
                cy = height - dx;

            }
            else if (mode == Layout_RenderingModeListMode.Portrait_CounterClockwise)
            {
                cx = width-dy;
                cy = dx;
            }
            return (cx, cy);
        }
        /// <summary>
        /// Each portrait branch here uses the formula CoordinateTranslate uses for the other
        /// portrait mode, so clockwise maps (x,y) to (width-y, x), and the landscape branches match
        /// CoordinateTranslate.
        /// </summary>
        public (double cx, double cy) DeCoordinateTranslate(double dx, double dy, double width, double height, Layout_RenderingModeListMode mode)
        {
            double cx = 0;
            double cy = 0;
            if (mode == Layout_RenderingModeListMode.LandScape)
            {
                cx = dx;
                cy = dy;
            }
            else if (mode == Layout_RenderingModeListMode.LandScape_Flipped)
            {
                cx = width - dx;
                cy = height - dy;
            }
            else if (mode == Layout_RenderingModeListMode.Portrait_Clockwise)
            {
                cx = width - dy;
                cy = dx;

            }
            else if (mode == Layout_RenderingModeListMode.Portrait_CounterClockwise)
            {
                cx = dy;
                cy = height - dx;
            }
            return (cx, cy);
        }

        /// <summary>
        /// tmpディレクトリから保存先ディレクトリに点位置情報を変換と保存
        /// </summary>
        /// <param name="contentArea">contentAreaの中のnumH,numV情報</param>
        /// <param name="srcDir">tmpディレクトリパス</param>
        /// <param name="destDir">保存先ディレクトリ</param>
        public void TranslateAndCopyPointCsv<T>(T contentArea,string srcDir,string destDir)
        {
            CamLayoutInformation camLayoutInformation;
            PjLayoutInformation pjLayoutInformation;
            Layout_RenderingModeListMode layout_RenderingModeListMode;
            // Any T that is not a ContentsOutlineObject is treated as a ContentsOutlineSimObject,
            // and a value of any other type ends in a null dereference.
            if (contentArea is ContentsOutlineObject)
            { 
                var content = contentArea as ContentsOutlineObject;
                camLayoutInformation = content.CamLayoutInfo;
                pjLayoutInformation = content.PjLayoutInfo;
                layout_RenderingModeListMode = content.OrientationModeSelectIndex;
            }
            else
            {
                var content = contentArea as ContentsOutlineSimObject;
                camLayoutInformation = content.CamLayoutInfo;
                pjLayoutInformation = content.PjLayoutInfo;
                // The simulation outline stores its orientation as a number, which is cast to the
                // same enum.
                layout_RenderingModeListMode = (Layout_RenderingModeListMode)content.Sim_orientationModeSelectIndex;
            }
            // CreateDirectory does nothing if destDir already exists, so repeated calls can reuse
            // it.
            Directory.CreateDirectory(destDir);

            DirectoryInfo directoryInfo = new DirectoryInfo(srcDir);
            // Only files directly in srcDir are scanned, and files whose names do not match are
            // left uncopied.
            foreach (FileInfo fileInfo in directoryInfo.GetFiles())
            {
                if (fileInfo.Name.StartsWith("point") && fileInfo.Name.EndsWith(".csv"))
                {
                    // Names must have at least three '_' parts, with numeric last two; for example
                    // "point_a_2_5.csv" gives prefix "point_a", camera 2 and projector 5.
                    string[] fileNames = fileInfo.Name.Split('_');
                    string fileName = "";
                    // Rejoins every part except the last two with '_', so prefixes that contain
                    // underscores survive.
                    for (int i = 0; i <= (fileNames.Count()-3); i++)
                    {
                        if (i != 0)
                        {
                            fileName += "_";
                        }
                        fileName += fileNames[i];
                    }
                    // The camera number in the name is 1-based and the projector number is
                    // 0-based, which is why only the camera is shifted by one below.
                    int cameraIndex = Convert.ToInt32(fileNames[fileNames.Count()-2]);
                    // The projector part is cut at its first '.', dropping the ".csv" extension
                    // before conversion.
                    int projectorIndex = Convert.ToInt32(fileNames[fileNames.Count() - 1].Split('.')[0]);

                    // The camera index is made 0-based before reversal, and cameras have a stack
                    // count of 1.
                    var cameraIdx = DePositionTranslate(cameraIndex - 1, camLayoutInformation.CamLayoutNumH, camLayoutInformation.CamLayoutNumV, 1, layout_RenderingModeListMode);
                    // Projectors are reversed with their stack count, so the cell is found from
                    // the flat device index.
                    var projectorIdx = DePositionTranslate(projectorIndex, pjLayoutInformation.PjLayoutNumH, pjLayoutInformation.PjLayoutNumV, pjLayoutInformation.PjLayoutNumS, layout_RenderingModeListMode);
                    if (layout_RenderingModeListMode == Layout_RenderingModeListMode.LandScape || layout_RenderingModeListMode == Layout_RenderingModeListMode.LandScape_Flipped)
                    {
                        cameraIndex = cameraIdx.ver * camLayoutInformation.CamLayoutNumH + cameraIdx.hor;
                        // Recombines in unrotated row-major order and keeps the stack slot. For
                        // example, flipped with H=3, V=2, S=2: projector 7 reverses to cell (2,0),
                        // and 0*6+2*2+7%2 = 5.
                        projectorIndex = projectorIdx.ver * pjLayoutInformation.PjLayoutNumH * pjLayoutInformation.PjLayoutNumS + projectorIdx.hor * pjLayoutInformation.PjLayoutNumS + (projectorIndex % pjLayoutInformation.PjLayoutNumS);
                    }
                    else
                    {
                        // DePositionTranslate returns the unrotated cell, so the row stride stays
                        // the H count.
                        cameraIndex = cameraIdx.ver * camLayoutInformation.CamLayoutNumH + cameraIdx.hor;
                        // For example, clockwise with a 3x2 camera grid: camera 6 becomes 5, then
                        // reverses to (0,1), giving 1*3+0 = 3, which is written as 4.
                        projectorIndex = projectorIdx.ver * pjLayoutInformation.PjLayoutNumH * pjLayoutInformation.PjLayoutNumS + projectorIdx.hor * pjLayoutInformation.PjLayoutNumS + (projectorIndex % pjLayoutInformation.PjLayoutNumS);
                    }

                    // The camera number goes back to 1-based, and the projector number stays
                    // 0-based as it was read.
                    string fileRename = string.Format("{0}_{1}_{2}.csv", fileName, cameraIndex+1, projectorIndex);
                    // An existing file with the new name in destDir is overwritten, and the source
                    // file in srcDir is kept.
                    fileInfo.CopyTo(Path.Combine(destDir, fileRename), true);
                }
            }
        }
    }
}
