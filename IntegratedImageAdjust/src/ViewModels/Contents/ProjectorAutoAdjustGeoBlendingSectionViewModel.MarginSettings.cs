/*
 * Sends mask-line settings read from a projector's .prj file to that projector and copies them
 * into its stored mask adjustment data. It also reads blending widths from the [AUTOCALIB] section
 * into the overlap boxes, turns on QPD for every laid-out device in parallel, reloads camera
 * exposure presets, and rebuilds the per-projection-area camera tabs. Both .prj readers scan a
 * text file line by line. They start matching once a section header is seen and take the text
 * after '=' for keys matched by prefix. Projector and camera objects are looked up by ID through
 * the master data manager, their controllers through ProjectManager, and all page state comes from
 * this.contents.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Win32;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace LorviZa.ViewModels.Contents
{
    /// <summary>
    /// プロジェクター 自動調整 ページビュー
    /// </summary>
    public partial class ProjectorAutoAdjustGeoBlendingSectionViewModel : BasePageViewModel
    {
        /// <summary>
        /// プロジェクターにマージン設定を送信する。
        /// </summary>
        private void SendMarginSettingByPrj(string prjFilePath, string pjObjId)
        {
            // When the settings held under BeforeAutoAdjustProjectorSettings for this projector
            // include a Masking entry, it is replaced with a value set holding the current
            // AutoMasking index. A projector with no entry, or an entry without a Masking key, is
            // left unchanged.
            if (ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings.ContainsKey(pjObjId))
            {
                var prjCmdMask = ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings[pjObjId];
                if (prjCmdMask.ContainsKey("Masking"))
                {
                    var cmdSet = new IIAPjCmdValueSet();
                    cmdSet.valueIdx = this.contents.AutoMasking;
                    prjCmdMask["Masking"] = cmdSet;
                }
            }
            // The controller lookup may yield null. Every later controller call is guarded by a
            // null check, so a missing controller only skips sending, while a missing projector
            // object stops the method below.
            var projectorObj = IIAController.Controller.MasterDataManager.Default.GetObject(pjObjId) as ProjectorObject;
            var projectorController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjObjId) as ProjectorController;
            if (projectorObj == null)
            {
                try
                {
                    // The exception is thrown and caught at once so that LogUtils.Error receives
                    // an exception carrying the formatted message. Nothing propagates to the
                    // caller, and the method returns without sending anything.
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("projectorObj is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }

                return;
            }

            // マージン設定しない場合
            if ((!this.contents.MarginEnable)
                || (this.contents.AutoMasking < 1))
            {
                // Reached when margins are disabled or AutoMasking is 0 or negative. CUSTOM
                // MASKING is sent with value index 0, and the .prj file is never opened.
                if (null != projectorController)
                {
                    IIAPjCmdValueSet cmdSet = new IIAPjCmdValueSet();
                    cmdSet.valueIdx = 0;
                    projectorController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", cmdSet);
                }

                return;
            }

            //default値
            int controlMode = 0;
            // Each of the left, top, right and bottom lines is held as a start X/Y and an end X/Y.
            // They stay 0 unless the file supplies them or the section is absent.
            double Line1StartX_LEFT = 0;
            double Line1StartY_LEFT = 0;
            double Line1EndX_LEFT = 0;
            double Line1EndY_LEFT = 0;
            double Line1StartX_TOP = 0;
            double Line1StartY_TOP = 0;
            double Line1EndX_TOP = 0;
            double Line1EndY_TOP = 0;
            double Line1StartX_RIGHT = 0;
            double Line1StartY_RIGHT = 0;
            double Line1EndX_RIGHT = 0;
            double Line1EndY_RIGHT = 0;
            double Line1StartX_BOTTOM = 0;
            double Line1StartY_BOTTOM = 0;
            double Line1EndX_BOTTOM = 0;
            double Line1EndY_BOTTOM = 0;

            // Each IIALineMaskInfo gets its isAvailable flag from the matching ENABLE_n key here
            // and its start and end positions just before sending.
            var lineMaskInfo_LEFT = new IIALineMaskInfo();
            var lineMaskInfo_TOP = new IIALineMaskInfo();
            var lineMaskInfo_RIGHT = new IIALineMaskInfo();
            var lineMaskInfo_BOTTOM = new IIALineMaskInfo();

            // File.OpenText throws for a missing or unreadable file, and that exception is not
            // caught in this method, so it reaches the caller.
            StreamReader readfile = File.OpenText(prjFilePath);
            if (readfile != null)
            {
                Boolean marginsetting = false;
                while (true)
                {
                    String line = readfile.ReadLine();
                    if (line == null)
                    {
                        break;
                    }
                    // The flag turns on at the first line beginning with [MASKING_SETTING] and is
                    // never turned off. From then on, every remaining line is tested against the
                    // keys.
                    if (line.IndexOf("[MASKING_SETTING]") == 0)
                    {
                        marginsetting = true;
                    }

                    if (marginsetting == true)
                    {
                        // Keys are matched as prefixes at column 0, and the value is the second
                        // field after splitting on '='. A line with no '=' throws
                        // IndexOutOfRangeException, and a non-numeric value throws
                        // FormatException; neither is caught here.
                        if (line.IndexOf("ControlMode") == 0)
                        {
                            controlMode = Convert.ToInt32(line.Split('=')[1]);        //ControlMode
                            // A ControlMode of 0 or below ends the scan, so later keys are not
                            // read. controlMode stays non-positive, and the final else branch
                            // turns masking off.
                            if (controlMode <= 0)
                            {
                                break;
                            }
                            continue;
                        }
                        else if (line.IndexOf("ENABLE_0") == 0)
                        {
                            var line1EnableStrs = line.Split('=');
                            // Suffix _0 is the left line. Only the value 1 enables it; any other
                            // integer leaves it disabled.
                            lineMaskInfo_LEFT.isAvailable = (Convert.ToInt32(line1EnableStrs[1]) == 1) ? true : false;      //Line1Enable_LEFT
                            continue;
                        }
                        else if (line.IndexOf("END1_X_0") == 0)
                        {
                            // END1 gives the start point and END2 the end point of a line. The
                            // suffixes 0, 1, 2 and 3 map to left, top, right and bottom.
                            Line1StartX_LEFT = Convert.ToDouble(line.Split('=')[1]);           //Line1StartX_LEFT
                            continue;
                        }
                        else if (line.IndexOf("END1_Y_0") == 0)
                        {
                            Line1StartY_LEFT = Convert.ToDouble(line.Split('=')[1]);           //Line1StartY_LEFT
                            continue;
                        }
                        else if (line.IndexOf("END2_X_0") == 0)
                        {
                            Line1EndX_LEFT = Convert.ToDouble(line.Split('=')[1]);         //Line1EndX_LEFT
                            continue;
                        }
                        else if (line.IndexOf("END2_Y_0") == 0)
                        {
                            Line1EndY_LEFT = Convert.ToDouble(line.Split('=')[1]);         //Line1EndY_LEFT
                            continue;
                        }

                        else if (line.IndexOf("ENABLE_1") == 0)
                        {
                            var line1EnableStrs = line.Split('=');
                            // Suffix _1 is the top line, with the same rule that only 1 enables
                            // it.
                            lineMaskInfo_TOP.isAvailable = (Convert.ToInt32(line1EnableStrs[1]) == 1) ? true : false;      //Line1Enable_TOP
                            continue;
                        }
                        else if (line.IndexOf("END1_X_1") == 0)
                        {
                            Line1StartX_TOP = Convert.ToDouble(line.Split('=')[1]);            //Line1StartX_TOP
                            continue;
                        }
                        else if (line.IndexOf("END1_Y_1") == 0)
                        {
                            Line1StartY_TOP = Convert.ToDouble(line.Split('=')[1]);            //Line1StartY_TOP
                            continue;
                        }
                        else if (line.IndexOf("END2_X_1") == 0)
                        {
                            Line1EndX_TOP = Convert.ToDouble(line.Split('=')[1]);          //Line1EndX_TOP
                            continue;
                        }
                        else if (line.IndexOf("END2_Y_1") == 0)
                        {
                            Line1EndY_TOP = Convert.ToDouble(line.Split('=')[1]);          //Line1EndY_TOP
                            continue;
                        }

                        else if (line.IndexOf("ENABLE_2") == 0)
                        {
                            var line1EnableStrs = line.Split('=');
                            // Suffix _2 is the right line.
                            lineMaskInfo_RIGHT.isAvailable = (Convert.ToInt32(line1EnableStrs[1]) == 1) ? true : false;      //Line1Enable_RIGHT
                            continue;
                        }
                        else if (line.IndexOf("END1_X_2") == 0)
                        {
                            Line1StartX_RIGHT = Convert.ToDouble(line.Split('=')[1]);             //Line1StartX_RIGHT
                            continue;
                        }
                        else if (line.IndexOf("END1_Y_2") == 0)
                        {
                            Line1StartY_RIGHT = Convert.ToDouble(line.Split('=')[1]);             //Line1StartY_RIGHT
                            continue;
                        }
                        else if (line.IndexOf("END2_X_2") == 0)
                        {
                            Line1EndX_RIGHT = Convert.ToDouble(line.Split('=')[1]);            //Line1EndX_RIGHT
                            continue;
                        }
                        else if (line.IndexOf("END2_Y_2") == 0)
                        {
                            Line1EndY_RIGHT = Convert.ToDouble(line.Split('=')[1]);            //Line1EndY_RIGHT
                            continue;
                        }

                        else if (line.IndexOf("ENABLE_3") == 0)
                        {
                            var line1EnableStrs = line.Split('=');
                            // Suffix _3 is the bottom line.
                            lineMaskInfo_BOTTOM.isAvailable = (Convert.ToInt32(line1EnableStrs[1]) == 1) ? true : false;      //Line1Enable_BOTTOM
                            continue;
                        }
                        else if (line.IndexOf("END1_X_3") == 0)
                        {
                            Line1StartX_BOTTOM = Convert.ToDouble(line.Split('=')[1]);            //Line1StartX_BOTTOM
                            continue;
                        }
                        else if (line.IndexOf("END1_Y_3") == 0)
                        {
                            Line1StartY_BOTTOM = Convert.ToDouble(line.Split('=')[1]);            //Line1StartY_BOTTOM
                            continue;
                        }
                        else if (line.IndexOf("END2_X_3") == 0)
                        {
                            Line1EndX_BOTTOM = Convert.ToDouble(line.Split('=')[1]);          //Line1EndX_BOTTOM
                            continue;
                        }
                        else if (line.IndexOf("END2_Y_3") == 0)
                        {
                            Line1EndY_BOTTOM = Convert.ToDouble(line.Split('=')[1]);          //Line1EndY_BOTTOM
                            continue;
                        }
                    }
                }

                // Without the section, the four lines are placed on the panel edges and disabled,
                // and controlMode is set to 1 so they are still sent. At 1920×1080: left runs
                // (0,0)-(0,1080), top (0,0)-(1920,0), right (1920,0)-(1920,1080), and bottom
                // (0,1080)-(1920,1080).
                if (!marginsetting)
                {
                    controlMode = 1;

                    lineMaskInfo_LEFT.isAvailable = false;
                    Line1StartX_LEFT = 0;
                    Line1StartY_LEFT = 0;
                    Line1EndX_LEFT = 0;
                    Line1EndY_LEFT = projectorObj.ProjectorInfo.ResolutionHeight;

                    lineMaskInfo_TOP.isAvailable = false;
                    Line1StartX_TOP = 0;
                    Line1StartY_TOP = 0;
                    Line1EndX_TOP = projectorObj.ProjectorInfo.ResolutionWidth;
                    Line1EndY_TOP = 0;

                    lineMaskInfo_RIGHT.isAvailable = false;
                    Line1StartX_RIGHT = projectorObj.ProjectorInfo.ResolutionWidth;
                    Line1StartY_RIGHT = 0;
                    Line1EndX_RIGHT = projectorObj.ProjectorInfo.ResolutionWidth;
                    Line1EndY_RIGHT = projectorObj.ProjectorInfo.ResolutionHeight;

                    lineMaskInfo_BOTTOM.isAvailable = false;
                    Line1StartX_BOTTOM = 0;
                    Line1StartY_BOTTOM = projectorObj.ProjectorInfo.ResolutionHeight;
                    Line1EndX_BOTTOM = projectorObj.ProjectorInfo.ResolutionWidth;
                    Line1EndY_BOTTOM = projectorObj.ProjectorInfo.ResolutionHeight;
                }

                // The reader is disposed after parsing, so the file handle is released before
                // commands are sent.
                readfile.Dispose();
                readfile = null;
            }

            // A positive controlMode, whether read from the file or set by the missing-section
            // default, sends the lines. A present section whose ControlMode is 0, negative or
            // absent falls to the else branch.
            if (controlMode > 0)
            {
                // The lines go into the list in the order left, top, right, bottom, and
                // ImportMaskLine receives them in that order.
                List<IIALineMaskInfo> cmdList = new List<IIALineMaskInfo>();

                lineMaskInfo_LEFT.StartPos = new RmiaPosition2D(Line1StartX_LEFT, Line1StartY_LEFT);
                lineMaskInfo_LEFT.EndPos = new RmiaPosition2D(Line1EndX_LEFT, Line1EndY_LEFT);
                cmdList.Add(lineMaskInfo_LEFT);

                lineMaskInfo_TOP.StartPos = new RmiaPosition2D(Line1StartX_TOP, Line1StartY_TOP);
                lineMaskInfo_TOP.EndPos = new RmiaPosition2D(Line1EndX_TOP, Line1EndY_TOP);
                cmdList.Add(lineMaskInfo_TOP);

                lineMaskInfo_RIGHT.StartPos = new RmiaPosition2D(Line1StartX_RIGHT, Line1StartY_RIGHT);
                lineMaskInfo_RIGHT.EndPos = new RmiaPosition2D(Line1EndX_RIGHT, Line1EndY_RIGHT);
                cmdList.Add(lineMaskInfo_RIGHT);

                lineMaskInfo_BOTTOM.StartPos = new RmiaPosition2D(Line1StartX_BOTTOM, Line1StartY_BOTTOM);
                lineMaskInfo_BOTTOM.EndPos = new RmiaPosition2D(Line1EndX_BOTTOM, Line1EndY_BOTTOM);
                cmdList.Add(lineMaskInfo_BOTTOM);

                if (null != projectorController)
                {
                    // The lines are imported into the storage slot given by AutoMasking, cast to
                    // PjStorageType. The same index is then selected through CUSTOM MASKING, after
                    // the import.
                    projectorController.ImportMaskLine((PjStorageType)this.contents.AutoMasking, cmdList, true, false);
                    var cmdSet = new IIAPjCmdValueSet();
                    cmdSet.valueIdx = this.contents.AutoMasking;
                    projectorController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", cmdSet);
                }

                // 設定モデルへの反映
                if (this.contents.AutoMasking > 0)
                {
                    // AutoMasking is at least 1 here because of the early return, and the history
                    // list is indexed from 0, so slot 1 updates MaskBmpHistoryList[0]. The list
                    // must hold at least AutoMasking entries or the indexer throws.
                    if ((projectorObj.AdjustInfo != null)
                        && (projectorObj.AdjustInfo.MaskBmpHistoryList[this.contents.AutoMasking - 1] != null)
                        && (projectorObj.AdjustInfo.MaskBmpHistoryList[this.contents.AutoMasking - 1].AdjustDataList.Count() != 0))
                    {
                        var dda = projectorObj.AdjustInfo.MaskBmpHistoryList[this.contents.AutoMasking - 1].AdjustDataList[0] as MaskAdjustData;
                        if (null != dda)
                        {
                            // Marks the mask as enabled, records the 0-based save index, and
                            // stores the lines as enabled and not inverted. The int casts truncate
                            // toward zero, so 1919.7 becomes 1919.
                            dda.MaskSetting.Enable = true;
                            projectorObj.AdjustInfo.MaskSaveInIndex = this.contents.AutoMasking - 1;
                            dda.IsInitLine = true;
                            dda.IsLineEnable = true;
                            dda.IsLineInvert = false;
                            dda.LineLeftPoint1 = new System.Drawing.Point((int)Line1StartX_LEFT, (int)Line1StartY_LEFT);
                            dda.LineLeftPoint2 = new System.Drawing.Point((int)Line1EndX_LEFT, (int)Line1EndY_LEFT);
                            dda.LineRightPoint1 = new System.Drawing.Point((int)Line1StartX_RIGHT, (int)Line1StartY_RIGHT);
                            dda.LineRightPoint2 = new System.Drawing.Point((int)Line1EndX_RIGHT, (int)Line1EndY_RIGHT);
                            // The top line is stored as the Upper points and the bottom line as
                            // the Lower points.
                            dda.LineUpperPoint1 = new System.Drawing.Point((int)Line1StartX_TOP, (int)Line1StartY_TOP);
                            dda.LineUpperPoint2 = new System.Drawing.Point((int)Line1EndX_TOP, (int)Line1EndY_TOP);
                            dda.LineLowerPoint1 = new System.Drawing.Point((int)Line1StartX_BOTTOM, (int)Line1StartY_BOTTOM);
                            dda.LineLowerPoint2 = new System.Drawing.Point((int)Line1EndX_BOTTOM, (int)Line1EndY_BOTTOM);
                        }
                    }
                }
            }
            else
            {
                // Sends value index 0, as the margin-off path does, so the projector's custom
                // masking is turned off.
                if (null != projectorController)
                {
                    IIAPjCmdValueSet cmdSet = new IIAPjCmdValueSet();
                    cmdSet.valueIdx = 0;
                    // マスキング設定OFFが必要
                    projectorController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", cmdSet);
                }
            }
        }

        /// <summary>
        /// 幾何補正・エッジブレンディングの自動調整結果OverlapHorOffsetを取得する
        /// </summary>
        private void GetAutoOverlapValue(string forlderPath)
        {
            //自動取得で無ければ省く
            if (this.OverlapHorAuto == false && this.OverlapVerAuto == false)
            {
                return;
            }

            // The argument is a folder. projector_01.prj inside it is read, with the path joined
            // by a backslash, and a missing file throws out of this method.
            StreamReader readfile = File.OpenText(forlderPath + "\\projector_01.prj");
            if (readfile != null)
            {
                Boolean overlapsetting = false;
                // Both widths default to 0, so a key missing from the file writes 0 into a box
                // whose auto flag is set.
                double horwidth = 0;
                double verwidth = 0;
                while (true)
                {
                    String line = readfile.ReadLine();
                    if (line == null)
                    {
                        break;
                    }
                    // The flag turns on at the [AUTOCALIB] header and stays on. Reading stops at
                    // the first VerticalBlendingWidth line, so a HorizontalBlendingWidth appearing
                    // only after it is not read and stays 0.
                    if (line.IndexOf("[AUTOCALIB]") == 0)
                    {
                        overlapsetting = true;
                    }

                    if (overlapsetting == true)
                    {
                        if (line.IndexOf("HorizontalBlendingWidth") == 0)
                        {
                            horwidth = Convert.ToDouble(line.Split('=')[1]);
                        }
                        if (line.IndexOf("VerticalBlendingWidth") == 0)
                        {
                            verwidth = Convert.ToDouble(line.Split('=')[1]);
                            break;
                        }
                    }
                }
                readfile.Dispose();
                readfile = null;
                //自動取得にチェックが入っていればボックスに設定する
                if (this.OverlapHorAuto)
                {
                    // Each box is written only when its own auto flag is set, so a manual value on
                    // the other axis is kept.
                    this.OverlapHorNumPixel = horwidth;
                }
                if (this.OverlapVerAuto)
                {
                    this.OverlapVerNumPixel = verwidth;
                }
            }
        }

        /// <summary>
        /// 全QPDをONにする。
        /// </summary>
        private void SetAllQpdON()
        {
            // Creates one task per device ID across all layouts. Each object is resolved on the
            // calling thread, while the controller lookup and the QPD call run on the thread pool.
            List<Task> tasks = new List<Task>();
            foreach (var pjLayout in this.contents.PjLayoutInfo.PjLayoutList)
            {
                if (pjLayout.DevicseID.Count > 0)
                {
                    foreach (var deviceId in pjLayout.DevicseID)
                    {
                        var baseObject = IIAController.Controller.MasterDataManager.Default.GetObject(deviceId);
                        // Each iteration's deviceId and baseObject are captured by that
                        // iteration's own lambda, so the tasks do not share values.
                        tasks.Add(Task.Run(() =>
                        {
                            // A device that is not a ProjectorObject, or has no
                            // ProjectorController, produces a task that does nothing.
                            if (baseObject is ProjectorObject)
                            {
                                var proController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, deviceId) as ProjectorController;
                                if (null != proController)
                                {
                                    proController.SetProjectorQPD(1);
                                }
                            }
                        }));
                    }
                }
            }
            // WaitAll blocks the caller until every QPD call has returned, and a fault in any task
            // surfaces here as an AggregateException. With no devices, the array is empty and
            // WaitAll returns at once.
            Task.WaitAll(tasks.ToArray());
        }

        /// <summary>
        /// プリセットからカメラ設定を取得する。
        /// </summary>
        public void GetCameraSettingFromPre()
        {
            // With a null contents, the method does nothing.
            if (null != this.contents)
            {
                for (int i = 0; i < this.contents.CamLayoutInfo.CamLayoutList.Count; i++)
                {
                    CamLayout camLayout = this.contents.CamLayoutInfo.CamLayoutList[i];
                    // Each camera layout whose ID resolves to a CameraController loads its preset
                    // for ExposureType.IntegratedImageAdjust. Every true result calls
                    // SwitchExposureSetting for this page's ObjectId, so several cameras can
                    // trigger it several times.
                    if (ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, camLayout.CameraID) is CameraController cameraController)
                    {
                        if (cameraController.GetCameraSettingFromPre(ExposureType.IntegratedImageAdjust))
                        {
                            this._adjustController.SwitchExposureSetting(this.ObjectId, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// タブ設定を更新する。
        /// </summary>
        public void RefreshTargetAreaList()
        {
            // Three collections are built: area names in display order, cameras keyed by area
            // name, and the tab settings that replace TargetAreaList at the end.
            List<string> projectionAreaList = new List<string>();
            Dictionary<string, ObservableCollection<CameraInfoItem>> prjAreaCamereaInfoDict = new Dictionary<string, ObservableCollection<CameraInfoItem>>();
            ObservableCollection<AutoFocusTargetAreaSetting> autoFocusTargetAreaSettingList = new ObservableCollection<AutoFocusTargetAreaSetting>();

            List<PjLayout> displayProjectorLayoutList = new List<PjLayout>();// 画面下の投影エリアと使うだけのプロジェクターのリスト
            // 横画面模式のとき、下の投影エリアを表示するための順番調整
            if (null != this.contents)
            {
                if (this.contents.IsHorizontalMode == true)
                {
                    // 投影エリア設定は横⇒縦
                    // カメラ調整は縦⇒横
                    for (int i = 0; i < this.contents.PjLayoutInfo.PjLayoutList.Count(); i++)
                    {
                        // Reorders layouts stored row by row, in rows of PjLayoutNumH, into column
                        // order. With NumH 3 and NumV 2, i = 0..5 yields indexes 0, 3, 1, 4, 2, 5.
                        // The index stays in range only when the list holds NumH × NumV entries.
                        var x = i % this.contents.PjLayoutInfo.PjLayoutNumV;
                        var y = i / this.contents.PjLayoutInfo.PjLayoutNumV;
                        displayProjectorLayoutList.Add(this.contents.PjLayoutInfo.PjLayoutList[x * this.contents.PjLayoutInfo.PjLayoutNumH + y]);
                    }
                }
                else
                {
                    // 投影エリア設定は横⇒縦
                    // カメラ調整は横⇒縦
                    displayProjectorLayoutList.InsertRange(0,this.contents.PjLayoutInfo.PjLayoutList);
                }
            }
            // With a null contents, this list is empty, so no areas are found and TargetAreaList
            // becomes an empty collection.
            foreach (var pjLayout in displayProjectorLayoutList)
            {
                string prjAreaName = string.Empty;
                foreach (var deviceID in pjLayout.DevicseID)
                {
                    var projector = IIAController.Controller.MasterDataManager.Default.GetObject(deviceID) as ProjectorObject;
                    if (projector != null)
                    {
                        // Builds the area name from each resolvable projector's ObjNumId as two
                        // digits plus a comma. For example, IDs 1 and 12 give "01,12,", and the
                        // trailing comma is cut below. Layouts with no resolvable projector get no
                        // area.
                        prjAreaName = prjAreaName + projector.ObjNumId.ToString("00") + ",";
                    }
                }
                if (!prjAreaName.Equals(string.Empty))
                {
                    prjAreaName = prjAreaName.Substring(0, prjAreaName.Length - 1);
                    projectionAreaList.Add(prjAreaName);
                    var cameraList = new ObservableCollection<CameraInfoItem>();
                    // Dictionary.Add throws ArgumentException if two layouts produce the same area
                    // name.
                    prjAreaCamereaInfoDict.Add(prjAreaName, cameraList);
                    try
                    {
                        // If contents were null here, the error is logged and the method returns
                        // before assigning TargetAreaList, so the previous tabs would remain.
                        if (null == this.contents)
                        {
                            throw new InvalidOperationException("ContentareaProjectorAutoFocusPageViewModel.cs RefreshTargetAreaList contents is null");
                        }
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                        return;
                    }

                    // A camera belongs to an area when its layout row and column equal the
                    // projector layout's. IDs that do not resolve to a CameraObject are left out.
                    var linkCameraModelLayouts = this.contents.CamLayoutInfo.CamLayoutList.Where(camLayout => { return camLayout.PjLayoutRow == pjLayout.PjLayoutRow && camLayout.PjLayoutColumn == pjLayout.PjLayoutColumn; });
                    foreach (var linkCameraModelLayout in linkCameraModelLayouts)
                    {
                        var camera = IIAController.Controller.MasterDataManager.Default.GetObject(linkCameraModelLayout.CameraID) as CameraObject;
                        if (camera != null)
                        {
                            var cameraItem = new CameraInfoItem();
                            cameraItem.CameraID = camera.ObjId;
                            cameraItem.CameraName = camera.ObjName;
                            cameraList.Add(cameraItem);
                        }
                    }
                }
            }

            foreach (string prjArea in projectionAreaList)
            {
                AutoFocusTargetAreaSetting autoFocusTargetAreaSetting = new AutoFocusTargetAreaSetting();
                autoFocusTargetAreaSetting.ProjectionArea = prjArea;
                autoFocusTargetAreaSetting.CameraList = prjAreaCamereaInfoDict[prjArea];
                // The camera combo box is shown only when an area has two or more cameras.
                if (prjAreaCamereaInfoDict[prjArea].Count() > 1)
                {
                    autoFocusTargetAreaSetting.IsComboxVisable = true;
                }
                else
                {
                    autoFocusTargetAreaSetting.IsComboxVisable = false;
                }
                // Areas with no camera are dropped from the tabs. The rest start with the first
                // camera selected and its name shown.
                if (prjAreaCamereaInfoDict[prjArea].Count() > 0)
                {
                    autoFocusTargetAreaSetting.CameraSelected = 0;
                    autoFocusTargetAreaSetting.CameraName = prjAreaCamereaInfoDict[prjArea][0].CameraName;
                    autoFocusTargetAreaSettingList.Add(autoFocusTargetAreaSetting);
                }
            }
            // The collection is replaced as a whole, so any binding sees a new instance rather
            // than in-place changes.
            this.TargetAreaList = autoFocusTargetAreaSettingList;
        }
    }
}
