/*
 * Plain data holder for a virtual camera: a camera ID, an IIACamObject created with each instance,
 * and a preview image handle that stays IntPtr.Zero until a caller sets it.
 */
using LorviZa.Service;
using System;

namespace IIAService.ServiceModel
{
    public class IIAFmpVirtualCameraData
    {
		//DGのSlotIDを格納する。
		private int _iCamID;

        public IIACamObject PCamObject { get => pCamObject; set => pCamObject = value; }

		public IIAFmpVirtualCameraData()
		{

		}

		private IIACamObject pCamObject = new IIACamObject();

        /// <summary>
        /// プレビューウインドウ用 DGハンドル
        /// </summary>
        public IntPtr DGOnlyImageHandle { get => dGOnlyImageHandle; set => dGOnlyImageHandle = value; }
		private IntPtr dGOnlyImageHandle = IntPtr.Zero;

        public int ICamID { get => _iCamID; set => _iCamID = value; }
    }
}
