/*
 * Loads saved project files and pulls adjustment data back from FMP devices. ReadJson_Onsite
 * parses an onsite JSON file into the shared saveDataOnsite, decrypts stored passwords, registers
 * the loaded objects with MasterDataManager, rebuilds the device tree for the left panel, and then
 * runs fmpTransfer under a progress dialog. CheckReadJson_Cms only validates a CMS file.
 * ReadJson_Cms clears CMS memory, parses the file and hands a data-import action and a UI-refresh
 * action to a progress dialog. GetFmpData and GetGeometry replace an output's FmpAdjustInfoList
 * with a fresh entry built from device queries, and write downloaded images or geometry into the
 * output's FMP space as Saved_* files plus working copies. A failed read shows an error dialog and
 * sets result to -1; none of the three readers touches result on success or when the file does not
 * exist.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using Newtonsoft.Json;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.ViewModels;
using LorviZa.Views.Windows;
using LorviZa.Service;
using System.Linq;
using System.Management;
using LorviZa.IntegratedImageAdjust;
using IIAController.Controller;
using GarvoLio.Data;
using System.Windows.Media.Animation;
using Color = System.Windows.Media.Color;
using Image = System.Windows.Controls.Image;
using System.Windows.Threading;
using Window = System.Windows.Window;

namespace LorviZa.Utilities
{
    public partial class Utilities
    {
        /// <summary>
        /// Restores an onsite project from jsonFilePath. Objects are registered in a fixed order:
        /// FMP outputs, FMP objects, content outlines, cameras, then projectors. Only after that is
        /// the tree rebuilt and the transfer started, so fmpTransfer runs after every object is in
        /// MasterDataManager.
        /// </summary>
        public static void ReadJson_Onsite(string jsonFilePath, ref int result)
        {
            if (File.Exists(jsonFilePath))
            {
                string existingData;
                // Both a read failure and a JSON parse failure land in the same catch. The error
                // dialog and -1 are the caller's only signal that loading stopped.
                try
                {
                    existingData = File.ReadAllText(jsonFilePath);
                    saveDataOnsite = JsonConvert.DeserializeObject<SaveDataOnsite>(existingData);
                    onsiteFolder = Path.GetDirectoryName(jsonFilePath);
                }
                catch (Exception)
                {
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileOpenError_BreakErrorCode);
                    result = -1;
                    return;
                }

                // A file whose JSON is the literal null deserializes without throwing but yields
                // null. This check stops that case before the loops dereference it.
                if (saveDataOnsite == null)
                {
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileOpenError_BreakErrorCode);
                    result = -1;
                    return;
                }

                // Passwords are stored encrypted in the file and are decrypted in place here.
                // Later users of these objects therefore see plain text. ObjType is set explicitly
                // on outputs before registration; FMP objects keep whatever type the file
                // supplied.
                foreach (FmpOutput output in saveDataOnsite.FmpOutputs)
                {
                    output.FmpInfo.Password = IIACommonUtility.DeCryptTextAES(output.FmpInfo.Password);
                    output.ObjType = ObjectTypes.FmpOutput;
                    IIAController.Controller.MasterDataManager.Default.AddObject(output);
                }

                foreach (FmpObject obj in saveDataOnsite.FmpObjects)
                {
                    obj.FmpInfo.Password = IIACommonUtility.DeCryptTextAES(obj.FmpInfo.Password);
                    IIAController.Controller.MasterDataManager.Default.AddObject(obj);
                }

                foreach (ContentsOutlineObject obj in saveDataOnsite.ContentOutlineObjects)
                {
                    IIAController.Controller.MasterDataManager.Default.AddObject(obj);
                    ProjectManager.ControllerType type = ProjectManager.ControllerType.ContentOutlineController;
                    // Each content outline needs a content outline controller, keyed by
                    // the same ObjId it was registered with.
                    ProjectManager.GetInstance().CreateController(type, obj.ObjId);
                }

                foreach (CameraObject obj in saveDataOnsite.CameraObjects)
                {
                    IIAController.Controller.MasterDataManager.Default.AddObject(obj);
                }

                // Projectors saved without a numeric id get one from a running counter that only
                // counts those projectors. For example, ids 0, 5, 0 become 1, 5, 2. Non-zero ids
                // are kept as they are.
                int objIdCmd = 0;
                foreach (ProjectorObject obj in saveDataOnsite.ProjectorList)
                {
                    if (obj.ObjNumId == 0)
                    {
                        objIdCmd += 1;
                        obj.ObjNumId = objIdCmd;
                    }
                    // Both the general password and the PJLink password are decrypted before the
                    // projector is registered.
                    obj.ProjectorInfo.Password = IIACommonUtility.DeCryptTextAES(obj.ProjectorInfo.Password);
                    obj.ProjectorInfo.PasswordPjLink = IIACommonUtility.DeCryptTextAES(obj.ProjectorInfo.PasswordPjLink);
                    IIAController.Controller.MasterDataManager.Default.AddObject(obj);
                }

                // TreeNodeList is replaced with a new list rather than cleared. A view model still
                // holding the old list is untouched until it is given the new one below.
                TreeNodeList = [];
                foreach (ObjectTreeNode node in saveDataOnsite.MenuDatas)
                {
                    GeometryLeftViewModel.TreeNodeViewModel nodeVM = ConvertObjectTreeNodeToViewModel(node);
                    TreeNodeList.Add(nodeVM);
                }

                LeftFloatingWindow leftFloatingWindow = IntegratedImageAdjust.App.GetService<LeftFloatingWindow>();

                if (null != leftFloatingWindow)
                {
                    // The cast to FrameworkElement assumes WorkAreaLeft.Content is one. If its
                    // DataContext is a GeometryLeftViewModel, the tree goes straight to it and the
                    // hint view is hidden. Otherwise the tree is parked in the static
                    // _deviceCollection instead.
                    if (((FrameworkElement)leftFloatingWindow.WorkAreaLeft.Content).DataContext
                        is GeometryLeftViewModel viewModel)
                    {
                        viewModel.DeviceCollection = TreeNodeList;
                        viewModel.IsShowHintView = false;
                    }
                    else
                    {
                        GeometryLeftViewModel._deviceCollection = TreeNodeList;
                    }
                }

                // IsSend is reset on every load so an answer from an earlier load does not carry
                // over. It becomes true only when FMP outputs exist and the warning dialog returns
                // true. A false or null answer leaves it false.
                IsSend = false;

                if (saveDataOnsite.FmpOutputs.Count > 0)
                {
                    bool? resutMessage;
                    resutMessage = MessageBoxWindow.ShowWarningDialog(null, "WM_OpenFile_TransferWarn_Title", "WM_OpenFile_TransferWarn_Msg", "C_File_TC", "C_File_CWT");
                    if(resutMessage == true)
                    {
                        IsSend = true;
                    }
                }

                // fmpTransfer runs under the progress dialog whatever the answer was. What it does
                // with IsSend is decided inside that method.
                Action actionCPT = new Action(fmpTransfer);
                ProgressBarWindow.ShowDialog(null, actionCPT);
            }
        }

	    /// <summary>
	    /// Validates a CMS save file without changing any application state. The file is rejected
	    /// if it cannot be read, if it parses to null, or if DataVersion lies outside
	    /// SupportMinVersion to CurrentVersion inclusive. For example, with a range of 2 to 5,
	    /// versions 2 through 5 pass and 1 or 6 fail.
	    /// </summary>
	    public static void CheckReadJson_Cms(string jsonFilePath, ref int result)
        {
			if (File.Exists(jsonFilePath))
			{
				SaveDataCms cmsData;
				try
				{
					cmsData = JsonConvert.DeserializeObject<SaveDataCms>(File.ReadAllText(jsonFilePath));

					if (cmsData == null)
						throw new NotSupportedException();

					// The null and version checks throw NotSupportedException on purpose. The
					// catch below then turns them into the same error dialog and -1 as a read or
					// parse failure.
					if (cmsData.DataVersion < SaveDataVersion.SupportMinVersion ||
						cmsData.DataVersion > SaveDataVersion.CurrentVersion)
						throw new NotSupportedException();
				}
				catch (Exception ex)
				{
					MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileOpenError_BreakErrorCode);
					result = -1;
					return;
				}

				if (cmsData == null)
				{
					MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileOpenError_BreakErrorCode);
					result = -1;
					return;
				}
			}
		}

		/// <summary>
		/// Loads a CMS file into CmsDataManager. ClearCMSMemory runs before the file is read, so a
		/// file that fails to open still leaves the previous CMS data cleared.
		/// </summary>
		public static void ReadJson_Cms(string jsonFilePath, ref int result)
		{
			if (File.Exists(jsonFilePath))
			{
				SaveDataCms cmsData;
				ClearCMSMemory();

				try
				{
					string existingData = File.ReadAllText(jsonFilePath);
					cmsData = JsonConvert.DeserializeObject<SaveDataCms>(existingData);
				}
				catch (Exception ex)
				{
					MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileOpenError_BreakErrorCode);
					result = -1;
					return;
				}

				if (cmsData == null)
				{
					MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileOpenError_BreakErrorCode);
					result = -1;
					return;
				}

				// Data-side import. Group FMP passwords are decrypted first, because the device
				// setup further down passes the decrypted value. Media, playlists and timetables
				// are queued on the import lists, and schedules and groups are added directly.
				// ImportCMSFileByImportList_Data runs last, once everything is queued.
				Action actionCIC = () =>
				{
					foreach (GroupContents group in cmsData.GroupList)
					{
						foreach (FmpObject obj in group.FmpList)
						{
							obj.FmpInfo.Password = IIACommonUtility.DeCryptTextAES(obj.FmpInfo.Password);
						}
					}

					// Each image becomes a MediaFileOverview with its resolution, size, name and
					// path. ContentType is set to Image.
					foreach (ImageContents image in cmsData.ImageList)
					{
						MediaFileOverview mediaOverview = new MediaFileOverview()
						{
							ContentId = image.ContentsId,
							ContentsPath = image.ContentsPath,
							Width = image.ImageInfo.ResolutionInfo.Width,
							Height = image.ImageInfo.ResolutionInfo.Height,
							FileSize = image.FileSize,
							Name = image.ContentsName,
							ContentType = Model.ContentsTypes.Image
						};
						CmsDataManager.Default.ImportMediaFileOverviewList.Add(mediaOverview);
					}

					// Width, height and frame rate come from the first video stream only, so a
					// video with an empty stream list throws here. Fps is Frame divided by Scale;
					// for example, Frame 30 with Scale 1 gives 30.
					foreach (VideoContents video in cmsData.VideoList)
					{
						MediaFileOverview mediaOverview = new MediaFileOverview()
						{
							Duration = video.Duration,
							ContentId = video.ContentsId,
							ContentsPath = video.ContentsPath,
							Width = video.VideoStreamList[0].ResolutionInfo.Width,
							Height = video.VideoStreamList[0].ResolutionInfo.Height,
							Fps = video.VideoStreamList[0].FrameRateInfo.Frame / video.VideoStreamList[0].FrameRateInfo.Scale,
							FileSize = video.FileSize,
							Name = video.ContentsName,
							ContentType = Model.ContentsTypes.Video
						};
						CmsDataManager.Default.ImportMediaFileOverviewList.Add(mediaOverview);
					}

					foreach (PlayListContents playlist in cmsData.PlayListList)
					{
						CmsDataManager.Default.ImportPlayListContentsList.Add(playlist);
					}

					foreach (TimeTableContents timetable in cmsData.TimeTableList)
					{
						CmsDataManager.Default.ImportTimeTableContentsList.Add(timetable);
					}

					foreach (ScheduleContents timeSchedule in cmsData.ScheduleList)
					{
						CmsDataManager.Default.AddContent(timeSchedule);
					}

					// Each loaded group is marked as not playing, and each of its FMP objects as
					// not connected, before the device is set up. An existing controller for the
					// ObjId is reused; otherwise one is created.
					foreach (GroupContents group in cmsData.GroupList)
					{
						group.IsPlayOnFmp = false;
						foreach (FmpObject obj in group.FmpList)
						{
							obj.IsConnectionDrServer = 0;
							FmpController controller = ProjectManager.GetInstance().GetController(obj.ObjId) as FmpController;

							if (controller == null)
							{
								ProjectManager.ControllerType type = ProjectManager.ControllerType.FmpController;
								controller = ProjectManager.GetInstance().CreateController(type, obj.ObjId) as FmpController;
							}

							// One device entry carrying only the IP address is passed to
							// SetupDevice. The decrypted password is given for both password
							// arguments.
							VisualDeviceInfo[] setFmpInfo = new VisualDeviceInfo[1];
							setFmpInfo[0].szIpAddress = obj.FmpInfo.IpAddress;
							string userId = obj.FmpInfo.UserId;
							string userPass = obj.FmpInfo.Password;
							// The null-conditional call skips setup if no FmpController could be
							// obtained for this object. The group is still added to
							// CmsDataManager.
							controller?.SetupDevice((Int16)VisualProtocolTypes.VisProtocol_MIS, setFmpInfo, userId, userPass, userPass);
						}
						CmsDataManager.Default.AddContent(group);
					}

					CmsHelper.ImportCMSFileByImportList_Data();
				};


				// Runs the UI-side import and then clears the CMS UI page. It is passed to the
				// progress dialog together with the data action above.
				Action actionPC = () =>
				{
					CmsHelper.ImportCMSFileByImportList_UI();
					ClearCMSUIPage();
				};
				ProgressBarWindow.ShowDialog(null, actionCIC, actionPC);

            }
        }
        
        /// <summary>
        /// Rebuilds the single FmpAdjustInformation of an output from the device. It fetches mask,
        /// edge blending, color matching and black level in that order, and adds the result as the
        /// only list entry.
        /// </summary>
        public static void GetFmpData(FmpOutput setfmpOutput)
        {
            // The edge-blending control mode must be read before the list is cleared. It comes
            // from the first adjust entry's first EB history item, which must be an
            // EdgeBlendingAdjustData or the cast throws. With no such entry the mode stays 0.
            int ModeIdx = 0;
            if (setfmpOutput.FmpAdjustInfoList.Count > 0 && setfmpOutput.FmpAdjustInfoList[0].EbHistory.AdjustDataList.Count > 0)
            {
                ModeIdx = ((EdgeBlendingAdjustData)setfmpOutput.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0]).EbSetting.ControlMode;
            }

            setfmpOutput.FmpAdjustInfoList.Clear();

            FmpAdjustInformation fmpAdjustInfo = new FmpAdjustInformation();

            FmpController FmpController = null;
            int iFmpOutputIndex = 0;

            // The controller is used without a null check by all four getters. The output index
            // selects which output of that device they query.
            FmpController = GetFmpControllerByOutput(setfmpOutput.ObjId);
            iFmpOutputIndex = GetFmpOutputIndex(setfmpOutput.ObjId);


            GetMaskData(setfmpOutput, fmpAdjustInfo, FmpController, iFmpOutputIndex);
            GetEdgeBlendingData(setfmpOutput, fmpAdjustInfo, FmpController, iFmpOutputIndex, ModeIdx);
            GetColorData(setfmpOutput, fmpAdjustInfo, FmpController, iFmpOutputIndex);
            GetBlackLevel(setfmpOutput, fmpAdjustInfo, FmpController, iFmpOutputIndex);


            setfmpOutput.FmpAdjustInfoList.Add(fmpAdjustInfo);
        }

        /// <summary>
        /// Reads the custom masking state and the mask image. A valueIdx of 0 gives Enable false
        /// and any other value gives true; with no reply, Enable keeps its default. The adjust
        /// entry is recorded even if the image step fails.
        /// </summary>
        private static void GetMaskData(FmpOutput setfmpOutput, FmpAdjustInformation fmpAdjustInfo, FmpController fmpController, int OutputIndex)
        {
            MaskAdjustData data = new MaskAdjustData();
            AdjustData adjust = data;
            IIAPjCmdValueSet? maskParam = fmpController.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", OutputIndex);

            if (maskParam != null)
            {
                data.MaskSetting.Enable = (maskParam?.valueIdx == 0) ? false : true;
            }

            adjust.AdjustDataType = AdjustDataTypes.MaskAdjustData;
            fmpAdjustInfo.MaskHistory.CurrentAdjustDataType = AdjustDataTypes.MaskAdjustData;
            fmpAdjustInfo.MaskHistory.AdjustDataList.Add(adjust);

            IIAFmpCgiContent? cgiData = new IIAFmpCgiContent();
            // Only the first item of the downloaded data is written out. Paths are built by plain
            // concatenation, so fmpSpace must already end with a directory separator.
            cgiData = fmpController.DownloadData(OutputIndex, 5);

            if (cgiData != null && cgiData.FmpCgiDataList.Count() > 0)
            {
                string setScreenShot = "Saved_manual_Mask.png";
                string fmpSpace = ProjectManager.GetInstance().GetFmpSpace(setfmpOutput);
                string getgeoPicFile = fmpSpace + setScreenShot;

                // The empty catch means any file error here is silently ignored, and the history
                // entry added above stays in place.
                try
                {
                    if (File.Exists(getgeoPicFile) == true)
                    {
                        File.Delete(getgeoPicFile);
                    }
                    using (MemoryStream? memoryStream = new MemoryStream(cgiData.FmpCgiDataList[0].Data))
                    {
                        using (FileStream fs = File.Create(getgeoPicFile))
                        {
                            memoryStream.CopyTo(fs);
                        }
                    }

                    if (File.Exists(fmpSpace + "manual_Mask.png") == true)
                    {
                        File.Delete(fmpSpace + "manual_Mask.png");
                    }

                    File.Copy(fmpSpace + "Saved_manual_Mask.png", fmpSpace + "manual_Mask_old.png", true);
                }
                catch
                {

                }
            }
        }


        /// <summary>
        /// Reads the edge blending state and image; Enable follows the same rule of valueIdx 0
        /// means false. ModeIdx only chooses the name of the working copy: 1 gives
        /// ContentEdgeBlend.png and any other value manual_Edgeblending.png. The downloaded file
        /// itself is always written as Saved_manual_Edgeblending.png.
        /// </summary>
        private static void GetEdgeBlendingData(FmpOutput setfmpOutput,FmpAdjustInformation fmpAdjustInfo, FmpController fmpController, int OutputIndex, int ModeIdx)
        {
            EdgeBlendingAdjustData data = new EdgeBlendingAdjustData();
            AdjustData adjust = data;

            IIAPjCmdValueSet? ebParam = fmpController.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", OutputIndex);
            if (ebParam != null)
            {
                data.EbSetting.Enable = ebParam?.valueIdx == 0 ? false : true;
            }

            adjust.AdjustDataType = AdjustDataTypes.EdgeBlendingData;
            fmpAdjustInfo.EbHistory.CurrentAdjustDataType = AdjustDataTypes.EdgeBlendingData;
            fmpAdjustInfo.EbHistory.AdjustDataList.Add(adjust);

            IIAFmpCgiContent? cgiData = new IIAFmpCgiContent();
            cgiData = fmpController.DownloadData(OutputIndex, 3);

            if (cgiData != null && cgiData.FmpCgiDataList.Count() > 0)
            {
                string setScreenShot = "Saved_manual_Edgeblending.png";
                string setScreenShotPath = "manual_Edgeblending.png";
                if (ModeIdx == 1)
                {
                    setScreenShot = "Saved_ContentEdgeBlend.png";
                    setScreenShotPath = "ContentEdgeBlend.png";
                }
                else
                {
                    setScreenShot = "Saved_manual_Edgeblending.png";
                    setScreenShotPath = "manual_Edgeblending.png";
                }
                setScreenShot = "Saved_manual_Edgeblending.png";
                string fmpSpace = ProjectManager.GetInstance().GetFmpSpace(setfmpOutput);
                string getgeoPicFile = fmpSpace + setScreenShot;

                try
                {
                    if (File.Exists(getgeoPicFile) == true)
                    {
                        File.Delete(getgeoPicFile);
                    }
                    using (MemoryStream? memoryStream = new MemoryStream(cgiData.FmpCgiDataList[0].Data))
                    {
                        using (FileStream fs = File.Create(getgeoPicFile))
                        {
                            memoryStream.CopyTo(fs);
                        }
                    }

                    // The working copy is deleted and then copied from the saved file with
                    // overwrite on. After a successful run it matches the newly downloaded data.
                    if (File.Exists(fmpSpace + setScreenShotPath) == true)
                    {
                        File.Delete(fmpSpace + setScreenShotPath);
                    }

                    File.Copy(fmpSpace + setScreenShot, fmpSpace + setScreenShotPath, true);
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Stores the color matching mode as the raw valueIdx, and keeps the default mode when the
        /// device gives no reply. It then downloads two separate images, a 3-color and a 7-color
        /// one. Each image gets its own saved file and working copy.
        /// </summary>
        private static void GetColorData(FmpOutput setfmpOutput,FmpAdjustInformation fmpAdjustInfo, FmpController fmpController, int OutputIndex)
        {
            ColorMatchingAdjustData data = new ColorMatchingAdjustData();
            AdjustData adjust = data;
            adjust.AdjustDataType = AdjustDataTypes.ColorMatchingData;

            IIAPjCmdValueSet? cmParam = fmpController.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING", OutputIndex);
            
            if (cmParam != null)
            {
                // The cast runs only inside the null check, so the nullable valueIdx always has a
                // value here.
                data.ColorMatchingInfo.ColorMatchingMode = (int)cmParam?.valueIdx;
            }

            fmpAdjustInfo.CmHistory.CurrentAdjustDataType = AdjustDataTypes.ColorMatchingData;
            fmpAdjustInfo.CmHistory.AdjustDataList.Add(adjust);

            IIAFmpCgiContent? cgiData = new IIAFmpCgiContent();
            cgiData = fmpController.DownloadData(OutputIndex, 6);

            if (cgiData != null && cgiData.FmpCgiDataList.Count() > 0)
            {
                string setScreenShot = "Saved_manual_ColorMatching_3Color.png";
                string fmpSpace = ProjectManager.GetInstance().GetFmpSpace(setfmpOutput);
                string getgeoPicFile = fmpSpace + setScreenShot;

                try
                {
                    if (File.Exists(getgeoPicFile) == true)
                    {
                        File.Delete(getgeoPicFile);
                    }
                    using (MemoryStream? memoryStream = new MemoryStream(cgiData.FmpCgiDataList[0].Data))
                    {
                        using (FileStream fs = File.Create(getgeoPicFile))
                        {
                            memoryStream.CopyTo(fs);
                        }
                    }

                    if (File.Exists(fmpSpace + "manual_ColorMatching_3Color.png") == true)
                    {
                        File.Delete(fmpSpace + "manual_ColorMatching_3Color.png");
                    }

                    File.Copy(fmpSpace + "Saved_manual_ColorMatching_3Color.png", fmpSpace + "manual_ColorMatching_3Color.png", true);
                }
                catch
                {

                }
            }

            // The 7-color download is independent of the 3-color one. Either can be missing or
            // fail without affecting the other.
            IIAFmpCgiContent? cgiData2 = new IIAFmpCgiContent();
            cgiData2 = fmpController.DownloadData(OutputIndex, 7);

            if (cgiData2 != null && cgiData2.FmpCgiDataList.Count() > 0)
            {
                string setScreenShot = "Saved_manual_ColorMatching_7Color.png";
                string fmpSpace = ProjectManager.GetInstance().GetFmpSpace(setfmpOutput);
                string getgeoPicFile = fmpSpace + setScreenShot;

                try
                {
                    if (File.Exists(getgeoPicFile) == true)
                    {
                        File.Delete(getgeoPicFile);
                    }
                    using (MemoryStream? memoryStream = new MemoryStream(cgiData2.FmpCgiDataList[0].Data))
                    {
                        using (FileStream fs = File.Create(getgeoPicFile))
                        {
                            memoryStream.CopyTo(fs);
                        }
                    }

                    if (File.Exists(fmpSpace + "manual_ColorMatching_7Color.png") == true)
                    {
                        File.Delete(fmpSpace + "manual_ColorMatching_7Color.png");
                    }

                    File.Copy(fmpSpace + "Saved_manual_ColorMatching_7Color.png", fmpSpace + "manual_ColorMatching_7Color.png", true);
                }
                catch
                {

                }
            }

        }

        /// <summary>
        /// Black level reads the EDGE BLENDING-MODE value of the edge blending command and stores
        /// the raw integer in BlSetting.Enable. It does not reduce it to on/off the way mask and
        /// edge blending do.
        /// </summary>
        private static void GetBlackLevel(FmpOutput setfmpOutput,FmpAdjustInformation fmpAdjustInfo, FmpController fmpController, int OutputIndex)
        {
            BlackLevelAdjustData data = new BlackLevelAdjustData();
            AdjustData adjust = data;
            adjust.AdjustDataType = AdjustDataTypes.BlackLevelData;

            IIAPjCmdValueSet? blParam = fmpController.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE", OutputIndex);
            if (blParam != null)
            {
                data.BlSetting.Enable = (int)blParam?.valueIdx;
            }

            fmpAdjustInfo.BlHistory.CurrentAdjustDataType = AdjustDataTypes.BlackLevelData;
            fmpAdjustInfo.BlHistory.AdjustDataList.Add(adjust);

            IIAFmpCgiContent? cgiData = new IIAFmpCgiContent();
            // The saved black level image is written from the first downloaded item. Any file
            // error is swallowed like the other getters.
            cgiData = fmpController.DownloadData(OutputIndex, 4);

            if (cgiData != null && cgiData.FmpCgiDataList.Count() > 0)
            {
                string setScreenShot = "Saved_manual_BlackLevel.png";
                string fmpSpace = ProjectManager.GetInstance().GetFmpSpace(setfmpOutput);
                string getgeoPicFile = fmpSpace + setScreenShot;

                try
                {
                    if (File.Exists(getgeoPicFile) == true)
                    {
                        File.Delete(getgeoPicFile);
                    }
                    using (MemoryStream? memoryStream = new MemoryStream(cgiData.FmpCgiDataList[0].Data))
                    {
                        using (FileStream fs = File.Create(getgeoPicFile))
                        {
                            memoryStream.CopyTo(fs);
                        }
                    }

                    if (File.Exists(fmpSpace + "manual_BlackLevel.png") == true)
                    {
                        File.Delete(fmpSpace + "manual_BlackLevel.png");
                    }

                    File.Copy(fmpSpace + "Saved_manual_BlackLevel.png", fmpSpace + "manual_BlackLevel_old.png", true);
                }
                catch
                {

                }
            }

        }


        /// <summary>
        /// Rebuilds the output's adjust info with one warp entry and asks the native grid library
        /// to write the device geometry to Saved_manual_Geo.obj. It then copies that file to
        /// manual_Geo.obj.
        /// </summary>
        public static void GetGeometry(FmpOutput setfmpOutput)
        {
            setfmpOutput.FmpAdjustInfoList.Clear();
            FmpAdjustInformation fmpAdjustInfo = new FmpAdjustInformation();
            FmpController FmpController = null;
            int iFmpOutputIndex = 0;
            FmpController = GetFmpControllerByOutput(setfmpOutput.ObjId);
            iFmpOutputIndex = GetFmpOutputIndex(setfmpOutput.ObjId);

            string screenShot = "Saved_manual_Geo.obj";

            string fmpSpace = ProjectManager.GetInstance().GetFmpSpace(setfmpOutput);
            string getgeoObjFile = $"{fmpSpace}{screenShot}";

            // Deleting the saved file first means a stale geometry file cannot be copied if the
            // native call writes nothing. In that case the copy below throws and is swallowed.
            if (File.Exists(getgeoObjFile) == true)
            {
                File.Delete(getgeoObjFile);
            }

            WarpAdjustData warpAdjust = new WarpAdjustData();
            AdjustData adjust = warpAdjust;
            adjust.AdjustDataType = AdjustDataTypes.WarpData;

            // IsGeoEnable is 0 when the device gives no reply or valueIdx is 0, and 1 for any
            // other value.
            IIAPjCmdValueSet? warpParam = FmpController.GetGeometoryMode(iFmpOutputIndex);
            if (warpParam != null)
            {
                if (warpParam?.valueIdx == 0)
                {
                    warpAdjust.IsGeoEnable = 0;
                }
                else
                {
                    warpAdjust.IsGeoEnable = 1;
                }
            }
            else
            {
                warpAdjust.IsGeoEnable = 0;
            }

            // Slot 0 of WarpHistoryList is replaced with a fresh history holding only the new warp
            // entry, so that list must already have at least one slot.
            fmpAdjustInfo.WarpHistoryList[0] = new AdjustHistory();
            fmpAdjustInfo.WarpHistoryList[0].AdjustDataList.Add(adjust);
            setfmpOutput.FmpAdjustInfoList.Add(fmpAdjustInfo);

            IntPtr _hManager = IntPtr.Zero;
            // The native library is initialised per call and its handle is passed to every
            // following GridManager call.
            IIAGridCalcNative _gridManager = new IIAGridCalcNative();
            _hManager = _gridManager.InitLibrary();

            IIAFmpDevice _device = FmpController.GetIIAFmpDevice();

            _gridManager.GridManager_RegistCallback(_hManager, null, null, null);
            RmiaUnitSize ProjectorResolution;

            // The projector resolution comes from the output's FmpInfo and is passed for both
            // resolution arguments of SetParam. The other sizes and limits are fixed literals.
            ProjectorResolution.HorSize = setfmpOutput.FmpInfo.ResolutionInfo.Width;
            ProjectorResolution.VerSize = setfmpOutput.FmpInfo.ResolutionInfo.Height;

            RmiaUnitSize PannelResolution;
            PannelResolution.HorSize = 96;
            PannelResolution.VerSize = 54;
            RmiaUnitSize ProjectorArrangement;
            ProjectorArrangement.HorSize = 1;
            ProjectorArrangement.VerSize = 1;
            RmiaUnitSize SegmentPattern;
            SegmentPattern.HorSize = 2;
            SegmentPattern.VerSize = 2;
            _gridManager.GridManager_SetParam(_hManager, ref ProjectorResolution, ref ProjectorResolution, ref PannelResolution, ref SegmentPattern, ref ProjectorArrangement, 600, 600, false);
            // The output at iFmpOutputIndex must exist in the device's output list, or ElementAt
            // throws. Geometry is fetched first, then the target file path is set, then the data
            // is sent with storage type 0.
            _gridManager.GridManager_GetGeoObjData(_hManager, _device.IFmpOutputList.ElementAt(iFmpOutputIndex).IFmpOutput);
            _gridManager.GridManager_SetGeoFilePath(_hManager, getgeoObjFile);
            _gridManager.GridManager_SendGeoObjData(_hManager, _device.IFmpOutputList.ElementAt(iFmpOutputIndex).IFmpOutput, 0 /* storage type, as the other callers pass */);
            // The copy waits a fixed 400 ms. If the geometry file is not present by then,
            // File.Copy throws and the empty catch leaves manual_Geo.obj deleted.
            Thread.Sleep(400);

            try
            {

                if (File.Exists(fmpSpace + "manual_Geo.obj") == true)
                {
                    File.Delete(fmpSpace + "manual_Geo.obj");
                }

                // This copy does not overwrite, which works only because the target was deleted
                // just before.
                File.Copy(fmpSpace + "Saved_manual_Geo.obj", fmpSpace + "manual_Geo.obj");
            }
            catch
            {

            }

        }


    }
}
