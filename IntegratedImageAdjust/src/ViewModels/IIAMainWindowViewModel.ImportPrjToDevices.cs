/*
 * Imports a project file of per-device adjustment data into either a single projector or a single
 * FMP output, and can also build FMP device objects from such a file. For a projector,
 * ImportPrj4Projector asks before overwriting and loads the file. It then checks that the file
 * names exactly one projector whose model IDs match the selected, connected device, and sends
 * geometry, blending, masking and colour under a progress dialog. For an FMP output, ImportPrj4Fmp
 * runs CheckFmpoutputBeforeImportPrj for the target and model, then CheckFileBeforeImportPrj for
 * the file content and its referenced data files, before SendSettingToFmpOutput sets each mode and
 * uploads each data file. Each data file path in the file is resolved through GetPrjDataFilePath,
 * which refuses paths outside the project file's folder. AddFmpWithPrjs connects to each address
 * in the file, groups entries by MAC address into FMP objects and sets up one controller per
 * group.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.Views.Windows;
using SharpCompress.Archives;
using SharpCompress.Archives.Rar;
using SharpCompress.Archives.Zip;
using SharpCompress.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Timers;
using System.Windows;

namespace LorviZa.ViewModels
{
    public partial class IIAMainWindowViewModel : BasePageViewModel
    {
        /// <summary>
        /// Imports a project file into the projector selected in the device tree. Each check runs
        /// only while ret is still 0, so the first failure shows one error dialog and every later
        /// step is skipped. The caller gets -1 on cancel or a failed check, the loader's own code
        /// if loading fails, and otherwise the value the send action stores in ret.
        /// </summary>
        private int ImportPrj4Projector(string filePath)
        {
            int ret = 0;

            ProjectorObject prjObject = null;

            // 提示用户将会覆盖升级
            var result = MessageBoxWindow.ShowDialog(null, LanguageUtils.GetLanguageText(@"WM_O_OCD_PJ_Title"), LanguageUtils.GetLanguageText(@"WM_O_OCD_PJ_Content"), LanguageUtils.GetLanguageText(@"GL_Continue"), LanguageUtils.GetLanguageText(@"GL_Cancel"));
            // Any dialog result other than true, including null, cancels the import with -1 and
            // shows no error dialog.
            if (result != true)
            {
                return -1;
            }

            // 加载PRJS文件
            PrjsConfig? geoPrjFile = null;
            // On failure ret keeps the loader's non-zero code and geoPrjFile must not be used;
            // every later check is guarded by ret == 0.
            ret = GeoPrjFileUtils.LoadFile(filePath, out geoPrjFile);
            if (ret != 0)
            {
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileImportError_PrjsErrorCode);
            }

            // 检查PRJS文件的投影仪IP列表中IP数量是否为1
            if (ret == 0)
            {
                // The file must list exactly one projector, because entry 0 is used both for the
                // model check and for the send below.
                if (geoPrjFile.PROJECTOR_ADDRESS == null || geoPrjFile.PROJECTOR_ADDRESS.Count != 1)
                {
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileImportError_PrjsErrorCode);
                    ret = -1;
                }
            }

            // 检查目标投影仪是否为当前选中/单机/投影仪
            if (ret == 0)
            {
                // A selection that is not a projector casts to null; IsOneSite must also be true
                // for the import to continue.
                prjObject = GetSelectDeviceInTree() as ProjectorObject;
                if (prjObject == null || IsOneSite == false)
                {
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileImportError_Prj_PJErrorCode);
                    ret = -1;
                }
            }

            // This block is entered even when an earlier check failed, as long as a projector is
            // selected, so each step inside repeats the ret == 0 guard.
            if (prjObject != null)
            {
                // 检查prjObject投影仪连接状态
                if (ret == 0)
                {
                    // A missing controller skips the connection check instead of failing it. The
                    // status is refreshed before it is read, and any ConnectStatus other than 0
                    // counts as not connected.
                    ProjectorController prjController = ProjectManager.GetInstance().GetController(prjObject.ObjId) as ProjectorController;
                    if (prjController != null)
                    {
                        prjController.UpdateConnectStatus();
                        if (prjController.PjStatus.ConnectStatus != 0)
                        {
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.PJ_ConnectionErrorCode);
                            ret = -1;
                        }
                    }
                }

                // 检查PRJS中投影仪的机种是否与prjObject的机种一致
                if (ret == 0 && geoPrjFile.PROJECTOR_ADDRESS != null)
                {
                    PrjsListItem prjsListItem = geoPrjFile.PROJECTOR_ADDRESS[0];
                    // 兼容gmp设备在幻景上加载render投影矩阵的需求
                    uint projectorMajorId = prjObject.ProjectorInfo.MajorId;
                    // The device's major ID has 256 added when it is 80 or less before comparing:
                    // for example 5 is compared as 261, while 81 is compared unchanged.
                    if (projectorMajorId <= 80)
                    {
                        projectorMajorId += 256;
                    }
                    // 兼容gmp设备在幻景上加载render投影矩阵的需求
                    uint projectorMinorId = prjObject.ProjectorInfo.MinorId;
                    // A minor ID up to 0x20 has its decimal digits rewritten as hex digits, then
                    // ExtId times 0x20 is added. For example 21 becomes 2*0x10+1 = 0x21, and with
                    // ExtId 1 the result is 0x41. Larger values are compared unchanged.
                    if (projectorMinorId <= 0x20)
                    {
                        projectorMinorId = projectorMinorId / 10 * 0x10 + projectorMinorId % 10;
                        projectorMinorId += prjObject.ProjectorInfo.ExtId * 0x20;
                    }
                    // Both adjusted IDs must equal the file entry's Major and Minor, otherwise the
                    // file is rejected with the project file error.
                    if (prjsListItem.PROJECTOR.Major != projectorMajorId || prjsListItem.PROJECTOR.Minor != projectorMinorId)
                    {
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileImportError_PrjsErrorCode);
                        ret = -1;
                    }
                }

                // 下载设定值到投影仪
                if (ret == 0 && geoPrjFile.PROJECTOR_ADDRESS != null)
                {
                    // ret is captured by the action so the completion callback can show an error
                    // when a send step failed; SendSettingToProjector stops at the first step that
                    // does not return 0.
                    ProgressBarWindow.ShowDialog(null, () =>//执行
                    {
                        ret = SendSettingToProjector(prjObject.ObjId, geoPrjFile.PROJECTOR_ADDRESS[0]);
                    }, () =>//执行完成
                    {
                        if (ret != 0)
                        {
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileImportError_PrjsErrorCode);
                        }
                    });
                }
            }

            return ret;
        }

        /// <summary>
        /// Imports a project file into the FMP output shown in the right floating panel. The checks
        /// run in order: target and model, then the file and its data files, then model against
        /// resolution for entry 0. The first failing check returns -1.
        /// </summary>
        private int ImportPrj4Fmp(string filePath)
        {
            int ret = 0;
            string resolutionInfo;
            GeoPrjFile geoPrjFile = new GeoPrjFile();

            // 检查于选中FMP的型号及分辨率是否为当前选中/单机
            ret = CheckFmpoutputBeforeImportPrj(filePath, out var fmpOutput, out resolutionInfo);
            if (ret == 0)
            {
                // 检查是否能正确读取PRJS文件
                ret = CheckFileBeforeImportPrj(filePath, out geoPrjFile);
            }

            if (ret == 0)
            {
                GeoPrjFileFmp geoPrjFileFmp = geoPrjFile.Projector[0];
                // Only entry 0 is checked. It must have Major 80 with Minor 36 for FullHD, 38 for
                // WUXGA or 48 for 4KUHD, matched against the resolution name read from the output.
                // For example, Minor 38 with a 4KUHD output is rejected.
                if (!(geoPrjFileFmp.Major == 80 && ((geoPrjFileFmp.Minor == 36 && resolutionInfo == "FullHD") || (geoPrjFileFmp.Minor == 38 && resolutionInfo == "WUXGA") || (geoPrjFileFmp.Minor == 48 && resolutionInfo == "4KUHD"))))
                {
                    MessageBoxWindow.ShowErrorDialog(null,ErrorCode.C_FileImportError_PrjsErrorCode);
                    ret = -1;
                }
            }

            // The project file's folder is the base against which every relative data file path in
            // the file is resolved.
            var directory = Directory.GetParent(filePath);

            // Sent only when every check passed (a refused check, a cancel or no output chosen
            // leaves ret at -1).
            if (ret == 0 && directory != null)
            {

                // singlePrj is true, so entry 0 is sent whatever its address. The returned ret
                // reflects only the checks, not the send, and the completion callback does
                // nothing.
                ProgressBarWindow.ShowDialog(null, () => SendSettingToFmpOutput(fmpOutput, geoPrjFile, directory.FullName, true),
                ()=>
                {

                });
            }
            return ret;
        }

        /// <summary>
        /// Finds the FMP output to import into and reads its resolution name. A missing file or a
        /// cancelled prompt returns -1 with no dialog. No shown FMP output, IsOneSite false or
        /// empty model information returns -1 after an error dialog. The out values are only
        /// meaningful when 0 is returned.
        /// </summary>
        private int CheckFmpoutputBeforeImportPrj(string filePath, out FmpOutput fmpOutput, out string resolutionInfo)
        {
            int ret = 0;
            FmpController? fmpController = null;
            int fmpOutputIndex = 0;

            // The out parameters must be assigned on every path, so they are set to null and empty
            // before any early return.
            fmpOutput = null!;
            resolutionInfo = "";

            //投影矩阵文件不存在 返回-1
            if (!File.Exists(filePath))
            {
                return -1;
            }

            // The target comes from the device shown in the right floating panel, not from the
            // tree selection used for projectors.
            var rightFloatingWindowViewModel = IntegratedImageAdjust.App.GetService<RightFloatingWindowViewModel>();
            string deviceId = string.Empty;
            if (rightFloatingWindowViewModel != null)
            {
                //展示的设备id
                deviceId = rightFloatingWindowViewModel.ShowDeviceId;
                if (!string.IsNullOrEmpty(deviceId)) {
                    // Only an FmpOutput is accepted; any other object, or null, leaves fmpOutput
                    // null so the check below fails.
                    BaseObject? baseObject = IIAController.Controller.MasterDataManager.Default.GetObject(deviceId);
                    if (baseObject is FmpOutput)
                    {
                        fmpOutput = baseObject as FmpOutput;
                        fmpOutputIndex = GetFmpOutputIndex(deviceId);
                        fmpController = GetFmpControllerByOutput(deviceId);
                    }
                }
            }
            
            if (IsOneSite == false || fmpOutput == null)
            { 
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileImportError_PrjErrorCode);
                return -1;
            }

            // A missing controller skips the query; either way a null or empty valueName is
            // reported as a communication failure.
            IIAPjCmdValueSet fmpModelInfo = new IIAPjCmdValueSet();
            if (fmpController != null)
            {
                fmpController.GetFmpModelInfo(fmpOutputIndex, ref fmpModelInfo);
            }
            if (string.IsNullOrEmpty(fmpModelInfo.valueName))
            {
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_CommunicationErrorCode);
                return -1;
            }

            // valueName is the resolution name that the caller compares with the file entry's
            // Minor ID.
            resolutionInfo = fmpModelInfo.valueName;

            // 提示用户将会覆盖升级
            bool? result = MessageBoxWindow.ShowDialog(null, LanguageUtils.GetLanguageText(@"WM_OnSite_OCD_Title"), LanguageUtils.GetLanguageText(@"WM_OnSite_OCD_Content"), LanguageUtils.GetLanguageText(@"GL_Continue"), LanguageUtils.GetLanguageText(@"GL_Cancel"));
            if (result != true)
            {
                return -1;
            }


            return ret;
        }

        /// <summary>
        /// Validates a project file for FMP import and returns it through geoPrjFile. The file must
        /// pass the node-key check, load and list at least one entry. Every entry must then carry
        /// all five nodes (geometry, edge blending, black level, masking, colour matching), and
        /// each referenced data file must resolve inside the project folder and exist. Each failure
        /// shows one error dialog and returns -1.
        /// </summary>
        private int CheckFileBeforeImportPrj(string filePath, out GeoPrjFile geoPrjFile)
        {
            int ret = 0;

            geoPrjFile = new GeoPrjFile();

            // 通过ProjectIndividual节点检查文件是否正确
            ret = GeoPrjFileUtils.CheckLoadFileByNodeKey(filePath);
            if (ret != 0)
            {
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileImportError_PrjsErrorCode);
                return -1;
            }

            // 加载文件到投影矩阵数据(GeoPrjFile)中
            ret = GeoPrjFileUtils.LoadFile(filePath, out geoPrjFile);
            if (ret != 0)
            {
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileImportError_PrjsErrorCode);
                return -1;
            }

            // 检查投影仪数量是否大于0
            if (geoPrjFile.Projector.Count <= 0)
            {
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileImportError_PrjsErrorCode);
                return -1;
            }

            // If the parent folder cannot be determined, the per-entry checks are skipped and the
            // loaded file is accepted.
            var directory = Directory.GetParent(filePath);
            if (directory != null)
            {
                string directoryName = directory.FullName;

                // 检查数据是否完整
                foreach (GeoPrjFileFmp geoPrjFileFmp in geoPrjFile.Projector)
                {
                    // For each node, a present node with a non-empty path whose file is missing or
                    // lies outside the folder gives a path error. An absent node fails the first
                    // test and then gives a file format error. An empty path is accepted.
                    if (geoPrjFileFmp.FMP_GEOMETRY.hasNode && !String.IsNullOrEmpty(geoPrjFileFmp.FMP_GEOMETRY.FilePath) && !PrjDataFileExists(directoryName, geoPrjFileFmp.FMP_GEOMETRY.FilePath))
                    {
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FilePathErrorCode);
                        return -1;
                    }
                    if (!geoPrjFileFmp.FMP_GEOMETRY.hasNode)
                    {
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileImportError_PrjsErrorCode);
                        return -1;
                    }
                    if (geoPrjFileFmp.FMP_EDGEBLENDING.hasNode && !String.IsNullOrEmpty(geoPrjFileFmp.FMP_EDGEBLENDING.FilePath) && !PrjDataFileExists(directoryName, geoPrjFileFmp.FMP_EDGEBLENDING.FilePath))
                    {
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FilePathErrorCode);
                        return -1;
                    }
                    if (!geoPrjFileFmp.FMP_EDGEBLENDING.hasNode)
                    {
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileImportError_PrjsErrorCode);
                        return -1;
                    }
                    if (geoPrjFileFmp.FMP_BLACKLEVEL.hasNode && !String.IsNullOrEmpty(geoPrjFileFmp.FMP_BLACKLEVEL.FilePath) && !PrjDataFileExists(directoryName, geoPrjFileFmp.FMP_BLACKLEVEL.FilePath))
                    {
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FilePathErrorCode);
                        return -1;
                    }
                    if (!geoPrjFileFmp.FMP_BLACKLEVEL.hasNode)
                    {
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileImportError_PrjsErrorCode);
                        return -1;
                    }
                    if (geoPrjFileFmp.FMP_MASKING.hasNode && !String.IsNullOrEmpty(geoPrjFileFmp.FMP_MASKING.FilePath) && !PrjDataFileExists(directoryName, geoPrjFileFmp.FMP_MASKING.FilePath))
                    {
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FilePathErrorCode);
                        return -1;
                    }
                    if (!geoPrjFileFmp.FMP_MASKING.hasNode)
                    {
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileImportError_PrjsErrorCode);
                        return -1;
                    }

                    // Colour matching checks only the map its mode uses: mode 1 checks the
                    // 3-colour file, mode 2 the 7-colour file, and other modes check neither.
                    if (geoPrjFileFmp.FMP_COLORMATCHING.hasNode && geoPrjFileFmp.FMP_COLORMATCHING.ControlMode == 1 && !String.IsNullOrEmpty(geoPrjFileFmp.FMP_COLORMATCHING.FilePath3Color) && !PrjDataFileExists(directoryName, geoPrjFileFmp.FMP_COLORMATCHING.FilePath3Color))
                    {
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FilePathErrorCode);
                        return -1;
                    }
                    if (!geoPrjFileFmp.FMP_COLORMATCHING.hasNode)
                    {
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileImportError_PrjsErrorCode);
                        return -1;
                    }
                    if (geoPrjFileFmp.FMP_COLORMATCHING.hasNode && geoPrjFileFmp.FMP_COLORMATCHING.ControlMode == 2 && !String.IsNullOrEmpty(geoPrjFileFmp.FMP_COLORMATCHING.FilePath7Color) && !PrjDataFileExists(directoryName, geoPrjFileFmp.FMP_COLORMATCHING.FilePath7Color))
                    {
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FilePathErrorCode);
                        return -1;
                    }
                    if (!geoPrjFileFmp.FMP_COLORMATCHING.hasNode)
                    {
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileImportError_PrjsErrorCode);
                        return -1;
                    }

                }
            }

            return ret;
        }

        /// <summary>
        /// Sends the settings of one projector entry of a project file to that projector: geometry,
        /// edge blending and black level, masking, then colour. Stops at the first step that does not
        /// return 0 and returns its value.
        /// </summary>
        private int SendSettingToProjector(string deviceId, PrjsListItem geoPrjFile)
        {
            int ret = SendGeometryToProjector(deviceId, geoPrjFile);
            if (ret == 0)
                ret = SendEdgeBlendingBlackLevelToProjector(deviceId, geoPrjFile);
            if (ret == 0)
                ret = SendMaskingToProjector(deviceId, geoPrjFile);
            if (ret == 0)
                ret = SendColorToProjector(deviceId, geoPrjFile);
            return ret;
        }

        /// <summary>
        /// Applies one entry of a project file to an FMP output. For each node present, it sets the
        /// mode and then uploads the node's data file if a path is given, each upload as a separate
        /// content with one data item. The same setValue is reused across sections. ret is never
        /// changed, so the method returns 0 when it completes, while path or file read errors
        /// throw.
        /// </summary>
        private int SendSettingToFmpOutput(FmpOutput fmpOutput, GeoPrjFile geoPrjFile, string prjFileDir, bool singlePrj)
        {
            int ret = 0;
            FmpController? fmpController = null;
            int fmpOutputIndex = 0;
            IIAPjCmdValueSet setValue = new();
            fmpController = GetFmpControllerByOutput(fmpOutput.ObjId);
            fmpOutputIndex = GetFmpOutputIndex(fmpOutput.ObjId);

            GeoPrjFileFmp? geoPrjFileFmp = null;

            // With singlePrj, entry 0 is used whatever its address. Otherwise the first entry
            // whose ProjectorAddress equals the output's IP is used, and with no match nothing is
            // sent.
            if (singlePrj == true)
            {
                geoPrjFileFmp = geoPrjFile.Projector[0];
            }
            else
            {
                foreach (var item in geoPrjFile.Projector)
                {
                    if (item.ProjectorAddress == fmpOutput.FmpInfo.IpAddress)
                    {
                        geoPrjFileFmp = item;
                        break;
                    }
                }
            }

            if (geoPrjFileFmp != null)
            {
                if (geoPrjFileFmp.FMP_GEOMETRY.hasNode)
                {
                    // Only geometry modes 0 and 3 are mapped, to 0x00 and 0x02; any other mode
                    // leaves valueIdx as the newly created value set had it.
                    if (geoPrjFileFmp.FMP_GEOMETRY.ControlMode == 0)     //Off
                    {
                        setValue.valueIdx = 0x00;
                    }
                    else if (geoPrjFileFmp.FMP_GEOMETRY.ControlMode == 3)     //Curved Surface
                    {
                        setValue.valueIdx = 0x02;
                    }
                    fmpController.SetGeometoryMode(fmpOutputIndex, setValue);

                    if (!String.IsNullOrEmpty(geoPrjFileFmp.FMP_GEOMETRY.FilePath))
                    {
                        Service.IIAFmpCgiContent content = new Service.IIAFmpCgiContent();
                        Service.IIAFmpCgiData fmpCgiData = new Service.IIAFmpCgiData();
                        fmpCgiData.DataType = FmpCgiDataTypes.FmpFileType_Geo;
                        fmpCgiData.Data = File.ReadAllBytes(GetPrjDataFilePath(prjFileDir, geoPrjFileFmp.FMP_GEOMETRY.FilePath));
                        content.FmpCgiDataList.Add(fmpCgiData);
                        fmpController.UploadData(fmpOutputIndex, content);
                    }
                }

                if (geoPrjFileFmp.FMP_EDGEBLENDING.hasNode)
                {
                    // From here on, the file's ControlMode is passed unchanged as the command
                    // value.
                    setValue.valueIdx = geoPrjFileFmp.FMP_EDGEBLENDING.ControlMode;
                    fmpController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", fmpOutputIndex, setValue);

                    if (!String.IsNullOrEmpty(geoPrjFileFmp.FMP_EDGEBLENDING.FilePath))
                    {
                        Service.IIAFmpCgiContent content = new Service.IIAFmpCgiContent();
                        Service.IIAFmpCgiData fmpCgiData = new Service.IIAFmpCgiData();
                        fmpCgiData.DataType = FmpCgiDataTypes.EBMaskFile;
                        fmpCgiData.Data = File.ReadAllBytes(GetPrjDataFilePath(prjFileDir, geoPrjFileFmp.FMP_EDGEBLENDING.FilePath));
                        content.FmpCgiDataList.Add(fmpCgiData);
                        fmpController.UploadData(fmpOutputIndex, content);
                    }
                }

                if (geoPrjFileFmp.FMP_BLACKLEVEL.hasNode)
                {
                    setValue.valueIdx = geoPrjFileFmp.FMP_BLACKLEVEL.ControlMode;
                    // Black level is sent as the EDGE BLENDING-MODE item of the same EDGE BLENDING
                    // group, after the blending setting itself.
                    fmpController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE", fmpOutputIndex, setValue);

                    if (!String.IsNullOrEmpty(geoPrjFileFmp.FMP_BLACKLEVEL.FilePath))
                    {
                        Service.IIAFmpCgiContent content = new Service.IIAFmpCgiContent();
                        Service.IIAFmpCgiData fmpCgiData = new Service.IIAFmpCgiData();
                        fmpCgiData.DataType = FmpCgiDataTypes.BlackLevelPng;
                        fmpCgiData.Data = File.ReadAllBytes(GetPrjDataFilePath(prjFileDir, geoPrjFileFmp.FMP_BLACKLEVEL.FilePath));
                        content.FmpCgiDataList.Add(fmpCgiData);
                        fmpController.UploadData(fmpOutputIndex, content);
                    }
                }

                if (geoPrjFileFmp.FMP_MASKING.hasNode)
                {
                    setValue.valueIdx = geoPrjFileFmp.FMP_MASKING.ControlMode;
                    fmpController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", fmpOutputIndex, setValue);

                    if (!String.IsNullOrEmpty(geoPrjFileFmp.FMP_MASKING.FilePath))
                    {
                        Service.IIAFmpCgiContent content = new Service.IIAFmpCgiContent();
                        Service.IIAFmpCgiData fmpCgiData = new Service.IIAFmpCgiData();
                        fmpCgiData.DataType = FmpCgiDataTypes.Mask;
                        fmpCgiData.Data = File.ReadAllBytes(GetPrjDataFilePath(prjFileDir, geoPrjFileFmp.FMP_MASKING.FilePath));
                        content.FmpCgiDataList.Add(fmpCgiData);
                        fmpController.UploadData(fmpOutputIndex, content);
                    }
                }

                if (geoPrjFileFmp.FMP_COLORMATCHING.hasNode)
                {
                    setValue.valueIdx = geoPrjFileFmp.FMP_COLORMATCHING.ControlMode;
                    fmpController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "COLOR MATCHING", "COLOR MATCHING", fmpOutputIndex, setValue);

                    // Modes 1 and 2 both upload the 3-colour and the 7-colour maps, in that order,
                    // each one whose path is given.
                    if (geoPrjFileFmp.FMP_COLORMATCHING.ControlMode == 1 || geoPrjFileFmp.FMP_COLORMATCHING.ControlMode == 2)
                    {
                        //3COLOR of Smoothing Map
                        if (!String.IsNullOrEmpty(geoPrjFileFmp.FMP_COLORMATCHING.FilePath3Color))
                        {
                            Service.IIAFmpCgiContent content = new Service.IIAFmpCgiContent();
                            Service.IIAFmpCgiData fmpCgiData = new Service.IIAFmpCgiData();
                            fmpCgiData.DataType = FmpCgiDataTypes.ColorMatching;
                            fmpCgiData.Data = File.ReadAllBytes(GetPrjDataFilePath(prjFileDir, geoPrjFileFmp.FMP_COLORMATCHING.FilePath3Color));
                            content.FmpCgiDataList.Add(fmpCgiData);
                            fmpController.UploadData(fmpOutputIndex, content);
                        }

                        // The 7-colour map is uploaded with the same ColorMatching data type as
                        // the 3-colour map above.
                        if (!String.IsNullOrEmpty(geoPrjFileFmp.FMP_COLORMATCHING.FilePath7Color))
                        {
                            Service.IIAFmpCgiContent content = new Service.IIAFmpCgiContent();
                            Service.IIAFmpCgiData fmpCgiData = new Service.IIAFmpCgiData();
                            fmpCgiData.DataType = FmpCgiDataTypes.ColorMatching;
                            fmpCgiData.Data = File.ReadAllBytes(GetPrjDataFilePath(prjFileDir, geoPrjFileFmp.FMP_COLORMATCHING.FilePath7Color));
                            content.FmpCgiDataList.Add(fmpCgiData);
                            fmpController.UploadData(fmpOutputIndex, content);
                        }
                    }
                }

            }

            return ret;
        }

        /// <summary>
        /// Resolves a path from the project file against the project folder and throws
        /// UnauthorizedAccessException when the result lies outside it. Both paths are normalised
        /// first, so '..' is applied before the check. For example, folder C:\prj with '..\x.bin'
        /// gives C:\x.bin, which does not start with C:\prj\ and is refused. An absolute
        /// relativePath replaces the folder in Path.Combine and is then checked the same way.
        /// </summary>
        private static string GetPrjDataFilePath(string prjFileDir, string relativePath)
        {
            string baseDir = Path.GetFullPath(prjFileDir);
            string fullPath = Path.GetFullPath(Path.Combine(baseDir, relativePath));
            // The trailing separator stops a sibling such as C:\prj2\x.bin from passing the prefix
            // test for C:\prj; the comparison ignores case.
            string basePrefix = Path.EndsInDirectorySeparator(baseDir) ? baseDir : baseDir + Path.DirectorySeparatorChar;
            if (!fullPath.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException(relativePath);
            }
            return fullPath;
        }

        /// <summary>
        /// Reports whether a data file exists inside the project folder. A path outside the folder,
        /// or one rejected with ArgumentException, counts as missing; other exception types are not
        /// caught here.
        /// </summary>
        private static bool PrjDataFileExists(string prjFileDir, string relativePath)
        {
            try
            {
                return File.Exists(GetPrjDataFilePath(prjFileDir, relativePath));
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// Builds FMP objects from a project file. It connects to each entry with a temporary
        /// device and keeps the entry only if its model and resolution match and a 12-character MAC
        /// is read. The entry is written into the first free output of the FMP object for that MAC,
        /// and a four-output object is created the first time the MAC is seen. fmpMap is both input
        /// and output: objects already in it are reused. Returns 0 on every path that completes.
        /// </summary>
        private int AddFmpWithPrjs(GeoPrjFile geoPrjFile, Dictionary<string, FmpObject> fmpMap)
        {
            int ret = 0;
            // Used whenever the file gives port 0 for an entry.
            uint nDefaultPortNo = 1024;
            FmpDeviceControlService deviceControlService = new FmpDeviceControlService();

            // 根据prj加载出来的FMP数量，把Output按型号分组
            foreach (GeoPrjFileFmp geoPrjFileFmp in geoPrjFile.Projector)
            {
                //连接设备
                VisualDeviceInfo[] visualDeviceInfoList = new VisualDeviceInfo[1];
                visualDeviceInfoList[0].szIpAddress = geoPrjFileFmp.ProjectorAddress;
                visualDeviceInfoList[0].portNo = (uint)geoPrjFileFmp.Port;
                if (visualDeviceInfoList[0].portNo == 0)
                {
                    visualDeviceInfoList[0].portNo = nDefaultPortNo;
                }

                string userId = geoPrjFileFmp.User2;
                string password = geoPrjFileFmp.Password2;
                string accountName = geoPrjFileFmp.Password2;

                string macAddress = "";
                string projectorModel = "";
                string projectorName = "";

                IIAPjCmdValueSet connectValSet = new();
                // This one-output temporary device serves only this entry and is released before
                // the next one, whether the entry is skipped or used.
                IIAFmpDevice fmpDevice = deviceControlService.SetupFmpDevice(1, visualDeviceInfoList, userId, password, accountName);
                deviceControlService.GetFmpModelInfo(fmpDevice.IFmpOutputList[0], ref connectValSet);
                string resolutionInfo = connectValSet.valueName;
                // The same model rule as the single import: Major 80 with Minor 36, 38 or 48 for
                // FullHD, WUXGA or 4KUHD. A mismatch or an empty answer skips the entry without
                // any dialog.
                if (!(geoPrjFileFmp.Major == 80 && ((geoPrjFileFmp.Minor == 36 && resolutionInfo == "FullHD") || (geoPrjFileFmp.Minor == 38 && resolutionInfo == "WUXGA") || (geoPrjFileFmp.Minor == 48 && resolutionInfo == "4KUHD"))))
                {
                    deviceControlService.ReleaseFmpDevice(fmpDevice);
                    continue;
                }

                // 连接成功且机种分辨率匹配才能导入其它信息
                deviceControlService.GetCustomCommandParamString(VisualProtocolTypes.VisProtocol_MIS, "MAC ADDRESS", "MAC ADDRESS", fmpDevice.IFmpOutputList[0], out macAddress);
                // The MAC must be exactly 12 characters. It is then split into six pairs, joined
                // with dashes and uppercased, so 0a1b2c3d4e5f becomes 0A-1B-2C-3D-4E-5F. This form
                // is the fmpMap key, so entries with the same MAC share one FMP object.
                if (macAddress.Length != 12)
                {
                    deviceControlService.ReleaseFmpDevice(fmpDevice);
                    macAddress = "";
                    continue;
                }
                string rawMac = macAddress;//原字符串
                macAddress = "";
                for (int i = 0; i < 6; i++)
                {
                    if (i != 0)
                    {
                        macAddress += "-";
                    }
                    macAddress += rawMac.Substring(i * 2, 2);
                }
                macAddress = macAddress.ToUpper();

                deviceControlService.GetCustomCommandParamString(VisualProtocolTypes.VisProtocol_MIS, "MODEL NAME", "MODEL NAME", fmpDevice.IFmpOutputList[0], out projectorModel);
                deviceControlService.GetCustomCommandParamString(VisualProtocolTypes.VisProtocol_MIS, "PROJECTOR NAME CHANGE", "PROJECTOR NAME SETTING", fmpDevice.IFmpOutputList[0], out projectorName);


                FmpObject? fmpObject = null;
                if (!fmpMap.ContainsKey(macAddress))
                {
                    // The template carries the IP and an OutputNum of 4 into the factory; the
                    // created object's info is filled in afterwards.
                    FmpObject fmp4OutputObject = new FmpObject();
                    fmp4OutputObject.FmpInfo.IpAddress = visualDeviceInfoList[0].szIpAddress;
                    fmp4OutputObject.OutputNum = 4;
                    FmpObject newFmpObject = (FmpObject)IIAObjectFactory.Default.CreateObject(fmp4OutputObject, false);
                    newFmpObject.FmpInfo.IpAddress = geoPrjFileFmp.ProjectorAddress;
                    newFmpObject.FmpInfo.ModelName = projectorModel;
                    newFmpObject.FmpInfo.UserId = geoPrjFileFmp.User2;
                    newFmpObject.FmpInfo.Password = geoPrjFileFmp.Password2;
                    newFmpObject.FmpInfo.MacAddress = macAddress;
                    fmpMap.Add(macAddress, newFmpObject);
                    fmpObject = newFmpObject;
                }
                else
                {
                    fmpObject = fmpMap[macAddress];
                }

                // Each entry fills only the first output whose IP is still null or empty, then
                // breaks; if every output already has an IP, this entry's data is not stored.
                // Resolution names other than the three listed get 3840x2160.
                foreach (var outputId in fmpObject.FmpOutputs)
                {
                    FmpOutput? output = (FmpOutput?)IIAController.Controller.MasterDataManager.Default.GetObject(outputId);
                    if (string.IsNullOrEmpty(output.FmpInfo.IpAddress))
                    {
                        output.FmpInfo.IpAddress = geoPrjFileFmp.ProjectorAddress;
                        output.FmpInfo.ModelName = projectorModel;
                        output.FmpInfo.UserId = geoPrjFileFmp.User2;
                        output.FmpInfo.Password = geoPrjFileFmp.Password2;
                        output.FmpInfo.MacAddress = macAddress;
                        output.FmpInfo.Port = geoPrjFileFmp.Port;
                        if (resolutionInfo.Equals("FullHD"))
                        {
                            output.FmpInfo.ResolutionInfo.Width = 1920;
                            output.FmpInfo.ResolutionInfo.Height = 1080;
                            break;
                        }
                        else if (resolutionInfo.Equals("WUXGA"))
                        {
                            output.FmpInfo.ResolutionInfo.Width = 1920;
                            output.FmpInfo.ResolutionInfo.Height = 1200;
                            break;
                        }
                        else if (resolutionInfo.Equals("4KUHD"))
                        {
                            output.FmpInfo.ResolutionInfo.Width = 3840;
                            output.FmpInfo.ResolutionInfo.Height = 2160;
                            break;
                        }
                        else
                        {
                            output.FmpInfo.ResolutionInfo.Width = 3840;
                            output.FmpInfo.ResolutionInfo.Height = 2160;
                            break;
                        }
                    }
                }

                deviceControlService.ReleaseFmpDevice(fmpDevice);
            }


            // 把属于同一个FMP的output都安装到FmpObject里
            foreach (var item in fmpMap)
            {
                // Runs after all entries are read. It makes one SetupDevice call per FMP object,
                // with one device info per output; the user ID and password come from the first
                // output, and the password is also passed as the third argument.
                string userId = "";
                string password = "";
                FmpObject fmpObject = item.Value;
                FmpController fmpController = (FmpController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.FmpController, fmpObject.ObjId);
                short nOutpuNum = (short)fmpObject.OutputNum;
                // The array is sized by OutputNum while the loop runs over FmpOutputs, and outputs
                // that no entry filled contribute their unset IP and port.
                VisualDeviceInfo[] visualDeviceInfoList = new VisualDeviceInfo[nOutpuNum];
                for (int i = 0; i < fmpObject.FmpOutputs.Count; i++)
                {
                    string outputId = fmpObject.FmpOutputs[i];
                    FmpOutput? output = (FmpOutput?)IIAController.Controller.MasterDataManager.Default.GetObject(outputId);
                    visualDeviceInfoList[i].szIpAddress = output.FmpInfo.IpAddress;
                    visualDeviceInfoList[i].portNo = (uint)output.FmpInfo.Port;
                    visualDeviceInfoList[i].szModelName = output.FmpInfo.ModelName;
                    if (i == 0)
                    {
                        userId = output.FmpInfo.UserId;
                        password = output.FmpInfo.Password;
                    }
                }
                fmpController.SetupDevice(nOutpuNum, visualDeviceInfoList, userId, password, password);
            }

            return ret;
        }
    }
}
