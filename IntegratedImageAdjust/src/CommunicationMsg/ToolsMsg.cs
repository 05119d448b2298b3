/*
 * Sends tool and setting commands to a shared-memory peer and relays its callbacks into the local
 * messenger. Each Wpf method packs its arguments into one object, either a boxed value or an
 * object array in a fixed order, and calls CallRemoteMethod under this class's name and its own
 * method name. The reply is unboxed as bool and passed to the optional callback. The Unity methods
 * receive export progress, lens-shift state and screenshot paths and republish them with
 * WeakReferenceMessenger under matching MessageToken values. The DXF export is started by
 * ExportDxfWpf, stopped by ExportDxfStopWpf, and its progress comes back through
 * ExportDxfCallBackUnity.
 */
using CommunityToolkit.Mvvm.Messaging;
using GarvoLio.Enumeration;
using LorviZa.Common;
using LorviZa.Model;
using LorviZa.Services;
using LorviZa.ShareMemoryLib;
using LorviZa.ViewModels.Messager;
using System.Reflection;
using System;

namespace LorviZa.CommunicationMsg
{
    /// <summary>
    /// 工具类消息通讯
    /// </summary>
    public class ToolsMsg
    {
        public ToolsMsg()
        {
            // Every instance registers itself with the shared-memory manager singleton at
            // construction.
            ShareMemoryManager.Instance.AddShareMemoryCallProxyObject(this);
        }
        #region 基础功能
        /// <summary>
        /// 快捷键设置运转
        /// </summary>
        /// <param name="enable"></param>
        /// <param name="callBack"></param>
        public void SetRunStateWpf(bool enable, Action<bool> callBack = null)
        {
            object parms = enable;

            // The reflected type and method names identify the call, so renaming this method
            // changes what is sent.
            ShareMemoryManager.Instance.CallRemoteMethod(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, parms, (objs) =>
            {
                // A null reply is ignored and the callback is not run; any other reply must be a
                // boxed bool.
                if (objs != null)
                {
                    bool isTree = (bool)objs;
                    callBack?.Invoke(isTree);
                }
            });
        }

        /// <summary>
        /// 设置视野类型
        /// </summary>
        /// <param name="viewPortType"></param>
        /// <param name="viewPortTypeView3D"></param>
        /// <param name="callBack"></param>
        public void SetViewPortTypeWpf(ViewPortType viewPortType,ViewPortType viewPortTypeView3D, Action<bool> callBack = null)
        {
            // The two view types travel as one object array in this order, the main view type
            // first and the 3D view type second.
            object[] parms = { viewPortType, viewPortTypeView3D};

            ShareMemoryManager.Instance.CallRemoteMethod(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, parms, (objs) =>
            {
                if (objs != null)
                {
                    bool isTrue = (bool)objs;
                    callBack?.Invoke(isTrue);
                }
            });
        }

        /// <summary>
        /// 设置模型移动
        /// </summary>
        /// <param name="OriginOffset"></param>
        /// <param name="callBack"></param>
        public void MovingOriginWpf(Model.IIAVector3 OriginOffset, Action<bool> callBack = null)
        {
            // The offset vector is sent as a single boxed argument.
            object parms = OriginOffset;

            ShareMemoryManager.Instance.CallRemoteMethod(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, parms, (objs) =>
            {
                if (objs != null)
                {
                    bool isTrue = (bool)objs;
                    callBack?.Invoke(isTrue);
                }
            });
        }

        /// <summary>
        /// 模拟关闭程序
        /// </summary>
        /// <param name="callBack"></param>
		public void QuitApplicationWpf(Action<bool> callBack = null)
        {
            // The boxed true only fills the argument slot; this call sends no other data.
            object parms = true;

            ShareMemoryManager.Instance.CallRemoteMethod(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, parms, (objs) =>
            {
                if (objs != null)
                {
                    bool isTrue = (bool)objs;
                    callBack?.Invoke(isTrue);
                }
            });
        }

        /// <summary>
        /// 正在使用拖拽事件  
        /// </summary>
        /// <param name="enable">true-是； false-否</param>
        /// <param name="callBack"></param>
		public void IsServiceUseTransmittanceWpf(bool enable, Action<bool> callBack = null)
        {
            // The flag says whether a drag is in use and is sent as a boxed bool.
            object parms = enable;

            ShareMemoryManager.Instance.CallRemoteMethod(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, parms, (objs) =>
            {
                if (objs != null)
                {
                    bool isTrue = (bool)objs;
                    callBack?.Invoke(isTrue);
                }
            });
        }
        #endregion
        #region 透映属性
        /// <summary>
        /// 修改亮度
        /// </summary>
        /// <param name="brightness"></param>
        /// <param name="callBack"></param>
        public void SetSimProBrightnessWpf(double brightness, Action<bool> callBack = null)
        {
           
            // The brightness is rounded to one decimal and narrowed to float before sending: 1.26
            // becomes 1.3f. Midpoints follow Math.Round's default round-to-even rule, so 0.25
            // becomes 0.2f.
            object parms = (float)System.Math.Round(brightness, 1);

            ShareMemoryManager.Instance.CallRemoteMethod(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, parms, (objs) =>
            {
                if (objs != null)
                {
                    bool isTrue = (bool)objs;
                    callBack?.Invoke(isTrue);
                }
            });
        }

        /// <summary>
        /// 镜头透过率修改
        /// </summary>
        /// <param name="objId"></param>
        /// <param name="lensTransmittance"></param>
        /// <param name="callBack"></param>
        public void UpdateProLensTransmittanceWpf(string objId,Model.LensTransmittance lensTransmittance, Action<bool> callBack = null)
        {
            // The object id comes first and the lens transmittance second in the argument array.
            object[] parms = { objId, lensTransmittance};

            ShareMemoryManager.Instance.CallRemoteMethod(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, parms, (objs) =>
            {
                if (objs != null)
                {
                    bool isTrue = (bool)objs;
                    callBack?.Invoke(isTrue);
                }
            });
        }
        #endregion

        #region 导出图纸
        /// <summary>
        /// 导出DXF图纸
        /// </summary>
        /// <param name="path"></param>
        /// <param name="objTypes"></param>
        /// <param name="workSpace"></param>
        /// <param name="callBack"></param>
        public void ExportDxfWpf(string path, bool[] objTypes, string workSpace, Action<bool> callBack = null)
        {
            // The path, the per-type flags and the workspace are sent as one array in this order.
            object[] parms = { path, objTypes, workSpace };

            ShareMemoryManager.Instance.CallRemoteMethod(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, parms, (objs) =>
            {
                if (objs != null)
                {
                    bool isTrue = (bool)objs;
                    callBack?.Invoke(isTrue);
                }
            });
        }
       
        /// <summary>
        /// 停止DXF图纸生成
        /// </summary>
        /// <param name="callBack"></param>
        public void ExportDxfStopWpf(Action<bool> callBack = null)
        {
            // Stopping takes no data, so a null argument is sent.
            object parms = null;

            ShareMemoryManager.Instance.CallRemoteMethod(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, parms, (objs) =>
            {
                if (objs != null)
                {
                    bool isTrue = (bool)objs;
                    callBack?.Invoke(isTrue);
                }
            });
        }

        /// <summary>
        /// Receives DXF export progress from the peer.
        /// </summary>
        public bool ExportDxfCallBackUnity(object parms)
        {
            // Only an object array is republished under ExportDxfCallBack; anything else is
            // ignored, and the method returns false either way.
            if (parms != null && parms is object[])
            {
                var objs = (object[])parms;
                WeakReferenceMessenger.Default.Send(objs, MessageToken.ExportDxfCallBack);
            }
            return false;
        }
        #endregion

        #region 镜头偏移
        /// <summary>
        /// 回调镜头状态改变
        /// </summary>
        /// <param name="parms"></param>
        public bool LensShiftStateChangeUnity(object parms)
        {
            // Only object-array state is forwarded, sent typed as object under the
            // LensShiftStateChange string token, so recipients must register for object rather
            // than object[].
            if (parms != null && parms is object[])
            {
                var objs = (object[])parms;
                WeakReferenceMessenger.Default.Send<object, string>(objs, MessageToken.LensShiftStateChange);
            }
            return false;
        }

        /// <summary>
        /// 偏移镜头
        /// </summary>
        /// <param name="objid">id列表</param>
        /// <param name="callBack"></param>
        public void UpdateProLensShiftStateWpf(string objid, Action<bool> callBack = null)
        {
            // The single id is wrapped in a one-element array.
            object[] parms = { objid };

            ShareMemoryManager.Instance.CallRemoteMethod(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, parms, (objs) =>
            {
                if (objs != null)
                {
                    bool isTrue = (bool)objs;
                    callBack?.Invoke(isTrue);
                }
            });
        }
        #endregion

        /// <summary>
        /// 改变系统长度单位
        /// </summary>
        /// <param name="lengthTypes"></param>
        /// <param name="callBack"></param>
        public void SetSimLengthUnitTypeWpf(ApplicationSettingTypes.LengthTypes lengthTypes, Action<bool> callBack = null)
        {
            object parms = lengthTypes;
            ShareMemoryManager.Instance.CallRemoteMethod(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, parms, (objs) =>
            {
                // Here the reply is unboxed straight away, with no null check before the callback.
                bool read =  (bool)objs;
                callBack?.Invoke(read);
            });
        }

        /// <summary>
        /// 设置按键视角快捷组
        /// </summary>
        /// <param name="shortcutsGroups"></param>
        /// <param name="orbitType"></param>
        /// <param name="callBack"></param>
        public void SetSimKeyShortcutsGroupWpf(Model.KeyShortcutsGroup[] shortcutsGroups, int orbitType, Action<bool> callBack = null )
        {
            // The shortcut groups come first and the orbit type second in the argument array.
            object[] parms = { shortcutsGroups, orbitType};
            ShareMemoryManager.Instance.CallRemoteMethod(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, parms, (objs) =>
            {
                bool read = (bool)objs;
                callBack?.Invoke(read);
            });
        }


        /// <summary>
        /// 设置屏幕截图
        /// </summary>
        /// <param name="path"></param>
        public void CreateScreenshotWpf(string path, Action<bool> callBack = null)
        {
            // The target path is sent as the only argument; the saved file's path arrives later
            // through CreateScreenshotCallBackUnity.
            object parms = path;
            ShareMemoryManager.Instance.CallRemoteMethod(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, parms, (objs) =>
            {
                bool read = (bool)objs;
                callBack?.Invoke(read);
            });
        }

        /// <summary>
        /// Receives the screenshot result path from the peer.
        /// </summary>
        public void CreateScreenshotCallBackUnity(object createPath)
        {
            // A null or non-string path is dropped. An empty path means the save failed and is
            // passed on, so a listener waiting for the screenshot can stop waiting.
            if (createPath != null && createPath is string)
            {
                var createPathString = (string)createPath;
                // The path, which may be empty, is published under CreateScreenshotCallBack.
                WeakReferenceMessenger.Default.Send(createPathString, MessageToken.CreateScreenshotCallBack);
            }
        }
    }
}
