/*
 * Copies and pastes simulator objects through the system clipboard, for a single object or for
 * several at once. ItemsCopy reads each listed object from MasterDataManager, snapshots it into a
 * VSSObjectCopyModel, and places them all on the clipboard inside a VSSMultiObjectCopyModel.
 * ItemsPaste reads that model back, checks each entry's name and the per-type object limits, and
 * re-adds fresh copies through the same Add* helpers that ItemPaste uses for a single
 * VSSObjectCopyModel. Projectors are duplicated field by field through ProjectorObjectCopy; every
 * other type goes through ObjectUtils.CloneJson. The shared isPaste flag allows one multi-paste
 * per copy, and FilterOutLayoutCollectChildObjectIds, with its recursive tree check, prunes ids of
 * items already covered by a selected layout collection.
 */
using CommunityToolkit.Mvvm.Input;
using IIAController.Controller;
using GarvoLio.Data;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Pages;
using LorviZa.Views.Pages;
using LorviZa.Views.Windows;
using System.Windows;
using System.Windows.Media.Media3D;
using System;
using System.Collections.Generic;
using LorviZa.SingletonModel;
using System.Linq;

namespace LorviZa.ViewModels
{
    public partial class DeviceList3DSimulatorPageViewModel : BasePageViewModel
    {
        #region Item region
        /// <summary>
        /// Builds a new ProjectorObject by assigning the listed appearance, configuration,
        /// projector and adjustment fields one by one; fields not named here keep whatever the
        /// ProjectorObject constructor gives them. A null argument is not an error: the result is
        /// then a freshly constructed, unfilled ProjectorObject, so the method never returns null
        /// despite its nullable return type.
        /// </summary>
        private ProjectorObject? ProjectorObjectCopy(ProjectorObject? projectorObject)
        {
            // Perform a depth copy of the projector object
            ProjectorObject projectorObjectCopy = new ProjectorObject();

            // Only when a source exists are its values copied onto the nested objects the new
            // instance already owns (AppearanceObject, ConfigInfo, ProjectorInfo, AdjustInfo),
            // which must therefore be non-null after construction.
            if (projectorObject != null)
            {
                // Appearance values, including the mesh, are assigned as they stand, so a
                // reference-type value here is shared with the source rather than rebuilt.
                projectorObjectCopy.AppearanceObject.dispProjectionArea = projectorObject.AppearanceObject.dispProjectionArea;
                projectorObjectCopy.AppearanceObject.dispLine = projectorObject.AppearanceObject.dispLine;
                projectorObjectCopy.AppearanceObject.mesh = projectorObject.AppearanceObject.mesh;
                projectorObjectCopy.AppearanceObject.dispTriangle = projectorObject.AppearanceObject.dispTriangle;
                projectorObjectCopy.AppearanceObject.dispLensShiftArea = projectorObject.AppearanceObject.dispLensShiftArea;
                projectorObjectCopy.AppearanceObject.viewType = projectorObject.AppearanceObject.viewType;
                projectorObjectCopy.AppearanceObject.illuminance = projectorObject.AppearanceObject.illuminance;
                // Center, rotation and scaling get new IIAVector3 instances built from the source
                // components, so moving or rotating the pasted projector does not alter the
                // original's configuration objects.
                projectorObjectCopy.ConfigInfo.Center = new IIAVector3(projectorObject.ConfigInfo.Center.X, projectorObject.ConfigInfo.Center.Y, projectorObject.ConfigInfo.Center.Z);
                projectorObjectCopy.ConfigInfo.Rotation = new IIAVector3(projectorObject.ConfigInfo.Rotation.X, projectorObject.ConfigInfo.Rotation.Y, projectorObject.ConfigInfo.Rotation.Z);
                projectorObjectCopy.ConfigInfo.Scaling = new IIAVector3(projectorObject.ConfigInfo.Scaling.X, projectorObject.ConfigInfo.Scaling.Y, projectorObject.ConfigInfo.Scaling.Z);
                projectorObjectCopy.ProjectorInfo.ModelName = projectorObject.ProjectorInfo.ModelName;
                projectorObjectCopy.ProjectorInfo.LensName = projectorObject.ProjectorInfo.LensName;
                projectorObjectCopy.ProjectorInfo.ModelNameOri = projectorObject.ProjectorInfo.ModelNameOri;
                projectorObjectCopy.ProjectorInfo.LensNameOri = projectorObject.ProjectorInfo.LensNameOri;
                // The screen format is written into the copy's own ScreenFormat component by
                // component instead of replacing the object.
                projectorObjectCopy.ProjectorInfo.ScreenFormat.X = projectorObject.ProjectorInfo.ScreenFormat.X;
                projectorObjectCopy.ProjectorInfo.ScreenFormat.Y = projectorObject.ProjectorInfo.ScreenFormat.Y;
                projectorObjectCopy.ProjectorInfo.ResolutionHeight = projectorObject.ProjectorInfo.ResolutionHeight;
                projectorObjectCopy.ProjectorInfo.ResolutionWidth = projectorObject.ProjectorInfo.ResolutionWidth;
                projectorObjectCopy.ProjectorInfo.ImageDirection = projectorObject.ProjectorInfo.ImageDirection;
                projectorObjectCopy.ProjectorInfo.MajorId = projectorObject.ProjectorInfo.MajorId;
                projectorObjectCopy.ProjectorInfo.MinorId = projectorObject.ProjectorInfo.MinorId;
                projectorObjectCopy.ProjectorInfo.ExtId = projectorObject.ProjectorInfo.ExtId;
                // Zoom and lens-shift values are carried over together with their min and max
                // bounds, so the copy keeps the same adjustable range, for example a LensShiftH of
                // 0.2 stays inside the source's LensShiftHMin and LensShiftHMax.
                projectorObjectCopy.AdjustInfo.LensZoomMax = projectorObject.AdjustInfo.LensZoomMax;
                projectorObjectCopy.AdjustInfo.LensZoomMin = projectorObject.AdjustInfo.LensZoomMin;
                projectorObjectCopy.AdjustInfo.LensZoom = projectorObject.AdjustInfo.LensZoom;
                projectorObjectCopy.AdjustInfo.LensShiftHMax = projectorObject.AdjustInfo.LensShiftHMax;
                projectorObjectCopy.AdjustInfo.LensShiftHMin = projectorObject.AdjustInfo.LensShiftHMin;
                projectorObjectCopy.AdjustInfo.LensShiftH = projectorObject.AdjustInfo.LensShiftH;
                projectorObjectCopy.AdjustInfo.LensShiftVMax = projectorObject.AdjustInfo.LensShiftVMax;
                projectorObjectCopy.AdjustInfo.LensShiftVMin = projectorObject.AdjustInfo.LensShiftVMin;
                projectorObjectCopy.AdjustInfo.LensShiftV = projectorObject.AdjustInfo.LensShiftV;
                projectorObjectCopy.AdjustInfo.LensRotate = projectorObject.AdjustInfo.LensRotate;
                projectorObjectCopy.AdjustInfo.DistanceMin = projectorObject.AdjustInfo.DistanceMin;
                projectorObjectCopy.AdjustInfo.ProjectionMethod = projectorObject.AdjustInfo.ProjectionMethod;
                // The projector-and-lens type object is assigned directly from the source, not
                // rebuilt the way the vectors above are.
                ProjectorLensTypeObject projectorAndLensTypeObject = default;
                projectorAndLensTypeObject = projectorObject.ProjectorAndLensTypeObject;
                projectorObjectCopy.ProjectorAndLensTypeObject = projectorAndLensTypeObject;
            }

            // Returned whether or not a source was given; callers that pass a failed cast receive
            // a default projector rather than null.
            return projectorObjectCopy;
        }
        /// <summary>
        /// 貼り付け
        /// </summary>
        private void ItemPaste()
        {
            // Get clipboard data
            VSSObjectCopyModel? clipboardModel = null;
            // GetDataObject can yield nothing when the clipboard holds no data, so both that and a
            // missing VSSObjectCopyModel format leave clipboardModel null.
            IDataObject dataObject = Clipboard.GetDataObject();
            if (dataObject != null && dataObject.GetDataPresent(typeof(VSSObjectCopyModel)))
            {
                // The data is fetched by its type, matching the type under which a single
                // VSSObjectCopyModel was placed on the clipboard.
                clipboardModel = (VSSObjectCopyModel?)dataObject.GetData(typeof(VSSObjectCopyModel));
            }

            // The null case is raised and caught immediately so it is written to the log through
            // LogUtils.Error; the paste then ends without showing the user anything.
            try
            {
                if (clipboardModel is null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("clipboardModel is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            // Check clipboard content
            string? pasteNameStr = GetPasteObjectName(clipboardModel.ObjName);
            // GetPasteObjectName derives the name for the pasted object from the copied name; a
            // null or empty result triggers the warning dialog.
            if (string.IsNullOrEmpty(pasteNameStr))
            {
                // The dialog's first button text is empty and the second is Close; the return
                // value decides whether the paste goes on.
                bool? isOk = new MessageBoxWindow(null,
                                        LanguageUtils.GetLanguageText("WM_CMS_EC_Title"),
                                        LanguageUtils.GetLanguageText("WM_CMS_EC_Content"),
                                        "",
                                        LanguageUtils.GetLanguageText("GL_Close"))
                { MessageIcon = MessageBoxWindow.IconType.Warning }.ShowDialog();
                // Only a true dialog result continues, and it continues with the same empty name;
                // any other result abandons the paste.
                if (isOk != true) { return; };
            }

            // 根据剪贴板类型得到当前对象类型，根据不同类型创建
            switch (clipboardModel.ObjectType)
            {
                // Each branch JSON-clones the clipboard object so the pasted item is independent
                // of the clipboard data, which can be pasted again; a cast or clone that yields
                // null adds nothing.
                case ObjectTypes.ContentsOutline:
                    ContentsOutlineSimObject? mediaObject = ObjectUtils.CloneJson(clipboardModel.Object as ContentsOutlineSimObject);
                    if (mediaObject != null)
                    {
                        mediaObject.ObjName = pasteNameStr;
                        // Content areas are routed by subtype; a ContentsOutlineTypes value other
                        // than Projector or FMP is cloned and renamed but never added.
                        switch (mediaObject.ContentsOutlineTypes)
                        {
                            case ContentsOutlineTypes.Projector:
                                AddContentAreaProjector(mediaObject);
                                break;
                            case ContentsOutlineTypes.FMP:
                                AddContentArea(mediaObject);
                                break;
                        }
                    }
                    break;

                // Lights are added through AddContentLight here, while the multi-item paste adds
                // them through ObjectManager.AddVirtualLight.
                case ObjectTypes.Light:
                    LightObject? lightObject = ObjectUtils.CloneJson(clipboardModel.Object as LightObject);
                    if (lightObject != null)
                    {
                        lightObject.ObjName = pasteNameStr;
                        AddContentLight(lightObject);
                    }
                    break;

                // Cameras, FMP objects and LED displays go straight to the ObjectManager singleton
                // rather than through a page helper.
                case ObjectTypes.Camera:
                    CameraObject? cameraObject = ObjectUtils.CloneJson(clipboardModel.Object as CameraObject);
                    if (cameraObject != null)
                    {
                        cameraObject.ObjName = pasteNameStr;
                        ObjectManager.GetInstance().AddCamera(cameraObject);
                    }
                    break;

                case ObjectTypes.Projector:
                    // The projector is copied through ProjectorObjectCopy, and the copy is renamed
                    // and added, so each paste from that clipboard data yields a separate object.
                    // The cast is assumed to succeed; a null there throws before anything is added.
                    ProjectorObject? projectorObject = clipboardModel.Object as ProjectorObject;
                    // ProjectorObjectCopy is only reached for a real projector, so a failed cast
                    // leaves null and the null-forgiving access below throws with nothing added.
                    projectorObject = projectorObject is null ? null : ProjectorObjectCopy(projectorObject);
                    projectorObject!.ObjName = pasteNameStr;
                    ObjectManager.GetInstance().AddVirtualProjector(projectorObject!);
                    break;

                case ObjectTypes.Fmp:
                    FmpObject? myMemorySharingFile = ObjectUtils.CloneJson(clipboardModel.Object as FmpObject);
                    if (myMemorySharingFile != null)
                    {
                        myMemorySharingFile.ObjName = pasteNameStr;
                        ObjectManager.GetInstance().AddFMP(myMemorySharingFile);
                    }
                    break;

                // 実物なし、増加開始可能
                case ObjectTypes.Structure:
                    // Structures share one object type and are dispatched by StructureType to the
                    // helper that builds that shape; a type not listed is cloned but not added.
                    StructureObject? structureObject;
                    structureObject = ObjectUtils.CloneJson(clipboardModel.Object as StructureObject);
                    if (structureObject != null)
                    {
                        structureObject.ObjName = pasteNameStr;
                        switch (structureObject.StructureType)
                        {
                            case StructureTypes.Cone:
                                AddContentCone(structureObject);
                                break;
                            case StructureTypes.Cube:
                                AddContentCube(structureObject);
                                break;
                            case StructureTypes.Cylinder:
                                AddVirtualCylinder(structureObject);
                                break;
                            case StructureTypes.Diagram:
                                AddContentDiagram(structureObject);
                                break;
                            case StructureTypes.Import:
                                AddContentImport(structureObject);
                                break;
                            case StructureTypes.GeoSimImport:
                                AddContentGeoSimImport(structureObject);
                                break;
                            case StructureTypes.Plane:
                                AddContentPlane(structureObject);
                                break;
                            case StructureTypes.Pyramid:
                                AddContentPyramid(structureObject);
                                break;
                            case StructureTypes.Screen:
                                AddVirtualScreen(structureObject);
                                break;
                            case StructureTypes.Sphere:
                                AddContentSphere(structureObject);
                                break;
                            case StructureTypes.Torus:
                                AddVirtualTorus(structureObject);
                                break;
                            case StructureTypes.Human:
                                AddContentHuman(structureObject);
                                break;
                        }
                    }
                    break;

                case ObjectTypes.LedDisplay:
                    LedDisplayObject? ledDisplayObject = ObjectUtils.CloneJson(clipboardModel.Object as LedDisplayObject);
                    if (ledDisplayObject != null)
                    {
                        ledDisplayObject.ObjName = pasteNameStr;
                        ObjectManager.GetInstance().AddLedDisplay(ledDisplayObject);
                    }
                    break;
                // Object types with no case here, such as a layout collection, paste nothing.
                default:
                    break;
            }

            return;
        }

        /// <summary>
        /// 複数アイテムコピー
        /// </summary>
        /// <param name="objIdList">アイテムリスト</param>
        private void ItemsCopy(List<string> objIdList)
        {
            // Nothing is placed on the clipboard for a null or empty list, so the previous
            // clipboard content and the isPaste state are left as they were.
            if (objIdList == null || objIdList.Count == 0)
            {
                return;
            }

            // Clearing isPaste re-arms ItemsPaste, which sets the flag on its first run and
            // refuses further pastes until the next copy.
            isPaste = false;

            // 複数アイテムコピー用モデルを作成
            VSSMultiObjectCopyModel multiObjectCopyModel = new VSSMultiObjectCopyModel();

            // Ids are processed in list order and the clipboard entries keep that order, which is
            // also the order ItemsPaste adds them in.
            foreach (string objId in objIdList)
            {
                // Blank ids and ids that MasterDataManager cannot resolve are dropped silently, so
                // the clipboard can hold fewer entries than ids were given.
                if (string.IsNullOrEmpty(objId))
                {
                    continue;
                }

                // アイテムをコピーモデルを作成
                VSSObjectCopyModel? clipboardModel = new VSSObjectCopyModel();

                //すべのから、オブジェクトを取得
                BaseObject? baseObject = MasterDataManager.Default.GetObject(objId);
                if (baseObject != null)
                {
                    // クリップボードの中に、商材に入る ObjName objectType Objectを設置する
                    clipboardModel.ObjectId = baseObject.ObjId;
                    clipboardModel.ObjectType = baseObject.ObjType;
                    clipboardModel.ObjName = baseObject.ObjName;

                    // The object is fetched again and cast to its concrete type; a cast that fails
                    // gives CloneJson a null, and Object becomes whatever CloneJson returns for
                    // it.
                    switch (baseObject.ObjType)
                    {
                        case ObjectTypes.ContentsOutline:
                            ContentsOutlineSimObject? contentsOutlineSimObject = MasterDataManager.Default.GetObject(objId) as ContentsOutlineSimObject;
                            clipboardModel.Object = ObjectUtils.CloneJson(contentsOutlineSimObject);
                            break;
                        case ObjectTypes.Camera:
                            CameraObject? cameraObject = MasterDataManager.Default.GetObject(objId) as CameraObject;
                            clipboardModel.Object = ObjectUtils.CloneJson(cameraObject);
                            break;
                        case ObjectTypes.Fmp:
                            FmpObject? fmpObject = MasterDataManager.Default.GetObject(objId) as FmpObject;
                            clipboardModel.Object = ObjectUtils.CloneJson(fmpObject);
                            break;
                        case ObjectTypes.Light:
                            LightObject? lightObject = MasterDataManager.Default.GetObject(objId) as LightObject;
                            clipboardModel.Object = ObjectUtils.CloneJson(lightObject);
                            break;
                        case ObjectTypes.Projector:
                            // Projectors use ProjectorObjectCopy instead of a JSON clone. Only the
                            // fields that method lists are carried over, and the paste path copies
                            // this instance again before adding it.
                            ProjectorObject? projectorObject = MasterDataManager.Default.GetObject(objId) as ProjectorObject;
                            // A failed cast still produces a default ProjectorObject here, because
                            // ProjectorObjectCopy builds one even for null input.
                            var projectorCopy = ProjectorObjectCopy(projectorObject);
                            clipboardModel.Object = projectorCopy;
                            break;
                        case ObjectTypes.Structure:
                            StructureObject? structureObject = MasterDataManager.Default.GetObject(objId) as StructureObject;
                            clipboardModel.Object = ObjectUtils.CloneJson(structureObject);
                            break;
                        case ObjectTypes.LedDisplay:
                            LedDisplayObject? ledDisplayObject = MasterDataManager.Default.GetObject(objId) as LedDisplayObject;
                            clipboardModel.Object = ObjectUtils.CloneJson(ledDisplayObject);
                            break;
                        // An unlisted type such as a layout collection still gets a clipboard
                        // entry with id, type and name, but its Object is never assigned.
                        default:
                            break;
                    }

                    // 複数アイテムコピー用モデルに、アイテムをコピーモデルを追加する
                    multiObjectCopyModel.Objects.Add(clipboardModel);
                }
            }

            // クリップボードに複数アイテムコピー用モデルを入れる
            Clipboard.SetDataObject(multiObjectCopyModel);
        }
        /// <summary>
        /// 複数アイテム貼り付け
        /// </summary>
        private void ItemsPaste()
        {
            // One paste is allowed per copy: the flag is set below and cleared again only by
            // ItemsCopy or by the limit case where nothing could be pasted.
            if (this.isPaste == true) { return; }

            // The flag is set before the clipboard is read, so the early returns below also leave
            // it set and later calls return at once until ItemsCopy runs again.
            this.isPaste = true;

            // 複数アイテムコピー用モデルを取得する
            IDataObject dataObject = Clipboard.GetDataObject();

            if (dataObject is null)
            {
                return;
            }

            VSSMultiObjectCopyModel? multiObjectCopyModel = null;

            if (dataObject.GetDataPresent(typeof(VSSMultiObjectCopyModel)))
            {
                multiObjectCopyModel = dataObject.GetData(typeof(VSSMultiObjectCopyModel)) as VSSMultiObjectCopyModel;
            }

            // An empty object list is treated the same as absent data.
            if (multiObjectCopyModel == null || multiObjectCopyModel.Objects.Count == 0)
            {
                return;
            }

            //アイテムの名称重複対応
            RenamePasteObjectName(multiObjectCopyModel.Objects);
            // PasteCount starts as the full entry count and is lowered to the number actually
            // accepted if a limit stops the loop.
            this.PasteCount = multiObjectCopyModel.Objects.Count;

            // count holds how many entries passed the name and limit checks; isInvalidName and
            // isMaxNumReached collect problems so each warning is shown once after the loop.
            int count = 0;  
            bool isInvalidName = false;
            bool isMaxNumReached = false;
            var objManagerInstance = MasterDataManager.Default;
            // The limits come from the global object-number settings, read once before the loop.
            GlobalObjNumMode ginstance = GlobalSettingModeService.Instance.globalObjNumMode;
            foreach (VSSObjectCopyModel? clipboardModel in multiObjectCopyModel.Objects)
            {
                if (clipboardModel == null)
                {
                    continue;
                }

                // The limit flag is set on the entry that hit the limit and checked on the next
                // pass, so the loop ends there and no later entry is tried, even one of a type
                // still below its own limit.
                if (isMaxNumReached)
                {
                    break;
                }

                try
                {
                    //アイテム名称を取得
                    string? pasteName = clipboardModel.ObjName;
                    // Entries with an empty name or a name longer than 35 characters are skipped
                    // without counting, for example a 36-character name; the warning for them is
                    // shown once after the loop.
                    if (string.IsNullOrEmpty(pasteName) || pasteName.Length > 35)
                    {
                        isInvalidName = true;
                        continue;
                    }

                    // isLower starts true, so a type without a case below, or a content area whose
                    // Object is not a ContentsOutlineSimObject, passes the limit check.
                    bool isLower = true;
                    int currentObjNum = 0;
                    int objNumMax = 0;
                    // カウント上限確認
                    switch (clipboardModel.ObjectType)
                    {
                        case ObjectTypes.Camera:
                            currentObjNum = objManagerInstance.GetObjectNum(ObjectTypes.Camera);
                            objNumMax = ginstance.Camera_Num;
                            isLower = currentObjNum < objNumMax;
                            break;
                        case ObjectTypes.Projector:
                            currentObjNum = objManagerInstance.GetObjectNum(ObjectTypes.Projector);
                            objNumMax = ginstance.Projector_Num;
                            isLower = currentObjNum < objNumMax;
                            break;
                        case ObjectTypes.Fmp:
                            currentObjNum = objManagerInstance.GetObjectNum(ObjectTypes.Fmp);
                            objNumMax = ginstance.Media_Num;
                            isLower = currentObjNum < objNumMax;
                            break;
                        case ObjectTypes.LedDisplay:
                            currentObjNum = objManagerInstance.GetObjectNum(ObjectTypes.LedDisplay);
                            objNumMax = ginstance.LedDisplay_Num;
                            isLower = currentObjNum < objNumMax;
                            break;
                        case ObjectTypes.Light:
                            currentObjNum = objManagerInstance.GetObjectNum(ObjectTypes.Light);
                            objNumMax = ginstance.Light_Num;
                            isLower = currentObjNum < objNumMax;
                            break;
                        // Layout collections are checked against Collection_Num, but the paste
                        // switch below has no case for them, so such an entry is counted and then
                        // falls to default.
                        case ObjectTypes.LayoutCollect:
                            currentObjNum = objManagerInstance.GetObjectNum(ObjectTypes.LayoutCollect);
                            objNumMax = ginstance.Collection_Num;
                            isLower = currentObjNum < objNumMax;
                            break;
                        case ObjectTypes.Structure:
                            currentObjNum = objManagerInstance.GetObjectNum(ObjectTypes.Structure);
                            objNumMax = ginstance.Structure_Num;
                            isLower = currentObjNum < objNumMax;
                            break;
                        case ObjectTypes.ContentsOutline:
                            // Content areas are limited per subtype: FMP areas use their own
                            // counter and Contentsarea_Media_Num, and every other subtype uses the
                            // projector content-area counter and Contentsarea_Projector_Num.
                            if (clipboardModel.Object is ContentsOutlineSimObject contentsModel)
                            {
                                if (contentsModel.ContentsOutlineTypes == ContentsOutlineTypes.FMP)
                                {
                                    currentObjNum = objManagerInstance.GetObjectNum(ObjectTypes.ContentsOutlineFMP);
                                    objNumMax = ginstance.Contentsarea_Media_Num;
                                }
                                else
                                {
                                    currentObjNum = objManagerInstance.GetObjectNum(ObjectTypes.ContentsOutlineProjector);
                                    objNumMax = ginstance.Contentsarea_Projector_Num;
                                }
                                isLower = currentObjNum < objNumMax;
                            }
                            break;
                    }

                    // If the very first accepted entry hits a limit, nothing was pasted, so
                    // isPaste is cleared to allow another attempt and PasteCount drops to 0;
                    // otherwise PasteCount becomes the number accepted so far, for example 2 when
                    // the third entry hits the limit.
                    if (!isLower)
                    {
                        if (count == 0)
                        {
                            isPaste = false;
                            this.PasteCount = 0;
                        }
                        else
                        {
                            this.PasteCount = count;
                        }

                        isMaxNumReached = true;
                        continue;
                    }

                    // count grows before the object is built, so an entry whose clone returns null
                    // or whose add throws is still counted as accepted.
                    count++;

                    // アイテムタイプに応じて貼り付けを行う
                    switch (clipboardModel.ObjectType)
                    {
                        // As in ItemPaste, each object is JSON-cloned from the clipboard entry and
                        // given the entry's name before it is added.
                        case ObjectTypes.ContentsOutline:
                            ContentsOutlineSimObject? mediaObject = ObjectUtils.CloneJson(clipboardModel.Object as ContentsOutlineSimObject);
                            if (mediaObject != null)
                            {
                                mediaObject.ObjName = pasteName;
                                switch (mediaObject.ContentsOutlineTypes)
                                {
                                    case ContentsOutlineTypes.Projector:
                                        AddContentAreaProjector(mediaObject);
                                        break;
                                    case ContentsOutlineTypes.FMP:
                                        AddContentArea(mediaObject);
                                        break;
                                }
                            }
                            break;

                        case ObjectTypes.Light:
                            LightObject? lightObject = ObjectUtils.CloneJson(clipboardModel.Object as LightObject);
                            if (lightObject != null)
                            {
                                lightObject.ObjName = pasteName;
                                // Unlike ItemPaste, lights are added through
                                // ObjectManager.AddVirtualLight.
                                ObjectManager.GetInstance().AddVirtualLight(lightObject);
                            }
                            break;

                        case ObjectTypes.Camera:
                            CameraObject? cameraObject = ObjectUtils.CloneJson(clipboardModel.Object as CameraObject);
                            if (cameraObject != null)
                            {
                                cameraObject.ObjName = pasteName;
                                ObjectManager.GetInstance().AddCamera(cameraObject);
                            }
                            break;

                        case ObjectTypes.Projector:
                            // As in ItemPaste, the projector stored by ItemsCopy is copied through
                            // ProjectorObjectCopy before it is added; the null-forgiving operator
                            // means a clipboard entry with no Object throws here and is swallowed
                            // by the catch.
                            ProjectorObject? projectorObject = clipboardModel.Object as ProjectorObject;
                            projectorObject = projectorObject is null ? null : ProjectorObjectCopy(projectorObject);
                            projectorObject!.ObjName = pasteName;
                            ObjectManager.GetInstance().AddVirtualProjector(projectorObject);
                            break;

                        case ObjectTypes.Fmp:
                            FmpObject? myMemorySharingFile = ObjectUtils.CloneJson(clipboardModel.Object as FmpObject);
                            if (myMemorySharingFile != null)
                            {
                                myMemorySharingFile.ObjName = pasteName;
                                ObjectManager.GetInstance().AddFMP(myMemorySharingFile);
                            }
                            break;

                        case ObjectTypes.Structure:
                            StructureObject? structureObject = ObjectUtils.CloneJson(clipboardModel.Object as StructureObject);
                            if (structureObject != null)
                            {
                                structureObject.ObjName = pasteName;
                                // Structures are dispatched by StructureType exactly as in
                                // ItemPaste; an unlisted type adds nothing.
                                switch (structureObject.StructureType)
                                {
                                    case StructureTypes.Cone:
                                        AddContentCone(structureObject);
                                        break;
                                    case StructureTypes.Cube:
                                        AddContentCube(structureObject);
                                        break;
                                    case StructureTypes.Cylinder:
                                        AddVirtualCylinder(structureObject);
                                        break;
                                    case StructureTypes.Diagram:
                                        AddContentDiagram(structureObject);
                                        break;
                                    case StructureTypes.Import:
                                        AddContentImport(structureObject);
                                        break;
                                    case StructureTypes.GeoSimImport:
                                        AddContentGeoSimImport(structureObject);
                                        break;
                                    case StructureTypes.Plane:
                                        AddContentPlane(structureObject);
                                        break;
                                    case StructureTypes.Pyramid:
                                        AddContentPyramid(structureObject);
                                        break;
                                    case StructureTypes.Screen:
                                        AddVirtualScreen(structureObject);
                                        break;
                                    case StructureTypes.Sphere:
                                        AddContentSphere(structureObject);
                                        break;
                                    case StructureTypes.Torus:
                                        AddVirtualTorus(structureObject);
                                        break;
                                    case StructureTypes.Human:
                                        AddContentHuman(structureObject);
                                        break;
                                }
                            }
                            break;

                        case ObjectTypes.LedDisplay:
                            LedDisplayObject? ledDisplayObject = ObjectUtils.CloneJson(clipboardModel.Object as LedDisplayObject);
                            if (ledDisplayObject != null)
                            {
                                ledDisplayObject.ObjName = pasteName;
                                ObjectManager.GetInstance().AddLedDisplay(ledDisplayObject);
                            }
                            break;

                        default:
                            break;
                    }
                }
                catch (Exception)
                {
                    // 例外処理
                }
            }

            // The invalid-name warning is informational here; its dialog result is not used.
            if (isInvalidName == true)
            {
                bool? isOk = new MessageBoxWindow(null,
                                        LanguageUtils.GetLanguageText("WM_CMS_EC_Title"),
                                        LanguageUtils.GetLanguageText("WM_CMS_EC_Content"),
                                        "",
                                        LanguageUtils.GetLanguageText("GL_Close"))
                { MessageIcon = MessageBoxWindow.IconType.Warning }.ShowDialog();
            }

            // The limit warning is shown after the entries before the limit have already been
            // added.
            if (isMaxNumReached)
            {
                MessageBoxWindow.ShowWarningDialog(null, ErrorCode.S_MaximumNumErrorCode, "");
            }
        }

        /// <summary>
        /// フィルタリングアウト
        /// </summary>
        /// <param name="sourceObjIdList">フィルタリングアウト対象のリスト</param>
        /// <returns>フィルタリングアウト後のリスト</returns>
        private List<string> FilterOutLayoutCollectChildObjectIds(List<string> sourceObjIdList)
        {
            // Null or empty input yields a new empty list rather than null.
            if (sourceObjIdList == null || sourceObjIdList.Count == 0)
            {
                return new List<string>();
            }

            // Ids are kept in input order and duplicates are preserved; an id is dropped only when
            // the tree check marks it as an item inside a selected layout collection.
            List<string> filterOutLstObjIdList = new List<string>();
            foreach (string itemObjId in sourceObjIdList)
            {
                // デバイス一覧からレイアウトコレクトを取得
                // グループ内アイテムかチェック
                bool isGroupInnerItem = false;
                // レイアウトコレクト内アイテムのチェックは、アイテム一覧のみ
                if (TreeRadioType == 0)
                {
                    // The flag starts false for each id and the traversal sets it to true only for
                    // a qualifying match.
                    TraverseCheckLayoutCollectChild(DeviceCollection, null, itemObjId, ref isGroupInnerItem);
                }

                // 対象外のアイテム以外がを追加リスト
                if (!isGroupInnerItem)
                {
                    filterOutLstObjIdList.Add(itemObjId);
                }
            }

            return filterOutLstObjIdList;
        }

        /// <summary>
        /// アイテムが選択されたレイアウトコレクトに所属しか判定する
        /// </summary>
        /// <param name="nodes">一覧データ</param>
        /// <param name="parentNode">親</param>
        /// <param name="targetObjId">判定するobjid</param>
        /// <param name="isGroupInnerItem">true:レイアウトコレクトに所属</param>
        private void TraverseCheckLayoutCollectChild(IEnumerable<TreeNodeViewModel> nodes, TreeNodeViewModel? parentNode, string targetObjId, ref bool isGroupInnerItem)
        {
            // Once an earlier branch has set the flag the search stops, so the ref flag also ends
            // the recursion.
            if (isGroupInnerItem == true)
                return;

            foreach (var node in nodes)
            {
                // Nodes that are not tree objects are skipped together with their children, since
                // the recursion below is never reached for them.
                if (node.TreeType != TreeTypes.TreeObject)
                {
                    continue;
                }

                // アイテムの場合
                if (node.ObjectID == targetObjId)
                {
                    // 遍历到直接节点的情况下，直接跳过
                    if (node.DeviceType == ObjectTypes.LayoutCollect)
                        return;


                    // 親が存在する場合
                    if (parentNode != null && parentNode.IsCollect)
                    {
                        // The item is marked only if every other tree occurrence of the same
                        // object agrees: an occurrence that is selected while its parent is not
                        // selected keeps it unmarked.
                        if (parentNode.IsCurrentSelected)
                        {
                            // 判定：親のグループ内すべてのアイテム（含階層を跨ぎ）を対象外にする
                            List<TreeNodeViewModel> InnerNode = FindListObjectInTree(DeviceCollection, node.ObjectID);
                            // すべて選択中の状態
                            bool isInnerAllSelect = true;
                            foreach (TreeNodeViewModel innerItem in InnerNode)
                            {
                                // 選択していないもの存在のみ
                                TreeNodeViewModel? parentInnerItem = null;
                                // FindNodeInTree locates each occurrence by its tree node id and
                                // reports its parent through the ref argument; an occurrence with
                                // no parent found cannot clear the flag.
                                TreeNodeViewModel? node1 = FindNodeInTree(DeviceCollection, innerItem.TreeNodeId, ref parentInnerItem);

                                // For example, if object X lies under selected collection A and
                                // also under unselected collection B where X itself is selected,
                                // the check here clears isInnerAllSelect and X stays in the list.
                                if (node1 != null && parentInnerItem != null && node1.IsCurrentSelected == true && parentInnerItem.IsCurrentSelected == false)
                                {
                                    isInnerAllSelect = false;
                                    break;
                                }
                            }

                            // 選択中の場合
                            if (isInnerAllSelect == true)
                            {
                                isGroupInnerItem = true;
                            }

                        }
                    }

                    // The first match at this level ends the scan of its siblings, and its
                    // children are not searched; a parent level still goes on to its next sibling
                    // unless the flag was set.
                    return;
                }

                // 子要素がある場合、再帰的に検索
                if (node.ChildDevice != null && node.ChildDevice.Any())
                {
                    // The current node becomes the parent for the recursive call, which is how a
                    // match knows which collection it sits in directly.
                    TraverseCheckLayoutCollectChild(node.ChildDevice, node, targetObjId, ref isGroupInnerItem);
                    if (isGroupInnerItem)
                    {
                        // A set flag is passed up through every level so the whole traversal
                        // unwinds.
                        return;
                    }
                }
            }
        }

        #endregion Item region
    }
}
