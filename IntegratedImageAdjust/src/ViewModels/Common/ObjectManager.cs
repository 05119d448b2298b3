/*
 * Creates the scene's structures, lights, stages, content areas and devices, and makes them known
 * to the rest of the program through one shared instance. Many add methods follow the same path.
 * They compare the MasterDataManager count for a type with its limit in GlobalSettingModeService,
 * build the object through IIAObjectFactory, and may take values and copied image or model files
 * from a source object. They then hand the object to CreateObjectMsg, and the reply handler clears
 * ConfigInfo.IsCreate and broadcasts a DeviceTreeUpdateMessage. Camera, projector, FMP and LED
 * methods read a native handle from the reply and set up a controller obtained from
 * ProjectManager. The GeoSim import parses a CSV of projectors and cameras, maps its names through
 * JSON tables, converts XYZ rotations one at a time through the two static callback fields, and
 * creates the whole batch under a progress dialog.
 */
using GarvoLio.Data;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using IIAController.Controller;
using LorviZa.CommunicationMsg;
using static LorviZa.Common.CommonGlobal;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Services.Contracts;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.Pages.Object.Device.Camera;
using LorviZa.Views.Pages;
using LorviZa.Views.Windows;
using ProjectorSettingSimulator.ProjectorModel;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Media;
using Wpf.Ui.Mvvm.Contracts;
using static LorviZa.Controller.ProjectManager;
using static LorviZa.IntegratedImageAdjust.App;
using static LorviZa.Utilities.LanguageUtils;
using static LorviZa.Utilities.PopWindowHelper;
using static LorviZa.Utilities.Utilities;
using Camera = GarvoLio.Data.Camera3DInformation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorviZa.Services;
using LorviZa.SingletonModel;
using LorviZa.Common;
using System.Threading;

namespace LorviZa.ViewModels.Common
{
    public class ObjectManager
    {
        /// <summary>
        /// The single shared instance, built by the static field initializer. Its constructor
        /// resolves the services below at that moment, so whatever App.GetService returns then is
        /// what every caller of GetInstance works with from that point on.
        /// </summary>
        private static ObjectManager sInstance = new ObjectManager();

        /// <summary>
        /// Projector step of the sequential rotation conversion in the GeoSim import. It is static
        /// so the delegate can pass itself to convertRotation as the callback for the next step.
        /// Each import overwrites it with a new delegate.
        /// </summary>
        private static Action<int> callback_p = null;

        /// <summary>
        /// Camera counterpart of callback_p. It is only started once every projector conversion of
        /// the same import has replied.
        /// </summary>
        private static Action<int> callback_c = null;

        /// <summary>
        /// Static method to get the singleton instance of ObjectManager.
        /// </summary>
        /// <returns></returns>
        public static ObjectManager GetInstance()
        {
            // No lock and no lazy creation are involved, because the instance already exists by
            // the time any caller can reach this method.
            return sInstance;
        }

        /// <summary>
        /// IPopupWindowService private variable
        /// </summary>
        private IPopupWindowService? _popupWindowService;

        /// <summary>
        /// IIAMainWindow private variable
        /// </summary>
        private INavigationWindow? _iiaMainWindow;

        /// <summary>
        /// ModelDataLoader private variable
        /// </summary>
        private ModelDataLoader? _modelDataLoader;

        /// <summary>
        /// ObjectManager Constructor
        /// </summary>
        public ObjectManager()
        {
            // The three services are looked up once. If a lookup gives null, the dialog methods
            // below quietly do nothing, and the GeoSim import and the projector copy return early,
            // because each of them checks its field before use.
            _popupWindowService = App.GetService<IPopupWindowService>();
            _iiaMainWindow = App.GetService<INavigationWindow>();
            _modelDataLoader = App.GetService<ModelDataLoader>();
        }

        /// <summary>
        /// AddVirtualCamera method
        /// </summary>
        public void AddVirtualCamera()
        {
            // The check uses >=, so a new camera is refused once the current count equals the
            // limit. With a Camera_Num of 8, eight existing cameras show the warning and no dialog
            // opens, while seven let the dialog open.
            if (MasterDataManager.Default.GetObjectNum(ObjectTypes.Camera) >= GlobalSettingModeService.Instance.globalObjNumMode.Camera_Num)
            {
                MessageBoxWindow.ShowWarningDialog(null, ErrorCode.S_MaximumNumErrorCode);
                return;
            }
            // Opening the add dialog needs both the popup service and the main navigation window.
            // If either is null, the call returns with no message at all.
            if (_popupWindowService != null && _iiaMainWindow != null)
            {
                // The popup is chosen by its window type and receives null as its second argument,
                // so nothing about a source object is passed in.
                _popupWindowService.ShowDialog<AddVirtualCameraPopWindow>(_iiaMainWindow!, null);
            }
        }

        /// <summary>
        /// AddVirtualProjector method
        /// </summary>
        public void AddVirtualProjector()
        {
            // This overload takes no arguments and only opens a dialog. The overload further down
            // takes a source ProjectorObject and creates the projector directly.
            if (MasterDataManager.Default.GetObjectNum(ObjectTypes.Projector) >= GlobalSettingModeService.Instance.globalObjNumMode.Projector_Num)
            {
                MessageBoxWindow.ShowWarningDialog(null, ErrorCode.S_MaximumNumErrorCode);
                return;
            }
            if (_popupWindowService != null && _iiaMainWindow != null)
            {
                _popupWindowService.ShowDialog<AddVirtualProjectorPopWindow>(_iiaMainWindow!, null);
            }
        }

        /// <summary>
        /// AddVirtualFMP method
        /// </summary>
        public void AddVirtualFMP()
        {
            // FMP devices are counted against Media_Num rather than a limit of their own, using
            // the same >= rule.
            if (MasterDataManager.Default.GetObjectNum(ObjectTypes.Fmp) >= GlobalSettingModeService.Instance.globalObjNumMode.Media_Num)
            {
                MessageBoxWindow.ShowWarningDialog(null, ErrorCode.S_MaximumNumErrorCode);
                return;
            }

            if (_popupWindowService != null && _iiaMainWindow != null)
            {
                _popupWindowService.ShowDialog<AddVirtualFMPPopWindow>(_iiaMainWindow!, null);
            }
        }

        /// <summary>
        /// AddVirtualLedDisplay method
        /// </summary>
        public void AddVirtualLedDisplay()
        {
            // Without the LED display data file, the method returns before the limit check and
            // shows no warning, so the user sees nothing happen.
            if (!LedDisplayModel.IsLedDisplayJsonFileExist())
            {
                return;
            }

            // This is only reached when the data file exists. The count is compared with
            // LedDisplay_Num using the same >= rule as the other add methods.
            if (MasterDataManager.Default.GetObjectNum(ObjectTypes.LedDisplay) >= GlobalSettingModeService.Instance.globalObjNumMode.LedDisplay_Num)
            {
                MessageBoxWindow.ShowWarningDialog(null, ErrorCode.S_MaximumNumErrorCode);
                return;
            }

            if (_popupWindowService != null && _iiaMainWindow != null)
            {
                _popupWindowService.ShowDialog<AddVirtualLedDisplayPopWindow>(_iiaMainWindow!, null);
            }
        }

        /// <summary>
        /// AddVirtualScreen method
        /// </summary>
        public void AddVirtualScreen(StructureObject? structureObject = null)
        {
            // Screens, shapes, planes, diagrams and human figures all share Structure_Num, so they
            // draw from one pool. With a limit of 20 and 20 structures of any kind present, no
            // screen is added.
            if (MasterDataManager.Default.GetObjectNum(ObjectTypes.Structure) >= GlobalSettingModeService.Instance.globalObjNumMode.Structure_Num)
            {
                MessageBoxWindow.ShowWarningDialog(null, ErrorCode.S_MaximumNumErrorCode);
                return;
            }
            // If the source has a base map, the texture is copied into the new object's Image
            // folder and given a "\\?\" long-path prefix for creation. The callback then replaces
            // it with the plain copied path, which stays empty when there was no source texture.
            string descFilePath = "";
            string srcFilePath = "";
            var objScreen = new StructureObject();
            objScreen.StructureType = StructureTypes.Screen;
            // The factory receives a template whose only field set here is StructureType. The
            // returned object, not the template, is what gets configured and sent. A null result,
            // or one that is not a StructureObject, ends the method without a message.
            var ScreenObj = IIAObjectFactory.Default.CreateObject(objScreen) as StructureObject;
            if (ScreenObj != null)
            {
                // A blank screen prefab and fresh properties are the defaults. When a source
                // object is given, both are replaced by the source's own prefab and properties a
                // few lines further down.
                ScreenObj.StructurePrefab = new GarvoLio.Data.StructureScreen();
                ScreenObj.StructurePropertiesPrefab = new StructureProperties();

                if (structureObject != null)
                {
                    // A copy keeps the new object's factory-assigned ObjId while taking the
                    // source's name, placement, shape and prefabs. Unlike the shape methods below,
                    // a screen copy keeps the source's color.
                    ScreenObj.ObjName = structureObject.ObjName;
                    ScreenObj.ConfigInfo = structureObject.ConfigInfo;
                    ScreenObj.ShapeInfo = structureObject.ShapeInfo;
                    ScreenObj.StructurePrefab = structureObject.StructurePrefab;
                    ScreenObj.StructurePropertiesPrefab = structureObject.StructurePropertiesPrefab;
                    if (!string.IsNullOrEmpty(ScreenObj.StructurePropertiesPrefab.BaseMapPath))
                    {
                        // The stored BaseMapPath is resolved to a full path in the source object's
                        // Image folder, keyed by the source ObjId. CopyFileToDesc then places the
                        // file under the new ObjId, and its return value is what the reply handler
                        // stores later.
                        srcFilePath = Utilities.Utilities.getPathFromFileName(ScreenObj.StructurePropertiesPrefab.BaseMapPath, "Image", structureObject.ObjId);
                        descFilePath = Utilities.Utilities.CopyFileToDesc(srcFilePath, "Image", ScreenObj.ObjId);
                        // The prefixed path is only used while the object is being created,
                        // because the callback restores descFilePath.
                        ScreenObj.StructurePropertiesPrefab.BaseMapPath = "\\\\?\\" + Utilities.Utilities.getPathFromFileName(descFilePath, "Image", ScreenObj.ObjId);
                    }
                }
                // The create request carries the object with the prefixed path. The lambda is the
                // reply handler and works on the captured ScreenObj and descFilePath.
                CommunicationMsgManager.Default.GetMessage<CreateObjectMsg>().CreateObjectWpf(ScreenObj, (value) =>
                {
                    // The reply must be a boxed bool for this cast, because unboxing accepts no
                    // other type and fails on null.
                    bool result = (bool)value;
                    // This runs before the result is checked, so the prefixed path is replaced on
                    // failure as well as on success.
                    ScreenObj.StructurePropertiesPrefab.BaseMapPath = descFilePath;

                    if (result)
                    {
                        // IsCreate is cleared only after a successful reply. A failed creation
                        // leaves it set and sends no tree update.
                        ScreenObj.ConfigInfo.IsCreate = false;
                        var message = new DeviceTreeUpdateMessage
                        {
                            DeviceType = ObjectTypes.Structure,
                            Device = ScreenObj,
                            ParentId = string.Empty
                        };
                        // With WeakReferenceMessenger, only recipients registered for this message
                        // type under the DeviceTreeUpadate token receive it. The empty ParentId
                        // gives the new structure no parent.
                        WeakReferenceMessenger.Default.Send<DeviceTreeUpdateMessage, string>(message, MessageToken.DeviceTreeUpadate);
                    }
                });
            }
        }

        /// <summary>
        /// AddVirtualTorus method
        /// </summary>
        public void AddVirtualTorus(StructureObject? structureObject = null)
        {
            // The torus counts toward the same Structure_Num pool as screens and every other
            // structure kind.
            if (MasterDataManager.Default.GetObjectNum(ObjectTypes.Structure) >= GlobalSettingModeService.Instance.globalObjNumMode.Structure_Num)
            {
                MessageBoxWindow.ShowWarningDialog(null, ErrorCode.S_MaximumNumErrorCode);
                return;
            }
            string srcFilePath = "";
            string descFilePath = "";
            var objTorus = new StructureObject();
            objTorus.StructureType = StructureTypes.Torus;
            // Created from a template marked StructureTypes.Torus. Only a StructureObject result
            // goes any further.
            var torusObj = IIAObjectFactory.Default.CreateObject(objTorus) as StructureObject;
            if (torusObj != null)
            {
                torusObj.StructurePrefab = new StructureTorus();
                torusObj.StructurePropertiesPrefab = new StructureProperties();
                if (structureObject != null)
                {
                    // With a source torus, the name, placement, shape and both prefabs come from
                    // it and replace the defaults set just above, while the new ObjId is kept.
                    torusObj.ObjName = structureObject.ObjName;
                    torusObj.ConfigInfo = structureObject.ConfigInfo;
                    torusObj.ShapeInfo = structureObject.ShapeInfo;
                    torusObj.StructurePrefab = structureObject.StructurePrefab;
                    torusObj.StructurePropertiesPrefab = structureObject.StructurePropertiesPrefab;

                    // Copies of shapes always get an opaque white tint, whatever color the source
                    // had.
                    torusObj.StructurePropertiesPrefab.Color = new(255,255,255,255);

                    if (!string.IsNullOrEmpty(torusObj.StructurePropertiesPrefab.BaseMapPath))
                    {
                        // The texture is looked up in the source's Image folder and copied to a
                        // file under the new torus's own ObjId, so the two objects do not point at
                        // the same file path.
                        srcFilePath = Utilities.Utilities.getPathFromFileName(torusObj.StructurePropertiesPrefab.BaseMapPath, "Image", structureObject.ObjId);
                        descFilePath = Utilities.Utilities.CopyFileToDesc(srcFilePath, "Image", torusObj.ObjId);
                        torusObj.StructurePropertiesPrefab.BaseMapPath = "\\\\?\\" + Utilities.Utilities.getPathFromFileName(descFilePath, "Image", torusObj.ObjId);
                    }
                }
                CommunicationMsgManager.Default.GetMessage<CreateObjectMsg>().CreateObjectWpf(torusObj, (value) =>
                {
                    bool result = (bool)value;
                    // With no source object, descFilePath is still empty here, so this writes an
                    // empty string over the default properties' BaseMapPath.
                    torusObj.StructurePropertiesPrefab.BaseMapPath = descFilePath;

                    if (result)
                    {
                        torusObj.ConfigInfo.IsCreate = false;
                        var message = new DeviceTreeUpdateMessage
                        {
                            DeviceType = ObjectTypes.Structure,
                            Device = torusObj,
                            ParentId = string.Empty
                        };
                        // Recipients of the tree update receive the created torus object itself as
                        // Device.
                        WeakReferenceMessenger.Default.Send<DeviceTreeUpdateMessage, string>(message, MessageToken.DeviceTreeUpadate);
                    }
                });
            }
        }

        /// <summary>
        /// AddVirtualCylinder method
        /// </summary>
        public void AddVirtualCylinder(StructureObject? structureObject = null)
        {
            // A cylinder draws on the same Structure_Num pool. With 19 of 20 used it is allowed,
            // which brings the count to 20, and the next structure of any kind is then refused.
            if (MasterDataManager.Default.GetObjectNum(ObjectTypes.Structure) >= GlobalSettingModeService.Instance.globalObjNumMode.Structure_Num)
            {
                MessageBoxWindow.ShowWarningDialog(null, ErrorCode.S_MaximumNumErrorCode);
                return;
            }
            var srcFilePath = "";
            var descFilePath = "";
            var objCylinder = new StructureObject();
            objCylinder.StructureType = StructureTypes.Cylinder;
            // Template typed StructureTypes.Cylinder. The factory result is the object that is
            // configured and sent.
            var cylinderObj = IIAObjectFactory.Default.CreateObject(objCylinder) as StructureObject;
            if (cylinderObj != null)
            {
                cylinderObj.StructurePrefab = new StructureCylinder();
                cylinderObj.StructurePropertiesPrefab = new StructureProperties();
                // This replaces the cylinder prefab assigned just above.
                var StructurePrefab = new StructureCylinder();
                cylinderObj.StructurePrefab = StructurePrefab;
                if (structureObject != null)
                {
                    cylinderObj.ObjName = structureObject.ObjName;
                    cylinderObj.ConfigInfo = structureObject.ConfigInfo;
                    cylinderObj.ShapeInfo = structureObject.ShapeInfo;
                    // For a copy, the source prefab replaces both default cylinder prefabs
                    // assigned above.
                    cylinderObj.StructurePrefab = structureObject.StructurePrefab;
                    cylinderObj.StructurePropertiesPrefab = structureObject.StructurePropertiesPrefab;

                    cylinderObj.StructurePropertiesPrefab.Color = new(255, 255, 255, 255);

                    if (!string.IsNullOrEmpty(cylinderObj.StructurePropertiesPrefab.BaseMapPath))
                    {
                        srcFilePath = Utilities.Utilities.getPathFromFileName(cylinderObj.StructurePropertiesPrefab.BaseMapPath, "Image", structureObject.ObjId);
                        descFilePath = Utilities.Utilities.CopyFileToDesc(srcFilePath, "Image", cylinderObj.ObjId);
                        cylinderObj.StructurePropertiesPrefab.BaseMapPath = "\\\\?\\" + Utilities.Utilities.getPathFromFileName(descFilePath, "Image", cylinderObj.ObjId);
                    }
                }
                // The reply handler captures cylinderObj and descFilePath, so it writes the values
                // these hold when the reply arrives.
                CommunicationMsgManager.Default.GetMessage<CreateObjectMsg>().CreateObjectWpf(cylinderObj, (value) =>
                {
                    bool result = (bool)value;
                    cylinderObj.StructurePropertiesPrefab.BaseMapPath = descFilePath;
                    if (result)
                    {
                        cylinderObj.ConfigInfo.IsCreate = false;
                        var message = new DeviceTreeUpdateMessage
                        {
                            DeviceType = ObjectTypes.Structure,
                            Device = cylinderObj,
                            ParentId = string.Empty
                        };
                        WeakReferenceMessenger.Default.Send<DeviceTreeUpdateMessage, string>(message, MessageToken.DeviceTreeUpadate);
                    }
                });
            }
        }

        /// <summary>
        /// AddVirtualCone method
        /// </summary>
        public void AddVirtualCone(StructureObject? structureObject = null)
        {
            // Cones use the shared Structure_Num limit with the same >= comparison.
            if (MasterDataManager.Default.GetObjectNum(ObjectTypes.Structure) >= GlobalSettingModeService.Instance.globalObjNumMode.Structure_Num)
            {
                MessageBoxWindow.ShowWarningDialog(null, ErrorCode.S_MaximumNumErrorCode);
                return;
            }

            string srcFilePath = "";
            string descFilePath = "";
            var objCone = new StructureObject();
            objCone.StructureType = StructureTypes.Cone;
            // A null or non-StructureObject factory result skips creation entirely, and no warning
            // is shown.
            var coneObj = IIAObjectFactory.Default.CreateObject(objCone) as StructureObject;
            if (coneObj != null)
            {
                coneObj.StructurePrefab = new StructureCone();
                coneObj.StructurePropertiesPrefab = new StructureProperties();
                
                if (structureObject != null)
                {
                    coneObj.ObjName = structureObject.ObjName;
                    coneObj.ConfigInfo = structureObject.ConfigInfo;
                    coneObj.ShapeInfo = structureObject.ShapeInfo;
                    coneObj.StructurePrefab = structureObject.StructurePrefab;
                    coneObj.StructurePropertiesPrefab = structureObject.StructurePropertiesPrefab;

                    coneObj.StructurePropertiesPrefab.Color = new(255, 255, 255, 255);

                    // Only a non-empty BaseMapPath triggers the file copy. An empty or null one
                    // leaves descFilePath empty, and the cone is created without a texture path.
                    if (!string.IsNullOrEmpty(coneObj.StructurePropertiesPrefab.BaseMapPath))
                    {
                        srcFilePath = Utilities.Utilities.getPathFromFileName(coneObj.StructurePropertiesPrefab.BaseMapPath, "Image", structureObject.ObjId);
                        descFilePath = Utilities.Utilities.CopyFileToDesc(srcFilePath, "Image", coneObj.ObjId);
                        coneObj.StructurePropertiesPrefab.BaseMapPath = "\\\\?\\" + Utilities.Utilities.getPathFromFileName(descFilePath, "Image", coneObj.ObjId);
                    }
                }
                // The order in the reply handler is the same as for the other structures: restore
                // the plain path, then clear IsCreate and update the tree on success.
                CommunicationMsgManager.Default.GetMessage<CreateObjectMsg>().CreateObjectWpf(coneObj, (value) =>
                {
                    bool result = (bool)value;
                    coneObj.StructurePropertiesPrefab.BaseMapPath = descFilePath;

                    if (result)
                    {
                        coneObj.ConfigInfo.IsCreate = false;
                        var message = new DeviceTreeUpdateMessage
                        {
                            DeviceType = ObjectTypes.Structure,
                            Device = coneObj,
                            ParentId = string.Empty
                        };
                        WeakReferenceMessenger.Default.Send<DeviceTreeUpdateMessage, string>(message, MessageToken.DeviceTreeUpadate);
                    }
                });
            }
        }

        /// <summary>
        /// AddVirtualSphere method
        /// </summary>
        public void AddVirtualSphere(StructureObject? structureObject = null)
        {
            if (MasterDataManager.Default.GetObjectNum(ObjectTypes.Structure) >= GlobalSettingModeService.Instance.globalObjNumMode.Structure_Num)
            {
                MessageBoxWindow.ShowWarningDialog(null, ErrorCode.S_MaximumNumErrorCode);
                return;
            }

            string srcFilePath = "";
            string descFilePath = "";
            var objSphere = new StructureObject();
            objSphere.StructureType = StructureTypes.Sphere;
            // Template typed StructureTypes.Sphere. The factory result gets a StructureSphere
            // prefab and fresh properties by default.
            var sphereObj = IIAObjectFactory.Default.CreateObject(objSphere) as StructureObject;
            if (sphereObj != null)
            {
                sphereObj.StructurePrefab = new StructureSphere();
                sphereObj.StructurePropertiesPrefab = new StructureProperties();
                if (structureObject != null)
                {
                    sphereObj.ObjName = structureObject.ObjName;
                    sphereObj.ConfigInfo = structureObject.ConfigInfo;
                    sphereObj.ShapeInfo = structureObject.ShapeInfo;
                    sphereObj.StructurePrefab = structureObject.StructurePrefab;
                    sphereObj.StructurePropertiesPrefab = structureObject.StructurePropertiesPrefab;

                    sphereObj.StructurePropertiesPrefab.Color = new(255, 255, 255, 255);

                    if (!string.IsNullOrEmpty(sphereObj.StructurePropertiesPrefab.BaseMapPath))
                    {
                        srcFilePath = Utilities.Utilities.getPathFromFileName(sphereObj.StructurePropertiesPrefab.BaseMapPath, "Image", structureObject.ObjId);
                        descFilePath = Utilities.Utilities.CopyFileToDesc(srcFilePath, "Image", sphereObj.ObjId);
                        // If CopyFileToDesc returns a path P, the sphere is created with the
                        // long-path prefix followed by getPathFromFileName(P, "Image", ObjId), and
                        // P itself is restored in the reply handler.
                        sphereObj.StructurePropertiesPrefab.BaseMapPath = "\\\\?\\" + Utilities.Utilities.getPathFromFileName(descFilePath, "Image", sphereObj.ObjId);
                    }
                }
                CommunicationMsgManager.Default.GetMessage<CreateObjectMsg>().CreateObjectWpf(sphereObj, (value) =>
                {
                    bool result = (bool)value;
                    // This runs on every reply, so the sphere never keeps the prefixed form after
                    // the create request has answered.
                    sphereObj.StructurePropertiesPrefab.BaseMapPath = descFilePath;

                    if (result)
                    {
                        sphereObj.ConfigInfo.IsCreate = false;
                        var message = new DeviceTreeUpdateMessage
                        {
                            DeviceType = ObjectTypes.Structure,
                            Device = sphereObj,
                            ParentId = string.Empty
                        };
                        WeakReferenceMessenger.Default.Send<DeviceTreeUpdateMessage, string>(message, MessageToken.DeviceTreeUpadate);
                    }
                });
            }
        }

        /// <summary>
        /// AddVirtualCube method
        /// </summary>
        public void AddVirtualCube(StructureObject? structureObject = null)
        {
            if (MasterDataManager.Default.GetObjectNum(ObjectTypes.Structure) >= GlobalSettingModeService.Instance.globalObjNumMode.Structure_Num)
            {
                MessageBoxWindow.ShowWarningDialog(null, ErrorCode.S_MaximumNumErrorCode);
                return;
            }

            string srcFilePath = "";
            string descFilePath = "";
            var objCube = new StructureObject();
            objCube.StructureType = StructureTypes.Cube;
            // Template typed StructureTypes.Cube. The cube is counted under ObjectTypes.Structure
            // like every other shape.
            var cubeObj = IIAObjectFactory.Default.CreateObject(objCube) as StructureObject;
            if (cubeObj != null)
            {
                cubeObj.StructurePrefab = new StructureCube();
                cubeObj.StructurePropertiesPrefab = new StructureProperties();

                if (structureObject != null)
                {
                    cubeObj.ObjName = structureObject.ObjName;
                    cubeObj.ConfigInfo = structureObject.ConfigInfo;
                    cubeObj.ShapeInfo = structureObject.ShapeInfo;
                    cubeObj.StructurePrefab = structureObject.StructurePrefab;
                    cubeObj.StructurePropertiesPrefab = structureObject.StructurePropertiesPrefab;

                    cubeObj.StructurePropertiesPrefab.Color = new(255, 255, 255, 255);
                    
                    if (!string.IsNullOrEmpty(cubeObj.StructurePropertiesPrefab.BaseMapPath))
                    {
                        srcFilePath = Utilities.Utilities.getPathFromFileName(cubeObj.StructurePropertiesPrefab.BaseMapPath, "Image", structureObject.ObjId);
                        descFilePath = Utilities.Utilities.CopyFileToDesc(srcFilePath, "Image", cubeObj.ObjId);
                        cubeObj.StructurePropertiesPrefab.BaseMapPath = "\\\\?\\" + Utilities.Utilities.getPathFromFileName(descFilePath, "Image", cubeObj.ObjId);
                    }
                }
                // A false reply leaves the cube out of the device tree and leaves IsCreate set,
                // although its base map path is still restored.
                CommunicationMsgManager.Default.GetMessage<CreateObjectMsg>().CreateObjectWpf(cubeObj, (value) =>
                {
                    bool result = (bool)value;
                    cubeObj.StructurePropertiesPrefab.BaseMapPath = descFilePath;

                    if (result)
                    {
                        cubeObj.ConfigInfo.IsCreate = false;
                        var message = new DeviceTreeUpdateMessage
                        {
                            DeviceType = ObjectTypes.Structure,
                            Device = cubeObj,
                            ParentId = string.Empty
                        };
                        WeakReferenceMessenger.Default.Send<DeviceTreeUpdateMessage, string>(message, MessageToken.DeviceTreeUpadate);
                    }
                });
            }
        }

        /// <summary>
        /// AddVirtualPyramid method
        /// </summary>
        public void AddVirtualPyramid(StructureObject? structureObject = null)
        {
            if (MasterDataManager.Default.GetObjectNum(ObjectTypes.Structure) >= GlobalSettingModeService.Instance.globalObjNumMode.Structure_Num)
            {
                MessageBoxWindow.ShowWarningDialog(null, ErrorCode.S_MaximumNumErrorCode);
                return;
            }

            string srcFilePath = "";
            string descFilePath = "";
            var objPyramid = new StructureObject();
            objPyramid.StructureType = StructureTypes.Pyramid;
            // Template typed StructureTypes.Pyramid. All defaults are replaced when a source
            // pyramid is given.
            var pyramidObj = IIAObjectFactory.Default.CreateObject(objPyramid) as StructureObject;
            if (pyramidObj != null)
            {
                pyramidObj.StructurePrefab = new StructurePyramid();
                pyramidObj.StructurePropertiesPrefab = new StructureProperties();

                if (structureObject != null)
                {
                    pyramidObj.ObjName = structureObject.ObjName;
                    pyramidObj.ConfigInfo = structureObject.ConfigInfo;
                    pyramidObj.ShapeInfo = structureObject.ShapeInfo;
                    pyramidObj.StructurePrefab = structureObject.StructurePrefab;
                    pyramidObj.StructurePropertiesPrefab = structureObject.StructurePropertiesPrefab;

                    pyramidObj.StructurePropertiesPrefab.Color = new(255, 255, 255, 255);

                    if (!string.IsNullOrEmpty(pyramidObj.StructurePropertiesPrefab.BaseMapPath))
                    {
                        srcFilePath = Utilities.Utilities.getPathFromFileName(pyramidObj.StructurePropertiesPrefab.BaseMapPath, "Image", structureObject.ObjId);
                        descFilePath = Utilities.Utilities.CopyFileToDesc(srcFilePath, "Image", pyramidObj.ObjId);
                        pyramidObj.StructurePropertiesPrefab.BaseMapPath = "\\\\?\\" + Utilities.Utilities.getPathFromFileName(descFilePath, "Image", pyramidObj.ObjId);
                    }
                }
                // The pyramid's tree update, like those of the other structures, uses
                // ObjectTypes.Structure rather than a pyramid-specific type.
                CommunicationMsgManager.Default.GetMessage<CreateObjectMsg>().CreateObjectWpf(pyramidObj, (value) =>
                {
                    bool result = (bool)value;
                    pyramidObj.StructurePropertiesPrefab.BaseMapPath = descFilePath;

                    if (result)
                    {
                        pyramidObj.ConfigInfo.IsCreate = false;
                        var message = new DeviceTreeUpdateMessage
                        {
                            DeviceType = ObjectTypes.Structure,
                            Device = pyramidObj,
                            ParentId = string.Empty
                        };
                        WeakReferenceMessenger.Default.Send<DeviceTreeUpdateMessage, string>(message, MessageToken.DeviceTreeUpadate);
                    }
                });
            }
        }

        /// <summary>
        /// AddVirtualStage method
        /// </summary>
        public void AddVirtualStage()
        {
            // Stages have no count limit and take no source object, so each call builds a new
            // stage from the factory defaults.
            var objStage = new StageObject();
            var StageObj = IIAObjectFactory.Default.CreateObject(objStage) as StageObject;
            if (StageObj != null)
            {
                // New stages get a light grey wall color.
                StageObj.Appearance.Stage.WallColor = new(230, 230, 230, 255);
                CommunicationMsgManager.Default.GetMessage<CreateObjectMsg>().CreateObjectWpf(StageObj, (value) =>
                {
                    // On success the tree update is sent under ObjectTypes.Stage. Stages are not
                    // given an IsCreate reset in this handler.
                    if ((bool)value)
                    {
                        var message = new DeviceTreeUpdateMessage
                        {
                            DeviceType = ObjectTypes.Stage,
                            Device = StageObj,
                            ParentId = string.Empty
                        };
                        WeakReferenceMessenger.Default.Send<DeviceTreeUpdateMessage, string>(message, MessageToken.DeviceTreeUpadate);
                    }
                });
            }
        }

        /// <summary>
        /// Creates a virtual Collect object.
        /// </summary>
        public CollectObject AddVirtualCollect()
        {
            // No limit check and no create request happen here. The caller gets the factory
            // object, or null if the result is not a CollectObject. A call with no arguments binds
            // to this overload, because C# prefers the candidate that needs no default argument.
            var objCollect = new CollectObject();
            return IIAObjectFactory.Default.CreateObject(objCollect) as CollectObject;
        }

        /// <summary>
        /// Creates a virtual Collect object, named after the given one.
        /// </summary>
        public CollectObject AddVirtualCollect(CollectObject collectObject = null)
        {
            // This overload, unlike the one without arguments, enforces the collection limit and
            // returns null when the limit is reached.
            if (MasterDataManager.Default.GetObjectNum(ObjectTypes.Collection) >=
                GlobalSettingModeService.Instance.globalObjNumMode.Collection_Num)
            {
                MessageBoxWindow.ShowWarningDialog(null, ErrorCode.S_MaximumNumErrorCode);
                return null;
            }

            var objCollect = new CollectObject();
            // ObjType is set on the template in this overload only. The parameterless one leaves
            // the template as constructed.
            objCollect.ObjType = ObjectTypes.Collection;
            var Collect = IIAObjectFactory.Default.CreateObject(objCollect) as CollectObject;

            if (Collect != null && collectObject != null)
            {
                // Only the name is taken from the given collection. Nothing is sent to
                // CreateObjectMsg, so registering the collection is left to the caller.
                Collect.ObjName = collectObject.ObjName;
            }

            return Collect;
        }

        /// <summary>
        /// AddVirtualDimension method
        /// </summary>
        public void AddVirtualDimension(BaseObject baseObject)
        {
            // A null argument returns quietly. Dimensions are not checked against any count limit.
            if (baseObject == null)
            {
                return;
            }

            // The argument must be a DimensionObject, and the cast throws for any other type. Its
            // points and endpoint are assigned directly, not copied.
            var baseObj = (DimensionObject)baseObject;
            var objDimension = new DimensionObject();
            var DimensionObj = IIAObjectFactory.Default.CreateObject(objDimension) as DimensionObject;
            if (DimensionObj != null)
            {
                // The view port, end point, direction, point list and appearance type are carried
                // over, so the new dimension uses the same points and kind as the source.
                DimensionObj.ViewPortType = baseObj.ViewPortType;
                DimensionObj.DimensionEndPoint = baseObj.DimensionEndPoint;
                DimensionObj.DimensionDirType = baseObj.DimensionDirType;
                DimensionObj.PPoints = baseObj.PPoints;
                DimensionObj.Appearance.Type = baseObj.Appearance.Type;
                // A false reply sends no tree update. Dimensions get no IsCreate reset in their
                // reply handler.
                CommunicationMsgManager.Default.GetMessage<CreateObjectMsg>().CreateObjectWpf(DimensionObj, (value) =>
                {
                    if ((bool)value)
                    {
                        var message = new DeviceTreeUpdateMessage
                        {
                            DeviceType = ObjectTypes.Dimension,
                            Device = DimensionObj,
                            ParentId = string.Empty
                        };
                        WeakReferenceMessenger.Default.Send<DeviceTreeUpdateMessage, string>(message, MessageToken.DeviceTreeUpadate);
                    }
                });
            }
        }

        /// <summary>
        /// AddVirtualLight method
        /// </summary>
        public void AddVirtualLight(LightObject lightObject = null)
        {
            // Lights use Light_Num with the same >= rule. For example, a limit of 4 with four
            // lights present refuses a fifth.
            if (MasterDataManager.Default.GetObjectNum(ObjectTypes.Light) >= GlobalSettingModeService.Instance.globalObjNumMode.Light_Num)
            {
                MessageBoxWindow.ShowWarningDialog(null, ErrorCode.S_MaximumNumErrorCode);
                return;
            }
            var objLight = new LightObject();
            var LightObj = IIAObjectFactory.Default.CreateObject(objLight) as LightObject;
            
            // Unit scale (1, 1, 1) is the starting scale for every new light.
            IIAVector3 defaultScale = new IIAVector3(1, 1, 1);

            if (LightObj != null)
            {
                // Both the template and the created light get a unit scale. This is overwritten
                // when a source light supplies its own ConfigInfo.
                objLight.ConfigInfo.Scaling = LightObj.ConfigInfo.Scaling = defaultScale;

                if (lightObject != null)
                {
                    // With a source light, its name, placement and shape are taken over together
                    // with every lighting property listed: beam and field angles, color,
                    // intensity, light type and range.
                    LightObj.ObjName = lightObject.ObjName;
                    LightObj.ConfigInfo = lightObject.ConfigInfo;
                    LightObj.ShapeInfo = lightObject.ShapeInfo;
                    LightObj.BeamAngle = lightObject.BeamAngle;
                    LightObj.Color = lightObject.Color;
                    LightObj.FieldAngle = lightObject.FieldAngle;
                    LightObj.Intensity = lightObject.Intensity;
                    LightObj.LightType = lightObject.LightType;
                    LightObj.Range = lightObject.Range;
                }

                CommunicationMsgManager.Default.GetMessage<CreateObjectMsg>().CreateObjectWpf(LightObj, (value) =>
                {
                    if ((bool)value)
                    {
                        // Only a successful reply clears IsCreate and adds the light to the tree
                        // under ObjectTypes.Light.
                        LightObj.ConfigInfo.IsCreate = false;
                        var message = new DeviceTreeUpdateMessage
                        {
                            DeviceType = ObjectTypes.Light,
                            Device = LightObj,
                            ParentId = string.Empty
                        };
                        WeakReferenceMessenger.Default.Send<DeviceTreeUpdateMessage, string>(message, MessageToken.DeviceTreeUpadate);
                    }
                });
            }
        }

        /// <summary>
        /// AddVirtualScene method
        /// </summary>
        public void AddVirtualScene()
        {
            // The update message is fetched before creation because the reply handler uses it to
            // switch the new scene on.
            UpdateObjectMsg updateObjectMsg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
            var objScene = new GarvoLio.Data.SceneObject();
            var SceneObj = IIAObjectFactory.Default.CreateObject(objScene) as GarvoLio.Data.SceneObject;
            // New scenes start with a fixed viewpoint of position (5, 5, -15), rotation (10, -15,
            // 0) and a 55° field of view.
            IIAVector3 scenePos = new IIAVector3(5.0f, 5.0f, -15.0f);
            // The fixed viewpoint is written onto the factory result before the create request, so
            // the scene is created with it already in place.
            SceneObj.ConfigInfo.Center = scenePos;
            IIAVector3 sceneRot = new IIAVector3(10.0f, -15.0f, 0.0f);
            SceneObj.ConfigInfo.Rotation = sceneRot;
            SceneObj.Fov = 55.0f;
            if (SceneObj != null)
            {
                CommunicationMsgManager.Default.GetMessage<CreateObjectMsg>().CreateObjectWpf(SceneObj, (value) =>
                {
                    if ((bool)value)
                    {
                        // After a successful create, the new scene is enabled by its ObjId. The
                        // reply to that request is ignored, and no tree update is sent for scenes.
                        updateObjectMsg.SceneIsEnabledWpf(SceneObj.ObjId, true, (v) =>
                        {

                        });
                    }
                });
            }
        }

        /// <summary>
        /// AddVirtualPlane method
        /// </summary>
        public void AddVirtualPlane(StructureObject? structureObject = null)
        {
            // Planes share the Structure_Num pool with the other structure kinds.
            if (MasterDataManager.Default.GetObjectNum(ObjectTypes.Structure) >= GlobalSettingModeService.Instance.globalObjNumMode.Structure_Num)
            {
                MessageBoxWindow.ShowWarningDialog(null, ErrorCode.S_MaximumNumErrorCode);
                return;
            }
            string srcFilePath = "";
            string descFilePath = "";
            var objPlane = new StructureObject();
            objPlane.StructureType = StructureTypes.Plane;
            // Template typed StructureTypes.Plane. It gets a StructurePlane prefab unless a source
            // replaces it.
            var planeObj = IIAObjectFactory.Default.CreateObject(objPlane) as StructureObject;
            if (planeObj != null)
            {
                planeObj.StructurePrefab = new GarvoLio.Data.StructurePlane();
                planeObj.StructurePropertiesPrefab = new StructureProperties();

                if (structureObject != null)
                {
                    // A copied plane takes its name, placement, shape and prefabs from the source,
                    // then its color is forced to opaque white like the other shape copies.
                    planeObj.ObjName = structureObject.ObjName;
                    planeObj.ConfigInfo = structureObject.ConfigInfo;
                    planeObj.ShapeInfo = structureObject.ShapeInfo;
                    planeObj.StructurePrefab = structureObject.StructurePrefab;
                    planeObj.StructurePropertiesPrefab = structureObject.StructurePropertiesPrefab;

                    planeObj.StructurePropertiesPrefab.Color = new(255, 255, 255, 255);

                    if (!string.IsNullOrEmpty(planeObj.StructurePropertiesPrefab.BaseMapPath))
                    {
                        srcFilePath = Utilities.Utilities.getPathFromFileName(planeObj.StructurePropertiesPrefab.BaseMapPath, "Image", structureObject.ObjId);
                        descFilePath = Utilities.Utilities.CopyFileToDesc(srcFilePath, "Image", planeObj.ObjId);
                        planeObj.StructurePropertiesPrefab.BaseMapPath = "\\\\?\\" + Utilities.Utilities.getPathFromFileName(descFilePath, "Image", planeObj.ObjId);
                    }
                }
                // The reply handler restores the plain texture path, and on success clears
                // IsCreate and adds the plane to the tree.
                CommunicationMsgManager.Default.GetMessage<CreateObjectMsg>().CreateObjectWpf(planeObj, (value) =>
                {
                    bool result = (bool)value;
                    planeObj.StructurePropertiesPrefab.BaseMapPath = descFilePath;

                    if (result)
                    {
                        planeObj.ConfigInfo.IsCreate = false;
                        var message = new DeviceTreeUpdateMessage
                        {
                            DeviceType = ObjectTypes.Structure,
                            Device = planeObj,
                            ParentId = string.Empty
                        };
                        WeakReferenceMessenger.Default.Send<DeviceTreeUpdateMessage, string>(message, MessageToken.DeviceTreeUpadate);
                    }
                });
            }
        }

        /// <summary>
        /// AddVirtualDiagram method
        /// </summary>
        public void AddVirtualDiagram(StructureObject? structureObject = null)
        {
            // Diagrams count toward Structure_Num, unlike imports, which have a limit of their
            // own.
            if (MasterDataManager.Default.GetObjectNum(ObjectTypes.Structure) >= GlobalSettingModeService.Instance.globalObjNumMode.Structure_Num)
            {
                MessageBoxWindow.ShowWarningDialog(null, ErrorCode.S_MaximumNumErrorCode);
                return;
            }

            var objDiagram = new StructureObject();

            objDiagram.StructureType = StructureTypes.Diagram;

            string filePath = string.Empty;
            
            // Without a source, the image comes from a file dialog. With a source, it comes from
            // the source's existing base map and no dialog is shown.
            if (structureObject == null)
            {
                // The window service is flagged as being in a menu while the file dialog is open,
                // and the flag is cleared afterward.
                WindowsFocusService windowService = App.GetService<IWindowsFocusService>() as WindowsFocusService;
                if (windowService != null)
                {
                    windowService.SetIsMenu(true);
                }

                // The result of OpenImageFile decides everything that follows. An empty string
                // ends the method without a message.
                filePath = Utilities.Utilities.OpenImageFile();

                if (windowService != null)
                {
                    windowService.SetIsMenu(false);
                }

            } else
            {
                filePath = structureObject.StructurePropertiesPrefab.BaseMapPath;
            }

            if (!string.IsNullOrEmpty(filePath))
            {
                // The size page exists only on the interactive path. Each later use of it is
                // guarded by structureObject == null, so the copy path never reads it.
                AddContentDiagramPage? addContentDiagramPage = null;
                
                if (structureObject == null) { 
                    // The page is built with the chosen file path. Its Scaling values, as they are
                    // after the dialog closes, become the diagram's size.
                    addContentDiagramPage = new AddContentDiagramPage(filePath);
                    // A null filePath or an empty one returns without creating anything, and so
                    // does cancelling the size dialog.
                    if (!ShowDialogWindow(addContentDiagramPage)) { return; } //cancelled
                }

                // The factory is only called after the dialog has been accepted, so a cancelled
                // dialog leaves no factory object behind.
                var diagramObj = IIAObjectFactory.Default.CreateObject(objDiagram) as StructureObject;
                if (diagramObj != null)
                {
                    if (structureObject != null)
                    {
                        // For a copy, the stored file name is first resolved to a full path in the
                        // source's Image folder.
                        filePath = Utilities.Utilities.getPathFromFileName(filePath, "Image", structureObject.ObjId);
                    }

                    // Both paths then copy the image into the new diagram's Image folder. The
                    // returned path is what the reply handler stores.
                    string descFilePath = Utilities.Utilities.CopyFileToDesc(filePath, "Image", diagramObj.ObjId);

                    diagramObj.StructurePrefab = new GarvoLio.Data.StructureDiagram();
                    diagramObj.StructurePropertiesPrefab = new StructureProperties();
                    // A new diagram starts with its base map enabled and with metallic and
                    // smoothness at zero. For a copy, these properties are replaced by the
                    // source's properties further down.
                    diagramObj.StructurePropertiesPrefab.IsEnabledBaseMap = true;
                    diagramObj.StructurePropertiesPrefab.BaseMapPath = "\\\\?\\" + Utilities.Utilities.getPathFromFileName(descFilePath, "Image", diagramObj.ObjId);

                    diagramObj.StructurePropertiesPrefab.Metalic = 0f;
                    diagramObj.StructurePropertiesPrefab.Smoothness = 0f;
                    
                    if (structureObject == null)
                    {
                        // The dialog's sizes are divided by 10 and rounded to four places to give
                        // the scale. For example, 25 becomes 2.5. The callback multiplies them by
                        // 10 again and stores them as the diagram's size.
                        addContentDiagramPage.Scaling.X = Utilities.Utilities.GetNumberFloat2(addContentDiagramPage.Scaling.X / 10f, 4);
                        addContentDiagramPage.Scaling.Z = Utilities.Utilities.GetNumberFloat2( addContentDiagramPage.Scaling.Z / 10f, 4);

                        diagramObj.ConfigInfo.Scaling = addContentDiagramPage.Scaling;
                        diagramObj.ConfigInfo.Center = new IIAVector3(0.0f, 0.001f, 0.0f); //if it is perfectly zero then it will sink into the ground plane and visually bug out
                    }
                    else
                    {
                        IIAVector3 Scaling = default;
                        // For a copy, the scale comes from the source prefab's Size_W and Size_H,
                        // divided by 10 and rounded to four places. For example, a Size_W of 12.5
                        // gives a scale X of 1.25. The cast needs the source prefab to be a
                        // StructureDiagram.
                        var structureDiagram = (GarvoLio.Data.StructureDiagram)structureObject.StructurePrefab;
                        Scaling.X = Utilities.Utilities.GetNumberFloat2(structureDiagram.Size_W / 10f, 4);
                        Scaling.Z = Utilities.Utilities.GetNumberFloat2(structureDiagram.Size_H / 10f, 4);

                        // The source's ConfigInfo is taken first, and then the computed scale is
                        // written into it together with the source's center and rotation.
                        diagramObj.ConfigInfo = structureObject.ConfigInfo;
                        diagramObj.ConfigInfo.Scaling = Scaling;
                        diagramObj.ConfigInfo.Center = structureObject.ConfigInfo.Center;
                        diagramObj.ConfigInfo.Rotation = structureObject.ConfigInfo.Rotation;
                    }

                    if (structureObject != null)
                    {
                        // A copy takes its name, shape and prefab from the source. Its prefab
                        // therefore replaces the new StructureDiagram created above.
                        diagramObj.ObjName = structureObject.ObjName;
                        diagramObj.ShapeInfo = structureObject.ShapeInfo;
                        diagramObj.StructurePrefab = structureObject.StructurePrefab;

                        // The source's base map path is rewritten to point at the copied file, and
                        // the source properties object is then shared with the new diagram.
                        structureObject.StructurePropertiesPrefab.BaseMapPath = "\\\\?\\" + Utilities.Utilities.getPathFromFileName(descFilePath, "Image", diagramObj.ObjId);
                        diagramObj.StructurePropertiesPrefab = structureObject.StructurePropertiesPrefab;
                    }

                    CommunicationMsgManager.Default.GetMessage<CreateObjectMsg>().CreateObjectWpf(diagramObj, (value) =>
                    {
                        bool result = (bool)value;
                        // The plain copied path replaces the prefixed one before the result is
                        // examined, for both outcomes.
                        diagramObj.StructurePropertiesPrefab.BaseMapPath = descFilePath;
                        if (result)
                        {
                            diagramObj.ConfigInfo.IsCreate = false;
                            var message = new DeviceTreeUpdateMessage
                            {
                                DeviceType = ObjectTypes.Structure,
                                Device = diagramObj,
                                ParentId = string.Empty
                            };
                            WeakReferenceMessenger.Default.Send<DeviceTreeUpdateMessage, string>(message, MessageToken.DeviceTreeUpadate);
                            if (structureObject == null)
                            {
                                addContentDiagramPage.Scaling.X = Utilities.Utilities.GetNumberFloat2(addContentDiagramPage.Scaling.X * 10, 3);
                                addContentDiagramPage.Scaling.Z = Utilities.Utilities.GetNumberFloat2(addContentDiagramPage.Scaling.Z * 10, 3);

                                diagramObj.ConfigInfo.Scaling = addContentDiagramPage.Scaling;

                                // Size_W and Size_H are only written when the prefab really is a
                                // StructureDiagram, because the as-cast gives null for any other
                                // type.
                                var tmpStructureDiagram = diagramObj.StructurePrefab as GarvoLio.Data.StructureDiagram;
                                if (tmpStructureDiagram != null)
                                {
                                    tmpStructureDiagram.Size_W = addContentDiagramPage.Scaling.X;
                                    tmpStructureDiagram.Size_H = addContentDiagramPage.Scaling.Z;
                                }
                            }
                        }
                    });
                }
            }
        }

        /// <summary>
        /// AddVirtualImport method
        /// </summary>
        public void AddVirtualImport(StructureObject? structureObject = null)
        {
            // Imports are counted by structure type and checked against their own limit, separate
            // from the general structure limit.
            if (MasterDataManager.Default.GetObjectNum(StructureTypes.Import) >= GlobalSettingModeService.Instance.globalObjNumMode.Import_Obj_Num)
            {
                MessageBoxWindow.ShowWarningDialog(null, ErrorCode.S_MaximumNumErrorCode);
                return;
            }

            // Template typed StructureTypes.Import. Imports are counted by that structure type
            // rather than by ObjectTypes.
            var objImport = new StructureObject();
            objImport.StructureType = StructureTypes.Import;

            string filePath = string.Empty;
            
            // Open3DFile is wrapped by the same menu-flag steps as the image dialog in
            // AddVirtualDiagram.
            if (structureObject == null)
            {
                WindowsFocusService windowService = App.GetService<IWindowsFocusService>() as WindowsFocusService;
                if (windowService != null)
                {
                    windowService.SetIsMenu(true);
                }

                filePath = Utilities.Utilities.Open3DFile();

                if (windowService != null)
                {
                    windowService.SetIsMenu(false);
                }

            } else
            {
                // For a copy, the model path comes from the source prefab, which must be a
                // StructureImport for this cast to succeed.
                filePath = ((GarvoLio.Data.StructureImport)structureObject.StructurePrefab).ModelFilePath;
            }

            if (!string.IsNullOrEmpty(filePath))
            {
                // The factory object is created before any file is copied, because the copy
                // destination is keyed by its ObjId.
                var importObj = IIAObjectFactory.Default.CreateObject(objImport) as StructureObject;
                if (importObj != null)
                {
                    if (structureObject != null)
                    {
                        filePath = Utilities.Utilities.getPathFromFileName(filePath, "Model", structureObject.ObjId);
                    }

                    // The returned list holds the copied model file first. When there is a second
                    // entry, it is used as the texture in the Image folder. Its count decides both
                    // the error path and the texture branch below.
                    var descFilePathList = Utilities.Utilities.CopyFileToDescImport(filePath, "Model", importObj.ObjId);

                    // If the copy returned no files, the object that has just been created is
                    // deleted again and a file-format error is shown.
                    if (descFilePathList == null || descFilePathList.Count <= 0)
                    {
                        MasterDataManager.Default.DeleteObject(importObj.ObjId);
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileFmtErrorCode);
                        return;
                    }

                    GarvoLio.Data.StructureImport structureImport = new GarvoLio.Data.StructureImport();
                    // The model is created from the first copied file with the long-path prefix. A
                    // list of one model and one texture gives a textured import, and a list of one
                    // gives an untextured import.
                    structureImport.ModelFilePath = "\\\\?\\" + Utilities.Utilities.getPathFromFileName(descFilePathList[0], "Model", importObj.ObjId);

                    var fInfo = new FileInfo(structureImport.ModelFilePath);
                    // FBX models are scaled to 0.01. If a source object is given, its ConfigInfo
                    // replaces this value further down.
                    if (fInfo.Extension.ToLower().Equals(".fbx"))
                    {
                        importObj.ConfigInfo.Scaling = new IIAVector3(0.01f, 0.01f, 0.01f);
                    }

                    importObj.StructurePrefab = structureImport;
                    importObj.StructurePropertiesPrefab = new StructureProperties();

                    string descBaseMapPath = "";
                    // A source's base map takes precedence over a texture from the copy list. The
                    // source's IsEnabledBaseMap flag is kept, whereas a texture from the list is
                    // always enabled.
                    if (structureObject != null && structureObject.StructurePropertiesPrefab.BaseMapPath != "")
                    {
                        descBaseMapPath = Utilities.Utilities.CopyFileToDesc(Utilities.Utilities.getPathFromFileName(structureObject.StructurePropertiesPrefab.BaseMapPath, "Image", structureObject.ObjId), "Image", importObj.ObjId);
                        importObj.StructurePropertiesPrefab.IsEnabledBaseMap = structureObject.StructurePropertiesPrefab.IsEnabledBaseMap;
                        importObj.StructurePropertiesPrefab.BaseMapPath = "\\\\?\\" + Utilities.Utilities.getPathFromFileName(descBaseMapPath, "Image", importObj.ObjId);
                    }
                    else if (descFilePathList.Count > 1)
                    {
                        importObj.StructurePropertiesPrefab.IsEnabledBaseMap = true;
                        importObj.StructurePropertiesPrefab.BaseMapPath = "\\\\?\\" + Utilities.Utilities.getPathFromFileName(descFilePathList[1], "Image", importObj.ObjId);
                    }

                    if (structureObject != null)
                    {
                        importObj.ObjName = structureObject.ObjName;
                        importObj.ConfigInfo = structureObject.ConfigInfo;
                        importObj.ShapeInfo = structureObject.ShapeInfo;
                    }

                    CommunicationMsgManager.Default.GetMessage<CreateObjectMsg>().CreateObjectWpf(importObj, (value) =>
                    {
                        bool result = (bool)value;
                        // The model path is reset to the plain copied path once creation has run.
                        // On failure the object is removed both from master data and from the
                        // scene.
                        structureImport.ModelFilePath = descFilePathList[0];
                        // The same condition as before creation picks which plain path replaces
                        // the prefixed one, so the branch used here matches the one used earlier.
                        if (structureObject != null && structureObject.StructurePropertiesPrefab.BaseMapPath != "")
                        {
                            importObj.StructurePropertiesPrefab.BaseMapPath = descBaseMapPath;
                        } else if (descFilePathList.Count > 1)
                        {
                            importObj.StructurePropertiesPrefab.BaseMapPath = descFilePathList[1];
                        }

                        if (result)
                        {
                            importObj.ConfigInfo.IsCreate = false;
                            var message = new DeviceTreeUpdateMessage
                            {
                                DeviceType = ObjectTypes.Structure,
                                Device = importObj,
                                ParentId = string.Empty
                            };
                            WeakReferenceMessenger.Default.Send<DeviceTreeUpdateMessage, string>(message, MessageToken.DeviceTreeUpadate);
                        }
                        else
                        {
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileFmtErrorCode);
                            MasterDataManager.Default.DeleteObject(importObj.ObjId);
                            // The reply to this delete request is ignored.
                            CommunicationMsgManager.Default.GetMessage<DeleteObjectMsg>().DeleteObjectWpf(importObj.ObjId, (deleted) => { });
                        }
                    });
                }
            }
        }

        /// <summary>
        /// AddVirtualHuman method
        /// </summary>
        public void AddVirtualHuman(StructureObject? structureObject = null)
        {
            // Human figures are counted in the shared Structure_Num pool.
            if (MasterDataManager.Default.GetObjectNum(ObjectTypes.Structure) >= GlobalSettingModeService.Instance.globalObjNumMode.Structure_Num)
            {
                MessageBoxWindow.ShowWarningDialog(null, ErrorCode.S_MaximumNumErrorCode);
                return;
            }

            string srcFilePath = "";
            string descFilePath = "";
            var objHuman = new StructureObject();
            // StructureTypes.Humam is used exactly as it is declared.
            objHuman.StructureType = StructureTypes.Human;
            // Template typed StructureTypes.Human. The result receives a StructureHuman prefab by
            // default.
            var humaneObj = IIAObjectFactory.Default.CreateObject(objHuman) as StructureObject;
            if (humaneObj != null)
            {
                humaneObj.StructurePrefab = new GarvoLio.Data.StructureHuman();
                humaneObj.StructurePropertiesPrefab = new StructureProperties();

                if (structureObject != null)
                {
                    humaneObj.ObjName = structureObject.ObjName;
                    humaneObj.ConfigInfo = structureObject.ConfigInfo;
                    humaneObj.ShapeInfo = structureObject.ShapeInfo;
                    humaneObj.StructurePrefab = structureObject.StructurePrefab;
                    humaneObj.StructurePropertiesPrefab = structureObject.StructurePropertiesPrefab;

                    humaneObj.StructurePropertiesPrefab.Color = new(255, 255, 255, 255);

                    if (!string.IsNullOrEmpty(humaneObj.StructurePropertiesPrefab.BaseMapPath))
                    {
                        srcFilePath = Utilities.Utilities.getPathFromFileName(humaneObj.StructurePropertiesPrefab.BaseMapPath, "Image", structureObject.ObjId);
                        descFilePath = Utilities.Utilities.CopyFileToDesc(srcFilePath, "Image", humaneObj.ObjId);
                        humaneObj.StructurePropertiesPrefab.BaseMapPath = "\\\\?\\" + Utilities.Utilities.getPathFromFileName(descFilePath, "Image", humaneObj.ObjId);
                    }
                }
                CommunicationMsgManager.Default.GetMessage<CreateObjectMsg>().CreateObjectWpf(humaneObj, (value) =>
                {
                    bool result = (bool)value;
                    // The restore runs whatever the result, so a human figure created without a
                    // source ends up with an empty BaseMapPath.
                    humaneObj.StructurePropertiesPrefab.BaseMapPath = descFilePath;

                    if (result)
                    {
                        humaneObj.ConfigInfo.IsCreate = false;
                        var message = new DeviceTreeUpdateMessage
                        {
                            DeviceType = ObjectTypes.Structure,
                            Device = humaneObj,
                            ParentId = string.Empty
                        };
                        WeakReferenceMessenger.Default.Send<DeviceTreeUpdateMessage, string>(message, MessageToken.DeviceTreeUpadate);
                    }
                });
            }
        }

        /// <summary>
        /// Defines
        /// </summary>
        public struct DeviceData
        {
            /// <summary>
            /// Device name from column 0. Its prefix decides the kind: "PJ" for a projector and
            /// "CAM" for a camera. Any other name rejects the row.
            /// </summary>
            public string Name;

            /// <summary>
            /// Model name from column 1 as written in the CSV. For a matched row it is replaced by
            /// the name taken from the conversion table.
            /// </summary>
            public string ModelName;

            public string Text;

            /// <summary>
            /// Lens name from column 3. It is likewise replaced through the lens table, and may be
            /// cut down to the part after "/".
            /// </summary>
            public string LensName;

            /// <summary>
            /// Zoom from column 4, truncated to three places. For projectors it is clamped to the
            /// model's zoom range. For cameras it becomes a focal length, either the lens's wide
            /// value or zoom times the table width.
            /// </summary>
            public decimal Zoom;

            /// <summary>
            /// Vertical shift from column 5, scaled by 100 and clamped to the projector's
            /// LensShiftV range. For example, 0.625 becomes 62.5, and then 50 if the maximum is 50.
            /// </summary>
            public decimal ShiftV;

            /// <summary>
            /// Horizontal shift from column 6, converted and clamped the same way against the
            /// LensShiftH range.
            /// </summary>
            public decimal ShiftH;

            public decimal PupilofLensX;
            
            public decimal PupilofLensY;

            public decimal PupilofLensZ;

            /// <summary>
            /// Lens tip X from column 10, divided by 1000 and used as the device's center X. Rows
            /// whose tip lies outside the stage box are rejected.
            /// </summary>
            public decimal TipofLensX;

            public decimal TipofLensY;

            public decimal TipofLensZ;

            /// <summary>
            /// Pitch from column 13, truncated to one place and negated. It becomes rotation X.
            /// </summary>
            public decimal Pitching;

            /// <summary>
            /// Yaw from column 14. It becomes rotation Y, and is shifted by 180 for flipped devices
            /// during the XYZ conversion.
            /// </summary>
            public decimal Yawing;

            /// <summary>
            /// Roll from column 15. It is negated, shifted by 180 when Flip is "Flip", and used as
            /// rotation Z.
            /// </summary>
            public decimal Rolling;

            /// <summary>
            /// Rotation order text from column 16. Only rows reading exactly "XYZ" are passed to
            /// convertRotation.
            /// </summary>
            public string Sequence;

            /// <summary>
            /// Column 17. The exact text "Flip" turns on the 180-degree adjustments, and any other
            /// value leaves the angles unshifted.
            /// </summary>
            public string Flip;

            /// <summary>
            /// Zero after parsing. For projectors it is set from the lens default, and when that
            /// default is 1, from the table's Left, Right, Top or Bottom as 1 to 4.
            /// </summary>
            public int LensRotate;
        }

        /// <summary>
        /// GeoSim convert projector struct
        /// </summary>
        public class GeoSimConvProjector
        {
            /// <summary>
            /// Program model name for the CSV model name that serves as this entry's dictionary
            /// key.
            /// </summary>
            public string ModelName { get; set; } = string.Empty;
            public GeoSimConvProjector() { }
        }

        /// <summary>
        /// GeoSim convert projector lens struct
        /// </summary>
        public class GeoSimConvProjLens
        {
            /// <summary>
            /// Program lens name for the CSV lens name that serves as the dictionary key.
            /// </summary>
            public string LensName { get; set; } = string.Empty;

            /// <summary>
            /// Mounting side text, read only when the lens default rotation is 1. "Left", "Right",
            /// "Top" and "Bottom" are accepted, and any other text rejects the row.
            /// </summary>
            public string Rotate { get; set; } = string.Empty;

            public GeoSimConvProjLens() { }
        }

        /// <summary>
        /// GeoSim convert Camera struct
        /// </summary>
        public class GeoSimConvCamera
        {
            /// <summary>
            /// Program camera model name. It is matched against Camera3DInformation.Name in the
            /// camera catalog.
            /// </summary>
            public string ModelName { get; set; } = string.Empty;
            /// <summary>
            /// Zoom multiplier for this model. A value of 0 selects the lens's wide focal length
            /// instead.
            /// </summary>
            public float Width { get; set; } = 0;
            public GeoSimConvCamera() { }
        }

        /// <summary>
        /// GeoSim convert Camera Lens struct
        /// </summary>
        public class GeoSimConvCameraLens
        {
            /// <summary>
            /// Program camera lens name, matched against the Lenses entries of the converted model.
            /// </summary>
            public string LensName { get; set; } = string.Empty;

            public GeoSimConvCameraLens() { }
        }

        /// <summary>
        /// ReadGeoSimConvProjector method
        /// </summary>
        public Dictionary<string, GeoSimConvProjector> readGeoSimConvProjector()
        {
            // The path is relative, so it resolves against the process's current directory.
            // System.Text.Json matches property names case-sensitively by default, so the JSON
            // keys must be spelled exactly ModelName.
            try
            {
                // A missing or malformed conversion file gives an empty table, so every row of
                // that device type fails to match and is treated as skipped.
                return System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, GeoSimConvProjector>>(File.ReadAllText(@".\Sim\geosim\GeoSimConvProjector.json")) ?? new Dictionary<string, GeoSimConvProjector>();
            }
            catch (Exception)
            {
                return new Dictionary<string, GeoSimConvProjector>();
            }
        }

        /// <summary>
        /// ReadGeoSimConvProjLens method
        /// </summary>
        public Dictionary<string, GeoSimConvProjLens> readGeoSimConvProjLens()
        {
            try
            {
                // Same pattern for projector lenses. A missing file or bad JSON gives an empty
                // table, and so does a JSON null through the ?? operator.
                return System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, GeoSimConvProjLens>>(File.ReadAllText(@".\Sim\geosim\GeoSimConvProjectorLens.json")) ?? new Dictionary<string, GeoSimConvProjLens>();
            }
            catch (Exception)
            {
                return new Dictionary<string, GeoSimConvProjLens>();
            }
        }

        /// <summary>
        /// ReadGeoSimConvCamera method
        /// </summary>
        public Dictionary<string, GeoSimConvCamera> readGeoSimConvCamera()
        {
            try
            {
                // Camera table. Its Width values feed the focal-length calculation in the import.
                return System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, GeoSimConvCamera>>(File.ReadAllText(@".\Sim\geosim\GeoSimConvCamera.json")) ?? new Dictionary<string, GeoSimConvCamera>();
            }
            catch (Exception)
            {
                return new Dictionary<string, GeoSimConvCamera>();
            }
        }

        /// <summary>
        /// ReadGeoSimConvCameraLens method
        /// </summary>
        public Dictionary<string, GeoSimConvCameraLens> readGeoSimConvCameraLens()
        {
            try
            {
                // Camera lens table. An empty table means every camera row fails its lens lookup.
                return System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, GeoSimConvCameraLens>>(File.ReadAllText(@".\Sim\geosim\GeoSimConvCameraLens.json")) ?? new Dictionary<string, GeoSimConvCameraLens>();
            }
            catch (Exception)
            {
                return new Dictionary<string, GeoSimConvCameraLens>();
            }
        }

        
        /// <summary>
        /// Loads the full camera catalog through CameraJson and Newtonsoft.Json with default
        /// settings, and wraps its Cameras list in a new collection that the import searches by
        /// model and lens.
        /// </summary>
        public ObservableCollection<Camera3DInformation>? getCameraObjectList()
        {
            try
            {
                var settings = new JsonSerializerSettings();

                // This returns null if the camera data cannot be loaded, and in that case the
                // import stops silently.
                return new ObservableCollection<Camera3DInformation>((JsonConvert.DeserializeObject<GarvoLio.Data.CameraData>(CameraJson.LoadDataFromJson(), settings)).Cameras);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// AddVirtualGeoSimImport method
        /// </summary>
        public void AddVirtualGeoSimImport(StructureObject? structureObject = null)
        {
            // Opens the file setting dialog box.
            WindowsFocusService windowsFocusService = App.GetService<IWindowsFocusService>() as WindowsFocusService;
            // The menu flag wraps only the dialog call, so it is already cleared before any
            // parsing or error dialog happens.
            if (windowsFocusService != null)
            {
                windowsFocusService.SetIsMenu(true);
            }

            string filePath = string.Empty;

            // An empty path means the dialog was cancelled.
            filePath = OpenCsv();
            if (windowsFocusService != null)
            {
                windowsFocusService.SetIsMenu(false);
            }

            // キャンセルボタンが押された
            if (filePath == string.Empty)
            {
                return;
            }

            string[]? strarray;
            try
            {
                // A failing ReadAllLines, for example on a missing or locked file, gives the same
                // file-format error as bad content.
                strarray = File.ReadAllLines(filePath);
            }
            catch (Exception)
            {
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileFmtErrorCode);
                return;
            }

            // Files with fewer than three lines are rejected, because the two header lines come
            // before any data.
            if (strarray.Length < 3)
            {
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileFmtErrorCode);
                return;
            }

            List<DeviceData> projectorDataList = new List<DeviceData>();
            List<DeviceData> cameraDataList = new List<DeviceData>();

            // Set when any data row is rejected. It decides whether the continue prompt appears
            // after parsing.
            bool confirch = false;

            // All four conversion tables and the camera catalog are loaded for each import, before
            // any row is read.
            Dictionary<string, GeoSimConvProjector> _geoSimConvProjectorList = readGeoSimConvProjector();
            Dictionary<string, GeoSimConvProjLens> _geoSimConvProjLensList = readGeoSimConvProjLens();
            Dictionary<string, GeoSimConvCamera> _geoSimConvCameraList = readGeoSimConvCamera();
            Dictionary<string, GeoSimConvCameraLens> _geoSimConvCameraLensList = readGeoSimConvCameraLens();
            ObservableCollection<Camera3DInformation>? _cameraFullList = getCameraObjectList();

            // Without the catalog or the model loader, the import stops with no message even
            // though a file was chosen.
            if (_cameraFullList == null || _modelDataLoader == null)
            {
                return;
            }

            // Any exception while parsing a row (too few columns, a non-numeric field, a failed
            // lookup) aborts the whole import with a file-format error. No objects are created in
            // that case, because creation only starts after this loop has finished.
            try
            {
                // Rows 0 and 1 are skipped as header lines, which is why a file needs at least
                // three lines to be accepted. Each data row must have at least 18 comma-separated
                // fields, and the fields are split on commas with no quoting support.
                for (int i = 2; i < strarray.Length; i++)
                {
                    // A row with fewer than 18 fields throws on the first missing index.
                    // decimal.Parse reads numbers using the current culture's format.
                    var substr = strarray[i].Split(',');
                    DeviceData deviceData = new DeviceData
                    {
                        Name = substr[0],
                        ModelName = substr[1],
                        Text = substr[2],
                        LensName = substr[3],
                        Zoom = decimal.Parse(substr[4]),
                        ShiftV = decimal.Parse(substr[5]),
                        ShiftH = decimal.Parse(substr[6]),
                        PupilofLensX = decimal.Parse(substr[7]),
                        PupilofLensY = decimal.Parse(substr[8]),
                        PupilofLensZ = decimal.Parse(substr[9]),
                        TipofLensX = decimal.Parse(substr[10]),
                        TipofLensY = decimal.Parse(substr[11]),
                        TipofLensZ = decimal.Parse(substr[12]),
                        Pitching = decimal.Parse(substr[13]),
                        Yawing = decimal.Parse(substr[14]),
                        Rolling = decimal.Parse(substr[15]),
                        Sequence = substr[16],
                        Flip = substr[17],
                        LensRotate = 0
                    };

                    // Units are converted and truncated toward zero. The shift fields are scaled
                    // by 100 to one decimal place, so 0.1234 becomes 12.3. The tip-of-lens
                    // coordinates are divided by 1000 to three decimal places, so 1234.5678
                    // becomes 1.234. The angles keep one decimal place, so -12.36 becomes -12.3.
                    deviceData.Zoom = Math.Round(deviceData.Zoom, 3, MidpointRounding.ToZero);
                    deviceData.ShiftV = Math.Round(deviceData.ShiftV * 100, 1, MidpointRounding.ToZero);
                    deviceData.ShiftH = Math.Round(deviceData.ShiftH * 100, 1, MidpointRounding.ToZero);
                    deviceData.TipofLensX = Math.Round(deviceData.TipofLensX / 1000, 3, MidpointRounding.ToZero);
                    deviceData.TipofLensY = Math.Round(deviceData.TipofLensY / 1000, 3, MidpointRounding.ToZero);
                    deviceData.TipofLensZ = Math.Round(deviceData.TipofLensZ / 1000, 3, MidpointRounding.ToZero);
                    deviceData.Pitching = Math.Round(deviceData.Pitching, 1, MidpointRounding.ToZero);
                    deviceData.Yawing = Math.Round(deviceData.Yawing, 1, MidpointRounding.ToZero);
                    deviceData.Rolling = Math.Round(deviceData.Rolling, 1, MidpointRounding.ToZero);

                    // Rotation defaults
                    deviceData.Pitching = -deviceData.Pitching;
                    // Pitch and roll change sign. For example, a pitch of 12.3 in the file becomes
                    // -12.3 here.
                    deviceData.Rolling = -deviceData.Rolling;
                    // Rotation Invert
                    if (deviceData.Flip == "Flip")
                    {
                        // A flipped device gets 180 added to its roll, wrapped so the result stays
                        // at or below 180. For example, 30 becomes -150 and -30 becomes 150. A
                        // roll of exactly 0 becomes 180.
                        deviceData.Rolling = deviceData.Rolling + (decimal)180.0 > (decimal)180.0 ? deviceData.Rolling - (decimal)180.0 : deviceData.Rolling + (decimal)180.0;
                    }

                    // Decimal helpers used for clamping: max raises a value to a lower limit and
                    // min lowers it to an upper limit.
                    Func<decimal, decimal, decimal> max = (v, u) => { return v > u ? v : u; };
                    Func<decimal, decimal, decimal> min = (v, u) => { return v < u ? v : u; };

                    // Equipment filter
                    bool machtch = false;
                    // Only names starting with "PJ" or "CAM" can match. Any other row leaves the
                    // match flag false, so it is counted as skipped and triggers the continue
                    // prompt.
                    if (deviceData.Name.StartsWith("PJ"))
                    {
                        // Scratch objects that GetLensConfigParams fills with the model's limits.
                        // They are only used for clamping this row and are not kept.
                        ProjectorObject projector = new ProjectorObject();
                        ProjectorLensTypeObject lensTypeObj = new ProjectorLensTypeObject();
                        // The model and lens are first mapped through the conversion tables and
                        // then checked against the model data. If the lens name is not found and
                        // contains a "/" after its first character, it is retried using only the
                        // part after the first "/".
                        if (_geoSimConvProjectorList.ContainsKey(deviceData.ModelName) && _geoSimConvProjLensList.ContainsKey(deviceData.LensName))
                        {
                            // The table value replaces the CSV name, so every later check, and the
                            // creation step, uses the program's names.
                            deviceData.ModelName = _geoSimConvProjectorList[deviceData.ModelName].ModelName;
                            string lensRotate = _geoSimConvProjLensList[deviceData.LensName].Rotate;
                            deviceData.LensName = _geoSimConvProjLensList[deviceData.LensName].LensName;
                            // The model must be known to the loader before its lens is checked.
                            machtch = _modelDataLoader.ModelNameCheck(deviceData.ModelName);
                            if (machtch)
                            {
                                machtch = _modelDataLoader.LensNameCheck(deviceData.ModelName, deviceData.LensName);
                                if (!machtch && deviceData.LensName.IndexOf("/") > 0)
                                {
                                    deviceData.LensName = deviceData.LensName.Substring(deviceData.LensName.IndexOf("/") + 1);
                                    machtch = _modelDataLoader.LensNameCheck(deviceData.ModelName, deviceData.LensName);
                                }
                            }
                            if (machtch)
                            {
                                deviceData.LensRotate = _modelDataLoader.GetDefaultLensRotateValue(deviceData.LensName);
                                // The file's rotation value is used only when the lens reports a
                                // default rotation of 1. In that case Left, Right, Top and Bottom
                                // map to 1 to 4, and any other value rejects the row.
                                if (deviceData.LensRotate == 1)
                                {
                                    if (lensRotate == "Left") { deviceData.LensRotate = 1; }
                                    else if (lensRotate == "Right") { deviceData.LensRotate = 2; }
                                    else if (lensRotate == "Top") { deviceData.LensRotate = 3; }
                                    else if (lensRotate == "Bottom") { deviceData.LensRotate = 4; }
                                    else { machtch = false;}
                                }
                            }
                            // Lens parameters are loaded and shift and zoom are clamped to the
                            // model's limits even when the model or lens check failed. Those
                            // values are only used if the row still matches.
                            _modelDataLoader.GetLensConfigParams(deviceData.ModelName, deviceData.LensName, ref lensTypeObj, ref projector);
                            // Clamp example: with a ShiftV range of -10 to 50, a value of 62.5
                            // becomes 50 and -15 becomes -10.
                            lensTypeObj.LensTransmittance = _modelDataLoader.GetLensTransmittanceByName(deviceData.LensName, deviceData.ModelName);
                            deviceData.ShiftV = max(deviceData.ShiftV, (decimal)(projector.AdjustInfo.LensShiftVMin));
                            deviceData.ShiftV = min(deviceData.ShiftV, (decimal)(projector.AdjustInfo.LensShiftVMax));
                            deviceData.ShiftH = max(deviceData.ShiftH, (decimal)(projector.AdjustInfo.LensShiftHMin));
                            deviceData.ShiftH = min(deviceData.ShiftH, (decimal)(projector.AdjustInfo.LensShiftHMax));
                            deviceData.Zoom = Math.Round(deviceData.Zoom, 3, MidpointRounding.ToZero);
                            deviceData.Zoom = max(deviceData.Zoom, (decimal)(projector.AdjustInfo.LensZoomMin));
                            deviceData.Zoom = min(deviceData.Zoom, (decimal)(projector.AdjustInfo.LensZoomMax));
                        }
                    }
                    else if (deviceData.Name.StartsWith("CAM"))
                    {
                        // Both the CSV model and the CSV lens must be keys in the camera tables,
                        // or the row stays unmatched.
                        if (_geoSimConvCameraList.ContainsKey(deviceData.ModelName) && _geoSimConvCameraLensList.ContainsKey(deviceData.LensName))
                        {
                            string modelName = deviceData.ModelName;
                            deviceData.ModelName = _geoSimConvCameraList[deviceData.ModelName].ModelName;
                            deviceData.LensName = _geoSimConvCameraLensList[deviceData.LensName].LensName;
                            int modelIdx = -1;
                            int lensIdx = -1;
                            // The catalog is searched for the converted model name with
                            // string.Equals, which compares ordinally and is case-sensitive, and
                            // then the lens is searched within that model. Both indices must be
                            // found for a match.
                            modelIdx = _cameraFullList.ToList().FindIndex(obj => obj.Name.Equals(deviceData.ModelName));
                            if (modelIdx >= 0)
                            {
                                lensIdx = _cameraFullList[modelIdx].Lenses.ToList().FindIndex(obj => obj.LensName.Equals(deviceData.LensName));
                            }
                            if (modelIdx >= 0 && lensIdx >= 0)
                            {
                                machtch = true;
                            }

                            if (machtch)
                            {
                                // Width is looked up under the CSV's original model name, because
                                // ModelName has already been replaced by the converted name. A
                                // width of 0 means the lens wide focal length is used. Otherwise
                                // zoom is multiplied by width, truncated to one decimal place, and
                                // clamped to the lens's wide–tele range. For example, 0.5 × 36 =
                                // 18.0.
                                float width = _geoSimConvCameraList[modelName].Width;
                                // Width example for the other branch: a zoom of 0.25 with a width
                                // of 36 gives 9.0, which is then raised to the lens's wide value
                                // if that is larger.
                                if (width == 0)
                                {
                                    deviceData.Zoom = (decimal)_cameraFullList[modelIdx].Lenses[lensIdx].FocalLengthWide;
                                }
                                else
                                {
                                    deviceData.Zoom = deviceData.Zoom * (decimal)width;
                                    deviceData.Zoom = Math.Round(deviceData.Zoom, 1, MidpointRounding.ToZero);
                                    deviceData.Zoom = max(deviceData.Zoom, (decimal)_cameraFullList[modelIdx].Lenses[lensIdx].FocalLengthWide);
                                    deviceData.Zoom = min(deviceData.Zoom, (decimal)_cameraFullList[modelIdx].Lenses[lensIdx].FocalLengthTele);
                                }
                            }
                        }
                    }

                    // The range checks apply to both kinds, after any flip shift. For example, a
                    // file roll of 170 is negated to -170 and, when flipped, becomes 10, which
                    // passes.
                    if (machtch)
                    {
                        // Angles outside -180..180 reject the row.
                        if (deviceData.Pitching < (decimal)(-180.0) || deviceData.Pitching > (decimal)(180.0) ||
                            deviceData.Yawing < (decimal)(-180.0) || deviceData.Yawing > (decimal)(180.0) ||
                            deviceData.Rolling < (decimal)(-180.0) || deviceData.Rolling > (decimal)(180.0))
                        {
                            machtch = false;
                        }

                        // This takes the first entry of the stage list. The tip-of-lens position
                        // must lie in a box of ±250 on X and Z and ±500 on Y, offset by the
                        // stage's user coordinate. With a user X of 10, the allowed X range is
                        // -260..240.
                        StageObject? stage = MasterDataManager.Default.StageList(true)[0];
                        // The bounds are floats and are compared with the decimal tip values
                        // converted to double. A tip Y of 0.5 passes whenever the stage's user Y
                        // lies between -500.5 and 499.5.
                        if (stage != null)
                        {
                            var posX_Min = -250.0f - stage.UserCoordinate.X;
                            var posX_Max = 250.0f - stage.UserCoordinate.X;
                            var posY_Min = -500.0f - stage.UserCoordinate.Y;
                            var posY_Max = 500.0f - stage.UserCoordinate.Y;
                            var posZ_Min = -250.0f - stage.UserCoordinate.Z;
                            var posZ_Max = 250.0f - stage.UserCoordinate.Z;
                            if ((double)deviceData.TipofLensX < posX_Min || (double)deviceData.TipofLensX > posX_Max ||
                                (double)deviceData.TipofLensY < posY_Min || (double)deviceData.TipofLensY > posY_Max ||
                                (double)deviceData.TipofLensZ < posZ_Min || (double)deviceData.TipofLensZ > posZ_Max)
                            {
                                machtch = false;
                            }
                        } else
                        {
                            // A null first stage rejects the row as well.
                            machtch = false;
                        }
                    }

                    if (machtch)
                    {
                        // The prefix is checked again to choose the list. A matched row starts
                        // with exactly one of the two prefixes, because matching only happens in
                        // those two branches.
                        if (deviceData.Name.StartsWith("PJ"))
                        {
                            projectorDataList.Add(deviceData);
                        }
                        if (deviceData.Name.StartsWith("CAM"))
                        {
                            cameraDataList.Add(deviceData);
                        }
                    }
                    else
                    {
                        // At least one row was rejected, so the user is asked whether to import
                        // the rows that matched.
                        confirch = true;
                    }
                }
            }
            catch (Exception)
            {
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileFmtErrorCode);
                return;
            }

            if (confirch)
            {
                string? strProgMassage = GetLanguageText("S_DL_Delete_Msg_Object");
                // A null result or false from the dialog cancels the import.
                var result = MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Warning, GetLanguageText("C_File_Import"), GetLanguageText("S_ImpGeo_Continue"), GetLanguageText("C_File_Import"), GetLanguageText("GL_Cancel"));
                // A dialog that is closed without a choice returns null and is treated like a
                // cancel.
                if(result == null || (bool)result == false)
                {
                    return;
                }
            }

            int projectorCount = projectorDataList.Count;
            int cameraCount = cameraDataList.Count;

            // The current counts are read once, after the prompt, and compared with > rather than
            // >=. With Projector_Num 10 and 7 existing projectors, 3 matched rows are allowed,
            // while 4 would refuse the whole import.
            int projectorObjectNum = MasterDataManager.Default.GetObjectNum(ObjectTypes.Projector);
            int cameraObjectNum = MasterDataManager.Default.GetObjectNum(ObjectTypes.Camera);

            // The limit is checked against the batch as a whole. If the rows that matched would
            // push either type past its maximum, nothing is imported at all.
            if (projectorObjectNum + projectorCount > GlobalSettingModeService.Instance.globalObjNumMode.Projector_Num
                || cameraObjectNum + cameraCount > GlobalSettingModeService.Instance.globalObjNumMode.Camera_Num)
            {
                MessageBoxWindow.ShowWarningDialog(null, ErrorCode.S_MaximumNumErrorCode);
                return;
            }

            // Nothing is created when no rows matched.
            if (projectorCount + cameraCount == 0)
            {
                // At this point a batch of zero is possible, for example when every row was
                // rejected and the user chose to continue.
                return;
            }

            List<ProjectorObject> projectorList = new List<ProjectorObject>();
            // Projectors are built in file order, so index i here matches index i in
            // projectorDataList and later in the create results.
            for (int i = 0; i < projectorCount; i++)
            {
                ProjectorObject objProj = new ProjectorObject();
                var projector = IIAObjectFactory.Default.CreateObject(objProj) as ProjectorObject;
                
                projector.ProjectorInfo.ModelName = projectorDataList[i].ModelName;
                // The stored lens name goes through GetLensNameForModel, while GetLensConfigParams
                // below still receives the matched name from the row.
                projector.ProjectorInfo.LensName = _modelDataLoader.GetLensNameForModel(projectorDataList[i].LensName);

                projector.ProjectorInfo.ModelNameOri = projector.ProjectorInfo.ModelName;
                var lensList = _modelDataLoader.GetLensList(projector.ProjectorInfo.ModelName);
                // The original lens name is set to the first key in the model's lens list, not to
                // the imported lens.
                projector.ProjectorInfo.LensNameOri = lensList.ElementAt(0).Key;

                projector.ProjectorInfo.DeviceName = projector.ObjName;

                // Each imported device takes the next color from Sim_ColorManager, and the
                // projector's current and original colors start out equal.
                Color tempColor = CommonGlobal.Sim_ColorManager.GetColor();
                projector.AppearanceObject.color = new(tempColor.R, tempColor.G, tempColor.B, tempColor.A);
                projector.AppearanceObject.colorOri = new(tempColor.R, tempColor.G, tempColor.B, tempColor.A);

                // Default zoom is applied first, then the lens parameters, then the row's zoom,
                // shifts and rotation. Fields written by the row afterward therefore hold the
                // file's values.
                _modelDataLoader.GetDefaultZoomValue(projector);

                ProjectorLensTypeObject lensTypeObj = new ProjectorLensTypeObject();
                _modelDataLoader.GetLensConfigParams(projectorDataList[i].ModelName, projectorDataList[i].LensName, ref lensTypeObj, ref projector);
                lensTypeObj.LensTransmittance = _modelDataLoader.GetLensTransmittanceByName(projectorDataList[i].LensName, projectorDataList[i].ModelName);

                // The lens object's current and default aspect both take the projector's
                // ScreenFormat as it stands after the loader calls.
                lensTypeObj.aspect.x = projector.ProjectorInfo.ScreenFormat.X;
                lensTypeObj.aspect.y = projector.ProjectorInfo.ScreenFormat.Y;
                lensTypeObj.defaultAspect.x = projector.ProjectorInfo.ScreenFormat.X;
                lensTypeObj.defaultAspect.y = projector.ProjectorInfo.ScreenFormat.Y;
                lensTypeObj.Zoom = (double)projectorDataList[i].Zoom;
                projector.ProjectorAndLensTypeObject = lensTypeObj;
                projector.AdjustInfo.LensShiftV = (double)projectorDataList[i].ShiftV;
                projector.AdjustInfo.LensShiftH = (double)projectorDataList[i].ShiftH;
                projector.AdjustInfo.LensZoom = (double)projectorDataList[i].Zoom;
                projector.AdjustInfo.LensRotate = projectorDataList[i].LensRotate;

                IIAVector3 lensTip;
                lensTip.X = (float)projectorDataList[i].TipofLensX;
                lensTip.Y = (float)projectorDataList[i].TipofLensY;
                lensTip.Z = (float)projectorDataList[i].TipofLensZ;
                projector.ConfigInfo.Center = lensTip;

                IIAVector3 tmpR;
                tmpR.X = (float)projectorDataList[i].Pitching;
                tmpR.Y = (float)projectorDataList[i].Yawing;
                tmpR.Z = (float)projectorDataList[i].Rolling;

                projector.ConfigInfo.Rotation = tmpR;
                // Imported devices are marked IsCreate false before the create request, not in a
                // reply handler.
                projector.ConfigInfo.IsCreate = false;

                // The major, minor and extra ids come from the loader by model name. The reply
                // handler later fetches the GetOriginal variants for the virtual device.
                projector.ProjectorInfo.MajorId = _modelDataLoader.GetMajorIdByModel(projector.ProjectorInfo.ModelName);
                projector.ProjectorInfo.MinorId = _modelDataLoader.GetMinorIdByModel(projector.ProjectorInfo.ModelName);
                projector.ProjectorInfo.ExtId = _modelDataLoader.GetExtIdByModel(projector.ProjectorInfo.ModelName);

                projectorList.Add(projector);
            }

            List<CameraObject> cameraList = new List<CameraObject>();
            for (int i = 0; i < cameraCount; i++)
            {
                var camera = new CameraObject();
                var cameraObj = IIAObjectFactory.Default.CreateObject(camera) as CameraObject;

                // A null factory result ends the import before any create request is sent, so no
                // device of the batch reaches CreateObjectMsg.
                if (cameraObj == null)
                {
                    return;
                }

                int modelIdx = -1;
                int lensIdx = -1;
                // Every row in cameraDataList already matched a model and lens during parsing,
                // which gives modelIdx and lensIdx values of 0 or more here.
                modelIdx = _cameraFullList.ToList().FindIndex(obj => obj.Name.Equals(cameraDataList[i].ModelName));
                if (modelIdx >= 0)
                {
                    lensIdx = _cameraFullList[modelIdx].Lenses.ToList().FindIndex(obj => obj.LensName.Equals(cameraDataList[i].LensName));
                }

                // Resolution comes from the catalog's pixel counts, converted to int.
                cameraObj.SettingInfo.ResolutionWidth = (int)_cameraFullList[modelIdx].PixelCountX;
                cameraObj.SettingInfo.ResolutionHeight = (int)_cameraFullList[modelIdx].PixelCountY;
                Color tempColor = CommonGlobal.Sim_ColorManager.GetColor();
                cameraObj.CameraAppearance.Color = new(tempColor.R, tempColor.G, tempColor.B, tempColor.A);

                cameraObj.CameraInfo.ModelName = cameraDataList[i].ModelName;
                cameraObj.CameraInfo.DeviceType = _cameraFullList[modelIdx].CameraTypes;
                cameraObj.CameraInfo.LensName = cameraDataList[i].LensName;
                cameraObj.CameraInfo.SensorSizeX = _cameraFullList[modelIdx].SensorSizeX;
                cameraObj.CameraInfo.SensorSizeY = _cameraFullList[modelIdx].SensorSizeY;
                cameraObj.CameraInfo.PixelCountX = _cameraFullList[modelIdx].PixelCountX;
                cameraObj.CameraInfo.PixelCountY = _cameraFullList[modelIdx].PixelCountY;
                cameraObj.CameraInfo.Format = _cameraFullList[modelIdx].Format;
                // Lens data, meaning the focal range, scale interval, blade count and fish-eye
                // flag, is copied from the matched catalog lens.
                cameraObj.CameraInfo.FocalLengthWide = _cameraFullList[modelIdx].Lenses[lensIdx].FocalLengthWide;
                cameraObj.CameraInfo.FocalLengthTele = _cameraFullList[modelIdx].Lenses[lensIdx].FocalLengthTele;
                cameraObj.CameraInfo.ScaleInterval = _cameraFullList[modelIdx].Lenses[lensIdx].ScaleInterval;
                cameraObj.CameraInfo.BladeCount = _cameraFullList[modelIdx].Lenses[lensIdx].BladeCount;
                cameraObj.CameraInfo.FishEye = _cameraFullList[modelIdx].Lenses[lensIdx].FishEye;

                IIAVector3 lensTip;
                lensTip.X = (float)cameraDataList[i].TipofLensX;
                lensTip.Y = (float)cameraDataList[i].TipofLensY;
                lensTip.Z = (float)cameraDataList[i].TipofLensZ;
                cameraObj.ConfigInfo.Center = lensTip;

                IIAVector3 tmpR;
                tmpR.X = (float)cameraDataList[i].Pitching;
                tmpR.Y = (float)cameraDataList[i].Yawing;
                tmpR.Z = (float)cameraDataList[i].Rolling;
                cameraObj.ConfigInfo.Rotation = tmpR;
                cameraObj.ConfigInfo.IsCreate = false;

                cameraList.Add(cameraObj);
            }

            // The action below runs under the progress dialog. It first converts the rotations of
            // any XYZ-sequence devices, with projectors fully finished before cameras start, and
            // only then creates the objects.
            Action action = () =>
            {
                // One flag serves both phases. It is reset to false between the projector phase
                // and the camera phase.
                bool isComplete = false;
                Task t = null;
                // Each conversion calls back with the next index. The callback then continues the
                // scan from that index, so conversions run one at a time, and it sets isComplete
                // once the scan passes the end of the list.
                callback_p = delegate (int i)
                {
                    // The scan resumes at the index after the finished conversion. With XYZ rows
                    // at 0 and 3, the reply for row 0 calls this with 1 and the scan stops at 3.
                    // The reply for row 3 then calls it with 4, which ends the chain.
                    for (; i < projectorCount; i++)
                    {
                        if (projectorDataList[i].Sequence == "XYZ")
                        {
                            convertRotation(projectorList[i], projectorDataList[i], callback_p, i);
                            break;
                        }
                    }
                    // projectorList.Count equals projectorCount, because one object was built per
                    // matched row.
                    if (i >= projectorList.Count)
                    {
                        isComplete = true;
                    }
                };
                callback_c = delegate (int i)
                {
                    for (; i < cameraCount; i++)
                    {
                        if (cameraDataList[i].Sequence == "XYZ")
                        {
                            convertRotation(cameraList[i], cameraDataList[i], callback_c, i);
                            break;
                        }
                    }
                    if (i >= cameraList.Count)
                    {
                        isComplete = true;
                    }
                };
                // Projectors are scanned from index 0. If no row is XYZ, the scan ends at the
                // count and the flag is set at once, so the wait below does not loop.
                t = Task.Run(delegate
                {
                    int i = 0;
                    for (; i < projectorCount; i++)
                    {
                        if (projectorDataList[i].Sequence == "XYZ")
                        {
                            convertRotation(projectorList[i], projectorDataList[i], callback_p, i);
                            break;
                        }
                    }
                    if (i >= projectorDataList.Count) { isComplete = true; }
                    // This polls until the callback chain reports it is complete, which keeps the
                    // worker task alive until the last asynchronous conversion has returned.
                    while (!isComplete) { Thread.Sleep(10); }
                    return;
                });
                // Blocks the progress action until every projector conversion has replied. Only
                // after that does the camera phase begin.
                Task.WaitAll(t);

                isComplete = false;
                // The camera phase repeats the projector pattern, using callback_c and
                // cameraDataList.
                t = Task.Run(delegate
                {
                    int i = 0;
                    for (; i < cameraCount; i++)
                    {
                        if (cameraDataList[i].Sequence == "XYZ")
                        {
                            convertRotation(cameraList[i], cameraDataList[i], callback_c, i);
                            break;
                        }
                    }
                    if (i >= cameraDataList.Count) { isComplete = true; }
                    while (!isComplete) { Thread.Sleep(10); }
                    return;
                });
                Task.WaitAll(t);

                // Creation follows all conversions, so each object is sent with the rotation that
                // convertRotation has already written to its ConfigInfo.
                CreateObjectMsg msg = CommunicationMsgManager.Default.GetMessage<CreateObjectMsg>();

                // All projectors go in one request. Only an object[] reply is processed, read in
                // request order.
                msg.CreateObjectsWpf(projectorList.ToArray(), (object result) =>
                {
                    // Only an object[] result carries one handle per created projector, in the
                    // same order as projectorList. A zero handle means that projector is skipped.
                    if (result is bool || !(result is object[]))
                    {
                        return;
                    }

                    var results = (object[])result;
                    for (int i = 0; i < results.Length; i++)
                    {
                        // Each entry is unboxed to nint, so the array must hold nint values for
                        // this cast to succeed.
                        nint hWnd = (nint)results[i];
                        if (hWnd != IntPtr.Zero)
                        {
                            // The handle is stored as TextureSender before the controller setup,
                            // which is given that handle.
                            projectorList[i].TextureSender = hWnd;

                            var message = new DeviceTreeUpdateMessage
                            {
                                DeviceType = ObjectTypes.Projector,
                                Device = projectorList[i],
                                IsSelected = false
                            };
                            WeakReferenceMessenger.Default.Send<DeviceTreeUpdateMessage, string>(message, MessageToken.DeviceTreeUpadate);

                            PjInfo4Rmia pjInfo4Rmia = new PjInfo4Rmia();
                            // The virtual device receives the loader's original ids for the model,
                            // which are separate from the ids stored on ProjectorInfo when the
                            // object was built.
                            pjInfo4Rmia.MajorId = _modelDataLoader.GetOriginalMajorIdByModel(projectorList[i].ProjectorInfo.ModelName);
                            pjInfo4Rmia.MinorId = _modelDataLoader.GetOriginalMinorIdByModel(projectorList[i].ProjectorInfo.ModelName);
                            pjInfo4Rmia.ExtId = _modelDataLoader.GetOriginalExtIdByModel(projectorList[i].ProjectorInfo.ModelName);
                            ProjectorController pjController = ProjectManager.GetInstance().GetController(ControllerType.ProjectorController, projectorList[i].ObjId) as ProjectorController;

                            try
                            {
                                if (pjController == null)
                                {
                                    throw new InvalidOperationException("ObjectManager.cs AddVirtualGeoSimImport pjController is null");
                                }
                                // The virtual device has to be set up before its resolution and
                                // model info can be read back. The auto-link message is sent only
                                // when setup succeeds.
                                pjController.SetupPjVirtualDevice(@".\CommandXML", projectorList[i].ProjectorInfo.ModelName, projectorList[i].TextureSender, pjInfo4Rmia);

                                // Resolution and model details are read back from the virtual
                                // device after setup. If the controller is missing, the thrown
                                // exception skips these steps and the auto-link message, and is
                                // only logged.
                                projectorList[i].ProjectorInfo.ResolutionWidth = pjController.iiaPjVirtualDevice.RmiaPjSetting.PjResolution.Width;
                                projectorList[i].ProjectorInfo.ResolutionHeight = pjController.iiaPjVirtualDevice.RmiaPjSetting.PjResolution.Height;

                                projectorList[i].ProjectorInfo.DisplayDevice = pjController.iiaPjVirtualDevice.RmiaModelInfo.DisplayDevice;
                                projectorList[i].ProjectorInfo.BlkLevelGeoLinked = pjController.iiaPjVirtualDevice.RmiaModelInfo.BlkLevelGeoLinked;
                                projectorList[i].ProjectorInfo.UniTableSizeHor = pjController.iiaPjVirtualDevice.RmiaModelInfo.UniTableSizeHor;
                                projectorList[i].ProjectorInfo.UniTableSizeVer = pjController.iiaPjVirtualDevice.RmiaModelInfo.UniTableSizeVer;
                                projectorList[i].ProjectorInfo.UniStepSizeHor = pjController.iiaPjVirtualDevice.RmiaModelInfo.UniStepSizeHor;
                                projectorList[i].ProjectorInfo.UniStepSizeVer = pjController.iiaPjVirtualDevice.RmiaModelInfo.UniStepSizeVer;
                                projectorList[i].ProjectorInfo.UniAdjustmentLevel = pjController.iiaPjVirtualDevice.RmiaModelInfo.UniAdjustmentLevel;
                                projectorList[i].ProjectorInfo.UniAdjustmentRangeMin = pjController.iiaPjVirtualDevice.RmiaModelInfo.UniAdjustmentRangeMin;
                                projectorList[i].ProjectorInfo.UniAdjustmentRangeMax = pjController.iiaPjVirtualDevice.RmiaModelInfo.UniAdjustmentRangeMax;
                                projectorList[i].ProjectorInfo.GeoCursorSelect = pjController.iiaPjVirtualDevice.RmiaModelInfo.GeoCursorSelect;

                                WeakReferenceMessenger.Default.Send<DeviceTreeUpdateMessage, string>(message, MessageToken.ProjectorAutoLinkSim);
                            }
                            catch (InvalidOperationException ex)
                            {
                                LogUtils.Error(ex);
                            }
                        }
                    }
                });
                // Cameras are sent in a second request after the projectors. Their reply is
                // handled the same way, but with TextureReceiver instead of TextureSender and with
                // no controller setup.
                msg.CreateObjectsWpf(cameraList.ToArray(), (object result) =>
                {
                    if (result is bool || !(result is object[]))
                    {
                        return;
                    }

                    var results = (object[])result;
                    for (int i = 0; i < results.Length; i++)
                    {
                        nint hWnd = (nint)results[i];
                        if (hWnd != IntPtr.Zero)
                        {
                            cameraList[i].TextureReceiver = hWnd;

                            var message = new DeviceTreeUpdateMessage
                            {
                                DeviceType = ObjectTypes.Camera3D,
                                Device = cameraList[i],
                                ParentId = string.Empty
                            };
                            // DeviceName mirrors the object name that the factory assigned.
                            cameraList[i].CameraInfo.DeviceName = cameraList[i].ObjName;
                            // The focal length is taken from the import row with the same index,
                            // which relies on results being in the same order as cameraList.
                            cameraList[i].CameraInfo.FocalLenght = (float)cameraDataList[i].Zoom;
                            WeakReferenceMessenger.Default.Send<DeviceTreeUpdateMessage, string>(message, MessageToken.DeviceTreeUpadate);
                        }
                    }
                });
            };

            // Everything after parsing and validation, from the rotation conversion to the two
            // create requests, runs inside this action.
            ProgressBarWindow.ShowDialog(null, action, "", "", false);
        }

        /// <summary>
        /// ConvertRotation method
        /// </summary>
        public static void convertRotation(GeneralObject obj, DeviceData deviceData, Action<int> callback, int index)
        {
            // Only XYZ rows are handled. For any other sequence nothing happens and the callback
            // is not invoked, so callers pass only XYZ rows.
            ConvertRotationMsg convertRotationMsg;

            UpdateObjectMsg updateObjectMsg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();

            if (deviceData.Sequence == "XYZ")
            {
                // The id and flip text travel with the request. The reply reads them back from
                // convertRotationMsg.userInfo in this order.
                List<string> userInfo = new List<string> { obj.ObjId, deviceData.Flip };

                // Pitch, yaw and roll become X, Y and Z of the rotation sent for conversion.
                IIAVector3 rotation2 = new IIAVector3((float) deviceData.Pitching, (float) deviceData.Yawing, (float) deviceData.Rolling);
                // For flipped devices, 180 is added to yaw before the conversion and again to the
                // converted yaw afterward, each time wrapped so it stays at or below 180. For
                // example, 30 becomes -150.
                if (deviceData.Flip == "Flip")
                {
                    rotation2.Y = rotation2.Y + 180 > 180 ? rotation2.Y - 180 : rotation2.Y + 180;
                }

                // Each call creates its own message, and the reply reads userInfo from that same
                // instance.
                convertRotationMsg = new ConvertRotationMsg();

                convertRotationMsg.XYZEuler2ZXYEuler(rotation2, userInfo, (res) =>
                {
                    IIAVector3 rotation = res;
                    try
                    {
                        if (convertRotationMsg.userInfo == null)
                        {
                            throw new InvalidOperationException("ObjectManager.cs convertRotation convertRotationMsg.userInfo is null");
                        }
                        string objId = convertRotationMsg.userInfo[0];
                        string flip = convertRotationMsg.userInfo[1];
                        IIAVector3 rotation3;
                        // The converted angles are truncated toward zero to one decimal place, so
                        // 12.39 becomes 12.3.
                        rotation3.X = (float) Math.Round((decimal)rotation.X, 1, MidpointRounding.ToZero);
                        rotation3.Y = (float) Math.Round((decimal)rotation.Y, 1, MidpointRounding.ToZero);
                        rotation3.Z = (float) Math.Round((decimal)rotation.Z, 1, MidpointRounding.ToZero);
                        // The second yaw shift applies to the truncated converted angles. For
                        // example, a converted yaw of 12.39 truncates to 12.3 and, when flipped,
                        // becomes -167.7.
                        if (flip == "Flip")
                        {
                            rotation3.Y = rotation3.Y + 180 > 180 ? rotation3.Y - 180 : rotation3.Y + 180;
                        }

                        // The rotation is sent as an update for objId and is also written to the
                        // object's ConfigInfo. The reply to the update is ignored.
                        updateObjectMsg.UpdateConfigInfo_RotationWpf(objId, rotation3, (v) => {});
                        obj.ConfigInfo.Rotation = rotation3;
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                    // The callback always runs, even after an error, so the sequential conversion
                    // chain keeps moving and the waiting loop can finish.
                    if (callback != null) { callback(index + 1); }
                });
            }
        }

        /// <summary>
        /// Add Vivirtual Camera method
        /// </summary>
        public CameraObject AddCamera(CameraObject cameraObject = null)
        {
            // This builds the camera directly and returns it. It returns null when the limit is
            // reached or the factory result is not a CameraObject.
            if (MasterDataManager.Default.GetObjectNum(ObjectTypes.Camera) >= GlobalSettingModeService.Instance.globalObjNumMode.Camera_Num)
            {
                MessageBoxWindow.ShowWarningDialog(null, ErrorCode.S_MaximumNumErrorCode);
                return null;
            }
            var objCamera = new CameraObject();
            var camera = IIAObjectFactory.Default.CreateObject(objCamera) as CameraObject;

            if (camera == null)
            {
                return null;
            }
            if (cameraObject != null)
            {
                // A source camera supplies resolution, name, appearance, camera info and
                // placement. The color is replaced with the next managed color, the IP address is
                // cleared, and the device name follows the source's name.
                camera.SettingInfo.ResolutionWidth = cameraObject.SettingInfo.ResolutionWidth;
                camera.SettingInfo.ResolutionHeight = cameraObject.SettingInfo.ResolutionHeight;
                camera.ObjName = cameraObject.ObjName;
                Color tempColor = CommonGlobal.Sim_ColorManager.GetColor();
                camera.CameraAppearance = cameraObject.CameraAppearance;
                camera.CameraAppearance.Color = new(tempColor.R, tempColor.G, tempColor.B, tempColor.A);
                camera.CameraInfo = cameraObject.CameraInfo;
                camera.CameraInfo.IpAddress = "";
                camera.CameraInfo.DeviceName = cameraObject.ObjName;
                camera.ConfigInfo = cameraObject.ConfigInfo;
            }
            CommunicationMsgManager.Default.GetMessage<CreateObjectMsg>().CreateObjectWpf(camera, (result) =>
            {
                // Only an IntPtr result carries the texture handle. A bool result means no handle
                // was returned, so the camera is not added to the device tree.
                if (result is bool || !(result is System.IntPtr))
                {
                    return;
                }

                nint hWnd = (nint)result;
                if (hWnd != IntPtr.Zero)
                {
                    camera.TextureReceiver = hWnd;
                    camera.ConfigInfo.IsCreate = false;
                    var message = new DeviceTreeUpdateMessage
                    {
                        DeviceType = ObjectTypes.Camera3D,
                        Device = camera,
                        ParentId = string.Empty
                    };
                    WeakReferenceMessenger.Default.Send<DeviceTreeUpdateMessage, string>(message, MessageToken.DeviceTreeUpadate);
                }
            });
            // The returned camera is the same object that the reply handler updates with its
            // handle.
            return camera;
        }

        /// <summary>
        /// Add Vivirtual Projector method
        /// </summary>
        public async void AddVirtualProjector(ProjectorObject projectorObject = null)
        {
            // This check runs on the calling thread before the worker task starts, so the warning
            // dialog comes from the caller's thread.
            if (MasterDataManager.Default.GetObjectNum(ObjectTypes.Projector) >= GlobalSettingModeService.Instance.globalObjNumMode.Projector_Num)
            {
                MessageBoxWindow.ShowWarningDialog(null, ErrorCode.S_MaximumNumErrorCode);
                return;
            }

            // Object creation runs on a worker thread. The method is async void, so callers cannot
            // await it and cannot observe exceptions it raises.
            await Task.Run(() =>
                {
                    // Without a source projector, nothing happens past the limit check. A call
                    // with no arguments binds to the parameterless AddVirtualProjector instead,
                    // because C# prefers it.
                    if (projectorObject == null || _modelDataLoader == null)
                    {
                        return;
                    }
                    var objProjector = new ProjectorObject();
                    var projector = IIAObjectFactory.Default.CreateObject(objProjector) as ProjectorObject;
                    if (projector != null)
                    {
                        // The copy keeps the new ObjId. Name, appearance (with a new color),
                        // placement, model, lens, screen format, image direction and ids come from
                        // the source, and the current model and lens names also become the Ori
                        // values.
                        projector.ObjName = projectorObject.ObjName;
                        projector.ProjectorInfo.DeviceName = projectorObject.ObjName;
                        projector.AppearanceObject = projectorObject.AppearanceObject;
                        Color tempColor = CommonGlobal.Sim_ColorManager.GetColor();
                        projector.AppearanceObject.color = new(tempColor.R, tempColor.G, tempColor.B, tempColor.A);
                        projector.AppearanceObject.colorOri = new(tempColor.R, tempColor.G, tempColor.B, tempColor.A);
                        projector.ConfigInfo = projectorObject.ConfigInfo;
                        projector.ProjectorInfo.ModelName = projectorObject.ProjectorInfo.ModelName;
                        projector.ProjectorInfo.LensName = projectorObject.ProjectorInfo.LensName;
                        projector.ProjectorInfo.ModelNameOri = projector.ProjectorInfo.ModelName;
                        projector.ProjectorInfo.LensNameOri = projector.ProjectorInfo.LensName;
                        projector.ProjectorInfo.ScreenFormat = projectorObject.ProjectorInfo.ScreenFormat;
                        projector.ProjectorInfo.ImageDirection = projectorObject.ProjectorInfo.ImageDirection;
                        projector.ProjectorInfo.MajorId = projectorObject.ProjectorInfo.MajorId;
                        projector.ProjectorInfo.MinorId = projectorObject.ProjectorInfo.MinorId;
                        projector.ProjectorInfo.ExtId = projectorObject.ProjectorInfo.ExtId;


                        // All lens limits and positions are copied as they are, without clamping.
                        projector.AdjustInfo.LensZoomMax = projectorObject.AdjustInfo.LensZoomMax;
                        projector.AdjustInfo.LensZoomMin = projectorObject.AdjustInfo.LensZoomMin;
                        projector.AdjustInfo.LensZoom = projectorObject.AdjustInfo.LensZoom;
                        projector.AdjustInfo.LensShiftHMax = projectorObject.AdjustInfo.LensShiftHMax;
                        projector.AdjustInfo.LensShiftHMin = projectorObject.AdjustInfo.LensShiftHMin;
                        projector.AdjustInfo.LensShiftVMax = projectorObject.AdjustInfo.LensShiftVMax;
                        projector.AdjustInfo.LensShiftVMin = projectorObject.AdjustInfo.LensShiftVMin;
                        projector.AdjustInfo.LensShiftH = projectorObject.AdjustInfo.LensShiftH;
                        projector.AdjustInfo.LensShiftV = projectorObject.AdjustInfo.LensShiftV;
                        projector.AdjustInfo.LensRotate = projectorObject.AdjustInfo.LensRotate;
                        projector.AdjustInfo.DistanceMin = projectorObject.AdjustInfo.DistanceMin;
                        projector.AdjustInfo.ProjectionMethod = projectorObject.AdjustInfo.ProjectionMethod;
                        projector.AdjustInfo.GeoSaveInIndex = projectorObject.AdjustInfo.GeoSaveInIndex;
                        projector.AdjustInfo.GeoSaveInIndexEnable = projectorObject.AdjustInfo.GeoSaveInIndexEnable;
                        ProjectorLensTypeObject lensTypeObj = new ProjectorLensTypeObject();
                        // The lens-type object is shared with the source projector, not copied.
                        lensTypeObj = projectorObject.ProjectorAndLensTypeObject;
                        projector.ProjectorAndLensTypeObject = lensTypeObj;
                    }
                    CommunicationMsgManager.Default.GetMessage<CreateObjectMsg>().CreateObjectWpf(projector, (result) =>
                    {
                        if (result is bool || !(result is System.IntPtr))
                        {
                            return;
                        }

                        nint hWnd = (nint)result;
                        if (hWnd != IntPtr.Zero)
                        {
                            projector.TextureSender = hWnd;
                            projector.ConfigInfo.IsCreate = false;

                            // Unlike the other add methods, this tree update carries the source
                            // projector's ParentId, so the copy is placed under the same parent.
                            var message = new DeviceTreeUpdateMessage
                            {
                                DeviceType = ObjectTypes.Projector,
                                Device = projector,
                                ParentId = projectorObject.ParentId
                            };
                            WeakReferenceMessenger.Default.Send<DeviceTreeUpdateMessage, string>(message, MessageToken.DeviceTreeUpadate);

                            PjInfo4Rmia pjInfo4Rmia = new PjInfo4Rmia();
                            pjInfo4Rmia.MajorId = _modelDataLoader.GetOriginalMajorIdByModel(projector.ProjectorInfo.ModelName);
                            pjInfo4Rmia.MinorId = _modelDataLoader.GetOriginalMinorIdByModel(projector.ProjectorInfo.ModelName);
                            pjInfo4Rmia.ExtId = _modelDataLoader.GetOriginalExtIdByModel(projector.ProjectorInfo.ModelName);
                            ProjectorController pjController = ProjectManager.GetInstance().GetController(ControllerType.ProjectorController, projector.ObjId) as ProjectorController;

                            try
                            {
                                if (pjController == null)
                                {
                                    throw new InvalidOperationException("ObjectManager.cs CreateObjectWpf pjController is null");
                                }
                                // Setup uses the model name, the new handle and the original ids.
                                // Unlike in the GeoSim import, no auto-link message follows.
                                pjController.SetupPjVirtualDevice(@".\CommandXML", projector.ProjectorInfo.ModelName, projector.TextureSender, pjInfo4Rmia);

                                projector.ProjectorInfo.ResolutionWidth = pjController.iiaPjVirtualDevice.RmiaPjSetting.PjResolution.Width;
                                projector.ProjectorInfo.ResolutionHeight = pjController.iiaPjVirtualDevice.RmiaPjSetting.PjResolution.Height;

                                projector.ProjectorInfo.DisplayDevice = pjController.iiaPjVirtualDevice.RmiaModelInfo.DisplayDevice;
                                projector.ProjectorInfo.BlkLevelGeoLinked = pjController.iiaPjVirtualDevice.RmiaModelInfo.BlkLevelGeoLinked;
                                projector.ProjectorInfo.UniTableSizeHor = pjController.iiaPjVirtualDevice.RmiaModelInfo.UniTableSizeHor;
                                projector.ProjectorInfo.UniTableSizeVer = pjController.iiaPjVirtualDevice.RmiaModelInfo.UniTableSizeVer;
                                projector.ProjectorInfo.UniStepSizeHor = pjController.iiaPjVirtualDevice.RmiaModelInfo.UniStepSizeHor;
                                projector.ProjectorInfo.UniStepSizeVer = pjController.iiaPjVirtualDevice.RmiaModelInfo.UniStepSizeVer;
                                projector.ProjectorInfo.UniAdjustmentLevel = pjController.iiaPjVirtualDevice.RmiaModelInfo.UniAdjustmentLevel;
                                projector.ProjectorInfo.UniAdjustmentRangeMin = pjController.iiaPjVirtualDevice.RmiaModelInfo.UniAdjustmentRangeMin;
                                projector.ProjectorInfo.UniAdjustmentRangeMax = pjController.iiaPjVirtualDevice.RmiaModelInfo.UniAdjustmentRangeMax;
                                projector.ProjectorInfo.GeoCursorSelect = pjController.iiaPjVirtualDevice.RmiaModelInfo.GeoCursorSelect;
                            }
                            catch (InvalidOperationException ex)
                            {
                                LogUtils.Error(ex);
                            }
                        }
                    });
                });
        }

        /// <summary>
        /// Add Vivirtual FMP method
        /// </summary>
        public void AddFMP(FmpObject fmpObject = null)
        {
            // FMP devices are checked against Media_Num.
            if (MasterDataManager.Default.GetObjectNum(ObjectTypes.Fmp) >= GlobalSettingModeService.Instance.globalObjNumMode.Media_Num)
            {
                MessageBoxWindow.ShowWarningDialog(null, ErrorCode.S_MaximumNumErrorCode);
                return;
            }
            // A null source returns after the limit check. This method has no dialog path.
            if (fmpObject == null)
            {
                return;
            }
            //create FMP Device
            var objFmp = new FmpObject();
            objFmp.OutputNum = fmpObject.OutputNum;

            var deviceObject = IIAObjectFactory.Default.CreateObject(objFmp) as FmpObject;
            // The output count is set both before and after creation. The value set before
            // creation is the one the factory sees when it builds the outputs.
            deviceObject.ObjName = fmpObject.ObjName;
            deviceObject.OutputNum = fmpObject.OutputNum;
            // Model name, placement and device name come from the source.
            deviceObject.FmpInfo.ModelName = fmpObject.FmpInfo.ModelName;
            deviceObject.ConfigInfo = fmpObject.ConfigInfo;
            deviceObject.FmpInfo.DeviceName = fmpObject.ObjName;

            CommunicationMsgManager.Default.GetMessage<CreateObjectMsg>().CreateObjectWpf(deviceObject, (result) =>
            {
                // For FMP devices, a bool result is treated as success, and the tree is updated
                // whatever its value.
                if (result is bool)
                {
                    deviceObject.ConfigInfo.IsCreate = false;
                    var message = new DeviceTreeUpdateMessage
                    {
                        DeviceType = ObjectTypes.Fmp,
                        Device = deviceObject,
                        ParentId = string.Empty
                    };
                    WeakReferenceMessenger.Default.Send<DeviceTreeUpdateMessage, string>(message, MessageToken.DeviceTreeUpadate);
                }
            });

            FmpController fmpController;

            //FMP添加时设置默认解像度
            foreach (var item in deviceObject.FmpOutputs)
            {
                // Each output id in FmpOutputs is resolved through MasterDataManager. Ids that do
                // not resolve to an FmpOutput are skipped.
                var output = MasterDataManager.Default.GetObject(item) as FmpOutput;
                if (output != null)
                {
                    output.FmpInfo.ResolutionInfo = new Resolution();
                    //FMPのモデル名がTX-AZFM1の場合、解像度は3840×2160
                    if (deviceObject.OutputNum == 1)
                    {
                        // A one-output device gets 3840×2160, and any other output count gets
                        // 1920×1080.
                        output.FmpInfo.ResolutionInfo.Width = 3840;
                        output.FmpInfo.ResolutionInfo.Height = 2160;
                    }
                    //FMPのモデル名がTX-ANCD202/TX-ANCD302/TX-ANSC502の場合、解像度は1920×1080
                    else
                    {
                        output.FmpInfo.ResolutionInfo.Width = 1920;
                        output.FmpInfo.ResolutionInfo.Height = 1080;
                    }
                    output.FmpInfo.DeviceName = output.ObjName;
                    output.FmpInfo.ModelName = deviceObject.FmpInfo.ModelName;
                }
            }
            
            // The controller is looked up by the new ObjId and cast directly to FmpController.
            fmpController = (FmpController)ProjectManager.GetInstance().
                            GetController(ControllerType.FmpController, deviceObject.ObjId);
            //仮想FMPを作成する
            VisualDeviceInfo[] record = new VisualDeviceInfo[4];
            
            // Set up with four records, matching the four output renderers created below.
            fmpController.SetupVirtualDevice(4, record, "userId", "pjPasswd", "ntPasswd");


            var imageProvider = new IIAImageProviderNative();
            // One library handle from InitLibrary serves all four renderers.
            nint _provider = imageProvider.InitLibrary();

            // Each of the four virtual outputs gets its own image renderer created from one shared
            // provider, and then gets the same default resolution as above.
            for (int i = 0; i < 4; i++)
            {
                //lib初期化し、Imageレンダーポインタを取得
                nint _render = imageProvider.CreateImageRender(_provider);
                imageProvider.ImageRender_Initialize(_provider, _render);
                fmpController.GetIIAFmpVirtual().IFmpVirtualOutputList[i].ImageRender = _render;
                // The same resolution rule as for the output objects, 3840×2160 for one output and
                // 1920×1080 otherwise, is applied to each of the four virtual outputs.
                if (deviceObject.OutputNum == 1)
                {
                    fmpController.UpdateResolution(i, 3840, 2160);
                }
                else
                {
                    fmpController.UpdateResolution(i, 1920, 1080);
                }
            }
        }

        /// <summary>
        /// Add Vivirtual LedDisplay method
        /// </summary>
        public void AddLedDisplay(LedDisplayObject ledDisplayParam = null)
        {
            // LED displays are checked against the media limit here, whereas AddVirtualLedDisplay
            // uses the LedDisplay limit.
            if (MasterDataManager.Default.GetObjectNum(ObjectTypes.LedDisplay) >= GlobalSettingModeService.Instance.globalObjNumMode.Media_Num)
            {
                MessageBoxWindow.ShowWarningDialog(null, ErrorCode.S_MaximumNumErrorCode);
                return;
            }
            // A null source returns after the limit check.
            if (ledDisplayParam == null)
            {
                return;
            }

            string descFilePath = "";
            var objLedDisplay = new LedDisplayObject();
            var ledDisplayObject = IIAObjectFactory.Default.CreateObject(objLedDisplay) as LedDisplayObject;

            // ObjType is set explicitly on the created object before any other field.
            ledDisplayObject.ObjType = ObjectTypes.LedDisplay;
            ledDisplayObject.ConfigInfo.Scaling = new IIAVector3(1, 1, 1); //1 is default.

            ledDisplayObject.Is3DObject = ledDisplayParam.Is3DObject;
            ledDisplayObject.ModelName = ledDisplayParam.ModelName;
            // A new model data object is filled field by field from the source's, instead of
            // taking the source's instance.
            ledDisplayObject.LedDisplayModelData = new LedDisplayModelData();
            ledDisplayObject.LedDisplayModelData.ModelName = ledDisplayParam.ModelName;
            ledDisplayObject.LedDisplayModelData.Size = ledDisplayParam.LedDisplayModelData.Size;
            ledDisplayObject.LedDisplayModelData.Weight = ledDisplayParam.LedDisplayModelData.Weight;
            ledDisplayObject.LedDisplayModelData.DisplayPanelSize = ledDisplayParam.LedDisplayModelData.DisplayPanelSize;
            ledDisplayObject.LedDisplayModelData.ControlBoxSize = ledDisplayParam.LedDisplayModelData.ControlBoxSize;
            ledDisplayObject.LedDisplayModelData.DisplayPanelWeight = ledDisplayParam.LedDisplayModelData.DisplayPanelWeight;
            ledDisplayObject.LedDisplayModelData.ControlBoxWeight = ledDisplayParam.LedDisplayModelData.ControlBoxWeight;
            ledDisplayObject.LedDisplayModelData.PowerBoxSize = ledDisplayParam.LedDisplayModelData.PowerBoxSize;
            ledDisplayObject.LedDisplayModelData.PowerBoxWeight = ledDisplayParam.LedDisplayModelData.PowerBoxWeight;
            ledDisplayObject.LedDisplayModelData.ScreenSize = ledDisplayParam.LedDisplayModelData.ScreenSize;
            ledDisplayObject.LedDisplayModelData.Resolution = ledDisplayParam.LedDisplayModelData.Resolution;
            ledDisplayObject.LedDisplayModelData.Fov = ledDisplayParam.LedDisplayModelData.Fov;
            ledDisplayObject.ObjName = ledDisplayParam.ObjName;
            ledDisplayObject.IsControlBox = ledDisplayParam.IsControlBox;
            ledDisplayObject.IsPowerBox = ledDisplayParam.IsPowerBox;
            ledDisplayObject.BaseMapPath = ledDisplayParam.BaseMapPath;
            ledDisplayObject.LedDisplayViewType = ledDisplayParam.LedDisplayViewType;
            ledDisplayObject.IsEnabledBaseMap = ledDisplayParam.IsEnabledBaseMap;
            // ConfigInfo is replaced with the source's instance, which also overwrites the unit
            // scaling set above.
            ledDisplayObject.ConfigInfo = ledDisplayParam.ConfigInfo;

            if (!String.IsNullOrEmpty(ledDisplayParam.BaseMapPath))
            {
                // If a base map is given, the image is copied into this object's Image folder and
                // referenced through a "\\?\" long-path prefix.
                descFilePath = CopyFileToDesc(ledDisplayParam.BaseMapPath, "Image", ledDisplayObject.ObjId);
                ledDisplayObject.BaseMapPath = "\\\\?\\" + Utilities.Utilities.getPathFromFileName(descFilePath, "Image", ledDisplayObject.ObjId);
            }

            CommunicationMsgManager.Default.GetMessage<CreateObjectMsg>().CreateObjectWpf(ledDisplayObject, (result) =>
            {
                if (result is bool || !(result is System.IntPtr))
                {
                    return;
                }

                nint nativeHandle = (nint)result;
                if (nativeHandle != IntPtr.Zero)
                {
                    // The handle becomes TextureSender and is passed, together with the model
                    // name, to the controller's virtual device setup.
                    ledDisplayObject.TextureSender = nativeHandle;
                    ledDisplayObject.ConfigInfo.IsCreate = false;
                    var message = new DeviceTreeUpdateMessage
                    {
                        DeviceType = ObjectTypes.LedDisplay,
                        Device = ledDisplayObject,
                        ParentId = string.Empty
                    };
                    WeakReferenceMessenger.Default.Send<DeviceTreeUpdateMessage, string>(message, MessageToken.DeviceTreeUpadate);

                    LedDisplayController ledDisplayController;
                    ledDisplayController = ProjectManager.GetInstance().
                                    GetController(ControllerType.LedDisplayController, ledDisplayObject.ObjId) as LedDisplayController;
                    
                    try
                    {
                        if (ledDisplayController == null)
                        {
                            throw new InvalidOperationException("ObjectManager.cs CreateObjectWpf LedDisplayController is null");
                        }
                        ledDisplayController.SetupVirtualDevice(ledDisplayObject.ModelName, ledDisplayObject.TextureSender);
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                }
            });
        }

        /// <summary>
        /// AddContentArea method
        /// </summary>
        public void AddContentArea(GarvoLio.Data.ContentsOutlineSimObject outlineObject = null)
        {
            // Content areas are ContentsOutlineSim objects, counted against
            // Contentsarea_Media_Num.
            if (MasterDataManager.Default.GetObjectNum(ObjectTypes.ContentsOutlineSim) >=
                GlobalSettingModeService.Instance.globalObjNumMode.Contentsarea_Media_Num)
            {
                MessageBoxWindow.ShowWarningDialog(null, ErrorCode.S_MaximumNumErrorCode);
                return;
            }

            var outlineObj = new GarvoLio.Data.ContentsOutlineSimObject();

            outlineObj.ContentsOutlineTypes = ContentsOutlineTypes.FMP;
            // CreateObjectContentsSim receives both the template and the FMP outline type.
            GarvoLio.Data.ContentsOutlineSimObject ContentsOutlineObj =
                IIAObjectFactory.Default.CreateObjectContentsSim(outlineObj,
                    ContentsOutlineTypes.FMP) as GarvoLio.Data.ContentsOutlineSimObject;

            if (ContentsOutlineObj != null)
            {
                // Unit scale comes first, and a source's ConfigInfo replaces it.
                ContentsOutlineObj.ConfigInfo.Scaling = new IIAVector3(1, 1, 1);
                if (outlineObject != null)
                {
                    ContentsOutlineObj.ObjName = outlineObject.ObjName;
                    ContentsOutlineObj.ConfigInfo = outlineObject.ConfigInfo;
                    ContentsOutlineObj.ShapeInfo = outlineObject.ShapeInfo;
                }
                CommunicationMsgManager.Default.GetMessage<CreateObjectMsg>().CreateObjectWpf(ContentsOutlineObj,
                    value =>
                    {
                        // For content areas, success is reported as a bool true.
                        if (value is bool && (bool)value)
                        {
                            ContentsOutlineObj.ConfigInfo.IsCreate = false;
                            var message = new DeviceTreeUpdateMessage
                            {
                                DeviceType = ObjectTypes.ContentsOutline,
                                Device = ContentsOutlineObj,
                                ParentId = string.Empty
                            };
                            WeakReferenceMessenger.Default.Send<DeviceTreeUpdateMessage, string>(message, MessageToken.DeviceTreeUpadate);
                        }
                    });
            }
        }

        /// <summary>
        /// AddContentAreaProjector method
        /// </summary>
        public void AddContentAreaProjector(GarvoLio.Data.ContentsOutlineSimObject outlineObject = null)
        {
            // Projector content areas are counted as ProjectorOutlineSim against their own limit,
            // separate from FMP content areas.
            if (MasterDataManager.Default.GetObjectNum(ObjectTypes.ProjectorOutlineSim) >=
                GlobalSettingModeService.Instance.globalObjNumMode.Contentsarea_Projector_Num)
            {
                MessageBoxWindow.ShowWarningDialog(null, ErrorCode.S_MaximumNumErrorCode);
                return;
            }

            var outlineObj = new GarvoLio.Data.ContentsOutlineSimObject();

            outlineObj.ContentsOutlineTypes = ContentsOutlineTypes.Projector;
            GarvoLio.Data.ContentsOutlineSimObject ContentsOutlineObj =
                IIAObjectFactory.Default.CreateObjectContentsSim(outlineObj,
                    ContentsOutlineTypes.Projector) as GarvoLio.Data.ContentsOutlineSimObject;

            if (ContentsOutlineObj != null)
            {
                ContentsOutlineObj.ConfigInfo.Scaling = new IIAVector3(1, 1, 1);
                if (outlineObject != null)
                {
                    ContentsOutlineObj.ObjName = outlineObject.ObjName;
                    ContentsOutlineObj.ConfigInfo = outlineObject.ConfigInfo;
                    ContentsOutlineObj.ShapeInfo = outlineObject.ShapeInfo;

                    // Besides name, placement and shape, a source passes on its transform
                    // settings: circle angle, height and radius, and the flat-or-circle and
                    // inner-or-outer flags.
                    ContentsOutlineObj.Sim_Transform_CircleAngle = outlineObject.Sim_Transform_CircleAngle;
                    ContentsOutlineObj.Sim_Transform_CircleHeight = outlineObject.Sim_Transform_CircleHeight;
                    ContentsOutlineObj.Sim_Transform_CircleRadius = outlineObject.Sim_Transform_CircleRadius;
                    ContentsOutlineObj.Sim_Transform_IsFlatOrCircle = outlineObject.Sim_Transform_IsFlatOrCircle;
                    ContentsOutlineObj.Sim_Transform_IsInnerOrOuter = outlineObject.Sim_Transform_IsInnerOrOuter;
                }

                CommunicationMsgManager.Default.GetMessage<CreateObjectMsg>().CreateObjectWpf(ContentsOutlineObj,
                    value =>
                    {
                        // A true bool reply is required. The tree update uses
                        // ObjectTypes.ContentsOutline for both kinds of content area.
                        if (value is bool && (bool)value)
                        {
                            ContentsOutlineObj.ConfigInfo.IsCreate = false;
                            var message = new DeviceTreeUpdateMessage
                            {
                                DeviceType = ObjectTypes.ContentsOutline,
                                Device = ContentsOutlineObj,
                                ParentId = string.Empty
                            };
                            WeakReferenceMessenger.Default.Send<DeviceTreeUpdateMessage, string>(message, MessageToken.DeviceTreeUpadate);
                        }
                    });
            }
        }
    }
}
