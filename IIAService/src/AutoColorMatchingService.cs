/*
 * Runs camera-based colour steps for a grid of projectors through a native adjustment library:
 * auto exposure, colour matching, white balance, two score checks, and a multi-call compensation
 * sequence. Each device step follows the same pattern. It creates native objects through the
 * library handle, attaches projector and camera layouts built by AutoScreenProjectService, starts
 * the work, and polls its status every 100 ms on the calling thread. It then reads a result code
 * or a list of results. The compensation methods share handles kept in fields, so GetColorCompRate
 * runs first, then PrepareMatching, DetailedMatching or ResetPJMeasured, and
 * ReleaseDetailedMatchingResource last. Device results are tied back to projectors by splitting a
 * flat index into vertical, horizontal and stack positions.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LorviZa.Model;

namespace LorviZa.Service
{
    /// <summary>
    /// Runs each colour step through the native adjustment library. Native objects made in one
    /// method are released in the same method, except the colour-matching set (kept until
    /// ReleaseCM) and the colour-compensation set (made in GetColorCompRate and kept until
    /// ReleaseDetailedMatchingResource).
    /// </summary>
    public class AutoColorMatchingService
    {
        /// <summary>
        /// Wrapper for the adjustment library. Most calls in this class go through it, always
        /// paired with _autoAdjustHandle, which the constructor stores and Dispose hands back to
        /// FinishLibrary.
        /// </summary>
        private IIAAutoAdjustNative _autoAdjustNative;
        private IntPtr _autoAdjustHandle;
        /// <summary>
        /// Wrapper for the device library. Apart from start-up and shutdown, it only reads
        /// colour-matching tags, picture tags and name info from result pointers returned by the
        /// adjustment library.
        /// </summary>
        private IIAPjDeviceNative _pjDeviceNative;
        private IntPtr _pjDeviceHandle;
        private IIAImageProviderNative _imageProviderNative;
        private IntPtr _imageProviderHandle;
        /// <summary>
        /// The handles from here through _pIRmiaColorCompCalc belong to the compensation sequence.
        /// GetColorCompRate, PrepareMatching and DetailedMatching fill them.
        /// ReleaseDetailedMatchingResource releases every one of them.
        /// </summary>
        private IntPtr _pIRmiaColorCompAll;
        private IntPtr _pIRmiaColorCompParam;
        private IntPtr _pIRmiaProjectorLayout;
        private IntPtr _pIRmiaColorCompInitInfo;
        private IntPtr _pIRmiaColorCompPJInfo;
        private IntPtr _pIRmiaColorCompCalc;
        /// <summary>
        /// These four handles form the colour-matching set that ExecuteColorMatchingDevice creates
        /// lazily. IntPtr.Zero means "not created yet", and ReleaseCM writes zero back into each
        /// one.
        /// </summary>
        private IntPtr _pIRmiaColorAdjusterAll;
        private IntPtr _pIRmiaColorAdjusterParam;
        private IntPtr _pIRmiaProjectorLayoutForCM;
        private IntPtr _pIRmiaCameraLayout;


        /// <summary>
        /// Only the auto-exposure and colour-matching polling loops read this flag. Nothing in this
        /// class sets it back to false, so once set it also ends later waits in those two methods
        /// until a caller clears it.
        /// </summary>
        private bool _stopFlg = false;
        public bool StopFlg
        {
            get { return _stopFlg; }
            set { _stopFlg = value; }
        }

        /// <summary>
        /// Created with the instance and replaced only when ExecuteColorMatchingDevice runs with
        /// retryCount 0. The other device steps each use their own local AutoScreenProjectService.
        /// </summary>
        private AutoScreenProjectService colorAutoScreenProjectService = new AutoScreenProjectService();
        
        /// <summary>
        /// Loads all three native libraries at once. Each InitLibrary result is kept beside its
        /// wrapper, and Dispose passes that same handle back to the matching FinishLibrary.
        /// </summary>
        public AutoColorMatchingService()
        {
            _autoAdjustNative = new IIAAutoAdjustNative();
            // The handles returned here are passed to every native call for the life of the
            // instance.
            _autoAdjustHandle = _autoAdjustNative.InitLibrary();

            _pjDeviceNative = new IIAPjDeviceNative();
            _pjDeviceHandle = _pjDeviceNative.InitLibrary();
            _imageProviderNative = new IIAImageProviderNative();
            _imageProviderHandle = _imageProviderNative.InitLibrary();
        }

        /// <summary>
        /// Does nothing. All native set-up happens in the constructor, so calling this is optional.
        /// </summary>
        public void Initialize()
        {

        }

        /// <summary>
        /// Runs one auto-exposure pass and returns the result value from the last status poll.
        /// Every native object here is a local created and released inside this call, so repeated
        /// calls need no separate cleanup step.
        /// </summary>
        public int ExecuteColorAutoExposureDevice(RmiaCASettingInfo setting, IIAAutoScreenProject autoScreenProject, OnUpdateCaptureCallback callback)
        {
            // Both start at zero. GetStatus writes result on every poll, so the returned value is
            // whatever the final poll produced, even when StopFlg ended the wait.
            int status = 0;
            int result = 0;
            AutoScreenProjectService screenProjectService = new AutoScreenProjectService();
            // The exposure object is also handed to CameraStartLive and CameraStopLive, so the
            // camera session and the exposure run share the same native object.
            IntPtr pIRmiaColorAutoExposure = _autoAdjustNative.CreateColorAutoExposure(_autoAdjustHandle);
            // The parameter object gathers the projector layout, the camera layout and the
            // settings before Start reads it. Initialize is called right after creation and before
            // any setter.
            IntPtr pIRmiaColorAdjusterParam = _autoAdjustNative.CreateRmiaColorAdjusterParam(_autoAdjustHandle);
            _autoAdjustNative.RmiaColorAdjusterParam_Initialize(_autoAdjustHandle, pIRmiaColorAdjusterParam);

            // The layout service builds the projector layout from autoScreenProject. The projector
            // type is then set on it explicitly before it is attached to the parameter object.
            IntPtr pIRmiaProjectorLayout = screenProjectService.CreateProjectorLayout(autoScreenProject);
            _autoAdjustNative.RmiaProjectorLayout_SetProjectorType(_autoAdjustHandle, pIRmiaProjectorLayout, autoScreenProject.ProjectorLayout.ProjectorType);
            _autoAdjustNative.RmiaColorAdjusterParam_SetProjectorLayout(_autoAdjustHandle, pIRmiaColorAdjusterParam, pIRmiaProjectorLayout);

            IntPtr pIRmiaCameraLayout = screenProjectService.CreateCameraLayout(autoScreenProject);
            // The camera starts after the layout has been built and before the run begins. It is
            // stopped only after Stop has been called.
            screenProjectService.CameraStartLive(autoScreenProject, pIRmiaColorAutoExposure);

            _autoAdjustNative.RmiaColorAdjusterParam_SetCameraLayout(_autoAdjustHandle, pIRmiaColorAdjusterParam, pIRmiaCameraLayout);


            // The settings go in last, after both layouts are attached. The struct is passed by
            // ref, so the library receives a reference to this method's parameter.
            _autoAdjustNative.RmiaColorAdjusterParam_SetCASettingParam(_autoAdjustHandle, pIRmiaColorAdjusterParam, ref setting);

            // The callback is handed to the library with Start. This method never calls it itself;
            // it only polls status in the loop below.
            _autoAdjustNative.RmiaColorAutoExposure_Start(_autoAdjustHandle, pIRmiaColorAutoExposure, pIRmiaColorAdjusterParam, callback);
            // The wait polls every 100 ms with no timeout. Only StopFlg or status 2 or 3 ends it,
            // and Stop is still called afterwards either way.
            while (true)
            {
                status = _autoAdjustNative.RmiaColorAutoExposure_GetStatus(_autoAdjustHandle, pIRmiaColorAutoExposure, ref result);
                if (StopFlg || status == 2 || status == 3)
                {
                    break;
                }
                System.Threading.Thread.Sleep(100);
            }
            // Stop comes before the camera is stopped and before release, so the running object is
            // never freed while it is active.
            _autoAdjustNative.RmiaColorAutoExposure_Stop(_autoAdjustHandle, pIRmiaColorAutoExposure);

            screenProjectService.CameraStopLive(autoScreenProject, pIRmiaColorAutoExposure);

            // Release follows Stop and CameraStopLive: first both layouts, then the parameter
            // object, and the exposure object last.
            _autoAdjustNative.ReleaseRmiaProjectorLayout(_autoAdjustHandle, pIRmiaProjectorLayout);
            _autoAdjustNative.ReleaseRmiaCameraLayout(_autoAdjustHandle, pIRmiaCameraLayout);
            _autoAdjustNative.ReleaseRmiaColorAdjusterParam(_autoAdjustHandle, pIRmiaColorAdjusterParam);
            _autoAdjustNative.ReleaseRmiaColorAutoExposure(_autoAdjustHandle, pIRmiaColorAutoExposure);

            return result;
        }

        /// <summary>
        /// Runs colour matching over the whole layout with the cached set of native objects, so a
        /// retry reuses what an earlier call built. Returns the result value from the last status
        /// poll. The cached objects stay alive after return until ReleaseCM frees them.
        /// </summary>
        public int ExecuteColorMatchingDevice(RmiaCASettingInfo setting, IIAAutoScreenProject autoScreenProject, int retryCount, OnUpdateCaptureCallback callback)
        {
            int status = 0;
            int result = 0;

            // Read once and used only to decode each result's flat index into a projector
            // position.
            int hor_num = autoScreenProject.ProjectorLayout.HorNum;
            int stack_num = autoScreenProject.ProjectorLayout.StackNum;

            List<IIAColorMatchingResult> colorMatchingResultList = new List<IIAColorMatchingResult>();

            // A retryCount of zero starts from a fresh layout service. Any other value keeps the
            // one used by the earlier attempt, because the cached layouts were built through it.
            if (retryCount == 0)
            {
                colorAutoScreenProjectService = new AutoScreenProjectService();
            }

            // The matching objects live in fields so that a retry reuses the same native
            // instances. Each one is created only while its field is still zero.
            if (_pIRmiaColorAdjusterAll == IntPtr.Zero)
            {
                _pIRmiaColorAdjusterAll = _autoAdjustNative.CreateColorMatchingAll(_autoAdjustHandle);
            }
            if (_pIRmiaColorAdjusterParam == IntPtr.Zero)
            {
                _pIRmiaColorAdjusterParam = _autoAdjustNative.CreateRmiaColorAdjusterParam(_autoAdjustHandle);
                _autoAdjustNative.RmiaColorAdjusterParam_Initialize(_autoAdjustHandle, _pIRmiaColorAdjusterParam);
                // Settings are applied only when the parameter object is created. A later call
                // that reuses it, such as a retry, keeps the first call's settings until ReleaseCM
                // clears the field.
                _autoAdjustNative.RmiaColorAdjusterParam_SetCASettingParam(_autoAdjustHandle, _pIRmiaColorAdjusterParam, ref setting);
            }
            if (_pIRmiaProjectorLayoutForCM == IntPtr.Zero)
            {
                // Built by colorAutoScreenProjectService, the instance kept across retries. The
                // projector type is set before the layout is attached to the cached parameter
                // object.
                _pIRmiaProjectorLayoutForCM = colorAutoScreenProjectService.CreateProjectorLayout(autoScreenProject);
                _autoAdjustNative.RmiaProjectorLayout_SetProjectorType(_autoAdjustHandle, _pIRmiaProjectorLayoutForCM, autoScreenProject.ProjectorLayout.ProjectorType);
                _autoAdjustNative.RmiaColorAdjusterParam_SetProjectorLayout(_autoAdjustHandle, _pIRmiaColorAdjusterParam, _pIRmiaProjectorLayoutForCM); 
            }
            if (_pIRmiaCameraLayout == IntPtr.Zero)
            {
                _pIRmiaCameraLayout = colorAutoScreenProjectService.CreateCameraLayout(autoScreenProject);
                _autoAdjustNative.RmiaColorAdjusterParam_SetCameraLayout(_autoAdjustHandle, _pIRmiaColorAdjusterParam, _pIRmiaCameraLayout);
            }
            // Camera live starts on every call, including retries that reuse the cached adjuster.
            // The CameraStopLive at the end of the method balances it.
            colorAutoScreenProjectService.CameraStartLive(autoScreenProject, _pIRmiaColorAdjusterAll);

            // Start runs on every call, so a retry restarts the same adjuster with the parameters
            // already attached to it.
            _autoAdjustNative.RmiaColorAdjusterAll_Start(_autoAdjustHandle, _pIRmiaColorAdjusterAll, _pIRmiaColorAdjusterParam, callback);
            while (true)
            {
                status = _autoAdjustNative.RmiaColorAdjusterAll_GetStatus(_autoAdjustHandle, _pIRmiaColorAdjusterAll, ref result);
                // Any status other than 0 or 1 ends the wait, as does StopFlg.
                if (StopFlg || status != 0 && status != 1)
                {
                    break;
                }
                System.Threading.Thread.Sleep(100);
            }

            // Stop comes before the results are read. Unlike auto exposure, nothing is released
            // here, because the objects stay cached.
            _autoAdjustNative.RmiaColorAdjusterAll_Stop(_autoAdjustHandle, _pIRmiaColorAdjusterAll);

            // The count is read from the adjuster after Stop. With zero results the loop is
            // skipped.
            int resultnum = _autoAdjustNative.RmiaColorAdjusterAll_GetResultNum(_autoAdjustHandle, _pIRmiaColorAdjusterAll);
            for (int i = 0; i < resultnum; i++)
            {
                IIAColorMatchingResult colorMatchingResult = new IIAColorMatchingResult();

                IntPtr ptr = _autoAdjustNative.RmiaColorAdjusterAll_Result(_autoAdjustHandle, _pIRmiaColorAdjusterAll, i);

                // The result keeps the native pointer itself, which is owned by the adjuster
                // object.
                colorMatchingResult.ColorData.IRmiaGeoColorInfo = ptr;

                RmiaGeoColorMatchingTag colorMatchTag = new RmiaGeoColorMatchingTag();
                // The device library reads the tag from the result pointer into colorMatchTag by
                // ref. A fresh struct is used for each result.
                _pjDeviceNative.RmiaGeoColorInfo_GetColorMatching(_pjDeviceHandle, ptr, ref colorMatchTag);
                colorMatchingResult.ColorData.ColorMatchingTag = colorMatchTag;

                int index = 0;
                StringBuilder name = new StringBuilder();
                // Only the index is used to place the result. The name buffer is filled and then
                // left unused.
                _pjDeviceNative.RmiaGeoColorInfo_GetNameInfo(_pjDeviceHandle, ptr, ref index, name);

                // A flat result index is split as stack fastest, then horizontal, then vertical.
                // For example, with stack_num 2 and hor_num 3, index 7 gives stack 1, temp 3,
                // horizontal 0 and vertical 1. stack_num and hor_num must not be zero, or the
                // division throws.
                int stack_index = index % stack_num;
                int temp_index = index / stack_num;
                int hor_index = temp_index % hor_num;
                // verInex holds the vertical position. It is the quotient left after the
                // horizontal position has been taken out.
                int verInex = temp_index / hor_num;

                // GetProjector takes vertical, horizontal, stack, which is the reverse of the
                // decode order above.
                IIAPjObject pjObject = autoScreenProject.ProjectorLayout.GetProjector(verInex, hor_index, stack_index);
                colorMatchingResult.PjObject = pjObject;

                colorMatchingResultList.Add(colorMatchingResult);
            }

            // The camera stops only after every result pointer has been read.
            colorAutoScreenProjectService.CameraStopLive(autoScreenProject, _pIRmiaColorAdjusterAll);

            return result;
        }

        /// <summary>
        /// This frees the objects cached by ExecuteColorMatchingDevice. The fields are cleared
        /// afterwards.
        /// </summary>
        public void ReleaseCM()
        {
            // Releases the layouts first, then the parameter object, and the adjuster last.
            // Nothing checks for zero, so calling this before ExecuteColorMatchingDevice passes
            // IntPtr.Zero to each release call.
            _autoAdjustNative.ReleaseRmiaProjectorLayout(_autoAdjustHandle, _pIRmiaProjectorLayoutForCM);
            _autoAdjustNative.ReleaseRmiaCameraLayout(_autoAdjustHandle, _pIRmiaCameraLayout);
            _autoAdjustNative.ReleaseRmiaColorAdjusterParam(_autoAdjustHandle, _pIRmiaColorAdjusterParam);
            _autoAdjustNative.ReleaseRmiaColorAdjusterAll(_autoAdjustHandle, _pIRmiaColorAdjusterAll);
            // Clearing the fields makes the next ExecuteColorMatchingDevice build a fresh set from
            // its own settings and layout.
            _pIRmiaProjectorLayoutForCM = IntPtr.Zero;
            _pIRmiaCameraLayout = IntPtr.Zero;
            _pIRmiaColorAdjusterParam = IntPtr.Zero;
            _pIRmiaColorAdjusterAll = IntPtr.Zero;
        }

        /// <summary>
        /// Creates the compensation object and its parameter object, points the library at the
        /// ColorJson folder and the given layout, and waits for initialisation to end. When it ends
        /// on status 1, the rates are read from the init-info object.
        /// </summary>
        public RmiaCCompRateInfo GetColorCompRate(IIAProjectorLayout iiaPjLayout)
        {
            int status = 0;
            int result = 0;

            // Starts as a default value and is returned unchanged unless the wait ends on status
            // 1.
            var CompInfo = new RmiaCCompRateInfo();

            // This local service builds _pIRmiaProjectorLayout. That layout outlives the method
            // and is released only in ReleaseDetailedMatchingResource.
            AutoScreenProjectService screenProjectService = new AutoScreenProjectService();
            
            // These handles are kept in fields because PrepareMatching, DetailedMatching and
            // ResetPJMeasured all work on this same compensation object. This method must
            // therefore run before any of them.
            _pIRmiaColorCompAll = _autoAdjustNative.CreateColorCompAll(_autoAdjustHandle);
            // Initialize is called right after creation and before any parameters are attached.
            _autoAdjustNative.RmiaColorCompAll_Initialize(_autoAdjustHandle, _pIRmiaColorCompAll);


            _pIRmiaColorCompParam = _autoAdjustNative.CreateRmiaColorCompParam(_autoAdjustHandle);

            RmiaCCompSettingParam ccompSettingParam = new RmiaCCompSettingParam();
            // This is a relative path, so it resolves against the process working directory.
            ccompSettingParam.FolderPath = ".\\ColorJson";
            // Passed without ref, unlike the settings in the device steps.
            _autoAdjustNative.RmiaColorCompParam_SetCCompSettingParam(_autoAdjustHandle, _pIRmiaColorCompParam, ccompSettingParam);

            // A temporary screen project wraps iiaPjLayout because CreateProjectorLayout takes a
            // whole project. Only ProjectorLayout is set on it.
            IIAAutoScreenProject screenProject = new IIAAutoScreenProject();
            screenProject.ProjectorLayout = iiaPjLayout;
            _pIRmiaProjectorLayout = screenProjectService.CreateProjectorLayout(screenProject);

            _autoAdjustNative.RmiaColorCompParam_SetProjectorLayout(_autoAdjustHandle, _pIRmiaColorCompParam, _pIRmiaProjectorLayout);
            
            // The library fills the init-info object during the wait below. It is read only after
            // status 1 and kept until ReleaseDetailedMatchingResource.
            _pIRmiaColorCompInitInfo = _autoAdjustNative.CreateRmiaColorCompInitInfo(_autoAdjustHandle);

            // No separate start call follows. The loop below polls the compensation object
            // straight after SetColorCompParam.
            _autoAdjustNative.RmiaColorCompAll_SetColorCompParam(_autoAdjustHandle, _pIRmiaColorCompAll, _pIRmiaColorCompParam, _pIRmiaColorCompInitInfo);
            // The wait polls every 100 ms with no timeout. It ends only on status -1, 1 or 5, and
            // StopFlg is not consulted.
            while (true)
            {
                status = _autoAdjustNative.RmiaColorCompAll_GetStatus(_autoAdjustHandle, _pIRmiaColorCompAll, ref result);
                // Statuses 2, 3 and 4, which end the waits in PrepareMatching, DetailedMatching
                // and ResetPJMeasured, keep this loop polling.
                if (status == -1 || status == 1 || status == 5)
                {
                    break;
                }
                System.Threading.Thread.Sleep(100);
            }

            // Only status 1 fills CompInfo. Any other ending returns the default-constructed
            // value.
            if (status == 1)
            {
                _autoAdjustNative.RmiaColorCompInitInfo_GetCCompInitInfo(_autoAdjustHandle, _pIRmiaColorCompInitInfo, ref CompInfo);
            }

            return CompInfo;
        }

        /// <summary>
        /// Sends each projector's current seven-colour data and brightness to the compensation
        /// object and begins compensation. On status 2 it copies the measured and target values
        /// back into ColorInfoList. A new PJ-info object is created on every call and stored in
        /// _pIRmiaColorCompPJInfo, where ResetPJMeasured and ReleaseDetailedMatchingResource find
        /// it.
        /// </summary>
        public void PrepareMatching(ContentsOutlineObject contentArea, AutoColorMatching colorMatching)
        {
            int status = 0;
            int result = 0;

            // The counts come from contentArea, not from colorMatching. ColorInfoList is indexed
            // with them, so both must describe the same grid.
            int s_Num = contentArea.PjLayoutInfo.PjLayoutNumS;
            int h_Num = contentArea.PjLayoutInfo.PjLayoutNumH;
            int v_Num = contentArea.PjLayoutInfo.PjLayoutNumV;

            // The projector layout is passed as width, height, stack, in that order, which differs
            // from the loop order.
            _pIRmiaColorCompPJInfo = _autoAdjustNative.CreateRmiaColorCompPJInfo(_autoAdjustHandle);
            _autoAdjustNative.RmiaColorCompPJInfo_SetProjectorLayout(_autoAdjustHandle, _pIRmiaColorCompPJInfo, h_Num, v_Num, s_Num);

            RmiaCCompProjectorIndex targetPjIdx = new RmiaCCompProjectorIndex();
            // The flat target index is split the same way as the loop index below. For example,
            // with h_Num 3, s_Num 2 and TargetPjIdx 7: height 7 / 6 = 1, width (7 % 6) / 2 = 0,
            // stack 1.
            targetPjIdx.ProjectorIndexHeight = colorMatching.TargetPjIdx / (h_Num * s_Num);
            targetPjIdx.ProjectorIndexWidth = (colorMatching.TargetPjIdx % (h_Num * s_Num)) / s_Num;
            targetPjIdx.ProjectorIndexStack = (colorMatching.TargetPjIdx % (h_Num * s_Num)) % s_Num;

            // h runs up to v_Num and w up to h_Num, so h is the vertical position and w the
            // horizontal one. They go into ProjectorIndexHeight and ProjectorIndexWidth.
            for (int h = 0; h < v_Num; h++)
            {
                for (int w = 0; w < h_Num; w++)
                {
                    for (int s = 0; s < s_Num; s++)
                    {
                        // The flat index puts stack fastest, then width, then height. For example,
                        // with h_Num 3 and s_Num 2, h 1, w 0, s 1 gives (3 + 0) * 2 + 1 = 7.
                        // ColorInfoList must hold at least v_Num * h_Num * s_Num entries, or the
                        // indexer throws.
                        int index = ((h * h_Num) + w) * s_Num + s;

                        // The projector index carries the same h, w and s as the flat index, so
                        // the library entry and the list entry describe the same projector.
                        RmiaCCompProjectorIndex projectorIndex = new RmiaCCompProjectorIndex();
                        projectorIndex.ProjectorIndexHeight = h;
                        projectorIndex.ProjectorIndexWidth = w;
                        projectorIndex.ProjectorIndexStack = s;

                        RmiaCCompCamFBInfo compCamFBInfo = new RmiaCCompCamFBInfo();

                        // These are the ColorData7 values that DetailedMatching and
                        // ResetPJMeasured later overwrite with truncated correction values.
                        compCamFBInfo.Comp7col.Red.R = colorMatching.ColorInfoList[index].ColorData7.RedR;
                        compCamFBInfo.Comp7col.Red.G = colorMatching.ColorInfoList[index].ColorData7.RedG;
                        compCamFBInfo.Comp7col.Red.B = colorMatching.ColorInfoList[index].ColorData7.RedB;

                        compCamFBInfo.Comp7col.Green.R = colorMatching.ColorInfoList[index].ColorData7.GreenR;
                        compCamFBInfo.Comp7col.Green.G = colorMatching.ColorInfoList[index].ColorData7.GreenG;
                        compCamFBInfo.Comp7col.Green.B = colorMatching.ColorInfoList[index].ColorData7.GreenB;

                        compCamFBInfo.Comp7col.Blue.R = colorMatching.ColorInfoList[index].ColorData7.BlueR;
                        compCamFBInfo.Comp7col.Blue.G = colorMatching.ColorInfoList[index].ColorData7.BlueG;
                        compCamFBInfo.Comp7col.Blue.B = colorMatching.ColorInfoList[index].ColorData7.BlueB;

                        compCamFBInfo.Comp7col.Cyan.R = colorMatching.ColorInfoList[index].ColorData7.CyanR;
                        compCamFBInfo.Comp7col.Cyan.G = colorMatching.ColorInfoList[index].ColorData7.CyanG;
                        compCamFBInfo.Comp7col.Cyan.B = colorMatching.ColorInfoList[index].ColorData7.CyanB;

                        compCamFBInfo.Comp7col.Magenta.R = colorMatching.ColorInfoList[index].ColorData7.MagentaR;
                        compCamFBInfo.Comp7col.Magenta.G = colorMatching.ColorInfoList[index].ColorData7.MagentaG;
                        compCamFBInfo.Comp7col.Magenta.B = colorMatching.ColorInfoList[index].ColorData7.MagentaB;

                        compCamFBInfo.Comp7col.Yellow.R = colorMatching.ColorInfoList[index].ColorData7.YellowR;
                        compCamFBInfo.Comp7col.Yellow.G = colorMatching.ColorInfoList[index].ColorData7.YellowG;
                        compCamFBInfo.Comp7col.Yellow.B = colorMatching.ColorInfoList[index].ColorData7.YellowB;

                        compCamFBInfo.Comp7col.White.R = colorMatching.ColorInfoList[index].ColorData7.WhiteR;
                        compCamFBInfo.Comp7col.White.G = colorMatching.ColorInfoList[index].ColorData7.WhiteG;
                        compCamFBInfo.Comp7col.White.B = colorMatching.ColorInfoList[index].ColorData7.WhiteB;

                        // The projector brightness from the list goes to the library as
                        // LightOutput.
                        compCamFBInfo.LightOutput = colorMatching.ColorInfoList[index].PjBrightness;

                        // The same target flags and target index are written for every projector,
                        // not only for the target.
                        compCamFBInfo.TargetFlag = colorMatching.TargetFlg ? RmiaCAFlag.RmiaCAFlag_ON : RmiaCAFlag.RmiaCAFlag_OFF;
                        compCamFBInfo.TargetIndex = targetPjIdx;
                        compCamFBInfo.TargetBRdown = colorMatching.DecreaseBrightnessFlg ? RmiaCAFlag.RmiaCAFlag_ON : RmiaCAFlag.RmiaCAFlag_OFF;

                        // Each projector's feedback is stored in the PJ-info object one by one.
                        // BeginColorComp below reads them all.
                        _autoAdjustNative.RmiaColorCompPJInfo_SetCamFBInfo(_autoAdjustHandle, _pIRmiaColorCompPJInfo, projectorIndex, compCamFBInfo);
                    }
                }
            }

            // This relies on the compensation object made by GetColorCompRate. The camera feedback
            // for every projector must be set before this call.
            _autoAdjustNative.RmiaColorCompAll_BeginColorComp(_autoAdjustHandle, _pIRmiaColorCompAll, _pIRmiaColorCompPJInfo);
            // Status 1, which ends the wait in GetColorCompRate, keeps this loop polling.
            while (true)
            {
                status = _autoAdjustNative.RmiaColorCompAll_GetStatus(_autoAdjustHandle, _pIRmiaColorCompAll, ref result);
                if (status == -1 || status == 2 || status == 5)
                {
                    break;
                }
                System.Threading.Thread.Sleep(100);
            }

            // Measured values are copied back only when the run reaches status 2. Otherwise
            // ColorInfoList keeps its previous contents.
            if (status == 2)
            {
                // The read-back uses the same loop order and index formula as the write loop, so
                // each value returns to the entry it came from.
                for (int h = 0; h < v_Num; h++)
                {
                    for (int w = 0; w < h_Num; w++)
                    {
                        for (int s = 0; s < s_Num; s++)
                        {
                            int index = ((h * h_Num) + w) * s_Num + s;

                            RmiaCCompProjectorIndex projectorIndex = new RmiaCCompProjectorIndex();
                            projectorIndex.ProjectorIndexHeight = h;
                            projectorIndex.ProjectorIndexWidth = w;
                            projectorIndex.ProjectorIndexStack = s;

                            RmiaCCompMeasuredInfo measuredInfo = new RmiaCCompMeasuredInfo();
                            // Fills measuredInfo by ref for one projector. A fresh struct is used
                            // for each projector.
                            _autoAdjustNative.RmiaColorCompPJInfo_GetCCompMeasured(_autoAdjustHandle, _pIRmiaColorCompPJInfo, projectorIndex, ref measuredInfo);

                            // Luminance is truncated to int by the cast, so 12.9 becomes 12.
                            // Chromaticity keeps its full precision.
                            colorMatching.ColorInfoList[index].UserMeasure.MeasureData.BlackY = (int)measuredInfo.UserMeasured.MeasBlack.Y;
                            colorMatching.ColorInfoList[index].UserMeasure.MeasureData.BlackCoordX = measuredInfo.UserMeasured.MeasBlack.x;
                            colorMatching.ColorInfoList[index].UserMeasure.MeasureData.BlackCoordY = measuredInfo.UserMeasured.MeasBlack.y;


                            colorMatching.ColorInfoList[index].UserMeasure.MeasureData.RedY = (int)measuredInfo.UserMeasured.MeasRed.Y;
                            colorMatching.ColorInfoList[index].UserMeasure.MeasureData.RedCoordX = measuredInfo.UserMeasured.MeasRed.x;
                            colorMatching.ColorInfoList[index].UserMeasure.MeasureData.RedCoordY = measuredInfo.UserMeasured.MeasRed.y;

                            colorMatching.ColorInfoList[index].UserMeasure.MeasureData.GreenY = (int)measuredInfo.UserMeasured.MeasGreen.Y;
                            colorMatching.ColorInfoList[index].UserMeasure.MeasureData.GreenCoordX = measuredInfo.UserMeasured.MeasGreen.x;
                            colorMatching.ColorInfoList[index].UserMeasure.MeasureData.GreenCoordY = measuredInfo.UserMeasured.MeasGreen.y;

                            colorMatching.ColorInfoList[index].UserMeasure.MeasureData.BlueY = (int)measuredInfo.UserMeasured.MeasBlue.Y;
                            colorMatching.ColorInfoList[index].UserMeasure.MeasureData.BlueCoordX = measuredInfo.UserMeasured.MeasBlue.x;
                            colorMatching.ColorInfoList[index].UserMeasure.MeasureData.BlueCoordY = measuredInfo.UserMeasured.MeasBlue.y;

                            colorMatching.ColorInfoList[index].UserMeasure.MeasureData.WhiteY = (int)measuredInfo.UserMeasured.MeasWhite.Y;
                            colorMatching.ColorInfoList[index].UserMeasure.MeasureData.WhiteCoordX = measuredInfo.UserMeasured.MeasWhite.x;
                            colorMatching.ColorInfoList[index].UserMeasure.MeasureData.WhiteCoordY = measuredInfo.UserMeasured.MeasWhite.y;

                            // Target luminance goes into fields named with a G suffix and is
                            // copied without a cast, unlike measured luminance, so target values
                            // keep their fraction.
                            colorMatching.ColorInfoList[index].UserMeasure.TarData.RedG = measuredInfo.UserMeasured.TargetRed.Y;
                            colorMatching.ColorInfoList[index].UserMeasure.TarData.RedCoordX = measuredInfo.UserMeasured.TargetRed.x;
                            colorMatching.ColorInfoList[index].UserMeasure.TarData.RedCoordY = measuredInfo.UserMeasured.TargetRed.y;

                            colorMatching.ColorInfoList[index].UserMeasure.TarData.GreenG = measuredInfo.UserMeasured.TargetGreen.Y;
                            colorMatching.ColorInfoList[index].UserMeasure.TarData.GreenCoordX = measuredInfo.UserMeasured.TargetGreen.x;
                            colorMatching.ColorInfoList[index].UserMeasure.TarData.GreenCoordY = measuredInfo.UserMeasured.TargetGreen.y;

                            colorMatching.ColorInfoList[index].UserMeasure.TarData.BlueG = measuredInfo.UserMeasured.TargetBlue.Y;
                            colorMatching.ColorInfoList[index].UserMeasure.TarData.BlueCoordX = measuredInfo.UserMeasured.TargetBlue.x;
                            colorMatching.ColorInfoList[index].UserMeasure.TarData.BlueCoordY = measuredInfo.UserMeasured.TargetBlue.y;

                            colorMatching.ColorInfoList[index].UserMeasure.TarData.CyanG = measuredInfo.UserMeasured.TargetCyan.Y;
                            colorMatching.ColorInfoList[index].UserMeasure.TarData.CyanCoordX = measuredInfo.UserMeasured.TargetCyan.x;
                            colorMatching.ColorInfoList[index].UserMeasure.TarData.CyanCoordY = measuredInfo.UserMeasured.TargetCyan.y;

                            colorMatching.ColorInfoList[index].UserMeasure.TarData.MagentaG = measuredInfo.UserMeasured.TargetMagenta.Y;
                            colorMatching.ColorInfoList[index].UserMeasure.TarData.MagentaCoordX = measuredInfo.UserMeasured.TargetMagenta.x;
                            colorMatching.ColorInfoList[index].UserMeasure.TarData.MagentaCoordY = measuredInfo.UserMeasured.TargetMagenta.y;

                            colorMatching.ColorInfoList[index].UserMeasure.TarData.YellowG = measuredInfo.UserMeasured.TargetYellow.Y;
                            colorMatching.ColorInfoList[index].UserMeasure.TarData.YellowCoordX = measuredInfo.UserMeasured.TargetYellow.x;
                            colorMatching.ColorInfoList[index].UserMeasure.TarData.YellowCoordY = measuredInfo.UserMeasured.TargetYellow.y;

                            colorMatching.ColorInfoList[index].UserMeasure.TarData.WhiteG = measuredInfo.UserMeasured.TargetWhite.Y;
                            colorMatching.ColorInfoList[index].UserMeasure.TarData.WhiteCoordX = measuredInfo.UserMeasured.TargetWhite.x;
                            colorMatching.ColorInfoList[index].UserMeasure.TarData.WhiteCoordY = measuredInfo.UserMeasured.TargetWhite.y;

                            // The uncorrected block follows the user block field for field, with
                            // the same truncation of measured luminance.
                            colorMatching.ColorInfoList[index].UncorrectedMeasured.MeasureData.BlackY = (int)measuredInfo.UncorrectedMeasured.MeasBlack.Y;
                            colorMatching.ColorInfoList[index].UncorrectedMeasured.MeasureData.BlackCoordX = measuredInfo.UncorrectedMeasured.MeasBlack.x;
                            colorMatching.ColorInfoList[index].UncorrectedMeasured.MeasureData.BlackCoordY = measuredInfo.UncorrectedMeasured.MeasBlack.y;


                            colorMatching.ColorInfoList[index].UncorrectedMeasured.MeasureData.RedY = (int)measuredInfo.UncorrectedMeasured.MeasRed.Y;
                            colorMatching.ColorInfoList[index].UncorrectedMeasured.MeasureData.RedCoordX = measuredInfo.UncorrectedMeasured.MeasRed.x;
                            colorMatching.ColorInfoList[index].UncorrectedMeasured.MeasureData.RedCoordY = measuredInfo.UncorrectedMeasured.MeasRed.y;

                            colorMatching.ColorInfoList[index].UncorrectedMeasured.MeasureData.GreenY = (int)measuredInfo.UncorrectedMeasured.MeasGreen.Y;
                            colorMatching.ColorInfoList[index].UncorrectedMeasured.MeasureData.GreenCoordX = measuredInfo.UncorrectedMeasured.MeasGreen.x;
                            colorMatching.ColorInfoList[index].UncorrectedMeasured.MeasureData.GreenCoordY = measuredInfo.UncorrectedMeasured.MeasGreen.y;

                            colorMatching.ColorInfoList[index].UncorrectedMeasured.MeasureData.BlueY = (int)measuredInfo.UncorrectedMeasured.MeasBlue.Y;
                            colorMatching.ColorInfoList[index].UncorrectedMeasured.MeasureData.BlueCoordX = measuredInfo.UncorrectedMeasured.MeasBlue.x;
                            colorMatching.ColorInfoList[index].UncorrectedMeasured.MeasureData.BlueCoordY = measuredInfo.UncorrectedMeasured.MeasBlue.y;

                            colorMatching.ColorInfoList[index].UncorrectedMeasured.MeasureData.WhiteY = (int)measuredInfo.UncorrectedMeasured.MeasWhite.Y;
                            colorMatching.ColorInfoList[index].UncorrectedMeasured.MeasureData.WhiteCoordX = measuredInfo.UncorrectedMeasured.MeasWhite.x;
                            colorMatching.ColorInfoList[index].UncorrectedMeasured.MeasureData.WhiteCoordY = measuredInfo.UncorrectedMeasured.MeasWhite.y;

                            colorMatching.ColorInfoList[index].UncorrectedMeasured.TarData.RedG = measuredInfo.UncorrectedMeasured.TargetRed.Y;
                            colorMatching.ColorInfoList[index].UncorrectedMeasured.TarData.RedCoordX = measuredInfo.UncorrectedMeasured.TargetRed.x;
                            colorMatching.ColorInfoList[index].UncorrectedMeasured.TarData.RedCoordY = measuredInfo.UncorrectedMeasured.TargetRed.y;

                            colorMatching.ColorInfoList[index].UncorrectedMeasured.TarData.GreenG = measuredInfo.UncorrectedMeasured.TargetGreen.Y;
                            colorMatching.ColorInfoList[index].UncorrectedMeasured.TarData.GreenCoordX = measuredInfo.UncorrectedMeasured.TargetGreen.x;
                            colorMatching.ColorInfoList[index].UncorrectedMeasured.TarData.GreenCoordY = measuredInfo.UncorrectedMeasured.TargetGreen.y;

                            colorMatching.ColorInfoList[index].UncorrectedMeasured.TarData.BlueG = measuredInfo.UncorrectedMeasured.TargetBlue.Y;
                            colorMatching.ColorInfoList[index].UncorrectedMeasured.TarData.BlueCoordX = measuredInfo.UncorrectedMeasured.TargetBlue.x;
                            colorMatching.ColorInfoList[index].UncorrectedMeasured.TarData.BlueCoordY = measuredInfo.UncorrectedMeasured.TargetBlue.y;

                            colorMatching.ColorInfoList[index].UncorrectedMeasured.TarData.CyanG = measuredInfo.UncorrectedMeasured.TargetCyan.Y;
                            colorMatching.ColorInfoList[index].UncorrectedMeasured.TarData.CyanCoordX = measuredInfo.UncorrectedMeasured.TargetCyan.x;
                            colorMatching.ColorInfoList[index].UncorrectedMeasured.TarData.CyanCoordY = measuredInfo.UncorrectedMeasured.TargetCyan.y;

                            colorMatching.ColorInfoList[index].UncorrectedMeasured.TarData.MagentaG = measuredInfo.UncorrectedMeasured.TargetMagenta.Y;
                            colorMatching.ColorInfoList[index].UncorrectedMeasured.TarData.MagentaCoordX = measuredInfo.UncorrectedMeasured.TargetMagenta.x;
                            colorMatching.ColorInfoList[index].UncorrectedMeasured.TarData.MagentaCoordY = measuredInfo.UncorrectedMeasured.TargetMagenta.y;

                            colorMatching.ColorInfoList[index].UncorrectedMeasured.TarData.YellowG = measuredInfo.UncorrectedMeasured.TargetYellow.Y;
                            colorMatching.ColorInfoList[index].UncorrectedMeasured.TarData.YellowCoordX = measuredInfo.UncorrectedMeasured.TargetYellow.x;
                            colorMatching.ColorInfoList[index].UncorrectedMeasured.TarData.YellowCoordY = measuredInfo.UncorrectedMeasured.TargetYellow.y;

                            colorMatching.ColorInfoList[index].UncorrectedMeasured.TarData.WhiteG = measuredInfo.UncorrectedMeasured.TargetWhite.Y;
                            colorMatching.ColorInfoList[index].UncorrectedMeasured.TarData.WhiteCoordX = measuredInfo.UncorrectedMeasured.TargetWhite.x;
                            colorMatching.ColorInfoList[index].UncorrectedMeasured.TarData.WhiteCoordY = measuredInfo.UncorrectedMeasured.TargetWhite.y;

                            // PicModeID is kept as PictureMode, and ResetPJMeasured sends it back
                            // to the library.
                            colorMatching.ColorInfoList[index].PictureMode = measuredInfo.PicModeID;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets two rates on a calculator object, asks the compensation object from
        /// GetColorCompRate to calculate, and waits. When exactly one result exists, it writes the
        /// correction values into ColorData7. The calculator is cached across calls until
        /// ReleaseDetailedMatchingResource clears it.
        /// </summary>
        public void DetailedMatching(ContentsOutlineObject contentArea, AutoColorMatching colorMatching)
        {
            int status = 0;
            int result = 0;

            int s_Num = contentArea.PjLayoutInfo.PjLayoutNumS;
            int h_Num = contentArea.PjLayoutInfo.PjLayoutNumH;
            int v_Num = contentArea.PjLayoutInfo.PjLayoutNumV;

            // The calculator is created once and reused by later calls until
            // ReleaseDetailedMatchingResource.
            if (_pIRmiaColorCompCalc == IntPtr.Zero)
            {
                _pIRmiaColorCompCalc = _autoAdjustNative.CreateRmiaColorCompCalc(_autoAdjustHandle);
            }

            RmiaCCompRateInfo ccompRateInfo = new RmiaCCompRateInfo();
            // Only BxyRate and SPRate are set on this fresh struct. It is not the value returned
            // by GetColorCompRate.
            ccompRateInfo.BxyRate = colorMatching.BxyRate;
            ccompRateInfo.SPRate = colorMatching.SpRate;

            // SetCCompRate runs on every call, so each call passes its own rates even when the
            // calculator is reused.
            _autoAdjustNative.RmiaColorCompCalc_SetCCompRate(_autoAdjustHandle, _pIRmiaColorCompCalc, ccompRateInfo);

            // This runs the calculation on the object prepared by PrepareMatching. Rates set
            // before this call apply to it.
            _autoAdjustNative.RmiaColorCompAll_CalcColorComp(_autoAdjustHandle, _pIRmiaColorCompAll, _pIRmiaColorCompCalc);

            while (true)
            {
                status = _autoAdjustNative.RmiaColorCompAll_GetStatus(_autoAdjustHandle, _pIRmiaColorCompAll, ref result);
                // Status 2, which ends the wait in PrepareMatching, keeps this loop polling.
                if (status == -1 || status == 3 || status == 5)
                {
                    break;
                }
                System.Threading.Thread.Sleep(100);
            }

            // The count is read however the wait ended, including on status -1 or 5.
            int resultnum = _autoAdjustNative.RmiaColorCompAll_GetResultNum(_autoAdjustHandle, _pIRmiaColorCompAll);
            // Results are read only when exactly one result exists. With zero or several results,
            // ColorData7 stays unchanged.
            if (resultnum == 1)
            {
                // Only result 0 is read. It holds the values for every projector and is released
                // once all of them have been copied.
                IntPtr pRimaColorCompResult = _autoAdjustNative.RmiaColorCompAll_Result(_autoAdjustHandle, _pIRmiaColorCompAll, 0);

                for (int h = 0; h < v_Num; h++)
                {
                    for (int w = 0; w < h_Num; w++)
                    {
                        for (int s = 0; s < s_Num; s++)
                        {
                            int index = ((h * h_Num) + w) * s_Num + s;
                            RmiaCCompProjectorIndex projectorIndex = new RmiaCCompProjectorIndex();
                            projectorIndex.ProjectorIndexHeight = h;
                            projectorIndex.ProjectorIndexWidth = w;
                            projectorIndex.ProjectorIndexStack = s;

                            RmiaCComp_PJcomp7col pjcomp = new RmiaCComp_PJcomp7col();

                            // Fills pjcomp by ref with the seven-colour correction for the
                            // projector at h, w, s.
                            _autoAdjustNative.RmiaColorCompResult_GetCCompResult(_autoAdjustHandle, pRimaColorCompResult, projectorIndex, ref pjcomp);

                            // The cast truncates the correction values toward zero, for example
                            // 3.7 becomes 3 and -3.7 becomes -3.
                            colorMatching.ColorInfoList[index].ColorData7.RedR = (int)pjcomp.Comp7col.Red.R;
                            colorMatching.ColorInfoList[index].ColorData7.RedG = (int)pjcomp.Comp7col.Red.G;
                            colorMatching.ColorInfoList[index].ColorData7.RedB = (int)pjcomp.Comp7col.Red.B;

                            colorMatching.ColorInfoList[index].ColorData7.GreenR = (int)pjcomp.Comp7col.Green.R;
                            colorMatching.ColorInfoList[index].ColorData7.GreenG = (int)pjcomp.Comp7col.Green.G;
                            colorMatching.ColorInfoList[index].ColorData7.GreenB = (int)pjcomp.Comp7col.Green.B;

                            colorMatching.ColorInfoList[index].ColorData7.BlueR = (int)pjcomp.Comp7col.Blue.R;
                            colorMatching.ColorInfoList[index].ColorData7.BlueG = (int)pjcomp.Comp7col.Blue.G;
                            colorMatching.ColorInfoList[index].ColorData7.BlueB = (int)pjcomp.Comp7col.Blue.B;

                            colorMatching.ColorInfoList[index].ColorData7.CyanR = (int)pjcomp.Comp7col.Cyan.R;
                            colorMatching.ColorInfoList[index].ColorData7.CyanG = (int)pjcomp.Comp7col.Cyan.G;
                            colorMatching.ColorInfoList[index].ColorData7.CyanB = (int)pjcomp.Comp7col.Cyan.B;

                            colorMatching.ColorInfoList[index].ColorData7.MagentaR = (int)pjcomp.Comp7col.Magenta.R;
                            colorMatching.ColorInfoList[index].ColorData7.MagentaG = (int)pjcomp.Comp7col.Magenta.G;
                            colorMatching.ColorInfoList[index].ColorData7.MagentaB = (int)pjcomp.Comp7col.Magenta.B;

                            colorMatching.ColorInfoList[index].ColorData7.YellowR = (int)pjcomp.Comp7col.Yellow.R;
                            colorMatching.ColorInfoList[index].ColorData7.YellowG = (int)pjcomp.Comp7col.Yellow.G;
                            colorMatching.ColorInfoList[index].ColorData7.YellowB = (int)pjcomp.Comp7col.Yellow.B;

                            colorMatching.ColorInfoList[index].ColorData7.WhiteR = (int)pjcomp.Comp7col.White.R;
                            colorMatching.ColorInfoList[index].ColorData7.WhiteG = (int)pjcomp.Comp7col.White.G;
                            colorMatching.ColorInfoList[index].ColorData7.WhiteB = (int)pjcomp.Comp7col.White.B;
                        }
                    }
                }

                // The result is released inside the block, so it is never held past this call.
                _autoAdjustNative.ReleaseRmiaColorCompResult(_autoAdjustHandle, pRimaColorCompResult);
            }
        }

        /// <summary>
        /// Sends the stored measured and target values for every projector back to the library,
        /// together with ResetFlg, and asks the compensation object to reset. When exactly one
        /// result exists, it writes new correction values into ColorData7. It reverses
        /// PrepareMatching's read-back and uses the compensation object from GetColorCompRate.
        /// </summary>
        public void ResetPJMeasured(ContentsOutlineObject contentArea, AutoColorMatching colorMatching)
        {
            int status = 0;
            int result = 0;

            int s_Num = contentArea.PjLayoutInfo.PjLayoutNumS;
            int h_Num = contentArea.PjLayoutInfo.PjLayoutNumH;
            int v_Num = contentArea.PjLayoutInfo.PjLayoutNumV;

            // The PJ-info object is created here only if PrepareMatching has not already made one.
            // It is reused otherwise.
            if (_pIRmiaColorCompPJInfo == IntPtr.Zero)
            {
                _pIRmiaColorCompPJInfo = _autoAdjustNative.CreateRmiaColorCompPJInfo(_autoAdjustHandle);
                // The layout is passed in the same width, height, stack order as in
                // PrepareMatching.
                _autoAdjustNative.RmiaColorCompPJInfo_SetProjectorLayout(_autoAdjustHandle, _pIRmiaColorCompPJInfo, h_Num, v_Num, s_Num);
            }

            for (int h = 0; h < v_Num; h++)
            {
                for (int w = 0; w < h_Num; w++)
                {
                    for (int s = 0; s < s_Num; s++)
                    {
                        int index = ((h * h_Num) + w) * s_Num + s;

                        RmiaCCompProjectorIndex projectorIndex = new RmiaCCompProjectorIndex();
                        projectorIndex.ProjectorIndexHeight = h;
                        projectorIndex.ProjectorIndexWidth = w;
                        projectorIndex.ProjectorIndexStack = s;

                        RmiaCCompMeasuredInfo measuredInfo = new RmiaCCompMeasuredInfo();
                        // Whole-number luminance stored by PrepareMatching goes back as it is, so
                        // a measured 12.9 returns as 12.
                        measuredInfo.UserMeasured.MeasBlack.Y = colorMatching.ColorInfoList[index].UserMeasure.MeasureData.BlackY;
                        measuredInfo.UserMeasured.MeasBlack.x = colorMatching.ColorInfoList[index].UserMeasure.MeasureData.BlackCoordX;
                        measuredInfo.UserMeasured.MeasBlack.y = colorMatching.ColorInfoList[index].UserMeasure.MeasureData.BlackCoordY;


                        measuredInfo.UserMeasured.MeasRed.Y = colorMatching.ColorInfoList[index].UserMeasure.MeasureData.RedY;
                        measuredInfo.UserMeasured.MeasRed.x = colorMatching.ColorInfoList[index].UserMeasure.MeasureData.RedCoordX;
                        measuredInfo.UserMeasured.MeasRed.y = colorMatching.ColorInfoList[index].UserMeasure.MeasureData.RedCoordY;

                        measuredInfo.UserMeasured.MeasGreen.Y = colorMatching.ColorInfoList[index].UserMeasure.MeasureData.GreenY;
                        measuredInfo.UserMeasured.MeasGreen.x = colorMatching.ColorInfoList[index].UserMeasure.MeasureData.GreenCoordX;
                        measuredInfo.UserMeasured.MeasGreen.y = colorMatching.ColorInfoList[index].UserMeasure.MeasureData.GreenCoordY;

                        measuredInfo.UserMeasured.MeasBlue.Y = colorMatching.ColorInfoList[index].UserMeasure.MeasureData.BlueY;
                        measuredInfo.UserMeasured.MeasBlue.x = colorMatching.ColorInfoList[index].UserMeasure.MeasureData.BlueCoordX;
                        measuredInfo.UserMeasured.MeasBlue.y = colorMatching.ColorInfoList[index].UserMeasure.MeasureData.BlueCoordY;

                        measuredInfo.UserMeasured.MeasWhite.Y = colorMatching.ColorInfoList[index].UserMeasure.MeasureData.WhiteY;
                        measuredInfo.UserMeasured.MeasWhite.x = colorMatching.ColorInfoList[index].UserMeasure.MeasureData.WhiteCoordX;
                        measuredInfo.UserMeasured.MeasWhite.y = colorMatching.ColorInfoList[index].UserMeasure.MeasureData.WhiteCoordY;

                        // The fields with a G suffix go back into the target Y components they
                        // were read from.
                        measuredInfo.UserMeasured.TargetRed.Y = colorMatching.ColorInfoList[index].UserMeasure.TarData.RedG;
                        measuredInfo.UserMeasured.TargetRed.x = colorMatching.ColorInfoList[index].UserMeasure.TarData.RedCoordX;
                        measuredInfo.UserMeasured.TargetRed.y = colorMatching.ColorInfoList[index].UserMeasure.TarData.RedCoordY;

                        measuredInfo.UserMeasured.TargetGreen.Y = colorMatching.ColorInfoList[index].UserMeasure.TarData.GreenG;
                        measuredInfo.UserMeasured.TargetGreen.x = colorMatching.ColorInfoList[index].UserMeasure.TarData.GreenCoordX;
                        measuredInfo.UserMeasured.TargetGreen.y = colorMatching.ColorInfoList[index].UserMeasure.TarData.GreenCoordY;

                        measuredInfo.UserMeasured.TargetBlue.Y = colorMatching.ColorInfoList[index].UserMeasure.TarData.BlueG;
                        measuredInfo.UserMeasured.TargetBlue.x = colorMatching.ColorInfoList[index].UserMeasure.TarData.BlueCoordX;
                        measuredInfo.UserMeasured.TargetBlue.y = colorMatching.ColorInfoList[index].UserMeasure.TarData.BlueCoordY;

                        measuredInfo.UserMeasured.TargetCyan.Y = colorMatching.ColorInfoList[index].UserMeasure.TarData.CyanG;
                        measuredInfo.UserMeasured.TargetCyan.x = colorMatching.ColorInfoList[index].UserMeasure.TarData.CyanCoordX;
                        measuredInfo.UserMeasured.TargetCyan.y = colorMatching.ColorInfoList[index].UserMeasure.TarData.CyanCoordY;

                        measuredInfo.UserMeasured.TargetMagenta.Y = colorMatching.ColorInfoList[index].UserMeasure.TarData.MagentaG;
                        measuredInfo.UserMeasured.TargetMagenta.x = colorMatching.ColorInfoList[index].UserMeasure.TarData.MagentaCoordX;
                        measuredInfo.UserMeasured.TargetMagenta.y = colorMatching.ColorInfoList[index].UserMeasure.TarData.MagentaCoordY;

                        measuredInfo.UserMeasured.TargetYellow.Y = colorMatching.ColorInfoList[index].UserMeasure.TarData.YellowG;
                        measuredInfo.UserMeasured.TargetYellow.x = colorMatching.ColorInfoList[index].UserMeasure.TarData.YellowCoordX;
                        measuredInfo.UserMeasured.TargetYellow.y = colorMatching.ColorInfoList[index].UserMeasure.TarData.YellowCoordY;

                        measuredInfo.UserMeasured.TargetWhite.Y = colorMatching.ColorInfoList[index].UserMeasure.TarData.WhiteG;
                        measuredInfo.UserMeasured.TargetWhite.x = colorMatching.ColorInfoList[index].UserMeasure.TarData.WhiteCoordX;
                        measuredInfo.UserMeasured.TargetWhite.y = colorMatching.ColorInfoList[index].UserMeasure.TarData.WhiteCoordY;

                        measuredInfo.UncorrectedMeasured.MeasBlack.Y = colorMatching.ColorInfoList[index].UncorrectedMeasured.MeasureData.BlackY;
                        measuredInfo.UncorrectedMeasured.MeasBlack.x = colorMatching.ColorInfoList[index].UncorrectedMeasured.MeasureData.BlackCoordX;
                        measuredInfo.UncorrectedMeasured.MeasBlack.y = colorMatching.ColorInfoList[index].UncorrectedMeasured.MeasureData.BlackCoordY;


                        measuredInfo.UncorrectedMeasured.MeasRed.Y = colorMatching.ColorInfoList[index].UncorrectedMeasured.MeasureData.RedY;
                        measuredInfo.UncorrectedMeasured.MeasRed.x = colorMatching.ColorInfoList[index].UncorrectedMeasured.MeasureData.RedCoordX;
                        measuredInfo.UncorrectedMeasured.MeasRed.y = colorMatching.ColorInfoList[index].UncorrectedMeasured.MeasureData.RedCoordY;

                        measuredInfo.UncorrectedMeasured.MeasGreen.Y = colorMatching.ColorInfoList[index].UncorrectedMeasured.MeasureData.GreenY;
                        measuredInfo.UncorrectedMeasured.MeasGreen.x = colorMatching.ColorInfoList[index].UncorrectedMeasured.MeasureData.GreenCoordX;
                        measuredInfo.UncorrectedMeasured.MeasGreen.y = colorMatching.ColorInfoList[index].UncorrectedMeasured.MeasureData.GreenCoordY;

                        measuredInfo.UncorrectedMeasured.MeasBlue.Y = colorMatching.ColorInfoList[index].UncorrectedMeasured.MeasureData.BlueY;
                        measuredInfo.UncorrectedMeasured.MeasBlue.x = colorMatching.ColorInfoList[index].UncorrectedMeasured.MeasureData.BlueCoordX;
                        measuredInfo.UncorrectedMeasured.MeasBlue.y = colorMatching.ColorInfoList[index].UncorrectedMeasured.MeasureData.BlueCoordY;

                        measuredInfo.UncorrectedMeasured.MeasWhite.Y = colorMatching.ColorInfoList[index].UncorrectedMeasured.MeasureData.WhiteY;
                        measuredInfo.UncorrectedMeasured.MeasWhite.x = colorMatching.ColorInfoList[index].UncorrectedMeasured.MeasureData.WhiteCoordX;
                        measuredInfo.UncorrectedMeasured.MeasWhite.y = colorMatching.ColorInfoList[index].UncorrectedMeasured.MeasureData.WhiteCoordY;

                        measuredInfo.UncorrectedMeasured.TargetRed.Y = colorMatching.ColorInfoList[index].UncorrectedMeasured.TarData.RedG;
                        measuredInfo.UncorrectedMeasured.TargetRed.x = colorMatching.ColorInfoList[index].UncorrectedMeasured.TarData.RedCoordX;
                        measuredInfo.UncorrectedMeasured.TargetRed.y = colorMatching.ColorInfoList[index].UncorrectedMeasured.TarData.RedCoordY;

                        measuredInfo.UncorrectedMeasured.TargetGreen.Y = colorMatching.ColorInfoList[index].UncorrectedMeasured.TarData.GreenG;
                        measuredInfo.UncorrectedMeasured.TargetGreen.x = colorMatching.ColorInfoList[index].UncorrectedMeasured.TarData.GreenCoordX;
                        measuredInfo.UncorrectedMeasured.TargetGreen.y = colorMatching.ColorInfoList[index].UncorrectedMeasured.TarData.GreenCoordY;

                        measuredInfo.UncorrectedMeasured.TargetBlue.Y = colorMatching.ColorInfoList[index].UncorrectedMeasured.TarData.BlueG;
                        measuredInfo.UncorrectedMeasured.TargetBlue.x = colorMatching.ColorInfoList[index].UncorrectedMeasured.TarData.BlueCoordX;
                        measuredInfo.UncorrectedMeasured.TargetBlue.y = colorMatching.ColorInfoList[index].UncorrectedMeasured.TarData.BlueCoordY;

                        measuredInfo.UncorrectedMeasured.TargetCyan.Y = colorMatching.ColorInfoList[index].UncorrectedMeasured.TarData.CyanG;
                        measuredInfo.UncorrectedMeasured.TargetCyan.x = colorMatching.ColorInfoList[index].UncorrectedMeasured.TarData.CyanCoordX;
                        measuredInfo.UncorrectedMeasured.TargetCyan.y = colorMatching.ColorInfoList[index].UncorrectedMeasured.TarData.CyanCoordY;

                        measuredInfo.UncorrectedMeasured.TargetMagenta.Y = colorMatching.ColorInfoList[index].UncorrectedMeasured.TarData.MagentaG;
                        measuredInfo.UncorrectedMeasured.TargetMagenta.x = colorMatching.ColorInfoList[index].UncorrectedMeasured.TarData.MagentaCoordX;
                        measuredInfo.UncorrectedMeasured.TargetMagenta.y = colorMatching.ColorInfoList[index].UncorrectedMeasured.TarData.MagentaCoordY;

                        measuredInfo.UncorrectedMeasured.TargetYellow.Y = colorMatching.ColorInfoList[index].UncorrectedMeasured.TarData.YellowG;
                        measuredInfo.UncorrectedMeasured.TargetYellow.x = colorMatching.ColorInfoList[index].UncorrectedMeasured.TarData.YellowCoordX;
                        measuredInfo.UncorrectedMeasured.TargetYellow.y = colorMatching.ColorInfoList[index].UncorrectedMeasured.TarData.YellowCoordY;

                        measuredInfo.UncorrectedMeasured.TargetWhite.Y = colorMatching.ColorInfoList[index].UncorrectedMeasured.TarData.WhiteG;
                        measuredInfo.UncorrectedMeasured.TargetWhite.x = colorMatching.ColorInfoList[index].UncorrectedMeasured.TarData.WhiteCoordX;
                        measuredInfo.UncorrectedMeasured.TargetWhite.y = colorMatching.ColorInfoList[index].UncorrectedMeasured.TarData.WhiteCoordY;

                        // Sends back the picture-mode value that PrepareMatching read from the
                        // library.
                        measuredInfo.PicModeID = colorMatching.ColorInfoList[index].PictureMode;

                        // ResetFlg applies to every projector alike.
                        measuredInfo.ResetFlag = colorMatching.ResetFlg ? RmiaCAFlag.RmiaCAFlag_ON : RmiaCAFlag.RmiaCAFlag_OFF;

                        // Each projector's values are stored in the PJ-info object before the
                        // reset call reads them all.
                        _autoAdjustNative.RmiaColorCompPJInfo_SetCCompMeasured(_autoAdjustHandle, _pIRmiaColorCompPJInfo, projectorIndex, measuredInfo);
                    }
                }
            }

            // The library must have the measured values for every projector before this call.
            _autoAdjustNative.RmiaColorCompAll_ResetPJMeasured(_autoAdjustHandle, _pIRmiaColorCompAll, _pIRmiaColorCompPJInfo);
            while (true)
            {
                status = _autoAdjustNative.RmiaColorCompAll_GetStatus(_autoAdjustHandle, _pIRmiaColorCompAll, ref result);
                // Status 4 ends only this wait. Status 2 or 3, which end the earlier waits, keep
                // this loop polling.
                if (status == -1 || status == 4 || status == 5)
                {
                    break;
                }
                System.Threading.Thread.Sleep(100);
            }

            // The count is read however the wait ended, including on status -1 or 5.
            int resultnum = _autoAdjustNative.RmiaColorCompAll_GetResultNum(_autoAdjustHandle, _pIRmiaColorCompAll);
            // As in DetailedMatching, the correction values are written back only when exactly one
            // result exists.
            if (resultnum == 1)
            {
                // Only result 0 is read. It covers every projector and is released after the loops
                // below.
                IntPtr pRimaColorCompResult = _autoAdjustNative.RmiaColorCompAll_Result(_autoAdjustHandle, _pIRmiaColorCompAll, 0);

                for (int h = 0; h < v_Num; h++)
                {
                    for (int w = 0; w < h_Num; w++)
                    {
                        for (int s = 0; s < s_Num; s++)
                        {
                            int index = ((h * h_Num) + w) * s_Num + s;
                            RmiaCCompProjectorIndex projectorIndex = new RmiaCCompProjectorIndex();
                            projectorIndex.ProjectorIndexHeight = h;
                            projectorIndex.ProjectorIndexWidth = w;
                            projectorIndex.ProjectorIndexStack = s;

                            RmiaCComp_PJcomp7col pjcomp = new RmiaCComp_PJcomp7col();

                            _autoAdjustNative.RmiaColorCompResult_GetCCompResult(_autoAdjustHandle, pRimaColorCompResult, projectorIndex, ref pjcomp);

                            // The cast truncates toward zero, as in DetailedMatching.
                            colorMatching.ColorInfoList[index].ColorData7.RedR = (int)pjcomp.Comp7col.Red.R;
                            colorMatching.ColorInfoList[index].ColorData7.RedG = (int)pjcomp.Comp7col.Red.G;
                            colorMatching.ColorInfoList[index].ColorData7.RedB = (int)pjcomp.Comp7col.Red.B;

                            colorMatching.ColorInfoList[index].ColorData7.GreenR = (int)pjcomp.Comp7col.Green.R;
                            colorMatching.ColorInfoList[index].ColorData7.GreenG = (int)pjcomp.Comp7col.Green.G;
                            colorMatching.ColorInfoList[index].ColorData7.GreenB = (int)pjcomp.Comp7col.Green.B;

                            colorMatching.ColorInfoList[index].ColorData7.BlueR = (int)pjcomp.Comp7col.Blue.R;
                            colorMatching.ColorInfoList[index].ColorData7.BlueG = (int)pjcomp.Comp7col.Blue.G;
                            colorMatching.ColorInfoList[index].ColorData7.BlueB = (int)pjcomp.Comp7col.Blue.B;

                            colorMatching.ColorInfoList[index].ColorData7.CyanR = (int)pjcomp.Comp7col.Cyan.R;
                            colorMatching.ColorInfoList[index].ColorData7.CyanG = (int)pjcomp.Comp7col.Cyan.G;
                            colorMatching.ColorInfoList[index].ColorData7.CyanB = (int)pjcomp.Comp7col.Cyan.B;

                            colorMatching.ColorInfoList[index].ColorData7.MagentaR = (int)pjcomp.Comp7col.Magenta.R;
                            colorMatching.ColorInfoList[index].ColorData7.MagentaG = (int)pjcomp.Comp7col.Magenta.G;
                            colorMatching.ColorInfoList[index].ColorData7.MagentaB = (int)pjcomp.Comp7col.Magenta.B;

                            colorMatching.ColorInfoList[index].ColorData7.YellowR = (int)pjcomp.Comp7col.Yellow.R;
                            colorMatching.ColorInfoList[index].ColorData7.YellowG = (int)pjcomp.Comp7col.Yellow.G;
                            colorMatching.ColorInfoList[index].ColorData7.YellowB = (int)pjcomp.Comp7col.Yellow.B;

                            colorMatching.ColorInfoList[index].ColorData7.WhiteR = (int)pjcomp.Comp7col.White.R;
                            colorMatching.ColorInfoList[index].ColorData7.WhiteG = (int)pjcomp.Comp7col.White.G;
                            colorMatching.ColorInfoList[index].ColorData7.WhiteB = (int)pjcomp.Comp7col.White.B;
                        }
                    }
                }

                _autoAdjustNative.ReleaseRmiaColorCompResult(_autoAdjustHandle, pRimaColorCompResult);
            }
        }

        /// <summary>
        /// Ends the compensation sequence begun by GetColorCompRate. Only the calculator and
        /// PJ-info fields go back to zero, so a later DetailedMatching or ResetPJMeasured creates
        /// new ones. The other compensation fields keep their old values until GetColorCompRate
        /// runs again.
        /// </summary>
        public void ReleaseDetailedMatchingResource()
        {
            // The end and finalize calls come before the handles are released. Each handle is
            // released once, and the calculator and PJ-info fields are cleared afterwards.
            _autoAdjustNative.RmiaColorCompAll_EndColorComp(_autoAdjustHandle, _pIRmiaColorCompAll);
            _autoAdjustNative.RmiaColorCompAll_Finalize(_autoAdjustHandle, _pIRmiaColorCompAll);

            // If DetailedMatching, PrepareMatching or ResetPJMeasured never ran, these fields are
            // still zero, and zero is passed to the release calls.
            _autoAdjustNative.ReleaseRmiaColorCompCalc(_autoAdjustHandle, _pIRmiaColorCompCalc);
            _autoAdjustNative.ReleaseRmiaColorCompPJInfo(_autoAdjustHandle, _pIRmiaColorCompPJInfo);
            _autoAdjustNative.ReleaseRmiaColorCompInitInfo(_autoAdjustHandle, _pIRmiaColorCompInitInfo);
            _autoAdjustNative.ReleaseRmiaProjectorLayout(_autoAdjustHandle, _pIRmiaProjectorLayout);

            _autoAdjustNative.ReleaseRmiaColorCompParam(_autoAdjustHandle, _pIRmiaColorCompParam);
            // The compensation object is released last, after everything attached to it.
            _autoAdjustNative.ReleaseRmiaColorCompAll(_autoAdjustHandle, _pIRmiaColorCompAll);
            _pIRmiaColorCompCalc = IntPtr.Zero;
            _pIRmiaColorCompPJInfo = IntPtr.Zero;
        }

        /// <summary>
        /// Runs a white-balance pass with only local native objects, ties each result to its
        /// projector, and returns the list. Each entry keeps the raw result pointer in
        /// WhiteBalanceData.IRmiaGeoColorInfo along with the picture tag read from it.
        /// </summary>
        public List<IIAColorMatchingResult> ExecuteWhiteBalanceDevice(RmiaCASettingInfo setting, IIAAutoScreenProject autoScreenProject, OnUpdateCaptureCallback callback)
        {
            int hor_num = autoScreenProject.ProjectorLayout.HorNum;
            int stack_num = autoScreenProject.ProjectorLayout.StackNum;

            AutoScreenProjectService screenProjectService = new AutoScreenProjectService();
            List<IIAColorMatchingResult> colorMatchingResultList = new List<IIAColorMatchingResult>();

            // The white-balance object goes through the same RmiaColorAdjusterAll calls as colour
            // matching: Start, GetStatus, Stop, GetResultNum and Result. It is released with
            // ReleaseRmiaColorAdjusterAll.
            IntPtr pIRmiaWhiteBalanceAll = _autoAdjustNative.CreateWhiteBalanceAll(_autoAdjustHandle);
            IntPtr pIRmiaColorAdjusterParam = _autoAdjustNative.CreateRmiaColorAdjusterParam(_autoAdjustHandle);
            _autoAdjustNative.RmiaColorAdjusterParam_Initialize(_autoAdjustHandle, pIRmiaColorAdjusterParam);

            IntPtr pIRmiaProjectorLayout = screenProjectService.CreateProjectorLayout(autoScreenProject);
            _autoAdjustNative.RmiaColorAdjusterParam_SetProjectorLayout(_autoAdjustHandle, pIRmiaColorAdjusterParam, pIRmiaProjectorLayout);

            IntPtr pIRmiaCameraLayout = screenProjectService.CreateCameraLayout(autoScreenProject);

            // As in the other device steps, the camera starts before the camera layout is attached
            // to the parameter object.
            screenProjectService.CameraStartLive(autoScreenProject, pIRmiaWhiteBalanceAll);
            _autoAdjustNative.RmiaColorAdjusterParam_SetCameraLayout(_autoAdjustHandle, pIRmiaColorAdjusterParam, pIRmiaCameraLayout);


            _autoAdjustNative.RmiaColorAdjusterParam_SetCASettingParam(_autoAdjustHandle, pIRmiaColorAdjusterParam, ref setting);

            _autoAdjustNative.RmiaColorAdjusterAll_Start(_autoAdjustHandle, pIRmiaWhiteBalanceAll, pIRmiaColorAdjusterParam, callback);

            // StopFlg is not consulted here; any status other than 0 or 1 ends this wait.
            while (true)
            {
                // status and result are loop locals here. The result code is not returned; only
                // the list is.
                int status = 0;
                int result = 0;
                status = _autoAdjustNative.RmiaColorAdjusterAll_GetStatus(_autoAdjustHandle, pIRmiaWhiteBalanceAll, ref result);
                if (status != 0 && status != 1)
                {
                    break;
                }
                System.Threading.Thread.Sleep(100);
            }

            // Stop comes before the results are read.
            _autoAdjustNative.RmiaColorAdjusterAll_Stop(_autoAdjustHandle, pIRmiaWhiteBalanceAll);

            // Read after Stop. With zero results the returned list is empty.
            int resultnum = _autoAdjustNative.RmiaColorAdjusterAll_GetResultNum(_autoAdjustHandle, pIRmiaWhiteBalanceAll);
            for (int i = 0; i < resultnum; i++)
            {
                IIAColorMatchingResult colorMatchingResult = new IIAColorMatchingResult();

                IntPtr ptr = _autoAdjustNative.RmiaColorAdjusterAll_Result(_autoAdjustHandle, pIRmiaWhiteBalanceAll, i);

                colorMatchingResult.WhiteBalanceData.IRmiaGeoColorInfo = ptr;

                RmiaGeoPictureTag picTag = new RmiaGeoPictureTag();
                // White balance reads a picture tag from each result, where colour matching reads
                // a colour-matching tag.
                _pjDeviceNative.RmiaGeoColorInfo_GetPicture(_pjDeviceHandle, ptr, ref picTag);
                colorMatchingResult.WhiteBalanceData.PictureTag = picTag;

                int index = 0;
                StringBuilder name = new StringBuilder();
                _pjDeviceNative.RmiaGeoColorInfo_GetNameInfo(_pjDeviceHandle, ptr, ref index, name);

                // The split is the same as in colour matching. For example, with stack_num 1 and
                // hor_num 4, index 6 gives stack 0, temp 6, horizontal 2 and vertical 1.
                int stack_index = index % stack_num;
                int temp_index = index / stack_num;
                int hor_index = temp_index % hor_num;
                int verInex = temp_index / hor_num;

                IIAPjObject pjObject = autoScreenProject.ProjectorLayout.GetProjector(verInex, hor_index, stack_index);
                colorMatchingResult.PjObject = pjObject;

                colorMatchingResultList.Add(colorMatchingResult);
            }

            // The camera stops after all result pointers have been read. The white-balance object
            // is released last.
            screenProjectService.CameraStopLive(autoScreenProject, pIRmiaWhiteBalanceAll);

            // Release runs after the camera has stopped: layouts, then the parameter object, and
            // the white-balance object last.
            _autoAdjustNative.ReleaseRmiaProjectorLayout(_autoAdjustHandle, pIRmiaProjectorLayout);
            _autoAdjustNative.ReleaseRmiaCameraLayout(_autoAdjustHandle, pIRmiaCameraLayout);
            _autoAdjustNative.ReleaseRmiaColorAdjusterParam(_autoAdjustHandle, pIRmiaColorAdjusterParam);
            _autoAdjustNative.ReleaseRmiaColorAdjusterAll(_autoAdjustHandle, pIRmiaWhiteBalanceAll);
            return colorMatchingResultList;
        }
        /// <summary>
        /// Runs the colour-match checker once and collects results as ExecuteColorMatchingDevice
        /// does, but with local objects that are released before return. It takes no callback, and
        /// its wait ignores StopFlg.
        /// </summary>
        public List<IIAColorMatchingResult> GetColorMachingScoreDevice(RmiaCASettingInfo setting, IIAAutoScreenProject autoScreenProject)
        {
            int hor_num = autoScreenProject.ProjectorLayout.HorNum;
            int stack_num = autoScreenProject.ProjectorLayout.StackNum;
            AutoScreenProjectService screenProjectService = new AutoScreenProjectService();
            List<IIAColorMatchingResult> colorMatchingResultList = new List<IIAColorMatchingResult>();

            // The checker uses its own Start, GetStatus, Stop, GetResultNum and GetResult calls
            // rather than the adjuster ones.
            IntPtr pIRmiaColorMatchChker = _autoAdjustNative.CreateColorMatchChecker(_autoAdjustHandle);
            IntPtr pIRmiaColorAdjusterParam = _autoAdjustNative.CreateRmiaColorAdjusterParam(_autoAdjustHandle);
            _autoAdjustNative.RmiaColorAdjusterParam_Initialize(_autoAdjustHandle, pIRmiaColorAdjusterParam);

            IntPtr pIRmiaProjectorLayout = screenProjectService.CreateProjectorLayout(autoScreenProject);
            _autoAdjustNative.RmiaColorAdjusterParam_SetProjectorLayout(_autoAdjustHandle, pIRmiaColorAdjusterParam, pIRmiaProjectorLayout);

            IntPtr pIRmiaCameraLayout = screenProjectService.CreateCameraLayout(autoScreenProject);

            screenProjectService.CameraStartLive(autoScreenProject, pIRmiaColorMatchChker);
            _autoAdjustNative.RmiaColorAdjusterParam_SetCameraLayout(_autoAdjustHandle, pIRmiaColorAdjusterParam, pIRmiaCameraLayout);


            _autoAdjustNative.RmiaColorAdjusterParam_SetCASettingParam(_autoAdjustHandle, pIRmiaColorAdjusterParam, ref setting);

            // Start takes the parameter object but no callback.
            _autoAdjustNative.ColorMatchChecker_StartColorMatch(_autoAdjustHandle, pIRmiaColorMatchChker, pIRmiaColorAdjusterParam);

            // This wait ends only when the checker reports status 2. There is no timeout and no
            // StopFlg check.
            while (true)
            {
                // GetStatus returns a uint here, and no result code is written by ref.
                uint status = _autoAdjustNative.ColorMatchChecker_GetStatus(_autoAdjustHandle, pIRmiaColorMatchChker);
                if (status == 2)
                {
                    break;
                }
                System.Threading.Thread.Sleep(100);
            }

            _autoAdjustNative.ColorMatchChecker_StopColorMatch(_autoAdjustHandle, pIRmiaColorMatchChker);


            // Read after Stop. With zero results the returned list is empty.
            int resultnum = _autoAdjustNative.ColorMatchChecker_GetResultNum(_autoAdjustHandle, pIRmiaColorMatchChker);
            for (int i = 0; i < resultnum; i++)
            {
                IIAColorMatchingResult colorMatchingResult = new IIAColorMatchingResult();

                IntPtr ptr = _autoAdjustNative.ColorMatchChecker_GetResult(_autoAdjustHandle, pIRmiaColorMatchChker, i);

                // The result pointer is kept in ColorData, as in colour matching, alongside the
                // colour-matching tag read from it.
                colorMatchingResult.ColorData.IRmiaGeoColorInfo = ptr;

                RmiaGeoColorMatchingTag colorMatchTag = new RmiaGeoColorMatchingTag();
                _pjDeviceNative.RmiaGeoColorInfo_GetColorMatching(_pjDeviceHandle, ptr, ref colorMatchTag);
                colorMatchingResult.ColorData.ColorMatchingTag = colorMatchTag;

                int index = 0;
                StringBuilder name = new StringBuilder();
                _pjDeviceNative.RmiaGeoColorInfo_GetNameInfo(_pjDeviceHandle, ptr, ref index, name);

                // Same split as in the other result loops: stack fastest, then horizontal, then
                // vertical.
                int stack_index = index % stack_num;
                int temp_index = index / stack_num;
                int hor_index = temp_index % hor_num;
                int verInex = temp_index / hor_num;

                IIAPjObject pjObject = autoScreenProject.ProjectorLayout.GetProjector(verInex, hor_index, stack_index);
                colorMatchingResult.PjObject = pjObject;

                colorMatchingResultList.Add(colorMatchingResult);
            }

            // The camera stops after every result has been read. The checker is released last.
            screenProjectService.CameraStopLive(autoScreenProject, pIRmiaColorMatchChker);

            _autoAdjustNative.ReleaseRmiaProjectorLayout(_autoAdjustHandle, pIRmiaProjectorLayout);
            _autoAdjustNative.ReleaseRmiaCameraLayout(_autoAdjustHandle, pIRmiaCameraLayout);
            _autoAdjustNative.ReleaseRmiaColorAdjusterParam(_autoAdjustHandle, pIRmiaColorAdjusterParam);
            _autoAdjustNative.ReleaseColorMatchChecker(_autoAdjustHandle, pIRmiaColorMatchChker);
            return colorMatchingResultList;
        }

        /// <summary>
        /// Runs the white-balance checker once, with local objects released before return. Each
        /// result keeps its pointer and picture tag in WhiteBalanceData and is tied to a projector.
        /// The wait ignores StopFlg.
        /// </summary>
        public List<IIAColorMatchingResult> GetWhiteBalanceScoreDevice(RmiaCASettingInfo setting, IIAAutoScreenProject autoScreenProject)
        {
            int hor_num = autoScreenProject.ProjectorLayout.HorNum;
            int stack_num = autoScreenProject.ProjectorLayout.StackNum;
            AutoScreenProjectService screenProjectService = new AutoScreenProjectService();
            List<IIAColorMatchingResult> colorMatchingResultList = new List<IIAColorMatchingResult>();

            // The white-balance checker has its own Start, GetStatus, Stop, GetResultNum and
            // GetResult calls and its own release call.
            IntPtr pIRmiaWhiteBalanceChker = _autoAdjustNative.CreateWhiteBalanceChecker(_autoAdjustHandle);
            IntPtr pIRmiaColorAdjusterParam = _autoAdjustNative.CreateRmiaColorAdjusterParam(_autoAdjustHandle);
            _autoAdjustNative.RmiaColorAdjusterParam_Initialize(_autoAdjustHandle, pIRmiaColorAdjusterParam);

            IntPtr pIRmiaProjectorLayout = screenProjectService.CreateProjectorLayout(autoScreenProject);
            _autoAdjustNative.RmiaColorAdjusterParam_SetProjectorLayout(_autoAdjustHandle, pIRmiaColorAdjusterParam, pIRmiaProjectorLayout);

            IntPtr pIRmiaCameraLayout = screenProjectService.CreateCameraLayout(autoScreenProject);

            screenProjectService.CameraStartLive(autoScreenProject, pIRmiaWhiteBalanceChker);
            _autoAdjustNative.RmiaColorAdjusterParam_SetCameraLayout(_autoAdjustHandle, pIRmiaColorAdjusterParam, pIRmiaCameraLayout);


            _autoAdjustNative.RmiaColorAdjusterParam_SetCASettingParam(_autoAdjustHandle, pIRmiaColorAdjusterParam, ref setting);

            // Started through a call named StartColorMatch, with the parameter object and no
            // callback.
            _autoAdjustNative.WhiteBalanceChecker_StartColorMatch(_autoAdjustHandle, pIRmiaWhiteBalanceChker, pIRmiaColorAdjusterParam);

            // This wait ends only when the checker reports status 2. There is no timeout and no
            // StopFlg check.
            while (true)
            {
                uint status = _autoAdjustNative.WhiteBalanceChecker_GetStatus(_autoAdjustHandle, pIRmiaWhiteBalanceChker);
                if (status == 2)
                {
                    break;
                }
                System.Threading.Thread.Sleep(100);
            }

            _autoAdjustNative.WhiteBalanceChecker_StopColorMatch(_autoAdjustHandle, pIRmiaWhiteBalanceChker);


            // Read after Stop. With zero results the returned list is empty.
            int resultnum = _autoAdjustNative.WhiteBalanceChecker_GetResultNum(_autoAdjustHandle, pIRmiaWhiteBalanceChker);
            for (int i = 0; i < resultnum; i++)
            {
                IIAColorMatchingResult colorMatchingResult = new IIAColorMatchingResult();

                IntPtr ptr = _autoAdjustNative.WhiteBalanceChecker_GetResult(_autoAdjustHandle, pIRmiaWhiteBalanceChker, i);

                colorMatchingResult.WhiteBalanceData.IRmiaGeoColorInfo = ptr;

                RmiaGeoPictureTag picTag = new RmiaGeoPictureTag();
                // A picture tag is read from each result, as in ExecuteWhiteBalanceDevice.
                _pjDeviceNative.RmiaGeoColorInfo_GetPicture(_pjDeviceHandle, ptr, ref picTag);
                colorMatchingResult.WhiteBalanceData.PictureTag = picTag;

                int index = 0;
                StringBuilder name = new StringBuilder();
                _pjDeviceNative.RmiaGeoColorInfo_GetNameInfo(_pjDeviceHandle, ptr, ref index, name);

                // Same split as the other result loops. stack_num and hor_num come from the layout
                // read at the top of the method.
                int stack_index = index % stack_num;
                int temp_index = index / stack_num;
                int hor_index = temp_index % hor_num;
                int verInex = temp_index / hor_num;

                IIAPjObject pjObject = autoScreenProject.ProjectorLayout.GetProjector(verInex, hor_index, stack_index);
                colorMatchingResult.PjObject = pjObject;

                colorMatchingResultList.Add(colorMatchingResult);
            }

            // The camera stops after all results have been read. The checker is released last.
            screenProjectService.CameraStopLive(autoScreenProject, pIRmiaWhiteBalanceChker);

            _autoAdjustNative.ReleaseRmiaProjectorLayout(_autoAdjustHandle, pIRmiaProjectorLayout);
            _autoAdjustNative.ReleaseRmiaCameraLayout(_autoAdjustHandle, pIRmiaCameraLayout);
            _autoAdjustNative.ReleaseRmiaColorAdjusterParam(_autoAdjustHandle, pIRmiaColorAdjusterParam);
            _autoAdjustNative.ReleaseWhiteBalanceChecker(_autoAdjustHandle, pIRmiaWhiteBalanceChker);
            return colorMatchingResultList;
        }

        /// <summary>
        /// This shuts down all three native libraries. Any later call on this instance fails on a
        /// null reference.
        /// </summary>
        public void Dispose()
        {
            // The libraries shut down in the order they were loaded. Each wrapper is set to null
            // after its FinishLibrary, while the handle fields keep their values.
            this._autoAdjustNative.FinishLibrary(this._autoAdjustHandle);
            this._autoAdjustNative = null;

            this._pjDeviceNative.FinishLibrary(this._pjDeviceHandle);
            this._pjDeviceNative = null;
            this._imageProviderNative.FinishLibrary(this._imageProviderHandle);
            this._imageProviderNative = null;
        }
    }
}
