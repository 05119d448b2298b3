/*
 * Wraps three native libraries behind one service object: the FMP device library, the projector
 * library and the image provider. The rest of the program uses it to find devices, set them up,
 * and push or pull their settings. The constructor initialises all three libraries and one on-site
 * image render, and every later call passes the matching library handle back to the library that
 * issued it. Dispose shuts the libraries down, and after that ReleaseFmpDevice does nothing. The
 * usual order of calls is: a search, then SetupFmpDevice to get a device with per-output handles,
 * then SetupPjDevice for each output, then CGI, command, marker and CMS calls against those
 * handles. Projector calibration data is read into native objects whose handles stay on the
 * returned model objects, so the matching write methods can send them back through a lazily
 * created setting reader and sender.
 */
using System;
using System.Runtime.InteropServices;

using System.Collections.Generic;
using System.Linq;

namespace LorviZa.Service
{
    using LorviZa.Model;

    /// <summary>
    /// fmpデバイスのコントロールサービスクラス
    /// </summary>
    public class FmpDeviceControlService
    {
        /// <summary>
        /// Shared by every instance and read by the DR playlist and device ID methods in place of
        /// _fmpDeviceHandle. It starts as IntPtr.Zero and no code in this class assigns it, so
        /// those calls receive whatever value the rest of the program stores here.
        /// </summary>
        public static IntPtr CMSDeviceServicefmpDeviceHandle = IntPtr.Zero;

        #region Private Field

        /// <summary>
        /// Return codes of FmpCmdExecute_CheckConnectStatus that CheckConnectStatus copies straight
        /// into the status it returns. Any other return value, zero included, is reported as
        /// IIAConnectionStatus.CONNECTED.
        /// </summary>
        private const uint E_VSS_NO_CONNECTION = 0xFFFF0001;
        private const uint E_VSS_INVALID_COMMAND = 0xFFFF0002;
        private const uint E_VSS_AUTH_ERROR = 0xFFFF0003;
        /// <summary>
        /// Wrapper for the FMP device library, created in the constructor and set to null by
        /// Dispose. ReleaseFmpDevice and a second Dispose call test that null to skip their work.
        /// </summary>
        private IIAFmpDeviceNative _fmpDeviceNative = null;
        /// <summary>
        /// Library handle from InitLibrary, passed as the first argument of every FMP call in this
        /// class. Two groups are the exception: the DR methods, which pass the static handle, and
        /// the CommonUtility crypt wrappers, which pass no handle.
        /// </summary>
        private IntPtr _fmpDeviceHandle;
        /// <summary>
        /// Projector library wrapper. Every calibration read and write goes through it, and so does
        /// the lazy setting reader and sender. Dispose finishes it inside the null check on
        /// _fmpDeviceNative, so its shutdown is tied to the FMP library's.
        /// </summary>
        private IIAPjDeviceNative _pjDeviceNative = null;
        private IntPtr _pjDeviceHandle;
        /// <summary>
        /// Image provider library and its handle, used only for the on-site image render made in
        /// the constructor and for its final shutdown in Dispose.
        /// </summary>
        private IIAImageProviderNative _imageProviderNative = null;
        private IntPtr _imageProviderHandle;
        /// <summary>
        /// Render object created and initialised once in the constructor. ImportObjFile and
        /// SetBlendPngFile both act on this single render, so every caller of this service instance
        /// shares it.
        /// </summary>
        private IntPtr _fmpOutPutimageRenderHandle;

        /// <summary>
        /// 読み込みポインタ取得.
        /// </summary>
        private IntPtr _IRmiaSettingReader
        {
            // The reader is created on first access from the projector library handle and cached,
            // so every read method shares one reader. A zero backing field means it has not been
            // created yet.
            get
            {
                if (_RmiaSettingReaderHandle == IntPtr.Zero)
                {
                    _RmiaSettingReaderHandle = this._pjDeviceNative.CreateRmiaSettingReader(this._pjDeviceHandle);
                }

                return _RmiaSettingReaderHandle;
            }
        }

        /// <summary>
        /// 送信ポインタ取得.
        /// </summary>
        private IntPtr _IRmiaSettingSender
        {
            // Created lazily in the same way as the reader and cached, so every write method sends
            // through this one sender object.
            get
            {
                if (_RmiaSettingSenderHandle == IntPtr.Zero)
                {
                    _RmiaSettingSenderHandle = this._pjDeviceNative.CreateRmiaSettingSender(this._pjDeviceHandle);
                }

                return _RmiaSettingSenderHandle;
            }
        }


        /// <summary>
        /// Backing handles for the two lazy properties. They stay IntPtr.Zero until a read or write
        /// method first touches the property, and Dispose passes whatever value they hold to the
        /// remove calls.
        /// </summary>
        private IntPtr _RmiaSettingReaderHandle = IntPtr.Zero;
        private IntPtr _RmiaSettingSenderHandle = IntPtr.Zero;
        #endregion

        #region Public Method

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FmpDeviceControlService()
        {
            // Each library is initialised once and its handle kept for the life of the object.
            // Every later method passes these handles back to the library that issued them.
            this._fmpDeviceNative = new IIAFmpDeviceNative();
            this._fmpDeviceHandle = this._fmpDeviceNative.InitLibrary();

            this._pjDeviceNative = new IIAPjDeviceNative();
            this._pjDeviceHandle = this._pjDeviceNative.InitLibrary();

            this._imageProviderNative = new IIAImageProviderNative();
            this._imageProviderHandle = this._imageProviderNative.InitLibrary();

            // The render is created from the image provider handle and must be initialised before
            // ImportObjFile or SetBlendPngFile act on it. Both steps happen once, here.
            this._fmpOutPutimageRenderHandle = this._imageProviderNative.CreateOnSiteImageRender(this._imageProviderHandle);
            this._imageProviderNative.ImageRender_Initialize(this._imageProviderHandle, this._fmpOutPutimageRenderHandle);
        }

        /// <summary>
        /// 初期化(未使用)
        /// </summary>
        public void Initialize()
        {
            // 処理なし
        }

        /// <summary>
        /// デストラクタ相当処理
        /// </summary>
        public void Dispose()
        {
            // A non-null FMP wrapper marks the FMP and projector libraries as still live. The
            // reader and sender are removed before FinishLibrary on the projector library because
            // they were created from that library's handle. Setting both wrappers to null makes a
            // second Dispose skip this block.
            if (this._fmpDeviceNative != null)
            {
                this._pjDeviceNative.RemoveRmiaSettingReader(this._pjDeviceHandle, this._RmiaSettingReaderHandle);
                this._pjDeviceNative.RemoveRmiaSettingSender(this._pjDeviceHandle, this._RmiaSettingSenderHandle);
                _pjDeviceNative.FinishLibrary(_pjDeviceHandle);
                this._pjDeviceNative = null;
                _fmpDeviceNative.FinishLibrary(this._fmpDeviceHandle);
                this._fmpDeviceNative = null;
            }

            // The image provider is shut down under its own null check, independently of the other
            // two libraries.
            if (this._imageProviderNative != null)
            {
                this._imageProviderNative.FinishLibrary(this._imageProviderHandle);
                this._imageProviderNative = null;
            }
        }

        /// <summary>
        /// FMPデバイスの検出
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public List<FmpDeviceInfo> SearchFmpDevice(FpDetectorParam param, string id, string pwd, uint portNo)
        {
            // A temporary sync manager is created and initialised for this one search, then
            // finalised and released before returning, so no manager state carries over between
            // searches. The search call's return value is used as the number of detected devices.
            uint result = 0;
            List<FmpDeviceInfo> listFmpDeviceInfo = new List<FmpDeviceInfo>();

            IntPtr handleFmpManagerSync = this._fmpDeviceNative.CreateFmpManagerSync(this._fmpDeviceHandle);
            this._fmpDeviceNative.FmpManagerSync_Initialize(this._fmpDeviceHandle, handleFmpManagerSync);

            result = this._fmpDeviceNative.FmpManagerSync_SearchFmpDevice(this._fmpDeviceHandle, handleFmpManagerSync, ref param, id, pwd, portNo);
            // One FmpDeviceInfo variable receives each detected device in turn, for i from 0 to
            // result − 1. When result is 0 the loop is skipped and an empty list is returned.
            FmpDeviceInfo fmpDeviceInfo = new FmpDeviceInfo();

            for (uint i = 0; i < result; i++)
            {
                this._fmpDeviceNative.FmpManagerSync_GetDetectedFmpDevice(this._fmpDeviceHandle, handleFmpManagerSync, i, ref fmpDeviceInfo);

                // Every entry in the device's devideInfoList is stamped with the portNo the search
                // was run on. Example: a device with three entries found by a search on port 5000
                // gets portNo 5000 in all three.
                for (int j = 0; j < fmpDeviceInfo.devideInfoList.Length; j++)
                {
                    fmpDeviceInfo.devideInfoList[j].portNo = portNo;
                }

                listFmpDeviceInfo.Add(fmpDeviceInfo);
            }

            // Finalize runs before Release, and the manager handle is not used after these two
            // calls.
            this._fmpDeviceNative.FmpManagerSync_Finalize(this._fmpDeviceHandle, handleFmpManagerSync);
            this._fmpDeviceNative.ReleaseFmpManagerSync(this._fmpDeviceHandle, handleFmpManagerSync);

            return listFmpDeviceInfo;
        }

        /// <summary>
        /// NTC/VSS対応マスター機を検索
        /// </summary>
        /// <param name="param"></param>
        /// <param name="id"></param>
        /// <param name="pwd"></param>
        /// <param name="portNo"></param>
        /// <returns></returns>
        public List<FmpDeviceInfo> SearchFmpMasterDevice(FpDetectorParam param, string id, string pwd, uint portNo)
        {
            // Same create, initialise, search, fetch and release sequence as SearchFmpDevice,
            // including the port stamping. Only the native search call differs.
            uint result = 0;
            List<FmpDeviceInfo> listFmpDeviceInfo = new List<FmpDeviceInfo>();

            IntPtr handleFmpManagerSync = this._fmpDeviceNative.CreateFmpManagerSync(this._fmpDeviceHandle);
            this._fmpDeviceNative.FmpManagerSync_Initialize(this._fmpDeviceHandle, handleFmpManagerSync);

            result = this._fmpDeviceNative.FmpManagerSync_SearchFmpMasterDevice(this._fmpDeviceHandle, handleFmpManagerSync, ref param, id, pwd, portNo);
            FmpDeviceInfo fmpDeviceInfo = new FmpDeviceInfo();

            for (uint i = 0; i < result; i++)
            {
                this._fmpDeviceNative.FmpManagerSync_GetDetectedFmpDevice(this._fmpDeviceHandle, handleFmpManagerSync, i, ref fmpDeviceInfo);

                for (int j = 0; j < fmpDeviceInfo.devideInfoList.Length; j++)
                {
                    fmpDeviceInfo.devideInfoList[j].portNo = portNo;
                }

                listFmpDeviceInfo.Add(fmpDeviceInfo);
            }

            this._fmpDeviceNative.FmpManagerSync_Finalize(this._fmpDeviceHandle, handleFmpManagerSync);
            this._fmpDeviceNative.ReleaseFmpManagerSync(this._fmpDeviceHandle, handleFmpManagerSync);

            return listFmpDeviceInfo;
        }


        /// <summary>
        /// FMPデバイスのセットアップ
        /// </summary>
        /// <returns></returns>
        public IIAFmpDevice SetupFmpDevice(short shIpAddressNum, VisualDeviceInfo[] pFmpAddressList, string pszNtcUserID, string pszNtcPassword, string pszPjlPassword)
        {
            IIAFmpDevice iiaFmpDevice = new IIAFmpDevice();

            VisualDeviceInfo visual = new VisualDeviceInfo();

            // The XML folder path is relative, so it resolves against the process's current
            // working directory. It is registered with the library before the native
            // SetupFmpDevice call.
            string pszXmlFoldrpath = ".\\CommandXML";

            _fmpDeviceNative.SetXmlDirectry(this._fmpDeviceHandle, pszXmlFoldrpath);

            // The native setup takes the whole address list and its count and returns one device
            // handle. That handle is stored on the result and later released by ReleaseFmpDevice.
            IntPtr handleFmpDevice = this._fmpDeviceNative.SetupFmpDevice(
                this._fmpDeviceHandle,
                shIpAddressNum,
                pFmpAddressList,
                pszNtcUserID,
                pszNtcPassword,
                pszPjlPassword
                );

            iiaFmpDevice.IFmpDevice = handleFmpDevice;

            // Device-level info is read into visual and stored first. The same variable is then
            // reused as the target for each output's info.
            this._fmpDeviceNative.FmpDevice_GetDeviceInfo(this._fmpDeviceHandle, handleFmpDevice, ref visual);

            iiaFmpDevice.DeviceInfo = visual;

            // Outputs are fetched by index from 0 to shIpAddressNum − 1 and appended to
            // IFmpOutputList in that order. Example: a count of 2 puts output 0 and then output 1
            // in the list. A count of 0 returns a device with no outputs added here.
            for (short i = 0; i < shIpAddressNum; i++)
            {
                IIAFmpOutput iiaFmpOutput = new IIAFmpOutput();

                IntPtr handleFmpOutput = this._fmpDeviceNative.FmpDevice_GetOutput(this._fmpDeviceHandle, handleFmpDevice, i);

                iiaFmpOutput.IFmpOutput = handleFmpOutput;

                // Each output's info is read through its own output handle, not the device handle,
                // just before it is stored on that output's entry.
                this._fmpDeviceNative.FmpOutput_GetDeviceInfo(this._fmpDeviceHandle, handleFmpOutput, ref visual);

                iiaFmpOutput.DeviceInfo = visual;

                iiaFmpDevice.IFmpOutputList.Add(iiaFmpOutput);
            }

            return iiaFmpDevice;
        }

        /// <summary>
        /// FMPデバイスの開放
        /// </summary>
        /// <param name="iiaFmpDevice"></param>
        public void ReleaseFmpDevice(IIAFmpDevice iiaFmpDevice)
        {
            // ライブラリ解放時には処理しない
            if (_fmpDeviceNative != null)
            {
                // Every output handle is released before the device handle that produced them
                // through FmpDevice_GetOutput.
                foreach(IIAFmpOutput output in iiaFmpDevice.IFmpOutputList)
                {
                    this._fmpDeviceNative.ReleaseFmpOutput(this._fmpDeviceHandle, output.IFmpOutput);
                }
                this._fmpDeviceNative.ReleaseFmpDevice(this._fmpDeviceHandle, iiaFmpDevice.IFmpDevice);
            }
        }


        /// <summary>
        /// プロジェクターをセットアップし、返却する。
        /// </summary>
        /// <param name="iiaFmpOutput">出力情報</param>
        /// <param name="fmpModelInfo">モデル情報</param>
        /// <param name="fmpPjSetting">プロ情報</param>
        /// <returns></returns>
        public IIAPjDevice SetupPjDevice(IIAFmpOutput iiaFmpOutput, RmiaModelInfo fmpModelInfo, RmiaPjSetting fmpPjSetting)
        {
            IIAPjDevice iiaPjDevice = new IIAPjDevice();

            // The projector is created by the FMP library from the output handle, but its info is
            // read back through the projector library. The DeviceInfo, RmiaModelInfo and
            // RmiaPjSetting stored on the result come from that read-back, not from the arguments.
            IntPtr handleRmiaProjector = this._fmpDeviceNative.CreateRmiaProjector(
                this._fmpDeviceHandle,
                iiaFmpOutput.IFmpOutput,
                fmpModelInfo,
                fmpPjSetting
                );
            iiaPjDevice.IRmiaProjector = handleRmiaProjector;

            VisualDeviceInfo deviceInfo = new VisualDeviceInfo();
            RmiaModelInfo rmiaModelInfo = new RmiaModelInfo();
            RmiaPjSetting rmiaPjSetting = new RmiaPjSetting();
            this._pjDeviceNative.GetPjDeviceInfo(this._pjDeviceHandle, iiaPjDevice.IRmiaProjector, ref deviceInfo, ref rmiaModelInfo, ref rmiaPjSetting);
            iiaPjDevice.DeviceInfo = deviceInfo;
            iiaPjDevice.RmiaModelInfo = rmiaModelInfo;
            iiaPjDevice.RmiaPjSetting = rmiaPjSetting;

            return iiaPjDevice;
        }

        /// <summary>
        /// CGIコマンドアップロード
        /// </summary>
        /// <param name="iiaFmpOutput"></param>
        /// <param name="iiaFmpCgiContent"></param>
        public void Upload(IIAFmpOutput iiaFmpOutput, IIAFmpCgiContent iiaFmpCgiContent)
        {
            //コンテンツの作成
            IntPtr handleFmpCgiContent = this._fmpDeviceNative.CreateFmpCgiContent(this._fmpDeviceHandle);
            // The content handle is recorded on the caller's object before any data is added. It
            // is released after the upload, so it is valid only during this call.
            iiaFmpCgiContent.IFmpCgiContent = handleFmpCgiContent;

            //送信データを設定
            for (short i = 0; i < iiaFmpCgiContent.FmpCgiDataList.Count; i++)
            {
                // Each data item is added in list order, with its type cast to int and its byte
                // length as the size. Example: items of 10 and 250 bytes become two AddData calls
                // with sizes 10 and 250.
                int dataSize = iiaFmpCgiContent.FmpCgiDataList[i].Data.Length;
                _fmpDeviceNative.FmpCgiContent_AddData(
                    this._fmpDeviceHandle,
                    handleFmpCgiContent,
                    (int)iiaFmpCgiContent.FmpCgiDataList[i].DataType,
                    iiaFmpCgiContent.FmpCgiDataList[i].Data,
                    (uint)dataSize);
            }

            // The upload is sent once, after all data items have been added to the content.
            _fmpDeviceNative.FmpCgiExecute_Upload(this._fmpDeviceHandle, iiaFmpOutput.IFmpOutput, iiaFmpCgiContent.IFmpCgiContent);

            //コンテンツの解放
            _fmpDeviceNative.ReleaseFmpCgiContent(this._fmpDeviceHandle, iiaFmpCgiContent.IFmpCgiContent);

            return;
        }

        /// <summary>
        /// CGIコマンドダウンロード
        /// </summary>
        /// <param name="iiaFmpOutput"></param>
        /// <param name="dataType"></param>
        public IIAFmpCgiContent Download(IIAFmpOutput iiaFmpOutput, int dataType)
        {
            // The content handle is stored on the returned object and is not released here, so the
            // caller receives it along with the copied data.
            IIAFmpCgiContent outData = new IIAFmpCgiContent();

            //コンテンツの作成
            IntPtr handleFmpCgiDownload = this._fmpDeviceNative.CreateFmpCgiContent(this._fmpDeviceHandle);

            //ダウンロード（コンテンツ取得）
            _fmpDeviceNative.FmpCgiExecute_Download(this._fmpDeviceHandle, iiaFmpOutput.IFmpOutput, dataType, handleFmpCgiDownload);
            outData.IFmpCgiContent = handleFmpCgiDownload;

            // GetContent reports how many items were downloaded. A count of zero or less returns
            // early with no data items added.
            short count = _fmpDeviceNative.FmpCgiContent_GetContent(this._fmpDeviceHandle, handleFmpCgiDownload);
            if (count <= 0) return outData;

            for (short i = 0; i < count; i++)
            {
                // Each item is read twice. The first call uses a large fixed-size scratch buffer
                // so the library can report the real size in resDataSize. The second call reads
                // into an array of exactly that size, and that array becomes the item's data.
                uint dataSize = 178257920;
                uint resDataSize = 0;
                byte[] dataBuff = new byte[dataSize];

                // Only items for which both GetData calls return true are added, so the list can
                // hold fewer entries than count. Every added item is tagged with the requested
                // dataType.
                if (_fmpDeviceNative.FmpCgiContent_GetData(this._fmpDeviceHandle, handleFmpCgiDownload, i, dataType, dataBuff, dataSize, ref resDataSize) == true)
                { // byte配列にコピー
                    byte[] data = new byte[resDataSize];
                    if (_fmpDeviceNative.FmpCgiContent_GetData(this._fmpDeviceHandle, handleFmpCgiDownload, i, dataType, data, resDataSize, ref resDataSize) == true)
                    {
                        IIAFmpCgiData iiaFmpCgiData = new IIAFmpCgiData();
                        {
                            iiaFmpCgiData.DataType = (FmpCgiDataTypes)dataType;
                            iiaFmpCgiData.Data = data;
                        }
                        outData.FmpCgiDataList.Add(iiaFmpCgiData);
                    }
                }
            }

            return outData;
        }

        public void SetCalibMode(IIAFmpOutput iiaFmpOutput, bool bEnable)
        {
            // Forwards the flag to the output unchanged. This and the following single-call
            // methods add no logic beyond picking the output handle.
            _fmpDeviceNative.FmpCgiExecute_SetCalibMode(this._fmpDeviceHandle, iiaFmpOutput.IFmpOutput, bEnable);
        }

        public bool GetActivation(IIAFmpOutput iiaFmpOutput, uint dwCls, uint dwFunc)
        {
            // Returns the library's answer for the given class and function codes on this output,
            // unchanged.
            return this._fmpDeviceNative.FmpCgiExecute_GetActivation(this._fmpDeviceHandle, iiaFmpOutput.IFmpOutput, dwCls, dwFunc);
        }

        public void SetColorImage(IIAFmpOutput iiaFmpOutput, ref RmiaColorRGB pColor)
        {
            // The colour goes by reference, so the library works on the caller's own variable.
            this._fmpDeviceNative.FmpCgiExecute_SetColorImage(this._fmpDeviceHandle, iiaFmpOutput.IFmpOutput, ref pColor);
        }

        public void SetDGColorPattern(IIAFmpOutput iiaFmpOutput)
        {
            this._fmpDeviceNative.FmpCgiExecute_SetDGColorPattern(this._fmpDeviceHandle, iiaFmpOutput.IFmpOutput);
        }

        public void SetDG3chPattern(IIAFmpOutput iiaFmpOutput, int colorType)
        {
            // colorType is forwarded as is, with no range check here; the same holds for
            // SetDGGrayPattern.
            this._fmpDeviceNative.FmpCgiExecute_SetDG3chPattern(this._fmpDeviceHandle, iiaFmpOutput.IFmpOutput, colorType);
        }

        public void SetDGGrayPattern(IIAFmpOutput iiaFmpOutput, int colorType)
        {
            this._fmpDeviceNative.FmpCgiExecute_SetDGGrayPattern(this._fmpDeviceHandle, iiaFmpOutput.IFmpOutput, colorType);
        }

        public void SetUserContent(IIAFmpOutput iiaFmpOutput, uint dwContentID)
        {
            // The content ID is passed straight through, and nothing is created or released.
            this._fmpDeviceNative.FmpCgiExecute_SetUserContent(this._fmpDeviceHandle, iiaFmpOutput.IFmpOutput, dwContentID);
        }

        public void SetEBMultipleMarker(IIAFmpOutput iiaFmpOutput, IIAFmpMultipleMarker iiaMultipleMarker)
        {
            // kind is always 0 in this wrapper, so callers cannot choose another kind. The marker
            // handle must already exist on iiaMultipleMarker, because nothing is created here.
            uint kind = 0;
            this._fmpDeviceNative.FmpCgiExecute_SetEBMultipleMarker(this._fmpDeviceHandle, iiaFmpOutput.IFmpOutput, kind, iiaMultipleMarker.IMultipleMarker);
        }

        public void SetEBIndividualMarker(IIAFmpOutput iiaFmpOutput, IIAFmpIndividualMarker iiaIndiidualMarker)
        {
            // コンテンツの作成
            IntPtr IIndividualMarker = this._fmpDeviceNative.CreateIndividualMarker(this._fmpDeviceHandle);

            // Only edges whose Enable is true are added. If no edge is enabled, the marker is
            // still sent, with no edges added.
            foreach (IIAFmpEdgePointInfo markerEdgeInfo in iiaIndiidualMarker.EdgePointInfoList)
            {
                if (markerEdgeInfo.Enable == true) {
                    // Each point is copied into a local, and the four locals are passed by
                    // reference together with the edge type cast to int.
                    MarkerPointInfo markerSolidStr = markerEdgeInfo.MarkerSolidStr;
                    MarkerPointInfo markerSolidEnd = markerEdgeInfo.MarkerSolidEnd;
                    MarkerPointInfo markerDotStr = markerEdgeInfo.MarkerDotStr;
                    MarkerPointInfo markerDotEnd = markerEdgeInfo.MarkerDotEnd;

                    this._fmpDeviceNative.IndividualMarker_AddEdgeMarker(
                            this._fmpDeviceHandle,
                            IIndividualMarker,
                            (int)markerEdgeInfo.EdgeType,
                            ref markerSolidStr,
                            ref markerSolidEnd,
                            ref markerDotStr,
                            ref markerDotEnd
                        );
                }
            }

            // The handle is stored on the caller's object, sent once after every enabled edge is
            // added, and then released. The stored value no longer refers to a live marker once
            // this method returns.
            iiaIndiidualMarker.IIndividualMarker = IIndividualMarker;

            //送信処理
            this._fmpDeviceNative.FmpCgiExecute_SetEBIndividualMarker(this._fmpDeviceHandle, iiaFmpOutput.IFmpOutput, iiaIndiidualMarker.IIndividualMarker);

            //コンテンツの開放
            this._fmpDeviceNative.ReleaseIndividualMarker(this._fmpDeviceHandle, iiaIndiidualMarker.IIndividualMarker);

            return;
        }
        

        public void SetEBVssLineMarker(IIAFmpOutput iiaFmpOutput, IIAFmpVssLineMarker iiaVssLineMarker)
        {
            // コンテンツの作成
            IntPtr IVssLineMarker = this._fmpDeviceNative.CreateVssLineMarker(this._fmpDeviceHandle);
            // The mode is set on the new marker before any lines are added.
            this._fmpDeviceNative.VssLineMarker_SetMode(this._fmpDeviceHandle, IVssLineMarker, iiaVssLineMarker.Mode);

            foreach(MarkerLineInfo lineInfo in iiaVssLineMarker.LineInfoList)
            {
                // A foreach iteration variable cannot be passed by ref, so each line is copied to
                // a local first.
                MarkerLineInfo markerLineInfo = lineInfo;
                this._fmpDeviceNative.VssLineMarker_AddLineMarker(this._fmpDeviceHandle, IVssLineMarker, ref markerLineInfo);
            }

            // As with the individual marker, the handle is recorded, sent once after all lines are
            // added, and then released.
            iiaVssLineMarker.IVssLineMarker = IVssLineMarker;

            //送信処理
            this._fmpDeviceNative.FmpCgiExecute_SetEBVssLineMarker(this._fmpDeviceHandle, iiaFmpOutput.IFmpOutput, iiaVssLineMarker.IVssLineMarker);

            //コンテンツの開放
            this._fmpDeviceNative.ReleaseVssLineMarker(this._fmpDeviceHandle, iiaVssLineMarker.IVssLineMarker);

            return;
        }

        public void SetEBHiddenMarker(IIAFmpOutput iiaFmpOutput)
        {
            this._fmpDeviceNative.FmpCgiExecute_SetEBHiddenMarker(this._fmpDeviceHandle, iiaFmpOutput.IFmpOutput);
        }

        public void SendCmsData(IIAFmpDevice iiaFmpDevice, string szCmsFolder, string szWorkFolder, ref ResResult result)
        {
            // The outcome is filled in through the ref result, and the method itself returns
            // nothing; SendPlaylist works the same way with playlist data.
            this._fmpDeviceNative.FmpCms_SendCmsData(this._fmpDeviceHandle, iiaFmpDevice.IFmpDevice, szCmsFolder, szWorkFolder, ref result);
        }

        public void SendPlaylist(IIAFmpDevice iiaFmpDevice, string szCmsFolder, string szWorkFolder, ref ResResult result)
        {
            this._fmpDeviceNative.FmpCms_SendPlayListData(this._fmpDeviceHandle, iiaFmpDevice.IFmpDevice, szCmsFolder, szWorkFolder, ref result);
        }
        public void SetEndSendFlag(IIAFmpDevice iiaFmpDevice, int endFlag)
        {
            // endFlag is forwarded to the device unchanged.
            this._fmpDeviceNative.FmpCms_SetEndSendFlag(this._fmpDeviceHandle, iiaFmpDevice.IFmpDevice, endFlag);
        }

        public void GetCmsUserData(IIAFmpDevice iiaFmpDevice, out string userdata)
        {
            // userdata is an out argument set by the library call.
            _fmpDeviceNative.FmpCmsExecute_GetUserData(this._fmpDeviceHandle, iiaFmpDevice.IFmpDevice, out userdata);
        }
        #endregion

        public List<IIAPjCmdValueSet> GetTestPatternList(IIAFmpDevice iiaFmpDevice)
        {
            List<IIAPjCmdValueSet> pcCmdList = new List<IIAPjCmdValueSet>();

            // The list is fetched in two passes. The first call offers room for 50 entries and
            // reports the true count. If that count is above 50, the array is reallocated to that
            // size and the call repeated. Example: a reported 73 leads to a second call with a
            // 73-entry array, and 73 entries are copied out.
            UInt32 unit_giCount = 50;
            IIAPjCmdValueSet[] tesPatternList = new IIAPjCmdValueSet[unit_giCount];

            UInt32 iiaPjCmdValueSetCount = 0;

            // A null device returns null rather than an empty list. A device whose output list is
            // empty makes ElementAt(0) throw.
            if (iiaFmpDevice == null)
            {
                return null;
            }

            // Only the device's first output is queried.
            this._fmpDeviceNative.FmpCmdExecute_GetTestPatternList(this._fmpDeviceHandle, iiaFmpDevice.IFmpOutputList.ElementAt(0).IFmpOutput, unit_giCount, tesPatternList, ref iiaPjCmdValueSetCount);
            if (iiaPjCmdValueSetCount > unit_giCount)
            {
                unit_giCount = iiaPjCmdValueSetCount;
                tesPatternList = new IIAPjCmdValueSet[unit_giCount];
                this._fmpDeviceNative.FmpCmdExecute_GetTestPatternList(this._fmpDeviceHandle, iiaFmpDevice.IFmpOutputList.ElementAt(0).IFmpOutput, unit_giCount, tesPatternList, ref iiaPjCmdValueSetCount);
            }

            // Only the first reported-count entries are copied, so with a count under 50 the
            // unused tail of the array is left out of the result.
            for (int i = 0; i < iiaPjCmdValueSetCount; i++)
            {
                pcCmdList.Add(tesPatternList[i]);
            }

            return pcCmdList;
        }

        public IIAPjCmdValueSet GetTestPattern(IIAFmpOutput iiaFmpOutput)
        {
            IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();

            this._fmpDeviceNative.FmpCmdExecute_GetTestPattern(this._fmpDeviceHandle, iiaFmpOutput.IFmpOutput, ref valueSet);

            return valueSet;
        }

        public void SetTestPattern(IIAFmpOutput iiaFmpOutput, IIAPjCmdValueSet valueSet)
        {
            this._fmpDeviceNative.FmpCmdExecute_SetTestPattern(this._fmpDeviceHandle, iiaFmpOutput.IFmpOutput, ref valueSet);
        }

        public List<IIAPjCmdValueSet> GetGeometoryModeList(IIAFmpDevice iiaFmpDevice)
        {
            List<IIAPjCmdValueSet> pcCmdList = new List<IIAPjCmdValueSet>();

            // Same two-pass scheme as GetTestPatternList, but it starts with room for 20. It
            // queries the projector handle of the first output's IIAPjDevice, so a SetupPjDevice
            // result must already be attached to that output.
            UInt32 unit_giCount = 20;
            IIAPjCmdValueSet[] jWgeometryModeList = new IIAPjCmdValueSet[unit_giCount];

            UInt32 getCount = 0;

            this._fmpDeviceNative.FmpCmdExecute_GetGeometoryModeList(this._fmpDeviceHandle, iiaFmpDevice.IFmpOutputList.ElementAt(0).IIAPjDevice.IRmiaProjector, unit_giCount, jWgeometryModeList, ref getCount);
            if (getCount > unit_giCount)
            {
                unit_giCount = getCount;
                jWgeometryModeList = new IIAPjCmdValueSet[unit_giCount];
                this._fmpDeviceNative.FmpCmdExecute_GetGeometoryModeList(this._fmpDeviceHandle, iiaFmpDevice.IFmpOutputList.ElementAt(0).IIAPjDevice.IRmiaProjector, unit_giCount, jWgeometryModeList, ref getCount);
            }

            for (int i = 0; i < getCount; i++)
            {
                pcCmdList.Add(jWgeometryModeList[i]);
            }

            return pcCmdList;
        }

        public IIAPjCmdValueSet GetGeometoryMode(IIAFmpOutput iiaFmpOutput)
        {
            IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();

            // Unlike the list query, the current mode is read and set through the output handle,
            // not the projector handle.
            this._fmpDeviceNative.FmpCmdExecute_GetGeometoryMode(this._fmpDeviceHandle, iiaFmpOutput.IFmpOutput, ref valueSet);

            return valueSet;
        }

        public void SetGeometoryMode(IIAFmpOutput iiaFmpOutput, IIAPjCmdValueSet valueSet)
        {
            this._fmpDeviceNative.FmpCmdExecute_SetGeometoryMode(this._fmpDeviceHandle, iiaFmpOutput.IFmpOutput, ref valueSet);
        }
        #region 幾何補正データ・エッジブレンディングデータ 読出し/送信

        /// <summary>
        /// 幾何補正データReadメモリ
        /// </summary>
        public IIAWarpData ReadWarpDataMem(IIAFmpOutput iiaFmpOutput, PjStorageType storageType)
        {
            // 受け取る情報のポインタ
            IntPtr pIRmiaGeoAdjustInfo = this._pjDeviceNative.CreateRmiaGeoAdjustInfo(this._pjDeviceHandle);

            // 要求する情報
            RmiaWarpSendParam rmiaWarpSendParam = new RmiaWarpSendParam();
            // A new adjust-info object is created on every read, and its handle ends up on the
            // returned IIAWarpData, where the write methods reuse it. Only the storage field of
            // the request is set. This variant reads the Mem copy and passes the request by
            // reference.
            rmiaWarpSendParam.PjStorage = storageType;

            // 情報の初期化
            this._pjDeviceNative.RmiaGeoAdjustInfo_Initialize(this._pjDeviceHandle, pIRmiaGeoAdjustInfo, 0, "");

            // 幾何補正データを取得する
            this._pjDeviceNative.RmiaSettingReader_ReadWarpDataMem(this._pjDeviceHandle, this._IRmiaSettingReader, iiaFmpOutput.IIAPjDevice.IRmiaProjector, ref rmiaWarpSendParam, ref pIRmiaGeoAdjustInfo);

            // 受け取った幾何補正データの情報を、IIAWarpDataへ書き込む
            return LoadWarpDataFromGeoAdjustInfo(pIRmiaGeoAdjustInfo);
        }

        /// <summary>
        /// 幾何補正データReadRAM
        /// </summary>
        public IIAWarpData ReadWarpDataRAM(IIAFmpOutput iiaFmpOutput, PjStorageType storageType)
        {
            // 受け取る情報のポインタ
            IntPtr pIRmiaGeoAdjustInfo = this._pjDeviceNative.CreateRmiaGeoAdjustInfo(this._pjDeviceHandle);

            // 要求する情報
            RmiaWarpSendParam rmiaWarpSendParam = new RmiaWarpSendParam();
            // Same steps as ReadWarpDataMem, but it reads through ReadWarpDataTemp and passes the
            // request by value.
            rmiaWarpSendParam.PjStorage = storageType;

            // 情報の初期化
            this._pjDeviceNative.RmiaGeoAdjustInfo_Initialize(this._pjDeviceHandle, pIRmiaGeoAdjustInfo, 0, "");

            // 幾何補正データを取得する
            this._pjDeviceNative.RmiaSettingReader_ReadWarpDataTemp(this._pjDeviceHandle, this._IRmiaSettingReader, iiaFmpOutput.IIAPjDevice.IRmiaProjector, rmiaWarpSendParam, ref pIRmiaGeoAdjustInfo);

            // 受け取った幾何補正データの情報を、IIAWarpDataへ書き込む
            return LoadWarpDataFromGeoAdjustInfo(pIRmiaGeoAdjustInfo);
        }

        /// <summary>
        /// RmiaGeoAdjustInfoからWarpDataへ変換
        /// </summary>
        IIAWarpData LoadWarpDataFromGeoAdjustInfo(IntPtr IRmiaGeoAdjustInfo)
        {
            // The three colour planes come from separate tags: the single-mode tag supplies red,
            // and the primary G and B tags supply green and blue.
            IIAWarpData warpData = new IIAWarpData();

            Int32 verNum = 0;
            Int32 horNum = 0;
            RmiaPosition2D position = new RmiaPosition2D();

            IntPtr otherScreenTagR = this._pjDeviceNative.RmiaGeoAdjustInfo_GetOtherScreen(this._pjDeviceHandle, IRmiaGeoAdjustInfo, (int)RmiaGeoColorMode.RMIA_GEO_CS_MODE_SINGLE);
            IntPtr otherScreenTagG = this._pjDeviceNative.RmiaGeoAdjustInfo_GetOtherScreen(this._pjDeviceHandle, IRmiaGeoAdjustInfo, (int)RmiaGeoColorMode.RMIA_GEO_CS_MODE_PRIMALY_G);
            IntPtr otherScreenTagB = this._pjDeviceNative.RmiaGeoAdjustInfo_GetOtherScreen(this._pjDeviceHandle, IRmiaGeoAdjustInfo, (int)RmiaGeoColorMode.RMIA_GEO_CS_MODE_PRIMALY_B);

            // The info handle and the three tag handles are all kept on the result.
            // SetGeoAdjustInfoFromIIAWarpData later reuses the info handle instead of creating a
            // new one.
            warpData.IRmiaGeoAdjustInfo = IRmiaGeoAdjustInfo;
            warpData.IRmiaGeoOtherScreenTagR = otherScreenTagR;
            warpData.IRmiaGeoOtherScreenTagG = otherScreenTagG;
            warpData.IRmiaGeoOtherScreenTagB = otherScreenTagB;

            // Grid size is read from the red tag only and used for all three planes.
            this._pjDeviceNative.RmiaGeoOtherScreenTag_GetUnitSize(_pjDeviceHandle, otherScreenTagR, ref horNum, ref verNum);
            warpData.GridSizeHor = horNum;
            warpData.GridSizeVer = verNum;       // メッシュの数（垂直）

            // The outer loop runs horizontally and the inner loop vertically, but the arrays are
            // indexed [vertical, horizontal]. Nothing allocates the arrays here, so they must
            // already hold at least verNum × horNum. Example: 3 horizontal by 2 vertical gives 6
            // positions per plane and 18 native reads.
            for (int j = 0; j < horNum; j++)
            {
                for (int i = 0; i < verNum; i++)
                {
                    // One position variable is passed by reference for every read, and each result
                    // is stored before the next read overwrites it.
                    this._pjDeviceNative.RmiaGeoOtherScreenTag_GetScreenPos(this._pjDeviceHandle, otherScreenTagR, i, j, ref position);
                    warpData.WarpDataR[i, j] = position;

                    this._pjDeviceNative.RmiaGeoOtherScreenTag_GetScreenPos(this._pjDeviceHandle, otherScreenTagG, i, j, ref position);
                    warpData.WarpDataG[i, j] = position;

                    this._pjDeviceNative.RmiaGeoOtherScreenTag_GetScreenPos(this._pjDeviceHandle, otherScreenTagB, i, j, ref position);
                    warpData.WarpDataB[i, j] = position;
                }
            }

            return warpData;        }

        /// <summary>
        /// 幾何補正データWriteメモリ
        /// </summary>
        public void WriteWarpDataMem(IIAFmpOutput iiaFmpOutput, PjStorageType storageType, IIAWarpData warpData)
        {
            // 送信する情報
            RmiaWarpSendParam rmiaWarpSendParam = new RmiaWarpSendParam();
            // The grid is first written into the native info and then sent through the shared
            // sender with the chosen storage. This variant uses SendWarpDataMem.
            rmiaWarpSendParam.PjStorage = storageType;

            // warpDataから送信データにデータを移す
            SetGeoAdjustInfoFromIIAWarpData(warpData);

            this._pjDeviceNative.RmiaSettingSender_SendWarpDataMem(this._pjDeviceHandle, this._IRmiaSettingSender, iiaFmpOutput.IIAPjDevice.IRmiaProjector, rmiaWarpSendParam, warpData.IRmiaGeoAdjustInfo);
        }

        /// <summary>
        /// 幾何補正データWriteRAM
        /// </summary>
        public void WriteWarpDataRAM(IIAFmpOutput iiaFmpOutput, PjStorageType storageType, IIAWarpData warpData)
        {
            // 送信する情報
            RmiaWarpSendParam rmiaWarpSendParam = new RmiaWarpSendParam();
            // Identical to WriteWarpDataMem, except that the send goes through SendWarpDataTemp.
            rmiaWarpSendParam.PjStorage = storageType;

            // warpDataから送信データにデータを移す
            SetGeoAdjustInfoFromIIAWarpData(warpData);

            this._pjDeviceNative.RmiaSettingSender_SendWarpDataTemp(this._pjDeviceHandle, this._IRmiaSettingSender, iiaFmpOutput.IIAPjDevice.IRmiaProjector, rmiaWarpSendParam, warpData.IRmiaGeoAdjustInfo);
        }  
        
        /// <summary>
        /// IIAWarpDataからRmiaGeoAdjustInfoへ変換
        /// </summary>
        void SetGeoAdjustInfoFromIIAWarpData(IIAWarpData warpData)
        {
            // 構造体への初期化処理がなければ、新規生成
            if (warpData.IRmiaGeoAdjustInfo == IntPtr.Zero)
            {
                // A warp object that never came from a read has no native info yet, so one is
                // created and initialised. Otherwise the info from the earlier read is reused and
                // its tags overwritten.
                warpData.IRmiaGeoAdjustInfo = this._pjDeviceNative.CreateRmiaGeoAdjustInfo(this._pjDeviceHandle);
                this._pjDeviceNative.RmiaGeoAdjustInfo_Initialize(_pjDeviceHandle, warpData.IRmiaGeoAdjustInfo, 0, "");
            }

            // Uses the same single/G/B to R/G/B mapping as the read, so each plane goes back to
            // the tag it came from.
            IntPtr otherScreenTagR = this._pjDeviceNative.RmiaGeoAdjustInfo_GetOtherScreen(this._pjDeviceHandle, warpData.IRmiaGeoAdjustInfo, (int)RmiaGeoColorMode.RMIA_GEO_CS_MODE_SINGLE);
            IntPtr otherScreenTagG = this._pjDeviceNative.RmiaGeoAdjustInfo_GetOtherScreen(this._pjDeviceHandle, warpData.IRmiaGeoAdjustInfo, (int)RmiaGeoColorMode.RMIA_GEO_CS_MODE_PRIMALY_G);
            IntPtr otherScreenTagB = this._pjDeviceNative.RmiaGeoAdjustInfo_GetOtherScreen(this._pjDeviceHandle, warpData.IRmiaGeoAdjustInfo, (int)RmiaGeoColorMode.RMIA_GEO_CS_MODE_PRIMALY_B);

            // Each tag is initialised before any positions are written into it.
            this._pjDeviceNative.RmiaGeoOtherScreenTag_Initialize(_pjDeviceHandle, otherScreenTagR);
            this._pjDeviceNative.RmiaGeoOtherScreenTag_Initialize(_pjDeviceHandle, otherScreenTagG);
            this._pjDeviceNative.RmiaGeoOtherScreenTag_Initialize(_pjDeviceHandle, otherScreenTagB);

            // Here the vertical loop is outer, the reverse of the read, but the [vertical,
            // horizontal] layout matches. A read followed by a write therefore returns each point
            // to the same grid cell. GridSizeVer and GridSizeHor decide how many points are
            // written.
            for (int i = 0; i < warpData.GridSizeVer; i++)
            {
                for (int j = 0; j < warpData.GridSizeHor; j++)
                {
                    this._pjDeviceNative.RmiaGeoOtherScreenTag_SetScreenPos(this._pjDeviceHandle, otherScreenTagR, i, j, warpData.WarpDataR[i, j]);
                    this._pjDeviceNative.RmiaGeoOtherScreenTag_SetScreenPos(this._pjDeviceHandle, otherScreenTagG, i, j, warpData.WarpDataG[i, j]);
                    this._pjDeviceNative.RmiaGeoOtherScreenTag_SetScreenPos(this._pjDeviceHandle, otherScreenTagB, i, j, warpData.WarpDataB[i, j]);
                }
            }
        }

        /// <summary>
        /// マスクデータ読出し
        /// </summary>
        public IIAMaskData ReadMaskData(IIAFmpOutput iiaFmpOutput, PjStorageType storageType)
        {
            // Reads two native objects, the mask line and the mask frame. Both handles are kept on
            // the result so WriteMaskData can send them back.
            IIAMaskData maskData = new IIAMaskData();

            // 構造体新規生成
            IntPtr pIRmiaGeoMaskLine = this._pjDeviceNative.CreateRmiaGeoMaskLine(this._pjDeviceHandle);

            // 要求する情報
            RmiaMaskReadParam rmiaMaskReadParam = new RmiaMaskReadParam();
            // One request object serves both reads. It goes by value to the line read and by
            // reference to the frame read.
            rmiaMaskReadParam.PjStorage = storageType;

            this._pjDeviceNative.RmiaGeoMaskLine_Initialize(this._pjDeviceHandle, pIRmiaGeoMaskLine, 0, "");

            //マスクラインデータを取得する
            this._pjDeviceNative.RmiaSettingReader_ReadMaskLineData(this._pjDeviceHandle, this._IRmiaSettingReader, iiaFmpOutput.IIAPjDevice.IRmiaProjector, rmiaMaskReadParam, pIRmiaGeoMaskLine);
            maskData.IRmiaGeoMaskLine = pIRmiaGeoMaskLine;

            RmiaUnitSize unitSizehor = new RmiaUnitSize();
            // The frame size is read from the line object, not the frame object.
            this._pjDeviceNative.RmiaGeoMaskLine_GetFrameSize(this._pjDeviceHandle, pIRmiaGeoMaskLine, ref unitSizehor);
            maskData.FrameSizeHor = unitSizehor.HorSize;
            maskData.FrameSizeVer = unitSizehor.VerSize;

            Boolean availableBitmap = false;
            Boolean availableLine = false;
            Boolean bitmapInvertON = false;
            Boolean LineInvertON = false;

            // The four availability and invert flags come back together from a single call on the
            // line object.
            this._pjDeviceNative.RmiaGeoMaskLine_GetMaskFuncInfo(this._pjDeviceHandle, pIRmiaGeoMaskLine, ref availableBitmap, ref availableLine, ref bitmapInvertON, ref LineInvertON);
            maskData.IsAvailableBitmapMask = availableBitmap;
            maskData.IsAvailableLineMask = availableLine;
            maskData.IsBitmapInvertON = bitmapInvertON;
            maskData.IsLineInvertON = LineInvertON;

            // Exactly four line masks are read, indices 0 to 3, and each is added whether or not
            // it is marked available.
            for (int i = 0; i < 4; i++)
            {
                Boolean isAvailable = false;

                RmiaPosition2D startPos = new RmiaPosition2D();
                RmiaPosition2D EndPos = new RmiaPosition2D();
                
                this._pjDeviceNative.RmiaGeoMaskLine_GetLineInfo(this._pjDeviceHandle, pIRmiaGeoMaskLine, i, ref isAvailable, ref startPos, ref EndPos);
                IIALineMaskInfo iiaLineMaskInfo = new IIALineMaskInfo();
                iiaLineMaskInfo.isAvailable = isAvailable;
                iiaLineMaskInfo.StartPos = startPos;
                iiaLineMaskInfo.EndPos = EndPos;
                maskData.LineMaskList.Add(iiaLineMaskInfo);
            }

            // The frame object is created and initialised the same way as the line object, just
            // before its own read.
            IntPtr pIRmiaGeoMaskFrame = this._pjDeviceNative.CreateRmiaGeoMaskFrame(this._pjDeviceHandle);
            this._pjDeviceNative.RmiaGeoMaskFrame_Initialize(this._pjDeviceHandle, pIRmiaGeoMaskFrame, 0, "");

            //マスクフレームデータを取得する
            this._pjDeviceNative.RmiaSettingReader_ReadMaskFrameData(this._pjDeviceHandle, this._IRmiaSettingReader, iiaFmpOutput.IIAPjDevice.IRmiaProjector, ref rmiaMaskReadParam, pIRmiaGeoMaskFrame);
            maskData.IRmiaGeoMaskFrame = pIRmiaGeoMaskFrame;

            RmiaUnitSize unitSize = new RmiaUnitSize();
            int length = 0;

            // The frame data is read in two steps. The size query returns the unit size and a byte
            // length, and an unmanaged buffer of that length is allocated. The access call then
            // fills the buffer and updates length to what it wrote.
            this._pjDeviceNative.RmiaGeoMaskFrame_GetMaskFrameDataSize(this._pjDeviceHandle, pIRmiaGeoMaskFrame, ref unitSize, ref length);
            IntPtr maskFrameData = Marshal.AllocHGlobal(length);
            this._pjDeviceNative.RmiaGeoMaskFrame_AccessMaskInfo(this._pjDeviceHandle, pIRmiaGeoMaskFrame, ref unitSize, maskFrameData, length, ref length);

            // Only the final length bytes are copied and appended one by one to MaskFrameData, and
            // the unmanaged buffer is freed afterwards. Example: a final length of 12 appends 12
            // bytes.
            byte[] data = new byte[length];
            Marshal.Copy(maskFrameData, data, 0, length);
            for (int i = 0; i < length; i++)
            {
                maskData.MaskFrameData.Add(data[i]);
            }
            Marshal.FreeHGlobal(maskFrameData);

            return maskData;
        }
   
        /// <summary>
        /// マスクデータWriteメモリ
        /// </summary>
        public void WriteMaskData(IIAFmpOutput iiaFmpOutput, PjStorageType storageType, IntPtr pIRmiaGeoMaskLine, IntPtr pIRmiaGeoMaskFrame)
        {
            // 送信する情報
            RmiaMaskSendParam rmiaWarpSendParam = new RmiaMaskSendParam();
            // One parameter object with the chosen storage is used for both sends: line data
            // first, then frame data.
            rmiaWarpSendParam.PjStorage = storageType;
            this._pjDeviceNative.RmiaSettingSender_SendMaskLineData(this._pjDeviceHandle, this._IRmiaSettingSender, iiaFmpOutput.IIAPjDevice.IRmiaProjector, rmiaWarpSendParam, pIRmiaGeoMaskLine);
            this._pjDeviceNative.RmiaSettingSender_SendMaskFrameData(this._pjDeviceHandle, this._IRmiaSettingSender, iiaFmpOutput.IIAPjDevice.IRmiaProjector, rmiaWarpSendParam, pIRmiaGeoMaskFrame);
        }

        /// <summary>
        /// ユニフォーミティデータ読出し
        /// </summary>
        public IIAUniformityData ReadUniformityData(IIAFmpOutput iiaFmpOutput)
        {
            // Gradient and flexible uniformity data are read into two newly created and
            // initialised native objects, and both handles are kept for WriteUniformityData.
            // Neither read takes a storage parameter.
            IIAUniformityData uniformityData = new IIAUniformityData();

            //グラデーション補正データ（構造体新規生成）
            IntPtr pIRmiaGeoUniformityGradient = this._pjDeviceNative.CreateRmiaGeoUniformityGradient(_pjDeviceHandle);
            this._pjDeviceNative.RmiaGeoUniformityGradient_Initialize(_pjDeviceHandle, pIRmiaGeoUniformityGradient, 0, "");
            this._pjDeviceNative.RmiaSettingReader_ReadUniformityGCData(this._pjDeviceHandle, this._IRmiaSettingReader, iiaFmpOutput.IIAPjDevice.IRmiaProjector, ref pIRmiaGeoUniformityGradient);
            uniformityData.IRmiaGeoUniformityGradient = pIRmiaGeoUniformityGradient;

            RmiaColorWRGB VerRamp = new RmiaColorWRGB();
            RmiaColorWRGB HorRamp = new RmiaColorWRGB();
            // The vertical and horizontal ramp colours come back together from one call.
            this._pjDeviceNative.RmiaGeoUniformityGradient_GetGradientInfo(this._pjDeviceHandle, pIRmiaGeoUniformityGradient, ref VerRamp, ref HorRamp);
            uniformityData.GradientColorVer = VerRamp;
            uniformityData.GradientColorHor = HorRamp;

            //フレキシブル補正データ
            IntPtr pIRmiaGeoUniformityFlexible = this._pjDeviceNative.CreateRmiaGeoUniformityFlexible(_pjDeviceHandle);
            this._pjDeviceNative.RmiaGeoUniformityFlexible_Initialize(this._pjDeviceHandle, pIRmiaGeoUniformityFlexible, 0, "");
            this._pjDeviceNative.RmiaSettingReader_ReadUniformityFCData(this._pjDeviceHandle, this._IRmiaSettingReader, iiaFmpOutput.IIAPjDevice.IRmiaProjector, ref pIRmiaGeoUniformityFlexible);
            uniformityData.IRmiaGeoUniformityFlexible = pIRmiaGeoUniformityFlexible;

            Boolean isAvailableFlexibleMode = false;
            // The flexible-mode flag is read before the size query and stored on the result on its
            // own.
            this._pjDeviceNative.RmiaGeoUniformityFlexible_GetFlexibleMode(this._pjDeviceHandle, pIRmiaGeoUniformityFlexible, ref isAvailableFlexibleMode);
            uniformityData.IsAvailFlexibleMode = isAvailableFlexibleMode;

            RmiaRect rect = new RmiaRect();
            Int64 length = 0;
            // The size query gives a rectangle and an entry count, and the array is sized from
            // that count. The fill call then reports in resultLength how many entries it wrote.
            this._pjDeviceNative.RmiaGeoUniformityFlexible_GetFlexibleInfoSize(this._pjDeviceHandle, pIRmiaGeoUniformityFlexible, ref rect, ref length);

            RmiaColorFloatRGB[] floatRGB = new RmiaColorFloatRGB[length];
            Int64 resultLength = 0;
            this._pjDeviceNative.RmiaGeoUniformityFlexible_GetFlexibleInfo(this._pjDeviceHandle, pIRmiaGeoUniformityFlexible, ref rect, floatRGB, length, ref resultLength);

            // One flexible entry is added per written colour, and all of them share the same
            // rectangle. Example: a resultLength of 4 yields four entries with identical
            // ChangeRange values and their own colours.
            for (int i = 0; i < resultLength; i++)
            {
                IIAFlexibleInfo flexibleInfo = new IIAFlexibleInfo();
                flexibleInfo.ChangeRange = rect;
                flexibleInfo.ColorFloat = floatRGB[i];
                uniformityData.FlexibleList.Add(flexibleInfo);
            }

            return uniformityData;
        }

        /// <summary>
        /// ユニフォーミティデータ書込みメモリ
        /// </summary>
        public void WriteUniformityData(IIAFmpOutput iiaFmpOutput, IntPtr pIRmiaGeoUniformityGradient, RmiaUniformitySendParam flexibleParam, IntPtr pIRmiaGeoUniformityFlexible)
        {
            // 情報を書込む
            this._pjDeviceNative.RmiaSettingSender_SendUniformityGCData(this._pjDeviceHandle, this._IRmiaSettingSender, iiaFmpOutput.IIAPjDevice.IRmiaProjector, pIRmiaGeoUniformityGradient);
            // Gradient data is sent first with no parameter, then flexible data with
            // flexibleParam.
            this._pjDeviceNative.RmiaSettingSender_SendUniformityFCData(this._pjDeviceHandle, this._IRmiaSettingSender, iiaFmpOutput.IIAPjDevice.IRmiaProjector, flexibleParam, pIRmiaGeoUniformityFlexible);
        }

        /// <summary>
        /// エッジブレンディング系データ読出し
        /// </summary>
        public IIAEdgeBlendData ReadEdgeBlendData(IIAFmpOutput iiaFmpOutput)
        {
            // Edge-blend data is read into a new adjust-info object, the same native type the warp
            // reads use.
            IIAEdgeBlendData edgeBlendData = new IIAEdgeBlendData();

            IntPtr pIRmiaGeoAdjustInfo = this._pjDeviceNative.CreateRmiaGeoAdjustInfo(this._pjDeviceHandle);
            this._pjDeviceNative.RmiaGeoAdjustInfo_Initialize(this._pjDeviceHandle, pIRmiaGeoAdjustInfo, 0, "");

            //エッジブレンディングデータを取得する
            this._pjDeviceNative.RmiaSettingReader_ReadEdgeBlendingData(this._pjDeviceHandle, this._IRmiaSettingReader, iiaFmpOutput.IIAPjDevice.IRmiaProjector, pIRmiaGeoAdjustInfo);
            edgeBlendData.IRmiaGeoAdjustInfo = pIRmiaGeoAdjustInfo;

            RmiaGeoEdgeBlendSettingTag giSettingTag = new RmiaGeoEdgeBlendSettingTag();
            RmiaGeoEdgeBlendLocationTag eBLocationTag = new RmiaGeoEdgeBlendLocationTag();
            RmiaGeoEdgeBlendBrightInsideTag eBBrightInsideTag = new RmiaGeoEdgeBlendBrightInsideTag();
            RmiaGeoEdgeBlendGammaDataTag eBGammaDataTag = new RmiaGeoEdgeBlendGammaDataTag();

            // All four edge-blend tags come out of one call and are stored on the result.
            this._pjDeviceNative.RmiaGeoAdjustInfo_GetEdgeBlendInfo(this._pjDeviceHandle, pIRmiaGeoAdjustInfo, ref giSettingTag, ref eBLocationTag, ref eBBrightInsideTag, ref eBGammaDataTag);
            edgeBlendData.EBSettingTag = giSettingTag;
            edgeBlendData.EBLocationTag = eBLocationTag;
            edgeBlendData.EBBrightInsideTag = eBBrightInsideTag;
            edgeBlendData.EBGammaDataTag = eBGammaDataTag;

            return edgeBlendData;
        }

        /// <summary>
        /// エッジブレンディング系データ書込みメモリ
        /// </summary>
        public void WriteEdgeBlendData(IIAFmpOutput iiaFmpOutput, IntPtr pIRmiaGeoAdjustInfo, bool isBlackflag)
        {
            // Only the handle is sent, and nothing is rebuilt here from the tag values. Any
            // changes must therefore already be in the native object.
            this._pjDeviceNative.RmiaSettingSender_SendEdgeBlendingData(this._pjDeviceHandle, this._IRmiaSettingSender, iiaFmpOutput.IIAPjDevice.IRmiaProjector, pIRmiaGeoAdjustInfo);
        }

        /// <summary>
        /// カラーデータ読出し
        /// </summary>
        public IIAColorData ReadColorData(IIAFmpOutput iiaFmpOutput)
        {
            // Colour matching data is read into a new colour-info object, whose handle the result
            // keeps for WriteColorData.
            IIAColorData colorData = new IIAColorData();

            //カラーマッチングデータ（構造体新規生成）
            IntPtr pIRmiaGeoColorInfo = this._pjDeviceNative.CreateRmiaGeoColorInfo(this._pjDeviceHandle);
            this._pjDeviceNative.RmiaGeoColorInfo_Initialize(this._pjDeviceHandle, pIRmiaGeoColorInfo, 0, "");
            this._pjDeviceNative.RmiaSettingReader_ReadColorData(this._pjDeviceHandle, this._IRmiaSettingReader, iiaFmpOutput.IIAPjDevice.IRmiaProjector, pIRmiaGeoColorInfo);
            colorData.IRmiaGeoColorInfo = pIRmiaGeoColorInfo;

            RmiaGeoColorMatchingTag colorMatchingTag = new RmiaGeoColorMatchingTag();
            this._pjDeviceNative.RmiaGeoColorInfo_GetColorMatching(this._pjDeviceHandle, pIRmiaGeoColorInfo, ref colorMatchingTag);
            colorData.ColorMatchingTag = colorMatchingTag;

            return colorData;
        }

        /// <summary>
        /// カラーデータ書込みメモリ
        /// </summary>
        public void WriteColorData(IIAFmpOutput iiaFmpOutput, IntPtr pIRmiaGeoColorInfo)
        {
            this._pjDeviceNative.RmiaSettingSender_SendColorData(this._pjDeviceHandle, this._IRmiaSettingSender, iiaFmpOutput.IIAPjDevice.IRmiaProjector, pIRmiaGeoColorInfo);
        }

        /// <summary>
        /// ホワイトバランスデータ読出し
        /// </summary>
        public IIAWhiteBalanceData ReadWhiteBalanceData(IIAFmpOutput iiaFmpOutput)
        {
            // Uses the same colour-info type as ReadColorData, but reads white-balance data and
            // passes the handle by reference. It stores the picture tag instead of the matching
            // tag.
            IIAWhiteBalanceData wbData = new IIAWhiteBalanceData();

            //ホワイトバランスデータ（構造体新規生成）
            IntPtr pIRmiaGeoColorInfo = this._pjDeviceNative.CreateRmiaGeoColorInfo(this._pjDeviceHandle);
            this._pjDeviceNative.RmiaGeoColorInfo_Initialize(this._pjDeviceHandle, pIRmiaGeoColorInfo, 0, "");
            this._pjDeviceNative.RmiaSettingReader_ReadWhiteBalanceData(this._pjDeviceHandle, this._IRmiaSettingReader, iiaFmpOutput.IIAPjDevice.IRmiaProjector, ref pIRmiaGeoColorInfo);
            wbData.IRmiaGeoColorInfo = pIRmiaGeoColorInfo;

            RmiaGeoPictureTag tag = new RmiaGeoPictureTag();
            this._pjDeviceNative.RmiaGeoColorInfo_GetPicture(this._pjDeviceHandle, pIRmiaGeoColorInfo, ref tag);
            wbData.PictureTag = tag;

            return wbData;
        }

        /// <summary>
        /// ホワイトバランスデータ書込みメモリ
        /// </summary>
        public void WriteWhiteBalanceData(IIAFmpOutput iiaFmpOutput, IntPtr pIRmiaGeoColorInfo)
        {
            this._pjDeviceNative.RmiaSettingSender_SendWhiteBalanceData(_pjDeviceHandle, _IRmiaSettingSender, iiaFmpOutput.IIAPjDevice.IRmiaProjector, pIRmiaGeoColorInfo);
        }

        /// <summary>
        /// ブラックレベルデータ読出し
        /// </summary>
        public IIABlackLevelData ReadBlackLevelData(IIAFmpOutput iiaFmpOutput)
        {
            // Black-level reads take an outside-brightness tag along with the edge-blend tags. A
            // separate black-level location tag then comes from the same native object.
            IIABlackLevelData blData = new IIABlackLevelData();

            //ブラックレベルデータ（構造体新規生成）
            IntPtr pIRmiaGeoBlackLevelInfo = this._pjDeviceNative.CreateRmiaGeoBlackLevelInfo(this._pjDeviceHandle);
            this._pjDeviceNative.RmiaGeoBlackLevelInfo_Initialize(this._pjDeviceHandle, pIRmiaGeoBlackLevelInfo, 0, "");
            this._pjDeviceNative.RmiaSettingReader_ReadEdgeBlendingBLKData(this._pjDeviceHandle, this._IRmiaSettingReader, iiaFmpOutput.IIAPjDevice.IRmiaProjector, pIRmiaGeoBlackLevelInfo);
            blData.IRmiaGeoBlackLevelInfo = pIRmiaGeoBlackLevelInfo;

            RmiaGeoEdgeBlendSettingTag giSettingTag = new RmiaGeoEdgeBlendSettingTag();
            RmiaGeoEdgeBlendLocationTag eBLocationTag = new RmiaGeoEdgeBlendLocationTag();
            RmiaGeoEdgeBlendBrightInsideTag eBBrightInsideTag = new RmiaGeoEdgeBlendBrightInsideTag();
            RmiaGeoEdgeBlendBrightOutsideTag eBBrightOutsideTag = new RmiaGeoEdgeBlendBrightOutsideTag();

            this._pjDeviceNative.RmiaGeoBlackLevelInfo_GetEdgeBlendInfo(this._pjDeviceHandle, pIRmiaGeoBlackLevelInfo, ref giSettingTag, ref eBLocationTag, ref eBBrightInsideTag, ref eBBrightOutsideTag);
            blData.EBSettingTag = giSettingTag;
            blData.EBLocationTag = eBLocationTag;
            blData.EBBrightInsideTag = eBBrightInsideTag;
            blData.EBBrightOutsideTag = eBBrightOutsideTag;

            RmiaGeoBlackLevelLocationTag blLocationTag = new RmiaGeoBlackLevelLocationTag();

            this._pjDeviceNative.RmiaGeoBlackLevelInfo_GetGeoBlackLevelInfo(this._pjDeviceHandle, pIRmiaGeoBlackLevelInfo, ref blLocationTag);
            blData.BLLocationTag = blLocationTag;

            return blData;
        }

        /// <summary>
        /// ブラックレベルデータ書込みメモリ
        /// </summary>
        public void WriteBlackLevelData(IIAFmpOutput iiaFmpOutput, IntPtr pIRmiaGeoBlackLevelInfo, bool isBlackflag)
        {
            // The handle and isBlackflag are both passed through to the sender.
            this._pjDeviceNative.RmiaSettingSender_SendEdgeBlendingBLKData(_pjDeviceHandle, _IRmiaSettingSender, iiaFmpOutput.IIAPjDevice.IRmiaProjector, pIRmiaGeoBlackLevelInfo, isBlackflag);
        }


        public void ColorMatching_SetPngData(string szOutFilePath, byte[] bytes, uint dataSize)
        {
            // The PNG bytes, their size and the output path go to the FMP library unchanged.
            this._fmpDeviceNative.ColorMatching_SetPngData(this._fmpDeviceHandle, szOutFilePath, bytes, dataSize);
        }

        public void ColorMatching_GetPngData(string szOutFilePath, byte[] bytes, uint dataSize, ref uint resSize)
        {
            // Despite the wrapper's name, this calls ColorImageManager_GetPngData. resSize is
            // filled by the library.
            this._fmpDeviceNative.ColorImageManager_GetPngData(this._fmpDeviceHandle, szOutFilePath, bytes, dataSize, ref resSize);
        }

        public void SetDispGridAll(IIAFmpOutput iiaFmpOutput, IIAPjCmdValueSet valueSet, int hor, int ver, int color)
        {
            // valueSet goes by reference, and the grid counts and colour are forwarded without
            // checks; SetDispCursorAll does the same with a position and kind.
            this._fmpDeviceNative.FmpCmdExecute_SetDispGridAll(this._fmpDeviceHandle, iiaFmpOutput.IFmpOutput, ref valueSet, hor, ver, color);
        }

        public void SetDispCursorAll(IIAFmpOutput iiaFmpOutput, IIAPjCmdValueSet valueSet, int positionX, int positionY, int kind)
        {
            this._fmpDeviceNative.FmpCmdExecute_SetDispCursorAll(this._fmpDeviceHandle, iiaFmpOutput.IFmpOutput, ref valueSet, positionX, positionY, kind);
        }

        public void SetGeoGridPoint(IIAFmpOutput iiaFmpOutput, int horCount, int verCount, byte[] pointInfo)
        {
            // The point bytes go to the library together with the horizontal and vertical counts,
            // neither of which is derived from the array here.
            this._fmpDeviceNative.FmpCmdExecute_SetGeoGridPoint(this._fmpDeviceHandle, iiaFmpOutput.IFmpOutput, horCount, verCount, pointInfo);
        }

        public void SetDispCursorCameraLink(IIAFmpOutput iiaFmpOutput, IIAPjCmdValueSet valueSet, IIACameraLinkCursor[] cursor, uint num)
        {
            // num is passed separately from the cursor array and is not derived from its length.
            this._fmpDeviceNative.FmpCmdExecute_SetDispCursorCameraLink(this._fmpDeviceHandle, iiaFmpOutput.IFmpOutput, ref valueSet, cursor, num);
        }

        public void SetPanelOuterFrameCameraLink(IIAFmpOutput iiaFmpOutput, IIAPjCmdValueSet valueSet)
        {
            this._fmpDeviceNative.FmpCmdExecute_SetPanelOuterFrameCameraLink(this._fmpDeviceHandle, iiaFmpOutput.IFmpOutput, ref valueSet);
        }

        public IIAPjCmdValueSet GetCustomCommand(VisualProtocolTypes visualProtocolTypes, string functionName, string commandName, IIAFmpOutput iiaFmpOutput)
        {
            IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();

            // The protocol type enum is cast to int. functionName and commandName select the
            // command, and its value comes back through valueSet.
            this._fmpDeviceNative.FmpCmdExecute_GetCustomCommand(this._fmpDeviceHandle, iiaFmpOutput.IFmpOutput, (int)visualProtocolTypes, functionName, commandName, ref valueSet);

            return valueSet;
        }

        public int GetCustomCommandParamString(VisualProtocolTypes visualProtocolTypes, string functionName, string commandName, IIAFmpOutput iiaFmpOutput, out string paramValue)
        {
            // The method returns 0 whatever the call does. The parameter text reaches the caller
            // only through paramValue.
            int result = 0;

            this._fmpDeviceNative.FmpCmdExecute_GetCustomCommandParamString(this._fmpDeviceHandle, iiaFmpOutput.IFmpOutput, (int)visualProtocolTypes, functionName, commandName, out paramValue);

            return result;
        }

        public void SetCustomCommand(IIAFmpOutput iiaFmpOutput, VisualProtocolTypes visualProtocolTypes, string functionName, string commandName, IIAPjCmdValueSet valueSet)
        {
            this._fmpDeviceNative.FmpCmdExecute_SetCustomCommand(this._fmpDeviceHandle, iiaFmpOutput.IFmpOutput, (int)visualProtocolTypes, functionName, commandName, ref valueSet);
        }

        public void SetIntValueCommand(IIAFmpOutput iiaFmpOutput, VisualProtocolTypes visualProtocolTypes, string functionName, string commandName, int intValue)
        {
            // Same command addressing as SetCustomCommand, but a plain int value is sent instead
            // of a value set.
            this._fmpDeviceNative.FmpCmdExecute_SetIntValueCommand(this._fmpDeviceHandle, iiaFmpOutput.IFmpOutput, (int)visualProtocolTypes, functionName, commandName, intValue);
        }

        public void CommonUtility_DeCryptText(byte[] inBuff, int inBuffLen, byte[] outBuff, ref int outBuffLen)
        {
            // The crypt helpers take no library handle and forward the buffers unchanged.
            // outBuffLen is passed by reference, so after the call it holds whatever the library
            // leaves there.
            this._fmpDeviceNative.CommonUtility_DeCryptText(inBuff, inBuffLen, outBuff, ref outBuffLen);
        }

        public void CommonUtility_CryptText(byte[] inBuff, int inBuffLen, byte[] outBuff, ref int outBuffLen)
        {
            this._fmpDeviceNative.CommonUtility_CryptText(inBuff, inBuffLen, outBuff, ref outBuffLen);
        }

        public void CommonUtility_DeCryptTextAES(byte[] inBuff, int inBuffLen, byte[] outBuff, ref int outBuffLen)
        {
            this._fmpDeviceNative.CommonUtility_DeCryptTextAES(inBuff, inBuffLen, outBuff, ref outBuffLen);
        }

        public void CommonUtility_CryptTextAES(byte[] inBuff, int inBuffLen, byte[] outBuff, ref int outBuffLen, int funcMode)
        {
            // funcMode is forwarded only in this AES encrypt variant.
            this._fmpDeviceNative.CommonUtility_CryptTextAES(inBuff, inBuffLen, outBuff, ref outBuffLen, funcMode);
        }

        public void SetDRServerDeviceID(IntPtr phIFmpDevice, DeviceIDSet deviceIdSet)
        {
            // Every DR method passes the static CMSDeviceServicefmpDeviceHandle, not this
            // instance's handle, along with a raw device handle from the caller.
            this._fmpDeviceNative.FmpDR_SetDeviceID(CMSDeviceServicefmpDeviceHandle, phIFmpDevice, deviceIdSet);
        }

        public void GetDRServerDeviceID(IntPtr phIFmpDevice, ref DeviceIDSet deviceIdSet)
        {
            this._fmpDeviceNative.FmpDR_GetDeviceID(CMSDeviceServicefmpDeviceHandle, phIFmpDevice, ref deviceIdSet);
        }

        public void GetSystemTime(IntPtr phIFmpDevice, string commandID, long llCurrentTime, ref DRResponse drResponse)
        {
            // llCurrentTime goes out to the library, and the reply comes back in drResponse.
            this._fmpDeviceNative.FmpDR_GetSystemTime(CMSDeviceServicefmpDeviceHandle, phIFmpDevice, commandID, llCurrentTime, ref drResponse);
        }
        public void SelectPlayList(IntPtr phIFmpDevice, string commandID, string szPlayListId)
        {

            this._fmpDeviceNative.FmpDR_SelectPlayList(CMSDeviceServicefmpDeviceHandle, phIFmpDevice, commandID, szPlayListId);
        }
        public void PlayPlayList(IntPtr phIFmpDevice, string commandID, Int64 dwStartTime, Int64 dwPlayPosition)
        {

            // Start time and play position are forwarded as 64-bit values without conversion;
            // stop, pause and seek do the same with their positions.
            this._fmpDeviceNative.FmpDR_PlayPlayList(CMSDeviceServicefmpDeviceHandle, phIFmpDevice, commandID, dwStartTime, dwPlayPosition);
        }
        public void StopPlayList(IntPtr phIFmpDevice, string commandID, Int64 dwPosition)
        {

            this._fmpDeviceNative.FmpDR_StopPlayList(CMSDeviceServicefmpDeviceHandle, phIFmpDevice, commandID, dwPosition);
        }
        public void PausePlayList(IntPtr phIFmpDevice, string commandID, Int64 dwPosition)
        {

            this._fmpDeviceNative.FmpDR_PausePlayList(CMSDeviceServicefmpDeviceHandle, phIFmpDevice, commandID, dwPosition);
        }
        public void SeekPlayList(IntPtr phIFmpDevice, string commandID, Int64 dwStartTime, Int64 dwPlayPosition)
        {

            this._fmpDeviceNative.FmpDR_SeekPlayList(CMSDeviceServicefmpDeviceHandle, phIFmpDevice, commandID, dwStartTime, dwPlayPosition);
        }
        public void LoopPlayList(IntPtr phIFmpDevice, string commandID, bool isLoop)
        {

            // Every playlist command carries the caller's commandID, and none of them returns
            // anything.
            this._fmpDeviceNative.FmpDR_LoopPlayList(CMSDeviceServicefmpDeviceHandle, phIFmpDevice, commandID, isLoop);
        }


        public void DisconnectToDRServer(IntPtr phIFmpDevice, string commandID)
        {
            // Sends a disconnect request under the given commandID through the same static handle.
            this._fmpDeviceNative.FmpDR_DisconnectReq(CMSDeviceServicefmpDeviceHandle, phIFmpDevice, commandID);
        }


        public ResResult RequestConnectDRServer(IIAFmpOutput iiaFmpOutput, int timeout, FmpDRInfo fmpDRInfo)
        {
            ResResult res = new ResResult();
            // The connection request carries the DR info and timeout. Its outcome comes back in
            // res, which is returned.
            this._fmpDeviceNative.FmpCgiExecute_RequestConnectDRServer(this._fmpDeviceHandle, iiaFmpOutput.IFmpOutput, fmpDRInfo, timeout, ref res);
            return res;
        }

        public ResResult GetCmsInfo(IIAFmpOutput iiaFmpOutput, ref FmpCMSDetail fmpCMSDetail)
        {
            ResResult result = new ResResult();
            // The result and the CMS detail are both filled through ref arguments.
            this._fmpDeviceNative.FmpCgiExecute_GetCmsInfo(this._fmpDeviceHandle, iiaFmpOutput.IFmpOutput, ref result, ref fmpCMSDetail);
            return result;
        }

        public string GetMasterIp(IIAFmpOutput iiaFmpOutput)
        {
            FmpInfo masterInfo = new FmpInfo();
            this._fmpDeviceNative.FmpCgiExecute_GetMasterIp(this._fmpDeviceHandle, iiaFmpOutput.IFmpOutput, ref masterInfo);

            // Only the IP address field of the master info is returned.
            return masterInfo.szIpAddress;
        }

        public void GetDeviceInfo()
        {
            // Connects with fixed connection settings and account, passing null for the five
            // remaining arguments.
            FmpDRInfo fmpDRInfo = new FmpDRInfo();
            fmpDRInfo.szIpAddress = "127.0.0.1";
            fmpDRInfo.wPortNo = 30000;
            fmpDRInfo.szUserName = "admin";
            fmpDRInfo.szPassword = "<password>";
            this._fmpDeviceNative.FmpDR_ConnectToServer(this._fmpDeviceHandle, fmpDRInfo, null, null, null, null, null);
            // Asks for up to 10 devices, with nDevices passed by reference as the capacity. The
            // list and the updated count stay local, so the caller receives nothing.
            uint nDevices = 10;
            DeviceParam[] tDevice = new DeviceParam[nDevices];
            this._fmpDeviceNative.FmpDR_GetDeviceList(this._fmpDeviceHandle, ref nDevices, tDevice);
        }

        public void GetFmpModelInfo(IIAFmpOutput iiaFmpOutput, ref IIAPjCmdValueSet valueSet)
        {
            // valueSet is both sent and filled by reference.
            this._fmpDeviceNative.FmpCmdExecute_GetFmpModelInfo(this._fmpDeviceHandle, iiaFmpOutput.IFmpOutput, ref valueSet);
        }

        public IIAConnectionStatus CheckConnectStatus(IIAFmpOutput iiaFmpOutput)
        {
            IIAConnectionStatus connectStatus = new IIAConnectionStatus();

            // The native return is compared with the three error constants in turn. Example: a
            // return equal to E_VSS_AUTH_ERROR sets that code, while 0 or any value not listed
            // falls through to CONNECTED.
            uint fmpRet = this._fmpDeviceNative.FmpCmdExecute_CheckConnectStatus(this._fmpDeviceHandle, iiaFmpOutput.IFmpOutput);

            if (fmpRet == FmpDeviceControlService.E_VSS_NO_CONNECTION)
            {
                connectStatus.ConnectStatus = FmpDeviceControlService.E_VSS_NO_CONNECTION;
            }
            else if (fmpRet == FmpDeviceControlService.E_VSS_INVALID_COMMAND)
            {
                connectStatus.ConnectStatus = FmpDeviceControlService.E_VSS_INVALID_COMMAND;
            }
            else if (fmpRet == FmpDeviceControlService.E_VSS_AUTH_ERROR)
            {
                connectStatus.ConnectStatus = FmpDeviceControlService.E_VSS_AUTH_ERROR;
            }
            else
            {
                connectStatus.ConnectStatus = IIAConnectionStatus.CONNECTED;
            }
            return connectStatus;
        }

        public int ImportObjFile(string filePath)
        {
            int success = 0;
            // Imports onto the render made in the constructor, with the last argument always 0.
            // The method returns 0 regardless of the call.
            this._imageProviderNative.ImageRender_ImportObjFile(this._imageProviderHandle, this._fmpOutPutimageRenderHandle, filePath, 0);
            return success;
        }

        public int SetBlendPngFile(string filePath)
        {
            int success = 0;
            ImageContentInfo imageContentInfo = new ImageContentInfo();

            // Only the file path is set on the content info before it goes to the render by
            // reference. The method returns 0 regardless of the call.
            imageContentInfo.szFilePath = filePath;

            this._imageProviderNative.ImageRender_SetImageFile(this._imageProviderHandle, this._fmpOutPutimageRenderHandle, ref imageContentInfo);
            return success;
        }
    }
    #endregion
}
