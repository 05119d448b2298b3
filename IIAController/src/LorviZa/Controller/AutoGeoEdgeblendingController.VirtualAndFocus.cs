/*
 * Builds a virtual IIAAutoScreenProject from a simulation contents outline, filling its projector,
 * camera and cursor grids plus the projection info (blend overlap, screen type, margins, layout
 * type). For portrait modes the horizontal and vertical counts, overlaps and curve directions are
 * swapped, and every grid position goes through PositionTranslate before it is placed. The project
 * is kept in the shared _iiaAutoScreenProject field and returned; the camera virtuals it creates
 * through _camVirtualService must later be handed back with ReleaseIIAAutoScreenProjectVirtual.
 * Other methods re-apply recorded FMP states by content id, check or reset projectors through
 * their ProjectorController, and forward auto-focus and zoom/shift calls to _autoFocusService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using IIAController.Controller;
using GarvoLio.Data;
using IIAService;
using IIAService.Service;
using LorviZa.Model;
using LorviZa.Service;

namespace LorviZa.Controller
{
    public partial class AutoGeoEdgeblendingController : BaseController
    {
        private static string COMMAND_XML_DIR = ".\\CommandXML";
        private static int AUTO_ADJUST_HISTORY_MAX = 10;
        /// <summary>
        /// Folder name used by RecoveryFmpBlackPng as the middle part of the history path, spelled
        /// exactly as the folders on disk must be named.
        /// </summary>
        private static string AUTO_ADJUST_HISTORY_FOLDER_NAME = "AutoAdustHistory";

        /// <summary>
        /// 下位Libスクリーン情報作成
        /// </summary>
        /// <param name="contentsOutlineObject">Contentsデータ</param>
        /// <returns></returns>
        public IIAAutoScreenProject CreateIIAAutoScreenProjectVirtual(ContentsOutlineSimObject contentsOutlineObject)
        {
            // バーチャルのIIAAutoScreenProjectオブジェクトを作成
            _iiaAutoScreenProject = new IIAAutoScreenProject();

            _iiaAutoScreenProject.Coordinate = 1;

            // レイアウト集約 -----------------------------------------
            ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode renderMode = contentsOutlineObject.Sim_orientationModeSelectIndex;

            // Landscape and flipped landscape copy the outline's counts as they are; both portrait
            // modes take the else branch and swap horizontal and vertical.
            if (renderMode == ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode.LandScape || renderMode == ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode.LandScape_Flipped)
            {
                // ProjectorLayoutの横と縦の基本ラインの指定
                _iiaAutoScreenProject.ProjectorLayout.HorNum = contentsOutlineObject.PjLayoutInfo.PjLayoutNumH;
                _iiaAutoScreenProject.ProjectorLayout.VerNum = contentsOutlineObject.PjLayoutInfo.PjLayoutNumV;
                _iiaAutoScreenProject.ProjectorLayout.StackNum = contentsOutlineObject.PjLayoutInfo.PjLayoutNumS;

                // CameraLayoutの横と縦の基本ラインの指定
                _iiaAutoScreenProject.CameraLayout.HorNum = contentsOutlineObject.CamLayoutInfo.CamLayoutNumH;
                _iiaAutoScreenProject.CameraLayout.VerNum = contentsOutlineObject.CamLayoutInfo.CamLayoutNumV;
                // The shape value is the outline's LayoutType shifted up by one, so LayoutType 0
                // gives shape 1 and LayoutType 2 gives shape 3.
                _iiaAutoScreenProject.CameraLayout.CameraLayoutShape = contentsOutlineObject.LayoutType + 1;
            }
            else
            {
                // Portrait swap, e.g. a 3-wide, 2-high outline gives HorNum 2 and VerNum 3, while
                // the stack count stays the same.
                _iiaAutoScreenProject.ProjectorLayout.HorNum = contentsOutlineObject.PjLayoutInfo.PjLayoutNumV;
                _iiaAutoScreenProject.ProjectorLayout.VerNum = contentsOutlineObject.PjLayoutInfo.PjLayoutNumH;
                _iiaAutoScreenProject.ProjectorLayout.StackNum = contentsOutlineObject.PjLayoutInfo.PjLayoutNumS;

                // CameraLayoutの横と縦の基本ラインの指定
                _iiaAutoScreenProject.CameraLayout.HorNum = contentsOutlineObject.CamLayoutInfo.CamLayoutNumV;
                _iiaAutoScreenProject.CameraLayout.VerNum = contentsOutlineObject.CamLayoutInfo.CamLayoutNumH;
                _iiaAutoScreenProject.CameraLayout.CameraLayoutShape = contentsOutlineObject.LayoutType + 1;
            }
            // プロジェクタレイアウトを走査
            int pjIndex = 0;
            int camIdex = 0;
            // The loops run over the untranslated outline counts in left-to-right, top-to-bottom
            // order; only the target slot is translated for the render mode.
            int horizontalNum = contentsOutlineObject.PjLayoutInfo.PjLayoutNumH;
            int verticalNum = contentsOutlineObject.PjLayoutInfo.PjLayoutNumV;
            int stackNum = contentsOutlineObject.PjLayoutInfo.PjLayoutNumS;

            for (int verticalNo = 0; verticalNo < verticalNum; verticalNo++)
            {
                for (int horizontalNo = 0; horizontalNo < horizontalNum; horizontalNo++)
                {
                    // pjIndex is the row-major layout entry and camIdex the device number counting
                    // every stacked unit. Example: with H=3 and S=2, row 1 and column 2 give
                    // pjIndex 5, and stackNo 1 gives 5*2+1 = 11.
                    pjIndex = verticalNo * horizontalNum + horizontalNo;

                    for (int stackNo = 0; stackNo < stackNum; stackNo++)
                    {
                        camIdex = pjIndex * stackNum + stackNo;

                        // 位置情報(ユーザIDキー)を変換
                        var coordinate = PositionTranslate(camIdex,
                            contentsOutlineObject.PjLayoutInfo.PjLayoutNumH,
                            contentsOutlineObject.PjLayoutInfo.PjLayoutNumV,
                            contentsOutlineObject.PjLayoutInfo.PjLayoutNumS,
                            (ContentsOutlineObject.Layout_RenderingModeListMode)renderMode);

                        // Layout情報から対象のプロジェクタオブジェクトを取
                        var pjLayout = contentsOutlineObject.PjLayoutInfo.PjLayoutList.ElementAt(pjIndex);
                        // DevicseID is indexed by stackNo, so each layout entry needs at least
                        // PjLayoutNumS ids, and PjLayoutList needs at least H*V entries or
                        // ElementAt throws.
                        ProjectorObject projectorObject = (ProjectorObject)MasterDataManager.Default.GetObject(pjLayout.DevicseID[stackNo]);

                        // When master data has no object for the id, the cast gives null and this
                        // slot of the projector layout is left unset.
                        if (projectorObject != null)
                        {
                            // デバイスの解像度を取得
                            int width = (int)projectorObject.ProjectorInfo.ResolutionWidth;
                            int height = (int)projectorObject.ProjectorInfo.ResolutionHeight;

                            // プロジェクトコントローラからバーチャルデバイスを取得
                            var projectorController =
                                (ProjectorController)Controller.ProjectManager.GetInstance().GetController(
                                    ProjectManager.ControllerType.ProjectorController, projectorObject.ObjId);

                            // バーチャルプロジェクターオブジェクトを作成
                            IIAPjObject iiaPjObject = new IIAPjObject();
                            // The virtual device comes from the projector's own controller, which
                            // ProjectManager looks up by the projector's ObjId; the resolution is
                            // copied from master data.
                            iiaPjObject.PjVirtual = projectorController.iiaPjVirtualDevice;
                            iiaPjObject.RmiaPjSetting = new RmiaPjSetting
                            {
                                PjResolution = { Width = width, Height = height }
                            };

                            // Item2 of the translated coordinate is passed as the vertical
                            // position and Item1 as the horizontal one, the same order used for
                            // cameras and cursors.
                            _iiaAutoScreenProject.ProjectorLayout.SetProjector(coordinate.Item2, coordinate.Item1, stackNo,
                                iiaPjObject);
                        }
                    }
                }
            }

            // 投影モードを設定
            RmiaProjectionInfo rmiaProjectionInfo = new RmiaProjectionInfo();

            // Overlap is only set when there is more than one column; -1 stands for automatic
            // overlap, otherwise the pixel value is used. A single column always gives 0.0.
            double blendingX = 0.0;
            if (contentsOutlineObject.PjLayoutInfo.PjLayoutNumH > 1)
            {
                blendingX = contentsOutlineObject.PjLayoutInfo.BlendingX_Overlap_Auto ? -1 : contentsOutlineObject.PjLayoutInfo.BlendingX_Overlap_Pixel;
            }

            double blendingY = 0.0;
            // Same rule vertically: a single row gives 0.0, more rows give -1 for auto or the
            // pixel overlap.
            if (contentsOutlineObject.PjLayoutInfo.PjLayoutNumV > 1)
            {
                blendingY = contentsOutlineObject.PjLayoutInfo.BlendingY_Overlap_Auto ? -1 : contentsOutlineObject.PjLayoutInfo.BlendingY_Overlap_Pixel;
            }

            if (renderMode == ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode.LandScape || renderMode == ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode.LandScape_Flipped)
            {
                // Landscape keeps the X/Y overlap order, and the screen type is the outline's
                // ScreenType plus one.
                rmiaProjectionInfo.EdgeBlendOverlap = new RmiaSize2D(blendingX, blendingY);
                rmiaProjectionInfo.ScreenType = (RmiaScreenType)(contentsOutlineObject.ScreenType + 1);
            }
            else
            {
                // x/yが逆転する
                rmiaProjectionInfo.EdgeBlendOverlap = new RmiaSize2D(blendingY, blendingX);

                // フラットかアーチか
                RmiaScreenType screenType = ((RmiaScreenType)(contentsOutlineObject.ScreenType + 1));

                // ここで、アーチの上下が変わる。
                if (screenType == RmiaScreenType.RmiaGCScreenType_HorizontalCurve)
                {
                    // When the layout is turned a quarter, horizontal
                    // and vertical curves swap. Flat and other types pass through unchanged.
                    screenType = RmiaScreenType.RmiaGCScreenType_VerticalCurve;
                }
                else if (screenType == RmiaScreenType.RmiaGCScreenType_VerticalCurve)
                {
                    screenType = RmiaScreenType.RmiaGCScreenType_HorizontalCurve;
                }

                rmiaProjectionInfo.ScreenType = screenType;
            }
            rmiaProjectionInfo.MarginEnable = contentsOutlineObject.MarginEnable;
            // With no margin settings all four corners get 0; otherwise entries 0 to 3 are read as
            // left-top, right-top, right-bottom and left-bottom, so the list needs at least four
            // entries.
            if (contentsOutlineObject.MarginSettings.Count == 0)
            {
                double marginParam = 0;

                rmiaProjectionInfo.MarginLeftTop = new RmiaPosition2D(marginParam / 100, marginParam / 100);
                rmiaProjectionInfo.MarginRightTop = new RmiaPosition2D(marginParam / 100, marginParam / 100);
                rmiaProjectionInfo.MarginRightBottom = new RmiaPosition2D(marginParam / 100, marginParam / 100);
                rmiaProjectionInfo.MarginLeftBottom = new RmiaPosition2D(marginParam / 100, marginParam / 100);
            }
            else
            {
                // Margins are stored as percentages and divided by 100, so an X of 5 becomes 0.05.
                rmiaProjectionInfo.MarginLeftTop = new RmiaPosition2D(contentsOutlineObject.MarginSettings[0].X / 100.0, contentsOutlineObject.MarginSettings[0].Y / 100.0);
                rmiaProjectionInfo.MarginRightTop = new RmiaPosition2D(contentsOutlineObject.MarginSettings[1].X / 100.0, contentsOutlineObject.MarginSettings[1].Y / 100.0);
                rmiaProjectionInfo.MarginRightBottom = new RmiaPosition2D(contentsOutlineObject.MarginSettings[2].X / 100.0, contentsOutlineObject.MarginSettings[2].Y / 100.0);
                rmiaProjectionInfo.MarginLeftBottom = new RmiaPosition2D(contentsOutlineObject.MarginSettings[3].X / 100.0, contentsOutlineObject.MarginSettings[3].Y / 100.0);
            }
            
            // The layout type sent on is fixed at 0, whatever the outline's LayoutType is.
            rmiaProjectionInfo.LayoutType = 0U;
            
            // Projection info is attached before the cameras are built, so the project is complete
            // except for cameras and cursors from here on.
            _iiaAutoScreenProject.ProjectionInfo = rmiaProjectionInfo;

            // CameraLayoutを走査
            for (int verticalNo = 0; verticalNo < contentsOutlineObject.CamLayoutInfo.CamLayoutNumV; verticalNo++)
            {
                // Cameras have no stack, so PositionTranslate is called with a stack count of 1
                // and camIndex is a plain row-major index.
                for (int horizontalNo = 0; horizontalNo < contentsOutlineObject.CamLayoutInfo.CamLayoutNumH; horizontalNo++)
                {
                    var camIndex = verticalNo * contentsOutlineObject.CamLayoutInfo.CamLayoutNumH + horizontalNo;

                    var camCoordinate = PositionTranslate(camIndex, contentsOutlineObject.CamLayoutInfo.CamLayoutNumH,
                        contentsOutlineObject.CamLayoutInfo.CamLayoutNumV, 1, (ContentsOutlineObject.Layout_RenderingModeListMode)renderMode);

                    var camLayout = contentsOutlineObject.CamLayoutInfo.CamLayoutList.ElementAt(camIndex);

                    CameraObject cameraObject = (CameraObject)MasterDataManager.Default.GetObject(camLayout.CameraID);
                    if (cameraObject != null)
                    {
                        // カメラが撮影する先頭と末尾のPjのListIndexを求める
                        int pjListIndexFromLT = 0;
                        int pjListIndexFromRB = 0;
                        // Layout type 2 reads the corner projectors from UiPjObjIdList, other
                        // types from PjObjIdList; the first and last ids give the left-top and
                        // right-bottom projectors the camera covers. FindIndex gives -1 when no
                        // layout entry has that ObjId, and an empty id list makes ElementAt throw.
                        if (contentsOutlineObject.LayoutType == 2)
                        {
                            pjListIndexFromLT = contentsOutlineObject.PjLayoutInfo.PjLayoutList.FindIndex(pjLayout => camLayout.UiPjObjIdList.ElementAt(0) == pjLayout.ObjId);
                            pjListIndexFromRB = contentsOutlineObject.PjLayoutInfo.PjLayoutList.FindIndex(pjLayout => camLayout.UiPjObjIdList.ElementAt(camLayout.UiPjObjIdList.Count - 1) == pjLayout.ObjId);
                        }
                        else
                        {
                            pjListIndexFromLT = contentsOutlineObject.PjLayoutInfo.PjLayoutList.FindIndex(pjLayout => camLayout.PjObjIdList.ElementAt(0) == pjLayout.ObjId);
                            pjListIndexFromRB = contentsOutlineObject.PjLayoutInfo.PjLayoutList.FindIndex(pjLayout => camLayout.PjObjIdList.ElementAt(camLayout.PjObjIdList.Count - 1) == pjLayout.ObjId);
                        }

                        // Multiplying by the stack count turns a layout index into the device
                        // number of that entry's first stacked unit, the same numbering as camIdex
                        // above. Example: entry 4 with S=2 becomes 8.
                        var cordinateFromlt = PositionTranslate(pjListIndexFromLT * contentsOutlineObject.PjLayoutInfo.PjLayoutNumS,
                            contentsOutlineObject.PjLayoutInfo.PjLayoutNumH,
                            contentsOutlineObject.PjLayoutInfo.PjLayoutNumV,
                            contentsOutlineObject.PjLayoutInfo.PjLayoutNumS,
                            (ContentsOutlineObject.Layout_RenderingModeListMode)renderMode);

                        var cordinateFromrb = PositionTranslate(pjListIndexFromRB * contentsOutlineObject.PjLayoutInfo.PjLayoutNumS,
                            contentsOutlineObject.PjLayoutInfo.PjLayoutNumH,
                            contentsOutlineObject.PjLayoutInfo.PjLayoutNumV,
                            contentsOutlineObject.PjLayoutInfo.PjLayoutNumS,
                            (ContentsOutlineObject.Layout_RenderingModeListMode)renderMode);

                        RmiaCaptureRange capruteRange = new RmiaCaptureRange();
                        // Capture indices are made one-based by adding 1. Landscape takes start
                        // from the left-top corner and end from the right-bottom one. Flipped
                        // swaps both axes, clockwise portrait swaps only the vertical pair, and
                        // counter-clockwise swaps only the horizontal pair. Any other mode leaves
                        // the range at its defaults.
                        if (renderMode == ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode.LandScape)
                        {
                            capruteRange.lHorStartIdx = cordinateFromlt.Item1 + 1;
                            capruteRange.lHorEndIdx = cordinateFromrb.Item1 + 1;
                            capruteRange.lVerStartIdx = cordinateFromlt.Item2 + 1;
                            capruteRange.lVerEndIdx =  cordinateFromrb.Item2 + 1;
                        }
                        else if (renderMode == ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode.LandScape_Flipped)
                        {
                            capruteRange.lHorStartIdx = cordinateFromrb.Item1 +1;
                            capruteRange.lHorEndIdx = cordinateFromlt.Item1 + 1;
                            capruteRange.lVerStartIdx = cordinateFromrb.Item2 + 1;
                            capruteRange.lVerEndIdx = cordinateFromlt.Item2 + 1;
                        }
                        else if (renderMode == ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode.Portrait_Clockwise)
                        {
                            capruteRange.lHorStartIdx = cordinateFromlt.Item1 + 1;
                            capruteRange.lHorEndIdx = cordinateFromrb.Item1 + 1;
                            // 縦は反転 startとendを逆にすればいい
                            capruteRange.lVerStartIdx = cordinateFromrb.Item2 + 1;
                            capruteRange.lVerEndIdx = cordinateFromlt.Item2 + 1;
                        }
                        else if (renderMode == ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode.Portrait_CounterClockwise)
                        {
                            // 横は反転 startとendを逆にすればいい
                            capruteRange.lHorStartIdx = cordinateFromrb.Item1 + 1;
                            capruteRange.lHorEndIdx = cordinateFromlt.Item1 + 1;

                            capruteRange.lVerStartIdx = cordinateFromlt.Item2 + 1;
                            capruteRange.lVerEndIdx = cordinateFromrb.Item2 + 1;
                        }

                        // キャプチャ範囲を指定する。
                        CameraController cameraController = (CameraController)Controller.ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, cameraObject.ObjId);
                        // The same range object is given both to the camera's controller and to
                        // the camera virtual, so both see the same indices.
                        cameraController.SetCaptureRange(capruteRange);

                        // Each camera virtual created here is held only through the layout and is
                        // released by ReleaseIIAAutoScreenProjectVirtual.
                        var camVirtual = _camVirtualService.CreateCamVirtual(cameraObject.TextureReceiver, capruteRange);

                        IIACamObject iiaCamObject = new IIACamObject();
                        iiaCamObject.CamVirtual = camVirtual;
                        iiaCamObject.CamResolution = new Model.Resolution()
                        {
                            Width = cameraObject.SettingInfo.ResolutionWidth,
                            Height = cameraObject.SettingInfo.ResolutionHeight
                        };

                        // Cameras are placed by the translated camCoordinate, vertical position
                        // first, in the same way as the projectors.
                        _iiaAutoScreenProject.CameraLayout.SetCamera(camCoordinate.Item2, camCoordinate.Item1, iiaCamObject);
                    }
                }
            }
            
            // The cursor grid follows the same rule as the projector and camera grids: copied for
            // landscape, swapped for portrait.
            if (renderMode == ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode.LandScape || renderMode == ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode.LandScape_Flipped)
            {
                _iiaAutoScreenProject.CursorLayout.HorNum = contentsOutlineObject.NumH;
                _iiaAutoScreenProject.CursorLayout.VerNum = contentsOutlineObject.NumV;
            }
            else
            {
                _iiaAutoScreenProject.CursorLayout.HorNum = contentsOutlineObject.NumV;
                _iiaAutoScreenProject.CursorLayout.VerNum = contentsOutlineObject.NumH;
            }


            // カーソルレイアウトを走査
            for (int verticalNo = 0; verticalNo < contentsOutlineObject.NumV; verticalNo++)
            {
                for (int horizontalNo = 0; horizontalNo < contentsOutlineObject.NumH; horizontalNo++)
                {
                    // cordinateIndex is row-major over NumH by NumV, so ContetnsOutlinePointList
                    // needs at least NumH*NumV points in that order.
                    var cordinateIndex = verticalNo * contentsOutlineObject.NumH + horizontalNo;

                    // LTからRBで値が並んでいるが、これをLibで必要な並びに直す。
                    var coordinate = PositionTranslate(cordinateIndex, contentsOutlineObject.NumH,
                        contentsOutlineObject.NumV, 1, (ContentsOutlineObject.Layout_RenderingModeListMode)renderMode);

                    // 目的となるカーソルを取得
                    ContentsOutlinePoint cursor =
                        contentsOutlineObject.ContetnsOutlinePointList.ElementAt(cordinateIndex);

                    IIACursor iiaCursor = new IIACursor();

                    // カーソルの座標から、上位レイアウト(PjLayout)の場所を求める
                    var cordinateFromPjLayout = PositionTranslate(cursor.LayoutNo,
                        contentsOutlineObject.PjLayoutInfo.PjLayoutNumH,
                        contentsOutlineObject.PjLayoutInfo.PjLayoutNumV,
                        contentsOutlineObject.PjLayoutInfo.PjLayoutNumS,
                        (ContentsOutlineObject.Layout_RenderingModeListMode)renderMode);

                    if (renderMode == ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode.LandScape || renderMode == ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode.LandScape_Flipped)
                    {
                        // The id is the device number of the first stacked unit at the translated
                        // position: row times (width times stack) plus column times stack.
                        // Example: width 3, S=2, Item2 1 and Item1 2 give 1*3*2 + 2*2 = 10.
                        // Portrait uses PjLayoutNumV as the row width because the grid was
                        // swapped.
                        iiaCursor.PjOrCameraId = cordinateFromPjLayout.Item2 * contentsOutlineObject.PjLayoutInfo.PjLayoutNumH * contentsOutlineObject.PjLayoutInfo.PjLayoutNumS +
                    cordinateFromPjLayout.Item1 * contentsOutlineObject.PjLayoutInfo.PjLayoutNumS;
                    }
                    else
                    {
                        iiaCursor.PjOrCameraId = cordinateFromPjLayout.Item2 * contentsOutlineObject.PjLayoutInfo.PjLayoutNumV * contentsOutlineObject.PjLayoutInfo.PjLayoutNumS +
                                                 cordinateFromPjLayout.Item1 * contentsOutlineObject.PjLayoutInfo.PjLayoutNumS;
                    }

                    // Every cursor uses the resolution of the first device of the layout that
                    // master data holds. This assumes all projectors share one resolution.
                    var projectorId = contentsOutlineObject.PjLayoutInfo.PjLayoutList.SelectMany(pjLayout => pjLayout.DevicseID).First(id => MasterDataManager.Default.GetObject(id) is ProjectorObject);
                    
                    // The lookup runs again for every cursor. First throws
                    // InvalidOperationException when no device id in the layout resolves to a
                    // ProjectorObject.
                    var projectorObject = (ProjectorObject)MasterDataManager.Default.GetObject(projectorId);

                    // The cursor centre is converted using the projector resolution and the render
                    // mode, so it lands in the same rotated frame as the grids above.
                    var translatedCursorPos = CoordinateTranslate(cursor.ConfigInfo.Center.X,cursor.ConfigInfo.Center.Y, 
                        projectorObject.ProjectorInfo.ResolutionWidth, projectorObject.ProjectorInfo.ResolutionHeight, (ContentsOutlineObject.Layout_RenderingModeListMode)renderMode);
                    
                    iiaCursor.CursorPos =
                        new RmiaPosition2D(translatedCursorPos.Item1, translatedCursorPos.Item2);

                    // Placed vertical first, like projectors and cameras, at the slot translated
                    // from the outline index.
                    _iiaAutoScreenProject.CursorLayout.SetCursor(coordinate.Item2, coordinate.Item1, iiaCursor);
                }
            }

            return _iiaAutoScreenProject;
        }

        public void ReleaseIIAAutoScreenProject(IIAAutoScreenProject autoScreenProject)
        {
            // 現状解放するインスタンスはないので空
        }

        /// <summary>
        /// Walks the project's own camera grid, whose counts are already swapped for portrait, and
        /// reads cameras with the same vertical-first order SetCamera used. Call it once the
        /// project built by CreateIIAAutoScreenProjectVirtual is no longer used.
        /// </summary>
        public void ReleaseIIAAutoScreenProjectVirtual(IIAAutoScreenProject autoScreenProject)
        {
            // IIACamVirtualは明示的に解放する
            for (int verticalNo = 0; verticalNo < autoScreenProject.CameraLayout.VerNum; verticalNo++)
            {
                for (int horizontalNo = 0; horizontalNo < autoScreenProject.CameraLayout.HorNum; horizontalNo++)
                {
                    var camera = autoScreenProject.CameraLayout.GetCamera(verticalNo, horizontalNo);
                    // Every virtual made by CreateCamVirtual goes back to the same service here.
                    _camVirtualService.ReleaseCamVirtual(camera.CamVirtual);
                }
            }
        }

        /// <summary>
        /// リカバリ時 FmpTestPatternMapに記録された状態でTestPatternを再設定する
        /// </summary>
        public void RecoveryFmpTestPattern(string contentId)
        {
        
            // Each recovery method looks up the content by id and re-applies the map field holding
            // the last recorded state. The cast yields null when no object has that id.
            ContentsOutlineObject contentsOutlineObject = (ContentsOutlineObject)MasterDataManager.Default.GetObject(contentId);
            SetAllFmpTestPattern(contentsOutlineObject, _fmpTestPtnMap);
        }

        /// <summary>
        /// リカバリ時 FmpGeoModeMapに記録された状態でGeoModeを再設定する
        /// </summary>
        public void RecoveryFmpGeoMode(string contentId)
        {        
            ContentsOutlineObject contentsOutlineObject = (ContentsOutlineObject)MasterDataManager.Default.GetObject(contentId);
            // Re-applies the geo mode from _fmpGeoModeMap in the same way.
            SetAllFmpGeoMode(contentsOutlineObject, _fmpGeoModeMap);
        }

        /// <summary>
        /// リカバリ時 FmpBlackLevelMapに記録された状態でBlackLevelを再設定する
        /// </summary>
        public void RecoveryFmpBlackLevel(string contentId)
        {
            ContentsOutlineObject contentsOutlineObject = (ContentsOutlineObject)MasterDataManager.Default.GetObject(contentId);
            // Re-applies the black level from _fmpBlackLevelMap in the same way.
            SetAllFmpBlackLevel(contentsOutlineObject, _fmpBlackLevelMap);
        }

        /// <summary>
        /// リカバリ時 履歴からブラックレベル補正設定を再設定する
        /// </summary>
        public int RecoveryFmpBlackPng(string contentId, int historyIndex)
        {
            ContentsOutlineObject contentsOutlineObject = (ContentsOutlineObject)MasterDataManager.Default.GetObject(contentId);
            // The history is read only from the first camera layout entry, so at least one camera
            // entry and a valid historyIndex are required.
            var history = contentsOutlineObject.CamLayoutInfo.CamLayoutList[0].BlackLevelHistory[historyIndex];
            var wkFolderPath = $"{baseWorkFolder}\\{contentsOutlineObject.ObjId}";
            // The path is baseWorkFolder, the content's ObjId, the history folder, "blacklevel"
            // and the entry's own FilePath, joined with backslashes.
            var historyFolderPath = $"{wkFolderPath}\\{AUTO_ADJUST_HISTORY_FOLDER_NAME}\\blacklevel\\{history.FilePath}";

            // The integer result from applying the black correction is returned to the caller
            // unchanged.
            return AllFmpApplyBlackCorrectResult(contentsOutlineObject, historyFolderPath);
        }

        /// <summary>
        /// プロジェクターのコマンドで対象かどうか確認して、対象外の型番名を取得する
        /// </summary>
        public List<String> ProjectorTypeByFeaturePoints(ContentsOutlineObject contentsOutlineObject)
        {
            // Collects the ObjName of each projector whose "GRID DETECT PATTERN" custom command
            // comes back with a null or empty value. Ids that are not projectors are skipped, and
            // an empty list means every projector answered.
            List<string> projectortype = new List<string>();
            for (var pjListIndex = 0; pjListIndex < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; pjListIndex++)
            {

                for (var stackListIndex = 0;
                     stackListIndex < contentsOutlineObject.PjLayoutInfo.PjLayoutList[pjListIndex].DevicseID.Count();
                     stackListIndex++)
                {
                    var pjObjId =
                       contentsOutlineObject.PjLayoutInfo.PjLayoutList[pjListIndex].DevicseID[stackListIndex];
                    BaseObject obj = MasterDataManager.Default.GetObject(pjObjId);
                    // Every stacked unit of every layout entry is checked, not only the first one.
                    if (obj != null && obj is ProjectorObject)
                    {
                        ProjectorController projectorController = (ProjectorController)Controller.ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjObjId);
                        // The command is sent over the MIS visual protocol, with the same text
                        // given as both command arguments.
                        String resultValueGridDetectPattern = projectorController.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "GRID DETECT PATTERN", "GRID DETECT PATTERN").Value.valueName;
                        if (string.IsNullOrEmpty(resultValueGridDetectPattern))
                        {
                            projectortype.Add(obj.ObjName);
                        }
                    }
                }
            }

            return projectortype;
        }

        /// <summary>
        /// プロジェクターがモノクロ専用以外の型番を含むかどうかを確認する
        /// </summary>
        public bool ProjectorTypeByFeaturePointsCommand(ContentsOutlineObject contentsOutlineObject)
        {
            // Returns true as soon as any projector in any stack reports no monochrome device-type
            // support; with no projectors the result is false.
            bool hasNonMonochrome = false;
            for (var pjListIndex = 0; pjListIndex < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; pjListIndex++)
            {

                for (var stackListIndex = 0;
                     stackListIndex < contentsOutlineObject.PjLayoutInfo.PjLayoutList[pjListIndex].DevicseID.Count();
                     stackListIndex++)
                {
                    var pjObjId =
                       contentsOutlineObject.PjLayoutInfo.PjLayoutList[pjListIndex].DevicseID[stackListIndex];
                    BaseObject obj = MasterDataManager.Default.GetObject(pjObjId);
                    if (obj != null && obj is ProjectorObject)
                    {
                        ProjectorController projectorController = (ProjectorController)Controller.ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjObjId);
                        if (!projectorController.IsSupportDeviceType_Monochrome())
                        {
                            hasNonMonochrome = true;
                            // break leaves only the stack loop. The outer loop keeps going, but
                            // hasNonMonochrome stays true.
                            break;
                        }
                    }
                }
            }

            return hasNonMonochrome;
        }


        /// <summary>
        /// WPメニューでのテストパターンを終了時に、TestPatternをOFFに戻す
        /// </summary>
        public void SetProjectorTestPatternOFF(ContentsOutlineObject contentsOutlineObject)
        {
            // Sends "OFF" to every projector in every stack; ids that resolve to nothing or to a
            // non-projector are skipped.
            for (var pjListIndex = 0; pjListIndex < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; pjListIndex++)
            {

                for (var stackListIndex = 0;
                     stackListIndex < contentsOutlineObject.PjLayoutInfo.PjLayoutList[pjListIndex].DevicseID.Count();
                     stackListIndex++)
                {
                    var pjObjId =
                       contentsOutlineObject.PjLayoutInfo.PjLayoutList[pjListIndex].DevicseID[stackListIndex];
                    BaseObject obj = MasterDataManager.Default.GetObject(pjObjId);
                    if (obj != null && obj is ProjectorObject)
                    {
                        ProjectorController projectorController = (ProjectorController)Controller.ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjObjId);
                        projectorController.SetTestPattern("OFF");
                    }
                }
            }
        }

        #region AutoFocus

        /// <summary>
        /// Passes straight through to the auto-focus service; areaCount is by ref, so the count the
        /// service writes reaches the caller.
        /// </summary>
        public void AutoFocusTargetAreaAutoSetting(string wkFolderPath, IIAAutoScreenProject autoScreenProject,
            IIAAutoFocusTargetAreaInfo[] areaInfo, int inputCount, ref int areaCount)
        {
            _autoFocusService.AutoFocusTargetAreaAutoSetting(wkFolderPath, autoScreenProject, areaInfo, inputCount, ref areaCount);
        }

        public void AutoFocusExecute(IntPtr pIImgProvider, IIAAutoFocusParam[] afParams, int paramCount)
        {
            // The image provider pointer and parameter array go to the service unchanged, with
            // paramCount giving how many entries to use.
            _autoFocusService.AutoFocusExecute(pIImgProvider, afParams, paramCount);
        }

        public void AutoFocusCancel()
        {
            // Cancellation is left to the service.
            _autoFocusService.AutoFocusCancel();
        }
        
        #endregion

        #region AutoZoomShift

        /// <summary>
        /// AutoZoomShift実行
        /// </summary>
        /// <param name="azsParam"></param>
        /// <param name="autoScreenProject"></param>
        /// <param name="pResultArray"></param>
        /// <param name="errorCode"></param>
        public void AutoZoomShiftExecute(RmiaAutoZoomShiftParam azsParam, IIAAutoScreenProject autoScreenProject, RmiaAutoZoomShiftInfo[] pResultArray, ref int errorCode)
        {
            // errorCode is by ref, so the code set by the service reaches the caller; results are
            // written into pResultArray.
            _autoFocusService.AutoZoomShiftExecute(azsParam, autoScreenProject, pResultArray, ref errorCode);
        }

        /// <summary>
        /// AutoZoomShiftキャンセル
        /// </summary>
        public void AutoZoomShiftCancel()
        {
            // Forwards cancellation of a running zoom/shift to the service.
            _autoFocusService.AutoZoomShiftCancel();
        }

        #endregion
        
        /// <summary>
        /// Does nothing with the command queue it receives.
        /// </summary>
        protected override void ProcessCmdCallback(Queue<object> cmdQueue)
        {
        }

        /// <summary>
        /// Data holder with public fields only: a list of items, the grid maxima and a count.
        /// </summary>
        public class CreateFreeLayoutResult
        {
            public List<FreeLayoutItem> items;
            public int max_horizontal;
            public int max_vertical;
            public int n_pj;

            /// <summary>
            /// One entry per placed item, with its position, span, flip and rotation stored as
            /// plain integers.
            /// </summary>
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
