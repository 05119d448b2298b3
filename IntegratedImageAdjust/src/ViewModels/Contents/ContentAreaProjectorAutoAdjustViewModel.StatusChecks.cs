/*
 * Works out the auto-adjust screen's guidance state from the content's projector and camera
 * layouts, and keeps the related lists and mode buttons in line with it. checkStatus walks a fixed
 * ladder of gates: content established, projector slots filled, grid size allowed for the layout
 * type, cameras added, cameras assigned, projection areas chosen, detection run, then detection
 * reliability. The first gate that fails sets Status, StatusMsg, icon, colour and whether
 * detection may start, and the method ends by deriving AdjustStatus. GetAllpjId fills PJList,
 * which the resolution, model and black-level checks then read, so it has to run before them.
 * DetectionType and ExposureType turn displayed status text back into resource keys for the list
 * built by UpdatAutoAdjustDetection, while Layoutlimit and Set360ModeEnabled keep the camera-count
 * range and layout-type buttons matched to the projector grid.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using IIAController.Controller;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Projector;
using Wpf.Ui.Common;
using static LorviZa.ViewModels.Camera.CheckPointResult;
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json;
using LorviZa.ViewModels.Camera;
using Wpf.Ui.Appearance;

namespace LorviZa.ViewModels.Contents
{
    /// <summary>
    /// ContentAreaProjectorAutoAdjustViewModel.xaml.cs の ViewModel クラス
    /// カメラ連携・プロジェクター自動調整画面情報設定
    /// </summary>
    public partial class ContentAreaProjectorAutoAdjustViewModel : Common.BasePageViewModel, Wpf.Ui.Common.Interfaces.INavigationAware
    {
        /// <summary>
        /// 変換元のステータス変数値を日本語表示に変換
        /// </summary>
        /// <param name="ExposureStatus">変換前の変数</param>
        /// <returns>変換後の変数</returns>
        private string ExposureType(string ExposureStatus)
        {
            // Despite the summary, this maps displayed text back to its resource key. Any text
            // that is not the exact localized text of one of the two keys falls through and
            // returns "---". For example, the localized success text returns
            // "O_CA_CLIST_ExposureAdjust_Success", and an empty string returns "---".
            string result = "---";
            // ExposureStatus must be non-null because Equals is called on it. Matching is exact,
            // so a text from another language setting does not match.
            if (ExposureStatus.Equals("---"))
            {
                result = "---";
            }
            else if (ExposureStatus.Equals(LanguageUtils.GetLanguageText("O_CA_CLIST_ExposureAdjust_Failure")))
            {
                result = "O_CA_CLIST_ExposureAdjust_Failure";
            }
            else if (ExposureStatus.Equals(LanguageUtils.GetLanguageText("O_CA_CLIST_ExposureAdjust_Success")))
            {
                result = "O_CA_CLIST_ExposureAdjust_Success";
            }
            return result;
        }

        /// <summary>
        /// 変換元のステータス変数値を日本語表示に変換
        /// </summary>
        /// <param name="Detection">変換前の変数</param>
        /// <returns>変換後の変数</returns>
        private string DetectionType(string Detection)
        {
            // Same reverse lookup as ExposureType, over the four reliability keys. For example,
            // the localized Fair text gives "O_CA_CL_Reliability_Fair", and any unmatched text
            // gives "---".
            string result = "---";
            if (Detection.Equals("---"))
            {
                result = "---";
            }
            else if (Detection.Equals(LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Error")))
            {
                result = "O_CA_CL_Reliability_Error";
            }
            else if (Detection.Equals(LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Poor")))
            {
                result = "O_CA_CL_Reliability_Poor";
            }
            else if (Detection.Equals(LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Fair")))
            {
                result = "O_CA_CL_Reliability_Fair";
            }
            else if (Detection.Equals(LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Good")))
            {
                result = "O_CA_CL_Reliability_Good";
            }
            return result;
        }

        /// <summary>
        /// ClearCameraLayoutState
        /// </summary>
        private void ClearCameraLayoutState()
        {
            //調整ボタン右側のステータス
            foreach (var item in CameraSettingList)
            {
                // Whether or not the id resolves to a CameraObject, the row ends up with the same
                // reset values. "---" is the value checkStatus reads as "detection not yet run".
                if (MasterDataManager.Default.GetObject(item.CameraId) is CameraObject cameraOption)
                {
                    item.Detection = "---";
                    item.ExposureStatus = "---";
                    item.DetectionTextColor = new SolidColorBrush(System.Windows.Media.Colors.White);
                    item.ExposureTextColor = new SolidColorBrush(System.Windows.Media.Colors.White);
                }
                else
                {
                    item.Detection = "---";
                    item.ExposureStatus = "---";
                    item.DetectionTextColor = new SolidColorBrush(System.Windows.Media.Colors.White);
                    item.ExposureTextColor = new SolidColorBrush(System.Windows.Media.Colors.White);
                }
            }
            // Tab2の補正データ検出列表
            foreach (var item in AutoAdjustDetectionList)
            {
                // Resets the detection list rows the same way, so both lists show "---" in white
                // until new results are written.
                if (MasterDataManager.Default.GetObject(item.CameraID) is CameraObject cameraOption)
                {
                    item.Detection = "---";
                    item.ExposureStatus = "---";
                    item.DetectionTextColor = new SolidColorBrush(System.Windows.Media.Colors.White);
                    item.ExposureTextColor = new SolidColorBrush(System.Windows.Media.Colors.White);
                }
                else
                {
                    item.Detection = "---";
                    item.ExposureStatus = "---";
                    item.DetectionTextColor = new SolidColorBrush(System.Windows.Media.Colors.White);
                    item.ExposureTextColor = new SolidColorBrush(System.Windows.Media.Colors.White);
                }
            }

        }

        /// <summary>
        /// checkStatus
        /// </summary>
        private void checkStatus()
        {    
            // Gate 1: with no content established, nothing else is checked and detection stays
            // disabled.
            if (!_contentsEstablish)
            {
                StatusMsg = LanguageUtils.GetLanguageText("S_CA_S_ArrangeSelector");
                HintMsgIcon = SymbolRegular.Info20;
                IconColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00b7f1"));
                DetectionBtnEnable = false;
                return;
            }
            // プロジェクター設定ユニット未選択チェック
            bool noSelectedProj = false;
            // Gate 2: a projector layout counts as unassigned when its device list length differs
            // from PjLayoutNumS or its first slot is empty. The length test comes first, so the
            // index is only read when the count matches. For example, with PjLayoutNumS = 2 a list
            // ["A", ""] passes here and is caught later by the allPjSelected loop.
            foreach (var pjLayout in contents.PjLayoutInfo.PjLayoutList)
            {
                if (pjLayout.DevicseID.Count != contents.PjLayoutInfo.PjLayoutNumS ||
                    string.IsNullOrEmpty(pjLayout.DevicseID[0]))
                {
                    noSelectedProj = true;
                    break;
                }
            }
            if (noSelectedProj)
            {
                StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_AssignPJtoArea");
                HintMsgIcon = SymbolRegular.Info20;
                DetectionBtnEnable = false;
                IconColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00b7f1"));
                return;
            }
            
            //2by1ハーフドームでプロジェクタレイアウトが6を超えるとステータス勧告
            if (LayoutType == 2)
            {
                // For LayoutType 2 the grid product must not exceed 6. For example, 3×2 = 6 passes
                // and 3×3 = 9 stops here with the reconsider-type message.
                int HtotalNum = contents.PjLayoutInfo.PjLayoutNumH;
                int VtotalNum = contents.PjLayoutInfo.PjLayoutNumV;
                if ((HtotalNum * VtotalNum) > 6)
                {
                    StatusMsg = LanguageUtils.GetLanguageText("S_CA_S_ReconsiderType");
                    HintMsgIcon = SymbolRegular.Info20;
                    DetectionBtnEnable = false;
                    IconColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00b7f1"));
                    return;
                }
            }

            // 360度の場合はプロジェクタレイアウトが5未満でステータス勧告
            if (LayoutType == 1)
            {
                // For LayoutType 1 the grid product must be at least 5. For example, 2×2 = 4 stops
                // here and 5×1 = 5 passes.
                int HtotalNum = contents.PjLayoutInfo.PjLayoutNumH;
                int VtotalNum = contents.PjLayoutInfo.PjLayoutNumV;
                if ((HtotalNum * VtotalNum) < 5)
                {
                    StatusMsg = LanguageUtils.GetLanguageText("S_CA_S_ReconsiderType");
                    HintMsgIcon = SymbolRegular.Info20;
                    DetectionBtnEnable = false;
                    IconColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00b7f1"));
                    return;
                }
            }

            // カメラ追加ユニット未選択チェック
            //カメラを追加するな場合のチェックです。
            if (MasterDataManager.Default.CameraList.Count == 0 ||
                              CameraSettingList.ToList().FindIndex(o => string.IsNullOrEmpty(o.CameraId)) != -1
                             && MasterDataManager.Default.CameraList.FindIndex(o => !MasterDataManager.Default.CameraIsLinked(o.ObjId)) == -1)
            {
                // The condition reads as: no cameras registered, OR (some camera row is empty AND
                // every registered camera is already linked), because && binds tighter than ||.
                // For example, two registered cameras both linked plus one empty row gives Status
                // 1 (add a camera). If one of them is unlinked, Status 2 follows instead (assign
                // it).
                Status = 1;
                StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_AddCamera");
                HintMsgIcon = SymbolRegular.Info20;
                DetectionBtnEnable = false;
                IconColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00b7f1"));
            }
            else
            {
                // カメラ設定ユニット未選択チェック
                //カメラ設定ユニット未選択チェック
                int unselectCIndex = CameraSettingList.ToList().FindIndex(o => string.IsNullOrEmpty(o.CameraId));
                //ステータス「全てのカメラ制御してください」
                if (unselectCIndex >= 0)
                {
                    // Reached when at least one row has no camera but an unlinked camera exists to
                    // assign. Feature points and redirection are turned off, and this step assumes
                    // CamLayoutList has at least one entry.
                    Status = 2;
                    StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_AsignCamera");
                    contents.CamLayoutInfo.CamLayoutList[0].FeaturePointEnable = false;
                    if (CameraSettingList.Count > 0)
                    {
                        CameraSettingList[0].CanRedirect = false;
                    }
                    DetectionBtnEnable = false;
                    HintMsgIcon = SymbolRegular.Info20;
                    IconColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00b7f1"));
                }
                else
                {
                    // プロジェクター割当ユニット未選択チェック
                    //プロジェクター割当ユニット未選択チェック
                    unselectCIndex = CameraSettingList.ToList().FindIndex(o => !string.IsNullOrEmpty(o.CameraId) && string.IsNullOrEmpty(o.ProjectionArea));
                    // Status 3 fires either when a row with a camera lacks a projection area or
                    // when any projector layout has any empty device slot. This slot check is
                    // stricter than gate 2, which only looked at the first slot.
                    bool allPjSelected = true;
                    //プロジェクター割当ユニット未選択チェック
                    foreach (var pjLayout in contents.PjLayoutInfo.PjLayoutList)
                    {
                        if (pjLayout.DevicseID.FindIndex(o => string.IsNullOrEmpty(o)) != -1)
                        {
                            allPjSelected = false;
                            break;
                        }
                    }
                    // Rows here all have cameras, so unselectCIndex now points at a row missing
                    // its projection area.
                    if (unselectCIndex >= 0 || !allPjSelected)
                    {
                        Status = 3;
                        StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_SelProjAreas");
                        contents.CamLayoutInfo.CamLayoutList[0].FeaturePointEnable = false;
                        if (CameraSettingList.Count > 0)
                        {
                            CameraSettingList[0].CanRedirect = false;
                        }
                        DetectionBtnEnable = false;
                        HintMsgIcon = SymbolRegular.Info20;
                        IconColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00b7f1"));
                    }
                    // 補正データ検出未実施チェック
                    else if (CameraSettingList.ToList().FindIndex(o => !string.IsNullOrEmpty(o.CameraId)
                             && !string.IsNullOrEmpty(o.ProjectionArea) && o.Detection == "---") != -1)
                    {
                        // Reached when some fully assigned row still shows "---", meaning
                        // detection has not been run for it. Status is 8 in both cases and
                        // detection is enabled; isMixResolution only swaps in the mixed-resolution
                        // message.
                        if (isMixResolution)
                        {
                            Status = 8;
                            StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_DifferentRes");
                            contents.CamLayoutInfo.CamLayoutList[0].FeaturePointEnable = true;
                            if (CameraSettingList.Count > 0)
                            {
                                CameraSettingList[0].CanRedirect = true;
                            }
                            DetectionBtnEnable = true;
                            HintMsgIcon = SymbolRegular.Info20;
                            IconColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00b7f1"));
                        }
                        else
                        {
                            Status = 8;
                            StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_RunDetection");
                            contents.CamLayoutInfo.CamLayoutList[0].FeaturePointEnable = true;
                            if (CameraSettingList.Count > 0)
                            {
                                CameraSettingList[0].CanRedirect = true;
                            }
                            DetectionBtnEnable = true;
                            HintMsgIcon = SymbolRegular.Info20;
                            IconColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00b7f1"));
                        }
                    }
                    else
                    {
                        // 補正データ検出低レベルチェック
                        if (CameraSettingList.ToList().FindIndex(o => o.Detection == LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Poor")) != -1)
                        {
                            // Reliability is tested worst first: any Poor row wins over Fair, and
                            // Fair wins over Good. So one Poor camera among several Good ones
                            // gives Status 8. Detection values are compared as localized display
                            // text, not keys. If no row reads Poor, Fair or Good (for example, all
                            // Error), Status and the message keep whatever they held from the
                            // previous call.
                            if (isMixResolution)
                            {
                                Status = 8;
                                StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_DifferentRes");
                                DetectionBtnEnable = true;
                                HintMsgIcon = SymbolRegular.Info20;
                                IconColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00b7f1"));
                            }
                            else
                            {
                                // Both black-level cases set the same Poor message and Status 8.
                                if (isContainsBlackLevelSupported)
                                {
                                    Status = 8;
                                    StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_DetectUnder10");
                                    DetectionBtnEnable = true;
                                    HintMsgIcon = SymbolRegular.Info20;
                                    IconColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00b7f1"));
                                }
                                else
                                {
                                    Status = 8;
                                    StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_DetectUnder10");
                                    DetectionBtnEnable = true;
                                    HintMsgIcon = SymbolRegular.Info20;
                                    IconColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00b7f1"));
                                }
                                
                            }
                        }
                        // 補正データ検出中レベルチェック
                        else if (CameraSettingList.ToList().FindIndex(o => o.Detection == LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Fair")) != -1)
                        {
                            if (isMixResolution)
                            {
                                Status = 5;
                                StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_DifferentRes");
                                DetectionBtnEnable = true;
                                HintMsgIcon = SymbolRegular.Info20;
                                IconColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00b7f1"));
                            }
                            else
                            {
                                // Fair with no mixed resolution is the first state that shows the
                                // checkmark icon with Status 5. The message depends on whether a
                                // black-level-supported projector is present.
                                if (isContainsBlackLevelSupported)
                                {
                                    Status = 5;
                                    StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_DetectUnder50NotColor");
                                    HintMsgIcon = SymbolRegular.CheckmarkCircle20;
                                    DetectionBtnEnable = true;
                                    IconColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00cc7e"));
                                   
                                }
                                else
                                {
                                    Status = 5;
                                    StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_DetectUnder50All");
                                    HintMsgIcon = SymbolRegular.CheckmarkCircle20;
                                    DetectionBtnEnable = true;
                                    IconColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00cc7e"));

                                }
                            }
                        }
                        // 補正データ検出高レベルチェック
                        else if (CameraSettingList.ToList().FindIndex(o => o.Detection == LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Good")) != -1)
                        {
                            // The Good branch mirrors Fair: Status 5, checkmark, and a message
                            // chosen by the black-level flag.
                            if (isMixResolution)
                            {
                                Status = 5;
                                StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_DifferentRes");
                                DetectionBtnEnable = true;
                                HintMsgIcon = SymbolRegular.Info20;
                                IconColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00b7f1"));
                            }
                            else
                            {
                                if (isContainsBlackLevelSupported)
                                {
                                    Status = 5;
                                    StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_DetectOver50NotColor");
                                    DetectionBtnEnable = true;
                                    HintMsgIcon = SymbolRegular.CheckmarkCircle20;
                                    IconColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00cc7e")); ;
                                    
                                }
                                else
                                {
                                    Status = 5;
                                    StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_DetectOver50All");
                                    HintMsgIcon = SymbolRegular.CheckmarkCircle20;
                                    DetectionBtnEnable = true;
                                    IconColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00cc7e"));
                                   
                                }

                            }
                        }

                        // Once every row is assigned and detected, feature points and redirection
                        // are turned on whichever reliability branch ran.
                        contents.CamLayoutInfo.CamLayoutList[0].FeaturePointEnable = true;
                        if (CameraSettingList.Count > 0)
                        {
                            CameraSettingList[0].CanRedirect = true;
                        }
                    }
                }
            }
            //コンテンツ割当を解除するとステータスリセット
            bool allFeatureDone = false;
            // AdjustStatus is true only when Status is 5, every projector layout has a non-empty
            // first device, and every camera layout has IsDetectGridDone set. For example, Status
            // 5 with one layout whose grid detection is not done gives false.
            if(Status == 5)
            {
                allFeatureDone = true;
                foreach (var pjLayout in contents.PjLayoutInfo.PjLayoutList)
                {
                    if (pjLayout.DevicseID.Count <= 0 ||
                        string.IsNullOrEmpty(pjLayout.DevicseID[0]))
                    {
                        allFeatureDone = false;
                    }
                }
            }
            else
            {
                allFeatureDone = false;
            }
            // 自動調整未実施チェック
            if (contents.CamLayoutInfo.CamLayoutList.Any(item => !item.IsDetectGridDone))
            {
                allFeatureDone = false;
            }
            AdjustStatus = allFeatureDone;
        }

        /// <summary>
        /// GetAllpjId
        /// </summary>
        private void GetAllpjId()
        {
            // Clearing first means repeat calls rebuild the list instead of appending. Ids are
            // added row by row, then column, then stacked unit, and an id used twice is added
            // twice.
            PJList.Clear();
            int horizontal = contents.PjLayoutInfo.PjLayoutNumH;
            int vertical = contents.PjLayoutInfo.PjLayoutNumV;
            int perProjectorUnitCount = contents.PjLayoutInfo.PjLayoutNumS;

            for (int v = 0; v < vertical; v++)
            {
                for (int i = 0; i < horizontal; i++)
                {
                    for (int j = 0; j < perProjectorUnitCount; j++)
                    {
                        // Grid position text is "row-column", 1-based. For example, v = 0 and i =
                        // 2 give "1-3", which is matched against each layout name converted by
                        // GetPjLayoutNameHV.
                        var point= (v + 1).ToString() + "-" + (i + 1).ToString();
                        string deviceId = string.Empty;
                        // When no layout maps to the position, the null-conditional yields null
                        // and the slot is skipped. A matched layout must hold at least
                        // PjLayoutNumS device ids for index j.
                        deviceId = contents.PjLayoutInfo.PjLayoutList.FirstOrDefault(
                            item => IIACommonUtility.GetPjLayoutNameHV(item.ObjName, horizontal, vertical) == point)?.DevicseID[j];
                        if (!string.IsNullOrEmpty(deviceId))
                        {
                            PJList.Add(deviceId);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 解像度チェック
        /// </summary>
        /// <returns></returns>
        private bool CheckPjResolution()
        {
            // Returns true when any projector in PJList has a resolution that differs from the
            // first one. The first entry is compared with itself, which does not change the
            // result. An empty PJList returns false.
            bool result = false;
            if (PJList.Count > 0)
            {
                ProjectorObject pj1Opt = (ProjectorObject)MasterDataManager.Default.GetObject(PJList[0]);

                foreach (var pjSn in PJList)
                {
                    ProjectorObject pj2Opt = (ProjectorObject)MasterDataManager.Default.GetObject(pjSn);
                    if (!Utilities.Utilities.CompareResolution(pj1Opt.ObjId, pj2Opt.ObjId))
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// 機種のチェック
        /// </summary>
        /// <returns></returns>
        private bool CheckPjModelTypes()
        {
            // Returns true as soon as any projector differs from the first in MajorId, MinorId or
            // ExtId, so a single mismatch is enough. It depends on PJList having been filled by
            // GetAllpjId.
            bool result = false;
            if (PJList.Count > 0)
            {
                ProjectorObject pj1Opt = (ProjectorObject)MasterDataManager.Default.GetObject(PJList[0]);

                foreach (var pjSn in PJList)
                {
                    ProjectorObject pj2Opt = (ProjectorObject)MasterDataManager.Default.GetObject(pjSn);
                    if (pj1Opt.ProjectorInfo.MajorId != pj2Opt.ProjectorInfo.MajorId ||
                        pj1Opt.ProjectorInfo.MinorId != pj2Opt.ProjectorInfo.MinorId ||
                        pj1Opt.ProjectorInfo.ExtId != pj2Opt.ProjectorInfo.ExtId)
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// 黒レベルのチェック
        /// </summary>
        /// <returns></returns>
        private bool CheckPjNoSupportBlackLevel()
        {
            // Returns true when any listed projector has BlkLevelGeoLinked equal to 2, and stops
            // at the first one found. An empty list gives false.
            bool result = false;
            if (PJList.Count > 0)
            {
                foreach (var pjSn in PJList)
                {
                    ProjectorObject pj2Opt = (ProjectorObject)MasterDataManager.Default.GetObject(pjSn);

                    if (pj2Opt.ProjectorInfo.BlkLevelGeoLinked == 2)
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// CheckDetectGridDone
        /// </summary>
        private void CheckDetectGridDone()
        {
            // Can only clear AdjustStatus, never set it. A single camera layout without grid
            // detection done is enough to clear it.
            if (contents.CamLayoutInfo.CamLayoutList.Any(item => !item.IsDetectGridDone))
            {
                AdjustStatus = false;
            }
        }

        /// <summary>
        /// GetDetectGridResult
        /// </summary>
        /// <param name="camLayoutIndex"></param>
        /// <returns></returns>
        private double GetDetectGridResult(int camLayoutIndex)
        {
            double result = 0;
            // The starting value 999 sits above the 100 cut-off, so "no matching entries" and "no
            // file" both end up returning 0.
            double effectivePointRatio = 999; //Min value 初始赋值取大点值
            //读Jason文件
            string jasonPath = ProjectManager.GetInstance().GetWorkspace() + "\\" + this.contents.ObjId + "\\" + "checkpoint.json";
            CheckPointResult checkPointResult = null;
            if (File.Exists(jasonPath))
            {
                checkPointResult = JsonConvert.DeserializeObject<CheckPointResult>(File.ReadAllText(jasonPath));
            }
            if (checkPointResult != null)
            {
                //获取effective_point_ratio最小值
                List<ResultNode> findAllResult = FilterByFileName(checkPointResult.result, (camLayoutIndex + 1).ToString());
                foreach (var item in findAllResult)
                {
                    if (effectivePointRatio > item.effective_point_ratio)
                    {
                        effectivePointRatio = item.effective_point_ratio;
                    }
                }
            }
            // Only values up to 100 are returned. For example, matches of 87.5 and 62.0 return
            // 62.0, a lone 120 returns 0, and exactly 100 returns 100.
            if (effectivePointRatio <= 100)
            {
                result = effectivePointRatio;
            }
            return result;
        }

        /// <summary>
        /// RefreshCamTpPjLayoutBinding
        /// </summary>
        private void RefreshCamTpPjLayoutBinding()
        {
            // Uses the same index in both lists, so CameraSettingList needs at least as many rows
            // as CamLayoutList has entries.
            for (int i = 0; i < this.contents.CamLayoutInfo.CamLayoutList.Count; i++)
            {
                CameraSettingList[i].ProjectionArea = getPjLayoutInCamLayout(contents.CamLayoutInfo.CamLayoutList[i]);
            }
        }

        /// <summary>
        /// StartAutoAdjustFromAZS
        /// </summary>
        private void StartAutoAdjustFromAZS()
        {
            // IsFromAZS is set before the command runs, so the value is already in place during
            // execution. The command only runs when it exists and reports that it can execute.
            contents.IsFromAZS = 2;
            if (StartAutoAdjustCommand != null && StartAutoAdjustCommand.CanExecute(null))
            {
                StartAutoAdjustCommand.Execute(null);
            }
        }

        /// <summary>
        /// Set360ModeEnabled
        /// </summary>
        /// <param name="obj"></param>
        private void Set360ModeEnabled(object obj)
        {
            // The message must be an object array of exactly four items; anything else is ignored.
            // Item 0 must be a string array of ids and item 3 a float array; items 1 and 2 are not
            // read here.
            object[] message = (object[])obj;
            if (message.Length == 4)
            {
                string[] Id = (string[])message[0];
                if (Id.Length != 0)
                {
                    for (int i = 0; i < Id.Length; i++)
                    {
                        if (Id[i] == ObjectId)
                        {
                            float[] limit = (float[])message[3];
                            // Only the first limit value is checked. Exactly 360 enables the 360
                            // button and switches layout type 0 to 1. Any other value enables
                            // normal mode and switches 1 back to 0, and LayoutType 2 is left
                            // unchanged either way.
                            if (limit[0] != 360)
                            {
                                NormalModeEnabled = true;
                                R360ModeEnabled = false;
                                if (LayoutType == 1)
                                {
                                    UpdateLayoutType.Invoke(0);
                                    contents.LayoutType = 0;
                                }
                                
                            }
                            else
                            {
                                NormalModeEnabled = false;
                                R360ModeEnabled = true;
                                if (LayoutType == 0)
                                {
                                    UpdateLayoutType.Invoke(1);
                                    contents.LayoutType = 1;
                                }
                                    
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// UpdatAutoAdjustDetection
        /// </summary>
        private void UpdatAutoAdjustDetection()
        {
            // When the selected item's CameraID is "1", every row that has a camera is copied.
            // Otherwise only the single row whose CameraId equals the selection is copied.
            if (ComDeviceSelectItem.CameraID.Equals("1"))
            {
                AutoAdjustDetectionList.Clear();
                foreach (var item in CameraSettingList)
                {
                    if (!string.IsNullOrEmpty(item.CameraId))
                    {
                        AutoAdjustDetectionItem info = new AutoAdjustDetectionItem();
                        // The copied Detection and ExposureStatus are resource keys produced by
                        // DetectionType and ExposureType, not the display text held in
                        // CameraSettingList. Colours and Index are carried over as they are.
                        info.Detection = DetectionType(item.Detection).ToString();
                        info.CameraID = item.CameraId;
                        info.ExposureStatus = ExposureType(item.ExposureStatus).ToString();
                        var camera = (CameraObject)MasterDataManager.Default.GetObject(item.CameraId);
                        info.CameraName = camera.ObjName;
                        info.DetectionTextColor = item.DetectionTextColor;
                        info.ExposureTextColor = item.ExposureTextColor;
                        info.Index = item.Index;
                        AutoAdjustDetectionList.Add(info);
                    }
                }
            }
            else
            {
                AutoAdjustDetectionList.Clear();
                foreach (var item in CameraSettingList)
                {
                    // The break stops at the first matching row, so at most one item is added in
                    // this branch.
                    if (ComDeviceSelectItem.CameraID.Equals(item.CameraId))
                    {
                        AutoAdjustDetectionItem info = new AutoAdjustDetectionItem();
                        info.Detection = DetectionType(item.Detection).ToString();
                        info.CameraID = item.CameraId;
                        info.ExposureStatus = ExposureType(item.ExposureStatus).ToString();
                        var camera = (CameraObject)MasterDataManager.Default.GetObject(item.CameraId);
                        info.CameraName = camera.ObjName;
                        info.DetectionTextColor = item.DetectionTextColor;
                        info.ExposureTextColor = item.ExposureTextColor;
                        info.Index = item.Index;
                        AutoAdjustDetectionList.Add(info);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// ALLStopCameraLive
        /// </summary>
        private void ALLStopCameraLive()
        {
            ContentsOutlineObject contentsOutlineObject = this.contents;
            // Stops live view for every camera layout that has a CameraID, using the controller
            // registered under that id. Layouts without a camera are skipped.
            for (int i = 0; i < contentsOutlineObject.CamLayoutInfo.CamLayoutList.Count; i++)
            {
                //ライブを止める
                if (!string.IsNullOrEmpty(contentsOutlineObject.CamLayoutInfo.CamLayoutList[i].CameraID))
                {
                    ((CameraController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController,
                      contentsOutlineObject.CamLayoutInfo.CamLayoutList[i].CameraID)).StopCameraLive();
                }
            }
        }

        /// <summary>
        /// Layoutlimit
        /// </summary>
        private void Layoutlimit()
        {
            // nVer takes the horizontal count and nHor the vertical count, and every dictionary
            // lookup below uses the key (nVer, nHor) in that order.
            int nVer = this.contents.PjLayoutInfo.PjLayoutNumH;
            int nHor = this.contents.PjLayoutInfo.PjLayoutNumV;

            //プロジェクタレイアウト（横5以上かつ縦5以上）
            if (nVer >= 5 && nHor >= 5)
            {
                // Grids of at least 5 in both directions get a fixed range of 1 to 6 camera units
                // and are forced into horizontal normal layout, with the orientation, 360 and
                // 1-by-1 buttons all off. The final CameraUnits range check is not applied in this
                // branch.
                CameraUnitsMin = 1;
                CameraUnitsMax = 6;
                IsHorizontalMode = true;
                HorModeEnabled = false;
                VerModeEnabled = false;
                LayoutType = 0;
                this.contents.LayoutType = 0;
                R360ModeEnabled = false;
                OneByoneEnabled = false;
                NormalModeEnabled = true;
            }
            else
            {
                //通常ボタン制限処理
                if (LayoutType == 0)
                {
                    // blnInit is true for the duration of the property assignments that follow and
                    // is reset to false right after them.
                    blnInit = true;
                    //N×M　プロジェクタレイアウト（横5×縦5）以下のチェック 
                    if (LayoutTypeDictionary.CameraLimitsNormal.ContainsKey((nVer, nHor)))
                    {
                        // Each entry is (min, max, orientation). With two entries, entry 0 applies
                        // in horizontal mode and entry 1 otherwise, and both orientation buttons
                        // stay enabled. With a single entry, the orientation is fixed by its
                        // Item3.
                        List<(int, int, string)> list = LayoutTypeDictionary.CameraLimitsNormal[(nVer, nHor)];
                        //vecType2つあるにのみ
                        if (list.Count > 1)
                        {
                            if (IsHorizontalMode.Equals(true))
                            {
                                CameraUnitsMin = list[0].Item1;
                                CameraUnitsMax = list[0].Item2;
                            }
                            else
                            {
                                CameraUnitsMin = list[1].Item1;
                                CameraUnitsMax = list[1].Item2;
                            }
                            HorModeEnabled = true;
                            VerModeEnabled = true;
                        }
                        //vecTypeにのみ
                        else
                        {
                            CameraUnitsMin = list[0].Item1;
                            CameraUnitsMax = list[0].Item2;
                            if (list[0].Item3.Equals("Horizontal"))
                            {
                                IsHorizontalMode = HorModeEnabled = true;
                                VerModeEnabled = false;
                            }
                            else
                            {
                                IsHorizontalMode = HorModeEnabled = false;
                                VerModeEnabled = true;
                            }
                        }
                    }
                    blnInit = false;
                }

                //360度ボタン制限処理
                if (LayoutTypeDictionary.CameraLimits360deg.ContainsKey((nVer, nHor)))
                {
                    R360ModeEnabled = true;
                    blnInit = true;
                    // Orientation for 360 mode is taken from the first CameraLimitsNormal entry
                    // for the same key. Any grid listed for 360 therefore also needs an entry in
                    // CameraLimitsNormal. The result is copied into contents.IsHorizontalMode.
                    if (LayoutTypeDictionary.CameraLimitsNormal[(nVer, nHor)][0].Item3.Equals("Horizontal"))
                    {
                        IsHorizontalMode = HorModeEnabled = true;
                        VerModeEnabled = false;
                    }
                    else
                    {
                        IsHorizontalMode = HorModeEnabled = false;
                        VerModeEnabled = true;
                    }
                    contents.IsHorizontalMode = IsHorizontalMode;
                    blnInit = false;
                }
                else
                {
                    // When the grid no longer allows 360 but that layout type is active,
                    // RefreshNormal is called to fall back.
                    R360ModeEnabled = false;
                    if (LayoutType == 1)
                    {
                        RefreshNormal();
                    }
                }

                //1byボタン制限処理
                if (LayoutTypeDictionary.CameraLimits1by1.ContainsKey((nVer, nHor)))
                {
                    // A grid that allows 1-by-1 turns off both orientation buttons. If the grid
                    // does not allow it while LayoutType 2 is active, the code falls back through
                    // RefreshNormal.
                    OneByoneEnabled = true;

                    HorModeEnabled = false;
                    VerModeEnabled = false;
                }
                else
                {
                    OneByoneEnabled = false;
                    if (LayoutType == 2)
                    {
                        RefreshNormal();
                    }
                }

                // Any camera count outside the current range resets to the minimum. For example, a
                // range of 2 to 4 with CameraUnits at 6 gives 2.
                if (CameraUnitsMin > CameraUnits || CameraUnits > CameraUnitsMax)
                {
                    CameraUnits = CameraUnitsMin;
                }
            }

        }
    }
}
