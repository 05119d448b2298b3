/*
 * Rebuilds a projection project's adjustment data and content-area layouts from an imported
 * project file, and resets connected devices when the application closes. ReloadFmpData finds the
 * projector entry for one output and replaces the output's adjust info with new geometry, mask,
 * edge-blending and color-matching history. It also copies each referenced file into the output's
 * workspace under a fixed name. UpdateUIAfterImportPrj and UpdateUIAfterImportManyPrj then place
 * or create layouts from geometry data and link outputs to content areas. AppClosing runs
 * ClearAllSetting under a progress dialog, which resets outputs and projectors in parallel tasks
 * and waits for them all.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Media3D;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Views.Windows;
using LorviZa.Utilities;
using IIAController.Controller;
using LorviZa.Controller;
using LorviZa.Service;
using LorviZa.IntegratedImageAdjust;
using System.Collections.Concurrent;
using System.Windows.Controls;
using LorviZa.ViewModels.Common;

namespace LorviZa.ViewModels
{
    public partial class IIAMainWindowViewModel : BasePageViewModel
    {
        #region 檔案

        #region Project file

        /// <summary>
        /// 從fmp中讀取Prj反射到介面上
        /// </summary>
        /// <param name="fmp">fmpOutput 對應 fmp</param>
        /// <param name="geoPrjFile">prj 檔</param>
        /// <param name="prjFileDir">prj 檔目錄</param>
        /// <param name="singlePrj">只有一個prj檔 true 不需要根據IP配對</param>
        /// <returns></returns>
        private int ReloadFmpData(FmpOutput fmp, GeoPrjFile geoPrjFile, string prjFileDir, bool singlePrj)
        {
            // The code below never changes errCode, so the method returns 0 whenever it returns; a
            // failing File.Copy surfaces as an exception instead.
            int errCode = 0;
            FmpController fmpController = this.GetFmpControllerByOutput(fmp.ObjId);
            int fmpIndex = this.GetFmpOutputIndex(fmp.ObjId);
            GeoPrjFileFmp selectItem = null;
            // With a single project file the first projector entry is used whatever its IP; an
            // empty Projector list makes this indexing throw.
            if (singlePrj)
            {
                selectItem = geoPrjFile.Projector[0];
            }
            else
            {
                // With several files the entry is matched on IP address and the first match wins;
                // with no match selectItem stays null and fmp is left unchanged.
                selectItem = geoPrjFile.Projector.Where(p => p.ProjectorAddress == fmp.FmpInfo.IpAddress).FirstOrDefault();
            }

            if (null != selectItem)
            {
                // Collects one history entry for each section present in the matched entry; at the
                // end it replaces all of the output's existing adjust info.
                FmpAdjustInformation adjust = new FmpAdjustInformation();

                ///Geo 功能
                ///開啟Geo
                ///將路徑下的obj 檔案複製到fmpspace  檔名:manual_Geo.obj
                ///關閉Geo
                ///不進行任何操作
                if (selectItem.FMP_GEOMETRY.hasNode)
                {
                    // The copy target is built by string concatenation rather than Path.Combine,
                    // so the workspace path returned by GetFmpSpace is used as a direct prefix of
                    // the file name.
                    string sourceFile = Path.Combine(prjFileDir, selectItem.FMP_GEOMETRY.FilePath);
                    if (!string.IsNullOrEmpty(selectItem.FMP_GEOMETRY.FilePath))
                    {
                        // Overwrite is true, so importing again replaces the geometry file copied
                        // earlier.
                        System.IO.File.Copy(sourceFile, ProjectManager.GetInstance().GetFmpSpace(fmp) + "manual_Geo.obj", true);
                    }
                }

                ///Mask 功能
                ///開啟Mask
                ///1.建立Mask資料，圖片路徑不為空的時候加入圖片
                ///2.將路徑下的圖片檔案複製到 fmpspace  檔名:manual_Mask_old.png
                ///關閉Mask
                ///不進行任何操作
                if (selectItem.FMP_MASKING.hasNode)
                {
                    MaskAdjustData maskData = new MaskAdjustData();
                    // ControlMode 0 turns masking off and any other value turns it on.
                    maskData.MaskSetting.Enable = (selectItem.FMP_MASKING.ControlMode == 0) ? false : true;
                    // The list always starts with the line entry (type 0, zIndex 5); the image
                    // entry added next sits at zIndex 0.
                    maskData.MaskList = new List<MaskDataModel>();
                    ////線條
                    maskData.MaskList.Add(new MaskDataModel() { isEnable = true, type = 0, countIndex = 0, zIndex = 5, guid = "Line" });

                    // The image entry is added only when the project gives a mask path, and its
                    // filepath must match the name the file is copied to below.
                    if (!String.IsNullOrEmpty(selectItem.FMP_MASKING.FilePath))
                    {
                        maskData.MaskList.Add(new MaskDataModel() { isEnable = true, type = 4, countIndex = 0, zIndex = 0, guid = "Default", filepath = "manual_Mask_old.png" });
                    }

                    // Marks both the data and the history as mask type before appending, so the
                    // history's current type matches its single entry.
                    maskData.AdjustDataType = AdjustDataTypes.MaskAdjustData;
                    adjust.MaskHistory.CurrentAdjustDataType = AdjustDataTypes.MaskAdjustData;
                    adjust.MaskHistory.AdjustDataList.Add(maskData);

                    string maskFile = Path.Combine(prjFileDir, selectItem.FMP_MASKING.FilePath);
                    if (!string.IsNullOrEmpty(selectItem.FMP_MASKING.FilePath))
                    {
                        // Uses the same file name as the mask entry's filepath above; changing one
                        // without the other leaves the entry pointing at a missing image.
                        System.IO.File.Copy(maskFile, ProjectManager.GetInstance().GetFmpSpace(fmp) + "manual_Mask_old.png", true);
                    }
                }

                ///Edge Blending 功能
                ///開啟EB
                ///1.建立Edge Blending資料
                ///2.FMP Edge Blending功能 文件copy
                ///關閉EB
                ///不進行任何操作
                if (selectItem.FMP_EDGEBLENDING.hasNode)
                {
                    EdgeBlendingAdjustData ebData = new EdgeBlendingAdjustData();
                    // Same rule as the mask: ControlMode 0 disables edge blending and any other
                    // value enables it.
                    ebData.EbSetting.Enable = (selectItem.FMP_EDGEBLENDING.ControlMode == 0) ? false : true;
                    ebData.AdjustDataType = AdjustDataTypes.EdgeBlendingData;
                    // ImagePath is set to the fixed copy name even when no edge-blending file is
                    // given, in which case nothing is copied to that name.
                    ebData.ImagePath = ("manual_Edgeblending.png");

                    adjust.EbHistory.CurrentAdjustDataType = AdjustDataTypes.EdgeBlendingData;
                    adjust.EbHistory.AdjustDataList.Add(ebData);

                    string file = Path.Combine(prjFileDir, selectItem.FMP_EDGEBLENDING.FilePath);
                    if (!string.IsNullOrEmpty(selectItem.FMP_EDGEBLENDING.FilePath))
                    {
                        System.IO.File.Copy(file, ProjectManager.GetInstance().GetFmpSpace(fmp) + "manual_Edgeblending.png", true);
                    }
                }

                ///ColorMatching
                ///開啟CM
                ///1.建立Color Matching資料
                ///2.將3色與7色的檔案複製到fmpspace
                if (selectItem.FMP_COLORMATCHING.hasNode)
                {
                    ColorMatchingAdjustData cmData = new ColorMatchingAdjustData();
                    // Unlike mask and edge blending, the raw ControlMode value is stored as the
                    // color-matching mode instead of being reduced to on/off; Isload starts false.
                    cmData.ColorMatchingInfo.Isload = false;
                    cmData.ColorMatchingInfo.ColorMatchingMode = selectItem.FMP_COLORMATCHING.ControlMode;
                    cmData.AdjustDataType = AdjustDataTypes.ColorMatchingData;
                    adjust.CmHistory.CurrentAdjustDataType = AdjustDataTypes.ColorMatchingData;
                    adjust.CmHistory.AdjustDataList.Add(cmData);

                    // The 3-color and 7-color files are copied independently, so either one may be
                    // present without the other.
                    string file = Path.Combine(prjFileDir, selectItem.FMP_COLORMATCHING.FilePath3Color);
                    if (!string.IsNullOrEmpty(selectItem.FMP_COLORMATCHING.FilePath3Color))
                    {
                        System.IO.File.Copy(file, ProjectManager.GetInstance().GetFmpSpace(fmp) + "manual_ColorMatching_3Color.png", true);
                    }

                    file = Path.Combine(prjFileDir, selectItem.FMP_COLORMATCHING.FilePath7Color);
                    if (!string.IsNullOrEmpty(selectItem.FMP_COLORMATCHING.FilePath7Color))
                    {
                        System.IO.File.Copy(file, ProjectManager.GetInstance().GetFmpSpace(fmp) + "manual_ColorMatching_7Color.png", true);
                    }
                }

                ///清除原有設定
                fmp.FmpAdjustInfoList.Clear();
                // Clearing first means that after a matched import the output holds exactly this
                // one adjust info object.
                fmp.FmpAdjustInfoList.Add(adjust);
            }

            return errCode;
        }

        /// <summary>
        /// 如果有輸入投影要一起動
        /// 這邊要指定連動的關聯性
        /// 要建立一個對應的輸入投影
        /// </summary>
        /// <param name="fmpOutputId"></param>
        /// <returns></returns>
        private int UpdateUIAfterImportPrj(string fmpOutputId, GeoObjFile geoObjFile)
        {
            // No step below changes errCode, so callers get 0 whenever the method returns.
            int errCode = 0;

            // ContentArea Link
            ContentsOutlineObject contentArea = null;
            IEnumerable<ContentsOutlineObject> enumerable = MasterDataManager.Default.ContentAreaList(false);
            // Scans every layout of every content area for one whose device list holds this
            // output; when geoObjFile is null nothing is updated and contentArea stays null.
            foreach (ContentsOutlineObject item in enumerable)
            {
                foreach (PjLayout pjLayout in item.PjLayoutInfo.PjLayoutList)
                {
                    foreach (string device in pjLayout.DevicseID)
                    {
                        if (device == fmpOutputId)
                        {
                            if (geoObjFile != null)
                            {
                                // Copies the geometry file's projection position, size and
                                // rotation into the existing layout.
                                pjLayout.StartX = geoObjFile.ProjectionPosition.X;
                                pjLayout.StartY = geoObjFile.ProjectionPosition.Y;
                                pjLayout.LayoutWidth = geoObjFile.ProjectionSize.X;
                                pjLayout.LayoutHeight = geoObjFile.ProjectionSize.Y;
                                pjLayout.Rotation = geoObjFile.ProjectionRotation;
                                // If several content areas reference the output, each is updated
                                // and contentArea ends up as the last one found.
                                contentArea = item;

                                ///文件也連動更新了
                                ///FMP Geo功能 將fmpspace下的obj 檔案複製到ContentArea的fmpspace  檔名:文字檔的fmpOutput.objID
                                string source = ProjectManager.GetInstance().GetFmpspaceById(fmpOutputId) + "manual_Geo.obj";
                                // Inside the content area's workspace, the copied geometry file is
                                // named after the output's id.
                                string target = ProjectManager.GetInstance().GetFmpspaceById(item.ObjId) + fmpOutputId + ".obj";
                                if (!System.IO.File.Exists(source))
                                {
                                    // Both breaks leave only the device loop, so the scan still
                                    // goes on through the remaining layouts and content areas.
                                    break;
                                }
                                System.IO.File.Copy(source, target, true);
                                break;
                            }
                        }
                    }
                }
            }

            // Reached when no existing layout referenced the output; a new content area is then
            // built through the geometry panel's view model.
            if (contentArea == null)
            {
                LeftFloatingWindow leftFloaingWindow = App.GetService<LeftFloatingWindow>();
                if (null != leftFloaingWindow)
                {
                    // The content is cast without a check, but a null content is handled by the
                    // conditional access on the next line.
                    FrameworkElement feWorkAreaLeft = ((FrameworkElement)leftFloaingWindow.WorkAreaLeft.Content);
                    GeometryLeftViewModel geometryViewModel = feWorkAreaLeft?.DataContext as GeometryLeftViewModel;
                    if (geoObjFile != null && geometryViewModel != null)
                    {
                        // AddContentArea returns the new area's id, which is then used to fetch
                        // the area object from master data.
                        string conAreaGuid = geometryViewModel.AddContentArea();
                        contentArea = (ContentsOutlineObject)MasterDataManager.Default.GetObject(conAreaGuid);
                        // A manual 1×1×1 layout is used, and the list is cleared so the area holds
                        // only the single layout built below.
                        contentArea.PjLayoutInfo.LayoutType = PjLayoutTypes.Manual;
                        contentArea.PjLayoutInfo.PjLayoutNumH = 1;
                        contentArea.PjLayoutInfo.PjLayoutNumV = 1;
                        contentArea.PjLayoutInfo.PjLayoutNumS = 1;
                        contentArea.PjLayoutInfo.PjLayoutList.Clear();
                        PjLayout pjLayout = new PjLayout();
                        pjLayout.ObjId = IIAObjectFactory.Default.GenerateObjectId();
                        // Coordinates are cast to int here, so fractional positions and sizes are
                        // truncated toward zero.
                        pjLayout.StartX = (int)geoObjFile.ProjectionPosition.X;
                        pjLayout.StartY = (int)geoObjFile.ProjectionPosition.Y;
                        pjLayout.LayoutWidth = (int)geoObjFile.ProjectionSize.X;
                        pjLayout.LayoutHeight = (int)geoObjFile.ProjectionSize.Y;
                        pjLayout.Rotation = geoObjFile.ProjectionRotation;
                        pjLayout.DevicseID.Add(fmpOutputId);
                        // With one layout the name is fixed as "01", the same format the
                        // multi-output import gives to its first layout.
                        pjLayout.ObjName = "01";

                        ///文件也連動更新了
                        ///FMP Geo功能 將fmpspace下的obj 檔案複製到ContentArea的fmpspace  檔名:文字檔的fmpOutput.objID
                        string source = ProjectManager.GetInstance().GetFmpspaceById(fmpOutputId)+ "manual_Geo.obj";
                        string target = ProjectManager.GetInstance().GetFmpspaceById(contentArea.ObjId) + fmpOutputId + ".obj";
                        // The geometry file is copied only if the earlier reload produced one; the
                        // layout and the link are created either way.
                        if (System.IO.File.Exists(source))
                        {
                            System.IO.File.Copy(source, target, true);
                        }

                        contentArea.PjLayoutInfo.PjLayoutList.Add(pjLayout);

                        // Links the output to the new area by its id, after the layout has been
                        // added to the area.
                        geometryViewModel.FmpOutputLinkToContentArea(fmpOutputId, conAreaGuid);
                    }
                }
            }

            return errCode;
        }

        /// <summary>
        /// 如果有輸入投影要一起動
        /// 這邊要指定連動的關聯性
        /// 要建立一個對應的輸入投影列
        /// </summary>
        /// <param name="fmpMap"></param>
        /// <param name="geoPrjFile"></param>
        /// <param name="geoPrjDir"></param>
        /// <returns></returns>
        private int UpdateUIAfterImportManyPrj(Dictionary<string, FmpObject> fmpMap, GeoPrjFile geoPrjFile, string geoPrjDir)
        {
            // As with the single-file import, errCode is never changed, so the result is always 0.
            int errCode = 0;

            // ContentArea Link
            ContentsOutlineObject contentArea = null;

            // Despite its name, this list holds the FmpOutput objects, and only those with a
            // non-empty IP address.
            List<FmpOutput> fmpOutputId = new List<FmpOutput>();
            foreach (KeyValuePair<string, FmpObject> item in fmpMap)
            {
                FmpObject fmpObject = item.Value;
                // Sends a RegisterDeviceEndCommand for each device object through the
                // weak-reference messenger, before its outputs are examined.
                var endEvent = new RegisterDeviceEndCommand();
                endEvent.objectInfo = fmpObject;
                WeakReferenceMessenger.Default.Send(endEvent);
                foreach (string fmpOutputObjId in fmpObject.FmpOutputs)
                {
                    FmpOutput fmpOutput = (FmpOutput)MasterDataManager.Default.GetObject(fmpOutputObjId);

                    if (!string.IsNullOrEmpty(fmpOutput.FmpInfo.IpAddress))
                    {
                        /// ip不為空是有效的，IP為空的表示 裝置不是FMP、投影機的裝置
                        fmpOutputId.Add(fmpOutput);
                    }
                }
            }

            /// 將實際沒有的裝置給Disable
            foreach (FmpOutput item in MasterDataManager.Default.FmpOutputList)
            { 
                // Every output in master data that was not collected above is hidden and disabled,
                // including outputs of devices missing from fmpMap.
                if(!fmpOutputId.Contains(item))
                {
                    item.FmpInfo.IsShow = false; 
                    item.FmpInfo.IsEnable = false;   
                }
            }

            LeftFloatingWindow leftFloaingWindow = App.GetService<LeftFloatingWindow>();
            FrameworkElement feWorkAreaLeft = null;
            GeometryLeftViewModel geometryViewModel = null;             
            string conAreaGuid = "";
            if (null != leftFloaingWindow)
            {
                feWorkAreaLeft = ((FrameworkElement)leftFloaingWindow.WorkAreaLeft.Content);
                // Continues only when the left panel's data context is the geometry view model;
                // feWorkAreaLeft itself is used without a null check.
                if(feWorkAreaLeft.DataContext is GeometryLeftViewModel)
                {
                    geometryViewModel = (GeometryLeftViewModel)(feWorkAreaLeft.DataContext);
                    // One content area is created for all collected outputs in a single row; for
                    // example, 3 outputs give NumH 3, NumV 1, NumS 1.
                    if (fmpOutputId.Count > 0)
                    {
                        conAreaGuid = geometryViewModel.AddContentArea();
                        contentArea = (ContentsOutlineObject)MasterDataManager.Default.GetObject(conAreaGuid);
                        contentArea.PjLayoutInfo.LayoutType = PjLayoutTypes.Manual;
                        contentArea.PjLayoutInfo.PjLayoutNumH = fmpOutputId.Count;
                        contentArea.PjLayoutInfo.PjLayoutNumV = 1;
                        contentArea.PjLayoutInfo.PjLayoutNumS = 1;
                        contentArea.PjLayoutInfo.PjLayoutList.Clear();
                        foreach (FmpOutput item in fmpOutputId)
                        {
                            // info is null if no projector entry in the project file has this
                            // output's IP. Each output that reaches this point has a non-empty IP,
                            // but without a matching entry it gets no geometry layout.
                            GeoPrjFileFmp info = geoPrjFile.Projector.FirstOrDefault(t=>t.ProjectorAddress == item.FmpInfo.IpAddress);
                            // Geometry is read from the FMP_GEOMETRY path resolved against the
                            // project directory; if there is no path or loading yields null, no
                            // layout is added.
                            GeoObjFile geoObjFile = null;
                            string relpath = info?.FMP_GEOMETRY.FilePath;
                            if (!string.IsNullOrEmpty(relpath))
                            {
                                string path = Path.Combine(geoPrjDir, relpath);
                                GeoObjFileUtils.LoadFile(path, out geoObjFile);
                            }

                            if(geoObjFile != null)
                            {
                                PjLayout pjLayout = new PjLayout();
                                pjLayout.ObjId = IIAObjectFactory.Default.GenerateObjectId();
                                pjLayout.StartX = (int)geoObjFile.ProjectionPosition.X;
                                pjLayout.StartY = (int)geoObjFile.ProjectionPosition.Y;
                                pjLayout.LayoutWidth = (int)geoObjFile.ProjectionSize.X;
                                pjLayout.LayoutHeight = (int)geoObjFile.ProjectionSize.Y;
                                pjLayout.Rotation = geoObjFile.ProjectionRotation;
                                pjLayout.DevicseID.Add(item.ObjId);
                                // The layout name is the one-based position in the collected list
                                // with two digits: index 0 gives "01" and index 11 gives "12".
                                pjLayout.ObjName = string.Format("{0:D2}", fmpOutputId.IndexOf(item) + 1);
                                contentArea.PjLayoutInfo.PjLayoutList.Add(pjLayout);
                            }

                            // Each collected output is linked to the new area, even one that
                            // received no layout because it had no geometry.
                            geometryViewModel.FmpOutputLinkToContentArea(item.ObjId, conAreaGuid);
                        }
                    }
                }
            }
            return errCode;
        }
        #endregion

        #endregion

        #region Navigation
        /// <summary>
        /// The NavigationNewPage event.
        /// </summary>
        public event EventHandler<int> NavigationNewPage;

        /// <summary>
        /// Navigate the specified page.
        /// </summary>
        /// <param name="PageType">The page type.</param>
        protected virtual void OnNavigate(int PageType)
        {
            // The null-conditional invoke makes navigation a no-op when no handler is attached.
            NavigationNewPage?.Invoke(this, PageType);
        }

        /// <summary>
        /// eventHandlerEventArgs
        /// </summary>
        public event EventHandler<EventHandlerEventArgs>? NavigationCollapsedPage;

        protected virtual void OnNavigateCollapsed(EventHandlerEventArgs eventHandlerEventArgs)
        {
            // Same pattern as OnNavigate: nothing happens when no handler is attached.
            NavigationCollapsedPage?.Invoke(this, eventHandlerEventArgs);
        }
        #endregion

        #region Home Setting FTR
        public void AppClosing()
        {
            // The whole shutdown runs inside the progress dialog: device settings are cleared
            // first, and the test directory is removed last.
            ProgressBarWindow.ShowDialog(System.Windows.Application.Current.MainWindow, () => {
                this.ClearAllSetting();
                ///最後一步移除測試空間
                if (!ProjectManager.GetInstance().IsNewProject)
                {
                    // The test directory is removed only for a project that is not new.
                    ProjectFileUtils.RemoveTestKDir();
                }
            }, LanguageUtils.GetLanguageText(GL_AppFinish_Title), Utilities.LanguageUtils.GetLanguageText(GL_AppFInish_Msg));
        }

        public void ClearAllSetting()
        {
            // Both clear methods return a UInt32 status, so outputs and projectors share one task
            // list.
            List<Task<UInt32>> tasks = new List<Task<UInt32>>();

            //Clear Adjust Setting
            foreach (FmpOutput item in MasterDataManager.Default.FmpOutputList)
            {
                // Each object is looked up again by id; missing objects and 3D objects are
                // skipped.
                FmpOutput tempObj = (FmpOutput) MasterDataManager.Default.GetObject(item.ObjId);
                if (tempObj != null && !tempObj.Is3DObject)
                {
                    // The foreach variable is fresh on each iteration, so each task captures its
                    // own output id.
                    tasks.Add(Task.Run(() => DoClearSetting(item.ObjId)));
                }
            }

            foreach (ProjectorObject item in MasterDataManager.Default.ProjectorList)
            {
                ProjectorObject tempObj = (ProjectorObject) MasterDataManager.Default.GetObject(item.ObjId);
                if (tempObj != null && !tempObj.Is3DObject)
                {
                    tasks.Add(Task.Run(() => DoProjectorClearSetting(item.ObjId)));
                }
            }

            Task[] objTasks = tasks.ToArray();
            // Blocks the calling thread until every reset finishes; a failure in any task is
            // rethrown as an AggregateException.
            Task.WaitAll(objTasks);
        }

        /// <summary>
        /// Internal ClearALLSetting FMP
        /// </summary>
        /// <param name="objId"></param>
        /// <returns></returns>
        private UInt32 DoClearSetting(string objId)
        {
            FmpController fmpController = new FmpController(); ;
            fmpController = this.GetFmpControllerByOutput(objId);
            // fmpOutputIdx is checked before it is used to index OutputStatusList, so a negative
            // index skips the reset.
            int fmpOutputIdx = this.GetFmpOutputIndex(objId);

            if (fmpOutputIdx >= 0 &&
                fmpController.OutputStatusList[fmpOutputIdx].ConnectStatus == 0)
            {
                // Status is refreshed and checked again, so commands are sent only if the status
                // is still 0 after the refresh.
                fmpController.UpdateConnectStatus(fmpOutputIdx);
                if (fmpController.OutputStatusList[fmpOutputIdx].ConnectStatus == 0)
                {
                    // The same value set with valueIdx 0 is passed to both display commands.
                    IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();
                    //Test Pattern - No Pattern
                    fmpController.SetTestPattern("OFF", fmpOutputIdx, false);
                    //Uniformity - グリッド表示 (1) - No Grid
                    valueSet.valueIdx = 0;
                    fmpController.SetDispGridAll(fmpOutputIdx, valueSet, 0, 0, 0);
                    //Test Pattern - カーソル表示 (1) - Off
                    fmpController.SetDispCursorAll(fmpOutputIdx, valueSet, 0, 0, 0);
                    //Geometry - グリッド表示 (1) - Off
                    fmpController.SetGeoGridPoint(fmpOutputIdx, 0, 0, null);
                    //Edge Blending - Marker - Edge Blending - Marker
                    fmpController.SetMarker(fmpOutputIdx, false);
                    //Calibration mode
                    fmpController.SetCalibMode(fmpOutputIdx, false);
                }
            }

            // Always returns 0, whether or not commands were sent.
            return 0;

        }

        private UInt32 DoProjectorClearSetting(string objId)
        {
            ProjectorController pjController = new ProjectorController();
            pjController = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, objId);

            // A null controller skips the device commands, but the stored warp flags below are
            // still cleared.
            if (null != pjController
                && pjController.PjStatus.ConnectStatus == 0)
            {
                // Like DoClearSetting, status is refreshed and must still be 0 before any command
                // is sent.
                pjController.UpdateConnectStatus();
                if (pjController.PjStatus.ConnectStatus == 0)
                {
                    ///Projector Module
                    {
                        IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();
                        //テストパターン Projection - No Pattern
                        pjController.SetTestPattern("OFF");
                        //電磁的遮蔽（グリッド）制御 Uniformity - Off
                        pjController.SetDispGlid_GridAll(false, 2, 2, 0);
                        //電磁的遮蔽（カーソル）制御 Test Pattern - Off
                        pjController.SetDispCursorAll(false, 0, 0, 0);
                        //Geometry - グリッド表示 (1) - Off
                        pjController.SetGeoGridPoint(true, 0, 0, null);
                        //Edge Blending - Marker - Edge Blending -Marker
                        valueSet.valueIdx = 0;
                        // valueIdx 0 is used for both custom edge-blending commands, the marker
                        // and the free-shape black level.
                        pjController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MARKER", valueSet);
                        //Black Level Adjust - Black Border - Free Shape - Show: OFF - Black Level Free Shape
                        pjController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING - BLACK LEVEL ADJUST - BLACK BORDER AREA - FREE SHAPE-BLACKLEVEL FREE SHAPE", valueSet);
                    }
                }
            }

            // 關閉盲區處理的顯示 Mask
            WarpAdjustData warpAdjustData = new WarpAdjustData();
            ProjectorObject pjObj = MasterDataManager.Default.GetObject(objId) as ProjectorObject;
            // Indexing WarpHistoryList[0] throws if that list is empty.
            if (pjObj != null && pjObj.AdjustInfo.WarpHistoryList[0] != null)
            {
                bool foundWarp = false;
                // Only the first WarpData entry in the first warp history gets its cursor and grid
                // options cleared.
                foreach (AdjustData adjustData in pjObj.AdjustInfo.WarpHistoryList[0].AdjustDataList)
                {
                    if (adjustData.AdjustDataType == AdjustDataTypes.WarpData)
                    {
                        warpAdjustData = (WarpAdjustData)adjustData;
                        foundWarp = true;
                        break;
                    }
                }

                if (foundWarp)
                {
                    warpAdjustData.OptionCursorCheck = false;
                    warpAdjustData.OptionGridCheck = false;
                }
            }

            return 0;
        }

        /// <summary>
        /// Builds a brightness command and sends it through the controller's brightness controller;
        /// a null controller means nothing is sent.
        /// </summary>
        private void SetBrightnessLightProperty(ProjectorController controller, ProjectorBrightnessCommandType commandType, int value)
        {
            ProjectorBrightnessController.ProjectorBrightnessCommand cmd
                = new ProjectorBrightnessController.ProjectorBrightnessCommand();
            cmd.commandType = commandType;
            // value goes to the field that matches commandType; for any other type the command is
            // sent with only its type set.
            if (commandType == ProjectorBrightnessCommandType.LightOutput)
            {
                cmd.bLightOutput = value;
            }
            else if (commandType == ProjectorBrightnessCommandType.MaxLightOuput)
            {
                cmd.bMaxLightlevel = value;
            }

            controller?.BrightnessController.OnSetLight(cmd);
        }

        /// <summary>
        /// 從qValue轉換index
        /// </summary>
        /// <param name="qValue">設備回應Qvalue</param>
        /// <returns>int</returns>
        private int ConvertUniformityQValueToControlMode(string qValue)
        {
            int ret = 0;

            try
            {
                // Only the last five characters are parsed: "ABC00012" gives "00012", which is 12,
                // and "1a" fails to parse and gives 0.
                if (!int.TryParse(qValue.Length > 5 ? qValue.Substring(qValue.Length - 5) : qValue, out ret))
                {
                    ret = 0;
                }
            }
            catch (Exception)
            {
                // A null qValue throws on Length and is caught here, so the result is 0.
                ret = 0;
            }

            return ret;
        }
        #endregion
    }
}
