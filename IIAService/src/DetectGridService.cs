/*
 * Runs grid detection for a screen project through AutoGeoBlendService, either on devices or
 * virtually, after making sure the working folder exists. Device runs build a new service per call
 * and park it in _curAutoGeoBlendService only while the call lasts, so CancelDetectGrid can reach
 * a run in progress. Virtual runs reuse one lazily created service held in autoGeoBldService.
 * Device methods swallow exceptions, return null on failure and report an IIAAutoAdjustException
 * code through the ref parameter, while the virtual method lets exceptions propagate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GarvoLio;
using GarvoLio.Data;

namespace LorviZa.Service
{
    public class DetectGridService
    {
        private IIAAutoAdjustNative _autoAdjustNative;
        /// <summary>
        /// Handle returned by the native library's InitLibrary in the constructor and kept for the
        /// lifetime of this object.
        /// </summary>
        private IntPtr _autoAdjustHandle;
        /// <summary>
        /// Non-null only during a device detection call; the finally blocks reset it, so a cancel
        /// arriving after a run has ended has nothing to forward to.
        /// </summary>
        private AutoGeoBlendService _curAutoGeoBlendService = null;
        /// <summary>
        /// Created on the first virtual run and reused by later ones; once set it is never cleared,
        /// so CancelDetectGrid keeps calling CancelDetectGridVirtual on it.
        /// </summary>
        private AutoGeoBlendService autoGeoBldService = null;
        private IntPtr _dgOnlyImages = IntPtr.Zero;

        public DetectGridService()
        {
            _autoAdjustNative = new IIAAutoAdjustNative();
            _autoAdjustHandle = _autoAdjustNative.InitLibrary();
        }

        public void Initialize()
        {
            
        }

        /// <summary>
        /// Detects on devices with no projector, camera-position or callback filters. errorcode is
        /// written only when an IIAAutoAdjustException carries at least one code; any other
        /// exception leaves it untouched and still yields null.
        /// </summary>
        public List<IIADetectGridPoint> DetectGrid(IIAAutoScreenProject iiaAutoScreenProject, string workFolder, ref int errorcode, int detectGridMode = 0)
        {
            AutoGeoBlendService agbService = new AutoGeoBlendService();
            List<IIADetectGridPoint> detectGridPointList = null;
            try
            {
                _curAutoGeoBlendService = agbService;
                RmiaDetectGridSettingInfo detectGridSettingInfo = new RmiaDetectGridSettingInfo();
                detectGridSettingInfo.szFolderPath = workFolder;
                if (!Directory.Exists(detectGridSettingInfo.szFolderPath))
                {
                    DirectoryInfo dInfo = new DirectoryInfo(detectGridSettingInfo.szFolderPath);                    
                    dInfo.Create();
                }
                detectGridPointList = agbService.ExecuteDetectGridDevice(detectGridSettingInfo, iiaAutoScreenProject, detectGridMode, null, null, null);
            }
            catch (Exception ex)
            {
                if (ex is IIAAutoAdjustException)
                {
                    IIAAutoAdjustException iiaEx = ex as IIAAutoAdjustException;
                    if (iiaEx.ErrorCodeList.Count > 0)
                    {
                        // Keeps only the low 16 bits of the first code, e.g. 0x00020005 becomes 5.
                        errorcode = (int)iiaEx.ErrorCodeList[0] & 0xFFFF;
                    }
                }
            }
            finally
            {
                _curAutoGeoBlendService = null;
            }

            return detectGridPointList;
        }

        /// <summary>
        /// Like DetectGrid, but also forwards the gray code mode, the projector and camera filters
        /// and a progress callback, and picks a single camera unless IsAll is set.
        /// </summary>
        public List<IIADetectGridPoint> PJDetectGrid(IIAAutoScreenProject iiaAutoScreenProject, string workFolder, ref int errorcode, int detectGridMode = 0, int grayCodeMode = 1, 
            List<string> pjObjIdList=null, List<string> cameraIdPositionList = null, BlackLevelInfo blackLevelInfo=null, OnRefreshLoadImageCallback callback=null, bool IsAll=false)
        {
            AutoGeoBlendService agbService = new AutoGeoBlendService();
            List<IIADetectGridPoint> detectGridPointList = null;
            try
            {
                _curAutoGeoBlendService = agbService;
                RmiaDetectGridSettingInfo detectGridSettingInfo = new RmiaDetectGridSettingInfo();
                detectGridSettingInfo.szFolderPath = workFolder;
                detectGridSettingInfo.graycodes = grayCodeMode;
                if (!Directory.Exists(detectGridSettingInfo.szFolderPath))
                {
                    DirectoryInfo dInfo = new DirectoryInfo(detectGridSettingInfo.szFolderPath);
                    dInfo.Create();
                }
                // blackLevelInfo is used only to choose the output prefix; none of its contents
                // are read here.
                if (blackLevelInfo != null)
                {
                    detectGridSettingInfo.szOutputPrefix = "_warped";
                }
                else
                {
                    detectGridSettingInfo.szOutputPrefix = null;
                }
                if (IsAll)
                {
                    detectGridSettingInfo.cameraId = 0;
                }
                else
                {
                    // When IsAll is false, cameraIdPositionList must hold a first entry of two
                    // integers joined by '-'; a null list or a bad entry throws, is caught below
                    // and returns null without setting errorcode.
                    var data = cameraIdPositionList[0].Split('-');
                    // First number minus one times the horizontal camera count, plus the second
                    // number; with HorNum 4, "2-3" gives 4*(2-1)+3 = 7.
                    detectGridSettingInfo.cameraId = iiaAutoScreenProject.CameraLayout.HorNum * (Convert.ToInt32(data[0])-1)+ Convert.ToInt32(data[1]);
                }
                
                detectGridPointList = agbService.ExecuteDetectGridDevice(detectGridSettingInfo, iiaAutoScreenProject, detectGridMode, pjObjIdList, cameraIdPositionList, callback);
            }
            catch (Exception ex)
            {
                if (ex is IIAAutoAdjustException)
                {
                    IIAAutoAdjustException iiaEx = ex as IIAAutoAdjustException;
                    if (iiaEx.ErrorCodeList.Count > 0)
                    {
                        errorcode = (int)iiaEx.ErrorCodeList[0] & 0xFFFF;
                    }
                }
            }
            finally
            {
                _curAutoGeoBlendService = null;
            }

            return detectGridPointList;
        }

        /// <summary>
        /// Forwards a cancel to whichever service is present, a running device detection and the
        /// virtual service, or both.
        /// </summary>
        public void CancelDetectGrid()
        {
            if (_curAutoGeoBlendService != null)
            {
                _curAutoGeoBlendService.CancelDetectGridDevice();
            }
            if (autoGeoBldService != null)
            {
                autoGeoBldService.CancelDetectGridVirtual();
            }
        }

        public List<IIADetectGridPoint> DetectGridVirtual(IIAAutoScreenProject iiaAutoScreenProject, string path="" , int detectGridMode = 0, List<string> pjObjIdList = null, List<string> cameraIdPositionList = null, OnRefreshLoadImageCallbackSim  callback=null,int SleepTime =500, int graycodemode=0)
        {
            if (autoGeoBldService == null)
            {
                autoGeoBldService = new AutoGeoBlendService();
            }

            RmiaDetectGridSettingInfo detectGridSettingInfo = new RmiaDetectGridSettingInfo();
            // An empty path falls back to a "workspace" folder under the process's current
            // directory.
            if (path == "") {
                string curDirectory = System.Environment.CurrentDirectory;
                detectGridSettingInfo.szFolderPath = curDirectory + "\\workspace";
            }
            else
            {
                detectGridSettingInfo.szFolderPath = path;
            }
            detectGridSettingInfo.graycodes = graycodemode;
            if (!Directory.Exists(detectGridSettingInfo.szFolderPath))
            {
                DirectoryInfo dInfo = new DirectoryInfo(detectGridSettingInfo.szFolderPath);
                dInfo.Create();
            }
            
            // No try/catch here, so failures reach the caller instead of being mapped to an error
            // code.
            return autoGeoBldService.ExecuteDetectGridVirtual(detectGridSettingInfo, iiaAutoScreenProject, detectGridMode, 
                pjObjIdList, cameraIdPositionList, callback,SleepTime) ;
        }
    }
}
