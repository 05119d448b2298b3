/*
 * Controls one Fmp object's outputs by forwarding calls to a physical-device service and a
 * virtual-device service. Each service holds a handle that SetupDevice, SetupVirtualDevice or
 * Reconnect creates and Release frees. Many per-output methods first reject a negative index or an
 * output whose cached status is not CONNECTED. They then call the physical service if its handle
 * exists and the virtual one if its handle exists, so both kinds of device may receive the same
 * command. The cached statuses sit in a four-slot array that UpdateConnectStatus refreshes from
 * the physical device, and it waits while LockForResetProcess has flagged that output. DR server
 * commands tag each request with a fresh GUID and can register a callback under it, while
 * DiffFromFmpMs and DelayMs hold the offset and delay that GetDelayCommandTimeMs turns into a
 * scheduled time.
 */
using IIAController.Controller;
using LorviZa.Model;
using LorviZa.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace LorviZa.Controller
{
    public class FmpController : BaseController
    {
        /// <summary>
        /// Service for the physical device. ConvertBlendPngFile and the color-matching PNG calls
        /// also use it without passing a device handle, and Release disposes it.
        /// </summary>
        private FmpDeviceControlService _fmpService = new FmpDeviceControlService();
        /// <summary>
        /// Service for the virtual device, whose outputs are reached through
        /// iiaFmpVirtual.IFmpVirtualOutputList by the same output index.
        /// </summary>
        private FmpVirtualControlService _fmpVirtualService = new FmpVirtualControlService();

        /// <summary>
        /// Fills all four status slots and clears all four reset locks, so the ConnectStatus guards
        /// below never read a null slot; four matches the sizes of the arrays declared with the
        /// fields.
        /// </summary>
        public FmpController()
        {
            for (int i = 0; i < 4; i++)
            {
                _outputStatusList[i] = new IIAConnectionStatus();
                _outputLockForResetList[i] = false;
            }
        }

        // 現在時刻をUTCの1970年1月1日からの経過時間に変換する
        public static long GetCurrentTimeMs()
        {
            // Ticks count 100 ns units, so dividing by 10 gives microseconds since UtcTime1970;
            // for example, 2.5 seconds after it is 25,000,000 ticks, which becomes 2,500,000.
            return (DateTime.UtcNow - UtcTime1970).Ticks / 10L;
        }
        // 遅延時間計算
        public (long, long) GetDelayCommandTimeMs()
        {
            long preTime = 0;
            // Adds the offset stored by CalculateDelayTimer to the local clock, so the result is
            // expressed on the device's clock.
            long realCurrentTime = GetCurrentTimeMs() + DiffFromFmpMs;
            // Adds a fixed 3,000,000 to DelayMs, in the same unit as GetCurrentTimeMs. With
            // DelayMs = 200,000 the margin is 3,200,000 and the method returns (now +
            // DiffFromFmpMs + 3,200,000, 3,200,000); after ResetDelayTimer it returns (now +
            // 3,000,000, 3,000,000).
            preTime = DelayMs + 3000000;
            return (realCurrentTime + preTime, preTime);
        }
        public void SetupDevice(short shIpAddressNum, VisualDeviceInfo[] pFmpAddressList, string pszNtcUserID, string pszNtcPassword, string pszPjlPassword)
        {
            // Stores whatever handle the physical service builds from the addresses and
            // credentials; the handle then gates every physical-device call in this class.
            iiaFmpDevice = _fmpService.SetupFmpDevice(shIpAddressNum, pFmpAddressList, pszNtcUserID, pszNtcPassword, pszPjlPassword);
        }

        public void SetupVirtualDevice(short shIpAddressNum, VisualDeviceInfo[] pFmpAddressList, string pszNtcUserID, string pszNtcPassword, string pszPjlPassword)
        {
            iiaFmpVirtual = _fmpVirtualService.SetupFmpVirtual(shIpAddressNum, pFmpAddressList, pszNtcUserID, pszNtcPassword, pszPjlPassword);
        }

        // 再接続
        public bool Reconnect()
        {
            var ret = false;
            bool isVirtual = false;
            // Rebuilds the connection from master data. The method returns false only when
            // Objectid does not resolve to an FmpObject; otherwise it returns true whatever the
            // setup call produced.
            var fmp = MasterDataManager.Default.GetObject(Objectid) as FmpObject;
            if (fmp != null)
            {
                // Releases both existing handles. The virtual check runs last, so if both handles
                // exist only a virtual handle is recreated. If neither exists, isVirtual stays
                // false and a physical handle is set up.
                if (iiaFmpDevice != null)
                {
                    _fmpService.ReleaseFmpDevice(iiaFmpDevice);
                    iiaFmpDevice = null;
                    isVirtual = false;
                }
                if (iiaFmpVirtual != null)
                {
                    _fmpVirtualService.ReleaseFmpVirtual(iiaFmpVirtual);
                    iiaFmpVirtual = null;
                    isVirtual = true;
                }
                // The array always has four entries and its length (4) is passed to setup whatever
                // the number of outputs; with fewer outputs the remaining entries keep their
                // default values.
                VisualDeviceInfo[] pFmpAddressList = new VisualDeviceInfo[4];
                int i = 0;
                string pszNtcUserID = "";
                string pszNtcPassword = "";
                string pszPjlPassword = "";
                foreach (var id in fmp.FmpOutputs)
                {
                    var fmpOutput = MasterDataManager.Default.GetObject(id) as FmpOutput;
                    pFmpAddressList[i].szIpAddress = fmpOutput.FmpInfo.IpAddress;
                    pFmpAddressList[i].portNo = (uint)fmpOutput.FmpInfo.Port;
                    pFmpAddressList[i].szModelName = fmpOutput.FmpInfo.ModelName;
                    // Credentials come from the first output only, and its Password is used both
                    // as the NTC password and as the PJL password.
                    if (i == 0)
                    {
                        pszNtcUserID = fmpOutput.FmpInfo.UserId;
                        pszNtcPassword = fmpOutput.FmpInfo.Password;
                        pszPjlPassword = fmpOutput.FmpInfo.Password;
                    }
                    ++i;
                }
                if (!isVirtual)
                {
                    iiaFmpDevice = _fmpService.SetupFmpDevice((short)pFmpAddressList.Length, pFmpAddressList, pszNtcUserID, pszNtcPassword, pszPjlPassword);
                }
                else
                {
                    iiaFmpVirtual = _fmpVirtualService.SetupFmpVirtual((short)pFmpAddressList.Length, pFmpAddressList, pszNtcUserID, pszNtcPassword, pszPjlPassword);
                }
                ret = true;
            }
            return ret;
        }

        public IIAFmpDevice GetIIAFmpDevice()
        {
            return iiaFmpDevice;
        }

        public IIAFmpVirtual GetIIAFmpVirtual()
        {
            return iiaFmpVirtual;
        }

        public void ColorMatching_SetPngData(string szOutFilePath, byte[] bytes, uint dataSize)
        {
            // The handle only decides whether the call runs; the PNG data itself goes through the
            // service without it. When no physical handle exists, nothing is sent and resSize in
            // the Get variant keeps the caller's value.
            if (iiaFmpDevice != null)
            {
                _fmpService.ColorMatching_SetPngData(szOutFilePath, bytes, dataSize);
            }
        }

        public void ColorMatching_GetPngData(string szOutFilePath, byte[] bytes, uint dataSize, ref uint resSize)
        {
            if (iiaFmpDevice != null)
            {
                _fmpService.ColorMatching_GetPngData(szOutFilePath, bytes, dataSize, ref resSize);
            }
        }

        public void UploadData(int OutputIdx, IIAFmpCgiContent iiaFmpCgiContent)
        {
            // A disconnected output makes this return silently; otherwise the same content goes to
            // each kind of device that has a handle.
            if (_outputStatusList[OutputIdx].ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            if (iiaFmpDevice != null)
            {
                _fmpService.Upload(iiaFmpDevice.IFmpOutputList[OutputIdx], iiaFmpCgiContent);
            }
            if (iiaFmpVirtual != null)
            {
                _fmpVirtualService.Upload(iiaFmpVirtual.IFmpVirtualOutputList[OutputIdx], iiaFmpCgiContent);
            }
        }

        public IIAFmpCgiContent DownloadData(int OutputIdx, int dataType)
        {
            // Returns null for a negative index or a disconnected output. Only the physical device
            // is read, so with just a virtual handle the result is an empty, newly constructed
            // content object.
            if (OutputIdx < 0)
            {
                return null;
            }
            if (_outputStatusList[OutputIdx].ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return null;
            }
            IIAFmpCgiContent iiaFmpCgiContent = new IIAFmpCgiContent();
            if (iiaFmpDevice != null)
            {
                iiaFmpCgiContent = _fmpService.Download(iiaFmpDevice.IFmpOutputList[OutputIdx], dataType);
            }
            return iiaFmpCgiContent;
        }

        public void SendCmsData(string szCmsFolder, string szWorkFolder, ref ResResult result)
        {
            // When no physical handle exists, result keeps whatever the caller passed in.
            if (iiaFmpDevice != null)
            {
                _fmpService.SendCmsData(iiaFmpDevice, szCmsFolder, szWorkFolder, ref result);
            }
        }

        public void SendPlaylist(string szCmsFolder, string szWorkFolder, ref ResResult result)
        {
            if (iiaFmpDevice != null)
            {
                _fmpService.SendPlaylist(iiaFmpDevice, szCmsFolder, szWorkFolder, ref result);
            }
        }

        public void Cms_SetEndSendFlag(int endFlag)
        {
            if (iiaFmpDevice != null)
            {
                _fmpService.SetEndSendFlag(iiaFmpDevice, endFlag);
            }
        }

        public void GetCmsUserData(out string userdata)
        {
            if (iiaFmpDevice != null)
            {
                // The out parameter must be assigned on every path, hence the empty-string
                // fallback when there is no physical device.
                _fmpService.GetCmsUserData(iiaFmpDevice, out userdata);
            }
            else
            {
                userdata = string.Empty;
            }
        }

        public void SetTestPattern(string patternName, int outputIndex, bool isSync = false)
        {
			if (outputIndex < 0)
			{
				return;
			}
			if (_outputStatusList[outputIndex].ConnectStatus != IIAConnectionStatus.CONNECTED)
			{
				return;
			}
			if (iiaFmpDevice != null)
            {
                // The pattern list is fetched once and cached in _testPattern; it is fetched again
                // only while the cache is null or empty.
                if(_testPattern == null || _testPattern.Count <= 0)
                {
                    _testPattern = _fmpService.GetTestPatternList(iiaFmpDevice);
                }

                // The "ColorPattern" check sits inside the loop, so it fires on the first pass
                // when the list is non-empty; an empty list sends nothing. Other names must match
                // valueName exactly, the first match wins, and an unknown name sends nothing.
                for (int i = 0; i < _testPattern.Count; i++)
                {
                    if(patternName == "ColorPattern")
                    {
                        _fmpService.SetDGColorPattern(iiaFmpDevice.IFmpOutputList[outputIndex]);
                        break;
                    }
                    else if (patternName == _testPattern[i].valueName)
                    {
                        _fmpService.SetTestPattern(iiaFmpDevice.IFmpOutputList[outputIndex], _testPattern[i]);
                        break;
                    }
                }
            }
            if (iiaFmpVirtual != null)
            {
                IIAPjCmdValueSet iIAPjCmdValueSet = new IIAPjCmdValueSet();
                iIAPjCmdValueSet.valueName = patternName;
                // The virtual device receives the name directly, with "OFF" translated to "Black";
                // the 0 and isSync are forwarded unchanged.
                if(patternName == "OFF")
                {
                    iIAPjCmdValueSet.valueName = "Black";
                }
                _fmpVirtualService.SetTestPattern(iiaFmpVirtual.IFmpVirtualOutputList[outputIndex], iIAPjCmdValueSet, 0, isSync);
            }
        }

        public void UpdateResolution(int outputIndex, int width, int Height)
        {
            // Only the virtual output's stored width and height change. There are no index or
            // status guards, so the call needs a virtual handle.
            IIAFmpVirtualOutput output = iiaFmpVirtual.IFmpVirtualOutputList[outputIndex];
            output.Width = width;
            output.Height = Height;
        }

        public string GetTestPattern( int outputIndex)
        {
            if (outputIndex < 0)
            {
                return string.Empty;
            }
            if (_outputStatusList[outputIndex].ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return string.Empty;
            }
            // Returns an empty string when only a virtual handle exists, since the current pattern
            // is read only from the physical device.
            var m_selectPattern = "";
            if (iiaFmpDevice != null)
            {
                m_selectPattern = _fmpService.GetTestPattern(iiaFmpDevice.IFmpOutputList[outputIndex]).valueName;
            }
            return m_selectPattern;
        }

        public void SetCustomTestPattern(string patternName, int outputIndex, uint patternType)
        {
            if (outputIndex < 0)
            {
                return;
            }
            if (_outputStatusList[outputIndex].ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            if (iiaFmpDevice != null)
            {
                // The physical device selects user content by patternType, while the virtual
                // device gets the pattern by name through SetTestPattern. That call repeats the
                // guards and, if a physical handle is also set, also looks patternName up in the
                // physical pattern list.
                _fmpService.SetUserContent(iiaFmpDevice.IFmpOutputList[outputIndex], patternType);
            }

            if (iiaFmpVirtual != null)
            {
                SetTestPattern(patternName, outputIndex, false);
            }
        }

        public void ShowName(int outputIndex)
        {
            if (outputIndex < 0)
            {
                return;
            }
            if (_outputStatusList[outputIndex].ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            if( iiaFmpDevice != null)
            {
                // The projector number shown is one-based: output 0 displays 1, output 3 displays
                // 4.
                _fmpService.SetIntValueCommand(iiaFmpDevice.IFmpOutputList[outputIndex], VisualProtocolTypes.VisProtocol_MIS,
                                                                                            "DISPLAY PROJECTOR NO", "DISPLAY PROJECTOR NO", outputIndex + 1);
            }
            if( iiaFmpVirtual != null)
            {
                // Resolves the projector assigned to this output through master data; nothing is
                // sent when no ProjectorObject is found.
                var fmp = MasterDataManager.Default.GetObject(Objectid) as FmpObject;
                var fmpOutput = MasterDataManager.Default.GetObject(fmp.FmpOutputs[outputIndex]) as FmpOutput;
                var pj = MasterDataManager.Default.GetObject(fmpOutput.FmpOutputProjectorId) as ProjectorObject;
                if(pj != null)
                {
                    // Packs the projector's appearance color as 0xRRGGBB, with & 0xff keeping each
                    // channel to 8 bits. For example, r=255, g=128, b=0 gives 0xFF8000, which is
                    // 16,744,448.
                    long color = 0;
                    color += pj.AppearanceObject.color.r & 0xff;
                    color <<= 8;
                    color += pj.AppearanceObject.color.g & 0xff;
                    color <<= 8;
                    color += pj.AppearanceObject.color.b & 0xff;
                    _fmpVirtualService.ShowName(iiaFmpVirtual.IFmpVirtualOutputList[outputIndex], 1, fmpOutput.FmpInfo.DeviceName, (int)color);
                }
            }    
        }

        public void SetGeometoryMode(int OutputIdx, IIAPjCmdValueSet valueSet)
        {
            if (OutputIdx < 0)
            {
                return;
            }
            if (_outputStatusList[OutputIdx].ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            if ( iiaFmpDevice != null)
            {
                _fmpService.SetGeometoryMode(iiaFmpDevice.IFmpOutputList[OutputIdx], valueSet);
            }
            if (iiaFmpVirtual != null)
            {
                // The virtual device receives only valueIdx from the value set, not the whole set.
                _fmpVirtualService.SetGeometryMode(iiaFmpVirtual.IFmpVirtualOutputList[OutputIdx], valueSet.valueIdx);
            }
        }

        public IIAPjCmdValueSet? GetGeometoryMode(int OutputIdx)
        {
            if (OutputIdx < 0)
            {
                return null;
            }
            if (_outputStatusList[OutputIdx].ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return null;
            }
            // With only a virtual handle, this default-constructed value set is returned rather
            // than null.
            IIAPjCmdValueSet iiaPjCmdValueSet = new IIAPjCmdValueSet();
            if ( iiaFmpDevice != null)
            {
                iiaPjCmdValueSet = _fmpService.GetGeometoryMode(iiaFmpDevice.IFmpOutputList[OutputIdx]);
            }
            return iiaPjCmdValueSet;
        }

        public int SetBlendMode(int OutputIdx, int mode)
        {
            // SetBlendMode, SetMaskingMode, ImportObjFile and the Import*PngFile methods act only
            // on the virtual device. They return 0 when no virtual handle exists and skip the
            // index and status guards.
            int ret = 0;
            if (iiaFmpVirtual != null)
            {
                ret = _fmpVirtualService.SetBlendMode(iiaFmpVirtual.IFmpVirtualOutputList[OutputIdx], mode);
            }
            return ret;
        }
        public int SetMaskingMode(int OutputIdx, int mode)
        {
            int ret = 0;
            if (iiaFmpVirtual != null)
            {
                ret = _fmpVirtualService.SetMaskingMode(iiaFmpVirtual.IFmpVirtualOutputList[OutputIdx], mode);
            }
            return ret;
        }
        public int ImportObjFile(int OutputIdx, string filePath)
        {
            int ret = 0;
            if (iiaFmpVirtual != null)
            {
                ret = _fmpVirtualService.ImportObjFile(iiaFmpVirtual.IFmpVirtualOutputList[OutputIdx], filePath);
            }
            return ret;
        }

        public int ConvertBlendPngFile(string fmpOutputId, string pngfilePath)
        {
            int ret = 0;
            if (_fmpService != null)
            {
                // The folder returned by GetFmpspaceById is joined by plain concatenation, so it
                // must end with a path separator for the file name to land inside it.
                var objFilePath = ProjectManager.GetInstance().GetFmpspaceById(fmpOutputId) + @"manual_Geo.obj";
                // Returns 0 unless both the geometry file and the PNG exist.
                if( System.IO.File.Exists(objFilePath) && System.IO.File.Exists(pngfilePath) )
                {
                    // Short pauses bracket the two service calls. ret keeps only the
                    // SetBlendPngFile result, because it overwrites the value ImportObjFile
                    // returned; no device handle is involved.
                    System.Threading.Thread.Sleep(10);
                    ret = _fmpService.ImportObjFile(objFilePath);
                    System.Threading.Thread.Sleep(50);
                    ret = _fmpService.SetBlendPngFile(pngfilePath);
                    System.Threading.Thread.Sleep(300);
                }
            }
            return ret;
        }

        public int ImportBlendPngFile(int OutputIdx, string filePath)
        {
            int ret = 0;
            if (iiaFmpVirtual != null)
            {
                ret = _fmpVirtualService.ImportBlendPngFile(iiaFmpVirtual.IFmpVirtualOutputList[OutputIdx], filePath);
            }
            return ret;
        }
        public int ImportMaskPngFile(int OutputIdx, string filePath)
        {
            int ret = 0;
            if (iiaFmpVirtual != null)
            {
                ret = _fmpVirtualService.ImportMaskPngFile(iiaFmpVirtual.IFmpVirtualOutputList[OutputIdx], filePath);
            }
            return ret;
        }

        public void SetDispGridAll(int OutputIdx, IIAPjCmdValueSet valueSet, int hor, int ver, int color)
        {
            if (OutputIdx < 0)
            {
                return;
            }
            if (_outputStatusList[OutputIdx].ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            if (iiaFmpDevice != null)
            {
                _fmpService.SetDispGridAll(iiaFmpDevice.IFmpOutputList[OutputIdx], valueSet, hor, ver, color);
            }
        }

        public void SetDispCursorAll(int OutputIdx, IIAPjCmdValueSet valueSet, int positionX, int positionY, int kind)
        {
            if (OutputIdx < 0)
            {
                return;
            }
            if (_outputStatusList[OutputIdx].ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            if (iiaFmpDevice != null)
            {
                _fmpService.SetDispCursorAll(iiaFmpDevice.IFmpOutputList[OutputIdx], valueSet, positionX, positionY, kind);
            }
        }

        public void SetGeoGridPoint(int OutputIdx, int horCount, int verCount, byte[] pointInfo)
        {
            if (OutputIdx < 0)
            {
                return;
            }
            if (_outputStatusList[OutputIdx].ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            // Same guards as the neighbouring methods, written as early returns; the grid point
            // bytes go only to the physical output.
            if (iiaFmpDevice == null)
            {
                return;
            }
            _fmpService.SetGeoGridPoint(iiaFmpDevice.IFmpOutputList[OutputIdx], horCount, verCount, pointInfo);
        }

        public void SetDispCursorCameraLink(int OutputIdx, IIAPjCmdValueSet valueSet, IIACameraLinkCursor[] cursor, uint num)
        {
            if (OutputIdx < 0)
            {
                return;
            }
            if (_outputStatusList[OutputIdx].ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            if (iiaFmpDevice != null)
            {
                _fmpService.SetDispCursorCameraLink(iiaFmpDevice.IFmpOutputList[OutputIdx], valueSet, cursor, num);
            }
            if (iiaFmpVirtual != null)
            {
                _fmpVirtualService.SetDispCursorCameraLink(iiaFmpVirtual.IFmpVirtualOutputList[OutputIdx], valueSet, cursor, num);
            }
        }

        public void SetPanelOuterFrameCameraLink(int OutputIdx, IIAPjCmdValueSet valueSet)
        {
            if (OutputIdx < 0)
            {
                return;
            }
            if (_outputStatusList[OutputIdx].ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            if (iiaFmpDevice != null)
            {
                _fmpService.SetPanelOuterFrameCameraLink(iiaFmpDevice.IFmpOutputList[OutputIdx], valueSet);
            }
            if (iiaFmpVirtual != null)
            {
                // 0x80 << 16 plus 0xFF00 is 0x80FF00 (8,453,888), a fixed value passed only to the
                // virtual device; the physical call takes no color.
                uint color = (0x80 << 16) + 0xFF00;
                _fmpVirtualService.SetPanelOuterFrameCameraLink(iiaFmpVirtual.IFmpVirtualOutputList[OutputIdx], valueSet, color);
            }
        }

        public IIAPjCmdValueSet? GetColorMatchingMode(int outputIdx)
        {
            // The color-matching pair wraps the MIS custom command "COLOR MATCHING". The setter
            // puts mode in valueIdx and leaves the rest of the value set at its defaults.
            return GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING", outputIdx);
        }
       public void SetColorMatchingMode(int outputIdx, int mode)
        {
            IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();
            valueSet.valueIdx = mode;
            SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING", outputIdx, valueSet);
        }
        
        public IIAPjCmdValueSet? GetCustomCommand(VisualProtocolTypes visualProtocolTypes, string functionName, string commandName, int OutputIdx)
        {
            if (OutputIdx < 0)
            {
                return null;
            }
            if (_outputStatusList[OutputIdx].ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return null;
            }
            IIAPjCmdValueSet iIAPjCmdValueSet = new IIAPjCmdValueSet();
            if (iiaFmpDevice != null)
            {
                // Reads only from the physical device; with just a virtual handle, the default
                // value set is returned.
                iIAPjCmdValueSet = _fmpService.GetCustomCommand(visualProtocolTypes, functionName, commandName, iiaFmpDevice.IFmpOutputList[OutputIdx]);
            }
            return iIAPjCmdValueSet;
        }

        public void SetCustomCommand(VisualProtocolTypes visualProtocolTypes, string functionName, string commandName, int OutputIdx, IIAPjCmdValueSet valueSet)
        {
            if (OutputIdx < 0)
            {
                return;
            }
            if (_outputStatusList[OutputIdx].ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            if (iiaFmpDevice != null)
            {
                _fmpService.SetCustomCommand(iiaFmpDevice.IFmpOutputList[OutputIdx], visualProtocolTypes, functionName, commandName, valueSet);
            }
        }

        public void SetCalibMode(int OutputIdx, bool enable)
        {
            if (OutputIdx < 0)
            {
                return;
            }
            if (_outputStatusList[OutputIdx].ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            if (iiaFmpDevice != null)
            {
                _fmpService.SetCalibMode(iiaFmpDevice.IFmpOutputList[OutputIdx], enable);
            }
        }
        public void SetEBIndividualMarker(int outputIdx, IIAFmpIndividualMarker iiaIndiidualMarker)
        {
            if (outputIdx < 0)
            {
                return;
            }
            if (_outputStatusList[outputIdx].ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            if (iiaFmpDevice != null)
            {
                _fmpService.SetEBIndividualMarker(iiaFmpDevice.IFmpOutputList[outputIdx], iiaIndiidualMarker);
            }
        }
        public void SetEBVssLineMarker(int outputIdx, IIAFmpVssLineMarker iiaVssLineMarker)
        {
            if (outputIdx < 0)
            {
                return;
            }
            if (_outputStatusList[outputIdx].ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            if (iiaFmpDevice != null)
            {
                _fmpService.SetEBVssLineMarker(iiaFmpDevice.IFmpOutputList[outputIdx], iiaVssLineMarker);
            }
        }
        public void SetMarker(int OutputIdx, bool enable)
        {
            if (OutputIdx < 0)
            {
                return;
            }
            if (_outputStatusList[OutputIdx].ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            // Only disabling does anything: it hides the markers on the physical output, while
            // enable = true returns after the guards with no effect.
            if (!enable)
            {
                if (iiaFmpDevice != null)
                {
                    _fmpService.SetEBHiddenMarker(iiaFmpDevice.IFmpOutputList[OutputIdx]);
                }
            }
        }

        public void SendGeoObjData(int OutputIdx, IntPtr phGridCalcLib, IntPtr phIFmpOutput)
        {
            if (OutputIdx < 0)
            {
                return;
            }
            if (_outputStatusList[OutputIdx].ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            // The native handles are passed straight through with 0 as the third argument; neither
            // device field of this class is used.
            var iiaGridCalcNative = new IIAGridCalcNative();
            iiaGridCalcNative.GridManager_SendGeoObjData(phGridCalcLib, phIFmpOutput, 0);
        }
        
        public void SetDRServerDeviceID(uint rsDeviceID, uint deviceID)
        {
            // The DR server methods check _fmpService but dereference iiaFmpDevice, so they
            // require SetupDevice or Reconnect to have created a physical handle first.
            if (_fmpService != null)
            {
                DeviceIDSet idSet = new DeviceIDSet();
                idSet.rsDeviceID = rsDeviceID;
                idSet.DeviceID = deviceID;

                _fmpService.SetDRServerDeviceID(iiaFmpDevice.IFmpDevice, idSet);

                Log.DRServerLog.LogInfo(string.Format("[SetDRServerDeviceID]    DeviceID:{0}    Address:{1}", idSet.DeviceID, iiaFmpDevice.DeviceInfo.szIpAddress));
            }
        }

        public void GetDRServerDeviceID(ref DeviceIDSet deviceIDSet)
        {
            if (_fmpService != null)
            {
                _fmpService.GetDRServerDeviceID(iiaFmpDevice.IFmpDevice, ref deviceIDSet);
            }
        }

        public void GetSystemTime(long llCurrentTime, out string strTime, ref DRResponse response, string commandID = "")
        {
            if (_fmpService != null)
            {
                // A blank commandID is replaced with a new GUID, so every request carries an id.
                // strTime is taken from response.Parmas after the synchronous call fills it.
                if (commandID == "")
                {
                    commandID = Guid.NewGuid().ToString();
                }
                _fmpService.GetSystemTime(iiaFmpDevice.IFmpDevice, commandID, llCurrentTime, ref response);
                strTime = response.Parmas;

                // An extra GetDRServerDeviceID round trip is made only to include the device id in
                // the log line.
                DeviceIDSet deviceIDSet = new DeviceIDSet();
                this.GetDRServerDeviceID(ref deviceIDSet);
                Log.DRServerLog.LogInfo(string.Format("[GetSystemTime]   ID:{0}   DeviceID:{1}   CurrentTime:{2}   xmlTime:{3}   Address:{4}", commandID, deviceIDSet.DeviceID, llCurrentTime, strTime, iiaFmpDevice.DeviceInfo.szIpAddress));
            }
            else
            {
                strTime = string.Empty;
            }
        }

        /// <summary>
        /// Asks the device for its time; the send time is kept on the FmpObject (currentTimeMs)
        /// so that the callback can measure the offset and the delay against it.
        /// </summary>
        public void GetSystemTime(Action<DRResponse> callback = null)
        {
            if (_fmpService != null)
            {
                string commandID = Guid.NewGuid().ToString();
                if (callback != null)
                {
                    // The callback is registered before the command is sent, so a response that
                    // arrives quickly can still find it by commandID.
                    CmsDataManager.Default.AddDRCallBack(commandID, callback);
                }
                long llCurrentTime = GetCurrentTimeMs();
                var fmp = MasterDataManager.Default.GetObject(Objectid) as FmpObject;
                if (fmp != null)
                {
                    fmp.currentTimeMs = llCurrentTime;
                }
                DRResponse response = new DRResponse();
                // The response filled here is not read afterwards; the result reaches the caller
                // only through the registered callback.
                _fmpService.GetSystemTime(iiaFmpDevice.IFmpDevice, commandID, llCurrentTime, ref response);

                DeviceIDSet deviceIDSet = new DeviceIDSet();
                this.GetDRServerDeviceID(ref deviceIDSet);
                Log.DRServerLog.LogInfo(string.Format("[GetSystemTime]   ID:{0}   DeviceID:{1}   CurrentTime:{2}   Address:{3}", commandID, deviceIDSet.DeviceID, llCurrentTime, iiaFmpDevice.DeviceInfo.szIpAddress));
            }
        }

        // 遅延時間クリア
        public void ResetDelayTimer()
        {
            // After a reset, GetDelayCommandTimeMs uses the local clock plus its fixed margin
            // alone.
            DiffFromFmpMs = 0;
            DelayMs = 0;
        }

        // 遅延時間設定
        public void CalculateDelayTimer(long diffFromFmpMs, long delayMs)
        {
            // Both values are stored as given; GetDelayCommandTimeMs reads them on its next call.
            DiffFromFmpMs = diffFromFmpMs;
            DelayMs = delayMs;
        }

        public void SelectPlayList(string szPlayListId, Action<DRResponse> callback = null)
        {
            if (_fmpService != null)
            {
                // Same sequence as the playlist commands below: a new GUID per call, the optional
                // callback registered under it before the command goes out, then a log line with
                // the device id and address.
                string commandID = Guid.NewGuid().ToString();
                if (callback != null)
                {
                    CmsDataManager.Default.AddDRCallBack(commandID, callback);
                }
                _fmpService.SelectPlayList(iiaFmpDevice.IFmpDevice, commandID, szPlayListId);

                DeviceIDSet deviceIDSet = new DeviceIDSet();
                this.GetDRServerDeviceID(ref deviceIDSet);
                Log.DRServerLog.LogInfo(string.Format("[SelectPlayList]   ID:{0}   DeviceID:{1}   PlayListId:{2}   Address:{3}", commandID, deviceIDSet.DeviceID, szPlayListId, iiaFmpDevice.DeviceInfo.szIpAddress));
            }
        }

        public void PlayPlayList(long dwStartTime, long dwPlayPosition, Action<DRResponse> callback = null)
        {
            if (_fmpService != null)
            {
                string commandID = Guid.NewGuid().ToString();
                if (callback != null)
                {
                    CmsDataManager.Default.AddDRCallBack(commandID, callback);
                }
                // Start time and play position are forwarded unchanged along with the command id.
                _fmpService.PlayPlayList(iiaFmpDevice.IFmpDevice, commandID, dwStartTime, dwPlayPosition);

                DeviceIDSet deviceIDSet = new DeviceIDSet();
                this.GetDRServerDeviceID(ref deviceIDSet);
                Log.DRServerLog.LogInfo(string.Format("[PlayPlayList]   ID:{0}   DeviceID:{1}   StartTime:{2}   PlayPosition:{3}   Address:{4}", commandID, deviceIDSet.DeviceID, dwStartTime, dwPlayPosition, iiaFmpDevice.DeviceInfo.szIpAddress));
            }
        }

        public void StopPlayList(long dwPosition, Action<DRResponse> callback = null)
        {
            if (_fmpService != null)
            {
                string commandID = Guid.NewGuid().ToString();
                if (callback != null)
                {
                    CmsDataManager.Default.AddDRCallBack(commandID, callback);
                }
                // Position is forwarded unchanged; as in the other playlist commands, the outcome
                // arrives only through the callback.
                _fmpService.StopPlayList(iiaFmpDevice.IFmpDevice, commandID, dwPosition);

                DeviceIDSet deviceIDSet = new DeviceIDSet();
                this.GetDRServerDeviceID(ref deviceIDSet);
                Log.DRServerLog.LogInfo(string.Format("[StopPlayList]   ID:{0}   DeviceID:{1}   Position:{2}   Address:{3}", commandID, deviceIDSet.DeviceID, dwPosition, iiaFmpDevice.DeviceInfo.szIpAddress));
            }
        }

        public void PausePlayList(long dwPosition, Action<DRResponse> callback = null)
        {
            if (_fmpService != null)
            {
                string commandID = Guid.NewGuid().ToString();
                if (callback != null)
                {
                    CmsDataManager.Default.AddDRCallBack(commandID, callback);
                }
                _fmpService.PausePlayList(iiaFmpDevice.IFmpDevice, commandID, dwPosition);

                DeviceIDSet deviceIDSet = new DeviceIDSet();
                this.GetDRServerDeviceID(ref deviceIDSet);
                Log.DRServerLog.LogInfo(string.Format("[PausePlayList]   ID:{0}   DeviceID:{1}     Position:{2}     Address:{3}", commandID, deviceIDSet.DeviceID, dwPosition, iiaFmpDevice.DeviceInfo.szIpAddress));
            }
        }

        public void SeekPlayList(long dwStartTime, long dwPlayPosition, Action<DRResponse> callback = null)
        {
            if (_fmpService != null)
            {
                string commandID = Guid.NewGuid().ToString();
                if (callback != null)
                {
                    CmsDataManager.Default.AddDRCallBack(commandID, callback);
                }
                // Seek takes the same start-time and position pair as PlayPlayList.
                _fmpService.SeekPlayList(iiaFmpDevice.IFmpDevice, commandID, dwStartTime, dwPlayPosition);

                DeviceIDSet deviceIDSet = new DeviceIDSet();
                this.GetDRServerDeviceID(ref deviceIDSet);
                Log.DRServerLog.LogInfo(string.Format("[SeekPlayList]   ID:{0}   DeviceID:{1}   StartTime:{2}   PlayPosition:{3}   Address:{4}", commandID, deviceIDSet.DeviceID, dwStartTime, dwPlayPosition, iiaFmpDevice.DeviceInfo.szIpAddress));
            }
        }

        public void LoopPlayList(bool isLoop, Action<DRResponse> callback = null)
        {
            if (_fmpService != null)
            {
                string commandID = Guid.NewGuid().ToString();
                if (callback != null)
                {
                    CmsDataManager.Default.AddDRCallBack(commandID, callback);
                }
                _fmpService.LoopPlayList(iiaFmpDevice.IFmpDevice, commandID, isLoop);

                DeviceIDSet deviceIDSet = new DeviceIDSet();
                this.GetDRServerDeviceID(ref deviceIDSet);
                Log.DRServerLog.LogInfo(string.Format("[LoopPlayList]   ID:{0}   DeviceID:{1}   isLoop:{2}   Address:{3}", commandID, deviceIDSet.DeviceID, isLoop, iiaFmpDevice.DeviceInfo.szIpAddress));
            }
        }

        public ResResult ConnectToDRServer(FmpDRInfo fmpDRInfo, int outputIndex = 0)
        {
            if(_fmpService != null)
            {
                Log.DRServerLog.LogInfo(string.Format("[ConnectToDRServer]   IpAddress:{0}", iiaFmpDevice.DeviceInfo.szIpAddress));
                // Passes 20 × 1000 = 20,000 as the timeout argument. outputIndex defaults to 0 and
                // is not checked against the status guards here.
                ResResult resResult = _fmpService.RequestConnectDRServer(iiaFmpDevice.IFmpOutputList[outputIndex], 20 * 1000, fmpDRInfo);
                Log.DRServerLog.LogInfo(string.Format("[ConnectToDRServerCallBack]   Result:{0}   Result_cd:{1}   ResponseCode:{2}", resResult.Result, resResult.Result_cd, resResult.ResponseCode));
                return resResult;
            }
            else
            {
                // When there is no service, a failure result is returned with Result false,
                // ResponseCode 0 and an empty Result_cd.
                return new ResResult() { Result = false, ResponseCode = 0, Result_cd = string.Empty }; ;
            }
        }

        public void DisconnectToDRServer(Action<DRResponse> callback = null)
        {
            if (_fmpService != null)
            {
                // 断开DR服务器连接
                string commandID = Guid.NewGuid().ToString();
                if (callback != null)
                {
                    CmsDataManager.Default.AddDRCallBack(commandID, callback);
                }
                _fmpService.DisconnectToDRServer(iiaFmpDevice.IFmpDevice, commandID);

                DeviceIDSet deviceIDSet = new DeviceIDSet();
                this.GetDRServerDeviceID(ref deviceIDSet);
                Log.DRServerLog.LogInfo(string.Format("[DisconnectToDRServer]   ID:{0}   DeviceID:{1}   Address:{2}", commandID, deviceIDSet.DeviceID, iiaFmpDevice.DeviceInfo.szIpAddress));
            }
        }

        public ResResult GetCmsInfo(ref FmpCMSDetail fmpCMSDetail, int outputIndex = 0)
        {
            if (_fmpService != null)
            {
                // Runs with no status guard, on output 0 unless told otherwise.
                return _fmpService.GetCmsInfo(iiaFmpDevice.IFmpOutputList[outputIndex], ref fmpCMSDetail);
            }
            else
            {
                return new ResResult() { Result = false, ResponseCode = 0, Result_cd = string.Empty };
            }
        }

        public string GetMasterIp(int outputIndex = 0)
        {
            var result = string.Empty;
            if(iiaFmpDevice != null)
            {
                // Returns an empty string when no physical handle exists.
                result = _fmpService.GetMasterIp(iiaFmpDevice.IFmpOutputList[outputIndex]);
            }
            return result;
        }
        public void GetFmpModelInfo(int OutputIdx, ref IIAPjCmdValueSet valueSet)
        {
            if (OutputIdx < 0)
            {
                return;
            }
            if (_outputStatusList[OutputIdx].ConnectStatus != IIAConnectionStatus.CONNECTED)
            {
                return;
            }
            // valueSet is left as passed in when a guard returns early.
            if (_fmpService != null)
            {
                _fmpService.GetFmpModelInfo(iiaFmpDevice.IFmpOutputList[OutputIdx], ref valueSet);
            }
        }
        /// <summary>
        /// Epoch reference that GetCurrentTimeMs subtracts from the current UTC time.
        /// </summary>
        private static DateTime UtcTime1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private IIAFmpDevice iiaFmpDevice;
        private IIAFmpVirtual iiaFmpVirtual;
        private object _currentData;
        private object _viewProperty;
        // レスポンスからプロジェクター側の時刻までの遅延時間　（※Getcommandプロジェクターと自端末のUTCの差）
        public long DiffFromFmpMs = 0;
        // プロジェクターで再生予約に使われる遅延時間　プロジェクター時刻で再生予約時刻からこのミリ秒を引いた時刻で再生を開始する
        public long DelayMs = 0;

        public IIAConnectionStatus[] OutputStatusList => _outputStatusList;
        /// <summary>
        /// Indexed 0–3 by output. The constructor fills it, and UpdateConnectStatus replaces slots
        /// with what the physical service reports.
        /// </summary>
        private IIAConnectionStatus[] _outputStatusList = new IIAConnectionStatus[4];
        /// <summary>
        /// A flag per output, set by LockForResetProcess and cleared by UnlockForResetProcess;
        /// UpdateConnectStatus waits while it is set.
        /// </summary>
        private bool[] _outputLockForResetList = new bool[4];

        public uint CalcFmpSyncTime(uint delayTime)
        {
            // Returns its input unchanged.
            return delayTime;
        }

        public void UpdateConnectStatus(int outputIdx)
        {
            // Polls every 100 ms until another caller clears the flag through
            // UnlockForResetProcess; the wait has no timeout.
            if (_outputLockForResetList[outputIdx])
            {
                while (_outputLockForResetList[outputIdx])
                {
                    Thread.Sleep(100);
                }
            }
            // The status is refreshed only from the physical device. With just a virtual handle,
            // the slot keeps its previous value.
            if ( iiaFmpDevice != null)
            {
                _outputStatusList[outputIdx] = _fmpService.CheckConnectStatus(iiaFmpDevice.IFmpOutputList[outputIdx]);
            }
        }

        public IntPtr GetRender(int outputIndex)
        {
            // Returns the output's render handle only when its IIAPjVirtual is set, otherwise
            // IntPtr.Zero.
            if (iiaFmpVirtual.IFmpVirtualOutputList[outputIndex].IIAPjVirtual != null)
            {
                return iiaFmpVirtual.IFmpVirtualOutputList[outputIndex].ImageRender;
            }
            return IntPtr.Zero;
        }

        public int StartRendering(int outputIndex)
        {
            // The rendering calls have no guards and require a virtual handle for the given index.
            return _fmpVirtualService.StartRendering(iiaFmpVirtual.IFmpVirtualOutputList[outputIndex]);
        }
        public int StopRendering(int outputIndex)
        {
            return _fmpVirtualService.StopRendering(iiaFmpVirtual.IFmpVirtualOutputList[outputIndex]);
        }

        public void LockForResetProcess(int outputIdx)
        {
            // Makes UpdateConnectStatus wait on this output until UnlockForResetProcess runs.
            _outputLockForResetList[outputIdx] = true;
        }
        public void UnlockForResetProcess(int outputIdx)
        {
            _outputLockForResetList[outputIdx] = false;
        }

        /// <summary>
        /// Test pattern list cached by SetTestPattern on first use.
        /// </summary>
        private List<IIAPjCmdValueSet> _testPattern;

        protected override void ProcessCmdCallback(Queue<Object> cmdQueue)
        {
            // Locks the queue object itself, so callers that lock it too cannot interleave with
            // the dequeue. Each callback removes one entry, and an empty queue is left alone.
            lock (cmdQueue)
            {
                if (cmdQueue.Count > 0)
                {
                    // コマンド完了時に
                    cmdQueue.Dequeue();
                }
            }
        }

        public override void Release()
        {
            // Runs the base release first. Every physical output then gets SetEBHiddenMarker while
            // its handle is still live, and only after that is the device released.
            base.Release();
            if (iiaFmpDevice != null)
            {
                for (int i = 0; i < iiaFmpDevice.IFmpOutputList.Count(); ++i)
                {
                    _fmpService.SetEBHiddenMarker(iiaFmpDevice.IFmpOutputList[i]);
                }
                _fmpService.ReleaseFmpDevice(iiaFmpDevice);
                iiaFmpDevice = null;
            }
            // The physical service is disposed even when no device was set up; the virtual handle
            // and service are released afterwards in the same way.
            _fmpService.Dispose();


            if (iiaFmpVirtual != null)
            {
                _fmpVirtualService.ReleaseFmpVirtual(iiaFmpVirtual);
                iiaFmpVirtual = null;
            }
            _fmpVirtualService.Dispose();
        }
    }
}
