/*
 * Builds the native auto-adjust layout objects for projectors, cameras and cursors from an
 * IIAAutoScreenProject model, and starts or stops camera image streaming into a caller-supplied
 * data input. The constructor initialises two native libraries and keeps their handles, which
 * every later call passes as its first argument. Each Create method makes a native layout object,
 * sets its grid sizes from the model, registers one native pointer per grid cell and returns the
 * layout handle to the caller. The PJ-prefixed variants limit registration or live start to
 * positions named by one-based "row-column" strings such as "2-3".
 */
using LorviZa.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorviZa.Service
{
    internal class AutoScreenProjectService
    {
        /// <summary>
        /// Wrapper for the auto-adjust native library; the handle below comes from its InitLibrary
        /// and is passed to every layout and cursor call.
        /// </summary>
        private IIAAutoAdjustNative _autoAdjustNative;
        private IntPtr _autoAdjustHandle;
        /// <summary>
        /// Wrapper for the image-provider native library, used only by the live start and stop
        /// methods.
        /// </summary>
        private IIAImageProviderNative _imageProviderNative;
        private IntPtr _imageProviderHandle;

        /// <summary>
        /// 自動投影機構造
        /// </summary>
        public AutoScreenProjectService()
        {
            // Both libraries are initialised once here, and their handles are reused by every
            // method for the lifetime of the instance.
            _autoAdjustNative = new IIAAutoAdjustNative();
            _autoAdjustHandle = _autoAdjustNative.InitLibrary();
            _imageProviderNative = new IIAImageProviderNative();
            _imageProviderHandle = _imageProviderNative.InitLibrary();
        }

        // プロジェクタレイアウト作成メソッド
        public IntPtr CreateProjectorLayout(IIAAutoScreenProject autoScreenProject)
        {
            // Declared outside the loops and overwritten for every cell, so it only ever holds the
            // pointer of the cell being registered.
            IntPtr ptrRmiaPj = IntPtr.Zero;

            int verNum = 0;
            int horNum = 0;
            int stackNum = 0;

            // プロジェクタレイアウト作成
            IntPtr iRmiaLayoutPj = _autoAdjustNative.CreateRmiaProjectorLayout(_autoAdjustHandle);
            verNum = autoScreenProject.ProjectorLayout.VerNum;
            horNum = autoScreenProject.ProjectorLayout.HorNum;
            stackNum = autoScreenProject.ProjectorLayout.StackNum;
            // The grid sizes are given to the native layout before any cell is registered, so the
            // loops below address cells inside those sizes.
            _autoAdjustNative.RmiaProjectorLayout_SetProjectorLayout(_autoAdjustHandle, iRmiaLayoutPj, verNum, horNum, stackNum);

            // プロジェクタレイアウトにプロジェクタ登録
            for (int row = 0; row < verNum; row++)
            {
                for (int col = 0; col < horNum; col++)
                {
                    for (int stack = 0; stack < stackNum; stack++)
                    {
                        IIAPjObject pjObj = autoScreenProject.ProjectorLayout.GetProjector(row, col, stack);
                        // The physical device pointer is read first; PjDevice itself is
                        // dereferenced without a null check.
                        ptrRmiaPj = pjObj.PjDevice.IRmiaProjector;

                        // A zero device pointer means no physical projector is bound, so the
                        // virtual projector of the same cell is registered in its place.
                        if (ptrRmiaPj == IntPtr.Zero)
                        {
                            ptrRmiaPj = pjObj.PjVirtual.IRmiaProjector;
                        }

                        _autoAdjustNative.RmiaProjectorLayout_SetRmiaProjector(_autoAdjustHandle, iRmiaLayoutPj, row, col, stack, ptrRmiaPj);
                    }
                }
            }

            return iRmiaLayoutPj;
        }

        // カメラレイアウト作成メソッド
        public IntPtr CreateCameraLayout(IIAAutoScreenProject autoScreenProject)
        {
            IntPtr ptrRmiaCam = IntPtr.Zero;

            int verNum = 0;
            int horNum = 0;
            int cameraLayoutShape = 0;

            // カメラレイアウト作成
            IntPtr iRmiaLayoutCam = _autoAdjustNative.CreateRmiaCameraLayout(_autoAdjustHandle);
            verNum = autoScreenProject.CameraLayout.VerNum;
            horNum = autoScreenProject.CameraLayout.HorNum;
            cameraLayoutShape = autoScreenProject.CameraLayout.CameraLayoutShape;
            // The camera layout shape is passed through to the native side as a plain integer.
            _autoAdjustNative.RmiaCameraLayout_SetCameraLayout(_autoAdjustHandle, iRmiaLayoutCam, verNum, horNum, cameraLayoutShape);

            // カメラレイアウトにカメラ登録
            for (int column = 0; column < horNum; column++)
            {
                for (int row = 0; row < verNum; row++)
                {
                    IIACamObject camObj = autoScreenProject.CameraLayout.GetCamera(row, column);
                    // Priority is Aravis, then Nikon, then virtual. If a cell has none of the
                    // three, ptrRmiaCam keeps the pointer from the previous cell, or IntPtr.Zero
                    // for the first cell.
                    if (camObj.AravisCamDevice != null)
                    {
                        ptrRmiaCam = camObj.AravisCamDevice.IRmiaCamera;
                    }
                    else if (camObj.NikonCamDevice != null)
                    {
                        ptrRmiaCam = camObj.NikonCamDevice.IRmiaCamera;
                    }
                    else if (camObj.CamVirtual != null)
                    {
                        ptrRmiaCam = camObj.CamVirtual.IRmiaCamera;
                    }
                    _autoAdjustNative.RmiaCameraLayout_SetRmiaCamera(_autoAdjustHandle, iRmiaLayoutCam, row, column, ptrRmiaCam);
                }
            }

            return iRmiaLayoutCam;
        }

        // カメラ画像取得開始メソッド
        public void CameraStartLive(IIAAutoScreenProject autoScreenProject, IntPtr pIAvDataInput)
        {
            int verNum = 0;
            int horNum = 0;

            // Only the camera grid sizes are read; the projector layout plays no part in
            // streaming.
            verNum = autoScreenProject.CameraLayout.VerNum;
            horNum = autoScreenProject.CameraLayout.HorNum;

            // Cells with neither an Aravis nor a Nikon device, such as virtual cameras, are
            // skipped.
            for (int column = 0; column < horNum; column++)
            {
                for (int row = 0; row < verNum; row++)
                {
                    IIACamObject camObj = autoScreenProject.CameraLayout.GetCamera(row, column);
                    // An Aravis camera gets the data input attached as an output before it starts
                    // live, so frames reach pIAvDataInput from the first one. The live index is
                    // row * horNum + column; with horNum 3, row 1 and column 2 give 5, truncated
                    // to UInt16.
                    if (camObj.AravisCamDevice != null)
                    {
                        _imageProviderNative.ImageProvider_AddOutput(_imageProviderHandle, camObj.AravisCamDevice.IImageProvider, pIAvDataInput);
                        _imageProviderNative.ImageProvider_StartLive(_imageProviderHandle, camObj.AravisCamDevice.IImageProvider, (UInt16)(row * horNum + column));
                    }
                    else if (camObj.NikonCamDevice != null)
                    {
                        // A Nikon camera gets no output attached. It is started, stopped again
                        // after 500 ms, then followed by a 200 ms pause, so it does not stay live.
                        // Each Nikon camera blocks the calling thread for about 700 ms.
                        _imageProviderNative.ImageProvider_StartLive(_imageProviderHandle, camObj.NikonCamDevice.IImageProvider, (UInt16)(row * horNum + column));
                        System.Threading.Thread.Sleep(500);
                        _imageProviderNative.ImageProvider_StopLive(_imageProviderHandle, camObj.NikonCamDevice.IImageProvider);
                        System.Threading.Thread.Sleep(200);
                    }
                }
            }
        }

        // カメラ画像取得停止メソッド
        public void CameraStopLive(IIAAutoScreenProject autoScreenProject, IntPtr pIAvDataInput)
        {
            int verNum = 0;
            int horNum = 0;

            verNum = autoScreenProject.CameraLayout.VerNum;
            horNum = autoScreenProject.CameraLayout.HorNum;

            for (int column = 0; column < horNum; column++)
            {
                for (int row = 0; row < verNum; row++)
                {
                    IIACamObject camObj = autoScreenProject.CameraLayout.GetCamera(row, column);
                    // Detaches the output before stopping the stream, in the reverse order of the
                    // Aravis start path.
                    if (camObj.AravisCamDevice != null)
                    {
                        _imageProviderNative.ImageProvider_RemoveOutput(_imageProviderHandle, camObj.AravisCamDevice.IImageProvider, pIAvDataInput);
                        _imageProviderNative.ImageProvider_StopLive(_imageProviderHandle, camObj.AravisCamDevice.IImageProvider);
                    }
                    else if (camObj.NikonCamDevice != null)
                    {
                        _imageProviderNative.ImageProvider_RemoveOutput(_imageProviderHandle, camObj.NikonCamDevice.IImageProvider, pIAvDataInput);
                        _imageProviderNative.ImageProvider_StopLive(_imageProviderHandle, camObj.NikonCamDevice.IImageProvider);
                    }
                }
            }
        }

        // カーソルレイアウト作成メソッド
        public IntPtr CreateCursor(IIAAutoScreenProject autoScreenProject)
        {
            int verNum = 0;
            int horNum = 0;

            IntPtr iRmiaCursor = IntPtr.Zero;

            // Coordinate 0 selects camera coordinates and 1 selects projector coordinates. Any
            // other value, including negatives, creates a free-coordinate cursor.
            if(autoScreenProject.Coordinate == 0)
            {
                // カメラ座標カーソルレイアウト作成
                iRmiaCursor = _autoAdjustNative.CreateRmiaCursorCam(_autoAdjustHandle);
            }
            else if(autoScreenProject.Coordinate == 1)
            {
                // プロジェクタ座標カーソルレイアウト作成
                iRmiaCursor = _autoAdjustNative.CreateRmiaCursorPJ(_autoAdjustHandle);
            }
            else
            {
                // フリー座標カーソルレイアウト作成
                iRmiaCursor = _autoAdjustNative.CreateRmiaCursor(_autoAdjustHandle);
            }
            verNum = autoScreenProject.CursorLayout.VerNum;
            horNum = autoScreenProject.CursorLayout.HorNum;
            // The cursor grid size comes from CursorLayout and is independent of the projector and
            // camera grids.
            _autoAdjustNative.RmiaCursor_SetCursorLayout(_autoAdjustHandle, iRmiaCursor, verNum, horNum);

            // カーソルレイアウトにコントロールポイント登録
            for (int column = 0; column < horNum; column++)
            {
                for (int row = 0; row < verNum; row++)
                {
                    IIACursor cursor = autoScreenProject.CursorLayout.GetCursor(row, column);
                    // Each control point carries the id of the projector or camera it refers to
                    // and its position, as stored in the model cursor.
                    _autoAdjustNative.RmiaCursor_SetCursorData(_autoAdjustHandle, iRmiaCursor, row, column, cursor.PjOrCameraId, cursor.CursorPos);
                }
            }

            return iRmiaCursor;
        }

        // Set a projector
        public IntPtr PJCreateProjectorLayout(IIAAutoScreenProject autoScreenProject, List<string> pjObjIdList)
        {
            IntPtr ptrRmiaPj = IntPtr.Zero;

            int verNum = 0;
            int horNum = 0;
            int stackNum = 0;

            // プロジェクタレイアウト作成
            IntPtr iRmiaLayoutPj = _autoAdjustNative.CreateRmiaProjectorLayout(_autoAdjustHandle);
            verNum = autoScreenProject.ProjectorLayout.VerNum;
            horNum = autoScreenProject.ProjectorLayout.HorNum;
            stackNum = autoScreenProject.ProjectorLayout.StackNum;
            // The full grid sizes are set even though only the listed positions are filled below;
            // unlisted cells receive no projector.
            _autoAdjustNative.RmiaProjectorLayout_SetProjectorLayout(_autoAdjustHandle, iRmiaLayoutPj, verNum, horNum, stackNum);

            // Each entry must split on '-' into exactly two parts, and any other entry is ignored.
            // int.Parse throws FormatException on non-numeric parts. The numbers are one-based:
            // "2-3" becomes row index 1 and column index 2.
            foreach (var each_pj_id in pjObjIdList)
            {
                string[] each_rc = each_pj_id.Split('-');
                if (each_rc.Length == 2)
                {
                    int row = int.Parse(each_rc[0]);
                    int col = int.Parse(each_rc[1]);
                    // All stacks at the listed position are registered, with the same
                    // device-then-virtual fallback as CreateProjectorLayout.
                    for (int stack = 0; stack < stackNum; stack++)
                    {
                        IIAPjObject pjObj = autoScreenProject.ProjectorLayout.GetProjector(row - 1, col - 1, stack);
                        ptrRmiaPj = pjObj.PjDevice.IRmiaProjector;

                        if (ptrRmiaPj == IntPtr.Zero)
                        {
                            ptrRmiaPj = pjObj.PjVirtual.IRmiaProjector;
                        }

                        // A duplicate entry in the list registers the same cell again with the
                        // same pointer.
                        _autoAdjustNative.RmiaProjectorLayout_SetRmiaProjector(_autoAdjustHandle, iRmiaLayoutPj, row - 1, col - 1, stack, ptrRmiaPj);
                    }
                }
            }

            return iRmiaLayoutPj;
        }

        // Camera layout (add camera)
        public IntPtr PJCreateCameraLayout(IIAAutoScreenProject autoScreenProject, List<string> cameraIdPositionList)
        {
            IntPtr ptrRmiaCam = IntPtr.Zero;

            int verNum = 0;
            int horNum = 0;
            int cameraLayoutShape = 0;

            // カメラレイアウト作成
            IntPtr iRmiaLayoutCam = _autoAdjustNative.CreateRmiaCameraLayout(_autoAdjustHandle);
            verNum = autoScreenProject.CameraLayout.VerNum;
            horNum = autoScreenProject.CameraLayout.HorNum;
            cameraLayoutShape = autoScreenProject.CameraLayout.CameraLayoutShape;
            _autoAdjustNative.RmiaCameraLayout_SetCameraLayout(_autoAdjustHandle, iRmiaLayoutCam, verNum, horNum, cameraLayoutShape);

            // カメラレイアウトにカメラ登録
            for (int row = 0; row < verNum; row++)
            {
                for (int column = 0; column < horNum; column++)
                {
                    string posId = (row + 1).ToString() + "-" + (column + 1).ToString();
                    // Contains is an exact string match, so "01-1" or " 1-1" does not select row
                    // 1, column 1.
                    if (cameraIdPositionList.Contains(posId) == true)
                    {
                        IIACamObject camObj = autoScreenProject.CameraLayout.GetCamera(row, column);
                        if (camObj.AravisCamDevice != null)
                        {
                            ptrRmiaCam = camObj.AravisCamDevice.IRmiaCamera;
                        }
                        else if (camObj.NikonCamDevice != null)
                        {
                            ptrRmiaCam = camObj.NikonCamDevice.IRmiaCamera;
                        }
                        else if (camObj.CamVirtual != null)
                        {
                            ptrRmiaCam = camObj.CamVirtual.IRmiaCamera;
                        }
                        // Unlisted cells are left unregistered. A listed cell with no device or
                        // virtual camera reuses the pointer from the last registered cell.
                        _autoAdjustNative.RmiaCameraLayout_SetRmiaCamera(_autoAdjustHandle, iRmiaLayoutCam, row, column, ptrRmiaCam);
                    }
                }
            }

            return iRmiaLayoutCam;
        }

        // カメラ画像取得開始メソッド
        public void PJCameraStartLive(IIAAutoScreenProject autoScreenProject, IntPtr pIAvDataInput, List<string> cameraIdPositionList)
        {
            int verNum = 0;
            int horNum = 0;

            verNum = autoScreenProject.CameraLayout.VerNum;
            horNum = autoScreenProject.CameraLayout.HorNum;

            for (int row = 0; row < verNum; row++)
            {
                for (int column = 0; column < horNum; column++)
                {
                    string posId = (row + 1).ToString() + "-" + (column + 1).ToString();
                    // Only the listed positions start. Unlike CameraStartLive, Nikon cameras here
                    // get the output attached and stay live.
                    if (cameraIdPositionList.Contains(posId) == true)
                    {
                        IIACamObject camObj = autoScreenProject.CameraLayout.GetCamera(row, column);
                        if (camObj.AravisCamDevice != null)
                        {
                            _imageProviderNative.ImageProvider_AddOutput(_imageProviderHandle, camObj.AravisCamDevice.IImageProvider, pIAvDataInput);
                            _imageProviderNative.ImageProvider_StartLive(_imageProviderHandle, camObj.AravisCamDevice.IImageProvider, (UInt16)(row * horNum + column));
                        }
                        else if (camObj.NikonCamDevice != null)
                        {
                            _imageProviderNative.ImageProvider_AddOutput(_imageProviderHandle, camObj.NikonCamDevice.IImageProvider, pIAvDataInput);
                            // Uses the same live index formula as CameraStartLive, row * horNum +
                            // column.
                            _imageProviderNative.ImageProvider_StartLive(_imageProviderHandle, camObj.NikonCamDevice.IImageProvider, (UInt16)(row * horNum + column));
                        }
                    }
                }
            }
        }

        // カメラ画像取得停止メソッド
        public void PJCameraStopLive(IIAAutoScreenProject autoScreenProject, IntPtr pIAvDataInput, List<string> cameraIdPositionList)
        {
            int verNum = 0;
            int horNum = 0;

            verNum = autoScreenProject.CameraLayout.VerNum;
            horNum = autoScreenProject.CameraLayout.HorNum;

            // cameraIdPositionList is not consulted, so every Aravis or Nikon camera in the grid
            // has its output removed and is stopped, listed or not.
            for (int row = 0; row < verNum; row++)
            {
                for (int column = 0; column < horNum; column++)
                {
                    IIACamObject camObj = autoScreenProject.CameraLayout.GetCamera(row, column);
                    if (camObj.AravisCamDevice != null)
                    {
                        _imageProviderNative.ImageProvider_RemoveOutput(_imageProviderHandle, camObj.AravisCamDevice.IImageProvider, pIAvDataInput);
                        _imageProviderNative.ImageProvider_StopLive(_imageProviderHandle, camObj.AravisCamDevice.IImageProvider);
                    }
                    else if (camObj.NikonCamDevice != null)
                    {
                        _imageProviderNative.ImageProvider_RemoveOutput(_imageProviderHandle, camObj.NikonCamDevice.IImageProvider, pIAvDataInput);
                        _imageProviderNative.ImageProvider_StopLive(_imageProviderHandle, camObj.NikonCamDevice.IImageProvider);
                    }
                }
            }
        }

    }
}
