/*
 * Wraps the automatic adjustment routines for calibration point tables and their lists, image
 * saving and resizing, and automatic zoom and shift, as thin instance methods that forward every
 * argument unchanged to the iiaaadj-prefixed and iia-prefixed routines of the same name. Each call
 * takes the library handle first, and most also take one or more object handles after it. The
 * caller holds those handles and passes them back on later calls. Results come back through return
 * values or ref parameters, and no wrapper checks handles, indexes or sizes before the call.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace LorviZa.Service
{
    public partial class IIAAutoAdjustNative
    {
        #region RmiaCalibPointTable

        /// <summary>
        /// CamID and ProjectorID are ref, so their current values go in and whatever the routine
        /// writes comes back. pszName is the caller's StringBuilder, passed through to be filled.
        /// </summary>
        public void RmiaCalibPointTable_GetNameInfo(IntPtr iAutoAdjustLib, IntPtr phRmiaCalibPointTable, ref int CamID, ref int ProjectorID, StringBuilder pszName)
        {
            iiaaadjRmiaCalibPointTable_GetNameInfo(iAutoAdjustLib, phRmiaCalibPointTable, ref CamID, ref ProjectorID, pszName);
        }

        /// <summary>
        /// lTableSize is forwarded as given, with no check for zero or negative values.
        /// </summary>
        public void RmiaCalibPointTable_SetTableSize(IntPtr iAutoAdjustLib, IntPtr phRmiaCalibPointTable, int lTableSize)
        {
            iiaaadjRmiaCalibPointTable_SetTableSize(iAutoAdjustLib, phRmiaCalibPointTable, lTableSize);
        }

        /// <summary>
        /// The size comes back through the ref argument, not as a return value.
        /// </summary>
        public void RmiaCalibPointTable_GetTableSize(IntPtr iAutoAdjustLib, IntPtr phRmiaCalibPointTable, ref int lTableSize)
        {
            iiaaadjRmiaCalibPointTable_GetTableSize(iAutoAdjustLib, phRmiaCalibPointTable, ref lTableSize);
        }

        /// <summary>
        /// structLutItem is passed by value, so the routine gets a copy and later changes to the
        /// caller's struct do not reach it. idx is not range-checked here.
        /// </summary>
        public void RmiaCalibPointTable_SetLutItem(IntPtr iAutoAdjustLib, IntPtr phRmiaCalibPointTable, int idx, RmiaCalibLUT2D structLutItem)
        {
            iiaaadjRmiaCalibPointTable_SetLutItem(iAutoAdjustLib, phRmiaCalibPointTable, idx, structLutItem);
        }

        /// <summary>
        /// Fills the caller's struct in place through ref, so its current contents are passed in as
        /// well.
        /// </summary>
        public void RmiaCalibPointTable_GetLutItem(IntPtr iAutoAdjustLib, IntPtr phRmiaCalibPointTable, int idx, ref RmiaCalibLUT2D structCameraData)
        {
            iiaaadjRmiaCalibPointTable_GetLutItem(iAutoAdjustLib, phRmiaCalibPointTable, idx, ref structCameraData);
        }

        /// <summary>
        /// The serialized data arrives as a string together with an explicit size, dwDataSize, and
        /// both are forwarded unchanged.
        /// </summary>
        public void RmiaCalibPointTable_DeSerialize(IntPtr iAutoAdjustLib, IntPtr phRmiaCalibPointTable, string pbFileData, uint dwDataSize)
        {
            iiaaadjRmiaCalibPointTable_DeSerialize(iAutoAdjustLib, phRmiaCalibPointTable, pbFileData, dwDataSize);
        }

        /// <summary>
        /// The caller allocates pbFileData and gives its length in dwDataSize, and a count comes
        /// back through pdwWriteSize.
        /// </summary>
        public void RmiaCalibPointTable_Serialize(IntPtr iAutoAdjustLib, IntPtr phRmiaCalibPointTable, Byte[] pbFileData, uint dwDataSize, ref uint pdwWriteSize)
        {
            iiaaadjRmiaCalibPointTable_Serialize(iAutoAdjustLib, phRmiaCalibPointTable, pbFileData, dwDataSize, ref pdwWriteSize);
        }

        public void RmiaCalibPointTable_Finalize(IntPtr iAutoAdjustLib, IntPtr phRmiaCalibPointTable)
        {
            iiaaadjRmiaCalibPointTable_Finalize(iAutoAdjustLib, phRmiaCalibPointTable);
        }

        /// <summary>
        /// Returns the list handle that the RmiaCalibPointTableList_* methods and
        /// ReleaseRmiaCalibPointTableList take as their second argument.
        /// </summary>
        public IntPtr CreateRmiaCalibPointTableList(IntPtr iAutoAdjustLib)
        {
            return iiaaadjCreateRmiaCalibPointTableList(iAutoAdjustLib);
        }

        public void ReleaseRmiaCalibPointTableList(IntPtr iAutoAdjustLib, IntPtr phRmiaCalibPointTableList)
        {
            iiaaadjReleaseRmiaCalibPointTableList(iAutoAdjustLib, phRmiaCalibPointTableList);
        }

        public void RmiaCalibPointTableList_Initialize(IntPtr iAutoAdjustLib, IntPtr phRmiaCalibPointTableList, int ProjectorID, string pszName)
        {
            iiaaadjRmiaCalibPointTableList_Initialize(iAutoAdjustLib, phRmiaCalibPointTableList, ProjectorID, pszName);
        }

        public void RmiaCalibPointTableList_GetNameInfo(IntPtr iAutoAdjustLib, IntPtr phRmiaCalibPointTableList, ref int pProjectorID, StringBuilder pszName)
        {
            iiaaadjRmiaCalibPointTableList_GetNameInfo(iAutoAdjustLib, phRmiaCalibPointTableList, ref pProjectorID, pszName);
        }

        /// <summary>
        /// pICpt is forwarded as a raw handle, and nothing here records which side releases it
        /// afterwards.
        /// </summary>
        public void RmiaCalibPointTableList_AddCpt(IntPtr iAutoAdjustLib, IntPtr phRmiaCalibPointTableList, IntPtr pICpt)
        {
            iiaaadjRmiaCalibPointTableList_AddCpt(iAutoAdjustLib, phRmiaCalibPointTableList, pICpt);
        }

        public void RmiaCalibPointTableList_GetCptListSize(IntPtr iAutoAdjustLib, IntPtr phRmiaCalibPointTableList, ref uint pdwListSize)
        {
            iiaaadjRmiaCalibPointTableList_GetCptListSize(iAutoAdjustLib, phRmiaCalibPointTableList, ref pdwListSize);
        }

        /// <summary>
        /// dwListIdx is unsigned, so a negative index cannot be passed. The count to index against
        /// comes from GetCptListSize, and no bound check is made here.
        /// </summary>
        public IntPtr RmiaCalibPointTableList_GetCpt(IntPtr iAutoAdjustLib, IntPtr phRmiaCalibPointTableList, uint dwListIdx)
        {
            return iiaaadjRmiaCalibPointTableList_GetCpt(iAutoAdjustLib, phRmiaCalibPointTableList, dwListIdx);
        }

        public void RmiaCalibPointTableList_Finalize(IntPtr iAutoAdjustLib, IntPtr phRmiaCalibPointTableList)
        {
            iiaaadjRmiaCalibPointTableList_Finalize(iAutoAdjustLib, phRmiaCalibPointTableList);
        }
        #endregion

        #region RmiaImageUtility
        public IntPtr RmiaImageUtility_CreateRmiaImageUtility(IntPtr phAutoAdjustLib)
        {
            return iiaRmiaImageUtility_CreateRmiaImageUtility(phAutoAdjustLib);
        }

        /// <summary>
        /// Unlike the other release wrappers in this file, this one hands back the routine's IntPtr
        /// result.
        /// </summary>
        public IntPtr RmiaImageUtility_ReleaseRmiaImageUtility(IntPtr phAutoAdjustLib, IntPtr pIRmiaImageUtility)
        {
            return iiaRmiaImageUtility_ReleaseRmiaImageUtility(phAutoAdjustLib, pIRmiaImageUtility);
        }

        public void RmiaImageUtility_RmiaImage_PutImageFile(IntPtr phAutoAdjustLib, IntPtr cIRmiaImageUtility, IntPtr pIVideoFrame
                                                                                                              , string pszBmpFilePath, int iTargetWidth, int iTargetHeight)
        {
            iiaRmiaImageUtility_RmiaImage_PutImageFile(phAutoAdjustLib, cIRmiaImageUtility, pIVideoFrame
                                                                                         , pszBmpFilePath, iTargetWidth, iTargetHeight);
        }

        /// <summary>
        /// The sizes are uint here but int in PutImageFile. The resized frame handle comes back
        /// through pReSizeIVideoFrame, while the caller's pIVideoFrame variable is left as it was
        /// because it is passed by value.
        /// </summary>
        public void RmiaImageUtility_RmiaImage_ResizeVideoFrame(IntPtr phAutoAdjustLib, IntPtr cIRmiaImageUtility, IntPtr pIVideoFrame
                                                                                                                  , uint iTargetWidth, uint iTargetHeight, ref IntPtr pReSizeIVideoFrame)
        {
            iiaRmiaImageUtility_RmiaImage_ResizeVideoFrame(phAutoAdjustLib, cIRmiaImageUtility, pIVideoFrame
                                                                                             , iTargetWidth, iTargetHeight, ref pReSizeIVideoFrame);
        }

        /// <summary>
        /// Takes a frame handle without an image utility handle, unlike the other two frame
        /// methods, and returns the routine's IntPtr result.
        /// </summary>
        public IntPtr RmiaImageUtility_ReleaseResizeVideoFrame(IntPtr phAutoAdjustLib, IntPtr pIVideoFrame)
        {
            return iiaRmiaImageUtility_ReleaseResizeVideoFrame(phAutoAdjustLib, pIVideoFrame);
        }
        #endregion

        #region RmiaAutoZoomShiftParam
        /// <summary>
        /// 型内で管理されているRmiaAutoZoomShiftParamのオブジェクトを返す
        /// </summary>
        public IntPtr CreateRmiaAutoZoomShiftParam(IntPtr iAutoAdjustLib)
        {
            return iiaaadjCreateRmiaAutoZoomShiftParam(iAutoAdjustLib);
        }
        public void RmiaAutoZoomShiftParam_Initialize(IntPtr iAutoAdjustLib, IntPtr iIRmiaAutoZoomShiftParam)
        {
            iiaaadjRmiaAutoZoomShiftParam_Initialize(iAutoAdjustLib, iIRmiaAutoZoomShiftParam);
        }
        /// <summary>
        /// param is a struct copied on the call. The zoom-shift object is then given this param
        /// object through RmiaAutoZoomShift_SetParam, which takes its handle.
        /// </summary>
        public void RmiaAutoZoomShiftParam_SetParam(IntPtr iAutoAdjustLib, IntPtr iIRmiaAutoZoomShiftParam, RmiaAutoZoomShiftParam param)
        {
            iiaaadjRmiaAutoZoomShiftParam_SetParam(iAutoAdjustLib, iIRmiaAutoZoomShiftParam, param);
        }
        /// <summary>
        /// The layout setters and the image provider setter forward raw handles as they are.
        /// </summary>
        public void RmiaAutoZoomShiftParam_SetRmiaCameraLayout(IntPtr iAutoAdjustLib, IntPtr iIRmiaAutoZoomShiftParam, IntPtr iICameraLayout)
        {
            iiaaadjRmiaAutoZoomShiftParam_SetRmiaCameraLayout(iAutoAdjustLib, iIRmiaAutoZoomShiftParam, iICameraLayout);
        }
        public void RmiaAutoZoomShiftParam_SetRmiaProjectorLayout(IntPtr iAutoAdjustLib, IntPtr iIRmiaAutoZoomShiftParam, IntPtr iIProjecorLayout)
        {
            iiaaadjRmiaAutoZoomShiftParam_SetRmiaProjectorLayout(iAutoAdjustLib, iIRmiaAutoZoomShiftParam, iIProjecorLayout);
        }
        public void RmiaAutoZoomShiftParam_SetRmiaImageProviders(IntPtr iAutoAdjustLib, IntPtr iIRmiaAutoZoomShiftParam, IntPtr iImageProvider)
        {
            iiaaadjRmiaAutoZoomShiftParam_SetRmiaImageProviders(iAutoAdjustLib, iIRmiaAutoZoomShiftParam, iImageProvider);
        }
        /// <summary>
        /// RmiaAutoZoomShiftParamのオブジェクトの参照を解除している
        /// </summary>
        public void ReleaseRmiaAutoZoomShiftParam(IntPtr iAutoAdjustLib, IntPtr iIRmiaAutoZoomShiftParam)
        {
            iiaaadjReleaseRmiaAutoZoomShiftParam(iAutoAdjustLib, iIRmiaAutoZoomShiftParam);
        }
        #endregion

        #region RmiaAutoZoomShift
        /// <summary>
        /// 内部でインスタンスを確保してポインタを返す
        /// 参照の解放処理を行わないと、メモリリークを起こす
        /// </summary>
        public IntPtr CreateRmiaAutoZoomShift(IntPtr iAutoAdjustLib)
        {
            return iiaaadjCreateRmiaAutoZoomShift(iAutoAdjustLib);
        }
        public void RmiaAutoZoomShift_Initialize(IntPtr iAutoAdjustLib, IntPtr iIRmiaAutoZoomShift)
        {
            iiaaadjRmiaAutoZoomShift_Initialize(iAutoAdjustLib, iIRmiaAutoZoomShift);
        }
        /// <summary>
        /// Takes the param object handle from CreateRmiaAutoZoomShiftParam, not the
        /// RmiaAutoZoomShiftParam struct.
        /// </summary>
        public void RmiaAutoZoomShift_SetParam(IntPtr iAutoAdjustLib, IntPtr iIRmiaAutoZoomShift, IntPtr iIRmiaAutoZoomShiftParam)
        {
            iiaaadjRmiaAutoZoomShift_SetParam(iAutoAdjustLib, iIRmiaAutoZoomShift, iIRmiaAutoZoomShiftParam);
        }
        public void RmiaAutoZoomShift_Start(IntPtr iAutoAdjustLib, IntPtr iIRmiaAutoZoomShift)
        {
            iiaaadjRmiaAutoZoomShift_Start(iAutoAdjustLib, iIRmiaAutoZoomShift);
        }
        /// <summary>
        /// There are two results: the returned status and errCode. Because errCode is ref, its
        /// prior value is passed in as well.
        /// </summary>
        public int RmiaAutoZoomShift_GetStatus(IntPtr iAutoAdjustLib, IntPtr iIRmiaAutoZoomShift, ref int errCode)
        {
            return iiaaadjRmiaAutoZoomShift_GetStatus(iAutoAdjustLib, iIRmiaAutoZoomShift, ref errCode);
        }
        public void RmiaAutoZoomShift_Stop(IntPtr iAutoAdjustLib, IntPtr iIRmiaAutoZoomShift)
        {
            iiaaadjRmiaAutoZoomShift_Stop(iAutoAdjustLib, iIRmiaAutoZoomShift);
        }
        public void RmiaAutoZoomShift_Finalize(IntPtr iAutoAdjustLib, IntPtr iIRmiaAutoZoomShift)
        {
            iiaaadjRmiaAutoZoomShift_Finalize(iAutoAdjustLib, iIRmiaAutoZoomShift);
        }
        /// <summary>
        /// RmiaAutoZoomShiftParam_SetRMiaProjectorLayoutで投映機の数は変わるので
        /// RmiaProjectorLayout側で設定してない場合はエラーになる
        /// 尚、数に相違があった場合、RmiaPorjectorLayoutで設定した数が取得される
        /// </summary>
        public int RmiaAutoZoomShift_GetResultNum(IntPtr iAutoAdjustLib, IntPtr iIRmiaAutoZoomShift)
        {
            return iiaaadjRmiaAutoZoomShift_GetResultNum(iAutoAdjustLib, iIRmiaAutoZoomShift);
        }
        /// <summary>
        /// エラーの時もESS中の投映機に関しては、値が入る
        /// </summary>
        public void RmiaAutoZoomShift_Result(IntPtr iAutoAdjustLib, IntPtr iIRmiaAutoZoomShift, int idx, ref RmiaAutoZoomShiftInfo azfInfo)
        {
            // idx selects one result and azfInfo is filled in place. idx is not checked here; the
            // count comes from RmiaAutoZoomShift_GetResultNum.
            iiaaadjRmiaAutoZoomShift_Result(iAutoAdjustLib, iIRmiaAutoZoomShift, idx, ref azfInfo);
        }
        public void ReleaseRmiaAutoZoomShift(IntPtr iAutoAdjustLib, IntPtr iIRmiaAutoZoomShift)
        {
            iiaaadjReleaseRmiaAutoZoomShift(iAutoAdjustLib, iIRmiaAutoZoomShift);
        }
        #endregion RmiaAutoZoomShift

        #region 自動自動Zoom調整
        /// <summary>
        /// Takes the parameter struct and the layout handles directly, instead of the param object
        /// and zoom-shift object handles used by the methods above.
        /// </summary>
        public void AutoZoomShiftExecute(IntPtr phAutoAdjustLib, RmiaAutoZoomShiftParam azsParam,
                                 IntPtr pIRmiaCameraLayout, IntPtr pIRmiaProjectorLayout, [Out, MarshalAs(UnmanagedType.LPArray)] RmiaAutoZoomShiftInfo[] pResultArray, ref int errorCode)
        {
            // azsParam is this method's own copy passed on by ref, so anything the routine writes
            // into it is lost on return. pResultArray must already be allocated by the caller,
            // because its elements are written in place and the array itself cannot be replaced.
            iiaaadjAutoZoomShiftExecute(phAutoAdjustLib, ref azsParam, pIRmiaCameraLayout, pIRmiaProjectorLayout, pResultArray, ref errorCode);
        }

        /// <summary>
        /// 現在行ったAutoZoomShiftをキャンセルする
        /// </summary>
        public void AutoZoomShiftCancel(IntPtr phAutoAdjustLib)
        {
            // Takes only the library handle, with no object handle to say which run is meant.
            iiaaadjAutoZoomShiftCancel(phAutoAdjustLib);
        }
        #endregion
    }
}
