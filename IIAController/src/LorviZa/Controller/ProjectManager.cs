/*
 * Keeps one shared registry of controllers, sorted by controller type name and then by object id.
 * It also holds project details, UI zoom defaults and helpers that build and create per-object
 * folders under SaveFolder. The static instance returned by GetInstance is the usual entry point.
 * The constructor gives _controllerDict one empty bucket for each ControllerType. CreateController
 * builds a controller and files it in its type's bucket, GetController finds it by type or across
 * all buckets, and DeleteController releases and removes it. Clear puts the registry back to its
 * just-constructed state. Every path helper reads SaveFolder from the static instance, so
 * SaveFolder must be set there first.
 */
using GarvoLio.Data;
using LorviZa.Model;
using LorviZa.Service;
using System;
using System.Collections.Generic;
using System.IO;

namespace LorviZa.Controller
{
    public class ProjectManager
    {
        /// <summary>
        /// Starting zoom for CameraUIInfo; CONTENTS_SCALE below does the same for ContentsUIInfo.
        /// </summary>
        public const double CAMERA_SCALE = 0.15;
        public const double CONTENTS_SCALE = 0.1;

        /// <summary>
        /// Starting values behind the manual adjust, geometry and screen zoom properties; nothing
        /// in this class reads them, and only those property setters change them.
        /// </summary>
        private double _manualAdjustScale = 0.25;
        private double _manualProjectorAdjustScale = 0.1;
        private double _manualGeoScale = 0.25;
        private double _manualProjectorGeoScale = 0.1;
        private double _screenScale = 0.1;


        /// <summary>
        /// Nested map with a string outer key and a string inner key; nothing in this class adds to
        /// it, so callers fill it through BeforeAutoAdjustFmpSettings.
        /// </summary>
        private Dictionary<string, Dictionary<string, IIAPjCmdValueSet>> _beforeAutoAdjustFmpSettings = new Dictionary<string, Dictionary<string, IIAPjCmdValueSet>>();

        /// <summary>
        /// Same shape as the FMP map above, exposed through BeforeAutoAdjustProjectorSettings and
        /// likewise filled only by callers.
        /// </summary>
        private Dictionary<string, Dictionary<string, IIAPjCmdValueSet>> _beforeAutoAdjustProjectorSettings = new Dictionary<string, Dictionary<string, IIAPjCmdValueSet>>();

        public string ProjectName { get; set; }

        public DateTime CreateTime { get; set; }

        public DateTime UpdateTime { get; set; }

        public string SaveFolder { get; set; }

        /// <summary>
        /// Starts true for every new ProjectManager; nothing in this class sets it to false.
        /// </summary>
        public bool IsNewProject { get; set; } = true;

        /// <summary>
        /// Each UI info starts with an empty scroll list rather than null, so callers can add
        /// positions without checking first.
        /// </summary>
        public ScaleOrScrollPosation ContentsUIInfo { get; set; } = new ScaleOrScrollPosation()
        {
            Scale = CONTENTS_SCALE,
            ScrollPosations = new List<ScrollPosation>()
        };
        public ScaleOrScrollPosation CameraUIInfo { get; set; } = new ScaleOrScrollPosation()
        {
            Scale = CAMERA_SCALE,
            ScrollPosations = new List<ScrollPosation>()
        };

        /// <summary>
        /// Numbering starts at 1, so default(ControllerType) is 0 and is not a member; 0.ToString()
        /// gives "0", which has no bucket in _controllerDict.
        /// </summary>
        public enum ControllerType
        {
            ProjectorController = 1,
            StructureController,
            CameraController,
            FmpController,
            LedHubController,
            MarkerGroupController,
            MarkerController,
            ContentOutlineController,
            StageController,
            LightController,
            SceneController,
            VisualProjectorController,
            ContentOutlineSimController,
            LedDisplayController,
            DimensionController,
            CollectController,
        }
        
        public double ManualAdjustScale
        {
            get { return _manualAdjustScale; }
            set { _manualAdjustScale = value; }
        }

        public double ManualProjectorAdjustScale
        {
            get { return _manualProjectorAdjustScale; }
            set { _manualProjectorAdjustScale = value; }
        }

        public double ManualGeoScale
        {
            get { return _manualGeoScale; }
            set { _manualGeoScale = value; }
        }

        public double ManualProjectorGeoScale
        {
            get { return _manualProjectorGeoScale; }
            set { _manualProjectorGeoScale = value; }
        }

        public double ScreenScale
        {
            get { return _screenScale; }
            set { _screenScale = value; }
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so changes made through it land in
        /// _beforeAutoAdjustFmpSettings itself.
        /// </summary>
        public Dictionary<string,Dictionary<string, IIAPjCmdValueSet>> BeforeAutoAdjustFmpSettings => _beforeAutoAdjustFmpSettings;

        public Dictionary<string, Dictionary<string, IIAPjCmdValueSet>> BeforeAutoAdjustProjectorSettings => _beforeAutoAdjustProjectorSettings;

        #region 管理器实例获取入口
        /// <summary>
        /// Built by the static initializer before first use, so GetInstance never returns null; the
        /// public constructor can still make separate instances, and those have their own
        /// controller registry.
        /// </summary>
        private static ProjectManager sInstance = new ProjectManager();

        public static ProjectManager GetInstance()
        {
           return sInstance;
        }

        /// <summary>
        /// Outer key is a ControllerType name from ToString(), inner key is an object id; the outer
        /// dictionary also serves as the lock for every registry access in this class except
        /// CreateController's lookup and Clear.
        /// </summary>
        private Dictionary<string, Dictionary<string, BaseController>> _controllerDict = new Dictionary<string, Dictionary<string, BaseController>>();

        /// <summary>
        /// Adds one empty bucket for each of the 16 ControllerType members, so looking up any
        /// defined type by name finds a bucket.
        /// </summary>
        public ProjectManager()
        { 
            _controllerDict.Add(ControllerType.ProjectorController.ToString(), new Dictionary<string, BaseController>());
            _controllerDict.Add(ControllerType.StructureController.ToString(), new Dictionary<string, BaseController>());
            _controllerDict.Add(ControllerType.CameraController.ToString(), new Dictionary<string, BaseController>());
            _controllerDict.Add(ControllerType.FmpController.ToString(), new Dictionary<string, BaseController>());
            _controllerDict.Add(ControllerType.LedHubController.ToString(), new Dictionary<string, BaseController>());
            _controllerDict.Add(ControllerType.MarkerGroupController.ToString(), new Dictionary<string, BaseController>());
            _controllerDict.Add(ControllerType.MarkerController.ToString(), new Dictionary<string, BaseController>());
            _controllerDict.Add(ControllerType.ContentOutlineController.ToString(), new Dictionary<string, BaseController>());
           _controllerDict.Add(ControllerType.StageController.ToString(), new Dictionary<string, BaseController>());
           _controllerDict.Add(ControllerType.LightController.ToString(), new Dictionary<string, BaseController>());
           _controllerDict.Add(ControllerType.SceneController.ToString(), new Dictionary<string, BaseController>());
           _controllerDict.Add(ControllerType.VisualProjectorController.ToString(), new Dictionary<string, BaseController>());
           _controllerDict.Add(ControllerType.ContentOutlineSimController.ToString(), new Dictionary<string, BaseController>());
           _controllerDict.Add(ControllerType.LedDisplayController.ToString(), new Dictionary<string, BaseController>());
           _controllerDict.Add(ControllerType.DimensionController.ToString(), new Dictionary<string, BaseController>());
           _controllerDict.Add(ControllerType.CollectController.ToString(), new Dictionary<string, BaseController>());
        }
        #endregion

        #region 各种Controller入口
        /// <summary>
        /// Looks only in the bucket for the given type; an empty or null id, or an id filed under
        /// another type, gives null.
        /// </summary>
        public BaseController GetController(ControllerType controllerType, string objectId)
        {
            lock (_controllerDict)
            {
                // The indexer throws KeyNotFoundException for a value that is not a defined
                // member, such as (ControllerType)0.
                var singleTypeControllerDict = _controllerDict[controllerType.ToString()];
                // IsNullOrEmpty comes first so that a null id never reaches ContainsKey, which
                // would throw ArgumentNullException.
                if (!string.IsNullOrEmpty(objectId) && singleTypeControllerDict.ContainsKey(objectId))
                {
                    return singleTypeControllerDict[objectId];
                }
                return null;
            }
        }

        /// <summary>
        /// 根据ObjectID获取Controller
        /// </summary>
        /// <param name="objectId"></param>
        /// <returns></returns>
        public BaseController GetController(string objectId)
        {
            BaseController controller = null;
            // Returning early on a null or empty id avoids the ArgumentNullException that
            // ContainsKey would throw on null.
            if (string.IsNullOrEmpty(objectId))
            {
                return controller;
            }
            lock (_controllerDict)
            {
                // Searches every type bucket and stops at the first that holds the id; if one id
                // was filed under two types, only one of them is returned.
                foreach (var controllerTypeItem in _controllerDict)
                {
                    if (controllerTypeItem.Value.ContainsKey(objectId))
                    {
                        controller = controllerTypeItem.Value[objectId];
                        break;
                    }
                }
            }
            return controller;
        }

        /// <summary>
        /// Builds the controller that matches the type, stamps it with objectId and files it in
        /// that type's bucket. A type with no case leaves controller null, so nothing is filed and
        /// null is returned.
        /// </summary>
        public BaseController CreateController(ControllerType controllerType, string objectId)
        {
            // Bucket is fetched before the switch, so an undefined type throws
            // KeyNotFoundException before any controller is built.
            var singleTypeControllerDict = _controllerDict[controllerType.ToString()];
            BaseController controller = null;
            switch (controllerType)
            {
                case ControllerType.ProjectorController:
                    controller = new ProjectorController();
                    break;
                case ControllerType.StructureController:
                    controller = new StructureController();
                    break;
                case ControllerType.CameraController:
                    controller = new CameraController();
                    break;
                case ControllerType.FmpController:
                    controller = new FmpController();
                    break;
                case ControllerType.LedHubController:
                    controller = new LedHubController();
                    break;
                case ControllerType.MarkerGroupController:
                    controller = new MarkerGroupController();
                    break;
                case ControllerType.MarkerController:
                    controller = new MarkerController();
                    break;
                case ControllerType.ContentOutlineController:
                    controller = new ContentOutlineController();
                    break;
                case ControllerType.ContentOutlineSimController:
                    controller = new ContentOutlineSimController();
                    break;
                case ControllerType.StageController:
                    controller = new IIAController.Controller.StageController();
                    break;
                case ControllerType.LightController:
                    controller = new IIAController.Controller.LightController();
                    break;
                case ControllerType.SceneController:
                    controller = new IIAController.Controller.SceneController();
                    break;
                case ControllerType.LedDisplayController:
                    controller = new IIAController.Controller.LedDisplayController();
                    break;
                case ControllerType.DimensionController:
                    controller = new IIAController.Controller.DimensionController();
                    break;
                case ControllerType.CollectController:
                    controller = new IIAController.Controller.CollectController();
                    break;
            }
            if (controller != null)
            {
                lock (_controllerDict)
                {
                    // Objectid is set before Add, so if the id is already in this bucket Add
                    // throws ArgumentException and the new controller is left with its id set but
                    // not filed; a null id makes Add throw ArgumentNullException.
                    controller.Objectid = objectId;
                    singleTypeControllerDict.Add(objectId, controller);
                }
            }
            return controller;
        }

        /// <summary>
        /// Removes the controller from the first bucket that holds the id, after calling its
        /// Release; an unknown, null or empty id does nothing.
        /// </summary>
        public void DeleteController(string objectId)
        {
            if (string.IsNullOrEmpty(objectId))
            {
                return;
            }
            lock (_controllerDict)
            {
                foreach (var controllerTypeItem in _controllerDict)
                {
                    if (controllerTypeItem.Value.ContainsKey(objectId))
                    {
                        // Release runs while the controller is still filed and the lock is held,
                        // and Remove comes after it.
                        controllerTypeItem.Value[objectId].Release();
                        controllerTypeItem.Value.Remove(objectId);
                        break;
                    }
                }
            }
        }
        #endregion

        #region 本地保存路径
        public string GetWorkspace()
        {
            // Built with a Windows backslash; SaveFolder "D:\Proj" gives "D:\Proj\workspace". A
            // null SaveFolder concatenates as empty and gives "\workspace", and there is no
            // trailing separator here, unlike the per-object helpers.
            var folder = sInstance.SaveFolder + "\\" + "workspace";
            if (!Directory.Exists(folder))
            {
                // CreateDirectory also creates any missing parent folders, such as SaveFolder
                // itself.
                Directory.CreateDirectory(folder);
            }
            return folder;
        }
        /// <summary>
        /// 根据FMP设备ID获取FMP设备运行时文件夹路径
        /// </summary>
        /// <param name="decId"></param>
        /// <returns></returns>
        public string GetFmpspaceById(string decId)
        {
            // decId "abc" with SaveFolder "D:\Proj" gives "D:\Proj\OnSite\abc\"; an empty decId
            // gives the same folder as GetFmpspaceOnSite plus one more backslash.
            var folder = sInstance.SaveFolder + "\\" + "OnSite" + "\\" + decId + "\\";
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            return folder;
        }

        public string GetFmpspaceOnSite()
        {
            // Parent of every per-device OnSite folder made by GetFmpspaceById and GetFmpSpace.
            var folder = sInstance.SaveFolder + "\\" + "OnSite" + "\\";
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            return folder;
        }

        public string GetFmpSpace(FmpOutput fmpOutput)
        {
            // Same folder that GetFmpspaceById returns for fmpOutput.ObjId, and that
            // GetObjectSpace returns for an object that is not 3D.
            var folder = sInstance.SaveFolder + "\\" + "OnSite" + "\\" + fmpOutput.ObjId + "\\";
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            return folder;
        }

        public string GetSimFmpSpace(FmpOutput fmpOutput)
        {
            // ObjId "abc" gives "D:\Proj\Sim\FMP\abc\", the same folder GetSimFmpspaceById returns
            // for "abc".
            var folder = sInstance.SaveFolder + "\\" + "Sim" + "\\" + "FMP" + "\\" + fmpOutput.ObjId + "\\";
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            return folder;
        }

        public string GetSimFmpspaceById(string decId)
        {
            // The by-id form of GetSimFmpSpace, using the same folder layout.
            var folder = sInstance.SaveFolder + "\\" + "Sim" + "\\" + "FMP" + "\\" + decId + "\\";
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            return folder;
        }

        public string GetObjectSpace(BaseObject baseObject)
        {
            //默认模式下和观测模式下文件夹路径一致
            string folder = sInstance.SaveFolder + "\\" + "OnSite" + "\\" + baseObject.ObjId + "\\";
            // Objects that are not 3D keep the OnSite folder set above. A 3D object is sent to a
            // SIM subfolder picked by its type, with its id as the last level.
            if (baseObject.Is3DObject)
            {
                switch (baseObject.ObjType)
                {
                    case ObjectTypes.Marker:
                        folder = sInstance.SaveFolder + "\\" + "SIM" + "\\" + "Image" + "\\" + baseObject.ObjId + "\\";
                        break;
                    case ObjectTypes.ContentsOutline:
                        folder = sInstance.SaveFolder + "\\" + "SIM" + "\\" + "ContentsArea" + "\\" + baseObject.ObjId + "\\";
                        break;
                    case ObjectTypes.Fmp:
                        folder = sInstance.SaveFolder + "\\" + "SIM" + "\\" + "FMP" + "\\" + baseObject.ObjId + "\\";
                        break;
                    case ObjectTypes.Projector:
                        folder = sInstance.SaveFolder + "\\" + "SIM" + "\\" + "Projector" + "\\" + baseObject.ObjId + "\\";
                        break;
                    case ObjectTypes.Camera:
                        folder = sInstance.SaveFolder + "\\" + "SIM" + "\\" + "Camera" + "\\" + baseObject.ObjId + "\\";
                        break;
                    // A 3D Scene gets one shared Scene folder with no id level, so every scene
                    // object maps to the same place, the folder GetScenePath also returns.
                    case ObjectTypes.Scene:
                        folder = sInstance.SaveFolder + "\\" + "SIM" + "\\" + "Scene" + "\\";
                        break;
                    // 3D types without their own case go directly under SIM by id, for example
                    // "D:\Proj\SIM\abc\".
                    default:
                        folder = sInstance.SaveFolder + "\\" + "SIM" + "\\" + baseObject.ObjId + "\\";
                        break;
                }
            }
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            return folder;
        }

        /// <summary>
        /// 获取云端对接文件夹路径
        /// </summary>
        /// <returns></returns>
        public string GetThumbnailPath()
        {
            // Path.Combine throws ArgumentNullException if SaveFolder is null, unlike the
            // concatenating helpers above.
            var folder = Path.Combine(sInstance.SaveFolder, "CMS", "THUMBNAIL");
            // A plain file sitting at the folder path would stop CreateDirectory, so it is deleted
            // first.
            if (File.Exists(folder))
            {
                File.Delete(folder);
            }
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            // Separator is added only after the folder exists, so callers can append a file name
            // directly.
            folder += "\\";
            return folder;
        }

        /// <summary>
        /// 获取场景文件夹路径
        /// </summary>
        /// <returns></returns>
        public string GetScenePath()
        {
            var folder = Path.Combine(sInstance.SaveFolder, "SIM", "Scene");
            // Unlike the sibling helpers, this body is wrapped so that file-system errors do not
            // escape.
            try
            {
                if (File.Exists(folder))
                {
                    File.Delete(folder);
                }
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                // If any call above throws, the catch returns the path without this trailing
                // backslash and the folder may not exist.
                folder += "\\";
            }
            catch (Exception)
            {
            }
            return folder;
        }

        /// <summary>
        /// 获取截图文件夹路径
        /// </summary>
        /// <returns></returns>
        public string GetScreenshotPath()
        {
            // Same file-delete, create, then append-separator steps as GetThumbnailPath, rooted at
            // SIM\Screenshot.
            var folder = Path.Combine(sInstance.SaveFolder, "SIM", "Screenshot");
            if (File.Exists(folder))
            {
                File.Delete(folder);
            }
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            folder += "\\";
            return folder;
        }

        /// <summary>
        /// 获取凡例相机文件夹路径
        /// </summary>
        /// <returns></returns>
        public string GetCameraCapturePath()
        {
            // Same steps as GetScreenshotPath, rooted at SIM\CameraCapture.
            var folder = Path.Combine(sInstance.SaveFolder, "SIM", "CameraCapture");
            if (File.Exists(folder))
            {
                File.Delete(folder);
            }
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            folder += "\\";
            return folder;
        }
        #endregion
        /// <summary>
        /// Drops every registered controller and adds back the same 16 empty buckets as the
        /// constructor, so lookups by type keep working afterward; project details, scales and the
        /// before-auto-adjust maps are left as they are.
        /// </summary>
        public void Clear()
        {
            _controllerDict.Clear();
            _controllerDict.Add(ControllerType.ProjectorController.ToString(), new Dictionary<string, BaseController>());
            _controllerDict.Add(ControllerType.StructureController.ToString(), new Dictionary<string, BaseController>());
            _controllerDict.Add(ControllerType.CameraController.ToString(), new Dictionary<string, BaseController>());
            _controllerDict.Add(ControllerType.FmpController.ToString(), new Dictionary<string, BaseController>());
            _controllerDict.Add(ControllerType.LedHubController.ToString(), new Dictionary<string, BaseController>());
            _controllerDict.Add(ControllerType.MarkerGroupController.ToString(), new Dictionary<string, BaseController>());
            _controllerDict.Add(ControllerType.MarkerController.ToString(), new Dictionary<string, BaseController>());
            _controllerDict.Add(ControllerType.ContentOutlineController.ToString(), new Dictionary<string, BaseController>());
            _controllerDict.Add(ControllerType.StageController.ToString(), new Dictionary<string, BaseController>());
            _controllerDict.Add(ControllerType.LightController.ToString(), new Dictionary<string, BaseController>());
            _controllerDict.Add(ControllerType.SceneController.ToString(), new Dictionary<string, BaseController>());
            _controllerDict.Add(ControllerType.VisualProjectorController.ToString(), new Dictionary<string, BaseController>());
            _controllerDict.Add(ControllerType.ContentOutlineSimController.ToString(), new Dictionary<string, BaseController>());
            _controllerDict.Add(ControllerType.LedDisplayController.ToString(), new Dictionary<string, BaseController>());
            _controllerDict.Add(ControllerType.DimensionController.ToString(), new Dictionary<string, BaseController>());
            _controllerDict.Add(ControllerType.CollectController.ToString(), new Dictionary<string, BaseController>());
        }
    }
}
