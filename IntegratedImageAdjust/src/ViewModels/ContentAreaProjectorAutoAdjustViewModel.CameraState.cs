/*
 * Keeps this content area's camera units in step with its projector grid, and turns camera
 * detection results into the page's status text and button states. The camera layout list in
 * contents and the bound CameraSettingList are shared state that are resized together, one row per
 * layout, with each row's Index being its layout's position. RefreshCameraUnits derives the unit
 * count, changeCameraLayout or setCameraLayoutList rebuild the rows, and getPjLayoutInCamLayout
 * fills each row's projection-area label. updateMsg rates each camera from the checkpoint file and
 * then runs the status cascade, which reads those ratings back. SendPjLocationInfo publishes the
 * computed projector rectangles over the messenger.
 */
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using GarvoLio.Data;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Camera;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Messager;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;
using Wpf.Ui.Common;
using Wpf.Ui.Common.Interfaces;

namespace LorviZa.ViewModels
{
    public partial class ContentAreaProjectorAutoAdjustViewModel : BasePageViewModel, INavigationAware
    {
        /// <summary>
        /// Appends a layout with no camera assigned, parented to the content object; the caller is
        /// responsible for adding the matching CameraSettingList row.
        /// </summary>
        void addCameraLayout()
        {
            var cl = new CamLayout();
            cl.CameraID = string.Empty;
            cl.ParentId = contents.ObjId;
            contents.CamLayoutInfo.CamLayoutList.Add(cl);
        }

        /// <summary>
        /// Clears grid-detection and re-detection flags on every camera layout; the only difference
        /// between the branches is that feature points stay enabled on the first layout and are
        /// disabled on all others.
        /// </summary>
        public void initCameraState()
        {
            for (int i = 0; i < contents.CamLayoutInfo.CamLayoutList.Count; i++)
            {
                if (i == 0)
                {
                    contents.CamLayoutInfo.CamLayoutList[0].FeaturePointEnable = true;
                    contents.CamLayoutInfo.CamLayoutList[0].IsDetectGridDone = false;
                    contents.CamLayoutInfo.CamLayoutList[0].IsReDetectGridForGeo = false;
                    contents.CamLayoutInfo.CamLayoutList[0].IsReDetectGridForMask = false;
                }
                else
                {
                    contents.CamLayoutInfo.CamLayoutList[i].FeaturePointEnable = false;
                    contents.CamLayoutInfo.CamLayoutList[i].IsDetectGridDone = false;
                    contents.CamLayoutInfo.CamLayoutList[i].IsReDetectGridForGeo = false;
                    contents.CamLayoutInfo.CamLayoutList[i].IsReDetectGridForMask = false;
                }
            }
        }

        /// <summary>
        /// Drops the last camera layout, so the list must not be empty here. If that layout had a
        /// camera, an unlink message is sent first, with LinkTo false, so the camera is no longer
        /// linked to this content area.
        /// </summary>
        void removeCameraLayout()
        {
            // The last layout is read before RemoveAt, because removal would lose the camera id
            // needed for the unlink message.
            string strCameraId = contents.CamLayoutInfo.CamLayoutList[contents.CamLayoutInfo.CamLayoutList.Count - 1].CameraID;
            if (!string.IsNullOrEmpty(strCameraId))
            {
                //Cancel the link with the camera by the delete one PJ.
                var msg = new CameraLinkToContenArea()
                {
                    ContentAreaId = ObjectId,
                    LinkTo = false,
                    CameraId = strCameraId
                };

                WeakReferenceMessenger.Default.Send(msg);
            }

            contents.CamLayoutInfo.CamLayoutList.RemoveAt(contents.CamLayoutInfo.CamLayoutList.Count - 1);
        }

        /// <summary>
        /// Rebuilds every row from the first CameraUnits layouts, so the layout list must already
        /// hold at least that many entries or the indexer throws. Each row starts with Detection
        /// "---" in white, which is the "not detected yet" state that checkStatus looks for.
        /// </summary>
        void setCameraLayoutList()
        {
            CameraSettingList.Clear();

            for (int i = 0; i < CameraUnits; i++)
            {
                CamLayout? cl = contents.CamLayoutInfo.CamLayoutList[i];
                CameraLayoutSetting cameraLayout = new CameraLayoutSetting();
                cameraLayout.CameraId = cl.CameraID;
                cameraLayout.ProjectionArea = getPjLayoutInCamLayout(cl);
                cameraLayout.Detection = "---";
                cameraLayout.DetectionTextColor = new SolidColorBrush(Colors.White);

                cameraLayout.Index = i;

                CameraSettingList.Add(cameraLayout);
            }
        }

        /// <summary>
        /// One camera unit per projector area, e.g. a 3 by 2 projector grid gives 6 units.
        /// </summary>
        void RefreshCameraUnits()
        {
            CameraUnits = this.contents.PjLayoutInfo.PjLayoutNumH * this.contents.PjLayoutInfo.PjLayoutNumV;
        }

        /// <summary>
        /// Counts below 1 or above CameraUnitsMax are ignored and leave everything unchanged.
        /// </summary>
        void changeCameraLayout()
        {
            if (this.CameraUnits < 1)
            {
                return;
            }

            if (this.CameraUnits > CameraUnitsMax)
            {
                return;
            }

            bool noneAction = false;

            // Growth is decided by the row count, but the loop runs on the layout count. Each pass
            // appends one layout and one row built from it, e.g. going from 2 to 4 units adds rows
            // with Index 2 and 3.
            if (this.CameraUnits > CameraSettingList.Count)
            {
                while (CameraUnits > this.contents.CamLayoutInfo.CamLayoutList.Count)
                {
                    if (CameraUnits > this.contents.CamLayoutInfo.CamLayoutList.Count)
                    {
                        this.addCameraLayout();
                        CamLayout? cl = contents.CamLayoutInfo.CamLayoutList[contents.CamLayoutInfo.CamLayoutList.Count - 1];
                        CameraLayoutSetting cameraLayout = new CameraLayoutSetting();
                        cameraLayout.CameraId = cl.CameraID;
                        cameraLayout.ProjectionArea = getPjLayoutInCamLayout(cl);
                        cameraLayout.Detection = "---";
                        cameraLayout.DetectionTextColor = new SolidColorBrush(Colors.White);

                        cameraLayout.Index = contents.CamLayoutInfo.CamLayoutList.Count - 1;
                        CameraSettingList.Add(cameraLayout);
                    }
                }
            }
            else if ((this.CameraUnits < CameraSettingList.Count) && this.CameraUnits >= CameraUnitsMin)
            {
                // Shrinking only happens when the new count is at least CameraUnitsMin. Each pass
                // removes the last row at the index given by the layout count before
                // removeCameraLayout shortens the layout list, so row and layout go together.
                while (this.CameraUnits < this.contents.CamLayoutInfo.CamLayoutList.Count)
                {
                    CameraSettingList.RemoveAt(contents.CamLayoutInfo.CamLayoutList.Count - 1);
                    this.removeCameraLayout();
                }
            }

            // Runs after any resize so that listeners receive the projector rectangles together
            // with the new CameraUnits value.
            this.SendPjLocationInfo();

            if (!noneAction)
            {
                this.DataGridSelectIndex(true);
            }         
        }

        /// <summary>
        /// One-by-one mode (LayoutType 2) is offered only for grids of at most 6 areas, where it
        /// sets CameraUnits to the area count. For larger grids it falls back to type 0, both here
        /// and in contents.
        /// </summary>
        void RefreshModeEnable()
        {
            int LeftRightAreaIndex = contents.PjLayoutInfo.PjLayoutNumH;
            int TopBottomAreaIndex = contents.PjLayoutInfo.PjLayoutNumV;
            if (LeftRightAreaIndex * TopBottomAreaIndex <= 6)
            {
                OneByoneEnabled = true;
                if (LayoutType == 2)
                {
                    // blnInit is false while CameraUnits changes, so any code that checks this
                    // flag sees it cleared during the assignment.
                    blnInit = false;
                    CameraUnits = LeftRightAreaIndex * TopBottomAreaIndex;
                    blnInit = true;
                }
            }
            else
            {
                OneByoneEnabled = false;
                if (LayoutType == 2)
                {
                    UpdateLayoutType(0);
                    contents.LayoutType = 0;
                }
            }

            // The else branch is reached only when IsFlatOrCircle is false and the angle is
            // exactly 360. Only that case enables 360 mode (type 1), switching into it from type
            // 0; every other case forces type 1 back to 0.
            if (contents.Sim_Transform_IsFlatOrCircle || (!contents.Sim_Transform_IsFlatOrCircle && contents.Sim_Transform_CircleAngle != 360))
            {
                NormalModeEnabled = true;
                R360ModeEnabled = false;
                // This runs after the grid-size check above, so a large grid can move from type 2
                // to 0 and then on to 1 in the same call.
                if (LayoutType == 1)
                {
                    UpdateLayoutType(0);
                    contents.LayoutType = 0;
                }
            }
            else
            {
                NormalModeEnabled = false;
                R360ModeEnabled = true;
                if (LayoutType == 0)
                {
                    UpdateLayoutType(1);
                    contents.LayoutType = 1;
                }
            }
        }

        /// <summary>
        /// One-by-one mode copies the projector grid shape; the other modes place all units in one
        /// row or one column. For example, 3 units in horizontal mode give 3 by 1, and in vertical
        /// mode 1 by 3.
        /// </summary>
        void RefreshCamLayoutHV()
        {
            if (LayoutType == 2)
            {
                contents.CamLayoutInfo.CamLayoutNumH = contents.PjLayoutInfo.PjLayoutNumH;
                contents.CamLayoutInfo.CamLayoutNumV = contents.PjLayoutInfo.PjLayoutNumV;
            }
            else
            {
                if (IsHorizontalMode)
                {
                    contents.CamLayoutInfo.CamLayoutNumH = CameraUnits;
                    contents.CamLayoutInfo.CamLayoutNumV = 1;
                }
                else
                {
                    contents.CamLayoutInfo.CamLayoutNumH = 1;
                    contents.CamLayoutInfo.CamLayoutNumV = CameraUnits;
                }
            }
        }

        /// <summary>
        /// Builds the comma-separated label of the projector areas a camera layout covers. An empty
        /// result means no area is assigned, and checkStatus reads that as a unit still needing
        /// areas.
        /// </summary>
        string getPjLayoutInCamLayout(CamLayout cl)
        {
            string strResult = string.Empty;
            List<string> pjIDList;
            // One-by-one mode reads UiPjObjIdList, and the other modes read PjObjIdList.
            if (LayoutType == 2)
            {
                pjIDList = cl.UiPjObjIdList;
            }
            else
            {
                pjIDList = cl.PjObjIdList;
            }

            foreach (string id in pjIDList)
            {
                string pjId = id;
                // An id with "_copy" is reduced to its base id and skipped if that base id is
                // already in PjObjIdList, so a copy never adds a second label for the same area.
                // The lookup is against PjObjIdList even in one-by-one mode.
                if (pjId.Contains("_copy"))
                {
                    pjId = id.Replace("_copy", "");
                    if (cl.PjObjIdList.Contains(pjId))
                    {
                        continue;
                    }
                }
                PjLayout? pjObj = this.contents.PjLayoutInfo.PjLayoutList.Find(o => o.ObjId == pjId);

                // Ids with no matching projector area are skipped silently.
                if (pjObj != null)
                {
                    if (string.IsNullOrEmpty(strResult))
                    {
                        if (LayoutType == 0 || LayoutType == 1)
                        {
                            // Types 0 and 1 take one part of the GetNameHV name: the part after
                            // '-' in horizontal mode, the part before it in vertical mode. Later
                            // parts go through AddIfNotExists, so several areas in the same column
                            // or row appear once.
                            strResult = SplitData(Utilities.Utilities.GetNameHV(pjObj.ObjName, contents.PjLayoutInfo.PjLayoutNumH, contents.PjLayoutInfo.PjLayoutNumV), IsHorizontalMode);
                        }
                        else
                        {
                            // One-by-one mode parses ObjName as an integer, so "03" becomes "3".
                            // ObjName must be numeric or int.Parse throws, and these values are
                            // appended without removing duplicates.
                            strResult = (int.Parse(pjObj.ObjName)).ToString();
                        }
                    }
                    else
                    {
                        if (LayoutType == 0 || LayoutType == 1)
                        {
                            string newValue = SplitData(Utilities.Utilities.GetNameHV(pjObj.ObjName, contents.PjLayoutInfo.PjLayoutNumH, contents.PjLayoutInfo.PjLayoutNumV), IsHorizontalMode);
                            strResult = AddIfNotExists(strResult, newValue);
                        }
                        else
                        {
                            strResult += $",{(Int32.Parse(pjObj.ObjName))}";
                        }
                    }
                }
            }

            return strResult;
        }

        /// <summary>
        /// Appends newValue unless it already equals an existing comma-separated item exactly. For
        /// example, "1,2" plus "2" stays "1,2", while "1,2" plus "3" gives "1,2,3".
        /// </summary>
        string AddIfNotExists(string strResult, string newValue)
        {
            string[] items = strResult.Split(',');

            foreach (string item in items)
            {
                if (item == newValue)
                {
                    return strResult;
                }
            }

            return strResult + "," + newValue;
        }

        /// <summary>
        /// Splits on '-' and returns the second part when isBefore is true, the first part
        /// otherwise. With isBefore true, input without '-' has no second part and indexing it
        /// throws.
        /// </summary>
        static string SplitData(string data, bool isBefore)
        {
            string[] parts = data.Split('-');
            if (isBefore)
            {
                return parts[1];
            }
            else
            {
                return parts[0];
            }

        }

        /// <summary>
        /// Reliability must be computed first because checkStatus compares the Detection text it
        /// writes.
        /// </summary>
        void updateMsg()
        {
            this.updateCameraReliability();
            this.checkStatus();
        }

        /// <summary>
        /// Returns the lowest effective_point_ratio among checkpoint nodes filtered by this
        /// layout's 1-based number. The file is read from the content object's folder in the
        /// workspace.
        /// </summary>
        double GetDetectGridResult(int camLayoutIndex)
        {
            double dResult = 0;
            // 999 is a starting value above any valid ratio. If the file is missing, no node
            // matches, or the minimum stays above 100, the result is 0. For example, ratios 42 and
            // 17 give 17.
            double position = 999;
            string sPath = ProjectManager.GetInstance().GetWorkspace() + @"\" + contents.ObjId + @"\checkpoint.json";
            CheckPointResult? json = null;
            if (File.Exists(sPath))
            {
                json = Newtonsoft.Json.JsonConvert.DeserializeObject<CheckPointResult>(File.ReadAllText(sPath));
            }

            if (json != null)
            {
                List<CheckPointResult.ResultNode>? nodes = json.result;
                var node_2 = FilterByFileName(nodes, (camLayoutIndex + 1).ToString());
                foreach (var node in node_2)
                {
                    if (position > node.effective_point_ratio)
                    {
                        position = node.effective_point_ratio;
                    }
                }
            }

            if (position <= 100)
            {
                dResult = position;
            }

            return dResult;
        }

        /// <summary>
        /// Rates each row whose CameraId resolves to a CameraObject; rows without a camera object
        /// show "---".
        /// </summary>
        void updateCameraReliability()
        {
            foreach (var settingItem in CameraSettingList)
            {
                if (MasterDataManager.Default.GetObject(settingItem.CameraId) is CameraObject)
                {
                    var camLayout = contents.CamLayoutInfo.CamLayoutList.FirstOrDefault(o => o.CameraID == settingItem.CameraId);
                    double dValue = 0.0;
                    try
                    {
                        // A camera that no layout holds raises an exception that is caught and
                        // logged below, so that row keeps its previous text and colour.
                        if (camLayout == null)
                        {
                            throw new InvalidOperationException("ContentAreaProjectorAutoAdjustViewModel.cs updateCameraReliability camLayout is null");
                        }

                        // Layouts without a finished grid detection keep dValue at 0 and fall into
                        // the "---" branch.
                        if (camLayout.IsDetectGridDone)
                        {
                            dValue = this.GetDetectGridResult(contents.CamLayoutInfo.CamLayoutList.IndexOf(camLayout));
                        }

                        // Bands: not detected shows "---", below 10 shows Poor, 10 up to but not
                        // including 50 shows Fair, and 50 or more shows Good. A finished detection
                        // whose result is 0 shows Poor, and 35 shows Fair.
                        if (!camLayout.IsDetectGridDone && (dValue == 0.0))
                        {
                            settingItem.Detection = "---";
                            settingItem.DetectionTextColor = new SolidColorBrush(Colors.White);
                        }
                        else if (dValue < 10.0)
                        {
                            settingItem.Detection = LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Poor");//"Poor";
                            settingItem.DetectionTextColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFF64032"));
                        }
                        else if ((dValue >= 10.0) && (dValue < 50.0))
                        {
                            settingItem.Detection = LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Fair");//"Fair";
                            settingItem.DetectionTextColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFEB8E03"));
                        }
                        else if (dValue >= 50.0)
                        {
                            settingItem.Detection = LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Good");//"Good";
                            settingItem.DetectionTextColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00D583"));
                        }
                    }
                    catch (InvalidOperationException e)
                    {
                        LogUtils.Error(e);
                    }
                }
                else
                {
                    settingItem.Detection = "---";
                    settingItem.DetectionTextColor = new SolidColorBrush(Colors.White);
                }
            }
        }

        /// <summary>
        /// Runs the checks in a fixed order, and the first one that fails sets the message, hand
        /// icon, blue colour and a disabled Detection button. Several of them return at once and
        /// leave Status untouched.
        /// </summary>
        void checkStatus()
        {
            if (!_contentsEstablish)
            {
                //No contents.
                this.StatusMsg = LanguageUtils.GetLanguageText("S_CA_S_ArrangeSelector");//"Select the layout of this content area by using selector on the left.";
                this.HintMsgIcon = SymbolRegular.Hand24;
                this.IconColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00b7f1"));
                this.DetectionBtnEnable = false;
                return;
            }

            // Set to true when some projector area does not have exactly PjLayoutNumS device ids
            // or its first id is empty, meaning a projector is still missing.
            bool bPjDeviceDone = false;

            foreach (PjLayout? pjLayoutObject in this.contents.PjLayoutInfo.PjLayoutList)
            {
                if ((pjLayoutObject.DevicseID.Count != this.contents.PjLayoutInfo.PjLayoutNumS) || string.IsNullOrEmpty(pjLayoutObject.DevicseID[0]))
                {
                    bPjDeviceDone = true;
                    break;
                }
            }

            if (bPjDeviceDone)
            {
                //No resource save to pj layouts.
                this.StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_AssignPJtoArea");//"Assign a projector to every area when user restore pj.";
                this.HintMsgIcon = SymbolRegular.Hand24;
                this.DetectionBtnEnable = false;
                this.IconColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00b7f1"));
                return;
            }

            // One-by-one layouts need at most 6 areas, and 360 layouts need at least 5; otherwise
            // the user is asked to reconsider the layout type.
            if (LayoutType == 2)
            {
                int LeftRightAreaIndex = contents.PjLayoutInfo.PjLayoutNumH;
                int TopBottomAreaIndex = contents.PjLayoutInfo.PjLayoutNumV;
                if (LeftRightAreaIndex * TopBottomAreaIndex > 6)
                {
                    this.StatusMsg = LanguageUtils.GetLanguageText("S_CA_S_ReconsiderType");//"Reconsider the layout setting according to the content area size or quantity.";
                    this.HintMsgIcon = SymbolRegular.Hand24;
                    this.DetectionBtnEnable = false;
                    this.IconColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00b7f1"));
                    return;
                }
            }

            if (LayoutType == 1)
            {
                int LeftRightAreaIndex = contents.PjLayoutInfo.PjLayoutNumH;
                int TopBottomAreaIndex = contents.PjLayoutInfo.PjLayoutNumV;
                if (LeftRightAreaIndex * TopBottomAreaIndex < 5)
                {
                    this.StatusMsg = LanguageUtils.GetLanguageText("S_CA_S_ReconsiderType");//"Reconsider the layout setting according to the content area size or quantity.";
                    this.HintMsgIcon = SymbolRegular.Hand24;
                    this.DetectionBtnEnable = false;
                    this.IconColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00b7f1"));
                    return;
                }
            }

            // Status 1 when the master data has no camera at all, or when some unit has no camera
            // and every master camera is already linked, so no camera is free to assign.
            if ((MasterDataManager.Default.CameraList.Count == 0) || (CameraSettingList.ToList().FindIndex(o => String.IsNullOrEmpty(o.CameraId)) != -1 && MasterDataManager.Default.CameraList.FindIndex(o => !MasterDataManager.Default.CameraIsLinked(o.ObjId)) == -1))
            {
                //No camera in this content area.
                Status = 1;
                this.StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_AddCamera");//"Please add a camera to the master data.";
                this.HintMsgIcon = SymbolRegular.Hand24;
                this.DetectionBtnEnable = false;
                this.IconColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00b7f1"));
            }
            else
            {
                // Status 2 when a unit still lacks a camera but a free camera exists. Feature
                // points on the first layout and redirect on the first row are turned off.
                int iResult = CameraSettingList.ToList().FindIndex(o => String.IsNullOrEmpty(o.CameraId));
                if (iResult >= 0)
                {
                    Status = 2;
                    this.StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_AsignCamera");//"Assign a camera to every camera unit.";
                    this.contents.CamLayoutInfo.CamLayoutList[0].FeaturePointEnable = false;
                    if (CameraSettingList.Count > 0)
                    {
                        this.CameraSettingList[0].CanRedirect = false;
                    }
                    this.DetectionBtnEnable = false;
                    this.HintMsgIcon = SymbolRegular.Hand24;
                    this.IconColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00b7f1"));
                }
                else
                {
                    // Status 3 when an assigned camera has no projection-area label, or when any
                    // projector area has any empty device id.
                    iResult = CameraSettingList.ToList().FindIndex(o => (!String.IsNullOrEmpty(o.CameraId) && String.IsNullOrEmpty(o.ProjectionArea)));

                    bool bFindEmptyCamLayout = false;
                    foreach (var camLayout in this.contents.PjLayoutInfo.PjLayoutList)
                    {
                        if (camLayout.DevicseID.FindIndex(o => String.IsNullOrEmpty(o)) != -1)
                        {
                            bFindEmptyCamLayout = true;
                            break;
                        }
                    }

                    if (iResult >= 0 || bFindEmptyCamLayout)
                    {
                        Status = 3;
                        this.StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_SelProjAreas");      //"Select projection areas for each camera unit.";
                        this.contents.CamLayoutInfo.CamLayoutList[0].FeaturePointEnable = false;
                        if (CameraSettingList.Count > 0)
                        {
                            this.CameraSettingList[0].CanRedirect = false;
                        }
                        this.DetectionBtnEnable = false;
                        this.HintMsgIcon = SymbolRegular.Hand24;
                        this.IconColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00b7f1"));
                    }
                    else
                    {
                        // Status 8 with Detection enabled once every unit has a camera and areas
                        // but at least one still shows "---".
                        iResult = CameraSettingList.ToList().FindIndex(o => (!String.IsNullOrEmpty(o.CameraId) && !String.IsNullOrEmpty(o.ProjectionArea) && o.Detection == "---"));
                        if (iResult >= 0)
                        {
                            Status = 8;
                            this.StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_RunDetection");  //"Click on \"Detection\" button to start.";
                            this.contents.CamLayoutInfo.CamLayoutList[0].FeaturePointEnable = true;
                            if (CameraSettingList.Count > 0)
                            {
                                this.CameraSettingList[0].CanRedirect = true;
                            }
                            this.DetectionBtnEnable = true;
                            this.HintMsgIcon = SymbolRegular.Hand24;
                            this.IconColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00b7f1"));
                        }
                        else
                        {
                            // Ratings are matched against the same localized texts that
                            // updateCameraReliability writes. A worse rating takes precedence: any
                            // Poor row outranks Fair, and Fair outranks Good, e.g. one Good and
                            // one Fair row give the Fair message with Status 5.
                            iResult = CameraSettingList.ToList().FindIndex(o => o.Detection == LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Poor"));   //"Poor"
                            if (iResult >= 0)
                            {
                                Status = 8;
                                this.StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_DetectUnder10");    //Low detection result. Click the "Adjust" button.
                                this.HintMsgIcon = SymbolRegular.Hand24;
                                this.DetectionBtnEnable = true;
                                this.IconColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00b7f1"));
                            }
                            else
                            {
                                iResult = CameraSettingList.ToList().FindIndex(o => o.Detection == LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Fair"));   //"Fair"
                                if (iResult >= 0)
                                {
                                    Status = 5;
                                    this.StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_DetectUnder50");     //Medium detection result. Click the "Adjust" button or "Next".
                                    this.HintMsgIcon = SymbolRegular.Checkmark24;
                                    this.DetectionBtnEnable = true;
                                    this.IconColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00cc7e"));
                                }
                                else
                                {
                                    iResult = CameraSettingList.ToList().FindIndex(o => o.Detection == LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Good"));   //"Good"
                                    // If no row matches any of the three texts, Status and the
                                    // message keep their earlier values.
                                    if (iResult >= 0)
                                    {
                                        Status = 5;
                                        this.StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_DetectOver50");      //"High detection result. You can proceed to the next section.";
                                        this.HintMsgIcon = SymbolRegular.Checkmark24;
                                        this.DetectionBtnEnable = true;
                                        this.IconColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00cc7e"));
                                    }
                                }
                            }

                            // This applies after any of the rating branches, so feature points and
                            // redirect are on once detection results exist.
                            this.contents.CamLayoutInfo.CamLayoutList[0].FeaturePointEnable = true;
                            if (CameraSettingList.Count > 0)
                            {
                                this.CameraSettingList[0].CanRedirect = true;
                            }
                        }
                    }
                }
            }

            bool blnHaveProjectInfo = false;
            // AdjustStatus is true only when Status is 5, every projector area has a non-empty
            // first device, and every camera layout has finished grid detection.
            if (Status == 5)
            {
                blnHaveProjectInfo = true;
                foreach (var pjLayoutObject in this.contents.PjLayoutInfo.PjLayoutList)
                {
                    if (pjLayoutObject.DevicseID.Count == 0 || string.IsNullOrEmpty(pjLayoutObject.DevicseID[0]))
                    {
                        blnHaveProjectInfo = false;
                    }
                }
            }
            else
            {
                blnHaveProjectInfo = false;
            }

            if (contents.CamLayoutInfo.CamLayoutList.Any(item => !item.IsDetectGridDone))
            {
                blnHaveProjectInfo = false;
            }

            AdjustStatus = blnHaveProjectInfo;
        }

        /// <summary>
        /// Builds one PjLayoutViewModel per grid cell in row-major order, so the list always has H
        /// times V entries. Cells with no matching projector area stay default-constructed but are
        /// still added.
        /// </summary>
        List<PjLayoutViewModel> CreatePjLayoutInfo()
        {
            List<PjLayoutViewModel> pjLayoutList = new List<PjLayoutViewModel>();
            // The blending percentage shrinks the step between neighbouring cells, e.g. BlendingX
            // 20 gives a factor of 0.8, so each column starts at 80% of the width further along.
            double BlendingXFactor = 1.0 - this.contents.PjLayoutInfo.BlendingX / 100.0;
            double BlendingYFactor = 1.0 - this.contents.PjLayoutInfo.BlendingY / 100.0;

            for (int i = 0; i < this.contents.PjLayoutInfo.PjLayoutNumV; i++)
            {
                for (int j = 0; j < this.contents.PjLayoutInfo.PjLayoutNumH; j++)
                {
                    //The PJ layout level options.
                    string strPjArea = (i * this.contents.PjLayoutInfo.PjLayoutNumH + j + 1).ToString("00");

                    PjLayoutViewModel pjLayoutInfo = new PjLayoutViewModel();
                    PjLayout? pjObj = this.contents.PjLayoutInfo.PjLayoutList.Find(o => o.ObjName == strPjArea);
                    if (pjObj != null)
                    {
                        pjLayoutInfo.PjLayoutID = pjObj.ObjId;
                        pjLayoutInfo.PjLayoutName = pjObj.ObjName;
                        pjLayoutInfo.PjLayoutNameHV = Utilities.Utilities.GetNameHV(pjObj.ObjName, this.contents.PjLayoutInfo.PjLayoutNumH, this.contents.PjLayoutInfo.PjLayoutNumV);
                        pjLayoutInfo.IsAlignLayoutType = true;
                        if (contents.Sim_orientationModeSelectIndex == ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode.HLandscape
                            || contents.Sim_orientationModeSelectIndex == ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode.HPortrait)
                        {
                            // top down - added blending percentage
                            pjLayoutInfo.Left = pjLayoutInfo.Width * j * BlendingXFactor;
                            // Horizontal orientations step by the view model's own Width and
                            // Height and give each cell a fixed 3840 by 2160 extent.
                            pjLayoutInfo.Top = pjLayoutInfo.Height * i * BlendingYFactor;
                            pjLayoutInfo.Right = pjLayoutInfo.Left + 3840;
                            pjLayoutInfo.Bottom = pjLayoutInfo.Top + 2160;
                        }
                        else if (contents.Sim_orientationModeSelectIndex == ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode.VLandscape
                            || contents.Sim_orientationModeSelectIndex == ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode.VPortrait)
                        {
                            // 90 Rotation - added blending percentage
                            pjLayoutInfo.Left = pjLayoutInfo.Height * j * BlendingXFactor;
                            // Vertical orientations swap the roles of Height and Width in the step
                            // and give each cell a 2160 by 3840 extent.
                            pjLayoutInfo.Top = pjLayoutInfo.Width * i * BlendingYFactor;
                            pjLayoutInfo.Right = pjLayoutInfo.Left + 2160;
                            pjLayoutInfo.Bottom = pjLayoutInfo.Top + 3840;
                        }
                        // Other orientation values leave the edges unset, and the centre point is
                        // still computed from them.
                        pjLayoutInfo.CenterPoint = new System.Windows.Point((pjLayoutInfo.Left + pjLayoutInfo.Right) / 2, (pjLayoutInfo.Top + pjLayoutInfo.Bottom) / 2);
                    }

                    pjLayoutList.Add(pjLayoutInfo);
                }
            }

            return pjLayoutList;
        }

        /// <summary>
        /// Packs the data into an untyped list whose order is fixed: rectangles, content id, "1"
        /// for horizontal or "2" for vertical, CameraUnits as an int, and LayoutType as a string.
        /// Receivers on this token read the items by position.
        /// </summary>
        void SendPjLocationInfo()
        {
            List<PjLayoutViewModel> pjLayoutList = new List<PjLayoutViewModel>();
            pjLayoutList = this.CreatePjLayoutInfo();
            List<object> objList = new List<object>();
            objList.Add(pjLayoutList);
            objList.Add(this.contents.ObjId);
            objList.Add(IsHorizontalMode ? "1" : "2");
            objList.Add(CameraUnits);
            objList.Add(LayoutType.ToString());

            WeakReferenceMessenger.Default.Send(objList, MessageToken.RefershCameraPjLayoutSim);
        }

        /// <summary>
        /// Recomputes every row's projection-area label after area assignments change.
        /// CameraSettingList must have at least as many rows as there are camera layouts.
        /// </summary>
        void RefreshCamTpPjLayoutBinding()
        {
            for (int i = 0; i < contents.CamLayoutInfo.CamLayoutList.Count; i++)
            {
                CameraSettingList[i].ProjectionArea = this.getPjLayoutInCamLayout(contents.CamLayoutInfo.CamLayoutList[i]);
            }
        }
    }
}
