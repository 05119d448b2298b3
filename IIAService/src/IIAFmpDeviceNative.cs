/*
 * Binds the native IIAFmpDevice.dll through Cdecl P/Invoke declarations and exposes each entry
 * point through a public instance method. The class has no fields, so every native object lives
 * behind an IntPtr that the caller gets from an Init, Create, Setup or Get call, passes into later
 * calls, and hands to the matching Release or Finish method where this class offers one. Every
 * method except InitLibrary and the four CommonUtility text methods takes a library handle as its
 * first argument. All public methods forward their arguments unchanged, except
 * FmpCmsExecute_GetUserData and FmpCmdExecute_GetCustomCommandParamString, which supply a 128-byte
 * buffer and decode the returned bytes as UTF-8.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;

namespace LorviZa.Service
{
    /// <summary>
    /// IIAFmpDevice.dll をインポートします。
    /// </summary>
    /// <remarks>
    /// 
    /// 【ご注意】
    /// ・C#においてマルチスレッドでライブラリを呼び出すとエラーが発生します。
    ///   必ずシングルスレッドで呼び出してください。
    /// ・制御システム(C#シミュレータ含む)においてマルチスレッドでライブラリを呼び出すと正常に処理できません。
    ///   必ずシングルスレッドで呼び出してください。
    /// ・本ライブラリを読み込んだ際に、正常に処理が行われない場合があります。
    ///   必ずラッパークラスからお使いください。
    /// </remarks>
    public class IIAFmpDeviceNative
    {
        /// <summary>
        /// ライブラリで使用する機能の初期化設定(C言語)
        /// </summary>
        /// <returns></returns>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpInitLibrary", CallingConvention = CallingConvention.Cdecl)]
        private static extern System.IntPtr iiafmpInitLibrary();
    
        /// <summary>
        /// ライブラリ解放設定(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpFinishLibrary", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpFinishLibrary(System.IntPtr phFmpDeviceLib);
    
        /// <summary>
        /// ProjectorManagerSync作成処理(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <returns></returns>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpCreateFmpManagerSync", CallingConvention = CallingConvention.Cdecl)]
        private static extern System.IntPtr iiafmpCreateFmpManagerSync(System.IntPtr phFmpDeviceLib);
    
        /// <summary>
        /// ProjectorManagerSync解放処理(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phFmpManagerSync"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpReleaseFmpManagerSync", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpReleaseFmpManagerSync(System.IntPtr phFmpDeviceLib, System.IntPtr phFmpManagerSync);
    
        /// <summary>
        /// IFmpManagerの初期設定関数(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phFmpManagerSync"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpFmpManagerSync_Initialize", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpFmpManagerSync_Initialize(System.IntPtr phFmpDeviceLib, System.IntPtr phFmpManagerSync);
    
        /// <summary>
        /// FMP CGIデバイス検出関数(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phFmpManagerSync"></param>
        /// <param name="pDetectorParam"></param>
        /// <param name="id"></param>
        /// <param name="pwd"></param>
        /// <param name="portNo"></param>
        /// <returns></returns>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpFmpManagerSync_SearchFmpDevice", CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 iiafmpFmpManagerSync_SearchFmpDevice(System.IntPtr phFmpDeviceLib, System.IntPtr phFmpManagerSync, ref FpDetectorParam pDetectorParam, string id, string pwd, UInt32 portNo);
    
        /// <summary>
        /// FMP Masterデバイス検出関数(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phFmpManagerSync"></param>
        /// <param name="pDetectorParam"></param>
        /// <param name="id"></param>
        /// <param name="pwd"></param>
        /// <param name="portNo"></param>
        /// <returns></returns>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpFmpManagerSync_SearchFmpMasterDevice", CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 iiafmpFmpManagerSync_SearchFmpMasterDevice(System.IntPtr phFmpDeviceLib, System.IntPtr phFmpManagerSync, ref FpDetectorParam pDetectorParam, string id, string pwd, UInt32 portNo);
    
        /// <summary>
        /// FMP CGIデバイス情報取得関数(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phFmpManagerSync"></param>
        /// <param name="dwIdx"></param>
        /// <param name="fmpDeviceInfo"></param>
        /// <returns></returns>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpFmpManagerSync_GetDetectedFmpDevice", CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 iiafmpFmpManagerSync_GetDetectedFmpDevice(System.IntPtr phFmpDeviceLib, System.IntPtr phFmpManagerSync, UInt32 dwIdx, ref FmpDeviceInfo fmpDeviceInfo);
    
        /// <summary>
        /// IFmpManagerの終了関数(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phFmpManagerSync"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpFmpManagerSync_Finalize", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpFmpManagerSync_Finalize(System.IntPtr phFmpDeviceLib, System.IntPtr phFmpManagerSync);
    
        /// <summary>
        /// Xmlファイル格納ディレクトリを設定(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="pszXmlDirectry"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpSetXmlDirectry", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpSetXmlDirectry(System.IntPtr phFmpDeviceLib, string pszXmlDirectry);
    
        /// <summary>
        /// IFmpDeviceを初期化しIFmpManagerを取得します(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="shIpAddressNum"></param>
        /// <param name="pFmpAddressList"></param>
        /// <param name="pszNtcUserID"></param>
        /// <param name="pszNtcPassword"></param>
        /// <param name="pszPjlPassword"></param>
        /// <returns></returns>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpSetupFmpDevice", CallingConvention = CallingConvention.Cdecl)]
        private static extern System.IntPtr iiafmpSetupFmpDevice(System.IntPtr phFmpDeviceLib, Int16 shIpAddressNum, [MarshalAs(UnmanagedType.LPArray), In] VisualDeviceInfo[] pFmpAddressList, string pszNtcUserID, string pszNtcPassword, string pszPjlPassword);
    
        /// <summary>
        /// IFmpDeviceインターフェイスを削除します(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phFmpDevice"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpReleaseFmpDevice", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpReleaseFmpDevice(System.IntPtr phFmpDeviceLib, System.IntPtr phFmpDevice);
    
        /// <summary>
        /// IFmpOutputから機器情報を取得(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phFmpOutput"></param>
        /// <param name="pDeviceInfo"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpFmpOutput_GetDeviceInfo", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpFmpOutput_GetDeviceInfo(System.IntPtr phFmpDeviceLib, System.IntPtr phFmpOutput, ref VisualDeviceInfo pDeviceInfo);
    
        /// <summary>
        /// IFmpOutputを削除します(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phFmpOutput"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpReleaseFmpOutput", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpReleaseFmpOutput(System.IntPtr phFmpDeviceLib, System.IntPtr phFmpOutput);
    
        /// <summary>
        /// IIaProjectorインスタンスを作成します(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phFmpOutput"></param>
        /// <param name="modelInfo"></param>
        /// <param name="fmpSetting"></param>
        /// <returns></returns>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpCreateRmiaProjector", CallingConvention = CallingConvention.Cdecl)]
        private static extern System.IntPtr iiafmpCreateRmiaProjector(System.IntPtr phFmpDeviceLib, System.IntPtr phFmpOutput, RmiaModelInfo modelInfo, RmiaPjSetting fmpSetting);
    
        /// <summary>
        /// IFmpDeviceから機器情報を取得(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phFmpDevice"></param>
        /// <param name="pDeviceInfo"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpFmpDevice_GetDeviceInfo", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpFmpDevice_GetDeviceInfo(System.IntPtr phFmpDeviceLib, System.IntPtr phFmpDevice, ref VisualDeviceInfo pDeviceInfo);

        /// <summary>
        /// Unlike iiafmpFmpDevice_GetDeviceInfo, this entry point takes no device handle. The
        /// target is described only by the FmpInfo argument, and both the status in ResResult and
        /// the device data in VisualDeviceInfo come back through ref parameters. The marshaler
        /// passes ref parameters as pointers, so the native writes reach the caller's own
        /// variables.
        /// </summary>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpFmpDevice_GetDeviceInfoByAddress", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpFmpDevice_GetDeviceInfoByAddress(System.IntPtr phFmpDeviceLib, FmpInfo fmpInfo, ref ResResult result, ref VisualDeviceInfo fmpDeviceInfo);
    
        /// <summary>
        /// IFmpOutputを取得(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phFmpDevice"></param>
        /// <param name="shIdx"></param>
        /// <returns></returns>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpFmpDevice_GetOutput", CallingConvention = CallingConvention.Cdecl)]
        private static extern System.IntPtr iiafmpFmpDevice_GetOutput(System.IntPtr phFmpDeviceLib, System.IntPtr phFmpDevice, Int16 shIdx);
    
        #region COMPONENT : FmpControl Services(VSS FMP Device Control Component)

        /// <summary>
        /// IFmpCgiContentを作成(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <returns></returns>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpCreateFmpCgiContent", CallingConvention = CallingConvention.Cdecl)]
        private static extern System.IntPtr iiafmpCreateFmpCgiContent(System.IntPtr phFmpDeviceLib);
    
        /// <summary>
        /// IFmpCgiContentを削除(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phFmpCgiContent"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpReleaseFmpCgiContent", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpReleaseFmpCgiContent(System.IntPtr phFmpDeviceLib, System.IntPtr phFmpCgiContent);
    
        /// <summary>
        /// IFmpCgiContentにデータを追加(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phFmpCgiContent"></param>
        /// <param name="dataType"></param>
        /// <param name="pbData"></param>
        /// <param name="dwDataLength"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpFmpCgiContent_AddData", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpFmpCgiContent_AddData(System.IntPtr phFmpDeviceLib, System.IntPtr phFmpCgiContent, Int32 dataType, [MarshalAs(UnmanagedType.LPArray), In] System.Byte[] pbData, UInt32 dwDataLength);
    
        /// <summary>
        /// 取得したデータのエリア数(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phFmpCgiContent"></param>
        /// <returns></returns>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpFmpCgiContent_GetContent", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int16 iiafmpFmpCgiContent_GetContent(System.IntPtr phFmpDeviceLib, System.IntPtr phFmpCgiContent);

        /// <summary>
        /// IFmpCgiContentからデータを取得(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phFmpCgiContent"></param>
        /// <param name="shIdx"></param>
        /// <param name="dataType"></param>
        /// <param name="pbData"></param>
        /// <param name="dwBufferSize"></param>
        /// <param name="pdwDataLength"></param>
        /// <returns></returns>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpFmpCgiContent_GetData", CallingConvention = CallingConvention.Cdecl)]
        private static extern System.Boolean iiafmpFmpCgiContent_GetData(System.IntPtr phFmpDeviceLib, System.IntPtr phFmpCgiContent, Int16 shIdx, Int32 dataType, [MarshalAs(UnmanagedType.LPArray), Out] System.Byte[] pbData, UInt32 dwBufferSize, ref UInt32 pdwDataLength);

        /// <summary>
        /// IMultipleMarkerを作成(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <returns></returns>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpCreateMultipleMarker", CallingConvention = CallingConvention.Cdecl)]
        private static extern System.IntPtr iiafmpCreateMultipleMarker(System.IntPtr phFmpDeviceLib);
    
        /// <summary>
        /// IMultipleMarkerを削除(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phMultipleMarker"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpReleaseMultipleMarker", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpReleaseMultipleMarker(System.IntPtr phFmpDeviceLib, System.IntPtr phMultipleMarker);
    
        /// <summary>
        /// MultipleMarker色情報を取得するインタフェースを公開(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phMultipleMarker"></param>
        /// <param name="pColor"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpMultipleMarker_GetColor", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpMultipleMarker_GetColor(System.IntPtr phFmpDeviceLib, System.IntPtr phMultipleMarker, ref RmiaColorRGB pColor);

        /// <summary>
        /// MultipleMarker色情報を設定するインタフェースを公開(C言語) 
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phMultipleMarker"></param>
        /// <param name="pColor"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpMultipleMarker_SetColor", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpMultipleMarker_SetColor(System.IntPtr phFmpDeviceLib, System.IntPtr phMultipleMarker, ref RmiaColorRGB pColor);
    
        /// <summary>
        /// IMultipleMarkerのコーナーマーカーを設定(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phMultipleMarker"></param>
        /// <param name="cornerType"></param>
        /// <param name="pMarkerPoint"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpMultipleMarker_SetCornerMarker", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpMultipleMarker_SetCornerMarker(System.IntPtr phFmpDeviceLib, System.IntPtr phMultipleMarker, Int32 cornerType, ref MarkerPointInfo pMarkerPoint);

        /// <summary>
        /// IMultipleMarkerの中間マーカー点を追加(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phMultipleMarker"></param>
        /// <param name="edgeType"></param>
        /// <param name="pMarkerPoint"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpMultipleMarker_AddMiddleMarker", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpMultipleMarker_AddMiddleMarker(System.IntPtr phFmpDeviceLib, System.IntPtr phMultipleMarker, Int32 edgeType, ref MarkerPointInfo pMarkerPoint);

        /// <summary>
        /// IMultipleMarkerからコマンド文字列を出力する(C言語)
        /// <para>本関数の呼び出しの前に、pdwCmdLengthにpszCmdStringのバッファサイズを設定しておくこと(C言語)</para>
        /// <para>pdwCmdLengthに終端文字も含めて必要なバッファサイズが設定されて帰るので、それを参考に再度確保しなおして本関数を呼び出す。</para />
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phMultipleMarker"></param>
        /// <param name="pszCmdString"></param>
        /// <param name="dwBufferSize"></param>
        /// <param name="pdwCmdLength"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpMultipleMarker_WriteCmdString", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpMultipleMarker_WriteCmdString(System.IntPtr phFmpDeviceLib, System.IntPtr phMultipleMarker, [MarshalAs(UnmanagedType.LPArray), Out] System.Byte[] pszCmdString, Int32 dwBufferSize, ref Int32 pdwCmdLength);
    
        /// <summary>
        /// IIndividualMarkerを作成(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <returns></returns>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpCreateIndividualMarker", CallingConvention = CallingConvention.Cdecl)]
        private static extern System.IntPtr iiafmpCreateIndividualMarker(System.IntPtr phFmpDeviceLib);
    
        /// <summary>
        /// IIndividualMarkerを削除(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIndividualMarker"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpReleaseIndividualMarker", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpReleaseIndividualMarker(System.IntPtr phFmpDeviceLib, System.IntPtr phIndividualMarker);
    
        /// <summary>
        /// IIndividualMarkerの指定線の端部に点を追加(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIndividualMarker"></param>
        /// <param name="edgeType"></param>
        /// <param name="pMarkerSolidStart"></param>
        /// <param name="pMarkerSolidEnd"></param>
        /// <param name="pMarkerDotStart"></param>
        /// <param name="pMarkerDotEnd"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpIndividualMarker_AddEdgeMarker", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpIndividualMarker_AddEdgeMarker(System.IntPtr phFmpDeviceLib, System.IntPtr phIndividualMarker, System.Int32 edgeType, ref MarkerPointInfo pMarkerSolidStart, ref MarkerPointInfo pMarkerSolidEnd, ref MarkerPointInfo pMarkerDotStart, ref MarkerPointInfo pMarkerDotEnd);

        /// <summary>
        /// IIndividualMarkerからコマンド文字列を出力する(C言語) 
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIndividualMarker"></param>
        /// <param name="pszCmdString"></param>
        /// <param name="dwBufferSize"></param>
        /// <param name="pdwCmdLength"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpIndividualMarker_WriteCmdString", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpIndividualMarker_WriteCmdString(System.IntPtr phFmpDeviceLib, System.IntPtr phIndividualMarker, [MarshalAs(UnmanagedType.LPArray), Out] System.Byte[] pszCmdString, Int32 dwBufferSize, ref Int32 pdwCmdLength);
    
        /// <summary>
        /// IVssLineMarkerを作成(C言語) 
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <returns></returns>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpCreateVssLineMarker", CallingConvention = CallingConvention.Cdecl)]
        private static extern System.IntPtr iiafmpCreateVssLineMarker(System.IntPtr phFmpDeviceLib);
    
        /// <summary>
        /// IVssLineMarkerを削除(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phVssLineMarker"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpReleaseVssLineMarker", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpReleaseVssLineMarker(System.IntPtr phFmpDeviceLib, System.IntPtr phVssLineMarker);

        /// <summary>
        /// The mode is a bare Int32, so no managed enum or range check limits what reaches the
        /// native marker. The value arrives exactly as the caller passes it to
        /// VssLineMarker_SetMode.
        /// </summary>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpVssLineMarker_SetMode", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpVssLineMarker_SetMode(System.IntPtr phFmpDeviceLib, System.IntPtr phVssLineMarker, System.Int32 mode);

        /// <summary>
        /// IVssLineMarkerのラインを追加(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phVssLineMarker"></param>
        /// <param name="pMarkerLineInfo"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpVssLineMarker_AddLineMarker", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpVssLineMarker_AddLineMarker(System.IntPtr phFmpDeviceLib, System.IntPtr phVssLineMarker, ref MarkerLineInfo pMarkerLineInfo);

        /// <summary>
        /// IVssLineMarkerからコマンド文字列を出力する(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phVssLineMarker"></param>
        /// <param name="pszCmdString"></param>
        /// <param name="dwBufferSize"></param>
        /// <param name="pdwCmdLength"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpVssLineMarker_WriteCmdString", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpVssLineMarker_WriteCmdString(System.IntPtr phFmpDeviceLib, System.IntPtr phVssLineMarker, [MarshalAs(UnmanagedType.LPArray), Out] System.Byte[] pszCmdString, Int32 dwBufferSize, ref Int32 pdwCmdLength);
        #endregion

        #region COMPONENT : IFmpOutputDecorator Services(FMP Device Decorator Component)

        /// <summary>
        /// FMP CGI表示コマンド実行処理(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpOutput"></param>
        /// <param name="phIFmpCgiContent"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpCgiExecute_Upload", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpdFmpCgiExecute_Upload(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, System.IntPtr phIFmpCgiContent);
     
        /// <summary>
        /// FMP CGI表示コマンド実行処理(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpOutput"></param>
        /// <param name="dataType"></param>
        /// <param name="phIFmpCgiContent"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpCgiExecute_Download", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpdFmpCgiExecute_Download(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, Int32 dataType, System.IntPtr phIFmpCgiContent);
    
        /// <summary>
        /// FMP CGI表示コマンド実行処理(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpOutput"></param>
        /// <param name="bEnable"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpCgiExecute_SetCalibMode", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpdFmpCgiExecute_SetCalibMode(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, [MarshalAs(UnmanagedType.Bool)] System.Boolean bEnable);
    
        /// <summary>
        /// FMP CGI取得コマンド実行処理(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpOutput"></param>
        /// <param name="dwCls"></param>
        /// <param name="dwFunc"></param>
        /// <returns></returns>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpCgiExecute_GetActivation", CallingConvention = CallingConvention.Cdecl)]
        private static extern System.Boolean iiafmpdFmpCgiExecute_GetActivation(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, UInt32 dwCls, UInt32 dwFunc);
    
        /// <summary>
        /// FMP CGI表示コマンド実行処理(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpOutput"></param>
        /// <param name="pColor"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpCgiExecute_SetColorImage", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpdFmpCgiExecute_SetColorImage(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, ref RmiaColorRGB pColor);
    
        /// <summary>
        /// FMP CGI表示コマンド実行処理(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpOutputpColor"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpCgiExecute_SetDGColorPattern", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpdFmpCgiExecute_SetDGColorPattern(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutputpColor);
    
        /// <summary>
        /// FMP CGI表示コマンド実行処理(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpOutput"></param>
        /// <param name="colorType"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpCgiExecute_SetDG3chPattern", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpdFmpCgiExecute_SetDG3chPattern(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, Int32 colorType);
    
        /// <summary>
        /// FMP CGI表示コマンド実行処理(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpOutput"></param>
        /// <param name="colorType"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpCgiExecute_SetDGGrayPattern", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpdFmpCgiExecute_SetDGGrayPattern(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, Int32 colorType);
    
        /// <summary>
        /// FMP CGI表示コマンド実行処理(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpOutput"></param>
        /// <param name="dwContentID"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpCgiExecute_SetUserContent", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpdFmpCgiExecute_SetUserContent(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, UInt32 dwContentID);
    
        /// <summary>
        /// FMP CGI表示コマンド実行処理(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpOutput"></param>
        /// <param name="dwInputListSize"></param>
        /// <param name="pIMultipleMarker"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpCgiExecute_SetEBMultipleMarker", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpdFmpCgiExecute_SetEBMultipleMarker(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, UInt32 dwInputListSize, System.IntPtr pIMultipleMarker);
    
        /// <summary>
        /// FMP CGI表示コマンド実行処理(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpOutput"></param>
        /// <param name="pIndividualMarker"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpCgiExecute_SetEBIndividualMarker", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpdFmpCgiExecute_SetEBIndividualMarker(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, System.IntPtr pIndividualMarker);

        /// <summary>
        /// FMP CGI表示コマンド実行処理(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpOutput"></param>
        /// <param name="pVssLineMarker"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpCgiExecute_SetEBVssLineMarker", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpdFmpCgiExecute_SetEBVssLineMarker(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, System.IntPtr pVssLineMarker);
    
        /// <summary>
        /// FMP CGI表示コマンド実行処理(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpOutput"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpCgiExecute_SetEBHiddenMarker", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpdFmpCgiExecute_SetEBHiddenMarker(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput);
        #endregion

        #region COMPONENT : FmpCms Services
        /// <summary>
        /// FMP CMS表示コマンド実行処理(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpOutput"></param>
        /// <param name="fmpDRInfo"></param>
        /// <param name="timeout"></param>
        /// <param name="result"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpCgiExecute_RequestConnectDRServer", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpdFmpCgiExecute_RequestConnectDRServer(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, [In] FmpDRInfo fmpDRInfo, Int32 timeout, ref ResResult  result);

        /// <summary>
        /// FMP CMS表示コマンド実行処理(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpDevice"></param>
        /// <param name="playListId"></param>
        /// <param name="result"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpCmsExecute_DeletePlayListData", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpdFmpCmsExecute_DeletePlayListData(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpDevice, [MarshalAs(UnmanagedType.LPStr)] string playListId, ref ResResult result);

        /// <summary>
        /// FMP CMS表示コマンド実行処理(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpDevice"></param>
        /// <param name="paramBytes"></param>
        /// <param name="outParamLength"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpCmsExecute_GetUserData", CallingConvention = CallingConvention.Cdecl)]
        private static extern int iiafmpdFmpCmsExecute_GetUserData(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpDevice, [Out]byte[] paramBytes, ref int outParamLength);


        /// <summary>
        /// FMP CMS表示コマンド実行処理(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpDevice"></param>
        /// <param name="szCmsFolder"></param>
        /// <param name="szWorkFolder"></param>
        /// <param name="result"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpCms_SendCmsData", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpdFmpCms_SendCmsData(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpDevice, [MarshalAs(UnmanagedType.LPStr)] string szCmsFolder, [MarshalAs(UnmanagedType.LPStr)] string szWorkFolder, ref ResResult result);

        /// <summary>
        /// FMP CMS表示コマンド実行処理(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpDevice"></param>
        /// <param name="szCmsFolder"></param>
        /// <param name="szWorkFolder"></param>
        /// <param name="result"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpCms_SendPlayListData", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpdFmpCms_SendPlayListData(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpDevice, [MarshalAs(UnmanagedType.LPStr)] string szCmsFolder, [MarshalAs(UnmanagedType.LPStr)] string szWorkFolder, ref ResResult result);

        /// <summary>
        /// FMP CMS表示コマンド実行処理(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpDevice"></param>
        /// <param name="endFlag"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpCms_SetEndSendFlag", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpdFmpCms_SetEndSendFlag(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpDevice, Int32 endFlag);

        /// <summary>
        /// FMP CMS表示コマンド実行処理(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpDevice"></param>
        /// <param name="pFmpCmsInfo"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpCms_SetDeviceParam", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpdFmpCms_SetDeviceParam(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpDevice,ref FmpCmsInfo pFmpCmsInfo);


        /// <summary>
        /// Takes FmpDRInfo by ref, whereas iiafmpdFmpCgiExecute_RequestConnectDRServer and
        /// iiafmpdFmpDR_ConnectToServer declare the same type without ref. Callers must use the
        /// form each signature asks for.
        /// </summary>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpDR_SetDeviceParam", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpdFmpDR_SetDeviceParam(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpDevice, ref FmpDRInfo pFmpDRInfo);

        /// <summary>
        /// FMP CMS表示コマンド実行処理(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpDevice"></param>
        /// <param name="result"></param>
        /// <param name="pFmpDeviceInfo"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpCms_GetDeviceInfo", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpdFmpCms_GetDeviceInfo(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpDevice, ref ResResult result, ref VisualDeviceInfo pFmpDeviceInfo);
        #endregion

        #region COMPN : IFmpDRDecorator Services

        /// <summary>
        /// Receives the DR info plus five callback delegates, which the marshaler turns into
        /// unmanaged function pointers for the native side. A marshaled function pointer does not
        /// keep its delegate alive. The caller must therefore hold a reference to each of the five
        /// delegates for as long as native code may call them. Otherwise a garbage collection can
        /// leave the native side calling through a pointer whose delegate is gone. The Int32 result
        /// is the native status, returned as is.
        /// </summary>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpDR_ConnectToServer", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 iiafmpdFmpDR_ConnectToServer(IntPtr phFmpDeviceLib, FmpDRInfo phIFmpDRInfo,
                                                                    DRCommandCallBack m_drCommandCallBack,
                                                                    DRResponseCallBack m_drResponseCallBack,
                                                                    DRStatusCallBack m_drStatusCallBack,
                                                                    DRTransferCallBack m_drTransferCallBack,
                                        DRConnectStatusCallBack m_drConnectStatusCallBack);

        /// <summary>
        /// Takes only the library handle, with no device handle or DR info. Whatever connection it
        /// closes is chosen by that handle alone. The Int32 status comes back exactly as the native
        /// side returns it.
        /// </summary>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpDR_DisConnect", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 iiafmpdFmpDR_DisConnect(IntPtr phFmpDeviceLib);

        /// <summary>
        /// DeviceIDSet is passed without ref here, while iiafmpdFmpDR_GetDeviceID takes the same
        /// type by ref. This entry point is the one that sends IDs toward the device.
        /// </summary>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpDR_SetDeviceID", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 iiafmpdFmpDR_SetDeviceID(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpDevice, DeviceIDSet deviceIdSet);

        /// <summary>
        /// The ref parameter is passed as a pointer, so the IDs the native side writes land in the
        /// caller's DeviceIDSet. The Int32 is the native status.
        /// </summary>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpDR_GetDeviceID", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 iiafmpdFmpDR_GetDeviceID(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpDevice, ref DeviceIDSet deviceIdSet);

        /// <summary>
        /// The list array is passed as a bare pointer with no length attached. The caller must
        /// therefore allocate it, and the native side cannot grow it. deviceCount is by ref, so its
        /// value travels both in and out. The Out attribute makes filled elements come back to the
        /// managed array.
        /// </summary>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpDR_GetDeviceList", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 iiafmpdFmpDR_GetDeviceList(System.IntPtr phFmpDeviceLib, ref UInt32 deviceCount, [MarshalAs(UnmanagedType.LPArray), Out]DeviceParam[] deviceList);

        /// <summary>
        /// commandID is marshaled as a null-terminated ANSI string, and llCurrentTime is a 64-bit
        /// value passed without conversion. The reply comes back through the DRResponse ref.
        /// </summary>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpDR_GetSystemTime", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 iiafmpdFmpDR_GetSystemTime(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpDevice, [MarshalAs(UnmanagedType.LPStr)] string commandID, Int64 llCurrentTime, ref DRResponse drResponse);

        /// <summary>
        /// Both the command ID and the play-list ID are marshaled as null-terminated ANSI strings.
        /// On Windows, characters the current ANSI code page cannot represent are replaced on the
        /// way in.
        /// </summary>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpDR_SelectPlayList", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 iiafmpdFmpDR_SelectPlayList(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpDevice, [MarshalAs(UnmanagedType.LPStr)] string commandID, [MarshalAs(UnmanagedType.LPStr)] string szPlayListId);

        /// <summary>
        /// Start time and play position are 64-bit integers passed without conversion. Nothing on
        /// the managed side scales or checks them, so their units are whatever the native side
        /// expects.
        /// </summary>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpDR_PlayPlayList", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 iiafmpdFmpDR_PlayPlayList(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpDevice, [MarshalAs(UnmanagedType.LPStr)] string commandID, Int64 dwStartTime, Int64 dwPlayPosition);

        /// <summary>
        /// Stop and pause share this shape: a command ID plus one 64-bit position. Only the entry
        /// point differs between them.
        /// </summary>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpDR_StopPlayList", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 iiafmpdFmpDR_StopPlayList(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpDevice, [MarshalAs(UnmanagedType.LPStr)] string commandID, Int64 dwPosition);

        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpDR_PausePlayList", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 iiafmpdFmpDR_PausePlayList(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpDevice, [MarshalAs(UnmanagedType.LPStr)] string commandID, Int64 dwPosition);

        /// <summary>
        /// Has the same argument layout as iiafmpdFmpDR_PlayPlayList: a command ID, a 64-bit start
        /// time and a 64-bit play position.
        /// </summary>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpDR_SeekPlayList", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 iiafmpdFmpDR_SeekPlayList(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpDevice, [MarshalAs(UnmanagedType.LPStr)] string commandID, Int64 dwStartTime, Int64 dwPlayPosition);

        /// <summary>
        /// isLoop carries no MarshalAs attribute, so by default it is marshaled as a 4-byte Win32
        /// BOOL: true becomes a nonzero value and false becomes 0.
        /// </summary>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpDR_LoopPlayList", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 iiafmpdFmpDR_LoopPlayList(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpDevice, [MarshalAs(UnmanagedType.LPStr)] string commandID, bool isLoop);

        /// <summary>
        /// Unlike iiafmpdFmpDR_DisConnect, this request names a device handle and a command ID. It
        /// addresses one device rather than relying on the library handle alone.
        /// </summary>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpDR_DisconnectReq", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 iiafmpdFmpDR_DisconnectReq(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpDevice, [MarshalAs(UnmanagedType.LPStr)] string commandID);
        #endregion

        #region COMPONENT : CMSDecorator Services

        /// <summary>
        /// Has two ref parameters, both written by the native side through pointers: ResResult
        /// receives the status and FmpCMSDetail receives the CMS data.
        /// </summary>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpCgiExecute_GetCmsInfo", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpdFmpCgiExecute_GetCmsInfo(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, ref ResResult result, ref FmpCMSDetail pFmpCMSDetail);
        #endregion

        /// <summary>
        /// FmpInfo is passed by ref here so the native side can fill it. In
        /// iiafmpFmpDevice_GetDeviceInfoByAddress the same type is passed without ref, as input.
        /// </summary>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpCgiExecute_GetMasterIp", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpdFmpCgiExecute_GetMasterIp(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, ref FmpInfo pFmpMasterInfo);

        #region COMPONENT : ColorImageManager Services(FMP Color image manager component)

        /// <summary>
        /// マッチング結果( png ファイル)のデータを保存する(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="szOutFilePath"></param>
        /// <param name="pbFileData"></param>
        /// <param name="dwDataSize"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpColorImageManager_SetPngData", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpColorImageManager_SetPngData(System.IntPtr phFmpDeviceLib, string szOutFilePath, [MarshalAs(UnmanagedType.LPArray), In]System.Byte[] pbFileData, UInt32 dwDataSize);

        /// <summary>
        /// 撮像画像より色補正データ( png ファイル)を取得し保存する(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="szOutFilePath"></param>
        /// <param name="pbData"></param>
        /// <param name="dwDataSize"></param>
        /// <param name="pdwWriteSize"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpColorImageManager_GetPngData", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpColorImageManager_GetPngData(System.IntPtr phFmpDeviceLib, string szOutFilePath, [MarshalAs(UnmanagedType.LPArray), Out]System.Byte[] pbData, UInt32 dwDataSize, ref UInt32 pdwWriteSize);
        #endregion

        #region COMPONENT : IFmpCmdDecorator Services

        /// <summary>
        /// The list array reaches native code as a bare pointer, and dwInputListSize is the only
        /// size passed alongside it. Keep that size at or below pCmdValueSetList.Length. The count
        /// of available entries returns through pdwAvailListSize, and the Out attribute copies
        /// filled elements back into the managed array.
        /// </summary>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpCmdExecute_GetGeometoryModeList", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpdFmpCmdExecute_GetGeometoryModeList(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, UInt32 dwInputListSize, [MarshalAs(UnmanagedType.LPArray), Out]IIAPjCmdValueSet[] pCmdValueSetList, ref UInt32 pdwAvailListSize);

        /// <summary>
        /// The ref parameter makes the marshaler pass a pointer, so the mode the native side
        /// reports is written into the caller's IIAPjCmdValueSet.
        /// </summary>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpCmdExecute_GetGeometoryMode", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpdFmpCmdExecute_GetGeometoryMode(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, ref IIAPjCmdValueSet pCmdValueSet);

        /// <summary>
        /// Uses the same ref form as the getter. The caller fills IIAPjCmdValueSet before the call,
        /// and any fields the native side changes are visible in the caller's variable afterwards.
        /// </summary>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpCmdExecute_SetGeometoryMode", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpdFmpCmdExecute_SetGeometoryMode(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, ref IIAPjCmdValueSet pCmdValueSet);

        /// <summary>
        /// Has the same capacity-and-count layout as iiafmpdFmpCmdExecute_GetGeometoryModeList,
        /// applied to the test pattern list. The same rule holds: dwInputListSize must not exceed
        /// the array's length.
        /// </summary>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpCmdExecute_GetTestPatternList", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpdFmpCmdExecute_GetTestPatternList(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, UInt32 dwInputListSize, [MarshalAs(UnmanagedType.LPArray), Out]IIAPjCmdValueSet[] pCmdValueSetList, ref UInt32 pdwAvailListSize);

        /// <summary>
        /// The getter and setter for the current test pattern share one ref IIAPjCmdValueSet form,
        /// like the geometry mode pair above.
        /// </summary>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpCmdExecute_GetTestPattern", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpdFmpCmdExecute_GetTestPattern(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, ref IIAPjCmdValueSet pCmdValueSet);

        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpCmdExecute_SetTestPattern", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpdFmpCmdExecute_SetTestPattern(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, ref IIAPjCmdValueSet pCmdValueSet);

        /// <summary>
        /// Grid width, height and color are plain Int32 values passed next to the ref value set. No
        /// managed check limits their ranges.
        /// </summary>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpCmdExecute_SetDispGridAll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpdFmpCmdExecute_SetDispGridAll(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, ref IIAPjCmdValueSet pCmdValueSet, Int32 width, Int32 height, Int32 color);

        /// <summary>
        /// Cursor position and kind are plain Int32 values forwarded with no managed range check.
        /// The value set travels by ref, as in the grid call.
        /// </summary>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpCmdExecute_SetDispCursorAll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpdFmpCmdExecute_SetDispCursorAll(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, ref IIAPjCmdValueSet pCmdValueSet, Int32 positionX, Int32 positionY, Int32 kind);

        /// <summary>
        /// functionName and commandName carry no MarshalAs attribute. Under the DllImport default
        /// character set they are marshaled as null-terminated ANSI strings. The result fills the
        /// caller's IIAPjCmdValueSet through the ref.
        /// </summary>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpCmdExecute_GetCustomCommand", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpdFmpCmdExecute_GetCustomCommand(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, Int32 protocolTypes, string functionName, string commandName, ref IIAPjCmdValueSet pCmdValueSet);

        /// <summary>
        /// The cursor array goes in as a bare pointer marked In, so element changes are not copied
        /// back. cursorNum is the only count passed with it, so it must not exceed the array's
        /// length.
        /// </summary>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpCmdExecute_SetDispCursorCameraLink", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpdFmpCmdExecute_SetDispCursorCameraLink(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, ref IIAPjCmdValueSet pCmdValueSet, [MarshalAs(UnmanagedType.LPArray), In]IIACameraLinkCursor[] pCameraLinkCursor, UInt32 cursorNum);

        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpCmdExecute_SetPanelOuterFrameCameraLink", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpdFmpCmdExecute_SetPanelOuterFrameCameraLink(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, ref IIAPjCmdValueSet pCmdValueSet);

        /// <summary>
        /// paramBytes is a byte array marked Out. Because byte is blittable, the marshaler pins the
        /// array and the native side writes directly into it, while outParamLength comes back
        /// through its ref. FmpCmdExecute_GetCustomCommandParamString below supplies this buffer
        /// and turns it into a string.
        /// </summary>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpCmdExecute_GetCustomCommandParam", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpdFmpCmdExecute_GetCustomCommandParam(IntPtr phFmpDeviceLib, IntPtr phIFmpOutput, Int32 protocolTypes, string functionName, string commandName, [Out]byte[] paramBytes, ref int outParamLength);

        /// <summary>
        /// Has the same string and value-set layout as iiafmpdFmpCmdExecute_GetCustomCommand, here
        /// sending a command rather than reading one.
        /// </summary>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpCmdExecute_SetCustomCommand", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpdFmpCmdExecute_SetCustomCommand(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, Int32 protocolTypes, string functionName, string commandName, ref IIAPjCmdValueSet pCmdValueSet);

        /// <summary>
        /// Like iiafmpdFmpCmdExecute_SetCustomCommand, but the payload is a single int passed by
        /// value. Nothing comes back to the caller through the arguments.
        /// </summary>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpCmdExecute_SetIntValueCommand", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpdFmpCmdExecute_SetIntValueCommand(IntPtr phFmpDeviceLib, IntPtr phIFmpOutput, Int32 protocolTypes, string functionName, string commandName, int intValue);

        /// <summary>
        /// Model information is returned by filling the caller's IIAPjCmdValueSet through the ref
        /// pointer.
        /// </summary>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpCmdExecute_GetFmpModelInfo", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiafmpdFmpCmdExecute_GetFmpModelInfo(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, ref IIAPjCmdValueSet pCmdValueSet);

        /// <summary>
        /// Returns the native UInt32 status directly. What each value means is decided on the
        /// native side, not here.
        /// </summary>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpCmdExecute_CheckConnectStatus", CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 iiafmpdFmpCmdExecute_CheckConnectStatus(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput);

        #endregion

        #region COMPONENT : IFmpCmdDecorator Services

        /// <summary>
        /// The two grid counts and the point byte array travel together. The array goes as a bare
        /// pointer, so it must be large enough for whatever the native side reads or writes.
        /// Because byte is blittable, the array is pinned during the call and any native writes
        /// land in it directly.
        /// </summary>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiafmpdFmpCmdExecute_SetGeoGridPoint", CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 iiafmpdFmpCmdExecute_SetGeoGridPoint(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, Int32 horCount, Int32 verCount, [MarshalAs(UnmanagedType.LPArray), Out] byte[] pointInfo);
        #endregion

        #region THIRD-PARTY : CommonUtility(unmanaged) Services

        /// <summary>
        /// 暗号化解除処理(パスワード解析用)
        /// </summary>
        /// <param name="inBuff"></param>
        /// <param name="inBuffLen"></param>
        /// <param name="outBuff"></param>
        /// <param name="outBuffLen"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiaCommonUtility_DeCryptText", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaCommonUtility_DeCryptText(byte[] inBuff, int inBuffLen, byte[] outBuff, ref int outBuffLen);

        /// <summary>
        /// 暗号化処理(パスワード入力用) (argParam:パスワードwiさされたbyte配列)
        /// </summary>
        /// <param name="inBuff"></param>
        /// <param name="inBuffLen"></param>
        /// <param name="outBuff"></param>
        /// <param name="outBuffLen"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiaCommonUtility_CryptText", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaCommonUtility_CryptText(byte[] inBuff, int inBuffLen, byte[] outBuff, ref int outBuffLen);

        /// <summary>
        /// 暗号化解読処理(パスワード解析用)
        /// </summary>
        /// <param name="inBuff"></param>
        /// <param name="inBuffLen"></param>
        /// <param name="outBuff"></param>
        /// <param name="outBuffLen"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiaCommonUtility_DeCryptTextAES", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaCommonUtility_DeCryptTextAES(byte[] inBuff, int inBuffLen, byte[] outBuff, ref int outBuffLen);

        /// <summary>
        /// 暗号化処理(パスワード入力用) (argParam:パスワードwiさされたbyte配列)
        /// </summary>
        /// <param name="inBuff"></param>
        /// <param name="inBuffLen"></param>
        /// <param name="outBuff"></param>
        /// <param name="outBuffLen"></param>
        /// <param name="funcMode"></param>
        [DllImport("IIAFmpDevice.dll", EntryPoint = "iiaCommonUtility_CryptTextAES", CallingConvention = CallingConvention.Cdecl)]
        private static extern void iiaCommonUtility_CryptTextAES(byte[] inBuff, int inBuffLen, byte[] outBuff, ref int outBuffLen, int funcMode);

        #endregion

        /// <summary>
        /// ライブラリで使用する機能の初期化設定(C言語)
        /// </summary>
        /// <returns></returns>
        public System.IntPtr InitLibrary()
        {
            // Returns whatever the native call produces without inspection, so an IntPtr.Zero from
            // the DLL reaches the caller unchanged.
            return iiafmpInitLibrary();
        }

        /// <summary>
        /// ライブラリ終了設定(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        public void FinishLibrary(System.IntPtr phFmpDeviceLib)
        {
            // The class keeps no copy of the handle. After this call only the caller's own
            // variable still holds it, and nothing here stops that value from being passed to
            // another method.
            iiafmpFinishLibrary(phFmpDeviceLib);
        }

        /// <summary>
        /// ProjectorManagerSync作成処理(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <returns></returns>
        public System.IntPtr CreateFmpManagerSync(System.IntPtr phFmpDeviceLib)
        {
            // Hands back the native handle unchanged. ReleaseFmpManagerSync is the method that
            // takes it back together with the same library handle.
            return iiafmpCreateFmpManagerSync(phFmpDeviceLib);
        }

        /// <summary>
        /// ProjectorManagerSync解放処理(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phFmpManagerSync"></param>
        public void ReleaseFmpManagerSync(System.IntPtr phFmpDeviceLib, System.IntPtr phFmpManagerSync)
        {
            // Only forwards the two IntPtr values. The wrapper does not check that the manager
            // handle was created with this library handle.
            iiafmpReleaseFmpManagerSync(phFmpDeviceLib, phFmpManagerSync);
        }

        /// <summary>
        /// IFmpManagerの初期化関数(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phFmpManagerSync"></param>
        public void FmpManagerSync_Initialize(System.IntPtr phFmpDeviceLib, System.IntPtr phFmpManagerSync)
        {
            // This class records nothing, so it cannot tell whether the manager handle has already
            // been initialized. Repeated calls go straight to native code.
            iiafmpFmpManagerSync_Initialize(phFmpDeviceLib, phFmpManagerSync);
        }

        /// <summary>
        /// FMP CGIデバイス検出関数(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phFmpManagerSync"></param>
        /// <param name="pDetectorParam"></param>
        /// <param name="id"></param>
        /// <param name="pwd"></param>
        /// <param name="portNo"></param>
        /// <returns></returns>
        public UInt32 FmpManagerSync_SearchFmpDevice(System.IntPtr phFmpDeviceLib, System.IntPtr phFmpManagerSync, ref FpDetectorParam pDetectorParam, string id, string pwd, UInt32 portNo)
        {
            // pDetectorParam is passed by ref, so native code receives a pointer and any changes
            // it makes to the detector parameters return to the caller. id and pwd are marshaled
            // as ANSI strings, and the UInt32 result is returned unchanged.
            return iiafmpFmpManagerSync_SearchFmpDevice(phFmpDeviceLib, phFmpManagerSync, ref pDetectorParam, id, pwd, portNo);
        }

        /// <summary>
        /// FMP Masterデバイス検出関数(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phFmpManagerSync"></param>
        /// <param name="pDetectorParam"></param>
        /// <param name="id"></param>
        /// <param name="pwd"></param>
        /// <param name="portNo"></param>
        /// <returns></returns>
        public UInt32 FmpManagerSync_SearchFmpMasterDevice(System.IntPtr phFmpDeviceLib, System.IntPtr phFmpManagerSync, ref FpDetectorParam pDetectorParam, string id, string pwd, UInt32 portNo)
        {
            // Has the same argument layout and marshaling as FmpManagerSync_SearchFmpDevice; only
            // the native entry point differs.
            return iiafmpFmpManagerSync_SearchFmpMasterDevice(phFmpDeviceLib, phFmpManagerSync, ref pDetectorParam, id, pwd, portNo);
        }

        /// <summary>
        /// FMP CGIデバイス情報取得関数(C言語)
        /// </summary>
        /// <remarks>
        /// 内部にて検出した機器の情報を保存している配列の位置から、デバイス情報を取得します。
        /// </remarks>
        /// <param name="phFmpDeviceLib">IFmpManager のインスタンス取得に使用したサービスのインスタンスを指定</param>
        /// <param name="phFmpManagerSync">IFmpManagerSync のインスタンス</param>
        /// <param name="dwIdx">情報を取得する機器の配列IDX</param>
        /// <param name="fmpDeviceInfo">
        /// FMPDeviceInfo 型構造体のポインタ(※型定義参照)
        /// [OUT] 機器情報を格納する構造体のポインタ
        /// </param>
        public void FmpManagerSync_GetDetectedFmpDevice(System.IntPtr phFmpDeviceLib, System.IntPtr phFmpManagerSync, UInt32 dwIdx, ref FmpDeviceInfo fmpDeviceInfo)
        {
            // The native function returns a UInt32, which this void wrapper does not pass on. The
            // result reaches the caller only through fmpDeviceInfo.
            iiafmpFmpManagerSync_GetDetectedFmpDevice(phFmpDeviceLib, phFmpManagerSync, dwIdx, ref fmpDeviceInfo);
        }

        /// <summary>
        /// IFmpManagerの終了関数(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phFmpManagerSync"></param>
        public void FmpManagerSync_Finalize(System.IntPtr phFmpDeviceLib, System.IntPtr phFmpManagerSync)
        {
            // Nothing here clears or tracks the manager handle. After this call the caller still
            // holds it and passes it to ReleaseFmpManagerSync.
            iiafmpFmpManagerSync_Finalize(phFmpDeviceLib, phFmpManagerSync);
        }

        /// <summary>
        /// Xmlファイル格納ディレクトリを設定(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="pszXmlDirectry"></param>
        public void SetXmlDirectry(System.IntPtr phFmpDeviceLib, string pszXmlDirectry)
        {
            // The directory is marshaled as a null-terminated ANSI string. On Windows, a path with
            // characters the current ANSI code page cannot represent is altered on its way to
            // native code.
            iiafmpSetXmlDirectry(phFmpDeviceLib, pszXmlDirectry);
        }

        /// <summary>
        /// IFmpDeviceを初期化しIFmpManagerを取得(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="shIpAddressNum"></param>
        /// <param name="pFmpAddressList"></param>
        /// <param name="pszNtcUserID"></param>
        /// <param name="pszNtcPassword"></param>
        /// <param name="pszPjlPassword"></param>
        /// <returns></returns>
        public System.IntPtr SetupFmpDevice(System.IntPtr phFmpDeviceLib, Int16 shIpAddressNum, VisualDeviceInfo[] pFmpAddressList, string pszNtcUserID, string pszNtcPassword, string pszPjlPassword)
        {
            // The address array is passed as a pointer marked In, so the native side sees its
            // elements but no changes return to them. shIpAddressNum is the only count passed with
            // the array and must not exceed its length. For example, a three-element array allows
            // 0 to 3. The three credential strings are marshaled as ANSI.
            return iiafmpSetupFmpDevice(phFmpDeviceLib, shIpAddressNum, pFmpAddressList, pszNtcUserID, pszNtcPassword, pszPjlPassword);
        }

        /// <summary>
        /// IFmpDeviceインターフェイスを削除(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phFmpDevice"></param>
        public void ReleaseFmpDevice(System.IntPtr phFmpDeviceLib, System.IntPtr phFmpDevice)
        {
            // Forwards phFmpDevice without nulling or tracking it. Output handles obtained with
            // FmpDevice_GetOutput have their own release method, ReleaseFmpOutput.
            iiafmpReleaseFmpDevice(phFmpDeviceLib, phFmpDevice);
        }

        /// <summary>
        /// IFmpOutputから機器情報を取得(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phFmpOutput"></param>
        /// <param name="pDeviceInfo"></param>
        public void FmpOutput_GetDeviceInfo(System.IntPtr phFmpDeviceLib, System.IntPtr phFmpOutput, ref VisualDeviceInfo pDeviceInfo)
        {
            // pDeviceInfo goes by ref, so the native side writes the output's device data into the
            // caller's VisualDeviceInfo.
            iiafmpFmpOutput_GetDeviceInfo(phFmpDeviceLib, phFmpOutput, ref pDeviceInfo);
        }

        /// <summary>
        /// IFmpOutputを削除(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phFmpOutput"></param>
        public void ReleaseFmpOutput(System.IntPtr phFmpDeviceLib, System.IntPtr phFmpOutput)
        {
            // Forwards the output handle to the native release. This class holds no reference to
            // it, so the caller's variable is the only copy left.
            iiafmpReleaseFmpOutput(phFmpDeviceLib, phFmpOutput);
        }

        /// <summary>
        /// IIaRmiaProjectorインスタンスを作成(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phFmpOutput"></param>
        /// <param name="modelInfo"></param>
        /// <param name="fmpSetting"></param>
        /// <returns></returns>
        public System.IntPtr CreateRmiaProjector(System.IntPtr phFmpDeviceLib, System.IntPtr phFmpOutput, RmiaModelInfo modelInfo, RmiaPjSetting fmpSetting)
        {
            // modelInfo and fmpSetting are passed without ref, so only the returned IntPtr carries
            // data back. That handle is returned unchanged, including IntPtr.Zero.
            return iiafmpCreateRmiaProjector(phFmpDeviceLib, phFmpOutput, modelInfo, fmpSetting);
        }

        /// <summary>
        /// IFmpDeviceから機器情報を取得(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phFmpDevice"></param>
        /// <param name="pDeviceInfo"></param>
        public void FmpDevice_GetDeviceInfo(System.IntPtr phFmpDeviceLib, System.IntPtr phFmpDevice, ref VisualDeviceInfo pDeviceInfo)
        {
            // Uses the same ref pattern as FmpOutput_GetDeviceInfo, but reads from a device handle
            // instead of an output handle.
            iiafmpFmpDevice_GetDeviceInfo(phFmpDeviceLib, phFmpDevice, ref pDeviceInfo);
        }

        /// <summary>
        /// Reads device information by address rather than by handle, so the caller needs no device
        /// handle for it. Status and data return through the two ref parameters.
        /// </summary>
        public void FmpDevice_GetDeviceInfoByAddress(IntPtr phFmpDeviceLib,
                                                     FmpInfo fmpInfo,
                                                     ref ResResult result,
                                                    ref VisualDeviceInfo fmpDeviceInfo)
        {
            iiafmpFmpDevice_GetDeviceInfoByAddress(phFmpDeviceLib,
                                                 fmpInfo,
                                                ref result,
                                               ref fmpDeviceInfo);
        }

        /// <summary>
        /// IFmpOutputを取得(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phFmpDevice"></param>
        /// <param name="shIdx"></param>
        /// <returns></returns>
        public System.IntPtr FmpDevice_GetOutput(System.IntPtr phFmpDeviceLib, System.IntPtr phFmpDevice, Int16 shIdx)
        {
            // shIdx is a 16-bit index forwarded without a range check. What an out-of-range index
            // yields is decided entirely by the native side.
            return iiafmpFmpDevice_GetOutput(phFmpDeviceLib, phFmpDevice, shIdx);
        }

        #region IFmpOutput CGI関連
        /// <summary>
        /// IFmpCgiContentを作成(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <returns></returns>
        public System.IntPtr CreateFmpCgiContent(System.IntPtr phFmpDeviceLib)
        {
            // Returns the new content handle unchanged. FmpCgiContent_AddData,
            // FmpCgiContent_GetContent and FmpCgiContent_GetData are the methods that take it.
            return iiafmpCreateFmpCgiContent(phFmpDeviceLib);
        }

        /// <summary>
        /// IFmpCgiContentを削除(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phFmpCgiContent"></param>
        public void ReleaseFmpCgiContent(System.IntPtr phFmpDeviceLib, System.IntPtr phFmpCgiContent)
        {
            // Forwards the content handle to the native release. Nothing here stops a later call
            // from passing the same handle again.
            iiafmpReleaseFmpCgiContent(phFmpDeviceLib, phFmpCgiContent);
        }

        /// <summary>
        /// IFmpCgiContentにデータを追加(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phFmpCgiContent"></param>
        /// <param name="dataType"></param>
        /// <param name="pbData"></param>
        /// <param name="dwDataLength"></param>
        public void FmpCgiContent_AddData(System.IntPtr phFmpDeviceLib, System.IntPtr phFmpCgiContent, Int32 dataType, byte[] pbData, UInt32 dwDataLength)
        {
            // pbData reaches native code as a pointer with no length of its own, so dwDataLength
            // must not exceed pbData.Length. For example, a 16-byte array allows any dwDataLength
            // from 0 to 16.
            iiafmpFmpCgiContent_AddData(phFmpDeviceLib, phFmpCgiContent, dataType, pbData, dwDataLength);
        }

        /// <summary>
        /// 取得したデータのエリア数(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phFmpCgiContent"></param>
        /// <returns></returns>
        public Int16 FmpCgiContent_GetContent(System.IntPtr phFmpDeviceLib, System.IntPtr phFmpCgiContent)
        {
            // Returns the native Int16 as is. Nothing here filters zero or negative values before
            // they reach the caller.
            return iiafmpFmpCgiContent_GetContent(phFmpDeviceLib, phFmpCgiContent);
        }

        /// <summary>
        /// IFmpCgiContentからデータを取得(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phFmpCgiContent"></param>
        /// <param name="shIdx"></param>
        /// <param name="dataType"></param>
        /// <param name="pbData"></param>
        /// <param name="dwBufferSize"></param>
        /// <param name="pdwDataLength"></param>
        /// <returns></returns>
        public System.Boolean FmpCgiContent_GetData(System.IntPtr phFmpDeviceLib, System.IntPtr phFmpCgiContent, Int16 shIdx, Int32 dataType, byte[] pbData, UInt32 dwBufferSize, ref UInt32 pdwDataLength)
        {
            // The byte array is pinned and filled in place. dwBufferSize tells the native side its
            // capacity and must not exceed pbData.Length, and pdwDataLength returns the length
            // written. The Boolean result is marshaled from a 4-byte Win32 BOOL by default.
            return iiafmpFmpCgiContent_GetData(phFmpDeviceLib, phFmpCgiContent, shIdx, dataType, pbData, dwBufferSize, ref pdwDataLength);
        }
        #endregion

        #region IMultipleMarker関連
        /// <summary>
        /// IMultipleMarkerを作成(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <returns></returns>
        public System.IntPtr CreateMultipleMarker(System.IntPtr phFmpDeviceLib)
        {
            // Returns the new marker handle unchanged. The color, corner and middle setters and
            // MultipleMarker_WriteCmdString all take it as phMultipleMarker.
            return iiafmpCreateMultipleMarker(phFmpDeviceLib);
        }

        /// <summary>
        /// IMultipleMarkerを削除(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phMultipleMarker"></param>
        public void ReleaseMultipleMarker(System.IntPtr phFmpDeviceLib, System.IntPtr phMultipleMarker)
        {
            // Forwards the marker handle to the native release. The handle is not cleared in the
            // caller's variable.
            iiafmpReleaseMultipleMarker(phFmpDeviceLib, phMultipleMarker);
        }

        /// <summary>
        /// MultipleMarker色情報を取得するインタフェースを公開(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phMultipleMarker"></param>
        /// <param name="pColor"></param>
        public void MultipleMarker_GetColor(System.IntPtr phFmpDeviceLib, System.IntPtr phMultipleMarker, ref RmiaColorRGB pColor)
        {
            // pColor is passed by ref, so the native side writes the marker's color into the
            // caller's RmiaColorRGB.
            iiafmpMultipleMarker_GetColor(phFmpDeviceLib, phMultipleMarker, ref pColor);
        }

        /// <summary>
        /// MultipleMarker色情報を設定するインタフェースを公開(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phMultipleMarker"></param>
        /// <param name="pColor"></param>
        public void MultipleMarker_SetColor(System.IntPtr phFmpDeviceLib, System.IntPtr phMultipleMarker, ref RmiaColorRGB pColor)
        {
            // The color also goes by ref here, so it reaches native code as a pointer. Afterwards
            // the caller's variable holds whatever the native side left in it.
            iiafmpMultipleMarker_SetColor(phFmpDeviceLib, phMultipleMarker, ref pColor);
        }

        /// <summary>
        /// IMultipleMarkerのコーナーマーカーを設定(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phMultipleMarker"></param>
        /// <param name="cornerType"></param>
        /// <param name="pMarkerPoint"></param>
        public void MultipleMarker_SetCornerMarker(System.IntPtr phFmpDeviceLib, System.IntPtr phMultipleMarker, Int32 cornerType, ref MarkerPointInfo pMarkerPoint)
        {
            // cornerType is a bare Int32 with no managed check, and the point is passed by ref as
            // a pointer.
            iiafmpMultipleMarker_SetCornerMarker(phFmpDeviceLib, phMultipleMarker, cornerType, ref pMarkerPoint);
        }

        /// <summary>
        /// IMultipleMarkerの中間マーカー点を追加(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phMultipleMarker"></param>
        /// <param name="edgeType"></param>
        /// <param name="pMarkerPoint"></param>
        public void MultipleMarker_AddMiddleMarker(System.IntPtr phFmpDeviceLib, System.IntPtr phMultipleMarker, Int32 edgeType, ref MarkerPointInfo pMarkerPoint)
        {
            // edgeType is a bare Int32, and each call passes exactly one point, so adding several
            // middle points takes one call per point.
            iiafmpMultipleMarker_AddMiddleMarker(phFmpDeviceLib, phMultipleMarker, edgeType, ref pMarkerPoint);
        }

        /// <summary>
        /// IMultipleMarkerからコマンド文字列を出力する(C言語) 
        /// <para>本関数の呼び出しの前に、pdwCmdLengthにpszCmdStringのバッファサイズを設定しておくこと(C言語)</para>
        /// <para>pdwCmdLengthに終端文字も含めて必要なバッファサイズが設定されて帰るので、それを参考に再度確保しなおして本関数を呼び出す。</para />
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phMultipleMarker"></param>
        /// <param name="pszCmdString"></param>
        /// <param name="dwBufferSize"></param>
        /// <param name="pdwCmdLength"></param>
        public void MultipleMarker_WriteCmdString(System.IntPtr phFmpDeviceLib, System.IntPtr phMultipleMarker, [MarshalAs(UnmanagedType.LPArray), Out] System.Byte[] pszCmdString, Int32 dwBufferSize, ref Int32 pdwCmdLength)
        {
            // As a worked case of the two-pass rule above: if the first call returns 41 in
            // pdwCmdLength, allocate a 41-byte array and call again with dwBufferSize 41. The
            // MarshalAs and Out attributes on this managed parameter do not affect marshaling; the
            // ones on the private extern do. The byte array is pinned, so the text lands in it
            // directly.
            iiafmpMultipleMarker_WriteCmdString(phFmpDeviceLib, phMultipleMarker, pszCmdString, dwBufferSize, ref pdwCmdLength);
        }
        #endregion

        #region IIndividualMarker関連
        /// <summary>
        /// IIndividualMarkerを作成(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <returns></returns>
        public System.IntPtr CreateIndividualMarker(System.IntPtr phFmpDeviceLib)
        {
            // Returns the new individual marker handle unchanged. IndividualMarker_AddEdgeMarker
            // and IndividualMarker_WriteCmdString take it.
            return iiafmpCreateIndividualMarker(phFmpDeviceLib);
        }

        /// <summary>
        /// IIndividualMarkerを削除(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIndividualMarker"></param>
        public void ReleaseIndividualMarker(System.IntPtr phFmpDeviceLib, System.IntPtr phIndividualMarker)
        {
            // Forwards the marker handle to the native release. The class keeps no record of
            // released handles.
            iiafmpReleaseIndividualMarker(phFmpDeviceLib, phIndividualMarker);
        }

        /// <summary>
        /// IIndividualMarkerの指定線の端部に点を追加(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIndividualMarker"></param>
        /// <param name="edgeType"></param>
        /// <param name="pMarkerSolidStart"></param>
        /// <param name="pMarkerSolidEnd"></param>
        /// <param name="pMarkerDotStart"></param>
        /// <param name="pMarkerDotEnd"></param>
        public void IndividualMarker_AddEdgeMarker(System.IntPtr phFmpDeviceLib, System.IntPtr phIndividualMarker, System.Int32 edgeType, ref MarkerPointInfo pMarkerSolidStart, ref MarkerPointInfo pMarkerSolidEnd, ref MarkerPointInfo pMarkerDotStart, ref MarkerPointInfo pMarkerDotEnd)
        {
            // The four marker points are passed by ref in this order: solid start, solid end, dot
            // start, dot end. Swapping two of them compiles, because all four share one type, but
            // sends the points to the wrong slots.
            iiafmpIndividualMarker_AddEdgeMarker(phFmpDeviceLib, phIndividualMarker, edgeType, ref pMarkerSolidStart, ref pMarkerSolidEnd, ref pMarkerDotStart, ref pMarkerDotEnd);
        }

        /// <summary>
        /// IIndividualMarkerからコマンド文字列を出力する(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIndividualMarker"></param>
        /// <param name="pszCmdString"></param>
        /// <param name="dwBufferSize"></param>
        /// <param name="pdwCmdLength"></param>
        public void IndividualMarker_WriteCmdString(System.IntPtr phFmpDeviceLib, System.IntPtr phIndividualMarker, [MarshalAs(UnmanagedType.LPArray), Out] System.Byte[] pszCmdString, Int32 dwBufferSize, ref Int32 pdwCmdLength)
        {
            // Uses the same buffer, size and length parameters as MultipleMarker_WriteCmdString.
            // The byte array is pinned, so the command text is written straight into pszCmdString.
            iiafmpIndividualMarker_WriteCmdString(phFmpDeviceLib, phIndividualMarker, pszCmdString, dwBufferSize, ref pdwCmdLength);
        }
        #endregion

        #region IVssLineMarker関連
        /// <summary>
        /// IVssLineMarkerを作成(C言語) 
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <returns></returns>
        public System.IntPtr CreateVssLineMarker(System.IntPtr phFmpDeviceLib)
        {
            // Returns the new line marker handle unchanged. The mode, line and command-string
            // methods below take it as phVssLineMarker.
            return iiafmpCreateVssLineMarker(phFmpDeviceLib);
        }

        /// <summary>
        /// IVssLineMarkerを削除(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phVssLineMarker"></param>
        public void ReleaseVssLineMarker(System.IntPtr phFmpDeviceLib, System.IntPtr phVssLineMarker)
        {
            // Forwards the line marker handle to the native release. It is not cleared in the
            // caller's variable.
            iiafmpReleaseVssLineMarker(phFmpDeviceLib, phVssLineMarker);
        }

        /// <summary>
        /// Forwards the mode as a bare Int32. Nothing here stores it, so the native marker is the
        /// only place that holds the current mode.
        /// </summary>
        public void VssLineMarker_SetMode(System.IntPtr phFmpDeviceLib, System.IntPtr phVssLineMarker, System.Int32 mode)
        {
            iiafmpVssLineMarker_SetMode(phFmpDeviceLib, phVssLineMarker, mode);
        }

        /// <summary>
        /// IVssLineMarkerのラインを追加(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phVssLineMarker"></param>
        /// <param name="pMarkerLineInfo"></param>
        public void VssLineMarker_AddLineMarker(System.IntPtr phFmpDeviceLib, System.IntPtr phVssLineMarker, ref MarkerLineInfo pMarkerLineInfo)
        {
            // Each call adds one line described by MarkerLineInfo, which is passed by ref as a
            // pointer.
            iiafmpVssLineMarker_AddLineMarker(phFmpDeviceLib, phVssLineMarker, ref pMarkerLineInfo);
        }

        /// <summary>
        /// IVssLineMarkerからコマンド文字列を出力する(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phVssLineMarker"></param>
        /// <param name="pszCmdString"></param>
        /// <param name="dwBufferSize"></param>
        /// <param name="pdwCmdLength"></param>
        public void VssLineMarker_WriteCmdString(System.IntPtr phFmpDeviceLib, System.IntPtr phVssLineMarker, [MarshalAs(UnmanagedType.LPArray), Out] System.Byte[] pszCmdString, Int32 dwBufferSize, ref Int32 pdwCmdLength)
        {
            // Uses the same write-back form as the other marker command writers. pdwCmdLength is
            // by ref, so the length the native side sets reaches the caller.
            iiafmpVssLineMarker_WriteCmdString(phFmpDeviceLib, phVssLineMarker, pszCmdString, dwBufferSize, ref pdwCmdLength);
        }
        #endregion



        #region IFmpCgiExecute関連
        /// <summary>
        /// FMP CGI表示コマンド実行処理(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpOutput"></param>
        /// <param name="phIFmpCgiContent"></param>
        public void FmpCgiExecute_Upload(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, System.IntPtr phIFmpCgiContent)
        {
            // Forwards both the output handle and the content handle unchanged. Neither handle is
            // released here, so the caller still owns the content handle after the upload.
            iiafmpdFmpCgiExecute_Upload(phFmpDeviceLib, phIFmpOutput, phIFmpCgiContent);
        }

        /// <summary>
        /// FMP CGI表示コマンド実行処理(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpOutput"></param>
        /// <param name="dataType"></param>
        /// <param name="phIFmpCgiContent"></param>
        public void FmpCgiExecute_Download(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, Int32 dataType, System.IntPtr phIFmpCgiContent)
        {
            // dataType is a bare Int32, and the content handle is passed in rather than created.
            // The caller therefore owns it and releases it with ReleaseFmpCgiContent.
            iiafmpdFmpCgiExecute_Download(phFmpDeviceLib, phIFmpOutput, dataType, phIFmpCgiContent);
        }

        /// <summary>
        /// FMP CGI表示コマンド実行処理(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpOutput"></param>
        /// <param name="bEnable"></param>
        public void FmpCgiExecute_SetCalibMode(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, [MarshalAs(UnmanagedType.Bool)] System.Boolean bEnable)
        {
            // bEnable reaches native code as a 4-byte Win32 BOOL because the private declaration
            // says so. The same attribute on this managed parameter has no effect on marshaling.
            iiafmpdFmpCgiExecute_SetCalibMode(phFmpDeviceLib, phIFmpOutput, bEnable);
        }

        /// <summary>
        /// FMP CGI取得コマンド実行処理(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpOutput"></param>
        /// <param name="dwCls"></param>
        /// <param name="dwFunc"></param>
        /// <returns></returns>
        public System.Boolean FmpCgiExecute_GetActivation(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, UInt32 dwCls, UInt32 dwFunc)
        {
            // dwCls and dwFunc are forwarded unchecked. The Boolean result is read from the native
            // 4-byte BOOL under default marshaling, so any nonzero value becomes true.
            return iiafmpdFmpCgiExecute_GetActivation(phFmpDeviceLib, phIFmpOutput, dwCls, dwFunc);
        }

        /// <summary>
        /// FMP CGI表示コマンド実行処理(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpOutput"></param>
        /// <param name="pColor"></param>
        public void FmpCgiExecute_SetColorImage(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, ref RmiaColorRGB pColor)
        {
            // The color goes by ref, so native code receives a pointer to the caller's
            // RmiaColorRGB.
            iiafmpdFmpCgiExecute_SetColorImage(phFmpDeviceLib, phIFmpOutput, ref pColor);
        }

        /// <summary>
        /// FMP CGI表示コマンド実行処理(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpOutput"></param>
        public void FmpCgiExecute_SetDGColorPattern(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput)
        {
            // Takes no pattern argument; only the library and output handles are sent.
            iiafmpdFmpCgiExecute_SetDGColorPattern(phFmpDeviceLib, phIFmpOutput);
        }

        /// <summary>
        /// FMP CGI表示コマンド実行処理(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpOutput"></param>
        /// <param name="colorType"></param>
        public void FmpCgiExecute_SetDG3chPattern(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, Int32 colorType)
        {
            // colorType is a bare Int32 with no managed enum. FmpCgiExecute_SetDGGrayPattern uses
            // the same shape.
            iiafmpdFmpCgiExecute_SetDG3chPattern(phFmpDeviceLib, phIFmpOutput, colorType);
        }

        /// <summary>
        /// FMP CGI表示コマンド実行処理(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpOutput"></param>
        /// <param name="colorType"></param>
        public void FmpCgiExecute_SetDGGrayPattern(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, Int32 colorType)
        {
            iiafmpdFmpCgiExecute_SetDGGrayPattern(phFmpDeviceLib, phIFmpOutput, colorType);
        }

        /// <summary>
        /// FMP CGI表示コマンド実行処理(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpOutput"></param>
        /// <param name="dwContentID"></param>
        public void FmpCgiExecute_SetUserContent(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, UInt32 dwContentID)
        {
            // dwContentID is forwarded as an unsigned 32-bit value. It is not checked against
            // anything held here.
            iiafmpdFmpCgiExecute_SetUserContent(phFmpDeviceLib, phIFmpOutput, dwContentID);
        }


        /// <summary>
        /// FMP CGI表示コマンド実行処理(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpOutput"></param>
        /// <param name="dwInputListSize"></param>
        /// <param name="pIMultipleMarker"></param>
        public void FmpCgiExecute_SetEBMultipleMarker(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, UInt32 dwInputListSize, System.IntPtr pIMultipleMarker)
        {
            // Takes one marker handle plus dwInputListSize as a separate count, and both go
            // through unchanged. The marker handle stays owned by the caller.
            iiafmpdFmpCgiExecute_SetEBMultipleMarker(phFmpDeviceLib, phIFmpOutput, dwInputListSize, pIMultipleMarker);
        }

        /// <summary>
        /// FMP CGI表示コマンド実行処理(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpOutput"></param>
        /// <param name="pIndividualMarker"></param>
        public void FmpCgiExecute_SetEBIndividualMarker(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, System.IntPtr pIndividualMarker)
        {
            iiafmpdFmpCgiExecute_SetEBIndividualMarker(phFmpDeviceLib, phIFmpOutput, pIndividualMarker);
        }

        /// <summary>
        /// Mirrors FmpCgiExecute_SetEBIndividualMarker, but for a line marker handle. The handle is
        /// forwarded and not released.
        /// </summary>
        public void FmpCgiExecute_SetEBVssLineMarker(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, System.IntPtr pVssLineMarker)
        {
            iiafmpdFmpCgiExecute_SetEBVssLineMarker(phFmpDeviceLib, phIFmpOutput, pVssLineMarker);
        }

        /// <summary>
        /// FMP CGI表示コマンド実行処理(C言語)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpOutput"></param>
        public void FmpCgiExecute_SetEBHiddenMarker(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput)
        {
            // Takes no marker handle, only the library and output handles.
            iiafmpdFmpCgiExecute_SetEBHiddenMarker(phFmpDeviceLib, phIFmpOutput);
        }
        #endregion

        #region IFmpCmsExecute関連

        /// <summary>
        /// Forwards the DR info without ref, together with a timeout. The native status comes back
        /// through the ResResult ref.
        /// </summary>
        public void FmpCgiExecute_RequestConnectDRServer(IntPtr phFmpDeviceLib, IntPtr phIFmpOutput, FmpDRInfo fmpDRInfo, Int32 timeout, ref ResResult  result)
        {
            iiafmpdFmpCgiExecute_RequestConnectDRServer(phFmpDeviceLib, phIFmpOutput, fmpDRInfo, timeout, ref  result);
        }

        /// <summary>
        /// playListId is marshaled as LPStr, a null-terminated ANSI string, and the outcome comes
        /// back through result.
        /// </summary>
        public void FmpCmsExecute_DeletePlayListData(IntPtr phFmpDeviceLib, IntPtr phIFmpDevice, string playListId, ref ResResult result)
        {
            iiafmpdFmpCmsExecute_DeletePlayListData(phFmpDeviceLib, phIFmpDevice,playListId, ref result);
         }

        /// <summary>
        /// Unlike its neighbours, this method turns the native byte output into a string. It
        /// supplies a buffer, lets the native side fill it and report a length, and then decodes
        /// that many bytes.
        /// </summary>
        public void FmpCmsExecute_GetUserData(IntPtr phFmpDeviceLib, IntPtr phIFmpDevice, out String userdata)
        {
            // The buffer is fixed at 128 bytes and is passed as a bare pointer, so no size reaches
            // the native side. Because byte is blittable, the array is pinned and the native
            // writes land in it directly.
            byte[] byte_param = new byte[128];
            // Starting at 0 means that if the native call leaves the length untouched, the decoded
            // result is the empty string.
            int out_param_length=0;

            // The native int return value is not kept. Only the buffer and out_param_length feed
            // the result.
            iiafmpdFmpCmsExecute_GetUserData(phFmpDeviceLib, phIFmpDevice,byte_param, ref out_param_length);
            // Decodes exactly out_param_length bytes from index 0; it does not stop at a
            // terminating zero. For example, bytes 0x4F 0x4B with a length of 2 give "OK". A
            // length above 128 or below 0 makes GetString throw ArgumentOutOfRangeException, which
            // reaches the caller before userdata is assigned.
            userdata = Encoding.UTF8.GetString(byte_param, 0, out_param_length);
        }


        /// <summary>
        /// Both folder paths are marshaled as null-terminated ANSI strings, and the status comes
        /// back through result.
        /// </summary>
        public void FmpCms_SendCmsData(IntPtr phFmpDeviceLib, IntPtr phIFmpDevice, string szCmsFolder, string szWorkFolder, ref ResResult result)
        {
            iiafmpdFmpCms_SendCmsData(phFmpDeviceLib, phIFmpDevice,szCmsFolder, szWorkFolder, ref result);
        }

        /// <summary>
        /// Has the same folder and status layout as FmpCms_SendCmsData.
        /// </summary>
        public void FmpCms_SendPlayListData(IntPtr phFmpDeviceLib, IntPtr phIFmpDevice, string szCmsFolder, string szWorkFolder, ref ResResult result)
        {
            iiafmpdFmpCms_SendPlayListData(phFmpDeviceLib, phIFmpDevice, szCmsFolder, szWorkFolder, ref result);
        }

        /// <summary>
        /// endFlag is a bare Int32 forwarded unchanged.
        /// </summary>
        public void FmpCms_SetEndSendFlag(IntPtr phFmpDeviceLib, IntPtr phIFmpDevice, Int32 endFlag)
        {
            iiafmpdFmpCms_SetEndSendFlag(phFmpDeviceLib, phIFmpDevice,endFlag);
        }

        /// <summary>
        /// The CMS info goes by ref, so native code gets a pointer to the caller's FmpCmsInfo and
        /// any changes it makes are visible afterwards.
        /// </summary>
        public void FmpCms_SetDeviceParam(IntPtr phFmpDeviceLib, IntPtr phIFmpDevice,ref FmpCmsInfo pFmpCmsInfo)
        {
            iiafmpdFmpCms_SetDeviceParam(phFmpDeviceLib, phIFmpDevice, ref pFmpCmsInfo);
        }

        /// <summary>
        /// Like FmpCms_SetDeviceParam, this passes the info by ref, here an FmpDRInfo.
        /// </summary>
        public void FmpDR_SetDeviceParam(IntPtr phFmpDeviceLib, IntPtr phIFmpDevice, ref FmpDRInfo pFmpDRInfo)
        {
            iiafmpdFmpDR_SetDeviceParam(phFmpDeviceLib, phIFmpDevice, ref pFmpDRInfo);
        }

        /// <summary>
        /// Has two ref outputs: result for the status and pFmpDeviceInfo for the device data.
        /// </summary>
        public void FmpCms_GetDeviceInfo(IntPtr phFmpDeviceLib, IntPtr phIFmpDevice, ref ResResult result, ref VisualDeviceInfo pFmpDeviceInfo)
        {
            iiafmpdFmpCms_GetDeviceInfo(phFmpDeviceLib, phIFmpDevice, ref result, ref pFmpDeviceInfo);
        }

        /// <summary>
        /// The five delegates become unmanaged function pointers only for the length of this call's
        /// marshaling. A marshaled pointer does not keep its delegate alive, so the caller must
        /// hold each delegate, for example in a field, for as long as the connection can invoke it.
        /// The Int32 status is returned unchanged.
        /// </summary>
        public Int32 FmpDR_ConnectToServer(IntPtr phFmpDeviceLib, FmpDRInfo phIFmpDRInfo,
                                                        DRCommandCallBack m_drCommandCallBack,
                                                        DRResponseCallBack m_drResponseCallBack,
                                                        DRStatusCallBack m_drStatusCallBack,
                                                        DRTransferCallBack m_drTransferCallBack,
                                    DRConnectStatusCallBack m_drConnectStatusCallBack) 
    {
            return  iiafmpdFmpDR_ConnectToServer(phFmpDeviceLib, phIFmpDRInfo, m_drCommandCallBack, m_drResponseCallBack, m_drStatusCallBack, m_drTransferCallBack, m_drConnectStatusCallBack);
    }

        /// <summary>
        /// Takes only the library handle. Compare FmpDR_DisconnectReq, which addresses one device
        /// with a command ID.
        /// </summary>
        public Int32 FmpDR_DisConnect(IntPtr phFmpDeviceLib)
        {
            return iiafmpdFmpDR_DisConnect(phFmpDeviceLib);
        }

        /// <summary>
        /// DeviceIDSet is passed without ref, while FmpDR_GetDeviceID takes it by ref to receive
        /// IDs.
        /// </summary>
        public Int32 FmpDR_SetDeviceID(IntPtr phFmpDeviceLib, IntPtr phIFmpDevice, DeviceIDSet deviceIdSet)
        {
            return iiafmpdFmpDR_SetDeviceID(phFmpDeviceLib, phIFmpDevice, deviceIdSet);      
        }

        public Int32 FmpDR_GetDeviceID(IntPtr phFmpDeviceLib, IntPtr phIFmpDevice,ref DeviceIDSet deviceIdSet)
        {
            return iiafmpdFmpDR_GetDeviceID(phFmpDeviceLib, phIFmpDevice, ref deviceIdSet);
        }

        /// <summary>
        /// deviceList must be allocated by the caller, because native code receives only a pointer.
        /// deviceCount must not describe more room than deviceList.Length, and since it is by ref,
        /// the native side may update it.
        /// </summary>
        public Int32 FmpDR_GetDeviceList(IntPtr phFmpDeviceLib, ref UInt32 deviceCount, DeviceParam[] deviceList)
        {
            return  iiafmpdFmpDR_GetDeviceList(phFmpDeviceLib, ref deviceCount, deviceList);
        }

        /// <summary>
        /// commandID is an ANSI string and llCurrentTime a 64-bit value. The reply lands in
        /// drResponse through its ref.
        /// </summary>
        public Int32 FmpDR_GetSystemTime(IntPtr phFmpDeviceLib, IntPtr phIFmpDevice, string commandID, Int64 llCurrentTime, ref DRResponse drResponse)
        {
            return iiafmpdFmpDR_GetSystemTime(phFmpDeviceLib, phIFmpDevice, commandID, llCurrentTime, ref drResponse);
        }

        /// <summary>
        /// Both IDs are ANSI strings, and the Int32 native status is returned as is.
        /// </summary>
        public Int32 FmpDR_SelectPlayList(IntPtr phFmpDeviceLib, IntPtr phIFmpDevice, string commandID, string szPlayListId)
        {
            return iiafmpdFmpDR_SelectPlayList(phFmpDeviceLib, phIFmpDevice, commandID, szPlayListId);
        }

        /// <summary>
        /// Start time and play position are 64-bit values forwarded without conversion or range
        /// checks.
        /// </summary>
        public Int32 FmpDR_PlayPlayList(IntPtr phFmpDeviceLib, IntPtr phIFmpDevice, string commandID, Int64 dwStartTime, Int64 dwPlayPosition)
        {
            return iiafmpdFmpDR_PlayPlayList(phFmpDeviceLib, phIFmpDevice,commandID, dwStartTime, dwPlayPosition);
        }

        /// <summary>
        /// Stop and pause each take one 64-bit position alongside the command ID.
        /// </summary>
        public Int32 FmpDR_StopPlayList(IntPtr phFmpDeviceLib, IntPtr phIFmpDevice, string commandID, Int64 dwPosition)
        {
            return iiafmpdFmpDR_StopPlayList(phFmpDeviceLib, phIFmpDevice,commandID, dwPosition);
        }

        public Int32 FmpDR_PausePlayList(IntPtr phFmpDeviceLib, IntPtr phIFmpDevice, string commandID, Int64 dwPosition)
        {
            return iiafmpdFmpDR_PausePlayList(phFmpDeviceLib, phIFmpDevice, commandID, dwPosition);
        }

        /// <summary>
        /// Seek uses the same start-time and position pair as FmpDR_PlayPlayList.
        /// </summary>
        public Int32 FmpDR_SeekPlayList(IntPtr phFmpDeviceLib, IntPtr phIFmpDevice, string commandID, Int64 dwStartTime, Int64 dwPlayPosition)
        {
            return iiafmpdFmpDR_SeekPlayList(phFmpDeviceLib, phIFmpDevice, commandID, dwStartTime, dwPlayPosition);
        }

        /// <summary>
        /// isLoop is marshaled by default as a 4-byte Win32 BOOL.
        /// </summary>
        public Int32 FmpDR_LoopPlayList(IntPtr phFmpDeviceLib, IntPtr phIFmpDevice, string commandID, bool isLoop)
        {
            return iiafmpdFmpDR_LoopPlayList(phFmpDeviceLib, phIFmpDevice, commandID, isLoop);
        }

        /// <summary>
        /// Sends a disconnect request for one device, identified by its handle and a command ID.
        /// The Int32 status is returned as is.
        /// </summary>
        public Int32 FmpDR_DisconnectReq(IntPtr phFmpDeviceLib, IntPtr phIFmpDevice, string commandID)
        {
            return iiafmpdFmpDR_DisconnectReq(phFmpDeviceLib, phIFmpDevice, commandID);
        }




        #endregion

        #region IFmpCMSDecorator関連

        /// <summary>
        /// The native side writes the status into result and the CMS data into pFmpCMSDetail
        /// through the two refs.
        /// </summary>
        public void FmpCgiExecute_GetCmsInfo(IntPtr phFmpDeviceLib, IntPtr phIFmpOutput, ref ResResult result, ref FmpCMSDetail pFmpCMSDetail)
        {
            iiafmpdFmpCgiExecute_GetCmsInfo(phFmpDeviceLib, phIFmpOutput, ref result, ref pFmpCMSDetail);
        }

        #endregion

        /// <summary>
        /// pFmpMasterInfo is by ref, so the data the native side writes reaches the caller's
        /// FmpInfo.
        /// </summary>
        public void FmpCgiExecute_GetMasterIp(IntPtr phFmpDeviceLib, IntPtr phIFmpOutput,ref FmpInfo pFmpMasterInfo)
        {
            iiafmpdFmpCgiExecute_GetMasterIp(phFmpDeviceLib, phIFmpOutput, ref pFmpMasterInfo);
        }

        #region IFmpCmdDecorator関連

        #region 幾何設定結果取得実行
        /// <summary>
        /// 幾何補正可能モードの一覧を取得する
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpOutput"></param>
        /// <param name="dwInputListSize"></param>
        /// <param name="pCmdValueSetList"></param>
        /// <param name="pdwAvailListSize"></param>
        public void FmpCmdExecute_GetGeometoryModeList(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, UInt32 dwInputListSize, [MarshalAs(UnmanagedType.LPArray), Out]IIAPjCmdValueSet[] pCmdValueSetList, ref UInt32 pdwAvailListSize)
        {
            // dwInputListSize is the only size passed with the array, so keep it at or below
            // pCmdValueSetList.Length. For example, a 10-element array allows up to 10. The
            // attributes on this managed parameter do not drive marshaling; the extern's
            // attributes do.
            iiafmpdFmpCmdExecute_GetGeometoryModeList(phFmpDeviceLib, phIFmpOutput, dwInputListSize, pCmdValueSetList, ref pdwAvailListSize);
        }
        /// <summary>
        /// 幾何補正モード取得(C言語でのFmpCmdExecute_GetGeometoryMode関数に対応する機能)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpOutput"></param>
        /// <param name="pCmdValueSet"></param>
        public void FmpCmdExecute_GetGeometoryMode(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, ref IIAPjCmdValueSet pCmdValueSet)
        {
            // The current mode is written into the caller's pCmdValueSet through the ref pointer.
            iiafmpdFmpCmdExecute_GetGeometoryMode(phFmpDeviceLib, phIFmpOutput, ref pCmdValueSet);
        }

        /// <summary>
        /// 幾何補正モード設定(C言語でのFmpCmdExecute_SetGeometoryMode関数に対応する機能)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpOutput"></param>
        /// <param name="pCmdValueSet"></param>
        public void FmpCmdExecute_SetGeometoryMode(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, ref IIAPjCmdValueSet pCmdValueSet)
        {
            // The caller fills pCmdValueSet with the mode to apply. The ref form means any native
            // changes show up in the caller's variable afterwards.
            iiafmpdFmpCmdExecute_SetGeometoryMode(phFmpDeviceLib, phIFmpOutput, ref pCmdValueSet);
        }
        #endregion
        #region パターン発生・Cursol・枠表示(プロジェクター制御向け機能実装)

        /// <summary>
        /// テストパターン一覧を取得(C言語でのFmpCmdExecute_GetTestPatternList関数に対応する機能)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpOutput"></param>
        /// <param name="dwInputListSize"></param>
        /// <param name="pCmdValueSetList"></param>
        /// <param name="pdwAvailListSize"></param>
        public void FmpCmdExecute_GetTestPatternList(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, UInt32 dwInputListSize, [MarshalAs(UnmanagedType.LPArray), Out]IIAPjCmdValueSet[] pCmdValueSetList, ref UInt32 pdwAvailListSize)
        {
            // Follows the same capacity-and-count rule as FmpCmdExecute_GetGeometoryModeList.
            iiafmpdFmpCmdExecute_GetTestPatternList(phFmpDeviceLib, phIFmpOutput, dwInputListSize, pCmdValueSetList, ref pdwAvailListSize);
        }

        /// <summary>
        /// テストパターン取得(C言語でのFmpCmdExecute_GetTestPattern関数に対応する機能)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpOutput"></param>
        /// <param name="pCmdValueSet"></param>
        public void FmpCmdExecute_GetTestPattern(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, ref IIAPjCmdValueSet pCmdValueSet)
        {
            // Reads the current pattern into the caller's pCmdValueSet through the ref.
            iiafmpdFmpCmdExecute_GetTestPattern(phFmpDeviceLib, phIFmpOutput, ref pCmdValueSet);
        }

        /// <summary>
        /// テストパターン設定(C言語でのFmpCmdExecute_SetTestPattern関数に対応する機能)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpOutput"></param>
        /// <param name="pCmdValueSet"></param>
        public void FmpCmdExecute_SetTestPattern(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, ref IIAPjCmdValueSet pCmdValueSet)
        {
            // Sends the pattern held in pCmdValueSet. The ref form lets native changes come back
            // to the caller.
            iiafmpdFmpCmdExecute_SetTestPattern(phFmpDeviceLib, phIFmpOutput, ref pCmdValueSet);
        }

        /// <summary>
        /// 格子表示のみ表示(C言語でのFmpCmdExecute_SetDispGridAll関数に対応する機能)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpOutput"></param>
        /// <param name="pCmdValueSet"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="color"></param>
        public void FmpCmdExecute_SetDispGridAll(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, ref IIAPjCmdValueSet pCmdValueSet, Int32 width, Int32 height, Int32 color)
        {
            // width, height and color pass through unchanged, with no managed range check.
            iiafmpdFmpCmdExecute_SetDispGridAll(phFmpDeviceLib, phIFmpOutput, ref pCmdValueSet, width, height, color);
        }
        /// <summary>
        /// Cursor表示のみ表示(C言語でのFmpCmdExecute_SetDispCursorAll関数に対応する機能)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpOutput"></param>
        /// <param name="pCmdValueSet"></param>
        /// <param name="positionX"></param>
        /// <param name="positionY"></param>
        /// <param name="kind"></param>
        public void FmpCmdExecute_SetDispCursorAll(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, ref IIAPjCmdValueSet pCmdValueSet, Int32 positionX, Int32 positionY, Int32 kind)
        {
            // positionX, positionY and kind pass through unchanged, with no managed range check.
            iiafmpdFmpCmdExecute_SetDispCursorAll(phFmpDeviceLib, phIFmpOutput, ref pCmdValueSet, positionX, positionY, kind);
        }

        #endregion
        #region カスタムコマンド設定(ターゲット制御向け機能実装)
        /// <summary>
        /// protocolTypes is a bare Int32, and functionName and commandName go as ANSI strings. The
        /// result fills pCmdValueSet.
        /// </summary>
        public void FmpCmdExecute_GetCustomCommand(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput,Int32 protocolTypes, string functionName, string commandName, ref IIAPjCmdValueSet pCmdValueSet)
        {
            iiafmpdFmpCmdExecute_GetCustomCommand(phFmpDeviceLib, phIFmpOutput, protocolTypes, functionName, commandName, ref pCmdValueSet);
        }
        /// <summary>
        /// cursorNum is the count passed with the cursor array and must not exceed its length,
        /// since native code receives only a pointer. The In attribute on the extern means element
        /// changes do not return.
        /// </summary>
        public void FmpCmdExecute_SetDispCursorCameraLink(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, ref IIAPjCmdValueSet pCmdValueSet, [MarshalAs(UnmanagedType.LPArray), In]IIACameraLinkCursor[] pCameraLinkCursor, UInt32 cursorNum)
        {
            iiafmpdFmpCmdExecute_SetDispCursorCameraLink(phFmpDeviceLib, phIFmpOutput, ref pCmdValueSet, pCameraLinkCursor, cursorNum);
        }
        /// <summary>
        /// Has only the value set as payload, passed by ref.
        /// </summary>
        public void FmpCmdExecute_SetPanelOuterFrameCameraLink(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, ref IIAPjCmdValueSet pCmdValueSet)
        {
            iiafmpdFmpCmdExecute_SetPanelOuterFrameCameraLink(phFmpDeviceLib, phIFmpOutput, ref pCmdValueSet);
        }

        /// <summary>
        /// Wraps iiafmpdFmpCmdExecute_GetCustomCommandParam so callers get a string instead of
        /// bytes. It uses the same 128-byte buffer scheme as FmpCmsExecute_GetUserData.
        /// </summary>
        public void FmpCmdExecute_GetCustomCommandParamString(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput,Int32 protocolTypes, string functionName, string commandName, out string paramString)
        {
            // The buffer is a fixed 128 bytes and is pinned during the call. No size argument goes
            // to the native side with it.
            byte[] byte_param = new byte[128];
            // Stays at 0 if the native side writes nothing, which yields an empty paramString.
            int out_param_length = 0;
            // The native side fills byte_param and sets out_param_length through its ref. There is
            // no return value to check.
            iiafmpdFmpCmdExecute_GetCustomCommandParam(phFmpDeviceLib, phIFmpOutput, protocolTypes, functionName, commandName, byte_param, ref out_param_length);
            // Decodes the first out_param_length bytes as UTF-8; for example, a length of 3 with
            // bytes 0x61 0x62 0x63 gives "abc". A length outside 0 to 128 makes GetString throw
            // ArgumentOutOfRangeException. In that case paramString is never assigned and the
            // exception reaches the caller.
            paramString = Encoding.UTF8.GetString(byte_param, 0, out_param_length);
        }

        /// <summary>
        /// Has the same argument layout as FmpCmdExecute_GetCustomCommand, but sends the value set
        /// instead of reading it.
        /// </summary>
        public void FmpCmdExecute_SetCustomCommand(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput,Int32 protocolTypes, string functionName, string commandName, ref IIAPjCmdValueSet pCmdValueSet)
        {
            iiafmpdFmpCmdExecute_SetCustomCommand(phFmpDeviceLib, phIFmpOutput, protocolTypes, functionName, commandName, ref pCmdValueSet);
        }

        /// <summary>
        /// Sends a single int in place of a value set, so nothing returns through the arguments.
        /// </summary>
        public void FmpCmdExecute_SetIntValueCommand(IntPtr phFmpDeviceLib, IntPtr phIFmpOutput,Int32 protocolTypes, string functionName, string commandName, int intValue)
        {
            iiafmpdFmpCmdExecute_SetIntValueCommand(phFmpDeviceLib, phIFmpOutput, protocolTypes, functionName, commandName, intValue);
        }

        /// <summary>
        /// FMPモデル一覧を取得(C言語でのFmpCmdExecute_GetFmpModelInfo関数に対応する機能)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpOutput"></param>
        /// <param name="pCmdValueSet"></param>
        public void FmpCmdExecute_GetFmpModelInfo(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, ref IIAPjCmdValueSet pCmdValueSet)
        {
            // Model information comes back by filling the caller's pCmdValueSet through the ref.
            iiafmpdFmpCmdExecute_GetFmpModelInfo(phFmpDeviceLib, phIFmpOutput, ref pCmdValueSet);
        }
        #endregion
        #region 接続設定

        /// <summary>
        /// 接続正常性確認機能(C言語でのFmpCmdExecute_CheckConnectStatus関数に対応する機能)
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="phIFmpOutput"></param>
        /// <returns></returns>
        public UInt32 FmpCmdExecute_CheckConnectStatus(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput)
        {
            // Returns the native UInt32 unchanged, with no mapping to a managed type.
            return iiafmpdFmpCmdExecute_CheckConnectStatus(phFmpDeviceLib, phIFmpOutput);
        }
        #endregion

        #region 幾何結果設定

        /// <summary>
        /// The byte array is pinned and passed as a bare pointer beside the two counts. The native
        /// UInt32 result is returned as is.
        /// </summary>
        public UInt32 FmpCmdExecute_SetGeoGridPoint(System.IntPtr phFmpDeviceLib, System.IntPtr phIFmpOutput, Int32 horCount, Int32 verCount, byte[] pointInfo)
        {
             return iiafmpdFmpCmdExecute_SetGeoGridPoint(phFmpDeviceLib, phIFmpOutput, horCount, verCount, pointInfo);
        }

        #endregion

        #endregion

        #region 暗号化処理関連
        /// <summary>
        /// inBuffLen is passed separately from inBuff and must not exceed inBuff.Length. outBuff is
        /// a pinned byte array, so native writes land in it, and outBuffLen travels both ways by
        /// ref.
        /// </summary>
        public void CommonUtility_DeCryptText(byte[] inBuff, int inBuffLen, byte[] outBuff, ref int outBuffLen)
        {
            iiaCommonUtility_DeCryptText(inBuff, inBuffLen, outBuff, ref outBuffLen);
        }

        /// <summary>
        /// Follows the same buffer and length rules as CommonUtility_DeCryptText. The caller
        /// allocates outBuff large enough for the output.
        /// </summary>
        public void CommonUtility_CryptText(byte[] inBuff, int inBuffLen, byte[] outBuff, ref int outBuffLen)
        {
            iiaCommonUtility_CryptText(inBuff, inBuffLen, outBuff, ref outBuffLen);
        }
        #endregion

        #region 暗号化処理関連

        /// <summary>
        /// Follows the same buffer rules. outBuff must be allocated by the caller with room for the
        /// output, since only a pointer reaches native code.
        /// </summary>
        public void CommonUtility_DeCryptTextAES(byte[] inBuff, int inBuffLen, byte[] outBuff, ref int outBuffLen)
        {
            iiaCommonUtility_DeCryptTextAES(inBuff, inBuffLen, outBuff, ref outBuffLen);
        }

        /// <summary>
        /// Adds funcMode, a bare int forwarded unchanged. The buffer rules are those of
        /// CommonUtility_CryptText.
        /// </summary>
        public void CommonUtility_CryptTextAES(byte[] inBuff, int inBuffLen, byte[] outBuff, ref int outBuffLen, int funcMode)
        {
            iiaCommonUtility_CryptTextAES(inBuff, inBuffLen, outBuff, ref outBuffLen, funcMode);
        }
        #endregion

        #region 色補正データ登録/取得処理
        /// <summary>
        /// マッチング結果色補正データ登録処理
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="szOutFilePath"></param>
        /// <param name="pbFileData"></param>
        /// <param name="dwDataSize"></param>
        public void ColorMatching_SetPngData(System.IntPtr phFmpDeviceLib, string szOutFilePath, byte[] pbFileData, UInt32 dwDataSize)
        {
            // dwDataSize must not exceed pbFileData.Length, since only a pointer to the array is
            // passed. szOutFilePath is marshaled as an ANSI string.
            iiafmpColorImageManager_SetPngData(phFmpDeviceLib,szOutFilePath, pbFileData, dwDataSize);
        }



        /// <summary>
        /// 撮像画像より色補正データ取得及び保存
        /// </summary>
        /// <param name="phFmpDeviceLib"></param>
        /// <param name="szOutFilePath"></param>
        /// <param name="pbData"></param>
        /// <param name="dwDataSize"></param>
        /// <param name="pdwWriteSize"></param>
        public void ColorImageManager_GetPngData(System.IntPtr phFmpDeviceLib, string szOutFilePath, byte[] pbData, UInt32 dwDataSize, ref UInt32 pdwWriteSize)
        {
            // pbData is pinned and written in place, and dwDataSize gives the native side its
            // capacity, so it must not exceed pbData.Length. The number of bytes written comes
            // back through pdwWriteSize.
            iiafmpColorImageManager_GetPngData(phFmpDeviceLib, szOutFilePath, pbData, dwDataSize, ref pdwWriteSize);
        }
        #endregion

    }
}
