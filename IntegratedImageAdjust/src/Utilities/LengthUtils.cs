/*
 * Keeps the application-wide length unit and step size in static fields, turns them into numeric
 * factors, and forwards unit and brightness changes to the simulator through the ToolsMsg taken
 * from CommunicationMsgManager. Showing or hiding the 3D simulation updates the global service,
 * sends a navigation-visibility message and invokes the one registered callback.
 * LoadProjectorLensTransmittance loads lens transmittance data once, then updates every projector
 * object in turn under a modal progress dialog. A chain of callbacks advances through the
 * projector list one index at a time, while a background task polls a completion flag until the
 * chain reaches the end.
 */
using LorviZa.CommunicationMsg;
using LorviZa.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Model;
using LorviZa.SingletonModel;
using LorviZa.Views.Windows;
using LorviZa.IntegratedImageAdjust;
using GarvoLio.Enumeration;
using ProjectorSettingSimulator.ProjectorModel;
using System.Windows;
using System.Windows.Threading;
using IIAController.Controller;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;

namespace LorviZa.Utilities
{
    /// <summary>
    /// 長さ単位dataUtilityクラス
    /// </summary>
    public static class LengthUtils
    {
        /// <summary>
        /// lengthTypeValuesMap
        /// </summary>
        public static readonly Dictionary<ApplicationSettingTypes.LengthTypes, float> lengthTypeValuesMap = new()
        {
            {ApplicationSettingTypes.LengthTypes.Meter, 1f},
            {ApplicationSettingTypes.LengthTypes.Millimeters, 1000f},
            {ApplicationSettingTypes.LengthTypes.Inches, 39.37f},
            {ApplicationSettingTypes.LengthTypes.Millimeter3DSim, -1f}
        };

        /// <summary>
        /// setting type
        /// </summary>
        private static ApplicationSettingTypes.LengthTypes lengthType = ApplicationSettingTypes.LengthTypes.Meter;

        /// <summary>
        /// IsHide3DCallback
        /// </summary>
        private static Action<bool>? IsHide3DCallback = null;

        /// <summary>
        /// stepSizeTypesMap
        /// </summary>
        public static readonly Dictionary<ApplicationSettingTypes.StepSizeTypes, float> stepSizeTypesMap = new()
        {
            {ApplicationSettingTypes.StepSizeTypes.Fine, 1f},
            {ApplicationSettingTypes.StepSizeTypes.Medium, 10},
            {ApplicationSettingTypes.StepSizeTypes.Coarse, 100},
        };

        /// <summary>
        /// setting type
        /// </summary>
        private static ApplicationSettingTypes.StepSizeTypes stepSizeType = ApplicationSettingTypes.StepSizeTypes.Fine;
        /// <summary>
        /// setting type
        /// </summary>
        private static ApplicationSettingTypes.StepSizeTypes multiple = ApplicationSettingTypes.StepSizeTypes.Fine;

        /// <summary>
        /// update projector lens transmittance asynchronously thread safe
        /// </summary>
        private static Action<int>? callback = null;

        /// <summary>
        /// 設定長さ単位変更する
        /// </summary>
        /// <param name="_lengthType">長さ単位設定</param>
        /// <param name="_stepSizeType">step サイズ設定</param>
        public static void SetLengthValue(ApplicationSettingTypes.LengthTypes _lengthType, ApplicationSettingTypes.StepSizeTypes _stepSizeType)
        {
            // GetLengthTypeValue and GetStepSizeForUnit read these values back, but only the
            // length unit is sent to the simulator.
            lengthType = _lengthType;
            stepSizeType = _stepSizeType;
            // When no ToolsMsg is registered, the unit is still stored here but is not forwarded.
            var m = CommunicationMsgManager.Default.GetMessage<ToolsMsg>();
            m?.SetSimLengthUnitTypeWpf(lengthType);
        }

        /// <summary>
        /// 長さ単位を取得
        /// </summary>
        /// <returns>長さ単位設定</returns>
        public static ApplicationSettingTypes.LengthTypes GetLengthValue()
        {
            return lengthType;
        }

        /// <summary>
        /// set sim pro brightness value.
        /// </summary>
        /// <param name="_brightness">_brightness</param>
        public static void SetSimProBrightness(double _brightness)
        {
            // The brightness is not stored here, and nothing is sent if no ToolsMsg is registered.
            var m = CommunicationMsgManager.Default.GetMessage<ToolsMsg>();
            m?.SetSimProBrightnessWpf(_brightness);
        }

        /// <summary>
        /// set IsHide3D callback
        /// </summary>
        /// <param name="callback"></param>
        public static void SetIsHide3DCallback(Action<bool> callback)
        {
            // There is one callback slot, so a later registration replaces the earlier one.
            IsHide3DCallback = callback;
        }

        /// <summary>
        /// set IsHide3D Visibility by setting
        /// </summary>
        /// <param name="isHide">isHide</param>
        public static void SetIsHide3DSimBySettting(bool isHide)
        {
            // Showing sets Visible, raises IsRedirectPage and sends true; hiding sets Collapsed
            // and sends false but leaves IsRedirectPage as it was. Both branches then pass isHide
            // to the callback.
            if (!isHide)
            {
                GlobalRecentlyOpenedService.Instance.Is3DSimVisibility = Visibility.Visible;
                LicenseUtility.IsRedirectPage = true;
                WeakReferenceMessenger.Default.Send<object, string>(true, MessageToken.NavigationItemVisibility);

                IsHide3DCallback?.Invoke(isHide);
            }
            else
            {
                GlobalRecentlyOpenedService.Instance.Is3DSimVisibility = Visibility.Collapsed;
                WeakReferenceMessenger.Default.Send<object, string>(false, MessageToken.NavigationItemVisibility);

                IsHide3DCallback?.Invoke(isHide);
            }
        }

        /// <summary>
        /// 長さ単位変数を取得
        /// </summary>
        /// <returns>長さ単位</returns>
        public static float GetLengthTypeValue()
        {
            // The map holds units per meter (Meter 1, Millimeters 1000, Inches 39.37), while
            // Millimeter3DSim gives -1. An enum value missing from the map throws
            // KeyNotFoundException.
            return lengthTypeValuesMap[lengthType];
        }

        /// <summary>
        /// 長さ単位 Step size value を取得
        /// </summary>
        /// <returns>Step size</returns>
        public static float GetStepSizeForUnit()
        {
            // Returns 1, 10 or 100 for Fine, Medium and Coarse, independent of the length unit.
            return stepSizeTypesMap[stepSizeType];
        }

        /// <summary>
        /// Load projector lens transmittance
        /// </summary>
        public static void LoadProjectorLensTransmittance()
        {
            if (CommonGlobal.ServiceUseTransmittance)
            {
                // Init ProjectorModel
                if (!CommonGlobal.ServiceIsUncompress)
                {
                    ModelDataLoader? modelDataLoader = App.GetService<ModelDataLoader>();
                    if (modelDataLoader is not null)
                    {
                        if (modelDataLoader.LoadProjectorLensTransmittance("1565"))
                        {
                            CommonGlobal.ServiceIsUncompress = true;
                            CommonGlobal.ServiceUseTransmittance = true;
                        }
                        else
                        {
                            CommonGlobal.ServiceUseTransmittance = false;
                        }
                    }
                }

                // This is checked again because the load above may have just cleared the flag.
                if (CommonGlobal.ServiceUseTransmittance)
                {
                    ToolsMsg? m = CommunicationMsgManager.Default.GetMessage<ToolsMsg>();
                    if (m is not null)
                    {
                        List<ProjectorObject> taskList = new();
                        // Only ProjectorObject instances are collected, and their order fixes the
                        // order of the updates.
                        foreach (BaseObject obj in MasterDataManager.Default.AllObjectList(true))
                        {
                            if (obj is ProjectorObject)
                            {
                                taskList.Add((ProjectorObject)obj);
                            }
                        }

                        if (taskList.Count > 0)
                        {
                            // The action given to the progress dialog blocks on Task.WaitAll, so
                            // it returns only after the whole callback chain has finished.
                            Action completeTask = () =>
                            {
                                Task t = Task.Run(() =>
                                {
                                    bool isComplete = false;
                                    // Each finished update calls back with index + 1. With three
                                    // projectors the chain runs 0→1→2, and index 3 sets
                                    // isComplete. The lambda is stored in the static field so it
                                    // can pass itself to the next step.
                                    callback = new Action<int>(index =>
                                    {
                                        if (index < taskList.Count)
                                        {
                                            UpdateProLensTransmittance(taskList[index], callback, index);
                                        }
                                        else
                                        {
                                            isComplete = true;
                                        }
                                    });

                                    if (taskList.Count > 0)
                                    {
                                        UpdateProLensTransmittance(taskList[0], callback, 0);

                                        // The loop ends only when the chain reaches an index equal
                                        // to the list count, so every path of
                                        // UpdateProLensTransmittance must invoke the callback.
                                        while (!isComplete)
                                        {
                                            Thread.Sleep(10);
                                        }
                                    }
                                });
                                Task.WaitAll(t);
                            };

                            ProgressBarWindow.ShowDialog(null, completeTask, "", "", false, "", null);
                        }

                        // This is sent whether or not any projectors were found.
                        m.IsServiceUseTransmittanceWpf(true);
                    }
                }
            }
            else
            {
                ToolsMsg? m = CommunicationMsgManager.Default.GetMessage<ToolsMsg>();
                m?.IsServiceUseTransmittanceWpf(false);
            }
        }

        /// <summary>
        /// Updates one projector's lens transmittance, then advances the chain by invoking the
        /// callback with index + 1. On success this happens inside the ToolsMsg completion handler,
        /// and the update result is not used.
        /// </summary>
        private static void UpdateProLensTransmittance(ProjectorObject proObj, Action<int>? callback, int index)
        {
            var m = CommunicationMsgManager.Default.GetMessage<ToolsMsg>();
            if (m is not null)
            {
                ModelDataLoader? _modelDataLoader = App.GetService<ModelDataLoader>();
                try
                {
                    if (_modelDataLoader is null)
                    {
                        // Raising this routes a missing loader into the same error dialog and
                        // advance path as a failed lookup.
                        throw new InvalidOperationException(DebugInfo.FormatMessage("_modelDataLoader is null"));
                    }

                    // Transmittance is looked up by the projector's lens name and model name.
                    // Exceptions other than InvalidOperationException are not caught here.
                    var transmittance = _modelDataLoader.GetLensTransmittanceByName(proObj.ProjectorInfo.LensName, proObj.ProjectorInfo.ModelName);
                    m.UpdateProLensTransmittanceWpf(proObj.ObjId, transmittance, result =>
                    {
                        callback?.Invoke(index + 1);
                    });
                }
                catch (InvalidOperationException e)
                {
                    // After the error is shown, callback moves on to the next index, so the
                    // waiting loop in LoadProjectorLensTransmittance still sees the end if the
                    // user picks Continue.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // 想定内エラー
                        bool? resultErrorMessage = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null, ErrorCode.C_UnexpectedFatalerrorErrorCode,
                                                                                                        LanguageUtils.GetLanguageText("GL_Continue"), LanguageUtils.GetLanguageText("GL_End"));
                        // Only an explicit false, the End choice, shuts the application down; true
                        // or a null result continues.
                        if (resultErrorMessage is not null && resultErrorMessage.Value == false)
                        {
                            Application.Current.Shutdown();
                        }
                    }));
                    // Dispatcher.Invoke waits until the dialog closes, so logging and advancing
                    // happen only after the user answers.
                    LogUtils.Error(e);
                    callback?.Invoke(index + 1);
                }
            }
            else
            {
                // Without a ToolsMsg the projector is skipped, but the chain still moves to the
                // next index.
                callback?.Invoke(index + 1);
            }
        }
    }
}
