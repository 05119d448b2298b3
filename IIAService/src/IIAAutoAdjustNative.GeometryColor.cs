/*
 * Wraps a native auto-adjustment library for projector setups (grid detection, geometric
 * correction, color adjustment, auto exposure and color compensation) as instance methods of
 * IIAAutoAdjustNative. Each method passes its arguments unchanged to a function with the same name
 * plus the iiaaadj prefix and returns that function's result. Data moves as opaque IntPtr handles:
 * InitLibrary yields the library handle that every other method takes first, and the Create
 * methods yield object handles that the matching methods take second. Objects are wired together
 * by handle, for example a projector layout stored into a detect-grid parameter object that is
 * then passed to RmiaDetectGrid_Start. No method here checks a handle, index or count, and none
 * keeps state between calls.
 */
using System;



namespace LorviZa.Service
{
    public partial class IIAAutoAdjustNative
    {
        #region Library - ライブラリ生成
        // ライブラリ生成
        public IntPtr InitLibrary()
        {
            // Every Create, Release and worker call in this class takes the returned handle as its
            // first argument, so keep it until those calls are done and pass it to FinishLibrary
            // last.
            return iiaaadjInitLibrary();
        }
        // ライブラリ解放
        public void FinishLibrary(IntPtr pAutoAdjustLib)
        {
            // The handle is passed by value, so the caller's variable still holds the old value
            // after this call; it is up to the caller not to reuse it.
            iiaaadjFinishLibrary(pAutoAdjustLib);
        }
        #endregion

        #region RmiaAutoScreenProject - SetTransformクラス
        // AutoScreenProjectオブジェクトの生成
        public IntPtr CreateRmiaAutoScreenProject(IntPtr iAutoAdjustLib)
        {
            // The returned handle is the value RmiaGeoCorrectParam_SetAutoScreenProject takes.
            // That is how the layouts, cursor, projection info and lookup tables set on this
            // object reach the geometric-correction parameters.
            return iiaaadjCreateRmiaAutoScreenProject(iAutoAdjustLib);
        }
        /// <summary>
        /// The parameters use a ph prefix unlike the neighbouring methods, but the order is the
        /// same: library, screen-project object, then a handle from CreateRmiaProjectorLayout.
        /// </summary>
        public void RmiaAutoScreenProject_SetRmiaProjectorLayout(IntPtr phAutoAdjustLib, IntPtr phRmiaAutoScreenProject, IntPtr phRmiaProjectorLayout)
        {
            iiaaadjRmiaAutoScreenProject_SetRmiaProjectorLayout(phAutoAdjustLib, phRmiaAutoScreenProject , phRmiaProjectorLayout);
        }
        // メンバ設定関数群
        public void RmiaAutoScreenProject_SetCameraLayout(IntPtr iAutoAdjustLib, IntPtr iIRmiaAutoScreenProject, IntPtr iIRmiaCameraLayout)
        {
            // The camera-layout handle comes from CreateRmiaCameraLayout; only the handle is
            // passed, so later setters on that layout object act on the same native object this
            // one was given.
            iiaaadjRmiaAutoScreenProject_SetCameraLayout(iAutoAdjustLib, iIRmiaAutoScreenProject, iIRmiaCameraLayout);
        }

        public void RmiaAutoScreenProject_SetCursor(IntPtr iAutoAdjustLib, IntPtr iIRmiaAutoScreenProject, IntPtr iIRmiaCursor)
        {
            // Takes a cursor handle from one of the three CreateRmiaCursor variants; the wrapper
            // does not record which variant made it.
            iiaaadjRmiaAutoScreenProject_SetCursor(iAutoAdjustLib, iIRmiaAutoScreenProject, iIRmiaCursor);
        }

        /// <summary>
        /// RmiaProjectionInfo is a struct passed by value, so the native side gets a copy taken at
        /// call time. Later edits to the caller's struct have no effect unless this method is
        /// called again.
        /// </summary>
        public void RmiaAutoScreenProject_SetProjectionInfo(IntPtr iAutoAdjustLib, IntPtr iIRmiaAutoScreenProject, RmiaProjectionInfo structProjectionInfo)
        {
            iiaaadjRmiaAutoScreenProject_SetProjectionInfo(iAutoAdjustLib, iIRmiaAutoScreenProject, structProjectionInfo);
        }

        public void RmiaAutoScreenProject_SetRmiaLookUpTableList(IntPtr iAutoAdjustLib, IntPtr iIRmiaAutoScreenProject, String sName, IntPtr iILutList)
        {
            // The list handle is stored under sName rather than an index, so the same string must
            // be given to RmiaAutoScreenProject_GetRmiaLookUpTableList to ask for it back.
            iiaaadjRmiaAutoScreenProject_SetRmiaLookUpTableList(iAutoAdjustLib, iIRmiaAutoScreenProject, sName, iILutList);
        }

        public IntPtr RmiaAutoScreenProject_GetRmiaLookUpTableList(IntPtr iAutoAdjustLib, IntPtr iIRmiaAutoScreenProject, String sName)
        {
            // Returns the raw handle from the native call; this wrapper neither copies nor frees
            // what it points to.
            return iiaaadjRmiaAutoScreenProject_GetRmiaLookUpTableList(iAutoAdjustLib, iIRmiaAutoScreenProject, sName);
        }
        // AutoScreenProjectオブジェクトの解放          (Release関数)
        public void ReleaseRmiaAutoScreenProject(IntPtr iAutoAdjustLib, IntPtr iIRmiaAutoScreenProject)
        {
            // Release also takes the library handle, so the object is released through the same
            // library that created it.
            iiaaadjReleaseRmiaAutoScreenProject(iAutoAdjustLib, iIRmiaAutoScreenProject);
        }
        #endregion

        #region RmiaProjectorLayout  - プロジェクター配置インタフェースクラス
        // ProjectorLayoutオブジェクトの生成
        public IntPtr CreateRmiaProjectorLayout(IntPtr iAutoAdjustLib)
        {
            return iiaaadjCreateRmiaProjectorLayout(iAutoAdjustLib);
        }

        /// <summary>
        /// Counts are given in vertical, horizontal, stack order.
        /// RmiaProjectorLayout_SetRmiaProjector and RmiaProjectorLayout_GetRmiaProjector take their
        /// indices in that same order.
        /// </summary>
        public void RmiaProjectorLayout_SetProjectorLayout(IntPtr iAutoAdjustLib, IntPtr iIRmiaProjectorLayout, int iVerNum, int iHorNum, int iStackNum)
        {
            iiaaadjRmiaProjectorLayout_SetProjectorLayout(iAutoAdjustLib, iIRmiaProjectorLayout, iVerNum, iHorNum, iStackNum);
        }

        public void RmiaProjectorLayout_SetRmiaProjector(IntPtr iAutoAdjustLib, IntPtr iIRmiaProjectorLayout, int iVerIdx, int iHorIdx, int iStackIdx, IntPtr iIRmiaProjector)
        {
            // Places one projector handle into a (vertical, horizontal, stack) cell; nothing here
            // compares the indices with the counts given to
            // RmiaProjectorLayout_SetProjectorLayout.
            iiaaadjRmiaProjectorLayout_SetRmiaProjector(iAutoAdjustLib, iIRmiaProjectorLayout, iVerIdx, iHorIdx, iStackIdx, iIRmiaProjector);
        }

        public void RmiaProjectorLayout_SetProjectorLayoutType(IntPtr iAutoAdjustLib, IntPtr iIRmiaProjectorLayout, RmiaProjectorLayoutType layoutType)
        {
            // The layout type and projector type are enums passed straight through as separate
            // settings; setting one does not touch the other in this wrapper.
            iiaaadjRmiaProjectorLayout_SetProjectorLayoutType(iAutoAdjustLib, iIRmiaProjectorLayout, layoutType);
        }

        public void RmiaProjectorLayout_SetProjectorType(IntPtr iAutoAdjustLib, IntPtr iIRmiaProjectorLayout, RmiaProjectorType projectorType)
        {
            iiaaadjRmiaProjectorLayout_SetProjectorType(iAutoAdjustLib, iIRmiaProjectorLayout, projectorType);
        }

        public void RmiaProjectorLayout_GetProjectorLayout(IntPtr iAutoAdjustLib, IntPtr iIRmiaProjector, ref int iVerNum, ref int iHorNum, ref int iStackNum)
        {
            // The three counts come back through ref parameters, so C# requires the caller's
            // variables to be assigned before the call; afterwards they hold whatever the native
            // call wrote. The second parameter is named iIRmiaProjector but sits where the layout
            // handle goes.
            iiaaadjRmiaProjectorLayout_GetProjectorLayout(iAutoAdjustLib, iIRmiaProjector, ref iVerNum, ref iHorNum, ref iStackNum);
        }

        public IntPtr RmiaProjectorLayout_GetRmiaProjector(IntPtr iAutoAdjustLib, IntPtr iIRmiaProjector, int iVerIdx, int iHorIdx, int iStackIdx)
        {
            // Returns whatever handle the native layout gives for that cell, unchecked and
            // uncopied.
            return iiaaadjRmiaProjectorLayout_GetRmiaProjector(iAutoAdjustLib, iIRmiaProjector, iVerIdx, iHorIdx, iStackIdx);
        }

        // ProjectorLayoutオブジェクトの解放
        public void ReleaseRmiaProjectorLayout(IntPtr iAutoAdjustLib, IntPtr iIRmiaProjectorLayout)
        {
            iiaaadjReleaseRmiaProjectorLayout(iAutoAdjustLib, iIRmiaProjectorLayout);
        }
        #endregion

        #region RmiaCameraLayout - カメラ配置インタフェースクラス
        // RmiaCameraLayoutオブジェクトの生成
        public IntPtr CreateRmiaCameraLayout(IntPtr iAutoAdjustLib)
        {
            return iiaaadjCreateRmiaCameraLayout(iAutoAdjustLib);
        }
        // メンバ設定関数群
        public void RmiaCameraLayout_SetCameraLayout(IntPtr iAutoAdjustLib, IntPtr iIRmiaCameraLayout, int iVerNum, int iHorNum, int iCameraLayoutShape)
        {
            // Same count order as the projector layout, with iCameraLayoutShape in place of a
            // stack count; the shape value is passed through as a plain int without interpretation
            // here.
            iiaaadjRmiaCameraLayout_SetCameraLayout(iAutoAdjustLib, iIRmiaCameraLayout, iVerNum, iHorNum, iCameraLayoutShape);
        }

        public void RmiaCameraLayout_SetRmiaCamera(IntPtr iAutoAdjustLib, IntPtr iIRmiaCameraLayout, int iVerIdx, int iHorIdx, IntPtr iIRmiaCamera)
        {
            // Camera cells are addressed by vertical then horizontal index only; there is no stack
            // index, unlike the projector layout.
            iiaaadjRmiaCameraLayout_SetRmiaCamera(iAutoAdjustLib, iIRmiaCameraLayout, iVerIdx, iHorIdx, iIRmiaCamera);
        }

        // メンバ取得関数群
        public void RmiaCameraLayout_GetCameraLayout(IntPtr iAutoAdjustLib, IntPtr iIRmiaCameraLayout, ref int iVerNum, ref int iHorNum, ref int iCameraLayoutShape)
        {
            // As with the projector layout getter, the ref variables must be initialised first and
            // are overwritten by the native call.
            iiaaadjRmiaCameraLayout_GetCameraLayout(iAutoAdjustLib, iIRmiaCameraLayout, ref iVerNum, ref iHorNum, ref iCameraLayoutShape);
        }
        public IntPtr RmiaCameraLayout_GetRmiaCamera(IntPtr iAutoAdjustLib, IntPtr iIRmiaCameraLayout, int iVerIdx, int iHorIdx )
        {
            return iiaaadjRmiaCameraLayout_GetRmiaCamera(iAutoAdjustLib, iIRmiaCameraLayout, iVerIdx, iHorIdx);
        }
        // RmiaCameraLayoutオブジェクトの解放
        public void ReleaseRmiaCameraLayout(IntPtr iAutoAdjustLib, IntPtr iIRmiaCameraLayout)
        {
            iiaaadjReleaseRmiaCameraLayout(iAutoAdjustLib, iIRmiaCameraLayout);
        }
        #endregion

        #region RmiaDetectGridParam -  抽出格子情報設定クラス
        // RmiaDetectGridParamオブジェクトの生成
        public IntPtr CreateRmiaDetectGridParam(IntPtr iAutoAdjustLib)
        {
            // The returned object collects the projector layout, camera layout and
            // RmiaDetectGridSettingInfo through the setters below and is then passed as the third
            // argument of RmiaDetectGrid_Start.
            return iiaaadjCreateRmiaDetectGridParam(iAutoAdjustLib);
        }
        // RmiaDetectGridParamオブジェクトの設定値を初期化　※基本的に新規作成したパラメータには本APIを発行しない事（設定値をクリアしてしまうため）
        public void RmiaDetectGridParam_Initialize(IntPtr iAutoAdjustLib, IntPtr iIRmiaDetectGridParam)
        {
            iiaaadjRmiaDetectGridParam_Initialize(iAutoAdjustLib, iIRmiaDetectGridParam);
        }
        // メンバ設定関数群
        public void RmiaDetectGridParam_SetProjectorLayout(IntPtr iAutoAdjustLib, IntPtr iIRmiaDetectGridParam, IntPtr iIRmiaProjectorLayout)
        {
            // Stores the layout by handle, so releasing the layout object while this parameter
            // object is still in use would leave it holding a handle the native side has freed.
            iiaaadjRmiaDetectGridParam_SetProjectorLayout(iAutoAdjustLib, iIRmiaDetectGridParam, iIRmiaProjectorLayout);
        }
        // メンバ設定関数群
        public void RmiaDetectGridParam_SetCameraLayout(IntPtr iAutoAdjustLib, IntPtr iIRmiaDetectGridParam, IntPtr iIRmiaCameraLayout)
        {
            iiaaadjRmiaDetectGridParam_SetCameraLayout(iAutoAdjustLib, iIRmiaDetectGridParam, iIRmiaCameraLayout);
        }
        public void RmiaDetectGridParam_SetDetectGridParam(IntPtr iAutoAdjustLib, IntPtr iIRmiaDetectGridParam, RmiaDetectGridSettingInfo structSettingInfo)
        {
            // The settings struct is copied at call time; to change a setting, fill the struct
            // again and repeat this call before starting detection.
            iiaaadjRmiaDetectGridParam_SetDetectGridParam(iAutoAdjustLib, iIRmiaDetectGridParam, structSettingInfo);
        }
        // RmiaDetectGridParamオブジェクトの解放
        public void ReleaseRmiaDetectGridParam(IntPtr iAutoAdjustLib, IntPtr iIRmiaDetectGridParam)
        {
            iiaaadjReleaseRmiaDetectGridParam(iAutoAdjustLib, iIRmiaDetectGridParam);
        }

        #endregion


        #region RmiaDetectGrid -  格子情報抽出クラス
        // RmiaDetectGridオブジェクトの生成          (Create関数)
        public IntPtr CreateRmiaDetectGrid(IntPtr iAutoAdjustLib)
        {
            // The three creators in this region differ only in which native function they call.
            // The handle carries no record of its kind here, so callers must track which creator
            // produced it.
            return iiaaadjCreateRmiaDetectGrid(iAutoAdjustLib);
        }

        // RmiaDetectGridオブジェクトの生成（３ch表示対応）   (Create関数)
        public IntPtr CreateRmiaDetectGrid3ch(IntPtr iAutoAdjustLib)
        {
			return iiaaadjCreateRmiaDetectGrid3ch(iAutoAdjustLib);
        }
        
		// RmiaDetectGridオブジェクトの生成(3ch:Graycodeモード対応)
        public IntPtr CreateRmiaDetectGridGraycode(IntPtr iAutoAdjustLib)
        {
            return iiaaadjCreateRmiaDetectGridGraycode(iAutoAdjustLib);
        }

        // 格子情報抽出処理開始
        public void RmiaDetectGrid_Start(IntPtr iAutoAdjustLib, IntPtr iIRmiaDetectGrid, IntPtr iIRmiaDetectGridParam)
        {
            // Setters on the parameter object must be called before this. The method returns void,
            // so progress and failures are read afterwards through RmiaDetectGrid_GetStatus and
            // RmiaDetectGrid_GetLastError.
            iiaaadjRmiaDetectGrid_Start(iAutoAdjustLib, iIRmiaDetectGrid, iIRmiaDetectGridParam);
        }
        // 画像読込更新コールバック設定
        public void RmiaDetectGrid_Start_RefreshLoadImageCallback(IntPtr iAutoAdjustLib, IntPtr iIRmiaDetectGrid, OnRefreshLoadImageCallback Callback)
        {
            // Despite its name, this calls the native set-callback function and does not start
            // detection. If the native side keeps the function pointer, the caller must hold a
            // reference to Callback while it may be called, because the garbage collector does not
            // see the native copy.
            iiaaadjRmiaDetectGrid_SetRefreshLoadImageCallback(iAutoAdjustLib, iIRmiaDetectGrid, Callback);
        }
        // 格子情報抽出処理状態の確認      (GetStatus関数)
        public int RmiaDetectGrid_GetStatus(IntPtr iAutoAdjustLib, IntPtr iIRmiaDetectGrid)
        {
            // Status comes back as a bare int; its values are defined by the native library and
            // are not mapped to anything here.
            return iiaaadjRmiaDetectGrid_GetStatus(iAutoAdjustLib, iIRmiaDetectGrid);
        }

        // 格子情報抽出処理終了      (Stop関数)
        public void RmiaDetectGrid_Stop(IntPtr iAutoAdjustLib, IntPtr iIRmiaDetectGrid)
        {
            // Stop and Release are separate calls; Stop does not free the object, so
            // ReleaseRmiaDetectGrid is still needed afterwards.
            iiaaadjRmiaDetectGrid_Stop(iAutoAdjustLib, iIRmiaDetectGrid);
        }
        // 格子情報抽出結果取得数 （アナライズ結果が整数値の場合はGetResultNum、少数の場合はGetResultDoubleNumを使い分ける。）
        public int RmiaDetectGrid_GetResultNum(IntPtr iAutoAdjustLib, IntPtr iIRmiaDetectGrid)
        {
            // Gives the count to use when looping over RmiaDetectGrid_GetResult indices.
            return iiaaadjRmiaDetectGrid_GetResultNum(iAutoAdjustLib, iIRmiaDetectGrid);
        }
        // 格子情報抽出結果取得 （アナライズ結果が整数値の場合はGetResult、少数の場合はGetResultDoubleを使い分ける。）
        public IntPtr RmiaDetectGrid_GetResult(IntPtr iAutoAdjustLib, IntPtr iIRmiaDetectGrid, int index)
        {
            // The index goes straight to the native call with no range check against
            // RmiaDetectGrid_GetResultNum. The returned pointer is not copied or freed here.
            return iiaaadjRmiaDetectGrid_GetResult(iAutoAdjustLib, iIRmiaDetectGrid, index);
        }

        // 直前にライブラリ内で発生したエラーコードを取得        (GetLastError関数)
        public uint RmiaDetectGrid_GetLastError(IntPtr iAutoAdjustLib, IntPtr iIRmiaDetectGrid)
        {
            // Returns the native error code as a uint; this wrapper turns no code into an
            // exception.
            return iiaaadjRmiaDetectGrid_GetLastError(iAutoAdjustLib, iIRmiaDetectGrid);
        }
        // RmiaDetectGridオブジェクトの解放        (Release関数)
        public void ReleaseRmiaDetectGrid(IntPtr iAutoAdjustLib, IntPtr iIRmiaDetectGrid)
        {
            iiaaadjReleaseRmiaDetectGrid(iAutoAdjustLib, iIRmiaDetectGrid);
        }
        #endregion

        #region RmiaCursor  - カーソル書込みクラス
        // カーソル作成用インスタンスの生成          (Create関数)
        public IntPtr CreateRmiaCursor(IntPtr iAutoAdjustLib)
        {
            // Three creators make cursor objects of different kinds; all are configured through
            // the same RmiaCursor_ methods and released with ReleaseRmiaCursor.
            return iiaaadjCreateRmiaCursor(iAutoAdjustLib);
        }
        // カーソル作成用インスタンスの生成 （プロジェクターカーソル）    (Create関数)
        public IntPtr CreateRmiaCursorPJ(IntPtr iAutoAdjustLib)
        {
            return iiaaadjCreateRmiaCursorPJ(iAutoAdjustLib);
        }
        // カーソル作成用インスタンスの生成 （カメラカーソル）    (Create関数)
        public IntPtr CreateRmiaCursorCam(IntPtr iAutoAdjustLib)
        {
            return iiaaadjCreateRmiaCursorCam(iAutoAdjustLib);
        }
        // 配置の指定         (SetCursorLayout関数)
        public void RmiaCursor_SetCursorLayout(IntPtr iAutoAdjustLib, IntPtr iIRmiaCursor, int iVerNum, int iHorNum)
        {
            // The cursor grid is two-dimensional, with vertical count before horizontal, matching
            // the index order RmiaCursor_SetCursorData expects.
            iiaaadjRmiaCursor_SetCursorLayout(iAutoAdjustLib, iIRmiaCursor, iVerNum, iHorNum);
        }

        // 設定        (SetCursorData関数)
        public void RmiaCursor_SetCursorData(IntPtr iAutoAdjustLib, IntPtr iIRmiaCursor, int lVerIdx, int lHorIdx, int ID, RmiaPosition2D structCursorPosition)
        {
            // Stores an ID and a 2D position for one grid cell. The position struct is passed by
            // value, so it is copied at call time.
            iiaaadjRmiaCursor_SetCursorData(iAutoAdjustLib, iIRmiaCursor, lVerIdx, lHorIdx, ID, structCursorPosition);
        }

        // 配置の取得        (GetCursorLayout関数)
        public void RmiaCursor_GetCursorLayout(IntPtr iAutoAdjustLib, IntPtr iIRmiaCursor, ref int iVerNum, ref int iHorNum)
        {
            // Both counts come back through ref parameters, which must be assigned before the
            // call.
            iiaaadjRmiaCursor_GetCursorLayout(iAutoAdjustLib, iIRmiaCursor, ref iVerNum, ref iHorNum);
        }

        // 取得        (GetCursorData関数)
        public void RmiaCursor_GetCursorData(IntPtr iAutoAdjustLib, IntPtr iIRmiaCursor, int iVerIdx, int iHorIdx, ref int lID, ref RmiaPosition2D structCursorPosition)
        {
            // The ID and the position both come back through ref, so the caller's struct is
            // overwritten with the native values for that cell.
            iiaaadjRmiaCursor_GetCursorData(iAutoAdjustLib, iIRmiaCursor, iVerIdx, iHorIdx, ref lID, ref structCursorPosition);
        }
        // カーソル作成用インスタンスの解放          (Release関数)
        public void ReleaseRmiaCursor(IntPtr iAutoAdjustLib, IntPtr iIRmiaCursor)
        {
            iiaaadjReleaseRmiaCursor(iAutoAdjustLib, iIRmiaCursor);
        }
        #endregion

        #region RmiaDetectGridOnlyImages-  格子情報抽出クラス 【ＡＰＰから撮影画像を供給するモード】
        // RmiaDetectGridオブジェクトの生成          (Create関数)
        public IntPtr CreateRmiaDetectGridOnlyImages(IntPtr iAutoAdjustLib)
        {
            // In this mode images reach the native side through
            // RmiaDetectGridOnlyImages_SendCaptureImage. The three creators here mirror the three
            // RmiaDetectGrid creators and likewise differ only in the native function called.
            return iiaaadjCreateRmiaDetectGridOnlyImages(iAutoAdjustLib);
        }

        // RmiaDetectGridオブジェクトの生成（３ｃｈ対応）
        public IntPtr CreateRmiaDetectGridOnlyImages3ch(IntPtr iAutoAdjustLib)
        {
            return iiaaadjCreateRmiaDetectGridOnlyImages3ch(iAutoAdjustLib);
        }

        // RmiaDetectGridオブジェクトの生成(3ch Graycodeモード対応)
        public IntPtr CreateRmiaDetectGridOnlyImagesGraycode(IntPtr iAutoAdjustLib)
        {
            return iiaaadjCreateRmiaDetectGridOnlyImagesGraycode(iAutoAdjustLib);
        }

        // 格子情報抽出処理開始
        public void RmiaDetectGridOnlyImages_Start(IntPtr iAutoAdjustLib, IntPtr iIRmiaDetectGridOnlyImages, ref RmiaDetectGridSettingInfo structDetectGridSettingParam, int iPjID, ref RmiaUnitSize structPjResolution, int iCamID)
        {
            // Unlike RmiaDetectGrid_Start, there is no parameter object: settings and projector
            // resolution are passed by ref, and projector and camera IDs are passed as ints.
            // Because of ref, the native call can write back into the caller's structs.
            iiaaadjRmiaDetectGridOnlyImages_Start(iAutoAdjustLib, iIRmiaDetectGridOnlyImages, ref structDetectGridSettingParam, iPjID, ref structPjResolution, iCamID);
        }

        // 格子情報抽出処理状態の確認      (GetStatus関数)
        public int RmiaDetectGridOnlyImages_GetStatus(IntPtr iAutoAdjustLib, IntPtr iIRmiaDetectGridOnlyImages)
        {
            return iiaaadjRmiaDetectGridOnlyImages_GetStatus(iAutoAdjustLib, iIRmiaDetectGridOnlyImages);
        }

        // STEP(INIT→RMIAから撮影指示を受け取りAPP実行シーケンスが実施可能な状態)で撮像画像をRMIAに供給する（画像供給を基本としたRMIA側のタイミング制御は存在しない）
        public int RmiaDetectGridOnlyImages_SendCaptureImage(IntPtr iAutoAdjustLib, IntPtr iIRmiaDetectGridOnlyImages, int iImgType, IntPtr iIVideoFrame, int pj_id = 0)
        {
            // pj_id defaults to 0, so a caller that omits it sends the frame with projector ID 0.
            // The frame is passed as a raw handle without copying, and iImgType and the int result
            // are not interpreted here.
            return iiaaadjRmiaDetectGridOnlyImages_SendCaptureImage(iAutoAdjustLib, iIRmiaDetectGridOnlyImages, iImgType, iIVideoFrame, pj_id);
        }

        // 格子情報抽出処理終了      (Stop関数)
        public void RmiaDetectGridOnlyImages_Stop(IntPtr iAutoAdjustLib, IntPtr iIRmiaDetectGridOnlyImages)
        {
            // Like the other Stop methods, this leaves the object alive;
            // ReleaseRmiaDetectGridOnlyImages frees it.
            iiaaadjRmiaDetectGridOnlyImages_Stop(iAutoAdjustLib, iIRmiaDetectGridOnlyImages);
        }

        // 格子情報抽出結果取得数
        public int RmiaDetectGridOnlyImages_GetResultNum(IntPtr iAutoAdjustLib, IntPtr iIRmiaDetectGridOnlyImages)
        {
            return iiaaadjRmiaDetectGridOnlyImages_GetResultNum(iAutoAdjustLib, iIRmiaDetectGridOnlyImages);
        }

        // 格子情報抽出結果取得
        public IntPtr RmiaDetectGridOnlyImages_GetResult(IntPtr iAutoAdjustLib, IntPtr iIRmiaDetectGridOnlyImages, int index)
        {
            // No range check against RmiaDetectGridOnlyImages_GetResultNum happens here, and the
            // returned pointer is handed back as is.
            return iiaaadjRmiaDetectGridOnlyImages_GetResult(iAutoAdjustLib, iIRmiaDetectGridOnlyImages, index);
        }

        // RmiaDetectGridオブジェクトの解放        (Release関数)
        public void ReleaseRmiaDetectGridOnlyImages(IntPtr iAutoAdjustLib, IntPtr iIRmiaDetectGridOnlyImages)
        {
            iiaaadjReleaseRmiaDetectGridOnlyImages(iAutoAdjustLib, iIRmiaDetectGridOnlyImages);
        }
        #endregion

        #region RmiaGeoCorrectParam  -  幾何補正設定情報に関する付帯情報のインターフェースクラス
        // RmiaGeoCorrectParamオブジェクトの生成          (Create関数)
        public IntPtr CreateRmiaGeoCorrectParam(IntPtr iAutoAdjustLib)
        {
            // The returned object gathers file paths and the screen-project handle through the
            // setters below and is then passed to RmiaGeoCorrect_Start.
            return iiaaadjCreateRmiaGeoCorrectParam(iAutoAdjustLib);
        }
        // 基本情報初期化       (Initialize関数)
        public void RmiaGeoCorrectParam_Initialize(IntPtr iAutoAdjustLib, IntPtr iIRmiaGeoCorrectParam)
        {
            iiaaadjRmiaGeoCorrectParam_Initialize(iAutoAdjustLib, iIRmiaGeoCorrectParam);
        }
        // ファイルパス情報設定         (SetGeoPathParam関数)
        public void RmiaGeoCorrectParam_SetGeoPathParam(IntPtr iAutoAdjustLib, IntPtr iIRmiaGeoCorrectParam, string sWorkFolderPath, string sGeoIniFileName)
        {
            // The folder path and the ini file name go to the native side as two separate strings;
            // the wrapper neither joins nor checks them.
            iiaaadjRmiaGeoCorrectParam_SetGeoPathParam(iAutoAdjustLib, iIRmiaGeoCorrectParam, sWorkFolderPath, sGeoIniFileName);
        }
        // スクリーンプロジェクション情報設定       (SetAutoScreenProject関数)
        public void RmiaGeoCorrectParam_SetAutoScreenProject(IntPtr iAutoAdjustLib, IntPtr iIRmiaGeoCorrectParam, IntPtr iIAutoScreenProject)
        {
            // Expects the handle returned by CreateRmiaAutoScreenProject after its own setters
            // have been called.
            iiaaadjRmiaGeoCorrectParam_SetAutoScreenProject(iAutoAdjustLib, iIRmiaGeoCorrectParam, iIAutoScreenProject);
        }
        // RmiaGeoCorrectParamオブジェクトの解放          (Release関数)
        public void ReleaseRmiaGeoCorrectParam(IntPtr iAutoAdjustLib, IntPtr iIRmiaGeoCorrectParam)
        {
            iiaaadjReleaseRmiaGeoCorrectParam(iAutoAdjustLib, iIRmiaGeoCorrectParam);
        }
        #endregion

        #region RmiaGeoCorrect  -  幾何補正クラス
        // RmiaGeoCorrectオブジェクトの生成
        public IntPtr CreateRmiaGeoCorrect(IntPtr iAutoAdjustLib)
        {
            return iiaaadjCreateRmiaGeoCorrect(iAutoAdjustLib);
        }
        // 幾何補正の処理開始
        public void RmiaGeoCorrect_Start(IntPtr iAutoAdjustLib, IntPtr iIRmiaGeoCorrect, IntPtr iIParam)
        {
            // iIParam is the object from CreateRmiaGeoCorrectParam; as with detection, the call
            // returns void and progress is read through RmiaGeoCorrect_GetStatus.
            iiaaadjRmiaGeoCorrect_Start(iAutoAdjustLib, iIRmiaGeoCorrect, iIParam);
        }
        // 処理状態取得
        public int RmiaGeoCorrect_GetStatus(IntPtr iAutoAdjustLib, IntPtr iIRmiaGeoCorrect)
        {
            return iiaaadjRmiaGeoCorrect_GetStatus(iAutoAdjustLib, iIRmiaGeoCorrect);
        }
        // 処理終了
        public void RmiaGeoCorrect_Stop(IntPtr iAutoAdjustLib, IntPtr iIRmiaGeoCorrect)
        {
            iiaaadjRmiaGeoCorrect_Stop(iAutoAdjustLib, iIRmiaGeoCorrect);
        }
        // 幾何補正結果数取得
        public int RmiaGeoCorrect_GetResultNum(IntPtr iAutoAdjustLib, IntPtr iIRmiaGeoCorrect)
        {
            // Gives the count for indexing the result getters below.
            return iiaaadjRmiaGeoCorrect_GetResultNum(iAutoAdjustLib, iIRmiaGeoCorrect);
        }
        // 幾何補正結果取得
        public IntPtr RmiaGeoCorrect_GeoAdjustInfoGetResult(IntPtr iAutoAdjustLib, IntPtr iIRmiaGeoCorrect, int index)
        {
            // Both result getters take an index and return a raw pointer that is not copied or
            // freed here; this one asks for adjustment info, the next for lookup-table lists.
            return iiaaadjRmiaGeoCorrect_GeoAdjustInfoGetResult(iAutoAdjustLib, iIRmiaGeoCorrect, index);
        }
        // 幾何補正GPU_LUT結果取得
        public IntPtr RmiaGeoCorrect_LookUpTableListGetResult(IntPtr iAutoAdjustLib, IntPtr iIRmiaGeoCorrect, int index)
        {
            return iiaaadjRmiaGeoCorrect_LookUpTableListGetResult(iAutoAdjustLib, iIRmiaGeoCorrect, index);
        }
        // 直前にライブラリ内で発生したエラーコードを取得
        public UInt32 RmiaGeoCorrect_GetLastError(IntPtr iAutoAdjustLib, IntPtr iIRmiaGeoCorrect)
        {
            // UInt32 and uint are the same type, so this matches RmiaDetectGrid_GetLastError.
            return iiaaadjRmiaGeoCorrect_GetLastError(iAutoAdjustLib, iIRmiaGeoCorrect);
        }
        // RmiaGeoCorrectオブジェクトの解放
        public void ReleaseRmiaGeoCorrect(IntPtr iAutoAdjustLib, IntPtr iIRmiaGeoCorrect)
        {
            iiaaadjReleaseRmiaGeoCorrect(iAutoAdjustLib, iIRmiaGeoCorrect);
        }
        #endregion

        #region RmiaColorAdjusterParam  -  色補正設定情報のインターフェースクラス
        // RmiaColorAdjusterParamオブジェクトの生成  
        public IntPtr CreateRmiaColorAdjusterParam(IntPtr iAutoAdjustLib)
        {
            // The returned object takes settings, projector layout and camera layout through the
            // setters below and is passed to RmiaColorAdjusterAll_Start or
            // RmiaColorAutoExposure_Start as iICAParam.
            return iiaaadjCreateRmiaColorAdjusterParam(iAutoAdjustLib);
        }
        // 色合わせの公開パラメータ設定
        public void RmiaColorAdjusterParam_SetCASettingParam(IntPtr iAutoAdjustLib, IntPtr iIRmiaColorAdjusterParam, ref RmiaCASettingInfo pCASettingParam)
        {
            // Settings are passed by ref, so the caller's variable must be assigned first and may
            // be written by the native call.
            iiaaadjRmiaColorAdjusterParam_SetCASettingParam(iAutoAdjustLib, iIRmiaColorAdjusterParam, ref pCASettingParam);
        }
        // プロジェクターの配置情報を設定する
        public void RmiaColorAdjusterParam_SetProjectorLayout(IntPtr iAutoAdjustLib, IntPtr iIRmiaColorAdjusterParam, IntPtr iIProjecorLayout)
        {
            // The layout handle is stored by reference to the native object, as in the other
            // SetProjectorLayout methods that take a handle.
            iiaaadjRmiaColorAdjusterParam_SetProjectorLayout(iAutoAdjustLib, iIRmiaColorAdjusterParam, iIProjecorLayout);
        }
        // カメラの配置情報を設定する
        public void RmiaColorAdjusterParam_SetCameraLayout(IntPtr iAutoAdjustLib, IntPtr iIRmiaColorAdjusterParam, IntPtr iIRmiaCameraLayout)
        {
            iiaaadjRmiaColorAdjusterParam_SetCameraLayout(iAutoAdjustLib, iIRmiaColorAdjusterParam, iIRmiaCameraLayout);
        }

        // 基本情報オブジェクトの初期化          (Initialize関数)
        public void RmiaColorAdjusterParam_Initialize(IntPtr iAutoAdjustLib, IntPtr iIRmiaColorAdjusterParam)
        {
            iiaaadjRmiaColorAdjusterParam_Initialize(iAutoAdjustLib, iIRmiaColorAdjusterParam);
        }
        // RmiaColorAdjusterParamオブジェクトの解放
        public void ReleaseRmiaColorAdjusterParam(IntPtr iAutoAdjustLib, IntPtr iIRmiaColorAdjusterParam)
        {
            iiaaadjReleaseRmiaColorAdjusterParam(iAutoAdjustLib, iIRmiaColorAdjusterParam);
        }
        #endregion

        #region RmiaColorAdjusterAll  -  色補正クラス
        // RmiaColorAdjusterAllオブジェクトの生成  
        public IntPtr CreateWhiteBalanceAll(IntPtr iAutoAdjustLib)
        {
            // Two creators share this region and its RmiaColorAdjusterAll_ methods; the wrapper
            // keeps no record of which one produced a handle.
            return iiaaadjCreateWhiteBalanceAll(iAutoAdjustLib);
        }
        // RmiaColorMatchingオブジェクトの生成    
        public IntPtr CreateColorMatchingAll(IntPtr iAutoAdjustLib)
        {
            return iiaaadjCreateColorMatchingAll(iAutoAdjustLib);
        }
        // RmiaColorAdjusterAllの処理開始          (Start関数)
        public void RmiaColorAdjusterAll_Start(IntPtr iAutoAdjustLib, IntPtr iIRmiaColorAdjusterAll, IntPtr iICAParam, OnUpdateCaptureCallback callback)
        {
            // The callback is marshaled to a native function pointer. If it is called after Start
            // returns, the caller must keep the delegate referenced until Stop.
            iiaaadjRmiaColorAdjusterAll_Start(iAutoAdjustLib, iIRmiaColorAdjusterAll, iICAParam, callback);
        }
        // RmiaColorAdjusterAllの処理状態取得          (GetStatus関数)
        public int RmiaColorAdjusterAll_GetStatus(IntPtr iAutoAdjustLib, IntPtr iIRmiaColorAdjusterAll, ref int errCode)
        {
            // Unlike RmiaDetectGrid_GetStatus, the error code comes back in the same call through
            // the ref errCode parameter, next to the returned status.
            return iiaaadjRmiaColorAdjusterAll_GetStatus(iAutoAdjustLib, iIRmiaColorAdjusterAll, ref errCode);
        }
        // RmiaColorAdjusterAllの処理終了          (Stop関数)
        public void RmiaColorAdjusterAll_Stop(IntPtr iAutoAdjustLib, IntPtr iIRmiaColorAdjusterAll)
        {
            iiaaadjRmiaColorAdjusterAll_Stop(iAutoAdjustLib, iIRmiaColorAdjusterAll);
        }
        // 色合わせの結果数取得
        public int RmiaColorAdjusterAll_GetResultNum(IntPtr iAutoAdjustLib, IntPtr iIRmiaColorAdjusterAll)
        {
            // Gives the count for indexing RmiaColorAdjusterAll_Result.
            return iiaaadjRmiaColorAdjusterAll_GetResultNum(iAutoAdjustLib, iIRmiaColorAdjusterAll);
        }
        // 色合わせの結果取得
        public IntPtr RmiaColorAdjusterAll_Result(IntPtr iAutoAdjustLib, IntPtr iIRmiaColorAdjusterAll, int index)
        {
            // Passes the index unchecked and returns the native pointer unchanged.
            return iiaaadjRmiaColorAdjusterAll_Result(iAutoAdjustLib, iIRmiaColorAdjusterAll, index);
        }

        // RmiaColorAdjusterAllオブジェクトの解放          (Release関数)
        public void ReleaseRmiaColorAdjusterAll(IntPtr iAutoAdjustLib, IntPtr iIRmiaColorAdjusterAll)
        {
            iiaaadjReleaseRmiaColorAdjusterAll(iAutoAdjustLib, iIRmiaColorAdjusterAll);
        }
        #endregion

        #region RmiaColorAutoExposure  -  自動露出調整クラス
        // RmiaColorAutoExposureオブジェクトの生成  
        public IntPtr CreateColorAutoExposure(IntPtr iAutoAdjustLib)
        {
            // Has no result getters in this wrapper; only status and error code through
            // RmiaColorAutoExposure_GetStatus.
            return iiaaadjCreateColorAutoExposure(iAutoAdjustLib);
        }
        // RmiaColorAutoExposureの処理開始(Start関数)
        public void RmiaColorAutoExposure_Start(IntPtr iAutoAdjustLib, IntPtr iIRmiaColorAutoExposure, IntPtr iICAParam, OnUpdateCaptureCallback callback)
        {
            // Takes the same parameter-object and callback types as RmiaColorAdjusterAll_Start, so
            // the same delegate-lifetime rule applies.
            iiaaadjRmiaColorAutoExposure_Start(iAutoAdjustLib, iIRmiaColorAutoExposure, iICAParam, callback);
        }
        // RmiaColorAutoExposureの処理状態取得          (GetStatus関数)
        public int RmiaColorAutoExposure_GetStatus(IntPtr iAutoAdjustLib, IntPtr iIRmiaColorAutoExposure, ref int errCode)
        {
            // The error code is returned through ref errCode, as for the color adjuster.
            return iiaaadjRmiaColorAutoExposure_GetStatus(iAutoAdjustLib, iIRmiaColorAutoExposure, ref errCode);
        }
        // RmiaColorAutoExposureの処理終了          (Stop関数)
        public void RmiaColorAutoExposure_Stop(IntPtr iAutoAdjustLib, IntPtr iIRmiaColorAutoExposure)
        {
            iiaaadjRmiaColorAutoExposure_Stop(iAutoAdjustLib, iIRmiaColorAutoExposure);
        }
        // RmiaColorAutoExposureオブジェクトの解放          (Release関数)
        public void ReleaseRmiaColorAutoExposure(IntPtr iAutoAdjustLib, IntPtr iIRmiaColorAutoExposure)
        {
            iiaaadjReleaseRmiaColorAutoExposure(iAutoAdjustLib, iIRmiaColorAutoExposure);
        }
        #endregion

        #region RmiaColorCompParam - カラーコンペンセーション補正設定パラメータクラス
        // カラーコンペンセーション補正設定パラメータ生成
        public IntPtr CreateRmiaColorCompParam(IntPtr iAutoAdjustLib)
        {
            // The returned object receives an RmiaCCompSettingParam and a projector-layout handle
            // through the two setters below.
            return iiaaadjCreateRmiaColorCompParam(iAutoAdjustLib);
        }

        // CCompSettingParam設定
        public void RmiaColorCompParam_SetCCompSettingParam(IntPtr iAutoAdjustLib, IntPtr  iIRmiaColorCompParam, RmiaCCompSettingParam param)
        {
            // The setting struct is passed by value and copied at call time.
            iiaaadjRmiaColorCompParam_SetCCompSettingParam(iAutoAdjustLib, iIRmiaColorCompParam, param);
        }

        // ProjectorLayout設定
        public void RmiaColorCompParam_SetProjectorLayout(IntPtr iAutoAdjustLib, IntPtr iIRmiaColorCompParam, IntPtr iIProjecorLayout)
        {
            iiaaadjRmiaColorCompParam_SetProjectorLayout(iAutoAdjustLib, iIRmiaColorCompParam, iIProjecorLayout);
        }

        // カラーコンペンセーション補正設定パラメータの解放
        public void ReleaseRmiaColorCompParam(IntPtr iAutoAdjustLib, IntPtr iIRmiaColorCompParam)
        {
            iiaaadjReleaseRmiaColorCompParam(iAutoAdjustLib, iIRmiaColorCompParam);
        }
        #endregion

        #region RmiaColorCompInitInfo - カラーコンペンセーション初期色度座標生成RMIAクラス
        // カラーコンペンセーション初期色度座標生成RMIA生成
        public IntPtr CreateRmiaColorCompInitInfo(IntPtr iAutoAdjustLib)
        {
            // The object created here supplies the starting RmiaCCompRateInfo for the compensation
            // calculation.
            return iiaaadjCreateRmiaColorCompInitInfo(iAutoAdjustLib);
        }

        // 色度定値取得
        public int RmiaColorCompInitInfo_GetCCompInitInfo(IntPtr iAutoAdjustLib, IntPtr iIRmiaColorCompInitInfo, ref RmiaCCompRateInfo rateInfo)
        {
            // Fills rateInfo through ref and returns an int from the native call. The struct is
            // the type RmiaColorCompCalc_SetCCompRate takes, so the filled value can be passed on
            // directly.
            return iiaaadjRmiaColorCompInitInfo_GetCCompInitInfo(iAutoAdjustLib, iIRmiaColorCompInitInfo, ref rateInfo);
        }

        // カラーコンペンセーション初期色度座標生成RMIAの解放
        public void ReleaseRmiaColorCompInitInfo(IntPtr iAutoAdjustLib, IntPtr iIRmiaColorCompInitInfo)
        {
            iiaaadjReleaseRmiaColorCompInitInfo(iAutoAdjustLib, iIRmiaColorCompInitInfo);
        }
        #endregion

        #region RmiaColorCompPJInfo - カラーコンペンセーション補正用のプロジェクター設定値・測定値の情報クラス
        // カラーコンペンセーション補正用のプロジェクター設定値生成RMIA生成
        public IntPtr CreateRmiaColorCompPJInfo(IntPtr iAutoAdjustLib)
        {
            return iiaaadjCreateRmiaColorCompPJInfo(iAutoAdjustLib);
        }

        // ProjectorLayout設定
        public void RmiaColorCompPJInfo_SetProjectorLayout(IntPtr iAutoAdjustLib, IntPtr iIRmiaColorCompPJInfo, int hnum, int vnum, int snum)
        {
            // Counts come in horizontal, vertical, stack order, unlike
            // RmiaProjectorLayout_SetProjectorLayout. A layout with 2 vertical and 3 horizontal
            // positions is (2, 3, s) there but (3, 2, s) here.
            iiaaadjRmiaColorCompPJInfo_SetProjectorLayout(iAutoAdjustLib, iIRmiaColorCompPJInfo, hnum, vnum, snum);
        }

        // CamFBInfo設定
        public void RmiaColorCompPJInfo_SetCamFBInfo(IntPtr iAutoAdjustLib, IntPtr iIRmiaColorCompPJInfo, RmiaCCompProjectorIndex pjIdx, RmiaCCompCamFBInfo fbInfo)
        {
            // Each projector is addressed by an RmiaCCompProjectorIndex struct instead of separate
            // ints; the feedback info is copied at call time.
            iiaaadjRmiaColorCompPJInfo_SetCamFBInfo(iAutoAdjustLib, iIRmiaColorCompPJInfo, pjIdx, fbInfo);
        }

        // CCompMeasured設定
        public void RmiaColorCompPJInfo_SetCCompMeasured(IntPtr iAutoAdjustLib, IntPtr iIRmiaColorCompPJInfo, RmiaCCompProjectorIndex pjIdx, RmiaCCompMeasuredInfo measuredInfo)
        {
            // Measured values are stored per projector index; RmiaColorCompPJInfo_GetCCompMeasured
            // reads them back with the same index type.
            iiaaadjRmiaColorCompPJInfo_SetCCompMeasured(iAutoAdjustLib, iIRmiaColorCompPJInfo, pjIdx, measuredInfo);
        }

        // CCompMeasured取得
        public void RmiaColorCompPJInfo_GetCCompMeasured(IntPtr iAutoAdjustLib, IntPtr iIRmiaColorCompPJInfo, RmiaCCompProjectorIndex pjIdx, ref RmiaCCompMeasuredInfo measuredInfo)
        {
            // The caller's measuredInfo is overwritten through ref with the native values for
            // pjIdx.
            iiaaadjRmiaColorCompPJInfo_GetCCompMeasured(iAutoAdjustLib, iIRmiaColorCompPJInfo, pjIdx, ref measuredInfo);
        }

        // カラーコンペンセーション補正用のプロジェクター設定値の解放
        public void ReleaseRmiaColorCompPJInfo(IntPtr iAutoAdjustLib, IntPtr iIRmiaColorCompPJInfo)
        {
            iiaaadjReleaseRmiaColorCompPJInfo(iAutoAdjustLib, iIRmiaColorCompPJInfo);
        }
        #endregion

        #region RmiaColorCompCalc - カラーコンペンセーション補正計算クラス
        // カラーコンペンセーション補正計算RMIA生成
        public IntPtr CreateRmiaColorCompCalc(IntPtr iAutoAdjustLib)
        {
            return iiaaadjCreateRmiaColorCompCalc(iAutoAdjustLib);
        }

        // 色度定値設定
        public void RmiaColorCompCalc_SetCCompRate(IntPtr iAutoAdjustLib, IntPtr iIRmiaColorCompCalc, RmiaCCompRateInfo rateInfo)
        {
            // The rate struct is copied at call time, so a value read from
            // RmiaColorCompInitInfo_GetCCompInitInfo can be passed here unchanged.
            iiaaadjRmiaColorCompCalc_SetCCompRate(iAutoAdjustLib, iIRmiaColorCompCalc, rateInfo);
        }

        // カラーコンペンセーション補正計算RMIAの解放
        public void ReleaseRmiaColorCompCalc(IntPtr iAutoAdjustLib, IntPtr iIRmiaColorCompCalc)
        {
            iiaaadjReleaseRmiaColorCompCalc(iAutoAdjustLib, iIRmiaColorCompCalc);
        }
        #endregion

        #region RmiaColorCompResult - カラーコンペンセーション補正結果格納用クラス
        // カラーコンペンセーション補正結果格納用RMIA生成
        public IntPtr CreateRmiaColorCompResult(IntPtr iAutoAdjustLib)
        {
            return iiaaadjCreateRmiaColorCompResult(iAutoAdjustLib);
        }

        // ProjectorLayout設定
        public void RmiaColorCompResult_SetProjectorLayout(IntPtr iAutoAdjustLib, IntPtr iIRmiaColorCompResult, int hnum, int vnum, int snum)
        {
            // Same horizontal, vertical, stack count order as
            // RmiaColorCompPJInfo_SetProjectorLayout.
            iiaaadjRmiaColorCompResult_SetProjectorLayout(iAutoAdjustLib, iIRmiaColorCompResult, hnum, vnum, snum);
        }

        // 補正結果取得
        public void RmiaColorCompResult_GetCCompResult(IntPtr iAutoAdjustLib, IntPtr iIRmiaColorCompResult,
                                                        RmiaCCompProjectorIndex pjIdx, ref RmiaCComp_PJcomp7col colorData)
        {
            // Reads one projector's result, selected by pjIdx, into colorData through ref; the
            // caller's variable must be assigned before the call.
            iiaaadjRmiaColorCompResult_GetCCompResult(iAutoAdjustLib, iIRmiaColorCompResult, pjIdx, ref colorData);
        }

        // カラーコンペンセーション補正結果格納用RMIAの解放
        public void ReleaseRmiaColorCompResult(IntPtr iAutoAdjustLib, IntPtr iIRmiaColorCompResult)
        {
            iiaaadjReleaseRmiaColorCompResult(iAutoAdjustLib, iIRmiaColorCompResult);
        }
        #endregion

        #region RmiaColorCompAll - カラーコンペンセーション補正クラス
        // カラーコンペンセーション補正RMIA生成
        public IntPtr CreateColorCompAll(IntPtr iAutoAdjustLib)
        {
            // The returned handle is the object RmiaColorCompAll_Initialize works on.
            return iiaaadjCreateColorCompAll(iAutoAdjustLib);
        }

        // カラーコンペンセーション補正RMIAの初期化
        public void RmiaColorCompAll_Initialize(IntPtr iAutoAdjustLib, IntPtr iIRmiaColorCompAll)
        {
            // Takes only the library and object handles; no settings or layout are passed to it
            // here.
            iiaaadjRmiaColorCompAll_Initialize(iAutoAdjustLib, iIRmiaColorCompAll);
        }
        #endregion

    }
}
