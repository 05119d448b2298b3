/*
 * Wraps a native camera-device library and a native image-provider library behind one lazily
 * created shared instance, and uses them to find cameras, set up a device object for each camera,
 * and read or write camera properties. A search either runs the one shared manager under a given
 * name or walks the fixed model-file table, keeping one initialized manager per file in
 * _INikonManagerList. SetupNikonCamDevice builds a chain of three objects: camera operator, then
 * Rmia camera, then image provider. Most other methods get the operator back from the Rmia camera
 * before calling the native property API. The two library handles opened in the constructor are
 * shared by every call. Dispose ends both libraries and nulls their wrappers, so every device must
 * be released before it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace LorviZa.Service
{
    /// <summary>
    /// Holds the native library wrappers and their handles for the whole process; the constructor
    /// is public, so each extra instance opens its own pair of library handles.
    /// </summary>
    public class NikonCamDeviceControlService
    {
        /// <summary>
        /// Wrapper for the camera-device library; every camera, manager and Rmia call goes through
        /// it together with _camDeviceHandle.
        /// </summary>
        private IIACamDeviceNative _camDeviceNative = null;
        private IntPtr _camDeviceHandle = IntPtr.Zero;

        /// <summary>
        /// Wrapper for the image-provider library; live capture and provider lifetime calls go
        /// through it together with _imageProviderHandle.
        /// </summary>
        private IIAImageProviderNative _imageProviderNative = null;
        private IntPtr _imageProviderHandle = IntPtr.Zero;

        /// <summary>
        /// Backing store for the _INikonManager property; it stays zero until the named search path
        /// first reads that property.
        /// </summary>
        private IntPtr _NikonManagerHandle = IntPtr.Zero;

        /// <summary>
        /// Instance returned by GetServiceInstance; it is created on the first call and reused
        /// after that.
        /// </summary>
        private static NikonCamDeviceControlService _gInstance = null;
        public static NikonCamDeviceControlService GetServiceInstance()
        {
            if(_gInstance == null)
            {
                _gInstance = new NikonCamDeviceControlService();
            }
            return _gInstance;
        }

        //NikonManager接口
        private IntPtr _INikonManager
        {
            get
            {
                // The manager is only created here, not initialized; SearchNikonCamDevice
                // initializes it with the caller's name before each use.
                if (_NikonManagerHandle == IntPtr.Zero)
                {
                    _NikonManagerHandle = _camDeviceNative.CreateNikonManager(_camDeviceHandle);
                }
                return _NikonManagerHandle;
            }
        }

        /// <summary>
        /// Returns the cached manager for a dll name, or creates one, initializes it with that name
        /// and caches it. For example, a first call with "Type0005.md3" creates and caches a
        /// manager, and a second call with the same name returns the same pointer without any
        /// native call.
        /// </summary>
        private IntPtr GetINikonManager(string dllName)
        {
            foreach(var item in _INikonManagerList)
            {
                if(item.Key == dllName)
                {
                    return item.Value;
                }
            }
            // Reached only when no entry matches, so each name is added at most once and the keys
            // in the cache stay unique.
            IntPtr nikonManager = _camDeviceNative.CreateNikonManager(_camDeviceHandle);
            _camDeviceNative.NikonCameraManager_Initialize(_camDeviceHandle, nikonManager, dllName);
            _INikonManagerList.Add(new KeyValuePair<string, IntPtr>(dllName, nikonManager));
            return nikonManager;
        }

        /// <summary>
        /// Managers keyed by dll name and filled by GetINikonManager; Dispose releases each of
        /// them, and the list is searched linearly.
        /// </summary>
        private List<KeyValuePair<string,IntPtr>> _INikonManagerList = new List<KeyValuePair<string, IntPtr>>();

        //定义与VCTC对应的型号名
        private static List<KeyValuePair<string, string>> _modelNameList = new List<KeyValuePair<string, string>>()
        {
            new KeyValuePair<string,string>("Type0005.md3","D5100"),
            new KeyValuePair<string,string>("Type0009.md3","D5200"),
            new KeyValuePair<string,string>("Type0011.md3","D5300"),
            new KeyValuePair<string,string>("Type0016.md3","D5500/D5600"),
            new KeyValuePair<string,string>("Type0021.md3","D7500"),
            new KeyValuePair<string,string>("Type0025.md3","Z50"),
            new KeyValuePair<string,string>("Type0028.md3","Z5")
        };

        //相机那边断开USB连接，驱动的返回值
        private const uint E_VSS_CAM_NO_CONNECTION = 0xFFFE0001; //断开了连接  0xFFFE0001
        /// <summary>
        /// Checked together with E_VSS_CAM_NO_CONNECTION in CheckConnectStatus; a low-battery
        /// result is also reported there as disconnected.
        /// </summary>
        private const uint E_VSS_CAM_LOWBATTERY = 0xFFFE0002;    //电池电量低  0xFFFE0002

        /// <summary>
        /// Opens both native libraries; the handles they return are passed to every later native
        /// call, so the constructor must succeed before any other method is used.
        /// </summary>
        public NikonCamDeviceControlService()
        {
            //Nikon相机
            _camDeviceNative = new IIACamDeviceNative();
            _imageProviderNative = new IIAImageProviderNative();

            //初始化
            _camDeviceHandle = _camDeviceNative.InitLibrary();
            _imageProviderHandle = _imageProviderNative.InitLibrary();
        }

        /// <summary>
        /// Tears down in dependency order: cached managers first, then the lazily created manager,
        /// then both libraries. Any later call on this instance meets a null wrapper and throws
        /// NullReferenceException.
        /// </summary>
        public void Dispose()
        {
            //释放管理对象
            foreach (var item in _INikonManagerList)
            {
                _camDeviceNative.ReleaseNikonManager(_camDeviceHandle, item.Value);
            }
            // The cache is cleared, so a GetINikonManager call after release cannot return a
            // pointer that has already been freed.
            _INikonManagerList.Clear();

            _camDeviceNative.ReleaseNikonManager(_camDeviceHandle, _NikonManagerHandle);
            // Reset so that the _INikonManager getter would create a fresh manager rather than
            // reuse the released one.
            _NikonManagerHandle = IntPtr.Zero;

            //结束Native库
            _camDeviceNative.FinishLibrary(_camDeviceHandle);
            _camDeviceNative = null;
            _imageProviderNative.FinishLibrary(_imageProviderHandle);
            _imageProviderNative = null;
        }

        //查找Nikon相机
        public List<NikonCameraInfo> SearchNikonCamDevice(string name)
        {
            // Results from every manager run go into this list; the method returns null instead of
            // the list when a run reports -1.
            List<NikonCameraInfo> cams = new List<NikonCameraInfo>();
            int status = 0;
            //camera Name指定
            if (!String.IsNullOrEmpty(name))
            {
                // Named path: the one shared manager is re-initialized with the given name on
                // every call, then started with no extra argument.
                _camDeviceNative.NikonCameraManager_Initialize(_camDeviceHandle, _INikonManager, name);
                _camDeviceNative.NikonCameraManager_Start(_camDeviceHandle, _INikonManager, IntPtr.Zero);
                // Polls in steps of 100 ms; the loop ends when a status read returns 2 or -1, and
                // returns only then.
                while ((status = _camDeviceNative.NikonCameraManager_GetStatus(_camDeviceHandle, _INikonManager)) != 2)
                {
                    if ((status = _camDeviceNative.NikonCameraManager_GetStatus(_camDeviceHandle, _INikonManager)) == -1)
                        break;
                    Thread.Sleep(100);
                }
                // Stop comes before the -1 check, so the manager is stopped on both success and
                // failure.
                _camDeviceNative.NikonCameraManager_Stop(_camDeviceHandle, _INikonManager);

                // A -1 status gives null rather than an empty list, so callers must tell "search
                // failed" apart from "no cameras found".
                if(status == -1)
                {
                    return null;
                }

                int camCount = 0;
                camCount = _camDeviceNative.NikonCameraManager_GetResultNum(_camDeviceHandle, _INikonManager);
                //获取相机信息
                for (int i = 0; i < camCount; i++)
                {
                    NikonCameraInfo info = new NikonCameraInfo();
                    // The native call fills the struct in place; on this path cameraName is
                    // whatever the native result holds.
                    _camDeviceNative.NikonCameraManager_GetResult(_camDeviceHandle, _INikonManager, i, ref info);
                    cams.Add(info);
                }
            }
            else //遍历所有相机的情况
            {
                // Unnamed path: every entry in the model table gets its own cached manager, which
                // is started, polled and stopped in turn.
                foreach (var item in _modelNameList)
                {
                    IntPtr nikonManager = this.GetINikonManager(item.Key);
                    // The parameter is reused to hold the current model file name, so
                    // GetCameraNameByType can label this model's results.
                    name = item.Key;
                    _camDeviceNative.NikonCameraManager_Start(_camDeviceHandle, nikonManager, IntPtr.Zero);
                    while ((status = _camDeviceNative.NikonCameraManager_GetStatus(_camDeviceHandle, nikonManager)) != 2)
                    {
                        if ((status = _camDeviceNative.NikonCameraManager_GetStatus(_camDeviceHandle, nikonManager)) == -1)
                            break;
                        Thread.Sleep(100);
                    }
                    _camDeviceNative.NikonCameraManager_Stop(_camDeviceHandle, nikonManager);

                    if (status == -1)
                    {
                        // A -1 from any model drops the cameras already collected from earlier
                        // models and returns null for the whole search.
                        return null;
                    }

                    int camCount = 0;
                    camCount = _camDeviceNative.NikonCameraManager_GetResultNum(_camDeviceHandle, nikonManager);

                    //获取相机信息
                    for (int i = 0; i < camCount; i++)
                    {
                        NikonCameraInfo info = new NikonCameraInfo();
                        _camDeviceNative.NikonCameraManager_GetResult(_camDeviceHandle, nikonManager, i, ref info);
                        // Overwrites the native name with the table value; for "Type0009.md3" the
                        // table gives "D5200".
                        info.cameraName = GetCameraNameByType(name);
                        cams.Add(info);
                    }
                }
            }
            return cams;
        }

        //通过驱动方法设定相机
        public IIANikonCamDevice SetupNikonCamDevice(NikonCameraInfo info)
        {
            // Builds operator, Rmia camera and image provider in that order, because each later
            // object is created from or bound to an earlier one.
            IntPtr cameraOperator = IntPtr.Zero;
            IIANikonCamDevice iiaCamDevice = new IIANikonCamDevice();

            // Uses the cached manager for the camera's dll name, so a device set up after a full
            // search reuses the manager that found it.
            IntPtr inikon = GetINikonManager(info.dllName);

            //获取相机操作对象
            cameraOperator = _camDeviceNative.NikonCameraManager_CreateCamera(_camDeviceHandle, inikon, info);
            // Returns null before any Rmia or provider object exists, so a failed setup leaves
            // nothing to release.
            if (cameraOperator == IntPtr.Zero)
            {
                return null;
            }

            //创建Rmia对象
            iiaCamDevice.IRmiaCamera = _camDeviceNative.CreateRmiaCamera(_camDeviceHandle);
            _camDeviceNative.RmiaCamera_Initialize(_camDeviceHandle, iiaCamDevice.IRmiaCamera);
            _camDeviceNative.RmiaCamera_SetCameraOperator(_camDeviceHandle, iiaCamDevice.IRmiaCamera, cameraOperator);

            //创建图像供应对象
            iiaCamDevice.IImageProvider = _imageProviderNative.CreateImageProvider(_imageProviderHandle, iiaCamDevice.IRmiaCamera);
            _imageProviderNative.ImageProvider_Initialize(_imageProviderHandle, iiaCamDevice.IImageProvider);
            _imageProviderNative.ImageProvider_SetCameraIF(_imageProviderHandle, iiaCamDevice.IImageProvider, cameraOperator);

            iiaCamDevice.DeviceInfo = info;

            return iiaCamDevice;
        }

        //释放Nikon相机操作对象
        public void ReleaseCamDevice(IIANikonCamDevice iiaCamDevice)
        {
            // Releases in the reverse order of setup: provider first, then operator, then Rmia
            // camera.
            IntPtr cameraOperator = IntPtr.Zero;
            //释放图像供应对象
            _imageProviderNative.ReleaseImageProvider(_imageProviderHandle, iiaCamDevice.IImageProvider);

            //释放Nikon相机
            cameraOperator = _camDeviceNative.RmiaCamera_GetCameraOperator(_camDeviceHandle, iiaCamDevice.IRmiaCamera);
            _camDeviceNative.ReleaseNikonCamera(_camDeviceHandle, cameraOperator);
            cameraOperator = IntPtr.Zero;

            //释放Rmia对象
            _camDeviceNative.ReleaseRmiaCamera(_camDeviceHandle, iiaCamDevice.IRmiaCamera);

            iiaCamDevice.IRmiaCamera = IntPtr.Zero;
        }

        // 相机设定取得
        public IIANikonCamSetting GetCamSetting(IIANikonCamDevice iiaCamDevice)
        {
            // Reads each property from the camera into a new settings object; Sensitivity and
            // ShutterSpeed come back as strings and all the others as numbers cast to int.
            IIANikonCamSetting camSetting = new IIANikonCamSetting();
            IntPtr cameraOperator = IntPtr.Zero;
            cameraOperator = _camDeviceNative.RmiaCamera_GetCameraOperator(_camDeviceHandle, iiaCamDevice.IRmiaCamera);

            //取得感光度
            camSetting.Sensitivity = _camDeviceNative.NikonCamera_GetCameraPropertyString(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_Sensitivity);
            camSetting.IsoControl = (int)_camDeviceNative.NikonCamera_GetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_IsoControl);
            camSetting.ShutterSpeed = _camDeviceNative.NikonCamera_GetCameraPropertyString(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_ShutterSpeed);
            camSetting.WBMode = (int)_camDeviceNative.NikonCamera_GetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_WBMode);
            camSetting.WBFluorescentType = (int)_camDeviceNative.NikonCamera_GetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_WBFluorescentType);
            camSetting.MeteringMode = (int)_camDeviceNative.NikonCamera_GetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_MeteringMode);
            camSetting.FocusAreaMode = (int)_camDeviceNative.NikonCamera_GetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_FocusAreaMode);
            camSetting.Aperture = (int)_camDeviceNative.NikonCamera_GetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_Aperture);
            camSetting.CompressionLevel = (int)_camDeviceNative.NikonCamera_GetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_CompressionLevel);
            camSetting.ImageSize = (int)_camDeviceNative.NikonCamera_GetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_ImageSize);
            camSetting.AutoDistortion = (int)_camDeviceNative.NikonCamera_GetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_AutoDistortion);
            camSetting.AFMode = (int)_camDeviceNative.NikonCamera_GetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_AFMode);
            camSetting.ExposureComp = (int)_camDeviceNative.NikonCamera_GetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_ExposureComp);
            camSetting.PictureControl = (int)_camDeviceNative.NikonCamera_GetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_PictureControl);
            camSetting.ShootingMode = (int)_camDeviceNative.NikonCamera_GetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_ShootingMode);
            camSetting.AFModeAtLiveView = (int)_camDeviceNative.NikonCamera_GetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_AFModeAtLiveView);
            camSetting.LiveViewStatus = (int)_camDeviceNative.NikonCamera_GetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_LiveViewStatus);
            camSetting.LiveViewImageSize = (int)_camDeviceNative.NikonCamera_GetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_LiveViewImageSize);
            camSetting.LiveViewAF = (int)_camDeviceNative.NikonCamera_GetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_LiveViewAF);
            camSetting.FocusMode = (int)_camDeviceNative.NikonCamera_GetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_FocusMode);
            camSetting.EnableBracketing = (int)_camDeviceNative.NikonCamera_GetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_EnableBracketing);
            camSetting.BatteryLevel = (int)_camDeviceNative.NikonCamera_GetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_BatteryLevel);

            // The resolution arrives as comma-separated text; for "6000,4000" width becomes 6000
            // and height 4000.
            string imgSize = _camDeviceNative.NikonCamera_GetCameraPropertyString(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_ImageResolution);
            if(imgSize != null)
            {
                string[] imgSizeArry = imgSize.Split(',');
                // With fewer than two parts, or a null string, both resolution fields keep their
                // defaults; a part that is not numeric makes Int32.Parse throw FormatException.
                if (imgSizeArry.Length >= 2)
                {
                    camSetting.ImgResolutionWidth = Int32.Parse(imgSizeArry[0]);
                    camSetting.ImgResolutionHeight = Int32.Parse(imgSizeArry[1]);
                }
            }
            return camSetting;
        }

        // 相机设定
        public void SetCamSetting(IIANikonCamDevice iiaCamDevice, IIANikonCamSetting camSetting)
        {
            // Writes back the same properties GetCamSetting reads, in the same order, except the
            // image resolution, which is only read.
            IntPtr cameraOperator = IntPtr.Zero;
            cameraOperator = _camDeviceNative.RmiaCamera_GetCameraOperator(_camDeviceHandle, iiaCamDevice.IRmiaCamera);

            _camDeviceNative.NikonCamera_SetCameraPropertyString(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_Sensitivity, camSetting.Sensitivity);
            _camDeviceNative.NikonCamera_SetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_IsoControl, camSetting.IsoControl);
            _camDeviceNative.NikonCamera_SetCameraPropertyString(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_ShutterSpeed, camSetting.ShutterSpeed);
            _camDeviceNative.NikonCamera_SetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_WBMode, camSetting.WBMode);
            _camDeviceNative.NikonCamera_SetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_WBFluorescentType, camSetting.WBFluorescentType);
            _camDeviceNative.NikonCamera_SetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_MeteringMode, camSetting.MeteringMode);
            _camDeviceNative.NikonCamera_SetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_FocusAreaMode, camSetting.FocusAreaMode);
            _camDeviceNative.NikonCamera_SetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_Aperture, camSetting.Aperture);
            _camDeviceNative.NikonCamera_SetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_CompressionLevel, camSetting.CompressionLevel);
            _camDeviceNative.NikonCamera_SetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_ImageSize, camSetting.ImageSize);
            _camDeviceNative.NikonCamera_SetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_AutoDistortion, camSetting.AutoDistortion);
            _camDeviceNative.NikonCamera_SetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_AFMode, camSetting.AFMode);
            _camDeviceNative.NikonCamera_SetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_ExposureComp, camSetting.ExposureComp);
            _camDeviceNative.NikonCamera_SetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_PictureControl, camSetting.PictureControl);
            _camDeviceNative.NikonCamera_SetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_ShootingMode, camSetting.ShootingMode);
            _camDeviceNative.NikonCamera_SetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_AFModeAtLiveView, camSetting.AFModeAtLiveView);
            _camDeviceNative.NikonCamera_SetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_LiveViewStatus, camSetting.LiveViewStatus);
            _camDeviceNative.NikonCamera_SetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_LiveViewImageSize, camSetting.LiveViewImageSize);
            _camDeviceNative.NikonCamera_SetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_LiveViewAF, camSetting.LiveViewAF);
            _camDeviceNative.NikonCamera_SetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_FocusMode, camSetting.FocusMode);
            _camDeviceNative.NikonCamera_SetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_EnableBracketing, camSetting.EnableBracketing);
            _camDeviceNative.NikonCamera_SetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_BatteryLevel, camSetting.BatteryLevel);
        }

        //开始直播
        public void StartLiveCapture(IIANikonCamDevice iiaCamDevice, string camid)
        {
            // camid must parse as UInt16; text that is not numeric or is above 65535 throws before
            // the native call.
            _imageProviderNative.ImageProvider_StartLive(_imageProviderHandle, iiaCamDevice.IImageProvider, UInt16.Parse(camid));
        }

        //终止直播
        public void StopLiveCapture(IIANikonCamDevice iiaCamDevice)
        {
            _imageProviderNative.ImageProvider_StopLive(_imageProviderHandle, iiaCamDevice.IImageProvider);
        }

        //执行自动对焦
        public void ExecuteAutoFocus(IIANikonCamDevice iiaCamDevice)
        {
            IntPtr cameraOperator = IntPtr.Zero;
            cameraOperator = _camDeviceNative.RmiaCamera_GetCameraOperator(_camDeviceHandle, iiaCamDevice.IRmiaCamera);
            // Autofocus is triggered by writing a property; the value written is 0.
            _camDeviceNative.NikonCamera_SetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_ExecuteAutoFocus, 0);
        }

        //执行手动白平衡获取
        public void ExecuteManaulWBPreset(IIANikonCamDevice iiaCamDevice)
        {
            IntPtr cameraOperator = IntPtr.Zero;
            cameraOperator = _camDeviceNative.RmiaCamera_GetCameraOperator(_camDeviceHandle, iiaCamDevice.IRmiaCamera);
            // The manual white-balance setup is triggered the same way as autofocus: by writing 0
            // to its own property.
            _camDeviceNative.NikonCamera_SetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_ExecuteManualWBSetup, 0);
        }

        //Capture 
        public void Capture(IIANikonCamDevice iiaCamDevice, string outputPath)
        {
            IntPtr cameraOperator = IntPtr.Zero;
            cameraOperator = _camDeviceNative.RmiaCamera_GetCameraOperator(_camDeviceHandle, iiaCamDevice.IRmiaCamera);
            // Only null selects a plain capture; any other path, including an empty string, goes
            // to CaptureToFile. Both calls pass false.
            if (outputPath != null)
            {
                _camDeviceNative.NikonCamera_CaptureToFile(_camDeviceHandle, cameraOperator, false, outputPath);
            }
            else
            {
                _camDeviceNative.NikonCamera_Capture(_camDeviceHandle, cameraOperator, false);
            }
        }

        //通过种类名称获取dll名
        public static string GetDllNameByModel(string cameraModel)
        {
            // Reverse lookup in the model table; the first matching model wins, and an unknown
            // model gives "".
            string dllName = "";
            foreach (var item in _modelNameList)
            {
                if (item.Value == cameraModel)
                {
                    dllName = item.Key;
                    break;
                }
            }
            return dllName;
        }

        //通过dll名获取种类名称
        public static string GetCameraNameByType(string cameraType)
        {
            // Forward lookup; "Type0021.md3" gives "D7500", and an unknown file name gives "".
            string cameraName = "";
            foreach (var item in _modelNameList)
            {
                if (item.Key == cameraType)
                {
                    cameraName = item.Value;
                    break;
                }
            }
            return cameraName;
        }

        //SetCaptureRange
        public int SetCaptureRange(IIANikonCamDevice iiaCamDevice,RmiaCaptureRange captureRange)
        {
            int err = 0;
            IntPtr cameraOperator = IntPtr.Zero;
            cameraOperator = _camDeviceNative.RmiaCamera_GetCameraOperator(_camDeviceHandle, iiaCamDevice.IRmiaCamera);
            // The capture range is set on the Rmia camera itself, not through the operator.
            _camDeviceNative.RmiaCamera_SetCaptureRange(_camDeviceHandle, iiaCamDevice.IRmiaCamera, captureRange);

            return err;
        }

        //GetCaptureRange
        public int GetCaptureRange(IIANikonCamDevice iiaCamDevice, ref RmiaCaptureRange captureRange)
        {
            int err = 0;
            IntPtr cameraOperator = IntPtr.Zero;
            cameraOperator = _camDeviceNative.RmiaCamera_GetCameraOperator(_camDeviceHandle, iiaCamDevice.IRmiaCamera);
            // Fills the caller's struct in place from the Rmia camera.
            _camDeviceNative.RmiaCamera_GetCaptureRange(_camDeviceHandle, iiaCamDevice.IRmiaCamera, ref captureRange);

            return err;
        }

        //设置白平衡
        public void SetWhiteBlance(IIANikonCamDevice iiaCamDevice,int WBMode,int WBFluorescentType)
        {
            IntPtr cameraOperator = IntPtr.Zero;
            cameraOperator = _camDeviceNative.RmiaCamera_GetCameraOperator(_camDeviceHandle, iiaCamDevice.IRmiaCamera);

            // When no operator can be found, the method does nothing and reports no error.
            if (cameraOperator != IntPtr.Zero)
            {
                // The mode is written before the fluorescent subtype.
                _camDeviceNative.NikonCamera_SetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_WBMode, WBMode);
                _camDeviceNative.NikonCamera_SetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_WBFluorescentType, WBFluorescentType);
            }
        }

        //获取快门速度的枚举值
        public List<string> GetShutterSpeedList(IIANikonCamDevice iiaCamDevice)
        {
            IntPtr cameraOperator = IntPtr.Zero;
            string speedArray = string.Empty;
            List<string> ssList = new List<string>();
            cameraOperator = _camDeviceNative.RmiaCamera_GetCameraOperator(_camDeviceHandle, iiaCamDevice.IRmiaCamera);

            if (cameraOperator != IntPtr.Zero)
            {
                // The native value is a comma-separated list of speeds.
                speedArray = _camDeviceNative.NikonCamera_GetCameraPropertyString(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_ShutterSpeedArray);
                string[] speedValues = speedArray.Split(',');
                foreach(string item in speedValues)
                {
                    // Drops empty entries and any entry containing "Time", "Bulb" or "x "; for
                    // "1/250,Bulb,,1/125" the result is ["1/250","1/125"].
                    if (!String.IsNullOrEmpty(item))
                    {
                        if(item.Contains("Time") || item.Contains("Bulb") || item.Contains("x "))
                        {
                            continue;
                        }
                        ssList.Add(item);
                    }
                }
            }
            return ssList;
        }

        //设置快门速度
        public void SetShutterSpeed(IIANikonCamDevice iiaCamDevice,string ss)
        {
            IntPtr cameraOperator = IntPtr.Zero;
            cameraOperator = _camDeviceNative.RmiaCamera_GetCameraOperator(_camDeviceHandle, iiaCamDevice.IRmiaCamera);

            // The speed string is passed through unchanged; it is not checked against
            // GetShutterSpeedList.
            if (cameraOperator != IntPtr.Zero)
            {
                _camDeviceNative.NikonCamera_SetCameraPropertyString(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_ShutterSpeed, ss);
            }
        }

        //获取ISO的枚举值
        public List<string> GetIsoList(IIANikonCamDevice iiaCamDevice)
        {
            IntPtr cameraOperator = IntPtr.Zero;
            string isoArray = string.Empty;
            List<string> isoList = new List<string>();
            cameraOperator = _camDeviceNative.RmiaCamera_GetCameraOperator(_camDeviceHandle, iiaCamDevice.IRmiaCamera);

            if (cameraOperator != IntPtr.Zero)
            {
                // The native value is a comma-separated list of ISO entries.
                isoArray = _camDeviceNative.NikonCamera_GetCameraPropertyString(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_ISOArray);
                string[] isoValues = isoArray.Split(',');
                foreach (string item in isoValues)
                {
                    if (!String.IsNullOrEmpty(item))
                    {
                        try
                        {
                            // Only entries that parse as Int32 are kept, and the original text is
                            // stored, not the parsed value; "100,200,Hi 1" gives ["100","200"].
                            int value = Int32.Parse(item);
                            isoList.Add(item);
                        }
                        catch
                        { }
                    }
                }
            }
            return isoList;
        }

        //设置ISO
        public void SetIso(IIANikonCamDevice iiaCamDevice, string iso)
        {
            IntPtr cameraOperator = IntPtr.Zero;
            cameraOperator = _camDeviceNative.RmiaCamera_GetCameraOperator(_camDeviceHandle, iiaCamDevice.IRmiaCamera);

            if (cameraOperator != IntPtr.Zero)
            {
                // ISO is written through the Sensitivity property as text, the same property
                // GetCamSetting reads into Sensitivity.
                _camDeviceNative.NikonCamera_SetCameraPropertyString(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_Sensitivity, iso);
            }
        }

        //获取光圈的枚举值
        public List<string> GetFNumberList(IIANikonCamDevice iiaCamDevice)
        {
            IntPtr cameraOperator = IntPtr.Zero;
            string fNumberArray = string.Empty;
            List<string> fNumberList = new List<string>();
            cameraOperator = _camDeviceNative.RmiaCamera_GetCameraOperator(_camDeviceHandle, iiaCamDevice.IRmiaCamera);

            if (cameraOperator != IntPtr.Zero)
            {
                // Aperture entries are split on commas and kept as text; only empty entries are
                // dropped.
                fNumberArray = _camDeviceNative.NikonCamera_GetCameraPropertyString(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_ApertureArray);
                string[] fNumber = fNumberArray.Split(',');
                foreach (string item in fNumber)
                {
                    if (!String.IsNullOrEmpty(item))
                    {
                        fNumberList.Add(item);
                    }
                }
            }
            return fNumberList;
        }

        //设置光圈
        public void SetFNumber(IIANikonCamDevice iiaCamDevice, int fNumberIdx)
        {
            IntPtr cameraOperator = IntPtr.Zero;
            cameraOperator = _camDeviceNative.RmiaCamera_GetCameraOperator(_camDeviceHandle, iiaCamDevice.IRmiaCamera);

            if (cameraOperator != IntPtr.Zero)
            {
                // The integer is written to the Aperture property as given, with no range check.
                _camDeviceNative.NikonCamera_SetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_Aperture, fNumberIdx);
            }
        }

        //连接状态检查
        public IIAConnectionStatus CheckConnectStatus(IIANikonCamDevice iiaCamDevice)
        {
            // If no operator is found, the status object is returned with its default field
            // values.
            IIAConnectionStatus ret = new IIAConnectionStatus();
            IntPtr cameraOperator = IntPtr.Zero;
            //获取相机操作对象
            cameraOperator = _camDeviceNative.RmiaCamera_GetCameraOperator(_camDeviceHandle, iiaCamDevice.IRmiaCamera);
            if (cameraOperator != IntPtr.Zero)
            {
                //查看连接状态
                uint result = _camDeviceNative.NikonCamera_CheckConnectStatus(_camDeviceHandle, cameraOperator);
                //连接状态设置
                if (result == E_VSS_CAM_NO_CONNECTION)
                {
                    ret.ConnectStatus = IIAConnectionStatus.DISCONNECTED;//断开
                }
                else if(result == E_VSS_CAM_LOWBATTERY)
                {
                    // Low battery sets both the battery flag and the disconnected state.
                    ret.ButteryStatus = IIAConnectionStatus.BUTTERY_LOW;//电池电量低
                    ret.ConnectStatus = IIAConnectionStatus.DISCONNECTED;//断开
                }
                else
                {
                    ret.ConnectStatus = IIAConnectionStatus.CONNECTED;//连接
                }
            }
            return ret;
        }

        public void SetCamImageDirection(IIANikonCamDevice iiaCamDevice, CamImageFlipTypes flipType, CamImageRotationTypes rotationType)
        {
            IntPtr cameraOperator = IntPtr.Zero;
            cameraOperator = _camDeviceNative.RmiaCamera_GetCameraOperator(_camDeviceHandle, iiaCamDevice.IRmiaCamera);
            if (cameraOperator != IntPtr.Zero)
            {
                // The enum values are cast to int and written in order: flip first, then rotation.
                _camDeviceNative.NikonCamera_SetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_ImageFlip, (int)flipType);
                _camDeviceNative.NikonCamera_SetCameraPropertyInt(_camDeviceHandle, cameraOperator, NikonCameraPropType.NikonCamProp_ImageRotation, (int)rotationType);
            }
        }
    }

    /// <summary>
    /// Plain pair of doubles; the constructor assigns width and height directly, with no checks.
    /// </summary>
    public struct RmiaSize2D
    {
        public double Width;
        public double Height;
        public RmiaSize2D(double width, double height)
        {
            Width = width;
            Height = height;
        }
    }
    public struct RmiaPosition2D
    {
        public double X;
        public double Y;

        /// <summary>
        /// The first argument becomes X and the second becomes Y.
        /// </summary>
        public RmiaPosition2D(double d1, double d2)
        {
            X = d1;
            Y = d2;
        }
    }
}
