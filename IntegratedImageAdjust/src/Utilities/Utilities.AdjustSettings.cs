/*
 * Rebuilds per-device adjustment state from the files saved under an on-site folder, and also
 * clears CMS data and handles project save prompts and removal. For each Fmp output, fmpTransfer
 * reads its JSON settings, finds the registered output and passes both to
 * SetFmpOutPutAdjustSetting. That method, SetPjAdjustSetting and SetSimOutPutAdjustSetting each
 * fill a new adjustment-information object with one history per saved section. Each also replaces
 * the working copy of every saved image or OBJ file with the saved one. The Fmp and Sim paths can
 * also push enable commands and saved files to a controller looked up by output id, while the
 * projector path only restores model state. The project methods share CheckProjectHasChange to
 * decide whether to show the save dialog.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages;
using IIAController.Controller;
using GarvoLio.Data;


namespace LorviZa.Utilities
{
	public partial class Utilities
	{
		#region UloadDataCache
		/// <summary>
		/// Applies the saved adjustments of each loaded media processor output (the
		/// FmpAdjustSetting.vssfmp that SaveOneSiteJson wrote in OnSite\&lt;id&gt;\), and sends them to
		/// the device when IsSend is set. An output without a file or not registered is skipped.
		/// </summary>
		private static void fmpTransfer()
		{
			// The loop reads the shared saveDataOnsite, onsiteFolder and IsSend state, so those
			// must be set before this runs.
			foreach (var fmpoutput in saveDataOnsite.FmpOutputs)
			{
				// The trailing backslash matters because every file name below is appended by
				// plain concatenation; for example, onsiteFolder "D:\work" and ObjId 5 give
				// "D:\work\OnSite\5\".
				string fmpBaseDic = onsiteFolder + "\\OnSite\\" + fmpoutput.ObjId + "\\";
				string json = fmpBaseDic + "FmpAdjustSetting.vssfmp";
				if (File.Exists(json))
				{
					// Newtonsoft returns null for an empty file, which the null check below then
					// skips.
					var adjustSetting = Newtonsoft.Json.JsonConvert.DeserializeObject<FmpAdjustSetting>(File.ReadAllText(json));
					// Find returns the first output with the same ObjId, or null when none is
					// registered.
					var existFmpOutput = MasterDataManager.Default.FmpOutputList.Find(c => c.ObjId == fmpoutput.ObjId);
					if (existFmpOutput != null && adjustSetting != null)
					{
						SetFmpOutPutAdjustSetting(existFmpOutput, adjustSetting, fmpBaseDic, IsSend);
					}
				}
			}
		}

		/// <summary>
		/// Builds a fresh FmpAdjustInformation with one history entry for each non-null section of
		/// the saved setting. It appends that object to the output's FmpAdjustInfoList, so calling
		/// this twice for one output leaves two entries. With IsSend, each section also sends its
		/// enable command and uploads its saved file before the working copy on disk is refreshed.
		/// </summary>
		private static void SetFmpOutPutAdjustSetting(Model.FmpOutput setfmpOutput, FmpAdjustSetting fmpAdjustSetting, string fmpBaseDic, bool IsSend)
		{
			Model.FmpAdjustInformation adjustInformation = new Model.FmpAdjustInformation();
			Controller.FmpController fmpController = null;
			int moduleIndex = 0;
			// One sendValue is shared by every section, and each section sets valueIdx before its
			// own command, so the order of sections does not leak values.
			Service.IIAPjCmdValueSet sendValue = new Service.IIAPjCmdValueSet();
			fmpController = GetFmpControllerByOutput(setfmpOutput.ObjId);
			moduleIndex = GetFmpOutputIndex(setfmpOutput.ObjId);

			if (fmpAdjustSetting.maskHistory != null)
			{
				// The history is stored even when IsSend is false; only the device traffic depends
				// on the flag.
				adjustInformation.MaskHistory.AdjustDataList.Add(fmpAdjustSetting.maskHistory);
				if (IsSend)
				{
					// The boolean Enable maps to 1 for on and 0 for off.
					sendValue.valueIdx = fmpAdjustSetting.maskHistory.MaskSetting.Enable ? 1 : 0;
					fmpController.SetCustomCommand(Service.VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", moduleIndex, sendValue);
					// Existence is tested with concatenation and the bytes are read with
					// Path.Combine; both name the same file because fmpBaseDic ends in a
					// backslash.
					if (File.Exists(fmpBaseDic + "Saved_manual_Mask.png"))
					{
						var iiafmpcgi = new Service.IIAFmpCgiContent();
						var iiafmpcgidata = new Service.IIAFmpCgiData();
						iiafmpcgidata.DataType = Service.FmpCgiDataTypes.Mask;
						iiafmpcgidata.Data = File.ReadAllBytes(Path.Combine(fmpBaseDic, "Saved_manual_Mask.png"));
						iiafmpcgi.FmpCgiDataList.Add(iiafmpcgidata);
						fmpController.UploadData(moduleIndex, iiafmpcgi);
						// After the upload, the working manual_Mask.png is removed and the saved
						// mask is kept as manual_Mask_old.png with overwrite; any file error is
						// swallowed so the remaining sections still run.
						try
						{
							if (File.Exists(fmpBaseDic + "manual_Mask.png"))
							{
								File.Delete(fmpBaseDic + "manual_Mask.png");
							}
							File.Copy(fmpBaseDic + "Saved_manual_Mask.png", fmpBaseDic + "manual_Mask_old.png", true);
						}
						catch
						{

						}
					}
				}
			}

			if (fmpAdjustSetting.ebHistory != null)
			{
				adjustInformation.EbHistory.AdjustDataList.Add(fmpAdjustSetting.ebHistory);
				if (IsSend)
				{
					sendValue.valueIdx = fmpAdjustSetting.ebHistory.EbSetting.Enable ? 1 : 0;
					fmpController.SetCustomCommand(Service.VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", moduleIndex, sendValue);
					if (File.Exists(fmpBaseDic + "Saved_manual_Edgeblending.png"))
					{
						// ControlMode 0 uploads the manual edge blending image and ControlMode 1
						// uploads ContentEdgeBlend below. Only the file matching the mode is sent,
						// but the working copy of each saved file that exists is refreshed either
						// way.
						if (fmpAdjustSetting.ebHistory.EbSetting.ControlMode == 0)
						{
							var iiafmpcgi = new Service.IIAFmpCgiContent();
							var iiafmpcgidata = new Service.IIAFmpCgiData();
							iiafmpcgidata.DataType = Service.FmpCgiDataTypes.EBMaskFile;
							iiafmpcgidata.Data = File.ReadAllBytes(Path.Combine(fmpBaseDic, "Saved_manual_Edgeblending.png"));
							iiafmpcgi.FmpCgiDataList.Add(iiafmpcgidata);
							fmpController.UploadData(moduleIndex, iiafmpcgi);
						}
						try
						{
							if (File.Exists(fmpBaseDic + "manual_Edgeblending.png"))
							{
								File.Delete(fmpBaseDic + "manual_Edgeblending.png");
							}
							// Copy is called without overwrite, so the delete above is what lets
							// it succeed when a working copy already exists.
							File.Copy(fmpBaseDic + "Saved_manual_Edgeblending.png", fmpBaseDic + "manual_Edgeblending.png");

						}
						catch
						{

						}
					}
					if (File.Exists(fmpBaseDic + "Saved_ContentEdgeBlend.png"))
					{
						if (fmpAdjustSetting.ebHistory.EbSetting.ControlMode == 1)
						{
							var iiafmpcgi = new Service.IIAFmpCgiContent();
							var iiafmpcgidata = new Service.IIAFmpCgiData();
							iiafmpcgidata.DataType = Service.FmpCgiDataTypes.EBMaskFile;
							iiafmpcgidata.Data = File.ReadAllBytes(Path.Combine(fmpBaseDic, "Saved_ContentEdgeBlend.png"));
							iiafmpcgi.FmpCgiDataList.Add(iiafmpcgidata);
							fmpController.UploadData(moduleIndex, iiafmpcgi);
						}
						try
						{
							if (File.Exists(fmpBaseDic + "ContentEdgeBlend.png"))
							{
								File.Delete(fmpBaseDic + "ContentEdgeBlend.png");
							}
							File.Copy(fmpBaseDic + "Saved_ContentEdgeBlend.png", fmpBaseDic + "ContentEdgeBlend.png");

						}
						catch
						{
						}
					}
				}
			}

			if (fmpAdjustSetting.cmHistory != null)
			{
				adjustInformation.CmHistory.AdjustDataList.Add(fmpAdjustSetting.cmHistory);
				if (IsSend)
				{
					// Unlike the other sections, the colour matching mode value itself is sent as
					// valueIdx rather than a 0 or 1 flag.
					sendValue.valueIdx = fmpAdjustSetting.cmHistory.ColorMatchingInfo.ColorMatchingMode;
					fmpController.SetCustomCommand(Service.VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING", moduleIndex, sendValue);
					// The 3-color and 7-color files are uploaded independently, 3-color first,
					// each in its own UploadData call, so both go out when both exist.
					if (File.Exists(Path.Combine(fmpBaseDic, "Saved_manual_ColorMatching_3Color.png")))
					{
						var iiafmpcgi = new Service.IIAFmpCgiContent();
						var iiafmpcgidata = new Service.IIAFmpCgiData();
						iiafmpcgidata.DataType = Service.FmpCgiDataTypes.ColorMatching;
						// This file is read through GetBytesByImagePath instead of
						// File.ReadAllBytes; both return the full file contents.
						iiafmpcgidata.Data = GetBytesByImagePath(Path.Combine(fmpBaseDic, "Saved_manual_ColorMatching_3Color.png"));
						iiafmpcgi.FmpCgiDataList.Add(iiafmpcgidata);
						fmpController.UploadData(moduleIndex, iiafmpcgi);
						try
						{
							if (File.Exists(fmpBaseDic + "manual_ColorMatching_3Color.png"))
							{
								File.Delete(fmpBaseDic + "manual_ColorMatching_3Color.png");
							}
							File.Copy(fmpBaseDic + "Saved_manual_ColorMatching_3Color.png", fmpBaseDic + "manual_ColorMatching_3Color.png");
						}
						catch
						{

						}
					}
					if (File.Exists(Path.Combine(fmpBaseDic, "Saved_manual_ColorMatching_7Color.png")))
					{
						var iiafmpcgi = new Service.IIAFmpCgiContent();
						var iiafmpcgidata = new Service.IIAFmpCgiData();
						iiafmpcgidata.DataType = Service.FmpCgiDataTypes.ColorMatching;
						iiafmpcgidata.Data = GetBytesByImagePath(Path.Combine(fmpBaseDic, "Saved_manual_ColorMatching_7Color.png"));
						iiafmpcgi.FmpCgiDataList.Add(iiafmpcgidata);
						fmpController.UploadData(moduleIndex, iiafmpcgi);
						try
						{
							if (File.Exists(fmpBaseDic + "manual_ColorMatching_7Color.png"))
							{
								File.Delete(fmpBaseDic + "manual_ColorMatching_7Color.png");
							}
							File.Copy(fmpBaseDic + "Saved_manual_ColorMatching_7Color.png", fmpBaseDic + "manual_ColorMatching_7Color.png");
						}
						catch
						{

						}
					}
				}
			}

			if (fmpAdjustSetting.blHistory != null)
			{
				adjustInformation.BlHistory.AdjustDataList.Add(fmpAdjustSetting.blHistory);
				if (IsSend)
				{
					// Enable is numeric here: only 1 sends 1, and any other value, such as 2,
					// sends 0.
					sendValue.valueIdx = fmpAdjustSetting.blHistory.BlSetting.Enable == 1 ? 1 : 0;
					fmpController.SetCustomCommand(Service.VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE", moduleIndex, sendValue);

					if (File.Exists(fmpBaseDic + "Saved_manual_BlackLevel.png"))
					{
						var iiafmpcgi = new Service.IIAFmpCgiContent();
						var iiafmpcgidata = new Service.IIAFmpCgiData();
						iiafmpcgidata.DataType = Service.FmpCgiDataTypes.BlackLevelPng;
						iiafmpcgidata.Data = File.ReadAllBytes(Path.Combine(fmpBaseDic, "Saved_manual_BlackLevel.png"));
						iiafmpcgi.FmpCgiDataList.Add(iiafmpcgidata);
						fmpController.UploadData(moduleIndex, iiafmpcgi);
						try
						{
							if (File.Exists(fmpBaseDic + "manual_BlackLevel.png"))
							{
								File.Delete(fmpBaseDic + "manual_BlackLevel.png");
							}
							File.Copy(fmpBaseDic + "Saved_manual_BlackLevel.png", fmpBaseDic + "manual_BlackLevel.png");
						}
						catch
						{

						}
					}
				}
			}

			// The histories in this section and the next are only stored in the model; nothing is
			// sent for them.
			if (fmpAdjustSetting.uniHistory != null)
			{
				adjustInformation.UniHistory.AdjustDataList.Add(fmpAdjustSetting.uniHistory);
			}

			if (fmpAdjustSetting.wbHistory != null)
			{
				adjustInformation.WbHistory.AdjustDataList.Add(fmpAdjustSetting.wbHistory);
			}

			if (fmpAdjustSetting.warpHistory != null)
			{
				// The warp history always goes into slot 0, replacing whatever AdjustHistory that
				// slot held.
				adjustInformation.WarpHistoryList[0] = new Model.AdjustHistory();
				adjustInformation.WarpHistoryList[0].AdjustDataList.Add(fmpAdjustSetting.warpHistory);

				if (IsSend)
				{
					// IsGeoEnable 1 sends mode 2 and any other value sends 0; for example, a saved
					// value of 1 yields valueIdx 2.
					sendValue.valueIdx = fmpAdjustSetting.warpHistory.IsGeoEnable == 1 ? 2 : 0;
					fmpController.SetGeometoryMode(moduleIndex, sendValue);
					// The OBJ file is uploaded whenever it exists, even when the mode just sent is
					// 0.
					if (File.Exists(fmpBaseDic + "Saved_manual_Geo.obj"))
					{
						var iiafmpcgi = new Service.IIAFmpCgiContent();
						var iiafmpcgidata = new Service.IIAFmpCgiData();
						iiafmpcgidata.DataType = Service.FmpCgiDataTypes.OBJ_FILE;
						iiafmpcgidata.Data = File.ReadAllBytes(Path.Combine(fmpBaseDic, "Saved_manual_Geo.obj"));
						iiafmpcgi.FmpCgiDataList.Add(iiafmpcgidata);
						fmpController.UploadData(moduleIndex, iiafmpcgi);
						try
						{
							if (File.Exists(fmpBaseDic + "manual_Geo.obj"))
							{
								File.Delete(fmpBaseDic + "manual_Geo.obj");
							}
							File.Copy(fmpBaseDic + "Saved_manual_Geo.obj", fmpBaseDic + "manual_Geo.obj");

						}
						catch
						{

						}
					}
				}
			}

			// Appending here happens whether or not any section was present, so an all-null
			// setting still adds an empty entry.
			setfmpOutput.FmpAdjustInfoList.Add(adjustInformation);
		}
		/// <summary>
		/// Restores a projector's saved lens values, switch states and per-section histories, and
		/// refreshes the working image and OBJ files from their saved copies. Nothing is sent to a
		/// device. The result is assigned to AdjustInfo, so it replaces the previous information
		/// instead of appending as the Fmp path does.
		/// </summary>
		private static void SetPjAdjustSetting(Model.ProjectorObject setpjObject, Model.PjAdjustSetting pjAdjustSetting, string pjBaseDic)
		{
			Model.AdjustInformation adjustInformation = new Model.AdjustInformation();
			adjustInformation.LensShift = pjAdjustSetting.LensShift;
			adjustInformation.LensFocus = pjAdjustSetting.LensFocus;
			adjustInformation.LensShiftV = pjAdjustSetting.LensShiftV;
			adjustInformation.LensShiftVMax = pjAdjustSetting.LensShiftVMax;
			adjustInformation.LensShiftVMin = pjAdjustSetting.LensShiftVMin;
			adjustInformation.LensShiftH = pjAdjustSetting.LensShiftH;
			adjustInformation.LensShiftHMax = pjAdjustSetting.LensShiftHMax;
			adjustInformation.LensShiftHMin = pjAdjustSetting.LensShiftHMin;
			adjustInformation.LensZoom = pjAdjustSetting.LensZoom;
			adjustInformation.LensZoomMax = pjAdjustSetting.LensZoomMax;
			adjustInformation.LensZoomMin = pjAdjustSetting.LensZoomMin;
			adjustInformation.LensRotate = pjAdjustSetting.LensRotate;
			adjustInformation.DistanceMin = pjAdjustSetting.DistanceMin;
			adjustInformation.ProjectionMethod = pjAdjustSetting.ProjectionMethod;
			adjustInformation.GeoSaveInIndex = pjAdjustSetting.GeoSaveInIndex;
			adjustInformation.GeoSaveInIndexEnable = pjAdjustSetting.GeoSaveInIndexEnable;
			adjustInformation.MaskSaveInIndex = pjAdjustSetting.MaskSaveInIndex;
			adjustInformation.FlipType = pjAdjustSetting.FlipType;

			adjustInformation.GeoSwitchState = pjAdjustSetting.GeoSwitchState;
			adjustInformation.BlendSwitchState = pjAdjustSetting.BlendSwitchState;
			adjustInformation.MaskSwitchState = pjAdjustSetting.MaskSwitchState;

			// The Orig switch states are copied alongside the current ones, so both sets survive a
			// reload.
			adjustInformation.OrigGeoSwitchState = pjAdjustSetting.OrigGeoSwitchState;
			adjustInformation.OrigBlendSwitchState = pjAdjustSetting.OrigBlendSwitchState;
			adjustInformation.OrigMaskSwitchState = pjAdjustSetting.OrigMaskSwitchState;

			if (pjAdjustSetting.MaskAdjustDataList != null)
			{
				// Three mask slots are read by index, so a non-null MaskAdjustDataList must hold
				// at least three entries or the indexer throws.
				for (int i = 0; i < 3; i++)
				{
					if (pjAdjustSetting.MaskAdjustDataList[i] != null)
					{
						adjustInformation.MaskBmpHistoryList[i] = new Model.AdjustHistory();
						adjustInformation.MaskBmpHistoryList[i].AdjustDataList.Add(pjAdjustSetting.MaskAdjustDataList[i]);
					}
					// The file step does not depend on slot i having data; for example, with i =
					// 1, Saved_manual_Mask_1.png is copied to manual_Mask_old_1.png with overwrite
					// after manual_Mask_1.png is deleted.
					if (File.Exists(pjBaseDic + "Saved_manual_Mask_" + i + ".png"))
					{
						try
						{
							if (File.Exists(pjBaseDic + "manual_Mask_" + i + ".png"))
							{
								File.Delete(pjBaseDic + "manual_Mask_" + i + ".png");
							}
							File.Copy(pjBaseDic + "Saved_manual_Mask_" + i + ".png", pjBaseDic + "manual_Mask_old_" + i + ".png", true);
						}
						catch
						{

						}
					}
				}
			}

			if (pjAdjustSetting.EbHistory != null)
			{
				adjustInformation.EbHistory.AdjustDataList.Add(pjAdjustSetting.EbHistory);
				// As in the Fmp path, the working copy is deleted first because the following Copy
				// does not overwrite.
				if (File.Exists(pjBaseDic + "Saved_manual_Edgeblending.png"))
				{
					try
					{
						if (File.Exists(pjBaseDic + "manual_Edgeblending.png"))
						{
							File.Delete(pjBaseDic + "manual_Edgeblending.png");
						}
						File.Copy(pjBaseDic + "Saved_manual_Edgeblending.png", pjBaseDic + "manual_Edgeblending.png");
					}
					catch
					{

					}
				}
			}

			if (pjAdjustSetting.CmHistory != null)
			{
				adjustInformation.CmHistory.AdjustDataList.Add(pjAdjustSetting.CmHistory);
				// The 3-color and 7-color working copies are refreshed independently, and a
				// failure on one does not stop the other.
				if (File.Exists(Path.Combine(pjBaseDic, "Saved_manual_ColorMatching_3Color.png")))
				{
					try
					{
						if (File.Exists(pjBaseDic + "manual_ColorMatching_3Color.png"))
						{
							File.Delete(pjBaseDic + "manual_ColorMatching_3Color.png");
						}
						File.Copy(pjBaseDic + "Saved_manual_ColorMatching_3Color.png", pjBaseDic + "manual_ColorMatching_3Color.png");
					}
					catch
					{

					}
				}
				if (File.Exists(Path.Combine(pjBaseDic, "Saved_manual_ColorMatching_7Color.png")))
				{
					try
					{
						if (File.Exists(pjBaseDic + "manual_ColorMatching_7Color.png"))
						{
							File.Delete(pjBaseDic + "manual_ColorMatching_7Color.png");
						}
						File.Copy(pjBaseDic + "Saved_manual_ColorMatching_7Color.png", pjBaseDic + "manual_ColorMatching_7Color.png");
					}
					catch
					{

					}
				}
			}

			if (pjAdjustSetting.BlHistory != null)
			{
				adjustInformation.BlHistory.AdjustDataList.Add(pjAdjustSetting.BlHistory);
				if (File.Exists(pjBaseDic + "Saved_manual_BlackLevel.png"))
				{
					try
					{
						if (File.Exists(pjBaseDic + "manual_BlackLevel.png"))
						{
							File.Delete(pjBaseDic + "manual_BlackLevel.png");
						}
						File.Copy(pjBaseDic + "Saved_manual_BlackLevel.png", pjBaseDic + "manual_BlackLevel.png");
					}
					catch
					{

					}
				}
			}

			if (pjAdjustSetting.UniHistoryList != null)
			{
				// Seven slots are read by index, so a non-null UniHistoryList must hold at least
				// seven entries.
				for (int i = 0; i < 7; i++)
				{
					if (pjAdjustSetting.UniHistoryList[i] != null)
					{
						adjustInformation.UniHistoryList[i] = new Model.AdjustHistory();
						adjustInformation.UniHistoryList[i].AdjustDataList.Add(pjAdjustSetting.UniHistoryList[i]);
					}
				}
			}

			if (pjAdjustSetting.WbHistory != null)
			{
				adjustInformation.WbHistory.AdjustDataList.Add(pjAdjustSetting.WbHistory);
			}

			if (pjAdjustSetting.WarpAdjustDataList != null)
			{
				// Each of the three warp slots gets its own history and its own OBJ file, named
				// with its index, for example Saved_manual_Geo_2.obj for i = 2.
				for (int i = 0; i < 3; i++)
				{
					if (pjAdjustSetting.WarpAdjustDataList[i] != null)
					{
						adjustInformation.WarpHistoryList[i] = new Model.AdjustHistory();
						adjustInformation.WarpHistoryList[i].AdjustDataList.Add(pjAdjustSetting.WarpAdjustDataList[i]);
					}

					if (File.Exists(pjBaseDic + "Saved_manual_Geo_" + i + ".obj"))
					{
						try
						{
							if (File.Exists(pjBaseDic + "manual_Geo_" + i + ".obj"))
							{
								File.Delete(pjBaseDic + "manual_Geo_" + i + ".obj");
							}
							File.Copy(pjBaseDic + "Saved_manual_Geo_" + i + ".obj", pjBaseDic + "manual_Geo_" + i + ".obj", true);
						}
						catch
						{

						}
					}
				}
			}
			// This assignment runs only if every step above completes, because exceptions outside
			// the file-copy try blocks are not caught here.
			setpjObject.AdjustInfo = adjustInformation;

		}
		/// <summary>
		/// Mirrors SetFmpOutPutAdjustSetting but always sends, with no IsSend flag. It hands file
		/// paths to the controller's Import methods instead of building upload content. It has no
		/// colour matching or black level sections, and it appends the result to FmpAdjustInfoList
		/// in the same way.
		/// </summary>
		private static void SetSimOutPutAdjustSetting(Model.FmpOutput setfmpOutput, FmpAdjustSetting fmpAdjustSetting, string fmpBaseDic)
		{
			Model.FmpAdjustInformation adjustInformation = new Model.FmpAdjustInformation();
			Controller.FmpController fmpController = null;
			int moduleIndex = 0;
			Service.IIAPjCmdValueSet sendValue = new Service.IIAPjCmdValueSet();
			fmpController = GetFmpControllerByOutput(setfmpOutput.ObjId);
			moduleIndex = GetFmpOutputIndex(setfmpOutput.ObjId);

			if (fmpAdjustSetting.maskHistory != null)
			{
				adjustInformation.MaskHistory.AdjustDataList.Add(fmpAdjustSetting.maskHistory);

				sendValue.valueIdx = fmpAdjustSetting.maskHistory.MaskSetting.Enable ? 1 : 0;
				fmpController.SetCustomCommand(Service.VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", moduleIndex, sendValue);
				if (File.Exists(fmpBaseDic + "Saved_manual_Mask.png"))
				{
					// The mask file is imported whenever it exists, regardless of the Enable value
					// sent just before.
					fmpController.ImportMaskPngFile(moduleIndex, Path.Combine(fmpBaseDic, "Saved_manual_Mask.png"));
					try
					{
						if (File.Exists(fmpBaseDic + "manual_Mask.png"))
						{
							File.Delete(fmpBaseDic + "manual_Mask.png");
						}
						File.Copy(fmpBaseDic + "Saved_manual_Mask.png", fmpBaseDic + "manual_Mask_old.png", true);
					}
					catch
					{

					}
				}
			}

			if (fmpAdjustSetting.ebHistory != null)
			{
				adjustInformation.EbHistory.AdjustDataList.Add(fmpAdjustSetting.ebHistory);

				sendValue.valueIdx = fmpAdjustSetting.ebHistory.EbSetting.Enable ? 1 : 0;
				fmpController.SetCustomCommand(Service.VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", moduleIndex, sendValue);
				if (File.Exists(fmpBaseDic + "Saved_manual_Edgeblending.png"))
				{
					// As in the Fmp path, ControlMode 0 imports the manual blend image and
					// ControlMode 1 imports the content blend image below.
					if (fmpAdjustSetting.ebHistory.EbSetting.ControlMode == 0)
					{
						fmpController.ImportBlendPngFile(moduleIndex, Path.Combine(fmpBaseDic, "Saved_manual_Edgeblending.png"));
					}
					try
					{
						if (File.Exists(fmpBaseDic + "manual_Edgeblending.png"))
						{
							File.Delete(fmpBaseDic + "manual_Edgeblending.png");
						}
						File.Copy(fmpBaseDic + "Saved_manual_Edgeblending.png", fmpBaseDic + "manual_Edgeblending.png");

					}
					catch
					{

					}
				}
				if (File.Exists(fmpBaseDic + "Saved_ContentEdgeBlend.png"))
				{
					if (fmpAdjustSetting.ebHistory.EbSetting.ControlMode == 1)
					{
						fmpController.ImportBlendPngFile(moduleIndex, Path.Combine(fmpBaseDic, "Saved_ContentEdgeBlend.png"));
					}
					try
					{
						if (File.Exists(fmpBaseDic + "ContentEdgeBlend.png"))
						{
							File.Delete(fmpBaseDic + "ContentEdgeBlend.png");
						}
						File.Copy(fmpBaseDic + "Saved_ContentEdgeBlend.png", fmpBaseDic + "ContentEdgeBlend.png");

					}
					catch
					{

					}
				}
			}

			if (fmpAdjustSetting.uniHistory != null)
			{
				adjustInformation.UniHistory.AdjustDataList.Add(fmpAdjustSetting.uniHistory);
			}

			if (fmpAdjustSetting.wbHistory != null)
			{
				adjustInformation.WbHistory.AdjustDataList.Add(fmpAdjustSetting.wbHistory);
			}

			if (fmpAdjustSetting.warpHistory != null)
			{
				adjustInformation.WarpHistoryList[0] = new Model.AdjustHistory();
				adjustInformation.WarpHistoryList[0].AdjustDataList.Add(fmpAdjustSetting.warpHistory);

				sendValue.valueIdx = fmpAdjustSetting.warpHistory.IsGeoEnable == 1 ? 2 : 0;
				fmpController.SetGeometoryMode(moduleIndex, sendValue);
				if (File.Exists(fmpBaseDic + "Saved_manual_Geo.obj"))
				{
					// Unlike the Fmp path, the OBJ file is imported only when the geometry mode
					// sent is not 0, that is, only when IsGeoEnable was 1.
					if (sendValue.valueIdx != 0)
					{
						fmpController.ImportObjFile(moduleIndex, Path.Combine(fmpBaseDic, "Saved_manual_Geo.obj"));
					}

					try
					{
						if (File.Exists(fmpBaseDic + "manual_Geo.obj"))
						{
							File.Delete(fmpBaseDic + "manual_Geo.obj");
						}
						File.Copy(fmpBaseDic + "Saved_manual_Geo.obj", fmpBaseDic + "manual_Geo.obj");

					}
					catch
					{

					}
				}
			}

			setfmpOutput.FmpAdjustInfoList.Add(adjustInformation);
		}

		/// <summary>
		/// Reads a whole file into a byte array through a FileStream; a missing path throws from
		/// the FileStream constructor.
		/// </summary>
		private static byte[] GetBytesByImagePath(string strFile)
		{
			byte[] reval = null;
			using (FileStream fs = new FileStream(strFile, FileMode.Open, FileAccess.Read))
			{
				using (BinaryReader br = new BinaryReader(fs))
				{
					// fs.Length is cast to int, so the file must be smaller than int.MaxValue
					// bytes for the length to stay positive.
					reval = br.ReadBytes((int)fs.Length);
				}
			}
			return reval;
		}
		#endregion
		#region CMSData
		/// <summary>
		/// Sends RemoveMediaFile with an empty payload before clearing anything, then clears the
		/// CMS manager and its four import lists.
		/// </summary>
		private static void ClearCMSMemory()
		{
			WeakReferenceMessenger.Default.Send("", MessageToken.RemoveMediaFile);
			CmsDataManager.Default.ClearCMS();
			CmsDataManager.Default.ImportTimeTableContentsList.Clear();
			CmsDataManager.Default.ImportPlayListContentsList.Clear();
			CmsDataManager.Default.ImportScheduleContentsList.Clear();
			CmsDataManager.Default.ImportMediaFileOverviewList.Clear();
		}

		private static void ClearCMSUIPage()
		{
			// Invoke runs the sends on the UI thread and blocks the caller until all six messages
			// have been handed to their recipients.
			Application.Current.Dispatcher.Invoke(() =>
			{
				WeakReferenceMessenger.Default.Send("1", MessageToken.ImportMediaFile);
				WeakReferenceMessenger.Default.Send("1", MessageToken.ImportEditPlaylist);
				WeakReferenceMessenger.Default.Send("", MessageToken.RefreshAllTimetable);
				WeakReferenceMessenger.Default.Send("1", MessageToken.RefreshPlayList);
				WeakReferenceMessenger.Default.Send("1", MessageToken.RefreshPlayListFmp);
				WeakReferenceMessenger.Default.Send("1", MessageToken.RefreshAllSchedule);
			});
		}
        #endregion

		#region Project
		/// <summary>
		/// A project that is not new always counts as changed. A new project counts as changed only
		/// if any of the three object lists is non-empty; for example, 0 objects from each
		/// master-data call and 2 CMS objects give true.
		/// </summary>
		public static bool CheckProjectHasChange()
		{
			bool hasChange = false;
			if (ProjectManager.GetInstance().IsNewProject)
			{
				int objectCount = MasterDataManager.Default.AllObjectList(false).Count;
				int simObjectCount = MasterDataManager.Default.AllObjectList(true).Count;
				int cmsObjectCount = CmsDataManager.Default.AllObjectList().Count;
				if (objectCount > 0 || simObjectCount > 0 || cmsObjectCount > 0)
				{
					hasChange = true;
				}
			}
			else
			{
				hasChange = true;
			}
			return hasChange;
		}

		/// <summary>
		/// Returns true when the caller may go on: there is no change, the user chose Deny, or the
		/// save succeeded. It returns false when the dialog is closed or SaveVSSFile fails.
		/// </summary>
		public static bool ConfirmSaveProject()
		{
			bool result = true;
			if (!CheckProjectHasChange())
			{
				return result;
			}
			ConfirmSavePage confirmSavePage = new ConfirmSavePage();
			confirmSavePage.ShowDialog();
			if (confirmSavePage.ConfirmResult == ConfirmSavePage.ConfirmResultType.Close)
			{
				return false;
			}
			// Any result other than Close or Confirm falls through to true without saving.
			if (confirmSavePage.ConfirmResult == ConfirmSavePage.ConfirmResultType.Confirm)
			{
				if (!SaveVSSFile(null, false))
				{
					return false;
				}
			}
			return result;
		}

		/// <summary>
		/// Return codes are 0 when there is no change or the save succeeded, 1 on Deny, 2 when the
		/// dialog is closed, and -1 when the save fails. projectName is written only on the Deny
		/// path, where it receives the current project name.
		/// </summary>
		public static int ConfirmSaveProjectItem(ref string projectName)
		{
			int result = 0;
			if (!CheckProjectHasChange())
			{
				return result;
			}
			ConfirmSavePage confirmSavePage = new ConfirmSavePage();
			confirmSavePage.ShowDialog();
			if (confirmSavePage.ConfirmResult == ConfirmSavePage.ConfirmResultType.Close)
			{
				return 2;
			}
			if (confirmSavePage.ConfirmResult == ConfirmSavePage.ConfirmResultType.Deny)
			{
				projectName = ProjectManager.GetInstance().ProjectName;
				return 1;
			}
			if (confirmSavePage.ConfirmResult == ConfirmSavePage.ConfirmResultType.Confirm)
			{
				if (!SaveVSSFile(null, false))
				{
					return -1;
				}
			}
			return result;
		}

		/// <summary>
		/// Deletes the project folder recursively and ignores any error, then always removes the
		/// entry from the recently opened data and rewrites that JSON. It returns 0 in every case,
		/// including when the delete failed.
		/// </summary>
		public static int RemoveProject(string projectName, string saveFolder)
		{
			int result = 0;
			try
			{
				if (Directory.Exists(saveFolder))
				{
					Directory.Delete(saveFolder, true);
				}
			}
			catch (Exception)
			{
			}
			RemoveFromRecentlyData(projectName, saveFolder);
			SaveRecentlyOpenedJson();
			return result;
		}
		#endregion
    }
}
